/*
 * Entry point of the fight scene. Once the connection service reports connected, it builds a
 * FightController from the player and opponent IDs that FightChoiceController stored in the
 * statics. It then resets all three statics so a later fight starts clean.
 */
using CoreFramework;
using FrameworkOverlay;

using UnityEngine;

namespace JaldaZa
{
    public sealed class FightLocalDirector : LocalDirector
    {
        public static string s_playerCharacterID = string.Empty;
        public static string s_opponentCharacterID = string.Empty;
        /// <summary>
        /// Set by FightChoiceController only for opponents without m_progressionCharacter; it stays
        /// null otherwise.
        /// </summary>
        public static CharacterModel s_opponentModel = null;

        [SerializeField]                    private FightView m_view = null;

        protected override void OnRegisteringLocalServices()
        {
        }

        protected override void StartInitialisedState()
        {
            GlobalDirector.Service<ConnectionService>().CallWhenConnected(() =>
            {
                new FightController(this, m_view, s_playerCharacterID, s_opponentCharacterID);
                s_playerCharacterID = string.Empty;
                s_opponentCharacterID = string.Empty;
                s_opponentModel = null;
            });
        }
    }
}
