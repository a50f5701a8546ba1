/*
 * Runs a Windows service that polls a timer and starts draws on a configured daily, weekly or
 * monthly schedule. Each timer tick runs WorkProcess, which reads the first Draw_Config row,
 * resets the tick interval from it, checks the maintenance flag and then calls GenerateDraw.
 * GenerateDraw checks the current time against the schedule and LastDateTreated before asking
 * Functions to generate a draw. Both methods share the timer and switch it off while they work,
 * and WorkProcess switches it back on at the end of every tick.
 */
using TorleVik.ValsaNoService;
using System;
using System.Configuration;
using System.Linq;
using System.ServiceProcess;
using System.Web.Configuration;
using System.Web.Services;
 
namespace TorleVik
{
    public partial class sKash_DrawSimulator : ServiceBase
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so the work methods switch
        /// it off while they run to keep ticks from overlapping.
        /// </summary>
        System.Timers.Timer timer;
        Functions function = new Functions();

        //local
        string isTrace = ConfigurationManager.AppSettings["isTrace"];
        /// <summary>
        /// Interval in milliseconds for the first tick and the fallback whenever the draw
        /// configuration is missing or has a zero delay.
        /// </summary>
        int timerInterval = Convert.ToInt32(WebConfigurationManager.AppSettings["Timer"]);
        /// <summary>
        /// Starting count for the tick counter, which appears only in log messages.
        /// </summary>
        int timerTick = Convert.ToInt16(ConfigurationManager.AppSettings["timerTick"]);

        public sKash_DrawSimulator()
        {
            InitializeComponent();

            // Errors here are logged, not thrown, so the service object is still built.
            try
            {
                timer = new System.Timers.Timer(timerInterval);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(this.WorkProcess);
            }
            catch (Exception err)
            {
                function.InsertErrorLogs("Error Log DrawSimulator", err);
            }

        }

