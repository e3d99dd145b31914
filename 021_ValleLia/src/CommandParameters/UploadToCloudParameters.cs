/*
 * Holds, as public fields with no logic, the paths, names, cloud targets and existing-file mode
 * for one upload.
 */
namespace ValleLia.CommandParameters
{
	public class UploadToCloudParameters
	{
		public string CloudStorageKey;
		public string OutputPath;
		public string TempFileName;
		public string OutputFileExtension;
		public Web.CloudStorage.IDirectory TargetDirectory;
		public Web.CloudStorage.IFile TargetFile;
		public Web.CloudStorage.IFile[] CurrentDirectoryFiles;
		public Databases.FileExistsMode ModifiedFileNameExists;
	}
}
