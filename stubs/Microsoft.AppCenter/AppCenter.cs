// Stand-in for AppCenter of Microsoft.AppCenter, an analytics service that cannot be had here:
// starting it records nothing and sends nothing.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Accepts the app secret and the service types to start; does nothing with them.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
