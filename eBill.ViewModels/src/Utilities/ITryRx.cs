using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using RaltaTix.Functional;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// Runs a call as an observable of Result, retrying failures it is told to retry.
    /// </summary>
    public interface ITryRx
    {
        IObservable<Result<T>> TryWithRetry<T>(Func<CancellationToken, Task<T>> func, Func<Exception, bool> retryOnError = null);

        IObservable<Result<T>> TryWithRetry<T>(Func<Task<T>> func, Func<Exception, bool> retryOnError = null);

        IObservable<Result<T>> TryWithRetry<T>(IRequest<T> request, Func<Exception, bool> retryOnError = null);

        IObservable<Result<T>> TryWithRetry<T>(Func<Task<T>> func, Func<Exception, bool> retryOnError, CancellationToken cancellationToken);
    }
}
