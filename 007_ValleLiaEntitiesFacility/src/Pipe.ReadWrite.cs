/*
 * Saves and restores a pipe's own state to and from named dictionary entries, after the base
 * entity's fields. Read and Write use the same key names. Each optional member starts with a
 * boolean presence flag, and each collection is flattened into indexed keys plus a count key.
 * Write stores the count after the items, but Read looks keys up by name, so that order does not
 * matter to Read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
  public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
  {


    #region Pipeの処理

    #region 入出力
    /// <summary>
    /// Restores each member from the keys that Write produces. A presence flag of false, or a
    /// missing flag, leaves the member null instead of empty.
    /// </summary>
    public override void Read(DictionaryReader reader)
    {
      base.Read(reader);
      // The flag is reset before each ReadBoolean, so a missing flag key does not carry over the
      // previous section's value.
      bool _flag = false;
      reader.ReadBoolean("Size", ref _flag);
      if (true == _flag)
      {
        size = new Size();
        size.Read(reader, "Size.");
      }
      else
      {
        size = null;
      }
      _flag = false;
      reader.ReadBoolean("HideAreas", ref _flag);
      if (true == _flag)
      {
        hideAreas = new Dictionary<uint, HideAreaList>();
        int _count = 0;
        // If the count key is absent, _count stays 0 and the dictionary is left empty but not
        // null.
        reader.ReadInt32("HideAreasCount", ref _count);
        for (int _hc = 0; _hc < _count; _hc++)
        {
          uint _key = 0;
          // Entry i is rebuilt from HideAreasKey.i and the HideAreas.i. prefix. For two entries
          // that is HideAreasKey.0, HideAreas.0., HideAreasKey.1 and HideAreas.1.
          reader.ReadID("HideAreasKey." + _hc, ref _key);
          HideAreaList _val = new HideAreaList();
          string _seg = ".";
          _val.Read(reader, "HideAreas." + _hc + _seg);
          // Dictionary.Add throws if the same ID is stored under two indices.
          hideAreas.Add(_key, _val);
        }
      }
      else
      {
        hideAreas = null;
      }

      _flag = false;
      reader.ReadBoolean("SectionMarkViews", ref _flag);
      if (_flag)
      {
        pipeSectionMarkViews = new List<uint>();
        int _count = 0;
        reader.ReadInt32("SectionMarkViewsCount", ref _count);
        for (int _hc = 0; _hc < _count; _hc++)
        {
          uint _val = 0;
          reader.ReadID("SectionMarkViews." + _hc, ref _val);
          pipeSectionMarkViews.Add(_val);
        }
      }
      else
      {
        pipeSectionMarkViews = null;
      }
      reader.ReadInt32("PipeSectionMarkType", ref pipeSectionMarkType);
      reader.ReadBoolean("ShowSectionMark", ref showSectionMark);

      _flag = false;
      reader.ReadBoolean("PurposeMarkPoints", ref _flag);
      if (_flag)
      {
        purposeMarkPoints = new Dictionary<uint, PointArray>();
        int _count = 0;
        reader.ReadInt32("PurposeMarkPointsCount", ref _count);
        for (int _hc = 0; _hc < _count; _hc++)
        {
          uint _key = 0;
          reader.ReadID("PurposeMarkPointsKey." + _hc, ref _key);
          PointArray _val = new PointArray();
          int _pcount = 0;
          // Each mark entry carries its own point count, stored separately from
          // PurposeMarkPointsCount.
          reader.ReadInt32("PurposeMarkPoints." + _hc + ".Count", ref _pcount);
          Point _pt = new Point();
          for (int _c = 0; _c < _pcount; _c++)
          {
            string _seg = ".";
            // Point c of entry hc is read from PurposeMarkPoints.hc.c, for example
            // PurposeMarkPoints.2.5 for point 5 of entry 2.
            reader.ReadPoint("PurposeMarkPoints." + _hc + _seg + _c, ref _pt);
            _val.Add(_pt);
          }
          purposeMarkPoints.Add(_key, _val);
        }
      }
      else
      {
        purposeMarkPoints = null;
      }

      _flag = false;
      reader.ReadBoolean("CoverList", ref _flag);
      if (true == _flag)
      {
        coverList = new CoverAreaList();
        coverList.Read(reader, "CoverList.");
      }
      else
      {
        coverList = null;
      }
      reader.ReadBoolean("NonAggregateOption", ref nonAggregateOption);
      // When the read reports failure, hideMarkScale falls back to 1.0 rather than keeping its
      // prior value.
      if (reader.ReadDouble("HideMarkScale", ref hideMarkScale) == false)
      {
        hideMarkScale = 1.0;
      }
      if (reader.ReadBoolean("HideMarkHide", ref hideMarkHide) == false)
      {
        hideMarkHide = false;
      }
    }

    /// <summary>
    /// Writes the inverse of Read, so a key renamed here must be renamed there too.
    /// </summary>
    public override void Write(DictionaryWriter writer)
    {
      base.Write(writer);
      if (size != null)
      {
        writer.WriteBoolean("Size", true);
        size.Write(writer, "Size.");
      }
      else
      {
        writer.WriteBoolean("Size", false);
      }
      if (hideAreas != null)
      {
        writer.WriteBoolean("HideAreas", true);
        int _hc = 0;
        // Indices follow the dictionary's enumeration order. Read pairs each key with its value
        // only by index, so the pairing holds whatever that order is.
        foreach (uint _key in hideAreas.Keys)
        {
          writer.WriteID("HideAreasKey." + _hc, _key);
          string _seg = ".";
          hideAreas[_key].Write(writer, "HideAreas." + _hc + _seg);
          _hc++;
        }
        // The count is the number of entries actually written, which Read uses as its loop bound.
        writer.WriteInt32("HideAreasCount", _hc);
      }
      else
      {
        writer.WriteBoolean("HideAreas", false);
      }
      if (pipeSectionMarkViews != null)
      {
        writer.WriteBoolean("SectionMarkViews", true);
        // The list is written by position, so Read rebuilds it in the same order.
        for (int _i = 0; _i < pipeSectionMarkViews.Count; ++_i)
        {
          writer.WriteID("SectionMarkViews." + _i, pipeSectionMarkViews[_i]);
        }
        writer.WriteInt32("SectionMarkViewsCount", pipeSectionMarkViews.Count);
      }
      else
      {
        writer.WriteBoolean("SectionMarkViews", false);
      }
      writer.WriteInt32("PipeSectionMarkType", pipeSectionMarkType);
      writer.WriteBoolean("ShowSectionMark", showSectionMark);
      if (purposeMarkPoints != null)
      {
        writer.WriteBoolean("PurposeMarkPoints", true);
        int _hc = 0;
        foreach (uint _key in purposeMarkPoints.Keys)
        {
          writer.WriteID("PurposeMarkPointsKey." + _hc, _key);
          PointArray _value = purposeMarkPoints[_key];
          // The per-entry point count is written before the points. Read uses it to know how many
          // PurposeMarkPoints.hc.c keys to fetch.
          writer.WriteInt32("PurposeMarkPoints." + _hc + ".Count", _value.Count);
          for (int _c2 = 0; _c2 < _value.Count; ++_c2)
          {
            Point pt = _value[_c2];
            string _seg = ".";
            writer.WritePoint("PurposeMarkPoints." + _hc + _seg + _c2, pt);
          }
          _hc++;
        }
        writer.WriteInt32("PurposeMarkPointsCount", _hc);
      }
      else
      {
        writer.WriteBoolean("PurposeMarkPoints", false);
      }
      // An empty cover list is saved as absent, so after a round trip Read gives null instead of
      // an empty list.
      if (coverList != null && coverList.Count > 0)
      {
        writer.WriteBoolean("CoverList", true);
        coverList.Write(writer, "CoverList.");
      }
      else
      {
        writer.WriteBoolean("CoverList", false);
      }
      writer.WriteBoolean("NonAggregateOption", nonAggregateOption);
      // These are always written, so a freshly written record never triggers Read's fallback
      // defaults.
      writer.WriteDouble("HideMarkScale", hideMarkScale);
      writer.WriteBoolean("HideMarkHide", hideMarkHide);

      // Keeps this object reachable until every write above has finished.
      GC.KeepAlive(this);
    }
    #endregion

    #endregion
  }
}
