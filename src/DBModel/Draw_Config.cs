/*
 * Plain settings record for draws and the service; DataContext maps it through MDraw_Config to a
 * table named Draw_Config, as pluralizing is switched off.
 */
namespace DBModel
{
    public class Draw_Config
    {
        public int ID { get; set; }
        public int Hour { get; set; }
        public bool isDaily { get; set; }
        public bool isWeekly { get; set; }
        public bool isMonthly { get; set; }
        public int Every { get; set; }
        public int Value { get; set; }
        /// <summary>
        /// Held as a string, so the type enforces no date format.
        /// </summary>
        public string LastDateTreated { get; set; }
        public int LastIDRead { get; set; }
        public int NumberOfWinner { get; set; }
        public int srv_MsTimeDelay { get; set; }
        public bool srv_autoSwitch { get; set; }
        public int srv_minutesToNotifyMaintenance { get; set; }
    }
}
