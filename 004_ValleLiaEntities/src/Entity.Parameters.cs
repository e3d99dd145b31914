/*
 * Reads and writes an entity's named parameters as strings. Both GetParameter and SetParameter
 * first offer the name to the base class and handle it here only when the base class declines. The
 * name is matched either exactly or by a prefix, and for prefixed families the part after a
 * fixed-length prefix selects a hyperlink, image, zone or property-set entry. Some values are read
 * straight from properties, while others are computed when asked for, such as aggregate records,
 * IFC class strings, entity-tree folder paths and the distance under a beam. A true return means
 * the name was recognized.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using DMath = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities
{
	/// <summary>
	/// エンティティの基本クラスです。
	/// </summary>
	public abstract partial class Entity : DbEntity
	{
		/// <summary>
		/// The bool return is marshalled as a one-byte value. Names the base class resolves return
		/// at once with its value, so none of the branches below can override them.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		override public bool GetParameter(String name, ref String value)
		{
			// These two locals are used only by the GUID_ENTITY and GUID_ORIGINAL branches.
			String guid = null;
			DbEntity removeEntity = null;

			if (base.GetParameter(name, ref value)) { return true; }
			Boolean ret = false;
			// The branches form one else-if chain, so the first match wins. Value is left
			// untouched for names that match nothing and for recognized branches whose conditions
			// fail.
			if (name == "LayerID") { ret = true; value = this.LayerID.ToString(); }
			else
			if (name == "GroupID") { ret = true; value = this.GroupID.ToString(); }
			else
			if (name == "LayerPenColor") { ret = true; value = this.LayerPenColor.ToString(); }
			else
			if (name == "LayerPenWidth") { ret = true; value = this.LayerPenWidth.ToString(); }
			else
			if (name == "LayerPenPattern") { ret = true; value = this.LayerPenPattern.ToString(); }
			else
			if (name == "LayerCGColor") { ret = true; value = this.LayerCGColor.ToString(); }
			else
			if (name == "LayerName") { ret = true; value = this.LayerName; }
			else
			if (name == "LayerGroupName") { ret = true; value = this.LayerGroupName; }
			else
			if (name == "LayerDivisionGroupName") { ret = true; value = this.LayerDivision; }
			else
			if (name == "LayerFileName") { ret = true; value = this.LayerFilename; }
			else
			if (name == "EntityPenColor") { ret = true; value = this.EntityPenColor.ToString(); }
			else
			if (name == "EntityPenWidth") { ret = true; value = this.EntityPenWidth.ToString(); }
			else
			if (name == "EntityPenPattern") { ret = true; value = this.EntityPenPattern.ToString(); }
			else

			if (name == "PrintDesignMsgOfOverridePenColor") { ret = true; value = this.PrintDesignMsgOfOverridePenColor; }
			else
			if (name == "PrintDesignMsgOfOverridePenWidth") { ret = true; value = this.PrintDesignMsgOfOverridePenWidth; }
			else
			if (name == "PrintDesignMsgOfOverridePenPattern") { ret = true; value = this.PrintDesignMsgOfOverridePenPattern; }
			else
			if (name == "PrintDesignMsgOfOverrideSinglePenWidth") { ret = true; value = this.PrintDesignMsgOfOverrideSinglePenWidth; }
			else
			if (name == "PrintDesignMsgOfOverrideSinglePenPattern") { ret = true; value = this.PrintDesignMsgOfOverrideSinglePenPattern; }
			else
			if (name == "PrintDesignMsgOfLayerPenColor") { ret = true; value = this.PrintDesignMsgOfLayerPenColor; }
			else
			if (name == "PrintDesignMsgOfLayerPenWidth") { ret = true; value = this.PrintDesignMsgOfLayerPenWidth; }
			else
			if (name == "PrintDesignMsgOfLayerPenPattern") { ret = true; value = this.PrintDesignMsgOfLayerPenPattern; }
			else
			if (name == "PrintDesignMsgOfLayerSinglePenWidth") { ret = true; value = this.PrintDesignMsgOfLayerSinglePenWidth; }
			else
			if (name == "PrintDesignMsgOfLayerSinglePenPattern") { ret = true; value = this.PrintDesignMsgOfLayerSinglePenPattern; }
			else
			if (name == "PrintDesignMsgOfEntityPenColor") { ret = true; value = this.PrintDesignMsgOfEntityPenColor; }
			else
			if (name == "PrintDesignMsgOfEntityPenWidth") { ret = true; value = this.PrintDesignMsgOfEntityPenWidth; }
			else
			if (name == "PrintDesignMsgOfEntityPenPattern") { ret = true; value = this.PrintDesignMsgOfEntityPenPattern; }
			else
			if (name == "ExternalID") { ret = true; value = this.ExternalID.ToString(); }
			else
			if (name == "EntityGroup") { ret = true; value = this.EntityGroup; }
			else
			if (name == "EntityName") { ret = true; value = this.EntityName; }
			else
			if (name == "NonAggregate") { ret = true; value = this.NonAggregate.ToString(); }
			else
			if (name == "BaseFloor" && this.UsedBaseFloor) { ret = true; value = this.BaseFloor; }
			else
			if (name == "HeightFromBaseFloor" && this.UsedBaseFloor) { ret = true; value = DMath.RoundEntity(this.HeightFromBaseFloor).ToString(); }
			else
			if (name == "BasePointX") { ret = true; value = this.BasePoint.X.ToString(); }
			else
			if (name == "BasePointY") { ret = true; value = this.BasePoint.Y.ToString(); }
			else
			if (name == "BasePointZ") { ret = true; value = this.BasePoint.Z.ToString(); }
			else
			if (name == "ModuleTypeName") { ret = true; value = this.ModuleTypeName; }
			else
			if (name == "ModuleModelName") { ret = true; value = this.ModuleModelName; }
			else
			if (name == "ModuleModelNumber") { ret = true; value = this.ModuleModelNumber; }
			else
			if (name == "ModuleNonAggregate") { ret = true; value = this.ModuleNonAggregate.ToString(); }
			else
			if (name == "ModuleID") { ret = true; value = this.ModuleID.ToString(); }
			else
			if (name == "GUID") { ret = true; value = this.GUIDForProperty; }
			else
			if (name == "GUID_ENTITY")
			{
				// Passing null asks only whether a parent GUID entity exists. When one does, this
				// entity's own GUID is returned; otherwise ret stays false.
				removeEntity = null;
				if (this.TryGetParentGUIDEntity(ref removeEntity))
				{
					value = this.GUID;
					ret = true;
				}
			}
			else
			if (name == "GUID_ORIGINAL")
			{
				// Starting from this entity, the call may replace removeEntity with the parent
				// GUID entity. The exchange-GUID check then runs on whichever entity remains.
				removeEntity = this;
				this.TryGetParentGUIDEntity(ref removeEntity);
				guid = null;

				if (removeEntity.TryGetExchangeGUID(ref guid))
				{
					// GUID already shows the exchanged one (GUIDForProperty); the original is the entity's own.
					value = this.GUID;
					ret = true;
				}
			}
			else
			if (name == "UUID")
			{
				Guid uuid = new Guid();

				// If the GUID cannot be converted, value is left unchanged and false is returned.
				if (StringConvert.GuidToUuid(this.GUID, ref uuid))
				{
					value = uuid.ToString();
					ret = true;
				}
			}
			//
			// 集計項目
			//
			else
			if (name != null && name.StartsWith("Aggregate"))
			{
				// The arguments ask for centre lengths, sleeve length and property data. Custom
				// properties, zone data and parts information are skipped because none of the
				// Aggregate* fields read here come from them.
				AggregateArg param = new AggregateArg();
				param.IsLengthCenterSpiral = true;
				param.IsLengthCenterPipe = true;
				param.IsLengthCenterElectric = true;
				param.IsSleeveLength = true;
				param.IsProperty = true;

				param.SkipCustomProperty = true;
				param.SkipZoneData = true;
				param.SkipPartsInformation = true;

				// Only this entity's ID is selected, so the records returned describe this entity
				// alone.
				param.SelectIDs.Add(this.ID);

				AggregateData[] aggs = this.GetAggregateData(param);

				// A null result, an empty array or a null first record leaves ret false for every
				// Aggregate* name.
				if (aggs != null && 0 < aggs.Length && aggs[0] != null)
				{
					SetAggregateLayerDivGroup(aggs);

					AggregateData agg = aggs[0];
					// When several records come back for a flexible pipe bend, the search first
					// checks whether any record is grouped as "Pipe". If so, it takes the first
					// record grouped as "PipeBend". For example, with records grouped Pipe,
					// PipeBend, the second one is used. Without a "PipeBend" record the first
					// record stays selected.
					if (1 < aggs.Length)
					{
						String GroupKey = "Facility.PipeBend.FlexiblePipeBend";       // グループキー「フレキシブル継手」

						if (this.EntityType == GroupKey)
						{
							for (int i = 0; i < aggs.Length; i++)
							{
								GroupKey = "Pipe";       // グループキー

								if (aggs[i].GetData("GroupKey") == GroupKey)
								{
									for (int j = 0; j < aggs.Length; j++)
									{
										GroupKey = "PipeBend";
										if (aggs[j].GetData("GroupKey") == GroupKey)
										{
											agg = aggs[j];
											break;
										}
									}
									break;
								}
							}
						}
					}

					{
						// An Aggregate-prefixed name that matches none of these returns false.
						if (name == "AggregateBunruiKey") { ret = true; value = agg.GetData("BunruiKey"); }
						else
						if (name == "AggregateGroupKeyName") { ret = true; value = this.GetAggregateGroupKeyName(agg.GetData("BunruiKey"), agg.GetData("GroupKey")); }
						else
						if (name == "AggregateGroupKey") { ret = true; value = agg.GetData("GroupKey"); }
						else
						if (name == "AggregateFloor") { ret = true; value = agg.GetData("Floor"); }
						else
						if (name == "AggregatePurpose") { ret = true; value = agg.GetData("Purpose"); }
						else
						if (name == "AggregateItem") { ret = true; value = agg.GetData("Item"); }
						else
						if (name == "AggregateItemCategory") { ret = true; value = agg.GetData("ItemCategory"); }
						else
						if (name == "AggregateItemSteel") { ret = true; value = agg.GetData("Item"); }
						else
						if (name == "AggregateSize") { ret = true; value = agg.GetData("Size"); }
						else
						if (name == "AggregateSizeElectric") { ret = true; value = agg.GetData("SizeElectric"); }
						else
						if (name == "AggregateSizeSteel") { ret = true; value = agg.GetData("Size"); }
						else
						if (name == "AggregateConstruction") { ret = true; value = agg.GetData("Construction"); }
						else
						if (name == "AggregateDuctSize") { ret = true; value = agg.GetData("DuctSize"); }   // ダクトサイズ
						else
						if (name == "AggregateGroup1") { ret = true; value = agg.GetData("Group1"); }
						else
						if (name == "AggregateGroup2") { ret = true; value = agg.GetData("Group2"); }
						else
						if (name == "AggregateGroup3") { ret = true; value = agg.GetData("Group3"); }
						else
						if (name == "AggregateMachineName") { ret = true; value = agg.GetData("MachineName"); }
						else
						if (name == "AggregateModelNumber") { ret = true; value = agg.GetData("ModelNumber"); }
						else
						if (name == "AggregateLength") { ret = true; value = agg.GetData("Length"); }
						else
						if (name == "AggregateLengthSteel") { ret = true; value = agg.GetData("Length"); }
						else
						if (name == "AggregateValue") { ret = true; value = agg.GetData("Value"); }
						else
						if (name == "AggregateTypeID") { ret = true; value = this.GetType().ToString(); }    // ＴｙｐｅＩＤ
						else
						if (name == "AggregateEntityType") { ret = true; value = this.EntityType; }    // モジュール型式
						else
						if (name == "AggregateWiringMaterial") { ret = true; value = agg.GetData("WiringMaterial"); }    // 配線材
						else
						if (name == "AggregateUnit")
						{
							// A unit stored in the record takes priority. When it is empty, the
							// unit is looked up from the application's aggregate settings by the
							// record's group key.
							ret = true;
							if (String.IsNullOrEmpty(agg.GetData("Unit")) == false)
							{
								value = agg.GetData("Unit");
							}
							else
							{
								String groupKey = "GroupKey";       // グループキー
								value = ValleLia.Application.AggregateInfos.GetUnit(agg.GetData(groupKey));
							}
						}
					}
				}
			}
			else
			if (name != null && name.StartsWith("Ifc"))
			{
				// The version defaults to IFC 2x3, so names like IfcName, which carry no version
				// prefix, use 2x3.
				IfcSchemaVersionInfo.Versions version = IfcSchemaVersionInfo.Versions.Ifc2x3;
				if (name.StartsWith("Ifc2x3"))
				{
					version = IfcSchemaVersionInfo.Versions.Ifc2x3;
				}
				else
				if (name.StartsWith("Ifc4.0"))
				{
					version = IfcSchemaVersionInfo.Versions.Ifc4_0;
				}

				// The entity class name gets one qualifier appended: ShapeType is tried first,
				// then PredefinedType, then ObjectType, and the first key found is used. If none
				// is present, the bare class name is returned.
				if (name == "Ifc2x3ExpEntityClass" || name == "Ifc4.0ExpEntityClass")
				{
					IfcEntityClass entityClass = this.GetIfcEntityClass("Default", version);

					value = entityClass.EntityClass;

					String strKey = null;
					String strLongKey = "ShapeType";
					if (entityClass.DicEntityClassKey.TryGetValue(strLongKey, out strKey))
					{
						String strLongName = value;
						value = strLongName + "　" + strKey;
					}
					else
					{
						strLongKey = "PredefinedType";
						if (entityClass.DicEntityClassKey.TryGetValue(strLongKey, out strKey))
						{
							String strLongName = value;
							value = strLongName + "　" + strKey;
						}
						else
						{
							strLongKey = "ObjectType";
							if (entityClass.DicEntityClassKey.TryGetValue(strLongKey, out strKey))
							{
								String strLongName = value;
								value = strLongName + "　" + strKey;
							}
						}
					}

					ret = true;
				}
				else
				if (name == "Ifc2x3ExpTypeClass" || name == "Ifc4.0ExpTypeClass")
				{
					// The same three-key qualifier lookup as above is applied to the type class,
					// using the type-class key dictionary.
					IfcEntityClass entityClass = this.GetIfcEntityClass("Default", version);

					value = entityClass.TypeClass;

					String strKey = null;
					String strLongKey = "ShapeType";
					if (entityClass.DicTypeClassKey.TryGetValue(strLongKey, out strKey))
					{
						String strLongName = value;
						value = strLongName + "　" + strKey;
					}
					else
					{
						strLongKey = "PredefinedType";
						if (entityClass.DicTypeClassKey.TryGetValue(strLongKey, out strKey))
						{
							String strLongName = value;
							value = strLongName + "　" + strKey;
						}
						else
						{
							strLongKey = "ObjectType";
							if (entityClass.DicTypeClassKey.TryGetValue(strLongKey, out strKey))
							{
								String strLongName = value;
								value = strLongName + "　" + strKey;
							}
						}
					}
					ret = true;
				}
				else if (name == "IfcExpBECode") { ret = this.GetParameter("BE-Bridge出力コード", ref value); }
				else if (name == "IfcExpBECode5") { ret = this.GetParameter("BE-Bridge出力コード5", ref value); }
				else
				if (name == "Ifc2x3EntityClassDisp" || name == "Ifc4.0EntityClassDisp")
				{
					// The display strings come from the entity's own IFC class and type lookups
					// for the chosen schema version.
					value = this.GetIfcEntityClassDisp(version);
					ret = true;
				}
				else
				if (name == "Ifc2x3EntityTypeDisp" || name == "Ifc4.0EntityTypeDisp")
				{
					value = this.GetIfcEntityTypeDisp(version);
					ret = true;
				}
				else
				if (name == "Ifc2x3EntityClassTypeAuto" || name == "Ifc4.0EntityClassTypeAuto")
				{
					// This gives the automatically chosen class and type joined by "|", for
					// example "C|T".
					IfcEntityClass data = this.GetIfcEntityClass(true, "Default", version);

					String ifcTypeClass = data.TypeClass;

					value = data.EntityClass + "|" + ifcTypeClass;
					ret = true;
				}
				else
				if (name == "Ifc2x3EntityClassTypeManual" || name == "Ifc4.0EntityClassTypeManual")
				{
					// The manually stored class and type IDs are joined by "|". Without stored IFC
					// information, ret stays false.
					IfcInformation ifcInformation = this.ifcInformation;
					if (ifcInformation != null)
					{
						String ifcTypeClass = "|";

						value = ifcInformation.get_EntityClassID(version) + ifcTypeClass + ifcInformation.get_TypeClassID(version);
						ret = true;
					}
				}
				else
				if (name == "Ifc2x3EntityClassAutoSelect" || name == "Ifc4.0EntityClassAutoSelect")
				{
					IfcInformation ifcInformation = this.ifcInformation;
					if (ifcInformation != null)
					{
						value = ifcInformation.IsAutoSelect.ToString();
						ret = true;
					}
				}
				else
				if (name == "Ifc2x3EntityClassTypeDebug" || name == "Ifc4.0EntityClassTypeDebug")
				{
					IfcInformation ifcInformation = this.ifcInformation;
					if (ifcInformation != null)
					{
						String ifcTypeClass = " / ";

						value = this.ifcInformation.get_EntityClassID(version) + ifcTypeClass + ifcInformation.get_TypeClassID(version);
						ret = true;
					}
				}
				else
				if (name == "Ifc2x3EntityTypeKeyDebug" || name == "Ifc4.0EntityTypeKeyDebug")
				{
					// クラス：「タイプ名」　とします
					if (ifcInformation != null && String.IsNullOrEmpty(ifcInformation[version]) == false)
					{
						String[] keys =
						ifcInformation[version].Split('.');
						// The stored key has valvavan-separated parts, and parts 1 and 2 are shown. A
						// key with fewer than three parts leaves value unchanged but still returns
						// true.
						if (2 < keys.Length)
						{
							value = keys[1] + " : " + keys[2];
						}

						ret = true;
					}
				}

				// This block runs after the branch chain above for every Ifc-prefixed name. Fixed
				// fields such as IfcName and property-set lookups are resolved only when IFC
				// information exists.
				if (this.ifcInformation != null)
				{
					if (name == "IfcName") { ret = true; value = this.ifcInformation.Name; }
					else
					if (name == "IfcLongName") { ret = true; value = this.ifcInformation.LongName; }
					else
					if (name == "IfcProfileName") { ret = true; value = this.ifcInformation.ProfileName; }
					else
					if (name == "IfcRevitFamilyName") { ret = true; value = this.ifcInformation.RevitFamilyName; }
					else
					if (name == "IfcRevitTypeName") { ret = true; value = this.ifcInformation.RevitTypeName; }
					else
					if (name == "IfcRevitUniqueID") { ret = true; value = this.ifcInformation.RevitUniqueID; }
					else
					{
						String[] strs =
						name.Split('|');
						// A property-set name has four pipe-separated parts: part 1 is the set,
						// part 2 the attribute, part 3 the index, and part 0 is not read.
						// "Ifc|PsetA|Width|1" reads entry 1 of attribute Width in set PsetA.
						if (strs.Length == 4)
						{
							// プロパティセットを読み込みます
							IfcPropertySetValue sign = null;

							String attribute = strs[2];
							String group = strs[1];
							if (this.ifcInformation.PropertySet.TryGetValue(group, attribute, ref sign))
							{
								int index = StringConvert.ToInt32(strs[3]);
								// An index at or beyond the value count leaves ret false.
								if (index < sign.Count)
								{
									ret = true;
									value = sign[index];
								}
							}
						}
					}
				}
			}
			else
			if (name.StartsWith("HyperLink-"))
			{
				if (this.hyperLinks != null)
				{
					// 10 is the length of "HyperLink-", so the rest of the name is the link key.
					String key = name.Substring(10);
					int index = this.hyperLinks.Find(key);
					if (0 <= index)
					{
						value = this.hyperLinks[index].Path;

						ValleLia.Drawing.Document doc = base.Database.Document;
						// An entity from an external database resolves paths against the parent
						// database's document.
						if (base.Database.ExternalID != 0)
						{
							doc = base.Database.ParentDatabase.Document;
						}

						// 相対パスを絶対パスに変換して返します
						if (this.hyperLinks[index].RelativePath == true && doc != null && !String.IsNullOrEmpty(doc.FileName) && String.IsNullOrEmpty(doc.CloudStorageService))
						{
							// The conversion helper runs only for links flagged as relative, and
							// only when the document has a file name and no cloud storage service.
							// A null result keeps the stored path.
							String absolutePath = StringConvert.MakeRelativePath(StringConvert.MakeBasePath(doc.FileName), value);
							if (absolutePath != null)
							{
								value = absolutePath;
							}
						}
						ret = true;
					}
				}
			}
			else
			if (name.StartsWith("ImageProperty-"))
			{
				if (this.imageProperties != null)
				{
					// 14 is the length of "ImageProperty-".
					String key = name.Substring(14);
					int index = this.imageProperties.Find(key);
					if (0 <= index)
					{
						value = this.GetImagePropertyPath(index);
						ret = true;
					}
				}
			}
			else
			if (name.StartsWith("ImageProperty_Embedded-"))
			{
				if (this.imageProperties != null)
				{
					// 23 is the length of "ImageProperty_Embedded-". The returned value is the
					// Embedded flag as "True" or "False".
					String key = name.Substring(23);
					int index = this.imageProperties.Find(key);
					if (0 <= index)
					{
						Boolean embedded = this.imageProperties[index].Embedded;
						value = embedded.ToString();

						ret = true;
					}
				}
			}
			else
			if (name.StartsWith("ImagePropertyPath-"))
			{
				if (this.imageProperties != null)
				{
					String key = name.Substring(18);
					int index = this.imageProperties.Find(key);
					if (0 <= index)
					{
						// An empty or null path makes this return false, even though the key was
						// found.
						key = this.GetImagePropertyPathContainEmbeddedImage(index);

						value = key;
						ret = !String.IsNullOrEmpty( key);
					}
				}
			}
			else
			if (name.StartsWith("CaltaNoBIM"))
			{
				// The property record is looked up by the property GUID, not by the raw GUID.
				CaltaNoBimProperty sp = this.get_CaltaNoBimProperty(this.GUIDForProperty);
				if (sp != null)
				{
					// 10 is the length of "CaltaNoBIM". An unknown suffix returns false, and a
					// missing property record exits at once without the KeepAlive call.
					String s = name.Substring(10);
					ret = true;

					if (s == "Color")
					{
						value = sp.ColorCode;
					}
					else
					if (s == "Timestamp")
					{
						// The timestamp uses a fixed year/month/day, 24-hour format, such as
						// "2000/01/02 13:04:05".
						value = sp.Timestamp.ToString("yyyy/MM/dd HH:mm:ss");
					}
					else
					if (s == "User")
					{
						value = sp.UpdatedBy;
					}
					else
					if (s == "Legend")
					{
						value = sp.Legend;
					}
					else
					if (s == "LegendAndColor")
					{
						value = sp.LegendAndColor;
					}
					else
					{
						ret = false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			if (name.StartsWith("CustomProperty_"))
			{
				// The category key and property name are both parsed out of the full parameter
				// name. The branch returns true even when no value is stored.
				String categoryKey = CustomPropertySetting.ToCategoryKey(name);
				String propertyName = CustomPropertySetting.ToPropertyName(name);

				value = this.get_CustomProperty(categoryKey, propertyName);

				ret = true;
			}
			else
			if (name.StartsWith("ExternalProperty_"))
			{
				ValleLia.Databases.Document doc = this.GetCurrentDocument();
				String category = ExternalProperties.ToCategory(name);

				// Only categories set up as editable properties return a stored value. Any other
				// category, or a category with no setting, returns null and still reports success.
				ExternalPropertySetting epSetting = this.ExternalPropertySettings.GetSetting(doc, category);

				// キャッシュした値を取得しない設定の場合
				if (epSetting != null && epSetting.CategoryType == ExternalPropertyCategoryType.EDITABLE_PROPERTY)
				{
					value = this.get_ExternalProperty(name);
				}
				else
				{
					value = null;       // ブランク
				}

				ret = true;
			}
			else
			if (name.StartsWith("ZoneProperty_"))
			{
				// 13 is the length of "ZoneProperty_".
				String keyName = name.Substring(13);

				value = this.get_ZoneProperty(keyName);

				ret = true;
			}
			else
			if (name.StartsWith("DependZoneProperty_"))
			{
				// 19 is the length of "DependZoneProperty_". The value comes from the zone this
				// entity depends on, with true passed as the second argument.
				String keyName = name.Substring(19);

				value = this.GetDependOnZoneWithOutsideZone(keyName, true);

				ret = true;
			}
			else
			if (name.StartsWith("EntityTreeProperty_"))
			{
				// The text after the prefix is not used. Every EntityTreeProperty_ name returns
				// the same folder path, or an empty string when there is none.
				value = String.Empty;

				List<String> entityTreeNames;
				if (ExternalID != 0)
				{
					// An external entity is located in the parent document's tree by its external
					// ID together with its own ID.
					entityTreeNames = Database.ParentDatabase.Document.GetEntityTreeFolderPathByEntityID((int)ExternalID, (int)ID);
				}
				else
				{
					entityTreeNames = Database.Document.GetEntityTreeFolderPathByEntityID(0, (int)ID);
				}
				if (entityTreeNames != null && 0 < entityTreeNames.Count)
				{
					value = entityTreeNames[0];

					// Folder names are joined with "、", so ["A","B","C"] gives "A、B、C".
					for (int i = 1; i < entityTreeNames.Count; i++)
					{
						value += "、" + entityTreeNames[i];
					}
				}

				ret = true;
			}
			else
			if (name == "ShadingAlphaType")
			{
				IShadingAlphaType alphaEntity = this as IShadingAlphaType;
				if (alphaEntity != null)
				{
					// The entity's alpha type is cast through int to ShadingSettings.AlphaTypes
					// and returned as that enum's name.
					int id = (int)alphaEntity.ShadingAlphaType;
					value = ((ShadingSettings.AlphaTypes)id).ToString();

					ret = true;
				}
			}
			else
			if (name.StartsWith("PrimitivePoint"))
			{
				// The whole parameter name is passed to the point lookup, and the branch always
				// reports success.
				Point retValue = this.ParameterNameToPrimitivePoint(name);
				value = retValue.ToString();
				ret = true;
			}
			else
			if (name == "DistanceUnderBeam")
			{
				IBeamUnderDistance entity = this as IBeamUnderDistance;
				if (entity != null)
				{
					// A user-entered distance takes priority over the computed one.
					if (entity.IsUserInput)
					{
						value = entity.UserInputDistance.ToString();
					}
					else
					{
						Box box = entity.SearchAreaBox;
						// The distance is computed only for a valid, non-empty search box whose
						// width, height and depth are all non-zero. Otherwise an empty string is
						// returned.
						if (false == box.IsInvalid() && false == box.IsEmpty() && box.Width != 0.0 && box.Height != 0.0 && box.Depth != 0.0)
						{
							double distance;
							if (ExternalID != 0)
							{
								distance = base.Database.ParentDatabase.Document.GetDistanceUnderBeam(box);
							}
							else
							{
								distance = base.Database.Document.GetDistanceUnderBeam(box);
							}
							// A negative distance from the document is treated as having no result
							// and returned as an empty string.
							if (distance < 0.0)
							{
								value = "";
							}
							else
							{
								value = distance.ToString();
							}
						}
						else
						{
							value = "";
						}
					}

					ret = true;
				}
			}
			else
			{
				// This returns true even for entities that do not implement IBeamUnderDistance, in
				// which case value is unchanged.
				if (name == "DistanceUnderBeamAuto")
				{
					IBeamUnderDistance entity = this as IBeamUnderDistance;
					if (entity != null)
					{
						if (entity.IsUserInput)
						{
							value = "";
						}
						else
						{
							value = "(図面に依存)";
						}
					}

					ret = true;
				}
			}
			// This keeps the entity reachable until the method has finished with its members.
			System.GC.KeepAlive(this);

			return ret;
		}


		/// <summary>
		/// The return is marshalled as a one-byte boolean. Names the base class accepts are not
		/// handled here.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		override public bool SetParameter(String name, String value)
		{
			if (base.SetParameter(name, value)) { return true; }
			Boolean ret = false;
			if (name == "LayerID")
			{
				ret = true;
				// Layer and group IDs are parsed as unsigned 32-bit integers.
				this.LayerID = StringConvert.ToUInt32(value);
			}
			else
			if (name == "GroupID")
			{
				ret = true;
				this.GroupID = StringConvert.ToUInt32(value);
			}
			else
			if (name == "NonAggregate")
			{
				ret = true;
				this.NonAggregate = StringConvert.ToBoolean(value);
			}
			else
			if (name == "BaseFloor" && this.UsedBaseFloor)
			{
				this.BaseFloor = value;
			}
			else
			if (name == "HeightFromBaseFloor" && this.UsedBaseFloor)
			{
				this.HeightFromBaseFloor = StringConvert.ToDouble(value);
			}
			else
			if (name == "ModuleNonAggregate")
			{
				ret = true;
				this.ModuleNonAggregate = StringConvert.ToBoolean(value);
			}
			else
			if (name.StartsWith("HyperLink-"))
			{
				// An empty value, missing hyperlinks or an unknown key leaves the link untouched
				// and returns false.
				if (this.hyperLinks != null && !String.IsNullOrEmpty(value))
				{
					String key = name.Substring(10);

					int index = this.hyperLinks.Find(key);
					if (0 <= index)
					{
						// The backup is taken before any link field is changed.
						this.Backup();

						ValleLia.Drawing.Document doc = base.Database.Document;
						if (base.Database.ExternalID != 0)
						{
							doc = base.Database.ParentDatabase.Document;
						}

						// 相対パスが設定されているリンクは相対パスに変換する
						if (this.hyperLinks[index].RelativePath == true && doc != null && !String.IsNullOrEmpty(doc.FileName))
						{
							// For a link flagged as relative, the new path is converted against
							// the document's base path before it is stored.
							String relativePath = StringConvert.MakeAbsolutePath(StringConvert.MakeBasePath(doc.FileName), value);
							if (!String.IsNullOrEmpty(relativePath))
							{
								this.hyperLinks[index].Path = relativePath;
							}
							else
							{
								// When the conversion gives nothing, the link is switched to
								// non-relative and the value is stored as given.
								this.hyperLinks[index].RelativePath = false;
								this.hyperLinks[index].Path = value;
							}
						}
						else
						{
							this.hyperLinks[index].Path = value;
						}

						ret = true;
					}
				}
			}
			else
			if (name.StartsWith("ImageProperty-"))
			{
				// 14 is the length of "ImageProperty-". An empty value is ignored.
				if (this.imageProperties != null && !String.IsNullOrEmpty(value))
				{
					String key = name.Substring(14);

					int index = this.imageProperties.Find(key);
					if (0 <= index)
					{
						this.Backup();

						this.SetImagePropertyPath(index, value);

						ret = true;
					}
				}
			}
			else
			if (name.StartsWith("CustomProperty_"))
			{
				// This mirrors the getter: the category key and property name are parsed from the
				// parameter name and the value is stored under them.
				String categoryKey = CustomPropertySetting.ToCategoryKey(name);
				String propertyName = CustomPropertySetting.ToPropertyName(name);

				this.set_CustomProperty(categoryKey, propertyName, value);

				ret = true;
			}
			else
			if (name.StartsWith("ZoneProperty_"))
			{
				String keyName = name.Substring(13);

				this.set_ZoneProperty(keyName, value);

				ret = true;
			}
			else
			if (name == "Ifc2x3EntityClassDisp" || name == "Ifc4.0EntityClassDisp")
			{
				// Here the version is chosen by the exact name, and only the 4.0 name selects
				// Ifc4_0.
				IfcSchemaVersionInfo.Versions version = IfcSchemaVersionInfo.Versions.Ifc2x3;
				if (name == "Ifc2x3EntityClassDisp")
				{
					version = IfcSchemaVersionInfo.Versions.Ifc2x3;
				}
				else
				if (name == "Ifc4.0EntityClassDisp")
				{
					version = IfcSchemaVersionInfo.Versions.Ifc4_0;
				}

				this.SetIfcEntityClassDisp(version, value);
				ret = true;
			}
			else
			if (name == "ShadingAlphaType")
			{
				IShadingAlphaType alphaEntity = this as IShadingAlphaType;
				if (alphaEntity != null)
				{
					// The value is parsed by name into ShadingSettings.AlphaTypes. Entities
					// without IShadingAlphaType return false.
					alphaEntity.ShadingAlphaType = StringConvert.ToEnum<ShadingSettings.AlphaTypes>(value);
					ret = true;
				}
			}
			System.GC.KeepAlive(this);

			return ret;
		}

	}
}
