/*
 * Exports drawing entities, from the host database and optionally from external reference
 * databases, into a Revit link file. OnInitialize checks for the Revit add-in, builds the export
 * settings and reads an optional file name and dialog label from the arguments. OnStart asks for a
 * file name when none was given, then calls SaveFile. SaveFile has CreateExportFile show the
 * settings dialog, collect entities through FindExportEntitiesCallback, build levels and a
 * bounding box, add elements with route types first, and link and revise connectors. Part caches
 * are matched in memory, loaded or created, and kept as .dat files under the local data folder.
 */
namespace ValleLia.Commands.RebroLink
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Entities.Architecture;
	using ValleLia.Entities.Facility;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Entities.General;
	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using RebroLinkForRevit.Documents;
	using RebroLinkForRevit.Elements;
	using ArchiBaseLine = ValleLia.Entities.Architecture.ArchiBaseLine;
	using ArchiBaseLineArc = ValleLia.Entities.Architecture.ArchiBaseLineArc;
	using Container = ValleLia.Entities.Facility.Container;
	using Point = ValleLia.Math.Point;
	using Polyline = ValleLia.Primitives.Polyline;
	using EntityCategoryType = ValleLia.Tools.EntityInfo.CategoryTypes;
	using Zone = ValleLia.Entities.General.Zone;


	public partial class RevitExport : Command
	{
		public RevitExport()
		{
		}

		/// <summary>
		/// Supplies the settings object used for the whole run. Derived commands can return another
		/// type, but FindExportEntitiesFilterEntityType rejects every entity unless the settings
		/// are a RevitExportSettingsForRebroLinkFile.
		/// </summary>
		protected virtual RevitExportSettings CreateNewExportSettings()
		{
			return new RevitExportSettingsForRebroLinkFile(this);
		}

		/// <summary>
		/// Returns false to stop the command when the Revit add-in is missing, or when a file-name
		/// argument is present but empty. args[0] is never read here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//リビットのアドインが有るのか確認する
			if (!Application.Info.RevitAddin)
			{
				Application.Message.Error("アドインの追加を行ってください。");
				return false;
			}
			// A new aggregate cache is made on each initialization and exposed through
			// CacheAggregateDatas.
			cacheAggregateDatas = new Dictionary<EntityKey, AggregateData>();
			exportSettings = CreateNewExportSettings();
			exportSettings.SelectEntity = selectEntity;
			exportSettings.SelectViewport = CurrentViewport;
			// Only viewports whose LayoutID matches the current layout go into the settings'
			// Viewports list. The selection viewport is set separately to CurrentViewport.
			Dictionary<uint, Viewport>.ValueCollection.Enumerator enumerator = base.Viewports.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				Viewport c = enumerator.Current;
				if (c.LayoutID == CurrentLayoutID)
				{
					exportSettings.Viewports.Add(c);
				}
			}
			// With two or more arguments, args[1] presets the output path, so OnStart skips the
			// save dialog.
			if (args.Length >= 2)
			{
				exportSettings.FileName = args[1];
				if (string.IsNullOrEmpty(exportSettings.FileName))
				{
					return false;
				}
			}
			// ダイアログ表示用の文字列が指定されていたら変数に格納
			if (args.Length >= 3)
			{
				// The third argument only changes the file name shown in the settings dialog. It
				// is shown with the real file's extension appended.
				cloudFileNameForDialogDisplay = args[2];
			}

			// Runs last, after the file name and selection fields have been filled in.
			exportSettings.AcquireParameters();
			return true;
		}

		/// <summary>
		/// Gets the output path from the arguments or from a save dialog, records its folder, and
		/// runs the export between BeginBufferingOfEntities and EndBufferingOfEntities. Cancelling
		/// the dialog ends the command without writing anything.
		/// </summary>
		public override void OnStart()
		{
			if (string.IsNullOrEmpty(exportSettings.FileName))
			{
				const string q_DefaultFolderDescKey = "SaveFolderSetting.UsePreviousSaveFolderOfOtherFile";
				// The setting defaults to true. The dialog starts in the document's own folder
				// only when the setting is false and the document has a valid folder; otherwise it
				// starts in the folder stored under Doc.OtherDocumentFolder.
				bool default_folder_file_folder = Application.Settings.GetBoolean(q_DefaultFolderDescKey, true);
				string defaultFolderParameterFolderPath;
				if (!default_folder_file_folder && DocumentValidFileFolder)
				{
					defaultFolderParameterFolderPath = Path.GetDirectoryName(DocumentFileName);
				}
				else
				{
					const string q_DefaultFolderParameterNameKey = "Doc.OtherDocumentFolder";
					defaultFolderParameterFolderPath = Application.Parameters.GetDirectory(q_DefaultFolderParameterNameKey);
				}

				//SaveFileDialogクラスのインスタンスを作成
				System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();

				//[ファイルの種類]ボックスに表示される選択肢を指定する
				sfd.FileOk += new CancelEventHandler(Application.Tools.CheckFileNameLength);
				sfd.InitialDirectory = defaultFolderParameterFolderPath;
				sfd.DefaultExt = "RebroLinkToRevit";
				sfd.Filter = "Revit専用レブロリンクファイル (*.RebroLinkToRevit)|*.RebroLinkToRevit";
				sfd.RestoreDirectory = true;
				sfd.FilterIndex = 0;
				sfd.Title = "Revitリンク出力";
				const string defaultExtension = ".RebroLinkToRevit";
				// デフォルトのファイル名名
				sfd.FileName = base.DocumentName + defaultExtension;
				if (Application.ModalDialog.Show(sfd) != System.Windows.Forms.DialogResult.OK)
				{
					CommandEnd();
					return;
				}
				exportSettings.FileName = sfd.FileName;
			}

			// The chosen folder is written back under the same key the dialog reads, so the next
			// export starts there. This also happens when the path came from the arguments.
			const string q_SaveFolderParameterNameKey = "Doc.OtherDocumentFolder";
			string folderPath = exportSettings.FileName;
			Application.Parameters.set_String(q_SaveFolderParameterNameKey, Path.GetDirectoryName(folderPath));

			BeginBufferingOfEntities();
			// Buffered entity updates are flushed only when SaveFile returns true and the debug
			// face-edge-line option is on. In every case buffering ends and pending updates are
			// cancelled before CommandEnd.
			if (SaveFile(exportSettings.FileName) && exportSettings.DebugCreateFaceEdgeLines)
			{
				FlushUpdateEntities();
			}

			EndBufferingOfEntities();
			CancelUpdateEntities();
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Returns the dictionary created in OnInitialize; it is null before that has run.
		/// </summary>
		public Dictionary<EntityKey, AggregateData> CacheAggregateDatas
		{
			get
			{
				return cacheAggregateDatas;
			}
		}

		/// <summary>
		/// Returns 0 for sizes in neither refrigerant category. For two-pipe sizes it lists the
		/// folder's item IDs, drops items whose hide property is "TRUE", and parses each ID as
		/// "gas×liquid". It then keeps the pair with the smallest sum of gas and liquid
		/// differences. Example: items "15.9×9.5" and "19.1×9.5" with gas 19.0 and liquid 9.5 score
		/// 3.1 and 0.1, so "19.1×9.5" is chosen. Three-pipe sizes always look up "0×0×0". The
		/// result is the larger of Width and Height of the resolved item.
		/// </summary>
		public double GetRefrigerantPipeDiameter(Size size)
		{
			PartsFolder partsFolder;
			if (size.IsRefrigerantPipe2Category())
			{
				partsFolder = CachePartsSheets.GetPartsFolder(PartsID.GetRefrigerant2PipeFolderPartsID());
			}
			else if (size.IsRefrigerantPipe3Category())
			{
				partsFolder = CachePartsSheets.GetPartsFolder(PartsID.GetRefrigerant3PipeFolderPartsID());
			}
			else
			{
				return 0.0;
			}
			string text = "";
			if (size.IsRefrigerantPipe2Category())
			{
				List<string> list = new List<string>();
				list.AddRange(partsFolder.ItemIDs);
				foreach (string itemID in partsFolder.ItemIDs)
				{
					PartsItem partsItem = partsFolder.GetPartsItem(itemID);
					if (partsItem != null)
					{
						string value = "TRUE";
						if (partsItem.GetPropertyValue("部材配置の非表示") == value)
						{
							list.Remove(itemID);
						}
					}
				}
				List<double[]> sizePairs = new List<double[]>();
				// An ID without "×" makes IndexOf return -1 and Substring throw. The rest of the
				// loop is abandoned, but the pairs parsed before it are kept.
				try
				{
					foreach (string sizeID in list)
					{
						double[] array = new double[2];
						array[0] = StringConvert.ToDouble(sizeID.Substring(0, sizeID.IndexOf("×")));
						int index = sizeID.IndexOf("×") + 1;
						array[1] = StringConvert.ToDouble(sizeID.Substring(index));
						sizePairs.Add(array);
					}
				}
				catch (Exception ex)
				{
					Application.Message.Debug("冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ）" + ex.Message);
				}
				double bestScore = double.MaxValue;
				foreach (double[] sizePair in sizePairs)
				{
					double liquidDiff = Math.Abs(sizePair[1] - size.LiquidInside);
					double score = Math.Abs(sizePair[0] - size.GasInside) + liquidDiff;
					if (score < bestScore)
					{
						bestScore = score;
						// The item is looked up again with this one-decimal text, not the original
						// ID string.
						text = string.Format("{0:0.0}×{1:0.0}", sizePair[0], sizePair[1]);
					}
					// An exact match cannot be beaten, so the search stops early.
					if (Calc.IsNearZero(bestScore))
					{
						break;
					}
				}
			}
			else
			{
				text = "0×0×0";
			}
			PartsItem partsItem2 = partsFolder.GetPartsItem(text);
			if (partsItem2 == null)
			{
				return 0.0;
			}
			// GetPipeSize writes into the clone, not into the caller's size.
			Size size2 = size.Clone();
			PartsSubSet.GetPipeSize(partsItem2, size2);
			return Math.Max(size2.Width, size2.Height);
		}

		/// <summary>
		/// Resolves the pen number in order. Pen 0 takes the print design's pen if it is positive,
		/// otherwise the layer's pen. Any pen other than 0 and 999 is replaced by a positive
		/// override pen. Pen 999 is kept as it is. An index the palette does not enable returns
		/// white for 999 and 0 for anything else. Otherwise the palette color's ARGB is returned as
		/// uint, so opaque red is 0xFFFF0000.
		/// </summary>
		public uint GetEntityColor(Entity entity)
		{
			PrintDesignEx printDesignEx = new PrintDesignEx();
			entity.Database.GetPrintDesign(entity.LayerID, CurrentViewport, printDesignEx);
			short resolvedPen = entity.PenColor;
			if (resolvedPen == 0)
			{
				short penColor = printDesignEx.PenColor;
				if (penColor > 0)
				{
					resolvedPen = penColor;
				}
				else
				{
					Layer layer = entity.Database.Layers.FindLayer(entity.LayerID);
					if (layer != null)
					{
						resolvedPen = layer.PenColor;
					}
				}
			}
			else if (resolvedPen != 999)
			{
				short overridePenColor = printDesignEx.OverridePenColor;
				short overriddenColor;
				if (overridePenColor <= 0)
				{
					overriddenColor = resolvedPen;
				}
				else
				{
					overriddenColor = overridePenColor;
				}
				resolvedPen = overriddenColor;
			}
			bool isExternal = entity.IsExternal;
			if (!Application.Colors.IsEnableIndex((int)resolvedPen))
			{
				if (resolvedPen == 999)
				{
					System.Drawing.Color white = System.Drawing.Color.White;
					int result = white.ToArgb();
					return (uint)result;
				}
				return 0u;
			}
			int argb = Application.Colors[(int)resolvedPen].Color.ToArgb();
			return (uint)argb;
		}

		/// <summary>
		/// Uses the entity's CG color and falls back to the layer's CG color when that is 0.
		/// </summary>
		public uint GetEntityMaterialColor(Entity entity)
		{
			uint cgColor = entity.CGColor;
			if (cgColor == 0u)
			{
				cgColor = entity.LayerCGColor;
			}
			return cgColor;
		}

		public Layer FindLayer(DbEntity ent)
		{
			Layer layer = ent.Database.Layers.FindLayer(ent.LayerID);
			return layer;
		}

		/// <summary>
		/// Builds a ParameterKey to Name map from the family's parameters; a repeated key keeps the
		/// last name. It then takes the first in-memory cache that IsSameParts accepts at tolerance
		/// 0.01. A hit rewrites the cache file only if the file is missing. A miss tries
		/// LoadExportPartsCache, then creates, registers and saves a new cache. The result is added
		/// to exportPartsCaches so later identical parts match it. exportPartsCaches must already
		/// have been filled by CreateExportFile.
		/// </summary>
		public RevitExportPartsCache FindExportPartsCache(Entity entity, RevitMEPFamily mepFamily, Primitives entityPrimitives, ChainedItems entityChainedItems)
		{
			RevitExportPartsCache result = null;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			IEnumerator enumerator = mepFamily.Parameters.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RevitParameter revitParameter = (RevitParameter)enumerator.Current;
					dictionary[revitParameter.ParameterKey] = revitParameter.Name;
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			IEnumerator enumerator2 = this.exportPartsCaches.GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					RevitExportPartsCache revitExportPartsCache = (DbEntity)enumerator2.Current as RevitExportPartsCache;
					// GetAggregateData is called again for each cache examined, not once per call.
					if (revitExportPartsCache != null && revitExportPartsCache.IsSameParts(entity, RevitExportContents.GetAggregateData(entity, this), entityPrimitives, entityChainedItems, dictionary, 0.01))
					{
						result = revitExportPartsCache;
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator2 as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			if (result != null)
			{
				if (!ContainsExportPartsCacheFile(entity, result))
				{
					SaveExportPartsCache(entity, result);
				}
			}
			else
			{
				result = LoadExportPartsCache(entity, entityPrimitives, entityChainedItems, dictionary);
				if (result == null)
				{
					result = CreateNewExportPartsCache();
					result.RegisterEntity(entity, RevitExportContents.GetAggregateData(entity, this), entityPrimitives, entityChainedItems, dictionary);
					SaveExportPartsCache(entity, result);
				}
				exportPartsCaches.Add(result);
			}
			return result;
		}

		/// <summary>
		/// Returns entity IDs with every Pipe, Duct and ElRack first, then all other entities, each
		/// group in enumeration order. CreateExportFile adds elements in this order.
		/// </summary>
		private List<uint> CreateExportOrder(DbEntities exportEntities)
		{
			DbEntities dbEntities = new DbEntities();
			DbEntities dbEntities2 = new DbEntities();
			IEnumerator enumerator = exportEntities.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DbEntity dbEntity = (DbEntity)enumerator.Current;
					if (!typeof(Pipe).IsInstanceOfType(dbEntity) && !typeof(Duct).IsInstanceOfType(dbEntity) && !typeof(ElRack).IsInstanceOfType(dbEntity))
					{
						dbEntities2.Add(dbEntity);
					}
					else
					{
						dbEntities.Add(dbEntity);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			List<uint> list = new List<uint>();
			foreach (DbEntity dbEntity2 in dbEntities)
			{
				list.Add(dbEntity2.ID);
			}
			IEnumerator enumerator3 = dbEntities2.GetEnumerator();
			try
			{
				while (enumerator3.MoveNext())
				{
					DbEntity dbEntity3 = (DbEntity)enumerator3.Current;
					list.Add(dbEntity3.ID);
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator3 as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			return list;
		}

		/// <summary>
		/// Appends to the caller's lists without clearing them and returns the number appended.
		/// items and wedges stay index-aligned. Only child nodes that are wedge nodes and
		/// wedge-parent routes of this entity's node count. A node with ID 0 is reached through its
		/// wedge branch route node. Nodes whose entity cannot be found are skipped.
		/// </summary>
		public int GetWedgeEntities(FacilityEntity fEntity, List<ChainedItem> items, List<FacilityEntity> wedges)
		{
			int result = 0;
			ContainerNode containerNode = fEntity.GetContainerNode();
			if (containerNode == null)
			{
				return 0;
			}
			for (int i = 0; i < containerNode.NodeCount; i++)
			{
				ContainerNode node = containerNode.get_Node(i);
				if (node.IsWedgeNode() && containerNode.IsWedgeParentRouteNode(node))
				{
					if (node.ID != 0u)
					{
						FacilityEntity facilityEntity = FindEntity(fEntity.ExternalID, node.ID) as FacilityEntity;
						if (facilityEntity != null)
						{
							wedges.Add(facilityEntity);
							DuctJoint ductJoint = facilityEntity as DuctJoint;
							ChainedItem chainedItem;
							// Bump-hopper duct joints link through their bump chain item rather
							// than the port that faces the node.
							if (ductJoint != null && (ductJoint.IsBumpHopper() || ductJoint.IsCubeCylinderBumpHopper()))
							{
								chainedItem = ductJoint.GetBumpChainItem();
							}
							else
							{
								chainedItem = facilityEntity.get_ChainedItem((short)node.GetPortNo(containerNode));
							}
							items.Add(chainedItem);
							result++;
						}
					}
					else
					{
						ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
						if (wedgeBranchRouteNode != null && wedgeBranchRouteNode.ID != 0u)
						{
							FacilityEntity facilityEntity2 = FindEntity(fEntity.ExternalID, wedgeBranchRouteNode.ID) as FacilityEntity;
							if (facilityEntity2 != null)
							{
								wedges.Add(facilityEntity2);
								items.Add(facilityEntity2.get_ChainedItem((short)node.GetPortNo(containerNode)));
								result++;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends the entity of each bend route node with a non-zero ID that FindEntity resolves,
		/// and returns how many were appended. It returns 0 when the entity has no container or no
		/// bend nodes.
		/// </summary>
		public int GetFlexibleEntities(FacilityEntity fEntity, List<FacilityEntity> flexibleEntities)
		{
			Container container = fEntity.GetContainer();
			if (container == null)
			{
				return 0;
			}
			List<ContainerNode> bendRouteNodes = container.GetBendRouteNodes(fEntity);
			int result = 0;
			if (bendRouteNodes != null)
			{
				using (List<ContainerNode>.Enumerator enumerator = bendRouteNodes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ContainerNode containerNode = enumerator.Current;
						if (containerNode.ID != 0u)
						{
							FacilityEntity facilityEntity = FindEntity(fEntity.ExternalID, containerNode.ID) as FacilityEntity;
							if (facilityEntity != null)
							{
								flexibleEntities.Add(facilityEntity);
								result++;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Caches are database entities of this type. CreateExportFile gathers entities of this
		/// same type into exportPartsCaches.
		/// </summary>
		private RevitExportPartsCache CreateNewExportPartsCache()
		{
			return (RevitExportPartsCache)base.CreateEntity(typeof(RevitExportPartsCache));
		}

		/// <summary>
		/// 出力パーツ情報ファイルのフルパスを取得します。
		/// </summary>
		/// <param name="entity">出力パーツの要素。</param>
		/// <param name="exportPartsCache">出力パーツ名称情報。</param>
		/// <returns>
		/// 出力パーツ情報ファイルのフルパス。
		/// </returns>
		private static string GetExportPartsCacheFileName(Entity entity, RevitExportPartsCache exportPartsCache)
		{
			// Example: sheet "A", folder "B" and item "C" give
			// "<LocalData>ExportPartsCaches\A_B_C_<GUID>.dat".
			return string.Format("{0}\\{1}_{2}.dat", GetExportPartsCacheFileDirectory(), GetExportPartsCacheFileNameBase(entity), exportPartsCache.GUID);
		}

		/// <summary>
		/// 出力パーツ情報ファイルが存在します。
		/// </summary>
		/// <param name="entity">出力パーツの要素。</param>
		/// <param name="exportPartsCache">出力パーツ名称情報。</param>
		/// <returns>
		/// true、ファイルが存在する場合。
		/// false、ファイルが存在しない場合
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool ContainsExportPartsCacheFile(Entity entity, RevitExportPartsCache exportPartsCache)
		{
			return File.Exists(GetExportPartsCacheFileName(entity, exportPartsCache));
		}

		/// <summary>
		/// Facility entities give "sheet_folder_item"; sleeves give "SleeveCylinder" or
		/// "SleeveCube"; other entities give an empty base. The replacements swap characters that
		/// Windows forbids in file names for their full-width forms, so "1/2" becomes "1／2".
		/// </summary>
		private static string GetExportPartsCacheFileNameBase(Entity entity)
		{
			string text = "";
			if (typeof(FacilityEntity).IsInstanceOfType(entity))
			{
				FacilityEntity facilityEntity = (FacilityEntity)entity;
				string partsSheetID = facilityEntity.PartsSheetID;
				string sheetSeparator = "_";
				string partsFolderID = facilityEntity.PartsFolderID;
				string folderSeparator = "_";
				string partsItemID = facilityEntity.PartsItemID;
				text = string.Concat(new string[]
				{
					partsSheetID,
					sheetSeparator,
					partsFolderID,
					folderSeparator,
					partsItemID
				});
			}
			else
			{
				if (typeof(ISleeve).IsInstanceOfType(entity))
				{
					ISleeve sleeve = (ISleeve)entity;
					text = "Sleeve";
					if (sleeve.IsCylinder)
					{
						text += "Cylinder";
					}
					else
					{
						text += "Cube";
					}
				}
			}
			text = text.Replace("/", "／");
			text = text.Replace(":", "：");
			text = text.Replace("*", "＊");
			text = text.Replace("?", "？");
			text = text.Replace("<", "＜");
			text = text.Replace(">", "＞");
			return text.Replace("|", "｜");
		}

		private static string GetExportPartsCacheFileDirectory()
		{
			string localData = Application.Directories.LocalData;
			const string q_ExportPartsCacheDirectoryName = "ExportPartsCaches";
			// LocalData and the folder name are joined with no separator inserted.
			string text = localData + q_ExportPartsCacheDirectoryName;
			if (!Directory.Exists(text))
			{
				// A failure to create the folder is ignored, and the path is returned anyway.
				try
				{
					Directory.CreateDirectory(text);
				}
				catch (Exception)
				{
				}
			}
			return text;
		}

		/// <summary>
		/// Runs once for each entity of the host database and of each external database that is
		/// searched. It rejects non-entities, unregistered entity types, private-viewport entities,
		/// entities refused by the type filter, and facility entities that are end-of-use, electric
		/// wire symbols or dummies. The remaining entities are then tested against the selection
		/// mode. Any other selection mode accepts everything that passed the earlier checks.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool FindExportEntitiesCallback(DbEntity ent)
		{
			Entity entity = ent as Entity;
			if (entity == null)
			{
				return false;
			}
			if (Application.EntityInfos[entity.EntityType] == null)
			{
				return false;
			}
			// SingleLine が収集されてしまうため、除外する
			if (typeof(SingleLine).IsInstanceOfType(entity))
			{
				return false;
			}
			if (typeof(CommonEntity).IsInstanceOfType(entity) && ((CommonEntity)entity).IsPrivateViewport)
			{
				return false;
			}
			// 収集フィルター
			if (!FindExportEntitiesFilterEntityType(entity))
			{
				return false;
			}
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				if (facilityEntity.IsEndOfUse())
				{
					return false;
				}
				if (facilityEntity.IsElectricWireSymbol())
				{
					return false;
				}
				if (facilityEntity.IsDummy())
				{
					return false;
				}
			}
			RevitExportSettings revitExportSettings = exportSettings;
			switch (revitExportSettings.SelectType)
			{
				case RevitExportSettings.SelectTypes.SelectEntity:
					// Selection is matched by both ExternalID and ID, so entities from external
					// references can be picked individually.
					if (!exportSettings.SelectEntity.ContainsEntity(entity.ExternalID, entity.ID))
					{
						return false;
					}
					break;
				case RevitExportSettings.SelectTypes.Floor:
					{
						string exportEntityBaseFloorName = revitExportSettings.GetExportEntityBaseFloorName(entity);
						if (!exportSettings.SelectFloorNames.Contains(exportEntityBaseFloorName))
						{
							return false;
						}
						break;
					}
				case RevitExportSettings.SelectTypes.Viewport:
					if (!entity.IsEnableExport(revitExportSettings.SelectViewport))
					{
						return false;
					}
					break;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected virtual bool FindExportEntitiesFilterEntityType(Entity entity)
		{
			RevitExportSettingsForRebroLinkFile revitExportSettingsForRebroLinkFile = exportSettings as RevitExportSettingsForRebroLinkFile;
			if (revitExportSettingsForRebroLinkFile == null)
			{
				return false;
			}
			switch (entity.EntityCategoryType)
			{
				case EntityCategoryType.General3D:
					if (!revitExportSettingsForRebroLinkFile.DebugEnable3DGeneral)
					{
						return false;
					}
					break;
				case EntityCategoryType.Steel:
					if (!revitExportSettingsForRebroLinkFile.EnableSteel)
					{
						return false;
					}
					break;
				case EntityCategoryType.Architecture:
					{
						string entityType = entity.EntityType;
						const string q_ArchitectureTarget_InsertFullClassName = "Architecture.Insert.Insert";
						if (entityType == q_ArchitectureTarget_InsertFullClassName)
						{
							return false;
						}
						const string q_ArchitectureTarget_BeamPenetrationAreaFullClassName = "Architecture.BeamPenetrationArea.BeamPenetrationArea";
						if (entityType == q_ArchitectureTarget_BeamPenetrationAreaFullClassName)
						{
							return false;
						}
						if (!revitExportSettingsForRebroLinkFile.EnableSleeve)
						{
							return false;
						}
						break;
					}
				case EntityCategoryType.Pipe:
					if (!revitExportSettingsForRebroLinkFile.EnablePipe)
					{
						return false;
					}
					break;
				case EntityCategoryType.Duct:
					if (typeof(Diffuser) == entity.GetType())
					{
						if (!revitExportSettingsForRebroLinkFile.EnableDiffuser)
						{
							return false;
						}
					}
					else
					{
						if (!revitExportSettingsForRebroLinkFile.EnableDuct)
						{
							return false;
						}
					}
					break;
				case EntityCategoryType.Machine:
					if (!revitExportSettingsForRebroLinkFile.EnableMachine)
					{
						return false;
					}
					break;
				case EntityCategoryType.Electric:
					if (!revitExportSettingsForRebroLinkFile.EnableElectric)
					{
						return false;
					}
					break;
				case EntityCategoryType.Space:
					{
						Zone zone = entity as Zone;
						if (zone.IsRoom)
						{
							if (!revitExportSettingsForRebroLinkFile.EnableRoom)
							{
								return false;
							}
						}
						else
						{
							if (!revitExportSettingsForRebroLinkFile.EnableZone)
							{
								return false;
							}
						}
						break;
					}
				default:
					return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool CreateExportFile(RevitExportFile exportFile, IRevitExportSettingsExPanel exSettingPanel, IRevitExportSettingsExDebugPanel exSettingDebugPanel, ref bool canceled, ref int exportEntitiesCount)
		{
			canceled = false;
			RevitExportSettingsDialog revitExportSettingsDialog = new RevitExportSettingsDialog(Application.Debug);
			if (exSettingPanel != null)
			{
				revitExportSettingsDialog.AddExSettingPanel(this, exSettingPanel);
			}
			if (exSettingDebugPanel != null)
			{
				revitExportSettingsDialog.AddExDebugSettingPanel(exSettingDebugPanel);
			}
			revitExportSettingsDialog.SetSettings(exportSettings);

			if (!string.IsNullOrEmpty(this.cloudFileNameForDialogDisplay))
			{
				var fileName = this.cloudFileNameForDialogDisplay;
				revitExportSettingsDialog.SetFileNameLabel(fileName + Path.GetExtension(this.exportSettings.FileName));
			}

			if (!object.Equals(Application.ModalDialog.Show(revitExportSettingsDialog), System.Windows.Forms.DialogResult.OK))
			{
				revitExportSettingsDialog.GetSettings(exportSettings);
				exportSettings.UpdateParameters();
				exportSettings.UpdateDebugParameters();
				return false;
			}
			revitExportSettingsDialog.GetSettings(exportSettings);
			exportSettings.UpdateParameters();
			exportEntitiesCount = 0;
			Dictionary<uint, DbEntities> dictionary = new Dictionary<uint, DbEntities>();
			// Key 0 holds the host database. External databases are keyed by their setting item
			// ID, which is later used to find their base point.
			dictionary[0u] = base.FindEntities(new FindEntitiesCallback(FindExportEntitiesCallback));
			exportEntitiesCount = dictionary[0u].Count + exportEntitiesCount;
			if (exportSettings.EnableExternal)
			{
				IEnumerator enumerator = base.ExternalReferenceDatabases.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ExternalReferenceDatabases.Item item = (ExternalReferenceDatabases.Item)enumerator.Current;
						Database database = item.Database;
						uint iD = item.SettingItem.ID;
						dictionary[iD] = database.FindEntities(new FindEntitiesCallback(FindExportEntitiesCallback));
						exportEntitiesCount = dictionary[item.SettingItem.ID].Count + exportEntitiesCount;
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			Application.ProgressBar.Start(true, "出力要素の収集", 0, exportEntitiesCount, 1, 1);
			// Must be filled before any AddElement call, because FindExportPartsCache scans this
			// collection.
			exportPartsCaches = base.FindEntities(typeof(RevitExportPartsCache));
			RevitExportContents revitExportContents = new RevitExportContents(this, exportSettings);
			int id = 0;
			IEnumerator enumerator2 = exportSettings.GetFloorHeightSetting().GetEnumerator();
			try
			{
				while (enumerator2.MoveNext())
				{
					FloorHeightSetting.FloorData floorData = (FloorHeightSetting.FloorData)enumerator2.Current;
					RevitLevel revitLevel = new RevitLevel();
					// Levels are numbered from 1 in floor order. A repeated floor name maps to the
					// later level's ID.
					id = revitExportContents.Contents.Levels.Count + 1;
					revitLevel.ID = id;
					revitLevel.Name = floorData.Name;
					revitLevel.Elevation = floorData.Height;
					revitExportContents.Contents.Levels[revitLevel.ID] = revitLevel;
					revitExportContents.LevelsDictionary[floorData.Name] = revitLevel.ID;
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator2 as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			// Bounds cover the base points of every collected entity except architectural base
			// lines. The first such entity seeds all six values, and with none they all stay 0.
			double minX = 0.0;
			double minY = 0.0;
			double maxX = 0.0;
			double minZ = 0.0;
			double maxY = 0.0;
			double maxZ = 0.0;
			bool hasBounds = false;
			foreach (uint externalID in dictionary.Keys)
			{
				foreach (DbEntity dbEntity in dictionary[externalID])
				{
					revitExportContents.AddMEPFamily(dbEntity);
					Entity entity = dbEntity as Entity;
					if (entity != null && !typeof(ArchiBaseLine).IsInstanceOfType(dbEntity) && !typeof(ArchiBaseLineArc).IsInstanceOfType(dbEntity))
					{
						if (hasBounds)
						{
							if (minX > entity.BasePoint.X)
							{
								minX = entity.BasePoint.X;
							}
							if (maxX < entity.BasePoint.X)
							{
								maxX = entity.BasePoint.X;
							}
							if (minY > entity.BasePoint.Y)
							{
								minY = entity.BasePoint.Y;
							}
							if (maxY < entity.BasePoint.Y)
							{
								maxY = entity.BasePoint.Y;
							}
							if (minZ > entity.BasePoint.Z)
							{
								minZ = entity.BasePoint.Z;
							}
							if (maxZ < entity.BasePoint.Z)
							{
								maxZ = entity.BasePoint.Z;
							}
						}
						else
						{
							minX = entity.BasePoint.X;
							maxX = entity.BasePoint.X;
							minY = entity.BasePoint.Y;
							maxY = entity.BasePoint.Y;
							minZ = entity.BasePoint.Z;
							maxZ = entity.BasePoint.Z;
							hasBounds = true;
						}
					}
				}
			}
			double roundedMinX = Calc.RoundUp(minX / 1000.0, 0) * 1000.0;
			double roundedMinY = Calc.RoundUp(minY / 1000.0, 0) * 1000.0;
			double roundedMinZ = Calc.RoundUp(minZ / 1000.0, 0) * 1000.0;
			double roundedMaxX = Calc.RoundUp(maxX / 1000.0, 0) * 1000.0;
			double roundedMaxY = Calc.RoundUp(maxY / 1000.0, 0) * 1000.0;
			double roundedMaxZ = Calc.RoundUp(maxZ / 1000.0, 0) * 1000.0;
			Box box = default(Box);
			// The center uses the lower Z, not the middle. Rounded bounds X 0–10000, Y 0–6000 and
			// Z 0–3000 give center (5000, 3000, 0), Width 10000, Height 6000 and Depth 3000.
			Point center = new Point((roundedMaxX + roundedMinX) * 0.5, (roundedMaxY + roundedMinY) * 0.5, roundedMinZ);
			box.Center = center;
			box.Width = roundedMaxX - roundedMinX;
			box.Height = roundedMaxY - roundedMinY;
			box.Depth = roundedMaxZ - roundedMinZ;
			Point xVector = Point.XVector;
			box.Vector = xVector;
			Point zVector = Point.ZVector;
			box.Normal = zVector;
			foreach (uint exportExternalID in dictionary.Keys)
			{
				// Elements from an external database are moved by its setting base point when that
				// point is non-empty. Host elements are never moved.
				Point empty = Point.Empty;
				ExternalReferenceDatabases.Item item2 = base.ExternalReferenceDatabases.Find(exportExternalID);
				if (item2 != null && !item2.SettingItem.BasePoint.IsEmpty())
				{
					empty = item2.SettingItem.BasePoint;
				}
				DbEntities dbEntities = dictionary[exportExternalID];
				using (List<uint>.Enumerator enumerator3 = this.CreateExportOrder(dbEntities).GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						uint entityID = enumerator3.Current;
						DbEntity dbEntity2 = dbEntities[entityID];
						// A true result from PerformStep means the user cancelled. That stops both
						// loops and skips the linkage steps and AddContents.
						if (Application.ProgressBar.PerformStep())
						{
							canceled = true;
							break;
						}
						RevitElement revitElement = revitExportContents.AddElement(dbEntity2, box);
						if (revitElement != null && exportExternalID != 0u && !empty.IsEmpty())
						{
							revitElement.Move(empty);
						}
					}
				}
				if (canceled)
				{
					break;
				}
				// Linkages are built only after every element of this database exists, because
				// both ends are looked up in ConnectorsDictionary.
				foreach (DbEntity ent in dbEntities)
				{
					this.CreateConnectorLinkages(revitExportContents, ent);
				}
			}
			if (!canceled)
			{
				// Runs once after all databases, because it follows linkages across route
				// elements.
				this.ReviseConnectorLinkages(revitExportContents);
				exportFile.AddContents(revitExportContents);
			}
			Application.ProgressBar.End(true);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool CreateExportFile(RevitExportFile exportFile, ref bool canceled, ref int exportEntitiesCount)
		{
			return CreateExportFile(exportFile, null, null, ref canceled, ref exportEntitiesCount);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool SaveFile(string filename)
		{
			// Counts the exported entities; a count of 0 still writes a file and shows a notice.
			int value = 0;
			// The temporary folder is the working area for RevitExportFile and is deleted
			// afterwards, whether or not anything was saved.
			string text = Application.Temporary.CreateFolder();
			RevitExportFile revitExportFile = new RevitExportFile(text);
			bool canceled = false;
			if (CreateExportFile(revitExportFile, ref canceled, ref value) && !canceled)
			{
				// Writes only when the dialog was confirmed and the run was not cancelled.
				// SaveFile returns true in every case.
				revitExportFile.Save(filename, (uint)exportSettings.FileFormatVersion);
				if (value == 0)
				{
					string caption = Name;
					string message = "保存する要素が存在しません。\n空のレブロリンクファイルを出力しました。";
					Application.MessageBox.ShowInformation(message, caption);
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				Application.Temporary.DeleteFolder(text);
			}
			return true;
		}

		/// <summary>
		/// For each port of a facility entity, finds the node on that side and records a linkage
		/// from this entity's connector to the matching connector of the entity beyond. Connector
		/// keys are "externalID.nodeID.portNo", for example "0.15.2".
		/// </summary>
		private void CreateConnectorLinkages(RevitExportContents exportContents, DbEntity ent)
		{
			RevitConnector revitConnector = null;
			RevitConnector revitConnector2 = null;
			FacilityEntity facilityEntity = ent as FacilityEntity;
			if (facilityEntity == null || facilityEntity.ChainedItems == null)
			{
				return;
			}
			ContainerNode containerNode = facilityEntity.GetContainerNode();
			if (containerNode == null)
			{
				return;
			}
			foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values)
			{
				ContainerNode nodeOfPortNoSide = containerNode.GetNodeOfPortNoSide(chainedItem.No);
				if (nodeOfPortNoSide != null)
				{
					// A neighbor with no entity, or one that is an ElRack joint of the no-draw S
					// type, is passed through. It must have exactly one branch, and the far node
					// is the node on its other side.
					bool linkBeyond = nodeOfPortNoSide.ID == 0u;
					if (!linkBeyond)
					{
						FacilityEntity facilityEntity2 = FindEntity(ent.ExternalID, nodeOfPortNoSide.ID) as FacilityEntity;
						if (facilityEntity2 != null)
						{
							linkBeyond = (linkBeyond || facilityEntity2.PartsID.IsElRackJointNoDrawSType());
						}
					}
					ContainerNode containerNode2 = containerNode;
					if (linkBeyond)
					{
						// When passing through, the far entity's port has to face the intermediate
						// node, not this entity's node.
						containerNode2 = nodeOfPortNoSide;
						if (nodeOfPortNoSide.BranchNodeCount != 1)
						{
							continue;
						}
						if (nodeOfPortNoSide.IsParent(containerNode))
						{
							nodeOfPortNoSide = nodeOfPortNoSide.get_Branch(0);
						}
						else
						{
							if (!nodeOfPortNoSide.IsBranch(containerNode))
							{
								continue;
							}
							nodeOfPortNoSide = nodeOfPortNoSide.Parent;
						}
						if (nodeOfPortNoSide == null)
						{
							continue;
						}
					}
					revitConnector = null;
					short portNo = chainedItem.No;
					uint iD = containerNode.ID;
					uint externalID = ent.ExternalID;
					const string keySeparator = ".";
					if (exportContents.ConnectorsDictionary.TryGetValue(externalID.ToString() + keySeparator + iD.ToString() + keySeparator + portNo.ToString(), out revitConnector))
					{
						FacilityEntity facilityEntity3 = FindEntity(ent.ExternalID, nodeOfPortNoSide.ID) as FacilityEntity;
						if (facilityEntity3 != null && facilityEntity3.ChainedItems != null)
						{
							short nextPortNo = 0;
							foreach (ChainedItem current2 in facilityEntity3.ChainedItems.Values)
							{
								if (nodeOfPortNoSide.GetNodeOfPortNoSide(current2.No) == containerNode2)
								{
									nextPortNo = current2.No;
									break;
								}
							}
							// No facing port means the connection may be a wedge on a route. The
							// i-th wedge in the route's wedge list has port -(i+1), so the second
							// wedge uses -2.
							if (nextPortNo == 0)
							{
								if (!facilityEntity3.IsRoute())
								{
									continue;
								}
								List<ChainedItem> list = new List<ChainedItem>();
								List<FacilityEntity> wedgeEntityList = new List<FacilityEntity>();
								int wedgeEntities = GetWedgeEntities(facilityEntity3, list, wedgeEntityList);
								int wedgePortNo = -1;
								for (int i = 0; i < wedgeEntities; i++)
								{
									if (wedgeEntityList[i] == facilityEntity)
									{
										nextPortNo = (short)wedgePortNo;
										break;
									}
									wedgePortNo--;
								}
								if (nextPortNo == 0)
								{
									continue;
								}
							}
							revitConnector2 = null;
							uint id = facilityEntity3.ID;
							uint externalID2 = ent.ExternalID;
							if (exportContents.ConnectorsDictionary.TryGetValue(externalID2.ToString() + keySeparator + id.ToString() + keySeparator + nextPortNo.ToString(), out revitConnector2))
							{
								int elementID = exportContents.ConvertToElementID((int)ent.ExternalID, (int)containerNode.ID);
								int elementID2 = exportContents.ConvertToElementID((int)ent.ExternalID, (int)nodeOfPortNoSide.ID);
								RevitConnectorLinkage revitConnectorLinkage = new RevitConnectorLinkage();
								revitConnectorLinkage.ElementID = elementID;
								revitConnectorLinkage.ConnectorID = revitConnector.ID;
								revitConnectorLinkage.NextElementID = elementID2;
								revitConnectorLinkage.NextConnectorID = revitConnector2.ID;
								string connectorID = revitConnectorLinkage.ConnectorID;
								// Keyed by this entity's connector ID.
								exportContents.Contents.ConnectorLinkages.Add(connectorID, revitConnectorLinkage);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Redirects every linkage that ends on a zero route element to whatever that route's
		/// opposite connector links to, then removes the zero route elements. Example: A links to
		/// route R's start connector and R's end connector links to B, so A is redirected to B. A
		/// redirect happens only when a linkage keyed by the reached connector exists.
		/// </summary>
		private void ReviseConnectorLinkages(RevitExportContents exportContents)
		{
			RevitConnectorLinkage revitConnectorLinkage = null;
			RevitConnectorLinkage revitConnectorLinkage2 = null;
			foreach (RevitConnectorLinkage revitConnectorLinkage3 in exportContents.Contents.ConnectorLinkages.Values)
			{
				int nextElementID = revitConnectorLinkage3.NextElementID;
				RevitMEPRouteInstance revitMEPRouteInstance = exportContents.Contents.Elements[nextElementID] as RevitMEPRouteInstance;
				if (revitMEPRouteInstance != null && exportContents.ContainsZeroRouteElements(revitMEPRouteInstance.ID))
				{
					revitConnectorLinkage2 = null;
					string connectorID = revitConnectorLinkage3.NextConnectorID;
					if (exportContents.Contents.ConnectorLinkages.TryGetValue(connectorID, out revitConnectorLinkage2))
					{
						connectorID = revitConnectorLinkage3.NextConnectorID;
						if (revitMEPRouteInstance.ConnectorS.ID == connectorID)
						{
							revitConnectorLinkage = null;
							string key = revitMEPRouteInstance.ConnectorE.ID;
							if (exportContents.Contents.ConnectorLinkages.TryGetValue(key, out revitConnectorLinkage))
							{
								revitConnectorLinkage3.NextConnectorID = revitConnectorLinkage.NextConnectorID;
								revitConnectorLinkage3.NextElementID = revitConnectorLinkage.NextElementID;
							}
						}
						else
						{
							connectorID = revitConnectorLinkage3.NextConnectorID;
							if (revitMEPRouteInstance.ConnectorE.ID == connectorID)
							{
								revitConnectorLinkage = null;
								string key2 = revitMEPRouteInstance.ConnectorS.ID;
								if (exportContents.Contents.ConnectorLinkages.TryGetValue(key2, out revitConnectorLinkage))
								{
									revitConnectorLinkage3.NextConnectorID = revitConnectorLinkage.NextConnectorID;
									revitConnectorLinkage3.NextElementID = revitConnectorLinkage.NextElementID;
								}
							}
						}
					}
				}
			}
			exportContents.RemoveZeroRouteElements();
		}

		/// <summary>
		/// Adds one closed polyline with pen 1 from the points and puts it on the named layer.
		/// Nothing is grouped.
		/// </summary>
		public void OutputDebugGeometry(PointArray points, string layerName)
		{
			DbEntities dbEntities = new DbEntities();
			Polyline polyline = new Polyline();
			polyline.Points.Add(points);
			polyline.PenColor = 1;
			polyline.Closed = true;
			dbEntities.Add(base.CreateEntitiesPrimitiveBase(polyline));
			IEnumerator enumerator = dbEntities.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Entity entity = (Entity)enumerator.Current;
					entity.LayerID = base.GetLayerID(layerName);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Draws each face of a polygon mesh as a closed outer loop with pen 1 and closed inner
		/// loops with pen 5. All loops go on the DEBUG_FaceEdgeLoop layer and are grouped per face.
		/// Other geometry types are ignored.
		/// </summary>
		public void OutputDebugGeometry(RebroLinkForRevit.Geometries.RevitGeometry geometry)
		{
			RebroLinkForRevit.Geometries.RevitPolygonMesh revitPolygonMesh = geometry as RebroLinkForRevit.Geometries.RevitPolygonMesh;
			if (revitPolygonMesh != null)
			{
				using (List<RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh>.Enumerator enumerator = revitPolygonMesh.Meshes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh mesh = enumerator.Current;
						foreach (RebroLinkForRevit.Geometries.RevitPolygonMesh.Mesh.Face face in mesh.Faces)
						{
							DbEntities dbEntities = new DbEntities();
							Polyline polyline = new Polyline();
							IEnumerator enumerator3 = face.GetEnumerator();
							try
							{
								while (enumerator3.MoveNext())
								{
									int value = (int)enumerator3.Current;
									Point value2 = mesh.Vertexs[value];
									polyline.Points.Add(value2);
								}
							}
							finally
							{
								IDisposable disposable = enumerator3 as IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
							polyline.PenColor = 1;
							polyline.Closed = true;
							dbEntities.Add(base.CreateEntitiesPrimitiveBase(polyline));
							int i = 0;
							while (i < face.CountOfInside)
							{
								Polyline polyline2 = new Polyline();
								IEnumerator<int> enumerator4 = face.GetIndexesOfInside(i).GetEnumerator();
								while (enumerator4.MoveNext())
								{
									int current2 = enumerator4.Current;
									Point point = mesh.Vertexs[current2];
									polyline2.Points.Add(point);
								}
								polyline2.Closed = true;
								polyline2.PenColor = 5;
								dbEntities.Add(base.CreateEntitiesPrimitiveBase(polyline2));
								i++;
							}
							foreach (Entity entity in dbEntities)
							{
								entity.LayerID = base.GetLayerID("DEBUG_FaceEdgeLoop");
							}
							base.Grouping(dbEntities);
						}
					}
				}
			}
		}

		/// <summary>
		/// Empty here; derived commands can override it.
		/// </summary>
		public virtual void AddElementExFunc(Entity entity, RevitElement revitElement, DivideSetting divideSetting)
		{
		}

		/// <summary>
		/// Created in OnInitialize and shared by every later step.
		/// </summary>
		protected RevitExportSettings exportSettings;

		/// <summary>
		/// Filled by CreateExportFile; FindExportPartsCache appends new caches.
		/// </summary>
		private DbEntities exportPartsCaches;

		private Dictionary<EntityKey, AggregateData> cacheAggregateDatas;
		/// <summary>
		/// Set only from the third command argument.
		/// </summary>
		private string cloudFileNameForDialogDisplay;
	}
}
