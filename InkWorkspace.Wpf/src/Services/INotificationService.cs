/*
 * Shows a notification of the given type; the parameters argument is optional and defaults to
 * null.
 */
using InkWorkspace.Uwp.Enums;

namespace InkWorkspace.Wpf.Services
{
    public interface INotificationService
    {
        void ShowNotification(NotificationType notificationType, object parameters = null);
    }
}
