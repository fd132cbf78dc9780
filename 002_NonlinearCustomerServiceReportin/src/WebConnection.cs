using System.Net;
using Nonlinear.CustomerService.Reporting.Mojo;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Creates connections to the reporting web service.
    /// </summary>
    internal static class WebConnection
    {
        /// <summary>
        /// Creates the web service, falling back to the default proxy when the service
        /// cannot be reached directly.
        /// </summary>
        /// <returns>A mojo service.</returns>
        public static Service EstablishService()
        {
            var service = new Service();

            try
            {
                // The direct probe decides the route. On a WebException, the system proxy with the
                // user's default credentials is used without probing again; other exceptions reach
                // the caller.
                service.Ack();
            }
            catch (WebException)
            {
                service.Proxy = WebRequest.GetSystemWebProxy();
                service.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            return service;
        }
    }
}
