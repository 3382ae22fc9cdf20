/*
 * Copy button whose Normal, PointerOver and Pressed visual states are set by pointer handlers
 * attached in XAML. Pressing plays the copied-icon animation and raises Click with the control
 * itself as the argument.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;

namespace InkWorkspace.Uwp.Controls
{
    public sealed partial class CopyButtonControl : UserControl
    {
        public event Action<object> Click;

        public CopyButtonControl()
        {
            this.InitializeComponent();
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void SetPointerNormalState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        private void SetPointerOverState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "PointerOver", true);
        }

        /// <summary>
        /// Click fires on press, not on release, right after the animation starts.
        /// </summary>
        private void SetPointerPressedState(object sender, PointerRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Pressed", true);
            this.MarkAsCopiedButtonIconAnimation.Begin();
            this.Click?.Invoke(this);
        }
    }
}
