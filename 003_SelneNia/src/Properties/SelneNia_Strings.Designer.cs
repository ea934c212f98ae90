namespace SelneNia.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed partial class SelneNia_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static SelneNia_Strings defaultInstance = ((SelneNia_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SelneNia_Strings())));
        
        public static SelneNia_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected product was not found")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string WorkWithOfflineAbount_ProductNotFound {
            get {
                return ((string)(this["WorkWithOfflineAbount_ProductNotFound"]));
            }
            set {
                this["WorkWithOfflineAbount_ProductNotFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected version was not found")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string WorkWithOfflineAbount_VersionNotFound {
            get {
                return ((string)(this["WorkWithOfflineAbount_VersionNotFound"]));
            }
            set {
                this["WorkWithOfflineAbount_VersionNotFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("There is no data for the selected product and version")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string WorkWithOfflineAbount_NoDataForProductVersion {
            get {
                return ((string)(this["WorkWithOfflineAbount_NoDataForProductVersion"]));
            }
            set {
                this["WorkWithOfflineAbount_NoDataForProductVersion"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Please consult Cynevex")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ConsultCynevex {
            get {
                return ((string)(this["ConsultCynevex"]));
            }
            set {
                this["ConsultCynevex"] = value;
            }
        }
    }
}
