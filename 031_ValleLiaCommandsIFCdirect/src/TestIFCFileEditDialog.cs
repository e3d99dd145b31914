/*
 * Provides a modal dialog for choosing which IFC entity classes, property classes and entity IDs
 * to keep when a modified copy of an IFC file is written. Callers feed class names in through
 * AddEntity before showing the dialog. Each name is sorted onto an entity list or a property list,
 * depending on whether it appears in the IFC2x3 entity-ID table, and both lists are alphabetised
 * when the form loads. When the form closes with OK, it asks for an output path, then captures the
 * comma-separated ID text and the checked class tags into collections that the getter methods
 * later read. Option check boxes and the ID text are restored from application parameters on load
 * and written back on close, whatever the result.
 */
namespace ValleLia.Commands.IFCdirect
{
    using ValleLia.Forms.Controls;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Tools;
    using StringCollection = ValleLia.Tools.StringCollection;

    /// <summary>
    /// Form driven by the caller in a fixed order: construct, set ImportFileName and call AddEntity
    /// for each class, show the dialog, then read ExportFileName, GetLeaveEntityIDs,
    /// GetLeaveEntityClasses and the option properties after it closes.
    /// </summary>
    public class TestIFCFileEditDialog : Form
    {
        private System.Windows.Forms.TabControl ifcTabControl;
        private System.Windows.Forms.TabPage entityTabPage;
        private System.Windows.Forms.TabPage propertyTabPage;
        private ValleLia.Forms.Controls.CheckedListBox entityCheckedListBox;
        private ValleLia.Forms.Controls.CheckedListBox propertyCheckedListBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline leaveIDsTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button entityAllUncheckedButton;
        private System.Windows.Forms.Button entityAllCheckedButton;
        private System.Windows.Forms.Button propertyAllUncheckedButton;
        private System.Windows.Forms.Button propertyAllCheckedButton;
        private System.Windows.Forms.CheckBox openSaveIfcFileCheckBox;
        private System.Windows.Forms.PictureBox editPictureBox;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label fileNameLabel;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label labelCAD;
        private System.Windows.Forms.Label fileSizeLabel;
        private System.Windows.Forms.CheckBox leaveIDsIncludeOpeningRelationCheckBox;
        private System.Windows.Forms.TabPage optionTabPage;
        private System.Windows.Forms.CheckBox removeIfcSiteRepresentationCheckBox;
        private System.Windows.Forms.CheckBox leaveIDsIncludeFixtureRelationCheckBox;
        /// <summary>
        /// Dispose releases this only when it is not null, and the InitializeComponent below never
        /// assigns it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Table from IfcFileImport.GetEntityIDsForIfc2x3(), keyed by correctly cased class name.
        /// AddEntity uses only whether a name is present in it to choose the entity list over the
        /// property list.
        /// </summary>
        private Dictionary<string, string> entityClassDictionary;
        /// <summary>
        /// Maps the upper-cased form of each known IFC class name to its correctly cased spelling,
        /// so AddEntity can match names case-insensitively.
        /// </summary>
        private Dictionary<string, string> entityClassNames;
        /// <summary>
        /// Upper-cased keys of every class name already passed to AddEntity, including unknown
        /// ones, so a repeated name is never added twice.
        /// </summary>
        private StringCollection addedClassNames;
        /// <summary>
        /// Path of the source file; it is read only to show its file name and to build the
        /// suggested output file name.
        /// </summary>
        private string importFileName;
        /// <summary>
        /// Output path chosen in the save dialog during FormClosing; it is set only when the user
        /// confirms that dialog.
        /// </summary>
        private string exportFileName;
        /// <summary>
        /// Trimmed pieces of the comma-separated ID text. They are built in FormClosing, so they
        /// stay null until the form has begun closing at least once past the save step.
        /// </summary>
        private StringCollection exportP21IDs;
        /// <summary>
        /// Upper-cased tags of the checked items on both lists, captured in FormClosing.
        /// </summary>
        private StringCollection exportClassNames;

