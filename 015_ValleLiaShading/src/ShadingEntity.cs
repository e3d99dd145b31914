/*
 * Keeps shading entities by ID, with side indexes for entities holding drill items and for those
 * holding texture items. Find runs SimpleHitTest and then HitTest on each visible, pickable entity
 * and keeps the best hit by alpha, then distance. CreateShadingEntitiesBuffer groups hidden-free,
 * drill-free entities into panel-made ShadingEntityBuffer objects sharing layer, colour, opacity,
 * material and line-brightness, calls SetupBuffer per entity and CreateBuffer once at the end.
 * Cut-plane flags are stored per entity and per buffer and refreshed through UpdateCutPlaneFlag.
 * Collections in reference mode never dispose what they hold.
 */
using System;
using static System.Math;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
namespace ValleLia.Shading
{
  using ValleLia.Math;
  using ValleLia.Tools;
  using Drawing;
  /// <summary>
  /// Filled by ShadingEntity.HitTest; Find reads the near-hit fields as a candidate and FarDist
  /// only when FarHit is set.
  /// </summary>
  public class HitTestInfo
  {
    /// <summary>
    /// First ranking key in Find: a higher Alpha beats a nearer hit.
    /// </summary>
    public short Alpha;
    public bool NearHit = false, FarHit = false;
    public float NearDist, FarDist;
    public PointF NearNormal;
    public int NearItemIndex;
    public int NearTriangleIndex;
    public ShadingMeasurePointInfo MeasurePointInfo;
  }

  public abstract class ShadingEntity
  {
    public IEntity Entity;
    public uint ID, LayerID, DefaultColor;
    public bool Hide;
    public short Opacity;
    public int CutPlaneFlag;
    public ShadingMaterialTypes MaterialType;
    public bool EnabledLineBrightness;

    /// <summary>
    /// True for a nonzero FixColor, or when select mode is on and the entity is selected; false
    /// without an Entity.
    /// </summary>
    public bool Highlight
    {
      get
      {
        return Entity != null && (Entity.FixColor != 0 ||
          Application.ShadingSettings.SelectMode && Entity.Selected);
      }
    }

    public abstract ShadingPanel ShadingPanel { get; }

    /// <summary>
    /// シェーディング図形を所有するか
    /// </summary>
    public abstract bool HasItem { get; }

    /// <summary>
    /// テクスチャシェーディング図形を含むか
    /// </summary>
    public abstract bool HasTextureItem { get; }

    /// <summary>
    /// 穴あきシェーディング図形を含むか
    /// </summary>
    public abstract bool HasDrillItem { get; }

    public abstract void Add(ShadingTextureItem shadingTextureItem);
    public abstract void Add(ShadingTextItem shadingTextItem);
    public abstract void Add(ShadingFaceItem shadingFaceItem);
    public abstract void Add(ShadingLineItem shadingLineItem);
    public abstract void Add(ShadingItem shadingItem);

    // ビルボード指定
    public abstract void AddBillboard(ShadingTextItem shadingTextItem, Point point, List<BillboardPlane> planes);
    public abstract void AddBillboard(ShadingTextItem shadingTextItem, Point point);
    public abstract void AddBillboard(ShadingFaceItem shadingFaceItem, Point point, List<BillboardPlane> planes);
    public abstract void AddBillboard(ShadingFaceItem shadingFaceItem, Point point);
    public abstract void AddBillboard(ShadingLineItem shadingLineItem, Point point, List<BillboardPlane> planes);
    public abstract void AddBillboard(ShadingLineItem shadingLineItem, Point point);

    // 穴あきシェーディング図形の追加
    public abstract void AddDrill(ShadingItem shadingItem, Point centerPoint);

    public abstract bool SimpleHitTest(PointF point, PointF vector, float zNear);
    public abstract void HitTest(PointF point, PointF vector, float zNear, CutPlanes cutPlanes, bool gap, HitTestInfo info);

    // 指定した面にある三角形を求める
    public abstract PointFArray GetSamePlaneTriangle(int itemIndex, int triangleIndex);

    public abstract PointArray GetPoints();
    public abstract RangeF GetRange();

    /// <summary>
    /// view方向をz軸にした座標系でのboundingBoxを返す
    /// </summary>
    public abstract Box GetBoundingBox(PointF normal, PointF vector);

    public abstract VizitMesh[] GetVizitMeshs();
    public abstract void WriteGLTF(GLTFDocument gltf, BinaryWriter binaryWriter, Point offset);

    /// <summary>
    /// ビュー方向を既定に穴あき描画するか否か
    /// </summary>
    public abstract bool IsRenderPerforated(Point basePoint, Point position, Point vector, double distance);
  }

