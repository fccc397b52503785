// Stand-in for TextMeshPro (namespace TMPro): a text widget holding its value. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : MonoBehaviour
	{
		public string text { get; set; }
	}
}
