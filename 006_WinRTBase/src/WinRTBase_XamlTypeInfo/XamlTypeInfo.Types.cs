/*
 * Serves this library's XAML type information to the loader: XamlMetaDataProvider answers lookups
 * by CLR type or by full name through one XamlTypeInfoProvider, which it makes on first use.
 * XamlUserType and XamlMember only carry what is filled into them: names, a base type, delegates
 * for making instances, adding list items and reading and writing properties, plus short member
 * names and enum values. Member and property-type lookups go back through the provider by name
 * when asked, so the types refer to each other by name. The Add… and Set… methods must run before
 * the loader asks; until then GetMember returns null and CreateFromString throws.
 */
#pragma warning disable 1591

// The half of the markup compiler's type information that XamlTypeInfo.g.cs calls: the public metadata provider
// through which the program's Application hands the XAML loader this library's types, and the type and member
// descriptions the provider builds.
namespace WinRTBase.WinRTBase_XamlTypeInfo
{
    /// <summary>The library's types for the XAML loader; the program's Application asks it for what it lacks.</summary>
    public sealed class XamlMetaDataProvider : global::Windows.UI.Xaml.Markup.IXamlMetadataProvider
    {
        /// <summary>
        /// Null until the first lookup; Provider makes it then, and every later lookup reuses the
        /// same instance.
        /// </summary>
        private XamlTypeInfoProvider _provider;

        private XamlTypeInfoProvider Provider
        {
            get
            {
                if (_provider == null)
                {
                    _provider = new XamlTypeInfoProvider();
                }
                return _provider;
            }
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type)
        {
            return Provider.GetXamlTypeByType(type);
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(string fullName)
        {
            return Provider.GetXamlTypeByName(fullName);
        }

        public global::Windows.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions()
        {
            // No namespace definitions: an empty array, never null.
            return new global::Windows.UI.Xaml.Markup.XmlnsDefinition[0];
        }
    }

    /// <summary>
    /// A platform type: only its name and its CLR type are known here, the loader knows the rest itself,
    /// so the other members are never asked of it.
    /// </summary>
    internal class XamlSystemBaseType : global::Windows.UI.Xaml.Markup.IXamlType
    {
        private string _fullName;
        private global::System.Type _underlyingType;

        public XamlSystemBaseType(string fullName, global::System.Type underlyingType)
        {
            _fullName = fullName;
            _underlyingType = underlyingType;
        }

        public string FullName { get { return _fullName; } }

        public global::System.Type UnderlyingType { get { return _underlyingType; } }

        /// <summary>
        /// Each member past the two names throws NotImplementedException; XamlUserType overrides
        /// every one of them.
        /// </summary>
        public virtual global::Windows.UI.Xaml.Markup.IXamlType BaseType { get { throw new global::System.NotImplementedException(); } }
        public virtual global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty { get { throw new global::System.NotImplementedException(); } }
        public virtual global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name) { throw new global::System.NotImplementedException(); }
        public virtual bool IsArray { get { throw new global::System.NotImplementedException(); } }
        public virtual bool IsCollection { get { throw new global::System.NotImplementedException(); } }
        public virtual bool IsConstructible { get { throw new global::System.NotImplementedException(); } }
        public virtual bool IsDictionary { get { throw new global::System.NotImplementedException(); } }
        public virtual bool IsMarkupExtension { get { throw new global::System.NotImplementedException(); } }
        public virtual bool IsBindable { get { throw new global::System.NotImplementedException(); } }
        public virtual global::Windows.UI.Xaml.Markup.IXamlType ItemType { get { throw new global::System.NotImplementedException(); } }
        public virtual global::Windows.UI.Xaml.Markup.IXamlType KeyType { get { throw new global::System.NotImplementedException(); } }
        public virtual object ActivateInstance() { throw new global::System.NotImplementedException(); }
        public virtual void AddToMap(object instance, object key, object item) { throw new global::System.NotImplementedException(); }
        public virtual void AddToVector(object instance, object item) { throw new global::System.NotImplementedException(); }
        public virtual void RunInitializer() { throw new global::System.NotImplementedException(); }
        public virtual object CreateFromString(string input) { throw new global::System.NotImplementedException(); }
    }

