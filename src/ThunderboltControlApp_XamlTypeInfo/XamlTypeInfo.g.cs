#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks"," 10.0.17.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal sealed class XamlTypeInfoProvider
    {
        private string[] _typeNameTable;
        private global::System.Type[] _typeTable;

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByType.TryGetValue(type, out xamlType))
                {
                    return xamlType;
                }
                int typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }
                global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = xamlType as global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType;
                if (xamlType == null || (userType != null && (userType.IsReturnTypeStub && !userType.IsLocalType)))
                {
                    global::Windows.UI.Xaml.Markup.IXamlType providerType = CheckOtherMetadataProvidersForType(type);
                    if (providerType != null && (providerType.IsConstructible || xamlType == null))
                    {
                        xamlType = providerType;
                    }
                }
                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByName.TryGetValue(typeName, out xamlType))
                {
                    return xamlType;
                }
                int typeIndex = LookupTypeIndexByName(typeName);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }
                global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = xamlType as global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType;
                if (xamlType == null || (userType != null && (userType.IsReturnTypeStub && !userType.IsLocalType)))
                {
                    global::Windows.UI.Xaml.Markup.IXamlType providerType = CheckOtherMetadataProvidersForName(typeName);
                    if (providerType != null && (providerType.IsConstructible || xamlType == null))
                    {
                        xamlType = providerType;
                    }
                }
                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            return xamlType;
        }

        public global::Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }
            global::Windows.UI.Xaml.Markup.IXamlMember xamlMember;
            lock (_xamlMembers)
            {
                if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
                {
                    return xamlMember;
                }
                xamlMember = CreateXamlMember(longMemberName);
                if (xamlMember != null)
                {
                    _xamlMembers.Add(longMemberName, xamlMember);
                }
            }
            return xamlMember;
        }

        void InitTypeTables()
        {
            _typeNameTable = new string[36];
            _typeNameTable[0] = "ThunderboltControlApp.Converters.ObjectExistsToVisible";
            _typeNameTable[1] = "Object";
            _typeNameTable[2] = "ThunderboltControlApp.Converters.BoolToVisible";
            _typeNameTable[3] = "ThunderboltControlApp.Views.AboutPage";
            _typeNameTable[4] = "Windows.UI.Xaml.Controls.Page";
            _typeNameTable[5] = "Windows.UI.Xaml.Controls.UserControl";
            _typeNameTable[6] = "ThunderboltControlApp.ViewModels.AboutViewModel";
            _typeNameTable[7] = "ThunderboltControlApp.ViewModels.ViewModelBase";
            _typeNameTable[8] = "ThunderboltControlApp.Helpers.Observable";
            _typeNameTable[9] = "ThunderboltControlApp.Converters.CollectionNotEmptyToVisible";
            _typeNameTable[10] = "ThunderboltControlApp.Converters.InvertVisibilityConverter";
            _typeNameTable[11] = "ThunderboltControlApp.Converters.InverseBoolToVisible";
            _typeNameTable[12] = "ThunderboltControlApp.Views.ApproveDevicesPage";
            _typeNameTable[13] = "ThunderboltControlApp.ViewModels.ApproveDevicesViewModel";
            _typeNameTable[14] = "ThunderboltControlApp.Views.ManageApprovedDevicesPage";
            _typeNameTable[15] = "ThunderboltControlApp.ViewModels.ManageApprovedDevicesViewModel";
            _typeNameTable[16] = "Microsoft.Xaml.Interactivity.Interaction";
            _typeNameTable[17] = "Microsoft.Xaml.Interactivity.BehaviorCollection";
            _typeNameTable[18] = "Windows.UI.Xaml.DependencyObjectCollection";
            _typeNameTable[19] = "Windows.UI.Xaml.DependencyObject";
            _typeNameTable[20] = "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior";
            _typeNameTable[21] = "Microsoft.Xaml.Interactivity.Trigger";
            _typeNameTable[22] = "Microsoft.Xaml.Interactivity.Behavior";
            _typeNameTable[23] = "Microsoft.Xaml.Interactivity.ActionCollection";
            _typeNameTable[24] = "String";
            _typeNameTable[25] = "Microsoft.Xaml.Interactions.Core.InvokeCommandAction";
            _typeNameTable[26] = "System.Windows.Input.ICommand";
            _typeNameTable[27] = "Windows.UI.Xaml.Data.IValueConverter";
            _typeNameTable[28] = "ThunderboltControlApp.Views.ShellPage";
            _typeNameTable[29] = "ThunderboltControlApp.ViewModels.ShellViewModel";
            _typeNameTable[30] = "ThunderboltControlApp.Views.AttachedDevicesPage";
            _typeNameTable[31] = "ThunderboltControlApp.ViewModels.AttachedDevicesViewModel";
            _typeNameTable[32] = "Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions";
            _typeNameTable[33] = "Int32";
            _typeNameTable[34] = "Windows.UI.Xaml.Controls.NavigationView";
            _typeNameTable[35] = "Boolean";

            _typeTable = new global::System.Type[36];
            _typeTable[0] = typeof(global::ThunderboltControlApp.Converters.ObjectExistsToVisible);
            _typeTable[1] = typeof(global::System.Object);
            _typeTable[2] = typeof(global::ThunderboltControlApp.Converters.BoolToVisible);
            _typeTable[3] = typeof(global::ThunderboltControlApp.Views.AboutPage);
            _typeTable[4] = typeof(global::Windows.UI.Xaml.Controls.Page);
            _typeTable[5] = typeof(global::Windows.UI.Xaml.Controls.UserControl);
            _typeTable[6] = typeof(global::ThunderboltControlApp.ViewModels.AboutViewModel);
            _typeTable[7] = typeof(global::ThunderboltControlApp.ViewModels.ViewModelBase);
            _typeTable[8] = typeof(global::ThunderboltControlApp.Helpers.Observable);
            _typeTable[9] = typeof(global::ThunderboltControlApp.Converters.CollectionNotEmptyToVisible);
            _typeTable[10] = typeof(global::ThunderboltControlApp.Converters.InvertVisibilityConverter);
            _typeTable[11] = typeof(global::ThunderboltControlApp.Converters.InverseBoolToVisible);
            _typeTable[12] = typeof(global::ThunderboltControlApp.Views.ApproveDevicesPage);
            _typeTable[13] = typeof(global::ThunderboltControlApp.ViewModels.ApproveDevicesViewModel);
            _typeTable[14] = typeof(global::ThunderboltControlApp.Views.ManageApprovedDevicesPage);
            _typeTable[15] = typeof(global::ThunderboltControlApp.ViewModels.ManageApprovedDevicesViewModel);
            _typeTable[16] = typeof(global::Microsoft.Xaml.Interactivity.Interaction);
            _typeTable[17] = typeof(global::Microsoft.Xaml.Interactivity.BehaviorCollection);
            _typeTable[18] = typeof(global::Windows.UI.Xaml.DependencyObjectCollection);
            _typeTable[19] = typeof(global::Windows.UI.Xaml.DependencyObject);
            _typeTable[20] = typeof(global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior);
            _typeTable[21] = typeof(global::Microsoft.Xaml.Interactivity.Trigger);
            _typeTable[22] = typeof(global::Microsoft.Xaml.Interactivity.Behavior);
            _typeTable[23] = typeof(global::Microsoft.Xaml.Interactivity.ActionCollection);
            _typeTable[24] = typeof(global::System.String);
            _typeTable[25] = typeof(global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction);
            _typeTable[26] = typeof(global::System.Windows.Input.ICommand);
            _typeTable[27] = typeof(global::Windows.UI.Xaml.Data.IValueConverter);
            _typeTable[28] = typeof(global::ThunderboltControlApp.Views.ShellPage);
            _typeTable[29] = typeof(global::ThunderboltControlApp.ViewModels.ShellViewModel);
            _typeTable[30] = typeof(global::ThunderboltControlApp.Views.AttachedDevicesPage);
            _typeTable[31] = typeof(global::ThunderboltControlApp.ViewModels.AttachedDevicesViewModel);
            _typeTable[32] = typeof(global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions);
            _typeTable[33] = typeof(global::System.Int32);
            _typeTable[34] = typeof(global::Windows.UI.Xaml.Controls.NavigationView);
            _typeTable[35] = typeof(global::System.Boolean);
        }

        int LookupTypeIndexByName(string typeName)
        {
            if(_typeNameTable == null) InitTypeTables();
            for (int i=0; i< _typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        int LookupTypeIndexByType(global::System.Type type)
        {
            if(_typeTable == null) InitTypeTables();
            for(int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        object Activate_0_ObjectExistsToVisible() { return new global::ThunderboltControlApp.Converters.ObjectExistsToVisible(); }
        object Activate_2_BoolToVisible() { return new global::ThunderboltControlApp.Converters.BoolToVisible(); }
        object Activate_3_AboutPage() { return new global::ThunderboltControlApp.Views.AboutPage(); }
        object Activate_8_Observable() { return new global::ThunderboltControlApp.Helpers.Observable(); }
        object Activate_9_CollectionNotEmptyToVisible() { return new global::ThunderboltControlApp.Converters.CollectionNotEmptyToVisible(); }
        object Activate_10_InvertVisibilityConverter() { return new global::ThunderboltControlApp.Converters.InvertVisibilityConverter(); }
        object Activate_11_InverseBoolToVisible() { return new global::ThunderboltControlApp.Converters.InverseBoolToVisible(); }
        object Activate_12_ApproveDevicesPage() { return new global::ThunderboltControlApp.Views.ApproveDevicesPage(); }
        object Activate_14_ManageApprovedDevicesPage() { return new global::ThunderboltControlApp.Views.ManageApprovedDevicesPage(); }
        object Activate_17_BehaviorCollection() { return new global::Microsoft.Xaml.Interactivity.BehaviorCollection(); }
        object Activate_20_EventTriggerBehavior() { return new global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior(); }
        object Activate_23_ActionCollection() { return new global::Microsoft.Xaml.Interactivity.ActionCollection(); }
        object Activate_25_InvokeCommandAction() { return new global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction(); }
        object Activate_28_ShellPage() { return new global::ThunderboltControlApp.Views.ShellPage(); }
        object Activate_29_ShellViewModel() { return new global::ThunderboltControlApp.ViewModels.ShellViewModel(); }
        object Activate_30_AttachedDevicesPage() { return new global::ThunderboltControlApp.Views.AttachedDevicesPage(); }
        object Activate_32_NavigationViewExtensions() { return new global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions(); }
        void VectorAdd_17_BehaviorCollection(object instance, object item)
        {
            var collection = (global::System.Collections.Generic.ICollection<global::Windows.UI.Xaml.DependencyObject>)instance;
            var typedItem = (global::Windows.UI.Xaml.DependencyObject)item;
            collection.Add(typedItem); 

        }
        void VectorAdd_23_ActionCollection(object instance, object item)
        {
            var collection = (global::System.Collections.Generic.ICollection<global::Windows.UI.Xaml.DependencyObject>)instance;
            var typedItem = (global::Windows.UI.Xaml.DependencyObject)item;
            collection.Add(typedItem); 

        }
        global::Windows.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType xamlType = null;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];

            switch (typeIndex)
            {

            case 0:// ThunderboltControlApp.Converters.ObjectExistsToVisible
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_0_ObjectExistsToVisible;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 1:// Object
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 2:// ThunderboltControlApp.Converters.BoolToVisible
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_2_BoolToVisible;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 3:// ThunderboltControlApp.Views.AboutPage
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_3_AboutPage;
                    userType.AddMemberName("ViewModel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 4:// Windows.UI.Xaml.Controls.Page
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 5:// Windows.UI.Xaml.Controls.UserControl
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 6:// ThunderboltControlApp.ViewModels.AboutViewModel
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.ViewModels.ViewModelBase"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 7:// ThunderboltControlApp.ViewModels.ViewModelBase
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.Helpers.Observable"));
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 8:// ThunderboltControlApp.Helpers.Observable
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_8_Observable;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 9:// ThunderboltControlApp.Converters.CollectionNotEmptyToVisible
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_9_CollectionNotEmptyToVisible;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 10:// ThunderboltControlApp.Converters.InvertVisibilityConverter
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_10_InvertVisibilityConverter;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 11:// ThunderboltControlApp.Converters.InverseBoolToVisible
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_11_InverseBoolToVisible;
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 12:// ThunderboltControlApp.Views.ApproveDevicesPage
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_12_ApproveDevicesPage;
                    userType.AddMemberName("ViewModel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 13:// ThunderboltControlApp.ViewModels.ApproveDevicesViewModel
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.ViewModels.ViewModelBase"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 14:// ThunderboltControlApp.Views.ManageApprovedDevicesPage
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_14_ManageApprovedDevicesPage;
                    userType.AddMemberName("ViewModel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 15:// ThunderboltControlApp.ViewModels.ManageApprovedDevicesViewModel
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.ViewModels.ViewModelBase"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 16:// Microsoft.Xaml.Interactivity.Interaction
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.AddMemberName("Behaviors");
                    xamlType = userType;
                }
                break;

            case 17:// Microsoft.Xaml.Interactivity.BehaviorCollection
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                    userType.CollectionAdd = VectorAdd_17_BehaviorCollection;
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                }
                break;

            case 18:// Windows.UI.Xaml.DependencyObjectCollection
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 19:// Windows.UI.Xaml.DependencyObject
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 20:// Microsoft.Xaml.Interactions.Core.EventTriggerBehavior
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                    userType.Activator = Activate_20_EventTriggerBehavior;
                    userType.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType.AddMemberName("EventName");
                    userType.AddMemberName("SourceObject");
                    xamlType = userType;
                }
                break;

            case 21:// Microsoft.Xaml.Interactivity.Trigger
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                    userType.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType.AddMemberName("Actions");
                    xamlType = userType;
                }
                break;

            case 22:// Microsoft.Xaml.Interactivity.Behavior
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.AddMemberName("AssociatedObject");
                    xamlType = userType;
                }
                break;

            case 23:// Microsoft.Xaml.Interactivity.ActionCollection
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObjectCollection"));
                    userType.CollectionAdd = VectorAdd_23_ActionCollection;
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                }
                break;

            case 24:// String
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 25:// Microsoft.Xaml.Interactions.Core.InvokeCommandAction
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.DependencyObject"));
                    userType.Activator = Activate_25_InvokeCommandAction;
                    userType.AddMemberName("Command");
                    userType.AddMemberName("CommandParameter");
                    userType.AddMemberName("InputConverter");
                    userType.AddMemberName("InputConverterParameter");
                    userType.AddMemberName("InputConverterLanguage");
                    xamlType = userType;
                }
                break;

            case 26:// System.Windows.Input.ICommand
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                    userType.SetIsReturnTypeStub();
                    xamlType = userType;
                }
                break;

            case 27:// Windows.UI.Xaml.Data.IValueConverter
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 28:// ThunderboltControlApp.Views.ShellPage
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_28_ShellPage;
                    userType.AddMemberName("ViewModel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 29:// ThunderboltControlApp.ViewModels.ShellViewModel
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.Helpers.Observable"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 30:// ThunderboltControlApp.Views.AttachedDevicesPage
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Windows.UI.Xaml.Controls.Page"));
                    userType.Activator = Activate_30_AttachedDevicesPage;
                    userType.AddMemberName("ViewModel");
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 31:// ThunderboltControlApp.ViewModels.AttachedDevicesViewModel
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("ThunderboltControlApp.ViewModels.ViewModelBase"));
                    userType.SetIsReturnTypeStub();
                    userType.SetIsLocalType();
                    xamlType = userType;
                }
                break;

            case 32:// Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions
                {
                    global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType userType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    userType.Activator = Activate_32_NavigationViewExtensions;
                    userType.AddMemberName("SelectedIndex");
                    userType.AddMemberName("CollapseOnClick");
                    userType.SetIsBindable();
                    xamlType = userType;
                }
                break;

            case 33:// Int32
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 34:// Windows.UI.Xaml.Controls.NavigationView
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;

            case 35:// Boolean
                xamlType = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            }
            return xamlType;
        }
        private global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    var  otherProviders = new global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Windows.UI.Xaml.Markup.IXamlMetadataProvider xmp;
                    xmp = new global::Microsoft.Toolkit.Uwp.UI.Controls.Microsoft_Toolkit_Uwp_UI_Controls_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(xmp);
                    xmp = new global::Microsoft.Toolkit.Uwp.UI.Microsoft_Toolkit_Uwp_UI_XamlTypeInfo.XamlMetaDataProvider();
                    otherProviders.Add(xmp);
                    _otherProviders = otherProviders;
                }
                return _otherProviders;
            }
        }

        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xt = null;
            global::Windows.UI.Xaml.Markup.IXamlType xtFallback = null;
            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                xt = xmp.GetXamlType(typeName);
                if (xt != null)
                {
                    if (xt.IsConstructible)
                    {
                        return xt;
                    }
                    xtFallback = xt;
                }
            }
            return xtFallback;
        }

        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xt = null;
            global::Windows.UI.Xaml.Markup.IXamlType xtFallback = null;
            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                xt = xmp.GetXamlType(type);
                if (xt != null)
                {
                    if (xt.IsConstructible)
                    {
                        return xt;
                    }
                    xtFallback = xt;
                }
            }
            return xtFallback;
        }

        object get_0_AboutPage_ViewModel(object instance)
        {
            var that = (global::ThunderboltControlApp.Views.AboutPage)instance;
            return that.ViewModel;
        }

        object get_1_ApproveDevicesPage_ViewModel(object instance)
        {
            var that = (global::ThunderboltControlApp.Views.ApproveDevicesPage)instance;
            return that.ViewModel;
        }

        object get_2_ManageApprovedDevicesPage_ViewModel(object instance)
        {
            var that = (global::ThunderboltControlApp.Views.ManageApprovedDevicesPage)instance;
            return that.ViewModel;
        }

        object get_3_Interaction_Behaviors(object instance)
        {
            return (object) global::Microsoft.Xaml.Interactivity.Interaction.GetBehaviors((global::Windows.UI.Xaml.DependencyObject) instance);
        }
        void set_3_Interaction_Behaviors(object instance, object Value)
        {
            global::Microsoft.Xaml.Interactivity.Interaction.SetBehaviors((global::Windows.UI.Xaml.DependencyObject) instance, (global::Microsoft.Xaml.Interactivity.BehaviorCollection) Value);
        }

        object get_4_Trigger_Actions(object instance)
        {
            var that = (global::Microsoft.Xaml.Interactivity.Trigger)instance;
            return that.Actions;
        }

        object get_5_EventTriggerBehavior_EventName(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior) instance).EventName;
        }
        void set_5_EventTriggerBehavior_EventName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior) instance).EventName = (string) Value;
        }

        object get_6_EventTriggerBehavior_SourceObject(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior) instance).SourceObject;
        }
        void set_6_EventTriggerBehavior_SourceObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior) instance).SourceObject = Value;
        }

        object get_7_Behavior_AssociatedObject(object instance)
        {
            var that = (global::Microsoft.Xaml.Interactivity.Behavior)instance;
            return that.AssociatedObject;
        }

        object get_8_InvokeCommandAction_Command(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).Command;
        }
        void set_8_InvokeCommandAction_Command(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).Command = (global::System.Windows.Input.ICommand) Value;
        }

        object get_9_InvokeCommandAction_CommandParameter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).CommandParameter;
        }
        void set_9_InvokeCommandAction_CommandParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).CommandParameter = Value;
        }

        object get_10_InvokeCommandAction_InputConverter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverter;
        }
        void set_10_InvokeCommandAction_InputConverter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverter = (global::Windows.UI.Xaml.Data.IValueConverter) Value;
        }

        object get_11_InvokeCommandAction_InputConverterParameter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverterParameter;
        }
        void set_11_InvokeCommandAction_InputConverterParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverterParameter = Value;
        }

        object get_12_InvokeCommandAction_InputConverterLanguage(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverterLanguage;
        }
        void set_12_InvokeCommandAction_InputConverterLanguage(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction) instance).InputConverterLanguage = (string) Value;
        }

        object get_13_ShellPage_ViewModel(object instance)
        {
            var that = (global::ThunderboltControlApp.Views.ShellPage)instance;
            return that.ViewModel;
        }

        object get_14_AttachedDevicesPage_ViewModel(object instance)
        {
            var that = (global::ThunderboltControlApp.Views.AttachedDevicesPage)instance;
            return that.ViewModel;
        }

        object get_15_NavigationViewExtensions_SelectedIndex(object instance)
        {
            return (object) global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.GetSelectedIndex((global::Windows.UI.Xaml.Controls.NavigationView) instance);
        }
        void set_15_NavigationViewExtensions_SelectedIndex(object instance, object Value)
        {
            global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.SetSelectedIndex((global::Windows.UI.Xaml.Controls.NavigationView) instance, (global::System.Int32) Value);
        }

        object get_16_NavigationViewExtensions_CollapseOnClick(object instance)
        {
            return (object) global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.GetCollapseOnClick((global::Windows.UI.Xaml.Controls.NavigationView) instance);
        }
        void set_16_NavigationViewExtensions_CollapseOnClick(object instance, object Value)
        {
            global::Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.SetCollapseOnClick((global::Windows.UI.Xaml.Controls.NavigationView) instance, (global::System.Boolean) Value);
        }
        global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember member = null;
            switch (longMemberName)
            {

            case "ThunderboltControlApp.Views.AboutPage.ViewModel":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("ThunderboltControlApp.Views.AboutPage");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "ViewModel", "ThunderboltControlApp.ViewModels.AboutViewModel");
                    member.Getter = get_0_AboutPage_ViewModel;
                    member.SetIsReadOnly();
                }
                break;

            case "ThunderboltControlApp.Views.ApproveDevicesPage.ViewModel":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("ThunderboltControlApp.Views.ApproveDevicesPage");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "ViewModel", "ThunderboltControlApp.ViewModels.ApproveDevicesViewModel");
                    member.Getter = get_1_ApproveDevicesPage_ViewModel;
                    member.SetIsReadOnly();
                }
                break;

            case "ThunderboltControlApp.Views.ManageApprovedDevicesPage.ViewModel":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("ThunderboltControlApp.Views.ManageApprovedDevicesPage");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "ViewModel", "ThunderboltControlApp.ViewModels.ManageApprovedDevicesViewModel");
                    member.Getter = get_2_ManageApprovedDevicesPage_ViewModel;
                    member.SetIsReadOnly();
                }
                break;

            case "Microsoft.Xaml.Interactivity.Interaction.Behaviors":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactivity.Interaction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "Behaviors", "Microsoft.Xaml.Interactivity.BehaviorCollection");
                    member.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                    member.SetIsAttachable();
                    member.Getter = get_3_Interaction_Behaviors;
                    member.Setter = set_3_Interaction_Behaviors;
                }
                break;

            case "Microsoft.Xaml.Interactivity.Trigger.Actions":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "Actions", "Microsoft.Xaml.Interactivity.ActionCollection");
                    member.SetIsDependencyProperty();
                    member.Getter = get_4_Trigger_Actions;
                    member.SetIsReadOnly();
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.EventName":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "EventName", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_5_EventTriggerBehavior_EventName;
                    member.Setter = set_5_EventTriggerBehavior_EventName;
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.SourceObject":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "SourceObject", "Object");
                    member.SetIsDependencyProperty();
                    member.Getter = get_6_EventTriggerBehavior_SourceObject;
                    member.Setter = set_6_EventTriggerBehavior_SourceObject;
                }
                break;

            case "Microsoft.Xaml.Interactivity.Behavior.AssociatedObject":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "AssociatedObject", "Windows.UI.Xaml.DependencyObject");
                    member.Getter = get_7_Behavior_AssociatedObject;
                    member.SetIsReadOnly();
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.Command":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "Command", "System.Windows.Input.ICommand");
                    member.SetIsDependencyProperty();
                    member.Getter = get_8_InvokeCommandAction_Command;
                    member.Setter = set_8_InvokeCommandAction_Command;
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.CommandParameter":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "CommandParameter", "Object");
                    member.SetIsDependencyProperty();
                    member.Getter = get_9_InvokeCommandAction_CommandParameter;
                    member.Setter = set_9_InvokeCommandAction_CommandParameter;
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverter":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "InputConverter", "Windows.UI.Xaml.Data.IValueConverter");
                    member.SetIsDependencyProperty();
                    member.Getter = get_10_InvokeCommandAction_InputConverter;
                    member.Setter = set_10_InvokeCommandAction_InputConverter;
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterParameter":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "InputConverterParameter", "Object");
                    member.SetIsDependencyProperty();
                    member.Getter = get_11_InvokeCommandAction_InputConverterParameter;
                    member.Setter = set_11_InvokeCommandAction_InputConverterParameter;
                }
                break;

            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterLanguage":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "InputConverterLanguage", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_12_InvokeCommandAction_InputConverterLanguage;
                    member.Setter = set_12_InvokeCommandAction_InputConverterLanguage;
                }
                break;

            case "ThunderboltControlApp.Views.ShellPage.ViewModel":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("ThunderboltControlApp.Views.ShellPage");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "ViewModel", "ThunderboltControlApp.ViewModels.ShellViewModel");
                    member.Getter = get_13_ShellPage_ViewModel;
                    member.SetIsReadOnly();
                }
                break;

            case "ThunderboltControlApp.Views.AttachedDevicesPage.ViewModel":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("ThunderboltControlApp.Views.AttachedDevicesPage");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "ViewModel", "ThunderboltControlApp.ViewModels.AttachedDevicesViewModel");
                    member.Getter = get_14_AttachedDevicesPage_ViewModel;
                    member.SetIsReadOnly();
                }
                break;

            case "Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.SelectedIndex":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "SelectedIndex", "Int32");
                    member.SetTargetTypeName("Windows.UI.Xaml.Controls.NavigationView");
                    member.SetIsAttachable();
                    member.Getter = get_15_NavigationViewExtensions_SelectedIndex;
                    member.Setter = set_15_NavigationViewExtensions_SelectedIndex;
                }
                break;

            case "Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions.CollapseOnClick":
                {
                    var xamlType = (global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlUserType) GetXamlTypeByName("Microsoft.Toolkit.Uwp.UI.Extensions.NavigationViewExtensions");
                    member = new global::ThunderboltControlApp.ThunderboltControlApp_XamlTypeInfo.XamlMember(this, "CollapseOnClick", "Boolean");
                    member.SetTargetTypeName("Windows.UI.Xaml.Controls.NavigationView");
                    member.SetIsAttachable();
                    member.Getter = get_16_NavigationViewExtensions_CollapseOnClick;
                    member.Setter = set_16_NavigationViewExtensions_CollapseOnClick;
                }
                break;
            }
            return member;
        }

        private global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByName = new global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlType>();
        private global::System.Collections.Generic.Dictionary<global::System.Type, global::Windows.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByType = new global::System.Collections.Generic.Dictionary<global::System.Type, global::Windows.UI.Xaml.Markup.IXamlType>();
        private global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember>  _xamlMembers = new global::System.Collections.Generic.Dictionary<string, global::Windows.UI.Xaml.Markup.IXamlMember>();
    }
}
