// Stand-in for TextMeshPro's UI text and input field (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField): hold their text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>Base of the TextMeshPro labels.</summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	/// <summary>A TextMeshPro label on a canvas.</summary>
	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>A text entry box; the host types by setting text.</summary>
	public class TMP_InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
