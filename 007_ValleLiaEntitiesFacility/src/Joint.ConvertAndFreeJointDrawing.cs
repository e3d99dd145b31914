/*
 * Rewrites a joint's chained items (its connection elements) for specific catalog parts, switches
 * pipe type names between two values, and re-applies weld connect types toward displayed routes.
 * It also supplies drawing helpers for free joints and T16 hatching, and a static-pressure elbow
 * remark. It exposes export data, valve-joint system name and number, formatted size and option
 * strings, a container parameter handler, and element length mutation. Most routines read an item
 * with GetChainedItem, change it, and write it back through UpdateChainedItem. Catalog values come
 * from GetPartsItem, and the items field is read directly by the hatch and mutation code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Arc = ValleLia.Primitives.Arc;
using Circle = ValleLia.Primitives.Circle;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        #region --- 継手目次「Facility_目次.csv」対応  ----------
        /// <summary>
        /// <para>【概要】</para>
        /// 継手 0600010B スリーブ系
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Convert0600010B()
        {
            // Returns true only when the part's original folder full ID equals the fixed ID. It
            // does so even when there is no parts item or no chained item changes. Any other part
            // returns false and nothing is modified.
            string fullID;
            PartsItem partsItem;
            int index;
            PartsChainedItem partsChainedItem;
            ChainedItem chainedItem;
            Point orgPoint;
            Point convAddPoint;
            Point newPoint;
            double length; // 2013/9/30 改修v3.00.03

            // Compared against FolderFullID_Original, so this matches at folder level rather than
            // against a size-specific full ID.
            fullID = "GUID\\2-01-01-10-015\\102"; // 片落ちソケット

            if (PartsID.FolderFullID_Original == fullID)
            {
                // The catalog's ChainedItems drive the loop, so entity items with no catalog
                // counterpart are left as they are.
                partsItem = this.GetPartsItem();
                if (partsItem != null)
                {
                    // 報告対象要素を繰り返す
                    for (index = 0; index < partsItem.ChainedItems.Count; index++)
                    {
                        //要素毎のPoint算出し直す
                        partsChainedItem = partsItem.ChainedItems[index];
                        // Each catalog entry is matched to the entity's own item by number; an
                        // entry with no matching entity item is skipped.
                        chainedItem = this.GetChainedItem((short)partsChainedItem.No);
                        if (chainedItem != null)
                        {
                            // ｐｉｘが移動後のVectorに連動するためvectorセット前に座標設定してしまう
                            orgPoint = chainedItem.CenterPoint;
                            // Resetting Point to CenterPoint first makes the offset below start
                            // from the rotation centre rather than from an end that was already
                            // pushed out.
                            chainedItem.Point = orgPoint; // 座標をセット

                            // 2013/9/30 改修v3.00.03 Lengthが元に戻るのをなおした
                            length = partsChainedItem.Length;
                            // The catalog length overwrites whatever length the entity item
                            // currently has.
                            chainedItem.Length = length; // 要素片は回転しません。Vectorは流用

                            // 要素が回転した際にPointが押し出している突源位置を再計算
                            // Pointが回転中心点でしか持っていないので変換の過程で座標計算
                            convAddPoint = chainedItem.Vector * length;
                            newPoint = chainedItem.Point + convAddPoint;

                            chainedItem.Point = newPoint; // 座標をセット

                            // Commits the recomputed point and length through the same
                            // UpdateChainedItem write-back that every routine here uses.
                            UpdateChainedItem(chainedItem);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>【概要】</para>
        /// 継手 0600010D チーズ系
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Convert0600010D(ref bool sizeConvert)
        {
            // Handles two groups of full IDs. The first group rotates item 2 and returns true with
            // sizeConvert false. The second copies item 1's first catalog size and returns true
            // with sizeConvert true. Any other ID returns false.
            string fullID;
            PartsItem partsItem;
            int index;
            PartsChainedItem partsChainedItem;
            ChainedItem chainedItem;
            Matrix rotateMatrix;
            Point newVector;

            sizeConvert = false;
            // Uses the original full ID including its size suffix, so only the exact sizes listed
            // below match.
            fullID = PartsID.FullID_Original;

            // 要素2の向きを配置の回転に合わせる
            if (fullID == "GUID\\2-01-01-01-012\\104\\700×700" ||
                fullID == "GUID\\2-01-01-01-012\\105\\700×700" ||
                fullID == "GUID\\2-01-01-01-013\\104\\700×700" ||
                fullID == "GUID\\2-01-01-01-013\\105\\700×700")
            {
                partsItem = this.GetPartsItem();
                if (partsItem != null)
                {
                    for (index = 0; index < partsItem.ChainedItems.Count; index++)
                    {
                        partsChainedItem = partsItem.ChainedItems[index];
                        // Only catalog entry number 2 is handled, and the lookup uses the literal
                        // number 2 rather than the entry's own value.
                        if (partsChainedItem.No == 2)
                        {
                            chainedItem = this.GetChainedItem((short)2);
                            if (chainedItem != null)
                            {
                                // The result depends only on the catalog vector and the placement
                                // rotation, not on the entity's current vector. Running it again
                                // therefore gives the same vector instead of rotating a second
                                // time.
                                rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                                //回転
                                newVector = partsChainedItem.Vector * rotateMatrix;
                                chainedItem.Vector = newVector;

                                UpdateChainedItem(chainedItem);
                            }
                        }
                    }
                }
                return true;
            }

            // 要素1のサイズを部品データに合わせる
            if (fullID == "GUID\\2-01-01-10-001\\180\\10×15" ||
                fullID == "GUID\\2-01-01-11-001\\180\\10×15")
            {
                partsItem = this.GetPartsItem();
                if (partsItem != null)
                {
                    for (index = 0; index < partsItem.ChainedItems.Count; index++)
                    {
                        partsChainedItem = partsItem.ChainedItems[index];
                        if (partsChainedItem.No == 1)
                        {
                            chainedItem = this.GetChainedItem((short)1);
                            if (chainedItem != null)
                            {
                                List<double> list = partsChainedItem.SizeList;
                                // A null or empty size list leaves item 1 unchanged, but
                                // sizeConvert is still reported as true below.
                                if (list != null && list.Count > 0)
                                {
                                    chainedItem.Size.Value1 = partsChainedItem.SizeList[0];
                                    UpdateChainedItem(chainedItem);
                                }
                            }
                        }
                    }
                }
                // Set whenever the ID matched, whether or not any item was actually updated.
                sizeConvert = true;
                return true;
            }

            return false;
        }

        #endregion

        #region --- ACドレン継手変換処理 ---
        /// <summary>
        /// <para>【概要】 </para>
        /// ACドレン継手変換処理
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ConvertACDrainFitting([MarshalAs(UnmanagedType.U1)] bool downConvert)
        {
            // Returns true once any chained item passes the connection and folder filters and is
            // written back. This holds even if that item's pipe type name was not one of the two
            // being swapped.
            bool isConvert = false;

            if (PartsID == null)
            {
                // GC.KeepAlive(this) only keeps the entity reachable up to this point; it does not
                // affect the returned value.
                GC.KeepAlive(this);
                return false;
            }

            // 対象シートに限定
            if (PartsID.SheetID_Original != "2-01-01-04-508")
            {
                GC.KeepAlive(this);
                return false;
            }

            if (ChainedItems == null)
            {
                return false;
            }

            // The tests below read originalItem, while edits go to newItem, which Copy fills from
            // originalItem before it is written back.
            foreach (ChainedItem originalItem in ChainedItems.Dictionary.Values)
            {
                ChainedItem newItem = new ChainedItem();
                newItem.Copy(originalItem);

                // Only items whose connect type is "差込み接着" are considered.
                if (originalItem.ConnectTypeName != "差込み接着")
                {
                    continue;
                }

                // メス以外はフォルダ106のみ対象
                if (originalItem.InsertTypeName != "メス")
                {
                    if (PartsID.FolderID != "106")
                    {
                        continue;
                    }
                }

                // With downConvert false, "硬質塩化ビニル管" becomes "ACドレン管"; with true, the reverse
                // happens. Other pipe types are written back unchanged.
                if (!downConvert)
                {
                    // AC継手変換
                    if (originalItem.PipeTypeName == "硬質塩化ビニル管")
                    {
                        newItem.PipeTypeName = "ACドレン管";
                    }
                }
                else
                {
                    // ダウンコンバート
                    if (originalItem.PipeTypeName == "ACドレン管")
                    {
                        newItem.PipeTypeName = "硬質塩化ビニル管";
                    }
                }

                UpdateChainedItem(newItem);

                isConvert = true;
            }

            return isConvert;
        }

        #endregion


        #region --- 溶接品移設 ---
        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// 溶接品移設対応
        /// 表示中の配管経路に溶接接続されている要素の接続タイプを設定し直す
        /// </summary>
        public void Convert0A000009()
        {
            // Runs in two passes. First it collects the numbers of items whose weld connect type
            // qualifies and whose port side leads to a displayed route entity. Then it calls
            // SetWeldConnectType for each, so that call runs outside the enumeration of
            // ChainedItems.
            if (ChainedItems == null) return;

            List<short> oldNos = new List<short>();
            foreach (ChainedItem item in ChainedItems.Dictionary.Values)
            {
                if (!item.IsDelWeldConnectType()) continue;

                // A joint with no container node skips every item, since the node is fetched again
                // for each one.
                ContainerNode parentNode = GetContainerNode();

                if (parentNode == null) continue;

                // The route node is looked up on the port side matching the item's number.
                ContainerNode routeNode = parentNode.GetRouteNodeOfPortNoSide(item.No);

                if (routeNode == null) continue;
                var entity = FindEntity(routeNode.ID) as FacilityEntity;

                if (entity == null) continue;
                // The neighbour must both be a route and be showing its primitive; any other
                // entity kind leaves the item's connect type alone.
                if (!entity.IsRoute() || !entity.IsDisplayPrimitive()) continue;
                oldNos.Add(item.No);
            }

            foreach (short no in oldNos)
            {
                SetWeldConnectType(no);
            }
        }
        #endregion


        #region --- フリージョイント専用の描画用ドローメソッド ---
        /// <summary>
        /// <para>【概要】</para>
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNonePaintJoint(IDrawingSurface drawingSurface)
        {
            // rc starts false and can only be switched on; true means the joint is not painted.
            // For example, a grow-joint socket with GrowJointPaint off returns true.
            bool rc = false;

            if (PartsID.IsGrowJointSocket())
            {
                // The "|| rc" keeps a true already set by an earlier check.
                rc = !Database.PipeCenterLine.GrowJointPaint || rc;
            }

            if (PartsID.IsTuscalJointSocket())
            {
                rc = !Database.PipeCenterLine.TuscalJointPaint || rc;
            }

            // The view-direction test applies only to these two socket kinds, and only when the
            // surface is a Viewport; other surfaces skip it.
            if (PartsID.IsGrowJointSocket() ||
                PartsID.IsTuscalJointSocket())
            {
                // 見えない方向を除外
                var frame = drawingSurface as Viewport;
                if (frame != null)
                {
                    Point normal = frame.Normal;

                    // ビューの法線が継手の向きと平行な場合は描画しない
                    if (Vector.IsParallel(normal))
                    {
                        rc = true;
                    }
                }
            }


            GC.KeepAlive(this);
            return rc;
        }		// Is Non Paint Joint


        /// <summary>
        /// <para>【概要】</para>
        /// </summary>
        /// <param name="viewNormal"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsFleeJointElbow(Point viewNormal)
        {
            // Needs exactly two chained items, and both items 1 and 2 must exist; otherwise the
            // result is false.
            if (ChainedItems.Count != 2)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (GetChainedItem(1) != null && GetChainedItem(2) != null)
            {
                // Item1とitem2が垂直のときはエルボと認識しない
                if (GetChainedItem(1).Vector.IsVertical(GetChainedItem(2).Vector))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Item1とitem2が平行なときはエルボと認識しない
                if (GetChainedItem(1).Vector.IsParallel(GetChainedItem(2).Vector))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // Item1とitem2の角度が90°未満のものはエルボとは認識しない
                if (Point.Angle(GetChainedItem(1).Vector, GetChainedItem(2).Vector) < 90.0)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // viewNormalが継手の法線と垂直かを判定する
                Point ptNormal = this.Normal;

                return viewNormal.IsVertical(ptNormal);
            }
            return false;
        }		// Is Flee Joint Elbow

        /// <summary>
        /// <para>【概要】</para>
        /// フリージョイントのエルボ表現用のPrimitivesを取得します。
        /// </summary>
        /// <param name="exLength">挿入長さ</param>
        /// <param name="barbArc">ソケットをアーク表現とするフラグ</param>
        /// <param name="noBarbType">バーブを描画しないフラグ</param>
        /// <param name="delBarb">指定配管の内部のバーブを削除するフラグ</param>
        /// <param name="intr">挿入長さに基づくインターバルの値</param>
        /// <returns></returns>
        private Primitives.Primitives GetFreeJointElbowSinglePrimitives(
            IDrawingSurface drawingSurface,
            double exLength,
            [MarshalAs(UnmanagedType.U1)] bool barbArc,
            [MarshalAs(UnmanagedType.U1)] bool noBarbType,
            [MarshalAs(UnmanagedType.U1)] bool delBarb,
            double intr)
        {
            // An empty collection is returned only for a null surface; every other path returns
            // the primitives built by one of three helpers.
            ChainedItem upItem = null;
            Primitives.Primitives prims;

            ChainedItem item1;
            ChainedItem item2;
            bool downArrow;
            bool isDownStreamSideJointUp; // 継手item2が上向き(または下向き)判別

            Primitives.Primitives prims2 = new Primitives.Primitives();

            if (drawingSurface == null)
            {
                return prims2;
            }

            // These are reset before the call because GetFreeJointElbowType fills them by
            // reference to pick the branch below.
            upItem = null;
            isDownStreamSideJointUp = false;
            downArrow = false;

            item1 = GetChainedItem(1);
            item2 = GetChainedItem(2);

            GetFreeJointElbowType(drawingSurface, item1, item2, ref upItem, ref isDownStreamSideJointUp, ref downArrow);

            // With no up item, the slope-elbow drawing is used; otherwise isDownStreamSideJointUp
            // chooses between the down and up elbow helpers.
            if (upItem == null)
            {
                prims = GetFreeJointSlopeElbowSinglePrimitives(drawingSurface, item1, item2, barbArc, noBarbType, delBarb, intr, true);
            }
            else if (isDownStreamSideJointUp)
            {
                // The insertion length overrides SingleLength only when the up item is number 2
                // and exLength is not near zero. A zero exLength keeps the item's own length.
                if (upItem.No == 2 && !Calc.IsNearZero(exLength))
                {
                    upItem.SingleLength = exLength; // 挿入長さ>0なら挿入長指定として各種処理を変更

                }
                prims = GetFreeJointDnElbowSinglePrimitives(drawingSurface, upItem, barbArc, noBarbType, delBarb, intr);
            }
            else
            {
                if (upItem.No == 2)
                {
                    if (!Calc.IsNearZero(exLength))
                    {
                        upItem.SingleLength = exLength; // 挿入長さ>0なら挿入長指定として各種処理を変更
                    }
                }
                prims = GetFreeJointUpElbowSinglePrimitives(drawingSurface, upItem, barbArc, noBarbType, delBarb, intr);

                // Only the up-elbow branch adds the extra circle, stored under the key
                // "Pipe_Circle".
                if (downArrow)
                {
                    string each = "Pipe_Circle";
                    prims.Add(each, GetPrimitiveUpCircle(drawingSurface, upItem, intr));
                }
            }

            GC.KeepAlive(this);
            return prims;
        }		// Get Free Joint Elbow Single Primitives

        /// <summary>
        /// Arcの取得メソッド
        /// </summary>
        /// <param name="center">中心</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">向きベクトル</param>
        /// <param name="r">半径</param>
        /// <param name="s">始点角度</param>
        /// <param name="sweep">掃過角度</param>
        /// <returns>Arc</returns>
        private Arc GetArc(Point center, Point normal, Point vector, double r, double s, double sweep)
        {
            // Pen colour, width, pattern and CG colour are taken from the joint so the arc is
            // drawn in the joint's style; the geometry values are passed through unchanged.
            Arc arc = new Arc();
            arc.PenColor = base.PenColor;
            arc.PenWidth = base.PenWidth;
            arc.PenPattern = base.PenPattern;
            arc.CGColor = base.CGColor;
            arc.Shape.Center = center;
            arc.Shape.Normal = normal;
            arc.Shape.Vector = vector;
            arc.Shape.Radius = r;
            arc.Shape.StartAngle = s;
            arc.Shape.SweepAngle = sweep;
            return arc;
        }

        /// <summary>
        /// Circleの取得メソッド
        /// </summary>
        /// <param name="center">中心</param>
        /// <param name="normal">法線ベクトル</param>
        /// <param name="vector">向きベクトル</param>
        /// <param name="r">半径</param>
        /// <returns>Circle</returns>
        private Circle GetCircle(Point center, Point normal, Point vector, double r)
        {
            // Same styling as GetArc, but for a full circle with no start or sweep angle.
            Circle circle = new Circle();
            circle.PenColor = base.PenColor;
            circle.PenWidth = base.PenWidth;
            circle.PenPattern = base.PenPattern;
            circle.CGColor = base.CGColor;
            circle.Shape.Center = center;
            circle.Shape.Normal = normal;
            circle.Shape.Vector = vector;
            circle.Shape.Radius = r;
            return circle;
        }

        #endregion

        #region --- 空気量計測継手専用の描画用ドローメソッド ---


        /// <summary>
        /// <para>【概要】</para>
        /// 静圧計算結果にエルボの角度を備考として設定
        /// </summary>
        /// <param name="node"></param>
        /// <param name="result"></param>
        private void SetRemarkAtElbowForStaticPressure(ContainerNode node, StaticPressureResult result)
        {
            // Does nothing unless both arguments are non-null, the node has an L shape, and the
            // entity type is one of the two duct joints.
            if (result != null && node != null)
            {
                if (node.ShapeType != null && node.IsShapeL())
                {
                    if (EntityType == "Facility.Joint.SpiralDuctJoint" ||
                        EntityType == "Facility.Joint.PipeDuctJoint")
                    {
                        // The fixed 135, 90 and 45 shapes are checked in that order before any
                        // parsing of ShapeType.
                        if (node.IsShapeL135())
                        {
                            result.Remark = "135°";
                        }
                        else if (node.IsShapeL90())
                        {
                            result.Remark = "90°";
                        }
                        else if (node.IsShapeL45())
                        {
                            result.Remark = "45°";
                        }
                        else
                        {
                            // ShapeType is split at '-' and the second part holds the angle. For
                            // example, "L-60" parses to 60 and gives "60°".
                            string[] angles = node.ShapeType.Split(new Char[] { '-' });
                            string str;
                            if (angles.Length > 1)
                            {
                                string removeCharString = angles[1];
                                double parseDoubleCharString = 0;
                                bool ret = double.TryParse(removeCharString, out parseDoubleCharString);
                                if (ret)
                                {
                                    result.Remark = System.String.Format("{0}°", parseDoubleCharString);
                                }
                                else
                                {
                                    // 角度の数値部分を切り出す
                                    str = "";
                                    // Used when the text is not a plain number. Leading non-digits
                                    // are skipped, then digits and dots are collected until the
                                    // next other character. For example, "60deg" gives "60" with
                                    // no degree sign.
                                    for (int i = 0, I = removeCharString.Length; i < I; i++)
                                    {
                                        if (char.IsDigit(removeCharString[i]))
                                        {
                                            str = str + removeCharString[i].ToString();
                                        }
                                        else if (removeCharString[i] == '.')
                                        {
                                            str = str + ".";
                                        }
                                        else
                                        {
                                            if (!System.String.IsNullOrEmpty(str))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (!System.String.IsNullOrEmpty(str))
                                    {
                                        result.Remark = str;
                                    }
                                }

                            }
                            else if (this.ChainedItems != null && this.GetChainedItem(1) != null && this.GetChainedItem(2) != null)
                            {
                                double angle = Point.Angle(this.GetChainedItem(1).Vector, this.GetChainedItem(2).Vector);
                                result.Remark = System.String.Format("{0}°", Calc.Round(angle, 2));
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// <para>【概要】</para>
        /// フォルダIDに応じた集計品の分類名を取得
        /// </summary>
        /// <returns>分類名</returns>
        private string GetAggregateItemCategory()
        {
            // Folders "101" to "110" each use a translation key ending in the folder ID, so "105"
            // reads "Facility.Joint.ElJoint.105"; any other folder falls back to the "略号"
            // property.
            string category;

            if (base.PartsFolderID == "101")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.101");
            }
            else if (base.PartsFolderID == "102")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.102");
            }
            else if (base.PartsFolderID == "103")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.103");

            }
            else if (base.PartsFolderID == "104")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.104");

            }
            else if (base.PartsFolderID == "105")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.105");

            }
            else if (base.PartsFolderID == "106")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.106");

            }
            else if (base.PartsFolderID == "107")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.107");

            }
            else if (base.PartsFolderID == "108")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.108");

            }
            else if (base.PartsFolderID == "109")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.109");

            }
            else if (base.PartsFolderID == "110")
            {
                category = base.GetPartsIDLanguageTranslateText("Facility.Joint.ElJoint.110");

            }

            // 上記以外の場合、品名ＤＢの略号プロパティを取得
            else
            {
                category = base.GetPropertyValue("略号");
            }
            return category;
        }

        /// <summary>
        /// <para>【概要】</para>
        /// 
        /// T16ハッチング処理
        /// </summary>
        /// <param name="prim"></param>
        private void SetT16HatchCap(Primitive prim, IDrawingSurface drawingSurface)
        {
            // Transforms the Z axis through the surface's reverse matrix and normalises it; each
            // chained item is then compared with this direction.
            Point vec = Point.ZVector;
            string param;
            bool isHatch = true;
            Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
            vec *= reverseMatrix;

            vec = vec.UnitVector();
            // 視線方向と平行な要素がある場合はハッチング対象外
            foreach (ChainedItem chained in items.Dictionary.Values)
            {
                if (chained.Vector.IsParallel(vec))
                {
                    isHatch = false;
                    break;
                }
            }

            // When hatching applies, style 1 is set, with pitch and width read from drawing
            // settings using defaults of 1.0 and 1 when the keys are absent.
            if (isHatch)
            {
                // ハッチングパターンを指定
                prim.SetHatchStyle(1);
                // t16ハッチピッチ
                param = "StaticSettings.Facility.t16HatchPitch";
                prim.SetHatchPitch(base.DrawingSettings.GetSingle(param, (float)1.0));
                // t16ハッチ幅
                param = "StaticSettings.Facility.t16HatchhWidth";
                prim.SetHatchWidth(base.DrawingSettings.GetInt16(param, (short)1));
            }

            GC.KeepAlive(this);

        }

        /// <summary>
        /// <para>【概要】</para>
        /// 
        /// フォルダベースでの「集合排水管」を判定
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsCollectingPipeBend()
        {
            // The PartsID is built from sheet and folder only, so the check ignores anything finer
            // than the folder.
            bool rc = new PartsID(PartsSheetID, PartsFolderID).IsCollectingPipeBend();
            GC.KeepAlive(this);
            return rc;
        }

#endregion


#region --- 公開プロパティ、オーバーライド  ---
        /// <summary>
        /// <para>【概要】</para>
        /// 継手の表示ポイント位置に掛けるベースポイント
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                Point point;
                // External entities add ExternalBasePoint to BasePoint; for example, (10,0,0) plus
                // (5,5,0) gives (15,5,0).
                if (this.IsExternal)
                {
                    Point basePoint = this.ExternalBasePoint;
                    point = this.BasePoint + basePoint;
                }
                else
                {
                    point = this.BasePoint;
                }
                return point;
            }
        }

        /// <summary>
        /// <para>【概要】</para>
        /// DordeNo出力用のデータを取得
        /// </summary>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the DordeNoPoint export type produces data; every other type returns null.
            if (type != IDordeNoExport.DordeNoExportType.DordeNoPoint)
            {
                return null;
            }

            // Ten slots are allocated, but only indexes 0, 1, 3 and 4 are filled; the rest stay
            // null.
            string[] items = new string[10];

            items[0] = GUID;
            items[1] = Appellation;

            Purpose purpose = GetPurpose();
            if (purpose != null)
            {
                // A missing purpose writes an empty string rather than leaving the slot null.
                items[3] = purpose.Name;
            }
            else
            {
                items[3] = "";
            }

            items[4] = BaseFloorName;

            return items;
        }

        /// <summary>
        /// CH410対応
        /// 系統名：継手
        /// </summary>
        public virtual string YSystematicNameForValveJoint
        {
            get
            {
                return systematicNameValveJoint;
            }

            set
            {
                // Assigning the current value returns before Backup. Only real changes record a
                // backup, and Backup runs before the field is overwritten.
                if (systematicNameValveJoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                systematicNameValveJoint = value;
            }
        }

        /// <summary>
        /// CH410対応
        /// 系統番号：継手
        /// </summary>
        public virtual short YSystematicNumberForValveJoint
        {
            get
            {
                return systematicNumValveJoint;
            }

            set
            {
                // Same rule as the name setter: equal values skip Backup, and changes back up
                // before writing.
                if (systematicNumValveJoint == value)
                {
                    return;
                }
                Backup();
                systematicNumValveJoint = value;
            }
        }

        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// 系統名と系統番号が設定されているか
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsExistSystematicValue()
        {
            // Both parts are required; for example, name "A" with number 0 gives false, as does an
            // empty name with number 3.
            if (!string.IsNullOrEmpty(systematicNameValveJoint) &&
                systematicNumValveJoint > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// <para>【概要】</para>
        /// 継手　書式化されたサイズ表示を取得
        /// </summary>
        public virtual string FormatedSize
        {
            get
            {

                // Branches are tried in order: thin and thick electric pipe first, then the item
                // name rules, then the size of item 1, then the "略号" value alone.
                string ret = "";
                string partsItemName;
                string symbol;

                if (IsElPipeThin())
                {
                    GetParameter("PipeSize", ref ret);
                    // For example, a PipeSize of "25" becomes "C25" here and "G25" in the thick
                    // branch.
                    ret = "C" + ret;
                }
                else if (IsElPipeThick())
                {
                    GetParameter("PipeSize", ref ret);
                    ret = "G" + ret;
                }
                else
                {
                    partsItemName = PartsItemName;

                    if (IsAirVolumeMeasurementPort())
                    {
                        // 外保温厚→略号
                        string before = "外保温厚";
                        // For an air-volume measurement port, the text "外保温厚" inside the item name
                        // is replaced with the "略号" value; a null name is treated as empty.
                        ret = (partsItemName ?? "").Replace(before, base.GetPropertyValue("略号"));
                    }
                    else if (!string.IsNullOrEmpty(partsItemName) && !IsEqualsPartsData("動作タイプ", "Junction"))
                    {
                        partsItemName = partsItemName.TrimEnd();
                        ret = base.GetPropertyValue("略号") + partsItemName;
                    }
                    else if (!string.IsNullOrEmpty(partsItemName))
                    {
                        ret = partsItemName;
                    }
                    else if (GetChainedItem(1) != null)
                    {
                        symbol = "略号";
                        // Without an item name, the "略号" value is joined with item 1's first size
                        // value.
                        ret = base.GetPropertyValue(symbol) + GetChainedItem(1).Size.Value1.ToString();
                    }
                    else
                    {
                        ret = base.GetPropertyValue("略号");
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// 継手　Option文字列取得修正処理
        /// </summary>
        public override string OptionNames
        {
            get
            {
                // Settings are loaded again on every read. Names come first from the joint
                // exchange name, then from destination data. Each source is padded with empty
                // strings up to its option count, so this string and Options line up entry by
                // entry.
                List<string> names = new List<string>();
                ExchangeNameSettings ens = new ExchangeNameSettings();
                ens.LoadJoint(DocumentSettings);

                // 継手交換名の取得 フォルダ毎の名称が登録されているとき
                ExchangeNameSetting jointExchanegName = ens.GetJointExchangeName(PartsID.FullID);
                if (jointExchanegName != null)
                {
                    if (jointExchanegName.NamesOfOption.Count >= 1)
                        names.AddRange(jointExchanegName.NamesOfOption);
                    // Example: three options and one name add that name followed by two empty
                    // strings.
                    int value = jointExchanegName.Options.Count - jointExchanegName.NamesOfOption.Count;
                    if (value > 0)
                    {
                        for (int i = value; i > 0; i--)
                        {
                            names.Add("");
                        }
                    }
                }

                if (IsDestinationOptionsEnable())
                {
                    // 出荷先選択データの取得
                    DestinationData dd = GetDestinationData();
                    if (dd != null)
                    {
                        // Destination data is padded the same way, after the exchange-name
                        // entries.
                        IList<string> selectNames = dd.OptionNames;
                        IList<string> selectOption = dd.Options;
                        if (selectNames.Count >= 1)
                            names.AddRange(selectNames);
                        int value = selectOption.Count - selectNames.Count;
                        if (value > 0)
                        {
                            for (int i = value; i > 0; i--)
                            {
                                names.Add("");
                            }
                        }
                    }
                }
                string optionName = string.Join(",", names);

                GC.KeepAlive(this);
                return optionName;
            }
        }

        /// <summary>
        /// 継手　Option取得修正処理
        /// </summary>
        public override string Options
        {
            get
            {
                // Mirrors OptionNames with the roles swapped: each source's options are padded
                // with empty strings up to its name count, giving both strings the same number of
                // comma-separated entries.
                List<string> names = new List<string>();
                ExchangeNameSettings ens = new ExchangeNameSettings();
                ens.LoadJoint(DocumentSettings);
                // 継手交換名の取得 フォルダ毎の名称が登録されているとき
                ExchangeNameSetting jointExchanegName = ens.GetJointExchangeName(PartsID.FullID);
                if (jointExchanegName != null)
                {
                    if (jointExchanegName.Options.Count >= 1)
                        names.AddRange(jointExchanegName.Options);
                    int value = jointExchanegName.NamesOfOption.Count - jointExchanegName.Options.Count;
                    if (value > 0)
                    {
                        for (int i = value; i > 0; i--)
                        {
                            names.Add("");
                        }
                    }
                }

                if (IsDestinationOptionsEnable())
                {
                    // 出荷先選択データの取得
                    DestinationData dd = GetDestinationData();
                    if (dd != null)
                    {
                        IList<string> selectNames = dd.OptionNames;
                        IList<string> selectOption = dd.Options;

                        if (selectOption.Count >= 1)
                            names.AddRange(selectOption);
                        int value = selectNames.Count - selectOption.Count;
                        if (value > 0)
                        {
                            for (int i = value; i > 0; i--)
                            {
                                names.Add("");
                            }
                        }
                    }
                }
                string optionName = string.Join(",", names);

                GC.KeepAlive(this);
                return optionName;
            }
        }

        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// 断熱材情報に適用可能かを判別
        /// </summary>
        public override bool EnablePropertyInsulation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // True only when the joint is neither electric nor a collecting pipe bend at
                // folder level.
                if (!IsElectric() && !IsCollectingPipeBend())
                {
                    return true;
                }
                return false;
            }
        }
#endregion


#region --- 公開関数 ---
        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// コンテナのパラメータ関係の処理
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetContainerParameter(string name, string value)
        {
            // Only the name "Joint" is handled and returns true, even when there is no container
            // or the value is unusable; every other name returns false.
            string[] path;
            Container container;
            PartsFolder folder;
            string shapeType;
            char[] separator;

            string cap = null;
            string iniFiles = null;
            string name1 = null;
            string name2 = null;
            string workPath;
            byte check;

            container = FindEntity(ContainerID) as Container;
            if (container == null)
            {
                if (name == "Joint")
                {
                    GC.KeepAlive(this);
                    return true;
                }

                return false;
            }

            if (name == "Joint")
            {
                separator = new Char[1];
                separator[0] = '|';
                // The value is split at '|' and only the first segment is used as the parts path.
                path = value.Split(separator);
                if (path != null && path.Length > 0 && !string.IsNullOrEmpty(path[0]) &&
                    Database != null && GetPartsSheets() != null)
                {
                    cap = null;
                    iniFiles = null;
                    name1 = null;
                    name2 = null;
                    bool convOrEl = false;
                    // SplitCapPath fills cap, iniFiles, name1 and name2 by reference from that
                    // path.
                    PartsSubSet.SplitCapPath(path[0], ref cap, ref iniFiles, ref name1, ref name2);

                    // When iniFiles is present, the container first tries a change to a joint with
                    // cleanout, flagged by whether name1 is non-empty; success returns at once and
                    // skips SetWorkPath.
                    if (!string.IsNullOrEmpty(iniFiles))
                    {
                        check = (byte)(!String.IsNullOrEmpty(name1) ? 1 : 0);
                        if (container.JointChangeToJointWithCleanout(this, path[0], (check != 0), convOrEl))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }

                    // The shape type stays empty when the folder cannot be found, and SetWorkPath
                    // is still called with it.
                    shapeType = "";
                    workPath = path[0];
                    folder = GetPartsSheets().GetPartsFolder(workPath);
                    if (folder != null)
                    {
                        shapeType = folder.GetPropertyValue("形状タイプ");
                    }

                    container.SetWorkPath(cap, shapeType, base.ID);
                }

                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 要素長さ寸法変位報告のための寸法取得
        /// </summary>
        /// <param name="chainItemNo"></param>
        private double GetMutationLength(short chainItemNo)
        {
            // Returns the catalog length minus the current length, replaced by 0 or by max minus
            // min when limit values are found. It returns 0 when the catalog item cannot be built.
            ChainedItem partsItem;
            double length;
            double max, min, itemLength;
            int iFolder;
            Databases.PartsItem facilityPartsItem;
            Databases.PartsAlignmentInfo alignInfo;
            string paramName;
            string minMaxMutation = "";

            facilityPartsItem = GetPartsItem();
            if (facilityPartsItem == null)
            {
                return 0;
            }

            alignInfo = PartsAlignmentInfo;

            // The catalog item is rebuilt from the parts item, the entity's value parameters and
            // the placement alignment, so its length reflects the current parameters.
            partsItem = FacilityEntity.GetChainedItem(chainItemNo, facilityPartsItem, ValueParameter, null, alignInfo);
            if (partsItem == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            length = partsItem.Length - items[chainItemNo].Length;
            // Item numbers start at 1 while ChainNumbers is zero-based, so item 1 reads
            // ChainNumbers[0].
            iFolder = chainItemNo - 1; // 要素番号を配列番号に合わせる
            paramName = MutationMax + ChainNumbers[iFolder];
            // A per-element limit is looked up first, falling back to the shared MutationMax key;
            // with neither present, the raw difference is returned.
            minMaxMutation = get_PartsSystemData(paramName);
            // 要素別の値がない場合は共通の値を使用
            if (string.IsNullOrEmpty(minMaxMutation))
            {
                minMaxMutation = get_PartsSystemData(MutationMax);
            }

            if (!string.IsNullOrEmpty(minMaxMutation))
            {
                max = StringConvert.ToDouble(minMaxMutation);

                itemLength = items[chainItemNo].Length;
                if (items[chainItemNo].InsertTypeName == "オス")
                {
                    // Example: max 200 and min 50, with length 30 plus insert 10, gives 40, which
                    // is below min, so the result is 150; a total of 250 exceeds max and gives 0.
                    itemLength += items[chainItemNo].InsertLength; // オスの場合挿入長を加算
                }

                if (itemLength > max)
                {
                    length = 0;
                }
                else
                {
                    paramName = MutationMin + ChainNumbers[iFolder];
                    minMaxMutation = get_PartsSystemData(paramName);

                    // 要素別の値がない場合は共通の値を使用
                    if (string.IsNullOrEmpty(minMaxMutation))
                    {
                        minMaxMutation = get_PartsSystemData(MutationMin);
                    }
                    if (!string.IsNullOrEmpty(minMaxMutation))
                    {
                        min = StringConvert.ToDouble(minMaxMutation);
                        if (itemLength < min)
                        {
                            length = max - min;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return length;
        }

        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// 要素長さ寸法変位報告のための寸法取得
        /// </summary>
        private double GetMutationLength()
        {
            // Returns the mutation item's length, adding the insert length for "オス"; for example,
            // 100 and 20 give 120. It returns 0 when there is no positive item number or no item.
            ChainedItem item;
            short mutationItemNo;

            mutationItemNo = GetMutationChainedItemNo();
            if (mutationItemNo > 0)
            {
                item = GetChainedItem(mutationItemNo);
                if (item != null)
                {
                    //2013/7/12 v3.00.01 オスの場合は挿入長を含めた長さとする
                    if (item.InsertTypeName == "オス")
                    {
                        GC.KeepAlive(this);
                        return (item.InsertLength + item.Length);
                    }
                    return item.Length;
                }
            }
            return 0;
        }

        /// <summary>
        /// <para>【概要】</para>
        /// <para>【説明】</para>
        /// 要素長さ寸法変位のための寸法設定
        /// </summary>
        /// <param name="length"></param>
        private void SetMutationLength(double length)
        {
            ChainedItem item;
            double setLength;
            short mutationItemNo;
            double min = default, max = default;

            // Max and min are filled by reference together with the item number.
            mutationItemNo = GetMutationChainedItemNo(ref max, ref min);
            if (mutationItemNo > 0)
            {
                setLength = length;
                // A non-zero length up to max is raised to min if below it; a length over max, or
                // zero, becomes max. Example with max 300 and min 50: 20 gives 50, 400 gives 300,
                // and 0 gives 300.
                if (max >= length && length != 0)
                {
                    if (min > length)
                    {
                        // 短い方は最小値にそろえる
                        setLength = min;
                    }
                }
                else
                {
                    // 長い方は超えられないので限界値にセットする
                    setLength = max;
                }

                item = GetChainedItem(mutationItemNo);
                if (item != null)
                {
                    // オスの場合は、設定された長さから挿入長を減じた値にする
                    if (item.InsertTypeName == "オス")
                    {
                        // For "オス" the insert length is removed, so 300 with insert 20 stores 280
                        // as the element length.
                        setLength -= item.InsertLength;
                    }
                    // 構成要素の長さと座標をそろえる
                    Point basePoint = item.CenterPoint;
                    Point pp = item.Vector * setLength;
                    Point point = basePoint + pp;
                    item.Point = point;
                    item.Length = setLength;
                    UpdateChainedItem(item);
                    // A request of zero clears the "SetMutationLength" property, even though the
                    // item was set to max above; any other request stores "True".
                    if (length == 0)
                    {
                        ResetPropertyValue("SetMutationLength");
                    }
                    else
                    {
                        bool value = true;
                        string name = "SetMutationLength";
                        SetPropertyValue(name, value.ToString());
                    }
                }
            }

            GC.KeepAlive(this);

        }

#endregion

    }	// class Joint
}
