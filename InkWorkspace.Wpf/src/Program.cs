/*
 * Starts the workspace app or handles a notification activation passed as the first argument. With
 * no parsable URI, a named mutex decides whether this process runs the app or, if another process
 * already holds it, only writes the current time to OpenWorkspace.json in local app data. With a
 * URI, its host picks the rate-and-review or captured-file handler.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Windows.Management.Deployment;
using Windows.Services.Store;
using InkWorkspace.Uwp.Consts;
using InkWorkspace.Wpf.Helpers;
using System.Linq;
using Windows.Storage;
using System.Windows;
using Windows.System;

namespace InkWorkspace.Wpf
{
    public class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays reachable for the whole run of the app.
        /// </summary>
        private static Mutex _mutex;

        [STAThread]
        public static void Main(string[] args)
        {
            var uri = GetUri(args);

            if (uri == null)
            {
                TryRunWorkspace();
                return;
            }

            try
            {
                switch (uri.Host)
                {
                    case "rateapp":
                        HandleRateAndReviewNotificationCallback(uri.AbsolutePath);
                        break;
                    case "capturing":
                        HandleCapturingSavedNotification(uri.AbsolutePath);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
            // The handlers are async void, so Main cannot await them; this fixed wait gives their
            // awaited work time to finish before the process ends.
            Task.Delay(5000).GetAwaiter().GetResult();
        }

        private static void TryRunWorkspace()
        {
           // The first instance creates and owns the mutex, so the zero-timeout WaitOne below
           // returns true at once; a later instance gets false.
           _mutex = new Mutex(true, $"{Assembly.GetExecutingAssembly().ToString()}.{Product.Id}");

            if (_mutex.WaitOne(TimeSpan.Zero, true))
            {
                // Async void and not awaited, so package removal runs alongside app startup.
                RemoveFreeVersion();

                RunWorkspace();   

                _mutex.ReleaseMutex();
            }
            else
            {
                OpenWorkspace().Wait();
            }
        }

        private static async void RemoveFreeVersion()
        {
            if (!Product.IsProVersion)
            {
                return;
            }

            try
            {
                var manager = new PackageManager();
 
                // An empty user id queries packages for the current user.
                var package = manager.FindPackagesForUser(string.Empty).FirstOrDefault(x => x.Id.FamilyName == Apps.InkWorkspaceFamilyName);

                if (package != null)
                {
                    await manager.RemovePackageAsync(package.Id.FullName);
                }
            }
            catch
            {
            }
        }

        private static void RunWorkspace()
        {
            using (var app = new InkWorkspace.Uwp.App())
            {
                new App().Run();
            }
        }

        private static async Task OpenWorkspace()
        {
            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync("OpenWorkspace.json", CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(file, DateTime.Now.ToString());
        }

        private static async void HandleRateAndReviewNotificationCallback(string query)
        {
            // Substring checks, tested in this order; any other path opens the store review page.
            if (query.Contains("notnow"))
            {
                RateAndReviewHelper.PlanNewNotification();
                return;
            }

            if (query.Contains("nothanks"))
            {
                RateAndReviewHelper.MarkAsReviewed();
                return;
            }

            try
            {
                await Launcher.LaunchUriAsync(new Uri(@"ms-windows-store://review/?ProductId=" + Product.Id));
                RateAndReviewHelper.MarkAsReviewed();
            }
            catch
            {
                // Unknown error 
            }
        }

        private static void HandleCapturingSavedNotification(string query)
        {
            // Example: "/folder/shot.png" gives "shot.png" and shows it in its folder, while
            // "/shot.png" opens the file directly.
            var queryParts = query.Split("/").ToList();
            var filePath = queryParts.Last();

            if (query.Contains("/folder/"))
            {
                CapturingFolderHelper.ShowFileInFolder(filePath);
                return;
            }

            CapturingFolderHelper.OpenFile(filePath);
        }

        private static Uri GetUri(string[] args)
        {
            if (args.Length == 0)
            {
                return null;
            }

            // Relative strings parse too, but reading Host on a relative Uri throws, and Main's
            // catch swallows that.
            var result = Uri.TryCreate(args[0], UriKind.RelativeOrAbsolute, out Uri uri);

            return result ? uri : null;
        }
    }
}
