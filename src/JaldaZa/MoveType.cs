namespace JaldaZa
{
    /// <summary>
    /// Undefined is the "no move" sentinel; the others' names are also animation names.
    /// </summary>
    public enum MoveType
    {
        Undefined,
        Rock,
        Paper,
        Scissors
    }
}
