/*
 * Result row per DrawNo with a Winner integer and a string DateCreated.
 */
namespace DBModel
{
    public class Users_Draw_Results
    {
        public int ID { get; set; }
        public int DrawNo { get; set; }
        public int Winner { get; set; }
        public string DateCreated { get; set; }
    }
}
