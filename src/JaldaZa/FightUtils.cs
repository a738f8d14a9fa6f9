/*
 * Fight rules and rewards. A rock-paper-scissors table gives the result for a pair of moves. Two
 * helpers find the move that beats a given move and the move a given move beats. The victory prize
 * is the opponent's base prize scaled by a bracket, and the bracket is chosen from the ratio of
 * the player's max HP to the opponent's base HP.
 */
using System.Collections.Generic;

using CoreFramework;

using UnityEngine;

namespace JaldaZa
{
    public static class FightUtils
    {
        /// <summary>
        /// Indexed by your own move, then the opponent's move; for example,
        /// k_results[Rock][Scissors] is Win. Each row has exactly one Win, one Lose and one Draw.
        /// </summary>
        public static Dictionary<MoveType, Dictionary<MoveType, ResultType>> k_results = new Dictionary<MoveType, Dictionary<MoveType, ResultType>>
        {
            { MoveType.Rock, new Dictionary<MoveType, ResultType>
                {
                    { MoveType.Rock, ResultType.Draw },
                    { MoveType.Paper, ResultType.Lose },
                    { MoveType.Scissors, ResultType.Win }
                }
            },
            { MoveType.Paper, new Dictionary<MoveType, ResultType>
                {
                    { MoveType.Rock, ResultType.Win },
                    { MoveType.Paper, ResultType.Draw },
                    { MoveType.Scissors, ResultType.Lose }
                }
            },
            { MoveType.Scissors, new Dictionary<MoveType, ResultType>
                {
                    { MoveType.Rock, ResultType.Lose },
                    { MoveType.Paper, ResultType.Win },
                    { MoveType.Scissors, ResultType.Draw }
                }
            },
        };

        public static List<string> k_props = new List<string>()
        {
            {"Environment/StageLight"},
        };

        /// <summary>
        /// Finds the entry where moveToBeat loses, so Rock returns Paper. The Dictionary indexer
        /// throws KeyNotFoundException for a move that has no row, such as Undefined.
        /// </summary>
        public static MoveType GetWinningMove(this MoveType moveToBeat)
        {
            MoveType winningMove = MoveType.Undefined;
            Dictionary<MoveType, ResultType> result = k_results[moveToBeat];
            foreach (KeyValuePair<MoveType, ResultType> pair in result)
            {
                if (pair.Value == ResultType.Lose)
                {
                    winningMove = pair.Key;        
                    break;
                }
            }
            return winningMove;
        }

        /// <summary>
        /// Finds the entry where the given move wins, so Rock returns Scissors.
        /// </summary>
        public static MoveType GetLosingMove(this MoveType winningMove)
        {
            MoveType losingMove = MoveType.Undefined;
            Dictionary<MoveType ,ResultType> result = k_results[winningMove];
            foreach (KeyValuePair<MoveType, ResultType> pair in result)
            {
                if (pair.Value == ResultType.Win)
                {
                    losingMove = pair.Key;        
                    break;
                }
            }
            return losingMove;
        }

        public static int GetVictoryPrize(CharacterModel playerModel, CharacterData opponentData)
        {
            int bracket = GetDifficultyBracket(playerModel, opponentData);
            GameSettingsService gameSettings = GlobalDirector.Service<GameSettingsService>();
            // Scales the opponent's base prize by the bracket's adjustment and rounds down. A base
            // of 101 with an adjustment of 0.75 gives 75.75, which becomes 75.
            int prize = Mathf.FloorToInt((float)(opponentData.m_basePrize * gameSettings.m_prizeAdjustments[bracket]));
            return prize;
        }

        public static int GetDifficultyBracket(CharacterModel playerModel, CharacterData opponentData)
        {
            // Casting the denominator makes this a float division. A base HP of 0 gives infinity,
            // or NaN if max HP is also 0; NaN passes no threshold and ends in bracket 0.
            float difficulty = playerModel.m_maxHP / (float)opponentData.m_baseHP; 

            int bracket = 0;
            GameSettingsService gameSettings = GlobalDirector.Service<GameSettingsService>();
            // The loop does not break, so the result is the last index whose threshold is met, and
            // 0 if none is met. With thresholds [0, 0.8, 1.2] and a ratio of 90/100 = 0.9, the
            // bracket is 1.
            for (int i = 0; i < gameSettings.m_prizeBrackets.Length; i++)
            {
                if (difficulty >= gameSettings.m_prizeBrackets[i])
                {
                    bracket = i;
                }
            }
            return bracket;
        }
    }
}
