namespace IdentificationLib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class IdentificationLib_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static IdentificationLib_Strings defaultInstance = ((IdentificationLib_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new IdentificationLib_Strings())));
        
        public IdentificationLib_Strings() {
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }

        public static IdentificationLib_Strings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while concluding cycle")]
        public string ExceptionOnCycleEnding {
            get {
                return ((string)(this["ExceptionOnCycleEnding"]));
            }
            set {
                this["ExceptionOnCycleEnding"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while writing to the log file")]
        public string ExceptionOnLogWriting {
            get {
                return ((string)(this["ExceptionOnLogWriting"]));
            }
            set {
                this["ExceptionOnLogWriting"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while inserting the new frequencies to the frequencies list")]
        public string ExceptionOnInsertingNewFreqToOriginalList {
            get {
                return ((string)(this["ExceptionOnInsertingNewFreqToOriginalList"]));
            }
            set {
                this["ExceptionOnInsertingNewFreqToOriginalList"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while calculating the new frequencies")]
        public string ExceptionOnCalculatingNewFrequencies {
            get {
                return ((string)(this["ExceptionOnCalculatingNewFrequencies"]));
            }
            set {
                this["ExceptionOnCalculatingNewFrequencies"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while initiating the data for identification running")]
        public string ExceptionOnDataInitForIdentification {
            get {
                return ((string)(this["ExceptionOnDataInitForIdentification"]));
            }
            set {
                this["ExceptionOnDataInitForIdentification"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while sending data of identification process")]
        public string ExceptionOnSendingDataForIdentification {
            get {
                return ((string)(this["ExceptionOnSendingDataForIdentification"]));
            }
            set {
                this["ExceptionOnSendingDataForIdentification"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while ending identification")]
        public string ExceptionOnEnd {
            get {
                return ((string)(this["ExceptionOnEnd"]));
            }
            set {
                this["ExceptionOnEnd"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while writing output data to file")]
        public string ExceptionOnWritingToFile {
            get {
                return ((string)(this["ExceptionOnWritingToFile"]));
            }
            set {
                this["ExceptionOnWritingToFile"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while opening output data to file")]
        public string ExceptionOnOpeningToFile {
            get {
                return ((string)(this["ExceptionOnOpeningToFile"]));
            }
            set {
                this["ExceptionOnOpeningToFile"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Error found in ConFlt")]
        public string ConFltErr {
            get {
                return ((string)(this["ConFltErr"]));
            }
            set {
                this["ConFltErr"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Could not find a position at the table for the new frequencies range")]
        public string CouldNotFindPositionForNewFreqRange {
            get {
                return ((string)(this["CouldNotFindPositionForNewFreqRange"]));
            }
            set {
                this["CouldNotFindPositionForNewFreqRange"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("This line cannot be deleted")]
        public string DeletingUnCommitedTableRow {
            get {
                return ((string)(this["DeletingUnCommitedTableRow"]));
            }
            set {
                this["DeletingUnCommitedTableRow"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception ocured while writing to AFR file")]
        public string ExceptionOnWritingToAFRFile {
            get {
                return ((string)(this["ExceptionOnWritingToAFRFile"]));
            }
            set {
                this["ExceptionOnWritingToAFRFile"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" frequencies were handled")]
        public string FreqWereHandled {
            get {
                return ((string)(this["FreqWereHandled"]));
            }
            set {
                this["FreqWereHandled"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" frequencies were handled\\r\\nDo you wish to lose the data colected so far?")]
        public string ConFltDoYouWishToloseChanges {
            get {
                return ((string)(this["ConFltDoYouWishToloseChanges"]));
            }
            set {
                this["ConFltDoYouWishToloseChanges"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Identification failed due to bad quality")]
        public string IdentificationFailedDueToBadQuality {
            get {
                return ((string)(this["IdentificationFailedDueToBadQuality"]));
            }
            set {
                this["IdentificationFailedDueToBadQuality"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception ocured while handling quality automation")]
        public string ExceptionOnQualityAutomation {
            get {
                return ((string)(this["ExceptionOnQualityAutomation"]));
            }
            set {
                this["ExceptionOnQualityAutomation"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Do you wish to continue?")]
        public string DoYouWishToContinue {
            get {
                return ((string)(this["DoYouWishToContinue"]));
            }
            set {
                this["DoYouWishToContinue"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" out of ")]
        public string OutOfX {
            get {
                return ((string)(this["OutOfX"]));
            }
            set {
                this["OutOfX"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" frequencies for this cycle")]
        public string FreqsForThisCycle {
            get {
                return ((string)(this["FreqsForThisCycle"]));
            }
            set {
                this["FreqsForThisCycle"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception occured while concluding identification process")]
        public string ExceptionOnIdentificationEnd {
            get {
                return ((string)(this["ExceptionOnIdentificationEnd"]));
            }
            set {
                this["ExceptionOnIdentificationEnd"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Not supported by this PC Suite version")]
        public string AutoDesignNotSupported {
            get {
                return ((string)(this["AutoDesignNotSupported"]));
            }
            set {
                this["AutoDesignNotSupported"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid slop received: ")]
        public string InvalidSlopEstimation {
            get {
                return ((string)(this["InvalidSlopEstimation"]));
            }
            set {
                this["InvalidSlopEstimation"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid identification Jm: 0")]
        public string InvalidIdenJm {
            get {
                return ((string)(this["InvalidIdenJm"]));
            }
            set {
                this["InvalidIdenJm"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid identification gain: 0")]
        public string InvalidIdenGain {
            get {
                return ((string)(this["InvalidIdenGain"]));
            }
            set {
                this["InvalidIdenGain"] = value;
            }
        }
    }
}
