/*
 * Places steel section members of eleven kinds (typeFlag 1 to 11) between picked points, using a
 * size panel and a placement panel. The host calls OnInitialize, then OnStart, then routes mouse
 * moves to OnMovePoint and completed picks to OnSelectChangedPoint. OnMovePoint rebuilds a preview
 * through CreateSteel. OnSelectChangedPoint commits through the same CreateSteel and then flushes
 * or cancels the result. CreateSteel hands the two end points to one CreateSteelX builder, which
 * takes an axis frame from GetVector, shifts the centre with ReviseBaseAlignment and, in RadioType
 * 2, trims the joint with the previous member through TrimmingCorner. prevPoints, prevEntities,
 * basePoint and repeat carry the chain of committed members between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
  /// <summary>
  /// One instance serves one run of the command. OnInitialize must run before OnStart because it
  /// creates the panels, the point picker and the lists that every other member uses.
  /// </summary>
  public class SteelCreate : Command
  {
    /// <summary>
    /// Points committed in the current chain, in pick order. The last one gives the start height in
    /// CreateSteel and the rollback point in OnBack. A point is added only when a member is
    /// created, and the list is cleared whenever the chain restarts.
    /// </summary>
    private List<Point> prevPoints;
    /// <summary>
    /// Members committed in the current chain; preview builds are never added. The last entry is
    /// the one GetVector copies axes from and the one the CreateSteelX builders trim against in
    /// RadioType 2. OnBack removes entries from the end in step with prevPoints.
    /// </summary>
    private List<DbEntity> prevEntities;
    /// <summary>
    /// Size and section panel. It supplies typeFlag, HeightA, HeightB, DepthC, DepthD, UnitWeight
    /// and the Checked flag that becomes HaveBrokenLine.
    /// </summary>
    private SteelCreatePanel panel;
    /// <summary>
    /// Placement panel. It supplies RadioType (0, 1 or 2), the floor name and heights, AngleAxis,
    /// ReverseAxis, the base alignments and CornerType. These are read again on every preview and
    /// every commit.
    /// </summary>
    private SteelCreateAnglePanel panelAngle;
    private string typeName;
    /// <summary>
    /// Point picker. Its Count is the number of points picked for the member in progress, and its
    /// base point is reset whenever a member or chain restarts.
    /// </summary>
    private SelectPoint selectPoint;
    /// <summary>
    /// The last hovered point, kept so PanelChanged can rebuild the preview when a panel value
    /// changes, without a new mouse move.
    /// </summary>
    private SelectedPoint cmdSelectedPoint;
    /// <summary>
    /// Anchor for the next member: the end of the last committed member. When repeat is set,
    /// CreateSteel puts it in front of the picked points.
    /// </summary>
    private Point basePoint;
    /// <summary>
    /// Section kind from 1 to 11, matching the switch in CreateSteel. It stays 0 until OnInitialize
    /// recognises cmd[3] or SetTypeFlag runs.
    /// </summary>
    private int typeFlag;
    /// <summary>
    /// When true, one pick finishes a member because basePoint stands in for the first point;
    /// RadioType 1 is the exception and builds both ends from one pick. OnSelectChangedPoint forces
    /// it false in RadioType 0 and true in RadioType 1. In RadioType 2 it becomes true after the
    /// first member is committed.
    /// </summary>
    private bool repeat;
    /// <summary>
    /// Set by OnStart. RadioTypeChanged and SteelTypeChanged skip all their reset work until it is
    /// true.
    /// </summary>
    private bool bStarted;
    /// <summary>
    /// Layer key prefix passed to AddLayerPanel.
    /// </summary>
    private const string LayerInitialKey = "機器器具\\鋼材\\";
    /// <summary>
    /// Four section sizes gathered from script parameters: index 0 from h or a, 1 from b, 2 from
    /// t1, 3 from t2. They reach the panel only when t2 arrives.
    /// </summary>
    private double[] sizeForRebroScript;

    public SteelCreate()
    {
    }

    /// <summary>
    /// Clears any preselection and maps cmd[3] to typeFlag and typeName. Then it builds the layer,
    /// design, size and placement panels in that order and wires their events. If cmd[3] is missing
    /// or not recognised, typeFlag stays 0 and typeName null, so the panel keeps its own typeFlag
    /// and OnStart later adopts it through SetTypeFlag. Always returns true.
    /// </summary>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      this.bStarted = false;
      selectEntity.Clear();
      // cmd[3] holds the section keyword; shorter command arrays skip the mapping entirely.
      if (cmd.Length > 3)
      {
        if (cmd[3] == "HType")
        {
          this.typeFlag = 1;
          this.typeName = "H 形鋼";
        }
        else if (cmd[3] == "LType")
        {
          this.typeFlag = 2;
          this.typeName = "山形鋼";
        }
        else if (cmd[3] == "CType")
        {
          this.typeFlag = 3;
          this.typeName = "溝形鋼";
        }
        else if (cmd[3] == "LipType")
        {
          this.typeFlag = 4;
          this.typeName = "リップ溝形鋼";
        }
        else if (cmd[3] == "TType")
        {
          this.typeFlag = 5;
          this.typeName = "T 形鋼";
        }
        else if (cmd[3] == "IType")
        {
          this.typeFlag = 6;
          this.typeName = "I 形鋼";
        }
        else if (cmd[3] == "OType")
        {
          this.typeFlag = 7;
          this.typeName = "角パイプ";
        }
        else if (cmd[3] == "CubeType")
        {
          this.typeFlag = 8;
          this.typeName = "角鋼";
        }
        else if (cmd[3] == "CylinderType")
        {
          this.typeFlag = 9;
          this.typeName = "丸鋼";
        }
        else if (cmd[3] == "FlatType")
        {
          this.typeFlag = 10;
          this.typeName = "平鋼";
        }
        else if (cmd[3] == "DactorType")
        {
          this.typeFlag = 11;
          this.typeName = "ダクター";
        }
      }
      this.AddLayerPanel(LayerPanelValueType.ByKubun, LayerInitialKey, 153, 1, 1);
      this.AddDesignPanel(DesignPanelValueType.Architecture);
      // Both size-panel events lead to a redraw. A type change resets the chain in
      // SteelTypeChanged, while a size change only rebuilds the preview in PanelChanged.
      this.panel = new SteelCreatePanel();
      this.panel.SteelTypeChanged += new EventHandler(this.SteelTypeChanged);
      this.panel.SteelSizeChanged += new EventHandler(this.PanelChanged);
      this.AddPanel((System.Windows.Forms.Control) this.panel, 20);
      // The panel's type is overwritten only when the command line named one.
      if (this.typeFlag != 0)
        this.panel.typeFlag = this.typeFlag;
      // The placement panel gets the same FloorHeightSetting that CreateSteel and
      // OnSelectChangedPoint query for floor levels.
      this.panelAngle = new SteelCreateAnglePanel(this.FloorHeightSetting, this.Settings);
      this.panelAngle.RadioTypeChanged += new EventHandler(this.RadioTypeChanged);
      this.panelAngle.PanelChanged += new EventHandler(this.PanelChanged);
      this.AddPanel((System.Windows.Forms.Control) this.panelAngle, 20);
      // The Transform select mode is set once here; the picker is later only cleared and rebased.
      this.selectPoint = new SelectPoint();
      this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Transform;
      this.prevEntities = new List<DbEntity>();
      this.prevPoints = new List<Point>();
      this.sizeForRebroScript = new double[4];
      return true;
    }

    /// <summary>
    /// Syncs the panels with the chosen section and arms the picker. Sections 8, 9 and 10 disable
    /// the panel check box, and their builders never set HaveBrokenLine. SetTypeFlag takes
    /// panel.typeFlag rather than the field, so a type the panel already held wins when the command
    /// line named none. The prompt chosen below repeats SetTypeFlag's choice.
    /// </summary>
    public override void OnStart()
    {
      this.bStarted = true;
      switch (this.panel.typeFlag)
      {
        case 8:
        case 9:
        case 10:
          this.panel.SetCheckBoxEnable(false);
          break;
        default:
          this.panel.SetCheckBoxEnable(true);
          break;
      }
      this.panel.SetDropDownItems();
      this.panel.SetData();
      this.panel.SetSteelSplitButton();
      // Gives the panel a reference back to this command.
      this.panel.SteelCreateCommond = this;
      this.SetTypeFlag(this.panel.typeFlag);
      this.panelAngle.SetSteelType(this.panel.typeFlag);
      this.SelectItem = (SelectItem) this.selectPoint;
      // RadioType 1 builds a member from a single pick, so it gets a different prompt from the
      // two-point modes.
      if (this.panelAngle.RadioType == 1)
        this.OperationMessage = string.Format("{0}を配置する位置を指定します", (object) this.typeName);
      else
        this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
      this.repeat = false;
      this.SetLayerInitial("機器器具\\鋼材\\");
    }

    /// <summary>
    /// Drops any picked points when the command ends.
    /// </summary>
    public override void OnEnd()
    {
      this.selectPoint.Clear();
      // GC.KeepAlive only keeps this instance reachable up to this call; it changes no command
      // state.
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Enter either abandons the work in progress or ends the command. The condition groups as
    /// (RadioType 2 and repeat) or (points picked). In a chain, or with a start point down, it
    /// cancels the preview, clears the picker and both lists, and drops the connected-drawing flags
    /// so the next pick starts fresh. With nothing in progress it ends the command.
    /// </summary>
    public override void OnEnter()
    {
      if (this.panelAngle.RadioType == 2 && this.repeat || this.selectPoint.Count > 0)
      {
        this.CancelUpdateEntities();
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.repeat = false;
        this.panel.ConnectDrawing = false;
        this.panelAngle.ConnectDrawing = false;
        this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
        this.prevEntities.Clear();
        this.prevPoints.Clear();
      }
      else
      {
        if (this.selectPoint.Count != 0)
          return;
        this.CommandEnd();
      }
    }

    /// <summary>
    /// Enter is offered only while no point is picked for the current member.
    /// </summary>
    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = false;
      if (this.selectPoint.Count == 0)
        status.Enabled = true;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Steps back one member. With FlushCount at or below zero and no chain in progress, it ends
    /// the command. In RadioType 2 with chain points, it removes the last member and point, rebases
    /// on the new last point and calls Undo. Otherwise it clears all chain state and calls Undo.
    /// </summary>
    public override void OnBack()
    {
      double height = 0.0;
      // Both conditions must hold to end the command. An active chain (repeat) keeps Back working
      // even when FlushCount is zero.
      if (this.FlushCount <= 0 && !this.repeat)
      {
        this.CommandEnd();
      }
      else
      {
        // Example: chain A-B-C gives prevPoints [A,B,C] and prevEntities [AB,BC]. One Back leaves
        // [A,B] and [AB], rebases on B and undoes. A second leaves [A] and [], rebases on A and
        // clears ConnectDrawing because one point remains. A third empties prevPoints and restores
        // the initial prompt without calling Undo.
        if (this.panelAngle.RadioType == 2 && this.prevPoints.Count > 0)
        {
          this.CancelUpdateEntities();
          // prevEntities can be shorter than prevPoints, because the first point of a chain has no
          // member; hence the guard.
          if (this.prevEntities.Count > 0)
            this.prevEntities.RemoveAt(this.prevEntities.Count - 1);
          this.prevPoints.RemoveAt(this.prevPoints.Count - 1);
          this.selectPoint.Clear();
          if (this.prevPoints.Count > 0)
          {
            Point prevPoint = this.prevPoints[this.prevPoints.Count - 1];
            this.basePoint = prevPoint;
            this.selectPoint.SetBasePoint(this.basePoint);
            this.Undo();
            if (this.prevPoints.Count == 1)
            {
              this.panel.ConnectDrawing = false;
              this.panelAngle.ConnectDrawing = false;
            }
            // Pushes the rebased point's height back into the panel relative to the selected
            // floor. Z 3500 on a floor at level 3000 shows 500, rounded by Calc.RoundEntity. If
            // GetFloorLevel returns -1, the panel is left alone.
            if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height) != -1)
              this.panelAngle.FloorHeight = Calc.RoundEntity(this.basePoint.Z - height);
          }
          else
          {
            this.selectPoint.SetBasePoint();
            this.repeat = false;
            this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
          }
        }
        else
        {
          // Outside a chain, Back discards all pending points and members and undoes.
          this.prevEntities.Clear();
          this.prevPoints.Clear();
          this.selectPoint.Clear();
          this.selectPoint.SetBasePoint();
          this.Undo();
        }
      }
    }

    /// <summary>
    /// Back is always enabled; OnBack itself decides between undoing and ending the command.
    /// </summary>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// On a mode change, drops the picked points and the preview so the next pick starts a new
    /// member.
    /// </summary>
    public override void OnModeChanged()
    {
      this.selectPoint.Clear();
      this.selectPoint.SetBasePoint();
      this.CancelUpdateEntities();
    }

    /// <summary>
    /// Updates the tooltip and rebuilds the preview on every mouse move.
    /// </summary>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
      // The tooltip shows the floor name and height offset only when height input is enabled and
      // the hovered normal is near the XY direction. The plus sign is added only for values of
      // zero or more, because ToString already writes the minus. For example, floor F with 300
      // shows F+300, and with -150 shows F-150.
      if (tempItem != null && tempItem.Normal.IsNearXY() && this.panelAngle.HeightEnable)
      {
        string str = this.panelAngle.FloorHeight >= 0.0 ? "+" : "";
        ((SelectPointBase) this.selectPoint).ToolTipText = this.panelAngle.SelectedFloorName + str + this.panelAngle.FloorHeight.ToString();
      }
      else
        ((SelectPointBase) this.selectPoint).ToolTipText = "";
      // A preview needs a first point: a chain anchor (repeat), a picked start, or RadioType 1,
      // where one point is enough to build a member.
      if (this.repeat || this.selectPoint.Count > 0 || this.panelAngle.RadioType == 1)
      {
        this.CreateSteel(tempItem, (StringCollection) null);
        this.Invalidate();
      }
    }

    /// <summary>
    /// Vetoes the pick when CheckLayerIDAndFloor returns anything but 0 for the selected floor, so
    /// no point is added.
    /// </summary>
    public override bool OnSelectingPoint(SelectedPoint tempItem)
    {
      if (this.CheckLayerIDAndFloor(this.panelAngle.SelectedFloorName) != 0)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Removes the preview entity through CancelUpdateEntities.
    /// </summary>
    public override void OnLeavePoint() => this.CancelUpdateEntities();

    /// <summary>
    /// Handles each completed pick; this is where members are committed. It first fixes repeat from
    /// RadioType. The non-repeat path treats the first pick as the start and the second as the end,
    /// while the repeat path builds from basePoint to the single pick. A successful CreateSteel is
    /// flushed and its end becomes basePoint. A failure shows the collected errors and cancels the
    /// preview.
    /// </summary>
    public override void OnSelectChangedPoint()
    {
      // RadioType 0 always builds from two fresh picks and RadioType 1 from one, so repeat is
      // forced here. RadioType 2 leaves repeat as the previous commit set it.
      if (this.panelAngle.RadioType == 0)
        this.repeat = false;
      else if (this.panelAngle.RadioType == 1)
        this.repeat = true;
      if (!this.repeat)
      {
        // No points picked: reset the anchor and drop the preview.
        if (this.selectPoint.Count == 0)
        {
          this.selectPoint.SetBasePoint();
          this.CancelUpdateEntities();
        }
        else if (this.selectPoint.Count == 1)
        {
          // Assigning AngleAxis to itself runs the panel's property setter again.
          this.panelAngle.AngleAxis = this.panelAngle.AngleAxis;
          this.basePoint = this.selectPoint[0].Point;
          // In the two-point modes with height input on, a start picked where the normal is near
          // XY takes its Z from the panel: floor level 3000 plus FloorHeight 500 gives Z 3500.
          // Picks with any other normal keep their own Z.
          if (this.panelAngle.RadioType != 1 && this.panelAngle.HeightEnable && this.selectPoint[0].Normal.IsNearXY())
          {
            double height = 0.0;
            if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height) != -1)
              this.basePoint.Z = this.panelAngle.FloorHeight + height;
          }
          // Recorded before any member exists, so OnBack can rebase on it and CreateSteel takes
          // the start height from it.
          this.prevPoints.Add(this.basePoint);
          this.selectPoint.SetBasePoint(this.basePoint);
          this.OperationMessage = string.Format("{0}の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします", (object) this.typeName);
        }
        else if (this.selectPoint.Count > 1)
        {
          // Second pick: commit with an error list, so CreateSteel also runs CheckParameters.
          StringCollection stringCollection = new StringCollection();
          bool created = this.CreateSteel((SelectedPoint) null, stringCollection);
          if (created)
          {
            // The end point becomes the anchor, and FlushUpdateEntities keeps the entity
            // CreateSteel built.
            this.basePoint = this.selectPoint[1].Point;
            this.FlushUpdateEntities();
          }
          else
          {
            Message.Error(stringCollection);
            this.CancelUpdateEntities();
          }
          // Height sync for the end point. If it was picked with a normal near XY, its Z is forced
          // from the panel. Otherwise the panel's FloorHeight is updated from its Z: Z 4200 over
          // level 3000 shows 1200.
          if (this.panelAngle.RadioType != 1 && this.panelAngle.HeightEnable)
          {
            double height1 = 0.0;
            double height2 = 0.0;
            if (this.selectPoint[1].Normal.IsNearXY())
            {
              if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height2) != -1)
                this.basePoint.Z = this.panelAngle.FloorHeight + height2;
            }
            else if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height1) != -1)
              this.panelAngle.FloorHeight = Calc.RoundEntity(this.basePoint.Z - height1);
          }
          // Only successful commits extend the chain, which keeps prevPoints and prevEntities
          // paired for OnBack.
          if (created)
            this.prevPoints.Add(this.basePoint);
          this.selectPoint.Clear();
          // RadioType 2 continues from the end point with repeat set, so the next single pick
          // builds the next member. The other modes reset for a new start point.
          if (this.panelAngle.RadioType == 2)
          {
            this.selectPoint.SetBasePoint(this.basePoint);
            this.panel.ConnectDrawing = true;
            this.panelAngle.ConnectDrawing = true;
            this.repeat = true;
          }
          else
          {
            this.selectPoint.SetBasePoint();
            this.prevPoints.Clear();
            this.prevEntities.Clear();
            this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
          }
        }
      }
      else
      {
        // Repeat path. In RadioType 2 the single pick is the end of a member that starts at
        // basePoint. In RadioType 1 it is the point CreateSteel expands into a pair at two
        // heights.
        bool created = false;
        if (this.selectPoint.Count > 0)
        {
          StringCollection stringCollection = new StringCollection();
          created = this.CreateSteel((SelectedPoint) null, stringCollection);
          if (created)
          {
            this.basePoint = this.selectPoint[0].Point;
            this.FlushUpdateEntities();
          }
          else
          {
            Message.Error(stringCollection);
            this.CancelUpdateEntities();
          }
        }
        // Same height sync as the two-point path, but the test uses the Viewport normal of the
        // first picked point instead of the point's own Normal.
        if (this.panelAngle.RadioType != 1 && this.panelAngle.HeightEnable)
        {
          double height = 0.0;
          if (this.selectPoint[0].Viewport != null && this.selectPoint[0].Viewport.Normal.IsNearXY())
          {
            if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height) != -1)
              this.basePoint.Z = this.panelAngle.FloorHeight + height;
          }
          else if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height) != -1)
            this.panelAngle.FloorHeight = Calc.RoundEntity(this.basePoint.Z - height);
        }
        // Extends the chain only after a successful build, as in the two-point path.
        if (this.selectPoint.Count > 0 && created)
          this.prevPoints.Add(this.basePoint);
        // The picker is cleared and rebased on the new anchor, ready for the next end point.
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint(this.basePoint);
        if (this.panelAngle.RadioType == 2)
        {
          this.panel.ConnectDrawing = true;
          this.panelAngle.ConnectDrawing = true;
        }
        if (this.panelAngle.RadioType != 1)
          this.OperationMessage = string.Format("{0}の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします", (object) this.typeName);
      }
      // RadioType 1 members are independent. After each pick all chain state is wiped, so
      // basePoint and prevEntities never carry over and the RadioType 2 trimming never runs.
      if (this.panelAngle.RadioType == 1)
      {
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.prevEntities.Clear();
        this.prevPoints.Clear();
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Builds the context panel from both live panels and carries over the connected-drawing flag.
    /// </summary>
    public override void OnShownContextForm(ContextForm contextForm)
    {
      contextForm.Panel = (System.Windows.Forms.Control) new SteelCreateContextPanel(this.panel, this.panelAngle, this.FloorHeightSetting)
      {
        ConnectDrawing = this.panel.ConnectDrawing
      };
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Reloads the size drop-downs when option settings change.
    /// </summary>
    public override void OnOptionSettingsChanged()
    {
      this.panel.SetDropDownItems();
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Applies one script parameter by ID; an empty or null value is ignored for every ID. hv maps
    /// V to RadioType 1 and anything else to 0, so RadioType 2 cannot be set here. type maps L to
    /// 2, C to 3 and anything else to 1. direction maps 2, 3 and 4 to 90, 180 and 270, and anything
    /// else to 0. Unknown IDs change nothing.
    /// </summary>
    public override void OnSetParameter(string paramID, string value)
    {
      if (paramID == "layer")
      {
        if (!string.IsNullOrEmpty(value))
          this.SetLayerInConsiderationOfKubun(value);
      }
      else if (paramID == "height1")
      {
        // height1 and height2 set FloorHeight and FloorHeight2, the two heights CreateSteel builds
        // between in RadioType 1.
        if (!string.IsNullOrEmpty(value))
          this.panelAngle.FloorHeight = StringConvert.ToDouble(value);
      }
      else if (paramID == "height2")
      {
        if (!string.IsNullOrEmpty(value))
          this.panelAngle.FloorHeight2 = StringConvert.ToDouble(value);
      }
      else if (paramID == "floor")
      {
        if (!string.IsNullOrEmpty(value))
          this.panelAngle.SelectedFloorName = value;
      }
      else if (paramID == "hv")
      {
        if (!string.IsNullOrEmpty(value))
          this.panelAngle.RadioType = !(value == "V") ? 0 : 1;
      }
      else if (paramID == "type")
      {
        if (!string.IsNullOrEmpty(value))
        {
          if (value == "L")
            this.panel.SetSteelType(2);
          else if (value == "C")
            this.panel.SetSteelType(3);
          else
            this.panel.SetSteelType(1);
        }
      }
      else if (paramID == "direction")
      {
        if (!string.IsNullOrEmpty(value))
        {
          if (value == "2")
            this.panelAngle.AngleAxis = 90;
          else if (value == "3")
            this.panelAngle.AngleAxis = 180;
          else if (value == "4")
            this.panelAngle.AngleAxis = 270;
          else
            this.panelAngle.AngleAxis = 0;
        }
      }
      else if (paramID == "h")
      {
        // h and a both write index 0, so whichever arrives later wins.
        if (!string.IsNullOrEmpty(value))
          this.sizeForRebroScript[0] = StringConvert.ToDouble(value);
      }
      else if (paramID == "a")
      {
        if (!string.IsNullOrEmpty(value))
          this.sizeForRebroScript[0] = StringConvert.ToDouble(value);
      }
      else if (paramID == "b")
      {
        if (!string.IsNullOrEmpty(value))
          this.sizeForRebroScript[1] = StringConvert.ToDouble(value);
      }
      else if (paramID == "t1")
      {
        if (!string.IsNullOrEmpty(value))
          this.sizeForRebroScript[2] = StringConvert.ToDouble(value);
      }
      else if (paramID == "t2" && !string.IsNullOrEmpty(value))
      {
        // t2 is the trigger: it stores the last size and pushes all four values to the panel.
        // Sizes from h, a, b and t1 take effect only if they arrive before a t2; sizes sent after
        // it wait for the next t2.
        this.sizeForRebroScript[3] = StringConvert.ToDouble(value);
        this.panel.SetSteelSizeForRebroScript(this.sizeForRebroScript);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Builds one member from the current points and returns whether it succeeded. A non-null
    /// tempPoint means preview: the hover point is appended, remembered in cmdSelectedPoint, and
    /// the entity is left pending. A null tempPoint means commit: the member is appended to
    /// prevEntities and, when errs is given, its parameters are checked. The caller flushes or
    /// cancels the pending entity.
    /// </summary>
    private bool CreateSteel(SelectedPoint tempPoint, StringCollection errs)
    {
      if (tempPoint != null)
      {
        SelectedPoint selectedPoint = new SelectedPoint();
        this.cmdSelectedPoint = selectedPoint;
        selectedPoint.Copy(tempPoint);
      }
      // Drops the earlier preview before a new one is built.
      this.CancelUpdateEntities();
      PointArray pointArray = new PointArray();
      // Point order is: anchor (only with repeat outside RadioType 1), then the picked points,
      // then the hover point. Only the first two become the member's ends.
      if (this.repeat && this.panelAngle.RadioType != 1)
        pointArray.Add(this.basePoint);
      for (int index = 0; index < this.selectPoint.Count; ++index)
        pointArray.Add(this.selectPoint[index].Point);
      if (tempPoint != null)
        pointArray.Add(tempPoint.Point);
      // RadioType 1 turns one point into a pair at the two panel heights, lower first. FloorHeight
      // resolving to 3000 and FloorHeight2 to 5500 give [P at Z 3000, P at Z 5500], and swapping
      // the inputs gives the same order. Equal heights fail, and a message is added only if errs
      // was given.
      if (this.panelAngle.RadioType == 1 && pointArray.Count == 1)
      {
        Point point1 = pointArray[0];
        Point point2 = point1;
        double floorHeight = this.FloorHeightSetting.GetHeight(this.panelAngle.SelectedFloorName, this.panelAngle.FloorHeight);
        point1.Z = floorHeight;
        double floorHeight2 = this.FloorHeightSetting.GetHeight(this.panelAngle.SelectedFloorName, this.panelAngle.FloorHeight2);
        point2.Z = floorHeight2;
        if (Calc.IsNearValue(floorHeight, floorHeight2))
        {
          if (errs != null)
            errs.Add("同じ高さは指定できません。");
          GC.KeepAlive((object) this);
          return false;
        }
        if (floorHeight < floorHeight2)
        {
          pointArray[0] = point1;
          pointArray.Add(point2);
        }
        else
        {
          pointArray[0] = point2;
          pointArray.Add(point1);
        }
      }
      // Fewer than two points cannot form a member, so nothing is built.
      if (pointArray.Count < 2)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      Layout layout1;
      Viewport viewport1;
      // Layout and viewport come from the hover point when it has a viewport, otherwise from the
      // last picked point. If that point has no viewport either, nothing is built.
      if (tempPoint != null && tempPoint.Viewport != null)
      {
        layout1 = tempPoint.Layout;
        viewport1 = tempPoint.Viewport;
      }
      else
      {
        if (this.selectPoint[this.selectPoint.Count - 1].Viewport == null)
        {
          GC.KeepAlive((object) this);
          return false;
        }
        layout1 = this.selectPoint[this.selectPoint.Count - 1].Layout;
        viewport1 = this.selectPoint[this.selectPoint.Count - 1].Viewport;
      }
      DbEntity dbEntity = (DbEntity) null;
      Point s = pointArray[0];
      Point e = pointArray[1];
      // Heights in the two-point and chained modes: the start takes the Z of the last chain point,
      // which is the previous member's end. In a viewport whose normal is near XY, the end takes
      // floor level plus FloorHeight.
      if (this.panelAngle.RadioType != 1 && this.panelAngle.HeightEnable)
      {
        if (this.prevPoints.Count >= 1)
        {
          Point prevPoint = this.prevPoints[this.prevPoints.Count - 1];
          s.Z = prevPoint.Z;
        }
        if (viewport1.Normal.IsNearXY())
        {
          double height = 0.0;
          if (this.FloorHeightSetting.GetFloorLevel(this.panelAngle.SelectedFloorName, ref height) != -1)
            e.Z = this.panelAngle.FloorHeight + height;
        }
      }
      // Dispatch on typeFlag; any value outside 1 to 11 leaves dbEntity null.
      switch (this.typeFlag)
      {
        case 1:
          dbEntity = this.CreateSteelH(layout1, viewport1, s, e);
          break;
        case 2:
          dbEntity = this.CreateSteelL(layout1, viewport1, s, e);
          break;
        case 3:
          dbEntity = this.CreateSteelC(layout1, viewport1, s, e);
          break;
        case 4:
          dbEntity = this.CreateSteelLip(layout1, viewport1, s, e);
          break;
        case 5:
          dbEntity = this.CreateSteelT(layout1, viewport1, s, e);
          break;
        case 6:
          dbEntity = this.CreateSteelI(layout1, viewport1, s, e);
          break;
        case 7:
          dbEntity = this.CreateSteelO(layout1, viewport1, s, e);
          break;
        case 8:
          dbEntity = this.CreateSteelCube(layout1, viewport1, s, e);
          break;
        case 9:
          dbEntity = this.CreateSteelCylinder(layout1, viewport1, s, e);
          break;
        case 10:
          dbEntity = this.CreateSteelFlat(layout1, viewport1, s, e);
          break;
        case 11:
          dbEntity = this.CreateSteelDactor(layout1, viewport1, s, e);
          break;
      }
      // CheckParameters runs only on commits that pass errs; previews skip it. A failed check
      // returns false, and the caller cancels the pending entity.
      if (errs != null && dbEntity != null && !dbEntity.CheckParameters(errs))
      {
        GC.KeepAlive((object) this);
        return false;
      }
      // Only committed builds enter prevEntities, which keeps it in step with prevPoints.
      if (tempPoint == null)
        this.prevEntities.Add(dbEntity);
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Builds an H member. Axes come from GetVector, pen and size settings from the panels, and the
    /// centre is the end midpoint shifted by ReviseBaseAlignment. BasePoint is half HeightA along
    /// the entity's Normal from that centre. In RadioType 2, when the previous member is also H,
    /// TrimmingCorner adjusts both members and an extra flange cut may follow; TrimmingCorner's cut
    /// types and angles are not applied.
    /// </summary>
    private DbEntity CreateSteelH(Layout layout, Viewport viewport, Point s, Point e)
    {
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      // s and e are passed by reference, but GetVector only reads them. It also reads
      // prevEntities, which still ends with the previous committed member at this point.
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfHType steelOfHType1 = (SteelOfHType) this.CreateEntity(typeof (SteelOfHType));
      steelOfHType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfHType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfHType1.PenColor = this.DesignPanel.Color;
      steelOfHType1.PenWidth = this.DesignPanel.Width;
      steelOfHType1.PenPattern = this.DesignPanel.Pattern;
      steelOfHType1.Paint = this.DesignPanel.Paint;
      steelOfHType1.Vector = xv1;
      steelOfHType1.YVector = yv1;
      steelOfHType1.HeightA = this.panel.HeightA;
      steelOfHType1.HeightB = this.panel.HeightB;
      steelOfHType1.ThicknessA = this.panel.DepthC;
      steelOfHType1.ThicknessB = this.panel.DepthD;
      steelOfHType1.UnitWeight = this.panel.UnitWeight;
      steelOfHType1.HaveBrokenLine = this.panel.Checked;
      steelOfHType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      // Example: ends (0,0,0) and (4000,0,0) give centre (2000,0,0) and depth 4000 before
      // alignment and trimming.
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfHType1.Depth = distance;
      // BasePoint is half HeightA along Normal from the centre line: HeightA 200 with Normal
      // (0,0,1) puts it 100 above the centre. Normal is read from the entity after Vector and
      // YVector were set.
      Point point = steelOfHType1.Normal * steelOfHType1.HeightA * 0.5;
      Point point1 = centerPoint + point;
      steelOfHType1.BasePoint = point1;
      double cutAnglePrev = 0.0;
      int cutTypePrev = 0;
      double cutAngle = 0.0;
      int cutType = 0;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        // The previous member's centre is recovered by undoing the same half-HeightA offset, so
        // TrimmingCorner sees both members as centre lines.
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfHType steelOfHType2)
        {
          Point point2 = steelOfHType2.Normal * steelOfHType2.HeightA * 0.5;
          Point centerPointPrev = steelOfHType2.BasePoint - point2;
          double depthPrev = steelOfHType2.Depth;
          Point normal1 = steelOfHType2.Normal;
          Point yvector1 = steelOfHType2.YVector;
          Point vector1 = steelOfHType2.Vector;
          Point normal2 = steelOfHType1.Normal;
          Point yvector2 = steelOfHType1.YVector;
          Point vector2 = steelOfHType1.Vector;
          // On success, TrimmingCorner has rewritten both centres and depths. They are turned back
          // into base points and stored on both entities, including the previous member that is
          // already committed.
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfHType1.HeightA, steelOfHType1.HeightB, vector1, yvector1, normal1, steelOfHType2.HeightA, steelOfHType2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point3 = steelOfHType2.Normal * steelOfHType2.HeightA * 0.5;
            Point point4 = centerPointPrev + point3;
            steelOfHType2.BasePoint = point4;
            steelOfHType2.Depth = depthPrev;
            Point point5 = steelOfHType1.Normal * steelOfHType1.HeightA * 0.5;
            Point point6 = centerPoint + point5;
            steelOfHType1.BasePoint = point6;
            steelOfHType1.Depth = distance;
            Point yvector3 = steelOfHType2.YVector;
            // If this member runs along the previous member's YVector, one flange is also cut by
            // half the clear width, (HeightB - ThicknessA) / 2. HeightB 200 and ThicknessA 8 give
            // 96.
            if (xv1.IsParallel(yvector3))
            {
              double cutLength = (steelOfHType2.HeightB - steelOfHType2.ThicknessA) * 0.5;
              // CornerType 1 lengthens this member by the cut length and moves its base back half
              // of it along Vector. Its far end stays put and its start moves 96 further back. The
              // left end gets Right-type upper and lower cuts of that length.
              if (this.panelAngle.CornerType == 1)
              {
                steelOfHType1.Depth += cutLength;
                Point point7 = steelOfHType1.Vector * cutLength * 0.5;
                Point point8 = steelOfHType1.BasePoint - point7;
                steelOfHType1.BasePoint = point8;
                steelOfHType1.CutTypeLeft = SteelOfHType.CutTypeFlag.Right;
                steelOfHType1.CutLeftOfUpper = cutLength;
                steelOfHType1.CutLeftOfLower = cutLength;
              }
              else if (this.panelAngle.CornerType == 2)
              {
                // CornerType 2 instead lengthens the previous member and moves its base forward by
                // half the cut. Its start stays fixed, its end moves on, and the cuts go on its
                // right end.
                steelOfHType2.Depth += cutLength;
                Point point9 = steelOfHType2.Vector * cutLength * 0.5;
                Point point10 = steelOfHType2.BasePoint + point9;
                steelOfHType2.BasePoint = point10;
                steelOfHType2.CutTypeRight = SteelOfHType.CutTypeFlag.Right;
                steelOfHType2.CutRightOfUpper = cutLength;
                steelOfHType2.CutRightOfLower = cutLength;
              }
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfHType1;
    }

    /// <summary>
    /// Builds an L member like CreateSteelH, but BasePoint sits at a corner of the section box:
    /// half HeightB along YVector and half HeightA along Normal from the centre. In RadioType 2
    /// against a previous L member, TrimmingCorner's cut types and angles are applied, and
    /// ReverseAxis decides which ends receive them.
    /// </summary>
    private DbEntity CreateSteelL(Layout layout, Viewport viewport, Point s, Point e)
    {
      int cutType = 0;
      double cutAngle = 0.0;
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfLType steelOfLtype1 = (SteelOfLType) this.CreateEntity(typeof (SteelOfLType));
      steelOfLtype1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfLtype1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfLtype1.PenColor = this.DesignPanel.Color;
      steelOfLtype1.PenWidth = this.DesignPanel.Width;
      steelOfLtype1.PenPattern = this.DesignPanel.Pattern;
      steelOfLtype1.Paint = this.DesignPanel.Paint;
      steelOfLtype1.Vector = xv1;
      steelOfLtype1.YVector = yv1;
      steelOfLtype1.HeightA = this.panel.HeightA;
      steelOfLtype1.HeightB = this.panel.HeightB;
      steelOfLtype1.ThicknessA = this.panel.DepthC;
      steelOfLtype1.ThicknessB = this.panel.DepthD;
      // Depth and BasePoint set here are replaced further down, after alignment.
      steelOfLtype1.Depth = e.Distance(s);
      steelOfLtype1.UnitWeight = this.panel.UnitWeight;
      steelOfLtype1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfLtype1.BasePoint = point1;
      steelOfLtype1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point point2 = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref point2);
      steelOfLtype1.Depth = distance;
      // Example: HeightA 100, HeightB 75, Normal (0,0,1) and YVector (0,1,0) put BasePoint at
      // centre + (0, 37.5, 50).
      Point point3 = steelOfLtype1.YVector * steelOfLtype1.HeightB * 0.5;
      Point point4 = steelOfLtype1.Normal * steelOfLtype1.HeightA * 0.5;
      Point point5 = point2 + point4 + point3;
      steelOfLtype1.BasePoint = point5;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfLType steelOfLtype2)
        {
          Point point6 = steelOfLtype2.YVector * steelOfLtype2.HeightB * 0.5;
          Point point7 = steelOfLtype2.Normal * steelOfLtype2.HeightA * 0.5;
          Point centerPointPrev = steelOfLtype2.BasePoint - point7 - point6;
          double depthPrev = steelOfLtype2.Depth;
          Point normal1 = steelOfLtype2.Normal;
          Point yvector1 = steelOfLtype2.YVector;
          Point vector1 = steelOfLtype2.Vector;
          Point normal2 = steelOfLtype1.Normal;
          Point yvector2 = steelOfLtype1.YVector;
          Point vector2 = steelOfLtype1.Vector;
          int cutTypePrev = 0;
          double cutAnglePrev = 0.0;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfLtype1.HeightA, steelOfLtype1.HeightB, vector1, yvector1, normal1, steelOfLtype2.HeightA, steelOfLtype2.HeightB, ref point2, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point8 = steelOfLtype2.YVector * steelOfLtype2.HeightB * 0.5;
            Point point9 = steelOfLtype2.Normal * steelOfLtype2.HeightA * 0.5;
            Point point10 = centerPointPrev + point9 + point8;
            steelOfLtype2.BasePoint = point10;
            steelOfLtype2.Depth = depthPrev;
            // GetVector negates the member direction under ReverseAxis. Here that sends the
            // previous member's cut to its left end and this one's to its right, with codes 2 and
            // 4 mapped to TopCornerRound and Level. Without ReverseAxis the cuts go right and
            // left, and 2 and 4 map to Level and TopCornerRound. Codes 1 and 3 are Left and Plumb
            // either way, and code 0 leaves the flag unchanged.
            if (this.panelAngle.ReverseAxis)
            {
              steelOfLtype2.CutAngleLeft = cutAnglePrev;
              switch (cutTypePrev)
              {
                case 1:
                  steelOfLtype2.CutTypeLeft = SteelOfLType.CutTypeFlag.Left;
                  break;
                case 2:
                  steelOfLtype2.CutTypeLeft = SteelOfLType.CutTypeFlag.TopCornerRound;
                  break;
                case 3:
                  steelOfLtype2.CutTypeLeft = SteelOfLType.CutTypeFlag.Plumb;
                  break;
                case 4:
                  steelOfLtype2.CutTypeLeft = SteelOfLType.CutTypeFlag.Level;
                  break;
              }
            }
            else
            {
              steelOfLtype2.CutAngleRight = cutAnglePrev;
              switch (cutTypePrev)
              {
                case 1:
                  steelOfLtype2.CutTypeRight = SteelOfLType.CutTypeFlag.Left;
                  break;
                case 2:
                  steelOfLtype2.CutTypeRight = SteelOfLType.CutTypeFlag.Level;
                  break;
                case 3:
                  steelOfLtype2.CutTypeRight = SteelOfLType.CutTypeFlag.Plumb;
                  break;
                case 4:
                  steelOfLtype2.CutTypeRight = SteelOfLType.CutTypeFlag.TopCornerRound;
                  break;
              }
            }
            // This member's base point and depth are written back with the same corner offset used
            // for the previous member.
            Point point11 = steelOfLtype1.YVector * steelOfLtype1.HeightB * 0.5;
            Point point12 = steelOfLtype1.Normal * steelOfLtype1.HeightA * 0.5;
            Point point13 = point2 + point12 + point11;
            steelOfLtype1.BasePoint = point13;
            steelOfLtype1.Depth = distance;
            if (this.panelAngle.ReverseAxis)
            {
              steelOfLtype1.CutAngleRight = cutAngle;
              switch (cutType)
              {
                case 1:
                  steelOfLtype1.CutTypeRight = SteelOfLType.CutTypeFlag.Left;
                  break;
                case 2:
                  steelOfLtype1.CutTypeRight = SteelOfLType.CutTypeFlag.TopCornerRound;
                  break;
                case 3:
                  steelOfLtype1.CutTypeRight = SteelOfLType.CutTypeFlag.Plumb;
                  break;
                case 4:
                  steelOfLtype1.CutTypeRight = SteelOfLType.CutTypeFlag.Level;
                  break;
              }
            }
            else
            {
              steelOfLtype1.CutAngleLeft = cutAngle;
              switch (cutType)
              {
                case 1:
                  steelOfLtype1.CutTypeLeft = SteelOfLType.CutTypeFlag.Left;
                  break;
                case 2:
                  steelOfLtype1.CutTypeLeft = SteelOfLType.CutTypeFlag.Level;
                  break;
                case 3:
                  steelOfLtype1.CutTypeLeft = SteelOfLType.CutTypeFlag.Plumb;
                  break;
                case 4:
                  steelOfLtype1.CutTypeLeft = SteelOfLType.CutTypeFlag.TopCornerRound;
                  break;
              }
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfLtype1;
    }

    /// <summary>
    /// Same flow and corner offset as CreateSteelL, but the cuts always go on the previous member's
    /// right end and this member's left end, whatever ReverseAxis is. Codes map 1 Left, 2 Level, 3
    /// Plumb, 4 TopCornerRound, and code 0 leaves the flag as it was.
    /// </summary>
    private DbEntity CreateSteelC(Layout layout, Viewport viewport, Point s, Point e)
    {
      double cutAngle = 0.0;
      int cutType = 0;
      int cutTypePrev = 0;
      double cutAnglePrev = 0.0;
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfCType steelOfCtype1 = (SteelOfCType) this.CreateEntity(typeof (SteelOfCType));
      steelOfCtype1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfCtype1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfCtype1.PenColor = this.DesignPanel.Color;
      steelOfCtype1.PenWidth = this.DesignPanel.Width;
      steelOfCtype1.PenPattern = this.DesignPanel.Pattern;
      steelOfCtype1.Paint = this.DesignPanel.Paint;
      steelOfCtype1.Vector = xv1;
      steelOfCtype1.YVector = yv1;
      steelOfCtype1.HeightA = this.panel.HeightA;
      steelOfCtype1.HeightB = this.panel.HeightB;
      steelOfCtype1.ThicknessA = this.panel.DepthC;
      steelOfCtype1.ThicknessB = this.panel.DepthD;
      steelOfCtype1.Depth = e.Distance(s);
      steelOfCtype1.UnitWeight = this.panel.UnitWeight;
      steelOfCtype1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfCtype1.BasePoint = point1;
      steelOfCtype1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfCtype1.Depth = distance;
      Point point2 = steelOfCtype1.YVector * steelOfCtype1.HeightB * 0.5;
      Point point3 = steelOfCtype1.Normal * steelOfCtype1.HeightA * 0.5;
      Point point4 = centerPoint + point3 + point2;
      steelOfCtype1.BasePoint = point4;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCType steelOfCtype2)
        {
          Point point5 = steelOfCtype2.YVector * steelOfCtype2.HeightB * 0.5;
          Point point6 = steelOfCtype2.Normal * steelOfCtype2.HeightA * 0.5;
          Point centerPointPrev = steelOfCtype2.BasePoint - point6 - point5;
          double depthPrev = steelOfCtype2.Depth;
          Point normal1 = steelOfCtype2.Normal;
          Point yvector1 = steelOfCtype2.YVector;
          Point vector1 = steelOfCtype2.Vector;
          Point normal2 = steelOfCtype1.Normal;
          Point yvector2 = steelOfCtype1.YVector;
          Point vector2 = steelOfCtype1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfCtype1.HeightA, steelOfCtype1.HeightB, vector1, yvector1, normal1, steelOfCtype2.HeightA, steelOfCtype2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point7 = steelOfCtype2.YVector * steelOfCtype2.HeightB * 0.5;
            Point point8 = steelOfCtype2.Normal * steelOfCtype2.HeightA * 0.5;
            Point point9 = centerPointPrev + point8 + point7;
            steelOfCtype2.BasePoint = point9;
            steelOfCtype2.Depth = depthPrev;
            steelOfCtype2.CutAngleRight = cutAnglePrev;
            switch (cutTypePrev)
            {
              case 1:
                steelOfCtype2.CutTypeRight = SteelOfCType.CutTypeFlag.Left;
                break;
              case 2:
                steelOfCtype2.CutTypeRight = SteelOfCType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfCtype2.CutTypeRight = SteelOfCType.CutTypeFlag.Plumb;
                break;
              case 4:
                steelOfCtype2.CutTypeRight = SteelOfCType.CutTypeFlag.TopCornerRound;
                break;
            }
            Point point10 = steelOfCtype1.YVector * steelOfCtype1.HeightB * 0.5;
            Point point11 = steelOfCtype1.Normal * steelOfCtype1.HeightA * 0.5;
            Point point12 = centerPoint + point11 + point10;
            steelOfCtype1.BasePoint = point12;
            steelOfCtype1.Depth = distance;
            steelOfCtype1.CutAngleLeft = cutAngle;
            switch (cutType)
            {
              case 1:
                steelOfCtype1.CutTypeLeft = SteelOfCType.CutTypeFlag.Left;
                break;
              case 2:
                steelOfCtype1.CutTypeLeft = SteelOfCType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfCtype1.CutTypeLeft = SteelOfCType.CutTypeFlag.Plumb;
                break;
              case 4:
                steelOfCtype1.CutTypeLeft = SteelOfCType.CutTypeFlag.TopCornerRound;
                break;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfCtype1;
    }

    /// <summary>
    /// Built like CreateSteelC, with DepthC stored as HeightLip and DepthD as the single Thickness.
    /// Cut codes map 1 Plumb, 2 Level, 3 Left, 4 TopCornerRound, on the previous member's right end
    /// and this one's left end.
    /// </summary>
    private DbEntity CreateSteelLip(Layout layout, Viewport viewport, Point s, Point e)
    {
      double cutAngle = 0.0;
      int cutType = 0;
      int cutTypePrev = 0;
      double cutAnglePrev = 0.0;
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfLipType steelOfLipType1 = (SteelOfLipType) this.CreateEntity(typeof (SteelOfLipType));
      steelOfLipType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfLipType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfLipType1.PenColor = this.DesignPanel.Color;
      steelOfLipType1.PenWidth = this.DesignPanel.Width;
      steelOfLipType1.PenPattern = this.DesignPanel.Pattern;
      steelOfLipType1.Paint = this.DesignPanel.Paint;
      steelOfLipType1.Vector = xv1;
      steelOfLipType1.YVector = yv1;
      steelOfLipType1.HeightA = this.panel.HeightA;
      steelOfLipType1.HeightB = this.panel.HeightB;
      steelOfLipType1.HeightLip = this.panel.DepthC;
      steelOfLipType1.Thickness = this.panel.DepthD;
      steelOfLipType1.Depth = e.Distance(s);
      steelOfLipType1.UnitWeight = this.panel.UnitWeight;
      steelOfLipType1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfLipType1.BasePoint = point1;
      steelOfLipType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfLipType1.Depth = distance;
      Point point2 = steelOfLipType1.YVector * steelOfLipType1.HeightB * 0.5;
      Point point3 = steelOfLipType1.Normal * steelOfLipType1.HeightA * 0.5;
      Point point4 = centerPoint + point3 + point2;
      steelOfLipType1.BasePoint = point4;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfLipType steelOfLipType2)
        {
          Point point5 = steelOfLipType2.YVector * steelOfLipType2.HeightB * 0.5;
          Point point6 = steelOfLipType2.Normal * steelOfLipType2.HeightA * 0.5;
          Point centerPointPrev = steelOfLipType2.BasePoint - point6 - point5;
          double depthPrev = steelOfLipType2.Depth;
          Point normal1 = steelOfLipType2.Normal;
          Point yvector1 = steelOfLipType2.YVector;
          Point vector1 = steelOfLipType2.Vector;
          Point normal2 = steelOfLipType1.Normal;
          Point yvector2 = steelOfLipType1.YVector;
          Point vector2 = steelOfLipType1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfLipType1.HeightA, steelOfLipType1.HeightB, vector1, yvector1, normal1, steelOfLipType2.HeightA, steelOfLipType2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point7 = steelOfLipType2.YVector * steelOfLipType2.HeightB * 0.5;
            Point point8 = steelOfLipType2.Normal * steelOfLipType2.HeightA * 0.5;
            Point point9 = centerPointPrev + point8 + point7;
            steelOfLipType2.BasePoint = point9;
            steelOfLipType2.Depth = depthPrev;
            steelOfLipType2.CutAngleRight = cutAnglePrev;
            switch (cutTypePrev)
            {
              case 1:
                steelOfLipType2.CutTypeRight = SteelOfLipType.CutTypeFlag.Plumb;
                break;
              case 2:
                steelOfLipType2.CutTypeRight = SteelOfLipType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfLipType2.CutTypeRight = SteelOfLipType.CutTypeFlag.Left;
                break;
              case 4:
                steelOfLipType2.CutTypeRight = SteelOfLipType.CutTypeFlag.TopCornerRound;
                break;
            }
            Point point10 = steelOfLipType1.YVector * steelOfLipType1.HeightB * 0.5;
            Point point11 = steelOfLipType1.Normal * steelOfLipType1.HeightA * 0.5;
            Point point12 = centerPoint + point11 + point10;
            steelOfLipType1.BasePoint = point12;
            steelOfLipType1.Depth = distance;
            steelOfLipType1.CutAngleLeft = cutAngle;
            switch (cutType)
            {
              case 1:
                steelOfLipType1.CutTypeLeft = SteelOfLipType.CutTypeFlag.Plumb;
                break;
              case 2:
                steelOfLipType1.CutTypeLeft = SteelOfLipType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfLipType1.CutTypeLeft = SteelOfLipType.CutTypeFlag.Left;
                break;
              case 4:
                steelOfLipType1.CutTypeLeft = SteelOfLipType.CutTypeFlag.TopCornerRound;
                break;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfLipType1;
    }

    /// <summary>
    /// Same steps and cut mapping as CreateSteelLip, for SteelOfDactorType: DepthC becomes
    /// HeightLip and DepthD becomes Thickness.
    /// </summary>
    private DbEntity CreateSteelDactor(Layout layout, Viewport viewport, Point s, Point e)
    {
      double cutAngle = 0.0;
      int cutType = 0;
      int cutTypePrev = 0;
      double cutAnglePrev = 0.0;
      Point xv = new Point();
      Point yv = new Point();
      Point zv = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv, ref yv, ref zv);
      SteelOfDactorType steelOfDactorType1 = (SteelOfDactorType) this.CreateEntity(typeof (SteelOfDactorType));
      steelOfDactorType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfDactorType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfDactorType1.PenColor = this.DesignPanel.Color;
      steelOfDactorType1.PenWidth = this.DesignPanel.Width;
      steelOfDactorType1.PenPattern = this.DesignPanel.Pattern;
      steelOfDactorType1.Paint = this.DesignPanel.Paint;
      steelOfDactorType1.Vector = xv;
      steelOfDactorType1.YVector = yv;
      steelOfDactorType1.HeightA = this.panel.HeightA;
      steelOfDactorType1.HeightB = this.panel.HeightB;
      steelOfDactorType1.HeightLip = this.panel.DepthC;
      steelOfDactorType1.Thickness = this.panel.DepthD;
      steelOfDactorType1.Depth = e.Distance(s);
      steelOfDactorType1.UnitWeight = this.panel.UnitWeight;
      steelOfDactorType1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfDactorType1.BasePoint = point1;
      steelOfDactorType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv, yv, zv, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfDactorType1.Depth = distance;
      Point point2 = steelOfDactorType1.YVector * steelOfDactorType1.HeightB * 0.5;
      Point point3 = steelOfDactorType1.Normal * steelOfDactorType1.HeightA * 0.5;
      Point point4 = centerPoint + point3 + point2;
      steelOfDactorType1.BasePoint = point4;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfDactorType steelOfDactorType2)
        {
          Point point5 = steelOfDactorType2.YVector * steelOfDactorType2.HeightB * 0.5;
          Point point6 = steelOfDactorType2.Normal * steelOfDactorType2.HeightA * 0.5;
          Point centerPointPrev = steelOfDactorType2.BasePoint - point6 - point5;
          double depthPrev = steelOfDactorType2.Depth;
          Point normal1 = steelOfDactorType2.Normal;
          Point yvector1 = steelOfDactorType2.YVector;
          Point vector1 = steelOfDactorType2.Vector;
          Point normal2 = steelOfDactorType1.Normal;
          Point yvector2 = steelOfDactorType1.YVector;
          Point vector2 = steelOfDactorType1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfDactorType1.HeightA, steelOfDactorType1.HeightB, vector1, yvector1, normal1, steelOfDactorType2.HeightA, steelOfDactorType2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point7 = steelOfDactorType2.YVector * steelOfDactorType2.HeightB * 0.5;
            Point point8 = steelOfDactorType2.Normal * steelOfDactorType2.HeightA * 0.5;
            Point point9 = centerPointPrev + point8 + point7;
            steelOfDactorType2.BasePoint = point9;
            steelOfDactorType2.Depth = depthPrev;
            steelOfDactorType2.CutAngleRight = cutAnglePrev;
            switch (cutTypePrev)
            {
              case 1:
                steelOfDactorType2.CutTypeRight = SteelOfDactorType.CutTypeFlag.Plumb;
                break;
              case 2:
                steelOfDactorType2.CutTypeRight = SteelOfDactorType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfDactorType2.CutTypeRight = SteelOfDactorType.CutTypeFlag.Left;
                break;
              case 4:
                steelOfDactorType2.CutTypeRight = SteelOfDactorType.CutTypeFlag.TopCornerRound;
                break;
            }
            Point point10 = steelOfDactorType1.YVector * steelOfDactorType1.HeightB * 0.5;
            Point point11 = steelOfDactorType1.Normal * steelOfDactorType1.HeightA * 0.5;
            Point point12 = centerPoint + point11 + point10;
            steelOfDactorType1.BasePoint = point12;
            steelOfDactorType1.Depth = distance;
            steelOfDactorType1.CutAngleLeft = cutAngle;
            switch (cutType)
            {
              case 1:
                steelOfDactorType1.CutTypeLeft = SteelOfDactorType.CutTypeFlag.Plumb;
                break;
              case 2:
                steelOfDactorType1.CutTypeLeft = SteelOfDactorType.CutTypeFlag.Level;
                break;
              case 3:
                steelOfDactorType1.CutTypeLeft = SteelOfDactorType.CutTypeFlag.Left;
                break;
              case 4:
                steelOfDactorType1.CutTypeLeft = SteelOfDactorType.CutTypeFlag.TopCornerRound;
                break;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfDactorType1;
    }

    /// <summary>
    /// Builds a T member with the same half-HeightA Normal offset as H. A joint with a previous T
    /// member only moves the ends through TrimmingCorner, with no cut types, no angles and no extra
    /// flange cut.
    /// </summary>
    private DbEntity CreateSteelT(Layout layout, Viewport viewport, Point s, Point e)
    {
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfTType steelOfTtype1 = (SteelOfTType) this.CreateEntity(typeof (SteelOfTType));
      steelOfTtype1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfTtype1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfTtype1.PenColor = this.DesignPanel.Color;
      steelOfTtype1.PenWidth = this.DesignPanel.Width;
      steelOfTtype1.PenPattern = this.DesignPanel.Pattern;
      steelOfTtype1.Paint = this.DesignPanel.Paint;
      steelOfTtype1.Vector = xv1;
      steelOfTtype1.YVector = yv1;
      steelOfTtype1.HeightA = this.panel.HeightA;
      steelOfTtype1.HeightB = this.panel.HeightB;
      steelOfTtype1.ThicknessA = this.panel.DepthC;
      steelOfTtype1.ThicknessB = this.panel.DepthD;
      steelOfTtype1.Depth = e.Distance(s);
      steelOfTtype1.UnitWeight = this.panel.UnitWeight;
      steelOfTtype1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfTtype1.BasePoint = point1;
      steelOfTtype1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfTtype1.Depth = distance;
      Point point2 = steelOfTtype1.Normal * steelOfTtype1.HeightA * 0.5;
      Point point3 = centerPoint + point2;
      steelOfTtype1.BasePoint = point3;
      double cutAnglePrev = 0.0;
      int cutTypePrev = 0;
      double cutAngle = 0.0;
      int cutType = 0;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfTType steelOfTtype2)
        {
          Point point4 = steelOfTtype2.Normal * steelOfTtype2.HeightA * 0.5;
          Point centerPointPrev = steelOfTtype2.BasePoint - point4;
          double depthPrev = steelOfTtype2.Depth;
          Point normal1 = steelOfTtype2.Normal;
          Point yvector1 = steelOfTtype2.YVector;
          Point vector1 = steelOfTtype2.Vector;
          Point normal2 = steelOfTtype1.Normal;
          Point yvector2 = steelOfTtype1.YVector;
          Point vector2 = steelOfTtype1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfTtype1.HeightA, steelOfTtype1.HeightB, vector1, yvector1, normal1, steelOfTtype2.HeightA, steelOfTtype2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point5 = steelOfTtype2.Normal * steelOfTtype2.HeightA * 0.5;
            Point point6 = centerPointPrev + point5;
            steelOfTtype2.BasePoint = point6;
            steelOfTtype2.Depth = depthPrev;
            Point point7 = steelOfTtype1.Normal * steelOfTtype1.HeightA * 0.5;
            Point point8 = centerPoint + point7;
            steelOfTtype1.BasePoint = point8;
            steelOfTtype1.Depth = distance;
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfTtype1;
    }

    private DbEntity CreateSteelI(Layout layout, Viewport viewport, Point s, Point e)
    {
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfIType steelOfItype1 = (SteelOfIType) this.CreateEntity(typeof (SteelOfIType));
      steelOfItype1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfItype1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfItype1.PenColor = this.DesignPanel.Color;
      steelOfItype1.PenWidth = this.DesignPanel.Width;
      steelOfItype1.PenPattern = this.DesignPanel.Pattern;
      steelOfItype1.Paint = this.DesignPanel.Paint;
      steelOfItype1.Vector = xv1;
      steelOfItype1.YVector = yv1;
      steelOfItype1.HeightA = this.panel.HeightA;
      steelOfItype1.HeightB = this.panel.HeightB;
      steelOfItype1.ThicknessA = this.panel.DepthC;
      steelOfItype1.ThicknessB = this.panel.DepthD;
      steelOfItype1.Depth = e.Distance(s);
      steelOfItype1.UnitWeight = this.panel.UnitWeight;
      steelOfItype1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfItype1.BasePoint = point1;
      steelOfItype1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfItype1.Depth = distance;
      Point point2 = steelOfItype1.Normal * steelOfItype1.HeightA * 0.5;
      Point point3 = centerPoint + point2;
      steelOfItype1.BasePoint = point3;
      double cutAnglePrev = 0.0;
      int cutTypePrev = 0;
      double cutAngle = 0.0;
      int cutType = 0;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfIType steelOfItype2)
        {
          Point point4 = steelOfItype2.Normal * steelOfItype2.HeightA * 0.5;
          Point centerPointPrev = steelOfItype2.BasePoint - point4;
          double depthPrev = steelOfItype2.Depth;
          Point normal1 = steelOfItype2.Normal;
          Point yvector1 = steelOfItype2.YVector;
          Point vector1 = steelOfItype2.Vector;
          Point normal2 = steelOfItype1.Normal;
          Point yvector2 = steelOfItype1.YVector;
          Point vector2 = steelOfItype1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfItype1.HeightA, steelOfItype1.HeightB, vector1, yvector1, normal1, steelOfItype2.HeightA, steelOfItype2.HeightB, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point5 = steelOfItype2.Normal * steelOfItype2.HeightA * 0.5;
            Point point6 = centerPointPrev + point5;
            steelOfItype2.BasePoint = point6;
            steelOfItype2.Depth = depthPrev;
            Point point7 = steelOfItype1.Normal * steelOfItype1.HeightA * 0.5;
            Point point8 = centerPoint + point7;
            steelOfItype1.BasePoint = point8;
            steelOfItype1.Depth = distance;
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfItype1;
    }

    /// <summary>
    /// Builds a SteelOfOType with HeightA and HeightB swapped in every sizing call. GetVector,
    /// ReviseBaseAlignment and TrimmingCorner see SizeB first and SizeA second, and BasePoint sits
    /// half SizeB along Normal. Cut codes map 1 Left, 2 TopCornerRound, 3 Plumb, 4 Level, on the
    /// previous member's right end and this one's left end.
    /// </summary>
    private DbEntity CreateSteelO(Layout layout, Viewport viewport, Point s, Point e)
    {
      double cutAngle = 0.0;
      int cutType = 0;
      int cutTypePrev = 0;
      double cutAnglePrev = 0.0;
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightB, this.panel.HeightA, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfOType steelOfOtype1 = (SteelOfOType) this.CreateEntity(typeof (SteelOfOType));
      steelOfOtype1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfOtype1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfOtype1.PenColor = this.DesignPanel.Color;
      steelOfOtype1.PenWidth = this.DesignPanel.Width;
      steelOfOtype1.PenPattern = this.DesignPanel.Pattern;
      steelOfOtype1.Paint = this.DesignPanel.Paint;
      steelOfOtype1.Vector = xv1;
      steelOfOtype1.YVector = yv1;
      steelOfOtype1.SizeA = this.panel.HeightA;
      steelOfOtype1.SizeB = this.panel.HeightB;
      steelOfOtype1.Thickness = this.panel.DepthC;
      steelOfOtype1.Depth = e.Distance(s);
      steelOfOtype1.UnitWeight = this.panel.UnitWeight;
      steelOfOtype1.HaveBrokenLine = this.panel.Checked;
      Point point1 = (s + e) * 0.5;
      steelOfOtype1.BasePoint = point1;
      steelOfOtype1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightB, this.panel.HeightA, ref centerPoint);
      steelOfOtype1.Depth = distance;
      Point point2 = steelOfOtype1.Normal * steelOfOtype1.SizeB * 0.5;
      Point point3 = centerPoint + point2;
      steelOfOtype1.BasePoint = point3;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfOType steelOfOtype2)
        {
          Point point4 = steelOfOtype2.Normal * steelOfOtype2.SizeB * 0.5;
          Point centerPointPrev = steelOfOtype2.BasePoint - point4;
          double depthPrev = steelOfOtype2.Depth;
          Point normal1 = steelOfOtype2.Normal;
          Point yvector1 = steelOfOtype2.YVector;
          Point vector1 = steelOfOtype2.Vector;
          Point normal2 = steelOfOtype1.Normal;
          Point yvector2 = steelOfOtype1.YVector;
          Point vector2 = steelOfOtype1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfOtype1.SizeB, steelOfOtype1.SizeA, vector1, yvector1, normal1, steelOfOtype2.SizeB, steelOfOtype2.SizeA, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point5 = steelOfOtype2.Normal * steelOfOtype2.SizeB * 0.5;
            Point point6 = centerPointPrev + point5;
            steelOfOtype2.BasePoint = point6;
            steelOfOtype2.Depth = depthPrev;
            steelOfOtype2.CutAngleRight = cutAnglePrev;
            switch (cutTypePrev)
            {
              case 1:
                steelOfOtype2.CutTypeRight = SteelOfOType.CutTypeFlag.Left;
                break;
              case 2:
                steelOfOtype2.CutTypeRight = SteelOfOType.CutTypeFlag.TopCornerRound;
                break;
              case 3:
                steelOfOtype2.CutTypeRight = SteelOfOType.CutTypeFlag.Plumb;
                break;
              case 4:
                steelOfOtype2.CutTypeRight = SteelOfOType.CutTypeFlag.Level;
                break;
            }
            Point point7 = steelOfOtype1.Normal * steelOfOtype1.SizeB * 0.5;
            Point point8 = centerPoint + point7;
            steelOfOtype1.BasePoint = point8;
            steelOfOtype1.Depth = distance;
            steelOfOtype1.CutAngleLeft = cutAngle;
            switch (cutType)
            {
              case 1:
                steelOfOtype1.CutTypeLeft = SteelOfOType.CutTypeFlag.Left;
                break;
              case 2:
                steelOfOtype1.CutTypeLeft = SteelOfOType.CutTypeFlag.TopCornerRound;
                break;
              case 3:
                steelOfOtype1.CutTypeLeft = SteelOfOType.CutTypeFlag.Plumb;
                break;
              case 4:
                steelOfOtype1.CutTypeLeft = SteelOfOType.CutTypeFlag.Level;
                break;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfOtype1;
    }

    /// <summary>
    /// Builds a SteelOfCubeType whose BasePoint is the aligned centre itself, with no offset. The
    /// previous member's Normal, Vector and YVector go to TrimmingCorner in that order, matching
    /// xv, yv and zv as in GetPrevVector. Only end positions and depths change at a joint, and no
    /// broken-line flag is set.
    /// </summary>
    private DbEntity CreateSteelCube(Layout layout, Viewport viewport, Point s, Point e)
    {
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfCubeType steelOfCubeType1 = (SteelOfCubeType) this.CreateEntity(typeof (SteelOfCubeType));
      steelOfCubeType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfCubeType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfCubeType1.PenColor = this.DesignPanel.Color;
      steelOfCubeType1.PenWidth = this.DesignPanel.Width;
      steelOfCubeType1.PenPattern = this.DesignPanel.Pattern;
      steelOfCubeType1.Paint = this.DesignPanel.Paint;
      // The member direction xv goes into Normal and yv into Vector, which is why GetPrevVector
      // reads Normal as the x axis for this type.
      steelOfCubeType1.Vector = yv1;
      steelOfCubeType1.Normal = xv1;
      steelOfCubeType1.Height = this.panel.HeightA;
      steelOfCubeType1.Width = this.panel.HeightB;
      steelOfCubeType1.Depth = e.Distance(s);
      steelOfCubeType1.UnitWeight = this.panel.UnitWeight;
      Point point1 = (s + e) * 0.5;
      steelOfCubeType1.BasePoint = point1;
      steelOfCubeType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfCubeType1.Depth = distance;
      steelOfCubeType1.BasePoint = centerPoint;
      double cutAnglePrev = 0.0;
      int cutTypePrev = 0;
      double cutAngle = 0.0;
      int cutType = 0;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCubeType steelOfCubeType2)
        {
          Point centerPointPrev = steelOfCubeType2.BasePoint;
          double depthPrev = steelOfCubeType2.Depth;
          Point normal1 = steelOfCubeType2.Normal;
          Point vector1 = steelOfCubeType2.Vector;
          Point yvector1 = steelOfCubeType2.YVector;
          Point normal2 = steelOfCubeType1.Normal;
          Point vector2 = steelOfCubeType1.Vector;
          Point yvector2 = steelOfCubeType1.YVector;
          if (this.TrimmingCorner(normal2, vector2, yvector2, steelOfCubeType1.Height, steelOfCubeType1.Width, normal1, vector1, yvector1, steelOfCubeType2.Height, steelOfCubeType2.Width, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            steelOfCubeType2.BasePoint = centerPointPrev;
            steelOfCubeType2.Depth = depthPrev;
            steelOfCubeType1.BasePoint = centerPoint;
            steelOfCubeType1.Depth = distance;
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfCubeType1;
    }

    /// <summary>
    /// Like CreateSteelCube, but with one size: HeightA is passed for both section sizes and stored
    /// as Size. BasePoint is the centre, and a joint only moves the ends.
    /// </summary>
    private DbEntity CreateSteelCylinder(Layout layout, Viewport viewport, Point s, Point e)
    {
      Point xv1 = new Point();
      Point yv1 = new Point();
      Point zv1 = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightA, ref s, ref e, ref xv1, ref yv1, ref zv1);
      SteelOfCylinderType steelOfCylinderType1 = (SteelOfCylinderType) this.CreateEntity(typeof (SteelOfCylinderType));
      steelOfCylinderType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfCylinderType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfCylinderType1.PenColor = this.DesignPanel.Color;
      steelOfCylinderType1.PenWidth = this.DesignPanel.Width;
      steelOfCylinderType1.PenPattern = this.DesignPanel.Pattern;
      steelOfCylinderType1.Paint = this.DesignPanel.Paint;
      steelOfCylinderType1.Vector = yv1;
      steelOfCylinderType1.Normal = xv1;
      steelOfCylinderType1.Size = this.panel.HeightA;
      steelOfCylinderType1.Depth = e.Distance(s);
      steelOfCylinderType1.UnitWeight = this.panel.UnitWeight;
      Point point1 = (s + e) * 0.5;
      steelOfCylinderType1.BasePoint = point1;
      steelOfCylinderType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv1, yv1, zv1, this.panel.HeightA, this.panel.HeightA, ref centerPoint);
      steelOfCylinderType1.Depth = distance;
      steelOfCylinderType1.BasePoint = centerPoint;
      double cutAnglePrev = 0.0;
      int cutTypePrev = 0;
      double cutAngle = 0.0;
      int cutType = 0;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCylinderType steelOfCylinderType2)
        {
          Point centerPointPrev = steelOfCylinderType2.BasePoint;
          double depthPrev = steelOfCylinderType2.Depth;
          Point normal1 = steelOfCylinderType2.Normal;
          Point vector1 = steelOfCylinderType2.Vector;
          Point yvector1 = steelOfCylinderType2.YVector;
          Point normal2 = steelOfCylinderType1.Normal;
          Point vector2 = steelOfCylinderType1.Vector;
          Point yvector2 = steelOfCylinderType1.YVector;
          if (this.TrimmingCorner(normal2, vector2, yvector2, steelOfCylinderType1.Size, steelOfCylinderType1.Size, normal1, vector1, yvector1, steelOfCylinderType2.Size, steelOfCylinderType2.Size, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            steelOfCylinderType2.BasePoint = centerPointPrev;
            steelOfCylinderType2.Depth = depthPrev;
            steelOfCylinderType1.BasePoint = centerPoint;
            steelOfCylinderType1.Depth = distance;
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfCylinderType1;
    }

    /// <summary>
    /// Builds a SteelOfFlatType with HeightA as Thickness, HeightB as Width, and BasePoint half
    /// Thickness along Normal. Only cut codes 1 (Plumb) and 3 (Level) are mapped. Codes 2 and 4
    /// still set the cut angle but leave the cut type as it was.
    /// </summary>
    private DbEntity CreateSteelFlat(Layout layout, Viewport viewport, Point s, Point e)
    {
      double cutAngle = 0.0;
      int cutType = 0;
      int cutTypePrev = 0;
      double cutAnglePrev = 0.0;
      Point xv = new Point();
      Point yv = new Point();
      Point zv = new Point();
      this.GetVector(viewport, this.panel.HeightA, this.panel.HeightB, ref s, ref e, ref xv, ref yv, ref zv);
      SteelOfFlatType steelOfFlatType1 = (SteelOfFlatType) this.CreateEntity(typeof (SteelOfFlatType));
      steelOfFlatType1.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
      ((Entity) steelOfFlatType1).LayerID = this.GetLayerIDAndFloorCheck(this.panelAngle.SelectedFloorName);
      steelOfFlatType1.PenColor = this.DesignPanel.Color;
      steelOfFlatType1.PenWidth = this.DesignPanel.Width;
      steelOfFlatType1.PenPattern = this.DesignPanel.Pattern;
      steelOfFlatType1.Paint = this.DesignPanel.Paint;
      steelOfFlatType1.Vector = xv;
      steelOfFlatType1.YVector = yv;
      steelOfFlatType1.Width = this.panel.HeightB;
      steelOfFlatType1.Thickness = this.panel.HeightA;
      steelOfFlatType1.Depth = e.Distance(s);
      steelOfFlatType1.UnitWeight = this.panel.UnitWeight;
      Point point1 = (s + e) * 0.5;
      steelOfFlatType1.BasePoint = point1;
      steelOfFlatType1.BaseFloorName = this.panelAngle.SelectedFloorName;
      Point centerPoint = (s + e) * 0.5;
      double distance = e.Distance(s);
      this.ReviseBaseAlignment(xv, yv, zv, this.panel.HeightA, this.panel.HeightB, ref centerPoint);
      steelOfFlatType1.Depth = distance;
      Point point2 = steelOfFlatType1.Normal * steelOfFlatType1.Thickness * 0.5;
      Point point3 = centerPoint + point2;
      steelOfFlatType1.BasePoint = point3;
      if (this.panelAngle.RadioType == 2 && this.prevEntities.Count > 0)
      {
        if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfFlatType steelOfFlatType2)
        {
          Point point4 = steelOfFlatType2.Normal * steelOfFlatType2.Thickness * 0.5;
          Point centerPointPrev = steelOfFlatType2.BasePoint - point4;
          double depthPrev = steelOfFlatType2.Depth;
          Point normal1 = steelOfFlatType2.Normal;
          Point yvector1 = steelOfFlatType2.YVector;
          Point vector1 = steelOfFlatType2.Vector;
          Point normal2 = steelOfFlatType1.Normal;
          Point yvector2 = steelOfFlatType1.YVector;
          Point vector2 = steelOfFlatType1.Vector;
          if (this.TrimmingCorner(vector2, yvector2, normal2, steelOfFlatType1.Thickness, steelOfFlatType1.Width, vector1, yvector1, normal1, steelOfFlatType2.Thickness, steelOfFlatType2.Width, ref centerPoint, ref distance, ref cutType, ref cutAngle, ref centerPointPrev, ref depthPrev, ref cutTypePrev, ref cutAnglePrev))
          {
            Point point5 = steelOfFlatType2.Normal * steelOfFlatType2.Thickness * 0.5;
            Point point6 = centerPointPrev + point5;
            steelOfFlatType2.BasePoint = point6;
            steelOfFlatType2.Depth = depthPrev;
            steelOfFlatType2.CutAngleRight = cutAnglePrev;
            switch (cutTypePrev)
            {
              case 1:
                steelOfFlatType2.CutTypeRight = SteelOfFlatType.CutTypeFlag.Plumb;
                break;
              case 3:
                steelOfFlatType2.CutTypeRight = SteelOfFlatType.CutTypeFlag.Level;
                break;
            }
            Point point7 = steelOfFlatType1.Normal * steelOfFlatType1.Thickness * 0.5;
            Point point8 = centerPoint + point7;
            steelOfFlatType1.BasePoint = point8;
            steelOfFlatType1.Depth = distance;
            steelOfFlatType1.CutAngleLeft = cutAngle;
            switch (cutType)
            {
              case 1:
                steelOfFlatType1.CutTypeLeft = SteelOfFlatType.CutTypeFlag.Plumb;
                break;
              case 3:
                steelOfFlatType1.CutTypeLeft = SteelOfFlatType.CutTypeFlag.Level;
                break;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return (DbEntity) steelOfFlatType1;
    }

    /// <summary>
    /// Derives the member frame: xv along e - s, with yv and zv as the section's cross axes, after
    /// AngleAxis rotation and the ReverseAxis flip. RadioType 1 starts from the negative X axis. A
    /// chain with a previous member reuses that member's zv or yv when it lies along the bend axis
    /// xv × xvPrev. Otherwise the frame is built from the viewport's BasePlaneNormal.
    /// </summary>
    private void GetVector(
      Viewport viewport,
      double heightA,
      double heightB,
      ref Point s,
      ref Point e,
      ref Point xv,
      ref Point yv,
      ref Point zv)
    {
      Point point1 = e - s;
      xv = point1.UnitVector();
      if (this.panelAngle.RadioType == 1)
      {
        // Worked case: a pair built lower first gives xv (0,0,1) and zv (-1,0,0). After the
        // rotation, yv is rebuilt as zv × xv, which is (0,1,0) before any rotation; the rotation
        // applied to yv just before is overwritten by that rebuild.
        zv = -Point.XVector;
        zv.RotateV(xv, this.panelAngle.AngleAxis);
        yv.RotateV(xv, this.panelAngle.AngleAxis);
        if (this.panelAngle.ReverseAxis)
        {
          xv = -xv;
          zv = -zv;
        }
        yv = Point.Cross(zv, xv);
      }
      else if (this.prevEntities.Count == 0)
      {
        // Plan example: BasePlaneNormal (0,0,1) and xv (1,0,0) give yv = (0,1,0) and zv = xv × yv
        // = (0,0,1). Both are then rotated about xv by AngleAxis.
        point1 = Point.Cross(viewport.BasePlaneNormal, xv);
        yv = point1.UnitVector();
        point1 = Point.Cross(xv, yv);
        point1 = point1.UnitVector();
        zv = point1;
        zv.RotateV(xv, this.panelAngle.AngleAxis);
        yv.RotateV(xv, this.panelAngle.AngleAxis);
        // ReverseAxis negates xv and zv and rebuilds yv as zv × xv, which leaves yv as it was and
        // keeps the set right-handed.
        if (this.panelAngle.ReverseAxis)
        {
          xv = -xv;
          zv = -zv;
          Point point2 = Point.Cross(zv, xv);
          yv = point2;
        }
      }
      else
      {
        Point xvPrev = new Point();
        Point yvPrev = new Point();
        Point zvPrev = new Point();
        // GetPrevVector's return value is not checked. A previous entity of any other class leaves
        // the three vectors at new Point().
        this.GetPrevVector(ref xvPrev, ref yvPrev, ref zvPrev);
        Point point2 = Point.Cross(xv, xvPrev);
        // If the previous zv is parallel to the bend axis xv × xvPrev, both directions lie in the
        // plane of the previous xv and yv. zv is then kept and yv rebuilt as zv × xv.
        if (zvPrev.IsParallel(point2))
        {
          zv = zvPrev;
          Point vector = Point.Cross(zv, xv);
          point1 = vector.UnitVector();
          yv = point1;
          if (this.panelAngle.ReverseAxis)
          {
            xv = -xv;
            yv = -yv;
            point2 = Point.Cross(xv, yv);
            zv = point2;
          }
        }
        else
        {
          point1 = Point.Cross(xv, xvPrev);
          // Otherwise, if the previous yv lies along the bend axis, yv is kept and zv rebuilt as
          // xv × yv. When neither matches, the frame is built from the viewport exactly as for a
          // first member.
          if (yvPrev.IsParallel(point1))
          {
            yv = yvPrev;
            Point vector = Point.Cross(xv, yv);
            Point vector1 = vector.UnitVector();
            zv = vector1;
            if (this.panelAngle.ReverseAxis)
            {
              xv = -xv;
              zv = -zv;
              point1 = Point.Cross(zv, xv);
              yv = point1;
            }
          }
          else
          {
            point1 = Point.Cross(viewport.BasePlaneNormal, xv);
            Point vector1 = point1.UnitVector();
            yv = vector1;
            point1 = Point.Cross(xv, yv);
            point1 = point1.UnitVector();
            zv = point1;
            zv.RotateV(xv, this.panelAngle.AngleAxis);
            yv.RotateV(xv, this.panelAngle.AngleAxis);
            if (this.panelAngle.ReverseAxis)
            {
              xv = -xv;
              zv = -zv;
              point1 = Point.Cross(zv, xv);
              yv = point1;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Copies the last committed member's axes in x, y, z order. Most classes map Vector, YVector,
    /// Normal. SteelOfCubeType and SteelOfCylinderType map Normal, Vector, YVector, because their
    /// builders store the member direction in Normal. Returns false when the last entry is none of
    /// the eleven classes. prevEntities must not be empty when this is called.
    /// </summary>
    private bool GetPrevVector(ref Point xvPrev, ref Point yvPrev, ref Point zvPrev)
    {
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfHType)
      {
        SteelOfHType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfHType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfLType)
      {
        SteelOfLType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfLType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCType)
      {
        SteelOfCType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfCType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfLipType)
      {
        SteelOfLipType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfLipType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfTType)
      {
        SteelOfTType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfTType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfIType)
      {
        SteelOfIType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfIType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfOType)
      {
        SteelOfOType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfOType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCubeType)
      {
        SteelOfCubeType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfCubeType;
        Point normal = prevEntity.Normal;
        xvPrev = normal;
        Point vector = prevEntity.Vector;
        yvPrev = vector;
        Point yvector = prevEntity.YVector;
        zvPrev = yvector;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfCylinderType)
      {
        SteelOfCylinderType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfCylinderType;
        Point normal = prevEntity.Normal;
        xvPrev = normal;
        Point vector = prevEntity.Vector;
        yvPrev = vector;
        Point yvector = prevEntity.YVector;
        zvPrev = yvector;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfFlatType)
      {
        SteelOfFlatType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfFlatType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      if (this.prevEntities[this.prevEntities.Count - 1] is SteelOfDactorType)
      {
        SteelOfDactorType prevEntity = this.prevEntities[this.prevEntities.Count - 1] as SteelOfDactorType;
        Point vector = prevEntity.Vector;
        xvPrev = vector;
        Point yvector = prevEntity.YVector;
        yvPrev = yvector;
        Point normal = prevEntity.Normal;
        zvPrev = normal;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Remaps a member frame by AngleAxis into the axes used for alignment and trimming. (myv, mzv)
    /// becomes (yv, zv) at 0, (-zv, yv) at 90, (-yv, -zv) at 180 and (zv, -yv) at 270. ReverseAxis
    /// then negates mxv, plus mzv at 0 and 180 or myv at 90 and 270; for example, 90 reversed gives
    /// (zv, yv). Any other angle gets only the mxv flip.
    /// </summary>
    private void GetViewVector(
      Point xv,
      Point yv,
      Point zv,
      ref Point mxv,
      ref Point myv,
      ref Point mzv)
    {
      mxv = xv;
      myv = yv;
      mzv = zv;
      if (this.panelAngle.AngleAxis == 90 || this.panelAngle.AngleAxis == 270)
      {
        myv = zv;
        mzv = yv;
      }
      if (this.panelAngle.AngleAxis == 90 || this.panelAngle.AngleAxis == 180)
        myv = -myv;
      if (this.panelAngle.AngleAxis == 180 || this.panelAngle.AngleAxis == 270)
        mzv = -mzv;
      if (!this.panelAngle.ReverseAxis)
        return;
      mxv = -mxv;
      if (this.panelAngle.AngleAxis == 0 || this.panelAngle.AngleAxis == 180)
        mzv = -mzv;
      if (this.panelAngle.AngleAxis != 90 && this.panelAngle.AngleAxis != 270)
        return;
      myv = -myv;
    }

    /// <summary>
    /// Shifts centerPoint by half a section size along the remapped axes, as BaseAlignH and
    /// BaseAlignV choose. Center on either axis means no shift along that axis.
    /// </summary>
    private void ReviseBaseAlignment(
      Point xv,
      Point yv,
      Point zv,
      double heightA,
      double heightB,
      ref Point centerPoint)
    {
      double sizeY = heightB;
      double sizeZ = heightA;
      // At 90 and 270 the sizes swap along with GetViewVector's swap of y and z.
      if (this.panelAngle.AngleAxis == 90 || this.panelAngle.AngleAxis == 270)
      {
        sizeY = heightA;
        sizeZ = heightB;
      }
      Point mxv = new Point();
      Point myv = new Point();
      Point mzv = new Point();
      this.GetViewVector(xv, yv, zv, ref mxv, ref myv, ref mzv);
      // In the two-point and chained modes, horizontal alignment moves along myv by sizeY/2 (minus
      // for Left, plus otherwise). Vertical alignment moves along mzv by sizeZ/2 (minus for
      // Bottom, plus otherwise). Example: AngleAxis 0, HeightA 200, Bottom and mzv (0,0,1) move
      // the centre down by 100.
      if (this.panelAngle.RadioType != 1)
      {
        if (this.panelAngle.BaseAlignH != Alignment.Center)
        {
          if (this.panelAngle.BaseAlignH == Alignment.Left)
            centerPoint -= myv * sizeY * 0.5;
          else
            centerPoint += myv * sizeY * 0.5;
        }
        // Returning here on vertical Center skips only the vertical shift; the horizontal one has
        // already been applied.
        if (this.panelAngle.BaseAlignV == Alignment.Center)
          return;
        if (this.panelAngle.BaseAlignV == Alignment.Bottom)
          centerPoint -= mzv * sizeZ * 0.5;
        else
          centerPoint += mzv * sizeZ * 0.5;
      }
      else
      {
        // In RadioType 1 the roles swap: horizontal alignment uses mzv and sizeZ, and vertical
        // alignment uses myv and sizeY.
        if (this.panelAngle.BaseAlignH != Alignment.Center)
        {
          if (this.panelAngle.BaseAlignH == Alignment.Left)
            centerPoint -= mzv * sizeZ * 0.5;
          else
            centerPoint += mzv * sizeZ * 0.5;
        }
        if (this.panelAngle.BaseAlignV == Alignment.Center)
          return;
        if (this.panelAngle.BaseAlignV == Alignment.Bottom)
          centerPoint -= myv * sizeY * 0.5;
        else
          centerPoint += myv * sizeY * 0.5;
      }
    }

    /// <summary>
    /// Adjusts the joint between the previous member and the current one, each given as centre,
    /// depth and frame. Each member's ends are its centre ± direction × depth/2 in the
    /// GetViewVector frame. If the two lines meet, CornerType 1 or 2 makes a square joint and
    /// CornerType 3 a mitre with a cut code and half angle. Returns false and leaves every ref
    /// value untouched when the lines do not meet, the joint does not fit the CornerType, or the
    /// mitre is too sharp.
    /// </summary>
    private bool TrimmingCorner(
      Point xv,
      Point yv,
      Point zv,
      double heightA,
      double heightB,
      Point xvPrev,
      Point yvPrev,
      Point zvPrev,
      double heightPrevA,
      double heightPrevB,
      ref Point centerPoint,
      ref double depth,
      ref int cutType,
      ref double cutAngle,
      ref Point centerPointPrev,
      ref double depthPrev,
      ref int cutTypePrev,
      ref double cutAnglePrev)
    {
      double sizePrevZ = 0.0;
      double sizeZ = 0.0;
      double sizePrevY = 0.0;
      double sizeY = 0.0;
      Point mxv = new Point();
      Point myv = new Point();
      Point mzv = new Point();
      this.GetViewVector(xv, yv, zv, ref mxv, ref myv, ref mzv);
      Point mxvPrev = new Point();
      Point myvPrev = new Point();
      Point mzvPrev = new Point();
      this.GetViewVector(xvPrev, yvPrev, zvPrev, ref mxvPrev, ref myvPrev, ref mzvPrev);
      Line line = default (Line);
      Point vector1 = mxvPrev * depthPrev * 0.5;
      Point p0Prev = centerPointPrev - vector1;
      Point vector2 = mxvPrev * depthPrev * 0.5;
      Point p1Prev = centerPointPrev + vector2;
      Point vector3 = mxv * depth * 0.5;
      Point p0Point = centerPoint - vector3;
      Point vector4 = mxv * depth * 0.5;
      Point p1Point = centerPoint + vector4;
      // A trim needs GetCrossPoint to succeed with line.S near line.E. The crossing is taken as
      // their midpoint.
      if (Line.GetCrossPoint(p0Prev, p1Prev, p0Point, p1Point, ref line))
      {
        if (!line.S.IsNear(line.E))
        {
          GC.KeepAlive((object) this);
          return false;
        }
        Point crossPoint = (line.S + line.E) * 0.5;
        // Section sizes follow AngleAxis: 0 and 180 use heightB for Y and heightA for Z, while 90
        // and 270 swap them. Any other angle leaves all four sizes at 0, so square-joint ends
        // collapse onto the crossing and mitre extensions are zero.
        if (this.panelAngle.AngleAxis != 0 && this.panelAngle.AngleAxis != 180)
        {
          if (this.panelAngle.AngleAxis == 90 || this.panelAngle.AngleAxis == 270)
          {
            sizeY = heightA;
            sizePrevY = heightPrevA;
            sizeZ = heightB;
            sizePrevZ = heightPrevB;
          }
        }
        else
        {
          sizeY = heightB;
          sizePrevY = heightPrevB;
          sizeZ = heightA;
          sizePrevZ = heightPrevA;
        }
        // CornerType 1 needs the current direction to run along one of the previous member's cross
        // axes. Example: previous from (0,0,0) to (1000,0,0), current on to (1000,2000,0), all
        // sizes 100, matched through myvPrev. The previous end moves to (1050,0,0), depth 1050,
        // and the current start to (1000,50,0), depth 1950. Each member moves by half the other
        // member's size.
        if (this.panelAngle.CornerType == 1 && (myvPrev.IsParallel(mxv) || mzvPrev.IsParallel(mxv)))
        {
          Point endPointPrev = new Point();
          Point startPoint = new Point();
          if (myvPrev.IsParallel(mxv))
          {
            endPointPrev = crossPoint + mxvPrev * sizeY * 0.5;
            startPoint = crossPoint + mxv * sizePrevY * 0.5;
          }
          else if (mzvPrev.IsParallel(mxv))
          {
            endPointPrev = crossPoint + mxvPrev * sizeZ * 0.5;
            startPoint = crossPoint + mxv * sizePrevZ * 0.5;
          }
          centerPointPrev = (p0Prev + endPointPrev) * 0.5;
          depthPrev = p0Prev.Distance(endPointPrev);
          centerPoint = (startPoint + p1Point) * 0.5;
          depth = startPoint.Distance(p1Point);
          cutType = 0;
          cutAngle = 0.0;
          cutTypePrev = 0;
          cutAnglePrev = 0.0;
          GC.KeepAlive((object) this);
          return true;
        }
        // CornerType 2 mirrors this. The same example puts the previous end at (950,0,0), depth
        // 950, and the current start at (1000,-50,0), depth 2050, so the current member runs
        // through instead.
        if (this.panelAngle.CornerType == 2 && (myvPrev.IsParallel(mxv) || mzvPrev.IsParallel(mxv)))
        {
          Point endPointPrev = new Point();
          Point startPoint = new Point();
          if (myvPrev.IsParallel(mxv))
          {
            endPointPrev = crossPoint - mxvPrev * sizeY * 0.5;
            startPoint = crossPoint - mxv * sizePrevY * 0.5;
          }
          else if (mzvPrev.IsParallel(mxv))
          {
            endPointPrev = crossPoint - mxvPrev * sizeZ * 0.5;
            startPoint = crossPoint - mxv * sizePrevZ * 0.5;
          }
          centerPointPrev = (p0Prev + endPointPrev) * 0.5;
          depthPrev = p0Prev.Distance(endPointPrev);
          centerPoint = (startPoint + p1Point) * 0.5;
          depth = startPoint.Distance(p1Point);
          cutType = 0;
          cutAngle = 0.0;
          cutTypePrev = 0;
          cutAnglePrev = 0.0;
          GC.KeepAlive((object) this);
          return true;
        }
        // CornerType 3 cuts a mitre. The bend axis mxv × mxvPrev must lie along the previous
        // member's mzv or myv.
        if (this.panelAngle.CornerType == 3)
        {
          if (!mzvPrev.IsParallel(Point.Cross(mxv, mxvPrev)) && !myvPrev.IsParallel(Point.Cross(mxv, mxvPrev)))
            return false;
          // The result of Angle is treated as degrees, since it is compared with 75 and passed to
          // Angle.ToRadian. A 90-degree turn gives 45, and a half angle above 75 is refused.
          double halfAngle = mxvPrev.Angle(mxv) * 0.5;
          if (halfAngle > 75.0)
          {
            GC.KeepAlive((object) this);
            return false;
          }
          Point endPointPrev = new Point();
          Point startPoint = new Point();
          if (mzvPrev.IsParallel(Point.Cross(mxv, mxvPrev)))
          {
            // Each member extends across the bend by tan(halfAngle) × half its own size. At 45
            // degrees with sizeY 100, tan is 1, so the previous end moves 50 past the crossing and
            // the current start sits 50 before it.
            double lengthPrev = System.Math.Tan(Angle.ToRadian(halfAngle)) * sizePrevY * 0.5;
            double length = System.Math.Tan(Angle.ToRadian(halfAngle)) * sizeY * 0.5;
            endPointPrev = crossPoint + mxvPrev * lengthPrev;
            startPoint = crossPoint - mxv * length;
            // The cut code depends on AngleAxis and on whether mzvPrev points the same way as the
            // unit bend axis. The same way gives 1, 2, 3, 4 for 0, 90, 180, 270, and the opposite
            // way gives 3, 4, 1, 2. Any other angle leaves cutType as passed in.
            if (mzvPrev.IsNear(Point.Cross(mxv, mxvPrev).UnitVector()))
            {
              if (this.panelAngle.AngleAxis == 0)
                cutType = 1;
              else if (this.panelAngle.AngleAxis == 90)
                cutType = 2;
              else if (this.panelAngle.AngleAxis == 180)
                cutType = 3;
              else if (this.panelAngle.AngleAxis == 270)
                cutType = 4;
            }
            else if (this.panelAngle.AngleAxis == 0)
              cutType = 3;
            else if (this.panelAngle.AngleAxis == 90)
              cutType = 4;
            else if (this.panelAngle.AngleAxis == 180)
              cutType = 1;
            else if (this.panelAngle.AngleAxis == 270)
              cutType = 2;
          }
          else
          {
            if (!myvPrev.IsParallel(Point.Cross(mxv, mxvPrev)))
            {
              GC.KeepAlive((object) this);
              return false;
            }
            // A bend about myvPrev uses the Z sizes. Codes run 2, 3, 4, 1 for 0, 90, 180, 270 when
            // myvPrev matches the unit bend axis, and 4, 1, 2, 3 when it points the opposite way.
            double lengthPrev = System.Math.Tan(Angle.ToRadian(halfAngle)) * sizePrevZ * 0.5;
            double length = System.Math.Tan(Angle.ToRadian(halfAngle)) * sizeZ * 0.5;
            endPointPrev = crossPoint + mxvPrev * lengthPrev;
            startPoint = crossPoint - mxv * length;
            if (myvPrev.IsNear(Point.Cross(mxv, mxvPrev).UnitVector()))
            {
              if (this.panelAngle.AngleAxis == 0)
                cutType = 2;
              else if (this.panelAngle.AngleAxis == 90)
                cutType = 3;
              else if (this.panelAngle.AngleAxis == 180)
                cutType = 4;
              else if (this.panelAngle.AngleAxis == 270)
                cutType = 1;
            }
            else if (this.panelAngle.AngleAxis == 0)
              cutType = 4;
            else if (this.panelAngle.AngleAxis == 90)
              cutType = 1;
            else if (this.panelAngle.AngleAxis == 180)
              cutType = 2;
            else if (this.panelAngle.AngleAxis == 270)
              cutType = 3;
          }
          // Both members get the same code and the same half angle.
          centerPointPrev = (p0Prev + endPointPrev) * 0.5;
          depthPrev = p0Prev.Distance(endPointPrev);
          centerPoint = (startPoint + p1Point) * 0.5;
          depth = startPoint.Distance(p1Point);
          cutAngle = halfAngle;
          cutTypePrev = cutType;
          cutAnglePrev = halfAngle;
          GC.KeepAlive((object) this);
          return true;
        }
      }
      // Also reached when CornerType is 1 or 2 but the current direction runs along neither
      // previous cross axis, or when CornerType has any other value.
      return false;
    }

    /// <summary>
    /// Switching the placement mode after start abandons the member or chain in progress. It clears
    /// the preview, the picker and both lists, and sets the prompt for the new mode.
    /// </summary>
    private void RadioTypeChanged(object sender, EventArgs e)
    {
      if (this.bStarted)
      {
        this.CancelUpdateEntities();
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.repeat = false;
        this.panel.ConnectDrawing = false;
        this.panelAngle.ConnectDrawing = false;
        if (this.panelAngle.RadioType == 1)
          this.OperationMessage = string.Format("{0}を配置する位置を指定します", (object) this.typeName);
        else
          this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
        this.prevEntities.Clear();
        this.prevPoints.Clear();
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// On a section change after start, updates the placement panel and the check box as OnStart
    /// does and abandons any chain. The builders only trim against a previous member of their own
    /// class. typeFlag and typeName are not changed here.
    /// </summary>
    private void SteelTypeChanged(object sender, EventArgs e)
    {
      if (this.bStarted)
      {
        this.panelAngle.SetSteelType(this.panel.typeFlag);
        switch (this.panel.typeFlag)
        {
          case 8:
          case 9:
          case 10:
            this.panel.SetCheckBoxEnable(false);
            break;
          default:
            this.panel.SetCheckBoxEnable(true);
            break;
        }
        this.CancelUpdateEntities();
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.repeat = false;
        this.panel.ConnectDrawing = false;
        this.panelAngle.ConnectDrawing = false;
        if (this.panelAngle.RadioType == 1)
          this.OperationMessage = string.Format("{0}を配置する位置を指定します", (object) this.typeName);
        else
          this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
        this.prevEntities.Clear();
        this.prevPoints.Clear();
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Rebuilds the preview at the last hover point so panel edits show at once. With no hover
    /// recorded yet, it only invalidates.
    /// </summary>
    private void PanelChanged(object sender, EventArgs e)
    {
      SelectedPoint cmdSelectedPoint = this.cmdSelectedPoint;
      if (cmdSelectedPoint != null)
        this.CreateSteel(cmdSelectedPoint, (StringCollection) null);
      this.Invalidate();
    }

    /// <summary>
    /// Public entry for changing the section kind: cancels the preview, stores the flag, picks its
    /// name and refreshes the prompt. A flag outside 1 to 11 is stored but keeps the previous
    /// typeName. The chain lists are not touched.
    /// </summary>
    public void SetTypeFlag(int flag)
    {
      this.CancelUpdateEntities();
      this.typeFlag = flag;
      switch (flag)
      {
        case 1:
          this.typeName = "H 形鋼";
          break;
        case 2:
          this.typeName = "山形鋼";
          break;
        case 3:
          this.typeName = "溝形鋼";
          break;
        case 4:
          this.typeName = "リップ溝形鋼";
          break;
        case 5:
          this.typeName = "T 形鋼";
          break;
        case 6:
          this.typeName = "I 形鋼";
          break;
        case 7:
          this.typeName = "角パイプ";
          break;
        case 8:
          this.typeName = "角鋼";
          break;
        case 9:
          this.typeName = "丸鋼";
          break;
        case 10:
          this.typeName = "平鋼";
          break;
        case 11:
          this.typeName = "ダクター";
          break;
      }
      if (this.panelAngle.RadioType == 1)
        this.OperationMessage = string.Format("{0}を配置する位置を指定します", (object) this.typeName);
      else
        this.OperationMessage = string.Format("{0}の始点を指定します", (object) this.typeName);
      GC.KeepAlive((object) this);
    }
  }
}
