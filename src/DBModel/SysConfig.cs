/*
 * SendSMS reads the first row; a comma in mobileNbrsToAlert makes it broadcast.
 */
namespace DBModel
{
    public class SysConfig
    {
        public int ID { get; set; }
        public string mobileNbrsToAlert { get; set; }
    }
}
