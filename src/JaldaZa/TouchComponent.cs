using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaldaZa
{
    /// <summary>
    /// Reports pointer presses and releases on this object with their screen position.
    /// </summary>
    public sealed class TouchComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<TouchComponent, Vector2> OnTouchedDown;
        public event Action<TouchComponent, Vector2> OnTouchedUp;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnTouchedDown.SafeInvoke(this, eventData.position);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnTouchedUp.SafeInvoke(this, eventData.position);
        }
    }
}
