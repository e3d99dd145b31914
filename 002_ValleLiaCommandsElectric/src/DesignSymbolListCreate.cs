/*
 * Builds an equipment symbol table from facility entities. Entities are gathered by the panel's
 * target mode: picked entities, those in the viewport under the cursor, or FindEntities for any
 * other mode. CreateSymbolItemList merges them into one TagListItem per parts ID, name and
 * subscript text, renders each item's primitives once in a scratch viewport, and sorts the items.
 * CreateDesignSymbolListEntity then turns symbolItemList into a Chart plus scaled symbol entities,
 * grouped together. It redraws a preview on each cursor move and commits when a point is picked.
 * The list must be built before a table is drawn; with no list, no table is drawn.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing.Text;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using Text = ValleLia.Primitives.Text;
using Point = ValleLia.Math.Point;
using Calc = ValleLia.Math.Calc;
using Luminaire = ValleLia.Primitives.Luminaire;

namespace ValleLia.Commands.Electric
{
	public class DesignSymbolListCreate : Command
	{
		#region 内部クラス
		/// <summary>
		/// One table row: the source entity, its display name, height and joined subscript text,
		/// and, once InitializePrimitives succeeds, its flattened primitives centered on the origin
		/// with their bounding box.
		/// </summary>
		private class TagListItem
		{
			#region フィールド
			private FacilityEntity fEntity;
			private bool withText;
			private string replacementText;
			private double height;
			private string name;
			private Box boundingBox;
			private PrimitiveList primitiveList;
			/// <summary>
			/// Cleared by CreateSymbolItemList when another entity with the same key has a
			/// different height; the row's height cell is then left blank.
			/// </summary>
			public bool EnabledHeight = true; //※記号寸法(高さ)の集計時に利用
			#endregion
			#region Constructor
			public TagListItem(FacilityEntity fEntity)
			{
				this.fEntity = fEntity;
				// Entities whose AggregateGroupKey is this value take their name from
				// AggregateGroup2 instead of the "名称" property.
				const string panelId = "Switchboard";
				if (fEntity.AggregateGroupKey == panelId)
				{ name = fEntity.AggregateGroup2; }
				else
				{ name = fEntity.GetPropertyValue("名称"); }

				height = fEntity.RelativeHeight;

				// Joins the subscript texts with "|", adding the separator only before the second
				// and later texts; for example, texts "A" and "B" give "A|B".
				for (int i = 0; i < fEntity.SymbolSubScriptCount; ++i)
				{
					if (i != 0) 
					{ replacementText = replacementText + "|"; }
					replacementText = replacementText + fEntity.get_SymbolSubScriptText(i);
				}
				// With no subscripts the loop never runs and the field stays null; this makes it
				// "", so the list key and the sort key see an empty value rather than null.
				if (string.IsNullOrEmpty(replacementText)) replacementText = "";
			}
			#endregion
			#region プロパティ
			public FacilityEntity Entity { get { return fEntity; } }
			public bool WithText { get { return withText; } }
			public string ReplacementText { get { return replacementText; } }
			public double Height { get { return height; } }
			public string Name { get { return name; } }
			public Box BoundingBox { get { return boundingBox; } }
			public PrimitiveList PrimitiveList { get { return primitiveList; } }
			#endregion
			#region メソッド
			/// <summary>
			/// Orders rows by a backslash-joined key made of the aggregate order index,
			/// AggregateGroup1, AggregateGroup2, Name and ReplacementText.
			/// </summary>
			public class Comparer : IComparer<TagListItem>
			{
				public Comparer()
				{ }
				private string GetOrderKey(TagListItem item)
				{
					string key;

					FacilityEntity entity = item.Entity;

					int index = Application.AggregateInfos.GetOrderIndex(entity.AggregateGroupKey);
					// Padding to four digits keeps numeric order under string comparison: index 7
					// gives "0007", which sorts before "0012", whereas "7" would sort after "12".
					key = index.ToString("0000");
					if (!string.IsNullOrEmpty(entity.AggregateGroup1)) key = key + "\\" + entity.AggregateGroup1;
					else key = key + "\\" + "Unset";

					if (!string.IsNullOrEmpty(entity.AggregateGroup2)) key = key + "\\" + entity.AggregateGroup2;
					else key = key + "\\" + "Unset";

					if (!string.IsNullOrEmpty(item.Name)) key = key + "\\" + item.Name;
					else key = key + "\\" + "Unset";

					// An empty replacement text leaves a trailing backslash instead of "Unset", so
					// such an item sorts before any item with text that otherwise shares the key.
					if (!string.IsNullOrEmpty(item.ReplacementText)) key = key + "\\" + item.ReplacementText;
					else key = key + "\\";

					return key;
				}
				public virtual int Compare(TagListItem item1, TagListItem item2)
				{
					int result;
					string key1 = GetOrderKey(item1);
					string key2 = GetOrderKey(item2);

					// Equal keys return 0, and List.Sort does not keep the original order of such
					// items.
					result = string.Compare(key1, key2);

					// Keeps this instance reachable until this point; the same call recurs at the
					// end of many methods below.
					GC.KeepAlive(this);
					return result;
				}
			}
			/// <summary>
			/// Accumulates separate boxes for text and non-text primitives in the XY plane. The
			/// first primitive of each kind seeds its box with GetSameBox, and later ones grow it
			/// corner by corner. It reads primitiveList, so it may run only after
			/// InitializePrimitives has filled it.
			/// </summary>
			private void GetBoundingBoxOfPrimitives(ref Box textBoundingBox, ref Box shapeBoundingBox)
			{
				foreach (Primitive primitive in primitiveList)
				{
					Box box = primitive.GetBoundingBox(Point.ZVector, Point.XVector);
					if (primitive is Text)
					{
						if (textBoundingBox.IsEmpty())
						{ textBoundingBox = box.GetSameBox(Point.ZVector, Point.XVector); }
						else
						{
							foreach (Point p in box.GetEdges())
							{ textBoundingBox.ExpandArea(p); }
						}
					}
					else
					{
						if (shapeBoundingBox.IsEmpty())
						{ shapeBoundingBox = box.GetSameBox(Point.ZVector, Point.XVector); }
						else
						{
							foreach (Point p in box.GetEdges())
							{ shapeBoundingBox.ExpandArea(p); }
						}
					}
				}
				GC.KeepAlive(this);
			}
			/// <summary>
			/// Renders the entity into primitives and flattens them into the XY plane using its
			/// Normal/Vector plane and an optional DefaultMatrix. It centers them on the shape box
			/// and records a box widened to cover any text. It returns false when that box is near
			/// zero in both width and height; CreateSymbolItemList then drops the item.
			/// </summary>
			[return: MarshalAs(UnmanagedType.U1)]
			public bool InitializePrimitives(Drawing.Viewport viewport)
			{
				string rotationPropertyKey1 = null;
				string rotationPropertyKey2 = null;
				PartsItem partsItem;
				if (fEntity.IsElectricDesignSymbol())
				{ partsItem = fEntity.GetSymbolPartsItem(); }
				else
				{ partsItem = fEntity.GetPartsItem(); }

				//平面VMに平面化
				Point normal = fEntity.Normal;
				Point vector = fEntity.Vector;

				// Maps the entity's own plane (Normal, Vector) onto the standard plane, so every
				// symbol is measured and drawn as if seen from the front.
				Matrix normalVectorMatrix = Matrix.ToPlane(normal, vector);

				//個別設定matrix
				bool got = false;
				Matrix defaultMatrix = Matrix.Identity;

				// The DefaultMatrix property is looked up on the parts item first and on the
				// entity only if that fails; with neither, the identity matrix is kept.
				if (partsItem != null)
				{
					rotationPropertyKey1 = "";
					got = partsItem.TryGetPropertyValue("DefaultMatrix", ref rotationPropertyKey1);
					if (got)
					{
						defaultMatrix = Matrix.Parse(rotationPropertyKey1);
					}
				}

				if (!got)
				{
					rotationPropertyKey2 = "";
					got = fEntity.TryGetPropertyValue("DefaultMatrix", ref rotationPropertyKey2);
					if (got) defaultMatrix = Matrix.Parse(rotationPropertyKey2);
				}

				//特殊フラグで回転させない物
				Matrix undoDefaultMatrix = Matrix.Identity;
				Matrix undoNormalVectorMatrix = Matrix.Identity;
				// For NotRotate parts, the entity itself is turned by both matrices before its
				// primitives are generated, and the inverses are kept. Both matrices are then
				// reset to identity, so the primitive loop below does not turn the primitives a
				// second time.
				if (partsItem.NotRotate)
				{
					RotateArg rotateArg = new RotateArg();
					Point basePoint = fEntity.BasePoint;
					rotateArg.BasePoint = basePoint;

					rotateArg.RotateMatrix = normalVectorMatrix;
					fEntity.Rotate(rotateArg);
					rotateArg.RotateMatrix = defaultMatrix;
					fEntity.Rotate(rotateArg);
					undoDefaultMatrix = ~defaultMatrix;
					undoNormalVectorMatrix = ~normalVectorMatrix;
					normalVectorMatrix = Matrix.Identity;
					defaultMatrix = Matrix.Identity;
				}
				//図形を作成
				ValleLia.Primitives.Primitives primitives;
				if (fEntity.IsElectricDesignSymbol())
				{ primitives = fEntity.GetPrimitivesElectricDesignSymbol(viewport, true); }
				else
				{
					// Switches the entity to single mode for this viewport only while its
					// primitives are generated, and switches it back only if this method made the
					// change.
					bool single = false;
					if (!fEntity.IsSingle(viewport.ID))
					{
						fEntity.SetSingle(viewport.ID);
						single = true;
					}

					primitives = fEntity.GetPrimitives(viewport);

					if (single)
					{ fEntity.SetDouble(viewport.ID); }
				}
				// The entity turned for the NotRotate flag is turned back, in the reverse order.
				if (partsItem.NotRotate)
				{
					RotateArg rotateArg = new RotateArg();
					rotateArg.BasePoint = fEntity.BasePoint;
					rotateArg.RotateMatrix = undoDefaultMatrix;
					fEntity.Rotate(rotateArg);
					rotateArg.RotateMatrix = undoNormalVectorMatrix;
					fEntity.Rotate(rotateArg);
				}

				primitiveList = new PrimitiveList();
				foreach (string key in primitives.Keys)
				{
					Primitive primitive = primitives[key];
					// Point primitives are left out, so they count neither in the bounding boxes
					// nor in the drawn symbol.
					if (!(primitive is ValleLia.Primitives.Point))
					{
						primitive.Rotate(normalVectorMatrix);
						primitive.Rotate(defaultMatrix);
						primitiveList.Add(primitive);
					}
				}
				Box textBoundingBox = new Box();
				Box shapeBoundingBox = new Box();
				GetBoundingBoxOfPrimitives(ref textBoundingBox, ref shapeBoundingBox);

				// Both boxes were measured before this move, so they stay in the old coordinates.
				// The loop below still compares text corners against the original shape center,
				// which keeps the two boxes consistent.
				foreach (Primitive primitive in primitiveList)
				{
					Point vector2 = -shapeBoundingBox.Center;
					primitive.Move(vector2);
				}

				// Any text corner outside the shape box widens it to twice that corner's distance
				// from the center along each box axis, so the box stays centered on the shape and
				// covers the text on both sides. withText is set whenever there is text, even if
				// all of it lies inside.
				if (!textBoundingBox.IsEmpty())
				{
					foreach (Point p in textBoundingBox.GetEdges())
					{
						if (!shapeBoundingBox.Contains(p))
						{
							double width = System.Math.Abs(Point.Valvavan(p - shapeBoundingBox.Center, shapeBoundingBox.Vector)) * 2;
							double height = System.Math.Abs(Point.Valvavan(p - shapeBoundingBox.Center, shapeBoundingBox.YVector)) * 2;
							if (shapeBoundingBox.Width < width) shapeBoundingBox.Width = width;
							if (shapeBoundingBox.Height < height) shapeBoundingBox.Height = height;
						}
					}
					withText = true;
				}
				boundingBox = shapeBoundingBox;

				// Moves the box so it is centered on the origin, matching the primitives moved
				// above.
				Point vector3 = -shapeBoundingBox.Center;
				boundingBox.Move(vector3);

				int ret;
				if (Calc.IsNearZero(boundingBox.Width) && Calc.IsNearZero(boundingBox.Height))
				{ ret = 0; }
				else
				{ ret = 1; }

				GC.KeepAlive(this);
				return ret != 0;
			}
			#endregion
		}
		#endregion
		#region フィールド
		/// <summary>
		/// Holds the picked entities; in Selection mode it is both the input stage and the source
		/// for CreateSymbolItemList.
		/// </summary>
		private SelectEntity selectEntity;
		private SelectPoint selectPoint;

		private DesignSymbolListCreateTextFormatPanel panelTextFormat;
		private DesignSymbolListCreatePanel panel;
		private DesignSymbolListCreateSizePanel panelSize;

		private const string LayerInitialKey = @"図形\表\";
		private const int columnIndexMark = 0;
		private const int columnIndexName = 1;
		private const int columnIndexHeight = 2;
		/// <summary>
		/// Viewport whose entities fill the list in CurrentViewport mode. Null means the list must
		/// be rebuilt on the next cursor move; when set, EnableSelectingEntity also requires
		/// entities to be drawn in it.
		/// </summary>
		private Viewport searchViewport;
		/// <summary>
		/// Stays null until CreateSymbolItemList finds a non-null entity collection. If no entities
		/// are found, the previous list is kept.
		/// </summary>
		private List<TagListItem> symbolItemList;
		#endregion
		#region Constructor
		public DesignSymbolListCreate()
		{
		}
		#endregion
		#region 継承Method
		/// <summary>
		/// Drops preselected entities that fail EnableSelectingEntity; searchViewport is still null
		/// here, so only the type and availability checks apply. ObjectStart, set when any entity
		/// survives, also decides the target panel's initial state.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;

			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; ++i)
				{
					bool selected = EnableSelectingEntity(selectEntity[i].Entity);
					if (!selected)
					{
						DbEntity entity = selectEntity[i].Entity;
						selectEntity.Remove(selectEntity[i].Entity.ExternalID, entity.ID);
						// Steps back after a removal so the entity that moved into slot i is
						// checked too.
						--i;
					}
				}
				
				if (selectEntity.Count > 0)
				{ ObjectStart = true; }
			}

			AddLayerPanel(LayerPanelValueType.Design, LayerInitialKey);
			AddDesignPanel(DesignPanelValueType.TrimColor | DesignPanelValueType.TrimWidth | DesignPanelValueType.TrimPattern |
						   DesignPanelValueType.TrimPrompt, true, true, true, false, true);

			bool isSelected = ObjectStart;

			panel = new DesignSymbolListCreatePanel(Widths, isSelected);
			AddPanel(panel, 20);

			panel.RadioChanged += new EventHandler(OnRadioChanged);

			panelSize = new DesignSymbolListCreateSizePanel(Database.Settings);
			AddPanel(panelSize, 20);

			panelTextFormat = new DesignSymbolListCreateTextFormatPanel();
			AddPanel(panelTextFormat, 20);
			panelTextFormat.TextSettingSpuitClicked += new EventHandler(OnTextSettingSpuitClicked);

			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;
			return true;
		}
		/// <summary>
		/// Selection mode starts by picking entities; every other mode builds the list at once and
		/// goes straight to picking the table position.
		/// </summary>
		public override void OnStart()
		{
			SetLayerInitial(LayerInitialKey);
			if (panel.TargetType == DesignSymbolListCreatePanel.TargetTypes.Selection)
			{
				SelectItem = selectEntity;
			}
			else
			{
				CreateSymbolItemList();
				SelectItem = selectPoint;
			}
			SetOperationMessage();
		}
		public override void OnEnd()
		{
		}
		/// <summary>
		/// Enter during entity picking with a non-empty selection builds the list from it and moves
		/// on to placement. In any other state Enter ends the command.
		/// </summary>
		public override void OnEnter()
		{
			if (SelectItem == selectEntity && selectEntity.Count > 0)
			{
				searchViewport = null;
				CreateSymbolItemList();
				SelectItem = selectPoint;
				SetOperationMessage();
				return;
			}
			CommandEnd();
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// In Selection mode during placement, Back discards the preview and returns to entity
		/// picking. Otherwise it undoes the last committed table if one was flushed, or ends the
		/// command if none was.
		/// </summary>
		public override void OnBack()
		{
			if (panel.TargetType == DesignSymbolListCreatePanel.TargetTypes.Selection)
			{
				if (SelectItem == selectPoint)
				{
					CancelUpdateEntities();
					SelectItem = selectEntity;
					SetOperationMessage();
					return;
				}
			}
			if (FlushCount > 0)
			{
				CancelUpdateEntities();
				Undo();
			}
			else
			{ CommandEnd(); }
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return EnableSelectingEntity(entity);
		}
		/// <summary>
		/// In CurrentViewport mode the list is rebuilt when nothing has been searched yet or the
		/// cursor enters a different viewport. With no viewport under the cursor, CurrentViewport
		/// is used. A transparent preview is then redrawn at the cursor.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (panel.TargetType == DesignSymbolListCreatePanel.TargetTypes.CurrentViewport)
			{
				if (searchViewport == null ||
					(tempItem.Viewport != null && searchViewport.ID != tempItem.Viewport.ID))
				{
					searchViewport = tempItem.Viewport;
					if (searchViewport == null)
					{ searchViewport = CurrentViewport; }

					CreateSymbolItemList();
				}
			}
			CreateDesignSymbolListEntity(tempItem, true);
		}
		/// <summary>
		/// Clearing searchViewport forces a rebuild on the next move, which may happen in another
		/// viewport.
		/// </summary>
		public override void OnLeavePoint()
		{
			searchViewport = null;
			CancelUpdateEntities();
		}
		/// <summary>
		/// Commits an opaque table at the picked point. Selection mode then starts over with an
		/// empty selection; the other modes keep picking positions, and CurrentViewport rebuilds
		/// its list on the next move.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (selectPoint.Count > 0)
			{
				CreateDesignSymbolListEntity(selectPoint[0], false);
				FlushUpdateEntities();
				selectPoint.Clear();
				searchViewport = null;

				if (panel.TargetType == DesignSymbolListCreatePanel.TargetTypes.Selection)
				{
					selectEntity.Clear();
					SelectItem = selectEntity;
				}
				SetOperationMessage();
			}
		}
		/// <summary>
		/// Only general Text entities can be picked as a format source.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			bool ret;
			if (entity as ValleLia.Entities.General.Text == null)
			{ ret = false; }
			else 
			{ ret = true; }
			
			return ret;
		}
		/// <summary>
		/// Copies the picked text's font, size, ratio, style, spacing, margins and angle into the
		/// text format panel. The edited value is assigned back through the Format setter. The pick
		/// toggle is cleared whatever the key.
		/// </summary>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			//文字列
			if (key == "TextSetting")
			{
				if (entity is ValleLia.Entities.General.Text text)
				{
					var textSetting = panelTextFormat.Format;
					textSetting.FamilyName = text.FontName;
					textSetting.TextSize = text.Size;
					textSetting.Magnification = text.FontRatio;
					textSetting.Bold = text.Bold;
					textSetting.Italic = text.Italic;
					textSetting.Space = text.CharVacancy;
					textSetting.LineSpace = text.LineVacancy;
					textSetting.LeftRightMargin = text.HorizontalMargin;
					textSetting.TopBottomMargin = text.VerticalMargin;
					panelTextFormat.Format = textSetting;

					panelTextFormat.Angle = text.Angle;
				}
			}
			panelTextFormat.TextSettingSpuitChecked = false;
			GC.KeepAlive(this);
		}
		public override void OnCancelSpuitEntity(string key)
		{
			panelTextFormat.TextSettingSpuitChecked = false;
			GC.KeepAlive(this);
		}
		#endregion
		#region 内部Methods
		private void SetOperationMessage()
		{
			OperationMessage = SelectItem == selectPoint ? "Specify position to place equipment explanatory notes table." :
                                                         "Choose element which to make target for equipment explanatory notes table.";
        }
        /// <summary>
        /// Generates primitives in a scratch viewport that has its own IDs and draws nothing
        /// (CreateDrawEntityMode.None). Its scale comes from searchViewport, else from
        /// CurrentViewport, else 0.01.
        /// </summary>
        private void CreateSymbolItemList()
		{
			Viewport viewport = new Viewport()
			{
				ID = 0x80000003,
				Layout = new Layout()
				{
					ID = 0x80000004,
				},
				View = new ValleLia.Math.View(0d, 0d, 0d),
			};
			if (searchViewport != null)
			{ viewport.Scale = searchViewport.Scale; }
			else
			{ 
				if (CurrentViewport == null)
				{ viewport.Scale = 0.01; }
				else
				{ viewport.Scale = CurrentViewport.Scale; }
			}
			
			viewport.CreateDrawEntityMode = CreateDrawEntityMode.None;
			Dictionary<string, TagListItem> tagListItem = new Dictionary<string, TagListItem>();

			//自身要素
			DbEntities entities = null;
			// Any target type other than Selection and CurrentViewport searches with FindEntities.
			// CurrentViewport with no searchViewport yields null, which leaves symbolItemList
			// unchanged.
			switch (panel.TargetType)
			{
				default:
					entities = FindEntities();
					break;

				case DesignSymbolListCreatePanel.TargetTypes.Selection:
					entities = selectEntity.GetEntities();
					break;

				case DesignSymbolListCreatePanel.TargetTypes.CurrentViewport:
					if (searchViewport != null)
					{ entities = FindViewportEntities(searchViewport); }
					break;
			}
			if (entities != null)
			{
				foreach (DbEntity entity in entities)
				{
					if (!(entity is FacilityEntity fEntity))
					{
						continue;
					}
					if (!fEntity.IsAvailableOnDesignSymbolList())
					{
						continue;
					}
					PartsItem partsItem = null;
					if (fEntity.IsElectricDesignSymbol())
					{ partsItem = fEntity.GetSymbolPartsItem(); }
					else
					{ partsItem = fEntity.GetPartsItem(); }

					if (partsItem == null)
					{
						continue;
					}
					TagListItem item = new TagListItem(fEntity);

					//開始
					string key = partsItem.FullID + @"|" + item.Name + @"|" + item.ReplacementText;

					if (tagListItem.ContainsKey(key))
					{
						//図形一致
						TagListItem item0 = tagListItem[key];
						// A duplicate only checks its height against the first item; a differing
						// height blanks that row's height cell.
						if (!Calc.IsNearValue(item0.Height, item.Height))
						{ item0.EnabledHeight = false; }
					}
					else
					{
						//とりあえず図形作成
						if (item.InitializePrimitives(viewport))
						{
							tagListItem[key] = item;
						}
					}
				}

				symbolItemList = new List<TagListItem>();
				foreach (TagListItem item in tagListItem.Values)
				{ symbolItemList.Add(item); }
				// Dictionary order is not defined, so the rows get their final order only from
				// this sort.
				symbolItemList.Sort(new TagListItem.Comparer());

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Discards the previous preview first and does nothing more while symbolItemList is null.
		/// It builds the chart header, then adds one data row per item with its symbol entities
		/// centered in column 0, and groups everything. transparent is true for the cursor preview
		/// and false for the committed table.
		/// </summary>
		private void CreateDesignSymbolListEntity(SelectedPoint selectedPoint, [MarshalAs(UnmanagedType.U1)] bool transparent)
		{
			//===========================================
			//設備符号一覧表エンティティ生成
			ChartForm chart = null;
			CancelUpdateEntities();

			if (symbolItemList != null)
			{
				//文字列設定
				TextFormatSetting textFormatSetting = panelTextFormat.Format;
				Drawing.Text.Setting setting = new Drawing.Text.Setting()
				{
					FamilyName = panelTextFormat.FamilyName,
					Size = panelTextFormat.TextSize,
					Bold = textFormatSetting.Bold,
					Italic = textFormatSetting.Italic,
					LineSpace = textFormatSetting.LineSpace,
					Space = textFormatSetting.Space,
					LeftRightMargin = textFormatSetting.LeftRightMargin,
					TopBottomMargin = textFormatSetting.TopBottomMargin,
					Magnification = textFormatSetting.Magnification,
					Position = Drawing.Text.Alignment.Left,
				};

				chart = null;

				//生成
				Chart chartEntity = CreateDesignSymbolListEntity_CreateChartEntity(selectedPoint, transparent, setting, ref chart);

				// Symbol column width in paper units, read after any ChartWidth scaling; dividing
				// by TransformScale turns it into drawing units, for example 20 / 0.01 = 2000.
				double columnWidth = chart[1, 0].Width;

				//行の高さ
				double rowHeight = panelSize.RowHeight;

				//用紙サイズ単位から実距離単位に拡大・縮小
				Viewport viewport = selectedPoint.Viewport;
				if (viewport != null)
				{
					columnWidth = columnWidth / viewport.TransformScale;
					rowHeight = rowHeight / selectedPoint.Viewport.TransformScale;
				}
				//===========================================
				//テーブル内部の図形を作成
				//高さ
				var xVector = Point.Cross(selectedPoint.Normal, selectedPoint.Vector);
				// One row height in the direction opposite to Normal × Vector; with normal Z and
				// vector X this is straight down along -Y.
				Point closenessVect = -xVector.UnitVector() * rowHeight;

				DbEntities symbolEntities = new DbEntities();
				Point symbolBasePoint = selectedPoint.Point;
				// The start point is half a column across and 2.5 row heights down. With a row
				// height of 5, that is 2.5 + 10 = 12.5 below the pick point: the middle of the
				// first data row, which spans 10 to 15 under the two header rows.
				Point basePointMove = selectedPoint.Vector * columnWidth * 0.5;

				//文字の部分
				Point basePointMoveText = closenessVect * 0.5;

				//記号の部分
				Point basePointMoveGraph = closenessVect * 2 + basePointMoveText;

				//開始
				symbolBasePoint += basePointMove;
				symbolBasePoint += basePointMoveGraph;

				//記号高さ
				bool enabledSymbolHeight = panelSize.EnabledSymbolHeight;

				foreach (TagListItem item in symbolItemList)
				{
					foreach (var primitive in item.PrimitiveList)
					{
						DbEntities symbolEntities0 = CreateDesignSymbolListEntity_CreatePrimitiveEntities(selectedPoint, symbolBasePoint, item, columnWidth, rowHeight, primitive);
						symbolEntities.Add(symbolEntities0);
					}

					// Advances to the center of the next row, in step with the chart row added
					// below.
					symbolBasePoint += closenessVect;

					int row = chart.AddRow();
					// Chart rows take the paper-unit height, while symbol placement uses the
					// converted rowHeight.
					chart.Rows.set_Height(row, panelSize.RowHeight);

					for (int j = 0; j < chart.Columns.Count; ++j)
					{
						chart[row, j].CreateStyle();
						chart[row, j].Style.TextSetting = setting;
						chart[row, j].Style.MarginLeft = 1;
						chart[row, j].Style.MarginRight = 1;
						chart[row, j].Style.ShrinkToFit = true;
						// The height column (index 2) exists only when symbol heights are enabled,
						// and its values are right-aligned.
						if (enabledSymbolHeight && j == 2)
						{
							var s = chart[row, 2].Style.TextSetting;
							s.Position = Drawing.Text.Alignment.Right;
							chart[row, 2].Style.TextSetting = s;
						}
					}

					chart[row, 1].Text = item.Name;
					// The height cell stays empty when heights are disabled or when merged
					// entities disagreed on height.
					if (enabledSymbolHeight && item.EnabledHeight)
					{ chart[row, 2].Text = item.Height.ToString(); }
				}

				//レイアウト確定
				chart.RowHeightFixed = true;
				chart.UpdateDisplayText();

				//作成
				chartEntity.Background = !transparent;
				chartEntity.ChartForm = chart;
				symbolEntities.Add(chartEntity);

				Grouping(symbolEntities);
			}
			//===================================================================
		}
		/// <summary>
		/// Creates the Chart entity in the picked viewport's plane with the design panel's pen. It
		/// builds two header rows: a title joined across all columns, then centered captions. It
		/// has 3 columns, or 4 with a height column, and the last is always Remarks. The form is
		/// handed back through chart so the caller can append data rows.
		/// </summary>
		private Chart CreateDesignSymbolListEntity_CreateChartEntity(SelectedPoint selectedPoint, [MarshalAs(UnmanagedType.U1)] bool transparent,
																	 Drawing.Text.Setting textSetting, ref ChartForm chart)
		{
			Chart chartEntity = (Chart)CreateEntity(typeof(Chart));

			Layout layout = selectedPoint.Layout;
			Viewport viewport = selectedPoint.Viewport;
			((CommonEntity)chartEntity).SetCommonMode(layout, viewport, DesignPanel.ModelMode);

			((Entity)chartEntity).LayerID = GetLayerID();
			chartEntity.PenColor = DesignPanel.Color;
			chartEntity.PenWidth = DesignPanel.Width;
			chartEntity.PenPattern = DesignPanel.Pattern;
			// Without a viewport the table lies in the XY plane with X as its direction.
			if (selectedPoint.Viewport != null)
			{
				chartEntity.Vector = selectedPoint.Vector;
				chartEntity.Normal = selectedPoint.Normal;
			}
			else
			{
				Point vector = Point.XVector;
				chartEntity.Vector = vector;
				Point point = Point.ZVector;
				chartEntity.Normal = point;
			}

			chartEntity.BasePoint = selectedPoint.Point;

			chart = chartEntity.ChartForm;
			chart.Scaling = true;

			var lineStyle = new ChartLineStyle()
			{
				PenColorNo = 0,
				PenWidthNo = 0,
				PenPatternNo = 0
			};
			chart.DefaultCellStyle.SetBorder(ChartBorderType.Left, lineStyle);
			chart.DefaultCellStyle.SetBorder(ChartBorderType.Top, lineStyle);
			chart.DefaultCellStyle.SetBorder(ChartBorderType.Right, lineStyle);
			chart.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, lineStyle);

			//設備符号
			bool enabledSymbolHeight = panelSize.EnabledSymbolHeight;
			int column = 3;
			if (enabledSymbolHeight) column = 4;
			int column2 = column - 1;
			chart.CreateChart(2, column);

			chart.Columns.set_Width(0, panelSize.ColumnWidthMark);
			chart.Columns.set_Width(1, panelSize.ColumnWidthName);
			if (enabledSymbolHeight)
			{
				chart.Columns.set_Width(2, panelSize.ColumnWidthHeight);
			}
			chart.Columns.set_Width(column2, panelSize.ColumnWidthNote);

			//実面積に変換
			if (panelSize.EnabledChartWidth)
			{
				// Each column is multiplied by ChartWidth / chart.Width; for example, ChartWidth
				// 120 and chart.Width 60 give a factor of 2, doubling every column.
				double size = panelSize.ChartWidth;
				var size2 = size / chart.Width;

				chart.Columns.set_Width(0, chart.Columns.get_Width(0) * size2);
				chart.Columns.set_Width(1, chart.Columns.get_Width(1) * size2);
				if (enabledSymbolHeight)
				{
					chart.Columns.set_Width(2, chart.Columns.get_Width(2) * size2);
				}
				chart.Columns.set_Width(column2, chart.Columns.get_Width(column2) * size2);
			}

			for (int i = 0; i < 2; ++i)
			{
				chart.Rows.set_Height(i, panelSize.RowHeight);
				for (int j = 0; j < chart.Columns.Count; ++j)
				{
					chart[i, j].CreateStyle();
					chart[i, j].Style.ShrinkToFit = true;
					chart[i, j].Style.TextSetting = textSetting;
					chart[i, j].Style.MarginLeft = 1;
					chart[i, j].Style.MarginRight = 1;
					if (i == 1)
					{
						var s = chart[1, j].Style.TextSetting;
						s.Position = Drawing.Text.Alignment.Center;
						chart[1, j].Style.TextSetting = s;
					}
				}
			}
			// Joins the top row's cells so the title set just below spans the table.
			chart.JointCells(0, 0, 1, column);
			chart[0, 0].Text = panel.Title;
			string pa = "Symbol";
			chart[1, 0].Text = pa;
			string name = "Name";
			chart[1, 1].Text = name;
			if (enabledSymbolHeight)
			{
				string  height = "Height";
				chart[1, 2].Text = height;
			}
			string remarks = "Remarks";
			chart[1, column2].Text = remarks;

			GC.KeepAlive(this);
			return chartEntity;
		}
		/// <summary>
		/// Turns one primitive into entities placed in a table cell. Empty text yields nothing, and
		/// a Luminaire is first exploded into 2D pieces over a 1e7 square range. Each piece is
		/// moved onto basePoint, scaled to fit the cell, turned into the picked plane and given its
		/// layer and pen.
		/// </summary>
		private DbEntities CreateDesignSymbolListEntity_CreatePrimitiveEntities(SelectedPoint selectedPoint, Point basePoint, TagListItem item,
																				double columnWidthOfReal, double rowHeightOfReal, Primitive primitive)
		{
			DbEntities primitiveEntities = new DbEntities();
			if (typeof(Text).IsInstanceOfType(primitive))
			{
				Drawing.Text.Setting setting = ((Text)primitive).Setting;
				if (string.IsNullOrEmpty(setting.String))
				{
					GC.KeepAlive(this);
					return primitiveEntities;
				}
			}
			DbEntities templates;
			if (typeof(Luminaire).IsInstanceOfType(primitive))
			{
				var setting = new Explode2DSettings();
				setting.Range.Normal = Point.ZVector;
				setting.Range.Vector = Point.XVector;
				setting.Range.Width = 1e7;
				setting.Range.Height = 1e7;
				templates = new DbEntities();

				var primitives = primitive.Explode2D(setting, null);
				foreach (var primitive0 in primitives)
				{
					var templates0 = CreateEntitiesPrimitiveBase(primitive0);
					templates.Add(templates0);
				}
			}
			else
			{ templates = CreateEntitiesPrimitiveBase(primitive); }

			foreach (DbEntity entity0 in templates)
			{
				if (entity0 is IMove move)
				{
					MoveArg moveArg = new MoveArg();
					// The primitives were centered on the origin, so moving by basePoint puts the
					// symbol's center on the cell center.
					moveArg.MoveVector = basePoint;
					move.Move(moveArg);
				}
				if (entity0 is IScale scale)
				{
					ScaleArg scaleArg = new ScaleArg();
					scaleArg.BasePoint = basePoint;
					double field = 0.9;

					if (!item.WithText)
					{ field = 0.6; }

					// Fits 90% of the cell when the symbol has text, otherwise 60%, and takes the
					// smaller ratio; for example, a cell of 2000 by 500, a 100 by 40 box and 0.6
					// give 12 and 7.5, so 7.5.
					double scale0 = field * columnWidthOfReal / item.BoundingBox.Width;
					double scale1 = field * rowHeightOfReal / item.BoundingBox.Height;
					scaleArg.Scale = System.Math.Min(scale0, scale1);
					scale.Scale(scaleArg);
				}

				if (entity0 is IRotate rotate)
				{
					RotateArg rotateArg = new RotateArg();
					rotateArg.BasePoint = basePoint;
					Matrix planeVM = Matrix.FromPlane(selectedPoint.Normal, selectedPoint.Vector);
					rotateArg.RotateMatrix = planeVM;
					if (entity0 is ValleLia.Entities.General.Text text && text.TextType == Text.DrawingType.Normal)
					{
						//エンティティを回転すると、文字表示タイプが通常でないと文字が右左ひっくり返ってしまう
						text.TextType = Text.DrawingType.Revers;
						// Text direction is reset to X before the turn, so the plane matrix alone
						// sets its final direction.
						text.Vector = Point.XVector;
						rotate.Rotate(rotateArg);

						text.TextType = Text.DrawingType.Normal;
					}
					else
					{
						rotate.Rotate(rotateArg);
					}
				}

				if (entity0 is CommonEntity commonEntity)
				{
					Viewport viewport = selectedPoint.Viewport;
					Layout layout = selectedPoint.Layout;
					commonEntity.SetCommonMode(layout, viewport, DesignPanel.ModelMode);

					commonEntity.LayerID = GetLayerID();
					// A zero pen value on the primitive falls back to the panel; the width falls
					// back to MarkPenWidth and otherwise uses the absolute value.
					commonEntity.PenColor = (primitive.GetPenColor() == 0) ? DesignPanel.Color :
																			   primitive.GetPenColor();
					commonEntity.PenWidth = (primitive.GetPenWidth() == 0) ? panel.MarkPenWidth :
																				System.Math.Abs(primitive.GetPenWidth());
					commonEntity.PenPattern = (primitive.GetPenPattern() == 0) ? DesignPanel.Pattern :
																					 primitive.GetPenPattern();
					commonEntity.AlwaysPaint = true;
					commonEntity.FrontDraw = true;
				}
			}

			primitiveEntities.Add(templates);
			GC.KeepAlive(this);
			return primitiveEntities;
		}
		/// <summary>
		/// Accepts only facility entities that are available on the list and, while a search
		/// viewport is set, drawn in it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool EnableSelectingEntity(DbEntity entity)
		{
			FacilityEntity e;
			if (!(entity is FacilityEntity facilityEntity))
			{ return false; }
			else
			{ 
				e = facilityEntity;
				if (!e.IsAvailableOnDesignSymbolList())
				{
					GC.KeepAlive(this);
					return false;
				}
				if (searchViewport != null && 
					!e.IsDraw(searchViewport))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}
		#endregion
		#region イベント
		/// <summary>
		/// Switching the target mode drops the selection and the search viewport. Modes other than
		/// Selection rebuild at once; CurrentViewport keeps its old list until the first cursor
		/// move finds a viewport.
		/// </summary>
		private void OnRadioChanged(object sender, EventArgs e)
		{
			selectEntity.Clear();
			searchViewport = null;
			if (panel.TargetType == DesignSymbolListCreatePanel.TargetTypes.Selection)
			{
				SelectItem = selectEntity;
			}
			else
			{
				CreateSymbolItemList();
				SelectItem = selectPoint;
			}
			SetOperationMessage();
		}
		/// <summary>
		/// A second click on the same button cancels the pick, so the button acts as a toggle.
		/// </summary>
		private void OnTextSettingSpuitClicked(object sender, EventArgs e)
		{
			string key = "TextSetting";

			if (IsSpuiting() && key == GetSpuitKey())
			{
				CancelSpuit();
				panelTextFormat.TextSettingSpuitChecked = false;
			}
			else
			{
				StartSpuit(key, "Choose text referring to format", "Dropper");
				panelTextFormat.TextSettingSpuitChecked = true;
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
