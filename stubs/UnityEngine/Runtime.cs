// Stand-in for the Unity engine: the host side that Unity itself runs — scenes and prefabs by name,
// the frame loop with its messages, coroutines and Invoke, Instantiate's copy, and the input events
// that a player (or a test) feeds in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Runtime
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public Object target;
            public float at;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public object wait;
            public float until;
            public int frame;
        }

        class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Pending> destroys = new List<Pending>();
        internal static readonly List<AudioSource> playing = new List<AudioSource>();
        static readonly List<Action> posted = new List<Action>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool loading, prefabMode;
        static float fixedTime;
        static int frameCount;
        static string nextScene;
        static AsyncOperation nextSceneOp;

        public const float FixedStep = 0.02f;

        /// <summary>The scene that is loaded now.</summary>
        public static string SceneName { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Builds an object tree that lives in no scene and runs nothing.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            bool was = prefabMode;
            prefabMode = true;
            try { return build(); }
            finally { prefabMode = was; }
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
        }

        internal static void Register(GameObject go)
        {
            go.inScene = !prefabMode;
            if (go.inScene) all.Add(go);
        }

        /// <summary>The scene's objects, roots first, each followed by its children in order.</summary>
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in all.ToArray())
                if (go.rect.parentT == null) Walk(go, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.rect.children.ToArray()) Walk(child.go, list);
        }

        #region scenes

        /// <summary>Unloads every object of the scene and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            // The old objects are only flagged as destroyed, so no OnDisable or OnDestroy reaches
            // them, unlike a Unity scene unload, which sends both.
            foreach (GameObject go in all) go.destroyed = true;
            all.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            playing.Clear();
            SceneName = name;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (GameObject go in all.ToArray())
                if (go.rect.parentT == null) Refresh(go);
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            nextScene = name;
            nextSceneOp = op;
        }

        #endregion

        #region lifecycle

        internal static void Added(Component c)
        {
            if (!loading && c.go.activeInHierarchy) Activate(c.go);
        }

        /// <summary>Runs Awake and OnEnable where the tree became active, OnDisable where it did not.</summary>
        internal static void Refresh(GameObject go)
        {
            if (loading) return;
            if (go.activeInHierarchy) Activate(go); else Deactivate(go);
            foreach (Transform child in go.rect.children.ToArray()) Refresh(child.go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake", null);
                }
                if (go.activeInHierarchy && !mb.enabledNow)
                {
                    mb.enabledNow = true;
                    Call(mb, "OnEnable", null);
                }
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.enabledNow) continue;
                mb.enabledNow = false;
                routines.RemoveAll(r => r.owner == (object)mb);
                Call(mb, "OnDisable", null);
            }
        }

        internal static void QueueDestroy(Object obj, float at)
        {
            destroys.Add(new Pending { target = obj, at = at });
        }

        static void DestroyNow(Object obj)
        {
            // No OnDestroy message is sent to a destroyed behaviour, whereas Unity sends it to
            // each behaviour that had awoken.
            if (obj.IsDestroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enabledNow)
                {
                    mb.enabledNow = false;
                    routines.RemoveAll(r => r.owner == (object)mb);
                    Call(mb, "OnDisable", null);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            Walk(go, tree);
            foreach (GameObject g in tree) Deactivate(g);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                all.Remove(g);
            }
            go.rect.SetParent(null);
        }

        /// <summary>The message named, found on the most derived class that declares it.</summary>
        internal static object Call(Component c, string name, object arg)
        {
            int argc = arg == null ? 0 : 1;
            Type type = c.GetType();
            string key = type.FullName + ":" + name + ":" + argc;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (mi.Name == name && mi.GetParameters().Length == argc) { m = mi; break; }
                methods[key] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(c, argc == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        #endregion

        #region coroutines

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator it)
        {
            if (it == null) return;
            Routine r = new Routine { owner = owner, it = it };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.it.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            r.wait = r.it.Current;
            r.frame = frameCount;
            WaitForSeconds w = r.wait as WaitForSeconds;
            if (w != null) r.until = Time.time + w.seconds;
            return true;
        }

        static bool Ready(Routine r)
        {
            if (r.frame >= frameCount) return false;
            if (r.wait is WaitForSeconds) return Time.time >= r.until;
            AsyncOperation op = r.wait as AsyncOperation;
            return op == null || op.isDone;
        }

        #endregion

        #region frames

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            dt = Math.Min(dt, 0.333f);
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            lock (keysPressed)
            {
                keysDown.UnionWith(keysPressed);
                keysPressed.Clear();
            }
            Action[] actions;
            lock (posted)
            {
                actions = posted.ToArray();
                posted.Clear();
            }
            foreach (Action a in actions) a();

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.enabledNow && !mb.started)
                {
                    mb.started = true;
                    // A Start that returns IEnumerator only builds its iterator here, and nothing
                    // ever steps it, whereas Unity runs such a Start as a coroutine.
                    Call(mb, "Start", null);
                }
            }
            while (fixedTime + FixedStep <= Time.time)
            {
                fixedTime += FixedStep;
                Time.deltaTime = FixedStep;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = dt;
            // Only FixedUpdate and Update are broadcast. LateUpdate is never sent, unlike Unity,
            // which sends it after Update and the coroutines every frame.
            Broadcast("Update");

            foreach (AudioSource a in playing.ToArray()) a.Advance(dt);

            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r) || !Ready(r)) continue;
                if (!Step(r)) routines.Remove(r);
            }
            foreach (Pending p in invokes.ToArray())
            {
                if (p.at > Time.time) continue;
                invokes.Remove(p);
                if (p.owner) Call(p.owner, p.method, null);
            }
            foreach (Pending p in destroys.ToArray())
            {
                if (p.at > Time.time) continue;
                destroys.Remove(p);
                DestroyNow(p.target);
            }
            keysDown.Clear();

            if (nextScene != null && (nextSceneOp == null || nextSceneOp.allowSceneActivation))
            {
                string name = nextScene;
                AsyncOperation op = nextSceneOp;
                nextScene = null;
                nextSceneOp = null;
                LoadScene(name);
                if (op != null)
                {
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) list.Add(mb);
                }
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.enabledNow && mb.started && !mb.IsDestroyed) Call(mb, message, null);
        }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            lock (posted) posted.Add(action);
        }

        #endregion

        #region instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).go;
            Dictionary<object, object> map = new Dictionary<object, object>(new ByReference());
            bool wasLoading = loading, wasPrefab = prefabMode;
            loading = true;
            prefabMode = false;
            GameObject copy;
            try
            {
                copy = Clone(source, parent, map);
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally
            {
                loading = wasLoading;
                prefabMode = wasPrefab;
            }
            Refresh(copy);
            return (Object)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            // The copy keeps the source's name, whereas Unity's Instantiate appends "(Clone)" to
            // it.
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.SetActive(source.activeSelf);
            go.rect.localPosition = source.rect.localPosition;
            go.rect.SetParent(parent);
            map[source] = go;
            map[source.rect] = go.rect;
            foreach (Component c in source.components)
            {
                if (c == (object)source.rect) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.rect.children) Clone(child.go, go.rect, map);
            return go;
        }

        /// <summary>Copies the serialized fields: public ones and [SerializeField] ones.</summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(from);
                    if (value is UnityEventBase) value = Activator.CreateInstance(f.FieldType);
                    else value = Remap(value, map);
                    f.SetValue(to, value);
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            // Only Unity objects inside the copied tree, lists and arrays are remapped. Any other
            // reference, such as an instance of a [Serializable] class, ends up shared by the
            // original and the copy, whereas Unity gives the copy its own serialized instance.
            if (value is Object && map.TryGetValue(value, out mapped)) return mapped;
            IList list = value as IList;
            if (list == null) return value;
            IList copy = value is Array ? (IList)Array.CreateInstance(value.GetType().GetElementType(), list.Count) : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (value is Array) copy[i] = Remap(list[i], map);
                else copy.Add(Remap(list[i], map));
            }
            return copy;
        }

        #endregion

        #region input

        public static void PressKey(KeyCode key)
        {
            lock (keysPressed) keysPressed.Add(key);
        }

        /// <summary>Sends an event to the first object, from go up through its parents, that handles it.</summary>
        static void Execute<T>(GameObject go, Action<T> handle)
        {
            for (Transform t = go.rect; t != null; t = t.parentT)
            {
                // Handlers are called whether or not their component is enabled, whereas Unity's
                // event system passes over components that are not active and enabled.
                T[] handlers = t.go.GetComponents<T>();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers)
                {
                    try { handle(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        public static void Click(GameObject go)
        {
            // The click goes straight to the object with no raycast, so neither a CanvasGroup with
            // blocksRaycasts off nor anything drawn on top stops it, as it would in Unity.
            if (go.activeInHierarchy) Execute<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData()));
        }

        public static void Drag(GameObject go, Vector2 delta)
        {
            if (!go.activeInHierarchy) return;
            PointerEventData data = new PointerEventData { delta = delta };
            Execute<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            Execute<IDragHandler>(go, h => h.OnDrag(data));
            Execute<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }

        /// <summary>Types the text into the object's input field and ends the edit.</summary>
        public static void Type(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>();
            if (field == null || !go.activeInHierarchy) return;
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        #endregion
    }
}
