/*
 * Extension methods each add one group of registrations to a SimpleInjector container and return
 * the same container, so start-up code can chain them. They cover connectivity, Serilog logging
 * with a per-consumer adapter, MediatR with its handlers and pipeline behaviours, Redux state
 * access with HTTP helpers, and Forms-layer services such as the app configuration and the SQLite
 * connection. Some registrations resolve other services through the container only when invoked,
 * so those services must be registered before then.
 */
using eBill.Forms.Logging;
using Microsoft.AppCenter.Analytics;
using MediatR;
using MediatR.Pipeline;
using Newtonsoft.Json;
using Serilog;
using SimpleInjector;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using eBill.ViewModels.Notices;
using eBill.Forms.Notices;
using eBill.ViewModels.Logging;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using System.IO;
using eBill.ViewModels.Initialization;
using RaltaTix.Redux;
using IS.AppBases.VM;
using SQLite;
using eBill.ViewModels.Document;
using eBill.Forms.Utilities;
using eBill.ViewModels.Contacts;
using Xamarin.Forms;

namespace eBill.Forms.Helpers
{
    public static class ContainerHelper
    {
        public static Container WithReactiveConnectivity(
            this Container container)
        {
            // Need to register the connectivity so that pages can construct fresh view models

            container.AddRegistration
            (
                typeof(IReactiveConnectivity),
                Lifestyle.Singleton.CreateRegistration<ReactiveConnectivity>(container)
            );

            return container;
        }

        /// <summary>
        /// Set up the logging with Serilog
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static Container WithSerilog(
            this Container container)
        {
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .Enrich.With<ConnectivityEnricher>()
                .WriteTo.AppCenter()
                .WriteTo.Debug()
                .CreateLogger();

            // Each consumer of ILogger gets a SerilogAdapter closed over the consumer's
            // implementation type, so log entries can carry their source; the predicate accepts
            // every consumer.
            container.RegisterConditional
            (
                typeof(eBill.ViewModels.Logging.ILogger),
                context => typeof(SerilogAdapter<>).MakeGenericType(context.Consumer.ImplementationType),
                Lifestyle.Singleton,
                context => true
            );

            return container;
        }

        /// <summary>
        /// Register mediator and handlers
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static Container WithMediator(
            this Container container)
        {
            // Handlers are scanned from the MediatR assembly and from the assemblies that define
            // LoadInitialState and IStore<>.
            var assemblies =
                new[] { typeof(IMediator), typeof(LoadInitialState), typeof(IStore<>) }
                    .Select(i => i.GetTypeInfo())
                    .Select(i => i.Assembly)
                    .ToList();

            container.RegisterSingleton<IMediator, Mediator>();

            // This overload registers only closed, non-generic handler types and skips generic
            // type definitions.
            container.Register(typeof(IRequestHandler<,>), assemblies);

            // Need the following so open generic handlers are found:

            var types =
                container.GetTypesToRegister
                (
                    typeof(IRequestHandler<,>),
                    assemblies,
                    new TypesToRegisterOptions
                        { IncludeGenericTypeDefinitions = true, IncludeComposites = false }
                );

            // Only the open generic definitions are registered here, because the closed ones were
            // registered above.
            foreach (var type in types.Where(type => type.GetTypeInfo().IsGenericType))
            {
                container.Register(typeof(IRequestHandler<,>), type);
            }

            container.Collection.Register(typeof(INotificationHandler<>), assemblies);

            // Behaviours are registered in this order, so the pre- and post-processing behaviours
            // come before logging in the collection MediatR receives.
            container.Collection.Register
            (
                typeof(IPipelineBehavior<,>),
                new[]
                {
                    typeof(RequestPreProcessorBehavior<,>),
                    typeof(RequestPostProcessorBehavior<,>),
                    typeof(LoggingBehavior<,>)
                }
            );

            // The empty collections still have to be registered so that the processor behaviours
            // above can be resolved.
            container.Collection.Register(typeof(IRequestPreProcessor<>), new Type[0]);

            container.Collection.Register(typeof(IRequestPostProcessor<,>), new Type[0]);

            // MediatR resolves its handlers through this factory, which delegates to the
            // container.
            container.Register(() => new ServiceFactory(container.GetInstance), Lifestyle.Singleton);

            return container;
        }

        public static Container WithTryRx(
            this Container container)
        {
            container.RegisterSingleton<IOperationsHandler, OperationsHandler>();

            container.RegisterSingleton<ITryRx, TryRx>();

            // Each call of the retriever's delegate resolves the store and blocks until its State
            // stream yields a first value. It returns that snapshot, or the default if the stream
            // completes empty.
            container.RegisterSingleton
            (
                () => new StateRetriever<AppState>
                (
                    () => container
                            .GetInstance<IStore<AppState>>()
                            .State
                            .FirstOrDefaultAsync()
                            .Wait()
                )
            );

            container.RegisterSingleton<IHttpSettings, HttpSettings>();

            container.RegisterSingleton<ITokenParser, TokenParser>();

            return container;
        }

        /// <summary>
        /// Register the platform dependencies for the Forms layer
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static Container WithFormsDependencies(
            this Container container)
        {
            ApplicationConfig appConfig;

            // The configuration is read from an embedded resource. If the resource name does not
            // match, GetManifestResourceStream returns null and the StreamReader constructor
            // throws.
            using (StreamReader reader = new StreamReader(typeof(App).Assembly.GetManifestResourceStream("eBill.Forms.Resources.configuration.json")))
            {
                appConfig = JsonConvert.DeserializeObject<ApplicationConfig>(reader.ReadToEnd());
            }

            container.RegisterSingleton<IFileSystem, FileSystem>();

            container.RegisterSingleton<IDisplayMessages, AlertHandler>();

            container.RegisterSingleton<IContactAddressValidator, ContactAddressValidator>();

            container.RegisterInstance<IApplicationConfig>(appConfig);

            // The connection is built on first resolve, in the app's local data folder, and stores
            // DateTime values as ticks.
            container.RegisterSingleton
                      <SQLiteAsyncConnection>
                      (() =>
                          {
                              var sqliteConnection = new SQLiteAsyncConnection(Path.Combine(
                                                                                   Environment
                                                                                      .GetFolderPath(Environment.SpecialFolder
                                                                                                                .LocalApplicationData), "eBillStandardDB.db3"), storeDateTimeAsTicks: true);

                              // This blocks until the NoticeWrapper table exists, so every
                              // consumer receives a connection whose table is ready.
                              sqliteConnection.CreateTableAsync<NoticeWrapper>().Wait();
                              return sqliteConnection;
                          });

            // Unlike the services above, the notice manager uses the container's default lifestyle
            // rather than a singleton.
            container.Register
                      <INoticeManager, NoticeManager>();

            return container;
        }
    }
}
