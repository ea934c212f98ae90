namespace DrawLib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0." +
        "0")]
    internal sealed partial class DrawLib_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static DrawLib_Strings defaultInstance = ((DrawLib_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DrawLib_Strings())));
        
        public static DrawLib_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Please insert Master / Slave file path")]
        public string MasterSlaveFilePathEmpty {
            get {
                return ((string)(this["MasterSlaveFilePathEmpty"]));
            }
            set {
                this["MasterSlaveFilePathEmpty"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The value of Master Gap is not valid")]
        public string InvalidMasterGap {
            get {
                return ((string)(this["InvalidMasterGap"]));
            }
            set {
                this["InvalidMasterGap"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The given end slop is not valid")]
        public string InvalidSlop {
            get {
                return ((string)(this["InvalidSlop"]));
            }
            set {
                this["InvalidSlop"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid Master / Slave values were inserted")]
        public string InvalidMasterSlaveVlaues {
            get {
                return ((string)(this["InvalidMasterSlaveVlaues"]));
            }
            set {
                this["InvalidMasterSlaveVlaues"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The first Master value of the table must be 0")]
        public string FirstMasterValueNotZero {
            get {
                return ((string)(this["FirstMasterValueNotZero"]));
            }
            set {
                this["FirstMasterValueNotZero"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("All the Master values (except the first value) must be larger than 0")]
        public string TableMasterValueNotFirstIsZeroOrNegative {
            get {
                return ((string)(this["TableMasterValueNotFirstIsZeroOrNegative"]));
            }
            set {
                this["TableMasterValueNotFirstIsZeroOrNegative"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Each Master value must be larger than the previouse")]
        public string TableMasterValueIsNotLargerThanPreviouse {
            get {
                return ((string)(this["TableMasterValueIsNotLargerThanPreviouse"]));
            }
            set {
                this["TableMasterValueIsNotLargerThanPreviouse"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("This line cannot be deleted")]
        public string DeletingUnCommitedTableRow {
            get {
                return ((string)(this["DeletingUnCommitedTableRow"]));
            }
            set {
                this["DeletingUnCommitedTableRow"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The start and end indexes can\'t be equal to zero")]
        public string StartEndIndexCantBeZero {
            get {
                return ((string)(this["StartEndIndexCantBeZero"]));
            }
            set {
                this["StartEndIndexCantBeZero"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("The range of the table indexes don\'t match the table length")]
        public string IndexesRangeDontMatchTableLength {
            get {
                return ((string)(this["IndexesRangeDontMatchTableLength"]));
            }
            set {
                this["IndexesRangeDontMatchTableLength"] = value;
            }
        }
    }
}
