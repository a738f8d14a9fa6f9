/*
 * Difficulty keys used in training metadata. TrainingData requires the Easy key in every
 * training's leagues.
 */
namespace JaldaZa
{
    public sealed class TrainingIdentifiers
    {
        public static readonly string k_easy = "Easy";
        public static readonly string k_medium = "Medium";
        public static readonly string k_hard = "Hard";
    }
}
