namespace TellaRix.GARSARASvc {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GARSARAMessage", Namespace="http://tempuri.org/")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GARSARAMember))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ArrayOfString))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<GARSARAMember>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<GARSARAMessage>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MyKeyValuePair))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.List<MyKeyValuePair>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ArrayOfAnyType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(MessageTypes))]
    [System.SerializableAttribute()]
    public partial class GARSARAMessage : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderLogonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderMacAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReceiverLogonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object MessageField;
        
        private MessageTypes MessageTypeField;
        
        private System.DateTime SenderTimeStampField;
        
        private System.DateTime ServerTimeStampField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo5Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private object ExtraInfo6Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderVersionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SenderLogon {
            get {
                return this.SenderLogonField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderLogonField, value) != true)) {
                    this.SenderLogonField = value;
                    this.RaisePropertyChanged("SenderLogon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string SenderMacAddress {
            get {
                return this.SenderMacAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderMacAddressField, value) != true)) {
                    this.SenderMacAddressField = value;
                    this.RaisePropertyChanged("SenderMacAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string ReceiverLogon {
            get {
                return this.ReceiverLogonField;
            }
            set {
                if ((object.ReferenceEquals(this.ReceiverLogonField, value) != true)) {
                    this.ReceiverLogonField = value;
                    this.RaisePropertyChanged("ReceiverLogon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public object Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public MessageTypes MessageType {
            get {
                return this.MessageTypeField;
            }
            set {
                if ((this.MessageTypeField.Equals(value) != true)) {
                    this.MessageTypeField = value;
                    this.RaisePropertyChanged("MessageType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public System.DateTime SenderTimeStamp {
            get {
                return this.SenderTimeStampField;
            }
            set {
                if ((this.SenderTimeStampField.Equals(value) != true)) {
                    this.SenderTimeStampField = value;
                    this.RaisePropertyChanged("SenderTimeStamp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public System.DateTime ServerTimeStamp {
            get {
                return this.ServerTimeStampField;
            }
            set {
                if ((this.ServerTimeStampField.Equals(value) != true)) {
                    this.ServerTimeStampField = value;
                    this.RaisePropertyChanged("ServerTimeStamp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public object ExtraInfo1 {
            get {
                return this.ExtraInfo1Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo1Field, value) != true)) {
                    this.ExtraInfo1Field = value;
                    this.RaisePropertyChanged("ExtraInfo1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public object ExtraInfo2 {
            get {
                return this.ExtraInfo2Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo2Field, value) != true)) {
                    this.ExtraInfo2Field = value;
                    this.RaisePropertyChanged("ExtraInfo2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public object ExtraInfo3 {
            get {
                return this.ExtraInfo3Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo3Field, value) != true)) {
                    this.ExtraInfo3Field = value;
                    this.RaisePropertyChanged("ExtraInfo3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public object ExtraInfo4 {
            get {
                return this.ExtraInfo4Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo4Field, value) != true)) {
                    this.ExtraInfo4Field = value;
                    this.RaisePropertyChanged("ExtraInfo4");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public object ExtraInfo5 {
            get {
                return this.ExtraInfo5Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo5Field, value) != true)) {
                    this.ExtraInfo5Field = value;
                    this.RaisePropertyChanged("ExtraInfo5");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public object ExtraInfo6 {
            get {
                return this.ExtraInfo6Field;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInfo6Field, value) != true)) {
                    this.ExtraInfo6Field = value;
                    this.RaisePropertyChanged("ExtraInfo6");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string SenderVersion {
            get {
                return this.SenderVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderVersionField, value) != true)) {
                    this.SenderVersionField = value;
                    this.RaisePropertyChanged("SenderVersion");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://tempuri.org/", ItemName="string")]
    public partial class ArrayOfString : System.Collections.Generic.List<string> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GARSARAMember", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class GARSARAMember : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UsernameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecureQField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecureAField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DisplayNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DisplayStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FontFaceField;
        
        private int FontColourRField;
        
        private int FontColourGField;
        
        private int FontColourBField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EmailField;
        
        private int FontSizeField;
        
        private bool IsFontBoldField;
        
        private bool IsFontItalicsField;
        
        private bool IsFontUnderlinedField;
        
        private System.DateTime JoinDateField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Username {
            get {
                return this.UsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.UsernameField, value) != true)) {
                    this.UsernameField = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Password {
            get {
                return this.PasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.PasswordField, value) != true)) {
                    this.PasswordField = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string SecureQ {
            get {
                return this.SecureQField;
            }
            set {
                if ((object.ReferenceEquals(this.SecureQField, value) != true)) {
                    this.SecureQField = value;
                    this.RaisePropertyChanged("SecureQ");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string SecureA {
            get {
                return this.SecureAField;
            }
            set {
                if ((object.ReferenceEquals(this.SecureAField, value) != true)) {
                    this.SecureAField = value;
                    this.RaisePropertyChanged("SecureA");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string DisplayName {
            get {
                return this.DisplayNameField;
            }
            set {
                if ((object.ReferenceEquals(this.DisplayNameField, value) != true)) {
                    this.DisplayNameField = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string DisplayStatus {
            get {
                return this.DisplayStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.DisplayStatusField, value) != true)) {
                    this.DisplayStatusField = value;
                    this.RaisePropertyChanged("DisplayStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string FontFace {
            get {
                return this.FontFaceField;
            }
            set {
                if ((object.ReferenceEquals(this.FontFaceField, value) != true)) {
                    this.FontFaceField = value;
                    this.RaisePropertyChanged("FontFace");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public int FontColourR {
            get {
                return this.FontColourRField;
            }
            set {
                if ((this.FontColourRField.Equals(value) != true)) {
                    this.FontColourRField = value;
                    this.RaisePropertyChanged("FontColourR");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=8)]
        public int FontColourG {
            get {
                return this.FontColourGField;
            }
            set {
                if ((this.FontColourGField.Equals(value) != true)) {
                    this.FontColourGField = value;
                    this.RaisePropertyChanged("FontColourG");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public int FontColourB {
            get {
                return this.FontColourBField;
            }
            set {
                if ((this.FontColourBField.Equals(value) != true)) {
                    this.FontColourBField = value;
                    this.RaisePropertyChanged("FontColourB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                if ((object.ReferenceEquals(this.EmailField, value) != true)) {
                    this.EmailField = value;
                    this.RaisePropertyChanged("Email");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=11)]
        public int FontSize {
            get {
                return this.FontSizeField;
            }
            set {
                if ((this.FontSizeField.Equals(value) != true)) {
                    this.FontSizeField = value;
                    this.RaisePropertyChanged("FontSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=12)]
        public bool IsFontBold {
            get {
                return this.IsFontBoldField;
            }
            set {
                if ((this.IsFontBoldField.Equals(value) != true)) {
                    this.IsFontBoldField = value;
                    this.RaisePropertyChanged("IsFontBold");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=13)]
        public bool IsFontItalics {
            get {
                return this.IsFontItalicsField;
            }
            set {
                if ((this.IsFontItalicsField.Equals(value) != true)) {
                    this.IsFontItalicsField = value;
                    this.RaisePropertyChanged("IsFontItalics");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=14)]
        public bool IsFontUnderlined {
            get {
                return this.IsFontUnderlinedField;
            }
            set {
                if ((this.IsFontUnderlinedField.Equals(value) != true)) {
                    this.IsFontUnderlinedField = value;
                    this.RaisePropertyChanged("IsFontUnderlined");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=15)]
        public System.DateTime JoinDate {
            get {
                return this.JoinDateField;
            }
            set {
                if ((this.JoinDateField.Equals(value) != true)) {
                    this.JoinDateField = value;
                    this.RaisePropertyChanged("JoinDate");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfAnyType", Namespace="http://tempuri.org/", ItemName="anyType")]
    public partial class ArrayOfAnyType : System.Collections.Generic.List<object> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MyKeyValuePair", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class MyKeyValuePair : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string KeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValueField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Key {
            get {
                return this.KeyField;
            }
            set {
                if ((object.ReferenceEquals(this.KeyField, value) != true)) {
                    this.KeyField = value;
                    this.RaisePropertyChanged("Key");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Value {
            get {
                return this.ValueField;
            }
            set {
                if ((object.ReferenceEquals(this.ValueField, value) != true)) {
                    this.ValueField = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}


namespace TellaRix.GARSARASvc {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetWebStreamRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetWebStream", Namespace="http://tempuri.org/", Order=0)]
        public GetWebStreamRequestBody Body;
        
        public GetWebStreamRequest() {
        }
        
        public GetWebStreamRequest(GetWebStreamRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MessageTypes", Namespace="http://tempuri.org/")]
    public enum MessageTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_LOGON = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_LOGON_SUCCESS = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_LOGON_DENIED = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_LOGON = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_LEAVING = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_CREATION = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CREATION_SUCCESS = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CREATION_DENIED = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GLOBAL_MESSAGE = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PRIVATE_MESSAGE = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_TYPING_GLOBAL = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_TYPING_PRIVATE = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CHANGED_PROFILE = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CHANGED_IMAGE = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CHANGED_AWAYSTATUS = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_CLOAKSTATUS_CHANGE = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_STATE_AWAY = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_STATE_BUSY = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_STATE_NORMAL = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_PROFILE = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_PROFILE_IMAGE = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER_PROFILE_RESPONSE = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER_PROFILE_IMAGE_RESPONSE = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_MESSAGES = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER_DBMESSAGES_REPONSE = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USER_REQUEST_USERLIST = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER_USERLIST_RESPONSE = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GLOBAL_FILE_XFER = 27,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PRIVATE_FILE_XFER = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FILE_XFER_PART_REQUEST = 29,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetWebStreamResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetWebStreamResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetWebStreamResponseBody Body;
        
        public GetWebStreamResponse() {
        }
        
        public GetWebStreamResponse(GetWebStreamResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HandleServerMessageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HandleServerMessage", Namespace="http://tempuri.org/", Order=0)]
        public HandleServerMessageRequestBody Body;
        
        public HandleServerMessageRequest() {
        }
        
        public HandleServerMessageRequest(HandleServerMessageRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class HandleServerMessageResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HandleServerMessageResponse", Namespace="http://tempuri.org/", Order=0)]
        public HandleServerMessageResponseBody Body;
        
        public HandleServerMessageResponse() {
        }
        
        public HandleServerMessageResponse(HandleServerMessageResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="GARSARASvc.ServiceSoap")]
    public interface ServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HandleServerMessage", ReplyAction="*")]
        HandleServerMessageResponse HandleServerMessage(HandleServerMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetWebStream", ReplyAction="*")]
        GetWebStreamResponse GetWebStream(GetWebStreamRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface ServiceSoapChannel : ServiceSoap, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        public ServiceSoapClient() {
        }
        
        public ServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        HandleServerMessageResponse ServiceSoap.HandleServerMessage(HandleServerMessageRequest request) {
            return base.Channel.HandleServerMessage(request);
        }
        
        public GARSARAMessage HandleServerMessage(GARSARAMessage message) {
            HandleServerMessageRequest inValue = new HandleServerMessageRequest();
            inValue.Body = new HandleServerMessageRequestBody();
            inValue.Body.message = message;
            HandleServerMessageResponse retVal = ((ServiceSoap)(this)).HandleServerMessage(inValue);
            return retVal.Body.HandleServerMessageResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetWebStreamResponse ServiceSoap.GetWebStream(GetWebStreamRequest request) {
            return base.Channel.GetWebStream(request);
        }
        
        public byte[] GetWebStream(string url) {
            GetWebStreamRequest inValue = new GetWebStreamRequest();
            inValue.Body = new GetWebStreamRequestBody();
            inValue.Body.url = url;
            GetWebStreamResponse retVal = ((ServiceSoap)(this)).GetWebStream(inValue);
            return retVal.Body.GetWebStreamResult;
        }
    }
}
