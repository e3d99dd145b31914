/*
 * Answers a named parameter query for a pipe as a string through one long chain of name tests,
 * writing the answer into value and reporting whether the name was handled. A first group of keys
 * (heights, lengths, weight, outside size, purpose code and a few others) is answered before the
 * base class is asked. Any other name goes to the base class, and only when the base class
 * declines are the pipe-specific keys tried. Geometric answers come from the two chained
 * connection items (ends 1 and 2), the start and end points and floor-relative heights, and some
 * keys read numbers from brackets in the name. Several keys call GetParameter again with a simpler
 * key, so renaming or changing one key can change others.
 */
using System;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    // 流体配管を表すクラス
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
		#region パラメータ
		/// <summary>
		/// 文字列で指定されたパラメータから値を取得する。
		/// 配管固有の引数取得もサポートする。
		/// </summary>
		/// <param name="name">取得するパラメータ名</param>
		/// <param name="value">取得したパラメータの値</param>
		/// <returns>取得できたらtrue</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Holds the key as returned by StringConvert.GetParameterName; most branches compare
			// cmd, and those that also read bracketed numbers from name still test cmd for the key
			// itself, so their match depends on that call. Branches that test name directly need
			// the full text to match.
			string cmd;		// パラメータ名

			// 高さの取得が指定された
			// 接続アイテム1の中心点の高さ
			cmd = StringConvert.GetParameterName(name);
			// Centre height at a point along the pipe. The point starts at item 1's centre and,
			// when item 2 exists, is interpolated toward item 2's centre. For example, centres at
			// Z 3000 and 3400 with rate 0.5 give Z 3200, which is then made floor-relative and
			// rounded by Calc.RoundEntity.
			if (cmd == "Height" || cmd == "CenterHeight" || cmd == "Height_Meter")
			{
				// 接続アイテム1の取得
				ChainedItem item1 = get_ChainedItem(1);

				// With no item 1 the branch still returns true but leaves value as the caller
				// passed it, so the caller sees success without a height.
				if (item1 != null)
				{
					Point height = item1.CenterPoint;

					// 接続アイテム2がある場合は中央の高さを取得する
					if (get_ChainedItem(2) != null )
					{
						// The first bracketed number in name is the interpolation rate; 0 keeps
						// item 1's centre and 1 reaches item 2's centre. The same call with 1
						// reads the second number, as in the OnLineRidge keys near the end.
						double rate = StringConvert.GetParameterBracketToDouble(name, 0);
						Point base2Point = get_ChainedItem(2).CenterPoint;
						height = Line.Lerp(item1.CenterPoint, base2Point, rate);
					}

					// The height is taken relative to the floor named by BaseFloorName, while the
					// per-end keys further down use BaseFloorName1 or BaseFloorName2.
					double rawHeight = GetReviceHeightFromFloor(height.Z, BaseFloorName);
					if (cmd == "Height_Meter")
					{
						// メーター表示なら0.001をかける
						double roundHeight = Calc.RoundEntity(rawHeight);
						// Rounding happens before scaling, so a rounded 3200 is returned as 3.2;
						// the other path returns the same rounded number without scaling.
						value = (roundHeight * 0.001).ToString();
					}
					else
					{
						// 高さを0.1でまるめる
						double roundHeight = Calc.RoundEntity(rawHeight);
						value = roundHeight.ToString();
					}
				}
				return true;
			}
			else if (cmd == "BaseFloorName")
			{
				// 基準階を返す
				value = BaseFloorName;
				return true;
			}

			// Each length key maps onto one length property, and several names share a property:
			// LengthRealLines, BendLengthRealLines and FakedLengthRealLines all return
			// BendLengthRealLines. A change to that property therefore changes every alias. The
			// _Meter variants multiply by 0.001 without rounding first.
			if (cmd == "Length")
			{
				// 接続位置間の直線距離
				value = Length.ToString();
				// GC.KeepAlive keeps this instance reachable up to this point. It has no effect on
				// value or on the returned flag, and it is repeated on most exits of the method.
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthRealLines")
			{
				// 加工材を考慮した長さ
				value = BendLengthRealLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthCenterLines")
			{
				// 継手を考慮した長さ
				value = BendLengthCenterLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "ModuleLengthCenterLines")
			{
				// モジュールを考慮した長さ
				value = ModuleBendLengthCenterLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthRealLines_NoFake")
			{
				// 加工材を考慮した長さ、端点補正なし
				value = BendLengthRealLines_NoFake.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthCenterLines_NoFake")
			{
				// 継手を考慮した長さ、端点補正なし
				value = BendLengthCenterLines_NoFake.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthCenterLines_NoFakeWithoutPacking")
			{
				// 継手を考慮した長さ、端点補正なし
				// エンティティの詰め物を作図しないパターン
				value = BendLengthCenterLines_NoFakeWithoutPacking.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthRealLines_Meter")
			{
				// 加工材を考慮した長さ
				value = (BendLengthRealLines * 0.001).ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "LengthCenterLines_Meter")
			{
				// 継手を考慮した長さ
				value = (BendLengthCenterLines * 0.001).ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthRealLines")
			{
				// 加工材を考慮した長さ
				value = BendLengthRealLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthCenterLines")
			{
				// 継手を考慮した長さ
				value = BendLengthCenterLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthCenterLinesWithoutPacking")
			{
				// 継手を考慮した長さ(詰め物を除く)
				value = BendLengthCenterLinesWithoutPacking.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthCenterLinesToFlange")
			{
				// フランジ間の配管長

				value = BendLengthCenterLinesToFlange.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthRealLines_NoFake")
			{
				// 加工材を考慮した長さ、端点補正なし
				value = BendLengthRealLines_NoFake.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendLengthCenterLines_NoFake")
			{
				// 継手を考慮した長さ、端点補正なし
				value = BendLengthCenterLines_NoFake.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendPartLengthRealLines")
			{
				// 折れ部の加工材を考慮した長さ

				if (this.HaveFakedLength())
				{
					// When the pipe has a faked length, both bend-part keys and the module variant
					// return FakeRatioLength instead of a measured length.
					value = FakeRatioLength.ToString();
				}
				else
				{
					// Without a faked length this key reads LengthRealLines, not the
					// BendLengthRealLines property used by the plain length keys above.
					value = LengthRealLines.ToString();
				}
					
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "BendPartLengthCenterLines")
			{
				// 折れ部の継手を考慮した長さ
				if (this.HaveFakedLength())
				{
					value = FakeRatioLength.ToString();
				}
				else
				{
					// Starts from LengthCenterLines. When IsCenterLengthBendByRealLength holds,
					// the value is passed through GetPolyPipeCenterLengthMinusBendConnect.
					// ModuleBendPartLengthCenterLines below applies the same step to
					// ModuleLengthCenterLines.
					double lengthCenter = LengthCenterLines;
					// 2021.02.06 
					// ポリラインダクトは本数が0の時は展開長基準で長さを算出
					if (this.IsCenterLengthBendByRealLength())
					{
						lengthCenter = GetPolyPipeCenterLengthMinusBendConnect(lengthCenter);
					}
					value = lengthCenter.ToString();
				}
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "ModuleBendPartLengthCenterLines")
			{
				// 折れ部のモジュールを考慮した長さ
				if (this.HaveFakedLength())
				{
					value = FakeRatioLength.ToString();
				}
				else
				{
					double lengthModule = ModuleLengthCenterLines;
					// 2021.02.06 
					// ポリラインダクトは本数が0の時は展開長基準で長さを算出
					if (this.IsCenterLengthBendByRealLength())
					{
						lengthModule = GetPolyPipeCenterLengthMinusBendConnect(lengthModule);
					}
					value = lengthModule.ToString();
				}
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "FakedLengthRealLines")
			{
				// 端部補正された長さと加工材を考慮した長さは同じ
				value = BendLengthRealLines.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (cmd == "PurposeCode")
			{
				// 用途コードを取得する
				value = GetPurposeCode();
				return true;
			}
			else if (GetParameterNameWithoutUnit(name) == "単位重量")
			{
				// 単位重量の取得
				value = UnitWeight.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (name == "重量[kg]")
			{
				// 重量の取得＝長さ展開長と単位重量の積、長さはメーター表示
				String aText = null;
				if (GetParameter("LengthRealLines", ref aText))
				{
					double length = StringConvert.ToDouble(aText);
					// The length is multiplied by UnitWeight, divided by MaxPaperMarkSize and
					// passed to Calc.RoundUp with 2. If the recursive call reports failure, the
					// branch returns false and value is left untouched.
					value = Calc.RoundUp((UnitWeight * length / MaxPaperMarkSize), 2).ToString();
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			else if (name == "AggregateUnit")
			{
				// AggregateUnit is a fixed text and does not depend on the pipe.
				value = "mm";
				GC.KeepAlive(this);
				return true;
			}
			else if (GetParameterNameWithoutUnit(name) == "外径")
			{

				// 2014.07.16 
				// プロパティ取得の項目は数増やしすぎると取得に時間がかかるため
				// 径の取得はGetParameterの規定処理に移しサイズ項目は内径外径の取得を廃止

				// 2012.07.25 ポリ管サイズは外径寸法取得	
				if (IsPolygonCardboardDuct())
				{
					// An answer from item 1's Size.Outside needs three things: a polygon cardboard
					// duct, an item 1, and a Size on that item. Every other case, including a
					// missing item or size, takes the base class result.
					ChainedItem item = this.get_ChainedItem(1);
					if (item != null)
					{
						Size size = item.Size;
						if (size != null)
						{
							// 外形サイズを返す
							value = size.Outside.ToString();
							GC.KeepAlive(this);
							return true;
						}
					}

				}
				// This key never reaches the pipe-specific keys below; whatever the base class
				// returns, true or false, is final.
				return base.GetParameter(name, ref value);
			}
			else if (base.GetParameter(name, ref value) ==true)
			{
				// 共通規定処理で取得できた
				return true;
			}

			// 以下は配管固有項目を返す

			value = "";
			// This point is reached only when the base class could not answer, so a name the base
			// class handles never gets a pipe-specific meaning from the keys below. value has just
			// been reset to empty, so a branch that finds no item leaves an empty string and the
			// method still returns true at the end.
			if (name == "Pipe_Gas" || name == "Pipe_InGas")
			{
				// 未定義の場合は単位無しの文字を返す
				if (this.UnfixedSize == true)
				{
					// An unfixed size returns UnfixedSizeText instead of a number. Pipe_2W through
					// CableOutSize below have no such check and read Size directly.
					value = UnfixedSizeText;
				}
				else
				{
					// ガス管内径を返す
					value = Size.GasInside.ToString();
				}
			}
			else if (name == "Pipe_Liquid" || name == "Pipe_3Liquid")
			{
				// 未定義の場合は単位無しの文字を返す
				if (this.UnfixedSize == true)
				{
					value = UnfixedSizeText;
				}
				else
				{
					// 液管内径を返す
					value = Size.LiquidInside.ToString();
				}
			}
			else if (name == "Pipe_OutGas")
			{
				// 未定義の場合は単位無しの文字を返す
				if (this.UnfixedSize == true)
				{
					value = UnfixedSizeText;
				}
				else
				{
					// ガス管径を返す
					value = Size.Gas2Inside.ToString();
				}
			}
			else if (name == "Pipe_2W")
			{
				// 冷媒管 液（呼び径４分以下） [mm] 外径
				value = this.Size.RefrigerantPipe2W.ToString();
			}
			else if (name == "Pipe_2H")
			{
				// 冷媒管 液（呼び径６分以上） [mm] 外径
				value = this.Size.RefrigerantPipe2H.ToString();
			}
			else if (name == "Pipe_3W")
			{
				// 冷媒管 ガス（呼び径７分以下） [mm] 外径
				value = this.Size.RefrigerantPipe3W.ToString();
			}
			else if (name == "Pipe_3H")
			{
				// 冷媒管 ガス（呼び径７分以上） [mm] 外径
				value = this.Size.RefrigerantPipe3H.ToString();
			}
			else if (name == "CableOutSize")
			{
				// 通信ケーブル鞘管 [mm] 外径
				value = this.Size.Diameter.ToString();
			}
			else if (cmd == "PipeSize" || cmd == "Pipe_VinylIn" || cmd == "Pipe_VinylOut" || ValleLia.Application.SizeTable.ContainsPropertyName(cmd))
			{
				// 未定義の場合は単位無しの文字を返す
				if (this.UnfixedSize == true)
				{
					// Any cmd listed in the application size table gets the same answer as
					// PipeSize, namely Size.Value1, whichever property name was asked for.
					value = UnfixedSizeText;
				}
				else
				{
					// サイズの取得
					value = this.Size.Value1.ToString();
				}
			}
			// ダクトサイズ規格設定
			else if (name == "PipeDefaultWH")
			{
				// サイズの取得
				value = this.Size.RefrigerantDefaultWH.ToString();
			}

			else if (cmd == "Slope" || cmd == "Slope_Duct" || cmd == "SlopeWithSymbol" || cmd == "FormatedSlopeWithSymbol")
			{
				// 勾配の取得
				// [%]勾配
				value = GetInputSlope();
				// An entered slope takes precedence, and only a null or empty entry falls back to
				// the computed GetSlope(true). All four slope keys receive the same text.
				if (string.IsNullOrEmpty(value))
				{
					// 入力為されていない
					value = GetSlope(true);
				}

				// 接続アイテム1、２の高さを付加する
				if (ValleLia.Application.Debug == true
					&& ValleLia.Application.get_Debug("勾配チェック") == true)
				{
					// When debug mode and the 勾配チェック switch are both on, the floor-relative
					// heights of both ends are appended after rounding with Calc.Round to 0
					// places. For example, slope text S with end heights 2500 and 2450 becomes S
					// [2500～2450]. Both ends are measured against BaseFloorName1.
					ChainedItem item1 = this.get_ChainedItem(1);
					if (item1 != null)
					{
						double height1 = this.GetReviceHeightFromFloor(item1.CenterPoint.Z, this.BaseFloorName1);
						double height1Round = Calc.Round(height1, 0);
						string v = "～";
						string s = " [" + height1Round.ToString() + v;
						value = value + s;
					}
					// If item 2 is missing, the text keeps the opening part appended for item 1
					// without the closing bracket.
					item1 = this.get_ChainedItem(2);
					if (item1 != null)
					{
						double height2 = this.GetReviceHeightFromFloor(item1.CenterPoint.Z, this.BaseFloorName1);
						double height2Round = Calc.Round(height2, 0);

						string e = "]";
						string v = value;
						value = v + height2Round.ToString() + e;
					}
				}
			}
			else if (cmd == "FormatedSlope")
			{
				// 勾配ルートの場合のみ括弧付きの勾配を返す
				if (this.IsSlopeRoute())
				{
					// The recursive call reuses the Slope key, so the parentheses wrap exactly
					// what Slope returns; its result flag is ignored. Routes that are not slope
					// routes get an empty string.
					String aSlope = null;
					GetParameter("Slope", ref aSlope);
					value = "(" + aSlope + ")";
				}
				else
				{
					value = "";
				}
			}
			else if (cmd == "PartsSubSetCode")
			{
				// 配管略号の取得
				value = this.GetPropertyValue("略号");
			}
			else if (cmd == "PipeName")
			{
				// 配管名称の取得
				value = this.GetPropertyValue("名称");
			}
			else if (cmd == "TopHeight" || cmd == "TopHeight_Meter")
			{
				// 管上端の取得
				ChainedItem item1 = this.get_ChainedItem(1);
				if (item1 != null)
				{
					Point center = item1.CenterPoint;

					// 接続アイテム2がある場合は指定割合の位置を取得する
					if (this.get_ChainedItem(2) != null)
					{
						double rate = StringConvert.GetParameterBracketToDouble(name, 0);
						Point base2Point = this.get_ChainedItem(2).CenterPoint;
						center = Line.Lerp(item1.CenterPoint, base2Point, rate);
					}

					// 上端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					// The point moves along item 1's upward normal by half of LUOutsideSize. With
					// the centre at Z 3200, an upward normal of (0,0,1) and LUOutsideSize 100, the
					// top is at Z 3250, and BottomHeight below gives Z 3150. Item 1's normal and
					// size are used even when the point is interpolated toward item 2.
					Point topPoint = center + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					if (cmd == "TopHeight_Meter")
					{
						// メーター表示なら0.001をかける
						value = (roundHeight * 0.001).ToString();
					}
					else
					{
						value = roundHeight.ToString();
					}
				}
			}
			else if (cmd == "BottomHeight" || cmd == "BottomHeight_Meter")
			{
				// 管下端の取得
				ChainedItem item1 = this.get_ChainedItem(1);
				if (item1 != null)
				{
					Point center = item1.CenterPoint;

					// 接続アイテム2がある場合は指定割合の位置を取得する
					if (this.get_ChainedItem(2) != null)
					{
						double rate = StringConvert.GetParameterBracketToDouble(name, 0);
						Point base2Point = this.get_ChainedItem(2).CenterPoint;
						center = Line.Lerp(item1.CenterPoint, base2Point, rate);
					}

					// 下端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point bottomPoint = center - move;
					double height = this.GetReviceHeightFromFloor(bottomPoint.Z, this.BaseFloorName);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					if (cmd == "BottomHeight_Meter")
					{
						// メーター表示なら0.001をかける
						value = (roundHeight * 0.001).ToString();
					}
					else
					{
						value = roundHeight.ToString();
					}
				}
			}
			else if (cmd == "TopHeightWithInsulation" || cmd == "TopHeightWithInsulation_Meter")
			{
				// 管上端＋保温厚の取得
				ChainedItem item1 = this.get_ChainedItem(1);
				if (item1 != null)
				{
					Point center = item1.CenterPoint;

					// 接続アイテム2がある場合は指定割合の位置を取得する
					if (this.get_ChainedItem(2) != null)
					{
						double rate = StringConvert.GetParameterBracketToDouble(name, 0);
						Point base2Point = this.get_ChainedItem(2).CenterPoint;
						center = Line.Lerp(item1.CenterPoint, base2Point, rate);
					}

					// 上端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point topPoint = center + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					if (cmd == "TopHeightWithInsulation_Meter")
					{
						// メーター表示なら0.001をかける
						value = (roundHeight * 0.001).ToString();
					}
					else
					{
						value = roundHeight.ToString();
					}
				}
			}
			else if (cmd == "BottomHeightWithInsulation" || cmd == "BottomHeightWithInsulation_Meter")
			{
				// 管下端＋保温厚の取得
				ChainedItem item1 = this.get_ChainedItem(1);
				if (item1 != null)
				{
					Point center = item1.CenterPoint;

					// 接続アイテム2がある場合は指定割合の位置を取得する
					if (this.get_ChainedItem(2) != null)
					{
						double rate = StringConvert.GetParameterBracketToDouble(name, 0);
						Point base2Point = this.get_ChainedItem(2).CenterPoint;
						center = Line.Lerp(item1.CenterPoint, base2Point, rate);
					}

					// 下端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point bottomPoint = center - move;
					double height = this.GetReviceHeightFromFloor(bottomPoint.Z, this.BaseFloorName);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					if (cmd == "BottomHeightWithInsulation_Meter")
					{
						// メーター表示なら0.001をかける
						value = (roundHeight * 0.001).ToString();
					}
					else
					{
						value = roundHeight.ToString();
					}
				}
			}
			else if (cmd == "Height1" || cmd == "CenterHeight1")
			{
				// 接続アイテム1の中心点の高さ
				ChainedItem item1 = this.get_ChainedItem(1);
				if (item1 != null)
				{
					// Unlike Height, this key is not interpolated: it uses item 1's centre
					// directly with the floor BaseFloorName1, and Height2 mirrors it for item 2
					// with BaseFloorName2. Neither returns early, so the final return true applies
					// even when the item is missing and value stays empty.
					double height = this.GetReviceHeightFromFloor(item1.CenterPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
			}
			else if (cmd == "Height2" || cmd == "CenterHeight2")
			{
				// 接続アイテム2の中心点の高さ
				ChainedItem item2 = this.get_ChainedItem(2);
				if (item2 != null)
				{
					double height = this.GetReviceHeightFromFloor(item2.CenterPoint.Z, this.BaseFloorName2);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
			}
			else if (cmd == "TopHeight1")
			{
				// 管上端の取得
				ChainedItem item = this.get_ChainedItem(1);
				// CellConvert below is called on this new instance rather than on the object that
				// get_ChainedItem returned.
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    // When the entity at end 1, from GetBunkiEntity(1), exists and IsPipe_Cell
                    // holds, the copy is converted with CellConvert(0) before the top is measured.
                    // Otherwise the copy is used as it is.
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(1);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 上端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				// This key and the other per-end top and bottom keys return true directly, even
				// when the end item is missing and value stays empty.
				return true;
			}
			else if (cmd == "TopHeight2")
			{
                // 管上端の取得
                ChainedItem item = this.get_ChainedItem(2);
                ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(2);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 上端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName2);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "BottomHeight1")
			{
				// 管下端の取得
				ChainedItem item = this.get_ChainedItem(1);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(1);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 下端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if ( cmd == "CellToBottomHeight1")
			{
				// ダクトの底辺(=Cellを飛ばして底辺)の高さを取得
				ChainedItem item = this.get_ChainedItem(1);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					// Unlike BottomHeight1, CellConvert(0) is applied unconditionally, without
					// checking which entity sits at this end.
					item1.Copy(item);
					// セル位置に来る
					item1.CellConvert(0);

					// 天地分高さを変える
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "BottomHeight2")
			{
				// 管下端の取得
				ChainedItem item = this.get_ChainedItem(2);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(2);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 下端にする
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName2);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "CellToBottomHeight2")
			{
				// ダクトの底辺(=Cellを飛ばして底辺)の高さを取得
				ChainedItem item = this.get_ChainedItem(2);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
					item1.CellConvert(0);

					// 天地分距離を変える
					Point move = item1.UpwardNormal * item1.LUOutsideSize * 0.5;
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName2);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "TopHeight1WithInsulation")
			{
				// The per-end insulated keys combine the end handling of TopHeight1 and
				// BottomHeight1 (working copy, conditional CellConvert, BaseFloorName1 or 2) with
				// the insulated offset that TopHeightWithInsulation uses.
				ChainedItem item = this.get_ChainedItem(1);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(1);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 上端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point topPoint = item1.CenterPoint + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "TopHeight2WithInsulation")
			{
				ChainedItem item = this.get_ChainedItem(2);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(2);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 上端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point topPoint = item1.CenterPoint + move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName2);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "BottomHeight1WithInsulation")
			{
				ChainedItem item = this.get_ChainedItem(1);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(1);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 下端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName1);
					// 高さを0.1でまるめる
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "BottomHeight2WithInsulation")
			{
				ChainedItem item = this.get_ChainedItem(2);
				ChainedItem item1 = new ChainedItem();
				if (item != null)
				{
					item1.Copy(item);
                    FacilityEntity ontoFacilityEntity = this.GetBunkiEntity(2);
                    if (ontoFacilityEntity != null && ontoFacilityEntity.IsPipe_Cell())
                    {
                        // 先端が分岐されている時には、セル分岐ならば中心へ移動する。
                        item1.CellConvert(0);
                    }

					// 下端＋保温厚にする
					Point move = item1.UpwardNormal * (this.InsulationThickness + item1.LUOutsideSize * 0.5);
					Point topPoint = item1.CenterPoint - move;
					double height = this.GetReviceHeightFromFloor(topPoint.Z, this.BaseFloorName2);
					double roundHeight = Calc.RoundEntity(height);
					value = roundHeight.ToString();
				}
				return true;
			}
			else if (cmd == "BaseFloorName1")
			{
				value = this.BaseFloorName1;
				return true;
			}
			else if (cmd == "BaseFloorName2")
			{
				value = this.BaseFloorName2;
				return true;
			}

			// FlowSwapped Pipe
			else if (cmd == "Height1_Flow")
			{
				// The _Flow keys map onto the plain per-end keys through recursive calls. When
				// IsReverseFlowDirection is true, suffix 1 reads end 1 and suffix 2 reads end 2;
				// when it is false the ends swap, so Height1_Flow returns Height2. The recursive
				// result flag is discarded and true is returned.
				if (IsReverseFlowDirection())
				{
					GetParameter("Height1", ref value);
				}
				else
				{
					GetParameter("Height2", ref value);
				}
				return true;
			}
			else if (cmd == "Height2_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("Height2", ref value);
				}
				else
				{
					GetParameter("Height1", ref value);
				}
				return true;
			}
			else if (cmd == "TopHeight1_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("TopHeight1", ref value);
				}
				else
				{
					GetParameter("TopHeight2", ref value);
				}
				return true;
			}
			else if (cmd == "TopHeight2_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("TopHeight2", ref value);
				}
				else
				{
					GetParameter("TopHeight1", ref value);
				}
				return true;
			}
			else if (cmd == "BottomHeight1_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BottomHeight1", ref value);
				}
				else
				{
					GetParameter("BottomHeight2", ref value);
				}
				return true;
			}
			else if (cmd == "BottomHeight2_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BottomHeight2", ref value);
				}
				else
				{
					GetParameter("BottomHeight1", ref value);
				}
				return true;
			}
			else if (cmd == "TopHeight1WithInsulation_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("TopHeight1WithInsulation", ref value);
				}
				else
				{
					GetParameter("TopHeight2WithInsulation", ref value);
				}
				return true;
			}
			else if (cmd == "TopHeight2WithInsulation_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("TopHeight2WithInsulation", ref value);
				}
				else
				{
					GetParameter("TopHeight1WithInsulation", ref value);
				}
				return true;
			}
			else if (cmd == "BottomHeight1WithInsulation_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BottomHeight1WithInsulation", ref value);
				}
				else
				{
					GetParameter("BottomHeight2WithInsulation", ref value);
				}
				return true;
			}
			else if (cmd == "BottomHeight2WithInsulation_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BottomHeight2WithInsulation", ref value);
				}
				else
				{
					GetParameter("BottomHeight1WithInsulation", ref value);
				}
				return true;
			}
			else if (cmd == "BaseFloorName1_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BaseFloorName1", ref value);
				}
				else
				{
					GetParameter("BaseFloorName2", ref value);
				}
				return true;
			}
			else if (cmd == "BaseFloorName2_Flow")
			{
				if (IsReverseFlowDirection())
				{
					GetParameter("BaseFloorName2", ref value);
				}
				else
				{
					GetParameter("BaseFloorName1", ref value);
				}
				return true;
			}
			// End of FlowSwapped Pipe

			else if (cmd == "StartPoint")
			{
				Point start = this.StartPoint;
				value = start.ToString();
			}
			else if (cmd == "EndPoint")
			{
				Point end = this.EndPoint;
				value = end.ToString();
			}
			else if (cmd == "OnLine")
			{
				// 配管経路上の位置を取得する 
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				// The first bracketed number is passed to get_OnLinePoint as the position along
				// the route.
				Point onlinePoint = this.get_OnLinePoint(rate);
				value = onlinePoint.ToString();
			}
			else if (cmd == "OnSingleLine1")
			{
				// 分岐の場合の分岐線に沿う位置を返す

				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				// Both OnSingleLine keys need a container node and the relevant end item; without
				// them value stays empty. The items array is indexed here by end number, 1 or 2.
				ContainerNode parentNode = this.GetContainerNode();
				if (parentNode != null
					&& this.items[1] != null)
				{
					Line line = new Line();
					this.GetExpandSearchLine(parentNode, ref line);
					// Interpolates from StartPoint toward the start of the expanded search line,
					// so rate 0 gives StartPoint and rate 1 gives line.S. OnSingleLine2 does the
					// same from EndPoint toward line.E.
					Point p = Line.Lerp(this.StartPoint, line.S, rate);
					value = p.ToString();
				}
			}
			else if (cmd == "OnSingleLine2")
			{
				// 分岐の場合の分岐線に沿う位置を返す

				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				ContainerNode parentNode = this.GetContainerNode();
				if (parentNode != null
					&& this.items[2] != null)
				{
					Line line = new Line();
					this.GetExpandSearchLine(parentNode, ref line);
					Point p = Line.Lerp(this.EndPoint, line.E, rate);
					value = p.ToString();
				}
			}
			else if (cmd == "OldFormatedSize" )
			{
				// 旧フォーマット済みサイズの取得
				value = FormatedSize;
			}
			else if (cmd == "FormatedSize")
			{
				// フォーマット済みサイズ
				value = FormatedSize;
			}
			else if (cmd == "FormatedSizeNoUnit")
			{
				// フォーマット済みサイズ単位抜き
				value = FormatedSizeNoUnit;
			}
			else if (cmd == "AppellationSize")
			{
				// 補助符号用フォーマット済みサイズ
				// ポリ管サイズはパーツサイズと文字制約に変更

				// ポリ管なら
				if (IsPolyPipe())
				{
					// Poly pipes return the parts item name, or the fixed text [サイズ未定] when the
					// size is unfixed. All other pipes return FormatedSize.
					if (UnfixedSize == true)
					{
						value = "[サイズ未定]";
					}
					else
					{
						value = PartsItemName;
					}
				}
				else
				{
					value = FormatedSize;
				}

			}
            else if (cmd == "ShowSectionMark")
            {
                //断面印表示設定
                if (get_ShowSectionMark(this.CurrentViewportID) == true)
                {
                    // Visibility is looked up for the current viewport, so the answer can differ
                    // from one viewport to another.
                    value = "Display";
                }
                else
                {
                    value = "Hide";
                }
            }
			else if (cmd == "FlowInPoint")
			{
				// 流入点
				Point getPoint = this.StartPoint;

				// The flow direction here comes from the Purpose entity found by PurposeID, not
				// from the IsReverseFlowDirection check used by the _Flow keys. Without a Purpose,
				// StartPoint is returned.
				Purpose purpose = this.FindEntity(this.PurposeID) as Purpose;
				if (purpose != null)
				{
					if (purpose.IsFlowReverse())
					{
						// 流入点と流出点を入替える
						getPoint = this.EndPoint;
					}
				}

				value = getPoint.ToString();
			}
			else if (cmd == "FlowOutPoint")
			{
				// 流出点
				Point getPoint = this.EndPoint;

				// Mirrors FlowInPoint: EndPoint normally, and StartPoint when the purpose reverses
				// the flow.
				Purpose purpose = this.FindEntity(this.PurposeID) as Purpose;
				if (purpose != null)
				{
					if (purpose.IsFlowReverse())
					{
						// 流入点と流出点を入替える
						getPoint = this.StartPoint;
					}
				}

				value = getPoint.ToString();
			}
			else if (cmd == "UpperPoint1")
			{
				// 冷媒管サイズではエクステンドコードリスト用の
				// 上部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					// For refrigerant sizes, the four Upper points are corners around
					// items[1].Point, offset by half of Size.Height along Normal and half of
					// Size.Width along YVector. UpperPoint1 is +Normal +YVector, 2 is +Normal
					// −YVector, 3 is −Normal −YVector and 4 is −Normal +YVector. Without items[1],
					// BasePoint is returned.
					if (this.items[1] != null)
					{
						// 法線が配置面を表す
						Point nor = this.items[1].YVector * this.items[1].Size.Width * 0.5;

						// ローカルYが高さ方向

						Size size = this.items[1].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move + nor;
						Point point = this.items[1].Point + move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					// Other sizes take a point from get_OnLineCircumOfLower, with 0, 90, 180 and
					// 270 for UpperPoint1 to 4.
					Point point = get_OnLineCircumOfLower(0);
					value = point.ToString();

				}
			}
			else if (cmd == "UpperPoint2")
			{
				// エクステンドコードリスト用の上部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null)
					{
						Point nor = this.items[1].YVector * this.items[1].Size.Width * 0.5;


						Size size = this.items[1].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move - nor;
						Point point = this.items[1].Point + move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfLower(90);
					value = point.ToString();

				}
			}
			else if (cmd == "UpperPoint3")
			{
				// エクステンドコードリスト用の上部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null)
					{
						Point nor = this.items[1].YVector * this.items[1].Size.Width * 0.5;


						Size size = this.items[1].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;

						Point move2 = move + nor;
						Point point = this.items[1].Point - move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfLower(180);
					value = point.ToString();

				}
			}
			else if (cmd == "UpperPoint4")
			{
				// エクステンドコードリスト用の上部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null)
					{
						Point nor = this.items[1].YVector * this.items[1].Size.Width * 0.5;


						Size size = this.items[1].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;

						Point move2 = move - nor;
						Point point = this.items[1].Point - move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfLower(270);
					value = point.ToString();

				}
			}
			else if (cmd == "LowerPoint1")
			{
				// エクステンドコードリスト用の下部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					// The Lower points are placed around items[2].Point and use items[2].Size, but
					// they take the Normal and YVector directions from items[1], so both items are
					// required. The sign pattern matches UpperPoint1 to 4, and sizes that are not
					// refrigerant sizes use get_OnLineCircumOfUpper with the same angles.
					if (this.items[1] != null && this.items[2] != null)
					{
						Point nor = this.items[1].YVector * this.items[2].Size.Width * 0.5;

						Size size = this.items[2].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move + nor;
						Point point = this.items[2].Point + move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfUpper(0);
					value = point.ToString();

				}
			}
			else if (cmd == "LowerPoint2")
			{
				// エクステンドコードリスト用の下部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null && this.items[2] != null)
					{
						Point nor = this.items[1].YVector * this.items[2].Size.Width * 0.5;

						Size size = this.items[2].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move - nor;
						Point point = this.items[2].Point + move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfUpper(90);
					value = point.ToString();

				}
			}
			else if (cmd == "LowerPoint3")
			{
				// エクステンドコードリスト用の下部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null && this.items[2] != null)
					{
						Point nor = this.items[1].YVector * this.items[2].Size.Width * 0.5;

						Size size = this.items[2].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move + nor;
						Point point = this.items[2].Point - move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfUpper(180);
					value = point.ToString();

				}
			}
			else if (cmd == "LowerPoint4")
			{
				// エクステンドコードリスト用の下部座標を取得する
				if (this.Size != null
					&& (this.Size.IsRefrigerantPipe2Type()
					|| this.Size.IsRefrigerantPipe3Type()))
				{
					if (this.items[1] != null && this.items[2] != null)
					{
						Point nor = this.items[1].YVector * this.items[2].Size.Width * 0.5;

						Size size = this.items[2].Size;
						Point move = this.items[1].Normal * size.Height * 0.5;
						Point move2 = move - nor;
						Point point = this.items[2].Point - move2;
						value = point.ToString();
					}
					else
					{
						Point point = BasePoint;
						value = point.ToString();
					}
				}
				else
				{
					Point point = get_OnLineCircumOfUpper(270);
					value = point.ToString();

				}
			}
			else if (cmd == "EdgePointS")
			{
				// 始点接続位置を取得する
				if (this.items[1] != null)
				{
					// Returns the raw connection point of end 1 with no offset; value stays empty
					// when that item is missing.
					value = this.items[1].Point.ToString();
				}
			}
			else if (cmd == "EdgePointE")
			{
				// 終点接続位置を取得する
				if (this.items[2] != null)
				{
					value = this.items[2].Point.ToString();
				}
			}
			else if (cmd == "FlowVelocity")
			{
				// 流速取得
				value = this.FlowVelocity.ToString();
			}
			else if (cmd == "AirVelocity")
			{
				// 風速取得
				value = this.AirVelocity.ToString();
			}
			else if (cmd == "ReynoldsNumber")
			{
				// レイノルズ数取得
				value = this.ReynoldsNumber.ToString();
			}
			else if (cmd == "FrictionCoefficient")
			{
				// 摩擦係数λ取得
				value = this.FrictionCoefficient.ToString();
			}
			else if (cmd == "PressureLossUnit")
			{
				// 単位長さあたりの圧力損失取得
				value = this.PressureLossUnit.ToString();
			}
			else if (cmd == "PressureLossUnitHW")
			{
				// 単位長さあたりの圧力損失取得HW曲線参照
				value = this.PressureLossUnitHW.ToString();
			}
			else if (cmd == "RoughnessDegreeRevice")
			{
				// 絶対粗度補正比取得
				value = this.RoughnessDegreeRevice.ToString();
			}
			else if (name == "NonAggregateOption")
			{
				// 集計外オプションを取得する
				bool ret = this.NonAggregateOption;
				// bool.ToString yields True or False.
				value = ret.ToString();
			}
			else if (name == "OptionNames")
			{
				// オプション仕様を取得する
				value = this.OptionNames;
			}
			else if (name == "Options")
			{
				// オプション仕様を取得する
				value = this.Options;
			}
            // 詰め物縮尺
            else if(name == "HideMarkScale")
            {
                // The scale is multiplied by 100, so a scale of 0.25 is returned as 25.
                double aScale = this.HideMarkScale * 100;
                value = aScale.ToString();
            }
            // 詰め物施工対象
            else if (name == "HideMarkHide")
            {
                bool aHideMarkHide = this.HideMarkHide;
                value = aHideMarkHide.ToString();
            }
			else if (name == "RefrigerantSizeName" || name == "RefrigerantSizeNameInCircle")
			{
				// 冷媒管サイズの呼び径名称、冷媒管系エクステンドコードの時はすべて取得する
				value = this.RefrigerantSizeName;
			}

			else if (name == "CenterLineStartPoint")
			{
				// 配管始点を取得する
				value = this.CenterLineStartPoint.ToString();
			}
			else if (name == "CenterLineEndPoint")
			{
				// 配管終点を取得する
				value = this.CenterLineEndPoint.ToString();
			}
			else if (name == "LeftPointOfLower")
			{
				// 始点座標を取得する
				ChainedItem item = this.items[1];
				if (item != null)
				{
					// The Lower keys offset from items[1].Point and the Upper keys from
					// items[2].Point, each using that item's own size. Left and Right move half of
					// Size.Width along YVector, Top and Bottom move half of Size.Height along
					// Normal. For example, a width of 40 gives points 20 to either side.
					Point nor = item.YVector * item.Size.Width * 0.5;

					Point move2 = item.Point - nor;
					value = move2.ToString();
				}
			}
			else if (name == "TopPointOfLower")
			{
				// 始点座標を取得する
				ChainedItem item = this.items[1];
				if (item != null)
				{

					Size size = item.Size;
					Point move = item.Normal * size.Height * 0.5;

					Point move2 = item.Point + move;
					value = move2.ToString();
				}
			}
			else if (name == "RightPointOfLower")
			{
				// 始点座標を取得する
				ChainedItem item = this.items[1];
				if (item != null)
				{
					Point nor = item.YVector * item.Size.Width * 0.5;

					Point move2 = item.Point + nor;
					value = move2.ToString();
				}
			}
			else if (name == "BottomPointOfLower")
			{
				// 始点座標を取得する
				ChainedItem item = this.items[1];
				if (item != null)
				{

					Size size = item.Size;
					Point move = item.Normal * size.Height * 0.5;

					Point move2 = item.Point - move;
					value = move2.ToString();
				}
			}

			else if (name == "LeftPointOfUpper")
			{
				// 終点左座標を取得する
				ChainedItem item = this.items[2];
				if (item != null)
				{
					Point nor = item.YVector * item.Size.Width * 0.5;

					Point move2 = item.Point - nor;
					value = move2.ToString();
				}
			}
			else if (name == "TopPointOfUpper")
			{
				// 終点座標を取得する
				ChainedItem item = this.items[2];
				if (item != null)
				{
					Size size = item.Size;
					Point move = item.Normal * size.Height * 0.5;

					Point move2 = item.Point + move;
					value = move2.ToString();
				}
			}
			else if (name == "RightPointOfUpper")
			{
				// 終点座標を取得する
				ChainedItem item = this.items[2];
				if (item != null)
				{
					Point nor = item.YVector * item.Size.Width * 0.5;

					Point move2 = item.Point + nor;
					value = move2.ToString();
				}
			}
			else if (name == "BottomPointOfUpper")
			{
				// 終点下座標を取得する
				ChainedItem item = this.items[2];
				if (item != null)
				{
					Size size = item.Size;
					Point move = item.Normal * size.Height * 0.5;

					Point move2 = item.Point - move;
					value = move2.ToString();
				}
			}
			else if (name == "AppellationPipe")
			{
				// 符号表示のパーツ項目名取得
				// パーツ項目名図書用を使用する

				value = GetPartsIDLanguageTranslateText("AppellationPipe");
			}
			else if (name == "T16")
			{

				value = this.T16.ToString();
			}
			else if (name == "ParentDiffuserID")
			{
				// 吐出口系接続吐出口IDの取得
				Diffuser diffuser = GetNextDiffuser();
				if (diffuser != null)
				{
					// The answer is the representative ID reported by the diffuser that
					// GetNextDiffuser returns; with no diffuser, value stays empty.
					uint parentDiffuserID = diffuser.GetConnectedDiffuserRepresentativeID() ;
					value = parentDiffuserID.ToString();
				}
			}
			else if (name == "RefrigerantSize")
			{
				
				// 2021.01.11
				// FormatedSizeNoUnit取得時の無限ループを防ぐため冷媒管系のみ個別に記載
				// 2020.11.28
				// 冷媒管サイズの取得
				return GetParameterForRefrigerantSize(ref value);
			}

			else if (name == "RefrigerantSizeOrder")
			{

				// 2020.12.08
				// ガスと液どちらを先に出力するか

				bool ret = this.RefrigerantSizeSetting.IsGasSizeFirst();
				value = ret.ToString();
			}




			else
			{
				// 算出処理で空欄になったら取得失敗とする
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				// Every name not matched above reaches this branch. The first and second bracketed
				// numbers are read before the key is checked, and only the OnLineRidge keys use
				// the second one.
				double value2 = StringConvert.GetParameterBracketToDouble(name, 1);

				if (cmd == "OnLineRidge")
				{
					// 斜め直線上の上端座標
					Point p = get_OnLineRidge(rate, value2);
					value = p.ToString();
				}
				else if (cmd == "OnLineRidgeInsulation")
				{
					// 斜め直線上の上端座標（保温を含めた座標）
					Point p = get_OnLineRidgeInsulation(rate, value2);
					value = p.ToString();
				}
				else if (cmd == "OnLineTopCenter")
				{
					// 6方向時の直線上の上端座標
					Point p = get_OnLineTopCenter(rate);
					value = p.ToString();
				}
				else if (cmd == "OnLineRightCenter")
				{
					// 6方向時の直線上の右端座標
					Point p = get_OnLineRightCenter(rate);
					value = p.ToString();
				}
				else if (cmd == "OnLineLeftCenter")
				{
					// 6方向時の直線上の左端座標
					Point p = get_OnLineLeftCenter(rate);
					value = p.ToString();
				}
				else if (cmd == "OnLineBottomCenter")
				{
					// 6方向時の直線上の下端座標
					Point p = get_OnLineBottomCenter(rate);
					value = p.ToString();
				}
				else
				{
					// Apart from keys that pass on another call's result (weight, 外径 and
					// RefrigerantSize), this is the only place where the method returns false.
					GC.KeepAlive(this);
					return false;
				}
			}
			// Every recognised pipe-specific key that did not return earlier ends here with true,
			// whether or not its branch set a value.
			GC.KeepAlive(this);
			return true;
		}
        #endregion

    }
}
