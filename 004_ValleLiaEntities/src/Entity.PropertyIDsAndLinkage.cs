/*
 * Builds the property-ID lists, measure IDs, ID remapping, link-change handling and selection keys
 * for the abstract CAD entity base class. GetPropertyIDs extends the base list with fixed groups,
 * plus groups that appear only when the entity has the matching state: layer file, base floor,
 * module, GUID, aggregation, IFC data, links, images, custom, external, zone and tree settings,
 * and debug switches. ReplacedEntityID, NotifyLinkage and NotifyDeletedLinkage each defer to the
 * base class first. They then rewrite the layer, group and module references and the name and
 * number formats of pipe module data, calling Backup before module data changes.
 * SetExpandSelectInfo copies into the given info only the keys whose Enable flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml.Schema;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities
{
	/// <summary>
	/// CAD上の要素を構成する形状を定義したもの。
	/// </summary>
	public abstract partial class Entity : DbEntity
	{
		/// <summary>
		/// 全般−レイヤー番号、グループ番号などを取得します。
		/// </summary>
		/// <param name="arg">プロパティID取得の引数。</param>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Starts from the base class list, so the IDs added here follow those of DbEntity;
			// nothing below removes an entry from it.
			StringCollection properties = base.GetPropertyIDs(arg);
			properties.Add("Common.LayerID");
			properties.Add("Common.LayerDivisionGroupName");
			properties.Add("Common.LayerGroupName");
			// Both null and empty LayerFilename hide the layer file name ID.
			if (!string.IsNullOrEmpty(this.LayerFilename))
			{
				properties.Add("Common.LayerFileName");
			}
			properties.Add("Design.LayerPenColor");
			properties.Add("Design.LayerPenWidth");
			properties.Add("Design.LayerPenPattern");
			properties.Add("Design.LayerCGColor");
			properties.Add("Design.EntityPenColor");
			properties.Add("Design.EntityPenWidth");
			properties.Add("Design.EntityPenPattern");
			properties.Add("Design.PrintDesignMsgOfOverridePenColor");
			properties.Add("Design.PrintDesignMsgOfOverridePenWidth");
			properties.Add("Design.PrintDesignMsgOfOverridePenPattern");
			properties.Add("Design.PrintDesignMsgOfOverrideSinglePenWidth");
			properties.Add("Design.PrintDesignMsgOfOverrideSinglePenPattern");
			properties.Add("Design.PrintDesignMsgOfLayerPenColor");
			properties.Add("Design.PrintDesignMsgOfLayerPenWidth");
			properties.Add("Design.PrintDesignMsgOfLayerPenPattern");
			properties.Add("Design.PrintDesignMsgOfLayerSinglePenWidth");
			properties.Add("Design.PrintDesignMsgOfLayerSinglePenPattern");
			properties.Add("Design.PrintDesignMsgOfEntityPenColor");
			properties.Add("Design.PrintDesignMsgOfEntityPenWidth");
			properties.Add("Design.PrintDesignMsgOfEntityPenPattern");

			// The two floor IDs are listed only for entities that use a base floor.
			if (this.UsedBaseFloor)
			{
				properties.Add("FloorAndHeight.BaseFloor");
				properties.Add("FloorAndHeight.HeightFromBaseFloor");
			}

			properties.Add("Geometry.BasePointX");
			properties.Add("Geometry.BasePointY");
			properties.Add("Geometry.BasePointZ");
			// A ModuleID of zero means no module. ReplacedEntityID resets an unmapped module to
			// zero, which hides this whole group afterwards.
			if(this.ModuleID != 0)
			{
				properties.Add("Module.ModuleTypeName");
				properties.Add("Module.ModuleModelName");
				properties.Add("Module.ModuleModelNumber");
				properties.Add("Module.ModuleNonAggregate");
				properties.Add("Module.ModuleID");
			}

			//◆GUIDと非サポートであるUUIDのプロパティを追加。
			if(this.EnableGUID)
			{
				// GUID_ENTITY is listed only when a parent GUID entity is found; the variable
				// passed in only receives that lookup's output.
				properties.Add("Identification.GUID");
				DbEntity exchangeGUIDEntity = null;
				if (this.TryGetParentGUIDEntity(ref exchangeGUIDEntity))
				{
					properties.Add("Identification.GUID_ENTITY");
				}
				// The lookup starts from this entity. If TryGetParentGUIDEntity leaves the
				// reference unchanged, GUID_ORIGINAL depends on this entity's own exchange GUID;
				// otherwise it depends on the parent's.
				DbEntity exchangeOriginalGUIDEntity = this;
				this.TryGetParentGUIDEntity(ref exchangeOriginalGUIDEntity);
				string exchangeGUID = null;
				if (exchangeOriginalGUIDEntity.TryGetExchangeGUID(ref exchangeGUID))
				{
					properties.Add("Identification.GUID_ORIGINAL");
				}
				// The UUID ID is offered only while the application runs in debug mode.
				if (Application.Debug)
				{
					properties.Add("Identification.UUID");
				}
			}
			properties.Add("Identification.EntityGroup");
			properties.Add("Identification.ID");
			properties.Add("Identification.ExternalID");		//【教訓】参照のあるオブジェクトはとにかく参照IDを追加しておくべき。
			properties.Add("Identification.EntityName");

			//◆拾い集計の対象要素。
			if (this.EnableAggregate)
			{
				// The key-name and non-aggregate IDs are listed for every aggregate-enabled
				// entity. The per-key values below are listed only when the entity is not marked
				// NonAggregate or the caller's arg sets IgnoreNonAggregate.
				properties.Add("Aggregate.AggregateGroupKeyName");
				properties.Add("Aggregate.NonAggregate");
				//◆集計対象要素。
				if(!this.NonAggregate || arg.IgnoreNonAggregate)
				{
					foreach(string key in this.GetAggregateKeys())
					{
						// Each aggregate key becomes a suffix, e.g. a key Length gives
						// Aggregate.AggregateLength.
						properties.Add("Aggregate.Aggregate" + key);
					}
					properties.Add("Aggregate.AggregateUnit");

					//デバッグ情報表示中の場合は追加。
					if (Application.Debug && Application.get_Debug("拾い集計のデータ"))
					{
						// These debug IDs need both the global debug switch and the named debug
						// entry to be on.
						properties.Add("AggregateDebug.AggregateBunruiKey");
						properties.Add("AggregateDebug.AggregateGroupKey");
						properties.Add("AggregateDebug.AggregateTypeID");
						properties.Add("AggregateDebug.AggregateEntityType");
						properties.Add("AggregateDebug.AggregateUnit");
					}
				}
			}

			//IFC情報取得。
			if(this.ifcInformation != null)
			{
				// Within the IFC group, the eight class and type IDs for both schema versions are
				// always listed. The name fields further down appear only when their value is
				// non-empty.
				properties.Add("IfcInformation.Ifc2x3EntityClassDisp");
				properties.Add("IfcInformation.Ifc2x3EntityTypeDisp");
				properties.Add("IfcInformation.Ifc2x3EntityClassTypeAuto");		//【暫定対処】IFC2x3 Coordination View仮対策。
				properties.Add("IfcInformation.Ifc2x3EntityClassTypeManual");		//【暫定対処】IFC2x3 Coordination View IfcTypeObject方式仮対策。
				properties.Add("IfcInformation.Ifc4.0EntityClassDisp");
				properties.Add("IfcInformation.Ifc4.0EntityTypeDisp");
				properties.Add("IfcInformation.Ifc4.0EntityClassTypeAuto");
				properties.Add("IfcInformation.Ifc4.0EntityClassTypeManual");

				//デバッグ情報表示中の場合は追加。
				if (Application.Debug && Application.get_Debug("IfcExportDebug"))
				{
					properties.Add("IfcInformation.Ifc2x3EntityClassAutoSelect");
					properties.Add("IfcInformation.Ifc2x3EntityClassTypeDebug");
					properties.Add("IfcInformation.Ifc2x3EntityTypeKeyDebug");

					properties.Add("IfcInformation.Ifc4.0EntityClassAutoSelect");
					properties.Add("IfcInformation.Ifc4.0EntityClassTypeDebug");
					properties.Add("IfcInformation.Ifc4.0EntityTypeKeyDebug");
				}
				if (!string.IsNullOrEmpty(this.ifcInformation.Name))
				{
					properties.Add("IfcInformation.IfcName");
				}
				if (!string.IsNullOrEmpty(this.ifcInformation.LongName))
				{
					properties.Add("IfcInformation.IfcLongName");
				}
				if (!string.IsNullOrEmpty(this.ifcInformation.ProfileName))
				{
					properties.Add("IfcInformation.IfcProfileName");
				}
				if (!string.IsNullOrEmpty(this.ifcInformation.RevitFamilyName))
				{
					properties.Add("IfcInformation.IfcRevitFamilyName");
				}
				if (!string.IsNullOrEmpty(this.ifcInformation.RevitTypeName))
				{
					properties.Add("IfcInformation.IfcRevitTypeName");
				}
				// The unique ID is additionally gated by debug mode, unlike the other name fields.
				if (Application.Debug && !string.IsNullOrEmpty(this.ifcInformation.RevitUniqueID))
				{
					properties.Add("IfcInformation.IfcRevitUniqueID");
				}
				foreach (IfcPropertySetValue pset in this.ifcInformation.PropertySet)
				{
					for (int i = 0; i < pset.Count; i++)
					{
						// One ID per value index, with pipes separating set, item and index; e.g.
						// PsetName P, ItemName N and Count 2 give IfcInformation.Ifc|P|N|0 and
						// IfcInformation.Ifc|P|N|1.
						properties.Add("IfcInformation.Ifc|" + pset.PsetName + "|" + pset.ItemName + "|" + i);
					}
				}
			}

			//ハイパーリンクプロパティ追加
			if (this.hyperLinks != null)
			{
				// One ID per hyperlink, built from its Name. Two links with the same name yield
				// duplicate IDs, since StringCollection accepts duplicates.
				for(int i = 0 ; i < this.hyperLinks.Count ; i++)
				{
					HyperLink link = this.hyperLinks[i];
					properties.Add("HyperLink.HyperLink-" + link.Name);
				}
			}

			//貼り付け図面プロパティ追加
			if (this.imageProperties != null)
			{
				for(int i = 0 ; i < this.imageProperties.Count ; i++)
				{
					ImageProperty imgProp = this.imageProperties[i];
					// Each image property contributes two IDs, a plain one and an embedded one,
					// both keyed by its name.
					properties.Add("ImageProperty.ImageProperty-" + imgProp.Name);
					properties.Add("ImageProperty.ImageProperty_Embedded-" + imgProp.Name);
				}
			}

			//◆CaltaNoBIMプロパティ追加。
    		if(this.get_CaltaNoBimProperty(this.GUIDForProperty) != null)
    		{
				// This group is listed only when a property object exists for this entity's
				// GUIDForProperty.
				properties.Add("CaltaNoBIM.CaltaNoBIMColor");
				properties.Add("CaltaNoBIM.CaltaNoBIMTimestamp");
				properties.Add("CaltaNoBIM.CaltaNoBIMUser");
				properties.Add("CaltaNoBIM.CaltaNoBIMLegend");
				properties.Add("CaltaNoBIM.CaltaNoBIMLegendAndColor");
			}

			//カスタムプロパティ追加
			//カスタムプロパティ設定があれば追加
			if (this.EnableCustomProperty && this.CustomPropertySettings != null)
			{
				// Custom properties need both EnableCustomProperty and a non-null settings list.
				// Each setting adds its own PropertyID when it matches this entity's type.
				foreach (CustomPropertySetting customProperty in this.CustomPropertySettings)
				{
					// Combination settings also match on the DuctShapeType parameter. parm starts
					// as an empty string before GetParameter is asked to fill it.
					CustomCombinationPropertySetting customComboProperty = customProperty as CustomCombinationPropertySetting;
					if(customComboProperty != null)
					{
						//カスタム結合設定。
						//ダクトの形状種類の一致を調べるためパラメータの「DuctShapeType」を取得。
						string parm = "";
						this.GetParameter("DuctShapeType", ref parm);
						if(customComboProperty.ContainsEntityType(this.EntityType, parm))
						{
							properties.Add(customProperty.PropertyID);		//「Custom:指定カスタムプロパティ名」
						}
					}
					else
					{
						if (customProperty.ContainsEntityType(this.EntityType))
						{
							properties.Add(customProperty.PropertyID);		//「Custom:指定カスタムプロパティ名」
						}
					}
				}
			}

			//◆外部参照プロパティ追加。
			if(this.externalProperties != null)
			{
				ValleLia.Databases.Document currentDocument = this.GetCurrentDocument();
				ExternalPropertySetting[] settings = this.ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
				for(int i = 0 ; i < settings.Length ; i++)
				{
					ExternalPropertySetting setting = settings[i];

					// Only settings in Reference status with the Normal category are checked.
					// Within them, only enabled items that this entity's externalProperties
					// contains are listed.
					if(setting.Status == ExternalPropertySetting.ReferenceStatus.Reference)
					{
						if(setting.CategoryType == ExternalPropertyCategoryType.Normal)
						{
							//◆プロパティは直接判定。
							foreach(ExternalPropertyItem item in setting.Items)
							{
								if(item.Enabled)
								{
									if(externalProperties.Contains(setting.Name, item.Name))
									{
										properties.Add(ExternalProperties.ToPropertyID(setting.Name, item.Name));
									}
								}
							}
						}
					}
				}
			}

			//ゾーンプロパティ追加
			if (this.EnableZoneProperty)
			{
				// Two IDs are added per zone category, including external categories; the
				// ___BOARDTERRITORY___ category is skipped.
				foreach (string categoryName in this.Database.GetCategoryNamesWithExternal())
				{
					if (categoryName == "___BOARDTERRITORY___")
					{
						continue;
					}
					properties.Add("Zone.ZoneProperty_" + categoryName);		//「Zone:指定ゾーンカテゴリ名」
					properties.Add("Zone.DependZoneProperty_" + categoryName);		//「Zone:指定ゾーンカテゴリ名ー扱いが特殊なもの」
				}
			}

			//エンティティツリープロパティ追加
			if (this.EnableEntityTreeProperty)
			{
				// A null classification adds nothing to the list.
				string classification = this.GetEntityTreePanelSelectClassification();
				if (classification != null)
				{
					properties.Add("EntityTree.EntityTreeProperty_" + classification);		//「EntityTree:指定分類名」
				}
			}

			//ifc出力のデバッグ情報プロパティ
			if (Application.Debug && Application.get_Debug("Ifcデバッグ"))
			{
				// These export debug IDs appear only when both the debug switch and the named
				// debug entry are on.
				properties.Add("IfcExpInformation.Ifc2x3ExpEntityClass");
				properties.Add("IfcExpInformation.Ifc2x3ExpTypeClass");
				properties.Add("IfcExpInformation.Ifc4.0ExpEntityClass");
				properties.Add("IfcExpInformation.Ifc4.0ExpTypeClass");
				properties.Add("IfcExpInformation.IfcExpBECode");
				properties.Add("IfcExpInformation.IfcExpBECode5");
			}

			// && binds tighter than ||, so this reads as (OfficeLicense and debug entry) or
			// PartsOption; PartsOption alone is enough.
			if(Application.Info.OfficeLicense && Application.get_Debug("[部材]タブの表示") || Application.Info.PartsOption)
			{
				// Only entities implementing IShadingAlphaType offer the shading ratio.
				if(this is IShadingAlphaType)
				{
					properties.Add("Design.ShadingAlphaType");		//「シェーディング比率」
				}
			}

			// Keeps this entity reachable until the list is complete. GetMeasureIDs and both link
			// notifications end with the same call.
			GC.KeepAlive(this);

			return properties;
		}

		/// <summary>
		/// 測れる長さやベクトルのリストを取得します。
		/// </summary>
		/// <param name="arg">測定ID取得の引数。</param>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			// Unlike GetPropertyIDs, this starts from a new collection rather than the base list,
			// so the base point is the only measure offered.
			StringCollection properties = new StringCollection();

			properties.Add("Point." + "BasePoint");
			GC.KeepAlive(this);
			return properties;
		}

		/// <summary>
		/// 要素が参照しているIDを置き換えます。
		/// </summary>
		/// <param name="info">IDの置き換え情報。</param>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// The base class replaces its own references before this class remaps layer, group and
			// module IDs.
			base.ReplacedEntityID(info);

			//＜レイヤー番号 の置き換え＞
			if (info.ReplaceLayer)
			{
				uint newLayerID;
				// Layer, group and module IDs are all looked up in the same Dictionary. An
				// unmapped layer falls back to DefaultLayer rather than keeping the old ID; e.g.
				// layer 5 with no entry for 5 becomes DefaultLayer.
				if (info.Dictionary.TryGetValue(this.LayerID, out newLayerID))
				{
					this.LayerID = newLayerID;
				}
				else
				{
					this.LayerID = info.DefaultLayer;
				}
			}
			//＜グループ番号 の置き換え＞
			if (info.ReplaceGroup)
			{
				uint newGroupID;
				// Groups follow the same rule, falling back to DefaultGroup when unmapped.
				if (info.Dictionary.TryGetValue(this.GroupID, out newGroupID))
				{
					this.GroupID = newGroupID;
				}
				else
				{
					this.GroupID = info.DefaultGroup;
				}
			}
			//＜モジュールID の置き換え＞
			if (this.ModuleID != 0)
			{
				uint newModuleID;
				// Module remapping does not depend on a Replace flag, only on the entity having a
				// module. An unmapped module ID becomes 0, detaching the entity from any module.
				if (info.Dictionary.TryGetValue(this.ModuleID, out newModuleID))
				{
					this.ModuleID = newModuleID;
				}
				else
				{
					this.ModuleID = 0;
				}
			}

			//モジュールの機器名称・対比図表記型式のリンク置き換え
			if (this.moduleData != null && this.moduleData.DataType == ModuleData.DataTypes.Pipe)
			{
				// The pipe data is cloned, so the current data stays untouched while the new
				// formats are built and compared.
				PipeModuleData newModuleData = (PipeModuleData)this.moduleData.Clone();
				if (!string.IsNullOrEmpty(newModuleData.NameFormat))
				{
					string nameFormat = newModuleData.NameFormat;
					// Link references embedded in the format are rewritten through the same ID
					// dictionary.
					newModuleData.NameFormat = StringConvert.ReplaceLinksFromStringFormat(nameFormat, info.Dictionary);
				}
				if (!string.IsNullOrEmpty(newModuleData.NumberFormat))
				{
					string numberFormat = newModuleData.NumberFormat;
					newModuleData.NumberFormat = StringConvert.ReplaceLinksFromStringFormat(numberFormat, info.Dictionary);
				}
				// Backup and replacement happen only when the rewritten clone differs, so a remap
				// that touches no link does not call Backup.
				if (!this.moduleData.IsEqual(newModuleData))
				{
					this.Backup();
					this.moduleData = newModuleData;
				}
			}
		}

		/// <summary>
		/// 要素の削除履歴へリンクが追加されたかどうかを子クラスへ通知する処理。
		/// </summary>
		/// <param name="linkageName">追加されたリンク名。</param>
		/// <param name="senderEntity">リンクを送信した要素。</param>
		/// <param name="parameter1">リンク追加時の第１引数の情報。</param>
		/// <param name="parameter2">リンク追加時の第２引数の情報。</param>
		/// <returns>処理が行われた場合は true。行われなかった場合は false。</returns>
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// If the base class handles the link, this returns true without touching module data.
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				return true;
			}

			bool result = false;
			string current = null;
			string current2 = null;

			//モジュール
			if (linkageName.StartsWith("Module.ModelName"))
			{
				//モジュールの機器名称変更
				if (this.moduleData != null && this.moduleData.DataType == ModuleData.DataTypes.Pipe)
				{
					// StartsWith routes any link name beginning with Module.ModelName here. The
					// pipe data is edited in place, unlike the clone in ReplacedEntityID.
					PipeModuleData current3 = (PipeModuleData)this.moduleData;
					if (!string.IsNullOrEmpty(current3.NameFormat))
					{
						current = current3.NameFormat;
						// The database updates the format's values for this link. Backup and the
						// update run only when the text changed, and the display Name is rebuilt
						// from the new format.
						base.Database.UpdateValuesOfStringFormat(ref current, linkageName);
						if (current != current3.NameFormat)
						{
							this.Backup();
							current3.NameFormat = current;
							current3.Name = StringConvert.GetDisplayNameOfStringFormat(current);
						}
					}
				}
				// result is true for a matching prefix even when the entity has no pipe data or an
				// empty format, so the notification counts as handled.
				result = true;
			}
		   //モジュールの対比図表記型式変更
			else if (linkageName.StartsWith("Module.ModelNumber"))
			{
					if (this.moduleData != null && this.moduleData.DataType == ModuleData.DataTypes.Pipe)
					{
						PipeModuleData current4 = (PipeModuleData)this.moduleData;
						if (!string.IsNullOrEmpty(current4.NumberFormat))
						{
							current2 = current4.NumberFormat;
							// Same steps as for the name format, applied to NumberFormat, with
							// Number rebuilt for display.
							base.Database.UpdateValuesOfStringFormat(ref current2, linkageName);
							if (current2 != current4.NumberFormat)
							{
								this.Backup();
								current4.NumberFormat = current2;
							current4.Number = StringConvert.GetDisplayNameOfStringFormat(current2);
						}
					}
				}
				result = true;
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 要素の削除履歴からリンクを削除しようとしていることを子クラスへ通知する処理。
		/// </summary>
		/// <param name="linkageName">削除するリンク名。</param>
		/// <param name="senderEntity">リンクを送信した要素。</param>
		/// <param name="parameter1">リンク削除時の第１引数の情報。</param>
		/// <param name="parameter2">リンク削除時の第２引数の情報。</param>
		/// <returns>処理が行われた場合は true。行われなかった場合は false。</returns>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// If the base class handles the deletion, module data is left unchanged.
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				return true;
			}

			bool result = false;

			StringCollection stringF;
			StringCollection stringC;
			StringCollection stringO;
			StringCollection stringS;
			StringCollection stringD;

			//モジュール
			if (linkageName.StartsWith("Module.ModelName"))
			{
				// The clearing runs only for other entities that refer to the link, not for the
				// sender itself.
				if (this.ID != senderEntity.ID)
				{
					//モジュールの機器名称変更
					if (this.moduleData != null && this.moduleData.DataType == ModuleData.DataTypes.Pipe)
					{
						PipeModuleData moduleData = (PipeModuleData)this.moduleData;
						if (!string.IsNullOrEmpty(moduleData.NameFormat))
						{
							// Backup is called before splitting, so it runs whenever a non-empty
							// format exists, whether or not any segment matches.
							this.Backup();
							stringF = new StringCollection();
							stringC = new StringCollection();
							stringO = new StringCollection();
							stringS = new StringCollection();
							stringD = new StringCollection();

							// The format splits into five parallel collections indexed by segment,
							// with stringF holding each segment's link name. Matching uses exact
							// equality, unlike the prefix dispatch above. Each match empties its
							// C, O and S entries while keeping F and D, and the pieces are joined
							// back. E.g. with three segments where only the second names this
							// link, only index 1 loses its values.
							StringConvert.DivStringFormat(moduleData.NameFormat, stringF, stringC, stringO, stringS, stringD);
							for (int i = 0; i < stringF.Count; i++)
							{
								if (stringF[i] == linkageName)
								{
									stringC[i] = "";
									stringO[i] = "";
									stringS[i] = "";
								}
							}
							moduleData.NameFormat = StringConvert.JoinStringFormat(stringF, stringC, stringO, stringS, stringD);
						}
					}
				}
				result = true;
			}
			//モジュールの対比図表記型式変更
			else if (linkageName.StartsWith("Module.ModelNumber"))
			{
				if (this.ID != senderEntity.ID)
				{
					if (this.moduleData != null && this.moduleData.DataType == ModuleData.DataTypes.Pipe)
					{
						PipeModuleData moduleData = (PipeModuleData)this.moduleData;
						if (!string.IsNullOrEmpty(moduleData.NumberFormat))
						{
							this.Backup();
							stringF = new StringCollection();
							stringC = new StringCollection();
							stringO = new StringCollection();
							stringS = new StringCollection();
							stringD = new StringCollection();

							// Same segment clearing as for the name format, applied to
							// NumberFormat.
							StringConvert.DivStringFormat(moduleData.NumberFormat, stringF, stringC, stringO, stringS, stringD);
							for (int i = 0; i < stringF.Count; i++)
							{
								if (stringF[i] == linkageName)
								{
									stringC[i] = "";
									stringO[i] = "";
									stringS[i] = "";
								}
							}
							moduleData.NumberFormat = StringConvert.JoinStringFormat(stringF, stringC, stringO, stringS, stringD);
						}
					}
				}
				// As with the name prefix, a matching prefix reports the deletion as handled even
				// when nothing was cleared.
				result = true;
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 拡張選択情報を作成する処理。拡張選択条件を追加する場合は、この処理にて追加を行います。
		/// </summary>
		/// <param name="info">拡張選択情報を設定する情報</param>
		/// <returns>特に意味はありません。</returns>
		public override bool SetExpandSelectInfo(ExpandSelectInfo info)
		{
			//エンティティの外部IDをセットする。
			info.ExternalID = this.ExternalID;

			//＜タイプ のセット＞
			if (info.EnabledSelectModule)
			{
				// With EnabledSelectModule set, TargetEntityType is used instead of the entity's
				// own type.
				info.EntityType = this.TargetEntityType;
			}
			else
			{
				info.EntityType = this.EntityType;
			}

			//◆ビューポート名をセットする。
			if(info.EnableViewportName)
			{
				info.ViewportName = this.GetExpSelViewportName();
			}

			//◆共有用ビューポート一覧をセットする。
			if(info.EnableSharedViewportNames)
			{
				info.SharedViewportNames = this.GetExpSelSharedViewportNames();
			}

			//＜レイヤー番号 のセット＞
			if (info.EnableLayer)
			{
				info.LayerID = this.LayerID;
			}
			//＜色 のセット＞
			if (info.EnableColor)
			{
				bool isByLayerColor = false;
				// Each pen attribute returns its value and reports through the ref flag whether it
				// comes from the layer.
				info.Color = this.GetExpSelPenColor(ref isByLayerColor);
				info.IsByLayerColor = isByLayerColor;
			}
			//＜ペン のセット＞
			if (info.EnablePattern)
			{
				bool isByLayerPattern = false;
				info.Pattern = this.GetExpSelPenPattern(ref isByLayerPattern);
				info.IsByLayerPattern = isByLayerPattern;
			}
			//＜太さ のセット＞
			if (info.EnableWidth)
			{
				bool isByLayerWidth = false;
				info.Width = this.GetExpSelPenWidth(ref isByLayerWidth);
				info.IsByLayerWidth = isByLayerWidth;
			}
			//＜付近の色 のセット＞
			if (info.EnableNearColor)
			{
				bool isByLayerColors = false;
				info.NearColors = this.GetExpSelNearPenColors(ref isByLayerColors);
				// This writes the same IsByLayerColor flag as the color step, so when both are
				// enabled the near-colors result is the one kept.
				info.IsByLayerColor = isByLayerColors;
			}
			//＜スプライン制御点などの表示色 のセット＞
			if (info.EnableCGColor)
			{
				bool isByLayerCGColor = false;
				info.CGColor = this.GetExpSelCGColor(ref isByLayerCGColor);
				info.IsByLayerCGColor = isByLayerCGColor;
			}
			//＜付近のスプライン制御点などの表示色 のセット＞
			if (info.EnableNearCGColor)
			{
				bool isByLayerCGColor = false;
				// The CG color is read again here, so this step works even when EnableCGColor is
				// off. A value of 0 skips the Lab conversion and leaves the NearBaseCGColor fields
				// as they were.
				uint cgColor = this.GetExpSelCGColor(ref isByLayerCGColor);
				info.IsByLayerCGColor = isByLayerCGColor;
				if (cgColor != 0)
				{
					// FromArgb reinterprets the uint's bits as an ARGB int, and R, G and B come
					// from bits 16–23, 8–15 and 0–7. E.g. 0x00FF8000 gives R 255, G 128, B 0,
					// which ToLab converts to L, a and b.
					System.Drawing.Color color = System.Drawing.Color.FromArgb((int)cgColor);

					short b, g, r;
					double original_L = 0; double original_a = 0; double original_b = 0;

					r = color.R;
					g = color.G;
					b = color.B;
					Colors.ToLab(r, g, b, ref original_L, ref original_a, ref original_b);

					info.NearBaseCGColor_L = original_L;
					info.NearBaseCGColor_a = original_a;
					info.NearBaseCGColor_b = original_b;
				}
			}
			//＜室名 のセット＞
			if (info.EnableRoom)
			{
				//どの「室」にも所属していない場合は「未設定」を追加する。
				bool hasNoArrignedRoom = false;
				// A null list adds no names. The flag adds 未設定 when the entity belongs to no room,
				// so room names and the unassigned marker can both appear.
				List<string> roomNameList = this.GetDependOnZoneList("___ROOM___", true, ref hasNoArrignedRoom);
				if (roomNameList != null)
				{
					info.RoomNameList.AddRange(roomNameList);
				}
				if (hasNoArrignedRoom)
				{
					info.RoomNameList.Add("未設定");
				}
			}
			//＜ゾーン情報 のセット＞
			if (info.EnableZone)
			{
				//ゾーン情報名称取得
				bool hasNoZoneValue = false;
				// Same pattern as the room step, for the zone category chosen by info.ZoneType.
				List<string> zoneValueList = this.GetDependOnZoneList(info.ZoneType, true, ref hasNoZoneValue);
				if (zoneValueList != null)
				{
					info.ZoneValueList.AddRange(zoneValueList);
				}
				if (hasNoZoneValue)
				{
					info.ZoneValueList.Add("未設定");
				}
			}
			//エンティティツリー
			if (info.EnableEntityTree)
			{
				// An entity with an ExternalID is looked up in the parent database's document
				// under that external ID; otherwise its own document is searched with external ID
				// 0. Both IDs are cast from uint to int.
				if (this.ExternalID != 0)
				{
					info.EntityTreeNameList = this.Database.ParentDatabase.Document.GetEntityTreeFolderPathByEntityID((int)this.ExternalID, (int)this.ID);
				}
				else
				{
					info.EntityTreeNameList = this.Database.Document.GetEntityTreeFolderPathByEntityID(0, (int)this.ID);
				}
			}
			//＜カスタムプロパティ のセット＞
			if (info.EnableCustomProperty)
			{
				string parameterValue = null;
				// A failed parameter lookup sets null, so an earlier value is not left in info.
				bool suc = this.GetParameter(info.CustomPropertyParameter, ref parameterValue);
				if (suc)
				{
					info.CustomPropertyValue = parameterValue;
				}
				else
				{
					info.CustomPropertyValue = null;
				}
			}
			//◆図面尺とスケーリングを使うテキスト設定
			if (info.EnableTextSize || info.EnableTextSizeUp || info.EnableTextSizeDown)
			{
				// Scale and size are both filled when any of the three text options is set.
				info.KeyTextScale = this.GetExpSelTextScale();
				info.KeyTextSize = this.GetExpSelTextSize();
			}

			if(info.EnableFloor)
			{
				info.KeyFloor = this.GetExpSelFloor();
			}
			if (info.EnableHeight)
			{
				info.KeyHeight = this.GetExpSelHeight();
			}
			// Group takes priority over Item: both write KeyItem, and item keys are read only when
			// EnableGroup is off. Modules use their module-specific getters in either case.
			if(info.EnableGroup)
			{
				if(this.IsModule)
				{
					info.KeyItem = this.GetExpSelGroupOfModule();
				}
				else
				{
					info.KeyItem = this.GetExpSelGroup();
				}
			}
			else
			{
				if(info.EnableItem)
				{
					if(this.IsModule)
					{
						info.KeyItem = this.GetExpSelItemOfModule();
					}
					else
					{
						info.KeyItem = this.GetExpSelItem();
					}
				}
			}

			//＜記号文字 のセット＞
			if (info.EnableSubscript)
			{
				// Entities not implementing ISymbolSubscript give an empty string. Texts are
				// joined with single spaces, e.g. A and B give A B. A separator is added only
				// after a non-empty result, so empty leading texts add no space.
				ISymbolSubscript symbolSubscript = this as ISymbolSubscript;
				string subScript = "";
				if(symbolSubscript != null)
				{
					List<string> ssList = symbolSubscript.GetSymbolSubscriptTexts();
					for(int i = 0 ; i < ssList.Count ; i++)
					{
						if(!string.IsNullOrEmpty(subScript))
						{
							subScript += " ";
						}
						subScript += ssList[i];
					}
				}

				info.KeySubscript = subScript;
			}

			//＜材料厚 のセット＞
			if (info.EnableItemThickness)
			{
				info.KeyItemThickness = this.GetExpSelItemThickness();
			}

			if (info.EnableCircuitNumInfo)
			{
				// Each of the four circuit steps calls GetElParentBoardInfo again. A missing info
				// or an empty field sets null, so no earlier value stays in info.
				ElectricCircuitNumberInfoEx cNumInfo = this.GetElParentBoardInfo();
				if (cNumInfo != null
					&& !string.IsNullOrEmpty(cNumInfo.CircuitNumberName))
				{
					info.KeyCircuitNumInfo = cNumInfo;
				}
				else
				{
					info.KeyCircuitNumInfo = null;
				}
			}

			if (info.EnableCircuitNumSubscript)
			{
				ElectricCircuitNumberInfoEx cNumInfo = this.GetElParentBoardInfo();
				if (cNumInfo != null
					&& !string.IsNullOrEmpty(cNumInfo.CircuitNumberSubScript))
				{
					info.KeyCircuitNumSubscript = cNumInfo.CircuitNumberSubScript;
				}
				else
				{
					info.KeyCircuitNumSubscript = null;
				}
			}

			if (info.EnableCircuitNumSubscript2)
			{
				ElectricCircuitNumberInfoEx cNumInfo = this.GetElParentBoardInfo();
				if (cNumInfo != null
					&& !string.IsNullOrEmpty(cNumInfo.CircuitNumberSubScript2))
				{
					info.KeyCircuitNumSubscript2 = cNumInfo.CircuitNumberSubScript2;
				}
				else
				{
					info.KeyCircuitNumSubscript2 = null;
				}
			}
			if (info.EnableCircuitNumSubscript3)
			{
				ElectricCircuitNumberInfoEx cNumInfo = this.GetElParentBoardInfo();
				if (cNumInfo != null
					&& !string.IsNullOrEmpty(cNumInfo.CircuitNumberSubScript3))
				{
					info.KeyCircuitNumSubscript3 = cNumInfo.CircuitNumberSubScript3;
				}
				else
				{
					info.KeyCircuitNumSubscript3 = null;
				}
			}

			//＜点滅区分 のセット＞
			if(info.EnableBlinkPartition)
			{
				// The remaining steps each copy one getter result under their own flag, with no
				// null or empty handling here.
				info.KeyBlinkPartition = this.GetExpSelBlinkPartition();
			}

			//＜エンティティ材料寸法 のセット＞
			if (info.EnableItemSize)
			{
				info.KeyItemSize = this.GetExpSelItemSize();
			}

			//＜エンティティ材料用途種類 のセット＞
			if (info.EnableItemPurposeKind)
			{
				info.KeyItemPurposeKind = this.GetExpSelItemPurposeKind();
			}

			//＜エンティティ材料用途呼称グループ名称 のセット＞
			if (info.EnableItemPurposeGroupName)
			{
				info.KeyItemPurposeGroupName = this.GetExpSelItemPurposeGroupName();
			}

			//＜エンティティ材料用途呼称名称 のセット＞
			if (info.EnableItemPurposeName)
			{
				info.KeyItemPurposeName = this.GetExpSelItemPurposeName();
			}

			//＜エンティティゾーン分類 のセット＞
			if (info.EnableZoneCategory)
			{
				info.ZoneCategory = this.GetExpSelZoneCategory();
			}

			//＜エンティティゾーン名称 のセット＞
			if (info.EnableZoneName)
			{
				info.ZoneName = this.GetExpSelZoneName();
			}

			//＜記事符号材料 のセット＞
			if (info.EnableArticleMarkMaterial)
			{
				info.KeyArticleMarkMaterial = this.GetExpSelArticleMarkMaterial();
			}

			//＜記事符号 のセット＞
			if (info.EnableArticleMark)
			{
				info.KeyArticleMarkDetail = this.GetExpSelArticleMark();
			}

			//工事 のセット
			if (info.EnableConstruct)
			{
				info.KeyConstruct = this.GetExpSelConstruct();
			}

			//エンティティ電線通線材料グループ名称 のセット
			if (info.EnableElCableWiringMaterialGroup)
			{
				info.KeyElCableWiringMaterialGroupName = this.GetExpSelElCableWiringMaterialGroupName();
			}

			//エンティティ電線通線材料ID のセット
			if (info.EnableElCableWiringMaterial)
			{
				info.KeyElCableWiringMaterialID = this.GetExpSelElCableWiringMaterialID();
			}

			//防火区画種類・防火区画性能値のセット
			if (info.EnableFireCompartmentType)
			{
				info.KeyFireCompartmentType = this.GetExpSelFireCompartmentType();
			}
			//防火区画面積のセット
			if (info.EnableFireCompartmentArea)
			{
				info.KeyFireCompartmentArea = this.GetExpSelFireCompartmentArea();
			}
			//耐火のセット
			if (info.EnableFireProof)
			{
				info.KeyFireProof = this.GetExpSelFireProof();
			}
			//建材情報材料名称のセット
			if (info.EnableArchitectureInfoMaterialName)
			{
				info.KeyArchitectureInfoMaterialName = GetExpSelArchitectureInfoMaterialName();
			}
			//防火区画部材種類のセット
			if (info.EnableFireCompartmentPartsType)
			{
				info.KeyFireCompartmentPartsType = GetExpSelFireCompartmentPartsType();
			}
			//防火区画部材形状値のセット
			if (info.EnableFireCompartmentPartsShape)
			{
				info.KeyFireCompartmentPartsShape = GetExpSelFireCompartmentPartsShape();
			}
			//防火区画部材型式番号のセット
			if (info.EnableFireCompartmentPartsCertificationNumber)
			{
				info.KeyFireCompartmentPartsCertificationNumber = GetExpSelFireCompartmentPartsCertificationNumber();
			}
			// The result is always true and carries nothing; callers read the filled info instead.
			return true;
		}
	}
}
