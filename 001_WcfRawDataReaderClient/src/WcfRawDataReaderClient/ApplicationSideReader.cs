/*
 * Drives a data reader running in a separate service process over WCF. The constructor launches
 * the service through RemoteServer.Start and fails if no client comes back. Scans are pulled with
 * TryReadNext, which asks the service to advance and then fetches the current scan, returning null
 * once there are none left. Communication failures while reading surface as
 * InvalidOperationException, while those in Dispose and GetConversionDetails are swallowed. Other
 * calls translate dictionaries to service arguments and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Xml.Linq;
using nonlinear.wcfrawdatareaderservice;

namespace WcfRawDataReaderClient
{
	internal sealed class ApplicationSideReader : IApplicationSideReader, IDisposable 
	{
		private readonly RemoteSideReaderClient reader;
		
		public ApplicationSideReader(string filename, byte[] parameters, FileSystemInfo servicePath, string additionalCommandLineArguments) 
		{
			reader = RemoteServer.Start(filename, parameters, servicePath.FullName, additionalCommandLineArguments);
			if (reader == null) {
				// A null client means the service did not start, so the object is never left
				// without a reader.
				throw new RemoteServerFailedToStartException("Could not open reader");
			}
		}
		
		/// <summary>
		/// Same as above with no extra command-line arguments.
		/// </summary>
		public ApplicationSideReader(string filename, byte[] parameters, FileSystemInfo servicePath) : this(filename, parameters, servicePath, string.Empty)
		{
		}

		public IDictionary<string,object> TryReadNext() 
		{
			// Stays null when MoveNext returns false, which callers treat as the end of the scans.
			IDictionary<string, object> result = null;
			if (MoveNext()) {
				result = Current;
			}
			return result;
		}

        public IDictionary<string,object> PreviewFile(string fileName)
        {
			var result = reader.PreviewFile(fileName);

			var preview = new Dictionary<string, object>();
			// Pairs the two parallel arrays by index; ParameterValues must be at least as long as
			// ParameterNames, and a repeated name makes Add throw.
			for (var i = 0; i < result.ParameterNames.Length; i++) 
			{
				preview.Add(result.ParameterNames[i], result.ParameterValues[i]);
			}
            return preview;
        }

		public IDictionary<string, object> PostProcessMS(IDictionary<string, object> data) {
			// The MS path passes float arrays, while PostProcessMsms passes double arrays; each
			// key must hold exactly the type requested.
			var result = reader.PostProcessMS(data.Get<float[]>("masses"), data.Get<float[]>("intensities"), data.Get<float[]>("lowAreas"), data.Get<float[]>("highAreas"), data.Get<TimeSpan>("retentionTime"));

			// Output uses the same keys as the input, so the result can be fed back into another
			// post-processing call.
			return new Dictionary<string, object> {
				                                      {"masses", result.Masses },
				                                      {"intensities", result.Intensities },
				                                      {"lowAreas", result.LowerAreas },
													  {"highAreas", result.HigherAreas },
				                                      {"retentionTime", result.RetentionTime}
			                                      };
		}
		public IDictionary<string, object> PostProcessMsms(IDictionary<string, object> data) {
			var result = reader.PostProcessMsms(data.Get<double[]>("masses"), data.Get<double[]>("intensities"), data.Get<TimeSpan>("retentionTime"), data.Get<int>("scanNumber"), data.Get<double>("precursor"));

			return new Dictionary<string, object> {
				                                      {"masses", result.Masses },
				                                      {"intensities", result.Intensities },
				                                      {"retentionTime", result.RetentionTime},
													  {"scanNumber", result.ScanNumber},
													  {"precursor", result.PrecursorMz}
			                                      };
		}

		public void Dispose() {
			if (reader != null) {
				// Closing errors are ignored so disposal does not throw when the service channel
				// has already failed.
				try {
					reader.Close();
				} catch (CommunicationException) {
				}
			}
		}

		private bool MoveNext() {
			try {
				return reader.MoveNext();
			} catch (CommunicationException e) {
				throw new InvalidOperationException(e.Message, e);
			}
		}

		private IDictionary<string, object> Current {
			get {
				try {
					var current = reader.Current();
					return ImportExportHelper.FormatForOutput(current);
				} catch (CommunicationException e) {
					throw new InvalidOperationException(e.Message, e);
				}
			}
		}

		public XElement GetConversionDetails() {
            // Only a CommunicationException falls back to an empty conversionDetails element; a
            // reply that is not valid XML still throws from Parse.
            try { return XElement.Parse(reader.GetConversionDetails()); } catch (CommunicationException) { return new XElement("conversionDetails");}
		}
	}
}
