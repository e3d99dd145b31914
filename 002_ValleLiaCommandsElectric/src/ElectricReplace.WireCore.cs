/*
 * Builds one connected wire run from a loose list of lines and arcs, and sorts pieces taken for
 * center lines into mark lists, inside one method of the partial ElectricReplace command. The
 * method seeds the run with the longest line or arc that is not judged a center line. It then
 * grows the run at its head and tail with pieces whose end points meet, reversing arcs or swapping
 * line ends so each added piece continues the run in one direction. When nothing touches either
 * end, it bridges a gap to the nearest piece on the same trace, stretching the end piece over that
 * piece and recording the gap as a hidden mark. The input list is consumed in place and its own
 * objects are reshaped, while the field articleLineLength carries a center-line length from one
 * call to the next.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Arc = ValleLia.Primitives.Arc;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Line = ValleLia.Primitives.Line;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 図面修正
    /// </summary>
    public partial class ElectricReplace : ElectricCommand
    {
        /// <summary>
        /// 線コンバート処理
        /// </summary>
        private PrimitiveList CreateElectricWireCore(PrimitiveList primitiveList, List<PrimitiveList> wiredPrimitiveLists, List<Primitive> hiddenMarkPrimitives, List<Primitive> articleMarkPrimitives)
        {
            // 戻り値用の電線プリミティブリスト
            var resultWiredPrimitiveLists = new PrimitiveList();

            // これまでに見つかった最大の線長
            double maximumLineLength = 0;

            // プリミティブリストから中心線と同じ長さの線を探し、探した線をプリミティブリストから除く
            // 見つからなくなるまで繰り返す
            while (primitiveList.Count > 0)
            {
                // 戻り値用の作成中の電線プリミティブリストが空の場合
                if (resultWiredPrimitiveLists.Count == 0)
                {
                    // maxLineLength and maxLengthPrimitiveIndex hold the best candidate of this
                    // scan; an index of -1 means no line or arc has been seen yet.
                    double maxLineLength = 0;
                    int maxLengthPrimitiveIndex = -1;

                    // プリミティブリストから一番長い線要素を探す
                    for (int i = 0; i < primitiveList.Count; i++)
                    {
                        // 直線の場合
                        if (primitiveList[i] is Line line)
                        {
                            // 線長を算出
                            double length = line.Shape.LengthXY();

                            // Ties keep the earlier index because the test is strictly greater;
                            // the first line or arc met always replaces the -1 start, even at
                            // length 0.
                            if (maxLengthPrimitiveIndex == -1 || length > maxLineLength)
                            {
                                maxLineLength = length;
                                maxLengthPrimitiveIndex = i;
                            }
                        }
                        // 円弧の場合
                        else if (primitiveList[i] is Arc arc)
                        {
                            // 弧長を算出
                            double length = arc.Shape.Length();

                            // Arcs compete with lines on their arc length. Any other primitive
                            // type, such as an ellipse arc, is never picked by this scan.
                            if (maxLengthPrimitiveIndex == -1 || length > maxLineLength)
                            {
                                maxLineLength = length;
                                maxLengthPrimitiveIndex = i;
                            }
                        }
                    }

                    // 見つからない場合
                    if (maxLengthPrimitiveIndex == -1)
                    {
                        // The run is still empty in this branch, so an empty list is returned, the
                        // leftover pass after the loop is skipped, and every remaining primitive
                        // stays in primitiveList.
                        return resultWiredPrimitiveLists;
                    }
                    else
                    {
                        // Each pass through this branch picks the longest piece left and the list
                        // only shrinks, so maximumLineLength ends up equal to the first pick of
                        // this call. For example, picks of 1500 and then 900 leave it at 1500.
                        if (maxLineLength > maximumLineLength)
                        {
                            // The 1200 test below reads this value, so articleLineLength is stored
                            // here only when the longest piece of the call exceeds 1200. If the
                            // first mark is 1000 long, articleLineLength stays 0 for the rest of
                            // the loop.
                            maximumLineLength = maxLineLength;
                        }
                    }

                    // 中心線の場合
                    if ((articleLineLength != 0 && ValleLia.Math.Calc.IsNearValue(maxLineLength, articleLineLength)) ||
                        IsMarkPrimitive(primitiveList[maxLengthPrimitiveIndex], wiredPrimitiveLists))
                    {
                        // 最初の中心線候補の場合
                        if (articleLineLength == 0 && maximumLineLength > 1200)
                        {
                            // 中心線の長さを保存しておく
                            articleLineLength = maxLineLength;
                        }

                        // 切り欠き線リストに追加
                        if (primitiveList[maxLengthPrimitiveIndex] is Line)
                        {
                            // A mark line goes to articleMarkPrimitives and leaves the list. The
                            // scan below then takes every other line of near-equal length with it,
                            // comparing against maxLineLength rather than articleLineLength, which
                            // may still be 0 here.
                            articleMarkPrimitives.Add(primitiveList[maxLengthPrimitiveIndex]);
                            primitiveList.RemoveAt(maxLengthPrimitiveIndex);

                            // Removing at i and stepping i back keeps the scan from skipping the
                            // element that shifts into slot i. Only lines are swept up by this
                            // scan, not arcs.
                            for (int i = 0; i < primitiveList.Count; i++)
                            {
                                // 直線の場合
                                if (primitiveList[i] is Line line)
                                {
                                    // 線長を算出
                                    double length = line.Shape.LengthXY();

                                    // Calc.IsNearValue decides what counts as the same length, so
                                    // a line only slightly shorter than the mark goes with it when
                                    // it falls within that method's tolerance.
                                    if (ValleLia.Math.Calc.IsNearValue(length, maxLineLength))
                                    {
                                        articleMarkPrimitives.Add(primitiveList[i]);
                                        primitiveList.RemoveAt(i);
                                        i--;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 切欠き円弧の場合
                            if (primitiveList[maxLengthPrimitiveIndex] is Arc arc)
                            {
                                // 回転角が180度より大きい場合
                                if (arc.Shape.SweepAngle > 180)
                                {
                                    // 切り欠き線リストに追加
                                    articleMarkPrimitives.Add(primitiveList[maxLengthPrimitiveIndex]);
                                }
                            }
                            else
                            {
                                // 楕円弧の場合
                                if (primitiveList[maxLengthPrimitiveIndex] is EllipseArc ellipseArc)
                                {
                                    // 回転角が180度より大きい場合
                                    if (ellipseArc.Shape.SweepAngle > 180)
                                    {
                                        // 切り欠き線リストに追加
                                        articleMarkPrimitives.Add(primitiveList[maxLengthPrimitiveIndex]);
                                    }
                                }
                            }
                            // A mark arc is removed whether or not it was recorded, so an arc
                            // sweeping 180 degrees or less is dropped from both the list and the
                            // mark list.
                            primitiveList.RemoveAt(maxLengthPrimitiveIndex);
                        }
                    }
                    else
                    {
                        // 戻り値用の作成中の電線プリミティブリストに追加
                        resultWiredPrimitiveLists.Add(primitiveList[maxLengthPrimitiveIndex]);
                        // The piece that is not a mark seeds the run. From the next pass on, the
                        // loop takes the growing branch below and never returns to the
                        // longest-piece search in this call.
                        primitiveList.RemoveAt(maxLengthPrimitiveIndex);
                    }
                }
                else
                {
                    // 戻り値用の作成中電線プリミティブリストの先頭要素
                    Primitive firstPrim = resultWiredPrimitiveLists[0];

                    // プリミティブリストから接続する線を探し、探した線を戻り値用の作成中の電線プリミティブリストの先頭に追加する
                    int firstPrimIndex = -1;
                    // Head growth. In front of a leading line only an arc is tried, so a line
                    // placed before a leading line is considered only in the gap step further
                    // down.
                    if (typeof(Line).IsInstanceOfType(firstPrim))
                    {
                        Line firstLine = (Line)firstPrim;

                        // The scan stops at the first qualifying arc, so list order decides
                        // between several arcs that meet the head.
                        for (int i = 0; i < primitiveList.Count; i++)
                        {
                            // 円弧の場合
                            if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                            {
                                Arc arc = (Arc)primitiveList[i];
                                // IsConnect returns ConnectResult flags. Names of the form
                                // A_XPointYPointSC compare point X of the first argument (here the
                                // line) with point Y of the second, S meaning start and E meaning
                                // end, as the branch comments spell out.
                                var r = IsConnect(firstLine.Shape, arc.Shape);
                                // Both Overlap and OverlapEndPoint must be set before the
                                // end-point flags are looked at; a candidate without them is
                                // passed over.
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 直線の始点が円弧の終点と同じ場合
                                    if ((r & ConnectResult.A_SPointEPointSC) == ConnectResult.A_SPointEPointSC)
                                    {
                                        // 何もしない
                                    }
                                    else
                                    {
                                        // 直線の始点が円弧の始点と同じ場合
                                        if ((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC)
                                        {
                                            // 円弧反転
                                            arc.Shape.Normal.Reverse();
                                            // Reversing the normal and setting the start to
                                            // -(start + sweep) keeps the arc's points but swaps
                                            // its ends. With start 30 and sweep 60 (end 90), the
                                            // new start is -(30 + 60) = -90, brought into range by
                                            // Revise360, so the old end angle, mirrored by the
                                            // reversed normal, becomes the start. The arc now ends
                                            // where the line begins, as a piece placed in front of
                                            // it must.
                                            arc.Shape.StartAngle = Angle.Revise360(-arc.Shape.StartAngle - arc.Shape.SweepAngle);
                                        }
                                        // どちらでもない場合
                                        else
                                        {
                                            // An arc that overlaps the line but meets it at
                                            // neither of these point pairs is skipped, and the
                                            // scan moves on.
                                            continue;
                                        }
                                    }
                                    // Inserting at 0 makes the arc the new head, so the next pass
                                    // tries to grow in front of it.
                                    resultWiredPrimitiveLists.Insert(0, arc);
                                    firstPrimIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    else if (typeof(Arc).IsInstanceOfType(firstPrim))
                    {
                        Arc firstArc = (Arc)firstPrim;

                        // In front of a leading arc, both lines and arcs are tried in list order,
                        // and the first match wins.
                        for (int i = 0; i < primitiveList.Count; i++)
                        {
                            // 直線の場合
                            if (typeof(Line).IsInstanceOfType(primitiveList[i]))
                            {
                                Line line = (Line)primitiveList[i];
                                // The candidate line is the first argument here, so
                                // A_EPointSPointSC means the line's end meets the head arc's
                                // start.
                                var r = IsConnect(line.Shape, firstArc.Shape);
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 直線の終点が円弧の始点と同じ場合
                                    if ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)
                                    {
                                        resultWiredPrimitiveLists.Insert(0, line);
                                        firstPrimIndex = i;
                                        break;
                                    }
                                    // 直線の始点が円弧の始点と同じ場合
                                    else if ((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC)
                                    {
                                        // Swap reverses the line in place so that its end, not its
                                        // start, touches the arc's start. The object is the same
                                        // one that sat in primitiveList, so the reversed line is
                                        // what the caller ends up holding.
                                        line.Shape.Swap();
                                        resultWiredPrimitiveLists.Insert(0, line);
                                        firstPrimIndex = i;
                                        break;
                                    }
                                }
                            }
                            // 円弧の場合
                            else if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                            {
                                Arc arc = (Arc)primitiveList[i];
                                // The candidate arc is the first argument and the head arc the
                                // second, matching the flag reading of the line case above.
                                var r = IsConnect(arc.Shape, firstArc.Shape);
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 円弧の終点が円弧の始点と同じ場合
                                    if ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)
                                    {
                                        resultWiredPrimitiveLists.Insert(0, arc);
                                        firstPrimIndex = i;
                                        break;
                                    }
                                    // 円弧の始点が円弧の始点と同じ場合
                                    else if ((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC)
                                    {
                                        // A candidate that shares its start with the head's start
                                        // is reversed the same way as above, so its former start
                                        // becomes its end and meets the head.
                                        arc.Shape.Normal.Reverse();
                                        arc.Shape.StartAngle = Angle.Revise360(-arc.Shape.StartAngle - arc.Shape.SweepAngle);
                                        resultWiredPrimitiveLists.Insert(0, arc);
                                        firstPrimIndex = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // 見つかった場合
                    if (firstPrimIndex != -1)
                    {
                        // The removal happens before the tail search, so tail indices below refer
                        // to the shortened list, and one piece cannot be used at both ends in the
                        // same pass.
                        primitiveList.RemoveAt(firstPrimIndex);
                    }

                    // 戻り値用の作成中電線プリミティブリストの末尾要素
                    Primitive lastPrim = resultWiredPrimitiveLists[resultWiredPrimitiveLists.Count - 1];

                    // プリミティブリストから接続する線を探し、探した線を戻り値用の作成中の電線プリミティブリストの末尾に追加する
                    int luastPrimIndex = -1;
                    // Tail growth mirrors head growth. After a tail line only arcs are tried,
                    // after a tail arc both lines and arcs are tried, and each added piece is
                    // oriented to start where the run ends.
                    if (typeof(Line).IsInstanceOfType(lastPrim))
                    {
                        Line lastLine = (Line)lastPrim;

                        for (int i = 0; i < primitiveList.Count; i++)
                        {
                            // 円弧の場合 
                            if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                            {
                                Arc arc = (Arc)primitiveList[i];
                                // The tail line is the first argument, so A_EPointSPointSC means
                                // the tail's end meets the arc's start, and the arc is appended as
                                // it stands.
                                var r = IsConnect(lastLine.Shape, arc.Shape);
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 直線の終点が円弧の始点と同じ場合
                                    if ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)
                                    {
                                        resultWiredPrimitiveLists.Add(arc);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                    // 直線の終点が円弧の終点と同じ場合
                                    else if ((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC)
                                    {
                                        // An arc whose end touches the tail line's end is reversed
                                        // so that it starts there instead.
                                        arc.Shape.Normal.Reverse();
                                        arc.Shape.StartAngle = Angle.Revise360(-arc.Shape.StartAngle - arc.Shape.SweepAngle);
                                        resultWiredPrimitiveLists.Add(arc);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (typeof(Arc).IsInstanceOfType(lastPrim))
                    {
                        Arc lastArc = (Arc)lastPrim;

                        for (int i = 0; i < primitiveList.Count; i++)
                        {
                            // 直線の場合
                            if (typeof(Line).IsInstanceOfType(primitiveList[i]))
                            {
                                Line line = (Line)primitiveList[i];
                                // The candidate line comes first in this call, so A_SPointEPointSC
                                // is the line's start at the tail arc's end.
                                var r = IsConnect(line.Shape, lastArc.Shape);
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 直線の始点が円弧の終点と同じ場合
                                    if ((r & ConnectResult.A_SPointEPointSC) == ConnectResult.A_SPointEPointSC)
                                    {
                                        resultWiredPrimitiveLists.Add(line);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                    // 直線の終点が円弧の終点と同じ場合
                                    else if ((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC)
                                    {
                                        // A line ending at the tail arc's end is swapped so that
                                        // it starts there.
                                        line.Shape.Swap();
                                        resultWiredPrimitiveLists.Add(line);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                }
                            }
                            // 円弧の場合
                            else if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                            {
                                Arc arc = (Arc)primitiveList[i];
                                // The argument order flips back here: the tail arc is first, so
                                // A_EPointSPointSC means the tail's end meets the candidate's
                                // start.
                                var r = IsConnect(lastArc.Shape, arc.Shape);
                                if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.OverlapEndPoint) != 0)
                                {
                                    // 円弧の終点が円弧の始点と同じ場合
                                    if ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)
                                    {
                                        resultWiredPrimitiveLists.Add(arc);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                    // 円弧の終点が円弧の終点と同じ場合
                                    else if ((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC)
                                    {
                                        arc.Shape.Normal.Reverse();
                                        arc.Shape.StartAngle = Angle.Revise360(-arc.Shape.StartAngle - arc.Shape.SweepAngle);
                                        resultWiredPrimitiveLists.Add(arc);
                                        luastPrimIndex = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // 見つかった場合
                    if (luastPrimIndex != -1)
                    {
                        // A run can grow at both ends in the same pass, and the loop repeats as
                        // long as either end finds a piece.
                        primitiveList.RemoveAt(luastPrimIndex);
                    }

                    // 見つからなくなった場合
                    if (firstPrimIndex == -1 && luastPrimIndex == -1)
                    {
                        // 戻り値用の作成中の電線プリミティブリストが１つ以上あるか判定する
                        if (resultWiredPrimitiveLists.Count > 0)
                        {
                            // Gap step, reached only when neither end grew. At each end the
                            // nearest piece lying on the same trace is looked for and absorbed
                            // into the end piece, and both indices are still -1 on entry.
                            firstPrim = resultWiredPrimitiveLists[0];

                            // プリミティブリストから位置関係的に接することになる線を探し、同じ方向にトレースされているか判定する
                            double minDistance = 0;
                            // isTraceSameSide records which end of the candidate faces the head:
                            // true for the start-start case and false for the start-end case.
                            bool isTraceSameSide = false;
                            // Only lines are considered beside a head line, and only arcs beside a
                            // head arc.
                            if (typeof(Line).IsInstanceOfType(firstPrim))
                            {
                                Line firstLine = (Line)firstPrim;

                                for (int i = 0; i < primitiveList.Count; i++)
                                {
                                    // 直線の場合
                                    if (typeof(Line).IsInstanceOfType(primitiveList[i]))
                                    {
                                        Line line = (Line)primitiveList[i];
                                        double sepa = 0;
                                        // The ref overload also reports the separation sepa, which
                                        // is used to keep the nearest candidate.
                                        var r = IsConnect(firstLine.Shape, line.Shape, ref sepa);

                                        // The first qualifying candidate is always taken. A later
                                        // one replaces it only when strictly closer, so equal
                                        // distances keep the earlier index.
                                        if (firstPrimIndex == -1 || minDistance > sepa)
                                        {
                                            // A line candidate needs Overlap and TraceSameSide,
                                            // plus a start-start or start-end relation to the head
                                            // line's start.
                                            if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.TraceSameSide) != 0 &&
                                                (((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC) ||
                                                ((r & ConnectResult.A_SPointEPointSC) == ConnectResult.A_SPointEPointSC)))
                                            {
                                                minDistance = sepa;
                                                firstPrimIndex = i;
                                                isTraceSameSide = ((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC);
                                            }
                                        }
                                    }
                                }

                                // The head is reshaped right away only when the run has more than
                                // one piece. A single-piece run waits for the comparison of both
                                // ends further down.
                                if (firstPrimIndex != -1 && resultWiredPrimitiveLists.Count > 1)
                                {
                                    Line line = (Line)primitiveList[firstPrimIndex];
                                    // The hidden mark begins as a clone of the head line and is
                                    // given new end points, covering the gap from the candidate's
                                    // near end to the head's old start.
                                    var hiddenMarkLine = (Line)firstLine.Clone();
                                    if (isTraceSameSide)
                                    {
                                        // Start-start case, for example a head (100,0)-(200,0) and
                                        // a candidate starting at (80,0) and ending at (0,0). The
                                        // hidden mark becomes (80,0)-(100,0) and the head becomes
                                        // (0,0)-(200,0), spanning the candidate as well.
                                        hiddenMarkLine.Shape.S = line.Shape.S;
                                        hiddenMarkLine.Shape.E = firstLine.Shape.S;
                                        firstLine.Shape.S = line.Shape.E;
                                    }
                                    else
                                    {
                                        // In the start-end case the candidate's end is its near
                                        // end, so S and E trade roles compared with the branch
                                        // above.
                                        hiddenMarkLine.Shape.S = line.Shape.E;
                                        hiddenMarkLine.Shape.E = firstLine.Shape.S;
                                        firstLine.Shape.S = line.Shape.S;
                                    }
                                    hiddenMarkPrimitives.Add(hiddenMarkLine);
                                    // The candidate is removed because the reshaped head now
                                    // covers it.
                                    primitiveList.RemoveAt(firstPrimIndex);
                                }
                            }
                            else if (typeof(Arc).IsInstanceOfType(firstPrim))
                            {
                                Arc firstArc = (Arc)firstPrim;

                                for (int i = 0; i < primitiveList.Count; i++)
                                {
                                    // 円弧の場合
                                    if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                                    {
                                        Arc arc = (Arc)primitiveList[i];
                                        double sepa = 0;
                                        // Unlike the line case, an arc candidate here is not
                                        // required to have the Overlap flag.
                                        var r = IsConnect(firstArc.Shape, arc.Shape, ref sepa);
                                        
                                        if (firstPrimIndex == -1 || minDistance > sepa)
                                        {
                                            if ((r & ConnectResult.TraceSameSide) != 0 &&
                                                (((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC) ||
                                                ((r & ConnectResult.A_SPointEPointSC) == ConnectResult.A_SPointEPointSC)))
                                            {
                                                minDistance = sepa;
                                                firstPrimIndex = i;
                                                isTraceSameSide = ((r & ConnectResult.A_SPointSPointSC) == ConnectResult.A_SPointSPointSC);
                                            }
                                        }
                                    }
                                }

                                if (firstPrimIndex != -1 && resultWiredPrimitiveLists.Count > 1)
                                {
                                    Arc arc = (Arc)primitiveList[firstPrimIndex];

                                    // Despite its name, oldStartAngle is the head arc's end angle
                                    // (start plus sweep). It is kept so the reshaped head still
                                    // ends where it did.
                                    double oldStartAngle = firstArc.Shape.StartAngle + firstArc.Shape.SweepAngle;
                                    var hiddenMarkArc = (Arc)firstArc.Clone();
                                    if (isTraceSameSide)
                                    {
                                        // Angles are read on the head arc with GetAngle. For
                                        // example, with head start 90 and sweep 90 (end 180), and
                                        // a candidate whose start lies at 80 and end at 30: the
                                        // hidden arc gets start 80 and sweep 10, and the head gets
                                        // start 30 and sweep 150, still ending at 180.
                                        hiddenMarkArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.S));
                                        hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(firstArc.Shape.StartAngle - hiddenMarkArc.Shape.StartAngle);

                                        firstArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.E));
                                        firstArc.Shape.SweepAngle = Angle.Revise360(oldStartAngle - firstArc.Shape.StartAngle);
                                    }
                                    else
                                    {
                                        // In the start-end case the candidate's end is nearest the
                                        // head, so the hidden arc starts there and the head is
                                        // extended back to the candidate's start.
                                        hiddenMarkArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.E));
                                        hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(firstArc.Shape.StartAngle - hiddenMarkArc.Shape.StartAngle);

                                        firstArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.S));
                                        firstArc.Shape.SweepAngle = Angle.Revise360(oldStartAngle - firstArc.Shape.StartAngle);
                                    }
                                    hiddenMarkPrimitives.Add(hiddenMarkArc);
                                    primitiveList.RemoveAt(firstPrimIndex);
                                }
                            }

                            // Tail side of the gap step, mirroring the head side. Candidates are
                            // judged against the tail's end point, and the tail keeps its start.
                            lastPrim = resultWiredPrimitiveLists[resultWiredPrimitiveLists.Count - 1];
                            // isLastTraceSameSide is true for the end-end case, meaning the
                            // candidate's end faces the tail.
                            bool isLastTraceSameSide = false;
                            double lastMinDistance = 0;
                            if (typeof(Line).IsInstanceOfType(lastPrim))
                            {
                                Line lastLine = (Line)lastPrim;

                                for (int i = 0; i < primitiveList.Count; i++)
                                {
                                    if (typeof(Line).IsInstanceOfType(primitiveList[i]))
                                    {
                                        Line line = (Line)primitiveList[i];
                                        double sepa = 0;
                                        var r = IsConnect(lastLine.Shape, line.Shape, ref sepa);

                                        // As at the head, the nearest qualifying candidate wins
                                        // and ties keep the earlier one.
                                        if (luastPrimIndex == -1 || lastMinDistance > sepa)
                                        {
                                            if ((r & ConnectResult.Overlap) != 0 && (r & ConnectResult.TraceSameSide) != 0 &&
                                                (((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC) ||
                                                ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)))
                                            {
                                                lastMinDistance = sepa;
                                                luastPrimIndex = i;
                                                isLastTraceSameSide = ((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC);
                                            }
                                        }
                                    }
                                }

                                // Only a run of more than one piece is reshaped here. Any head
                                // candidate has already been removed, so in this case the two ends
                                // never take the same piece.
                                if (luastPrimIndex != -1 && resultWiredPrimitiveLists.Count > 1)
                                {
                                    Line line = (Line)primitiveList[luastPrimIndex];
                                    var hiddenMarkLine = (Line)lastLine.Clone();
                                    if (isLastTraceSameSide)
                                    {
                                        // End-end case, for example a tail (0,0)-(100,0) and a
                                        // candidate ending at (120,0) and starting at (200,0). The
                                        // hidden mark is (100,0)-(120,0), and the tail now ends at
                                        // (200,0).
                                        hiddenMarkLine.Shape.S = lastLine.Shape.E;
                                        hiddenMarkLine.Shape.E = line.Shape.E;
                                        lastLine.Shape.E = line.Shape.S;
                                    }
                                    else
                                    {
                                        hiddenMarkLine.Shape.S = lastLine.Shape.E;
                                        hiddenMarkLine.Shape.E = line.Shape.S;
                                        lastLine.Shape.E = line.Shape.E;
                                    }
                                    hiddenMarkPrimitives.Add(hiddenMarkLine);
                                    primitiveList.RemoveAt(luastPrimIndex);
                                }
                            }
                            else if (typeof(Arc).IsInstanceOfType(lastPrim))
                            {
                                Arc lastArc = (Arc)lastPrim;

                                for (int i = 0; i < primitiveList.Count; i++)
                                {
                                    // 円弧の場合                                    
                                    if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                                    {
                                        Arc arc = (Arc)primitiveList[i];
                                        double sepa = 0;
                                        var r = IsConnect(lastArc.Shape, arc.Shape, ref sepa);

                                        if (luastPrimIndex == -1 || lastMinDistance > sepa)
                                        {
                                            // As on the head side, arc candidates skip the Overlap
                                            // test.
                                            if ((r & ConnectResult.TraceSameSide) != 0 &&
                                                (((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC) ||
                                                ((r & ConnectResult.A_EPointSPointSC) == ConnectResult.A_EPointSPointSC)))
                                            {
                                                lastMinDistance = sepa;
                                                luastPrimIndex = i;
                                                isLastTraceSameSide = ((r & ConnectResult.A_EPointEPointSC) == ConnectResult.A_EPointEPointSC);
                                            }
                                        }
                                    }
                                }

                                if (luastPrimIndex != -1 && resultWiredPrimitiveLists.Count > 1)
                                {
                                    Arc arc = (Arc)primitiveList[luastPrimIndex];
                                    var hiddenMarkArc = (Arc)lastArc.Clone();
                                    if (isLastTraceSameSide)
                                    {
                                        // The hidden arc starts at the tail's current end angle
                                        // and sweeps to the candidate's near end. The tail keeps
                                        // its start and only its sweep grows to the far end. For
                                        // example, with tail start 0 and sweep 90, near end at 100
                                        // and far end at 150: the hidden arc is 90 with sweep 10,
                                        // and the tail sweep becomes 150.
                                        hiddenMarkArc.Shape.StartAngle = Angle.Revise360(lastArc.Shape.StartAngle + lastArc.Shape.SweepAngle);
                                        hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.E) - hiddenMarkArc.Shape.StartAngle);

                                        lastArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.S) - lastArc.Shape.StartAngle);
                                    }
                                    else
                                    {
                                        hiddenMarkArc.Shape.StartAngle = Angle.Revise360(lastArc.Shape.StartAngle + lastArc.Shape.SweepAngle);
                                        hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.S) - hiddenMarkArc.Shape.StartAngle);

                                        lastArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.E) - lastArc.Shape.StartAngle);
                                    }
                                    hiddenMarkPrimitives.Add(hiddenMarkArc);
                                    primitiveList.RemoveAt(luastPrimIndex);
                                }
                            }

                            // 戻り値用の作成中の電線プリミティブリストに要素が１つしかない場合
                            if (resultWiredPrimitiveLists.Count == 1)
                            {
                                // プリミティブリストに先頭に接する線が見つかっている場合
                                // (末尾に接する線も見つかっている場合は、先頭側の距離が末尾側の距離より小さい場合のみ)
                                if (firstPrimIndex != -1 && (luastPrimIndex == -1 || minDistance < lastMinDistance))
                                {
                                    // 直線の場合
                                    if (typeof(Line).IsInstanceOfType(firstPrim))
                                    {
                                        // Single-piece run: head and tail are the same primitive
                                        // and both searches ran on the same list, so they may have
                                        // picked the same candidate. Only the nearer end is
                                        // applied, and this head branch is taken only when its
                                        // distance is strictly smaller or the tail found nothing.
                                        // The reshaping matches the multi-piece head case.
                                        Line firstLine = (Line)firstPrim;
                                        Line line = (Line)primitiveList[firstPrimIndex];
                                        var hiddenMarkLine = (Line)firstLine.Clone();
                                        if (isTraceSameSide)
                                        {
                                            hiddenMarkLine.Shape.S = line.Shape.S;
                                            hiddenMarkLine.Shape.E = firstLine.Shape.S;
                                            firstLine.Shape.S = line.Shape.E;
                                        }
                                        else
                                        {
                                            hiddenMarkLine.Shape.S = line.Shape.E;
                                            hiddenMarkLine.Shape.E = firstLine.Shape.S;
                                            firstLine.Shape.S = line.Shape.S;
                                        }
                                        hiddenMarkPrimitives.Add(hiddenMarkLine);
                                    }
                                    // 円弧の場合
                                    else if (typeof(Arc).IsInstanceOfType(firstPrim))
                                    {
                                        Arc firstArc = (Arc)firstPrim;
                                        Arc arc = (Arc)primitiveList[firstPrimIndex];

                                        double oldStartAngle = firstArc.Shape.StartAngle + firstArc.Shape.SweepAngle;
                                        var hiddenMarkArc = (Arc)firstArc.Clone();
                                        if (isTraceSameSide)
                                        {
                                            hiddenMarkArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.S));
                                            hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(firstArc.Shape.StartAngle - hiddenMarkArc.Shape.StartAngle);

                                            firstArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.E));
                                            firstArc.Shape.SweepAngle = Angle.Revise360(oldStartAngle - firstArc.Shape.StartAngle);
                                        }
                                        else
                                        {
                                            hiddenMarkArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.E));
                                            hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(firstArc.Shape.StartAngle - hiddenMarkArc.Shape.StartAngle);

                                            firstArc.Shape.StartAngle = Angle.Revise360(firstArc.Shape.GetAngle(arc.Shape.S));
                                            firstArc.Shape.SweepAngle = Angle.Revise360(oldStartAngle - firstArc.Shape.StartAngle);
                                        }
                                        hiddenMarkPrimitives.Add(hiddenMarkArc);
                                    }
                                    // Only the applied candidate is removed. A piece found by the
                                    // other end stays in the list and is looked at again in the
                                    // next pass.
                                    primitiveList.RemoveAt(firstPrimIndex);
                                }
                                // プリミティブリストに末尾に接する線が見つかっている場合
                                else if (luastPrimIndex != -1)
                                {
                                    // 直線の場合
                                    if (typeof(Line).IsInstanceOfType(lastPrim))
                                    {
                                        // Taken when only the tail found a candidate, or when the
                                        // tail's candidate is at least as near as the head's. For
                                        // example, head distance 5 and tail distance 5 lands here.
                                        // The reshaping matches the multi-piece tail case.
                                        Line lastLine = (Line)lastPrim;
                                        Line line = (Line)primitiveList[luastPrimIndex];
                                        var hiddenMarkLine = (Line)lastLine.Clone();
                                        if (isLastTraceSameSide)
                                        {
                                            hiddenMarkLine.Shape.S = lastLine.Shape.E;
                                            hiddenMarkLine.Shape.E = line.Shape.E;
                                            lastLine.Shape.E = line.Shape.S;
                                        }
                                        else
                                        {
                                            hiddenMarkLine.Shape.S = lastLine.Shape.E;
                                            hiddenMarkLine.Shape.E = line.Shape.S;
                                            lastLine.Shape.E = line.Shape.E;
                                        }
                                        hiddenMarkPrimitives.Add(hiddenMarkLine);
                                    }
                                    // 円弧の場合                                    
                                    else if (typeof(Arc).IsInstanceOfType(lastPrim))
                                    {
                                        Arc lastArc = (Arc)lastPrim;
                                        Arc arc = (Arc)primitiveList[luastPrimIndex];

                                        var hiddenMarkArc = (Arc)lastArc.Clone();
                                        if (isLastTraceSameSide)
                                        {
                                            hiddenMarkArc.Shape.StartAngle = Angle.Revise360(lastArc.Shape.StartAngle + lastArc.Shape.SweepAngle);
                                            hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.E) - hiddenMarkArc.Shape.StartAngle);

                                            lastArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.S) - lastArc.Shape.StartAngle);
                                        }
                                        else
                                        {
                                            hiddenMarkArc.Shape.StartAngle = Angle.Revise360(lastArc.Shape.StartAngle + lastArc.Shape.SweepAngle);
                                            hiddenMarkArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.S) - hiddenMarkArc.Shape.StartAngle);

                                            lastArc.Shape.SweepAngle = Angle.Revise360(lastArc.Shape.GetAngle(arc.Shape.E) - lastArc.Shape.StartAngle);
                                        }
                                        hiddenMarkPrimitives.Add(hiddenMarkArc);
                                    }
                                    // The absorbed candidate leaves the list, and the loop tries
                                    // both ends again with the lengthened piece.
                                    primitiveList.RemoveAt(luastPrimIndex);
                                }
                            }

                            // どちらも見つからない場合
                            if (firstPrimIndex == -1 && luastPrimIndex == -1)
                            {
                                // Neither contact nor gap was found at either end, so the run is
                                // finished and the loop ends, leaving the other primitives for the
                                // pass below.
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // プリミティブリストが空になっている場合
            if (primitiveList.Count == 0)
            {
                // Everything was consumed into the run or the mark lists, so there is nothing left
                // to classify.
                return resultWiredPrimitiveLists;
            }

            // 切り欠き線リスト
            var resultArticleMarkPrimitiveLists = new List<PrimitiveList>();
            // 切り欠き線リストに先ほど探して作成した電線プリミティブリストを追加
            resultArticleMarkPrimitiveLists.Add(resultWiredPrimitiveLists);

            // Leftover pass. Each remaining piece is tested with IsMarkPrimitive against the
            // finished run, which is wrapped in a one-element list to fit that method's parameter.
            for (int i = 0; i < primitiveList.Count; i++)
            {
                if (IsMarkPrimitive(primitiveList[i], resultArticleMarkPrimitiveLists))
                {
                    // 中心線の場合
                    if (typeof(Line).IsInstanceOfType(primitiveList[i]))
                    {
                        double length = ((Line)primitiveList[i]).Shape.LengthXY();
                        // Here a mark line sets articleLineLength from its own length with no 1200
                        // threshold, and the value stays in the field for later calls.
                        if (articleLineLength == 0)
                        {
                            articleLineLength = length;
                        }

                        articleMarkPrimitives.Add(primitiveList[i]);
                        primitiveList.RemoveAt(i);
                        i--;

                        // Every other line near articleLineLength is moved to the marks as well,
                        // measured against the stored length rather than this line's own.
                        for (int j = 0; j < primitiveList.Count; j++)
                        {
                            // 直線の場合
                            if (typeof(Line).IsInstanceOfType(primitiveList[j]))
                            {
                                double newLength = ((Line)primitiveList[j]).Shape.LengthXY();
                                if (ValleLia.Math.Calc.IsNearValue(newLength, articleLineLength))
                                {
                                    articleMarkPrimitives.Add(primitiveList[j]);
                                    primitiveList.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-line mark is removed in any case, but only an arc or ellipse arc
                        // sweeping more than 180 degrees is recorded as a mark. For example, a
                        // 270-degree arc is kept as a mark and a 90-degree one is dropped.
                        if (typeof(Arc).IsInstanceOfType(primitiveList[i]))
                        {
                            if (((Arc)primitiveList[i]).Shape.SweepAngle > 180)
                            {
                                articleMarkPrimitives.Add(primitiveList[i]);
                            }
                        }
                        else if (typeof(EllipseArc).IsInstanceOfType(primitiveList[i]))
                        {
                            if (((EllipseArc)primitiveList[i]).Shape.SweepAngle > 180)
                            {
                                articleMarkPrimitives.Add(primitiveList[i]);
                            }
                        }
                        primitiveList.RemoveAt(i);
                        i--;
                    }
                }
            }
            
            // GC.KeepAlive only keeps this instance reachable up to this point and has no effect
            // on the result.
            GC.KeepAlive(this);
            // Pieces that were neither joined nor marks stay in primitiveList for the caller,
            // alongside the returned run.
            return resultWiredPrimitiveLists;
        }
    }
}
