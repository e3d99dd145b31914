using System.IO;

using ValleLia.Commands.Drawing;
using ValleLia.Tools;

namespace ValleLia {
	/// <summary>
	/// The batch runs of a multiple export list, as RunToPDF runs the PDF export: the drawing is
	/// opened and its part's export command run on it. Exit codes: -1 the drawing does not exist,
	/// -2 it could not be opened, -3 this program does not run the batch, else the command's.
	/// </summary>
	public partial class MainForm {
		private const int ExitCodeNotSupported = -3;

		public int RunToIFC(ToIfcInfo toIfcInfo) {
			return RunBatchCommand(toIfcInfo.RebFileName,
				"Cmd.IFCdirect.Export" + "|" + toIfcInfo.IfcFileName + "|" + toIfcInfo.IfcSettingFileName + "|" + toIfcInfo.LogFileName + "||" + toIfcInfo.Option);
		}

		public int RunToDWG(ToDwgInfo toDwgInfo) {
			string extension = toDwgInfo.DXF ? ".dxf" : ".dwg";
			string output = Path.Combine(toDwgInfo.OutputFolderName ?? string.Empty, Path.GetFileNameWithoutExtension(toDwgInfo.RebFileName) + extension);
			return RunBatchCommand(toDwgInfo.RebFileName,
				"Cmd.DWGdirect.Export" + "|" + output + "|" + toDwgInfo.LogFileName + "||" + toDwgInfo.Option);
		}

		public int RunToPropertyExport(ToPropertyExportInfo toPropertyExportInfo) {
			return RunBatchCommand(toPropertyExportInfo.RebroFileName, toPropertyExportInfo.GetCommandLineW());
		}

		// The glTF, Filder and RebroToGo batch runs are not offered by this program (the multiple
		// export list rejects their lines as features not available).
		public int RunToGLTF(ToGltfInfo toGltfInfo) { return ExitCodeNotSupported; }
		public int RunToFilder(ToFilderInfo toFilderInfo) { return ExitCodeNotSupported; }
		public int RunToRebroToGo(ToRebroToGoInfo toRebroToGoInfo) { return ExitCodeNotSupported; }
		public int RunFromFilder(FromFilderInfo fromFilderInfo) { return ExitCodeNotSupported; }

		private int RunBatchCommand(string rebFileName, string command) {
			if (!File.Exists(rebFileName))
				return -1;
			if (!OpenDocument(new OpenDocumentInfo(rebFileName, true, null, false, false)))
				return -2;
			Document document = FindDocument(rebFileName) ?? documents[documents.Count - 1];
			return document.OnBatchCommand(command);
		}
	}
}
