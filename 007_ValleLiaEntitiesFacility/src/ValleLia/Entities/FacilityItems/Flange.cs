/*
 * Builds the drawing primitives for a flange at one connection end (a ChainedItem) of a facility
 * entity, and the section-mark outline drawn across that cut end. Create picks a flange style
 * through GetFlangeType, reads the entity's flange sizes and orients a frame from the chain's
 * point and direction. It then hands off to CreateRect for rectangular sections or CreateCircle
 * for round ones, and both place every solid through SetShape. For some entity kinds Create then
 * asks IsCreateSectionMark, which walks neighbouring container nodes, whether the mark appears and
 * whether its pen pattern is applied. CreateForCardboard draws a thin edge slab instead of a
 * flange and repeats the section-mark steps, while GetFlangeRectangle and IsNoFlange answer size
 * and presence questions without building primitives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ValleLia.Math;
using static ValleLia.Entities.Facility.FacilityEntity;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// Every member is static and works only on its arguments, so the class holds no state between
    /// calls.
    /// </summary>
    public class Flange
    {
        #region プリミティブのビルド
        /// <summary>
        /// Returns an empty collection when the entity, chain or chain size is missing, when the
        /// entity is a neck, or when GetFlangeType yields None. Otherwise it holds the flange
        /// solids keyed "Cube", "Cube1".."Cube3", "ThinRectangle", "Rectangle", "Cylinder",
        /// "ThinCircle" or "Circle", plus the section-mark primitives for the entity kinds tested
        /// further down.
        /// </summary>
        public static Primitives.Primitives Create(FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface)
        {
            double w;
            double td = 0.0;
            DuctJoint ductJoint;
            double width;
            double height;
            List<double> ductSplit;
            Point normal;
            Point vector;
            Point yVector;
            Primitives.Face face;
            Primitives.Primitives primes;
            Primitives.Primitives primsSetsion;
            FlangeTypeFlag flangeType;
            Primitive prim;
            Primitives.Rectangle rectangle;
            Math.Rectangle rect;
            double cwa = 0.0;
            double wdm = 0.0;
            string s;
            bool isPen;
            IShowSectionMark set;
            Damper damper;
            Canvas canvas;
            double du;
            short hatchStyle;
            Point center;
            bool isDraw;
            bool isEntitiesHidden;
            int isOutHide1;
            int a3;
            Primitives.Primitives res = new Primitives.Primitives();

            if (fEntity == null || chain == null || chain.Size == null || fEntity.IsNeck())
                return res;

            flangeType = GetFlangeType(fEntity, chain, drawingSurface);
            if (flangeType == FlangeTypeFlag.None)
                return res;

            // The hatch style is worked out once here and passed into CreateRect and CreateCircle.
            hatchStyle = GetHatchStyle(fEntity);

            // a3 is 1 only for exact Duct or Pipe types (subclasses do not match) drawn on a
            // surface that is neither the 3D viewport nor a print image; it only feeds isOutHide1
            // below.
            if (fEntity.GetType() == typeof(Duct) || fEntity.GetType() == typeof(Pipe))
            {
                if (drawingSurface.Type != DrawingSurfaceType.Viewport3D && drawingSurface.Type != DrawingSurfaceType.PrintImage)
                    a3 = 1;
                else
                    a3 = 0;
            }
            else
                a3 = 0;

            // isOutHide1, and so isDraw, is set for those ducts and pipes on 2D surfaces and for
            // any cardboard rectangular flange. isDraw is passed as skipFlangeW, so when it is
            // true the collar solids are left out and only the plate and any thin outline are
            // built.
            if ((byte)a3 == 0 && !fEntity.IsCardboardRectFlange())
                isOutHide1 = 0;
            else
                isOutHide1 = 1;

            isDraw = (isOutHide1 != 0);

            // GetFlangeSize fills wdm, cwa and td, which are later passed as flangeDepth,
            // flangeHeight and flangeThickness respectively.
            fEntity.GetFlangeSize(chain, ref wdm, ref cwa, ref td);
            // An inner flange sets the depth equal to the thickness. CreateRect and CreateCircle
            // build the collar only when depth exceeds thickness, so this leaves just the plate,
            // unless the print-image step below then shrinks td.
            if (fEntity.GetType() == typeof(ShortPipe) && (fEntity as ShortPipe).InnerFlange)
            {
                wdm = td;
            }

            // Print images use a fixed thickness of 1.0 whatever the entity's own value. This runs
            // after the inner-flange copy, so wdm keeps the entity's original thickness.
            if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.PrintImage)
                td = 1.0;

            center = chain.Point;
            // The flange frame faces against the chain direction, so offsets along normal, such as
            // the collar starting flangeThickness away from the plate, run opposite to
            // chain.Vector.
            normal = -chain.Vector;
            yVector = chain.YVector;

            if (!fEntity.IsCircleDuct() && !fEntity.IsCircleDuctParts())
            {
                // Value1 is passed as CreateRect's ductWidth, laid along yVector, and Value2 as
                // ductHeight, in that order despite the local names.
                height = chain.Size.Value1;
                width = chain.Size.Value2;

                ductJoint = fEntity as DuctJoint;
                ductSplit = new List<double>();
                // Split widths are collected only for duct joints whose flange type is not
                // Flange0. Each entry becomes one collar segment in CreateRect, and the yVector
                // chosen here decides from which side of the face the first split starts.
                if (ductJoint != null && flangeType != FlangeTypeFlag.Flange0)
                {
                    // On port 1 the joint's entity type picks which ports' split widths are used
                    // and in which order. It also replaces the chain's yVector with one taken from
                    // the joint, so the segments line up with the branches.
                    if (chain.No == 1)
                    {
                        if (ductJoint.EntityType == "Facility.DuctJoint.Branch" ||
                            ductJoint.EntityType == "Facility.DuctJoint.Separater4")
                        {
                            ductSplit.Add(ductJoint.GetSplitWidth(2));
                            ductSplit.Add(ductJoint.GetSplitWidth(3));
                            yVector = fEntity.YVector;
                        }
                        else if (ductJoint.EntityType == "Facility.DuctJoint.Branch3")
                        {
                            ductSplit.Add(ductJoint.GetSplitWidth(2));
                            ductSplit.Add(ductJoint.GetSplitWidth(3));
                            yVector = -fEntity.Normal;
                            // The negated joint Normal orients the splits, and it is reversed when
                            // port 3 lies on the non-negative side of port 1's yVector, measured
                            // from port 3's projection onto port 2. This way the split order
                            // follows where port 3 actually sits.
                            Point pnt = ductJoint.get_ChainedItem(3).Point;
                            Point prj = ductJoint.get_ChainedItem(2).Project(pnt);
                            Point spo = ductJoint.get_ChainedItem(3).Point - prj;
                            if (ductJoint.get_ChainedItem(1).YVector.ComponentsOfVector(spo) >= 0.0)
                            {
                                yVector *= -1.0;
                            }
                        }
                        else if (ductJoint.EntityType == "Facility.DuctJoint.Separater2")
                        {
                            ductSplit.Add(ductJoint.GetSplitWidth(2));
                            ductSplit.Add(ductJoint.GetSplitWidth(3));
                            yVector = -fEntity.YVector;
                        }
                        else if (ductJoint.EntityType == "Facility.DuctJoint.Splitter")
                        {
                            // Splitters give three widths, port 4 first, so CreateRect draws three
                            // side-by-side collars.
                            ductSplit.Add(ductJoint.GetSplitWidth(4));
                            ductSplit.Add(ductJoint.GetSplitWidth(2));
                            ductSplit.Add(ductJoint.GetSplitWidth(3));
                            yVector = fEntity.YVector;
                        }
                    }
                    else if (chain.No == 3)
                    {
                        // On port 3 of a Separater, ports 1 and 2 supply the two widths, and
                        // yVector is reversed when Point.Valvavan of it and the entity direction
                        // is not positive.
                        if (ductJoint.EntityType == "Facility.DuctJoint.Separater")
                        {
                            ductSplit.Add(ductJoint.GetSplitWidth(1));
                            ductSplit.Add(ductJoint.GetSplitWidth(2));
                            if (Point.Valvavan(yVector, fEntity.Vector) <= 0.0)
                            {
                                yVector *= -1.0;
                            }
                        }
                    }

                    // With the "WidthDistribution" parameter true, the face's width and height
                    // swap and yVector becomes the entity Normal, so the split runs across the
                    // other dimension. This runs for whichever port reached here, after the
                    // port-specific choice above.
                    if (ductJoint.EntityType == "Facility.DuctJoint.Separater2"
                        || ductJoint.EntityType == "Facility.DuctJoint.Separater4")
                    {
                        s = null;
                        if (ductJoint.GetParameter("WidthDistribution", ref s)
                            && StringConvert.ToBoolean(s))
                        {
                            yVector = fEntity.Normal;
                            w = height;
                            height = width;
                            width = w;
                        }
                    }
                }

                // Pen colour, pattern and width are all passed as 0, and SetShape applies them to
                // every flange primitive.
                primes = CreateRect(isDraw, 0, 0, 0, hatchStyle, height, width, td, wdm, cwa, center, normal, yVector, flangeType, ductSplit.ToArray());
            }
            else
            {
                height = chain.Size.Value1;
                du = 0.0;
                // On 2D surfaces the thin round outline gets an extra radius of 0.1 divided by the
                // surface's transform scale; a scale of 2, for example, adds 0.05. On the 3D
                // viewport and print images du stays 0.
                if (drawingSurface.Type != DrawingSurfaceType.Viewport3D &&
                    drawingSurface.Type != DrawingSurfaceType.PrintImage)
                {
                    du = 0.1 / drawingSurface.TransformScale;
                }

                primes = CreateCircle(isDraw, 0, 0, 0, hatchStyle, height, du,
                                                  td, wdm, cwa, center, normal, yVector, flangeType);
            }

            // The casts serve the test that follows. The section mark is added only for rect metal
            // duct parts, silent elbows, silencers, exact ShortPipe, chamber connecting ducts,
            // canvases that are not cylinders and dampers that do not show a center line; every
            // other entity returns with the flange solids alone.
            canvas = fEntity as Canvas;
            damper = fEntity as Damper;

            // 切り口線を表示する図形以外はここまで
            if (!fEntity.IsRectMetalDuctParts() && !fEntity.IsSilentElbow() && !fEntity.IsSilencer()
                && (fEntity.GetType() != typeof(ShortPipe))
                && fEntity.EntityType != "Facility.Chamber.ConnectingDuct"
                && (canvas == null || canvas.IsCylinderCanvas())
                && (damper == null || damper.IsShowCenterLine())
            )
                return primes;

            s = null;

            // isPen decides whether the visible mark lines and outline rectangle are drawn. An
            // IShowSectionMark entity answers per base viewport; otherwise the "ShowSectionMark"
            // parameter must equal "Display". When neither source exists, isPen stays true.
            isPen = true;

            set = fEntity as IShowSectionMark;
            if (set != null)
            {
                isPen = set.get_ShowSectionMark(drawingSurface.BaseViewportID);
            }
            else if (fEntity.GetParameter("ShowSectionMark", ref s))
            {
                isPen = (s == ("Display")) ? true : false;
            }

            isEntitiesHidden = false;
            // IsCreateSectionMark decides whether any of the mark is built and sets
            // isEntitiesHidden. When isEntitiesHidden is true, the mark primitives keep whatever
            // pen pattern GetPrimitivesSectionMark gave them instead of the entity's section-mark
            // pattern.
            if (IsCreateSectionMark(fEntity, chain, drawingSurface, ref isEntitiesHidden))
            {
                // The chain's rectangle is shared by the outline rectangle and the face below.
                rect = chain.GetRectangle();

                if (isPen)
                {
                    if (primes == null)
                        primes = new Primitives.Primitives();

                    vector = chain.YVector;
                    // Value1 and Value2 are the mark's two sizes, placed at the chain point with
                    // the chain's own Normal and YVector, not the flange frame's negated direction
                    // or the joint-adjusted yVector.
                    primsSetsion = fEntity.GetPrimitivesSectionMark(fEntity.GetSectionMarkType(), chain.Size.Value1, chain.Size.Value2, chain.Point, chain.Normal, vector, drawingSurface);
                    if (primsSetsion != null)
                    {
                        // Each mark primitive gets the section-mark pen width and is added under
                        // its own key into the same collection as the flange solids.
                        foreach (string name in primsSetsion.Keys)
                        {
                            prim = primsSetsion[name];
                            prim.SetPenWidth(fEntity.GetSectionMarkPenWidth());
                            if (!isEntitiesHidden)
                                prim.SetPenPattern(fEntity.GetSectionMarkPenPattern());
                            primes.Add(name, prim);
                        }
                    }

                    // The outline rectangle carries the hidden-line flag settings below.
                    // CreateForCardboard sets the identical values, so the two places stay in
                    // step.
                    rectangle = new Primitives.Rectangle();
                    rectangle.Shape = rect;
                    rectangle.SetPenWidth(fEntity.GetSectionMarkPenWidth());
                    rectangle.NoneShowPart = false;
                    rectangle.NoneHidePart = true;
                    rectangle.HideShowPart = false;
                    rectangle.HL_NoneHiddenLine = true;
                    rectangle.HL_NoneHideMesh = false;
                    rectangle.HL_NoneGapHideMesh = false;
                    rectangle.HL_NoneCrossLineMesh = false;
                    rectangle.HL_NoneHideMeshInEntity = true;
                    rectangle.HL_NoneCrossLineMeshInEntity = true;
                    rectangle.HL_NotHiddenInEntity = true;
                    primes.Add("rect", rectangle);
                }

                // The face spans the rectangle's four corners with every edge hidden. It is added
                // whenever IsCreateSectionMark is true, even when isPen turned off the visible
                // lines.
                face = new Primitives.Face();
                face.Point0 = rect.get_Edge(0);
                face.Point1 = rect.get_Edge(1);
                face.Point2 = rect.get_Edge(2);
                face.Point3 = rect.get_Edge(3);
                face.HideLine0 = true;
                face.HideLine1 = true;
                face.HideLine2 = true;
                face.HideLine3 = true;
                primes.Add("face", face);
            }

            return primes;
        }

        /// <summary>
        /// Builds the same primitives as the first overload and copies them into an existing
        /// collection with each key prefixed by name, so several flanges can share one collection;
        /// name "F1" turns "Cube" into "F1Cube". An empty result adds nothing.
        /// </summary>
        public static void Create(Primitives.Primitives primes, string name, FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface)
        {
            Primitives.Primitives prims;
            prims = Create(fEntity, chain, drawingSurface);
            foreach (string key in prims.Keys)
            {
                primes.Add(name + key, prims[key]);
            }
        }

        /// <summary>
        /// Computes the flange's outer outline in the chain's plane without building primitives,
        /// and returns false only for a null chain. Unlike Create, the rectangle's normal is
        /// chain.Vector itself, not its negation, and only the flange height from GetFlangeSize is
        /// used.
        /// </summary>
        public static bool GetFlangeRectangle(FacilityEntity fEntity, ChainedItem chain, ref Math.Rectangle rectangle)
        {
            if (chain == null)
            {
                return false;
            }

            double w;
            double h;
            double cwaVal;
            Point vector;
            Point yVector;
            double df;

            double r0 = 0.0;
            double dsc = 0.0;
            double flangeHeightVal = 0.0;

            fEntity.GetFlangeSize(chain, ref r0, ref flangeHeightVal, ref dsc);
            if (!fEntity.IsCircleDuct() && !fEntity.IsCircleDuctParts())
            {
                rectangle.Center = chain.Point;
                rectangle.Normal = chain.Vector;
                yVector = chain.YVector;
                rectangle.Vector = yVector;

                // A near-zero Value2 is treated as a square of side Value1: Value1 300 with flange
                // height 20 gives 340 by 340. Otherwise each side grows by twice the height, so
                // 300 by 200 gives 340 by 240.
                if (Calc.IsNearZero(chain.Size.Value2))
                {
                    cwaVal = flangeHeightVal * 2.0;
                    rectangle.Width = chain.Size.Value1 + cwaVal;
                    w = flangeHeightVal * 2.0;
                    rectangle.Height = chain.Size.Value1 + w;
                }
                else
                {
                    h = flangeHeightVal * 2.0;
                    rectangle.Width = chain.Size.Value1 + h;
                    df = flangeHeightVal * 2.0;
                    rectangle.Height = chain.Size.Value2 + df;
                }

            }
            else
            {
                rectangle.Center = chain.Point;
                rectangle.Normal = chain.Vector;
                vector = chain.YVector;
                rectangle.Vector = vector;

                // For round sections, the outline is a square around the circle of radius Value1/2
                // + flangeHeightVal. For example, Value1 = 200 and flangeHeightVal = 25 give a side of 250.
                df = chain.Size.Value1 * 0.5 + flangeHeightVal;
                cwaVal = df * 2.0;

                rectangle.Width = cwaVal;
                rectangle.Height = cwaVal;

            }

            return true;
        }

        #endregion

        #region フランジがあるか

        /// <summary>
        /// Returns true for Flange0 or None and false for Flange1 and Flange3, using the same
        /// decision as Create.
        /// </summary>
        public static bool IsNoFlange(FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface)
        {
            FlangeTypeFlag flangeType;

            flangeType = GetFlangeType(fEntity, chain, drawingSurface);
            switch (flangeType)
            {
                case FlangeTypeFlag.Flange0:
                case FlangeTypeFlag.None:
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Draws a cardboard end instead of a metal flange: a slab 0.001 deep with the chain's
        /// outside sizes, then the same section-mark steps as Create. At the end everything is
        /// copied into primes with keys prefixed by name.
        /// </summary>
        public static void CreateForCardboard(Primitives.Primitives primes, string name, FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface)
        {
            string sName = null;
            Primitives.Face face;
            Primitives.Primitives primes2;
            Primitives.Primitives primsSetsion;
            Primitive prim;
            Primitives.Cube cube1;
            Primitives.Cube cube2;
            Primitives.Rectangle rectangle;
            bool isPen;
            IShowSectionMark set;
            Viewport vp;
            Point yVector;
            Point ver0;
            Point ver1;
            Point ver2;
            Point ver3;
            Point axis;
            Size size2;
            Size size3;
            bool isEntitiesHidden;
            bool b;
            Point vec;
            Math.Rectangle rect;

            primes2 = new Primitives.Primitives();

            b = false;
            // The slab is oriented by comparing the entity direction with the view normal. That
            // comparison happens only for a Viewport surface; other surfaces always take the
            // second branch.
            vp = drawingSurface as Viewport;
            if (vp != null)
            {
                axis = vp.Normal;
                vec = fEntity.Vector;
                b = vec.IsParallel(axis);
            }

            // When the entity direction is parallel to the view normal, the slab faces
            // chain.Vector and is marked not hidden in its entity. Otherwise it faces
            // -chain.Vector with its upper face hidden. Both forms use HOutside as width, WOutside
            // as height and chain.Normal as the in-plane vector.
            if (b)
            {
                cube2 = new Primitives.Cube();
                cube2.ShapeOfLower.Center = chain.Point;
                cube2.ShapeOfLower.Normal = chain.Vector;
                cube2.ShapeOfLower.Vector = chain.Normal;
                cube2.ShapeOfLower.Width = chain.Size.HOutside;
                cube2.ShapeOfLower.Height = chain.Size.WOutside;
                cube2.Depth = 0.001;
                cube2.HL_NotHiddenInEntity = true;
                primes2.Add("EdgeCube", cube2);
            }
            else
            {
                cube1 = new Primitives.Cube();
                cube1.ShapeOfLower.Center = chain.Point;
                axis = -chain.Vector;
                cube1.ShapeOfLower.Normal = axis;
                cube1.ShapeOfLower.Vector = chain.Normal;
                cube1.ShapeOfLower.Width = chain.Size.HOutside;
                cube1.ShapeOfLower.Height = chain.Size.WOutside;
                cube1.HideShapeOfUpper = true;
                cube1.Depth = 0.001;
                primes2.Add("EdgeCube", cube1);
            }

            sName = null;

            isPen = true;

            // Same visibility rule as in Create: IShowSectionMark first, then the
            // "ShowSectionMark" parameter equal to "Display", else true.
            set = fEntity as IShowSectionMark;
            if (set != null)
            {
                isPen = set.get_ShowSectionMark(drawingSurface.BaseViewportID);
            }
            else if (fEntity.GetParameter("ShowSectionMark", ref sName))
            {
                isPen = (sName == ("Display")) ? true : false;
            }

            isEntitiesHidden = false;
            if (IsCreateSectionMark(fEntity, chain, drawingSurface, ref isEntitiesHidden))
            {
                rect = chain.GetRectangle();

                if (isPen)
                {
                    if (primes2 == null)
                        primes2 = new Primitives.Primitives();

                    yVector = chain.YVector;
                    size3 = chain.Size;
                    size2 = chain.Size;
                    // Here the mark's sizes are the outside width then the outside height, whereas
                    // Create passes Value1 and Value2.
                    primsSetsion = fEntity.GetPrimitivesSectionMark(fEntity.GetSectionMarkType(),
                        size2.WOutside, size3.HOutside, chain.Point, chain.Normal,
                        yVector, drawingSurface);
                    if (primsSetsion != null)
                    {
                        foreach (string name0 in primsSetsion.Keys)
                        {
                            prim = primsSetsion[name0];
                            prim.SetPenWidth(fEntity.GetSectionMarkPenWidth());
                            if (!isEntitiesHidden)
                                prim.SetPenPattern(fEntity.GetSectionMarkPenPattern());
                            primes2.Add(name0, prim);
                        }
                    }

                    rectangle = new Primitives.Rectangle();
                    rectangle.Shape = rect;
                    rectangle.SetPenWidth(fEntity.GetSectionMarkPenWidth());
                    rectangle.NoneShowPart = false;
                    rectangle.NoneHidePart = true;
                    rectangle.HideShowPart = false;
                    rectangle.HL_NoneHiddenLine = true;
                    rectangle.HL_NoneHideMesh = false;
                    rectangle.HL_NoneGapHideMesh = false;
                    rectangle.HL_NoneCrossLineMesh = false;
                    rectangle.HL_NoneHideMeshInEntity = true;
                    rectangle.HL_NoneCrossLineMeshInEntity = true;
                    rectangle.HL_NotHiddenInEntity = true;
                    primes2.Add("rect", rectangle);
                }

                // As in Create, the edgeless face is added whenever the mark is created,
                // regardless of isPen.
                face = new Primitives.Face();
                ver0 = rect.get_Edge(0);
                face.Point0 = ver0;
                ver1 = rect.get_Edge(1);
                face.Point1 = ver1;
                ver2 = rect.get_Edge(2);
                face.Point2 = ver2;
                ver3 = rect.get_Edge(3);
                face.Point3 = ver3;
                face.HideLine0 = true;
                face.HideLine1 = true;
                face.HideLine2 = true;
                face.HideLine3 = true;
                primes2.Add("face", face);
            }

            // Keys are prefixed only at this point, so "EdgeCube", "rect", "face" and the
            // section-mark keys all share the name prefix.
            foreach (string key in primes2.Keys)
            {
                primes.Add(name + key, primes2[key]);
            }
        }

        /// <summary>
        /// Starts at Flange3, and the order of tests matters. A separate-point connection that is
        /// not a connected end becomes Flange0 before the cardboard check, and cardboard becomes
        /// Flange1 before any per-viewport setting is read. On the 3D viewport and print images,
        /// other entities keep Flange3.
        /// </summary>
        private static FlangeTypeFlag GetFlangeType(FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface)
        {
            Matrix matrix;
            Point vector;
            FlangeTypeFlag ret = FlangeTypeFlag.Flange3;

            if (chain.IsSeparatePointConnectType() && !chain.ConnectEnd)
            {
                ret = FlangeTypeFlag.Flange0;
            }
            else if (fEntity.IsCardboardRectFlange())
            {
                ret = FlangeTypeFlag.Flange1;
            }
            else if (drawingSurface.Type != DrawingSurfaceType.Viewport3D
                && drawingSurface.Type != DrawingSurfaceType.PrintImage)
            {
                // The chain direction is mapped into view coordinates. A chain pointing straight
                // out of the screen has |Z| = 1 and keeps Flange3; any other direction uses the
                // viewport's flange setting.
                matrix = drawingSurface.TransformMatrix;
                vector = chain.Vector * matrix;

                if (!Calc.IsNearValue(1.0, System.Math.Abs(vector.Z)))
                {
                    // For route entities, a viewport setting of Flange1 gives Flange1. Flange0
                    // gives None on an end that is neither connected nor has a connect type name,
                    // and Flange1 otherwise. Any other setting keeps Flange3.
                    if (fEntity.IsRoute())
                    {
                        if (fEntity.get_FlangeType(drawingSurface.ViewportID) == FlangeTypeFlag.Flange1)
                        {
                            ret = FlangeTypeFlag.Flange1;
                        }
                        else if (fEntity.get_FlangeType(drawingSurface.ViewportID) == FlangeTypeFlag.Flange0)
                        {
                            if (!chain.ConnectEnd && string.IsNullOrEmpty(chain.ConnectTypeName))
                                ret = FlangeTypeFlag.None;
                            else
                                ret = FlangeTypeFlag.Flange1;
                        }
                    }
                    else
                    {
                        // Non-route entities keep Flange3 only when the viewport also says
                        // Flange3; any other setting becomes Flange1.
                        ret = fEntity.get_FlangeType(drawingSurface.ViewportID) == FlangeTypeFlag.Flange3
                            ? ret
                            : FlangeTypeFlag.Flange1;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The checks compare exact types, so subclasses fall through to 0. Canvas gives 3, a
        /// Chamber with IsInsulation set and positive insulation thickness gives 1, and a ShortPipe
        /// with T16 set gives 1.
        /// </summary>
        private static short GetHatchStyle(FacilityEntity fEntity)
        {
            short ret = 0;

            if (fEntity.GetType() == typeof(Canvas))
            {
                ret = 3;
            }
            else if (fEntity.GetType() == typeof(Chamber))
            {
                if (fEntity.InsulationThickness > 0.0
                    && fEntity.IsInsulation)
                {
                    ret = 1;
                }
            }
            else if (fEntity.GetType() == typeof(ShortPipe))
            {
                ret = ((fEntity as ShortPipe).T16) ? (short)1 : ret;
            }
            return ret;
        }

        /// <summary>
        /// Applies the pen settings, places the primitive's base shape at center with the given
        /// normal and vector, then adds it under name. Callers shift split collars only after this
        /// call, because SetShape overwrites the centre.
        /// </summary>
        private static void SetShape(Primitives.Primitives prims, Primitive prim, string name,
                                     short penColor, short penPattern, short penWidth,
                                     Point center, Point normal, Point vector)
        {
            // In debug mode the named debug switch replaces the pen colour with 1 for every flange
            // primitive.
            if (Application.Debug)
                penColor = Application.get_Debug("フランジを赤表示") ? (short)1 : penColor;

            prim.SetPenColor(penColor);
            prim.SetPenPattern(penPattern);
            prim.SetPenWidth(penWidth);

            // Cubes and cylinders place ShapeOfLower, while rectangles and circles place Shape.
            // Any other type is only logged by its type name but is still added.
            if (prim.GetType() == typeof(Primitives.Cube))
            {
                Primitives.Cube cube = prim as Primitives.Cube;
                cube.ShapeOfLower.Center = center;
                cube.ShapeOfLower.Normal = normal;
                cube.ShapeOfLower.Vector = vector;
            }
            else if (prim.GetType() == typeof(Primitives.Rectangle))
            {
                Primitives.Rectangle rectangle = prim as Primitives.Rectangle;

                rectangle.Shape.Center = center;
                rectangle.Shape.Normal = normal;
                rectangle.Shape.Vector = vector;
            }
            else if (prim.GetType() == typeof(Primitives.Cylinder))
            {
                Primitives.Cylinder cylinder = prim as Primitives.Cylinder;
                cylinder.ShapeOfLower.Center = center;
                cylinder.ShapeOfLower.Normal = normal;
                cylinder.ShapeOfLower.Vector = vector;
            }
            else if (prim.GetType() == typeof(Primitives.Circle))
            {
                Primitives.Circle circle = prim as Primitives.Circle;
                circle.Shape.Center = center;
                circle.Shape.Normal = normal;
                circle.Shape.Vector = vector;
            }
            else
            {
                Application.Message.Debug(prim.GetType().ToString());
            }
            prims.Add(name, prim);
        }

        /// <summary>
        /// Builds a rectangular flange from up to three layers: an optional collar of depth
        /// flangeDepth minus flangeThickness starting flangeThickness along normal, an optional
        /// thin Flange0 outline, and always the plate. ductWidth lies along vector, ductHeight
        /// across it.
        /// </summary>
        private static Primitives.Primitives CreateRect(bool skipFlangeW, short penColor, short penPattern, short penWidth, short hatchStyle,
                                    double ductWidth, double ductHeight, double flangeThickness, double flangeDepth, double flangeHeight,
                                    Point center, Point normal, Point vector, FlangeTypeFlag flangeType, params double[] ductSplit)
        {
            Primitives.Primitives primes = new Primitives.Primitives();
            Primitives.Cube cube;

            // When depth does not exceed thickness, only the plate at the end is built.
            if (flangeDepth > flangeThickness)
            {
                if (!skipFlangeW)
                {
                    // Each split entry gets one collar, flangeThickness wider than its split and
                    // twice flangeThickness taller than ductHeight. An array with more than one
                    // entry that is neither two nor three long adds no collar.
                    if (ductSplit != null && ductSplit.Length > 1 && flangeType != FlangeTypeFlag.Flange0)
                    {
                        if (ductSplit.Length == 2)
                        {
                            Primitives.Cube cube1 = new Primitives.Cube();
                            cube1.Depth = flangeDepth - flangeThickness;
                            // A zero thickness hides the collar's upper face, since the collar
                            // then starts at the plate position itself.
                            cube1.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                            cube1.HL_NoneCrossLineMeshInEntity = true;
                            {
                                Point cecPnt1 = normal * flangeThickness;
                                Point cecPnt2 = center + cecPnt1;
                                SetShape(primes, cube1, "Cube1", penColor, penPattern, penWidth,
                                         cecPnt2, normal, vector);
                                // The first split is aligned to the -vector edge. With ductWidth
                                // 600 and splits [200, 400], cube1's centre moves by 100 - 300 =
                                // -200, covering -300 to -100.
                                double tempDouble = ductWidth * 0.5;
                                Point temppnt = vector * (ductSplit[0] * 0.5 - tempDouble);
                                cube1.ShapeOfLower.Center += temppnt;
                                cube1.ShapeOfLower.Width = ductSplit[0] + flangeThickness;
                                double tempD2 = flangeThickness * 2.0 + ductHeight;
                                cube1.ShapeOfLower.Height = tempD2;
                            }

                            Primitives.Cube cube2 = new Primitives.Cube();
                            cube2.Depth = flangeDepth - flangeThickness;
                            cube2.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                            cube2.HL_NoneCrossLineMeshInEntity = true;
                            {
                                Point cecPnt21 = normal * flangeThickness;
                                Point cecPnt22 = center + cecPnt21;
                                SetShape(primes, cube2, "Cube2", penColor, penPattern, penWidth,
                                         cecPnt22, normal, vector);
                                // The second split is aligned to the +vector edge. With the same
                                // numbers, cube2's centre moves by 300 - 200 = 100, covering -100
                                // to 300, so the two segments meet at -100.
                                double tempDouble2 = ductWidth * 0.5;
                                Point temppnt2 = vector * (tempDouble2 - ductSplit[1] * 0.5);
                                cube2.ShapeOfLower.Center += temppnt2;
                                cube2.ShapeOfLower.Width = ductSplit[1] + flangeThickness;
                                double td = flangeThickness * 2.0 + ductHeight;
                                cube2.ShapeOfLower.Height = td;
                            }
                        }
                        else if (ductSplit.Length == 3)
                        {
                            Primitives.Cube cube1 = new Primitives.Cube();
                            cube1.Depth = flangeDepth - flangeThickness;
                            cube1.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                            cube1.HL_NoneCrossLineMeshInEntity = true;
                            {
                                Point cecPnt = normal * flangeThickness;
                                Point cecPnt1 = center + cecPnt;
                                SetShape(primes, cube1, "Cube1", penColor, penPattern, penWidth,
                                         cecPnt1, normal, vector);
                                double tempDouble = ductWidth * 0.5;
                                Point temppnt = vector * (ductSplit[0] * 0.5 - tempDouble);
                                cube1.ShapeOfLower.Center += temppnt;
                                cube1.ShapeOfLower.Width = ductSplit[0] + flangeThickness;
                                double tempD2 = flangeThickness * 2.0 + ductHeight;
                                cube1.ShapeOfLower.Height = tempD2;
                            }
                            Primitives.Cube cube2 = new Primitives.Cube();
                            cube2.Depth = flangeDepth - flangeThickness;
                            cube2.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                            cube2.HL_NoneCrossLineMeshInEntity = true;
                            {
                                Point cecPnt2 = normal * flangeThickness;
                                Point cecPnt21 = center + cecPnt2;
                                SetShape(primes, cube2, "Cube2", penColor, penPattern, penWidth,
                                         cecPnt21, normal, vector);
                                double tempDouble2 = ductWidth * 0.5;
                                // The middle split starts where the first ends. For ductWidth 600
                                // and splits [200, 200, 200], the three centres are -200, 200 -
                                // 300 + 100 = 0 and 300 - 100 = 200.
                                Point temppnt2 = vector * (ductSplit[0] - tempDouble2 + (ductSplit[1] * 0.5));
                                cube2.ShapeOfLower.Center += temppnt2;
                                cube2.ShapeOfLower.Width = ductSplit[1] + flangeThickness;
                                double tempD2 = flangeThickness * 2.0 + ductHeight;
                                cube2.ShapeOfLower.Height = tempD2;
                            }
                            Primitives.Cube cube3 = new Primitives.Cube();
                            cube3.Depth = flangeDepth - flangeThickness;
                            cube3.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                            cube3.HL_NoneCrossLineMeshInEntity = true;
                            {
                                Point cecPnt3 = normal * flangeThickness;
                                Point cecPnt31 = center + cecPnt3;
                                SetShape(primes, cube3, "Cube3", penColor, penPattern, penWidth,
                                         cecPnt31, normal, vector);
                                double tempDouble3 = ductWidth * 0.5;
                                Point temppnt3 = vector * (tempDouble3 - ductSplit[2] * 0.5);
                                cube3.ShapeOfLower.Center += temppnt3;
                                cube3.ShapeOfLower.Width = ductSplit[2] + flangeThickness;
                                double td3 = flangeThickness * 2.0 + ductHeight;
                                cube3.ShapeOfLower.Height = td3;
                            }
                        }
                    }
                    else
                    {
                        // Without splits, one collar covers the whole section plus flangeThickness
                        // on every side; 500 by 300 with thickness 2 gives 504 by 304. Only this
                        // collar takes the hatch style, and not for Flange0.
                        cube = new Primitives.Cube();
                        cube.Depth = flangeDepth - flangeThickness;
                        double tempDouble = flangeThickness * 2.0;
                        cube.ShapeOfLower.Width = tempDouble + ductWidth;
                        cube.ShapeOfLower.Height = tempDouble + ductHeight;
                        cube.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                        cube.HL_NoneCrossLineMeshInEntity = true;
                        if (flangeType != FlangeTypeFlag.Flange0)
                            cube.HatchStyle = hatchStyle;
                        {
                            Point cecPnt = normal * flangeThickness;
                            Point cecPnt1 = center + cecPnt;
                            SetShape(primes, cube, "Cube", penColor, penPattern, penWidth,
                                     cecPnt1, normal, vector);
                        }
                    }
                }
                // For Flange0 with a non-zero height, a thin outline of the bare duct size is
                // added at flangeDepth along normal. Its pen width is set to 1 after SetShape so
                // that it overrides the caller's width.
                if (flangeType == FlangeTypeFlag.Flange0 && !Calc.IsNearZero(flangeHeight))
                {
                    Primitives.Rectangle rectangle = new Primitives.Rectangle();
                    rectangle.Shape.Width = ductWidth;
                    rectangle.Shape.Height = ductHeight;
                    rectangle.HL_NoneHideMeshInEntity = true;
                    rectangle.HL_NoneCrossLineMeshInEntity = true;
                    {
                        Point cecPnt = normal * flangeDepth;
                        Point cecPnt1 = center + cecPnt;
                        SetShape(primes, rectangle, "ThinRectangle", penColor, penPattern, penWidth,
                                 cecPnt1, normal, vector);

                        rectangle.PenWidth = 1;
                    }
                }
            }

            // The plate is always built: it is flangeThickness deep at center and extends
            // flangeHeight beyond each side, so ductWidth 500 with height 25 gives 550.
            cube = new Primitives.Cube();
            cube.Depth = flangeThickness;
            double val = flangeHeight * 2.0;
            cube.ShapeOfLower.Width = val + ductWidth;
            cube.ShapeOfLower.Height = val + ductHeight;
            cube.HL_NoneCrossLineMeshInEntity = true;
            SetShape(primes, cube, "Rectangle", penColor, penPattern, penWidth, center, normal, vector);

            return primes;
        }


        /// <summary>
        /// Round counterpart of CreateRect with the same collar, thin-outline and plate layout,
        /// using radii. The collar radius is half the diameter plus flangeThickness, the thin
        /// circle adds ductFlangeCircleAddRadius, and the plate adds flangeHeight.
        /// </summary>
        private static Primitives.Primitives CreateCircle(bool skipFlangeW, short penColor, short penPattern, short penWidth, short hatchStyle,
                                      double ductDiameter, double ductFlangeCircleAddRadius, double flangeThickness, double flangeDepth, double flangeHeight,
                                      Point center, Point normal, Point vector, FlangeTypeFlag flangeType)
        {
            Primitives.Cylinder cylinder;
            Primitives.Circle circle;
            Primitives.Primitives primes = new Primitives.Primitives();

            if (flangeDepth > flangeThickness)
            {
                if (!skipFlangeW)
                {
                    cylinder = new Primitives.Cylinder();
                    cylinder.Depth = flangeDepth - flangeThickness;
                    cylinder.ShapeOfLower.Radius = ductDiameter * 0.5 + flangeThickness;
                    cylinder.HideShapeOfUpper = (flangeThickness == 0.0) ? true : false;
                    cylinder.HL_NoneCrossLineMeshInEntity = true;
                    {
                        Point cecPnt = normal * flangeThickness;
                        Point cecPnt1 = center + cecPnt;
                        SetShape(primes, cylinder, "Cylinder", penColor, penPattern, penWidth,
                                 cecPnt1, normal, vector);
                    }
                }
                if (flangeType == FlangeTypeFlag.Flange0 && !Calc.IsNearZero(flangeHeight))
                {
                    circle = new Primitives.Circle();
                    circle.Shape.Radius = ductDiameter * 0.5 + ductFlangeCircleAddRadius;
                    circle.HL_NoneHideMeshInEntity = true;
                    circle.HL_NoneCrossLineMeshInEntity = true;
                    {
                        Point cecPnt = normal * flangeDepth;
                        Point cecPnt1 = center + cecPnt;
                        SetShape(primes, circle, "ThinCircle", penColor, penPattern, penWidth,
                                 cecPnt1, normal, vector);

                        circle.PenWidth = 1;
                    }
                }
            }
            cylinder = new Primitives.Cylinder();
            cylinder.Depth = flangeThickness;
            // A diameter of 200 with flange height 25 gives a plate radius of 125.
            cylinder.ShapeOfLower.Radius = ductDiameter * 0.5 + flangeHeight;
            cylinder.HL_NoneCrossLineMeshInEntity = true;
            SetShape(primes, cylinder, "Circle", penColor, penPattern, penWidth, center, normal, vector);

            return primes;
        }


        /// <summary>
        /// Decides whether the section mark is built at this chain end and whether its lines are
        /// treated as hidden. Only ends whose direction IsParallel to the view's Z axis, mapped
        /// back into model space, qualify, and only when IsParallel leaves its ref flag false. A
        /// connected end is always marked, as hidden.
        /// </summary>
        private static bool IsCreateSectionMark(FacilityEntity fEntity, ChainedItem chain, IDrawingSurface drawingSurface,
                                                ref bool isEntitiesHidden)
        {
            bool result;

            isEntitiesHidden = false;

            result = false;
            if ((chain.Vector.IsParallel((Point.ZVector * drawingSurface.TransformReverseMatrix), ref result)) && !result)
            {
                if (chain.ConnectEnd)
                {
                    isEntitiesHidden = true;
                    return true;
                }

                // The walk starts from the entity's container node, moves to the node on the side
                // of port chain.No, and then steps through straight or branching nodes away from
                // the previous one. nodes records every visited node, so reaching one again ends
                // the walk.
                var database = fEntity.Database;

                ContainerNode prev = null;
                ContainerNode curr = fEntity.GetContainerNode();
                // Without a container node the loop is skipped, and the method returns true with
                // isEntitiesHidden false.
                if (curr != null)
                {
                    prev = curr;
                    curr = curr.GetNodeOfPortNoSide(chain.No);
                }

                List<bool> result2 = new List<bool>();

                List<ContainerNode> nodes = new List<ContainerNode>();
                nodes.Add(prev);

                bool fg = false;

                if (curr != null)
                {
                    while (prev != null && !nodes.Contains(curr))
                    {
                        nodes.Add(curr);

                        // The first drawn Duct on the route decides the answer. If no hidden duct
                        // was passed yet, that duct shows its section mark, and it has no port 1
                        // or its port 1 fully overlaps this chain by the size table, no mark is
                        // drawn here. Otherwise the mark is drawn as visible.
                        if (curr.ID != 0 && curr.Movement.IsRoute())
                        {
                            Facility.Duct duct = database.FindEntity(curr.ID) as Facility.Duct;

                            if (duct != null)
                            {
                                if (duct.IsDraw(drawingSurface))
                                {
                                    if (!fg && duct.get_ShowSectionMark(drawingSurface.BaseViewportID))
                                    {
                                        if ((duct.get_ChainedItem(1) == null) || duct.get_ChainedItem(1).IsLapOver_Full(chain, Size.GetSizeTable(database.DocumentSettings)))
                                            return false;
                                    }
                                    isEntitiesHidden = false;
                                    return true;
                                }
                                else
                                {
                                    // A duct that is not drawn makes later results hidden through
                                    // fg, unless a drawn non-route entity was already recorded,
                                    // which ends the walk.
                                    if (result2.Contains(true))
                                        break;

                                    isEntitiesHidden = true;
                                    fg = true;
                                }
                            }
                        }
                        else
                        {
                            ContainerNode node = null;

                            // A non-route wedge node with ID 0 stands for its parent route node's
                            // entity. Each entity found has its drawn state recorded in result2,
                            // and a drawn one met after a hidden duct returns visible at once.
                            if (curr.ID == 0 && curr.IsWedgeNode())
                            {
                                node = curr.GetWedgeParentRouteNode();
                            }
                            else
                            {
                                node = curr;
                            }

                            DbEntity entity = database.FindEntity(node.ID);
                            if (entity != null)
                            {
                                bool isDraw = entity.IsDraw(drawingSurface);

                                if (isDraw && fg)
                                {
                                    isEntitiesHidden = false;
                                    return true;

                                }
                                result2.Add(isDraw);
                            }
                        }

                        // The next node is chosen relative to prev, so prev must move forward
                        // together with curr; a null next ends the walk.
                        ContainerNode next = curr.GetStraightNodeWithBranchingNodeOfOtherNodeSide(prev);
                        prev = curr;
                        curr = next;

                        if (next == null)
                            break;
                    }
                }

                // After the walk, the recorded entities decide: the mark is hidden only if none of
                // them was drawn. With none recorded, the flag keeps its last value; for example,
                // a walk that meets one hidden duct and then ends returns true with hidden set.
                if (result2.Count > 0)
                    isEntitiesHidden = (!result2.Contains(true)) ? true : false;

                return true;
            }
            return false;
        }
    }
}
