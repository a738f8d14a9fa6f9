/*
 * Awake hands Initialise to GlobalDirector.CallWhenReady, so subclass setup waits until the global
 * director is ready.
 */
using UnityEngine;
using CoreFramework;

namespace JaldaZa
{
    public abstract class GameBehaviour : MonoBehaviour
    {
        // MonoBehaviour methods
        private void Awake()
        {
            GlobalDirector.CallWhenReady(Initialise);
        }

        // Protected methods
        protected abstract void Initialise();
    }
}
