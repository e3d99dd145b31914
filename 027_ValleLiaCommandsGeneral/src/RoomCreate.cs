/*
 * Lets the user draw a room zone on a plan, either as a rectangle from two diagonal points (Mode
 * 0) or as a polygon from successive points (any other mode), optionally with a space-attribute
 * label drawn with a lead line to the room. OnInitialize builds the panels and wires their events,
 * and OnStart applies the mode prompt and the initial layer. While points are picked, SetEntity
 * rebuilds a temporary Zone from them, and CreateSpaceAttribute rebuilds the label. To commit, the
 * code cancels the temporary entities, registers the room name and colour through
 * UpdateZoneSetting, rebuilds the entities as final and flushes them. The shared fields entity and
 * attributeEntity are set to null after each cancel or flush, so the next SetEntity creates fresh
 * entities instead of changing committed ones.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Shading;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;
using Message = ValleLia.Application.Message;
using Layer = ValleLia.Drawing.Layer;
using Viewport = ValleLia.Drawing.Viewport;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 「部屋を作成」コマンド
	/// </summary>
	public class RoomCreate : Command
	{
		/// <summary>
		/// 選択した点のアイテム
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// コンテキストパネル
		/// </summary>
		private RoomCreatePanel panel;
		/// <summary>
		/// 空間属性を作成パネル
		/// </summary>
		private SpaceAttributeCreatePanel attributePanel;

		/// <summary>
		/// 部屋
		/// </summary>
		private ValleLia.Entities.General.Zone entity;
		/// <summary>
		/// 空間属性
		/// </summary>
		private RouteInfomationText attributeEntity;

		/// <summary>
		/// 仮登録用の部屋名
		/// </summary>
		private static readonly string TemporaryRoomName = "___REBRO_ROOM_TEMP___";

		/// <summary>
		/// レイヤ選択パネルの初期値を求めるための部分文字列
		/// </summary>
		private const string LayerInitialKey = "ツール\\部屋\\";

		/// <summary>
		/// テキストの文字修飾設定
		/// </summary>
		private TextFormatSetting textFormatSetting;

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public RoomCreate()
		{
			this.DelayUpdateEntityTree = true;
		}

		/// <summary>
		/// 初期化処理。
		/// </summary>
		/// <param name="cmd">複数行の入力をスペースで区切って部分文字列に分割したもの</param>
		/// <param name="args">指定子の後ろの引数</param>
		/// <param name="selectEntity">選択アイテム</param>
		/// <returns>初期化が正常に動作した場合は TRUE、ユーザーが中断した場合は FALSE
		/// </returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The room is built only from points picked by this command, so any selection carried
			// in from before is dropped.
			selectEntity.Clear();
			this.selectPoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.PlanPoint | SelectPoint.SelectModeFlags.PlanLine, };
			panel = new RoomCreatePanel(this.FloorHeightSetting);
			attributePanel = new SpaceAttributeCreatePanel(this, this.GetCustomPropertyNamesDic());

			// The room-colour choices in the panel come from the current zone setting's room list.
			panel.SetColorsFromZoneSetting(ZoneSetting.Clone());

			attributePanel.SetDesigns(this.Colors, this.Widths, this.Patterns);

			// The same layer key is passed again to SetLayerInitial in OnStart to choose the
			// starting layer.
			AddLayerPanel(LayerPanelValueType.Plane, LayerInitialKey);

			AddDesignPanel(DesignPanelValueType.FillMode | DesignPanelValueType.Width | DesignPanelValueType.Pattern | DesignPanelValueType.Color, false, true, true, true, false);
			AddPanel(this.panel, 20);
			AddPanel(this.attributePanel, 20);

			panel.ModeChanged += new EventHandler(ModeChanged);
			panel.RoomColorChanged += new EventHandler(RoomColorChanged);
			panel.SpuitClicked += new EventHandler(SpuitClicked);
			panel.RoomListClicked += new EventHandler(RoomListClicked);
			attributePanel.PanelChanged += new EventHandler(AttributePanelChanged);
			attributePanel.ButtonTextFormat_Clicked += new EventHandler(AttributeTextFormatButton_Clicked);

			// GC.KeepAlive only keeps this instance reachable up to this point; the same call at
			// the exits of later methods has no other effect.
			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// コマンド処理を開始
		/// </summary>
		public override void OnStart()
		{
			SetSelectionMode();
			SelectItem = this.selectPoint;

			// SetSelectionMode runs before SelectItem is assigned, so the prompt and angle pitch
			// match the panel's mode from the first pick.
			SetLayerInitial(RoomCreate.LayerInitialKey);
		}

		/// <summary>
		/// コマンド処理を終了
		/// </summary>
		public override void OnEnd()
		{
			this.selectPoint.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ユーザー モードが変更された場合に呼び出される
		/// </summary>
		public override void OnModeChanged()
		{
		}

		/// <summary>
		/// データを確定
		/// </summary>
		public override void OnEnter()
		{
			// Only polygon mode reaches three or more points here, because Mode 0 commits or backs
			// out as soon as its second point arrives. With fewer points, Enter ends the command.
			if (this.selectPoint.Count >= 3)
			{
				// These checks repeat the ones in OnSelectChangedPoint. A failure leaves the
				// picked points in place, so the user can fix the panel and press Enter again.
				if (string.IsNullOrEmpty(panel.RoomName))
				{
					Message.Error("部屋名を指定してください。");
					GC.KeepAlive(this);
					return;
				}
				else if (panel.RoomHeight <= 0)
				{
					Message.Error("天井高さ（天端高さ - 下端高さ）に０以下の数値は指定できません。");
					GC.KeepAlive(this);
					return;
				}
				else if (CheckLayerIDAndFloor(panel.FloorName1) != 0)
				{
					// レイヤが対象の場合は処理しない
					GC.KeepAlive(this);
					return;
				}

				// entity is the temporary polygon that OnSelectChangedPoint built from the picked
				// points. A self-crossing outline is discarded without being committed.
				if (entity.IsCrossArea())
				{
					Message.Error("他の辺と交差した部屋を作成することはできません。");
					this.CancelUpdateEntities();
					entity = null;
					attributeEntity = null;
				}
				else
				{
					// The commit order matters. Temporary entities are cancelled and the fields
					// nulled, so SetEntity creates new entities; the room list is updated;
					// SetEntity(null, false) rebuilds the room without a hover point or rubber
					// colour; then FlushUpdateEntities commits it.
					this.CancelUpdateEntities();
					entity = null;
					attributeEntity = null;
					UpdateZoneSetting();
					SetEntity(null, false);
					this.FlushUpdateEntities();
					// The fields are nulled again after the flush, so later previews cannot modify
					// the committed room.
					entity = null;
					attributeEntity = null;
					panel.UpdateHistory();
					panel.SetColorsFromZoneSetting(ZoneSetting.Clone());
				}

				// The command stays active for the next room. Only the picked points and base
				// point are reset.
				this.selectPoint.Clear();
				this.selectPoint.SetBasePoint();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// データを確定可能かを指定
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// With no points picked, Enter is allowed so that it ends the command. In Mode 0 with
			// points picked, Enter is never enabled, because that mode commits on its own.
			if (this.selectPoint.Count == 0)
			{
				status.Enabled = true;
			}
			else if (panel.Mode == 1 && this.selectPoint.Count >= 3)
			{
				PointArray pa = this.selectPoint.GetPoints();
				// Near-duplicate points do not count. For example, picks A, B, B leave two points
				// after RemoveNearPoint, so Enter stays disabled.
				pa.RemoveNearPoint(true);
				status.Enabled = pa.Count >= 3;
			}
			else
			{
				status.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る
		/// </summary>
		public override void OnBack()
		{
			// Once this command has flushed something, Back undoes it. With nothing flushed, Back
			// ends the command.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// 戻るが可能かを指定
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドのコンテキストフォーム生成時に呼ばれる
		/// </summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets its own copies of both panels, initialised from the live ones.
			// Only the spuit and room-list handlers are attached here; the copy p2 gets none.
			ContextPanel cp = new ContextPanel();

			var p1 = new RoomCreatePanel(this.FloorHeightSetting);
			p1.InitContextPanel(this.panel);
			p1.SetColorsFromZoneSetting(ZoneSetting.Clone());
			p1.SpuitClicked += new EventHandler(SpuitClicked);
			p1.RoomListClicked += new EventHandler(RoomListClicked);

			cp.AddControl(p1);
			cp.AddSeparator();

			var p2 = new SpaceAttributeCreatePanel(this, this.GetCustomPropertyNamesDic());
			p2.SetDesigns(this.Colors, this.Widths, this.Patterns);
			p2.InitContextPanel(this.attributePanel);

			cp.AddControl(p2);

			contextForm.Panel = cp;

			GC.KeepAlive(this);
		}


		/// <summary>
		/// 点を選択する直前に呼び出される。
		/// 断面からは選択できない。
		/// </summary>
		/// <param name="tempItem"></param>
		/// <returns>TRUE の場合は選択する</returns>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// 対象のレイヤチェック
			if (CheckLayerIDAndFloor(panel.FloorName1) != 0)
			{
				// レイヤが対象の場合は処理しない
				GC.KeepAlive(this);
				// The point is refused whenever CheckLayerIDAndFloor returns non-zero for the
				// panel's floor.
				return false;
			}

			// 断面は選択できない
			double d = 0; // 視線と面の法線のなす角
			Point v = Point.ZVector;
			// A picked surface whose normal is near 90° from Z is vertical, as in a section view.
			// For example, normal (1,0,0) gives 90 and is refused, while a plan normal (0,0,1)
			// gives 0 and is accepted.
			d = Point.Angle(tempItem.Normal, v);
			if (Angle.IsNear(d, 90))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 点を選択中のマウス座標が移動した時に
		/// 他の処理を実装したい場合はオーバーライド
		/// </summary>
		/// <param name="tempItem">選択中の点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The preview starts only after the first point. The hover point acts as the tentative
			// second corner, or as the next vertex in polygon mode.
			if (this.selectPoint.Count >= 1)
			{
				SetEntity(tempItem, true);
			}
		}

		/// <summary>
		/// 点を選択中のマウスが終了した時に
		/// 他の処理を実装したい場合はオーバーライド
		/// </summary>
		public override void OnLeavePoint()
		{
			if (this.selectPoint.Count >= 1)
			{
				// The preview is redrawn without the hover point. In Mode 0 with only one point,
				// SetEntity finds no second point and returns, so the existing preview is left
				// unchanged.
				SetEntity(null, true);
			}
		}

		/// <summary>
		/// 選択情報が更新された
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// Zero points, for example after Back removes the first pick, means any preview room
			// and label are discarded.
			if (this.selectPoint.Count == 0)
			{
				if (entity != null)
				{
					this.CancelUpdateEntities();
					entity = null;
					attributeEntity = null;
				}
				this.selectPoint.SetBasePoint();
			}
			else
			{
				if (panel.Mode == 0)
				{
					if (this.selectPoint.Count >= 2)
					{
						Point zv = selectPoint[0].Point;
						// v is the diagonal. v1 is the second point's direction, and v2 is
						// perpendicular to it within the surface. For example, v1=(1,0,0) and
						// normal (0,0,1) give v2=(0,1,0).
						Point v = this.selectPoint[1].Point - zv;
						Point v1 = this.selectPoint[1].Vector;
						Point v2 = Point.Cross(this.selectPoint[1].Normal, v1);
						// Both parts of the diagonal must be non-zero, or the rectangle would be
						// flat. A diagonal of (5,3,0) gives 5 and 3 and is accepted; (5,0,0) gives
						// 0 along v2, so the second point is dropped with Back.
						if (!Calc.IsNearZero(v.ComponentsOfVector(v1))
							&& !Calc.IsNearZero(v.ComponentsOfVector(v2)))
						{
							// A failed check drops only the second point, so the first corner
							// survives while the panel is corrected.
							if (string.IsNullOrEmpty(panel.RoomName))
							{
								Message.Error("部屋名を指定してください。");
								this.selectPoint.Back();
								GC.KeepAlive(this);
								return;
							}
							else if (panel.RoomHeight <= 0)
							{
								Message.Error("天井高さ（天端高さ - 下端高さ）に０以下の数値は指定できません。");
								this.selectPoint.Back();
								GC.KeepAlive(this);
								return;
							}
							// This is the same cancel, register, rebuild and flush sequence that
							// OnEnter uses, run here as soon as a valid diagonal exists.
							this.CancelUpdateEntities();
							entity = null;
							attributeEntity = null;
							UpdateZoneSetting();
							SetEntity(null, false);
							this.FlushUpdateEntities();

							entity = null;
							attributeEntity = null;
							panel.UpdateHistory();
							panel.SetColorsFromZoneSetting(ZoneSetting.Clone());

							this.selectPoint.Clear();
							this.selectPoint.SetBasePoint();
						}
						else
						{
							this.selectPoint.Back();
							GC.KeepAlive(this);
							return;
						}
					}
					else if (this.selectPoint.Count >= 1)
					{
						// After the first corner, it becomes the base point for rubber-banding to
						// the second.
						Point p = this.selectPoint[0].Point;
						this.selectPoint.SetBasePoint(p);
					}
				}
				else
				{
					// In polygon mode each new vertex rebuilds the preview. The base point moves
					// to the last vertex, so the next segment is measured from it.
					SetEntity(null, true);
					int i = this.selectPoint.Count - 1;
					this.selectPoint.SetBasePoint(this.selectPoint[i].Point);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// スポイトで選択した場合に
		/// 他のプロパティも設定したい場合はオーバーライド
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="entity">選択したエンティティ</param>
		/// <returns>TRUE の場合にスポイトの処理を行う</returns>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// Only Zone entities that are rooms can be picked with the spuit. Anything else is
			// refused before OnSpuitedEntity runs.
			Entities.General.Zone zone = entity as Entities.General.Zone;
			if (zone == null) return false;

			// 部屋以外はスポイトで選択できない
			if (!zone.IsRoom)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// スポイトで選択した場合に
		/// 他のプロパティも設定したい場合はオーバーライド
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="entity">選択したエンティティ</param>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			ValleLia.Entities.General.Zone zone = entity as ValleLia.Entities.General.Zone;
			if (zone != null)
			{
				// 部屋以外は対象外
				if (!zone.IsRoom)
				{
					GC.KeepAlive(this);
				}
				else
				{
					// The picked room's name, floor and floor height go into the panel, with both
					// floor names set to its base floor. Its Depth becomes the room height.
					panel.RoomName = zone.ZoneName;
					panel.HeightValue1 = zone.FloorHeight;
					panel.FloorName1 = zone.BaseFloorName;
					panel.FloorName2 = zone.BaseFloorName;
					panel.RoomHeight = zone.Depth;

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// オプション値が変更された場合に発生するアプリケーションのイベント ハンドラを呼び出す
		/// </summary>
		public override void OnOptionSettingsChanged()
		{
			if (this.attributePanel != null)
			{
				this.attributePanel.OnOptionSettingsChanged();
			}
			GC.KeepAlive(this);
		}

		#region "内部メソッド"

		// モード変更
		private void ModeChanged(object sender, EventArgs e)
		{
			// The two modes read picked points differently, so a mode switch discards the preview
			// and all points. It then refreshes the prompt and angle pitch.
			this.CancelUpdateEntities();
			entity = null;
			attributeEntity = null;
			this.selectPoint.Clear();
			this.selectPoint.SetBasePoint();
			SetSelectionMode();
		}

		// 部屋色
		private void RoomColorChanged(object sender, EventArgs e)
		{
			RepeatTemp();
		}

		// スポイトボタン押下
		private void SpuitClicked(object sender, EventArgs e)
		{
			StartSpuit("参照する部屋を選択します。");
		}

		// 部屋名リストボタン押下
		private void RoomListClicked(object sender, EventArgs e)
		{
			// The dialog works on ZoneSetting.Clone(). The zone-settings entity is replaced and
			// flushed only when the returned setting differs from the current one. The panel
			// colours and room name are updated on every OK.
			RoomListDialog f = new RoomListDialog(this.ZoneSetting.Clone());
			if (ModalDialog.Show(f) == DialogResult.OK)
			{
				ZoneSetting design = f.GetZoneSetting();
				if (!this.ZoneSetting.Equals(design))
				{
					this.CancelUpdateEntities();
					entity = null;
					attributeEntity = null;
					GetZoneSettingsEntity().Set(design);
					this.FlushUpdateEntities();
				}
				panel.SetColorsFromZoneSetting(design);
				panel.RoomName = f.SelectedRoomName;
			}
			GC.KeepAlive(this);
		}

		// 空間属性のパネル値変更
		private void AttributePanelChanged(object sender, EventArgs e)
		{
			this.CancelUpdateEntities();
			entity = null;
			attributeEntity = null;
			// When RepeatTemp returns false, the preview is rebuilt directly from the current
			// points with the new attribute settings.
			if (!RepeatTemp())
			{
				SetEntity(null, true);
			}
		}

		/// <summary>
		/// 空間属性の文字修飾ボタンが押された時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AttributeTextFormatButton_Clicked(object sender, EventArgs e)
		{
			// レイヤの色を取得し、空間属性パネルに設定。
			int color;
			// The label defaults to the current layer's pen colour, or to the layer panel's
			// default when no layer is found. The colour is narrowed to short for SetLayerDesign.
			Layer l = Layers.FindLayer(GetLayerID());
			if (l != null)
			{
				color = l.PenColor;
			}
			else
			{
				color = this.LayerPanel.DefaultLayerPenColor;
			}
			attributePanel.SetLayerDesign((short)color, DesignPanel.LayerWidth, DesignPanel.LayerPattern);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 部屋名リストを更新
		/// </summary>
		private void UpdateZoneSetting()
		{
			// The room name and colour are read from the panel before the setting is changed, and
			// are used to match rooms below.
			var name = panel.RoomName;
			var color = Color.FromArgb(panel.RoomColor);
			var ss = ZoneSetting;
			var roomcate = ss.GetRoomCategory();
			if (roomcate == null)
			{
				roomcate = ss.AddRoomCategory();
			}
			// If the room name is new, it is added with the panel colour. If it exists with
			// another colour, it is recoloured. If it exists with the same colour, nothing changes
			// and the method returns before anything is pushed or redrawn.
			var roomdata = roomcate[panel.RoomName];
			if (roomdata == null)
			{
				var newRoomData = new ZoneData(panel.RoomName, color);
				roomcate.Add(newRoomData);
			}
			else if (roomdata.Color != color)
			{
				roomdata.Color = color;
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}

			var settings = GetZoneSettingsEntity();
			// The updated setting is pushed to the zone-settings entity, together with the zone
			// check-mode flag.
			settings.Set(ss, this.CheckModeSetting.IsZoneCheckMode());

			// 平面区画のチェック専用モードの場合は、描画の反映処理は行わない。
			if (!this.CheckModeSetting.IsZoneCheckMode())
			{
				// 同名の部屋エンティティを更新
				var rooms = Zones.GetRoomCategory();
				if (rooms != null)
				{
					// Only rooms with this name and ExternalID 0 are redrawn, so a recoloured name
					// shows on existing rooms.
					foreach (var d in rooms)
					{
						if (d.ZoneName == name && d.ExternalID == 0)
						{
							if (FindEntity(d.ID) is Entities.General.Zone z)
							{
								z.UpdateDrawEntity();
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 空間属性を設定
		/// </summary>
		private void CreateSpaceAttribute()
		{
			// One label entity is reused across previews until a cancel or commit nulls it.
			if (attributeEntity == null)
			{
				attributeEntity = (RouteInfomationText)this.CreateEntity(typeof(RouteInfomationText));
			}
			TextFormatSetting style = attributePanel.TextFormatSetting;
			TextDecorationSetting textdecoration = attributePanel.TextDecorationSetting;

			ModelMode mode = ModelMode.OneViewPlane;
			// ViewType "Common" and "CommonTopPlane" select their modes. Any other value keeps
			// OneViewPlane.
			if (textdecoration.ViewType == "Common")
			{
				mode = ModelMode.Common;
			}
			else if (textdecoration.ViewType == "CommonTopPlane")
			{
				mode = ModelMode.CommonTopPlane;
			}
			attributeEntity.SetCommonMode(null, CurrentViewport, mode);

			// 表示サイズの自動調整は使用しない
			attributeEntity.AutoResizeOfOffset = false;

			// 空間属性の図面尺度補正
			if (attributePanel.StandardScale < 0)
			{
				// A negative StandardScale means automatic: the inverse of the viewport's
				// transform scale, falling back to the owner drawing surface, then to 1. For
				// example, a TransformScale of 0.01 gives 100. The zero checks avoid division by
				// zero.
				if (CurrentViewport != null && CurrentViewport.TransformScale != 0)
				{
					var scale = 1 / CurrentViewport.TransformScale;
					attributeEntity.StandardScale = scale;
				}
				else if (attributeEntity.OwnerDrawingSurface != null && attributeEntity.OwnerDrawingSurface.TransformScale != 0)
				{
					var scale = 1 / attributeEntity.OwnerDrawingSurface.TransformScale;
					attributeEntity.StandardScale = scale;
				}
				else
				{
					attributeEntity.StandardScale = 1;
				}
			}
			else
			{
				attributeEntity.StandardScale = attributePanel.StandardScale;
			}

			attributeEntity.FontName = style.FamilyName;
			attributeEntity.Bold = style.Bold;
			attributeEntity.Italic = style.Italic;
			attributeEntity.Lateral = false;
			attributeEntity.Size = style.TextSize;
			attributeEntity.FontRatio = style.Magnification;
			attributeEntity.CharVacancy = style.Space;
			attributeEntity.LineVacancy = style.LineSpace;
			attributeEntity.HorizontalMargin = style.LeftRightMargin;
			attributeEntity.VerticalMargin = style.TopBottomMargin;
			attributeEntity.TextType = Primitives.Text.DrawingType.RoomRegion; // 室名称
			attributeEntity.Decoration = StringConvert.ToEnum<Primitives.Text.DecorationType>(textdecoration.DecorationType);
			attributeEntity.DecorationSize = textdecoration.DecorationSize;
			attributeEntity.Background = attributePanel.IsClearBackGround;
			attributeEntity.OriginFormat = attributePanel.StringFormat;
			attributeEntity.HaveLine = false;
			attributeEntity.ArrowType = EdgeMark.Type.None;
			attributeEntity.ArrowL = 3.0f;
			attributeEntity.ArrowW = 2.0f;
			attributeEntity.ArrowD = 1.5f;
			attributeEntity.DuctLead = RouteInfomationText.DuctLeadType.Center;
			attributeEntity.Placement = Drawing.Text.Alignment.Right;
			if (LayerPanel.ManualChecked)
			{
				// レイヤを手動指定
				attributeEntity.LayerID = GetLayerID();
			}
			else
			{
				// 空間属性のレイヤは、部屋作成時のレイヤと同じ物を使用
				attributeEntity.LayerID = entity.LayerID;
			}
			// The pen settings come from the decoration settings, unlike the font settings above,
			// which come from the text format.
			attributeEntity.PenColor = textdecoration.Color;
			attributeEntity.PenWidth = textdecoration.Width;
			attributeEntity.PenPattern = textdecoration.PenPattern;
			attributeEntity.Tentative = textdecoration.IsTentative;
			attributeEntity.BaseAlignment = Drawing.Text.Alignment.Left;
			attributeEntity.BaseAlignmentManualed = false;
			// 基点
			Point bp = entity.BasePoint;
			// The label is anchored at the room's base point, so it follows the room on every
			// preview rebuild.
			attributeEntity.BasePoint = bp;
			// 法線
			Point normal = Point.ZVector;
			attributeEntity.Normal = normal;
			// 方向
			Point vector = Point.XVector;
			attributeEntity.Vector = vector;
			// 引出し先
			Point lp = entity.GetRouteInfomationBasePoint(false);
			// オフセット
			Point offset = Point.Empty;
			attributeEntity.Offset = offset;
			ValleLia.Entities.General.Zone zone;
			ValleLia.Entities.General.Zone zone1;
			// 引き出し線を設定
			zone = this.entity;
			zone1 = this.entity;
			// The lead line links the label to this room by its ExternalID and ID, ending at the
			// room's lead point lp.
			this.attributeEntity.AddLeadLineEntity(zone.ExternalID, zone1.ID, lp);
			// 引出し角度拘束は水平引出しで固定
			attributeEntity.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Horizon;
			attributeEntity.TextPositionLocked = textdecoration.IsFixPos;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンティティを設定
		/// </summary>
		/// <param name="tempPoint">選択中の点</param>
		/// <param name="isTemp">仮登録か</param>
		private void SetEntity(SelectedPoint tempPoint, bool isTemp)
		{
			// Without a first point there is nothing to build, and the method returns before any
			// entity is created.
			SelectedPoint spoint = this.selectPoint[0];
			if (spoint == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (entity == null)
			{
				// The Zone is created once and then updated in place on each call, until a cancel
				// or commit nulls the field.
				entity = (ValleLia.Entities.General.Zone)this.CreateEntity(typeof(ValleLia.Entities.General.Zone));
			}

			entity.SetCommonMode(spoint.Layout, spoint.Viewport, ModelMode.Common);
			entity.LayerID = GetLayerID();

			entity.PenWidth = DesignPanel.Width;
			entity.PenPattern = DesignPanel.Pattern;
			entity.Paint = DesignPanel.Paint;

			entity.ZoneCategory = "___ROOM___";

			entity.ZoneName = panel.RoomName;
			// Only temporary previews get the rubber colour. The committed room uses Color.Empty.
			entity.ZoneRubberColor = (isTemp) ? Color.FromArgb(panel.RoomColor) : Color.Empty;

			// 座標設定
			PointArray points;
			if (panel.Mode == 0)
			{
				// 点を指定
				points = new PointArray();
				SelectedPoint tpoint;
				// Once the second point is picked, it takes precedence over the hover point.
				if (this.selectPoint.Count >= 2)
				{
					tpoint = this.selectPoint[1];
				}
				else
				{
					tpoint = tempPoint;
				}
				if (tpoint == null)
				{
					GC.KeepAlive(this);
					return;
				}
				// 1点目
				Point op = spoint.Point;
				// 2点目
				Point tp = tpoint.Point;
				Point tv = tpoint.Vector;
				Point tn = Point.Cross(tpoint.Normal, tv);
				// The example values here are op=(0,0), tp=(5,3), tv=(1,0,0) and tn=(0,1,0), which
				// give dp=(5,3).
				Point dp = tp - op;
				// 1点目
				points.Add(op);
				// 3点
				Point v = tv * dp.ComponentsOfVector(tv);
				// Continuing the example, p3=(5,0) and p4=(0,3). The order op, p3, tp, p4 walks
				// the rectangle's edges.
				Point p3 = op + v;
				points.Add(p3);
				// 2点目
				points.Add(tp);
				// 4点目
				Point n = tn * dp.ComponentsOfVector(tn);
				Point p4 = op + n;
				points.Add(p4);
			}
			else
			{
				// 点連続
				points = this.selectPoint.GetPoints();
				if (tempPoint != null)
				{
					// The hover point is added as a tentative last vertex of the polygon.
					points.Add(tempPoint.Point);
				}
			}
			// Near-duplicate points are removed before the outline is stored, as in OnEnterStatus.
			points.RemoveNearPoint(true);

			// 高さを設定
			entity.BaseFloorName = panel.FloorName1;
			// FloorHeight and Height both take the panel's Height1.
			entity.FloorHeight = panel.Height1;
			entity.Height = panel.Height1;
			// A negative room height is clamped to 0 depth for previews. Both commit paths reject
			// values of 0 or less before reaching this point.
			entity.Depth = System.Math.Max((double)panel.RoomHeight, 0);

			entity.SetPoints(points);

			// 視点を作る
			entity.ResetCGPointOfView();

			// 空間属性
			if (attributePanel.IsCreateSpaceAttribute)
			{
				// The label is built after the room's points are set, because it reads the room's
				// layer, base point and lead point.
				CreateSpaceAttribute();
			}
		}

		// 選択モードに応じてコマンドパネルの表示を変更
		private void SetSelectionMode()
		{
			// This runs from OnStart and ModeChanged, so the prompt and angle pitch follow the
			// panel's mode.
			if (panel.Mode == 0)
			{
				this.OperationMessage = "部屋の対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
				string pitch = "X,Y";
				this.selectPoint.Panel.AnglePitch = pitch;
			}
			else
			{
				this.OperationMessage = "部屋の頂点を指定します。(断面ビューからの指定はできません)";
				string pitch = "15";
				this.selectPoint.Panel.AnglePitch = pitch;
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
