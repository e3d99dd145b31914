/*
 * Builds the balloon-help alignment points for duct spool joints of several shapes: branches,
 * splitter, S-curves, hoppers, flanges, woven wire, circular fittings and a cardboard branch. Each
 * method reads the connection points of the joint's chained items through get_ChainedItem(n) and
 * returns null when any item it needs is absent. For Upper or Lower alignment it shifts those
 * points by half the item's height along the joint's Normal or YVector, then adds side points half
 * the item's width to either side. Each point goes into a SpotCreateAlignmentItems with the
 * chained item's number, or 0 for a helper point, and the collection is copied into the returned
 * array in the order the points were added.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
  [Serializable()]
  public partial class DuctJoint : DuctParts,IMeasure,IModifyOnAxis,IDordeNoExport,ISmokeExhaustDiffuser,IIFCExportInsulationThickness
  {


    #region " SpotCreateAlignment "

    // ダクトスプールBranch2のバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsBranch2(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {

      // Requires chained items 1, 2 and 3. If any is null the method skips all work and returns
      // null, so callers must expect a null array rather than an empty one.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null)
        && (base.get_ChainedItem(3) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        // The sign that sets which way the half-height shift goes along Normal. With any other
        // alignmentHeight than Upper or Lower it is never used and the points stay at the item
        // centres.
        int roof = +1;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        Point PT3 = base.get_ChainedItem(3).Point; // スパイクの他の3品目

        //上中下 roof indicates the top alignment.
        if((alignmentHeight == SpotCreateAlignmentHeights._Upper) || (alignmentHeight == SpotCreateAlignmentHeights._Lower))
        {
          // Flips the sign so Upper moves toward +Z and Lower toward -Z whatever way Normal faces.
          // Example: Normal = (0,0,-1), Upper gives roof = -1, and with Value2 = 300 the shift is
          // (0,0,-1) * (300 * -1 * 0.5) = (0,0,150), which is upward. When Normal.Z is exactly 0,
          // Upper keeps roof = +1 and Lower gets -1.
          if (((base.Normal.Z >= 0) && (alignmentHeight == SpotCreateAlignmentHeights._Lower)) ||
              ((base.Normal.Z < 0) && (alignmentHeight == SpotCreateAlignmentHeights._Upper)))
          {
            roof = -1;
          }

          // Each point moves by half of its own item's Value2, so items of different heights each
          // land on their own top or bottom face.
          PT1 += base.Normal * (base.get_ChainedItem(1).Size.Value2 * roof * 0.5);
          PT2 += base.Normal * (base.get_ChainedItem(2).Size.Value2 * roof * 0.5);
          PT3 += base.Normal * (base.get_ChainedItem(3).Size.Value2 * roof * 0.5);
        }

        #region Calc

        // PTnp1 and PTnp3 hold the same half-width vector. PTnp2 and PTnp4 are the two side points
        // of item n along that item's YVector.
        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4, PT3p1, PT3p2, PT3p3, PT3p4, PTB;

        // Example: YVector = (1,0,0), Value1 = 400 and PT1 = (0,0,0) give PT1p1 = (200,0,0), PT1p2
        // = (200,0,0) and PT1p4 = (-200,0,0).
        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p4 = PT2 + PT2p3;

        PT3p1 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p2 = PT3 - PT3p1;
        PT3p3 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p4 = PT3 + PT3p3;

        // The base-point balloon keeps the joint's BasePoint in plan but takes the Z of the
        // already shifted PT1, so it sits at the same chosen height as item 1.
        PTB = BasePoint;
        PTB.Z = PT1.Z;

        // The order of these items is the order in the returned array: item 1 with its two sides,
        // then each branch flanked by its sides, and the base point last.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);
        SCAItems.AddItem(0, PT3p2);
        SCAItems.AddItem(3, PT3);
        SCAItems.AddItem(0, PT3p4);
        SCAItems.AddItem(0, PTB);

        #endregion

        // Keeps this joint reachable until every chained-item read above has finished.
        System.GC.KeepAlive(this);
        // The collection expression copies the collected items into a new array in insertion
        // order.
        return [.. SCAItems];
      }
      return null;
    }

    // ダクトスプールBranch3のバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsBranch3(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null)
        && (base.get_ChainedItem(3) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        int roof = +1;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        Point PT3 = base.get_ChainedItem(3).Point; // スパイクの他の3品目

        //上中下 roof indicates the top alignment.
        if ((alignmentHeight == SpotCreateAlignmentHeights._Upper)
          || (alignmentHeight == SpotCreateAlignmentHeights._Lower))
        {
          // Unlike Branch2, this shape takes the direction of its Upper/Lower shift from the
          // joint's YVector, tested by its Z sign the same way roof is set there.
          if (((base.YVector.Z >= 0) && (alignmentHeight == SpotCreateAlignmentHeights._Lower))
                  || ((base.YVector.Z < 0) && (alignmentHeight == SpotCreateAlignmentHeights._Upper)))
          {
            roof = -1;
          }

          // Only items 1 and 2 are shifted here. Item 3 keeps its own height, and in the non-Upper
          // cases its height is handled below.
          PT1 += base.YVector * (base.get_ChainedItem(1).Size.Value2 * roof * 0.5);
          PT2 += base.YVector * (base.get_ChainedItem(2).Size.Value2 * roof * 0.5);
        }

        // For Lower and for any other value except Upper, item 3's point takes PT1's Z, which is
        // PT1 after any Lower shift. For Upper, PT3 stays at its own connection height.
        if (alignmentHeight != SpotCreateAlignmentHeights._Upper)
        {
          PT3.Z = PT1.Z;
        }

        #region Calc

        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4, PT3p1, PT3p2, PT3p3, PT3p4, PT3p5, PT3p6, PT3p7, PT3p8;

        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p4 = PT2 + PT2p3;

        PT3p1 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        // Item 3 gets four corner points instead of two sides: ± half Value2 along its Normal
        // combined with ± half Value1 along its YVector. Example: Normal (0,0,1), YVector (1,0,0),
        // Value1 = 400, Value2 = 200 and PT3 at the origin give PT3p2 = (200,0,-100), PT3p4 =
        // (-200,0,-100), PT3p6 = (200,0,100) and PT3p8 = (-200,0,100).
        PT3p2 = PT3 - (base.get_ChainedItem(3).Normal * (base.get_ChainedItem(3).Size.Value2 * 0.5)) + PT3p1;

        PT3p3 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p4 = PT3 - (base.get_ChainedItem(3).Normal * (base.get_ChainedItem(3).Size.Value2 * 0.5)) - PT3p3;

        PT3p5 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p6 = PT3 + (base.get_ChainedItem(3).Normal * (base.get_ChainedItem(3).Size.Value2 * 0.5)) + PT3p5;

        PT3p7 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p8 = PT3 + (base.get_ChainedItem(3).Normal * (base.get_ChainedItem(3).Size.Value2 * 0.5)) - PT3p7;

        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(0, PT1p2);

        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);
        
        // Item 3 comes first, then its four corners in the order bottom-plus, bottom-minus,
        // top-plus, top-minus. There is no base-point balloon for this shape.
        SCAItems.AddItem(3, PT3);
        SCAItems.AddItem(0, PT3p2);
        SCAItems.AddItem(0, PT3p4);
        SCAItems.AddItem(0, PT3p6);
        SCAItems.AddItem(0, PT3p8);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;
    }

    // ダクトスプールSplitterのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsSplitter(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {

      // Needs all four chained items, otherwise the method returns null.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null) 
        && (base.get_ChainedItem(3) is not null) && (base.get_ChainedItem(4) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        Point PT3 = base.get_ChainedItem(3).Point; // スパイクの他の3品目
        Point PT4 = base.get_ChainedItem(4).Point; // スパイクの他の4品目

        // Besides the connection points, the centre points of items 3 and 4 also get balloons,
        // added after the side points.
        Point PT1CT = base.get_ChainedItem(3).CenterPoint; // スパイクの他の3品目 replacing point with center point
        Point PT2CT = base.get_ChainedItem(4).CenterPoint; // スパイクの他の4品目 replacing point with center point

        // For Upper this shape subtracts Normal, and for Lower it adds it, with no check on
        // Normal's Z sign. The direction follows Normal as stored.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 -= base.Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
          PT3 -= base.Normal * base.get_ChainedItem(3).Size.Value2 * 0.5;
          PT4 -= base.Normal * base.get_ChainedItem(4).Size.Value2 * 0.5;

          // Both centre points are shifted by item 1's Value2, not by the height of items 3 and 4.
          PT1CT -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2CT -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }

        else if (alignmentHeight ==SpotCreateAlignmentHeights._Lower)
        {
          PT1 += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 += base.Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
          PT3 += base.Normal * base.get_ChainedItem(3).Size.Value2 * 0.5;
          PT4 += base.Normal * base.get_ChainedItem(4).Size.Value2 * 0.5;
          
          PT1CT += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2CT += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }

        #region Calc

        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4, PT3p1, PT3p2, PT3p3, PT3p4, PT4p1, PT4p2, PT4p3, PT4p4, PTB;

        // Side points for each of the four items follow the same pattern as Branch2: ± half Value1
        // along each item's own YVector.
        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p4 = PT2 + PT2p3;

        PT3p1 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p2 = PT3 - PT3p1;
        PT3p3 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.Value1 * 0.5;
        PT3p4 = PT3 + PT3p3;

        PT4p1 = base.get_ChainedItem(4).YVector * base.get_ChainedItem(4).Size.Value1 * 0.5;
        PT4p2 = PT4 - PT4p1;
        PT4p3 = base.get_ChainedItem(4).YVector * base.get_ChainedItem(4).Size.Value1 * 0.5;
        PT4p4 = PT4 + PT4p3;

        // As in Branch2, the base point keeps its plan position and takes PT1's shifted Z.
        PTB = BasePoint;
        PTB.Z = PT1.Z;

        // Unlike the branch methods, each item is wrapped by its minus side first, then the point,
        // then its plus side. Order: items 1 to 4, then the centres of items 3 and 4, then the
        // base point.
        SCAItems = new();
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(0, PT2p2);       
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);
        SCAItems.AddItem(0, PT3p2);
        SCAItems.AddItem(3, PT3);
        SCAItems.AddItem(0, PT3p4);
        SCAItems.AddItem(0, PT4p2);
        SCAItems.AddItem(4, PT4);
        SCAItems.AddItem(0, PT4p4);
        SCAItems.AddItem(0, PT1CT);
        SCAItems.AddItem(0, PT2CT);
        SCAItems.AddItem(0, PTB);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;
    }

    // ダクトスプールS-Curveのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsScurve(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目

        // The axes are swapped compared with the other shapes. The height shift runs along the
        // joint's YVector by half of Value1, and Upper subtracts.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 -= base.YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
          PT2 -= base.YVector  * base.get_ChainedItem(2).Size.Value1  * 0.5;
        }
        else if (alignmentHeight == SpotCreateAlignmentHeights._Lower)
        {
          PT1 += base.YVector * base.get_ChainedItem(1).Size.Value1  * 0.5;
          PT2 += base.YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        }

        #region Calc 
        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4;

        // Side points run along each item's Normal by half of Value2. Example: Normal (0,0,1),
        // Value2 = 250 and PT1 at the origin give PT1p2 = (0,0,125) and PT1p4 = (0,0,-125).
        PT1p1 = base.get_ChainedItem(1).Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        PT2p4 = PT2 + PT2p3;

        SCAItems = new();
        // Each item is wrapped minus side, point, plus side.
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
      return null;
    }

    // ダクトスプールS-Curve (1 on top)のバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsScurve2(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目

        // Same sign rule as the Splitter: Upper subtracts half of Value2 along Normal, Lower adds
        // it, with no check on Normal's Z.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 -= base.Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        }

        else if(alignmentHeight ==SpotCreateAlignmentHeights._Lower)
        {
          PT1 += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 += base.Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        }


        #region Calc

        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4;

        // Side points return to the usual axis: ± half Value1 along each item's YVector.
        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p4 = PT2 + PT2p3;

        // Points are interleaved here. Item 1 and its plus side come first, then item 2's minus
        // side, item 1's minus side, item 2 and item 2's plus side.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;     
    }

    // ダクトスプールHopperのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsHopper(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {

        #region Init
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目

        // A local copy of Normal is reversed when its component along Point.ZVector is negative.
        // Upper then adds and Lower subtracts half of Value2, which keeps Upper on the +Z side.
        Point Normal = base.Normal;

        if (Normal.ComponentsOfVector(Point.ZVector) < 0)
        {
          Normal.Reverse();
        }


        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 += Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 += Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        }
        else if(alignmentHeight== SpotCreateAlignmentHeights._Lower)
        {

          PT1 -= Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          PT2 -= Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
        }
        #endregion

        #region Calc

        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4;

        // Side points are ± half Value1 along each item's YVector. The output order is minus side,
        // point, plus side for each item.
        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.Value1 * 0.5;
        PT2p4 = PT2 + PT2p3;

        SCAItems = new();
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p4);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
      return null;
    }

        // ダクトスプールrect cone,circ cineのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsCubeCylinderHopper(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;
        
        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        
        // Normal is flipped upward the same way as in GetAlignmentItemsHopper before it is used
        // for the shift.
        Point Normal = base.Normal;

        if (Normal.ComponentsOfVector(Point.ZVector) < 0)
        {
          Normal.Reverse();
        }

        // Only one end is shifted. If item 1's size is a rectangular duct type, PT1 moves by half
        // its Value2. Otherwise PT2 moves by half of item 2's Value2. Lower applies the same
        // choice with the opposite sign.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          if(base.get_ChainedItem(1).Size.IsRectDuctType())
          {
            PT1 += Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          }
          else
          {
            PT2 += Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
          }

        }
        else if (alignmentHeight == SpotCreateAlignmentHeights._Lower)
        {
          if (base.get_ChainedItem(1).Size.IsRectDuctType())
          {
            PT1 -= Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
          }
          else
          {
            PT2 -= Normal * base.get_ChainedItem(2).Size.Value2 * 0.5;
          }
        }

        #region Calc
        // Only item 1 gets side points. Item 2 is added as a single point with no sides.
        Point PT1p1, PT1p2, PT1p3, PT1p4;

        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.Value1 * 0.5;
        PT1p4 = PT1 - PT1p3;
        
        // Order: item 1's minus side, item 1, item 1's plus side, item 2.
        SCAItems = new();
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(2, PT2);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
      return null;
    }

    // ダクトスプールBumpHopperのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsBumpHopper(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        // PT2 is PT1 projected by chained item 2, so the balloon follows item 2's geometry at the
        // position of item 1's connection.
        Point PT2 = base.get_ChainedItem(2).Project(PT1); // ダンパ下部で見たときのスパイクの他の2品目を投影する

        // The Upper or Lower shift is applied only when item 1's Vector has a Z near zero. For
        // other directions the projected point is used unchanged.
        if (Calc.IsNearZero(base.get_ChainedItem(1).Vector.Z) == true)
        {
          if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
          {
            // The shift uses item 2's UpwardNormal and half of its LUOutsideSize, not this joint's
            // Normal or Size.
            PT2 += base.get_ChainedItem(2).UpwardNormal * base.get_ChainedItem(2).LUOutsideSize * 0.5;
          }
          else if(alignmentHeight==SpotCreateAlignmentHeights._Lower)
          {
            PT2 -= base.get_ChainedItem(2).UpwardNormal * base.get_ChainedItem(2).LUOutsideSize * 0.5;
          }
        }
        #region Calc 

        // Only one balloon is produced. It carries number 1 but is placed at the projected point
        // PT2.
        SCAItems = new();
        SCAItems.AddItem(1, PT2);
        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;
    }

    // ダクトスプール Edge Flange, BellMouth of JetDiffuserのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsEdgeFlange(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // The null guard returns early. The braces that follow only scope the locals, and a
      // single-item result is always produced after it.
      if (base.get_ChainedItem(1) is null) { return null; }
      {

        #region Init
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目

        // Upper adds and Lower subtracts half of item 1's Value2 along the joint's Normal as
        // stored, with no Z-sign correction.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }
        else if(alignmentHeight == SpotCreateAlignmentHeights._Lower)
        {

          PT1 -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }

        #endregion

        #region Calc

        // Only item 1's point is returned, with no side points.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
    }

    // ダクトスプール Stainless wovenwire, aluminum wovnwireのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsEdgeWovenWire(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Same guard and layout as GetAlignmentItemsEdgeFlange. It returns null without item 1,
      // otherwise one balloon.
      if (base.get_ChainedItem(1) is null) { return null; }
      {

        #region Init
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目

        // Same shift rule as EdgeFlange: Upper adds, Lower subtracts half of Value2 along Normal.
        if (alignmentHeight == SpotCreateAlignmentHeights._Upper)
        {
          PT1 += base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }
        else if (alignmentHeight == SpotCreateAlignmentHeights._Lower)
        {

          PT1 -= base.Normal * base.get_ChainedItem(1).Size.Value2 * 0.5;
        }
        #endregion

        #region Calc

        SCAItems = new();
        SCAItems.AddItem(1, PT1);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
    }

    // ダクトスプール circle elbowのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsCircleElbow(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目

        // The raw connection points are used with no height shift and no side points. The base
        // balloon keeps BasePoint's own Z, unlike Branch2, Splitter and the cardboard branch.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(2, PT2);
        Point PTB = BasePoint;
        SCAItems.AddItem(0, PTB); // Balloon for alignment with basepoint
        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
      return null;
    }


    // ダクトスプール circle brancheのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsCircleBranch(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {

      // Needs chained items 1, 2 and 3.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null)
        && (base.get_ChainedItem(3) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        Point PT3 = base.get_ChainedItem(3).Point; // スパイクの他の3品目

        // The three connection points are taken as they are, followed by the unmodified base
        // point.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(3, PT3);
        Point PTB = BasePoint;
        SCAItems.AddItem(0, PTB); // Balloon for alignment with basepoint
        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;
    }

    // ダクトスプール circle hopperのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsCircleHopper(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1 and 2.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目

        // Only the two connection points are returned, with no base point and no offsets.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(2, PT2);
        System.GC.KeepAlive(this);
        return [.. SCAItems];

      }
      return null;
    }

    // ダクトスプール Cardboardセクション ブランチのバルーンヘルプの位置を返す
    public SpotCreateAlignmentItem[] GetAlignmentItemsCardboardRectBranch(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
      // Needs chained items 1, 2 and 3.
      if ((base.get_ChainedItem(1) is not null) && (base.get_ChainedItem(2) is not null)
        && (base.get_ChainedItem(3) is not null))
      {
        // アイテムを入力する、0点から時計回り、上、右、左、0点
        SpotCreateAlignmentItems SCAItems;

        int roof = +1;

        Point PT1 = base.get_ChainedItem(1).Point; // スパイクの他の1品目
        Point PT2 = base.get_ChainedItem(2).Point; // スパイクの他の2品目
        Point PT3 = base.get_ChainedItem(3).Point; // スパイクの他の3品目

        //上中下 roof indicates the top alignment.
        if ((alignmentHeight == SpotCreateAlignmentHeights._Upper)
          || (alignmentHeight == SpotCreateAlignmentHeights._Lower))
        {
          // The roof sign is set exactly as in Branch2, from Normal's Z sign, so Upper moves
          // toward +Z.
          if (((base.Normal.Z >= 0) && (alignmentHeight == SpotCreateAlignmentHeights._Lower))
                  || ((base.Normal.Z < 0) && (alignmentHeight == SpotCreateAlignmentHeights._Upper)))
          {
            roof = -1;
          }

          // This shape takes heights from the size's HOutside instead of Value2. Example: HOutside
          // = 320 with roof = +1 shifts each point 160 along Normal.
          PT1 += base.Normal * (base.get_ChainedItem(1).Size.HOutside * roof * 0.5);
          PT2 += base.Normal * (base.get_ChainedItem(2).Size.HOutside * roof * 0.5);
          PT3 += base.Normal * (base.get_ChainedItem(3).Size.HOutside * roof * 0.5);
        }

        #region Calc

        Point PT1p1, PT1p2, PT1p3, PT1p4, PT2p1, PT2p2, PT2p3, PT2p4, PT3p1, PT3p2, PT3p3, PT3p4, PTB;

        // Side widths come from WOutside instead of Value1, ± half along each item's YVector.
        PT1p1 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.WOutside * 0.5;
        PT1p2 = PT1 + PT1p1;
        PT1p3 = base.get_ChainedItem(1).YVector * base.get_ChainedItem(1).Size.WOutside * 0.5;
        PT1p4 = PT1 - PT1p3;

        PT2p1 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.WOutside * 0.5;
        PT2p2 = PT2 - PT2p1;
        PT2p3 = base.get_ChainedItem(2).YVector * base.get_ChainedItem(2).Size.WOutside * 0.5;
        PT2p4 = PT2 + PT2p3;

        PT3p1 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.WOutside * 0.5;
        PT3p2 = PT3 - PT3p1;
        PT3p3 = base.get_ChainedItem(3).YVector * base.get_ChainedItem(3).Size.WOutside * 0.5;
        PT3p4 = PT3 + PT3p3;

        // The base point takes PT1's shifted Z, as in Branch2.
        PTB = BasePoint;
        PTB.Z = PT1.Z;

        // Unlike Branch2, each branch point comes before its two side points: item n, then its
        // minus side, then its plus side. The base point is last.
        SCAItems = new();
        SCAItems.AddItem(1, PT1);
        SCAItems.AddItem(0, PT1p4);
        SCAItems.AddItem(0, PT1p2);
        SCAItems.AddItem(2, PT2);
        SCAItems.AddItem(0, PT2p2);
        SCAItems.AddItem(0, PT2p4);
        SCAItems.AddItem(3, PT3);
        SCAItems.AddItem(0, PT3p2);
        SCAItems.AddItem(0, PT3p4);
        SCAItems.AddItem(0, PTB);

        #endregion

        System.GC.KeepAlive(this);
        return [.. SCAItems];
      }
      return null;
    }

    #endregion //SpotCreateAlignment


  }
}
