// Stand-in for Naninovel's UniTask, UniTask<T>, AsyncToken: single thread, continuations run inline on completion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Naninovel;

internal sealed class UniTaskPromise<T>
{
    private Action continuations;
    private ExceptionDispatchInfo error;
    private T result;

    public bool IsCompleted { get; private set; }

    public void OnCompleted(Action continuation)
    {
        if (IsCompleted) continuation();
        else continuations += continuation;
    }

    public void SetResult(T value)
    {
        result = value;
        Complete();
    }

    public void SetException(Exception exception)
    {
        error = ExceptionDispatchInfo.Capture(exception);
        Complete();
    }

    public T GetResult()
    {
        error?.Throw();
        return result;
    }

    private void Complete()
    {
        IsCompleted = true;
        var run = continuations;
        continuations = null;
        run?.Invoke();
    }

    /// <summary>
    /// Logs any fault, an OperationCanceledException included; UniTask's Forget by default drops
    /// cancellations instead of logging them.
    /// </summary>
    public void Forget() => OnCompleted(() => { if (error != null) Debug.LogException(error.SourceException); });
}

[AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
public readonly struct UniTask
{
    internal readonly UniTask<bool> Inner;

    internal UniTask(UniTask<bool> inner)
    {
        Inner = inner;
    }

    public static UniTask CompletedTask => default;

    // Resumes in the next frame.
    public static UniTask NextFrame()
    {
        var source = new UniTaskPromise<bool>();
        int frame = Time.frameCount;
        Action<float> tick = null;
        tick = _ =>
        {
            if (Time.frameCount == frame) return;
            UnityHost.Ticked -= tick;
            source.SetResult(true);
        };
        UnityHost.Ticked += tick;
        return new UniTask(new UniTask<bool>(source));
    }
    public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
    public UniTask<bool>.Awaiter GetAwaiter() => Inner.GetAwaiter();
    public void Forget() => Inner.Forget();
    public static UniTask WhenAll(IEnumerable<UniTask> tasks) => WhenAll(tasks.ToArray());

    // The tasks have already started: waiting for each in turn waits for all.
    public static async UniTask WhenAll(params UniTask[] tasks)
    {
        foreach (var task in tasks) await task;
    }

    // For async lambdas (the compiler types them as Task), as in WhenAll(items.Select(async x => ...)).
    public static async UniTask WhenAll(IEnumerable<Task> tasks)
    {
        foreach (var task in tasks.ToList())
        {
            var source = new UniTaskPromise<bool>();
            _ = task.ContinueWith(t =>
            {
                if (t.Exception != null) source.SetException(t.Exception.InnerException);
                else source.SetResult(true);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            await new UniTask<bool>(source);
        }
    }
}

[AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
public readonly struct UniTask<T>
{
    private readonly UniTaskPromise<T> promise;
    private readonly T value;

    public UniTask(T value)
    {
        this.value = value;
        promise = null;
    }

    internal UniTask(UniTaskPromise<T> promise)
    {
        this.promise = promise;
        value = default;
    }

    public Awaiter GetAwaiter() => new Awaiter(this);
    public void Forget() => promise?.Forget();

    public readonly struct Awaiter : ICriticalNotifyCompletion
    {
        private readonly UniTask<T> task;

        internal Awaiter(UniTask<T> task)
        {
            this.task = task;
        }

        public bool IsCompleted => task.promise == null || task.promise.IsCompleted;
        public T GetResult() => task.promise == null ? task.value : task.promise.GetResult();
        public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);

        public void OnCompleted(Action continuation)
        {
            if (task.promise == null) continuation();
            else task.promise.OnCompleted(continuation);
        }
    }
}

public struct UniTaskMethodBuilder
{
    private UniTaskMethodBuilder<bool> inner;
    public static UniTaskMethodBuilder Create() => default;
    public UniTask Task => new UniTask(inner.Task);
    public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
    public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
    public void SetResult() => inner.SetResult(true);
    public void SetException(Exception exception) => inner.SetException(exception);

    public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

    public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
}

// The promise is made before the state machine is boxed, so the copy the caller reads Task from shares it.
public struct UniTaskMethodBuilder<T>
{
    private UniTaskPromise<T> promise;
    private T result;
    public static UniTaskMethodBuilder<T> Create() => default;
    public UniTask<T> Task => promise != null ? new UniTask<T>(promise) : new UniTask<T>(result);
    public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
    public void SetStateMachine(IAsyncStateMachine stateMachine) { }
    public void SetException(Exception exception) => (promise ??= new UniTaskPromise<T>()).SetException(exception);

    public void SetResult(T value)
    {
        if (promise != null) promise.SetResult(value);
        else result = value;
    }

    public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
    {
        promise ??= new UniTaskPromise<T>();
        IAsyncStateMachine box = stateMachine;
        awaiter.OnCompleted(box.MoveNext);
    }

    public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
        where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => AwaitOnCompleted(ref awaiter, ref stateMachine);
}

public readonly struct AsyncToken
{
    public AsyncToken(CancellationToken cancellationToken)
    {
        CancellationToken = cancellationToken;
    }

    public CancellationToken CancellationToken { get; }
    public bool Canceled => CancellationToken.IsCancellationRequested;
    public void ThrowIfCanceled() => CancellationToken.ThrowIfCancellationRequested();
}

// `await SceneManager.LoadSceneAsync(...)`: resumes when the operation's completed event fires.
public static class AsyncOperationExtensions
{
    public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation operation) => new AsyncOperationAwaiter(operation);
}

public readonly struct AsyncOperationAwaiter : ICriticalNotifyCompletion
{
    private readonly AsyncOperation operation;

    public AsyncOperationAwaiter(AsyncOperation operation)
    {
        this.operation = operation;
    }

    public bool IsCompleted => operation.isDone;
    public void GetResult() { }
    public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);

    public void OnCompleted(Action continuation)
    {
        if (operation.isDone) continuation();
        else operation.completed += _ => continuation();
    }
}
