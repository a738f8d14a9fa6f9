/*
 * Creates the settings controller only once the connection service reports a connection, so the
 * screen gets no controller until then; the controller is not kept in a field.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
    public sealed class SettingsLocalDirector : LocalDirector
    {
        [SerializeField]
        private SettingsView        m_view                  = null;

        protected override void OnRegisteringLocalServices()
        {
        }

        protected override void StartInitialisedState()
        {
            ConnectionService connectionService = GlobalDirector.Service<ConnectionService>();
            connectionService.CallWhenConnected(() =>
            {
                new SettingsController(this, m_view);
            });
        }
    }
}
