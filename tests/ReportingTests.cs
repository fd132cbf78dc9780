/*
 * Checks the reporting library: composing a report and reading its XML text, failure and resend
 * data when no web service answers, null guards, the contact node, printable codes, report
 * encryption, the application data folder and the details form. Compose is shared with WebTests so
 * both build reports the same way.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Nonlinear.CustomerService.Reporting;
using Xunit;

namespace Tests
{
    public class ReportingTests
    {
        /// <summary>
        /// Builds a report with the given Details fragment, a contact node for program "Tests" with
        /// no dongle, an email address and tracking data of bytes 1, 2, 3.
        /// </summary>
        internal static Report Compose(string details)
        {
            var report = new Report
            {
                Details = details,
                Contact = Report.CreateContactNode("Tests", null).OuterXml,
                GetCustomerExperienceTrackingData = () => new byte[] { 1, 2, 3 },
            };
            report.SetEmailAddress("user@example.com");
            return report;
        }

        [Fact]
        public void ReportTextHoldsEveryPartOfTheReport()
        {
            var dom = new XmlDocument();
            dom.LoadXml(Compose("<crs:Details>it broke</crs:Details>").ReportText);

            // local-name() lets the queries ignore the namespaces of the report XML.
            Assert.Equal("it broke", dom.SelectSingleNode("//*[local-name()='Details']").InnerText);
            Assert.Equal("Tests", dom.SelectSingleNode("//*[local-name()='program']/@name").Value);
            Assert.Equal("user@example.com", dom.SelectSingleNode("//*[local-name()='EmailAddress']").InnerText);
            // "AQID" is the Base64 encoding of the bytes 1, 2, 3 supplied by Compose.
            Assert.Equal("AQID", dom.SelectSingleNode("//*[local-name()='CustomerExperienceTracking']").InnerText);
            Assert.NotNull(dom.SelectSingleNode("//*[local-name()='Process']/*[local-name()='NumberOfThreads']"));
        }

        [Fact]
        public void ReportViaWebFailsWhileTheServiceIsStopped()
        {
            var report = Compose("<crs:Details>not sent</crs:Details>");

            // Nothing listens while this test runs, so the send fails and the report keeps a SOAP
            // problem entry for a later resend.
            Assert.False(report.ReportViaWeb());
            Assert.StartsWith("<crs:Resend><crs:Problem type=\"SOAP\">", report.ResendNodes);
        }

        [Fact]
        public void DetailsAndContactRefuseNull()
        {
            var report = new Report();
            Assert.Throws<ArgumentNullException>(() => report.Details = null);
            Assert.Throws<ArgumentNullException>(() => report.Contact = null);
        }

        [Fact]
        public void ContactNodeNamesTheProgramAndTheDongle()
        {
            var node = Report.CreateContactNode("Program", "1234");
            // Binds the crp prefix to the node's own namespace so the XPath queries below can
            // select its children.
            var manager = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            manager.AddNamespace("crp", node.NamespaceURI);

            Assert.Equal("Program", node.SelectSingleNode("crp:program/@name", manager).Value);
            Assert.Equal("1234", node.SelectSingleNode("crp:program/crp:dongle", manager).InnerText);
            Assert.Equal(Environment.CommandLine, node.SelectSingleNode("crp:program/crp:command_line", manager).InnerText);
        }

        [Fact]
        public void PrintableCodeReadsBackItsValue()
        {
            var code = new PrintableCode(123456789UL).Text;

            Assert.Equal("RAA-AAAA-ADY1-WJY", code);
            Assert.Equal(123456789UL, new PrintableCode(code.ToLowerInvariant().Replace('1', 'I')).Value);
            Assert.True(PrintableCode.IsValidCode(code));
        }

        [Theory]
        [InlineData("RAA-AAAA-ADY1", "too short")]
        [InlineData("RAA-AAAA-ADY1-WJYA", "too long")]
        [InlineData("SAA-AAAA-ADY1-WJY", "check character")]
        [InlineData("RAA-AAAA-ADY0-WJY", "character that codes do not use")]
        public void PrintableCodeRefusesABadCode(string code, string message)
        {
            Assert.Contains(message, Assert.Throws<InvalidCodeException>(() => new PrintableCode(code)).Message);
            Assert.False(PrintableCode.IsValidCode(code));
        }

        [Fact]
        public void EncryptionMarksTheReportAndReadsItBack()
        {
            var plain = new MemoryStream();
            // "report" in UTF-16 is six characters of two bytes, hence 12.
            plain.Write(Encoding.Unicode.GetBytes("report"), 0, 12);
            var encrypted = new MemoryStream();
            ReportEncryption.EncryptToStream(plain, encrypted);
            var decrypted = new MemoryStream();
            ReportEncryption.DecryptToStream(encrypted.ToArray(), decrypted);

            // A first byte of 2 marks encrypted output; DecryptToStream relies on that mark.
            Assert.Equal(2, encrypted.ToArray()[0]);
            Assert.Equal("report", Encoding.Unicode.GetString(decrypted.ToArray()));
        }

        [Fact]
        public void DecryptionPassesUnmarkedDataThrough()
        {
            var result = new MemoryStream();
            // Input without the mark is copied to the output unchanged.
            ReportEncryption.DecryptToStream(Encoding.ASCII.GetBytes("<plain/>"), result);

            Assert.Equal("<plain/>", Encoding.ASCII.GetString(result.ToArray()));
        }

        [Fact]
        public void ApplicationDataFoldersExist()
        {
            var folders = new ApplicationDataFolder();

            Assert.True(folders.LocalApplicationData.Exists);
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), folders.LocalApplicationData.FullName);
        }

        [Fact]
        public void DetailsFormShowsTheTextReadOnlyWithACloseButton()
        {
            using (var form = new DetailsForm { Details = "some details" })
            {
                var text = form.Controls.OfType<TextBox>().Single();
                // The form's CancelButton is the Close button, which Windows Forms also clicks on
                // Escape.
                var close = (Button)form.CancelButton;

                Assert.Equal("some details", form.Details);
                Assert.True(text.ReadOnly);
                Assert.True(text.Multiline);
                Assert.Equal("Close", close.Text);
                // The button must be laid out below the text box, not over it.
                Assert.True(close.Top > text.Bottom);
            }
        }
    }
}
