/*
 * Holds the player's and opponent's character controllers for a fight, and exposes their models
 * through properties.
 */
namespace JaldaZa
{
    public sealed class FightModel
    {
        private CharacterController m_playerController = null;
        private CharacterController m_opponentController = null;
        
        /// <summary>
        /// The model properties read through the controllers on every call, so they throw a
        /// NullReferenceException until Initialise has been called.
        /// </summary>
        public CharacterModel PlayerModel { get { return m_playerController.CharacterModel; } }
        public CharacterController PlayerController { get { return m_playerController; } }
        public CharacterModel OpponentModel { get { return m_opponentController.CharacterModel; } }
        public CharacterController OpponentController { get { return m_opponentController; } }

        public void Initialise(CharacterController playerController, CharacterController opponentController)
        {
            m_playerController      = playerController;
            m_opponentController    = opponentController;
        }
    }
}
