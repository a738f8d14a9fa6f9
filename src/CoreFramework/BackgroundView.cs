/*
 * When a sprite is assigned, Awake builds the background under this object with the chosen layout.
 * The target size is the screen cover times the modifier, with the height halved.
 */
using UnityEngine;

namespace CoreFramework
{
    public class BackgroundView : MonoBehaviour
    {
        [SerializeField]
        protected Sprite m_sprite;

        [SerializeField]
        protected BackgroundType m_spriteType = BackgroundType.Tiled;

        [SerializeField]
        protected Vector2 m_sizeModifier = Vector2.one;

        /// <summary>
        /// Sorting order is relative, so this low default puts the background behind renderers with
        /// a higher order.
        /// </summary>
        [SerializeField]
        protected int m_sortingOrder = -10000;

        private void Awake()
        {
            if (m_sprite != null)
            {
                var screenCoverageSize = BackgroundUtils.GetScreenCoverSize(m_sizeModifier);
                // The halving comes after the modifier, so a modifier of one aims at half the
                // visible height, for example 16x10 becomes 16x5.
                screenCoverageSize.y *= 0.5f;
                BackgroundUtils.CreateRenderers(m_sprite, m_spriteType, screenCoverageSize, m_sortingOrder, this.gameObject.transform);
            }
        }
    }
}
