/*
 * Exposes two public methods that raise OnDamagesRequested and OnCharacterFell through SafeInvoke,
 * turning these animation moments into events that code can subscribe to.
 */
using UnityEngine;
using System;

namespace JaldaZa
{
    public class CharacterAnimationListener : AnimationListener
    {
        public event Action OnDamagesRequested;
        public event Action OnCharacterFell;

        public void OnDamageApplied()
        {
            this.OnDamagesRequested.SafeInvoke();
        }

        public void OnFellOver()
        {
            this.OnCharacterFell.SafeInvoke();
        }
    }
}
