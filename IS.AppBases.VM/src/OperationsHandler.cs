/*
 * Tracks cancellable operations by mapping each issued token to the source that created it, so a
 * holder of only the token can cancel it later. A token stays mapped until CancelToken,
 * RemoveOperation or CancelOutstandingOperations drops it.
 */
using System.Collections.Generic;
using System.Threading;

namespace IS.AppBases.VM
{
    public class OperationsHandler : IOperationsHandler
    {
        /// <summary>
        /// Lookups by unknown or already dropped tokens simply do nothing.
        /// </summary>
        private Dictionary<CancellationToken, CancellationTokenSource> OutstandingOperations { get; } = new Dictionary<CancellationToken, CancellationTokenSource>();

        public CancellationToken GenerateCancellationToken()
        {
            var source = new CancellationTokenSource();
            OutstandingOperations.Add(source.Token, source);
            return source.Token;
        }

        public void CancelToken(CancellationToken token)
        {
            if (OutstandingOperations.TryGetValue(token, out CancellationTokenSource source))
            {
                source.Cancel();
                OutstandingOperations.Remove(token);
            }
        }

        /// <summary>
        /// Forgets the token without cancelling, so its operation keeps running.
        /// </summary>
        public void RemoveOperation(CancellationToken token)
        {
            if (OutstandingOperations.ContainsKey(token))
            {
                OutstandingOperations.Remove(token);
            }
        }

        public void CancelOutstandingOperations()
        {
            // Copying and clearing before cancelling keeps callbacks run by Cancel that call
            // CancelToken or RemoveOperation from changing the map during enumeration.
            var ours = new Dictionary<CancellationToken, CancellationTokenSource>(OutstandingOperations);
            OutstandingOperations.Clear();

            foreach (var source in ours.Values)
            {
                source.Cancel();
            }
        }
    }
}
