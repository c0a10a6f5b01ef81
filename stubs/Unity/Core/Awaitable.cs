// Stand-in for UnityEngine.Awaitable and its async method builders (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>An awaitable that completes on the main loop; also an async return type.</summary>
    [AsyncMethodBuilder(typeof(AwaitableAsyncMethodBuilder))]
    public class Awaitable
    {
        private List<Action> continuations = new();
        private Exception exception;
        internal IAsyncStateMachine stateMachine;

        public bool IsCompleted { get; private set; }

        /// <summary>Completes after this much scaled time, on the main loop.</summary>
        public static Awaitable WaitForSecondsAsync(float seconds, CancellationToken cancellationToken = default)
        {
            // The cancellationToken is ignored, so cancelling it never ends the wait. In Unity,
            // cancellation makes awaiting it throw OperationCanceledException.
            var awaitable = new Awaitable();
            Engine.AddTimer(seconds, awaitable);
            return awaitable;
        }

        internal void SetResult() => Complete(null);

        internal void SetException(Exception e)
        {
            if (continuations.Count == 0) Debug.LogException(e);
            Complete(e);
        }

        private void Complete(Exception e)
        {
            if (IsCompleted) return;
            exception = e;
            IsCompleted = true;
            var pending = continuations;
            continuations = new List<Action>();
            foreach (var c in pending) c();
        }

        internal void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else continuations.Add(continuation);
        }

        internal void ThrowIfFailed()
        {
            if (exception != null) ExceptionDispatchInfoThrow(exception);
        }

        private static void ExceptionDispatchInfoThrow(Exception e) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Awaitable awaitable;
            public Awaiter(Awaitable awaitable) { this.awaitable = awaitable; }
            public bool IsCompleted => awaitable.IsCompleted;
            public void GetResult() => awaitable.ThrowIfFailed();
            public void OnCompleted(Action continuation) => awaitable.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaitable.OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AwaitableAsyncMethodBuilder<>))]
    public class Awaitable<T> : Awaitable
    {
        internal T result;

        internal void SetResult(T value)
        {
            result = value;
            SetResult();
        }

        public new Awaiter GetAwaiter() => new Awaiter(this);

        public new readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Awaitable<T> awaitable;
            public Awaiter(Awaitable<T> awaitable) { this.awaitable = awaitable; }
            public bool IsCompleted => awaitable.IsCompleted;

            public T GetResult()
            {
                awaitable.ThrowIfFailed();
                return awaitable.result;
            }

            public void OnCompleted(Action continuation) => awaitable.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaitable.OnCompleted(continuation);
        }
    }

    public struct AwaitableAsyncMethodBuilder
    {
        private Awaitable task;

        public static AwaitableAsyncMethodBuilder Create() => new AwaitableAsyncMethodBuilder { task = new Awaitable() };
        public Awaitable Task => task;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => task.SetResult();
        public void SetException(Exception exception) => task.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.OnCompleted((task.stateMachine ??= stateMachine).MoveNext);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.UnsafeOnCompleted((task.stateMachine ??= stateMachine).MoveNext);
    }

    public struct AwaitableAsyncMethodBuilder<T>
    {
        private Awaitable<T> task;

        public static AwaitableAsyncMethodBuilder<T> Create() => new AwaitableAsyncMethodBuilder<T> { task = new Awaitable<T>() };
        public Awaitable<T> Task => task;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult(T result) => task.SetResult(result);
        public void SetException(Exception exception) => task.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.OnCompleted((task.stateMachine ??= stateMachine).MoveNext);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => awaiter.UnsafeOnCompleted((task.stateMachine ??= stateMachine).MoveNext);
    }
}
