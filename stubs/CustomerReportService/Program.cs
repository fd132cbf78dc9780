// Stand-in for the customer report web service ("Mojo") that the reporting library's Mojo.Service
// calls; the real server is not here. It answers the same SOAP on this machine: Ack, SubmitReport
// (stores each report as a file and answers with a popup message) and CheckForApplicableUpdates
// (from updates.txt beside it: one line an assembly, "name newest-version address").
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Nonlinear.CustomerService.Reporting;

namespace CustomerReportService
{
    [ServiceContract(Namespace = Service.Namespace), XmlSerializerFormat]
    internal interface IService
    {
        [OperationContract(Action = Service.Namespace + "Ack")]
        void Ack();

        [OperationContract(Action = Service.Namespace + "SubmitReport")]
        byte[] SubmitReport(byte[] report);

        [OperationContract(Action = Service.Namespace + "CheckForApplicableUpdates")]
        [return: XmlElement(IsNullable = true)]
        string CheckForApplicableUpdates(string assemblyName, string assemblyVersion, string securityId, string operatingSystem);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class Service : IService
    {
        internal const string Namespace = "urn://crs.nonlinear.com/codebase/mojo/1.0/";
        private static readonly XNamespace res = "urn://crs.nonlinear.com/codebase/response/1.0";

        private readonly string reportsFolder;
        private readonly Uri address;
        private int count;

        private Service(string reportsFolder, Uri address)
        {
            this.reportsFolder = reportsFolder;
            this.address = address;
        }

        public void Ack()
        {
        }

        public byte[] SubmitReport(byte[] report)
        {
            var plain = new MemoryStream();
            ReportEncryption.DecryptToStream(report, plain);
            string name = string.Format("report-{0:yyyyMMdd-HHmmss}-{1}.xml", DateTime.Now, Interlocked.Increment(ref count));
            File.WriteAllBytes(Path.Combine(reportsFolder, name), plain.ToArray());
            Console.WriteLine("stored " + name);
            var answer = new XElement(res + "popupMessage", new XAttribute(XNamespace.Xmlns + "res", res), new XAttribute("icon", "Information"),
                string.Format("Thank you. Your report is stored as {0}. The service is at {1}", name, address));
            return Encoding.UTF8.GetBytes(answer.ToString());
        }

        public string CheckForApplicableUpdates(string assemblyName, string assemblyVersion, string securityId, string operatingSystem)
        {
            foreach (var line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updates.txt")))
            {
                var fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 3 && string.Equals(fields[0], assemblyName, StringComparison.OrdinalIgnoreCase)
                    && new Version(fields[1]) > new Version(assemblyVersion))
                    return fields[2];
            }
            return null;
        }

        /// <summary>
        /// Arguments: [reports folder] [address]; it runs until it is stopped.
        /// </summary>
        private static void Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "CustomerReports"));
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:8731/Mojo/Service.asmx");
            Directory.CreateDirectory(folder);
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 64 << 20, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            var host = new ServiceHost(new Service(folder, address), address);
            host.AddServiceEndpoint(typeof(IService), binding, string.Empty);
            host.Open();
            Console.WriteLine("customer report service at {0}, storing reports in {1}", address, folder);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
