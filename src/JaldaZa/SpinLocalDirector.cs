/*
 * Starts the spin scene once ConnectionService reports a connection. SpinController reads
 * s_rewards in its constructor, so a caller must fill the static before loading. It is cleared
 * right afterwards, so each list serves only one controller.
 */
using CoreFramework;
using FrameworkOverlay;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SpinLocalDirector : LocalDirector
    {
        public static List<CurrencyItem> s_rewards = null;

        //Unity fields
        [SerializeField]
        private SpinView m_view;
        [SerializeField]
        private List<CurrencyItem> m_rewards = new List<CurrencyItem>();

        protected override void OnRegisteringLocalServices() { }

        protected override void StartInitialisedState()
        {
            var connectionService = GlobalDirector.Service<ConnectionService>();
            connectionService.CallWhenConnected(() =>
            {
                new SpinController(this, m_view);
                s_rewards = null;
            });
        }
    }
}
