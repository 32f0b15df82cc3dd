/*
 * Internal enum naming the two transfer directions, upload and download.
 */
namespace GalbeRel.AutomationCore.FileTransfer
{
    internal enum FileTransferAction
    {
        UPLOAD,
        DOWNLOAD
    }
}
