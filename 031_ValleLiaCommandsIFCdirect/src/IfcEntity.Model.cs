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
		/// The 22-character IFC GlobalId of a GUID (16 bytes as System.Guid lays them out): its 128
		/// bits as 2 + 20 digits of the 64-character table, most significant first.
		/// </summary>
		private static unsafe string UID_getString64FromGuid(byte* guid)
		{
			byte[] bytes = new byte[16];
			for (int i = 0; i < 16; i++)
			{
				bytes[i] = guid[i];
			}
			uint data1 = BitConverter.ToUInt32(bytes, 0);
			uint data2 = BitConverter.ToUInt16(bytes, 4);
			uint data3 = BitConverter.ToUInt16(bytes, 6);
			uint[] numbers = new uint[6];
			numbers[0] = data1 / 16777216;
			numbers[1] = data1 % 16777216;
			numbers[2] = data2 * 256 + data3 / 256;
			numbers[3] = (data3 % 256) * 65536 + bytes[8] * 256u + bytes[9];
			numbers[4] = bytes[10] * 65536u + bytes[11] * 256u + bytes[12];
			numbers[5] = bytes[13] * 65536u + bytes[14] * 256u + bytes[15];
			char[] result = new char[22];
			int index = 0;
			for (int i = 0; i < 6; i++)
			{
				int digits = i == 0 ? 2 : 4;
				uint value = numbers[i];
				for (int d = digits - 1; d >= 0; d--)
				{
					result[index + d] = cConversionTable64[(int)(value % 64)];
					value /= 64;
				}
				index += digits;
			}
			return new string(result);
		}

		private unsafe IfcEntity CreateModelInstance(string className)
		{
			IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(className);
			long handle = global::Module1.sdaiCreateInstanceBN(hModel, (sbyte*)ptr.ToPointer());
			System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
			return Wrap(handle);
		}

		/// <summary>
		/// Lengthens the swept (extruded) solids of the openings by 2 × sweepOffset, reaching
		/// sweepOffset beyond each face, so the cut goes clean through the host: a new placement
		/// moved back along the extrusion replaces Position. The changes are listed for
		/// ResetSweptSolidOpening. Plane clippings (expandPlane) are not altered here.
		/// </summary>
		private List<TagAlterationEntity> ExpendSweptSolidOpening(IfcRelVoidsItems ifcRelVoidsItems, bool expandDepth, double sweepOffset, bool expandPlane, double planeOffset, double planeInclinationAngle)
		{
			List<TagAlterationEntity> list = new List<TagAlterationEntity>();
			if (ifcRelVoidsItems == null || !expandDepth)
			{
				return list;
			}
			double offset = sweepOffset / importSettings.UnitConvertLength;
			foreach (IfcRelVoidsItem voids in ifcRelVoidsItems)
			{
				IfcEntity opening = voids.ifcOpeningEntity;
				if (opening == null)
				{
					continue;
				}
				foreach (IfcEntity representation in opening.GetRepresentations())
				{
					foreach (IfcEntity solid in representation.GetEntities("Items"))
					{
						IfcEntity position = solid.GetEntity("Position");
						IfcEntity direction = solid.GetEntity("ExtrudedDirection");
						if (solid.entityClass != "IfcExtrudedAreaSolid" || position == null || direction == null)
						{
							continue;
						}
						Point z = position.GetEntity("Axis") != null ? position.GetPoint("Axis").UnitVector() : Point.ZVector;
						Point x = position.GetEntity("RefDirection") != null ? position.GetPoint("RefDirection").UnitVector() : Point.XVector;
						Point y = Point.Cross(z, x).UnitVector();
						Point d = direction.GetPoint().UnitVector();
						Point along = x * d.X + y * d.Y + z * d.Z;
						Point location = position.GetEntity("Location") != null ? position.GetPoint("Location") : Point.Empty;
						Point moved = location - along * offset;

						TagAlterationEntity alteration = new TagAlterationEntity(solid, "Position", position);
						IfcEntity newLocation = CreateModelInstance("IfcCartesianPoint");
						newLocation.AddDoubleArr("Coordinates", moved.X, moved.Y, moved.Z);
						IfcEntity newPosition = CreateModelInstance("IfcAxis2Placement3D");
						newPosition.AddEntity("Location", newLocation);
						if (position.GetEntity("Axis") != null)
						{
							newPosition.AddEntity("Axis", position.GetEntity("Axis"));
						}
						if (position.GetEntity("RefDirection") != null)
						{
							newPosition.AddEntity("RefDirection", position.GetEntity("RefDirection"));
						}
						alteration.AlterationEntities.Add(newLocation);
						alteration.AlterationEntities.Add(newPosition);
						solid.AddEntity("Position", newPosition);
						solid.AddDouble("Depth", solid.GetDouble("Depth") + offset * 2.0);
						list.Add(alteration);
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// The engine's meshes of the element's body, by colour. The stand-in engine (stubs/
		/// IfcEngine) has no geometry kernel, so none are made and the element keeps the shapes
		/// the import builds itself.
		/// </summary>
		private PolygonMeshList CreateMeshByIfcEngine2(bool needAutoFaceDirectionFix)
		{
			return new PolygonMeshList();
		}

		/// <summary>
		/// A polyline (in the file's units) through the points of a composite curve, for profiles
		/// whose outline is one.
		/// </summary>
		private IfcEntity ConvCompositeCurve_CreatePolylineEntity(IfcEntity compositeCurve)
		{
			PointArray points = compositeCurve.GetCompositeCurvePoints(new IfcShapeItem());
			IfcEntities ifcPoints = new IfcEntities();
			if (points != null)
			{
				foreach (Point p in points)
				{
					Point q = p * (1.0 / importSettings.UnitConvertLength);
					IfcEntity point = CreateModelInstance("IfcCartesianPoint");
					point.AddDoubleArr("Coordinates", q.X, q.Y);
					ifcPoints.Add(point);
				}
			}
			IfcEntity polyline = CreateModelInstance("IfcPolyline");
			polyline.AddEntityArr("Points", ifcPoints);
			return polyline;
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
