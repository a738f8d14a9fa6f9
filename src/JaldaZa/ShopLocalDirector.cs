/*
 * Starts the shop scene once ConnectionService reports a connection, creating ShopController with
 * the serialized view. The two statics let a caller set an exit scene and a currency to focus
 * before loading; both are consumed by this one controller and reset afterwards.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
    public sealed class ShopLocalDirector : LocalDirector
    {
        public static string s_exitSceneID = null;

        public static string s_currencyFocus = string.Empty;

        [SerializeField]
        private ShopView m_View;

        protected override void OnRegisteringLocalServices() { }

        protected override void StartInitialisedState()
        {
            var connectionService = GlobalDirector.Service<ConnectionService>();
            connectionService.CallWhenConnected(() =>
            {
                var controller = new ShopController(this, m_View);

                if (s_exitSceneID != null)
                {
                    controller.SetExitScene(s_exitSceneID);
                    s_exitSceneID = null;
                }

                s_currencyFocus = string.Empty;
            });
        }
    }
}
