using ValleLia.Commands.Drawing;

namespace ValleLia
{
	/// <summary>
	/// The command line of a batch run, one line of a multiple export list.
	/// </summary>
	public static class Functions
	{
		public enum Result18
		{
			True,
			False,
			NotSupport,
		}

		/// <summary>
		/// Reads one batch line (args[0] the switch) into its arguments' object:
		/// "/ToPDF drawing pdf [option]", "/ToIFC drawing ifc [setting [log [option]]]",
		/// "/ToDWG|/ToDXF drawing folder [log [option]]", "/ToPropertyExport ..." (026's form).
		/// False for too few arguments; NotSupport for the switches this program does not run.
		/// </summary>
		public static Result18 Function18(string[] args, out object argInfo)
		{
			argInfo = null;
			if (args == null || args.Length == 0)
				return Result18.False;
			switch (args[0])
			{
			case "/ToPDF":
				if (args.Length < 3)
					return Result18.False;
				argInfo = new ToPdfInfo { RebFileName = args[1], PdfFileName = args[2], Option = Arg(args, 3) };
				return Result18.True;
			case "/ToIFC":
				if (args.Length < 3)
					return Result18.False;
				argInfo = new ToIfcInfo { RebFileName = args[1], IfcFileName = args[2], IfcSettingFileName = Arg(args, 3), LogFileName = Arg(args, 4), Option = Arg(args, 5) };
				return Result18.True;
			case "/ToDWG":
			case "/ToDXF":
				if (args.Length < 3)
					return Result18.False;
				argInfo = new ToDwgInfo { DXF = args[0] == "/ToDXF", RebFileName = args[1], OutputFolderName = args[2], LogFileName = Arg(args, 3), Option = Arg(args, 4), Scale = 1.0 };
				return Result18.True;
			case "/ToPropertyExport":
				argInfo = ToPropertyExportInfo.CreateInstance(args);
				return argInfo != null ? Result18.True : Result18.False;
			default:
				return Result18.NotSupport;
			}
		}

		private static string Arg(string[] args, int index)
		{
			return index < args.Length ? args[index] : null;
		}
	}
}
