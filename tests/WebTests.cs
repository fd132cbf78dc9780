using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Nonlinear.CustomerService.Reporting;
using Xunit;

// The web tests start the customer report service stand-in on its fixed port, and the test of a
// stopped service needs that port free.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class CustomerReportServiceFixture : IDisposable
    {
        /// <summary>
        /// Passed to the service as its only argument.
        /// </summary>
        public readonly string ReportsFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process service;

        public CustomerReportServiceFixture()
        {
            var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomerReportService.exe"), ReportsFolder)
                { UseShellExecute = false, RedirectStandardOutput = true };
            service = Process.Start(start);
            // Blocking here keeps tests from racing the service's start-up.
            service.StandardOutput.ReadLine(); // printed once it listens
        }

        public void Dispose()
        {
            // Waiting for exit frees the port before later classes run and lets the folder be
            // deleted.
            service.Kill();
            service.WaitForExit();
            Directory.Delete(ReportsFolder, true);
        }
    }

    public class WebTests : IClassFixture<CustomerReportServiceFixture>
    {
        private readonly CustomerReportServiceFixture service;

        public WebTests(CustomerReportServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void ReportSentThroughTheWebIsStored()
        {
            var report = ReportingTests.Compose("<crs:Details>sent through the web</crs:Details>");
            // Stops the report from showing a message box that would block the run.
            report.UseGuiToDisplayMessagesToUser = false;

            Assert.True(report.WebReachable);
            Assert.True(report.ReportViaWeb());
            Assert.Null(report.Response);
            Assert.Equal(string.Empty, report.ResendNodes);
            // Single fails unless exactly one report was stored, which holds because only this
            // test sends one.
            var stored = Directory.GetFiles(service.ReportsFolder).Single();
            Assert.Contains("<crs:Details>sent through the web</crs:Details>", File.ReadAllText(stored));
        }

        [Fact]
        public void ServiceBehindAProxyIsReachedThroughTheSystemProxy()
        {
            // Settings.Default is shared by every test, so the service URL is restored in the
            // finally block.
            var settings = Nonlinear.CustomerService.Reporting.Properties.Settings.Default;
            const string urlSetting = "Nonlinear_CustomerService_Reporting_Mojo_Service";
            object direct = settings[urlSetting];
            settings[urlSetting] = "http://mojo.invalid:8731/Mojo/Service.asmx"; // a host that only the proxy reaches
            try
            {
                // Hosts under the reserved .invalid domain never resolve, so without a proxy the
                // service is unreachable.
                Assert.False(ReportingTests.Compose("<crs:Details/>").WebReachable);
                Environment.SetEnvironmentVariable("http_proxy", "http://localhost:8731");
                Assert.True(ReportingTests.Compose("<crs:Details/>").WebReachable);
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", null);
                settings[urlSetting] = direct;
            }
        }

        [Fact]
        public void UpdatesAreFoundForAnOlderVersionOnly()
        {
            Assert.Equal(new Uri("http://localhost:8731/updates/ReportingExample/"), Updates.CheckForUpdates("ReportingExample", "1.0.0.0", null, "Unix"));
            Assert.Null(Updates.CheckForUpdates("ReportingExample", "2.0.0.0", null, "Unix"));
        }
    }
}
