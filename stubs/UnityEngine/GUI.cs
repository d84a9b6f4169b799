// Stand-in for UnityEngine's immediate-mode GUI and legacy GUI components (Unity 4): nothing is drawn; a button answers a click the host names by its text.
namespace UnityEngine
{
	public static class GUI
	{
		const int Pending = int.MinValue;

		static string pressedText;
		static int pressedFrame = Pending;
		static readonly GUISkin skinField = new GUISkin();

		public static GUISkin skin { get { return skinField; } }

		// True once for the first button drawn with the clicked text, in the first frame that draws buttons.
		public static bool Button(Rect position, string text)
		{
			if (pressedText == null)
				return false;
			if (pressedFrame == Pending)
				pressedFrame = Time.frameCount;
			else if (pressedFrame != Time.frameCount)
				pressedText = null;
			if (pressedText == null || text != pressedText)
				return false;
			pressedText = null;
			return true;
		}

		// For the host: clicks the button with this text.
		internal static void Click(string text)
		{
			pressedText = text;
			pressedFrame = Pending;
		}

		internal static void Reset()
		{
			pressedText = null;
			skinField.button.fontSize = 0;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle();

		internal GUISkin() { }
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUIText : Behaviour
	{
		public int fontSize;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}
}
