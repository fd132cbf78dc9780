// Stand-in for the reader service executable that the plug-in starts
// (AgilentQtofFolderReaderServiceMerged.exe). The real one reads the vendor's binary files with
// the vendor's library, which can't be had here. This one serves IRemoteSideReader at the address
// given as its first argument and reads the scans of a data folder from a plain text file,
// AcqData/MSScan.txt, one scan a line:
//   scan-number retention-time-in-minutes +|- P|C precursor-m/z(0 for MS) mass:intensity ...
// (P profiled, C centroided). It ends when its standard input closes, which the plug-in does when
// its client closes, and which happens when the process that started it ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using nonlinear.wcfrawdatareaderservice;

namespace AgilentQtofFolderReaderService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class RemoteSideReader : IRemoteSideReader
    {
        private List<RemoteSideScanData> scans = new List<RemoteSideScanData>();
        private int current = -1;

        public void Open(string fileName, byte[] parameters)
        {
            scans = ReadScans(fileName);
            current = -1;
        }

        public bool MoveNext()
        {
            return ++current < scans.Count;
        }

        public RemoteSideScanData Current()
        {
            return scans[current];
        }

        public RemoteSideProcessedMSScan PostProcessMS(float[] masses, float[] intensities, float[] lowerAreas, float[] higherAreas, TimeSpan retentionTime)
        {
            return new RemoteSideProcessedMSScan { Masses = masses, Intensities = intensities, LowerAreas = lowerAreas, HigherAreas = higherAreas, RetentionTime = retentionTime };
        }

        public RemoteSideProcessedMsmsScan PostProcessMsms(double[] masses, double[] intensities, TimeSpan retentionTime, int scanNumber, double precursorMZ)
        {
            return new RemoteSideProcessedMsmsScan { Masses = masses, Intensities = intensities, RetentionTime = retentionTime, ScanNumber = scanNumber, PrecursorMz = precursorMZ };
        }

        public FilePreviewProxy PreviewFile(string fileName)
        {
            return new FilePreviewProxy { ParameterNames = new[] { "scans" }, ParameterValues = new[] { ReadScans(fileName).Count.ToString(CultureInfo.InvariantCulture) } };
        }

        public string GetConversionDetails()
        {
            return "<conversionDetails />";
        }

        private static List<RemoteSideScanData> ReadScans(string folder)
        {
            var lines = File.ReadAllLines(Path.Combine(folder, "AcqData", "MSScan.txt")).Where(line => line.Trim().Length > 0).ToList();
            return lines.Select((line, index) => {
                var fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var peaks = fields.Skip(5).Select(peak => peak.Split(':')).ToList();
                return new RemoteSideScanData {
                    ScanNumber = int.Parse(fields[0], CultureInfo.InvariantCulture),
                    RetentionTime = TimeSpan.FromMinutes(double.Parse(fields[1], CultureInfo.InvariantCulture)),
                    IonizationPolarity = fields[2] == "+" ? IonizationPolarityProxy.Positive : fields[2] == "-" ? IonizationPolarityProxy.Negative : IonizationPolarityProxy.Unknown,
                    IndicatedDataType = fields[3] == "P" ? ScanDataTypeProxy.Profiled : fields[3] == "C" ? ScanDataTypeProxy.Centroided : ScanDataTypeProxy.Unknown,
                    PrecursorMz = double.Parse(fields[4], CultureInfo.InvariantCulture),
                    Masses = peaks.Select(peak => float.Parse(peak[0], CultureInfo.InvariantCulture)).ToArray(),
                    Intensities = peaks.Select(peak => float.Parse(peak[1], CultureInfo.InvariantCulture)).ToArray(),
                    PercentComplete = (index + 1) * 100 / lines.Count,
                };
            }).ToList();
        }

        private static void Main(string[] args)
        {
            const int maxMessageSize = 64 * 1024 * 1024;
            var binding = new NetTcpBinding(SecurityMode.None)
                { MaxReceivedMessageSize = maxMessageSize, MaxBufferSize = maxMessageSize, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            var host = new ServiceHost(new RemoteSideReader());
            host.AddServiceEndpoint(typeof(IRemoteSideReader), binding, args[0]);
            host.Open();
            Console.In.ReadToEnd();
        }
    }
}
