// Stand-in for Unity, not Unity itself: the UI image, TextMesh Pro's text and scene loading, with only
// the members that the game's scripts call. Text and sprites that are set are printed (Engine.Print).
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Image : Graphic
    {
        private Sprite current;

        public Sprite sprite
        {
            get { return current; }
            set
            {
                current = value;
                Engine.Print("sprite " + gameObject.name + ": " + value?.name);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        private string current = "";

        public string text
        {
            get { return current; }
            set
            {
                current = value;
                Engine.Print("text " + gameObject.name + ": " + value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads the scene at the end of the frame, as Unity does.
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.sceneToLoad = sceneBuildIndex;
        }
    }
}
