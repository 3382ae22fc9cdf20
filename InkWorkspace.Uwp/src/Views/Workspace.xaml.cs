/*
 * Hosts the workspace shell: a sliding navigation pane with a top and a bottom menu list, a
 * content frame, theme visual states and a blocking overlay. Selecting a menu item sends its id to
 * Navigate. Navigate maps the id to a page type according to the running edition, records the
 * previous and current ids, and moves a highlight indicator formed by two margin elements whose
 * heights are animated. ResetNavigation returns the frame to Home; it runs from the constructor
 * and whenever WorkspaceControl.Current raises PopupClosing. NavigateToView lets other code pick a
 * top entry by building a selection event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Uwp.Controls;
using InkWorkspace.Uwp.Extensions;
using InkWorkspace.Uwp.Helpers;
using InkWorkspace.Uwp.Models;
using MenuItem = InkWorkspace.Uwp.Models.MenuItem;

namespace InkWorkspace.Uwp.Views
{
	public sealed partial class Workspace
	{
		/// <summary>
		/// Set by the constructor to the most recently created instance, so other code can reach
		/// the workspace without holding a reference.
		/// </summary>
		public static Workspace Current;

		private App _currentApp;
		private Page _currentPage;
		/// <summary>
		/// Kept so a later navigation can check whether the indicator is still animating, and so a
		/// reset can stop it.
		/// </summary>
		private Storyboard _navigationStoryboard;
		private int _lastViewId;
		/// <summary>
		/// Holds menu ids, not list positions; ids above 90 belong to the bottom list. _lastViewId
		/// and this field together decide which way the indicator animates.
		/// </summary>
		private int _currentViewId;
		private bool _isPaneOpen;

		public Workspace()
		{
			InitializeComponent();
			Current = this;
			_currentApp = Application.Current as App;

			// The ids are the ones Navigate switches on for the running edition.
			var resourceLoader = ResourceLoader.GetForCurrentView();
			// Builds an item whose text is the localized string under "Menu_" plus the name, for
			// example "Menu_Home".
			MenuItem Item(int id, string glyph, string name) => new MenuItem(id, glyph, resourceLoader.GetString("Menu_" + name));
			// In both lists each id equals the item's position, as 0 to 7 in Pro and 0 to 3
			// otherwise. NavigateToView and SetNavigationIndicator rely on this, treating a top id
			// as a row index.
			TopMenuList.ItemsSource = Product.IsProVersion
				? new List<MenuItem>
				{
					Item(0, "\uE80F", "Home"),
					Item(1, "\uE71D", "Apps"),
					Item(2, "\uE718", "Pinned"),
					Item(3, "\uE790", "ColorPicker"),
					Item(4, "\uE81C", "RecentFiles"),
					Item(5, "\uE714", "Captured"),
					Item(6, "\uE916", "Timer"),
					Item(7, "\uE82F", "Suggested"),
				}
				: new List<MenuItem>
				{
					Item(0, "\uE80F", "Home"),
					Item(1, "\uE71D", "Apps"),
					Item(2, "\uE81C", "RecentFiles"),
					Item(3, "\uE82F", "Suggested"),
				};
			// Ids 98 and 99 keep bottom items above 90; SetNavigationIndicator counts their row
			// upward from the bottom as 99 minus the id.
			BottomMenuList.ItemsSource = new List<MenuItem>
			{
				Item(98, "\uE713", "Settings"),
				Item(99, "\uE946", "About"),
			};

			ShowBuyProVersionButton();

			// Every close brings the next open back to Home; resetting on open instead would undo
			// a NavigateToView made right after the open.
			WorkspaceControl.Current.PopupClosing += ResetNavigation;
			// The first Home page and the indicator's first place.
			ResetNavigation();
		}

		/// <summary>
		/// Each assignment starts the matching animation, even when the value has not changed. The
		/// curtain is shown only while the pane is open.
		/// </summary>
		private bool IsPaneOpen
		{
			get => _isPaneOpen;
			set
			{
				_isPaneOpen = value;

				if (value)
				{
					OpenPaneAnimation.Begin();
					CurtainGrid.Visibility = Visibility.Visible;
				}
				else
				{
					ClosePaneAnimation.Begin();
					CurtainGrid.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// RequestedTheme is set before dispatching so the queued block can read it. The Windows 11
		/// style chooses light, then color, then dark. Color applies only when the system reports
		/// color prevalence and the BackgroundColorPrevalence setting is on. The Windows 10 style
		/// only chooses color or normal and ignores light.
		/// </summary>
		public async void SetTheme(ThemeInfo themeInfo)
		{
			RequestedTheme = themeInfo.IsSystemLightThemeEnabled ? ElementTheme.Light : ElementTheme.Dark;

			await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
			{
				if ((bool)SettingsHelper.GetValue("Windows11Style"))
				{
					VisualStateManager.GoToState(this, "Windows11Style", true);

					if (RequestedTheme == ElementTheme.Light)
					{
						VisualStateManager.GoToState(this, "Windows11LightTheme", true);
					}
					else if (themeInfo.IsColorPrevalenceEnabled &&
							 (bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
					{
						VisualStateManager.GoToState(this, "Windows11ColorTheme", true);
					}
					else
					{
						VisualStateManager.GoToState(this, "Windows11DarkTheme", true);
					}
					return;
				}

				VisualStateManager.GoToState(this, "Windows10Style", true);
				if (themeInfo.IsColorPrevalenceEnabled &&
					(bool)SettingsHelper.GetValue("BackgroundColorPrevalence"))
				{
					VisualStateManager.GoToState(this, "Windows10ColorTheme", true);
				}
				else
				{
					VisualStateManager.GoToState(this, "Windows10NormalTheme", true);
				}
			});
		}

		public void BlockWorkspace(bool isBlocked)
		{
			BlockadeGrid.Visibility = isBlocked ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Navigate receives a null sender here, and that null is what lets ColorPicker get true.
		/// Navigate runs before SelectedIndex is set, so _currentViewId already equals the id when
		/// the selection changes. An index past the end makes ElementAt throw; the empty catch
		/// absorbs it and leaves the view unchanged.
		/// </summary>
		public void NavigateToView(int index)
		{
			try
			{
				var menuItem = TopMenuList.Items.ElementAt(index) as MenuItem;
				var addedItems = new List<object> { menuItem };
				var e = new SelectionChangedEventArgs(new List<object>(), addedItems);
				Navigate(null, e);

				TopMenuList.SelectedIndex = index;
			}
			catch (Exception)
			{

			}
		}

		private void LoseFocus(UIElement sender, LosingFocusEventArgs args)
		{
			IsPaneOpen = false;
		}

		private void OpenCloseNavigationControl(object sender, RoutedEventArgs e)
		{
			IsPaneOpen = !IsPaneOpen;
		}

		/// <summary>
		/// An event with no added items, such as a list cleared to -1, is ignored. Reselecting the
		/// current id does nothing.
		/// </summary>
		private void Navigate(object sender, SelectionChangedEventArgs e)
		{
			if (!e.AddedItems.Any())
			{
				return;
			}

			var viewId = (e.AddedItems.First() as MenuItem).Id;

			if (_currentViewId == viewId)
			{
				return;
			}

			// The back stack is cleared before and after navigating, so no page is left to go back
			// to.
			MainFrame.BackStack.Clear();
			_lastViewId = _currentViewId;
			_currentViewId = viewId;

			// Clearing the other list's selection keeps only one list highlighted.
			if (viewId > 90)
			{
				TopMenuList.SelectedIndex = -1;
			}
			else
			{
				BottomMenuList.SelectedIndex = -1;
			}

			// The same id opens different pages per edition: id 2 is Pinned in Pro and RecentFiles
			// otherwise. An id matched by no case still updates the ids and the indicator but
			// keeps the old page.
			if (Product.IsProVersion)
			{
				switch (viewId)
				{
					case 0:
						_currentPage = MainFrame.Navigate<Home>();
						break;
					case 1:
						_currentPage = MainFrame.Navigate<Apps>();
						break;
					case 2:
						_currentPage = MainFrame.Navigate<Pinned>();
						break;
					case 3:
						// The second argument is true only when the call came through
						// NavigateToView.
						_currentPage = MainFrame.Navigate<ColorPicker>(null, sender == null);
						break;
					case 4:
						_currentPage = MainFrame.Navigate<RecentFiles>();
						break;
					case 5:
						_currentPage = MainFrame.Navigate<Captured>();
						break;
					case 6:
						_currentPage = MainFrame.Navigate<Timer>();
						break;
					case 7:
						_currentPage = MainFrame.Navigate<Suggested>();
						break;
					case 98:
						_currentPage = MainFrame.Navigate<Settings>();
						break;
					case 99:
						_currentPage = MainFrame.Navigate<About>();
						break;
				}
			}
			else
			{
				switch (viewId)
				{
					case 0:
						_currentPage = MainFrame.Navigate<Home>();
						break;
					case 1:
						_currentPage = MainFrame.Navigate<Apps>();
						break;
					case 2:
						_currentPage = MainFrame.Navigate<RecentFiles>();
						break;
					case 3:
						_currentPage = MainFrame.Navigate<Suggested>();
						break;
					case 98:
						_currentPage = MainFrame.Navigate<Settings>();
						break;
					case 99:
						_currentPage = MainFrame.Navigate<About>();
						break;
				}
			}
			IsPaneOpen = false;

			SetNavigationIndicator();
			MainFrame.BackStack.Clear();
		}

		private void CloseNavigationPane(object sender, PointerRoutedEventArgs e)
		{
			IsPaneOpen = false;
		}

		/// <summary>
		/// Exceptions from the dispatched work are swallowed. Both ids return to 0, so the next
		/// Navigate to Home is skipped until another view is chosen.
		/// </summary>
		private async void ResetNavigation()
		{
			try
			{
				await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
				{
					if (_currentPage != null)
					{
						NavigationAnimationsHelper.Clear(_currentPage);
					}

					_currentPage = MainFrame.Navigate<Home>(null, true);
					_currentViewId = 0;
					_lastViewId = 0;

					InitializeNavigationIndicator();

					TopMenuList.SelectedIndex = 0;
					BottomMenuList.SelectedIndex = -1;
					IsPaneOpen = false;
				});
			}
			catch { }
		}

		/// <summary>
		/// Stops any running animation and sets the margins directly. With total height H, the
		/// margins 48 and H minus 96 leave a 48-high slot on row 0, Home.
		/// </summary>
		private void InitializeNavigationIndicator()
		{
			_navigationStoryboard?.Stop();
			TopNavigationMargin.Height = 48;
			BottomNavigationMargin.Height = GetAbsoluteHeight() - 96;
		}

		/// <summary>
		/// For top id n the margins are (n+1)*48 and H-(n+2)*48. Id 2 gives 144 and H-192, leaving
		/// a 48 slot. For bottom ids the row is 99 minus the id: id 98 gives H-96 and 48, and id 99
		/// gives H-48 and 0.
		/// </summary>
		private void SetNavigationIndicator()
		{
			int topMarginHeight;
			int bottomMarginHeight;

			if (_currentViewId > 90)
			{
				var index = 99 - _currentViewId;
				topMarginHeight = GetAbsoluteHeight() - ((index + 1) * 48);
				bottomMarginHeight = index * 48;
			}
			else
			{
				topMarginHeight = (_currentViewId + 1) * 48;
				bottomMarginHeight = GetAbsoluteHeight() - ((_currentViewId + 2) * 48);
			}

			// If the previous animation is still active, it is stopped and the margins jump to
			// their targets instead of queueing a second animation.
			if (_navigationStoryboard == null || _navigationStoryboard.GetCurrentState() != ClockState.Active)
			{
				_navigationStoryboard = BuildNavigationStoryboard(topMarginHeight, bottomMarginHeight);
				_navigationStoryboard.Begin();
			}
			else
			{
				_navigationStoryboard.Stop();
				TopNavigationMargin.Height = topMarginHeight;
				BottomNavigationMargin.Height = bottomMarginHeight;
			}
		}

		/// <summary>
		/// When moving to a higher id, including any move into the bottom list, the bottom margin
		/// changes first and the top margin follows. Moving up reverses the order. The first
		/// animation eases in over 200 ms, then the second eases out over 400 ms.
		/// EnableDependentAnimation is required because Height animates on the UI thread.
		/// </summary>
		private Storyboard BuildNavigationStoryboard(int topMarginHeight, int bottomMarginHeight)
		{
			var firstOpenedMargin = _currentViewId > _lastViewId ? BottomNavigationMargin : TopNavigationMargin;
			var secondOpenedMargin = _currentViewId > _lastViewId ? TopNavigationMargin : BottomNavigationMargin;
			var firstOpenedMarginHeight = _currentViewId > _lastViewId ? bottomMarginHeight : topMarginHeight;
			var secondOpenedMarginHeight = _currentViewId > _lastViewId ? topMarginHeight : bottomMarginHeight;

			var storyboard = new Storyboard();

			var firstMarginCloseAnimation = new DoubleAnimation
			{
				Duration = new Duration(TimeSpan.FromMilliseconds(200)),
				BeginTime = TimeSpan.Zero,
				EnableDependentAnimation = true,
				EasingFunction = new ExponentialEase
				{
					EasingMode = EasingMode.EaseIn,
					Exponent = 6
				},
				To = firstOpenedMarginHeight
			};
			Storyboard.SetTarget(firstMarginCloseAnimation, firstOpenedMargin);
			Storyboard.SetTargetProperty(firstMarginCloseAnimation, "Height");
			storyboard.Children.Add(firstMarginCloseAnimation);

			var secondMarginOpenAnimation = new DoubleAnimation
			{
				Duration = new Duration(TimeSpan.FromMilliseconds(400)),
				BeginTime = TimeSpan.FromMilliseconds(200),
				EnableDependentAnimation = true,
				EasingFunction = new ExponentialEase
				{
					EasingMode = EasingMode.EaseOut,
					Exponent = 6
				},
				To = secondOpenedMarginHeight
			};
			Storyboard.SetTarget(secondMarginOpenAnimation, secondOpenedMargin);
			Storyboard.SetTargetProperty(secondMarginOpenAnimation, "Height");
			storyboard.Children.Add(secondMarginOpenAnimation);

			return storyboard;
		}

		/// <summary>
		/// When sender is not a Frame, the cast gives null and the resulting exception is
		/// swallowed.
		/// </summary>
		private void ClearFrameStack(object sender, NavigationEventArgs e)
		{
			try
			{
				if (e.SourcePageType == typeof(Home))
				{
					(sender as Frame).BackStack.Clear();
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// The button is only ever revealed; nothing here hides it again.
		/// </summary>
		private void ShowBuyProVersionButton()
		{
			if (!Product.IsProVersion)
			{
				BuyProVersionButton.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// The workspace is hidden before the store page is launched.
		/// </summary>
		private async void BuyProVersion(object sender, RoutedEventArgs e)
		{
			WorkspaceControl.Current.Hide();
			var buyPageUrl = new Uri("ms-windows-store://pdp/?productid=YOUR_STORE_PRODUCT_ID");
			await Launcher.LaunchUriAsync(buyPageUrl);
		}

		/// <summary>
		/// The total height H used by the indicator math, chosen by the style setting.
		/// </summary>
		private int GetAbsoluteHeight()
		{
			if ((bool)SettingsHelper.GetValue("Windows11Style"))
			{
				return Consts.Workspace.AbsoluteHeightWin11;
			}

			return Consts.Workspace.AbsoluteHeightWin10;
		}
	}
}
