// Stand-in for Unity's UnityEngine.Component and Behaviour: a part of a GameObject; a behaviour can be disabled.
namespace UnityEngine
{
    public class Component : Object
    {
        internal static GameObject constructing;

        protected Component() { gameObject = constructing; }

        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
