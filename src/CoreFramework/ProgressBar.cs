/*
 * Shows a normalised value as an Image fill, set at once or tweened with DOTween. TweenToProgress
 * calls Stop on the previous tween before starting the next; StopTween does the same without
 * starting a new one.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CoreFramework
{
	/// <summary>
	/// A filled image showing a normalised progress, with a label.
	/// </summary>
	public class ProgressBar : MonoBehaviour
	{
		[SerializeField]
		private Image m_fill = null;

		[SerializeField]
		private TextMeshProUGUI m_text = null;

		private Tweener m_tween = null;

		public TextMeshProUGUI Text { get { return m_text; } }

		public void SetProgress(float normalised)
		{
			m_fill.fillAmount = normalised;
		}

		public void TweenToProgress(float normalised, float duration)
		{
			m_tween.Stop();
			m_tween = m_fill.DOFillAmount(normalised, duration);
		}

		public void StopTween()
		{
			m_tween.Stop();
		}
	}
}
