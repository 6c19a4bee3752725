// Stand-in for the frame loop of Unity's player (UnityEngine): runs MonoBehaviour messages frame by frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What Unity's player does each frame, shared by the player exe and the tests. A frame is 1/60 s
    /// of Time: components added since the last frame get Start, then every enabled component gets
    /// Update, then LateUpdate, in order of addition.
    /// </summary>
    public static class FrameLoop
    {
        public const float FrameDuration = 1f / 60f;

        /// <summary>Set by Quit, which Application.Quit asks for at the end of the frame.</summary>
        public static bool hasQuit;

        /// <summary>Set by Application.Quit: as Unity does, OnApplicationQuit follows at the end of the frame.</summary>
        internal static bool quitAsked;

        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<Component> _components = new List<Component>();
        static readonly List<Component> _toStart = new List<Component>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>
        /// Destroys every GameObject, sets Time back to 0, clears Input, puts Screen back to 640x960
        /// and clears hasQuit and the Social stand-in's scores and achievements; PlayerPrefs are read
        /// again from their file at next use.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToArray()) Object.Destroy(go);
            _gameObjects.Clear();
            _components.Clear();
            _toStart.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Social.Reset();
            PlayerPrefs.Forget();
            hasQuit = false;
            quitAsked = false;
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time._frameCount++;
            Time._deltaTime = FrameDuration;
            Input.BeginFrame();

            Component[] starting = _toStart.ToArray();
            _toStart.Clear();
            foreach (Component c in starting)
            {
                if (!c._isDestroyed) Send(c, "Start");
            }

            foreach (Component c in _components.ToArray())
            {
                if (!c._isDestroyed && IsRunning(c) && !_toStart.Contains(c)) Send(c, "Update");
            }
            foreach (Component c in _components.ToArray())
            {
                if (!c._isDestroyed && IsRunning(c) && !_toStart.Contains(c)) Send(c, "LateUpdate");
            }

            Input.EndFrame();
            if (quitAsked && !hasQuit) Quit();
        }

        /// <summary>Runs frames until that much Time has passed (at least one frame when seconds > 0).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 0.0001f);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>OnApplicationQuit on every component; hasQuit becomes true.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            hasQuit = true;
        }

        static void SendToAll(string message)
        {
            foreach (Component c in _components.ToArray())
            {
                if (!c._isDestroyed) Send(c, message);
            }
        }

        static bool IsRunning(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.enabled;
        }

        internal static void Register(GameObject go)
        {
            _gameObjects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            _gameObjects.Remove(go);
        }

        /// <summary>A new component: Awake at once, Start on the next frame.</summary>
        internal static void Register(Component c)
        {
            _components.Add(c);
            _toStart.Add(c);
            Send(c, "Awake");
        }

        internal static void Unregister(Component c)
        {
            _components.Remove(c);
            _toStart.Remove(c);
        }

        /// <summary>Calls the named message if the component's class (or a base) declares it.</summary>
        static void Send(Component c, string message)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// The instance method of that name with no parameter, searched from the class up to MonoBehaviour.
        /// </summary>
        static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> cache;
            if (!_methods.TryGetValue(type, out cache))
            {
                cache = new Dictionary<string, MethodInfo>();
                _methods[type] = cache;
            }
            MethodInfo found;
            if (cache.TryGetValue(message, out found)) return found;

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != message) continue;
                    if (m.GetParameters().Length == 0)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            cache[message] = found;
            return found;
        }
    }
}
