/*
 * Parameter objects for automatic toilet connection. The base class takes tolerances, the routing
 * method and main-line values from a toilet setting, the drawing-plane vector and viewport from
 * the command's current viewport, and the base floor's elevation from the floor height setting.
 * The piping subclass adds the routing attribute that the setting gives for one use type and
 * exposes its values as read-only properties. The water supply subclass reads further values by
 * casting that routing attribute. An attribute for another use type is made by copying an existing
 * one and looking up the routing attribute again.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionToiletCreateAttribute
	{
		/// <summary>
		/// Set by the constructor or by Copy; the copying piping constructor then replaces it with
		/// the requested use type.
		/// </summary>
		protected AutomaticConnectionToiletSettingUseType			useType;

		/// <summary>
		/// The source of routing attributes, looked up through its indexer by use type.
		/// </summary>
		protected AutomaticConnectionToiletSetting								toiletSetting;

		public  double																												TolerateEquipmentDistance;
		/// <summary>
		/// Set to 25.0 by the constructor rather than read from the setting.
		/// </summary>
		public  double																												TolerateEquipmentAngle;
		public  double																												CombineMainLineRange;
		public  double																												AvoidMainLineOffset;
		public  AutomaticConnectionToiletSettingSanitaryRoutingMethod	SanitaryRoutingMethod;
		public  Point																													BaseVector;
		public  string																												BaseFloorName;
		public  double																												BaseFloorElevation;
		public  Viewport																											Viewport;

		/// <summary>
		/// Leaves every field at its default, so values must come later through Copy or direct
		/// assignment.
		/// </summary>
		public AutomaticConnectionToiletCreateAttribute()
		{
		}

		public AutomaticConnectionToiletCreateAttribute(AutomaticConnectionToiletSetting toiletSetting, AutomaticConnectionToiletSettingUseType useType, string baseFloorName, Command command)
		{
			this.toiletSetting						= toiletSetting;
			this.useType									= useType;
			TolerateEquipmentDistance			= toiletSetting.TolerateEquipmentDistance;
			TolerateEquipmentAngle				= 25.0;
			SanitaryRoutingMethod					= toiletSetting.SanitaryRoutingMethod;
			CombineMainLineRange					= toiletSetting.CombineMainLineRange;
			AvoidMainLineOffset						= toiletSetting.AvoidMainLineOffset;
			BaseVector										= command.CurrentViewport.DrawingPlaneVector;
			// The elevation stays 0 when no floor name is given or when GetFloorLevel returns a
			// negative result; otherwise it is the value written through ref.
			double baseFloorElevation			= 0;
			if (string.IsNullOrEmpty(baseFloorName) == false) {
				// A negative result counts as a failed lookup, and the elevation is reset to 0 in
				// case the call wrote a value anyway.
				if (command.FloorHeightSetting.GetFloorLevel(baseFloorName, ref baseFloorElevation) < 0) {
					baseFloorElevation				= 0;
				}
			}
			// The name is kept as given even when the lookup failed, so an unknown floor keeps its
			// name with elevation 0.
			BaseFloorName									= baseFloorName;
			BaseFloorElevation						= baseFloorElevation;
			Viewport											= command.CurrentViewport;
		}
		public AutomaticConnectionToiletSettingUseType UseType
		{
			get
			{
				return this.useType;
			}
		}

		/// <summary>
		/// Computed on each read as the unit vector of Z crossed with BaseVector, which lies in the
		/// horizontal plane at right angles to BaseVector.
		/// </summary>
		public Point CrossVector
		{
			get
			{
				Point vZ = Point.ZVector;
				Point cross = Point.Cross( vZ, BaseVector );
				Point crossUnitVector = cross.UnitVector();
				return crossUnitVector;
			}
		}
		/// <summary>
		/// Always the Z axis, whatever BaseVector is.
		/// </summary>
		public Point Normal
		{
			get
			{
				return Point.ZVector;
			}
		}
		
		/// <summary>
		/// Assigns every base field, including the protected useType and toiletSetting; the piping
		/// subclass overrides this to handle its routing attribute as well.
		/// </summary>
		public virtual void Copy(AutomaticConnectionToiletCreateAttribute sourceAttribute)
		{
			this.useType						= sourceAttribute.useType;
			this.toiletSetting					= sourceAttribute.toiletSetting;
			this.TolerateEquipmentDistance		= sourceAttribute.TolerateEquipmentDistance;
			this.TolerateEquipmentAngle			= sourceAttribute.TolerateEquipmentAngle;
			this.SanitaryRoutingMethod			= sourceAttribute.SanitaryRoutingMethod;
			this.CombineMainLineRange   	    = sourceAttribute.CombineMainLineRange;
			this.AvoidMainLineOffset		    = sourceAttribute.AvoidMainLineOffset;
			this.BaseVector						= sourceAttribute.BaseVector;
			this.BaseFloorName					= sourceAttribute.BaseFloorName;
			this.BaseFloorElevation				= sourceAttribute.BaseFloorElevation;
			this.Viewport 						= sourceAttribute.Viewport;
		}
	}

	public class AutomaticConnectionToiletCreatePipingAttribute : AutomaticConnectionToiletCreateAttribute
	{
		#region メンバ変数
		protected AutomaticConnectionToiletRoutingAttribute		routingAttribute;
		#endregion

		#region コンストラクタ
		public AutomaticConnectionToiletCreatePipingAttribute(AutomaticConnectionToiletSetting toiletSetting, AutomaticConnectionToiletSettingUseType useType, string baseFloorName, Command command)
			: base(toiletSetting, useType, baseFloorName, command)
		{
			// The routing attribute is chosen by use type through the setting's indexer.
			this.routingAttribute					= toiletSetting[useType];
		}

		/// <summary>
		/// The given attribute's values for another use (drainage, water supply, ...): the routing
		/// attribute is the setting's one for that use.
		/// </summary>
		public AutomaticConnectionToiletCreatePipingAttribute(AutomaticConnectionToiletCreateAttribute attribute, AutomaticConnectionToiletSettingUseType useType)
		{
			// The call to base.Copy skips the piping override, so the source's routing attribute
			// is not taken over. useType is set after the copy so that it replaces the source's
			// value.
			base.Copy(attribute);
			this.useType							= useType;
			// Relies on toiletSetting having been set by the copy above, and takes this use type's
			// attribute from the setting.
			this.routingAttribute					= this.toiletSetting[useType];
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// Each of these properties reads the current routingAttribute, so replacing it through
		/// Copy changes every value shown here.
		/// </summary>
		public double MainRouteHeight
		{
			get
			{
				return this.routingAttribute.MainRouteHeight;
			}
		}
		public double MainRouteSize
		{
			get
			{
				return this.routingAttribute.MainRouteSize;
			}
		}
		public double EquipmentDistance
		{
			get
			{
				return this.routingAttribute.EquipmentDistance;
			}
		}
		public double TakeoutDistance
		{
			get
			{
				return this.routingAttribute.TakeoutDistance;
			}
		}
		public bool IsInsulationEnabled
		{
			get
			{
				return this.routingAttribute.IsInsulationEnabled;
			}
		}
		public bool IsInsulationByPurpose
		{
			get
			{
				return this.routingAttribute.IsInsulationByPurpose;
			}
		}
		public double InsulationThickness
		{
			get
			{
				return this.routingAttribute.InsulationThickness;
			}
		}
		public bool IsInsulationVisible
		{
			get
			{
				return this.routingAttribute.IsInsulationVisible;
			}
		}
		#endregion

		#region メンバー関数

		/// <summary>
		/// Runs the base copy first; then, only for a piping source, takes a Clone of its routing
		/// attribute. For any other source, the current routing attribute is kept.
		/// </summary>
		public override void Copy(AutomaticConnectionToiletCreateAttribute sourceAttribute)
		{
			base.Copy (sourceAttribute);
			AutomaticConnectionToiletCreatePipingAttribute pipingAttribute = sourceAttribute as AutomaticConnectionToiletCreatePipingAttribute;
			if (pipingAttribute != null) {
				this.routingAttribute				= pipingAttribute.routingAttribute.Clone();
			}
		}
		#endregion
	}

	public class AutomaticConnectionToiletCreateWaterSupplyPipingAttribute : AutomaticConnectionToiletCreatePipingAttribute
	{
		#region コンストラクタ
		/// <summary>
		/// The base constructor looks up setting[useType], which the properties below expect to be
		/// a water supply routing attribute.
		/// </summary>
		public AutomaticConnectionToiletCreateWaterSupplyPipingAttribute(AutomaticConnectionToiletCreateAttribute attribute, AutomaticConnectionToiletSettingUseType useType)
			: base(attribute, useType)
		{
		}
		#endregion

		#region プロパティ
		protected AutomaticConnectionToiletWaterSupplyRoutingAttribute waterSupplyRoutingAttribute
		{
			get
			{
				// An explicit cast, so any property below throws InvalidCastException when the
				// routing attribute for this use type is of another type.
				return (AutomaticConnectionToiletWaterSupplyRoutingAttribute)this.routingAttribute;
			}
		}
		public bool IsValveEachSpace
		{
			get
			{
				return this.waterSupplyRoutingAttribute.IsValveEachSpace;
			}
		}

		public double VerticalPipeTakeoutHeight
		{
			get
			{
				return this.waterSupplyRoutingAttribute.VerticalPipeTakeoutHeight;
			}
		}

		public double VerticalPipeTakeoutValveHeight
		{
			get
			{
				return this.waterSupplyRoutingAttribute.VerticalPipeTakeoutValveHeight;
			}
		}

		public double VerticalPipeTakeoutDistance
		{
			get
			{
				return this.waterSupplyRoutingAttribute.VerticalPipeTakeoutDistance;
			}
		}
		#endregion
	}
}
