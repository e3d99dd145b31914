/*
 * Saves a Viewport's settings to a DictionaryWriter and restores them from a DictionaryReader,
 * each value under a named string key. Both methods first hand off to the base entity, and Write
 * also calls UpdateMember before writing anything. Read and Write use the same key names and the
 * same prefixes for nested objects such as "LM." or "Clip.", so a change to a key on one side must
 * be made on the other. Optional parts (masks, ID lists, polygon clip) are written only when
 * non-null. Read turns a zero count or an empty container back into null, so empty and absent data
 * both load as null.
 */
using ValleLia.Drawing;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Entities.Drawing {

  public partial class Viewport : SystemEntity, ILinkExternalEntity {

    #region エンティティ処理

    #region 入力

    /// <summary>
    /// 読み込み
    /// </summary>
    /// <param name="reader"></param>
    public override void Read(DictionaryReader reader) {
      // The base entity's own keys are restored before any viewport key, matching Write, which
      // calls base.Write first.
      base.Read(reader);

      // ビューポート名：
      reader.ReadID("LayoutID", ref this.layoutID);
      reader.ReadString("Name", ref this.name);
      reader.ReadBoolean("DependOnLayout", ref this.dependOnLayout);

      // 範囲に付いて
      {
        // The four range values are read into locals and copied into range afterwards, because a
        // ref argument must be a variable. A member of range cannot be passed by ref if it is a
        // property.
        System.Single rx = 0;
        System.Single ry = 0;
        System.Single w = 0;
        System.Single h = 0;

        reader.ReadSingle("RangeX", ref rx);
        reader.ReadSingle("RangeY", ref ry);
        reader.ReadSingle("RangeWidth", ref w);
        reader.ReadSingle("RangeHeight", ref h);

        this.range.X = rx;
        this.range.Y = ry;
        this.range.Width = w;
        this.range.Height = h;
      }

      reader.ReadSingle("MarginLeft", ref this.marginLeft);
      reader.ReadSingle("MarginTop", ref this.marginTop);
      reader.ReadSingle("MarginRight", ref this.marginRight);
      reader.ReadSingle("MarginBottom", ref this.marginBottom);

      // The view's Elevation, Direction and Rotate are passed by ref, so they must be fields of a
      // field, not properties. Changing either to a property would stop this from compiling.
      reader.ReadDouble("Elevation", ref this.view.Elevation);
      reader.ReadDouble("Direction", ref this.view.Direction);
      reader.ReadDouble("Rotate", ref this.view.Rotate);

      reader.ReadDouble("Scale", ref this.scale);
      reader.ReadPoint("Offset", ref this.offset);
      // If ReadBoolean returns false for HasSavedOffset, savedOffset is copied from the offset
      // just read and no SavedOffset key is looked up. Otherwise savedOffset is read from its own
      // key.
      if (!reader.ReadBoolean("HasSavedOffset", ref this.hasSavedOffset)) {
        this.savedOffset = this.offset;
      } else {
        reader.ReadPoint("SavedOffset", ref this.savedOffset);
      }
      reader.ReadDouble("GridPitch", ref this.gridPitch);
      reader.ReadPoint("GridOrigin", ref this.gridOrigin);
      reader.ReadUInt32("HiddenLineNo", ref this.hiddenLineNo);
      reader.ReadString("ViewportNames", ref this.viewportNames);
      reader.ReadString("ReferenceViewportNames", ref this.referenceViewportNames);

      // The polygon clip is stored as a count plus one X/Y pair per vertex. For example, a count
      // of 3 reads PolygonClip.0.X through PolygonClip.2.Y. A count of zero or less sets
      // polygonClip to null rather than an empty array.
      System.Int32 clipCount = 0;
      reader.ReadInt32("PolygonClip.Count", ref clipCount);
      if (0 < clipCount) {
        this.polygonClip = new System.Drawing.PointF[clipCount];
        for (System.Int32 i = 0; i < clipCount; i++) {
          System.Single px = 0;
          System.Single py = 0;
          reader.ReadSingle($"PolygonClip.{i.ToString()}.X", ref px);
          reader.ReadSingle($"PolygonClip.{i.ToString()}.Y", ref py);
          this.polygonClip[i].X = px;
          this.polygonClip[i].Y = py;
        }
      } else {
        this.polygonClip = null;
      }

      // Each mask and design container is created only when it is null; an existing instance is
      // kept and passed to its Read. Whether that Read clears earlier contents depends on each
      // container's own Read.
      if (this.layerMask == null) {
        this.layerMask = new Mask();
      }
      if (this.externalLayerMask == null) {
        this.externalLayerMask = new ExternalMask();
      }
      if (this.externalGroupMask == null) {
        this.externalGroupMask = new Mask();
      }
      if (this.layerPrintDesigns == null) {
        this.layerPrintDesigns = new PrintDesigns();
      }
      if (this.externalLayerPrintDesigns == null) {
        this.externalLayerPrintDesigns = new ExternalPrintDesigns();
      }
      if (this.floorMask == null) {
        this.floorMask = new FloorMask();
      }
      if (this.externalFloorMask == null) {
        this.externalFloorMask = new ExternalFloorMask();
      }
      if (this.externalGroupFloorMask == null) {
        this.externalGroupFloorMask = new FloorMask();
      }
      if (this.externalDoubleSingleStatus == null) {
        this.externalDoubleSingleStatus = new ExternalDoubleSingleStatus();
      }
      if (this.externalArchiBaseLineSettings == null) {
        this.externalArchiBaseLineSettings = new ExternalArchiBaseLineSettings();
      }

      // These prefixes must match the ones Write uses for the same containers, or a saved
      // container would load empty.
      this.layerMask.Read(reader, "LM.");
      this.externalLayerMask.Read(reader, "ELM.");
      this.externalGroupMask.Read(reader, "EGLM.");
      this.layerPrintDesigns.Read(reader, "LPD.");
      this.externalLayerPrintDesigns.Read(reader, "ELPD.");
      this.floorMask.Read(reader, "FM.");
      this.externalFloorMask.Read(reader, "EFM.");
      this.externalGroupFloorMask.Read(reader, "EGFM.");
      this.externalDoubleSingleStatus.Read(reader, "EDSS.");
      this.externalArchiBaseLineSettings.Read(reader, "EABLS.");

      // Containers left empty after reading are set to null, so the rest of the class sees null
      // rather than an empty container. Write skips null containers, so an empty container
      // round-trips as null.
      if (this.layerMask.Count <= 0) {
        this.layerMask = null;
      }
      if (this.externalLayerMask.Count <= 0) {
        this.externalLayerMask = null;
      }
      if (this.externalGroupMask.Count <= 0) {
        this.externalGroupMask = null;
      }
      if (this.layerPrintDesigns.Count <= 0) {
        this.layerPrintDesigns = null;
      }
      if (this.externalLayerPrintDesigns.Count <= 0) {
        this.externalLayerPrintDesigns = null;
      }
      if (this.floorMask.Count <= 0) {
        this.floorMask = null;
      }
      if (this.externalFloorMask.Count <= 0) {
        this.externalFloorMask = null;
      }
      if (this.externalGroupFloorMask.Count <= 0) {
        this.externalGroupFloorMask = null;
      }
      if (this.externalDoubleSingleStatus.Count <= 0) {
        this.externalDoubleSingleStatus = null;
      }
      if (this.externalArchiBaseLineSettings.Count <= 0) {
        this.externalArchiBaseLineSettings = null;
      }

      // クリップ
      {
        // The Clip flag decides whether a ViewportClip exists. The new instance is stored in
        // this.clip before its keys under "Clip." are read into it.
        System.Boolean te = false;
        reader.ReadBoolean("Clip", ref te);
        if (te) {
          ViewportClip vc = new ViewportClip();
          this.clip = vc;
          vc.Read(reader, "Clip.");
        } else {
          this.clip = null;
        }
      }

      // 非表示図形ＩＤ
      System.String hekey = "HE.";
      // Hidden entity IDs are stored as HE.Count followed by HE.0, HE.1 and so on; "HE." + i
      // appends the number in decimal. A count of 2 reads HE.0 and HE.1. A count of zero or less
      // leaves hideEntityIDs null.
      System.Int32 heCount = 0;
      reader.ReadInt32(hekey + "Count", ref heCount);
      if (0 < heCount) {
        this.hideEntityIDs = new UInt32Collection();
        for (System.Int32 i = 0; i < heCount; i++) {
          System.UInt32 heStr = 0;
          reader.ReadID(hekey + i, ref heStr);
          this.hideEntityIDs.Add(heStr);
        }
      } else {
        this.hideEntityIDs = null;
      }

      //--- 部分的に表示。
      // 表示図形ＩＤ
      System.String sekey = "SE.";
      // Shown entity IDs use the same layout under the "SE." prefix, and a non-positive count
      // leaves showEntityIDs null.
      System.Int32 seCount = 0;
      reader.ReadInt32(sekey + "Count", ref seCount);
      if (0 < seCount) {
        this.showEntityIDs = new UInt32Collection();
        for (System.Int32 i = 0; i < seCount; i++) {
          System.UInt32 seStr = 0;
          reader.ReadID(sekey + i, ref seStr);
          this.showEntityIDs.Add(seStr);
        }
      } else {
        this.showEntityIDs = null;
      }

      // 外部非表示図形ＩＤ
      {
        // External hidden IDs are 64-bit values read with ReadUInt64 into an EntityKeySet. Write
        // stores each element's FullID under the same HEE.n keys, so a value read here is what the
        // saved key's FullID was.
        System.String he2key = "HEE.";
        System.Int32 he2Count = 0;
        reader.ReadInt32(he2key + "Count", ref he2Count);
        if (0 < he2Count) {
          this.hideExternalEntityIDs = new EntityKeySet();
          for (System.Int32 i = 0; i < he2Count; i++) {
            System.UInt64 he2str = 0;
            reader.ReadUInt64(he2key + i, ref he2str);
            this.hideExternalEntityIDs.Add(he2str);
          }
        } else {
          this.hideExternalEntityIDs = null;
        }
      }

      // 外部表示図形ＩＤ
      {
        // External shown IDs use the same 64-bit layout under the "SEE." prefix; a non-positive
        // count leaves the set null.
        System.String se2key = "SEE.";
        System.Int32 se2Count = 0;
        reader.ReadInt32(se2key + "Count", ref se2Count);
        if (0 < se2Count) {
          this.showExternalEntityIDs = new EntityKeySet();
          for (System.Int32 i = 0; i < se2Count; i++) {
            System.UInt64 he2str = 0;
            reader.ReadUInt64(se2key + i, ref he2str);
            this.showExternalEntityIDs.Add(he2str);
          }
        } else {
          this.showExternalEntityIDs = null;
        }
      }

      // 断面図マークＩＤ
      {
        // Section view mark IDs follow the 32-bit ID list layout under the "SectionViewMark."
        // prefix, with SectionViewMark.Count and then SectionViewMark.0 and onward.
        System.String smkey = "SectionViewMark.";
        System.Int32 smCount = 0;
        reader.ReadInt32(smkey + "Count", ref smCount);
        if (0 < smCount) {
          this.sectionViewMarkIDs = new UInt32Collection();
          for (System.Int32 i = 0; i < smCount; i++) {
            System.UInt32 smStr = 0;
            reader.ReadID(smkey + i, ref smStr);
            this.sectionViewMarkIDs.Add(smStr);
          }
        } else {
          this.sectionViewMarkIDs = null;
        }
      }

      reader.ReadDouble("PointReviseBaseAngle", ref this.pointReviseBaseAngle);

      // the last lock info
      reader.ReadDouble("LastLockScale", ref this.lastLockScale);
      // lastLockView's parts are passed by ref like view's, so they too must stay fields.
      reader.ReadDouble("LastLockViewElevation", ref this.lastLockView.Elevation);
      reader.ReadDouble("LastLockViewDirection", ref this.lastLockView.Direction);
      reader.ReadDouble("LastLockViewRotate", ref this.lastLockView.Rotate);
      reader.ReadPoint("LastLockCenter", ref this.lastLockCenter);

      reader.ReadInt32("SortNo", ref this.sortNo);
      reader.ReadEnum<Viewport.Alignment>("BaseAlignment", ref this.baseAlignment);

      {
        // One byte holds eight flags, lowest bit first: grid, grid pitch paper mode, plan base
        // point, architecture base line, floor height line, lock, non-background, and point revise
        // on paper. For example, 0x25 sets grid, plan base point and lock and clears the rest. Bit
        // 7 needs no mask, because shifting a byte right by 7 leaves only that bit.
        System.Byte bits = 0;
        reader.ReadByte("Bits", ref bits);
        this.enabledGrid = ((bits & 0x01) != 0);
        this.gridPitchPaperMode = (((bits & 0x02) >> 1) != 0);
        this.enabledPlanBasePoint = (((bits & 0x04) >> 2) != 0);
        this.enabledArchitectureBaseLine = (((bits & 0x08) >> 3) != 0);
        this.enabledFloorHeightLine = (((bits & 0x10) >> 4) != 0);
        this.@lock = (((bits & 0x20) >> 5) != 0);
        this.nonBackground = (((bits & 0x40) >> 6) != 0);
        this.pointReviseOnPaper = ((bits >> 7) != 0);
      }

      {
        System.Byte bits = 0;
        reader.ReadByte("Bits2", ref bits);
        // Only bit 0 of Bits2 is used; Write sets no other bit.
        this.autoHiddenLine = ((bits & 0x01) != 0);
      }
      // Unlike the containers above, autoHiddenLineSettings is created if missing and kept even
      // when nothing was read into it.
      if (this.autoHiddenLineSettings == null) {
        this.autoHiddenLineSettings = new AutoHiddenLineSettings();
      }
      this.autoHiddenLineSettings.Read(reader, "AHLS.");

      reader.ReadBoolean("FramePrint", ref this.enablePrint);
      reader.ReadInt16("FramePenColor", ref this.framePenColor);
      reader.ReadInt16("FramePenWidth", ref this.framePenWidth);
      reader.ReadInt16("FramePenPattern", ref this.framePenPattern);
      // A new PrintViewportNameData replaces the previous one on every Read. The first field is
      // filled through the local and the rest through printViewportNameData2, but both refer to
      // the same object. Its members are passed by ref, so they must be fields.
      var printViewportNameData = new ValleLia.Drawing.PrintViewportNameData();
      this.printViewportNameData2 = printViewportNameData;
      reader.ReadBoolean("EnableViewportNamePrint", ref printViewportNameData.Enable);
      reader.ReadEnum<ValleLia.Drawing.ViewportNamePrintType>("ViewportNamePrint", ref this.printViewportNameData2.PrintType);
      reader.ReadEnum<ValleLia.Drawing.Text.Alignment>("ViewportNamePosition", ref this.printViewportNameData2.Position);
      reader.ReadInt16("ViewportNameColor", ref this.printViewportNameData2.Color);
      reader.ReadString("ViewportNameFontName", ref this.printViewportNameData2.FontName);
      reader.ReadDouble("ViewportNameSize", ref this.printViewportNameData2.Size);
      reader.ReadDouble("ViewportNameFontRatio", ref this.printViewportNameData2.FontRatio);
      reader.ReadBoolean("ViewportNameBold", ref this.printViewportNameData2.Bold);
      reader.ReadBoolean("ViewportNameItalic", ref this.printViewportNameData2.Italic);
      reader.ReadEnum<ValleLia.Drawing.Text.DecorationType>("ViewportNameDecoration", ref this.printViewportNameData2.Decoration);
      reader.ReadDouble("ViewportNameMargin", ref this.printViewportNameData2.Margin);

      // 中抜き範囲
      {
        // hollowRangeList is always rebuilt as a new list, even when the count is zero. Empty
        // rectangles are skipped, so fewer entries can load than were saved. For example, a saved
        // entry with Width 0 and Height 5 is dropped.
        System.Int32 cnt = 0;
        reader.ReadInt32("HollowRanges.Count", ref cnt);
        this.hollowRangeList = new List<System.Drawing.RectangleF>();
        for (System.Int32 i = 0; i < cnt; i++) {
          System.Single x = 0f;
          System.Single y = 0f;
          System.Single w = 0f;
          System.Single h = 0f;
          System.String key = System.String.Format("HollowRanges.{0}.", i);
          reader.ReadSingle(key + "X", ref x);
          reader.ReadSingle(key + "Y", ref y);
          reader.ReadSingle(key + "Width", ref w);
          reader.ReadSingle(key + "Height", ref h);
          var prevRange = new System.Drawing.RectangleF(x, y, w, h);
          if (!prevRange.IsEmpty) {
            this.hollowRangeList.Add(prevRange);
          }
        }
      }

      // Keeps this instance reachable until the end of Read.
      System.GC.KeepAlive(this);
    }

    #endregion 入力

    #region 出力

    /// <summary>
    /// 書き込み
    /// </summary>
    /// <param name="writer"></param>
    public override void Write(DictionaryWriter writer) {
      base.Write(writer);

      // UpdateMember runs before any viewport key is written, so the values below reflect whatever
      // it updates.
      this.UpdateMember();

      // ビューポート名：
      writer.WriteID("LayoutID", this.layoutID);
      writer.WriteString("Name", this.name);
      writer.WriteBoolean("DependOnLayout", this.dependOnLayout);

      // Width and height are written in a different order than Read reads them, but each is paired
      // with Read by its key name.
      writer.WriteSingle("RangeX", this.range.X);
      writer.WriteSingle("RangeY", this.range.Y);
      writer.WriteSingle("RangeHeight", this.range.Height);
      writer.WriteSingle("RangeWidth", this.range.Width);

      writer.WriteSingle("MarginLeft", this.marginLeft);
      writer.WriteSingle("MarginTop", this.marginTop);
      writer.WriteSingle("MarginRight", this.marginRight);
      writer.WriteSingle("MarginBottom", this.marginBottom);

      writer.WriteDouble("Elevation", this.view.Elevation);
      writer.WriteDouble("Direction", this.view.Direction);
      writer.WriteDouble("Rotate", this.view.Rotate);

      writer.WriteDouble("Scale", this.scale);
      writer.WritePoint("Offset", this.offset);
      // HasSavedOffset and SavedOffset are always written, even when hasSavedOffset is false.
      writer.WriteBoolean("HasSavedOffset", this.hasSavedOffset);
      writer.WritePoint("SavedOffset", this.savedOffset);
      writer.WriteDouble("GridPitch", this.gridPitch);
      writer.WritePoint("GridOrigin", this.gridOrigin);
      writer.WriteUInt32("HiddenLineNo", this.hiddenLineNo);
      writer.WriteString("ViewportNames", this.viewportNames);
      writer.WriteString("ReferenceViewportNames", this.referenceViewportNames);
      // When polygonClip is null, no PolygonClip keys are written at all, and Read then turns the
      // missing or zero count into null.
      if (this.polygonClip != null) {
        writer.WriteInt32("PolygonClip.Count", this.polygonClip.Length);
        for (System.Int32 i = 0; i < this.polygonClip.Length; i++) {
          writer.WriteSingle($"PolygonClip.{i.ToString()}.X", this.polygonClip[i].X);
          writer.WriteSingle($"PolygonClip.{i.ToString()}.Y", this.polygonClip[i].Y);
        }
      }

      {
        // Each container is copied to a local and written only when non-null. A null container
        // leaves no keys, so Read ends up with an empty container, which it turns into null.
        var m = this.layerMask;
        if (m != null) {
          m.Write(writer, "LM.");
        }
      }
      {
        var m = this.externalLayerMask;
        if (m != null) {
          m.Write(writer, "ELM.");
        }
      }
      {
        var m = this.externalGroupMask;
        if (m != null) {
          m.Write(writer, "EGLM.");
        }
      }
      {
        var m = this.layerPrintDesigns;
        if (m != null) {
          m.Write(writer, "LPD.");
        }
      }
      {
        var m = this.externalLayerPrintDesigns;
        if (m != null) {
          m.Write(writer, "ELPD.");
        }
      }
      {
        var m = this.floorMask;
        if (m != null) {
          m.Write(writer, "FM.");
        }
      }
      {
        var m = this.externalFloorMask;
        if (m != null) {
          m.Write(writer, "EFM.");
        }
      }
      {
        var m = this.externalGroupFloorMask;
        if (m != null) {
          m.Write(writer, "EGFM.");
        }
      }
      {
        var m = this.externalDoubleSingleStatus;
        if (m != null) {
          m.Write(writer, "EDSS.");
        }
      }
      {
        var abls = this.externalArchiBaseLineSettings;
        if (abls != null) {
          abls.Write(writer, "EABLS.");
        }
      }

      // The Clip flag is always written, so Read can tell whether a ViewportClip follows under
      // "Clip.".
      if (this.clip != null) {
        writer.WriteBoolean("Clip", true);
        this.clip.Write(writer, "Clip.");
      } else {
        writer.WriteBoolean("Clip", false);
      }

      {
        // The null test uses the local copy, while the loop enumerates the field again. The
        // counter j gives consecutive keys HE.0, HE.1 and so on, matching the indices Read expects
        // up to HE.Count.
        UInt32Collection hideEntityIDs = this.hideEntityIDs;
        if (hideEntityIDs != null) {
          string key = "HE.";
          writer.WriteInt32(key + "Count", hideEntityIDs.Count);
          System.Int32 j = 0;
          foreach (System.UInt32 id in this.hideEntityIDs) {
            writer.WriteID(key + j, id);
            j++;
          }
        }
      }

      {
        UInt32Collection showEntityIDs = this.showEntityIDs;
        if (showEntityIDs != null) {
          string key = "SE.";
          writer.WriteInt32(key + "Count", showEntityIDs.Count);
          System.Int32 j = 0;
          foreach (System.UInt32 id in this.showEntityIDs) {
            writer.WriteID(key + j, id);
            j++;
          }
        }
      }

      {
        // External IDs are written as each key's 64-bit FullID, which Read adds back to an
        // EntityKeySet as a UInt64.
        EntityKeySet hideExternalEntityIDs = this.hideExternalEntityIDs;
        if (hideExternalEntityIDs != null) {
          string key = "HEE.";
          writer.WriteInt32(key + "Count", hideExternalEntityIDs.Count);
          System.Int32 j = 0;
          foreach (var eKey in this.hideExternalEntityIDs) {
            writer.WriteUInt64(key + j, eKey.FullID);
            j++;
          }
        }
      }

      {
        EntityKeySet showExternalEntityIDs = this.showExternalEntityIDs;
        if (showExternalEntityIDs != null) {
          string key = "SEE.";
          writer.WriteInt32(key + "Count", showExternalEntityIDs.Count);
          System.Int32 j = 0;
          foreach (var eKey in showExternalEntityIDs) {
            writer.WriteUInt64(key + j, eKey.FullID);
            j++;
          }
        }
      }

      {
        UInt32Collection sectionViewMarkIDs = this.sectionViewMarkIDs;
        if (sectionViewMarkIDs != null) {
          string key = "SectionViewMark.";
          writer.WriteInt32(key + "Count", sectionViewMarkIDs.Count);
          System.Int32 j = 0;
          foreach (System.UInt32 id in this.sectionViewMarkIDs) {
            writer.WriteID(key + j, id);
            j++;
          }
        }
      }

      writer.WriteDouble("PointReviseBaseAngle", this.pointReviseBaseAngle);

      // the information of the last lock
      writer.WriteDouble("LastLockScale", this.lastLockScale);
      writer.WriteDouble("LastLockViewElevation", this.lastLockView.Elevation);
      writer.WriteDouble("LastLockViewDirection", this.lastLockView.Direction);
      writer.WriteDouble("LastLockViewRotate", this.lastLockView.Rotate);
      writer.WritePoint("LastLockCenter", this.lastLockCenter);

      writer.WriteInt32("SortNo", this.sortNo);

      writer.WriteEnum<Viewport.Alignment>("BaseAlignment", this.baseAlignment);

      // The flags are packed with the bit layout Read unpacks: 0x01 for grid up to 0x80 for point
      // revise on paper. For example, grid plus lock gives 0x21.
      System.Byte bits = 0;
      bits = (this.enabledGrid ? (System.Byte)0x01 : (System.Byte)0x00);
      if (this.gridPitchPaperMode) {
        bits |= 0x02;
      }
      if (this.enabledPlanBasePoint) {
        bits |= 0x04;
      }
      if (this.enabledArchitectureBaseLine) {
        bits |= 0x08;
      }
      if (this.enabledFloorHeightLine) {
        bits |= 0x10;
      }
      if (this.@lock) {
        bits |= 0x20;
      }
      if (this.nonBackground) {
        bits |= 0x40;
      }
      if (this.pointReviseOnPaper) {
        bits |= 0x80;
      }
      writer.WriteByte("Bits", bits);

      System.Byte bits2 = 0;
      // Only autoHiddenLine is stored in Bits2, as bit 0.
      bits2 = (this.autoHiddenLine ? (System.Byte)0x01 : (System.Byte)0x00);
      writer.WriteByte("Bits2", bits2);

      // AHLS keys are written only when the settings are non-null. Read still creates an instance
      // in either case.
      var ahls = this.autoHiddenLineSettings;
      if (ahls != null) {
        ahls.Write(writer, "AHLS.");
      }

      writer.WriteBoolean("FramePrint", this.enablePrint);
      writer.WriteInt16("FramePenColor", this.framePenColor);
      writer.WriteInt16("FramePenWidth", this.framePenWidth);
      writer.WriteInt16("FramePenPattern", this.framePenPattern);
      // A default PrintViewportNameData stands in when the field is null, so every viewport-name
      // key is always written.
      var pvnd = this.printViewportNameData2 ?? new ValleLia.Drawing.PrintViewportNameData();
      writer.WriteBoolean("EnableViewportNamePrint", pvnd.Enable);
      writer.WriteEnum<ValleLia.Drawing.ViewportNamePrintType>("ViewportNamePrint", pvnd.PrintType);
      writer.WriteEnum<ValleLia.Drawing.Text.Alignment>("ViewportNamePosition", pvnd.Position);
      writer.WriteInt16("ViewportNameColor", pvnd.Color);
      writer.WriteString("ViewportNameFontName", pvnd.FontName);
      writer.WriteDouble("ViewportNameSize", pvnd.Size);
      writer.WriteDouble("ViewportNameFontRatio", pvnd.FontRatio);
      writer.WriteBoolean("ViewportNameBold", pvnd.Bold);
      writer.WriteBoolean("ViewportNameItalic", pvnd.Italic);
      writer.WriteEnum<ValleLia.Drawing.Text.DecorationType>("ViewportNameDecoration", pvnd.Decoration);
      writer.WriteDouble("ViewportNameMargin", pvnd.Margin);

      // 中抜き範囲
      var cnt = this.hollowRangeList?.Count ?? 0;
      writer.WriteInt32("HollowRanges.Count", cnt);
      for (System.Int32 i = 0; i < cnt; i++) {
        var hr = this.hollowRangeList[i];
        var key = System.String.Format("HollowRanges.{0}.", i);
        writer.WriteSingle(key + "X", hr.X);
        writer.WriteSingle(key + "Y", hr.Y);
        writer.WriteSingle(key + "Width", hr.Width);
        writer.WriteSingle(key + "Height", hr.Height);
      }

      // Keeps this instance reachable until the end of Write.
      System.GC.KeepAlive(this);
    }

    #endregion 出力

    #endregion エンティティ処理
  }

}
