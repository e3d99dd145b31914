/*
 * Appends the faces of a fire-resistant coating to the shape of the given mesh, naming every face
 * by vertex indices into that mesh. The indices come in blocks of twelve. Blocks 0, 12, 24 and 36
 * belong to the main section, blocks 48 to 95 to the right haunch (the suffix 2 lengths and
 * haunch2), and blocks 96 to 143 to the left haunch (the suffix 1 lengths and haunch1). The
 * createHShape flag chooses between strip faces and a fill made of single quads. The haunch flags,
 * haunch styles and straight lengths then pick which faces are added and which edge flags they
 * carry. The last group of faces, chosen only by the haunch flags, is added on every call.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Mesh = ValleLia.Math.Mesh;

namespace ValleLia.Entities.Architecture
{
    public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
        IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt,IRoute,IRouteInfomation,
        IFrameRoute,IFrameArcRoute,IBaseFloorName , IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance,
        IFireCompartmentArchitecture
    { 
        /// <summary>
        /// Creates the faces covered by the fire-resistant coating.
        /// 耐火被覆する面を作成する。
        /// </summary>
        /// <param name="shapeHMesh"></param>
        /// <param name="createHShape"></param>
        /// <param name="containsRightHaunch"></param>
        /// <param name="containsLeftHaunch"></param>
        /// <param name="isLevel"></param>
        /// <param name="isHiddenEntity"></param>
        public void CreateResistCoverFace(ValleLia.Primitives.Mesh shapeHMesh, bool createHShape,
                                                    bool containsRightHaunch, bool containsLeftHaunch,
                                                    bool isLevel, bool isHiddenEntity)
        {
  

            // True only when the suffix 1 level-haunch length and straight length are both zero or
            // negative. For example, LevelHaunchLength1 = 0 and HaunchStraightLength1 = 150 give
            // false, so the fill code below takes the two-quad form for blocks 24 and 36 instead
            // of the six-face form. Suffix 1 goes with the left-haunch indices 96 to 143.
            bool noTakaHaunch1 = LevelHaunchLength1 <= 0.0 && HaunchStraightLength1 <= 0.0;
            // The same test for the suffix 2 lengths, which go with the right-haunch indices 48 to
            // 95. It chooses the six-face or two-quad fill for blocks 0 and 12. It also sets the
            // flags of two right-haunch triangles further down.
            bool noTakaHaunch2 = LevelHaunchLength2 <= 0.0 && HaunchStraightLength2 <= 0.0;


            // When true, the section is built from strip faces that each take two block starts and
            // a count of 12. When false, the else branch fills the ends with single AddFace quads
            // and triangles. The side faces after this if/else are added in both cases.
            if (createHShape) { 
      
                // Added in every strip case before the haunch tests. It pairs blocks 0 and 12 over
                // 12 indices. Its five flags differ from the top strip at 45 only in which slots
                // are curved.
                shapeHMesh.Shape.AddStripFace(12, 0, 12,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                // Pairs blocks 24 and 36, the counterpart of the strip at 39 shifted by 24
                // indices. It is also added whatever haunches are present.
                shapeHMesh.Shape.AddStripFace(24, 36, 12,  //top
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                // Four haunch combinations follow: both, right only, left only and none. Each one
                // joins block 0 to block 24 by a different chain of strips. With a right haunch
                // the chain runs through blocks 48 and 72, and with a left haunch through blocks
                // 96 and 120.
                if(containsRightHaunch)
                {
                    // Both haunches present. The chain is 0 → 48 → 72 → 120 → 96 → 24, so the
                    // strips added here link all six block starts.
                    if (containsLeftHaunch)
                    {

                        // The first link of the chain, from main block 0 into the first
                        // right-haunch block 48.
                        shapeHMesh.Shape.AddStripFace(0,  48, 12,    //bottom
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Only the first flag of the next strip depends on this length. With no
                        // straight length the slot gets the straight flag. With any positive
                        // straight length it gets the curved flag, as in the else branch.
                        if (this.HaunchStraightLength2 <= 0)
                        {
                            // Zero or negative straight length: the slot order is straight,
                            // curved, straight, straight, straight.
                            shapeHMesh.Shape.AddStripFace(48, 72, 12,     //right haunch
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        else
                        {
                            // Positive straight length: the first two slots both carry the curved
                            // flag.
                            shapeHMesh.Shape.AddStripFace(48, 72, 12,     //right haunch
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Links left-haunch block 96 to main block 24, ending the chain on the
                        // left side.
                        shapeHMesh.Shape.AddStripFace(96, 24, 12, //left haunch
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Mirrors the test at 62 for the left side. The suffix 1 straight length
                        // sets the second flag of the 120→96 strip.
                        if (this.HaunchStraightLength1 <= 0)
                        {
                            // No left straight length: only the first slot is curved.
                            shapeHMesh.Shape.AddStripFace(120, 96, 12,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        else
                        {
                            // A positive left straight length makes the second slot curved as
                            // well.
                            shapeHMesh.Shape.AddStripFace(120, 96, 12,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                        }
                        // The middle link of the chain. It joins the second right-haunch block 72
                        // to the second left-haunch block 120, so that the two haunches meet
                        // across the beam.
                        shapeHMesh.Shape.AddStripFace(72, 120, 12,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    else
                    {
                        // Right haunch only. The chain 0 → 48 → 72 → 24 begins with the same strip
                        // as in the two-haunch case.
                        shapeHMesh.Shape.AddStripFace(0, 48, 12,    //bottom
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Same straight-length test and the same two flag patterns as at 62,
                        // because the right haunch is built the same way whether or not a left one
                        // exists.
                        if (this.HaunchStraightLength2 <= 0)
                        {
                            // Straight right haunch: first slot straight, second curved.
                            shapeHMesh.Shape.AddStripFace(48, 72, 12,    //right haunch
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        else
                        {
                            // Right haunch with a straight length: the first two slots are curved.
                            shapeHMesh.Shape.AddStripFace(48, 72, 12,     //right haunch
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Closes the right-only chain by going from block 72 straight back to main
                        // block 24, with no left-haunch blocks in between.
                        shapeHMesh.Shape.AddStripFace(
                                                        72, 24, 12,     //right haunch
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                }
                else if(containsLeftHaunch)
                {
                    // Left haunch only. The chain is 0 → 120 → 96 → 24. This strip links left
                    // block 96 to main block 24, as in the two-haunch case.
                    shapeHMesh.Shape.AddStripFace(96, 24, 12,      //side: left
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // The same suffix 1 test as at 86, setting the second flag of the 120→96
                    // strip.
                    if (this.HaunchStraightLength1 <= 0)
                    {
                        // No left straight length: only the first slot is curved.
                        shapeHMesh.Shape.AddStripFace(120, 96, 12,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    }
                    else
                    {
                        // With a left straight length the first two slots are curved.
                        shapeHMesh.Shape.AddStripFace(120, 96, 12,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    // Opens the left-only chain by linking main block 0 directly to left block
                    // 120, since there are no right-haunch blocks to pass through.
                    shapeHMesh.Shape.AddStripFace(0, 120, 12,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }
                else
                {
                    // No haunch. One strip links main block 0 to block 24 directly, and all five
                    // slots carry the straight flag.
                    shapeHMesh.Shape.AddStripFace(0, 24, 12, //side
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }
            } else { // fill
                // Fill branch. It first closes the faces around blocks 0 and 12. With no suffix 2
                // haunch lengths it uses six faces with curved edges. Otherwise it uses the two
                // larger quads in the else branch. The quad at 239 is added in both cases.
                if (noTakaHaunch2)
                {
                    // Repeats index 0 as first and last, so only three distinct corners (0, 12,
                    // 13) are used, which makes this a triangle.
                    shapeHMesh.Shape.AddFace(0, 12, 13, 0,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // A quad between corners 0, 13, 16 and 4, with the curved flag in the first
                    // and third slots.
                    shapeHMesh.Shape.AddFace(0, 13, 16, 4,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Continues from corners 4 and 16 to 17 and 5, with the same alternating
                    // curved/straight flags as the face before.
                    shapeHMesh.Shape.AddFace(4, 16, 17, 5,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Index 11 appears twice, so this face uses three corners: 23, 11 and 22.
                    shapeHMesh.Shape.AddFace(23, 11, 22, 11,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // A quad from 11 and 22 to 7 and 19. The flags alternate straight and curved.
                    shapeHMesh.Shape.AddFace(11, 7, 19, 22,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Ends at corners 6 and 18. Together with the face at 239 this links the two
                    // halves of the fill.
                    shapeHMesh.Shape.AddFace(7, 6, 18, 19,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                }
                else
                {
                    // With a suffix 2 length present, one quad over 5, 0, 12 and 17 replaces the
                    // three faces at 195 to 205. Only its last slot is curved.
                    shapeHMesh.Shape.AddFace(5, 0, 12, 17,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Replaces the three faces at 210 to 220 with one quad over 18, 23, 11 and 6.
                    // Again only the last slot is curved.
                    shapeHMesh.Shape.AddFace(18, 23, 11, 6,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                }
                // Added for both noTakaHaunch2 outcomes. It spans corners 5, 17, 18 and 6, which
                // both alternatives above share.
                shapeHMesh.Shape.AddFace(5, 17, 18, 6,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                // Repeats the fill of blocks 0 and 12 for blocks 24 and 36, with every index
                // shifted by 24. For example, triangle 0, 12, 13 becomes 24, 36, 37. The suffix 1
                // test chooses between the six-face and two-quad forms.
                if (noTakaHaunch1)
                {
                    // The repeated 36 leaves three distinct corners, 36, 24 and 37, the shifted
                    // twin of the triangle at 195.
                    shapeHMesh.Shape.AddFace(36, 24, 37, 36, //36 instead of 37
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Shifted twin of the quad at 200, with 0, 13, 16, 4 becoming 24, 37, 40, 28.
                    shapeHMesh.Shape.AddFace(24, 28, 40, 37,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Continues from 28 and 40 to 29 and 41.
                    shapeHMesh.Shape.AddFace(40, 28, 29, 41,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // The repeated 35 gives a triangle over 35, 47 and 46.
                    shapeHMesh.Shape.AddFace(35, 47, 46, 35,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Quad from 35 and 46 to 43 and 31, with curved flags in the first and third
                    // slots.
                    shapeHMesh.Shape.AddFace(35, 46, 43, 31,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Ends on 30 and 42, which the quad at 290 shares.
                    shapeHMesh.Shape.AddFace(31, 43, 42, 30,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                               Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }
                else
                {
                    // Two-quad form for the upper blocks when a suffix 1 length exists. Only the
                    // last slot is curved.
                    shapeHMesh.Shape.AddFace(30, 35, 47, 42,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Second quad of that form, over 41, 36, 24 and 29.
                    shapeHMesh.Shape.AddFace(41, 36, 24, 29,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                }
                // Added for both outcomes. It uses the corners of the face at 239 shifted by 24
                // (29, 41, 42, 30), listed in reverse order.
                shapeHMesh.Shape.AddFace(30, 42, 41, 29,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                // The region below adds the faces that join the lower blocks 0 and 12 to the upper
                // blocks 24 and 36. Which faces those are depends on which haunch blocks sit
                // between them. The four branches cover none, both, right only and, in the final
                // else, left only.
                if (!containsRightHaunch && !containsLeftHaunch)
                {
                    // No haunch. Five quads with all-straight flags join the lower and upper
                    // blocks directly. This one links corners 0 and 5 to 24 and 29.
                    shapeHMesh.Shape.AddFace(29, 24, 0, 5,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Links 5 and 6 to 29 and 30, continuing around the section from the quad
                    // before.
                    shapeHMesh.Shape.AddFace(30, 29, 5, 6,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Links 6 and 11 to 30 and 35.
                    shapeHMesh.Shape.AddFace(6, 11, 35, 30,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Links the block 12 corners 12 and 17 to the block 36 corners 36 and 41.
                    shapeHMesh.Shape.AddFace(17, 12, 36, 41,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Links 18 and 23 to 42 and 47, completing the direct joins.
                    shapeHMesh.Shape.AddFace(42, 47, 23, 18,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

#region faces depending on the haunch combination. 腕木の組合せ毎の面。

                } else if(containsRightHaunch && containsLeftHaunch) {
                    // Both haunches. The main blocks are joined through the haunch blocks instead.
                    // This quad connects left block 120 to right block 72.
                    shapeHMesh.Shape.AddFace(124, 120, 72, 76, //left side
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Connects right corners 79 and 83 to left corners 127 and 131.
                    shapeHMesh.Shape.AddFace(79, 83, 131, 127, 
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);

                    // Four style combinations of the two haunch quads. The indices are the same in
                    // every case and only the flags change. Both level gives all straight. Only
                    // the right one level puts a curved slot in the third place of the first quad
                    // and the first place of the second. Only the left one level swaps those
                    // places. Neither level gives all curved.
                    if ((haunch2.style == HaunchStyle.LevelHaunch) && (haunch1.style == HaunchStyle.LevelHaunch))
                    {

                        // Both level: all four slots straight on both quads.
                        shapeHMesh.Shape.AddFace(88, 85, 133, 136, //right haunch
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        shapeHMesh.Shape.AddFace(139, 142, 94, 91,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    else if (haunch2.style == HaunchStyle.LevelHaunch)
                    {
                        // Right level only: third slot curved on this quad.
                        shapeHMesh.Shape.AddFace(88, 85, 133, 136, //right haunch
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // First slot curved on the 139 quad.
                        shapeHMesh.Shape.AddFace(139, 142, 94, 91,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    else if (haunch1.style == HaunchStyle.LevelHaunch) //left has level haunch. 左が高架腕木
                    {
                        // Left level only: the curved slot moves to first place on this quad.
                        shapeHMesh.Shape.AddFace(88, 85, 133, 136, //right haunch
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // And to third place on the 139 quad.
                        shapeHMesh.Shape.AddFace(139, 142, 94, 91,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    else
                    {
                        // Neither haunch is level, so every slot on both quads is curved.
                        shapeHMesh.Shape.AddFace(88, 85, 133, 136, //right haunch
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                        // The second quad likewise has all four slots curved.
                        shapeHMesh.Shape.AddFace(139, 142, 94, 91,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    }
                    // A short strip with count 4 from block 76 to block 124, added for every style
                    // combination.
                    shapeHMesh.Shape.AddStripFace(76, 124, 4, //left side
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);


                }
                else if(containsRightHaunch && !containsLeftHaunch) {
                    // Right haunch only. Faces join main block 24 to right block 72 and link the
                    // block 36 corners to the right haunch. This quad spans 29, 24, 76 and 77.
                    shapeHMesh.Shape.AddFace(29, 24, 76, 77, //left bottom
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Index 24 is repeated, so this is a triangle over 24, 72 and 76.
                    shapeHMesh.Shape.AddFace(24, 72, 76, 24,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Joins corners 35 and 30 to right-haunch corners 78 and 79.
                    shapeHMesh.Shape.AddFace(35, 30, 78, 79, //left top
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // The repeated 35 gives a triangle over 35, 79 and 83.
                    shapeHMesh.Shape.AddFace(35, 79, 83, 35,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Joins right corners 88 and 85 to upper corners 37 and 40, with all flags
                    // straight.
                    shapeHMesh.Shape.AddFace(88, 85, 37, 40,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    // Joins 43 and 47 to right corners 94 and 91.
                    shapeHMesh.Shape.AddFace(43, 47, 94, 91,  //right lower side
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    // Closes the side between 77, 78, 30 and 29.
                    shapeHMesh.Shape.AddFace(77, 78, 30, 29, //left side edge
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                } else
                { 
                    // Left haunch only, the remaining combination. The left-haunch corners 120 to
                    // 143 take the place of the right-haunch corners above. This quad joins main 0
                    // and 5 to 125 and 124.
                    shapeHMesh.Shape.AddFace(0, 5, 125, 124, //left side
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // The repeated 0 gives a triangle over 0, 124 and 120.
                    shapeHMesh.Shape.AddFace(0, 124, 120, 0,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Joins 6 and 11 to left corners 127 and 126.
                    shapeHMesh.Shape.AddFace( 6, 11, 127, 126, //left bottom
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Index 11 is repeated, giving a triangle over 11, 131 and 127.
                    shapeHMesh.Shape.AddFace(11, 131, 127, 11,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Joins main 16 and 12 to left corners 133 and 136, with all flags straight.
                    shapeHMesh.Shape.AddFace(16, 12, 133, 136,   //right hunch side edge
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Joins left corners 139 and 142 to main 23 and 19.
                    shapeHMesh.Shape.AddFace(139, 142, 23, 19, //right haunch.
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Side quad from 5 and 6 to 126 and 125.
                    shapeHMesh.Shape.AddFace(5, 6, 126, 125, //side
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                }
                #endregion
                // Faces of the right haunch itself. They are added after the combination faces
                // whenever there is a right haunch, alone or together with a left one. The haunch2
                // style decides whether they carry curved flags.
                if (containsRightHaunch) {

                    // A level haunch2 gives all-straight flags on the five faces below. Any other
                    // style puts curved flags in fixed slots, as in the else branch.
                    if (haunch2.style == HaunchStyle.LevelHaunch) //right has level haunch. 右が高架腕木
                    {
                        // Joins right corners 53 and 48 to main 0 and 5.
                        shapeHMesh.Shape.AddFace(53, 48, 0, 5, //right top
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins main 6 and 11 to right corners 59 and 54.
                        shapeHMesh.Shape.AddFace(  6, 11, 59, 54, //right side
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins main 16 and 12 to right corners 60 and 64.
                        shapeHMesh.Shape.AddFace(16, 12, 60, 64, //left side
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins right corners 67 and 71 to main 23 and 19.
                        shapeHMesh.Shape.AddFace(67, 71, 23, 19, //left bottom
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // A four-count strip from 52 to 76 with all-straight flags.
                        shapeHMesh.Shape.AddStripFace(52, 76, 4,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
 
                    }
                    else
                    {
                        // Non-level style: the first slot of this quad is curved.
                        shapeHMesh.Shape.AddFace(53, 48, 0, 5, //right top
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The third slot is curved.
                        shapeHMesh.Shape.AddFace(6, 11, 59, 54, //right side
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The third slot is curved here as well.
                        shapeHMesh.Shape.AddFace(16, 12, 60, 64, //left side
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The first slot is curved.
                        shapeHMesh.Shape.AddFace(67, 71, 23, 19, //left bottom
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Four of the five strip slots are curved, all but the fourth.
                        shapeHMesh.Shape.AddStripFace(52, 76, 4,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    }

                    // These triangles are skipped only when isLevel and isHiddenEntity are both
                    // true. For example, isLevel true with isHiddenEntity false still adds them.
                    // Each face below repeats its first index as its last, so it has three
                    // corners.
                    if(!(isLevel && isHiddenEntity))
                    {
                        // Triangle over 72, 48 and 52.
                        shapeHMesh.Shape.AddFace(  72,48, 52, 72,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                        // No suffix 2 lengths give straight flags in the first and last slots. Any
                        // length makes the first slot curved too.
                        if (noTakaHaunch2)
                        {
                            // Triangle 72, 52, 76 with curved slots two and three.
                            shapeHMesh.Shape.AddFace(72, 52, 76, 72,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                        }
                        else
                        {
                            // Triangle with curved slots one to three.
                            shapeHMesh.Shape.AddFace(72, 52, 76, 72,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Triangle 83, 55, 59. Its flags do not depend on the lengths.
                        shapeHMesh.Shape.AddFace(83,55, 59, 83,
                                                  Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                  Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                  Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                  Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The same length test as at 552, here only changing the third slot.
                        if (noTakaHaunch2)
                        {
                            // Curved slots one and two.
                            shapeHMesh.Shape.AddFace(  83, 79, 55, 83,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        else
                        {
                            // Curved slots one to three.
                            shapeHMesh.Shape.AddFace(83, 79, 55, 83,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Triangle 85, 64, 61.
                        shapeHMesh.Shape.AddFace(  85, 64, 61, 85,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 85, 88, 64 with curved slots one to three.
                        shapeHMesh.Shape.AddFace(  85, 88, 64, 85,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 94, 70, 67 with curved slots two and three.
                        shapeHMesh.Shape.AddFace(  94,70, 67, 94,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 94, 67, 91.
                        shapeHMesh.Shape.AddFace(  94,67, 91, 94,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                      Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    }
                    // Added whatever the isLevel and isHiddenEntity values are. It joins main 5
                    // and 6 to right corners 54 and 53.
                    shapeHMesh.Shape.AddFace(5, 6, 54, 53, //side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }

                // Left haunch faces, mirroring the right-haunch block above. Right-haunch indices
                // move up by 48 and main blocks 0 and 12 become 24 and 36. For example, 53, 48, 0,
                // 5 becomes 29, 24, 96, 101 with the order rearranged.
                if (containsLeftHaunch)
                {
                    // A level haunch1 gives all-straight flags. Any other style curves fixed
                    // slots, as in the else branch.
                    if (haunch1.style == HaunchStyle.LevelHaunch) //left has level haunch. 左が高架腕木
                    {
                        // Joins main 29 and 24 to left corners 96 and 101.
                        shapeHMesh.Shape.AddFace(29,24, 96, 101, //left top
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins left 102 and 107 to main 35 and 30.
                        shapeHMesh.Shape.AddFace(102, 107, 35, 30, //right
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins left 112 and 108 to main 36 and 40.
                        shapeHMesh.Shape.AddFace(112, 108, 36, 40, //bottom
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Joins main 43 and 46 to left 118 and 115.
                        shapeHMesh.Shape.AddFace( 43, 46,118, 115, //left side
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
 
                        // A four-count strip from 124 to 100, all straight.
                        shapeHMesh.Shape.AddStripFace(124, 100, 4,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
 
                    }
                    else
                    { 
                        // Non-level style: the third slot is curved.
                        shapeHMesh.Shape.AddFace(29, 24, 96, 101, //left top
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The first slot is curved.
                        shapeHMesh.Shape.AddFace(102, 107, 35, 30, //right
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The first slot is curved.
                        shapeHMesh.Shape.AddFace(112, 108, 36, 40, //bottom
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The third slot is curved.
                        shapeHMesh.Shape.AddFace(43, 46,118, 115, //left side
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // All strip slots but the fourth are curved.
                        shapeHMesh.Shape.AddStripFace(124, 100, 4,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    }
                    // The same rule as at 544. These triangles are left out only when isLevel and
                    // isHiddenEntity are both true.
                    if (!(isLevel && isHiddenEntity))
                    {
                        // Triangle 120, 100, 96, twin of the one at 546 shifted by 48.
                        shapeHMesh.Shape.AddFace(120, 100, 96, 120,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // No suffix 1 lengths give curved first and second slots. Any length adds
                        // the third.
                        if (noTakaHaunch1)
                        {
                            shapeHMesh.Shape.AddFace(120, 124, 100, 120,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                        }
                        else
                        {
                            // Curved slots one to three.
                            shapeHMesh.Shape.AddFace(120,124, 100, 120,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Triangle 131, 107, 103.
                        shapeHMesh.Shape.AddFace(131, 107, 103,  131,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // The same suffix 1 test, changing only the first slot of the next
                        // triangle.
                        if (noTakaHaunch1)
                        {
                            // First slot straight.
                            shapeHMesh.Shape.AddFace(131, 103, 127, 131,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
 
                        }
                        else
                        {
                            // First slot curved.
                            shapeHMesh.Shape.AddFace(131, 103, 127, 131,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                        Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        }
                        // Triangle 133, 109, 112.
                        shapeHMesh.Shape.AddFace(133, 109,112,  133,
                                                   Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                   Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                   Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                   Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 133, 112, 136 with curved slots one to three.
                        shapeHMesh.Shape.AddFace(133, 112, 136, 133,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 142, 115, 118.
                        shapeHMesh.Shape.AddFace(142, 115,118, 142,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                        // Triangle 142, 139, 115 with curved slots one to three.
                        shapeHMesh.Shape.AddFace(142, 139, 115, 142,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                    Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                    }
                    // Added whatever the isLevel and isHiddenEntity values are. It joins main 30
                    // and 29 to left 101 and 102.
                    shapeHMesh.Shape.AddFace(30, 29, 101, 102, 
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }
            }

            // Runs after both the strip and the fill branch. Two chains of quads link the main
            // blocks through whichever haunch blocks exist. One chain starts at corners 12 and 0.
            // The other, made of the last index of each block, starts at 11 and 23.
            if (containsRightHaunch)
            {
                // Both haunches. Each chain passes 0/12 → 48/60 → 72/84 → 120/132 → 96/108 →
                // 24/36, the same order as the strips at 53.
                if (containsLeftHaunch)
                {
                    // First quad of the first chain, from main 12 and 0 into right 48 and 60.
                    shapeHMesh.Shape.AddFace(12, 0, 48, 60,   //right lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Right 48/60 to 72/84.
                    shapeHMesh.Shape.AddFace(60, 48, 72, 84,  //right high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Crosses from right 72/84 to left 120/132.
                    shapeHMesh.Shape.AddFace(84, 72, 120, 132, //left high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Left 120/132 to 96/108.
                    shapeHMesh.Shape.AddFace(132, 120, 96,108,   //left low side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Ends the first chain at main 24/36.
                    shapeHMesh.Shape.AddFace(108, 96, 24, 36, //left lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);

                    // Second chain, along the last corner of each block, starting at main 11/23
                    // into right 71/59.
                    shapeHMesh.Shape.AddFace(11, 23, 71, 59, // right lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Right 71/59 to 95/83.
                    shapeHMesh.Shape.AddFace(59, 71, 95, 83, //right high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Right 95/83 to left 143/131.
                    shapeHMesh.Shape.AddFace(83, 95, 143, 131, //left high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Left 143/131 to 119/107.
                    shapeHMesh.Shape.AddFace(131, 143, 119, 107, //left low side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Ends the second chain at main 47/35.
                    shapeHMesh.Shape.AddFace(107, 119, 47, 35, //left lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                }
                else
                {
                    // Right only. Each chain is 0/12 → 48/60 → 72/84 → 24/36, and the first two
                    // quads match the two-haunch case.
                    shapeHMesh.Shape.AddFace(12, 0, 48, 60,   //right lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Right 48/60 to 72/84.
                    shapeHMesh.Shape.AddFace(60, 48, 72, 84,   //right high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                    // Returns from right 72/84 directly to main 24/36.
                    shapeHMesh.Shape.AddFace(84, 72, 24, 36, //right low side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);

                    // Second chain from main 11/23 into right 71/59.
                    shapeHMesh.Shape.AddFace(11, 23, 71,59, // right lower side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Right 71/59 to 95/83.
                    shapeHMesh.Shape.AddFace(59, 71, 95, 83, //right high side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                    // Ends at main 47/35.
                    shapeHMesh.Shape.AddFace(83, 95, 47, 35, //right low side
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                                Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

                }
            }
            else if (containsLeftHaunch)
            {
                // Left only. Each chain is 0/12 → 120/132 → 96/108 → 24/36. This quad goes from
                // main 12/0 directly into left block 120.
                shapeHMesh.Shape.AddFace(12, 0, 120, 132, //bottom
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                // Left 120/132 to 96/108.
                shapeHMesh.Shape.AddFace(132, 120, 96, 108, //high side
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                // Ends the first chain at main 24/36.
                shapeHMesh.Shape.AddFace(108, 96, 24, 36, //high side
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);

                // Second chain from main 11/23 into left 143/131.
                shapeHMesh.Shape.AddFace(11, 23, 143, 131, //right of bottom edge
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                // Left 143/131 to 119/107.
                shapeHMesh.Shape.AddFace(131, 143, 119, 107, //high side
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
                // Ends at main 47/35.
                shapeHMesh.Shape.AddFace(107, 119, 47, 35, //high side
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);
 
            }
            else
            {
                // No haunch. One quad joins main 12/0 straight to 24/36, and only its last slot is
                // curved.
                shapeHMesh.Shape.AddFace(12, 0, 24, 36, //right of bottom edge
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C);
                // The matching quad on the last-corner chain, 11/23 to 47/35.
                shapeHMesh.Shape.AddFace(11, 23, 47, 35, //right of bottom edge
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_CURVED_EDGE_ON_C,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01,
                                            Mesh.FaceEdgeFlags.FACE_EDGE_FLAG_STRAIGHT_EDGE_01);

            }

            // Keeps this instance reachable by the garbage collector until this point, after all
            // the mesh calls above have returned.
            GC.KeepAlive(this);
        }
    }
}
