/*
 * Moves one named text line out of a route information text into a new route information text
 * placed at a picked point, and only runs in paper drawing mode. OnInitialize finds the source
 * text by the ID in args[2], stores the line name from args[3] and creates a plane point selector.
 * Every pointer move calls Move, which cancels pending changes and rebuilds the preview from
 * scratch: it deletes the line from the source, creates a copy carrying that line's style key,
 * links the copy and places it. Leaving the view cancels the preview. Confirming reruns Move with
 * the chosen point, flushes, resets the selector and ends.
 */
namespace ValleLia.Commands.Facility
{
    using System.Collections.Specialized;
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using static ValleLia.Primitives.Text;
    using ValleLia.Tools;
    using StringCollection = System.Collections.Specialized.StringCollection;
    using Stock = ValleLia.Application.Message.Stock;

    /// <summary>
    /// [コマンドパネル]ルート情報の文字高さの記入の記入個所移動
    /// </summary>
    public class RouteInfomationModifyPieceMove : Command
    {
        /// <summary>
        /// 配線ルート情報
        /// </summary>
        private RouteInfomationText routeText;

        /// <summary>
        /// 表示ビューポート
        /// </summary>
        private Viewport viewport;

        /// <summary>
        /// 記入個所
        /// </summary>
        private string name;

        /// <summary>
        /// 移動先
        /// </summary>
        private Point location;

        /// <summary>
        /// 選択点
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 移動先の記入点と状態を更新する
        /// </summary>
        /// <param name="selectedPoint">位置</param>
        private void Move(SelectedPoint selectedPoint)
        {
            // 変更中要素を全て削除
            this.CancelUpdateEntities();

            // A null point, passed from OnLeavePoint, only cancels the preview.
            if (selectedPoint != null)
            {
                // 基点を取得する。
                Point offset = this.routeText.Offset;
                // The anchor is BasePoint plus Offset; for example, (10,5,0) plus (2,3,0) gives
                // (12,8,0).
                Point basePoint = this.routeText.BasePoint + offset;
                this.selectPoint.SetBasePoint(basePoint);

                // テキスト行を削除する
                string styleKey = this.routeText.DeleteTextLine(this.name);

                // A null style key stops the move, leaving only the deletion attempt pending.
                if (styleKey == null)
                {
                    global::System.GC.KeepAlive(this);
                    return;
                }

                // リンク先
                DbEntity linkEnity = this.routeText.GetBaseLinkEntity();
                // Without a base link entity the new text would have nothing to attach to, so the
                // move stops here.
                if (linkEnity == null)
                {
                    global::System.GC.KeepAlive(this);
                    return;
                }

                // The source text serves as the template. If the created entity is not a
                // RouteInfomationText, nothing further is set on it.
                RouteInfomationText newRouteText = this.CreateEntity(this.routeText) as RouteInfomationText;
                if (newRouteText != null)
                {
                    // 引出し線の始点と終点は自動配置しない
                    newRouteText.BaseAlignmentManualed = true;

                    // 下線なし
                    newRouteText.Decoration = DecorationType.None;

                    // 下線寸法
                    newRouteText.DecorationSize = 10;

                    // 文字枠なし
                    newRouteText.HaveLine = false;

                    // 水平
                    newRouteText.Normal = Point.ZVector;
                    newRouteText.Vector = Point.XVector;
                    // For paper-type text, the view-space normal and direction are turned into
                    // model vectors through the pick's viewport, so the new text lies horizontal
                    // in that view.
                    if (newRouteText.TextType == DrawingType.Paper)
                    {
                        {
                            Point normal = newRouteText.Normal;
                            Point mvectr = selectedPoint.Viewport.VectorToModel(normal);
                            newRouteText.Normal = mvectr;
                        }

                        {
                            Point normal = newRouteText.Vector;
                            Point mvectr = selectedPoint.Viewport.VectorToModel(normal);
                            newRouteText.Vector = mvectr;
                        }
                    }

                    // 基準要素設置。
                    if (linkEnity is IRoute)
                    {
                        // Route elements are linked through SetRouteLink, and any other element
                        // becomes a lead line entity; both attach at the picked point.
                        newRouteText.SetRouteLink(linkEnity.ExternalID, linkEnity.ID, selectedPoint.Point);
                    }
                    else
                    {
                        newRouteText.AddLeadLineEntity(linkEnity.ExternalID, linkEnity.ID, selectedPoint.Point);
                    }

                    // オフセットを取得する。
                    newRouteText.SetOffset(selectedPoint.Point);
                    // An empty offset is replaced with a tiny Z value so the offset is never zero.
                    if (newRouteText.Offset.IsEmpty())
                    {
                        //誤差が大きいので1μmに変更
                        newRouteText.Offset = new Point(0, 0, 0.000001);
                    }

                    // The deleted line's style key becomes the new text's format, so the new text
                    // shows that line.
                    newRouteText.OriginFormat = styleKey;

                    // メモリを配置する。
                    newRouteText.UpdateAlignment();

                    newRouteText.AutoAdjustment = true;

                    var errors = new StringCollection();
                    // If the new text has an empty string or fails its parameter check, it is
                    // deleted. Errors are reported only when the check recorded some, and the
                    // deletion from the source stays pending.
                    if (string.IsNullOrEmpty(newRouteText.String) || !newRouteText.CheckParameters(errors))
                    {
                        // IDSファイルにデータが見つからない
                        newRouteText.Delete();

                        if (errors.Count > 0)
                        {
                            Stock.Error(errors);
                        }
                    }
                }
            }

            global::System.GC.KeepAlive(this);
        }