  public class ShadingEntities : IDisposable
  {
    /*****************************************************************************/
    /// <summary>
    /// <para>SharingItemの検索情報</para>
    /// </summary>
    /*****************************************************************************/
    public class FindInfo
    {
      public ShadingEntity ShadingEntity;
      public float NearDist, FarDist;
      public PointF NearNormal;
      public PointFArray NearFaces;
      public ShadingMeasurePointInfo MeasurePointInfo;
    }

    private Dictionary<uint, ShadingEntity> dictionary;
    private Dictionary<uint, ShadingEntity> perforatedDictionary;   // 穴あきのみ
    private Dictionary<uint, ShadingEntity> textureDictionary;      // テクスチャのみ
    /// <summary>
    /// When true, Add, Remove and Clear skip disposing, so the set can share entities owned by
    /// another collection.
    /// </summary>
    private bool isReferenceMode;

    public ShadingEntities(bool isReferenceMode)
    {
      dictionary = new Dictionary<uint, ShadingEntity>();
      perforatedDictionary = new Dictionary<uint, ShadingEntity>();
      textureDictionary = new Dictionary<uint, ShadingEntity>();
      this.isReferenceMode = isReferenceMode;
    }

    public ShadingEntities() : this(false)
    {
    }

    public int Count { get { return dictionary.Count; } }
    public Dictionary<uint,
      ShadingEntity>.ValueCollection Values
    {
      get { return dictionary.Values; }
    }

