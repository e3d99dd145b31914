/*
 * Turns a view code into line segments for a prism whose two ends are rings of 14 corners, using
 * fixed per-case edge tables rather than any geometric visibility test. The caller supplies corner
 * positions already held in a PointArray and two sinks. The method only reads indexes of that
 * array and calls AddLine on whichever sinks are not null, so how the segments look is decided
 * wherever those sinks are drawn later. Each direction code carries its own hard-coded split of
 * edges into a visible and a hidden set, and the HaveBrokenLine member of the same partial class
 * can drop some hidden edges. Nothing is stored between calls, and the method returns no result.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System.Windows.Forms;

namespace ValleLia.Primitives 
{ 
    public partial class SteelOfDactorType : Primitive
    {
        /// <summary>
        /// Adds the prism's edges for one view direction, visible edges to showItem and hidden
        /// edges to hideItem, so the two lists can be drawn in different styles. Either list may be
        /// null and is then skipped on its own; with both null nothing is added. Corners 0 to 13
        /// form one end and 14 to 27 the other, and corner i + 14 lies lengthwise from corner i (3
        /// and 17, 4 and 18). The edge tables below therefore need points to hold at least 28
        /// entries.
        /// </summary>
        private void AddDrawItemTo ( IAddDrawItem showItem , IAddDrawItem hideItem , PointArray points , byte direction )
        {
            // The remainder of direction divided by 4 picks the kind of view. A remainder of 1
            // draws the full ring 0 to 13 and a remainder of 2 the full ring 14 to 27. A remainder
            // of 3 draws nothing, and a multiple of 4 draws no full ring, only faces along the
            // length. There is no default, so 0, values above 42 and the empty cases add nothing
            // to either list; this includes 12 and 28.
            switch ( direction )
            {
                // For i = 13 the first index wraps to 0, so the last edge joins corner 13 back to
                // corner 0 and closes the ring. Without the wrap it would take i + 1 = 14, a
                // corner of the other end.
                case 1:
                    // Only the near ring is produced, and hideItem is never touched in this case,
                    // so a caller passing only hideItem gets nothing for direction 1. Traced
                    // through the loop: i = 0 adds the pair (1, 0), i = 5 adds (6, 5), and i = 13
                    // adds (0, 13). That gives 14 segments in all, each passed with the next
                    // corner first and the current corner second.
                    if ( showItem != null ) {

                        // Affichage des 14 lignes du Steel of Dactorcentré sur l'axe passant par le point 0 et 14
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);
                    }
                    break;

                // For i = 13 the second index wraps to 14 instead of i + 15 = 28, which is past
                // the last corner, so the ring 14 to 27 closes with the edge 27 to 14.
                case 2:
                    // As in case 1, this case adds to showItem only. The loop passes the current
                    // corner first and the next one second: i = 0 gives (14, 15), i = 12 gives
                    // (26, 27) and i = 13 gives (27, 14). That is the reverse of the argument
                    // order in the far-ring loop of case 6 and the other even cases, which visit
                    // the same 14 corner pairs.
                    if ( showItem != null ) {
        
                        // Affichage des 14 lignes du Steel of Dactor décalé dans l'axe 1 d'une longeur de 14 points

                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ i + 14 ] , points[ (i == ( 14 - 1 )) ? 14 :  i  + 15 ] );
                         }
                    break;

                // Direction 3 lands here and adds nothing, and so do 7, 11, 15, 19, 23, 27, 31, 35
                // and 39. Each of those values has its own empty case, so a call with any of them
                // returns with both lists exactly as they were passed in.
                case 3 :
                    break;
                
                // With no end ring, only the face through corners 3 and 4 is drawn, as a
                // rectangle: the end edges 3-4 and 17-18 plus the lengthwise edges 3-17 and 4-18.
                case 4 :
                    // The visible face is four segments: one end edge from each ring, joined by
                    // the two lengthwise edges between them. No ring loop runs, so the rest of
                    // both end rings is absent from both lists. Lengthwise edges from corners 0,
                    // 1, 2, 5, 6 and 10 to 13 also go to neither list, unlike the full-ring cases,
                    // where all 14 are placed.
                    if ( showItem != null ) {
                        // Lignes Devant
                        showItem.AddLine ( points[3] , points[4] );
                        showItem.AddLine ( points[17] , points[18] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                    }
                    // These hidden lengthwise edges are added only when HaveBrokenLine is false,
                    // while the visible face is added either way. Cases 4, 8, 16 and 32 are the
                    // only ones that test this flag.
                    if ( hideItem != null && !HaveBrokenLine ) {
                        // Worked through, the three edges are 7-21, 8-22 and 9-23, each corner i
                        // paired with corner i + 14 and passed near corner first. With
                        // HaveBrokenLine true or hideItem null, direction 4 leaves hideItem
                        // untouched and adds only the four visible segments to showItem.
                        hideItem.AddLine ( points[ 7] , points[21] );
                        hideItem.AddLine ( points[ 8] , points[22] );
                        hideItem.AddLine ( points[ 9] , points[23] );
                    }
                    break;

                // The ring 0 to 13 is fully visible, and the other end's edges and the lengthwise
                // edges are split between the lists. Each of the 14 lengthwise edges i to i + 14
                // goes to exactly one list: here 0, 3, 4, 7, 12 and 13 are visible and the other
                // eight hidden. The same holds in every case that draws a full ring, so an edge
                // taken out of one list belongs in the other.
                case 5 :  
                    // showItem receives 25 segments in this order: the 14 near-ring segments from
                    // the loop, then the five far-ring edges 17-18, 21-22, 24-25, 26-27 and 14-27,
                    // then the six visible lengthwise edges. The near ring is drawn in full here,
                    // so no near-ring edge appears in the hidden list below.
                    if ( showItem != null ) {
                        // Affichage des 14 lignes du Steel of Dactor centré sur l'axe passant par le point 0 et 14
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        // The visible far-ring edges are written lower corner first (17 before
                        // 18). The one exception is the closing edge, written as 14-27.
                        showItem.AddLine ( points[17] , points[18] );
                        showItem.AddLine ( points[21] , points[22] );
                        showItem.AddLine ( points[24] , points[25] );
                        showItem.AddLine ( points[26] , points[27] );
                        showItem.AddLine ( points[14] , points[27] );
                        // 14-0 is lengthwise edge 0, written far corner first. The five visible
                        // lengthwise edges after it, from corners 3, 4, 7, 12 and 13, are written
                        // near corner first, for example 3-17 and 13-27.
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // hideItem gets 17 segments: nine far-ring edges, then the eight hidden
                    // lengthwise edges, each written far corner first (15-1, 16-2 and so on up to
                    // 25-11). All visible segments are added before any hidden ones, so if both
                    // parameters refer to the same object it receives the visible set first and
                    // then the hidden set.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[15] , points[14] );
                        hideItem.AddLine ( points[16] , points[15] );
                        hideItem.AddLine ( points[17] , points[16] );
                        hideItem.AddLine ( points[20] , points[19] );
                        hideItem.AddLine ( points[21] , points[20] );
                        hideItem.AddLine ( points[22] , points[21] );
                        hideItem.AddLine ( points[23] , points[22] );
                        hideItem.AddLine ( points[24] , points[23] );
                        hideItem.AddLine ( points[26] , points[25] );
                        hideItem.AddLine ( points[15] , points[1] );
                        hideItem.AddLine ( points[16] , points[2] );
                        hideItem.AddLine ( points[19] , points[5] );
                        hideItem.AddLine ( points[20] , points[6] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] ); 
                    }
                    break ;

                // This case mirrors case 5 with the two ends swapped. Each visible end edge of 14
                // to 27 there appears here as the same edge of 0 to 13 (17-18 becomes 4-3, 14-27
                // becomes 0-13), and the lengthwise edges are identical. Cases 9 and 10, 17 and
                // 18, 21 and 22, 25 and 26, 33 and 34, 37 and 38, and 41 and 42 pair up the same
                // way. Changing one case without its partner breaks that correspondence.
                case 6 :

                    // Totals match case 5: 14 far-ring segments from the loop, five near-ring
                    // edges and six visible lengthwise edges, 25 in all. Unlike the case 2 loop,
                    // this one passes the next corner first, so i = 0 adds (15, 14), i = 5 adds
                    // (20, 19) and i = 13 adds (14, 27).
                    if ( showItem != null ) {
                        // Affichage des 14 lignes du Steel of Dactor décalé dans l'axe 1 d'une longeur de 14 points
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[4] , points[3] );
                        showItem.AddLine ( points[8] , points[7] );
                        showItem.AddLine ( points[11] , points[10] );
                        showItem.AddLine ( points[13] , points[12] );
                        showItem.AddLine ( points[0] , points[13] );
                        // 0-14 is the same lengthwise edge that case 5 writes as 14-0, with the
                        // corners in the other order. The five lengthwise edges after it are
                        // written exactly as in case 5, near corner first.
                        showItem.AddLine ( points[0] , points[14] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // 17 hidden segments, mirroring case 5: nine near-ring edges, each written
                    // higher corner first, then the same eight lengthwise edges from corners 1, 2,
                    // 5, 6, 8, 9, 10 and 11. Here they are written near corner first (1-15, 2-16
                    // and so on), the reverse of case 5.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[1] , points[0] );
                        hideItem.AddLine ( points[2] , points[1] );
                        hideItem.AddLine ( points[3] , points[2] );
                        hideItem.AddLine ( points[6] , points[5] );
                        hideItem.AddLine ( points[7] , points[6] );
                        hideItem.AddLine ( points[8] , points[7] );
                        hideItem.AddLine ( points[9] , points[8] );
                        hideItem.AddLine ( points[10] , points[9] );
                        hideItem.AddLine ( points[12] , points[11] );
                        hideItem.AddLine ( points[1] , points[15] );
                        hideItem.AddLine ( points[2] , points[16] );
                        hideItem.AddLine ( points[5] , points[19] );
                        hideItem.AddLine ( points[6] , points[20] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] );
                    }
                    break;

                case 7 :
                    break;

                // Only the face through corners 1 and 2 is drawn: end edges 1-2 and 15-16 with the
                // lengthwise edges 1-15 and 2-16.
                case 8 :
                    // Four segments, all from the face between end edges 1-2 and 15-16. Lengthwise
                    // edges 0, 3 to 9 and 13 are in neither list, whatever HaveBrokenLine holds,
                    // and no ring edge other than those two is added.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                    }
                    // As in case 4, these hidden lengthwise edges from corners 10, 11 and 12 are
                    // added only when HaveBrokenLine is false.
                    if ( hideItem != null && !HaveBrokenLine ) {
                        // Worked through, corners 10, 11 and 12 pair with 24, 25 and 26, each 14
                        // higher. The far corner is passed first here, the opposite of the hidden
                        // edges in case 4.
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[26] , points[12] );
                    }
                    break;

                // Full ring 0 to 13 visible. Lengthwise edges 0, 1, 2, 4, 5, 6, 7 and 12 are
                // visible, and 3, 8, 9, 10, 11 and 13 hidden.
                case 9 :  
                    // Case 9 is 8 + 1. Besides the full near ring, it shows the end edge 15-16 and
                    // the lengthwise edges 1-15 and 2-16 that case 8 shows as its face. showItem
                    // gets 14 + 13 = 27 segments: the ring, five far-ring edges and eight
                    // lengthwise edges.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        // The five visible far-ring edges are 15-16, 19-20, 20-21, 22-23 and
                        // 25-26. The hidden list below holds the other nine, so in this case every
                        // edge of the far ring lands in exactly one list.
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[19] , points[20] );
                        showItem.AddLine ( points[20] , points[21] );
                        showItem.AddLine ( points[22] , points[23] );
                        showItem.AddLine ( points[25] , points[26] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[26] , points[12] );
                    }
                    // 15 hidden segments: nine far-ring edges ending with the closing edge 27-14,
                    // then the six hidden lengthwise edges, each written far corner first. With
                    // the 13 visible additions above, every one of the 28 edges outside the near
                    // ring is placed once.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[15] , points[14] );
                        hideItem.AddLine ( points[17] , points[16] );
                        hideItem.AddLine ( points[18] , points[17] );
                        hideItem.AddLine ( points[19] , points[18] );
                        hideItem.AddLine ( points[22] , points[21] );
                        hideItem.AddLine ( points[24] , points[23] );
                        hideItem.AddLine ( points[25] , points[24] );
                        hideItem.AddLine ( points[27] , points[26] );
                        hideItem.AddLine ( points[14] , points[27] );
                        hideItem.AddLine ( points[17] , points[3] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[27] , points[13] ); 
                    }
                    break;

                case 10 :  
                    // Mirror of case 9: the loop draws the far ring, the near-ring edges 1-2, 5-6,
                    // 6-7, 8-9 and 11-12 are visible, and the visible lengthwise edges are listed
                    // exactly as in case 9, far corner first. showItem again gets 27 segments.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[7] , points[6] );
                        showItem.AddLine ( points[9] , points[8] );
                        showItem.AddLine ( points[12] , points[11] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[26] , points[12] );
                    }
                    // The hidden near-ring edges 0-1, 2-3, 3-4, 4-5, 7-8, 9-10, 10-11, 12-13 and
                    // 13-0, together with the five visible ones, cover the near ring once. The six
                    // hidden lengthwise edges follow, written near corner first, unlike case 9,
                    // where they are written far corner first.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[1] , points[0] );
                        hideItem.AddLine ( points[3] , points[2] );
                        hideItem.AddLine ( points[4] , points[3] );
                        hideItem.AddLine ( points[5] , points[4] );
                        hideItem.AddLine ( points[8] , points[7] );
                        hideItem.AddLine ( points[10] , points[9] );
                        hideItem.AddLine ( points[11] , points[10] );
                        hideItem.AddLine ( points[13] , points[12] );
                        hideItem.AddLine ( points[0] , points[13] );
                        hideItem.AddLine ( points[3] , points[17] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] );
                        hideItem.AddLine ( points[13] , points[27] ); 
                    }
                    break;

                case 11 :
                    break;

                case 12 :
                    break;

                case 13 :
                    break;

                case 14 :
                    break;

                case 15 :
                    break;

                // Only the face through corners 2 and 3 is drawn: end edges 2-3 and 16-17 with the
                // lengthwise edges 2-16 and 3-17.
                case 16 :
                    // Four segments from the face between end edges 2-3 and 16-17. Counting the
                    // hidden ones too, lengthwise edges 0, 1, 4, 5, 8 and 11 are never added in
                    // this case.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[17] , points[3] );
                    }
                    // The six hidden lengthwise edges, from corners 6, 7, 9, 10, 12 and 13, are
                    // added only when HaveBrokenLine is false.
                    if ( hideItem != null && !HaveBrokenLine ) {
                        // Skipping corners 8 and 11 makes this hidden set different in shape from
                        // case 4 (7, 8, 9) and case 8 (10, 11, 12). Each face case keeps its own
                        // list, and none is computed from another, so changing one leaves the
                        // others as they are.
                        hideItem.AddLine ( points[20] , points[6] );
                        hideItem.AddLine ( points[21] , points[7] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[26] , points[12] );
                        hideItem.AddLine ( points[27] , points[13] );
                    }
                    break;

                case 17 :
                    // 17 is 16 + 1. After the full near ring, the face of case 16 reappears among
                    // the visible edges as 16-17, 2-16 and 3-17. 12 further segments follow the
                    // ring, so showItem gets 26: five far-ring edges and seven lengthwise edges,
                    // from corners 2, 3, 6, 7, 11, 12 and 13.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[21] , points[20] );
                        showItem.AddLine ( points[22] , points[21] );
                        showItem.AddLine ( points[26] , points[25] );
                        showItem.AddLine ( points[27] , points[26] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[17] , points[3] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[25] , points[11] );
                        showItem.AddLine ( points[26] , points[12] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // 16 hidden segments: nine far-ring edges, including the closing 27-14, then
                    // seven lengthwise edges, from corners 0, 1, 4, 5, 8, 9 and 10. With the five
                    // visible far edges every far-ring edge is placed once, and the 7 + 7
                    // lengthwise edges cover all 14.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[15] , points[14] );
                        hideItem.AddLine ( points[16] , points[15] );
                        hideItem.AddLine ( points[18] , points[17] );
                        hideItem.AddLine ( points[19] , points[18] );
                        hideItem.AddLine ( points[20] , points[19] );
                        hideItem.AddLine ( points[23] , points[22] );
                        hideItem.AddLine ( points[24] , points[23] );
                        hideItem.AddLine ( points[25] , points[24] );
                        hideItem.AddLine ( points[14] , points[27] );
                        hideItem.AddLine ( points[14] , points[0] );
                        hideItem.AddLine ( points[15] , points[1] );
                        hideItem.AddLine ( points[18] , points[4] );
                        hideItem.AddLine ( points[19] , points[5] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                    }
                    break;

                case 18 :

                    // Mirror of case 17: the far ring is looped, the near-ring edges 2-3, 6-7,
                    // 7-8, 11-12 and 12-13 are visible, and the same seven visible lengthwise
                    // edges are written near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[7] , points[6] );
                        showItem.AddLine ( points[8] , points[7] );
                        showItem.AddLine ( points[12] , points[11] );
                        showItem.AddLine ( points[13] , points[12] );
                        showItem.AddLine ( points[2] , points[16] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[11] , points[25] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Nine near-ring edges and the same seven hidden lengthwise edges as in case
                    // 17. 0-14 here is the edge that case 17 writes as 14-0.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[1] , points[0] );
                        hideItem.AddLine ( points[2] , points[1] );
                        hideItem.AddLine ( points[4] , points[3] );
                        hideItem.AddLine ( points[5] , points[4] );
                        hideItem.AddLine ( points[6] , points[5] );
                        hideItem.AddLine ( points[9] , points[8] );
                        hideItem.AddLine ( points[10] , points[9] );
                        hideItem.AddLine ( points[11] , points[10] );
                        hideItem.AddLine ( points[0] , points[13] );
                        hideItem.AddLine ( points[0] , points[14] );
                        hideItem.AddLine ( points[1] , points[15] );
                        hideItem.AddLine ( points[4] , points[18] );
                        hideItem.AddLine ( points[5] , points[19] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                    }
                    break;

                case 19 :
                    break;

                // 20 is 16 + 4, and the visible edges are the face of case 4 (3-4, 17-18, 3-17,
                // 4-18) together with the face of case 16 (2-3, 16-17, 2-16). Unlike those two
                // cases, the hidden edges here do not depend on HaveBrokenLine. The 11 hidden
                // lengthwise edges and the 3 visible ones cover all 14.
                case 20:

                    // Seven visible segments, four of them end edges: 2-3 and 3-4 at the near end,
                    // 16-17 and 17-18 at the far end. Both faces use lengthwise edge 3-17, and it
                    // is added only once, leaving 2-16, 3-17 and 4-18 as the visible lengthwise
                    // edges.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[3] , points[4] );
                        showItem.AddLine ( points[17] , points[18] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[2] , points[16] );
                        showItem.AddLine ( points[2] , points[3] );
                        showItem.AddLine ( points[16] , points[17] );
                    }
                    // The hidden list holds no ring edges. It runs through corners 0, 1 and 5 to
                    // 13 in order, each paired with the corner 14 higher and written near corner
                    // first. Apart from 2-3, 3-4, 16-17 and 17-18, neither end ring is drawn at
                    // all.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[0] , points[14] );
                        hideItem.AddLine ( points[1] , points[15] );
                        hideItem.AddLine ( points[5] , points[19] );
                        hideItem.AddLine ( points[6] , points[20] );
                        hideItem.AddLine ( points[7] , points[21] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] ); 
                        hideItem.AddLine ( points[12] , points[26] );
                        hideItem.AddLine ( points[13] , points[27] ); 
                    }
                    break;

                // 21 is 16 + 4 + 1. Besides the full ring 0 to 13, the visible list holds the
                // faces of cases 4 and 16: 16-17, 17-18, 2-16, 3-17 and 4-18.
                case 21 :  

                    // showItem gets 14 + 17 = 31 segments. Eight far-ring edges are visible:
                    // 16-17, 17-18, 20-21, 21-22, 24-25, 25-26, 26-27 and 27-14. The hidden list
                    // below holds the other six, so the far ring is split without overlap.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[18] , points[17] );
                        showItem.AddLine ( points[21] , points[20] );
                        showItem.AddLine ( points[22] , points[21] );
                        showItem.AddLine ( points[25] , points[24] );
                        showItem.AddLine ( points[26] , points[25] );
                        showItem.AddLine ( points[27] , points[26] );
                        showItem.AddLine ( points[14] , points[27] );
                        // From here on come the nine visible lengthwise edges, from corners 0, 2,
                        // 3, 4, 6, 7, 11, 12 and 13, written far corner first.
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[17] , points[3] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[25] , points[11] );
                        showItem.AddLine ( points[26] , points[12] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // 11 hidden segments: the far-ring edges 14-15, 15-16, 18-19, 19-20, 22-23 and
                    // 23-24, then lengthwise edges from corners 1, 5, 8, 9 and 10. The 9 + 5
                    // lengthwise edges cover all 14.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[15] , points[14] );
                        hideItem.AddLine ( points[16] , points[15] );
                        hideItem.AddLine ( points[19] , points[18] );
                        hideItem.AddLine ( points[20] , points[19] );
                        hideItem.AddLine ( points[23] , points[22] );
                        hideItem.AddLine ( points[24] , points[23] );
                        hideItem.AddLine ( points[15] , points[1] );
                        hideItem.AddLine ( points[19] , points[5] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                    }
                    break;

                case 22 :  

                    // Mirror of case 21: the far ring is looped, eight near-ring edges are visible
                    // (2-3, 3-4, 6-7, 7-8, 10-11, 11-12, 12-13 and 13-0), and the same nine
                    // lengthwise edges are visible, written near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[4] , points[3] );
                        showItem.AddLine ( points[7] , points[6] );
                        showItem.AddLine ( points[8] , points[7] );
                        showItem.AddLine ( points[11] , points[10] );
                        showItem.AddLine ( points[12] , points[11] );
                        showItem.AddLine ( points[13] , points[12] );
                        showItem.AddLine ( points[0] , points[13] );
                        showItem.AddLine ( points[0] , points[14] );
                        showItem.AddLine ( points[2] , points[16] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[11] , points[25] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Six near-ring edges and the five lengthwise edges from corners 1, 5, 8, 9
                    // and 10, the same split as in case 21, with each edge written the other way
                    // round.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[1] , points[0] );
                        hideItem.AddLine ( points[2] , points[1] );
                        hideItem.AddLine ( points[5] , points[4] );
                        hideItem.AddLine ( points[6] , points[5] );
                        hideItem.AddLine ( points[9] , points[8] );
                        hideItem.AddLine ( points[10] , points[9] );
                        hideItem.AddLine ( points[1] , points[15] );
                        hideItem.AddLine ( points[5] , points[19] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                    }
                    break;

                case 23 :
                    break;

                // 24 is 16 + 8, and the visible edges are the face of case 8 (1-2, 15-16, 1-15,
                // 2-16) together with the face of case 16 (2-3, 16-17, 3-17). The shared edge 2-16
                // is added once. The hidden list does not depend on HaveBrokenLine and holds the
                // 11 lengthwise edges not drawn as visible.
                case 24 :

                    // Seven visible segments: the end edges 1-2 and 2-3 at the near end, 15-16 and
                    // 16-17 at the far end, and lengthwise edges 1-15, 2-16 and 3-17. Compared
                    // with case 20, the other face is 1-2 instead of 3-4, so lengthwise edge 1
                    // moves from hidden to visible and edge 4 from visible to hidden.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[17] , points[3] );
                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[17] , points[16] );
                    }
                    // Eleven hidden lengthwise edges, from corners 0 and 4 to 13, written far
                    // corner first. As in case 20, no end-ring edge is hidden.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[14] , points[0] );
                        hideItem.AddLine ( points[18] , points[4] );
                        hideItem.AddLine ( points[19] , points[5] );
                        hideItem.AddLine ( points[20] , points[6] );
                        hideItem.AddLine ( points[21] , points[7] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[26] , points[12] );
                        hideItem.AddLine ( points[27] , points[13] ); 
                    }
                    break;

                // 25 is 16 + 8 + 1. Besides the full ring 0 to 13, the visible list holds the
                // faces of cases 8 and 16: 15-16, 16-17, 1-15, 2-16 and 3-17.
                case 25 :  

                    // showItem gets 14 + 17 = 31 segments, as in case 21. The visible far-ring
                    // edges are 15-16, 16-17, 19-20, 20-21, 21-22, 22-23, 25-26 and 26-27. The six
                    // others are hidden below, so the far ring is split without overlap.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[20] , points[19] );
                        showItem.AddLine ( points[21] , points[20] );
                        showItem.AddLine ( points[22] , points[21] );
                        showItem.AddLine ( points[23] , points[22] );
                        showItem.AddLine ( points[26] , points[25] );
                        showItem.AddLine ( points[27] , points[26] );
                        // Nine visible lengthwise edges, from corners 1, 2, 3, 5, 6, 7, 8, 12 and
                        // 13. Edge 0 is not among them, so both the lengthwise edge 14-0 and the
                        // closing far-ring edge 27-14 are in the hidden list.
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[17] , points[3] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[22] , points[8] );
                        showItem.AddLine ( points[26] , points[12] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // Six far-ring edges (14-15, 17-18, 18-19, 23-24, 24-25 and 27-14), then five
                    // lengthwise edges, from corners 0, 4, 9, 10 and 11: 11 segments in all.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[15] , points[14] );
                        hideItem.AddLine ( points[18] , points[17] );
                        hideItem.AddLine ( points[19] , points[18] );
                        hideItem.AddLine ( points[24] , points[23] );
                        hideItem.AddLine ( points[25] , points[24] );
                        hideItem.AddLine ( points[14] , points[27] );
                        hideItem.AddLine ( points[14] , points[0] );
                        hideItem.AddLine ( points[18] , points[4] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                    }
                    break;

                case 26 :  

                    // Mirror of case 25. The visible near-ring edges are 1-2, 2-3, 5-6, 6-7, 7-8,
                    // 8-9, 11-12 and 12-13, and the nine visible lengthwise edges follow, written
                    // near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[7] , points[6] );
                        showItem.AddLine ( points[8] , points[7] );
                        showItem.AddLine ( points[9] , points[8] );
                        showItem.AddLine ( points[12] , points[11] );
                        showItem.AddLine ( points[13] , points[12] );
                        showItem.AddLine ( points[1] , points[15] );
                        showItem.AddLine ( points[2] , points[16] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[5] , points[19] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[8] , points[22] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Hidden: the near-ring edges 0-1, 3-4, 4-5, 9-10, 10-11 and 13-0, and the
                    // lengthwise edges from corners 0, 4, 9, 10 and 11, as in case 25.
                    if ( hideItem != null ) {

                        hideItem.AddLine ( points[1] , points[0] );
                        hideItem.AddLine ( points[4] , points[3] );
                        hideItem.AddLine ( points[5] , points[4] );
                        hideItem.AddLine ( points[10] , points[9] );
                        hideItem.AddLine ( points[11] , points[10] );
                        hideItem.AddLine ( points[0] , points[13] );
                        hideItem.AddLine ( points[0] , points[14] );
                        hideItem.AddLine ( points[4] , points[18] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] ); 

                    }
                    break;

                case 27 :
                    break;

                case 28 :
                    break;

                case 29 :
                    break;

                case 30 :
                    break;

                case 31 :
                    break;

                case 32:
                    if ( showItem != null ) {
                        showItem.AddLine ( points[ 31 - 1 ] , points[ 30 - 1 ] );
                        showItem.AddLine ( points[ 75 - 25 ] , points[ 74 - 25 ] );
                        // Indexes in this case are written as a corner number minus 1. So 4 - 1
                        // and 3 - 1 give the edge between points 3 and 2, and 28 - 1 with 14 - 1
                        // gives the lengthwise edge 27-13.
                        showItem.AddLine ( points[ 4 - 1] , points[ 3 - 1 ] );
                        // 18 - 1 and 17 - 1 give the far end edge 17-16. Together with 3-2 it
                        // matches the two end edges of case 16's face.
                        showItem.AddLine ( points[ 18 - 1 ] , points[ 17 - 1 ] );
                        // Worked through, 16 - 1 = 15 and 2 - 1 = 1 give the lengthwise edge 15-1,
                        // and the next three give 18-4, 20-6 and 27-13. The visible lengthwise
                        // edges are therefore from corners 1, 4, 6 and 13.
                        showItem.AddLine ( points[ 16 - 1 ] , points[ 2 - 1 ] );
                        showItem.AddLine ( points[ 19 - 1 ] , points[ 5 - 1 ] );
                        showItem.AddLine ( points[ 21 - 1 ] , points[ 7 - 1 ] );
                        showItem.AddLine ( points[ 28 - 1 ] , points[ 14 - 1 ] );
                    }
                    // The hidden edges 22-8 and 25-11 are added only when HaveBrokenLine is false,
                    // as in cases 4, 8 and 16.
                    if ( hideItem != null && !HaveBrokenLine ) {
                        hideItem.AddLine ( points[ 23 - 1 ] , points[ 9 - 1 ] );
                        hideItem.AddLine ( points[ 26 - 1 ] , points[ 12 - 1 ] );
                    }
                    break;

                case 33 :
                    // 33 is 32 + 1. After the ring, the visible lengthwise edges are from corners
                    // 0, 1, 4, 5, 6 and 13, which include the four of case 32. The hidden ones
                    // below are from corners 2, 3, 7, 8, 9, 10, 11 and 12, so 6 + 8 cover all 14.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        // The visible far-ring segments are 14-15, 18-19, 19-20, 23-24 and 27-14,
                        // each written higher corner first except the closing one.
                        showItem.AddLine ( points[15] , points[14] );
                        showItem.AddLine ( points[19] , points[18] );
                        showItem.AddLine ( points[20] , points[19] );
                        showItem.AddLine ( points[24] , points[23] );
                        showItem.AddLine ( points[14] , points[27] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // Seven hidden far-ring segments come first, then the eight hidden lengthwise
                    // edges, written far corner first. These are added whatever HaveBrokenLine
                    // holds.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[16] , points[15] );
                        hideItem.AddLine ( points[17] , points[16] );
                        hideItem.AddLine ( points[21] , points[20] );
                        hideItem.AddLine ( points[22] , points[21] );
                        hideItem.AddLine ( points[25] , points[24] );
                        hideItem.AddLine ( points[27] , points[26] );
                        hideItem.AddLine ( points[14] , points[27] );
                        hideItem.AddLine ( points[16] , points[2] );
                        hideItem.AddLine ( points[17] , points[3] );
                        hideItem.AddLine ( points[21] , points[7] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[26] , points[12] );
                    }
                    break;

                case 34 :

                    // Mirror of case 33: the far ring is looped, the near-ring edges 0-1, 4-5,
                    // 5-6, 9-10 and 13-0 are visible, and the lengthwise edges from corners 0, 1,
                    // 4, 5, 6 and 13 are written near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[1] , points[0] );
                        showItem.AddLine ( points[5] , points[4] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[10] , points[9] );
                        showItem.AddLine ( points[0] , points[13] );
                        showItem.AddLine ( points[0] , points[14] );
                        showItem.AddLine ( points[1] , points[15] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[5] , points[19] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Seven near-ring segments, then the hidden lengthwise edges from corners 2,
                    // 3, 7, 8, 9, 10, 11 and 12, as in case 33.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[2] , points[1] );
                        hideItem.AddLine ( points[3] , points[2] );
                        hideItem.AddLine ( points[7] , points[6] );
                        hideItem.AddLine ( points[8] , points[7] );
                        hideItem.AddLine ( points[11] , points[10] );
                        hideItem.AddLine ( points[13] , points[12] );
                        hideItem.AddLine ( points[0] , points[13] );
                        hideItem.AddLine ( points[2] , points[16] );
                        hideItem.AddLine ( points[3] , points[17] );
                        hideItem.AddLine ( points[7] , points[21] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] );
                        hideItem.AddLine ( points[12] , points[26] );
                    }
                    break;

                case 35 :
                    break;

                // 36 is 32 + 4, and no ring loop is used. The end edges 0-1 through 5-6 and 13-0
                // are listed one by one, each with its counterpart 14 higher. The end edges 6-7
                // through 12-13 and their far counterparts go to neither list. Every lengthwise
                // edge lands in exactly one list: 0, 1, 3, 4, 5, 6, 9 and 13 are visible, and 2,
                // 7, 8, 10, 11 and 12 hidden.
                case 36 :

                    // 22 visible segments: the four of case 4's face, six more lengthwise edges,
                    // then 12 end edges. With 3-4 and 17-18 from the face, 14 end edges are
                    // visible in all, seven on each ring.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[3] , points[4] );
                        showItem.AddLine ( points[17] , points[18] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[23] , points[9] );
                        showItem.AddLine ( points[27] , points[13] );
                        showItem.AddLine ( points[1] , points[0] );
                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[5] , points[4] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[0] , points[13] );
                        showItem.AddLine ( points[15] , points[14] );
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[19] , points[18] );
                        showItem.AddLine ( points[20] , points[19] );
                        showItem.AddLine ( points[14] , points[27] );
                    }
                    // Nothing from either end ring is hidden here. The hidden list holds
                    // lengthwise edges only, written far corner first.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[16] , points[2] );
                        hideItem.AddLine ( points[21] , points[7] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[26] , points[12] );
                    }
                    break;

                case 37 :  

                    // 37 is 32 + 4 + 1. showItem gets 14 + 18 = 32 segments: the ring, eight
                    // far-ring edges (14-15, 17-18, 18-19, 19-20, 23-24, 24-25, 26-27 and 27-14),
                    // then ten lengthwise edges, from corners 0, 1, 3, 4, 5, 6, 7, 10, 12 and 13.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        showItem.AddLine ( points[15] , points[14] );
                        showItem.AddLine ( points[18] , points[17] );
                        showItem.AddLine ( points[19] , points[18] );
                        showItem.AddLine ( points[20] , points[19] );
                        showItem.AddLine ( points[24] , points[23] );
                        showItem.AddLine ( points[25] , points[24] );
                        showItem.AddLine ( points[27] , points[26] );
                        showItem.AddLine ( points[14] , points[27] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[17] , points[3] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        // Lengthwise edges 7, 10 and 12 are visible here though hidden in case 36,
                        // and edge 9, visible in case 36, is hidden below. This visible set is its
                        // own table, not case 36's plus the ring.
                        showItem.AddLine ( points[24] , points[10] );
                        showItem.AddLine ( points[26] , points[12] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // Ten hidden segments: six far-ring edges (15-16, 16-17, 20-21, 21-22, 22-23
                    // and 25-26), then lengthwise edges from corners 2, 8, 9 and 11. With the
                    // visible lists, each far-ring edge and each lengthwise edge is placed once.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[16] , points[15] );
                        hideItem.AddLine ( points[17] , points[16] );
                        hideItem.AddLine ( points[21] , points[20] );
                        hideItem.AddLine ( points[22] , points[21] );
                        hideItem.AddLine ( points[23] , points[22] );
                        hideItem.AddLine ( points[26] , points[25] );
                        hideItem.AddLine ( points[16] , points[2] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[23] , points[9] );
                        hideItem.AddLine ( points[25] , points[11] );
                    }
                    break;

                case 38 :

                    // Mirror of case 37: the far ring is looped, the near-ring edges 0-1, 3-4,
                    // 4-5, 5-6, 9-10, 10-11, 12-13 and 13-0 are visible, and the same ten
                    // lengthwise edges are written near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[1] , points[0] );
                        showItem.AddLine ( points[4] , points[3] );
                        showItem.AddLine ( points[5] , points[4] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[10] , points[9] );
                        showItem.AddLine ( points[11] , points[10] );
                        showItem.AddLine ( points[13] , points[12] );
                        showItem.AddLine ( points[0] , points[13] );
                        showItem.AddLine ( points[0] , points[14] );
                        showItem.AddLine ( points[1] , points[15] );
                        showItem.AddLine ( points[3] , points[17] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[5] , points[19] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[10] , points[24] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Six near-ring edges, then lengthwise edges from corners 2, 8, 9 and 11,
                    // matching case 37.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[2] , points[1] );
                        hideItem.AddLine ( points[3] , points[2] );
                        hideItem.AddLine ( points[7] , points[6] );
                        hideItem.AddLine ( points[8] , points[7] );
                        hideItem.AddLine ( points[9] , points[8] );
                        hideItem.AddLine ( points[12] , points[11] );
                        hideItem.AddLine ( points[2] , points[16] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[9] , points[23] );
                        hideItem.AddLine ( points[11] , points[25] );
                    }
                    break;

                case 39 :
                    break;

                // 40 is 32 + 8. As in case 36 the end edges are listed singly, here 0-1 through
                // 5-6 and 14-15 through 19-20. Edges 6-7 through 13-0 and their far counterparts
                // go to neither list. Lengthwise edges 0, 1, 2, 4, 5, 6, 9 and 13 are visible, and
                // 3, 7, 8, 10, 11 and 12 hidden.
                case 40 :
                    // 20 visible segments: case 8's face first, six further lengthwise edges (from
                    // corners 0, 4, 5, 6, 9 and 13), then ten end edges. With 1-2 and 15-16 from
                    // the face, six edges of each ring are visible.
                    if ( showItem != null ) {
                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[23] , points[9] );
                        showItem.AddLine ( points[27] , points[13] );
                        showItem.AddLine ( points[1] , points[0] );
                        showItem.AddLine ( points[3] , points[2] );
                        showItem.AddLine ( points[4] , points[3] );
                        showItem.AddLine ( points[5] , points[4] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[15] , points[14] );
                        showItem.AddLine ( points[17] , points[16] );
                        showItem.AddLine ( points[18] , points[17] );
                        showItem.AddLine ( points[19] , points[18] );
                        showItem.AddLine ( points[20] , points[19] );
                    }
                    // Six hidden lengthwise edges, written far corner first. The only difference
                    // from case 36's hidden list is 3-17 in place of 2-16.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[17] , points[3] );
                        hideItem.AddLine ( points[21] , points[7] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                        hideItem.AddLine ( points[26] , points[12] );
                    }
                    break;

                case 41 :  

                    // 41 is 32 + 8 + 1. showItem gets 14 + 18 = 32 segments: eight far-ring edges
                    // (14-15, 15-16, 18-19, 19-20, 20-21, 22-23, 23-24 and 27-14), then lengthwise
                    // edges from corners 0, 1, 2, 4, 5, 6, 7, 9, 12 and 13.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 0 : i + 1 ] , points[ i ]);

                        showItem.AddLine ( points[15] , points[14] );
                        showItem.AddLine ( points[16] , points[15] );
                        showItem.AddLine ( points[19] , points[18] );
                        showItem.AddLine ( points[20] , points[19] );
                        showItem.AddLine ( points[21] , points[20] );
                        showItem.AddLine ( points[23] , points[22] );
                        showItem.AddLine ( points[24] , points[23] );
                        showItem.AddLine ( points[14] , points[27] );
                        showItem.AddLine ( points[14] , points[0] );
                        showItem.AddLine ( points[15] , points[1] );
                        showItem.AddLine ( points[16] , points[2] );
                        showItem.AddLine ( points[18] , points[4] );
                        showItem.AddLine ( points[19] , points[5] );
                        showItem.AddLine ( points[20] , points[6] );
                        showItem.AddLine ( points[21] , points[7] );
                        showItem.AddLine ( points[23] , points[9] );
                        showItem.AddLine ( points[26] , points[12] );
                        showItem.AddLine ( points[27] , points[13] );
                    }
                    // Hidden: the far-ring edges 16-17, 17-18, 21-22, 24-25, 25-26 and 26-27, then
                    // lengthwise edges from corners 3, 8, 10 and 11, ten segments in all. The far
                    // ring and the lengthwise edges are each split without overlap.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[17] , points[16] );
                        hideItem.AddLine ( points[18] , points[17] );
                        hideItem.AddLine ( points[22] , points[21] );
                        hideItem.AddLine ( points[25] , points[24] );
                        hideItem.AddLine ( points[26] , points[25] );
                        hideItem.AddLine ( points[27] , points[26] );
                        hideItem.AddLine ( points[17] , points[3] );
                        hideItem.AddLine ( points[22] , points[8] );
                        hideItem.AddLine ( points[24] , points[10] );
                        hideItem.AddLine ( points[25] , points[11] );
                    }
                    break;

                case 42 :

                    // Mirror of case 41: the far ring is looped, the near-ring edges 0-1, 1-2,
                    // 4-5, 5-6, 6-7, 8-9, 9-10 and 13-0 are visible, and the lengthwise edges are
                    // the same as in case 41, written near corner first.
                    if ( showItem != null ) {
                        for ( int i=0 ; i < 14 ; ++i )
                            showItem.AddLine ( points[ (i == ( 14 - 1 )) ? 14 : i + 15] , points[ i + 14 ]);

                        showItem.AddLine ( points[1] , points[0] );
                        showItem.AddLine ( points[2] , points[1] );
                        showItem.AddLine ( points[5] , points[4] );
                        showItem.AddLine ( points[6] , points[5] );
                        showItem.AddLine ( points[7] , points[6] );
                        showItem.AddLine ( points[9] , points[8] );
                        showItem.AddLine ( points[10] , points[9] );
                        showItem.AddLine ( points[0] , points[13] );
                        showItem.AddLine ( points[0] , points[14] );
                        showItem.AddLine ( points[1] , points[15] );
                        showItem.AddLine ( points[2] , points[16] );
                        showItem.AddLine ( points[4] , points[18] );
                        showItem.AddLine ( points[5] , points[19] );
                        showItem.AddLine ( points[6] , points[20] );
                        showItem.AddLine ( points[7] , points[21] );
                        showItem.AddLine ( points[9] , points[23] );
                        showItem.AddLine ( points[12] , points[26] );
                        showItem.AddLine ( points[13] , points[27] );
                    }
                    // Six near-ring edges (2-3, 3-4, 7-8, 10-11, 11-12 and 12-13), then lengthwise
                    // edges from corners 3, 8, 10 and 11, matching case 41.
                    if ( hideItem != null ) {
                        hideItem.AddLine ( points[3] , points[2] );
                        hideItem.AddLine ( points[4] , points[3] );
                        hideItem.AddLine ( points[8] , points[7] );
                        hideItem.AddLine ( points[11] , points[10] );
                        hideItem.AddLine ( points[12] , points[11] );
                        hideItem.AddLine ( points[13] , points[12] );
                        hideItem.AddLine ( points[3] , points[17] );
                        hideItem.AddLine ( points[8] , points[22] );
                        hideItem.AddLine ( points[10] , points[24] );
                        hideItem.AddLine ( points[11] , points[25] );
                    }
                    break;
            }
        }
    }
}
