/*
 * Lays children out in a row sized from the parent's height: each child gets that height, minus
 * vertical padding, and a width from its aspect ratio. The group then resizes its own rectangle to
 * the summed widths plus horizontal padding.
 */
using UnityEngine;
using UnityEngine.UI;


namespace CoreFramework
{
    [AddComponentMenu("Layout/Variable Horizontal Layout", 153)]
    public class VariableHorizontalLayout : HorizontalLayoutGroup
    {
        [SerializeField] private RectTransform m_parent;
        [SerializeField] private float m_defaultChildAspectRatio = 1f;

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();

            Vector2 size = Vector2.zero;
            // All children share this height. For example, a 200-high parent with 10 top and 10
            // bottom padding gives 180.
            size.y = m_parent.rect.height - (padding.top + padding.bottom);

            var children = rectTransform.ActiveChildren<RectTransform>();
            float totalWidth = 0f;
            foreach (var rect in children)
            {
                // An AspectRatioFitter on the child overrides the serialized default. With ratio 2
                // and height 180, the child becomes 360 wide.
                float aspectRatio = m_defaultChildAspectRatio;
                AspectRatioFitter aspectRatioFitter = rect.GetComponent<AspectRatioFitter>();
                if (aspectRatioFitter != null)
                {
                    aspectRatio = aspectRatioFitter.aspectRatio;
                }
                size.x = size.y * aspectRatio;
                rect.sizeDelta = size;
                totalWidth += size.x;
            }

            Vector2 layoutSize = Vector2.zero;
            layoutSize.x = totalWidth + (this.padding.right + this.padding.left);
            layoutSize.y = m_parent.rect.height;
            // The group's width is the child widths plus left and right padding, and its height is
            // the parent's full height, not the padded one.
            rectTransform.sizeDelta = layoutSize;

            // Mark the layout as dirty so it gets recalculated
            SetDirty();
        }
    }
}
