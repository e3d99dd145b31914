/*
 * Builds fabrication pipe reports from a Systematics collection, either by filling an Excel
 * template or by producing CSV fields. CreateExcelForTemplate opens the template and finds its
 * columns from "**" marker cells. It then writes one row per output pipe, starting at the Start
 * marker row, and inserts rows as the End marker comes near. Property keys of the form
 * **[field][owner]digits are split by TryGetPropertyNameFormat. GetPropertyValues resolves them
 * from document settings, entity tree nodes, zones or the pipe's own properties, and both the
 * Excel and CSV paths use it. Helpers also collect template texts from drawing files, load XML
 * templates and build the per-side joint shape image lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ValleLia.Commands.DWGdirect;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SpreadsheetGear.Windows.Forms;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	public class FabricateCommand : Command
	{
		/// <summary>
		/// Group 1 is the first bracket, group 2 the second and group 3 any trailing digits; for
		/// "**[A][B]2" they are "A", "B" and "2". The `.+` groups are greedy, so in "**[A][B][C]"
		/// group 1 takes "A][B". TryGetPropertyNameFormat compares the Regex text with this
		/// constant, so every Regex passed to it must be built from this exact pattern.
		/// </summary>
		public const string PropertyKeyPattern = @"^\*\*\[(.+)\]\[(.+)\]([0-9]*)$";
		public FabricateCommand()
		{
		}
		/// <summary>
		/// Ignores its arguments and always reports success.
		/// </summary>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity ) { return true; }
		
		#region 施工単管 テンプレート版 帳票出力

		/// <summary>
		/// 施工単管のテンプレート版帳票ファイル作成実行関数
		/// </summary>
		/// <param name="systematics">系統集合情報</param>
		/// <param name="inputData">任意ワード置き換え情報(キー:変数文字列、物:置き換え文字列)</param>
		/// <param name="markOffsetX">継手記号の配置CellのＸ軸に対するピクセルオフセット値(配置Cellの左端を0、継手記号の中央が画像の左端にくるときは16)</param>
		/// <param name="markOffsetY">継手記号の配置CellのＹ軸に対するピクセルオフセット値(配置Cellの上端を0、継手記号の中央が画像の下端にくるときは16)</param>
		/// <param name="tempFileName">テンプレートファイル名</param>
		/// <param name="sheetName">テンプレート内の出力対象シート名</param>
		/// <returns>単管施工図面エクセルCtrlオブジェクト</returns>
		public ExcelReportCtrl CreateExcelForTemplate( Systematics systematics, Dictionary<string, string> inputData, double markOffsetX, double markOffsetY, string tempFileName, string sheetName, ref EntityTreeNodes entityTreeNodes)
		{
			// Stays null and is returned as null when the systematics, sheet name or template path
			// is missing, or when the file does not exist.
			ExcelReportCtrl excel = null;
			//illegal check
			if( systematics == null ||
				string.IsNullOrEmpty( sheetName ) ||
				string.IsNullOrEmpty( tempFileName ) ||
				!System.IO.File.Exists( tempFileName ) )
			{
				return null;
			}
			//file extension and mode
			string fileExt = System.IO.Path.GetExtension( tempFileName );
			// A template name with no extension is rejected before any file is opened.
			if( string.IsNullOrEmpty( fileExt ) ) return null;
			fileExt = fileExt.ToLower();
			// Only ".xlsx", compared after lower-casing, uses PARENTHESIS insert mode; any other
			// extension keeps SYMBOL mode.
			ExcelReportVarInsertMode excelMode = ExcelReportVarInsertMode.SYMBOL;
			if( fileExt == ".xlsx" )
				excelMode = ExcelReportVarInsertMode.PARENTHESIS;
			//open
			
			excel = ExcelReportCtrl.OpenFile( tempFileName, excelMode );
			// Every later GetCellPos, SetValue, RowInsert and RowCopy call acts on the sheet
			// selected here.
			excel.SelectSheet( sheetName, "1-999" );
			//output start goal pos
			System.Drawing.Point startPos = excel.GetCellPos( "**Start" );
			System.Drawing.Point goalPos = excel.GetCellPos( "**End" );
			int startY = startPos.Y;
			int goalY = goalPos.Y;
			//system name pos
			System.Drawing.Point sysNamePos = excel.GetCellPos( "**系统名" );
			//system number pos
			System.Drawing.Point sysNumberPos = excel.GetCellPos( "**系统编号" );
			//axis length pos
			System.Drawing.Point axisLenPos = excel.GetCellPos( "**长度(轴间)" );
			//axis length with flange pos
			System.Drawing.Point axisLenWithFlangePos = excel.GetCellPos( "**长度(轴间、法兰优先)" );
			//real length pos
			System.Drawing.Point realLenPos = excel.GetCellPos( "**长度(实长)" );
			//count pos
			System.Drawing.Point countPos = excel.GetCellPos( "**个数" );
			//weight pos
			System.Drawing.Point weightPos = excel.GetCellPos( "**配管重量" );
			//ratio weight pos
			System.Drawing.Point ratioWeightPos = excel.GetCellPos( "**单位重量" );
			//code pipe pos
			System.Drawing.Point codePipePos = excel.GetCellPos( "**管材代号" );
			//name pipe pos
			System.Drawing.Point namePipePos = excel.GetCellPos( "**管材名称" );
			//biggest size pipe pos
			System.Drawing.Point pipeBigSizePos = excel.GetCellPos( "**口径" );
			//size pos
			System.Drawing.Point pipeSizePos = excel.GetCellPos( "**尺寸" );
			//note pos
			System.Drawing.Point notePos = excel.GetCellPos( "**备注" );
			//管材代号T pos
			System.Drawing.Point codePipeTPos = excel.GetCellPos( "**管材代号T" );
			//date pos
			System.Drawing.Point datePos = excel.GetCellPos( "**日期" );
			//forward and backward joint name pos
			int[] jointNamePos = new int[2];
			// Each joint column pair keeps only the X of its marker, with index 0 for the forward
			// joint and index 1 for the backward joint, because the row always comes from tmpY. A
			// negative X is treated as a missing marker, and that column is skipped.
			System.Drawing.Point foPos = excel.GetCellPos( "**前管件" );
			jointNamePos[0] = foPos.X;
			System.Drawing.Point baPos = excel.GetCellPos( "**后管件" );
			jointNamePos[1] = baPos.X;
			//forward and backward joint mark pos
			int[] jointMarkPos = new int[2];
			System.Drawing.Point fmPos = excel.GetCellPos( "**前管件标记" );
			jointMarkPos[0] = fmPos.X;
			System.Drawing.Point bmPos = excel.GetCellPos( "**后管件标记" );
			jointMarkPos[1] = bmPos.X;
			//forward and backward joint angle pos
			int[] jointAnglePos = new int[2];
			System.Drawing.Point fanPos = excel.GetCellPos( "**前管件角度" );
			jointAnglePos[0] = fanPos.X;
			System.Drawing.Point banPos = excel.GetCellPos( "**后管件角度" );
			jointAnglePos[1] = banPos.X;
			//forward and backward joint processing method pos
			int[] jointProcessingMethodPos = new int[2];
			System.Drawing.Point fpmPos = excel.GetCellPos( "**前加工方法" );
			jointProcessingMethodPos[0] = fpmPos.X;
			System.Drawing.Point bpmPos = excel.GetCellPos( "**后加工方法" );
			jointProcessingMethodPos[1] = bpmPos.X;
			//forward and backward joint name - 管件通称
			int[] jointBigNamePos = new int[2];
			System.Drawing.Point fjbPos = excel.GetCellPos( "**前管件通称" );
			jointBigNamePos[0] = fjbPos.X;
			System.Drawing.Point bjbPos = excel.GetCellPos( "**后管件通称" );
			jointBigNamePos[1] = bjbPos.X;
			//forward and backward joint weight pos
			int[] jointWeightPos = new int[2];
			System.Drawing.Point fwPos = excel.GetCellPos( "**前管件重量" );
			jointWeightPos[0] = fwPos.X;
			System.Drawing.Point bwPos = excel.GetCellPos( "**后管件重量" );
			jointWeightPos[1] = bwPos.X;
			//forward and backward fellow joint name pos
			int[] fellowJointName_Pos = new int[2];
			System.Drawing.Point ffjPos = excel.GetCellPos( "**前媒介管件" );
			fellowJointName_Pos[0] = ffjPos.X;
			System.Drawing.Point bfjPos = excel.GetCellPos( "**后媒介管件" );
			fellowJointName_Pos[1] = bfjPos.X;
			//forward and backward joint port number pos
			int[] jointPortPos = new int[2];
			System.Drawing.Point fjnaPos = excel.GetCellPos( "**前接口编号" );
			jointPortPos[0] = fjnaPos.X;
			System.Drawing.Point bjnaPos = excel.GetCellPos( "**后接口编号" );
			jointPortPos[1] = bjnaPos.X;
			//forward and backward joint long name pos
			int[] jointLongNamePos = new int[2];
			System.Drawing.Point fclnPos = excel.GetCellPos( "**前管件构件名" );
			jointLongNamePos[0] = fclnPos.X;
			System.Drawing.Point bclnPos = excel.GetCellPos( "**后管件构件名" );
			jointLongNamePos[1] = bclnPos.X;
			//forward and backward joint name flange priority pos
			int[] jointNameFlangePriorityPos = new int[2];
			System.Drawing.Point fnfPos = excel.GetCellPos( "**前管件（法兰优先）" );
			jointNameFlangePriorityPos[0] = fnfPos.X;
			System.Drawing.Point bnfPos = excel.GetCellPos( "**后管件（法兰优先）" );
			jointNameFlangePriorityPos[1] = bnfPos.X;
			//forward and backward joint mark flange priority pos
			int[] jointMarkFlangePriorityPos = new int[2];
			System.Drawing.Point flfPos = excel.GetCellPos( "**前管件标记（法兰优先）" );
			jointMarkFlangePriorityPos[0] = flfPos.X;
			System.Drawing.Point blfPos = excel.GetCellPos( "**后管件标记（法兰优先）" );
			jointMarkFlangePriorityPos[1] = blfPos.X;
			//forward and backward joint size pos
			int[] jointSizePos = new int[2];
			System.Drawing.Point fjsPos = excel.GetCellPos( "**前管件尺寸" );
			jointSizePos[0] = fjsPos.X;
			System.Drawing.Point bjsPos = excel.GetCellPos( "**后管件尺寸");
			jointSizePos[1] = bjsPos.X;
			//forward and backward joint code pos
			int[] jointCodePos = new int[2];
			System.Drawing.Point fjcPos = excel.GetCellPos( "**前管件代号" );
			jointCodePos[0] = fjcPos.X;
			System.Drawing.Point bjcPos = excel.GetCellPos( "**后管件代号" );
			jointCodePos[1] = bjcPos.X;
			//板厚
			System.Drawing.Point thicknessPos = excel.GetCellPos( "**板厚" );
			//forward and backward joint thickness pos
			int[] jointThicknessPos = new int[2];
			System.Drawing.Point jtfPos = excel.GetCellPos( "**前管件板厚" );
			jointThicknessPos[0] = jtfPos.X;
			System.Drawing.Point jtbPos = excel.GetCellPos( "**后管件板厚" );
			jointThicknessPos[1] = jtbPos.X;
			//shape image list
			ImageList[] shapes = new ImageList[2];
			// A side loads its shape images only if it has a mark column or a flange-priority mark
			// column. A null list turns off both mark passes for that side, and CreateImageList
			// also returns null on any load failure.
			if( jointMarkPos[0] < 0 && jointMarkFlangePriorityPos[0] < 0 )
				shapes[0] = null;
			else
				shapes[0] = CreateImageList( "forward" );
			if( jointMarkPos[1] < 0 && jointMarkFlangePriorityPos[1] < 0 )
				shapes[1] = null;
			else
				shapes[1] = CreateImageList( "backward" );

			// Stays null for spiral ducts and under AcademicOption, which also skips the per-row
			// property output further down.
			List<string> propertyKeyList = null;
			if (!systematics.IsSpiralDuct) {
				if (!Info.AcademicOption) {
					// The page variable names become the property keys, and the entity tree nodes
					// built from them are handed back to the caller through the ref parameter.
					propertyKeyList = excel.GetPageVarNames ();
					entityTreeNodes = GetPropertyEntityTreeNodes (propertyKeyList);
					// The loop only asks whether any once-property key exists.
					// SetOncePropertyTextForPipe writes all of them in one call, so the loop
					// breaks after the first match.
					foreach (string propertyKey in propertyKeyList) {
						if (!IsOncePropertyForTemplate (propertyKey))
							continue;
						SetOncePropertyTextForPipe (excel, systematics, propertyKeyList);
						break;
					}
				}
			}
			//input data
			foreach (string txt in inputData.Keys)
			{
				// Each key gets the "**" prefix so it matches the marker text in the sheet.
				// inputData is enumerated directly, so it must not be null.
				excel.SetString("**" + txt, inputData[txt]);
			}
			//today
			if (datePos.X >= 0)
			{
				// The date is today's date, written with a year-month-day pattern that puts
				// literal characters after each part.
				excel.SetString(datePos.X, datePos.Y, DateTime.Today.ToString("yyyy年M月d日"));
			}

			// Any non-zero digit setting selects one decimal place. For example, 1234.56 shows as
			// "1,234.6" with a non-zero setting and "1,235" with zero.
			int digit;
			if (systematics.IsSpiralDuct)
				digit = Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);
			else
				digit = Settings.GetInt32( "Fabricate.Length.Digits", 0 );
			// The format is set only on rows startY through goalY as they exist now; rows inserted
			// later take their format from RowCopy.
			for( int y = startY; y <= goalY; y++ )
			{
				int[] tmpAxisLenPos = new int[3];
				tmpAxisLenPos[0] = axisLenPos.X;
				tmpAxisLenPos[1] = axisLenWithFlangePos.X;
				tmpAxisLenPos[2] = realLenPos.X;
				foreach( int x in tmpAxisLenPos )
				{
					if( x < 0 ) continue;
					if ( digit != 0 )
						excel.SetFormat( x, y, "#,##0.0" );
					else
						excel.SetFormat( x, y, "#,##0" );
				}
			}
			// tmpY is the next row to write. codeError becomes true once the single code-T cell
			// has been filled, so that cell is written at most once.
			int tmpY = startY;
			bool codeError = false;

			foreach (Systematic sys in systematics.SystematicsDic.Values)
			{
				SystematicForSpiralDuct sysForSpiralDuct = sys as SystematicForSpiralDuct;
				// A plain systematic is skipped unless Output is set. A spiral-duct systematic is
				// always entered, and its pipes are filtered one by one just below.
				if( sysForSpiralDuct == null && !sys.Output ) continue;
				for( int s = 0; s < sys.Pipes.Count; s++ )
				{
					// Under AcademicOption, pipe rows stop once tmpY passes startY + 7, so rows
					// startY through startY + 7 (eight rows, including separator rows) are the
					// most that get used. Later systematics still move tmpY forward by their
					// separator row.
					if (Info.AcademicOption && tmpY > startY + 7)
						break;

					if (sysForSpiralDuct != null) {
						SystematicPipeForSpiralDuct fabricatePipe =  sysForSpiralDuct.Pipes [s] as SystematicPipeForSpiralDuct;
						if (fabricatePipe != null && fabricatePipe.Output == false)
							continue;
					}
					// A pipe with a negative number or a zero pipe ID gets no row and does not
					// move tmpY forward.
					if( sys.Pipes[s].Number < 0 || sys.Pipes[s].Data.Pipe.ID == 0 ) continue;
					bool nippleFlag = sys.Pipes[s].IsNipple();
					//管材代号T
					if (codeError == false && codePipeTPos.X >= 0 && codePipeTPos.Y >= 0) {
						if (sys.Pipes [s].Data.Pipe.Code != "NI") {
							excel.SetValue (codePipeTPos.X, codePipeTPos.Y, sys.Pipes [s].Data.Pipe.Code);
							codeError = true;
						}
					}
					// When the current row reaches the row just above End, a row is inserted here
					// and the row below is copied into it. The template row format is kept, and
					// End moves down. For example, with goalY 20 and tmpY 19, the old row 19 moves
					// to 20 and is copied back into 19. goalY itself is never updated, so every
					// later row inserts as well.
					if( tmpY >= goalY - 1 )
					{
						excel.RowInsert( tmpY );
						excel.RowCopy( tmpY + 1, tmpY );
					}
					if (sysForSpiralDuct == null && propertyKeyList != null) {
						// Row properties come from the drawing Pipe found by ID. Once-properties
						// are skipped here because they were already written to their own single
						// cells.
						Pipe pipe = FindEntity (sys.Pipes [s].Data.Pipe.ID) as Pipe;
						if (pipe != null) {
							Dictionary<string, string> dic = GetPropertyValues (pipe, propertyKeyList, entityTreeNodes);
							if (dic.Count > 0) {
								string string_val = null;
								foreach (string propertyKey in propertyKeyList) {
									if (IsOncePropertyForTemplate (propertyKey))
										continue;
									string_val = null;
									if (dic.TryGetValue (propertyKey, out string_val)) {
										// The column comes from the key's marker cell, and the row
										// is the current output row.
										System.Drawing.Point cellPos = excel.GetCellPos (propertyKey);
										int x = cellPos.X;
										excel.SetValue (x, tmpY, string_val);
									}
								}
							}
						}
					}
					//系统名称
					excel.SetValue( sysNamePos.X, tmpY, sys.Name );
					//系统编号
					excel.SetValue( sysNumberPos.X, tmpY, sys.Pipes[s].Number );
					//count
					excel.SetValue( countPos.X, tmpY, sys.Pipes[s].Count );
					//note
					if (notePos.X >= 0) {
						// The fixed prefix is added to the note only for nipple pipes, and only
						// when the sheet has no code column. An existing note is appended after a
						// comma.
						if (codePipePos.X < 0 && sys.Pipes [s].IsNipple ()) {
							if (string.IsNullOrEmpty (sys.Pipes [s].Note))
								excel.SetValue (notePos.X, tmpY, "补心");
							else
								excel.SetValue (notePos.X, tmpY, "补心" + "," + sys.Pipes [s].Note);
						} else
							excel.SetValue (notePos.X, tmpY, sys.Pipes [s].Note);
					}
					//軸間長さ
					if( axisLenPos.X >= 0 && !nippleFlag )
					{
						if (Info.AcademicOption)
							excel.SetValue (axisLenPos.X, tmpY, "×××");
						else
							excel.SetValue (axisLenPos.X, tmpY, sys.Pipes [s].Data.Pipe.LengthCenterLines);
					}
					//軸間長さ(フランジ優先)
					if( axisLenWithFlangePos.X >= 0 && !nippleFlag )
					{
						if (Info.AcademicOption)
							excel.SetValue (axisLenWithFlangePos.X, tmpY, "×××");
						else
							excel.SetValue (axisLenWithFlangePos.X, tmpY, sys.Pipes [s].Data.Pipe.LengthCenterLinesToFlange);
					}
					//実長さ
					if( realLenPos.X >= 0 && !nippleFlag )
					{
						if (Info.AcademicOption)
							excel.SetValue (realLenPos.X, tmpY, "×××");
						else
							excel.SetValue (realLenPos.X, tmpY, sys.Pipes [s].Data.Pipe.LengthRealLines);
					}
					//板厚
					if (thicknessPos.X >= 0)
					{
						// Only spiral-duct pipes have a thickness. A value of -1 leaves the cell
						// empty.
						FabricatePipeForSpiralDuct fsPipe = sys.Pipes[s].Data.Pipe as FabricatePipeForSpiralDuct;
						if (fsPipe != null)
						{
							double testVal = fsPipe.Thickness;
							if (testVal != -1)
							{
								double val = testVal;
								excel.SetValue(thicknessPos.X, tmpY, val);
							}
						}
					}
					//配管重量
					if( weightPos.X >= 0 )
					{
						excel.SetValue( weightPos.X, tmpY, sys.Pipes[s].Data.Pipe.WeightKg );
					}
					//単位重量
					if( ratioWeightPos.X >= 0 )
					{
						excel.SetValue( ratioWeightPos.X, tmpY, sys.Pipes[s].Data.Pipe.WeighRatio );
					}
					//管材代号
					if( codePipePos.X >= 0 )
					{
						excel.SetValue( codePipePos.X, tmpY, sys.Pipes[s].Data.Pipe.Code );
					}
					//管材名称
					if( namePipePos.X >= 0 )
					{
						excel.SetValue( namePipePos.X, tmpY, sys.Pipes[s].Data.Pipe.Name );
					}
					//管材口径
					if( pipeBigSizePos.X >= 0 )
					{
						// The large-size and size columns both receive the same Size value.
						excel.SetValue( pipeBigSizePos.X, tmpY, sys.Pipes[s].Data.Pipe.Size );
					}
					//管材尺寸
					if( pipeSizePos.X >= 0 )
					{
						excel.SetValue( pipeSizePos.X, tmpY, sys.Pipes[s].Data.Pipe.Size );
					}

					// jp 0 is the forward joint and jp 1 the backward joint. Every position array
					// above is indexed the same way.
					for( int jp = 0; jp < 2; jp++ )
					{
						FabricateJoint joint = sys.Pipes[s].Data[jp];
						// Packing joints get no name in the plain name column.
						if( jointNamePos[jp] >= 0 && !joint.IsPacking() )
							excel.SetValue( jointNamePos[jp], tmpY, joint.Name );
						if( jointNameFlangePriorityPos[jp] >= 0 )
						{
							// The forward side writes JointPriorFlange.Name, while the backward
							// side writes JointPriorFlangeWithJointName. ExportCSVCommon keeps the
							// same asymmetry.
							if( jp == 0 )
								excel.SetValue( jointNameFlangePriorityPos[0], tmpY, sys.Pipes[s].Data[0].JointPriorFlange.Name );
							else
								excel.SetValue( jointNameFlangePriorityPos[jp], tmpY, sys.Pipes[s].Data[jp].JointPriorFlangeWithJointName );
						}
						if( jointAnglePos[jp] >= 0 )
						{
							// The angle is rounded to one decimal place by Calc.Round before it is
							// written.
							excel.SetValue( jointAnglePos[jp], tmpY,
								Calc.Round( sys.Pipes[s].Data[jp].Angle, 1 ) );
						}
						if( jointProcessingMethodPos[jp] >= 0  && !nippleFlag )
						{
							string processingMethod;
							// When follow joints exist, the processing method of the last follow
							// joint is used instead of the joint's own method.
							if( sys.Pipes[s].Data[jp].FollowJoints != null && sys.Pipes[s].Data[jp].FollowJoints.Count > 0 )
							{
								processingMethod =
									sys.Pipes[s].Data[jp].FollowJoints[sys.Pipes[s].Data[jp].FollowJoints.Count - 1].ProcessingMethod;
							}
							else
							{
								processingMethod = sys.Pipes[s].Data[jp].ProcessingMethod;
							}
							// The value list gives the display name. When no name comes back, one
							// literal method value is replaced with a fixed text, and any other
							// value is written unchanged.
							var name = ValleLia.Application.ValueLists[ "ChainedProcessingMethod.Pipe" ].get_NameOfValue( processingMethod );
							if( string.IsNullOrEmpty( name ) )
							{
								if( processingMethod == "切放し" )
									name = "切掉";
								else
									name = processingMethod;
							}
								
							excel.SetValue( jointProcessingMethodPos[jp], tmpY, name );
						}
						if( jointBigNamePos[jp] >= 0 )
						{
							excel.SetValue( jointBigNamePos[jp], tmpY, sys.Pipes[s].Data[jp].JointName );
						}
						if( jointWeightPos[jp] >= 0 )
						{
							excel.SetValue( jointWeightPos[jp], tmpY, sys.Pipes[s].Data[jp].Weight );
						}
						if( fellowJointName_Pos[jp] >= 0 )
						{
							excel.SetValue( fellowJointName_Pos[jp], tmpY,
								sys.Pipes[s].Data[jp].GetFollowJointsNames() );
						}
						if( jointPortPos[jp] >= 0 )
						{
							excel.SetValue( jointPortPos[jp], tmpY, sys.Pipes[s].Data[jp].PortNo );
						}
						if( jointLongNamePos[jp] >= 0 )
						{
							excel.SetValue( jointLongNamePos[jp], tmpY, sys.Pipes[s].Data[jp].LongName );
						}
						if( jointSizePos[jp] >= 0 )
						{
							excel.SetValue( jointSizePos[jp], tmpY, sys.Pipes[s].Data[jp].Size );
						}
						if (jointCodePos [jp] >= 0) {
							excel.SetValue (jointCodePos [jp], tmpY, sys.Pipes [s].Data [jp].Code);
						}
						//板厚
						if (jointThicknessPos[jp] >= 0)
						{
							FabricateJointForSpiralDuct jointSF = sys.Pipes[s].Data[jp] as FabricateJointForSpiralDuct;
							if (jointSF != null)
							{
								double testVal = jointSF.Thickness;
								if (testVal != -1)
								{
									double val = testVal;
									excel.SetValue(jointThicknessPos[jp], tmpY, val);
								}
							}
						}
						// Resets joint, because the mark loop below replaces it with its
						// flange-priority joint.
						joint = sys.Pipes[s].Data[jp];

						int mark = jointMarkPos[jp];
						
						// Pass 0 draws the joint's mark in the mark column. Pass 1 draws the mark
						// of JointPriorFlange in the flange-priority mark column. Each pass draws
						// only if its column exists, the joint has a ShapeType and the side's
						// image list is loaded.
						for( int loop = 0; loop < 2; loop++ )
						{
							if( mark >= 0 && joint.ShapeType != null && shapes[jp] != null )
							{
								string shapeCSharp;
								// The image key depends on PortNo. For T it is "T2" when PortNo is
								// above 2. For RS, YS and CV, the suffix "2" is added only when
								// PortNo equals 2, so an RS joint with PortNo 2 gives "RS2" and
								// one with PortNo 3 gives "RS". Any other ShapeType is used
								// unchanged.
								if( joint.ShapeType == "T" )
								{
									if( joint.PortNo > 2 )
									{
										shapeCSharp = "T2";
									}
									else
									{
										shapeCSharp = "T";
									}
								}
								else if( joint.ShapeType == "RS" )
								{
									if( joint.PortNo == 2 )
									{
										shapeCSharp = "RS2";
									}
									else
									{
										shapeCSharp = "RS";
									}
								}
								else if( joint.ShapeType == "YS" )
								{
									if( joint.PortNo == 2 )
									{
										shapeCSharp = "YS2";
									}
									else
									{
										shapeCSharp = "YS";
									}
								}
								else if( joint.ShapeType == "CV" )
								{
									if( joint.PortNo == 2 )
									{
										shapeCSharp = "CV2";
									}
									else
									{
										shapeCSharp = "CV";
									}
								}
								else
								{
									shapeCSharp = joint.ShapeType;
								}
								// A loaded image is placed in the mark cell, shifted by the pixel
								// offsets the caller passed in.
								if( shapes[jp].Images.ContainsKey( shapeCSharp ) )
								{
									excel.SetImage( mark, tmpY, shapes[jp].Images[shapeCSharp],
										markOffsetX, markOffsetY );
								}
								else
								{
									// When no image file exists for the key, an icon is generated.
									// If that also fails, the key text is written into the cell
									// instead.
									Bitmap bmp = CreateLargeIconBitmap( shapeCSharp );
									if( bmp != null )
									{
										// A bitmap generated on demand is cached in each side
										// list that exists so later rows reuse it.
										if( shapes[0] != null )
											shapes[0].Images.Add( shapeCSharp, bmp );
										if( shapes[1] != null )
											shapes[1].Images.Add( shapeCSharp, bmp );
										excel.SetImage( mark, tmpY, bmp, markOffsetX, markOffsetY );
									}
									else
									{
										excel.SetValue( mark, tmpY, shapeCSharp );
									}
								}
							}
							mark = jointMarkFlangePriorityPos[jp];
							joint = joint.JointPriorFlange;
						}
					}
					// Moves to the next row only after a pipe row has been written; skipped pipes
					// keep the same row.
					tmpY++;
				}
				// Each systematic is followed by one blank separator row, with the same
				// insert-and-copy step when End is near.
				if( tmpY >= goalY - 1 )
				{
					excel.RowInsert( tmpY );
					excel.RowCopy( tmpY + 1, tmpY );
				}
				tmpY++;
			}
			// The returned control holds the filled sheet in memory; this method does not save it.
			return excel;
		}
		#endregion

		#region 施工単管 テンプレート版 CSV出力
		/// <summary>
		/// CSVテンプレートヘッダーの施工単管共通変数項目コンバート関数
		/// </summary>
		/// <param name="header">コンバート対象のCSVテンプレートヘッダー</param>
		/// <param name="systematicName">系統名</param>
		/// <param name="systematicPipe">系統配管</param>
		/// <returns>CSV出力用に施工単管共通変数項目をコンバートした配列</returns>
		public List<string> ExportCSVCommon(List<string> header, string systematicName, SystematicPipe systematicPipe	)
		{
			// Adds fields in header order. A header item that matches no branch adds nothing, so
			// the result holds one entry per recognized item only.
			List<string> lineCSV = new List<string>();
			foreach (string item in header)
			{
				if (item == "系统名")
				{
					lineCSV.Add(systematicName);
				}
				else if (item == "系统编号")
				{
					// The number is a short and is written with its default string form.
					short sNum = systematicPipe.Number;
					lineCSV.Add(sNum.ToString());
				}
				else if (item == "长度(轴间)")
				{
					// Under AcademicOption the same placeholder used in the Excel output replaces
					// every length.
					if (Info.AcademicOption)
						lineCSV.Add("×××");
					else
					{
						double lcl = systematicPipe.Data.Pipe.LengthCenterLines;
						// The double is converted with ToString, so its decimal separator follows
						// the current culture.
						lineCSV.Add(lcl.ToString());
					}
				}
				else if (item == "长度(轴间、法兰优先)")
				{
					if (Info.AcademicOption)
						lineCSV.Add("×××");
					else
					{
						double lcltf = systematicPipe.Data.Pipe.LengthCenterLinesToFlange;
						lineCSV.Add(lcltf.ToString());
					}
				}
				else if (item == "长度(实长)")
				{
					if (Info.AcademicOption)
						lineCSV.Add("×××");
					else
					{
						double lrl = systematicPipe.Data.Pipe.LengthRealLines;
						lineCSV.Add(lrl.ToString());
					}
				}
				else if (item == "个数")
				{
					int count = systematicPipe.Count;
					lineCSV.Add(count.ToString());
				}
				else if (item == "配管重量")
				{
					double kg = systematicPipe.Data.Pipe.WeightKg;
					lineCSV.Add(kg.ToString());
				}
				else if (item == "单位重量")
				{
					double ratio = systematicPipe.Data.Pipe.WeighRatio;
					lineCSV.Add(ratio.ToString());
				}
				else if (item == "管材代号")
				{
					lineCSV.Add(systematicPipe.Data.Pipe.Code);
				}
				else if (item == "管材名称")
				{
					lineCSV.Add(systematicPipe.Data.Pipe.Name);
				}
				else if (item == "口径")
				{
					// Both the large-size item and the size item write the same Size value, as in
					// the Excel path.
					double maxsz = systematicPipe.Data.Pipe.Size;
					lineCSV.Add(maxsz.ToString());
				}
				else if (item == "尺寸")
				{
					double sz = systematicPipe.Data.Pipe.Size;
					lineCSV.Add(sz.ToString());
				}
				else if (item == "备注")
				{
					// Follows the Excel rule: the fixed nipple prefix is used only when the header
					// has no code column, which this scan checks.
					bool chkFlg = false;
					foreach( string dummy in header )
					{
						if( dummy == "管材代号" ) chkFlg = true;
					}
					if (!chkFlg && systematicPipe.IsNipple())
					{
						if (string.IsNullOrEmpty(systematicPipe.Note))
							lineCSV.Add("补心");
						else
							lineCSV.Add("补心" + "," + systematicPipe.Note);
					}
					else
					{
						lineCSV.Add(systematicPipe.Note);
					}
				}
				else if (item == "管材代号T")
				{
					//管材代号T
					if (systematicPipe.Data.Pipe.Code != "NI")
						lineCSV.Add(systematicPipe.Data.Pipe.Code);
					else
						lineCSV.Add("");
				}
				else if (item == "日期")
				{
					// The date uses the same pattern as the Excel output.
					lineCSV.Add(DateTime.Today.ToString("yyyy年M月d日"));
				}
				else if (item == "前管件")
				{
					// Items starting with the forward marker read Data[0], and the backward items
					// below read Data[1].
					lineCSV.Add(systematicPipe.Data[0].Name);
				}
				else if (item == "前管件角度")
				{
					double val = Calc.Round(systematicPipe.Data[0].Angle, 1);
					lineCSV.Add(val.ToString());
				}
				else if(item == "前加工方法")
				{
					string processingMethod;
					// Uses the same rule as the Excel path: the last follow joint's method wins,
					// then the value-list name, then the literal fallback.
					if (systematicPipe.Data[0].FollowJoints != null && systematicPipe.Data[0].FollowJoints.Count > 0)
					{
						processingMethod = systematicPipe.Data[0].FollowJoints[systematicPipe.Data[0].FollowJoints.Count - 1].ProcessingMethod;
					}
					else
					{
						processingMethod = systematicPipe.Data[0].ProcessingMethod;
					}
					var name = ValleLia.Application.ValueLists[ "ChainedProcessingMethod.Pipe" ].get_NameOfValue( processingMethod );
					if( string.IsNullOrEmpty( name ) )
					{
						if( processingMethod == "切放し" )
							name = "切掉";
						else
							name = processingMethod;
					}
					lineCSV.Add( name );
				}
				else if (item == "前管件通称")
				{
					lineCSV.Add(systematicPipe.Data[0].JointName);
				}
				else if (item == "前管件重量")
				{
					double val = systematicPipe.Data[0].Weight;
					lineCSV.Add(val.ToString());
				}
				else if (item == "前媒介管件")
				{
					lineCSV.Add(systematicPipe.Data[0].GetFollowJointsNames());
				}
				else if (item == "前接口编号")
				{
					short val = systematicPipe.Data[0].PortNo;
					lineCSV.Add(val.ToString());
				}
				else if (item == "前管件构件名")
				{
					lineCSV.Add(systematicPipe.Data[0].LongName);
				}
				else if (item == "前管件（法兰优先）")
				{
					// The forward flange-priority item uses JointPriorFlange.Name, matching the
					// Excel output.
					lineCSV.Add(systematicPipe.Data[0].JointPriorFlange.Name);
				}
				else if (item == "前管件尺寸")
				{
					lineCSV.Add(systematicPipe.Data[0].Size);
				}
				else if (item == "前管件代号")
				{
					lineCSV.Add(systematicPipe.Data[0].Code);
				}
				else if (item == "前管件板厚")
				{
					//板厚
					FabricateJointForSpiralDuct jointSF = systematicPipe.Data[0] as FabricateJointForSpiralDuct;
					// A non-spiral-duct joint, or a spiral-duct joint with thickness -1, adds an
					// empty field, so later fields stay under their headers.
					if (jointSF != null)
					{
						// A thickness of -1 means there is no value, and it gives an empty field.
						double testVal = jointSF.Thickness;
						if (testVal != -1)
						{
							double val = testVal;
							lineCSV.Add(val.ToString());
						}
						else
						{
							lineCSV.Add("");
						}
					}
					else
					{
						lineCSV.Add("");
					}
				}
				else if (item == "后管件")
				{
					// The backward-side items mirror the forward items with Data[1].
					lineCSV.Add(systematicPipe.Data[1].Name);
				}
				else if (item == "后管件角度")
				{
					double val = Calc.Round(systematicPipe.Data[1].Angle, 1);
					lineCSV.Add(val.ToString());
				}
				else if (item == "后加工方法")
				{
					string processingMethod;
					if (systematicPipe.Data[1].FollowJoints != null && systematicPipe.Data[1].FollowJoints.Count > 0)
					{
						processingMethod = systematicPipe.Data[1].FollowJoints[systematicPipe.Data[1].FollowJoints.Count - 1].ProcessingMethod;
					}
					else
					{
						processingMethod = systematicPipe.Data[1].ProcessingMethod;
					}
					var name = ValleLia.Application.ValueLists[ "ChainedProcessingMethod.Pipe" ].get_NameOfValue( processingMethod );
					if( string.IsNullOrEmpty( name ) )
					{
						if( processingMethod == "切放し" )
							name = "切掉";
						else
							name = processingMethod;
					}
					lineCSV.Add( name );
				}
				else if (item == "后管件通称")
				{
					lineCSV.Add(systematicPipe.Data[1].JointName);
				}
				else if (item == "后管件重量")
				{
					double val = systematicPipe.Data[1].Weight;
					lineCSV.Add(val.ToString());
				}
				else if (item == "后媒介管件")
				{
					lineCSV.Add(systematicPipe.Data[1].GetFollowJointsNames());
				}
				else if (item == "后接口编号")
				{
					short val = systematicPipe.Data[1].PortNo;
					lineCSV.Add(val.ToString());
				}
				else if (item == "后管件构件名")
				{
					lineCSV.Add(systematicPipe.Data[1].LongName);
				}
				else if (item == "后管件（法兰优先）")
				{
					// The backward side uses JointPriorFlangeWithJointName, as the Excel output
					// does.
					lineCSV.Add(systematicPipe.Data[1].JointPriorFlangeWithJointName);
				}
				else if (item == "后管件尺寸")
				{
					lineCSV.Add(systematicPipe.Data[1].Size);
				}
				else if (item == "后管件代号")
				{
					lineCSV.Add(systematicPipe.Data[1].Code);
				}
				else if(item == "后管件板厚")
				{
					//板厚
					FabricateJointForSpiralDuct jointSF = systematicPipe.Data[1] as FabricateJointForSpiralDuct;
					if (jointSF != null)
					{
						double testVal = jointSF.Thickness;
						if (testVal != -1)
						{
							double val = testVal;
							lineCSV.Add(val.ToString());
						}
						else
						{
							lineCSV.Add("");
						}
					}
					else
					{
						lineCSV.Add("");
					}
				}
				else if (item == "板厚")
				{
					// Pipe thickness exists only for spiral-duct pipes; any other pipe, or a value
					// of -1, gives an empty field.
					FabricatePipeForSpiralDuct fsPipe = systematicPipe.Data.Pipe as FabricatePipeForSpiralDuct;
					if (fsPipe != null)
					{
						double testVal = fsPipe.Thickness;
						if (testVal != -1)
						{
							double val = testVal;
							lineCSV.Add(val.ToString());
						}
						else
						{
							lineCSV.Add("");
						}
					}
					else
					{
						lineCSV.Add("");
					}
				}
			}
			return lineCSV;
		}
		/// <summary>
		/// プロパティ項目をCSVデータに格納するコンバート関数
		/// </summary>
		/// <param name="propertyKeys">プロパティ項目キーリスト</param>
		/// <param name="entityTreeNodes">エンティティツリーに対するプロパティNodeリスト</param>
		/// <param name="fabricatePipe">施工単管配管</param>
		/// <returns>CSV出力用のプロパティ項目をコンバートした配列</returns>
		public List<string> AddPropertyLineCSV(List<string> propertyKeys, EntityTreeNodes entityTreeNodes, FabricatePipe fabricatePipe)
		{
			string tmpString = null;

			// A missing drawing Pipe, or a lookup that finds no values, returns an empty list
			// rather than blanks. The caller's line then gets no property fields for that pipe.
			Pipe pipe = FindEntity(fabricatePipe.ID) as Pipe;
			if (pipe == null)
				return new List<string>();
			Dictionary<string, string> dicProperty = GetPropertyValues(pipe, propertyKeys, entityTreeNodes);
			if (dicProperty.Count == 0)
				return new List<string>();

			List<string> lineCSV = new List<string>();

			// Gives one field per key, in key order, with an empty string when the key has no
			// value. GetPropertyValues stores a numbered key's value under the key without its
			// digits, so the full numbered key is not found here.
			foreach (string propertyKey in propertyKeys)
			{
				tmpString = null;
				if (dicProperty.TryGetValue(propertyKey, out tmpString))
				{
					lineCSV.Add(dicProperty[propertyKey]);
				}
				else
				{
					lineCSV.Add(string.Empty);
				}
			}
			return lineCSV;
		}
		/// <summary>
		/// プロパティ項目ヘッダーをCSVデータに格納するコンバート関数
		/// </summary>
		/// <param name="headerProperty">プロパティ項目ヘッダー</param>
		/// <returns>CSV出力用のプロパティ項目をコンバートした配列</returns>
		public List<string> AddHeaderPropertyLineCSV(List<string> headerProperty)
		{
			string[] getNames = null;
			List<string> lineCSV = new List<string>();
			// Each key is expected to match PropertyKeyPattern, because getNames is indexed
			// without checking the result. The column label is the key's second bracket group, so
			// "**[A][B]" gives "B".
			Regex regex = new Regex(PropertyKeyPattern);
			foreach (string propertyKey in headerProperty)
			{
				getNames = null;
				TryGetPropertyNameFormat(regex, propertyKey, ref getNames);
				lineCSV.Add(getNames[2]);
			}
			return lineCSV;
		}
		/// <summary>
		/// 図面ファイルからRCBELで埋め込んだ施工単管変数文字列を抽出する関数
		/// </summary>
		/// <param name="databaseFile">図面ファイル情報</param>
		/// <param name="prefix">抽出する変数文字列に適用するプレフィックス</param>
		/// <returns>抽出した変数文字列のリスト</returns>
		public List<string> ExtractTemplateTextsAtRebroFile(DatabaseFile databaseFile, string prefix)
		{
			int prefixLength = prefix.Length;
			List<string> texts = new List<string>();
			string text = null;
			// Collects the distinct Text entity strings that start with the prefix, in the order
			// first seen. StartsWith with a string argument uses culture-sensitive comparison.
			foreach (DbEntity entity in databaseFile.Entities)
			{
				Text txt = entity as Text;
				if (txt == null)
					continue;

				text = txt.String;
				if (string.IsNullOrEmpty(text))
					continue;
				if ( !text.StartsWith(prefix) )
					continue;


				if ( !texts.Contains(text) )
				{
					texts.Add(text);
				}
			}
			return texts;
		}
		/// <summary>
		/// 図面ファイルからRCBELで埋め込んだ施工単管変数文字列を抽出する関数
		/// </summary>
		/// <param name="fileName">図面ファイルのファイル名とパス</param>
		/// <param name="prefix">抽出する変数文字列に適用するプレフィックス</param>
		/// <returns>抽出した変数文字列のリスト</returns>
		public List<string> ExtractTemplateTextsAtRebroFile(string fileName, string prefix)
		{
			// Opens the file read-only. The stream is closed once Read returns.
			FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

			DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
			DatabaseFile.ReadResult readResult = databaseFile.Read(fileStream, false, false, null, true, true, false );
			fileStream.Close();
			// A failed read, or a database with no entity collection, gives an empty list.
			if( readResult == DatabaseFile.ReadResult.OK && databaseFile.Entities != null )
				return ExtractTemplateTextsAtRebroFile( databaseFile, prefix );
			return new List<string>();
		}

		/// <summary>
		/// テンプレート用XMLファイルを読み込み、XmlDocumentオブジェクトで返す関数
		/// </summary>
		/// <param name="xmlTempFileName">テンプレートファイル名</param>
		/// <returns>XmlDocumentオブジェクト</returns>
		public XmlDocument LoadXML(string xmlTempFileName)
		{
			XmlDocument doc = null;
			// Returns null when the file is missing or when Xml.OpenXmlDocument gives no document.
			if ( !File.Exists(xmlTempFileName) )
				    return null;

			doc = Xml.OpenXmlDocument(xmlTempFileName);
			if (doc == null)
				return null;
			return doc;
		}
		/// <summary>
		/// RCBE系統名からテンプレートXML用系統名に変換する関数
		/// </summary>
		/// <param name="systematicName">系統名</param>
		/// <returns>変換し系統名</returns>
		public string ToViewportName(string systematicName)
		{
			// Replaces the half-width bar and comma with their full-width forms, so "A|B,C"
			// becomes "A｜B，C".
			return systematicName.Replace("|", "｜").Replace(",", "，");
		}

		#region Private関数

		/// <summary>
		/// Each key that matches the pattern is looked up through the property IDs registered for
		/// its field and owner, tried in order, and the first non-empty value is stored. Keys with
		/// no IDs, or with no non-empty value, are left out of the result.
		/// </summary>
		public Dictionary<string, string> GetPropertyValues( FacilityEntity fEntity, List<string> propertyKeyList, EntityTreeNodes entityTreeNodes )
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();

			string[] getNames = null;
			foreach (string propertyKey in propertyKeyList)
			{
				getNames = null;
				// A new Regex is built for each key from the same pattern, so it passes the
				// pattern check in TryGetPropertyNameFormat.
				if (TryGetPropertyNameFormat(new Regex(PropertyKeyPattern), propertyKey, ref getNames))
				{
					string fieldName = getNames[1];
					string ownerTag = getNames[2];

					string propertyValue = "";
					string appendKey = propertyKey;
					// A numbered key is stored under "**[field][owner]" without its digits. Once
					// that stripped key has a value, later numbered keys with the same field and
					// owner are skipped.
					if (!string.IsNullOrEmpty(getNames[3]))
					{
						appendKey = "**[" + fieldName + "][" + ownerTag + "]";
						if (dic.ContainsKey(appendKey))
						{
							continue;
						}
					}
					// The ID list comes from Application.PropertyInfos for the field and owner
					// pair. An empty list drops the key.
					System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(fieldName, ownerTag);
					if (ids.Count == 0) continue;
					GetPropertyIDsArg propertyIDsArg = new GetPropertyIDsArg();
					// The same argument object is passed to both the document settings and the
					// entity when their ID lists are fetched.
					propertyIDsArg.IgnoreNonAggregate = true;
					DocumentSettings docSettings = FindDocumentSettingsEntity();
					System.Collections.Specialized.StringCollection aggregatePropertyIDs = docSettings.GetPropertyIDs(propertyIDsArg);
					System.Collections.Specialized.StringCollection nonAggregatePropertyIDs = fEntity.GetPropertyIDs(propertyIDsArg);
					foreach (string propertyID in ids)
					{
						// For each ID, the sources are tried in a fixed order: document-settings
						// IDs first, then entity-tree IDs, then zone IDs, then the entity's own
						// IDs.
						if (aggregatePropertyIDs.Contains(propertyID))
						{
							propertyValue = docSettings.GetPropertyTextForCSVExport(propertyID);
						}
						else if (propertyID.StartsWith("EntityTree."))
						{
							string name;
							const string ENTITY_TREE = "EntityTree.EntityTreeProperty_";
							// The node name is the text of the current propertyID after the prefix.
							name = propertyID.Substring(ENTITY_TREE.Length);
							// Only nodes collected by GetPropertyEntityTreeNodes can supply a
							// value here. The first matching leaf found depth-first becomes the
							// value.
							if (entityTreeNodes.ContainsKey(name))
							{
								List<string> list = new List<string>();
								GetEntityTreePropertyValue(list, entityTreeNodes[name], fEntity);
								if (list.Count > 0)
								{
									propertyValue = list[0];
								}
							}
						}
						else if (propertyID.StartsWith("Zone.ZoneProperty_") || propertyID.StartsWith("Zone.DependZoneProperty_"))
						{
							// The zone name is whatever follows whichever of the two prefixes
							// matched. It is resolved against the entity with the outside-zone
							// flag set to true.
							string pre = "";
							if (propertyID.StartsWith("Zone.ZoneProperty_"))
							{
								pre = ("Zone.ZoneProperty_");
							}
							else
							{
								pre = ("Zone.DependZoneProperty_");
							}
							string zoneName = propertyID.Substring(pre.Length);
							string name = fEntity.GetDependOnZoneWithOutsideZone(zoneName, true);
							if (!String.IsNullOrEmpty(name))
							{
								propertyValue = name;
							}
						}
						else if (nonAggregatePropertyIDs.Contains(propertyID))
						{
							propertyValue = fEntity.GetPropertyTextForCSVExport(propertyID);
						}
						
						// An empty result moves on to the next ID, and the first non-empty one
						// ends the search for this key.
						if(!string.IsNullOrEmpty(propertyValue))
						{
							dic[appendKey] = propertyValue;
							break;
						}
					}
				}
			}
			return dic;
		}

		public bool TryGetPropertyNameFormat(Regex regex, string propertyKey, ref string[] getNames )
		{
			if (regex == null)
				return false;
			// A Regex built from any other pattern is rejected, so the group indexes below always
			// mean the same thing.
			if (regex.ToString() != PropertyKeyPattern)
				return false;
			if (string.IsNullOrEmpty(propertyKey))
				return false;

			Match m = regex.Match(propertyKey);
			// On success, getNames holds the whole match followed by the three groups. For
			// example, "**[A][B]2" gives {"**[A][B]2", "A", "B", "2"}. On failure getNames is left
			// unchanged.
			if (m.Success && m.Groups.Count == 4)
			{
				getNames = new string[4];
				getNames[0] = m.Groups[0].Value;
				getNames[1] = m.Groups[1].Value;
				getNames[2] = m.Groups[2].Value;
				getNames[3] = m.Groups[3].Value;
				return true;
			}
			return false;
		}

		public bool IsOncePropertyForTemplate(string text)
		{
			// Keys whose first bracket is one of these two fields are once-properties. They are
			// written to a single marker cell instead of once per row. text must not be null.
			if (!text.StartsWith(string.Concat("**[", "工程信息", "][")) &&
					!text.StartsWith(string.Concat("**[", "图纸信息", "][")))
				return false;
			return true;
		}

		public EntityTreeNodes GetPropertyEntityTreeNodes(List<string> propertyList)
		{
			string[] getNames = null;
			// Collects, once per name, the entity tree node named by each key's second bracket,
			// but only for keys whose first bracket is the fixed management field. Names with no
			// node are skipped.
			if (propertyList.Count == 0)
			{
				return new EntityTreeNodes();
			}
			Regex regex = new Regex(PropertyKeyPattern);
			EntityTreeNodes nodes = new EntityTreeNodes();
			string fieldName = null;
			EntityTreeNode node = null;
			foreach (string propertyKey in propertyList)
			{
				getNames = null;
				if (!TryGetPropertyNameFormat(regex, propertyKey, ref getNames))
					continue;
				if (getNames[1] != "系统管理")
					continue;
				fieldName = getNames[2];
				if (nodes.ContainsKey(fieldName))
					continue;

				node = EntityTreePanel.GetEntityTreeNode(fieldName);
				if (node == null)
					continue;

				nodes.Add(fieldName, node);
			}
			return nodes;
		}

		private void GetEntityTreePropertyValue(List<string> list, EntityTreeNode node, Entity entity)
		{
			// Searches depth-first. A leaf adds its name only when its Ids bucket for the entity's
			// ExternalID contains the entity's ID, with "|" replaced by a backslash. Inner nodes
			// are only descended.
			if (node.Nodes.Count == 0)
			{
				if (node.Ids != null)
				{
					if (!node.Ids.ContainsKey(entity.ExternalID) || !node.Ids[entity.ExternalID].Contains(entity.ID))
						return;

					list.Add(node.Name.Replace("|", "\\"));
				}
			}
			foreach (EntityTreeNode childNode in node.Nodes)
			{
				GetEntityTreePropertyValue(list, childNode, entity);
			}
		}

		private void SetOncePropertyTextForPipe(ExcelReportCtrl excel, Systematics systematics, List<string> propertyList)
		{
			// Walks the pipes of every systematic in order, without checking Output or Number. The
			// first pipe that gives any once-property value fills every once cell it found, and
			// then the method returns.
			string text = null;
			bool found = false;
			foreach (Systematic sys in systematics.SystematicsDic.Values)
			{
				int i = 0;
				// The guard keeps the do-while from indexing an empty pipe list.
				if ( 0 < sys.Pipes.Count)
				{
					do
					{
						Pipe pipe = FindEntity(sys.Pipes[i].Data.Pipe.ID) as Pipe;
						if (pipe != null)
						{
							EntityTreeNodes nodes = new EntityTreeNodes();
							// An empty node set is passed here, so entity-tree property IDs give
							// no value for once-properties.
							Dictionary<string, string> dic = GetPropertyValues(pipe, propertyList, nodes);
							foreach (string propertyKey in propertyList)
							{
								if (!IsOncePropertyForTemplate(propertyKey))
									continue;
								text = null;
								if (dic.TryGetValue(propertyKey, out text))
								{
									System.Drawing.Point cellPos = excel.GetCellPos(propertyKey);
									excel.SetValue(cellPos.X, cellPos.Y, text);
									found = true;
								}
							}
							if (found)
								return;
						}
						i++;
					}
					while (i < sys.Pipes.Count);
				}
			}
		}

		private ImageList CreateImageList(string subFolder)
		{
			try
			{
				// Each .bmp file in the side's folder is keyed by its file name without extension.
				// ImageList scales the images to 32×32. Any exception, such as a missing folder,
				// makes the whole list null.
				ImageList shapes = new ImageList();
				shapes.ImageSize = new System.Drawing.Size(32, 32);
				string[] imageFiles = Directory.GetFiles( Directories.OtherImages + "Fabricate\\" + subFolder, "*.bmp");
				for (int i = 0; i < imageFiles.Length; i++)
				{
					string name = Path.GetFileNameWithoutExtension(imageFiles[i]);
					AddImage( shapes, subFolder, name );
				}
				return shapes;
			}
			catch( Exception )
			{
				return null;
			}
		}

		private void AddImage(ImageList shapes, string subFolder, string name)
		{
			// A file that cannot be loaded makes the Bitmap constructor throw. CreateImageList
			// catches that, and the whole side's list becomes null.
			Bitmap image = new Bitmap(Directories.OtherImages + "Fabricate\\" + subFolder + "\\" + name + ".bmp");
			if (image != null)
				shapes.Images.Add(name, image);
		}
		#endregion
		#endregion
	}
}
