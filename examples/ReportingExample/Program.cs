/*
 * Exercises the reporting library from the command line, with one command for each way of
 * composing, showing, encrypting, sending, saving or reading back a report or code. Commands that
 * use a report build it with Compose from the second and third arguments. The exit code is 0 on
 * success, 1 when the library reports failure, and 2 for an unknown command. Missing arguments are
 * not checked, so a command given too few throws IndexOutOfRangeException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Nonlinear.CustomerService.Reporting;

namespace ReportingExample
{
    /// <summary>
    /// Uses the customer service reporting library as a program would, on input given on its
    /// command line.
    /// </summary>
    internal static class Program
    {
        private const string Usage = @"usage: ReportingExample.exe COMMAND ARGUMENTS
  report  DETAILS EMAIL          print the report's text
  details DETAILS EMAIL          show the report's text in the details dialog
  encrypt DETAILS EMAIL          round-trip the report's text through the report encryption
  web     DETAILS EMAIL [nogui]  send the report to the customer report service
  mailto  DETAILS EMAIL ADDRESS  write the report to a temporary file and start a mailto: URL
  file    DETAILS EMAIL          save the report to a file chosen in a dialog
  code    NUMBER CODE            print the printable code of NUMBER and read CODE back
  folders                        print the application data folders
  updates NAME VERSION           ask the customer report service for updates";

        [STAThread]
        private static int Main(string[] args)
        {
            // With no arguments the switch sees the empty string, which falls to the usage text.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "report":
                    Console.WriteLine(Compose(args).ReportText);
                    return 0;
                case "details":
                    using (var form = new DetailsForm { Details = Compose(args).ReportText })
                        form.ShowDialog();
                    return 0;
                case "encrypt":
                    return Encrypt(Compose(args).ReportText);
                case "web":
                    // Message dialogs stay on unless the fourth argument is exactly "nogui".
                    return Web(Compose(args), args.Length < 4 || args[3] != "nogui");
                case "mailto":
                    return Mailto(Compose(args), args[3]);
                case "file":
                    return SaveToFile(Compose(args));
                case "code":
                    // The number is parsed with the invariant culture, so "1,000" or a negative
                    // value makes ulong.Parse throw rather than reach Code.
                    return Code(ulong.Parse(args[1], CultureInfo.InvariantCulture), args[2]);
                case "folders":
                    var folders = new ApplicationDataFolder();
                    Console.WriteLine("LocalApplicationData: " + folders.LocalApplicationData.FullName);
                    Console.WriteLine("CommonApplicationData: " + folders.CommonApplicationData.FullName);
                    return 0;
                case "updates":
                    Uri updates = Updates.CheckForUpdates(args[1], args[2], null, Environment.OSVersion.VersionString);
                    Console.WriteLine(updates == null ? "no updates" : "updates at " + updates);
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }

        /// <summary>
        /// args[1] becomes the details and args[2] the email address. The tracking callback yields
        /// the UTF-8 bytes of the command name, for example "command web".
        /// </summary>
        private static Report Compose(string[] args)
        {
            var report = new Report
            {
                Details = args[1],
                Contact = Report.CreateContactNode("ReportingExample", null).OuterXml,
                IncludeMachineSpecification = true,
                GetCustomerExperienceTrackingData = () => Encoding.UTF8.GetBytes("command " + args[0]),
            };
            report.SetEmailAddress(args[2]);
            return report;
        }

        private static int Encrypt(string text)
        {
            var plain = new MemoryStream();
            // The text is encoded as UTF-16 (Encoding.Unicode), and the comparison below decodes
            // with the same encoding, so equal bytes mean equal text.
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            plain.Write(bytes, 0, bytes.Length);
            var encrypted = new MemoryStream();
            ReportEncryption.EncryptToStream(plain, encrypted);
            var decrypted = new MemoryStream();
            // DecryptToStream takes a byte array, so the encrypted stream's contents are copied
            // out with ToArray.
            ReportEncryption.DecryptToStream(encrypted.ToArray(), decrypted);
            bool same = Encoding.Unicode.GetString(decrypted.ToArray()) == text;
            Console.WriteLine("encrypted {0} bytes, marker byte {1}; decrypted text is the same: {2}",
                encrypted.Length, encrypted.ToArray()[0], same);
            return same ? 0 : 1;
        }

        private static int Web(Report report, bool useGui)
        {
            report.UseGuiToDisplayMessagesToUser = useGui;
            Console.WriteLine("WebReachable: " + report.WebReachable);
            bool sent = report.ReportViaWeb();
            Console.WriteLine("ReportViaWeb: " + sent);
            // The response stream is read to its end only when the library set one; otherwise
            // "none" is printed.
            Console.WriteLine("Response: " + (report.Response == null ? "none" : new StreamReader(report.Response).ReadToEnd()));
            Console.WriteLine("ResendNodes: " + report.ResendNodes);
            return sent ? 0 : 1;
        }

        private static int Mailto(Report report, string address)
        {
            const string fileName = "CustomerReport.enc";
            // Files matching the pattern are recorded before sending, so the loop below lists only
            // the matching files that appeared during the call.
            var before = Directory.GetFiles(Path.GetTempPath(), "CustomerReport*.enc");
            bool started = report.ReportViaMailto(address, "Customer report", "Sent by ReportingExample", fileName);
            Console.WriteLine("ReportViaMailto: " + started);
            foreach (var file in Directory.GetFiles(Path.GetTempPath(), "CustomerReport*.enc").Except(before))
                Console.WriteLine("temporary file: " + file);
            return started ? 0 : 1;
        }

        private static int SaveToFile(Report report)
        {
            // A null name means no file was saved, which gives exit code 1.
            string fileName = report.ReportToFile("CustomerReport.enc");
            Console.WriteLine("ReportToFile: " + (fileName ?? "null"));
            Console.WriteLine("ResendNodes: " + report.ResendNodes);
            return fileName == null ? 1 : 0;
        }

        private static int Code(ulong number, string code)
        {
            // Encodes the number as a printable code first, then reads the given code back
            // separately, so the two results need not match.
            Console.WriteLine("code of {0}: {1}", number, new PrintableCode(number).Text);
            try
            {
                Console.WriteLine("value of {0}: {1}", code, new PrintableCode(code).Value);
                return 0;
            }
            catch (InvalidCodeException ex)
            {
                // An unreadable code ends with exit code 1 after printing the exception's message.
                Console.WriteLine("{0} is not a valid code: {1}", code, ex.Message);
                return 1;
            }
        }
    }
}
