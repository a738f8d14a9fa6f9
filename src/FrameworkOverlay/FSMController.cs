/*
 * Base controller that owns a view and a state machine driven by that view's Animator. The
 * constructor initialises the view first, then wraps the view's Animator in a new FSMAnimator, and
 * each Update call is forwarded to that FSMAnimator.
 */
using UnityEngine;
using UnityEngine.Assertions;
using CoreFramework;

namespace FrameworkOverlay
{
    public abstract class FSMController : Controller
    {
        // Variables (protected)
        protected FSMAnimator m_fsm = null;
        protected FSMView m_fsmView = null;

        // Constructors
        public FSMController(LocalDirector localDirector, FSMView fsmView)
        : base(localDirector)
        {
            m_fsmView = fsmView;
            m_fsmView.Initialise();

            m_fsm = new FSMAnimator();
            m_fsm.Initialise(m_fsmView.FSMAnimator);
        }

        // Controller methods
        public override void Update()
        {
            m_fsm.Update();
        }
    }
}
