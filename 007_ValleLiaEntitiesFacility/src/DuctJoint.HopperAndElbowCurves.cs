/*
 * Builds and measures the hopper, S-curve, collar, flange and elbow shapes of a duct joint from
 * its chained end items and its Data parameter list. The SetChainedItem… methods make one clone
 * per end with MakeChainedItem, may realign the second clone, and append both to items. The
 * MeasureMove… handlers turn a dragged distance along Vector into a height in Data[0], may move
 * the joint inside its container, and then ask the container to redraw it. The hopper angle
 * helpers work on new ChainedItem instances filled by Copy: they align twist and step each end
 * back by straight lengths from Data before asking the chained item for an angle.
 * GetNGParts_Default uses those angles and overlap tests to report "true" for a shape that fails.
 * The elbow helpers derive a curve and inner and outer radii, each held to a minimum worked out
 * from flange sizes, straight lengths and the bend angle.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// DuctJointのクラスです。
    /// </summary>
    public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
    {
        /// <summary>
        /// チェーンアイテムを取得、設定をします。
        /// </summary>
        private void
        SetChainedItemCardboardRectPolygonHopper(
            ValleLia.Entities.FacilityItems.ChainedItem chain1,
            ValleLia.Entities.FacilityItems.ChainedItem chain2)
        {
            ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
            ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;
            // The clones are appended in the order end 1, end 2, so items gains end 1 before end
            // 2.
            cloneItem1 = MakeChainedItem(1,chain1);
            cloneItem2 = MakeChainedItem(2,chain2);
            items.Add( cloneItem1);
            items.Add(cloneItem2);
            // GC.KeepAlive keeps this instance reachable until this point. The same call ends most
            // of the methods below.
            GC.KeepAlive(this);
        }
		/// <summary>
		/// チェーンアイテムを取得、設定をします。
		/// </summary>
		private void
		SetChainedItemCardboardRectFlange(
			ValleLia.Entities.FacilityItems.ChainedItem chain1,
			ValleLia.Entities.FacilityItems.ChainedItem chain2)
		{
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;
			ValleLia.Math.Point mov = default( ValleLia.Math.Point);
			ValleLia.Math.Point nor = default( ValleLia.Math.Point);
            cloneItem1 = MakeChainedItem(1,chain1);
			cloneItem2 = MakeChainedItem(2,chain2);

			// End 2's point is replaced by the result of end 1's Project applied to it. The kink
			// test below then sees the moved point.
			ValleLia.Math.Point basePoint;
			basePoint = cloneItem2.Point;
			basePoint = cloneItem1.Project(basePoint);
			cloneItem2.Point = basePoint;

			ValleLia.Entities.FacilityItems.ChainedItem[] cloneItems = new ValleLia.Entities.FacilityItems.ChainedItem[2];
			cloneItems[0] = cloneItem1;
			cloneItems[1] = cloneItem2;
			// When the pair is not a kink, end 2 takes end 1's orientation. SwapRectDuctSize runs
			// with end 1's normal and Y vector first, and only then is end 2's normal overwritten.
			if (!IsKinkChainedItem(cloneItems)) {
				mov = cloneItem1.YVector;
				nor = cloneItem1.Normal;
				cloneItem2.SwapRectDuctSize(nor,mov);
				cloneItem2.Normal = cloneItem1.Normal;
			}
			items.Add( cloneItem1);
			items.Add(cloneItem2);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// チェーンアイテムを取得、設定をします。
		/// </summary>
		private void
		SetChainedItemCardboardCollar(
			ValleLia.Entities.FacilityItems.ChainedItem chain1,
			ValleLia.Entities.FacilityItems.ChainedItem chain2)
		{
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;

            cloneItem1 = MakeChainedItem(1,chain1);
			cloneItem2 = MakeChainedItem(2,chain2);

			ValleLia.Entities.FacilityItems.ChainedItem[] cloneItems = new ValleLia.Entities.FacilityItems.ChainedItem[2];
			cloneItems[0] = cloneItem1;
			cloneItems[1] = cloneItem2;
			// When the pair is not a kink, end 2's point moves 30 times its own Vector. For
			// example, with Vector (0,0,1), a point at (0,0,100) becomes (0,0,130).
			if (!IsKinkChainedItem(cloneItems )){
				ValleLia.Math.Point basePoint;

				basePoint = cloneItem2.Vector*30;
				cloneItem2.Point+=basePoint ;
			}
			items.Add(cloneItem1);
			items.Add(cloneItem2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ホッパーの高さを取得、設定をします。
		/// </summary>
        private bool	MeasureMoveBumpHopper(MeasureArg arg,ValleLia.Math.Point basePoint,ValleLia.Math.Point movePoint)
		{
			Container container;
			short stepNo;
			double height;
			
			ValleLia.Math.Point movVector;
			ValleLia.Math.Point normal = Normal;
			
			movVector = Vector;
			// Only an axis type equal to 0 for this joint's Normal and Vector is accepted. Any
			// other type rejects the drag, and nothing is changed.
			MeasureArg.AxisTypes  Result =arg.GetAxisType(normal,movVector);
			if (Result !=0)
			{
				return false;
			}
			movVector = Vector;
			ValleLia.Math.Point vector;
			
			// The drag is scaled by AfterRate, and only the absolute component along Vector is
			// kept, so the drag's sign does not matter. For example, a drag of (0,0,-50) at rate 2
			// along Vector (0,0,1) gives a height of 100.
			vector =(movePoint-basePoint)*arg.AfterRate;

			height = System.Math.Abs(vector.ComponentsOfVector(movVector));
			// The step number is the first parenthesised parameter of MovePointName. A bump hopper
			// refuses step 1 and leaves Data unchanged.
			stepNo = ValleLia.Math.StringConvert.ToInt16(ValleLia.Math.StringConvert.GetParameterParenthesis(arg.MovePointName,0));

			if (stepNo ==1) {
				return false;
			}
			// If no container is found, the height is not stored, but the method still returns
			// true.
			container = FindEntity(ContainerID) as Container;
			if(container !=null)
			{
				Data[0] = height;
				// Data[0] is written before ReplaceContainer, so the redraw uses the new height.
				container.ReplaceContainer(ID,ContainerNode.WorkFlag.Draw);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// ホッパーの高さを取得、設定をします。
		/// </summary>
        private bool	MeasureMoveCubeCylinderBumpHopper(MeasureArg arg,ValleLia.Math.Point basePoint,ValleLia.Math.Point movePoint)
		{
			Container container;
			short stepNo;
			double height;
			
			ValleLia.Math.Point movVector;
			ValleLia.Math.Point normal = Normal;
			
			movVector = Vector;
			// Same steps as MeasureMoveBumpHopper: reject axis types other than 0, take the
			// absolute scaled component along Vector, refuse step 1, then store the height in
			// Data[0] and redraw.
			MeasureArg.AxisTypes  Result =arg.GetAxisType(normal,movVector);
			if (Result !=0)
			{
				return false;
			}
			movVector = Vector;
			ValleLia.Math.Point vector;
			
			vector =(movePoint-basePoint)*arg.AfterRate;

			height = System.Math.Abs(vector.ComponentsOfVector(movVector));
			stepNo = ValleLia.Math.StringConvert.ToInt16(ValleLia.Math.StringConvert.GetParameterParenthesis(arg.MovePointName,0));

			if (stepNo ==1) {
				return false;
			}
			container = FindEntity(ContainerID) as Container;
			if(container !=null)
			{
				Data[0] = height;
				container.ReplaceContainer(ID,ContainerNode.WorkFlag.Draw);
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
        /// Scurveの高さを計算し、移動する。
        /// </summary>
        private bool	MeasureMoveCardboardRectSCurve(MeasureArg arg,ValleLia.Math.Point basePoint,ValleLia.Math.Point movePoint)
		{
			Container container;
			
			ValleLia.Math.Point movVector;
			ValleLia.Math.Point vector;
			double height;
			ValleLia.Databases.DbEntities entities;
			ValleLia.Math.Point translate = default( ValleLia.Math.Point);
			short stepNo;
			
			ValleLia.Math.Point normal2 = Normal;
			
			movVector = Vector;
			MeasureArg.AxisTypes Result =arg.GetAxisType(normal2,movVector);
			if (Result != 0) {
				return false;
			}
		
			movVector = Vector;
			
			vector =(movePoint-basePoint)*arg.AfterRate;
			height = System.Math.Abs(vector.ComponentsOfVector(movVector));
			stepNo = ValleLia.Math.StringConvert.ToInt16(ValleLia.Math.StringConvert.GetParameterParenthesis(arg.MovePointName,0));
			translate = default( ValleLia.Math.Point);

			// On step 1 the joint is shifted by the change in height so that the other end stays
			// put. The old height is Data[0], or Data[2] when Data[0] is near zero and Data has
			// more than two entries. For example, an old height of 200 and a new one of 150 give a
			// translate of Vector*50. Other steps leave translate at zero.
			if (stepNo ==1) {
				if( ValleLia.Math.Calc.IsNearZero((double)this.Data[0]) && this.Data.Count >2)
				{
					translate =Vector*((double)this.Data[2] - height);
				}else{					
					translate =Vector*((double)Data[0] - height);
				}
			}
			container = FindEntity(ContainerID) as Container;
			if(container !=null)
			{
				entities = new ValleLia.Databases.DbEntities();
				entities.Add(this);
				// The move uses the translate computed from the old height. Data[0] is overwritten
				// only afterwards, and then the joint is redrawn.
				container.MoveContainer(entities,translate);
				Data[0] = height;
				container.ReplaceContainer(ID,ContainerNode.WorkFlag.Draw);
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
        /// Hopperの高さを計算し、移動する。
        /// </summary>
        private bool	MeasureMoveCardboardRectHopper(MeasureArg arg,ValleLia.Math.Point basePoint,ValleLia.Math.Point movePoint)
		{
			Container container;
			ValleLia.Databases.DbEntities entities;
			ValleLia.Math.Point translate;
			double height;
			short stepNo;
			
			ValleLia.Math.Point normal2 = Normal;
			ValleLia.Math.Point movVector;
			
			movVector = Vector;
			
			MeasureArg.AxisTypes Result =arg.GetAxisType(normal2,movVector);
			if (Result != 0) {
				return false;
			}
		
			movVector = Vector;

			ValleLia.Math.Point vector;

			vector =(movePoint-basePoint)*arg.AfterRate;
			height = System.Math.Abs(vector.ComponentsOfVector(movVector));
			stepNo = ValleLia.Math.StringConvert.ToInt16(ValleLia.Math.StringConvert.GetParameterParenthesis(arg.MovePointName,0));
			translate = default( ValleLia.Math.Point);
			
			if (stepNo ==1) {
				// Same as the S-curve handler, except that the old height always comes from
				// Data[0]. Only step 1 moves the joint.
				translate =Vector*((double)Data[0]- height);
			}
			container = FindEntity(ContainerID) as Container;
			if(container !=null)
			{
				entities = new ValleLia.Databases.DbEntities();
				entities.Add(this);
				container.MoveContainer(entities,translate);
				Data[0] = height;
				container.ReplaceContainer(ID,ContainerNode.WorkFlag.Draw);
			}
			GC.KeepAlive(this);
			return true;
		}
		
		/// <summary>
		/// チェーンアイテムがNGであることを示す。
		/// </summary>
        private string	GetNGParts()
		{
			// This variant always reports the string "false", meaning no NG parts.
			return "false";
		}
		/// <summary>
		/// チェーンアイテムがNGであることを示す。
		/// </summary>
        private string	GetNGParts_Default()
		{
			ValleLia.Entities.FacilityItems.ChainedItem chain1;
			ValleLia.Entities.FacilityItems.ChainedItem chain2;
			double radius;
			
			// Only the first shape test that matches is checked. "true" means the shape is NG, and
			// every path that passes falls through to "false".
			if (IsScurve()) {
				// The S-curve radius is Data[0], replaced by Data[6] when Data has more than six
				// entries and Data[6] is not near zero.
				radius = (double)Data[0];
				if (Data.Count> 6 && !ValleLia.Math.Calc.IsNearZero( (double)Data[6])){
					radius = (double)Data[6];
				}
				if(get_ChainedItem(2).IsShapeOk_Scurve(get_ChainedItem(1),radius , GetMaxLength())==false){
					GC.KeepAlive(this);
					return "true";
				}
			} else if (IsHopper() ||IsCubeCylinderHopper() ){
				// The overlap test runs only when the hopper's largest angle is above about 30
				// degrees. Here chain2 holds end 1 and chain1 holds end 2, so IsLapOver_Part is
				// called on end 1 with end 2 and a second argument of 0.
				if(GetHopperMaxAngle() >29.999){
					chain2 = get_ChainedItem(1);
					chain1 = get_ChainedItem(2);
					if(chain2 !=null && chain1 !=null && chain2.IsLapOver_Part( chain1,0) == false){
						GC.KeepAlive(this);
						return "true";
					}
				}
			} else if (IsCardboardRectSCurve()) {
				//マージンをチェックしておく
				if(get_ChainedItem(1).IsLapOver_Part(get_ChainedItem(2),1) ==false){
					GC.KeepAlive(this);
					return "true";
				}
			} else if (IsCardboardRectHopper()) {
				//マージンをチェックしておく
				if(get_ChainedItem(1).IsLapOver_Part(get_ChainedItem(2),1) ==false){
					GC.KeepAlive(this);
					return "true";
				}
			} else if (IsCardboardRectPolygonHopper()) {
				//マージンをチェックしておく
				if(get_ChainedItem(1).IsLapOver_Part(get_ChainedItem(2),0) ==false){
					GC.KeepAlive(this);
					return "true";
				}
			}
			
			return "false";
		}
		//about Hopper
		/// <summary>
		/// 描画項目を計算する。
		/// </summary>
        private double	GetHopperLength()
		{
			ValleLia.Entities.FacilityItems.ChainedItem chain1 ;
			ValleLia.Entities.FacilityItems.ChainedItem chain2 ;
			
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;
			
			double length = 0;
			ValleLia.Math.Point point;
			ValleLia.Math.Point nearPoint;
			
			chain1 = get_ChainedItem(1);
			// Copies of both ends are used, so the joint's own chained items are never moved by
			// this measurement.
			cloneItem1 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem1.Copy(chain1);
			chain2 = get_ChainedItem(2);
			cloneItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem2.Copy(chain2);
			
			if (cloneItem1 != null && cloneItem2!=null) {
				
				point = cloneItem1.Point;
				
				// The length is the distance from end 1's point to the result of Plane.Project on
				// end 2's point, using PartsAlignmentInfo.Vector and end 1's point.
				nearPoint = ValleLia.Math.Plane.Project(cloneItem2.Point,PartsAlignmentInfo.Vector,point);
				length = point.Distance(nearPoint);
				
			}
			GC.KeepAlive(this);
			return length;
		}
		/// <summary>
		/// 描画項目を計算する。
		/// </summary>
        private double	GetHopperMaxAngle()
		{
			ValleLia.Entities.FacilityItems.ChainedItem chain1 ;
			ValleLia.Entities.FacilityItems.ChainedItem chain2 ;
			
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;
			
			double angle = 0;
			
			chain1 = get_ChainedItem(1);
			cloneItem1 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem1.Copy(chain1);
			chain2 = get_ChainedItem(2);
			cloneItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem2.Copy(chain2);
			
			if (cloneItem1 != null && cloneItem2!=null) {
				// Twist is aligned first so that both copies share one orientation before any
				// angle is measured.
				AdjustTwistToHopperAngle(cloneItem1,cloneItem2);
				
				// Each copy's point is pulled back along its own Vector by a straight length from
				// Data. A hopper uses Data[5] and Data[6], a cube-cylinder hopper uses Data[1] and
				// Data[2], and a rectangular hopper uses Data[1] for both ends. For example, with
				// Vector (1,0,0) and Data[5] = 50, a point at (0,0,0) moves to (-50,0,0). These
				// are separate ifs, so every predicate that holds applies its own shift.
				if (IsHopper() ) {
					ValleLia.Math.Point translate;
					translate = cloneItem1.Vector;
					translate *= (double)Data[5];
					cloneItem1.Point -= translate;
					translate = cloneItem2.Vector;
					translate *= (double)Data[6];
					cloneItem2.Point -= translate;
				}
				if(IsCubeCylinderHopper())
				{
					ValleLia.Math.Point translate;
					translate = cloneItem1.Vector;
					translate *= (double)Data[1];
					cloneItem1.Point -= translate;
					translate = cloneItem2.Vector;
					translate *= (double)Data[2];
					cloneItem2.Point -= translate;
				}
				if (IsCardboardRectHopper() ) {
					ValleLia.Math.Point translate;
					translate = cloneItem1.Vector;
					translate *= (double)Data[1];
					cloneItem1.Point -= translate;
					translate = cloneItem2.Vector;
					translate *= (double)Data[1];
					cloneItem2.Point -= translate;
				}
				angle = cloneItem1.GetHopperMaxAngle(cloneItem2);
			}
			GC.KeepAlive(this);
			return angle;
		}
		/// <summary>
		/// 描画項目を計算する。
		/// </summary>
        private double	GetHopperAngle(bool reverse)
		{
			ValleLia.Entities.FacilityItems.ChainedItem chain1 ;
			ValleLia.Entities.FacilityItems.ChainedItem chain2 ;
			
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1;
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2;
			
			double angle = 0;
			
			chain1 = get_ChainedItem(1);
			cloneItem1 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem1.Copy(chain1);
			chain2 = get_ChainedItem(2);
			cloneItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
			cloneItem2.Copy(chain2);
			
			if (cloneItem1 != null && cloneItem2!=null) {
				// Same preparation as GetHopperMaxAngle, but without the rectangular hopper shift.
				// The final angle comes from cloneItem1.GetHopperAngle instead.
				AdjustTwistToHopperAngle(cloneItem1,cloneItem2);
				
				if (IsHopper() ) {
					ValleLia.Math.Point translate;
					translate = cloneItem1.Vector;
					translate *= (double)Data[5];
					cloneItem1.Point -= translate;
					translate = cloneItem2.Vector;
					translate *= (double)Data[6];
					cloneItem2.Point -= translate;
				}
				if(IsCubeCylinderHopper())
				{
					ValleLia.Math.Point translate;
					translate = cloneItem1.Vector;
					translate *= (double)Data[1];
					cloneItem1.Point -= translate;
					translate = cloneItem2.Vector;
					translate *= (double)Data[2];
					cloneItem2.Point -= translate;
				}

				angle = cloneItem1.GetHopperAngle(cloneItem2);
			}
			GC.KeepAlive(this);
			return angle;
		}
		/// <summary>
		/// ホッパーの角度を長さの変換をする。
		/// </summary>
        private double GetHopperAngleToLength(double angle)
		{
			ValleLia.Entities.FacilityItems.ChainedItem item1 ;
			ValleLia.Entities.FacilityItems.ChainedItem item2 ;
			
			item1 = get_ChainedItem(1);
			item2 = get_ChainedItem(2);
			// The overload is called with the joint's live ends 1 and 2, not copies, and with
			// false as its last argument.
			return GetHopperAngleToLength(item1,item2,angle,false);
		}
		
		/// <summary>
		/// 引数で受け取ったクローンのサイズを調整して、角度をここで扱えるようにする。
		/// </summary>
        private void AdjustTwistToHopperAngle(
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem1,
			ValleLia.Entities.FacilityItems.ChainedItem cloneItem2)
		{
			
			// If either end or either size is missing, the method returns without changing
			// anything.
			if (cloneItem1 == null) {
				return;
			}
			ValleLia.Entities.FacilityItems.Size size1 = cloneItem1.Size;
			if (size1 == null) {
				return;
			}
			if (cloneItem2 == null || cloneItem2.Size == null) {
				return;
			}
			// When both ends are rectangular or both are not, end 1 is re-sized and re-oriented to
			// end 2's normal and Y vector. End 2's normal is then set to end 1's new normal, so
			// the two match.
			if (size1.IsRectDuctType()  == cloneItem2.Size.IsRectDuctType() ) {
				ValleLia.Math.Point mov = default( ValleLia.Math.Point);
				
				{
					mov = cloneItem2.YVector;
					cloneItem1.SwapRectDuctSize(cloneItem2.Normal,mov);
					cloneItem2.Normal = cloneItem1.Normal;
				}

			} else {
				// When the ends are mixed, the non-rectangular end takes the rectangular end's
				// normal, and the sizes are left as they are.
				if (cloneItem1.Size.IsRectDuctType() )
				{
					cloneItem2.Normal = cloneItem1.Normal;
				}
				else
				{
					cloneItem1.Normal = cloneItem2.Normal;
				}
			}
			GC.KeepAlive(this);
		}
		//about elbow
		/// <summary>
		/// エルボの過渡部分の高さを計算する。
		/// </summary>
        private double GetElbowCurve()
		{
			double r;
			double curve ;
			if (IsCircleElbow() ) {
				// The stored curve is Data[0] for a circular elbow and Data[1] otherwise. It is
				// raised to the minimum outside curve, so the result is the larger of the two. For
				// example, a stored 100 and a minimum of 120 give 120.
				r = (double)Data[0];
			} else {
				r = (double)Data[1];//curveRadius
			}
			curve = GetElbowMinimumCurve(false);//outside
			if (curve > r) {
				r = curve;
			}
			return r;
		}

		/// <summary>
		/// エルボの過渡部分の高さから内円の曲がりを計算する。
		/// </summary>
        private double GetElbowCurveRadiusOfInside(bool curvature)
		{
			double radius;
			double minimunRadius;
			double curve = GetElbowCurve();

			radius = (double)Data[2];
			//必要最小半径を算出する。
			if (curve == 0) {
				// A curve of zero returns the stored inner radius in Data[2] unchanged.
				return radius;
			}
			minimunRadius = GetElbowCurveToInsIdeRadius(get_DuctW(1),get_DuctW(2),curve);

			// The stored radius is replaced by the minimum when it is 0, when curvature is forced,
			// or when it is larger than the minimum, so this path never returns more than
			// minimunRadius. For example, stored 80 with minimum 60 gives 60, while stored 40
			// stays 40.
			if ( radius == 0 || curvature == true ||radius >minimunRadius) {
				radius = minimunRadius;
			}
			return radius;
		}
		/// <summary>
		/// エルボの過渡部分の高さから外円の曲がりを計算する。
		/// </summary>
        private double GetElbowCurveRadiusOfOutside(bool curvature)
		{
			double radius;
			double minimunRadius;
			double curve = GetElbowCurve();

			radius = (double)Data[3];
			if (curve == 0) {
				return radius;
			}
			// For the "LR" elbow type the minimum outer radius is the smaller duct width. For
			// example, widths 300 and 200 give 200. Other types derive it from both widths and the
			// curve.
			if ( (string) Data[0] != "LR") {
				minimunRadius = GetElbowCurveToOutsIdeRadius(get_DuctW(1),get_DuctW(2),curve);
			}else{
				minimunRadius = System.Math.Min(get_DuctW(1),get_DuctW(2));
			}
			if ( radius == 0 ||curvature == true ||radius >minimunRadius) {
				radius = minimunRadius;
			}
			GC.KeepAlive(this);
			return radius;
		}

		/// <summary>
		/// エルボの過渡部分の高さから外円の曲がりを計算する。
		/// </summary>
		private double GetElbowMinimumCurve(bool insideRadius,int straight1DataNo,int straight2DataNo)
		{
			double curve;
			double length1;
			double length2;
			double length1tmp;

			double edgeLength;
			double size1;
			double theta ;
			ValleLia.Entities.FacilityItems.ChainedItem chainedItem;
			ValleLia.Entities.FacilityItems.ChainedItem chainedItem2;
			double padSize2 =0;
			double padSize1 =0;
			double padServiceSize  = 0;
			double pad2ServiceSize = 0;
			double padServiceSize2  = 0;
			double pad2ServiceSize2 = 0;
			ValleLia.Entities.FacilityItems.Size size;
			ValleLia.Entities.FacilityItems.Size size2;
			
			chainedItem = get_ChainedItem(1);
			chainedItem2 = get_ChainedItem(2);
			// If either end is missing, the method returns 0 for the inside radius and 0.5 for the
			// curve.
			if (chainedItem != null && chainedItem2 !=null ) {
				GetFlangeSize(chainedItem,ref padSize1, ref padServiceSize, ref pad2ServiceSize);
				GetFlangeSize(chainedItem2,ref padSize2, ref padServiceSize2, ref pad2ServiceSize2);

				ValleLia.Math.Point vector;
				vector = get_ChainedItem(2).Vector;
				ValleLia.Math.Point vector2;
				vector2 = get_ChainedItem(1).Vector;
				// theta is the rotation from end 1's Vector to end 2's Vector about
				// PartsAlignmentInfo.Normal. It is converted with ToRadian below, so it is taken
				// in degrees.
				theta =ValleLia.Math.Plane.GetRotateAngle(PartsAlignmentInfo.Normal,vector2,vector);

				length1 = 0;
				length2 = 0;
				// A straight length whose Data index lies past the end of the list counts as 0.
				if (Data.Count > straight1DataNo ) {
					length1 =(double)Data[straight1DataNo];
				}
				if (Data.Count > straight2DataNo ) {
					length2 =(double)Data[straight2DataNo];
				}
				// The edge length starts at the larger flange size plus 10. It becomes 0 when the
				// shorter straight length exceeds the flange size, and it becomes the flange size
				// minus that length when the length is positive. For example, flanges of 30 and 40
				// with lengths of 25 and 60 give 40 - 25 = 15.
				size1 = System.Math.Max(padSize1,padSize2);
				
				edgeLength = size1 + 10;
				length1tmp= System.Math.Min(length1,length2);
				
				if (length1tmp > size1) {
					edgeLength = 0;
				} else if (length1tmp >0) {
					edgeLength = size1 - length1tmp;
				}
				// The edge length is divided by tan((theta+180)/2). With theta = -90 the
				// half-angle is 45 degrees and tan is 1, so 15 stays 15.
				edgeLength = edgeLength/System.Math.Tan(ValleLia.Math.Angle.ToRadian((theta+180)*0.5));
				if (insideRadius == true) {
					GC.KeepAlive(this);
					return edgeLength;
				}
				size2 =get_ChainedItem(2).Size;
				size =get_ChainedItem(1).Size;
				// For the outside case, the edge length is turned into a curve from Value1 of each
				// end's size.
				curve = GetElbowInsIdeRadiusToCurve(size.Value1,size2.Value1,edgeLength);
				GC.KeepAlive(this);
				return curve;
			}
			if (insideRadius == true) {
				return 0;
			}
			return 0.5;
		}
		/// <summary>
		/// エルボの過渡部分の高さから外円の曲がりを計算する。
		/// </summary>
        private double GetElbowMinimumCurve(bool insideRadius)
		{
			if (this.IsCircleElbow() ) {
				return GetElbowMinimumCurve(insideRadius,1,2);
			} else {
				// A non-circular elbow with a curve radius of 0 in Data[1] has no minimum curve.
				// Otherwise its straight lengths are read from Data[7] and Data[8].
				if( (double)Data[1] ==0 ){
					return 0;
				}else{
					return GetElbowMinimumCurve(insideRadius,7,8);
				}
			}
		}
		/// <summary>
		/// チェーンアイテムの長さを取得する。
		/// </summary>
        private double GetChainedItemLength(short no)
		{
			ValleLia.Entities.FacilityItems.ChainedItem chainedItem;
			chainedItem = get_ChainedItem(no);
			// A missing chained item gives a length of 0.
			if(chainedItem != null){
				return chainedItem.Length;
			}
			return 0;
		}
		/// <summary>
		/// 寸法線の値を変更するためのキーを取得する
		/// </summary>
        private string GetPropertyIDToParameterKey(string propertyID)
		{
			// A null or empty ID is returned as it is.
			if (string.IsNullOrEmpty(propertyID)) {
				GC.KeepAlive(this);
				return propertyID;

			} else {
				bool isKnownKey;
				string serachStr;
				string separator;
				string[] words;
				int lengthOfkey;
				
				string header  = "";
				serachStr  =propertyID;
				words = propertyID.Split('.');
				if (words != null) {
					lengthOfkey = words.Length;
					// Keys of one or two valvavan-separated parts are handled; a two-part key keeps its
					// first part as a prefix.
					if (lengthOfkey !=0 && lengthOfkey <=2  ){
						// A two-part ID keeps "first." as its header, and only the second part is
						// searched.
						if (lengthOfkey ==2){
							header = words[0] +".";
							serachStr = words[1];
						}
						
						isKnownKey = false ;
						// StartsWith makes this a prefix test, so "Length" also accepts any name
						// that begins with Length. Names with no known prefix are returned
						// unchanged.
						isKnownKey |= serachStr.StartsWith("CurveRadiusOfInside") ;
						isKnownKey |= serachStr.StartsWith("DistributeSize") ;
						isKnownKey |= serachStr.StartsWith("Length") ;
						isKnownKey |= serachStr.StartsWith("ElbowType") ;
						isKnownKey |= serachStr.StartsWith("CurvatureAdjust") ;
						isKnownKey |= serachStr.StartsWith("CurveRadiusOfInsideAdjust") ;
						isKnownKey |= serachStr.StartsWith("CurveRadiusOfOutsideAdjust") ;
						isKnownKey |= serachStr.StartsWith("EdgeLength1Adjust") ;
						isKnownKey |= serachStr.StartsWith("EdgeLength2Adjust") ;
						isKnownKey |= serachStr.StartsWith("ShortPipeLength") ;
						isKnownKey |= serachStr.StartsWith("StraightLength") ;
							

						isKnownKey |= serachStr.StartsWith("EdgeLength") ;
						if (isKnownKey == false) {
							GC.KeepAlive(this);
							return propertyID;
						}


						// The key is the text before the first underscore, with the header added
						// back. For example, "Elbow.EdgeLength_2" gives "Elbow.EdgeLength". A
						// known name with no underscore, or an ID with three or more dot parts, is
						// returned unchanged.
						separator = "_";
						words = serachStr.Split(separator.ToCharArray());
						if (words != null && words.Length >=2 ) {
							GC.KeepAlive(this);
							return header + words[0];
						}

					}
				}
				GC.KeepAlive(this);
				return propertyID;
			}
		}

		/// <summary>
		/// SCurveのX軸回転と長さを算出する。
		/// </summary>
        private bool GetCardboardRectSCurveAngleAndCenterLength(ref double angle,ref double centerLength)
		{
			ValleLia.Math.Point normal;
			normal = get_ChainedItem(1).Vector;
					
			ValleLia.Math.Point point;
			// The offset from end 2 to end 1 has its component along end 1's Vector removed and is
			// then negated. This leaves a unit direction from end 1 toward end 2 across the duct
			// axis, which together with the axis defines the plane matrix.
			point = get_ChainedItem(1).Point- get_ChainedItem(2).Point;
			point -= normal * point.ComponentsOfVector(normal);
			point   = -point.UnitVector();
			
			ValleLia.Math.Point newYVector;
		
			newYVector = ValleLia.Math.Point.Cross(point,normal);

			ValleLia.Math.Matrix matrix;
			matrix = ValleLia.Math.Matrix.ToPlane(newYVector,normal);
			
			double size0;
			double flangeSize1 = 0;
			double flangeSize2 = 0;
			double serviceSize1 = 0;
			double serviceSize2 = 0;
			double service2Size1 = 0;
			double service2Size2 = 0;
			
			double maxSize;
			
			double height;
			double edgeLine;
			double boalderAngle = 0.5;
			double adjustAngle;
			double offset;
			double diagonal;
			
			double S1;
			double S2;
			double K1;
			double K2;
			ValleLia.Math.Point vector1;
			
			ValleLia.Math.Point point1;
			ValleLia.Math.Point point2;
		
			GetFlangeSize(get_ChainedItem(1),ref flangeSize1,ref serviceSize1,ref service2Size1);
			GetFlangeSize(get_ChainedItem(2),ref flangeSize2,ref serviceSize2, ref service2Size2);
			point1 = get_ChainedItem(1).Vector * flangeSize1;
			point2 = get_ChainedItem(2).Vector * flangeSize2;
			ValleLia.Math.Point p1;
			// Each end point is pulled back by its flange size along its Vector before being
			// mapped into that plane.
			p1  = (get_ChainedItem(1).Point - point1)* matrix;
			ValleLia.Math.Point p2;
			p2  = (get_ChainedItem(2).Point - point2 )* matrix;
			
			// The height is Data[0], or Data[2] when Data[0] is near zero, minus Data[1] taken
			// twice.
			height = (double)Data[0];
			if (ValleLia.Math.Calc.IsNearZero(height) && Data.Count >2) {
				height = (double)Data[2];
			}


			boalderAngle = 0.5;
            S2 = (double)Data[1];
			S1 = (double)Data[1];

			height =height -S2- S1;


			ValleLia.Math.Point DP;
			double distH;
			double distV;
			
			DP = get_ChainedItem(2).Point - get_ChainedItem(1).Point;
			distV = ValleLia.Math.Calc.Round(ValleLia.Math.Point.Valvavan(get_ChainedItem(1).Normal,DP));
			distH = ValleLia.Math.Calc.Round(ValleLia.Math.Point.Valvavan(get_ChainedItem(1).YVector,DP));
			
			// If the Normal component of the end-to-end offset rounds to zero, the YVector
			// component is used in its place.
			if (ValleLia.Math.Calc.IsNearZero(distV)) {
				distV = distH;
			}
			
			// boalderAngle is capped at 0.5. For example, a height of 100 with distV 100 gives
			// edgeLine -25 and distH -125, and with end 1's width 400, adjustAngle is about 0.155.
			edgeLine =  height*height/(-System.Math.Abs(distV)* 4);
			distH = edgeLine -System.Math.Abs(distV);
			
			adjustAngle = -(distH/ get_ChainedItem(1).Size.W) *0.5 -0.001;
			if (0.5 >adjustAngle) {
				boalderAngle =  adjustAngle;                
			}
			
			ValleLia.Entities.FacilityItems.Size size;
			size =get_ChainedItem(2).Size;
			maxSize = System.Math.Max(get_ChainedItem(1).Size.W,size.W);
			
			vector1 = ValleLia.Math.Point.YVector;
			ValleLia.Math.Point vector12;
			vector12 = p2 -p1;
			offset = System.Math.Abs(vector12.ComponentsOfVector(vector1));
			
			// With t = tan(angle/2), the bend angle solves S1·t² + K2·t + K1 = 0, where K2 =
			// 2·height, K1 = -offset and S1 = offset - 4·maxSize·boalderAngle. A zero S1, a
			// non-positive discriminant or a zero offset fails, and the ref outputs are then left
			// untouched.
			K2 = height *2;
			K1 = -offset;
			S1 = offset -(maxSize + maxSize )*(boalderAngle *2);
			
			if (ValleLia.Math.Calc.IsNearZero(S1)) {
				GC.KeepAlive(this);
				return false;
			}
			S2 = K2 *K2 -S1*4*K1;
			if (!ValleLia.Math.Calc.IsNearZero(S1) && S2 >0 && !ValleLia.Math.Calc.IsNearZero(K1)) {
				// For example, with height 100, offset 100, maxSize 200 and boalderAngle 0.1, S1
				// is 20, the root is about 0.477, and the angle is about 51 degrees. The diagonal
				// is then about 128.7, and the center length is about 128.7 - 0.477·40 ≈ 109.6.
				edgeLine = (System.Math.Sqrt(S2) - K2)/(S1*2);
				
				height = System.Math.Atan(edgeLine)*2;
				angle = height;
				if (ValleLia.Math.Calc.IsNearZero(System.Math.Sin(height))) {
					GC.KeepAlive(this);
					return false;
				}
				// The variable height is reused for the angle in radians. A sine near zero is
				// rejected so that the division by it is never made.
				diagonal = offset/ System.Math.Sin(angle);
				size0 = maxSize*boalderAngle;
				centerLength =  diagonal - System.Math.Tan(angle*0.5) * (size0 + size0);
				
				angle = ValleLia.Math.Angle.ToDegree(angle);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// SCurveの２つ目のチェーンアイテムがこのダクトを三次元的に捉え、リンクの方向に同じであるかを返します。
		/// TRUEがSCurveとして有効。
		/// </summary>
        private bool IsBranchDirectionNormal()
		{
			ValleLia.Math.Point point;
			ValleLia.Math.Point point3;

			ValleLia.Math.Point nor;
			nor = Normal;
			
			// line1 runs through end 1's point along this joint's Normal. Ends 3 and 2 are
			// projected onto it, so the method needs a third chained item.
			point3 = get_ChainedItem(1).Point+ nor;
			
			ValleLia.Math.Line line1;
			line1 = new ValleLia.Math.Line(get_ChainedItem(1).Point,point3);
			
			ValleLia.Math.Line line2;
			point = line1.Project(get_ChainedItem(3).Point);
			point3 = line1.Project(get_ChainedItem(2).Point);
			line2 = new ValleLia.Math.Line(point3,point);
			
			ValleLia.Math.Point vector1;
			ValleLia.Math.Point vector2;
			vector2 = line2.Vector;
			vector1 =line1.Vector;
			
			// The result is true when end 3's projection lies further along Normal than end 2's,
			// so the two lines point the same way.
			if (vector1.ComponentsOfVector(vector2) >0) {
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// エルボの過渡部分の高さを計算する。
		/// </summary>
        private double GetCircleElbowCurve()
		{
			double r;
			double curve ;

			// Like GetElbowCurve, but the stored curve is always Data[0] and the straight lengths
			// always come from Data[1] and Data[2]. The result is the larger of the stored curve
			// and the minimum outside curve.
			r = (double)Data[0];
			curve = GetElbowMinimumCurve(false,1,2);//outside
			if (curve > r) {
				r = curve;
			}
			return r;
		}
    }
}
