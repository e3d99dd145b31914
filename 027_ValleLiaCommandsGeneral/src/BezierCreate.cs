/*
 * Implements an interactive command that draws a cubic Bezier entity from picked points, along
 * with an option panel for closed curves and automatic control points. BezierCreatePanel holds
 * three options, which are kept in static fields through AcquireParameters and UpdateParameters. A
 * second panel built for the context form forwards its edits to the main panel, and the main
 * panel's handlers then raise PanelChanged. BezierCreate keeps the picked points in a SelectPoint
 * and rebuilds one preview entity in SetEntity on every pick, mouse move or option change, calling
 * CreateBezier per segment when control points are automatic. Enter commits the preview with two
 * or more points, cancels it with one, and ends the command with none.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Windows.Forms;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
  /// <summary>
  /// Figure パネル 
  /// </summary>
  public class BezierCreatePanel : System.Windows.Forms.UserControl , ICommandChildPanel
  {
    private System.Windows.Forms.CheckBox checkBoxClosed;
    private System.Windows.Forms.CheckBox checkBoxAuto;
    /// <summary>
    /// radioButton1 checked maps to AutoCtrlPointType 0 and radioButton2 to 1; both are enabled
    /// only while checkBoxAuto is checked.
    /// </summary>
    private System.Windows.Forms.RadioButton radioButton1;
    private System.Windows.Forms.RadioButton radioButton2;
    private HelpIcon helpIcon1;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    public BezierCreatePanel()
    {
      InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      this.Text = "作図方法";
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose( bool disposing )
    {
      // base.Dispose runs in both branches; when disposing, the finally block makes sure it runs
      // even if disposing the designer container throws.
      if( disposing )
      {
        try
        {
          if(components != null)
          {
            components.Dispose();
          }
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
      else
      {
        base.Dispose( disposing );
      }
    }

    #region コンポーネント デザイナで生成されたコード 
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BezierCreatePanel));
      this.checkBoxClosed = new System.Windows.Forms.CheckBox();
      this.checkBoxAuto = new System.Windows.Forms.CheckBox();
      this.radioButton1 = new System.Windows.Forms.RadioButton();
      this.radioButton2 = new System.Windows.Forms.RadioButton();
      this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
      this.SuspendLayout();
      // 
      // checkBoxClosed
      // 
      resources.ApplyResources(this.checkBoxClosed, "checkBoxClosed");
      this.checkBoxClosed.Name = "checkBoxClosed";
      this.checkBoxClosed.UseVisualStyleBackColor = true;
      this.checkBoxClosed.CheckedChanged += new System.EventHandler(this.checkBoxClosed_CheckedChanged);
      // 
      // checkBoxAuto
      // 
      resources.ApplyResources(this.checkBoxAuto, "checkBoxAuto");
      this.checkBoxAuto.Name = "checkBoxAuto";
      this.checkBoxAuto.UseVisualStyleBackColor = true;
      this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.CheckBoxAuto_CheckedChanged);
      // 
      // radioButton1
      // 
      resources.ApplyResources(this.radioButton1, "radioButton1");
      this.radioButton1.Name = "radioButton1";
      this.radioButton1.TabStop = true;
      this.radioButton1.UseVisualStyleBackColor = true;
      this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // radioButton2
      // 
      resources.ApplyResources(this.radioButton2, "radioButton2");
      this.radioButton2.Name = "radioButton2";
      this.radioButton2.TabStop = true;
      this.radioButton2.UseVisualStyleBackColor = true;
      this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // helpIcon1
      // 
      resources.ApplyResources(this.helpIcon1, "helpIcon1");
      this.helpIcon1.Name = "helpIcon1";
      this.helpIcon1.PageName = "BezierCreatePanel";
      // 
      // BezierCreatePanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.helpIcon1);
      this.Controls.Add(this.radioButton2);
      this.Controls.Add(this.radioButton1);
      this.Controls.Add(this.checkBoxAuto);
      this.Controls.Add(this.checkBoxClosed);
      this.Name = "BezierCreatePanel";
      this.ResumeLayout(false);
    }
    #endregion

    #region プロパティ
    /// <summary>
    /// Reads and writes checkBoxClosed directly; setting it fires checkBoxClosed_CheckedChanged
    /// only when the value actually changes.
    /// </summary>
    public bool Closed
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        bool method_value = this.checkBoxClosed.Checked;
        GC.KeepAlive(this);
        return method_value;
      }
      set
      {
        this.checkBoxClosed.Checked = value;
        GC.KeepAlive(this);
      }
    }
    public bool AutoCtrlPoint
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        bool method_value = this.checkBoxAuto.Checked;
        GC.KeepAlive(this);
        return method_value;
      }
      // Also sets the radio buttons' Enabled here, so they stay in step even when the checked
      // state is unchanged and no CheckedChanged event fires.
      set
      {
        this.checkBoxAuto.Checked = value;
        this.radioButton1.Enabled = value;
        this.radioButton2.Enabled = value;
        GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// Reads 0 when radioButton1 is checked and 1 otherwise, including when neither is checked. The
    /// setter treats 0 as radioButton1 and any other value as radioButton2, so setting 5 reads back
    /// as 1.
    /// </summary>
    public int AutoCtrlPointType
    {
      get
      {
        int method_value = (!this.radioButton1.Checked) ? 1 : 0;
        GC.KeepAlive(this);
        return method_value;
      }
      set
      {
        if (value == 0)
        {
          this.radioButton1.Checked = true;
          this.radioButton2.Checked = false;
        }
        else
        {
          this.radioButton1.Checked = false;
          this.radioButton2.Checked = true;
        }
        GC.KeepAlive(this);
      }
    }
    #endregion

    /// <summary>
    /// Raised with a null sender and null args, and only by a panel that has no contextRibbon;
    /// BezierCreate subscribes to it on its main panel.
    /// </summary>
    public event System.EventHandler PanelChanged;

    /// <summary>
    /// Loads the static values into the controls; because the fields are static, every panel shares
    /// one remembered set of options.
    /// </summary>
    public virtual void AcquireParameters()
    {
      Closed = closedBackup;
      AutoCtrlPoint = autoBackup;
      AutoCtrlPointType = autoTypeBackup;
    }
    /// <summary>
    /// Counterpart of AcquireParameters: stores the current control states into the static fields.
    /// </summary>
    public virtual void UpdateParameters()
    {
      closedBackup = Closed;
      autoBackup = AutoCtrlPoint;
      autoTypeBackup = AutoCtrlPointType;
    }

    /// <summary>
    /// The copies happen before contextRibbon is set, so these assignments raise this panel's own
    /// PanelChanged rather than writing back into control. After linking, every change made here is
    /// pushed into control, whose own handlers then raise its PanelChanged.
    /// </summary>
    public void InitContextPanel(BezierCreatePanel control)
    {
      Closed = control.Closed;
      AutoCtrlPoint = control.AutoCtrlPoint;
      AutoCtrlPointType = control.AutoCtrlPointType;
      contextRibbon = control;
    }

    /// <summary>
    /// Forwards the new value either to the linked panel or to PanelChanged subscribers, depending
    /// on whether contextRibbon is set.
    /// </summary>
    private void CheckBoxAuto_CheckedChanged(object sender, System.EventArgs e)
    {
      radioButton1.Enabled = checkBoxAuto.Checked;
      radioButton2.Enabled = checkBoxAuto.Checked;
      if (contextRibbon != null)
      {
        contextRibbon.AutoCtrlPoint = AutoCtrlPoint;
      }
      else
      {
        PanelChanged?.Invoke(null, null);
      }
    }

    private void checkBoxClosed_CheckedChanged(object sender, System.EventArgs e)
    {
      if (contextRibbon != null)
      {
        contextRibbon.Closed = Closed;
      }
      else
      {
        PanelChanged?.Invoke(null, null);
      }
    }
    /// <summary>
    /// Both radio buttons share this handler, so one switch fires it twice: once for the button
    /// losing the check and once for the button gaining it.
    /// </summary>
    private void radioButton_CheckedChanged(object sender, System.EventArgs e)
    {
      if (contextRibbon != null)
      {
        contextRibbon.AutoCtrlPointType = AutoCtrlPointType;
      }
      else
      {
        PanelChanged?.Invoke(null, null);
      }
    }

    /// <summary>
    /// Non-null only for a panel set up by InitContextPanel; it decides whether the handlers
    /// forward values or raise PanelChanged.
    /// </summary>
    private BezierCreatePanel contextRibbon = null;
    /// <summary>
    /// Static, so the options last saved by UpdateParameters carry over to every later panel
    /// instance.
    /// </summary>
    private static bool closedBackup = false;
    private static bool autoBackup = false;
    private static int autoTypeBackup = 0;
  }

  /// <summary>
  /// Figure コマンド （図形) 
  /// </summary>
  public class BezierCreate : Command
  {
    public BezierCreate()
    {
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // Sets up a fresh point picker and option panel. Paint in the design panel is enabled only
      // while Closed is set, and PanelChanged keeps that in step afterwards.
      selectEntity.Clear();
      this.selectPoint = new SelectPoint();
      this.selectPoint.CheckLayerAndBaseFloor = true;
      this.panel = new BezierCreatePanel();
      this.panel.PanelChanged += new System.EventHandler(this.PanelChanged);
      
      AddLayerPanel(LayerPanelValueType.プロパティ情報青ハイフン,LayerInitialKey);
      AddDesignPanel(DesignPanelValueType.色線種反映);

      AddPanel(this.panel,20);
      AddHeightPanel("Figure2D");

      if (this.DesignPanel != null)
      {
        var dp = this.panel;
        DesignPanel.EnabledPaint = dp.Closed;
      }
      GC.KeepAlive(this);
      return true;

    }

    /// <summary>
    /// The same key is used for the layer panel and for SetLayerInitial in OnStart.
    /// </summary>
    private const string LayerInitialKey = @"図形\2D図形\";

    public override void OnStart()
    {
      // Automatic mode asks only for pass-through points; manual mode asks for pass-through points
      // and control points in alternating order.
      if (panel.AutoCtrlPoint)
      {
        this.OperationMessage = "ベジェが通過する位置を指定します";
      }
      else
      {
        this.OperationMessage = "ベジェが通過する位置と制御点を指定します。(始点､制御点)-(制御点､通過点､制御点)-･･･の順になります";
      }
      this.SelectItem = selectPoint;

      this.SetLayerInitial(LayerInitialKey);

    }

    public override void OnEnd()
    {
      this.selectPoint.Clear();
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 各引数を確定したときに実行されます 
    /// </summary>
    public override void OnModeChanged()
    {
      // Starts a new curve: the picked points are dropped, and any uncommitted preview is
      // cancelled and the view redrawn.
      this.selectPoint.Clear();
      this.selectPoint.SetBasePoint();
      if (this.entity != null)
      {
        this.CancelUpdateEntities();
        this.entity = null;
        this.Invalidate();
      }
    }

    /// <summary>
    /// [Enter] が押されたときに実行されます 
    /// </summary>
    public override void OnEnter()
    {
      // With two or more points, the preview is rebuilt without the cursor point and flushed as a
      // finished entity. With one point no curve exists, so the preview is cancelled. With no
      // points, Enter ends the command. Both branches that keep the command running reset the
      // picker and drop entity, so the next pick creates a new one.
      if (selectPoint.Count >= 2)
      {
        this.SetEntity(null);
        this.FlushUpdateEntities();
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.entity = null;
      }
      else if (selectPoint.Count > 0)
      {
        this.CancelUpdateEntities();
        this.selectPoint.Clear();
        this.selectPoint.SetBasePoint();
        this.entity = null;
      }
      else
      {
        this.CommandEnd();
      }
    }

    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    public override void OnBack()
    {
      // Undoes the last committed curve while FlushCount is positive; otherwise Back ends the
      // command.
      if (this.FlushCount > 0)
      {
        this.Undo();
      }
      else
      {
        this.CommandEnd();
      }
    }

    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// [Contextメニュー] が押された時に実行されます
    /// </summary>
    public override void OnShownContextForm(ContextForm contextForm)
    {
      ContextPanel contextPanel = new ContextPanel();

      // The context form gets a new panel linked to this.panel through InitContextPanel, so its
      // edits reach the command through the main panel's PanelChanged.
      var temp = new BezierCreatePanel();
      temp.InitContextPanel(this.panel);

      contextPanel.AddControl(temp);

      this.AddHeightPanelToContextPanel(contextPanel);



      contextForm.Panel = contextPanel;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// [Button ] が押されたときに実行されます 
    /// </summary>
    public void ClickContextMenuItem(object sender, EventArgs e)
    {
      // Behaves exactly like pressing Enter.
      this.OnEnter();
    }

    /// <summary>
    /// マウスが移動すると実行されます 
    /// </summary>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
      // Once a first point exists, the preview is rebuilt with the cursor as a trailing point.
      if (this.selectPoint.Count > 0)
      {
        this.SetEntity(tempItem);
        this.Invalidate();
      }
    }
    
    /// <summary>
    /// 画面外にマウスが移動したときに実行されます 
    /// </summary>
    public override void OnLeavePoint()
    {
      if (this.selectPoint.Count > 0)
      {
        // With only one picked point, SetEntity(null) returns without changes, so the preview
        // keeps its last shape.
        this.SetEntity(null);
        this.Invalidate();
      }
    }

    /// <summary>
    /// 選択変更すると実行されます 
    /// </summary>
    public override void OnSelectChangedPoint()
    {
      // When every point has been removed, the preview is cancelled and the base point reset.
      // Otherwise the preview is rebuilt from the picks and the base point follows the latest
      // pick, for example selectPoint[2].Point after three picks.
      if (this.selectPoint.Count == 0)
      {
        if (this.entity != null)
        {
          this.CancelUpdateEntities();
          this.entity = null;
          this.Invalidate();
        }
        this.selectPoint.SetBasePoint();
      }
      else
      {
        this.SetEntity(null);
        this.Invalidate();
        var i = this.selectPoint.Count - 1;
        ref readonly var m = ref this.selectPoint[i].Point;
        this.selectPoint.SetBasePoint(m);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 点の位置変更しエンティティを更新します 
    /// </summary>
    public void SetEntity(SelectedPoint tempPoint)
    {
      // Nothing is built until a curve is possible: either two picks, or one pick plus a cursor
      // point. The entity's point list is rebuilt from scratch on each call.
      if (this.selectPoint.Count > 0)
      {
        if (this.selectPoint.Count > 1 || tempPoint != null)
        {
          if (this.entity == null)
          {
            // Created lazily and reused until a commit or cancel sets entity back to null.
            this.entity = (ValleLia.Entities.General.Bezier)this.CreateEntity(typeof(ValleLia.Entities.General.Bezier));
          }
          // Placement and plane come from the first pick only.
          var sp = this.selectPoint[0];
          {
            var m_basePoint = sp.BaseFloor;
            var viewport = sp.Viewport;
            var layout = sp.Layout;
            this.entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode, m_basePoint);
          }
          this.entity.LayerID = this.GetLayerID();
          this.entity.PenColor = this.DesignPanel.Color;
          this.entity.PenWidth = this.DesignPanel.Width;
          this.entity.PenPattern = this.DesignPanel.Pattern;
          this.entity.Paint = this.DesignPanel.Paint;

          this.entity.Closed = this.panel.Closed;
          // The list starts with the first pick, and in automatic mode each segment then appends
          // C1, C2 and its end point. For example, an open curve through 3 picks with no cursor
          // holds 1 + 3 + 3 = 7 points.
          this.entity.ClearPoints();
          this.entity.Add(sp.Point);

          if (this.panel.AutoCtrlPoint)
          {
            var sense = this.panel.AutoCtrlPointType == 0;

            ValleLia.Math.Bezier b = default;

            Point prev = sp.Point;
            Point curr = prev;
            Point next = default;
            Point last = default;

            // For a closed curve, the neighbour before the first point is the final point (the
            // cursor if present), so the first segment's start tangent blends with the closing
            // segment.
            if (this.entity.Closed)
            {
              if (tempPoint != null)
              {
                prev = tempPoint.Point;
              }
              else
              {
                var index = this.selectPoint.Count - 1;
                prev = this.selectPoint[index].Point;
              }
            }

            // Segment i runs from curr to selectPoint[i]. Its last neighbour is the pick after it,
            // falling back to the cursor, then to the first pick when closed, then to next itself
            // at an open end, which gives a zero-length following chord. On the first open
            // segment, prev equals curr, so the preceding chord is zero as well.
            for (int i = 1; selectPoint.Count > i; i++)
            {
              next = this.selectPoint[i].Point;
              if (i + 1 < this.selectPoint.Count)
              {
                last = this.selectPoint[i + 1].Point;
              }
              else if (tempPoint != null)
              {
                last = tempPoint.Point;
              }
              else if (this.entity.Closed)
              {
                last = this.selectPoint[0].Point;
              }
              else
              {
                last = next;
              }
              ref readonly var vector = ref this.selectPoint[i].Vector;
              ref readonly var normal = ref this.selectPoint[i].Normal;
              // Each segment uses the normal and vector of the point at its end.
              b = CreateBezier(normal, vector, sense, prev, curr, next, last);
              this.entity.Add(b.C1);
              this.entity.Add(b.C2);
              this.entity.Add(b.E);
              prev = curr;
              curr = next;
            }

            if (tempPoint != null)
            {
              next = tempPoint.Point;
              if (this.entity.Closed)
              {
                last = this.selectPoint[0].Point;
              }
              else
              {
                last = next;

              }
              b = CreateBezier(tempPoint.Normal, tempPoint.Vector, sense, prev, curr, next, last);
              this.entity.Add(b.C1);
              this.entity.Add(b.C2);
              this.entity.Add(b.E);
              prev = curr;
              curr = next;
            }


            // The closing segment returns to the first pick, which is already the list's first
            // entry, so only its two control points are added.
            if (this.entity.Closed)
            {
              next = this.selectPoint[0].Point;
              if (this.selectPoint.Count > 1)
              {
                last = this.selectPoint[1].Point;
              }
              else
              {
                last = next;
              }
              ref readonly var vector = ref this.selectPoint[0].Vector;
              ref readonly var normal = ref this.selectPoint[0].Normal;
              b = CreateBezier(normal, vector, sense, prev, curr, next, last);
              this.entity.Add(b.C1);
              this.entity.Add(b.C2);
            }
          }
          else
          {
            // Manual mode uses the picks and the cursor as given, in the order the prompt asks
            // for.
            for (int i = 1; selectPoint.Count > i; i++)
            {
              ref readonly var p = ref this.selectPoint[i].Point;
              this.entity.Add(p);
            }

            if (tempPoint != null)
            {
              this.entity.Add(tempPoint.Point);
            }
          }


        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// ベジェの制御点を作成する
    /// </summary>
    /// <param name="normal">法線</param>
    /// <param name="vector">向き</param>
    /// <param name="direction">左右</param>
    /// <param name="p1">1つめ</param>
    /// <param name="p2">2つめ</param>
    /// <param name="p3">3つめ</param>
    /// <param name="p4">4つめ</param>
    public ValleLia.Math.Bezier CreateBezier(Point normal, Point vector, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool direction, Point p1, Point p2, Point p3, Point p4)
    {

      // The segment runs from p2 to p3; p1 and p4 are its neighbours and only bend the end
      // tangents. S and E keep the unprojected points, while the control points are worked out in
      // the plane given by normal and vector and mapped back with FromPlane.
      var v = new ValleLia.Math.Bezier();
      v.S = p2;
      v.E = p3;

      var projection = Matrix.ToPlane(normal, vector);
      var viewport = Matrix.FromPlane(normal, vector);

      p1 *= projection;
      p2 *= projection;
      p3 *= projection;
      p4 *= projection;

      var line0 = p2 - p1;
      var line1 = p3 - p2;
      var line2 = p4 - p3;

      var line00 = line0;
      var line01 = line1;
      var line02 = line2;

      // Z is dropped so the tests and rotations below use the plane's XY only; line1 keeps its Z.
      line00.Z = 0;
      line01.Z = 0;
      line02.Z = 0;

      // When IsNearXY holds for the chord, the else branch sets the controls equal to the ends,
      // which gives a straight segment.
      if (!line01.IsNearXY())
      {

        Point sense0 = default;
        Point sense1 = default;

        Point direction1 = default;

        line01.Normalize();
        direction1 = line01;

        // direction chooses the side of the chord the controls go to, +90 or -90 degrees about Z;
        // SetEntity passes true for AutoCtrlPointType 0.
        if (direction)
        {
          direction1.RotateZ(90);
        }
        else
        {
          direction1.RotateZ(-90);
        }

        Point s = direction1;
        Point e = direction1;


        if (!line00.IsNearXY())
        {
          line00.Normalize();
          sense0 = line00;

          if (direction)
          {
            sense0.RotateZ(90);
          }
          else
          {
            sense0.RotateZ(-90);
          }

          // The start direction becomes the mean of the two perpendiculars only when the valvavan
          // product is positive. The mean of two unit vectors is shorter than one (about 0.71 when
          // they are at right angles), which pulls C1 closer to the chord.
          if (Point.Valvavan(line01, sense0) > 0)
          {
            s = (sense0 + direction1) / 2;
          }
        }

        if (!line02.IsNearXY())
        {
          line02.Normalize();
          sense1 = line02;

          if (direction)
          {
            sense1.RotateZ(90);
          }
          else
          {
            sense1.RotateZ(-90);
          }

          // Mirror of the start test: the end direction blends with the next segment's
          // perpendicular only when the valvavan product is negative.
          if (Point.Valvavan(line01, sense1) < 0)
          {
            e = (sense1 + direction1) / 2;
          }


        }

        // Control arm length is 0.6 times the chord's XY length. For example, p2=(0,0) and
        // p3=(10,0) with no blending give d1=6, so C1 and C2 sit 6 units off the chord on the same
        // side.
        var l1 = line1.LengthXY();
        var d1 = l1 * 0.6;

        var q1 = s * d1;

        var c1 = p2 + q1;
        v.C1 = c1;

        var q2 = e * d1;
        var c2 = p3 + q2;
        v.C2 = c2;

        // Only the controls are mapped back; S and E were never projected.
        v.C1 *= viewport;
        v.C2 *= viewport;
      }
      else
      {
        v.C1 = v.S;
        v.C2 = v.E;
      }

      GC.KeepAlive(this);
      return v;
    }

    public void ChangedAutoCtrlPoint(object sender, System.EventArgs e)
    {
      // Chooses the same prompt as OnStart from AutoCtrlPoint.
      if (this.panel.AutoCtrlPoint)
      {
        this.OperationMessage = "ベジェが通過する位置を指定します";
      }
      else
      {
        this.OperationMessage = "ベジェが通過する位置と制御点を指定します。(始点､制御点)-(制御点､通過点､制御点)-･･･の順になります";
      }
    }

    /// <summary>
    /// Picked points in order; index 0 is the start and supplies the plane and placement.
    /// </summary>
    private SelectPoint selectPoint;
    /// <summary>
    /// The single preview entity: null until a curve can be built, and null again after every
    /// commit or cancel.
    /// </summary>
    private ValleLia.Entities.General.Bezier entity;

    private BezierCreatePanel panel = null;

    private void PanelChanged(object sender, System.EventArgs e)
    {
      // Paint availability tracks Closed, and the preview is rebuilt with the new options unless
      // RepeatTemp() returns true.
      if (this.DesignPanel != null)
      {
        var dp = this.panel;
        DesignPanel.EnabledPaint = dp.Closed;
      }

      if ( !RepeatTemp() )
      {
        this.SetEntity(null);
        this.Invalidate();
      }

    }


  }

}
