// Stand-in for Unity's UnityEngine.Object: fake null for destroyed objects, Destroy, DontDestroyOnLoad, Instantiate, FindObjectOfType.
using System;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string mName;

        public virtual string name { get { return mName; } set { mName = value; } }

        // As Unity: a destroyed object equals null.
        public static bool operator ==(Object x, Object y)
        {
            bool xn = (object)x == null || x.destroyed, yn = (object)y == null || y.destroyed;
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go is not null) go.keep = true;
        }

        // Only GameObject.Prefab objects can be instantiated: their builder makes the copy.
        public static Object Instantiate(Object original)
        {
            GameObject prefab = original as GameObject;
            if (prefab is null || prefab.builder == null)
                throw new NotSupportedException("Instantiate needs a GameObject.Prefab: " + original);
            GameObject go = null;
            Engine.Build(() => { go = prefab.builder(); go.name = prefab.name + "(Clone)"; });
            return go;
        }

        // The first component of the type on an active object.
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
    }
}
