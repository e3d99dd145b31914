/*
 * Builds the editing trackers an entity offers on a drawing surface: moving points along an axis
 * or on a plane, changing angles and radii, moving, rotating and deleting pieces, adding and
 * deleting points, linking to a block, and changing machine parameters. Most factories follow one
 * path: some first test an axis or the view direction against the surface's transform and return
 * null when that test fails, then pack their arguments into a pipe-separated TrackerInfo string
 * and pass it with a command name and position to CreateBasicTracker or CreateBasicOnLineTracker.
 * A null from that call is returned unchanged. Otherwise colour, cursor, type and mode are set,
 * and most factories fill the {0} placeholder of the tracker's tooltip with a display name.
 * Shorter overloads forward to the full version with fixed defaults, and callers must treat null
 * as no tracker.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Forms;

namespace ValleLia.Entities
{
    public abstract partial class Entity : DbEntity
    {
        #region 共通トラッカー初期化処理

        /// <summary>
        /// 基準軸上の点移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="vector">基準軸</param>
        /// <param name="baseValue">基準軸上の基準値</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyLeadCenterPointOnAxisTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector, double baseValue)
        {
            // The axis is mapped through the surface's TransformMatrix before the IsNearXY test,
            // so the outcome depends on how the axis appears in this view; the info string below
            // is built from the vector argument, not from wVector.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            // When the transformed axis IsNearXY, no tracker is created and null is returned, so
            // callers must expect null for views where this holds.
            if (wVector.IsNearXY())
            {
                // GC.KeepAlive keeps this entity reachable up to this point on the early return as
                // well as on the success path.
                GC.KeepAlive(this);
                return null;
            }
            // Fields in order: name, basePoint, vector, LayoutID, ViewportID, baseValue and the
            // fixed word Non. For name A and baseValue 2.5 the end of the string reads |2.5|Non.
            // string.Format uses the current culture here, so a double such as 2.5 may be written
            // with a comma as decimal separator in some cultures.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|Non", name, basePoint, vector, drawingSurface.LayoutID, drawingSurface.ViewportID, baseValue);
            // CreateBasicTracker receives the position, the command name Cmd.Common.ModifyOnAxis
            // and the info string; if it yields null, that null goes straight back to the caller.
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyOnAxis", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // Colour Color064, the ModifyOnAxis cursor and Mode Move are the settings this tracker
            // shares with the measure and near-point trackers below; Type is left as
            // CreateBasicTracker set it.
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            // The tooltip text of the created tracker is used as a format string whose {0} is
            // replaced with Application.Names(name). Text without {0} stays unchanged, while a
            // placeholder numbered above {0} makes string.Format throw FormatException.
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 計測点移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="vector">基準軸</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyPointOfMeasureTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector)
        {
            // Same transformed-axis test as the axis tracker: null is returned when the vector,
            // seen through TransformMatrix, IsNearXY.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Only name, basePoint and vector are packed; unlike the axis tracker there is no
            // layout, viewport or base value, and the command is Cmd.Common.ModifyPointOfMeasure.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name, basePoint, vector);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPointOfMeasure", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // Colour, cursor and mode match the axis tracker, so only the command and the info
            // string set the two apart.
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 指定平面上での点の移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="normal">平面の法線</param>
        /// <param name="vector">指定ベクトル</param>
        /// <param name="isMovePart">一部移動</param>
        /// <param name="isAdditionalPointToBasePoint">もう一つの基準点</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyOnPlaneTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, bool isMovePart, bool isAdditionalPointToBasePoint)
        {
            // No view test is made here, so this method returns null only when CreateBasicTracker
            // does. bool values format as True or False, so with the flag off the info ends in
            // |False.
            string wTrackerInfo = $"TrackerInfo|{name}|{basePoint}|{normal}|{vector}|{isAdditionalPointToBasePoint}";
            string wName = "Cmd.Common.ModifyOnPlane";
            // isMovePart selects a separate command, Cmd.Common.ModifyOnPlane.MovePart, instead of
            // adding a field to the info string.
            if (isMovePart)
            {
                wName += ".MovePart";
            }
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, wName, wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // ClientColorNo is not assigned, so the colour stays as CreateBasicTracker set it;
            // only type, cursor and mode are set.
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyOnPlane);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// Forwards with isAdditionalPointToBasePoint set to false.
        /// </summary>
        protected Tracker CreateModifyOnPlaneTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, bool isMovePart)
        {
            return this.CreateModifyOnPlaneTracker(drawingSurface, name, point, basePoint, normal, vector, isMovePart, false);
        }
        /// <summary>
        /// Forwards with isMovePart false, which in turn passes isAdditionalPointToBasePoint false,
        /// so the plain Cmd.Common.ModifyOnPlane command is used.
        /// </summary>
        protected Tracker CreateModifyOnPlaneTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector)
        {
            return this.CreateModifyOnPlaneTracker(drawingSurface, name, point, basePoint, normal, vector, false);
        }
     
        /// <summary>
        /// 点の移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="pointName">点名称</param>
        /// <param name="colorNo">ラバーバンドの色No</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, string pointName, SystemColorNo colorNo)
        {
            // The info carries name and basePoint only; the offset tracker below uses the same
            // command and differs only by a trailing ModifyOffset field.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}", name, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // colorNo is the rubber-band colour from the caller; the overloads below pass Color060
            // when none is given.
            wTracker.ClientColorNo = colorNo;
            wTracker.CursorName = nameof(Cursors.ModifyPoint);
            wTracker.Type = TrackerType.Non;
            wTracker.Mode = TrackerMode.Move;
            // The placeholder is filled with pointName as given, not Application.Names(name); the
            // overloads without pointName pass Application.Names(name), so their tooltips match
            // the other trackers.
            wTracker.ToolTipText = string.Format(wTracker.ToolTipText, pointName);
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// Derives pointName from Application.Names(name) and keeps the caller's colour.
        /// </summary>
        protected Tracker CreateModifyPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint,SystemColorNo colorNo)
        {
            Tracker wTracker= this.CreateModifyPointTracker(drawingSurface, name, point, basePoint, Application.Names(name), colorNo);
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// Keeps the caller's pointName and uses the default colour Color060.
        /// </summary>
        protected Tracker CreateModifyPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint,  string pointName)
        {
            return this.CreateModifyPointTracker(drawingSurface, name, point, basePoint, pointName, SystemColorNo.Color060);
        }
        /// <summary>
        /// Applies both defaults: pointName from Application.Names(name) and colour Color060.
        /// </summary>
        protected Tracker CreateModifyPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            Tracker wTracker = this.CreateModifyPointTracker(drawingSurface, name, point, basePoint, Application.Names(name), SystemColorNo.Color060);
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 移動量（オフセット量）トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="pointName">点名称</param>
        /// <param name="colorNo">ラバーバンドの色No</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyOffsetTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, string pointName, SystemColorNo colorNo)
        {
            // Shares the Cmd.Common.ModifyPoint command with the point tracker; the third field
            // ModifyOffset is the only difference in what reaches CreateBasicTracker.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|ModifyOffset", name, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // Unlike CreateModifyPointTracker, Type is not set here, so it keeps whatever
            // CreateBasicTracker gave it; the tooltip is filled from Application.Names(name).
            wTracker.ClientColorNo = colorNo;
            wTracker.CursorName = nameof(Cursors.ModifyPoint);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// Forwards with Application.Names(name) as point name and colour Color060.
        /// </summary>
        protected Tracker CreateModifyOffsetTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            Tracker wTracker = this.CreateModifyOffsetTracker(drawingSurface, name, point, basePoint, Application.Names(name), SystemColorNo.Color060);
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 基準軸に沿った近くの点への移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="vector">基準軸</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyNearPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector)
        {
            // Null when the axis, transformed by TransformMatrix, IsNearXY, as in the axis and
            // measure trackers.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Same three fields as the measure tracker; only the command,
            // Cmd.Common.ModifyNearPoint, differs.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name, basePoint, vector);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyNearPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 指定平面上角度トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">中心点</param>
        /// <param name="normal">指定平面の法線</param>
        /// <param name="vector">指定ベクトル</param>
        /// <param name="startAngle">移動開始角度</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyAngleTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startAngle)
        {
            // Here the view's Z direction, not the given vector, is tested: Point.ZVector is
            // mapped through TransformReverseMatrix, and if the result IsVertical to the plane
            // normal the method returns null.
            Point wVector = Point.ZVector;
            Matrix wMatrix = drawingSurface.TransformReverseMatrix;
            wVector *= wMatrix;
            if (wVector.IsVertical(normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            // Fields in order: name, basePoint as centre, normal, vector and startAngle.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", name, basePoint, normal, vector, startAngle);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyAngle", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            // Type Non and the ModifyAngle cursor set this apart from the axis trackers, which
            // keep the Type given by CreateBasicTracker.
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyAngle);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 円半径調整トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">中心点</param>
        /// <param name="normal">指定平面の法線</param>
        /// <param name="vector">指定ベクトル</param>
        /// <param name="startValue">移動開始値</param>
        /// <param name="enableOpposite">反対方向への移動を有効にする</param>
        /// <param name="moveOnPlane">円の移動平面</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyRadiusOfCircleTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startValue, bool enableOpposite, bool moveOnPlane)
        {
            // Same transformed-axis test as the axis trackers, even though this tracker also takes
            // a plane normal.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Seven fields, with enableOpposite and moveOnPlane written as True or False after
            // startValue; the shorter overload below writes only five, so the same command is
            // given either five or seven fields.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|{6}", name, basePoint, normal, vector, startValue, enableOpposite, moveOnPlane);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyRadiusOfCircle", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            // Type is Discrete, and no tooltip formatting follows, so the tooltip stays as
            // CreateBasicTracker left it and GC.KeepAlive is not called before returning.
            wTracker.Type = TrackerType.Discrete;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            return wTracker;
        }
        /// <summary>
        /// Repeats the full overload's body rather than forwarding to it, and leaves enableOpposite
        /// and moveOnPlane out of the info.
        /// </summary>
        protected Tracker CreateModifyRadiusOfCircleTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startValue)
        {
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Five fields in order: name, basePoint, normal, vector and startValue.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", name, basePoint, normal, vector, startValue);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyRadiusOfCircle", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.Type = TrackerType.Discrete;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            return wTracker;
        }
        /// <summary>
        /// 折曲半径調整トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">中心点</param>
        /// <param name="vector">指定ベクトル</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyRadiusOfBendTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector)
        {
            // Same transformed-axis test as the other axis trackers.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // The last field is the fixed text 0.0, so the info always holds name, basePoint,
            // vector and 0.0 after the TrackerInfo word.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|0.0", name, basePoint, vector);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyRadiusOfBend", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // Color062 is the colour this bend tracker shares with the piece rotate tracker.
            wTracker.ClientColorNo = SystemColorNo.Color062;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 補助点を主に移動する移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyMoveWithAuxiliaryPointMoveTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            // The info is name and basePoint, as for the piece move tracker; the command is what
            // differs.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}", name, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyMoveWithAuxiliaryPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color060;
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyPoint);
            // Mode is DrawingNear, not Move, while colour, type and cursor match the piece move
            // tracker.
            wTracker.Mode = TrackerMode.DrawingNear;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 図形の移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyPieceMoveTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            // No view test is made, so null can come only from CreateBasicTracker.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}", name, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPieceMove", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // Colour Color060, Type Non, the ModifyPoint cursor and Mode Move.
            wTracker.ClientColorNo = SystemColorNo.Color060;
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyPoint);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 図形の回転トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">回転中心</param>
        /// <param name="normal">指定平面の法線</param>
        /// <param name="vector">基準軸</param>
        /// <param name="startAngle">回転時の最初の角度</param>
        /// <param name="trackerAngle">ツール表示位置の角度</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyPieceRotateTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector, double startAngle, double trackerAngle)
        {
            // Same test as the angle tracker: the view Z axis, mapped through
            // TransformReverseMatrix, must not be IsVertical to normal, or null is returned.
            Point wVector = Point.ZVector;
            Matrix wMatrix = drawingSurface.TransformReverseMatrix;
            wVector *= wMatrix;
            if (wVector.IsVertical(normal))
            {
                GC.KeepAlive(this);
                return null;
            }
            // Field order differs from the axis tracker: LayoutID and ViewportID come straight
            // after name, before basePoint, normal, vector and startAngle; trackerAngle is not
            // written to the info and only places the tracker.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|{6}", name, drawingSurface.LayoutID, drawingSurface.ViewportID, basePoint, normal, vector, startAngle);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPieceRotate", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // The offset starts as a vector of length 24 along X, is rotated about Z by
            // trackerAngle and then rounded with Round(0). With trackerAngle 0 it stays (24, 0,
            // 0), which gives Offset.Width 24 and Offset.Height 0.
            Point wOffset = new Point(24.0, 0.0, 0.0);
            wOffset.RotateZ(trackerAngle);
            wOffset.Round(0);
            wTracker.ClientColorNo = SystemColorNo.Color062;
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyAngle);
            wTracker.Mode = TrackerMode.DrawingNear;
            // Width takes X while Height takes the negated Y, so a rotated vector with Y 24 gives
            // Height -24; the int casts drop any fraction left after rounding.
            wTracker.Offset.Width = (int)wOffset.X;
            wTracker.Offset.Height = -((int)wOffset.Y);
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 選択した図形の削除トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">基準点</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyPieceDeleteTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            // The info is name and basePoint; colour Color067 and the DeletePoint cursor are
            // shared with CreateDeletePointTracker.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}", name, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyPieceDelete", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color067;
            wTracker.CursorName = nameof(Cursors.DeletePoint);
            // DrawingNear mode, as for the other delete and add-point trackers in this file.
            wTracker.Mode = TrackerMode.DrawingNear;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 移動による延長トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="vector">現在の移動ベクトル</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyTrimLengthTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector)
        {
            // Same transformed-axis test, applied to the current move vector.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name, basePoint, vector);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyTrimLength", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            // No ClientColorNo is assigned, so the colour comes from CreateBasicTracker; the
            // cursor is ModifyTrimLength.
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.ModifyTrimLength);
            wTracker.Mode = TrackerMode.Move;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 削除点トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">基準点</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateDeletePointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            // The info holds the name alone.
            string wTrackerInfo = string.Format("TrackerInfo|{0}", name);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.DeletePoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color067;
            wTracker.CursorName = nameof(Cursors.DeletePoint);
            wTracker.Mode = TrackerMode.DrawingNear;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 追加点トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="multiple">マルチプルモード</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateAddPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, bool multiple)
        {
            // Field order is name, multiple, basePoint, with multiple written as True or False.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name, multiple, basePoint);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.AddPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.AddPoint);
            wTracker.Mode = TrackerMode.DrawingNear;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// Forwards with multiple false, so for name A the info begins TrackerInfo|A|False| and
        /// then the base point.
        /// </summary>
        protected Tracker CreateAddPointTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
        {
            return this.CreateAddPointTracker(drawingSurface, name, point, basePoint, false);
        }
        /// <summary>
        /// 指定線上上に追加点トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="s">線の始点</param>
        /// <param name="e">線の終点</param>
        /// <param name="basePoint">基準点</param>
        /// <param name="multiple">マルチプルモード</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateAddPointOnLineTracker(IDrawingSurface drawingSurface, string name, Point s, Point e, Point basePoint,bool multiple)
        {
            // With multiple true the info matches the three fields of CreateAddPointTracker; with
            // false it holds only the name.
            string wTrackerInfo;
            if (multiple)
            {
                wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name,multiple, basePoint);
            }
            else
            {
                wTrackerInfo = string.Format("TrackerInfo|{0}", name);
            }
            // CreateBasicOnLineTracker takes the line ends s and e in place of a single point,
            // under the same Cmd.Common.AddPoint command as the point version.
            Tracker wTracker = this.CreateBasicOnLineTracker(drawingSurface, s, e, "Cmd.Common.AddPoint", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.Type = TrackerType.Non;
            wTracker.CursorName = nameof(Cursors.AddPoint);
            wTracker.Mode = TrackerMode.DrawingNear;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// ブロックにリンクするトラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateLinkTracker(IDrawingSurface drawingSurface, string name, Point point)
        {
            // The info holds the name alone.
            string wTrackerInfo = string.Format("TrackerInfo|{0}", name);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.Link", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color065;
            wTracker.Type = TrackerType.Non;
            // The cursor name is the literal Link rather than a nameof of a Cursors member; no
            // tooltip formatting follows and GC.KeepAlive is not called on this path.
            wTracker.CursorName = "Link";
            wTracker.Mode = TrackerMode.DrawingNear;
            return wTracker;
        }
        /// <summary>
        /// 四角形辺の移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="normal">平面の法線</param>
        /// <param name="vector">指定ベクトル</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyRectangleEdgeTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point normal, Point vector)
        {
            // Built by interpolation with name, basePoint, normal and vector; no view test
            // precedes it, so null comes only from CreateBasicTracker.
            string wTrackerInfo = $"TrackerInfo|{name}|{basePoint}|{normal}|{vector}";
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyRectangleEdge", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            // Discrete type with the ModifyOnPlane cursor; the tooltip is left as created.
            wTracker.Type = TrackerType.Discrete;
            wTracker.CursorName = nameof(Cursors.ModifyOnPlane);
            wTracker.Mode = TrackerMode.Move;
            return wTracker;
        }
        /// <summary>
        /// 四角形頂点の点調整トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="vector">指定ベクトル</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyRectangleVertexTracker(IDrawingSurface drawingSurface, string name, Point point, Point vector)
        {
            // Same transformed-axis test as the other axis trackers.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // The current point itself fills the base-position field, followed by vector and a
            // fixed 0.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|0", name, point, vector);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyRectangleVertex", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color060;
            wTracker.CursorName = nameof(Cursors.Modify);
            wTracker.Mode = TrackerMode.Move;
            // This is the one factory that guards the tooltip: string.IsNullOrEmpty skips
            // formatting, since string.Format throws ArgumentNullException for a null format
            // string and an empty one has nothing to fill.
            if (!string.IsNullOrEmpty(wTracker.ToolTipText))
            {
                string wTipMessage = wTracker.ToolTipText;
                wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            }
            GC.KeepAlive(this);
            return wTracker;
        }
        /// <summary>
        /// 指定平面上での線のと移動トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="lineIndex">線のインデックス</param>
        /// <param name="point">現在位置</param>
        /// <param name="vector">指定ベクトル</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateModifyLineOfPolygonTracker(IDrawingSurface drawingSurface, int lineIndex, Point point, Point vector)
        {
            // lineIndex takes the first field in place of a name, followed by point, vector,
            // LayoutID and ViewportID; with no name there is no tooltip formatting, and no view
            // test is made.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", lineIndex, point, vector, drawingSurface.LayoutID, drawingSurface.ViewportID);
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyLineOfPolygon", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color064;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            wTracker.Mode = TrackerMode.Move;
            return wTracker;
        }
        /// <summary>
        /// 工作機パラメータ変更トラッカーの作成
        /// </summary>
        /// <param name="drawingSurface">作図サーフェース</param>
        /// <param name="name">名称</param>
        /// <param name="point">現在位置</param>
        /// <param name="basePoint">移動開始位置</param>
        /// <param name="vector">基準軸</param>
        /// <param name="mode">トラッカーのモード</param>
        /// <returns>作成されたトラッカー</returns>
        protected Tracker CreateMachineParamChangeTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, Point vector,TrackerMode mode)
        {
            // Same transformed-axis test; null when the vector seen through TransformMatrix
            // IsNearXY.
            Point wVector = vector;
            Matrix wMatrix = drawingSurface.TransformMatrix;
            wVector *= wMatrix;
            if (wVector.IsNearXY())
            {
                GC.KeepAlive(this);
                return null;
            }
            // Fields in order: name, basePoint, vector, LayoutID and ViewportID, the same as the
            // axis tracker minus baseValue and the word Non.
            string wTrackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}",  name, basePoint, vector, drawingSurface.LayoutID, drawingSurface.ViewportID);
            // The command lives under Cmd.Facility rather than Cmd.Common.
            Tracker wTracker = this.CreateBasicTracker(drawingSurface, point, "Cmd.Facility.MachineParamChange", wTrackerInfo);
            if (wTracker == null)
            {
                return null;
            }
            wTracker.ClientColorNo = SystemColorNo.Color060;
            wTracker.CursorName = nameof(Cursors.ModifyOnAxis);
            // Mode comes from the caller instead of a fixed value, making this the one factory
            // here whose tracker mode is chosen outside.
            wTracker.Mode = mode;
            string wTipMessage = wTracker.ToolTipText;
            wTracker.ToolTipText = string.Format(wTipMessage, Application.Names(name));
            GC.KeepAlive(this);
            return wTracker;
        }

        #endregion
    }
}
