/*
 * Holds one popped branch on a pasted route: its route ID, the IDs of the members to move, its
 * point on the main route, its move and direction vectors, a flag and a size. Instances are
 * compared in pairs. IsOverLap, IsNearConnectRoute and IsDirectionPoint test how another record
 * lies relative to this one, GetMoveVector and GetBasePointMoveVector derive offsets from the
 * pair, and Swap exchanges their contents. Every one of these methods reads the argument's fields
 * directly, so the argument must not be null.
 */
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Commands.Common
{
    public class PastePopInRouteInfo
    {
        /// <summary>
        /// ペーストルートID
        /// </summary>
        public uint EdgeRouteID;

        /// <summary>
        /// 移動する配管部材のIDリスト
        /// </summary>
        public List<uint> MoveIDs;

        /// <summary>
        /// 主配管との交点
        /// </summary>
        public Point OnPoint;

        /// <summary>
        /// 移動ベクトル
        /// </summary>
        public Point MoveVector;

        /// <summary>
        /// 移動ベクトルが設定されているかのフラグ
        /// </summary>
        public int MoveVectorFlag;

        /// <summary>
        /// 方向ベクトル
        /// ポップ配管部材同士を見ての方向
        /// </summary>
        public Point DirectionVector;

        /// <summary>
        /// ポップ分岐点の移動サイズ
        /// </summary>
        public double Size;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="routeID">ペーストルートID</param>
        /// <param name="moveIDs">移動する配管部材のIDリスト</param>
        /// <param name="onMainRoutePoint">主配管との交点</param>
        /// <param name="moveVector">移動ベクトル</param>
        /// <param name="moveVectorFlag">移動ベクトルが設定されているかのフラグ</param>
        /// <param name="directionVector">方向ベクトル</param>
        /// <param name="size">ポップ分岐点の移動サイズ</param>
        public PastePopInRouteInfo(uint routeID, List<uint> moveIDs, Point onMainRoutePoint,
            Point moveVector, int moveVectorFlag, Point directionVector, double size)
        {
            // Every argument is stored as given, with no checks, so a null list or any flag value
            // is kept; MoveIDs refers to the caller's list itself, so later edits to that list
            // show up here.
            this.EdgeRouteID = routeID;
            this.MoveIDs = moveIDs;
            this.OnPoint = onMainRoutePoint;
            this.MoveVector = moveVector;
            this.MoveVectorFlag = moveVectorFlag;
            this.DirectionVector = directionVector;
            this.Size = size;
        }

        /// <summary>
        /// オーバーラップ判定
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        /// <returns></returns>
        public bool IsOverLap(PastePopInRouteInfo info)
        {
            // 移動ベクトルの設定がある場合
            if (this.MoveVectorFlag == 0x00 && info.MoveVectorFlag == 0x00)
            {
                // 移動ベクトルが同じ向きでない
                if (!(this.MoveVector.IsSameDirection(info.MoveVector)))
                {
                    // オーバーラップしない
                    return false;
                }
            }
            // 移動ベクトルの設定がない場合
            else
            {
                // 移動ベクトルが平行でない
                if (!(this.MoveVector.IsParallel(info.MoveVector)))
                {
                    // オーバーラップしない
                    return false;
                }
            }

            // Reached only if the move vectors pass: IsSameDirection when both flags are 0,
            // otherwise the looser IsParallel, even if just one flag is non-zero. Overlap then
            // also needs a positive ComponentsOfVector between the direction vectors, and zero
            // counts as no overlap.
            if (this.DirectionVector.ComponentsOfVector(info.DirectionVector) <= 0)
            {
                // オーバーラップしない
                return false;
            }

            // オーバーラップする
            return true;
        }

        /// <summary>
        /// 主配管において、ポップ交点の距離が近いかの判定
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        /// <returns></returns>
        public bool IsNearConnectRoute(PastePopInRouteInfo info)
        {
            // The unit vector points from this intersection toward the other's; the result is true
            // only when it has a positive ComponentsOfVector with this DirectionVector, and zero
            // gives false.
            Point direction = (info.OnPoint - this.OnPoint).UnitVector();
            if (direction.ComponentsOfVector(this.DirectionVector) > 0)
            {
                // 近い
                return true;
            }
            // 近くない
            return false;
        }

        /// <summary>
        /// 自分と判定対象のポップ情報を入れ替える
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        public void Swap(PastePopInRouteInfo info)
        {
            // The temporary copy is needed because this object's fields are overwritten before
            // info receives them; afterwards the MoveIDs list references are exchanged, not the
            // list contents.
            PastePopInRouteInfo temp = new PastePopInRouteInfo(this.EdgeRouteID, this.MoveIDs, this.OnPoint, this.MoveVector,
                this.MoveVectorFlag, this.DirectionVector, this.Size);

            this.EdgeRouteID = info.EdgeRouteID;
            this.MoveIDs = info.MoveIDs;
            this.OnPoint = info.OnPoint;
            this.MoveVector = info.MoveVector;
            this.MoveVectorFlag = info.MoveVectorFlag;
            this.DirectionVector = info.DirectionVector;
            this.Size = info.Size;

            info.EdgeRouteID = temp.EdgeRouteID;
            info.MoveIDs = temp.MoveIDs;
            info.OnPoint = temp.OnPoint;
            info.MoveVector = temp.MoveVector;
            info.MoveVectorFlag = temp.MoveVectorFlag;
            info.DirectionVector = temp.DirectionVector;
            info.Size = temp.Size;
        }

        /// <summary>
        /// ポップ移動ベクトル取得
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        /// <returns></returns>
        public Point GetMoveVector(PastePopInRouteInfo info)
        {
            // Only the argument's Size is used: with this.Size 3 and info.Size 2 the factor is (2
            // + 3) * 2 = 10 times this MoveVector.
            Point vector = this.MoveVector * (info.Size + this.Size) * 2.0;
            return vector;
        }

        /// <summary>
        /// 対象ポップ分岐点ベース座標の移動ベクトル取得
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        /// <returns></returns>
        public Point GetBasePointMoveVector(PastePopInRouteInfo info)
        {
            // 対象ポップ分岐点ベース座標の主配管上の交点
            Point basePoint = Plane.Project(info.OnPoint, this.MoveVector, this.OnPoint);
            // 移動ベクトル
            Point vector = basePoint - this.OnPoint;
            // The offset is measured from this.OnPoint to the projected point, so it depends on
            // this MoveVector, not the argument's.
            return vector;
        }

        /// <summary>
        /// 接続点が前後関係にどちらかか
        /// </summary>
        /// <param name="info">ポップ図形情報</param>
        /// <returns></returns>
        public bool IsDirectionPoint(PastePopInRouteInfo info)
        {
            // 自ポップ分岐点ベース座標の主配管上の交点
            Point basePoint = Plane.Project(this.OnPoint, this.MoveVector, info.OnPoint);
            // When IsNear finds the projected point on info.OnPoint, false is returned before the
            // sign test.
            if (basePoint.IsNear(info.OnPoint))
            {
                // 前後関係ではない
                return false;
            }
            Point vector = basePoint - info.OnPoint;
            // Only a negative ComponentsOfVector against this MoveVector gives true; zero and
            // positive values both give false.
            if (vector.ComponentsOfVector(this.MoveVector) < 0)
            {
                // 前
                return true;
            }
            // 後
            return false;
        }

    }
}
