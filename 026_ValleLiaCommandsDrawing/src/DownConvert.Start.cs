using System;
using System.IO;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The start of the down conversion: "Cmd.Drawing.DownConvert.&lt;format&gt;" (format such as
	/// 2024; the newest when none is named) writes the drawing as that older format. The drawing's
	/// data is converted step by step from the newest format down to the target, the result is
	/// saved, and the conversion is then taken back, so the open drawing stays as it was. From
	/// the batch form "|Embedded|&lt;folder&gt;" (MainForm.DownConvert, for a referenced drawing)
	/// the file goes into that folder under its own name and a failure is reported through the
	/// temporary parameter "Main.DownConvert.Error"; otherwise a file name is asked for.
	/// </summary>
	public partial class DownConvert
	{
		/// <summary>
		/// The formats a drawing can be written as, newest first, with the file version each has.
		/// The versions follow the thresholds the database uses when it optimises settings for a
		/// version (the 2024 tree settings below 10.1, the 2025 ones below 11.1).
		/// </summary>
		private static readonly string[][] Formats =
		{
			new string[] { "2025", "10.1.0.0" },
			new string[] { "2024", "9.1.0.0" },
			new string[] { "2023", "8.1.0.0" },
			new string[] { "2022", "7.1.0.0" },
			new string[] { "2021", "6.1.0.0" },
		};

		private const string ErrorParameter = "Main.DownConvert.Error";

		/// <summary>変換先の形式 (コマンドに書かれたまま。取り込み図面の変換にも渡す)</summary>
		private string argVersion;

		/// <summary>変換先のファイルのバージョン ("a.b.c.d")</summary>
		private string version;

		/// <summary>FindEntitiesCallback が対象とするレイアウト</summary>
		private uint copyLayoutID;

		private bool batch;
		private string workEmbeddedDirPath;

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (selectEntity != null) selectEntity.Clear();
			this.argVersion = cmd.Length >= 4 ? cmd[3] : Formats[0][0];
			this.version = null;
			foreach (string[] format in Formats)
			{
				if (format[0] == this.argVersion)
				{
					this.version = format[1];
				}
			}
			this.batch = args.Length >= 2 && args[1] == "Embedded";
			this.workEmbeddedDirPath = this.batch && args.Length >= 3 ? args[2] : "";
			this.copyLayoutID = 0;

			if (this.version == null)
			{
				Application.Message.Error(string.Format("{0}形式への変換には対応していません。", this.argVersion));
				this.ReportError();
				return false;
			}
			return true;
		}

		public override void OnStart()
		{
			string title = "Rebro" + this.argVersion + "形式に変換";
			string fileName = this.GetFileName(title);
			if (string.IsNullOrEmpty(fileName))
			{
				this.CommandEnd();
				return;
			}

			bool saved = false;
			try
			{
				for (int i = 0; i < Formats.Length; i++)
				{
					this.Convert(Formats[i][0]);
					if (Formats[i][0] == this.argVersion)
					{
						break;
					}
				}

				// Referenced drawings kept inside this one go beside the converted file, converted too.
				string embeddedDirPath = this.batch ? this.workEmbeddedDirPath
					: Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_files");
				this.DownConvertEmbeddedFiles(embeddedDirPath);
				if (!Directory.Exists(embeddedDirPath))
				{
					embeddedDirPath = "";
				}
				saved = this.SaveDownConvert(fileName, this.version, title, embeddedDirPath);
			}
			catch (Exception e)
			{
				Application.Message.Error(title + ": " + e.Message);
			}
			finally
			{
				// The conversion only shapes the saved file; the open drawing is given back.
				this.CancelUpdateEntities();
			}

			if (!saved)
			{
				this.ReportError();
			}
			this.CommandEnd();
		}

		public override void OnEnd()
		{
		}

		/// <summary>The file to write: in batch the work folder under the drawing's name, else the user's choice.</summary>
		private string GetFileName(string title)
		{
			string documentName = Path.GetFileNameWithoutExtension(((ValleLia.Tools.Document)this.Document).FileName ?? "");
			if (this.batch)
			{
				return Path.Combine(this.workEmbeddedDirPath, documentName + ".reb");
			}
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Title = title;
				dialog.Filter = LanguageText.DownConvert.Text05;
				dialog.FileName = documentName + "(" + this.argVersion + "形式)";
				dialog.OverwritePrompt = true;
				return dialog.ShowDialog(Application.MainForm) == DialogResult.OK ? dialog.FileName : null;
			}
		}

		/// <summary>The step that takes the data one format further down.</summary>
		private void Convert(string format)
		{
			switch (format)
			{
				case "2025": this.ConvertTo2025(); break;
				case "2024": this.ConvertTo2024(); break;
				case "2023": this.ConvertTo2023(); break;
				case "2022": this.ConvertTo2022(); break;
				case "2021": this.ConvertTo2021(); break;
			}
		}

		private void ReportError()
		{
			if (this.batch)
			{
				Application.TemporaryParameters.set_Boolean(ErrorParameter, true);
			}
		}
	}
}
