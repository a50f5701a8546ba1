/*
 * Runs a weighted prize draw and a failover check for redundant service instances, all against a
 * SQL Server database named in the app configuration. GenerateDraw first calls GetUserList to copy
 * the week's qualifying approved wallet transactions into Users_Draw as one-point entries. It then
 * takes every entry above Draw_Config.LastIDRead, expands them into a ticket list by points, picks
 * up to NumberOfWinner distinct users, saves the results, advances the stored counters and sends
 * an SMS summary. checkSrvMaintenanceAndProcess writes this instance's heartbeat to
 * Draw_SrvDetails and then compares every listed service's last heartbeat against a configured
 * window to decide whether this instance should run. In auto-switch mode it may turn itself ON and
 * a stale service OFF according to priority, and it queues back-office notifications. Logging goes
 * through InsertLogs and InsertErrorLogs, which write Modules_Logs rows only when their app
 * setting reads "TRUE" in any letter case.
 */
using DBModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TorleVik
{
   
    partial class Functions
    {
        /// <summary>
        /// Read once per instance and compared upper-cased with "TRUE" in InsertLogs, so "true" and
        /// "True" both enable trace rows and any other text disables them.
        /// </summary>
        private string LogTrace = ConfigurationManager.AppSettings["LogTrace"];
        private string LogError = ConfigurationManager.AppSettings["LogError"];
        /// <summary>
        /// Used by every method that opens a SqlConnection by hand; the entity-based steps go
        /// through DataContext instead.
        /// </summary>
        private string connection = ConfigurationManager.ConnectionStrings["DataContext"].ConnectionString;
        /// <summary>
        /// Identifies this instance twice: as ApplicationName on every log row, and as the srv_name
        /// whose Draw_SrvDetails row is updated and matched during the maintenance check.
        /// </summary>
        private string srvName = ConfigurationManager.AppSettings["srvName"];
        /// <summary>
        /// Convert.ToBoolean accepts "True"/"False" in any letter case and turns a missing key into
        /// false; any other text throws while the instance is being constructed.
        /// </summary>
        private bool isTrace = Convert.ToBoolean(ConfigurationManager.AppSettings["isTrace"]);
        /// <summary>
        /// Adds one trace row per call and returns true even when tracing is switched off; a
        /// failure is passed to InsertErrorLogs and the method returns false.
        /// </summary>
        public bool InsertLogs(string Function, string Text)
        {
            try
            {
                if (LogTrace.ToUpper() == "TRUE")
                {
                    DataContext db = new DataContext();
                    Modules_Logs log = new Modules_Logs();
                    // The stamp is local time with a two-digit year, then month, day, 24-hour
                    // hour, minute and second, always 12 characters.
                    var time = DateTime.Now.ToString("yyMMddHHmmss");
                    log.ApplicationName = srvName;
                    log.FunctionName = Function;
                    log.Description = Text;
                    log.Date = time;
                    db.MModules_Logs.Add(log);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                // InsertErrorLogs never throws back, so a failing trace write produces at most one
                // further logging attempt.
                InsertErrorLogs("Error Log", ex);
                return false;
            }
        }
        /// <summary>
        /// Stores only exception.Message, with no stack trace or inner exception. It swallows its
        /// own failures and returns false, so catch blocks that call it never raise a second
        /// exception.
        /// </summary>
        public bool InsertErrorLogs(string FunctionName, Exception exception)
        {
            try
            {
                if (LogError.ToUpper() == "TRUE")
                {
                    DataContext db = new DataContext();
                    Modules_Logs log = new Modules_Logs();
                    string time = DateTime.Now.ToString("yyMMddHHmmss");
                    log.ApplicationName = srvName;
                    log.FunctionName = FunctionName;
                    log.Description = exception.Message;
                    log.Date = time;
                    db.MModules_Logs.Add(log);
                    db.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns an integer spread evenly over 0 to Count-1 by rejection sampling cryptographic
        /// random bytes; a Count of zero or less returns 0 without drawing.
        /// </summary>
        public int GetRandom(int Count)
        {
            try
            {
                if (Count <= 0)
                {
                    return 0;
                }
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    byte[] buffer = new byte[4];
                    // limit is the largest multiple of Count that is at most uint.MaxValue. For
                    // Count 10, uint.MaxValue % 10 is 5, so limit is 4294967290. The six values
                    // from there to the maximum are redrawn, which leaves exactly 429496729
                    // accepted values for each remainder.
                    uint limit = uint.MaxValue - (uint.MaxValue % (uint)Count);
                    uint value;
                    do
                    {
                        rng.GetBytes(buffer);
                        value = BitConverter.ToUInt32(buffer, 0);
                    } while (value >= limit);
                    // The remainder is below Count, so it always fits in an int.
                    return (int)(value % (uint)Count);
                }
            }
            catch (Exception ex)
            {
                InsertErrorLogs("Error Log GetRandom", ex);
                return 0;
            }
        }
        /// <summary>
        /// Order matters: entries are generated, candidates are read, winners are picked and saved
        /// one by one, and only then are DrawNo, LastIDRead, LastDateTreated and LastDrawNo
        /// committed together and the SMS sent. Returns false and logs on any exception.
        /// </summary>
        public bool GenerateDraw()
        {
            try
            {
                // The bool result is not checked, so the draw goes on over whatever entries
                // already exist when the insert fails.
                GetUserList();
                DataContext db = new DataContext();
                Draw_Config Config = db.MDraw_Config.FirstOrDefault();
                DateTime DateLastTreated = DateTime.ParseExact(Config.LastDateTreated, "yyyyMMdd", CultureInfo.InvariantCulture);
                clsEncryption cs = new clsEncryption();
                // The first SystemIDs row holds the running LastDrawNo counter used to number each
                // draw.
                SystemIDs SID = db.MSystemIDs.FirstOrDefault();

                // Only entries with an ID above the stored LastIDRead are candidates, so rows
                // consumed by an earlier completed draw are left out.
                List<Users_Draw> Draw = db.MUsers_Draw.Where(o => o.ID > Config.LastIDRead).ToList();
                if (Draw.Count == 0)
                {
                    int LastIDR = Draw.OrderByDescending(x => x.ID).Select(x => x.ID).First();
                    Config.LastIDRead = LastIDR;
                    db.SaveChanges();
                    InsertLogs("GenerateDraw", "Updating LastIDRead due an Error to " + LastIDR);
                    return false;
                }
                else
                {
                    // The highest candidate ID is kept aside and written to LastIDRead only after
                    // all winners are saved.
                    int LastIDRead = Draw.OrderByDescending(x => x.ID).Select(x => x.ID).First();
                    // The draw number is the stored counter plus one, for example LastDrawNo 41
                    // gives draw 42, and it is persisted at the end.
                    int CurrentDraw = SID.LastDrawNo + 1;

                    InsertLogs("GenerateDraw", "Generating Draw No " + CurrentDraw);

                    List<Users_Draw> Users = new List<Users_Draw>();
                    List<Users_Draw> ShuffledUsers = new List<Users_Draw>();

                    Users_Draw Winner = new Users_Draw();
                    Users_Draw_Results DrawResult = new Users_Draw_Results();

                    // Each entry is appended once per point, so a user's chance matches their
                    // share of points. For example, user A with two one-point entries and user B
                    // with one give the tickets A, A, B, and A wins the first pick two times in
                    // three.
                    foreach (var User in Draw)
                    {
                        for (int i = 0; i < User.Points; i++)
                        {
                            Users.Add(User);
                        }
                    }
                    InsertLogs("GenerateDraw", "Winner From  " + serializeToJSON(Users));
                    string SMS = "Winners For DrawNo :" + CurrentDraw + ".";
                    // Computed once from the full ticket list before any winner is removed, so the
                    // probability reported in the SMS is each user's share in the first round, not
                    // their chance in the round where they won.
                    var UserProbability = GetProbability(Users);
                    // Runs NumberOfWinner rounds; once the tickets run out, each remaining round
                    // only logs how many winners were found.
                    for (int j = 0; j < Config.NumberOfWinner; j++)
                    {
                        if (Users.Count() > 0)
                        {
                            Random rnd = new Random();
                            InsertLogs("GenerateDraw", "Winner From List " + serializeToJSON(Users));
                            // The list is shuffled with System.Random and then indexed by the
                            // cryptographic GetRandom, so the final pick is uniform over the
                            // remaining tickets.
                            ShuffledUsers = Users.OrderBy(item => rnd.Next()).ToList();
                            InsertLogs("GenerateDraw", "Winner From ShuffledList " + serializeToJSON(ShuffledUsers));
                            // GetRandom returns a value below Count, so Skip leaves at least one
                            // ticket and First does not throw.
                            Winner = ShuffledUsers.Skip(GetRandom(ShuffledUsers.Count)).Take(1).First();
                            InsertLogs("GenerateDraw", "Winner UserID " + Winner.UserID);
                            DrawResult.DateCreated = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            // Winners are taken from the same tickets passed to GetProbability, so
                            // a matching row exists whenever that call succeeded.
                            UsersProbability Winningfactor = UserProbability.Where(o => o.UserID == Winner.UserID).FirstOrDefault();
                            // The winner's stored MobileNo is read from UserMaster and passed
                            // through cs.AesDecryptString before it goes into the SMS.
                            var UserPhone = cs.AesDecryptString(db.MUserMaster.Where(o => o.UserID == Winner.UserID).Select(o => o.MobileNo).FirstOrDefault(), "MOBILE_AES_KEY_PLACEHOLDER");
                            // With no usable number, the user ID is written instead, so the SMS
                            // still names every winner.
                            if (UserPhone == null || UserPhone == "")
                            {
                                UserPhone = "UserId " + Winner.UserID;
                            }
                            // Each winner appends " phone,points,probability;", for example "
                            // UserId 17,3,0.25;".
                            SMS = SMS + " " + UserPhone + "," + Winningfactor.Points + "," + Winningfactor.Probability + ";";

                            DrawResult.DrawNo = CurrentDraw;
                            DrawResult.Winner = Winner.UserID;
                            db.MUsers_Draw_Results.Add(DrawResult);
                            // Removes every ticket of the winner, so a user can win at most once
                            // per draw and the next pick is made from the other users only.
                            Users = Users.Where(o => o.UserID != Winner.UserID).ToList();
                            // Saving inside the loop stores each result before the next pick.
                            db.SaveChanges();
                        }
                        else
                        {
                            InsertLogs("GenerateDraw", "Getting " + j + " out of " + Config.NumberOfWinner + " Winner(s)");
                        }
                    }

                    // Every candidate entry is stamped with the draw number, winners and
                    // non-winners alike; the SaveChanges below commits this together with the
                    // counter updates.
                    foreach (var User in Draw)
                    {
                        User.DrawNo = CurrentDraw;
                    }

                    Config.LastDateTreated = DateTime.Now.ToString("yyyyMMdd");
                    Config.LastIDRead = LastIDRead;
                    SID.LastDrawNo = CurrentDraw;
                    db.SaveChanges();

                    // Replaces the final ';' with '.'. With no winner the header's own '.' is
                    // removed and put back, so "Winners For DrawNo :42." is unchanged.
                    SMS = SMS.Remove(SMS.Length - 1);
                    SMS = SMS + ".";
                    // The SMS is sent only after the counters have been saved.
                    SendSMS(SMS);
                    return true;
                }

            }
            catch (Exception ex)
            {
                InsertErrorLogs("Error GenerateDraw", ex);
                return false;
            }

        }
        /// <summary>
        /// Adds one Users_Draw row per qualifying transaction, with the sender as UserID, 1 point,
        /// DrawNo 0 and the current server time as DateCreated. Returns true when the statement ran
        /// and false when the dry run or the execution failed.
        /// </summary>
        public bool GetUserList()
        {
            try
            {
                InsertLogs("GetUserList", "Getting list of Users");
                // DATEDIFF in weeks counts Sunday boundaries, and DATEADD from day 0 lands on a
                // Monday, so the window runs from one Monday up to the next. Run Monday through
                // Saturday it covers the previous Monday-to-Sunday week; run on a Sunday it covers
                // the week ending that day. Each bound is the two-digit year, month and day
                // followed by nine zeros and is compared with TimeStampTreated as text. Any
                // TranSimID that also appears as Reversed in the same types is excluded.
                string command = @" declare @Sunday datetime
                                    set @Sunday =  DATEADD(wk, DATEDIFF(wk, 6, GETDATE()), 0)
                                    declare @Monday datetime
                                    set @Monday =  DATEADD(wk, DATEDIFF(wk, 6, GETDATE()), 7) 
                                    insert into Users_Draw(TranSimID,UserID,DateCreated,Points,DrawNo) 
                                    ( select TranSimID,SenderID As UserID,format(getdate(),'yyyyMMddHHmmssffff') As DateCreated,1 as Points,0 As DrawNo from Transactions 
                                        where  
                                        Status ='Approved' and Type in ('WalletToWallet','WalletToPhone','WalletToMerchantPull','WalletToMerchantPush','WalletToPhiloshopic','WalletToMerchantOnline','WalletToMerchantOnlineSDK') and
                                        TimeStampTreated >= (select right(convert(varchar,@Sunday ,112),6)+ '000000000') and 
                                        TimeStampTreated < (select right(convert(varchar,@Monday ,112),6)+ '000000000') 
                                        and TranSimID not in (select TranSimID from Transactions where Status = 'Reversed' and  type in ('WalletToWallet','WalletToPhone','WalletToMerchantPull','WalletToMerchantPush','WalletToPhiloshopic','WalletToMerchantOnline','WalletToMerchantOnlineSDK'))
                                        )";

                using (SqlConnection myConnection = new SqlConnection(connection))
                {
                    // ValidQuery runs the statement inside a rolled-back transaction; only when
                    // that dry run raises no SQL error is the insert executed for real.
                    if (ValidQuery(command))
                    {
                        if (myConnection.State == System.Data.ConnectionState.Open)
                        { myConnection.Close(); }
                        myConnection.Open();
                        SqlCommand myCommand = new SqlCommand(command, myConnection);
                        // ExecuteReader runs the INSERT; the reader it returns is never read.
                        myCommand.ExecuteReader();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                InsertErrorLogs("ErrorLog ",ex);
                return false;
            }
        }
        /// <summary>
        /// Groups tickets by distinct UserID, sums their Points, and divides by the total. With
        /// tickets carrying A=2 and B=1 points, the total is 3, so A gets 0.6667 and B gets 0.3333.
        /// On the expanded list from GenerateDraw, an entry with p points adds p times p; with
        /// one-point entries this equals the ticket count. An empty list gives an empty result, and
        /// null is returned on an exception.
        /// </summary>
        public List<UsersProbability> GetProbability(List<Users_Draw> Draw)
        {
            try
            {
                int totalDrawPoints = Draw.Sum(o => o.Points);
                var UserIDs = Draw.Select(o => o.UserID).Distinct();
                List<UsersProbability> UProb = new List<UsersProbability>();

                foreach (var id in UserIDs)
                {
                    UsersProbability Up = new UsersProbability();
                    Up.UserID = id;
                    Up.Points = Draw.Where(o => o.UserID == id).Sum(o => o.Points);
                    // Casting to double avoids integer division, which would give 0 for every user
                    // below the full total.
                    Up.Probability = Math.Round((Up.Points / (double)totalDrawPoints), 4);
                    UProb.Add(Up);
                }
                InsertLogs("GetProbability", "List of User Probability :" + serializeToJSON(UProb));
                return UProb;
            }
            catch (Exception ex)
            {
                InsertErrorLogs("ErrorLog ", ex);
                return null;
            }

        }
       
        /// <summary>
        /// Wraps the text as BEGIN TRANSACTION … ROLLBACK TRANSACTION, so the statement really runs
        /// and is then undone. true means it ran without a SQL error.
        /// </summary>
        public bool ValidQuery(string Query)
        {
            try
            {
                Query = "BEGIN TRANSACTION " + Query + " ROLLBACK TRANSACTION";
                return ExecuteQuery(Query);
            }
            catch (Exception ex)
            {
                InsertErrorLogs("Error Log", ex);
                return false;
            }
        }
        /// <summary>
        /// Opens a new connection per call and runs the text as a non-query. It returns true on
        /// success, or logs and returns false on failure.
        /// </summary>
        public bool ExecuteQuery(string Query)
        {
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connection))
                {
                    SqlCommand myCommand = new SqlCommand(Query, myConnection);
                    if (myConnection.State == System.Data.ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                InsertErrorLogs("Error Log", ex);
                return false;
            }

        }
        private string serializeToJSON(Object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
     
        /// <summary>
        /// Returns true when this instance should do its work: its own row must be ON, or an
        /// auto-switch must have turned it ON during this call.
        /// </summary>
        public bool checkSrvMaintenanceAndProcess()
        {
            // Starts false, so an early failure means this instance does not process.
            bool doContinueProcess = false;
            try
            {
                DataContext db = new DataContext();
                var config = db.MDraw_Config.FirstOrDefault();
                InsertLogs("checkSrvMaintenanceAndProcess", "START service name = " + srvName);
                // The heartbeat: this instance's srv_dateProcessed is set to now as
                // yyyyMMddHHmmssfff. It is refreshed before the list is read, so this instance's
                // own row normally passes the staleness test below.
                string resStr = updateService("srv_dateProcessed", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                // updateService returns "True", "False" or "error"; lower-casing and trimming
                // catches all failure forms.
                if (resStr.Trim().ToLower().Equals("error") || resStr.Trim().ToLower().Equals("false"))
                {
                    InsertLogs("ERROR", "Couldnt update dateProcessed for " + srvName);
                }

                List<WindowsServiceDescription> services = getDrawServicesDetails();
                if (services != null && services.Count != 0)
                {
                    //check this services maintenance
                    foreach (WindowsServiceDescription srv in services)
                    {

                        // The base decision comes from this instance's own row, matched by name
                        // ignoring case and surrounding spaces; its status must read ON.
                        if (srv.srv_name.Trim().ToLower().Equals(srvName.Trim().ToLower()))
                        {
                            doContinueProcess = this.doContinueProcess(srv.srv_status);
                        }
                        // With auto-switch on, each service whose last heartbeat plus
                        // srv_minutesToNotifyMaintenance is at or before now, and whose status is
                        // still ON, may be taken over by this instance.
                        if (config.srv_autoSwitch) ///AUTO SWITCH MODE IS ON
                        {
                            //check if service meets maintenance condition ie last processing time > maintenanceTime
                            if (srv.srv_dateProcessed.AddMinutes(config.srv_minutesToNotifyMaintenance) <= DateTime.Now && srv.srv_status.Trim().ToUpper().Equals("ON"))
                            {
                                //service in maintenance
                                Predicate<WindowsServiceDescription> lookup = s => s.srv_name == srvName;
                                // This lookup matches the name exactly, unlike the trimmed,
                                // case-insensitive match used for the base decision above.
                                var currentSrv = services.Find(lookup);
                                string res = "";
                                if (currentSrv != null)
                                {
                                    // A priority-1 instance takes over at once: one batch sets its
                                    // own status ON and the stale service OFF.
                                    if (currentSrv.priority == 1)
                                    {

                                        InsertLogs("checkSrvMaintenanceAndProcess", "Contact Draw SERVICES STATUS BEFORE SWITCH " + serializeToJSON(services));
                                        res = updateService("srv_status", "ON", srv.srv_name);
                                        if (res.Trim().ToLower().Equals("error") || res.Trim().ToLower().Equals("false"))
                                        {
                                            InsertLogs("ERROR", "Couldnt update STATUS for " + srvName + " and Down Sevice : " + srv.srv_name);
                                        }

                                        // Set to true whether or not the status update reported
                                        // success.
                                        doContinueProcess = true;

                                    }
                                    //if current service is not priority 1 than make sure all services before it is down in order to turn him on
                                    else if (currentSrv.priority == 0)
                                    {
                                        // Priority 0 is treated as a configuration error, and
                                        // nothing is switched.
                                        InsertLogs("Error", "ERROR Invalid Priority 0 for current service srvname = " + srvName);

                                    }
                                    else
                                    {
                                        // A priority N instance takes over only when the services
                                        // at priorities 1 to N-1 are all stale.
                                        bool isBeforeInMaintenance = false;

                                        // Stops at the first lower-priority service that is still
                                        // fresh, which leaves the flag false. A missing priority
                                        // is logged and leaves the flag unchanged. For example, at
                                        // priority 3, a stale priority 1 and a fresh priority 2
                                        // give false. A stale priority 1 and a missing priority 2
                                        // give true.
                                        for (int i = 1; i < currentSrv.priority; i++)
                                        {
                                            Predicate<WindowsServiceDescription> Lookup = s => s.priority == i;
                                            var SrvToLook = services.Find(Lookup);
                                            if (SrvToLook != null)
                                            {
                                                if (SrvToLook.srv_dateProcessed.AddMinutes(config.srv_minutesToNotifyMaintenance) <= DateTime.Now)
                                                {
                                                    isBeforeInMaintenance = true;
                                                }
                                                else
                                                {
                                                    isBeforeInMaintenance = false;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                InsertLogs("checkSrvMaintenanceAndProcess", "WARNING Invalid Priority Sequence - No services with priority between 1 and " + (currentSrv.priority - 1) + " were found and current service priority is not 1 - Current service will be turned ON " + srv);

                                            }
                                        }
                                        // The service switched OFF is the stale one from the outer
                                        // loop, not necessarily one of the lower-priority rows
                                        // just checked.
                                        if (isBeforeInMaintenance)
                                        {
                                            res = updateService("srv_status", "ON", srv.srv_name);
                                            if (res.Trim().ToLower().Equals("error") || res.Trim().ToLower().Equals("false"))
                                            {
                                                InsertLogs("ERROR", "Couldnt update STATUS for " + srvName + " and Down Service : " + srv.srv_name);
                                            }
                                            doContinueProcess = true;
                                        }
                                    }
                                    // res stays "" when no switch was attempted, so a notification
                                    // is sent only when the update reported changed rows.
                                    if (res.Trim().ToLower().Equals("true"))
                                    {
                                        // The statuses are read again so the log shows the state
                                        // after the switch.
                                        var tmpSrv = getDrawServicesDetails();
                                        InsertLogs("Draw Simulator SERVICES STATUS AFTER SWITCH", (tmpSrv == null ? "GetDrawSimulatorServicesDetailsReturned NULL" : serializeToJSON(tmpSrv)));
                                        DBModel.Modules_Notifications not = new Modules_Notifications();
                                        not.subject = "Service " + srvName + " Maintenance";
                                        // The elapsed time is the Days, Hours and Minutes parts of
                                        // a single TimeSpan, for example "1 Days 3 Hours 5
                                        // minutes". Inside this branch auto-switch is on, so the
                                        // text always reads ON.
                                        not.body = "AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srvName + " is turned ON instead at priority : " + currentSrv.priority;
                                        not.date = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                        not.module_name = "Draw";
                                        not.priority = 1;
                                        string resPush = pushBOModuleNotification(not);
                                        // "false" after trimming, or "error", counts as a failed
                                        // push; both outcomes are logged.
                                        if (resPush.ToLower().Trim().Equals("false") || resPush.ToLower().Equals("error"))
                                        {
                                            InsertLogs("ERROR", "NOT NOTIFIED => AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srvName + " is turned ON instead at priority : " + currentSrv.priority);
                                        }
                                        else
                                        {
                                            InsertLogs("ERROR", "NOTIFIED => AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srvName + " is turned ON instead at priority : " + currentSrv.priority);
                                        }
                                    }

                                }
                                else
                                {
                                    InsertLogs("ERROR", "Couldnt find current service with srvname = " + srvName);
                                }
                            }
                        }
                        else ///AUTO SWITCH MODE IS OFF
                        {
                            //check if conditions is valid for notification
                            if (srv.srv_dateProcessed.AddMinutes(config.srv_minutesToNotifyMaintenance) <= DateTime.Now)
                            {
                                // With auto-switch off, every stale service is reported whatever
                                // its status, no status is changed, and a notification is queued
                                // on each run for as long as it stays stale.
                                DBModel.Modules_Notifications not = new Modules_Notifications();
                                not.subject = "Service Maintenance";
                                not.body = "AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srv.srv_name + " status is currently " + srv.srv_status;
                                not.date = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                not.module_name = "Draw";
                                not.priority = 1;
                                string resPush = pushBOModuleNotification(not);
                                if (resPush.ToLower().Trim().Equals("false") || resPush.ToLower().Equals("error"))
                                {
                                    InsertLogs("ERROR", "NOT NOTIFIED => AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srv.srv_name + " status is currently " + srv.srv_status);

                                }
                                else
                                {
                                    InsertLogs("ERROR", "NOTIFIED => AutoSwitch Mode " + (config.srv_autoSwitch ? "ON" : "OFF") + " : Service " + srv.srv_name + " not running since " + (DateTime.Now - srv.srv_dateProcessed).Days + " Days " + (DateTime.Now - srv.srv_dateProcessed).Hours + " Hours " + (DateTime.Now - srv.srv_dateProcessed).Minutes + " minutes. Service " + srv.srv_name + " status is currently " + srv.srv_status);
                                }

                            }
                        }
                    }
                }
                else
                {
                    // A null list (a read error) or an empty one leaves the result false.
                    InsertLogs("ERROR", "Process will not run : services list nullOrEmpty");
                }
                InsertLogs("END", "Is Service On = " + doContinueProcess);
                return doContinueProcess;
            }
            catch (Exception ex)
            {
                // On an exception, whatever decision had been reached so far is returned.
                InsertLogs("ERROR", "Is Service On = " + doContinueProcess + " - Exception message : " + ex.Message);
                return doContinueProcess;
            }
        }
        /// <summary>
        /// Inserts the notification as an unread pop-up, and OUTPUT inserted.id returns the new
        /// row's id. Returns "True" when that id is 1 or more, or "error" on any exception.
        /// </summary>
        public string pushBOModuleNotification(DBModel.Modules_Notifications notification)
        {
            SqlCommand cmd = null;
            SqlConnection conn = null;
            try
            {
                InsertLogs("pushBOModuleNotification", "START notification : " + serializeToJSON(notification));
                conn = new SqlConnection(connection);
                cmd = new SqlCommand();
                string strSql = "insert into Modules_Notifications (module_name, subject,body,priority,date,isNotificationPopUp,isRead) " +
                            " output inserted.id " +
                            "values (@module_name, @subject,@body,@priority,@date,@isNotificationPopUp,@isRead) ";
                cmd.Connection = conn;
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }

                if (isTrace)
                {
                    InsertLogs("pushBOModuleNotification", "DBConnection Opened");
                    conn.Open();
                }
                else
                {
                    conn.Open();
                }
                cmd.CommandText = strSql;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@module_name", notification.module_name);
                cmd.Parameters.AddWithValue("@subject", notification.subject);
                cmd.Parameters.AddWithValue("@body", notification.body);
                cmd.Parameters.AddWithValue("@priority", notification.priority);
                cmd.Parameters.AddWithValue("@date", notification.date);
                cmd.Parameters.AddWithValue("@isNotificationPopUp", true);
                cmd.Parameters.AddWithValue("@isRead", false);
                // The cast requires the id column to come back as an int; any other type throws
                // and produces "error".
                var id = (int)cmd.ExecuteScalar();
                conn.Close();
                var resultBool = (id >= 1).ToString();
                if (isTrace)
                {
                    InsertLogs("pushBOModuleNotification", "DBConnection Closed");
                }
                InsertLogs("pushBOModuleNotification", "END Notification Added :  " + resultBool + ", GeneratedID : " + id);
                return resultBool;
            }
            catch (Exception ex)
            {
                InsertLogs("pushBOModuleNotification", "ERROR Exception message : " + ex.Message);
                return "error";
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Sets one column of this instance's row to value. With downSrvName given, the same
        /// command also sets that service's srv_status to OFF. field goes into the SQL text as a
        /// column name rather than as a parameter, so only column names belong there; the callers
        /// here pass srv_dateProcessed and srv_status.
        /// </summary>
        private string updateService(string field, string value, string downSrvName = "")
        {
            SqlCommand cmd = null;
            SqlConnection conn = null;
            try
            {
                InsertLogs("updateService", "START Parameters : field = " + field + ", value = " + value + ", srvName = " + srvName);
                conn = new SqlConnection(connection);
                cmd = new SqlCommand();
                cmd.Connection = conn;
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                if (isTrace)
                {
                    InsertLogs("updateService", "DBConnection Opened");
                    conn.Open();
                }
                else
                {
                    conn.Open();
                }
                // The empty default selects the single-row update for this instance only.
                if (downSrvName.Equals(""))
                {
                    string strSql = "update Draw_SrvDetails set " + field + " =@value where srv_name=@srvName";
                    cmd.CommandText = strSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.Parameters.AddWithValue("@srvName", srvName);
                }
                else
                {
                    // Two UPDATE statements run as one batch. If downSrvName equals this
                    // instance's own name, the row ends OFF because the second statement runs
                    // last.
                    string strSql = "update Draw_SrvDetails set " + field + " =@value where srv_name=@srvName " +
                        " update Draw_SrvDetails set srv_status =@OFF where srv_name=@downSrvName ";
                    cmd.CommandText = strSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.Parameters.AddWithValue("@OFF", "OFF");
                    cmd.Parameters.AddWithValue("@srvName", srvName);
                    cmd.Parameters.AddWithValue("@downSrvName", downSrvName);
                }
                // For a batch, the count is the total over both UPDATE statements, so the result
                // is "True" if either one matched a row.
                var rowAffected = cmd.ExecuteNonQuery();
                conn.Close();
                // bool.ToString gives "True" or "False"; callers lower-case before comparing.
                var resultBool = (rowAffected >= 1).ToString();
                if (isTrace)
                {
                    InsertLogs("updateService", "DBConnection Closed");
                }
                InsertLogs("updateService", "END Update Status : " + resultBool);
                return resultBool;
            }
            catch (Exception ex)
            {
                InsertLogs("updateService", "ERROR Exception message : " + ex.Message);
                return "error";
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Loads every Draw_SrvDetails row. It returns an empty list when the table has no rows and
        /// null after any error, which the caller treats as a reason not to run.
        /// </summary>
        private List<WindowsServiceDescription> getDrawServicesDetails()
        {
            List<WindowsServiceDescription> list = null;
            WindowsServiceDescription srv = null;
            SqlCommand cmd = null;
            SqlConnection conn = null;
            SqlDataReader dr = null;
            try
            {
                InsertLogs("getDrawServicesDetails", "START No Parameters are available");
                conn = new SqlConnection(connection);
                cmd = new SqlCommand();
                list = new List<WindowsServiceDescription>();
                string strSql = "select * from Draw_SrvDetails ";
                cmd.Connection = conn;
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
                if (isTrace)
                {
                    InsertLogs("getDrawServicesDetails", "DBConnection Opened");
                    conn.Open();
                }
                else
                {
                    conn.Open();
                }
                cmd.CommandText = strSql;
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        srv = new WindowsServiceDescription();
                        srv.id = dr["id"] == null ? 0 : int.Parse(dr["id"].ToString());
                        // Both timestamps are parsed exactly as 17-digit yyyyMMddHHmmssfff; an
                        // empty value becomes DateTime.MinValue.
                        srv.srv_dateCreated = dr["srv_dateCreated"] == null ? DateTime.MinValue : dr["srv_dateCreated"].ToString().Equals("") ? DateTime.MinValue : DateTime.ParseExact(dr["srv_dateCreated"].ToString(), "yyyyMMddHHmmssfff", null);
                        // A MinValue heartbeat plus any number of minutes is still before now, so
                        // a service that has never processed always counts as stale.
                        srv.srv_dateProcessed = dr["srv_dateProcessed"] == null ? DateTime.MinValue : dr["srv_dateProcessed"].ToString().Equals("") ? DateTime.MinValue : DateTime.ParseExact(dr["srv_dateProcessed"].ToString(), "yyyyMMddHHmmssfff", null);
                        srv.srv_name = dr["srv_name"] == null ? "" : dr["srv_name"].ToString();
                        srv.srv_status = dr["srv_status"] == null ? "" : dr["srv_status"].ToString();
                        // A database NULL in srv_TreatedBy becomes 0.
                        srv.srv_TreatedBy = dr["srv_TreatedBy"] == DBNull.Value ? 0 : int.Parse(dr["srv_TreatedBy"].ToString());
                        srv.priority = dr["priority"] == null ? 0 : int.Parse(dr["priority"].ToString());
                        list.Add(srv);
                    }
                }
                conn.Close();
                if (isTrace)
                {
                    InsertLogs("getDrawServicesDetails", "DBConnection Closed");
                }
                InsertLogs("getDrawServicesDetails", "END Returned services : " + serializeToJSON(list));
                return list;
            }
            catch (Exception ex)
            {
                InsertLogs("getDrawServicesDetails", "ERROR Exception message : " + ex.Message);
                return null;
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// True only when the status, trimmed and upper-cased, is exactly "ON", so " on " counts
        /// but "ONLINE" does not.
        /// </summary>
        private bool doContinueProcess(string status)
        {
            return status.Trim().ToUpper().Equals("ON");
        }
    }
}
