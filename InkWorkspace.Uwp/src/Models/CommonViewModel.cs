/*
 * Holds appearance state shared across views: background colours, the popup shadow flag, the
 * rounded-corner flags and an animation vector, plus the user's first name. Each flag setter
 * raises notifications for itself and for the values derived from it, so bindings to the shadow
 * vector or the corner radii refresh too. The constructor seeds the three flags from
 * SettingsHelper and starts a first-name lookup that it doesn't wait for. The corner radii also
 * read the "Windows11Style" setting on each get, so UpdateCornerRadius re-raises them when that
 * setting changes while the flag itself does not.
 */
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Services;
using System.ComponentModel;
using System.Numerics;
using System.Runtime.CompilerServices;
using Windows.UI;
using Windows.UI.Xaml;

namespace InkWorkspace.Uwp.Models
{
    public class CommonViewModel : INotifyPropertyChanged
    {
        // Inner control properties

        private Vector2 _animationVector = new Vector2(0f, 0f);

        // Shared properties

        private Color _backgroundColor;
        private Color _darkBackgroundColor;
        private bool _popupThemeShadow;
        private bool _popupRoundedCorners;
        private bool _controlsRoundedCorners;

        // General

        public string UserFirstName { get; set; }

        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged();
            }
        }

        public Color DarkBackgroundColor
        {
            get
            {
                return _darkBackgroundColor;
            }
            set
            {
                _darkBackgroundColor = value;
                OnPropertyChanged();
            }
        }

        public bool PopupThemeShadow
        {
            get
            {
                return _popupThemeShadow;
            }
            set
            {
                _popupThemeShadow = value;
                OnPropertyChanged();
                OnPropertyChanged("PopupThemeShadowVector");
            }
        }

        public Vector3 PopupThemeShadowVector
        {
            get
            {
                // With the flag set the shadow gets a Z offset of 36; otherwise the offset is zero
                // and no depth is applied.
                if (_popupThemeShadow)
                    return new Vector3(0f, 0f, 36f);
                else
                    return new Vector3(0f, 0f, 0f);
            }
        }

        public bool PopupRoundedCorners
        {
            get
            {
                return _popupRoundedCorners;
            }
            set
            {
                _popupRoundedCorners = value;
                OnPropertyChanged();
                OnPropertyChanged("PopupRoundedCornersRadius");
                OnPropertyChanged("PopupInnerRoundedCornersRadius");
            }
        }

        public CornerRadius PopupRoundedCornersRadius
        {
            get
            {
                if (_popupRoundedCorners)
                {
                    // Read and unboxed on every get, so the setting must hold a bool. With rounded
                    // corners on, Windows11Style true gives an outer radius of 7 and false gives
                    // 5.
                    if ((bool)SettingsHelper.GetValue("Windows11Style"))
                        return new CornerRadius(7);
                    else
                        return new CornerRadius(5);
                }
                else
                {
                    return new CornerRadius(0);
                }
            }
        }

        public CornerRadius PopupInnerRoundedCornersRadius
        {
            get
            {
                if (_popupRoundedCorners)
                {
                    // The inner radius is 8 under Windows11Style against the outer 7; without that
                    // style both are 5.
                    if ((bool)SettingsHelper.GetValue("Windows11Style"))
                        return new CornerRadius(8);
                    else
                        return new CornerRadius(5);
                }
                else
                {
                    return new CornerRadius(0);
                }
            }
        }

        public bool ControlsRoundedCorners
        {
            get
            {
                return _controlsRoundedCorners;
            }
            set
            {
                _controlsRoundedCorners = value;
                OnPropertyChanged();
                OnPropertyChanged("ControlsRoundedCornersRadius");
            }
        }

        public CornerRadius ControlsRoundedCornersRadius
        {
            get
            {
                // Controls use a fixed radius of 3, regardless of Windows11Style.
                if (_controlsRoundedCorners)
                    return new CornerRadius(3);
                else
                    return new CornerRadius(0);
            }
        }

        public Vector2 AnimationVector
        {
            get
            {
                return _animationVector;
            }
            set
            {
                _animationVector = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public CommonViewModel()
        {
            // Each assignment goes through its setter and raises notifications. The unboxing casts
            // require each of these settings to hold a bool.
            PopupThemeShadow = (bool)SettingsHelper.GetValue("PopupThemeShadow");
            PopupRoundedCorners = (bool)SettingsHelper.GetValue("PopupRoundedCorners");
            ControlsRoundedCorners = (bool)SettingsHelper.GetValue("ControlsRoundedCorners");

            // Not awaited. UserFirstName is filled in once the lookup completes, and because that
            // auto-property raises no notification, bindings see the name only when they next read
            // it.
            GetUserFirstName();
        }

        public void UpdateCornerRadius()
        {
            // Changes no state and only re-raises notifications, so bindings re-read radii that
            // depend on Windows11Style.
            OnPropertyChanged("PopupRoundedCorners");
            OnPropertyChanged("PopupRoundedCornersRadius");
            OnPropertyChanged("PopupInnerRoundedCornersRadius");
        }

        private async void GetUserFirstName()
        {
            // UserService returns an empty string on failure, so this async void call doesn't
            // surface exceptions from the lookup.
            UserFirstName = await UserService.GetUserFirstName();
        }
    }
}
