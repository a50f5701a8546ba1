/*
 * Row that SendSMS writes after the gateway call, with Mobile stored encrypted.
 */
namespace DBModel
{
    public class SMS
    {
        public int ID { get; set; }
        public string Message { get; set; }
        public string Flag { get; set; }
        public int ChannelID { get; set; }
        public string Date { get; set; }
        public string Mobile { get; set; }
    }
}
