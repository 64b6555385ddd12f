// Stand-in for the Unity engine's UI and TextMeshPro parts, not the engine itself: only what src/
// and example/ call. It draws nothing; it holds the values the scripts set.
namespace UnityEngine.UI {

    public class Toggle : Component {
        public bool isOn;
    }

    public class Text : Component {
        public string text;
        public Color color;
    }
}

namespace TMPro {

    public class TextMeshProUGUI : UnityEngine.Component {
        public string text;
    }
}
