#pragma warning disable 1591

namespace WinRTBase.WinRTBase_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    class XamlTypeInfoProvider
    {
        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::System.String typeName;
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            if (_xamlTypeToStandardName.TryGetValue(type, out typeName))
            {
               xamlType = GetXamlTypeByName(typeName);
            }
            else
            {
                xamlType = GetXamlTypeByName(type.FullName);
            }
            if (xamlType == null)
            {
                xamlType = CheckOtherMetadataProvidersForType(type);
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            Windows.UI.Xaml.Markup.IXamlType xamlType;
            if (_xamlTypes.TryGetValue(typeName, out xamlType))
            {
                return xamlType;
            }
            xamlType = CreateXamlType(typeName);
            if (xamlType == null)
            {
                xamlType = CheckOtherMetadataProvidersForName(typeName);
            }
            if (xamlType != null)
            {
                _xamlTypes.Add(typeName, xamlType);
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }
            Windows.UI.Xaml.Markup.IXamlMember xamlMember;
            if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
            {
                return xamlMember;
            }
            xamlMember = CreateXamlMember(longMemberName);
            if (xamlMember != null)
            {
                _xamlMembers.Add(longMemberName, xamlMember);
            }
            return xamlMember;
        }

        global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypes = new System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlType>();
        global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember> _xamlMembers = new System.Collections.Generic.Dictionary<string, Windows.UI.Xaml.Markup.IXamlMember>();
        global::System.Collections.Generic.Dictionary<global::System.Type, string> _xamlTypeToStandardName = new System.Collections.Generic.Dictionary<global::System.Type, string>();
        void AddToMapOfTypeToStandardName(global::System.Type t, string str)
        {
            if (!_xamlTypeToStandardName.ContainsKey(t))
                _xamlTypeToStandardName.Add(t, str);
        }

        global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType userType;
            switch (typeName)
            {
                case "Windows.UI.Xaml.Controls.UserControl":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.UserControl));
                    break;

                case "Int32":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Int32));
                    break;

                case "String":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.String));
                    break;

                case "Boolean":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Boolean));
                    break;

                case "Windows.UI.Xaml.Controls.Button":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.Button));
                    break;

                case "Windows.UI.Xaml.Controls.ContentControl":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.ContentControl));
                    break;

                case "Windows.UI.Xaml.Visibility":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Visibility));
                    break;

                case "Windows.UI.Xaml.HorizontalAlignment":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.HorizontalAlignment));
                    break;

                case "Windows.UI.Xaml.VerticalAlignment":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.VerticalAlignment));
                    break;

                case "Double":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Double));
                    break;

                case "Windows.UI.Xaml.TextWrapping":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.TextWrapping));
                    break;

                case "Windows.UI.Xaml.Media.ImageSource":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Media.ImageSource));
                    break;

                case "Windows.UI.Xaml.Media.Stretch":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Media.Stretch));
                    break;

                case "Windows.UI.Xaml.Controls.CheckBox":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.CheckBox));
                    break;

                case "Object":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Object));
                    break;

                case "Int16":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Int16));
                    break;

                case "Windows.UI.Xaml.Thickness":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Thickness));
                    break;

                case "Windows.UI.Xaml.Media.Imaging.BitmapImage":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Media.Imaging.BitmapImage));
                    break;

                case "UInt32":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.UInt32));
                    break;

                case "Int64":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::System.Int64));
                    break;

                case "Windows.UI.Xaml.Controls.Page":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.Controls.Page));
                    break;

                case "Windows.Foundation.Rect":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.Foundation.Rect));
                    break;

                case "Windows.UI.Xaml.FrameworkElement":
                    xamlType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlSystemBaseType(typeName, typeof(global::Windows.UI.Xaml.FrameworkElement));
                    break;

                case "WinRTBase.Controls.NetworkQualityControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.NetworkQualityControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_0_NetworkQualityControl;
                    userType.AddMemberName("Quality");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.AudioDeviceControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.AudioDeviceControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_1_AudioDeviceControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ActiveCallControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ActiveCallControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_2_ActiveCallControl;
                    userType.AddMemberName("OtherPartyName");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Status");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Error");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    userType.AddMemberName("Tariff");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Quality");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.SimpleTile":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.SimpleTile), GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                    userType.Activator = Activate_3_SimpleTile;
                    userType.AddMemberName("Title");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("ImageMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("TextMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("BottomLineVisibility");
                    userType.AddMemberName("HorizontalTextAlignment");
                    userType.AddMemberName("VerticalTextAlignment");
                    userType.AddMemberName("TitleSize");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("TextWrapping");
                    userType.AddMemberName("ImageSource");
                    userType.AddMemberName("InvertedImageSource");
                    userType.AddMemberName("ImageStretch");
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.ToggleTile":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.ToggleTile), GetXamlTypeByName("Windows.UI.Xaml.Controls.CheckBox"));
                    userType.Activator = Activate_4_ToggleTile;
                    userType.AddMemberName("ImageSource");
                    userType.AddMemberName("InvertedImageSource");
                    userType.AddMemberName("TextMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("BottomLineVisibility");
                    userType.AddMemberName("ImageMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Title");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("TitleSize");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("TextWrapping");
                    userType.AddMemberName("ImageStretch");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ActiveCallFunctionsControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ActiveCallFunctionsControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_5_ActiveCallFunctionsControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ActiveCallPopupControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ActiveCallPopupControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.AddMemberName("PopupHorizontalOffset");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("Error");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.AudioDeviceSelectionControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.AudioDeviceSelectionControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_7_AudioDeviceSelectionControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CallBackControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CallBackControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_8_CallBackControl;
                    userType.AddMemberName("ANr");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("CallStateASide");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("ChargeInfoASide");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("BNr");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("CallStateBSide");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("ChargeInfoBSide");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Status");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Error");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.SimpleTileEx":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.SimpleTileEx), GetXamlTypeByName("Windows.UI.Xaml.Controls.Button"));
                    userType.Activator = Activate_9_SimpleTileEx;
                    userType.AddMemberName("Title");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("SubTitle");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("ImageMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("TextMargin");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("BottomLineVisibility");
                    userType.AddMemberName("ImageSource");
                    userType.AddMemberName("InvertedImageSource");
                    userType.AddMemberName("HorizontalTextAlignment");
                    userType.AddMemberName("VerticalTextAlignment");
                    userType.AddMemberName("TitleSize");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("SubTitleSize");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("TextWrapping");
                    userType.AddMemberName("ImageStretch");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.KeyPadControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.KeyPadControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_10_KeyPadControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CallControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CallControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_11_CallControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.BooleanToVisibilityConverter":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.BooleanToVisibilityConverter), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_12_BooleanToVisibilityConverter;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.InverseBooleanToVisibilityConverter":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.InverseBooleanToVisibilityConverter), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_13_InverseBooleanToVisibilityConverter;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CallerIdControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CallerIdControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_14_CallerIdControl;
                    userType.AddMemberName("ItemCount");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("SelectedIndex");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ContentPopup":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ContentPopup), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.AddMemberName("AutoClose");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ConversationHistoryControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_16_ConversationHistoryControl;
                    userType.AddMemberName("SelectedConversations");
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem>), "System.Collections.Generic.List<WinRTBase.Controls.ConversationHistoryControl.ConversationItem>");
                    userType.AddMemberName("IsEmpty");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    userType.AddMemberName("isEmpty");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Conversations");
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::Dbs.History.Sms.Record>), "System.Collections.Generic.List<Dbs.History.Sms.Record>");
                    xamlType = userType;
                    break;

                case "System.Collections.Generic.List<WinRTBase.Controls.ConversationHistoryControl.ConversationItem>":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem>), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem>), "System.Collections.Generic.List<WinRTBase.Controls.ConversationHistoryControl.ConversationItem>");
                    userType.Activator = Activate_17_List;
                    userType.CollectionAdd = VectorAdd_17_List;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.ConversationItem":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem), "WinRTBase.Controls.ConversationHistoryControl.ConversationItem");
                    userType.AddMemberName("LastMessage");
                    userType.AddMemberName("Contact");
                    userType.AddMemberName("PhoneNrType");
                    xamlType = userType;
                    break;

                case "Dbs.History.Sms.Record":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::Dbs.History.Sms.Record), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_19_Record;
                    userType.AddMemberName("SmsId");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("Sent");
                    userType.AddMemberName("OtherParty");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("OtherPartyId");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("OtherPartyType");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int16), "Int16");
                    userType.AddMemberName("CallType");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("Status");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("Text");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.Contact":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.Contact), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_20_Contact;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.EPhoneNumberType":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.EPhoneNumberType), GetXamlTypeByName("System.Enum"));
                    userType.AddEnumValue("Mobile", global::WinRTBase.Code.EPhoneNumberType.Mobile);
                    userType.AddEnumValue("Home", global::WinRTBase.Code.EPhoneNumberType.Home);
                    userType.AddEnumValue("Work", global::WinRTBase.Code.EPhoneNumberType.Work);
                    userType.AddEnumValue("Company", global::WinRTBase.Code.EPhoneNumberType.Company);
                    userType.AddEnumValue("Pager", global::WinRTBase.Code.EPhoneNumberType.Pager);
                    userType.AddEnumValue("HomeFax", global::WinRTBase.Code.EPhoneNumberType.HomeFax);
                    userType.AddEnumValue("WorkFax", global::WinRTBase.Code.EPhoneNumberType.WorkFax);
                    userType.AddEnumValue("Voip", global::WinRTBase.Code.EPhoneNumberType.Voip);
                    userType.AddEnumValue("Other", global::WinRTBase.Code.EPhoneNumberType.Other);
                    userType.AddEnumValue("VoipIn", global::WinRTBase.Code.EPhoneNumberType.VoipIn);
                    xamlType = userType;
                    break;

                case "System.Enum":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.Enum), GetXamlTypeByName("System.ValueType"));
                    xamlType = userType;
                    break;

                case "System.ValueType":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.ValueType), GetXamlTypeByName("Object"));
                    xamlType = userType;
                    break;

                case "System.Collections.Generic.List<Dbs.History.Sms.Record>":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.Collections.Generic.List<global::Dbs.History.Sms.Record>), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::Dbs.History.Sms.Record>), "System.Collections.Generic.List<Dbs.History.Sms.Record>");
                    userType.Activator = Activate_24_List;
                    userType.CollectionAdd = VectorAdd_24_List;
                    xamlType = userType;
                    break;

                case "System.DateTime":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.DateTime), GetXamlTypeByName("System.ValueType"));
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CountryPrefixControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CountryPrefixControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_26_CountryPrefixControl;
                    userType.AddMemberName("SelectedIsoCode");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("SelectedCountry");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("SelectedPrefix");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.AutoLoginControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.AutoLoginControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_27_AutoLoginControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.AudioTestControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.AudioTestControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_28_AudioTestControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.CrashControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.CrashControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_29_CrashControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.DatabaseControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.DatabaseControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_30_DatabaseControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.VerificationControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.VerificationControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_31_VerificationControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.VtpRetrieverControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.VtpRetrieverControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_32_VtpRetrieverControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.VtpControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.VtpControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_33_VtpControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.NewCallerIdControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.NewCallerIdControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_34_NewCallerIdControl;
                    userType.AddMemberName("PhoneNr");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("PhoneNrType");
                    AddToMapOfTypeToStandardName(typeof(global::Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType), "Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType");
                    xamlType = userType;
                    break;

                case "Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType), GetXamlTypeByName("System.Enum"));
                    AddToMapOfTypeToStandardName(typeof(global::Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType), "Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType");
                    userType.AddEnumValue("Unspecified", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Unspecified);
                    userType.AddEnumValue("Home", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Home);
                    userType.AddEnumValue("Office", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Office);
                    userType.AddEnumValue("Mobile", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Mobile);
                    userType.AddEnumValue("Voip", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Voip);
                    userType.AddEnumValue("Fax", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.Fax);
                    userType.AddEnumValue("VoipIn", Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType.VoipIn);
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.OkCancelPopupControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.OkCancelPopupControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.AddMemberName("Title");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Message");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ProtocolAssociationControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ProtocolAssociationControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_37_ProtocolAssociationControl;
                    userType.AddMemberName("AssociateSms");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("AssociateTel");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.RecentlyCalledContactsControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.RecentlyCalledContactsControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_38_RecentlyCalledContactsControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.ContactsControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.ContactsControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_39_ContactsControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.ConnectionControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.ConnectionControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_40_ConnectionControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.TcpControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.TcpControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_41_TcpControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.Debug.UdpControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.Debug.UdpControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_42_UdpControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.KeyControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.KeyControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_43_KeyControl;
                    userType.AddMemberName("Digit");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("DigitSize");
                    AddToMapOfTypeToStandardName(typeof(global::System.Double), "Double");
                    userType.AddMemberName("DigitMargin");
                    userType.AddMemberName("Chars");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("PlayDTMFTones");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    userType.AddMemberName("KeySound");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CallHistoryControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CallHistoryControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_44_CallHistoryControl;
                    userType.AddMemberName("SelectedCalls");
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.CallHistoryControl.CallItem>), "System.Collections.Generic.List<WinRTBase.Controls.CallHistoryControl.CallItem>");
                    userType.AddMemberName("IsEmpty");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    userType.AddMemberName("isEmpty");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("ContactNameVisibility");
                    userType.AddMemberName("Calls");
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::Dbs.History.Call.Record>), "System.Collections.Generic.List<Dbs.History.Call.Record>");
                    xamlType = userType;
                    break;

                case "System.Collections.Generic.List<WinRTBase.Controls.CallHistoryControl.CallItem>":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.CallHistoryControl.CallItem>), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::WinRTBase.Controls.CallHistoryControl.CallItem>), "System.Collections.Generic.List<WinRTBase.Controls.CallHistoryControl.CallItem>");
                    userType.Activator = Activate_45_List;
                    userType.CollectionAdd = VectorAdd_45_List;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.CallHistoryControl.CallItem), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::WinRTBase.Controls.CallHistoryControl.CallItem), "WinRTBase.Controls.CallHistoryControl.CallItem");
                    userType.AddMemberName("Call");
                    userType.AddMemberName("Contact");
                    userType.AddMemberName("ContactNameVisibility");
                    userType.AddMemberName("PhoneNrType");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("Image");
                    userType.AddMemberName("InvertedImage");
                    xamlType = userType;
                    break;

                case "Dbs.History.Call.Record":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::Dbs.History.Call.Record), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_47_Record;
                    userType.AddMemberName("CallId");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("CallStart");
                    userType.AddMemberName("OtherParty");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("OtherPartyId");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("OtherPartyType");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int16), "Int16");
                    userType.AddMemberName("CallType");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("EndCause");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int32), "Int32");
                    userType.AddMemberName("Duration");
                    AddToMapOfTypeToStandardName(typeof(global::System.UInt32), "UInt32");
                    userType.AddMemberName("Charge");
                    AddToMapOfTypeToStandardName(typeof(global::System.Int64), "Int64");
                    userType.AddMemberName("ANumber");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "System.Collections.Generic.List<Dbs.History.Call.Record>":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::System.Collections.Generic.List<global::Dbs.History.Call.Record>), GetXamlTypeByName("Object"));
                    AddToMapOfTypeToStandardName(typeof(global::System.Collections.Generic.List<global::Dbs.History.Call.Record>), "System.Collections.Generic.List<Dbs.History.Call.Record>");
                    userType.Activator = Activate_48_List;
                    userType.CollectionAdd = VectorAdd_48_List;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SettingsAccountOverviewControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SettingsAccountOverviewControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_49_SettingsAccountOverviewControl;
                    userType.AddMemberName("UserName");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("AccountBalance");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("CurrentCallerId");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SettingsSignInControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SettingsSignInControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_50_SettingsSignInControl;
                    userType.AddMemberName("UserPassword");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    userType.AddMemberName("FocusAllowed");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SettingsControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SettingsControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_51_SettingsControl;
                    userType.AddMemberName("FocusAllowed");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.MainControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.MainControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_52_MainControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SmsComposeControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SmsComposeControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_53_SmsComposeControl;
                    userType.AddMemberName("Text");
                    AddToMapOfTypeToStandardName(typeof(global::System.String), "String");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SmsHistoryControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SmsHistoryControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_54_SmsHistoryControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.SmsControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.SmsControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_55_SmsControl;
                    userType.AddMemberName("IsEmpty");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Controls.VersionChangesControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Controls.VersionChangesControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_56_VersionChangesControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Flyouts.AboutControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Flyouts.AboutControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_57_AboutControl;
                    xamlType = userType;
                    break;

                case "WinRTBase.Flyouts.FeedbackControl":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Flyouts.FeedbackControl), GetXamlTypeByName("Windows.UI.Xaml.Controls.UserControl"));
                    userType.Activator = Activate_58_FeedbackControl;
                    userType.AddMemberName("InputIsValid");
                    AddToMapOfTypeToStandardName(typeof(global::System.Boolean), "Boolean");
                    xamlType = userType;
                    break;

                case "WinRTBase.Common.LayoutAwarePageNoGoBack":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Common.LayoutAwarePageNoGoBack), GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_59_LayoutAwarePageNoGoBack;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.ActiveCallBackPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.ActiveCallBackPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePageNoGoBack"));
                    userType.Activator = Activate_60_ActiveCallBackPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.ActiveCallPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.ActiveCallPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePageNoGoBack"));
                    userType.Activator = Activate_61_ActiveCallPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Common.LayoutAwarePage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Common.LayoutAwarePage), GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_62_LayoutAwarePage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.AddCallerIdPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.AddCallerIdPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_63_AddCallerIdPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.CallerIdVerificationInProgressPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.CallerIdVerificationInProgressPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_64_CallerIdVerificationInProgressPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.CallerIdVerificationSelectionPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.CallerIdVerificationSelectionPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_65_CallerIdVerificationSelectionPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.HistoryPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.HistoryPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_66_HistoryPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.ContactDetailsPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.ContactDetailsPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_67_ContactDetailsPage;
                    userType.AddMemberName("CurrentContact");
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.DebugPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.DebugPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_68_DebugPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.NonContactDetailsPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.NonContactDetailsPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_69_NonContactDetailsPage;
                    userType.AddMemberName("CurrentContact");
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.OptionsPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.OptionsPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_70_OptionsPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.SplashPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.SplashPage), GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_71_SplashPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.StartPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.StartPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_72_StartPage;
                    userType.AddMemberName("ElementRect");
                    xamlType = userType;
                    break;

                case "WinRTBase.Pages.VersionInfoPage":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Pages.VersionInfoPage), GetXamlTypeByName("WinRTBase.Common.LayoutAwarePage"));
                    userType.Activator = Activate_73_VersionInfoPage;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.CallStartConverter":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.CallStartConverter), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_74_CallStartConverter;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.DurationConverter":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.DurationConverter), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_75_DurationConverter;
                    xamlType = userType;
                    break;

                case "WinRTBase.Code.ItemCountToEmptyLabelVisibilityConverter":
                    userType = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType(this, typeName, typeof(global::WinRTBase.Code.ItemCountToEmptyLabelVisibilityConverter), GetXamlTypeByName("Object"));
                    userType.Activator = Activate_76_ItemCountToEmptyLabelVisibilityConverter;
                    xamlType = userType;
                    break;
            }
            return xamlType;
        }

        object Activate_0_NetworkQualityControl() { return new global::WinRTBase.Controls.NetworkQualityControl();}

        object Activate_1_AudioDeviceControl() { return new global::WinRTBase.Controls.AudioDeviceControl();}

        object Activate_2_ActiveCallControl() { return new global::WinRTBase.Controls.ActiveCallControl();}

        object Activate_3_SimpleTile() { return new global::WinRTBase.Code.SimpleTile();}

        object Activate_4_ToggleTile() { return new global::WinRTBase.Code.ToggleTile();}

        object Activate_5_ActiveCallFunctionsControl() { return new global::WinRTBase.Controls.ActiveCallFunctionsControl();}

        object Activate_7_AudioDeviceSelectionControl() { return new global::WinRTBase.Controls.AudioDeviceSelectionControl();}

        object Activate_8_CallBackControl() { return new global::WinRTBase.Controls.CallBackControl();}

        object Activate_9_SimpleTileEx() { return new global::WinRTBase.Code.SimpleTileEx();}

        object Activate_10_KeyPadControl() { return new global::WinRTBase.Controls.KeyPadControl();}

        object Activate_11_CallControl() { return new global::WinRTBase.Controls.CallControl();}

        object Activate_12_BooleanToVisibilityConverter() { return new global::WinRTBase.Code.BooleanToVisibilityConverter();}

        object Activate_13_InverseBooleanToVisibilityConverter() { return new global::WinRTBase.Code.InverseBooleanToVisibilityConverter();}

        object Activate_14_CallerIdControl() { return new global::WinRTBase.Controls.CallerIdControl();}

        object Activate_16_ConversationHistoryControl() { return new global::WinRTBase.Controls.ConversationHistoryControl();}

        object Activate_17_List() { return new global::System.Collections.Generic.List<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem>(); }

        object Activate_19_Record() { return new global::Dbs.History.Sms.Record();}

        object Activate_20_Contact() { return new global::WinRTBase.Code.Contact();}

        object Activate_24_List() { return new global::System.Collections.Generic.List<global::Dbs.History.Sms.Record>(); }

        object Activate_26_CountryPrefixControl() { return new global::WinRTBase.Controls.CountryPrefixControl();}

        object Activate_27_AutoLoginControl() { return new global::WinRTBase.Controls.Debug.AutoLoginControl();}

        object Activate_28_AudioTestControl() { return new global::WinRTBase.Controls.Debug.AudioTestControl();}

        object Activate_29_CrashControl() { return new global::WinRTBase.Controls.Debug.CrashControl();}

        object Activate_30_DatabaseControl() { return new global::WinRTBase.Controls.Debug.DatabaseControl();}

        object Activate_31_VerificationControl() { return new global::WinRTBase.Controls.Debug.VerificationControl();}

        object Activate_32_VtpRetrieverControl() { return new global::WinRTBase.Controls.Debug.VtpRetrieverControl();}

        object Activate_33_VtpControl() { return new global::WinRTBase.Controls.Debug.VtpControl();}

        object Activate_34_NewCallerIdControl() { return new global::WinRTBase.Controls.NewCallerIdControl();}

        object Activate_37_ProtocolAssociationControl() { return new global::WinRTBase.Controls.ProtocolAssociationControl();}

        object Activate_38_RecentlyCalledContactsControl() { return new global::WinRTBase.Controls.RecentlyCalledContactsControl();}

        object Activate_39_ContactsControl() { return new global::WinRTBase.Controls.ContactsControl();}

        object Activate_40_ConnectionControl() { return new global::WinRTBase.Controls.Debug.ConnectionControl();}

        object Activate_41_TcpControl() { return new global::WinRTBase.Controls.Debug.TcpControl();}

        object Activate_42_UdpControl() { return new global::WinRTBase.Controls.Debug.UdpControl();}

        object Activate_43_KeyControl() { return new global::WinRTBase.Controls.KeyControl();}

        object Activate_44_CallHistoryControl() { return new global::WinRTBase.Controls.CallHistoryControl();}

        object Activate_45_List() { return new global::System.Collections.Generic.List<global::WinRTBase.Controls.CallHistoryControl.CallItem>(); }

        object Activate_47_Record() { return new global::Dbs.History.Call.Record();}

        object Activate_48_List() { return new global::System.Collections.Generic.List<global::Dbs.History.Call.Record>(); }

        object Activate_49_SettingsAccountOverviewControl() { return new global::WinRTBase.Controls.SettingsAccountOverviewControl();}

        object Activate_50_SettingsSignInControl() { return new global::WinRTBase.Controls.SettingsSignInControl();}

        object Activate_51_SettingsControl() { return new global::WinRTBase.Controls.SettingsControl();}

        object Activate_52_MainControl() { return new global::WinRTBase.Controls.MainControl();}

        object Activate_53_SmsComposeControl() { return new global::WinRTBase.Controls.SmsComposeControl();}

        object Activate_54_SmsHistoryControl() { return new global::WinRTBase.Controls.SmsHistoryControl();}

        object Activate_55_SmsControl() { return new global::WinRTBase.Controls.SmsControl();}

        object Activate_56_VersionChangesControl() { return new global::WinRTBase.Controls.VersionChangesControl();}

        object Activate_57_AboutControl() { return new global::WinRTBase.Flyouts.AboutControl();}

        object Activate_58_FeedbackControl() { return new global::WinRTBase.Flyouts.FeedbackControl();}

        object Activate_59_LayoutAwarePageNoGoBack() { return new global::WinRTBase.Common.LayoutAwarePageNoGoBack();}

        object Activate_60_ActiveCallBackPage() { return new global::WinRTBase.Pages.ActiveCallBackPage();}

        object Activate_61_ActiveCallPage() { return new global::WinRTBase.Pages.ActiveCallPage();}

        object Activate_62_LayoutAwarePage() { return new global::WinRTBase.Common.LayoutAwarePage();}

        object Activate_63_AddCallerIdPage() { return new global::WinRTBase.Pages.AddCallerIdPage();}

        object Activate_64_CallerIdVerificationInProgressPage() { return new global::WinRTBase.Pages.CallerIdVerificationInProgressPage();}

        object Activate_65_CallerIdVerificationSelectionPage() { return new global::WinRTBase.Pages.CallerIdVerificationSelectionPage();}

        object Activate_66_HistoryPage() { return new global::WinRTBase.Pages.HistoryPage();}

        object Activate_67_ContactDetailsPage() { return new global::WinRTBase.Pages.ContactDetailsPage();}

        object Activate_68_DebugPage() { return new global::WinRTBase.Pages.DebugPage();}

        object Activate_69_NonContactDetailsPage() { return new global::WinRTBase.Pages.NonContactDetailsPage();}

        object Activate_70_OptionsPage() { return new global::WinRTBase.Pages.OptionsPage();}

        object Activate_71_SplashPage() { return new global::WinRTBase.Pages.SplashPage();}

        object Activate_72_StartPage() { return new global::WinRTBase.Pages.StartPage();}

        object Activate_73_VersionInfoPage() { return new global::WinRTBase.Pages.VersionInfoPage();}

        object Activate_74_CallStartConverter() { return new global::WinRTBase.Code.CallStartConverter();}

        object Activate_75_DurationConverter() { return new global::WinRTBase.Code.DurationConverter();}

        object Activate_76_ItemCountToEmptyLabelVisibilityConverter() { return new global::WinRTBase.Code.ItemCountToEmptyLabelVisibilityConverter();}

        void VectorAdd_17_List(object instance, object item)
        {
            global::System.Collections.Generic.ICollection<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem> collection= (global::System.Collections.Generic.ICollection<global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem>)instance;
            global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem newItem = (global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem)item;
            collection.Add(newItem);
        }

        void VectorAdd_24_List(object instance, object item)
        {
            global::System.Collections.Generic.ICollection<global::Dbs.History.Sms.Record> collection= (global::System.Collections.Generic.ICollection<global::Dbs.History.Sms.Record>)instance;
            global::Dbs.History.Sms.Record newItem = (global::Dbs.History.Sms.Record)item;
            collection.Add(newItem);
        }

        void VectorAdd_45_List(object instance, object item)
        {
            global::System.Collections.Generic.ICollection<global::WinRTBase.Controls.CallHistoryControl.CallItem> collection= (global::System.Collections.Generic.ICollection<global::WinRTBase.Controls.CallHistoryControl.CallItem>)instance;
            global::WinRTBase.Controls.CallHistoryControl.CallItem newItem = (global::WinRTBase.Controls.CallHistoryControl.CallItem)item;
            collection.Add(newItem);
        }

        void VectorAdd_48_List(object instance, object item)
        {
            global::System.Collections.Generic.ICollection<global::Dbs.History.Call.Record> collection= (global::System.Collections.Generic.ICollection<global::Dbs.History.Call.Record>)instance;
            global::Dbs.History.Call.Record newItem = (global::Dbs.History.Call.Record)item;
            collection.Add(newItem);
        }

        global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    _otherProviders = new System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                }
                return _otherProviders;
            }
        }

        global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                    return xamlType;
            }
            return null;
        }

        global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                    return xamlType;
            }
            return null;
        }
        object get_0_NetworkQualityControl_Quality(object instance)
        {
            var that = (global::WinRTBase.Controls.NetworkQualityControl)instance;
            return that.Quality;
        }
        void set_0_NetworkQualityControl_Quality(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.NetworkQualityControl)instance;
            that.Quality = (global::System.Int32)Value;
        }

        object get_1_ActiveCallControl_OtherPartyName(object instance)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            return that.OtherPartyName;
        }
        void set_1_ActiveCallControl_OtherPartyName(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            that.OtherPartyName = (global::System.String)Value;
        }

        object get_2_ActiveCallControl_Status(object instance)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            return that.Status;
        }
        void set_2_ActiveCallControl_Status(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            that.Status = (global::System.String)Value;
        }

        void set_3_ActiveCallControl_Error(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            that.Error = (global::System.Boolean)Value;
        }

        object get_4_ActiveCallControl_Tariff(object instance)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            return that.Tariff;
        }
        void set_4_ActiveCallControl_Tariff(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            that.Tariff = (global::System.String)Value;
        }

        void set_5_ActiveCallControl_Quality(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallControl)instance;
            that.Quality = (global::System.Int32)Value;
        }

        object get_6_SimpleTile_Title(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.Title;
        }
        void set_6_SimpleTile_Title(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.Title = (global::System.String)Value;
        }

        object get_7_SimpleTile_ImageMargin(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.ImageMargin;
        }
        void set_7_SimpleTile_ImageMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.ImageMargin = (global::System.String)Value;
        }

        object get_8_SimpleTile_TextMargin(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.TextMargin;
        }
        void set_8_SimpleTile_TextMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.TextMargin = (global::System.String)Value;
        }

        object get_9_SimpleTile_BottomLineVisibility(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.BottomLineVisibility;
        }
        void set_9_SimpleTile_BottomLineVisibility(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.BottomLineVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        object get_10_SimpleTile_HorizontalTextAlignment(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.HorizontalTextAlignment;
        }
        void set_10_SimpleTile_HorizontalTextAlignment(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.HorizontalTextAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }

        object get_11_SimpleTile_VerticalTextAlignment(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.VerticalTextAlignment;
        }
        void set_11_SimpleTile_VerticalTextAlignment(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.VerticalTextAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }

        object get_12_SimpleTile_TitleSize(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.TitleSize;
        }
        void set_12_SimpleTile_TitleSize(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.TitleSize = (global::System.Double)Value;
        }

        object get_13_SimpleTile_TextWrapping(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.TextWrapping;
        }
        void set_13_SimpleTile_TextWrapping(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        object get_14_SimpleTile_ImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.ImageSource;
        }
        void set_14_SimpleTile_ImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.ImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_15_SimpleTile_InvertedImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.InvertedImageSource;
        }
        void set_15_SimpleTile_InvertedImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.InvertedImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_16_SimpleTile_ImageStretch(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            return that.ImageStretch;
        }
        void set_16_SimpleTile_ImageStretch(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTile)instance;
            that.ImageStretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        object get_17_ToggleTile_ImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.ImageSource;
        }
        void set_17_ToggleTile_ImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.ImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_18_ToggleTile_InvertedImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.InvertedImageSource;
        }
        void set_18_ToggleTile_InvertedImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.InvertedImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_19_ToggleTile_TextMargin(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.TextMargin;
        }
        void set_19_ToggleTile_TextMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.TextMargin = (global::System.String)Value;
        }

        object get_20_ToggleTile_BottomLineVisibility(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.BottomLineVisibility;
        }
        void set_20_ToggleTile_BottomLineVisibility(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.BottomLineVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        object get_21_ToggleTile_ImageMargin(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.ImageMargin;
        }
        void set_21_ToggleTile_ImageMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.ImageMargin = (global::System.String)Value;
        }

        object get_22_ToggleTile_Title(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.Title;
        }
        void set_22_ToggleTile_Title(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.Title = (global::System.String)Value;
        }

        object get_23_ToggleTile_TitleSize(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.TitleSize;
        }
        void set_23_ToggleTile_TitleSize(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.TitleSize = (global::System.Double)Value;
        }

        object get_24_ToggleTile_TextWrapping(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.TextWrapping;
        }
        void set_24_ToggleTile_TextWrapping(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        object get_25_ToggleTile_ImageStretch(object instance)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            return that.ImageStretch;
        }
        void set_25_ToggleTile_ImageStretch(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.ToggleTile)instance;
            that.ImageStretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        object get_26_ActiveCallPopupControl_PopupHorizontalOffset(object instance)
        {
            var that = (global::WinRTBase.Controls.ActiveCallPopupControl)instance;
            return that.PopupHorizontalOffset;
        }

        void set_27_ActiveCallPopupControl_Error(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ActiveCallPopupControl)instance;
            that.Error = (global::System.Boolean)Value;
        }

        void set_28_CallBackControl_ANr(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.ANr = (global::System.String)Value;
        }

        void set_29_CallBackControl_CallStateASide(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.CallStateASide = (global::System.String)Value;
        }

        void set_30_CallBackControl_ChargeInfoASide(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.ChargeInfoASide = (global::System.String)Value;
        }

        void set_31_CallBackControl_BNr(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.BNr = (global::System.String)Value;
        }

        void set_32_CallBackControl_CallStateBSide(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.CallStateBSide = (global::System.String)Value;
        }

        void set_33_CallBackControl_ChargeInfoBSide(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.ChargeInfoBSide = (global::System.String)Value;
        }

        object get_34_CallBackControl_Status(object instance)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            return that.Status;
        }
        void set_34_CallBackControl_Status(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.Status = (global::System.String)Value;
        }

        void set_35_CallBackControl_Error(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallBackControl)instance;
            that.Error = (global::System.Boolean)Value;
        }

        object get_36_SimpleTileEx_Title(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.Title;
        }
        void set_36_SimpleTileEx_Title(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.Title = (global::System.String)Value;
        }

        object get_37_SimpleTileEx_SubTitle(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.SubTitle;
        }
        void set_37_SimpleTileEx_SubTitle(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.SubTitle = (global::System.String)Value;
        }

        object get_38_SimpleTileEx_ImageMargin(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.ImageMargin;
        }
        void set_38_SimpleTileEx_ImageMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.ImageMargin = (global::System.String)Value;
        }

        object get_39_SimpleTileEx_TextMargin(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.TextMargin;
        }
        void set_39_SimpleTileEx_TextMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.TextMargin = (global::System.String)Value;
        }

        object get_40_SimpleTileEx_BottomLineVisibility(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.BottomLineVisibility;
        }
        void set_40_SimpleTileEx_BottomLineVisibility(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.BottomLineVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        object get_41_SimpleTileEx_ImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.ImageSource;
        }
        void set_41_SimpleTileEx_ImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.ImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_42_SimpleTileEx_InvertedImageSource(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.InvertedImageSource;
        }
        void set_42_SimpleTileEx_InvertedImageSource(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.InvertedImageSource = (global::Windows.UI.Xaml.Media.ImageSource)Value;
        }

        object get_43_SimpleTileEx_HorizontalTextAlignment(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.HorizontalTextAlignment;
        }
        void set_43_SimpleTileEx_HorizontalTextAlignment(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.HorizontalTextAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)Value;
        }

        object get_44_SimpleTileEx_VerticalTextAlignment(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.VerticalTextAlignment;
        }
        void set_44_SimpleTileEx_VerticalTextAlignment(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.VerticalTextAlignment = (global::Windows.UI.Xaml.VerticalAlignment)Value;
        }

        object get_45_SimpleTileEx_TitleSize(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.TitleSize;
        }
        void set_45_SimpleTileEx_TitleSize(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.TitleSize = (global::System.Double)Value;
        }

        object get_46_SimpleTileEx_SubTitleSize(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.SubTitleSize;
        }
        void set_46_SimpleTileEx_SubTitleSize(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.SubTitleSize = (global::System.Double)Value;
        }

        object get_47_SimpleTileEx_TextWrapping(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.TextWrapping;
        }
        void set_47_SimpleTileEx_TextWrapping(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.TextWrapping = (global::Windows.UI.Xaml.TextWrapping)Value;
        }

        object get_48_SimpleTileEx_ImageStretch(object instance)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            return that.ImageStretch;
        }
        void set_48_SimpleTileEx_ImageStretch(object instance, object Value)
        {
            var that = (global::WinRTBase.Code.SimpleTileEx)instance;
            that.ImageStretch = (global::Windows.UI.Xaml.Media.Stretch)Value;
        }

        object get_49_CallerIdControl_ItemCount(object instance)
        {
            var that = (global::WinRTBase.Controls.CallerIdControl)instance;
            return that.ItemCount;
        }
        void set_49_CallerIdControl_ItemCount(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallerIdControl)instance;
            that.ItemCount = (global::System.Int32)Value;
        }

        object get_50_CallerIdControl_SelectedIndex(object instance)
        {
            var that = (global::WinRTBase.Controls.CallerIdControl)instance;
            return that.SelectedIndex;
        }
        void set_50_CallerIdControl_SelectedIndex(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallerIdControl)instance;
            that.SelectedIndex = (global::System.Int32)Value;
        }

        object get_51_ContentPopup_AutoClose(object instance)
        {
            var that = (global::WinRTBase.Controls.ContentPopup)instance;
            return that.AutoClose;
        }
        void set_51_ContentPopup_AutoClose(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ContentPopup)instance;
            that.AutoClose = (global::System.Boolean)Value;
        }

        object get_52_ConversationHistoryControl_SelectedConversations(object instance)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl)instance;
            return that.SelectedConversations;
        }

        object get_53_ConversationItem_LastMessage(object instance)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem)instance;
            return that.LastMessage;
        }

        object get_54_ConversationItem_Contact(object instance)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem)instance;
            return that.Contact;
        }

        object get_55_ConversationItem_PhoneNrType(object instance)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl.ConversationItem)instance;
            return that.PhoneNrType;
        }

        object get_56_ConversationHistoryControl_IsEmpty(object instance)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl)instance;
            return that.IsEmpty;
        }

        void set_57_ConversationHistoryControl_isEmpty(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl)instance;
            that.isEmpty = (global::System.String)Value;
        }

        void set_58_ConversationHistoryControl_Conversations(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ConversationHistoryControl)instance;
            that.Conversations = (global::System.Collections.Generic.List<global::Dbs.History.Sms.Record>)Value;
        }

        object get_59_Record_SmsId(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.SmsId;
        }
        void set_59_Record_SmsId(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.SmsId = (global::System.Int32)Value;
        }

        object get_60_Record_Sent(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.Sent;
        }
        void set_60_Record_Sent(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.Sent = (global::System.DateTime)Value;
        }

        object get_61_Record_OtherParty(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.OtherParty;
        }
        void set_61_Record_OtherParty(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.OtherParty = (global::System.String)Value;
        }

        object get_62_Record_OtherPartyId(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.OtherPartyId;
        }
        void set_62_Record_OtherPartyId(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.OtherPartyId = (global::System.String)Value;
        }

        object get_63_Record_OtherPartyType(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.OtherPartyType;
        }
        void set_63_Record_OtherPartyType(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.OtherPartyType = (global::System.Int16)Value;
        }

        object get_64_Record_CallType(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.CallType;
        }
        void set_64_Record_CallType(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.CallType = (global::System.Int32)Value;
        }

        object get_65_Record_Status(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.Status;
        }
        void set_65_Record_Status(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.Status = (global::System.Int32)Value;
        }

        object get_66_Record_Text(object instance)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            return that.Text;
        }
        void set_66_Record_Text(object instance, object Value)
        {
            var that = (global::Dbs.History.Sms.Record)instance;
            that.Text = (global::System.String)Value;
        }

        object get_67_CountryPrefixControl_SelectedIsoCode(object instance)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            return that.SelectedIsoCode;
        }
        void set_67_CountryPrefixControl_SelectedIsoCode(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            that.SelectedIsoCode = (global::System.Int32)Value;
        }

        object get_68_CountryPrefixControl_SelectedCountry(object instance)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            return that.SelectedCountry;
        }
        void set_68_CountryPrefixControl_SelectedCountry(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            that.SelectedCountry = (global::System.String)Value;
        }

        object get_69_CountryPrefixControl_SelectedPrefix(object instance)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            return that.SelectedPrefix;
        }
        void set_69_CountryPrefixControl_SelectedPrefix(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CountryPrefixControl)instance;
            that.SelectedPrefix = (global::System.String)Value;
        }

        object get_70_NewCallerIdControl_PhoneNr(object instance)
        {
            var that = (global::WinRTBase.Controls.NewCallerIdControl)instance;
            return that.PhoneNr;
        }

        object get_71_NewCallerIdControl_PhoneNrType(object instance)
        {
            var that = (global::WinRTBase.Controls.NewCallerIdControl)instance;
            return that.PhoneNrType;
        }

        object get_72_OkCancelPopupControl_Title(object instance)
        {
            var that = (global::WinRTBase.Controls.OkCancelPopupControl)instance;
            return that.Title;
        }
        void set_72_OkCancelPopupControl_Title(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.OkCancelPopupControl)instance;
            that.Title = (global::System.String)Value;
        }

        object get_73_OkCancelPopupControl_Message(object instance)
        {
            var that = (global::WinRTBase.Controls.OkCancelPopupControl)instance;
            return that.Message;
        }
        void set_73_OkCancelPopupControl_Message(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.OkCancelPopupControl)instance;
            that.Message = (global::System.String)Value;
        }

        object get_74_ProtocolAssociationControl_AssociateSms(object instance)
        {
            var that = (global::WinRTBase.Controls.ProtocolAssociationControl)instance;
            return that.AssociateSms;
        }
        void set_74_ProtocolAssociationControl_AssociateSms(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ProtocolAssociationControl)instance;
            that.AssociateSms = (global::System.String)Value;
        }

        object get_75_ProtocolAssociationControl_AssociateTel(object instance)
        {
            var that = (global::WinRTBase.Controls.ProtocolAssociationControl)instance;
            return that.AssociateTel;
        }
        void set_75_ProtocolAssociationControl_AssociateTel(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.ProtocolAssociationControl)instance;
            that.AssociateTel = (global::System.String)Value;
        }

        object get_76_KeyControl_Digit(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.Digit;
        }
        void set_76_KeyControl_Digit(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.Digit = (global::System.String)Value;
        }

        object get_77_KeyControl_DigitSize(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.DigitSize;
        }
        void set_77_KeyControl_DigitSize(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.DigitSize = (global::System.Double)Value;
        }

        object get_78_KeyControl_DigitMargin(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.DigitMargin;
        }
        void set_78_KeyControl_DigitMargin(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.DigitMargin = (global::Windows.UI.Xaml.Thickness)Value;
        }

        object get_79_KeyControl_Chars(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.Chars;
        }
        void set_79_KeyControl_Chars(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.Chars = (global::System.String)Value;
        }

        object get_80_KeyControl_PlayDTMFTones(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.PlayDTMFTones;
        }
        void set_80_KeyControl_PlayDTMFTones(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.PlayDTMFTones = (global::System.Boolean)Value;
        }

        object get_81_KeyControl_KeySound(object instance)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            return that.KeySound;
        }
        void set_81_KeyControl_KeySound(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.KeyControl)instance;
            that.KeySound = (global::System.String)Value;
        }

        object get_82_CallHistoryControl_SelectedCalls(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            return that.SelectedCalls;
        }

        object get_83_CallItem_Call(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.Call;
        }
        void set_83_CallItem_Call(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            that.Call = (global::Dbs.History.Call.Record)Value;
        }

        object get_84_CallItem_Contact(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.Contact;
        }
        void set_84_CallItem_Contact(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            that.Contact = (global::WinRTBase.Code.Contact)Value;
        }

        object get_85_CallItem_ContactNameVisibility(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.ContactNameVisibility;
        }
        void set_85_CallItem_ContactNameVisibility(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            that.ContactNameVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        object get_86_CallItem_PhoneNrType(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.PhoneNrType;
        }

        object get_87_CallItem_Image(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.Image;
        }

        object get_88_CallItem_InvertedImage(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl.CallItem)instance;
            return that.InvertedImage;
        }

        object get_89_CallHistoryControl_IsEmpty(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            return that.IsEmpty;
        }

        void set_90_CallHistoryControl_isEmpty(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            that.isEmpty = (global::System.String)Value;
        }

        object get_91_CallHistoryControl_ContactNameVisibility(object instance)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            return that.ContactNameVisibility;
        }
        void set_91_CallHistoryControl_ContactNameVisibility(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            that.ContactNameVisibility = (global::Windows.UI.Xaml.Visibility)Value;
        }

        void set_92_CallHistoryControl_Calls(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.CallHistoryControl)instance;
            that.Calls = (global::System.Collections.Generic.List<global::Dbs.History.Call.Record>)Value;
        }

        object get_93_Record_CallId(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.CallId;
        }
        void set_93_Record_CallId(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.CallId = (global::System.Int32)Value;
        }

        object get_94_Record_CallStart(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.CallStart;
        }
        void set_94_Record_CallStart(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.CallStart = (global::System.DateTime)Value;
        }

        object get_95_Record_OtherParty(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.OtherParty;
        }
        void set_95_Record_OtherParty(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.OtherParty = (global::System.String)Value;
        }

        object get_96_Record_OtherPartyId(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.OtherPartyId;
        }
        void set_96_Record_OtherPartyId(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.OtherPartyId = (global::System.String)Value;
        }

        object get_97_Record_OtherPartyType(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.OtherPartyType;
        }
        void set_97_Record_OtherPartyType(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.OtherPartyType = (global::System.Int16)Value;
        }

        object get_98_Record_CallType(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.CallType;
        }
        void set_98_Record_CallType(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.CallType = (global::System.Int32)Value;
        }

        object get_99_Record_EndCause(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.EndCause;
        }
        void set_99_Record_EndCause(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.EndCause = (global::System.Int32)Value;
        }

        object get_100_Record_Duration(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.Duration;
        }
        void set_100_Record_Duration(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.Duration = (global::System.UInt32)Value;
        }

        object get_101_Record_Charge(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.Charge;
        }
        void set_101_Record_Charge(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.Charge = (global::System.Int64)Value;
        }

        object get_102_Record_ANumber(object instance)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            return that.ANumber;
        }
        void set_102_Record_ANumber(object instance, object Value)
        {
            var that = (global::Dbs.History.Call.Record)instance;
            that.ANumber = (global::System.String)Value;
        }

        object get_103_SettingsAccountOverviewControl_UserName(object instance)
        {
            var that = (global::WinRTBase.Controls.SettingsAccountOverviewControl)instance;
            return that.UserName;
        }
        void set_103_SettingsAccountOverviewControl_UserName(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsAccountOverviewControl)instance;
            that.UserName = (global::System.String)Value;
        }

        object get_104_SettingsAccountOverviewControl_AccountBalance(object instance)
        {
            var that = (global::WinRTBase.Controls.SettingsAccountOverviewControl)instance;
            return that.AccountBalance;
        }
        void set_104_SettingsAccountOverviewControl_AccountBalance(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsAccountOverviewControl)instance;
            that.AccountBalance = (global::System.String)Value;
        }

        void set_105_SettingsAccountOverviewControl_CurrentCallerId(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsAccountOverviewControl)instance;
            that.CurrentCallerId = (global::System.String)Value;
        }

        object get_106_SettingsSignInControl_UserPassword(object instance)
        {
            var that = (global::WinRTBase.Controls.SettingsSignInControl)instance;
            return that.UserPassword;
        }
        void set_106_SettingsSignInControl_UserPassword(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsSignInControl)instance;
            that.UserPassword = (global::System.String)Value;
        }

        object get_107_SettingsSignInControl_FocusAllowed(object instance)
        {
            var that = (global::WinRTBase.Controls.SettingsSignInControl)instance;
            return that.FocusAllowed;
        }
        void set_107_SettingsSignInControl_FocusAllowed(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsSignInControl)instance;
            that.FocusAllowed = (global::System.Boolean)Value;
        }

        object get_108_SettingsControl_FocusAllowed(object instance)
        {
            var that = (global::WinRTBase.Controls.SettingsControl)instance;
            return that.FocusAllowed;
        }
        void set_108_SettingsControl_FocusAllowed(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SettingsControl)instance;
            that.FocusAllowed = (global::System.Boolean)Value;
        }

        object get_109_SmsComposeControl_Text(object instance)
        {
            var that = (global::WinRTBase.Controls.SmsComposeControl)instance;
            return that.Text;
        }
        void set_109_SmsComposeControl_Text(object instance, object Value)
        {
            var that = (global::WinRTBase.Controls.SmsComposeControl)instance;
            that.Text = (global::System.String)Value;
        }

        object get_110_SmsControl_IsEmpty(object instance)
        {
            var that = (global::WinRTBase.Controls.SmsControl)instance;
            return that.IsEmpty;
        }

        object get_111_FeedbackControl_InputIsValid(object instance)
        {
            var that = (global::WinRTBase.Flyouts.FeedbackControl)instance;
            return that.InputIsValid;
        }
        void set_111_FeedbackControl_InputIsValid(object instance, object Value)
        {
            var that = (global::WinRTBase.Flyouts.FeedbackControl)instance;
            that.InputIsValid = (global::System.Boolean)Value;
        }

        object get_112_ContactDetailsPage_CurrentContact(object instance)
        {
            var that = (global::WinRTBase.Pages.ContactDetailsPage)instance;
            return that.CurrentContact;
        }

        object get_113_NonContactDetailsPage_CurrentContact(object instance)
        {
            var that = (global::WinRTBase.Pages.NonContactDetailsPage)instance;
            return that.CurrentContact;
        }

        object get_114_StartPage_ElementRect(object instance)
        {
            return global::WinRTBase.Pages.StartPage.GetElementRect((global::Windows.UI.Xaml.FrameworkElement)instance);
        }
        global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember xamlMember = null;
            switch (longMemberName)
            {
                case "WinRTBase.Controls.NetworkQualityControl.Quality":
                    {
                        var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.NetworkQualityControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Quality", "Int32");
                        xamlMember.Getter = get_0_NetworkQualityControl_Quality;
                        xamlMember.Setter = set_0_NetworkQualityControl_Quality;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallControl.OtherPartyName":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherPartyName", "String");
                        xamlMember.Getter = get_1_ActiveCallControl_OtherPartyName;
                        xamlMember.Setter = set_1_ActiveCallControl_OtherPartyName;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallControl.Status":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Status", "String");
                        xamlMember.Getter = get_2_ActiveCallControl_Status;
                        xamlMember.Setter = set_2_ActiveCallControl_Status;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallControl.Error":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Error", "Boolean");
                        xamlMember.Setter = set_3_ActiveCallControl_Error;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallControl.Tariff":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Tariff", "String");
                        xamlMember.Getter = get_4_ActiveCallControl_Tariff;
                        xamlMember.Setter = set_4_ActiveCallControl_Tariff;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallControl.Quality":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Quality", "Int32");
                        xamlMember.Setter = set_5_ActiveCallControl_Quality;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.Title":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Title", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_6_SimpleTile_Title;
                        xamlMember.Setter = set_6_SimpleTile_Title;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.ImageMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_7_SimpleTile_ImageMargin;
                        xamlMember.Setter = set_7_SimpleTile_ImageMargin;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.TextMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_8_SimpleTile_TextMargin;
                        xamlMember.Setter = set_8_SimpleTile_TextMargin;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.BottomLineVisibility":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "BottomLineVisibility", "Windows.UI.Xaml.Visibility");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_9_SimpleTile_BottomLineVisibility;
                        xamlMember.Setter = set_9_SimpleTile_BottomLineVisibility;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.HorizontalTextAlignment":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "HorizontalTextAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_10_SimpleTile_HorizontalTextAlignment;
                        xamlMember.Setter = set_10_SimpleTile_HorizontalTextAlignment;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.VerticalTextAlignment":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "VerticalTextAlignment", "Windows.UI.Xaml.VerticalAlignment");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_11_SimpleTile_VerticalTextAlignment;
                        xamlMember.Setter = set_11_SimpleTile_VerticalTextAlignment;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.TitleSize":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TitleSize", "Double");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_12_SimpleTile_TitleSize;
                        xamlMember.Setter = set_12_SimpleTile_TitleSize;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.TextWrapping":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_13_SimpleTile_TextWrapping;
                        xamlMember.Setter = set_13_SimpleTile_TextWrapping;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.ImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_14_SimpleTile_ImageSource;
                        xamlMember.Setter = set_14_SimpleTile_ImageSource;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.InvertedImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "InvertedImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_15_SimpleTile_InvertedImageSource;
                        xamlMember.Setter = set_15_SimpleTile_InvertedImageSource;
                    }
                    break;

                case "WinRTBase.Code.SimpleTile.ImageStretch":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageStretch", "Windows.UI.Xaml.Media.Stretch");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_16_SimpleTile_ImageStretch;
                        xamlMember.Setter = set_16_SimpleTile_ImageStretch;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.ImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_17_ToggleTile_ImageSource;
                        xamlMember.Setter = set_17_ToggleTile_ImageSource;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.InvertedImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "InvertedImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_18_ToggleTile_InvertedImageSource;
                        xamlMember.Setter = set_18_ToggleTile_InvertedImageSource;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.TextMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_19_ToggleTile_TextMargin;
                        xamlMember.Setter = set_19_ToggleTile_TextMargin;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.BottomLineVisibility":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "BottomLineVisibility", "Windows.UI.Xaml.Visibility");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_20_ToggleTile_BottomLineVisibility;
                        xamlMember.Setter = set_20_ToggleTile_BottomLineVisibility;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.ImageMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_21_ToggleTile_ImageMargin;
                        xamlMember.Setter = set_21_ToggleTile_ImageMargin;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.Title":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Title", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_22_ToggleTile_Title;
                        xamlMember.Setter = set_22_ToggleTile_Title;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.TitleSize":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TitleSize", "Double");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_23_ToggleTile_TitleSize;
                        xamlMember.Setter = set_23_ToggleTile_TitleSize;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.TextWrapping":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_24_ToggleTile_TextWrapping;
                        xamlMember.Setter = set_24_ToggleTile_TextWrapping;
                    }
                    break;

                case "WinRTBase.Code.ToggleTile.ImageStretch":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.ToggleTile");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageStretch", "Windows.UI.Xaml.Media.Stretch");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_25_ToggleTile_ImageStretch;
                        xamlMember.Setter = set_25_ToggleTile_ImageStretch;
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallPopupControl.PopupHorizontalOffset":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallPopupControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PopupHorizontalOffset", "Double");
                        xamlMember.Getter = get_26_ActiveCallPopupControl_PopupHorizontalOffset;
                     xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ActiveCallPopupControl.Error":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ActiveCallPopupControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Error", "Boolean");
                        xamlMember.Setter = set_27_ActiveCallPopupControl_Error;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.ANr":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ANr", "String");
                        xamlMember.Setter = set_28_CallBackControl_ANr;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.CallStateASide":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallStateASide", "String");
                        xamlMember.Setter = set_29_CallBackControl_CallStateASide;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.ChargeInfoASide":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ChargeInfoASide", "String");
                        xamlMember.Setter = set_30_CallBackControl_ChargeInfoASide;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.BNr":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "BNr", "String");
                        xamlMember.Setter = set_31_CallBackControl_BNr;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.CallStateBSide":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallStateBSide", "String");
                        xamlMember.Setter = set_32_CallBackControl_CallStateBSide;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.ChargeInfoBSide":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ChargeInfoBSide", "String");
                        xamlMember.Setter = set_33_CallBackControl_ChargeInfoBSide;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.Status":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Status", "String");
                        xamlMember.Getter = get_34_CallBackControl_Status;
                        xamlMember.Setter = set_34_CallBackControl_Status;
                    }
                    break;

                case "WinRTBase.Controls.CallBackControl.Error":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallBackControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Error", "Boolean");
                        xamlMember.Setter = set_35_CallBackControl_Error;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.Title":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Title", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_36_SimpleTileEx_Title;
                        xamlMember.Setter = set_36_SimpleTileEx_Title;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.SubTitle":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SubTitle", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_37_SimpleTileEx_SubTitle;
                        xamlMember.Setter = set_37_SimpleTileEx_SubTitle;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.ImageMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_38_SimpleTileEx_ImageMargin;
                        xamlMember.Setter = set_38_SimpleTileEx_ImageMargin;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.TextMargin":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextMargin", "String");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_39_SimpleTileEx_TextMargin;
                        xamlMember.Setter = set_39_SimpleTileEx_TextMargin;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.BottomLineVisibility":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "BottomLineVisibility", "Windows.UI.Xaml.Visibility");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_40_SimpleTileEx_BottomLineVisibility;
                        xamlMember.Setter = set_40_SimpleTileEx_BottomLineVisibility;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.ImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_41_SimpleTileEx_ImageSource;
                        xamlMember.Setter = set_41_SimpleTileEx_ImageSource;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.InvertedImageSource":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "InvertedImageSource", "Windows.UI.Xaml.Media.ImageSource");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_42_SimpleTileEx_InvertedImageSource;
                        xamlMember.Setter = set_42_SimpleTileEx_InvertedImageSource;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.HorizontalTextAlignment":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "HorizontalTextAlignment", "Windows.UI.Xaml.HorizontalAlignment");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_43_SimpleTileEx_HorizontalTextAlignment;
                        xamlMember.Setter = set_43_SimpleTileEx_HorizontalTextAlignment;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.VerticalTextAlignment":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "VerticalTextAlignment", "Windows.UI.Xaml.VerticalAlignment");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_44_SimpleTileEx_VerticalTextAlignment;
                        xamlMember.Setter = set_44_SimpleTileEx_VerticalTextAlignment;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.TitleSize":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TitleSize", "Double");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_45_SimpleTileEx_TitleSize;
                        xamlMember.Setter = set_45_SimpleTileEx_TitleSize;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.SubTitleSize":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SubTitleSize", "Double");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_46_SimpleTileEx_SubTitleSize;
                        xamlMember.Setter = set_46_SimpleTileEx_SubTitleSize;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.TextWrapping":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "TextWrapping", "Windows.UI.Xaml.TextWrapping");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_47_SimpleTileEx_TextWrapping;
                        xamlMember.Setter = set_47_SimpleTileEx_TextWrapping;
                    }
                    break;

                case "WinRTBase.Code.SimpleTileEx.ImageStretch":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Code.SimpleTileEx");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ImageStretch", "Windows.UI.Xaml.Media.Stretch");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_48_SimpleTileEx_ImageStretch;
                        xamlMember.Setter = set_48_SimpleTileEx_ImageStretch;
                    }
                    break;

                case "WinRTBase.Controls.CallerIdControl.ItemCount":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallerIdControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ItemCount", "Int32");
                        xamlMember.Getter = get_49_CallerIdControl_ItemCount;
                        xamlMember.Setter = set_49_CallerIdControl_ItemCount;
                    }
                    break;

                case "WinRTBase.Controls.CallerIdControl.SelectedIndex":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallerIdControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedIndex", "Int32");
                        xamlMember.Getter = get_50_CallerIdControl_SelectedIndex;
                        xamlMember.Setter = set_50_CallerIdControl_SelectedIndex;
                    }
                    break;

                case "WinRTBase.Controls.ContentPopup.AutoClose":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ContentPopup");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "AutoClose", "Boolean");
                        xamlMember.Getter = get_51_ContentPopup_AutoClose;
                        xamlMember.Setter = set_51_ContentPopup_AutoClose;
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.SelectedConversations":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedConversations", "System.Collections.Generic.List<WinRTBase.Controls.ConversationHistoryControl.ConversationItem>");
                        xamlMember.Getter = get_52_ConversationHistoryControl_SelectedConversations;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.ConversationItem.LastMessage":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl.ConversationItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "LastMessage", "Dbs.History.Sms.Record");
                        xamlMember.Getter = get_53_ConversationItem_LastMessage;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.ConversationItem.Contact":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl.ConversationItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Contact", "WinRTBase.Code.Contact");
                        xamlMember.Getter = get_54_ConversationItem_Contact;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.ConversationItem.PhoneNrType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl.ConversationItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PhoneNrType", "WinRTBase.Code.EPhoneNumberType");
                        xamlMember.Getter = get_55_ConversationItem_PhoneNrType;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.IsEmpty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "IsEmpty", "Boolean");
                        xamlMember.Getter = get_56_ConversationHistoryControl_IsEmpty;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.isEmpty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "isEmpty", "String");
                        xamlMember.Setter = set_57_ConversationHistoryControl_isEmpty;
                    }
                    break;

                case "WinRTBase.Controls.ConversationHistoryControl.Conversations":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ConversationHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Conversations", "System.Collections.Generic.List<Dbs.History.Sms.Record>");
                        xamlMember.Setter = set_58_ConversationHistoryControl_Conversations;
                    }
                    break;

                case "Dbs.History.Sms.Record.SmsId":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SmsId", "Int32");
                        xamlMember.Getter = get_59_Record_SmsId;
                        xamlMember.Setter = set_59_Record_SmsId;
                    }
                    break;

                case "Dbs.History.Sms.Record.Sent":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Sent", "System.DateTime");
                        xamlMember.Getter = get_60_Record_Sent;
                        xamlMember.Setter = set_60_Record_Sent;
                    }
                    break;

                case "Dbs.History.Sms.Record.OtherParty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherParty", "String");
                        xamlMember.Getter = get_61_Record_OtherParty;
                        xamlMember.Setter = set_61_Record_OtherParty;
                    }
                    break;

                case "Dbs.History.Sms.Record.OtherPartyId":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherPartyId", "String");
                        xamlMember.Getter = get_62_Record_OtherPartyId;
                        xamlMember.Setter = set_62_Record_OtherPartyId;
                    }
                    break;

                case "Dbs.History.Sms.Record.OtherPartyType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherPartyType", "Int16");
                        xamlMember.Getter = get_63_Record_OtherPartyType;
                        xamlMember.Setter = set_63_Record_OtherPartyType;
                    }
                    break;

                case "Dbs.History.Sms.Record.CallType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallType", "Int32");
                        xamlMember.Getter = get_64_Record_CallType;
                        xamlMember.Setter = set_64_Record_CallType;
                    }
                    break;

                case "Dbs.History.Sms.Record.Status":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Status", "Int32");
                        xamlMember.Getter = get_65_Record_Status;
                        xamlMember.Setter = set_65_Record_Status;
                    }
                    break;

                case "Dbs.History.Sms.Record.Text":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Sms.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Text", "String");
                        xamlMember.Getter = get_66_Record_Text;
                        xamlMember.Setter = set_66_Record_Text;
                    }
                    break;

                case "WinRTBase.Controls.CountryPrefixControl.SelectedIsoCode":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CountryPrefixControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedIsoCode", "Int32");
                        xamlMember.Getter = get_67_CountryPrefixControl_SelectedIsoCode;
                        xamlMember.Setter = set_67_CountryPrefixControl_SelectedIsoCode;
                    }
                    break;

                case "WinRTBase.Controls.CountryPrefixControl.SelectedCountry":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CountryPrefixControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedCountry", "String");
                        xamlMember.Getter = get_68_CountryPrefixControl_SelectedCountry;
                        xamlMember.Setter = set_68_CountryPrefixControl_SelectedCountry;
                    }
                    break;

                case "WinRTBase.Controls.CountryPrefixControl.SelectedPrefix":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CountryPrefixControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedPrefix", "String");
                        xamlMember.Getter = get_69_CountryPrefixControl_SelectedPrefix;
                        xamlMember.Setter = set_69_CountryPrefixControl_SelectedPrefix;
                    }
                    break;

                case "WinRTBase.Controls.NewCallerIdControl.PhoneNr":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.NewCallerIdControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PhoneNr", "String");
                        xamlMember.Getter = get_70_NewCallerIdControl_PhoneNr;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.NewCallerIdControl.PhoneNrType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.NewCallerIdControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PhoneNrType", "Cynotor.Vccb.Account.Profile.PhoneNrInfo.EPhoneNrType");
                        xamlMember.Getter = get_71_NewCallerIdControl_PhoneNrType;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.OkCancelPopupControl.Title":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.OkCancelPopupControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Title", "String");
                        xamlMember.Getter = get_72_OkCancelPopupControl_Title;
                        xamlMember.Setter = set_72_OkCancelPopupControl_Title;
                    }
                    break;

                case "WinRTBase.Controls.OkCancelPopupControl.Message":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.OkCancelPopupControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Message", "String");
                        xamlMember.Getter = get_73_OkCancelPopupControl_Message;
                        xamlMember.Setter = set_73_OkCancelPopupControl_Message;
                    }
                    break;

                case "WinRTBase.Controls.ProtocolAssociationControl.AssociateSms":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ProtocolAssociationControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "AssociateSms", "String");
                        xamlMember.Getter = get_74_ProtocolAssociationControl_AssociateSms;
                        xamlMember.Setter = set_74_ProtocolAssociationControl_AssociateSms;
                    }
                    break;

                case "WinRTBase.Controls.ProtocolAssociationControl.AssociateTel":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.ProtocolAssociationControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "AssociateTel", "String");
                        xamlMember.Getter = get_75_ProtocolAssociationControl_AssociateTel;
                        xamlMember.Setter = set_75_ProtocolAssociationControl_AssociateTel;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.Digit":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Digit", "String");
                        xamlMember.Getter = get_76_KeyControl_Digit;
                        xamlMember.Setter = set_76_KeyControl_Digit;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.DigitSize":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "DigitSize", "Double");
                        xamlMember.Getter = get_77_KeyControl_DigitSize;
                        xamlMember.Setter = set_77_KeyControl_DigitSize;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.DigitMargin":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "DigitMargin", "Windows.UI.Xaml.Thickness");
                        xamlMember.Getter = get_78_KeyControl_DigitMargin;
                        xamlMember.Setter = set_78_KeyControl_DigitMargin;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.Chars":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Chars", "String");
                        xamlMember.Getter = get_79_KeyControl_Chars;
                        xamlMember.Setter = set_79_KeyControl_Chars;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.PlayDTMFTones":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PlayDTMFTones", "Boolean");
                        xamlMember.Getter = get_80_KeyControl_PlayDTMFTones;
                        xamlMember.Setter = set_80_KeyControl_PlayDTMFTones;
                    }
                    break;

                case "WinRTBase.Controls.KeyControl.KeySound":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.KeyControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "KeySound", "String");
                        xamlMember.Getter = get_81_KeyControl_KeySound;
                        xamlMember.Setter = set_81_KeyControl_KeySound;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.SelectedCalls":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "SelectedCalls", "System.Collections.Generic.List<WinRTBase.Controls.CallHistoryControl.CallItem>");
                        xamlMember.Getter = get_82_CallHistoryControl_SelectedCalls;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.Call":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Call", "Dbs.History.Call.Record");
                        xamlMember.Getter = get_83_CallItem_Call;
                        xamlMember.Setter = set_83_CallItem_Call;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.Contact":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Contact", "WinRTBase.Code.Contact");
                        xamlMember.Getter = get_84_CallItem_Contact;
                        xamlMember.Setter = set_84_CallItem_Contact;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.ContactNameVisibility":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ContactNameVisibility", "Windows.UI.Xaml.Visibility");
                        xamlMember.Getter = get_85_CallItem_ContactNameVisibility;
                        xamlMember.Setter = set_85_CallItem_ContactNameVisibility;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.PhoneNrType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "PhoneNrType", "String");
                        xamlMember.Getter = get_86_CallItem_PhoneNrType;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.Image":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Image", "Windows.UI.Xaml.Media.Imaging.BitmapImage");
                        xamlMember.Getter = get_87_CallItem_Image;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.CallItem.InvertedImage":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl.CallItem");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "InvertedImage", "Windows.UI.Xaml.Media.Imaging.BitmapImage");
                        xamlMember.Getter = get_88_CallItem_InvertedImage;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.IsEmpty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "IsEmpty", "Boolean");
                        xamlMember.Getter = get_89_CallHistoryControl_IsEmpty;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.isEmpty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "isEmpty", "String");
                        xamlMember.Setter = set_90_CallHistoryControl_isEmpty;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.ContactNameVisibility":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ContactNameVisibility", "Windows.UI.Xaml.Visibility");
                        xamlMember.Getter = get_91_CallHistoryControl_ContactNameVisibility;
                        xamlMember.Setter = set_91_CallHistoryControl_ContactNameVisibility;
                    }
                    break;

                case "WinRTBase.Controls.CallHistoryControl.Calls":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.CallHistoryControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Calls", "System.Collections.Generic.List<Dbs.History.Call.Record>");
                        xamlMember.Setter = set_92_CallHistoryControl_Calls;
                    }
                    break;

                case "Dbs.History.Call.Record.CallId":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallId", "Int32");
                        xamlMember.Getter = get_93_Record_CallId;
                        xamlMember.Setter = set_93_Record_CallId;
                    }
                    break;

                case "Dbs.History.Call.Record.CallStart":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallStart", "System.DateTime");
                        xamlMember.Getter = get_94_Record_CallStart;
                        xamlMember.Setter = set_94_Record_CallStart;
                    }
                    break;

                case "Dbs.History.Call.Record.OtherParty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherParty", "String");
                        xamlMember.Getter = get_95_Record_OtherParty;
                        xamlMember.Setter = set_95_Record_OtherParty;
                    }
                    break;

                case "Dbs.History.Call.Record.OtherPartyId":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherPartyId", "String");
                        xamlMember.Getter = get_96_Record_OtherPartyId;
                        xamlMember.Setter = set_96_Record_OtherPartyId;
                    }
                    break;

                case "Dbs.History.Call.Record.OtherPartyType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "OtherPartyType", "Int16");
                        xamlMember.Getter = get_97_Record_OtherPartyType;
                        xamlMember.Setter = set_97_Record_OtherPartyType;
                    }
                    break;

                case "Dbs.History.Call.Record.CallType":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CallType", "Int32");
                        xamlMember.Getter = get_98_Record_CallType;
                        xamlMember.Setter = set_98_Record_CallType;
                    }
                    break;

                case "Dbs.History.Call.Record.EndCause":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "EndCause", "Int32");
                        xamlMember.Getter = get_99_Record_EndCause;
                        xamlMember.Setter = set_99_Record_EndCause;
                    }
                    break;

                case "Dbs.History.Call.Record.Duration":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Duration", "UInt32");
                        xamlMember.Getter = get_100_Record_Duration;
                        xamlMember.Setter = set_100_Record_Duration;
                    }
                    break;

                case "Dbs.History.Call.Record.Charge":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Charge", "Int64");
                        xamlMember.Getter = get_101_Record_Charge;
                        xamlMember.Setter = set_101_Record_Charge;
                    }
                    break;

                case "Dbs.History.Call.Record.ANumber":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("Dbs.History.Call.Record");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ANumber", "String");
                        xamlMember.Getter = get_102_Record_ANumber;
                        xamlMember.Setter = set_102_Record_ANumber;
                    }
                    break;

                case "WinRTBase.Controls.SettingsAccountOverviewControl.UserName":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsAccountOverviewControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "UserName", "String");
                        xamlMember.Getter = get_103_SettingsAccountOverviewControl_UserName;
                        xamlMember.Setter = set_103_SettingsAccountOverviewControl_UserName;
                    }
                    break;

                case "WinRTBase.Controls.SettingsAccountOverviewControl.AccountBalance":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsAccountOverviewControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "AccountBalance", "String");
                        xamlMember.Getter = get_104_SettingsAccountOverviewControl_AccountBalance;
                        xamlMember.Setter = set_104_SettingsAccountOverviewControl_AccountBalance;
                    }
                    break;

                case "WinRTBase.Controls.SettingsAccountOverviewControl.CurrentCallerId":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsAccountOverviewControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CurrentCallerId", "String");
                        xamlMember.Setter = set_105_SettingsAccountOverviewControl_CurrentCallerId;
                    }
                    break;

                case "WinRTBase.Controls.SettingsSignInControl.UserPassword":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsSignInControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "UserPassword", "String");
                        xamlMember.Getter = get_106_SettingsSignInControl_UserPassword;
                        xamlMember.Setter = set_106_SettingsSignInControl_UserPassword;
                    }
                    break;

                case "WinRTBase.Controls.SettingsSignInControl.FocusAllowed":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsSignInControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "FocusAllowed", "Boolean");
                        xamlMember.Getter = get_107_SettingsSignInControl_FocusAllowed;
                        xamlMember.Setter = set_107_SettingsSignInControl_FocusAllowed;
                    }
                    break;

                case "WinRTBase.Controls.SettingsControl.FocusAllowed":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SettingsControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "FocusAllowed", "Boolean");
                        xamlMember.Getter = get_108_SettingsControl_FocusAllowed;
                        xamlMember.Setter = set_108_SettingsControl_FocusAllowed;
                    }
                    break;

                case "WinRTBase.Controls.SmsComposeControl.Text":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SmsComposeControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "Text", "String");
                        xamlMember.Getter = get_109_SmsComposeControl_Text;
                        xamlMember.Setter = set_109_SmsComposeControl_Text;
                    }
                    break;

                case "WinRTBase.Controls.SmsControl.IsEmpty":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Controls.SmsControl");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "IsEmpty", "Boolean");
                        xamlMember.Getter = get_110_SmsControl_IsEmpty;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Flyouts.FeedbackControl.InputIsValid":
                    {
                       var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Flyouts.FeedbackControl");
                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "InputIsValid", "Boolean");
                        xamlMember.SetIsDependencyProperty();

                        xamlMember.Getter = get_111_FeedbackControl_InputIsValid;
                        xamlMember.Setter = set_111_FeedbackControl_InputIsValid;
                    }
                    break;

                case "WinRTBase.Pages.ContactDetailsPage.CurrentContact":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Pages.ContactDetailsPage");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CurrentContact", "WinRTBase.Code.Contact");
                        xamlMember.Getter = get_112_ContactDetailsPage_CurrentContact;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Pages.NonContactDetailsPage.CurrentContact":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Pages.NonContactDetailsPage");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "CurrentContact", "WinRTBase.Code.Contact");
                        xamlMember.Getter = get_113_NonContactDetailsPage_CurrentContact;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;

                case "WinRTBase.Pages.StartPage.ElementRect":
                    {
                      var xamlType = (global::WinRTBase.WinRTBase_XamlTypeInfo.XamlUserType)GetXamlTypeByName("WinRTBase.Pages.StartPage");

                        xamlMember = new global::WinRTBase.WinRTBase_XamlTypeInfo.XamlMember(this, "ElementRect", "Windows.Foundation.Rect");
                        xamlMember.SetTargetTypeName("Windows.UI.Xaml.FrameworkElement");
                        xamlMember.SetIsAttachable();
                        xamlMember.Getter = get_114_StartPage_ElementRect;
                        
                        xamlMember.SetIsReadOnly();
                    }
                    break;
            }
            return xamlMember;
        }
    }
}

#pragma warning restore 1591
