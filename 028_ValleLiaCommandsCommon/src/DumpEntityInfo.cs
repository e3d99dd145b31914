/*
 * Shows debugging graphics for one picked entity. These are connector axes, labels and clickable
 * trackers, plus an entity axis or a text mark, all drawn as temporary rubber items over the
 * current viewport. OnSelectChangedEntity stores the last picked entity. OnRadioChanged then
 * clears everything and redraws according to the panel's mode, which picks one of three readers:
 * the entity's own chained items, the Pset_BE-Bridge_Common property set, or the
 * Pset_RebroLink_Revit_Common property set. Property values come from GetCEQValueAtEntity, which
 * tries IFC property sets before facility properties. Connector trackers carry a P21 number parsed
 * from their name, and clicking one switches the display to that entity.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;

namespace ValleLia.Commands.Common
{
  public class DumpEntityInfo : Command
  {
    /// <summary>
    /// Labels for connector numbers 1 to 20, one character each, read at index No - 1; other
    /// numbers fall back to a number in parentheses.
    /// </summary>
    private const string numberTexts = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

    private DumpEntityInfoPanel panel;
    private SelectEntity cmdSelectEntity;

    /// <summary>
    /// Entity being displayed; set by a pick or by clicking a connector tracker, and read by every
    /// drawing method.
    /// </summary>
    private Entity selectedEntity;
    /// <summary>
    /// Set by the first Enter after a start with a preselection, so that only a later Enter ends
    /// the command.
    /// </summary>
    private bool initializedEnter;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    public DumpEntityInfo()
      : base()
    {
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      this.cmdSelectEntity = selectEntity;

      // A preselection marks the start as object-driven, which OnEnter checks.
      if (selectEntity.Count != 0) this.ObjectStart = true;
      
      this.panel = new DumpEntityInfoPanel();
      // Changing the mode radio redraws the current entity through the same method used after a
      // pick.
      this.panel.RadioChanged += new EventHandler(this.OnRadioChanged);

      this.AddPanel(this.panel);

      return true;
    }

    public override void OnStart()
    {
      this.ClearTracker();
      this.ClearRubberItem();

      // Binds the command's selection so that picks arrive through OnSelectChangedEntity.
      this.SelectItem = this.cmdSelectEntity;
    }

    public override void OnEnd()
    {
    }

    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    public override void OnEnter()
    {
      // With a preselection, the first Enter is absorbed and only sets the flag; without one, or
      // on any later Enter, the command ends.
      if (this.ObjectStart && !this.initializedEnter)
      {
        initializedEnter = true;
      }
      else
      {
        this.CommandEnd();
      }
    }

    public override void OnBack()
    {
      this.CommandEnd();
    }

    public override void OnSelectChangedEntity()
    {
      this.ClearTracker();
      this.ClearRubberItem();

      if (this.cmdSelectEntity.Count != 0)
      {
        // Only the most recently picked entity is kept; the cast means a non-Entity pick leaves
        // null, and OnRadioChanged then only clears the view.
        this.selectedEntity = this.cmdSelectEntity[this.cmdSelectEntity.Count - 1].Entity as Entity;
        this.OnRadioChanged(this, null);

        // Emptying the selection makes the next pick start a fresh selection instead of adding to
        // this one.
        this.cmdSelectEntity.Clear();
      }
    }

    /// <summary>
    /// Draws the entity's stored chained items and, when enabled, an axis triad at its base point
    /// built from its Normal and Vector parameters.
    /// </summary>
    private void AddEntityInfoRebro()
    {
      FacilityEntity facilityEntity = this.selectedEntity as FacilityEntity;

      if (this.panel.EnabledChainedItem && facilityEntity != null && facilityEntity.ChainedItems != null)
      {
        List<ChainedItem> chainedItems = new List<ChainedItem>();

        foreach (ChainedItem chainedItem in facilityEntity.ChainedItems.Values)
        {
          // Works on clones so that blanking PipeTypeName leaves the entity's own items unchanged;
          // with the name empty, labels fall back to circled numbers.
          ChainedItem workChainedItem = chainedItem.Clone();
          workChainedItem.PipeTypeName = "";
          chainedItems.Add(workChainedItem);
        }

        this.AddEntityInfo_ChainedItems(chainedItems);
      }

      if (this.panel.EnabledEntityInfo)
      {
        XYZAxis axis = new XYZAxis();
        string testValue = null;

        // A missing parameter leaves the XYZAxis default for that vector.
        if (this.selectedEntity.GetParameter("Normal", ref testValue))
        {
          Point zVector = Point.Parse(testValue);
          axis.ZVector = zVector;
        }

        if (this.selectedEntity.GetParameter("Vector", ref testValue))
        {
          Point xVector = Point.Parse(testValue);
          axis.XVector = xVector;
        }

        // Y completes the frame as the unit of Z × X; for example, Z (0,0,1) and X (1,0,0) give Y
        // (0,1,0).
        Point yVectorBase = Point.Cross(axis.ZVector, axis.XVector);
        Point yVector = yVectorBase.UnitVector();
        axis.YVector = yVector;

        Point basePoint = this.selectedEntity.BasePoint;
        axis.BasePoint = basePoint;
        axis.Length = 5.0f;

        this.AddRubber(axis);
      }
    }

    /// <summary>
    /// Reads connector and label data from the Pset_BE-Bridge_Common set; an entity without IFC
    /// information draws nothing.
    /// </summary>
    private void AddEntityInfoCEQ()
    {
      Point basePoint;
      List<string> stringPoints;
      Point normal;

      IfcInformation ifcInfomation = this.selectedEntity.GetIfcInformation();

      if (ifcInfomation != null)
      {
        string psetName = "Pset_BE-Bridge_Common";

        Point zVector;
        Point xVector;
        bool zVectorOk, xVectorOk;

        this.GetCEQPointAtEntity(psetName, "setting_basis_point", this.selectedEntity, ifcInfomation, out basePoint);
        zVectorOk = this.GetCEQPointAtEntity(psetName, "main_vecter", this.selectedEntity, ifcInfomation, out zVector);
        xVectorOk = this.GetCEQPointAtEntity(psetName, "sub_vecter", this.selectedEntity, ifcInfomation, out xVector);

        // The connector normal is the unit of main × sub vector and is shared by all connectors;
        // if either vector is missing or unparsable, it is a default Point.
        if (zVectorOk && xVectorOk)
        {
          Point yVector = Point.Cross(zVector, xVector);
          normal = yVector.UnitVector();
        }
        else
        {
          normal = new Point();
        }
        
        if (this.panel.EnabledChainedItem)
        {
          string testValue = null;

          List<ChainedItem> chainedItems = new List<ChainedItem>();

          // At most four connectors, numbered 1 to 4, each stored as "x,y,z[,type]".
          for (int cp = 1; cp <= 4; cp++)
          {
            testValue = null;

            if (this.GetCEQValueAtEntity(psetName, "connecting_point_" + cp, this.selectedEntity, ifcInfomation, out testValue))
            {
              // A value of "0" marks an unused connector and is skipped, as is a value with fewer
              // than three fields.
              if (testValue != "0")
              {
                stringPoints = StringConvert.SplitCsvString(testValue);

                if (stringPoints.Count >= 3)
                {
                  Point cpPoint = new Point();
                  cpPoint.X = StringConvert.ToDouble(stringPoints[0]);
                  cpPoint.Y = StringConvert.ToDouble(stringPoints[1]);
                  cpPoint.Z = StringConvert.ToDouble(stringPoints[2]);
                  string typeName;

                  // The type is the fourth field; a missing field and "0" are both shown as なし.
                  if (stringPoints.Count >= 4)
                  {
                    if (stringPoints[3] != "0")
                      typeName = stringPoints[3];
                    else
                      typeName = "なし";
                  }
                  else
                  {
                    typeName = "なし";
                  }

                  ChainedItem chainedItem = new ChainedItem();
                  chainedItem.PipeTypeName = typeName;
                  chainedItem.No = (short)cp;
                  chainedItem.Point = cpPoint;
                  chainedItem.Normal = normal;

                  chainedItems.Add(chainedItem);
                }
              }
            }
          }

          this.AddEntityInfo_ChainedItems(chainedItems);
        }

        if (this.panel.EnabledEntityInfo)
        {
          string infoText = null;

          // The sequence number is written in blue at the middle of the bounding box, aligned to
          // the current view.
          if (this.GetCEQValueAtEntity(psetName, "sequence_number", this.selectedEntity, ifcInfomation, out infoText))
          {
            TextMark mark = new TextMark();

            Box box = this.selectedEntity.GetBoundingBox();
            Point markBasePoint = box.Median;
            mark.BasePoint = markBasePoint;
            Point markNormal = this.CurrentViewport.Normal;
            mark.Normal = markNormal;
            Point markVector = this.CurrentViewport.Vector;
            mark.Vector = markVector;

            mark.Text = infoText;
            mark.Alignment = Drawing.Text.Alignment.Left;

            Color markColor = Color.Blue;

            this.AddRubber(mark, markColor);
          }
        }
      }
    }

    /// <summary>
    /// Builds connectors from Pset_RebroLink_Revit_Common for any entity; the list is used both for
    /// display and for finding a matching connector on another entity. A connector needs an id, a
    /// point with at least three fields and a flow direction, otherwise it is left out, so the list
    /// may be empty.
    /// </summary>
    private List<ChainedItem> GetChainedItemsRevit(Entity entity)
    {
      string rebroName = null;
      string keyName = null, keyName2 = null;
      string debugIds = null, debugIf = null;
      string suffix;
      
      IfcInformation ifcInformation = entity.GetIfcInformation();
      if (ifcInformation == null) return new List<ChainedItem>();

      rebroName = "Pset_RebroLink_Revit_Common";


      List<string> stringPoints;
      List<ChainedItem> results = new List<ChainedItem>();
      string testValue = null;

      for (int cp = 1; cp <= 4; cp++)
      {
        testValue = null;
        keyName = "connecting_id_" + cp;

        // The connector's id is kept in debugIds and becomes the first part of the label.
        if (this.GetCEQValueAtEntity(rebroName, keyName, entity, ifcInformation, out debugIds))
        {
            testValue = null;
            keyName = "connecting_point_" + cp;

            if (this.GetCEQValueAtEntity(rebroName, keyName, entity, ifcInformation, out testValue))
            {
              stringPoints = StringConvert.SplitCsvString(testValue);

              if (stringPoints.Count >= 3)
              {
                Point cpPoint = new Point();
                cpPoint.X = StringConvert.ToDouble(stringPoints[0]);
                cpPoint.Y = StringConvert.ToDouble(stringPoints[1]);
                cpPoint.Z = StringConvert.ToDouble(stringPoints[2]);

                suffix = null;
                keyName2 = "connecting_flow_direction_" + cp;

                if (this.GetCEQValueAtEntity(rebroName, keyName2, entity, ifcInformation, out suffix))
                {
                  // Bidirectional adds nothing, and other directions append " (dir)"; for example,
                  // id A, fourth field B and direction In give "A to B (In)".
                  if (suffix == "Bidirectional") suffix = "";
                  else suffix = " (" + suffix + ")";

                  string typeName;

                  if (stringPoints.Count >= 4)
                  {
                    if (stringPoints[3] != "0")
                      typeName = debugIds + " to " + stringPoints[3] + suffix;
                    else
                      typeName = debugIds + " to なし" + suffix;
                  }
                  else
                  {
                    typeName = debugIds + " to なし" + suffix;
                  }

                  ChainedItem chainedItem = new ChainedItem();
                  chainedItem.PipeTypeName = typeName;
                  chainedItem.No = (short)cp;
                  chainedItem.Point = cpPoint;

                  Point vectorPoint = new Point();
                  keyName2 = "connecting_vector_" + cp;

                  // Vector and normal keep their ChainedItem defaults when absent or unparsable.
                  if (this.GetCEQPointAtEntity(rebroName, keyName2, entity, ifcInformation, out vectorPoint))
                  {
                    chainedItem.Vector = vectorPoint;
                  }

                  Point normalPoint = new Point();
                  keyName2 = "connecting_normal_" + cp;

                  if (this.GetCEQPointAtEntity(rebroName, keyName2, entity, ifcInformation, out normalPoint))
                  {
                    chainedItem.Normal = normalPoint;
                  }

                  keyName2 = "connecting_element_id_" + cp;

                  if (this.GetCEQValueAtEntity(rebroName, keyName2, entity, ifcInformation, out debugIf))
                  {
                    // ConnectTypeName holds the element reference that AddChainedItemTracker
                    // parses from between parentheses.
                    chainedItem.ConnectTypeName = debugIf;
                  }

                  // Size is created for every connector so that AddChainedItemTracker can read it;
                  // a missing size value keeps its default.
                  chainedItem.Size = new ValleLia.Entities.FacilityItems.Size();
                  keyName2 = "connecting_size1_" + cp;

                  if (this.GetCEQValueAtEntity(rebroName, keyName2, entity, ifcInformation, out testValue))
                  {
                    chainedItem.Size.Value1 = StringConvert.ToDouble(testValue);
                  }

                  keyName2 = "connecting_size2_" + cp;

                  if (this.GetCEQValueAtEntity(rebroName, keyName2, entity, ifcInformation, out testValue))
                  {
                    chainedItem.Size.Value2 = StringConvert.ToDouble(testValue);
                  }

                  results.Add(chainedItem);
                }
              }
            }
        }
      }

      return results;
    }

    /// <summary>
    /// Draws the Revit-set connectors and, when enabled, the entity's DebugP21ID in blue at the
    /// middle of its bounding box.
    /// </summary>
    private void AddEntityInfoRevit()
    {
      if (this.panel.EnabledChainedItem)
      {
        this.AddEntityInfo_ChainedItems(this.GetChainedItemsRevit(this.selectedEntity));
      }

      if (this.panel.EnabledEntityInfo)
      {
        IfcInformation ifcInformation = this.selectedEntity.GetIfcInformation();

        if (ifcInformation != null)
        {
          TextMark mark = new TextMark();

          Box box = this.selectedEntity.GetBoundingBox();
          Point markBasePoint = box.Median;
          mark.BasePoint = markBasePoint;
          Point markNormal = this.CurrentViewport.Normal;
          mark.Normal = markNormal;
          Point markVector = this.CurrentViewport.Vector;
          mark.Vector = markVector;

          mark.Text = ifcInformation.DebugP21ID;
          mark.Alignment = Drawing.Text.Alignment.Left;

          Color markColor = Color.Blue;
          this.AddRubber(mark, markColor);
        }
      }
    }

    /// <summary>
    /// For each connector, draws an orange X axis of length 8 along Vector and an orange Y axis of
    /// length 4 along unit(Normal × Vector). It also adds a red-orange label on a leader and a
    /// clickable tracker at the connector point.
    /// </summary>
    private void AddEntityInfo_ChainedItems(List<ChainedItem> chainedItems)
    {
      foreach (ChainedItem chainedItem in chainedItems)
      {
        XYZAxis axis = new XYZAxis();
        axis.XVector = chainedItem.Vector;
        axis.BasePoint = chainedItem.Point;
        axis.Length = 8.0f;
        Color color = Color.Orange;
        axis.AxisColorX = color;
        this.AddRubber(axis);

        XYZAxis axis2 = new XYZAxis();
        Point yVectorBase = Point.Cross(chainedItem.Normal, chainedItem.Vector);
        Point yVector = yVectorBase.UnitVector();

        axis2.YVector = yVector;
        axis2.BasePoint = chainedItem.Point;
        axis2.Length = 4.0f;
        color = Color.Orange;
        axis2.AxisColorY = color;
        this.AddRubber(axis2);

        string text = null;

        if (! string.IsNullOrEmpty(chainedItem.PipeTypeName))
        {
          text = chainedItem.PipeTypeName;
        }

        // Without a type name the label is the number: No 3 gives Substring(2, 1), the third
        // circled digit, and No 25 gives "(25)".
        if (string.IsNullOrEmpty(text))
        {
          short chainedItemNo = chainedItem.No;

          if (chainedItemNo >= 1 && chainedItemNo <= 20)
          {
            text = numberTexts.Substring(chainedItemNo - 1, 1);
          }
          else
          {
            text = "(" + chainedItemNo.ToString() + ")";
          }
        }

        TextMark mark = new TextMark();
        mark.BasePoint = axis.BasePoint;
        Point normal = this.CurrentViewport.Normal;
        mark.Normal = normal;
        Point vector = this.CurrentViewport.Vector;
        mark.Vector = vector;

        // The leader runs along the unit of XVector + YVector and is 40 units long.
        Point vector2 = Point.XVector + Point.YVector;
        Point leadLineVector = vector2.UnitVector();
        mark.LeadLineVector = leadLineVector;
        mark.Length = 40.0;


        mark.Text = text;

        Color markColor = Color.OrangeRed;

        this.AddRubber(mark, markColor);

        this.AddChainedItemTracker(chainedItem);
      }
    }

    /// <summary>
    /// Looks a property up first in the IFC property set, then as a facility property whose name is
    /// the item, a full-width space, and the set name in full-width parentheses. Returns true only
    /// for a non-empty value; on false, value is null or empty.
    /// </summary>
    private bool GetCEQValueAtEntity(string psetName, string itemName, Entity entity, IfcInformation ifcInformation, out string value)
    {
      FacilityEntity facilityEntity = entity as FacilityEntity;

      value = null;

      if (ifcInformation != null)
      {
        value = ifcInformation.PropertySet.GetValue(psetName, itemName, 0);
      }

      if (string.IsNullOrEmpty(value) && (facilityEntity != null))
      {
        value = facilityEntity.GetPropertyValue(itemName + "　（" + psetName + "）");
      }

      if (!string.IsNullOrEmpty(value))
        return true;
      else
        return false;
    }

    /// <summary>
    /// point is assigned on every path; the result is false when the value is missing or
    /// Point.TryParse rejects it.
    /// </summary>
    private bool GetCEQPointAtEntity(string psetName, string itemName, Entity entity, IfcInformation ifcInformation, out Point point)
    {
      string value = null;

      if (!this.GetCEQValueAtEntity(psetName, itemName, entity, ifcInformation, out value))
      {
        point = new Point();

        return false;
      }

      point = new Point();
      return Point.TryParse(value, ref point);
    }

    /// <summary>
    /// Adds a clickable tracker for a connector with its sizes in the tooltip. When a matching
    /// connector is found on the referenced entity, the tooltip also shows the angle and distance
    /// between the two.
    /// </summary>
    private void AddChainedItemTracker(ChainedItem item)
    {
      Tracker tracker = new Tracker();
      tracker.ClientColorNo = Tools.SystemColorNo.追加流量端子Tracker;
      tracker.Type = TrackerType.サリエンス長方形;
      tracker.CursorName = "SelectEntityLink";
      tracker.Clicked += new TrackerEventHandler(this.ChainedItemTrackerClicked);
      tracker.LayoutID = this.CurrentLayoutID;
      tracker.Viewport = this.CurrentViewport;
      tracker.Point = item.Point;

      string testValue;
      string debugValue = item.ConnectTypeName;
      tracker.Name = debugValue;
      // A null ConnectTypeName becomes "" so that IndexOf below has a string; with no '(' the
      // reference stays 0.
      if (string.IsNullOrEmpty(debugValue)) tracker.Name = "";

      uint rootIfcP21 = 0;
      int to = tracker.Name.IndexOf('(');
      if (to >= 0)
      {
        // Takes the text between the first '(' and the first ')': a name like "Pipe(125)" yields
        // 125.
        testValue = tracker.Name.Substring(to + 1, tracker.Name.IndexOf(')') - to - 1);
        if (!string.IsNullOrEmpty(testValue))
        {
          rootIfcP21 = StringConvert.ToUInt32(testValue);
        }
      }

      double d = item.Size.Value1;
      tracker.ToolTipText = "サイズ1 = " + d;
      // Size 2 is shown only when it is non-zero.
      if (item.Size.Value2 != 0)
      {
        d = item.Size.Value2;
        tracker.ToolTipText += "\r\nサイズ2 = " + d;
      }

      Entity entity = this.FindEntity(rootIfcP21) as Entity;

      if (entity != null && ! string.IsNullOrEmpty(item.PipeTypeName))
      {
        // The label "A to B (In)" is split here: starting three characters past "to" gives "B
        // (In)", and cutting one character before "(" drops the space, leaving "B".
        int tf = item.PipeTypeName.IndexOf("to");
        if (tf >= 0)
        {
          testValue = item.PipeTypeName.Substring(tf + 3);

          int se = testValue.IndexOf("(");
          if (se >= 0)
            testValue = testValue.Substring(0, se - 1);

          if (testValue != "なし")
          {
            // Connectors of the referenced entity are rebuilt from its Revit set and matched on
            // the id that precedes their own " to ".
            List<ChainedItem> chainedItems = this.GetChainedItemsRevit(entity);

            if (chainedItems != null) 
            {
              ChainedItem oppositeItem = null;

              foreach (ChainedItem cp in chainedItems)
              {
                if (string.IsNullOrEmpty(cp.PipeTypeName)) continue;

                int l = cp.PipeTypeName.IndexOf("to");

                if (l >= 0)
                {
                  // For "B to A" the id is "B", the text before the space that precedes "to".
                  string testName = cp.PipeTypeName.Substring(0, l - 1);

                  if (testName == testValue)
                  {
                    oppositeItem = cp;
                    break;
                  }
                }
              }

              if (oppositeItem != null)
              {
                // Subtracting 180 below makes exactly opposed vectors read 0. The distance is from
                // the opposite point to the line through this connector along its Vector.
                double angle = item.Vector.Angle(oppositeItem.Vector);

                Point basePoint = item.Point + item.Vector;
                double distance = Line.Distance(item.Point, basePoint, oppositeItem.Point);

                Calc.Round(angle);
                Calc.Round(distance);

                tracker.ToolTipText += "\r\n角度 = " + (angle - 180) + "\r\n距離 = " + distance;
              }

            }
          }
        }
      }

      this.AddTracker(tracker);
    }

    /// <summary>
    /// Reads the reference number from the tracker name as AddChainedItemTracker does; if it
    /// resolves to an Entity, that entity becomes the displayed one and the view is redrawn.
    /// </summary>
    private void ChainedItemTrackerClicked(Tracker tracker, TrackerEventArgs e)
    {
      if (!string.IsNullOrEmpty(tracker.Name))
      {
        string testValue;
        uint rootIfcP21 = 0;
        int to = tracker.Name.IndexOf('(');
        if (to >= 0)
        {
          testValue = tracker.Name.Substring(to + 1, tracker.Name.IndexOf(')') - to - 1);
          if (!string.IsNullOrEmpty(testValue))
          {
            rootIfcP21 = StringConvert.ToUInt32(testValue);
          }
        }

        Entity parentEntity = this.FindEntity(rootIfcP21) as Entity;

        if (parentEntity != null)
        {
          this.selectedEntity = parentEntity;
          this.OnRadioChanged(this, null);
        }
      }
    }

    private void AddEntityTracker(ChainedItem item)
    {
      Tracker tracker = new Tracker();
      tracker.ClientColorNo = Tools.SystemColorNo.追加流量位置;
      tracker.Type = TrackerType.矩形;
      tracker.ToolTipText = "";
      tracker.LayoutID = this.CurrentLayoutID;
      tracker.Viewport = this.CurrentViewport;
      tracker.Point = item.Point;

      tracker.Name = item.ConnectTypeName;

      this.AddTracker(tracker);
    }

    private void EntityTrackerClicked(Tracker tracker, TrackerEventArgs e)
    {
    }
    
    /// <summary>
    /// The axis triad keeps its own per-axis colours.
    /// </summary>
    private void AddRubber(XYZAxis axis)
    {
      RubberOfPrimitive rubber = new RubberOfPrimitive();
      rubber.Visible = true;
      rubber.Add(axis);
      this.AddRubberItem(rubber);
    }
    
    /// <summary>
    /// Text marks are drawn in one fixed colour.
    /// </summary>
    private void AddRubber(TextMark textMark, Color color)
    {
      RubberOfPrimitive rubber = new RubberOfPrimitive();
      rubber.Visible = true;
      rubber.SetFixColor(color);
      rubber.Add(textMark);
      this.AddRubberItem(rubber);
    }

    /// <summary>
    /// Central redraw: clears all trackers and rubber items, then draws for the panel's mode.
    /// Invalidate also runs when no entity is set, so that cleared graphics disappear.
    /// </summary>
    private void OnRadioChanged(object sender, EventArgs e)
    {
      this.ClearTracker();
      this.ClearRubberItem();

      if (this.selectedEntity == null) { this.Invalidate(); return; }

      switch (this.panel.RadioMode)
      { 
        case DumpEntityInfoPanel.RadioModes.Rebro:
          this.AddEntityInfoRebro();
          break;

        case DumpEntityInfoPanel.RadioModes.CEQ:
          this.AddEntityInfoCEQ();
          break;

        case DumpEntityInfoPanel.RadioModes.Revit:
          this.AddEntityInfoRevit();
          break;
      }


      this.Invalidate();
    }

    private string GetRevitEntityErrorMessage(Entity entity)
    {
      return null;
    }

    private string GetRevitChainedErrorMessage(ChainedItem item)
    {
      return null;
    }
  }
}
