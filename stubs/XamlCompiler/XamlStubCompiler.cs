// Compile-only stand-in for the UWP XAML compiler's code generation (see XamlCompiler.targets).
// It reads the referenced assemblies by reflection only to learn which attributes are events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class XamlStubCompiler : Task
{
    private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
    private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

    private static readonly string[] PresentationClrNamespaces =
    {
        "Windows.UI.Xaml.Controls", "Windows.UI.Xaml", "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml.Media",
        "Windows.UI.Xaml.Media.Animation", "Windows.UI.Xaml.Media.Imaging", "Windows.UI.Xaml.Media.Media3D",
        "Windows.UI.Xaml.Shapes", "Windows.UI.Xaml.Documents", "Windows.UI.Xaml.Input", "Windows.UI.Xaml.Navigation",
        "Windows.UI.Xaml.Automation",
    };

    private static readonly Regex Identifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

    [Required] public ITaskItem[] Pages { get; set; }
    [Required] public ITaskItem[] References { get; set; }
    [Required] public string OutputDirectory { get; set; }
    [Output] public ITaskItem[] GeneratedFiles { get; set; }

    private readonly List<Assembly> _assemblies = new List<Assembly>();

    public override bool Execute()
    {
        var directories = References.Select(r => Path.GetDirectoryName(r.GetMetadata("FullPath"))).Distinct().ToList();
        ResolveEventHandler resolve = (sender, args) =>
        {
            var name = new AssemblyName(args.Name).Name + ".dll";
            var path = directories.Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists);
            return path == null ? null : Assembly.LoadFrom(path);
        };
        AppDomain.CurrentDomain.AssemblyResolve += resolve;
        try
        {
            foreach (var reference in References)
            {
                var fileName = Path.GetFileName(reference.ItemSpec);
                if (fileName.StartsWith("Microsoft.Windows.UI.Xaml") || fileName.StartsWith("Microsoft.UI.Xaml")
                    || fileName.StartsWith("Microsoft.Toolkit"))
                {
                    _assemblies.Add(Assembly.LoadFrom(reference.GetMetadata("FullPath")));
                }
            }

            var documents = Pages.Select(p => (Item: p, Document: XDocument.Load(p.GetMetadata("FullPath"))))
                .Where(d => d.Document.Root.Attribute(XName.Get("Class", XamlNamespace)) != null).ToList();
            Directory.CreateDirectory(OutputDirectory);
            var generated = new List<ITaskItem>();
            foreach (var (item, document) in documents)
            {
                var path = Path.Combine(OutputDirectory, item.ItemSpec.Replace('\\', '_').Replace('/', '_') + ".g.cs");
                var code = Generate(item.ItemSpec.Replace('\\', '/'), document);
                if (!File.Exists(path) || File.ReadAllText(path) != code)
                {
                    File.WriteAllText(path, code);
                }
                generated.Add(new TaskItem(path));
            }
            GeneratedFiles = generated.ToArray();
        }
        finally
        {
            AppDomain.CurrentDomain.AssemblyResolve -= resolve;
        }
        return !Log.HasLoggedErrors;
    }

    private string Generate(string xamlPath, XDocument document)
    {
        var root = document.Root;
        var fullClassName = root.Attribute(XName.Get("Class", XamlNamespace)).Value;
        var separator = fullClassName.LastIndexOf('.');

        var fields = new StringBuilder();
        var handlers = new StringBuilder();
        foreach (var element in root.DescendantsAndSelf())
        {
            if (element.Name.LocalName.Contains('.') || element.Name.NamespaceName == XamlNamespace)
            {
                continue;
            }

            var typeName = TypeName(element);
            var name = element.Attribute(XName.Get("Name", XamlNamespace)) ?? element.Attribute("Name");
            if (name != null && element != root && !element.Ancestors().Any(a => a.Name.LocalName.EndsWith("Template")))
            {
                var modifier = element.Attribute(XName.Get("FieldModifier", XamlNamespace))?.Value.ToLowerInvariant() ?? "private";
                fields.AppendLine($"        {modifier} global::{typeName} {name.Value};");
            }

            foreach (var attribute in element.Attributes())
            {
                if (attribute.Name.NamespaceName != "" || attribute.Name.LocalName.Contains('.')
                    || !Identifier.IsMatch(attribute.Value) || !HasEvent(typeName, attribute.Name.LocalName))
                {
                    continue;
                }
                var target = element == root ? "this" : $"((global::{typeName})null)";
                handlers.AppendLine($"            {target}.{attribute.Name.LocalName} += {attribute.Value};");
            }
        }

        return $@"// <auto-generated>Written by the compile-only XAML stand-in (stubs/XamlCompiler) from {xamlPath}.</auto-generated>
#pragma warning disable
namespace {fullClassName.Substring(0, separator)}
{{
    partial class {fullClassName.Substring(separator + 1)} : global::{TypeName(root)}, global::Windows.UI.Xaml.Markup.IComponentConnector, global::Windows.UI.Xaml.Markup.IComponentConnector2
    {{
{fields}
        public void InitializeComponent()
        {{
        }}

        public void Connect(int connectionId, object target)
        {{
        }}

        public global::Windows.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
        {{
            return null;
        }}

        private void XamlStubCheckEventHandlers()
        {{
{handlers}        }}
    }}
}}
";
    }

    /// <summary>
    /// The CLR name of an element: "using:" namespaces map directly, the presentation namespace
    /// to the first Windows.UI.Xaml namespace whose referenced assembly holds the type.
    /// </summary>
    private string TypeName(XElement element)
    {
        var ns = element.Name.NamespaceName;
        var name = element.Name.LocalName;
        if (ns.StartsWith("using:"))
        {
            return ns.Substring("using:".Length) + "." + name;
        }
        if (ns == PresentationNamespace)
        {
            foreach (var clrNamespace in PresentationClrNamespaces)
            {
                if (FindType(clrNamespace + "." + name) != null)
                {
                    return clrNamespace + "." + name;
                }
            }
        }
        Log.LogWarning($"XAML stand-in: type {ns}:{name} is not known; assuming Windows.UI.Xaml.Controls.");
        return "Windows.UI.Xaml.Controls." + name;
    }

    private Type FindType(string fullName)
    {
        return _assemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
    }

    private bool HasEvent(string typeName, string eventName)
    {
        var type = FindType(typeName);
        return type != null && type.GetEvents().Any(e => e.Name == eventName);
    }
}
