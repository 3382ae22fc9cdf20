/*
 * Looks up the first name of a locally authenticated local user, returning an empty string when no
 * name is found or when any step throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.System;

namespace InkWorkspace.Uwp.Services
{
    public class UserService
    {
        public static async Task<string> GetUserFirstName()
        {
            try
            {
                var users = await User.FindAllAsync();
                // Takes the first matching user. If none matches, user is null, the next call
                // throws, and the catch returns an empty string.
                var user = users.Where(p => p.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated && p.Type == UserType.LocalUser).FirstOrDefault();
                var firstName = (string)await user.GetPropertyAsync(KnownUserProperties.FirstName);
                if (string.IsNullOrEmpty(firstName))
                    return string.Empty;

                return firstName;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
