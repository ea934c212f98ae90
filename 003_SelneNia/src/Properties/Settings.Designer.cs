namespace SelneNia.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF00C800")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_GreenLedOn {
            get {
                return ((string)(this["CLR_GreenLedOn"]));
            }
            set {
                this["CLR_GreenLedOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF0A3C0A")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_GreenLedOff {
            get {
                return ((string)(this["CLR_GreenLedOff"]));
            }
            set {
                this["CLR_GreenLedOff"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFD700")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_YellowLedOn {
            get {
                return ((string)(this["CLR_YellowLedOn"]));
            }
            set {
                this["CLR_YellowLedOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF4B410A")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_YellowLedOff {
            get {
                return ((string)(this["CLR_YellowLedOff"]));
            }
            set {
                this["CLR_YellowLedOff"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFF0000")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_RedLedOn {
            get {
                return ((string)(this["CLR_RedLedOn"]));
            }
            set {
                this["CLR_RedLedOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF460A0A")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_RedLedOff {
            get {
                return ((string)(this["CLR_RedLedOff"]));
            }
            set {
                this["CLR_RedLedOff"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF2B5797")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_MainTop1 {
            get {
                return ((string)(this["CLR_MainTop1"]));
            }
            set {
                this["CLR_MainTop1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FF000000")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_TextBlack {
            get {
                return ((string)(this["CLR_TextBlack"]));
            }
            set {
                this["CLR_TextBlack"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#00FFFFFF")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CLR_Transparent {
            get {
                return ((string)(this["CLR_Transparent"]));
            }
            set {
                this["CLR_Transparent"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 228, 225")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonErrBG {
            get {
                return ((global::System.Drawing.Color)(this["BalloonErrBG"]));
            }
            set {
                this["BalloonErrBG"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("178, 34, 34")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonErrFGLabel {
            get {
                return ((global::System.Drawing.Color)(this["BalloonErrFGLabel"]));
            }
            set {
                this["BalloonErrFGLabel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("64, 0, 0")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonErrFGText {
            get {
                return ((global::System.Drawing.Color)(this["BalloonErrFGText"]));
            }
            set {
                this["BalloonErrFGText"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240, 248, 255")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonInfoBG {
            get {
                return ((global::System.Drawing.Color)(this["BalloonInfoBG"]));
            }
            set {
                this["BalloonInfoBG"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 70, 140")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonInfoFGLabel {
            get {
                return ((global::System.Drawing.Color)(this["BalloonInfoFGLabel"]));
            }
            set {
                this["BalloonInfoFGLabel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 0")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public global::System.Drawing.Color BalloonInfoFGText {
            get {
                return ((global::System.Drawing.Color)(this["BalloonInfoFGText"]));
            }
            set {
                this["BalloonInfoFGText"] = value;
            }
        }
    }
}
