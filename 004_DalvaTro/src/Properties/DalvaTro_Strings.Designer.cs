namespace DalvaTro.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0." +
        "0")]
    internal sealed partial class DalvaTro_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DalvaTro_Strings defaultInstance = ((DalvaTro_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DalvaTro_Strings())));
        
        public static DalvaTro_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The menu data file was not found")]
        public string MenuDataFileNotFound {
            get {
                return ((string)(this["MenuDataFileNotFound"]));
            }
            set {
                this["MenuDataFileNotFound"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to read the menu data XML file")]
        public string FailedReadMenuDataXML {
            get {
                return ((string)(this["FailedReadMenuDataXML"]));
            }
            set {
                this["FailedReadMenuDataXML"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("General error during menu initiation")]
        public string GeneralErrorDuringMenuInitiation {
            get {
                return ((string)(this["GeneralErrorDuringMenuInitiation"]));
            }
            set {
                this["GeneralErrorDuringMenuInitiation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Error on start")]
        public string ErrorOnStart {
            get {
                return ((string)(this["ErrorOnStart"]));
            }
            set {
                this["ErrorOnStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The version file was not found")]
        public string VersionFileNotFound {
            get {
                return ((string)(this["VersionFileNotFound"]));
            }
            set {
                this["VersionFileNotFound"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sending the starting command...")]
        public string SendingStartingCommand {
            get {
                return ((string)(this["SendingStartingCommand"]));
            }
            set {
                this["SendingStartingCommand"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Downloading the firmware file...")]
        public string DownloadingFirmwareFile {
            get {
                return ((string)(this["DownloadingFirmwareFile"]));
            }
            set {
                this["DownloadingFirmwareFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("An error occurred during: ")]
        public string ErrorOcuredDuring {
            get {
                return ((string)(this["ErrorOcuredDuring"]));
            }
            set {
                this["ErrorOcuredDuring"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" reply - ")]
        public string ReplyError {
            get {
                return ((string)(this["ReplyError"]));
            }
            set {
                this["ReplyError"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The controller reported firmware version")]
        public string ReportedFWVersion {
            get {
                return ((string)(this["ReportedFWVersion"]));
            }
            set {
                this["ReportedFWVersion"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("which does not match the file's firmware version")]
        public string ReportedFWDontMatchFileFW {
            get {
                return ((string)(this["ReportedFWDontMatchFileFW"]));
            }
            set {
                this["ReportedFWDontMatchFileFW"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VersionRequest reply")]
        public string VersionRequestReply {
            get {
                return ((string)(this["VersionRequestReply"]));
            }
            set {
                this["VersionRequestReply"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Please notify your supplier.")]
        public string NotifyCynevex {
            get {
                return ((string)(this["NotifyCynevex"]));
            }
            set {
                this["NotifyCynevex"] = value;
            }
        }
    }
}
