/*
 * Holds the fetched invoices plus two loading flags, one for the list and one for a single
 * invoice; the constructor takes the list first, then the flags.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class InvoiceState
    {
        public bool LoadingInvoices { get; }
        public bool LoadingInvoice { get; }

        public Lst<Invoice> Invoices { get; }

        public InvoiceState(
            Lst<Invoice> invoices,
            bool loadingInvoices,
            bool loadingInvoice
            )
        {
            Invoices = invoices;
            LoadingInvoices = loadingInvoices;
            LoadingInvoice = loadingInvoice;
        }
    }
}
