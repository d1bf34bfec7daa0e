// The reading of a .xaml file shared by the source generator (XamlCodeGenerator.cs) and by the build task
// below, which XamlGenerator.targets compiles inline: both number the object elements the same way, so the
// x:ConnectionId the task writes into the markup is the case the generated Connect method hooks up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
#if !GENERATOR
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
#endif

namespace XamlGenerator
{
    /// <summary>An object element of a .xaml file (property elements such as Grid.RowDefinitions are not counted).</summary>
    public sealed class XamlElement
    {
        /// <summary>Its place in document order, from 1: the element's connection id.</summary>
        public int Id;
        public XElement Node;
        /// <summary>Inside a DataTemplate/ControlTemplate/ItemsPanelTemplate: made anew for each item, so no field.</summary>
        public bool InTemplate;
        /// <summary>x:Name or Name.</summary>
        public string Name;
    }

    public static class XamlMarkup
    {
        public const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        public const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        public static readonly XName ClassAttribute = XName.Get("Class", Xaml);
        public static readonly XName ConnectionIdAttribute = XName.Get("ConnectionId", Xaml);
        static readonly Regex Identifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        public static XDocument Parse(string text)
        {
            return XDocument.Parse(text, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
        }

        public static List<XamlElement> Elements(XDocument doc)
        {
            var list = new List<XamlElement>();
            foreach (var e in doc.Root.DescendantsAndSelf())
            {
                if (e.Name.LocalName.Contains(".")) continue;
                list.Add(new XamlElement
                {
                    Id = list.Count + 1,
                    Node = e,
                    InTemplate = e.Ancestors().Any(IsTemplate),
                    Name = (string)e.Attribute(XName.Get("Name", Xaml)) ?? (string)e.Attribute("Name"),
                });
            }
            return list;
        }

        static bool IsTemplate(XElement e)
        {
            return e.Name.NamespaceName == Presentation && e.Name.LocalName.EndsWith("Template");
        }

        /// <summary>Attributes that may hook an event: a plain member name whose value is a method name.</summary>
        public static IEnumerable<XAttribute> HandlerCandidates(XElement e)
        {
            return e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None
                && !a.Name.LocalName.Contains(".") && a.Name.LocalName != "Name" && Identifier.IsMatch(a.Value.Trim()));
        }

        /// <summary>
        /// The markup Application.LoadComponent is given, as the markup compiler writes it: each event attribute
        /// taken out and its element marked with x:ConnectionId, through which the loader calls Connect.
        /// </summary>
        public static string Strip(string text, Func<XAttribute, bool> isHandler)
        {
            var doc = Parse(text);
            foreach (var el in Elements(doc))
            {
                var events = HandlerCandidates(el.Node).Where(isHandler).ToList();
                if (events.Count == 0) continue;
                foreach (var a in events) a.Remove();
                el.Node.SetAttributeValue(ConnectionIdAttribute, el.Id);
            }
            return doc.ToString(SaveOptions.DisableFormatting);
        }
    }

#if !GENERATOR
    /// <summary>
    /// Writes the markup of each view to OutputDirectory/XamlPath. A handler is a method declared in a file that
    /// declares the view's class, the class of its root element, or (following their base lists) a base of these;
    /// one without parameters only for an attribute named as an event declared in the sources (as the Windows
    /// events all pass parameters, a handler without them can only take such an event).
    /// </summary>
    public class XamlMarkupTask : Task
    {
        [Required] public ITaskItem[] Markup { get; set; }
        public ITaskItem[] Sources { get; set; }
        [Required] public string OutputDirectory { get; set; }

        public override bool Execute()
        {
            var methods = new Dictionary<string, HashSet<string>>();
            var bases = new Dictionary<string, HashSet<string>>();
            var declaration = new Regex(@"\bvoid\s+(\w+)\s*\(\s*([^)\s]?)");
            var eventDeclaration = new Regex(@"\bevent\s+[\w.<>]+\s+(\w+)\s*[;{]");
            var events = new HashSet<string>();
            var classes = new Regex(@"\bclass\s+(\w+)(?:<[^>]*>)?\s*(?::\s*(?:global::)?([\w.]+))?");
            foreach (var source in Sources ?? new ITaskItem[0])
            {
                string text = File.ReadAllText(source.ItemSpec);
                // A method without parameters is kept as "Name()".
                var declared = declaration.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value + (m.Groups[2].Length > 0 ? "" : "()")).ToList();
                events.UnionWith(eventDeclaration.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value));
                foreach (Match c in classes.Matches(text))
                {
                    string name = c.Groups[1].Value;
                    if (!methods.ContainsKey(name)) { methods[name] = new HashSet<string>(); bases[name] = new HashSet<string>(); }
                    methods[name].UnionWith(declared);
                    if (c.Groups[2].Success) bases[name].Add(c.Groups[2].Value.Split('.').Last());
                }
            }
            foreach (var item in Markup)
            {
                string text = File.ReadAllText(item.ItemSpec);
                var root = XamlMarkup.Parse(text).Root;
                var chain = new List<string> { root.Name.LocalName };
                string xClass = (string)root.Attribute(XamlMarkup.ClassAttribute);
                if (xClass != null) chain.Add(xClass.Split('.').Last());
                for (int i = 0; i < chain.Count; i++)
                    if (bases.ContainsKey(chain[i]))
                        chain.AddRange(bases[chain[i]].Where(b => !chain.Contains(b)));
                var handlers = new HashSet<string>(chain.Where(methods.ContainsKey).SelectMany(c => methods[c]));

                string target = Path.Combine(OutputDirectory, item.GetMetadata("XamlPath"));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                string markup = XamlMarkup.Strip(text, a => handlers.Contains(a.Value.Trim())
                    || events.Contains(a.Name.LocalName) && handlers.Contains(a.Value.Trim() + "()"));
                if (!File.Exists(target) || File.ReadAllText(target) != markup) File.WriteAllText(target, markup);
            }
            return true;
        }
    }
#endif
}
