namespace TellaRix.GARSARASvc {
    using System.Runtime.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetWebsiteThumbnailResponseBody", Namespace="http://tempuri.org/")]
    public partial class GetWebsiteThumbnailResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetWebsiteThumbnailResult;
        
        public GetWebsiteThumbnailResponseBody() {
        }
        
        public GetWebsiteThumbnailResponseBody(string GetWebsiteThumbnailResult) {
            this.GetWebsiteThumbnailResult = GetWebsiteThumbnailResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="HandleServerMessageRequestBody", Namespace="http://tempuri.org/")]
    public partial class HandleServerMessageRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GARSARASvc.GARSARAMessage message;
        
        public HandleServerMessageRequestBody() {
        }
        
        public HandleServerMessageRequestBody(GARSARASvc.GARSARAMessage message) {
            this.message = message;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="HandleServerMessageResponseBody", Namespace="http://tempuri.org/")]
    public partial class HandleServerMessageResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GARSARASvc.GARSARAMessage HandleServerMessageResult;
        
        public HandleServerMessageResponseBody() {
        }
        
        public HandleServerMessageResponseBody(GARSARASvc.GARSARAMessage HandleServerMessageResult) {
            this.HandleServerMessageResult = HandleServerMessageResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class GetStatusRequestBody {
        
        public GetStatusRequestBody() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetStatusResponseBody", Namespace="http://tempuri.org/")]
    public partial class GetStatusResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public System.Collections.Generic.List<MyKeyValuePair> GetStatusResult;
        
        public GetStatusResponseBody() {
        }
        
        public GetStatusResponseBody(System.Collections.Generic.List<MyKeyValuePair> GetStatusResult) {
            this.GetStatusResult = GetStatusResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DummyMethodRequestBody", Namespace="http://tempuri.org/")]
    public partial class DummyMethodRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public GARSARASvc.GARSARAMember member;
        
        public DummyMethodRequestBody() {
        }
        
        public DummyMethodRequestBody(GARSARASvc.GARSARAMember member) {
            this.member = member;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class DummyMethodResponseBody {
        
        public DummyMethodResponseBody() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetWebStreamRequestBody", Namespace="http://tempuri.org/")]
    public partial class GetWebStreamRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string url;
        
        public GetWebStreamRequestBody() {
        }
        
        public GetWebStreamRequestBody(string url) {
            this.url = url;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetWebStreamResponseBody", Namespace="http://tempuri.org/")]
    public partial class GetWebStreamResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] GetWebStreamResult;
        
        public GetWebStreamResponseBody() {
        }
        
        public GetWebStreamResponseBody(byte[] GetWebStreamResult) {
            this.GetWebStreamResult = GetWebStreamResult;
        }
    }
}
