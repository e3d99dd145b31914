// Part of the stand-in IFC engine (see Module1.cs): the attribute order of the IFC classes that
// part 031 writes and reads (a STEP file holds attributes by position). A class not listed is
// taken as an element (IfcElement's attributes, and PredefinedType in IFC4) or, when its name
// ends in "Type", as an element type.
using System;
using System.Collections.Generic;

namespace IfcEngine
{
	internal static class SchemaTable
	{
		private const string Root = "GlobalId,OwnerHistory,Name,Description";
		private const string Obj = Root + ",ObjectType";
		private const string Product = Obj + ",ObjectPlacement,Representation";
		private const string Element = Product + ",Tag";
		private const string Spatial = Product + ",LongName,CompositionType";
		private const string TypeObject = Root + ",ApplicableOccurrence,HasPropertySets";
		private const string ElementType = TypeObject + ",RepresentationMaps,Tag,ElementType";
		private const string Profile = "ProfileType,ProfileName";
		private const string Context = "ContextIdentifier,ContextType,CoordinateSpaceDimension,Precision,WorldCoordinateSystem,TrueNorth";
		private const string Transform = "Axis1,Axis2,LocalOrigin,Scale";

		private static readonly Dictionary<string, string[]> table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, string> spelling = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static SchemaTable()
		{
			Add("IfcProject", Obj + ",LongName,Phase,RepresentationContexts,UnitsInContext");
			Add("IfcSite", Spatial + ",RefLatitude,RefLongitude,RefElevation,LandTitleNumber,SiteAddress");
			Add("IfcBuilding", Spatial + ",ElevationOfRefHeight,ElevationOfTerrain,BuildingAddress");
			Add("IfcBuildingStorey", Spatial + ",Elevation");
			Add("IfcSpace", Spatial + ",PredefinedType,ElevationWithFlooring");
			Add("IfcZone", Obj + ",LongName");
			Add("IfcGroup", Obj);
			Add("IfcSystem", Obj);
			Add("IfcDistributionSystem", Obj + ",LongName,PredefinedType");
			Add("IfcOpeningElement", Element + ",PredefinedType");
			Add("IfcRelAggregates", Root + ",RelatingObject,RelatedObjects");
			Add("IfcRelNests", Root + ",RelatingObject,RelatedObjects");
			Add("IfcRelContainedInSpatialStructure", Root + ",RelatedElements,RelatingStructure");
			Add("IfcRelDefinesByProperties", Root + ",RelatedObjects,RelatingPropertyDefinition");
			Add("IfcRelDefinesByType", Root + ",RelatedObjects,RelatingType");
			Add("IfcRelVoidsElement", Root + ",RelatingBuildingElement,RelatedOpeningElement");
			Add("IfcRelFillsElement", Root + ",RelatingOpeningElement,RelatedBuildingElement");
			Add("IfcRelAssignsToGroup", Root + ",RelatedObjects,RelatedObjectsType,RelatingGroup");
			Add("IfcRelServicesBuildings", Root + ",RelatingSystem,RelatedBuildings");
			Add("IfcRelAssociatesMaterial", Root + ",RelatedObjects,RelatingMaterial");
			Add("IfcPropertySet", Root + ",HasProperties");
			Add("IfcPropertySingleValue", "Name,Description,NominalValue,Unit");
			Add("IfcPropertyListValue", "Name,Description,ListValues,Unit");
			Add("IfcPropertyEnumeratedValue", "Name,Description,EnumerationValues,EnumerationReference");
			Add("IfcComplexProperty", "Name,Description,UsageName,HasProperties");
			Add("IfcOwnerHistory", "OwningUser,OwningApplication,State,ChangeAction,LastModifiedDate,LastModifyingUser,LastModifyingApplication,CreationDate");
			Add("IfcApplication", "ApplicationDeveloper,Version,ApplicationFullName,ApplicationIdentifier");
			Add("IfcOrganization", "Identification,Name,Description,Roles,Addresses");
			Add("IfcPerson", "Identification,FamilyName,GivenName,MiddleNames,PrefixTitles,SuffixTitles,Roles,Addresses");
			Add("IfcPersonAndOrganization", "ThePerson,TheOrganization,Roles");
			Add("IfcUnitAssignment", "Units");
			Add("IfcSIUnit", "Dimensions,UnitType,Prefix,Name");
			Add("IfcConversionBasedUnit", "Dimensions,UnitType,Name,ConversionFactor");
			Add("IfcMeasureWithUnit", "ValueComponent,UnitComponent");
			Add("IfcDimensionalExponents", "LengthExponent,MassExponent,TimeExponent,ElectricCurrentExponent,ThermodynamicTemperatureExponent,AmountOfSubstanceExponent,LuminousIntensityExponent");
			Add("IfcGeometricRepresentationContext", Context);
			Add("IfcGeometricRepresentationSubContext", Context + ",ParentContext,TargetScale,TargetView,UserDefinedTargetView");
			Add("IfcCartesianPoint", "Coordinates");
			Add("IfcDirection", "DirectionRatios");
			Add("IfcVector", "Orientation,Magnitude");
			Add("IfcAxis2Placement3D", "Location,Axis,RefDirection");
			Add("IfcAxis2Placement2D", "Location,RefDirection");
			Add("IfcLocalPlacement", "PlacementRelTo,RelativePlacement");
			Add("IfcProductDefinitionShape", "Name,Description,Representations");
			Add("IfcShapeRepresentation", "ContextOfItems,RepresentationIdentifier,RepresentationType,Items");
			Add("IfcRepresentationMap", "MappingOrigin,MappedRepresentation");
			Add("IfcMappedItem", "MappingSource,MappingTarget");
			Add("IfcCartesianTransformationOperator3D", Transform + ",Axis3");
			Add("IfcCartesianTransformationOperator3DnonUniform", Transform + ",Axis3,Scale2,Scale3");
			Add("IfcExtrudedAreaSolid", "SweptArea,Position,ExtrudedDirection,Depth");
			Add("IfcSweptDiskSolid", "Directrix,Radius,InnerRadius,StartParam,EndParam");
			Add("IfcRectangleProfileDef", Profile + ",Position,XDim,YDim");
			Add("IfcCircleProfileDef", Profile + ",Position,Radius");
			Add("IfcCircleHollowProfileDef", Profile + ",Position,Radius,WallThickness");
			Add("IfcArbitraryClosedProfileDef", Profile + ",OuterCurve");
			Add("IfcArbitraryProfileDefWithVoids", Profile + ",OuterCurve,InnerCurves");
			Add("IfcDerivedProfileDef", Profile + ",ParentProfile,Operator,Label");
			Add("IfcPolyline", "Points");
			Add("IfcIndexedPolyCurve", "Points,Segments,SelfIntersect");
			Add("IfcCartesianPointList2D", "CoordList");
			Add("IfcCartesianPointList3D", "CoordList");
			Add("IfcLine", "Pnt,Dir");
			Add("IfcCircle", "Position,Radius");
			Add("IfcTrimmedCurve", "BasisCurve,Trim1,Trim2,SenseAgreement,MasterRepresentation");
			Add("IfcCompositeCurve", "Segments,SelfIntersect");
			Add("IfcCompositeCurveSegment", "Transition,SameSense,ParentCurve");
			Add("IfcGeometricCurveSet", "Elements");
			Add("IfcGrid", Product + ",UAxes,VAxes,WAxes,PredefinedType");
			Add("IfcGridAxis", "AxisTag,AxisCurve,SameSense");
			Add("IfcPolyLoop", "Polygon");
			Add("IfcFaceBound", "Bound,Orientation");
			Add("IfcFaceOuterBound", "Bound,Orientation");
			Add("IfcFace", "Bounds");
			Add("IfcClosedShell", "CfsFaces");
			Add("IfcOpenShell", "CfsFaces");
			Add("IfcConnectedFaceSet", "CfsFaces");
			Add("IfcFacetedBrep", "Outer");
			Add("IfcShellBasedSurfaceModel", "SbsmBoundary");
			Add("IfcFaceBasedSurfaceModel", "FbsmFaces");
			Add("IfcBooleanResult", "Operator,FirstOperand,SecondOperand");
			Add("IfcBooleanClippingResult", "Operator,FirstOperand,SecondOperand");
			Add("IfcHalfSpaceSolid", "BaseSurface,AgreementFlag");
			Add("IfcBoxedHalfSpace", "BaseSurface,AgreementFlag,Enclosure");
			Add("IfcPolygonalBoundedHalfSpace", "BaseSurface,AgreementFlag,Position,PolygonalBoundary");
			Add("IfcPlane", "Position");
			Add("IfcStyledItem", "Item,Styles,Name");
			Add("IfcPresentationStyleAssignment", "Styles");
			Add("IfcSurfaceStyle", "Name,Side,Styles");
			Add("IfcSurfaceStyleShading", "SurfaceColour,Transparency");
			Add("IfcSurfaceStyleRendering", "SurfaceColour,Transparency,DiffuseColour,TransmissionColour,DiffuseTransmissionColour,ReflectionColour,SpecularColour,SpecularHighlight,ReflectanceMethod");
			Add("IfcColourRgb", "Name,Red,Green,Blue");
			Add("IfcPresentationLayerAssignment", "Name,Description,AssignedItems,Identifier");
			Add("IfcMaterial", "Name,Description,Category");
		}

