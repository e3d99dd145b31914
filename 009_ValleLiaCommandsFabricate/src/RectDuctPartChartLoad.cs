/*
 * Builds rectangular-duct part chart layouts from files in a temporary folder. OnInitialize stores
 * the folder path and mode, and OnStart runs CreateChart, then saves and purges unless it is
 * adding to another document. CreateChart loads the attribute XML and the imported chart entities,
 * and CreateChart_Main walks the document's sorted numbering keys, filling template block slots
 * across new layouts. Each block gets copied part entities on its own layers, wedge figures, a
 * rotation, fitted and scaled viewports, and filled-in texts. A shared dictionary of visible layer
 * IDs per viewport, filled before the build and overwritten per block, drives the final layer
 * masks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Layer = ValleLia.Drawing.Layer;
using Layout = ValleLia.Entities.Drawing.Layout;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 部品表レイアウト挿入のクラス
	/// </summary>
	public class RectDuctPartChartLoad : ChartLoadCommand
	{
		/// <summary>
		/// Base offset of 200; the constant below is derived from it.
		/// </summary>
		private const double MeasureTextOffsetBase = 200.0;
		/// <summary>
		/// Derived from the base so the two stay in step: 200 * 2 = 400.
		/// </summary>
		private const double MeasureTextOffsetTwice = MeasureTextOffsetBase * 2;
		/// <summary>
		/// Set only by OnInitialize; when true, OnStart skips the save and purge commands.
		/// </summary>
		private bool isAddForeignDocumentMode;

		/// <summary>
		/// 一時フォルダのパス
		/// </summary>
		string temporaryPath;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RectDuctPartChartLoad()
		{
		}

		/// <summary>
		/// 起動時の初期化を行う仮想関数
		/// </summary>
		/// <param name="cmd">起動時に引き渡されたコマンドの配列</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">起動時に引き渡された選択エンティティ</param>
		/// <returns>初期化が成功した場合はTrue</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 他ドキュメント追加モードの判定を行う
			if (cmd.Length >= 4 && cmd[3] == "AddForeignDocument")
			{
				// The fourth command word selects this mode; with three or fewer words the flag
				// stays false.
				this.isAddForeignDocumentMode = true;
			}
			// 一時フォルダのパス
			this.temporaryPath = args[1];
			return true;
		}

		/// <summary>
		/// コマンドを実行するステート
		/// </summary>
		public override void OnStart()
		{
			// 図面の作成
			this.CreateChart();

			// 図面の保存と不要データの削除
			if (this.isAddForeignDocumentMode == false)
			{
				// The result of CreateChart is ignored, so save and purge still run after a failed
				// load.
				string command = "Doc.SaveDocument";
				ValleLia.Application.MainForm.OnCommand(command);
				command = "Doc.Purge";
				ValleLia.Application.MainForm.OnCommand(command);
			}
			this.CommandEnd();
		}

		/// <summary>
		/// コマンドを終了するステート
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// 図面の作成
		/// </summary>
		/// <returns>作成にも成功した場合はtrue</returns>
		bool CreateChart()
		{
			// Both input files live directly in the temporary folder, joined with a backslash
			// separator.
			var attributeFilePath = this.temporaryPath + "\\ChartAttribute.xml";
			var chartCreateDocument = new RectDuctPartChartCreateDocument();
			if (chartCreateDocument.LoadFromXml(attributeFilePath) == false)
			{
				// On a load failure nothing has been imported yet, and the temporary folder is
				// left in place.
				GC.KeepAlive(this);
				return false;
			}
			// Filled by the import; it maps the IDs stored in the attribute data to the IDs the
			// imported entities received here.
			ReplacedInformation firstReplacedInfo = null;

			// 図面のレイアウトに図形を読み込む
			var chartReb = this.temporaryPath + "\\ChartFile.reb";
			DbEntities chartEntities = this.ImportChartEntities(chartReb, ref firstReplacedInfo);

			// レイアウトの作成
			uint templateLayoutID = this.GetTemplateLayoutID();
			// Records, for each viewport outside the template layout, the layers it currently
			// shows, so the masks can be rebuilt after new layers are created.
			// CreateChart_BlockView overwrites the entries for block viewports with their block
			// layers.
			var creatingShowLayerIDsByViewport = new Dictionary<uint, UInt32Collection>();
			foreach (ValleLia.Drawing.Viewport vp in this.Viewports.Values)
			{
				var viewport = this.FindEntity(vp.ViewportID) as Viewport;
				if (viewport != null && viewport.LayoutID != templateLayoutID)
				{
					var showLayerIDs = new UInt32Collection();
					Mask layerMask = viewport.LayerMask;
					foreach (Layer layer in this.Layers.LayerCollection)
					{
						if (layerMask.get_Display(layer.ID) == true)
						{
							showLayerIDs.Add(layer.ID);
						}
					}
					creatingShowLayerIDsByViewport[vp.ViewportID] = showLayerIDs;
				}
			}

			// Returns the ID of the first layout created, which is reselected at the end.
			uint originalLayoutID = this.CreateChart_Main(chartCreateDocument, firstReplacedInfo, creatingShowLayerIDsByViewport);

			uint textLayerID = this.GetTextLayerID();
			uint measureLayerID = this.GetMeasureLayerID();
			// Rebuild every recorded viewport mask. A layer is shown if it is in the saved set, or
			// if it is the text or dimension layer. For example, with saved {5, 7}, text layer 3
			// and dimension layer 4, layers 3, 4, 5 and 7 are shown and all others are hidden.
			foreach (uint viewportID in creatingShowLayerIDsByViewport.Keys)
			{
				var viewport = this.FindEntity(viewportID) as Viewport;
				if (viewport != null)
				{
					UInt32Collection showLayerIDs = creatingShowLayerIDsByViewport[viewportID];
					var layerMask = viewport.LayerMask;
					foreach (Layer layer in this.Layers.LayerCollection)
					{
						bool display = false;
						if (showLayerIDs.Contains(layer.ID) == false)
						{
							uint layerID = layer.ID;
							if (layerID != textLayerID && layerID != measureLayerID)
							{
								display = false;
							}
							else
							{
								display = true;
							}
						}
						else
						{
							display = true;
						}
						layerMask.set_Display(layer.ID, display);
					}
					// The mask is assigned back, so the edited copy takes effect on the viewport.
					viewport.LayerMask = layerMask;
				}
			}

			// タブ非表示、フィットによって ChartTemplate にある文字などが変化するので
			// ChartTemplate にあった図形の削除。
			var chartTemplateEntities = new DbEntities();
			// Imported facility entities are the template originals. Their copies on block layers
			// remain, so only the sources are removed.
			foreach (DbEntity entity in chartEntities)
			{
				if (entity is FacilityEntity)
				{
					chartTemplateEntities.Add(entity);
				}
			}
			foreach (DbEntity entity in this.get_Entities(typeof(Text)))
			{
				// Texts whose format was never filled by the text passes have an empty
				// StringFormat and are removed as leftovers.
				if (entity is Text && string.IsNullOrEmpty(((Text)entity).StringFormat))
				{
					chartTemplateEntities.Add(entity);
				}
			}
			this.DeleteEntities(chartTemplateEntities);

			// The template layout stays in the document but its tab is hidden. Entities are
			// flushed before the first created layout is selected.
			Layout layout = this.GetTemplateLayout();
			layout.TabHide = true;
			this.FlushUpdateEntities();
			this.SelectLayout(originalLayoutID);

			// When the debug flag is set, the input files are kept for inspection.
			if (ValleLia.Application.get_Debug("FabricateTemporarySave") == false)
			{
				ValleLia.Application.Temporary.DeleteFolder(this.temporaryPath);
			}
			GC.KeepAlive(this);
			return true;
		}

		uint CreateChart_Main(RectDuctPartChartCreateDocument chartCreateDocument, ReplacedInformation firstReplacedInfo, Dictionary<uint, UInt32Collection> showLayerIDsByViewport)
		{
			// Despite its name, this holds the first nonzero ID. Only calls that open a new layout
			// return nonzero, so it ends as the first layout created, or 0 if there are no keys.
			uint lastChartLayoutID = 0;
			ChartLoadLayoutInfo chartLayoutInfo = null;
			int chartBlockSubIndex = 0;
			foreach (var numberingKey in chartCreateDocument.SortedKeys)
			{
				// chartLayoutInfo and chartBlockSubIndex carry the current layout and the next
				// free block slot from one key to the next.
				var chartLayoutID = this.CreateChart_MainCore(chartCreateDocument, firstReplacedInfo, numberingKey, ref chartLayoutInfo, ref chartBlockSubIndex, showLayerIDsByViewport);
				lastChartLayoutID = (lastChartLayoutID != 0 ? lastChartLayoutID : chartLayoutID);
			}
			GC.KeepAlive(this);
			return lastChartLayoutID;
		}

		uint CreateChart_MainCore(
			RectDuctPartChartCreateDocument chartCreateDocument,
			ReplacedInformation firstReplacedInfo,
			NumberingKey numberingKey,
			ref ChartLoadLayoutInfo chartLayoutInfo,
			ref int chartBlockSubIndex,
			Dictionary<uint, UInt32Collection> showLayerIDsByViewport
		)
		{
			// Stays 0 when the key goes into an already open layout.
			uint chartLayoutID = 0;
			// A new layout is copied from the template when none is open. Its name is the key's
			// name and number, and slot counting restarts at 0.
			if (chartLayoutInfo == null)
			{
				string layoutName = numberingKey.NameAndNumber;
				chartLayoutID = this.AddNewLayoutFromTemplate(layoutName, numberingKey.Name);
				chartLayoutInfo = new ChartLoadLayoutInfo(this.Database, chartLayoutID);
				chartBlockSubIndex = 0;
			}
			int index = chartBlockSubIndex;
			// Precondition: the template layout must have at least one block slot, or this index
			// is out of range.
			var chartBlockInfo = chartLayoutInfo.BlockInfos[index];

			this.CreateChart_BlockView(numberingKey, chartCreateDocument[numberingKey], chartBlockInfo, firstReplacedInfo, showLayerIDsByViewport);
			// Document-level texts are rewritten for every block placed in the layout, from the
			// same document values.
			this.CreateChart_DocumentChartText(numberingKey, chartCreateDocument, chartLayoutInfo);
			this.CreateChart_BlockChartText(numberingKey, chartCreateDocument[numberingKey], chartBlockInfo);

			// Once the slots are used up, the layout is closed so the next key opens a new one.
			// For example, with 3 slots and 7 keys, keys 1, 4 and 7 open layouts, and the last
			// layout uses one slot.
			chartBlockSubIndex++;
			if (chartBlockSubIndex >= chartLayoutInfo.BlockInfos.Count)
			{
				chartBlockSubIndex = 0;
				chartLayoutInfo = null;
			}
			GC.KeepAlive(this);
			return chartLayoutID;
		}

		void CreateChart_DocumentChartText(NumberingKey numberingKey, ChartCreateDocument chartCreateDocument, ChartLoadLayoutInfo chartLayoutInfo)
		{
			RectDuctPartChartCreateDocument documentW = (RectDuctPartChartCreateDocument)chartCreateDocument;
			foreach (string textKey in chartLayoutInfo.LayoutTexts.Keys)
			{
				foreach (uint entityID in chartLayoutInfo.LayoutTexts[textKey])
				{
					var text = this.FindEntity(entityID) as Text;
					if (text == null)
					{
						continue;
					}

					string s = "";
					// Texts whose key is not recognised keep their existing format, which
					// CreateChart later deletes if it is empty.
					if (CreateChart_TryGetDocumentText(textKey, documentW, ref s) == true)
					{
						text.StringFormat = s;
					}
				}
			}
			GC.KeepAlive(this);
		}

		void CreateChart_BlockChartText(NumberingKey numberingKey, ChartCreateBlock chartCreateBlock, ChartLoadBlockInfo chartBlockInfo)
		{
			RectDuctPartChartCreateBlock blockW = (RectDuctPartChartCreateBlock)chartCreateBlock;
			foreach (string textKey in chartBlockInfo.BlockTexts.Keys)
			{
				foreach (uint entityID in chartBlockInfo.BlockTexts[textKey])
				{
					var text = this.FindEntity(entityID) as Text;
					if (text == null)
					{
						continue;
					}

					string s = "";
					// As for document texts, a false result leaves the text unchanged.
					if (CreateChart_TryGetBlockText(textKey, blockW, ref s) == true)
					{
						text.StringFormat = s;
					}
				}
			}
			GC.KeepAlive(this);
		}

		bool CreateChart_TryGetDocumentText(string textKey, RectDuctPartChartCreateDocument chartCreateDocument, ref string getText)
		{
			// Returns false only for unrecognised keys, and getText is then left unchanged.
			// Recognised property keys with no value yield an empty string but still return true.
			bool exist = true;
			string valueName = null;
			string[] names = null;
			string value = null;
			switch (textKey)
			{
				case "**図面名":
					getText = chartCreateDocument.DocumentName;
					break;
				case "**日付":
					DateTime dt = chartCreateDocument.CreateDateTime;
					// Year, month and day are written with Japanese suffixes and without zero
					// padding.
					getText = dt.ToString("yyyy年M月d日");
					break;
				default:
					// Keys with three leading asterisks are attribute lookups. The exact
					// two-asterisk keys above are matched first.
					if (textKey.StartsWith("***"))
					{
						valueName = null;
						if (chartCreateDocument.TryGetAttributeValue(textKey, ref valueName) == true)
						{
							getText = valueName;
						}
						else
						{
							exist = false;
						}
					}
					else
					{
						names = null;
						// Keys that TemplateUtility does not parse as a property name format are
						// treated as unknown.
						if (TemplateUtility.TryGetPropertyNameFormat(textKey, ref names) == true)
						{
							value = null;
							if (chartCreateDocument.TryGetPropertyValue(textKey, ref value) == true)
							{
								getText = value;
							}
							else
							{
								getText = "";
							}
						}
						else
						{
							exist = false;
						}
					}
					break;
			}
			GC.KeepAlive(this);
			return exist;
		}

		bool CreateChart_TryGetBlockText(string textKey, RectDuctPartChartCreateBlock chartCreateBlock, ref string getText)
		{
			RectDuctPartChartCreateItem item;
			bool exist = true;
			// System name and number come from the block key; every other key reads from the
			// block's items.
			switch (textKey)
			{
				case "**系統名":
					getText = chartCreateBlock.BlockKey.Name;
					break;
				case "**系統番号":
					getText = chartCreateBlock.BlockKey.Number.ToString();
					break;
				default:
					// An empty block cannot supply item values, so every item key reports as
					// missing.
					if (chartCreateBlock.ItemCount == 0)
					{
						exist = false;
						break;
					}
					// Only the first item is used, even when the block holds several.
					item = (RectDuctPartChartCreateItem)chartCreateBlock[0];

					switch (textKey)
					{
						case "**個数"://個数
							getText = item.Count.ToString();
							break;
						case "**名称":// 部品名称
							getText = item.Name;
							break;
						case "**サイズ"://サイズテキスト
							getText = item.SizeText;
							break;
						case "**基準フロア"://基準フロア
							getText = item.BaseFloorName;
							break;
						case "**用途"://用途
							getText = item.PurposeName;
							break;
						case "**仕様"://仕様
							getText = item.Pressure;
							break;
						case "**工法"://工法
							getText = item.Method;
							break;
						case "**材質"://材質
							getText = item.Material;
							break;
						case "**板厚"://厚さ
							{
								double thickness = item.Thickness;
								string thicknessUnit = "mm";
								// The double is formatted with the current culture and "mm" is
								// appended, so a thickness of 0.8 gives "0.8mm".
								getText = thickness.ToString() + thicknessUnit;
							}
							break;
						case "**フランジサイズ"://フランジサイズ
							{
								double flangeSize = item.FlangeSize;
								string flangeSizeUnit = "mm";
								getText = flangeSize.ToString() + flangeSizeUnit;
							}
							break;
						default:
							exist = false;
							break;
					}
					break;
			}
			GC.KeepAlive(this);
			return exist;
		}

		void CreateChart_BlockView(NumberingKey numberingKey, ChartCreateBlock chartCreateBlock, ChartLoadBlockInfo chartBlockInfo, ReplacedInformation firstReplacedInfo, Dictionary<uint, UInt32Collection> creatingShowLayerIDsByViewport)
		{
			//--------------------------------
			// ブロックビュー図形と楔図形を置き換える。
			// ある図形を置き換えると他の図形の座標まで変換されるので
			// まずは部品図形を置き換え
			// その後に楔図形を置き換える。
			//--------------------------------
			EntityKeySet blockEntityKeySet = chartCreateBlock.EntityKeySet;

			// Collects the imported entities that belong to this block, using the
			// original-to-imported ID map. Keys that were not imported or are not facility
			// entities are skipped.
			var replacedEntities = new DbEntities();
			foreach (EntityKey blockEntityKey in blockEntityKeySet)
			{
				uint firstInfoKeyID = firstReplacedInfo.GetNewID(blockEntityKey.EntityID);
				if (firstInfoKeyID != 0)
				{
					var newIDEntity = this.FindEntity(firstInfoKeyID) as FacilityEntity;
					if (newIDEntity != null)
					{
						replacedEntities.Add(newIDEntity);
					}
				}
			}

			// Records the original key ID mapped to the final copy ID, by chaining the two maps
			// below. The rotation and viewport fitting use it.
			ReplacedInformation totalReplacedInfo = new ReplacedInformation();
			ReplacedInformation copiedReplacedInfo = null;
			Point basePoint = Point.Empty;

			// 個々にオブジェクトを置き換える = IDが変わるので保持しておく。
			this.DoCopy(replacedEntities, basePoint, null, null, null, ref copiedReplacedInfo);

			// Layerをブロック名で作り直して新しく設定する。
			Dictionary<uint, uint> blockLayerIDByLayerID = new Dictionary<uint, uint>();
			FacilityEntity setLayerEntity = null;

			// ブロック要素に存在した図形のIDの集合
			UInt32Collection existEntityIDsOfBlockEntities = new UInt32Collection();

			// 楔図形
			uint wedgeDebugLayerID = 0;
			foreach (EntityKey blockEntityKey in blockEntityKeySet)
			{
				// Keys whose imported ID or copy ID is 0 have no copy and are skipped.
				uint hashedIndex = firstReplacedInfo.GetNewID(blockEntityKey.EntityID);
				if (hashedIndex == 0)
				{
					continue;
				}
				uint replacedID = copiedReplacedInfo.GetNewID(hashedIndex);
				if (replacedID == 0)
				{
					continue;
				}
				totalReplacedInfo.SetNewID(blockEntityKey.EntityID, replacedID);
				var entity = this.FindEntity(replacedID) as FacilityEntity;
				if (entity != null)
				{
					// The first copied entity found supplies the container that is checked
					// afterwards.
					if (setLayerEntity == null)
					{
						setLayerEntity = entity;
					}

					uint blockLayerID = entity.LayerID;
					// ブロック要素内の脊髄レイヤが存在するか
					if (blockLayerIDByLayerID.TryGetValue(entity.LayerID, out blockLayerID) == false)
					{
						// ブロック用のレイヤを作成する。
						blockLayerID = this.CreateBlockLayer(entity.LayerID, numberingKey);
						// One block layer is created per source layer and then reused, so copies
						// from the same source layer share it.
						blockLayerIDByLayerID[entity.LayerID] = blockLayerID;

						//図形が属するレイヤ=楔図形レイヤでの処理をする
						uint wedgeFigureLayerID = blockLayerID;
						// 最初に作成したブロックレイヤを楔図形のレイヤとする。
						wedgeDebugLayerID = (wedgeDebugLayerID != 0 ? wedgeDebugLayerID : wedgeFigureLayerID);
					}

					entity.LayerID = blockLayerID;
					if (existEntityIDsOfBlockEntities.Contains(entity.ID) == false)
					{
						existEntityIDsOfBlockEntities.Add(entity.ID);
					}
				}
			}

			//エンティティのコンテナに属する図形のレイヤ変更処理
			if (setLayerEntity != null)
			{
				// コンテナがある場合は、コンテナにブロックに埋め込んだ要素が含まれているかのチェック
				Container container = setLayerEntity.GetContainer();
				// Only the container of the first copied entity is examined. Nodes with ID 0 and
				// nodes already in the block are skipped.
				if (container != null)
				{
					foreach (ContainerNode entityNode in container.GetAllNodes())
					{
						if (entityNode.ID != 0 && existEntityIDsOfBlockEntities.Contains(entityNode.ID) == false)
						{
							var entity = this.FindEntity(entityNode.ID) as FacilityEntity;
							if (entity == null)
							{
								continue;
							}
							// コンテナには含まれているがブロックに埋め込んだ要素ではないため
							// 楔図形レイヤに移動させる。
							entity.LayerID = wedgeDebugLayerID;
						}
					}
				}
			}

			//---------------------------------------------
			// 楔図形を作成し図面に配置する。
			//---------------------------------------------
			DbEntities wedgeFigureEntities = new DbEntities();
			// Wedge figures are built from each item's rectangles, circles and cylinders, and each
			// becomes a new entity through CreateEntitiesPrimitiveBase.
			foreach (ChartCreateItem createItem in chartCreateBlock)
			{
				RectDuctPartChartCreateItem item = createItem as RectDuctPartChartCreateItem;
				if (item == null)
				{
					continue;
				}

				// 楔図形の長方形（ホールでのスパイラルダクト用-- 板厚が細いので外周のみから計算）
				foreach (ValleLia.Math.Rectangle rect in item.WedgeRectangleList)
				{
					var primitive = new ValleLia.Primitives.Rectangle();
					primitive.Shape = rect;
					wedgeFigureEntities.Add(this.CreateEntitiesPrimitiveBase(primitive));
				}
				// 楔図形の円（ホールでのスパイラルダクト用-- 板厚が細いので外周のみから計算）
				foreach (ValleLia.Math.Circle circle in item.WedgeCircleList)
				{
					var primitive = new ValleLia.Primitives.Circle();
					primitive.Shape = circle;
					wedgeFigureEntities.Add(this.CreateEntitiesPrimitiveBase(primitive));
				}
				// 楔図形の円柱（フランジでのスパイラルダクト用）
				foreach (ValleLia.Math.Circle circle in item.WedgeCylinderForSpiralList)
				{
					var primitive = new ValleLia.Primitives.Cylinder();
					primitive.ShapeOfLower = circle;
					var thickness = 80;	// yFirebird.mdb Parts の AY 材の板厚の最大値からとって来た値。どう考えても最大値で良い
					primitive.Depth = thickness;
					wedgeFigureEntities.Add(this.CreateEntitiesPrimitiveBase(primitive));	// Shape 描写のため
				}
				// The accumulated wedge entities are placed on the wedge layer and switched by
				// SetCommonMode. Entities that are not CommonEntity are skipped.
				foreach (DbEntity wedgeEntity in wedgeFigureEntities)
				{
					var entity = wedgeEntity as CommonEntity;
					if (entity == null)
					{
						continue;
					}
					entity.LayerID = wedgeDebugLayerID; 
					entity.SetCommonMode(null, null, ModelMode.NormalCancel);
				}
			}

			//---
			// 図形プロパティの状態に基づき図形を回転させる
			this.RotateEntities(blockEntityKeySet, totalReplacedInfo, wedgeFigureEntities);

			// These block layers become the visible set for every block viewport. CreateChart
			// later shows them together with the text and dimension layers.
			UInt32Collection showLayerIDs = new UInt32Collection();
			foreach (uint blockLayerID in blockLayerIDByLayerID.Values)
			{
				showLayerIDs.Add(blockLayerID);
			}
			UInt32Collection wedgeFigureEntityIDs = new UInt32Collection();

			// ブロックビュー図形のビューポート名の作成
			{
				int index = 0;
				foreach (uint viewportID in chartBlockInfo.BlockViewports)
				{
					creatingShowLayerIDsByViewport[viewportID] = showLayerIDs;
					var viewport = this.FindEntity(viewportID) as Viewport;
					if (viewport == null)
					{
						continue;
					}
					// The first found viewport takes the bare name and later ones get a suffix.
					// For example, the second and third become "Name (2)" and "Name (3)". Missing
					// viewports do not advance the counter.
					viewport.Name = numberingKey.NameAndNumber;
					if (index >= 1)
					{
						viewport.Name = numberingKey.NameAndNumber + " (" + (index + 1) + ")";
					}
					index++;
				}
			}
			// スケール
			double scale = 0;
			// Each viewport is fitted to this block's copied entities with a 0.1 margin. The
			// smallest resulting scale is kept so that a single scale fits all of them.
			foreach (uint viewportID in chartBlockInfo.BlockViewports)
			{
				//--------------------------------
				// ビューポートごとに部品表ブロックの図形を配置
				// また、その脊髄レイヤのみを表示させる。
				//--------------------------------
				var viewport = this.FindEntity(viewportID) as Viewport;
				if (viewport == null)
				{
					continue;
				}
				DbEntities viewEntities = new DbEntities();
				// 部品図表図形
				foreach (ChartCreateItem createItem in chartCreateBlock)
				{
					foreach (EntityKey key in createItem.EntityKeySet)
					{
						uint replacedID = totalReplacedInfo.GetNewID(key.EntityID);
						if (replacedID == 0)
						{
							continue;
						}
						var entity = this.FindEntity(replacedID) as Entity;
						if (entity == null)
						{
							continue;
						}
						viewEntities.Add(entity);
					}
				}
				// 楔図形
				foreach (uint valueID in wedgeFigureEntityIDs)
				{
					DbEntity entity = this.FindEntity(valueID);
					if (entity != null)
					{
						viewEntities.Add(entity);
					}
				}

				var chartViewport = this.Viewports[viewportID];
				System.Drawing.RectangleF rangeInModel = System.Drawing.RectangleF.Empty;
				if (this.GetFitRange(viewEntities, chartViewport, ref rangeInModel) == true)
				{
					viewport.Fit(rangeInModel, 0.1, true);
					viewport.SetAutoHiddenLineFromSettings();

					if (scale == 0 || chartViewport.Scale < scale)
					{
						scale = chartViewport.Scale;
					}
				}
			}
			if (scale != 0)
			{
				//----------------------------
				// スケール調整
				//	尺度リストを使って、かつ、
				//	スケールを大きくする1わり調整
				//----------------------------
				{
					string scaleDenominatorKey = "ScaleDenominator";
					ValueList scaleDenominatorList = ValleLia.Application.ValueLists[scaleDenominatorKey];
					if (scaleDenominatorList != null)
					{
						// The denominator 1/scale is looked up as text in the "ScaleDenominator"
						// list. If it matches an entry that is not the last, the next entry is
						// used; for example, a scale of 0.01 looks up "100" and takes the
						// following entry. If there is no exact match, the scale is unchanged.
						int scaleIndex = scaleDenominatorList.get_IndexOfValue((1 / scale).ToString());
						if (scaleIndex >= 0 && scaleIndex < (scaleDenominatorList.Count - 1))
						{
							scale = 1 / ValleLia.Math.StringConvert.ToDouble(scaleDenominatorList[scaleIndex + 1].Value);
						}
					}
				}
				// Caps the scale at 0.1, so a larger fitted scale is reduced to 0.1.
				if (scale > 0.1)
				{
					scale = 0.1;
				}
				// The same adjusted scale is applied to all of the block's viewports.
				foreach (uint viewportID in chartBlockInfo.BlockViewports)
				{
					//--------------------------------
					// ビューポートごとに部品表ブロックの図形を配置
					// また、その脊髄レイヤのみを表示させる。
					//--------------------------------
					Viewport viewport = this.FindEntity(viewportID) as Viewport;
					if (viewport == null)
					{
						continue;
					}
					viewport.Scale = scale;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形の回転 - プロパティの設定に基づいて回転している
		/// </summary>
		/// <param name="blockEntityKeySet">図形ユニークIDセット</param>
		/// <param name="totalReplacedInfo">置換日午に使う図形ユニークIDセット</param>
		/// <param name="wedgeFigureEntities">楔図形エンティティセット</param>
		void RotateEntities(EntityKeySet blockEntityKeySet, ReplacedInformation totalReplacedInfo, DbEntities wedgeFigureEntities)
		{
			//-----------------------
			// 図形を回転させる。
			//-----------------------
			var wawRotateDatabase = new DbEntities();
			{
				// The reference entity is the first facility entity found, replaced by each route
				// entity met later, so the last route entity wins when there is one.
				FacilityEntity entity0 = null;
				foreach (EntityKey blockEntityKey in blockEntityKeySet)
				{
					// The key pairs the original external ID with the copy's new ID, so lookups
					// reach the copies.
					var key = new EntityKey(blockEntityKey.ExternalID, totalReplacedInfo.GetNewID(blockEntityKey.EntityID));
					var rotateEntity = this.FindEntity(key);
					if (rotateEntity == null)
					{
						continue;
					}
					wawRotateDatabase.Add(rotateEntity);
					var fe = rotateEntity as FacilityEntity;
					if (fe != null)
					{
						if (entity0 == null || fe.IsRoute() == true)
						{
							entity0 = fe;
						}
					}
				}

				// Without a facility entity nothing is rotated.
				if (entity0 == null)
				{
					GC.KeepAlive(this);
					return;
				}

				// The default direction is the reference entity's own vector and normal. The
				// branches below replace them with the reversed vector of a chained item when one
				// exists.
				var rotateArg = new RotateArg();
				Point bvector = entity0.Vector;
				Point bnormal = entity0.Normal;

				//セパラータの場合は、横長の長方形の小口を向かせる必要がある。又、チェーン先[2], [3]が無い場合は元々正面が向いているものとする。
				if ((entity0.IsSeparater() == true || entity0.IsSeparater3() == true) && entity0.get_ChainedItem(3) != null)
				{
					bvector = -entity0.get_ChainedItem(3).Vector;
					bnormal = entity0.get_ChainedItem(3).Normal;
				}
				else if (entity0.get_ChainedItem(1) != null && entity0.get_ChainedItem(2) != null)
				{
					// When both chained items are rectangular, the one with the larger area is
					// used, and a tie goes to item 1.
					if (entity0.get_ChainedItem(1).Size.IsRectDuctCategory() && entity0.get_ChainedItem(2).Size.IsRectDuctCategory())
					{
						// エンド図形は4面なので単に取り付け口を見ることができない。そのため、サイズが大きい方（＝通常は相手方）を見る。
						double thickness0 = entity0.get_ChainedItem(1).Size.Area;
						if (thickness0 < entity0.get_ChainedItem(2).Size.Area)
						{
							bvector = -entity0.get_ChainedItem(2).Vector;
							bnormal = entity0.get_ChainedItem(2).Normal;
						}
						else
						{
							bvector = -entity0.get_ChainedItem(1).Vector;
							bnormal = entity0.get_ChainedItem(1).Normal;
						}
					}
					else if (entity0.get_ChainedItem(2).Size.IsRectDuctCategory())
					{
						// 右側がエンドの場合は、左をもってくる-- 丸に対しては丸のサイズは反対なので、同一条件で見て良し。常に左で算出。
						bvector = -entity0.get_ChainedItem(2).Vector;
						bnormal = entity0.get_ChainedItem(2).Normal;
					}
					else
					{
						// 常に右から取得
						bvector = -entity0.get_ChainedItem(1).Vector;
						bnormal = entity0.get_ChainedItem(1).Normal;
					}
				}
				else if (entity0.get_ChainedItem(1) != null)
				{
					bvector = -entity0.get_ChainedItem(1).Vector;
					bnormal = entity0.get_ChainedItem(1).Normal;
				}

				// 文字図形も回転させるために使う
				Matrix matrix = Matrix.ToPlane(bnormal, bvector);
				rotateArg.RotateMatrix = matrix;

				Point basePoint = entity0.BasePoint;
				rotateArg.BasePoint = basePoint;

				// Only enabled entities that implement IRotate are turned; other entities are
				// skipped.
				foreach (DbEntity rotateEntity in wawRotateDatabase.Values)
				{
					if (rotateEntity.IsStatusEnable == false)
					{
						continue;
					}
					var rotateable = rotateEntity as IRotate;
					if (rotateable != null)
					{
						rotateable.Rotate(rotateArg);
					}
				}
				// 楔図形用
				foreach (DbEntity rotateEntity in wedgeFigureEntities.Values)
				{
					if (rotateEntity.IsStatusEnable == false)
					{
						continue;
					}
					var rotateable = rotateEntity as IRotate;
					if (rotateable != null)
					{
						rotateable.Rotate(rotateArg);
					}
				}

				// Containers are rotated after their members, each with the group of its own
				// members taken from the copied set.
				Dictionary<uint, DbEntities> containerEntitiesByContainerID = Container.GetContainerEntities(wawRotateDatabase);
				foreach (uint containerID in containerEntitiesByContainerID.Keys)
				{
					var container = this.FindEntity(containerID) as Container;
					if (container != null)
					{
						container.RotateContainer(containerEntitiesByContainerID[containerID], rotateArg, null, false);
					}
				}
			}
			GC.KeepAlive(this);			
		}

		/// <summary>
		/// Looks the layer up by name and falls back to GetLayerID when it is not found.
		/// CreateChart keeps this layer visible in every recorded viewport.
		/// </summary>
		uint GetTextLayerID()
		{
			string textLayerName = "文字";
			Layer textLayer = this.Layers.FindLayer(textLayerName);
			if (textLayer == null)
			{
				GC.KeepAlive(this);
				return this.GetLayerID(textLayerName);
			}
			return textLayer.ID;
		}

		/// <summary>
		/// Same lookup as the text layer, for the dimension-line layer, which CreateChart also
		/// keeps visible.
		/// </summary>
		uint GetMeasureLayerID()
		{
			string textLayerName = "寸法線";
			Layer textLayer = this.Layers.FindLayer(textLayerName);
			if (textLayer == null)
			{
				GC.KeepAlive(this);				
				return this.GetLayerID(textLayerName);
			}
			return textLayer.ID;
		}
	}
}
