// Stand-in for UWPTypeFactory of Microsoft.Toolkit.Win32.UI.XamlHost: creates UWP XAML content by
// type name. It only runs on Windows.
using System;
using System.Linq;
using Windows.UI.Xaml;

namespace Microsoft.Toolkit.Win32.UI.XamlHost
{
    public static class UWPTypeFactory
    {
        /// <summary>
        /// Creates the named type from the loaded assemblies; null when none holds it.
        /// </summary>
        public static FrameworkElement CreateXamlContentByType(string typeName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(typeName))
                .FirstOrDefault(t => t != null);

            return type == null ? null : Activator.CreateInstance(type) as FrameworkElement;
        }
    }
}
