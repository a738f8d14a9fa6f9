/*
 * Passes each string given to TriggerEvent on to OnEventReceived subscribers; TriggerEvent is
 * virtual so subclasses can intercept it, and initialisation does nothing.
 */
using System;
using CoreFramework;

namespace JaldaZa
{
    public class AnimationListener : GameBehaviour
    {
        // Events
        public event Action<string> OnEventReceived = null;

        // GameBehaviour methods
        protected override void Initialise()
        {

        }

        // Public methods
        public virtual void TriggerEvent(string param)
        {
            OnEventReceived.SafeInvoke(param);
        }
    }
}
