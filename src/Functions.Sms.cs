using DBModel;
using Microsoft.VisualBasic;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TorleVik.ValsaNoService;

namespace TorleVik
{
    partial class Functions
    {     
        public bool SendSMS(string Message)
        {
            try
            {
                clsEncryption cs = new clsEncryption();
                bool RandomSenderModeIsON = true;
                bool ReturnResult = false;
                DataContext db = new DataContext();
                SMS_Config SMSConfig = db.MSMS_Config.FirstOrDefault();
                SysConfig Config = db.MSysConfig.FirstOrDefault();
                string PhoneNumber = Config.mobileNbrsToAlert;
                InsertLogs("SendSMS", "Sending SMS for MobileNo: " + PhoneNumber + ",Message : " + Message);
                if (RandomSenderModeIsON)
                {
                    ValsaNoService.ValsanoService ebp = new ValsaNoService.ValsanoService();
                    ebp.Url = SMSConfig.SMSSender;
                    if (ebp.Url.ToUpper().Contains("HTTPS"))
                    {
                        System.Net.ServicePointManager.ServerCertificateValidationCallback =
                        delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
                    }
                    AuthHeader AuthenticationHeader = new AuthHeader();
                    AuthenticationHeader.username = SMSConfig.SMSUsername;
                    AuthenticationHeader.password = cs.AesDecryptString(SMSConfig.SMSPassword, "SMS_PASSWORD_AES_KEY_PLACEHOLDER");

                    ebp.AuthHeaderValue = AuthenticationHeader;
                    var separators = new[] { "#!#" };
                    ValsaNoService.Sms sms = new ValsaNoService.Sms();

                    if (Message.Length <= 160)
                    {
                        sms.sms_type_id = "1";
                    }
                    else
                    {
                        sms.unicodeMessage = GetLongMessage(Message);
                        sms.sms_type_id = "2";
                    }

                    sms.phoneNumber = PhoneNumber;
                    sms.message = Message;
                    sms.priority = "0";
                    sms.notify = "1";
                    sms.senderId = SMSConfig.SMSSenderID;
                    sms.vbApp = "SoapRequest";
                    sms.vbIdTime = DateTime.Now.ToString("yyyyMMdd");

                    string result = "";
                    if (PhoneNumber.Contains(","))
                    {
                        result = ebp.broadcast(sms);
                    }
                    else
                    {
                        result = ebp.unicast(sms);
                    }

                    //audit log
                    string[] Data = result.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    if (Data[0] == "0")
                    {
                        ReturnResult = true;
                    }
                    else
                    {
                        ReturnResult = false;
                    }
                    SMS SMSEntity = new SMS();
                    SMSEntity.Message = Message;
                    SMSEntity.Flag = "DrawSimulator";
                    SMSEntity.ChannelID = 12;
                    SMSEntity.Date = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    SMSEntity.Mobile = cs.AesEncryptString( PhoneNumber, "MOBILE_AES_KEY_PLACEHOLDER");
                    db.MSMS.Add(SMSEntity);
                    db.SaveChanges();
                }
                if (LogTrace.ToUpper() == "TRUE")
                {
                    if (ReturnResult)
                    {
                        InsertLogs("SendSMS", "Sent SMS for MobileNo: " + PhoneNumber);
                    }
                    else
                    {
                        InsertLogs("SendSMS", "SMS Not Sent for MobileNo: " + PhoneNumber);
                    }
                }
                return ReturnResult;
            }
            catch (Exception ex)
            {
                if (LogTrace.ToUpper() == "TRUE")
                {
                    InsertLogs("SendSMS", "Error occured in Sending SMS " + ex.Message);
                }
                return false;
            }
        }
        public string GetLongMessage(string strMessage)
        {
            string hLength = "050003C8";
            string sParts = null;
            string bPart1 = "";
            string bPart2 = "";
            string bPart3 = "";
            string bPart4 = "";
            string bPart5 = "";
            string bPart6 = "";
            try
            {
                // Get the entire length of the message.
                long theLength = Strings.Len(strMessage);

                // Get the number of parts necessary. 
                // 1 to 153, 154 to 306, 307 to 459, 460 to 612, 613 to 765, 766 to 918
                // Get the number of messages necessary to send (up to 6 max)
                sParts = Math.Ceiling((Math.Min(theLength, 918) / (double)153)).ToString();

                // Fill the buffers based on the length of the message
                // The buffers will be appended to the correct octet string

                //Part 1 (If necessary)
                string i = "";
                string s = "";
                long j;
                string strBuffer;
                long endLenght;
                if (strMessage.Length >= 153)
                {
                    for (int k = 1; k <= 153; k++) //loop through set of 153
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart1 = bPart1 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html    
                    bPart1 = "000040" + hLength + "0" + sParts + "01" + bPart1;
                }

                //Part 2 (If necessary)
                if (strMessage.Length > 153) //if the length is greater than 153 it needs to be seperated  
                {
                    if (strMessage.Length >= 306) //if the length is greater than 306
                    {
                        endLenght = 306; //only get to 306 (153*2) we don't want to loop through the whole thing
                    }
                    else
                    {
                        endLenght = strMessage.Length;
                    }
                    for (int k = 154; k <= endLenght; k++) //loop through set of 154 - 306
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart2 = bPart2 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html   
                    bPart2 = hLength + "0" + sParts + "02" + bPart2;
                }

                //Part 3 (If necessary)
                if (strMessage.Length > 306) //if the length is greater than 306 it needs to be seperated  
                {
                    if (strMessage.Length >= 459) //if the length is greater than 459
                    {
                        endLenght = 459; //only get to 459 (153*3) we don't want to loop through the whole thing
                    }
                    else
                    {
                        endLenght = strMessage.Length;
                    }
                    for (int k = 307; k <= endLenght; k++) //loop through set of 307 - 459
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart3 = bPart3 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html      
                    bPart3 = hLength + "0" + sParts + "03" + bPart3;
                }

                // Part 4 (If necessary)
                if (strMessage.Length > 459) //if the length is greater than 459 it needs to be seperated  
                {
                    if (strMessage.Length >= 612) //if the length is greater than 612
                    {
                        endLenght = 612; //only get to 612 (153*4) we don't want to loop through the whole thing
                    }
                    else
                    {
                        endLenght = strMessage.Length;
                    }
                    for (int k = 460; k <= endLenght; k++) //loop through set of 460 - 612
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart4 = bPart4 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html      
                    bPart4 = hLength + "0" + sParts + "04" + bPart4;
                }

                // Part 5 (If necessary)
                if (strMessage.Length > 612) //if the length is greater than 612 it needs to be seperated  
                {
                    if (strMessage.Length >= 765) //if the length is greater than 765
                    {
                        endLenght = 765; //only get to 765 (153*5) we don't want to loop through the whole thing
                    }
                    else
                    {
                        endLenght = strMessage.Length;
                    }
                    for (int k = 613; k <= endLenght; k++) //loop through set of 613 - 765
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart5 = bPart5 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html      
                    bPart5 = hLength + "0" + sParts + "05" + bPart5;
                }

                // Part 6 (If necessary)
                if (strMessage.Length > 765) //if the length is greater than 765 it needs to be seperated  
                {
                    for (int k = 766; k <= Math.Min(strMessage.Length, 918); k++) //loop through set of 766 - 918
                    {
                        i = strMessage.Substring(k - 1, 1);
                        j = Strings.Asc(i);
                        s = Conversion.Hex(j);
                        if (s.Length < 2) //if less than 2 add a 0 to beginning
                        {
                            s = "0" + s;
                        }
                        bPart6 = bPart6 + s;
                    }
                    //must add UDH for the below octet string, examples: http://www.smsnotification.com/portfiles/letterbox/long_sms.html      
                    bPart6 = hLength + "0" + sParts + "06" + bPart6;
                }

                // /Now add the buffers to the content octet string and return it
                strBuffer = bPart1 + bPart2 + bPart3 + bPart4 + bPart5 + bPart6;

                // Trim any extra white space from beginning and end and return the final octet string
                return strBuffer.TrimEnd();
            }
            catch (Exception ex)
            {
                InsertLogs("GetLongMessage", "Error occured GetLongMessage " + ex.Message);
                return "";
            }
        }
    }
}
