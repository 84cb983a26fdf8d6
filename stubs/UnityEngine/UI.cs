/*
 * Engine stand-in: the UI controls that the scripts use (Image, Text, Button, Slider), holding
 * what they would show, and the event-system and networking namespaces.
 */
namespace UnityEngine.UI
{
	public partial class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public partial class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public bool fillCenter = true;
	}

	public partial class Text : Graphic
	{
		public string text = "";
	}

	public partial class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Image image { get { return GetComponent<Image>(); } }
	}

	public partial class Button : Selectable { }

	public partial class Slider : Selectable
	{
		public float minValue, maxValue = 1;
		float val;
		public float value { get { return val; } set { val = Mathf.Clamp(value, minValue, maxValue); } }
	}
}

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Networking
{
	public partial class UnityWebRequest { }
}

namespace UnityEngine
{
	public partial class WWW
	{
		public string url, text = "", error;
		public WWW(string url) { this.url = url; error = "no network"; }
	}
}
