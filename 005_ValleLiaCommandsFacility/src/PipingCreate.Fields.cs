/*
 * Holds the state that PipingCreate's partial files share: panel references, input and snapping
 * state, the route being drawn, undo and type-change records, and many mode and edit flags. The
 * other partial files read and write these fields directly. For example, SetReferenceParameter
 * fills the panels and sets the edit flags, and the tooltip and prompt helpers read materialMode,
 * addMode and the connection fields. Only the undo and type-change records start with objects; the
 * other reference fields start as null until other code sets them.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;
using Container = ValleLia.Entities.Facility.Container;

namespace ValleLia.Commands.Facility
{
	// The state PipingCreate's partial files share: each field once, with the type its uses show.
	public partial class PipingCreate
	{
		#region Panels

		/// <summary>
		/// Size type, sizes, parts subset and the size modes live here; SetReferenceParameter reads
		/// SizeType before and after applying sizes to detect a type change.
		/// </summary>
		private PipingCreatePanel panel;

		/// <summary>
		/// Base floor name, connect height mode, vertical alignment and route height are read and
		/// written through this panel by the reference and tooltip code.
		/// </summary>
		private PipingCreateSettingPanel settingPanel;

		private PipingCreateUpDnPanel updnPanel;

		private PipingCreateAngleSettingPanel angleSettingPanel;

		/// <summary>
		/// The tooltip code checks this for null before reading NoConnect, so it may be unset while
		/// the tooltip is built.
		/// </summary>
		private PipingCreateConditionPanel conditionPanel;

		private PipingCreateInsulationAndFlowPanel insulationAndFlowPanel;

		private PipingCreateDisplayPanel displayPanel;

		#endregion Panels

		#region Input

		/// <summary>
		/// UpdateToolTipText clears and rebuilds ToolTipText on this object on every call, so it
		/// must be set before the tooltip is updated.
		/// </summary>
		private SelectPoint selectPoint;

		private SelectedPoint keepPoint;

		private Viewport trackerViewport;

		private RubberOfPrimitive rubberItem;

		private RubberOfText textRubberItem;

		private DbEntities baseEntities;

		private DbEntity spuitEntity;

		private uint keepSearchEntityID;

		private uint keepExternalID;

		private string sCommandName;

		private string eCommandName;

		private string strReviseMode;

		#endregion Input

		#region Route being drawn

		/// <summary>
		/// GetMaterialMessage maps 1 to duct, 2 to 8 to electrical route names and everything else
		/// to pipe; the tooltip treats 0 as pipe and 1 as duct for flow display.
		/// </summary>
		private int materialMode;

		private int pipeKind;

		private int defPipeKind;

		private Container container;

		private ContainerNode exchangeNode;

		private ChainedItems changeChainedItems;

		private RouteInfomationText textEntity;

		private SettingsProvider ductJointData;

		/// <summary>
		/// Together with connectNo, this locates the chained item that GetChainedItemForToolTip
		/// returns.
		/// </summary>
		private uint connectID;

		private short connectNo;

		private uint keepLastConnectID;

		private int lastconnectCount;

		private bool lastconnectflag;

		private Point basePoint;

		private Point baseVector;

		private Point basePointNormal;

		private Point pointsVector;

		private Point verticalVector;

		private double planBaseHeight;

		private double verticalSlope;

		private List<double> flexHeights;

		private string shapeType;

		private string shapePath;

		private string changeShapeType;

		private string changeShapePath;

		private uint changeSubsetID;

		private uint noPanelSubsetID;

		private string argSubsetName;

		private string verticalRouteShapeType;

		private string lastverticalRouteShapeType;

		private string ioverticalRouteShapeType;

		#endregion Route being drawn

		#region Undo and type change

		private PipingCreateBackInfo backInfo;

		/// <summary>
		/// This starts as an empty list rather than null.
		/// </summary>
		private List<PipingCreateBackInfo> backInfoList = new List<PipingCreateBackInfo>();

		private PipingCreateCancelInfo backupCancelInfo = new PipingCreateCancelInfo();

		private PipingCreateTypePathInfo backupTypePathInfo = new PipingCreateTypePathInfo();

		private PipingCreateTypeChangeInfo startTypeChangeInfo = new PipingCreateTypeChangeInfo();

		private PipingCreateTypeChangeInfo endTypeChangeInfo = new PipingCreateTypeChangeInfo();

		private PipingCreateDestinationInfo destinationInfo = new PipingCreateDestinationInfo();

		#endregion Undo and type change

		#region Flags

		private bool basePointFlag;

		private bool planeView;

		private bool direction;

		private bool reverse;

		private bool sameHeight;

		private bool textFlag;

		private bool addMode;

		private bool tempMode;

		private bool elAddRoute;

		private bool useSaddle;

		private bool shapeFlexibleRoute;

		private bool noEntityData;

		private bool setEntityFlag;

		private bool commandEndFlag;

		private bool onInitializeFlag;

		private bool onStartFlag;

		private bool changeVertical;

		private bool changeQuestion;

		private bool verticalVectorOn;

		private bool verticalRouteSetButton;

		private bool lastverticalRouteSetButton;

		private bool lastCanvasflag;

		private bool auteConnectHeightMode;

		private bool heightCoercionUpdateFlag;

		private bool throwHeightChanged;

		private bool trackerPurposeFlag;

		private bool notUpdatePartsSubSetOnLayerChanged;

		private bool addHopperOnly;

		private bool addScurveAndHopper;

		private bool addScurveAndHopperToElbow;

		private bool noChangeSubset;

		private bool s_newSubset;

		private bool e_newSubset;

		/// <summary>
		/// This must be true before the pipe flow line is added to the tooltip; isSetAirVolume
		/// plays the same role for ducts.
		/// </summary>
		private bool isSetFlowVolume;

		private bool isSetAirVolume;

		/// <summary>
		/// SetReferenceParameter sets these edit flags to true when it takes over the matching
		/// property from a picked element.
		/// </summary>
		private bool editSize;

		private bool editHeight;

		private bool editSubset;

		private bool editSlope;

		private bool editSingleDouble;

		private bool editFlangType;

		private bool editLayerFlag;

		private bool editPurposeFlag;

		private bool editDisplayLevel;

		#endregion Flags
	}
}
