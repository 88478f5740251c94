// Stand-in for Unity's UnityEngine.GameObject: components, tag, active state, prefabs built by a function.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, isPrefab;
        internal Func<GameObject> builder;
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        GameObject(string name, bool register)
        {
            this.name = name;
            isPrefab = !register;
            transform = (Transform)AddComponent(typeof(Transform));
            if (register) Engine.objects.Add(this);
        }

        // A stand-in prefab: never in the scene; Instantiate calls build.
        public static GameObject Prefab(string name, Func<GameObject> build)
        {
            return new GameObject(name, false) { builder = build };
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !isPrefab && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.AwakePending(); else Engine.StopInactive();
        }

        public Component AddComponent(Type type)
        {
            GameObject prev = Component.constructing;
            Component.constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Component.constructing = prev; }
            components.Add(c);
            if (c is MonoBehaviour b && !isPrefab)
            {
                Engine.behaviours.Add(b);
                Engine.pendingAwake++;
                Engine.AwakePending();
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Finds subclasses too; a real null when absent.
        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        /// <summary>
        /// Any string is taken as a tag here, so an undefined tag just gives null; Unity throws for
        /// a tag not defined in its tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
