/*
 * Builds the text a route information entity shows, from its format strings and the entities it
 * links to, and holds helpers for slope symbols, entity keys, external-reference filtering and
 * stored origin formats. GetStringFormat picks the base format: with LinkID set, it puts the
 * linked entity's key into OriginFormat; otherwise it joins one format per lead-line entry that is
 * not skipped, in reverse order for right-aligned text. GetDisplayText and GetDisplaySubText split
 * a format into components with StringConvert.DivStringFormat, let IsChangeLinkageValue rewrite
 * each linked component's text, then rejoin it with JoinStringFormat and ReviceString. Entity
 * references inside formats use the "external-id" key built by GetEntityIDString and read back by
 * TryParseEntityIDString. The originFormats store, keyed by entity ID, is read through
 * get_OriginFormat and pruned by RemoveObsoluteOriginFormat.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using static ValleLia.Application;

namespace ValleLia.Entities.Facility {
	/// <summary>
	/// 配管情報文字列
	/// </summary>
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint {

		/// <summary>
		/// 図形編集後動作
		/// </summary>
		public void AfterModifyPoint() {
			// GetLinkageItemWithExternal fills externalID through ref, and FindEntity uses it with
			// the item's ID; if the "RouteInfomationLink" item or the entity is missing, or the
			// entity is not an ElectricWire, nothing is updated.
			uint externalID = 0;
			ValleLia.Databases.LinkageItem linkageItem = GetLinkageItemWithExternal("RouteInfomationLink", ref externalID);
			if(linkageItem != null) {
				ElectricWire electricWire = FindEntity(externalID, linkageItem.ID) as ElectricWire;
				if(electricWire != null) {
					UpdateLink(electricWire);
				}
			}
		}
		
		/// <summary>
		/// 表示文字列
		/// </summary>
		private string GetStringFormat() {
			// StringFormat is the fallback: it comes back unchanged when no link resolves. An
			// empty OriginFormat returns "" before any lookup, even when StringFormat has text.
			string displayText = StringFormat;
			if(string.IsNullOrEmpty(OriginFormat)){
				return "";
			}
			// LinkID wins over lead lines; lead-line entries are read only when LinkID is 0.
			if(LinkID != 0) {
				ValleLia.Databases.DbEntity entity = FindEntity(ExternalLinkID, LinkID);
				if(entity != null) {
					// For a pure route information text the format is first adapted to the entity,
					// then every EntityIDKey becomes the entity key, e.g. external 3 and ID 120
					// give "3-120".
					string result1 = OriginFormat;
					if(IsPureRouteInfomationText()) {
						result1 = ModifyStringFormatToEntityavailable(entity, result1);
					}
					displayText = result1.Replace(EntityIDKey, GetEntityIDString(ExternalLinkID, LinkID));
				}
			}else{
				if(leadLineEntIDs != null && leadLineEntIDs.Count > 0) {
					// Hidden and lost external references are gathered once and left out of both
					// the existence check and the join.
					ValleLia.Tools.UInt32Collection skipExternalIDs = GetSkipExternalIDs();
					if(leadLineEntIDs.Count > 0) {
						// This loop only looks for the first entry that is not skipped and whose
						// entity exists; it then rebuilds the whole text from all entries that are
						// not skipped and breaks, so the text is built at most once.
						for(int i = 0; i < leadLineEntIDs.Count; i++) {
							uint externalID = externalLeadLineEntIDs[i];
							uint entityID = leadLineEntIDs[i];
							if(!skipExternalIDs.Contains(externalID) && FindEntity(externalID, entityID) != null) {
								displayText = "";
								// The separator comes from settings with "、" as default and goes
								// only between parts, never before the first.
								string separater = ValleLia.Application.Settings.GetString("StaticSettings.Facility.RouteInfomationSeparater", "、");
								// Right-aligned variants join from the last entry to the first, so
								// entries A, B, C give "C、B、A" instead of "A、B、C".
								if(BaseAlignment == Alignment.Right || BaseAlignment == Alignment.RightBottom || BaseAlignment == Alignment.RightTop){
									for(int i2 = leadLineEntIDs.Count - 1; i2 >= 0; i2--) {
										if(!skipExternalIDs.Contains(externalLeadLineEntIDs[i2])) {
											string origin = "";
											// Local entries (external ID 0) use the format stored
											// under their own entity ID; entries from external
											// references share OriginFormat. The join does not
											// test existence: an entry whose entity is not found
											// is still appended, only without the entity
											// adaptation.
											if(externalLeadLineEntIDs[i2] == 0) {
												origin = get_OriginFormat(leadLineEntIDs[i2]);
											}else{
												origin = OriginFormat;
											}
											if(IsPureRouteInfomationText()) {
												ValleLia.Databases.DbEntity entity = FindEntity(externalLeadLineEntIDs[i2], leadLineEntIDs[i2]);
												if(entity != null) {
													origin = ModifyStringFormatToEntityavailable(entity, origin);
												}
											}
											if(!string.IsNullOrEmpty(displayText)) {
												displayText += separater;
											}
											displayText += origin.Replace(EntityIDKey, GetEntityIDString(externalLeadLineEntIDs[i2], leadLineEntIDs[i2]));
										}
									}
								}else{
									// Same join as the branch above, in list order.
									for(int i2 = 0; i2 < leadLineEntIDs.Count; i2++) {
										uint externalID2 = externalLeadLineEntIDs[i2];
										uint entityID2 = leadLineEntIDs[i2];
										if(!skipExternalIDs.Contains(externalID2)) {
											string origin = "";
											if(externalID2 == 0) {
												origin = get_OriginFormat(entityID2);
											}else{
												origin = OriginFormat;
											}
											if(IsPureRouteInfomationText()) {
												ValleLia.Databases.DbEntity entity = FindEntity(externalID2, entityID2);
												if(entity != null) {
													origin = ModifyStringFormatToEntityavailable(entity, origin);
												}
											}
											if(!string.IsNullOrEmpty(displayText)) {
												displayText += separater;
											}
											displayText += origin.Replace(EntityIDKey, GetEntityIDString(externalID2, entityID2));
										}
									}
								}
								// With two or more lead-line entries, counted before skipping,
								// line breaks become spaces so the joined text stays on one line;
								// a single entry keeps its newlines.
								if(leadLineEntIDs.Count > 1) {
									displayText = displayText.Replace("\n", " ");
								}
								break;
							}
						}
					}
				}
			}
			return displayText;
		}

		/// <summary>
		/// 属性表示ID文字列
		/// </summary>
		private static StringCollection TrickZonePropertyIDs(StringCollection propertyIDs) {
			// Puts every zone-dependent ID first and the rest after, each once and in first-seen
			// order. A "Zone.ZoneProperty_X" entry adds "Zone.DependZoneProperty_X" to the front
			// group and itself to the rest: ["A", "Zone.ZoneProperty_W",
			// "Zone.DependZoneProperty_W"] gives ["Zone.DependZoneProperty_W", "A",
			// "Zone.ZoneProperty_W"].
			List<string> zonePropertyIDs = new List<string>();
			List<string> leftPropertyIDs = new List<string>();
			foreach(string propertyID in propertyIDs) {
				if(propertyID.StartsWith("Zone.DependZoneProperty_")) {
					if(!zonePropertyIDs.Contains(propertyID)) {
						zonePropertyIDs.Add(propertyID);
					}
				}else if(propertyID.StartsWith("Zone.ZoneProperty_")) {
					string dependPropertyID = "Zone.DependZoneProperty_" + propertyID.Substring("Zone.ZoneProperty_".Length);
					if(!zonePropertyIDs.Contains(dependPropertyID)) {
						zonePropertyIDs.Add(dependPropertyID);
					}
					if(!leftPropertyIDs.Contains(propertyID)) {
						leftPropertyIDs.Add(propertyID);
					}
				}else{
					if(!leftPropertyIDs.Contains(propertyID)) {
						leftPropertyIDs.Add(propertyID);
					}
				}
			}
			StringCollection result = new StringCollection();
			result.AddRange(zonePropertyIDs.ToArray());
			result.AddRange(leftPropertyIDs.ToArray());
			return result;
		}

		/// <summary>
		/// DivStringFormat fills five parallel collections, one entry per component; they are read
		/// by the same index, so their positions must stay aligned.
		/// </summary>
		private string GetDisplayText() {
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection prefixStrings = new StringCollection();
			StringCollection suffixStrings = new StringCollection();
			StringCollection texts = new StringCollection();
			ValleLia.Math.StringConvert.DivStringFormat(GetStringFormat(), entityIDs, propertyIDs, prefixStrings, suffixStrings, texts);
			for(int index = 0; index < entityIDs.Count; index++) {
				uint externalID = 0;
				uint itemID = 0;
				// If the key does not parse, externalID and itemID stay 0.
				if(!string.IsNullOrEmpty(propertyIDs[index]) && TryParseEntityIDString(propertyIDs[index], ref externalID, ref itemID)) {
					FindEntity(externalID, itemID);
				}
				// For local references the component's entity entry becomes the name of a
				// "TextLink" linkage item with the same ID; the loop runs backwards, so among
				// several matches the lowest index is written last and wins.
				if(externalID == 0) {
					for(int i = CountLinkageItem() - 1; i >= 0; i--) {
						ValleLia.Databases.LinkageItem linkageItem = GetLinkageItem(i);
						if(linkageItem != null && linkageItem.Name.StartsWith("TextLink") && linkageItem.ID == itemID) {
							entityIDs[index] = linkageItem.Name;
						}
					}
				}
				// Components with a null entity entry are left as they are.
				string currentPropertyID = entityIDs[index];
				if(currentPropertyID != null) {
					string currentPropertyValue = propertyIDs[index];
					string currentTextFromat = texts[index];
					string currentPrefixString = prefixStrings[index];
					string currentSuffixString = suffixStrings[index];
					// Only the rewritten text is kept; changes IsChangeLinkageValue makes to the
					// other ref values are dropped.
					if(IsChangeLinkageValue(ref currentPropertyID, ref currentPropertyValue, ref currentPrefixString, ref currentSuffixString, ref currentTextFromat)) {
						texts[index] = currentTextFromat;
					}
				}
			}
			string text = ReviceString(ValleLia.Math.StringConvert.JoinStringFormat(texts));
			return text;
		}

		/// <summary>
		/// Index 1, 2 or 3 selects SubStringFormat, SubString2Format or SubString3Format. Any other
		/// index, an empty format or an empty result returns null, not "". Unlike GetDisplayText,
		/// no TextLink name is substituted.
		/// </summary>
		private string GetDisplaySubText(int subTextIndex) {
			string subTextFormat = null;
			if(subTextIndex == 1) {
				subTextFormat = SubStringFormat;
			}else if(subTextIndex == 2) {
				subTextFormat = SubString2Format;
			}else if(subTextIndex == 3) {
				subTextFormat = SubString3Format;
			}
			if(string.IsNullOrEmpty(subTextFormat)) {
				return null;
			}
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection prefixStrings = new StringCollection();
			StringCollection suffixStrings = new StringCollection();
			StringCollection texts = new StringCollection();
			ValleLia.Math.StringConvert.DivStringFormat(subTextFormat, entityIDs, propertyIDs, prefixStrings, suffixStrings, texts);
			for(int index = 0; index < entityIDs.Count; index++) {
				string currentPropertyID = entityIDs[index];

				if(currentPropertyID != null) {
					string currentPropertyValue = propertyIDs[index];
					string currentTextFromat = texts[index];
					string currentPrefixString = prefixStrings[index];
					string currentSuffixString = suffixStrings[index];
					if(IsChangeLinkageValue(ref currentPropertyID, ref currentPropertyValue, ref currentPrefixString, ref currentSuffixString, ref currentTextFromat)) {
						texts[index] = currentTextFromat;
					}
				}
			}
			string text = ReviceString(ValleLia.Math.StringConvert.JoinStringFormat(texts));
			if(string.IsNullOrEmpty(text)) {
				return null;
			}
			return text;
		}

		/// <summary>
		/// The clone takes the vector and normal from GetDispVector, so the stored primitive is
		/// untouched and the edges are those of the text as shown on this surface.
		/// </summary>
		private ValleLia.Math.Point[] GetDispTextEdges(ValleLia.Drawing.IDrawingSurface drawingSurface) {
			ValleLia.Primitives.Text primitiveMirror = (ValleLia.Primitives.Text)primitive.Clone();
			GetDispVector(drawingSurface, ref primitiveMirror.Vector, ref primitiveMirror.Normal);
			ValleLia.Math.Point[] result = (primitiveMirror as ValleLia.Primitives.Text).GetEdge(drawingSurface);
			return result;
		}

		/// <summary>
		/// Re-evaluates the slope components of StringFormat for the given surface; components the
		/// slope helper does not handle keep their current text.
		/// </summary>
		private string ReNewSlopeSymbolByViewport(ValleLia.Drawing.IDrawingSurface drawingSurface) {
			string originText = this.StringFormat;
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection prefixStrings = new StringCollection();
			StringCollection suffixStrings = new StringCollection();
			StringCollection texts = new StringCollection();
			ValleLia.Math.StringConvert.DivStringFormat(originText, entityIDs, propertyIDs, prefixStrings, suffixStrings, texts);
			for(int index = 0; index < entityIDs.Count; index++) {
				uint externalID = 0;
				uint itemID = 0;
				if(!string.IsNullOrEmpty(propertyIDs[index])) {
					TryParseEntityIDString(propertyIDs[index], ref externalID, ref itemID);
				}
				if(externalID == 0) {
					for(int i = CountLinkageItem() - 1; i >= 0; i--) {
						ValleLia.Databases.LinkageItem linkageItem = GetLinkageItem(i);
						if(linkageItem != null && linkageItem.Name.StartsWith("TextLink") && linkageItem.ID == itemID) {
							entityIDs[index] = linkageItem.Name;
						}
					}
				}
				if(entityIDs[index] != null) {
					// In the split output the propertyIDs collection holds the entity key,
					// prefixStrings the property ID and suffixStrings the parameter type, as read
					// here and in ReplaceEmptyTextToPropertyNameInBrackets.
					string parameterType = suffixStrings[index];
					string entityID = propertyIDs[index];
					string propertyID = prefixStrings[index];
					string value = texts[index];
					string newValue = "";
					if(TryGetSlopeSymbolByViewport(drawingSurface, propertyID, entityID, parameterType, ref newValue)) {
						texts[index] = newValue;
					}
				}
			}
			string text = ReviceString(ValleLia.Math.StringConvert.JoinStringFormat(texts));
			return text;
		}

		/// <summary>
		/// Handles only the three slope property IDs listed in hoge. The entity must resolve from
		/// its key and the ID must be registered in PropertyInfos; otherwise it returns false and
		/// leaves value unchanged.
		/// </summary>
		private bool TryGetSlopeSymbolByViewport(ValleLia.Drawing.IDrawingSurface drawingSurface, string propertyID, string entityID, string parameterType, ref string value) {
			ValleLia.Tools.StringCollection hoge = new ValleLia.Tools.StringCollection();
			hoge.Add("Route.SlopeWithSymbol");
			hoge.Add("FormatedString.FormatedSlopeWithSymbol");
			hoge.Add("FormatedString.FormatedSlopeSymbol");
			if(hoge.Contains(propertyID)) {
				ValleLia.Databases.DbEntity entity = null;
				if(!string.IsNullOrEmpty(entityID)) {
					uint externalID = 0;
					uint itemID = 0;
					if(TryParseEntityIDString(entityID, ref externalID, ref itemID)) {
						entity = FindEntity(externalID, itemID);
					}
				}
					
				if(entity != null) {
					if(ValleLia.Application.PropertyInfos.Contains(propertyID)) {
						ValleLia.Tools.PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyID);

						value = GetSlopeWithSymbol(info, ref parameterType, entity, drawingSurface);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True only for the three formatted slope parameters with an empty or "0" value:
		/// FormatedSlope with "0" is hidden, while plain "Slope" with "0" is not.
		/// </summary>
		private bool ShouldHideSlopeSymbolProperties(string propertyID, string value) {
			ValleLia.Tools.PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(propertyID);
			if(info != null) {
				string propertyName = info.ParameterName;
				if(propertyName == "FormatedSlopeWithSymbol" || propertyName == "FormatedSlopeSymbol" || propertyName == "FormatedSlope") {
					if(string.IsNullOrEmpty(value) || value == "0") {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps the one component in a single-item format string so the string overload can
		/// process it.
		/// </summary>
		private ValleLia.Primitives.Text ReplaceEmptyTextToPropertyNameInBrackets(ValleLia.Primitives.Text orgText, ValleLia.Math.StringConvert.FormatComponent textItem) {
			List<ValleLia.Math.StringConvert.FormatComponent> items = new List<ValleLia.Math.StringConvert.FormatComponent>();
			items.Add(textItem);
			string stringFormat = ValleLia.Math.StringConvert.JoinStringFormat(items);
			return ReplaceEmptyTextToPropertyNameInBrackets(orgText, stringFormat);
		}

		/// <summary>
		/// Linked components with empty text get the property name in braces, e.g. "{Name}", or
		/// ExternalProperties.ToTitle of the parameter name for external properties. The original
		/// primitive comes back unchanged when nothing was replaced or the clone is not a Text;
		/// otherwise a clone with the new string.
		/// </summary>
		private ValleLia.Primitives.Text ReplaceEmptyTextToPropertyNameInBrackets(ValleLia.Primitives.Text orgText, string stringFormat) {
			bool replaced = false;

			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection prefixStrings = new StringCollection();
			StringCollection suffixStrings = new StringCollection();
			StringCollection texts = new StringCollection();
			ValleLia.Math.StringConvert.DivStringFormat(stringFormat, entityIDs, propertyIDs, prefixStrings, suffixStrings, texts);

			int itemCount = entityIDs.Count;
			for(int index = 0; index < itemCount; index++) {
				if(entityIDs[index] != null && string.IsNullOrEmpty(texts[index])) {
					ValleLia.Tools.PropertyInfo info = ValleLia.Application.PropertyInfos.FindInfo(prefixStrings[index]);
					if(info != null && IsReplaceEmptyTextToPropertyNameInBrackets(info)) {
						replaced = true;
						if(info.ParameterName.StartsWith("ExternalProperty_")) {
							texts[index] = "{" + ValleLia.Tools.ExternalProperties.ToTitle(info.ParameterName) + "}";
						}else{
							texts[index] = "{" + info.Name + "}";
						}
					}
				}
			}
			if(replaced) {
				ValleLia.Primitives.Text result = orgText.Clone() as ValleLia.Primitives.Text;
				if(result == null) {
					return orgText;
				}
				// The new string takes effect by assigning the changed setting back through
				// result.Setting.
				ValleLia.Drawing.Text.Setting setting = result.Setting;
				setting.String = ReviceString(ValleLia.Math.StringConvert.JoinStringFormat(texts));
				result.Setting = setting;
				return result;
			}
			return orgText;
		}

		/// <summary>
		/// Slope parameters are excluded, so an empty slope stays empty instead of showing a
		/// bracketed name.
		/// </summary>
		private bool IsReplaceEmptyTextToPropertyNameInBrackets(ValleLia.Tools.PropertyInfo info) {
			if(info == null) {
				return false;
			}
			string propertyName = info.ParameterName;
			if(propertyName == "FormatedSlopeWithSymbol" || propertyName == "FormatedSlopeSymbol" || propertyName == "FormatedSlope" || propertyName == "SlopeWithSymbol" || propertyName == "Slope" ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only for a pure route information text on a surface in NORMAL or PAST_VIEW create
		/// mode, and only when model-ness fits the drawing mode: a non-model text in a NORMAL
		/// drawing or a model text in a MULTILAYOUT drawing. A null surface gives false.
		/// </summary>
		private bool IsReplaceEmptyTextToPropertyNameInBrackets(ValleLia.Drawing.IDrawingSurface drawingSurface) {
			if(IsPureRouteInfomationText()){
				if(drawingSurface != null && (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.NORMAL || drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.PAST_VIEW)) {
					switch(Database.DrawingMode) {
					case DrawingMode.NORMAL:
						if(!IsModel) {
							return true;
						}
						break;
					case DrawingMode.MULTILAYOUT:
						if(IsModel) {
							return true;
						}
						break;
					default:
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// FormatedSlopeSymbol reads its value from "Route.SlopeWithSymbol". For the two formatted
		/// variants an empty or "0" value gives "". Otherwise SlopeWithSymbol gives symbol plus
		/// value, FormatedSlopeWithSymbol gives "(" + symbol + value + ")", FormatedSlopeSymbol
		/// gives the symbol alone, and any other parameter returns the value as read; value "1/50"
		/// with symbol s in the bracketed form gives "(s1/50)".
		/// </summary>
		private string GetSlopeWithSymbol(ValleLia.Tools.PropertyInfo info, ref string parameterType, ValleLia.Databases.DbEntity entity, ValleLia.Drawing.IDrawingSurface drawingSurface) {
			ValleLia.Tools.PropertyInfo slopeSymbolInfo = info;
			if(info.ParameterName == "FormatedSlopeSymbol") {
				string propertyName = "Route.SlopeWithSymbol";
				slopeSymbolInfo = ValleLia.Application.PropertyInfos.FindInfo(propertyName);
			}

			string value = entity.GetPropertyText(slopeSymbolInfo, parameterType);
			if((info.ParameterName != "FormatedSlopeWithSymbol" && info.ParameterName != "FormatedSlopeSymbol") || (!string.IsNullOrEmpty(value) && value != "0")) {
				string symbol = GetSlopeSymbol(entity, drawingSurface);
				if(info.ParameterName == "SlopeWithSymbol") {
					value = symbol + value;
				}else if(info.ParameterName == "FormatedSlopeWithSymbol") {
					value = "(" + symbol + value + ")";
				}else if(info.ParameterName == "FormatedSlopeSymbol") {
					value = symbol;
				}
				return value;
			}
			return "";
		}

		/// <summary>
		/// A symbol is made only for a route whose chained items 1 and 2 differ in height and whose
		/// item 1 vector is not vertical; otherwise "". Item 2 above item 1 leaves isMinus false.
		/// In a Viewport, isMinus flips when Valvavan of the flattened, normalized route vector
		/// with the display x vector is zero or negative: a rising route with a negative result
		/// gets the isMinus symbol.
		/// </summary>
		private string GetSlopeSymbol(ValleLia.Databases.DbEntity entity, ValleLia.Drawing.IDrawingSurface drawingSurface) {
			string symbol = "";
			FacilityEntity commonEntity = entity as FacilityEntity;
			if(commonEntity != null && commonEntity.IsRoute() && commonEntity.get_ChainedItem(1) != null && commonEntity.get_ChainedItem(2) != null) {
				double z0 = commonEntity.get_ChainedItem(1).Point.Z;
				if(!ValleLia.Math.Calc.IsNearValue(commonEntity.get_ChainedItem(2).Point.Z, z0) && !ValleLia.Math.Calc.IsNearValue(System.Math.Abs(commonEntity.ChainedItems[1].Vector.Z), 1)) {
					ValleLia.Math.Point p0 = commonEntity.get_ChainedItem(1).Point;
					ValleLia.Math.Point p1 = commonEntity.get_ChainedItem(2).Point;
					bool isMinus;
					if(p0.Z < p1.Z) {
						isMinus = false;
					}else{
						isMinus = true;
					}

					if(drawingSurface is ValleLia.Drawing.Viewport) {
						ValleLia.Drawing.Viewport viewport = drawingSurface as ValleLia.Drawing.Viewport;
						ValleLia.Math.Point xVector = ValleLia.Math.Point.XVector;
						ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
						GetDispVector(viewport, ref xVector, ref zVector);
						ValleLia.Math.Point vec = commonEntity.Vector;
						vec.Z = 0;
						vec.Normalize();

						double valvavanZ = ValleLia.Math.Point.Valvavan(vec, xVector);
						if(ValleLia.Math.Calc.IsNearZero(valvavanZ) || valvavanZ < 0) {
							isMinus = !isMinus;
						}
					}

					if(isMinus) {
						// The symbol is a single character put in front of the empty string.
						symbol = '\uF8FE' + symbol;
					} else {
						symbol = '\uF8FF' + symbol;
					}
				}
			}
			return symbol;
		}

		/// <summary>
		/// リードラインEntityを含む場合True
		/// </summary>
		private bool ContainsLeadLineEntIDs(uint externalID, uint id) {
			// The same ID can occur under several external references, so each occurrence is
			// checked until the external ID matches: IDs [5,7,5] with externals [0,0,2] and query
			// (2,5) skip index 0 and match at index 2.
			int index = leadLineEntIDs.IndexOf(id);
			while (index >= 0) {
				if (externalLeadLineEntIDs[index] == externalID) {
					return true;
				}
				index = leadLineEntIDs.IndexOf(id, index + 1);
			}
			return false;
		}

		/// <summary>
		/// Decimal "external-id" key, e.g. (0, 42) gives "0-42"; TryParseEntityIDString reads it
		/// back.
		/// </summary>
		private string GetEntityIDString(uint externalID, uint id) {
			string str = string.Format("{0}-{1}", externalID, id);
			return str;
		}

		/// <summary>
		/// Two parts read as external and ID; one part is an ID with external 0, so "42" and "0-42"
		/// parse alike. Empty text, extra dashes or non-numeric parts fail. If the ID part fails,
		/// id is already set to 0 by TryParse, while externalID is not touched.
		/// </summary>
		private bool TryParseEntityIDString(string str, ref uint externalID, ref uint id) {
			if(string.IsNullOrEmpty(str)) {
				return false;
			}
			string[] strs = str.Split('-');
			if(strs.Length == 2) {
				if(uint.TryParse(strs[1], out id) && uint.TryParse(strs[0], out externalID)) {
					return true;
				}
			}else if(strs.Length == 1) {
				if(uint.TryParse(strs[0], out id)) {
					externalID = 0;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 現在のリンク状態に応じてスキップIDを取得する
		/// </summary>
		private ValleLia.Tools.UInt32Collection GetSkipExternalIDs() {
			// showIDs is filled but not used; only hidden and lost IDs form the skip list.
			ValleLia.Tools.UInt32Collection showIDs = new ValleLia.Tools.UInt32Collection();
			ValleLia.Tools.UInt32Collection hiddenIDs = new ValleLia.Tools.UInt32Collection();
			ValleLia.Tools.UInt32Collection lostIDs = new ValleLia.Tools.UInt32Collection();
			ClassifyLinkngExternalIDs(showIDs, hiddenIDs, lostIDs);
			ValleLia.Tools.UInt32Collection ret = new ValleLia.Tools.UInt32Collection();
			ret.AddRange(hiddenIDs);
			ret.AddRange(lostIDs);
			return ret;
		}

		/// <summary>
		/// ID情報を振り分け
		/// </summary>
		private void ClassifyLinkngExternalIDs(ValleLia.Tools.UInt32Collection showIDs, ValleLia.Tools.UInt32Collection hiddenIDs, ValleLia.Tools.UInt32Collection lostIDs) {
			// Linked external IDs come from ExternalLinkID when LinkID is set, else from the
			// distinct ExternalLeadLineEntIDs. ID 0 always counts as shown. Other IDs are NORMAL
			// for shown, HIDDEN for hidden, and any other status for lost.
			showIDs.Clear();
			hiddenIDs.Clear();
			lostIDs.Clear();
			ValleLia.Tools.UInt32Collection linkExternalIDs = new ValleLia.Tools.UInt32Collection();
			if(LinkID != 0) {
				linkExternalIDs.Add(ExternalLinkID);
			}else if(LeadLineEntIDs != null && LeadLineEntIDs.Count > 0 && ExternalLeadLineEntIDs != null) {
				foreach(uint externalID in ExternalLeadLineEntIDs) {
					if(!linkExternalIDs.Contains(externalID)) {
						linkExternalIDs.Add(externalID);
					}
				}
			}
			foreach(uint externalID in linkExternalIDs) {
				if(externalID == 0) {
					showIDs.Add(0);
				}else{
					ValleLia.Databases.ExternalReferenceStatus status = GetExternalReferenceStatus(externalID);
					if(status == ValleLia.Databases.ExternalReferenceStatus.NORMAL) {
						showIDs.Add(externalID);
					}else if(status == ValleLia.Databases.ExternalReferenceStatus.HIDDEN) {
						hiddenIDs.Add(externalID);
					}else{
						lostIDs.Add(externalID);
					}
				}
			}
		}

		/// <summary>
		/// With AutoResizeOfOffset and an owner surface the value is scaled by TransformScale
		/// before it is stored; the primitive is written directly, with no Backup call.
		/// </summary>
		private void SetOffsetNoBackup(ValleLia.Math.Point value) {
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;
			if(AutoResizeOfOffset && drawingSurface != null) {
				value *= drawingSurface.TransformScale;
			}
			primitive.Offset = value;
		}

		/// <summary>
		/// False when LeadLineOffset is near zero, or when it equals MovedLeadLineVector scaled the
		/// same way SetOffsetNoBackup scales; any other difference counts as moved.
		/// </summary>
		private bool IsMovedLeadLinePosition() {
			ValleLia.Math.Point currentOffset = LeadLineOffset;
			if(currentOffset.IsNear()) {
				return false;
			}
			ValleLia.Math.Point leadLineOffset = MovedLeadLineVector;
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;
			if(AutoResizeOfOffset && drawingSurface != null) {
				leadLineOffset *= drawingSurface.TransformScale;
			}
			ValleLia.Math.Point subOffset = LeadLineOffset - leadLineOffset;
			if(subOffset.IsEmpty()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// The key is LinkID when one is set, otherwise the first lead-line item. With neither, key
		/// 0 is used.
		/// </summary>
		/// <summary>
		/// 指定のID（リンク先・引出線の要素）の元の書式
		/// </summary>
		private string GetOriginFormat(uint key) {
			return get_OriginFormat(key);
		}

		/// <summary>
		/// Uses LinkID when set, else the first lead-line ID; with neither, key 0 is read.
		/// </summary>
		private string GetOriginFormat() {
			uint key = 0;
			if(LinkID != 0) {
				key = LinkID;
			}else if(leadLineEntIDs != null && leadLineEntIDs.Count > 0) {
				key = leadLineEntIDs[0];
			}
			return get_OriginFormat(key);
		}

		/// <summary>
		/// With LinkID set only its entry is removed; otherwise every lead-line ID whose stored
		/// format equals the first entry's is removed. The keys are gathered before any removal, so
		/// removals don't change which keys match, and Backup runs once before each removal.
		/// </summary>
		private void RemoveObsoluteOriginFormat() {
			if(originFormats != null) {
				ValleLia.Tools.UInt32Collection keys = new ValleLia.Tools.UInt32Collection();
				if(LinkID != 0) {
					keys.Add(LinkID);
				}else if(leadLineEntIDs != null && leadLineEntIDs.Count > 0) {
					string currentOrigin = GetOriginFormat();
					foreach(uint leadLineEntID in leadLineEntIDs) {
						if(currentOrigin == get_OriginFormat(leadLineEntID)) {
							keys.Add(leadLineEntID);
						}
					}
				}
				foreach(uint externalID in keys) {
					Backup();
					originFormats.Remove(externalID);
				}
			}
		}
	}
}
