/*
 * Works out the text that a linked text entity shows for another entity's properties, with special
 * handling for heights and floor names that are measured from a base floor. Static helpers rewrite
 * a format string so it uses property IDs the target entity actually has. Other static helpers
 * detect height-type properties, take a floor offset from a parameter type, and move a floor name
 * up or down a FloorHeightSetting. IsChangeLinkageValue handles the combined "Route.FL+" and
 * "Route.BaseFloor+" IDs, then delegates to IsChangeLinkageValueRevice. That method finds the
 * linked entity, picks a formatting path for each parameter, and reports whether any of its five
 * ref values changed. Height values go through GetHeightFromBaseFloorByLinkedPos, which also
 * returns the 3D point that the height refers to.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;

using ValleLia.Entities.FacilityItems;

using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;

using StringCollection = System.Collections.Specialized.StringCollection;
using Calc = ValleLia.Math.Calc;


namespace ValleLia.Entities.Facility
{
	// RouteInfomationTextクラス --------------------------------------------------
	public partial class RouteInfomationText : CommonEntity, 
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, 
		IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
	{
		#region モディファイア(内部で使用)

		// BEGIN ModifyStringFormatToEntityavailable
		public static string ModifyStringFormatToEntityavailable(DbEntity dbEntity, string format)
		{
			// Collects each property ID whose state on the entity is not None, without duplicates;
			// a format component may refer only to these IDs.
			Tools.StringCollection availables = new Tools.StringCollection();
			foreach (string propertyID in dbEntity.GetPropertyIDs()) {
				if (dbEntity.GetPropertyState(propertyID) != DbEntity.PropertyState.None) {
					if(!availables.Contains(propertyID)) {
						availables.Add(propertyID);
					}
				}
			}

			// Route facility entities also accept the three route height IDs even when
			// GetPropertyIDs does not report them, so formats that use those IDs are left as they
			// are.
			FacilityEntity fe = dbEntity as FacilityEntity;
			if (fe != null) {
				if (fe.IsRoute()) {
					if (!availables.Contains("Route.Height")) {
						availables.Add("Route.Height");
					}
					if (!availables.Contains("Route.TopHeight")) {
						availables.Add("Route.TopHeight");
					}
					if (!availables.Contains("Route.BottomHeight")) {
						availables.Add("Route.BottomHeight");
					}
				}
			}


			// Records whether any component was replaced; when nothing was, the original format
			// string is returned instead of a re-joined one.
			bool modified = false;
			List<StringConvert.FormatComponent> components = StringConvert.DivStringFormat(format);
			foreach (StringConvert.FormatComponent component in components) {
				// Components without a PropertyID are literal text and pass through unchanged.
				if (!string.IsNullOrEmpty(component.PropertyID)) {
					// 有効なものになっていないプロパティ文字列を有効な文字列に置き換える
					if (!availables.Contains(component.PropertyID)) {
						string propertyID = component.PropertyID;
						// Candidate IDs are tried in the order GetSameIDs returns them, and the
						// first one the entity has replaces the component's ID. If no candidate
						// matches, the component keeps its unavailable ID.
						StringCollection sameIDs = ValleLia.Application.PropertyInfos.GetSameIDs(propertyID);

						// Zoneのとき、使用されやすい低確率なものも選択順位に入れる
						if (component.PropertyID.StartsWith("Zone.")) {
							sameIDs = TrickZonePropertyIDs(sameIDs);
						}

						foreach (string id in sameIDs) {
							if (availables.Contains(id)) {
								component.PropertyID = id;
								modified = true;
								break;
							}
						}
					}
				}
			}

			if (modified) {
				return StringConvert.JoinStringFormat(components);
			}
			return format;
		}

		// BEGIN HaveHeightFormat
		public static bool HaveHeightFormat(string stringFormat)
		{
			// DivStringFormat fills these collections in parallel, one entry per component at the
			// same index, so the loop bound taken from separators also indexes the other
			// collections.
			StringCollection propertyIDs = new StringCollection();
			StringCollection prefixStrings = new StringCollection();
			StringCollection propertyStrings = new StringCollection();
			StringCollection suffixStrings = new StringCollection();
			StringCollection separators = new StringCollection();
			StringConvert.DivStringFormat(stringFormat, propertyIDs, prefixStrings, propertyStrings, suffixStrings, separators);

			// Components with a null property ID are literal text and are skipped; the method
			// returns true at the first component that passes IsHeightTypeProperty.
			for (int index = 0; index < separators.Count; index++) {
				if (propertyIDs[index] != null) {
					string prefixString = prefixStrings[index];
					string propertyString = propertyStrings[index];
					string suffixString = suffixStrings[index];
					string separator = separators[index];
					if (IsHeightTypeProperty(propertyString)) {
						return true;
					}
				}
			}
			return false;
		}

		// BEGIN HaveHeightFormat
		public bool HaveHeightFormat()
		{
			// Checks this entity's own stringFormat; GC.KeepAlive keeps the instance reachable
			// until the static call has returned.
			bool stat = HaveHeightFormat(stringFormat);
			GC.KeepAlive(this);
			return stat;
		}

		// BEGIN IsHeightTypeProperty
		public static bool IsHeightTypeProperty(string propertyID)
		{
			// A property ID with no registered PropertyInfo counts as not height-type; otherwise
			// the info's EnabaleBaseFloor flag decides.
			PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyID);
			if (info == null) {
				return false;
			}
			return info.EnabaleBaseFloor;
		}

		// BEGIN GetHeightBaseOffset
		public static int GetHeightBaseOffset(ref string parameterType)
		{
			// A null parameter type gives an offset of 0 and is left null.
			if (parameterType == null) {
				return 0;
			}
			// The first part of the split is written back through ref, so the caller continues
			// with the shortened parameter type. The second part is the key looked up in the
			// "RouteInformationOffsetHeight" value list.
			string[] splitedParameterInfo = StringConvert.SplitParameterType(parameterType);
			parameterType = splitedParameterInfo[0];
			string thisParameterType = splitedParameterInfo[1];

			ValueList valueList = ValleLia.Application.ValueLists["RouteInformationOffsetHeight"];
			// A missing list, an empty key, a missing value or a non-integer value all give 0.
			// IsChangeLinkageValueRevice passes the result on as a floor offset.
			if (valueList != null && !string.IsNullOrEmpty(thisParameterType)) {
				string heightString = valueList.get_ValueOfName(thisParameterType);
				if (!string.IsNullOrEmpty(heightString)) {
					int height = 0;
					if (int.TryParse(heightString, out height)) {
						return height;
					}
				}
			}
			return 0;
		}

		// BEGIN IsEnableBaseFloorPropertyName
		public static bool IsEnableBaseFloorPropertyName(string propertyName)
		{
			// Exact, case-sensitive comparison against the two base-floor parameter names.
			return propertyName == "BaseFloorName" || propertyName == "BaseFloor";
		}


		// BEGIN GetFloorNameByOffset
		public static string GetFloorNameByOffset(FloorHeightSetting floorHeightSetting, string floorName, int floorOffset)
		{
			// An offset of zero returns the input unchanged without a lookup, even if the name is
			// not in the setting.
			if (floorOffset == 0) {
				return floorName;
			}

			// The shifted index is clamped to the existing floors. For example, with 5 floors,
			// index 3 plus offset +4 gives 7, which clamps to the last floor (index 4); index 1
			// plus offset -3 gives -2, which clamps to floor 0. Names that Find does not know are
			// returned unchanged.
			int floorIndex = floorHeightSetting.Find(floorName);
			if (floorIndex >= 0) {
				floorIndex += floorOffset;
				if (floorIndex < 0) {
					return floorHeightSetting.get_FloorName(0);
				}
				else if (floorIndex >= floorHeightSetting.FloorCount) {
					return floorHeightSetting.get_FloorName(floorHeightSetting.FloorCount - 1);
				}
				return floorHeightSetting.get_FloorName(floorIndex);
			}

			return floorName;
		}

		// BEGIN GetBaseFloorNameByRelativeBase
		public static string GetBaseFloorNameByRelativeBase(DbEntity dbEntity, PropertyInfo info, string parameterType, int floorOffset)
		{
			// The entity's own floor text for this property is shifted only when the offset is
			// nonzero and the text names a floor in the entity's FloorHeightSetting; otherwise it
			// is returned as read.
			string baseFloorNameByRelativeBase = dbEntity.GetPropertyText(info, parameterType);
			if (floorOffset != 0 && dbEntity.FloorHeightSetting.Contains(baseFloorNameByRelativeBase)) {
				baseFloorNameByRelativeBase = GetFloorNameByOffset(dbEntity.FloorHeightSetting, baseFloorNameByRelativeBase, floorOffset);
			}
			return baseFloorNameByRelativeBase;
		}

		// BEGIN TryGetCorrectedHeightByRelativeFloor
		public static bool TryGetCorrectedHeightByRelativeFloor(Database database, DbEntity ent, string propertyName, int floorOffset, string customizedBaseFloorName,
			ref double height, ref double absoluteHeight)
		{
			double newheight;
			string str = null;
			bool bmmeterheight = false;

			// A "_Meter" property reads the parameter without the suffix and scales the corrected
			// value by 0.001 afterwards. For example, a corrected 2500 becomes RoundEntity(2.5).
			if (propertyName.EndsWith("_Meter")) {
				bmmeterheight = true;
				propertyName = propertyName.Replace("_Meter", "");
			}

			// If the parameter is missing, the method returns false and leaves height and
			// absoluteHeight untouched. Otherwise height ends as the corrected value, and
			// CorrectHeightByBaseFloor fills absoluteHeight.
			if (ent.GetParameter(propertyName, ref str)) {
				double orgheight =  StringConvert.ToDouble(str);
				height = orgheight;
				newheight = CorrectHeightByBaseFloor(database, ent, orgheight, floorOffset, customizedBaseFloorName, ref absoluteHeight);
				height = newheight;
				if (bmmeterheight) { // "_Meter"付き（整数に丸める）
					height = Calc.RoundEntity(newheight * 0.001);
				}
				return true;
			}

			return false;
		}

		#endregion

		#region メソッド

		// BEGIN IsRouteInfoBaseFloorNameEnable
		public bool IsRouteInfoBaseFloorNameEnable()
		{
			// Base floor names apply to every text kind except the four checked here.
			return !IsFabricateText() && !IsCellNumberText() && !IsCircuitNumberText() && !IsBlinkPartitionText();
		}

		// BEGIN TryGetBaseFloorName
		public bool TryGetBaseFloorName(ref string baseFloorName, ref bool isLinkEntity)
		{
			// A customized base floor name takes precedence. Otherwise the linked base entity's
			// BaseFloor is used when that entity has base floors enabled. On failure the name is
			// set to empty and isLinkEntity to false.
			string customizedBaseFloorName = CustomizedBaseFloorName;
			baseFloorName = customizedBaseFloorName;

			if (!string.IsNullOrEmpty(customizedBaseFloorName)) {
				isLinkEntity = false;
				GC.KeepAlive(this);
				return true;
			}
			else {
				DbEntity baseLinkEntity = GetBaseLinkEntity();
				if (baseLinkEntity != null && baseLinkEntity.EnabledBaseFloor) {
					baseFloorName = baseLinkEntity.BaseFloor;
					isLinkEntity = true;
					GC.KeepAlive(this);
					return true;
				}
			}
			baseFloorName = "";
			isLinkEntity = false;
			return false;
		}

		// BEGIN GetRefrigerantTextWidth
		public double GetRefrigerantTextWidth(Viewport viewport)
		{
			// Works on a copy so that the display vector and string adjustments do not change the
			// entity's own primitive.
			Primitives.Text primitive1 = new Primitives.Text();
			primitive1.Copy(this.primitive);
			// Without a viewport, the width is that of the unmodified primitive.
			if (viewport == null) {
				GC.KeepAlive(this);
				return GetTextWidth(this.primitive);
			}

			Math.Point point2 = default(Math.Point);
			Math.Point point1 = default(Math.Point);
			this.GetDispVector(viewport, ref point2, ref point1);
			primitive1.Vector = point2;
			primitive1.Normal = point1;
			// Multi-link texts measure their display text instead of the stored string.
			if (this.IsMultiLink()) {
				Setting setting = primitive1.Setting;
				setting.String = GetDisplayText();
				primitive1.Setting = setting;
			}
			if (!this.ContainsRefrigerantSizeNameInCircle()) {
				return GetTextWidth(primitive1);
			}
			// For a circled refrigerant size name, the width comes from the circle rectangle. It
			// is divided by StandardScale when that is nonzero and multiplied by the viewport's
			// TransformScale otherwise; for example, a width of 300 with StandardScale 100 gives
			// 3.
			Math.Rectangle circleRect = this.CreateTextPrimitiveWithRefrigerantSizeNameInCircle(viewport, primitive1, null);
			double circleWidth = circleRect.Width;
			if (this.StandardScale != 0) {
				circleWidth = circleWidth / this.StandardScale;
			}
			else {
				circleWidth = viewport.TransformScale * circleWidth;
			}

			GC.KeepAlive(this);
			return circleWidth;
		}

		// BEGIN GetRefrigerantSizeNameInCircleRect
		public Math.Rectangle GetRefrigerantSizeNameInCircleRect(ValleLia.Drawing.IDrawingSurface drawingSurface, Primitives.Text firstText)
		{
			// Builds a copy that uses the display vectors and takes its position setting from
			// firstText, so the generated texts line up with it.
			Primitives.Text primitive1 = new Primitives.Text();
			primitive1.Copy(this.primitive);
			Math.Point point1 = default(Math.Point);
			Math.Point point2 = default(Math.Point);
			this.GetDispVector(drawingSurface, ref point1, ref point2);
			primitive1.Vector = point1;
			primitive1.Normal = point2;
			Setting setting = primitive1.Setting;
			Setting setting2 = firstText.Setting;
			setting.Position = setting2.Position;
			primitive1.Setting = setting;
			List<Primitives.Text> texts = new List<Primitives.Text>();

			Math.Rectangle circleRect = this.CreateTextPrimitiveWithRefrigerantSizeNameInCircle(drawingSurface, primitive1, texts);
			// Shifts the rectangle by the gap between firstText's offset point and the first
			// generated text's offset point, which places the circle against the text already
			// drawn. If no texts were generated, the rectangle is not moved.
			if (texts.Count > 0) {
				Math.Point offset = texts[0].Offset;
				Math.Point point = texts[0].Point + offset;
				Math.Point vector = firstText.Point + firstText.Offset - point;
				circleRect.op_AdditionAssignment(vector);
			}
			GC.KeepAlive(this);
			return circleRect;
		}

		// BEGIN TryGetElectricCircuitType
		public static bool TryGetElectricCircuitType(DbEntity entity, ref ElectricCircuitType type)
		{
			// Checks ElectricWire, then ElectricWireHeightSymbol, then a circuit-number
			// FacilityEntity; type is written only when the method returns true.
			ElectricWire ew = entity as ElectricWire;
			if (ew != null) {
				type = ew.CircuitType;
				return true;
			}
			ElectricWireHeightSymbol EWHS = entity as ElectricWireHeightSymbol;
			if (EWHS != null) {
				type = EWHS.CircuitType;
				return true;
			}
			FacilityEntity fe = entity as FacilityEntity;
			if (fe != null) {
				if (fe.IsCircuitNumberEntity()) {
					type = fe.ElCircuitType;
					return true;
				}
			}
			return false;
		}

		// BEGIN GetAutoExtendedDecoration
		public static ExtendedDecorationType GetAutoExtendedDecoration(DbEntity entity)
		{
			ElectricCircuitType type = ElectricCircuitType.None;

			// Maps a circuit type to a decoration by enum member name through ToString and ToEnum.
			// A None type, or an entity with no circuit type, gives None.
			if (entity != null && TryGetElectricCircuitType(entity, ref type)) {
				if (type != ElectricCircuitType.None) {
					return StringConvert.ToEnum<ExtendedDecorationType>(type.ToString());
				}
			}
			return ExtendedDecorationType.None;
		}

		// BEGIN GetElectricWireLinkNo
		public int GetElectricWireLinkNo(ElectricWire wire)
		{
			// The wire's line number is found from this text's link base point.
			Math.Point basePoint = GetElectricWireLinkBasePoint();
			int ret = wire.GetRouteInfomationLinkLineNo(basePoint);

			GC.KeepAlive(this);
			return ret;
		}


		// BEGIN CreateAlternativeViewport
		public IDrawingSurface CreateAlternativeViewport()
		{
			// Builds a standalone viewport with fixed layout and viewport IDs and a zero view. Its
			// scale is 1/StandardScale (for example, 100 gives 0.01), or 1 when StandardScale is
			// zero, and it draws route entities only.
			Viewport viewport;
			Layout layout = new Layout();
			layout.ID = 2147483652u;
			viewport = new Viewport();
			viewport.ID = 2147483651u;
			viewport.Layout = layout;
			Math.View view = new Math.View(0, 0, 0);
			viewport.View = view;
			if (StandardScale != 0) {
				viewport.Scale = 1.0 / StandardScale;
			}
			else {
				viewport.Scale = 1.0;
			}
			viewport.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.OnlyRoute;

			GC.KeepAlive(this);
			return viewport;
		}

		// BEGIN IsChangeLinkageValue
		protected virtual bool IsChangeLinkageValue(ref string linkName, ref string entityID, ref string propertyID, ref string parameterType, ref string value)
		{
			// An empty property ID skips the composite-ID handling and goes straight to the
			// general path.
			if (string.IsNullOrEmpty(propertyID)) {
				GC.KeepAlive(this);
				return IsChangeLinkageValueRevice(ref linkName, ref entityID, ref propertyID, ref parameterType, ref value);
			}

			// 参照先エンティティの配管であるかチェックする
			uint id = 0;
			uint linkID = 0;
			// An entity ID string that cannot be parsed gives false, and the ref values stay
			// unchanged.
			if (!TryParseEntityIDString(entityID, ref id, ref linkID)) {
				return false;
			}

			// 独自プロパティを考慮する
			if (propertyID.StartsWith("Route.FL+")) {
				// Vertical routes show an empty value for these IDs and report a change.
				// Substring(9) drops the 9-character "Route.FL+" prefix, so "Route.FL+Height" is
				// resolved as "Route.Height" and shown with "FL" in front.
				if (IsVerticalRoute(id, linkID)) {
					value = "";
					return true;
				}
				string propertyID1 = "Route." + propertyID.Substring(9);
				if (IsChangeLinkageValueRevice(ref linkName, ref entityID, ref propertyID1, ref parameterType, ref value)) {
					value = "FL" + value;
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			else if (propertyID.StartsWith("Route.BaseFloor+")) {
				// Substring(16) drops the 16-character "Route.BaseFloor+" prefix, and the result
				// is the base floor name followed by the offset height text. Both lookups share
				// the ref arguments, so the second starts from whatever the first wrote back. A
				// part stays empty when its lookup returns false, and the method reports true
				// either way.
				if (IsVerticalRoute(id, linkID)) {
					value = "";
					return true;
				}
				string baseFloorName = "";
				string height = baseFloorName;
				string offsetHeight = height;
				string thisPropertyID = "Route.BaseFloorName";
				if (IsChangeLinkageValueRevice(ref linkName, ref entityID, ref thisPropertyID, ref parameterType, ref value)) {
					baseFloorName = value;
				}
				thisPropertyID = "Route." + propertyID.Substring(16);
				if (IsChangeLinkageValueRevice(ref linkName, ref entityID, ref thisPropertyID, ref parameterType, ref value)) {
					offsetHeight = value;
				}
				value = baseFloorName + offsetHeight;
				GC.KeepAlive(this);
				return true;
			}


			return IsChangeLinkageValueRevice(ref linkName, ref entityID, ref propertyID, ref parameterType, ref value);
		}

		// BEGIN IsChangeLinkageValueRevice
		protected virtual bool IsChangeLinkageValueRevice(ref string linkName, ref string entityID, ref string propertyID, ref string parameterType, ref string value)
		{
			// The new* values start as copies of the inputs; at the end they are compared with the
			// inputs to decide whether anything changed.
			string newLinkName = null;
			string newEntityID = null;
			string newPropertyID = null;
			string newParameterType = null;

			string outValue3 = null;
			string str = null;
			string newValue = null;

			newLinkName = linkName;
			newPropertyID = propertyID;
			newParameterType = parameterType;
			newValue = value;

			uint id = 0;
			uint newEntityLinkID = 0;

			// The link ID comes from the named linkage item when there is one, with id left at 0;
			// otherwise both IDs are parsed from entityID.
			LinkageItem linkAe = GetLinkageItem(linkName);

			if (linkAe != null) {
				newEntityLinkID = linkAe.ID;
			}
			else {
				TryParseEntityIDString(entityID, ref id, ref newEntityLinkID);
			}
			// With no link ID, or no entity found, the four identifiers become null while the
			// value is kept, so any non-null input counts as a change.
			if (newEntityLinkID == 0) {
				newLinkName = null;
				newEntityID = null;
				newPropertyID = null;
				newParameterType = null;
			}
			else {
				DbEntity entity = FindEntity(id, newEntityLinkID);
				if (entity == null) {
					newLinkName = null;
					newEntityID = null;
					newPropertyID = null;
					newParameterType = null;
				}
				else {
					IDrawingSurface drawingSurface = OwnerDrawingSurface;
					newEntityID = GetEntityIDString(id, newEntityLinkID);
					// An unknown property ID leaves the value as it was.
					PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyID);
					if (info != null) {
						string thisValue;
						// This strips the offset part from the ref parameterType, and the number
						// returned is used as the floor offset for base-floor properties.
						int heightBaseOffset = GetHeightBaseOffset(ref parameterType);
						string parameterName = info.ParameterName;
						// For base-floor properties, name-type parameters give a floor name
						// shifted by the offset; all others give a height measured from the base
						// floor at the linked position.
						if (info.EnabaleBaseFloor) {
							if (IsEnableBaseFloorPropertyName(parameterName)) {
								newValue = GetBaseFloorNameByRelative(entity, info, parameterType, heightBaseOffset);
							}
							else {
								newValue = GetHeightFromBaseFloorByLinkedPos(entity, info, parameterType, heightBaseOffset, newValue);
							}
						}
						else if (parameterName == "FloorHeight" || parameterName == "FloorHeight_Meter" || parameterName == "CellTopHeight") {// 関連の高さ属性
							// Meter values are multiplied by 1000 before the base-floor correction
							// (which uses an offset of 0), then scaled by 0.001 and rounded again;
							// for example, 3.2 becomes 3200 before correction. Formatting is
							// skipped when NonFormatPropertyText is set, and a missing parameter
							// gives "".
							str = null;
							if (entity.GetParameter(info.ParameterName, ref str)) {
								double data = StringConvert.ToDouble(str);
								if (parameterName.EndsWith("_Meter")) {
									data = data * 1000;
								}

								data = CorrectHeightByBaseFloor(entity, data, 0);
								if (parameterName.EndsWith("_Meter")) {
									data = Calc.RoundEntity(data * 0.001);
								}

								if (!info.NonFormatPropertyText) {
									thisValue = Database.GetPropertyText(info, parameterType, data.ToString());
									str = thisValue;
								}
							}
							if (!string.IsNullOrEmpty(str)) {
								newValue = str;
							}
							else {
								newValue = "";
							}
						}
						else if (parameterName == "BottomDepthSize") {// 関連の深さ属性
							// Depth is corrected by base floor in the same way, without meter
							// handling; a missing parameter gives "".
							outValue3 = null;
							if (entity.GetParameter(info.ParameterName, ref outValue3)) {
								double data = StringConvert.ToDouble(outValue3);
								data = CorrectDepthByBaseFloor(entity, data);
								if (!info.NonFormatPropertyText) {
									thisValue = Database.GetPropertyText(info, parameterType, data.ToString());
									outValue3 = thisValue;
								}
							}
							if (!string.IsNullOrEmpty(outValue3)) {
								newValue = outValue3;
							}
							else {
								newValue = "";
							}
						}
						else if ((parameterName == "FormatedSize" || parameterName == "FormatedSizeNoUnit")
							&& entity.GetType() == typeof(Duct)) {
							// Decides whether the duct size is shown with its two dimensions
							// swapped. It starts from chained item 1's IsSizeSwap. If that item's
							// reversed vector lies near the XY plane in drawing coordinates, the
							// flag toggles when the drawing X axis is parallel to the item's
							// normal; otherwise it toggles when the local Z axis is parallel to
							// the item's YVector. With no chained item 1, nothing is swapped.
							Math.Point vLocalZ = Math.Point.ZVector;
							if (drawingSurface != null) {
								Matrix ti = drawingSurface.TransformReverseMatrix;
								vLocalZ.op_MultiplicationAssignment(ti);
							}
							bool bReverse = false;
							Duct duct = (Duct)entity;
							if (duct.get_ChainedItem(1) != null)
							{
								bReverse = duct.get_ChainedItem(1).IsSizeSwap(duct.get_ChainedItem(1)) || bReverse;
								Math.Point vRemoteY = -duct.get_ChainedItem(1).Vector;
								if (drawingSurface != null)
								{
									Matrix tm = drawingSurface.TransformMatrix;
									vRemoteY.op_MultiplicationAssignment(tm);
								}
								if (vRemoteY.IsNearXY())
								{
									Math.Point vRemoteX = Math.Point.XVector;
									if (drawingSurface != null)
									{
										Matrix tm = drawingSurface.TransformReverseMatrix;
										vRemoteX.op_MultiplicationAssignment(tm);
									}
									ref Math.Point normalLeft = ref duct.get_ChainedItem(1).Normal;
									if (vRemoteX.IsParallel(normalLeft))
									{
										bReverse = !bReverse;
									}
								}
								else
								{
									Math.Point vRemoteZ = duct.get_ChainedItem(1).YVector;
									if (vLocalZ.IsParallel(vRemoteZ))
									{
										bReverse = !bReverse;
									}
								}
							}
							if (bReverse)
							{
								// The info is cloned before its ParameterName is switched to the
								// "Reverse" variant, so the shared PropertyInfo is not altered.
								PropertyInfo info1 = info.Clone();
								if (parameterName == "FormatedSizeNoUnit")
								{
									info1.ParameterName = "FormatedSizeNoUnitReverse";
								}
								else
								{
									info1.ParameterName = "FormatedSizeReverse";
								}
								newValue = entity.GetPropertyText(info1, parameterType);
							}
							else
							{
								newValue = entity.GetPropertyText(info, parameterType);
							}
						}
						else if (parameterName == "FormatedSize" && entity is Cell) {// セル名称
							// A cell's FormatedSize is shown through the FormatedCellName
							// property, with the same parameter type.
							thisValue = parameterType;
							string infoName = "FormatedString.FormatedCellName";
							newValue = entity.GetPropertyText(ValleLia.Application.PropertyInfos[infoName], thisValue);
						}
						else if (parameterName == "RefrigerantSizeName"
						       || parameterName == "RefrigerantSizeNameInCircle") {// 冷媒の口径と冷媒名
							// Refrigerant names apply only to route pipes. Refrigerant pipes use
							// the property directly; other pipes fall back to their size, without
							// the unit when the parameter type starts with "c". Any other entity
							// gives "".
							FacilityEntity fe = entity as FacilityEntity;
							if (fe != null && fe.IsPipe() && fe.IsRoute()) {
								if (fe.IsRefrigerantPipe()) {
									newValue = entity.GetPropertyText(info, parameterType);
								}
								else {
									PropertyInfo clonePropInfo = info.Clone();
									if (parameterType.StartsWith("c")) {
										clonePropInfo.ParameterName = "FormatedSizeNoUnit";
										newValue = entity.GetPropertyText(clonePropInfo, parameterType);
									}
									else {
										clonePropInfo.ParameterName = "FormatedSize";
										newValue = entity.GetPropertyText(clonePropInfo, parameterType);
									}
								}
							}
							else {
								newValue = "";
							}
						}
						else if (parameterName == "RouteInfomationLinkedPoint") {// 配管情報リンク参照点
							// The linked point is this text's own BasePoint rounded to 2 decimals,
							// not a point on the target entity.
							Math.Point infoPoint = BasePoint;
							newValue = infoPoint.ToRoundString(2);
						}
						else if (parameterName == "SlopeWithSymbol" ||parameterName == "FormatedSlopeWithSymbol") {// 勾配値と左右の記号
							newValue = GetSlopeWithSymbol(info, ref parameterType, entity, null);
						}
						else if (parameterName == "FormatedSlopeSymbol") {// 左右の記号
							newValue = GetSlopeSymbol(entity, null);
						}
						else {
							newValue = entity.GetPropertyText(info, parameterType);
						}
					}
				}
			}

			// Returns false, with the ref arguments untouched, only when all five new values equal
			// the inputs; otherwise all five are written back.
			if (linkName == newLinkName
			    && entityID == newEntityID
			    && propertyID == newPropertyID
			    && parameterType == newParameterType
			    && value == newValue) {
				GC.KeepAlive(this);
				return false;
			}

			linkName = newLinkName;
			entityID = newEntityID;
			propertyID = newPropertyID;
			parameterType = newParameterType;
			value = newValue;

			return true;
		}

		// BEGIN GetHeightFromBaseFloorByLinkedPos
		protected string GetHeightFromBaseFloorByLinkedPos(DbEntity entity, PropertyInfo info,
			string parameterType, int floorOffset, string bufValue, ref Math.Point? pos)
		{
			// Route entities start from this text's BasePoint, using its Z as the height and the
			// point itself as the position. Other entities depend on
			// TryGetCorrectedHeightByRelativeFloor, and when it fails, bufValue and pos come back
			// unchanged.
			double orgHeight;
			string parameterName = info.ParameterName;

			FacilityEntity fe = entity as FacilityEntity;
			if (fe != null && fe.IsRoute()) {
				double absoluteHeight = 0;
				orgHeight = BasePoint.Z;
				pos = BasePoint;
				if (LinkID == 0) {	// 独立端の場合
					// If either chained item is missing, the uncorrected BasePoint.Z is formatted
					// as the height.
					if (fe.get_ChainedItem(1) != null && fe.get_ChainedItem(2) != null) {
						Math.Point vPoint = BasePoint;
						Math.Point remotePoint1 = (fe.get_ChainedItem(1).CenterPoint + GetExternalBasePoint(fe));
						Math.Point remotePoint2 = (fe.get_ChainedItem(2).CenterPoint + GetExternalBasePoint(fe));

						if (OwnerDrawingSurface != null) {
							vPoint.op_MultiplicationAssignment(OwnerDrawingSurface.TransformMatrix);
							remotePoint1.op_MultiplicationAssignment(OwnerDrawingSurface.TransformMatrix);
							remotePoint2.op_MultiplicationAssignment(OwnerDrawingSurface.TransformMatrix);
						}
						remotePoint1.Z = 0;
						remotePoint2.Z = 0;

						// Projects this text's point onto the XY line between the two chained
						// items, in drawing coordinates, to get the interpolation parameter t. The
						// indexed parameter "Name[t]" then yields the interpolated value, so t =
						// 0.25 reads a quarter of the way from item 1 to item 2, and pos becomes
						// the matching model-space point with Z set to the absolute height.
						double t = Math.Line.GetProjectInterpolaterXY(remotePoint1, remotePoint2, vPoint);
						string str = null;
						bool bmmeterheight = false;

						if (parameterName.EndsWith("_Meter")) {
							bmmeterheight = true;
							parameterName = parameterName.Replace("_Meter", "");
						}

						if (fe.GetParameter(parameterName + "[" + t.ToString() + "]", ref str)) { // 始終端の値を線形補間で求める
							orgHeight = StringConvert.ToDouble(str);
							orgHeight = CorrectHeightByBaseFloor(fe, orgHeight, floorOffset, ref absoluteHeight);
							Math.Point linkpoint = fe.get_ChainedItem(2).CenterPoint + GetExternalBasePoint(fe);
							Math.Point centerPoint = fe.get_ChainedItem(1).CenterPoint + GetExternalBasePoint(fe);
							Math.Point p = Math.Line.Lerp(centerPoint, linkpoint, t);
							p.Z = absoluteHeight;
							pos = p;
						}
						else if (!string.IsNullOrEmpty(parameterName)) {
							orgHeight = CorrectHeightByBaseFloor(fe, orgHeight, floorOffset, ref absoluteHeight);
							Math.Point p = pos.Value;
							p.Z = absoluteHeight;
							pos = p;
						}
						if (bmmeterheight) { // "_Meter"付き（整数に丸める）
							orgHeight = Calc.RoundEntity(orgHeight * 0.001);
						}
					}
				}
				else {
					// A linked text reads the parameter directly. If the read fails, the height
					// stays BasePoint.Z and pos stays BasePoint.
					double abosoluteHeight = 0;
					if (TryGetCorrectedHeightByRelativeFloor(Database, fe, parameterName, floorOffset, CustomizedBaseFloorName, ref orgHeight, ref abosoluteHeight)) {
						Math.Point p = pos.Value;
						p.Z = abosoluteHeight;
						pos = p;
					}
				}

				// The numeric height is turned into display text through GetPropertyText with the
				// caller's parameter type.
				bufValue = orgHeight.ToString();
				bufValue = Database.GetPropertyText(info, parameterType, bufValue);
			}
			else {
				double newHeight = 0;
				double absoluteHeight = 0;
				if (TryGetCorrectedHeightByRelativeFloor(Database, entity, parameterName, floorOffset, CustomizedBaseFloorName, ref newHeight, ref absoluteHeight)) {
					Math.Point p = BasePoint;
					p.Z = absoluteHeight;
					pos = p;
					orgHeight = newHeight;
					bufValue = orgHeight.ToString();
					bufValue = Database.GetPropertyText(info, parameterType, bufValue);
				}
			}

			GC.KeepAlive(this);
			return bufValue;
		}

		// BEGIN GetHeightFromBaseFloorByLinkedPos
		protected string GetHeightFromBaseFloorByLinkedPos(DbEntity entity, PropertyInfo info,
			string parameterType, int floorOffset, string bufValue)
		{
			// Convenience overload for callers that need only the text and not the position.
			Math.Point? pos = null;
			return GetHeightFromBaseFloorByLinkedPos(entity, info, parameterType, floorOffset, bufValue, ref pos);
		}

		// BEGIN TryGetLinkedPos
		protected bool TryGetLinkedPos(DbEntity entity, ref Math.Point pos) 
		{
			// Only entities that GetIRoute recognises have a linked position. The "Route.Height"
			// lookup with parameter type "a" and offset 0 is run only for the point it returns;
			// its text is discarded.
			if (GetIRoute(entity) == null) {
				return false;
			}

			PropertyInfo info;
			string propertyID1 = "Route.Height";
			info = ValleLia.Application.PropertyInfos.FindInfo(propertyID1);
			if (info != null) {
				Math.Point? outPos = null;
				GetHeightFromBaseFloorByLinkedPos(entity, info, "a", 0, "", ref outPos);
				if (outPos != null) {
					pos = outPos.Value;
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		// BEGIN GetBaseFloorNameByRelative
		protected string GetBaseFloorNameByRelative(DbEntity dbEntity, PropertyInfo info, string parameterType, int floorOffset)
		{
			string baseFloorNameByRelative;
			// A customized name is shifted within this text's FloorHeightSetting; otherwise the
			// linked entity's own floor text is shifted within that entity's setting.
			if (!string.IsNullOrEmpty(CustomizedBaseFloorName)) {
				baseFloorNameByRelative = GetFloorNameByOffset(FloorHeightSetting, CustomizedBaseFloorName, floorOffset);
			}
			else {
				baseFloorNameByRelative = GetBaseFloorNameByRelativeBase(dbEntity, info, parameterType, floorOffset);
			}
			GC.KeepAlive(this);
			return baseFloorNameByRelative;
		}

		#endregion
	}
}
