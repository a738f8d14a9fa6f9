/*
 * While the sprite is touched, sweeps its colour through one channel at a time between the
 * intensity bounds. The colour lives in a static dictionary keyed by m_id, so every instance with
 * the same id shares it and a new instance picks it up in Awake. Awake subscribes to touches,
 * seeds and applies the shared entry, and raises OnColourChanged. Update calls UpdateColour while
 * the touch is down.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace JaldaZa
{
    public sealed class ColourModifier : MonoBehaviour
    {

        /// <summary>
        /// This dictionary is static, so entries outlive individual instances and are shared by
        /// every instance with the same id.
        /// </summary>
        private static Dictionary<string, Color> m_colours = new Dictionary<string, Color>();

        [SerializeField]
        private SpriteRenderer m_spriteRenderer;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float m_intensityMin = 0.0f;

        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float m_intensityMax = 1.0f;

        [SerializeField]
        private TouchComponent m_touchComponent;

        /// <summary>
        /// m_direction is +1 or -1. m_colourIndex picks the channel: 0 is red, 1 is green, 2 is
        /// blue.
        /// </summary>
        private int m_direction = 1;
        private int m_colourIndex = 0;
        private bool m_touchDown = false;

        [SerializeField]
        private string m_id = "Default";

        public event Action<Color> OnColourChanged;

        private void Awake()
        {
            if (m_touchComponent != null)
            {
                m_touchComponent.OnTouchedDown += this.OnTouchedDown;
                m_touchComponent.OnTouchedUp += this.OnTouchedUp;
            }

            // A new id is seeded with white. Any entry that is still white is treated as unset and
            // takes this renderer's current colour.
            if (!m_colours.ContainsKey(m_id))
            {
                m_colours.Add(m_id, Color.white);
            }

            if(m_colours[m_id] == Color.white)
            {
                m_colours[m_id] = m_spriteRenderer.color;
            }


            m_spriteRenderer.color = m_colours[m_id];

            OnColourChanged.SafeInvoke(m_colours[m_id]);
        }

        private void OnDestroy()
        {
            if (m_touchComponent != null)
            {
                m_touchComponent.OnTouchedDown -= this.OnTouchedDown;
                m_touchComponent.OnTouchedUp -= this.OnTouchedUp;
            }
        }

        private void Update()
        {
            if (this.m_touchDown == true)
            {
                this.UpdateColour();
            }
        }

        public Color GetCurrentColour()
        {
            return m_colours[this.m_id];
        }

        /// <summary>
        /// Storing alpha in the shared entry means other instances with this id pick it up when
        /// they next read it.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            Color colour = m_colours[this.m_id];
            colour.a = alpha;
            m_colours[this.m_id] = colour;
            this.m_spriteRenderer.color = colour;

            OnColourChanged.SafeInvoke(colour);
        }

        public void UpdateColour()
        {
            Color colour = m_colours[this.m_id];
            // The rate is one unit per second, so a full 0→1 sweep takes a second.
            float delta = m_direction * Time.deltaTime;

            if (this.m_colourIndex == 0)
            {
                // Example: red at 0.98 with delta +0.05 clamps to 1.0, which equals the max.
                // CheckColourChange then flips the direction and moves on to green, which then
                // falls.
                colour.r = Mathf.Clamp(colour.r + delta, m_intensityMin, m_intensityMax);

                this.CheckColourChange(colour.r);
            }
            else if (this.m_colourIndex == 1)
            {
                colour.g = Mathf.Clamp(colour.g + delta, m_intensityMin, m_intensityMax);

                this.CheckColourChange(colour.g);
            }
            else if (this.m_colourIndex == 2)
            {
                colour.b = Mathf.Clamp(colour.b + delta, m_intensityMin, m_intensityMax);

                this.CheckColourChange(colour.b);
            }

            this.m_spriteRenderer.color = colour;
            m_colours[this.m_id] = colour;

            OnColourChanged.SafeInvoke(colour);
        }

        private void CheckColourChange(float value)
        {
            // Exact float equality works here because Clamp returns the bound itself when the
            // value overshoots.
            if (value == this.m_intensityMin || value == this.m_intensityMax)
            {
                this.m_direction *= -1;
                // Mod wraps the index from 2 back to 0.
                this.m_colourIndex = CoreFramework.MathsUtils.Mod(this.m_colourIndex + 1, 3);
            }
        }

        private void OnTouchedDown(TouchComponent touchComponent, Vector2 position)
        {
            this.m_touchDown = true;
        }

        private void OnTouchedUp(TouchComponent touchComponent, Vector2 position)
        {
            this.m_touchDown = false;
        }

    }

}
