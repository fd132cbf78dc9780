namespace nonlinear.wcfrawdatareaderservice
{
    using System.ServiceModel;
    using System;
    
    
    /// <summary>
    /// The polarity of ions during a mass spec scan.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="IonizationPolarity", Namespace="http://Nonlinear.WcfRawDataReaderService")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal enum IonizationPolarityProxy : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Positive = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Negative = 2,
    }
    
    /// <summary>
    /// Describes whether the scan holds profiled or centroided intensities and masses.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ScanDataType", Namespace="http://Nonlinear.WcfRawDataReaderService")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal enum ScanDataTypeProxy : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Profiled = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Centroided = 2,
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoteSideScanData", Namespace="http://Nonlinear.WcfRawDataReaderService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal partial class RemoteSideScanData : WcfRawDataReaderClient.IScanData
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] Masses { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] Intensities { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan RetentionTime { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ScanNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PercentComplete { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double PrecursorMz { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public nonlinear.wcfrawdatareaderservice.ScanDataTypeProxy IndicatedDataType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public nonlinear.wcfrawdatareaderservice.IonizationPolarityProxy IonizationPolarity { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoteSideProcessedMSScan", Namespace="http://Nonlinear.WcfRawDataReaderService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal partial class RemoteSideProcessedMSScan
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] Masses { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] Intensities { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] LowerAreas { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float[] HigherAreas { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan RetentionTime { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="RemoteSideProcessedMsmsScan", Namespace="http://Nonlinear.WcfRawDataReaderService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal partial class RemoteSideProcessedMsmsScan
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double[] Masses { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double[] Intensities { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan RetentionTime { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ScanNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double PrecursorMz { get; set; }
    }
    
    /// <summary>
    /// A file's preview; ParameterNames and ParameterValues are parallel arrays.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="FilePreview", Namespace="http://Nonlinear.WcfRawDataReaderService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    internal partial class FilePreviewProxy
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] ParameterNames { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] ParameterValues { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    internal partial class RemoteSideReaderClient : System.ServiceModel.ClientBase<IRemoteSideReader>, IRemoteSideReader
    {
        public RemoteSideReaderClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public void Open(string fileName, byte[] parameters)
        {
            base.Channel.Open(fileName, parameters);
        }
        
        public bool MoveNext()
        {
            return base.Channel.MoveNext();
        }
        
        public nonlinear.wcfrawdatareaderservice.RemoteSideScanData Current()
        {
            return base.Channel.Current();
        }
        
        public nonlinear.wcfrawdatareaderservice.RemoteSideProcessedMSScan PostProcessMS(float[] masses, float[] intensities, float[] lowerAreas, float[] higherAreas, System.TimeSpan retentionTime)
        {
            return base.Channel.PostProcessMS(masses, intensities, lowerAreas, higherAreas, retentionTime);
        }
        
        public nonlinear.wcfrawdatareaderservice.RemoteSideProcessedMsmsScan PostProcessMsms(double[] masses, double[] intensities, System.TimeSpan retentionTime, int scanNumber, double precursorMZ)
        {
            return base.Channel.PostProcessMsms(masses, intensities, retentionTime, scanNumber, precursorMZ);
        }
        
        public nonlinear.wcfrawdatareaderservice.FilePreviewProxy PreviewFile(string fileName)
        {
            return base.Channel.PreviewFile(fileName);
        }
        
        public string GetConversionDetails()
        {
            return base.Channel.GetConversionDetails();
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://Nonlinear.WcfRawDataReaderService", ConfigurationName="IRemoteSideReader")]
internal interface IRemoteSideReader
{
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/Open", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/OpenResponse")]
    void Open(string fileName, byte[] parameters);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/MoveNext", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/MoveNextResponse")]
    bool MoveNext();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/Current", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/CurrentResponse")]
    nonlinear.wcfrawdatareaderservice.RemoteSideScanData Current();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PostProcessMS", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PostProcessMSResponse")]
    nonlinear.wcfrawdatareaderservice.RemoteSideProcessedMSScan PostProcessMS(float[] masses, float[] intensities, float[] lowerAreas, float[] higherAreas, System.TimeSpan retentionTime);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PostProcessMsms", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PostProcessMsmsResponse")]
    nonlinear.wcfrawdatareaderservice.RemoteSideProcessedMsmsScan PostProcessMsms(double[] masses, double[] intensities, System.TimeSpan retentionTime, int scanNumber, double precursorMZ);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PreviewFile", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/PreviewFileResponse")]
    nonlinear.wcfrawdatareaderservice.FilePreviewProxy PreviewFile(string fileName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/GetConversionDetails", ReplyAction="http://Nonlinear.WcfRawDataReaderService/IRemoteSideReader/GetConversionDetailsRespon" +
        "se")]
    string GetConversionDetails();
}
