/*
 * Stacks children in a column sized from the parent's width: each child gets that width, minus
 * horizontal padding, and a height of width divided by its aspect ratio. The group then resizes
 * its own rectangle to the summed heights plus vertical padding.
 */
using UnityEngine;
using UnityEngine.UI;


namespace CoreFramework
{
    [AddComponentMenu("Layout/Variable Vertical Layout", 154)]
    public class VariableVerticalLayout : VerticalLayoutGroup
    {
        [SerializeField] private RectTransform m_parent;
        [SerializeField] private float m_defaultChildAspectRatio = 1f;

        public override void CalculateLayoutInputVertical()
        {
            base.CalculateLayoutInputVertical();

            Vector2 size = Vector2.zero;
            // All children share this width. For example, a 320-wide parent with 10 left and 10
            // right padding gives 300.
            size.x = m_parent.rect.width - (padding.left + padding.right);

            var children = rectTransform.ActiveChildren<RectTransform>();
            float totalHeight = 0f;
            foreach (var rect in children)
            {
                // An AspectRatioFitter on the child overrides the serialized default. With ratio 2
                // and width 300, the child becomes 150 high.
                float aspectRatio = m_defaultChildAspectRatio;
                AspectRatioFitter aspectRatioFitter = rect.GetComponent<AspectRatioFitter>();
                if (aspectRatioFitter != null)
                {
                    aspectRatio = aspectRatioFitter.aspectRatio;
                }
                size.y = size.x / aspectRatio;
                rect.sizeDelta = size;
                totalHeight += size.y;
            }

            Vector2 layoutSize = Vector2.zero;
            layoutSize.x = m_parent.rect.width;
            layoutSize.y = totalHeight + (this.padding.top + this.padding.bottom);
            // The group's height is the child heights plus top and bottom padding, and its width
            // is the parent's full width.
            rectTransform.sizeDelta = layoutSize;

            // Mark the layout as dirty so it gets recalculated
            SetDirty();
        }
    }
}
