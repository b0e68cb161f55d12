namespace JALNERO.Editors.UI.Files
{
    /// <summary>
    /// An entry of an asset bundle offered by a file box, as IFileRequester.receiveLoadedFile
    /// takes it.
    /// </summary>
    public class AssetBundleFileInfo
    {
    }
}
