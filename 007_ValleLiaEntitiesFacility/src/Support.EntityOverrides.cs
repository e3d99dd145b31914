/*
 * Extends a support entity with the steel-part behaviour it needs for quantity take-off,
 * persistence, parameter access, property listing, picking and editing. GetAggregateData builds
 * either one record per shaded primitive plus an optional fitting record, or a single summary
 * record carrying a length or size note. GetParameter and SetParameter map named parameters onto
 * this class's own fields and pass other names to the base class. NotifyLinkage collects the IDs
 * of route entities that report a linkage change and schedules a recall. RecallNotifyLinkage later
 * uses those IDs to re-centre the support on the routes, then updates the linked routes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using static ValleLia.Math.Calc;
using static ValleLia.Tools.SteelSizeTable;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	//--------------------------------------------------------------------------
	//                               支    持
	//--------------------------------------------------------------------------
	public partial class Support : SteelParts,
		IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure,
		ISupport
	{
		//------------------------------------
		//         集　計　取　得
		//------------------------------------

		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
		{
			// Without a parts item there is no parametric data to read, so the support contributes
			// nothing to the aggregate.
			var partsItem = GetPartsItem();
			if (partsItem == null) return null;

			// Per-primitive output is used only when the aggregate file asks for it for this kind
			// of support. Hangers and steady rests follow one file flag and support steel follows
			// another; every other case drops to the single-record path below.
			if (aggregateFile != null && 
				((IsHanger || IsHangerWithSteadyRest || IsSteadyRestForAirConditioningEquipment) && aggregateFile.IsEachPrimitiveSupport ||
				(IsSupportSteel && aggregateFile.IsEachPrimitiveSupportSteel)))
			{
				//  各立体ごとの機器集計で、機器集計ごとの支持の場合(支持(吊り部材、吊り架構部材、冷温水配管基礎支持架構を除く)＝各立体ごとの機器集計を利用、
				//													支持鋼材＝機器集計(面積のみ)の立体ごとを部材の交点と空調機器有無を条件に取得)

				var aggregateDatas = new List<AggregateData>();
				// Primitives come from a shading surface so the solid pieces are available, and
				// each one adds its own records to the result.
				var primitives = GetPrimitives(new ShadingDrawingSurface());
				if (primitives != null)
				{
					foreach (var primitve in primitives.Values)
					{
						aggregateDatas.AddRange(GetAggregateDatasOfPrimitive(arg, primitve));
					}
				}

				//  アンカー振止め金具(支持)の集計
				if (IsHangerWithSteadyRest || IsSteadyRestForAirConditioningEquipment)
				{
					// Steady-rest kinds add one extra record for the anchor fitting, counted as
					// one set per support on top of the primitive records.
					var layer = FindLayer(this.LayerID);
					var layerName = "";
					var aggregateDataMachine = new AggregateDataMachine();
					if (layer != null)
						layerName = layer.Name;
					aggregateDataMachine.GroupKey = "Support";
					aggregateDataMachine.AssortGroup = GetAggregateGroupName("Machine", "Support");
					aggregateDataMachine.Layer = layerName;
					aggregateDataMachine.Floor = BaseFloorName;
					aggregateDataMachine.Group1 = AggregateGroup1;
					aggregateDataMachine.Group2 = AggregateGroup2;
					aggregateDataMachine.Group3 = AggregateGroup3;
					// Hanger kinds get the hanger fitting name and the remaining kinds get the
					// air-conditioning fitting name; the model number is left empty.
					if (IsHanger || IsHangerWithSteadyRest)
						aggregateDataMachine.MachineName = "ハンガー振止め金具";
					else
						aggregateDataMachine.MachineName = "空調機器振止め金具";
					aggregateDataMachine.ModelNumber = "";
					aggregateDataMachine.Unit = "セット";
					aggregateDataMachine.Value = 1;
					SetAggregateCustomPropertyZoneData(arg, aggregateDataMachine);
					if (IsMachineAggregate()) SetAggregatePartsInformationData(arg, aggregateDataMachine);
					aggregateDatas.Add(aggregateDataMachine);
				}

				return aggregateDatas.ToArray();
			}
			else
			{
				// The summary path returns exactly one machine record, with its fields taken from
				// the support's aggregate properties.
				var aggregateDatas = new AggregateData[1];
				var aggregateDataMachine = new AggregateDataMachine();
				aggregateDatas[0] = aggregateDataMachine;

				aggregateDataMachine.GroupKey = AggregateGroupKey;
				aggregateDataMachine.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
				var layer = FindLayer(this.LayerID);
				var layerName = "";
				if (layer != null)
					layerName = layer.Name;
				aggregateDataMachine.Layer = layerName;
				// This path uses BaseFloorAggregate for the floor, while the per-primitive path
				// above uses BaseFloorName.
				aggregateDataMachine.Floor = BaseFloorAggregate;
				aggregateDataMachine.Group1 = AggregateGroup1;
				aggregateDataMachine.Group2 = AggregateGroup2;
				aggregateDataMachine.Group3 = AggregateGroup3;
				aggregateDataMachine.MachineName = AggregateMachineName;
				aggregateDataMachine.ModelNumber = AggregateModelNumber;
				aggregateDataMachine.Value = 1;
				SetAggregateCustomPropertyZoneData(arg, aggregateDataMachine);
				if (IsMachineAggregate()) SetAggregatePartsInformationData(arg, aggregateDataMachine);

				// The listed brackets and bands get their note from a single dimension parameter
				// in the else branch. Other kinds get a note only when they are hangers, in which
				// case a length is computed.
				if (! IsSupportSteelHangingBracket &&
					! IsSupportSteelVerticalBracket &&
					! IsSupportSteelVerticalSteelToSlab1 &&
					! IsSupportSteelVerticalSteelToSlab2 &&
					! IsSupportSteelVerticalBracketForDuct &&
					! IsSupportSteelHangingBracket_Duct1 && ! IsSupportSteelHangingBracket1 && ! IsSupportSteelHangingBracket_Duct2 &&
					! IsSupportSteelHangingBracket2 &&
					!IsSupportSteelOneVerticalMember &&
					! IsHangingBand && ! IsHangingBandTwoPointHanger && ! IsHangingBandWithSteadyRest && ! IsRollerHangingBand)
				{
					if (IsHanger || IsHangerWithSteadyRest)
					{
						// The note gives the longer of (extra length + X) and (X − ① + extra
						// length). For example, X=500, ①=100 and extra 50 give 550 and 450, so the
						// note reads 長さ = 550. If ① were −100, the second term (650) would win.
						var stub = string.Concat("長さ", " = ");
						var keijicho = GetParameterDouble("パラメータＸ");
						var offset = GetParameterDouble("パラメータ①");
						var choricho = 0.0;
						// The extra-length parameter name is looked up through the parts folder's
						// parametric data: a plain hanger uses 余長 and a hanger with steady rest
						// uses 余長1.
						if (IsHanger)
							choricho = GetParameterDouble(partsItem.ParentFolder.ParametricDatas.GetValue("余長"));
						else
							choricho = GetParameterDouble(partsItem.ParentFolder.ParametricDatas.GetValue("余長1"));
						var length1 = choricho + keijicho;
						var length2 = keijicho - offset + choricho;
						if (length2 > length1)
							length1 = length2;
						aggregateDataMachine.Note = stub + length1.ToString();
					}
				}
				else
				{
					string parameterName;
					// A single vertical member reports its Y parameter; every other kind in this
					// branch reports Z.
					if (IsSupportSteelOneVerticalMember)
						parameterName = "パラメータＹ";
					else
						parameterName = "パラメータＺ";

					string value = null;
					// The note is written only if the parameter exists, so a missing parameter
					// leaves Note unset.
					if (GetParameter(parameterName, ref value))
					{
						var stub = "";
						// The label is the first folder key whose mapped value equals the internal
						// parameter name. If no key matches, the note is just the bare value.
						foreach (var key in partsItem.ParentFolder.ParametricDatas.Keys)
						{
							if (parameterName == partsItem.ParentFolder.ParametricDatas.GetValue(key))
							{
								stub = string.Concat(key, " = ");
								break;
							}
						}
						aggregateDataMachine.Note = stub + value;
					}
				}

				return aggregateDatas;
			}
		}

		public override DbEntity Clone()
		{
			// Clone relies on Copy, so any new Support-specific field must also be added to Copy
			// to survive cloning.
			var source = new Support();
			source.Copy(this);
			return source;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			// The base class copies the shared state first. The three support fields are copied
			// only when the source really is a Support, and are otherwise left as they were.
			base.Copy(sourceEntity);

			var source = sourceEntity as Support;
			if (source != null)
			{
				antiseismicClass = source.antiseismicClass;
				useOwnWeight = source.useOwnWeight;
				haveBrokenLine = source.haveBrokenLine;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// These keys must match the ones used in Write, or saved values will not load back.
			reader.ReadEnum("AntiseismicClass", ref antiseismicClass);
			reader.ReadBoolean("UseOwnWeight", ref useOwnWeight);
			reader.ReadBoolean("HaveBrokenLine", ref haveBrokenLine);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			writer.WriteEnum("AntiseismicClass", antiseismicClass);
			writer.WriteBoolean("UseOwnWeight", useOwnWeight);
			writer.WriteBoolean("HaveBrokenLine", haveBrokenLine);
		}

		public override SettingsProvider GetSpotPartsParameters()
		{
            SettingsProvider settings = base.GetSpotPartsParameters();

            var value = "";
			// The same value variable is reused for both lookups. Each setting is added only when
			// GetParameter finds that name.
			if (GetParameter("PartsReverse", ref value))
			{
				const string name1 = "PartsReverse";
				settings.set_Boolean(name1, StringConvert.ToBoolean(value));
			}
			if (GetParameter("HaveBrokenLine", ref value))
			{
				const string name1 = "HaveBrokenLine";
				settings.set_Boolean(name1, StringConvert.ToBoolean(value));
			}

			return settings;
		}

		public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
		{
			base.SetSpotPartsParameters(@params, isSetSize);

			// Both flags are read, defaulting to false, before the stored parameter set is changed
			// below.
			var isParts2 = @params.GetBoolean("PartsReverse", false);
			var value2 = isParts2.ToString();
			var isParts1 = @params.GetBoolean("HaveBrokenLine", false);
			var value1 = isParts1.ToString();

			// Both names are removed from a clone of the value parameters, which is then written
			// back. The flags are then set again through SetParameter: HaveBrokenLine lands in
			// this class's field, while PartsReverse goes to the base class.
			if (ValueParameter.Parameter != null)
			{
				var valueParameter = ValueParameter.Parameter.Clone();
				valueParameter.Remove("PartsReverse");
				valueParameter.Remove("HaveBrokenLine");
				SetParameterOfValueParameter(valueParameter);
			}

			SetParameter("PartsReverse", value2);
			SetParameter("HaveBrokenLine", value1);
		}

		public override bool GetParameter(string name, ref string value)
		{
			// 名称 and 型番 are answered before the base lookup, so they always return the aggregate
			// name and model number.
			if (name == "名称")
			{
				value = AggregateMachineName;
				return true;
			}
			else if (name == "型番")
			{
				value = AggregateModelNumber;
				return true;
			}

			if (base.GetParameter(name, ref value))
				return true;

			// The rest of the names are compared in a normalized form. The insert-point branch
			// reads the item name from the parenthesised part of the raw name, which matches the
			// SupportInsertPoint(name) points built in CreateSearchPoints.
			var parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "SupportSelectionTableName")
			{
				value = SupportSelectionTableName;
			}
			else if (parameterName == "SupportType")
			{
				var isSupportType = IsAntiseismicSupport ? "Antiseismic" : "Standard";
				value = isSupportType;
			}
			else if (parameterName == "SupportAntiseismicClass")
			{
				// The stored class goes through its integer value into
				// SupportSelectionAntiseismicClass, so the returned text is that enum's member
				// name.
				int number = (int)AntiseismicClass;
				value = ((SupportSelectionAntiseismicClass)number).ToString();
			}
			else if (parameterName == "UseOwnWeight")
			{
				var isOwnWeight = UseOwnWeight;
				value = isOwnWeight.ToString();
			}
			else if (parameterName == "HaveBrokenLine")
			{
				var isBrokenLine = HaveBrokenLine;
				value = isBrokenLine.ToString();
			}
			else if (parameterName == "Weight")
			{
                var weightValue = Weight;
				value = weightValue.ToString();
			}
			else if (parameterName == "SteelSizeL" || name == "SteelSizeC" || name == "SteelSizeH" ||
				name == "SteelSizeLip" || name == "SteelSizeFlat" || name == "SteelSizeDactor")
			{
				// With no steel size, the lookup fails. The JIS flag is cleared before formatting
				// so the size is always given in its non-JIS text form.
				var steelSize = GetSteelSize();
				if (steelSize == null)
					return false;
				steelSize.JIS = false;
				value = steelSize.ToString();
			}
			else if (parameterName == "SupportInsertPoint")
			{
				SupportInsertItems supportInsertItems = GetSupportInsertItems();
				var supportInsertName = StringConvert.GetParameterParenthesis(name, 0);
				var find = false;
				// The first insert item whose name matches supplies the point; if none matches,
				// the lookup fails.
				foreach (SupportInsertItem supportInsertItem in supportInsertItems)
				{
					if (supportInsertItem.Name == supportInsertName)
					{
						var point = supportInsertItem.Point;
						value = point.ToString();
						find = true;
						break;
					}
				}
				if (find == false)
					return false;
            }
			else if (Application.PartsOptionSettings.ShowAllPartsProperties && name.StartsWith("選定値_"))
			{
				// The text after the first underscore is the selection key, so 選定値_Span asks for
				// Span. This pairs with the Parts_Debug IDs added in GetPropertyIDs.
				var nameSelectionValue = name.Substring(name.IndexOf('_') + 1);
				value = GetSupportSelectionParameter(nameSelectionValue);
			}
			else
			{
				// Names that no branch recognises report false so that callers can tell they are
				// unknown.
				return false;
			}

			return true;
		}

		public override bool SetParameter(string name, string value)
		{
			// Only a name handled successfully by base.SetParameter returns true. The names
			// handled here apply their value and then return false.
			if (name == "SteelSizeL" || name == "SteelSizeC" || name == "SteelSizeH" ||
				name == "SteelSizeLip" || name == "SteelSizeFlat" || name == "SteelSizeDactor")
			{
				// The text is parsed with Item.Parse and applied as the steel size, whatever its
				// section type.
				SetSteelSize(Item.Parse(value));
				return false;
			}
			else if (name == "SupportType")
			{
				var isAntiseismicSupport = value == "Antiseismic";
				IsAntiseismicSupport = isAntiseismicSupport;
			}
			else if (name == "SupportAntiseismicClass")
			{
				AntiseismicClass = StringConvert.ToEnum<SupportSelectionAntiseismicClass>(value);
				return false;
			}
			else if (name == "UseOwnWeight")
			{
				UseOwnWeight = StringConvert.ToBoolean(value);
				return false;
			}
			else if (name == "HaveBrokenLine")
			{
				HaveBrokenLine = StringConvert.ToBoolean(value);
				return false;
			}
			else if (base.SetParameter(name, value))
			{
				return true;
			}

			return false;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			var propertyIDs = base.GetPropertyIDs(arg);
			// Pen settings are hidden. At most one steel-size ID is added, and the first matching
			// section type wins in the order L, C, H, Lip, Flat, Dactor.
			propertyIDs.Remove("Design.PenWidth");
			propertyIDs.Remove("Design.PenPattern");
			if (IsSteelOfLType) propertyIDs.Add("Route.SteelSizeL");
			else if (IsSteelOfCType) propertyIDs.Add("Route.SteelSizeC");
			else if (IsSteelOfHType) propertyIDs.Add("Route.SteelSizeH");
			else if (IsSteelOfLipType) propertyIDs.Add("Route.SteelSizeLip");
			else if (IsSteelOfFlatType) propertyIDs.Add("Route.SteelSizeFlat");
			else if (IsSteelOfDactorType) propertyIDs.Add("Route.SteelSizeDactor");
			// The support type is listed only for enabled supports. Class and own-weight are
			// listed only for antiseismic supports, and the table name only in debug with the 選定表
			// flag.
			if (IsEnabledSupport)
			{
				propertyIDs.Add("Route.SupportType");
				if (IsAntiseismicSupport)
				{
					propertyIDs.Add("Route.SupportAntiseismicClass");
					propertyIDs.Add("Route.UseOwnWeight");
				}
				if (Application.Debug && Application.get_Debug("選定表"))
					propertyIDs.Add("Route.SupportSelectionTableName");
			}
			if (IsSupportSteel)
			{
				propertyIDs.Add("Route.Weight");
			}
			if (IsEnabledSteelAggregate)
			{
				propertyIDs.Add("Display.HaveBrokenLine");
			}
			if (Application.PartsOptionSettings.ShowAllPartsProperties)
			{
				foreach (SupportSelectionParameter selParam in GetSupportSelectionParametersNoWeight())
				{
					propertyIDs.Add(string.Concat("Parts_Debug.選定値_", selParam.Key));
				}
			}

			// The finished list is merged with the external parts properties before it is
			// returned.
			return base.UnionExternalPartsPropertyIDs(propertyIDs);
		}

		public override string GetExpSelGroup()
		{
			// The group path is the folder ID and the machine name joined by a backslash, for
			// example F\Hanger.
			var category = "\\";
			var path = PartsID.FolderFullID + category + AggregateMachineName;
			return path;
		}

		public override string GetExpSelItem()
		{
			var category1 = "\\";
			var category2 = "\\";
			// The item path adds the model number, for example ID\Hanger\M10.
			var path = PartsID.FullID + category1 + AggregateMachineName + category2 + AggregateModelNumber;
			return path;
		}

		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// The base class gets the first chance to handle the notification; if it handles it,
			// that result ends the call.
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
				return true;

			// A route linkage records each sender ID once and schedules a recall, so several
			// notifications lead to one repositioning. This branch still returns false.
			if (linkageName.StartsWith(SupportRouteEntityLinkageName))
			{
				if (idsOfSupportRouteEntityLinkage == null)
					idsOfSupportRouteEntityLinkage = new UInt32Collection();
				SetRecallNotifyLinkage();
				if (idsOfSupportRouteEntityLinkage.Contains(senderEntity.ID) == false)
					idsOfSupportRouteEntityLinkage.Add(senderEntity.ID);
			}

			return false;
		}

		public override void RecallNotifyLinkage()
		{
			// The collected IDs are taken and the field is cleared first, so notifications that
			// arrive during or after this recall start a new set.
			var _idsOfSupportRouteEntityLinkage = idsOfSupportRouteEntityLinkage;
			idsOfSupportRouteEntityLinkage = null;
			var supportAlignmentType = SupportAlignmentType.Center;
			// GetSupportRoutePrimitive also sets the alignment type. Without a primitive, nothing
			// is recomputed or updated.
			var primitive = GetSupportRoutePrimitive(ref supportAlignmentType);
			if (primitive != null)
			{
				var list = new Dictionary<uint, Tuple<double, double>>();
				var linkageItems = GetLinkageItems();
				var containsALl = true;
				var count = 0;
				// Each route linkage item stores two offsets as "a,b" in Parameter2. If any such
				// item was not among the notified IDs, the position is not recomputed, but the
				// linked routes are still updated.
				foreach (LinkageItem linkageItem in linkageItems)
				{
					if (linkageItem.Name.StartsWith(SupportRouteEntityLinkageName))
					{
						if (_idsOfSupportRouteEntityLinkage.Contains(linkageItem.ID))
						{
							var paras = linkageItem.Parameter2.Split(',');
							var value2 = paras[1];
							var value1 = paras[0];
							var id = linkageItem.ID;
							// Dictionary.Add rejects repeated keys, so each route linkage item ID
							// must appear only once.
							list.Add(id, new Tuple<double, double>(StringConvert.ToDouble(value1), StringConvert.ToDouble(value2)));
						}
						else
						{
							containsALl = false;
						}
						count++;
					}
				}
				if (count != 0)
				{
					if (containsALl == true)
					{
						var zs = new List<double>();
						var ys = new List<double>();
						// All points and vectors are moved into the primitive's plane, built from
						// its Z and X vectors, so the comparisons below use plane Y and Z.
						var matrix = Matrix.ToPlane(primitive.ZVector, primitive.XVector);
						var spBasePoint = (primitive.BasePoint * matrix);
						var spXVector = (primitive.XVector * matrix);
						var spYVector = (primitive.YVector * matrix);
						foreach (var id in list.Keys)
						{
							var entity = FindEntity(id) as FacilityEntity;
							if (entity != null && entity.IsRoute())
							{
								// The route's line runs from chained item 1 along the route
								// vector. It is intersected in XY with the support line from the
								// base point along Y, and the crossing is then projected onto the
								// route line.
								var p1 = (entity.get_ChainedItem(1).Point * matrix);
								var v = (entity.Vector * matrix);
								var cross = new Point();
								var p2 = p1 + v;
								var p = spBasePoint + spYVector;
								if (Line.GetCrossPointXY(spBasePoint, p, p1, p2, ref cross))
								{
									var p3 = p1 + v;
									cross = Line.ProjectXY(p1, p3, cross);

									var chainedItem = entity.get_ChainedItem(1);
									var item = new ChainedItem();
									item.Copy(chainedItem);
									item.Rotate(matrix);
									var supportRectangle = item.GetRectangle();
									var yv = item.LRVector;
									// If the route's LR direction is more than 45° from the
									// rectangle's vector, width and height are swapped and the
									// vector is turned 90°. This keeps width along the LR
									// direction.
									if (yv.Angle(supportRectangle.Vector) > 45)
									{
										Swap(ref supportRectangle.Width, ref supportRectangle.Height);
										supportRectangle.Vector.RotateV(supportRectangle.Normal, 90.0);
									}
									double height;
									double width;
									double w = 0.0;
									double h = 0.0;
									// Insulation thickness is added to the size only for entities
									// that pass IsNewhope; all others use zero.
									if (entity.IsNewhope())
									{
										GetRouteSizeAtSupportRoutePlane(supportRectangle, v, supportAlignmentType, entity.InsulationThickness, out w, out h);
									}
									else
									{
										GetRouteSizeAtSupportRoutePlane(supportRectangle, v, supportAlignmentType, 0, out w, out h);
									}
									// With edge alignment, the crossing is lowered by the route
									// height so the support meets the route's edge rather than its
									// centre.
									if (supportAlignmentType == SupportAlignmentType.Edge)
									{
										cross.Z = cross.Z - h;
									}
									// Each route adds (crossing − base − stored offset) on each
									// axis, using Item1 for Z and Item2 for Y. For example,
									// crossing Z 1200, base Z 1000 and offset 50 give 150.
									width = list[id].Item1;
									zs.Add(cross.Z - spBasePoint.Z - width);
									height = list[id].Item2;
									ys.Add(cross.Y - spBasePoint.Y - height);
								}
							}
						}
						// The offsets are averaged, so Z values {150, 250} give 200. With no
						// crossings, the average stays 0.
						var z = 0.0;
						if (zs.Count >= 1)
						{
							foreach (var _z in zs)
							{
								z += _z;
							}
							z /= zs.Count;
						}
						var y  = 0.0;
						if (ys.Count >= 1)
						{
							foreach (var _y in ys)
							{
								y += _y;
							}
							y /= ys.Count;
						}

						var supportPartsProperty = PartsAlignmentInfo;
						// A reversed X alignment mirrors the support, so the Y offset changes
						// sign.
						if (supportPartsProperty.ReverseX)
							y = y * -1;
						// The new position is built along the primitive's own Y and Z axes from
						// the averaged offsets.
						var yPosition = primitive.YVector * y;
						var newPosition = primitive.ZVector * z + yPosition;

						//  部材径に沿わすかどうかを判定

						if (IsSupportSteelVerticalSteelForDuctToSlab ||
							IsSupportSteelVerticalBracketForDuct ||
							IsSupportSteelHangingBracket_Duct1 ||
							IsSupportSteelHangingBracket1 ||
							IsSupportSteelHangingBracket_Duct2 ||
							IsSupportSteelHangingBracket2 ||
							IsSupportSteelHangingBracketToBeam_Duct1 ||
							IsSupportSteelHangingBracketToBeam1 ||
							IsSupportSteelHangingBracketToBeam_Duct2 ||
							IsSupportSteelHangingBracketToBeam2
							)
						{
							// Duct and hanging-bracket kinds first refit their L-steel size to the
							// outer diameter found on the linked routes, then the new position is
							// applied.
							Point alignmentPosition = new Point();
							double outerDiameter = 0.0, insulationThickness = 0.0;
							CanLinkRouteEntities(GetLinkedRouteEntities(), true, null, out alignmentPosition, out insulationThickness, out outerDiameter);
							FitSupportRouteSizeSteelL(outerDiameter);
						}

						SetSupportParameterForRouteEdit(primitive, newPosition);
					}
					UpdateLinkRouteEntities();
				}
			}
		}

		public override void AfterNotifyLinkedEntity()
		{
			// After a linked entity has been notified, the linked routes are brought back in step
			// with this support.
			UpdateLinkRouteEntities();
		}

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			var drawEntity = base.CreateDrawEntity(drawingSurface);
			if (drawEntity == null)
				return null;

			return drawEntity;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Snap points exist only on plan surfaces; every other surface gets null.
			if (drawingSurface.Type != DrawingSurfaceType.Plan)
				return null;

			var searchPoints = base.CreateSearchPoints(drawingSurface);
            // Each insert point is named SupportInsertPoint(name), the form GetParameter resolves.
            foreach (SupportInsertItem supportInsertItem in GetSupportInsertItems())
			{
				var point = supportInsertItem.Point;
				searchPoints.AddPoint("SupportInsertPoint(" + supportInsertItem.Name + ")", point, drawingSurface);
			}
			// With the 配管支持点 debug flag, the route base point, its two ends at ±half YSize along
			// Y, and the line between them become snap targets. For example, a YSize of 400 puts
			// the ends 200 either side.
			if (Application.get_Debug("配管支持点"))
			{
				var supportRoutePrimitive = GetSupportRoutePrimitive();
				if (supportRoutePrimitive != null)
				{
					searchPoints.AddPoint("SupportRoutePoint", supportRoutePrimitive.BasePoint, drawingSurface);
					var vy = supportRoutePrimitive.YVector * supportRoutePrimitive.YSize * 0.5;
					var p1 = supportRoutePrimitive.BasePoint - vy;
					searchPoints.AddPoint("SupportRoutePointS", p1, drawingSurface);
					var vy2 = supportRoutePrimitive.YVector * supportRoutePrimitive.YSize * 0.5;
					var p2 = supportRoutePrimitive.BasePoint + vy2;
					searchPoints.AddPoint("SupportRoutePointE", p2, drawingSurface);
					var vy3 = supportRoutePrimitive.YVector * supportRoutePrimitive.YSize * 0.5;
					var p3 = supportRoutePrimitive.BasePoint + vy3;
					var vy4 = supportRoutePrimitive.YVector * supportRoutePrimitive.YSize * 0.5;
					var p4 = supportRoutePrimitive.BasePoint - vy4;
					searchPoints.AddOnLine("SupportRouteLine", p4, p3, drawingSurface);
				}
			}

			return searchPoints;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			var trackers = new Trackers();
			var partsProperty = PartsAlignmentInfo;
			// Length trackers are added only at scale 1, and only the first matching support kind
			// adds them. The base trackers are always appended afterwards.
			if (partsProperty.Scale == 1)
			{
				if (IsHangingBand || IsRollerHangingBand || IsStandingBand || IsFloorBand || IsAllScrewBolt)
				{
					AddModifyLengthTrackersForHangingBand(PartsID, drawingSurface, trackers);
				}
				else if (IsHangingBandWithSteadyRest)
				{
					AddModifyLengthTrackersForHangingBandWithSteadyRest(PartsID, drawingSurface, trackers);
				}
				else if (IsHangingBandTwoPointHanger)
				{
					AddModifyLengthTrackersForHangingBandTwoPointHanger(PartsID, drawingSurface, trackers);
				}
				else if (IsHanger || IsHangerWithSteadyRest)
				{
					AddModifyLengthTrackersForHanger(PartsID, drawingSurface, trackers);
				}
				else if (IsSteadyRestForAirConditioningEquipment)
				{
					AddModifyLengthTrackersForSteadyRestForAirConditioningEquipment(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelBracket || IsSupportSteelOneVerticalMember || IsSupportSteelOneVerticalMemberToBeam)
				{
					AddModifyLengthTrackersForSupportSteelBracket(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelCounter)
				{
					AddModifyLengthTrackersForSupportSteelCounter(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelHangingBracket || IsSupportSteelHangingBracketToBeam)
				{
					AddModifyLengthTrackersForSupportSteelHangingBracket(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelHangingBracket_Duct1 || IsSupportSteelHangingBracket1 || IsSupportSteelHangingBracket_Duct2 || IsSupportSteelHangingBracket2 ||
					IsSupportSteelHangingBracketToBeam_Duct1 || IsSupportSteelHangingBracketToBeam1 || IsSupportSteelHangingBracketToBeam_Duct2 ||
					IsSupportSteelHangingBracketToBeam2)
				{
					AddModifyLengthTrackersForSupportSteelHangingBracket2(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelVerticalBracket || IsSupportSteelVerticalBracketForDuct)
				{
					AddModifyLengthTrackersForSupportSteelVerticalBracket(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelSteel)
				{
					AddModifyLengthTrackersForSupportSteelSteel(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelVerticalSteelToSlab1)
				{
					AddModifyLengthTrackersForSupportSteelVerticalSteelToSlab1(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelVerticalSteelToSlab2)
				{
					AddModifyLengthTrackersForSupportSteelVerticalSteelToSlab2(PartsID, drawingSurface, trackers);
				}
				else if (IsSupportSteelVerticalSteelForDuctToSlab)
				{
					AddModifyLengthTrackersForSupportSteelVerticalSteelForDuctToSlab(PartsID, drawingSurface, trackers);
				}
			}
			foreach (Tracker tracker in base.CreateTrackers(drawingSurface).List)
			{
				trackers.Add(tracker);
			}

			return trackers;
		}

		public override bool IsNearShape(Entity entity)
		{
			// Only another Support can count as near; for those, the base class makes the shape
			// comparison.
			if (!(entity is Support))
				return false;

			return (base.IsNearShape(entity)) ? true : false;
		}
	}
}
