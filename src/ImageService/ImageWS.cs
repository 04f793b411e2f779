namespace WeldeMex.WelleRix.ImageService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/ImageServices")]
    public enum ProcessingMode {
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        OnceOnly,
        
        /// <remarks/>
        ForceOverride,
        
        /// <remarks/>
        ClearOverride,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/ImageServices")]
    public enum ProcessingSynchronism {
        
        /// <remarks/>
        Auto,
        
        /// <remarks/>
        ForceSynchronous,
        
        /// <remarks/>
        ForceAsynchronous,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2102.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/ImageServices")]
    public enum ProcessingSynchronicity {
        
        /// <remarks/>
        Auto,
        
        /// <remarks/>
        ForceSynchronous,
        
        /// <remarks/>
        ForceAsynchronous,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void GetTopProductImageCompletedEventHandler(object sender, GetTopProductImageCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void ProcessProductImageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void GetProductImagesCompletedEventHandler(object sender, GetProductImagesCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void ClearProductImageOverrideCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void SetProductPublicationLevelCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void ProcessSourceImageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void PromoteTopProductImagesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void RepublishProductImageCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void ProcessSourceImageOnceOnlyCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTopProductImageCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetTopProductImageCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetProductImagesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetProductImagesCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
