/*
 * Declares a disposable reader that returns each next record as a string-keyed dictionary.
 */
using System;
using System.Collections.Generic;

namespace WcfRawDataReaderClient
{
    public interface IApplicationSideReader : IDisposable
    {
        IDictionary<string, object> TryReadNext();
    }
}
