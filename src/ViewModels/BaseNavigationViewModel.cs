/*
 * Implements the Xamarin.Forms INavigation interface for view models by forwarding each call to
 * the navigation of the application's current main page. That navigation is looked up again on
 * every access. The async Pop and Push members fall back to an already finished task when there is
 * no application or main page, so callers can await them without a null check; the Pop variants
 * then yield null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talnodex.Theta.Services;
using MvvmHelpers;
using Xamarin.Forms;

namespace Talnodex.Theta.ViewModels
{
    public abstract class BaseNavigationViewModel : BaseViewModel, INavigation
    {
        /// <summary>
        /// Set in the only constructor, so each view model instance owns a new MicroService.
        /// </summary>
        protected readonly IMicroService _microService;

        protected BaseNavigationViewModel()
        {
            _microService = new MicroService();
        }

        /// <summary>
        /// Evaluated on every use, so it follows replacements of MainPage; it is null when
        /// Application.Current or its MainPage is null.
        /// </summary>
        INavigation _navigation => Application.Current?.MainPage?.Navigation;

        #region INavigation
        public void InsertPageBefore(Page page, Page before)
        {
            _navigation.InsertPageBefore(page, before);
        }

        public async Task<Page> PopAsync()
        {
            // With no navigation the ?? supplies a completed task, so the awaited result is null
            // instead of an exception.
            return await (_navigation?.PopAsync() ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopAsync(bool animated)
        {
            return await (_navigation?.PopAsync(animated) ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopModalAsync()
        {
            return await (_navigation?.PopModalAsync() ?? Task.FromResult<Page>(null));
        }

        public async Task<Page> PopModalAsync(bool animated)
        {
            return await (_navigation?.PopModalAsync(animated) ?? Task.FromResult<Page>(null));
        }

        public async Task PopToRootAsync()
        {
            await (_navigation?.PopToRootAsync() ?? Task.FromResult(true));
        }

        public async Task PopToRootAsync(bool animated)
        {
            await (_navigation?.PopToRootAsync(animated) ?? Task.FromResult(true));
        }

        public async Task PushAsync(Page page)
        {
            await (_navigation?.PushAsync(page) ?? Task.FromResult(true));
        }

        public async Task PushAsync(Page page, bool animated)
        {
            await (_navigation?.PushAsync(page, animated) ?? Task.FromResult(true));
        }

        public async Task PushModalAsync(Page page)
        {
            await (_navigation?.PushModalAsync(page) ?? Task.FromResult(true));
        }

        public async Task PushModalAsync(Page page, bool animated)
        {
            await (_navigation?.PushModalAsync(page, animated) ?? Task.FromResult(true));
        }

        public void RemovePage(Page page)
        {
            _navigation?.RemovePage(page);
        }

        /// <summary>
        /// Both stacks come back as null, not empty, when no main page exists.
        /// </summary>
        public IReadOnlyList<Page> ModalStack => _navigation?.ModalStack;
        public IReadOnlyList<Page> NavigationStack => _navigation?.NavigationStack;

        #endregion

        bool _isInitialized;
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set { _isInitialized = value; }
        }
    }
}
