// Stand-in for Unity's UI package: the state the scripts set on their widgets, nothing drawn.
namespace UnityEngine.UI
{
    // Text and Image are white until a script colours them, as in Unity.
    public class Text : Component
    {
        public string text;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Image : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
    }

    public class Toggle : Component
    {
        /// <summary>
        /// A plain field: unlike Unity's, setting it tells neither its group nor listeners.
        /// </summary>
        public bool isOn;
    }

    // The group's toggles are the toggles of its children.
    public class ToggleGroup : Component
    {
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Transform child in transform)
            {
                Toggle other = child.GetComponent<Toggle>();
                if (other != null && other != toggle)
                    other.isOn = false;
            }
        }
    }
}
