/*
 * Wraps one instance of a native IFC model, reached through the hModel and hEntity handles and the
 * global Module1 sdai calls, and either turns it into the program's geometry or writes attributes
 * back into it. On import, GetShapeData walks the entity's representations, sends each item
 * through LoadShape to a profile, clipping, brep or mapped-item loader, places the results with
 * GetEntityPointAndMatrix and then offers frame members to simpler sweep conversions.
 * CreateMeshByIfcEngine instead prunes and temporarily stretches opening relations, has the engine
 * mesh the element, restores the openings and applies the site placement. Face sets go through
 * GetCfsFaces, AppendMeshListFace and AppendMeshListPoints, which cache faces, cut their holes and
 * triangulate them. On export the Add* methods marshal keys and values to unmanaged memory, with
 * StringConvert escaping text; import members read importSettings and the string writers read
 * exportSettings, so each needs the matching constructor.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using RectangleF = System.Drawing.RectangleF;

namespace ValleLia.Commands.IFCdirect
{
	public partial class IfcEntity
	{
		/// <summary>
		/// Records one attribute of Entity, named Key, that was replaced while openings were
		/// stretched: what to put back (ResetEntity, or ResetEntities when IsArray) and the
		/// temporary entities created for the change (AlterationEntities), which
		/// ResetSweptSolidOpening deletes once meshing is done.
		/// </summary>
		public class TagAlterationEntity
		{
			private IfcEntity entity;

			private IfcEntities alterationEntities;

			private IfcEntities resetEntities;

			private IfcEntity resetEntity;

			/// <summary>
			/// True only when the constructor taking an IfcEntities reset list was used; in that
			/// case resetEntity stays null, and with the other constructor resetEntities stays
			/// null.
			/// </summary>
			private bool isArray;

			private string key;

			public bool IsArray
			{
				[return: MarshalAs(UnmanagedType.U1)]
				get => isArray;
			}

			public IfcEntities AlterationEntities => alterationEntities;

			public IfcEntities ResetEntities => resetEntities;

			public IfcEntity ResetEntity => resetEntity;

			public IfcEntity Entity => entity;

			public string Key => key;

			/// <summary>
			/// Single-entity form: keeps one reset entity, starts an empty AlterationEntities list
			/// and leaves isArray false.
			/// </summary>
			public TagAlterationEntity(IfcEntity entity, string key, IfcEntity resetEntity)
			{
				this.entity = entity;
				alterationEntities = new IfcEntities();
				this.resetEntity = resetEntity;
				this.key = key;
				isArray = false;
			}

			/// <summary>
			/// List form: keeps the reset list, starts an empty AlterationEntities list and sets
			/// isArray true.
			/// </summary>
			public TagAlterationEntity(IfcEntity entity, string key, IfcEntities resetEntities)
			{
				this.entity = entity;
				alterationEntities = new IfcEntities();
				this.resetEntities = resetEntities;
				this.key = key;
				isArray = true;
			}
		}

		private const string cConversionTable64 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

		/// <summary>
		/// CreateMeshByIfcEngine passes the literals 1.0, 2.0 and 0.5, equal to these three values,
		/// to ExpendSweptSolidOpening, and 1.0 again to ResetSweptSolidOpening.
		/// </summary>
		private const double defaultAlterationSweptOpeningSweepOffset = 1.0;

		private const double defaultAlterationSweptOpeningPlaneOffset = 2.0;

		private const double defaultAlterationSweptOpeningPlaneInclinationAngle = 0.5;

		/// <summary>
		/// Text given to the import constructor; EntityName reads it as a '|'-separated pair and
		/// returns the part after the first '|'.
		/// </summary>
		private string entityName;

		private string entityClass;

		private string guid;

		private string p21id;

		/// <summary>
		/// Native handles passed as they are to the Module1 sdai functions; hEntity picks out this
		/// instance for every attribute write and for deletion.
		/// </summary>
		public long hModel;

		public long hEntity;

		/// <summary>
		/// Set only by the import constructor; GetShapeData, CreateMeshByIfcEngine, GetLength and
		/// the other import members read it without a null check.
		/// </summary>
		private ImportSettings importSettings;

		/// <summary>
		/// Set only by the export constructor; AddString and AddStringArr read its StringTypeSJis
		/// flag.
		/// </summary>
		private ExportSettings exportSettings;

		public string ProfileName;

		public string DebugShapeClass;

		public string DebugSweptClass;

		/// <summary>
		/// When set, the class tests for doors, windows, columns, beams, walls, slabs, ceilings,
		/// roofs and footings also ask the parent, and through it every further ancestor, so a part
		/// takes its parent's category.
		/// </summary>
		public IfcEntity ParentEntity;

		/// <summary>
		/// Equal to the literal 6 that LoadShapeMappedItem passes to Calc.Round when it rounds the
		/// mapping scales.
		/// </summary>
		public const int RoundLevel = 6;

		public StringCollection ExportPset;

		public string EntityClass => entityClass;

		public string EntityGroup
		{
			get
			{
				if (!string.IsNullOrEmpty(entityName))
				{
					string[] array = entityName.Split('|');
					if (array.Length != 0)
					{
						_ = string.IsNullOrEmpty(array[0]);
					}
				}
				GC.KeepAlive(this);
				return entityName;
			}
		}

		/// <summary>
		/// Returns the second '|'-separated field of entityName when it is present and not empty,
		/// otherwise a fixed fallback label; for example "Walls|W1" gives "W1", while "Walls" and
		/// "Walls|" both give the fallback.
		/// </summary>
		public string EntityName
		{
			get
			{
				string result = "その他";
				if (!string.IsNullOrEmpty(entityName))
				{
					string[] array = entityName.Split('|');
					if (array.Length > 1 && !string.IsNullOrEmpty(array[1]))
					{
						result = array[1];
					}
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		public string GUID => guid;

		public string P21ID => p21id;

		/// <summary>
		/// Import constructor: keeps the name and import settings and leaves exportSettings null,
		/// then finishes in InitializeInstance.
		/// </summary>
		public IfcEntity(long hmodel, long hentity, string name, ImportSettings settings)
		{
			hModel = hmodel;
			hEntity = hentity;
			entityName = name;
			importSettings = settings;
			InitializeInstance();
		}

		/// <summary>
		/// Export constructor: leaves entityName and importSettings null, so only export-side
		/// members can be used on the result.
		/// </summary>
		public IfcEntity(long hmodel, long hentity, ExportSettings settings)
		{
			hModel = hmodel;
			hEntity = hentity;
			exportSettings = settings;
			InitializeInstance();
		}

		/// <summary>
		/// Copies the 16 bytes of a new Guid into unmanaged memory so that UID_getString64FromGuid
		/// can read them through a raw pointer, then frees that block before returning the string.
		/// </summary>
		private static unsafe string CreateNewUID()
		{
			byte[] array = Guid.NewGuid().ToByteArray();
			IntPtr intPtr = Marshal.AllocHGlobal(array.Length);
			Marshal.Copy(array, 0, intPtr, array.Length);
			string result = UID_getString64FromGuid((byte*)intPtr.ToPointer());
			Marshal.FreeHGlobal(intPtr);
			return result;
		}

		/// <summary>
		/// Returns false for the four identifiers Axis, Plan, Annotation and FootPrint and true for
		/// anything else, null included, so GetShapeData loads only the remaining representations.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool IsLoadRepresentationIdentifier(string representationIdentifier)
		{
			if (!(representationIdentifier == "Axis") && !(representationIdentifier == "Plan") && !(representationIdentifier == "Annotation") && !(representationIdentifier == "FootPrint"))
			{
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsOpeningElement()
		{
			bool result = entityClass == "IfcOpeningElement";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same pattern as the other class tests: a match on this entity's class returns true at
		/// once; otherwise the answer comes from ParentEntity, recursively, and is false when the
		/// chain ends without a match.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDoor()
		{
			if (entityClass == "IfcDoor")
			{
				GC.KeepAlive(this);
				return true;
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsDoor())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsWindow()
		{
			if (entityClass == "IfcWindow")
			{
				GC.KeepAlive(this);
				return true;
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsWindow())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A door or a window, each also found through the parent chain.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFixture()
		{
			if (!IsDoor())
			{
				return IsWindow();
			}
			return true;
		}

		/// <summary>
		/// Both the plain and the standard-case class names count; the beam and wall tests below
		/// follow the same two-name rule.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsColumn()
		{
			if (!(entityClass == "IfcColumn") && !(entityClass == "IfcColumnStandardCase"))
			{
				IfcEntity parentEntity = ParentEntity;
				if (parentEntity != null && parentEntity.IsColumn())
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsBeam()
		{
			if (!(entityClass == "IfcBeam") && !(entityClass == "IfcBeamStandardCase"))
			{
				IfcEntity parentEntity = ParentEntity;
				if (parentEntity != null && parentEntity.IsBeam())
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsWall()
		{
			if (!(entityClass == "IfcWallStandardCase") && !(entityClass == "IfcWall"))
			{
				IfcEntity parentEntity = ParentEntity;
				if (parentEntity != null && parentEntity.IsWall())
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSlab()
		{
			if (entityClass == "IfcSlab")
			{
				GC.KeepAlive(this);
				return true;
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsSlab())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsCeiling()
		{
			if (entityClass == "IfcCovering")
			{
				// A covering counts as a ceiling only when its PredefinedType attribute reads back
				// exactly as the STEP enumeration text .CEILING.; coverings of any other type fall
				// through to the parent check.
				string b = ".CEILING.";
				if (GetString("PredefinedType") == b)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsCeiling())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRoof()
		{
			if (entityClass == "IfcRoof")
			{
				GC.KeepAlive(this);
				return true;
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsRoof())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFooting()
		{
			if (entityClass == "IfcFooting")
			{
				GC.KeepAlive(this);
				return true;
			}
			IfcEntity parentEntity = ParentEntity;
			if (parentEntity != null && parentEntity.IsFooting())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Groups the structural categories; GetShapeData uses the result to decide whether breps
		/// are offered to the rectangle-sweep conversion.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFrame()
		{
			if (!IsColumn() && !IsBeam() && !IsWall() && !IsSlab() && !IsCeiling() && !IsRoof())
			{
				return IsFooting();
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSpace()
		{
			bool result = entityClass == "IfcSpace";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Matches the two boolean result classes only; unlike the member tests, it does not
		/// consult ParentEntity.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsBooleanClipping()
		{
			bool result = entityClass == "IfcBooleanClippingResult" || entityClass == "IfcBooleanResult";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Collects every loadable item of every kept representation as IfcShapeItem objects in
		/// model coordinates, records which item classes could not be loaded, and then offers the
		/// items to sweep conversions that depend on this entity's category. Needs importSettings,
		/// so it works only on instances built with the import constructor. cacheCfsFaces is handed
		/// to every shape item so that face sets shared between items are meshed once.
		/// </summary>
		public IfcShapeItems GetShapeData(CacheCfsFaces cacheCfsFaces)
		{
			StringCollection stringCollection = new StringCollection();
			IfcShapeItems ifcShapeItems = new IfcShapeItems();
			// GetRepresentations yields nothing when the entity has no Representation, and the
			// result is then an empty IfcShapeItems.
			foreach (IfcEntity current in GetRepresentations())
			{
				string @string = current.GetString("RepresentationIdentifier");
				if (!IsLoadRepresentationIdentifier(@string))
				{
					continue;
				}
				string string2 = current.GetString("RepresentationType");
				// Representations of these types hold curves or boxes rather than solids, so none
				// of their items are loaded.
				if (string2 == "GeometricSet" || string2 == "Annotation2D" || string2 == "BoundingBox" || string2 == "GeometricCurveSet")
				{
					continue;
				}
				foreach (IfcEntity current2 in current.GetEntities("Items"))
				{
					// Each item gets its own error list and its own temporary item list, so a
					// failure is reported against the item that caused it.
					StringCollection stringCollection2 = new StringCollection();
					IfcShapeItems ifcShapeItems2 = new IfcShapeItems();
					bool isLoaded;
					// A mapped item can expand into several shape items, one per item of the
					// mapped representation, so it fills the temporary list itself.
					if (current2.entityClass == "IfcMappedItem")
					{
						isLoaded = LoadShapeMappedItem(current2, ifcShapeItems2, stringCollection2, current.p21id, cacheCfsFaces);
					}
					else
					{
						// Any other item becomes exactly one shape item that carries the
						// representation's P21 id and this entity as its owner.
						IfcShapeItem ifcShapeItem = new IfcShapeItem();
						ifcShapeItem.CacheCfsFaces = cacheCfsFaces;
						ifcShapeItem.IfcEntity = this;
						ifcShapeItem.AddP21ID(current.p21id);
						isLoaded = LoadShape(current2, ifcShapeItem, stringCollection2);
						ifcShapeItems2.Add(ifcShapeItem);
					}
					// The placement depends only on this entity, so every item of every
					// representation gets the same rotation followed by the same offset.
					Point location = default(Point);
					Matrix matrix = Matrix.Identity;
					GetEntityPointAndMatrix(ref location, ref matrix);
					for (int i = 0; i < ifcShapeItems2.Count; i++)
					{
						IfcShapeItem ifcShapeItem = ifcShapeItems2[i];
						ifcShapeItem.RotateAll(matrix);
						ifcShapeItem.MoveAll(location);
						ifcShapeItem.EntityClass = current2.entityClass;
						ifcShapeItems.Add(ifcShapeItem);
						// A failed load marks the whole result as an error shape, but only through
						// items that were actually added; a load that produced no item leaves the
						// flag as it was.
						if (!isLoaded)
						{
							ifcShapeItems.ErrorShape = true;
						}
						if (ifcShapeItem.SurfaceModel)
						{
							ifcShapeItems.SurfaceModel = true;
						}
					}
					// Each failed class becomes a key such as "W1 - IfcWall
					// (Body-SweptSolid-IfcTrapeziumProfileDef)" mapped to this entity's P21 id;
					// duplicate keys keep the first entry.
					foreach (string item in stringCollection2)
					{
						// A nested IfcMappedItem reaching LoadShape falls through every branch and
						// is recorded as failed; it is left out of the report here.
						if (!(item == "IfcMappedItem"))
						{
							string errorText = EntityName + " - " + entityClass + " (" + @string + "-" + current.GetString("RepresentationType") + "-" + item + ")";
							if (!ifcShapeItems.ErrorText.ContainsKey(errorText))
							{
								ifcShapeItems.ErrorText[errorText] = p21id;
							}
							if (!stringCollection.Contains(item))
							{
								stringCollection.Add(item);
							}
						}
					}
				}
			}
			// The collected class names are joined with commas in the order they were first seen;
			// an unsupported profile, for instance, gives
			// "IfcTrapeziumProfileDef,IfcExtrudedAreaSolid", because the profile loader records
			// the profile and LoadShape then records the solid.
			if (ifcShapeItems.ErrorShape)
			{
				string text = "";
				int joinedCount = 0;
				foreach (string item2 in stringCollection)
				{
					if (joinedCount != 0)
					{
						text += ",";
					}
					text += item2;
					joinedCount++;
				}

				importSettings.ExcelReport.AddEntity(this, ImportExcelReport.PolygonMeshByIfcEngineReason.DifficultShape, text);
			}
			using (List<IfcShapeItem>.Enumerator enumerator3 = ifcShapeItems.GetEnumerator())
			{
				if (enumerator3.MoveNext())
				{
					do
					{
						IfcShapeItem current3 = enumerator3.Current;
						// The debug setting can turn the rectangle conversion off; otherwise every
						// frame item is offered to it.
						if (!importSettings.DebugNotConvertRectangleBrep && IsFrame())
						{
							current3.BrepConvertToRectangleSweep(entityClass);
						}
						if (!importSettings.DebugNotConvertFigureSweep)
						{
							bool isWall = IsWall();
							bool isColumn = IsColumn();
							bool isBeam = IsBeam();
							bool isFooting = IsFooting();
							// Conversions are tried in a fixed order: columns first get the
							// O-shape attempt, then walls, columns, beams and footings get the
							// rectangle attempt, walls the trapezoid one, and columns, beams and
							// footings the H-shape one, with the circle attempt last and for
							// columns only. Whether each attempt changes the item is decided
							// inside IfcShapeItem.
							if (isColumn)
							{
								current3.ConvertToOShapeSweep();
							}
							if (isWall || isColumn || isBeam || isFooting)
							{
								current3.ConvertToRectangleSweep();
								if (isWall)
								{
									current3.ConvertToTrapezoidSweep();
								}
								if (isColumn || isBeam || isFooting)
								{
									current3.ConvertToHShapeSweep();
									if (isColumn)
									{
										current3.ConvertToCircleSweep();
									}
								}
							}
						}
					}
					while (enumerator3.MoveNext());
				}
			}
			GC.KeepAlive(this);
			return ifcShapeItems;
		}

		/// <summary>
		/// Computes this entity's absolute position and orientation by walking ObjectPlacement and
		/// then PlacementRelTo from the local placement outwards. At each level the point gathered
		/// so far is first rotated by that level's orientation and then offset by its location, and
		/// the level's matrix is multiplied on the left of the running matrix. Example without
		/// rotation: a child location (1,0,0) under a parent at (10,0,0) gives (11,0,0). With no
		/// ObjectPlacement the outputs stay Empty and Identity and the site placement is not
		/// applied.
		/// </summary>
		public void GetEntityPointAndMatrix(ref Point entPoint, ref Matrix entMatrix)
		{
			entPoint = Point.Empty;
			entMatrix = Matrix.Identity;
			IfcEntity entity = GetEntity("ObjectPlacement");
			if (entity != null)
			{
				do
				{
					IfcEntity entity2 = entity.GetEntity("RelativePlacement");
					if (entity2 != null)
					{
						Point point = entity2.GetLocation("Location");
						Point p = entity2.GetPoint("RefDirection").UnitVector();
						GC.KeepAlive(entity2);
						Point point2 = p;
						Point p2 = entity2.GetPoint("Axis").UnitVector();
						GC.KeepAlive(entity2);
						Point point3 = p2;
						Point normal = point3;
						// When Axis and RefDirection are not perpendicular, RefDirection is
						// rebuilt as (Axis × RefDirection) × Axis, which keeps its component in
						// the plane normal to Axis, so FromPlane gets an orthogonal pair.
						if (!Point.IsVertical(point3, point2))
						{
							Point p3 = Point.Cross(normal, point2);
							Point p4 = Point.Cross(p3.UnitVector(), normal);
							point2 = p4.UnitVector();
						}
						// A level whose axes are missing or already match X and Z adds no
						// rotation, only its location.
						if (!point2.IsEmpty() && !normal.IsEmpty() && (!Point.XVector.IsNear(point2) || !Point.ZVector.IsNear(normal)))
						{
							Matrix p5 = Matrix.FromPlane(normal, point2);
							entPoint.op_MultiplicationAssignment(p5);
							Matrix p6 = p5 * entMatrix;
							entMatrix = p6;
						}
						entPoint.op_AdditionAssignment(point);
					}
					// Moves one level out; the loop ends at the first placement without a parent.
					entity = entity.GetEntity("PlacementRelTo");
				}
				while (entity != null);
				ImportSettings importSettings = this.importSettings;
				if (importSettings != null && importSettings.IsSetSitePlacement)
				{
					Point sitePlacementPoint = importSettings.SitePlacementPoint;
					// With FlagSiteMoveZAngle the site height is dropped and the site rotation
					// below is skipped; FlagSiteMoveXY drops the horizontal site offset.
					if (importSettings.FlagSiteMoveZAngle)
					{
						sitePlacementPoint.Z = 0.0;
					}
					if (importSettings.FlagSiteMoveXY)
					{
						sitePlacementPoint.X = 0.0;
						sitePlacementPoint.Y = 0.0;
					}
					// The site offset is added before the site rotation is applied, so the offset
					// is rotated together with the entity's point.
					entPoint.op_AdditionAssignment(sitePlacementPoint);
					ImportSettings importSettings2 = this.importSettings;
					if (!importSettings2.FlagSiteMoveZAngle)
					{
						entPoint.op_MultiplicationAssignment(importSettings2.SitePlacementMatrix);
						Matrix m = this.importSettings.SitePlacementMatrix * entMatrix;
						entMatrix = m;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Meshes the element through CreateMeshByIfcEngine2 after preparing its opening relations,
		/// then applies the site placement to the meshes. The order matters: openings are stretched
		/// first, relations that should not cut are deleted from the native model, the mesh is
		/// made, and only then are the stretched openings restored. Relations are removed from
		/// ifcRelVoidsItems itself, so the caller's list is changed too.
		/// </summary>
		public PolygonMeshList CreateMeshByIfcEngine(IfcRelVoidsItems ifcRelVoidsItems, [MarshalAs(UnmanagedType.U1)] bool isSurfaceModel, [MarshalAs(UnmanagedType.U1)] bool isNeedAutoFaceDirectionFixForIfcEngine)
		{
			SortItem sortItem = null;
			List<TagAlterationEntity> list = null;
			ImportSettings importSettings = this.importSettings;
			// Stretching runs when either debug switch is off; the depth and plane parts are
			// enabled separately by their own switch.
			if (!importSettings.DebugIfcEngineNotExpendSweepOpeningDepth || !importSettings.DebugIfcEngineNotExpendSweepOpeningPlane)
			{
				list = ExpendSweptSolidOpening(ifcRelVoidsItems, !importSettings.DebugIfcEngineNotExpendSweepOpeningDepth, 1.0, !importSettings.DebugIfcEngineNotExpendSweepOpeningPlane, 2.0, 0.5);
			}
			ImportSettings importSettings2 = this.importSettings;
			// Debug filtering by P21 id: an opening is kept only if DebugSortP21ID contains its id
			// with a comma on both sides, so a list written ",12,34," keeps openings 12 and 34,
			// while "12,34" keeps neither.
			if (importSettings2.DebugSortP21IDEnabled && !string.IsNullOrEmpty(importSettings2.DebugSortP21ID) && !this.importSettings.DebugSortP21IDIncludeOpeningRelation && ifcRelVoidsItems != null && ifcRelVoidsItems.Count > 0)
			{
				// The list is walked backwards so RemoveAt does not shift the entries still to be
				// visited.
				for (int index = ifcRelVoidsItems.Count - 1; index >= 0; index--)
				{
					IfcRelVoidsItem ifcRelVoidsItem = ifcRelVoidsItems[index];
					if (ifcRelVoidsItem != null && ifcRelVoidsItem.ifcOpeningEntity != null)
					{
						string p21id = ifcRelVoidsItem.ifcOpeningEntity.p21id;
						string text = ",";
						// A rejected opening has its relation instance deleted from the native
						// model before meshing, as well as being dropped from the list.
						if (!this.importSettings.DebugSortP21ID.Contains(text + p21id + text))
						{
							IfcEntity ifcRelVoidsElement = ifcRelVoidsItem.ifcRelVoidsElement;
							if (ifcRelVoidsElement != null)
							{
								IfcEntity ifcEntity = ifcRelVoidsElement;
								global::Module1.sdaiDeleteInstance(ifcEntity.hEntity);
								GC.KeepAlive(ifcEntity);
							}
							ifcRelVoidsItems.RemoveAt(index);
						}
					}
				}
			}
			if (ifcRelVoidsItems != null && ifcRelVoidsItems.Count > 0)
			{
				for (int index = ifcRelVoidsItems.Count - 1; index >= 0; index--)
				{
					IfcRelVoidsItem ifcRelVoidsItem2 = ifcRelVoidsItems[index];
					if (ifcRelVoidsItem2 == null || ifcRelVoidsItem2.ifcOpeningEntity == null)
					{
						continue;
					}
					sortItem = null;
					string key = ifcRelVoidsItem2.ifcOpeningEntity.p21id;
					// Any opening missing from SortEntity, mapped to null or not marked IsSelect
					// is removed the same way, so only selected openings remain as relations when
					// the engine meshes.
					if (!this.importSettings.SortEntity.TryGetValue(key, out sortItem) || sortItem == null || !sortItem.IsSelect)
					{
						IfcEntity ifcRelVoidsElement2 = ifcRelVoidsItem2.ifcRelVoidsElement;
						if (ifcRelVoidsElement2 != null)
						{
							IfcEntity ifcEntity2 = ifcRelVoidsElement2;
							global::Module1.sdaiDeleteInstance(ifcEntity2.hEntity);
							GC.KeepAlive(ifcEntity2);
						}
						ifcRelVoidsItems.RemoveAt(index);
					}
				}
			}
			// A face-direction pass is requested when the caller asks for one for the engine, or
			// when the geometry is a surface model and the settings flag is on.
			bool needAutoFaceDirectionFix = isNeedAutoFaceDirectionFixForIfcEngine || (isSurfaceModel && this.importSettings.FlagFaceDirectionFix);
			PolygonMeshList result = CreateMeshByIfcEngine2(needAutoFaceDirectionFix);
			if (list != null)
			{
				// Restores the stretched openings with the same 1.0 sweep offset used to stretch
				// them, after the mesh has been made from the stretched shapes.
				ResetSweptSolidOpening(list, 1.0);
			}
			string empty = string.Empty;
			// The face count is logged whether or not a face-direction pass was requested.
			empty = ",,,FaceDirectionFix," + result.FaceCount();
			importSettings.WriteLog(empty);
			ImportSettings importSettings3 = this.importSettings;
			if (importSettings3 != null)
			{
				// Same site rules as GetEntityPointAndMatrix: FlagSiteMoveZAngle drops the site
				// height and the site rotation, FlagSiteMoveXY drops the horizontal offset; each
				// mesh is moved first and rotated afterwards.
				Point point = importSettings3.SitePlacementPoint;
				if (importSettings3.FlagSiteMoveZAngle)
				{
					point.Z = 0.0;
				}
				if (importSettings3.FlagSiteMoveXY)
				{
					point.X = 0.0;
					point.Y = 0.0;
				}
				foreach (PolygonMesh item in result)
				{
					if (!point.IsEmpty())
					{
						PointF offset = (PointF)point;
						item.Move(offset);
					}
					ImportSettings importSettings4 = this.importSettings;
					if (!importSettings4.FlagSiteMoveZAngle)
					{
						item.Rotate(importSettings4.SitePlacementMatrix);
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Draws new ids until one is not already in guids; the new id is not added to the
		/// collection, so the caller must add it to keep later calls unique.
		/// </summary>
		public static string GetUID(StringCollection guids)
		{
			string text;
			do
			{
				text = CreateNewUID();
			}
			while (guids.Contains(text));
			return text;
		}

		/// <summary>
		/// Encodes text for STEP string values and returns only the encoded body, without
		/// surrounding quotes; null or empty input gives "". Backslash and apostrophe are doubled
		/// in both modes, for example "it's" becomes "it''s". With isSjis each character is judged
		/// by its code page 932 bytes, otherwise by whether it is ASCII, and non-ASCII characters
		/// are written in the \X2\ hexadecimal form.
		/// </summary>
		public static string StringConvert([MarshalAs(UnmanagedType.U1)] bool isSjis, string value)
		{
			string text = "";
			if (!string.IsNullOrEmpty(value))
			{
				if (isSjis)
				{
					// Characters are handled one UTF-16 unit at a time through Substring(i, 1).
					Encoding encoding = Encoding.GetEncoding(932);
					for (int i = 0; i < value.Length; i++)
					{
						string character = value.Substring(i, 1);
						if (!(character == "\\") && !(character == "'"))
						{
							byte[] bytes = encoding.GetBytes(character);
							// A character that encodes to one byte below 128 is written as it is.
							if (bytes.Length == 1)
							{
								byte b = bytes[0];
								if (b < 128)
								{
									text += character;
								}
								else
								{
									// A single byte of 128 or more is shifted down by 128 and the
									// lower character is written after \S\, the ISO 10303-21
									// escape that adds 128 to the next character; when the shifted
									// character is an apostrophe, the byte is written as \X\A7
									// instead (0x27 plus 128), so no bare apostrophe appears.
									bytes[0] = (byte)(b - 128);
									string @string = encoding.GetString(bytes);
									if (@string == "'")
									{
										text += "\\X\\A7";
									}
									else
									{
										text = text + "\\S\\" + @string;
									}
								}
							}
							else
							{
								// A two-byte character becomes two \X\ escapes, one per byte in
								// order, for example bytes 0x82 and 0xA0 give "\X\82\X\A0";
								// ToString("X") does not pad, and code page 932 lead and trail
								// bytes are at least 0x40, so both come out as two digits.
								byte b2 = bytes[0];
								text = text + "\\X\\" + b2.ToString("X");
								b2 = bytes[1];
								text = text + "\\X\\" + b2.ToString("X");
							}
						}
						else
						{
							text = text + character + character;
						}
					}
				}
				else
				{
					// inHexRun records whether an \X2\ ... \X0\ run is open. Consecutive non-ASCII
					// characters share one run, and the run is closed before the next ASCII
					// character or at the end of the string.
					bool inHexRun = false;
					_ = Encoding.Unicode;
					Encoding uTF = Encoding.UTF8;
					for (int j = 0; j < value.Length; j++)
					{
						string character = value.Substring(j, 1);
						byte[] bytes2 = uTF.GetBytes(character);
						// A character is treated as ASCII when its UTF-8 form is a single byte
						// below 128; reaching one closes any open hexadecimal run first.
						if (bytes2.Length == 1 && bytes2[0] < 128)
						{
							if (inHexRun)
							{
								text += "\\X0\\";
								inHexRun = false;
							}
							if (!(character == "\\") && !(character == "'"))
							{
								text += character;
							}
							else
							{
								text = text + character + character;
							}
							continue;
						}
						if (!inHexRun)
						{
							text += "\\X2\\";
							inHexRun = true;
						}
						// Each non-ASCII character adds four hex digits inside the run:
						// Encoding.Unicode gives its UTF-16 bytes low byte first, and they are
						// written high byte first, so "aé" becomes "a\X2\00E9\X0\".
						byte[] bytes3 = Encoding.Unicode.GetBytes(character);
						if (bytes3.Length == 1)
						{
							byte b7 = bytes3[0];
							string lowByteHex = b7.ToString("X");
							if (lowByteHex.Length == 1)
							{
								lowByteHex = "0" + lowByteHex;
							}
							text = text + "00" + lowByteHex;
							continue;
						}
						byte b3 = bytes3[1];
						string hexDigits = b3.ToString("X");
						if (hexDigits.Length == 1)
						{
							hexDigits = "0" + hexDigits;
						}
						text += hexDigits;
						b3 = bytes3[0];
						hexDigits = b3.ToString("X");
						if (hexDigits.Length == 1)
						{
							hexDigits = "0" + hexDigits;
						}
						text += hexDigits;
					}
					if (inHexRun)
					{
						text += "\\X0\\";
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Splits a face into smaller faces until each piece is overlapped by at most 10 openings
		/// or is smaller than 1000 in both directions, and maps every piece to the openings whose
		/// bounding ranges overlap it. The overlap test compares bounding rectangles only, so an
		/// opening can be listed for a piece its outline never touches. Recursion always passes the
		/// already filtered list, so each level tests fewer openings.
		/// </summary>
		public static Dictionary<Polyface, Point2DArrayArray> DividePolyface(Polyface clipPolyface, Point2DArrayArray openingVtxsList)
		{
			Dictionary<Polyface, Point2DArrayArray> dictionary = new Dictionary<Polyface, Point2DArrayArray>();
			List<RectangleF> list = new List<RectangleF>();
			foreach (Point2DArray item in openingVtxsList)
			{
				RectangleF range = item.GetRange();
				list.Add(range);
			}
			RectangleF range2 = clipPolyface.Vertexs.GetRange();
			Point2DArrayArray point2DArrayArray = new Point2DArrayArray();
			for (int i = 0; i < list.Count; i++)
			{
				RectangleF rectangleF = list[i];
				if (RectangleF.Intersect(range2, rectangleF) != RectangleF.Empty)
				{
					point2DArrayArray.Add(openingVtxsList[i]);
				}
			}
			// At most 10 overlapping openings, or a face below 1000 in both width and height,
			// stops the splitting and maps the face as it is to the overlapping openings.
			if (point2DArrayArray.Count > 10)
			{
				if (range2.Width >= 1000f || range2.Height >= 1000f)
				{
					double halfHeight = (double)range2.Height * 0.5;
					double middleY = (double)range2.Y + halfHeight;
					double halfWidth = (double)range2.Width * 0.5;
					// The centre of the face's 2D range is turned into a 3D point through the
					// face's origin plus X along Vector and Y along YVector.
					Point2D p = new Point2D((double)range2.X + halfWidth, middleY);
					Plane plane = default(Plane);
					Point p2 = clipPolyface.YVector * p.Y;
					Point p3 = clipPolyface.Vector * p.X;
					Point point = clipPolyface.Point + p3 + p2;
					plane.Point = point;
					// The cut runs across the longer side. Example: a 2400 by 800 face with 12
					// overlapping openings is cut at its centre into two 1200 by 800 pieces; a
					// piece that still overlaps more than 10 openings is cut again into 600 by 800
					// pieces, where the size rule stops the recursion.
					if (range2.Width > range2.Height)
					{
						plane.Normal = clipPolyface.Vector;
					}
					else
					{
						plane.Normal = clipPolyface.YVector;
					}
					List<Line> cutLines = new List<Line>();
					// The face is clipped by the plane, then by the same plane with its normal
					// reversed, and the pieces from both calls are divided again.
					List<Polyface> pieces = clipPolyface.Cliping(plane, cutLines);
					plane.Normal.Reverse();
					pieces.AddRange(clipPolyface.Cliping(plane));
					foreach (Polyface item2 in pieces)
					{
						// Results from the pieces are merged into one dictionary keyed by the
						// piece faces.
						Dictionary<Polyface, Point2DArrayArray> dictionary2 = DividePolyface(item2, point2DArrayArray);
						foreach (Polyface key in dictionary2.Keys)
						{
							dictionary[key] = dictionary2[key];
						}
					}
				}
				else
				{
					dictionary[clipPolyface] = point2DArrayArray;
				}
			}
			else
			{
				dictionary[clipPolyface] = point2DArrayArray;
			}
			return dictionary;
		}

		/// <summary>
		/// Builds a Polyface whose origin is points[0] and whose normal comes from the first pair
		/// of consecutive edges that are not parallel, then stores the points in it. Needs at least
		/// three points, since indexes 0 to 2 are read unconditionally. Whatever SetPoints returns
		/// is handed back in reverse; the mesh builders treat true as a request to flip the
		/// winding.
		/// </summary>
		public static Polyface CreatePolyface(PointArray points, ref bool reverse)
		{
			Polyface polyface = new Polyface();
			polyface.Point = points[0];
			Point p = points[1];
			Point p2 = points[2];
			Point p3 = p2 - p;
			Point point = p3.UnitVector();
			Point p4 = points[1];
			Point p5 = points[0];
			Point p6 = p4 - p5;
			// Starting normal from the first two edges; it survives only when every pair of
			// consecutive edges is parallel, because the loop below overwrites it at the first
			// non-parallel pair, including the first pair itself.
			Point p7 = Point.Cross(p6.UnitVector(), point);
			polyface.Normal = p7;
			// Checks edge pairs ending at points 1 up to Count-2. Example:
			// (0,0),(1,0),(2,0),(2,1): the pair at point 1 is parallel, and the pair at point 2,
			// directions (1,0) and (0,1), gives the normal +Z.
			if (points.Count - 2 > 0)
			{
				int i = 1;
				while (true)
				{
					Point p8 = points[i - 1];
					Point p9 = points[i];
					Point p10 = p9 - p8;
					Point p11 = p10.UnitVector();
					Point point2 = points[i];
					int nextIndex = i + 1;
					Point p12 = points[nextIndex];
					Point p13 = p12 - point2;
					Point point3 = p13.UnitVector();
					if (!p11.IsParallel(point3))
					{
						Point p14 = Point.Cross(p11, point3);
						polyface.Normal = p14;
						break;
					}
					i = nextIndex;
					if (i - 1 >= points.Count - 2)
					{
						break;
					}
				}
			}
			Point p15 = polyface.Normal.UnitVector();
			polyface.Normal = p15;
			// Vector, the in-plane X direction, is derived from the unit normal with Vertical.
			Point p16 = polyface.Normal.Vertical();
			polyface.Vector = p16;
			reverse = polyface.SetPoints(points);
			return polyface;
		}

		/// <summary>
		/// Adds one face of a face set to meshList as triangles and quads and returns false only
		/// when the face has more than 10 holes. Bounds are rounded and merged, shifted by the
		/// shape item's MappingOrigin, and sorted into outer bounds and holes. When exactly one
		/// outer bound has holes, the holes are cut out of it in its own plane and the resulting
		/// outlines are meshed; otherwise every bound is meshed as an ordinary face.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AppendMeshListFace(PolygonMeshList meshList, IfcShapeItem ifcShapeItem, IfcEntity ifcFace)
		{
			List<PointArray> list = new List<PointArray>();
			List<PointArray> outerBounds = new List<PointArray>();
			foreach (IfcEntity item in ifcFace.GetEntities("Bounds"))
			{
				IfcEntity entity = item.GetEntity("Bound");
				item.GetBoolean("Orientation");
				if (entity == null)
				{
					continue;
				}
				IfcEntities entities = entity.GetEntities("Polygon");
				PointArray pointArray = new PointArray();
				for (int i = 0; i < entities.Count; i++)
				{
					Point location = entities[i].GetLocation();
					pointArray.Add(location);
				}
				// Points are rounded to 3 places and points closer than 0.1 are merged, so
				// duplicated or nearly equal vertices do not make degenerate edges.
				pointArray.RoundAndUnionPoints(3, 0.1, true);
				if (!ifcShapeItem.MappingOrigin.IsEmpty())
				{
					pointArray.Move(ifcShapeItem.MappingOrigin);
				}
				// IfcFaceBound entries are treated as holes and IfcFaceOuterBound entries as
				// outlines; bounds of any other class are dropped.
				if (item.entityClass == "IfcFaceBound")
				{
					list.Add(pointArray);
				}
				else if (item.entityClass == "IfcFaceOuterBound")
				{
					outerBounds.Add(pointArray);
				}
			}
			// A face with only plain bounds uses the first of them as its outline.
			if (outerBounds.Count == 0 && list.Count > 0)
			{
				outerBounds.Add(list[0]);
				list.RemoveAt(0);
			}
			// Faces with many holes are left to the engine: the item is flagged AutoCreateMesh and
			// the false result makes GetCfsFaces give up on the whole face set.
			if (list.Count > 10)
			{
				ifcShapeItem.AutoCreateMesh = true;
				GC.KeepAlive(this);
				return false;
			}
			if (outerBounds.Count == 1 && 0 < list.Count)
			{
				PointArray points = outerBounds[0];
				bool reverse = false;
				Polyface polyface = CreatePolyface(points, ref reverse);
				// When SetPoints reported a reversed order, normal and vector are negated and the
				// 2D vertices are mirrored in X and put in reverse order, which keeps the same
				// outline while the plane faces the other way.
				if (reverse)
				{
					polyface.Normal.op_MultiplicationAssignment(-1.0);
					polyface.Vector.op_MultiplicationAssignment(-1.0);
					for (int i = 0; i < polyface.Vertexs.Count; i++)
					{
						Point2D p = polyface.Vertexs[i];
						Point2D point = new Point2D(0.0 - p.X, p.Y);
						polyface.Vertexs[i] = point;
					}
					polyface.Vertexs.Reverse();
				}
				Point2DArrayArray point2DArrayArray = new Point2DArrayArray();
				// Holes are converted to the face's 2D coordinates from last to first and taken
				// out of list, so none of them is meshed again as a separate face.
				for (int index = list.Count - 1; index >= 0; index--)
				{
					Point2DArray point2DArray = polyface.CreateOpeningPoints(list[index]);
					point2DArrayArray.Add(point2DArray);
					list.RemoveAt(index);
				}
				outerBounds.Clear();
				// Large faces with many holes are first divided so that each piece receives only
				// the holes overlapping it before Opening cuts them.
				Dictionary<Polyface, Point2DArrayArray> dictionary = DividePolyface(polyface, point2DArrayArray);
				foreach (Polyface key in dictionary.Keys)
				{
					foreach (Polyface item2 in key.Opening(dictionary[key], null))
					{
						outerBounds.Add(item2.GetPoints());
					}
				}
			}
			// Whatever is still in list, which holds holes only when there was not exactly one
			// outline, is meshed as ordinary faces with the outlines.
			outerBounds.AddRange(list);
			foreach (PointArray item3 in outerBounds)
			{
				AppendMeshListPoints(meshList, item3, reverse: false);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Writes one polygon into meshList: three points become a triangle with the last point
		/// repeated as the fourth vertex, four points a quad, and longer polygons are triangulated
		/// through a Polyface. reverse writes each face with its vertices in the opposite order.
		/// Polygons of two points or fewer are ignored.
		/// </summary>
		public static void AppendMeshListPoints(PolygonMeshList meshList, PointArray points, [MarshalAs(UnmanagedType.U1)] bool reverse)
		{
			if (points.Count == 3)
			{
				Point p = points[0];
				Point p2 = points[1];
				Point p3 = points[2];
				if (reverse)
				{
					meshList.AddFace(0u, (PointF) p3, (PointF) p2, (PointF) p, (PointF) p);
				}
				else
				{
					meshList.AddFace(0u, (PointF) p, (PointF) p2, (PointF) p3, (PointF) p3);
				}
			}
			else if (points.Count == 4)
			{
				Point p4 = points[0];
				Point p5 = points[1];
				Point p6 = points[2];
				Point p7 = points[3];
				if (reverse)
				{
					meshList.AddFace(0u, (PointF) p7, (PointF) p6, (PointF) p5, (PointF) p4);
				}
				else
				{
					meshList.AddFace(0u, (PointF) p4, (PointF) p5, (PointF) p6, (PointF) p7);
				}
			}
			else
			{
				if (points.Count <= 2)
				{
					return;
				}
				// If CreatePolyface reports a reversed order, the requested winding is flipped so
				// the triangles still face the requested way.
				bool reverse2 = false;
				Polyface polyface = CreatePolyface(points, ref reverse2);
				if (reverse2)
				{
					reverse = !reverse;
				}
				PointArray points2 = polyface.GetPoints();
				// DivideTriangle returns indexes into the Polyface's own points, three per
				// triangle; the loop stops before an incomplete trailing triple.
				List<short> list = polyface.DivideTriangle();
				for (int i = 0; i < list.Count - 2; i += 3)
				{
					Point point = points2[list[i]];
					Point p9 = points2[list[i + 2 - 1]];
					Point p8 = points2[list[i + 2]];
					if (reverse)
					{
						Point p10 = p8;
						meshList.AddFace(0u, (PointF) p10, (PointF) p9, (PointF) point, (PointF) point);
					}
					else
					{
						meshList.AddFace(0u, (PointF) point, (PointF) p9, (PointF) p8, (PointF) p8);
					}
				}
			}
		}

		/// <summary>
		/// Flattens Representation.Representations into a new list; empty when the entity has no
		/// Representation.
		/// </summary>
		public IfcEntities GetRepresentations()
		{
			IfcEntities ifcEntities = new IfcEntities();
			IfcEntity entity = GetEntity("Representation");
			if (entity != null)
			{
				foreach (IfcEntity entity2 in entity.GetEntities("Representations"))
				{
					ifcEntities.Add(entity2);
				}
			}
			GC.KeepAlive(this);
			return ifcEntities;
		}

		/// <summary>
		/// Removes the native instance behind hEntity from the model; the managed object itself is
		/// left as it is.
		/// </summary>
		public void DeleteInstance()
		{
			global::Module1.sdaiDeleteInstance(hEntity);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads an IfcCircle as a Circle in length units, normal Z and start direction X; only the
		/// location of Position is read, so a rotated position keeps the X start direction.
		/// </summary>
		private Circle GetCircle()
		{
			Circle result = default(Circle);
			string key = "Radius";
			double unitConvertLength = importSettings.UnitConvertLength;
			result.Radius = GetDouble(key) * unitConvertLength;
			Point point = Point.ZVector;
			result.Normal = point;
			Point point2 = Point.XVector;
			result.Vector = point2;
			IfcEntity entity = GetEntity("Position");
			if (entity != null)
			{
				Point point3 = entity.GetLocation("Location");
				result.Center = point3;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Chains the segments of a composite curve into one point list, reversing or prepending
		/// pieces so that their ends meet, and returns null when a segment is not a polyline, a
		/// trimmed line or a trimmed circle. It also sets the shape item's SweepType, to Points by
		/// default or to Arc when the curve is two concentric arcs joined by two lines. Duplicate
		/// points are removed at the end.
		/// </summary>
		private PointArray GetCompositeCurvePoints(IfcShapeItem ifcShapeItem)
		{
			PointArray pointArray = new PointArray();
			List<object> list = new List<object>();
			PointArray pointArray2 = new PointArray();
			foreach (IfcEntity segment in GetEntities("Segments"))
			{
				IfcEntity entity = segment.GetEntity("ParentCurve");
				if (entity != null && entity.entityClass == "IfcPolyline")
				{
					pointArray = entity.GetLocations("Points");
					// Every polyline joins the chain, but only a two-point polyline is also
					// recorded as a Line for the arc-ring test below.
					if (pointArray != null && pointArray.Count == 2)
					{
						Point p = pointArray[1];
						Point p2 = pointArray[0];
						Line item = new Line(p2, p);
						list.Add(item);
					}
				}
				else if (entity != null)
				{
					IfcEntity entity2 = entity.GetEntity("BasisCurve");
					if (entity2 != null)
					{
						if (entity2.entityClass == "IfcLine")
						{
							Line trimmedLine = entity.GetTrimmedLine();
							pointArray = new PointArray();
							pointArray.Add(trimmedLine.S);
							pointArray.Add(trimmedLine.E);
							list.Add(trimmedLine);
						}
						else
						{
							if (!(entity2.entityClass == "IfcCircle"))
							{
								GC.KeepAlive(this);
								return null;
							}
							Arc trimmedArc = entity.GetTrimmedArc();
							// A trimmed arc is divided into points for the chain and kept whole in
							// list for the arc-ring test.
							pointArray = trimmedArc.Divide();
							list.Add(trimmedArc);
						}
					}
					else
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return null;
				}
				if (pointArray == null || pointArray.Count <= 0)
				{
					continue;
				}
				// The first usable segment starts the chain as it is.
				if (pointArray2.Count == 0)
				{
					pointArray2.Add(pointArray);
					continue;
				}
				Point point = pointArray[0];
				Point point2 = pointArray2[pointArray2.Count - 1];
				double startToEnd = point2.Distance(point);
				Point point3 = pointArray[pointArray.Count - 1];
				Point point4 = pointArray2[pointArray2.Count - 1];
				double endToEnd = point4.Distance(point3);
				Point point5 = pointArray[0];
				Point point6 = pointArray2[0];
				double startToStart = point6.Distance(point5);
				Point point7 = pointArray[pointArray.Count - 1];
				Point point8 = pointArray2[0];
				double endToStart = point8.Distance(point7);
				// Each new piece is attached by the closest pair of ends. Example: the chain ends
				// at (10,0); a piece (10,0)-(10,5) has start-to-end distance 0 and is appended,
				// while (10,5)-(10,0) has end-to-end distance 0 and is reversed first.
				if (startToEnd < endToEnd && startToEnd < startToStart && startToEnd < endToStart)
				{
					pointArray2.Add(pointArray);
				} else if (endToEnd < startToStart && endToEnd < endToStart)
				{
					pointArray.Reverse();
					pointArray2.Add(pointArray);
				} else if (startToStart < endToStart)
				{
					// When the starts are closest, the chain itself is reversed so its old start
					// becomes the joining end.
					pointArray2.Reverse();
					pointArray2.Add(pointArray);
				}
				else
				{
					// Otherwise the piece's end is nearest the chain's start, so the chain is
					// appended to the piece and the piece becomes the new chain.
					pointArray.Add(pointArray2);
					pointArray2 = pointArray;
				}
			}
			if (ifcShapeItem != null)
			{
				ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
			}
			// Four segments alternating line, arc, line, arc, in either phase, whose arcs have the
			// same centre describe a curved wall band.
			if (list.Count == 4)
			{
				Arc arc = default(Arc);
				Arc arc2 = default(Arc);
				if (list[0].GetType() == typeof(Line) && list[1].GetType() == typeof(Arc) && list[2].GetType() == typeof(Line) && list[3].GetType() == typeof(Arc))
				{
					arc = (Arc)list[1];
					arc2 = (Arc)list[3];
				}
				else if (list[0].GetType() == typeof(Arc) && list[1].GetType() == typeof(Line) && list[2].GetType() == typeof(Arc) && list[3].GetType() == typeof(Line))
				{
					arc = (Arc)list[0];
					arc2 = (Arc)list[2];
				}
				if (arc.Radius > 0.0)
				{
					double radius = arc2.Radius;
					if (radius > 0.0 && arc.Center.IsNear(arc2.Center) && ifcShapeItem != null)
					{
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Arc;
						ifcShapeItem.Arc = arc;
						double radius2 = arc.Radius;
						// The band is stored as its centre line and width; for example radii 100
						// and 140 give an Arc of radius 120 and a Width of 40.
						ifcShapeItem.Arc.Radius = (radius + radius2) * 0.5;
						ifcShapeItem.Width = System.Math.Abs(radius2 - radius);
					}
				}
			}
			pointArray2.RemoveSamePoint();
			GC.KeepAlive(this);
			return pointArray2;
		}

		/// <summary>
		/// Trims a line to a segment: each end is an IfcCartesianPoint trim if there is one, else
		/// the first non-empty parameter, which GetTrimPoint scales by UnitConvertLength before
		/// applying. Example: Pnt at the origin, Orientation (1,0,0), Magnitude 2, trim 3 and a
		/// unit factor of 1000 give an end at (6000,0,0).
		/// </summary>
		private Line GetTrimmedLine()
		{
			IfcEntity entity = GetEntity("BasisCurve");
			Point location = entity.GetLocation("Pnt");
			// Dir is an IfcVector, so a parameter u lies at Pnt + u * Orientation * Magnitude.
			Point p = default(Point);
			IfcEntity entity2 = entity.GetEntity("Dir");
			if (entity2 != null)
			{
				p = entity2.GetPoint("Orientation").UnitVector() * entity2.GetDouble("Magnitude");
			}
			GC.KeepAlive(entity);
			Line result = default(Line);
			result.S = GetTrimPoint("Trim1", location, p);
			result.E = GetTrimPoint("Trim2", location, p);
			return result;
		}

		/// <summary>
		/// Trims a circle to an Arc: the start angle is measured from the circle's RefDirection to
		/// the Trim1 point and the sweep runs to the Trim2 point. Both trim points are found before
		/// Normal is turned to -Z for a false SenseAgreement, so parameter trims are placed on the
		/// +Z circle, and the angles are then measured in the plane of the final normal.
		/// </summary>
		private Arc GetTrimmedArc()
		{
			Arc result = default(Arc);
			Point p = Point.XVector;
			result.Vector = p;
			Point p2 = Point.ZVector;
			result.Normal = p2;
			result.StartAngle = 0.0;
			result.SweepAngle = 180.0;
			IfcEntity entity = GetEntity("BasisCurve");
			IfcEntity entity2 = entity.GetEntity("Position");
			if (entity2 != null)
			{
				Point location = entity2.GetLocation("Location");
				result.Center = location;
				Point p3 = entity2.GetPoint("RefDirection").UnitVector();
				GC.KeepAlive(entity2);
				Point p4 = p3;
				result.Vector = p4;
			}
			string key = "Radius";
			double unitConvertLength = entity.importSettings.UnitConvertLength;
			result.Radius = entity.GetDouble(key) * unitConvertLength;
			bool boolean = GetBoolean("SenseAgreement");
			Point p5 = GetTrimPoint("Trim1", result);
			Point point = GetTrimPoint("Trim2", result);
			if (!boolean)
			{
				Point p6 = -Point.ZVector;
				result.Normal = p6;
			}
			Point p7 = p5;
			Point center = result.Center;
			Point vector = result.Vector;
			Point normal = result.Normal;
			Matrix matrix = Matrix.ToPlane(normal, vector);
			center.op_MultiplicationAssignment(matrix);
			p7.op_MultiplicationAssignment(matrix);
			Point basePoint = p7 - center;
			double baseAngle = basePoint.AngleXY();
			GC.KeepAlive(this);
			double startAngle = Angle.Revise360(baseAngle);
			double endAngle = Angle.Revise360(GetAngle(result.Normal, result.Vector, result.Center, point));
			// The sweep is always positive: start 30 and end 120 give a sweep of 90, while start
			// 300 and end 30 give 30 - 300 + 360 = 90.
			if (startAngle < endAngle)
			{
				result.StartAngle = startAngle;
				result.SweepAngle = endAngle - startAngle;
			}
			else
			{
				result.StartAngle = startAngle;
				result.SweepAngle = endAngle - startAngle + 360.0;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Resolves a circle trim: an IfcCartesianPoint value wins; otherwise the first non-empty
		/// parameter string is parsed and handed to GetPointInCircumference as it is, without
		/// UnitConvertAngle. When neither exists a debug message is written and Point.Empty
		/// returned.
		/// </summary>
		private Point GetTrimPoint(string key, Arc arc)
		{
			foreach (IfcEntity entity2 in GetEntities(key))
			{
				if (!(entity2.entityClass == "IfcCartesianPoint"))
				{
					continue;
				}
				Point point2 = entity2.GetLocation();
				GC.KeepAlive(this);
				return point2;
			}
			string[] strings = GetStrings(key);
			for (int i = 0; i < strings.Length; i++)
			{
				string text = strings[i];
				if (!string.IsNullOrEmpty(text))
				{
					double p = ValleLia.Math.StringConvert.ToDouble(text);
					Circle circle = default(Circle);
					circle.Center = arc.Center;
					circle.Normal = arc.Normal;
					circle.Vector = arc.Vector;
					circle.Radius = arc.Radius;
					Point pointInCircumference = circle.GetPointInCircumference(p);
					GC.KeepAlive(this);
					return pointInCircumference;
				}
			}
			ValleLia.Application.Message.Debug("IfcEntity::GetTrimPoint 取得エラー");
			Point point = Point.Empty;
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// Resolves a line trim: an IfcCartesianPoint value wins; otherwise the first non-empty
		/// parameter is scaled by UnitConvertLength and laid off from basePoint along direction;
		/// Point.Empty when neither exists.
		/// </summary>
		private Point GetTrimPoint(string key, Point basePoint, Point direction)
		{
			foreach (IfcEntity entity in GetEntities(key))
			{
				if (entity.entityClass == "IfcCartesianPoint")
				{
					Point location = entity.GetLocation();
					GC.KeepAlive(this);
					return location;
				}
			}
			foreach (string text in GetStrings(key))
			{
				if (!string.IsNullOrEmpty(text))
				{
					double d = ValleLia.Math.StringConvert.ToDouble(text) * importSettings.UnitConvertLength;
					Point point = basePoint + direction * d;
					GC.KeepAlive(this);
					return point;
				}
			}
			Point result = Point.Empty;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Reads one grid axis into name and either line or arc; isLine is set only to false, for
		/// trimmed curves, so the caller must start it as true.
		/// </summary>
		private void GetGridAxis(ref string name, ref bool isLine, ref Line line, ref Arc arc)
		{
			name = GetString("AxisTag");
			IfcEntity entity = GetEntity("AxisCurve");
			if (entity != null)
			{
				if (entity.entityClass == "IfcLine")
				{
					Point point = entity.GetLocation("Pnt");
					line.S = point;
					line.E = line.S;
					IfcEntity entity2 = entity.GetEntity("Dir");
					if (entity2 != null)
					{
						Point p = entity2.GetPoint("Orientation").UnitVector();
						GC.KeepAlive(entity2);
						Point p2 = p;
						double @double = entity2.GetDouble("Magnitude");
						// The end point is Pnt plus the direction passed through UnitVectorXY and
						// scaled by Magnitude, which is used as read, without UnitConvertLength,
						// while Pnt is converted by GetLocation.
						Point p3 = p2.UnitVectorXY() * @double;
						line.E.op_AdditionAssignment(p3);
					}
				}
				else if (entity.entityClass == "IfcPolyline")
				{
					IfcEntities entities = entity.GetEntities("Points");
					if (entities.Count > 0)
					{
						Point location = entities[0].GetLocation();
						line.S = location;
					}
					if (entities.Count > 1)
					{
						Point location2 = entities[1].GetLocation();
						line.E = location2;
					}
				}
				else if (entity.entityClass == "IfcTrimmedCurve")
				{
					isLine = false;
					Arc trimmedArc = entity.GetTrimmedArc();
					arc = trimmedArc;
				}
				else
				{
					if (ValleLia.Application.Debug)
					{
						string entityClass = entity.entityClass;
						ValleLia.Application.Message.Error("Debug : 通り芯形状が未設定" + entityClass);
					}
					// Unknown curve classes are still read through a Points attribute in the same
					// way, after a message when the application runs in debug mode.
					IfcEntities entities2 = entity.GetEntities("Points");
					if (entities2.Count > 0)
					{
						Point location3 = entities2[0].GetLocation();
						line.S = location3;
					}
					if (entities2.Count > 1)
					{
						Point location4 = entities2[1].GetLocation();
						line.E = location4;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Meshes the faces of a connected face set and caches the result in the shape item's
		/// CacheCfsFaces, so a shell reached again with the same mapping origin is not rebuilt.
		/// Returns null when any face has too many holes, and such a result is not cached.
		/// </summary>
		private PolygonMeshList GetCfsFaces(IfcShapeItem ifcShapeItem, [MarshalAs(UnmanagedType.U1)] bool isSurfaceModel)
		{
			PolygonMeshList polygonMeshList = null;
			importSettings.WriteLog(",,,GetCfsFaces");
			// The key joins this shell's P21 id, the surface-model flag and, when set, the mapping
			// origin as X|Y|Z, for example "12|True|100|0|0"; the origin is part of the key
			// because AppendMeshListFace moves every point by it.
			string str = p21id + "|" + isSurfaceModel;
			if (!ifcShapeItem.MappingOrigin.IsEmpty())
			{
				double z = ifcShapeItem.MappingOrigin.Z;
				string str2 = "|";
				double y = ifcShapeItem.MappingOrigin.Y;
				str = str + str2 + ifcShapeItem.MappingOrigin.X + str2 + y + str2 + z;
			}
			if (ifcShapeItem.CacheCfsFaces.TryGetValue(str, out var value))
			{
				polygonMeshList = value;
			}
			else
			{
				IfcEntities entities = GetEntities("CfsFaces");
				importSettings.WriteLog(",,,CfsFaces");
				polygonMeshList = new PolygonMeshList();
				polygonMeshList.BeginCreate();
				bool allAppended = true;
				using (List<IfcEntity>.Enumerator enumerator = entities.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IfcEntity current = enumerator.Current;
						// The first face that refuses stops the loop; EndCreate still runs on the
						// partly built list before the null return.
						if (AppendMeshListFace(polygonMeshList, ifcShapeItem, current))
						{
							continue;
						}
						allAppended = false;
						break;
					}
				}
				polygonMeshList.EndCreate();
				if (!allAppended)
				{
					GC.KeepAlive(this);
					return null;
				}
				string str2 = ",,,AppendMeshListFace," + entities.Count;
				importSettings.WriteLog(str2);
				string str3 = ",,,MeshCount," + polygonMeshList.Count;
				importSettings.WriteLog(str3);
				string str4 = ",,,FaceCount," + polygonMeshList.FaceCount();
				importSettings.WriteLog(str4);
				// Only non-empty results are cached, so a shell that produced no faces is rebuilt
				// every time it is asked for.
				if (polygonMeshList.Count > 0)
				{
					// Faces are turned to a common direction only for surface models and only when
					// the setting is on; SetEdgeFlag runs on every non-empty result.
					if (isSurfaceModel && importSettings.FlagFaceDirectionFix)
					{
						polygonMeshList.FaceDirectionFix();
					}
					importSettings.WriteLog(",,,FaceDirectionFix");
					polygonMeshList.SetEdgeFlag();
					importSettings.WriteLog(",,,SetEdgeFlag");
					ifcShapeItem.CacheCfsFaces[str] = polygonMeshList;
				}
			}
			GC.KeepAlive(this);
			return polygonMeshList;
		}

		/// <summary>
		/// Turns the axes of every IfcGrid among ifcRelatedObjects into ArchiBaseLine entries
		/// tagged with the floor name found for p21ID; axes are taken V first, then U, then W.
		/// </summary>
		private void SetArchitectureBaseLineData(ArchiBaseLines baseLines, string p21ID, IfcEntities ifcRelatedObjects)
		{
			string value = "";
			importSettings.FloorNames.TryGetValue(p21ID, out value);
			foreach (IfcEntity entity in ifcRelatedObjects)
			{
				if (entity == null || entity.entityClass != "IfcGrid")
				{
					continue;
				}
				Point location = default(Point);
				Matrix matrix = Matrix.Identity;
				// Each grid's own placement is applied to its axes: rotation first, then its
				// location plus importSettings.BasePoint as the offset.
				entity.GetEntityPointAndMatrix(ref location, ref matrix);
				IfcEntities ifcEntities = new IfcEntities();
				IfcEntities entities = entity.GetEntities("VAxes");
				ifcEntities.Add(entities);
				entities = entity.GetEntities("UAxes");
				ifcEntities.Add(entities);
				entities = entity.GetEntities("WAxes");
				ifcEntities.Add(entities);
				foreach (IfcEntity item in ifcEntities)
				{
					string text = null;
					bool isLine = true;
					Line line = default(Line);
					Arc arc = default(Arc);
					item.GetGridAxis(ref text, ref isLine, ref line, ref arc);
					ArchiBaseLine archiBaseLine = new ArchiBaseLine();
					archiBaseLine.Name = text;
					archiBaseLine.IsLine = isLine;
					archiBaseLine.FloorName = value;
					if (isLine)
					{
						line.Rotate(matrix);
						Point point = location + importSettings.BasePoint;
						line.Move(point);
						archiBaseLine.Line = line;
					}
					else
					{
						arc.Rotate(matrix);
						Point point = location + importSettings.BasePoint;
						arc.Move(point);
						archiBaseLine.Arc = arc;
					}
					baseLines.Add(archiBaseLine);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// True for a non-empty string made only of the digits 0-9 and '.', without limiting the
		/// count of periods, so "1.5" and "1.2.3" both pass and "" and "-1" do not.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsDigit(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				GC.KeepAlive(this);
				return false;
			}
			char[] array = value.ToCharArray();
			for (int index = 0; index < array.Length; index++)
			{
				char c = array[index];
				if (c != '.' && (c < '0' || c > '9'))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Loads one representation item into ifcShapeItem by class and returns whether it
		/// succeeded. Some classes only set clipping flags; breps and surface models are meshed in
		/// managed code only for opening elements and otherwise flagged AutoCreateMesh, leaving the
		/// shape to the engine, which also counts as success. A failed class is added to errorText
		/// once, and only when the failure was not delegated to operand loads, which record their
		/// own errors.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShape(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem, StringCollection errorText)
		{
			if (ifcEntityItem == null)
			{
				return false;
			}
			// Set on the owning entity at each call, so after a nested load it holds the class of
			// the last item loaded.
			ifcShapeItem.IfcEntity.DebugShapeClass = ifcEntityItem.entityClass;
			bool loaded = false;
			bool operandTried = false;
			if (ifcEntityItem.entityClass == "IfcExtrudedAreaSolid")
			{
				loaded = LoadShapeExtrudedAndRevolvedAreaSolid(ifcEntityItem, ifcShapeItem, errorText);
			}
			else if (ifcEntityItem.entityClass == "IfcHalfSpaceSolid")
			{
				// Half-space solids become clipping planes through LoadShapeHalfSpaceSolid; a
				// boxed half space only sets its flag and reads no geometry.
				ifcShapeItem.ClippingHalf = true;
				loaded = LoadShapeHalfSpaceSolid(ifcEntityItem, ifcShapeItem);
			}
			else if (ifcEntityItem.entityClass == "IfcBoxedHalfSpace")
			{
				ifcShapeItem.ClippingBox = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcPolygonalBoundedHalfSpace")
			{
				ifcShapeItem.ClippingPolygonalBoundedHalf = true;
				loaded = LoadShapeHalfSpaceSolid(ifcEntityItem, ifcShapeItem);
			}
			else if (ifcEntityItem.entityClass == "IfcBooleanResult")
			{
				ifcShapeItem.Clipping = true;
				ifcShapeItem.ClippingBooleanResult = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcBooleanClippingResult")
			{
				// Both operands load into the same shape item; the second is tried only when the
				// first succeeded, so a failed first operand leaves loaded false.
				ifcShapeItem.Clipping = true;
				IfcEntity entity = ifcEntityItem.GetEntity("FirstOperand");
				if (entity != null)
				{
					loaded = LoadShape(entity, ifcShapeItem, errorText);
					operandTried = true;
				}
				IfcEntity entity2 = ifcEntityItem.GetEntity("SecondOperand");
				if (loaded && entity2 != null)
				{
					loaded = LoadShape(entity2, ifcShapeItem, errorText);
					operandTried = true;
				}
			}
			else if (ifcEntityItem.entityClass == "IfcFacetedBrep")
			{
				// Only opening elements get managed meshes; for any other element the brep is left
				// to the engine through AutoCreateMesh.
				if (IsOpeningElement())
				{
					loaded = LoadShapeFacetedBrep(ifcEntityItem, ifcShapeItem);
				}
				else
				{
					ifcShapeItem.AutoCreateMesh = true;
					loaded = true;
				}
			}
			else if (ifcEntityItem.entityClass == "IfcShellBasedSurfaceModel")
			{
				if (IsOpeningElement())
				{
					loaded = LoadShapeShellBasedSurfaceModel(ifcEntityItem, ifcShapeItem);
				}
				else
				{
					ifcShapeItem.AutoCreateMesh = true;
					loaded = true;
				}
				// The surface-model flag is set whichever way the shape is produced, and
				// GetShapeData passes it on to the whole item collection.
				ifcShapeItem.SurfaceModel = true;
			}
			else if (ifcEntityItem.entityClass == "IfcFaceBasedSurfaceModel")
			{
				if (IsOpeningElement())
				{
					loaded = LoadShapeFaceBasedSurfaceModel(ifcEntityItem, ifcShapeItem);
				}
				else
				{
					ifcShapeItem.AutoCreateMesh = true;
					loaded = true;
				}
				ifcShapeItem.SurfaceModel = true;
			}
			else if (ifcEntityItem.entityClass == "IfcGeometricSet")
			{
				// Geometric sets and polylines count as loaded without producing any geometry.
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcPolyline")
			{
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcAdvancedBrep")
			{
				ifcShapeItem.AutoCreateMesh = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcFixedReferenceSweptAreaSolid")
			{
				ifcShapeItem.AutoCreateMesh = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcBSplineSurface")
			{
				ifcShapeItem.AutoCreateMesh = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcCurveBoundedSurface")
			{
				ifcShapeItem.AutoCreateMesh = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcPolygonalFaceSet")
			{
				ifcShapeItem.AutoCreateMesh = true;
				loaded = true;
			}
			else if (ifcEntityItem.entityClass == "IfcRevolvedAreaSolid")
			{
				// Revolved solids are left to the engine and also ask for the engine-side
				// face-direction pass.
				ifcShapeItem.AutoCreateMesh = true;
				ifcShapeItem.IsNeedAutoFaceDirectionFixForIfcEngine = true;
				loaded = true;
			}
			// The item's P21 id is added to the shape item on success and on failure alike.
			ifcShapeItem.AddP21ID(ifcEntityItem.p21id);
			if (!loaded && !ifcShapeItem.AutoCreateMesh && !operandTried)
			{
				string item = ifcEntityItem.entityClass;
				if (!errorText.Contains(item))
				{
					errorText.Add(ifcEntityItem.entityClass);
				}
			}
			GC.KeepAlive(this);
			return loaded;
		}

		/// <summary>
		/// Builds the bottom outline, and for extrusions the top outline, of a swept solid from its
		/// profile and records the profile type as SweepType. Outlines are built around the profile
		/// position p, along p2 (RefDirection, or X when absent) and p3 = Z × p2, so with the
		/// default p2 = X, p3 is Y. LoadShape calls this only for IfcExtrudedAreaSolid. Profiles
		/// that give no outline record their class in errorText and return false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeExtrudedAndRevolvedAreaSolid(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem, StringCollection errorText)
		{
			PointArray pointArray;
			IfcEntity entity = ifcEntityItem.GetEntity("SweptArea");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			string entityClass = entity.entityClass;
			ifcShapeItem.ShapeClass = entityClass;
			if (importSettings.DebugPsetAll)
			{
				ifcShapeItem.IfcEntity.DebugSweptClass = entityClass;
			}
			Point p = default(Point);
			Point p2 = Point.XVector;
			Point p3 = Point.YVector;
			IfcEntity entity2 = entity.GetEntity("Position");
			if (entity2 != null)
			{
				Point location = entity2.GetLocation("Location");
				p = location;
				Point p4 = entity2.GetPoint("RefDirection").UnitVector();
				GC.KeepAlive(entity2);
				Point p5 = p4;
				p2 = p5;
				if (p2.IsEmpty())
				{
					p2 = Point.XVector;
				}
				p3 = Point.Cross(Point.ZVector, p2);
			}
			pointArray = null;
			// For a derived profile only ParentProfile is read; the derived profile's own operator
			// does not enter the outline.
			if (entity.entityClass == "IfcDerivedProfileDef")
			{
				entity = entity.GetEntity("ParentProfile");
			}
			if (!(entity.entityClass == "IfcArbitraryClosedProfileDef") && !(entity.entityClass == "IfcArbitraryProfileDefWithVoids"))
			{
				if (!(entity.entityClass == "IfcCircleProfileDef") && !(entity.entityClass == "IfcCircleHollowProfileDef"))
				{
					if (entity.entityClass == "IfcEllipseProfileDef")
					{
						string key = "SemiAxis1";
						double unitConvertLength = entity.importSettings.UnitConvertLength;
						double xRadius = entity.GetDouble(key) * unitConvertLength;
						string key2 = "SemiAxis2";
						double unitConvertLength2 = entity.importSettings.UnitConvertLength;
						double yRadius = entity.GetDouble(key2) * unitConvertLength2;
						Ellipse ellipse = default(Ellipse);
						Point normal = Point.ZVector;
						ellipse.Normal = normal;
						Point vector = p2;
						ellipse.Vector = vector;
						ellipse.XRadius = xRadius;
						ellipse.YRadius = yRadius;
						ellipse.Center = p;
						// The ellipse is divided into 16 parts and closed by repeating its first
						// point.
						pointArray = ellipse.Divide(16);
						Point item = pointArray[0];
						pointArray.Add(item);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (entity.entityClass == "IfcRectangleProfileDef")
					{
						string key3 = "XDim";
						double unitConvertLength3 = entity.importSettings.UnitConvertLength;
						double xDim = entity.GetDouble(key3) * unitConvertLength3;
						string key4 = "YDim";
						double unitConvertLength4 = entity.importSettings.UnitConvertLength;
						double yDim = entity.GetDouble(key4) * unitConvertLength4;
						pointArray = new PointArray();
						// Corners go counterclockwise from the +X +Y corner; XDim 200 and YDim 100
						// give (100,50), (-100,50), (-100,-50), (100,-50) before the move to p.
						double d = yDim * 0.5;
						Point p4 = p3 * d;
						double d2 = xDim * 0.5;
						Point p5 = p2 * d2 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d;
						double d3 = xDim * -0.5;
						Point p7 = p2 * d3 + p6;
						pointArray.Add(p7);
						double d4 = yDim * -0.5;
						Point p8 = p3 * d4;
						Point p9 = p2 * d3 + p8;
						pointArray.Add(p9);
						Point p10 = p3 * d4;
						Point p11 = p2 * d2 + p10;
						pointArray.Add(p11);
						pointArray.Move(p);
						ifcShapeItem.Width = xDim;
						ifcShapeItem.Height = yDim;
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Rectangle;
					}
					else if (entity.entityClass == "IfcRectangleHollowProfileDef")
					{
						string key5 = "XDim";
						double unitConvertLength5 = entity.importSettings.UnitConvertLength;
						double xDim = entity.GetDouble(key5) * unitConvertLength5;
						string key6 = "YDim";
						double unitConvertLength6 = entity.importSettings.UnitConvertLength;
						double yDim = entity.GetDouble(key6) * unitConvertLength6;
						string key7 = "WallThickness";
						double unitConvertLength7 = entity.importSettings.UnitConvertLength;
						double wallThickness = entity.GetDouble(key7) * unitConvertLength7;
						pointArray = new PointArray();
						double d5 = yDim * 0.5;
						Point p4 = p3 * d5;
						double d6 = xDim * 0.5;
						Point p5 = p2 * d6 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d5;
						double d7 = xDim * -0.5;
						Point p7 = p2 * d7 + p6;
						pointArray.Add(p7);
						double d8 = yDim * -0.5;
						Point p8 = p3 * d8;
						Point p9 = p2 * d7 + p8;
						pointArray.Add(p9);
						Point p10 = p3 * d8;
						Point p11 = p2 * d6 + p10;
						pointArray.Add(p11);
						pointArray.Move(p);
						PointArray pointArray2 = new PointArray();
						// The inner loop is the outer one inset by the wall thickness on every
						// side; a wall of 10 in the 200 by 100 example gives (90,40), (-90,40),
						// (-90,-40), (90,-40), stored in InnerLines.
						double d9 = d5 - wallThickness;
						Point p12 = p3 * d9;
						double d10 = d6 - wallThickness;
						Point p13 = p2 * d10 + p12;
						pointArray2.Add(p13);
						Point p14 = p3 * d9;
						double d11 = wallThickness - d6;
						Point p15 = p2 * d11 + p14;
						pointArray2.Add(p15);
						double d12 = wallThickness - d5;
						Point p16 = p3 * d12;
						Point p17 = p2 * d11 + p16;
						pointArray2.Add(p17);
						Point p18 = p3 * d12;
						Point p19 = p2 * d10 + p18;
						pointArray2.Add(p19);
						pointArray2.Move(p);
						ifcShapeItem.InnerLines.Add(pointArray2);
						ifcShapeItem.Width = xDim;
						ifcShapeItem.Height = yDim;
						// For this profile FlangeWidth carries the wall thickness and SweepType is
						// OShape.
						ifcShapeItem.FlangeWidth = wallThickness;
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.OShape;
					}
					else if (entity.entityClass == "IfcIShapeProfileDef")
					{
						string key8 = "OverallDepth";
						double unitConvertLength8 = entity.importSettings.UnitConvertLength;
						double overallDepth = entity.GetDouble(key8) * unitConvertLength8;
						string key9 = "OverallWidth";
						double unitConvertLength9 = entity.importSettings.UnitConvertLength;
						double overallWidth = entity.GetDouble(key9) * unitConvertLength9;
						string key10 = "WebThickness";
						double unitConvertLength10 = entity.importSettings.UnitConvertLength;
						double webThickness = entity.GetDouble(key10) * unitConvertLength10;
						string key11 = "FlangeThickness";
						double unitConvertLength11 = entity.importSettings.UnitConvertLength;
						double flangeThickness = entity.GetDouble(key11) * unitConvertLength11;
						pointArray = new PointArray();
						double d13 = overallDepth * 0.5;
						Point p4 = p3 * d13;
						double d14 = overallWidth * 0.5;
						Point p5 = p2 * d14 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d13;
						double d15 = overallWidth * -0.5;
						Point p7 = p2 * d15 + p6;
						pointArray.Add(p7);
						double d16 = d13 - flangeThickness;
						Point p20 = p3 * d16;
						Point p21 = p2 * d15 + p20;
						pointArray.Add(p21);
						double d17 = webThickness * -0.5;
						Point p22 = p3 * d16;
						Point p23 = p2 * d17 + p22;
						pointArray.Add(p23);
						Point p24 = p3 * d16;
						Point p25 = p2 * d17 - p24;
						pointArray.Add(p25);
						Point p26 = p3 * d16;
						Point p27 = p2 * d15 - p26;
						pointArray.Add(p27);
						Point p28 = p3 * d13;
						Point p29 = p2 * d15 - p28;
						pointArray.Add(p29);
						Point p30 = p3 * d13;
						Point p31 = p2 * d14 - p30;
						pointArray.Add(p31);
						Point p138 = p3 * d16;
						Point p139 = p2 * d14 - p138;
						pointArray.Add(p139);
						Point p32 = p3 * d16;
						double d18 = webThickness * 0.5;
						Point p33 = p2 * d18 - p32;
						pointArray.Add(p33);
						Point p34 = p3 * d16;
						Point p35 = p2 * d18 + p34;
						pointArray.Add(p35);
						Point p36 = p3 * d16;
						Point p37 = p2 * d14 + p36;
						pointArray.Add(p37);
						pointArray.Move(p);
						ifcShapeItem.Height = overallDepth;
						ifcShapeItem.Width = overallWidth;
						// The web thickness is stored as FlangeWidth and the flange thickness as
						// FlangeHeight.
						ifcShapeItem.FlangeWidth = webThickness;
						ifcShapeItem.FlangeHeight = flangeThickness;
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.HShape;
					}
					else if (entity.entityClass == "IfcCShapeProfileDef")
					{
						string key12 = "Depth";
						double unitConvertLength12 = entity.importSettings.UnitConvertLength;
						double depth = entity.GetDouble(key12) * unitConvertLength12;
						string key13 = "Width";
						double unitConvertLength13 = entity.importSettings.UnitConvertLength;
						double width = entity.GetDouble(key13) * unitConvertLength13;
						string key14 = "Girth";
						double unitConvertLength14 = entity.importSettings.UnitConvertLength;
						double girth = entity.GetDouble(key14) * unitConvertLength14;
						string key15 = "WallThickness";
						double unitConvertLength15 = entity.importSettings.UnitConvertLength;
						double wallThickness = entity.GetDouble(key15) * unitConvertLength15;
						pointArray = new PointArray();
						// When the girth is about equal to the wall thickness the lips are left
						// out and an 8-point channel open toward +X is built; otherwise a 12-point
						// outline starts at the tip of the upper lip, which ends girth below the
						// top edge.
						if (Calc.IsNearValue(wallThickness, girth))
						{
							double d19 = depth * 0.5;
							Point p4 = p3 * d19;
							double d20 = width * 0.5;
							Point p5 = p2 * d20 + p4;
							pointArray.Add(p5);
							Point p6 = p3 * d19;
							double d21 = width * -0.5;
							Point p7 = p2 * d21 + p6;
							pointArray.Add(p7);
							Point p38 = p3 * d19;
							Point p39 = p2 * d21 - p38;
							pointArray.Add(p39);
							Point p40 = p3 * d19;
							Point p41 = p2 * d20 - p40;
							pointArray.Add(p41);
							double d22 = d19 - wallThickness;
							Point p42 = p3 * d22;
							Point p43 = p2 * d20 - p42;
							pointArray.Add(p43);
							Point p44 = p3 * d22;
							double d23 = wallThickness - d20;
							Point p45 = p2 * d23 - p44;
							pointArray.Add(p45);
							Point p46 = p3 * d22;
							Point p47 = p2 * d23 + p46;
							pointArray.Add(p47);
							Point p48 = p3 * d22;
							Point p49 = p2 * d20 + p48;
							pointArray.Add(p49);
						}
						else
						{
							double d24 = depth * 0.5;
							double lipEdge = d24 - girth;
							Point p50 = p3 * lipEdge;
							double d25 = width * 0.5;
							Point p51 = p2 * d25 + p50;
							pointArray.Add(p51);
							Point p52 = p3 * d24;
							Point p53 = p2 * d25 + p52;
							pointArray.Add(p53);
							Point p54 = p3 * d24;
							double d26 = width * -0.5;
							Point p55 = p2 * d26 + p54;
							pointArray.Add(p55);
							Point p56 = p3 * d24;
							Point p57 = p2 * d26 - p56;
							pointArray.Add(p57);
							Point p58 = p3 * d24;
							Point p59 = p2 * d25 - p58;
							pointArray.Add(p59);
							Point p60 = p3 * lipEdge;
							Point p61 = p2 * d25 - p60;
							pointArray.Add(p61);
							double innerHalfWidth = d25 - wallThickness;
							Point p62 = p3 * lipEdge;
							Point p63 = p2 * innerHalfWidth - p62;
							pointArray.Add(p63);
							double innerHalfDepth = d24 - wallThickness;
							Point p64 = p3 * innerHalfDepth;
							Point p65 = p2 * innerHalfWidth - p64;
							pointArray.Add(p65);
							double minusInnerHalfWidth = wallThickness - d25;
							Point p66 = p3 * innerHalfDepth;
							Point p67 = p2 * minusInnerHalfWidth - p66;
							pointArray.Add(p67);
							Point p68 = p3 * innerHalfDepth;
							Point p69 = p2 * minusInnerHalfWidth + p68;
							pointArray.Add(p69);
							Point p70 = p3 * innerHalfDepth;
							Point p71 = p2 * innerHalfWidth + p70;
							pointArray.Add(p71);
							Point p72 = p3 * lipEdge;
							Point p73 = p2 * innerHalfWidth + p72;
							pointArray.Add(p73);
						}
						pointArray.Move(p);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (entity.entityClass == "IfcLShapeProfileDef")
					{
						string key16 = "Depth";
						double unitConvertLength16 = entity.importSettings.UnitConvertLength;
						double depth = entity.GetDouble(key16) * unitConvertLength16;
						string key17 = "Width";
						double unitConvertLength17 = entity.importSettings.UnitConvertLength;
						double width = entity.GetDouble(key17) * unitConvertLength17;
						// A zero width is treated as an equal-leg angle using the depth.
						if (width == 0.0)
						{
							width = depth;
						}
						string key18 = "Thickness";
						double unitConvertLength18 = entity.importSettings.UnitConvertLength;
						double thickness = entity.GetDouble(key18) * unitConvertLength18;
						// Depth 100, width 100 and thickness 10 give (-40,50), (-50,50),
						// (-50,-50), (50,-50), (50,-40), (-40,-40), centred on p.
						pointArray = new PointArray();
						double d27 = depth * 0.5;
						Point p4 = p3 * d27;
						double d28 = width * 0.5;
						double innerX = thickness - d28;
						Point p5 = p2 * innerX + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d27;
						double minusHalfWidth = width * -0.5;
						Point p7 = p2 * minusHalfWidth + p6;
						pointArray.Add(p7);
						double d29 = depth * -0.5;
						Point p82 = p3 * d29;
						Point p83 = p2 * minusHalfWidth + p82;
						pointArray.Add(p83);
						Point p84 = p3 * d29;
						Point p85 = p2 * d28 + p84;
						pointArray.Add(p85);
						double innerY = thickness - d27;
						Point p86 = p3 * innerY;
						Point p87 = p2 * d28 + p86;
						pointArray.Add(p87);
						Point p88 = p3 * innerY;
						Point p89 = p2 * innerX + p88;
						pointArray.Add(p89);
						pointArray.Move(p);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (entity.entityClass == "IfcTShapeProfileDef")
					{
						string key19 = "Depth";
						double unitConvertLength19 = entity.importSettings.UnitConvertLength;
						double depth = entity.GetDouble(key19) * unitConvertLength19;
						string key20 = "FlangeWidth";
						double unitConvertLength20 = entity.importSettings.UnitConvertLength;
						double flangeWidth = entity.GetDouble(key20) * unitConvertLength20;
						string key21 = "WebThickness";
						double unitConvertLength21 = entity.importSettings.UnitConvertLength;
						double webThickness = entity.GetDouble(key21) * unitConvertLength21;
						string key22 = "FlangeThickness";
						double unitConvertLength22 = entity.importSettings.UnitConvertLength;
						double flangeThickness = entity.GetDouble(key22) * unitConvertLength22;
						// Eight points trace a T with the flange at +Y and the web running down to
						// -depth/2.
						pointArray = new PointArray();
						double d30 = depth * 0.5;
						Point p4 = p3 * d30;
						double d31 = flangeWidth * 0.5;
						Point p5 = p2 * d31 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d30;
						double d32 = flangeWidth * -0.5;
						Point p7 = p2 * d32 + p6;
						pointArray.Add(p7);
						double flangeInner = d30 - flangeThickness;
						Point p90 = p3 * flangeInner;
						Point p91 = p2 * d32 + p90;
						pointArray.Add(p91);
						double d33 = webThickness * -0.5;
						Point p92 = p3 * flangeInner;
						Point p93 = p2 * d33 + p92;
						pointArray.Add(p93);
						Point p94 = p3 * d30;
						Point p95 = p2 * d33 - p94;
						pointArray.Add(p95);
						Point p96 = p3 * d30;
						double d39 = webThickness * 0.5;
						Point p97 = p2 * d39 - p96;
						pointArray.Add(p97);
						Point p98 = p3 * flangeInner;
						Point p99 = p2 * d39 + p98;
						pointArray.Add(p99);
						Point p100 = p3 * flangeInner;
						Point p101 = p2 * d31 + p100;
						pointArray.Add(p101);
						pointArray.Move(p);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (entity.entityClass == "IfcUShapeProfileDef")
					{
						string key23 = "Depth";
						double unitConvertLength23 = entity.importSettings.UnitConvertLength;
						double depth = entity.GetDouble(key23) * unitConvertLength23;
						string key24 = "FlangeWidth";
						double unitConvertLength24 = entity.importSettings.UnitConvertLength;
						double flangeWidth = entity.GetDouble(key24) * unitConvertLength24;
						string key25 = "WebThickness";
						double unitConvertLength25 = entity.importSettings.UnitConvertLength;
						double webThickness = entity.GetDouble(key25) * unitConvertLength25;
						string key26 = "FlangeThickness";
						double unitConvertLength26 = entity.importSettings.UnitConvertLength;
						double flangeThickness = entity.GetDouble(key26) * unitConvertLength26;
						// Eight points trace a channel open toward +X, the same shape as the
						// lipless C section but with separate web and flange thicknesses.
						pointArray = new PointArray();
						double d34 = depth * 0.5;
						Point p4 = p3 * d34;
						double d35 = flangeWidth * 0.5;
						Point p5 = p2 * d35 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d34;
						double d36 = flangeWidth * -0.5;
						Point p7 = p2 * d36 + p6;
						pointArray.Add(p7);
						Point p102 = p3 * d34;
						Point p103 = p2 * d36 - p102;
						pointArray.Add(p103);
						Point p104 = p3 * d34;
						Point p105 = p2 * d35 - p104;
						pointArray.Add(p105);
						double flangeInner = d34 - flangeThickness;
						Point p106 = p3 * flangeInner;
						Point p107 = p2 * d35 - p106;
						pointArray.Add(p107);
						Point p108 = p3 * flangeInner;
						double d37 = webThickness - d35;
						Point p109 = p2 * d37 - p108;
						pointArray.Add(p109);
						Point p110 = p3 * flangeInner;
						Point p111 = p2 * d37 + p110;
						pointArray.Add(p111);
						Point p112 = p3 * flangeInner;
						Point p113 = p2 * d35 + p112;
						pointArray.Add(p113);
						pointArray.Move(p);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (entity.entityClass == "IfcZShapeProfileDef")
					{
						string key27 = "Depth";
						double unitConvertLength27 = entity.importSettings.UnitConvertLength;
						double depth = entity.GetDouble(key27) * unitConvertLength27;
						double flangeWidth = entity.GetDouble("FlangeWidth") * entity.importSettings.UnitConvertLength;
						string key28 = "WebThickness";
						double unitConvertLength28 = entity.importSettings.UnitConvertLength;
						// Half the web thickness is kept because both flanges are placed relative
						// to the web's centre line, one to -X at the top and one to +X at the
						// bottom.
						double halfWebThickness = entity.GetDouble(key28) * unitConvertLength28 * 0.5;
						string key29 = "FlangeThickness";
						double unitConvertLength29 = entity.importSettings.UnitConvertLength;
						double flangeThickness = entity.GetDouble(key29) * unitConvertLength29;
						pointArray = new PointArray();
						double d38 = depth * 0.5;
						Point p4 = p3 * d38;
						double p114 = halfWebThickness;
						Point p5 = p2 * p114 + p4;
						pointArray.Add(p5);
						Point p6 = p3 * d38;
						double p115 = halfWebThickness - flangeWidth;
						Point p7 = p2 * p115 + p6;
						pointArray.Add(p7);
						double flangeInner = d38 - flangeThickness;
						Point p116 = p3 * flangeInner;
						Point p117 = p2 * p115 + p116;
						pointArray.Add(p117);
						Point p118 = p3 * flangeInner;
						double p119 = 0.0 - halfWebThickness;
						Point p120 = p2 * p119 + p118;
						pointArray.Add(p120);
						Point p121 = p3 * d38;
						Point p122 = p2 * p119 - p121;
						pointArray.Add(p122);
						Point p123 = p3 * d38;
						double p124 = flangeWidth - halfWebThickness;
						Point p125 = p2 * p124 - p123;
						pointArray.Add(p125);
						Point p126 = p3 * flangeInner;
						Point p127 = p2 * p124 - p126;
						pointArray.Add(p127);
						Point p128 = p3 * flangeInner;
						Point p129 = p2 * halfWebThickness - p128;
						pointArray.Add(p129);
						pointArray.Move(p);
						ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
						ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
					}
					else if (!(entity.entityClass == "IfcArbitraryOpenProfileDef") && !(entity.entityClass == "IfcCenterLineProfileDef") && !(entity.entityClass == "IfcCompositeProfileDef") && !(entity.entityClass == "IfcParameterizedProfileDef") && !(entity.entityClass == "IfcTrapeziumProfileDef") && !(entity.entityClass == "IfcRoundedRectangleProfileDef") && !(entity.entityClass == "IfcAsymmetricIShapeProfileDef") && !(entity.entityClass == "IfcCraneRailAShapeProfileDef"))
					{
						_ = entity.entityClass == "IfcCraneRailFShapeProfileDef";
					}
				}
				else
				{
					string key30 = "Radius";
					double unitConvertLength30 = entity.importSettings.UnitConvertLength;
					double radius = entity.GetDouble(key30) * unitConvertLength30;
					Circle circle = default(Circle);
					Point normal2 = Point.ZVector;
					circle.Normal = normal2;
					Point vector2 = Point.XVector;
					circle.Vector = vector2;
					circle.Radius = radius;
					circle.Center = p;
					// Plain and hollow circles are both divided into 16 parts around p and closed
					// by repeating the first point; only Radius is read.
					pointArray = circle.Divide(16);
					Point item2 = pointArray[0];
					pointArray.Add(item2);
					ifcShapeItem.Radius = radius;
					ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
					ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Circle;
				}
			}
			else
			{
				IfcEntity entity3 = entity.GetEntity("OuterCurve");
				if (entity3 == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				// A composite curve sets SweepType itself, to Points or, for a concentric arc
				// band, to Arc, and gives null when a segment is unsupported.
				if (entity3.entityClass == "IfcCompositeCurve")
				{
					pointArray = entity3.GetCompositeCurvePoints(ifcShapeItem);
					ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
				}
				else if (entity3.entityClass == "IfcPolyline")
				{
					pointArray = entity3.GetLocations("Points");
					ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
					ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
				}
				else if (entity3.entityClass == "IfcCircle")
				{
					Circle circle2 = entity3.GetCircle();
					pointArray = circle2.Divide(16);
					Point item3 = pointArray[0];
					pointArray.Add(item3);
					ifcShapeItem.Radius = circle2.Radius;
					ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
					ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Circle;
				}
				else if (entity3.entityClass == "IfcIndexedPolyCurve")
				{
					pointArray = entity3.GetIndexedPolyCurvePoints();
					ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Sweep;
					ifcShapeItem.SweepType = IfcShapeItem.SweepTypes.Points;
				}
				// Inner curves of a profile with voids go to InnerLines; a composite curve that
				// gives null is skipped, and any class not listed here adds an empty array.
				foreach (IfcEntity entity4 in entity.GetEntities("InnerCurves"))
				{
					PointArray pointArray2 = new PointArray();
					if (entity4.entityClass == "IfcCompositeCurve")
					{
						pointArray2 = entity4.GetCompositeCurvePoints(ifcShapeItem);
					}
					else if (entity4.entityClass == "IfcPolyline")
					{
						pointArray2 = entity4.GetLocations("Points");
					}
					else if (entity4.entityClass == "IfcCircle")
					{
						Circle circle3 = entity4.GetCircle();
						pointArray2 = circle3.Divide(16);
						Point item4 = pointArray2[0];
						pointArray2.Add(item4);
					}
					else if (entity4.entityClass == "IfcIndexedPolyCurve")
					{
						pointArray2 = entity4.GetIndexedPolyCurvePoints();
					}
					if (pointArray2 != null)
					{
						ifcShapeItem.InnerLines.Add(pointArray2);
					}
				}
				string @string = entity.GetString("ProfileName");
				if (importSettings.DebugPsetAll && !string.IsNullOrEmpty(@string))
				{
					ifcShapeItem.IfcEntity.ProfileName = @string;
				}
				// The outline is passed through a Polyface with normal Z and direction p2 and read
				// back from it before rounding.
				if (pointArray != null)
				{
					Polyface polyface = new Polyface();
					Point point = pointArray[0];
					polyface.Point = point;
					Point normal3 = Point.ZVector;
					polyface.Normal = normal3;
					polyface.Vector = p2;
					polyface.SetPoints(pointArray);
					pointArray = polyface.GetPoints();
				}
			}
			if (pointArray != null)
			{
				// Points are rounded to 3 places and points closer than 0.1 merged, as in
				// AppendMeshListFace.
				pointArray.RoundAndUnionPoints(3, 0.1, true);
				ifcShapeItem.BasePoint = p;
				Point normal4 = Point.ZVector;
				ifcShapeItem.Normal = normal4;
				ifcShapeItem.Vector = p2;
				if (ifcEntityItem.entityClass == "IfcExtrudedAreaSolid")
				{
					Point p131 = ifcEntityItem.GetPoint("ExtrudedDirection").UnitVector();
					GC.KeepAlive(ifcEntityItem);
					Point p130 = p131;
					string key31 = "Depth";
					double unitConvertLength31 = ifcEntityItem.importSettings.UnitConvertLength;
					double extrusionDepth = ifcEntityItem.GetDouble(key31) * unitConvertLength31;
					PointArray pointArray3 = pointArray.Clone();
					// The top outline is a copy of the bottom moved by the unit direction times
					// the converted depth, for example 3000 along (0,0,1); with no depth, or a
					// direction for which IsNear() holds, it stays on the bottom.
					if (extrusionDepth > 0.0 && !p130.IsNear())
					{
						Point offset = p130 * extrusionDepth;
						pointArray3.Move(offset);
					}
					ifcShapeItem.SweepVector = p130;
					ifcShapeItem.SweepDepth = extrusionDepth;
					ifcShapeItem.LinesBottom = pointArray;
					ifcShapeItem.LinesTop = pointArray3;
					Point p132 = Point.ZVector;
					// For an extrusion pointing below the profile plane, such as (0,0,-1), Normal
					// becomes -Z and both loops are reversed with it.
					if (Point.Valvavan(p130, p132) < 0.0)
					{
						Point normal5 = -Point.ZVector;
						ifcShapeItem.Normal = normal5;
						ifcShapeItem.LinesBottom.Reverse();
						ifcShapeItem.LinesTop.Reverse();
					}
				}
				// The solid's own Position, separate from the profile position used above, rotates
				// and then moves the item; without both Axis and RefDirection the rotation is the
				// identity.
				IfcEntity entity5 = ifcEntityItem.GetEntity("Position");
				if (entity5 != null)
				{
					Point location2 = entity5.GetLocation("Location");
					Point axis = entity5.GetPoint("Axis").UnitVector();
					GC.KeepAlive(entity5);
					Point p134 = axis;
					Point refDirection = entity5.GetPoint("RefDirection").UnitVector();
					GC.KeepAlive(entity5);
					Point p133 = refDirection;
					Matrix matrix = Matrix.Identity;
					if (!p133.IsEmpty() && !p134.IsEmpty())
					{
						matrix = Matrix.FromPlane(p134, p133);
					}
					ifcShapeItem.RotateItem(matrix);
					ifcShapeItem.MoveItem(location2);
				}
				GC.KeepAlive(this);
				return true;
			}
			// Reached when no outline was produced: an unsupported profile class, an unsupported
			// outer curve, or a composite curve that gave null; the class recorded is that of the
			// profile actually examined, which is the parent for a derived profile.
			string item5 = entity.entityClass;
			if (!errorText.Contains(item5))
			{
				errorText.Add(entity.entityClass);
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Turns a half-space solid into one clipping plane through its base surface's Position
		/// location with Axis as normal, negated when AgreementFlag is not true; fails when
		/// BaseSurface or its Position is missing. A polygonal boundary, if present, is not read.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeHalfSpaceSolid(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem)
		{
			IfcEntity entity = ifcEntityItem.GetEntity("BaseSurface");
			Point p = default(Point);
			Point point = default(Point);
			Plane plane = default(Plane);
			bool boolean = ifcEntityItem.GetBoolean("AgreementFlag");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			IfcEntity entity2 = entity.GetEntity("Position");
			if (entity2 == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point point2 = entity2.GetLocation("Location");
			Point p2 = entity2.GetPoint("Axis").UnitVector();
			GC.KeepAlive(entity2);
			Point point3 = p2;
			point = point3;
			plane.Point = point2;
			if (boolean)
			{
				plane.Normal = point;
			}
			else
			{
				p = -point3;
				plane.Normal = p;
			}
			ifcShapeItem.Clippings.Add(plane);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Expands a mapped item into one shape item per item of the mapped representation, tagging
		/// each with four P21 ids: the outer representation's, the item's, the mapped
		/// representation's and the mapped item's. A transformed mapping is left to the engine, and
		/// a mapped item that fails to load stops the expansion with false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeMappedItem(IfcEntity ifcEntityItem, IfcShapeItems ifcShapeItems, StringCollection errorText, string p21id, CacheCfsFaces cacheCfsFaces)
		{
			IfcEntity entity = ifcEntityItem.GetEntity("MappingSource");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			IfcEntity entity2 = entity.GetEntity("MappedRepresentation");
			if (entity2 == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (IfcEntity entity3 in entity2.GetEntities("Items"))
			{
				IfcShapeItem ifcShapeItem = new IfcShapeItem();
				ifcShapeItem.CacheCfsFaces = cacheCfsFaces;
				ifcShapeItem.IfcEntity = this;
				ifcShapeItem.AddP21ID(p21id);
				ifcShapeItem.AddP21ID(entity3.p21id);
				ifcShapeItem.AddP21ID(entity2.p21id);
				ifcShapeItem.AddP21ID(ifcEntityItem.p21id);
				IfcEntity entity4 = ifcEntityItem.GetEntity("MappingTarget");
				if (entity4 != null)
				{
					// A local origin is stored as MappingOrigin; AppendMeshListFace moves face
					// points by it and GetCfsFaces adds it to the cache key.
					Point point = entity4.GetLocation("LocalOrigin");
					if (!point.IsEmpty())
					{
						ifcShapeItem.MappingOrigin = point;
					}
					Point p = entity4.GetPoint("Axis1").UnitVector();
					GC.KeepAlive(entity4);
					Point point2 = p;
					Point p2 = entity4.GetPoint("Axis2").UnitVector();
					GC.KeepAlive(entity4);
					Point point3 = p2;
					Point p3 = entity4.GetPoint("Axis3").UnitVector();
					GC.KeepAlive(entity4);
					Point point4 = p3;
					bool hasAxis1 = !point2.IsEmpty();
					bool hasAxis2 = !point3.IsEmpty();
					bool hasAxis3 = !point4.IsEmpty();
					// Any explicit axis means the mapping may rotate, which the managed loaders do
					// not apply, so the item is left to the engine.
					if (hasAxis1 || hasAxis2 || hasAxis3)
					{
						ifcShapeItem.AutoCreateMesh = true;
					}
					// Scales are rounded to 6 places before the tests, so 1.0000004 counts as 1; a
					// value near 0 counts as unscaled just like a value near 1, while 2 marks the
					// item for the engine.
					double scaleX = Calc.Round(entity4.GetDouble("Scale"), 6);
					double scaleY = Calc.Round(entity4.GetDouble("Scale2"), 6);
					double scaleZ = Calc.Round(entity4.GetDouble("Scale3"), 6);
					int scaledX;
					if (!Calc.IsNearValue(scaleX, 0.0) && !Calc.IsNearValue(scaleX, 1.0))
					{
						scaledX = 1;
					}
					else
					{
						scaledX = 0;
					}
					bool isScaledX = (byte)scaledX != 0;
					int scaledY;
					if (!Calc.IsNearValue(scaleY, 0.0) && !Calc.IsNearValue(scaleY, 1.0))
					{
						scaledY = 1;
					}
					else
					{
						scaledY = 0;
					}
					bool isScaledY = (byte)scaledY != 0;
					int scaledZ;
					if (!Calc.IsNearValue(scaleZ, 0.0) && !Calc.IsNearValue(scaleZ, 1.0))
					{
						scaledZ = 1;
					}
					else
					{
						scaledZ = 0;
					}
					bool isScaledZ = (byte)scaledZ != 0;
					if (isScaledX || isScaledY || isScaledZ)
					{
						ifcShapeItem.AutoCreateMesh = true;
					}
					// An engine-meshed item is added and the method returns false at once,
					// skipping the remaining items; GetShapeData then sets ErrorShape although no
					// failed class was recorded.
					if (ifcShapeItem.AutoCreateMesh)
					{
						ifcShapeItems.Add(ifcShapeItem);
						GC.KeepAlive(this);
						return false;
					}
				}
				if (!LoadShape(entity3, ifcShapeItem, errorText))
				{
					GC.KeepAlive(this);
					return false;
				}
				// When both the first collected item and this one are meshes, this item's faces
				// and ids are merged into the first item instead of being added as another item;
				// the list belongs to one mapped item, so the merging never crosses into other
				// items.
				if (ifcShapeItems.Count > 0 && ifcShapeItem.ShapeType == IfcShapeItem.ShapeTypes.Mesh && ifcShapeItems[0].ShapeType == IfcShapeItem.ShapeTypes.Mesh)
				{
					PolygonMeshList meshList = ifcShapeItem.MeshList;
					ifcShapeItems[0].MeshList.AddRange(meshList);
					foreach (string p4 in ifcShapeItem.P21IDs)
					{
						ifcShapeItems[0].AddP21ID(p4);
					}
				}
				else
				{
					ifcShapeItems.Add(ifcShapeItem);
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Meshes the Outer shell of a faceted brep through GetCfsFaces as a solid, without the
		/// surface-model direction pass, and reports the entity in the Excel report under the Brep
		/// reason.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeFacetedBrep(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem)
		{
			IfcEntity entity = ifcEntityItem.GetEntity("Outer");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			PolygonMeshList cfsFaces = entity.GetCfsFaces(ifcShapeItem, isSurfaceModel: false);
			if (cfsFaces != null)
			{
				ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Mesh;
				ifcShapeItem.MeshList.AddRange(cfsFaces);
				IfcEntity ifcEntity = ifcShapeItem.IfcEntity;
				importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByRebroReason.Brep);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeShellBasedSurfaceModel(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem)
		{
			// Each boundary shell is meshed as a surface model and added to the same item; one
			// failing shell makes the whole load fail, and an empty boundary list still succeeds
			// with ShapeType unchanged.
			foreach (IfcEntity entity in ifcEntityItem.GetEntities("SbsmBoundary"))
			{
				PolygonMeshList cfsFaces = entity.GetCfsFaces(ifcShapeItem, isSurfaceModel: true);
				if (cfsFaces == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Mesh;
				ifcShapeItem.MeshList.AddRange(cfsFaces);
				importSettings.ExcelReport.AddEntity(ifcShapeItem.IfcEntity, ImportExcelReport.PolygonMeshByRebroReason.SurfaceModel);
			}
			return true;
		}

		/// <summary>
		/// Same as the shell-based loader, but over the FbsmFaces face sets.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool LoadShapeFaceBasedSurfaceModel(IfcEntity ifcEntityItem, IfcShapeItem ifcShapeItem)
		{
			foreach (IfcEntity entity in ifcEntityItem.GetEntities("FbsmFaces"))
			{
				PolygonMeshList cfsFaces = entity.GetCfsFaces(ifcShapeItem, isSurfaceModel: true);
				if (cfsFaces == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				ifcShapeItem.ShapeType = IfcShapeItem.ShapeTypes.Mesh;
				ifcShapeItem.MeshList.AddRange(cfsFaces);
				importSettings.ExcelReport.AddEntity(ifcShapeItem.IfcEntity, ImportExcelReport.PolygonMeshByRebroReason.SurfaceModel);
			}
			return true;
		}

		/// <summary>
		/// Rewrites the profiles listed in Profiles in the native model so that composite outer and
		/// inner curves are replaced by polyline entities from
		/// ConvCompositeCurve_CreatePolylineEntity; profiles of other classes are left as they are.
		/// </summary>
		private void ConvCompositeCurve()
		{
			IfcEntities entities = GetEntities("Profiles");
			if (entities != null)
			{
				foreach (IfcEntity entity in entities)
				{
					if (entity.entityClass == "IfcArbitraryClosedProfileDef" || entity.entityClass == "IfcArbitraryProfileDefWithVoids")
					{
						IfcEntity entity2 = entity.GetEntity("OuterCurve");
						if (entity2 != null && entity2.entityClass == "IfcCompositeCurve")
						{
							IfcEntity ifcEntity = ConvCompositeCurve_CreatePolylineEntity(entity2);
							entity.AddEntity("OuterCurve", ifcEntity);
						}
						if (entity.entityClass != "IfcArbitraryProfileDefWithVoids")
						{
							continue;
						}
						IfcEntities entities2 = entity.GetEntities("InnerCurves");
						if (entities2 == null)
						{
							continue;
						}
						// The inner curve list is rebuilt in its original order, with composite
						// curves replaced and every other curve kept, and written back as a whole
						// aggregate.
						IfcEntities ifcEntities = new IfcEntities();
						foreach (IfcEntity item in entities2)
						{
							if (item.entityClass == "IfcCompositeCurve")
							{
								IfcEntity value = ConvCompositeCurve_CreatePolylineEntity(item);
								ifcEntities.Add(value);
							}
							else
							{
								ifcEntities.Add(item);
							}
						}
						string key = "InnerCurves";
						entity.AddEntityArr(key, ifcEntities.ToArray());
						GC.KeepAlive(entity);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Deletes an opening relation from the native model when the opening has more than 10
		/// swept-solid items noticeably thinner than the host, and returns true only then. The host
		/// thickness comes from the first architecture shape item of the relation's collection,
		/// which must be a sweep. Host categories other than wall, slab, roof or ceiling, and wall
		/// sweeps other than rectangle or trapezoid, return false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteRelVoidsElementThinThickness(IfcRelVoidsItem ifcRelVoidsItem)
		{
			IfcShapeItem ifcShapeItem = null;
			if (ifcRelVoidsItem != null)
			{
				IfcRelVoidsItems ifcRelVoidsItems = ifcRelVoidsItem.ifcRelVoidsItems;
				if (ifcRelVoidsItems != null)
				{
					IfcShapeItems ifcArchitectureShapeItems = ifcRelVoidsItems.ifcArchitectureShapeItems;
					if (ifcArchitectureShapeItems != null && ifcArchitectureShapeItems.Count > 0)
					{
						ifcShapeItem = ifcRelVoidsItem.ifcRelVoidsItems.ifcArchitectureShapeItems[0];
					}
				}
			}
			if (ifcShapeItem != null && ifcShapeItem.ShapeType == IfcShapeItem.ShapeTypes.Sweep)
			{
				double thickness;
				IfcShapeItem.SweepTypes sweepType = ifcShapeItem.SweepType;
				// For a wall, the thickness is the height of the bottom plane of a rectangle sweep
				// or the Height of a trapezoid sweep; for slabs, roofs and ceilings it is the
				// sweep depth.
				if (IsWall())
				{
					if (sweepType != IfcShapeItem.SweepTypes.Rectangle)
					{
						if (sweepType != IfcShapeItem.SweepTypes.Trapezoid)
						{
							GC.KeepAlive(this);
							return false;
						}
						thickness = ifcShapeItem.Height;
					}
					else
					{
						Rectangle bottomPlane = ifcShapeItem.GetBottomPlane();
						thickness = bottomPlane.Height;
					}
				}
				else
				{
					if (!IsSlab() && !IsRoof() && !IsCeiling())
					{
						return false;
					}
					thickness = ifcShapeItem.SweepDepth;
				}
				IfcEntity ifcOpeningEntity = ifcRelVoidsItem.ifcOpeningEntity;
				if (ifcOpeningEntity == null)
				{
					return false;
				}
				IfcEntity entity = ifcOpeningEntity.GetEntity("Representation");
				if (entity == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				IfcEntities entities = entity.GetEntities("Representations");
				if (entities == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				int thinCount = 0;
				foreach (IfcEntity item in entities)
				{
					// Only SweptSolid representations of the opening are counted; other
					// representation types are ignored.
					string b = "SweptSolid";
					if (!(item.GetString("RepresentationType") == b))
					{
						continue;
					}
					IfcEntities entities2 = item.GetEntities("Items");
					if (entities2 == null)
					{
						continue;
					}
					foreach (IfcEntity item2 in entities2)
					{
						// Depth is converted to length units before it is compared against thickness,
						// which is already converted.
						if (item2.GetLength("Depth") < thickness - 1.0)
						{
							thinCount++;
						}
					}
				}
				// An item counts as thin when its depth is more than 1 short of the thickness:
				// with a 200 host, depth 150 counts and 199.5 does not.
				if (thinCount > 10)
				{
					string p21id = ifcRelVoidsItem.ifcRelVoidsElement.p21id;
					string str = ",";
					importSettings.WriteLog(",,,sdaiDeleteInstance - ThinThicknessOpening ItemCount=" + thinCount + str + p21id);
					IfcEntity ifcRelVoidsElement = ifcRelVoidsItem.ifcRelVoidsElement;
					global::Module1.sdaiDeleteInstance(ifcRelVoidsElement.hEntity);
					GC.KeepAlive(ifcRelVoidsElement);
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Deletes an opening relation from the native model when any brep item of the opening has
		/// an Outer shell with more than 500 faces; the new PolygonMeshList only marks that such a
		/// shell was found.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteRelVoidsElementBrepManyFaces(IfcRelVoidsItem ifcRelVoidsItem)
		{
			if (ifcRelVoidsItem == null)
			{
				return false;
			}
			PolygonMeshList polygonMeshList = null;
			IfcEntity ifcOpeningEntity = ifcRelVoidsItem.ifcOpeningEntity;
			if (ifcOpeningEntity == null)
			{
				return false;
			}
			IfcEntity entity = ifcOpeningEntity.GetEntity("Representation");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			IfcEntities entities = entity.GetEntities("Representations");
			if (entities == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (IfcEntity item in entities)
			{
				string b = "Brep";
				if (!(item.GetString("RepresentationType") == b))
				{
					continue;
				}
				IfcEntities entities2 = item.GetEntities("Items");
				if (entities2 == null)
				{
					continue;
				}
				foreach (IfcEntity entity3 in entities2)
				{
					IfcEntity entity2 = entity3.GetEntity("Outer");
					if (entity2 != null)
					{
						IfcEntities entities3 = entity2.GetEntities("CfsFaces");
						if (entities3 != null && entities3.Count > 500)
						{
							polygonMeshList = new PolygonMeshList();
							break;
						}
					}
				}
			}
			if (polygonMeshList != null)
			{
				string p21id = ifcRelVoidsItem.ifcRelVoidsElement.p21id;
				string str = " faces opening relation,";
				importSettings.WriteLog(",,,sdaiDeleteInstance - More than " + 500 + str + p21id);
				IfcEntity ifcRelVoidsElement = ifcRelVoidsItem.ifcRelVoidsElement;
				global::Module1.sdaiDeleteInstance(ifcRelVoidsElement.hEntity);
				GC.KeepAlive(ifcRelVoidsElement);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes an opening relation from the native model as soon as the opening has any
		/// representation of type SurfaceModel; the PolygonMeshList only marks the find.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteRelVoidsElementSurfaceModel(IfcRelVoidsItem ifcRelVoidsItem)
		{
			if (ifcRelVoidsItem == null)
			{
				return false;
			}
			PolygonMeshList polygonMeshList = null;
			IfcEntity ifcOpeningEntity = ifcRelVoidsItem.ifcOpeningEntity;
			if (ifcOpeningEntity == null)
			{
				return false;
			}
			IfcEntity entity = ifcOpeningEntity.GetEntity("Representation");
			if (entity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			IfcEntities entities = entity.GetEntities("Representations");
			if (entities == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (IfcEntity item in entities)
			{
				string b = "SurfaceModel";
				if (item.GetString("RepresentationType") == b)
				{
					polygonMeshList = new PolygonMeshList();
					break;
				}
			}
			if (polygonMeshList != null)
			{
				string p21id = ifcRelVoidsItem.ifcRelVoidsElement.p21id;
				importSettings.WriteLog(",,,sdaiDeleteInstance - SurfaceModel," + p21id);
				IfcEntity ifcRelVoidsElement = ifcRelVoidsItem.ifcRelVoidsElement;
				global::Module1.sdaiDeleteInstance(ifcRelVoidsElement.hEntity);
				GC.KeepAlive(ifcRelVoidsElement);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Undoes the opening stretch after meshing: for each record, the ResetEntity is put back
		/// under Key, Depth is reduced by twice sweepOffset, and the temporary entities are deleted
		/// from the model. sweepOffset must be the value used when stretching;
		/// CreateMeshByIfcEngine passes 1.0 to both.
		/// </summary>
		public void ResetSweptSolidOpening(List<TagAlterationEntity> alterationEntityList, double sweepOffset)
		{
			if (alterationEntityList == null)
			{
				return;
			}
			// Depth is read and written as the raw stored value, without unit conversion; a Depth
			// of 3002 with an offset of 1 becomes 3000.
			double depthReduction = sweepOffset * 2.0;
			foreach (TagAlterationEntity alterationEntity in alterationEntityList)
			{
				alterationEntity.Entity.AddEntity(alterationEntity.Key, alterationEntity.ResetEntity);
				string key = "Depth";
				double @double = alterationEntity.Entity.GetDouble(key);
				string key2 = "Depth";
				double value = @double - depthReduction;
				alterationEntity.Entity.AddDouble(key2, value);
				foreach (IfcEntity alterationEntity2 in alterationEntity.AlterationEntities)
				{
					global::Module1.sdaiDeleteInstance(alterationEntity2.hEntity);
					GC.KeepAlive(alterationEntity2);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves both points into the plane given by normal and vector and returns the XY angle of
		/// the direction from base to point; GetTrimmedArc uses it for the end angle of an arc.
		/// </summary>
		private double GetAngle(Point normal, Point vector, Point @base, Point point)
		{
			Matrix p = Matrix.ToPlane(normal, vector);
			@base.op_MultiplicationAssignment(p);
			point.op_MultiplicationAssignment(p);
			double result = (point - @base).AngleXY();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Reads a numeric attribute and scales it by the import angle factor.
		/// </summary>
		public double GetAngle(string key)
		{
			double unitConvertAngle = importSettings.UnitConvertAngle;
			return GetDouble(key) * unitConvertAngle;
		}

		/// <summary>
		/// Reads a numeric attribute and scales it by the import length factor, the same scaling
		/// the location readers use.
		/// </summary>
		public double GetLength(string key)
		{
			double unitConvertLength = importSettings.UnitConvertLength;
			return GetDouble(key) * unitConvertLength;
		}

		/// <summary>
		/// True only for the STEP logical text .T.; .F., .U. and a missing value all give false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetBoolean(string key)
		{
			bool result = GetString(key) == ".T.";
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Cleans a string read from the model: the REP_YEN, REP_COMMA and REP_DASH placeholders
		/// become a backslash, a comma and an apostrophe, newlines are removed, REP_UTF_S ...
		/// REP_UTF_E runs are decoded, and control characters are removed last. Null or empty input
		/// gives "".
		/// </summary>
		private string ReplaceString(string val)
		{
			if (string.IsNullOrEmpty(val))
			{
				val = "";
			}
			else
			{
				if (val.IndexOf("REP_YEN") >= 0)
				{
					val = val.Replace("REP_YEN", "\\");
				}
				if (val.IndexOf("REP_COMMA") >= 0)
				{
					val = val.Replace("REP_COMMA", ",");
				}
				if (val.IndexOf("REP_DASH") >= 0)
				{
					val = val.Replace("REP_DASH", "'");
				}
				if (val.IndexOf("\n") >= 0)
				{
					val = val.Replace("\n", "");
				}
				val = ReplaceStringUTF(val);
				val = ValleLia.Math.StringConvert.RemoveControl(val);
			}
			GC.KeepAlive(this);
			return val;
		}

		/// <summary>
		/// Decodes each REP_UTF_S ... REP_UTF_E run as four hex digits per character, high byte
		/// first, the same order StringConvert's \X2\ runs use; "aREP_UTF_S00E9REP_UTF_Eb" becomes
		/// "aéb". The recursive call handles later runs. A start marker without a following end
		/// marker leaves the string unchanged.
		/// </summary>
		private string ReplaceStringUTF(string val)
		{
			int startIndex = val.IndexOf("REP_UTF_S");
			if (0 <= startIndex)
			{
				int endIndex = val.IndexOf("REP_UTF_E", startIndex);
				if (startIndex < endIndex)
				{
					string text = val.Substring(0, startIndex);
					// Both markers are 9 characters long, which fixes the offsets used to cut out
					// the hex text and the rest of the string.
					string hexText = val.Substring(startIndex + 9, endIndex - startIndex - 9);
					_ = Encoding.Unicode;
					string decoded = "";
					// Only complete groups of four digits are read; a shorter trailing group is
					// skipped.
					for (int i = 3; i < hexText.Length; i += 4)
					{
						try
						{
							// The first two hex digits are the high byte and the last two the low
							// byte, placed low first for Encoding.Unicode; a group that fails to
							// parse is skipped silently.
							byte[] bytes = new byte[2] { byte.Parse(hexText.Substring(i - 1, 2), NumberStyles.AllowHexSpecifier), byte.Parse(hexText.Substring(i - 3, 2), NumberStyles.AllowHexSpecifier) };
							string @string = Encoding.Unicode.GetString(bytes);
							decoded += @string;
						}
						catch (Exception)
						{
						}
					}
					string str = val.Substring(endIndex + 9);
					val = text + decoded + str;
					val = ReplaceStringUTF(val);
				}
			}
			return val;
		}

		/// <summary>
		/// Reads the entity referenced by key as a point with no unit scaling; a missing reference
		/// gives the default point.
		/// </summary>
		private Point GetPoint(string key)
		{
			Point result = default(Point);
			IfcEntity entity = GetEntity(key);
			if (entity != null)
			{
				result = entity.GetPoint();
			}
			GC.KeepAlive(this);
			return result;
		}

		private Point GetDirection(string key)
		{
			Point result = GetPoint(key).UnitVector();
			GC.KeepAlive(this);
			return result;
		}

		private Point GetDirection()
		{
			Point result = GetPoint().UnitVector();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same as GetPoint but scaled by the length factor, so positions come out in import units
		/// while directions read through GetPoint stay unscaled.
		/// </summary>
		private Point GetLocation(string key)
		{
			Point result = GetPoint(key) * importSettings.UnitConvertLength;
			GC.KeepAlive(this);
			return result;
		}

		private Point GetLocation()
		{
			Point result = GetPoint() * importSettings.UnitConvertLength;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Converts every entity referenced by key to a scaled location, in order; an empty
		/// reference list gives an empty array.
		/// </summary>
		private PointArray GetLocations(string key)
		{
			PointArray pointArray = new PointArray();
			foreach (IfcEntity entity in GetEntities(key))
			{
				Point point = entity.GetLocation();
				pointArray.Add(point);
			}
			GC.KeepAlive(this);
			return pointArray;
		}

		/// <summary>
		/// Booleans are written as the enumeration values T and F through AddEnum, the same values
		/// AddValue writes for BOOLEAN.
		/// </summary>
		public void AddBoolean(string key, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			string value2 = ((!value) ? "F" : "T");
			AddEnum(key, value2);
		}

		/// <summary>
		/// Escapes the value with StringConvert using the export SJIS setting, then writes it
		/// through sdaiPutAttrBN; both strings are copied to unmanaged ANSI memory for the call and
		/// freed after it. Needs the export constructor, since exportSettings is read here.
		/// </summary>
		public unsafe void AddString(string key, string value)
		{
			value = StringConvert(exportSettings.StringTypeSJis, value);
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			IntPtr intPtr2 = Marshal.StringToHGlobalAnsi(value);
			void* value2 = intPtr2.ToPointer();
			void* key2 = intPtr.ToPointer();
			global::Module1.sdaiPutAttrBN(hEntity, (sbyte*)key2, 12L, value2);
			Marshal.FreeHGlobal(intPtr);
			Marshal.FreeHGlobal(intPtr2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates the aggregate first, so an empty values array still writes an empty aggregate;
		/// each value is escaped as in AddString, and a null value becomes "".
		/// </summary>
		public unsafe void AddStringArr(string key, params string[] values)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			void* key2 = intPtr.ToPointer();
			long* ptr = global::Module1.sdaiCreateAggrBN(hEntity, (sbyte*)key2);
			Marshal.FreeHGlobal(intPtr);
			for (int i = 0; i < values.Length; i++)
			{
				string value = values[i];
				value = StringConvert(exportSettings.StringTypeSJis, value);
				IntPtr intPtr2 = Marshal.StringToHGlobalAnsi(value);
				void* value2 = intPtr2.ToPointer();
				global::Module1.sdaiAppend(ptr, 12L, value2);
				Marshal.FreeHGlobal(intPtr2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes value without escaping, as an enumeration, so it must already be a valid
		/// enumeration name.
		/// </summary>
		public unsafe void AddEnum(string key, string value)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			IntPtr intPtr2 = Marshal.StringToHGlobalAnsi(value);
			void* value2 = intPtr2.ToPointer();
			void* key2 = intPtr.ToPointer();
			global::Module1.sdaiPutAttrBN(hEntity, (sbyte*)key2, 5L, value2);
			Marshal.FreeHGlobal(intPtr);
			Marshal.FreeHGlobal(intPtr2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Stores a reference to another instance under key; ifcEntity must not be null, because
		/// its handle is read.
		/// </summary>
		public unsafe void AddEntity(string key, IfcEntity ifcEntity)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			long entityHandle = ifcEntity.hEntity;
			void* key2 = intPtr.ToPointer();
			global::Module1.sdaiPutAttrBN(hEntity, (sbyte*)key2, 6L, entityHandle);
			Marshal.FreeHGlobal(intPtr);
			GC.KeepAlive(this);
		}

		public void AddHasProperties(IfcEntities properties)
		{
			string key = "HasProperties";
			AddEntityArr(key, properties.ToArray());
			GC.KeepAlive(this);
		}

		public void AddEntityArr(string key, IfcEntities ifcEntities)
		{
			AddEntityArr(key, ifcEntities.ToArray());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates the aggregate and appends each non-null entity's handle in order; null entries
		/// are skipped rather than written.
		/// </summary>
		public unsafe void AddEntityArr(string key, params IfcEntity[] ifcEntities)
		{
			IntPtr intPtr = Marshal.StringToHGlobalAnsi(key);
			void* key2 = intPtr.ToPointer();
			long* ptr = global::Module1.sdaiCreateAggrBN(hEntity, (sbyte*)key2);
			Marshal.FreeHGlobal(intPtr);
			for (int i = 0; i < ifcEntities.Length; i++)
			{
				IfcEntity ifcEntity = ifcEntities[i];
				if (ifcEntity != null)
				{
					global::Module1.sdaiAppend(ptr, 6L, ifcEntity.hEntity);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Chooses the writer by value type: DOUBLE text is parsed, BOOLEAN text becomes T or F,
		/// and any type not listed here writes nothing.
		/// </summary>
		public void AddValue(IfcEntityInfoValueType valueType, string key, string value)
		{
			if (valueType == IfcEntityInfoValueType.ENUM)
			{
				AddEnum(key, value);
			}
			else if (valueType == IfcEntityInfoValueType.DOUBLE)
			{
				AddDouble(key, ValleLia.Math.StringConvert.ToDouble(value));
			}
			else if (valueType == IfcEntityInfoValueType.STRING)
			{
				AddString(key, value);
			}
			else if (valueType == IfcEntityInfoValueType.BOOLEAN)
			{
				string value2 = ((!ValleLia.Math.StringConvert.ToBoolean(value)) ? "F" : "T");
				AddEnum(key, value2);
			}
			GC.KeepAlive(this);
		}
	}
}
