/*
 * Exposes the host's entry points for reading mass spec data as MEF exports that share one method
 * identifier. CreateReader resolves the service executable against this assembly's folder and
 * wraps it with the file name and parameters in an ApplicationSideReader. ReadNextScan then pulls
 * scans from that reader one at a time, so it needs a reader that CreateReader returned. Streams
 * opens the folder's data files read-only in name order, and the import export hands the host's
 * window to a folder picker that builds the job list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using WcfRawDataReaderClient;
using System.Reflection;

namespace AgilentQtofFolderReaderClient
{
    /// <summary>
    /// Reader API for getting MS data into a mass spec app.
    /// </summary>
    public static class ReaderApi
    {
        /// <summary>
        /// Default relative path; CreateReader joins it to this assembly's directory.
        /// </summary>
        private static string serviceExecutable = "AgilentQtofFolderReader\\AgilentQtofFolderReaderServiceMerged.exe";

        /// <summary>
        /// The executable to find the raw data client in. Relative to the directory of this
        /// assembly.
        /// </summary>
        public static string ServiceExecutable
        {
            get { return serviceExecutable; }
            // No check is made here; the value is read again on each CreateReader call, so only
            // readers created afterwards see a change.
            set { serviceExecutable = value; }
        }

        [Export("Nonlinear.Rothbury.Lcms.MsDataCreateReaderMethod")]
        [ExportMetadata("MethodIdentifier", "E433AEE4-5D6C-43EF-917D-6E09ECAD20E8")]
        public static IDisposable CreateReader(string fileName, byte[] parameters)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var clientPath = Path.GetDirectoryName(assembly.Location);
            // If the value is rooted, Path.Combine returns it unchanged and the assembly directory
            // is ignored.
            var executableFileInfo = new FileInfo(Path.Combine(clientPath, ServiceExecutable));

            return new ApplicationSideReader(fileName, parameters, executableFileInfo);
        }

        [Export("Nonlinear.Rothbury.Lcms.MsDataStreamsMethod")]
        [ExportMetadata("MethodIdentifier", "E433AEE4-5D6C-43EF-917D-6E09ECAD20E8")]
        public static IEnumerable<Stream> Streams(string fileName)
        {
            try
            {
                // ToList lists the files inside the try, so errors raised while listing are caught
                // below and rethrown with a message.
                var dataFiles = AgilentDataFolderSelector.DataFiles(new DirectoryInfo(fileName)).ToList();
                // Ordinal, case-insensitive by name: "b.d" sorts after "A.d" and before "C.d".
                dataFiles.Sort((f1, f2) => StringComparer.OrdinalIgnoreCase.Compare(f1.Name, f2.Name));
                // Select is lazy, so each file opens only as the caller enumerates, outside this
                // try, and exceptions from Open pass through unchanged; each stream must be
                // disposed by the caller.
                return dataFiles.Select(f => f.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (ArgumentException ex)
            {
                // Also covers ArgumentNullException, which derives from ArgumentException, for a
                // null folder name.
                throw new InvalidOperationException("Invalid folder name", ex);
            }
            catch (NotSupportedException ex)
            {
                throw new InvalidOperationException("Invalid folder name", ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new InvalidOperationException("Cannot access folder", ex);
            }
            catch (PathTooLongException ex)
            {
                throw new InvalidOperationException("Path is too long", ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new InvalidOperationException("Folder does not exist", ex);
            }
        }

        [Export("Nonlinear.Rothbury.Lcms.MsDataReadSpectraMethod")]
        [ExportMetadata("MethodIdentifier", "E433AEE4-5D6C-43EF-917D-6E09ECAD20E8")]
        public static IDictionary<string, object> ReadNextScan(IDisposable reader)
        {
            // Throws InvalidCastException for a reader not made by CreateReader; a null reader
            // passes the cast and then fails on the call.
            var applicationSideReader = (ApplicationSideReader) reader;
            return applicationSideReader.TryReadNext();
        }

        [Export("Nonlinear.Rothbury.Lcms.MsDataImportCreateJobMethod")]
        [ExportMetadata("MethodIdentifier", "E433AEE4-5D6C-43EF-917D-6E09ECAD20E8")]
        [ExportMetadata("Name", "Agilent Q-TOF")]
        public static IEnumerable<IDictionary<string, object>> OpenFilesPostProcessingImporter(IWin32Window parent)
        {
            return AgilentDataFolderSelector.ChooseFiles(parent);
        }
    }
}
