namespace Tester.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Strings defaultInstance = ((Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Strings())));
        
        public static Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The parameters file is not valid")]
        public string ParametersFileNotValid {
            get {
                return ((string)(this["ParametersFileNotValid"]));
            }
            set {
                this["ParametersFileNotValid"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("An error message was received from the controller")]
        public string ErrorMessageReceived {
            get {
                return ((string)(this["ErrorMessageReceived"]));
            }
            set {
                this["ErrorMessageReceived"] = value;
            }
        }
    }
}
