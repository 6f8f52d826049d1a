namespace TellaRix.RelaySvc {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetWebsiteThumbnailRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetWebsiteThumbnail", Namespace="http://tempuri.org/", Order=0)]
        public GetWebsiteThumbnailRequestBody Body;
        
        public GetWebsiteThumbnailRequest() {
        }
        
        public GetWebsiteThumbnailRequest(GetWebsiteThumbnailRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetWebsiteThumbnailResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetWebsiteThumbnailResponse", Namespace="http://tempuri.org/", Order=0)]
        public GetWebsiteThumbnailResponseBody Body;
        
        public GetWebsiteThumbnailResponse() {
        }
        
        public GetWebsiteThumbnailResponse(GetWebsiteThumbnailResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RelaySvc.ServiceSoap")]
    public interface ServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetWebsiteThumbnail", ReplyAction="*")]
        GetWebsiteThumbnailResponse GetWebsiteThumbnail(GetWebsiteThumbnailRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        public ServiceSoapClient() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetWebsiteThumbnailResponse ServiceSoap.GetWebsiteThumbnail(GetWebsiteThumbnailRequest request) {
            return base.Channel.GetWebsiteThumbnail(request);
        }
        
        public string GetWebsiteThumbnail(string url, int browserWidth, int browserHeight, int thumbnailWidth, int thumbnailHeight) {
            GetWebsiteThumbnailRequest inValue = new GetWebsiteThumbnailRequest();
            inValue.Body = new GetWebsiteThumbnailRequestBody(url, browserWidth, browserHeight, thumbnailWidth, thumbnailHeight);
            GetWebsiteThumbnailResponse retVal = ((ServiceSoap)(this)).GetWebsiteThumbnail(inValue);
            return retVal.Body.GetWebsiteThumbnailResult;
        }
    }
}
