/*
 * Builds a page that, when constructed, requests read-only access to all calendars and fetches the
 * calendar list.
 */
using InkWorkspace.Uwp.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using Windows.ApplicationModel.Appointments;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace InkWorkspace.Uwp.Views
{
    public sealed partial class Events : Page
    {
        #region constructors

        public Events()
        {
            InitializeComponent();

            LoadEvents();
        }

        #endregion constructors

        #region private methods

        /// <summary>
        /// Async void lets the constructor return without waiting, and any exception from the store
        /// calls is caught and ignored so the page still loads.
        /// </summary>
        private async void LoadEvents()
        {
            try
            {
                var appointmentStore = await AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AllCalendarsReadOnly);

                var calendars = await appointmentStore.FindAppointmentCalendarsAsync();

                calendars.ToList();
            }
            catch
            {
            }
        }

        #endregion private methods
    }
}