        /// <summary>
        /// Builds the controls, the case-insensitive lookup of known class names and the entity-ID
        /// table. This has to finish before AddEntity is called, because AddEntity reads all three.
        /// </summary>
        public TestIFCFileEditDialog()
        {
            InitializeComponent();

            // The picture box gets its image from the application's shared image table under the
            // "Import" key rather than from the form resources.
            editPictureBox.Image = ValleLia.Application.OtherImages["Import"];

            // Fixed list of IFC class names. A name passed to AddEntity that is not in this list
            // goes to the property list, spelled as given and already checked.
            string[] knownClassNames = new string[]
            {
                "Ifc2DCompositeCurve", "IfcActionRequest", "IfcActor", "IfcActorRole", "IfcActuatorType",
                "IfcAddress", "IfcAirTerminalBoxType", "IfcAirTerminalType", "IfcAirToAirHeatRecoveryType", "IfcAlarmType",
                "IfcAngularDimension", "IfcAnnotation", "IfcAnnotationCurveOccurrence", "IfcAnnotationFillArea", "IfcAnnotationFillAreaOccurrence",
                "IfcAnnotationOccurrence", "IfcAnnotationSurface", "IfcAnnotationSurfaceOccurrence", "IfcAnnotationSymbolOccurrence", "IfcAnnotationTextOccurrence",
                "IfcApplication", "IfcAppliedValue", "IfcAppliedValueRelationship", "IfcApproval", "IfcApprovalActorRelationship",
                "IfcApprovalPropertyRelationship", "IfcApprovalRelationship", "IfcArbitraryClosedProfileDef", "IfcArbitraryOpenProfileDef", "IfcArbitraryProfileDefWithVoids",
                "IfcAsset", "IfcAsymmetricIShapeProfileDef", "IfcAxis1Placement", "IfcAxis2Placement2D", "IfcAxis2Placement3D",
                "IfcBSplineCurve", "IfcBeam", "IfcBeamType", "IfcBeamStandardCase", "IfcBezierCurve",
                "IfcBlobTexture", "IfcBlock", "IfcBoilerType", "IfcBooleanClippingResult", "IfcBooleanResult",
                "IfcBoundaryCondition", "IfcBoundaryEdgeCondition", "IfcBoundaryFaceCondition", "IfcBoundaryNodeCondition", "IfcBoundaryNodeConditionWarping",
                "IfcBoundedCurve", "IfcBoundedSurface", "IfcBoundingBox", "IfcBoxedHalfSpace", "IfcBuilding",
                "IfcBuildingElement", "IfcBuildingElementComponent", "IfcBuildingElementPart", "IfcBuildingElementProxy", "IfcBuildingElementProxyType",
                "IfcBuildingElementType", "IfcBuildingStorey", "IfcCShapeProfileDef", "IfcCableCarrierFittingType", "IfcCableCarrierSegmentType",
                "IfcCableSegmentType", "IfcCalendarDate", "IfcCartesianPoint", "IfcCartesianTransformationOperator", "IfcCartesianTransformationOperator2D",
                "IfcCartesianTransformationOperator2DnonUniform", "IfcCartesianTransformationOperator3D", "IfcCartesianTransformationOperator3DnonUniform", "IfcCenterLineProfileDef", "IfcChamferEdgeFeature",
                "IfcChillerType", "IfcCircle", "IfcCircleHollowProfileDef", "IfcCircleProfileDef", "IfcClassification",
                "IfcClassificationItem", "IfcClassificationItemRelationship", "IfcClassificationNotation", "IfcClassificationNotationFacet", "IfcClassificationReference",
                "IfcClosedShell", "IfcCoilType", "IfcColourRgb", "IfcColourSpecification", "IfcColumn",
                "IfcColumnType", "IfcColumnStandardCase", "IfcComplexProperty", "IfcCompositeCurve", "IfcCompositeCurveSegment",
                "IfcCompositeProfileDef", "IfcCompressorType", "IfcCondenserType", "IfcCondition", "IfcConditionCriterion",
                "IfcConic", "IfcConnectedFaceSet", "IfcConnectionCurveGeometry", "IfcConnectionGeometry", "IfcConnectionPointEccentricity",
                "IfcConnectionPointGeometry", "IfcConnectionPortGeometry", "IfcConnectionSurfaceGeometry", "IfcConstraint", "IfcConstraintAggregationRelationship",
                "IfcConstraintClassificationRelationship", "IfcConstraintRelationship", "IfcConstructionEquipmentResource", "IfcConstructionMaterialResource", "IfcConstructionProductResource",
                "IfcConstructionResource", "IfcContextDependentUnit", "IfcControl", "IfcControllerType", "IfcConversionBasedUnit",
                "IfcCooledBeamType", "IfcCoolingTowerType", "IfcCoordinatedUniversalTimeOffset", "IfcCostItem", "IfcCostSchedule",
                "IfcCostValue", "IfcCovering", "IfcCoveringType", "IfcCraneRailAShapeProfileDef", "IfcCraneRailFShapeProfileDef",
                "IfcCrewResource", "IfcCsgPrimitive3D", "IfcCsgSolid", "IfcCurrencyRelationship", "IfcCurtainWall",
                "IfcCurtainWallType", "IfcCurve", "IfcCurveBoundedPlane", "IfcCurveStyle", "IfcCurveStyleFont",
                "IfcCurveStyleFontAndScaling", "IfcCurveStyleFontPattern", "IfcDamperType", "IfcDateAndTime", "IfcDefinedSymbol",
                "IfcDerivedProfileDef", "IfcDerivedUnit", "IfcDerivedUnitElement", "IfcDiameterDimension", "IfcDimensionCalloutRelationship",
                "IfcDimensionCurve", "IfcDimensionCurveDirectedCallout", "IfcDimensionCurveTerminator", "IfcDimensionPair", "IfcDimensionalExponents",
                "IfcDirection", "IfcDiscreteAccessory", "IfcDiscreteAccessoryType", "IfcDistributionChamberElement", "IfcDistributionChamberElementType",
                "IfcDistributionControlElement", "IfcDistributionControlElementType", "IfcDistributionElement", "IfcDistributionElementType", "IfcDistributionFlowElement",
                "IfcDistributionFlowElementType", "IfcDistributionPort", "IfcDocumentElectronicFormat", "IfcDocumentInformation", "IfcDocumentInformationRelationship",
                "IfcDocumentReference", "IfcDoor", "IfcDoorLiningProperties", "IfcDoorPanelProperties", "IfcDoorStyle",
                "IfcDraughtingCallout", "IfcDraughtingCalloutRelationship", "IfcDraughtingPreDefinedColour", "IfcDraughtingPreDefinedCurveFont", "IfcDraughtingPreDefinedTextFont",
                "IfcDuctFittingType", "IfcDuctSegmentType", "IfcDuctSilencerType", "IfcEdge", "IfcEdgeCurve",
                "IfcEdgeFeature", "IfcEdgeLoop", "IfcElectricApplianceType", "IfcElectricDistributionPoint", "IfcElectricFlowStorageDeviceType",
                "IfcElectricGeneratorType", "IfcElectricHeaterType", "IfcElectricMotorType", "IfcElectricTimeControlType", "IfcElectricalBaseProperties",
                "IfcElectricalCircuit", "IfcElectricalElement", "IfcElement", "IfcElementAssembly", "IfcElementComponent",
                "IfcElementComponentType", "IfcElementQuantity", "IfcElementType", "IfcElementarySurface", "IfcEllipse",
                "IfcEllipseProfileDef", "IfcEnergyConversionDevice", "IfcEnergyConversionDeviceType", "IfcEnergyProperties", "IfcEnvironmentalImpactValue",
                "IfcEquipmentElement", "IfcEquipmentStandard", "IfcEvaporativeCoolerType", "IfcEvaporatorType", "IfcExtendedMaterialProperties",
                "IfcExternalReference", "IfcExternallyDefinedHatchStyle", "IfcExternallyDefinedSurfaceStyle", "IfcExternallyDefinedSymbol", "IfcExternallyDefinedTextFont",
                "IfcExtrudedAreaSolid", "IfcFace", "IfcFaceBasedSurfaceModel", "IfcFaceBound", "IfcFaceOuterBound",
                "IfcFaceSurface", "IfcFacetedBrep", "IfcFacetedBrepWithVoids", "IfcFailureConnectionCondition", "IfcFanType",
                "IfcFastener", "IfcFastenerType", "IfcFeatureElement", "IfcFeatureElementAddition", "IfcFeatureElementSubtraction",
                "IfcFillAreaStyle", "IfcFillAreaStyleHatching", "IfcFillAreaStyleTileSymbolWithStyle", "IfcFillAreaStyleTiles", "IfcFilterType",
                "IfcFireSuppressionTerminalType", "IfcFlowController", "IfcFlowControllerType", "IfcFlowFitting", "IfcFlowFittingType",
                "IfcFlowInstrumentType", "IfcFlowMeterType", "IfcFlowMovingDevice", "IfcFlowMovingDeviceType", "IfcFlowSegment",
                "IfcFlowSegmentType", "IfcFlowStorageDevice", "IfcFlowStorageDeviceType", "IfcFlowTerminal", "IfcFlowTerminalType",
                "IfcFlowTreatmentDevice", "IfcFlowTreatmentDeviceType", "IfcFluidFlowProperties", "IfcFooting", "IfcFuelProperties",
                "IfcFurnishingElement", "IfcFurnishingElementType", "IfcFurnitureStandard", "IfcFurnitureType", "IfcGasTerminalType",
                "IfcGeneralMaterialProperties", "IfcGeneralProfileProperties", "IfcGeometricCurveSet", "IfcGeometricRepresentationContext", "IfcGeometricRepresentationItem",
                "IfcGeometricRepresentationSubContext", "IfcGeometricSet", "IfcGrid", "IfcGridAxis", "IfcGridPlacement",
                "IfcGroup", "IfcHalfSpaceSolid", "IfcHeatExchangerType", "IfcHumidifierType", "IfcHygroscopicMaterialProperties",
                "IfcIShapeProfileDef", "IfcImageTexture", "IfcInventory", "IfcIrregularTimeSeries", "IfcIrregularTimeSeriesValue",
                "IfcJunctionBoxType", "IfcLShapeProfileDef", "IfcLaborResource", "IfcLampType", "IfcLibraryInformation",
                "IfcLibraryReference", "IfcLightDistributionData", "IfcLightFixtureType", "IfcLightIntensityDistribution", "IfcLightSource",
                "IfcLightSourceAmbient", "IfcLightSourceDirectional", "IfcLightSourceGoniometric", "IfcLightSourcePositional", "IfcLightSourceSpot",
                "IfcLine", "IfcLinearDimension", "IfcLocalPlacement", "IfcLocalTime", "IfcLoop",
                "IfcManifoldSolidBrep", "IfcMappedItem", "IfcMaterial", "IfcMaterialClassificationRelationship", "IfcMaterialDefinitionRepresentation",
                "IfcMaterialLayer", "IfcMaterialLayerSet", "IfcMaterialLayerSetUsage", "IfcMaterialList", "IfcMaterialProperties",
                "IfcMeasureWithUnit", "IfcMechanicalConcreteMaterialProperties", "IfcMechanicalFastener", "IfcMechanicalFastenerType", "IfcMechanicalMaterialProperties",
                "IfcMechanicalSteelMaterialProperties", "IfcMember", "IfcMemberType", "IfcMetric", "IfcMonetaryUnit",
                "IfcMotorConnectionType", "IfcMove", "IfcNamedUnit", "IfcObject", "IfcObjectDefinition",
                "IfcObjectPlacement", "IfcObjective", "IfcOccupant", "IfcOffsetCurve2D", "IfcOffsetCurve3D",
                "IfcOneDirectionRepeatFactor", "IfcOpenShell", "IfcOpeningElement", "IfcOpticalMaterialProperties", "IfcOrderAction",
                "IfcOrganization", "IfcOrganizationRelationship", "IfcOrientedEdge", "IfcOutletType", "IfcOwnerHistory",
                "IfcParameterizedProfileDef", "IfcPath", "IfcPerformanceHistory", "IfcPermeableCoveringProperties", "IfcPermit",
                "IfcPerson", "IfcPersonAndOrganization", "IfcPhysicalComplexQuantity", "IfcPhysicalQuantity", "IfcPhysicalSimpleQuantity",
                "IfcPile", "IfcPipeFittingType", "IfcPipeSegmentType", "IfcPixelTexture", "IfcPlacement",
                "IfcPlanarBox", "IfcPlanarExtent", "IfcPlane", "IfcPlate", "IfcPlateType",
                "IfcPoint", "IfcPointOnCurve", "IfcPointOnSurface", "IfcPolyLoop", "IfcPolygonalBoundedHalfSpace",
                "IfcPolyline", "IfcPort", "IfcPostalAddress", "IfcPreDefinedColour", "IfcPreDefinedCurveFont",
                "IfcPreDefinedDimensionSymbol", "IfcPreDefinedItem", "IfcPreDefinedPointMarkerSymbol", "IfcPreDefinedSymbol", "IfcPreDefinedTerminatorSymbol",
                "IfcPreDefinedTextFont", "IfcPresentationLayerAssignment", "IfcPresentationLayerWithStyle", "IfcPresentationStyle", "IfcPresentationStyleAssignment",
                "IfcProcedure", "IfcProcess", "IfcProduct", "IfcProductDefinitionShape", "IfcProductRepresentation",
                "IfcProductsOfCombustionProperties", "IfcProfileDef", "IfcProfileProperties", "IfcProject", "IfcProjectOrder",
                "IfcProjectOrderRecord", "IfcProjectionCurve", "IfcProjectionElement", "IfcProperty", "IfcPropertyBoundedValue",
                "IfcPropertyConstraintRelationship", "IfcPropertyDefinition", "IfcPropertyDependencyRelationship", "IfcPropertyEnumeratedValue", "IfcPropertyEnumeration",
                "IfcPropertyListValue", "IfcPropertyReferenceValue", "IfcPropertySet", "IfcPropertySetDefinition", "IfcPropertySingleValue",
                "IfcPropertyTableValue", "IfcProtectiveDeviceType", "IfcProxy", "IfcPumpType", "IfcQuantityArea",
                "IfcQuantityCount", "IfcQuantityLength", "IfcQuantityTime", "IfcQuantityVolume", "IfcQuantityWeight",
                "IfcRadiusDimension", "IfcRailing", "IfcRailingType", "IfcRamp", "IfcRampFlight",
                "IfcRampFlightType", "IfcRationalBezierCurve", "IfcRectangleHollowProfileDef", "IfcRectangleProfileDef", "IfcRectangularPyramid",
                "IfcRectangularTrimmedSurface", "IfcReferencesValueDocument", "IfcRegularTimeSeries", "IfcReinforcementBarProperties", "IfcReinforcementDefinitionProperties",
                "IfcReinforcingBar", "IfcReinforcingElement", "IfcReinforcingMesh", "IfcRelAggregates", "IfcRelAssigns",
                "IfcRelAssignsTasks", "IfcRelAssignsToActor", "IfcRelAssignsToControl", "IfcRelAssignsToGroup", "IfcRelAssignsToProcess",
                "IfcRelAssignsToProduct", "IfcRelAssignsToProjectOrder", "IfcRelAssignsToResource", "IfcRelAssociates", "IfcRelAssociatesAppliedValue",
                "IfcRelAssociatesApproval", "IfcRelAssociatesClassification", "IfcRelAssociatesConstraint", "IfcRelAssociatesDocument", "IfcRelAssociatesLibrary",
                "IfcRelAssociatesMaterial", "IfcRelAssociatesProfileProperties", "IfcRelConnects", "IfcRelConnectsElements", "IfcRelConnectsPathElements",
                "IfcRelConnectsPortToElement", "IfcRelConnectsPorts", "IfcRelConnectsStructuralActivity", "IfcRelConnectsStructuralElement", "IfcRelConnectsStructuralMember",
                "IfcRelConnectsWithEccentricity", "IfcRelConnectsWithRealizingElements", "IfcRelContainedInSpatialStructure", "IfcRelCoversBldgElements", "IfcRelCoversSpaces",
                "IfcRelDecomposes", "IfcRelDefines", "IfcRelDefinesByProperties", "IfcRelDefinesByType", "IfcRelFillsElement",
                "IfcRelFlowControlElements", "IfcRelInteractionRequirements", "IfcRelNests", "IfcRelOccupiesSpaces", "IfcRelOverridesProperties",
                "IfcRelProjectsElement", "IfcRelReferencedInSpatialStructure", "IfcRelSchedulesCostItems", "IfcRelSequence", "IfcRelServicesBuildings",
                "IfcRelSpaceBoundary", "IfcRelVoidsElement", "IfcRelationship", "IfcRelaxation", "IfcRepresentation",
                "IfcRepresentationContext", "IfcRepresentationItem", "IfcRepresentationMap", "IfcResource", "IfcRevolvedAreaSolid",
                "IfcRibPlateProfileProperties", "IfcRightCircularCone", "IfcRightCircularCylinder", "IfcRoof", "IfcRoot",
                "IfcRoundedEdgeFeature", "IfcRoundedRectangleProfileDef", "IfcSIUnit", "IfcSanitaryTerminalType", "IfcScheduleTimeControl",
                "IfcSectionProperties", "IfcSectionReinforcementProperties", "IfcSectionedSpine", "IfcSensorType", "IfcServiceLife",
                "IfcServiceLifeFactor", "IfcShapeAspect", "IfcShapeModel", "IfcShapeRepresentation", "IfcShellBasedSurfaceModel",
                "IfcSimpleProperty", "IfcSite", "IfcSlab", "IfcSlabType", "IfcSlippageConnectionCondition",
                "IfcSolidModel", "IfcSoundProperties", "IfcSoundValue", "IfcSpace", "IfcSpaceHeaterType",
                "IfcSpaceProgram", "IfcSpaceThermalLoadProperties", "IfcSpaceType", "IfcSpatialStructureElement", "IfcSpatialStructureElementType",
                "IfcSphere", "IfcStackTerminalType", "IfcStair", "IfcStairFlight", "IfcStairFlightType",
                "IfcStructuralAction", "IfcStructuralActivity", "IfcStructuralAnalysisModel", "IfcStructuralConnection", "IfcStructuralConnectionCondition",
                "IfcStructuralCurveConnection", "IfcStructuralCurveMember", "IfcStructuralCurveMemberVarying", "IfcStructuralItem", "IfcStructuralLinearAction",
                "IfcStructuralLinearActionVarying", "IfcStructuralLoad", "IfcStructuralLoadGroup", "IfcStructuralLoadLinearForce", "IfcStructuralLoadPlanarForce",
                "IfcStructuralLoadSingleDisplacement", "IfcStructuralLoadSingleDisplacementDistortion", "IfcStructuralLoadSingleForce", "IfcStructuralLoadSingleForceWarping", "IfcStructuralLoadStatic",
                "IfcStructuralLoadTemperature", "IfcStructuralMember", "IfcStructuralPlanarAction", "IfcStructuralPlanarActionVarying", "IfcStructuralPointAction",
                "IfcStructuralPointConnection", "IfcStructuralPointReaction", "IfcStructuralProfileProperties", "IfcStructuralReaction", "IfcStructuralResultGroup",
                "IfcStructuralSteelProfileProperties", "IfcStructuralSurfaceConnection", "IfcStructuralSurfaceMember", "IfcStructuralSurfaceMemberVarying", "IfcStructuredDimensionCallout",
                "IfcStyleModel", "IfcStyledItem", "IfcStyledRepresentation", "IfcSubContractResource", "IfcSubedge",
                "IfcSurface", "IfcSurfaceCurveSweptAreaSolid", "IfcSurfaceOfLinearExtrusion", "IfcSurfaceOfRevolution", "IfcSurfaceStyle",
                "IfcSurfaceStyleLighting", "IfcSurfaceStyleRefraction", "IfcSurfaceStyleRendering", "IfcSurfaceStyleShading", "IfcSurfaceStyleWithTextures",
                "IfcSurfaceTexture", "IfcSweptAreaSolid", "IfcSweptDiskSolid", "IfcSweptSurface", "IfcSwitchingDeviceType",
                "IfcSymbolStyle", "IfcSystem", "IfcSystemFurnitureElementType", "IfcTShapeProfileDef", "IfcTable",
                "IfcTableRow", "IfcTankType", "IfcTask", "IfcTelecomAddress", "IfcTendon",
                "IfcTendonAnchor", "IfcTerminatorSymbol", "IfcTextLiteral", "IfcTextLiteralWithExtent", "IfcTextStyle",
                "IfcTextStyleFontModel", "IfcTextStyleForDefinedFont", "IfcTextStyleTextModel", "IfcTextStyleWithBoxCharacteristics", "IfcTextureCoordinate",
                "IfcTextureCoordinateGenerator", "IfcTextureMap", "IfcTextureVertex", "IfcThermalMaterialProperties", "IfcTimeSeries",
                "IfcTimeSeriesReferenceRelationship", "IfcTimeSeriesSchedule", "IfcTimeSeriesValue", "IfcTopologicalRepresentationItem", "IfcTopologyRepresentation",
                "IfcTransformerType", "IfcTransportElement", "IfcTransportElementType", "IfcTrapeziumProfileDef", "IfcTrimmedCurve",
                "IfcTubeBundleType", "IfcTwoDirectionRepeatFactor", "IfcTypeObject", "IfcTypeProduct", "IfcUShapeProfileDef",
                "IfcUnitAssignment", "IfcUnitaryEquipmentType", "IfcValveType", "IfcVector", "IfcVertex",
                "IfcVertexBasedTextureMap", "IfcVertexLoop", "IfcVertexPoint", "IfcVibrationIsolatorType", "IfcVirtualElement",
                "IfcVirtualGridIntersection", "IfcWall", "IfcWallStandardCase", "IfcWallType", "IfcWasteTerminalType",
                "IfcWaterProperties", "IfcWindow", "IfcWindowLiningProperties", "IfcWindowPanelProperties", "IfcWindowStyle",
                "IfcWorkControl", "IfcWorkPlan", "IfcWorkSchedule", "IfcZShapeProfileDef", "IfcZone"
            };

            // Keys are upper-cased, so a lookup of "IFCWALL" or "ifcwall" finds the value
            // "IfcWall". If a name appeared twice, the later entry would overwrite the earlier one
            // instead of throwing.
            entityClassNames = new Dictionary<string, string>();
            foreach (string name in knownClassNames)
            {
                entityClassNames[name.ToUpper()] = name;
            }

            // This lookup decides which tab each known class lands on in AddEntity.
            entityClassDictionary = IfcFileImport.GetEntityIDsForIfc2x3();
            addedClassNames = new StringCollection();
        }

