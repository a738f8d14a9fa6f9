/*
 * Animates one progress marker by setting one of three Animator triggers: Active, Complete or
 * Completed.
 */
namespace JaldaZa
{
	using UnityEngine;

    public sealed class LeagueProgressView : MonoBehaviour
    {
        private const string k_actionActive = "Active";
        private const string k_actionComplete = "Complete";
        private const string k_actionCompleted = "Completed";

        [SerializeField]
        private Animator m_animator;

        /// <summary>
        /// Remembers the last trigger requested. If Awake runs after one of the public calls, for
        /// example because the object was inactive when they ran, Awake sends that trigger again
        /// and then forgets it.
        /// </summary>
        private string m_delayedTrigger = string.Empty;

        private void Awake()
        {
            if (m_delayedTrigger != string.Empty)
            {
                m_animator.SetTrigger(m_delayedTrigger);
                m_delayedTrigger = string.Empty;
            }
        }

        public void ShowActive()
        {
            m_delayedTrigger = k_actionActive;
            m_animator.SetTrigger(k_actionActive);
        }

        public void Complete()
        {
            m_delayedTrigger = k_actionComplete;
            m_animator.SetTrigger(k_actionComplete);
        }

        public void ShowCompleted()
        {
            m_delayedTrigger = k_actionCompleted;
            m_animator.SetTrigger(k_actionCompleted);
        }
    }
}
