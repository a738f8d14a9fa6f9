/*
 * Snaps a ScrollRect so that one active content child sits centred in the viewport, along one axis
 * chosen by m_verticalSnap. A drag end, or an explicit request, asks for a snap. While the scroll
 * speed along that axis stays above the threshold, the request is held and retried on every scroll
 * change. Once the speed drops, the closest child is picked. Index, transform and name requests
 * convert the target into a normalized start position. StartSnappingToPosition then tweens the
 * scroll there with DOTween and raises OnSnapped when done. Each scroll change can also report
 * every child as visible or invisible against the screen rect.
 */
using System;
using System.Collections.Generic;

using CoreFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JaldaZa
{
    public sealed class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        private const float k_defaultTime = 0.5f;
        private const float k_defaultThreshold = 500f;

        [SerializeField] private bool m_autoSnap = true;
        [SerializeField] private bool m_checkChildrenVisibility = true;
        [SerializeField] private float m_timeToSnap = k_defaultTime;
        /// <summary>
        /// Speed, in the ScrollRect's velocity units along the snap axis, above which a snap waits
        /// for the scroll to slow down.
        /// </summary>
        [SerializeField] private float m_snapThreshold = k_defaultThreshold;
        [SerializeField] private Ease m_snapEase = Ease.Linear;

        [SerializeField] private ScrollRect m_scrollRect;
        [SerializeField] private LayoutGroup m_layoutGroup;
        [SerializeField] private bool m_verticalSnap;

        public event Action<RectTransform> OnSnapped;
        public event Action<RectTransform> OnChildVisible;
        public event Action<RectTransform> OnChildInvisible;

        /// <summary>
        /// When false, drag events neither cancel a running snap nor start a new one.
        /// </summary>
        public bool m_allowDrag = true;

        private Tweener m_positionTween = null;
        /// <summary>
        /// Set while a snap is pending because the scroll was too fast. OnValueChanged retries it
        /// until it succeeds.
        /// </summary>
        private bool m_snapRequest = false;
        /// <summary>
        /// Layout spacing along the snap axis, added to each child's size when computing index
        /// positions.
        /// </summary>
        private float m_spacing = 0f;

        // Unity Overrides

        private void Awake()
        {
            if (m_scrollRect == null)
            {
                // Falls back to a ScrollRect on the same object. The listener below needs one.
                m_scrollRect = GetComponent<ScrollRect>();
            }

            m_scrollRect.onValueChanged.AddListener(OnValueChanged);

            // Spacing is read only from a grid, or from a layout group whose direction matches the
            // snap axis. Any other combination leaves it at 0.
            if (m_layoutGroup != null)
            {
                if (m_layoutGroup is GridLayoutGroup)
                {
                    if (m_verticalSnap)
                    {
                        m_spacing = (m_layoutGroup as GridLayoutGroup).spacing.y;
                    }
                    else
                    {
                        m_spacing = (m_layoutGroup as GridLayoutGroup).spacing.x;
                    }
                }
                else if (m_layoutGroup is HorizontalLayoutGroup && !m_verticalSnap)
                {
                    m_spacing = (m_layoutGroup as HorizontalLayoutGroup).spacing;
                }
                else if (m_layoutGroup is VerticalLayoutGroup && m_verticalSnap)
                {
                    m_spacing = (m_layoutGroup as VerticalLayoutGroup).spacing;
                }
            }
        }

        private void OnDestroy()
        {
            m_positionTween.Stop();
            m_scrollRect.onValueChanged.RemoveListener(OnValueChanged);
        }

        // IBeginDragHandler

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_allowDrag)
            {
                // A new drag drops any pending snap and halts a running tween, so the user takes
                // over the scroll.
                m_snapRequest = false;
                m_positionTween.Stop();
            }
        }

        // IEndDragHandler

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_allowDrag && m_autoSnap)
            {
                RequestSnap();
            }
        }

        // Public Methods

        public void RequestSnap()
        {
            m_snapRequest = true;
            // Only the velocity component along the snap axis is tested. For example, with the
            // default 500, a horizontal speed of 800 keeps the request pending, and 300 snaps
            // immediately.
            if ((Mathf.Abs(m_scrollRect.velocity.x) <= m_snapThreshold && !m_verticalSnap) || (Mathf.Abs(m_scrollRect.velocity.y) <= m_snapThreshold && m_verticalSnap))
            {
                m_snapRequest = false;
                StartSnappingToClosestChild();
            }
        }

        public void RequestSnap(int index, Action callback = null)
        {
            m_snapRequest = false;
            StartSnappingToIndex(index, callback);
        }

        public void RequestSnap(RectTransform targetTransform, Action callback = null)
        {
            List<RectTransform> children = m_scrollRect.content.ActiveChildren<RectTransform>();
            // FindIndex returns -1 when the transform is not an active child. In that case no
            // child is chosen and the callback runs at once.
            int index = children.FindIndex((RectTransform child) => child == targetTransform);

            m_snapRequest = false;
            StartSnappingToIndex(index, callback);
        }

        public void RequestSnap(string name, Action callback = null)
        {
            List<RectTransform> children = m_scrollRect.content.ActiveChildren<RectTransform>();
            // Matches the first active child whose name contains the given text, so a short
            // fragment can hit an earlier child.
            int index = children.FindIndex((RectTransform child) => child.name.Contains(name));

            m_snapRequest = false;
            StartSnappingToIndex(index, callback);
        }


        // Private Methods

        private void OnValueChanged(Vector2 position)
        {
            // Trigger the snap request if raised
            if (m_snapRequest)
            {
                // Each scroll change retries the held snap. The request clears itself once the
                // velocity has dropped below the threshold.
                RequestSnap();
            }

            // Calculate visibility of the children against the screen rect
            if (m_checkChildrenVisibility)
            {
                Rect viewRect = ScreenUtils.GetRect();
                List<RectTransform> children = m_scrollRect.content.ActiveChildren<RectTransform>();
                for (int i = 0; i < children.Count; i++)
                {
                    RectTransform child = children[i];
                    // Events fire on every scroll change for every child, not only when a child's
                    // visibility changes.
                    if (child.IsVisibleWithin(viewRect))
                    {
                        OnChildVisible?.Invoke(child);
                    }
                    else
                    {
                        OnChildInvisible?.Invoke(child);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the child whose start position, in normalized scroll units, lies nearest the
        /// current scroll position.
        /// </summary>
        private void StartSnappingToClosestChild()
        {
            RectTransform targetTransform = null;
            // The scrollable distance: content size beyond the viewport. Each child's share of it
            // is its ratio.
            float totalWidth = m_scrollRect.content.rect.width - m_scrollRect.viewport.rect.width;
            float totalHeight = m_scrollRect.content.rect.height - m_scrollRect.viewport.rect.height;
            float targetPosition = 0;
            float minimumDistance = float.MaxValue;
            float currentPosition = 0;

            List<RectTransform> children = m_scrollRect.content.ActiveChildren<RectTransform>();
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                float distance = 0;
                float childRatio = 0;
                if (m_verticalSnap)
                {
                    // Counts up from the top child, as StartSnappingToIndex does; the vertical
                    // normalized position runs from 1 at the top, so it is measured flipped.
                    childRatio = child.rect.height / totalHeight;
                    distance = Mathf.Abs((1f - m_scrollRect.normalizedPosition.y) - currentPosition);
                }
                else
                {
                    childRatio = child.rect.width / totalWidth;
                    distance = Mathf.Abs(m_scrollRect.normalizedPosition.x - currentPosition);
                }

                if (distance < minimumDistance)
                {
                    targetPosition = currentPosition;
                    minimumDistance = distance;
                    targetTransform = child;
                }

                // Positions accumulate child sizes without spacing. For example, three 200-wide
                // children with 600 scrollable give starts of 0, 0.333 and 0.667. A scroll at 0.4
                // then picks the second child.
                currentPosition += childRatio;
            }

            StartSnappingToPosition(targetTransform, targetPosition);
        }

        /// <summary>
        /// Walks the children up to the requested index, summing each child's size plus spacing as
        /// a fraction of the scrollable distance, to find where that child starts.
        /// </summary>
        private void StartSnappingToIndex(int requestedIndex, Action callback = null)
        {
            RectTransform targetTransform = null;
            float totalWidth = m_scrollRect.content.rect.width - m_scrollRect.viewport.rect.width;
            float totalHeight = m_scrollRect.content.rect.height - m_scrollRect.viewport.rect.height;
            float targetPosition = 0;
            float lastChildPosition = float.NaN;

            List<RectTransform> children = m_scrollRect.content.ActiveChildren<RectTransform>();
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                float childRatio = 0;
                if (m_verticalSnap)
                {
                    childRatio = (child.rect.height + m_spacing) / totalHeight;
                    // Children sharing the same world position on the axis, as in one grid line,
                    // advance the position only once.
                    if (lastChildPosition != child.position.y)
                    {
                        lastChildPosition = child.position.y;
                        targetPosition += childRatio;
                    }
                }
                else
                {
                    childRatio = (child.rect.width + m_spacing) / totalWidth;
                    if (lastChildPosition != child.position.x)
                    {
                        lastChildPosition = child.position.x;
                        targetPosition += childRatio;
                    }
                }

                if (requestedIndex == i)
                {
                    // The running total includes the requested child. Subtracting its ratio leaves
                    // its start. For example, with 200-wide children, spacing 0 and 600
                    // scrollable, index 1 sums 0.667 and ends at 0.333.
                    targetPosition -= childRatio;
                    targetTransform = child;
                    break;
                }
            }

            // An out-of-range index never breaks the loop, leaves the target null, and only the
            // callback runs.
            StartSnappingToPosition(targetTransform, targetPosition, callback);
        }

        /// <summary>
        /// Converts a child's start position into a scroll target that centres the child in the
        /// viewport, then tweens there.
        /// </summary>
        private void StartSnappingToPosition(RectTransform target, float normalizedPosition, Action callback = null)
        {
            if (target != null)
            {
                m_positionTween.Stop();
                // Zeroing velocity stops the ScrollRect's inertia from fighting the tween.
                m_scrollRect.velocity = Vector2.zero;
                if (m_verticalSnap)
                {
                    // Without a layout group there is no padding.
                    float totalPadding = m_layoutGroup != null ? m_layoutGroup.padding.top + m_layoutGroup.padding.bottom : 0f;
                    float totalElement = m_scrollRect.content.rect.height;
                    float totalViewPort = m_scrollRect.viewport.rect.height;
                    float totalRemaining = totalElement - totalViewPort;
                    // Half the free viewport space around the child, as a fraction of the
                    // scrollable distance, shifts the target back so the child is centred.
                    float centerOffset = (totalViewPort - totalPadding - target.rect.height) / totalRemaining;
                    // Vertical normalized position is 1 at the top, so the start-based value is
                    // flipped.
                    float value = 1f - Mathf.Clamp01((normalizedPosition) - (centerOffset * 0.5f));
                    m_positionTween = m_scrollRect.DOVerticalNormalizedPos(value, m_timeToSnap).SetEase(m_snapEase);
                }
                else
                {
                    float totalPadding = m_layoutGroup != null ? m_layoutGroup.padding.left + m_layoutGroup.padding.right : 0f;
                    float totalElement = m_scrollRect.content.rect.width;
                    float totalViewPort = m_scrollRect.viewport.rect.width;
                    float totalRemaining = totalElement - totalViewPort;
                    float centerOffset = (totalViewPort - totalPadding - target.rect.width) / totalRemaining;
                    // For example, content 1000 wide, viewport 400, no padding, and a 200-wide
                    // child starting at 0.5. The offset is 200/600, so the target is 0.5 minus
                    // 0.167, which gives 0.333, clamped to 0–1.
                    float value = Mathf.Clamp01((normalizedPosition) - (centerOffset * 0.5f));
                    m_positionTween = m_scrollRect.DOHorizontalNormalizedPos(value, m_timeToSnap).SetEase(m_snapEase);
                }

                // The caller's callback runs before OnSnapped, and both run only when the tween
                // completes.
                m_positionTween.OnComplete(() =>
                {
                    callback?.Invoke();
                    OnSnapped?.Invoke(target);
                });
            }
            else
            {
                callback?.Invoke();
            }
        }
    }
}
