// Stand-in for Unity's UI and events (UnityEngine.UI.dll, UnityEngine.Events): the values that the scripts set
// and the button's click event.
namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Text : Component {
		public string text;
	}

	public class Image : Component {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class AspectRatioFitter : Component {
		public float aspectRatio = 1;
	}

	public class Button : Component {
		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction();

	public class UnityEvent {
		UnityAction calls;

		public void AddListener(UnityAction call) {
			calls += call;
		}

		public void Invoke() {
			if (calls != null) calls();
		}
	}
}
