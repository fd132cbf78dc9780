/*
 * Declares a reader contract built around an IDisposable handle. CreateReader opens a file with a
 * parameter byte array and returns that handle, which the scan-reading, post-processing and
 * conversion-detail members then take as their first argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WcfRawDataReaderClient
{
    interface IGenericDataReader
    {
        IDisposable CreateReader(string fileName, byte[] parameters);
        IEnumerable<Stream> Streams(string fileName);
        IDictionary<string, object> ReadNextScan(IDisposable reader);
        IDictionary<string, object> PostProcessMSMethods(IDisposable reader, IDictionary<string, object> data);
        IDictionary<string, object> PostProcessMsmsMethods(IDisposable reader, IDictionary<string, object> data);
        XElement GetConversionDetails(IDisposable reader);
    }
}
