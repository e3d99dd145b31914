/*
 * Declares the state that every part of the export shares. This covers the native model handle and
 * output file, and IFC entities created once per model. Caches let identical points, directions,
 * placements, properties and materials be reused. There are also per-floor element lists and the
 * code tables for estimate data. ExportSettings, FloorHeightSetting and CEQFile are public and not
 * set by the constructor, so the caller must assign them before exporting.
 */
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// IFCファイルを作成します。
    /// </summary>
    public partial class IfcFileExport
    {
        private Command command;
        /// <summary>
        /// Native model handle: positive while a model is open, and 0 before CreateFileInstance
        /// succeeds and after SaveFile.
        /// </summary>
        private long hModel;
        private string fileName;
        private IfcEntity ifcApplication;
        private IfcEntity ifcOrganization; 
        private IfcEntity ifcSite;
        private IfcEntity ifcProject;
        private IfcEntity ifcOwnerHistory;
        private IfcEntity ifcUnitAssignment;
        private IfcEntity ifcGeometricRepresentationContext;
        private IfcEntity ifcPersonAndOrganization;
        private IfcEntity ifcPerson;
        private IfcEntity ifcConversionBasedUnit;
        private IfcEntity ifcDimensionalExponents;
        private IfcEntity ifcSitePlacement;
        private IfcEntity ifcBuilding;
        private IfcEntity ifcBuildingPlacement;
        /// <summary>
        /// Elements by base floor name, with "" for elements without a floor.
        /// </summary>
        private Dictionary<string, IfcEntities> floorRelEntities;
        private Dictionary<string, IfcEntity> cacheRepresentationMap;
        private Dictionary<int, IfcEntity> cacheColors;
        private Dictionary<string, IfcEntity> cacheAxis2Placement2D;
        private Dictionary<string, IfcEntity> cacheCartesianPoint2D;
        private Dictionary<string, IfcEntity> cacheDirection2D;
        private Dictionary<string, IfcEntity> cacheAxis2Placement3D;
        private Dictionary<string, IfcEntity> cacheCartesianPoint;
        private Dictionary<string, IfcEntity> cacheDirection;
        private Dictionary<string, IfcEntity> cacheProperty;
        private Dictionary<string, IfcEntity> cacheBuildingStorey;
        /// <summary>
        /// Storey placements keyed by exact floor height.
        /// </summary>
        private Dictionary<double, IfcEntity> cacheBuildingStoreyPlacements;
        private Dictionary<double, IfcEntity> cacheWallMaterial;
        private IfcEntity cacheInsulationType;
        private System.DateTime tiCreateDate;
        private StringCollection guids;

        public ExportSettings ExportSettings;
        public FloorHeightSetting FloorHeightSetting;
        public Dictionary<string, IfcEntities> layerRelEntities;
        public CEQExportFile CEQFile;
        public DivideSetting Divide;

        public ShadingDrawingSurface DrawingSurface;
        /// <summary>
        /// Place and item code tables, seeded in the constructor and extended by
        /// Pset_BEBridge_EstimateData as new names appear.
        /// </summary>
        private Dictionary<string, int> constructionPlaceCodes;
        private Dictionary<string, int> constructionItemCodes;
    }
}
