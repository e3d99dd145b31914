using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using static ValleLia.Application;
using ValleLia.Web;

using System.Linq;
using Microsoft.Win32;
using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;

namespace ValleLia.Commands
{
	//---------------------------------------------------------
	// 命令
	//---------------------------------------------------------

	public abstract partial class Command
	{
		#region 変換処理（バージョン毎にここに変換処理を追加すること）

		#region version_1_5_0_20変換用_部分部位集の差し込み配管パーツ変換

		private void ConvertDrawing01050200ForLibraryPaste(DbEntities newEntities)
			{
				ConvertPartsSubSet01050200(newEntities);
			}
		/// <summary>
		/// The path conversion table is fetched once and reused for every pipe of every
		/// PartsSubSet. Subsets with null or empty Pipes are skipped.
		/// </summary>
		private void ConvertPartsSubSet01050200(DbEntities entities)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return;
				}

				PartsSubSet entity;
				PathConvertInfos infos = PartsSubSetInfos.GetPathConvertInfo();

				foreach(DbEntity dbEntity in entities.Values)
				{
					entity = dbEntity as PartsSubSet;
					if(entity == null || entity.Pipes == null || entity.Pipes.Count <= 0)
					{
						continue;
					}

					for(int index = 0; index < entity.Pipes.Count; index++)
					{
						entity.Pipes[index].ConvertParts(infos);
					}

				}

