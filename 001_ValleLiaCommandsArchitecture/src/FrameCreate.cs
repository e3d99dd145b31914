/*
 * Runs the interactive command that places architectural members (beams, pillars, walls, floors,
 * ceilings, roofs and footings) from picked points. OnInitialize reads the style token from cmd[3]
 * and uses it to choose frameStyle and the starting layer. It then builds the style, layer and
 * display panels, the point and angle selectors, and the rubber drawing. OnStart hooks the panel
 * events and makes selectPoint the active selector. OnMovePoint runs on every cursor move: it
 * draws guide lines and calls the Create* helper that matches the style, the panel's RadioType and
 * how many points are picked. OnEnter, OnBack and their status methods confirm, step back or end
 * the command. In the continuous-edge modes, keepBasePoints, keepIDs and isSetBasePoint carry a
 * chain of base points from one member to the next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 構造物作成:桁作成、柱作成などを行うためのクラスを表します。
	/// </summary>
	public partial class FrameCreate : Command
	{
		/// <summary>
		/// 図形をストアするスタイルです。
		/// </summary>
		public FrameCreateStyles frameStyle;

		/// <summary>
		/// 点選択オブジェクトです。
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 角度選択オブジェクトです。
		/// </summary>
		private SelectAngleOnPlane selectAngleOnPlane;

		/// <summary>
		/// 梁です。
		/// </summary>
		private ABeam entityBeam;

		/// <summary>
		/// 柱です。
		/// </summary>
		private APillar entityPillar;

		/// <summary>
		/// 壁です。
		/// </summary>
		private AWall entityWall;

		/// <summary>
		/// 床です。
		/// </summary>
		private AFloor entityFloor;

		/// <summary>
		/// 天井です。
		/// </summary>
		private ACeiling entityCeiling;

		/// <summary>
		/// 屋根です。
		/// </summary>
		private ARoof entityRoof;

		/// <summary>
		/// 基礎です。
		/// </summary>
		private AFooting entityFooting;

		/// <summary>
		/// 相対座標を表示するためのテキストです。
		/// </summary>
		private RouteInfomationText entityText;

		/// <summary>
		/// 構造物作成に使用するスタイルパネルです。
		/// </summary>
		private FrameCreateStylePanel panelStyle;

		/// <summary>
		/// 構造物作成に使用する表示設定パネルです。
		/// </summary>
		private FrameCreateDisplayPanel panelDisplay;

		/// <summary>
		/// コマンド開始時に設定するレイヤ名です。
		/// </summary>
		private string layerName;

		/// <summary>
		/// ラバー図面です。
		/// </summary>
		private RubberOfPrimitive rubberItem;

		/// <summary>
		/// ラバー図面用の点のリストです。
		/// </summary>
		private List<Primitives.Point> rubberPoints;

		/// <summary>
		/// ラバー図面用の直線のリストです。
		/// </summary>
		private List<Primitives.Line> rubberLines;

		/// <summary>
		/// 大分類・中分類のリボンメニューが選択されていたかどうかです。
		/// 構造物作成コマンド開始後に別コマンドが起動したときに元に戻す処理を行うために使用します。
		/// </summary>
		private int startedRibbonSelectedIndex;

		/// <summary>
		/// 基準点のリストです。
		/// </summary>
		private List<Math.Point> keepBasePoints;

		/// <summary>
		/// 保持している図形IDのリストです。
		/// </summary>
		private List<uint> keepIDs;

		/// <summary>
		/// 基準点が確定したかどうかです。
		/// </summary>
		private bool isSetBasePoint;

		/// <summary>
		/// 梁のレイヤ名の初期値です。
		/// </summary>
		private static readonly string BeamLayerInitialKey = @"建築\梁\梁";

		/// <summary>
		/// 鉄骨梁のレイヤ名の初期値です。
		/// </summary>
		private static readonly string BeamHTypeLayerInitialKey = @"建築\梁\鉄骨梁";

		/// <summary>
		/// 柱のレイヤ名の初期値です。
		/// </summary>
		private static readonly string PillarLayerInitialKey = @"建築\柱\柱";

		/// <summary>
		/// 鉄骨柱のレイヤ名の初期値です。
		/// </summary>
		private static readonly string PillarHTypeLayerInitialKey = @"建築\柱\鉄骨柱";

		/// <summary>
		/// 壁のレイヤ名の初期値です。
		/// </summary>
		private static readonly string WallLayerInitialKey = @"建築\壁\";

		/// <summary>
		/// 床のレイヤ名の初期値です。
		/// </summary>
		private static readonly string FloorLayerInitialKey = @"建築\床\";

		/// <summary>
		/// 天井のレイヤ名の初期値です。
		/// </summary>
		private static readonly string CeilingLayerInitialKey = @"建築\天井\";

		/// <summary>
		/// 屋根のレイヤ名の初期値です。
		/// </summary>
		private static readonly string RoofLayerInitialKey = @"建築\屋根\";

		/// <summary>
		/// 基礎のレイヤ名の初期値です。
		/// </summary>
		private static readonly string FootingLayerInitialKey = @"建築\フーチング\";

		/// <summary>
		/// パラメトリックコマンドのインターフェースのインスタンスを生成します。
		/// </summary>
		public FrameCreate()
		{
			// Set in the constructor, so it is already in place before OnInitialize runs.
			EnabledUpdateAutoEnvelope = true;
		}

		/// <summary>
		/// コマンドを初期化します。
		/// </summary>
		/// <param name="cmd">コマンド:タブ区切り文字(ex."A FrameCreate ASFM#1\BeamHaunch")</param>
		/// <param name="args">コマンドパラメータ</param>
		/// <param name="selectEntity">予め選択されている図形</param>
		/// <returns>初期化完了ならtrueを設定します。</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Entities selected before the command started are discarded; the command works only
			// from points picked after it starts.
			selectEntity.Clear();

			// コマンドの値をフレームスタイルに変換
			if (cmd.Length > 3)
			{
				// cmd[3] is the fourth token of the command. If there are three or fewer tokens,
				// or the token matches none of these names, frameStyle keeps its current value,
				// which is the enum default on a new instance. The legacy names map onto current
				// styles; all four Beam*Haunch names become BeamCube, and their haunch shape is
				// applied further down.
				if (cmd[3] == "BeamCube") frameStyle = FrameCreateStyles.BeamCube;
				else if (cmd[3] == "BeamArcType") frameStyle = FrameCreateStyles.BeamArcType;
				else if (cmd[3] == "BeamHType") frameStyle = FrameCreateStyles.BeamHType;
				else if (cmd[3] == "PillarCube") frameStyle = FrameCreateStyles.PillarCube;
				else if (cmd[3] == "PillarCylinder") frameStyle = FrameCreateStyles.PillarCylinder;
				else if (cmd[3] == "PillarHType") frameStyle = FrameCreateStyles.PillarHType;
				else if (cmd[3] == "PillarOType") frameStyle = FrameCreateStyles.PillarOType;
				else if (cmd[3] == "WallNormal") frameStyle = FrameCreateStyles.WallNormal;
				else if (cmd[3] == "WallArcType") frameStyle = FrameCreateStyles.WallArcType;
				else if (cmd[3] == "Floor") frameStyle = FrameCreateStyles.Floor;
				else if (cmd[3] == "Ceiling") frameStyle = FrameCreateStyles.Ceiling;
				else if (cmd[3] == "Roof") frameStyle = FrameCreateStyles.Roof;
				else if (cmd[3] == "FootingCube") frameStyle = FrameCreateStyles.FootingCube;
				else if (cmd[3] == "FootingCubeLean") frameStyle = FrameCreateStyles.FootingCubeLean;
				else if (cmd[3] == "FootingHType") frameStyle = FrameCreateStyles.FootingHType;
				// 過去バージョンコマンド
				else if (cmd[3] == "BeamNormal") frameStyle = FrameCreateStyles.BeamCube;
				else if (cmd[3] == "BeamHaunch") frameStyle = FrameCreateStyles.BeamCube;
				else if (cmd[3] == "BeamOneSideHaunch") frameStyle = FrameCreateStyles.BeamCube;
				else if (cmd[3] == "BeamLevelHaunch") frameStyle = FrameCreateStyles.BeamCube;
				else if (cmd[3] == "Pillar") frameStyle = FrameCreateStyles.PillarCube;
				else if (cmd[3] == "Wall") frameStyle = FrameCreateStyles.WallNormal;
				else if (cmd[3] == "Footing") frameStyle = FrameCreateStyles.FootingCubeLean;
			}
			// 初期レイヤー名
			if (cmd.Length > 3)
			{
				// This chain is separate from the frameStyle chain above, so a new style name must
				// be added to both. If nothing matches, layerName stays null and that null is what
				// OnStart passes to SetLayerInitial.
				if (cmd[3] == "BeamCube" || cmd[3] == "BeamArcType") layerName = BeamLayerInitialKey;
				else if (cmd[3] == "BeamHType") layerName = BeamHTypeLayerInitialKey;
				else if (cmd[3] == "PillarCube" || cmd[3] == "PillarCylinder") layerName = PillarLayerInitialKey;
				else if (cmd[3] == "PillarHType" || cmd[3] == "PillarOType") layerName = PillarHTypeLayerInitialKey;
				else if (cmd[3] == "WallNormal" || cmd[3] == "WallArcType") layerName = WallLayerInitialKey;
				else if (cmd[3] == "Floor") layerName = FloorLayerInitialKey;
				else if (cmd[3] == "Ceiling") layerName = CeilingLayerInitialKey;
				else if (cmd[3] == "Roof") layerName = RoofLayerInitialKey;
				else if (cmd[3] == "FootingCube" || cmd[3] == "FootingCubeLean" || cmd[3] == "FootingHType") layerName = FootingLayerInitialKey;
				// 過去バージョンコマンド
				else if (cmd[3] == "BeamNormal" || cmd[3] == "BeamHaunch" || cmd[3] == "BeamOneSideHaunch" || cmd[3] == "BeamLevelHaunch") layerName = BeamLayerInitialKey;
				else if (cmd[3] == "Pillar") layerName = PillarLayerInitialKey;
				else if (cmd[3] == "Wall") layerName = WallLayerInitialKey;
				else if (cmd[3] == "Footing") layerName = FootingLayerInitialKey;
			}
			// パネルの作成
			panelStyle = new FrameCreateStylePanel();
            panelStyle.floorHeightSetting = this.FloorHeightSetting;
            panelStyle.documentSettings = this.Settings;
			// frameStyle is copied to the panel before the call to SetFrameStyle, which takes no
			// argument and so works from the panel's own fields.
			panelStyle.frameStyle = frameStyle;
			AddPanel(panelStyle, 20);
			panelStyle.SetFrameStyle();
			// 過去バージョンコマンド
			if (cmd.Length > 3)
			{
				// Runs after SetFrameStyle. BeamNormal gives Normal/Normal, BeamHaunch gives
				// Tapper/Tapper, BeamOneSideHaunch gives Tapper/Normal and BeamLevelHaunch gives
				// Level/Level. All four were already mapped to BeamCube above.
				if (cmd[3] == "BeamNormal")
					panelStyle.SetHaunchStyleForOldCommand(ABeam.HaunchStyle.Normal, ABeam.HaunchStyle.Normal);
				else if (cmd[3] == "BeamHaunch")
					panelStyle.SetHaunchStyleForOldCommand(ABeam.HaunchStyle.Tapper, ABeam.HaunchStyle.Tapper);
				else if (cmd[3] == "BeamOneSideHaunch")
					panelStyle.SetHaunchStyleForOldCommand(ABeam.HaunchStyle.Tapper, ABeam.HaunchStyle.Normal);
				else if (cmd[3] == "BeamLevelHaunch")
					panelStyle.SetHaunchStyleForOldCommand(ABeam.HaunchStyle.Level, ABeam.HaunchStyle.Level);
			}
			// Gives the style panel a back-reference to this command.
			panelStyle.FrameCreateCommand = this;
			// レイヤパネルの作成
			int layerPanelRowCount;
			// Footing styles get a three-row layer panel and every other style gets one row. The
			// value type is read from the style panel after it has been configured above.
			if (panelStyle.DesignPanelValueType == DesignPanelValueType.フーチング)
				layerPanelRowCount = 3;
			else
				layerPanelRowCount = 1;
			AddLayerPanel(LayerPanelValueType.改行, layerName, 171, 1, layerPanelRowCount);
			// 表示設定パネルの作成
			panelDisplay = new FrameCreateDisplayPanel();
			// The display panel shares the style panel's value type and this command's Colors,
			// Widths and Patterns lists.
			panelDisplay.ValueType = panelStyle.DesignPanelValueType;
			panelDisplay.Colors = Colors;
			panelDisplay.Widths = Widths;
			panelDisplay.Patterns = Patterns;
			// The layer's pen color, width and pattern are copied only when GetLayerID resolves to
			// an existing layer; otherwise the panel keeps its own values.
			Layer layer = Layers.FindLayer(GetLayerID());
			if (layer != null)
			{
				panelDisplay.LayerColor = layer.PenColor;
				panelDisplay.LayerWidth = layer.PenWidth;
				panelDisplay.LayerPattern = layer.PenPattern;
			}
			// The resist-cover option is shown only for the three steel-section styles (BeamHType,
			// PillarHType and PillarOType).
			switch (frameStyle)
			{
				case FrameCreateStyles.BeamHType:
				case FrameCreateStyles.PillarHType:
				case FrameCreateStyles.PillarOType:
					panelDisplay.ShowResistCover = true;
					break;
				default:
					panelDisplay.ShowResistCover = false;
					break;
			}
			// Its enabled state copies IsResistCover from the matching sub-panel. For any other
			// style EnabledResistCover is left as it was, which does no harm because the option is
			// hidden for them.
			switch (frameStyle)
			{
				case FrameCreateStyles.BeamHType:
					panelDisplay.EnabledResistCover = panelStyle.beamHTypeCreatePanel.IsResistCover;
					break;
				case FrameCreateStyles.PillarHType:
					panelDisplay.EnabledResistCover = panelStyle.pillarHTypeCreatePanel.IsResistCover;
					break;
				case FrameCreateStyles.PillarOType:
					panelDisplay.EnabledResistCover = panelStyle.pillarOTypeCreatePanel.IsResistCover;
					break;
			}
			panelDisplay.DesignSpuitClicked += OnDesignSpuitClicked;
			AddPanel(panelDisplay, 0, true);
			// The style panel keeps a reference to the display panel, in addition to the display
			// panel being added to the command.
			panelStyle.frameCreateDisplayPanel = panelDisplay;

			// 選択の作成
			selectPoint = new SelectPoint();
			// 点生成有り is the selection mode given to the point selector here.
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.点生成有り;
			selectAngleOnPlane = new SelectAngleOnPlane();
			// ラバー図面の作成
			rubberItem = new RubberOfPrimitive();
			// The rubber drawing is drawn in the system rubber color.
			rubberItem.SetFixColor(Application.SystemColors.Rubber);
			rubberPoints = new List<Primitives.Point>();
			rubberLines = new List<Primitives.Line>();
			keepBasePoints = new List<Math.Point>();
			keepIDs = new List<uint>();
			// No base point has been fixed yet, so the continuous-edge modes begin with a fresh
			// chain.
			isSetBasePoint = false;

			return true;
		}

		/// <summary>
		/// コマンドを開始します。
		/// </summary>
		public override void OnStart()
		{
			// The initial layer is applied at start, using the name chosen in OnInitialize (null
			// if the token matched nothing).
			SetLayerInitial(layerName);
			// イベントの設定
			panelStyle.RadioChanged += RadioChanged;
			panelStyle.beamCubeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.beamArcTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.beamHTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.pillarCubeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.pillarCylinderCreatePanel.RadioChanged += RadioChanged;
			panelStyle.pillarHTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.pillarOTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.wallNormalCreatePanel.RadioChanged += RadioChanged;
			panelStyle.wallArcTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.floorCreatePanel.RadioChanged += RadioChanged;
			panelStyle.ceilingCreatePanel.RadioChanged += RadioChanged;
			panelStyle.roofCreatePanel.RadioChanged += RadioChanged;
			panelStyle.footingCubeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.footingCubeLeanCreatePanel.RadioChanged += RadioChanged;
			panelStyle.footingHTypeCreatePanel.RadioChanged += RadioChanged;
			panelStyle.beamHTypeCreatePanel.ResistCoverChanged += ResistCoverChanged;
			panelStyle.pillarHTypeCreatePanel.ResistCoverChanged += ResistCoverChanged;
			panelStyle.pillarOTypeCreatePanel.ResistCoverChanged += ResistCoverChanged;
			// ビューに表示する図形などを作成
			AddRubberItem(rubberItem);
			SelectItem = selectPoint;
			// World-point mode is on only when the style is a pillar, floor, ceiling, roof or
			// footing style and that style's sub-panel has RadioType 1. Beams and walls never use
			// it. For example, PillarCube with RadioType 1 gives true, and PillarCube with
			// RadioType 0 gives false. RadioType 1 is also the case where OnMovePoint previews
			// from the cursor alone, with no points picked.
			selectPoint.PointOnWorldMode = (frameStyle == FrameCreateStyles.PillarCube && panelStyle.pillarCubeCreatePanel.RadioType == 1
				|| (frameStyle == FrameCreateStyles.PillarCylinder && panelStyle.pillarCylinderCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.PillarHType && panelStyle.pillarHTypeCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.PillarOType && panelStyle.pillarOTypeCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.Floor && panelStyle.floorCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.Ceiling && panelStyle.ceilingCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.Roof && panelStyle.roofCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.FootingCube && panelStyle.footingCubeCreatePanel.RadioType == 1)
				|| (frameStyle == FrameCreateStyles.FootingCubeLean && panelStyle.footingCubeLeanCreatePanel.RadioType == 1)
				|| frameStyle == FrameCreateStyles.FootingHType && panelStyle.footingHTypeCreatePanel.RadioType == 1);
			SetOperationMessage();
		}

		/// <summary>
		/// コマンドを終了します。
		/// </summary>
		public override void OnEnd()
		{
			// Drops any picked points when the command ends.
			selectPoint.Clear();
			// Keeps this instance reachable until this point, as GC.KeepAlive does; the same call
			// closes several other handlers.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 確定操作を行いときの処理を実装します。
		/// </summary>
		public override void OnEnter()
		{
			// With nothing picked, Enter has two meanings. In a continuous-edge mode with a live
			// base point, it breaks the chain: the stacks, the preview entities and the base point
			// are cleared, so the next click starts a new run. In every other case it ends the
			// command.
			if (selectPoint.Count == 0)
			{
				// 単線交点モードか単線交点サイズモードで最初の基準点が選択されている時は作成を可能にしておく。
				if ((IsContinuouslyEdgeMode() == true ||
					IsContinuouslyEdgeSizeMode() == true) &&
					isSetBasePoint == true)
				{
					keepBasePoints.Clear();
					keepIDs.Clear();
					SetEntityNullptr();
					selectPoint.SetBasePoint();
					isSetBasePoint = false;
					SetOperationMessage();
				}
				else
				{
					CommandEnd();
				}
			}
			else if (selectPoint.Count >= 3)
			{
				// 4隅指定モードでは4点目で作成を行う
				if (frameStyle == FrameCreateStyles.Floor &&
					panelStyle.floorCreatePanel.RadioType == 3)
				{
					CreateFloor4(null);
					// 回転角のパラメータチェックを行う
					CheckParametersOfFloor();
					rubberItem.Clear();
				}
				else if (frameStyle == FrameCreateStyles.Ceiling &&
						 panelStyle.ceilingCreatePanel.RadioType == 3)
				{
					CreateCeiling4(null);
					// 回転角のパラメータチェックを行う
					CheckParametersOfCeiling();
					rubberItem.Clear();
				}
				else if (frameStyle == FrameCreateStyles.Roof &&
						 panelStyle.roofCreatePanel.RadioType == 3)
				{
					CreateRoof4(null);
					// 回転角のパラメータチェックを行う
					CheckParametersOfRoof();
					rubberItem.Clear();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 確定操作が可能かどうかを表す値を設定する処理を実装します。
		/// </summary>
		/// <param name="status">コマンドステータスオブジェクト</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Outside the continuous-edge modes, Enter is allowed when nothing is picked (it ends
			// the command) or when four-corner mode has at least three points. For example, Floor
			// with RadioType 3 and two points gives disabled; with three points it gives enabled.
			if (IsContinuouslyEdgeMode() == false &&
				IsContinuouslyEdgeSizeMode() == false)
			{
				if (selectPoint.Count == 0 ||
					(selectPoint.Count >= 3 && frameStyle == FrameCreateStyles.Floor && panelStyle.floorCreatePanel.RadioType == 3) ||
					(selectPoint.Count >= 3 && frameStyle == FrameCreateStyles.Ceiling && panelStyle.ceilingCreatePanel.RadioType == 3) ||
					(selectPoint.Count >= 3 && frameStyle == FrameCreateStyles.Roof && panelStyle.roofCreatePanel.RadioType == 3))
				{
					status.Enabled = true;
				}
				else
				{
					status.Enabled = false;
				}
			}
			else
			{
				// In the continuous-edge modes Enter is refused only while a base point is set but
				// no ID has been kept yet.
				if (isSetBasePoint == true && keepIDs.Count == 0)
				{
					// 最初の基準点のときは確定じゃないと判断するため
					status.Enabled = false;
				}
				else
				{
					status.Enabled = true;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る操作を行うときに処理を実装します。
		/// </summary>
		public override void OnBack()
		{
			// 角度選択のときは戻る
			if (ReferenceEquals(SelectItem, selectAngleOnPlane))
			{
				rubberItem.Clear();
				SelectItem = selectPoint;
				selectPoint.Back();
				OnSelectChangedPoint();
			}
			else if (FlushCount > 0)
			{
				// When FlushCount is above zero, Back normally undoes the last step. In a
				// continuous-edge mode with kept IDs, it first pops the newest base point and its
				// ID and makes that point the live base point again.
				bool isBasePointBack = false;
				if (IsContinuouslyEdgeMode() == true ||
					IsContinuouslyEdgeSizeMode() == true)
				{
					// モードが単線交点かつ保持しているIDがあるのなら、１つ前の基準点に戻す
					if (keepIDs.Count > 0)
					{
						// keepBasePoints and keepIDs are popped together, so they must stay the
						// same length. Indexing with Count - 1 throws if keepBasePoints is empty
						// while keepIDs is not.
						Math.Point bp = keepBasePoints[keepBasePoints.Count - 1];
						selectPoint.SetBasePoint(bp);
						isSetBasePoint = true;
						keepIDs.RemoveAt(keepIDs.Count - 1);
						keepBasePoints.RemoveAt(keepBasePoints.Count - 1);
					}
					else
					{
						// selectPoint.Countは0なのにisSetBasePointがtrueの時がある
						isBasePointBack = isSetBasePoint ? true : isBasePointBack;
						OnSelectChangedPoint();
					}
				}
				// 確定状態を戻すときは元に戻す操作を行わない
				if (isBasePointBack == false)
				{
					Undo();
				}
				// After stepping back, every preview entity reference is dropped and the rubber is
				// hidden, so the next cursor move rebuilds the preview from the restored state.
				entityBeam = null;
				entityPillar = null;
				entityWall = null;
				entityFloor = null;
				entityCeiling = null;
				entityRoof = null;
				entityFooting = null;
				entityText = null;
				rubberItem.Visible = false;
			}
			else
			{
				// 単線交点モードか単線交点サイズモードで基準点が確定されているときは記憶情報を消して元に戻す
				if ((IsContinuouslyEdgeMode() == true || IsContinuouslyEdgeSizeMode() == true)
					&& isSetBasePoint == true)
				{
					// With FlushCount at zero, Back in a continuous-edge mode with a base point
					// only resets the selection state. Otherwise Back ends the command.
					OnSelectChangedPoint();
				}
				else
				{
					CommandEnd();
				}
			}
		}

		/// <summary>
		/// 戻る状態を表す値を設定します。
		/// </summary>
		/// <param name="status">コマンドステータスオブジェクト</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always allowed, since in every state it either steps back or ends the
			// command.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// モード変更時に実装する処理を記述します。
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change resets the selector, the base point, both stacks and the preview
			// entities, so nothing picked under the old mode carries into the new one.
			SelectItem = selectPoint;
			selectPoint.Clear();
			selectPoint.SetBasePoint(); // モード変更したらすぐに基準点を初期化しておく
			isSetBasePoint = false;
			keepBasePoints.Clear();
			keepIDs.Clear();
			SetEntityNullptr();
		}

		/// <summary>
		/// 点の移動に追随する処理を記述します。
		/// </summary>
		/// <param name="tempItem">一時的な点データ</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (tempItem != null && selectPoint != null)
			{
				// When the surface under the cursor has a normal parallel to Z (a horizontal
				// face), the tooltip shows the panel's floor-height text. Otherwise the tooltip is
				// cleared.
				Math.Point zAxis = Math.Point.ZVector;
				if (tempItem.Normal.IsParallel(zAxis) == true)
					selectPoint.ToolTipText = panelStyle.GetFloorHeightText();
				else
					selectPoint.ToolTipText = "";
			}
			else
			{
				selectPoint.ToolTipText = "";
			}
			// 面選択を行えるモードでXY平面に対して垂直な矩形が出来てしまうとき終了
			if (IsFourSideMode() || IsOpposingCornerMode())
			{
				// In four-side and opposing-corner modes, a face whose normal is near 90 degrees
				// from Z is vertical. A rectangle on that face would stand upright, so the guides
				// are cleared and the method returns before any Create* preview runs.
				Math.Point zAxis = Math.Point.ZVector;
				double angle = Math.Point.Angle(tempItem.Normal, zAxis);
				if (Math.Angle.IsNear(angle, 90.0) == true)
				{
					rubberItem.Clear();
					GC.KeepAlive(this);
					return;
				}
			}
			// 面選択のモードでラバー図面の作成を行う
			if ((frameStyle == FrameCreateStyles.PillarCube && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.PillarHType && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.PillarOType && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.BeamCube && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.BeamArcType && IsEdgeAndOffsetMode())
				|| (frameStyle == FrameCreateStyles.BeamHType && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.WallNormal && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.WallArcType && IsEdgeAndOffsetMode())
				|| (frameStyle == FrameCreateStyles.Floor && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.Ceiling && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.Roof && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.FootingCube && IsFourSideMode())
				|| (frameStyle == FrameCreateStyles.FootingCubeLean && IsFourSideMode())
				|| frameStyle == FrameCreateStyles.FootingHType && IsFourSideMode())
			{
				rubberItem.Clear();
				// One point gives a line from that point to the cursor.
				if (selectPoint.Count == 1)
				{
					AddRubberPoint(tempItem, selectPoint[0].Point);
					AddRubberLine(tempItem, selectPoint[0].Point, tempItem.Point);
				}
				// Two points give the base edge and a line from its midpoint to the cursor
				// projected by GetProjectPoint. For example, picks at (0,0,0) and (10,0,0) start
				// that line at (5,0,0).
				if (selectPoint.Count == 2)
				{
					Math.Point xyPoint = GetProjectPoint(tempItem, tempItem.Point);
					AddRubberPoint(tempItem, selectPoint[0].Point);
					AddRubberPoint(tempItem, selectPoint[1].Point);
					AddRubberPoint(tempItem, xyPoint);
					AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
					Math.Point xyStartPoint = (selectPoint[0].Point + selectPoint[1].Point) / 2;
					AddRubberLine(tempItem, xyStartPoint, xyPoint);
				}
				// Three points give lines from the same midpoint to both the projected third point
				// and the projected cursor. middlePoint is computed the same way as xyMiddlePoint.
				if (selectPoint.Count == 3)
				{
					Math.Point xyStartPoint = GetProjectPoint(tempItem, selectPoint[2].Point);
					Math.Point xyEndPoint = GetProjectPoint(tempItem, tempItem.Point);
					AddRubberPoint(tempItem, selectPoint[0].Point);
					AddRubberPoint(tempItem, selectPoint[1].Point);
					AddRubberPoint(tempItem, xyStartPoint);
					AddRubberPoint(tempItem, xyEndPoint);
					AddRubberLine(tempItem, selectPoint[0].Point, selectPoint[1].Point);
					Math.Point xyMiddlePoint = (selectPoint[0].Point + selectPoint[1].Point) / 2;
					AddRubberLine(tempItem, xyMiddlePoint, xyStartPoint);
					Math.Point middlePoint = (selectPoint[0].Point + selectPoint[1].Point) / 2;
					AddRubberLine(tempItem, middlePoint, xyEndPoint);
				}
				// The rubber takes its layout from the point under the cursor, and it is shown
				// only after at least one point exists.
				if (selectPoint.Count > 0)
				{
					rubberItem.LayoutID = tempItem.Layout.ID;
					rubberItem.Visible = true;
				}
			}
			// 各フレーム図形のモードで処理を行う
			switch (frameStyle)
			{
				case FrameCreateStyles.BeamCube:
					if (IsOpposingCornerMode() && selectPoint.Count == 1)
					{
						CreateBeam1(tempItem);
						SetRedrawRubber();
					}
					else if ((IsEdgeMode() || IsEdgeSizeMode()) && selectPoint.Count == 1)
					{
						CreateBeam2(tempItem);
						SetRedrawRubber();
					}
					else if (IsContinuouslyEdgeMode() || IsContinuouslyEdgeSizeMode())
					{
						if (isSetBasePoint == true)
						{
							Math.Point bp = selectPoint.GetBasePoint();
							CreateBeam2(bp, tempItem);
							SetRedrawRubber();
						}
						else if (selectPoint.Count == 1)
						{
							CreateBeam2(tempItem);
							SetRedrawRubber();
						}
					}
					else if (IsFourSideMode() && selectPoint.Count == 3)
					{
						CreateBeam3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.BeamArcType:
					if (IsEdgeMode() && selectPoint.Count == 1)
					{
						CreateBeamArcType2(tempItem);
						SetRedrawRubber();
					}
					else if (IsEdgeAndOffsetMode() && selectPoint.Count >= 1)
					{
						CreateBeamArcType3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.BeamHType:
					if (IsOpposingCornerMode() && selectPoint.Count == 1)
					{
						CreateBeam1(tempItem);
						SetRedrawRubber();
					}
					else if ((IsEdgeMode() || IsEdgeSizeMode()) && selectPoint.Count == 1)
					{
						CreateBeam2(tempItem);
						SetRedrawRubber();
					}
					else if (IsContinuouslyEdgeMode() || IsContinuouslyEdgeSizeMode())
					{
						if (isSetBasePoint == true)
						{
							Math.Point bp = selectPoint.GetBasePoint();
							CreateBeam2(bp, tempItem);
							SetRedrawRubber();
						}
						else if (selectPoint.Count == 1)
						{
							CreateBeam2(tempItem);
							SetRedrawRubber();
						}
					}
					else if (IsFourSideMode() && selectPoint.Count == 3)
					{
						CreateBeam3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.PillarCube:
					// Pillar previews test the style panel's RadioType. RadioType 0 needs one
					// point, 1 needs none (world-point mode), and 2 needs three points.
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreatePillar1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreatePillar2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreatePillar3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.PillarCylinder:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreatePillarCylinder1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreatePillarCylinder2(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.PillarHType:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreatePillar1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreatePillar2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreatePillar3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.PillarOType:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreatePillar1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreatePillar2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreatePillar3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.WallNormal:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreateWall1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 1)
					{
						CreateWall2(tempItem);
						SetRedrawRubber();
					}
					else if (IsContinuouslyEdgeMode())
					{
						// Each move rebuilds the wall from the base point and trims it again. The
						// earlier pending updates are cancelled and entityWall is reset first, so
						// the previous cursor position leaves no trace.
						if (isSetBasePoint == true)
						{
							CancelUpdateEntities(); // 記憶情報を元に戻すのであれば保持は必要ない
							entityWall = null;
							Math.Point bp = selectPoint.GetBasePoint();
							CreateWall2(bp, tempItem);
							WallTrim(entityWall);
							SetRedrawRubber();
						}
						else if (selectPoint.Count == 1)
						{
							CreateWall2(tempItem);
							SetRedrawRubber();
						}
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreateWall3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.WallArcType:
					if (panelStyle.RadioType == 1 && selectPoint.Count == 1)
					{
						CreateWallArcType2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count >= 1)
					{
						CreateWallArcType3(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.Floor:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreateFloor1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreateFloor2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreateFloor3(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 3 && selectPoint.Count >= 1)
					{
						CreateFloor4(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.Ceiling:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreateCeiling1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreateCeiling2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreateCeiling3(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 3 && selectPoint.Count >= 1)
					{
						CreateCeiling4(tempItem);
						SetRedrawRubber();
					}
					break;
				case FrameCreateStyles.Roof:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreateRoof1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreateRoof2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreateRoof3(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 3 && selectPoint.Count >= 1)
					{
						CreateRoof4(tempItem);
						SetRedrawRubber();
					}
					break;
				// The three footing styles share the same three placement paths.
				case FrameCreateStyles.FootingCube:
				case FrameCreateStyles.FootingCubeLean:
				case FrameCreateStyles.FootingHType:
					if (panelStyle.RadioType == 0 && selectPoint.Count == 1)
					{
						CreateFooting1(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 1 && selectPoint.Count == 0)
					{
						CreateFooting2(tempItem);
						SetRedrawRubber();
					}
					else if (panelStyle.RadioType == 2 && selectPoint.Count == 3)
					{
						CreateFooting3(tempItem);
						SetRedrawRubber();
					}
					break;
			}
		}

		/// <summary>
		/// 点の選択を行おうとしているときの処理を記述します。
		/// </summary>
		/// <param name="tempItem">一時的な点データ</param>
		/// <returns>trueなら選択可能,falseなら選択不可能</returns>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// レイヤ、および、フロアの確認を行い地盤面を作成しようとしているとき作成を行なわない
			if (CheckLayerIDAndFloor(panelStyle.SelectedFloorName) != 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 指定した位置に何も無く、選択を離れた時に行う処理を実装します。
		/// </summary>
		public override void OnLeavePoint()
		{
			// When the cursor leaves to an empty spot, the preview entity references are dropped.
			SetEntityNullptr();
		}
	}
}