        /// <summary>
        /// Enabling the timer starts the first wait; WorkProcess first runs timerInterval ms later.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                timer.Enabled = true;
                function.InsertLogs("GenerateDraw", "DrawSimulator Service Started");
            }
            catch (System.Exception ex)
            {
                function.InsertErrorLogs("Error Log OnStart", ex);
                timer.Enabled = false;
            }
        }

        /// <summary>
        /// Switching the timer off stops further ticks.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                timer.Enabled = false;
                function.InsertLogs("GenerateDraw", "DrawSimulator Service Stoped");
            }
            catch (System.Exception ex)
            {
                function.InsertErrorLogs("Error Log OnStop", ex);
                timer.Enabled = false;
            }
        }

        /// <summary>
        /// Elapsed handler that sets the next interval and decides whether this tick tries a draw.
        /// </summary>
        public void WorkProcess(object sender, EventArgs e)
        {
            //call the required function
            try
            {
                timer.Enabled = false;
                DataContext db = new DataContext();

                // With a starting value of 0, the first tick logs "IN CURRENT TICK = 1".
                timerTick++;
                function.InsertLogs("PROCESS", "IN CURRENT TICK = " + timerTick);
                // Checked before the configuration is read; its result gates GenerateDraw and is
                // logged at the end of the tick.
                bool isProcessON = function.checkSrvMaintenanceAndProcess();

                //Get Draw Config//
                DBModel.Draw_Config draw_Config = db.MDraw_Config.FirstOrDefault();
                // A Timer interval must be above zero, so a zero delay is treated like a missing
                // row and the default interval is used.
                if (draw_Config == null || draw_Config.srv_MsTimeDelay == 0)
                {
                    timer.Interval = timerInterval;
                    function.InsertLogs("ERROR", "Couldnt get Draw configuration-" +
                            "Didnt Run The Service " + " NEXT TICK = " + (timerTick + 1) + " IN " + timer.Interval + " ms");
                    timer.Enabled = true;

                }
                else
                {
                    // Read again on every tick, so a changed delay takes effect on the next tick
                    // without a restart.
                    timer.Interval = draw_Config.srv_MsTimeDelay;

                    if (isProcessON)
                    {
                        // Trace mode only adds a log line; both branches call GenerateDraw.
                        if (isTrace.ToUpper() == "TRUE")
                        {
                            function.InsertLogs("GenerateDraw", "GenerateDraw");
                            this.GenerateDraw();
                        }
                        else
                            this.GenerateDraw();
                    }
                }

                function.InsertLogs("PROCESS", "OUT isProcessON = " + isProcessON +
                            " NEXT TICK = " + (timerTick + 1) + " IN " + timer.Interval + " ms");
                // Reached on both branches, and also after GenerateDraw returns early, so polling
                // continues.
                timer.Enabled = true;
            }
            catch (System.Exception ex)
            {
                function.InsertErrorLogs("Error Log GenerateDraw Process", ex);
                // Polling resumes even after a failure.
                timer.Enabled = true;
            }

        }


        /// <summary>
        /// Runs only during the configured hour. Daily, weekly and monthly flags are checked one
        /// after another, so each set flag can start its own draw.
        /// </summary>
        public void GenerateDraw()
        {
            try
            {
                // Switched back on at the end of this method or by WorkProcess.
                timer.Enabled = false;
                DateTime dateNow = DateTime.Now;
                DataContext db = new DataContext();

                DBModel.Draw_Config draw_Config = db.MDraw_Config.FirstOrDefault();

                // Gestion des DAte dans la condition
                DateTime Draw_Date = DateTime.ParseExact(draw_Config.LastDateTreated, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);


                if (dateNow.Hour == draw_Config.Hour)
                {
                    if (draw_Config.isDaily)
                    {
                        // Draw_Date is at midnight, so three days and fourteen hours later this
                        // gives 3 and matches Every = 3.
                        int days = (dateNow - Draw_Date).Days;

                        if (days >= draw_Config.Every)
                        {
                            function.InsertLogs("GenerateDraw", "Generating Draw on " + dateNow.ToString("yyyy-MM-dd") + "On Daily Basis Every " + draw_Config.Every + " Day(s)");
                            if (function.GenerateDraw())
                            {
                                function.InsertLogs("GenerateDraw", "Generated Draw on " + dateNow.ToString("yyyy-MM-dd") + "On Daily Basis Every " + draw_Config.Every + " Day(s)");
                            }

                        }
                        else
                            return;
                    }
                    // A daily schedule that is not yet due returns before this point, so the
                    // weekly and monthly checks are skipped as well.
                    if (draw_Config.isWeekly)
                    {
                        int days = (dateNow - Draw_Date).Days;
                        // Fractional weeks: 10 days gives about 1.43, which meets Every = 1, but
                        // the weekday must also match.
                        double nbweeks = days / 7.0;

                        if (nbweeks >= draw_Config.Every)//every x  (number of  week(s))
                        {
                            // Sunday is 0 and Saturday is 6, so Value uses this numbering for
                            // weekly draws.
                            int daynow = (int)dateNow.DayOfWeek;

                            if (daynow == draw_Config.Value)//day of the Week
                            {
                                function.InsertLogs("GenerateDraw", "Generating Draw on " + dateNow.ToString("yyyy-MM-dd") + "On Weekly Basis On " + dateNow.DayOfWeek + " Every " + draw_Config.Every + " Week(s)");
                                if (function.GenerateDraw())
                                {
                                    function.InsertLogs("GenerateDraw", "Draw Generated on " + dateNow.ToString("yyyy-MM-dd") + "On Weekly Basis On " + dateNow.DayOfWeek + " Every " + draw_Config.Every + " Week(s)");
                                }

                            }
                        }
                        else
                            return;

                    }

                    if (draw_Config.isMonthly)
                    {
                        // Whole calendar months, ignoring days: November to February of the next
                        // year gives 12 + 2 - 11 = 3.
                        int months = (dateNow.Year - Draw_Date.Year) * 12 + dateNow.Month - Draw_Date.Month;

                        if (months >= draw_Config.Every)//every x month
                        {
                            // For monthly draws, Value is compared with the day of the month.
                            if (dateNow.Day == draw_Config.Value) //day of the Month
                            {
                                function.InsertLogs("GenerateDraw", "Generating Draw on " + dateNow.ToString("yyyy-MM-dd") + "On Monthly Basis On " + draw_Config.Value + " Every " + draw_Config.Every + " Month(s)");
                                if (function.GenerateDraw())
                                {
                                    function.InsertLogs("GenerateDraw", "Draw Generated on " + dateNow.ToString("yyyy-MM-dd") + "On Monthly Basis On " + draw_Config.Value + " Every " + draw_Config.Every + " Month(s)");
                                }
                            }
                        }
                        else
                            return;
                    }
                }

                timer.Enabled = true;
            }
            catch (Exception err)
            {
                // A missing configuration row also ends up here. The timer is left off, and the
                // calling WorkProcess switches it back on.
                function.InsertErrorLogs("Error Log WorkProcess", err);
            }

        }







    }
}
