/*
 * Converts mapping-table entries into values for an imported Revit machine. The table holds text
 * expressions with bracketed parameter names, which are resolved against the Revit instance, its
 * part, its family or Rebro data. The results are then used as numbers, yes/no flags or text. The
 * ReplacementMappingMachine_GetMappingValue overloads parse those expressions and call the
 * GetValueAtInstance overloads, where the text form does the lookups that the number and flag
 * forms convert. Three methods consume the results: one rotates and offsets the machine, one
 * spreads an evaluated total over the machine's parametric sizes, and one builds, places and
 * connects a duct box chamber.
 */
namespace ValleLia.Commands.RebroLink
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using ValleLia.Entities;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities.Architecture;
	using ValleLia.Entities.Facility;
	using ValleLia.Entities.FacilityItems;

	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Tools;
	using RebroLinkForRevit.Documents;
	using RebroLinkForRevit.Elements;

	using SpreadsheetGear;


	public partial class RevitImport : FacilityCommand
	{
		/// <summary>
		/// Builds the chamber that goes with an imported machine and returns it, or returns null
		/// when no box part matches the sizes. Size, placement and insulation come from the mapping
		/// table, falling back to the chamber bounding box and to the defaults set below.
		/// </summary>
		private Chamber ReplacementMappingMachine_CreateDiffuserBox(ContentsItem contentsItem, FacilityEntity newEntity, RevitMEPPartsInstance mepPartsInstance, RevitMEPFamilyMapping mapping, PartsFolder partsFolder, ref PartsItem partsItem, CEQItem ceqItem, FacilityEntity oldEntity, Box oldEntityBoundingBox, Box chamberBoundingBox, DbEntities replacedEntities)
		{
			//ボックスのサイズを取得
			Point boxCenter = chamberBoundingBox.Center;
			double boxWidth = chamberBoundingBox.Width;
			double boxHeight = chamberBoundingBox.Height;
			double boxDepth = chamberBoundingBox.Depth;

			// The flag stays false unless the mapping text is "はい" or "True", or a bracketed Revit
			// parameter reads exactly "はい". So by default the sizes come from the mapping table
			// below.
			bool isAutoSize = false;
			ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.ボックスサイズの自動取得"], ref isAutoSize);
			if (!isAutoSize) {
				// Each 10 stays in place if the lookup for its expression fails before evaluation,
				// for example when a named parameter isn't found.
				double lengthValue = 10;
				double widthValue = 10;
				double thicknessValue = 10;
				ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.BL(長さ)"], ref lengthValue);
				ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.BW(幅)"], ref widthValue);
				ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.BH(厚み)"], ref thicknessValue);
				// Length, width and thickness map onto the width, height and depth used for both
				// the part search and the chamber sizes.
				boxWidth = lengthValue;
				boxHeight = widthValue;
				boxDepth = thicknessValue;
			}

			//ボックスの高さを取得
			double boxOffset = Point.Valvavan(boxCenter - newEntity.BasePoint, newEntity.Normal);
			bool isAutoPosition = false;
			ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.ボックス位置の自動取得"], ref isAutoPosition);
			if (!isAutoPosition) {
				double heightValue = 0;
				ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.LH(高さ)"], ref heightValue);
				// A height lookup that fails before evaluation leaves an offset of 0, which puts
				// the box at the base point's level.
				boxOffset = heightValue;
			}

			//ボックスの配置情報を作成
			PartsAlignmentInfo alignmentInfo = new PartsAlignmentInfo();
			// With ReviseAngle the box keeps the bounding box's own orientation. Otherwise its
			// axes come from the bounding-box rectangle taken against the machine normal.
			if (mapping.ReviseAngle) {
				alignmentInfo.Vector = chamberBoundingBox.Vector;
				alignmentInfo.Normal = chamberBoundingBox.Normal;
			}
			else {
				ValleLia.Math.Rectangle rectangle = chamberBoundingBox.GetRectangle(newEntity.Normal);
				alignmentInfo.Vector = rectangle.Vector;
				alignmentInfo.Normal = rectangle.Normal;
			}
			// With RevisePoint the box keeps its center across the normal, and only its position
			// along the normal becomes base-point level plus boxOffset. Otherwise it sits at the
			// base point, shifted by boxOffset along the normal.
			if (mapping.RevisePoint) {
				alignmentInfo.Point = boxCenter + newEntity.Normal * (Point.Valvavan(newEntity.BasePoint - boxCenter, newEntity.Normal) + boxOffset);
			}
			else {
				alignmentInfo.Point = newEntity.BasePoint + newEntity.Normal * boxOffset;
			}

			//ボックスのパーツを取得
			SpotPartsTreeLanguage language = PartsID.GetPartsLanguage(newEntity.PartsSheetID);
			double[] boxSizes = new double[] { boxWidth, boxHeight, boxDepth };
			PartsItem boxPartsItem = MappingPartsControl.GetPartsItem(this.partsCache.GetPartsFolder(this.Database, PartsID.GetDuctBoxFolderPartsID().GetPartsIDByLanguage(language)), boxSizes);
			// This return comes before the machine is moved and before any chamber entity is
			// created, so a missing part leaves the machine untouched.
			if (boxPartsItem == null) {
				return null;
			}
			alignmentInfo.Scale = 1;

			//機器をボックスの位置に移動
			if (mapping.RevisePoint) {
				MoveArg moveArg = new MoveArg();
				Point yMoveVector = newEntity.YVector * Point.Valvavan(alignmentInfo.Point - newEntity.BasePoint, newEntity.YVector);
				moveArg.MoveVector = newEntity.Vector * Point.Valvavan(alignmentInfo.Point - newEntity.BasePoint, newEntity.Vector) + yMoveVector;
				newEntity.Move(moveArg);
				oldEntityBoundingBox += moveArg.MoveVector;
			}

			//保温の設定を取得
			bool insulationType = false;
			ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.外貼り保温"], ref insulationType);
			double insulationThickness = 25;
			ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters["Parametric.保温厚"], ref insulationThickness);

			//チャンバーを作成
			Chamber chamber = this.CreateEntity(typeof(Chamber)) as Chamber;
			// The chamber takes its entity type and part from the box part item and its property
			// cache from the CEQ item's machine part. Layer, paint and pen settings come from the
			// replaced entity.
			chamber.EntityTypeName = boxPartsItem.ParentFolder.EntityTypeName;
			chamber.SetPartsID(boxPartsItem.PartsID, boxPartsItem.SheetRevisionID);
			chamber.SetPropertiesCache(ceqItem.Machine.PartsItem.PropertyDatasReferrer);
			chamber.PartsAlignmentInfo = alignmentInfo;
			chamber.LayerID = oldEntity.LayerID;
			chamber.Paint = oldEntity.Paint;
			chamber.PenColor = oldEntity.PenColor;
			chamber.PenWidth = oldEntity.PenWidth;
			chamber.PenPattern = oldEntity.PenPattern;
			chamber.SinglePenWidth = oldEntity.SinglePenWidth;
			chamber.SinglePenPattern = oldEntity.SinglePenPattern;
			chamber.Single = oldEntity.Single;
			chamber.NonAggregate = oldEntity.NonAggregate;
			// The chamber sizes are rounded to two decimals, while the part search above used the
			// unrounded values.
			chamber.WidthSize = Calc.Round(boxWidth, 2);
			chamber.HeightSize = Calc.Round(boxHeight, 2);
			chamber.DepthSize = Calc.Round(boxDepth, 2);
			chamber.InsulationType = insulationType;
			chamber.InsulationThickness = insulationThickness;

			//機器とチャンバーを接続
			ConnectArg connectArg = new ConnectArg();
			// When ConnectFent returns false, both the machine and the chamber are added to
			// replacedEntities here.
			if (!ConnectFent(newEntity, chamber, connectArg, replacedEntities)) {
				replacedEntities.Add(newEntity);
				replacedEntities.Add(chamber);
			}
			return chamber;
		}

		/// <summary>
		/// Looks up one parameter as text and returns false when it can't be resolved;
		/// returnValueText is cleared first, so a failed call leaves it empty. Rebro names go
		/// through the folder's parametric table to the entity's parametric value, or else to an
		/// entity property. Revit names are searched on the instance, then its part, then its MEP
		/// family.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string name, bool isRebroValue, ref string returnValueText)
		{
			string parameterValue = null;

			//値返却用の変数を初期化
			returnValueText = "";

			//MEP族を取得
			int mepFamilyID = mepPartsInstance.MEPFamilyID;
			// Both the MEP family and the part must exist for any lookup, Rebro ones included.
			RevitMEPFamily mepFamily = contentsItem.Contents.MEPFamilies[mepFamilyID];
			if (mepFamily == null)
			{
				return false;
			}

			//パーツを取得
			int revitPartsID = mepPartsInstance.PartsID;
			RevitParts revitParts = contentsItem.Contents.GetParts(revitPartsID);
			if (revitParts == null)
			{
				return false;
			}
			

			//パラメータ値を取得
			parameterValue = "0";
			if (isRebroValue) {
				//Rebroパラメータの場合
				string revitParameterName = null;
				if (partsFolder.ParametricDatas.TryGetValue(name, ref revitParameterName)) {
					parameterValue = entity.GetParametricValue(revitParameterName);
				}
				else if (entity.ContainsProperty(name)) {
					parameterValue = entity.GetPropertyValue(name);
				}
				else {
					return false;
				}
			}
			else {
				//Revitパラメータの場合
				bool founded = false;
				// At each level the first parameter with a matching name decides. A non-empty
				// value ends the search, while an empty value stops that level and moves on, so an
				// empty instance value can be supplied by the part or family.
				foreach (RevitParameter revitParameter in mepPartsInstance.Parameters) {
					if (name == revitParameter.Name) {
						parameterValue = revitParameter.Value;
						if (string.IsNullOrEmpty(parameterValue)) {
							break;
						}
						founded = true;
						break;
					}
				}
				if (!founded) {
					if (revitParts != null) {
						foreach (RevitParameter revitParameter in revitParts.Parameters) {
							if (name == revitParameter.Name) {
								parameterValue = revitParameter.Value;
								if (string.IsNullOrEmpty(parameterValue)) {
									break;
								}
								founded = true;
								break;
							}
						}
						if (founded) {
							goto FOUNDED;
						}
					}

					if (mepFamily != null) {
						foreach (RevitParameter revitParameter in mepFamily.Parameters) {
							if (name == revitParameter.Name) {
								parameterValue = revitParameter.Value;
								if (string.IsNullOrEmpty(parameterValue)) {
									break;
								}
								founded = true;
								break;
							}
						}
						if (founded) {
							goto FOUNDED;
						}
					}
					// Reached when no level gave a non-empty value for the name.
					return false;

				FOUNDED:
					;
				}
			}

			returnValueText = parameterValue;
			return true;
		}

		/// <summary>
		/// Numeric form. "300" gives 300. "300 mm" fails the plain parse, is split on spaces and
		/// gives 300 from its first piece. "abc" or "abc mm" returns false and leaves returnValue
		/// unchanged.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string name, bool isRebroValue, ref double returnValue)
		{
			string parameterValue = null;

			//パラメータ値を呼び出し
			if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(contentsItem, entity, mepPartsInstance, partsFolder, partsItem, name, isRebroValue, ref parameterValue)) {
				return false;
			}

			//String値Double値に変換する
			double numericalValue;
			if (!double.TryParse(parameterValue, out numericalValue)) {
				string[] splitText = parameterValue.Split(' ');
				// A value with no space can't be split any further, so it is rejected.
				if (splitText.Length <= 1) {
					return false;
				}
				if (!double.TryParse(splitText[0], out numericalValue)) {
					return false;
				}
			}
			returnValue = numericalValue;

			return true;
		}

		/// <summary>
		/// Flag form: only the exact text "はい" gives true. Any other value that is found, including
		/// "True", gives false while the method still returns true.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string name, bool isRebroValue, ref bool returnValue)
		{
			string parameterValueText = null;

			//パラメータ値を呼び出し
			if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(contentsItem, entity, mepPartsInstance, partsFolder, partsItem, name, isRebroValue, ref parameterValueText)) {
				return false;
			}

			returnValue = (parameterValueText == "はい" ? true : false);
			return true;
		}

		/// <summary>
		/// Evaluates a numeric expression in which each "[name]" is replaced by that parameter's
		/// number; text outside brackets is copied as is. For "[BL]+100" with BL = "300 mm", the
		/// text becomes "300+100" and StringConvert.Calculate yields 400. A keyword prefixed
		/// "Rebro:" is read from Rebro data; one prefixed "REVIT:", or with no prefix, is read from
		/// the Revit parameters.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string parameterText, ref double returnValue)
		{
			//パラメータの値を取得
			string parameterTextValue = "";
			string parameterTextKeyWord = "";
			char parameterTextChar;
			bool isParameterText = false;
			for (int n = 0; n < parameterText.Length; n++) {
				parameterTextChar = parameterText[n];
				if (!isParameterText) {
					// Once a '[' opens a keyword, characters are collected until ']'. A '[' with
					// no closing ']' drops the rest of the text from the expression.
					if (parameterTextChar == '[') {
						isParameterText = true;
						continue;
					}
					parameterTextValue += parameterTextChar;
					continue;
				}
				if (parameterTextChar == ']') {
					parameterTextKeyWord = parameterTextKeyWord.Trim();
					bool isRebroValue = false;
					if (parameterTextKeyWord.StartsWith("Rebro:")) {
						parameterTextKeyWord = parameterTextKeyWord.Substring(6);
						isRebroValue = true;
					}
					else if (parameterTextKeyWord.StartsWith("REVIT:")) {
						parameterTextKeyWord = parameterTextKeyWord.Substring(6);
					}

					double parameterpText_value = 0;
					// A single placeholder that can't be resolved makes the whole expression fail
					// and leaves returnValue unchanged.
					if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(contentsItem, entity, mepPartsInstance, partsFolder, partsItem, parameterTextKeyWord, isRebroValue, ref parameterpText_value)) {
						return false;
					}
					parameterTextKeyWord = "";
					parameterTextValue += parameterpText_value.ToString();
					isParameterText = false;
					continue;
				}
				parameterTextKeyWord += parameterTextChar;
			}

			//式の計算をして数値を返却する
			if (string.IsNullOrEmpty(parameterTextValue)) {
				return false;
			}
			bool evaluateError = false;
			// returnValue is assigned even when evaluateError is set, so callers must check the
			// result rather than the value.
			returnValue = StringConvert.Calculate(parameterTextValue, out evaluateError);
			return !evaluateError;

		}

		/// <summary>
		/// Flag form of the mapping text: the literals "はい"/"True" and "いいえ"/"False" decide
		/// directly. Otherwise each bracketed name is looked up as a Revit parameter, with any
		/// "Rebro:" prefix left in the name, and text outside brackets is ignored. With several
		/// placeholders, the last one sets returnValue. Text with no placeholders returns true
		/// without touching returnValue.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string parameterText, ref bool returnValue)
		{
			if (parameterText == "はい" || parameterText == "True") {
				returnValue = true;
				return true;
			}
			if (parameterText == "いいえ" || parameterText == "False") {
				returnValue = false;
				return true;
			}

			//パラメータの値を取得
			string parameterTextKeyWord = "";
			char parameterTextChar;
			bool isParameterText = false;
			for (int n = 0; n < parameterText.Length; n++) {
				parameterTextChar = parameterText[n];
				if (!isParameterText) {
					if (parameterTextChar == '[') {
						isParameterText = true;
						continue;
					}
					continue;
				}
				if (parameterTextChar == ']') {
					parameterTextKeyWord = parameterTextKeyWord.Trim();
					if (parameterTextKeyWord.StartsWith("REVIT:")) {
						parameterTextKeyWord = parameterTextKeyWord.Substring(6);
					}
					if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(contentsItem, entity, mepPartsInstance, partsFolder, partsItem, parameterTextKeyWord, false, ref returnValue)) {
						return false;
					}
					parameterTextKeyWord = "";
					isParameterText = false;
					continue;
				}
				parameterTextKeyWord += parameterTextChar;
			}
			return true;
		}

		/// <summary>
		/// Text form: each bracketed name is resolved as a Revit parameter, and the method returns
		/// false at the first one that can't be found. "REVIT:" is stripped, but no other prefix
		/// is.
		/// </summary>
		private bool ReplacementMappingMachine_GetMappingValue(ContentsItem contentsItem, FacilityEntity entity, RevitMEPPartsInstance mepPartsInstance, PartsFolder partsFolder, PartsItem partsItem, string parameterText, ref string returnValueText)
		{
			returnValueText = "";

			//パラメータの値を取得
			string parameterTextKeyWord = "";
			char parameterTextChar;
			bool isParameterText = false;
			for (int n = 0; n < parameterText.Length; n++) {
				parameterTextChar = parameterText[n];
				if (!isParameterText) {
					if (parameterTextChar == '[') {
						isParameterText = true;
						continue;
					}
					returnValueText += parameterTextChar;
					continue;
				}
				if (parameterTextChar == ']') {
					parameterTextKeyWord = parameterTextKeyWord.Trim();
					if (parameterTextKeyWord.StartsWith("REVIT:")) {
						parameterTextKeyWord = parameterTextKeyWord.Substring(6);
					}

					if (!ReplacementMappingMachine_GetMappingValue_GetValueAtInstance(contentsItem, entity, mepPartsInstance, partsFolder, partsItem, parameterTextKeyWord, false, ref returnValueText)) {
						return false;
					}

					parameterTextKeyWord = "";
					isParameterText = false;
					continue;
				}
				parameterTextKeyWord += parameterTextChar;
			}
			return true;
		}


		/// <summary>
		/// Applies the table's axis angles to the machine, then its point offsets.
		/// </summary>
		private void ReplacementMappingMachine_SetCoordinateValueToEntity(ContentsItem contentsItem, FacilityEntity newEntity, RevitMEPPartsInstance mepPartsInstance, RevitMEPFamilyMapping mapping, PartsFolder partsFolder, PartsItem partsItem)
		{
			//回転前の機器の座標系を取得
			Matrix planeMatrix = Matrix.FromPlane(newEntity.Normal, newEntity.Vector);

			//変換テーブルを元に機器の軸を回転
			RotateArg arg = new RotateArg();
			// All three rotations turn about the machine base point, and each uses the axis left
			// by the one before. Z turns about the normal, then X about the rotated Vector, then Y
			// about the rotated YVector, so reordering them changes the result. Missing angles
			// default to 0.
			arg.BasePoint = newEntity.BasePoint;
			arg.RotateMatrix = Matrix.RotationV(newEntity.Normal, mapping.Parameters.GetDouble("Axis.Z軸", 0));
			newEntity.Rotate(arg);
			arg.RotateMatrix = Matrix.RotationV(newEntity.Vector, mapping.Parameters.GetDouble("Axis.X軸", 0));
			newEntity.Rotate(arg);
			arg.RotateMatrix = Matrix.RotationV(newEntity.YVector, mapping.Parameters.GetDouble("Axis.Y軸", 0));
			newEntity.Rotate(arg);

			//変換テーブルを元に機器を平行移動
			Point moveVector = Point.Empty;
			double value = 0;
			// Each component stays 0 when its expression fails. value is reused across the three
			// calls but is only copied on success.
			if (this.ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters.GetString("Point.X", "0"), ref value)) {
				moveVector.X = value;
			}
			if (this.ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters.GetString("Point.Y", "0"), ref value)) {
				moveVector.Y = value;
			}
			if (this.ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, mapping.Parameters.GetString("Point.Z", "0"), ref value)) {
				moveVector.Z = value;
			}
			moveVector *= planeMatrix;
			MoveArg moveArg = new MoveArg();
			moveArg.MoveVector = moveVector;
			newEntity.Move(moveArg);
		}
		/// <summary>
		/// Writes the table's targets into the machine's parametric sizes. A key such as
		/// "Parametric.W,H" names one or more Rebro sizes, and the mapped expression gives a total
		/// t. Each size receives a share of t in proportion to its current value. With W=300, H=200
		/// and t=1000, W becomes 600 and H becomes 400.
		/// </summary>
		private void ReplacementMappingMachine_SetParametricValueToMachine(ContentsItem contentsItem, FacilityEntity newEntity, RevitMEPPartsInstance mepPartsInstance, RevitMEPFamilyMapping mapping, PartsFolder partsFolder, PartsItem partsItem)
		{
			//変換テーブルを元にパラメータを設定
			foreach (string rebroParameterKeyName in mapping.Parameters.Keys) {
				if (!rebroParameterKeyName.StartsWith("Parametric.")) {
					continue;
				}

				//REBROの合計値を取得
				string[] rebroParameterKeys = rebroParameterKeyName.Substring(rebroParameterKeyName.IndexOf('.') + 1).Split(',');
				List<Tuple<string, double>> rebroParameterValues = new List<Tuple<string, double>>();
				double rebroTotalValue = 0;
				for (int n = 0; n < rebroParameterKeys.Length; n++) {
					string rebroParameterKeyName_trimStart = rebroParameterKeys[n].Trim();
					string rebroParameterKey = null;
					// A name missing from the folder's parametric table, or with no value on the
					// part item, is left out of both the total and the shares.
					if (!partsFolder.ParametricDatas.TryGetValue(rebroParameterKeyName_trimStart, ref rebroParameterKey)) {
						continue;
					}

					//String形式の値をdouble形式に変換する
					string rebroParameterValueText = null;
					if (!partsItem.ParametricValues.TryGetValue(rebroParameterKey, ref rebroParameterValueText)) {
						continue;
					}
					double rebroParameterValue = StringConvert.ToDouble(rebroParameterValueText);

					rebroTotalValue += rebroParameterValue;
					rebroParameterValues.Add(new Tuple<string, double>(rebroParameterKey, rebroParameterValue));
				}

				//割合を元に演算結果の値を算出する
				List<Tuple<string, double>> calcAfterValues = new List<Tuple<string, double>>();
				foreach (Tuple<string, double> tuple in rebroParameterValues) {
					// Each size's share of the group total. With W=300 and H=200, the total is 500
					// and the shares are 0.6 and 0.4. If every value in the group is 0, the
					// shares are split equally.
					double rebroParameterValue = (rebroTotalValue == 0) ? 1.0 / rebroParameterValues.Count : tuple.Item2 / rebroTotalValue;
					calcAfterValues.Add(new Tuple<string, double>(tuple.Item1, rebroParameterValue));
				}

				//マッピングを元に演算する
				string revitParameterName = mapping.Parameters[rebroParameterKeyName];
				double t = 0;
				// If the expression fails, the sizes for this key keep their current values.
				if (!this.ReplacementMappingMachine_GetMappingValue(contentsItem, newEntity, mepPartsInstance, partsFolder, partsItem, revitParameterName, ref t)) {
					continue;
				}

				//演算した後の各値を算出する
				foreach (Tuple<string, double> tuple in calcAfterValues) {
					string calcAfterValuesKey = tuple.Item1;
					double calcAfterValue = tuple.Item2 * t;
					newEntity.SetParametricValue(calcAfterValuesKey, calcAfterValue.ToString());
				}
			}
		}
	}

}
