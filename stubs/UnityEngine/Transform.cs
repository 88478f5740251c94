// Stand-in for Unity's UnityEngine.Transform: hierarchy, local/world position, scale and Euler rotation (rotation ignored for positions).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform mParent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public new Transform transform { get { return this; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An out-of-range index throws the List's ArgumentOutOfRangeException here; Unity throws
        /// its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        // A direct child by name, inactive ones included.
        public Transform FindChild(string name)
        {
            foreach (Transform t in children)
                if (t.gameObject.name == name) return t;
            return null;
        }

        public Vector3 lossyScale
        {
            get { return mParent is null ? localScale : Mul(mParent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return mParent is null ? localPosition : mParent.position + Mul(mParent.lossyScale, localPosition); }
            set { localPosition = mParent is null ? value : Div(value - mParent.position, mParent.lossyScale); }
        }

        public Quaternion rotation
        {
            // Angles are summed axis by axis. This matches Unity's quaternion product only when
            // both rotations turn about one shared axis, such as z alone in 2D.
            get { return mParent is null ? localRotation : Quaternion.Euler(mParent.rotation.eulerAngles + localRotation.eulerAngles); }
            set { localRotation = mParent is null ? value : Quaternion.Euler(value.eulerAngles - mParent.rotation.eulerAngles); }
        }

        // Keeps the world position, scale and rotation, as Unity's setter does.
        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (ReferenceEquals(value, mParent)) return;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                if (mParent is not null) Engine.RemoveRef(mParent.children, this);
                mParent = value;
                if (value is not null) value.children.Add(this);
                position = pos;
                localScale = value is null ? scale : Div(scale, value.lossyScale);
                rotation = rot;
                if (gameObject.activeInHierarchy) Engine.AwakePending(); else Engine.StopInactive();
            }
        }

        internal void Detach()
        {
            if (mParent is not null) Engine.RemoveRef(mParent.children, this);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }
        static float D(float a, float b) { return b == 0f ? 0f : a / b; }
    }
}
