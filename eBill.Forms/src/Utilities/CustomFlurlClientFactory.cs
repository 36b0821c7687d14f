/*
 * Hands out a new FlurlClient on every Get call, with no reuse per URL, and schedules that
 * client's disposal 105 seconds later through an Rx timer. Disposing the factory disposes every
 * timer subscription, which cancels any timers that have not fired yet.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Flurl.Http.Configuration;
using Flurl;
using Flurl.Http;



using System.Net.Http;
namespace eBill.Forms.Utilities
{
    public class CustomFlurlClientFactory : IFlurlClientFactory
    {
        private readonly CompositeDisposable _Disposables = new CompositeDisposable();


        public IFlurlClient Get(Url url)
        {
            var client = new FlurlClient(url);

            _Disposables.Add(
                Observable
                    .Timer(TimeSpan.FromSeconds(105))
                    .Subscribe(_ => client.Dispose())
                );

            return client;
        }


        public void Dispose()
        {
            _Disposables?.Dispose();
        }
    }
}
