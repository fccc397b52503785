// Stand-in for Unity's UI package (namespace UnityEngine.UI): the widgets these scripts set, holding their values
// so that the host can show them. Nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture { get; set; }

		public void SetNativeSize ()
		{
		}
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; }
	}

	public class Button : MonoBehaviour
	{
		public bool interactable { get; set; }

		/// <summary>The button's graphic: the Image on its object (one is added when the scene has none).</summary>
		public Image image
		{
			get {
				Image i = GetComponent<Image> ();
				return i != null ? i : gameObject.AddComponent<Image> ();
			}
		}

		public Button ()
		{
			interactable = true;
		}
	}
}
