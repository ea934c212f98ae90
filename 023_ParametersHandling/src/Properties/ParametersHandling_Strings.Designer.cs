namespace ParametersHandling.Properties {
    [
        global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(),
        global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0"),
        global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)
    ]
    internal sealed partial class ParametersHandling_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ParametersHandling_Strings defaultInstance = ((ParametersHandling_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ParametersHandling_Strings())));
        
        public static ParametersHandling_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Please enter file path")]
        public string PleaseEnterFilePath {
            get {
                return ((string)(this["PleaseEnterFilePath"]));
            }
            set {
                this["PleaseEnterFilePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected directory dosen't exist")]
        public string SelectedDirectoryDosentExist {
            get {
                return ((string)(this["SelectedDirectoryDosentExist"]));
            }
            set {
                this["SelectedDirectoryDosentExist"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected file doesn’t exist")]
        public string SelectedFileDoesntExist {
            get {
                return ((string)(this["SelectedFileDoesntExist"]));
            }
            set {
                this["SelectedFileDoesntExist"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The parameters file is empty")]
        public string ParametersFileEmpty {
            get {
                return ((string)(this["ParametersFileEmpty"]));
            }
            set {
                this["ParametersFileEmpty"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("A line that is not comment or implementation found in the parameters file")]
        public string LineNotValidFoundInParametersFile {
            get {
                return ((string)(this["LineNotValidFoundInParametersFile"]));
            }
            set {
                this["LineNotValidFoundInParametersFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Please enter file path")]
        public string EnterFilePath {
            get {
                return ((string)(this["EnterFilePath"]));
            }
            set {
                this["EnterFilePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Parameters saved to controller Flash")]
        public string ParametersSavedToControllerFlash {
            get {
                return ((string)(this["ParametersSavedToControllerFlash"]));
            }
            set {
                this["ParametersSavedToControllerFlash"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Parameters were not saved to controller Flash")]
        public string ParametersNotSavedToControllerFlash {
            get {
                return ((string)(this["ParametersNotSavedToControllerFlash"]));
            }
            set {
                this["ParametersNotSavedToControllerFlash"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Save operation failed")]
        public string SaveOperationFailed {
            get {
                return ((string)(this["SaveOperationFailed"]));
            }
            set {
                this["SaveOperationFailed"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Are you sure you wish to cancel?")]
        public string AreYouSureYouWishToCancel {
            get {
                return ((string)(this["AreYouSureYouWishToCancel"]));
            }
            set {
                this["AreYouSureYouWishToCancel"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No connection selected")]
        public string NoConnectionSelected {
            get {
                return ((string)(this["NoConnectionSelected"]));
            }
            set {
                this["NoConnectionSelected"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid parameters list for uploading")]
        public string InvalidParametersListForUploading {
            get {
                return ((string)(this["InvalidParametersListForUploading"]));
            }
            set {
                this["InvalidParametersListForUploading"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No parameters to handle")]
        public string NoParametersToHandle {
            get {
                return ((string)(this["NoParametersToHandle"]));
            }
            set {
                this["NoParametersToHandle"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected file already exist\\r\\nWould you like to overwrite it?")]
        public string SelectedFileAlreadyExist {
            get {
                return ((string)(this["SelectedFileAlreadyExist"]));
            }
            set {
                this["SelectedFileAlreadyExist"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The selected file is already in use by another process")]
        public string FileInUse {
            get {
                return ((string)(this["FileInUse"]));
            }
            set {
                this["FileInUse"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("This will permanently overwrite the parameters currently in the connected unit.\\r" +
            "\\nPlease confirm.")]
        public string ConfirmSaveToFlash {
            get {
                return ((string)(this["ConfirmSaveToFlash"]));
            }
            set {
                this["ConfirmSaveToFlash"] = value;
            }
        }
    }
}
