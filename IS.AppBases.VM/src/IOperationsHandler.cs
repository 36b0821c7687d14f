/*
 * Declares tracking of cancellable operations: issuing tokens, cancelling one, forgetting one
 * without cancelling, or cancelling all.
 */
using System.Threading;

namespace IS.AppBases.VM
{
    public interface IOperationsHandler
    {
        CancellationToken GenerateCancellationToken();
        void CancelToken(CancellationToken token);
        void RemoveOperation(CancellationToken token);
        void CancelOutstandingOperations();
    }
}
