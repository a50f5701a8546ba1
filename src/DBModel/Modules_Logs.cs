/*
 * Log record, exposed by DataContext as MModules_Logs, with its Date kept as a string.
 */
namespace DBModel
{
    public class Modules_Logs
    {
        public int ID { get; set; }
        public string ApplicationName { get; set; }
        public string FunctionName { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
    }
}
