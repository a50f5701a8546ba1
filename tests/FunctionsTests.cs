/*
 * Exercises the service's Functions class against a freshly reset database: fail-over between
 * copies of the service, notifications, the draw, probabilities and random picks, and the log
 * switches. Each test sets up rows through Db, calls one Functions method and reads back the rows
 * that method wrote. The constructor's Reset starts every test with DrawSimulator1 as this copy,
 * ON at priority 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DBModel;
using TorleVik;
using Xunit;

namespace Tests
{
    public class FunctionsTests
    {
        public FunctionsTests()
        {
            Db.Reset();
        }

        static string Status(string copy)
        {
            return (string)Db.Scalar("SELECT srv_status FROM Draw_SrvDetails WHERE srv_name = @p0", copy);
        }

        static object[] Notification()
        {
            return Db.Rows("SELECT module_name, subject, body, priority FROM Modules_Notifications").Single();
        }

        [Fact]
        public void AStaleCopyIsSwitchedOffAndThisCopyOnAtPriorityOne()
        {
            // This copy starts OFF at priority 1, and DrawSimulator2 at priority 2 last beat ten
            // minutes ago, so this copy takes over and switches the stale one off.
            Db.Rows("UPDATE Draw_SrvDetails SET srv_status = 'OFF'");
            Db.Copy("DrawSimulator2", "ON", 2, 10);
            new Functions().checkSrvMaintenanceAndProcess();
            Assert.Equal("ON", Status("DrawSimulator1"));
            Assert.Equal("OFF", Status("DrawSimulator2"));
            object[] notification = Notification();
            Assert.Equal("Draw", notification[0]);
            Assert.Equal("Service DrawSimulator1 Maintenance", notification[1]);
            Assert.Contains("Service DrawSimulator2 not running since 0 Days 0 Hours 10 minutes. Service DrawSimulator1 is turned ON instead at priority : 1", (string)notification[2]);
            // Now that this copy is ON, the next check reports that it may process.
            Assert.True(new Functions().checkSrvMaintenanceAndProcess());
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(3, false)]
        [InlineData(0, false)]
        public void AtAHigherPriorityThisCopyTakesOverOnlyWhenEveryLowerOneIsStale(int priority, bool takesOver)
        {
            // This copy is OFF at the given priority; DrawSimulator2 at priority 1 is stale and
            // DrawSimulator3 at priority 2 is fresh. At 2 the only lower-numbered copy is stale,
            // so this copy takes over. At 3 the fresh DrawSimulator3 sits below it, so nothing
            // changes. A priority of 0 is logged as invalid and also changes nothing.
            Db.Rows("UPDATE Draw_SrvDetails SET srv_status = 'OFF', priority = @p0", priority);
            Db.Copy("DrawSimulator2", "ON", 1, 10);
            Db.Copy("DrawSimulator3", "OFF", 2, 0);
            new Functions().checkSrvMaintenanceAndProcess();
            Assert.Equal(takesOver ? "ON" : "OFF", Status("DrawSimulator1"));
            Assert.Equal(takesOver ? "OFF" : "ON", Status("DrawSimulator2"));
            Assert.Equal(priority == 0, Db.Logs().Contains("ERROR Invalid Priority 0 for current service srvname = DrawSimulator1"));
            Assert.Equal(takesOver, new Functions().checkSrvMaintenanceAndProcess());
        }

        [Fact]
        public void WithoutAutoSwitchAStaleCopyRaisesANotificationAndNothingSwitches()
        {
            // With auto switch off, the stale copy only raises a notification; this copy stays ON
            // and still reports that it may process.
            Db.Rows("UPDATE Draw_Config SET srv_autoSwitch = '0'");
            Db.Copy("DrawSimulator2", "ON", 2, 10);
            Assert.True(new Functions().checkSrvMaintenanceAndProcess());
            Assert.Equal("ON", Status("DrawSimulator2"));
            Assert.Equal("Service Maintenance", Notification()[1]);
            Assert.EndsWith("Service DrawSimulator2 status is currently ON", (string)Notification()[2]);
        }

        [Fact]
        public void ThisCopyWhenOffDoesNotProcess()
        {
            Db.Rows("UPDATE Draw_SrvDetails SET srv_status = 'OFF'");
            Assert.False(new Functions().checkSrvMaintenanceAndProcess());
            Assert.Empty(Db.Rows("SELECT * FROM Modules_Notifications"));
        }

        [Fact]
        public void ANotificationIsStoredAndItsIdReadBack()
        {
            var notification = new Modules_Notifications { module_name = "Draw", subject = "subject", body = "body", priority = 2, date = "20261218101010101" };
            Assert.Equal("True", new Functions().pushBOModuleNotification(notification));
            object[] row = Db.Rows("SELECT id, module_name, subject, body, priority, date, isNotificationPopUp, isRead FROM Modules_Notifications").Single();
            // Besides the given fields, the stored row has the pop-up flag set and the read flag
            // cleared.
            Assert.Equal(new object[] { "Draw", "subject", "body", 2, "20261218101010101", true, false }, row.Skip(1));
            Assert.Contains("END Notification Added :  True, GeneratedID : " + row[0], Db.Logs());
        }

        static void Transaction(string id, int sender, string status, string type, DateTime treated)
        {
            Db.Rows("INSERT INTO Transactions (TranSimID, SenderID, Status, Type, TimeStampTreated) VALUES (@p0, @p1, @p2, @p3, @p4)", id, sender, status, type, treated.ToString("yyMMddHHmmssfff"));
        }

        [Fact]
        public void TheDrawTakesLastWeeksApprovedTransactionsAndStoresDistinctWinners()
        {
            // Sunday at the start of the current week. T1 (Thursday noon before it), T2 (six days
            // before it) and T3 (late on that Sunday) are kept. Left out are T4 (approved, then
            // reversed), T5 (a Cashout), T6 (pending), T7 (a full week earlier) and T8 (the day
            // after).
            DateTime sunday = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
            DateTime lastWeek = sunday.AddDays(-3).AddHours(12);
            Transaction("T1", 1, "Approved", "WalletToWallet", lastWeek);
            Transaction("T2", 1, "Approved", "WalletToPhone", sunday.AddDays(-6));
            Transaction("T3", 2, "Approved", "WalletToMerchantPull", sunday.AddHours(23));
            Transaction("T4", 3, "Approved", "WalletToWallet", lastWeek);
            Transaction("T4", 3, "Reversed", "WalletToWallet", lastWeek.AddHours(1));
            Transaction("T5", 4, "Approved", "Cashout", lastWeek);
            Transaction("T6", 5, "Pending", "WalletToWallet", lastWeek);
            Transaction("T7", 6, "Approved", "WalletToWallet", sunday.AddDays(-7));
            Transaction("T8", 7, "Approved", "WalletToWallet", sunday.AddDays(1));
            Db.Rows("INSERT INTO UserMaster (UserID, MobileNo) VALUES (1, @p0)", Db.Encrypt("96171111111"));

            Assert.True(new Functions().GenerateDraw());

            List<object[]> entries = Db.Rows("SELECT TranSimID, DrawNo, ID FROM Users_Draw ORDER BY TranSimID");
            Assert.Equal(new[] { "T1", "T2", "T3" }, entries.Select(e => e[0]));
            Assert.All(entries, e => Assert.Equal(1, e[1]));
            // NumberOfWinner is 3, but only senders 1 and 2 have entries, so only two winners are
            // stored, each once.
            Assert.Equal(new object[] { 1, 2 }, Db.Rows("SELECT Winner FROM Users_Draw_Results WHERE DrawNo = 1 ORDER BY Winner").Select(r => r[0]));
            // LastIDRead moves to the highest entry ID and LastDateTreated to today.
            Assert.Equal(new object[] { entries.Max(e => (int)e[2]), DateTime.Today.ToString("yyyyMMdd") }, Db.Rows("SELECT LastIDRead, LastDateTreated FROM Draw_Config").Single());
            Assert.Equal(1, Db.Scalar("SELECT LastDrawNo FROM SystemIDs"));
            string sms = (string)Db.Scalar("SELECT Message FROM SMS");
            Assert.StartsWith("Winners For DrawNo :1. ", sms);
            // Sender 1 has a mobile in UserMaster and holds 2 of the 3 entries, so 2/3 = 0.6667.
            // Sender 2 has no UserMaster row, so it shows as UserId 2 with 1/3 = 0.3333.
            Assert.Contains("96171111111,2,0.6667", sms);
            Assert.Contains("UserId 2,1,0.3333", sms);
        }

        [Fact]
        public void WithoutNewEntriesThereIsNoDraw()
        {
            // With no transactions there is nothing to draw from: the draw number stays 0 and one
            // error log is written.
            Assert.False(new Functions().GenerateDraw());
            Assert.Equal(0, Db.Scalar("SELECT LastDrawNo FROM SystemIDs"));
            Assert.Empty(Db.Rows("SELECT * FROM Users_Draw_Results"));
            Assert.Single(Db.Rows("SELECT * FROM Modules_Logs WHERE FunctionName = 'Error GenerateDraw'"));
        }

        [Fact]
        public void ProbabilitiesFollowPointsAndRandomStaysInRange()
        {
            var functions = new Functions();
            var entries = new[] { 1, 1, 1, 2 }.Select(u => new Users_Draw { UserID = u, Points = 1 }).ToList();
            List<UsersProbability> probabilities = functions.GetProbability(entries);
            // User 1 holds three one-point entries and user 2 holds one, so the results are 3/4 =
            // 0.75 and 1/4 = 0.25, one row per user.
            Assert.Equal(new[] { "1:3:0.75", "2:1:0.25" }, probabilities.Select(p => p.UserID + ":" + p.Points + ":" + p.Probability));
            Assert.Equal(0, functions.GetRandom(0));
            // GetRandom(n) gives values from 0 to n - 1, and GetRandom(0) gives 0; 300 calls with
            // 3 are expected to hit all three values.
            Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 300).Select(i => functions.GetRandom(3)).Distinct().OrderBy(v => v));
        }

        [Theory]
        [InlineData("TRUE", 2)]
        [InlineData("FALSE", 0)]
        public void LogsAreWrittenOnlyWhileTheyAreSwitchedOn(string setting, int rows)
        {
            var functions = new Functions();
            // LogTrace and LogError are private string switches. TRUE lets InsertLogs and
            // InsertErrorLogs write, and FALSE stops both.
            typeof(Functions).GetField("LogTrace", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(functions, setting);
            typeof(Functions).GetField("LogError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(functions, setting);
            functions.InsertLogs("Trace", "a trace");
            try
            {
                throw new InvalidOperationException("an error");
            }
            catch (Exception e)
            {
                functions.InsertErrorLogs("Error", e);
            }
            // Both rows carry this copy's name and a yyMMdd date prefix; the error row's
            // description is just the exception message.
            Assert.Equal(rows, Db.Rows("SELECT * FROM Modules_Logs WHERE ApplicationName = 'DrawSimulator1' AND Date LIKE @p0", DateTime.Now.ToString("yyMMdd") + "%").Count);
            Assert.Equal(rows == 0 ? new string[0] : new[] { "a trace", "an error" }, Db.Logs());
        }
    }
}
