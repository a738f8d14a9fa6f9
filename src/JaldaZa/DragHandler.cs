/*
 * Pans an object by dragging, within ±m_maxDrag of its starting local position, and reports the
 * start, each move and the end through events. Start sizes a 2D collider to the camera's full
 * orthographic view so drags can begin anywhere inside it. OnDrag turns the pointer's pixel delta
 * into world units and routes it through SetOffset, which clamps the offset and applies it.
 * m_allowDrag gates all three drag callbacks.
 */
using System;
using CoreFramework;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JaldaZa
{
   public sealed class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
   {
      [SerializeField]
      Camera         m_camera          = null;

      [SerializeField]
      BoxCollider2D  m_collider        = null;

      public bool    m_allowDrag       = true;
      public Vector2 m_maxDrag         = Vector2.one;

      Vector3 m_origin  = Vector2.zero;
      Vector3 m_offset  = Vector2.zero;

      public event Action OnMovingStart;
      public event Action<Vector3> OnMoving;
      public event Action OnMovingEnd;
      
      public Vector3 Offset => m_offset;

      void Start()
      {
         // With no serialised camera it falls back to Camera.main.
         if(m_camera == null)
         {
            m_camera = Camera.main;
         }
         m_origin = transform.localPosition;
        
         // For example, an orthographicSize of 5 gives a height of 10, and a 16:9 aspect ratio
         // gives a width of about 17.78.
         float height   = m_camera.orthographicSize * 2; 
         float width    = height * ScreenUtils.GetAspectRatio();

         m_collider.size   = new Vector2(width, height);
         // Negating the world position moves the collider's centre back to the world origin when
         // the transform is neither scaled nor rotated.
         m_collider.offset = -transform.position;
      }

      public void SetOffset(Vector3 offset)
      {
         // Each axis is clamped on its own. With m_maxDrag of (1,1), an offset of (2,-0.5) becomes
         // (1,-0.5). z is left as it was.
         m_offset.x = Mathf.Clamp(offset.x, -m_maxDrag.x, m_maxDrag.x);
         m_offset.y = Mathf.Clamp(offset.y, -m_maxDrag.y, m_maxDrag.y);
         transform.localPosition = m_origin + m_offset;
      }

      public void OnBeginDrag(PointerEventData eventData)
      {
         if(m_allowDrag == true)
         {
            OnMovingStart.SafeInvoke();
         }
      }

      public void OnDrag(PointerEventData eventData)
      {
         if(m_allowDrag == true)
         {
            // One pixel equals orthographicSize*2/pixelHeight world units. With size 5 at 1080 px
            // that is about 0.00926, so a 108 px drag moves about one unit. The accumulated offset
            // is clamped straight away, so dragging past the limit stores no hidden overshoot.
            m_offset += transform.TransformDirection(eventData.delta * m_camera.orthographicSize / m_camera.pixelHeight * 2);
            SetOffset(m_offset);
            OnMoving.SafeInvoke(transform.localPosition);
         }
      }

      public void OnEndDrag(PointerEventData eventData)
      {
         if(m_allowDrag == true)
         {
            OnMovingEnd.SafeInvoke();
         }
      }
   }
}
