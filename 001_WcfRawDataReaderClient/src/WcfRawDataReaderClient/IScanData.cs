/*
 * Declares one scan's data as settable properties, including mass and intensity float arrays and
 * the proxy enums for data type and polarity; the service's RemoteSideScanData type implements it.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using nonlinear.wcfrawdatareaderservice;

namespace WcfRawDataReaderClient
{
    internal interface IScanData
    {
        float[] Masses { get; set; }
        float[] Intensities { get; set; }
        TimeSpan RetentionTime { get; set; }
        int ScanNumber { get; set; }
        int PercentComplete { get; set; }
        double PrecursorMz { get; set; }
        ScanDataTypeProxy IndicatedDataType { get; set; }
        IonizationPolarityProxy IonizationPolarity { get; set; }
    }
}
