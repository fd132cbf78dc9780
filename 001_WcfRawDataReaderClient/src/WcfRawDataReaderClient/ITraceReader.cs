/*
 * Declares a disposable reader whose TryNextTrace returns the next scan as IScanData.
 */
using System;
using System.ServiceModel;
using nonlinear.wcfrawdatareaderservice;
using System.Windows.Forms;

namespace WcfRawDataReaderClient
{
    interface ITraceReader : IDisposable
    {
        IScanData TryNextTrace();
    }
}
