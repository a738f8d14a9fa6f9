/*
 * Wraps the fight scene's foreground animator. It plays named animations as a coroutine, stops the
 * stored coroutine on destroy, and forwards a result event as OnResultTextRequested.
 */
using System;

using CoreFramework;

using UnityEngine;

namespace JaldaZa
{
    public sealed class ForegroundView : MonoBehaviour
    {
        [SerializeField]       private Animator     m_animator      = null;

        private Coroutine m_coroutine = null;

        public event Action OnResultTextRequested = null;

        public void OnDestroy()                         { m_coroutine.Stop();                                       }
        public void OnResultEventReceived()             { OnResultTextRequested.SafeInvoke();                          }
        /// <summary>
        /// Only the latest coroutine is kept, so each call replaces the stored reference and
        /// OnDestroy stops only that one.
        /// </summary>
        public void PlayAnimation(string name)          { m_coroutine = m_animator.PlayAnimation(name, null);          }
    }
}
