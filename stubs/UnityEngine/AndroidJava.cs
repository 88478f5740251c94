// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: each call is printed and does nothing else.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className, false)
        {
            Engine.Print(this + (args.Length > 0 ? " " + Args(args) : ""));
        }
        internal AndroidJavaObject(string className, bool quiet) { this.className = className; }

        /// <summary>
        /// Printed only; Unity would invoke the Java method.
        /// </summary>
        public void Call(string methodName, params object[] args) { Engine.Print(this + ".Call(" + methodName + Args(args) + ")"); }
        public void CallStatic(string methodName, params object[] args) { Engine.Print(this + ".CallStatic(" + methodName + Args(args) + ")"); }

        // A new AndroidJavaObject for an object field, the default otherwise.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Engine.Print(this + ".GetStatic(" + fieldName + ")");
            if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName, true);
            // Other field types give their default, where Unity reads the Java field's value.
            return default(FieldType);
        }

        public override string ToString() { return GetType().Name + "(" + className + ")"; }

        static string Args(object[] args)
        {
            return string.Concat(args.Select(a => ", " + Convert.ToString(a, CultureInfo.InvariantCulture)));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Engine.Print(ToString()); }
    }
}
