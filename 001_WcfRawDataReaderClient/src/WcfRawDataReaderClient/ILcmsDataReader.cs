/*
 * Adds to the generic reader an OpenFiles call that takes a parent window and yields dictionaries.
 */
using System.Collections.Generic;


using System.Windows.Forms;
using Microsoft.Win32;

namespace WcfRawDataReaderClient
{
    interface ILcmsDataReader : IGenericDataReader
    {
        IEnumerable<IDictionary<string, object>> OpenFiles(IWin32Window parent);
    }
}
