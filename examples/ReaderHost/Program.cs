/*
 * Loads the import plug-in's exports with MEF from this program's folder and drives them like a
 * host application, printing what it finds. The first argument picks a contract, and "legacy"
 * takes four separate delegate exports instead of one GenericReaderApi. Jobs come from the
 * command-line folders or from the method's folder dialog. For each job it lists the data files,
 * then creates a reader and prints every scan until ReadNextScan gives null. For non-legacy
 * methods, each scan is also post-processed and the conversion details are printed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AgilentQtofFolderReaderClient;

namespace ReaderHost
{
    /// <summary>
    /// Does the part of the mass spec application that loads the plug-in: composes its exports
    /// with MEF from this program's folder, picks an import method, makes the import jobs and reads
    /// each job's data files and scans.
    /// </summary>
    internal static class Program
    {
        private const string Usage = @"usage: ReaderHost.exe lcms|metabolomics|legacy [DATA-FOLDER.d ...]
  Without data folders the import method lets you choose them in a folder dialog.";

        /// <summary>
        /// Metadata value of "MethodIdentifier" that marks the legacy exports. The other modes take
        /// the single export of the contract whose identifier differs from it.
        /// </summary>
        private const string LegacyMethod = "E433AEE4-5D6C-43EF-917D-6E09ECAD20E8";

        [STAThread]
        private static int Main(string[] args)
        {
            // Both "lcms" and "legacy" use the same contract and differ only in which exports are
            // taken. A missing or unknown first argument gives null, so the usage text is printed
            // and the exit code is 2.
            string contract = args.Length == 0 ? null
                : args[0] == "metabolomics" ? "Nonlinear.Rothbury.Metabolomics.MsDataImportCreateJobMethod"
                : args[0] == "lcms" || args[0] == "legacy" ? "Nonlinear.Rothbury.Lcms.MsDataImportCreateJobMethod" : null;
            if (contract == null) {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // The catalog scans only the executable's own folder, so the plug-in assemblies must
            // be placed beside it.
            using (var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory))) {
                Func<IWin32Window, IEnumerable<IDictionary<string, object>>> openFiles;
                Func<string, byte[], IDisposable> createReader;
                Func<string, IEnumerable<Stream>> streams;
                Func<IDisposable, IDictionary<string, object>> readNextScan;
                GenericReaderApi method = null;
                string tag = string.Empty;
                byte[] parameters = null;
                if (args[0] == "legacy") {
                    openFiles = LegacyExport<Func<IWin32Window, IEnumerable<IDictionary<string, object>>>>(container, contract);
                    // Each legacy delegate has its own contract name. LegacyExport throws
                    // InvalidOperationException unless exactly one export of that contract carries
                    // the legacy identifier.
                    createReader = LegacyExport<Func<string, byte[], IDisposable>>(container, "Nonlinear.Rothbury.Lcms.MsDataCreateReaderMethod");
                    streams = LegacyExport<Func<string, IEnumerable<Stream>>>(container, "Nonlinear.Rothbury.Lcms.MsDataStreamsMethod");
                    readNextScan = LegacyExport<Func<IDisposable, IDictionary<string, object>>>(container, "Nonlinear.Rothbury.Lcms.MsDataReadSpectraMethod");
                } else {
                    // Single throws unless exactly one export of the contract lacks the legacy
                    // identifier. An export without "MethodIdentifier" metadata makes the indexer
                    // throw KeyNotFoundException.
                    var export = container.GetExports<object, IDictionary<string, object>>(contract).Single(e => !LegacyMethod.Equals(e.Metadata["MethodIdentifier"]));
                    Console.WriteLine("import method: {0}", export.Metadata["Name"]);
                    method = (GenericReaderApi)export.Value;
                    openFiles = method.OpenFiles;
                    createReader = method.CreateReader;
                    streams = method.Streams;
                    readNextScan = method.ReadNextScan;
                    // Only this path sets a tag and parameters. In legacy mode they stay empty and
                    // null, so jobs built from command-line folders carry no "parameters" entry.
                    tag = AgilentImportParameters.QTofTofParameters.FileIndicatorTag;
                    parameters = AgilentImportParameters.QTofTofParameters.ToByteArray();
                }

                // Select is lazy, so each job is built as the loop reaches it. Passing null to
                // openFiles shows the dialog without an owner window.
                var jobs = args.Length > 1
                    ? args.Skip(1).Select(folder => Job(Path.GetFullPath(folder), tag, parameters))
                    : openFiles(null);
                foreach (var job in jobs) {
                    foreach (var field in job)
                        Console.WriteLine("{0}: {1}", field.Key, field.Value is byte[] ? BitConverter.ToString((byte[])field.Value) : field.Value);
                    var fileName = (string)job["filename"];
                    // Each stream is cast to FileStream to get its name, so a stream of any other
                    // kind would throw InvalidCastException. The using block closes each stream
                    // after its line is printed.
                    foreach (var stream in streams(fileName))
                        using (stream)
                            Console.WriteLine("  data file {0} ({1} bytes)", Path.GetFileName(((FileStream)stream).Name), stream.Length);

                    object jobParameters;
                    // TryGetValue leaves jobParameters null when there is no "parameters" key, and
                    // the cast passes that null on to createReader.
                    job.TryGetValue("parameters", out jobParameters);
                    using (var reader = createReader(fileName, (byte[])jobParameters)) {
                        IDictionary<string, object> scan;
                        while ((scan = readNextScan(reader)) != null) {
                            if (method != null)
                                scan = (double)scan["precursor"] == 0 ? method.PostProcessMSMethods(reader, scan) : method.PostProcessMsmsMethods(reader, scan);
                            Console.WriteLine("  scan {0} at {1:0.000} min, {2}, {3}, precursor {4}: {5} peaks ({6}%)", scan["scanNumber"],
                                ((TimeSpan)scan["retentionTime"]).TotalMinutes, scan["polarity"], scan["dataType"], scan["precursor"],
                                ((float[])scan["masses"]).Length, scan["percentComplete"]);
                        }
                        if (method != null)
                            Console.WriteLine("  {0}", method.GetConversionDetails(reader));
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// An import job as the import method makes it: the legacy method's jobs have no parameters.
        /// </summary>
        private static IDictionary<string, object> Job(string folder, string tag, byte[] parameters)
        {
            // Holds the same keys the loop reads: "filename" for the reader and streams, and
            // "parameters" only when there are bytes to pass.
            var job = new Dictionary<string, object> { { "filename", folder }, { "importedDataTypeIndicatorTag", tag } };
            if (parameters != null)
                job.Add("parameters", parameters);
            return job;
        }

        private static T LegacyExport<T>(CompositionContainer container, string contract)
        {
            // The metadata indexer throws KeyNotFoundException for an export of this contract that
            // has no "MethodIdentifier".
            return container.GetExports<T, IDictionary<string, object>>(contract).Single(e => LegacyMethod.Equals(e.Metadata["MethodIdentifier"])).Value;
        }
    }
}