				System.GC.KeepAlive(this);
			}

		#endregion version_1_5_0_20変換用_部分部位集の差し込み配管パーツ変換




		#region version_1_5_0_21変換用_ヘルール差し込み継手及び弁類

		/// <summary>
		/// Runs the ferrule conversion over every entity in the database, and only when the open
		/// mode is Normal.
		/// </summary>
		private void ConvertDrawing01050201ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage3)
			{

				if(openMode == DatabaseConvertOpenMode.Normal)
				{
					ConvertFerrule01050201(FindEntities() , ref convertMessage3);
				}
			}
		/// <summary>
		/// In layout mode the database flag is turned on only while the ferrule conversion runs.
		/// Afterwards it is set to false whatever the mode, so later operations start with it off.
		/// </summary>
		private void ConvertDrawing01050201ForCompositeDrawing(bool layoutMode, DbEntities newEntities, ref string convertMessage3)
			{
				if(layoutMode == true)
				{
					database.DeleteHiddenLinesByBackupOfCreatedEntity = true;
				}


				ConvertFerrule01050201(newEntities , ref convertMessage3);


				database.DeleteHiddenLinesByBackupOfCreatedEntity = false;
			}
		private void ConvertDrawing01050201ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
			{
				ConvertFerrule01050201(newEntities , ref convertMessage);
			}
		/// <summary>
		/// Two kinds of facility entity inside a container are handled. A ferrule has its chained
		/// items rebuilt. A ferrule valve first has its parameters compared with the current parts
		/// sheet and is rebuilt only if one was corrected. Each touched container is cached by ID
		/// so it is updated once after the scan: three ferrules in container 12 lead to a single
		/// UpdateContainerCorrectFerrule call.
		/// </summary>
		private void ConvertFerrule01050201(DbEntities entities, ref string convertMessage2)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return;
				}

				FacilityEntity entity;
				Dictionary<uint , Container> containers = new Dictionary<uint, Container>();
				Container container;
				string s = null;
				double d2;
				double d = 0;
				ContainerNode node;
				bool executedFlag = false;

				foreach(DbEntity dbEntity in entities.Values)
				{
					entity = (dbEntity as FacilityEntity);
					// Entities with ContainerID 0 are not part of any container, so there is no
					// node to mark and they are left alone.
					if(entity == null || entity.ContainerID == 0)
					{
						continue;
					}


					if(entity.IsFerrule() == true)
					{
						// A container already touched is reused from the cache; otherwise it is
						// looked up in the same entity set, so a container outside that set is
						// never updated.
						if(containers.ContainsKey(entity.ContainerID) == true)
						{
							container = containers[entity.ContainerID] as Container;
						}
						else
						{
							container = entities.Find(entity.ContainerID) as Container;
						}
						if(container != null)
						{
							// A ferrule is converted only when its container really holds a node
							// with the entity's ID. The node and its neighbours are then flagged
							// so the container update rebuilds them.
							node = container.Nodes.Find(entity.ID);
							if(node != null)
							{
								entity.CreateChainedItem();
								node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Default);
								containers[entity.ContainerID] = container;
								executedFlag = true;
							}
						}

					}
					else if(entity.IsFerruleValve() == true)
					{
						// The "0" seed means a missing parameter reads as 0 instead of keeping an
						// old value of s.
						s = "0";
						entity.GetParameter("パラメータＸ" , ref s);
						d = StringConvert.ToDouble(s);

						PartsSheets cachePartsSheets_ = database.CachePartsSheets;


						PartsItem part = cachePartsSheets_.GetPartsItem(entity.PartsID);
						if(part != null)
						{
							bool parameterChanged = false;
							d2 = StringConvert.ToDouble(part.ParametricValues.GetValue("パラメータＸ" , "0"));
							// Only an exact gap of 2 counts as the old value. For example, stored
							// 18 with sheet value 20 is rewritten to 20, while stored 17 or 20 is
							// left as it is.
							if(d2 - d == 2)
							{
								entity.SetParameter("パラメータＸ" , d2.ToString());
								executedFlag = true;
								parameterChanged = true;
							}
							// The second parameter is checked only for valves with exactly three
							// chained items, and it is corrected only when it lags the sheet value
							// by exactly 1.
							if(entity.ChainedItems != null && entity.ChainedItems.Count == 3)
							{
								entity.GetParameter("パラメータ⑩" , ref s);
								d = StringConvert.ToDouble(s);
								d2 = StringConvert.ToDouble(part.ParametricValues.GetValue("パラメータ⑩" , "0"));
								if(d2 - d == 1)
								{
									entity.SetParameter("パラメータ⑩" , d2.ToString());
									executedFlag = true;
									parameterChanged = true;
								}
							}

							// A valve whose parameters already match needs no rebuild and no
							// container update.
							if(parameterChanged == false)
							{
								continue;
							}

							entity.CreateChainedItem();
							if(containers.ContainsKey(entity.ContainerID) == true)
							{
								container = containers[entity.ContainerID] as Container;
							}
							else
							{
								container = entities.Find(entity.ContainerID) as Container;
							}
							if(container != null)
							{
								node = container.Nodes.Find(entity.ID);
								if(node != null)
								{
									node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Default);
									containers[entity.ContainerID] = container;
								}
							}
						}
					}
				}

				// Containers are updated only after every entity is processed, so nodes flagged by
				// several entities are rebuilt together.
				if(containers.Count > 0)
				{
					foreach(Container container2 in containers.Values)
					{
						container2.UpdateContainerCorrectFerrule();
					}
				}

				// バージョン変更ダイヤログ制御


				if(executedFlag == true)
				{
					if(string.IsNullOrEmpty(convertMessage2) == false)
					{
						convertMessage2 += "\n";
					}
					convertMessage2 += "・ヘルール接続用の継手及び弁類を含む系統";
				}
				System.GC.KeepAlive(this);
			}

		#endregion version_1_5_0_21変換用_ヘルール差し込み継手及び弁類




		#region version_1_5_0_30変換用_配管フランジ幅への対応

		/// <summary>
		/// Old architecture base lines are always converted, together with the viewports that
		/// decide their visibility. The flange-width fix runs only in Normal open mode. fileName is
		/// null here, so the layer group is named "建築".
		/// </summary>
		private void ConvertDrawing01050300ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
			{
				DbEntities archi = new DbEntities();
				archi.Add(FindEntities(typeof(ArchitectureBaseLine)));
				archi.Add(FindEntities(typeof(ValleLia.Entities.Drawing.Viewport)));
				ConvertArchiBaseLine01050300(archi, null, false);

				if(openMode == DatabaseConvertOpenMode.Normal)
				{
					ConvertFlangeWidth01050300(FindEntities(), ref convertMessage);
				}
			}

		private void ConvertDrawing01050300ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
			{
				ConvertFlangeWidth01050300(newEntities , ref convertMessage);
			}
		private void ConvertDrawing01050300ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
			{
				ConvertFlangeWidth01050300(newEntities , ref convertMessage);
			}
		/// <summary>
		/// Replaces each ArchitectureBaseLine that has settings with one ArchiBaseLine per
		/// base-line entry on a converted layer, then deletes the source entity. It returns the new
		/// entities, an empty set if no lines were made, or null for empty input. Balloon size and
		/// offset come from document settings if the key exists there, otherwise from application
		/// settings, defaulting to 10 and 0.
		/// </summary>
		private DbEntities ConvertArchiBaseLine01050300(DbEntities entities, string fileName, bool isFileNameGroup)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return null;
				}

				ArchiBaseLine newEntity;
				TextFormatSetting textFormat = new TextFormatSetting();
				string keyHead = "CmdPanel.Architecture.ArchiBaseLineCreate" + ".";

				double balloonDiameter;
				if(database.Settings.ContainsKey(keyHead + "BalloonDiameter") == true)
				{
					balloonDiameter = database.Settings.GetDouble(keyHead + "BalloonDiameter", 10);
				}
				else
				{
					balloonDiameter = (Application.Settings.GetDouble(keyHead +"BalloonDiameter", 10));
				}
				double balloonOffset;
				if(database.Settings.ContainsKey(keyHead + "BalloonOffset") == true)
				{
					balloonOffset = database.Settings.GetDouble(keyHead + "BalloonOffset", 0);
				}
				else
				{
					balloonOffset = (Application.Settings.GetDouble(keyHead +"BalloonOffset", 0));
				}
				string postfix = "ArchiBaseLineBalloon";
				// The text format is taken from document settings. If that load fails, the
				// application default format is used, chosen through a string key that defaults to
				// "0".
				if(textFormat.Load("Cmd.TextCreatePanelFormat." + postfix + "." , database.Settings) == false)
				{
					textFormat.Load("Default.TextFormatSettings." + Application.Settings.GetString("Default.TextFormatSettings.StringKey." + postfix , "0") + "." , Application.Settings);
				}


				//ビューポートデータを用意
				DbEntities viewportEntities = new DbEntities();
				foreach(DbEntity entity in entities.Values)
				{
					if(entity is ValleLia.Entities.Drawing.Viewport){
						viewportEntities.Add(entity);
					}
				}


				DbEntities newEntities;
				newEntities = new DbEntities();


				uint layerID = 0;
				string layerName;

				//レイヤー情報作成
				{
					//通り芯.建築
					layerName = "建築";
					// When grouping by file, the layer group is the source file name instead of
					// the fixed group name.
					if(isFileNameGroup == true)
					{
						layerName = fileName;
					}

					//通り芯.建築
					foreach(DbEntity ent in entities.Values)
					{
						ArchitectureBaseLine arhitectureBaseLine__ = ent as ArchitectureBaseLine;
						if(arhitectureBaseLine__ == null)
						{
							continue;
						}
						ArchitectureBaseLineSetting settings = arhitectureBaseLine__.GetSetting();
						if(settings.Count > 0)
						{
							string name;
							name = "通り芯(変換済)";
							string name2 = name;
							int index = 2;
							ValleLia.Entities.Drawing.Layer layer = FindLayerEntity(name);
							// While a layer with the current name belongs to the same file, "(2)",
							// "(3)" and so on are tried. The loop stops at the first free name, or
							// at a layer from another file, which is then reused by name.
							if(layer != null)
							{
								//同名レイヤが存在すれば、「名前（連番）」と名前をつけて重複回避
								while(layer.Filename == fileName)
								{
									name2 = name + "(" + index + ")";
									layer = FindLayerEntity(name2);
									++index;
									//一致するレイヤがなければ終了
									if(layer == null) break;
								}
							}

							//変換済通り芯.建築のレイヤーがなければ作成
							layerID = GetLayerID(ValleLia.Drawing.Layer.LayerCategory.Group, name2, layerName, 7/*白*/, 1/*lt_0*/, 6/*acdottedx2*/, 0/*太さ初期値*/, 0, 0, fileName);
							ValleLia.Entities.Drawing.Layer layer__ = FindEntity(layerID) as ValleLia.Entities.Drawing.Layer;
							if(layer__ != null)
							{
								layer__.SearchPoint = true;
							}

							//通り芯.建築が対象図面になければ作成
							uint baseLineLayerID = GetLayerID(ValleLia.Drawing.Layer.LayerCategory.Group, "通り芯" , layerName , 7/*白*/, 1/*lt_0*/, 6/*acdottedx2*/, 0/*太さ初期値*/, 0 , 0 , fileName);
							ValleLia.Entities.Drawing.Layer layer3__ = FindEntity(baseLineLayerID) as ValleLia.Entities.Drawing.Layer;
							if(layer3__ != null)
							{
								layer3__.SearchPoint = true;
							}
						}



						// Each base-line entry becomes its own entity. If settings is empty no
						// entities are made, but the source line is still deleted below.
						foreach(ArchitectureBaseLineSetting.BaseLineData data in settings)
						{
							newEntity = CreateEntity(typeof(ArchiBaseLine)) as ArchiBaseLine;

							newEntity.LayerID = layerID;

							newEntity.BaseLineName = data.Name;
							newEntity.BasePoint = data.Point;
							newEntity.Vector = data.Vector;
							newEntity.TextFamilyName = textFormat.FamilyName;
							newEntity.TextBold = textFormat.Bold;
							newEntity.TextItalic = textFormat.Italic;
							newEntity.DefaultShowFloating = true;
							newEntity.DefaultShowShape = false;
							newEntity.DefaultShowBalloonS = true;
							newEntity.DefaultShowBalloonE = false;
							newEntity.DefaultBalloonOffsetS = balloonOffset;
							newEntity.DefaultBalloonOffsetE = balloonOffset;
							// The balloon diameter setting is halved into a radius: a diameter of
							// 10 gives a radius of 5.
							newEntity.DefaultBalloonRadius = balloonDiameter * 0.5;
							newEntity.DefaultTextType = ArchiBaseLine.TextTypes.Horizontal;
							newEntity.DefaultTextSize = textFormat.TextSize;
							newEntity.DefaultTextMagnification = textFormat.Magnification;
							newEntity.DefaultTextSpace = textFormat.Space;

							// Visibility is set for each viewport in the input set. Floating
							// display follows that viewport's base-line switch and the shape is
							// always hidden.
							foreach(ValleLia.Entities.Drawing.Viewport viewport in viewportEntities.Values)
							{
								newEntity.set_ShowFloating(((DbEntity)viewport).ID, viewport.EnabledArchitectureBaseLine);
								newEntity.set_ShowShape(((DbEntity)viewport).ID, false);
							}
							newEntities.Add(newEntity);
						}
						//元になった通り芯.建築は削除する
						ent.Delete();
					}
				}

				if(newEntities.Count > 0)
				{
					// The new lines are sent to the back of the draw order, so existing drawing
					// content stays on top.
					database.EntityToBack(newEntities);
				}

				System.GC.KeepAlive(this);

				return newEntities;
			}
		/// <summary>
		/// Only entities in a container whose PartsID matches one of the two listed damper IDs are
		/// affected. Their chained items are rebuilt and their nodes flagged. Each container is
		/// then updated once with UpdateContainer, and the message line is added if any damper
		/// changed.
		/// </summary>
		private void ConvertFlangeWidth01050300(DbEntities entities, ref string convertMessage)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return;
				}

				bool zeroplateDamperFlag = false;
				PartsID zeroplateDamperPartsID1 = new PartsID("2-01-01-02-002", "131", "50×50");
				PartsID zeroplateDamperPartsID2 = new PartsID("2-01-01-02-003", "131", "50×50");

				FacilityEntity entity;

				Dictionary<uint , Container> containers = new Dictionary<uint, Container>();
				Container container;

				foreach(DbEntity dbEntity in entities.Values)
				{
					entity = (dbEntity as FacilityEntity);
					if(entity == null || entity.ContainerID == 0)
					{
						continue;
					}
					if(entity.PartsID == zeroplateDamperPartsID1 || entity.PartsID == zeroplateDamperPartsID2)
					{
						if(containers.ContainsKey(entity.ContainerID) == true)
						{
							container = containers[entity.ContainerID] as Container;
						}
						else
						{
							container = entities.Find(entity.ContainerID) as Container;
						}
						if(container != null)
						{
							ContainerNode node = container.Nodes.Find(entity.ID);
							if(node != null)
							{
								entity.CreateChainedItem();
								node.SetRemakeFlag_AroundNode(ContainerNode.WorkFlag.Default);
								containers[entity.ContainerID] = container;
								zeroplateDamperFlag = true;
							}
						}
					}
				}

				if(containers.Count > 0)
				{
					foreach(Container container2 in containers.Values)
					{
						container2.UpdateContainer();
					}
				}

				// バージョン変更ダイヤログ制御


				if(zeroplateDamperFlag == true)
				{
					if(string.IsNullOrEmpty(convertMessage) == false)
					{
						convertMessage += "\n";
					}
					convertMessage += "・遊合形フランジ20K";
				}
				System.GC.KeepAlive(this);
			}

		#endregion version_1_5_0_30変換用_配管フランジ幅への対応




		#region version_1_5_0_31変換用_流量風量設定アップ

		/// <summary>
		/// In Normal mode only Container entities are passed in, since the volume recalculation
		/// looks at nothing else.
		/// </summary>
		private void ConvertDrawing01050401ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
			{
				if(openMode == DatabaseConvertOpenMode.Normal)
				{
					ConvertCalcVolume01050401(FindEntities(typeof(Container)), ref convertMessage);
				}
				System.GC.KeepAlive(this);
			}
		private void ConvertDrawing01050401ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
			{
				ConvertCalcVolume01050401(newEntities , ref convertMessage);
			}
		/// <summary>
		/// Each container with nodes is recalculated with mode 2. The message line is added only if
		/// at least one call returned true. Unlike the other workers, there is no early return for
		/// an empty set.
		/// </summary>
		private void ConvertCalcVolume01050401(DbEntities entities, ref string convertMessage)
			{
				bool executedFlag = false;

				Container container;

				foreach(DbEntity dbEntity in entities.Values)
				{
					container = dbEntity as Container;
					if(container != null && container.Nodes != null)
					{
						if(Calc_UpdateVolumeData(2  ,container) == true)
						{
							executedFlag = true;
						}
					}
				}
				// バージョン変更ダイヤログ制御
				if(executedFlag == true)
				{
					if(string.IsNullOrEmpty(convertMessage) == false)
					{
						convertMessage += "\n";
					}
					convertMessage += "・流量、風量の設定された配管、ダクトの一部";
				}

				System.GC.KeepAlive(this);
			}

		#endregion version_1_5_0_31変換用_流量風量設定アップ




		#region version_1_6以前からの変換

		private void ConvertDrawingBefore2013ForDatabaseConvert(uint version, DatabaseConvertOpenMode openMode, ref string convertMessage)
			{
				if(version < 0x01_06_00_00u)
				{
					ConvertDrawing01060000ForDatabaseConvert(openMode , ref convertMessage);
				}
				if(version < 0x01_06_01_00u)
				{
					ConvertDrawing01060100ForDatabaseConvert(openMode , ref convertMessage);
				}
				if(version < 0x01_06_01_01u)
				{
					ConvertDrawing01060101ForDatabaseConvert(openMode , ref convertMessage);
				}
				if(version < 0x01_06_01_02u)
				{
					ConvertDrawing01060102ForDatabaseConvert(openMode , ref convertMessage);
				}
				if(version < 0x01_06_01_05)
				{
					ConvertDrawing01060105ForDatabaseConvert(openMode);
				}
			}
		private void ConvertDrawingBefore2013ForCompositeDrawing(uint version, DbEntities newEntities, Database loadDatabase, ref string convertMessage)
			{
				if(version < 0x01_06_01_02u)
				{
					ConvertFixtureOverlapFour01060102(newEntities , ref convertMessage);
					ConvertABeamHaunchWithOffsetOfBack01060102(newEntities , ref convertMessage);
				}
			}
		private void ConvertDrawingBefore2013ForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage)
			{
			}

		#region version_1_6_0_0変換用

		/// <summary>
		/// FindEntities() is called again for each step, so each step sees the changes made by the
		/// one before. The duct-parts conversion also gets every PartsSubSet in the database and
		/// the document settings.
		/// </summary>
		private void ConvertDrawing01060000ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
			{
				if(openMode == DatabaseConvertOpenMode.Normal)
				{
					ConvertInsertTypeName01060000(FindEntities() , ref convertMessage);
					ConvertAdjustWaterLevelValve01060000(FindEntities() , ref convertMessage);
					ConvertNeighborMeasure01060000(FindEntities() , ref convertMessage);
					DbEntities newEntities;
					newEntities = new DbEntities();
					newEntities.Add(FindEntities(typeof(PartsSubSet)));

					SettingsProvider documentSettings = database.DocumentSettings;
					System.GC.KeepAlive(this);
					ConvertDuctParts01060000(FindEntities(), newEntities, documentSettings, ref convertMessage);
					}
			}
		/// <summary>
		/// For a merge, the duct-parts step reads the settings of the loaded drawing. Here the
		/// neighbour-measure step runs after the duct parts, not before them as in the database
		/// path.
		/// </summary>
		private void ConvertDrawing01060000ForCompositeDrawing(Database loadDatabase, DbEntities newEntities, ref string convertMessage)
			{
				ConvertInsertTypeName01060000(newEntities, ref convertMessage);
				ConvertAdjustWaterLevelValve01060000(newEntities, ref convertMessage);


				DbEntities newEntities2;
				newEntities2 = new DbEntities();
				newEntities2.Add(FindEntities(typeof(PartsSubSet)));

				ConvertDuctParts01060000(newEntities, newEntities2, loadDatabase.DocumentSettings, ref convertMessage);

				ConvertNeighborMeasure01060000(newEntities , ref convertMessage);

			}
		/// <summary>
		/// A library paste has no source document settings, so the duct-parts step gets a new,
		/// empty SettingsProvider.
		/// </summary>
		private void ConvertDrawing01060000ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
			{
				ConvertInsertTypeName01060000(newEntities, ref convertMessage);
				ConvertAdjustWaterLevelValve01060000(newEntities, ref convertMessage);

				DbEntities newEntities2;
				newEntities2 = new DbEntities();
				newEntities2.Add(FindEntities(typeof(PartsSubSet)));

				SettingsProvider documentSettings = new SettingsProvider();

				ConvertDuctParts01060000(newEntities, newEntities2, documentSettings, ref convertMessage);

				ConvertNeighborMeasure01060000(newEntities , ref convertMessage);
				}
		/// <summary>
		/// Sets the insert type for duct parts chosen by sheet ID or entity type. It then writes
		/// the opposite insert type onto the spiral-duct port of each routed neighbour that
		/// connects to that item. The insertTypeName variable carries the value for the neighbours.
		/// No message line is added here.
		/// </summary>
		private void ConvertInsertTypeName01060000(DbEntities entities, ref string convertMessage)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return;
				}

				DuctParts endItem;
				string insertTypeName = "メス";
				FacilityEntity facility;

				string zeroplateDamperSheetID1 = "2-02-01-05-011";
				string zeroplateDamperSheetID2 = "2-02-01-05-012";
				string zeroplateDamperSheetID3 = "2-02-01-05-013";
				string sheetID;


				foreach(DbEntity ent in entities.Values)
				{
					endItem = (ent as DuctParts);
					if(endItem == null)
					{
						continue;
					}


					bool executedFlag = false;
					sheetID = PartsID.RemoveSheetIDLanguagePrifix( endItem.PartsSheetID);
					// For the three listed damper sheets, chained items are rebuilt and connection
					// ends replaced. These items always go on to the neighbour step, which gives
					// the neighbours the type "メス".
					if(sheetID == zeroplateDamperSheetID1 || sheetID == zeroplateDamperSheetID2 || sheetID == zeroplateDamperSheetID3)
					{
						endItem.CreateChainedItem(true);
						endItem.ReplaceConnectEnd(null);
						insertTypeName = "メス";
					}
					else if(endItem.EntityType == "Facility.Damper.Damper" || endItem.EntityType == "Facility.AirVolume.VAV" || endItem.EntityType == "Facility.AirVolume.CAV" ||
						endItem.EntityType == "Facility.DuctJoint.EdgeWovenWire")
					{
						// Only spiral-duct ends get insert length 50 and type "オス". If none is
						// found, the entity is skipped entirely.
						foreach(ChainedItem item in endItem.ChainedItems.Values)
						{
							if(item.Size.IsSpiralDuctCategory() == true)
							{
								endItem.Backup(true);
								item.InsertLength = 50;
								item.InsertTypeName = "オス";
								insertTypeName = "メス";
								executedFlag = true;
							}
						}

						if(executedFlag == false)
						{
							continue;
						}
					}
					else if(endItem.EntityType == "Facility.DuctJoint.CubeCylinderHopper")
					{
						foreach(ChainedItem item in endItem.ChainedItems.Values)
						{
							if(item.Size.IsSpiralDuctCategory() == true)
							{
								endItem.Backup(true);
								// Hopper ends use the item's own spiral insert length instead of a
								// fixed 50.
								item.SetSpiralInsertLength();
								insertTypeName = "メス";
								executedFlag = true;
							}
						}

						if(executedFlag == false)
						{
							continue;
						}
					}
					else if(sheetID == "2-02-01-04-006")
					{
						// Every end of this sheet becomes "メス", so neighbours receive "オス". The
						// flag is set as soon as any chained item exists.
						foreach(ChainedItem item in endItem.ChainedItems.Values)
						{
							endItem.Backup(true);
							item.InsertTypeName = "メス";
							insertTypeName = "オス";
							executedFlag = true;
						}

						if(executedFlag == false)
						{
							continue;
						}
					}
					else
					{
						continue;
					}

                    ContainerNode node = endItem.GetContainerNode();
					if(node != null)
					{
						short portNo;
						for(int index = 0; index < node.NodeCount; index++)
						{
							ContainerNode rNode = node.GetRouteNode(index);
							if(rNode != null)
							{
								// GetPortNo gives the neighbour's port that faces this node.
								// Values of 0 or below are treated as not connected and skipped.
								portNo = (short)rNode.GetPortNo(node);
								if(portNo > 0)
								{
									facility = (entities.Find(rNode.ID) as FacilityEntity);
									// The neighbour must be in the same entity set and its facing
									// port must be a spiral duct. The neighbour is backed up
									// before its insert type is overwritten.
									if(facility != null && facility.get_ChainedItem(portNo) != null && facility.get_ChainedItem(portNo).Size.IsSpiralDuctCategory() == true)
									{
										facility.Backup(true);
										facility.get_ChainedItem(portNo).InsertTypeName = insertTypeName;
									}
								}
							}
						}
					}
				}

				System.GC.KeepAlive(this);
			}
		/// <summary>
		/// Only the four listed sheet IDs are handled, with the language prefix removed. All four
		/// are rebuilt and have their connection ends replaced.
		/// </summary>
		private void ConvertAdjustWaterLevelValve01060000(DbEntities entities, ref string convertMessage)
			{
				if(entities == null || entities.Count == 0)
				{
					System.GC.KeepAlive(this);
					return;
				}

				FacilityEntity entity;
				foreach(DbEntity ent in entities.Values)
				{
					entity = (ent as FacilityEntity);
					if(entity == null)
					{
						continue;
					}
					string sheetID;
					sheetID = PartsID.RemoveSheetIDLanguagePrifix(entity.PartsSheetID);
					if(!(sheetID == "2-01-02-09-001" || sheetID == "2-01-02-09-002" ||
					   sheetID == "2-01-02-09-003" || sheetID == "2-01-02-09-501"))
					{
						continue;
					}

					// For sheet 501 in folder 100 or 101, the first height parameter changes sign:
					// 150 becomes -150, and a missing value reads as 0 and stays 0.
					if(sheetID == "2-01-02-09-501" && (entity.PartsFolderID == "100" || entity.PartsFolderID == "101") && entity.ValueParameter != null)
					{
						double height = entity.ValueParameter.Parameter.GetDouble("パラメータ①" , 0.0) * -1;
						entity.ValueParameter.Parameter.set_Double("パラメータ①" , height);
					}

					entity.CreateChainedItem(true);
					entity.ReplaceConnectEnd(null);
				}

				System.GC.KeepAlive(this);
			}

		#endregion version_1_6_0_0変換用

		#endregion

		#endregion
	}
}
