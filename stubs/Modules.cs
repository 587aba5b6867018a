// Stand-ins for the Unity engine's UI, events, scene management and analytics modules: UI controls
// print their new values as the screen, scenes come from the host, analytics events are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<System.Delegate> calls = new List<System.Delegate>();

        // A copy keeps the listeners, as a persistent listener carries over to a clone.
        internal UnityEventBase Copy()
        {
            // Listeners added with AddListener are copied as well, whereas Unity's clones keep
            // only persistent listeners.
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<System.Delegate>(calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Component
    {
        string _text;

        public string text
        {
            get { return _text; }
            set
            {
                _text = value;
                Host.Print("text " + gameObject.name + ": " + value);
            }
        }
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Component
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                Host.Print("toggle " + gameObject.name + ": " + value);
                if (value == _isOn) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Component
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float _value;

        public float value
        {
            get { return _value; }
            set
            {
                Host.Print("slider " + gameObject.name + ": " + value);
                if (value == _value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.pendingScene = sceneName; }

        public static void LoadScene(int sceneBuildIndex) { Host.pendingScene = Host.SceneName(sceneBuildIndex); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = Host.activeScene }; }
    }
}

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        /// <summary>
        /// Events are only printed. Unity's AnalyticsEvent methods send them and return an
        /// AnalyticsResult, which these void methods do not.
        /// </summary>
        static void Send(string eventName, IDictionary<string, object> data = null)
        {
            Host.Print("analytics " + eventName + (data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value))));
        }

        public static void GameStart() { Send("game_start"); }
        public static void LevelStart(string levelName) { Send("level_start", new Dictionary<string, object> { { "level_name", levelName } }); }
        public static void TutorialStart() { Send("tutorial_start"); }
        public static void TutorialSkip() { Send("tutorial_skip"); }

        public static void LevelComplete(string levelName, IDictionary<string, object> eventData)
        {
            var data = new Dictionary<string, object>(eventData);
            data["level_name"] = levelName;
            Send("level_complete", data);
        }
    }
}
