namespace PtpPerformanceLib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class PtpPerformanceLib_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static PtpPerformanceLib_Strings defaultInstance = ((PtpPerformanceLib_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new PtpPerformanceLib_Strings())));
        
        public static PtpPerformanceLib_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Timeout: the motion did not reach its target in the allowed time")]
        public string TimeoutOnMotion {
            get {
                return ((string)(this["TimeoutOnMotion"]));
            }
            set {
                this["TimeoutOnMotion"] = value;
            }
        }
    }
}
