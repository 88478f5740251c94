// Stand-in for Unity's UnityEngine.MonoBehaviour, Coroutine and WaitForSeconds: messages by name, coroutines run by Engine.Frame.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the body at once up to its first yield; null when the object is inactive.
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMessage(GetType(), methodName, 0);
            if (m == null) { Engine.Print("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines)
                if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        object wait;
        int frame;
        double until;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Engine.Print("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, name = name };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        internal bool Ready()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) done = true;
            if (done || Engine.frame <= frame) return false;
            if (wait is WaitForSeconds) return Engine.time + 1e-5 >= until;
            if (wait is Coroutine c) return c.done;
            // Game time stands still while a download finishes, so a WWW is done by the next frame.
            if (wait is WWW w) w.Wait();
            return true;
        }

        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.Print(e.ToString()); more = false; }
            if (!more || done) { done = true; return; }
            wait = routine.Current;
            frame = Engine.frame;
            if (wait is WaitForSeconds s) until = Engine.time + s.seconds;
            else if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
