/*
 * Acts as the Agilent Q-TOF/TOF entry point of the generic data reader contract. OpenFiles runs a
 * one-time settings upgrade, then lets the user choose data folders using the Q-TOF/TOF
 * parameters. CreateReader starts the out-of-process service reader next to this assembly and
 * wraps it with the decoded parameters. ReadNextScan expects that same wrapper back, so readers
 * must come from CreateReader. The post-processing hooks pass data through unchanged. Two
 * MEF-exported subclasses publish the same behaviour under the LCMS and Metabolomics import
 * contracts.
 */
using System.ComponentModel.Composition;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.IO;
using WcfRawDataReaderClient;
using System.Linq.Expressions;
using System.Linq;
using System.Xml.Linq;

namespace AgilentQtofFolderReaderClient
{
    public class GenericReaderApi : WcfRawDataReaderClient.IGenericDataReader
    {
        /// <summary>
        /// Static, so the settings upgrade runs at most once per process whichever subclass is
        /// used.
        /// </summary>
        private static bool _hasUpgraded;

        /// <summary>
        /// Relative path; CreateReader resolves it against the directory of the executing assembly,
        /// not the working directory.
        /// </summary>
        private static string serviceExecutable = @".\AgilentQTofFolderReaderServiceMerged.exe";

        public static string ServiceExecutable {
            get { return serviceExecutable; }
            set { serviceExecutable = value; }
        }

        public IEnumerable<IDictionary<string, object>> OpenFiles(IWin32Window parent) {
            UpgradeSettings();

            return AgilentDataFolderSelector.ChooseFiles(parent, AgilentImportParameters.QTofTofParameters);
        }



        /// <summary>
        /// The parameter bytes go both to the remote service and to FromByteArray, which needs at
        /// least 8 bytes to read the double.
        /// </summary>
        public IDisposable CreateReader(string fileName, byte[] parameters) {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var executionPath = Path.GetDirectoryName(executingAssembly.Location);

            var fullServicePath = new FileInfo(Path.Combine(executionPath, ServiceExecutable));
            var reader = new ApplicationSideReader(fileName, parameters, fullServicePath);
            var agilentParameters = AgilentImportParameters.FromByteArray(parameters);
            return new AgilentApplicationSideReaderWrapper(reader, agilentParameters);
        }

        public IEnumerable<Stream> Streams(string fileName) {
            try {
                var files = AgilentDataFolderSelector.DataFiles(new DirectoryInfo(fileName)).ToList();
                // Case-insensitive ordinal sort by file name fixes the order the streams come back
                // in.
                files.Sort((f1, f2) => StringComparer.OrdinalIgnoreCase.Compare(f1.Name, f2.Name)); // We want to get the functions in correct order
                // Select is deferred, so each file is opened only as the caller enumerates the
                // result, after this method has returned; the caller owns and must dispose each
                // stream.
                return files.Select(f => f.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
            } catch (ArgumentException e) {
                throw new InvalidOperationException("Invalid folder name", e);
            } catch (NotSupportedException e) {
                throw new InvalidOperationException("Invalid folder name", e);
            } catch (System.Security.SecurityException e) {
                throw new InvalidOperationException("Cannot access folder", e);
            } catch (PathTooLongException e) {
                throw new InvalidOperationException("Path is too long", e);
            } catch (DirectoryNotFoundException e) {
                throw new InvalidOperationException("Folder does not exist", e);
            }
        }


        public IDictionary<string, object> ReadNextScan(IDisposable reader) {
            // Throws InvalidCastException for any reader not created by CreateReader.
            var agilentReader = (AgilentApplicationSideReaderWrapper)reader;
            return agilentReader.TryReadNext();
        }

        public IDictionary<string, object> PostProcessMSMethods(IDisposable reader, IDictionary<string, object> data) {
            return data;
        }
        public IDictionary<string, object> PostProcessMsmsMethods(IDisposable reader, IDictionary<string, object> data) {
            return data;
        }

        public XElement GetConversionDetails(IDisposable reader) {
            return new XElement("conversionDetails");
        }

        /// <summary>
        /// Pulls stored user settings forward and saves them, only on the first call.
        /// </summary>
        private static void UpgradeSettings()
        {
            if (_hasUpgraded) {
                return;
            }

            // Set before the attempt, so a failed upgrade is not retried on later calls.
            _hasUpgraded = true;

            try {
                Properties.Settings.Default.Upgrade();
            } catch (ConfigurationException) {
                // It can still work without the settings
            }

            // Save runs even when Upgrade threw a ConfigurationException.
            Properties.Settings.Default.Save();
        }
    }

    /// <summary>
    /// The contract name and the MethodIdentifier metadata are what the host matches on; both
    /// subclasses inherit all behaviour and differ only in these and in the marker interface.
    /// </summary>
    [Export("Nonlinear.Rothbury.Lcms.MsDataImportCreateJobMethod")]
    [ExportMetadata("Name", "Agilent Q-TOF/TOF")]
    [ExportMetadata("MethodIdentifier", "F4B62C20-E283-413B-9E3F-2C102F3D8CC2")]
	public class LcmsReaderApi : GenericReaderApi, ILcmsDataReader
    {
    }

    [Export("Nonlinear.Rothbury.Metabolomics.MsDataImportCreateJobMethod")]
    [ExportMetadata("Name", "Agilent Q-TOF/TOF")]
    [ExportMetadata("MethodIdentifier", "36D0B0D3-E448-4A55-8D5D-A2051C0D4119")]
    public class MetabolomicsReaderApi : GenericReaderApi, IMetabolomicsDataReader
    {
    }

}
