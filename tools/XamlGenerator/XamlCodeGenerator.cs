// What the Windows XAML markup compiler generates from each .xaml, which the .NET SDK does not have: the x:Class
// partial with its base, a field per x:Name, InitializeComponent (Application.LoadComponent, then FindName into the
// fields), Connect (the event hook-up, by x:ConnectionId, elements inside DataTemplates included), and for the
// program's Application its Main and the metadata provider that hands the loader the libraries' own types.
// Only code that compiles is written: a type or handler that cannot be found is reported as a warning against
// the .xaml and left out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace XamlGenerator
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlCodeGenerator : IIncrementalGenerator
    {
        static readonly DiagnosticDescriptor Unreadable = new DiagnosticDescriptor("XG0001", "XAML not read",
            "{0} could not be read: {1}", "XamlGenerator", DiagnosticSeverity.Warning, true);
        static readonly DiagnosticDescriptor NoType = new DiagnosticDescriptor("XG0002", "XAML type not found",
            "The type of element '{0}' was not found; its field and handlers are not generated", "XamlGenerator", DiagnosticSeverity.Warning, true);
        static readonly DiagnosticDescriptor NoHandler = new DiagnosticDescriptor("XG0003", "XAML handler not found",
            "'{0}' has no method '{1}' that can handle its event {2}", "XamlGenerator", DiagnosticSeverity.Warning, true);

        // The namespaces the default presentation namespace stands for in the Windows.UI.Xaml projection.
        static readonly string[] PresentationNamespaces =
        {
            "Windows.UI.Xaml.Controls", "Windows.UI.Xaml", "Windows.UI.Xaml.Shapes", "Windows.UI.Xaml.Documents",
            "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml.Data", "Windows.UI.Xaml.Media",
            "Windows.UI.Xaml.Media.Animation", "Windows.UI.Xaml.Media.Imaging", "Windows.UI.Xaml.Navigation",
        };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var xaml = context.AdditionalTextsProvider.Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase));
            var views = xaml
                .Combine(xaml.Collect())
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Combine(context.CompilationProvider);
            context.RegisterSourceOutput(views, (spc, v) => Generate(spc, v.Left.Left.Left, v.Left.Left.Right, v.Left.Right, v.Right));
        }

        /// <summary>The x:Class types this generator writes: those it names as field types even before their code-behind compiles.</summary>
        static HashSet<string> Views(IEnumerable<AdditionalText> files, Compilation compilation)
        {
            var views = new HashSet<string>();
            foreach (var file in files)
            {
                try
                {
                    var doc = XamlMarkup.Parse(file.GetText()?.ToString() ?? "");
                    string xClass = (string)doc.Root.Attribute(XamlMarkup.ClassAttribute);
                    if (xClass != null && (compilation.GetTypeByMetadataName(xClass) != null || Resolve(compilation, doc.Root) != null))
                        views.Add(xClass);
                }
                catch (XmlException) { }
            }
            return views;
        }

        static void Generate(SourceProductionContext spc, AdditionalText file, IEnumerable<AdditionalText> all, AnalyzerConfigOptionsProvider options, Compilation compilation)
        {
            string text = file.GetText(spc.CancellationToken)?.ToString();
            if (text == null) return;
            XDocument doc;
            try { doc = XamlMarkup.Parse(text); }
            catch (XmlException e) { spc.ReportDiagnostic(Diagnostic.Create(Unreadable, Location.None, file.Path, e.Message)); return; }

            string xClass = (string)doc.Root.Attribute(XamlMarkup.ClassAttribute);
            if (xClass == null) return;
            // Without its code-behind (out of the build) the class is made from the markup alone, as the markup
            // compiler does: base, fields and InitializeComponent, no handlers.
            var cls = compilation.GetTypeByMetadataName(xClass);
            var root = Resolve(compilation, doc.Root);
            if (cls == null && root == null) return;

            options.GetOptions(file).TryGetValue("build_metadata.AdditionalFiles.XamlPath", out string path);
            options.GlobalOptions.TryGetValue("build_property.OutputType", out string outputType);
            bool program = string.Equals(outputType, "WinExe", StringComparison.OrdinalIgnoreCase) || string.Equals(outputType, "Exe", StringComparison.OrdinalIgnoreCase);
            path = (path ?? System.IO.Path.GetFileName(file.Path)).Replace('\\', '/');
            string uri = program ? "ms-appx:///" + path : "ms-appx:///" + compilation.AssemblyName + "/" + path;

            var elements = XamlMarkup.Elements(doc);
            var fields = new StringBuilder();
            var finds = new StringBuilder();
            var connects = new StringBuilder();
            var seen = new HashSet<string>();
            HashSet<string> views = null;
            foreach (var el in elements)
            {
                var type = el == elements[0] ? root : Resolve(compilation, el.Node);
                if (el.Name != null && !el.InTemplate && el.Node.Name.NamespaceName != XamlMarkup.Xaml
                    && seen.Add(el.Name) && (cls == null || cls.GetMembers(el.Name).IsEmpty) && !(type != null && type.TypeKind == TypeKind.Class && IsApplication(type)))
                {
                    string typeName = type != null ? Name(type) : null;
                    if (typeName == null && (views = views ?? Views(all, compilation)).Contains(ClrName(el.Node)))
                        typeName = "global::" + ClrName(el.Node);
                    if (typeName == null) spc.ReportDiagnostic(Diagnostic.Create(NoType, Where(file, el.Node), el.Node.Name.LocalName));
                    else
                    {
                        string access = (string)el.Node.Attribute(XName.Get("FieldModifier", XamlMarkup.Xaml)) ?? "private";
                        fields.AppendLine($"        {access.ToLowerInvariant()} {typeName} {el.Name};");
                        finds.AppendLine($"            {el.Name} = ({typeName})this.FindName(\"{el.Name}\");");
                    }
                }
                var hooks = new StringBuilder();
                foreach (var attr in XamlMarkup.HandlerCandidates(el.Node))
                {
                    var ev = type == null || cls == null ? null : Members(type).OfType<IEventSymbol>().FirstOrDefault(e => e.Name == attr.Name.LocalName);
                    if (ev == null) continue;
                    string handler = attr.Value.Trim();
                    if (!Handles(compilation, cls, handler, ev))
                    {
                        spc.ReportDiagnostic(Diagnostic.Create(NoHandler, Where(file, el.Node), xClass, handler, attr.Name.LocalName));
                        continue;
                    }
                    hooks.AppendLine($"                ((global::{ev.ContainingType.ToDisplayString()})target).{ev.Name} += this.{handler};");
                }
                if (type == null && cls != null && XamlMarkup.HandlerCandidates(el.Node).Any() && el.Node.Name.NamespaceName != XamlMarkup.Presentation)
                    spc.ReportDiagnostic(Diagnostic.Create(NoType, Where(file, el.Node), el.Node.Name.LocalName));
                if (hooks.Length > 0)
                    connects.Append($"            case {el.Id}:\n{hooks}                break;\n");
            }

            bool application = root != null && IsApplication(root);
            string ns = xClass.Contains(".") ? xClass.Substring(0, xClass.LastIndexOf('.')) : null;
            var baseList = new List<string>();
            // The base the markup's root gives, where the code-behind names none.
            if (root != null && (cls == null || cls.BaseType != null && cls.BaseType.SpecialType == SpecialType.System_Object) && root.TypeKind == TypeKind.Class)
                baseList.Add(Name(root));
            if (connects.Length > 0) baseList.Add("global::Windows.UI.Xaml.Markup.IComponentConnector");
            var providers = application && program ? OtherProviders(compilation) : new List<string>();
            if (providers.Count > 0) baseList.Add("global::Windows.UI.Xaml.Markup.IXamlMetadataProvider");

            var s = new StringBuilder();
            s.AppendLine("// <auto-generated>Generated by XamlGenerator from " + path + "</auto-generated>");
            s.AppendLine("#pragma warning disable");
            if (ns != null) s.AppendLine("namespace " + ns + "\n{");
            // A class made from the markup alone is public, as x:Class makes it unless x:ClassModifier says otherwise.
            string modifier = cls != null ? "" : ((string)doc.Root.Attribute(XName.Get("ClassModifier", XamlMarkup.Xaml)) ?? "public").ToLowerInvariant() + " ";
            s.AppendLine($"    {modifier}partial class {xClass.Substring(xClass.LastIndexOf('.') + 1)}" + (baseList.Count > 0 ? " : " + string.Join(", ", baseList) : ""));
            s.AppendLine("    {");
            s.Append(fields);
            s.AppendLine("        private bool _contentLoaded;");
            s.AppendLine();
            s.AppendLine("        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(\"XamlGenerator\", \"1.0.0.0\")]");
            s.AppendLine("        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]");
            s.AppendLine("        public void InitializeComponent()");
            s.AppendLine("        {");
            s.AppendLine("            if (_contentLoaded)");
            s.AppendLine("                return;");
            s.AppendLine("            _contentLoaded = true;");
            s.AppendLine($"            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri(\"{uri}\"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.{(program ? "Application" : "Nested")});");
            s.Append(finds);
            s.AppendLine("        }");
            if (connects.Length > 0)
            {
                s.AppendLine();
                s.AppendLine("        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(\"XamlGenerator\", \"1.0.0.0\")]");
                s.AppendLine("        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]");
                s.AppendLine("        public void Connect(int connectionId, object target)");
                s.AppendLine("        {");
                s.AppendLine("            switch (connectionId)");
                s.AppendLine("            {");
                s.Append(connects);
                s.AppendLine("            }");
                s.AppendLine("            this._contentLoaded = true;");
                s.AppendLine("        }");
            }
            if (providers.Count > 0)
                s.Append(MetadataProvider(providers));
            s.AppendLine("    }");
            if (application && program)
                s.Append(ProgramMain("global::" + xClass));
            if (ns != null) s.AppendLine("}");
            spc.AddSource(xClass + ".g.cs", s.ToString());
        }

        /// <summary>The type an element names: a using:/clr-namespace: namespace, or the presentation namespaces.</summary>
        static INamedTypeSymbol Resolve(Compilation compilation, XElement e)
        {
            if (e.Name.NamespaceName == XamlMarkup.Presentation)
                return PresentationNamespaces.Select(n => compilation.GetTypeByMetadataName(n + "." + e.Name.LocalName)).FirstOrDefault(t => t != null);
            string name = ClrName(e);
            return name == null ? null : compilation.GetTypeByMetadataName(name);
        }

        /// <summary>The full name of an element in a using:/clr-namespace: namespace.</summary>
        static string ClrName(XElement e)
        {
            string xmlns = e.Name.NamespaceName, ns = null;
            if (xmlns.StartsWith("using:")) ns = xmlns.Substring("using:".Length);
            else if (xmlns.StartsWith("clr-namespace:")) ns = xmlns.Substring("clr-namespace:".Length).Split(';')[0];
            return ns == null ? null : ns + "." + e.Name.LocalName;
        }

        static bool IsApplication(INamedTypeSymbol type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.ToDisplayString() == "Windows.UI.Xaml.Application") return true;
            return false;
        }

        static IEnumerable<ISymbol> Members(INamedTypeSymbol type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var m in t.GetMembers()) yield return m;
        }

        /// <summary>Whether the view (or a base) has an accessible method that the event's delegate can take.</summary>
        static bool Handles(Compilation compilation, INamedTypeSymbol cls, string handler, IEventSymbol ev)
        {
            var invoke = (ev.Type as INamedTypeSymbol)?.DelegateInvokeMethod;
            if (invoke == null) return false;
            foreach (var m in Members(cls).OfType<IMethodSymbol>().Where(m => m.Name == handler && m.MethodKind == MethodKind.Ordinary))
            {
                if (!compilation.IsSymbolAccessibleWithin(m, cls) || m.Parameters.Length != invoke.Parameters.Length) continue;
                if (!m.ReturnsVoid || !invoke.ReturnsVoid) continue;
                bool fits = true;
                for (int i = 0; i < m.Parameters.Length && fits; i++)
                {
                    var c = compilation.ClassifyCommonConversion(invoke.Parameters[i].Type, m.Parameters[i].Type);
                    fits = m.Parameters[i].RefKind == RefKind.None && (c.IsIdentity || c.IsReference && c.IsImplicit);
                }
                if (fits) return true;
            }
            return false;
        }

        /// <summary>The public metadata providers of the referenced libraries (what XamlTypeInfo.g.cs makes public).</summary>
        static List<string> OtherProviders(Compilation compilation)
        {
            var iface = compilation.GetTypeByMetadataName("Windows.UI.Xaml.Markup.IXamlMetadataProvider");
            var found = new List<string>();
            if (iface == null) return found;
            foreach (var assembly in compilation.SourceModule.ReferencedAssemblySymbols)
                foreach (var type in Types(assembly.GlobalNamespace))
                    if (type.Name == "XamlMetaDataProvider" && type.DeclaredAccessibility == Accessibility.Public && !type.IsAbstract
                        && type.AllInterfaces.Contains(iface, SymbolEqualityComparer.Default)
                        && type.InstanceConstructors.Any(c => c.Parameters.IsEmpty && c.DeclaredAccessibility == Accessibility.Public))
                        found.Add(Name(type));
            return found;
        }

        static IEnumerable<INamedTypeSymbol> Types(INamespaceSymbol ns)
        {
            foreach (var t in ns.GetTypeMembers()) yield return t;
            foreach (var n in ns.GetNamespaceMembers())
                foreach (var t in Types(n)) yield return t;
        }

        static string MetadataProvider(List<string> providers)
        {
            var s = new StringBuilder();
            s.AppendLine();
            s.AppendLine("        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;");
            s.AppendLine("        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders");
            s.AppendLine("        {");
            s.AppendLine("            get");
            s.AppendLine("            {");
            s.AppendLine("                if (_otherProviders == null)");
            s.AppendLine("                {");
            s.AppendLine("                    _otherProviders = new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider>();");
            foreach (var p in providers)
                s.AppendLine($"                    _otherProviders.Add(new {p}());");
            s.AppendLine("                }");
            s.AppendLine("                return _otherProviders;");
            s.AppendLine("            }");
            s.AppendLine("        }");
            s.AppendLine();
            s.AppendLine("        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)");
            s.AppendLine("        {");
            s.AppendLine("            foreach (var provider in OtherProviders)");
            s.AppendLine("            {");
            s.AppendLine("                var xamlType = provider.GetXamlType(type);");
            s.AppendLine("                if (xamlType != null)");
            s.AppendLine("                    return xamlType;");
            s.AppendLine("            }");
            s.AppendLine("            return null;");
            s.AppendLine("        }");
            s.AppendLine();
            s.AppendLine("        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)");
            s.AppendLine("        {");
            s.AppendLine("            foreach (var provider in OtherProviders)");
            s.AppendLine("            {");
            s.AppendLine("                var xamlType = provider.GetXamlType(fullName);");
            s.AppendLine("                if (xamlType != null)");
            s.AppendLine("                    return xamlType;");
            s.AppendLine("            }");
            s.AppendLine("            return null;");
            s.AppendLine("        }");
            s.AppendLine();
            s.AppendLine("        public global::Windows.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()");
            s.AppendLine("        {");
            s.AppendLine("            return new global::Windows.UI.Xaml.Markup.XmlnsDefinition[0];");
            s.AppendLine("        }");
            return s.ToString();
        }

        static string ProgramMain(string app)
        {
            return "\n#if !DISABLE_XAML_GENERATED_MAIN\n"
                + "    public static class Program\n    {\n"
                + "        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(\"XamlGenerator\", \"1.0.0.0\")]\n"
                + "        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]\n"
                + "        [global::System.STAThreadAttribute]\n"
                + "        static void Main(string[] args)\n        {\n"
                + $"            global::Windows.UI.Xaml.Application.Start((p) => new {app}());\n"
                + "        }\n    }\n#endif\n";
        }

        static string Name(INamedTypeSymbol type)
        {
            return type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
        }

        static Location Where(AdditionalText file, XElement e)
        {
            var info = (IXmlLineInfo)e;
            var pos = new LinePosition(Math.Max(0, info.LineNumber - 1), Math.Max(0, info.LinePosition - 1));
            return Location.Create(file.Path, default(TextSpan), new LinePositionSpan(pos, pos));
        }
    }
}
