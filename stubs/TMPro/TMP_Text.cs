// Stand-in written for this project: TextMeshPro's text components. The text is stored, not drawn.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		[UnityEngine.SerializeField]
		string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public void SetText(string text)
		{
			this.text = text;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
