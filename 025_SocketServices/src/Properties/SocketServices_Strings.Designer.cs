namespace SocketServices.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class SocketServices_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static SocketServices_Strings defaultInstance = ((SocketServices_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SocketServices_Strings())));
        
        public static SocketServices_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to connect to the communicator")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedToConnect {
            get {
                return ((string)(this["FailedToConnect"]));
            }
            set {
                this["FailedToConnect"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Error occured on ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ErrorOccuredOn {
            get {
                return ((string)(this["ErrorOccuredOn"]));
            }
            set {
                this["ErrorOccuredOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Receive callback setup failed")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ReceiveCallbackSetupFailed {
            get {
                return ((string)(this["ReceiveCallbackSetupFailed"]));
            }
            set {
                this["ReceiveCallbackSetupFailed"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("An existing connection was forcibly closed by the remote host")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ExistingConnectionForciblyClosed {
            get {
                return ((string)(this["ExistingConnectionForciblyClosed"]));
            }
            set {
                this["ExistingConnectionForciblyClosed"] = value;
            }
        }
    }
}
