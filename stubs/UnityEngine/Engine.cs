// Stand-in for the Unity engine (not Unity itself): the scene's objects and one frame step of
// the player loop, which the example and the tests run in place of the engine.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        private static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static int frameCount;
        /// <summary>
        /// What was heard and triggered since the last Clear: sounds and animator triggers by name.
        /// </summary>
        public static readonly List<string> log = new List<string>();

        // Awake, then Start, on behaviours that have not had them, then Update and OnGUI on those
        // whose object is active, then the Destroys asked for during the frame.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            frameCount++;
            Call(awoken, "Awake");
            Call(started, "Start");
            Call(null, "Update");
            Call(null, "OnGUI");
            foreach (GameObject gone in destroyed.ToList())
            {
                Remove(gone);
            }
            destroyed.Clear();
        }

        private static void Call(HashSet<MonoBehaviour> done, string method)
        {
            List<MonoBehaviour> behaviours = objects.Where(o => done != null || o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => done == null || done.Add(b)))
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
        }

        private static void Remove(GameObject gone)
        {
            foreach (Transform child in gone.transform.Cast<Transform>().ToList())
            {
                Remove(child.gameObject);
            }
            gone.transform.SetParent(null, false);
            objects.Remove(gone);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // The maximum is excluded, as in Unity's integer Range.
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public static class Application
    {
        private static string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "WordPicturePuzzle");

        // The game's own folder, made when it is read, as the engine makes it before the game runs.
        public static string persistentDataPath
        {
            get
            {
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
            set
            {
                path = value;
            }
        }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Animator : Component
    {
        public void SetTrigger(string trigger)
        {
            Engine.log.Add(trigger);
        }
    }

    public class AudioSource : Component
    {
        private int playedFrame = -1;

        // Play restarts the clip, so calls within one frame are heard as one sound.
        public void Play()
        {
            if (playedFrame != Engine.frameCount)
            {
                playedFrame = Engine.frameCount;
                Engine.log.Add(gameObject.name);
            }
        }
    }
}
