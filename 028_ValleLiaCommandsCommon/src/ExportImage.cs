/*
 * Writes the first image entity on the current layout to a file and opens the containing folder
 * with that file selected. OnInitialize turns the image's export type into an extension with
 * GetExtension. It then either reuses the image's existing file or saves a copy to the temporary
 * folder. Last, it stores the folder as a parameter and opens it. The other lifecycle overrides
 * are empty.
 */
using ValleLia.Adapter;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.EntityAttributes;
using System;
using System.IO;

namespace ValleLia.Commands.Common
{
	public class ExportImage : Command
	{
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			ImageB image = FindImage(base.CurrentWorkSheet, base.CurrentLayoutID);
			if (image == null)
			{
				return false;
			}
			Image1 image2 = image.Image;
			if (image2 == null)
			{
				return false;
			}
			int imageExportType = image2.ImageExportType;
			// Example: a real path of C:\a\pic.png with export type 1 becomes C:\a\pic.jpg. That
			// differs from the real path, so the branch below saves a copy.
			string text = Path.ChangeExtension(image2.RealFilePath, GetExtension(imageExportType));
			// Embedded images, or ones whose file is gone or has another extension, are saved under
			// the temporary folder with the same file name so there is always a file to show.
			if (image2.IsEmbedded || !File.Exists(image2.RealFilePath) || !string.Equals(text, image2.RealFilePath, StringComparison.OrdinalIgnoreCase))
			{
				text = Path.Combine(FileDirectory.TemporaryFolder, Path.GetFileName(text));
				image2.Save(text);
			}
			// Exceptions from storing the parameter, opening the folder or logging are swallowed.
			// The command still returns true after the file step.
			try
			{
				Parameters.set_String("Doc.ExportImageFolder", Path.GetDirectoryName(text));
				Main.OpenFolder(Path.GetDirectoryName(text), Path.GetFileName(text));
				Message.Debug(string.Format("Exported an image file [{0}].", text));
			}
			catch (Exception)
			{
			}
			return true;
		}

		public override void OnStart()
		{
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
		}

		public override void OnBack()
		{
		}

		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		private ImageB FindImage(WorkSheet wks, uint layoutID)
		{
			if (wks == null)
			{
				return null;
			}
			WorkLayout workLayout = wks.FindLayout(layoutID);
			if (workLayout == null)
			{
				return null;
			}
			foreach (DbEntity entity in workLayout.Entities)
			{
				ImageB imageB = entity as ImageB;
				if (imageB != null)
				{
					return imageB;
				}
			}
			return null;
		}

		/// <summary>
		/// Maps 1 to jpg, 2 to gif, 3 to tif and 4 to png. Both 0 and any other value give bmp.
		/// </summary>
		private string GetExtension(int exportType)
		{
			string result = "bmp";
			switch (exportType)
			{
			case 1:
				result = "jpg";
				break;
			case 2:
				result = "gif";
				break;
			case 3:
				result = "tif";
				break;
			case 4:
				result = "png";
				break;
			case 0:
			default:
				result = "bmp";
				break;
			}
			return result;
		}
	}
}