    public Dictionary<uint,
      ShadingEntity>.KeyCollection Keys
    {
      get { return dictionary.Keys; }
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public ShadingEntity this[uint id]
    {
      get
      {
        ShadingEntity shadingEntity = null;
        if (!dictionary.TryGetValue(id, out shadingEntity))
          return null;
        return shadingEntity;
      }
    }
    public int PerforatedCount { get { return perforatedDictionary.Count; } }
    public Dictionary<uint,
      ShadingEntity>.ValueCollection PerforatedValues
    { // 穴あきを含むもの
      get { return perforatedDictionary.Values; }
    }
    public int TextureCount { get { return textureDictionary.Count; } }
    public Dictionary<uint,
      ShadingEntity>.ValueCollection TextureValues
    {
      get { return textureDictionary.Values; }
    }
    /// <summary>
    /// The old entry leaves all three dictionaries before the new one is added, so a replacement
    /// without drill or texture items is not left listed there. HasDrillItem and HasTextureItem are
    /// read only here, so later changes to an entity do not move it between the side indexes.
    /// </summary>
    public void Add(ShadingEntity shadingEntity)
    {
      ShadingEntity shadingEntity2 = null;
      if (dictionary.TryGetValue(shadingEntity.ID, out shadingEntity2))
      {
        dictionary.Remove(shadingEntity.ID);
        // 穴あきもあれば除く
        if (perforatedDictionary.ContainsKey(shadingEntity.ID))
          perforatedDictionary.Remove(shadingEntity.ID);
        // テクスチャあるならば除く
        if (textureDictionary.ContainsKey(shadingEntity.ID))
          textureDictionary.Remove(shadingEntity.ID);
        // シム図形が追加されている場合
        if (!isReferenceMode)
          (shadingEntity2 as IDisposable)?.Dispose();
      }
      dictionary[shadingEntity.ID] = shadingEntity;
      // 穴があるかもしれないImageの場合
      if (shadingEntity.HasDrillItem)
        perforatedDictionary[shadingEntity.ID] = shadingEntity;

      // テクスチャがあるかもしれないImageの場合
      if (shadingEntity.HasTextureItem)
        textureDictionary[shadingEntity.ID] = shadingEntity;
    }

    /// <summary>
    /// Does nothing for an unknown id; otherwise removes it from every index and disposes it unless
    /// in reference mode.
    /// </summary>
    public void Remove(uint id)
    {
      ShadingEntity shadingEntity = null;
      if (!dictionary.TryGetValue(id, out shadingEntity))
        return;
      dictionary.Remove(id);
      // 穴あきもあれば除く
      if (perforatedDictionary.ContainsKey(id))
        perforatedDictionary.Remove(id);
      // テクスチャあるならば除く
      if (textureDictionary.ContainsKey(id))
        textureDictionary.Remove(id);
      if (!isReferenceMode)
        (shadingEntity as IDisposable)?.Dispose();
    }

    /// <summary>
    /// Entities are disposed before the dictionaries are emptied, only outside reference mode;
    /// entities not implementing IDisposable are skipped.
    /// </summary>
    public void Clear()
    {
      if (!isReferenceMode)
      {
        foreach (IDisposable disposable in dictionary.Values
          .Select((arg) => arg as IDisposable))
          disposable?.Dispose();
      }
      dictionary.Clear();
      perforatedDictionary.Clear();
      textureDictionary.Clear();
    }

    public bool Contains(uint id)
    {
      return dictionary.ContainsKey(id);
    }

    /// <summary>
    /// Returns the best hit along the ray, or null when nothing is hit. A null targetEntityIDs
    /// allows every entity; hidden entities and those with Opacity 0 are skipped. Hits rank by
    /// Alpha, higher winning, then by NearDist, smaller winning, and an exact tie keeps the earlier
    /// entity. Example: A with Alpha 100 at distance 5 beats B with Alpha 50 at distance 2.
    /// </summary>
    public FindInfo Find(PointF point, PointF vector, float zNear,
      CutPlanes cutPlanes, UInt32Collection targetEntityIDs)
    {
      ShadingEntity nearShadingEntity = null;
      float nearDist = 0, farDist = 0, itemFarDist;
      PointF nearNormal = new PointF();
      short nearAlpha = 0, alpha;
      int nearTriangleIndex = 0;
      int nearItemIndex = 0;
      ShadingMeasurePointInfo shadingMeasurePointInfo = null;

      HitTestInfo info = new HitTestInfo();
      // In Blend alpha mode only entities with Opacity of at least 100 can be picked.
      bool isAlphaModeBlend = Application.ShadingSettings.AlphaMode
        == ShadingSettings.AlphaModes.Blend;
      foreach (ShadingEntity shadingEntity in dictionary.Values)
      {
        if (shadingEntity.Hide)
          continue;
        if (targetEntityIDs != null && !targetEntityIDs.Contains(shadingEntity.ID))
          continue;
        if ((alpha = shadingEntity.Opacity) == 0)
          continue;
        // Blendモードの時は不透明のみ
        if (isAlphaModeBlend && alpha < 100)
          continue;
        // SimpleHitTest filters before the full HitTest; the same info object is passed to every
        // HitTest call, with gap always false.
        if (!shadingEntity.SimpleHitTest(point, vector, zNear))
          continue;
        shadingEntity.HitTest(point, vector, zNear, cutPlanes, false, info);
        if (!info.NearHit)
          continue;
        if (nearShadingEntity != null)
        {
          if (nearAlpha > info.Alpha ||
            nearAlpha == info.Alpha && nearDist <= info.NearDist)
            continue;
        }
        nearShadingEntity = shadingEntity;
        nearAlpha = info.Alpha;
        nearDist = info.NearDist;
        nearNormal = info.NearNormal;
        nearItemIndex = info.NearItemIndex;
        nearTriangleIndex = info.NearTriangleIndex;
        shadingMeasurePointInfo = info.MeasurePointInfo;
        // FarDist is taken only when it lies beyond the near hit; otherwise far equals near.
        if (info.FarHit)
        {
          itemFarDist = info.FarDist;
          if (nearDist < itemFarDist)
          {
            farDist = itemFarDist;
            continue;
          }
        }
        farDist = nearDist;
      }
      if (nearShadingEntity == null) return null;
      FindInfo findInfo = new FindInfo();
      findInfo.ShadingEntity = nearShadingEntity;
      findInfo.NearDist = nearDist;
      findInfo.FarDist = farDist;
      findInfo.NearNormal = nearNormal;
      // Triangles sharing the picked face are fetched only for the winner, from the item and
      // triangle indices of its hit.
      findInfo.NearFaces = nearShadingEntity.GetSamePlaneTriangle(nearItemIndex, nearTriangleIndex);
      findInfo.MeasurePointInfo = shadingMeasurePointInfo;
      return findInfo;
    }

    /// <summary>
    /// Disabled ranges are skipped and the first enabled one is copied rather than included into
    /// the empty start, so an all-disabled collection returns a new RangeF.
    /// </summary>
    public RangeF GetRange()
    {
      RangeF range = new RangeF();
      RangeF add;
      foreach (ShadingEntity shadingEntity in dictionary.Values)
      {
        add = shadingEntity.GetRange();
        if (add.Disabled)
          continue;
        if (range.Disabled)
        {
          range = add;
          continue;
        }
        range.Include(add);
      }
      return range;
    }

    /// <summary>
    /// Each entity joins the first buffer, found by linear search, whose layer, default colour,
    /// opacity, material and line-brightness match, or a new one made by shadingPanel.
    /// </summary>
    public ShadingEntitiesBuffer CreateShadingEntitiesBuffer(ShadingPanel shadingPanel)
    {
      ShadingEntitiesBuffer shadingEntitiesBuffer = new ShadingEntitiesBuffer();
      // Reference mode, so clearing or disposing the highlight set does not dispose entities still
      // owned here.
      shadingEntitiesBuffer.HighlightEntities = new ShadingEntities(true);
      foreach (ShadingEntity shadingEntity in dictionary.Values)
      {
        if (shadingEntity.Hide)
          continue;
        if (shadingEntity.HasDrillItem)  // 穴あきがあるもの
          continue;
        // 同じパラメータのListを得る
        ShadingEntityBuffer shadingEntityBuffer = null;
        foreach (ShadingEntityBuffer shadingEntityBuffer2 in shadingEntitiesBuffer.List)
        {
          if (shadingEntityBuffer2.LayerID == shadingEntity.LayerID &&
            shadingEntityBuffer2.DefaultColor == shadingEntity.DefaultColor &&
            shadingEntityBuffer2.Opacity == shadingEntity.Opacity &&
            shadingEntityBuffer2.MaterialType == shadingEntity.MaterialType &&
            shadingEntityBuffer2.EnabledLineBrightness == shadingEntity.EnabledLineBrightness)
          {
            shadingEntityBuffer = shadingEntityBuffer2;
            break;
          }
        }
        if (shadingEntityBuffer == null)
        {
          shadingEntityBuffer =
            shadingPanel.CreateShadingEntityBuffer();
          shadingEntityBuffer.LayerID = shadingEntity.LayerID;
          shadingEntityBuffer.DefaultColor = shadingEntity.DefaultColor;
          shadingEntityBuffer.Opacity = shadingEntity.Opacity;
          // CutPlaneFlag is not part of the match, so a buffer carries the flag of the entity that
          // created it.
          shadingEntityBuffer.CutPlaneFlag = shadingEntity.CutPlaneFlag;
          shadingEntityBuffer.MaterialType = shadingEntity.MaterialType;
          shadingEntityBuffer.EnabledLineBrightness = shadingEntity.EnabledLineBrightness;
          shadingEntitiesBuffer.Add(shadingEntityBuffer);
        }
        shadingEntityBuffer.SetupBuffer(shadingEntity);

        if (shadingEntity.Highlight)
          shadingEntitiesBuffer.HighlightEntities.Add(shadingEntity);
      }
      // Runs once after every entity is set up, so each buffer is created from its complete group.
      shadingEntitiesBuffer.CreateBuffer();
      return shadingEntitiesBuffer;
    }

    /// <summary>
    /// Flags are stored copies from CutPlanes.GetCutPlaneFlag and stay stale after the planes
    /// change until this runs again.
    /// </summary>
    public void UpdateCutPlaneFlag(uint externalID, CutPlanes cutPlanes)
    {
      foreach (ShadingEntity shadingEntity in dictionary.Values)
        shadingEntity.CutPlaneFlag = cutPlanes.GetCutPlaneFlag(externalID,
          shadingEntity.LayerID);
    }

    #region IDisposable Support
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Clear();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }

