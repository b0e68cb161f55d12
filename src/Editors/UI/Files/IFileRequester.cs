using System.IO;

namespace JALNERO.Editors.UI.Files
{
    /// <summary>
    /// Receives what the user picked in a LoadBoxController.
    /// </summary>
    public interface IFileRequester
    {
        void receiveLoadedFile(FileInfo file);
        void receiveLoadedFile(DirectoryInfo file);
        void receiveLoadedFile(AssetBundleFileInfo file);

        /// <summary>
        /// The full path of the file to write, with the box's file extension.
        /// </summary>
        void receiveSaveFilename(string fileName);
    }
}
