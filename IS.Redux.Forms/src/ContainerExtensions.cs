using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IS.Redux.Forms.Navigation;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using SimpleInjector;
using SimpleInjector.Diagnostics;

namespace IS.Redux.Forms
{
    public static class ContainerExtensions
    {
        /// <summary>
        /// Registers the store with the reducers, pipelines, rx handlers and initial state found in
        /// the two assemblies; every view model with the page it maps to, as transients; and the
        /// navigator, whose driver is created with the store and follows its NavMsgs.
        /// A view model maps to the page that getPageType gives, else to the first page whose name
        /// fits one of the mappings ("{0}Page" by default), {0} being the view model's name less
        /// "ViewModel". A null factory makes pages and view models with this container.
        /// </summary>
        public static Container WithRedux<TAppState>(this Container container,
                                                     Assembly formsAssembly,
                                                     Assembly viewModelAssembly,
                                                     ObjectFactory factory,
                                                     GetPageType getPageType,
                                                     GetViewModelType getViewModelType,
                                                     string[] viewModelToPageMappings)
            where TAppState : IAppState
        {
            var assemblies = new[] { formsAssembly, viewModelAssembly }.Distinct().ToList();
            var mappings = viewModelToPageMappings?.Any() == true
                ? viewModelToPageMappings.Freeze()
                : Lst<string>.Empty.Add(FormsReduxNavigator.DefaultMapping);

            container.RegisterInstance<MsgServiceFactory>(type => ((IServiceProvider)container).GetService(type));
            container.Register(typeof(IMsgHandler<,>), assemblies);
            container.Collection.Register(typeof(IMsgPipeline<,>),
                container.GetTypesToRegister(typeof(IMsgPipeline<,>), assemblies,
                    new TypesToRegisterOptions { IncludeGenericTypeDefinitions = true }));
            container.Collection.Register<IRxHandler<TAppState>>(assemblies);
            container.Register(typeof(IInitialStateProducer<>), assemblies, Lifestyle.Singleton);
            container.RegisterSingleton<IStore<TAppState>, Store<TAppState>>();

            var pages = new HashSet<Type>();
            foreach (var viewModelType in viewModelAssembly.DefinedTypes.Where(type =>
                         type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition && type.Name.EndsWith("ViewModel")))
            {
                var registration = Lifestyle.Transient.CreateRegistration(viewModelType, container);
                // The navigator disposes a view model when its page leaves the stacks.
                registration.SuppressDiagnosticWarning(DiagnosticType.DisposableTransientComponent, "Disposed by FormsReduxNavigator");
                container.AddRegistration(viewModelType, registration);
                var pageName = viewModelType.Name.Replace("ViewModel", string.Empty);
                var pageType = getPageType?.Invoke(viewModelType)
                               ?? formsAssembly.DefinedTypes.FirstOrDefault(type =>
                                   mappings.Any(map => type.Name == string.Format(map, pageName)));
                if (pageType != null && pages.Add(pageType))
                {
                    container.Register(pageType);
                }
            }

            container.RegisterSingleton<IFormsReduxNavigator>(() => new FormsReduxNavigator(
                factory ?? container.GetInstance, formsAssembly, viewModelAssembly,
                getPageType, getViewModelType, mappings));

            // Nothing else acts on NavMsgs, so the driver is made with the store; it then follows the
            // state from Start() on, beginning with the initial state's messages.
            container.RegisterInitializer<IStore<TAppState>>(store =>
                new FormsReduxNavigationDriver<TAppState>(store, container.GetInstance<IFormsReduxNavigator>()));

            return container;
        }
    }
}
