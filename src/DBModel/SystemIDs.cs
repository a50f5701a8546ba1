/*
 * Single-counter record with LastDrawNo, exposed by DataContext as MSystemIDs.
 */
namespace DBModel
{
    public class SystemIDs
    {
        public int ID { get; set; }
        public int LastDrawNo { get; set; }
    }
}
