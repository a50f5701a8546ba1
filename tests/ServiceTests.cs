/*
 * Drives the Windows service class directly instead of through the service controller. A nested
 * subclass swaps the private timer for one the test can read and exposes OnStart and OnStop. Each
 * test resets the database, calls a start, stop, tick or schedule entry point, then checks the
 * timer and the log descriptions. The last test checks the installer's registration settings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;
using TorleVik;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        // The service with a timer of its own that raises nothing: the test sees what the service does to it.
        class Service : sKash_DrawSimulator
        {
            public readonly Timer Timer = new Timer(1);

            public Service()
            {
                // Set by reflection before any other call, so everything the service does to its
                // timer afterwards lands on this one.
                typeof(sKash_DrawSimulator).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, Timer);
            }

            public void Start() { OnStart(null); }

            public void Stop() { OnStop(); }
        }

        public ServiceTests()
        {
            Db.Reset();
        }

        [Fact]
        public void StartEnablesTheTimerAndStopDisablesIt()
        {
            var service = new Service();
            service.Start();
            Assert.True(service.Timer.Enabled);
            service.Stop();
            Assert.False(service.Timer.Enabled);
            Assert.Equal(new[] { "DrawSimulator Service Started", "DrawSimulator Service Stoped" }, Db.Logs());
        }

        [Fact]
        public void TickWithConfigurationChecksMaintenanceAndTakesTheConfiguredDelay()
        {
            Db.Rows("UPDATE Draw_Config SET srv_MsTimeDelay = 1234");
            Db.Rows("UPDATE Draw_SrvDetails SET srv_dateProcessed = '20200101000000000'");
            var service = new Service();
            // After the tick the timer runs again with srv_MsTimeDelay as its interval, and this
            // copy's old heartbeat is moved to now.
            service.WorkProcess(null, null);
            Assert.Equal(1234, service.Timer.Interval);
            Assert.True(service.Timer.Enabled);
            Assert.Contains("IN CURRENT TICK = 1", Db.Logs());
            Assert.Contains("GenerateDraw", Db.Logs());
            Assert.Contains("OUT isProcessON = True NEXT TICK = 2 IN 1234 ms", Db.Logs());
            Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), (string)Db.Scalar("SELECT srv_dateProcessed FROM Draw_SrvDetails"));
        }

        [Theory]
        [InlineData("DELETE FROM Draw_Config")]
        [InlineData("UPDATE Draw_Config SET srv_MsTimeDelay = 0")]
        public void TickWithoutConfigurationLogsAndGoesOnTicking(string change)
        {
            // A missing Draw_Config row and a zero delay are both treated as having no
            // configuration: no draw happens, but the timer keeps running.
            Db.Rows(change);
            var service = new Service();
            service.WorkProcess(null, null);
            Assert.True(service.Timer.Enabled);
            Assert.Contains(Db.Logs(), l => l.StartsWith("Couldnt get Draw configuration"));
            Assert.DoesNotContain("GenerateDraw", Db.Logs());
        }

        [Fact]
        public void TickThatFailsLogsTheErrorAndGoesOnTicking()
        {
            // A negative delay makes the tick fail; the error is logged and the timer still runs
            // again.
            Db.Rows("UPDATE Draw_Config SET srv_MsTimeDelay = -1");
            var service = new Service();
            service.WorkProcess(null, null);
            Assert.True(service.Timer.Enabled);
            Assert.Single(Db.Rows("SELECT * FROM Modules_Logs WHERE FunctionName = 'Error Log GenerateDraw Process'"));
        }

        [Theory]
        [InlineData("isDaily", 1, 0, 1, 0, true)]
        [InlineData("isDaily", 2, 0, 1, 0, false)]
        [InlineData("isWeekly", 1, 0, 7, 0, true)]
        [InlineData("isWeekly", 1, 0, 7, 1, false)]
        [InlineData("isWeekly", 2, 0, 7, 0, false)]
        [InlineData("isMonthly", 1, 1, 0, 0, true)]
        [InlineData("isMonthly", 1, 0, 0, 0, false)]
        public void ScheduleDrawsWhenItIsDue(string kind, int every, int monthsAgo, int daysAgo, int valueOffset, bool draws)
        {
            DateTime today = DateTime.Today;
            // For weekly draws Value is a day of the week; otherwise it is a day of the month. For
            // example, on a Saturday an offset of 1 gives (6 + 1) % 7 = 0. A daily draw every 1
            // day last run yesterday draws, but every 2 days it waits. A weekly draw run seven
            // days ago draws on today's weekday, but not on tomorrow's or when set every 2 weeks.
            // A monthly draw run a month ago draws, but not when today was already treated.
            int value = kind == "isWeekly" ? ((int)today.DayOfWeek + valueOffset) % 7 : today.Day + valueOffset;
            Db.Rows("UPDATE Draw_Config SET Hour = @p0, Every = @p1, Value = @p2, LastDateTreated = @p3, isDaily = @p4, isWeekly = @p5, isMonthly = @p6",
                DateTime.Now.Hour, every, value, today.AddMonths(-monthsAgo).AddDays(-daysAgo).ToString("yyyyMMdd"), kind == "isDaily", kind == "isWeekly", kind == "isMonthly");
            new Service().GenerateDraw();
            Assert.Equal(draws, Db.Logs().Exists(l => l.StartsWith("Generating Draw on")));
        }

        [Fact]
        public void ScheduleDrawsOnlyAtItsHour()
        {
            // Reset's Hour is the next hour, so even with an old LastDateTreated nothing runs and
            // nothing is logged.
            Db.Rows("UPDATE Draw_Config SET LastDateTreated = '20200101'");
            new Service().GenerateDraw();
            Assert.Empty(Db.Logs());
        }

        [Fact]
        public void TheInstallerRegistersTheServiceUnderLocalSystem()
        {
            Assert.True(typeof(ProjectInstaller).GetCustomAttribute<RunInstallerAttribute>().RunInstaller);
            var installers = new ProjectInstaller().Installers;
            Assert.Equal("sKash_DrawSimulator", installers.OfType<ServiceInstaller>().Single().ServiceName);
            Assert.Equal(ServiceAccount.LocalSystem, installers.OfType<ServiceProcessInstaller>().Single().Account);
        }
    }
}
