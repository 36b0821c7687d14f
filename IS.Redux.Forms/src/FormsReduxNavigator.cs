/*
 * Translates navigation requests expressed as view-model types into Xamarin.Forms page operations:
 * pushes and pops on NavigationPage stacks, swapping a FlyoutPage's Detail, adding or selecting
 * TabbedPage tabs, and working the application modal stack and the Rg popup stack. Each public
 * operation first resolves its root type through GetCachedPage into one of four cases, then works
 * on the main thread through Run or RunAsync. Page types and view-model types are matched to each
 * other by registered delegates or by name mappings, and the results are cached. GetView then
 * builds a page and its view model through Factory. The page caches are static, so all instances
 * share them. SetAppRoot clears and refills them, and a root can only be found after it has been
 * registered there. RecursivelyDisposePage disposes view models and drops cache entries, and it is
 * called both directly and from pop and remove events.
 */
using System;
using System.Linq;
using IS.Redux.Navigation.Navigation;
using Unit = System.Reactive.Unit;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Xamarin.Forms;
using static RaltaTix.Functional.Prelude;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using IS.Redux.Navigation.Navigation.Msgs;
using System.Collections.Concurrent;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using System.Reflection;
using IS.Redux.Navigation;
using System.Collections.Immutable;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace IS.Redux.Forms.Navigation
{
    public class FormsReduxNavigator : IFormsReduxNavigator
    {
        /// <summary>
        /// The view-model name, with "ViewModel" removed, is put in place of {0}. For example,
        /// OrdersViewModel gives Orders, which is looked for as OrdersPage.
        /// </summary>
        public const string DefaultMapping = "{0}Page";

        /// <summary>
        /// Filled lazily by GetViewType and not cleared by any code here. A null result is stored
        /// too, so a view model with no matching page stays unmatched for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Type> _VMToPageType = new ConcurrentDictionary<Type, Type>();

        /// <summary>
        /// Inverse lookup, filled by GetViewModelType. A null result is cached here in the same
        /// way.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Type> _PageToVMType = new ConcurrentDictionary<Type, Type>();

        public IPopupNavigation PopupNavigation { get; }

        /// <summary>
        /// Navigation pages keyed by the view-model type of their root page, or by the
        /// NavigationPage's own binding context. GetCachedPage checks this cache before the flyout
        /// and tabbed caches.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, NavigationPage> _ViewModelToNavigationPage = new ConcurrentDictionary<Type, NavigationPage>();

        /// <summary>
        /// Flyout pages keyed by the root type given to SetAppRoot, or by the view model of a
        /// flyout added as a tab in PushAsync.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, FlyoutPage> _ViewModelToFlyoutPage = new ConcurrentDictionary<Type, FlyoutPage>();

        /// <summary>
        /// Tabbed pages keyed by the type of their binding context, registered by
        /// SetupTabbedPageChildren.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TabbedPage> _ViewModelToTabbedPage = new ConcurrentDictionary<Type, TabbedPage>();

        public ObjectFactory Factory { get; }

        public Assembly FormsAssembly { get; }

        public Assembly ViewModelAssembly { get; }

        public GetPageType GetRegisteredPageType { get; }

        public GetViewModelType GetRegisteredViewModelType { get; }

        public Lst<string> ViewModelToPageMappings { get; }

        public FormsReduxNavigator(ObjectFactory factory,
                                   Assembly formsAssembly,
                                   Assembly viewModelAssembly,
                                   GetPageType getRegisteredPageType,
                                   GetViewModelType getRegisteredViewModelType,
                                   Lst<string> viewModelToPageMappings)
        {
            // Instance is a shared singleton, so every navigator created adds its own handlers to
            // the same service.
            PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            PopupNavigation.Popped += OnPopupNavFinishedPop;
            PopupNavigation.Pushed += OnPopupNavFinished;

            Factory = factory;
            FormsAssembly = formsAssembly;
            ViewModelAssembly = viewModelAssembly;
            // A missing delegate is replaced by one that returns null, so lookups fall through to
            // the name mappings.
            GetRegisteredPageType = getRegisteredPageType ?? (type => null);
            GetRegisteredViewModelType = getRegisteredViewModelType ?? (type => null);
            // An empty mapping list falls back to DefaultMapping, so GetViewType and
            // GetViewModelType have at least one pattern to try.
            ViewModelToPageMappings = viewModelToPageMappings.Any() ? viewModelToPageMappings
                                                                    : List(DefaultMapping);
        }

        /// <summary>
        /// Replaces Application.Current.MainPage with the page mapped from root. Before that, it
        /// disposes every page it can reach: modal pages, the old main page and every cached
        /// navigation, flyout and tabbed page. The work is queued on the main thread and the method
        /// returns before it runs, so the ArgumentExceptions below are raised there, not to the
        /// caller.
        /// </summary>
        public void SetAppRoot(Type root)
        {
            Run(() =>
            {
                foreach (var page in Application.Current.MainPage.Navigation.ModalStack)
                {
                    RecursivelyDisposePage(page);
                }

                RecursivelyDisposePage(Application.Current.MainPage);

                // Cached pages are disposed separately because they may not be part of the main
                // page tree, such as a navigation page not currently shown as a detail.
                foreach (var kvp in _ViewModelToNavigationPage)
                {
                    RecursivelyDisposePage(kvp.Value);
                }

                foreach (var kvp in _ViewModelToFlyoutPage)
                {
                    RecursivelyDisposePage(kvp.Value);
                }

                foreach (var kvp in _ViewModelToTabbedPage)
                {
                    RecursivelyDisposePage(kvp.Value);
                }

                // RecursivelyDisposePage already removes most entries with TryRemove. Clearing
                // afterwards drops any that were stored under a different key, so no stale page
                // can be found as a root later.
                _ViewModelToNavigationPage.Clear();
                _ViewModelToFlyoutPage.Clear();
                _ViewModelToTabbedPage.Clear();

                var pageType = GetViewType(root);
                if (typeof(ContentPage).IsAssignableFrom(pageType) ||
                    typeof(NavigationPage).IsAssignableFrom(pageType))
                {
                    // A ContentPage gets wrapped in a new NavigationPage, while a NavigationPage
                    // subclass is used as is. Either way it is cached under root, so later pushes
                    // naming root go onto this stack.
                    Application.Current.MainPage = GetOrAddNavigationPage(root);
                    return;
                }
                if (typeof(FlyoutPage).IsAssignableFrom(pageType))
                {
                    // A new flyout is built through GetView. Its Detail is whatever the flyout
                    // page itself created, so that detail still needs a view model and a cache
                    // entry.
                    var flyoutPage = (FlyoutPage)GetView(root);
                    var detailPage = flyoutPage.Detail;
                    
                    if (detailPage is TabbedPage tabbedPage)
                    {
                        SetupTabbedPageChildren(tabbedPage);
                    }
                    else if (detailPage is NavigationPage navigationPage)
                    {
                        // The view model is looked up first from the NavigationPage's own type,
                        // then from its root page's type. The binding context goes onto whichever
                        // page matched, and the page is cached under that type so that pushes
                        // naming that type land in the detail stack.
                        var detailViewModelType = GetViewModelType(navigationPage.GetType());
                        if (detailViewModelType == null)
                        {
                            detailViewModelType = GetViewModelType(navigationPage.RootPage.GetType());
                            if (detailViewModelType == null)
                            {
                                throw new ArgumentException("Could not create ViewModels for Flyout Detail");
                            }

                            navigationPage.RootPage.BindingContext = Factory(detailViewModelType);
                        }
                        else
                        {
                            navigationPage.BindingContext = Factory(detailViewModelType);
                        }

                        // These events make pops and removals in the detail stack dispose the
                        // pages that leave it.
                        RegisterEvents(navigationPage);
                        _ViewModelToNavigationPage[detailViewModelType] = navigationPage;
                    }

                    // Cached under root so SetCurrent and Reset can find the flyout by the same
                    // type.
                    _ViewModelToFlyoutPage[root] = flyoutPage;
                    Application.Current.MainPage = flyoutPage;
                    return;
                }

                if (typeof(TabbedPage).IsAssignableFrom(pageType))
                {
                    // GetView calls SetupTabbedPageChildren for a tabbed page, which also caches
                    // it under its view-model type.
                    Application.Current.MainPage = GetView(root);
                    return;
                }

                throw new ArgumentException("No recognized way of handling this class of page: Class " + pageType.FullName);
            });
        }

        /// <summary>
        /// Changes what a cached root shows without pushing. A flyout gets the (cached or new)
        /// navigation page for viewModel as its Detail, and a tabbed page selects a matching tab. A
        /// navigation root throws, and an unknown root is ignored. Match returns the chosen Action,
        /// which is invoked at once.
        /// </summary>
        public void SetCurrent(Type root, Type viewModel)
        {
            Run(() =>
            {
                var result = GetCachedPage(root);
                result.Match<Action>(navigationPage => () =>
                {
                    throw new ArgumentException("Invalid Root. " + root.Name + " maps to a navigation page. Just use a push or push modal navigation message instead.");
                },
                flyoutPage => () =>
                {
                    var page = GetOrAddNavigationPage(viewModel);
                    // A cached navigation page may still have a previous owner as Parent, so the
                    // parent is cleared before the page is attached as this flyout's Detail.
                    page.Parent = null;
                    flyoutPage.Detail = page;
                },
                tabbedPage => () =>
                {
                    var children = tabbedPage.Children;
                    var found = children.FirstOrDefault(child =>
                    {
                        if (child is NavigationPage navigationPage)
                        {
                            // Navigation tabs are matched on their CurrentPage, so a tab that has
                            // been pushed further matches on its top page. PushAsync matches on
                            // RootPage instead.
                            return navigationPage.CurrentPage.BindingContext.GetType() == viewModel;
                        }
                        return child.BindingContext.GetType() == viewModel;
                    });
                    // With no matching tab, the selection stays as it was.
                    if (found != null)
                    {
                        tabbedPage.CurrentPage = found;
                    }
                },
                none => () =>
                {
                })();
            });
        }

        /// <summary>
        /// Builds a new page and view model through GetView before looking at root, then acts on
        /// the resolved case. With safePush, duplicates are skipped: a navigation stack whose top
        /// already has viewModel, or a tabbed page that already has a tab rooted at it.
        /// </summary>
        public Task PushAsync(Type root, Type viewModel, bool safePush = true)
        {
            return RunAsync(async () =>
            {
                var page = GetView(viewModel);

                var result = GetCachedPage(root);
                await result.Match(navigationPage =>
                {
                    return RunAsync(async () =>
                    {
                        if (page is TabbedPage tabbedPage)
                        {
                            SetupTabbedPageChildren(tabbedPage);
                        }

                        // Only content and tabbed pages may be pushed onto a navigation stack. A
                        // navigation or flyout page here throws.
                        if(!(page is ContentPage) && !(page is TabbedPage))
                        {
                            throw new ArgumentException($"Page of type {page.GetType()} is not allowed to be pushed into a navigation stack.");
                        }
                        // GetCurrentState builds its stack by pushing the pages from bottom to
                        // top, so Peek gives the view-model type of the top page. For example,
                        // with a stack of Home then Orders, a push of OrdersViewModel is skipped.
                        if(!safePush || GetCurrentState(root).Normal.Peek() != viewModel)
                        {
                            await navigationPage.PushAsync(page);
                        }
                    });
                },
                flyoutPage =>
                {
                    return RunAsync(() =>
                    {
                        throw new ArgumentException("Invalid Root. " + root.Name + " maps to a flyout page.");
                    });
                },
                tabbedPage =>
                {
                    return RunAsync(() =>
                    {
                        if (safePush)
                        {
                            var children = tabbedPage.Children;
                            var found = children.FirstOrDefault(child =>
                            {
                                if (child is NavigationPage navigationPage)
                                {
                                    return navigationPage.RootPage.BindingContext.GetType() == viewModel;
                                }
                                return child.BindingContext.GetType() == viewModel;
                            });
                            if (found != null)
                            {
                                return Task.CompletedTask;
                            }
                        }
                        if (page is ContentPage contentPage)
                        {
                            tabbedPage.Children.Add(contentPage);
                        }
                        // The new NavigationPage instance is not added. The cached navigation page
                        // for its current page's view model is added instead, titled from its root
                        // page.
                        if (page is NavigationPage nav)
                        {
                            var navType = GetViewModelType(nav.CurrentPage.GetType());
                            var navPage = GetOrAddNavigationPage(navType);
                            navPage.Title = navPage.RootPage.Title;
                            navPage.IconImageSource = navPage.CurrentPage.IconImageSource;
                            tabbedPage.Children.Add(navPage);
                        }
                        if (page is FlyoutPage flyoutPage)
                        {
                            // Only a flyout whose Detail is a NavigationPage is added. Its detail
                            // is swapped for the cached navigation page, and the flyout is cached
                            // under viewModel so it can be named as a root later.
                            if (flyoutPage.Detail is NavigationPage nav2)
                            {
                                var navType2 = GetViewModelType(nav2.CurrentPage.GetType());
                                var navPage2 = GetOrAddNavigationPage(navType2);
                                navPage2.Parent = null;
                                flyoutPage.Detail = navPage2;
                                _ViewModelToFlyoutPage[viewModel] = flyoutPage;
                                tabbedPage.Children.Add(flyoutPage);
                            }
                        }
                        return Task.CompletedTask;
                    });
                },
                none =>
                {
                    return RunAsync(async () =>
                    {
                        // With no cached page, root is treated as a message type. PushModalMsg
                        // pushes onto the main page's modal stack, and PushPopupMsg pushes only
                        // when the built page is a PopupPage. Any other root does nothing.
                        if (root == typeof(PushModalMsg))
                        {
                            // With safePush, the push is skipped when the top entry of the modal
                            // stack already has this view model.
                            if (safePush && Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()?.BindingContext.GetType() == viewModel)
                            {
                                return;
                            }
                            await Application.Current.MainPage.Navigation.PushModalAsync(page);
                        }

                        if (root == typeof(PushPopupMsg) && page is PopupPage popupPage)
                        {
                            // Same duplicate check as the modal case, applied to the top of the
                            // popup stack.
                            if (safePush && PopupNavigation.PopupStack.LastOrDefault()?.BindingContext.GetType() == viewModel)
                            {
                                return;
                            }
                            await PopupNavigation.PushAsync(popupPage);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Removes the top entry of the stack that root names. A navigation pop needs no disposal
        /// here, because the Popped handler from RegisterEvents disposes the popped page.
        /// </summary>
        public Task PopAsync(Type root)
        {
            return RunAsync(async () =>
            {
                var result = GetCachedPage(root);
                await result.Match(navigationPage =>
                {
                    return RunAsync(async () =>
                    {
                        await navigationPage.PopAsync();
                    });
                },
                flyoutPage =>
                {
                    return RunAsync(() =>
                    {
                        throw new ArgumentException("Invalid Root. " + root.Name + " maps to a flyout page.");
                    });
                },
                tabbedPage =>
                {
                    return RunAsync(() =>
                    {
                        // A tab is treated as a stack entry: the last tab is disposed first, then
                        // removed.
                        var popped = tabbedPage.Children.LastOrDefault();
                        RecursivelyDisposePage(popped);
                        tabbedPage.Children.Remove(popped);
                        return Task.CompletedTask;
                    });
                },
                none =>
                {
                    return RunAsync(async () =>
                    {
                        if (root == typeof(PopModalMsg))
                        {
                            // The top modal page is disposed before popping, because no handler in
                            // this class reacts to modal pops.
                            var current = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault();
                            RecursivelyDisposePage(current);

                            await Application.Current.MainPage.Navigation.PopModalAsync();
                        }

                        if (root == typeof(PopPopupMsg))
                        {
                            // Pops only when the popup stack is not empty. OnPopupNavFinishedPop
                            // then disposes the popped page's view model.
                            if(PopupNavigation.PopupStack.Any())
                            {
                                await PopupNavigation.PopAsync();
                            }
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Removes one page for viewModel from under root without popping the pages above it.
        /// Queued on the main thread, it does nothing when no match is found.
        /// </summary>
        public void RemovePage(Type root, Type viewModel)
        {
            Run(() =>
            {
                var result = GetCachedPage(root);
                result.Match<Action>(navigationPage => () =>
                {
                    var pageType = GetViewType(viewModel);
                    // Matches by the page type mapped from viewModel, and FirstOrDefault takes the
                    // match nearest the bottom of the stack.
                    var toRem = navigationPage.Navigation.NavigationStack.FirstOrDefault(i =>
                    {
                        return i.GetType() == pageType;
                    });
                    if (toRem == null) return;

                    navigationPage.Navigation.RemovePage(toRem);
                    RecursivelyDisposePage(toRem);
                },
                flyoutPage => () =>
                {
                    throw new ArgumentException("Invalid Root. " + root.Name + " maps to a flyout page.");
                },
                tabbedPage => () =>
                {
                    // A page is built here only so its kind can be checked against FlyoutPage and
                    // ContentPage.
                    var page = GetView(viewModel);

                    // A view model with a cached navigation page is looked for among navigation
                    // tabs by their current page. Other view models are matched against the tab's
                    // own binding context.
                    if (_ViewModelToNavigationPage.ContainsKey(viewModel))
                    {
                        var pageToRem = tabbedPage.Children.FirstOrDefault(child =>
                        {
                            if (child is NavigationPage nav)
                            {
                                return nav.CurrentPage.BindingContext.GetType() == viewModel;
                            }
                            return false;
                        });
                        if (pageToRem == null)
                        {
                            return;
                        }
                        tabbedPage.Children.Remove(pageToRem);
                        RecursivelyDisposePage(pageToRem);
                        return;
                    }
                    else if(page is FlyoutPage || page is ContentPage)
                    {
                        var pageToRem = tabbedPage.Children.FirstOrDefault(i =>
                        {
                            return i.BindingContext.GetType() == viewModel;
                        });
                        if (pageToRem == null) return;
                        tabbedPage.Children.Remove(pageToRem);
                        RecursivelyDisposePage(pageToRem);
                    }
                },
                none => () =>
                {
                    if(root == typeof(RemovePopupMsg))
                    {
                        var pageType = GetViewType(viewModel);

                        // Matches the first popup on the stack whose type equals the mapped page
                        // type.
                        var page = PopupNavigation.PopupStack.FirstOrDefault(i => i.GetType() == pageType);
                        if (page == null) return;
                        PopupNavigation.RemovePageAsync(page);
                    }
                })();
            });
        }

        /// <summary>
        /// Inserts a new page for viewModel below an existing page in a navigation stack. Flyout
        /// and tabbed roots throw, and unknown roots are ignored.
        /// </summary>
        public void InsertBefore(Type root, Type before, Type viewModel)
        {
            Run(() =>
            {
                var result = GetCachedPage(root);
                result.Match<Action>(navigationPage => () =>
                {
                    var page = GetView(viewModel);
                    if (page is TabbedPage tabbedPage)
                    {
                        SetupTabbedPageChildren(tabbedPage);
                    }
                    var beforePageType = GetViewType(before);
                    // NavigationStack runs from bottom to top, so reversing it makes
                    // FirstOrDefault find the occurrence nearest the top. For example, with the
                    // stack A, B, A and before mapping to A, the new page goes just below the top
                    // A. If no page matches, nothing is inserted.
                    var first = navigationPage.Navigation.NavigationStack.Reverse().ToList().FirstOrDefault(i => i.GetType() == beforePageType);
                    if (first == null) return;
                    navigationPage.Navigation.InsertPageBefore(page, first);
                },
                flyoutPage => () =>
                {
                    throw new ArgumentException("Invalid Root. " + root.Name + " maps to a flyout page.");
                },
                tabbedPage => () =>
                {
                    throw new ArgumentException("Invalid Root. " + root.Name + " maps to a tabbed page.");
                },
                none => () =>
                {

                })();
            });
        }

        /// <summary>
        /// Brings the stack that root names back to its starting state: a navigation root to its
        /// root page, a flyout's navigation detail to its root page, and a tabbed page to no tabs.
        /// For message roots, it pops all modals or all popups.
        /// </summary>
        public Task Reset(Type root)
        {
            return RunAsync(async () =>
            {
                var result = GetCachedPage(root);
                await result.Match(navigationPage =>
                {
                    return RunAsync(async () =>
                    {
                        // Every page above the root is disposed by hand because the PoppedToRoot
                        // event is wired to OnNavFinished, which does nothing. GetRange(1, Count -
                        // 1) skips the root page; with only the root on the stack it gives an
                        // empty range.
                        foreach (var page in navigationPage.Navigation.NavigationStack.ToList().GetRange(1, navigationPage.Navigation.NavigationStack.Count - 1))
                        {
                            RecursivelyDisposePage(page);
                        }
                        await navigationPage.PopToRootAsync();
                    });
                },
                flyoutPage =>
                {
                    return RunAsync(async () =>
                    {
                        if (flyoutPage.Detail is NavigationPage navigationPage)
                        {
                            var detailViewModelType = navigationPage.RootPage.BindingContext.GetType();
                            foreach (var page in navigationPage.Navigation.NavigationStack.ToList().GetRange(1, navigationPage.Navigation.NavigationStack.Count - 1))
                            {
                                RecursivelyDisposePage(page);
                            }
                            await navigationPage.PopToRootAsync();

                            // The detail is then set to the navigation page cached under its root
                            // view-model type. That is a new one if no page is cached under that
                            // type.
                            var newPage = GetOrAddNavigationPage(detailViewModelType);
                            flyoutPage.Detail = newPage;
                        }
                    });
                },
                tabbedPage =>
                {
                    return RunAsync(() =>
                    {
                        // Tabs are disposed first and then cleared, so no tab is left without
                        // disposal.
                        foreach (var page in tabbedPage.Children)
                        {
                            RecursivelyDisposePage(page);
                        }
                        tabbedPage.Children.Clear();
                        return Task.CompletedTask;
                    });
                },
                none =>
                {
                    return RunAsync(async () =>
                    {
                        if(root == typeof(PopAllModalsMsg))
                        {
                            // The top modal is popped first, and each remaining modal is then
                            // disposed and popped in turn.
                            if (Application.Current.MainPage.Navigation.ModalStack.Any())
                            {
                                await Application.Current.MainPage.Navigation.PopModalAsync();

                                foreach (var page in Application.Current.MainPage.Navigation.ModalStack)
                                {
                                    RecursivelyDisposePage(page);
                                    await Application.Current.MainPage.Navigation.PopModalAsync();
                                }
                            }
                        }
                        if (root == typeof(PopAllPopupMsg))
                        {
                            if (PopupNavigation.PopupStack.Any())
                            {
                                await PopupNavigation.PopAllAsync();
                            }
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Wires a tabbed page into this navigator. It gives the page a view model of its mapped
        /// type unless it already has one of that type, and rebuilds each child through the
        /// mappings. It then caches the page under its binding-context type. Children are collected
        /// into a list first and swapped in afterwards, so Children is not changed while it is
        /// being enumerated.
        /// </summary>
        private void SetupTabbedPageChildren(TabbedPage tabbedPage)
        {
            var viewModelType = GetViewModelType(tabbedPage.GetType());
            if (tabbedPage.BindingContext?.GetType() != viewModelType)
            {
                tabbedPage.BindingContext = Factory(viewModelType);
            }
            var list = new List<Page>();
            foreach (var child in tabbedPage.Children)
            {
                // A content child is replaced by a new page from GetView that keeps the original's
                // Title and icon, so it gets its own view model.
                if (child is ContentPage content)
                {
                    var type = GetViewModelType(content.GetType());
                    var page = GetView(type);
                    page.Title = content.Title;
                    page.IconImageSource = content.IconImageSource;
                    list.Add(page);
                }
                // A navigation child is replaced by the cached navigation page for its current
                // page's view model. Children that are neither content nor navigation pages are
                // not kept.
                if (child is NavigationPage nav)
                {
                    var navType = GetViewModelType(nav.CurrentPage.GetType());
                    var navPage = GetOrAddNavigationPage(navType);
                    navPage.Title = navPage.RootPage.Title;
                    navPage.IconImageSource = navPage.CurrentPage.IconImageSource;
                    list.Add(navPage);
                }
            }

            tabbedPage.Children.Clear();
            foreach (var child in list)
            {
                tabbedPage.Children.Add(child);
            }
            _ViewModelToTabbedPage[tabbedPage.BindingContext.GetType()] = tabbedPage;
        }

        /// <summary>
        /// Builds a new page and view model on every call, with no caching, and binds the two. The
        /// Factory result is cast to Page, so a type that is not a page throws. Tabbed pages,
        /// directly or as a navigation page's current page, also get their children set up.
        /// </summary>
        private Page GetView(Type viewModelType)
        {
            var viewType = GetViewType(viewModelType);
            var page = (Page)Factory(viewType);

            var vmInstance = Factory(viewModelType);
            page.BindingContext = vmInstance;

            if (page is NavigationPage navPage)
            {
                if (navPage.CurrentPage is TabbedPage tab1)
                {
                    SetupTabbedPageChildren(tab1);
                }
            }
            
            if (page is TabbedPage tab2)
            {
                SetupTabbedPageChildren(tab2);
            }
            return page;
        }

        /// <summary>
        /// Disposes a page tree according to its kind and drops the matching cache entries. A null
        /// page matches no type pattern and falls through to default, so it does nothing.
        /// </summary>
        public void RecursivelyDisposePage(Page page)
        {
            switch (page)
            {
                case ContentPage content:
                {
                    (content.BindingContext as IDisposable)?.Dispose();
                } break;
                case NavigationPage nav:
                {
                    // Handlers are removed first, so later navigation events from this page no
                    // longer call back into disposal.
                    UnregisterEvents(nav);
                    if (nav.BindingContext != null || nav.RootPage?.BindingContext != null)
                    {
                        // The navigation page's own view model is disposed only when it was the
                        // key this page was cached under. Otherwise the entry is removed under the
                        // root page's view-model type.
                        var res = nav.BindingContext != null && _ViewModelToNavigationPage.TryRemove(nav.BindingContext.GetType(), out var nav1);
                        if (res)
                        {
                            (nav.BindingContext as IDisposable)?.Dispose();
                        }
                        else
                        {
                            if (nav.RootPage?.BindingContext != null)
                            {
                                _ViewModelToNavigationPage.TryRemove(nav.RootPage.BindingContext.GetType(), out var nav2);
                            }
                        }
                    }

                    (nav.CurrentPage.BindingContext as IDisposable)?.Dispose();

                    // Recurses into every page on the navigation and modal stacks, so each content
                    // page's view model gets disposed.
                    foreach (var child in nav.Navigation.NavigationStack)
                    {
                        RecursivelyDisposePage(child);
                    }
                    foreach (var child in nav.Navigation.ModalStack)
                    {
                        RecursivelyDisposePage(child);
                    }
                } break;
                case FlyoutPage flyout:
                {
                    (flyout.BindingContext as IDisposable)?.Dispose();
                    // The flyout's own view model is disposed first, then its Flyout and Detail
                    // trees, and then its cache entry is removed.
                    RecursivelyDisposePage(flyout.Flyout);
                    RecursivelyDisposePage(flyout.Detail);
                    _ViewModelToFlyoutPage.TryRemove(flyout.BindingContext.GetType(), out var flyoutPage);
                } break;
                case TabbedPage tabbed:
                {
                    (tabbed.BindingContext as IDisposable)?.Dispose();
                    foreach (var child in tabbed.Children)
                    {
                        RecursivelyDisposePage(child);
                    }
                    _ViewModelToTabbedPage.TryRemove(tabbed.BindingContext.GetType(), out var tabbedPage);
                } break;
                default: break;
            }
        }

        /// <summary>
        /// Snapshots the navigation page for rootType as two immutable stacks of view-model types,
        /// one for the normal stack and one for the modal stack. Pages without a binding context
        /// are skipped. Because GetOrAddNavigationPage is used, an uncached root gets a new
        /// navigation page created and cached.
        /// </summary>
        private FormsNavigationState GetCurrentState(Type rootType)
        {
            var navPage = GetOrAddNavigationPage(rootType);
            return new FormsNavigationState(
                    navPage.Navigation.NavigationStack.Select(i => i?.BindingContext?.GetType()).Where(i => i != null)
                               .Aggregate(ImmutableStack<Type>.Empty, (curr, next) => curr.Push(next)),

                    navPage.Navigation.ModalStack.Select(i => i?.BindingContext?.GetType()).Where(i => i != null)
                               .Aggregate(ImmutableStack<Type>.Empty, (curr, next) => curr.Push(next)));
        }

        /// <summary>
        /// Checks the navigation, flyout and tabbed caches in that order, so a type cached as both
        /// a navigation page and a flyout resolves as a navigation page. None tells the callers to
        /// treat root as a message type.
        /// </summary>
        private static Choice<NavigationPage, FlyoutPage, TabbedPage, Option<Unit>> GetCachedPage(Type navRoot)
        {
            if (_ViewModelToNavigationPage.TryGetValue(navRoot, out var navPage))
            {
                return navPage;
            }
            if (_ViewModelToFlyoutPage.TryGetValue(navRoot, out var flyoutPage))
            {
                return flyoutPage;
            }
            if (_ViewModelToTabbedPage.TryGetValue(navRoot, out var tabbedPage))
            {
                return tabbedPage;
            }
            return Option<Unit>.None;
        }

        /// <summary>
        /// Returns the navigation page cached under navRoot. If there is none, it builds the page
        /// through GetView, wraps it in a NavigationPage unless it is one already, and registers
        /// events on the page that gets cached.
        /// </summary>
        private NavigationPage GetOrAddNavigationPage(Type navRoot)
        {
            return _ViewModelToNavigationPage.GetOrAdd(navRoot, rootType =>
            {
                var page = GetView(rootType);
                var nav = page as NavigationPage ??
                                    new NavigationPage(page);
                RegisterEvents(nav);
                return nav;
            });
        }

        private Type GetViewType(Type viewModelType)
        {
            return _VMToPageType.GetOrAdd(viewModelType, type =>
            {
                // The registered delegate is asked first. Because the result is cached, it is
                // asked at most once per view-model type here.
                var manuallyRegisteredType = GetRegisteredPageType(viewModelType);
                if (manuallyRegisteredType != null)
                {
                    return manuallyRegisteredType;
                }

                // Replace removes every occurrence of "ViewModel", not just a suffix. The result
                // is then tried against each mapping, and the first type in FormsAssembly whose
                // simple name matches is returned, or null.
                var pageName = viewModelType.Name.Replace("ViewModel", String.Empty);
                var vmType = FormsAssembly.DefinedTypes.Select(i=>i.AsType()).FirstOrDefault(i => 
                {
                    foreach (var map in ViewModelToPageMappings)
                    {
                        if(i.Name == String.Format(map, pageName))
                        {
                            return true;
                        }
                    }
                    return false;
                });

                return vmType;
            });
        }

        private Type GetViewModelType(Type viewType)
        {
            return _PageToVMType.GetOrAdd(viewType, type =>
            {
                // A registered view-model type is used first. Otherwise the first mapping for
                // which Unformat yields any value decides the name to look for, which is that
                // first value plus "ViewModel".
                var manuallyRegisteredType = GetRegisteredViewModelType(viewType);
                if (manuallyRegisteredType != null)
                {
                    return manuallyRegisteredType;
                }

                string pageName = null;
                foreach (var map in ViewModelToPageMappings)
                {
                    var unformatted = viewType.Name.Unformat(map);
                    if(unformatted.Count > 0)
                    {
                        pageName = unformatted.First() + "ViewModel";
                        break;
                    }
                }
                if (pageName == null)
                {
                    return null;
                }

                // Types are matched by simple name only, so with the same name in two namespaces,
                // the first one defined in ViewModelAssembly is used.
                var vmType = ViewModelAssembly.DefinedTypes.Select(i => i.AsType()).FirstOrDefault(i => i.Name == pageName);

                return vmType;
            });
        }

        /// <summary>
        /// Hands act to Device.BeginInvokeOnMainThread and returns without waiting. Callers cannot
        /// observe when it finishes or whether it threw.
        /// </summary>
        private static void Run(Action act)
        {
            Device.BeginInvokeOnMainThread(act);
        }

        private static async Task RunAsync(Func<Task> func)
        {
            await RunOnMainThreadAsync(func);
        }

        /// <summary>
        /// The TaskCompletionSource turns the posted async lambda into a Task that can be awaited.
        /// Exceptions go to SetException, so they come out at the caller's await instead of being
        /// lost in the async void delegate. Nested RunAsync calls post again, so each Match branch
        /// runs as a later main-thread callback.
        /// </summary>
        private static Task RunOnMainThreadAsync(Func<Task> func)
        {
            var tcs = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await func();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Only RemovePageRequested and Popped lead to disposal. The other four events are tied to
        /// handlers that do nothing.
        /// </summary>
        private void RegisterEvents(NavigationPage navigationPage)
        {
            navigationPage.InsertPageBeforeRequested += OnNavRequest;
            navigationPage.PopToRootRequested += OnNavRequest;
            navigationPage.Popped += OnNavFinishedPop;
            navigationPage.PoppedToRoot += OnNavFinished;
            navigationPage.Pushed += OnNavFinished;
            navigationPage.RemovePageRequested += OnNavRequestPop;
        }

        /// <summary>
        /// Uses the same method groups as RegisterEvents, so the removed delegates compare equal to
        /// the ones added.
        /// </summary>
        private void UnregisterEvents(NavigationPage navigationPage)
        {
            navigationPage.InsertPageBeforeRequested -= OnNavRequest;
            navigationPage.PopToRootRequested -= OnNavRequest;
            navigationPage.Popped -= OnNavFinishedPop;
            navigationPage.PoppedToRoot -= OnNavFinished;
            navigationPage.Pushed -= OnNavFinished;
            navigationPage.RemovePageRequested -= OnNavRequestPop;
        }

        private void OnNavRequestPop(object sender, NavigationRequestedEventArgs e)
        {
            // The page is disposed when removal is requested, while it is still in the stack.
            RecursivelyDisposePage(e.Page);
        }
        private void OnNavFinishedPop(object sender, NavigationEventArgs e)
        {
            // Disposes the popped page's whole tree, which is why PopAsync on a navigation root
            // does no disposal of its own.
            RecursivelyDisposePage(e.Page);
        }
        private void OnNavFinished(object sender, NavigationEventArgs e)
        {
        }
        private void OnNavRequest(object sender, NavigationRequestedEventArgs e)
        {
        }

        private void OnPopupNavFinished(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Only the popped popup's own view model is disposed; its child pages are not walked.
        /// </summary>
        private void OnPopupNavFinishedPop(object sender, PopupNavigationEventArgs e)
        {
            (e.Page.BindingContext as IDisposable)?.Dispose();
        }
    }
}
