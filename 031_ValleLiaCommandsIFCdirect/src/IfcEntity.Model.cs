using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.IFCdirect
{
	/// <summary>
	/// Reads of the whole model, made through an IfcEntity whose handle is the model's
	/// (IfcFileImport.GetFloorHeight, SetArchitectureBaseLineSetting).
	/// </summary>
	public partial class IfcEntity
	{
		private IfcEntities ModelExtent(string className)
		{
			IfcEntities result = new IfcEntities();
			foreach (long handle in global::Module1.GetEntityExtent(hModel, className))
			{
				result.Add(Wrap(handle));
			}
			return result;
		}

		/// <summary>
		/// The file's storeys (name and elevation in millimetres) into FloorHeightData, the storey
		/// of each element the storeys contain into FloorNames, and the floors the drawing is to
		/// have into FloorHeightNew: the drawing's own (FloorHeightPlan) and the file's that it
		/// lacks. When the drawing's names come first, a file storey at the level of a drawing
		/// floor of another name is renamed to it (ReplacedFloorNameForLoadIFCData).
		/// </summary>
		public void GetFloorHeight(Dictionary<string, IfcEntity> dicEntities)
		{
			double unit = importSettings.UnitConvertLength;
			FloorHeightSetting plan = importSettings.FloorHeightPlan ?? new FloorHeightSetting();
			importSettings.FloorHeightNew = plan.Clone();
			importSettings.ReplacedFloorNameForLoadIFCData = new Dictionary<string, string>();
			foreach (IfcEntity storey in ModelExtent("IfcBuildingStorey"))
			{
				string name = storey.GetString("Name");
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}
				double elevation = storey.GetDouble("Elevation") * unit;
				if (!importSettings.FloorHeightData.Contains(name))
				{
					importSettings.FloorHeightData.AddFloor(name, elevation, true);
				}
				if (importSettings.FlagLoadPriortyFloorName == ImportSettings.PriortyName.Drawing)
				{
					foreach (FloorHeightSetting.FloorData floor in plan)
					{
						if (floor.Name != name && System.Math.Abs(floor.Height - elevation) < 0.001)
						{
							importSettings.ReplacedFloorNameForLoadIFCData[name] = floor.Name;
						}
					}
				}
				if (!importSettings.FloorHeightNew.Contains(name) && !importSettings.ReplacedFloorNameForLoadIFCData.ContainsKey(name))
				{
					importSettings.FloorHeightNew.AddFloor(name, elevation, true);
				}
			}
			foreach (IfcEntity relation in ModelExtent("IfcRelContainedInSpatialStructure"))
			{
				IfcEntity structure = relation.GetEntity("RelatingStructure");
				if (structure == null || structure.EntityClass != "IfcBuildingStorey")
				{
					continue;
				}
				string name = structure.GetString("Name");
				foreach (IfcEntity element in relation.GetEntities("RelatedElements"))
				{
					importSettings.FloorNames[element.P21ID] = name;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The grid lines of the file (the straight axes of each IfcGrid, placed as the grid is),
		/// each with its tag and the storey that holds the grid.
		/// </summary>
		public void SetArchitectureBaseLineSetting(ArchiBaseLines baseLines)
		{
			foreach (IfcEntity grid in ModelExtent("IfcGrid"))
			{
				Point origin = Point.Empty;
				Matrix matrix = Matrix.Identity;
				grid.GetEntityPointAndMatrix(ref origin, ref matrix);
				string floorName;
				importSettings.FloorNames.TryGetValue(grid.P21ID, out floorName);
				foreach (string key in new string[] { "UAxes", "VAxes", "WAxes" })
				{
					foreach (IfcEntity axis in grid.GetEntities(key))
					{
						IfcEntity curve = axis.GetEntity("AxisCurve");
						if (curve == null || curve.EntityClass != "IfcPolyline")
						{
							continue;
						}
						PointArray points = curve.GetLocations("Points");
						if (points.Count < 2)
						{
							continue;
						}
						Point p0 = points[0];
						Point p1 = points[points.Count - 1];
						p0.op_MultiplicationAssignment(matrix);
						p1.op_MultiplicationAssignment(matrix);
						ArchiBaseLine baseLine = new ArchiBaseLine();
						baseLine.Name = axis.GetString("AxisTag");
						baseLine.FloorName = floorName ?? "";
						baseLine.IsLine = true;
						baseLine.Line = new Line(p0 + origin, p1 + origin);
						baseLines.Add(baseLine);
					}
				}
			}
			GC.KeepAlive(this);
		}
	}
}