    /// <summary>A type of this library (or a list or enum it uses), described by XamlTypeInfoProvider.CreateXamlType.</summary>
    internal class XamlUserType : XamlSystemBaseType
    {
        private XamlTypeInfoProvider _provider;
        private global::Windows.UI.Xaml.Markup.IXamlType _baseType;
        /// <summary>
        /// Short member name to long name "FullName.shortName", filled by AddMemberName; stays null
        /// for a type with no members, which makes GetMember return null.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<string, string> _memberNames;
        /// <summary>
        /// Enum name to value, filled by AddEnumValue; null for a type that is not an enum, and
        /// then CreateFromString throws for any input.
        /// </summary>
        private global::System.Collections.Generic.Dictionary<string, object> _enumValues;

        public XamlUserType(XamlTypeInfoProvider provider, string fullName, global::System.Type fullType, global::Windows.UI.Xaml.Markup.IXamlType baseType)
            : base(fullName, fullType)
        {
            _provider = provider;
            _baseType = baseType;
        }

        /// <summary>Makes an instance (the provider's Activate_N_Type).</summary>
        public global::System.Func<object> Activator { get; set; }

        /// <summary>Adds an item to an instance that is a list (the provider's VectorAdd_N_List).</summary>
        public global::System.Action<object, object> CollectionAdd { get; set; }

        public override global::Windows.UI.Xaml.Markup.IXamlType BaseType { get { return _baseType; } }
        public override bool IsArray { get { return false; } }
        /// <summary>
        /// Both flags come from whether the delegates were filled in, so they tell the loader
        /// whether AddToVector and ActivateInstance can be used on this type.
        /// </summary>
        public override bool IsCollection { get { return CollectionAdd != null; } }
        public override bool IsConstructible { get { return Activator != null; } }
        public override bool IsDictionary { get { return false; } }
        public override bool IsMarkupExtension { get { return false; } }
        public override bool IsBindable { get { return false; } }
        public override global::Windows.UI.Xaml.Markup.IXamlMember ContentProperty { get { return null; } }
        public override global::Windows.UI.Xaml.Markup.IXamlType ItemType { get { return null; } }
        public override global::Windows.UI.Xaml.Markup.IXamlType KeyType { get { return null; } }

        public override global::Windows.UI.Xaml.Markup.IXamlMember GetMember(string name)
        {
            string longName;
            // The short name is turned into the long name the provider keys members by: "Text" on
            // "A.B" is looked up as "A.B.Text". An unknown name gives null rather than an
            // exception.
            if (_memberNames != null && _memberNames.TryGetValue(name, out longName))
            {
                return _provider.GetMemberByLongName(longName);
            }
            return null;
        }

        public override object ActivateInstance()
        {
            return Activator();
        }

        public override void AddToMap(object instance, object key, object item)
        {
            throw new global::System.NotSupportedException(FullName + " is not a dictionary");
        }

        public override void AddToVector(object instance, object item)
        {
            CollectionAdd(instance, item);
        }

        public override void RunInitializer()
        {
            // Runs the underlying type's static constructor if it has not run yet, so its static
            // fields are set before the loader uses the type.
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle);
        }

        /// <summary>An enum value from markup: names (any case) or numbers, several joined by commas for flags.</summary>
        public override object CreateFromString(string input)
        {
            // Only a type given enum values can be made from a string.
            if (_enumValues == null)
            {
                throw new global::System.ArgumentException(input, FullName);
            }
            int value = 0;
            // Each comma part is resolved on its own and OR-ed into value. With Red = 1 and Blue =
            // 2, "Red, blue, 4" gives 1, then 2 through the case-insensitive scan, then 4 parsed
            // as a number: 1 | 2 | 4 = 7. An empty input splits into one empty part, which matches
            // nothing and throws.
            foreach (string part in input.Split(','))
            {
                string name = part.Trim();
                object partValue;
                // An exact match is tried first; only on a miss are the names scanned ignoring
                // case, and the first hit in dictionary order wins.
                if (!_enumValues.TryGetValue(name, out partValue))
                {
                    foreach (var pair in _enumValues)
                    {
                        if (string.Equals(pair.Key, name, global::System.StringComparison.OrdinalIgnoreCase))
                        {
                            partValue = pair.Value;
                            break;
                        }
                    }
                }
                int partNumber;
                if (partValue != null)
                {
                    // Every enum value is brought to int before combining, and the total is turned
                    // back into the enum at the end.
                    value |= global::System.Convert.ToInt32(partValue);
                }
                else if (int.TryParse(name, out partNumber))
                {
                    value |= partNumber;
                }
                else
                {
                    // Neither a known name nor an integer: the whole input is the message and the
                    // type name the parameter name.
                    throw new global::System.ArgumentException(input, FullName);
                }
            }
            // The combined int need not equal a single declared value; Enum.ToObject accepts any
            // number.
            return global::System.Enum.ToObject(UnderlyingType, value);
        }

