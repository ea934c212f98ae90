namespace Charter.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class CharterLib_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static CharterLib_Strings defaultInstance = ((CharterLib_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CharterLib_Strings())));
        
        public static CharterLib_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to initiate chart data")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string FailedInitiateChartData {
            get {
                return ((string)(this["FailedInitiateChartData"]));
            }
            set {
                this["FailedInitiateChartData"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid graph file")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string InvalidGraphFile {
            get {
                return ((string)(this["InvalidGraphFile"]));
            }
            set {
                this["InvalidGraphFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The new vector name already exist. Do you wish to overwrite it?")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string NewVectorNameExist {
            get {
                return ((string)(this["NewVectorNameExist"]));
            }
            set {
                this["NewVectorNameExist"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The new vector name is not set")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string NewVectorNameEmpty {
            get {
                return ((string)(this["NewVectorNameEmpty"]));
            }
            set {
                this["NewVectorNameEmpty"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The new vector was created")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string NewVectorCreated {
            get {
                return ((string)(this["NewVectorCreated"]));
            }
            set {
                this["NewVectorCreated"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to use the template graphic data file.\\r\\nReason: template content does not m" +
            "atch the recorded data.\\r\\nRecorded data is displayed ignoring the template fil" +
            "e.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string TemplateDontMatchRecordedData {
            get {
                return ((string)(this["TemplateDontMatchRecordedData"]));
            }
            set {
                this["TemplateDontMatchRecordedData"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Can’t perform Step analysis for vector which is used as X axis in the selected ch" +
            "art.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StepAnalysisCantOnXAxis {
            get {
                return ((string)(this["StepAnalysisCantOnXAxis"]));
            }
            set {
                this["StepAnalysisCantOnXAxis"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Can’t perform step analysis for damped response. Must be under-damped response.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StepAnalysisDampedResponse {
            get {
                return ((string)(this["StepAnalysisDampedResponse"]));
            }
            set {
                this["StepAnalysisDampedResponse"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Can’t perform step analysis when start and end values are equal.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StepAnalysisStartEndValuesEqual {
            get {
                return ((string)(this["StepAnalysisStartEndValuesEqual"]));
            }
            set {
                this["StepAnalysisStartEndValuesEqual"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("For Step analysis, vertical markers must be used to indicate location of step start" +
            " and location of end of response.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StepAnalysisVerticalMarkerMustBeOn {
            get {
                return ((string)(this["StepAnalysisVerticalMarkerMustBeOn"]));
            }
            set {
                this["StepAnalysisVerticalMarkerMustBeOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No data found to analyse.")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StepAnalysisNotDataFound {
            get {
                return ((string)(this["StepAnalysisNotDataFound"]));
            }
            set {
                this["StepAnalysisNotDataFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No data found in the selected range")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StatisticsAnalysisNoDataFound {
            get {
                return ((string)(this["StatisticsAnalysisNoDataFound"]));
            }
            set {
                this["StatisticsAnalysisNoDataFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Save as ended. No parameters were downloaded")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SaveAsEndedNoDownloadDone {
            get {
                return ((string)(this["SaveAsEndedNoDownloadDone"]));
            }
            set {
                this["SaveAsEndedNoDownloadDone"] = value;
            }
        }
    }
}
