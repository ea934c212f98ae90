namespace Communicator.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Communicator_Strings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Communicator_Strings defaultInstance = ((Communicator_Strings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Communicator_Strings())));
        
        public static Communicator_Strings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Error on socket construction")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ErrorSocketConstruction {
            get {
                return ((string)(this["ErrorSocketConstruction"]));
            }
            set {
                this["ErrorSocketConstruction"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid message from controller")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string InvalidMessageFromController {
            get {
                return ((string)(this["InvalidMessageFromController"]));
            }
            set {
                this["InvalidMessageFromController"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Open new connection: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string OpenNewConnection {
            get {
                return ((string)(this["OpenNewConnection"]));
            }
            set {
                this["OpenNewConnection"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Failed to open RS-232 port exception:")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedOpenRS232Exception {
            get {
                return ((string)(this["FailedOpenRS232Exception"]));
            }
            set {
                this["FailedOpenRS232Exception"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Failed to open port")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedOpenPort {
            get {
                return ((string)(this["FailedOpenPort"]));
            }
            set {
                this["FailedOpenPort"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sent message to controller: Communicator:")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string SentMessageToController {
            get {
                return ((string)(this["SentMessageToController"]));
            }
            set {
                this["SentMessageToController"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Communication is not open")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string CommunicationNotOpen {
            get {
                return ((string)(this["CommunicationNotOpen"]));
            }
            set {
                this["CommunicationNotOpen"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Exception on send message: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ExceptionSendMessage {
            get {
                return ((string)(this["ExceptionSendMessage"]));
            }
            set {
                this["ExceptionSendMessage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Closing controller: Communicator: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ClosingController {
            get {
                return ((string)(this["ClosingController"]));
            }
            set {
                this["ClosingController"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Exception on closing connector: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ExceptionClosingConnector {
            get {
                return ((string)(this["ExceptionClosingConnector"]));
            }
            set {
                this["ExceptionClosingConnector"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Received message from controller:")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ReceivedMessageFromController {
            get {
                return ((string)(this["ReceivedMessageFromController"]));
            }
            set {
                this["ReceivedMessageFromController"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Time from send to receive = ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string TimeFromSendToReceive {
            get {
                return ((string)(this["TimeFromSendToReceive"]));
            }
            set {
                this["TimeFromSendToReceive"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Exception on receive message: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ExceptionReceiveMessage {
            get {
                return ((string)(this["ExceptionReceiveMessage"]));
            }
            set {
                this["ExceptionReceiveMessage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Connection initiation finished")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string ConnectionInitiationFinished {
            get {
                return ((string)(this["ConnectionInitiationFinished"]));
            }
            set {
                this["ConnectionInitiationFinished"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Invalid message received: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string InvalidMessageReceived {
            get {
                return ((string)(this["InvalidMessageReceived"]));
            }
            set {
                this["InvalidMessageReceived"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Failed to open RS-232 port exception:")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedOpenRS232PortException {
            get {
                return ((string)(this["FailedOpenRS232PortException"]));
            }
            set {
                this["FailedOpenRS232PortException"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Failed to init communicator:")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedInitCommunicator {
            get {
                return ((string)(this["FailedInitCommunicator"]));
            }
            set {
                this["FailedInitCommunicator"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PC Suite: Failed to sned message: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string FailedToSnedMessage {
            get {
                return ((string)(this["FailedToSnedMessage"]));
            }
            set {
                this["FailedToSnedMessage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No replay received")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string NoReplyReceived {
            get {
                return ((string)(this["NoReplyReceived"]));
            }
            set {
                this["NoReplyReceived"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Null replay received")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string NullReplyReceived {
            get {
                return ((string)(this["NullReplyReceived"]));
            }
            set {
                this["NullReplyReceived"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PellaFen is used by QX PC Suite to access the communication channels. " +
            "\r\nClosing the Communicator will prevent the any communication by the PC Suite.\r\n\r\n" +
            "Are you sure you want to close the Communicator?")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string AreYouSureYouWishToClose {
            get {
                return ((string)(this["AreYouSureYouWishToClose"]));
            }
            set {
                this["AreYouSureYouWishToClose"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Bytes from controller: ")]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public string BytesFromController {
            get {
                return ((string)(this["BytesFromController"]));
            }
            set {
                this["BytesFromController"] = value;
            }
        }
    }
}
