/*
 * Gives the tests direct access to the service's database and to the file where the SMS gateway
 * records what it accepted. Rows is the one path to the database: Scalar, Logs, Reset and Copy all
 * build on it and share its @p0, @p1 parameter naming. Each test class calls Reset in its
 * constructor. Since all tests share this database and file, parallel test runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using TorleVik;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The service's database, reached through the SQL Server stand-in as the service reaches it.
    static class Db
    {
        public const string MobileKey = "MOBILE_AES_KEY_PLACEHOLDER";
        public static readonly string GatewayMessages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin/sms-messages.jsonl");

        public static List<object[]> Rows(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["DataContext"].ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Values bind by position, the first as @p0 and the next as @p1; a null is
                    // sent as DBNull so NULL can be written.
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                connection.Open();
                var rows = new List<object[]>();
                // DELETE, INSERT and UPDATE statements also run through here and just return an
                // empty list.
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
                return rows;
            }
        }

        public static object Scalar(string sql, params object[] values)
        {
            // Null when the query returns no rows.
            return Rows(sql, values).Select(r => r[0]).FirstOrDefault();
        }

        public static List<string> Logs()
        {
            return Rows("SELECT Description FROM Modules_Logs ORDER BY ID").Select(r => (string)r[0]).ToList();
        }

        public static string Encrypt(string text)
        {
            return new clsEncryption().AesEncryptString(text, MobileKey);
        }

        // Empties every table and puts back the settings rows: a daily draw that is not due, this copy ON at priority 1.
        public static void Reset()
        {
            foreach (string table in new[] { "Draw_Config", "Modules_Logs", "SystemIDs", "Users_Draw", "Users_Draw_Results", "UserMaster", "SMS_Config", "SysConfig", "SMS", "Modules_Notifications", "Draw_SrvDetails", "Transactions" })
            {
                Rows("DELETE FROM " + table);
            }
            // Hour is set to the next hour, with 23 wrapping to 0, so the daily draw is not due
            // while a test runs. LastDateTreated is set to today, so the draw counts as already
            // run.
            Rows("INSERT INTO Draw_Config (Hour, isDaily, isWeekly, isMonthly, Every, Value, LastDateTreated, LastIDRead, NumberOfWinner, srv_MsTimeDelay, srv_autoSwitch, srv_minutesToNotifyMaintenance) "
                + "VALUES (@p0, '1', '0', '0', 1, 0, @p1, 0, 3, 60000, '1', 5)", (DateTime.Now.Hour + 1) % 24, DateTime.Today.ToString("yyyyMMdd"));
            Rows("INSERT INTO SystemIDs (LastDrawNo) VALUES (0)");
            Rows("INSERT INTO SMS_Config (SMSSender, SMSUsername, SMSPassword, SMSSenderID) VALUES ('http://127.0.0.1:8090/Soap/service/valsano', 'drawsim', @p0, 'DrawSim')",
                new clsEncryption().AesEncryptString("drawsim-sms", "SMS_PASSWORD_AES_KEY_PLACEHOLDER"));
            Rows("INSERT INTO SysConfig (mobileNbrsToAlert) VALUES ('96170000001')");
            Copy("DrawSimulator1", "ON", 1, 0);
            // Emptied so that SmsTests sees only the current test's messages.
            File.WriteAllText(GatewayMessages, "");
        }

        // A copy of the service in Draw_SrvDetails whose last heartbeat was minutesAgo minutes ago.
        public static void Copy(string name, string status, int priority, int minutesAgo)
        {
            // The heartbeat is written as yyyyMMddHHmmssfff. A minutesAgo of 10 puts it past the
            // five-minute maintenance threshold that Reset sets, and 0 keeps it fresh.
            Rows("INSERT INTO Draw_SrvDetails (srv_name, srv_status, srv_dateCreated, srv_dateProcessed, priority) VALUES (@p0, @p1, '', @p2, @p3)",
                name, status, DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyyMMddHHmmssfff"), priority);
        }
    }
}
