// Stand-in for Unity's Time, Debug, Application, PlayerPrefs and Resources (not the engine).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Time
    {
        internal static double _time;
        internal static double _fixedTime;
        internal static double _unscaledTime;
        internal static bool _inFixedStep;
        private static float _deltaTime;

        public static float time { get { return (float)(_inFixedStep ? _fixedTime : _time); } }
        public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)_unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }

        // A frame is handed the time that passed since the last one, at most maximumDeltaTime.
        internal static void BeginFrame(float deltaTime)
        {
            deltaTime = Math.Min(deltaTime, maximumDeltaTime);
            frameCount++;
            unscaledDeltaTime = deltaTime;
            _deltaTime = deltaTime * timeScale;
            _time += _deltaTime;
            _unscaledTime += deltaTime;
        }

        internal static void Reset()
        {
            _time = 0;
            _fixedTime = 0;
            _unscaledTime = 0;
            _deltaTime = 0f;
            _inFixedStep = false;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
        /// <summary>
        /// The context argument is dropped here; Unity uses it to highlight the object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), new System.Diagnostics.StackTrace(1).ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// These draw nothing here; in Unity they draw lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(condition);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + condition + (type == LogType.Warning ? "" : Environment.NewLine + stackTrace));
            }
            Application.Notify(condition, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void Notify(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from an environment variable or else a fixed folder under local
                // application data, whereas Unity picks a per-platform folder built from the
                // company and product names.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DesertStreamer")
                    : dir;
            }
        }

        /// <summary>
        /// Always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed to the Linux player whatever the host system is; Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void Quit()
        {
            EngineLoop.Quit();
            Action handler = quitting;
            if (handler != null)
            {
                handler();
            }
        }
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _file;

        private static Store Data
        {
            get
            {
                if (_store == null)
                {
                    _file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                    _store = File.Exists(_file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_file)) ?? new Store() : new Store();
                }
                return _store;
            }
        }

        internal static void ClearCache() { _store = null; }

        private static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        /// <summary>
        /// Each set writes the whole store to disk at once; Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value; Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Data.Ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { float v; return Data.Floats.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        /// <summary>
        /// Deleting also writes to disk at once, unlike Unity.
        /// </summary>
        public static void DeleteKey(string key) { Remove(key); Save(); }

        public static void Save()
        {
            Store data = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        internal static void ClearCache() { _cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered = EngineLoop.RegisteredAsset(path);
            if (registered != null)
            {
                return Fit(registered, systemTypeInstance);
            }
            string file = FindFile(path);
            Type type = systemTypeInstance == typeof(Object) ? (file != null ? typeof(TextAsset) : typeof(GameObject)) : systemTypeInstance;
            string key = type.FullName + ":" + path;
            Object asset;
            if (_cache.TryGetValue(key, out asset))
            {
                return asset;
            }
            // For any type but TextAsset, a path with no file still yields a fresh GameObject,
            // component, ScriptableObject or other instance named after the path's last part and
            // cached, whereas Unity returns null for a path with no asset.
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset))
            {
                asset = file != null ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name);
                go._isAsset = true;
                GameObject.HierarchyChanged();
                asset = type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            _cache[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            // Files are read from a Resources folder beside the program's base directory rather
            // than from packed game data as in a Unity build.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string relative = Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), file).Replace('\\', '/');
                    Object asset = Load(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length), systemTypeInstance);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset) && !list.Contains(asset))
                    {
                        list.Add(asset);
                    }
                }
            }
            return list.ToArray();
        }

        private static Object Fit(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : (Object)(type == typeof(GameObject) ? go : null);
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (!file.EndsWith(".meta"))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
