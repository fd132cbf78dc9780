/*
 * Holds the filter strength multiplier for an Agilent import and carries it in three forms: as a
 * raw 8-byte double for passing to the reader, and as a tag such as ".F3" built with the invariant
 * culture.
 */
using System;
using System.Text;
using System.Globalization;

namespace AgilentQtofFolderReaderClient
{
    public class AgilentImportParameters
    {
        public double FilterStrengthMultiplier {get; private set;}
        public static AgilentImportParameters QTofTofParameters {get {return new AgilentImportParameters(3);}}

        public static AgilentImportParameters FromByteArray(byte[] parameters) {
            return new AgilentImportParameters(BitConverter.ToDouble(parameters, 0));
        }

        public byte[] ToByteArray() {
            return BitConverter.GetBytes(FilterStrengthMultiplier);
        }

        public string FileIndicatorTag {
            get {
                var invariant = (CultureInfo)CultureInfo.InvariantCulture.Clone();
                // With "_" as the decimal separator, a multiplier of 3 formats as ".F3" and 2.5 as
                // ".F2_5".
                invariant.NumberFormat.NumberDecimalSeparator = "_";
                return String.Format(invariant, ".F{0}", FilterStrengthMultiplier);
            }
        }

        public AgilentImportParameters(double filterStrengthMultiplier) {
            FilterStrengthMultiplier = filterStrengthMultiplier;
        }
    }
}
