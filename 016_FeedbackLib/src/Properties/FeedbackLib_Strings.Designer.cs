namespace FeedbackLib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class FeedbackLib_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static FeedbackLib_Strings defaultInstance = ((FeedbackLib_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new FeedbackLib_Strings())));
        
        public static FeedbackLib_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The range of the first encoder was not found.")]
        public string ErrorMapping_EasyFillingFirstEncoderRangeNotFound {
            get {
                return ((string)(this["ErrorMapping_EasyFillingFirstEncoderRangeNotFound"]));
            }
            set {
                this["ErrorMapping_EasyFillingFirstEncoderRangeNotFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The range of the second encoder was not found.")]
        public string ErrorMapping_EasyFillingSecondEncoderRangeNotFound {
            get {
                return ((string)(this["ErrorMapping_EasyFillingSecondEncoderRangeNotFound"]));
            }
            set {
                this["ErrorMapping_EasyFillingSecondEncoderRangeNotFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The number of rows / columns in the table should match the defined number of encoders" +
            "")]
        public string ErrorMapping_ReadFromTextFileRowColDontMatchData {
            get {
                return ((string)(this["ErrorMapping_ReadFromTextFileRowColDontMatchData"]));
            }
            set {
                this["ErrorMapping_ReadFromTextFileRowColDontMatchData"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The values in the table must be integer")]
        public string ErrorMapping_TableValueNotInteger {
            get {
                return ((string)(this["ErrorMapping_TableValueNotInteger"]));
            }
            set {
                this["ErrorMapping_TableValueNotInteger"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The difference between the tabel indexes is larger than the table actual length.")]
        public string Event_DiffOfIndexesMoreThenTableLength {
            get {
                return ((string)(this["Event_DiffOfIndexesMoreThenTableLength"]));
            }
            set {
                this["Event_DiffOfIndexesMoreThenTableLength"] = value;
            }
        }
    }
}
