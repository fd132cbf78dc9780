using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using nonlinear.wcfrawdatareaderservice;

namespace WcfRawDataReaderClient
{
    /// <summary>
    /// Starts the reader service as a process of its own and connects to it.
    /// </summary>
    internal static class RemoteServer
    {
        private const int maxMessageSize = 64 * 1024 * 1024;
        private static readonly TimeSpan startTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The service gets an endpoint address on this machine and the additional arguments on
        /// its command line. Its standard input stays open until the client closes or this process
        /// ends, and the service ends with it. Returns null when the service cannot be started,
        /// does not listen in time or cannot open the file.
        /// </summary>
        public static RemoteSideReaderClient Start(string fileName, byte[] parameters, string servicePath, string additionalCommandLineArguments)
        {
            int port = FreePort();
            string address = string.Format(CultureInfo.InvariantCulture, "net.tcp://localhost:{0}/RemoteSideReader", port);
            Process service;
            try {
                service = Process.Start(new ProcessStartInfo(servicePath, "\"" + address + "\" " + additionalCommandLineArguments)
                    { UseShellExecute = false, RedirectStandardInput = true });
            } catch (Win32Exception) {
                return null;
            }

            if (WaitUntilListening(service, port)) {
                var binding = new NetTcpBinding(SecurityMode.None)
                    { MaxReceivedMessageSize = maxMessageSize, MaxBufferSize = maxMessageSize, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
                var client = new RemoteSideReaderClient(binding, new EndpointAddress(address));
                try {
                    // Under Mono, adding this handler already creates the channel and connects.
                    ((ICommunicationObject)client).Closed += (sender, e) => service.StandardInput.Close();
                    client.Open(fileName, parameters);
                    return client;
                } catch (CommunicationException) {
                } catch (TimeoutException) {
                }
                client.Abort();
            }
            if (!service.HasExited)
                service.Kill();
            return null;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool WaitUntilListening(Process service, int port)
        {
            var deadline = DateTime.UtcNow + startTimeout;
            while (!service.HasExited && DateTime.UtcNow < deadline) {
                try {
                    using (new TcpClient("localhost", port))
                        return true;
                } catch (SocketException) {
                    Thread.Sleep(100);
                }
            }
            return false;
        }
    }

    internal class RemoteServerFailedToStartException : Exception
    {
        public RemoteServerFailedToStartException(string message) : base(message)
        {
        }
    }
}
