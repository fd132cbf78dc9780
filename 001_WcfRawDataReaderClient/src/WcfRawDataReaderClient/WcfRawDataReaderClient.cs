/*
 * Small helpers for the reader client: a string comparer in shell order, builders for the
 * dictionaries that describe an import job, and the conversion of one scan into a dictionary of
 * plain values. Get reads typed values back out of these dictionaries.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
 using System.Collections.Generic;

namespace WcfRawDataReaderClient
{
        internal class StringLogicalComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // Shell "logical" order compares runs of digits as numbers, so "scan2" sorts
                // before "scan10". The result is negative, zero or positive, as IComparer expects.
                return NativeMethods.StrCmpLogicalW(x, y);
            }

            private static class NativeMethods
            {
                [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
                public static extern int StrCmpLogicalW(String strA, String strB);
            }
        }


    internal static class ImportCreateJobHelper
    {
        public static IDictionary<string, object> ImportedFile(string filename, string importedDataTypeIndicatorTag, byte[] parameters)
        {
            // Starts from the two-key dictionary below and adds the parameter bytes under
            // "parameters".
            var wcfFile = ImportedFile(filename, importedDataTypeIndicatorTag);
            wcfFile.Add("parameters", parameters);
            return wcfFile;
        }

        public static IDictionary<string, object> ImportedFile(string filename, string importedDataTypeIndicatorTag)
        {
            return new Dictionary<string, object> { { "filename", filename }, { "importedDataTypeIndicatorTag", importedDataTypeIndicatorTag } };
        }
    }

    internal static class ImportExportHelper
    {
        /// <summary>
        /// One scan as named values, under the keys that PostProcessMS and PostProcessMsms read
        /// back; the enums go out by name, since the host does not know the proxy's types.
        /// </summary>
        public static IDictionary<string, object> FormatForOutput(IScanData scan)
        {
            return new Dictionary<string, object> {
                { "masses", scan.Masses },
                { "intensities", scan.Intensities },
                { "retentionTime", scan.RetentionTime },
                { "scanNumber", scan.ScanNumber },
                { "precursor", scan.PrecursorMz },
                { "percentComplete", scan.PercentComplete },
                { "dataType", scan.IndicatedDataType.ToString() },
                { "polarity", scan.IonizationPolarity.ToString() }
            };
        }

        public static T Get<T>(this IDictionary<string, object> data, string key)
        {
            // Throws KeyNotFoundException for a missing key. A boxed value unboxes only to its
            // exact type, so Get<double> on a stored int throws InvalidCastException.
            return (T)data[key];
        }
    }
}
