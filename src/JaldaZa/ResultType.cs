/*
 * An outcome tag with three values, one of them a draw.
 */
namespace JaldaZa
{
    public enum ResultType
    {
        Win,
        Lose,
        Draw
    }
}
