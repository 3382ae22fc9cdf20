/*
 * Registry path of the current user's theme personalization settings.
 */
namespace InkWorkspace.Uwp.Consts
{
    public class System
    {
        public const string PersonalizeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
    }
}
