/*
 * User record with a mobile number, mapped by DataContext as MUserMaster.
 */
using System.ComponentModel.DataAnnotations;

namespace DBModel
{
    public class UserMaster
    {
        /// <summary>
        /// Needed because EF only infers a key from ID or UserMasterId.
        /// </summary>
        [Key]
        public int UserID { get; set; }
        public string MobileNo { get; set; }
    }
}
