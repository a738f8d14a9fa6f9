/*
 * Keeps a set of difficulty choice buttons in step with one selected difficulty ID, starting from
 * the training service's default. Each button press goes through SetSelected, which disables the
 * chosen button, enables the rest and raises OnDifficultyChanged. Callers can also select a
 * difficulty directly or hide buttons for difficulties a training lacks.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
    public sealed class DifficultyView : MonoBehaviour
    {
        [SerializeField] List<PopupChoiceButton> m_buttons = new List<PopupChoiceButton>();
        public event Action<string> OnDifficultyChanged;

        string m_difficulty = TrainingService.k_defaultDifficulty;

        void Awake()
        {
            foreach (PopupChoiceButton button in m_buttons)
            {
                button.OnPressed += OnDifficultySelected;
            }

            // Applies the default only after the press handlers are attached, and this also raises
            // OnDifficultyChanged for it.
            SetSelected(m_difficulty);
        }

        /// <summary>
        /// An ID with no matching button still re-enables every button, but it keeps the stored
        /// difficulty and raises nothing.
        /// </summary>
        public void SetSelected(string difficulty)
        {
            bool found = false;
            foreach (PopupChoiceButton button in m_buttons)
            {
                if (button.ID == difficulty)
                {
                    found = true;
                    button.Disable();
                    continue;
                }
                button.Enable();
            }

            if (found)
            {
                m_difficulty = difficulty;
                OnDifficultyChanged.SafeInvoke(difficulty);
            }
        }

        public void SetAvailableDifficulties(List<string> difficulties)
        {
            foreach(PopupChoiceButton button in m_buttons)
            {
                // With zero or one difficulty every button is hidden, e.g. ["Easy"] hides them
                // all. Otherwise only buttons whose ID is absent from the list are hidden.
                if (difficulties.Count <= 1 || !difficulties.Contains(button.ID))
                {
                    button.Hide();
                }
            }
        }

        void OnDifficultySelected(string difficulty)
        {
            // A press on the current choice is ignored, so the event is not raised again for the
            // same value.
            if (m_difficulty != difficulty)
            {
                SetSelected(difficulty);
            }
        }

        void EnableOnly(string buttonID)
        {
            foreach(PopupChoiceButton button in m_buttons)
            {
                if (button.ID == buttonID)
                {
                    button.Enable();
                    continue;
                }

                button.Disable();
            }
        }
    }
}