        /// <summary>
        /// Releases the component container along with the form's own resources when the dialog is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls from the form resources and wires the handlers. The
        /// three tabs hold the entity list, the property list and the options. okButton carries
        /// DialogResult.OK, which is what FormClosing checks before it asks for a save path, and
        /// cancelButton is the form's CancelButton, so Esc closes with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestIFCFileEditDialog));
            this.ifcTabControl = new System.Windows.Forms.TabControl();
            this.entityTabPage = new System.Windows.Forms.TabPage();
            this.entityAllUncheckedButton = new System.Windows.Forms.Button();
            this.entityAllCheckedButton = new System.Windows.Forms.Button();
            this.entityCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.propertyTabPage = new System.Windows.Forms.TabPage();
            this.propertyAllUncheckedButton = new System.Windows.Forms.Button();
            this.propertyAllCheckedButton = new System.Windows.Forms.Button();
            this.propertyCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.optionTabPage = new System.Windows.Forms.TabPage();
            this.removeIfcSiteRepresentationCheckBox = new System.Windows.Forms.CheckBox();
            this.leaveIDsTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.openSaveIfcFileCheckBox = new System.Windows.Forms.CheckBox();
            this.editPictureBox = new System.Windows.Forms.PictureBox();
            this.label47 = new System.Windows.Forms.Label();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.labelCAD = new System.Windows.Forms.Label();
            this.fileSizeLabel = new System.Windows.Forms.Label();
            this.leaveIDsIncludeOpeningRelationCheckBox = new System.Windows.Forms.CheckBox();
            this.leaveIDsIncludeFixtureRelationCheckBox = new System.Windows.Forms.CheckBox();
            this.ifcTabControl.SuspendLayout();
            this.entityTabPage.SuspendLayout();
            this.propertyTabPage.SuspendLayout();
            this.optionTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ifcTabControl
            // 
            resources.ApplyResources(this.ifcTabControl, "ifcTabControl");
            this.ifcTabControl.Controls.Add(this.entityTabPage);
            this.ifcTabControl.Controls.Add(this.propertyTabPage);
            this.ifcTabControl.Controls.Add(this.optionTabPage);
            this.ifcTabControl.Name = "ifcTabControl";
            this.ifcTabControl.SelectedIndex = 0;
            // 
            // entityTabPage
            // 
            resources.ApplyResources(this.entityTabPage, "entityTabPage");
            this.entityTabPage.Controls.Add(this.entityAllUncheckedButton);
            this.entityTabPage.Controls.Add(this.entityAllCheckedButton);
            this.entityTabPage.Controls.Add(this.entityCheckedListBox);
            this.entityTabPage.Name = "entityTabPage";
            this.entityTabPage.UseVisualStyleBackColor = true;
            // 
            // entityAllUncheckedButton
            // 
            resources.ApplyResources(this.entityAllUncheckedButton, "entityAllUncheckedButton");
            this.entityAllUncheckedButton.Name = "entityAllUncheckedButton";
            this.entityAllUncheckedButton.UseVisualStyleBackColor = true;
            this.entityAllUncheckedButton.Click += new System.EventHandler(this.EntityAllUncheckedButton_Click);
            // 
            // entityAllCheckedButton
            // 
            resources.ApplyResources(this.entityAllCheckedButton, "entityAllCheckedButton");
            this.entityAllCheckedButton.Name = "entityAllCheckedButton";
            this.entityAllCheckedButton.UseVisualStyleBackColor = true;
            this.entityAllCheckedButton.Click += new System.EventHandler(this.EntityAllCheckedButton_Click);
            // 
            // entityCheckedListBox
            // 
            resources.ApplyResources(this.entityCheckedListBox, "entityCheckedListBox");
            this.entityCheckedListBox.FormattingEnabled = true;
            this.entityCheckedListBox.Name = "entityCheckedListBox";
            this.entityCheckedListBox.RowsDownButton = null;
            this.entityCheckedListBox.RowsUpButton = null;
            // 
            // propertyTabPage
            // 
            resources.ApplyResources(this.propertyTabPage, "propertyTabPage");
            this.propertyTabPage.Controls.Add(this.propertyAllUncheckedButton);
            this.propertyTabPage.Controls.Add(this.propertyAllCheckedButton);
            this.propertyTabPage.Controls.Add(this.propertyCheckedListBox);
            this.propertyTabPage.Name = "propertyTabPage";
            this.propertyTabPage.UseVisualStyleBackColor = true;
            // 
            // propertyAllUncheckedButton
            // 
            resources.ApplyResources(this.propertyAllUncheckedButton, "propertyAllUncheckedButton");
            this.propertyAllUncheckedButton.Name = "propertyAllUncheckedButton";
            this.propertyAllUncheckedButton.UseVisualStyleBackColor = true;
            this.propertyAllUncheckedButton.Click += new System.EventHandler(this.PropertyAllUncheckedButton_Click);
            // 
            // propertyAllCheckedButton
            // 
            resources.ApplyResources(this.propertyAllCheckedButton, "propertyAllCheckedButton");
            this.propertyAllCheckedButton.Name = "propertyAllCheckedButton";
            this.propertyAllCheckedButton.UseVisualStyleBackColor = true;
            this.propertyAllCheckedButton.Click += new System.EventHandler(this.PropertyAllCheckedButton_Click);
            // 
            // propertyCheckedListBox
            // 
            resources.ApplyResources(this.propertyCheckedListBox, "propertyCheckedListBox");
            this.propertyCheckedListBox.FormattingEnabled = true;
            this.propertyCheckedListBox.Name = "propertyCheckedListBox";
            this.propertyCheckedListBox.RowsDownButton = null;
            this.propertyCheckedListBox.RowsUpButton = null;
            // 
            // optionTabPage
            // 
            resources.ApplyResources(this.optionTabPage, "optionTabPage");
            this.optionTabPage.Controls.Add(this.removeIfcSiteRepresentationCheckBox);
            this.optionTabPage.Name = "optionTabPage";
            this.optionTabPage.UseVisualStyleBackColor = true;
            // 
            // removeIfcSiteRepresentationCheckBox
            // 
            resources.ApplyResources(this.removeIfcSiteRepresentationCheckBox, "removeIfcSiteRepresentationCheckBox");
            this.removeIfcSiteRepresentationCheckBox.Name = "removeIfcSiteRepresentationCheckBox";
            this.removeIfcSiteRepresentationCheckBox.UseVisualStyleBackColor = true;
            // 
            // leaveIDsTextBox
            // 
            resources.ApplyResources(this.leaveIDsTextBox, "leaveIDsTextBox");
            this.leaveIDsTextBox.Name = "leaveIDsTextBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // openSaveIfcFileCheckBox
            // 
            resources.ApplyResources(this.openSaveIfcFileCheckBox, "openSaveIfcFileCheckBox");
            this.openSaveIfcFileCheckBox.Name = "openSaveIfcFileCheckBox";
            this.openSaveIfcFileCheckBox.UseVisualStyleBackColor = true;
            // 
            // editPictureBox
            // 
            resources.ApplyResources(this.editPictureBox, "editPictureBox");
            this.editPictureBox.Name = "editPictureBox";
            this.editPictureBox.TabStop = false;
            // 
            // label47
            // 
            resources.ApplyResources(this.label47, "label47");
            this.label47.Name = "label47";
            this.label47.UseMnemonic = false;
            // 
            // fileNameLabel
            // 
            resources.ApplyResources(this.fileNameLabel, "fileNameLabel");
            this.fileNameLabel.AutoEllipsis = true;
            this.fileNameLabel.Name = "fileNameLabel";
            this.fileNameLabel.UseMnemonic = false;
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            this.label46.UseMnemonic = false;
            // 
            // label45
            // 
            resources.ApplyResources(this.label45, "label45");
            this.label45.Name = "label45";
            this.label45.UseMnemonic = false;
            // 
            // labelCAD
            // 
            resources.ApplyResources(this.labelCAD, "labelCAD");
            this.labelCAD.AutoEllipsis = true;
            this.labelCAD.Name = "labelCAD";
            this.labelCAD.UseMnemonic = false;
            // 
            // fileSizeLabel
            // 
            resources.ApplyResources(this.fileSizeLabel, "fileSizeLabel");
            this.fileSizeLabel.AutoEllipsis = true;
            this.fileSizeLabel.Name = "fileSizeLabel";
            this.fileSizeLabel.UseMnemonic = false;
            // 
            // leaveIDsIncludeOpeningRelationCheckBox
            // 
            resources.ApplyResources(this.leaveIDsIncludeOpeningRelationCheckBox, "leaveIDsIncludeOpeningRelationCheckBox");
            this.leaveIDsIncludeOpeningRelationCheckBox.Name = "leaveIDsIncludeOpeningRelationCheckBox";
            this.leaveIDsIncludeOpeningRelationCheckBox.UseVisualStyleBackColor = true;
            // 
            // leaveIDsIncludeFixtureRelationCheckBox
            // 
            resources.ApplyResources(this.leaveIDsIncludeFixtureRelationCheckBox, "leaveIDsIncludeFixtureRelationCheckBox");
            this.leaveIDsIncludeFixtureRelationCheckBox.Name = "leaveIDsIncludeFixtureRelationCheckBox";
            this.leaveIDsIncludeFixtureRelationCheckBox.UseVisualStyleBackColor = true;
            // 
            // TestIFCFileEditDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.leaveIDsIncludeFixtureRelationCheckBox);
            this.Controls.Add(this.leaveIDsIncludeOpeningRelationCheckBox);
            this.Controls.Add(this.label47);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.label46);
            this.Controls.Add(this.label45);
            this.Controls.Add(this.labelCAD);
            this.Controls.Add(this.fileSizeLabel);
            this.Controls.Add(this.editPictureBox);
            this.Controls.Add(this.openSaveIfcFileCheckBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.leaveIDsTextBox);
            this.Controls.Add(this.ifcTabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestIFCFileEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestIFCFileEditDialog_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TestIFCFileEditDialog_FormClosed);
            this.Load += new System.EventHandler(this.TestIFCFileEditDialog_Load);
            this.ifcTabControl.ResumeLayout(false);
            this.entityTabPage.ResumeLayout(false);
            this.propertyTabPage.ResumeLayout(false);
            this.optionTabPage.ResumeLayout(false);
            this.optionTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Setting this also shows only the file-name part in fileNameLabel, so "dir\model.ifc" is
        /// shown as "model.ifc".
        /// </summary>
        public string ImportFileName
        {
            get { return importFileName; }
            set
            {
                importFileName = value;
                fileNameLabel.Text = Path.GetFileName(value);
            }
        }