        public void AddMemberName(string shortName)
        {
            if (_memberNames == null)
            {
                _memberNames = new global::System.Collections.Generic.Dictionary<string, string>();
            }
            // Dictionary.Add throws ArgumentException if the same short name is added twice.
            _memberNames.Add(shortName, FullName + "." + shortName);
        }

        public void AddEnumValue(string name, object value)
        {
            if (_enumValues == null)
            {
                _enumValues = new global::System.Collections.Generic.Dictionary<string, object>();
            }
            // A name added twice throws ArgumentException, as with member names.
            _enumValues.Add(name, value);
        }
    }

    /// <summary>A property of a user type, read and written through the provider's get_N/set_N methods.</summary>
    internal class XamlMember : global::Windows.UI.Xaml.Markup.IXamlMember
    {
        private XamlTypeInfoProvider _provider;
        private string _name;
        /// <summary>
        /// Only the name of the property's type is kept; Type resolves it through the provider on
        /// every read.
        /// </summary>
        private string _typeName;
        /// <summary>
        /// Stays null unless SetTargetTypeName is called.
        /// </summary>
        private string _targetTypeName;
        /// <summary>
        /// The three flags start false and are only ever switched on by their Set… methods; nothing
        /// turns them off again.
        /// </summary>
        private bool _isAttachable;
        private bool _isDependencyProperty;
        private bool _isReadOnly;

        public XamlMember(XamlTypeInfoProvider provider, string name, string typeName)
        {
            _provider = provider;
            _name = name;
            _typeName = typeName;
        }

        public global::System.Func<object, object> Getter { get; set; }

        public global::System.Action<object, object> Setter { get; set; }

        public string Name { get { return _name; } }

        /// <summary>
        /// Resolved by name at each access, so a type the provider cannot find shows up here and
        /// not when the member is built.
        /// </summary>
        public global::Windows.UI.Xaml.Markup.IXamlType Type { get { return _provider.GetXamlTypeByName(_typeName); } }

        /// <summary>For an attached property: the type it is set on.</summary>
        public global::Windows.UI.Xaml.Markup.IXamlType TargetType { get { return _provider.GetXamlTypeByName(_targetTypeName); } }

        public bool IsAttachable { get { return _isAttachable; } }

        public bool IsDependencyProperty { get { return _isDependencyProperty; } }

        public bool IsReadOnly { get { return _isReadOnly; } }

        public void SetTargetTypeName(string targetTypeName)
        {
            _targetTypeName = targetTypeName;
        }

        public void SetIsAttachable()
        {
            _isAttachable = true;
        }

        public void SetIsDependencyProperty()
        {
            _isDependencyProperty = true;
        }

        public void SetIsReadOnly()
        {
            _isReadOnly = true;
        }

        public object GetValue(object instance)
        {
            // A member built without a Getter fails here with InvalidOperationException naming the
            // method, not with a null delegate call.
            if (Getter == null)
            {
                throw new global::System.InvalidOperationException("GetValue");
            }
            return Getter(instance);
        }

        public void SetValue(object instance, object value)
        {
            // Same rule for writing: no Setter gives InvalidOperationException("SetValue") rather
            // than a NullReferenceException.
            if (Setter == null)
            {
                throw new global::System.InvalidOperationException("SetValue");
            }
            Setter(instance, value);
        }
    }
}

#pragma warning restore 1591
