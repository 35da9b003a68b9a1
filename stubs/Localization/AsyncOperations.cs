// Stand-in for Unity's Addressables handles (UnityEngine.ResourceManagement.AsyncOperations) as the Localization package
// returns them: a plain replacement for this project's tests, not Unity's code. A handle is yieldable in a coroutine:
// as an IEnumerator it keeps the coroutine waiting while it is not done.
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class AsyncOp
    {
        internal bool done;
        internal Action completed;
        internal void Finish() { done = true; var c = completed; completed = null; c?.Invoke(); }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly AsyncOp op;
        internal AsyncOperationHandle(AsyncOp op) { this.op = op; }

        public bool IsDone => op == null || op.done;
        public AsyncOperationStatus Status => IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var h = this; if (IsDone) value(h); else op.completed += () => value(h); }
            remove { }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