        /// <summary>
        /// Holds the path picked in the save dialog. It is still null or the caller's own value if
        /// the form closed with Cancel.
        /// </summary>
        public string ExportFileName
        {
            get { return exportFileName; }
            set { exportFileName = value; }
        }

        /// <summary>
        /// Passes straight through to its check box. Load overwrites whatever the caller set with
        /// the stored parameter value, and FormClosed saves it back.
        /// </summary>
        public bool IsIncludeOpeningRelation
        {
            get { return leaveIDsIncludeOpeningRelationCheckBox.Checked; }
            set { leaveIDsIncludeOpeningRelationCheckBox.Checked = value; }
        }

        /// <summary>
        /// Same pass-through pattern as IsIncludeOpeningRelation, also restored in Load and saved
        /// in FormClosed.
        /// </summary>
        public bool IsIncludeFixtureRelation
        {
            get { return leaveIDsIncludeFixtureRelationCheckBox.Checked; }
            set { leaveIDsIncludeFixtureRelationCheckBox.Checked = value; }
        }

        /// <summary>
        /// Same pass-through pattern. Load restores it with a default of true when no value has
        /// been stored yet.
        /// </summary>
        public bool IsRemoveIfcSiteRepresentation
        {
            get { return removeIfcSiteRepresentationCheckBox.Checked; }
            set { removeIfcSiteRepresentationCheckBox.Checked = value; }
        }

