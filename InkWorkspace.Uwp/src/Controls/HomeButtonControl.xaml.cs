using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Models;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace InkWorkspace.Uwp.Controls
{
    /// <summary>
    /// Defines a button on the Home Screen
    /// </summary>
    public sealed partial class HomeButtonControl : UserControl
    {
        #region Private Members
        /// <summary>
        /// Local store for <see cref="ApplicationInfo"/> property
        /// </summary>
        private ApplicationInfo _applicationInfo;

        /// <summary>
        /// Local store for <see cref="ContextMenu"/> property
        /// </summary>
        private FlyoutBase _contextMenu;
        #endregion


        #region Constructors
        /// <summary>
        /// Loads the button's markup
        /// </summary>
        public HomeButtonControl()
        {
            InitializeComponent();
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets the parent application
        /// </summary>
        private App _currentApp = Application.Current as App;

        /// <summary>
        /// Gets or sets details about the application to display on this button
        /// </summary>
        public ApplicationInfo ApplicationInfo
        {
            // The getter returns the stored instance without copying it.
            get => _applicationInfo;
            set
            {
                _applicationInfo = value;
                // Every assignment refreshes the icon and name at once, even when the same
                // instance is assigned again.
                UpdateControl();
            }
        }

        /// <summary>
        /// Gets or sets context menu to display on right click
        /// </summary>
        public FlyoutBase ContextMenu
        {
            // This returns the stored flyout, which matches the one attached to FrontGrid only
            // when it was assigned through this setter.
            get => _contextMenu;
            set
            {
                _contextMenu = value;
                // Setting the attached flyout only stores it on FrontGrid. It opens when some
                // handler shows it, and a null value detaches any menu that was set before.
                FrontGrid.SetValue(FlyoutBase.AttachedFlyoutProperty, value);
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Updates the properties
        /// </summary>
        private void UpdateControl()
        {
            // If ApplicationInfo is null, reading Logo throws and the catch swallows it. The icon
            // and name then keep whatever the previous value showed.
            try
            {
                // Icon and name are copied only when the property is set. Later changes inside the
                // same ApplicationInfo instance do not reach the display.
                ApplicationIcon.Source = _applicationInfo.Logo;
                DisplayNameText.Text = _applicationInfo.DisplayName;
            }
            catch { }
        }

        /// <summary>
        /// Sets the button to Normal visual state
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void SetPointerNormalState(object sender, PointerRoutedEventArgs e) => VisualStateManager.GoToState(this, "Normal", true);

        /// <summary>
        /// Sets the button to PointerOver visual state
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void SetPointerOverState(object sender, PointerRoutedEventArgs e) => VisualStateManager.GoToState(this, "PointerOver", true);

        /// <summary>
        /// Sets the button to Pressed visual state
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void SetPointerPressedState(object sender, PointerRoutedEventArgs e) => VisualStateManager.GoToState(this, "Pressed", true);

        /// <summary>
        /// Resets the button to Normal visual state
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void ResetVisualState(object sender, RoutedEventArgs e) => VisualStateManager.GoToState(this, "Normal", true);
        #endregion
    }
}
