// Stand-in for the Unity engine (not Unity itself): the base of every engine object, with
// Instantiate, Destroy and FindObjectOfType as the game's scripts call them.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = Clone(original);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the object, its components (field values copied) and its children, whose names stay.
        private static GameObject Clone(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
            {
                Clone(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // As in Unity, the object goes at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add((GameObject)obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class Sprite : Object
    {
    }
}
