/*
 * Upgrades drawing data saved by older versions of the program, one region per format revision.
 * Most revisions come in three forms. A ForDatabaseConvert method searches the whole open database
 * with FindEntities, while the ForCompositeDrawing and ForLibraryPaste methods touch only the
 * entities just brought in, and all three hand off to shared worker methods. The Before2021 and
 * Before2022 dispatchers compare a stored version number with ascending thresholds and run, in
 * that order, every step the drawing is older than. Steps that edit document settings first copy
 * those settings into a local, and run only in the Normal open mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		#region C6.0.0.100時の変更個所

		/// <summary>
		/// Visits each chart that has a workbook and a data link setting, and searches the
		/// regenerated data link keywords for a linked entity that is a SteelPlate, Support, UBolt
		/// or BoltHole; one hit is enough. A chart that matches is replaced: ConvertToChartEntity
		/// fills a list of entity collections, each non-null collection is grouped, and the
		/// original chart entity is deleted. Charts with no such link are left unchanged.
		/// </summary>
		private void ConvertDataLinkChartWithSupport06000100(DbEntities entities)
		{
			if (entities != null)
			{
				foreach (DbEntity entity in entities.Values)
				{
					Chart chart = entity as Chart;
					if (chart != null && chart.HaveWorkBook())
					{
						var chartForm = chart.ChartForm;
						if (chartForm.DataLinkSetting != null)
						{
							bool hasSupport = false;
							foreach (var categorize in GetReNewDataLinkKeyCategorize(chartForm.DataLinkSetting, chartForm.ElBoardClassificationID).DataLinkKeyWord)
							{
								if (categorize != null)
								{
									foreach (DataLinkKeyEntity dlke in categorize.DataLinkEntities)
									{
										if (dlke != null)
										{
											DbEntity target = FindEntity(dlke.ExternalID, dlke.ID);
											if (target is SteelPlate || target is Support || target is UBolt || target is BoltHole)
											{
												hasSupport = true;
												// This break leaves only the inner loop; the
												// hasSupport check below then leaves the keyword
												// loop as well, so the search stops at the first
												// match.
												break;
											}
										}
									}
								}
								if (hasSupport)
								{
									break;
								}
							}

							if (hasSupport)
							{
								var list = new List<DbEntities>();
								// The list starts empty and is filled by the call; each collection
								// it receives becomes its own group.
								chart.ConvertToChartEntity(list);
								foreach (var newEntities in list)
								{
									if (newEntities != null)
									{
										Grouping(newEntities);
									}
								}
								// The original chart is deleted only after its replacement groups
								// have been created.
								entity.Delete();
							}
						}
					}
				}
			}
			// GC.KeepAlive keeps this command object reachable up to this point; the same call
			// closes most methods below.
			GC.KeepAlive(this);
		}
		#endregion

		#region C6.0.0.102時の変更個所

		/// <summary>
		/// Database conversion passes every Joint in the drawing. The composite and library
		/// variants pass the new entities unfiltered, and Convert0600010B picks out the joints
		/// itself.
		/// </summary>
		private void ConvertDrawing0600010BForDatabaseConvert()
		{
			Convert0600010B(FindEntities(typeof(Joint)));
			GC.KeepAlive(this);
		}

		private void ConvertDrawing0600010BForCompositeDrawing(DbEntities newEntities)
		{
			Convert0600010B(newEntities);
		}

		private void ConvertDrawing0600010BForLibraryPaste(DbEntities newEntities)
		{
			Convert0600010B(newEntities);
		}

		/// <summary>
		/// Buckets the entities by container ID. If the ID resolves to a Container entity, that
		/// container converts its whole bucket. Otherwise each Joint in the bucket runs its own
		/// Convert0600010B, and entities of other types are ignored.
		/// </summary>
		private void Convert0600010B(DbEntities entities)
		{
			if (entities != null)
			{
				var containerEntities = Container.GetContainerEntities(entities);
				foreach (uint containerID in containerEntities.Keys)
				{
					var container = FindEntity(containerID) as Container;
					if (container != null)
					{
						container.JointChangeByRouteReMakeConvert0600010BContainer(containerEntities[containerID]);
						// The continue skips the per-joint loop, so no bucket goes through both
						// paths.
						continue;
					}
				
					foreach (var entity in containerEntities[containerID].Values)
					{
						var joint = entity as Joint;
						if (joint != null)
						{
							joint.Convert0600010B();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region DataLinkChart2022時の変更個所

		/// <summary>
		/// Joints are converted before chart row and column sizes are checked.
		/// </summary>
		private void ConvertDrawing0600010DForDatabaseConvert()
		{
			Convert0600010D(FindEntities(typeof(Joint)));
			ConvertDataLinkChart0600010D(FindEntities(typeof(Chart)));
			GC.KeepAlive(this);
		}

		private void ConvertDrawing0600010DForCompositeDrawing(DbEntities newEntities)
		{
			Convert0600010D(newEntities);
			ConvertDataLinkChart0600010D(newEntities);
		}

		private void ConvertDrawing0600010DForLibraryPaste(DbEntities newEntities)
		{
			Convert0600010D(newEntities);
			ConvertDataLinkChart0600010D(newEntities);
		}

		/// <summary>
		/// Uses the same container routing as Convert0600010B. The difference is that joints
		/// converted one by one share the xyIsExchanged flag by reference.
		/// </summary>
		private void Convert0600010D(DbEntities entities)
		{
			if (entities != null)
			{
				var containerEntities = Container.GetContainerEntities(entities);
				foreach (uint containerID in containerEntities.Keys)
				{
					var container = FindEntity(containerID) as Container;
					if (container != null)
					{
						container.JointChangeByRouteReMakeConvert0600010DContainer(containerEntities[containerID]);
						continue;
					}

					// The flag is reset for each container bucket. A value set by one joint is
					// therefore seen only by later joints in the same bucket, never by another
					// bucket.
					var xyIsExchanged = false;
					foreach (var entity in containerEntities[containerID].Values)
					{
						var joint = entity as Joint;
						if (joint != null)
						{
							joint.Convert0600010D(ref xyIsExchanged);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Acts only on Chart entities that have a workbook. The entities collection is enumerated
		/// without a null check, so callers pass a non-null collection.
		/// </summary>
		private void ConvertDataLinkChart0600010D(DbEntities entities)
		{
			foreach (var chart in entities.OfType<Chart>())
			{
				if (chart.HaveWorkBook())
				{
					var chartForm = chart.ChartForm;

					// 値の補正
					// 行
					double displayScY = chartForm.GetDisplayScaleY();
					// Rows are processed only when the vertical display scale is not near zero.
					if (!Calc.IsNearZero(displayScY))
					{
						for (int i = 0; i < chart.RowCount; i++)
						{
							// The expected height is the workbook row height times 0.35 times the
							// vertical scale: a workbook height of 20 at scale 1.0 gives 20 × 0.35
							// × 1.0 = 7.0.
							double height = chartForm.WorkBookRange[i, 0].EntireRow.RowHeight * 0.35 * displayScY;
							double rowHeight = chartForm.Rows.get_Height(i);
							// The comparison uses Calc.IsNearValue, so small rounding differences
							// count as equal and lead to no set_Height call.
							if (!Calc.IsNearValue(rowHeight, height))
							{
								chartForm.Rows.set_Height(i, rowHeight);
							}
						}
					}

					// 列
					double displayScX = chartForm.GetDisplayScaleX();
					if (!Calc.IsNearZero(displayScX))
					{
						for (int j = 0; j < chart.ColumnCount; j++)
						{
							// Columns follow the same pattern using the workbook column width: a
							// width of 40 at horizontal scale 2.0 gives 40 × 0.35 × 2.0 = 28.0.
							double width = chartForm.WorkBookRange[0, j].EntireColumn.Width;
							double columnWidth = width * 0.35 * displayScX;

							double widthlist = chartForm.Columns.get_Width(j);
							if (!Calc.IsNearValue(widthlist, columnWidth))
							{
								chartForm.Columns.set_Width(j, widthlist);
							}
						}
					}
					// The adjusted form is assigned back through the ChartForm property after both
					// loops.
					chart.ChartForm = chartForm;
				}
			}

			GC.KeepAlive(this);
		}


		#endregion

		#region C7.0.0.0を2021年以前に変更した時の処理

		/// <summary>
		/// Each check is independent. A drawing older than DrawingVersion06010000 runs all three
		/// steps in order. One at or above DrawingVersion06010000 but below DrawingVersion0700000A
		/// runs only the last two.
		/// </summary>
		private void ConvertDrawingBefore2021ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode)
		{
			if (version < DrawingVersion06010000)
			{
				ConvertDrawing06010000ForDatabaseConvert(openMode);
			}

			if (version < DrawingVersion0700000A)
			{
				ConvertDrawing0700000AForDatabaseConvert(openMode);
			}

			if (version < DrawingVersion0700000D)
			{
				ConvertDrawing0700000DForDatabaseConvert();
			}
		}

		/// <summary>
		/// This dispatcher has no 0700000A step, and the 0700000D step calls
		/// ConvertSeparator0700000D directly.
		/// </summary>
		private void ConvertDrawingBefore2021ForCompositeDrawing(uint version, DbEntities newEntities)
		{
			if (version < DrawingVersion06010000)
			{
				ConvertDrawing06010000ForCompositeDrawing(newEntities);
			}

			if (version < DrawingVersion0700000D)
			{
				ConvertSeparator0700000D(newEntities);
			}
		}

		private void ConvertDrawingBefore2021ForLibraryPaste(uint version, DbEntities newEntities)
		{
			if (version < DrawingVersion06010000)
			{
				ConvertDrawing06010000ForLibraryPaste(newEntities);
			}

			if (version < DrawingVersion0700000D)
			{
				ConvertSeparator0700000D(newEntities);
			}
		}

		#region 2021.1.60/C6.0.1.0時の変更個所



		/// <summary>
		/// Layer creation and the parts-subset additions happen only in this whole-database
		/// variant, and the parts subsets only in the Normal open mode. Every entity-level step
		/// searches the database for its own entity type.
		/// </summary>
		private void ConvertDrawing06010000ForDatabaseConvert(DatabaseConvertOpenMode openMode)
		{
			SetColorsCheckModeSettingsFireCompartment06010000();
			ConvertLayer06010000();
			ConvertSymbolSubscript06010000(FindEntities(typeof(FacilityEntity)));
			ConvertSpeaker06010000(FindEntities(typeof(FacilityEntity)));
			if (openMode == DatabaseConvertOpenMode.Normal)
			{
				// Document.Dbで使わないように、仮変数にいれて注意を記述
				SettingsProvider documentSettings = database.DocumentSettings;
				GC.KeepAlive(this);
				ConvertPartsSubSet06010000(documentSettings);
			}
			ConvertElectricWireSymbol06010000(FindEntities(typeof(Machine)));
			ConvertArticleMark06010000(FindEntities(typeof(ElectricWire)));
			ConvertWiringMaterial06010000(FindEntities(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Also resets the fire-compartment colours, because they live in the database check-mode
		/// settings rather than in the new entities.
		/// </summary>
		private void ConvertDrawing06010000ForCompositeDrawing(DbEntities newEntities)
		{
			SetColorsCheckModeSettingsFireCompartment06010000();
			ConvertSymbolSubscript06010000(newEntities);
			ConvertSpeaker06010000(newEntities);
			ConvertElectricWireSymbol06010000(newEntities);
			ConvertArticleMark06010000(newEntities);
		}

		/// <summary>
		/// Unlike the composite variant, a library paste leaves the fire-compartment colours alone.
		/// </summary>
		private void ConvertDrawing06010000ForLibraryPaste(DbEntities newEntities)
		{
			ConvertSymbolSubscript06010000(newEntities);
			ConvertSpeaker06010000(newEntities);
			ConvertElectricWireSymbol06010000(newEntities);
			ConvertArticleMark06010000(newEntities);
		}

		/// <summary>
		/// Returns at once if the named value list is missing. Otherwise the first 13 entries are
		/// read as hexadecimal ARGB strings and written into the colour array, so both the list and
		/// CheckFireCompartmentColors must hold at least 13 items. The check-mode settings are then
		/// saved and the database is marked dirty.
		/// </summary>
		private void SetColorsCheckModeSettingsFireCompartment06010000()
		{
			string valueName = "FireCompartmentCheckModeColors";
			var valueList = Application.ValueLists[valueName];
			if (valueList == null)
			{
				GC.KeepAlive(this);
				return;
			}
			int CheckFireCompartments = 13;
			for (int i = 0; i < CheckFireCompartments; i++)
			{
				Color fromArgb = Color.FromArgb(StringConvert.ToInt32Hex(valueList[i].Value.ToString()));
				// The ref local assigns straight into the array element rather than into a copy of
				// the Color.
				ref Color reference = ref database.CheckModeSetting.CheckFireCompartmentColors[i];
				reference = fromArgb;
			}

			// Document.Dbで使わないように、仮変数にいれて注意を記述
			var settings = database.Settings;
			GC.KeepAlive(this);
			database.CheckModeSetting.Save(settings);
			database.SetDirty(true, false);
			GC.KeepAlive(this);
		}

		private void ConvertLayer06010000()
		{
			// The layers to add are those keys from the fixed list of compartment names that the
			// currently selected new-document layer set defines. A key is collected only once.
			LayerCreateItems layerCreateItems = Application.LocalSettingsData.GetNewDocumentDataForDatabaseConvert(Application.SharingSettings.SharingModeDocument).LayerCreateItems;
			LayerInfos layerInfos = layerCreateItems.Items[layerCreateItems.SelectedIndex].LayerInfos;
			StringCollection targetKeys = new StringCollection();
			foreach (string key in layerInfos.Infos.Keys)
			{
				if (key == "\\防火区画（面積）" || key == "\\防火区画（114条）" || key == "\\防火区画（竪穴）" || key == "\\防火区画（延焼エリア）" || key == "\\防火区画（異種用途）" || key == "\\防火区画（高層）" || key == "\\防火区画（防火上主要な間仕切壁）" || key == "\\防煙区画" || key == "\\防煙区画（31m超排煙免除）")
				{
					if (!targetKeys.Contains(key))
					{
						targetKeys.Add(key);
					}
				}
			}
			if (targetKeys.Count > 0)
			{
				DbEntities entities = FindEntities(typeof(Layer));
				StringCollection existingKeys = new StringCollection();
				foreach (DbEntity entity in entities)
				{
					if (!(entity is Layer layer))
					{
						continue;
					}
					if (!existingKeys.Contains(layer.KeyName))
					{
						existingKeys.Add(layer.KeyName);
					}
				}
				// The layer definitions themselves come from the first item of the default
				// LayerInfos.dat, not from the selected layer set.
				LayerCreateItems defaultLayerCreateItems = new LayerCreateItems();
				string fileName = "LayerInfos.dat";
				defaultLayerCreateItems.Load(Application.Directories.DefaultLocalDataFiles + fileName);
				LayerInfos defaultLayerInfos = defaultLayerCreateItems.Items[0].LayerInfos;
				foreach (string layerKey in targetKeys)
				{
					// A layer is created only if no existing layer has that key and the default
					// file defines it.
					if (!existingKeys.Contains(layerKey) && defaultLayerInfos.Infos.ContainsKey(layerKey))
					{
						LayerInfo layerInfo = defaultLayerInfos.Infos[layerKey];
						Layer newLayer = (Layer)CreateEntity(typeof(Layer));
						newLayer.SetLayerInfo(0u, 0u, layerInfo);
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each dictionary key names a parts subset in the default PartsSubSetInfos.dat. Its value
		/// names the entry in the saved order after which the new subset is placed. Keys that the
		/// default file lacks are skipped and create nothing.
		/// </summary>
		private void ConvertPartsSubSet06010000(SettingsProvider documentSettings)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["断熱ドレンパイプ＋断熱ドレン継手"] = "ACドレンパイプ+ACドレン継手";
			dictionary["ステンレス管＋ストロングジョイント"] = "ステンレス管＋SUSメイト";
			dictionary["ステンレス管＋パワフルジョイント"] = "ステンレス管＋ストロングジョイント";
			dictionary["耐熱性塩ビライニング鋼管(WHTLP)＋UXW継手"] = "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手";
			dictionary["ステンレス管＋BKジョイントⅡ"] = "ステンレス管＋パワフルジョイント";
			dictionary["バスダクト(シュナイダー)"] = "";
			dictionary["三相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)"] = "";
			dictionary["三相・４線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)"] = "";
			dictionary["単相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)"] = "";
			dictionary["水道配水用ポリエチレン管(AW受口付)+EF継手"] = "水道配水用ポリエチレン管(EF受口付)+EF継手";
			StringCollection existingNames = new StringCollection();
			foreach (DbEntity entity in FindEntities(typeof(PartsSubSet)))
			{
				if (!(entity is PartsSubSet partsSubSet))
				{
					continue;
				}
				if (!existingNames.Contains(partsSubSet.Name))
				{
					existingNames.Add(partsSubSet.Name);
				}
			}
			PartsSubSetCreateItem partsSubSetCreateItem = new PartsSubSetCreateItem();
			string fileName = "PartsSubSetInfos.dat";
			partsSubSetCreateItem.Load(Application.Directories.DefaultLocalDataFiles + fileName);
			PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
			partsSubSetOrder.Load(documentSettings);
			foreach (string key in dictionary.Keys)
			{
				if (partsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey(key))
				{
					PartsSubSet newPartsSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
					newPartsSubSet.SetPartsSubSetInfo(partsSubSetCreateItem.PartsSubSetInfos.Infos[key]);
					string name = newPartsSubSet.Name;
					// Name clashes get a numeric suffix that starts at 2: if Foo exists, the new
					// name is Foo(2), and if Foo(2) also exists, it becomes Foo(3).
					int number = 2;
					// existingNames is gathered once before the loop and does not include the
					// subsets created here.
					if (existingNames.Contains(name))
					{
						do
						{
							name = newPartsSubSet.Name + "(" + number + ")";
							number++;
						}
						while (existingNames.Contains(name));
					}
					newPartsSubSet.Name = name;
					// If the anchor name is at index 4, the new name goes in at index 5. If
					// IndexOf returns -1, the name is appended at the end.
					int index = partsSubSetOrder.IndexOf(dictionary[key]);
					if (index != -1)
					{
						partsSubSetOrder.Insert(index + 1, newPartsSubSet.Name);
					}
					else
					{
						partsSubSetOrder.Add(newPartsSubSet.Name);
					}
				}
			}

			// The order is saved to the document settings once, after all insertions.
			partsSubSetOrder.Save(documentSettings);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entities that have subscripts get their standard scale reinitialized, with 0 in single
		/// paper mode and 1 otherwise.
		/// </summary>
		private void ConvertSymbolSubscript06010000(DbEntities entities)
		{
			foreach (DbEntity entity in entities)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null)
				{
					continue;
				}

				if (facilityEntity.SymbolSubScriptCount <= 0)
				{
					// 付属機器記号の追加がなかった場合は何もしない。
					continue;
				}
				// ここで初期化を行うので全データ初期化は不要
				if (facilityEntity.SinglePaperMode)
				{
					facilityEntity.InitializeStandardScale(0);
				}
				else
				{
					facilityEntity.InitializeStandardScale(1);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Targets facility entities grouped under the Speaker aggregate key that are not
		/// themselves of the Speaker machine type. Their range circle is hidden in every viewport
		/// except viewport bars, and the radius is set to 0.0. When Viewports is null the hiding is
		/// skipped, but the radius is still reset.
		/// </summary>
		private void ConvertSpeaker06010000(DbEntities entities)
		{
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity facilityEntity = dbEntity as FacilityEntity;
				if (facilityEntity == null)
				{
					continue;
				}
				if (facilityEntity.EntityType == "Facility.Machine.Speaker")
				{
					continue;
				}
				if (facilityEntity.AggregateGroupKey != "Speaker")
				{
					continue;
				}
				if (Viewports != null)
				{
					foreach (Viewport viewport in Viewports.Values)
					{
						if (viewport.IsViewportBar)
						{
							continue;
						}
						facilityEntity.set_ShowSpeakerRangeCircle(viewport.ID, false);
					}
				}
				facilityEntity.SpeakerRangeCircleRadius = 0.0;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only machines that report themselves as electric wire symbols are converted; all other
		/// entities are skipped.
		/// </summary>
		private void ConvertElectricWireSymbol06010000(DbEntities entities)
		{
			foreach (DbEntity entity in entities)
			{
				Machine machine = entity as Machine;
				if (machine == null)
				{
					continue;
				}
				if (!machine.IsElectricWireSymbol())
				{
					continue;
				}
				machine.ElectricWireSymbolConvert06010000();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// For every article mark ID on each wire, copies the mark's current reverse flag into its
		/// subscript reverse flag.
		/// </summary>
		private void ConvertArticleMark06010000(DbEntities entities)
		{
			foreach (DbEntity entity in entities)
			{
				ElectricWire electricWire = entity as ElectricWire;
				if (electricWire == null)
				{
					continue;
				}
				short[] articleMarkIDs = electricWire.GetArticleMarkIDs();
				for (int i = 0; i < articleMarkIDs.Length; i++)
				{
					short articleMarkID = articleMarkIDs[i];
					electricWire.set_ArticleMarkSubscriptReverse(articleMarkID, electricWire.get_ArticleMarkReverse(articleMarkID));
				}
			}

			GC.KeepAlive(this);
		}


		/// <summary>
		/// Converts only the first ArticleMarkSetting entity in the collection and ignores any
		/// later ones. Its setting is read with Get, converted, and stored back with Set. Nothing
		/// is written if no such entity exists or Get returns null.
		/// </summary>
		private void ConvertWiringMaterial06010000(DbEntities dbArticleMarkSetting)
		{
			ValleLia.Entities.Facility.ArticleMarkSetting articleMarkSetting = null;
			foreach (var dbEntity in dbArticleMarkSetting)
			{
				articleMarkSetting = dbEntity as ValleLia.Entities.Facility.ArticleMarkSetting;
				if (articleMarkSetting != null)
				{
					break;
				}
			}

			if (articleMarkSetting == null)
			{
				GC.KeepAlive(this);
				return;
			}

			ValleLia.Tools.ArticleMarkSetting setting = articleMarkSetting.Get();
			if (setting == null)
			{
				GC.KeepAlive(this);
				return;
			}
			setting.ConvertWiringMaterialProperty2021();
			articleMarkSetting.Set(setting);
			GC.KeepAlive(this);
		}
		#endregion

		#region 2021.4.7/C7.0.0.10時の変更個所

		/// <summary>
		/// The only change in this revision is the parts-subset addition, and it runs only in the
		/// Normal open mode.
		/// </summary>
		private void ConvertDrawing0700000AForDatabaseConvert(DatabaseConvertOpenMode openMode)
		{

			if (openMode == DatabaseConvertOpenMode.Normal)
			{
				// Document.Dbで使わないように、仮変数にいれて注意を記述
				SettingsProvider documentSettings = database.DocumentSettings;
				GC.KeepAlive(this);
				ConvertPartsSubSet0700000A(documentSettings);
			}
		}

		private void ConvertDrawing0700000AForCompositeDrawing(DbEntities newEntities)
		{

		}

		private void ConvertDrawing0700000AForLibraryPaste(DbEntities newEntities)
		{

		}


		/// <summary>
		/// Uses the same create, rename and order-insert procedure as ConvertPartsSubSet06010000,
		/// with its own two-entry dictionary.
		/// </summary>
		private void ConvertPartsSubSet0700000A(SettingsProvider documentSettings)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["三相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)"] = "";
			dictionary["単相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)"] = "";
			StringCollection existingNames = new StringCollection();
			foreach (DbEntity entity in FindEntities(typeof(PartsSubSet)))
			{
				if (!(entity is PartsSubSet partsSubSet))
				{
					continue;
				}
				if (!existingNames.Contains(partsSubSet.Name))
				{
					existingNames.Add(partsSubSet.Name);
				}
			}
			PartsSubSetCreateItem partsSubSetCreateItem = new PartsSubSetCreateItem();
			string fileName = "PartsSubSetInfos.dat";
			partsSubSetCreateItem.Load(Application.Directories.DefaultLocalDataFiles + fileName);
			PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
			partsSubSetOrder.Load(documentSettings);
			foreach (string key in dictionary.Keys)
			{
				if (partsSubSetCreateItem.PartsSubSetInfos.Infos.ContainsKey(key))
				{
					PartsSubSet newPartsSubSet = (PartsSubSet)CreateEntity(typeof(PartsSubSet));
					newPartsSubSet.SetPartsSubSetInfo(partsSubSetCreateItem.PartsSubSetInfos.Infos[key]);
					string name = newPartsSubSet.Name;
					int number = 2;
					if (existingNames.Contains(name))
					{
						do
						{
							// The suffix loop matches the 06010000 version: the first clash tries
							// (2), then counts upward until the name is free.
							name = newPartsSubSet.Name + "(" + number + ")";
							number++;
						}
						while (existingNames.Contains(name));
					}
					newPartsSubSet.Name = name;
					int index = partsSubSetOrder.IndexOf(dictionary[key]);
					if (index != -1)
					{
						partsSubSetOrder.Insert(index + 1, newPartsSubSet.Name);
					}
					else
					{
						partsSubSetOrder.Add(newPartsSubSet.Name);
					}
				}
			}

			partsSubSetOrder.Save(documentSettings);
			GC.KeepAlive(this);
		}

		#endregion

		#region 2021.8.40/C7.0.0.13時の変更個所

		/// <summary>
		/// Runs the separator reset on every Separator in the database.
		/// </summary>
		private void ConvertDrawing0700000DForDatabaseConvert()
		{
			ConvertSeparator0700000D(FindEntities(typeof(Separator)));

			GC.KeepAlive(this);
		}

		private void ConvertDrawing0700000DForCompositeDrawing(DbEntities newEntities)
		{
			ConvertSeparator0700000D(newEntities);
		}

		private void ConvertDrawing0700000DForLibraryPaste(DbEntities newEntities)
		{
			ConvertSeparator0700000D(newEntities);
		}

		/// <summary>
		/// Resets the named property on each separator that has it. Separators without the property
		/// and all non-separator entities are skipped.
		/// </summary>
		private void ConvertSeparator0700000D(DbEntities entities)
		{
			foreach (DbEntity entity in entities)
			{
				Separator separator = entity as Separator;
				if (separator == null)
				{
					continue;
				}
				if (!separator.ContainsProperty("板厚t1.6"))
				{
					continue;
				}
				separator.ResetPropertyValue("板厚t1.6");
			}

			GC.KeepAlive(this);
		}

		#endregion

		#region 2021.12.80がC8.0.0.1になったときの変更箇所

		/// <summary>
		/// Follows the same cumulative pattern as the 2021 dispatcher across seven thresholds, so
		/// an older drawing passes through every later step in ascending order. The 08000001 step
		/// is the one that takes no open mode.
		/// </summary>
		private void ConvertDrawingBefore2022ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode)
		{
			if (version < DrawingVersion07010000)
			{
				ConvertDrawing07010000ForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion08000001)
			{
				ConvertExternalSettingsFor08000001();
			}
			if (version < DrawingVersion08000003)
			{
				ConvertDrawing08000003ForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion08000005)
			{
				ConvertDrawing08000005ForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion08000007)
			{
				ConvertDrawing08000007ForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion0800000C)
			{
				ConvertDrawing0800000CForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion0800000E)
			{
				ConvertDrawing0800000EForDatabaseConvert(openMode);
			}
			if (version < DrawingVersion0800000F)
			{
				ConvertDrawing0800000FForDatabaseConvert(openMode);
			}
		}
		#endregion
		#endregion
	}
}
