// Stand-in for the WinUI 2 controls (Microsoft.UI.Xaml.Controls) that the UWP views use: only the
// members they call or set, each built on the platform's own control where one exists.
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Microsoft.UI.Xaml.Controls
{
    /// <summary>
    /// The platform colour picker, raising ColorChanged with this type as its sender.
    /// </summary>
    public class ColorPicker : Windows.UI.Xaml.Controls.ColorPicker
    {
        public new event TypedEventHandler<ColorPicker, ColorChangedEventArgs> ColorChanged;

        public ColorPicker()
        {
            base.ColorChanged += (_, args) => ColorChanged?.Invoke(this, new ColorChangedEventArgs());
        }
    }

    public sealed class ColorChangedEventArgs
    {
    }

    /// <summary>
    /// The platform's progress bar: it draws Value between Minimum and Maximum as a bar, not a
    /// ring, and moves along it while IsIndeterminate.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
    }

    public enum InfoBarSeverity
    {
        Informational,
    }

    /// <summary>
    /// A message bar with a title, a message and an action button, shown only while IsOpen.
    /// </summary>
    public class InfoBar : ContentControl
    {
        private readonly TextBlock _title = new TextBlock { FontWeight = Windows.UI.Text.FontWeights.SemiBold };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly ContentPresenter _actionButton = new ContentPresenter();

        public InfoBar()
        {
            Visibility = Visibility.Collapsed;
            Content = new StackPanel { Padding = new Thickness(12), Children = { _title, _message, _actionButton } };
        }

        public bool IsOpen
        {
            get => Visibility == Visibility.Visible;
            set => Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public InfoBarSeverity Severity { get; set; }

        public string Title
        {
            get => _title.Text;
            set => _title.Text = value;
        }

        public string Message
        {
            get => _message.Text;
            set => _message.Text = value;
        }

        public ButtonBase ActionButton
        {
            get => _actionButton.Content as ButtonBase;
            set => _actionButton.Content = value;
        }
    }
}
