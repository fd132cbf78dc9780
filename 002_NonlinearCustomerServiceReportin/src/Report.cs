/*
 * Builds a customer report as XML text from the assembly version, the machine name, earlier
 * delivery failures, the contact, the details, the machine environment, tracking data and
 * feedback. The text is encrypted through ReportEncryption and sent over the web service, as a
 * mailto link with a temporary-file attachment, or into a file the user picks. Each failed route
 * is added to unusableMethods and reappears as Resend elements in every report generated
 * afterwards. A web reply is decrypted into the response stream; setting Details or Contact, or
 * calling Restart, clears it. ReportViaWeb requires Details to be set first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Xml.XPath;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Net;
using System.Management;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Nonlinear.CustomerService.Reporting.Mojo;

namespace Nonlinear.CustomerService.Reporting
{
    internal class Report : IDisposable
    {
        /// <summary>
        /// Names one delivery route that failed, such as SOAP or Disk, together with its reason;
        /// ResendNodes writes each entry into the report text.
        /// </summary>
        internal struct UnusableMethod
        {
            public string Method;
            public string Reason;

            public UnusableMethod(string method, string reason)
            {
                Method = method;
                Reason = reason;
            }
        }

        private bool includeMachineSpecification;
        /// <summary>
        /// Decrypted reply from the last web submission. It is null before any submission, after a
        /// popup message was handled, or after Details, Contact or Restart reset it.
        /// </summary>
        private MemoryStream response;

        private string details;
        private string contact;
        private string emailAddress;
        private readonly string version;
        /// <summary>
        /// Cached result of the reachability check; it starts as Unknown because that is the enum's
        /// first, default value.
        /// </summary>
        private LazyBool webReachable;
        private readonly List<string> sendFailures = new List<string>();
        /// <summary>
        /// Filled by the web, reachability and file paths. Nothing in this class removes entries,
        /// so they accumulate for the object's lifetime and all go into later reports.
        /// </summary>
        private readonly List<UnusableMethod> unusableMethods = new List<UnusableMethod>();
        private IWin32Window parentWindow;

        public bool IncludeMachineSpecification
        {
            get { return includeMachineSpecification; }
            set { includeMachineSpecification = value; }
        }

        /// <summary>
        /// When false, a popup message from the server still counts as handled and the response is
        /// dropped, but no message box appears.
        /// </summary>
        public bool UseGuiToDisplayMessagesToUser { get; set; }

        /// <summary>
        /// Initializes the report.
        /// This allows several different things to happen:
        /// 1) ReportViaWeb()
        /// 2) ReportViaMailto()
        /// 3) Calling the Details/Contact properties - response member should remain
        ///    null.
        /// </summary>
        public Report()
        {
            includeMachineSpecification = true;
            UseGuiToDisplayMessagesToUser = true;
            // Version of the assembly that contains this class, written to the report's version
            // attribute.
            version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        ~Report()
        {
            // Dispose(false) releases nothing; only an explicit Dispose call frees the response
            // stream.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (response != null)
                    response.Dispose();
            }
        }

        /// <summary>
        /// Shared prefix table: crp for the embedded contact template and crs for the report's own
        /// elements.
        /// </summary>
        private static readonly XmlNamespaceManager namespaceManager = CreateNamespaceManager();

        private static XmlNamespaceManager CreateNamespaceManager()
        {
            var nt = new NameTable();
            var nm = new XmlNamespaceManager(nt);
            nm.AddNamespace("crp", "urn://crs.nonlinear.com/codebase/crashreport/1.0");
            nm.AddNamespace("crs", "urn://crs.nonlinear.com/codebase/customerreport/1.0");
            return nm;
        }

        /// <summary>
        /// The user should not be able to overwrite details, therefore we will
        /// have the Details property to retreive the details.
        /// 
        /// Setting the details will clear a previously recovered response.
        /// </summary>
        public string Details
        {
            get { return details; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // A reply belonged to the earlier report contents, so it is dropped whenever the
                // contents change.
                response = null;
                details = value;
            }
        }

        public static bool EmailAvailable {get { return true; }}

        public bool WebReachable
        {
            get
            {
                if (webReachable == LazyBool.Unknown)
                {
                    // Computed only on first access, so later network changes are not seen. A
                    // failed check also adds a SOAP entry to unusableMethods.
                    webReachable = ((IsWebReachable()) ? LazyBool.True :
                        LazyBool.False);
                }
                return webReachable == LazyBool.True;
            }
        }

        private bool IsWebReachable()
        {
            // True when establishing the service and calling Ack raise none of the caught
            // exceptions; EstablishService already calls Ack once itself.
            return MakeExceptionCatchingCall(service => service.Ack());
        }

        private enum LazyBool {Unknown, True, False}

        /// <summary>
        /// Sends the report through the web (the primary mode of sending)
        /// </summary>
        /// <returns>true if the report was sent, false if the web service
        /// could not be used</returns>
        public bool ReportViaWeb()
        {
            // Cleared first so that a failed send leaves Response null.
            response = null;
            // This exception is thrown outside MakeExceptionCatchingCall, so it reaches the caller
            // instead of becoming a false result.
            if (details == null)
                throw new InvalidOperationException("Cannot Report unless the Details have been supplied");
            return MakeExceptionCatchingCall(ReportViaWebWithoutCatchingExceptions);
        }

        private void ReportViaWebWithoutCatchingExceptions(Service service)
        {
            using (var dataToSend = new MemoryStream())
            {
                WriteReportToStream(dataToSend);
                // GetBuffer returns the whole internal buffer, which can be longer than the data
                // written, so only Length bytes are copied.
                var encryptedData = new byte[dataToSend.Length];
                System.Array.Copy(dataToSend.GetBuffer(), encryptedData, encryptedData.Length);
                byte[] sendingResult = service.SubmitReport(encryptedData);

                // If the service returns null, Response is left as this empty stream rather than
                // null.
                response = new MemoryStream();
                if (sendingResult != null)
                    ReportEncryption.DecryptToStream(sendingResult, response);
                else
                    return; // no response means the report went through
                // Rewound so that the XML parser reads the reply from its start.
                response.Position = 0;
                // A reply that was a popup message is consumed; any other reply is rewound so the
                // caller can read it through Response.
                if (DisplayMessageToUser(response))
                    response = null;
                else
                    response.Position = 0;
            }
        }

        /// <summary>
        /// Runs one web-service action. The three caught exception types become false plus a SOAP
        /// entry in unusableMethods, and any other exception propagates.
        /// </summary>
        private bool MakeExceptionCatchingCall(Action<Service> action)
        {
            try
            {
                var service = WebConnection.EstablishService();
                action(service);
                return true;
            }
            catch (SoapException ex)
            {
                unusableMethods.Add(new UnusableMethod("SOAP", ex.Message));
                return false;
            }
            catch (WebException ex)
            {
                unusableMethods.Add(new UnusableMethod("SOAP", ex.Message));
                return false;
            }
            catch (InvalidOperationException ex)
            {
                unusableMethods.Add(new UnusableMethod("SOAP", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Returns true when the reply contains a popupMessage element, whether or not a box is
        /// shown. Unparsable XML, or an icon name that MessageBoxIcon lacks, yields false.
        /// </summary>
        private bool DisplayMessageToUser(Stream message)
        {
            try
            {
                XmlDocument dom = new XmlDocument();
                // External resources referenced by the server's reply are not resolved while
                // loading it.
                dom.XmlResolver = null;
                dom.Load(message);
                // The res prefix comes from XmlNamespaces.Manager, not from this class's
                // namespaceManager.
                var node = dom.SelectSingleNode("//res:popupMessage", XmlNamespaces.Manager);
                if (node != null)
                {
                    if (UseGuiToDisplayMessagesToUser)
                    {
                        MessageBoxIcon icon = (MessageBoxIcon)
                            Enum.Parse(typeof (MessageBoxIcon), node.Attributes["icon"].InnerText);
                        HyperlinkMessageBox.Show(parentWindow, node.InnerText, Properties.Resources.ResponseTitle, icon);
                    }
                    return true;
                }
            }
            catch (XmlException)
            {
            }
            catch (ArgumentException)
            {
            }
            return false;
        }

        /// <summary>
        /// Sends a report to mailto (when web is not available)
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="subject">The subject.</param>
        /// <param name="note">The Note to inside the email</param>
        /// <param name="defaultFileName">The name of the file the report is written to
        /// in the system temporary directory.  If such a file exists already, a counter
        /// is added to the name.</param>
        /// <returns>true if the mail program could be started</returns>
        public bool ReportViaMailto(string address, string subject, string note, string defaultFileName)
        {
            string tempfile = WriteReportToTemporaryFile(defaultFileName);
            // Doubles each backslash and wraps the path in doubled quotes, so C:\Temp\r.enc
            // becomes ""C:\\Temp\\r.enc"".
            string attachment = "\"\"" + tempfile.Replace("\\", "\\\\") + "\"\"";

            // The MailNote resource receives the file name as {0}, the full path as {1} and the
            // note as {2}.
            string content = string.Format(CultureInfo.InvariantCulture, Properties.Resources.MailNote,
                Path.GetFileName(tempfile), tempfile, note);

            // Carriage returns and line feeds become %0D and %0A, so line breaks survive inside
            // the URL.
            content = content.Replace("\r", System.Uri.HexEscape('\r'));
            content = content.Replace("\n", System.Uri.HexEscape('\n'));

            // Body is placeholder {3} and Attachment is {2}, matching the argument order after the
            // subject.
            string mailtourl = string.Format(CultureInfo.InvariantCulture,
                "mailto:{0}?Subject={1}&Body={3}&Attachment={2}", address, subject, attachment, content);
            try
            {
                // Starting a mailto URL hands it to the registered mail handler. A Win32Exception,
                // for example when no handler is registered, returns false without recording a
                // failure.
                Process.Start(mailtourl);
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds an unused name in the temp folder: if report.enc exists it tries report1.enc, then
        /// report2.enc and so on, then writes the encrypted report there.
        /// </summary>
        private string WriteReportToTemporaryFile(string defaultFileName)
        {
            var tempDir = Path.GetTempPath();
            var path = Path.Combine(tempDir, defaultFileName);
            int counter = 1;
            while (File.Exists(path))
            {
                var filename = Path.GetFileNameWithoutExtension(defaultFileName);
                var extension = Path.GetExtension(defaultFileName);
                path = Path.Combine(tempDir, string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}{2}", filename, counter, extension));
                ++counter;
            }
            using (Stream tempFile = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                WriteReportToStream(tempFile);
            return path;
        }

        /// <summary>
        /// Saves the report to a file so that the customer can send the file to
        /// somebody and still maintain encryption of the sent file.
        /// </summary>
        /// <param name="fileName">Default file name.</param>
        /// <returns>Null if there was a problem, or the filename if not.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification="History reasons")]
        public string ReportToFile(string fileName)
        {
            var saveDlg = new SaveFileDialog { FileName = fileName, Filter = "Customer Report files (*.enc)|*.enc" };
            if (saveDlg.ShowDialog(ParentWindow) != DialogResult.OK)
            {
                // A cancelled dialog is recorded as a Disk failure, so the next generated report
                // mentions it.
                unusableMethods.Add(new UnusableMethod("Disk", "Canceled"));
                return null;
            }
            try
            {
                using (Stream fileOut = saveDlg.OpenFile())
                    WriteReportToStream(fileOut);
                return saveDlg.FileName;
            }
            catch (ArgumentException ex)
            {
                unusableMethods.Add(new UnusableMethod("Disk", ex.Message));
                return null;
            }
        }

        private void WriteReportToStream(Stream stream)
        {
            // Writes ReportText as UTF-16 and flushes so every character reaches the memory
            // stream. It then encrypts that buffer into the target while the writer is still open,
            // because disposing the writer also closes the memory stream.
            using (var tempFileIn = new MemoryStream())
            {
                using (var stream2Write = new StreamWriter(tempFileIn, Encoding.Unicode))
                {
                    stream2Write.Write(ReportText);
                    stream2Write.Flush();
                    ReportEncryption.EncryptToStream(tempFileIn, stream);
                }
            }
        }

        public Stream Response { get { return response; } }

        public string Contact
        {
            get { return contact; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                response = null;
                contact = value;
            }
        }

        public string FeedbackDetails
        {
            get
            {
                // XmlTextWriter declares this namespace as the element's default, so the fragment
                // keeps its namespace when inserted into the crs-prefixed report.
                string nmspace = namespaceManager.LookupNamespace("crs");
                var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter)
                                              {Formatting = Formatting.Indented};
                xmlWriter.WriteStartElement("Feedback", nmspace);
                // Set only through SetEmailAddress; with no address the Feedback element is
                // written empty.
                if (emailAddress != null)
                    xmlWriter.WriteElementString("EmailAddress", emailAddress);
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                return stringWriter.ToString();
            }
        }

        public string EnvironmentDetails
        {
            get
            {
                string nmspace = namespaceManager.LookupNamespace("crs");

                var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter)
                {Formatting = Formatting.Indented};
                xmlWriter.WriteStartElement("Environment", nmspace);
                // bool.ToString writes True or False, recording whether the machine details below
                // were collected.
                xmlWriter.WriteAttributeString("include", includeMachineSpecification.ToString());
                if (includeMachineSpecification)
                {
                    xmlWriter.WriteElementString("OS", Environment.OSVersion.VersionString);
                    xmlWriter.WriteElementString("ProcessorCount", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteElementString("IntPtrSize", IntPtr.Size.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteElementString("ClrVersion", Environment.Version.ToString());
                    xmlWriter.WriteElementString("CurrentCulture", CultureInfo.CurrentCulture.ToString());
                    xmlWriter.WriteElementString("CurrentUICulture", CultureInfo.CurrentUICulture.ToString());
                    WriteOperatingSystemDetails(xmlWriter);
                    WriteScreenDetails(xmlWriter);
                    WriteCpuDetails(xmlWriter);
                    WriteMemoryDetails(xmlWriter);
                    WriteProcessEnvironment(xmlWriter);
                    WriteGraphicsDetails(xmlWriter);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                return stringWriter.ToString();
            }
        }

        private static void WriteOperatingSystemDetails(XmlWriter xmlWriter)
        {
            // One OS element per Win32_OperatingSystem result, with its caption, version,
            // architecture, service pack and locale as attributes.
            WriteManagementValues(xmlWriter, "OperatingSystem", "OS", "Win32_OperatingSystem",
                (writer, os) =>
                        {
                            WriteManagementValue(writer, "Caption", os, "Caption");
                            WriteManagementValue(writer, "Version", os, "Version");
                            WriteManagementValue(writer, "Architecture", os, "OSArchitecture");
                            WriteManagementValue(writer, "ServicePack", os, "ServicePackMajorVersion");
                            WriteManagementValue(writer, "Locale", os, "Locale");
                        });
        }

        private static void WriteMemoryDetails(XmlWriter xmlWriter)
        {
            // One Memory element per installed memory module, each carrying its Capacity.
            WriteManagementValues(xmlWriter, "PhysicalMemory", "Memory", "Win32_PhysicalMemory",
                (writer, ram) => WriteManagementValue(writer, "Capacity", ram, "Capacity"));
        }

        private static void WriteGraphicsDetails(XmlWriter xmlWriter)
        {
            WriteManagementValues(xmlWriter,"Graphics", "VideoController","Win32_VideoController",
                (writer, videoController) =>
                {
                    WriteManagementValue(writer, "Description", videoController, "Description");
                    WriteManagementValue(writer, "DriverDate", videoController, "DriverDate");
                    WriteManagementValue(writer, "DriverVersion", videoController, "DriverVersion");
                });
        }

        private static void WriteCpuDetails(XmlWriter xmlWriter)
        {
            WriteManagementValues(xmlWriter,"CPUs", "CPU", "Win32_Processor",
                (writer, cpu) =>
                {
                    WriteManagementValue(writer, "Name", cpu, "Name");
                    WriteManagementValue(writer, "MaxClockSpeed", cpu, "MaxClockSpeed");
                    WriteManagementValue(writer, "Description", cpu, "Description");
                });
        }

        private static void WriteManagementValue(XmlWriter xmlWriter, string nodeName,
            ManagementBaseObject management, string propertyName)
        {
            // Absent or null properties are skipped, so an element may carry fewer attributes than
            // requested.
            object value = management[propertyName];
            if (value != null)
                xmlWriter.WriteAttributeString(nodeName, value.ToString());
        }

        private static void WriteScreenDetails(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Screens");
            foreach (Screen screen in Screen.AllScreens)
            {
                xmlWriter.WriteStartElement("Screen");
                xmlWriter.WriteAttributeString("Primary", screen.Primary.ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("Bbp", screen.BitsPerPixel.ToString(CultureInfo.InvariantCulture));
                // Bounds and working area use Rectangle.ToString, giving text such as
                // {X=0,Y=0,Width=1920,Height=1080}.
                xmlWriter.WriteAttributeString("Bounds", screen.Bounds.ToString());
                xmlWriter.WriteAttributeString("WorkingArea", screen.WorkingArea.ToString());
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        private static void WriteProcessEnvironment(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Process");
            Process currentProcess = Process.GetCurrentProcess();
            xmlWriter.WriteElementString("PrivateMemorySize", currentProcess.PrivateMemorySize64.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteElementString("WorkingSet", currentProcess.WorkingSet64.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteElementString("PeakWorkingSet", currentProcess.PeakWorkingSet64.ToString(CultureInfo.InvariantCulture));
            // Reading the working-set limits can fail with Win32Exception; the exception text is
            // written instead, so the rest of the Process section still appears.
            try
            {
                xmlWriter.WriteElementString("MinWorkingSet", currentProcess.MinWorkingSet.ToString());
                xmlWriter.WriteElementString("MaxWorkingSet", currentProcess.MaxWorkingSet.ToString());
            }
            catch (Win32Exception ex)
            {
                xmlWriter.WriteElementString("Exception", ex.ToString());
            }
            xmlWriter.WriteElementString("NumberOfThreads", currentProcess.Threads.Count.ToString(CultureInfo.InvariantCulture));
            // The round-trip "o" format gives culture-independent ISO 8601 timestamps.
            xmlWriter.WriteElementString("StartTime", currentProcess.StartTime.ToString("o", CultureInfo.InvariantCulture));
            xmlWriter.WriteElementString("CurrentTime", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Fills the embedded ContactNode.xml template with the program name, command line, product
        /// and version, using "unknown" when product or version is missing. The dongle element is
        /// set only when securityId is not null. The returned element still belongs to the
        /// temporary document, so it must be imported before being added to another XmlDocument.
        /// </summary>
        public static XmlNode CreateContactNode(string programName, string securityId)
        {
            var dom = new XmlDocument();
            var assembly = Assembly.GetExecutingAssembly();
            const string contactNodeResource = "Nonlinear.CustomerService.Reporting.ContactNode.xml";
            dom.Load(assembly.GetManifestResourceStream(contactNodeResource));

            XmlNode programNameNode = dom.SelectSingleNode("/crp:contact/crp:program/@name", namespaceManager);
            programNameNode.InnerText = programName;

            XmlNode commandLineNode = dom.SelectSingleNode("/crp:contact/crp:program/crp:command_line",namespaceManager);
            commandLineNode.InnerText = Environment.CommandLine;

            XmlNode productNode = dom.SelectSingleNode("/crp:contact/crp:program/crp:product", namespaceManager);
            productNode.InnerText = ProgramVersionInfo.Product?? "unknown";

            XmlNode versionNode = dom.SelectSingleNode("/crp:contact/crp:program/crp:version", namespaceManager);
            versionNode.InnerText = ProgramVersionInfo.Version != null ? ProgramVersionInfo.Version.ToString() : "unknown";

            if (securityId != null)
            {
                XmlNode dongleNode = dom.SelectSingleNode("/crp:contact/crp:program/crp:dongle", namespaceManager);
                dongleNode.InnerText = securityId;
            }

            return dom.DocumentElement;
        }

        private static void WriteManagementValues(XmlWriter xmlWriter, string rootElementName, string elementName,
            string queryObject, Action<XmlWriter, ManagementObject> action)
        {
            // Writes the root element, then one child per WMI result of "Select * from" the given
            // class, and lets the action add attributes to each child.
            xmlWriter.WriteStartElement(rootElementName);
            try
            {
                using (var searcher = new ManagementObjectSearcher(string.Format(CultureInfo.InvariantCulture,
                    "Select * from {0}", queryObject)))
                using (var results = searcher.Get())
                foreach (ManagementObject management in results)
                {
                    xmlWriter.WriteStartElement(elementName);
                    try
                    {
                        action(xmlWriter, management);
                    }
                    finally
                    {
                        // Closing the child even when the action throws keeps the nesting balanced
                        // before the catch writes its Exception element.
                        xmlWriter.WriteEndElement();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as WMI being unavailable, becomes an Exception element inside
                // the root, which is still closed below.
                xmlWriter.WriteElementString("Exception", ex.ToString());
            }
            xmlWriter.WriteEndElement();
        }

        public string ResendNodes
        {
            get
            {
                var stringBuilder = new StringBuilder();
                // A cancelled save dialog, for example, yields <crs:Resend><crs:Problem
                // type="Disk"><![CDATA[Canceled]]></crs:Problem></crs:Resend> followed by a
                // newline.
                foreach (UnusableMethod s in unusableMethods)
                    stringBuilder.AppendFormat("<crs:Resend><crs:Problem type=\"{0}\"><![CDATA[{1}]]></crs:Problem></crs:Resend>\n", s.Method, s.Reason);
                return stringBuilder.ToString();
            }
        }

        public string ReportText
        {
            get
            {
                var stringBuilder = new StringBuilder();
                // The slots follow in this order: resend nodes, contact, details, environment,
                // tracking data and feedback. Contact and Details are inserted as raw text, so any
                // markup they hold becomes part of the report XML, and a null value formats as
                // empty.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                    "<crs:Report version=\"{0}\" machine=\"{1}\" xmlns:crs=\"urn://crs.nonlinear.com/codebase/customerreport/1.0\">"
                    + "{2}{3}{4}{5}{6}{7}</crs:Report>", version, Environment.MachineName, ResendNodes, Contact, Details, EnvironmentDetails,
                    CustomerExperienceTracking, FeedbackDetails);

                return stringBuilder.ToString();
            }
        }

        private string CustomerExperienceTracking
        {
            get
            {
                // With no delegate, or when it returns an empty array, the element is omitted
                // entirely.
                if (GetCustomerExperienceTrackingData == null)
                    return string.Empty;

                byte[] data = GetCustomerExperienceTrackingData();
                if (data.Length == 0)
                    return string.Empty;

                string nmspace = namespaceManager.LookupNamespace("crs");

                var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
                var xmlWriter = new XmlTextWriter(stringWriter)
                {Formatting = Formatting.Indented};
                xmlWriter.WriteStartElement("CustomerExperienceTracking", nmspace);
                // The tracking bytes are embedded as base64 text.
                xmlWriter.WriteBase64(data, 0, data.Length);
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Clear any response from a previously sent report and generally prepare
        /// to send another report.
        /// </summary>
        public void Restart()
        {
            // unusableMethods is not cleared here, so the next report still lists the earlier
            // failures.
            response = null;
            sendFailures.Clear();
        }

        /// <summary>
        /// Gets or sets the parent win32 window.  This is useful when the
        /// user wants to display messages.
        /// </summary>
        /// <value>The parent win32 window.</value>
        public IWin32Window ParentWindow
        {
            get { return parentWindow; }
            set { parentWindow = value; }
        }

        public string Version
        {
            get { return version; }
        }

        public Func<byte[]> GetCustomerExperienceTrackingData { get; set; }

        internal void SetEmailAddress(string address)
        {
            // Stores the address that FeedbackDetails writes; null leaves out the EmailAddress
            // element.
            emailAddress = address;
        }
    }
}
