/*
 * Sets a pose button's look by switching its StateComponent to one of three named states, "none",
 * "highlight" or "wrong", one for each public setter.
 */
using CoreFramework;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
	public sealed class PoseButtonView : MonoBehaviour
	{
		private const string k_stateNone = "none";
		private const string k_stateHighlighted = "highlight";
		private const string k_stateWrong = "wrong";

		[SerializeField]
		private StateComponent m_stateComponent = null;

		public void SetStateNone()
		{
			m_stateComponent.SafeState(k_stateNone);	
		}

		public void SetStateHighlighted()
		{
			m_stateComponent.SafeState(k_stateHighlighted);
		}

		public void SetStateWrong()
		{
			m_stateComponent.SafeState(k_stateWrong);
		}
	}
}
