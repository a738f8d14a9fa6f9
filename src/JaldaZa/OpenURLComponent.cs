/*
 * Opens the serialised URL with Application.OpenURL, doing nothing when the field is empty.
 */
using UnityEngine;

namespace JaldaZa
{
   public sealed class OpenURLComponent : MonoBehaviour
   {
      [SerializeField]
      string m_url = string.Empty;

      public void OpenURL()
      {
         if(m_url != string.Empty)
         {
            Application.OpenURL(m_url);
         }
      }
   }
}
