/*
 * Asks the Microsoft Store to show its rate-and-review dialog and records in settings when the
 * user completes a review. Both public methods return early when no store context was obtained and
 * swallow any exception, so a missing store connection or a failed request never reaches the
 * caller. The request itself runs synchronously in RequestAppRating: it creates a helper window,
 * hands its handle to the store context, blocks on the WinRT call, then closes the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Wpf.Extensions;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Providers;
using Windows.Services.Store;
using WinRT;

namespace InkWorkspace.Wpf.Services
{
    /// <inheritdoc />
    public class MicrosoftStoreService : IMicrosoftStoreService
    {
        private readonly IWindowFactory _windowFactory;
        /// <summary>
        /// Can be null; both public methods check it before any store call.
        /// </summary>
        private readonly StoreContext _storeContext;

        public MicrosoftStoreService(IWindowFactory windowFactory, IStoreContextProvider storeContextProvider)
        {
            _windowFactory = windowFactory;
            _storeContext = storeContextProvider.GetStoreContext();
        }

        /// <inheritdoc />
        [STAThread]
        public void RateApp()
        {
            // Skip if store connection is not available.
            if (_storeContext == null)
            {
                return;
            }

            try
            {
                RequestAppRating();
            }
            catch
            {
                // ignored
            }
        }
        /// <inheritdoc />
        [STAThread]
        public Task RateAppAsync()
        {
            // Skip if store connection is not available.
            if (_storeContext == null)
            {
                return Task.CompletedTask;
            }

            try
            {
                // RequestAppRating blocks until the dialog returns and hands back an already
                // completed task, so this method also finishes synchronously.
                RequestAppRating().Wait();
            }
            catch
            {
                // ignored
            }

            return Task.CompletedTask;
        }


        private Task RequestAppRating()
        {
            var window = _windowFactory.CreateHelperWindow();

            StoreRateAndReviewResult result;
            try
            {
                // Desktop apps must give the store context an owner window handle before it can
                // show UI, so this runs before the request.
                _storeContext.As<IInitializeWithWindow>().Initialize(window.GetHandle());

                result = _storeContext.RequestRateAndReviewAppAsync().GetAwaiter().GetResult();
            }
            finally
            {
                // The helper window is only an owner for the dialog and is closed once a result
                // comes back or the request fails.
                window.Close();
            }

            // Canceled or failed results leave the stored flag unchanged.
            if (result.Status == StoreRateAndReviewStatus.Succeeded)
            {
                SettingsHelper.SetValue("ReviewIsReviewed", true);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// COM interface that the store context is cast to so it can receive the window handle.
        /// </summary>
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithWindow
        {
            void Initialize(IntPtr handle);
        }
    }
}