        /// <summary>
        /// データを初期化します(引数あり)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化成功ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (args.Length >= 2)
            {
                if (args[1] != "TrackerInfo")
                {
                    global::System.GC.KeepAlive(this);
                    return false;
                }
            }

            // This check comes after the argument check, so any mode other than paper fails even
            // with valid arguments.
            if (this.DrawingMode != DrawingMode.Paper)
            {
                // 図面以外では実行しない
                return false;
            }

            if (args.Length >= 4)
            {
                // 配線ルート情報を検索する。
                this.routeText = null;
                uint id = 0;
                if (uint.TryParse(args[2], out id))
                {
                    foreach (var item in selectEntity.Items)
                    {
                        var rt = item.Entity as RouteInfomationText;
                        if (rt != null)
                        {
                            if (rt.ID == id)
                            {
                                this.routeText = rt;
                                this.viewport = item.Viewport;
                                break;
                            }
                        }
                    }
                }

                if (this.routeText == null)
                {
                    return false;
                }

                // 記入個所
                this.name = args[3];

                // 移動先
                this.selectPoint = new SelectPoint();
                // Points are picked in plane mode.
                this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Plane;
                return true;
            }

            global::System.GC.KeepAlive(this);
            return false;
        }

        public override void OnStart()
        {
            this.OperationMessage = "変更先の位置を指定します。";
            this.SelectItem = this.selectPoint;
        }

        public override void OnEnd()
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
            global::System.GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            global::System.GC.KeepAlive(this);
        }

        public override void OnMovePoint(SelectedPoint tempItem)
        {
            this.Move(tempItem);
        }

        public override void OnLeavePoint()
        {
            this.Move(null);
        }

        public override void OnSelectChangedPoint()
        {
            // If no point is confirmed, nothing is changed and the command keeps running.
            if (this.selectPoint.Count == 0)
            {
                global::System.GC.KeepAlive(this);
                return;
            }

            // The preview is rebuilt from the confirmed point before flushing. The selector is
            // then cleared and its base point reset before the command ends.
            this.Move(this.selectPoint[0]);
            this.FlushUpdateEntities();
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();
            this.CommandEnd();
        }
    }
}
