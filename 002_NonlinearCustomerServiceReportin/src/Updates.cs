using System;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Used when querying the server to see if there are any updates available
    /// </summary>
    internal static class Updates
    {
        /// <summary>
        /// Checks with the update service to see if there are any updates
        /// available.
        /// </summary>
        /// <param name="assemblyName">Name of the program file.</param>
        /// <param name="assemblyVersion">The mandatory version of the program file.</param>
        /// <param name="securityId">The dongle serial number</param>
        /// <param name="operatingSystem">What Windows version are we running</param>
        /// <returns>
        /// A URL to where the updates are, or null if there are no updates
        /// available.  Note that this does *not* return updates in the form of
        /// patches - yet.
        /// </returns>
        public static Uri CheckForUpdates(string assemblyName, string assemblyVersion, string securityId, string operatingSystem)
        {
            // Exceptions from the service are not caught here, unlike in the report sending code.
            var updateService = WebConnection.EstablishService();
            string result = updateService.CheckForApplicableUpdates(assemblyName, assemblyVersion, securityId, operatingSystem);
            // Null means no update applies.
            if (result == null)
                return null;

            // UriBuilder also accepts a host without a scheme, and assumes http in that case.
            var uriBuilder = new UriBuilder(result);
            return uriBuilder.Uri;
        }
    }
}
