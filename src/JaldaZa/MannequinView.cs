/*
 * Controls the mannequin's look in the trophies display. SetNew shows the new sticker. SetRevealed
 * adds sparkles and greys every sprite, then recolours the price label white.
 */
using CoreFramework;
using UnityEngine;

namespace JaldaZa
{
	public sealed class MannequinView : CharacterView
	{
		private const string k_suitPriceLabel = "PriceLabel";

		[SerializeField]
		private GameObject m_sparkles = null;

		[SerializeField]
		private GameObject m_newSticker = null;

		public void SetNew()
		{
			m_newSticker.SafeSetActive(true);
		}
		public void SetRevealed()
		{
			m_sparkles.SafeSetActive(true);

			ColourAllSprites(Color.grey);

			ForceSuit(k_suitPriceLabel, Color.white);
		}
	}
}
