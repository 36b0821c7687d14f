/*
 * Exposes to a usage view the summary endpoint URL, built from the company URL in the store, and
 * an Authorization header map built from the user token; both update as the state changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.Models;
using RaltaTix.Redux;
using Reactive.Bindings;
using static Reactive.Bindings.ReadOnlyReactiveProperty;
using static Reactive.Bindings.Extensions.IDisposableExtensions;

namespace eBill.ViewModels.Usage
{
    public class UsageViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<string> UsageSummaryUrl { get; }

        public ReadOnlyReactiveProperty<Dictionary<string, string>> AuthToken { get; }

        public UsageViewModel(IStore<AppState> store) : base(store,
            new[] { CustomMessageLocation.UsageSummary })
        {
            // This is plain concatenation: a CompanyUrl of "host" gives
            // "host/api/v2/usage/summary", and a trailing slash in CompanyUrl would produce a
            // double slash.
            UsageSummaryUrl = Store.Project(i => i.CompanyInfoState.CompanyUrl)
                .Select(url => url + "/api/v2/usage/summary")
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            AuthToken = Store.Project(i => i.UserInfoState.Token)
                .Select(token => new Dictionary<string, string>() { { "Authorization", $"Bearer {token}" } })
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }
    }
}
