/*
 * Plain data holders: a list of shape items with status flags and an error-text map, and a list of
 * base lines, each with names, a line or arc, and an entity.
 */
using ValleLia.Databases;
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Commands.IFCdirect
{
  /// <summary>Ifc Shape Items</summary>
  public class IfcShapeItems : List<IfcShapeItem>
  {
    public bool ErrorShape;

    public bool AutoCreateMesh;

    public bool SurfaceModel;

    public bool IsNeedAutoFaceDirectionFixForIfcEngine;

    public Dictionary<string, string> ErrorText;

    /// <summary>
    /// The constructor creates ErrorText, so callers can add entries to a new list without a null
    /// check.
    /// </summary>
    public IfcShapeItems() { ErrorText = new Dictionary<string, string>(); }
  }

    public class ArchiBaseLine
  {
    //@ ---------- Property ----------

    public string Name;
    public string FloorName;
    public bool IsLine;
    public Line Line;
    public Arc Arc;

    public DbEntity Entity;
  }
  //@ ---------- List ----------

  /// <summary>ArchiBaseLine</summary>
  public class ArchiBaseLines : List<ArchiBaseLine> { }


}
