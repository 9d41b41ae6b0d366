/*
 * Holds the player's current rap id and phrase index, both zero by default.
 */
namespace HeartBEATBoxV
{
    public class Player
    {
        public int CurrentRapId { get; set; }
        public int CurrentRapPhrase { get; set; }
    }
}
