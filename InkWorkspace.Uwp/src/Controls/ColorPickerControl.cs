/*
 * Shows a ColorPreview in a popup that follows the pointer and flips to the other side near the
 * working area's right or bottom edge. OnApplyTemplate takes the child out of the template's
 * LayoutBorder, keeps the ContentPresenter and builds the popup around that child. Show and
 * Refresh build the popup later if no XamlRoot existed when the template was applied. Refresh
 * moves the popup, opens it if needed and passes the accent color and pointer position to the
 * ColorPreview.
 */
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Uwp.Views;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace InkWorkspace.Uwp.Controls
{
    public class ColorPickerControl : ContentControl
    {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static ColorPickerControl Current;
        public event Action PopupOpened;
        public ThemeInfo ThemeInfo;

        private Border _container;
        private Popup _popup;
        /// <summary>
        /// Element taken from LayoutBorder in OnApplyTemplate and later made the popup's child;
        /// stays null if the template has no such border.
        /// </summary>
        private UIElement _child;
        private ContentPresenter _contentPresenter;

        public ColorPickerControl()
        {
            Current = this;
            this.InitializeControl();
        }

        public bool IsPopupOpen
        {
            get
            {
                if (this._popup == null)
                {
                    return false;
                }
                return this._popup.IsOpen;
            }
        }

        private void InitializeControl()
        {
            // The preview is this control's own content, so the template's ContentPresenter
            // displays it and Refresh reaches it through _contentPresenter.Content.
            this.Content = new ColorPreview();
            this.DefaultStyleKey = typeof(ColorPickerControl);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._container = GetTemplateChild("LayoutBorder") as Border;
            if (this._container != null)
            {
                this._child = this._container.Child;
                // Detached because an element can have only one parent; InitializePopup then hands
                // it to the popup as its child.
                this._container.Child = null;
            }
            this._contentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;

            this.InitializePopup();
        }

        private void InitializePopup()
        {
            // Without a XamlRoot the popup is not created here; Show and Refresh retry, and open
            // nothing while it is still missing.
            if (this.XamlRoot == null)
            {
                return;
            }
            this._popup = new Popup
            {
                HorizontalOffset = 0,
                ShouldConstrainToRootBounds = false,
                VerticalOffset = 0,
                // https://github.com/microsoft/microsoft-ui-xaml/issues/6208
                // Without XamlRoot popup fails to initialize on secondary display in released version,
                // however it somehow works when debugging 
                XamlRoot = this.XamlRoot
            };
            this._popup.Child = this._child;
            // Passes the popup's Opened event on as the parameterless PopupOpened event.
            this._popup.Opened += (_, __) => this.PopupOpened?.Invoke();
        }

        public void Show(ScreenInfo screenInfo)
        {
            if (this._popup == null)
            {
                this.InitializePopup();
            }
            if (this._popup == null)
            {
                return;
            }

            this.SetPosition(screenInfo);
            this._popup.IsOpen = true;
        }

        public void Refresh(ScreenInfo screenInfo, ThemeInfo themeInfo)
        {
            if (this._popup == null)
            {
                this.InitializePopup();
            }

            // SetPosition returns early while the popup is still null, so a failed retry above
            // leaves the position untouched.
            this.SetPosition(screenInfo);

            // Any exception in this block is discarded, including a failed cast of the content or
            // a pointer position without a value.
            try
            {
                // Nothing is opened or updated until the template has supplied a presenter that
                // has content.
                if (this._contentPresenter?.Content == null)
                {
                    return;
                }
                if (!this._popup.IsOpen)
                {
                    this._popup.IsOpen = true;
                }

                ((ColorPreview)this._contentPresenter.Content).UpdateValues(themeInfo.SystemAccentColor, screenInfo.PointerPosition.Value);
            }
            catch { }
        }

        public void Hide()
        {
            if (this._popup == null)
            {
                return;
            }
            this._popup.IsOpen = false;
        }

        /// <summary>
        /// Uses a gap of 20 to the right of and 22 below the pointer. These become -172 or -84 when
        /// less than 198 or 100 units, scaled by Dpi, remain to the working area's right or bottom
        /// edge. Then 128 is subtracted from each. Example: Dpi 1.5, Bottom 1080, pointer Y 1000
        /// leaves 80, which is below 150, so VerticalOffset is -84 - 128 = -212; with enough room
        /// it would be 22 - 128 = -106.
        /// </summary>
        private void SetPosition(ScreenInfo screenInfo)
        {
            if (this._popup == null)
            {
                return;
            }
            if (screenInfo == null)
            {
                return;
            }
            var workingArea = screenInfo.WorkingArea;
            // Value needs PointerPosition to be set; on null it throws InvalidOperationException.
            var pointerPosition = screenInfo.PointerPosition.Value;
            var scaleFactor = screenInfo.Dpi;
            var baseX = 20;
            var baseY = 22;
            if (workingArea.Bottom - pointerPosition.Y < 100 * scaleFactor)
            {
                baseY = -84;
            }
            if (workingArea.Right - pointerPosition.X < 198 * scaleFactor)
            {
                baseX = -172;
            }
            this._popup.HorizontalOffset = baseX - 128;
            this._popup.VerticalOffset = baseY - 128;
        }

        private void OnPopupOpened(object e, object __)
        {
            PopupOpened?.Invoke();
        }
    }
}
