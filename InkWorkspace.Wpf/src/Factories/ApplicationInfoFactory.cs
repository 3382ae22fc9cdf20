/*
 * Builds ApplicationInfo records either from an installed package's app list entry or from a
 * shortcut file. For package entries, it first tries a logo file named in the package's
 * AppxManifest.xml, checking size- and scale-qualified variants. Only if that finds nothing does
 * it ask the entry for a 310x310 logo stream, which ImageHelper measures and crops. Entries listed
 * in UnwantedApps, and entries with no logo from either source, give null. Shortcut entries copy
 * the target, arguments and icon path, then let the record load its own logo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using static InkWorkspace.Uwp.Consts.Apps;
using InkWorkspace.Uwp.Models;
using InkWorkspace.Wpf.Helpers;
using InkWorkspace.Wpf.Models;

namespace InkWorkspace.Wpf.Factories
{
    public class ApplicationInfoFactory
    {
        public static async Task<ApplicationInfo> Create(Package package, AppListEntry entry)
        {
            // Excluded ids return before any file or stream is touched, so callers must handle a
            // null result.
            if (UnwantedApps.Contains(entry.AppUserModelId))
                return null;

            // A logo found through the manifest is always reported as cropped; only the stream
            // fallback can set this to false.
            var isCropped = true;

            var logo = GetLogo(package.InstalledPath, entry.AppUserModelId);
            if (logo == null)
            {
                // fallback if can't get manifest logo
                (logo, isCropped) = await GetLogo(entry);

                if (logo == null)
                    return null;
            }

            return new ApplicationInfo()
            {
                ApplicationId = entry.AppUserModelId,
                DisplayName = entry.DisplayInfo.DisplayName,
                FullName = package.Id.FullName,
                Logo = logo,
                IsCropped = isCropped
            };
        }

        public static async Task<ApplicationInfo> Create(FileInfo fileInfo, ShortcutInfo shortcutInfo)
        {
            // The display name is the file name with its extension removed, for example
            // "Editor.lnk" becomes "Editor".
            var application = new ApplicationInfo()
            {
                Arguments = shortcutInfo.Arguments,
                DisplayName = fileInfo.Name.Replace(fileInfo.Extension, string.Empty),
                ExePath = shortcutInfo.TargetPath,
                IconCustomPath = shortcutInfo.IconPath,
                IsCropped = true,
            };

            // The logo is loaded by the record itself from the path fields set above, so they must
            // be filled in first.
            await application.LoadLogo();

            return application;
        }

        /// <summary>
        /// Turns the manifest path into a bitmap. An empty path or any exception, such as a
        /// malformed URI, gives null, which makes Create use the stream fallback.
        /// </summary>
        private static BitmapImage GetLogo(string installedPath, string entryId)
        {
            try
            {
                var logoPath = GetLogoPath(installedPath, entryId);
                if (string.IsNullOrEmpty(logoPath))
                    return null;

                return new BitmapImage(new Uri(logoPath));
            }
            catch
            {
                return null;
            }
        }

        // in case we can't get logo from manifest file
        private static async Task<(BitmapImage logo, bool isCropped)> GetLogo(AppListEntry entry)
        {
            RandomAccessStreamReference logoStreamReference = null;
            var bitmapImage = new BitmapImage();

            try
            {
                // Both an exception here and a null reference count as having no logo, and both
                // return null with IsCropped left true.
                logoStreamReference = entry.DisplayInfo.GetLogo(new Windows.Foundation.Size(310, 310));
            }
            catch
            {
                return (null, true);
            }

            if (logoStreamReference == null)
                return (null, true);

            try
            {
                using (var stream = await logoStreamReference.OpenReadAsync())
                {
                    // The same stream is read three times: by the BitmapImage, the WriteableBitmap
                    // and the crop. Each Seek(0) rewinds it so the next reader does not start at
                    // the end. The BitmapImage is decoded first only to get the pixel size for the
                    // WriteableBitmap.
                    bitmapImage.SetSource(stream);
                    stream.Seek(0);

                    var writeableBitmap = new WriteableBitmap(bitmapImage.PixelWidth, bitmapImage.PixelHeight);
                    writeableBitmap.SetSource(stream);
                    stream.Seek(0);
                    // ImageHelper decides both the crop rectangle and the flag, and the flag is
                    // passed back to Create along with the cropped image.
                    var (rect, isCropped) = ImageHelper.GetCroppingRect(writeableBitmap);

                    return (await ImageHelper.CropImage(stream, rect, isCropped), isCropped);
                }
            }
            catch { return (null, true); }
        }

        private static string GetLogoPath(string installationPath, string entryId)
        {
            // Every failure while finding or parsing the manifest, including a missing node or
            // attribute, ends in the catch and gives null.
            var manifestPath = Path.Combine(installationPath, "AppxManifest.xml");

            try
            {
                if (!File.Exists(manifestPath))
                    return null;

                var manifest = File.ReadAllText(manifestPath);
                var doc = new XmlDocument();

                doc.LoadXml(manifest);

                var applicationNodes = doc.GetElementsByTagName("Application");

                if (applicationNodes.Count == 0)
                    return null;

                // The text after the '!' in the AppUserModelId is matched against each Application
                // element's Id, for example "Family_hash!App" gives "App".
                var applicationNode = GetNodes(applicationNodes)
                                        .FirstOrDefault(x => x.Attributes.GetNamedItem("Id").Value == entryId.Split('!')[1]);

                var visualElementsNode = GetNodes(applicationNode.ChildNodes)
                                        .FirstOrDefault(x => x.Name == "uap:VisualElements");

                if (visualElementsNode == null)
                    return null;


                //Square44x44Logo

                var nodeValue = visualElementsNode.Attributes.GetNamedItem("Square44x44Logo").Value;
                // The attribute holds a path relative to the install folder. Each variant is made
                // by replacing ".png" in it, for example "Assets\Logo.png" becomes
                // "Assets\Logo.targetsize-48_altform-unplated.png". The candidates are tried in
                // this order: unplated 48 and 60 (in both qualifier orders), plain targetsize 48
                // and 60, scale-200, scale-100, and finally the unqualified file. The first one
                // that exists is returned.
                var basePath = Path.Combine(installationPath, nodeValue);


                //check if we can get a zoomed image

                var variantPath = basePath.Replace(".png", ".targetsize-48_altform-unplated.png");
                if (File.Exists(variantPath))
                    return variantPath;

                variantPath = basePath.Replace(".png", ".altform-unplated_targetsize-48.png");
                if (File.Exists(variantPath))
                    return variantPath;


                var variantPath60 = basePath.Replace(".png", ".targetsize-60_altform-unplated.png");
                if (File.Exists(variantPath60))
                    return variantPath60;

                variantPath60 = basePath.Replace(".png", ".altform-unplated_targetsize-60.png");
                if (File.Exists(variantPath60))
                    return variantPath60;

                // if we can't get the zommed one just pick the standard resolution
                var variantStandard = basePath.Replace(".png", ".targetsize-48.png");
                if (File.Exists(variantStandard))
                    return variantStandard;

                var variantStandard60 = basePath.Replace(".png", ".targetsize-60.png");
                if (File.Exists(variantStandard60))
                    return variantStandard60;

                var variant200 = basePath.Replace(".png", ".scale-200.png");
                if (File.Exists(variant200))
                    return variant200;

                var variant100 = basePath.Replace(".png", ".scale-100.png");
                if (File.Exists(variant100))
                    return variant100;

                if (File.Exists(basePath))
                    return basePath;

                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// XmlNodeList is not generic, so its nodes are copied into a List so that LINQ's
        /// FirstOrDefault can search them.
        /// </summary>
        private static List<XmlNode> GetNodes(XmlNodeList xmlNodeList)
        {
            var nodes = new List<XmlNode>();
            foreach (XmlNode x in xmlNodeList)
            {
                nodes.Add(x);
            }
            return nodes;
        }
    }
}
