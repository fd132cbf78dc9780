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
