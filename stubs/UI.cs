// Stand-in for Unity's UI, TextMeshPro and scene manager: only the members that src/ calls. Not the
// real engine; the renderer's part is the text that Engine prints at the end of each frame.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        internal Sprite shown;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<UnityAction> listeners = new();
            public void AddListener(UnityAction call) => listeners.Add(call);
            public void RemoveListener(UnityAction call) => listeners.Remove(call);
            public void Invoke()
            {
                foreach (var call in listeners.ToArray()) Engine.Run(() => call());
            }
        }

        public ButtonClickedEvent onClick = new();

        /// <summary>Listeners added from code are not copied with the object.</summary>
        internal override Component Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new();
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>A load takes effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static Scene GetActiveScene() => Engine.active;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        internal string shown;
        public void SetText(string sourceText) => text = sourceText;
    }
}
