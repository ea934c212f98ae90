namespace Compiler.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Compiler_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Compiler_Strings defaultInstance = ((Compiler_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Compiler_Strings())));
        
        public static Compiler_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Main program file (.pup) was not found in the project")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string MainFileNotFound {
            get {
                return ((string)(this["MainFileNotFound"]));
            }
            set {
                this["MainFileNotFound"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to find header file: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FaileToFindPuhFile {
            get {
                return ((string)(this["FaileToFindPuhFile"]));
            }
            set {
                this["FaileToFindPuhFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Only header files (.puh) may be included")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string IncludeFileNotPuh {
            get {
                return ((string)(this["IncludeFileNotPuh"]));
            }
            set {
                this["IncludeFileNotPuh"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The included file is not part of the project")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string IncludeFileNotInProject {
            get {
                return ((string)(this["IncludeFileNotInProject"]));
            }
            set {
                this["IncludeFileNotInProject"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The included file does not exist")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string IncludeFileDontExist {
            get {
                return ((string)(this["IncludeFileDontExist"]));
            }
            set {
                this["IncludeFileDontExist"] = value;
            }
        }
    }
}
