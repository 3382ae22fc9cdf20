// Stand-in for XamlApplication of Microsoft.Toolkit.Win32.UI.XamlHost: the UWP Application of a
// desktop process that hosts XAML Islands. Plain code over the Windows SDK's WindowsXamlManager;
// it only runs on Windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Markup;

namespace Microsoft.Toolkit.Win32.UI.XamlHost
{
    /// <summary>
    /// Starts the XAML framework on the creating thread and answers type lookups from the metadata
    /// providers that the XAML compiler wrote into the loaded assemblies.
    /// </summary>
    public class XamlApplication : Application, IXamlMetadataProvider, IDisposable
    {
        private readonly List<IXamlMetadataProvider> _providers;
        private WindowsXamlManager _xamlManager;

        public XamlApplication()
        {
            _providers = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(GetLoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IXamlMetadataProvider).IsAssignableFrom(t)
                    && !typeof(XamlApplication).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (IXamlMetadataProvider)Activator.CreateInstance(t))
                .ToList();

            _xamlManager = WindowsXamlManager.InitializeForCurrentThread();
        }

        public IXamlType GetXamlType(Type type)
        {
            return _providers.Select(p => p.GetXamlType(type)).FirstOrDefault(t => t != null);
        }

        public IXamlType GetXamlType(string fullName)
        {
            return _providers.Select(p => p.GetXamlType(fullName)).FirstOrDefault(t => t != null);
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            return _providers.SelectMany(p => p.GetXmlnsDefinitions()).ToArray();
        }

        public void Dispose()
        {
            _xamlManager?.Dispose();
            _xamlManager = null;
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
