// Stands in for TextMeshPro (TMPro): text components and the input field hold their values as set.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		string m_text = "";
		public virtual string text { get { return m_text; } set { m_text = value; } }
	}

	public class TextMeshProUGUI : TMP_Text {}

	public class TMP_InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> {}

		string m_text = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		/// <summary>A change fires onValueChanged.</summary>
		public string text
		{
			get { return m_text; }
			set { value = value ?? ""; if (m_text == value) return; m_text = value; onValueChanged.Invoke(value); }
		}
	}
}
