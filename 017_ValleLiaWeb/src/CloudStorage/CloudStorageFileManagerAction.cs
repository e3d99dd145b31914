/*
 * File-manager operations; None is zero, meaning no action.
 */
namespace ValleLia.Web.CloudStorage
{
    public enum CloudStorageFileManagerAction
    {
        None = 0,
        Download = 1,
        Upload = 2,
        Lock = 3,
        Unlock = 4,
        Metadata = 5,
    }
}