		private static void Add(string className, string attributes)
		{
			table[className] = attributes.Split(',');
			spelling[className] = className;
		}

		/// <summary>The class name in the schema's spelling (a file writes it in capitals).</summary>
		public static string Spelling(string className)
		{
			if (string.IsNullOrEmpty(className))
			{
				return className;
			}
			string known;
			return spelling.TryGetValue(className, out known) ? known : className;
		}

		/// <summary>Takes the caller's spelling of a class that a file wrote in capitals.</summary>
		public static void Learn(Instance instance, string className)
		{
			if (instance.ClassName != className && string.Equals(instance.ClassName, className, StringComparison.OrdinalIgnoreCase))
			{
				instance.ClassName = className;
			}
		}

		public static string[] Attributes(string className, string schema)
		{
			string[] attributes;
			if (table.TryGetValue(className, out attributes))
			{
				return attributes;
			}
			bool ifc4 = schema != "IFC2X3";
			// A class missing from the table gets element or element-type attributes from its name
			// alone. The IFC engine instead takes each entity's attributes, inherited ones first,
			// from the loaded schema.
			string list = className.EndsWith("Type", StringComparison.OrdinalIgnoreCase) ? ElementType + ",PredefinedType"
				: ifc4 ? Element + ",PredefinedType" : Element;
			return list.Split(',');
		}

		/// <summary>Whether an instance of className is one of kind: the same class, or an element of "IfcProduct"/"IfcElement".</summary>
		public static bool IsKindOf(string className, string kind)
		{
			if (string.Equals(className, kind, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (string.Equals(kind, "IfcProduct", StringComparison.OrdinalIgnoreCase) || string.Equals(kind, "IfcElement", StringComparison.OrdinalIgnoreCase))
			{
				string[] attributes = Attributes(className, "IFC4");
				// Here, inheritance is judged only for the kinds IfcProduct and IfcElement, by the
				// shape of the attribute list. For any other kind only an exact name match counts.
				// The IFC engine instead follows the schema's supertypes, so a query for any
				// supertype also finds its subtypes.
				return attributes.Length > 6 && attributes[5] == "ObjectPlacement" && (kind.Length == 10 || attributes[7] == "Tag");
			}
			return false;
		}
	}
}
