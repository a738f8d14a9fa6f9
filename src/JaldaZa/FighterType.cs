/*
 * A two-valued tag separating the player's side from the opponent's.
 */
namespace JaldaZa
{
    public enum FighterType
    {
        Player,
        Opponent
    }
}
