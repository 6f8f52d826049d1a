using System.Runtime.Serialization;

namespace TellaRix.RelaySvc
{
    /// <summary />
    [System.Diagnostics.DebuggerStepThrough]
    [DataContract(Namespace = "http://tempuri.org/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
    public class GetWebsiteThumbnailRequestBody
    {
        /// <summary />
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public string url;

        /// <summary />
        [DataMember(Order = 1)]
        public int browserWidth;
        [DataMember(Order = 2)]
        public int browserHeight;
        [DataMember(Order = 3)]
        public int thumbnailWidth;
        [DataMember(Order = 4)]
        public int thumbnailHeight;

        /// <summary />
        public GetWebsiteThumbnailRequestBody()
        {
        }

        /// <summary />
        public GetWebsiteThumbnailRequestBody(string url, int browserWidth, int browserHeight, int thumbnailWidth, int thumbnailHeight)
        {
            this.url = url;
            this.browserWidth = browserWidth;
            this.browserHeight = browserHeight;
            this.thumbnailWidth = thumbnailWidth;
            this.thumbnailHeight = thumbnailHeight;            
        }
    }

    /// <summary />
    [DataContract(Namespace = "http://tempuri.org/")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
    public class GetWebsiteThumbnailResponseBody
    {

        /// <summary />
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public string GetWebsiteThumbnailResult;

        /// <summary />
        public GetWebsiteThumbnailResponseBody()
        {
        }

        /// <summary />
        public GetWebsiteThumbnailResponseBody(string GetWebsiteThumbnailResult)
        {
            this.GetWebsiteThumbnailResult = GetWebsiteThumbnailResult;
        }
    }
}
