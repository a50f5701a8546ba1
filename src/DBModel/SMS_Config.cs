/*
 * SendSMS reads the first row, using SMSSender as service URL and decrypting SMSPassword.
 */
namespace DBModel
{
    public class SMS_Config
    {
        public int ID { get; set; }
        public string SMSSender { get; set; }
        public string SMSUsername { get; set; }
        public string SMSPassword { get; set; }
        public string SMSSenderID { get; set; }
    }
}
