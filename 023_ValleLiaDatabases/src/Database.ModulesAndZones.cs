/*
 * Manages a drawing database's links to other drawings and summarizes its contents. It loads a
 * frame reference drawing as a separate Database, downloading it from cloud storage first when
 * needed. It builds group and module lookups, including modules from external reference databases.
 * It computes drawing extents, both as viewport rectangles and as 3D boxes. It also keeps zone
 * ordering and a cached zone list for each category. Most walks cover entities.Values and then
 * externalReferenceDatabases, but references are only visited when externalID is 0, and each
 * reference pass is bracketed by viewport.BeginExternal/EndExternal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Collections.Specialized;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Web.CloudStorage;
using Point = ValleLia.Math.Point;

using PointF = System.Drawing.PointF;
using StringCollection = ValleLia.Tools.StringCollection;
namespace ValleLia.Databases
{
  public partial class Database
  {
    /// <summary>フレーム参照に使用する図面のデータベースを読み込む</summary>
    /// <returns>成功した true：失敗した false</returns>
    public bool ReloadFrameExternalReferenceDatabases()
    {
      //一旦クリア
      ClearFrameExternalReferenceDatabases();

      //フレーム参照の対象図面名が空だった場合は処理終了
      if (string.IsNullOrEmpty(frameExternalReferenceSetting.FileName))
      {
        // An empty frame file name means no frame drawing is configured, so this counts as success
        // with the frame database already cleared above.
        GC.KeepAlive(this);
        return true;
      }

      // ret becomes true only when a file exists at filePath and Load accepts it; any other
      // outcome leaves frameExternalReferenceDatabase null from the clear above.
      bool ret = false;

      //ファイルパスをセットする
      //フレーム参照の対象図面名
      string filePath = frameExternalReferenceSetting.FileName;

      // クラウドストレージ上にある場合 ※1
      if (frameExternalReferenceSetting.IsCloudStorageFile)
      {
        // When the setting is a cloud file, filePath is replaced by the path DownloadFile returns,
        // so the File.Exists test below checks the downloaded copy rather than the stored name.
        IFile entry = null;

        // フレーム参照の対象図面をクラウドストレージの識別子で探す
        if (!string.IsNullOrEmpty(frameExternalReferenceSetting.CloudStorageIdentifier))
        {
          entry = null;
          // The identifier lookup passes true and reports the matched entry through the out
          // argument; when an entry comes back, its name replaces the stored FileName.
          filePath = document.CloudStorageFileManager.DownloadFile(frameExternalReferenceSetting.CloudStorageService, frameExternalReferenceSetting.CloudStorageIdentifier, true, out entry);
          if (entry != null)
          {
            // This updated name is the one passed to Load below, so the loaded database takes the
            // entry's current name.
            frameExternalReferenceSetting.FileName = entry.Name;
          }
        }
        // 旧仕様のため上記で取得出来ない場合は図面名で探す ※1
        else
        {
          // Without an identifier, the stored file name itself is the lookup key, with false as
          // the third argument and no entry returned.
          filePath = document.CloudStorageFileManager.DownloadFile(frameExternalReferenceSetting.CloudStorageService, frameExternalReferenceSetting.FileName, false);
        }
      }



      // A download that yields no existing file skips loading entirely and the method returns
      // false.
      if (File.Exists(filePath))
      {
        // The new Database gets this database as its second constructor argument and is kept as
        // the frame database only if Load returns true; otherwise it is dropped.
        Database db = new Database(uint.MaxValue, this);
        if (db.Load(filePath, frameExternalReferenceSetting.FileName, frameExternalReferenceSetting.CloudStorageService, true, BatchOpenType.None))
        {
          frameExternalReferenceDatabase = db;
          ret = true;
        }
      }
      return ret;
    }

    /// <summary>フレーム参照の対象図面データベースを解放</summary>
    /// <returns>なし</returns>
    public void ClearFrameExternalReferenceDatabases()
    {
      // Reads the field into a local, closes that database, then nulls the field, so a second call
      // does nothing.
      Database db = frameExternalReferenceDatabase;
      if (db != null)
      {
        db.Close();
        frameExternalReferenceDatabase = null;
      }
    }

    /// <summary>フレーム参照の配置設定を設定する</summary>
    /// <returns>なし</returns>
    public void SetFrameExternalReferenceSetting(FrameExternalReferenceSetting ferSetting, bool reload)
    {
      // Copies into the existing setting object rather than replacing it, then writes it to
      // settings. The draw update at the end runs whether or not the frame drawing is reloaded.
      frameExternalReferenceSetting.Copy(ferSetting);
      frameExternalReferenceSetting.Save(settings, null, null);
      if (reload)
        ReloadFrameExternalReferenceDatabases();
      SetDirtyForFrameExternalReference(reload);
      SetUpdateDrawEntity();
    }

    /// <summary>
    /// フレーム参照の配置設定を追加する (another drawing's, merged into this one): without a frame
    /// file of its own this drawing takes the whole setting; otherwise the added layouts join its own.
    /// </summary>
    public void AddFrameExternalReferenceSetting(FrameExternalReferenceSetting ferSetting)
    {
      if (string.IsNullOrEmpty(frameExternalReferenceSetting.FileName))
      {
        SetFrameExternalReferenceSetting(ferSetting, true);
        return;
      }
      // Each layout of the added setting goes through SetReferenceLayout under its own layout ID;
      // the frame file is unchanged, so nothing is reloaded and the dirty flag is set with false.
      foreach (KeyValuePair<uint, FrameExternalReferenceSetting.ReferenceLayout> pair in ferSetting.ReferenceLayouts)
        frameExternalReferenceSetting.SetReferenceLayout(pair.Key, pair.Value);
      frameExternalReferenceSetting.Save(settings, null, null);
      SetDirtyForFrameExternalReference(false);
    }

    /// <summary>フレーム参照の配置設定の配置情報のみを設定する</summary>
    /// <returns>なし</returns>
    public void SetFrameExternalReferenceLayout(uint layoutID, FrameExternalReferenceSetting.ReferenceLayout referenceLayout)
    {
      // Only the layout is changed here; unlike the two methods above, nothing is written back to
      // settings and no draw update is requested.
      frameExternalReferenceSetting.SetReferenceLayout(layoutID, referenceLayout);
      SetDirtyForFrameExternalReference(false);
    }

    #region グループ

    /// <summary>グループDictionaryを取得する</summary>
    /// <returns>グループDictionary</returns>
    public DbEntitiesDictionary GetGroupDictionary()
    {
      // Entities whose group ID is 0 are left out, and several entities can share one group ID as
      // the key.
      DbEntitiesDictionary groupDictionary = new DbEntitiesDictionary();
      foreach (DbEntity dbEntity in entities.Values)
      {
        uint groupID = dbEntity.GetGroupID();
        if (groupID != 0)
          groupDictionary.Add(groupID, dbEntity);
      }
      GC.KeepAlive(this);
      return groupDictionary;
    }
    #endregion

    #region 構成要素

    /// <summary>構成要素Dictionaryを取得する</summary>
    /// <returns>構成要素Dictionary</returns>
    public DbEntitiesDictionary GetModuleDictionary()
    {
      // Keyed by module ID; GetModuleMap below maps the other way, from entity id to module ID.
      DbEntitiesDictionary moduleDictionary = new DbEntitiesDictionary();
      foreach (DbEntity dbEntity in entities.Values)
      {
        if (dbEntity.IsModule)
          moduleDictionary.Add(dbEntity.ModuleID, dbEntity);
      }
      GC.KeepAlive(this);
      return moduleDictionary;
    }

    /// <summary>構成要素Mapを取得する</summary>
    /// <returns>構成要素Map</returns>
    public UInt32Map GetModuleMap()
    {
      // Each module entity adds one pair, entity id → ModuleID, and non-module entities are
      // skipped.
      UInt32Map moduleMap = new UInt32Map();
      foreach (DbEntity dbEntity in entities.Values)
      {
        if (dbEntity.IsModule)
        {
          uint id = dbEntity.id;
          moduleMap.Add(id, dbEntity.ModuleID);
        }
      }
      GC.KeepAlive(this);
      return moduleMap;
    }

    /// <summary>外部参照内の構成要素も含む、対象図面データの要素IDとUInt32Collection(構成要素Map) のMap を取得する</summary>
    /// <returns>外部参照内の構成要素も含む、対象図面データの要素IDとUInt32Collection(構成要素Map)</returns>
    public Dictionary<uint, UInt32Map> GetModuleMapWithExternal()
    {
      // Key 0 holds this database's own modules and every other key is a reference database's
      // externalID. Empty maps are never added, so a missing key means no modules. For example,
      // modules in the main drawing plus one reference with modules and one without give two keys.
      Dictionary<uint, UInt32Map> externalModuleMap = new Dictionary<uint, UInt32Map>();

      UInt32Map moduleMap = GetModuleMap();
      if (moduleMap.Count > 0)
        externalModuleMap.Add(0, moduleMap);

      // 参照軸の処理
      foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
      {
        UInt32Map _moduleMap = item.Database.GetModuleMap();

        // 中身があれば格納（なければ要素が存在しないので意味ない）
        if (_moduleMap.Count > 0)
        {
          uint externalID = item.Database.externalID;
          externalModuleMap.Add(externalID, _moduleMap);
        }
      }
      GC.KeepAlive(this);
      return externalModuleMap;
    }

    #endregion

    /// <summary>描画範囲を取得する</summary>
    /// <param name="viewport">描画範囲に対象のビューポート</param>
    /// <param name="external">外部参照も含むかどうか、true：含む／false：含まない</param>
    /// <returns>ビューポート描画範囲の矩形</returns>
    public RectangleF GetDrawRange(Viewport viewport, bool external)
    {
      // The seed has width and height -1, so when nothing qualifies the result fails the
      // Width/Height >= 0 test that callers apply. isNotSet lets the first valid range replace the
      // seed rather than be unioned with its (0,0) corner.
      RectangleF drawRange = new RectangleF(0f, 0f, -1f, -1f);
      bool isNotSet = true;

      // The viewport mode is set before any entity is asked for its range.
      viewport.CreateDrawEntityMode = CreateDrawEntityMode.Execute;

      //本体
      foreach (DbEntity dbEntity in entities.Values)
      {
        // Entities flagged NotFit are drawn but never widen the extent.
        if (dbEntity.IsDraw(viewport) && !dbEntity.NotFit)
        {
          //描画範囲を求める(id1319 参照軸拡張対応)
          RectangleF entityRange = dbEntity.GetDrawRange(viewport);

          //有効な範囲だった場合のみ処理する ※不正な範囲は、有効範囲にならない
          // Empty プロパティが true かどうかを調べることができます。true の場合は、Location は Point.Empty に設定され、
          // Width と Height は 0 に設定されます。
          if (entityRange.Width >= 0 && entityRange.Height >= 0)
          {
            // The first valid range becomes the result and later ones are unioned in, so a single
            // entity at (10,10,5,5) yields exactly that rectangle.
            if (isNotSet)
            {
              drawRange = entityRange;
              isNotSet = false;
            }
            else
            {
              drawRange = RectangleF.Union(drawRange, entityRange);
            }
          }
        }
      }

      //外部参照
      if (external)
      {
        // Only the root database (externalID 0) adds its references; each reference is asked with
        // external=false so nothing nested is added twice.
        if (externalID == 0)
        {
          //外部参照
          foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
          {
            //外部参照自体(再帰呼対象)は、参照軸で処理するので、ここでは第2引数にtrueは指定しない
            RectangleF _drawRange = item.Database.GetDrawRange(viewport, false);

            Matrix paperMatrix = viewport.ToPaperMatrix;
            // The reference's base point is taken into paper space and scaled, and the reference's
            // whole range is shifted by that amount.
            PointF pt = (PointF)(item.SettingItem.BasePoint * paperMatrix * viewport.Scale);
            _drawRange.Offset(pt.X, pt.Y);

            // The validity test comes after the shift; an offset changes only X and Y, so an
            // invalid reference range stays invalid and is skipped.
            if (_drawRange.Width >= 0 && _drawRange.Height >= 0)
            {
              if (isNotSet)
              {
                drawRange = _drawRange;
                isNotSet = false;
              }
              else
              {
                drawRange = RectangleF.Union(drawRange, _drawRange);
              }
            }
          }
        }
      }
      GC.KeepAlive(this);
      return drawRange;
    }

    ///<summary>すべてのDbEntityの、表示情報を取得する</summary> 
    ///<param name="viewport">ビューポート</param>
    ///<param name="clipRange">描画範囲</param>
    ///<returns></returns>
    public UInt32Collection GetDrawEntityIDs(Viewport viewport, RectangleF clipRange)
    {
      // Collects ids of drawn entities whose valid range intersects the caller's clipRange.
      // External references are not searched here.
      UInt32Collection ids = new UInt32Collection();

      viewport.CreateDrawEntityMode = CreateDrawEntityMode.Execute;

      foreach (DbEntity dbEntity in entities.Values)
      {
        if (dbEntity.IsDraw(viewport))
        {
          //描画範囲を求める
          RectangleF entityRange = dbEntity.GetDrawRange(viewport);

          //対象のdbEntityが描画範囲内に入っているかどうかをチェックする
          if (entityRange.Width >= 0 && entityRange.Height >= 0 && clipRange.IntersectsWith(entityRange))
            ids.Add(dbEntity.id);
        }
      }
      GC.KeepAlive(this);
      return ids;
    }

    ///<summary>すべてのDbEntityの、表示情報を、クリッピング範囲の制限なしで取得する。</summary>
    ///<param name="viewport">動作対象の図面ビュー</param>
    ///<param name="ids">本体の要素ID一覧</param>
    ///<param name="externalIDs">外部参照の図面ID、要素IDを格納するDictionary</param>
    public void GetDrawEntityIDsWithoutClip(Viewport viewport, UInt32Collection ids, UInt32CollectionDictionary externalIDs)
    {
      // クリッピング範囲の制限なしに更新対象を取得
      viewport.NotClip = true;

      //これまでと同じ要素を取得する
      foreach (DbEntity dbEntity in entities.Values)
      {                                                                                                   
        // Although the viewport is set to NotClip, each range is still tested with
        // viewport.IntersectsClipRange, and the ids are appended to the collections supplied by
        // the caller.
        if (dbEntity.IsDraw(viewport))
        {
          //描画範囲を求める
          RectangleF entityRange = dbEntity.GetDrawRange(viewport);

          //対象のdbEntityが描画範囲内に入っているかどうかをチェックする
          if (entityRange.Width >= 0 && entityRange.Height >= 0 && viewport.IntersectsClipRange(entityRange))
          {
            ids.Add(dbEntity.id);
          }
        }
      }

      // 外部参照についてループさせる
      foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
      {
        // For each reference, the viewport switches to that reference database's viewport at
        // ReferenceViewportID with its setting item, and EndExternal restores it after the
        // reference's entities are visited.
        Viewports external = item.Database.viewports;
        ValleLia.Tools.ExternalReferenceSetting.Item externalSettingitem;
        externalSettingitem = item.SettingItem;

        // 外部参照の情報をセットする
        viewport.BeginExternal(external[externalSettingitem.ReferenceViewportID], externalSettingitem);

        foreach (DbEntity dbEntity in item.Database.entities.Values)
        {
          if (dbEntity.IsDraw(viewport))
          {
            //描画範囲を求める
            RectangleF entityRange = dbEntity.GetDrawRange(viewport);

            //対象のdbEntityが描画範囲内に入っているかどうかをチェックする
            if (entityRange.Width >= 0 && entityRange.Height >= 0)
            {
              //OffSet
              Matrix paperMatrix = viewport.ToPaperMatrix;
              //dbEntityの外部参照の基点を倍率変更後の値としてPointFに変換しておく 
              PointF pt = (PointF)(item.SettingItem.BasePoint * paperMatrix * viewport.Scale);
              // Shifts the entity range by the scaled paper-space base point, as GetDrawRange
              // does, before the clip test, so reference entities are compared in this drawing's
              // coordinates.
              entityRange.X += pt.X;
              entityRange.Y += pt.Y;

              //描画範囲が表示クリッピング範囲なら追加する
              if (viewport.IntersectsClipRange(entityRange))
              {
                uint entityID = dbEntity.id;
                uint externalID = item.Database.externalID;
                // Hits are grouped under the reference database's externalID, with the entity's
                // own id as the value.
                externalIDs.Add(externalID, entityID);
              }
            }
          }
        }
        viewport.EndExternal();
      }

      // 解除
      viewport.NotClip = false;
      GC.KeepAlive(this);
    }

    /// <summary>ビューポートに対応する図面の外形を取得する</summary>
    public Box GetBoundingBox(Viewport viewport)
    {
      // Despite its name, isNotSet is false until the first point has been taken, and true
      // afterwards.
      bool isNotSet = false;

      viewport.CreateDrawEntityMode = CreateDrawEntityMode.Execute;
      Point min = new Point();
      Point max = new Point();

      //対象図面
      foreach (DbEntity dbEntity in entities.Values)
      {
        if (dbEntity.IsDraw(viewport) && !dbEntity.NotFit)
        {
          Box bbx = dbEntity.GetBoundingBox();
          if (!bbx.IsInvalid())
          {
            PointArray edges = bbx.GetEdges();
            // The entity's base point joins the box corners, so the extent also covers a base
            // point lying outside the geometry.
            edges.Add(dbEntity.GetBasePoint());
            for (int i = 0; i < edges.Count; ++i)
            {
              if (isNotSet)
              {
                min.Minimize(edges[i]);
                max.Maximize(edges[i]);
              }
              else
              {
                // The first point seeds both min and max; every later point only pushes min down
                // and max up.
                min = edges[i];
                max = edges[i];
                isNotSet = true;
              }
            }
          }
        }
      }
      Box box = new Box();
      if (isNotSet)
      {
        box.Normal = Point.ZVector;
        box.Vector = Point.XVector;
        // The center is the midpoint in X and Y, but its Z is set to min.Z with Depth measured
        // upward from there. For example, min (0,0,0) and max (4,2,6) give center (2,1,0), width
        // 4, height 2 and depth 6.
        box.Center = (min + max) * 0.5;
        double z = min.Z;
        box.Center.Z = z;
        box.Width = max.X - min.X;
        box.Height = max.Y - min.Y;
        box.Depth = max.Z - z;
      }

      //外部参照
      if (externalID == 0)
      {
        foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
        {
          Viewports external = item.Database.viewports;
          ValleLia.Tools.ExternalReferenceSetting.Item externalSettingitem;
          externalSettingitem = item.SettingItem;
          viewport.BeginExternal(external[externalSettingitem.ReferenceViewportID], externalSettingitem);
          // The reference's box is computed while the viewport is switched to that reference and
          // is then moved by the setting's base point.
          Box exBox = item.Database.GetBoundingBox(viewport);
          if (!exBox.IsInvalid())
          {
            exBox.Move(item.SettingItem.BasePoint);
            // If the main drawing produced no box, the first valid reference box is taken as is,
            // and later references expand it corner by corner.
            if (isNotSet)
            {
              PointArray edges = exBox.GetEdges();
              for (int i = 0; i < edges.Count; ++i)
              {
                Point point = edges[i];
                box.ExpandArea(point);
              }
            }
            else
            {
              isNotSet = true;
              box = exBox;
            }
          }
          viewport.EndExternal();
        }
      }
      GC.KeepAlive(this);
      return box;
    }

    #region パーツ

    /// <summary>DBのパーツアセンブリに、パーツを保持する</summary>
    /// <param name="partsFullName">パーツのフルパス名</param>
    /// <param name="parts">パーツ</param>
    /// <returns>なし</returns>
    public void AddCacheParts(string partsFullName, Parts parts)
    {
      // The assembly is created on first use, and parts are stored under their full name through
      // its indexer.
      if (cachePartsAssembly == null)
      {
        cachePartsAssembly = new PartsAssembly();
      }
      cachePartsAssembly[partsFullName] = parts;
      GC.KeepAlive(this);
    }

    #endregion

    #region アーキ基準線

    /// <summary>アーキ基準線リストをすべてクリアする</summary>
    public void ClearArchiBaseLineLists()
    {
      archiBaseLineLists.Clear();
      GC.KeepAlive(this);
    }

    /// <summary>アーキ基準線リストをクリアする</summary>
    /// <param name="id">アーキ基準線リストID</param>
    public void ClearArchiBaseLineList(uint id)
    {
      // Only the list with this id is removed; the others are kept.
      archiBaseLineLists.Remove(id);
      GC.KeepAlive(this);
    }

    #endregion

    //倍率が変更された場合に、倍率を使用した内部計算処理を変更後の値となるよう合わせる
    /// <summary>本体で使用している倍率を、ビューポートIDに対応する最新の値に更新する</summary>
    /// <param name="viewportID">ビューポートID</param>
    /// <returns>なし</returns>
    public void ChangeViewportScale(uint viewportID)
    {
      //本体
      foreach (DbEntity dbEntity in entities.Values)
      {
        // Forwards to this database's own entities only; external reference databases are not
        // visited here.
        dbEntity.ChangeViewportScale(viewportID);
      }
      GC.KeepAlive(this);
    }

    /// <summary>コンテナの表示内容の一括更新を開始</summary>
    /// <returns>なし</returns>
    public void BeginBufferingContainerNode()
    {
      // Calls nest: only the call that raises the counter to 1 forwards to the container entities.
      // Begin, Begin, End, End sends one begin and one end to the entities.
      if (++countBeginBufferingContainerNode <= 1)
      {
        // Only entities registered under the Facility/Container instance type are visited.
        foreach (DbEntity dbEntity in entities[DbEntity.GetInstanceType("Facility", "Container")])
        {
          dbEntity.BeginBufferingContainerNode();
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>コンテナの表示内容の一括更新を終了</summary>
    /// <returns>なし</returns>
    public void EndBufferingContainerNode()
    {
      // Only the call that brings the counter down to 0 forwards the end to the container
      // entities.
      if (--countBeginBufferingContainerNode <= 0)
      {
        foreach (DbEntity dbEntity in entities[DbEntity.GetInstanceType("Facility", "Container")])
        {
          dbEntity.EndBufferingContainerNode();
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>指定したビューポートの情報を、別のビューポートへコピーする</summary>
    /// <param name="sourceViewportID">コピー元のビューポートID</param>
    /// <param name="copyViewportID">コピー先のビューポートID</param>
    public void CopyViewportInfoOfEntity(uint sourceViewportID, uint copyViewportID)
    {
      //図面
      foreach (DbEntity dbEntity in entities.Values)
      {
        dbEntity.CopyViewportInfo(sourceViewportID, copyViewportID);
      }

      // 外部参照の情報は、外部参照のDBを判定対象にする
      sourceViewportID = sourceViewportID | 0x80000000u;
      // Reference entities are addressed with the top bit set on both viewport IDs; for example,
      // viewport 3 becomes 0x80000003. Main-drawing entities above receive the IDs unchanged.
      copyViewportID = copyViewportID | 0x80000000u;

      foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
      {
        foreach (DbEntity dbEntity in item.Database.entities.Values)
        {
          dbEntity.CopyViewportInfoOfExternal(sourceViewportID, copyViewportID);
        }
      }
      GC.KeepAlive(this);
    }

    #region ゾーン

    /// <summary>外部参照を含むゾーン設定で使用しているカテゴリ名を取得する</summary>
    /// <returns>カテゴリ名一覧</returns>
    public StringCollection GetCategoryNamesWithExternal()
    {
      StringCollection names;
      if (ZoneSettingWithExternal != null)
      {
        // Reads through the ZoneSettingWithExternal property; when it is null, an empty collection
        // is returned instead.
        names = ZoneSettingWithExternal.GetCategoryUsingNames();
      }
      else
      {
        names = new StringCollection();
      }
      GC.KeepAlive(this);
      return names;
    }

    /// <summary>外部参照を含むゾーン設定を更新する</summary>
    /// <returns>なし</returns>
    public void UpdateZoneSettingWithExternal()
    {
      // The combined setting is rebuilt from this database's own zoneSetting each time. Only the
      // root then merges each reference's setting with false as the second argument, so a
      // reference database ends up with just its own copy.
      zoneSettingWithExternal.Copy(zoneSetting);
      if (externalID == 0)
      {
        foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
        {
          ZoneSetting externalZoneSetting = item.Database.zoneSetting;
          if (externalZoneSetting != null)
            zoneSettingWithExternal.Marge(externalZoneSetting, false);
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>指定したゾーンの並び順を更新する</summary>
    /// <param name="id">ゾーンID</param>
    /// <returns>なし</returns>
    public void UpdateDrawingZonesSortID(uint id)
    {
      ZoneSetting setting = ZoneSettingWithExternal;
      // Any failed lookup (zone, drawing category or setting category) returns early, leaving the
      // order and the zone cache untouched.
      Zone zone = zones.FindZone(id);
      if (zone == null)
      {
        GC.KeepAlive(this);
        return;
      }

      ValleLia.Drawing.ZoneCategory category = zones[zone.CategoryName];
      if (category == null)
      {
        GC.KeepAlive(this);
        return;
      }

      ValleLia.Tools.ZoneCategory settingCategory = setting[category.CategoryName];
      if (settingCategory == null)
      {
        GC.KeepAlive(this);
        return;
      }

      // The zone's sort key is its name's position in the combined setting's category; only that
      // one category is re-sorted, and then the cached lists are dropped.
      zone.SortID = settingCategory.IndexOf(zone.ZoneName);
      category.Sort();
      ResetCacheZones();
    }

    /// <summary>ゾーン設定に従って、図面のゾーンの並び順を更新する</summary>
    /// <param name="setting">ゾーン設定</param>
    /// <returns>なし</returns>
    public void UpdateDrawingZonesSortID(ZoneSetting setting)
    {
      foreach (ValleLia.Drawing.ZoneCategory category in zones)
      {
        // Each category's position in the setting becomes its own sort key, but its zones are
        // reordered only when the setting has a matching category.
        category.SortID = setting.IndexOf(category.CategoryName);
        ValleLia.Tools.ZoneCategory settingCategory = setting[category.CategoryName];
        if (settingCategory != null)
        {
          foreach (Zone zone in category)
          {
            zone.SortID = settingCategory.IndexOf(zone.ZoneName);
          }
          category.Sort();
        }
      }
      // After the zones inside each category are sorted, the categories themselves are sorted, and
      // the cache is cleared so GetZoneList rebuilds in the new order.
      zones.Sort();
      ResetCacheZones();

      //外部参照
      if (externalID == 0 && externalReferenceDatabases != null)
      {
        foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
        {
          // The root passes the same setting to every reference, so all databases share one
          // ordering; references do not recurse further.
          item.Database.UpdateDrawingZonesSortID(setting);
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>外部参照を含むゾーン設定に従って、図面のゾーンの並び順を更新する</summary>
    /// <returns>なし</returns>
    public void UpdateDrawingZonesSortID()
    {
      // Uses the setting that includes external references, so zones from all drawings are ordered
      // against the same list.
      UpdateDrawingZonesSortID(ZoneSettingWithExternal);
    }

    /// <summary>ゾーンに対応する要素を取得する</summary>
    /// <param name="zone">ゾーン</param>
    /// <returns>ゾーンの要素、見つからない場合は null</returns>
    public DbEntity FindZoneEntity(Zone zone)
    {
      DbEntity dbEntity = null;
      uint zoneExternalID = zone.ExternalID;
      // Zones from this database resolve directly. Zones with ExternalID 0 seen from a reference
      // resolve in the parent. Any other ID is looked up among the root's references, so reference
      // 5 asked about a zone from reference 7 searches the parent's reference 7.
      if (zoneExternalID == externalID)
      {
        dbEntity = FindEntity(zone.ID);
      }
      else if (zoneExternalID == 0)
      {
        //本体の要素
        if (parentDatabase != null)
          dbEntity = parentDatabase.FindEntity(zone.ID);
      }
      else
      {
        //外部参照の要素
        Database rootDatabase = (externalID != 0) ? parentDatabase : this;
        if (rootDatabase != null)
        {
          ExternalReferenceDatabases.Item item = rootDatabase.externalReferenceDatabases.Find(zoneExternalID);
          if (item != null)
            dbEntity = item.Database.FindEntity(zone.ID);
        }
      }
      GC.KeepAlive(this);
      return dbEntity;
    }

    /// <summary>カテゴリに属するゾーンの一覧を取得する</summary>
    /// <param name="categoryName">カテゴリ名</param>
    /// <param name="isContainExternal">外部参照も含むかどうか、true：含む／false：含まない</param>
    /// <returns>ゾーンの一覧</returns>
    public List<Zone> GetZoneList(string categoryName, bool isContainExternal)
    {
      lock (this)
      {
        // The cache key joins the category name with "True" or "False", so each category has
        // separate entries with and without external zones.
        string key = categoryName + isContainExternal.ToString();
        if (cacheZones != null && cacheZones.ContainsKey(key))
        {
          // The cached list object itself is returned, so every caller for the same key shares one
          // list until ResetCacheZones clears the cache.
          List<Zone> cachedList = cacheZones[key];
          GC.KeepAlive(this);
          return cachedList;
        }

        List<Zone> zoneList = new List<Zone>();
        ValleLia.Drawing.ZoneCategory category = zones[categoryName];
        if (category != null)
          zoneList.AddRange(category);

        // The root with references appends each reference's zones; a database without references
        // but with a parent appends the parent's zones instead.
        if (isContainExternal && externalReferenceDatabases != null && externalReferenceDatabases.Count > 0)
        {
          //外部参照
          foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
          {
            ValleLia.Drawing.ZoneCategory externalCategory = item.Database.zones[categoryName];
            if (externalCategory != null)
              zoneList.AddRange(externalCategory);
          }
        }
        else if (isContainExternal && parentDatabase != null)
        {
          //本体
          ValleLia.Drawing.ZoneCategory parentCategory = parentDatabase.zones[categoryName];
          if (parentCategory != null)
            zoneList.AddRange(parentCategory);
        }

        // The merged list is sorted with Zone's default ordering before caching, so zones from
        // several drawings are interleaved by sort order.
        zoneList.Sort();
        if (cacheZones == null)
          cacheZones = new Dictionary<string, List<Zone>>();
        cacheZones[key] = zoneList;
        return zoneList;
      }
    }

    /// <summary>ゾーン一覧のキャッシュをクリアする</summary>
    /// <returns>なし</returns>
    public void ResetCacheZones()
    {
      lock (this)
      {
        // Dropping the whole dictionary empties every key at once, and each reference database
        // clears its own cache too.
        cacheZones = null;
        foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
        {
          item.Database.ResetCacheZones();
        }
      }
    }

    #endregion

    /// <summary>外部参照のカスタムプロパティの色設定を取得する</summary>
    /// <returns>外部参照のカスタムプロパティの色設定</returns>
    public CheckCustomPropertyColorSettings GetExternalReferenceCustomPropertyColorSetting()
    {
      CheckCustomPropertyColorSettings colorSettings = new CheckCustomPropertyColorSettings();
      // Only the root database with at least one reference merges anything; otherwise the new
      // empty settings object is returned.
      if (externalReferenceDatabases != null && externalReferenceDatabases.Count != 0 && externalID == 0)
      {
        foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases)
        {
          // A reference contributes its custom property settings only when it also has a
          // CheckModeSetting.
          if (item.Database.CheckModeSetting != null && item.Database.customPropertySettings != null)
            colorSettings.Marge(item.Database.customPropertySettings);
        }
      }
      GC.KeepAlive(this);
      return colorSettings;
    }

    /// <summary>変更された要素にゾーンが含まれる場合、要素の更新を設定する</summary>
    /// <param name="backupEntities">変更された要素</param>
    /// <returns>更新を設定した true：しなかった false</returns>
    private bool SetUpdateEntityByZone(BackupDbEntities backupEntities)
    {
      // With no change record, or outside zone and board-territory check modes, no update is
      // requested and false is returned.
      if (backupEntities == null || backupEntities.Empty)
      {
        GC.KeepAlive(this);
        return false;
      }

      if (!CheckModeSetting.IsZoneCheckMode() && !CheckModeSetting.IsBoardTerritoryCheckMode())
      {
        GC.KeepAlive(this);
        return false;
      }

      string zoneCategory = CheckModeSetting.GetZoneCategory();
      bool isZone = false;

      //追加された要素
      foreach (DbEntity dbEntity in backupEntities.AddEntities)
      {
        if (dbEntity.IsZone(zoneCategory))
        {
          isZone = true;
          break;
        }
      }

      //変更された要素
      if (!isZone)
      {
        foreach (DbEntity dbEntity in backupEntities.BackupEntities)
        {
          if (dbEntity.IsZone(zoneCategory))
          {
            isZone = true;
            break;
          }
        }
      }

      //削除された要素
      if (!isZone)
      {
        foreach (DbEntity dbEntity in backupEntities.RemoveEntities)
        {
          if (dbEntity.IsZone(zoneCategory))
          {
            isZone = true;
            break;
          }
        }
      }

      if (isZone)
      {
        // A zone change marks both the draw entities and the shading entities for update.
        SetUpdateDrawEntity();
        SetUpdateShadingEntity();
      }
      return isZone;
    }

    /// <summary>変更された要素にゾーンが含まれる場合、要素の更新を設定する</summary>
    /// <returns>なし</returns>
    public void SetUpdateEntityByZone()
    {
      // Runs the check on the database's current backupEntities field, and the result is
      // discarded.
      SetUpdateEntityByZone(backupEntities);
    }
  }
}
