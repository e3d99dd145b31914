/*
 * Keeps this entity's own copy of a drawing viewport's settings and mirrors each change into the
 * matching ValleLia.Drawing.Viewport, which is looked up in Database.Viewports by ID. Those
 * settings are the hidden and shown entity lists (local ids and external keys), clip, sort order,
 * frame pen and name-print options. Most setters follow the same order: return early when the
 * value is unchanged, call UpdateMember, call Backup, store the value, push it to the database
 * viewport, then flag the layout for redraw and, for list and clip changes, the shading entities.
 * Getters hand out a Clone or a newly built set rather than the field itself. When the field is
 * null they return an empty collection or a default value. AddHideEntities and SetHideShowEntities
 * filter candidate ids against the database viewport, then store the result through the list
 * setters.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using Text = ValleLia.Drawing.Text;
using Primitives = ValleLia.Primitives;
using System.Collections.Generic;

namespace ValleLia.Entities.Drawing
{
  public partial class Viewport : SystemEntity, ILinkExternalEntity
  {
    #region プロパティ
    /// <summary>
    /// 外部アーキ用基準形状線初期化データ
    /// </summary>
    public ExternalArchiBaseLineSettings ExternalArchiBaseLineSettings
    {
      // When nothing is stored, a fresh default settings object is returned, so callers never see
      // null from this getter.
      get
      {
        var xExternalArchiBaseLineSettings = this.externalArchiBaseLineSettings;
        if (null == xExternalArchiBaseLineSettings)
        {
          return new ExternalArchiBaseLineSettings();
        }

        // A Clone is handed out rather than the field, so a caller must assign the property back
        // for any edit to be stored and pushed to the database.
        var value = xExternalArchiBaseLineSettings.Clone();
        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        // The static Equals takes the stored field first. An unchanged value returns before
        // UpdateMember and Backup, so it records no backup step and triggers no redraw.
        if (ExternalArchiBaseLineSettings.Equals(this.externalArchiBaseLineSettings, value))
        {
          System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        //値の保存
        if (null == value)
        {
          this.externalArchiBaseLineSettings = null;
        }
        else
        {
          // The value is stored as a Clone, so later edits to the caller's object do not reach
          // this field.
          this.externalArchiBaseLineSettings = value.Clone();
        }

        //データベースに反映
        ValleLia.Drawing.Viewport newViewport = this.Database.Viewports[this.ID];
        // The database viewport may be absent. The local field is still updated, and only the
        // mirroring and redraw flags are skipped.
        if (null != newViewport)
        {
          if (null == this.externalArchiBaseLineSettings)
          {
            // Null is not assigned to the database side. Its existing settings object is cleared
            // in place, and the non-null case copies into that same object with CopyTo.
            newViewport.ExternalArchiBaseLineSettings.Clear();
          }
          else
          {
            this.externalArchiBaseLineSettings.CopyTo(newViewport.ExternalArchiBaseLineSettings);
          }
          // These three calls mark the database viewport, its layout and the shading entities tied
          // to this viewport ID as needing an update after the change.
          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout( this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// 印刷非表示エンティティ
    /// </summary>
    public UInt32Collection HideEntityIDs
    {
      get
      {
        var xHideEntityIDs = this.hideEntityIDs;
        if (null == xHideEntityIDs)
        {
          // A null field reads as an empty collection, so callers can Add and Contains without a
          // null check.
          return new UInt32Collection();
        }

        var value = xHideEntityIDs.Clone();
        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        // The static Equals compares the incoming value with the stored field. A match skips the
        // backup and the database update.
        if (UInt32Collection.Equals(value, this.hideEntityIDs))
        {
          System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        //値の保存
        if (null == value)
        {
          this.hideEntityIDs = null;
        }
        else if (value.Count == 0)
        {
          // An empty collection is stored as null, just like a null value. For example, assigning
          // an empty list leaves the field null and the getter then returns a new empty
          // collection.
          this.hideEntityIDs = null;
        }
        else
        {
          this.hideEntityIDs = value.Clone();
        }

        //データベースに反映
        ValleLia.Drawing.Viewport newViewport = this.Database.Viewports[this.ID];
        if (null != newViewport)
        {
          {
            // The database viewport gets its own Clone, not the instance held in this entity's
            // field.
            var xHideEntityIDs = this.hideEntityIDs;
            if (null == xHideEntityIDs)
            {
              // Null here means no hidden entities. It follows the normalisation above, so an
              // empty list also reaches the database as null.
              newViewport.HideEntityIDs = null;
            }
            else
            {
              newViewport.HideEntityIDs = xHideEntityIDs.Clone();
            }
          }

          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout(this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// 印刷非表示解除エンティティ
    /// </summary>
    public UInt32Collection ShowEntityIDs
    {
      get
      {
        var xShowEntityIDs = this.showEntityIDs;
        if (null == xShowEntityIDs)
        {
          return new UInt32Collection();
        }

        var value = xShowEntityIDs.Clone();
        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        // Shown ids follow the same rules as HideEntityIDs: null and empty are both stored as
        // null, and the database viewport receives a Clone.
        if (UInt32Collection.Equals(value, this.showEntityIDs))
        {
          System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        //値の保存
        if (null == value)
        {
          this.showEntityIDs = null;
        }
        else if (value.Count == 0)
        {
          this.showEntityIDs = null;
        }
        else
        {
          this.showEntityIDs = value.Clone();
        }

        //データベースに反映
        ValleLia.Drawing.Viewport newViewport =  this.Database.Viewports[this.ID];
        if (null != newViewport)
        {
          {
            var xShowEntityIDs = this.showEntityIDs;
            if (null == xShowEntityIDs)
            {
              newViewport.ShowEntityIDs = null;
            }
            else
            {
              newViewport.ShowEntityIDs = xShowEntityIDs.Clone();
            }
          }

          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout(this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// 印刷非表示エンティティ
    /// </summary>
    public EntityKeySet HideExternalEntityIDs
    {
      // External entity keys are kept in an EntityKeySet, and the getter returns a new set built
      // from the field rather than the field itself.
      get
      {
        var xHideExternalEntityIDs = this.hideExternalEntityIDs;
        if (null == xHideExternalEntityIDs)
        {
          return new EntityKeySet();
        }

        return new EntityKeySet(xHideExternalEntityIDs);
      }
      set
      {
        // SetEquals decides whether anything changed. When the sets match, the setter returns
        // before the backup and the redraw.
        if (EntityKeySet.SetEquals(value, this.hideExternalEntityIDs))
        {
          System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        // A null or empty set is stored as null, matching the normalisation used by the
        // UInt32Collection lists.
        if (value != null && value.Count != 0)
        {
          this.hideExternalEntityIDs = new EntityKeySet(value);
        }
        else
        {
          this.hideExternalEntityIDs = null;
        }

        //データベースに反映
        ValleLia.Drawing.Viewport newViewport = this.Database.Viewports[this.ID];
        if (null != newViewport)
        {
          {
            var xHideExternalEntityIDs = this.hideExternalEntityIDs;
            if (null == xHideExternalEntityIDs)
            {
              newViewport.HideExternalEntityIDs = null;
            }
            else
            {
              // The database viewport receives a separately constructed EntityKeySet built from
              // the stored field.
              newViewport.HideExternalEntityIDs = new EntityKeySet(xHideExternalEntityIDs);
            }
          }

          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout(this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// 印刷非表示解除エンティティ
    /// </summary>
    public EntityKeySet ShowExternalEntityIDs
    {
      get
      {
        var xShowExternalEntityIDs = this.showExternalEntityIDs;
        if (null == xShowExternalEntityIDs)
        {
          return new EntityKeySet();
        }

        return new EntityKeySet(xShowExternalEntityIDs);
      }
      set
      {
        // Works like HideExternalEntityIDs, but for external keys whose printing is restored.
        if (EntityKeySet.SetEquals(value, this.showExternalEntityIDs))
        {
          System.GC.KeepAlive(this);                                                          //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        if (value != null && value.Count != 0)
        {
          this.showExternalEntityIDs = new EntityKeySet(value);
        }
        else
        {
          this.showExternalEntityIDs = null;
        }

        //データベースに反映
        ValleLia.Drawing.Viewport newViewport = this.Database.Viewports[this.ID];
        if (null != newViewport)
        {
          {
            var xShowExternalEntityIDs = this.showExternalEntityIDs;
            if (null == xShowExternalEntityIDs)
            {
              newViewport.ShowExternalEntityIDs = null;
            }
            else
            {
              newViewport.ShowExternalEntityIDs = new EntityKeySet(xShowExternalEntityIDs);
            }
          }

          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout(this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// 断面マークIDs
    /// </summary>
    public UInt32Collection SectionViewMarkIDs
    {
      // Section view mark ids are kept only in this entity. Unlike the other lists, the setter
      // does not push them to the database viewport or request a redraw.
      get
      {
        var xSectionViewMarkIDs = this.sectionViewMarkIDs;
        if (null == xSectionViewMarkIDs)
        {
          return new UInt32Collection();
        }

        var value = xSectionViewMarkIDs.Clone();
        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        if (UInt32Collection.Equals(value, this.sectionViewMarkIDs))
        {
          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
          return;
        }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        //値の保存
        if (null == value)
        {
          // Null and empty input both clear the field, so the getter then returns a new empty
          // collection.
          this.sectionViewMarkIDs = null;
        }
        else if (value.Count == 0)
        {
          this.sectionViewMarkIDs = null;
        }
        else
        {
          this.sectionViewMarkIDs = value.Clone();
        }

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// ビューポート切断線
    /// </summary>
    public ViewportClip Clip
    {
      get
      {
        var xClip = this.clip;
        // Unlike the list getters, a missing clip reads as null, and Cliping reports whether one
        // is set.
        if (null == xClip) { return null; }

        var value = xClip.Clone();
        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        // An unchanged clip returns at once, without the KeepAlive call that the other early
        // returns make.
        if ( ViewportClip.Equals( value, this.clip)) { return; }

        //メンバーを更新
        this.UpdateMember();

        //Backup
        this.Backup();

        //値の保存
        if( null == value )
        {
          this.clip = null;
        }
        else
        {
          this.clip = value.Clone();
        }

        //切断線管理番号を更新
        unchecked                                                                           //デフォルトのコンパイル時の場合
        {
          // Every effective clip change, including clearing the clip, bumps this counter. The
          // unchecked block makes it wrap around on overflow instead of throwing, even in a
          // checked build.
          this.hiddenLineNo = this.hiddenLineNo + 1;
        }

        ValleLia.Drawing.Viewport newViewport = this.Database.Viewports[this.ID];
        if (null != newViewport)
        {
          var xClip = this.clip;
          if( null == xClip)
          {
            newViewport.Clip = null;
          }
          else
          {
            newViewport.Clip = xClip.Clone();
          }

          // The counter is copied to the database viewport together with the clip, so both sides
          // hold the same number after each change.
          newViewport.HiddenLineNo = this.hiddenLineNo;

          newViewport.UpdateDrawEntity = true;
          Database.SetRedrawLayout(this.LayoutID);
          Database.SetUpdateShadingEntityByViewport(this.ID);
        }

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// ビューポートカット線表示
    /// </summary>
    public bool Cliping
    {
      get
      {
        // True whenever a clip object is stored, whatever that object contains.
        var value = (this.clip == null) ? false : true;
        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
    }

    /// <summary>
    /// 非表示エンティティ数
    /// </summary>
    public int HideEntityCount
    {
      // Adds the counts of local hidden ids and external hidden keys, treating a null list as
      // zero. For example, 3 local ids plus 2 external keys give 5.
      get
      {
        int value = 0;
        UInt32Collection xHideEntityIDs = this.hideEntityIDs;
        if (xHideEntityIDs != null)
        {
          value = xHideEntityIDs.Count;
        }
        EntityKeySet xHideExternalEntityIDs = this.hideExternalEntityIDs;
        if (xHideExternalEntityIDs != null)
        {
          value = value + xHideExternalEntityIDs.Count;
        }

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
    }

    /// <summary>
    /// 復元エンティティ数
    /// </summary>
    public int ShowEntityCount
    {
      // Same sum as HideEntityCount, over the shown lists.
      get
      {
        int value = 0;
        UInt32Collection xShowEntityIDs = this.showEntityIDs;
        if (xShowEntityIDs != null)
        {
          value = xShowEntityIDs.Count;
        }
        EntityKeySet xShowExternalEntityIDs = this.showExternalEntityIDs;
        if (xShowExternalEntityIDs != null)
        {
          value = value + xShowExternalEntityIDs.Count;
        }

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
    }

    /// <summary>
    /// 図面描画の順序を制御するための番号を指定
    /// </summary>
    public int SortNo
    {
      get
      {
        return this.sortNo;
      }
      set
      {
        // Only a real change runs the backup, the database update and the re-sort.
        if (this.sortNo != value)
        {
          this.UpdateMember();

          this.Backup();

          this.sortNo = value;

          ValleLia.Drawing.Viewport viewport = this.Database.Viewports[this.ID];
          if (null != viewport)
          {
            // The new number is written to the database viewport before the layout's ViewportList
            // is sorted, so the sort sees the updated value.
            viewport.SortNo = this.sortNo;
          }
          ValleLia.Drawing.Layout layout = this.Database.Layouts[this.LayoutID];
          if (null != layout)
          {
            // Re-sorting the layout's list and marking the layout for redraw happen after every
            // effective change, even when the database viewport itself is missing.
            layout.ViewportList.Sort();
          }
          this.Database.SetRedrawLayout(this.LayoutID);

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポート中心座標
    /// </summary>
    public Point Center
    {
      // Maps the centre of range back into model space, undoing the setter's steps in reverse:
      // subtract Offset, divide by scale, then apply the inverse view matrix.
      get
      {
        var value = new Point();
        value.X = range.X + (range.Width * 0.5);
        value.Y = range.Y + (range.Height * 0.5);
        value.Z = 0;
        Point xOffset = this.Offset;
        value -= xOffset;
        // Worked example with an identity view: range (0,0,100,50) has centre (50,25). Subtracting
        // Offset (10,5) gives (40,20), and dividing by scale 0.5 gives (80,40).
        value /= this.scale;

        Matrix xViewMatrix = this.view.InverseMatrix;
        value *= xViewMatrix;

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止

        return value;
      }
      set
      {
        // The setter runs the forward transform: view matrix, then scale, then the offset that
        // would put that point at the centre of range. Continuing the getter example, (80,40)
        // times 0.5 gives (40,20), and (50,25) minus (40,20) gives back the offset (10,5).
        Matrix xViewMatrix = this.view.Matrix;
        value *= xViewMatrix;
        value *= this.scale;

        var xOffsetValue = new Point();
        xOffsetValue.X = range.X + (range.Width * 0.5);
        xOffsetValue.Y = range.Y + (range.Height * 0.5);
        xOffsetValue.Z = 0;
        xOffsetValue -= value;

        // Only Offset is written, through its property setter, so whatever that setter records or
        // mirrors applies here. Range and scale stay unchanged.
        this.Offset = xOffsetValue;
      }
    }

    /// <summary>
    /// Titleプロパティ
    /// </summary>
    public string Title
    {
      get
      {
        //縮尺
        double r = 1 / this.scale;

        string name = this.name;
        string value = string.Format("{0} 1/{1} [{2}]", name , System.Math.Round(r, 3) , this.ViewName );

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
    }

    /// <summary>
    /// ビューポートを印刷するか
    /// </summary>
    public bool EnablePrint
    {
      get
      {
        return this.enablePrint;
      }
      set
      {
        // Only Backup runs here: no UpdateMember, no database mirroring and no redraw request,
        // unlike the list and clip setters.
        if( this.enablePrint != value )
        {
          this.Backup();
          this.enablePrint = value;
        }
      }
    }

    /// <summary>
    /// 枠ペン色
    /// </summary>
    public short FramePenColor
    {
      get
      {
        // A stored zero reads as 7, and the getter writes that 7 into the field, so reading the
        // property can change its backing value.
        if( this.framePenColor == 0 )
        {
          this.framePenColor = 7;
        }
        return this.framePenColor;
      }
      set
      {
        short Value;
        // A zero value is mapped to 7 before comparing. The comparison goes through the getter,
        // which also turns a stored zero into 7, so setting 0 over an unset field finds no change
        // and skips Backup.
        if (value != 0)
        {
          Value = value;
        }
        else
        {
          Value = 7;
        }

        value = Value;

        if (this.FramePenColor != value)
        {
          this.Backup();
          this.framePenColor = value;
        }
      }
    }

    /// <summary>
    /// 枠ペン太さ
    /// </summary>
    public short FramePenWidth
    {
      get
      {
        // Same scheme as FramePenColor with 22 as the value for zero: the getter stores it and the
        // setter maps 0 to it.
        if(this.framePenWidth == 0 )
        {
          this.framePenWidth = 22;
        }
        return this.framePenWidth;
      }
      set
      {
        short Value;
        if (value != 0)
        {
          Value = value;
        }
        else
        {
          Value = 22;
        }

        value = Value;

        if (this.FramePenWidth != value)
        {
          this.Backup();
          this.framePenWidth = value;
        }
      }
    }

    /// <summary>
    /// 枠ペン線種
    /// </summary>
    public short FramePenPattern
    {
      get
      {
        // Same scheme with 1 as the value for zero. Like the other frame pen setters, this one
        // only calls Backup and does not touch the database viewport.
        if( this.framePenPattern == 0 )
        {
          this.framePenPattern = 1;
        }
        return this.framePenPattern;
      }
      set
      {
        short Value;
        if (value != 0)
        {
          Value = value;
        }
        else
        {
          Value = 1;
        }

        value = Value;

        if (this.FramePenPattern != value)
        {
          this.Backup();
          this.framePenPattern = value;
        }
      }
    }

    /// <summary>
    /// ビューポート名を表示する
    /// </summary>
    public bool EnableViewportNamePrint
    {
      get
      {
        // The name-print options all live in printViewportNameData2. While it is null, each getter
        // returns a fixed value, false in this case.
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        if (null == xData) { return false; }

        return xData.Enable;
      }
      set
      {
        // The comparison uses the getter, so setting the default while the data object is null
        // counts as no change and the object stays null.
        if( EnableViewportNamePrint != value)
        {
          this.Backup();

          // The data object is created only on the first real change to any name-print option.
          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Enable = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            // The database viewport's PrintViewportName is updated in place, and only this layout
            // is flagged for redraw, not the shading entities.
            xViewport.PrintViewportName.Enable = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポート名印刷方法
    /// </summary>
    public ValleLia.Drawing.ViewportNamePrintType ViewportNamePrint
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // A missing data object reads as PrintViewportNameData.DefaultPrintType, so setting that
        // value over null data does nothing.
        if (null == xData) { return ValleLia.Drawing.PrintViewportNameData.DefaultPrintType; }

        return xData.PrintType;
      }
      set
      {
        if( ViewportNamePrint != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.PrintType = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.PrintType = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }
        
          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートポートネーム位置
    /// </summary>
    public Text.Alignment ViewportNamePosition
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, the position reads as RightBottom.
        if (null == xData) { return Text.Alignment.RightBottom; }

        return xData.Position;
      }
      set
      {
        if (ViewportNamePosition != value)
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Position = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.Position = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム色
    /// </summary>
    public short ViewportNameColor
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, the colour reads as 7.
        if (null == xData) { return 7; }

        return xData.Color;
      }
      set
      {
        if(ViewportNameColor != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Color = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.Color = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネームフォント名
    /// </summary>
    public string ViewportNameFontName
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        if (null == xData) { return "HGPｺﾞｼｯｸM"; }

        return xData.FontName;
      }
      set
      {
        // Unlike its sibling setters, this one returns early on an equal value and performs the
        // update unconditionally afterwards. The string comparison is ordinal, so a change in case
        // counts as a change.
        if(ViewportNameFontName == value)
        {
          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
          return;
        }
        this.Backup();

        if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
        this.printViewportNameData2.FontName = value;
        ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
        if (null != xViewport)
        {
          xViewport.PrintViewportName.FontName = value;
          this.Database.SetRedrawLayout(this.LayoutID);
        }

        System.GC.KeepAlive(this);                                          //ガーベージコレクションに回収されることを抑止
      }
    }

    /// <summary>
    /// ビューポートネーム高さ
    /// </summary>
    public double ViewportNameSize
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, the size reads as 4. For example, assigning 4 before any other
        // option has been set leaves printViewportNameData2 null.
        if (null == xData) { return 4d; }

        return xData.Size;
      }
      set
      {
        if( this.ViewportNameSize != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Size = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.Size = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム　文字幅比
    /// </summary>
    public double ViewportNameFontRatio
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, the width ratio reads as 80.
        if (null == xData) { return 80d; }

        return xData.FontRatio;
      }
      set
      {
        if(ViewportNameFontRatio != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.FontRatio = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.FontRatio = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム太字
    /// </summary>
    public bool ViewportNameBold
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, bold reads as false, and so does italic below.
        if (null == xData) { return false; }

        return xData.Bold;
      }
      set
      {
        if(ViewportNameBold != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Bold = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if ( null != xViewport)
          {
            xViewport.PrintViewportName.Bold = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム斜体
    /// </summary>
    public bool ViewportNameItalic
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        if (null == xData) { return false; }

        return xData.Italic;
      }
      set
      {
        if(ViewportNameItalic != value )
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Italic = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.Italic = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム装飾
    /// </summary>
    public Primitives.Text.DecorationType ViewportNameDecoration
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        int decoration;
        // The stored Drawing decoration, or Underline when no data object exists, is converted to
        // the Primitives enum by member name through ToString and StringConvert.ToEnum. Both enums
        // therefore need a member of the same name.
        if (null == xData) { decoration = (int)ValleLia.Drawing.Text.DecorationType.Underline; }
        else{ decoration = (int)xData.Decoration; }

        Primitives.Text.DecorationType value =
          ValleLia.Math.StringConvert.ToEnum<Primitives.Text.DecorationType>(((ValleLia.Drawing.Text.DecorationType)decoration).ToString());

        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return value;
      }
      set
      {
        // The comparison goes through the getter's name conversion, so equal names count as equal
        // even though the two enum types differ.
        if (this.ViewportNameDecoration != value)
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          // The reverse conversion goes by name from the Primitives enum to the Drawing enum
          // before storing.
          this.printViewportNameData2.Decoration =
            ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.Text.DecorationType>(((ValleLia.Primitives.Text.DecorationType)value).ToString());
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            var xData = this.printViewportNameData2;
            // The database receives the already converted value read back from the data object,
            // not the Primitives value that was passed in.
            xViewport.PrintViewportName.Decoration = xData.Decoration;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }

    /// <summary>
    /// ビューポートネーム　文字余白
    /// </summary>
    public double ViewportNameMargin
    {
      get
      {
        ValleLia.Drawing.PrintViewportNameData xData = this.printViewportNameData2;
        // With no data object, the margin reads as 2.
        if (null == xData) { return 2d; }

        return xData.Margin;
      }
      set
      {
        if (this.ViewportNameMargin != value)
        {
          this.Backup();

          if (null == this.printViewportNameData2) { this.printViewportNameData2 = new ValleLia.Drawing.PrintViewportNameData(); }
          this.printViewportNameData2.Margin = value;
          ValleLia.Drawing.Viewport xViewport = this.Database.Viewports[this.ID];
          if (null != xViewport)
          {
            xViewport.PrintViewportName.Margin = value;
            this.Database.SetRedrawLayout(this.LayoutID);
          }

          System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        }
      }
    }
    #endregion

    #region メソッド
    /// <summary>
    /// 印刷非表示データを追加する
    /// </summary>
    /// <param name="ids"></param>
    public void AddHideEntities( UInt32Collection ids )
    {
      // Without a matching database viewport nothing is changed, because IsDraw below needs that
      // viewport to decide which ids are valid.
      ValleLia.Drawing.Viewport viewport = this.Database.Viewports[this.ID];
      if ( null == viewport)
      {
        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return;
      }

      if (null != ids)
      {
        // Both lists come from the getters as separate collections. The edits below stay local
        // until they are assigned back at the end.
        UInt32Collection hideids = this.HideEntityIDs;
        UInt32Collection showids = this.ShowEntityIDs;

        foreach( uint id in ids )
        {
          // Ids already hidden are skipped, which also drops duplicates within ids after the first
          // one has been added.
          if( hideids.Contains(id))
          {
            continue;
          }
          // Ids with no Entity, or with one that IsDraw says is not drawn in this viewport, are
          // left out of both lists.
          Entity entity = this.FindEntity(id) as Entity;
          if( null != entity)
          {
            // 不正エンティティ無視
            if (!entity.IsDraw(viewport))
            {
              continue;
            }
            hideids.Add(id);
            // Hiding an id removes it from the shown list, so no id ends up in both.
            showids.Remove(id);
          }
        }
        // Each assignment goes through its setter and runs its own equality check, UpdateMember,
        // Backup and database push. A list that did not change makes no backup.
        this.HideEntityIDs = hideids;
        this.ShowEntityIDs = showids;
      }
    }

    /// <summary>
    /// 非表示追加印刷エンティティをセットする
    /// </summary>
    /// <param name="hideIDs"></param>
    /// <param name="showIDs"></param>
    public void SetHideShowEntities( UInt32Collection hideIDs, UInt32Collection showIDs )
    {
      // Replaces both lists with filtered versions of the arguments and does nothing when the
      // database viewport is missing.
      ValleLia.Drawing.Viewport viewport = this.Database.Viewports[this.ID];
      if (null == viewport)
      {
        System.GC.KeepAlive(this);                                        //ガーベージコレクションに回収されることを抑止
        return;
      }

      // Null arguments become empty lists. Passing null for both clears both stored lists.
      if( hideIDs == null )
      {
        hideIDs = new UInt32Collection();
      }
      if( showIDs == null )
      {
        showIDs = new UInt32Collection();
      }

      // 切替時に初期化される依存エンティティあり
      UInt32Collection orgHideIDs = viewport.HideEntityIDs;
      UInt32Collection orgShowIDs = viewport.ShowEntityIDs;
      // The database viewport's own lists are cleared while the candidates are checked, so IsDraw
      // and IntersectsViewportClipBox see the viewport without the current hide and show lists
      // applied.
      viewport.HideEntityIDs = null;
      viewport.ShowEntityIDs = null;

      UInt32Collection newHideIDs = new UInt32Collection();
      UInt32Collection newShowIDs = new UInt32Collection();

      foreach (UInt32 id in hideIDs)
      {
        // Each hidden id is removed from the showIDs collection that was passed in, so the
        // caller's collection changes and no id is kept in both results.
        showIDs.Remove(id);

        // 描画対象エンティティを判断
        Entity entity = this.FindEntity(id) as Entity;
        // A hidden id is kept only if its Entity exists and is drawn in this viewport. Unknown ids
        // are dropped.
        if (entity != null && entity.IsDraw(viewport))
        {
          newHideIDs.Add(id);
        }
      }

      // ビューポートクリップで表示するエンティティを除く
      if (viewport.Clip != null)
      {
        // Shown ids are kept only while a clip is set, and only for entities whose geometry does
        // not intersect the clip box. With no clip, newShowIDs stays empty, so every shown id is
        // discarded.
        foreach (UInt32 id in showIDs)
        {
          Entity entity = this.FindEntity(id) as Entity;
          if (entity != null && !entity.IntersectsViewportClipBox(viewport))
          {
            newShowIDs.Add(id);
          }
        }
      }

      // 元に戻す
      viewport.HideEntityIDs = orgHideIDs;
      // The database lists are put back before the setters run. When a setter finds no change it
      // returns early and never pushes, so the restored lists keep the database in step with the
      // local fields.
      viewport.ShowEntityIDs = orgShowIDs;

      // The filtered lists go through the setters, which store them, back up, push them to the
      // database viewport and request the redraws.
      this.HideEntityIDs = newHideIDs;
      this.ShowEntityIDs = newShowIDs;
    }

    #endregion
  }
}
