/*
 * Holds the entity type name strings as public constants on FacilityEntity, one per part kind,
 * grouped by the middle segment of the name. The constants carry no logic. Code that needs to tell
 * part kinds apart compares a part's type name against them, so each value must match the stored
 * type name exactly, including case and punctuation.
 */
namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// The entity type names (EntityType / EntityTypeName, "Facility.&lt;group&gt;.&lt;name&gt;") that the
	/// fabrication commands compare parts with; a '-' of the type name is '_' in the constant's name.
	/// </summary>
	public abstract partial class FacilityEntity
	{
		/// <summary>
		/// Air volume parts come in two kinds, CAV and VAV. Both share the AirVolume group and
		/// differ only in the last segment.
		/// </summary>
		public const string TypeName_AirVolume_CAV = "Facility.AirVolume.CAV";
		public const string TypeName_AirVolume_VAV = "Facility.AirVolume.VAV";
		public const string TypeName_Burring_Burring = "Facility.Burring.Burring";
		public const string TypeName_Canvas_Canvas = "Facility.Canvas.Canvas";
		/// <summary>
		/// The Chamber group holds plain and cardboard boxes and chambers, plus the connecting
		/// duct. The connecting duct sits in this group, not under Duct or DuctJoint.
		/// </summary>
		public const string TypeName_Chamber_Box = "Facility.Chamber.Box";
		public const string TypeName_Chamber_CardboardBox = "Facility.Chamber.CardboardBox";
		public const string TypeName_Chamber_CardboardChamber = "Facility.Chamber.CardboardChamber";
		public const string TypeName_Chamber_Chamber = "Facility.Chamber.Chamber";
		public const string TypeName_Chamber_ConnectingDuct = "Facility.Chamber.ConnectingDuct";
		public const string TypeName_Damper_Damper = "Facility.Damper.Damper";
		public const string TypeName_DodgeBeam_DodgeBeam = "Facility.DodgeBeam.DodgeBeam";
		/// <summary>
		/// Branch, Branch2 and Branch3 are three distinct type names, not a count, so a check for
		/// one does not match the others. The same holds for S-Curve2 and for Separater2 to
		/// Separater4 below.
		/// </summary>
		public const string TypeName_DuctJoint_Branch = "Facility.DuctJoint.Branch";
		public const string TypeName_DuctJoint_Branch2 = "Facility.DuctJoint.Branch2";
		public const string TypeName_DuctJoint_Branch3 = "Facility.DuctJoint.Branch3";
		public const string TypeName_DuctJoint_BumpHopper = "Facility.DuctJoint.BumpHopper";
		/// <summary>
		/// The Cardboard entries form their own family inside DuctJoint. A check for Elbow or
		/// Hopper does not match CardboardRectElbow or CardboardRectHopper, as these are separate
		/// strings.
		/// </summary>
		public const string TypeName_DuctJoint_CardboardCollar = "Facility.DuctJoint.CardboardCollar";
		public const string TypeName_DuctJoint_CardboardRectBranch = "Facility.DuctJoint.CardboardRectBranch";
		public const string TypeName_DuctJoint_CardboardRectEdgeFlange = "Facility.DuctJoint.CardboardRectEdgeFlange";
		public const string TypeName_DuctJoint_CardboardRectElbow = "Facility.DuctJoint.CardboardRectElbow";
		public const string TypeName_DuctJoint_CardboardRectFlange = "Facility.DuctJoint.CardboardRectFlange";
		public const string TypeName_DuctJoint_CardboardRectHopper = "Facility.DuctJoint.CardboardRectHopper";
		public const string TypeName_DuctJoint_CardboardRectPolygonHopper = "Facility.DuctJoint.CardboardRectPolygonHopper";
		/// <summary>
		/// The value holds a hyphen where the constant's name has an underscore, so the string to
		/// match is CardboardRectS-Curve.
		/// </summary>
		public const string TypeName_DuctJoint_CardboardRectS_Curve = "Facility.DuctJoint.CardboardRectS-Curve";
		public const string TypeName_DuctJoint_CircleBranch = "Facility.DuctJoint.CircleBranch";
		public const string TypeName_DuctJoint_CircleElbow = "Facility.DuctJoint.CircleElbow";
		public const string TypeName_DuctJoint_CircleHopper = "Facility.DuctJoint.CircleHopper";
		public const string TypeName_DuctJoint_CubeCylinderBumpHopper = "Facility.DuctJoint.CubeCylinderBumpHopper";
		public const string TypeName_DuctJoint_CubeCylinderHopper = "Facility.DuctJoint.CubeCylinderHopper";
		public const string TypeName_DuctJoint_EdgeFlange = "Facility.DuctJoint.EdgeFlange";
		public const string TypeName_DuctJoint_EdgeWovenWire = "Facility.DuctJoint.EdgeWovenWire";
		public const string TypeName_DuctJoint_Elbow = "Facility.DuctJoint.Elbow";
		public const string TypeName_DuctJoint_Hopper = "Facility.DuctJoint.Hopper";
		public const string TypeName_DuctJoint_S_Curve = "Facility.DuctJoint.S-Curve";
		public const string TypeName_DuctJoint_S_Curve2 = "Facility.DuctJoint.S-Curve2";
		/// <summary>
		/// Separater is spelled this way in the value as well as in the name, so a comparison has
		/// to use this exact spelling.
		/// </summary>
		public const string TypeName_DuctJoint_Separater = "Facility.DuctJoint.Separater";
		public const string TypeName_DuctJoint_Separater2 = "Facility.DuctJoint.Separater2";
		public const string TypeName_DuctJoint_Separater3 = "Facility.DuctJoint.Separater3";
		public const string TypeName_DuctJoint_Separater4 = "Facility.DuctJoint.Separater4";
		public const string TypeName_DuctJoint_Splitter = "Facility.DuctJoint.Splitter";
		/// <summary>
		/// Rectangular ducts are under the Duct group. Round ducts (CircleDuct, SpiralDuct,
		/// FlexibleDuct, PipeDuct) are under Pipe.
		/// </summary>
		public const string TypeName_Duct_Duct = "Facility.Duct.Duct";
		public const string TypeName_Duct_RectCardboardDuct = "Facility.Duct.RectCardboardDuct";
		public const string TypeName_Gasket_Gasket = "Facility.Gasket.Gasket";
		public const string TypeName_Joint_AirVolumeMeasurementPort = "Facility.Joint.AirVolumeMeasurementPort";
		public const string TypeName_Joint_Joint = "Facility.Joint.Joint";
		public const string TypeName_Joint_PipeDuctJoint = "Facility.Joint.PipeDuctJoint";
		public const string TypeName_Joint_SpiralDuctJoint = "Facility.Joint.SpiralDuctJoint";
		public const string TypeName_Packing_Packing = "Facility.Packing.Packing";
		/// <summary>
		/// Weld shares the Packing group with Packing itself.
		/// </summary>
		public const string TypeName_Packing_Weld = "Facility.Packing.Weld";
		/// <summary>
		/// The bends of flexible ducts, flexible pipes and refrigerant pipes have their own
		/// PipeBend group, separate from the Pipe entries they pair with.
		/// </summary>
		public const string TypeName_PipeBend_FlexibleDuctBend = "Facility.PipeBend.FlexibleDuctBend";
		public const string TypeName_PipeBend_FlexiblePipeBend = "Facility.PipeBend.FlexiblePipeBend";
		public const string TypeName_PipeBend_RefrigerantPipeBend = "Facility.PipeBend.RefrigerantPipeBend";
		public const string TypeName_Pipe_CircleDuct = "Facility.Pipe.CircleDuct";
		public const string TypeName_Pipe_FlexibleDuct = "Facility.Pipe.FlexibleDuct";
		public const string TypeName_Pipe_FlexiblePipe = "Facility.Pipe.FlexiblePipe";
		public const string TypeName_Pipe_Pipe = "Facility.Pipe.Pipe";
		public const string TypeName_Pipe_PipeDuct = "Facility.Pipe.PipeDuct";
		public const string TypeName_Pipe_RefrigerantPipe = "Facility.Pipe.RefrigerantPipe";
		public const string TypeName_Pipe_SpiralDuct = "Facility.Pipe.SpiralDuct";
		public const string TypeName_ShortPipe_ShortPipe = "Facility.ShortPipe.ShortPipe";
		public const string TypeName_Silencer_Silencer = "Facility.Silencer.Silencer";
		public const string TypeName_SilentElbow_SilentElbow = "Facility.SilentElbow.SilentElbow";
		/// <summary>
		/// This Pipe name belongs to the SystemModule group, so it differs from Facility.Pipe.Pipe
		/// above.
		/// </summary>
		public const string TypeName_SystemModule_Pipe = "Facility.SystemModule.Pipe";
		/// <summary>
		/// The Valve group also holds the meters, the gauge, fittings, the pipe-duct damper and the
		/// sprinkler. Damper.Damper is a separate name from Valve.PipeDuctDamper.
		/// </summary>
		public const string TypeName_Valve_GasMeter2 = "Facility.Valve.GasMeter2";
		public const string TypeName_Valve_Gauge = "Facility.Valve.Gauge";
		public const string TypeName_Valve_MetalFitting = "Facility.Valve.MetalFitting";
		public const string TypeName_Valve_PipeDuctDamper = "Facility.Valve.PipeDuctDamper";
		public const string TypeName_Valve_SpecialJoint = "Facility.Valve.SpecialJoint";
		public const string TypeName_Valve_Sprinkler = "Facility.Valve.Sprinkler";
		public const string TypeName_Valve_Valve = "Facility.Valve.Valve";
		public const string TypeName_Valve_WaterMeter = "Facility.Valve.WaterMeter";
	}
}
