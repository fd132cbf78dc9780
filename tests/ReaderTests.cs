/*
 * Builds a temporary ".d" folder holding an AcqData subfolder with a two-scan text file and two
 * extra files, then exercises the reader client against it. The tests cover the composition
 * exports, scan reading through a separate service process, the older static API, stream
 * enumeration, folder errors, service start failures and import parameter encoding. Each test gets
 * its own folder, because xUnit constructs a new instance per test and disposes it afterwards.
 * Leftover service processes are detected by scanning /proc, so those checks depend on a
 * Linux-style process filesystem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AgilentQtofFolderReaderClient;
using WcfRawDataReaderClient;
using Xunit;

namespace Tests
{
    public sealed class ReaderTests : IDisposable
    {
        /// <summary>
        /// Peak count of the second scan, large enough to check that a big scan comes back through
        /// the service with its full length.
        /// </summary>
        private const int manyPeaks = 50000;
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".d");

        public ReaderTests()
        {
            var acqData = Directory.CreateDirectory(Path.Combine(folder, "AcqData")).FullName;
            // Each line holds scan number, retention time in minutes, polarity sign, P or C data
            // type, precursor, then mass:intensity pairs. The first line gives scan 1 at 0.5 min,
            // positive, profiled, peaks 100.5:1000 and 200.25:20; the second gives scan 7,
            // negative, precursor 300.125, with masses 1 to 50000 all at intensity 1.
            File.WriteAllLines(Path.Combine(acqData, "MSScan.txt"), new[] {
                "1 0.5 + P 0 100.5:1000 200.25:20",
                "7 1.5 - C 300.125 " + string.Join(" ", Enumerable.Range(1, manyPeaks).Select(i => i + ":1")),
            });
            // These two files give the stream test a name order to check: expected order A.xml,
            // b.bin, MSScan.txt ignores case, since an ordinal sort would put MSScan.txt before
            // b.bin.
            File.WriteAllText(Path.Combine(acqData, "b.bin"), "b");
            File.WriteAllText(Path.Combine(acqData, "A.xml"), "a");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Waits up to ten seconds for every reader service process to end.
        /// </summary>
        private static bool NoServiceProcessLeft()
        {
            // 100 polls of 100 ms give the ten-second limit.
            for (int i = 0; i < 100; i++) {
                // Matches on a substring of each /proc entry's command line; entries that are not
                // processes have no cmdline file and read as empty.
                if (!Directory.GetDirectories("/proc").Any(d => ReadCommandLine(d).Contains("ReaderServiceMerged")))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// A process can exit between listing /proc and reading its cmdline, and some entries deny
        /// access; both cases count as no match instead of failing the poll.
        /// </summary>
        private static string ReadCommandLine(string process)
        {
            try {
                return File.ReadAllText(Path.Combine(process, "cmdline"));
            } catch (IOException) {
                return string.Empty;
            } catch (UnauthorizedAccessException) {
                return string.Empty;
            }
        }

        [Fact]
        public void ImportMethodsAreExportedUnderTheHostsContracts()
        {
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(GenericReaderApi).Assembly))) {
                // Two exports share this contract, one per metadata name, so GetExports is used
                // instead of Single.
                var lcms = container.GetExports<object, IDictionary<string, object>>("Nonlinear.Rothbury.Lcms.MsDataImportCreateJobMethod");
                var metabolomics = container.GetExports<object, IDictionary<string, object>>("Nonlinear.Rothbury.Metabolomics.MsDataImportCreateJobMethod").Single();

                // Sorting the names removes any dependence on the order the catalog discovers
                // exports.
                Assert.Equal(new[] { "Agilent Q-TOF", "Agilent Q-TOF/TOF" }, lcms.Select(e => e.Metadata["Name"]).OrderBy(n => n));
                Assert.IsType<LcmsReaderApi>(lcms.Single(e => e.Metadata["Name"].Equals("Agilent Q-TOF/TOF")).Value);
                Assert.IsType<MetabolomicsReaderApi>(metabolomics.Value);
                Assert.Equal("Agilent Q-TOF/TOF", metabolomics.Metadata["Name"]);
            }
        }

        [Fact]
        public void ScansAreReadThroughTheServiceUntilNull()
        {
            var api = new LcmsReaderApi();
            var reader = api.CreateReader(folder, AgilentImportParameters.QTofTofParameters.ToByteArray());
            // Only the first scan goes through PostProcessMSMethods; the second is checked as
            // ReadNextScan returns it.
            var first = api.PostProcessMSMethods(reader, api.ReadNextScan(reader));
            var second = api.ReadNextScan(reader);

            Assert.Equal(new[] { 100.5f, 200.25f }, first["masses"]);
            Assert.Equal(new[] { 1000f, 20f }, first["intensities"]);
            Assert.Equal(TimeSpan.FromMinutes(0.5), first["retentionTime"]);
            Assert.Equal("Positive", first["polarity"]);
            Assert.Equal("Profiled", first["dataType"]);
            Assert.Equal(50, first["percentComplete"]);
            Assert.Equal(7, second["scanNumber"]);
            Assert.Equal(300.125, second["precursor"]);
            Assert.Equal("Negative", second["polarity"]);
            Assert.Equal(manyPeaks, ((float[])second["masses"]).Length);
            // After the last scan ReadNextScan returns null, and the reader must still answer
            // GetConversionDetails afterwards.
            Assert.Null(api.ReadNextScan(reader));
            Assert.Equal("conversionDetails", api.GetConversionDetails(reader).Name);

            // Disposing the reader has to end the service process it started, which the next check
            // confirms.
            reader.Dispose();
            Assert.True(NoServiceProcessLeft());
        }

        [Fact]
        public void OlderExportsReadScansWithTheServiceInItsSubfolder()
        {
            // The older static API accepts null parameters and finds the service in its own
            // subfolder.
            using (var reader = ReaderApi.CreateReader(folder, null)) {
                Assert.Equal(1, ReaderApi.ReadNextScan(reader)["scanNumber"]);
            }
        }

        [Fact]
        public void StreamsOpenTheDataFilesInNameOrder()
        {
            var generic = new GenericReaderApi().Streams(folder).Cast<FileStream>().ToList();
            var older = ReaderApi.Streams(folder).Cast<FileStream>().ToList();

            foreach (var streams in new[] { generic, older }) {
                Assert.Equal(new[] { "A.xml", "b.bin", "MSScan.txt" }, streams.Select(s => Path.GetFileName(s.Name)));
                Assert.All(streams, s => Assert.False(s.CanWrite));
                // Releases the handles before Dispose deletes the folder.
                streams.ForEach(s => s.Dispose());
            }
        }

        [Theory]
        [InlineData("", "Invalid folder name")]
        [InlineData("missing.d", "Folder does not exist")]
        public void StreamsOfABadFolderFail(string name, string message)
        {
            // An empty name stays empty to reach the invalid-name message; any other name becomes
            // a subfolder that does not exist.
            string path = name.Length == 0 ? name : Path.Combine(folder, name);
            Assert.Equal(message, Assert.Throws<InvalidOperationException>(() => new GenericReaderApi().Streams(path)).Message);
            Assert.Equal(message, Assert.Throws<InvalidOperationException>(() => ReaderApi.Streams(path)).Message);
        }

        [Fact]
        public void ReaderFailsToStartWithoutServiceOrData()
        {
            var service = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AgilentQTofFolderReaderServiceMerged.exe"));

            Assert.Throws<RemoteServerFailedToStartException>(() => new ApplicationSideReader(folder, null, new FileInfo("missing.exe")));
            // Pointing at AcqData instead of the ".d" folder leaves the real service with no data
            // to open, so start-up fails.
            Assert.Throws<RemoteServerFailedToStartException>(() => new ApplicationSideReader(Path.Combine(folder, "AcqData"), null, service));
            // A failed start must not leave a service process behind.
            Assert.True(NoServiceProcessLeft());
        }

        [Fact]
        public void ImportParametersRoundTripAndTagTheFile()
        {
            Assert.Equal(2.5, AgilentImportParameters.FromByteArray(new AgilentImportParameters(2.5).ToByteArray()).FilterStrengthMultiplier);
            // A multiplier of 2.5 gives the tag ".F2_5", the decimal point written as an
            // underscore.
            Assert.Equal(".F2_5", new AgilentImportParameters(2.5).FileIndicatorTag);
            Assert.Equal(".F3", AgilentImportParameters.QTofTofParameters.FileIndicatorTag);
        }
    }
}