        /// <summary>
        /// Same pass-through pattern for the open-after-save check box, restored on load and saved
        /// on close.
        /// </summary>
        public bool IsOpenIfcFile
        {
            get { return openSaveIfcFileCheckBox.Checked; }
            set { openSaveIfcFileCheckBox.Checked = value; }
        }

        /// <summary>
        /// Adds one class name to the entity or the property list, matching case-insensitively and
        /// skipping names already added. Known names that have an entity ID go to the entity list
        /// unchecked, known names without one go to the property list unchecked, and unknown names
        /// go to the property list checked, spelled as passed. Call it before the form loads,
        /// because sorting happens only in Load.
        /// </summary>
        public void AddEntity(string className)
        {
            // Upper-casing lets "IfcWall" and "IFCWALL" count as the same class both for the
            // duplicate check and for the tag stored on the item.
            string key = className.ToUpper();
            // A repeated name returns here, so each class appears at most once across both lists.
            if (addedClassNames.Contains(key))
            {
                return;
            }

            string name;
            // On a match, name takes the canonical spelling, which is what is shown in the list
            // and what is looked up in the entity-ID table.
            if (entityClassNames.TryGetValue(key, out name))
            {
                string entityID;
                // Only presence matters here; the entity ID value itself is not used.
                if (entityClassDictionary.TryGetValue(name, out entityID))
                {
                    // The tag is set only when Add returns an index other than -1, so an item that
                    // was not added gets no tag.
                    int index = entityCheckedListBox.Add(name, CheckState.Unchecked);
                    if (index != -1)
                    {
                        entityCheckedListBox.set_ItemTag(index, key);
                    }
                }
                else
                {
                    // A known class without an entry in the entity-ID table is still shown, but on
                    // the property tab.
                    int index = propertyCheckedListBox.Add(name, CheckState.Unchecked);
                    if (index != -1)
                    {
                        propertyCheckedListBox.set_ItemTag(index, key);
                    }
                }
            }
            else
            {
                // An unrecognised class keeps the caller's spelling and starts checked, unlike
                // known classes, which start unchecked.
                int index = propertyCheckedListBox.Add(className, CheckState.Checked);
                if (index != -1)
                {
                    propertyCheckedListBox.set_ItemTag(index, key);
                }
            }

            // The key is recorded even if the list refused the item, so a later call with the same
            // name is still skipped.
            addedClassNames.Add(key);
        }

