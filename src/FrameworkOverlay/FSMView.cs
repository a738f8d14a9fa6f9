/*
 * MonoBehaviour base for views that hand a serialised Animator to an FSM controller. Initialise is
 * the public entry point and calls InitialiseInternal, an empty hook that subclasses override for
 * their own setup.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace FrameworkOverlay
{
    public abstract class FSMView : MonoBehaviour
    {
        // Variables (serialised)
        [SerializeField] private Animator m_fsmAnimator = null;

        // Properties (public)
        public Animator FSMAnimator
        {
            get
            {
                return m_fsmAnimator;
            }
        }

        // Public methods
        public virtual void Initialise()
        {
            InitialiseInternal();
        }

        // Protected methods
        protected virtual void InitialiseInternal()
        {

        }
    }
}
