/*
 * A UI element for one outfit variant. Show toggles the whole GameObject, SetActive toggles only
 * the assigned m_activeObject, and SetColour tints the assigned image.
 */
using UnityEngine;
using UnityEngine.UI;

using CoreFramework;

namespace JaldaZa
{
	public sealed class VariantView : MonoBehaviour
	{
        [SerializeField]
        Image m_variantImage;
        [SerializeField]
        GameObject m_activeObject;

        public VariantView()
		{
		}

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public void SetActive(bool active)
        {
            m_activeObject.SafeSetActive(active);
        }

        public void SetColour(Color colour)
        {
            m_variantImage.color = colour;
        }
    }
}
