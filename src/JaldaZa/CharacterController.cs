/*
 * Ties a CharacterView to its CharacterModel. The constructor hands the model to the view and
 * subscribes to taps. Setters write the model first, then update or refresh the view. Animation
 * methods set the animator bools before firing a trigger named from AnimationIdentifiers or a
 * MoveType. A tap plays the wave only while taps are enabled. Dispose destroys the view's
 * GameObject.
 */
using UnityEngine;
using System;

namespace JaldaZa
{
    public sealed class CharacterController : IDisposable
    {
        private CharacterView m_view;
        private CharacterModel m_model;
        /// <summary>
        /// Taps are ignored until EnableTap is called.
        /// </summary>
        private bool m_allowTap;

        public CharacterController(CharacterView view, CharacterModel model)
        {
            this.m_model = model;
            this.m_view = view;
            this.m_view.Initialise(this.m_model);

            this.m_view.OnCharacterTapped += this.OnCharacterTapped;
        }

        public CharacterView CharacterView
        {
            get { return this.m_view; }
        }

        public CharacterModel CharacterModel
        {
            get { return this.m_model; }
        }

        public void Dispose()
        {
            GameObject.Destroy(this.m_view.gameObject);
        }

        public void AttachTo(Transform parentTransform)
        {
            this.m_view.transform.SetParent(parentTransform, false);
            // The model's scale is applied after reparenting, so the scale is local to the new
            // parent.
            this.m_view.SetScale(this.m_model.m_scale);
        }

        public void EnableTap()
        {
            this.m_allowTap = true;
        }

        public void DisableTap()
        {
            this.m_allowTap = false;
        }

        /// <summary>
        /// Keeps the model and the view in step.
        /// </summary>
        public void SetScale(float scale)
        {
            this.m_model.m_scale = scale;
            this.m_view.SetScale(scale);
        }

        /// <summary>
        /// The index is written into the model's Outfit before the view is asked to refresh. The
        /// hair and suit setters follow the same order.
        /// </summary>
        public void SetBody(int index)
        {
            this.m_model.Outfit.m_bodyIndex = index;
            this.m_view.RequestOutfitUpdate();
        }

        public void SetHair(int index)
        {
            this.m_model.Outfit.m_hairIndex = index;
            this.m_view.RequestOutfitUpdate();
        }

        public void SetSuit(int index)
        {
            this.m_model.Outfit.m_suitIndex = index;
            this.m_view.RequestOutfitUpdate();
        }

        public void Idle()
        {
            this.m_view.Trigger(AnimationIdentifiers.k_triggerIdle);
        }

        public void IdleFight()
        {
            this.m_view.Trigger(AnimationIdentifiers.k_triggerIdleFight);
        }

        public void ShowLowConfidence()
        {
            this.m_view.Trigger(AnimationIdentifiers.k_triggerLowConfidence);
        }

        /// <summary>
        /// The Draw bool is set before the trigger fires. The variant picks among the trigger's
        /// alternatives, and AnimationIdentifiers lists one variant for each MoveType.
        /// </summary>
        public void PerformDraw(MoveType move, int variant)
        {
            this.m_view.SetAnimationDraw(true);
            this.m_view.Trigger(move.ToString(), variant);
        }

        /// <summary>
        /// Both bools are set before the trigger, and Draw is cleared so a value left from an
        /// earlier PerformDraw does not carry over.
        /// </summary>
        public void PerformMove(MoveType move, bool success)
        {
            this.m_view.SetAnimationSuccess(success);
            this.m_view.SetAnimationDraw(false);
            this.m_view.Trigger(move.ToString());
        }

        public void EndGame(bool winning)
        {
            this.m_view.SetAnimationSuccess(winning);
            this.m_view.Trigger(AnimationIdentifiers.k_triggerEnd);
        }

        /// <summary>
        /// The same as EndGame(true).
        /// </summary>
        public void Celebrate()
        {
            this.EndGame(true);
        }

        /// <summary>
        /// The tap position is not used.
        /// </summary>
        private void OnCharacterTapped(Vector2 position)
        {
            if (this.m_allowTap == true)
            {
                this.m_view.Trigger(AnimationIdentifiers.k_triggerWave);
            }
        }

    }
}
