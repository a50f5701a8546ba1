-- The service's tables and the settings rows its jobs need (T-SQL; applied once, when the database is new).
CREATE TABLE Draw_Config (ID int IDENTITY PRIMARY KEY, Hour int, isDaily bit, isWeekly bit, isMonthly bit, Every int, Value int,
    LastDateTreated nvarchar(8), LastIDRead int, NumberOfWinner int, srv_MsTimeDelay int, srv_autoSwitch bit, srv_minutesToNotifyMaintenance int)
CREATE TABLE Modules_Logs (ID int IDENTITY PRIMARY KEY, ApplicationName nvarchar(50), FunctionName nvarchar(100), Description nvarchar(max), Date nvarchar(12))
CREATE TABLE SystemIDs (ID int IDENTITY PRIMARY KEY, LastDrawNo int)
CREATE TABLE Users_Draw (ID int IDENTITY PRIMARY KEY, TranSimID nvarchar(50), UserID int, DateCreated nvarchar(18), Points int, DrawNo int)
CREATE TABLE Users_Draw_Results (ID int IDENTITY PRIMARY KEY, DrawNo int, Winner int, DateCreated nvarchar(17))
CREATE TABLE UserMaster (UserID int PRIMARY KEY, MobileNo nvarchar(max))
CREATE TABLE SMS_Config (ID int IDENTITY PRIMARY KEY, SMSSender nvarchar(200), SMSUsername nvarchar(50), SMSPassword nvarchar(max), SMSSenderID nvarchar(20))
CREATE TABLE SysConfig (ID int IDENTITY PRIMARY KEY, mobileNbrsToAlert nvarchar(max))
CREATE TABLE SMS (ID int IDENTITY PRIMARY KEY, Message nvarchar(max), Flag nvarchar(50), ChannelID int, Date nvarchar(17), Mobile nvarchar(max))
CREATE TABLE Modules_Notifications (id int IDENTITY PRIMARY KEY, module_name nvarchar(50), subject nvarchar(200), body nvarchar(max), priority int,
    date nvarchar(17), isNotificationPopUp bit, isRead bit)
CREATE TABLE Draw_SrvDetails (id int IDENTITY PRIMARY KEY, srv_name nvarchar(50), srv_status nvarchar(3), srv_dateCreated nvarchar(17),
    srv_dateProcessed nvarchar(17), srv_TreatedBy int, priority int)
CREATE TABLE Transactions (TranSimID nvarchar(50), SenderID int, Status nvarchar(20), Type nvarchar(50), TimeStampTreated nvarchar(15))

-- the SMS password is "drawsim-sms", encrypted by clsEncryption
-- a daily draw at 10:00 of 3 winners; copies idle for 5 minutes are switched over
INSERT INTO Draw_Config (Hour, isDaily, isWeekly, isMonthly, Every, Value, LastDateTreated, LastIDRead, NumberOfWinner, srv_MsTimeDelay, srv_autoSwitch, srv_minutesToNotifyMaintenance)
    VALUES (10, '1', '0', '0', 1, 0, '20260101', 0, 3, 60000, '1', 5)
INSERT INTO SystemIDs (LastDrawNo) VALUES (0)
INSERT INTO SMS_Config (SMSSender, SMSUsername, SMSPassword, SMSSenderID)
    VALUES ('http://127.0.0.1:8090/Soap/service/valsano', 'drawsim', 'DSOI6FjeqAHXK0s4vvOytDIvrdBuodqiyDJL6e+Pf8A=', 'DrawSim')
INSERT INTO SysConfig (mobileNbrsToAlert) VALUES ('96170000001')
INSERT INTO Draw_SrvDetails (srv_name, srv_status, srv_dateCreated, srv_dateProcessed, priority) VALUES ('DrawSimulator1', 'ON', '', '', 1)
