/*
 * Collects the animator names used by the character code: sub-state names, bool parameters and
 * triggers. It also keeps a table of how many variants each animation has. GetVariantAmount looks
 * a name up in that table. The keys mix trigger names, the Draw bool and MoveType names, so one
 * lookup serves all of them.
 */
using System.Collections.Generic;
using CoreFramework;

namespace JaldaZa
{
    public sealed class AnimationIdentifiers
    {
        /// <summary>
        /// The names "Attack" and "Stumble" serve as both a sub-state name and, for Stumble, a
        /// trigger.
        /// </summary>
        public static readonly string k_subNameAttack = "Attack";
        public static readonly string k_subNameStumble = "Stumble";

        public static readonly string k_boolDraw = "Draw";
        public static readonly string k_boolSuccess = "Success";

        public static readonly string k_triggerIdle = "Idle";
        public static readonly string k_triggerIdleFight = "IdleFight";
        public static readonly string k_triggerShocked = "Shocked";
        public static readonly string k_triggerStare = "Stare";
        public static readonly string k_triggerLowConfidence = "LowConfidence";
        public static readonly string k_triggerWalk = "Walk";
        public static readonly string k_triggerCelebrate = "Celebrate";
        public static readonly string k_triggerPose = "Pose";
        /// <summary>
        /// The field name and its value differ: the animator trigger is "PoseEnd".
        /// </summary>
        public static readonly string k_triggerPoseImmediate = "PoseEnd";
        public static readonly string k_triggerSnap = "Snap";
        public static readonly string k_triggerSerious = "Serious";
        public static readonly string k_triggerStumble = "Stumble";
        public static readonly string k_triggerEnd = "End";
        public static readonly string k_triggerWave = "Wave";

        /// <summary>
        /// The collection initializer calls Add, so a repeated key, such as a MoveType name
        /// matching a trigger, would make the type fail to initialise. Rock, Paper and Scissors
        /// come from ToString on the enum.
        /// </summary>
        private static readonly Dictionary<string, int> k_variantAmounts = new Dictionary<string, int>()
        {
            { k_triggerIdle, 5 },
            { k_triggerIdleFight, 4 },
            { k_triggerWalk, 3 },
            { k_triggerStumble, 3 },
            { k_triggerLowConfidence, 2 },
            { k_triggerEnd, 3 },
            { k_triggerSnap, 10 },
            { k_triggerSerious, 10 },
            { k_boolDraw, 2 },
            { MoveType.Rock.ToString(), 1 },
            { MoveType.Paper.ToString(), 1 },
            { MoveType.Scissors.ToString(), 1 },
        };

        /// <summary>
        /// Names not in the table fall back to 1, so "Idle" gives 5 and "Wave" gives 1.
        /// </summary>
        public static int GetVariantAmount(string animation)
        {
            return CoreFramework.DictionaryUtils.GetValueOrDefault(AnimationIdentifiers.k_variantAmounts, animation, 1);
        }
    }

}
