/*
 * Locates the per-user and all-users application data folders under a company and then product
 * subfolder, both taken from ProgramVersionInfo. Each property access builds the path again and
 * creates the folder.
 */
using System;
using System.IO;

using Nonlinear.CustomerService.Reporting;

namespace Nonlinear.CustomerService.Reporting
{
    internal class ApplicationDataFolder
    {
        private readonly string applicationName;
        private readonly string company;

        public ApplicationDataFolder()
        {
            // A missing product or company becomes an empty string, and Path.Combine then drops
            // that level; with no company, the folder is simply the product name directly under
            // the special folder.
            applicationName = ProgramVersionInfo.Product ?? string.Empty;
            company = ProgramVersionInfo.Company ?? string.Empty;
        }

        /// <summary>
        /// Gets the local app data folder.
        /// </summary>
        /// <value>The local app data folder.</value>
        public DirectoryInfo LocalApplicationData
        {
            get
            {
                var dir = new DirectoryInfo(Path.Combine(
                            Environment.GetFolderPath(
                            Environment.SpecialFolder.LocalApplicationData),
                            Path.Combine(company, applicationName)));
                // Create does nothing when the folder already exists, so callers get an existing
                // directory unless Create throws.
                dir.Create();
                return dir;
            }
        }

        public DirectoryInfo CommonApplicationData
        {
            get
            {
                var dir = new DirectoryInfo(Path.Combine(
                    Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData),
                    Path.Combine(company, applicationName)));
                dir.Create();
                return dir;
            }
        }
    }
}
