/*
 * Scrolls a tiled sprite strip sideways and wraps its tiles so the strip loops. Awake builds tiled
 * renderers at half the cover height, then records their transforms, the tile width and the wrap
 * bounds. Each Update with a non-zero speed moves every tile by speed × modifier × deltaTime. It
 * then moves any tile that has crossed the bound on the side it moves toward over to the other
 * end. SetSpeed can change or stop the scroll at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
    public class ParallaxView : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_sprite;

        [SerializeField]
        private float m_speed;

        [SerializeField]
        private Vector2 m_sizeModifier = Vector2.one;

        [SerializeField]
        private int m_sortingOrder = -10000;

        [SerializeField]
        private float m_speedModifier = 1.0f;

        private List<Transform> m_spriteTransforms = new List<Transform>();
        private float m_spriteWidth = 0.0f;
        /// <summary>
        /// Starts at 0, so the final minimum is never above zero.
        /// </summary>
        private float m_wrapPositionMin = 0.0f;
        private float m_wrapPositionMax = 0.0f;

        private void Awake()
        {
            if (m_sprite != null)
            {
                var screenCoverageSize = BackgroundUtils.GetScreenCoverSize(m_sizeModifier);
                screenCoverageSize.y *= 0.5f;
                var spriteRenderers = BackgroundUtils.CreateRenderers(m_sprite, BackgroundType.Tiled, screenCoverageSize, m_sortingOrder, this.gameObject.transform);

                foreach (var renderer in spriteRenderers)
                {
                    this.m_spriteTransforms.Add(renderer.transform);

                    // Every tile shares one scale, so each pass overwrites this with the same
                    // width.
                    this.m_spriteWidth = renderer.size.x * renderer.transform.localScale.x;

                    var position = renderer.transform.localPosition.x;
                    // Takes the tile's left edge, assuming a centred pivot. Tiles at -20, 0 and 20
                    // with width 20 give -30.
                    this.m_wrapPositionMin = Mathf.Min(this.m_wrapPositionMin, position - (this.m_spriteWidth * 0.5f));
                }

                // The bounds span the whole strip: -30 + 3×20 = 30.
                this.m_wrapPositionMax = this.m_wrapPositionMin + (this.m_spriteTransforms.Count * this.m_spriteWidth);
            }
        }

        private void Update()
        {
            if (this.m_speed != 0.0f)
            {
                // Motion is frame-rate independent: speed 2, modifier 1 and dt 0.02 move the tiles
                // 0.04 units.
                this.MoveTransforms(this.m_speedModifier * this.m_speed * Time.deltaTime);
                this.WrapTransforms();
            }
        }

        public void SetSpeed(float speed)
        {
            this.m_speed = speed;
        }

        private void MoveTransforms(float distance)
        {
            Vector3 increment = Vector3.right * distance;

            foreach (var spriteTransform in this.m_spriteTransforms)
            {
                spriteTransform.localPosition += increment;
            }
        }

        private void WrapTransforms()
        {
            // Moving a tile by the full strip span (60 in the example) puts it one tile past the
            // opposite end of the row.
            Vector3 increment = Vector3.right * (this.m_wrapPositionMax - this.m_wrapPositionMin);

            foreach (var spriteTransform in this.m_spriteTransforms)
            {
                // The wrap side is chosen by the sign of m_speed alone. The position checked is
                // the tile's pivot, not its edge.
                if (this.m_speed < 0)
                {
                    if (spriteTransform.localPosition.x < this.m_wrapPositionMin)
                    {
                        spriteTransform.localPosition += increment;
                    }
                }
                else if (this.m_speed > 0)
                {
                    if (spriteTransform.localPosition.x > this.m_wrapPositionMax)
                    {
                        spriteTransform.localPosition -= increment;
                    }
                }
            }
        }

    }
}
