using Windows.ApplicationModel.Resources;

using InkWorkspace.Uwp.Enums;
using InkWorkspace.Wpf.Providers;

using Microsoft.Toolkit.Uwp.Notifications;

using System;

namespace InkWorkspace.Wpf.Services
{
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Resolved once in the constructor and reused by every call; each title, description and
        /// button label is looked up by key through it.
        /// </summary>
        private readonly ResourceLoader _resourceLoader;

        public NotificationService(IResourceLoaderProvider resourceLoaderProvider)
        {
            // The provider is asked only here, so every later notification uses this same loader.
            _resourceLoader = resourceLoaderProvider.GetResourceLoader();
        }

        public void ShowNotification(NotificationType notificationType, object parameters = null)
        {
            // Read before the switch because several branches format it into a placeholder. In
            // ApplicationCantRun it fills the second placeholder; elsewhere it fills the first.
            var applicationName = _resourceLoader.GetString("ApplicationName");

            var toast = new ToastContentBuilder();

            // Protocol activation on the toast itself means a click on the body launches whatever
            // URI a branch sets with SetProtocolActivation, matching the protocol buttons below.
            toast.Content.ActivationType = ToastActivationType.Protocol;

            switch (notificationType)
            {
                case NotificationType.Alarm:
                    var alarmTitle = _resourceLoader.GetString("Notifications_Alarm_Title");

                    toast.AddText(alarmTitle);

                    toast.AddButton(new ToastButtonDismiss(_resourceLoader.GetString("Notifications_Alarm_Dismiss")));

                    toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Alarm.png"), ToastGenericAppLogoCrop.None);

                    // The alarm scenario, together with looping audio, keeps the toast and its
                    // sound active until the user responds, for example with the dismiss button
                    // added above.
                    toast.Content.Scenario = ToastScenario.Alarm;
                    toast.Content.Audio = new ToastAudio();
                    toast.Content.Audio.Loop = true;

                    break;
                case NotificationType.ApplicationCantRun:
                    {
                        var title = _resourceLoader.GetString("Notifications_ApplicationCantRun_Title");
                        var description = _resourceLoader.GetString("Notifications_ApplicationCantRun_Description");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Error.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        // The "as" cast yields null for a null or non-string parameter, and
                        // string.Format renders that null as empty text in the first placeholder.
                        // The application name goes into the second.
                        toast.AddText(string.Format(description, parameters as string, applicationName));
                    }
                    break;
                case NotificationType.CapturingError:
                    {
                        var title = _resourceLoader.GetString("Notifications_CapturingError_Title");
                        var description = _resourceLoader.GetString("Notifications_CapturingError_Description");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Error.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        toast.AddText(description);
                    }
                    break;
                case NotificationType.CantSaveFile:
                    {
                        var title = _resourceLoader.GetString("Notifications_CantSaveFile_Title");
                        var description = _resourceLoader.GetString("Notifications_CantSaveFile_Description");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Error.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        toast.AddText(string.Format(description, applicationName));
                    }
                    break;
                case NotificationType.CapturingSaved:
                    {
                        var title = _resourceLoader.GetString("Notifications_CapturingSaved_Title");
                        var description = _resourceLoader.GetString("Notifications_CapturingSaved_Description");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Success.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        toast.AddText(description);

                        toast.SetProtocolActivation(new Uri($"inkworkspace://capturing/{(parameters as string)}"));

                        toast.AddButton(new ToastButton(_resourceLoader.GetString("Notifications_CapturingSaved_Open"), $"inkworkspace://capturing/{(parameters as string)}") { ActivationType = ToastActivationType.Protocol });
                        toast.AddButton(new ToastButton(_resourceLoader.GetString("Notifications_CapturingSaved_ShowInFolder"), $"inkworkspace://capturing/folder/{(parameters as string)}") { ActivationType = ToastActivationType.Protocol });
                        toast.AddButton(new ToastButtonDismiss(_resourceLoader.GetString("Notifications_CapturingSaved_Dismiss")));
                    }
                    break;
                case NotificationType.FirstRunExperience:
                    {
                        var title = _resourceLoader.GetString("Notifications_FirstRunExperience_Title");
                        var description = _resourceLoader.GetString("Notifications_FirstRunExperience_Description");

                        toast.AddHeroImage(new Uri("ms-appx:///Images/Notifications/HeroImage.png"));

                        // Unlike the other branches, this one formats the application name into
                        // the title rather than the description.
                        toast.AddText(string.Format(title, applicationName), hintMaxLines: 2);
                        toast.AddText(description);

                        // A long duration keeps this toast on screen for longer than the default.
                        toast.SetToastDuration(ToastDuration.Long);
                    }
                    break;
                case NotificationType.RateAndReview:
                    {
                        var title = _resourceLoader.GetString("Notifications_RateAndReview_Title");
                        var description = _resourceLoader.GetString("Notifications_RateAndReview_Description");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Star.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        toast.AddText(string.Format(description, applicationName));

                        // The body click and the Rate button use the same URI. The other two
                        // buttons differ only by the path after "rateapp", so the handler can tell
                        // the choices apart.
                        toast.SetProtocolActivation(new Uri("inkworkspace://rateapp"));

                        toast.AddButton(new ToastButton(_resourceLoader.GetString("Notifications_RateAndReview_Rate"), "inkworkspace://rateapp") { ActivationType = ToastActivationType.Protocol });
                        toast.AddButton(new ToastButton(_resourceLoader.GetString("Notifications_RateAndReview_NotNow"), "inkworkspace://rateapp/notnow") { ActivationType = ToastActivationType.Protocol });
                        toast.AddButton(new ToastButton(_resourceLoader.GetString("Notifications_RateAndReview_NoThanks"), "inkworkspace://rateapp/nothanks") { ActivationType = ToastActivationType.Protocol });

                        toast.SetToastDuration(ToastDuration.Long);
                    }
                    break;
                case NotificationType.SilentReminder:
                    {
                        // If parameters is not a boxed TimerAction, the cast gives a null
                        // nullable, and ToString on it returns an empty string. The lookup key
                        // then ends in "_" with nothing after it. Otherwise the enum member name
                        // becomes the key suffix.
                        var action = (parameters as TimerAction?).ToString();

                        var title = _resourceLoader.GetString("Notifications_SilentReminder_Title");
                        var description = _resourceLoader.GetString($"Notifications_SilentReminder_Descprition_{action}");

                        toast.AddAppLogoOverride(new Uri("ms-appx:///Images/Notifications/Reminder.png"), ToastGenericAppLogoCrop.None);

                        toast.AddText(title, hintMaxLines: 2);
                        toast.AddText(string.Format(description, applicationName));

                        toast.Content.Audio = new ToastAudio();
                        // Silent audio makes this reminder appear without any sound.
                        toast.Content.Audio.Silent = true;
                    }
                    break;
            }

            // Show may throw. The bare catch drops every exception, so a failed notification never
            // reaches the caller and nothing is retried.
            try
            {
                toast.Show();
            }
            catch
            {
                /* We can't show notification in some cases (ex. No AppID, app is not packaged, etc.) */
            }
        }
    }
}
