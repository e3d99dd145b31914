/*
 * Turns a support's primitives into aggregate records for quantity lists, and supplies helpers for
 * measuring and placing the support. GetAggregateDatasOfPrimitive checks the primitive's runtime
 * type and fills one bolt or steel record per member. Layer, floor and group values come from the
 * support itself, and each record is finished with SetAggregateCustomPropertyZoneData.
 * GetParameterNameOfAxis maps a measuring axis to a parameter label according to the support's
 * variant flags. GetBasePointAlignmentByRectangle calls GetAlignmentPointByRectangle for every
 * Alignment value to find the rectangle point nearest BasePoint, and GetAggregateKeys lists the
 * fields that records are grouped by.
 */
namespace ValleLia.Entities.Facility {
	using System;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using ValleLia.Drawing;
	using ValleLia.Drawing.Text;
	using Calc = ValleLia.Math.Calc;

	/// <summary>
	/// サポート
	/// </summary>
	public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport {

		#region 算出用の情報を取得

		/// <summary>
		/// プリミティブの集計情報の配列を取得
		/// </summary>
		/// <param name="arg">集計の引数</param>
		/// <param name="primitive">プリミティブ</param>
		/// <returns>プリミティブの集計情報の配列</returns>
		private ValleLia.Tools.AggregateData[] GetAggregateDatasOfPrimitive(ValleLia.Tools.AggregateArg arg, ValleLia.Primitives.Primitive primitive) {
			ValleLia.Tools.AggregateDataMachine machine;
			ValleLia.Tools.AggregateDataSteel steel;
			// The layer name is looked up once and shared by every record built below; when
			// FindLayer gives null, the records carry an empty layer name instead of failing.
			ValleLia.Drawing.Layer layer = FindLayer(LayerID);
			string layerName = "";
			ValleLia.Tools.AggregateData[] datas;
			if (layer != null) {
				layerName = layer.Name;
			}
			double round;
			// IsInstanceOfType also matches derived types, so the branches are tried in order and
			// a primitive matching several of them takes the first; an unmatched primitive falls
			// through to the empty array at the end.
			if (typeof(ValleLia.Primitives.Cylinder).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.Cylinder cylinder = (ValleLia.Primitives.Cylinder)primitive;
				machine = new ValleLia.Tools.AggregateDataMachine();
				machine.GroupKey = "Support";
				machine.AssortGroup = GetAggregateGroupName("Machine", machine.GroupKey);
				machine.Layer = layerName;
				machine.Floor = BaseFloorName;
				machine.Group1 = AggregateGroup1;
				machine.Group2 = AggregateGroup2;
				machine.Group3 = AggregateGroup3;
				machine.MachineName = "全ねじボルト";
				// The size text is built from the lower radius doubled and rounded with
				// Calc.Round, and from Depth rounded up with Calc.RoundUp, in the form "M" +
				// diameter + "×" + length + "L"; Value 1.0 counts one piece per cylinder.
				round = Calc.Round(cylinder.ShapeOfLower.Radius * 2.0, 0);
				double length = Calc.RoundUp(cylinder.Depth, -1);
				machine.ModelNumber = "M" + round.ToString() + "×" + length.ToString() + "L";
				machine.Value = 1.0;
				SetAggregateCustomPropertyZoneData(arg, machine);
				// Parts information is added only when machine aggregation is on, while the zone
				// data above is set in every case.
				if (IsMachineAggregate()) {
					SetAggregatePartsInformationData(arg, machine);
				}
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = machine;
				return datas;
			} else if (typeof(ValleLia.Primitives.CylinderLean).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.CylinderLean cylinderLean = (ValleLia.Primitives.CylinderLean)primitive;
				machine = new ValleLia.Tools.AggregateDataMachine();
				machine.GroupKey = "Support";
				machine.AssortGroup = GetAggregateGroupName("Machine", machine.GroupKey);
				machine.Layer = layerName;
				machine.Floor = BaseFloorName;
				machine.Group1 = AggregateGroup1;
				machine.Group2 = AggregateGroup2;
				machine.Group3 = AggregateGroup3;
				machine.MachineName = "全ねじボルト";
				round = Calc.Round(cylinderLean.ShapeOfLower.Radius * 2.0, 0);
				// A leaning cylinder's length is the straight distance from its start to its end,
				// taken over Depth and both offsets: for Depth 300 and offsets 40 and 0 it is the
				// square root of 90000 + 1600 + 0, about 302.65, before Calc.RoundUp is applied.
				double length = Calc.RoundUp(System.Math.Sqrt(cylinderLean.Depth * cylinderLean.Depth + cylinderLean.OffsetOfXVector * cylinderLean.OffsetOfXVector + cylinderLean.OffsetOfYVector * cylinderLean.OffsetOfYVector), -1);
				machine.ModelNumber = "M" + round.ToString() + "×" + length.ToString() + "L";
				machine.Value = 1.0;
				SetAggregateCustomPropertyZoneData(arg, machine);
				if (IsMachineAggregate()) {
					SetAggregatePartsInformationData(arg, machine);
				}
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = machine;
				return datas;
			} else if (typeof(ValleLia.Primitives.Cube).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.Cube cube = (ValleLia.Primitives.Cube)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.FlatType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "平鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				// A cube is counted as flat steel with its Depth as H, its lower shape's Height as
				// B, and its lower Width as the length.
				item.H = cube.Depth;
				double b = cube.ShapeOfLower.Height;
				item.B = b;
				double kg = GetUnitWeight(steel.GroupKey, item.H, b, 0.0, 0.0);
				item.Kg = kg;
				// The code treats a negative result from GetUnitWeight as a size not found; the
				// Size text then falls back to plain H×B, and it is set before the weight fallback
				// below, so a computed basic weight never changes it.
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString();
				}
				steel.Length = Calc.Round(cube.ShapeOfLower.Width, 2);
				if (item.Kg < 0) {
					item.Kg = GetUnitWeightByBasicWeight(item.H, item.B);
				}
				// Value is Width scaled by 0.001 times the unit weight; for example, Width 1200
				// and a unit weight of 3.77 give 1.2 × 3.77 = 4.524.
				steel.Value = cube.ShapeOfLower.Width * 0.001 * item.Kg;
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelBracket).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelBracket bracket = (ValleLia.Primitives.SteelBracket)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.LType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "山形鋼";
				ValleLia.Tools.SteelSizeTable.Item _item;
				_item = new ValleLia.Tools.SteelSizeTable.Item();
				_item.H = bracket.SteelHeightA;
				_item.B = bracket.SteelHeightB;
				_item.T1 = bracket.SteelThicknessB;
				_item.T2 = bracket.SteelThicknessA;
				double _kg = GetUnitWeight("Steel.LType", _item.H, _item.B, _item.T1, _item.T2);
				// A missing table size is clamped to a weight of 0 here rather than left negative,
				// so the three angle records below never get a negative Value.
				_item.Kg = _kg >= 0.0 ? _kg : 0.0;
				if (_kg >= 0.0) {
					steel.Size = _item.ToString();
				} else {
					steel.Size = _item.H.ToString() + "×" + _item.B.ToString() + "×" + _item.T1.ToString() + "×" + _item.T2.ToString();
				}
				ValleLia.Tools.AggregateDataSteel[] datas2;
				datas2 = new ValleLia.Tools.AggregateDataSteel[5];
				// The first angle record takes its length from SteelOfLTypeH, rounded with
				// Calc.Round to 2 digits.
				steel.Length = Calc.Round(bracket.SteelOfLTypeH.Depth, 2);
				// This entry has no basic-weight fallback, so a size missing from the table gives
				// a weight of 0.
				steel.Value = _item.Kg * (bracket.SteelOfLTypeH.Depth * 0.001);
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas2[0] = steel;
				ValleLia.Tools.AggregateDataSteel steelOfLTypeV = new ValleLia.Tools.AggregateDataSteel();
				// Copy carries the group, layer, floor, item and size text over from the previous
				// angle record, so only Length and Value are set again; zone data is applied again
				// to each copy.
				steelOfLTypeV.Copy(steel);
				steelOfLTypeV.Length = Calc.Round(bracket.SteelOfLTypeV.Depth, 2);
				steelOfLTypeV.Value = _item.Kg * (bracket.SteelOfLTypeV.Depth * 0.001);
				SetAggregateCustomPropertyZoneData(arg, steelOfLTypeV);
				datas2[1] = steelOfLTypeV;
				ValleLia.Tools.AggregateDataSteel steelOfLTypeD = new ValleLia.Tools.AggregateDataSteel();
				steelOfLTypeD.Copy(steelOfLTypeV);
				steelOfLTypeD.Length = Calc.Round(bracket.SteelOfLTypeD.Depth, 2);
				steelOfLTypeD.Value = _item.Kg * (bracket.SteelOfLTypeD.Depth * 0.001);
				SetAggregateCustomPropertyZoneData(arg, steelOfLTypeD);
				datas2[2] = steelOfLTypeD;
				// A fresh record is needed for the flat bars because their group key, item name
				// and size differ from the angle records.
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.FlatType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "平鋼";
				ValleLia.Tools.SteelSizeTable.Item _itemOfFlat;
				_itemOfFlat = new ValleLia.Tools.SteelSizeTable.Item();
				_itemOfFlat.H = bracket.SteelOfFlatTypeH.Thickness;
				_itemOfFlat.B = bracket.SteelOfFlatTypeH.Width;

				double _kgOfFlatH = GetUnitWeight("Steel.FlatType", _itemOfFlat.H, _itemOfFlat.B, 0.0, 0.0);
				_itemOfFlat.Kg = _kgOfFlatH;
				if (_kgOfFlatH >= 0.0) {
					steel.Size = _itemOfFlat.ToString();
				} else {
					steel.Size = _itemOfFlat.H.ToString() + "×" + _itemOfFlat.B.ToString();
				}
				steel.Length = Calc.Round(bracket.SteelOfFlatTypeH.Depth, 2);
				// The flat bars keep the basic-weight fallback that the angle pieces lack, so a
				// flat size missing from the table still gets a nonzero weight.
				if (_itemOfFlat.Kg < 0) {
					_itemOfFlat.Kg = GetUnitWeightByBasicWeight(_itemOfFlat.H, _itemOfFlat.B);
				}
				steel.Value = _itemOfFlat.Kg * (bracket.SteelOfFlatTypeH.Depth * 0.001);
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas2[3] = steel;
				// The variable is reused for the vertical flat bar: it copies the shared fields
				// from the horizontal flat bar, then gets its own size, length and weight from
				// SteelOfFlatTypeV.
				steelOfLTypeV = new ValleLia.Tools.AggregateDataSteel();
				steelOfLTypeV.Copy(steel);
				// A new size item keeps the vertical bar's lookup apart from the horizontal one,
				// whose Kg may already hold a basic-weight fallback.
				_itemOfFlat = new ValleLia.Tools.SteelSizeTable.Item();
				_itemOfFlat.H = bracket.SteelOfFlatTypeV.Thickness;
				_itemOfFlat.B = bracket.SteelOfFlatTypeV.Width;
				double _kgOfFlatV = GetUnitWeight("Steel.FlatType", _itemOfFlat.H, _itemOfFlat.B, 0.0, 0.0);
				_itemOfFlat.Kg = _kgOfFlatV;
				if (_kgOfFlatV >= 0.0) {
					steelOfLTypeV.Size = _itemOfFlat.ToString();
				} else {
					steelOfLTypeV.Size = _itemOfFlat.H.ToString() + "×" + _itemOfFlat.B.ToString();
				}
				steelOfLTypeV.Length = Calc.Round(bracket.SteelOfFlatTypeV.Depth, 2);
				if (_itemOfFlat.Kg < 0) {
					_itemOfFlat.Kg = GetUnitWeightByBasicWeight(_itemOfFlat.H, _itemOfFlat.B);
				}
				steelOfLTypeV.Value = _itemOfFlat.Kg * (bracket.SteelOfFlatTypeV.Depth * 0.001);
				SetAggregateCustomPropertyZoneData(arg, steelOfLTypeV);
				datas2[4] = steelOfLTypeV;
				return datas2;
			} else if (typeof(SteelOfLType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfLType steelOfLType = (ValleLia.Primitives.SteelOfLType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.LType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "山形鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = steelOfLType.HeightA;
				item.B = steelOfLType.HeightB;
				item.T1 = steelOfLType.ThicknessB;
				item.T2 = steelOfLType.ThicknessA;
				double kg = GetUnitWeight("Steel.LType", item.H, item.B, item.T1, item.T2);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString() + "×" + item.T1.ToString() + "×" + item.T2.ToString();
				}
				steel.Length = Calc.Round(steelOfLType.Depth, 2);
				// Unlike the cube case and the flat bars of a bracket, a size missing from the
				// table has no basic-weight fallback here and gives a Value of 0; the
				// SteelOfCType, SteelOfLipType, SteelOfHType, SteelOfFlatType and
				// SteelOfDactorType branches below behave the same way.
				if (kg >= 0.0) {
					steel.Value = steelOfLType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelOfCType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfCType steelOfCType = (ValleLia.Primitives.SteelOfCType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.CType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "溝形鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = steelOfCType.HeightA;
				item.B = steelOfCType.HeightB;
				item.T1 = steelOfCType.ThicknessB;
				item.T2 = steelOfCType.ThicknessA;
				double kg = GetUnitWeight("Steel.CType", item.H, item.B, item.T1, item.T2);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString() + "×" + item.T1.ToString() + "×" + item.T2.ToString();
				}
				steel.Length = Calc.Round(steelOfCType.Depth, 2);
				if (kg >= 0.0) {
					steel.Value = steelOfCType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelOfLipType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfLipType steelOfLipType = (ValleLia.Primitives.SteelOfLipType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.LipType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "リップ溝形鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = steelOfLipType.HeightA;
				item.B = steelOfLipType.HeightB;
				// For lip sections, the lip height goes into T1 and the thickness into T2, as in
				// the SteelOfDactorType branch, so the fallback size text reads H×B×lip×thickness.
				item.T1 = steelOfLipType.HeightLip;
				item.T2 = steelOfLipType.Thickness;
				double kg = GetUnitWeight("Steel.LipType", item.H, item.B, item.T1, item.T2);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString() + "×" + item.T1.ToString() + "×" + item.T2.ToString();
				}
				steel.Length = Calc.Round(steelOfLipType.Depth, 2);
				if (kg >= 0.0) {
					steel.Value = steelOfLipType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelOfHType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfHType steelOfHType = (ValleLia.Primitives.SteelOfHType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.HType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "H形鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = steelOfHType.HeightA;
				item.B = steelOfHType.HeightB;
				item.T1 = steelOfHType.ThicknessB;
				item.T2 = steelOfHType.ThicknessA;
				double kg = GetUnitWeight("Steel.HType", item.H, item.B, item.T1, item.T2);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString() + "×" + item.T1.ToString() + "×" + item.T2.ToString();
				}
				steel.Length = Calc.Round(steelOfHType.Depth, 2);
				if (kg >= 0.0) {
					steel.Value = steelOfHType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelOfFlatType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfFlatType steelOfFlatType = (ValleLia.Primitives.SteelOfFlatType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.FlatType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "平鋼";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				// A standalone flat bar puts its Thickness in H and its Width in B, the same order
				// used for the flat bars of a bracket.
				item.H = steelOfFlatType.Thickness;
				item.B = steelOfFlatType.Width;
				double kg = GetUnitWeight("Steel.FlatType", item.H, item.B, 0.0, 0.0);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString();
				}
				steel.Length = Calc.Round(steelOfFlatType.Depth, 2);
				if (kg >= 0.0) {
					steel.Value = steelOfFlatType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			} else if (typeof(SteelOfDactorType).IsInstanceOfType(primitive)) {
				ValleLia.Primitives.SteelOfDactorType steelOfDactorType = (ValleLia.Primitives.SteelOfDactorType)primitive;
				steel = new ValleLia.Tools.AggregateDataSteel();
				steel.GroupKey = "Steel.DactorType";
				steel.AssortGroup = GetAggregateGroupName("Steel", steel.GroupKey);
				steel.Layer = layerName;
				steel.Floor = BaseFloorName;
				steel.Item = "ダクター";
				ValleLia.Tools.SteelSizeTable.Item item;
				item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = steelOfDactorType.HeightA;
				item.B = steelOfDactorType.HeightB;
				item.T1 = steelOfDactorType.HeightLip;
				item.T2 = steelOfDactorType.Thickness;
				double kg = GetUnitWeight("Steel.DactorType", item.H, item.B, item.T1, item.T2);
				item.Kg = kg;
				if (kg >= 0.0) {
					steel.Size = item.ToString();
				} else {
					steel.Size = item.H.ToString() + "×" + item.B.ToString() + "×" + item.T1.ToString() + "×" + item.T2.ToString();
				}
				steel.Length = Calc.Round(steelOfDactorType.Depth, 2);
				if (kg >= 0.0) {
					steel.Value = steelOfDactorType.Depth * 0.001 * kg;
				} else {
					steel.Value = 0.0;
				}
				SetAggregateCustomPropertyZoneData(arg, steel);
				datas = new ValleLia.Tools.AggregateData[1];
				datas[0] = steel;
				return datas;
			}
			// Any other primitive type contributes no records, so callers get an empty array
			// rather than null.
			return new ValleLia.Tools.AggregateData[0];
		}

		/// <summary>
		/// 軸の名称を取得
		/// </summary>
		/// <param name="axisType">軸の種類</param>
		/// <returns>軸の名称</returns>
		private string GetParameterNameOfAxis(ValleLia.Entities.MeasureArg.AxisTypes axisType) {
			// Each case checks the support variant flags in a fixed priority; a flag combination
			// that matches nothing breaks out and gets the empty string at the end, as do axis
			// values without a case.
			switch (axisType) {
				case ValleLia.Entities.MeasureArg.AxisTypes.AXIS_Y: {
					// For AXIS_Y, either vertical-to-slab flag gives "パラメータＹ"; otherwise the duct
					// flag gives "パラメータＸ"; otherwise IsSupportSteel without IsSupportSteelSteel
					// gives "パラメータＺ".
					if (!IsSupportSteelVerticalSteelToSlab1) {
						if (!IsSupportSteelVerticalSteelToSlab2) {
							if (IsSupportSteelVerticalSteelForDuctToSlab) {
								return "パラメータＸ";
							}
							if (IsSupportSteel) {
								if (!IsSupportSteelSteel) {
									return "パラメータＺ";
								}
							}
						} else {
							return "パラメータＹ";
						}
					} else {
						return "パラメータＹ";
					}
					break;
				}
				case ValleLia.Entities.MeasureArg.AxisTypes.AXIS_X: {
					// For AXIS_X, IsSupportSteelVerticalSteelToSlab2 or the duct flag gives
					// "パラメータＸ", and IsSupportSteel gives "パラメータＹ" only when
					// IsSupportSteelVerticalSteelToSlab1 is off; with Slab1 set and neither of the
					// first two, the result is empty.
					if (!IsSupportSteelVerticalSteelToSlab2) {
						if (!IsSupportSteelVerticalSteelForDuctToSlab) {
							if (IsSupportSteel) {
								if (!IsSupportSteelVerticalSteelToSlab1) {
									return "パラメータＹ";
								}
							}
						} else {
							return "パラメータＸ";
						}
					} else {
						return "パラメータＸ";
					}
					break;
				}
				case ValleLia.Entities.MeasureArg.AxisTypes.AXIS_Z: {
					// For AXIS_Z, the duct flag takes priority over all others; "パラメータＸ" needs
					// IsSupportSteel with IsSupportSteelSteel and both vertical-to-slab flags off.
					if (IsSupportSteelVerticalSteelForDuctToSlab) {
						return "パラメータＹ";
					}
					if (IsSupportSteel) {
						if (!IsSupportSteelSteel) {
							if (!IsSupportSteelVerticalSteelToSlab1) {
								if (!IsSupportSteelVerticalSteelToSlab2) {
									return "パラメータＸ";
								}
							}
						}
					}
					break;
				}
			}
			return "";
		}

		/// <summary>
		/// 枠線のパラメータと配置の種類から配置位置の点を取得
		/// </summary>
		/// <param name="rectangle">枠線のパラメータ</param>
		/// <param name="alignment">配置の種類</param>
		/// <returns>配置位置の点</returns>
		private static ValleLia.Math.Point GetAlignmentPointByRectangle(ValleLia.Math.Rectangle rectangle, Alignment alignment) {
			// Points are offset from the center by half the width along Vector and half the height
			// along YVector, so they follow the rectangle's own direction rather than the world
			// axes.
			ValleLia.Math.Point cp = rectangle.Center;
			ValleLia.Math.Point _v = rectangle.Vector;
			ValleLia.Math.Point _yv = rectangle.YVector;
			double _w = rectangle.Width / 2.0;
			double _h = rectangle.Height / 2.0;
			switch (alignment) {
				case Alignment.Center: {
					return cp;
				}
				case Alignment.LeftTop: {
					// For center (0, 0), width 200, height 100, Vector (1, 0) and YVector (0, 1),
					// LeftTop is (-100, 50) and RightBottom is (100, -50).
					return cp - _v * _w + _yv * _h;
				}
				case Alignment.Top: {
					return cp + _yv * _h;
				}
				case Alignment.RightTop: {
					return cp + _v * _w + _yv * _h;
				}
				case Alignment.Left: {
					return cp - _v * _w;
				}
				case Alignment.Right: {
					return cp + _v * _w;
				}
				case Alignment.LeftBottom: {
					return cp - _v * _w - _yv * _h;
				}
				case Alignment.Bottom: {
					return cp - _yv * _h;
				}
				case Alignment.RightBottom: {
					return cp + _v * _w - _yv * _h;
				}
			}
			// An Alignment value without a case falls back to the center.
			return cp;
		}

		/// <summary>
		/// 枠線のパラメータから基点の配置番号を取得
		/// </summary>
		/// <param name="rectangle">枠線のパラメータ</param>
		/// <returns>配置の種類</returns>
		private Alignment GetBasePointAlignmentByRectangle(ValleLia.Math.Rectangle rectangle) {
			// The rectangle and BasePoint are multiplied by the same transform, built from the
			// rectangle's normal and direction, so both are compared in one common frame and only
			// their X and Y distance is used.
			Matrix transform = Matrix.ToPlane(rectangle.Normal, rectangle.Vector);
			double _distance = 0.0;
			ValleLia.Math.Rectangle _rectangle = rectangle;
			_rectangle *= transform;
			ValleLia.Math.Point rectanglePoint;
			ValleLia.Math.Point fp = BasePoint * transform;
			Alignment basePoint = Alignment.LeftBottom;
			// firstFind lets the first enum value set the starting distance; the strict less-than
			// keeps the earlier enum value on a tie, and LeftBottom is returned only if the enum
			// has no values.
			bool firstFind = false;
			// Every Alignment value is tried; a value without a case in
			// GetAlignmentPointByRectangle yields the center and competes like the others.
			foreach (Alignment alignment in typeof(Alignment).GetEnumValues()) {
				rectanglePoint = GetAlignmentPointByRectangle(_rectangle, alignment);
				double distance = fp.DistanceXY(rectanglePoint);
				if (!firstFind || distance < _distance) {
					basePoint = alignment;
					_distance = distance;
					firstFind = true;
				}
			}
			return basePoint;
		}

		/// <summary>
		/// 集計のキーを取得
		/// </summary>
		/// <returns>集計のキー</returns>
		public override ValleLia.Tools.StringCollection GetAggregateKeys() {
			// These five keys match the fields set on the bolt records; the steel records built in
			// this file do not set Group1 to Group3.
			ValleLia.Tools.StringCollection keys = new ValleLia.Tools.StringCollection();
			keys.Add("Group1");
			keys.Add("Group2");
			keys.Add("Group3");
			keys.Add("MachineName");
			keys.Add("ModelNumber");
			return keys;
		}
		#endregion

	}
}
