/*
 * A countdown-style hours/minutes/seconds picker: fields change through the wrapping Hours,
 * Minutes and Seconds setters, which repaint the three text blocks and raise TimeSpanChanged
 * through UpdateState. Repeat-button clicks (ChangeValue) and mouse-wheel turns over a field's
 * border (AddOrSubstractValue) both go through those setters. SetTimeSpan loads a value from
 * outside, skipping the wrap, and raises the event only on request. Visual states are driven in
 * groups: Focused/Unfocused/Disabled for the whole control and
 * HoursFocused/MinutesFocused/SecondsFocused/NoneFocused for the selected field.
 */
using System;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace InkWorkspace.Uwp.Controls
{
    public sealed partial class TimePickerControl
    {
        /// <summary>
        /// Kept in 0..59 by the Seconds setter; SetTimeSpan writes it directly but clamps it to the
        /// same range.
        /// </summary>
        private int _seconds;
        private int _minutes;
        /// <summary>
        /// Kept in 0..99 by the Hours setter, but SetTimeSpan can store more, e.g. 5 days gives
        /// 120.
        /// </summary>
        private int _hours;

        /// <summary>
        /// Raised on every setter call, even when the value did not change; hours over 23 roll into
        /// days in the TimeSpan, e.g. 30 h becomes 1 day 6 h.
        /// </summary>
        public event Action<TimeSpan> TimeSpanChanged;

        public int Seconds
        {
            get => _seconds;
            set
            {
                // The wrap jumps to the opposite bound rather than taking a remainder: 58 + 3 = 61
                // gives 0, not 2.
                if (value > 59)
                {
                    _seconds = 0;
                }
                else if (value < 0)
                {
                    _seconds = 59;
                }
                else
                {
                    _seconds = value;
                }

                UpdateState();
            }
        }

        public int Minutes
        {
            get => _minutes;
            set
            {
                if (value > 59)
                {
                    _minutes = 0;
                }
                else if (value < 0)
                {
                    _minutes = 59;
                }
                else
                {
                    _minutes = value;
                }

                UpdateState();
            }
        }

        public int Hours
        {
            get => _hours;
            set
            {
                if (value > 99)
                {
                    _hours = 0;
                }
                else if (value < 0)
                {
                    _hours = 99;
                }
                else
                {
                    _hours = value;
                }

                UpdateState();
            }
        }

        /// <summary>
        /// The two GoToState calls set one state in each visual state group, so the control starts
        /// with no field highlighted.
        /// </summary>
        public TimePickerControl()
        {
            InitializeComponent();
            VisualStateManager.GoToState(this, "Unfocused", true);
            VisualStateManager.GoToState(this, "NoneFocused", true);
        }

        public void SetTimeSpan(TimeSpan timeSpan, bool sendEvent)
        {
            // Days are folded into hours because the control has no day field; milliseconds are
            // dropped.
            _hours = timeSpan.Hours + timeSpan.Days * 24;
            _minutes = timeSpan.Minutes;
            _seconds = Math.Clamp(timeSpan.Seconds, 0, 59);

            SecondsValue.Text = $"{_seconds:00}";
            MinutesValue.Text = $"{_minutes:00}";
            HoursValue.Text = $"{_hours:00}";

            // With sendEvent false only the text changes, so a caller can load a value without
            // triggering its own handler.
            if (sendEvent)
            {
                TimeSpanChanged?.Invoke(new TimeSpan(_hours, _minutes, _seconds));
            }
        }

        public void CancelFocus()
        {
            // A visible BlockadeGrid means the control is locked, so losing focus returns to
            // Disabled instead of Unfocused.
            if (BlockadeGrid.Visibility == Visibility.Collapsed)
            {
                VisualStateManager.GoToState(this, "Unfocused", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Disabled", true);
            }

            VisualStateManager.GoToState(this, "NoneFocused", true);
        }

        public void SetState(bool isCounting)
        {
            // Clearing the field highlight first keeps a selected field from staying lit while the
            // control is disabled.
            VisualStateManager.GoToState(this, "NoneFocused", true);

            if (isCounting)
            {
                VisualStateManager.GoToState(this, "Disabled", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", true);
            }
        }

        private void SetFocus(object sender, TappedRoutedEventArgs e)
        {
            // Marking the tap handled keeps it from bubbling to a parent that would cancel focus.
            e.Handled = true;
            VisualStateManager.GoToState(this, "Focused", true);
        }

        private void SetFocusOnHoursBorder(object sender, TappedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "HoursFocused", true);
        }

        private void SetFocusOnMinutesBorder(object sender, TappedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "MinutesFocused", true);
        }

        private void SetFocusOnSecondsBorder(object sender, TappedRoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "SecondsFocused", true);
        }

        /// <summary>
        /// Swallows taps so they neither reach the fields nor bubble up.
        /// </summary>
        private void BlockFocus(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void UpdateState()
        {
            SecondsValue.Text = $"{_seconds:00}";
            MinutesValue.Text = $"{_minutes:00}";
            HoursValue.Text = $"{_hours:00}";

            TimeSpanChanged?.Invoke(new TimeSpan(_hours, _minutes, _seconds));
        }

        /// <summary>
        /// Each RepeatButton's Tag is expected as "&lt;field&gt;,&lt;sign&gt;", e.g. "H,+" or
        /// "S,-"; tag[0] picks the field and any sign other than "+" decrements.
        /// </summary>
        private void ChangeValue(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Focused", true);

            var tag = Convert.ToString((sender as RepeatButton)!.Tag).Split(',');

            if (tag[0] == "H")
            {
                if (tag[1] == "+")
                {
                    // Wraps before the setter sees the value, e.g. 99 + 1 becomes 0; the setter
                    // would give the same result.
                    var newHours = _hours + 1;
                    if (newHours > 99)
                    {
                        newHours = 0;
                    }

                    Hours = newHours;
                }
                else
                {
                    var newHours = _hours - 1;
                    if (newHours < 0)
                    {
                        newHours = 99;
                    }

                    Hours = newHours;
                }

                // Re-applied after the setter so the clicked field stays highlighted while the
                // button repeats.
                VisualStateManager.GoToState(this, "HoursFocused", true);
            }

            if (tag[0] == "M")
            {
                if (tag[1] == "+")
                {
                    var newMinutes = _minutes + 1;
                    if (newMinutes > 59)
                    {
                        newMinutes = 0;
                    }

                    Minutes = newMinutes;
                }
                else
                {
                    var newMinutes = _minutes - 1;
                    if (newMinutes < 0)
                    {
                        newMinutes = 59;
                    }

                    Minutes = newMinutes;
                }

                VisualStateManager.GoToState(this, "MinutesFocused", true);
            }

            if (tag[0] == "S")
            {
                if (tag[1] == "+")
                {
                    var newSeconds = _seconds + 1;
                    if (newSeconds > 59)
                    {
                        newSeconds = 0;
                    }

                    Seconds = newSeconds;
                }
                else
                {
                    var newSeconds = _seconds - 1;
                    if (newSeconds < 0)
                    {
                        newSeconds = 59;
                    }

                    Seconds = newSeconds;
                }

                VisualStateManager.GoToState(this, "SecondsFocused", true);
            }
        }

        /// <summary>
        /// The sender's Border name selects the field; other senders are ignored.
        /// </summary>
        private void AddOrSubstractValue(object sender, PointerRoutedEventArgs e)
        {
            var name = (sender as Border)!.Name;
            // One wheel notch reports 120, so each notch steps by 1; integer division turns a
            // partial delta such as 60 into 0, which still raises the event.
            var increase = e.GetCurrentPoint((UIElement)sender).Properties.MouseWheelDelta / 120;

            if (name == "HoursBorder")
            {
                // A large step wraps to a bound, not around: Hours 98 plus 3 notches gives 0.
                Hours += increase;
                return;
            }

            if (name == "MinutesBorder")
            {
                Minutes += increase;
                return;
            }

            if (name == "SecondsBorder")
            {
                Seconds += increase;
                return;
            }
        }
    }
}