        /// <summary>
        /// Turns the ID strings captured at close into distinct unsigned numbers, keeping their
        /// first-seen order; the text "5, 7, 5" gives 5 and 7. It depends on exportP21IDs, so it
        /// must be called after FormClosing has run.
        /// </summary>
        public UInt32Collection GetLeaveEntityIDs()
        {
            UInt32Collection ids = new UInt32Collection();
            foreach (string text in exportP21IDs)
            {
                uint id = StringConvert.ToUInt32(text);
                // The linear Contains check removes repeats while keeping the order.
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns the upper-cased tags of the checked entity-list items only, read live from the
        /// list instead of from exportClassNames, so property-list choices are not included.
        /// </summary>
        public StringCollection GetLeaveEntityClasses()
        {
            StringCollection classNames = new StringCollection();
            for (int i = 0; i < entityCheckedListBox.Items.Count; i++)
            {
                if (entityCheckedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    // Tags are the upper-case keys set by AddEntity, not the display text. Items
                    // without a string tag are skipped by the null-or-empty check below.
                    string className = entityCheckedListBox.get_ItemTag(i) as string;
                    if (!string.IsNullOrEmpty(className))
                    {
                        classNames.Add(className);
                    }
                }
            }
            return classNames;
        }

        /// <summary>
        /// Re-orders a list alphabetically by item value by copying its items out, sorting the copy
        /// and adding the items back in the new order.
        /// </summary>
        private void SortItems(ValleLia.Forms.Controls.CheckedListBox listBox)
        {
            // The items are copied into a List because the list box's item collection is not
            // sorted in place here.
            List<CheckedListBoxItem> items = new List<CheckedListBoxItem>();
            foreach (CheckedListBoxItem item in listBox.Items)
            {
                items.Add(item);
            }

            // ItemComparer compares the items' Value strings.
            items.Sort(new ItemComparer());

            // Clearing and re-adding the same item objects changes their positions, so the indexes
            // returned earlier by Add no longer match.
            listBox.Items.Clear();
            foreach (CheckedListBoxItem item in items)
            {
                listBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Restores the saved ID text and options, then sorts both lists once all AddEntity calls
        /// made before showing the dialog are already in place.
        /// </summary>
        private void TestIFCFileEditDialog_Load(object sender, EventArgs e)
        {
            leaveIDsTextBox.Text = ValleLia.Application.Parameters.GetString("IFCdebug.TestIFCFileEditDialog.LeaveIDs", "");
            IsOpenIfcFile = ValleLia.Application.Parameters.GetBoolean("IFCdebug.TestIFCFileEditDialog.IsOpenIfcFile", false);
            IsIncludeOpeningRelation = ValleLia.Application.Parameters.GetBoolean("IFCdebug.TestIFCFileEditDialog.IsIncludeOpeningRelation", false);
            IsIncludeFixtureRelation = ValleLia.Application.Parameters.GetBoolean("IFCdebug.TestIFCFileEditDialog.IsIncludeFixtureRelation", false);
            // This option defaults to true, while the other three default to false.
            IsRemoveIfcSiteRepresentation = ValleLia.Application.Parameters.GetBoolean("IFCdebug.TestIFCFileEditDialog.IsRemoveIfcSiteRepresentation", true);

            // Both lists are sorted only here, so items added after the form has loaded stay in
            // their insertion order.
            SortItems(entityCheckedListBox);
            SortItems(propertyCheckedListBox);
        }

        /// <summary>
        /// Saves the ID text and the four options under the same keys that Load reads, for both OK
        /// and Cancel, so the next dialog starts where this one ended.
        /// </summary>
        private void TestIFCFileEditDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            ValleLia.Application.Parameters.set_String("IFCdebug.TestIFCFileEditDialog.LeaveIDs", leaveIDsTextBox.Text);
            ValleLia.Application.Parameters.set_Boolean("IFCdebug.TestIFCFileEditDialog.IsOpenIfcFile", IsOpenIfcFile);
            ValleLia.Application.Parameters.set_Boolean("IFCdebug.TestIFCFileEditDialog.IsIncludeOpeningRelation", IsIncludeOpeningRelation);
            ValleLia.Application.Parameters.set_Boolean("IFCdebug.TestIFCFileEditDialog.IsIncludeFixtureRelation", IsIncludeFixtureRelation);
            ValleLia.Application.Parameters.set_Boolean("IFCdebug.TestIFCFileEditDialog.IsRemoveIfcSiteRepresentation", IsRemoveIfcSiteRepresentation);
        }

        /// <summary>
        /// On OK, asks for an output path before allowing the close. Then, for any result that gets
        /// past that step, it captures the comma-separated IDs and the checked tags of both lists
        /// for the getters to read afterwards.
        /// </summary>
        private void TestIFCFileEditDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK close needs a destination file; a Cancel close skips straight to
            // capturing the lists.
            if (DialogResult == DialogResult.OK)
            {
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.Filter = "IFCファイル (*.ifc)|*.ifc";
                saveDialog.RestoreDirectory = true;
                saveDialog.Title = "IFCファイルの保存";
                saveDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("Cmd.ImportFolder");
                // Suggests the import name with " - 修正" inserted before the extension, so
                // "model.ifc" is offered as "model - 修正.ifc".
                saveDialog.FileName = Path.GetFileNameWithoutExtension(ImportFileName) + " - 修正" + Path.GetExtension(ImportFileName);

                // The save dialog is shown through the application's modal dialog helper rather
                // than by calling ShowDialog directly.
                if (ValleLia.Application.ModalDialog.Show(saveDialog) == DialogResult.OK)
                {
                    // The chosen folder is remembered under the same parameter that set
                    // InitialDirectory, so the next save starts there.
                    ValleLia.Application.Parameters.set_String("Cmd.ImportFolder", Path.GetDirectoryName(saveDialog.FileName));
                    ExportFileName = saveDialog.FileName;
                }
                else
                {
                    // Cancelling the save dialog keeps this form open, and returning here leaves
                    // the export collections unchanged from any earlier attempt.
                    e.Cancel = true;
                    return;
                }
            }

            // Each close that reaches this point rebuilds the collection from scratch, so earlier
            // attempts leave nothing behind.
            exportP21IDs = new StringCollection();
            // Splits on commas and trims each piece, so "12, 34 ,56" becomes "12", "34" and "56".
            // Empty pieces are kept and passed on to GetLeaveEntityIDs.
            foreach (string id in leaveIDsTextBox.Text.Split(','))
            {
                exportP21IDs.Add(id.Trim());
            }

            // Collects checked tags from the entity list first and then from the property list,
            // giving one combined upper-case list.
            exportClassNames = new StringCollection();
            for (int i = 0; i < entityCheckedListBox.Items.Count; i++)
            {
                if (entityCheckedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    exportClassNames.Add((string)entityCheckedListBox.get_ItemTag(i));
                }
            }
            // Property-list items include unknown classes added checked by AddEntity, so those are
            // captured unless the user unchecks them.
            for (int i = 0; i < propertyCheckedListBox.Items.Count; i++)
            {
                if (propertyCheckedListBox.get_ItemCheckState(i) == CheckState.Checked)
                {
                    exportClassNames.Add((string)propertyCheckedListBox.get_ItemTag(i));
                }
            }
        }

        /// <summary>
        /// Checks every item on the entity tab.
        /// </summary>
        private void EntityAllCheckedButton_Click(object sender, EventArgs e)
        {
            entityCheckedListBox.SetAllChecked(true);
        }

        /// <summary>
        /// Unchecks every item on the entity tab.
        /// </summary>
        private void EntityAllUncheckedButton_Click(object sender, EventArgs e)
        {
            entityCheckedListBox.SetAllChecked(false);
        }

        /// <summary>
        /// Checks every item on the property tab.
        /// </summary>
        private void PropertyAllCheckedButton_Click(object sender, EventArgs e)
        {
            propertyCheckedListBox.SetAllChecked(true);
        }

        /// <summary>
        /// Unchecks every item on the property tab.
        /// </summary>
        private void PropertyAllUncheckedButton_Click(object sender, EventArgs e)
        {
            propertyCheckedListBox.SetAllChecked(false);
        }

        /// <summary>
        /// Orders list items by their Value text for SortItems. It casts each Value to string, so
        /// it expects the string values that AddEntity adds.
        /// </summary>
        public class ItemComparer : IComparer<CheckedListBoxItem>
        {
            // Methods
            public virtual int Compare(CheckedListBoxItem x, CheckedListBoxItem y)
            {
                string str = (string) x.Value;
                string str2 = (string) y.Value;
                // string.CompareTo uses the current culture's ordering rather than an ordinal
                // comparison.
                return str.CompareTo(str2);
            }
        }
    }
}
