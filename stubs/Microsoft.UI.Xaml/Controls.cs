// Stand-in for the WinUI 2 controls (Microsoft.UI.Xaml.Controls) that the UWP views use: only the
// members they call or set, each built on the platform's own control where one exists.
using Windows.Foundation;
using Windows.UI;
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
            base.ColorChanged += (_, args) => ColorChanged?.Invoke(this, new ColorChangedEventArgs(args.OldColor, args.NewColor));
        }
    }

    public sealed class ColorChangedEventArgs
    {
        public ColorChangedEventArgs(Color oldColor, Color newColor)
        {
            OldColor = oldColor;
            NewColor = newColor;
        }

        public Color OldColor { get; }
        public Color NewColor { get; }
    }

    /// <summary>
    /// A ring that shows Value between Minimum and Maximum, or spins while IsIndeterminate.
    /// </summary>
    public class ProgressRing : RangeBase
    {
        public bool IsIndeterminate { get; set; } = true;
    }

    public enum InfoBarSeverity
    {
        Informational,
        Success,
        Warning,
        Error,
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
