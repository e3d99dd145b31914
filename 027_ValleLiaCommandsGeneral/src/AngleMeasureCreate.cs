/*
 * Runs an interactive command that builds an angle dimension in three stages: a center and a
 * start-direction point, then a sweep angle on a plane, then the position of the dimension arc.
 * base.SelectItem holds the current stage; OnSelectChangedPoint and OnSelectAngleOnPlane move it
 * forward, and OnBack moves it back. Each pointer move in the last stage rebuilds a preview entity
 * through SetEntity, which fills the geometry and then copies the panel settings in SetPanelData.
 * The final pick is validated, then either flushed or cancelled, and the command returns to the
 * first stage for the next dimension. A dropper can copy text format and style from an existing
 * dimension into the panels.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 角度寸法線作成コマンド
	/// </summary>
	public class AngleMeasureCreate : Command
	{
		#region private 変数

		/// <summary>
		/// Preview entity for the current dimension, or null when there is no preview. SetEntity
		/// creates it lazily, and it is cleared after a commit, a step back or ResetEntity.
		/// </summary>
		private AngleMeasure entity;
		/// <summary>
		/// Holds up to two points. Index 0 is the angle center and index 1 sets the start
		/// direction. Its Count chooses the prompt and decides whether Enter ends the command.
		/// </summary>
		private SelectPoint selectPointA;
		private SelectAngleOnPlane selectAngleOnPlane;
		private SelectPoint selectPointB;
		/// <summary>
		/// startAngle is set when the second point is picked. sweepAngle comes from the angle pick
		/// and may be negative; SetEntity turns it into a positive sweep.
		/// </summary>
		private double startAngle;
		private double sweepAngle;
		private MeasureCreatePanelTextFormat panelFormat;
		private MeasureCreatePanelStyle panelStyle;
		private MeasureCreatePanelAffix panelAffix;
		/// <summary>
		/// Key passed to StartSpuit; OnSpuitedEntity only acts on "TextSetting".
		/// </summary>
		private string spuitKey;
		private DesignSubPanelMeasure designSubPanelMeasure;

		#endregion

		#region コマンド初期化

		/// <summary>
		/// レイヤー初期名
		/// </summary>
		private const string LayerInitialKey = "図形\\寸法線\\";

		/// <summary>
		/// コンストラクター
		/// </summary>
		public AngleMeasureCreate()
			: base()
		{
		}

		/// <summary>
		/// コマンドの初期化処理
		/// </summary>
		/// <param name="cmd">コマンド定義(オプション付のエイリアスを含めた文字列配列)</param>
		/// <param name="args">オプションのジャンプ確定文字列</param>
		/// <param name="selectEntity">外部からの選択要素</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The outside selection is discarded, so the command always starts with nothing
			// selected.
			selectEntity.Clear();

			// パネルの作成
			this.panelFormat = new MeasureCreatePanelTextFormat(null, this);
			// These text format options are switched off for angle dimensions before the panel is
			// added.
			this.panelFormat.VisibleBasePosition = false;
			this.panelFormat.VisiblenNoZeroInDecimalPart = false;
			this.panelFormat.VisibleCommaSeparated = false;
			this.panelFormat.VisibleHMargin = false;
			this.panelStyle = new MeasureCreatePanelStyle(null, this.panelFormat, this);
			this.panelAffix = new MeasureCreatePanelAffix();
			this.panelAffix.PrevValueKeyPrefix = "Cmd.General.AngleMeasureCreate.";

			// レイヤー切り換えパネルを追加する
			base.AddLayerPanel(LayerPanelValueType.LayerGroup, LayerInitialKey);

			// 専用設計パネルを作成し、その設計パネルを追加
			this.designSubPanelMeasure = new DesignSubPanelMeasure();
			this.designSubPanelMeasure.TextColors = this.Colors;
			String key = "AngleMeasureCreate.TextColor";
			// Text color read from the application parameters under this key, with 0 as the
			// default.
			this.designSubPanelMeasure.TextColor = ValleLia.Application.Parameters.GetInt16(key, (short)0);

			this.AddDesignPanel(null, this.designSubPanelMeasure, DesignPanelValueType.ColorBox, true, true, true, false, true);

			// The style panel's link-entity and drag-line auto-adjust controls are turned off for
			// this command.
			this.panelStyle.SetLinkEntityVisible(false);
			this.panelStyle.SetAutoAdjustDragLineVisible(false);

			// パネルのサブパネルを追加
			base.AddPanel(this.panelFormat, 20);
			base.AddPanel(this.panelStyle, 20);
			this.AddHeightPanel("Figure2D");
			base.AddPanel(this.panelAffix, 20);

			// The dropper button toggles dropper mode, and the style dialog hook sets paper mode
			// just before the dialog is created.
			this.panelFormat.TextSettingSpuitClicked += new EventHandler(OnTextSettingSpuitClicked);
			this.panelFormat.StyleDialogBeforeCreate += new EventHandler(OnStyleDialogBeforeCreate);

			// 第１点目の選択アイテムを用意
			SelectPoint selectPoint = new SelectPoint();
			this.selectPointA = selectPoint;
			selectPoint.PriorityPointType = SelectSearchPointItem.PriorityPointTypes.None;
			// Only the first-stage picker checks layer and base floor; all three pickers use
			// PriorityPointTypes.None.
			selectPoint.CheckLayerAndBaseFloor = true;

			// 開始角度用の選択アイテムを用意
			SelectAngleOnPlane selectAngleOnplane = new SelectAngleOnPlane();
			this.selectAngleOnPlane = selectAngleOnplane;
			selectAngleOnplane.PriorityPointType = SelectSearchPointItem.PriorityPointTypes.None;

			// 終了角度時の点取得用の選択アイテムを用意
			SelectPoint selectPoint2 = new SelectPoint();
			this.selectPointB = selectPoint2;
			selectPoint2.PriorityPointType = SelectSearchPointItem.PriorityPointTypes.None;

			return true;
		}

		/// <summary>
		/// コマンドの開始処理
		/// </summary>
		public override void OnStart()
		{
			//選択方法の設定
			base.SelectItem = this.selectPointA;

			//操作メッセージ
			this.SetOperationMessage();

			//色の設定
			this.designSubPanelMeasure.EntityColor = base.DesignPanel.Color;

			//レイヤー切り換えパネルのレイヤーの初期値を設定する
			base.SetLayerInitial(LayerInitialKey);
		}

		/// <summary>
		/// コマンドの終了処理
		/// </summary>
		public override void OnEnd()
		{
			// Both point pickers are emptied; the angle picker keeps its plane until SetPlane is
			// called again.
			this.selectPointA.Clear();
			this.selectPointB.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 描画モード切り換え時
		/// </summary>
		public override void OnModeChanged()
		{
			// A drawing-mode change abandons any partial input and the preview and returns to the
			// center pick.
			this.panelFormat.OnModeChanged();
			this.selectPointA.Clear();
			this.selectPointB.Clear();
			this.selectPointA.SetBasePoint();
			base.SelectItem = this.selectPointA;
			this.ResetEntity();
		}

		/// <summary>
		/// Enter確定処理
		/// </summary>
		public override void OnEnter()
		{
			// Enter does something only while waiting for the center with no points picked, and
			// then it ends the command.
			if (object.ReferenceEquals(base.SelectItem, this.selectPointA) && this.selectPointA.Count == 0)
			{
				//開始点無しで終了
				base.CommandEnd();
			}
		}

		/// <summary>
		/// Enter確定受付状態処理
		/// </summary>
		/// <param name="status">コマンドをEnterで確定できるかどうかの状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			//開始点待ちの状態で点の指定のない場合はEnter確定を行う
			status.Enabled = object.ReferenceEquals(base.SelectItem, this.selectPointA) && (this.selectPointA.Count == 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Backキー確定処理
		/// </summary>
		public override void OnBack()
		{
			// Pending preview updates are cancelled first, then the command steps back one stage.
			// From the position pick it goes to the angle pick. From the angle pick it goes to the
			// start-point pick. At the first stage it undoes the last created entity if any were
			// flushed; otherwise it ends the command.
			base.CancelUpdateEntities();
			if (object.ReferenceEquals(base.SelectItem, this.selectPointB))
			{
				this.entity = null;
				base.SelectItem = this.selectAngleOnPlane;
				this.SetOperationMessage();
			}
			else if (object.ReferenceEquals(base.SelectItem, this.selectAngleOnPlane))
			{
				this.entity = null;
				// The angle stage is only reached with two points, so index 1 (the start point) is
				// removed and the center stays. Count then becomes 1 and the prompt returns to
				// "start angle".
				int index = this.selectPointA.Count - 1;
				this.selectPointA.Items.RemoveAt(index);
				base.SelectItem = this.selectPointA;
				this.SetOperationMessage();
			}
			else if (this.FlushCount > 0)
			{
				this.entity = null;
				//一つ前の状態に戻す
				base.Undo();
			}
			else
			{
				// ReSelectOnEnd is set only when Back leaves the command with nothing to undo.
				this.ReSelectOnEnd = true;
				base.CommandEnd();
			}
		}

		/// <summary>
		/// Back確定受付状態処理
		/// </summary>
		/// <param name="status">コマンドをBackで確定できるかどうかの状態</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always accepted, because OnBack has a branch for every stage.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		#endregion

		#region OnShowContextForm

		/// <summary>
		/// 表示されているコンテキストメニューに描画スタイルパネルを表示する
		/// </summary>
		/// <param name="contextForm">コンテキストメニュー</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			//パネルを垂直に並べたいのでContextPanelにする
			ContextPanel contextPanel = new ContextPanel();

			// The context panel stacks the measure format/style controls (with controls unused by
			// angle dimensions hidden), then the height panel, then the affix panel, with
			// separators between them.
			MeasureCreateContext measureContext = new MeasureCreateContext(this);
			measureContext.InitContextPanel(this.panelFormat, this.panelStyle, null);
			measureContext.HideAngleMeasureDisusedControls();
			contextPanel.AddControl(measureContext);
			contextPanel.AddSeparator();

			//高さ値パネルをコンテキストメニューのコントロールパネルに追加
			base.AddHeightPanelToContextPanel(contextPanel);
			contextPanel.AddSeparator();

			// 接頭辞/接尾辞パネル
			MeasureCreatePanelAffix panelAffix = new MeasureCreatePanelAffix();
			panelAffix.InitContextPanel(contextForm, this.panelAffix);
			contextPanel.AddControl(panelAffix);

			contextForm.Panel = contextPanel;

			GC.KeepAlive(this);
		}

		#endregion	

		#region OnMovePoint/OnLeavePoint/OnSelect

		/// <summary>
		/// プレビュー中の座標値取得
		/// </summary>
		/// <param name="tempItem">プレビュー中の座標値</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// No preview is shown while center and start point are being picked; any leftover
			// preview is dropped.
			if (object.ReferenceEquals(base.SelectItem, this.selectPointA))
			{
				this.ResetEntity();
				return;
			}

			// SetEntity reads selectPointA[0] and [1], so this point is reached only after both
			// have been picked.
			this.SetEntity(tempItem);
			this.Invalidate();
		}
		/// <summary>
		/// コマンド内でプレビュー中の座標値のみ初期化
		/// </summary>
		public override void OnLeavePoint()
		{
			this.ResetEntity();
		}

		/// <summary>
		/// 座標値の設定
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (object.ReferenceEquals(base.SelectItem, this.selectPointA))
			{
				// After the first point, it becomes the base point for tracking toward the second
				// point.
				if (this.selectPointA.Count == 1)
				{
					ref readonly Point basePoint = ref this.selectPointA[0].Point;
					//次点用の基準点を登録
					this.selectPointA.SetBasePoint(basePoint);
				}
				else if (this.selectPointA.Count == 2)
				{
					//選択された点から開始角度を求める
					ref readonly Point objectPoint = ref this.selectPointA[0].Point;
					// The center-to-start vector is moved into the plane built from the second
					// point's Normal and Vector. AngleXY in that plane then gives the start angle.
					Point vector = this.selectPointA[1].Point - objectPoint;
					ref readonly Point normal = ref this.selectPointA[1].Vector;
					Matrix mtx = Matrix.ToPlane(this.selectPointA[1].Normal, normal);
					vector *= mtx;

					double startAngle = vector.AngleXY();

					//開始角度を記録
					this.startAngle = startAngle;

					//開始角用の追跡線
					ref readonly Point point3 = ref this.selectPointA[1].Vector;
					ref readonly Point point4 = ref this.selectPointA[1].Normal;
					ref readonly Point point5 = ref this.selectPointA[0].Point;
					// The angle picker works on the plane through the center with the same normal
					// and vector, and starts from startAngle with no range limit.
					this.selectAngleOnPlane.SetPlane(base.DrawingMode, point5, point4, point3, startAngle, SelectAngleOnPlane.AngleRangeMode.None);

					//選択アイテムを角度用に変更
					base.SelectItem = this.selectAngleOnPlane;
				}
				else
				{
					// For any other count, the base point is reset without a point.
					this.selectPointA.SetBasePoint();
				}
			}
			else if (this.selectPointB.Count == 1)
			{
				//線分のパラメータ設定
				this.SetEntity(this.selectPointB[0]);
				StringCollection message = new StringCollection();
				// CheckParameters fills message when it fails. On failure the messages are shown
				// and the preview is cancelled instead of flushed.
				if (this.entity.CheckParameters(message))
				{
					//図形の更新
					base.FlushUpdateEntities();
					// The affix panel registers its values only after a successful flush.
					this.panelAffix.RegistToPinList();
				}
				else
				{
					ValleLia.Application.Message.Error(message);

					//仮のポリゴンメッシュをキャンセル
					base.CancelUpdateEntities();
				}

				//エンティティを解放
				this.entity = null;

				//表示のクリア
				this.selectPointA.Clear();
				// Both pickers are cleared and the first stage is restored, so the command stays
				// active for the next dimension.
				this.selectPointB.Clear();
				this.Invalidate();
				this.selectPointA.SetBasePoint();
				base.SelectItem = this.selectPointA;
			}
			else
			{
				this.ResetEntity();
			}

			// The prompt is refreshed after every branch to match the new SelectItem and point
			// count.
			this.SetOperationMessage();
		}

		#endregion

		#region OnMoveAngleOnPlane/OnLeaveAngleOnPlane/OnSelectAngleOnPlane

		/// <summary>
		/// プレビュー中の角度取得
		/// </summary>
		/// <param name="tempItem">プレビュー中の角度</param>
		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
		}

		/// <summary>
		/// コマンド内での複数線分操作中止
		/// </summary>
		public override void OnLeaveAngleOnPlane()
		{
			this.ResetEntity();
		}

		/// <summary>
		/// 複数線分の各区間で確定
		/// </summary>
		/// <param name="item">確定角度</param>
		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			// The sign is kept here; SetEntity normalizes it when the entity is built.
			this.sweepAngle = item.Angle;

			//選択アイテムを終了点に変更
			base.SelectItem = this.selectPointB;
			this.SetOperationMessage();
		}

		#endregion

		#region OnSpuitingEntity/OnSpuitedEntity

		/// <summary>
		/// スポイトで図形を参照する
		/// </summary>
		/// <param name="key">スポイト対象キー</param>
		/// <param name="entity">参照する図形</param>
		/// <returns>図形がスポイトの対象になれば true が、それ以外(対象外、または図形が指定されていない場合)は false が返ります。</returns>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// Measure or AngleMeasure entities can be picked with the dropper; anything else
			// returns false.
			if (entity is Measure)
				//寸法線
				return true;
			if (entity as AngleMeasure != null)
				//角度寸法線
				return true;

			return false;
		}

		/// <summary>
		/// 参照を終えたスポイト
		/// </summary>
		/// <param name="key">スポイト対象キー</param>
		/// <param name="entity">参照終了時に指示した図形</param>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			// Other keys change nothing except unchecking the dropper button below.
			if (key == "TextSetting")
			{
				//表示書式
				Measure textSetting = entity as Measure;

				// A Measure supplies the text format and the full style. An AngleMeasure is used
				// as a fallback and supplies the format and a smaller style subset, without
				// ShowZero or ShowComma.
				if (textSetting != null)
				{
					TextFormatSetting format = this.panelFormat.Format;
					format.FamilyName = textSetting.FontName;
					format.TextSize = textSetting.FontSize;
					format.Magnification = textSetting.FontRatio;
					format.Bold = textSetting.Bold;
					format.Italic = textSetting.Italic;
					format.Space = textSetting.CharVacancy;
					format.TopBottomMargin = textSetting.VerticalMargin;
					this.panelFormat.Format = format;
					this.panelFormat.Background = textSetting.Background;
					this.panelFormat.StandardScale = textSetting.StandardScale;
					this.panelFormat.Billboard = textSetting.Billboard;
				}
				else
				{
					//同じパネルを使っているので、Format部分だけなら使う
					AngleMeasure angleMeasure = entity as AngleMeasure;
					if (angleMeasure != null)
					{
						TextFormatSetting format = this.panelFormat.Format;
						format.FamilyName = angleMeasure.FontName;
						format.TextSize = angleMeasure.FontSize;
						format.Magnification = angleMeasure.FontRatio;
						format.Bold = angleMeasure.Bold;
						format.Italic = angleMeasure.Italic;
						format.Space = angleMeasure.CharVacancy;
						format.TopBottomMargin = angleMeasure.VerticalMargin;
						this.panelFormat.Format = format;
						this.panelFormat.Background = angleMeasure.Background;
						this.panelFormat.StandardScale = angleMeasure.StandardScale;
						this.panelFormat.Billboard = angleMeasure.Billboard;
					}
				}

				if (textSetting != null)
				{
					//設定
					MeasureStyleSetting style = this.panelStyle.Style;
					// Arrow types are stored in the panel as EdgeMark.Type names; SetPanelData
					// parses them back with StringConvert.ToEnum.
					short arrowType1 = (short)textSetting.ArrowTypeS;
					short arrowType2 = (short)textSetting.ArrowTypeE;
					style.ArrowType1 = ((EdgeMark.Type)arrowType1).ToString();
					style.ArrowType2 = ((EdgeMark.Type)arrowType2).ToString();
					// Arrow sizes are rounded with Calc.Round here and cast back to float in
					// SetPanelData.
					style.ArrowLength = Calc.Round(textSetting.ArrowL);
					style.ArrowWidth = Calc.Round(textSetting.ArrowW);
					style.ArrowDiameter = Calc.Round(textSetting.ArrowD);
					style.DigitNumber = textSetting.DigitNumber;
					style.ShowZero = textSetting.TextShowZero;
					style.ShowComma = textSetting.TextCommaOff;
					style.Offset = textSetting.Offset;
					style.Gap = textSetting.Gap;
					this.panelStyle.Style = style;
					// Both the style panel and the format panel receive the same style.
					this.panelFormat.MeasureStyle = style;
				}
				else
				{
					//同じパネルを使っているので、共通部分用の設定
					AngleMeasure angleMeasure = entity as AngleMeasure;
					if (angleMeasure != null)
					{
						MeasureStyleSetting style = this.panelStyle.Style;
						style.ArrowType1 = ((EdgeMark.Type)angleMeasure.ArrowTypeS).ToString();
						style.ArrowType2 = ((EdgeMark.Type)angleMeasure.ArrowTypeE).ToString();
						style.ArrowLength = Calc.Round(angleMeasure.ArrowL);
						style.ArrowWidth = Calc.Round(angleMeasure.ArrowW);
						style.ArrowDiameter = Calc.Round(angleMeasure.ArrowD);
						style.DigitNumber = angleMeasure.DigitNumber;
						style.Offset = angleMeasure.Offset;
						style.Gap = angleMeasure.Gap;
						this.panelStyle.Style = style;
						this.panelFormat.MeasureStyle = style;
					}
				}
			}

			// The dropper button is unchecked whether or not anything was copied.
			this.panelFormat.TextSettingSpuitChecked = false;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// スポイトキャンセル
		/// </summary>
		/// <param name="key">スポイト対象キー</param>
		public override void OnCancelSpuitEntity(string key)
		{
			this.panelFormat.TextSettingSpuitChecked = false;
			GC.KeepAlive(this);
		}

		#endregion

		#region OnOptionSettingsChanged

		/// <summary>
		/// オプション設定が変更された
		/// </summary>
		public override void OnOptionSettingsChanged()
		{
			// panelStyle is assigned only in OnInitialize, so nothing is forwarded before that.
			if (this.panelStyle != null)
				this.panelStyle.OnOptionSettingsChanged();
			GC.KeepAlive(this);
		}

		#endregion

		#region private メソッド

		/// <summary>
		/// 操作メッセージの設定
		/// </summary>
		private void SetOperationMessage()
		{
			// Prompts: no points means center; one point means start angle; angle stage means end
			// angle; position stage means dimension position.
			if (object.ReferenceEquals(base.SelectItem, this.selectPointA))
			{
				if (this.selectPointA.Count == 0)
				{
					base.OperationMessage = "角度の中心を指定します";
				}
				else
				{
					base.OperationMessage = "開始角度を指定します";
				}
			}
			else if (object.ReferenceEquals(base.SelectItem, this.selectAngleOnPlane))
			{
				base.OperationMessage = "終了角度を指定します";
			}
			else
			{
				base.OperationMessage = "寸法線の位置を指定します";
			}
		}

		/// <summary>
		/// 線分属性値の設定
		/// </summary>
		/// <param name="location">SelectPoint.GetLocation()で取得された記録</param>
		private void SetEntity(SelectedPoint location)
		{
			// Needs two points in selectPointA: focus is the center and distFocus is the
			// start-direction point.
			SelectedPoint focus = this.selectPointA[0];
			SelectedPoint distFocus = this.selectPointA[1];

			if (this.entity == null)
			{
				// Created once and then reused for each pointer move until it is reset or
				// committed.
				this.entity = (AngleMeasure)this.CreateEntity(typeof(AngleMeasure));
			}

			//座標系を設定する
			string baseFloor = location.BaseFloor;
			Viewport viewport = location.Viewport;
			Layout layout = location.Layout;
			this.entity.SetCommonMode(layout, viewport, base.DesignPanel.ModelMode, baseFloor);

			//中心点を格納
			this.entity.CenterPoint = focus.Point;

			//スケール値の設定
			if (entity.IsModel)
			{
				// Model entities with a negative panel scale get an automatic scale. It is the
				// reciprocal of the viewport TransformScale, or else of the drawing surface's, or
				// else 1; for example, TransformScale 0.01 gives 100. Entities that are not model
				// entities get 0.
				if (this.panelFormat.StandardScale < 0)
				{
					if (location != null && location.Viewport != null && location.Viewport.TransformScale != 0)
					{
						double cc = 1 / location.Viewport.TransformScale;
						this.entity.StandardScale = cc;
					}
					else if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
					{
						double cc = 1 / entity.OwnerDrawingSurface.TransformScale;
						this.entity.StandardScale = cc;
					}
					else
					{
						this.entity.StandardScale = 1;
					}
				}
				else
				{
					this.entity.StandardScale = this.panelFormat.StandardScale;
				}
			}
			else
			{
				this.entity.StandardScale = 0;
			}


			//法線とベクトル
			ref readonly Point objectPoint = ref location.Normal;
			ref readonly Point vectorPoint = ref location.Vector;
			this.entity.Normal = objectPoint;
			this.entity.Vector = vectorPoint;

			//半径を取得する
			this.entity.Radius = this.GetDistance(objectPoint, vectorPoint, focus.Point, location.Point);

			//属性(スポイトでのコピーされた場合はそちらを優先する)
			this.entity.LayerID = base.GetLayerID();
			this.entity.PenColor = base.DesignPanel.Color;
			this.entity.PenWidth = base.DesignPanel.Width;
			this.entity.PenPattern = base.DesignPanel.Pattern;

			//表示スタイル
			this.entity.TextColor = this.designSubPanelMeasure.TextColor;

			//角度設定
			double angle = this.sweepAngle;
			// A negative or zero sweep is turned into a positive one by moving the start back. For
			// example, start 30 with sweep -45 becomes start -15 with sweep 45.
			if (angle > 0)
			{
				this.entity.StartAngle = this.startAngle;
				this.entity.SweepAngle = this.sweepAngle;
			}
			else
			{
				this.entity.StartAngle = this.startAngle + angle;
				this.entity.SweepAngle = this.sweepAngle * -1;
			}

			//ドラッグ線の設定
			double distance = this.entity.Radius - this.GetDistance(objectPoint, vectorPoint, focus.Point, distFocus.Point);
			this.entity.DragLength0 = distance;
			this.entity.DragLength1 = this.entity.DragLength0;

			//高さ値補正
			Viewport viewto = location.Viewport;
			// The height is corrected only when the viewport allows height revision and a base
			// floor is given. The picked point's Z is then used.
			if (viewto != null && viewto.EnabledPointReviseHeight && !string.IsNullOrEmpty(location.BaseFloor))
			{
				//入力床上の高さ値で補正する
				this.entity.HeightFromZero = location.Point.Z;
			}

			// Panel settings are copied again on every preview, so panel edits show up on the next
			// move.
			this.SetPanelData();
		}

		/// <summary>
		/// 線分属性値のリセット
		/// </summary>
		private void ResetEntity()
		{
			// Does nothing when there is no preview entity.
			if (this.entity != null)
			{
				//仮の線分をキャンセル
				base.CancelUpdateEntities();
				this.entity = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// ２点間の距離を取得する
		/// </summary>
		/// <param name="normal">法線</param>
		/// <param name="vector">ベクトル</param>
		/// <param name="base">基準点</param>
		/// <param name="point">指定点</param>
		private double GetDistance(Point normal, Point vector, Point @base, Point point)
		{
			// Both points are moved into plane coordinates and measured with DistanceXY, so any
			// difference along the plane's third axis is ignored.
			Matrix to = Matrix.ToPlane(normal, vector);
			@base *= to;
			point *= to;
			double value = @base.DistanceXY(point);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 寸法線の属性値の設定
		/// </summary>
		private bool SetPanelData()
		{
			// Returns false without copying when there is no entity or when the format or style is
			// null; SetEntity ignores the result.
			if (this.entity == null)
				return false;

			//文字高、字間、スペース面と枠伸縮での余白情報
			TextFormatSetting textFormat = this.panelFormat.Format;
			if (textFormat == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			//基礎的な文字属性
			this.entity.FontSize = textFormat.TextSize;
			this.entity.FontRatio = textFormat.Magnification;
			this.entity.FontName = textFormat.FamilyName;
			this.entity.Bold = textFormat.Bold;
			this.entity.Italic = textFormat.Italic;

			//本文余白
			this.entity.VerticalMargin = textFormat.TopBottomMargin;
			this.entity.CharVacancy = textFormat.Space;
			this.entity.Background = this.panelFormat.Background;

			//矢印付角度寸法線情報
			MeasureStyleSetting measureStyle = this.panelStyle.Style;
			if (measureStyle == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			this.entity.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(measureStyle.ArrowType1);
			this.entity.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(measureStyle.ArrowType2);
			this.entity.ArrowL = (float)measureStyle.ArrowLength;
			this.entity.ArrowW = (float)measureStyle.ArrowWidth;
			this.entity.ArrowD = (float)measureStyle.ArrowDiameter;
			this.entity.Gap = measureStyle.Gap;
			this.entity.Offset = measureStyle.Offset;
			this.entity.DigitNumber = measureStyle.DigitNumber;
			this.entity.Billboard = this.panelFormat.Billboard;

			// An unchecked prefix or suffix is written as an empty string, so a value set earlier
			// does not remain on the entity.
			if (this.panelAffix.PrefixChecked)
				this.entity.PrefixString = this.panelAffix.PrefixString;
			else
				this.entity.PrefixString = "";

			if (this.panelAffix.SuffixChecked)
				this.entity.SuffixString = this.panelAffix.SuffixString;
			else
				this.entity.SuffixString = "";

			GC.KeepAlive(this);
			return true;
		}

		private void OnTextSettingSpuitClicked(object sender, EventArgs e)
		{
			this.spuitKey = "TextSetting";
			// A second click while dropper mode with this key is active cancels it; any other
			// state starts it. The button check state follows either way.
			if (this.IsSpuiting() && (this.spuitKey == this.GetSpuitKey()))
			{
				//スポイト解除
				this.CancelSpuit();
				this.panelFormat.TextSettingSpuitChecked = false;
			}
			else
			{
				//スポイト開始
				this.StartSpuit(this.spuitKey, "書式、スタイルを参照する寸法線を選択します", "Dropper");
				this.panelFormat.TextSettingSpuitChecked = true;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ダイアログの作成前イベント
		/// </summary>
		private void OnStyleDialogBeforeCreate(object sender, EventArgs e)
		{
			//用紙モード
			this.panelFormat.PaperMode = base.SelectDrawingMode == DrawingMode.Paper;
			GC.KeepAlive(this);
		}

		#endregion
	}
}
