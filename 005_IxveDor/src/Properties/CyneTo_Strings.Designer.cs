namespace CyneTo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class CyneTo_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static CyneTo_Strings defaultInstance = ((CyneTo_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CyneTo_Strings())));
        
        public static CyneTo_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to read the controller description (About)")]
        public string AboutFailed {
            get {
                return ((string)(this["AboutFailed"]));
            }
            set {
                this["AboutFailed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The controller description file is corrupted")]
        public string AboutFileCorrupetd {
            get {
                return ((string)(this["AboutFileCorrupetd"]));
            }
            set {
                this["AboutFileCorrupetd"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The controller description file does not match the controller data")]
        public string AboutFileDontMatchControllerData {
            get {
                return ((string)(this["AboutFileDontMatchControllerData"]));
            }
            set {
                this["AboutFileDontMatchControllerData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The controller is in boot state")]
        public string BootState {
            get {
                return ((string)(this["BootState"]));
            }
            set {
                this["BootState"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The Communicator returned an error")]
        public string CommunicatorReturnedError {
            get {
                return ((string)(this["CommunicatorReturnedError"]));
            }
            set {
                this["CommunicatorReturnedError"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The connected controller is not of the connection's controller type")]
        public string ConnectingInvalidControllerType {
            get {
                return ((string)(this["ConnectingInvalidControllerType"]));
            }
            set {
                this["ConnectingInvalidControllerType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The end of the About message was not found")]
        public string EndAboutMessageNotFound {
            get {
                return ((string)(this["EndAboutMessageNotFound"]));
            }
            set {
                this["EndAboutMessageNotFound"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception on function ")]
        public string ExceptionOnFunction {
            get {
                return ((string)(this["ExceptionOnFunction"]));
            }
            set {
                this["ExceptionOnFunction"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to get the controller type")]
        public string FailedGetControllerType {
            get {
                return ((string)(this["FailedGetControllerType"]));
            }
            set {
                this["FailedGetControllerType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to open the connection")]
        public string FailedOpen {
            get {
                return ((string)(this["FailedOpen"]));
            }
            set {
                this["FailedOpen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to read the controller identity")]
        public string IdentityFailed {
            get {
                return ((string)(this["IdentityFailed"]));
            }
            set {
                this["IdentityFailed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid attribute data in the About message")]
        public string InvalidAtributeData {
            get {
                return ((string)(this["InvalidAtributeData"]));
            }
            set {
                this["InvalidAtributeData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid controller identity data")]
        public string InvalidIdentityData {
            get {
                return ((string)(this["InvalidIdentityData"]));
            }
            set {
                this["InvalidIdentityData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Message data in the About message is too short")]
        public string MessageDataIsTooShort {
            get {
                return ((string)(this["MessageDataIsTooShort"]));
            }
            set {
                this["MessageDataIsTooShort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Open connection failed")]
        public string OpenConnectionFailed {
            get {
                return ((string)(this["OpenConnectionFailed"]));
            }
            set {
                this["OpenConnectionFailed"] = value;
            }
        }
    }
}
