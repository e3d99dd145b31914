/*
 * Wraps a set of four-cornered 3D faces as an editable drawing entity, with all geometry and
 * styling held in one primitive collection that every member reads from or changes. Property
 * setters and the move, rotate, scale and reverse operations call Backup before changing that
 * collection, and the property setters only do so when the value actually differs. Each face
 * exposes four corners, so corner index n maps to face n/4 and corner n%4. The PassPoint and
 * OnLine names built from those indices are shared by search points, parameter lookup and link
 * renumbering. Drawing, hidden-line and shading output work on clones whenever display modes need
 * a changed colour or fill, so the stored faces stay untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
  [Serializable()]
  public class Faces : CommonEntity, IMove, IRotate, IReverse, IScale, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
  {
    #region private members
    /// <summary>
    /// Holds every face of this entity together with its pen, hatch, paint and colour settings;
    /// nearly all properties forward straight to it.
    /// </summary>
    private ValleLia.Primitives.Faces primitive;
    /// <summary>
    /// Only copied, read and written in this class; nothing here interprets its value.
    /// </summary>
    private string baseFloorName;
    #endregion
    #region constructor
    public Faces() : base()
    {
      primitive = new ValleLia.Primitives.Faces();
    }
    #endregion
    public override short PenColor
    {
      get
      {
        return primitive.PenColor; 
      }
      set
      {
        // Comparing first means Backup runs only for a real change; the same pattern is used by
        // the other property setters below.
        if (this.PenColor != value)
        {
          this.Backup();
          primitive.PenColor = value;
        }
      }
    }
    public override short PenWidth
    {
      get
      {
        return primitive.PenWidth;
      }
      set
      {
        if (this.PenWidth != value)
        {
          this.Backup();
          primitive.PenWidth = value;
        }
      }
    }
    public override short PenPattern
    {
      get
      {
        return primitive.PenPattern;
      }
      set
      {
        if (this.PenPattern != value)
        {
          this.Backup();
          primitive.PenPattern = value;
        }
      }
    }
    public override short HatchStyle
    {
      get
      {
        return primitive.HatchStyle; 
      }
			set
			{
        if (this.HatchStyle != value)
        {
          this.Backup();
          primitive.HatchStyle = value;
          // Changing the style resets the pitch to that style's own pitch, discarding any custom
          // pitch set earlier.
          primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
        }
			}
    }
    public override short HatchStyleType
    {
      get
      {
        return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
      }
      set
      {
        // The stored ID is chosen as the nearest match for the requested type at the current
        // effective pitch, so a type change keeps the pitch where possible.
        short nearID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
        if (primitive.HatchStyle != nearID)
        {
          this.Backup();
          primitive.HatchStyle = nearID;
          short hatchID = primitive.HatchStyle;
          // A stored pitch below 0.1 counts as unset; for a real hatch (ID above zero) it is
          // filled from the new style so later reads return a concrete value.
          if (hatchID > 0 && primitive.HatchPitch < 0.1f)
          {
            float pitch = Application.HatchStyles.GetHatchPitch(hatchID);
            primitive.HatchPitch = pitch;
          }
        }
      }
    }
    public override float HatchPitch
    {
      get
      {
        // Pitches under 0.1 are treated as unset and the style's pitch is returned instead, e.g. a
        // stored 0.0 with style 5 yields the pitch of style 5.
        if (primitive.HatchPitch < 0.1f)
        {
          short patternID = primitive.HatchStyle; 
          return Application.HatchStyles.GetHatchPitch(patternID);
        }
        else
        {
          return primitive.HatchPitch;
        }
      }
			set
			{
        // Values below 0.1 are ignored, which keeps the stored pitch out of the range the getter
        // treats as unset.
        if (primitive.HatchPitch != value && !(value < 0.1f))
        {
          this.Backup();
          primitive.HatchPitch = value;
          // After storing the pitch, the style ID is re-picked for the same type at the new pitch,
          // so style and pitch stay consistent.
          primitive.HatchStyle =  Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
        }
			}
    }
    public override short HatchWidth
    {
      get
      {
        short width = primitive.HatchWidth;
        // A stored width of zero is reported as 1, and the setter refuses zero, so callers never
        // see a zero width.
        if (width == 0)
          width = 1;
        return width;
      }
			set
			{
        if (primitive.HatchWidth != value && value != 0)
        {
          this.Backup();
          primitive.HatchWidth = value;
        }
			}
    }
    public override PaintFlags Paint
    {
      get 
      {
        return primitive.Paint; 
      }
      set
      {
        if (this.Paint != value)
        {
          this.Backup();
          primitive.Paint = value;
        }
      }
    }
    public override uint CGColor
    {
      get
      {
        return primitive.CGColor;
      }
      set
      {
        if (primitive.CGColor != value)
        {
          this.Backup();
          primitive.CGColor = value;
        }
      }
    }
    public override bool UsedBaseFloor
    {
      // Entities in model space are the ones that report using a base floor.
      get { return IsModel; }
    }

    public int Count
    {
      // Number of faces, not corners; corner-based indices run from 0 to Count*4-1.
      get { return primitive.Count; }
    }

    #region virtual methods
    #region property methods
    public override Math.Point BasePoint
    {
      get { return primitive.BasePoint; }
      set
      {
        // Setting the base point translates every face by the difference; e.g. base (1,2) set to
        // (4,6) moves all faces by (3,4).
        if (this.BasePoint == value)
          return;
        //backup
        this.Backup();
        //moveする-----------
        Math.Point movePoint = new Math.Point();
        Math.Point toBase = primitive.BasePoint;
        movePoint = value - toBase;//移動量
        primitive.Move(movePoint);
      }
    }
    public Math.Point get_PassPoint(int index)
    {
      //errcheck
      Math.Point point = new Math.Point();
      // Indices from Count*4 upward return a default point instead of throwing.
      if (index >= this.Count * 4)//error
        return point;

      Primitives.Face polyline;
      int cornerIndex = index % 4;
      // Multiplying by 0.25 and truncating gives the face number; e.g. index 6 gives face 1, and 6
      // % 4 = 2 selects its Point2.
      polyline = primitive.GetFacePrimitive((int)((double)index * 0.25)); 
      if (cornerIndex == 0)
        point = polyline.Point0;
      else if (cornerIndex == 1)
        point = polyline.Point1;
      else if (cornerIndex == 2)
        point = polyline.Point2;
      else if (cornerIndex == 3)
        point = polyline.Point3;
      return point; 
    }
    [System.Runtime.CompilerServices.IndexerName("OnLinePoint")]
    public Math.Point this[int index, double per]
    {
      get
      {
        //errcheck
        Math.Point point0 = new Math.Point();
        // Uses the same corner-based range as get_PassPoint; out-of-range indices yield a default
        // point.
        if (index >= this.Count * 4)//error
          return point0;
        Math.Line line = primitive.GetLine(index);
        // per is handed to Lerp along the edge returned for this corner index.
        point0 = line.Lerp(per);
        return point0; 
      }
    }
    /// <summary>
    /// Adjusts links from other entities after a face is removed, reading each link's parameter
    /// name such as PassPoint(n) or OnLine(n).
    /// </summary>
    private void RemoveLinkedItem(int index)
    {
      // Converts the face number into its first corner index, since link names use corner indices.
      index *= 4;
      int linkIndex;
      string referredParameterName;
      int referredIndex;
      List<uint> linkedItemIDs = new List<uint>();
      StringCollection linkedItemParameters = new StringCollection();
      this.GetLinkedItemParameters(linkedItemIDs, linkedItemParameters);
      for (linkIndex = 0; linkIndex < linkedItemIDs.Count; linkIndex++)
      {
        uint linkedItem = linkedItemIDs[linkIndex];
        referredParameterName = linkedItemParameters[linkIndex];
        string parameter = StringConvert.GetParameterName(referredParameterName);
        referredIndex = StringConvert.GetParameterParenthesisToInt(referredParameterName, 0);
        string value;
        if (parameter == "PassPoint")
        {
          // Links to corners past the removed face are renamed four lower; e.g. removing face 2
          // (index 8) turns PassPoint(13) into PassPoint(9).
          if (referredIndex > index)
          {
            value = referredParameterName.Replace(PrmName.get_PassPoints(referredIndex), PrmName.get_PassPoints(referredIndex - 4));
            // The rewritten name replaces the old one for this entity's ID so the linked item
            // keeps following the same corner.
            this.ChangeLinkedItem(referredParameterName, this.ID, value);
          }
          else if (index < referredIndex + 4)
          {
            this.DeleteLinkageItem(linkedItem, referredParameterName);
          }
        }
        else if (parameter == "OnLine")
        {
          //線が含まれればリンクも解くように変更
          if (referredIndex > index)
          {
            value = referredParameterName.Replace(PrmName.get_OnLines(referredIndex), PrmName.get_OnLines(referredIndex - 4));
            this.ChangeLinkedItem(referredParameterName, this.ID, value);
          }
          else if (index < referredIndex + 4)
          {
            this.DeleteLinkageItem(linkedItem, referredParameterName);
          }
        }
      }
    }
    #endregion
    #region private methods
    /// <summary>
    /// 範囲内にあるものを削除に尽きるフラグを立てる
    /// </summary>
    private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
    {
      // Only acts when the range cuts through the entity; fully inside or fully outside results
      // are left to the caller and return false.
      if (this.ContainRange(range) == Math.Rectangle.ContainsRes.Part)
      {
        int j;
        List<Primitives.Face> primitives = new List<Primitives.Face>();
        bool anyDropped = false;
        // Walks faces from last to first, so kept faces end up in reverse of their original order
        // in the new entity.
        for (j = this.Count - 1; j >= 0; j--)
        {
          Box boundingBox = primitive.GetFacePrimitive(j).GetBoundingBox();
          Math.Rectangle.ContainsRes res = range.Contains3D(boundingBox);
          // With inside false, faces lying wholly in the range are kept; with inside true, faces
          // not wholly in the range are kept; every other face counts as dropped.
          if ((!inside && res == Math.Rectangle.ContainsRes.Inside) ||
            (inside && res != Math.Rectangle.ContainsRes.Inside))
          {
            // Clones are kept so the new entity never shares face objects with this one.
            Primitives.Face item = primitive.GetFacePrimitive(j).Clone() as Primitives.Face;
            if (item != null)
              primitives.Add(item);
          }
          else
          {
            anyDropped = true;
          }
        }
        // Nothing kept means the whole entity falls to deletion, signalled by returning true.
        if (primitives.Count == 0)
          return true;

        if (primitives.Count > 0 && anyDropped)
        {
          // A mix of kept and dropped faces creates a new Faces entity with this entity's settings
          // but only the kept faces.
          Faces faces = this.CreateEntity(typeof(Faces)) as Faces;
          faces.Copy(this);
          faces.primitive.Clear();
          for (int idx = 0; idx < primitives.Count; idx++)
          {
            faces.primitive.Add(primitives[idx]);
          }
          return true;
        }
      }
      return false;
    }
    private Math.Rectangle.ContainsRes ContainRange(Math.Rectangle rect)
    {
      // Starts as Outside, which is also the result for an entity with no faces.
      Math.Rectangle.ContainsRes res = Math.Rectangle.ContainsRes.Outside;
      int insideCount = 0;
      int partCount = 0;
      int index = 0;
      while (index < this.Count)
      {
        Math.Rectangle.ContainsRes res2;
        Box boundingBox = primitive.GetFacePrimitive(index).GetBoundingBox();
        
        res2 = rect.Contains3D(boundingBox);
        if (res2 == Math.Rectangle.ContainsRes.Part)
        {
          partCount++;
        }
        else if (res2 == Math.Rectangle.ContainsRes.Inside)
        {
          insideCount++;
        }
        index++;
      }
      // Inside needs at least one face and every face wholly inside.
      if ((this.Count > 0) && (insideCount == this.Count))
        res = Math.Rectangle.ContainsRes.Inside;

      else if ((partCount <= 0) && (insideCount <= 0))
      {
        if ((insideCount == 0) && (partCount == 0))
          res = Math.Rectangle.ContainsRes.Outside;
      }
      else
      {
        // Any other mix is Part; e.g. three faces with two inside and one outside give Part even
        // though no single face is partial.
        res = Math.Rectangle.ContainsRes.Part;
      }
      return res;
    }
    #endregion
    #region paper and model methods
    public virtual bool PaperModel
    {
      // Paper status is simply the inverse of IsModel.
      get { return !this.IsModel; }
      set
      {
        // Setting true, or setting the current value, does nothing; only a paper-space entity can
        // be moved into model space here.
        if ((this.PaperModel == value) || (value))
          return;

        this.Backup();
        Viewport currentViewport = this.CurrentViewport;
        if (currentViewport != null)
        {
          // Undoes the viewport mapping in reverse order: offset, then rotation, then scale; e.g.
          // a viewport scale of 0.5 scales the faces by 2.
          Math.Point transformOffset = -currentViewport.TransformOffset;
          primitive.Move(transformOffset);
          Matrix transformReverseMatrix = currentViewport.TransformReverseMatrix;
          primitive.Rotate(transformReverseMatrix);
          primitive.Scale(1d / currentViewport.Scale);
          // Clearing the layout and recording the viewport name ties the converted entity to model
          // space through that viewport.
          this.LayoutID = 0;
          this.ViewportName = currentViewport.Name;
        }
      }
    }
    #endregion
    #region entity overrides
    public override string EntityType
    {
      get { return "General.Faces.Faces"; }
    }
    public override int LoadFactor
    {
      // Cost reported to the host grows with the number of faces.
      get { return this.Count; }
    }
    public override bool UseIntersectsInIsSearchPoint
    {
      get { return true; }
    }
    /// <summary>
    /// オブジェクト複製
    /// </summary>
    public override DbEntity Clone()
    {
      Faces clone = new Faces();
      clone.Copy(this);
      return clone;
    }
    /// <summary>
    /// オブジェクトをコピー
    /// </summary>
    public override void Copy(DbEntity sourceEntity)
    {
      base.Copy(sourceEntity);
      Faces copyEntity = sourceEntity as Faces;
      // A non-Faces source only receives the base properties.
      if (copyEntity == null)
        return;

      primitive.Copy(copyEntity.primitive); 
      this.baseFloorName = copyEntity.baseFloorName;
    }
    /// <summary>
    /// オブジェクトをファイルから読み込み
    /// </summary>
    public override void Read(DictionaryReader reader)
    {
      base.Read(reader);
      // Read order must match Write: base data, faces with an empty prefix, then BaseFloorName.
      primitive.Read(reader, ""); 
      reader.ReadString("BaseFloorName", ref baseFloorName);
    }
    ///<summary>
    /// オブジェクトの情報をファイルに書き込み
    /// </summary>
    public override void Write(DictionaryWriter writer)
    {
      base.Write(writer);
      // Written in the same order Read consumes it.
      primitive.Write(writer, ""); 
      writer.WriteString("BaseFloorName", this.baseFloorName);
    }
    /// <summary>
    /// パラメータの値を返す
    /// </summary>
    public override bool GetParameter(string name, ref string value)
    {
      // Base properties take priority, so a name the base class handles never reaches the checks
      // below.
      if (base.GetParameter(name, ref value))//コモンエンティティのプロパティ
      {
        return true;    // パラメータの値を正常に返した場合
      }
      //共通プロパティ
      else if (name == "PaperModel")
        value = PaperModel.ToString();
      else if (name == "PenColor")
        value = PenColor.ToString();
      else if (name == "PenWidth")
        value = PenWidth.ToString();
      else if (name == "PenPattern")
        value = PenPattern.ToString();
      else if (name == "HatchStyleType")
        value = HatchStyleType.ToString();
      else if (name == "HatchPitch")
        value = HatchPitch.ToString();
      else if (name == "HatchWidth")
        value = HatchWidth.ToString();
      else if (name == "Paint")
        value = Paint.ToString();
      else if (name == "CGColor")
        value = CGColor.ToString();
      else if (name == "BasePoint")
        value = BasePoint.ToString();
      else if (name == "PrimitiveCount")
        value = this.Count.ToString();
      //個別の識別子の分解
      else
      {
        // Indexed names are split into a parameter name plus an index, matching the names
        // CreateSearchPoints registers.
        string param = StringConvert.GetParameterName(name);
        if (param == "PassPoint")
        {
          int index = StringConvert.GetParameterParenthesisToInt(name, 0);
          // An out-of-range index still returns true, with a default point as the value.
          Math.Point point = get_PassPoint(index);
          value = point.ToString();
        }
        else if (param == "OnLine")
        {
          int index = StringConvert.GetParameterParenthesisToInt(name, 0);
          // The edge index and the ratio along it are both parsed from the name before looking up
          // the point.
          double per = StringConvert.GetParameterBracketToDouble(name, 0);
          Math.Point point = this[index, per];
          value = point.ToString();
        }
        else
          return false;
      }
      return true;    // パラメータの値を正常に返した場合
    }
    /// <summary>
    /// パラメータの値を設定する
    /// </summary>
    public override bool SetParameter(string name, string value)
    {
      // Each setter below applies its own change check and backup, so setting an equal value
      // leaves the entity untouched.
      if (base.SetParameter(name, value))//コモンエンティティのプロパティ
      {
        return true;    // パラメータの値を正常に取得した場合
      }
      //共通プロパティ
      else if (name == "PaperModel")
        PaperModel = StringConvert.ToBoolean(value);
      else if (name == "PenColor")
        PenColor = StringConvert.ToInt16(value);
      else if (name == "PenWidth")
        PenWidth = StringConvert.ToInt16(value);
      else if (name == "PenPattern")
        PenPattern = StringConvert.ToInt16(value);
      else if (name == "HatchStyleType")
        HatchStyleType = StringConvert.ToInt16(value);
      else if (name == "HatchPitch")
        HatchPitch = StringConvert.ToSingle(value);
      else if (name == "HatchWidth")
        HatchWidth = StringConvert.ToInt16(value);
      else if (name == "Paint")
        Paint = StringConvert.ToEnum<PaintFlags>(value);
      else if (name == "CGColor")
        CGColor = StringConvert.ToUInt32(value);
      else if (name == "BasePoint")
      {
        Math.Point point = Math.Point.Parse(value);
        this.BasePoint = point;
      }
      else
        return false;
      return true;
    }
    /// <summary>
    /// パラメータの矛盾をチェック
    /// </summary>
    public override bool CheckParameters(StringCollection errs)
    {
      // An entity is valid only with at least one face; errs is not filled.
      return (this.Count > 0);
    }
    /// <summary>
    /// プロパティIDを返す
    /// </summary>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
      StringCollection propertyIDs = base.GetPropertyIDs(arg);
      // The paper/model switch is offered only while the entity is in paper space, since the
      // setter can only convert to model.
      if (this.PaperModel)
        propertyIDs.Add("Common.PaperModel");
      propertyIDs.Add("Design.PenColor");
      propertyIDs.Add("Design.PenWidth");
      propertyIDs.Add("Design.PenPattern");
      propertyIDs.Add("Design.HatchStyleType");
      propertyIDs.Add("Design.HatchPitch");
      propertyIDs.Add("Design.HatchWidth");
      propertyIDs.Add("Design.Paint");
      propertyIDs.Add("Design.CGColor");
      propertyIDs.Add("Geometry.BasePoint");
      propertyIDs.Add("Geometry.PrimitiveCount");
      return propertyIDs;
    }
    /// <summary>
    /// プロパティ状態を返す
    /// </summary>
    public override PropertyState GetPropertyState(string propertyID)
    {
      PropertyState ret = base.GetPropertyState(propertyID);
      if (ret == PropertyState.None)
      {
        if (propertyID == "Common.PaperModel")
        {
          if (PaperModel)
            ret = PropertyState.Normal;
        }
        else if (propertyID == "Design.PenColor")
          ret = PropertyState.Normal;
        else if (propertyID == "Design.PenWidth")
          ret = PropertyState.Normal;
        else if (propertyID == "Design.PenPattern")
          ret = PropertyState.Normal;
        else if (propertyID == "Design.HatchStyleType")
          ret = PropertyState.Normal;
        else if (propertyID == "Design.HatchPitch")
          ret = (HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal;
        else if (propertyID == "Design.HatchWidth")
          ret = (HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.Normal;
        else if (propertyID == "Design.Paint")
          ret = PropertyState.Normal;
        else if (propertyID == "Design.CGColor")
          ret = PropertyState.Normal;
        else if (propertyID == "Geometry.BasePoint")
          ret = PropertyState.Normal;
        else if (propertyID == "Geometry.PrimitiveCount")
          ret = PropertyState.ReadOnly;
      }
      return ret;
    }
    /// <summary>
    /// 可視グラフィックオブジェクトを作成
    /// </summary>
    public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
    {
      return primitive.GetDrawRange(drawingSurface); 
    }

    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
      // A null basic draw entity means nothing should be drawn, so the faces are not added.
      DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
      if (null == drawEntity)
        return null;

      // This local shadows the field and is replaced by a clone before any change, so stored
      // styling is never altered by display modes.
      Primitive primitive = this.primitive;
      bool changedPaintFlags = false;
      // During drawing comparison, filled faces are drawn as outlines only.
      if (this.DrawingsComparison && (this.primitive.Paint == PaintFlags.Paint))
      {
        changedPaintFlags = true;
        primitive = primitive.Clone();
        primitive.Paint = PaintFlags.Line;
      }
      if (this.CheckMode)
      {
        // Clones only once: if the comparison step already cloned, that copy is recoloured.
        if (changedPaintFlags == false)
          primitive = primitive.Clone();

        Color color = this.GetDisplayCheckColor();
        primitive.SetPenColor(color);
      }
      primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
      return drawEntity;
    }
    /// <summary>
    /// 検索用点オブジェクトを作成
    /// </summary>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
      // SearchPointsオブジェクトを作成する
      SearchPoints searchPoints = new SearchPoints();

      // One passing point and one on-line entry per corner index, named with the same scheme that
      // GetParameter decodes.
      int nCount = this.Count * 4;
      for (int index = 0; index < nCount; index++)
      {
        Math.Point point = this.get_PassPoint(index);
        searchPoints.AddPoint(PrmName.get_PassPoints(index), point, drawingSurface); 

        Math.Line line = this.primitive.GetLine(index);
        searchPoints.AddOnLine(PrmName.get_OnLines(index), line, drawingSurface); 
      }
      return searchPoints;
    }

    /// <summary>
    /// トラッカーを作成
    /// </summary>
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
      Trackers trackers = new Trackers();

      Math.Point position = this.BasePoint;
      // Rotation and move trackers both sit at the base point; the rotate tracker is added first.
      Tracker tracker2 = this.CreateRotateTracker(drawingSurface, position, 90);
      trackers.Add(tracker2);

      //toBasePointを移動させるトラッカー
      Math.Point point1 = this.BasePoint;
      Tracker tracker1 = this.CreateMoveTracker(drawingSurface, point1);
      trackers.Add(tracker1);

      return trackers;
    }

    /// <summary>
    /// 隠線を作成
    /// </summary>
    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
      HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
      if (null == hiddenEntity)
        return null;

      // Hidden-line items come from the stored faces directly since no display mode changes them.
      primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
      return hiddenEntity; 
    }
    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
      ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
      if (null == shadingEntity)
        return null;

      if (this.CheckMode)
      {
        // In check mode a clone carries the check colour so the stored CG colour stays as is.
        Primitive clone = primitive.Clone();
        Color color = this.GetDisplayCheckColor();
        clone.SetCGColor(color);
        clone.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings); 
      }
      else
        primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings); 
      return shadingEntity;
    }
    /// <summary>
    /// バウンダリーボックスを返す
    /// </summary>
    public override Box GetBoundingBox()
    {
      return primitive.GetBoundingBox();
    }

    public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
    {
      // Stops at the first face whose four corners intersect the clip box.
      for (int faceIndex = 0; faceIndex < Count; faceIndex++)
      {
        Primitives.Face faceAtIndex = primitive.GetFacePrimitive(faceIndex);
        if (clipBox.Intersects(faceAtIndex.Point0, faceAtIndex.Point1, faceAtIndex.Point2, faceAtIndex.Point3))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// ヒットテストに使用
    /// </summary>
    public override bool IsNearShape(Entity entity)
    {
      // Only another Faces entity can count as near.
      Faces typeCheckEntity = entity as Faces;
      if (typeCheckEntity == null)
        return false;

      ValleLia.Primitives.Faces tryingInsPoly = this.primitive;
      ValleLia.Primitives.Faces tryToInsPoly = typeCheckEntity.primitive;
      // External entities are offset by their external base point on clones, so comparison happens
      // in shared coordinates without moving stored geometry.
      if (this.IsExternal)
      {
        tryingInsPoly = tryingInsPoly.Clone() as ValleLia.Primitives.Faces;

        Math.Point externalOffset = this.ExternalBasePoint;
        tryingInsPoly.Move(externalOffset);
      }
      if (typeCheckEntity.IsExternal)
      {
        tryToInsPoly = tryToInsPoly.Clone() as ValleLia.Primitives.Faces;

        Math.Point tempCadPoint = typeCheckEntity.ExternalBasePoint;
        tryToInsPoly.Move(tempCadPoint);
      }
      // Uses a fixed tolerance of 0.001.
      return tryingInsPoly.IsNear(tryToInsPoly, 0.001);
    }

    public override PointArray GetBasePointForOverlapEntity()
    {
      PointArray basePoints = new PointArray();
      Box boundingBox = this.GetBoundingBox();
      // The overlap base point is the bounding-box centre, shifted by the external base point when
      // external.
      basePoints.Add(boundingBox.Center);
      if (this.IsExternal)
      {
        Math.Point externalOffset = this.ExternalBasePoint;
        basePoints.Move(externalOffset);
      }
      return basePoints;
    }

    #endregion
    #region interface IMove
    /// <summary>
    /// 移動
    /// </summary>
    public virtual void Move(MoveArg arg)
    {
      this.Backup();

      primitive.Move(arg.MoveVector); 
    }
    #endregion
    #region interface IRotate
    /// <summary>
    /// 回転
    /// </summary>
    public virtual void Rotate(RotateArg arg)
    {
      this.Backup();

      // arg.BasePointを原点に移動する
      Math.Point toOrigin = -arg.BasePoint;
      // Rotating about arg.BasePoint: translate it to the origin, rotate, translate back.
      primitive.Move(toOrigin);
      // 原点で回転
      primitive.Rotate(arg.RotateMatrix);
      // 原点からarg.BasePointに移動する
      primitive.Move(arg.BasePoint);
    }
    #endregion
    #region interface IScale
    /// <summary>
    /// 拡大縮小(ズームの為、相対座標を利用しない)
    /// </summary>
    public virtual void Scale(ScaleArg arg)
    {
      this.Backup();

      // arg.BasePointを原点に移動する
      Math.Point toOrigin = -arg.BasePoint;
      // Scaling about arg.BasePoint by translating there and back; e.g. factor 2 about (1,1) sends
      // (3,1) to (2,0), then (4,0), then (5,1).
      primitive.Move(toOrigin);
      // 原点で拡大縮小
      primitive.Scale(arg.Scale);
      // 原点からarg.BasePointに移動する
      primitive.Move(arg.BasePoint);
    }
    #endregion
    #region interface IReverse
    /// <summary>
    /// void点鏡
    /// </summary>
    public virtual void Reverse(ReverseArg arg)
    {
      this.Backup();

      // arg.BasePointを原点に移動する
      Math.Point toOrigin = -arg.BasePoint;
      // Mirrors about arg.BasePoint along each axis flagged in arg, using the same translate,
      // transform, translate-back steps.
      primitive.Move(toOrigin);
      // 原点で反転
      primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
      // 原点からarg.BasePointに移動する
      primitive.Move(arg.BasePoint);
    }
    #endregion
    #endregion

    #region ICreatePrimitiveList メンバ
    public virtual PrimitiveList CreatePrimitiveList()
    {
      PrimitiveList list = new PrimitiveList();
      // Returns a single clone of the whole face collection rather than the stored primitive.
      list.Add(primitive.Clone());
      return list;
    }

    #endregion
    #region IPrimitiveHL_Flags メンバ
    public virtual ushort PrimitiveHL_Flags
    {
      get { return primitive.HL_Flags; }
      set 
      {
        // Same change check as other setters so Backup runs only for a real flag change.
        if (this.PrimitiveHL_Flags != value)
        {
          this.Backup();
          primitive.HL_Flags = value;
        }
      }
    }

    #endregion

    #region IShadingAlphaType メンバ

    public virtual ShadingSettings.AlphaTypes ShadingAlphaType
    {
      get { return primitive.ShadingAlphaType;}
      set
      {
        if (primitive.ShadingAlphaType != value)
        {
          this.Backup();
          primitive.ShadingAlphaType = value;
        }
      }
    }
    #endregion
    public void AddPrimitive(PrimitiveList list)
    {
      // A null or empty list does nothing, not even a backup.
      if (list != null && list.Count != 0)
      {
        this.Backup();

        for (int i = 0; i < list.Count; i++)
        {
          // Entries that are not Face primitives are skipped without error.
          Primitives.Face polyline = list[i] as Primitives.Face;
          if (polyline != null)
            primitive.Add(polyline);
        }
      }
    }

    public Primitives.Face GetFacePrimitive(int index)
    {
      // Passes the call to the stored collection; the index is face-based, not corner-based.
      return primitive.GetFacePrimitive(index);
    }
  }
}
