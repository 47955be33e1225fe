// Stand-in for Unity's UI (UnityEngine.UI): the parts hold what would be drawn.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public Color color = new Color(0.196f, 0.196f, 0.196f);
		public int fontSize = 14;
		public FontStyle fontStyle;
	}

	public class Button : Behaviour { }

	public class Toggle : Behaviour
	{
		public bool isOn = true;
	}
}
