/*
 * Per-user record pairing Points with a double Probability, keyed by UserID.
 */
namespace DBModel
{
    public class UsersProbability
    {
        public int UserID { get; set; }
        public int Points { get; set; }
        public double Probability { get; set; }
    }
}
