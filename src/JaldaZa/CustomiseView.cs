/*
 * Relays the customise screen's button presses to the controller as events, each press first
 * playing the button sound. It also exposes setters for labels, new-item indicators, the variant
 * picker and the name field. The controller subscribes to these events per state and drives all
 * display through the setters and the exposed navigation items.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa {

    public sealed class CustomiseView : SceneFSMView
    {
        [SerializeField]
        private LeagueItemView m_leagueItemView = null;

        [SerializeField]
        private NavigationItem m_changeItem = null;

        [SerializeField]
        private NavigationItem m_scaleItem = null;

        [SerializeField]
        private TextMeshProUGUI m_confirmText = null;

        [SerializeField]
        private TextMeshProUGUI m_characterName = null;

        [SerializeField]
        private TextMeshProUGUI m_bonusText = null;

        [SerializeField]
        private TMP_InputField m_editName = null;

        [SerializeField]
        private GameObject m_newBodyIndicator = null;

        [SerializeField]
        private GameObject m_newHairIndicator = null;

        [SerializeField]
        private GameObject m_newSuitIndicator = null;

        [SerializeField]
        private GameObject m_newSuitIcon = null;

        [SerializeField] private Transform m_characterHolder = null;
        [SerializeField] private GameObject m_variantsHolder = null;
        /// <summary>
        /// Variant slots, filled in order; any variants beyond the slot count are not shown.
        /// </summary>
        [SerializeField] private List<VariantView> m_variants = new List<VariantView>();

        public Transform CharacterHolder { get { return m_characterHolder; } }
        public LeagueItemView LeagueItemView { get { return m_leagueItemView; } }
        public NavigationItem ChangeItem { get { return m_changeItem; } }
        public NavigationItem ScaleItem { get { return m_scaleItem; } }

        public event Action OnHairRequested;
        public event Action OnBodyRequested;
        public event Action OnSuitRequested;
        public event Action OnConfirmRequested;
        public event Action OnRevertRequested;
        public event Action OnConfirmNameRequested;
        public event Action OnRevertNameRequested;
        public event Action OnRandomNameRequested;
        public event Action OnEditNameRequested;

        /// <summary>
        /// Carries the index of the pressed variant slot.
        /// </summary>
        public event Action<int> OnVariantRequested;

        /// <summary>
        /// Carries the edited text of the name field.
        /// </summary>
        public event Action<string> OnNameChanged;

        public void OnConfirmPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnConfirmRequested.SafeInvoke();
        }

        public void OnRevertPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnRevertRequested.SafeInvoke();
        }

        public void OnEditNamePressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnEditNameRequested.SafeInvoke();
        }

        public void SelectName()
        {
            m_editName.Select();
        }

        public void OnConfirmNamePressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnConfirmNameRequested.SafeInvoke();
        }

        public void OnRevertNamePressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnRevertNameRequested.SafeInvoke();
        }

        public void OnRandomNamePressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnRandomNameRequested.SafeInvoke();
        }

        /// <summary>
        /// Unlike the button handlers, plays no sound before raising its event.
        /// </summary>
        public void OnNameEdited(string name)
        {
            OnNameChanged.SafeInvoke(name);
        }

        public void ShowNewBodies(bool show)
        {
            m_newBodyIndicator.SafeSetActive(show);
        }

        public void ShowNewHairs(bool show)
        {
            m_newHairIndicator.SafeSetActive(show);
        }

        public void ShowNewSuits(bool show)
        {
            m_newSuitIndicator.SafeSetActive(show);
        }

        /// <summary>
        /// Drives the new badge for the outfit currently previewed, whatever its category.
        /// </summary>
        public void ShowNewCurrentOutfit(bool show)
        {
            m_newSuitIcon.SafeSetActive(show);
        }

        /// <summary>
        /// The picker shows only for two or more variants. Each slot below amount is shown with
        /// colours[v], so colours needs at least as many entries as the slots shown. For amount 3
        /// and 5 slots, slots 0 to 2 show and slots 3 and 4 hide.
        /// </summary>
        public void SetVariants(int amount, List<Color> colours)
        {
            bool show = amount > 1;
            ShowVariants(show);
            if (show) {
                for (int v = 0; v < m_variants.Count; v++) {
                    if (v < amount) {
                        m_variants[v].Show(true);
                        m_variants[v].SetColour(colours[v]);
                    } else {
                        m_variants[v].Show(false);
                    }
                }
            }
        }

        public void ShowVariants(bool show)
        {
            m_variantsHolder.SafeSetActive(show);
        }

        /// <summary>
        /// Marks exactly one slot active when index is in range; an out-of-range index marks none.
        /// </summary>
        public void SetActiveVariant(int index)
        {
            for (int v = 0; v < m_variants.Count; v++) {
                m_variants[v].SetActive(v == index);
            }
        }

        /// <summary>
        /// The default empty text clears the label.
        /// </summary>
        public void ShowConfirmDisplay(string display = "")
        {
            m_confirmText.SafeText(display);
        }

        public void SetBonus(string bonus)
        {
            m_bonusText.SafeText(bonus);
        }

        public void SetName(string name)
        {
            m_characterName.SafeText(name);
        }

        public void SetEditName(string name)
        {
            m_editName.SafeText(name);
        }

        /// <summary>
        /// Each variant button passes its own slot index.
        /// </summary>
        public void OnVariantPressed(int index)
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnVariantRequested.SafeInvoke(index);
        }

        public void OnHairPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnHairRequested.SafeInvoke();
        }

        public void OnBodyPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnBodyRequested.SafeInvoke();
        }

        public void OnSuitPressed()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnSuitRequested.SafeInvoke();
        }

    }

}
