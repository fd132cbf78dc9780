using System;
using System.Collections.Generic;
using WcfRawDataReaderClient;

namespace AgilentQtofFolderReaderClient
{
    /// <summary>
    /// The reader handle that GenericReaderApi hands out: an ApplicationSideReader with the import
    /// parameters it was created with.
    /// </summary>
    internal sealed class AgilentApplicationSideReaderWrapper : IDisposable
    {
        private readonly ApplicationSideReader reader;
        private readonly AgilentImportParameters parameters;

        public AgilentApplicationSideReaderWrapper(ApplicationSideReader reader, AgilentImportParameters parameters)
        {
            this.reader = reader;
            this.parameters = parameters;
        }

        public IDictionary<string, object> TryReadNext()
        {
            return reader.TryReadNext();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
