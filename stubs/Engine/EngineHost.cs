// Stand-in for the engine's player loop, seen from the host (namespace UnityEngine): boot, levels, frames, mouse, back key, pause and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<float, Object>> laterDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static bool inFrame;
        static string pendingLevel;
        static Vector3 mousePosition;
        static bool mousePressed;
        static bool backPressed;
        static GameObject mouseTarget;

        public static float FrameTime = 1 / 30f;

        public static bool QuitRequested { get; internal set; }

        public static event Action OnFrame;

        public static event Action OnReset;

        public static IEnumerable<GameObject> RootObjects
        {
            get { return objects.Where(go => !go.destroyed && go.transform.parent == null).ToArray(); }
        }

        public static void Boot(string prefsPath, int screenWidth, int screenHeight)
        {
            foreach (GameObject go in RootObjects)
            {
                Object.DestroyImmediate(go);
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            levels.Clear();
            laterDestroys.Clear();
            inFrame = false;
            pendingLevel = null;
            Time.now = 0;
            Time.frames = 0;
            mousePosition = Vector3.zero;
            mousePressed = backPressed = false;
            mouseTarget = null;
            Input.mousePosition = Vector3.zero;
            Input.held = Input.up = Input.escape = false;
            Input.multiTouchEnabled = true;
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.targetFrameRate = -1;
            QuitRequested = false;
            Random.InitState(Environment.TickCount);
            PlayerPrefs.Open(prefsPath);
            if (OnReset != null)
            {
                OnReset();
            }
            // Each marked method runs on every Boot, after OnReset, in type-name order, whatever
            // RuntimeInitializeLoadType it names. Unity runs them at the load stage the attribute
            // names.
            foreach (MethodInfo method in InitializeMethods())
            {
                Invoke(method, null, null);
            }
        }

        // Static methods marked [RuntimeInitializeOnLoadMethod] in every assembly that uses the engine.
        static IEnumerable<MethodInfo> InitializeMethods()
        {
            string engine = typeof(EngineHost).Assembly.GetName().Name;
            Dictionary<string, Assembly> users = new Dictionary<string, Assembly>();
            HashSet<string> seen = new HashSet<string>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly assembly = queue.Dequeue();
                if (assembly.IsDynamic || !seen.Add(assembly.FullName))
                {
                    continue;
                }
                AssemblyName[] references = assembly.GetReferencedAssemblies();
                if (!references.Any(r => r.Name == engine))
                {
                    continue;
                }
                users[assembly.FullName] = assembly;
                foreach (AssemblyName reference in references)
                {
                    try
                    {
                        queue.Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return users.Values.SelectMany(a => a.GetTypes()).OrderBy(t => t.FullName)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)).ToArray();
        }

        public static void RegisterLevel(string name, Action build)
        {
            levels[name] = build;
        }

        /// <summary>
        /// The level is built at once here, whereas Unity's SceneManager.LoadScene completes on the
        /// next frame. A request made inside a frame is held by RequestLevel until that frame ends.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Action build;
            if (!levels.TryGetValue(name, out build))
            {
                Log("Error: level '" + name + "' is not registered");
                return;
            }
            foreach (GameObject go in RootObjects)
            {
                Object.DestroyImmediate(go);
            }
            build();
        }

        internal static void RequestLevel(string name)
        {
            if (inFrame)
            {
                pendingLevel = name;
            }
            else
            {
                LoadLevel(name);
            }
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Wait(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        static void Frame()
        {
            inFrame = true;
            Time.frames++;
            // Time moves by the fixed FrameTime each frame, whatever the wall clock does. Unity's
            // Time.time follows real elapsed time, scaled.
            Time.now += FrameTime;
            DispatchInput();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.destroyed && !mb.started && mb.live)
                {
                    mb.started = true;
                    IEnumerator routine = Call(mb, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            // This loop calls only Start and Update by name. It makes no FixedUpdate or LateUpdate
            // call, though Unity's loop calls both.
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.destroyed && mb.started && mb.live)
                {
                    Call(mb, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Advance();
            }
            coroutines.RemoveAll(co => co.done);
            if (OnFrame != null)
            {
                OnFrame();
            }
            foreach (KeyValuePair<float, Object> later in laterDestroys.Where(d => d.Key <= Time.time + 1e-4f).ToArray())
            {
                laterDestroys.Remove(later);
                Object.DestroyImmediate(later.Value);
            }
            inFrame = false;
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevel(level);
            }
            Input.up = Input.escape = false;
            objects.RemoveAll(go => go.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        static MonoBehaviour[] Behaviours()
        {
            return components.OfType<MonoBehaviour>().ToArray();
        }

        static void DispatchInput()
        {
            Input.mousePosition = mousePosition;
            if (mousePressed && !Input.held)
            {
                Input.held = true;
                mouseTarget = HitTest(mousePosition);
                if (mouseTarget != null)
                {
                    Send(mouseTarget, "OnMouseDown", null, false);
                }
            }
            else if (!mousePressed && Input.held)
            {
                Input.held = false;
                Input.up = true;
                if (mouseTarget != null)
                {
                    Send(mouseTarget, "OnMouseUp", null, false);
                }
                mouseTarget = null;
            }
            else if (Input.held && mouseTarget != null)
            {
                Send(mouseTarget, "OnMouseDrag", null, false);
            }
            Input.escape = backPressed;
            backPressed = false;
        }

        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            mousePosition = screenPosition;
            mousePressed = pressed;
        }

        public static void PressBack()
        {
            backPressed = true;
        }

        // The nearest (smallest world z) active object with an enabled BoxCollider whose world box holds
        // the screen point seen through Camera.main; on equal z the one made later wins.
        public static GameObject HitTest(Vector2 screenPos, Func<GameObject, bool> filter = null)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return null;
            }
            Vector3 point = cam.ScreenToWorldPoint(screenPos);
            GameObject best = null;
            float bestZ = float.MaxValue;
            foreach (Component c in components)
            {
                BoxCollider box = c as BoxCollider;
                if (box == null || !box.enabled || !box.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Bounds b = box.bounds;
                float z = box.transform.position.z;
                // Only x and y are tested against the collider's world box. Its z extent and the
                // camera's depth are ignored, so any collider under the point counts. Unity
                // instead casts a physics ray from the camera.
                if (point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y && z <= bestZ
                    && (filter == null || filter(box.gameObject)))
                {
                    best = box.gameObject;
                    bestZ = z;
                }
            }
            return best;
        }

        public static void Pause()
        {
            Broadcast("OnApplicationPause", true);
        }

        public static void Resume()
        {
            Broadcast("OnApplicationPause", false);
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            // Only the OnApplicationQuit message and this flag result. Frames still run whenever
            // Step is called again, until the host checks QuitRequested.
            QuitRequested = true;
        }

        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, message, arg);
                }
            }
        }

        public static void Log(string text)
        {
            Console.Error.WriteLine(text);
        }

        internal static void LogException(Exception e)
        {
            Log("Exception: " + e);
        }

        internal static void DestroyLater(Object obj, float time)
        {
            laterDestroys.Add(new KeyValuePair<float, Object>(time, obj));
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        // A message by name on the class or its bases, private or public, with at most one parameter.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1);
            }
            messages[key] = found;
            return found;
        }

        internal static object Call(Component target, string name, object arg = null)
        {
            MethodInfo method = FindMessage(target.GetType(), name);
            return method == null ? null : Invoke(method, target, arg);
        }

        static object Invoke(MethodInfo method, object target, object arg)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
            return null;
        }

        internal static void Send(GameObject go, string name, object arg, bool requireReceiver)
        {
            if (go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && FindMessage(c.GetType(), name) != null)
                {
                    received = true;
                    Call(c, name, arg);
                }
            }
            if (!received && requireReceiver)
            {
                Log("Error: SendMessage " + name + " has no receiver!");
            }
        }

        // The axis-aligned world box around a local box carried through the transform.
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return world;
        }
    }
}