  /// <summary>
  /// One render group: the fields are the grouping key set by CreateShadingEntitiesBuffer,
  /// SetupBuffer runs once per member entity and CreateBuffer once after all members.
  /// </summary>
  public abstract class ShadingEntityBuffer
  {
    public uint LayerID, DefaultColor;
    public short Opacity;
    public int CutPlaneFlag;
    public ShadingMaterialTypes MaterialType;
    public bool EnabledLineBrightness;

    public abstract void SetupBuffer(ShadingEntity shadingEntity);
    public abstract void CreateBuffer();
  }

  public class ShadingEntitiesBuffer : IDisposable
  {
    private List<ShadingEntityBuffer> list;
    /// <summary>
    /// Reference-mode set of highlighted grouped entities; Clear and Dispose of this buffer do not
    /// touch it.
    /// </summary>
    public ShadingEntities HighlightEntities;

    public ShadingEntitiesBuffer()
    {
      list = new List<ShadingEntityBuffer>();
    }

    public List<ShadingEntityBuffer> List { get { return list; } }
    public int Count { get { return list.Count; } }

    public void Add(ShadingEntityBuffer shadingEntityBuffer)
    {
      list.Add(shadingEntityBuffer);
    }

    public void CreateBuffer()
    {
      foreach (ShadingEntityBuffer shadingEntityBuffer in list)
        shadingEntityBuffer.CreateBuffer();
    }

    /// <summary>
    /// Disposes the buffers that implement IDisposable, then empties the list.
    /// </summary>
    public void Clear()
    {
      foreach (IDisposable disposable in
        list.OfType<IDisposable>())
        disposable?.Dispose();
      list.Clear();
    }

    /// <summary>
    /// Refreshes each buffer's flag from its own layer ID, as ShadingEntities.UpdateCutPlaneFlag
    /// does for entities.
    /// </summary>
    public void UpdateCutPlaneFlag(uint externalID, CutPlanes cutPlanes)
    {
      foreach (ShadingEntityBuffer shadingEntityBuffer in list)
        shadingEntityBuffer.CutPlaneFlag = cutPlanes.GetCutPlaneFlag(externalID,
          shadingEntityBuffer.LayerID);
    }

    #region IDisposable Support
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        Clear();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
