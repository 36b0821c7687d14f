/*
 * Sends a MediatR request and captures the outcome as a Result instead of letting an exception
 * escape.
 */
using RaltaTix.Functional;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace eBill.ViewModels.PasswordRecovery
{
    public static class TryExtension
    {
        public static async Task<Result<T>> Try<T>(this IMediator mediator, IRequest<T> request, Func<Exception, bool> retryOnError = null, CancellationToken cancellationToken = default)
        {
            try
            {
                T t = await mediator.Send(request, cancellationToken);
                return new Result<T>(t);
            }
            catch (Exception ex)
            {
                // Every exception, including one raised by cancellation, becomes a failed Result
                // and does not propagate.
                return new Result<T>(ex);
            }
        }
    }
}
