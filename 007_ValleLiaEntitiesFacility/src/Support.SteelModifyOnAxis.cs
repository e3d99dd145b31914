/*
 * Turns an interactive edit of a support part (a drag along one axis, a drag on a plane, or a drag
 * of a rectangle corner) into new values for its named dimension parameters and, where needed, a
 * moved BasePoint. Each method dispatches on arg.Name, reads the current sizes with
 * GetParameterDouble, limits and rounds the new size through Calc helpers, and stores it as text
 * with SetParameter. BasePoint shifts along YVector, Normal or Vector are built from the
 * difference between the old size read at the start and the new one, so those reads must come
 * before the SetParameter that overwrites them. Three methods then re-read the parameters they
 * just wrote and pull the interval parameters ④ and ⑤ back into the range between half and all of
 * the remaining span. Every path ends with GC.KeepAlive(this).
 */
using System;
using System.Linq;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility {
	/// <summary>
	/// 支持構造
	/// </summary>
	public  partial class Support : SteelParts ,IModifyOnAxis ,IModifyOnPlane ,IModifyRectangleEdge ,IMeasure ,ISupport {
		#region 吊りボルト振れ止め支持材寸法修正
		/// <summary>
		/// 吊りボルト振れ止め支持材寸法修正
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelHangingBracket(ModifyOnAxisArg arg)
		{
			string parameterName;														//項目名
			double parameterX, parameterY;												//最小値
			double roundValue;
			ValleLia.Math.Point nPoint, xChangePoint, leftPointOfUpper, rightPointOfUpper, centerPointOfLower, centerPointOfUpper;
			string subtitles;
			double argValue;

			parameterX = GetParameterDouble("パラメータＸ");
			parameterY = GetParameterDouble("パラメータＹ");
			// The upper left and right handles change only パラメータＹ, and the CenterPoint handles
			// change only パラメータＸ. Any other handle name leaves both parameters and BasePoint
			// untouched. When arg.basePointIsCenter is set, the value is doubled before use, and
			// the Y handles do not move BasePoint.
			if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper") {
				//基準点が支持材センターかどうか
				if (arg.basePointIsCenter) {
					//引き数は半分
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
				} else {
					// Without a center base point, the value is used as given. After rounding, the
					// upper handles move BasePoint by half the size change. Example: Y 200 → 160
					// gives (200 − 160) / 2 = 20, so LeftPointOfUpper moves BasePoint 20 along
					// −YVector and RightPointOfUpper moves it 20 along +YVector.
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
					if (arg.Name == "LeftPointOfUpper") {
						//新しいベース点
						leftPointOfUpper = -YVector * ((parameterY - roundValue) / 2);
						nPoint = BasePoint + leftPointOfUpper;
						BasePoint = nPoint;
					} else {
						if (arg.Name == "RightPointOfUpper") {
							rightPointOfUpper = YVector * ((parameterY - roundValue) / 2);
							nPoint = BasePoint + rightPointOfUpper;
							BasePoint = nPoint;
						}
					}
				}
				// roundValue holds the rounded Y from whichever branch ran. It is written back
				// only after BasePoint has been moved, because the shift was computed from the old
				// parameterY.
				argValue = roundValue;
				parameterName = "パラメータＹ";
				SetParameter(parameterName, argValue.ToString());
			} else {
				// For the X handles the center case does move BasePoint, by half the change along
				// −Normal. Example: X 300 → 260 moves it 20 along −Normal.
				if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper") {
					//基準点が支持材センターかどうか
					if (arg.basePointIsCenter) {
						//引き数は半分
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value * 2);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						//新しいベース点
						xChangePoint = -Normal * ((parameterX - roundValue) / 2);
						centerPointOfLower = BasePoint + xChangePoint;
						BasePoint = centerPointOfLower;
					} else {
						// In the non-center case only CenterPointOfUpper moves BasePoint, and by
						// the full change rather than half: X 300 → 260 moves it 40 along −Normal.
						// CenterPointOfLower only rewrites パラメータＸ.
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						if (arg.Name == "CenterPointOfUpper") {
							xChangePoint = -Normal * (parameterX - roundValue);
							centerPointOfUpper = BasePoint + xChangePoint;
							BasePoint = centerPointOfUpper;
						}
					}
					argValue = roundValue;

					subtitles = "パラメータＸ";
					SetParameter(subtitles, argValue.ToString());
				}
			}
			// GC.KeepAlive(this) keeps this instance reachable up to this point and changes no
			// values.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 吊りボルト振れ止め支持材寸法修正
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelHangingBracket2(ModifyOnAxisArg arg)
		{
			string parameterName;														//項目名
			double parameterX, parameterY;												//最小値
			double parameter1;
			double roundValue;
			double maxXvalue;
			double maxPassValue;
			double radiusOffset;
			ValleLia.Math.Point nPoint, xChangePoint, leftPointOfUpper, rightPointOfUpper, centerPointOfLower, centerPointOfUpper;
			string subtitles;
			double argValue;

			parameterX = GetParameterDouble("パラメータＸ");
			parameterY = GetParameterDouble("パラメータＹ");
			// Besides X and Y, this variant reads パラメータ① and パラメータ⑮, which bound each other. X may
			// not drop below ⑮ + ①, and ① may not exceed X − ⑮.
			parameter1 = GetParameterDouble("パラメータ①");
			radiusOffset = GetParameterDouble("パラメータ⑮");
			// The Y handles behave exactly as in ModifyOnAxisForSupportSteelHangingBracket: a
			// doubled value in the center case, and a half-change BasePoint shift otherwise.
			if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper") {
				//基準点が支持材センターかどうか
				if (arg.basePointIsCenter) {
					//引き数は半分
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
				} else {
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
					if (arg.Name == "LeftPointOfUpper") {
						//新しいベース点
						leftPointOfUpper = -YVector * ((parameterY - roundValue) / 2); 
						nPoint = BasePoint + leftPointOfUpper;
						BasePoint = nPoint;
					} else {
						if (arg.Name == "RightPointOfUpper") {
							rightPointOfUpper = YVector * ((parameterY - roundValue) / 2);
							nPoint = BasePoint + rightPointOfUpper;
							BasePoint = nPoint;
						}
					}
				}
				argValue = roundValue;
				parameterName = "パラメータＹ";
				SetParameter(parameterName, argValue.ToString());
			} else {
				if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper") {
					//基準点が支持材センターかどうか
					if (arg.basePointIsCenter) {
						//引き数は半分
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value * 2);
						//半円弧を加算した値
						maxXvalue = radiusOffset + parameter1;
						// maxXvalue works as a floor and is applied before RoundEntity. Example: ⑮
						// = 30 and ① = 50 turn a requested X of 60 into 80 before rounding, and
						// BasePoint is shifted using that 80.
						if (roundValue < maxXvalue) {
							roundValue = maxXvalue;
						}
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						xChangePoint = -Normal * ((parameterX - roundValue) / 2);
						centerPointOfLower = BasePoint + xChangePoint;
						BasePoint = centerPointOfLower;
					} else {
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value);
						//半円弧を加算した値
						maxXvalue = radiusOffset + parameter1;
						// The same floor applies in the non-center branch, so CenterPointOfUpper's
						// full-change shift is computed from the floored size.
						if (roundValue < maxXvalue) {
							roundValue = maxXvalue;
						}
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						if (arg.Name == "CenterPointOfUpper") {
							xChangePoint = -Normal * (parameterX - roundValue);
							centerPointOfUpper = BasePoint + xChangePoint;
							BasePoint = centerPointOfUpper;
						}
					}
					argValue = roundValue;

					subtitles = "パラメータＸ";
					SetParameter(subtitles, argValue.ToString());
				} else {
					// CenterPointOfPassLower edits ① instead of X and never moves BasePoint. The
					// value is capped at X − ⑮ before rounding. Example: X = 300 and ⑮ = 30 cap ①
					// at 270.
					if (arg.Name == "CenterPointOfPassLower") {
						roundValue = Calc.GetAboveMinimumValue(false, parameter1, arg.Value);
						maxPassValue = parameterX - radiusOffset;
						if (roundValue > maxPassValue) {
							roundValue = maxPassValue;
						}
						argValue = Calc.RoundEntity(roundValue);
						subtitles = "パラメータ①";
						SetParameter(subtitles, argValue.ToString());
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 吊りボルト垂木受け支持材寸法修正
		/// <summary>
		/// 吊りボルト垂木受け支持材寸法修正
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelVerticalBracket(ModifyOnAxisArg arg)
		{
			string parameterName;														//項目名
			double parameterX, parameterY, parameterZ;										//最小値
			double roundValue;
			ValleLia.Math.Point nPoint, xChangePoint, yChangePoint, zChangePoint,
				leftPointOfUppern, centerPointOfLower, centerPointOfUpper, topPointOfUpper, bottomPointOfUpper;
			string subtitles;
			double argValue;

			// Reads Y, X and Z, and each handle pair edits one of them. Compared with the hanging
			// bracket, the Y handles here shift BasePoint in the center case, and only
			// LeftPointOfUpper shifts it otherwise.
			parameterY = GetParameterDouble("パラメータＹ");
			parameterX = GetParameterDouble("パラメータＸ");
			parameterZ = GetParameterDouble("パラメータＺ");
			if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper") {
				//基準点が支持材センターかどうか
				if (arg.basePointIsCenter) {
					//引き数は半分
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
					//新しいベース点
					yChangePoint = -YVector * ((parameterY - roundValue) / 2);
					// In the center case BasePoint moves half the Y change along −YVector,
					// whichever of the two handles was used. Y 200 → 160 moves it 20.
					nPoint = BasePoint + yChangePoint;
					BasePoint = nPoint;
				} else {
					roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
					// LeftPointOfUpper moves BasePoint by the full change along −YVector, so 200 →
					// 160 moves it 40. RightPointOfUpper leaves BasePoint in place.
					if (arg.Name == "LeftPointOfUpper") {
						//新しいベース点
						leftPointOfUppern = -YVector * (parameterY - roundValue);
						nPoint = BasePoint + leftPointOfUppern;
						BasePoint = nPoint;
					}
				}
				argValue = roundValue;
				parameterName = "パラメータＹ";
				SetParameter(parameterName, argValue.ToString());
			} else {
				// The X handles follow the same rules as in
				// ModifyOnAxisForSupportSteelHangingBracket: a half shift along −Normal when
				// centered, and a full shift for CenterPointOfUpper otherwise.
				if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper") {
					//基準点が支持材センターかどうか
					if (arg.basePointIsCenter) {
						//引き数は半分
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value * 2);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						//新しいベース点
						xChangePoint = -Normal * ((parameterX - roundValue) / 2);
						centerPointOfLower = BasePoint + xChangePoint;
						BasePoint = centerPointOfLower;
					} else {
						roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						if (arg.Name == "CenterPointOfUpper") {
							xChangePoint = -Normal * (parameterX - roundValue);
							centerPointOfUpper = BasePoint + xChangePoint;
							BasePoint = centerPointOfUpper;
						}
					}
					argValue = roundValue;

					subtitles = "パラメータＸ";
					SetParameter(subtitles, argValue.ToString());
				} else {
					// The top and bottom handles edit パラメータＺ. When centered, BasePoint stays put.
					// Otherwise it moves half the change, along −Vector for TopPointOfUpper and
					// along +Vector for BottomPointOfUpper. Example: Z 120 → 100 moves it 10.
					if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper") {
						//基準点が支持材センターかどうか
						if (arg.basePointIsCenter) {
							//引き数は半分
							roundValue = Calc.GetAboveMinimumValue(false, parameterZ, arg.Value * 2);
							//切り上げ処理 =△Y
							roundValue = Calc.RoundEntity(roundValue);
						} else {
							roundValue = Calc.GetAboveMinimumValue(false, parameterZ, arg.Value);
							//切り上げ処理 =△Y
							roundValue = Calc.RoundEntity(roundValue);
							if (arg.Name == "TopPointOfUpper") {
								zChangePoint = -Vector * ((parameterZ - roundValue) / 2);
								topPointOfUpper = BasePoint + zChangePoint;
								BasePoint = topPointOfUpper;
							} else {
								if (arg.Name == "BottomPointOfUpper") {
									bottomPointOfUpper = Vector * ((parameterZ - roundValue) / 2);
									nPoint = BasePoint + bottomPointOfUpper;
									BasePoint = nPoint;
								}
							}
						}
						argValue = roundValue;

						subtitles = "パラメータＺ";
						SetParameter(subtitles, argValue.ToString());
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 吊りボルト振れ止め支持材（鋼製）
		/// <summary>
		/// 吊りボルト振れ止め支持材（鋼製）
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelSteel(ModifyOnAxisArg arg)
		{
			string paramaterNameRuleName;												//項目部材
			double roundValue;
			double parameterY;
			ValleLia.Math.Point nPoint, leftPoint, rightPoint;

			// Only パラメータＹ is edited here.
			parameterY = GetParameterDouble("パラメータＹ");
			// The size is recomputed and stored for any arg.Name. The name only decides the
			// BasePoint shift in the non-center case.
			if (arg.basePointIsCenter) {
				//引き数は半分
				roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
				//切り上げ処理 =△Y
				roundValue = Calc.RoundEntity(roundValue);
			}else {
				roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
				//切り上げ処理 =△Y
				roundValue = Calc.RoundEntity(roundValue);
				// The signs are the reverse of the upper handles in the bracket methods.
				// RightPoint moves BasePoint along −YVector and LeftPoint along +YVector, each by
				// half the change; Y 150 → 130 moves it 10.
				if (arg.Name == "RightPoint") {
					//新しいベース点
					rightPoint = -YVector * ((parameterY - roundValue) / 2);
					nPoint = BasePoint + rightPoint;
					BasePoint = nPoint;
				} else {
					if (arg.Name == "LeftPoint") {
						//新しいベース点
						leftPoint = YVector * ((parameterY - roundValue) / 2);
						nPoint = BasePoint + leftPoint;
						BasePoint = nPoint;
					}
				}
			}
			double argValue = roundValue;

			paramaterNameRuleName = "パラメータＹ";
			SetParameter(paramaterNameRuleName, argValue.ToString());
			GC.KeepAlive(this);
		}
		#endregion

		#region  天井吊材垂木受け(上下一連部材) 材料１ツバ先
		/// <summary>
		/// 天井吊材垂木受け(上下一連部材) 材料１ツバ先
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelVerticalSteelToSlab1(ModifyOnAxisArg arg)
		{
			string paramaterNameRuleName;												//項目部材
			double roundValue;															//丸めせた値
			double parameterY;
			ValleLia.Math.Point nPoint, leftPoint, rightPoint;
			// Same flow as ModifyOnAxisForSupportSteelSteel, where any handle name resizes パラメータＹ,
			// but the non-center shift runs along Vector instead of YVector.
			parameterY = GetParameterDouble("パラメータＹ");
			if (arg.basePointIsCenter) {
				roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
				roundValue = Calc.RoundEntity(roundValue);
			} else {
				roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
				//切り上げ処理 =△Y
				roundValue = Calc.RoundEntity(roundValue);
				// RightPoint shifts by −Vector × (old − new) / 2 and LeftPoint by +Vector × the
				// same amount. Other names shift nothing.
				if (arg.Name == "RightPoint") {
					//新しいベース点
					rightPoint = -Vector * ((parameterY - roundValue) / 2);
					nPoint = BasePoint + rightPoint;
					BasePoint = nPoint;
				} else {
					if (arg.Name == "LeftPoint") {
						//新しいベース点
						leftPoint = Vector * ((parameterY - roundValue) / 2);
						nPoint = BasePoint + leftPoint;
						BasePoint = nPoint;
					}
				}
			}
			double argValue = roundValue;

			paramaterNameRuleName = "パラメータＹ";
			SetParameter(paramaterNameRuleName, argValue.ToString());
			GC.KeepAlive(this);
		}
		#endregion

		#region 天井吊材垂木受け(上下一連部材) 固定枠
		/// <summary>
		/// 天井吊材垂木受け(上下一連部材) 固定枠
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelVerticalSteelToSlab2(ModifyOnAxisArg arg)
		{
			double parameterX, parameterY, parameter16;									//最小値
			double roundValue;
			ValleLia.Math.Point nPoint, yChangePoint, leftPoint, rightPoint, centerPointOfUpper, centerPointOfLower;
			string subtitles;
			double argValue;

			// Here the left and right handles edit パラメータＸ but shift along YVector. The upper and
			// lower center handles edit パラメータＹ but shift along Vector.
			parameterX = GetParameterDouble("パラメータＸ");
			parameterY = GetParameterDouble("パラメータＹ");
			parameter16 = GetParameterDouble("パラメータ⑯");
			// A handle outside these four names changes nothing.
			if (arg.Name == "LeftPoint" || arg.Name == "RightPoint") {
				//基準点が支持材センターかどうか
				if (arg.basePointIsCenter) {
					//引き数は半分
					roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value * 2);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
				} else {
					roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value);
					//切り上げ処理
					roundValue = Calc.RoundEntity(roundValue);
					// The two tests are separate ifs, but a name can match only one of them.
					// LeftPoint adds half the change along YVector and RightPoint subtracts it.
					// Example: X 400 → 360 moves BasePoint 20 along +YVector or −YVector
					// respectively.
					if (arg.Name == "LeftPoint") {
						//新しいベース点
						leftPoint = YVector * ((parameterX - roundValue) / 2);
						nPoint = BasePoint + leftPoint;
						BasePoint = nPoint;
					}
					if (arg.Name == "RightPoint") {
						rightPoint = YVector * ((parameterX - roundValue) / 2);
						nPoint = BasePoint - rightPoint;
						BasePoint = nPoint;
					}
				}
				argValue = roundValue;

				subtitles = "パラメータＸ";
				SetParameter(subtitles, argValue.ToString());
			} else {
				if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower") {
					//基準点が支持材センターかどうか
					if (arg.basePointIsCenter) {
						//引き数は半分
						roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
					} else {
						roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						// CenterPointOfUpper adds half the Y change along Vector and
						// CenterPointOfLower subtracts it. The centered case moves nothing.
						if (arg.Name == "CenterPointOfUpper") {
							yChangePoint = Vector * ((parameterY - roundValue) / 2);
							centerPointOfUpper = BasePoint + yChangePoint;
							BasePoint = centerPointOfUpper;
						} else {
							if (arg.Name == "CenterPointOfLower") {
								centerPointOfLower = Vector * ((parameterY - roundValue) / 2);
								nPoint = BasePoint - centerPointOfLower;
								BasePoint = nPoint;
							}
						}
					}
					argValue = roundValue;

					subtitles = "パラメータＹ";
					SetParameter(subtitles, argValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 天井吊材垂木受け(上下一連部材)ダクト回り並/斜ツバ
		/// <summary>
		/// 天井吊材垂木受け(上下一連部材)ダクト回り並/斜ツバ
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisForSupportSteelVerticalSteelForDuctToSlab(ModifyOnAxisArg arg)
		{
			double parameterX, parameterY;												//最小値
			double roundValue;
			ValleLia.Math.Point nPoint, yChangePoint, leftPoint, rightPoint, centerPointOfUpper, centerPointOfLower;
			string subtitles;
			double argValue;

			// Same rules as ModifyOnAxisForSupportSteelVerticalSteelToSlab2, without reading
			// パラメータ⑯. The left and right handles set X with half-change shifts along YVector, and
			// the center handles set Y with half-change shifts along Vector.
			parameterX = GetParameterDouble("パラメータＸ");
			parameterY = GetParameterDouble("パラメータＹ");
			if (arg.Name == "LeftPoint" || arg.Name == "RightPoint") {
				//基準点が支持材センターかどうか
				if (arg.basePointIsCenter) {
					//引き数は半分
					roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value * 2);
					//切り上げ処理 =△Y
					roundValue = Calc.RoundEntity(roundValue);
				} else {
					roundValue = Calc.GetAboveMinimumValue(false, parameterX, arg.Value);
					//切り上げ処理
					roundValue = Calc.RoundEntity(roundValue);
					// Example: X 250 → 210 with LeftPoint moves BasePoint 20 along +YVector. The
					// same edit with RightPoint moves it 20 along −YVector.
					if (arg.Name == "LeftPoint") {
						//新しいベース点
						leftPoint = YVector * ((parameterX - roundValue) / 2);
						nPoint = BasePoint + leftPoint;
						BasePoint = nPoint;
					}
					if (arg.Name == "RightPoint") {
						rightPoint = YVector * ((parameterX - roundValue) / 2);
						nPoint = BasePoint - rightPoint;
						BasePoint = nPoint;
					}
				}
				argValue = roundValue;

				subtitles = "パラメータＸ";
				SetParameter(subtitles, argValue.ToString());
			} else {
				if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower") {
					//基準点が支持材センターかどうか
					if (arg.basePointIsCenter) {
						//引き数は半分
						roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value * 2);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
					} else {
						roundValue = Calc.GetAboveMinimumValue(false, parameterY, arg.Value);
						//切り上げ処理 =△Y
						roundValue = Calc.RoundEntity(roundValue);
						if (arg.Name == "CenterPointOfUpper") {
							yChangePoint = Vector * ((parameterY - roundValue) / 2);
							centerPointOfUpper = BasePoint + yChangePoint;
							BasePoint = centerPointOfUpper;
						} else {
							if (arg.Name == "CenterPointOfLower") {
								centerPointOfLower = Vector * ((parameterY - roundValue) / 2);
								nPoint = BasePoint - centerPointOfLower;
								BasePoint = nPoint;
							}
						}
					}
					argValue = roundValue;

					subtitles = "パラメータＹ";
					SetParameter(subtitles, argValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region 同吊りボルト振れ止め支持材（鋼製）
		/// <summary>
		/// 同吊りボルト振れ止め支持材（鋼製）
		/// </summary>
		void ModifyOnPlaneForHangingBandWithSteadyRest(ModifyOnPlaneArg arg)
		{
			double setValue;
			double plusValue;
			double offsetValue;
			double setAxisValue;
			double setAxis;
			string subtitle;
			string horizontalName;
			string verticalName;

			// A plane drag adjusts two parameters at once, with the axes crossed. arg.YValue is
			// added to the horizontal one (② left, ③ right) and arg.XValue to the vertical one (④
			// left, ⑤ right). BasePoint is not moved.
			if (arg.Name == "LeftHangBandPoint") {							//処理対象左側
				horizontalName = "パラメータ②";
				verticalName = "パラメータ④";											//新しく設定する値ルール
				offsetValue = arg.YValue;													//XYZ軸端点からのずれ
				// Each sum goes through Calc.Round with 2 and is written with no further limit.
				// Example: ② = 120 and YValue = 15 give 135.
				plusValue = ValleLia.Math.Calc.Round(GetParameterDouble(horizontalName) + offsetValue, 2);		//プラス値
				setAxisValue = arg.XValue;													//セットするずれ
				setAxis = ValleLia.Math.Calc.Round(GetParameterDouble(verticalName) + setAxisValue, 2);		//端部プレートからのY軸ずれ
				setValue = plusValue;											//新しく設定する値
				SetParameter(horizontalName, setValue.ToString());
				setValue = setAxis;											//新しく設定する値
				SetParameter(verticalName, setValue.ToString());
			} else {
				// Names other than these two handles leave every parameter unchanged.
				if (arg.Name == "RightHangBandPoint") {						//処理対象右側
					subtitle = "パラメータ③";
					verticalName = "パラメータ⑤";											//新しく設定する値ルール
					offsetValue = arg.YValue;													//XYZ軸端点からのずれ
					plusValue = ValleLia.Math.Calc.Round(GetParameterDouble(subtitle) + offsetValue, 2);			//プラス値
					setAxisValue = arg.XValue;													//セットするずれ
					setAxis = ValleLia.Math.Calc.Round(GetParameterDouble(verticalName) + setAxisValue, 2);		//端部プレートからのY軸ずれ
					setValue = plusValue;
					SetParameter(subtitle, setValue.ToString());
					setValue = setAxis;
					SetParameter(verticalName, setValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 吊りボルト類
		/// <summary>
		/// 吊りボルト類
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnPlaneForHanger(ModifyOnPlaneArg arg)
		{
			double setValue;
			double plusValue;
			double offsetValue;
			double setAxisValue;
			double setAxis;
			string subtitle;
			string horizontalName;
			string verticalName;

			// Same crossed-axis update as ModifyOnPlaneForHangingBandWithSteadyRest, but the
			// horizontal parameters are ⑥ (left) and ⑦ (right). The vertical ones are again ④ and
			// ⑤, shared with that method.
			if (arg.Name == "LeftClamperHangerPoint") {										//処理対象左側
				horizontalName = "パラメータ⑥";
				verticalName = "パラメータ④";										//新しく設定する値ルール
				offsetValue = arg.YValue;												//XYZ軸端点からのずれ
				plusValue = ValleLia.Math.Calc.Round(GetParameterDouble(horizontalName) + offsetValue, 2);	//プラス値
				setAxisValue = arg.XValue;												//セットするずれ
				// Example: ④ = 80 and XValue = −12 give 68 for the left clamper.
				setAxis = ValleLia.Math.Calc.Round(GetParameterDouble(verticalName) + setAxisValue, 2);		//端部プレートからのY軸ずれ
				setValue = plusValue;										//新しく設定する値

				SetParameter(horizontalName, setValue.ToString());
				setValue = setAxis;										//新しく設定する値
				SetParameter(verticalName, setValue.ToString());
			} else {
				if (arg.Name == "RightClamperHangerPoint") {							//処理対象右側
					subtitle = "パラメータ⑦";
					verticalName = "パラメータ⑤";												//新しく設定する値ルール
					offsetValue = arg.YValue;														//XYZ軸端点からのずれ
					plusValue = ValleLia.Math.Calc.Round(GetParameterDouble(subtitle) + offsetValue, 2);					//プラス値
					setAxisValue = arg.XValue;														//セットするずれ
					setAxis = ValleLia.Math.Calc.Round(GetParameterDouble(verticalName) + setAxisValue, 2);				//端部プレートからのY軸ずれ
					setValue = plusValue;												//新しく設定する値

					SetParameter(subtitle, setValue.ToString());
					setValue = setAxis;												//新しく設定する値
					SetParameter(verticalName, setValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 設備機器用振れ止め支持（鋼製）
		/// <summary>
		/// 設備機器用振れ止め支持（鋼製）
		/// </summary>
		/// <param name="arg"></param>
		void ModifyRectangleEdgeForSteadyRestForAirConditioningEquipment(ModifyRectangleEdgeArg arg)
		{
			double xRev;	//X符号逆転
			double yRev;	//Y符号逆転

			// The corner name picks sign flips that turn a drag away from the center into a
			// positive size: left corners flip X and bottom corners flip Y. Any other name returns
			// at once, before Backup, so nothing is recorded or changed.
			if (arg.Name == "LeftTopPointOfLower") {			//左上
				xRev = -1;
				yRev = 1;
			} else {
				if (arg.Name == "LeftBottomPointOfLower") {		//左下
					xRev = -1;
					yRev = -1;
				} else {
					if (arg.Name == "RightTopPointOfLower") {	//右上
						xRev = 1;
						yRev = 1;
					} else {
						if (arg.Name == "RightBottomPointOfLower") {//右下
							xRev = 1;
							yRev = -1;
						} else {
							GC.KeepAlive(this);
							return;
						}
					}
				}
			}
			Backup();
			// Each flipped drag value becomes the new size directly. It is floored at 0.01, so a
			// drag past the opposite side cannot give a zero or negative size.
			double x_humay = System.Math.Max(((arg.XValue) * (xRev)), 0.01);
			double y_humay = System.Math.Max(((arg.YValue) * (yRev)), 0.01);
			double baseX = GetParameterDouble("パラメータＸ");												//取得値内部いじるのはここより下はやめるといい
			double baseY = GetParameterDouble("パラメータＹ");
			double baseZ = GetParameterDouble("パラメータＺ");
			string subtitle;
			ValleLia.Math.Point nPoint;
			ValleLia.Math.Point xChangePoint, yChangePoint;
			// BasePoint moves by half of each size change. The X drag is compared with パラメータＹ and
			// moves along Vector, and the Y drag is compared with パラメータＺ and moves along YVector.
			// Example: RightTopPointOfLower with XValue 150, YValue 80, Y 100 and Z 60 moves
			// BasePoint 25 along Vector and 10 along YVector.
			double radiusValue;
			//ｙ軸変更
			yChangePoint = YVector * (((y_humay - baseZ)) / 2) * yRev;
			//ｘ軸変更	Y軸の変更を加算
			xChangePoint = Vector * (((x_humay - baseY)) / 2) * xRev + yChangePoint;
			//加算
			nPoint = BasePoint + xChangePoint;
			BasePoint = nPoint;

			// The stored sizes are rounded only after the shift, which used the unrounded ones.
			// The X drag is stored in パラメータＹ and the Y drag in パラメータＺ.
			radiusValue = Calc.Round(x_humay, 2);
			subtitle = "パラメータＹ";
			SetParameter(subtitle, radiusValue.ToString());
			radiusValue = Calc.Round(y_humay, 2);
			subtitle = "パラメータＺ";
			SetParameter(subtitle, radiusValue.ToString());
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 設備機器用振れ止め支持（鋼製）間隔１、間隔２をセットする
		/// </summary>
		/// <param name="arg"></param>
		void MachineParamChangeForSteadyRestForAirConditioningEquipment(ModifyOnAxisArg arg)
		{
			// Backup runs before the name is checked, so it runs even when no interval changes.
			Backup();
			double limitationValue; //制限値
			double setValue;		//新規値
			double factValue;		//取得値
			double baseValue;		//取得値
			double variousValue;
			string subtitle;

			double baseX = GetParameterDouble("パラメータＸ");				//取得値内部いじるのはここより下はやめるといい
			string parameterName;										//ルール名のセグメント
			// The two intervals share パラメータＸ. Each new interval is floored at 0.01 and then capped
			// so that it plus the other interval does not exceed X. Example: X = 500, ② = 200 and
			// a requested ① of 350 give 300. Because the cap comes last, it wins if X − ② is below
			// 0.01.
			if (arg.Name == "AntiSwayInterval1") {
				factValue = GetParameterDouble("パラメータ②");										//「間隔２」の取得
				setValue = System.Math.Max(arg.Value, 0.01);								//変更値0.01以上を取る
				limitationValue = baseX - factValue;								//制限する値
				//　　新規値が制限値以上だったとき
				if (setValue > limitationValue) {
					setValue = limitationValue;										//設定可能値に収まって居ない為設定値を変更する
				}
				variousValue = ValleLia.Math.Calc.Round(setValue, 2);
				subtitle = "パラメータ①";
				SetParameter(subtitle, variousValue.ToString());
			} else {
				// This mirrors the first branch with ① and ② swapped. A name matching neither
				// branch writes nothing.
				if (arg.Name == "AntiSwayInterval2") {
					baseValue = GetParameterDouble("パラメータ①");										//「間隔１」の取得
					setValue = System.Math.Max(arg.Value, 0.01);								//変更値0.01以上を取る
					factValue = baseX - baseValue;								//制限する値
					//　　新規値が制限値以上だったとき
					if (setValue > factValue) {
						setValue = factValue;											//設定可能値に収まって居ない為設定値を変更する
					}
					variousValue = ValleLia.Math.Calc.Round(setValue, 2);
					parameterName = "パラメータ②";
					SetParameter(parameterName, variousValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region Ｒ部高さ寸法変更

		/// <summary>
		/// Ｒ部高さ寸法変更
		/// </summary>
		/// <param name="arg"></param>
		void ModifyOnAxisHangerHeight(ModifyOnAxisArg arg)
		{
			double limitationValue;
			double maxLimitationValue;
			double minLimitationValue;
			double setAxisValue;		//新規XYZ軸
			double factorValue;			//取得値
			double factorAxisValue;		//取得XYZ軸
			double calcAveValue;		//計算平均値
			double variousValue;
			double moveValue;
			double setAxisValue1;
			double setAxisValue2;
			double factorValue3;
			double ratio1;
			double ratio2;
			string subtitle;
			ValleLia.Math.Point argTemp, basePointTemp;
			//取得
			factorValue = GetParameterDouble("パラメータＸ");
			//UPチャネルの板厚
			factorAxisValue = GetParameterDouble("パラメータ①");
			//最大Ｒ
			double setAxisValue3 = GetParameterDouble("パラメータ⑥");
			//最低Ｒ
			double setAxisValue4 = GetParameterDouble("パラメータ⑦");
			double offsetValue1; //Ｘ棒・Ｙ棒（左・上）間の距離
			double offsetValue2; //Ｘ棒・Ｙ棒（右・下）間の距離

			// Both handles take arg.Value as a change to パラメータＸ. The lower limit is the largest of
			// ①, ⑥ and ⑦, each counted as 0 if negative. A new X at or below that limit becomes
			// limit + 0.001.
			if (arg.Name == "AllHangerPoint") {										//処理対象全体の操作の場合
				//変更値（並ばない変更値）
				setAxisValue = arg.Value + factorValue;
				//最大制限値
				if (setAxisValue3 < 0) {
					maxLimitationValue = 0;
				} else {
					maxLimitationValue = setAxisValue3;
				}
				//最小制限
				if (setAxisValue4 < 0) {
					minLimitationValue = 0;
				} else {
					minLimitationValue = setAxisValue4;
				}

				if (factorAxisValue < 0) {
					limitationValue = 0;
				} else {
					limitationValue = factorAxisValue;
				}

				//制限値の設定
				if (limitationValue < maxLimitationValue) {
					limitationValue = maxLimitationValue;
				}
				//比較値
				if (limitationValue < minLimitationValue) {
					limitationValue = minLimitationValue;
				}

				// Example: X = 100 with ① = 5, ⑥ = 40 and ⑦ = 30 gives a limit of 40. A change of
				// −70 gives 30, which becomes 40.001 before rounding.
				if (setAxisValue < limitationValue || ValleLia.Math.Calc.IsNearValue(setAxisValue, limitationValue)) {
					setAxisValue = limitationValue + 0.001;					//少数点を考慮してちょっぴり余裕を持たせる
				}
				calcAveValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
				subtitle = "パラメータＸ";									//新しく設定する値ルール
				SetParameter(subtitle, calcAveValue.ToString());
			} else {
				// BaseHangerPoint also moves BasePoint opposite Normal by the change in X that was
				// actually applied.
				if (arg.Name == "BaseHangerPoint") {					//処理対象全体の操作の場合
																		//変更値（並ばない変更値）
					variousValue = arg.Value;
					setAxisValue = variousValue + factorValue;
					if (factorAxisValue < 0) {
						limitationValue = 0;
					} else {
						limitationValue = factorAxisValue;
					}
					//最大制限値
					if (setAxisValue3 < 0) {
						maxLimitationValue = 0;
					} else {
						maxLimitationValue = setAxisValue3;
					}
					//最小制限
					if (setAxisValue4 < 0) {
						minLimitationValue = 0;
					} else {
						minLimitationValue = setAxisValue4;
					}

					if (limitationValue < maxLimitationValue) {
						limitationValue = maxLimitationValue;
					}

					if (limitationValue < minLimitationValue) {
						limitationValue = minLimitationValue;
					}

					moveValue = variousValue;
					if (setAxisValue < limitationValue || ValleLia.Math.Calc.IsNearValue(setAxisValue, limitationValue)) {
						setAxisValue = limitationValue + 0.001;					//少数点を考慮してちょっぴり余裕を持たせる
						// When clamped, the move is recomputed from the clamped X. Example: X =
						// 100, limit 40 and change −70 make X 40.001 and moveValue −59.999, so
						// BasePoint moves 59.999 along +Normal. The move uses the unrounded X.
						moveValue = setAxisValue - factorValue;
					}
					calcAveValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
					subtitle = "パラメータＸ";											//新しく設定する値ルール
					SetParameter(subtitle, calcAveValue.ToString());
					argTemp = base.Normal * moveValue;
					basePointTemp = BasePoint - argTemp;
					BasePoint = basePointTemp;
				}
			}

			// This part runs for every arg.Name, including names that matched neither branch. It
			// re-reads パラメータＸ after the write above.
			setAxisValue2 = GetParameterDouble("パラメータ④");
			setAxisValue1 = GetParameterDouble("パラメータ⑤");
			setAxisValue3 = GetParameterDouble("パラメータ⑥");
			setAxisValue4 = GetParameterDouble("パラメータ⑦");
			factorValue = GetParameterDouble("パラメータＸ");
			GetParameterDouble("パラメータ①");
			factorValue3 = GetParameterDouble("パラメータ③");
			GetParameterDouble("パラメータＹ");
			GetParameterDouble("パラメータＺ");
			//ｷｬﾝﾊﾟ間距離
			offsetValue1 = factorValue - setAxisValue3 - factorValue3;
			// The span for ④ is X − ⑥ − ③, and ④ is kept between half of it and all of it. A ratio
			// at or below 0.5 sets ④ to half the span, a ratio at or above 1 sets it to the whole
			// span, and anything between leaves ④ alone. Example: X = 200, ⑥ = 20 and ③ = 30 give
			// 150, so ④ = 60 becomes 75, ④ = 160 becomes 150, and ④ = 100 stays.
			ratio2 = setAxisValue2 / offsetValue1;
			if (ratio2 < 0.5 || ValleLia.Math.Calc.IsNearValue(ratio2, 0.5)) {
				calcAveValue = ValleLia.Math.Calc.Round(offsetValue1 * 0.5, 2);
				subtitle = "パラメータ④";											//新しく設定する値ルール
				SetParameter(subtitle, calcAveValue.ToString());						//④
			} else {
				if (ratio2 > 1 || ValleLia.Math.Calc.IsNearValue(ratio2, 1)) {
					calcAveValue = ValleLia.Math.Calc.Round(offsetValue1, 2);
					subtitle = "パラメータ④";											//新しく設定する値ルール
					SetParameter(subtitle, calcAveValue.ToString());				//距離値
				}
			}
			offsetValue2 = factorValue - setAxisValue4 - factorValue3;
			// ⑤ gets the same treatment against X − ⑦ − ③. A zero span makes the double division
			// yield Infinity or NaN rather than throw.
			ratio1 = setAxisValue1 / offsetValue2;
			if (ratio1 < 0.5 || ValleLia.Math.Calc.IsNearValue(ratio1, 0.5)) {
				calcAveValue = ValleLia.Math.Calc.Round(offsetValue2 * 0.5, 2);
				subtitle = "パラメータ⑤";											//新しく設定する値ルール
				SetParameter(subtitle, calcAveValue.ToString());						//⑤
			} else {
				if (ratio1 > 1 || ValleLia.Math.Calc.IsNearValue(ratio1, 1)) {
					calcAveValue = ValleLia.Math.Calc.Round(offsetValue2, 2);
					subtitle = "パラメータ⑤";											//新しく設定する値ルール
					SetParameter(subtitle, calcAveValue.ToString());				//距離値
				}
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region 吊りボルト下地アングル類（２）の長辺、短辺移動
		/// <summary>
		///  吊りボルト下地アングル類（２）の長辺、短辺移動
		/// </summary>
		/// <param name="arg"></param>
		/// <param name="partsID"></param>
		void ModifyOnAxisForHangingBandWithSteadyRestLength(ModifyOnAxisArg arg, PartsID partsID)
		{
			double variousValue;
			double setValue;
			double setZValue;
			double temp;
			string subtitle;
			double calcZ, calcA, setY, setX, z1, factorValue, endValue;
			double base1, base0;
			string SubStr, SubStr1;
			double xa;
			double setZ;
			double calc, calc1;
			double ratio;
			double setAxisValue;

			double baseZ = GetParameterDouble("パラメータＺ");						//取得値内部いじるのはここより下はやめるといい
			//UPチャネル板厚取得
			setZValue = GetParameterDouble("パラメータ①");
																					//変更値（並ばない変更値）
			variousValue = arg.Value;
			// The change is applied to パラメータＺ and floored at ①, so a result at or near ① becomes ①
			// exactly. Z is written before the other parameters are re-read.
			setValue = variousValue + baseZ;
			if (ValleLia.Math.Calc.IsNearValue(setValue, setZValue) || setValue < setZValue) {
				setValue = setZValue;										//制限値になっているので値をセットしなおす
			}
			temp = ValleLia.Math.Calc.Round(setValue, 2);
			subtitle = "パラメータＺ";
			SetParameter(subtitle, temp.ToString());

			calcZ = GetParameterDouble("パラメータ④");
			calcA = GetParameterDouble("パラメータ⑤");
			setY = GetParameterDouble("パラメータ②");
			setX = GetParameterDouble("パラメータ③");
			z1 = GetParameterDouble("パラメータＺ");
			factorValue = GetParameterDouble("パラメータ⑪");

			// The larger of ② and ③ (base1) is paired with its interval name, ② with ④ and ③ with
			// ⑤. The smaller (base0) is paired with the other name. On a tie, ③ and ⑤ count as the
			// larger.
			if (setY > setX) {
				base1 = setY;
			} else {
				base1 = setX;
			}

			if (setY > setX) {
				SubStr = "パラメータ④";
			} else {
				SubStr = "パラメータ⑤";
			}

			if (setY > setX) {
				base0 = setX;
			} else {
				base0 = setY;
			}

			if (setY > setX) {
				SubStr1 = "パラメータ⑤";
			} else {
				SubStr1 = "パラメータ④";
			}

			// The minimum Z depends on the part. For side parts it is the larger of ① and base1;
			// otherwise it is base1 + ①, or just base1 when base1 is near zero. A Z at or below
			// this minimum is raised to it and written again.
			if (partsID.IsHangingBandWithSteadyRestSide()) {
				xa = setZValue;
				if (setZValue < base1) {
					xa = base1;
				}
			} else {
				xa = base1;
				if (!ValleLia.Math.Calc.IsNearZero(base1)) {
					xa = base1 + setZValue;
				}
			}
			setZ = z1;
			if (z1 < xa || ValleLia.Math.Calc.IsNearValue(z1, xa)) {
				setZ = ValleLia.Math.Calc.Round(xa, 2);

				subtitle = "パラメータＺ";
				SetParameter(subtitle, setZ.ToString());
			}
			// For parts other than the side variant, ① is taken off Z before the spans are
			// measured. The stored Z still includes ①.
			if (!partsID.IsHangingBandWithSteadyRestSide()) {
				setZ = setZ - setZValue;
			}

			endValue = GetParameterDouble("パラメータ⑥");
			// The span for the larger side is Z − base1 − ⑪, and the interval minus ⑥ is compared
			// with it. At or below half, the interval becomes half the span plus ⑥; at or above
			// the whole, it becomes the span plus ⑥. The result is floored at 0.001 and stored
			// unrounded. Example: ② = 40, ③ = 30, ① = 5, Z = 200, ⑪ = 10, ⑥ = 20 on a non-side
			// part give a span of 145, and ④ = 50 gives ratio 0.21, so ④ becomes 92.5.
			calc = setZ - base1 - factorValue;
			ratio = ((setY > setX ? calcZ : calcA) - endValue) / calc;
			if (ratio < 0.5 || ValleLia.Math.Calc.IsNearValue(ratio, 0.5)) {
				variousValue = calc * 0.5 + endValue;
				if (ValleLia.Math.Calc.IsNearZero(variousValue) || variousValue < 0) {
					variousValue = 0.001;
				}
				setAxisValue = variousValue;
				SetParameter(SubStr, setAxisValue.ToString());
			} else {
				if (ratio > 1 || ValleLia.Math.Calc.IsNearValue(ratio, 1)) {
					variousValue = calc + endValue;
					if (ValleLia.Math.Calc.IsNearZero(variousValue) || variousValue < 0) {
						variousValue = 0.001;
					}
					setAxisValue = variousValue;
					SetParameter(SubStr, setAxisValue.ToString());
				}
			}

			// The same rule applies to the smaller side with span Z − base0 − ⑪. In the example
			// above, base0 = 30 gives 155, so ⑤ is held between 97.5 and 175.
			calc1 = setZ - base0 - factorValue;
			ratio = ((setY > setX ? calcA : calcZ) - endValue) / calc1;
			if (ratio < 0.5 || ValleLia.Math.Calc.IsNearValue(ratio, 0.5)) {
				variousValue = calc1 * 0.5 + endValue;
				if (ValleLia.Math.Calc.IsNearZero(variousValue) || variousValue < 0) {
					variousValue = 0.001;
				}
				setAxisValue = variousValue;
				SetParameter(SubStr1, setAxisValue.ToString());
			} else {
				if (ratio > 1 || ValleLia.Math.Calc.IsNearValue(ratio, 1)) {
					variousValue = calc1 + endValue;
					if (ValleLia.Math.Calc.IsNearZero(variousValue) || variousValue < 0) {
						variousValue = 0.001;
					}
					setAxisValue = variousValue;
					SetParameter(SubStr1, setAxisValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region  吊りボルト下地アングル類（２）端部位置割り出し・長辺
		/// <summary>
		///  吊りボルト下地アングル類（２）端部位置割り出し・長辺
		/// </summary>
		/// <param name="arg"></param>
		/// <param name="partsID"></param>
		void ModifyOnAxisForHangingBandWithSteadyRestBasePoint(ModifyOnAxisArg arg, PartsID partsID)
		{
			double baseS;
			double updnchanne1D;				//UP下地アングル類(1)板厚
			double setAxisValue2;
			double factorAxisValue3;
			double variousValue;
			double setValue;
			double zDirectionMove;
			double setZ;
			string subtitle;
			ValleLia.Math.Point setVariousValue3, setVariousValue4;
			double difference, releas, temp1, temp, Length;
			double SetupZ, prevTemp1;
			string SetupZDeg, nowTemp;
			double z1, setVanguard1, prevdegZ, factorValue4;
			double setVariousValue1;
			double setAxisValue;

			updnchanne1D = GetParameterDouble("パラメータ①");

			factorAxisValue3 = GetParameterDouble("パラメータ②");
			setAxisValue2 = GetParameterDouble("パラメータ③");
			// arg.Value is a change to パラメータＺ, and the floor is the larger of ② and ③ plus ①.
			// Example: Z = 100, ① = 5, ② = 40 and ③ = 30 give a floor of 45, so a change of −70,
			// which would give 30, makes Z 45.
			variousValue = arg.Value;
			setValue = variousValue + GetParameterDouble("パラメータＺ");
																   //Z方向移動量
			if (factorAxisValue3 < setAxisValue2) {
				zDirectionMove = setAxisValue2;
			} else {
				zDirectionMove = factorAxisValue3;
			}
			baseS = variousValue;
			// When clamped, baseS becomes the change actually applied, −(old Z − ① − larger),
			// which is −55 in the example. BasePoint then moves by −Normal × baseS, that is 55
			// along +Normal. An unclamped change of −20 moves it 20 along +Normal.
			if (setValue < zDirectionMove + updnchanne1D || ValleLia.Math.Calc.IsNearValue(setValue,zDirectionMove + updnchanne1D)) {
				setValue = zDirectionMove + updnchanne1D;
				baseS = -(GetParameterDouble("パラメータＺ") - updnchanne1D - zDirectionMove);
			}
			setZ = ValleLia.Math.Calc.Round(setValue, 2);
			subtitle = "パラメータＺ";
			SetParameter(subtitle, setZ.ToString());

			setVariousValue3 = base.Normal * baseS;

			setVariousValue4 = BasePoint - setVariousValue3;
			BasePoint = setVariousValue4;
			// The values are re-read after the write, so the interval checks use the stored,
			// rounded Z.
			difference = GetParameterDouble("パラメータ④");
			releas = GetParameterDouble("パラメータ⑤");
			temp1 = GetParameterDouble("パラメータ②");
			temp = GetParameterDouble("パラメータ③");
			Length = GetParameterDouble("パラメータＺ");

			// The larger of ② and ③ sets SetupZ and pairs with its interval (② with ④, ③ with ⑤),
			// and the smaller pairs with the other. On a tie, ③ and ⑤ count as the larger.
			if (temp1 > temp) {

				SetupZ = temp1;
			} else {

				SetupZ = temp;
			}
			if (temp1 > temp) {

				SetupZDeg = "パラメータ④";
			} else {

				SetupZDeg = "パラメータ⑤";
			}
			if (temp1 > temp) {

				prevTemp1 = temp;
			} else {

				prevTemp1 = temp1;
			}
			if (temp1 > temp) {

				nowTemp = "パラメータ⑤";
			} else {

				nowTemp = "パラメータ④";
			}
			z1 = Length;
			setVanguard1 = SetupZ + updnchanne1D;
			// Z is checked against larger + ① once more, now using the stored value.
			if (Length < setVanguard1 || ValleLia.Math.Calc.IsNearValue(Length,setVanguard1)) {
				z1 = ValleLia.Math.Calc.Round(setVanguard1, 2);
				subtitle = "パラメータＺ";
				SetParameter(subtitle, z1.ToString());
			}

			// Unlike ModifyOnAxisForHangingBandWithSteadyRestLength, the spans here subtract only
			// ① and the side size, and the intervals are compared without an ⑥ offset. The ratio
			// rules are the same: at or below half gives half the span, at or above the whole
			// gives the whole span, and the result is floored at 0.001 and rounded.
			prevdegZ = z1 - updnchanne1D;
			variousValue = prevdegZ - SetupZ;
			setVariousValue1 = (temp1 > temp ? difference : releas) / variousValue;

			// If Z sits exactly on its floor, the span is 0. A positive interval divided by 0
			// gives +Infinity, which takes the second branch and ends at 0.001.
			if (setVariousValue1 < 0.5 || ValleLia.Math.Calc.IsNearValue(setVariousValue1 , 0.5)) {
				setAxisValue = variousValue * 0.5;
				if (ValleLia.Math.Calc.IsNearZero(setAxisValue) || setAxisValue < 0) {
					setAxisValue = 0.001;
				}
				setAxisValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
				SetParameter(SetupZDeg, setAxisValue.ToString());
			} else {
				if (setVariousValue1 > 1 || ValleLia.Math.Calc.IsNearValue(setVariousValue1, 1)) {
					setAxisValue = variousValue;
					if (ValleLia.Math.Calc.IsNearZero(setAxisValue) || setAxisValue < 0) {
						setAxisValue = 0.001;
					}
					setAxisValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
					SetParameter(SetupZDeg, setAxisValue.ToString());
				}
			}
			// The smaller side uses span z1 − ① − smaller and is handled the same way.
			factorValue4 = prevdegZ - prevTemp1;
			setVariousValue1 = (temp1 > temp ? releas : difference) / factorValue4;

			if (setVariousValue1 < 0.5 || ValleLia.Math.Calc.IsNearValue(setVariousValue1, 0.5)) {
				setAxisValue = factorValue4 * 0.5;
				if (ValleLia.Math.Calc.IsNearZero(setAxisValue) || setAxisValue < 0) {
					setAxisValue = 0.001;
				}
				setAxisValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
				SetParameter(nowTemp, setAxisValue.ToString());
			} else {
				if (setVariousValue1 > 1 || ValleLia.Math.Calc.IsNearValue(setVariousValue1, 1)) {
					setAxisValue = factorValue4;
					if (ValleLia.Math.Calc.IsNearZero(factorValue4) || factorValue4 < 0) {
						setAxisValue = 0.001;
					}
					setAxisValue = ValleLia.Math.Calc.Round(setAxisValue, 2);
					SetParameter(nowTemp, setAxisValue.ToString());
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
