/*
 * Shows one application's logo, margins and display name, copying them into the child elements
 * each time ApplicationInfo is assigned. Assigning ContextMenu attaches that flyout to RevealGrid.
 * Handlers move the control between the Normal, PointerOver and Pressed visual states, with
 * transitions.
 */
using InkWorkspace.Uwp.Models;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;

namespace InkWorkspace.Uwp.Controls
{
    public sealed partial class TileControl : UserControl
    {
        /// <summary>
        /// Read by the x:Bind corner-radius bindings in the markup.
        /// </summary>
        private App _currentApp = Application.Current as App;
        private ApplicationInfo _applicationInfo;
        private FlyoutBase _contextMenu;

        public TileControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ApplicationInfo Property
        /// </summary>
        public ApplicationInfo ApplicationInfo
        {
            get
            {
                return _applicationInfo;
            }

            set
            {
                _applicationInfo = value;

                // Refreshes the child elements on every assignment, including when the same
                // instance is assigned again.
                UpdateControl();
            }
        }

        /// <summary>
        /// ContextMenu Property
        /// </summary>
        public FlyoutBase ContextMenu
        {
            get
            {
                return _contextMenu;
            }

            set
            {
                _contextMenu = value;

                // Making it RevealGrid's attached flyout lets FlyoutBase.ShowAttachedFlyout on
                // that element open it.
                RevealGrid.SetValue(FlyoutBase.AttachedFlyoutProperty, value);
            }
        }

        private void UpdateControl()
        {
            // Every exception is swallowed, including the one from a null ApplicationInfo, so an
            // update can stop partway. For example, if reading TileMargins throws, the icon
            // already shows the new logo but the text keeps its old value.
            try
            {
                ApplicationIcon.Source = _applicationInfo.Logo;
                ApplicationIcon.Margin = _applicationInfo.TileMargins;
                DisplayNameText.Text = _applicationInfo.DisplayName;
            }
            catch
            {
            }
        }

        private void SetPointerNormalState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, nameof(Normal), true);
        }

        private void SetPointerOverState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, nameof(PointerOver), true);
        }

        private void SetPointerPressedState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, nameof(Pressed), true);
        }

        /// <summary>
        /// Takes plain RoutedEventArgs, so non-pointer routed events can also return the control to
        /// Normal.
        /// </summary>
        private void ResetVisualState(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, nameof(Normal), true);
        }
    }
}
