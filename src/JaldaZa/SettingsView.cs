/*
 * View for the settings screen: setters fill in the version, player ID and the two mute toggles,
 * and the Pressed methods turn UI input into events for SettingsController.
 */
using System;
using UnityEngine;
using TMPro;

using CoreFramework;
using FrameworkOverlay;
using UnityEngine.UI;

namespace JaldaZa
{
    public sealed class SettingsView : SceneFSMView
    {
        [SerializeField]
        private Toggle                      m_musicToggle                   = null;

        [SerializeField]
        private Toggle                      m_sfxToggle                     = null;

        [SerializeField]
        private TextMeshProUGUI             m_versionText                   = null;

        [SerializeField]
        private TextMeshProUGUI             m_playfabIDText                 = null;

        public event Action                 OnRateRequested;

        public event Action                 OnSupportRequested;

        public event Action<bool>           OnMusicRequested;

        public event Action<bool>           OnSFXRequested;

        public void SetVersion(string text)
        {
            m_versionText.SafeText(text);
        }

        public void SetPlayfabID(string text)
        {
            m_playfabIDText.SafeText(text);
        }

        /// <summary>
        /// The toggle shows the muted state, so isOn true means music is muted, which matches what
        /// OnMusicPressed reports back.
        /// </summary>
        public void SetMusicMuted(bool muted)
        {
            m_musicToggle.isOn = muted;
        }

        public void SetSFXMuted(bool muted)
        {
            m_sfxToggle.isOn = muted;
        }

        /// <summary>
        /// isOn is forwarded unchanged as the muted flag, and the controller plays a click before
        /// applying it.
        /// </summary>
        public void OnMusicPressed(bool isOn)
        {
            OnMusicRequested.SafeInvoke(isOn);
        }

        public void OnSFXPressed(bool isOn)
        {
            OnSFXRequested.SafeInvoke(isOn);
        }

        /// <summary>
        /// These events carry no data; the controller builds the support link and the rating
        /// request itself.
        /// </summary>
        public void OnSupportPressed()
        {
            OnSupportRequested.SafeInvoke();
        }

        public void OnRatePressed()
        {
            OnRateRequested.SafeInvoke();
        }
    }
}
