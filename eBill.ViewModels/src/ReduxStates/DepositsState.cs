/*
 * Pairs the list of deposit details with a flag showing whether deposits are loading; both are
 * fixed at construction.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class DepositsState
    {
        public Lst<DepositDetail> Deposits { get; }

        public bool IsLoadingDeposits { get; }

        public DepositsState(Lst<DepositDetail> deposits, bool isLoadingDeposits)
        {
            Deposits = deposits;
            IsLoadingDeposits = isLoadingDeposits;
        }
    }
}
