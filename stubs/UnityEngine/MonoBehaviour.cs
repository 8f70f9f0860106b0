// Stand-in for the Unity engine: MonoBehaviour and its coroutines (Coroutine, YieldInstruction, WaitForSeconds).
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Coroutine.Start(this, (IEnumerator)Host.Method(GetType(), methodName, 0).Invoke(this, null), methodName);
        public void StopCoroutine(string methodName) => Coroutine.all.RemoveAll(c => ReferenceEquals(c.owner, this) && c.name == methodName);
        public void StopAllCoroutines() => Coroutine.all.RemoveAll(c => ReferenceEquals(c.owner, this));
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Runs to its first yield when started, then is resumed once a frame after Update while what it waits for is done.
    public sealed class Coroutine : YieldInstruction
    {
        internal static List<Coroutine> all = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal string name;
        IEnumerator routine;
        object wait;
        float until;
        int frame;
        bool done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Host.Print("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            all.Add(c);
            c.Step();
            return c;
        }

        void Step()
        {
            frame = Time.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; all.Remove(this); return; }
            }
            catch (Exception e) { Host.Print(e.ToString()); done = true; all.Remove(this); return; }
            wait = routine.Current is IEnumerator nested ? Start(owner, nested, null) : routine.Current;
            if (wait is WaitForSeconds w) until = Time.time + w.seconds;
        }

        bool Ready => wait switch { WaitForSeconds => Time.time >= until, Coroutine c => c.done, WWW w => w.isDone, _ => true };

        internal static void RunAll()
        {
            StopInactive();
            foreach (var c in all.ToArray())
                if (all.Contains(c) && c.frame < Time.frameCount && c.Ready) c.Step();
        }

        internal static void StopInactive() => all.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);
    }
}
