// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool mbAwoken;
        internal bool mbLive;      // OnEnable ran and OnDisable has not since
        internal bool mbStarted;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        // Finds the IEnumerator method by name (private too) and runs it to its first yield.
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return CanRun() ? EngineHost.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName) : null;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            return CanRun() ? EngineHost.StartRoutine(this, routine, null) : null;
        }

        private bool CanRun()
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return false;
            }
            return true;
        }

        // Stops the ones started by that name.
        public void StopCoroutine(string methodName) => StopWhere(c => c.methodName == methodName);

        public void StopCoroutine(IEnumerator routine) => StopWhere(c => ReferenceEquals(c.routine, routine));

        public void StopAllCoroutines() => StopWhere(c => true);

        private void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (match(c))
                {
                    c.Finish();
                }
            }
        }

        // Game time; runs while the component exists, enabled or not.
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
    }

    public class YieldInstruction { }

    // Resumes once this much game time has passed (never while timeScale is 0).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes after the next physics step (FixedUpdate and triggers).
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Resumes at the end of the frame, after OnGUI.
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Wait wait;
        internal double due;
        internal long frame;
        internal bool stopped;

        // One step of the routine; then what it waits on.
        internal void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                EngineHost.Report(e);
                more = false;
            }
            if (stopped)
            {
                return;
            }
            if (!more)
            {
                Finish();
                return;
            }
            frame = EngineHost.frame;
            object y = routine.Current;
            wait = y is WaitForSeconds ? Wait.Seconds : y is WaitForFixedUpdate ? Wait.FixedUpdate
                : y is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.NextFrame;
            due = y is WaitForSeconds w ? EngineHost.now + w.seconds : 0;
        }

        internal void Finish()
        {
            stopped = true;
            owner.routines.Remove(this);
        }
    }
}
