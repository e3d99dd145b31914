/*
 * Builds duct single-part drawings in the open document from the records that ParseXml returns.
 * Records are grouped so that matching ones share output layouts, and each becomes an argument
 * object. Straight ducts, chambers, boxes and connecting ducts are drawn in code; other parts are
 * copied from a named layer of a template database loaded from disk. Each result is placed into a
 * "Template{n}" viewport slot of a copy of the "Template" layout. LoadFile must run first:
 * loadDatabase, fabricateDuctParameters and the layer ID map built from the loaded layers feed
 * every later drawing call. Table texts starting with "**" are filled by ConvertReservedWord,
 * leftovers and empty slots are deleted per layout, a CSV can be written, and the document is
 * saved unless "NoSave" was given.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System.Drawing;
using static ValleLia.Tools.UnitChartParameter;

using Point = ValleLia.Math.Point;
using Line = ValleLia.Entities.General.Line;
using Text = ValleLia.Entities.General.Text;
using Rectangle = ValleLia.Entities.General.Rectangle;
using Circle = ValleLia.Entities.General.Circle;
using Polyline = ValleLia.Entities.General.Polyline;
using Measure = ValleLia.Entities.General.Measure;
using Layout = ValleLia.Entities.Drawing.Layout;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Layer = ValleLia.Entities.Drawing.Layer;
using Group = ValleLia.Entities.Drawing.Group;
using Document = ValleLia.Databases.Document;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 角ダクト加工工作図CSV出力のコマンドクラスです。
	/// 
	/// RectDuctExportValueからダクト単品図を作成する
	/// </summary>
	public class RectDuctChartLoad : RectDuctCommonCommand
	{
		/// <summary>
		/// 角ダクトクラス
		/// </summary>
		public class FabricateDuctCreateEntityArg
		{
			/// <summary>
			/// Source record for this argument; the constructor reads 部材ID and W/H/L from it, and
			/// CreateOpeningIndicator later reads its Openings through this reference.
			/// </summary>
			public RectDuctExportValue ExportValue;
			/// <summary>
			/// ダクトが表示する平面の値
			/// </summary>
			public RectDuctOpeningPlanes Plane;
			/// <summary>
			/// Key of the 部材ID entry, or empty when the entry is missing; every instance Is* check
			/// compares it with a fixed ID, so an empty value makes IsOwnerDrawParts and IsValid
			/// both false.
			/// </summary>
			public string PartsID;
			/// <summary>
			/// 幅W
			/// </summary>
			public double W;
			/// <summary>
			/// 高さH
			/// </summary>
			public double H;

			/// <summary>
			/// 直長L
			/// </summary>
			protected double l;

			/// <summary>
			/// Any missing key leaves its value at 0, which IsValid then rejects. Plane is not set
			/// here and keeps the enum's default value until OnStart assigns it before any drawing
			/// call. Subclass constructors read their extra keys after this one has run.
			/// </summary>
			public FabricateDuctCreateEntityArg(RectDuctExportValue exportValue)
			{
				ExportValue = exportValue;
				PartsID = "";
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var ret = exportValue.PartsInfos["部材ID"];
					PartsID = ret.Key;
				}
				l = 0;
				H = 0;
				W = 0;
				if (exportValue.Parameters.ContainsKey("W"))
				{
					W = StringConvert.ToDouble(exportValue.Parameters["W"]);
				}
				if (exportValue.Parameters.ContainsKey("H"))
				{
					H = StringConvert.ToDouble(exportValue.Parameters["H"]);
				}
				if (exportValue.Parameters.ContainsKey("L"))
				{
					l = StringConvert.ToDouble(exportValue.Parameters["L"]);
				}
			}

			/// <summary>
			/// 作図時の開口側のHの長さ
			/// </summary>
			public virtual double WH
			{
				get
				{
					// Chooses the vertical extent of the drawn face: Top and Bottom show the width
					// W (W=600, H=300 on Top gives 600), and every other face shows H.
					if (Plane.Equals(RectDuctOpeningPlanes.Top) || Plane.Equals(RectDuctOpeningPlanes.Bottom))
					{
						return W;
					}
					else
					{
						return H;
					}
				}
			}

			/// <summary>
			/// 作図時の直長Lの長さ
			/// </summary>
			public virtual double L
			{
				get
				{
					// The straight duct shows the same length on every face; the subclasses
					// override this to swap in W or the connecting duct's end widths.
					return l;
				}
			}

			/// <summary>
			/// パラメータが正しく設定されているかどうか
			/// </summary>
			/// <returns></returns>
			public virtual bool IsValid()
			{
				// Every Create*Entities method calls this first and returns an empty collection
				// when it fails. A record with no 部材ID, or with W, H or L near zero, therefore
				// still takes a viewport slot but gets no figures. Calc.IsNearZero is used, so
				// tiny nonzero values are rejected too.
				if (ExportValue == null)
				{
					return false;
				}
				if (string.IsNullOrEmpty(PartsID))
				{
					return false;
				}
				if (Calc.IsNearZero(W))
				{
					return false;
				}
				if (Calc.IsNearZero(H))
				{
					return false;
				}
				if (Calc.IsNearZero(l))
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// 部材情報が直管であるか
			/// </summary>
			/// <param name="exportValue"></param>
			/// <returns></returns>
			public static bool IsStraightDuct(RectDuctExportValue exportValue)
			{
				// The static form is used before any argument object exists: OnStart calls the
				// static checks to decide which subclass to build. ContainsKey is tested first, so
				// a record without 部材ID simply returns false.
				return (exportValue.PartsInfos.ContainsKey("部材ID") == true) && (exportValue.PartsInfos["部材ID"].Key == "200");
			}

			/// <summary>
			/// 部材情報が直管であるか
			/// </summary>
			/// <returns></returns>
			public bool IsStraightDuct()
			{
				return PartsID == "200";
			}

			/// <summary>
			/// 部材情報がチャンバーであるか
			/// </summary>
			/// <param name="exportValue"></param>
			/// <returns></returns>
			public static bool IsChamber(RectDuctExportValue exportValue)
			{
				// Chamber (204) and box (205) both lead OnStart to
				// FabricateDuctCreateBoxChamberEntityArg, and the two share one drawing path.
				return (exportValue.PartsInfos.ContainsKey("部材ID") == true) && (exportValue.PartsInfos["部材ID"].Key == "204");
			}

			/// <summary>
			/// 部材情報がチャンバーであるか
			/// </summary>
			/// <returns></returns>
			public bool IsChamber()
			{
				return PartsID == "204";
			}

			/// <summary>
			/// 部材情報がBOXであるか
			/// </summary>
			/// <param name="exportValue"></param>
			/// <returns></returns>
			public static bool IsBox(RectDuctExportValue exportValue)
			{
				return (exportValue.PartsInfos.ContainsKey("部材ID") == true) && (exportValue.PartsInfos["部材ID"].Key == "205");
			}

			/// <summary>
			/// 部材情報がBOXであるか
			/// </summary>
			/// <returns></returns>
			public bool IsBox()
			{
				return PartsID == "205";
			}

			/// <summary>
			/// 部材情報が接続ダクトであるか
			/// </summary>
			/// <param name="exportValue"></param>
			/// <returns></returns>
			public static bool IsConnectingDuct(RectDuctExportValue exportValue)
			{
				// ID 206 leads to FabricateDuctCreateConnectingDuctEntityArg, whose WH, L and
				// IsValid differ from the base class.
				return (exportValue.PartsInfos.ContainsKey("部材ID") == true) && (exportValue.PartsInfos["部材ID"].Key == "206");
			}

			/// <summary>
			/// 部材情報が接続ダクトであるか
			/// </summary>
			/// <returns></returns>
			public bool IsConnectingDuct()
			{
				return PartsID == "206";
			}

			/// <summary>
			/// 直接作図する対象の部材情報であるか
			/// </summary>
			/// <returns></returns>
			public bool IsOwnerDrawParts()
			{
				// True only for IDs 200, 204, 205 and 206. Any other part ID falls back in OnStart
				// to copying figures from a template layer instead of building geometry in code.
				return (IsStraightDuct() || IsChamber() || IsBox() || IsConnectingDuct());
			}
		}

		/// <summary>
		/// 角ダクト - 箱クラス
		/// </summary>
		public class FabricateDuctCreateBoxChamberEntityArg : FabricateDuctCreateEntityArg
		{
			/// <summary>
			/// 切り欠き部寸法S1
			/// </summary>
			public double S1;
			/// <summary>
			/// 切り欠き部寸法S2
			/// </summary>
			public double S2;

			/// <summary>
			/// S1 and S2 default to 0; CreateBoxChamberNotchText draws nothing when both are near
			/// zero, so missing keys just hide the notch text.
			/// </summary>
			public FabricateDuctCreateBoxChamberEntityArg(RectDuctExportValue exportValue) : base(exportValue)
			{
				S2 = 0;
				S1 = 0;
				if (exportValue.Parameters.ContainsKey("S1"))
				{
					S1 = StringConvert.ToDouble(exportValue.Parameters["S1"]);
				}
				if (exportValue.Parameters.ContainsKey("S2"))
				{
					S2 = StringConvert.ToDouble(exportValue.Parameters["S2"]);
				}
			}

			/// <summary>
			/// 作図時の直長Lの長さ
			/// </summary>
			public override double L
			{
				get
				{
					// On Left and Right faces the horizontal extent becomes W instead of the
					// straight length. Since WH gives H there, a Left view is W wide and H high.
					if (Plane.Equals(RectDuctOpeningPlanes.Left) || Plane.Equals(RectDuctOpeningPlanes.Right))
					{
						return W;
					}
					else
					{
						return l;
					}
				}
			}
		}

		/// <summary>
		/// 角ダクト - 接続ダクトクラス
		/// </summary>
		public class FabricateDuctCreateConnectingDuctEntityArg : FabricateDuctCreateEntityArg
		{
			/// <summary>
			/// O寸法W1
			/// </summary>
			public double W1;
			/// <summary>
			/// O寸法W2
			/// </summary>
			public double W2;
			/// <summary>
			/// O寸法H1
			/// </summary>
			public double H1;
			/// <summary>
			/// O寸法H2
			/// </summary>
			public double H2;
			/// <summary>
			/// O寸法L2
			/// </summary>
			public double L2;
			/// <summary>
			/// O寸法O1
			/// </summary>
			public double O1;
			/// <summary>
			/// O寸法O2
			/// </summary>
			public double O2;
			/// <summary>
			/// O寸法Z
			/// </summary>
			public double Z;
			/// <summary>
			/// O寸法O1が絶対値を参照する指定となっているかどうか
			/// </summary>
			public bool IsO1Abs;
			/// <summary>
			/// O寸法O2が絶対値を参照する指定となっているかどうか
			/// </summary>
			public bool IsO2Abs;

			/// <summary>
			/// All extra dimensions default to 0. IsValid requires W1, W2, H1, H2 and L2 to be
			/// nonzero, while O1, O2 and Z may stay 0 or be negative. The Abs flags are not set
			/// here; SetAbs must be called with the unit chart parameter before the length
			/// dimensions are built.
			/// </summary>
			public FabricateDuctCreateConnectingDuctEntityArg(RectDuctExportValue exportValue) : base(exportValue)
			{
				Z = 0;
				O2 = 0;
				O1 = 0;
				L2 = 0;
				H2 = 0;
				H1 = 0;
				W2 = 0;
				W1 = 0;
				IsO2Abs = false;
				IsO1Abs = false;
				if (exportValue.Parameters.ContainsKey("W1"))
				{
					W1 = StringConvert.ToDouble(exportValue.Parameters["W1"]);
				}
				if (exportValue.Parameters.ContainsKey("W2"))
				{
					W2 = StringConvert.ToDouble(exportValue.Parameters["W2"]);
				}
				if (exportValue.Parameters.ContainsKey("H1"))
				{
					H1 = StringConvert.ToDouble(exportValue.Parameters["H1"]);
				}
				if (exportValue.Parameters.ContainsKey("H2"))
				{
					H2 = StringConvert.ToDouble(exportValue.Parameters["H2"]);
				}
				if (exportValue.Parameters.ContainsKey("L2"))
				{
					L2 = StringConvert.ToDouble(exportValue.Parameters["L2"]);
				}
				if (exportValue.Parameters.ContainsKey("O1"))
				{
					O1 = StringConvert.ToDouble(exportValue.Parameters["O1"]);
				}
				if (exportValue.Parameters.ContainsKey("O2"))
				{
					O2 = StringConvert.ToDouble(exportValue.Parameters["O2"]);
				}
				if (exportValue.Parameters.ContainsKey("Z"))
				{
					Z = StringConvert.ToDouble(exportValue.Parameters["Z"]);
				}
			}

			/// <summary>
			/// 作図時の開口側のHの長さ
			/// </summary>
			public override double WH
			{
				get
				{
					double result;
					// Top and Bottom faces run the duct's length l up the sheet. Side faces use
					// the taller end: H1=300 and H2=450 give 450.
					if (Plane.Equals(RectDuctOpeningPlanes.Top) || Plane.Equals(RectDuctOpeningPlanes.Bottom))
					{
						result = l;
					}
					else
					{
						result = System.Math.Max(H1, H2);
					}
					return result;
				}
			}

			/// <summary>
			/// 作図時の直長Lの長さ
			/// </summary>
			public override double L
			{
				get
				{
					double result;
					// Side faces run the length l horizontally. Top, Bottom, Front and Back use
					// the wider end: W1=400 and W2=600 give 600. CreateConnectingDuct relies on
					// this swap when it derives offsetL.
					if (Plane.Equals(RectDuctOpeningPlanes.Left) || Plane.Equals(RectDuctOpeningPlanes.Right))
					{
						result = l;
					}
					else
					{
						result = System.Math.Max(W1, W2);
					}
					return result;
				}
			}

			/// <summary>
			/// パラメータが正しく設定されているかどうか
			/// </summary>
			/// <returns></returns>
			public override bool IsValid()
			{
				// Unlike the base class, W and H are not checked here: both end sizes, the
				// straight part L2 and the overall length must be nonzero.
				if (ExportValue == null)
				{
					return false;
				}
				if (string.IsNullOrEmpty(PartsID))
				{
					return false;
				}
				if (Calc.IsNearZero(W1))
				{
					return false;
				}
				if (Calc.IsNearZero(W2))
				{
					return false;
				}
				if (Calc.IsNearZero(H1))
				{
					return false;
				}
				if (Calc.IsNearZero(H2))
				{
					return false;
				}
				if (Calc.IsNearZero(L2))
				{
					return false;
				}
				if (Calc.IsNearZero(l))
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// O寸法O1、O2が絶対値を参照するか
			/// </summary>
			/// <param name="unitChartParameter"></param>
			public void SetAbs(UnitChartParameter unitChartParameter)
			{
				// The flags decide whether CreateMeasureConnectingDuctL prints O1 and O2 as
				// absolute values; for example, O1=-50 with its flag set is printed as 50.
				IsO1Abs = unitChartParameter.IsAbsParameter("O1");
				IsO2Abs = unitChartParameter.IsAbsParameter("O2");
			}
		}

		/// <summary>
		/// CSVのキーワードを並び替える
		/// </summary>
		public class FabricateDuctCsvComparer : IComparer<string>
		{
			/// <summary>
			/// 指定したオブジェクトの大小を比較し、相対的な値を返します。
			/// </summary>
			/// <param name="l"></param>
			/// <param name="r"></param>
			/// <returns>
			/// lがrより小さい時、負の整数
			/// lがrと等しい時、0
			/// lがrより大きい時、正の整数
			/// </returns>
			public int Compare(string l, string r)
			{
				// Orders CSV keywords for CreateCSV in this sequence: empty strings, keywords
				// starting with "***", keywords not ending in "1", then keywords ending in "1".
				// Entries in the same tier compare equal. For example, "***A" sorts before "**B",
				// and "**材料" sorts before "**材料1".
				if (string.IsNullOrEmpty(l) && string.IsNullOrEmpty(r))
				{
					return 0;
				}

				if (string.IsNullOrEmpty(l))
				{
					return -1;
				}
				if (string.IsNullOrEmpty(r))
				{
					return 1;
				}
				if (l.StartsWith("***"))
				{
					int ret = 0;
					if (r.StartsWith("***") == false)
					{
						// ~0 is -1, so a "***" keyword sorts before any keyword without that
						// prefix and ties with another "***" keyword.
						ret = ~ret;
					}
					return ret;
				}
				if (r.StartsWith("***"))
				{
					return 1;
				}
				if (l.EndsWith("1") == false)
				{
					int ret = -1;
					if (r.EndsWith("1") == false)
					{
						// ~(-1) is 0, so two keywords that both lack a trailing "1" compare equal;
						// otherwise l sorts first with -1.
						ret = ~ret;
					}
					return ret;
				}
				else
				{
					// When l ends in "1" it sorts after a keyword without the trailing "1" and
					// ties with another keyword ending in "1".
					return (r.EndsWith("1") == false) ? 1 : 0;
				}
			}
		}

		/// <summary>
		/// 保存データ(CSV出力のない保存をするかどうか)
		/// </summary>
		private bool noSave;
		/// <summary>
		/// CSV出力フラグ
		/// </summary>
		private bool outputCSV;
		/// <summary>
		/// CSV保存ファイル名
		/// </summary>
		private string saveCsvFileName;
		/// <summary>
		/// CSV文字コードフラグ
		/// </summary>
		private bool isShiftJIS;
		/// <summary>
		/// ロード図面のレイアウトID
		/// </summary>
		private uint layoutID;
		/// <summary>
		/// ロード図面図形のレイヤID
		/// </summary>
		private uint layerID;
		/// <summary>
		/// テンプレート図面の表示枠の個数
		/// </summary>
		private int viewportsInTemplateCount;
		/// <summary>
		/// 使用済みの表示枠名の一覧
		/// </summary>
		private List<string> usedViewportNameList;
		/// <summary>
		/// ロードしたデータベース
		/// </summary>
		private Database loadDatabase;

		/// <summary>
		/// 系統ごとに作成・保存されたファイルに記載されているパラメータ一覧
		/// </summary>
		private FabricateDuctParameters fabricateDuctParameters;


		////////////////////////////////////////////////////////////////////////////////
		// 作図時の固定値

		/// <summary>
		/// ダクトのフランジのオフセット値
		/// </summary>
		private const double DuctFlangeOffset = 25;

		/// <summary>
		/// L測定部のY座標のオフセット値
		/// </summary>
		private const double MeasureLOffsetY = 250;
		/// <summary>
		/// HW測定部のX座標のオフセット値
		/// </summary>
		private const double MeasureHWOffsetX = 250;

		/// <summary>
		/// 寸法線と設計図寸法の間隔の値  
		/// </summary>
		private const double MeasureEntityGapValue = 40.0;
		/// <summary>
		/// 寸法線の始点位置オフセットの値
		/// </summary>
		private const double MeasureEntityOffsetValue = 40.0;

		/// <summary>
		/// 指定無し印で作る線の長さ
		/// </summary>
		private const double BottomEndMarkLineLength = 80;
		/// <summary>
		/// 指定無し印で作る三角形の位置（右側線）から
		/// </summary>
		private const double BottomEndMarkTrianglePosFromLineRightPos = 40;

		/// <summary>
		/// 開口表示のテキストの寸法線からのオフセット値
		/// </summary>
		private const double OpeningIndicatorTextOffsetFromMeasure = 40;
		/// <summary>
		/// 開口表示の矢印から文字までの位置
		/// </summary>
		private const double OpeningIndicatorTextPosFromArrow = 70;

		/// <summary>
		/// ダクト外周の線幅
		/// </summary>
		private const short PenWidthDuct = 13;
		/// <summary>
		/// ダクト外周のフランジ幅
		/// </summary>
		private const short PenWidthDuctFlange = 5;
		/// <summary>
		/// ダクト開口部の線幅
		/// </summary>
		private const short PenWidthDuctOpening = 13;
		/// <summary>
		/// 箱チャンバーの線幅
		/// </summary>
		private const short PenWidthBoxChamber = 13;
		/// <summary>
		/// 接続ダクトの線幅
		/// </summary>
		private const short PenWidthConnectingDuct = 13;
		/// <summary>
		/// 接続ダクトのフランジ幅
		/// </summary>
		private const short PenWidthConnectingDuctFlange = 1;

		/// <summary>
		/// 浸透方式を表現するパターンコード
		/// </summary>
		private const short PenPatternPermeationMethod = 21;
		/// <summary>
		/// 接続ダクトの稜線の線パターン
		/// </summary>
		private const short PenPatternConnectingDuctRidgeLine = 24;

		/// <summary>
		/// Ｌ、Ｗの値、各Ｚの値の文字の大きさ
		/// </summary>
		private const double MeasureValueFontSize = 150;
		/// <summary>
		/// 開口面の角にある[所属]のテキストの文字の大きさ
		/// </summary>
		private const double OpeningIndicatorFontSize = 100;
		/// <summary>
		/// 端部にある部材番号を記載した①②の文字の大きさ
		/// </summary>
		private const double PortNumberFontSize = 150;
		/// <summary>
		/// 接続ダクトの位置指定したい面を引き出して指定するテキストの大きさ
		/// </summary>
		private const double ConnectingDuctAlignFontSize = 100;
		/// <summary>
		/// 箱チャンバーの切り欠き部のテキストの文字の大きさ
		/// </summary>
		private const double BoxChamberNotchTextFontSize = 150;

		/// <summary>
		/// ダクトの線の色
		/// </summary>
		private const short PenColorDuct = 0;
		/// <summary>
		/// 箱チャンバーの線の色
		/// </summary>
		private const short PenColorBoxChamber = 0;
		/// <summary>
		/// 接続ダクトの線の色
		/// </summary>
		private const short PenColorConnectingDuct = 0;
		/// <summary>
		/// 開口部の線の色
		/// </summary>
		private const short PenColorOpening = 1;

		public RectDuctChartLoad()
		{
			// Names collected in this list persist for the whole command, so GetUniqueViewportName
			// keeps viewport names unique across every layout created in this run, not just within
			// one layout.
			usedViewportNameList = new List<string>();
		}

		#region オーバーライド

		/// <summary>
		/// コマンドの初期化を行います。
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			// args[0] is not read. With more than one argument, at least four are required (CSV
			// flag, file name, Shift_JIS flag), otherwise initialization fails. With one argument
			// or none, outputCSV and isShiftJIS keep their default false, so OnStart writes no
			// CSV.
			int index = args.Length;
			if (index > 1)
			{
				if (index < 4)
				{
					return false;
				}
				// コマンドライン引数で初期化
				this.outputCSV = StringConvert.ToBoolean(args[1]);
				this.saveCsvFileName = args[2];
				this.isShiftJIS = StringConvert.ToBoolean(args[3]);
			}
			if (args.Length > 4)
			{
				// A fifth argument equal to "NoSave" stops OnStart from saving and purging the
				// document at the end; any other value leaves noSave false.
				noSave = (args[4] == "NoSave");
			}
			return true;
		}

		/// <summary>
		/// コマンドを開始します。
		/// </summary>
		public override void OnStart()
		{
			// 作図の元となるデータ
			List<RectDuctExportValue> fabricateDuctExportValueList = ParseXml();

			// テンプレート図面を読み込む
			if (!LoadFile())
			{
				// LoadFile fills fabricateDuctParameters and loadDatabase, and everything that
				// follows needs both. If either fails, the command ends here before touching the
				// document.
				Application.Message.Error("保存したダクト単品図の図面を開くことができませんでした。");
				this.CommandEnd();
				return;
			}

			// This is checked after loading, so when both problems apply the load failure is the
			// one reported.
			if (fabricateDuctExportValueList.Count == 0)
			{
				Application.Message.Error("ダクト単品図を作成する系統がありません。");
				this.CommandEnd();
				return;
			}

			// The template is the layout named exactly "Template"; its "Template{n}" viewports
			// decide how many records fit on one output layout.
			Layout templateLayout = this.GetTemplateLayout();

			if (templateLayout == null)
			{
				Application.Message.Error("テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。");
				this.CommandEnd();
				return;
			}
			else
			{
				// テンプレートのレイアウト上にある合成図面の表示枠の個数
				viewportsInTemplateCount = GetTemplateViewportCount(templateLayout.ID);
			}

			// 合成図面の図形作図時のレイヤ置き換え情報を生成する
			ReplacedInformation layerReplacedInfo = new ReplacedInformation();

			// 合成図面のレイヤを探す
			DbEntities layerReplacedInfoEntities = loadDatabase.FindEntities(typeof(Layer));
			// 合成図面のレイヤ置き換え情報を作る
			this.CreateEntities(layerReplacedInfoEntities, layerReplacedInfo);

			// 角ダクト情報を同じレイアウトに出力するものごとに整理する
			List<List<RectDuctExportValue>> exportValuesBySameLayout = SortEntitiesBySameLayout(fabricateDuctExportValueList);
			// 同じ内容の角ダクトを一つにまとめて数量を設定する
			exportValuesBySameLayout = UnionSameViewportTableText(exportValuesBySameLayout);

			// 表に記述したレイアウトのID
			uint setTableTextLayoutID = 0;
			// 最後に選択するレイアウトのID
			uint selectLayoutID = 0;

			// 系統のリストをFabricateDuctCreateEntityArgに変換して作図
			foreach (List<RectDuctExportValue> exportValueSameLayout in exportValuesBySameLayout)
			{
				// 表示枠の番号
				int templateNo = 1;
				// Each inner list fills its own run of output layouts. templateNo restarts at 1
				// for each group, so every group begins with a fresh layout copy. The
				// layerReplacedInfo map, built above by copying the loaded database's layers,
				// translates template layer IDs into this document's IDs for every drawing call
				// below.
				foreach (var fabricateDuctExportValue in exportValueSameLayout)
				{
					// 部材情報とパラメータから作図に使う単品図のパラメータを取得する
					var unitChartParameter = fabricateDuctParameters.GetUnitChartParameter(fabricateDuctExportValue.PartsInfos, fabricateDuctExportValue.Parameters);
					// A record with no matching unit chart parameter row is skipped and uses no
					// viewport slot.
					if (unitChartParameter == null)
					{
						continue;
					}

					// In debug mode, lists the parameters the chart names but this record lacks.
					if (Application.get_Debug("角ダクト加工"))
					{
						DispMessage_NonExistentParameters(fabricateDuctExportValue, unitChartParameter.NonExistentParameters);
					}

					FabricateDuctCreateEntityArg argBase;
					// The static checks choose the argument subclass. Anything that is not a
					// chamber, box or connecting duct gets the base class, including part IDs that
					// are not drawn in code at all.
					if (FabricateDuctCreateEntityArg.IsChamber(fabricateDuctExportValue) || FabricateDuctCreateEntityArg.IsBox(fabricateDuctExportValue))
					{
						argBase = new FabricateDuctCreateBoxChamberEntityArg(fabricateDuctExportValue);
					}
					else if (FabricateDuctCreateEntityArg.IsConnectingDuct(fabricateDuctExportValue))
					{
						argBase = new FabricateDuctCreateConnectingDuctEntityArg(fabricateDuctExportValue);
					}
					else
					{
						argBase = new FabricateDuctCreateEntityArg(fabricateDuctExportValue);
					}

					// Owner-drawn parts get geometry built here; all other parts go to the else
					// branch, which copies template figures.
					if (argBase.IsOwnerDrawParts() == true)
					{
						if (fabricateDuctExportValue.Openings.Count > 0)
						{
							// 各面の表示枠の縮尺は最小のものにそろえる
							var viewports = new List<Viewport>();
							// Enum.GetValues returns the enum's values sorted by underlying value,
							// so the viewports, and the template slots they take, follow that
							// order; None is skipped.
							var planes = Enum.GetValues(typeof(RectDuctOpeningPlanes));
							foreach (RectDuctOpeningPlanes plane in planes)
							{
								if (plane == RectDuctOpeningPlanes.None)
								{
									continue;
								}
								// この面にある開口を集める
								var openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
								foreach (var opening in fabricateDuctExportValue.Openings)
								{
									if (!opening.ContainsKey("開口面"))
									{
										continue;
									}
									// The opening's face is stored by display name in Value. The
									// value list FabricateDuctOutputOpeningFaces maps that name to
									// the enum member name so it can be compared with
									// plane.ToString().
									var openingPlane = opening["開口面"];
									string str = "FabricateDuctOutputOpeningFaces";
									if (Application.ValueLists[str].get_ValueOfName(openingPlane.Value) == plane.ToString())
									{
										openingsOnPlane.Add(opening);
									}
								}

								// Top is always drawn, so the part gets a main view even when
								// every opening lies on another face; other faces appear only when
								// they carry openings.
								if ((plane != RectDuctOpeningPlanes.Top) && (openingsOnPlane.Count == 0))
								{
									// 上面以外は開口がある面だけ作図する
									continue;
								}

								// Plane must be set before the create call because WH and L on the
								// argument read it.
								argBase.Plane = plane;

								DbEntities entities = null;
								if (argBase.IsStraightDuct() == true)
								{
									entities = this.CreateStraightDuctWithOpeningEntities(argBase, unitChartParameter, layerReplacedInfo, openingsOnPlane);
								}
								else if (argBase.IsChamber() == true || argBase.IsBox() == true)
								{
									entities = this.CreateBoxChamberWithOpeningEntities(argBase, unitChartParameter, layerReplacedInfo, openingsOnPlane);
								}
								else
								{
									entities = this.CreateConnectingDuctWithOpeningEntities(argBase, unitChartParameter, layerReplacedInfo, openingsOnPlane);
								}

								// Each drawn face uses one template viewport slot and advances
								// templateNo through the ref parameter.
								var viewport = this.SetEntitiesToViewport(entities, fabricateDuctExportValue, ref templateNo, templateLayout, ref setTableTextLayoutID, ref selectLayoutID, plane);
								if (viewport != null)
								{
									viewports.Add(viewport);
								}
							}
							// Starting from 1.0 caps the shared scale at 1. Scales 0.02 and 0.05
							// both become 0.02, while faces that all fit at 2.0 and 3.0 are both
							// set to 1.0. Only the faces of this one record are aligned.
							var minScale = 1.0;
							foreach (var viewport in viewports)
							{
								if (viewport.Scale < minScale)
								{
									minScale = viewport.Scale;
								}
							}
							foreach (var viewport in viewports)
							{
								viewport.Scale = minScale;
							}
						}
						else
						{
							// 開口がない場合は上面のみ作図する
							argBase.Plane = RectDuctOpeningPlanes.Top;

							// Without openings, a single viewport is used, named without a plane
							// suffix (None), and the scale chosen by its Fit is kept.
							DbEntities entities = null;
							if (argBase.IsStraightDuct() == true)
							{
								entities = this.CreateStraightDuctEntities(argBase, unitChartParameter, layerReplacedInfo);
							}
							else if (argBase.IsChamber() == true || argBase.IsBox() == true)
							{
								entities = this.CreateBoxChamberEntities(argBase, unitChartParameter, layerReplacedInfo);
							}
							else
							{
								entities = this.CreateConnectingDuctEntities(argBase, unitChartParameter, layerReplacedInfo);
							}

							this.SetEntitiesToViewport(entities, fabricateDuctExportValue, ref templateNo, templateLayout, ref setTableTextLayoutID, ref selectLayoutID, RectDuctOpeningPlanes.None);
						}
					}
					else
					{
						// 作図の元になるレイヤに書かれている図を合成図面からコピーする

						// 向きによって変わるレイヤ名の部分
						var topOrSide = "";
						// The 向き key selects the layer variant; the value "0" or a missing entry
						// leaves the placeholder empty.
						if (fabricateDuctExportValue.PartsInfos.ContainsKey("向き"))
						{
							var orientation = fabricateDuctExportValue.PartsInfos["向き"];
							string str = "0";
							if (orientation.Key != str)
							{
								KeyValuePair<string, string> keyValuePair = fabricateDuctExportValue.PartsInfos["向き"];
								topOrSide = keyValuePair.Key;
							}
						}
						// 作図の元となるレイヤ名
						string str0 = "○";
						// Every "○" in the chart's layer name is replaced. For example, "A○B" with
						// 向き key "2" gives "A2B", and with "0" gives "AB".
						string fabricateDuctLayerName = unitChartParameter.UnitChartLayerName.Replace(str0, topOrSide);

						// 合成図面から単品図で出力するレイヤに作図してある図形をコピーする
						var newEntities = this.CopyEntities(fabricateDuctLayerName, layerReplacedInfo);

						// パラメータの実寸を寸法部分に記述する
						this.SetMeasureValue(newEntities, fabricateDuctExportValue, unitChartParameter);

						// ビューポートへの配置と、名前の設定
						var viewport = this.SetEntitiesToViewport(newEntities, fabricateDuctExportValue, ref templateNo, templateLayout, ref setTableTextLayoutID, ref selectLayoutID, RectDuctOpeningPlanes.None);
						// ビューポートへ配置した後に、ダミーの点図形を削除する
						this.DeleteDummyPointEntity(newEntities);

						// In debug mode, writes the source layer name into the viewport's
						// lower-left corner.
						if (Application.get_Debug("角ダクト加工"))
						{
							DispMessage_LayerNameOfDuctFigures(viewport, fabricateDuctLayerName, layerReplacedInfo);
						}
					}
				}
				// 残った書式テキストを削除する
				this.DeleteFormatText(setTableTextLayoutID);

				// 使われていない表示枠を削除する
				this.DeleteUnusedViewport(setTableTextLayoutID);
			}

			// CSVを出力する場合
			if (outputCSV)
			{
				// CSV keywords come from the template layout's texts, which still hold their "**"
				// reserved words because only the copies were filled in.
				string csvPath = saveCsvFileName; // csv保存先
				// 登録が必要なキーワード
				List<string> keywordList = CreateCsvKeywordList(templateLayout.ID);
				// CSVファイルを作成する
				if (!CreateCSV(csvPath, exportValuesBySameLayout, keywordList))
				{
					// A failed write only reports an error; the drawings created above are kept.
					Application.Message.Error("CSVファイルを出力できませんでした。");
				}
			}

			// selectLayoutID stays 0 when no record reached SetEntitiesToViewport, for example
			// when no record had a unit chart parameter.
			if (selectLayoutID == 0)
			{
				Application.Message.Error("ダクト単品図を作成する系統がありません。");
			}

			// ロードした図面を解放する
			loadDatabase.Close();

			// テンプレートのレイアウトを非表示にする
			templateLayout.TabHide = true;

			// Runs after the loaded database has been closed (its last use was in the drawing
			// loop) and the template tab has been hidden. Moving the Template group to the end
			// keeps the new layouts ahead of it in the tab order.
			MoveTemplateLayoutGroupBack();

			// ビューポートで使っていない図形を削除する
			DeleteUnusedEntitiesInPrivateViewport();

			// 作成図形の情報を更新する
			this.FlushUpdateEntities();

			// 最初に作成したレイアウトを開く
			this.SelectLayout(selectLayoutID);

			// 角ダクト図面を作成したことがわかるように合成図面のバージョンを設定する
			this.Settings.set_String("Application.Version", Application.Info.VersionText);

			// CommandEnd is called before the save and purge commands are sent to the main form.
			this.CommandEnd();

			// Unless "NoSave" was given, the document is saved over itself and then purged.
			if(noSave == false)
			{
				// 角ダクト図面を作成したらファイルを上書き保存する
				Application.MainForm.OnCommand("Doc.SaveDocument");
				Application.MainForm.OnCommand("Doc.Purge");
			}
		}

		#endregion オーバーライド

		#region ビューポートと単品図出力枠に関わる関数

		/// <summary>
		/// entitiesを指定した引数を元に単品図が作図する枠にセットする
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="fabricateDuctExportValue"></param>
		/// <param name="templateNo"></param>
		/// <param name="templateLayout"></param>
		/// <param name="newLayoutID"></param>
		/// <param name="selectLayoutID"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		private Viewport SetEntitiesToViewport(DbEntities entities, RectDuctExportValue fabricateDuctExportValue, ref int templateNo, Layout templateLayout, ref uint newLayoutID, ref uint selectLayoutID, RectDuctOpeningPlanes plane)
		{
			// 単品図の表に入力する情報
			var systematicName = fabricateDuctExportValue.Systematics["系統名"];
			// Both system keys are read unconditionally, so every record passed here must carry
			// 系統名 and 番号.
			var systematicNo = fabricateDuctExportValue.Systematics["番号"];

			// 新しいレイアウト名
			if (templateNo == 1)
			{
				// A new layout starts at slot 1. Its name, "系統名-番号", is made unique by
				// StringConvert.GetUniqueName among the layouts whose tab group is the system
				// name.
				var copiedLayoutName = GetUniqueLayoutName(systematicName, systematicName + "-" + systematicNo);
				// 新しく出力用のレイアウトを複写する
				var copiedLayoutID = this.CopyLayout(templateLayout, systematicName, copiedLayoutName);
				// newLayoutID is a ref parameter, which OnStart holds as setTableTextLayoutID.
				// Later slots of the same layout and the per-group cleanup therefore target this
				// layout.
				newLayoutID = copiedLayoutID;

				// レイアウトがコピーされたのでテンプレート上の表記をこのレイアウトに記載する
				this.SetTextToTable(copiedLayoutID, fabricateDuctExportValue, "", RectDuctOpeningPlanes.None);

				// The SetTextToTable call with an empty slot number fills the unnumbered,
				// layout-wide reserved words such as "**系統"; numbered ones are filled when their
				// slot is used. Only the first layout created in the run is remembered for the
				// final selection.
				if (selectLayoutID == 0)
				{
					selectLayoutID = newLayoutID;
				}
			}
			else
			{
				var buildLayout = this.FindEntity(newLayoutID) as Layout;
				if (buildLayout != null)
				{
					// レイアウト名は後ろの番号をカンマ・「～」の区切りで変更する
					// 連番の場合は「～」で繋げ、それ以外はカンマで区切る
					var regexKanma = new Regex("^(" + Regex.Escape(systematicName) + "-" + "[^-]*?)([,～]{0,1})([0-9]+)$").Match(buildLayout.Name);
					if (regexKanma.Success && regexKanma.Groups.Count == 4)
					{
						int lastateStr = StringConvert.ToInt32(regexKanma.Groups[3].Value);
						int currentStr = StringConvert.ToInt32(systematicNo);
						if (lastateStr != currentStr)
						{
							if (lastateStr + 1 == currentStr)
							{
								if (regexKanma.Groups[2].Value == "～")
								{
									buildLayout.Name = regexKanma.Groups[1].Value + regexKanma.Groups[2].Value + systematicNo;
								}
								else
								{
									buildLayout.Name = buildLayout.Name + "～" + systematicNo;
								}
							}
							else
							{
								buildLayout.Name = buildLayout.Name + "," + systematicNo;
							}
						}
					}
				}
			}

			// 表示枠に名前を設定して図形に合わせる
			var newViewport = SetViewportNameAndFit(entities, newLayoutID, templateNo, systematicName, systematicNo, plane);

			// テンプレートなどコピーで配置したものにテキストをセットする
			this.SetTextToTable(newLayoutID, fabricateDuctExportValue, templateNo.ToString(), plane);

			// 出力中のレイアウトの次に出力する表示枠番号
			templateNo++;

			// テンプレートの表示枠を使い終わったら次のレイアウト用のカウントへ
			if (templateNo == viewportsInTemplateCount + 1)
			{
				// 表の表記が残って重ならないように削除しておく
				DeleteFormatText(newLayoutID);
				// With four Template viewports, for example, the slot after the fourth wraps to 1
				// and the next record creates a new layout. The preceding DeleteFormatText clears
				// the full layout's unfilled cells first.
				templateNo = 1;
			}

			// Null when the layout has no "Template{n}" viewport for this slot; OnStart then
			// leaves it out of the scale alignment.
			return newViewport;
		}

		#endregion ビューポートと単品図出力枠に関わる関数

		#region コールバック

		/// <summary>
		/// 指定したレイアウト内のエンティティ検索する際に使用します
		/// </summary>
		/// <param name="entity">検索条件</param>
		/// <returns>個別に検索に加えるエンティティかどうか</returns>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			// Filters by the layoutID field, which CopyLayout sets just before calling
			// FindEntities; a callback has no other way to receive the target layout.
			var commonEntity = entity as CommonEntity;
			if (commonEntity != null)
			{
				if (commonEntity.LayoutID == this.layoutID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 指定したレイヤ内のエンティティ検索する際に使用します
		/// </summary>
		/// <param name="entity">検索条件</param>
		/// <returns>個別に検索に加えるエンティティかどうか</returns>
		private bool FindEntitiesCallbackUnitChartLayer(DbEntity entity)
		{
			// Compares with the layerID field, which CopyEntities sets for each template layer
			// before searching the loaded database.
			return (entity.LayerID == this.layerID);
		}

		#endregion コールバック

		#region 図面管理

		/// <summary>
		/// Every returned name is added to usedViewportNameList, so two records with the same
		/// system name, number and face still get distinct viewport names.
		/// </summary>
		private string GetUniqueViewportName(string viewportName)
		{
			string uniqueName = StringConvert.GetUniqueName(viewportName, this.usedViewportNameList);
			this.usedViewportNameList.Add(uniqueName);
			return uniqueName;
		}

		/// <summary>
		/// Only layouts in the same tab group are considered, so the same name may exist in another
		/// group.
		/// </summary>
		private string GetUniqueLayoutName(string groupName, string layoutName)
		{
			// 同じグループ内のレイアウト名と重複しない名前にする
			var usableLayoutNames = new List<string>();
			foreach (var modelOrLayout in base.Layouts.Values)
			{
				var layout = modelOrLayout as ValleLia.Drawing.Layout;
				if(layout.TabGroupText == groupName)
				{
					usableLayoutNames.Add(layout.Name);
				}
			}
			var uniqueName = StringConvert.GetUniqueName(layoutName, usableLayoutNames);
			return uniqueName;
		}

		/// <summary>
		/// レイアウトを複写する
		/// </summary>
		/// <param name="templateLayout"></param>
		/// <param name="groupName"></param>
		/// <param name="newLayoutName"></param>
		private uint CopyLayout(Layout templateLayout, string groupName, string newLayoutName)
		{
			// Returns 0 for a missing template; OnStart rejects that case before any copy is made.
			if (templateLayout == null)
			{
				return 0;
			}

			// コピー先レイアウトを作成する
			var paperSize = new SizeF(templateLayout.PaperWidth, templateLayout.PaperHeight);
			// The new layout is created from the template entity, then renamed, given the
			// template's paper size and made visible in the system's tab group. The template
			// itself is hidden at the end of OnStart.
			var newLayout = (Layout)this.CreateEntity(templateLayout);
			newLayout.Name = newLayoutName;
			newLayout.PaperSize = paperSize;
			newLayout.TabHide = false;
			newLayout.TabGroup = groupName;

			// The template layout's viewport list drives the copy. Each viewport is recreated
			// property by property and linked to the new layout, keeping its "Template{n}" name so
			// GetViewport can find the slot later.
			var layoutFromVP = base.Layouts[templateLayout.ID];

			// テンプレートのレイアウトの表示枠から、新しいレイアウトの表示枠を作る
			foreach (var viewportFromVP in layoutFromVP.ViewportList.List)
			{
				// 作成元となるテンプレート表示枠
				var viewportFrom = this.FindEntity(viewportFromVP.ID) as Viewport;
				if (viewportFrom != null)
				{
					// 作成する表示枠
					var viewport = (Viewport)this.CreateEntity(typeof(Viewport));
					// 作成するレイアウトに紐づける
					viewport.LayoutID = newLayout.ID;

					viewport.Name = viewportFrom.Name;
					viewport.Scale = viewportFrom.Scale;
					viewport.View = viewportFrom.View;
					viewport.Range = viewportFrom.Range;
					viewport.MarginLeft = viewportFrom.MarginLeft;
					viewport.MarginTop = viewportFrom.MarginTop;
					viewport.MarginRight = viewportFrom.MarginRight;
					viewport.MarginBottom = viewportFrom.MarginBottom;
					viewport.Offset = viewportFrom.Offset;
					// Each copied viewport's sort number is one past the current maximum of the
					// template layout's list.
					viewport.SortNo = layoutFromVP.ViewportList.GetMaximumSortNo() + 1;
					viewport.EnabledGrid = viewportFrom.EnabledGrid;
					viewport.GridPitchPaperMode = viewportFrom.GridPitchPaperMode;
					viewport.GridPitch = viewportFrom.GridPitch;
					viewport.GridOrigin = viewportFrom.GridOrigin;
					viewport.EnabledPlanBasePoint = viewportFrom.EnabledPlanBasePoint;
					viewport.EnabledFloorHeightLine = viewportFrom.EnabledFloorHeightLine;
					viewport.ReferenceViewportNames = viewportFrom.ReferenceViewportNames;
					viewport.LayerMask = viewportFrom.LayerMask;
					viewport.ExternalLayerMask = viewportFrom.ExternalLayerMask;
					viewport.Clip = viewportFrom.Clip;
					viewport.HideEntityIDs = viewportFrom.HideEntityIDs;
					viewport.ShowEntityIDs = viewportFrom.ShowEntityIDs;
					viewport.Lock = viewportFrom.Lock;
					viewport.FloorMask = viewportFrom.FloorMask;
					viewport.ExternalFloorMask = viewportFrom.ExternalFloorMask;
					viewport.EnablePrint = viewportFrom.EnablePrint;
					viewport.FramePenColor = viewportFrom.FramePenColor;
					viewport.FramePenWidth = viewportFrom.FramePenWidth;
					viewport.FramePenPattern = viewportFrom.FramePenPattern;
					viewport.EnableViewportNamePrint = viewportFrom.EnableViewportNamePrint;
					viewport.ViewportNamePrint = viewportFrom.ViewportNamePrint;
					viewport.ViewportNamePosition = viewportFrom.ViewportNamePosition;
					viewport.ViewportNameColor = viewportFrom.ViewportNameColor;
					viewport.ViewportNameFontName = viewportFrom.ViewportNameFontName;
					viewport.ViewportNameSize = viewportFrom.ViewportNameSize;
					viewport.ViewportNameFontRatio = viewportFrom.ViewportNameFontRatio;
					viewport.ViewportNameBold = viewportFrom.ViewportNameBold;
					viewport.ViewportNameItalic = viewportFrom.ViewportNameItalic;
					viewport.ViewportNameDecoration = viewportFrom.ViewportNameDecoration;
					viewport.ViewportNameMargin = viewportFrom.ViewportNameMargin;
					viewport.SetAutoHiddenLineFromSettings();

				}
			}

			// テンプレートのレイアウトに紐づいた図形を探す
			this.layoutID = templateLayout.ID;
			// layoutID is set on the line above because FindEntitiesCallback reads it. This
			// collects every common entity placed on the template layout, such as the table texts.
			var entities = this.FindEntities(this.FindEntitiesCallback);

			// 図形が属するグループの一覧
			var groupIDs = new UInt32Collection();
			// The groups of the found entities are added to the copy set so the copies keep their
			// grouping; ReplaceGroup below gives the copied groups new IDs instead of sharing the
			// template's.
			foreach (var entity in entities.Values)
			{
				var item = entity as Entity;
				if (item != null)
				{
					if (item.GroupID != 0)
					{
						if (groupIDs.Contains(item.GroupID) == false)
						{
							groupIDs.Add(item.GroupID);
						}
					}
				}
			}
			// グループIDからグループを追加する
			foreach (var groupID in groupIDs)
			{
				var group = this.FindEntity(groupID) as Group;
				if (group != null)
				{
					entities.Add(group);
				}
			}

			// Layer IDs are kept because the entities already live in this document; only the
			// layout link is redirected, with DefaultLayout pointing at the new layout.
			var replaceInfo = new ReplacedInformation();
			// レイヤは置き換えない
			replaceInfo.ReplaceLayer = false;
			// グループは新規で配置する
			replaceInfo.ReplaceGroup = true;
			// 取って来たレイアウト番号を新しいレイアウトに置き換える
			replaceInfo.ReplaceLayout = true;
			// 表示枠名は置き換えない
			replaceInfo.ReplacePrivateViewport = false;
			// デフォルトのレイアウト番号を作成したレイアウト番号にする
			replaceInfo.DefaultLayout = newLayout.ID;

			this.CreateEntities(entities, replaceInfo);

			// 作成したレイアウトを表示順に入れておく
			InsertLayoutOrder(0, newLayout.ID);

			// The new layout has just been inserted into the layout order with index 0, and its ID
			// is returned.
			return newLayout.ID;
		}

		/// <summary>
		/// 角ダクト単品図の上下端部をZ寸法の値で書き換える
		/// </summary>
		/// <param name="h1"></param>
		/// <param name="hN"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		private string ReplaceZValueRectDuct(double h1, double hN, double z)
		{
			// Chooses the vertical alignment label from the first end height h1, the other end
			// height hN and the offset z. With z near zero, differing heights give "地平" and equal
			// heights give null; SetMeasureValue treats null as no label and deletes that
			// dimension's group.
			if (Calc.IsNearZero(z))
			{
				if(Calc.IsNearValue(h1, hN) == false)
				{
					return "地平";
				}
				else
				{
					return null;
				}
			}
			// h1 - z = hN gives "天平", for example h1=500, hN=400, z=100. h1 - 2z = hN gives "芯平",
			// for example h1=500, hN=300, z=100.
			if (Calc.IsNearValue(h1 - z, hN) == true)
			{
				return "天平";
			}
			if (Calc.IsNearValue(h1 - (z * 2), hN) == true)
			{
				return "芯平";
			}
			// Otherwise the label is "下端", a line break, then |z| followed by UP for positive z or
			// DN for negative z; z=-50 gives "下端\n50DN".
			string currentHight1 = (z > 0) ? "UP" : "DN";
			double dZ = System.Math.Abs(z);
			return "下端" + "\n" + dZ.ToString() + currentHight1;
		}

		/// <summary>
		/// 角ダクト単品図の上下端部をZ寸法の値で書き換える
		/// </summary>
		/// <param name="fabricateDuctExportValue"></param>
		/// <param name="parameterName"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		private string ReplaceZValue(RectDuctExportValue fabricateDuctExportValue, string parameterName, double z)
		{
			// H1 and the related height are read unconditionally; SetMeasureValue calls this only
			// after confirming both keys exist.
			var h1 = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H1"]);
			var hN = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[parameterName]);
			var zReplaceValue = "";

			// 一部の部材は下端表記ではなく中心表記にする
			var partsInfo = fabricateDuctExportValue.PartsInfos["部材ID"];
			// Part IDs 106, 110 and 203 are labelled from the center. A zero offset with differing
			// heights gives "芯平", equal heights give null, and any other z gives "中心", a line
			// break, then |z| with UP or DN. All other parts use ReplaceZValueRectDuct.
			switch (partsInfo.Key)
			{
				case "106":
				case "110":
				case "203":
					if (Calc.IsNearZero(z))
					{
						if (Calc.IsNearValue(h1, hN) == false)
						{
							return "芯平";
						}
						else
						{
							return null;
						}
					}
					if (z > 0)
					{
						zReplaceValue = "UP";
					}
					else
					{
						zReplaceValue = "DN";
					}
					var dZ = System.Math.Abs(z);
					return "中心" + "\n" + dZ.ToString() + zReplaceValue;
			}

			zReplaceValue = ReplaceZValueRectDuct(h1, hN, z);
			return zReplaceValue;
		}

		/// <summary>
		/// コピーした図面の寸法・テキストにパラメータの値を記述する
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="fabricateDuctExportValue"></param>
		/// <param name="unitChartParameter"></param>
		private void SetMeasureValue(DbEntities entities, RectDuctExportValue fabricateDuctExportValue, UnitChartParameter unitChartParameter)
		{
			// Works on figures just copied from a template layer. In each text, linear dimension
			// or angular dimension whose label names a parameter of the record, that name is
			// replaced by the record's value.
			if (entities != null)
			{
				// 値を表記しない寸法線のグループ
				List<uint> removeMeasureGroupIDs = new List<uint>();
				foreach (DbEntity oldEntity in entities)
				{
					string changeLabel;
					Text textEntity = oldEntity as Text;
					Measure measure = oldEntity as Measure;
					AngleMeasure angleMeasure = oldEntity as AngleMeasure;
					if (textEntity != null)
					{
						changeLabel = textEntity.StringFormat;
					}
					else if (measure != null)
					{
						changeLabel = measure.Value;
					}
					else if (angleMeasure != null)
					{
						changeLabel = angleMeasure.Value;
					}
					else
					{
						continue;
					}

					// 先頭に「×」が入っている可能性があるためにその部分は外してパラメータ名を得る
					var parameterName = changeLabel.Replace("×", "").Trim();

					// パラメータとして認識できなかったら次へ
					if (fabricateDuctExportValue.Parameters.ContainsKey(parameterName) == false)
					{
						// A label like "×H2" becomes the parameter name "H2". Labels that are not
						// a parameter of the record are left as drawn.
						continue;
					}

					double value = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[parameterName]);
					// A parameter marked as minus is negated first, then an abs parameter drops
					// the sign, so a parameter marked both always ends up non-negative.
					if (unitChartParameter.IsMinusParameter(parameterName) == true)
					{
						value = -value;
					}
					if (unitChartParameter.IsAbsParameter(parameterName) == true)
					{
						value = System.Math.Abs(value);
					}
					var valueStr = value.ToString();

					// Names starting with "A" are angles and get the degree mark appended. Names
					// starting with "Z" become alignment labels instead of numbers.
					if (parameterName.StartsWith("A"))
					{
						// 角度だったら右肩に°をつける
						valueStr = valueStr + "ﾟ";
					}
					else if (parameterName.StartsWith("Z"))
					{
						// 上下位置指定は対応するH（またはD）との関係で表記を決める
						var currentNoStr = "";

						// Plain "Z" pairs with H2, and "Z3" pairs with H3, falling back to D3 when
						// H3 is absent. If H1 or both partners are missing, the label is left
						// untouched.
						if (parameterName == "Z")
						{
							currentNoStr = "2";
						}
						else
						{
							currentNoStr = parameterName.Substring(1);
						}
						var relatedHParameter = "H" + currentNoStr;

						if (fabricateDuctExportValue.Parameters.ContainsKey("H1") == false)
						{
							continue;
						}
						if (fabricateDuctExportValue.Parameters.ContainsKey(relatedHParameter) == false)
						{
							var relatedDParameter = "D" + currentNoStr;
							if (fabricateDuctExportValue.Parameters.ContainsKey(relatedDParameter) == false)
							{
								continue;
							}
							relatedHParameter = relatedDParameter;
						}
						valueStr = ReplaceZValue(fabricateDuctExportValue, relatedHParameter, value);
					}
					// Only the parameter name inside the label is replaced, so prefixes such as
					// "×" stay: "×H2" with H2=400 becomes "×400".
					if (valueStr != null)
					{
						// 図面に記述されているキーワードをパラメータの値に置き換える
						var replacedStr = changeLabel.Replace(parameterName, valueStr);
						if (textEntity != null)
						{
							textEntity.StringFormat = replacedStr;
						}
						else if (measure != null)
						{
							measure.Value = replacedStr;
						}
						else
						{
							angleMeasure.Value = replacedStr;
						}
					}
					else
					{
						// 表記しない寸法線のグループを削除対象にする
						var groupID = oldEntity.GetGroupID();
						// A null value means this dimension is not shown; its whole group is
						// deleted after the loop, while an ungrouped entity is left in place.
						if (groupID != 0)
						{
							removeMeasureGroupIDs.Add(groupID);
						}
					}
				}
				// Deletion waits until the loop ends so the collection being enumerated is not
				// modified. The removed entities are also taken out of entities, so the caller no
				// longer places or fits them.
				if(removeMeasureGroupIDs.Count > 0)
				{
					var removeEntities = new DbEntities();
					foreach(var removeMeasureGroupID in removeMeasureGroupIDs)
					{
						removeEntities.Add(entities.GetEntitiesInGroup(removeMeasureGroupID));
					}
					entities.Remove(removeEntities);
					foreach(DbEntity entity in removeEntities)
					{
						entity.Delete();
					}
				}
			}
		}

		/// <summary>
		/// 表示枠に名前を設定して図形に合わせる
		/// </summary>
		/// <param name="newEntities"></param>
		/// <param name="newLayoutID"></param>
		/// <param name="templateNo"></param>
		/// <param name="systematicName"></param>
		/// <param name="systematicNo"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		private Viewport SetViewportNameAndFit(DbEntities newEntities, uint newLayoutID, int templateNo, string systematicName, string systematicNo, RectDuctOpeningPlanes plane)
		{
			// Finds the slot viewport still named "Template{n}" on the new layout. After the
			// rename below it no longer matches, which is how DeleteUnusedViewport later tells
			// used slots from empty ones.
			var viewport = this.GetViewport(newLayoutID, templateNo);
			if (viewport == null)
			{
				return null;
			}

			// Face views get a suffix such as " Top", so one record's faces end up with names
			// ending in "-3 Top", "-3 Front" and so on.
			string planeName = "";
			if (plane != RectDuctOpeningPlanes.None)
			{
				planeName = " " + plane.ToString();
			}

			viewport.Name = this.GetUniqueViewportName(ChartCreateUtility.ToViewportName(systematicName) + "-" + systematicNo + planeName);
			foreach (var item in newEntities)
			{
				var entity = item as CommonEntity;
				if (entity != null)
				{
					// Setting each figure's viewport name ties it to this viewport;
					// DeleteUnusedEntitiesInPrivateViewport later works from these names.
					entity.ViewportName = viewport.Name;
				}
			}
			var vp = this.Viewports[viewport.ID];
			RectangleF range = new RectangleF();
			// When GetFitRange returns false, the viewport keeps the view and scale copied from
			// the template.
			if (this.GetFitRange(newEntities, vp, ref range) == true)
			{
				viewport.Fit(range, true);
			}
			return viewport;
		}

		/// <summary>
		/// 作図が終わったらダミーの点図形を削除する
		/// </summary>
		/// <param name="newEntities"></param>
		private void DeleteDummyPointEntity(DbEntities newEntities)
		{
			// Point figures copied from the template stay in newEntities until after
			// SetEntitiesToViewport, so they still count in the fit range. Deleting them
			// afterwards keeps the framing they produced but removes them from the drawing.
			var pointStyleEntities = new DbEntities();
			// 消去するデータを先に探しだす
			foreach (DbEntity entity in newEntities)
			{
				if (entity is ValleLia.Entities.General.Point)
				{
					pointStyleEntities.Add(entity);
				}
			}
			// 図形リストから削除対象を外して削除する
			if (pointStyleEntities.Count > 0)
			{
				newEntities.Remove(pointStyleEntities);
				foreach (DbEntity entity in pointStyleEntities)
				{
					entity.Delete();
				}
			}
		}

		/// <summary>
		/// 予約語を日本語の項目名に変換する
		/// </summary>
		/// <param name="org"></param>
		/// <returns></returns>
		private string ConvertKeyToJP(string org)
		{
			// Adds a "**" prefix unless the key already starts with "**[", then maps nine fixed
			// names to their plain form. "材料" and "**材料" both give "材料"; any other key is returned
			// unchanged.
			string str;
			if (org.StartsWith("**["))
			{
				str = org;
			}
			else
			{
				str = "**" + org;
			}
			var convertedWord = org;
			if (str == "**材料")
			{
				convertedWord = "材料";
			}
			else if (str == "**仕様")
			{
				convertedWord = "仕様";
			}
			else if (str == "**保温")
			{
				convertedWord = "保温";
			}
			else if (str == "**板厚")
			{
				convertedWord = "板厚";
			}
			else if (str == "**はぜ")
			{
				convertedWord = "はぜ";
			}
			else if (str == "**シール")
			{
				convertedWord = "シール";
			}
			else if (str == "**数量")
			{
				convertedWord = "数量";
			}
			else if (str == "**工法")
			{
				convertedWord = "工法";
			}
			else if (str == "**補強リブ")
			{
				convertedWord = "補強リブ";
			}
			return convertedWord;
		}

		/// <summary>
		/// 角ダクトのテキスト予約語で記述するテキストを作って返す
		/// </summary>
		/// <param name="fabricateDuctExportValue"></param>
		/// <param name="reservedWord"></param>
		/// <param name="templateNo"></param>
		/// <param name="plane"></param>
		/// <returns></returns>
		private string ConvertReservedWord(RectDuctExportValue fabricateDuctExportValue, string reservedWord, string templateNo, RectDuctOpeningPlanes plane)
		{
			// str holds the three-star prefix whose length decides the temporary-parameter lookup
			// at the end.
			string str = "***";

			// Each branch matches "**name" plus the slot number, so with templateNo "2" only
			// "**材料2" is replaced, and with "" only "**材料". A branch that finds no data leaves
			// convertedWord equal to reservedWord; DeleteFormatText later removes such texts, and
			// CreateCSV writes them as empty cells.
			var convertedWord = reservedWord;

			// 図面作成日
			if (reservedWord == "**日付" + templateNo)
			{
				DateTime today = DateTime.Today;
				convertedWord = today.ToString("yyyy年M月d日");
			}
			// 材料
			else if (reservedWord == "**材料" + templateNo)
			{
				if (fabricateDuctExportValue.Methods.ContainsKey("材料"))
				{
					var method = fabricateDuctExportValue.Methods["材料"];
					convertedWord = method.Value;
				}
			}
			// 仕様
			else if (reservedWord == "**仕様" + templateNo)
			{
				if (fabricateDuctExportValue.Methods.ContainsKey("仕様"))
				{
					var method = fabricateDuctExportValue.Methods["仕様"];
					convertedWord = method.Value;
				}
			}
			// 保温
			else if (reservedWord == "**保温" + templateNo)
			{
				if (fabricateDuctExportValue.Methods.ContainsKey("保温"))
				{
					var method = fabricateDuctExportValue.Methods["保温"];
					convertedWord = method.Value;
				}
			}
			// 板厚
			else if (reservedWord == "**板厚" + templateNo)
			{
				// Methods must contain 板厚 here because it is read directly. Its Key is parsed as a
				// number: zero keeps the reserved word, and otherwise 1.2, for example, becomes
				// "1.2mm".
				var method = fabricateDuctExportValue.Methods["板厚"];
				var value = StringConvert.ToDouble(method.Key);
				if (Calc.IsNearZero(value) == false)
				{
					convertedWord = $"{value}mm";
				}
			}
			// はぜ・フランジ
			else if (reservedWord == "**はぜ" + templateNo)
			{
				if (fabricateDuctExportValue.Methods.ContainsKey("はぜ"))
				{
					var method = fabricateDuctExportValue.Methods["はぜ"];
					convertedWord = method.Value;
				}
			}
			// シール
			else if (reservedWord == "**シール" + templateNo)
			{
				if (fabricateDuctExportValue.Methods.ContainsKey("シール"))
				{
					var method = fabricateDuctExportValue.Methods["シール"];
					convertedWord = method.Value;
				}
			}
			// 系統
			else if (reservedWord == "**系統" + templateNo)
			{
				// The system cell is written as "name-number", the same pattern used for layout
				// names.
				convertedWord = string.Format("{0}-{1}", fabricateDuctExportValue.Systematics["系統名"], fabricateDuctExportValue.Systematics["番号"]);
			}
			// 数量
			else if (reservedWord == "**数量" + templateNo)
			{
				if (fabricateDuctExportValue.Properties.ContainsKey("**数量"))
				{
					// The count set by UnionSameViewportTableText is prefixed with "×"; CreateCSV
					// strips that character again.
					convertedWord = "×" + fabricateDuctExportValue.Properties["**数量"];
				}
			}
			// 工法
			else if (reservedWord == "**工法" + templateNo)
			{
				// Reads up to four method slots, 工法1 to 工法4; missing slots stay null.
				var methodNames = new string[4];
				for (int i = 0; i < methodNames.Length; i++)
				{
					var methodName = "工法" + (i + 1).ToString();
					if (fabricateDuctExportValue.Methods.ContainsKey(methodName))
					{
						var method = fabricateDuctExportValue.Methods[methodName];
						methodNames[i] = method.Value;
					}
				}

				// Keeps only distinct names, ignoring empty values and "なし". When none remain, the
				// reserved word is kept.
				var methodNamesHS = new HashSet<string>();
				for (int i = 0; i < methodNames.Length; i++)
				{
					// 空と「なし」は加えない
					if (string.IsNullOrEmpty(methodNames[i]) == false && methodNames[i] != "なし")
					{
						methodNamesHS.Add(methodNames[i]);
					}
				}
				if (methodNamesHS.Count > 0)
				{
					convertedWord = "";
					var methodCircledNanbers = new string[4] { "①", "②", "③", "④" };

					// For each distinct name, the circled numbers of every slot holding it come
					// first, then the name with "工法" replaced by a space. Slots 1 and 3 set to
					// "X工法" and slot 2 set to "なし" give "①③X ".
					foreach (var methodName in methodNamesHS)
					{
						for (int i = 0; i < methodNames.Length; i++)
						{
							if (methodNames[i] == methodName)
							{
								convertedWord += methodCircledNanbers[i];
							}
						}
						convertedWord += methodName.Replace("工法", " ");
					}
				}
			}
			// 補強リブ
			else if (reservedWord == "**補強リブ" + templateNo)
			{
				// Methods must contain 補強リブ because it is read directly.
				var method = fabricateDuctExportValue.Methods["補強リブ"];
				convertedWord = method.Value;
			}
			// 補強フランジ
			else if (reservedWord == "**補強フランジ" + templateNo)
			{
				// 縦補強、横補強の有無を「横」「縦」で記載する
				if (fabricateDuctExportValue.Methods.ContainsKey("横補強") && fabricateDuctExportValue.Methods.ContainsKey("縦補強"))
				{
					var methodYoko = fabricateDuctExportValue.Methods["横補強"];
					var isYoko = methodYoko.Value;
					var methodTate = fabricateDuctExportValue.Methods["縦補強"];
					var isTate = methodTate.Value;
					// Index 0 of the BooleanFewOrNo2 list is the reference name. If both
					// directions equal it, that name is printed as is; otherwise the text lists
					// "横", "縦" or "横・縦" for the directions that differ from it.
					var booleanList = Application.ValueLists["BooleanFewOrNo2"];
					if ((isYoko == booleanList.get_NameOfIndex(0)) && (isTate == booleanList.get_NameOfIndex(0)))
					{
						convertedWord = isYoko;
					}
					else
					{
						convertedWord = "";
						if (isYoko != booleanList.get_NameOfIndex(0))
						{
							convertedWord = convertedWord + "横";
						}
						if (isTate != booleanList.get_NameOfIndex(0))
						{
							var colon = ((convertedWord.Length > 0) ? "・" : "");
							convertedWord = convertedWord + colon + "縦";
						}
					}
				}
			}
			// 部材情報
			else if (reservedWord == "**部材情報" + templateNo)
			{
				// The part name comes from the 部材ID entry's Value. A nonzero GV adds " 羽根{GV}枚",
				// and a face view adds the face's display name looked up in the
				// FabricateDuctOutputOpeningFaces list.
				var partsInfo = fabricateDuctExportValue.PartsInfos["部材ID"];
				convertedWord = partsInfo.Value;

				if (fabricateDuctExportValue.Parameters.ContainsKey("GV"))
				{
					var gv = fabricateDuctExportValue.Parameters["GV"];
					if (Calc.IsNearZero(StringConvert.ToDouble(gv)) == false)
					{
						convertedWord += " " + $"羽根{gv}枚";
					}
				}

				if (plane != RectDuctOpeningPlanes.None)
				{
					var str1 = "FabricateDuctOutputOpeningFaces";
					var planeNameOfValue = Application.ValueLists[str1].get_NameOfValue(plane.ToString());
					var planeKeyName = " " + planeNameOfValue;
					convertedWord += planeKeyName;
				}
			}
			else
			{
				// Any other word longer than "***" is looked up as a temporary parameter named
				// "FabricateDuctChart." followed by everything after the word's first three
				// characters. For example, "***Foo" reads "FabricateDuctChart.Foo", with two
				// full-width spaces as the default.
				if (reservedWord.Length > str.Length && Application.TemporaryParameters.ContainsKey("FabricateDuctChart." + reservedWord.Substring(str.Length)))
				{
					var defaultDefault = "　　";
					convertedWord = Application.TemporaryParameters.GetString("FabricateDuctChart." + reservedWord.Substring(str.Length), defaultDefault);
				}
				else
				{
					// **[項目][項目]番号 の形式の予約語
					var regex = new Regex(@"^\*\*\[(.+)\]\[(.+)\]([0-9]*)$");
					// Words of the form "**[a][b]n" are looked up in Properties. When n equals the
					// slot number it is removed first, so "**[X][Y]2" with templateNo "2" looks up
					// "**[X][Y]". Words with no matching property keep their text.
					var match = regex.Match(reservedWord);
					if (match.Success && match.Groups.Count == 4)
					{
						var searchKeyToValueDataBaseKey = reservedWord;
						// 表示枠番号を外したキーで探す
						if (string.IsNullOrEmpty(templateNo) == false && templateNo == match.Groups[3].Value)
						{
							searchKeyToValueDataBaseKey = reservedWord.Replace(templateNo, "");
						}

						if (fabricateDuctExportValue.Properties.ContainsKey(searchKeyToValueDataBaseKey))
						{
							convertedWord = fabricateDuctExportValue.Properties[searchKeyToValueDataBaseKey];
						}
					}
				}
			}

			// An empty result becomes two full-width spaces so the cell is not left as an empty
			// text, which DeleteFormatText would otherwise remove.
			if (string.IsNullOrEmpty(convertedWord))
			{
				convertedWord = "　　"; // 値が空白ならば「全角スペース２つ」
			}
			return convertedWord;
		}

		/// <summary>
		/// 指定したレイアウトのテキスト図形にテキストを記述する
		/// </summary>
		/// <param name="layoutID"></param>
		/// <param name="fabricateDuctExportValue"></param>
		/// <param name="templateNo"></param>
		/// <param name="plane"></param>
		private void SetTextToTable(uint layoutID, RectDuctExportValue fabricateDuctExportValue, string templateNo, RectDuctOpeningPlanes plane)
		{
			// Scans every text in the document but edits only those on the given layout whose
			// format starts with "**".
			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				if (text.LayoutID != layoutID)
				{
					continue;
				}
				if (text.StringFormat.StartsWith("**") == false && text.StringFormat.StartsWith("***") == false)
				{
					continue;
				}
				// Face views other than Top fill only their slot's "**部材情報n". The slot's other
				// numbered cells stay as reserved words and are removed later by DeleteFormatText.
				if (plane != RectDuctOpeningPlanes.None && plane != RectDuctOpeningPlanes.Top)
				{
					if(text.StringFormat != "**部材情報" + templateNo)
					{
						continue;
					}
				}
				// The text is overwritten in place, so a filled cell no longer starts with "**"
				// and survives the later cleanup.
				text.StringFormat = ConvertReservedWord(fabricateDuctExportValue, text.StringFormat, templateNo, plane);
			}
		}

		/// <summary>
		/// 指定したレイアウトのテキスト情報を消去する
		/// </summary>
		/// <param name="layoutID"></param>
		private void DeleteFormatText(uint layoutID)
		{
			// Collects texts on the layout that are empty or still start with "**", and deletes
			// them after the scan so deletion does not disturb the enumeration. It runs when a
			// layout's slots are used up and again after each layout group in OnStart, clearing
			// the cells no record filled.
			var removeEntities = new List<Entity>();
			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				if (text.LayoutID != layoutID)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(text.StringFormat))
				{
					if (text.StringFormat.StartsWith("**") == false && text.StringFormat.StartsWith("***") == false)
					{
						continue;
					}
				}
				removeEntities.Add(text);
			}
			foreach (var removeEntity in removeEntities)
			{
				removeEntity.Delete();
			}
		}

		/// <summary>
		/// 使われていない作図用の表示枠をレイアウトから削除する
		/// </summary>
		/// <param name="layoutID"></param>
		private void DeleteUnusedViewport(uint layoutID)
		{
			// Slots that received a record were renamed by SetViewportNameAndFit, so any viewport
			// on this layout still named "Template…" is an empty slot and is deleted.
			List<DbEntity> deleteEntities = new List<DbEntity>();
			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				if (viewport.LayoutID == layoutID && viewport.Name.StartsWith("Template"))
				{
					deleteEntities.Add(viewport);
				}
			}
			foreach (var entity in deleteEntities)
			{
				entity.Delete();
			}
		}

		#endregion 図面管理

		#region 印刷表図作成
		////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// 開口の位置を逆側から見た座標に変換する
		/// </summary>
		/// <param name="wh"></param>
		/// <param name="l"></param>
		/// <param name="plane"></param>
		/// <param name="openingsOnPlane"></param>
		private void ExchangeTrigonometryToPermeationMethod(double wh, double l, RectDuctOpeningPlanes plane, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Mirrors opening positions for faces viewed from the opposite side. Bottom and Back
			// flip Y to wh - Y (wh=500, Y=120 gives 380); Left flips X to l - X. The dictionaries
			// are changed in place, and they are the same objects held in the record's Openings,
			// so later readers of that record see the mirrored values. The display part of each
			// pair, its Value, is kept.
			foreach (var opening in openingsOnPlane)
			{
				// 計算位置を変更
				switch (plane)
				{
					case RectDuctOpeningPlanes.Bottom:
					case RectDuctOpeningPlanes.Back:
						var yVal = opening["Y"];
						var newYVal = wh - StringConvert.ToDouble(yVal.Key);
						KeyValuePair<string, string> keyValueY = new KeyValuePair<string, string>(newYVal.ToString(), yVal.Value);
						opening["Y"] = keyValueY;
						break;
					case RectDuctOpeningPlanes.Left:
						var xVal = opening["X"];
						var newXVal = l - StringConvert.ToDouble(xVal.Key);
						KeyValuePair<string, string> keyValueX = new KeyValuePair<string, string>(newXVal.ToString(), xVal.Value);
						opening["X"] = keyValueX;
						break;
				}
			}
		}

		/// <summary>
		/// 線図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="penColor"></param>
		/// <param name="penWidth"></param>
		/// <param name="penPattern"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		private Line CreateLineEntity(uint layerID, short penColor, short penWidth, short penPattern, Point startPoint, Point endPoint)
		{
			// This is the base overload; the shorter overloads fill in pattern 0, then width 1,
			// then color 250.
			var editFormat = (Line)this.CreateEntity(typeof(Line));
			editFormat.LayerID = layerID;
			editFormat.PenColor = penColor;
			editFormat.PenWidth = penWidth;
			editFormat.PenPattern = penPattern;
			editFormat.StartPoint = startPoint;
			editFormat.EndPoint = endPoint;
			return editFormat;
		}

		/// <summary>
		/// 線図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="penColor"></param>
		/// <param name="penWidth"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		private Line CreateLineEntity(uint layerID, short penColor, short penWidth, Point startPoint, Point endPoint)
		{
			return CreateLineEntity(layerID, penColor, penWidth, 0, startPoint, endPoint);
		}

		/// <summary>
		/// 線図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="penColor"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		private Line CreateLineEntity(uint layerID, short penColor, Point startPoint, Point endPoint)
		{
			return CreateLineEntity(layerID, penColor, 1, startPoint, endPoint);
		}

		/// <summary>
		/// 線図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		private Line CreateLineEntity(uint layerID, Point startPoint, Point endPoint)
		{
			return CreateLineEntity(layerID, 250, startPoint, endPoint);
		}

		/// <summary>
		/// ポリライン図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="penColor"></param>
		/// <param name="penWidth"></param>
		/// <param name="points"></param>
		/// <param name="paint"></param>
		/// <returns></returns>
		private Polyline CreatePolylineEntity(uint layerID, short penColor, short penWidth, PointArray points, PaintFlags paint)
		{
			// The polyline is always closed, so four corner points give a rectangle outline.
			var editFormat = (Polyline)this.CreateEntity(typeof(Polyline));
			editFormat.LayerID = layerID;
			editFormat.PenColor = penColor;
			editFormat.PenWidth = penWidth;
			editFormat.Paint = paint;
			editFormat.Closed = true;
			editFormat.Add(points);
			return editFormat;
		}

		/// <summary>
		/// 文字図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="size"></param>
		/// <param name="angle"></param>
		/// <param name="alignment"></param>
		/// <param name="stringFormat"></param>
		/// <param name="basePoint"></param>
		/// <returns></returns>
		private Text CreateTextEntity(uint layerID, double size, double angle, ValleLia.Drawing.Text.Alignment alignment, string stringFormat, Point basePoint)
		{
			// All texts share a fixed font, a 0.8 width ratio, color 7 and the outlined drawing
			// type; only size, angle, base alignment, string and position vary. Placement is
			// always Left, while BaseAlignment takes the caller's alignment.
			var editFormat = (Text)this.CreateEntity(typeof(Text));

			editFormat.LayerID = layerID;
			editFormat.PenColor = 7;
			editFormat.Vector = Point.XVector;
			editFormat.Normal = Point.ZVector;
			editFormat.FontName = "HGPｺﾞｼｯｸM";
			editFormat.StandardScale = 1;
			editFormat.ScaleModePaper = false;
			editFormat.Size = size;
			editFormat.Angle = angle;
			editFormat.Placement = ValleLia.Drawing.Text.Alignment.Left;
			editFormat.BaseAlignment = alignment;
			editFormat.FontRatio = 0.8;
			editFormat.TextType = ValleLia.Primitives.Text.DrawingType.SimpleOuterLine;
			editFormat.StringFormat = stringFormat;
			editFormat.BasePoint = basePoint;
			return editFormat;
		}

		/// <summary>
		/// 間隔を測る寸法図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="dragStartPoint"></param>
		/// <param name="dragEndPoint"></param>
		/// <param name="centerLineStartPoint"></param>
		/// <param name="centerLineEndPoint"></param>
		/// <param name="alignment"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private Measure CreateMeasureEntity(uint layerID, Point dragStartPoint, Point dragEndPoint, Point centerLineStartPoint, Point centerLineEndPoint, ValleLia.Drawing.Text.Alignment alignment, string value)
		{
			// 寸法線の向き
			var editVector = (centerLineEndPoint - centerLineStartPoint).UnitVector();

			// 寸法線の始点と終点を結ぶ線
			var centerLine = new ValleLia.Math.Line(centerLineStartPoint, centerLineEndPoint);

			// dragStartPoint and dragEndPoint are the measured points; the center line sets where
			// the dimension line is drawn and its direction. The value is centered at the midpoint
			// of the measured points projected onto that line: measuring (0,-40) to (1000,-40)
			// with a line along y=-250 centers it at (500,-250). The printed text is the given
			// value string.
			var editFormat = (Measure)this.CreateEntity(typeof(Measure));
			editFormat.LayerID = layerID;
			editFormat.PenColor = 7;
			editFormat.PenWidth = 1;
			editFormat.FontName = "HGPｺﾞｼｯｸM";
			editFormat.StandardScale = 1;
			editFormat.ScaleModePaper = false;
			editFormat.FontSize = MeasureValueFontSize;
			editFormat.FontRatio = 0.8;
			editFormat.Vector = editVector;
			editFormat.Normal = Point.ZVector;

			// 始点と終点の中点
			var dragCenterPoint = (dragStartPoint + dragEndPoint) / 2;
			editFormat.Center = dragCenterPoint;
			// 中点から寸法線に垂直に下ろした位置
			var clickPoint = centerLine.Project(editFormat.Center);
			// そのポイントを中心値と定める
			editFormat.Center = clickPoint;

			editFormat.Gap = MeasureEntityGapValue;
			editFormat.Offset = 0;
			editFormat.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.DoubleTriangle;
			editFormat.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.DoubleTriangle;
			editFormat.ArrowW = 32;
			editFormat.ArrowL = 60;
			editFormat.ArrowD = 16;

			editFormat.DragPoint0 = dragStartPoint;
			editFormat.DragPoint1 = dragEndPoint;
			editFormat.TextAlignment = alignment;
			editFormat.Manualed = true;

			// 描画文字列
			editFormat.Value = value;

			editFormat.Background = true;

			return editFormat;
		}

		/// <summary>
		/// 矢印線図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <returns></returns>
		private LineArrowed CreateArrowEntity(uint layerID, Point startPoint, Point endPoint)
		{
			// Arrows start with a circle and end with a filled triangle. CreateOpeningIndicator
			// points them outward from the duct edge, and the Z label arrow points toward the
			// narrow end.
			var arrow = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
			arrow.LayerID = layerID;
			arrow.PenColor = 7;
			arrow.PenWidth = 1;
			arrow.StartPoint = startPoint;
			arrow.EndPoint = endPoint;
			arrow.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.FillTriangle;
			arrow.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.Circle;
			arrow.ArrowD = 1.5f;
			arrow.ArrowL = 3.0f;
			arrow.ArrowW = 2.0f;
			return arrow;
		}
		#endregion 印刷表図作成

		#region メインの図面生成処理
		/// <summary>
		/// 通常ダクトを作成する
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		private DbEntities CreateStraightDuct(uint layerID, FabricateDuctCreateEntityArg arg)
		{
			var straightDuct = new DbEntities();

			// 左端
			var upSeparator1 = new Point(0, arg.WH + DuctFlangeOffset, 0);
			var upSeparator2 = new Point(0, -DuctFlangeOffset, 0);
			var upSeparatorLine = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuct, upSeparator2, upSeparator1);
			straightDuct.Add(upSeparatorLine);

			// 外周
			var points = new PointArray();
			var p0 = new Point(arg.L, 0, 0);
			points.Add(p0);
			var p1 = new Point(0, 0, 0);
			points.Add(p1);
			var p2 = new Point(0, arg.WH, 0);
			points.Add(p2);
			var p3 = new Point(arg.L, arg.WH, 0);
			points.Add(p3);
			var polyline = this.CreatePolylineEntity(layerID, PenColorDuct, PenWidthDuct, points, PaintFlags.NotPaint);
			straightDuct.Add(polyline);

			// フランジ
			var separator1Start = new Point(DuctFlangeOffset, 0, 0);
			var separator1End = new Point(DuctFlangeOffset, arg.WH, 0);
			var separator1Line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuctFlange, separator1Start, separator1End);
			straightDuct.Add(separator1Line);

			var separator2X = arg.L - DuctFlangeOffset;
			var separator2Start = new Point(separator2X, 0, 0);
			var separator2End = new Point(separator2X, arg.WH, 0);
			var separator2Line = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuctFlange, separator2Start, separator2End);
			straightDuct.Add(separator2Line);

			// 右端
			var lowSeparator1 = new Point(arg.L, arg.WH + DuctFlangeOffset, 0);
			var lowSeparator2 = new Point(arg.L, -DuctFlangeOffset, 0);
			var lowSeparatorLine = this.CreateLineEntity(layerID, PenColorDuct, PenWidthDuct, lowSeparator2, lowSeparator1);
			straightDuct.Add(lowSeparatorLine);

			this.Grouping(straightDuct);
			return straightDuct;
		}

		/// <summary>
		/// 箱の図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <returns></returns>
		private DbEntities CreateBoxChamber(uint layerID, FabricateDuctCreateEntityArg arg)
		{
			// Draws only a closed L × WH rectangle, with no flanges or end lines; unlike the
			// straight duct, it is not grouped.
			var result = new DbEntities();
			var points = new PointArray();

			var p0 = new Point(arg.L, 0, 0);
			points.Add(p0);
			var p1 = new Point(0, 0, 0);
			points.Add(p1);
			var p2 = new Point(0, arg.WH, 0);
			points.Add(p2);
			var p3 = new Point(arg.L, arg.WH, 0);
			points.Add(p3);

			var outerLine = this.CreatePolylineEntity(layerID, PenColorBoxChamber, PenWidthBoxChamber, points, PaintFlags.NotPaint);
			result.Add(outerLine);

			return result;
		}

		/// <summary>
		/// 接続ダクトを作成する
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		private DbEntities CreateConnectingDuct(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg)
		{
			var connectingDuct = new DbEntities();

			// lMax is the full length along the duct axis (WH on Top and Bottom, L on side faces),
			// and offsetL = lMax - L2 is the length of the changing section before the straight
			// part L2. With l=600 and L2=200, offsetL is 400.
			double lMax = (arg.Plane == RectDuctOpeningPlanes.Top || arg.Plane == RectDuctOpeningPlanes.Bottom) ? arg.WH : arg.L;
			double offsetL = lMax - arg.L2;

			// 三角法で作図しないかどうか
			var isNotTrigonometry = (Application.Parameters.GetBoolean("Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry", true) == false);

			// 上面の形状（三角法でない場合は下面も同じ形状）
			var isTopShape = (arg.Plane == RectDuctOpeningPlanes.Top) || (isNotTrigonometry && arg.Plane == RectDuctOpeningPlanes.Bottom);
			// 右面の形状（三角法でない場合は左面も同じ形状）
			var isSideShape = (arg.Plane == RectDuctOpeningPlanes.Right) || (isNotTrigonometry && arg.Plane == RectDuctOpeningPlanes.Left);

			// With the trigonometry option on (the default), Bottom and Left get their own
			// mirrored shapes below; with it off, they reuse the Top and Right shapes.
			if (isTopShape)
			{
				// Top shape: the W1-wide end sits on y=0 from x=O2 to O2+W1, with its flange line
				// at y=25. It widens to the full width 0..W1+O2+O1 at y=offsetL and runs straight
				// to y=offsetL+L2. With W1=400, O1=O2=100, offsetL=400 and L2=200, the end spans
				// x=100..500 and the wide part spans x=0..600 between y=400 and y=600.
				var p0 = new Point(arg.O2, 0, 0);
				var p1 = new Point(arg.O2, DuctFlangeOffset, 0);
				var p2 = new Point(0, offsetL, 0);
				var p3 = new Point(0, arg.L2 + offsetL, 0);
				var p4 = new Point(arg.W1 + arg.O2 + arg.O1, arg.L2 + offsetL, 0);
				var p5 = new Point(arg.W1 + arg.O2 + arg.O1, offsetL, 0);
				var p6 = new Point(arg.W1 + arg.O2, DuctFlangeOffset, 0);
				var p7 = new Point(arg.W1 + arg.O2, 0, 0);

				var points = new PointArray();
				points.Add(p0);
				points.Add(p1);
				points.Add(p2);
				points.Add(p3);
				points.Add(p4);
				points.Add(p5);
				points.Add(p6);
				points.Add(p7);
				var outerLine = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, points, PaintFlags.NotPaint);
				connectingDuct.Add(outerLine);

				// 稜線
				var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, p2, p5);
				connectingDuct.Add(ridgeLine);

				// フランジ
				var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, p1, p6);
				connectingDuct.Add(flangeLine);

				// 端部の延長線
				var flangeExtendsStart = p0 + new Point(-DuctFlangeOffset, 0, 0);
				var flangeExtendsEnd = p7 + new Point(DuctFlangeOffset, 0, 0);
				var extendsLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, flangeExtendsStart, flangeExtendsEnd);
				connectingDuct.Add(extendsLine);
			}
			else if (arg.Plane == RectDuctOpeningPlanes.Bottom)
			{
				// The Bottom shape mirrors Top vertically: the straight L2 part lies at y=0..L2,
				// and the W1 end with its flange is at the far edge, y=L2+offsetL.
				var p0 = new Point(0, 0, 0);
				var p1 = new Point(0, arg.L2, 0);
				var p2 = new Point(arg.O2, arg.L2 + offsetL - DuctFlangeOffset, 0);
				var p3 = new Point(arg.O2, arg.L2 + offsetL, 0);
				var p4 = new Point(arg.W1 + arg.O2, arg.L2 + offsetL, 0);
				var p5 = new Point(arg.W1 + arg.O2, arg.L2 + offsetL - DuctFlangeOffset, 0);
				var p6 = new Point(arg.W1 + arg.O2 + arg.O1, arg.L2, 0);
				var p7 = new Point(arg.W1 + arg.O2 + arg.O1, 0, 0);

				var points = new PointArray();
				points.Add(p0);
				points.Add(p1);
				points.Add(p2);
				points.Add(p3);
				points.Add(p4);
				points.Add(p5);
				points.Add(p6);
				points.Add(p7);
				var outerLine = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, points, PaintFlags.NotPaint);
				connectingDuct.Add(outerLine);

				// 稜線
				var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, p1, p6);
				connectingDuct.Add(ridgeLine);

				// フランジ
				var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, p2, p5);
				connectingDuct.Add(flangeLine);

				// 端部の延長線
				var flangeExtendsStart = p0 + new Point(-DuctFlangeOffset, 0, 0);
				var flangeExtendsEnd = p7 + new Point(DuctFlangeOffset, 0, 0);
				var extendsLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, flangeExtendsStart, flangeExtendsEnd);
				connectingDuct.Add(extendsLine);
			}
			else if (isSideShape)
			{
				// Side shape: the H1 end stands at x=0 from y=0 to H1, with its flange at x=25.
				// The straight part runs from x=offsetL to offsetL+L2 between y=Z and y=Z+H2;
				// H1=300, H2=400 and Z=50 put it between y=50 and y=450.
				var p0 = new Point(0, 0, 0);
				var p1 = new Point(DuctFlangeOffset, 0, 0);
				var p2 = new Point(offsetL, arg.Z, 0);
				var p3 = new Point(arg.L2 + offsetL, arg.Z, 0);
				var p4 = new Point(arg.L2 + offsetL, arg.H2 + arg.Z, 0);
				var p5 = new Point(offsetL, arg.H2 + arg.Z, 0);
				var p6 = new Point(DuctFlangeOffset, arg.H1, 0);
				var p7 = new Point(0, arg.H1, 0);

				var points = new PointArray();
				points.Add(p0);
				points.Add(p1);
				points.Add(p2);
				points.Add(p3);
				points.Add(p4);
				points.Add(p5);
				points.Add(p6);
				points.Add(p7);
				var outerLine = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, points, PaintFlags.NotPaint);
				connectingDuct.Add(outerLine);

				// 稜線
				var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, p2, p5);
				connectingDuct.Add(ridgeLine);

				// フランジ
				var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, p1, p6);
				connectingDuct.Add(flangeLine);

				// 端部の延長線
				var flangeExtendsStart = p0 + new Point(0, -DuctFlangeOffset, 0);
				var flangeExtendsEnd = p7 + new Point(0, DuctFlangeOffset, 0);
				var extendsLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, flangeExtendsStart, flangeExtendsEnd);
				connectingDuct.Add(extendsLine);
			}
			else if (arg.Plane == RectDuctOpeningPlanes.Left)
			{
				// The Left shape mirrors the side shape horizontally: the H2 straight part is at
				// x=0..L2, and the H1 end is at x=L2+offsetL, shifted down by Z.
				var p0 = new Point(0, 0, 0);
				var p1 = new Point(arg.L2, 0, 0);
				var p2 = new Point(arg.L2 + offsetL - DuctFlangeOffset, -arg.Z, 0);
				var p3 = new Point(arg.L2 + offsetL, -arg.Z, 0);
				var p4 = new Point(arg.L2 + offsetL, arg.H1 - arg.Z, 0);
				var p5 = new Point(arg.L2 + offsetL - DuctFlangeOffset, arg.H1 - arg.Z, 0);
				var p6 = new Point(arg.L2, arg.H2, 0);
				var p7 = new Point(0, arg.H2, 0);

				var points = new PointArray();
				points.Add(p0);
				points.Add(p1);
				points.Add(p2);
				points.Add(p3);
				points.Add(p4);
				points.Add(p5);
				points.Add(p6);
				points.Add(p7);
				var outerLine = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, points, PaintFlags.NotPaint);
				connectingDuct.Add(outerLine);

				// 稜線
				var ridgeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, PenPatternConnectingDuctRidgeLine, p1, p6);
				connectingDuct.Add(ridgeLine);

				// フランジ
				var flangeLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuctFlange, p2, p5);
				connectingDuct.Add(flangeLine);

				// 端部の延長線
				var flangeExtendsStart = p3 + new Point(0, -DuctFlangeOffset, 0);
				var flangeExtendsEnd = p4 + new Point(0, DuctFlangeOffset, 0);
				var extendsLine = this.CreateLineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, flangeExtendsStart, flangeExtendsEnd);
				connectingDuct.Add(extendsLine);
			}
			else if (arg.Plane == RectDuctOpeningPlanes.Back)
			{
				// Back shows only the W2 × H2 end face. Front and None match no branch and return
				// an empty collection.
				var points = new PointArray();
				var p0 = new Point(0, 0, 0);
				points.Add(p0);
				var p1 = new Point(arg.W2, 0, 0);
				points.Add(p1);
				var p2 = new Point(arg.W2, arg.H2, 0);
				points.Add(p2);
				var p3 = new Point(0, arg.H2, 0);
				points.Add(p3);

				var outerLine = this.CreatePolylineEntity(layerID, PenColorConnectingDuct, PenWidthConnectingDuct, points, PaintFlags.NotPaint);
				connectingDuct.Add(outerLine);
			}

			return connectingDuct;
		}

		/// <summary>
		/// 両端の番号を作る
		/// </summary>
		/// <param name="posLeftX"></param>
		/// <returns></returns>
		private DbEntities CreateConnectingPortNumber(uint layerID, double posLeftX, FabricateDuctCreateEntityArg arg)
		{
			// Places "①" at (posLeftX, -100) and "②" 100 beyond the right end at (L+100, -100);
			// callers pass -100, so both labels sit the same distance outside their ends.
			var result = new DbEntities();

			var noTextPos0 = new Point(posLeftX, -100, 0);
			var noText0 = this.CreateTextEntity(layerID, PortNumberFontSize, 0, ValleLia.Drawing.Text.Alignment.Center, "①", noTextPos0);
			result.Add(noText0);
			var noTextPos1 = new Point(arg.L + 100, -100, 0);
			var noText1 = this.CreateTextEntity(layerID, PortNumberFontSize, 0, ValleLia.Drawing.Text.Alignment.Center, "②", noTextPos1);
			result.Add(noText1);

			return result;
		}

		/// <summary>
		/// 開口の図形を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="penPattern"></param>
		/// <param name="opening"></param>
		/// <returns></returns>
		private DbEntities CreateOpening(uint layerID, short penPattern,Dictionary<string, KeyValuePair<string, string>> opening)
		{
			var result = new DbEntities();
			
			// Requires the shape, X and Y, plus either the rectangle keys (W, H and both
			// expansions) or the circle keys (D and its expansion); otherwise returns an empty
			// collection. Shape key "1" means a rectangle, and anything else a circle.
			if (opening.ContainsKey("開口の形状") && opening.ContainsKey("X") && opening.ContainsKey("Y"))
			{
				if ((opening.ContainsKey("W") && opening.ContainsKey("H") && opening.ContainsKey("開口の拡張W") && opening.ContainsKey("開口の拡張H"))
					|| (opening.ContainsKey("D") && opening.ContainsKey("開口の拡張D")))
				{
					var openingSizeKey = opening["開口の形状"];
					bool isRect = (openingSizeKey.Key == "1");
					var x = StringConvert.ToDouble(opening["X"].Key);
					var y = StringConvert.ToDouble(opening["Y"].Key);
					double dW;
					if (isRect == true)
					{
						dW = StringConvert.ToDouble(opening["開口の拡張W"].Key);
					}
					else
					{
						dW = StringConvert.ToDouble(opening["開口の拡張D"].Key);
					}
					double dH = 0;
					if (isRect == true)
					{
						dH = StringConvert.ToDouble(opening["開口の拡張H"].Key);
					}
					else
					{
						dH = 0;
					}
					if (isRect == true)
					{
						var rect = (Rectangle)this.CreateEntity(typeof(Rectangle));
						rect.LayerID = layerID;
						rect.PenColor = PenColorOpening;
						rect.PenWidth = PenWidthDuctOpening;
						rect.PenPattern = penPattern;
						rect.Normal = Point.ZVector;
						rect.Vector = Point.XVector;
						rect.BasePoint = new Point(x, y, 0);
						// Each expansion is added on both sides: W=200 with an expansion of 10
						// gives a rectangle 220 wide.
						rect.Width = StringConvert.ToDouble(opening["W"].Key) + (dW * 2);
						rect.Height = StringConvert.ToDouble(opening["H"].Key) + (dH * 2);
						result.Add(rect);
					}
					else
					{
						var circle = (Circle)this.CreateEntity(typeof(Circle));
						circle.LayerID = layerID;
						circle.PenColor = PenColorOpening;
						circle.PenWidth = PenWidthDuctOpening;
						circle.PenPattern = penPattern;
						circle.Normal = Point.ZVector;
						circle.Vector = Point.XVector;
						circle.BasePoint = new Point(x, y, 0);
						// The radius is half of D plus the expansion once: D=150 with an expansion
						// of 10 gives a radius of 85.
						circle.Radius = (StringConvert.ToDouble(opening["D"].Key) * 0.5) + dW;
						result.Add(circle);
					}
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// 上面図に他の面の開口の位置を示す表示を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		private DbEntities CreateOpeningIndicator(uint layerID, FabricateDuctCreateEntityArg arg)
		{
			// On the Top view, marks where openings on other faces lie: Front arrows point down,
			// Back arrows up, and Left and Right arrows sideways, each labelled with the opening
			// number in brackets. Top openings are only counted, and Bottom openings get no mark.
			var result = new DbEntities();

			// 開口面ごとの開口番号と開口位置
			var openingPositions = new Dictionary<string, List<Tuple<string, double, double>>>();

			var valuesOnOpeningNameList = Application.ValueLists["FabricateDuctOutputOpeningFaces"];

			// 上面にある開口の数
			int planeViewOpeningsCount = 0;
			foreach (var opening in arg.ExportValue.Openings)
			{
				if (opening.ContainsKey("開口面") && opening.ContainsKey("開口番号") && opening.ContainsKey("X"))
				{
					var openingFace = opening["開口面"];
					var openingFaceEnName = openingFace.Value;
					var openingNoParam = opening["開口番号"];
					var openingNoStr = openingNoParam.Key;

					var openingPlainEnName = valuesOnOpeningNameList.get_ValueOfName(openingFaceEnName);

					var xPos = StringConvert.ToDouble(opening["X"].Key);
					var yPos = StringConvert.ToDouble(opening["Y"].Key);

					if (openingPlainEnName == RectDuctOpeningPlanes.Top.ToString())
					{
						planeViewOpeningsCount++;
					}
					else
					{
						if (openingPositions.ContainsKey(openingFaceEnName) == false)
						{
							openingPositions[openingFaceEnName] = new List<Tuple<string, double, double>>();
						}
						openingPositions[openingFaceEnName].Add(Tuple.Create(openingNoStr, xPos, yPos));
					}
				}
			}

			// 上面の開口の有無で表示位置を変える
			double begiWposX = 0;
			// When Top has openings, their width dimensions occupy y=-250 and the length dimension
			// drops to -500, so Front arrows reach -540 instead of -290.
			if(planeViewOpeningsCount > 0)
			{
				begiWposX = 250 * 2;
			}
			else
			{
				begiWposX = 250;
			}

			var openingOffset = begiWposX + OpeningIndicatorTextOffsetFromMeasure;
			// Back arrows clear the Top openings' position dimensions stacked above the duct, one
			// 250 row per opening; with two Top openings, location is 540 and the arrow ends at
			// WH+690.
			var location = planeViewOpeningsCount * 250 + OpeningIndicatorTextOffsetFromMeasure;

			foreach (var keys in openingPositions.Keys)
			{
				foreach (var tupleLine in openingPositions[keys])
				{
					var openingPlaneName = valuesOnOpeningNameList.get_ValueOfName(keys);

					double arrowStartPosX = 0;
					double arrowStartPosY = 0;
					double arrowEndPosX = 0;
					double arrowEndPosY = 0;
					double openingPosX = 0;
					double openingPosY = 0;

					if (openingPlaneName == RectDuctOpeningPlanes.Front.ToString())
					{
						// 下側へ
						arrowStartPosX = tupleLine.Item2;
						arrowStartPosY = 0;
						arrowEndPosX = tupleLine.Item2;
						arrowEndPosY = 0 - openingOffset;

						openingPosX = tupleLine.Item2;
						openingPosY = arrowEndPosY - OpeningIndicatorTextPosFromArrow;
					}
					else if (openingPlaneName == RectDuctOpeningPlanes.Back.ToString())
					{
						// 上側へ
						arrowStartPosX = tupleLine.Item2;
						arrowStartPosY = arg.WH;
						arrowEndPosX = tupleLine.Item2;
						arrowEndPosY = arg.WH + 150 + location;

						openingPosX = tupleLine.Item2;
						openingPosY = arrowEndPosY + OpeningIndicatorTextPosFromArrow;
					}
					else if (openingPlaneName == RectDuctOpeningPlanes.Left.ToString())
					{
						// 左側へ
						arrowStartPosX = 0;
						// For Left openings, X becomes a distance from the top edge (WH - X),
						// while Right openings use X directly as the y position. Both arrows are
						// 400 long, with the text 70 beyond the tip.
						arrowStartPosY = arg.WH - tupleLine.Item2;
						arrowEndPosX = -400;
						arrowEndPosY = arg.WH - tupleLine.Item2;

						openingPosX = -470;
						openingPosY = arg.WH - tupleLine.Item2;
					}
					else if (openingPlaneName == RectDuctOpeningPlanes.Right.ToString())
					{
						// 右側へ
						arrowStartPosX = arg.L;
						arrowStartPosY = tupleLine.Item2;
						arrowEndPosX = arrowStartPosX + 250 + 150;
						arrowEndPosY = tupleLine.Item2;

						openingPosX = arrowEndPosX + OpeningIndicatorTextPosFromArrow;
						openingPosY = tupleLine.Item2;
					}
					else
					{
						continue;
					}

					var openingEnd = new Point(arrowEndPosX, arrowEndPosY, 0);
					var openingStart = new Point(arrowStartPosX, arrowStartPosY, 0);
					var arrowLine = this.CreateArrowEntity(layerID, openingStart, openingEnd);
					var textPoint = new Point(openingPosX, openingPosY, 0);
					var text = this.CreateTextEntity(layerID, OpeningIndicatorFontSize, 0, ValleLia.Drawing.Text.Alignment.Center, "[" + tupleLine.Item1 + "]", textPoint);
					result.Add(arrowLine);
					result.Add(text);
				}
			}
			return result;
		}

		/// <summary>
		/// HWの測定情報を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateMeasureHW(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Draws the height dimension left of the figure, with the dimension line at x=-250 and
			// extension lines from x=-40. On Top the printed value is W and a rotated "×H" text is
			// added at the line's middle; on other faces it is WH. Opening height dimensions are
			// then appended.
			var result = new DbEntities();

			string wLengthStr;
			if (arg.Plane == RectDuctOpeningPlanes.Top)
			{
				wLengthStr = arg.W.ToString();
			}
			else
			{
				wLengthStr = arg.WH.ToString();
			}
			var s1 = new Point(-MeasureHWOffsetX, arg.WH, 0);
			var s2 = new Point(-MeasureHWOffsetX, 0, 0);
			var e1 = new Point(-MeasureEntityGapValue, arg.WH, 0);
			var e2 = new Point(-MeasureEntityGapValue, 0, 0);
			var measureWH = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, wLengthStr);
			result.Add(measureWH);

			if (arg.Plane == RectDuctOpeningPlanes.Top)
			{
				var textCenter = new Point(-250, arg.WH * 0.5, 0);
				var measureWHText = CreateTextEntity(layerID, MeasureValueFontSize, 90, ValleLia.Drawing.Text.Alignment.Top, "×" + arg.H.ToString(), textCenter);
				result.Add(measureWHText);
			}

			result.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));
			return result;
		}

		/// <summary>
		/// 接続ダクトのHWの測定線と値を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateMeasureConnectingDuctHW(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var result = new DbEntities();

			// On Top the vertical axis is the duct length. The full length is dimensioned at
			// x=-500; at x=-250, the changing section offsetL and the straight part L2 are two
			// stacked dimensions. With l=600 and L2=200, that prints 600 overall and 400 and 200
			// split at y=400.
			if (arg.Plane == RectDuctOpeningPlanes.Top)
			{
				// 全長
				var offsetL = arg.WH - arg.L2;

				var wh = arg.WH;
				var s1 = new Point(-500, arg.WH, 0);
				var s2 = new Point(-500, 0, 0);
				var e1 = new Point(-MeasureEntityGapValue, arg.WH, 0);
				var e2 = new Point(-MeasureEntityGapValue, 0, 0);
				var measureWH = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, wh.ToString());
				result.Add(measureWH);

				// 変形部の長さ
				s1 = new Point(-250, offsetL, 0);
				s2 = new Point(-250, 0, 0);
				e1 = new Point(-MeasureEntityGapValue, offsetL, 0);
				// The lower end of the changing-section dimension is taken from the narrow end, at
				// x=O2 - 40.
				e2 = new Point(arg.O2 - MeasureEntityGapValue, 0, 0);
				var measureWH0 = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, offsetL.ToString());

				// L2
				var hLine2 = (double)arg.L2;

				s1 = new Point(-250, arg.WH, 0);
				s2 = new Point(-250, offsetL, 0);
				e1 = new Point(-MeasureEntityGapValue, arg.WH, 0);
				e2 = new Point(-MeasureEntityGapValue, offsetL, 0);
				var measureWH1 = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, hLine2.ToString());
				result.Add(measureWH0);
				result.Add(measureWH1);
			}
			else
			{
				// HW Left or Right or Front or Back
				var wLengthStr = arg.WH.ToString();
				// Other faces show only WH: max(H1, H2) on side faces, or l on Bottom.
				var s1 = new Point(-250, arg.WH, 0);
				var s2 = new Point(-250, 0, 0);
				var e1 = new Point(-MeasureEntityGapValue, arg.WH, 0);
				var e2 = new Point(-MeasureEntityGapValue, 0, 0);
				var measureWH = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, wLengthStr);
				result.Add(measureWH);
			}

			result.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));
			return result;
		}

		/// <summary>
		/// 開口の高さ方向の寸法を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateOpeningMeasureHW(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var result = new DbEntities();

			// 開口の中心位置までの寸法
			var index = openingsOnPlane.Count - 1;
			// Openings are walked from last to first while count runs from N down to 1, so opening
			// i gets its dimension column at x = L + (i+1)·250. With L=1000 and two openings, the
			// first is at 1250 and the second at 1500.
			var count = index + 1;
			while (index >= 0)
			{
				var opening = openingsOnPlane[index];
				if (opening.ContainsKey("X") && opening.ContainsKey("Y"))
				{
					var xStr = opening["X"];
					var x = StringConvert.ToDouble(xStr.Key);
					var yStr = opening["Y"];
					var y = StringConvert.ToDouble(yStr.Key);

					var hPos = arg.L + count * 250;

					var s1 = new Point(hPos, y, 0);
					var s2 = new Point(hPos, 0, 0);
					var e1 = new Point(x, y, 0);
					var e2 = new Point(arg.L + 40, 0, 0);

					var measureWH = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, y.ToString());

					s1 = new Point(hPos, arg.WH, 0);
					s2 = new Point(hPos, y, 0);
					// Each opening gets two stacked dimensions, bottom edge to center (y) and
					// center to top edge (WH - y); WH=500 and y=120 print 120 and 380.
					var w = (arg.WH - y);
					e1 = new Point(arg.L + 40, arg.WH, 0);
					e2 = new Point(x, y, 0);
					var measureWH0 = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, w.ToString());
					result.Add(measureWH);
					result.Add(measureWH0);
				}
				index--;
				count--;

			}
			// 四角の開口の高さ寸法
			index = openingsOnPlane.Count - 1;
			// In the second pass, rectangular openings that have every key also get their full
			// height, H + 2 × expansion, drawn 60 left of the opening's left edge; circles get
			// none.
			while (index >= 0)
			{
				var opening = openingsOnPlane[index];
				if (opening.ContainsKey("開口の形状") && opening.ContainsKey("開口の拡張W") && opening.ContainsKey("開口の拡張H") && opening.ContainsKey("X") && opening.ContainsKey("Y") && opening.ContainsKey("W") && opening.ContainsKey("H"))
				{
					var openingSizeKey = opening["開口の形状"];
					bool isRect = (openingSizeKey.Key == "1");
					if (isRect == true)
					{
						var wExpandStr = opening["開口の拡張W"];
						var wExpand = StringConvert.ToDouble(wExpandStr.Key);
						var hExpandStr = opening["開口の拡張H"];
						var hExpand = StringConvert.ToDouble(hExpandStr.Key);
						var xStr = opening["X"];
						var x = StringConvert.ToDouble(xStr.Key);
						var yStr = opening["Y"];
						var y = StringConvert.ToDouble(yStr.Key);
						var wStr = opening["W"];
						var w = StringConvert.ToDouble(wStr.Key);
						var h0Str = opening["H"];
						var h0 = StringConvert.ToDouble(h0Str.Key);

						var wHalf = (w * 0.5) + wExpand;
						var hHalf = (h0 * 0.5) + hExpand;
						var x1 = x - wHalf;
						var yTop = y + hHalf;
						var yBottom = y - hHalf;
						// x and y are treated as the opening's center, so the left edge is at x -
						// (W/2 + expansion).
						var measureX = x1 - MeasureEntityGapValue - 20;
						var s1 = new Point(measureX, yTop, 0);
						var s2 = new Point(measureX, yBottom, 0);
						var e1 = new Point(x1, yTop, 0);
						var e2 = new Point(x1, yBottom, 0);
						var measureWH = this.CreateMeasureEntity(layerID, e2, e1, s2, s1, ValleLia.Drawing.Text.Alignment.Bottom, (hHalf * 2).ToString());
						result.Add(measureWH);
					}
				}
				index--;
			}

			return result;
		}

		/// <summary>
		/// L測定線と値を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateMeasureL(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var result = new DbEntities();
			// 開口があるかどうかで寸法線の位置を変える
			double measureOpeningDiff;
			// With openings, the length dimension moves from y=-250 to y=-500, leaving -250 for
			// the openings' width dimensions from CreateOpeningMeasureL.
			if (openingsOnPlane.Count > 0)
			{
				measureOpeningDiff = MeasureLOffsetY;
			}
			else
			{
				measureOpeningDiff = 0;
			}
			var lLineMargin = -MeasureLOffsetY - measureOpeningDiff;

			var lLengthStr = arg.L.ToString();
			var s1 = new Point(0, lLineMargin, 0);
			var s2 = new Point(arg.L, lLineMargin, 0);
			var e1 = new Point(0, -MeasureEntityGapValue, 0);
			var e2 = new Point(arg.L, -MeasureEntityGapValue, 0);
			var measureL = this.CreateMeasureEntity(layerID, e1, e2, s1, s2, ValleLia.Drawing.Text.Alignment.Bottom, lLengthStr);
			result.Add(measureL);
			result.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));
			return result;
		}

		/// <summary>
		/// 接続ダクトのL測定線と値を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateMeasureConnectingDuctL(uint layerID, FabricateDuctCreateConnectingDuctEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// 開口があるかどうかで寸法線の位置を変える
			double measureOpeningDiff;
			// Uses the same placement rule as CreateMeasureL: -250 without openings, -500 with.
			if (openingsOnPlane.Count > 0)
			{
				measureOpeningDiff = MeasureLOffsetY;
			}
			else
			{
				measureOpeningDiff = 0;
			}
			var lLineMargin = -MeasureLOffsetY - measureOpeningDiff;

			// 変形部の長さ
			var offsetL = arg.WH - arg.L2;

			var result = new DbEntities();

			// On Top, WH is l, so offsetL = WH - L2 is the length of the changing section.
			if (arg.Plane == RectDuctOpeningPlanes.Top)
			{
				// W1
				var s3 = new Point(arg.O2 + arg.W1, lLineMargin, 0);
				var s4 = new Point(arg.O2, lLineMargin, 0);
				var e3 = new Point(arg.O2 + arg.W1, -MeasureEntityGapValue, 0);
				var e4 = new Point(arg.O2, -MeasureEntityGapValue, 0);
				var measureL = this.CreateMeasureEntity(layerID, e4, e3, s4, s3, ValleLia.Drawing.Text.Alignment.Bottom, arg.W1.ToString());
				var measureContent1 = new Point((arg.W1 * 0.5) + arg.O2, lLineMargin, 0);
				// The narrow end's height is printed as "×H1" under its width dimension.
				var measure1 = this.CreateTextEntity(layerID, MeasureValueFontSize, 0, ValleLia.Drawing.Text.Alignment.Top, "×" + arg.H1.ToString(), measureContent1);
				result.Add(measureL);
				result.Add(measure1);

				// O1
				double o1 = 0;
				// O1 and O2 are printed as absolute values only when SetAbs marked them; otherwise
				// a negative offset keeps its sign.
				if (arg.IsO1Abs == true)
				{
					o1 = System.Math.Abs(arg.O1);
				}
				else
				{
					o1 = arg.O1;
				}
				// The offset dimensions reach up to just below the wide part, at offsetL - 40, at
				// their outer ends.
				var measureOffsetY = offsetL - MeasureEntityGapValue;
				var s5 = new Point(arg.O2 + arg.W1, lLineMargin, 0);
				var s6 = new Point(arg.W2, lLineMargin, 0);
				var e5 = new Point(arg.O2 + arg.W1, -MeasureEntityGapValue, 0);
				var e6 = new Point(arg.W2, measureOffsetY, 0);
				var measureO = this.CreateMeasureEntity(layerID, e5, e6, s5, s6, ValleLia.Drawing.Text.Alignment.Bottom, o1.ToString());

				// O2
				double o2 = 0;
				if (arg.IsO2Abs == true)
				{
					o2 = System.Math.Abs(arg.O2);
				}
				else
				{
					o2 = arg.O2;
				}
				var s7 = new Point(0, lLineMargin, 0);
				var s8 = new Point(arg.O2, lLineMargin, 0);
				var e7 = new Point(0, measureOffsetY, 0);
				var e8 = new Point(arg.O2, -MeasureEntityGapValue, 0);
				var measureL0 = this.CreateMeasureEntity(layerID, e7, e8, s7, s8, ValleLia.Drawing.Text.Alignment.Bottom, o2.ToString());

				result.Add(measureO);
				result.Add(measureL0);

				// W2
				var dListHeight = openingsOnPlane.Count * 250.0;
				// The W2 dimension sits above the top edge, past 250 plus one 250 row per opening
				// on this face; WH=600 with one opening puts it at y=1140.
				var amountStartPos = arg.WH + 250 + dListHeight + MeasureEntityOffsetValue;
				var s9 = new Point(arg.W2, amountStartPos, 0);
				var s10 = new Point(0, amountStartPos, 0);
				var e9 = new Point(arg.W2, (arg.WH + MeasureEntityOffsetValue), 0);
				var e10 = new Point(0, (arg.WH + MeasureEntityOffsetValue), 0);
				var measureWw = this.CreateMeasureEntity(layerID, e10, e9, s10, s9, ValleLia.Drawing.Text.Alignment.Bottom, arg.W2.ToString());

				var measure2Content = new Point(arg.W2 * 0.5, amountStartPos, 0);
				var measure2 = this.CreateTextEntity(layerID, MeasureValueFontSize, 0, ValleLia.Drawing.Text.Alignment.Top, "×" + arg.H2.ToString(), measure2Content);
				result.Add(measureWw);
				result.Add(measure2);

				// 上下位置の表記
				var measureZValue = ReplaceZValueRectDuct(arg.H1, arg.H2, arg.Z);
				// The Z label is drawn only when ReplaceZValueRectDuct returns text, which it does
				// not for a zero offset with equal heights.
				if (string.IsNullOrEmpty(measureZValue) == false)
				{
					// 0未満の値を0にする
					var offset = System.Math.Max(arg.O2, 0);
					var s11 = new Point(arg.W1 * 0.1 + offset, 50, 0);
					var e11 = new Point(arg.W1 * 0.1 + offset, 400, 0);
					// The arrow runs from y=400 down to y=50, ending with its triangle at the
					// narrow end.
					var measureZ = this.CreateArrowEntity(layerID, e11, s11);
					var measureZCenter = new Point(arg.W1 * 0.2 + offset, offsetL * 0.5, 0);
					var measureZText = this.CreateTextEntity(layerID, ConnectingDuctAlignFontSize, 0, ValleLia.Drawing.Text.Alignment.Left, measureZValue, measureZCenter);
					result.Add(measureZ);
					result.Add(measureZText);
				}
			}
			else
			{
				// Left or Right or Front or Back
				var lLengthStr = arg.L.ToString();

				// Other faces show only the overall length L, with the same offsets as
				// CreateMeasureL.
				var s1 = new Point(0, lLineMargin, 0);
				var s2 = new Point(arg.L, lLineMargin, 0);
				var e1 = new Point(0, -MeasureEntityGapValue, 0);
				var e2 = new Point(arg.L, -MeasureEntityGapValue, 0);

				var measureL = this.CreateMeasureEntity(layerID, e1, e2, s1, s2, ValleLia.Drawing.Text.Alignment.Bottom, lLengthStr);
				result.Add(measureL);
			}
			result.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));

			return result;
		}

		/// <summary>
		/// 開口のL測定線と値を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="openingsOnPlane"></param>
		/// <returns></returns>
		private DbEntities CreateOpeningMeasureL(uint layerID, FabricateDuctCreateEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var result = new DbEntities();

			var index = openingsOnPlane.Count - 1;
			// Openings are again walked from last to first, so opening i's position row is at y =
			// WH + (i+1)·250. These are the rows the W2 dimension clears.
			var count = index + 1;
			while (index >= 0)
			{
				var opening = openingsOnPlane[index];
				if (opening.ContainsKey("開口の形状") && opening.ContainsKey("X") && opening.ContainsKey("Y") && opening.ContainsKey("開口番号"))
				{
					if ((opening.ContainsKey("W") && opening.ContainsKey("H") && opening.ContainsKey("開口の拡張W") && opening.ContainsKey("開口の拡張H"))
						|| (opening.ContainsKey("D") && opening.ContainsKey("開口の拡張D")))
					{
						var xStr = opening["X"];
						var x = StringConvert.ToDouble(xStr.Key);
						var yStr = opening["Y"];
						var y = StringConvert.ToDouble(yStr.Key);

						var measureY = arg.WH + count * 250;

						// 開口の中心位置までの寸法
						var s1 = new Point(0, measureY, 0);
						var s2 = new Point(x, measureY, 0);
						var e1 = new Point(0, arg.WH + MeasureEntityOffsetValue, 0);
						var e2 = new Point(x, y, 0);
						var measureX = this.CreateMeasureEntity(layerID, e1, e2, s1, s2, ValleLia.Drawing.Text.Alignment.Bottom, x.ToString());

						// 開口の中心位置から端部までの寸法
						var fullWholeLength = arg.L - x;
						// The second dimension completes the row from the center to the right end,
						// L - x; L=1820 and x=600 print 600 and 1220.
						var s3 = new Point(x, measureY, 0);
						var s4 = new Point(arg.L, measureY, 0);
						var e3 = new Point(x, y, 0);
						var e4 = new Point(arg.L, arg.WH + MeasureEntityOffsetValue, 0);
						var measureRest = this.CreateMeasureEntity(layerID, e3, e4, s3, s4, ValleLia.Drawing.Text.Alignment.Bottom, fullWholeLength.ToString());

						result.Add(measureX);
						result.Add(measureRest);

						var openingSizeKey = opening["開口の形状"];
						var isRect = (openingSizeKey.Key == "1");

						var openingNoParam = opening["開口番号"];
						var openingNoStr = openingNoParam.Key;

						double w, h, dW;

						if (isRect == true)
						{
							var wStr = opening["W"];
							w = StringConvert.ToDouble(wStr.Key);
							var hStr = opening["H"];
							h = StringConvert.ToDouble(hStr.Key);
							var dWStr = opening["開口の拡張W"];
							dW = StringConvert.ToDouble(dWStr.Key);
						}
						else
						{
							// Circles use D for both sizes and their single expansion. hHalf stays
							// 0, so the width dimension attaches at the center height.
							var dStr = opening["D"];
							w = StringConvert.ToDouble(dStr.Key);
							var dStr0 = opening["D"];
							h = StringConvert.ToDouble(dStr0.Key);
							var dDStr = opening["開口の拡張D"];
							dW = StringConvert.ToDouble(dDStr.Key);
						}
						var wHalf = (w * 0.5) + dW;
						var hHalf = 0.0;
						if (isRect == true)
						{
							var dHStr = opening["開口の拡張H"];
							var dH = StringConvert.ToDouble(dHStr.Key);
							hHalf = (h * 0.5) + dH;
						}
						var bottomY = y - hHalf;
						var wTwice = wHalf * 2;

						// 開口の幅の寸法
						var plus = wHalf + x;
						var min = x - wHalf;
						// The width dimension and the bracketed opening number sit on y=-250, the
						// row CreateMeasureL leaves free when openings exist. The printed width is
						// W + 2 × expansion.
						var s5 = new Point(min, -MeasureLOffsetY, 0);
						var s6 = new Point(plus, -MeasureLOffsetY, 0);
						var e5 = new Point(min, bottomY, 0);
						var e6 = new Point(plus, bottomY, 0);
						var measureL = this.CreateMeasureEntity(layerID, e5, e6, s5, s6, ValleLia.Drawing.Text.Alignment.Bottom, wTwice.ToString());

						// 開口番号
						var p5 = new Point(x, -MeasureLOffsetY, 0);
						var t4 = this.CreateTextEntity(layerID, OpeningIndicatorFontSize, 0, ValleLia.Drawing.Text.Alignment.Top, "[" + openingNoStr + "]", p5);

						result.Add(measureL);
						result.Add(t4);
					}
				}
				index--;
				count--;
			}
			return result;
		}

		/// <summary>
		/// 指定無し印を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="lineVector"></param>
		/// <param name="lineStartPoint"></param>
		/// <param name="triangleHight"></param>
		/// <returns></returns>
		private DbEntities CreateBottomEndMark(uint layerID, Point lineVector, Point lineStartPoint, double triangleHight)
		{
			var bottomEndMark = new DbEntities();
			// Line
			var lineLength = BottomEndMarkLineLength;
			var endPoint = lineStartPoint + lineVector * lineLength;
			var line = this.CreateLineEntity(layerID, 1, lineStartPoint, endPoint);
			bottomEndMark.Add(line);

			// Polyline（三角形）
			var points = new PointArray();

			var midPointOfEndMark = lineVector * BottomEndMarkTrianglePosFromLineRightPos;
			var midPos = lineStartPoint + midPointOfEndMark;
			points.Add(midPos);

			// 左上点
			var posTopOfTextTriangleFromMidToLineRight = lineVector.Vertical() * triangleHight;
			var lineRightLeftPosTopX = lineVector * 65;
			var posTopOfTextTriangleLeterStartPos = lineStartPoint + lineRightLeftPosTopX + posTopOfTextTriangleFromMidToLineRight;

			points.Add(posTopOfTextTriangleLeterStartPos);
			// 右上点
			var posIndicateFromfromMidPoint = lineVector.Vertical() * triangleHight;
			var pointOfEndRightX = lineVector * 15;
			var posIndicateFromfromMid = lineStartPoint + pointOfEndRightX + posIndicateFromfromMidPoint;

			points.Add(posIndicateFromfromMid);

			var polyline = this.CreatePolylineEntity(layerID, 1, 0, points, PaintFlags.Paint);
			bottomEndMark.Add(polyline);

			this.Grouping(bottomEndMark);
			return bottomEndMark;
		}

		/// <summary>
		/// 箱チャンバーに切り欠き部の寸法記載を作る
		/// </summary>
		/// <param name="layerID"></param>
		/// <param name="arg"></param>
		/// <param name="haveOpening"></param>
		/// <returns></returns>
		private DbEntities CreateBoxChamberNotchText(uint layerID, FabricateDuctCreateBoxChamberEntityArg arg, bool haveOpening)
		{
			var result = new DbEntities();

			// Nothing is drawn unless S1 or S2 is nonzero.
			if ((Calc.IsNearZero(arg.S1) && Calc.IsNearZero(arg.S2)) == true)
			{
				return result;
			}

			// 開口の有無で位置を変える
			var offsetWBottomEndMarkLength = (haveOpening == false) ? 0 : ((double)MeasureLOffsetY);
			// The text starts below the length dimension and the mark line: 250 + 80 = 330 below
			// the origin without openings, or 580 with them; the S1/S2 line is another 150 lower.
			var offsetWBottomEndMarkLineLength = MeasureLOffsetY + offsetWBottomEndMarkLength + BottomEndMarkLineLength;

			var nameCenter = new Point(0, -offsetWBottomEndMarkLineLength, 0);
			var nameText = CreateTextEntity(layerID, BoxChamberNotchTextFontSize, 0, ValleLia.Drawing.Text.Alignment.LeftTop, "切り欠き面の直部長さ", nameCenter);
			result.Add(nameText);

			var s1s2Pos = offsetWBottomEndMarkLineLength + BoxChamberNotchTextFontSize;
			var s1CenterX = new Point(0, -s1s2Pos, 0);
			var s1 = CreateTextEntity(layerID, BoxChamberNotchTextFontSize, 0, ValleLia.Drawing.Text.Alignment.LeftTop, $"S1:{arg.S1} S2:{arg.S2}", s1CenterX);
			result.Add(s1);

			return result;
		}

		/// <summary>
		/// 直管ダクト図形作図処理
		/// </summary>
		/// <param name="arg"></param>
		/// <param name="unitChartParameter"></param>
		/// <param name="layerReplacedInfo"></param>
		private DbEntities CreateStraightDuctEntities(FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
		{
			var entities = new DbEntities();

			// An invalid record gives an empty collection, yet SetEntitiesToViewport still uses a
			// slot for it.
			if (arg.IsValid() == false)
			{
				return entities;
			}

			// 合成図面の該当するレイヤを探す
			ValleLia.Drawing.Layer layerEntity;
			string searchLayerName = "";
			// The target layer is found by the chart's layer name in the loaded template database,
			// and its ID is translated through layerReplacedInfo to the copy OnStart created in
			// this document. A missing layer also gives an empty result.
			layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);
			if (layerEntity == null)
			{
				return entities;
			}

			// 作図先のレイヤID
			var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

			// 開口なし
			var drawingOpening = new List<Dictionary<string, KeyValuePair<string, string>>>();

			// ダクトの外周を直接作成する
			entities.Add(this.CreateStraightDuct(layerID, arg));

			// L測定部分の図面部分を作る
			entities.Add(this.CreateMeasureL(layerID, arg, drawingOpening));
			// HW測定部分の図面部分を作る
			entities.Add(this.CreateMeasureHW(layerID, arg, drawingOpening));

			// 両端の①②
			entities.Add(this.CreateConnectingPortNumber(layerID, -100, arg));
			return entities;
		}

		/// <summary>
		/// 開口付きの直管ダクト図形作図処理
		/// </summary>
		/// <param name="arg"></param>
		private DbEntities CreateStraightDuctWithOpeningEntities(FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var entities = new DbEntities();

			if (arg.IsValid() == false)
			{
				return entities;
			}

			// 合成図面の該当するレイヤを探す
			ValleLia.Drawing.Layer layerEntity;
			string searchLayerName = "";
			layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);
			if (layerEntity == null)
			{
				return entities;
			}

			// 作図先のレイヤID
			var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

			// ダクトの外周を直接作成する
			entities.Add(this.CreateStraightDuct(layerID, arg));

			// 浸透方式を採用するかどうか
			var isPermeationMethod = false;
			var orientationKeyName = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
			var isTreeDimensional = false;
			// With the trigonometry option off, Back and Bottom are drawn as seen through the
			// duct: their openings are mirrored and drawn with pattern 21. Left is not mirrored
			// here, whereas the chamber and connecting duct versions mirror it too.
			if (!Application.Parameters.GetBoolean(orientationKeyName, true))
			{
				// 背面・下面は逆側から見た図にする
				if (arg.Plane == RectDuctOpeningPlanes.Back || arg.Plane == RectDuctOpeningPlanes.Bottom)
				{
					isTreeDimensional = true;
				}
			}
			isPermeationMethod = isTreeDimensional;

			// 浸透方式の場合は開口の線種を変える
			short patternCode = (isPermeationMethod == true) ? (short)PenPatternPermeationMethod : (short)0;

			if (isTreeDimensional == true)
			{
				// 開口位置を逆側から見た座標に変換する
				var targetPlane = arg.Plane;
				// Mirroring happens before the openings and their dimensions are built because all
				// of them read the same X and Y.
				this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, targetPlane, openingsOnPlane);
			}

			// 開口部を作る
			foreach (var opening in openingsOnPlane)
			{
				entities.Add(this.CreateOpening(layerID, patternCode, opening));
			}

			// 上面図の場合は他の面の開口表示を作る
			if (arg.Plane == RectDuctOpeningPlanes.Top)
			{
				// Only the Top view shows markers for openings on other faces.
				entities.Add(this.CreateOpeningIndicator(layerID, arg));
			}

			// L測定部分の図面部分を作る
			entities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));
			// HW測定部分の図面部分を作る
			entities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

			// 指定無し印を作る
			switch (arg.Plane)
			{
				case RectDuctOpeningPlanes.Front :
				case RectDuctOpeningPlanes.Back  :
					bool isBack;
					// Only Front and Back views get the mark, at x=-290. A Back view seen from
					// outside puts it on the top edge (y=WH) with the triangle on the other side;
					// every other case uses y=0.
					if ((isPermeationMethod == false) && (arg.Plane == RectDuctOpeningPlanes.Back))
					{
						isBack = true;
					}
					else
					{
						isBack = false;
					}
					var originYPos = (isBack == true) ? arg.WH : 0;
					var bottomEndMarkPos = new Point(-290, originYPos, 0);
					double end;
					if (isBack == true)
					{
						end = -43.28;
					}
					else
					{
						end = 43.82;
					}
					var vector = -Point.XVector;
					entities.Add(this.CreateBottomEndMark(layerID, vector, bottomEndMarkPos, end));

					break;
			}

			// 両端の①②
			entities.Add(this.CreateConnectingPortNumber(layerID, -100, arg));

			return entities;
		}

		/// <summary>
		/// 箱チャンバー図形作図処理
		/// </summary>
		/// <param name="argBase"></param>
		/// <param name="unitChartParameter"></param>
		/// <param name="layerReplacedInfo"></param>
		private DbEntities CreateBoxChamberEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
		{
			var entities = new DbEntities();
			var arg = argBase as FabricateDuctCreateBoxChamberEntityArg;

			// The cast fails for an argument that is not a box or chamber, which returns an empty
			// collection just like an invalid record.
			if (arg != null && arg.IsValid() == true)
			{
				// 合成図面の該当するレイヤを探す
				ValleLia.Drawing.Layer layerEntity ;
				string searchLayerName = "";
				layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);

				if (layerEntity == null)
				{
					return entities;
				}
				var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

				// 外周を直接作成する
				entities.Add(this.CreateBoxChamber(layerID, arg));

				// 開口なし
				var drawingOpening = new List<Dictionary<string, KeyValuePair<string, string>>>();

				// L測定部分の図面部分を作る
				entities.Add(this.CreateMeasureL(layerID, arg, drawingOpening));
				// HW測定部分の図面部分を作る
				entities.Add(this.CreateMeasureHW(layerID, arg, drawingOpening));

				// Without openings only the Top view exists, and its notch text is placed as for
				// no openings.
				if (arg.Plane == RectDuctOpeningPlanes.Top)
				{
					// 箱チャンバーの切り欠きのテキストを作る
					entities.Add(this.CreateBoxChamberNotchText(layerID, arg, false));
				}
			}
			return entities;
		}

		/// <summary>
		/// 開口付きの箱チャンバー図形作図処理
		/// </summary>
		/// <param name="argBase"></param>
		/// <param name="unitChartParameter"></param>
		/// <param name="layerReplacedInfo"></param>
		/// <param name="openingsOnPlane"></param>
		private DbEntities CreateBoxChamberWithOpeningEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var entities = new DbEntities();
			var arg = argBase as FabricateDuctCreateBoxChamberEntityArg;

			if (arg != null && arg.IsValid() == true)
			{
				// 合成図面の該当するレイヤを探す
				ValleLia.Drawing.Layer layerEntity;
				string searchLayerName = "";
				layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);

				if (layerEntity == null)
				{
					return entities;
				}
				var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

				// 外周を直接作成する
				entities.Add(this.CreateBoxChamber(layerID, arg));

				// 浸透方式かどうか
				var isPermeationMethod = false;

				var orientationKeyName = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
				var isTreeDimensional = false;
				// With the option off, Back, Bottom and Left are mirrored and drawn with the
				// pattern.
				if (!Application.Parameters.GetBoolean(orientationKeyName, true))
				{
					// 背面・下面・左面は逆側から見た図にする
					if (arg.Plane == RectDuctOpeningPlanes.Back || arg.Plane == RectDuctOpeningPlanes.Bottom || arg.Plane == RectDuctOpeningPlanes.Left)
					{
						isTreeDimensional = true;
					}
				}

				isPermeationMethod = isTreeDimensional;

				// 浸透方式の場合は開口の線種を変える
				short patternCode = (isPermeationMethod == true) ? (short)PenPatternPermeationMethod : (short)0;

				if (isTreeDimensional == true)
				{
					// 開口位置を逆側から見た座標に変換する
					var targetPlane = arg.Plane;
					this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, targetPlane, openingsOnPlane);
				}

				foreach (var opening in openingsOnPlane)
				{
					// 開口部を作る
					entities.Add(this.CreateOpening(layerID, patternCode, opening));
				}

				// 上面図の場合は他の面の開口表示を作る
				if (arg.Plane == RectDuctOpeningPlanes.Top)
				{
					entities.Add(this.CreateOpeningIndicator(layerID, arg));
				}

				// L測定部分の図面部分を作る
				entities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));
				// HW測定部分の図面部分を作る
				entities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

				// 指定無し印を作る
				switch (arg.Plane)
				{
					// Every face except Top and Bottom gets the mark at x=0, on the top edge only
					// for an unmirrored Back view.
					case RectDuctOpeningPlanes.Top   : break;
					case RectDuctOpeningPlanes.Front :
					case RectDuctOpeningPlanes.Back  :
					case RectDuctOpeningPlanes.Right :
					case RectDuctOpeningPlanes.Left  :
						bool isBack;
						if ((isTreeDimensional == false) && (arg.Plane == RectDuctOpeningPlanes.Back))
						{
							isBack = true;
						}
						else
						{
							isBack = false;
						}
						var originYPos = (isBack == true) ? arg.WH : 0;
						var bottomEndMarkPos = new Point(0, originYPos, 0);
						double end = 0;
						if (isBack == true)
						{
							end = -43.28;
						}
						else
						{
							end = 43.82;
						}
						var vector = -Point.XVector;
						entities.Add(this.CreateBottomEndMark(layerID, vector, bottomEndMarkPos, end));
						break;
				}

				// 箱チャンバーに切り欠き部の寸法記載を作る
				if (arg.Plane == RectDuctOpeningPlanes.Top)
				{
					bool haveOpening;
					// haveOpening moves the notch text down by 250 to clear the lower length
					// dimension.
					if (openingsOnPlane.Count > 0)
					{
						haveOpening = true;
					}
					else
					{
						haveOpening = false;
					}
					entities.Add(this.CreateBoxChamberNotchText(layerID, arg, haveOpening));
				}
			}
			return entities;
		}

		/// <summary>
		/// 接続ダクト図形作図処理
		/// </summary>
		/// <param name="argBase"></param>
		/// <param name="unitChartParameter"></param>
		/// <param name="layerReplacedInfo"></param>
		private DbEntities CreateConnectingDuctEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
		{
			var entities = new DbEntities();
			var arg = argBase as FabricateDuctCreateConnectingDuctEntityArg;

			if (arg != null && arg.IsValid() == true)
			{
				// 合成図面の該当するレイヤを探す
				ValleLia.Drawing.Layer layerEntity;
				string searchLayerName = "";
				layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);

				if (layerEntity == null)
				{
					return entities;
				}

				// SetAbs must run before CreateMeasureConnectingDuctL, which reads IsO1Abs and
				// IsO2Abs.
				arg.SetAbs(unitChartParameter);
				var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

				// 外周を直接作成する
				entities.Add(this.CreateConnectingDuct(layerID, arg));

				// 開口なし
				var drawingOpening = new List<Dictionary<string, KeyValuePair<string, string>>>();

				// L測定部分の図面部分を作る
				entities.Add(this.CreateMeasureConnectingDuctL(layerID, arg, drawingOpening));
				// HW測定部分の図面部分を作る
				entities.Add(this.CreateMeasureConnectingDuctHW(layerID, arg, drawingOpening));
			}
			return entities;
		}

		/// <summary>
		/// 開口付きの接続ダクト図形作図処理
		/// </summary>
		/// <param name="argBase"></param>
		/// <param name="unitChartParameter"></param>
		/// <param name="layerReplacedInfo"></param>
		/// <param name="openingsOnPlane"></param>
		private DbEntities CreateConnectingDuctWithOpeningEntities(FabricateDuctCreateEntityArg argBase, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			var entities = new DbEntities();
			var arg = argBase as FabricateDuctCreateConnectingDuctEntityArg;

			if (arg != null && arg.IsValid() == true)
			{
				// 合成図面の該当するレイヤを探す
				ValleLia.Drawing.Layer layerEntity;
				string searchLayerName = "";
				layerEntity = loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, searchLayerName);
				if (layerEntity == null)
				{
					return entities;
				}
				arg.SetAbs(unitChartParameter);
				var layerID = layerReplacedInfo.GetNewID(layerEntity.ID);

				// 外周を直接作成する
				entities.Add(this.CreateConnectingDuct(layerID, arg));

				// 浸透方式かどうか
				var isPermeationMethod = false;

				var orientationKeyName = "Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry";
				var isTreeDimensional = false;
				if (!Application.Parameters.GetBoolean(orientationKeyName, true))
				{
					// 背面・下面・左面は逆側から見た図にする
					if (arg.Plane == RectDuctOpeningPlanes.Back || arg.Plane == RectDuctOpeningPlanes.Bottom || arg.Plane == RectDuctOpeningPlanes.Left)
					{
						isTreeDimensional = true;
					}
				}

				isPermeationMethod = isTreeDimensional;

				// 浸透方式の場合は開口の線種を変える
				short patternCode = (isPermeationMethod == true) ? (short)PenPatternPermeationMethod : (short)0;

				if (isTreeDimensional == true)
				{
					// 開口位置を逆側から見た座標に変換する
					var targetPlane = arg.Plane;
					this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, targetPlane, openingsOnPlane);
				}

				foreach (var opening in openingsOnPlane)
				{
					// 開口部を作る
					entities.Add(this.CreateOpening(layerID, patternCode, opening));
				}

				// 上面図の場合は他の面の開口表示を作る
				if (arg.Plane == RectDuctOpeningPlanes.Top)
				{
					entities.Add(this.CreateOpeningIndicator(layerID, arg));
				}

				// L測定部分の図面部分を作る
				entities.Add(this.CreateMeasureConnectingDuctL(layerID, arg, openingsOnPlane));
				// HW測定部分の図面部分を作る
				entities.Add(this.CreateMeasureConnectingDuctHW(layerID, arg, openingsOnPlane));

				// 指定無し印を作る
				switch (arg.Plane)
				{
					case RectDuctOpeningPlanes.Top   : break;
					case RectDuctOpeningPlanes.Front :
					case RectDuctOpeningPlanes.Back  :
					case RectDuctOpeningPlanes.Right :
					case RectDuctOpeningPlanes.Left  :
						bool isBack;
						if ((isTreeDimensional == false) && (arg.Plane == RectDuctOpeningPlanes.Back))
						{
							isBack = true;
						}
						else
						{
							isBack = false;
						}
						var originYPos = (isBack == true) ? arg.WH : 0;
						var bottomEndMarkPos = new Point(0, originYPos, 0);
						double end = 0;
						if (isBack == true)
						{
							end = -43.28;
						}
						else
						{
							end = 43.82;
						}
						var vector = -Point.XVector;
						entities.Add(this.CreateBottomEndMark(layerID, vector, bottomEndMarkPos, end));
						break;
				}
			}
			return entities;
		}

		#endregion メインの図面生成処理

		#region 図面ロード処理

		/// <summary>
		/// 合成図面の指定レイヤの図形をコピーする
		/// </summary>
		/// <param name="unitChartLayerName"></param>
		/// <param name="layerReplacedInfo"></param>
		private DbEntities CopyEntities(string unitChartLayerName, ReplacedInformation layerReplacedInfo)
		{
			var result = new DbEntities();

			// Copies every figure on each loaded layer whose name matches exactly; several layers
			// with the same name add to one result. layerID is set for
			// FindEntitiesCallbackUnitChartLayer before each search.
			foreach (var layer in loadDatabase.Layers.LayerCollection)
			{
				if (layer.Name != unitChartLayerName)
				{
					continue;
				}

				// このレイヤに配置されている図形を探す
				layerID = layer.ID;
				var entities = loadDatabase.FindEntities(this.FindEntitiesCallbackUnitChartLayer);
				if(entities.Count == 0)
				{
					continue;
				}

				// 取ってきた図形を作図先のレイヤに置き換え、グループは新規の番号にする
				var replaceInfo = new ReplacedInformation();
				// Copies land on the translated layer and get new group IDs from GetNewGroupID, so
				// repeated copies of the same template layer do not share groups.
				replaceInfo.ReplaceLayer = true;
				replaceInfo.ReplaceGroup = true;
				replaceInfo.DefaultLayer = layerReplacedInfo.GetNewID(layer.ID);
				var groupIDs = entities.GetGroupIDs(false);

				foreach (var groupID in groupIDs)
				{
					replaceInfo.SetNewID(groupID, GetNewGroupID());
				}

				var e = CreateEntities(entities, replaceInfo);
				result.Add(e);
			}
			return result;
		}

		/// <summary>
		/// テンプレート表示枠数をカウントして返す
		/// </summary>
		/// <param name="layoutID"></param>
		/// <returns></returns>
		private int GetTemplateViewportCount(uint layoutID)
		{
			// Counts the template layout's viewports whose names start with "Template"; this count
			// is how many records one output layout holds.
			var templateViewportCount = 0;
			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				if (viewport.LayoutID == layoutID)
				{
					if (viewport.Name.StartsWith("Template"))
					{
						templateViewportCount++;
					}
				}
			}
			return templateViewportCount;
		}

		/// <summary>
		/// 指定した番号名称のビューポートを取得する
		/// </summary>
		/// <param name="layoutID"></param>
		/// <param name="chartNo"></param>
		/// <returns></returns>
		private Viewport GetViewport(uint layoutID, int chartNo)
		{
			// Matches "Template" plus the slot number exactly, so slot 2 finds "Template2";
			// returns null when the layout has no such viewport.
			string templateViewportFindName = "Template" + chartNo.ToString();
			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				if (viewport.LayoutID != layoutID)
				{
					continue;
				}
				if (viewport.Name != templateViewportFindName)
				{
					continue;
				}
				return viewport;
			}
			return null;
		}

		/// <summary>
		/// パラメータファイルとテンプレート図面を読み込む
		/// </summary>
		/// <returns></returns>
		private bool LoadFile()
		{
			// Both files come from the application's Templates directory. The parameter workbook
			// loads first, and its failure stops before the drawing template is read.
			this.fabricateDuctParameters = new FabricateDuctParameters();
			// パラメータファイルの名称
			var exportExcelParameterFileName = "FabricateDuctParameters.xlsx";
			if (!this.fabricateDuctParameters.LoadXlsx(Application.Directories.Templates + exportExcelParameterFileName))
			{
				return false;
			}

			// 図面ひな形の名称
			var loadRebFileName = "FabricateDuctFigures.reb";
			var filePath = Application.Directories.Templates + loadRebFileName;
			var database = LoadDatabase(filePath);
			// loadDatabase is assigned even when it is null; OnStart then ends the command.
			loadDatabase = database;
			if (database != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 図面ファイルを読み込む
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		private Database LoadDatabase(string filePath)
		{
			// Returns null when the file is missing, CompositeLoad reports failure, or any
			// exception occurs; the error text is shown only in debug mode. The stream is opened
			// read-only with read sharing and is closed in finally whether or not loading
			// succeeded.
			Database database = null;
			FileStream file = null;
			try
			{
				if (File.Exists(filePath) == true)
				{
					var fileInfo = new FileInfo(filePath);
					file = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (file != null)
					{
						// The database is created without a document and serves only as a source
						// to copy layers and figures from.
						database = new Database((Document)null);
						if (!database.CompositeLoad(file, "合成図面の読み込み"))
						{
							database = null;
						}
					}
				}
			}
			catch (Exception everyException)
			{
				database = null;
				if (Application.Debug == true)
				{
					Application.Message.Error(everyException.Message);
				}
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}
			return database;
		}

		#endregion 図面ロード処理

		#region CSV作成処理

		/// <summary>
		/// Collects template-layout texts that can become CSV columns: two or three leading stars,
		/// then a non-star, ending either in a non-digit or in a "1" not preceded by a digit.
		/// "**材料1" and "**材料" qualify; "**材料2" and "**[a][b]11" do not. So only slot-1 and
		/// unnumbered words become columns.
		/// </summary>
		private List<string> CreateCsvKeywordList(uint templateLayoutID)
		{
			var result = new List<string>();

			// 「**」または「***」で始まり、数字以外か、直前が数字でない「1」で終わる予約語
			var addableRegex = new Regex(@"^(\*{2,3})([^*].*((?<![0-9])[1]|[^0-9]))$");

			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				if (text.LayoutID != templateLayoutID)
				{
					continue;
				}
				var match = addableRegex.Match(text.StringFormat);
				// A successful match always has four groups, so the count test passes whenever
				// Success does.
				if (match.Success && match.Groups.Count >= 3)
				{
					result.Add(text.StringFormat);
				}
			}
			return result;
		}

		/// <summary>
		/// CSVを作成する
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="entitiesBySameLayout"></param>
		/// <param name="csvKeywordList"></param>
		/// <returns></returns>
		private bool CreateCSV(string filePath, List<List<RectDuctExportValue>> entitiesBySameLayout, List<string> csvKeywordList)
		{
			// An empty path returns false without writing anything.
			if (string.IsNullOrEmpty(filePath) == true)
			{
				return false;
			}

			// Sorting with FabricateDuctCsvComparer puts "***" keywords first, then unnumbered
			// words, then slot-1 words.
			csvKeywordList.Sort(new FabricateDuctCsvComparer());
			try
			{
				var csvDocument = new CSVDocument();
				var csvValues = new List<string>();
				for (int keyNo = 0; keyNo < csvKeywordList.Count; keyNo++)
				{
					// 末尾の表示枠番号を外し、見出しは先頭の「*」も外す
					var trimmedKeyword = csvKeywordList[keyNo].TrimEnd('1');
					// The header drops trailing "1"s and leading stars ("**材料1" gives "材料"), while
					// the list keeps the stars ("**材料") so that ConvertReservedWord with an empty
					// slot number matches it.
					csvValues.Add(trimmedKeyword.TrimStart('*'));
					csvKeywordList[keyNo] = trimmedKeyword;
				}
				csvDocument.AddLine(csvValues);

				foreach (var fabricateDuctExportValueAreSameLayout in entitiesBySameLayout)
				{
					foreach (var fabricateDuctExportValue in fabricateDuctExportValueAreSameLayout)
					{
						// 角ダクトごとに1行を作る
						var values = new List<string>();

						foreach (var propertyStr in csvKeywordList)
						{
							// Each record gives one row, and a word the converter leaves unchanged
							// becomes an empty cell.
							var convertedPropertyValue = ConvertReservedWord(fabricateDuctExportValue, propertyStr, "", RectDuctOpeningPlanes.None);
							if(convertedPropertyValue == propertyStr)
							{
								convertedPropertyValue = "";
							}
							// 数量は先頭の「×」を外す
							if(propertyStr == "**数量")
							{
								// The quantity cell drops the leading "×" that ConvertReservedWord
								// adds, so "×3" becomes "3".
								convertedPropertyValue = convertedPropertyValue.Substring(1);
							}
							values.Add(convertedPropertyValue);
						}

						csvDocument.AddLine(values);
					}
				}

				// Shift_JIS
				System.Text.Encoding textEncode;
				// isShiftJIS, from the command arguments, selects Shift_JIS; otherwise UTF-8 is
				// used.
				if (isShiftJIS == true)
				{
					// The "shift_jis" encoding must be available on the platform; any failure
					// while writing returns false.
					textEncode = System.Text.Encoding.GetEncoding("shift_jis");
				}
				else
				{
					textEncode = System.Text.Encoding.UTF8;
				}

				csvDocument.Save(filePath, textEncode);
			}
			catch (Exception)
			{
				// Any exception while building or saving is caught and returned as false, and
				// OnStart then shows an error message.
				return false;
			}
			return true;
		}

		/// <summary>
		/// 角ダクトExcelの行を同じレイアウトに出力するものごとにリストを分ける
		/// </summary>
		/// <param name="fabricateDuctExportValueList"></param>
		/// <returns></returns>
		private List<List<RectDuctExportValue>> SortEntitiesBySameLayout(List<RectDuctExportValue> fabricateDuctExportValueList)
		{
			// Groups records that can share one output layout: records match when their system
			// name and the values behind every unnumbered table keyword agree.
			var result = new List<List<RectDuctExportValue>>();

			// Texts are searched across the whole document. When there are none, the result is
			// empty and OnStart draws nothing.
			DbEntities newEntities = this.FindEntities(typeof(Text));

			if (newEntities.Count == 0)
			{
				return result;
			}

			// 「**」で始まり数字以外で終わる予約語
			var regex = new Regex(@"^\*\*[^*].*[^0-9]$");
			// 比較に使うキーの一覧
			var matchKeyList = new List<string>();
			foreach (DbEntity item in newEntities)
			{
				var newEntitiesData = item as Text;
				if (newEntitiesData == null)
				{
					continue;
				}
				// Only "**" words ending in a non-digit count, meaning layout-wide cells such as
				// "**材料" rather than per-slot ones like "**材料1".
				if (!regex.Match(newEntitiesData.StringFormat).Success)
				{
					continue;
				}

				// 「**[」で始まらない場合は「**」を外す
				var keyWordStr = newEntitiesData.StringFormat;
				if (keyWordStr.StartsWith("**[") == false)
				{
					// Plain words drop their "**" to match Methods keys ("**材料" gives "材料"), while
					// "**[a][b]" words keep it because Properties are keyed that way.
					keyWordStr = keyWordStr.Replace("**", "");
				}
				matchKeyList.Add(keyWordStr);
			}

			// 角ダクトごとの比較キーの一覧
			var valuesOnSortKeyList = new List<FabricateDuctExportValueSortKey>();

			foreach (var fabricateDuctExportValue in fabricateDuctExportValueList)
			{
				var valueOnSortKey = new FabricateDuctExportValueSortKey();
				valueOnSortKey.Add(fabricateDuctExportValue.Systematics["系統名"]);

				// キーの値を取ってくる
				foreach (var key in matchKeyList)
				{
					// A keyword found in Methods contributes its Key, one found in Properties
					// contributes its value, and one found in neither contributes nothing.
					if (fabricateDuctExportValue.Methods.ContainsKey(key))
					{
						var method = fabricateDuctExportValue.Methods[key];
						valueOnSortKey.Add(method.Key);
					}
					if (fabricateDuctExportValue.Properties.ContainsKey(key))
					{
						valueOnSortKey.Add(fabricateDuctExportValue.Properties[key]);
					}
				}

				// IndexOf compares sort keys by equality. The first record with a new key opens a
				// new list, so groups keep the order in which their keys first appear.
				int index = valuesOnSortKeyList.IndexOf(valueOnSortKey);
				// リストに存在するかどうか
				if (index == -1)
				{
					valuesOnSortKeyList.Add(valueOnSortKey);
					result.Add(new List<RectDuctExportValue>());
					index = valuesOnSortKeyList.Count - 1;
				}
				result[index].Add(fabricateDuctExportValue);
			}
			return result;
		}

		/// <summary>
		/// 同じ内容の角ダクトを一つにまとめて数量を設定する
		/// </summary>
		/// <param name="exportValues"></param>
		/// <returns></returns>
		private List<List<RectDuctExportValue>> UnionSameViewportTableText(List<List<RectDuctExportValue>> exportValues)
		{
			// Within each layout group, later records equal to an earlier one are removed and
			// counted into its "**数量" property, and the kept record stays at its first position.
			// For [A, B, A2, A3] where A2 and A3 equal A, A gets 3, B gets 1, and the list becomes
			// [A, B].
			foreach (var values in exportValues)
			{
				for (int index = 0; index < values.Count; index++)
				{
					var existsValue = values[index];
					int count = 1;
					for (int valueIndex = index + 1; valueIndex < values.Count; valueIndex++)
					{
						if (existsValue.Equals(values[valueIndex]))
						{
							count++;
							values.RemoveAt(valueIndex);
							// The index steps back after RemoveAt so the element shifted into this
							// position is compared as well.
							valueIndex--;
						}
					}
					existsValue.Properties["**数量"] = count.ToString();
				}
			}

			return exportValues;
		}

		#endregion CSV作成処理

		#region 後処理

		/// <summary>
		/// 存在しない表示枠に属する図形を削除する
		/// </summary>
		private void DeleteUnusedEntitiesInPrivateViewport()
		{
			// Runs after OnStart's per-layout DeleteUnusedViewport calls have removed the empty
			// slots, so the viewport names passed in cover only the viewports that were kept.
			var delEntities = this.FindEntities(new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));
			if (delEntities.Count > 0)
			{
				this.DeleteEntities(delEntities);
			}
		}

		/// <summary>
		/// テンプレートのレイアウトグループを表示順で一番後ろにする
		/// </summary>
		private void MoveTemplateLayoutGroupBack()
		{
			// Without a layout order entity, nothing changes.
			var layoutOrder = (LayoutOrder)FindEntity(typeof(LayoutOrder));
			if (layoutOrder == null)
			{
				return;
			}

			var order = layoutOrder.GroupOrder;
			// 新しい表示順を作る
			var newOrder = new List<string>();
			// Rebuilds the group order with every "Template" entry removed and a single one
			// appended at the end, then re-sorts. "Template" is appended even if it was not listed
			// before.
			for (int i = 0; i < order.Length; i++)
			{
				if (order[i] != "Template")
				{
					newOrder.Add(order[i]);
				}
			}
			newOrder.Add("Template");
			layoutOrder.GroupOrder = newOrder.ToArray();
			layoutOrder.Sort(true);
		}

		/// <summary>
		/// テンプレートのレイアウトの取得
		/// </summary>
		/// <returns></returns>
		private Layout GetTemplateLayout()
		{
			// Returns the first layout named exactly "Template", or null, which OnStart reports as
			// an error.
			foreach (Layout layout in this.get_Entities(typeof(Layout)))
			{
				if (layout.Name == "Template")
				{
					return layout;
				}
			}
			return null;
		}
		#endregion

		#region メッセージ
		/// <summary>
		/// Debug helper that lists the missing parameter names, separated by commas, after the
		/// "name-number" system label; a null or empty list prints nothing.
		/// </summary>
		private void DispMessage_NonExistentParameters(RectDuctExportValue fabricateDuctExportValue, List<string> nonExistentParameters)
		{
			if (nonExistentParameters == null || nonExistentParameters.Count == 0)
			{
				return;
			}

			var systematicName = fabricateDuctExportValue.Systematics["系統名"];
			var systematicNo = fabricateDuctExportValue.Systematics["番号"];
			var fabricateDuctLayerName = systematicName + "-" + systematicNo;
			var mesasge = "系統[" + fabricateDuctLayerName + "]　次のパラメータがリンクファイルに存在しません。　[";
			var paramStr = "";
			foreach (var value in nonExistentParameters)
			{
				if (string.IsNullOrEmpty(paramStr) == false)
				{
					paramStr += ",";
				}
				paramStr += value;
			}
			mesasge += paramStr;
			mesasge += "]";
			Application.Message.Debug(mesasge);
		}

		/// <summary>
		/// Debug helper that places the source layer name at the viewport's lower-left corner in
		/// model units. Size divided by scale gives the model extent: width 100 at scale 0.01
		/// covers 10000 units, so X moves left by 5000. The text goes on the layer mapped from the
		/// layerID field last set by CopyEntities and is tied to the viewport by name.
		/// </summary>
		private void DispMessage_LayerNameOfDuctFigures(Viewport viewport, string unitChartLayerName, ReplacedInformation layerReplacedInfo)
		{
			if (viewport != null)
			{
				var pos = viewport.Center;
				pos.X -= viewport.SizeWidth / viewport.Scale * 0.5;
				pos.Y -= viewport.SizeHeight / viewport.Scale * 0.5;
				var textEntity = this.CreateTextEntity(layerReplacedInfo.GetNewID(this.layerID), 100, 0, ValleLia.Drawing.Text.Alignment.LeftBottom, unitChartLayerName, pos);
				textEntity.ViewportName = viewport.Name;
			}
		}
		#endregion
	}
}
