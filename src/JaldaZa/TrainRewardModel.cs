/*
 * Holds a training result's rank, which counts as top when it contains the letter A.
 */
namespace JaldaZa
{
    public sealed class TrainRewardModel
    {
        private static readonly string             k_topRankLetter                 = "A";

        public string               m_rank                          = string.Empty;

        public TrainRewardModel()
        {

        }

        /// <summary>
        /// E.g. A and A+ are top, while B and an empty rank are not.
        /// </summary>
        public bool IsTopRank()
        {
            return m_rank.Contains(k_topRankLetter);
        }
    }
}
