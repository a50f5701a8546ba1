/*
 * Links a UserID and Points to a DrawNo; exposed as MUsers_Draw.
 */
namespace DBModel
{
    public class Users_Draw
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int Points { get; set; }
        public int DrawNo { get; set; }
    }
}
