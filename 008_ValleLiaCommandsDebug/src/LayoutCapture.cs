/*
 * Captures each drawing layout of the open document as a PNG image, or compares two folders of
 * such images with an external tool. OnInitialize picks the mode from the fourth command word, and
 * OnStart runs it and then ends the command. Capture(ext) asks for an output folder and gathers
 * the layouts in tab order. The three-argument Capture then draws and saves one image per layout
 * while a progress bar steps. Compare clears the result folder and runs the diff program, waiting
 * for it to finish.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Commands.General;
using ValleLia.Databases;
using System.Collections.Generic;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// レイアウトをキャプチャし、画像として保存する
	/// </summary>
	public class LayoutCapture : Command
	{
		/// <summary>
		/// 実行モード
		/// </summary>
		public enum ExecMode
		{
			/// <summary>
			/// 自動試験
			/// </summary>
			AutoTest,

			/// <summary>
			/// 対話的に画像をキャプチャ
			/// </summary>
			ManualCapture,

			/// <summary>
			/// 対話的に画像を比較
			/// </summary>
			ManualCompare,
		}

		/// <summary>
		/// 実行モード
		/// </summary>
		private ExecMode	mode;

		/// <summary>
		/// 画像の解像度
		/// </summary>
		private const float IMAGE_DPI = 25400.0f / 100.0f;

		/// <summary>
		/// 画像の解像度
		/// </summary>
		private const float IMAGE_DPM = 1000.0f / 100.0f;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LayoutCapture()
		{
		}

		/// <summary>
		/// Commandの起動直後に呼ばれます。コマンドラインの入力待ち受けより先にユーザインターフェースを
		////起動する必要がある場合は、ここでユーザインターフェースを表示します。
		////isCanceled に true を設定すると、コマンドをキャンセルしたことになり、OnStart は呼ばれません。
		////戻り値は、この段階でコマンドラインによるパラメータ入力をしたい場合は false を返してください。
		////それ以外の場合は true を返します。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any fourth word other than the two manual mode names, or a command with fewer than
			// four words, leaves the mode at AutoTest.
			mode = ExecMode.AutoTest;
			if (cmd.Length >= 4)
			{
				if (cmd[3] == "ManualCapture")
				{
					mode = ExecMode.ManualCapture;
				}
				else if (cmd[3] == "ManualCompare")
				{
					mode = ExecMode.ManualCompare;
				}
			}
			return true;
		}

		/// <summary>
		/// コマンドのメイン処理を行います
		/// ValvavanCADのドキュメントの準備が完了すると呼ばれる最初のイベントであり、初期処理のほとんどは
		/// このイベント内で行います。ただし、コマンドによってはOnExecuteも併用しなければ適切な処理
		/// が行えない場合があるため、充分な検討および試験を行うようにしてください。
		/// </summary>
		public override void OnStart()
		{
			switch (mode)
			{
				case ExecMode.ManualCompare:
					Compare();
					break;
				case ExecMode.ManualCapture:
				case ExecMode.AutoTest:
					// ManualCapture keeps "reb" as the extension part of file names, while
					// AutoTest replaces it with whatever the user types.
					string ext = "reb";
					if (mode == ExecMode.AutoTest)
					{
						// 元図面の拡張子
						ext = InputBox.Show(" ", "元図面の拡張子", "");
					}
					Capture(ext);
					break;
			}
			CommandEnd();
		}

		private void Capture(string savePath, string ext, List<ValleLia.Drawing.Layout> layouts)
		{
			string progressBarCaption = "レイアウトのキャプチャ";

			ValleLia.Application.ProgressBar.Start(true, progressBarCaption, 0, layouts.Count, 1, 1);

			foreach (ValleLia.Drawing.Layout layoutData in layouts)
			{
				SelectLayout(layoutData.ID);
				Database.UpdateDrawEntityByLayer(layoutData);

				// The image size is the draw range times IMAGE_DPM, so a 297 by 210 range gives a
				// 2970 by 2100 pixel bitmap; the int cast truncates fractions.
				float width = (float)layoutData.DrawRange.Width;
				float height = (float)layoutData.DrawRange.Height;

				float imgWidth = width * IMAGE_DPM;
				float imgHeight = height * IMAGE_DPM;

				System.Drawing.Size size = new System.Drawing.Size((int)imgWidth, (int)imgHeight);

				System.Drawing.RectangleF rect = new System.Drawing.RectangleF(0.0f, 0.0f, (float)width, (float)height);

				// Names follow document_ext_tabgroup_layout.png, so layouts that share a tab group
				// and name overwrite each other.
				string fileName = string.Format("{0}_{1}_{2}_{3}.png",
					((ValleLia.Tools.Document)Document).Name,
					ext,
					layoutData.TabGroup,
					layoutData.Name);

				fileName = StringConvert.ConvertFileName(fileName);
				fileName = fileName.Replace("～", "-");

				string fullPath = Path.Combine(savePath, fileName);

				try
				{
					using (Bitmap bitmap = CreateCaptureBitmap(size, rect))
					{
						// 254 DPI equals 10 pixels per millimetre, which agrees with IMAGE_DPM.
						bitmap.SetResolution(IMAGE_DPI, IMAGE_DPI);
						bitmap.Save(fullPath, ImageFormat.Png);
					}
				}
				catch (Exception ex)
				{
					// A failed layout only raises a warning; the loop still steps the progress bar
					// and goes on to the next layout.
					ValleLia.Application.Message.Warning(ex.ToString());
				}
				ValleLia.Application.ProgressBar.PerformStep();
			}

			ValleLia.Application.ProgressBar.End();

			GC.KeepAlive(this);
		}
		private void Capture(string ext)
		{
			// Without a layout order nothing is captured and no folder dialog appears.
			if (LayoutOrder != null)
			{
				ValleLia.Forms.SelectFolderDialog folderDialog = new ValleLia.Forms.SelectFolderDialog();
				folderDialog.Title = "出力先フォルダを選択してください";
				if (folderDialog.ShowDialog() == DialogResult.OK)
				{
					List<ValleLia.Drawing.Layout> layouts = new List<ValleLia.Drawing.Layout>();
					foreach (uint layoutID in LayoutOrder)
					{
						// Null layouts and viewport-bar layouts are skipped, so the progress total
						// counts only layouts that get an image.
						ValleLia.Drawing.Layout layoutData = Layouts[layoutID];
						if (layoutData != null)
						{
							if (!layoutData.IsViewportBar)
							{
								layouts.Add(layoutData);
							}
						}
					}

					Capture(folderDialog.SelectedPath, ext, layouts);
				}
			}
		}

		/// <summary>
		/// ビットマップ画像の比較
		/// </summary>
		private void Compare()
		{
			// 画面の表示
			LayoutCaptureDialog dialog = new LayoutCaptureDialog();
			if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			try
			{

				// 出力先ディレクトリ内のファイルを削除する
				string resPath = dialog.ResultPictDir;
				// Only files directly in the result folder are deleted; subfolders stay.
				if (Directory.Exists(resPath))
				{
					DirectoryInfo dir = new DirectoryInfo(resPath);
					FileInfo[] files = dir.GetFiles();
					for (int i = 0; i < files.Length; i++)
					{
						files[i].Delete();
					}
				}

				// This similarity threshold is passed to the diff program as its third argument,
				// after the source and destination folders.
				double sameBorder = 99.999999;
				object[] args = new object[] 
				{
					dialog.SrcPictDir,
					dialog.DstPictDir,

					sameBorder,
					resPath
				};
				string argsStr = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", args);
				Process process = Process.Start(dialog.ImageDiffPath, argsStr);
				// The command blocks until the external program exits, so the completion message
				// appears only after the comparison is finished.
				process.WaitForExit();

				ValleLia.Application.MessageBox.Show("比較終了しました。");
			}
			catch (Exception ex)
			{
				ValleLia.Application.MessageBox.ShowError(ex.ToString());
			}
			GC.KeepAlive(this);
		}
	}
}
