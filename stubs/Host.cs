// Stand-in for the Unity engine: the host's part. It builds what a scene would hold, sets serialized fields by name
// as Unity's scene loader does, feeds keys, steps frames, makes prefabs, clips and sprites, gives animators their
// clips as their controllers do, and resets everything.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static void Reset()
        {
            World.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.UseFile(null);
            LayerMask.Names.RemoveRange(1, LayerMask.Names.Count - 1);
            Time.timeScale = 1f;
            Application.quitRequested = false;
            AudioListener.volume = 1f;
            QualitySettings.SetQualityLevel(3);
            Debug.errors.Clear();
            Gizmos.lines.Clear();
            Random.InitState(0);
        }

        public static void Layers(params string[] names) => LayerMask.Names.AddRange(names);
        public static void KeepPrefsIn(string path) => PlayerPrefs.UseFile(path);

        public static void Scene(string name, Action build) => World.builders[name] = build;

        // Loads a registered scene now, as Unity opens the first scene of the build.
        public static void Load(string name)
        {
            World.sceneToLoad = name;
            World.Step();
        }

        // Builds objects into the open scene; their scripts wake once the whole build is done.
        public static void Build(Action build) => World.Build(build);

        public static T Set<T>(this T target, string field, object value) where T : Component
        {
            Field(target, field).SetValue(target, value);
            return target;
        }

        public static T Get<T>(this Component target, string field) => (T)Field(target, field).GetValue(target);

        // A field of the component's class or of a class it derives from, whatever its visibility.
        private static FieldInfo Field(Component target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return f;
            throw new ArgumentException($"{target.GetType().Name} has no field {field}");
        }

        public static void Hold(params KeyCode[] keys)
        {
            Input.held.Clear();
            Input.held.UnionWith(keys);
        }

        // Holds a key for one frame, so it goes down on that frame only.
        public static void Press(KeyCode key)
        {
            Input.held.Add(key);
            Step();
            Input.Release(key);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Application.quitRequested; i++) World.Step();
        }

        public static void Seconds(float seconds) => Step((int)Math.Ceiling(seconds / Time.FrameTime - 1e-3));

        // Takes an object and its children out of the scene as a prefab: it gets no messages, and Instantiate copies it.
        public static GameObject Prefab(GameObject o)
        {
            foreach (var part in o.Subtree()) World.MakePrefab(part);
            return o;
        }

        public static AudioClip Clip(float length) => new AudioClip { length = length, name = "clip" };
        public static AnimationClip Animation(float length, params (float time, Action action)[] events) =>
            new AnimationClip { length = length, name = "animation", events = events.OrderBy(e => e.time).ToArray() };

        // Gives the animator the clip it plays for a trigger or state of that name, as its controller does.
        public static void State(Animator animator, string name, AnimationClip clip) => animator.clips[name] = clip;
        public static Sprite Sprite(float width, float height) => new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0)), name = "sprite" };

        // What the editor does to draw the scene view: OnDrawGizmos on every script.
        public static void DrawGizmos() => World.Broadcast("OnDrawGizmos");
    }
}
