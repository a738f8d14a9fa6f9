/*
 * Character info view that shows HP as two progress bars and as text with a sprite tag.
 * UpdateStats snaps the current bar to the new ratio while the pending bar tweens to it over 1.5
 * s. When HP reaches zero, it also flashes the background red five times. OnDestroy stops both bar
 * tweens and the flash sequence.
 */
using CoreFramework;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;

namespace JaldaZa
{
	public sealed class FighterItemView : CharacterInfoView
	{
		private const string k_hpFormat	  = "{0} <sprite=\"Game\" name=\"confidence\">";
		private const string k_hpMaxFormat = "<sprite=\"Game\" name=\"confidence\"> {0} / {1}";

		private const float k_progressTime = 1.5f;

		[SerializeField] private ProgressBar m_progressBarCurrent 		= null;
		[SerializeField] private ProgressBar m_progressBarPending 		= null;
		[SerializeField] private Image		 m_progressBarBackground    = null;

		private Sequence m_depletedSequence;
		
		public void OnDestroy()
		{
			if(m_progressBarPending != null)
			{
				m_progressBarPending.StopTween();
			}

			if(m_progressBarCurrent != null)
			{
				m_progressBarCurrent.StopTween();
			}

			m_depletedSequence.Stop(false);
		}

		public override void UpdateStats()
		{
			if(m_progressBarCurrent != null)
			{
				// The cast avoids integer division, so 3 of 10 HP gives 0.3 rather than 0.
				float progress = m_characterModel.m_currentHP / (float)m_characterModel.m_maxHP;

				m_progressBarCurrent.SetProgress(progress);
				m_progressBarPending.TweenToProgress(progress, k_progressTime);

				if(m_characterModel.m_currentHP == 0 && m_progressBarBackground != null)
				{
					// An earlier flash is completed first, so its red is not taken as the original.
					m_depletedSequence.Stop(true);
					Color originalColour = m_progressBarBackground.color;

					m_depletedSequence = DOTween.Sequence();

					// Five red-and-back pairs at 0.15 s each last 1.5 s in total, matching the
					// pending bar's tween time.
					for (int i = 0; i < 5; i++)
					{
						m_depletedSequence.Append(m_progressBarBackground.DOColor(Color.red, 0.15f));
						m_depletedSequence.Append(m_progressBarBackground.DOColor(originalColour, 0.15f));
					}

					m_depletedSequence.Play();
				}
			}

			base.UpdateStats();
		}
		
		protected override string GetHPDisplay()
		{
			// With a live model this shows current over maximum HP; otherwise it shows the base HP
			// from the character data.
			if(m_characterModel != null)
			{
				return string.Format(k_hpMaxFormat, m_characterModel.m_currentHP, m_characterModel.m_maxHP);
			}
			else
			{
				return string.Format(k_hpFormat, m_characterData.m_baseHP);
			}
		}
	}
}
