using System.Collections.Specialized;
using System.IO;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	public partial class Command
	{
		/// <summary>
		/// Checks the drawing's external property references again (all of them, or only those
		/// not loaded yet): a reference without keys cannot be used and is listed in errorFiles; one
		/// whose file is not found is marked in error. The tree holds no reader of the referenced
		/// files' contents, so the property data already in the drawing is kept as it is.
		/// </summary>
		protected void LoadExternalProperty(bool all, StringCollection errorFiles)
		{
			ValleLia.Entities.Drawing.ExternalPropertySettings entity = GetExternalPropertySettingsEntity();
			ExternalPropertySettings settings = entity.GetExternalPropertySettings();
			foreach (ExternalPropertySetting setting in settings.GetSettings(null))
			{
				if (setting.IsDisabled || (!all && setting.IsLoaded))
					continue;
				if (setting.Keys.Count == 0)
				{
					setting.Status = ExternalPropertySetting.ReferenceStatus.NoKeys;
					if (errorFiles != null)
						errorFiles.Add(setting.Name);
				}
				else if (setting.IsAbsolute && !setting.IsCloudStorageFile && !File.Exists(setting.Path))
				{
					setting.Status = ExternalPropertySetting.ReferenceStatus.Error;
				}
			}
			entity.SetExternalPropertySettings(settings);
		}
	}
}
