/*
 * Builds and draws a branched fitting: a lower rectangular face, an elbow that turns from one side
 * of it (RightBranch picks the side) into a branch face, and a centre section joined to an upper
 * face by an S-curve or a straight hopper. CreateMeshSideFace is the shared geometry builder. The
 * mesh, draw, hidden-line and explode paths feed it either the stored fields or those of a clone
 * rotated and scaled by the drawing surface, and each path builds its side mesh at most once.
 * Shading meshes the elbow and centre parts separately. Move, Rotate, Scale and Reverse keep
 * ShapeOfLower, CenterOfUpper and CenterOfBranch in step.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Primitives.DuctPartsCreator;
using static ValleLia.Primitives.Primitive;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Serializable lets the whole primitive, public fields included, go through .NET serialization
	/// as well as through the keyed Read/Write pair below. A new field is picked up by
	/// serialization automatically, but it must be added to Read, Write, Copy and the parameter
	/// methods by hand.
	/// </summary>
	[Serializable]
    public class DuctBranchVertical : Primitive
    {
        /// <summary>
        /// Palette index used as the pen colour of line, hatch and fill items. Read also looks it
        /// up in Application.Colors to rebuild CGColor when the stored CGColor entry is missing, so
        /// it must be read before that fallback runs.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        /// <summary>
        /// Zero turns hatching off: the draw, hidden-line and explode paths each skip the hatch
        /// when it is 0. Otherwise they resolve it together with HatchPitch through
        /// Application.HatchStyles and drop the hatch if that lookup returns null.
        /// </summary>
        public short HatchStyle;
        public float HatchPitch;
        /// <summary>
        /// This is not used as a pen width directly: each hatch item gets
        /// GetDrawingHatchPenWidth(style, HatchWidth) cast to short, and its pen pattern is fixed
        /// at 1.
        /// </summary>
        public short HatchWidth;
		/// <summary>
		/// Colour handed to the ShadingItem. When stored data lacks it, Read derives it from the
		/// ARGB of the PenColor palette entry, or sets 0 when that index is not enabled.
		/// </summary>
		public UInt32 CGColor;
        /// <summary>
        /// Frame of the lower face. Its Vector, YVector and Normal are the axes for the branch side
        /// test, the search points and the bounding box. Its Center is the base point, and Move,
        /// Rotate, Scale and Reverse act on it as a whole.
        /// </summary>
        public Math.Rectangle ShapeOfLower;
		/// <summary>
		/// Scurve and Straight each add a centre section joining the lower face to the upper face.
		/// Any other value leaves that section out, so the mesh then holds only the elbow.
		/// </summary>
		public StraightTypeFlag StraightType;
        public double WidthOfLowerBranch;
        /// <summary>
        /// True turns the elbow off the lower face through GetShapeOfLowerRight, false through
        /// GetShapeOfLowerLeft. The centre section receives the matching pair of side flags
        /// (rightBranch and its negation).
        /// </summary>
        public bool RightBranch;
        /// <summary>
        /// Upper face: its centre, width and height feed GetShapeOfUpper, while CurvatureOfUpper
        /// and the two straight lengths shape the S-curve or hopper that reaches it.
        /// </summary>
        public Math.Point CenterOfUpper;
        public double WidthOfUpper;
        public double HeightOfUpper;
        public double CurvatureOfUpper;
        public double Straight1OfUpper;
        public double Straight2OfUpper;
        /// <summary>
        /// Branch face. The side of the lower face on which CenterOfBranch lies decides between
        /// GetShapeOfTop and GetShapeOfBottom, which both also take the branch width, height and
        /// AngleOfBranch.
        /// </summary>
        public Math.Point CenterOfBranch;
        public double WidthOfBranch;
        public double HeightOfBranch;
        public double AngleOfBranch;
        /// <summary>
        /// Bend radius of the elbow. The hide mesh shrinks it by the gap and, if a positive radius
        /// would reach zero or below, uses 0.01 instead. Scale multiplies it like the other
        /// lengths.
        /// </summary>
        public double RadiusOfBranch;

        public override bool Is2D => false;

        /// <summary>
        /// Builds the mesh used for hidden-line occlusion from a clone in drawing-surface space.
        /// The clone's lower face, upper face, straight lengths and branch face are grown by twice
        /// the gap, so the mesh covers slightly more than the drawn part. With gap 0 it matches the
        /// side mesh at default division; a positive gap gives the larger gap mesh.
        /// </summary>
        private Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
        {
            var branchTee = Clone() as DuctBranchVertical;

            if (drawingSurface != null)
            {
                // Rotation comes before scaling, the same order the draw and hidden paths use, so
                // the meshes built for one surface line up with each other.
                Matrix mat = drawingSurface.TransformMatrix;
                branchTee.Rotate(mat);


                branchTee.Scale(drawingSurface.TransformScale);
            }


            // The lower face moves back along its Normal by the gap before it is enlarged. For gap
            // 2 and a Normal of (0,0,1), the centre drops by 2 in z.
            Math.Point vector = branchTee.ShapeOfLower.Normal * gap;
            branchTee.ShapeOfLower.Center -= vector;

            // Sizes grow by twice the gap, once per side. Gap 2 turns a 100 by 50 lower face into
            // 104 by 54, and a straight length of 30 into 34.
            var twoGap = gap * 2;

            branchTee.ShapeOfLower.Height += twoGap; ;
            branchTee.ShapeOfLower.Width  += twoGap; ;

            var height = branchTee.HeightOfUpper + twoGap;
            branchTee.HeightOfUpper = height;

            var width = branchTee.WidthOfUpper + twoGap;
            branchTee.WidthOfUpper = width;

            var straight1 = branchTee.Straight1OfUpper + twoGap;
            branchTee.Straight1OfUpper = straight1;

            var straight2 = branchTee.Straight2OfUpper + twoGap;
            branchTee.Straight2OfUpper = straight2;

            var heightOfBranch = branchTee.HeightOfBranch + twoGap;
            branchTee.HeightOfBranch = heightOfBranch;

            var widthOfBranch = branchTee.WidthOfBranch + twoGap;
            branchTee.WidthOfBranch = widthOfBranch;

            // The radius shrinks by one gap rather than two. A radius of 10 with gap 2 becomes 8.
            // A radius of 1 becomes -1, and because the stored radius was positive it is replaced
            // by 0.01, keeping a positive bend. A stored radius of zero is not clamped and goes to
            // minus the gap.
            var radiusOfBranch = branchTee.RadiusOfBranch - gap;
            branchTee.RadiusOfBranch = radiusOfBranch;
            if (RadiusOfBranch > 0 && radiusOfBranch <= 0)
            {
                branchTee.RadiusOfBranch = 0.01;
            }

            // Width, height and the straight lengths come from the grown locals. The radius is
            // read back from the clone so that the 0.01 clamp applies. The division setting here
            // is always Calc.DefaultDivideSetting.
            return CreateMeshSideFace(Calc.DefaultDivideSetting, 
				                      branchTee.ShapeOfLower,
                                      branchTee.RightBranch,
                                      branchTee.WidthOfLowerBranch,
				                      branchTee.CenterOfUpper ,
				                      width,
				                      height,
				                      branchTee.CurvatureOfUpper,
                                      straight1,
                                      straight2,
                                      branchTee.StraightType,
				                      branchTee.CenterOfBranch,
				                      widthOfBranch,
				                      heightOfBranch,
				                      branchTee.AngleOfBranch,
                                      branchTee.RadiusOfBranch);
        }


        /// <summary>
        /// Draws the side mesh into up to two draw items and builds the mesh only if the caller
        /// passed null. Because sideFaceMesh is passed by ref, a mesh built here goes back to the
        /// caller for reuse by later hatch or fill steps. Only showItem receives a polyline in this
        /// method.
        /// </summary>
        void AddDrawItemTo(IAddDrawItem showItem,
		                   IAddDrawItem hideItem,
                           Math.Rectangle shapeOfLower,
                           bool rightBranch, 
		                   double widthOfLowerBranch,
	                       Math.Point centerOfUpper,
                           double widthOfUpper, 
		                   double heightOfUpper, 
		                   double curvatureOfUpper, 
                           double straight1OfUpper, 
                           double straight2OfUpper,
                           StraightTypeFlag straightType,
	                       Math.Point centerOfBranch, 
		                   double widthOfBranch, 
		                   double heightOfBranch, 
		                   double angleOfBranch,
                           double radiusOfBranch,
						   ref Math.Mesh sideFaceMesh)
        {
	        if (sideFaceMesh == null)
	        {
		        sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
                            shapeOfLower,
                            rightBranch,
                            widthOfLowerBranch,
                            centerOfUpper,
                            widthOfUpper,
                            heightOfUpper,
                            curvatureOfUpper,
                            straight1OfUpper,
                            straight2OfUpper,
                            straightType,
                            centerOfBranch,
                            widthOfBranch,
                            heightOfBranch,
                            angleOfBranch,
                            radiusOfBranch);
	        }

	        // A list is created only for an item that exists, so GetDrawLine receives null for any
	        // side that has no item.
	        List<PointFArray> showList = null;
	        List<PointFArray> hideList = null;

	        if (showItem != null)
	        {
		        showList = new List<PointFArray>();
	        }
	        if (hideItem != null)
	        {
		        hideList = new List<PointFArray>();
	        }

	        sideFaceMesh.GetDrawLine(showList, hideList);
	        showItem?.AddPolyline(showList);
		}


        /// <summary>
        /// Copies the fields into locals and forwards them to CreateMeshSideFace with the caller's
        /// division setting, in model coordinates with no drawing-surface transform. The drawing
        /// paths use Calc.DefaultDivideSetting instead.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
	        double radiusOfBranch = RadiusOfBranch;
	        double angleOfBranch = AngleOfBranch;
	        double heightOfBranch = HeightOfBranch;
	        double widthOfBranch = WidthOfBranch;
	        Math.Point centerOfBranch = CenterOfBranch;
	        StraightTypeFlag straightType = StraightType;
	        double straight2OfUpper = Straight2OfUpper;
	        double straight1OfUpper = Straight1OfUpper;
	        double curvatureOfUpper = CurvatureOfUpper;
	        double heightOfUpper = HeightOfUpper;
	        double widthOfUpper = WidthOfUpper;
	        Math.Point centerOfUpper = CenterOfUpper;
	        double widthOfLowerBranch = WidthOfLowerBranch;
	        bool rightBranch = RightBranch;
	        Math.Rectangle shapeOfLower = ShapeOfLower;

	        return CreateMeshSideFace(divideSetting,
                                      shapeOfLower,
                                      rightBranch,
                                      widthOfLowerBranch,
                                      centerOfUpper,
                                      widthOfUpper,
                                      heightOfUpper,
                                      curvatureOfUpper,
                                      straight1OfUpper,
                                      straight2OfUpper,
                                      straightType,
                                      centerOfBranch,
                                      widthOfBranch,
                                      heightOfBranch,
                                      angleOfBranch,
                                      radiusOfBranch);
        }


        /// <summary>
        /// Static overload with the same parameters as CreateMeshSideFace, which it forwards
        /// unchanged. It builds the shape from loose values rather than from an instance's fields.
        /// </summary>
        static Math.Mesh CreateMesh(DivideSetting divideSetting, 
                               Math.Rectangle shapeOfLower,
                               bool rightBranch, 
                               double widthOfLowerBranch, 
                               Math.Point centerOfUpper,
                               double widthOfUpper, 
                               double heightOfUpper, 
                               double curvatureOfUpper, 
                               double straight1OfUpper, 
                               double straight2OfUpper,
                               StraightTypeFlag straightType,
                               Math.Point centerOfBranch, 
                               double widthOfBranch, 
                               double heightOfBranch, 
                               double angleOfBranch,
                               double radiusOfBranch)
        {
            return CreateMeshSideFace(divideSetting,
                shapeOfLower,
                rightBranch,
                widthOfLowerBranch,
                centerOfUpper, widthOfUpper,
                heightOfUpper,
                curvatureOfUpper,
                straight1OfUpper,
                straight2OfUpper,
                straightType,
                centerOfBranch, widthOfBranch,
                heightOfBranch,
                angleOfBranch,
                radiusOfBranch);
        }


		/// <summary>
		/// Builds the full side mesh by adding two parts to one Mesh. First comes the elbow, from
		/// the chosen side section of the lower face to the branch frame. Then comes the centre
		/// section, from the middle section of the lower face to the upper face. Both parts use the
		/// same divideSetting.
		/// </summary>
		static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting,
										 Math.Rectangle shapeOfLower, 
										 bool rightBranch,
										 double widthOfLowerBranch, 
										 Math.Point centerOfUpper,
										 double widthOfUpper, 
										 double heightOfUpper, 
										 double curvatureOfUpper, 
										 double straight1OfUpper, 
										 double straight2OfUpper,
										 StraightTypeFlag straightType,
										 Math.Point centerOfBranch, 
										 double widthOfBranch, 
										 double heightOfBranch, 
										 double angleOfBranch,
										 double radiusOfBranch)
        {
			Math.Mesh mesh = new Math.Mesh();

            Math.Rectangle shapeOfBranch;
			// Chooses the top or bottom builder by which side of the lower face's Y axis the
			// branch centre lies on. A centre exactly on the axis (valvavan product 0) goes to the
			// bottom builder.
			if (Math.Point.Valvavan(centerOfBranch - shapeOfLower.Center, shapeOfLower.YVector) > 0)
			{
				// Both builders take the same five arguments, so only the side test decides which
				// frame the elbow meets.
				shapeOfBranch = DuctPartsCreator.GetShapeOfTop(shapeOfLower, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch);
			}
			else
			{
				shapeOfBranch = DuctPartsCreator.GetShapeOfBottom(shapeOfLower, centerOfBranch, widthOfBranch, heightOfBranch, angleOfBranch);
			}

            

			// The side section of the lower face comes from GetShapeOfLowerRight or
			// GetShapeOfLowerLeft. The shading and search-point code pass the same literal false
			// and 0 arguments in the same positions, so a change here should be mirrored there.
			if (rightBranch)
			{
                // エルボ右
                Math.Rectangle shapeOfLowerRight = DuctPartsCreator.GetShapeOfLowerRight(shapeOfLower, widthOfLowerBranch,
                    false, 0, widthOfUpper, widthOfBranch, 0);

                // The last argument is the smaller of the side section's height and the branch
                // width, plus the radius. A height of 30, a branch width of 25 and a radius of 10
                // give 35. The shading path passes 0 here instead.
                DuctPartsCreator.AddMeshElbow(mesh, divideSetting,shapeOfLowerRight, shapeOfBranch, radiusOfBranch, 
                    System.Math.Min(shapeOfLowerRight.Height, shapeOfBranch.Width) + radiusOfBranch);
            }
			else
			{
                //エルボ左
                Math.Rectangle shapeOfLowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(shapeOfLower, false, 0, widthOfLowerBranch, 
                                                                                widthOfUpper,0, widthOfBranch);
                
                DuctPartsCreator.AddMeshElbow(mesh, divideSetting, shapeOfLowerLeft, shapeOfBranch, radiusOfBranch, 
                    System.Math.Min(shapeOfLowerLeft.Height, shapeOfBranch.Width) + radiusOfBranch);
            }

            // 分岐管
            Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(shapeOfLower, rightBranch, 
                        widthOfLowerBranch, !rightBranch,
                        widthOfLowerBranch , widthOfUpper, widthOfBranch ,widthOfBranch);

			// Only Scurve and Straight add a centre section; any other StraightType skips it.
			if (straightType == StraightTypeFlag.Scurve)
			{
                // S字カーブを作成
                int widthOut = 0, heightOut = 0, heightIn = 0, widthIn = 0;
                // The four ref outputs are discarded here and the flag is true. The shading path
                // passes false and feeds those outputs to AddShadingItemsScurve.
                DuctPartsCreator.AddMeshScurve(mesh, divideSetting, shapeOfLowerCenter, centerOfUpper, widthOfUpper, heightOfUpper,
					curvatureOfUpper, straight1OfUpper, straight2OfUpper,
                    true,
					ref widthOut,
                    ref heightOut, 
                    ref heightIn,
					ref widthIn);
            }
			else if (straightType == StraightTypeFlag.Straight)
			{
                // 斜めの直管を作成
                DuctPartsCreator.AddMeshHopper(mesh, divideSetting, shapeOfLowerCenter, centerOfUpper, widthOfUpper, heightOfUpper,
					straight1OfUpper, straight2OfUpper);
			}

            return mesh;
		}


		/// <summary>
		/// Creates a new instance and fills it through Copy, so the clone carries whatever fields
		/// Copy handles, base fields included. The draw and hidden paths transform such a clone
		/// rather than calling Rotate and Scale on this instance.
		/// </summary>
		public override Primitive Clone()
        {
            DuctBranchVertical clone = new DuctBranchVertical();
            clone.Copy(this);
            return clone;
        }


        public override void Copy(Primitive sourcePrimitive)
        {
            // 上位クラスのCopyを呼ぶ
            base.Copy(sourcePrimitive);
            // When the source is some other Primitive type, only the base-class fields are copied
            // and the branch fields keep their current values.
            DuctBranchVertical source = sourcePrimitive as DuctBranchVertical;
            if (source == null)
            {
                // ダイナミックキャストに失敗したら、抜ける
                return;
            }

			this.PenColor = source.PenColor;
			this.PenWidth = source.PenWidth;
			this.PenPattern = source.PenPattern;
            this.HatchStyle = source.HatchStyle;
            this.HatchPitch = source.HatchPitch;
            this.HatchWidth = source.HatchWidth;
            this.CGColor = source.CGColor;

            // The geometry follows the pen and hatch attributes. CurvatureOfUpper is copied here
            // as well, so a clone keeps the S-curve shape.
            this.ShapeOfLower = source.ShapeOfLower;
            this.RightBranch = source.RightBranch;
			this.WidthOfLowerBranch = source.WidthOfLowerBranch;
            this.WidthOfUpper = source.WidthOfUpper;
            this.HeightOfUpper = source.HeightOfUpper;
            this.CenterOfUpper = source.CenterOfUpper;
            this.CurvatureOfUpper = source.CurvatureOfUpper;

            this.Straight1OfUpper = source.Straight1OfUpper;
            this.Straight2OfUpper = source.Straight2OfUpper;
			this.StraightType = source.StraightType;

			this.WidthOfBranch = source.WidthOfBranch;
            this.HeightOfBranch = source.HeightOfBranch;
            this.CenterOfBranch = source.CenterOfBranch;
            this.AngleOfBranch = source.AngleOfBranch;
            this.RadiusOfBranch = source.RadiusOfBranch;
        }


        /// <summary>
        /// Loads the attributes and geometry under key-prefixed names that match those Write uses,
        /// with the base class read first under the same prefix. ShapeOfLower is stored as five
        /// separate entries rather than one value.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            // 上位クラスのReadを呼ぶ
            base.Read(reader, key);

            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);

            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);

            // If the data has no CGColor entry, ReadUInt32 returns false and a fallback is built
            // from PenColor, which was read above. If PenColor is not an enabled palette index,
            // the colour becomes 0.
            if (reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
            {
                if (Application.Colors.IsEnableIndex(this.PenColor))
                {
                    this.CGColor = (UInt32)Application.Colors[this.PenColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0U;
                }
            }

			// The lower face's Normal, Vector, centre, width and height each have their own key.
			// These names must stay identical to the ones in Write and in Get/SetParameter.
			reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
			reader.ReadPoint(key + "CenterOfLower", ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "WidthOfLower", ref this.ShapeOfLower.Width);
			reader.ReadDouble(key + "HeightOfLower", ref this.ShapeOfLower.Height);

			reader.ReadBoolean(key + "RightBranch", ref this.RightBranch);
			reader.ReadDouble(key + "WidthOfLowerBranch", ref this.WidthOfLowerBranch);
			reader.ReadPoint(key + "CenterOfUpper", ref this.CenterOfUpper);

			reader.ReadDouble(key + "WidthOfUpper", ref this.WidthOfUpper);
			reader.ReadDouble(key + "HeightOfUpper", ref this.HeightOfUpper);
			reader.ReadDouble(key + "Straight1OfUpper", ref this.Straight1OfUpper);
			reader.ReadDouble(key + "Straight2OfUpper", ref this.Straight2OfUpper);
			reader.ReadEnum( key + "StraightType", ref this.StraightType);

			reader.ReadPoint(key + "CenterOfBranch", ref this.CenterOfBranch);
			reader.ReadDouble(key + "WidthOfBranch", ref this.WidthOfBranch);
			reader.ReadDouble(key + "HeightOfBranch", ref this.HeightOfBranch);
			reader.ReadDouble(key + "AngleOfBranch", ref this.AngleOfBranch);
			reader.ReadDouble(key + "RadiusOfBranch", ref this.RadiusOfBranch);
    }


        /// <summary>
        /// Writes the key names Read expects, base class first. CGColor is always written, so data
        /// saved here never takes Read's fallback.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            // 上位クラスのWriteを呼ぶ
            base.Write(writer, key);

            writer.WriteInt16(key + "PenColor", this.PenColor);
            writer.WriteInt16(key + "PenWidth", this.PenWidth);
            writer.WriteInt16(key + "PenPattern", this.PenPattern);

            writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
            writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
            writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
            writer.WriteUInt32(key + "CGColor", this.CGColor);

            writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
            writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
            writer.WritePoint(key + "CenterOfLower", this.ShapeOfLower.Center);
			double width = this.ShapeOfLower.Width;
			writer.WriteDouble(key + "WidthOfLower", width);
            double height = this.ShapeOfLower.Height;
            writer.WriteDouble(key + "HeightOfLower", height);

            bool rightBranch = this.RightBranch;
            writer.WriteBoolean(key + "RightBranch", rightBranch);
            double widthOfLowerBranch = this.WidthOfLowerBranch;
            writer.WriteDouble(key + "WidthOfLowerBranch", widthOfLowerBranch);
            writer.WritePoint(key + "CenterOfUpper", this.CenterOfUpper);

            double widthOfUpper = this.WidthOfUpper;
            writer.WriteDouble(key + "WidthOfUpper", widthOfUpper);
            double heightOfUpper = this.HeightOfUpper;
            writer.WriteDouble(key + "HeightOfUpper", heightOfUpper);
            double straight1OfUpper = this.Straight1OfUpper;
            writer.WriteDouble(key + "Straight1OfUpper", straight1OfUpper);
            double straight2OfUpper = this.Straight2OfUpper;
            writer.WriteDouble(key + "Straight2OfUpper", straight2OfUpper);
            StraightTypeFlag straightType = this.StraightType;
            writer.WriteEnum(key + "StraightType", straightType);

            writer.WritePoint(key + "CenterOfBranch", this.CenterOfBranch);
            double widthOfBranch = this.WidthOfBranch;
            writer.WriteDouble(key + "WidthOfBranch", widthOfBranch);
            double heightOfBranch = this.HeightOfBranch;
            writer.WriteDouble(key + "HeightOfBranch", heightOfBranch);
            double angleOfBranch = this.AngleOfBranch;
            writer.WriteDouble(key + "AngleOfBranch", angleOfBranch);
            double radiusOfBranch = this.RadiusOfBranch;
            writer.WriteDouble(key + "RadiusOfBranch", radiusOfBranch);
        }


        /// <summary>
        /// Publishes the fields to a SettingsProvider under targetName-prefixed names that mirror
        /// the Read/Write keys, so that SetParameter can read them back under the same names.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            short penColor = this.PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = this.PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);
            short hatchStyle = this.HatchStyle;
            parameter.SetValue(targetName + "HatchStyle", hatchStyle);
            float hatchPitch = this.HatchPitch;
            parameter.SetValue(targetName + "HatchPitch", hatchPitch);
            short hatchWidth = this.HatchWidth;
            parameter.SetValue(targetName + "HatchWidth", hatchWidth);
            UInt32 cgColor = this.CGColor;
            parameter.SetValue(targetName + "CGColor", cgColor);
            parameter.SetValue(targetName + "Normal", this.ShapeOfLower.Normal);
            parameter.SetValue(targetName + "Vector", this.ShapeOfLower.Vector);
            parameter.SetValue(targetName + "CenterOfLower", this.ShapeOfLower.Center);
            double width = this.ShapeOfLower.Width;
            parameter.SetValue(targetName + "WidthOfLower", width);
            double height = this.ShapeOfLower.Height;
            parameter.SetValue(targetName + "HeightOfLower", height);

            bool rightBranch = this.RightBranch;
            parameter.SetValue(targetName + "RightBranch", rightBranch);
            double widthOfLowerBranch = this.WidthOfLowerBranch;
            parameter.SetValue(targetName + "WidthOfLowerBranch", widthOfLowerBranch);
            parameter.SetValue(targetName + "CenterOfUpper", this.CenterOfUpper);

            double widthOfUpper = this.WidthOfUpper;
            parameter.SetValue(targetName + "WidthOfUpper", widthOfUpper);
            double heightOfUpper = this.HeightOfUpper;
            parameter.SetValue(targetName + "HeightOfUpper", heightOfUpper);
            double straight1OfUpper = this.Straight1OfUpper;
            parameter.SetValue(targetName + "Straight1OfUpper", straight1OfUpper);
            double straight2OfUpper = this.Straight2OfUpper;
            parameter.SetValue(targetName + "Straight2OfUpper", straight2OfUpper);

            StraightTypeFlag straightType = this.StraightType;
            parameter.SetValue(targetName + "StraightType", straightType);

            parameter.SetValue(targetName + "CenterOfBranch", this.CenterOfBranch);
            double widthOfBranch = this.WidthOfBranch;
            parameter.SetValue(targetName + "WidthOfBranch", widthOfBranch);
            double heightOfBranch = this.HeightOfBranch;
            parameter.SetValue(targetName + "HeightOfBranch", heightOfBranch);
            double angleOfBranch = this.AngleOfBranch;
            parameter.SetValue(targetName + "AngleOfBranch", angleOfBranch);
            double radiusOfBranch = this.RadiusOfBranch;
            parameter.SetValue(targetName + "RadiusOfBranch", radiusOfBranch);
        }


        /// <summary>
        /// Reverse of GetParameter: each value is fetched by reference under the same name straight
        /// into its field, including the five parts of ShapeOfLower.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);

            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);

            parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
			parameter.GetValue(targetName + "CenterOfLower", ref this.ShapeOfLower.Center);
			parameter.GetValue(targetName + "WidthOfLower", ref this.ShapeOfLower.Width);
			parameter.GetValue(targetName + "HeightOfLower", ref this.ShapeOfLower.Height);

			parameter.GetValue(targetName + "RightBranch", ref this.RightBranch);
			parameter.GetValue(targetName + "WidthOfLowerBranch", ref this.WidthOfLowerBranch);
			parameter.GetValue(targetName + "CenterOfUpper", ref this.CenterOfUpper);

			parameter.GetValue(targetName + "WidthOfUpper", ref this.WidthOfUpper);
			parameter.GetValue(targetName + "HeightOfUpper", ref this.HeightOfUpper);
			parameter.GetValue(targetName + "Straight1OfUpper", ref this.Straight1OfUpper);
			parameter.GetValue(targetName + "Straight2OfUpper", ref this.Straight2OfUpper);
			parameter.GetValue(targetName + "StraightType", ref this.StraightType);

			parameter.GetValue(targetName + "CenterOfBranch", ref this.CenterOfBranch);
			parameter.GetValue(targetName + "WidthOfBranch", ref this.WidthOfBranch);
			parameter.GetValue(targetName + "HeightOfBranch", ref this.HeightOfBranch);
			parameter.GetValue(targetName + "AngleOfBranch", ref this.AngleOfBranch);
			parameter.GetValue(targetName + "RadiusOfBranch", ref this.RadiusOfBranch);
        }



        /// <summary>
        /// Adds line, hatch and fill items for drawing on a surface. Geometry comes from a clone
        /// rotated and scaled into surface space. The side mesh is built the first time any of the
        /// three item kinds needs it and is then shared, so CreateMeshSideFace runs at most once
        /// per call. Visible lines, hidden lines, hatch and fill each have their own guard flags.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
	        double widthOfLowerBranch;
	        double widthOfUpper, heightOfUpper, curvatureOfUpper, straight1OfUpper, straight2OfUpper, radiusOfBranch;
	        double angleOfBranch, heightOfBranch, widthOfBranch;
	        Math.Point centerOfUpper;
	        Math.Point centerOfBranch;

            // A null surface skips this check and the transform below, so drawing then happens in
            // model coordinates.
            if (drawingSurface != null && drawingSurface.TransformScale == 0)
            {
				// 縮尺が０なら描いてもしょうがないので抜ける。
                return;
            }

            // The transforms act on a clone, not on this instance's fields. Rotation is applied
            // before scaling.
            DuctBranchVertical branchTee = Clone() as DuctBranchVertical;

            if (drawingSurface != null)
            {
				// 図形を画面に表示する変換をかける。
				Matrix mat = drawingSurface.TransformMatrix;
				branchTee.Rotate(mat);
				// 縮尺の変換をかける。
				branchTee.Scale(drawingSurface.TransformScale);
            }


            Math.Rectangle shapeOfLower = branchTee.ShapeOfLower;

            bool rightBranch = branchTee.RightBranch;

            widthOfLowerBranch = branchTee.WidthOfLowerBranch;

            centerOfUpper = branchTee.CenterOfUpper;

            widthOfUpper = branchTee.WidthOfUpper;
            heightOfUpper = branchTee.HeightOfUpper;
            curvatureOfUpper = branchTee.CurvatureOfUpper;
            straight1OfUpper = branchTee.Straight1OfUpper;
            straight2OfUpper = branchTee.Straight2OfUpper;

            StraightTypeFlag straightType = branchTee.StraightType;
            centerOfBranch = branchTee.CenterOfBranch;
            widthOfBranch = branchTee.WidthOfBranch;
            heightOfBranch = branchTee.HeightOfBranch;
            angleOfBranch = branchTee.AngleOfBranch;
            radiusOfBranch = branchTee.RadiusOfBranch;

            // Declared once for the whole method so that lines, hatch and fill share a single
            // mesh. Each use tests it for null first.
            Math.Mesh sideFaceMesh = null;

			// 表側のDrawItem
			GdiItem showItem = null;
			GdiItem hideItem = null;
			// The visible-line item is made unless the part is suppressed. After hidden-line
			// processing has finished, it is still made if HL_NoneHiddenLine or HideShowPart is
			// set. Its Hide flag follows HideShowPart.
			if (NoneShowPart == false)
			{
				if ((drawEntity.FinishedHiddenLine == false) ||
					HL_NoneHiddenLine ||
					HideShowPart)
				{
					showItem = new GdiItem();
					showItem.Hide = HideShowPart;
					showItem.PenColor = PenColor;
					showItem.PenWidth = PenWidth;
					showItem.PenPattern = PenPattern;
				}
			}

			// 裏側のDrawItem
			if (NoneHidePart == false)
			{
				// The hidden-side item depends only on NoneHidePart. It is always marked Hide and
				// uses the same pen as the visible lines.
				hideItem = new GdiItem();
				hideItem.Hide = true;
				hideItem.PenColor = PenColor;
				hideItem.PenWidth = PenWidth;
				hideItem.PenPattern = PenPattern;
			}

			// Lines are extracted only when at least one line item exists. Here the shared mesh is
			// built unless hatch or fill need it first.
			if (showItem != null || hideItem != null)
			{
				if (sideFaceMesh == null)
				{
					sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
						 shapeOfLower,
						 rightBranch,
						 widthOfLowerBranch,
						 centerOfUpper, widthOfUpper,
						 heightOfUpper,
						 curvatureOfUpper,
						 straight1OfUpper,
						 straight2OfUpper,
						 straightType,
						 centerOfBranch, widthOfBranch,
						 heightOfBranch,
						 angleOfBranch,
						 radiusOfBranch);
				}

				List<PointFArray> showList = null;
				List<PointFArray> hideList = null;

				if (showItem != null)
				{
					showList = new List<PointFArray>();
				}
				if (hideItem != null)
				{
					hideList = new List<PointFArray>();
				}

				// A single GetDrawLine call fills both lists, and each item is added to the entity
				// only when it exists.
				sideFaceMesh.GetDrawLine(showList, hideList);
				if (showItem != null)
				{
					((IAddDrawItem)showItem).AddPolyline(showList);
					drawEntity.AddGdiItem(showItem);
				}
				if (hideItem != null)
				{
					((IAddDrawItem)hideItem).AddPolyline(hideList);
					drawEntity.AddGdiItem(hideItem);
				}
			}

			// Hatching uses the same visibility test as the visible lines plus a nonzero
			// HatchStyle. A null style from the lookup drops the hatch without error.
			if ((NoneShowPart == false) && (HatchStyle != 0))
			{
				if ((drawEntity.FinishedHiddenLine == false) ||
					HL_NoneHiddenLine ||
					HideShowPart)
				{
					float pitch = HatchPitch;
					short hatchStyle = HatchStyle;
					HatchStyle style = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);
					if (style != null)
					{
						GdiItem item = new GdiItem();
						item.Hide = HideShowPart;
						item.PenColor = PenColor;
						// The hatch pen width comes from the style and HatchWidth, and the pen
						// pattern is fixed at 1 whatever PenPattern holds.
						item.PenWidth = (short)GetDrawingHatchPenWidth(style, HatchWidth);
						item.PenPattern = 1;

						if (sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
								 shapeOfLower,
								 rightBranch,
								 widthOfLowerBranch,
								 centerOfUpper, widthOfUpper, heightOfUpper,
								 curvatureOfUpper,
								 straight1OfUpper,
								 straight2OfUpper,
								 straightType,
								 centerOfBranch, widthOfBranch, heightOfBranch,
								 angleOfBranch,
								 radiusOfBranch);
						}

						item.AddHatch(sideFaceMesh, style);
						drawEntity.AddGdiItem(item);
					}
				}
			}


			// Fill is added when ShowPaint is set and the entity does not suppress painting. Its
			// colour comes from PenColor, with AlphaPaint and AlwaysPaint copied across. It reuses
			// the mesh already built for lines or hatch when one exists.
			if (ShowPaint)
			{
				if (drawEntity.NonePaint == false)
				{
					FillItem fillItem = new FillItem();
					fillItem.PenColor = PenColor;
					fillItem.Alpha = AlphaPaint;
					fillItem.Always = AlwaysPaint;

					if (sideFaceMesh == null)
					{
						sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
							 shapeOfLower,
							 rightBranch,
							 widthOfLowerBranch,
							 centerOfUpper, widthOfUpper,
							 heightOfUpper,
							 curvatureOfUpper,
							 straight1OfUpper,
							 straight2OfUpper,
							 straightType,
							 centerOfBranch, widthOfBranch,
							 heightOfBranch,
							 angleOfBranch,
							 radiusOfBranch);
					}

					fillItem.AddMesh(sideFaceMesh);
					drawEntity.AddFillItem(fillItem);
				}
			}
        }


        /// <summary>
        /// Registers this part with hidden-line removal. It adds optional visible lines and hatch
        /// from the transformed side mesh, plus a hide mesh, and optionally a larger gap mesh, for
        /// other parts to be tested against. The same hideMesh object goes into each mesh list
        /// whose HL_None flag is off.
        /// </summary>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            DuctBranchVertical branchTee = Clone() as DuctBranchVertical;

            if (drawingSurface != null)
            {
                // 図形を画面に表示する変換をかける。
                Matrix mat = drawingSurface.TransformMatrix;
                branchTee.Rotate(mat);
				// 縮尺の変換をかける。
				branchTee.Scale(drawingSurface.TransformScale);
            }


			Math.Rectangle shapeOfLower = branchTee.ShapeOfLower;
			bool rightBranch = branchTee.RightBranch;
			double widthOfLowerBranch = branchTee.WidthOfLowerBranch;
			Math.Point centerOfUpper = branchTee.CenterOfUpper;
			double widthOfUpper = branchTee.WidthOfUpper;
			double heightOfUpper = branchTee.HeightOfUpper;
			double curvatureOfUpper = branchTee.CurvatureOfUpper;
			double straight1OfUpper = branchTee.Straight1OfUpper;
			double straight2OfUpper = branchTee.Straight2OfUpper;
			StraightTypeFlag straightType = branchTee.StraightType;
			Math.Point centerOfBranch = branchTee.CenterOfBranch;
			double widthOfBranch = branchTee.WidthOfBranch;
			double heightOfBranch = branchTee.HeightOfBranch;
			double angleOfBranch = branchTee.AngleOfBranch;
			double radiusOfBranch = branchTee.RadiusOfBranch;


            // この図形用のHiddenEntityItemを作る。
            HiddenEntityItem hiddenItem = new HiddenEntityItem();
            // HiddenLineInEntity is the inverse of HL_NotHiddenInEntity. Lines within this item
            // are always hidden-line processed, and cross lines use the part's pen.
            hiddenItem.HiddenLineInEntity = !HL_NotHiddenInEntity ? true : false;
			hiddenItem.HiddenLineInItem = true;
			hiddenItem.Insulation = InsulationMesh;
			hiddenItem.CrossLinePenColor = PenColor;
			hiddenItem.CrossLinePenWidth = PenWidth;
			hiddenItem.CrossLinePenPattern = PenPattern;

			// 表側のFrontMesh
			if (NoneShowPart == false && 
				HideShowPart == false && 
				HL_NoneHiddenLine == false &&
				hiddenEntity.FinishedHiddenLine == false)
			{
				// Front lines are produced only while hidden-line work is still pending and the
				// part is fully visible. Unlike in the draw path, a set HL_NoneHiddenLine turns
				// them off here.
				HiddenLine showItem = new HiddenLine();
				showItem.PenColor = PenColor;
				showItem.PenWidth = PenWidth;
				showItem.PenPattern = PenPattern;

				Math.Mesh sideFaceMesh = null;

				if (sideFaceMesh == null)
				{
					sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
						 shapeOfLower,
						 rightBranch,
						 widthOfLowerBranch,
						 centerOfUpper, widthOfUpper,
						 heightOfUpper,
						 curvatureOfUpper,
						 straight1OfUpper,
						 straight2OfUpper,
						 straightType,
						 centerOfBranch, widthOfBranch,
						 heightOfBranch,
						 angleOfBranch,
						 radiusOfBranch);
				}

				List<PointFArray> showList = null;
				List<PointFArray> hideList = null;

				if (showItem != null)
				{
					showList = new List<PointFArray>();
				}

				// Only the visible list is requested, since hideList stays null. The resulting
				// polylines become one HiddenLine in the item.
				sideFaceMesh.GetDrawLine(showList, hideList);
				if (showItem != null)
				{
					((IAddDrawItem)showItem).AddPolyline(showList);
				}

				hiddenItem.HiddenLines.Add(showItem);

				// The hatch follows the same rules as in the draw path: a nonzero HatchStyle, a
				// style found for HatchStyle and HatchPitch, a pen width from
				// GetDrawingHatchPenWidth and pattern 1.
				short hatchStyle = HatchStyle;
				if (hatchStyle != 0)
				{
					float pitch = HatchPitch;
					HatchStyle style = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);
					if (style != null)
					{
						HiddenLine item = new HiddenLine();
						item.PenColor = PenColor;
						item.PenWidth = (short)GetDrawingHatchPenWidth(style, HatchWidth);
						item.PenPattern = 1;

						if (sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
								 shapeOfLower,
								 rightBranch,
								 widthOfLowerBranch,
								 centerOfUpper, widthOfUpper, heightOfUpper,
								 curvatureOfUpper,
								 straight1OfUpper,
								 straight2OfUpper,
								 straightType,
								 centerOfBranch, widthOfBranch, heightOfBranch,
								 angleOfBranch,
								 radiusOfBranch);
						}

						item.AddHatch(sideFaceMesh, style);
						hiddenItem.HiddenLines.Add(item);
					}
				}
			}


            // The hide mesh is built with gap 0, so it matches the side mesh in surface space.
            // DeleteBackFace and PurgeVertex run on it before it is shared. It is built even when
            // every list below is switched off.
            Math.Mesh hideMesh = CreateHideMesh(drawingSurface,  0);
            hideMesh.DeleteBackFace();
            hideMesh.PurgeVertex();

            if (HL_NoneHideMesh == false)
            {
                hiddenItem.HideMeshes.Add(hideMesh);

                if (HL_NoneGapHideMesh == false)
                {
                    // The gap mesh is added only when hide meshes are on, the gap flag is off and
                    // the entity's Gap is positive. A Gap of 1.5 builds a second mesh whose grown
                    // sizes are each 3 larger and whose branch radius is 1.5 smaller.
                    float gap = hiddenEntity.Gap;
                    if (gap > 0)
                    {
                        Math.Mesh gapMesh = CreateHideMesh(drawingSurface, gap);
                        gapMesh.DeleteBackFace();
                        gapMesh.PurgeVertex();

                        hiddenItem.GapHideMeshes.Add(gapMesh);
                    }
                }
            }

            if (HL_NoneCrossLineMesh == false)
            {
                // Cross-line meshes, hide meshes in the entity and cross-line meshes in the entity
                // each take the same hideMesh object whenever their own flag is off, independently
                // of HL_NoneHideMesh.
                hiddenItem.CrossLineMeshes.Add(hideMesh);
            }

            if (HL_NoneHideMeshInEntity == false)
            {
                hiddenItem.HideMeshesInEntity.Add(hideMesh);
            }

            if (HL_NoneCrossLineMeshInEntity == false)
            {
                hiddenItem.CrossLineMeshesInEntity.Add(hideMesh);
            }

            // hiddenItemを、hiddenEntityに追加する。
            hiddenEntity.Add(hiddenItem);
        }


        /// <summary>
        /// Produces shaded geometry from the stored fields in model coordinates, with no
        /// drawing-surface transform. The elbow and the centre section are meshed separately. Each
        /// is handed to its own DuctPartsCreator shading helper along with the one ShadingItem,
        /// whose normals are recalculated before it is added to the entity.
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
	        // Hidden or suppressed parts add nothing to shading.
	        if (NoneShowPart || HideShowPart)
	        {
		        return;
	        }

	        // 分割設定
	        DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;

	        // The single ShadingItem collects both parts and takes CGColor, not PenColor, as its
	        // colour.
	        ShadingItem item = new ShadingItem();
	        item.Color = CGColor;
	        item.AlphaType = ShadingAlphaType;

	        Math.Mesh partsMesh = new Math.Mesh();

	        // エルボの座標のを求める
	        Math.Rectangle shapeOfLower = ShapeOfLower;

	        Math.Rectangle shapeOfBranch;
	        // Uses the same side test as CreateMeshSideFace, so shading and line drawing pick the
	        // same branch frame for the same fields.
	        if (Math.Point.Valvavan(CenterOfBranch - shapeOfLower.Center, shapeOfLower.YVector) > 0)
	        {
		        shapeOfBranch = DuctPartsCreator.GetShapeOfTop(shapeOfLower, CenterOfBranch, WidthOfBranch,
			        HeightOfBranch, AngleOfBranch);
	        }
	        else
	        {
		        shapeOfBranch = DuctPartsCreator.GetShapeOfBottom(shapeOfLower, CenterOfBranch, WidthOfBranch,
			        HeightOfBranch, AngleOfBranch);
	        }


	        if (RightBranch)
	        {
		        // エルボ右
		        Math.Rectangle shapeOfLowerRight = DuctPartsCreator.GetShapeOfLowerRight(shapeOfLower, WidthOfLowerBranch,
			        false, 0, WidthOfUpper, WidthOfBranch, 0);

		        // The elbow's last argument is 0 here, whereas the mesh path passes the smaller of
		        // the side height and the branch width, plus the radius.
		        DuctPartsCreator.AddMeshElbow(partsMesh, divideSetting, shapeOfLowerRight, shapeOfBranch,
			        RadiusOfBranch, 0);
	        }
	        else
	        {
		        //エルボ左
		        Math.Rectangle shapeOfLowerLeft = DuctPartsCreator.GetShapeOfLowerLeft(shapeOfLower, false, 0,
			        WidthOfLowerBranch, WidthOfUpper, 0, WidthOfBranch);

		        DuctPartsCreator.AddMeshElbow(partsMesh, divideSetting, shapeOfLowerLeft, shapeOfBranch,
			        RadiusOfBranch, 0);
	        }

	        // シェーディングエルブアイテムを追加する
	        DuctPartsCreator.AddShadingItemsElbow(shadingEntity, createSettings, partsMesh, item);

	        // 分岐部
	        partsMesh = new Math.Mesh();


	        // A fresh mesh for the centre section keeps the elbow faces out of the S-curve and
	        // hopper shading helpers.
	        Math.Rectangle shapeOfLowerCenter = DuctPartsCreator.GetShapeOfLowerCenter(shapeOfLower, RightBranch,
		        WidthOfLowerBranch, !RightBranch, WidthOfLowerBranch, WidthOfUpper, WidthOfBranch, WidthOfBranch);

	        if (StraightType == StraightTypeFlag.Scurve)
	        {
		        // S字カーブを作成
		        int widthOut = 0, heightOut = 0, heightIn = 0, widthIn = 0;
		        // The flag is false here. AddMeshScurve's four ref outputs, which start at 0, are
		        // passed on to AddShadingItemsScurve.
		        DuctPartsCreator.AddMeshScurve(partsMesh, divideSetting, shapeOfLowerCenter, CenterOfUpper, WidthOfUpper,
			        HeightOfUpper,
			        CurvatureOfUpper, Straight1OfUpper, Straight2OfUpper,
			        false,
			        ref widthOut, ref heightOut,
			        ref heightIn, ref widthIn);

		        // シェーディングスカーブアイテムを追加する
		        DuctPartsCreator.AddShadingItemsScurve(shadingEntity, createSettings, partsMesh, widthOut, heightOut, heightIn, widthIn, item);
	        }
	        else if (StraightType == StraightTypeFlag.Straight)
	        {
		        // 斜めの直管を作成
		        DuctPartsCreator.AddMeshHopper(partsMesh, divideSetting, shapeOfLowerCenter, CenterOfUpper, WidthOfUpper,
			        HeightOfUpper, Straight1OfUpper, Straight2OfUpper);

		        // シェーディング斜め直管アイテムを追加する
		        DuctPartsCreator.AddShadingItemsHopper(shadingEntity, createSettings, partsMesh, item);
	        }

	        // シェーディングの再計算方式（スムース表示）で、シェーディングの再計算済設定
	        item.ReCalcNormal(true);

	        // シェーディングアイテムを追加
	        shadingEntity.Add(item);
        }



        /// <summary>
        /// Converts the part into 2D primitives for the explode settings' range, working from the
        /// stored fields in model coordinates. Visible lines and hatch are produced through
        /// PrimitiveCreator, and each result is exploded again with a null envelope. Paint is then
        /// added under its own rules. One lazily built side mesh serves all three.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
			PrimitiveList list = new PrimitiveList();

			// Any result other than Cross from the range test lets the part through. Cross skips
			// everything and returns the empty list.
			if (explode2DSettings.Range.Contains3D(GetBoundingBox()) != Math.Rectangle.ContainsRes.Cross)
			{
				Math.Mesh sideFaceMesh = null;

				// Lines and hatch need the part to be visible and the run not to be paint-only.
				// They also need either hidden-line work still pending or HL_NoneHiddenLine set.
				if (NoneShowPart == false && 
					HideShowPart == false && 
					explode2DSettings.PaintOnly == false)
				{
					if (explode2DSettings.FinishedHiddenLine == false ||
						HL_NoneHiddenLine)
					{
						// PrimitiveCreator takes the place of a draw item here, collecting the
						// polylines as primitives in its List with the part's pen.
						PrimitiveCreator showCreator = new PrimitiveCreator();
						showCreator.PenColor = PenColor;
						showCreator.PenWidth = PenWidth;
						showCreator.PenPattern = PenPattern;

						double radiusOfBranch = RadiusOfBranch;
						double angleOfBranch = AngleOfBranch;
						double heightOfBranch = HeightOfBranch;
						double widthOfBranch = WidthOfBranch;
						Math.Point centerOfBranch = CenterOfBranch;
						StraightTypeFlag straightType = StraightType;
						double straight2OfUpper = Straight2OfUpper;
						double straight1OfUpper = Straight1OfUpper;
						double curvatureOfUpper = CurvatureOfUpper;
						double heightOfUpper = HeightOfUpper;
						double widthOfUpper = WidthOfUpper;
						Math.Point centerOfUpper = CenterOfUpper;
						double widthOfLowerBranch = WidthOfLowerBranch;
						bool rightBranch = RightBranch;
						Math.Rectangle shapeOfLower = ShapeOfLower;

						if (sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
															  shapeOfLower,
							                                 rightBranch,
							                                 widthOfLowerBranch,
							                                 centerOfUpper,
							                                 widthOfUpper,
							                                 heightOfUpper,
							                                 curvatureOfUpper,
							                                 straight1OfUpper,
							                                 straight2OfUpper,
							                                 straightType,
							                                 centerOfBranch,
							                                 widthOfBranch,
							                                 heightOfBranch,
							                                 angleOfBranch,
							                                 radiusOfBranch);
						}

						List<PointFArray> showList = null;
						List<PointFArray> hideList = null;

						if (showCreator != null)
						{
							showList = new List<PointFArray>();
						}

						sideFaceMesh.GetDrawLine(showList, hideList);

						if (showCreator != null)
						{
							((IAddDrawItem)showCreator).AddPolyline(showList);
						}


						// Each generated line primitive inherits HL_NoneHiddenLine before it is
						// exploded, so the flag carries into the 2D result. The paint primitives
						// below do not get it.
						foreach (Primitive prim in showCreator.List)
						{
							prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
							list.AddRange(prim.Explode2D(explode2DSettings, null));
						}


						short hatchStyle = HatchStyle;
						if (hatchStyle != 0)
						{
							float pitch = HatchPitch;
							HatchStyle style = Application.HatchStyles.GetHatchStyle(hatchStyle, pitch);
							if (style != null)
							{
								PrimitiveCreator hatchCreator = new PrimitiveCreator();
								hatchCreator.PenColor = PenColor;
								hatchCreator.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(style, HatchWidth);
								hatchCreator.PenPattern = 1;

								if (sideFaceMesh == null)
								{
									sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
																	  ShapeOfLower,
									                                 RightBranch,
									                                 WidthOfLowerBranch,
									                                 CenterOfUpper,
									                                 WidthOfUpper,
									                                 HeightOfUpper,
									                                 CurvatureOfUpper,
									                                 Straight1OfUpper,
									                                 Straight2OfUpper,
									                                 StraightType,
									                                 CenterOfBranch,
									                                 WidthOfBranch,
									                                 HeightOfBranch,
									                                 AngleOfBranch,
									                                 RadiusOfBranch);
								}

								hatchCreator.AddHatch(sideFaceMesh, style);
								foreach (Primitive prim in hatchCreator.List)
								{
									prim.HL_NoneHiddenLine = HL_NoneHiddenLine;
									list.AddRange(prim.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}


				// Paint needs ShowPaint and then passes two tests. With AlwaysPaint set, painting
				// happens when the run is not paint-only, whatever NonePaint holds. Without
				// AlwaysPaint, painting happens whenever NonePaint is off. So NonePaint true,
				// AlwaysPaint true and PaintOnly false paints, but PaintOnly true with AlwaysPaint
				// true does not.
				if (ShowPaint)
				{
					if (explode2DSettings.NonePaint == false ||
						AlwaysPaint)
					{
						if (explode2DSettings.PaintOnly == false ||
							AlwaysPaint == false)
						{
							// Uses PenColor as the fill colour and copies AlphaPaint and
							// AlwaysPaint, as the draw path's FillItem does.
							PrimitiveCreator paintCreator = new PrimitiveCreator();
							paintCreator.PenColor = PenColor;
							paintCreator.AlphaPaint = AlphaPaint;
							paintCreator.AlwaysPaint = AlwaysPaint;


							if (sideFaceMesh == null)
							{
								double radiusOfBranch = RadiusOfBranch;
								double angleOfBranch = AngleOfBranch;
								double heightOfBranch = HeightOfBranch;
								double widthOfBranch = WidthOfBranch;
								Math.Point centerOfBranch = CenterOfBranch;
								StraightTypeFlag straightType = StraightType;
								double straight2OfUpper = Straight2OfUpper;
								double straight1OfUpper = Straight1OfUpper;
								double curvatureOfUpper = CurvatureOfUpper;
								double heightOfUpper = HeightOfUpper;
								double widthOfUpper = WidthOfUpper;
								Math.Point centerOfUpper = CenterOfUpper;
								double widthOfLowerBranch = WidthOfLowerBranch;
								bool rightBranch = RightBranch;
								Math.Rectangle shapeOfLower = ShapeOfLower;



								sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
																  shapeOfLower,
								                                 rightBranch,
								                                 widthOfLowerBranch,
								                                 centerOfUpper,
								                                 widthOfUpper,
								                                 heightOfUpper,
								                                 curvatureOfUpper,
								                                 straight1OfUpper,
								                                 straight2OfUpper,
								                                 straightType,
								                                 centerOfBranch,
								                                 widthOfBranch,
								                                 heightOfBranch,
								                                 angleOfBranch,
								                                 radiusOfBranch);
							}

							if (sideFaceMesh != null)
							{
								paintCreator.AddPaint(sideFaceMesh);
							}

							foreach (Primitive prim in paintCreator.List)
							{
								list.AddRange(prim.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}


            return list;
        }


        /// <summary>
        /// Adds snap points for the part's outline: the four corners of the lower centre section,
        /// two corners of the elbow side section, and the four corners each of the upper and branch
        /// faces. That makes fourteen points, each passed to AddPrimitivePoint with the drawing
        /// surface.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
	        // 下側

	        Math.Point centerOfLower;
	        // The width of the centre section comes back through the ref argument, so it must be
	        // read after the call.
	        double widthOfLower = 0;
	        if (RightBranch)
	        {
		        centerOfLower = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower, true, WidthOfLowerBranch, false, 0, 
			        WidthOfUpper, WidthOfBranch, 0, ref widthOfLower);
	        }
	        else
	        {
		        centerOfLower = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower, false, 0, true, WidthOfLowerBranch,
			        WidthOfUpper, 0, WidthOfBranch, ref widthOfLower);
	        }

	        // Each corner is the centre plus or minus half the width along Vector and half the
	        // lower height along YVector. A width of 40 and a height of 20 put the corners at ±20
	        // and ±10 from the centre.
	        Math.Point xVectorOfLower = ShapeOfLower.Vector;
	        Math.Point yVectorOfLower = ShapeOfLower.YVector;

	        // 左下
	        Math.Point leftBottomOfLower = centerOfLower - xVectorOfLower * widthOfLower * 0.5 + yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftBottomOfLower, drawingSurface);


	        // 左上
	        Math.Point leftTopOfLower = centerOfLower - xVectorOfLower * widthOfLower * 0.5 - yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftTopOfLower, drawingSurface);


	        // 右上
	        Math.Point rightTopOfLower = centerOfLower + xVectorOfLower * widthOfLower * 0.5 + yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightTopOfLower, drawingSurface);

	        // 右下
	        Math.Point rightBottomOfLower = centerOfLower + xVectorOfLower * widthOfLower * 0.5 - yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightBottomOfLower, drawingSurface);





	        // エルボ

	        Math.Point pointOfElbow;
	        // Only the two corners on the +Vector side of the elbow section are added. They sit
	        // half its ref-returned width from pointOfElbow.
	        double widthOfElbow = 0;
	        if (RightBranch)
	        {
		        pointOfElbow = DuctPartsCreator.GetPointOfLowerRight(ShapeOfLower, WidthOfLowerBranch, false, 0, WidthOfUpper, 
			        WidthOfBranch, 0, ref widthOfElbow);
	        }
	        else
	        {
		        pointOfElbow = DuctPartsCreator.GetPointOfLowerLeft(ShapeOfLower, false, 0, WidthOfLowerBranch, WidthOfUpper,
			        0, WidthOfBranch, ref widthOfElbow);
	        }

	        
	        // 左上
	        Math.Point leftTopOfElbow = pointOfElbow + xVectorOfLower * widthOfElbow * 0.5 + yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftTopOfElbow, drawingSurface);


	        // 左下
	        Math.Point leftBottomOfElbow = pointOfElbow + xVectorOfLower * widthOfElbow * 0.5 - yVectorOfLower * ShapeOfLower.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftBottomOfElbow, drawingSurface);




			// 上側


			Math.Rectangle shapeOfUpper = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper);

	        // The upper corners use the frame that GetShapeOfUpper derives from the lower face,
	        // centred on CenterOfUpper.
	        Math.Point xVectorOfUpper = shapeOfUpper.Vector;
	        Math.Point yVectorOfUpper = shapeOfUpper.YVector;

	        // 左上
	        Math.Point leftTopOfUpper = CenterOfUpper - xVectorOfUpper * shapeOfUpper.Width * 0.5 + yVectorOfUpper * shapeOfUpper.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftTopOfUpper, drawingSurface);


	        // 左下
	        Math.Point leftBottomOfUpper = CenterOfUpper - xVectorOfUpper * shapeOfUpper.Width * 0.5 - yVectorOfUpper * shapeOfUpper.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftBottomOfUpper, drawingSurface);

	        // 右上
	        Math.Point rightTopOfUpper = CenterOfUpper + xVectorOfUpper * shapeOfUpper.Width * 0.5 + yVectorOfUpper * shapeOfUpper.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightTopOfUpper, drawingSurface);

	        // 右下
	        Math.Point rightBottomOfUpper = CenterOfUpper + xVectorOfUpper * shapeOfUpper.Width * 0.5 - yVectorOfUpper * shapeOfUpper.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightBottomOfUpper, drawingSurface);


	        // 枝管
	        Math.Rectangle shapeOfBranch;
	        // The branch corners use the same top-or-bottom choice as the mesh, so the snap points
	        // sit on the drawn branch face.
	        if (Math.Point.Valvavan(CenterOfBranch - ShapeOfLower.Center, ShapeOfLower.YVector) > 0)
	        {
		        shapeOfBranch = DuctPartsCreator.GetShapeOfTop(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
	        }
	        else
	        {
		        shapeOfBranch = DuctPartsCreator.GetShapeOfBottom(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
	        }

	        Math.Point xVectorOfBranch = shapeOfBranch.Vector;
	        Math.Point yVectorOfBranch = shapeOfBranch.YVector;

	        // 左上
	        Math.Point leftTopOfBranch = CenterOfBranch - xVectorOfBranch * shapeOfBranch.Width * 0.5 + yVectorOfBranch * shapeOfBranch.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftTopOfBranch, drawingSurface);


	        // 左下
	        Math.Point leftBottomOfBranch = CenterOfBranch - xVectorOfBranch * shapeOfBranch.Width * 0.5 - yVectorOfBranch * shapeOfBranch.Height * 0.5;
	        searchPoints.AddPrimitivePoint(leftBottomOfBranch, drawingSurface);

	        // 右上
	        Math.Point rightTopOfBranch = CenterOfBranch + xVectorOfBranch * shapeOfBranch.Width * 0.5 + yVectorOfBranch * shapeOfBranch.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightTopOfBranch, drawingSurface);

	        // 右下
	        Math.Point rightBottomOfBranch = CenterOfBranch + xVectorOfBranch * shapeOfBranch.Width * 0.5 - yVectorOfBranch * shapeOfBranch.Height * 0.5;
	        searchPoints.AddPrimitivePoint(rightBottomOfBranch, drawingSurface);
        }


        /// <summary>
        /// Fits a box to the part in the lower face's axes. It gathers the four Edge points of the
        /// lower, upper and branch rectangles, 12 points in all. It finds the extreme point along
        /// each of Vector, YVector and Normal and measures the spread between each pair. Only these
        /// three rectangles are sampled.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Math.Rectangle shapeOfUpper = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper);

            Math.Rectangle shapeOfBranch;
            if (Math.Point.Valvavan(CenterOfBranch - ShapeOfLower.Center, ShapeOfLower.YVector) > 0)
            {
                shapeOfBranch = DuctPartsCreator.GetShapeOfTop(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
            }
            else
            {
                shapeOfBranch = DuctPartsCreator.GetShapeOfBottom(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, AngleOfBranch);
            }


            PointArray pointArray = new PointArray();

            for (int i = 0; i < 4; i++)
            {
                pointArray.Add(ShapeOfLower.Edge(i));
                pointArray.Add(shapeOfUpper.Edge(i));
                pointArray.Add(shapeOfBranch.Edge(i));
            }

            // All six extremes start at the first point. Each comparison keeps the later point on
            // ties because of the >= 0 test.
            Math.Point minVectorPoint = pointArray[0];
            Math.Point maxVectorPoint = pointArray[0];
            Math.Point minYVectorPoint = pointArray[0];
            Math.Point maxYVectorPoint = pointArray[0];
            Math.Point minNormalPoint = pointArray[0];
            Math.Point maxNormalPoint = pointArray[0];

            foreach (Math.Point point in pointArray)
            {
                if ((point - maxVectorPoint).ComponentsOfVector(ShapeOfLower.Vector) >= 0)
                {
                    maxVectorPoint = point;
                }

                if ((point - minVectorPoint).ComponentsOfVector(-ShapeOfLower.Vector) >= 0)
                {
                    minVectorPoint = point;
                }

                if ((point - maxYVectorPoint).ComponentsOfVector(ShapeOfLower.YVector) >= 0)
                {
                    maxYVectorPoint = point;
                }

                if ((point - minYVectorPoint).ComponentsOfVector(-ShapeOfLower.YVector) >= 0)
                {
                    minYVectorPoint = point;
                }

                if ((point - maxNormalPoint).ComponentsOfVector(ShapeOfLower.Normal) >= 0)
                {
                    maxNormalPoint = point;
                }

                if ((point - minNormalPoint).ComponentsOfVector(-ShapeOfLower.Normal) >= 0)
                {
                    minNormalPoint = point;
                }
            }


            Box boundingBox = new Box();

            boundingBox.Vector = ShapeOfLower.Vector;
            boundingBox.Normal = ShapeOfLower.Normal;
            // Each size is the spread of the two extremes along its axis. Vector components of 3,
            // 8 and 5 give a Width of 5.
            boundingBox.Width = (maxVectorPoint - minVectorPoint).ComponentsOfVector(ShapeOfLower.Vector);
            boundingBox.Height = (maxYVectorPoint - minYVectorPoint).ComponentsOfVector(ShapeOfLower.YVector);
            boundingBox.Depth = (maxNormalPoint - minNormalPoint).ComponentsOfVector(ShapeOfLower.Normal);
            // The centre takes the midpoint along Vector and YVector but the lowest extent along
            // Normal. Normal components of 0, 5 and 12 give a Depth of 12 and place the centre at
            // 0 on that axis. Vector components of 3 and 8 put it at 5.5 on Vector.
            Math.Point normalOffset = ShapeOfLower.Normal * minNormalPoint.ComponentsOfVector(ShapeOfLower.Normal);
            Math.Point yVectorOffset = ShapeOfLower.YVector * ((maxYVectorPoint + minYVectorPoint) * 0.5).ComponentsOfVector(ShapeOfLower.YVector);
            boundingBox.Center = ShapeOfLower.Vector * ((maxVectorPoint + minVectorPoint) * 0.5).ComponentsOfVector(ShapeOfLower.Vector) + yVectorOffset + normalOffset;

            return boundingBox;
        }


        /// <summary>
        /// Translates the three positioned members. Sizes, the angle and the side flag are
        /// unaffected.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            ShapeOfLower += vector;
            CenterOfUpper += vector;
            CenterOfBranch += vector;
        }


        /// <summary>
        /// Applies the matrix to the lower frame and both centres. The scalar lengths stay as
        /// stored.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            ShapeOfLower *= mat;
            CenterOfUpper *= mat;
            CenterOfBranch *= mat;
        }


        /// <summary>
        /// Multiplies the lengths listed here and the two centres by the same factor, leaving
        /// AngleOfBranch and CurvatureOfUpper as they are. At scale 0.5, a WidthOfUpper of 80
        /// becomes 40.
        /// </summary>
        public override void Scale(double scale)
        {
            ShapeOfLower *= scale;
            WidthOfLowerBranch *= scale;
            CenterOfUpper *= scale;
            WidthOfUpper *= scale;
            HeightOfUpper *= scale;
            Straight1OfUpper *= scale;
            Straight2OfUpper *= scale;
            CenterOfBranch *= scale;
            WidthOfBranch *= scale;
            HeightOfBranch *= scale;
            RadiusOfBranch *= scale;
        }


        /// <summary>
        /// Mirrors the lower frame and both centres on the chosen axes. The scalar sizes and
        /// RightBranch are not changed.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            ShapeOfLower.Reverse(x, y, z);
            CenterOfUpper.Reverse(x, y, z);
            CenterOfBranch.Reverse(x, y, z);
        }


        /// <summary>
        /// This part adds nothing to parametric point or axis parameters; both overrides are empty.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }


        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }


        /// <summary>
        /// The Get/Set pairs below pass the pen, hatch and colour fields through without conversion
        /// or checks. For example, SetHatchStyle(0) turns the hatch off in the draw, hidden-line
        /// and explode paths.
        /// </summary>
        public override short GetPenColor()
        {
            return PenColor;
        }

        public override short GetPenWidth()
        {
            return PenWidth;
        }


        public override short GetPenPattern()
        {
            return PenPattern;
        }


        public override short GetHatchStyle()
        {
            return HatchStyle;
        }


        public override Single GetHatchPitch()
        {
            return HatchPitch;
        }


        public override Int16 GetHatchWidth()
        {
            return HatchWidth;
        }


        public override UInt32 GetCGColor()
        {
            return CGColor;
        }


        public override void SetPenColor(short penColor)
        {
            PenColor = penColor;
        }


        public override void SetPenWidth(short penWidth)
        {
            PenWidth = penWidth;
        }


        public override void SetPenPattern(short penPattern)
        {
            PenPattern = penPattern;
        }


        public override void SetHatchStyle(short hatchStyle)
        {
            HatchStyle = hatchStyle;
        }


        public override void SetHatchPitch(float hatchPitch)
        {
            HatchPitch = hatchPitch;
        }


        public override void SetHatchWidth(short hatchWidth)
        {
            HatchWidth = hatchWidth;
        }


        public override void SetCGColor(UInt32 cgColor)
        {
            CGColor = cgColor;
        }


        /// <summary>
        /// The lower face centre is the reference point for this primitive, and Move shifts it
        /// along with the other two centres.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return ShapeOfLower.Center;
        }


        /// <summary>
        /// Compares geometry only, stopping at the first mismatch. The order is: lower frame,
        /// StraightType, lower branch width, side flag, upper centre and sizes, curvature and
        /// straight lengths, then branch centre, sizes, angle and radius. Pen, hatch and colour
        /// fields are not compared, and a target of another type is never near.
        /// </summary>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            DuctBranchVertical target = primitive as DuctBranchVertical;
            if (target == null)
            {
                return false;
            }

            if (ShapeOfLower.IsNear(target.ShapeOfLower, epsilon) == false)
            {
                return false;
            }

            if (StraightType != target.StraightType)
            {
                return false;
            }

            if (Calc.IsNearValue(WidthOfLowerBranch, target.WidthOfLowerBranch, epsilon) == false)
            {
                return false;
            }

            if (RightBranch != target.RightBranch)
            {
                return false;
            }

            if (CenterOfUpper.IsNear(target.CenterOfUpper) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(WidthOfUpper, target.WidthOfUpper, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(HeightOfUpper, target.HeightOfUpper, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(CurvatureOfUpper, target.CurvatureOfUpper, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(Straight1OfUpper, target.Straight1OfUpper, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(Straight2OfUpper, target.Straight2OfUpper, epsilon) == false)
            {
                return false;
            }

            if (CenterOfBranch.IsNear(target.CenterOfBranch) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(WidthOfBranch, target.WidthOfBranch, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(HeightOfBranch, target.HeightOfBranch, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(AngleOfBranch, target.AngleOfBranch, epsilon) == false)
            {
                return false;
            }

            if (Calc.IsNearValue(RadiusOfBranch, target.RadiusOfBranch, epsilon) == false)
            {
                return false;
            }

            return true;
        }
    }
}
