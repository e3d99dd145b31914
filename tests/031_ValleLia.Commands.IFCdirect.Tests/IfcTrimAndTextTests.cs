using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace ValleLia.Commands.IFCdirect.Tests
{
	using Line = ValleLia.Math.Line;
	using Point = ValleLia.Math.Point;

	/// <summary>
	/// IFC repairs: a line trimmed by parameters, a length unit in decametres, and a
	/// text holding an apostrophe in the file editor.
	/// </summary>
	public class IfcTrimAndTextTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// A line from (100,200,0) along a vector of X and magnitude 2, trimmed at the parameters 0
		/// and 250, runs from (100,200,0) to (600,200,0).
		/// </summary>
		[Fact]
		public void ALineTrimmedByParametersRunsAlongItsVector()
		{
			string file = Path.Combine(Path.GetTempPath(), "trimmed-line.ifc");
			File.WriteAllText(file, "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\nFILE_NAME('line.ifc','',(''),(''),'','','');\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n"
				+ "#1=IFCCARTESIANPOINT((100.,200.,0.));\n#2=IFCDIRECTION((1.,0.,0.));\n#3=IFCVECTOR(#2,2.);\n#4=IFCLINE(#1,#3);\n"
				+ "#5=IFCTRIMMEDCURVE(#4,(IFCPARAMETERVALUE(0.)),(IFCPARAMETERVALUE(250.)),.T.,.PARAMETER.);\nENDSEC;\nEND-ISO-10303-21;\n");
			// Open copies the file into the program's temporary folder, which the program's start makes.
			Directory.CreateDirectory(ValleLia.Application.Directories.Temporary);
			IfcFileImport ifcFile = new IfcFileImport(new ImportSettings());
			string expandDir = null;
			Assert.True(IfcFileImport.Open(file, ref ifcFile, ref expandDir));
			try
			{
				long model = (long)typeof(IfcFileImport).GetField("hModel", Private).GetValue(ifcFile);
				IfcEntity curve = new IfcEntity(model, Module1.GetEntityExtent(model, "IfcTrimmedCurve")[0], "", ifcFile.IfcImportSettings);

				Line line = (Line)typeof(IfcEntity).GetMethod("GetTrimmedLine", Private).Invoke(curve, null);

				Assert.True(line.S.IsNear(new Point(100, 200, 0)));
				Assert.True(line.E.IsNear(new Point(600, 200, 0)));
			}
			finally
			{
				ifcFile.Close();
				File.Delete(file);
			}
		}

		/// <summary>
		/// A length unit with the DECA prefix is ten of its base unit.
		/// </summary>
		[Fact]
		public void TheDecaPrefixIsTen()
		{
			Assert.Equal(10.0, new IfcFileImport(new ImportSettings()).GetUnitConvertPrefix(".DECA."));
		}

		/// <summary>
		/// A text with an apostrophe, written doubled as the file format asks, comes back out of
		/// the editor's reader as one parameter, unchanged.
		/// </summary>
		[Fact]
		public void ADoubledApostropheStaysInsideItsText()
		{
			string line = "#5=IFCWALL('0uA5Yk3gr1tfhyqfNVHLhD',$,'Bob''s wall',$);";
			var reader = new TestIFCFileEdit.IfcTokenReader(new List<string> { line }, null, null, null, null, null);
			string errorText = "";

			Assert.True(reader.GetNextLine(ref errorText));
			Assert.Equal(line, reader.ConvertedTextLine);
		}
	}
}
