using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WcfRawDataReaderClient;

namespace AgilentQtofFolderReaderClient
{
    /// <summary>
    /// Lets the user choose Agilent data folders ("*.d") and finds their data files.
    /// </summary>
    internal static class AgilentDataFolderSelector
    {
        private const string dataFolderExtension = ".d";

        public static IEnumerable<IDictionary<string, object>> ChooseFiles(IWin32Window parent, AgilentImportParameters parameters)
        {
            return ChooseFolders(parent).Select(folder => ImportCreateJobHelper.ImportedFile(folder, parameters.FileIndicatorTag, parameters.ToByteArray())).ToList();
        }

        public static IEnumerable<IDictionary<string, object>> ChooseFiles(IWin32Window parent)
        {
            return ChooseFolders(parent).Select(folder => ImportCreateJobHelper.ImportedFile(folder, string.Empty)).ToList();
        }

        /// <summary>
        /// The files of the data folder's AcqData subfolder; DirectoryNotFoundException when it
        /// is missing.
        /// </summary>
        public static IEnumerable<FileInfo> DataFiles(DirectoryInfo folder)
        {
            return new DirectoryInfo(Path.Combine(folder.FullName, "AcqData")).GetFiles();
        }

        /// <summary>
        /// The chosen folder when it is a data folder itself, else the data folders inside it;
        /// none when the user cancels. The dialog starts at the folder chosen last.
        /// </summary>
        private static IEnumerable<string> ChooseFolders(IWin32Window parent)
        {
            string chosen;
            using (var dialog = new FolderBrowserDialog { Description = "Choose an Agilent data folder (*.d) or a folder holding them", SelectedPath = Properties.Settings.Default.LastFolder }) {
                if (dialog.ShowDialog(parent) != DialogResult.OK)
                    return Enumerable.Empty<string>();
                chosen = dialog.SelectedPath;
            }
            Properties.Settings.Default.LastFolder = chosen;
            Properties.Settings.Default.Save();

            if (chosen.EndsWith(dataFolderExtension, StringComparison.OrdinalIgnoreCase))
                return new[] { chosen };
            return Directory.GetDirectories(chosen, "*" + dataFolderExtension);
        }
    }
}
