namespace Communications.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Communications_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Communications_Strings defaultInstance = ((Communications_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Communications_Strings())));
        
        public static Communications_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Communication with the Communicator disconnected>\r")]
        public string CommunicationWithCynevexCommunicatorDisconnected {
            get {
                return ((string)(this["CommunicationWithCynevexCommunicatorDisconnected"]));
            }
            set {
                this["CommunicationWithCynevexCommunicatorDisconnected"] = value;
            }
        }
    }
}
