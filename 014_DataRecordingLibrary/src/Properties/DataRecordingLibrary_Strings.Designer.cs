namespace DataRecordingLibrary.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class DataRecordingLibrary_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DataRecordingLibrary_Strings defaultInstance = ((DataRecordingLibrary_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DataRecordingLibrary_Strings())));
        
        public static DataRecordingLibrary_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to create the graphic viewer")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ErrorGraphicViewerConstructor {
            get {
                return ((string)(this["ErrorGraphicViewerConstructor"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to load the graphic viewer")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ErrorGraphicViewerLoad {
            get {
                return ((string)(this["ErrorGraphicViewerLoad"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Error while waiting for the recording to end")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ErrorWhileWatingRecordingEnd {
            get {
                return ((string)(this["ErrorWhileWatingRecordingEnd"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to read the template file")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ExceptionOnGetTemplatFileData {
            get {
                return ((string)(this["ExceptionOnGetTemplatFileData"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to apply the template file to the recorded data")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ExceptionOnSetTemplateToChartList {
            get {
                return ((string)(this["ExceptionOnSetTemplateToChartList"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to write the recording file")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ExceptionOnWriteFile {
            get {
                return ((string)(this["ExceptionOnWriteFile"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to get the recording file path")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ExcetpionOnGetRecordingFilePath {
            get {
                return ((string)(this["ExcetpionOnGetRecordingFilePath"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("No parameters were selected for recording")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string NoParametersSelected {
            get {
                return ((string)(this["NoParametersSelected"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("Uploading the recorded data. This might take some time")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string UploadingMightTakeSomeTime {
            get {
                return ((string)(this["UploadingMightTakeSomeTime"]));
            }
        }
    }
}
