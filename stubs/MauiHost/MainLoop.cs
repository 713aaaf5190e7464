// Stand-in for the phone platform's main thread: one thread whose queued work the host pumps
// until the app is idle, offered to MAUI as its dispatcher.
using Microsoft.Maui.Dispatching;
using System.Collections.Concurrent;

namespace MauiHost;

public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly Thread _thread = Thread.CurrentThread;
    private readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();
    private int _running;

    public override void Post(SendOrPostCallback d, object? state) => _queue.Add((d, state));

    public override SynchronizationContext CreateCopy() => this;

    // An async void method counts as running from its start to its end.
    public override void OperationStarted() => Interlocked.Increment(ref _running);

    public override void OperationCompleted() => Interlocked.Decrement(ref _running);

    /// <summary>
    /// Runs queued work on this thread until nothing is queued, no async void is still running
    /// and the given task, if any, has ended.
    /// </summary>
    public void RunUntilIdle(Task? task)
    {
        SetSynchronizationContext(this);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (true)
        {
            if (_queue.TryTake(out var work, TimeSpan.FromMilliseconds(10)))
                work.Callback(work.State);
            else if (Volatile.Read(ref _running) == 0 && task?.IsCompleted != false)
                break;
            else if (DateTime.UtcNow > deadline)
                throw new TimeoutException("the app stayed busy for 30 seconds");
        }
        task?.GetAwaiter().GetResult();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    public IDispatcher? GetForCurrentThread() => IsDispatchRequired ? null : this;
}
