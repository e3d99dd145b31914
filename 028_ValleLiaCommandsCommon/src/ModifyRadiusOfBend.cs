/*
 * Lets the user change the bend radius of the selected entities, either by dragging along an axis
 * or by typing a value into a panel. OnInitialize reads the selection and the tracker arguments
 * and creates the panel, and OnStart sets up the axis drag. Each drag move or typed value first
 * cancels the pending entity update and then applies the new value to every selected entity that
 * implements IModifyRadiusOfBend. Enter, or a click on the axis, flushes the pending update and
 * ends the command. A context-form copy of the panel forwards its values back into the main panel.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common {
  public class ModifyRadiusOfBend : Command {
    private SelectVectorOnAxis selectVectorOnAxis;
    private SelectEntity selectEntity;

    private DbEntities entities;
    private string name;
    /// <summary>
    /// The axis origin and direction come from args[3] and args[4] and are used in OnStart.
    /// </summary>
    private Point basePoint;
    private Point vector;
    private ModifyRadiusOfBendPanel panel;
    /// <summary>
    /// An offset added to every drag value. It is zero unless args[5] is given.
    /// </summary>
    private double baseValue;

    public ModifyRadiusOfBend() {
      return;
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
      this.selectEntity = selectEntity;
      DbEntities entities = selectEntity.GetEntities();
      this.entities = entities;
      // With an empty selection the command refuses to start.
      if (entities.Count <= 0) {
        System.GC.KeepAlive(this);
        return false;
      } else {
        // The expected arguments are args[1] == "TrackerInfo", args[2] as the property name,
        // args[3] as the base point, args[4] as the vector and an optional args[5] as the base
        // value.
        if (args.Length < 5) {
          return false;
        } else if (args[1] != "TrackerInfo") {
          System.GC.KeepAlive(this);
          return false;
        }
        name = args[2];
        Point point = Point.Parse(args[3]);
        basePoint = point;
        Point point2 = Point.Parse(args[4]);
        vector = point2;
        baseValue = 0.0;
        if (args.Length >= 6) {
          baseValue = StringConvert.ToDouble(args[5]);
        }
        ModifyRadiusOfBendPanel modifyRadiusOfBendPanel = new ModifyRadiusOfBendPanel();
        panel = modifyRadiusOfBendPanel;
        AddPanel(modifyRadiusOfBendPanel, 20);
        selectVectorOnAxis = new SelectVectorOnAxis();
        panel.InputModeChanged += PanelInputModeChanged;
        panel.RadiusChanged += PanelRadiusChanged;
        System.GC.KeepAlive(this);
        return true;
      }
    }

    public override void OnStart() {
      selectVectorOnAxis.SetAxis(DrawingMode, basePoint, vector);
      // Assigning the axis selector as SelectItem is what routes pointer moves and clicks to the
      // VectorOnAxis handlers below.
      SelectItem = selectVectorOnAxis;
      SetOperationMessage();
      return;
    }

    public override void OnEnd() {
      return;
    }

    public override void OnEnter() {
      // Enter commits only in typed-input mode. In drag mode the commit happens through
      // OnSelectVectorOnAxis instead.
      if (panel.InputMode) {
        FlushUpdateEntities();
        CommandEnd();
      }
      return;
    }

    public override void OnEnterStatus(CommandStatus status) {
      status.Enabled = panel.InputMode;
      System.GC.KeepAlive(this);
      return;
    }

    public override void OnBack() {
      if (panel.InputMode) {
        panel.InputMode = false;
        // The handler is called directly, with null arguments, so that drag selection and the
        // message are restored after input mode is turned off here.
        PanelInputModeChanged(null, null);
      }
      return;
    }

    public override void OnBackStatus(CommandStatus status) {
      status.Enabled = true;
      System.GC.KeepAlive(this);
      return;
    }

    public override void OnShownContextForm(ContextForm contextForm) {
      // Builds a separate panel for the context form, seeded with the main panel's radius and
      // mode. Its changes reach the main panel only through ContextRadiusChanged.
      ContextPanel contextPanel = new ContextPanel();
      ModifyRadiusOfBendPanel modifyRadiusOfBendPanel;
      modifyRadiusOfBendPanel = new ModifyRadiusOfBendPanel();
      modifyRadiusOfBendPanel.SuspendLayout();
      modifyRadiusOfBendPanel.Radius = panel.Radius;
      modifyRadiusOfBendPanel.InputMode = panel.InputMode;
      modifyRadiusOfBendPanel.SetContextForm();
      modifyRadiusOfBendPanel.RadiusChanged += ContextRadiusChanged;
      modifyRadiusOfBendPanel.ResumeLayout(false);
      contextPanel.AddControl(modifyRadiusOfBendPanel);
      contextForm.Panel = contextPanel;
      System.GC.KeepAlive(this);
      return;
    }

    public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) {
      // The previous preview is cancelled before the new value is applied, so changes from
      // successive moves do not pile up.
      CancelUpdateEntities();
      Modify(entities, tempItem);
      SetRedrawRubber();
      UpdateRadius();
      return;
    }

    public override void OnLeaveVectorOnAxis() {
      CancelUpdateEntities();
      SetRedrawRubber();
      UpdateRadius();
      return;
    }

    public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item) {
      FlushUpdateEntities();
      CommandEnd();
      return;
    }

    /// <summary>
    /// The typed radius is sent under the name with "_Radius" appended, unlike the drag path, and
    /// the value is used as entered without baseValue.
    /// </summary>
    private void Modify(DbEntities entities, double radius) {
      ModifyRadiusOfBendArg modifyRadiusOfBendArg = new ModifyRadiusOfBendArg();
      modifyRadiusOfBendArg.Name = name + "_Radius";
      modifyRadiusOfBendArg.Value = radius;
      foreach (DbEntity dbEntity in entities.Values) {
        IModifyRadiusOfBend modifyRadiusOfBend;
        modifyRadiusOfBend = dbEntity as IModifyRadiusOfBend;
        if (modifyRadiusOfBend != null) {
          modifyRadiusOfBend.ModifyRadiusOfBend(modifyRadiusOfBendArg);
        }
      }
      System.GC.KeepAlive(this);
      return;
    }

    private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem) {
      ModifyRadiusOfBendArg modifyRadiusOfBendArg = new ModifyRadiusOfBendArg();
      modifyRadiusOfBendArg.Name = name;
      // For example, with baseValue 50 and a drag value of 12.5, the value sent is 62.5.
      modifyRadiusOfBendArg.Value = selectedItem.Value + baseValue;
      foreach (DbEntity dbEntity in entities.Values) {
        IModifyRadiusOfBend modifyRadiusOfBend;
        modifyRadiusOfBend = dbEntity as IModifyRadiusOfBend;
        if (modifyRadiusOfBend != null) {
          modifyRadiusOfBend.ModifyRadiusOfBend(modifyRadiusOfBendArg);
        }
      }
      System.GC.KeepAlive(this);
      return;
    }

    /// <summary>
    /// Shows the radius of the first PipeBend or ElPipeBend in the selection. For a PipeBend,
    /// BendRadius is read only when name is "BendRadius", and SingleBendRadius is read otherwise.
    /// The value is rounded with Calc.Round and clamped at zero, so -0.3 becomes 0.0. If the
    /// selection contains neither type, the panel is left unchanged.
    /// </summary>
    private void UpdateRadius() {
      double radius;
      foreach (DbEntity dbEntity in entities.Values) {
        PipeBend pipeBend;
        pipeBend = dbEntity as PipeBend;
        if (pipeBend != null) {
          if (name == "BendRadius") {
            radius = Calc.Round(pipeBend.BendRadius, 1);
          } else {
            radius = Calc.Round(pipeBend.SingleBendRadius, 1);
          }
          if (radius < 0.0) {
            radius = 0.0;
          }
          panel.Radius = radius;
          break;
        } else {
          ElPipeBend elPipeBend;
          elPipeBend = dbEntity as ElPipeBend;
          if (elPipeBend != null) {
            radius = Calc.Round(elPipeBend.BendRadius, 1);
            if (radius < 0.0) {
              radius = 0.0;
            }
            panel.Radius = radius;
            break;
          }
        }
      }
      System.GC.KeepAlive(this);
      return;
    }

    /// <summary>
    /// Picks one of two prompts, depending on whether the panel is in typed-input mode.
    /// </summary>
    private void SetOperationMessage() {
      if (panel.InputMode) {
        OperationMessage = "リボンの[半径]を入力し確定(Enter)します";
      } else {
        OperationMessage = "変更先の位置を指定します。半径を数値で指定する場合はリボンの[半径]を入力します";
      }
      return;
    }

    private void PanelInputModeChanged(object sender, System.EventArgs e) {
      if (panel.InputMode) {
        // Clearing SelectItem turns off axis dragging while a value is being typed.
        SelectItem = null;
        SetOperationMessage();
      } else {
        SelectItem = selectVectorOnAxis;
        SetOperationMessage();
      }
      return;
    }

    private void PanelRadiusChanged(object sender, System.EventArgs e) {
      // A typed radius replaces any uncommitted preview. It is committed later by Enter in
      // OnEnter.
      CancelUpdateEntities();
      DbEntities entities;
      entities = this.entities;
      Modify(entities, panel.Radius);
      System.GC.KeepAlive(this);
      return;
    }

    private void ContextRadiusChanged(object sender, System.EventArgs e) {
      ModifyRadiusOfBendPanel modifyRadiusOfBendPanel = sender as ModifyRadiusOfBendPanel;
      if (modifyRadiusOfBendPanel != null) {
        panel.InputMode = modifyRadiusOfBendPanel.InputMode;
        // The context panel's radius goes to ContextRadius, not to Radius, on the main panel.
        panel.ContextRadius = modifyRadiusOfBendPanel.Radius;
      }
      System.GC.KeepAlive(this);
      return;
    }
  }
}
