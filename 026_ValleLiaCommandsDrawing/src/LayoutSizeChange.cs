/*
 * Changes the paper size of one layout sheet and rescales everything on that sheet to match.
 * OnInitialize reads the layout id from the arguments. OnStart shows LayoutSizeChangeDialog, and
 * on OK it gets one scale factor and an X/Y offset from the dialog. It applies them to every
 * viewport on the layout and to each paper-space entity found through FindEntitiesCallback, then
 * flushes the updates. When "stretch view scale" is checked, each viewport's drawing scale is also
 * recomputed by ChangeViewScale, relative to the layout's current viewport.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands.Drawing
{
    /// <summary>レイアウトシートサイズ変更コマンド</summary>
    public class LayoutSizeChange : Command
    {
        private uint id;
        private System.Drawing.Point point;

        /// <summary>
        /// Filter for FindEntities: accepts only paper-space CommonEntity objects (IsModel false)
        /// whose LayoutID equals the id parsed in OnInitialize, so model entities and other
        /// layouts' entities are left untouched.
        /// </summary>
        private bool FindEntitiesCallback(DbEntity entity)
        {
            CommonEntity e = entity as CommonEntity;
            if (e != null && e.IsModel == false)
            {
                if (e.LayoutID == this.id) return true;
            }
            return false;
        }

        /// <summary>ビューポートの縮尺の変更</summary>
        /// <param name="currentViewScale">カレントビューの縮尺</param>
        /// <param name="currentViewID">カレントビューのID</param>
        /// <param name="viewport">ビューポート</param>
        /// <param name="dialog">ダイアログ</param>
        private void ChangeViewScale(
            double currentViewScale,
            uint currentViewID,
            Viewport viewport,
            LayoutSizeChangeDialog dialog)
        {
            // The current viewport takes the denominator typed in the dialog directly, for example
            // 200 gives Scale 0.005.
            if (viewport.ID == currentViewID)
            {   // カレントのビューポートです
                double scale = 1 / dialog.ViewScale;
                if (viewport.Scale != scale)
                {
                    viewport.Scale = (double)scale;
                    // Runs only when the scale really changed, so unchanged viewports keep their
                    // stored offset.
                    viewport.SaveOffsetByCurrentScrollPosition();
                }
            }
            else
            {
                // 新しいビューポートの縮尺を求める
                double newScale = dialog.ViewScale * currentViewScale;

                // Other viewports keep their ratio to the current viewport. With current 1/100,
                // dialog 200 and this viewport 1/50: newScale = 200 * 0.01 = 2, value = 0.02 / 2 =
                // 0.01, and 1/value = 100, so 1/50 becomes 1/100.
                double value = viewport.Scale / newScale;
                double value1 = Calc.RoundUp(1 / value, 0);
                string name = "ScaleDenominator";
                var list = Application.ValueLists[name];
                bool found = false;
                if (list != null)
                {
                    // Snaps the denominator to the first entry, in list order, that is at least
                    // value1.
                    for (int i = 0; i < list.Count; i++)
                    {
                        double oldValue = StringConvert.ToDouble(list.get_ValueOfIndex(i));
                        if (value1 <= oldValue)
                        {
                            value1 = oldValue;
                            found = true;
                            break;
                        }
                    }
                }
                // No list, or no entry large enough: Calc.RoundUp with -2 digits is applied
                // instead.
                if (!found)
                {
                    value1 = Calc.RoundUp(value1, -2);
                }

                double newViewScale = 1 / value1;
                if (viewport.Scale != newViewScale)
                {
                    viewport.Scale = newViewScale;
                    viewport.SaveOffsetByCurrentScrollPosition();
                }
            }
        }

        /// <summary>コマンドライン文字列が入力されコマンドが起動された時に呼び出されます</summary>
        /// <param name="cmd">入力された文字列</param>
        /// <param name="args">省略区切りの配列化された文字列（メニューからによる起動ではcmdと同等のものが帰って来ます）</param>
        /// <param name="selectEntity">選択したエンティティ</param>
        /// <returns>成功した時はtrue。失敗した時はfalseを戻してコマンドを終了します</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Clears the selection, so the command works only on the layout named by id.
            selectEntity.Clear();
            this.id = 0;
            // args[1] is the layout id. Missing or zero makes the method return false, which ends
            // the command.
            if (args.Length >= 2) this.id = StringConvert.ToUInt32(args[1]);
            if (args.Length >= 4)
            {
                // The optional args[2] and args[3] are parsed as integer X/Y into point.
                this.point.X = StringConvert.ToInt32(args[2]);
                this.point.Y = StringConvert.ToInt32(args[3]);
            }
            return this.id != 0;
        }

        /// <summary>ユーザーによる入力を開始します</summary>
        public override void OnStart()
        {
            // A missing id, or an entity that is not a Layout, skips straight to CommandEnd.
            Layout layout = this.FindEntity(this.id) as Layout;
            if (layout != null)
            {
                uint viewPortID = 0;
                // scale and viewPortID stay 0 when the layout has no current viewport. The dialog
                // then disables its view-scale group.
                double scale = 0;
                // 選択したビューポートがありますか？
                if (this.Layouts.Contains(this.id) &&
                    this.Viewports.Contains(this.Layouts[this.id].CurrentViewportID))
                {
                    viewPortID = this.Layouts[this.id].CurrentViewportID;
                    scale = this.Viewports[viewPortID].Scale;
                }

                // ダイアログの表示
                LayoutSizeChangeDialog dialog = new LayoutSizeChangeDialog((int)this.id, scale);
                // The old size is captured before the layout is changed, because GetPaperScale
                // needs both the old and the new size.
                SizeF prvSize = layout.PaperSize;
                // DefaultPaperSize is set before PaperSize because setting PaperSize fires the
                // text-changed handlers, which compare against the default to enable OK.
                dialog.DefaultPaperSize = layout.PaperSize;
                dialog.PaperSize = layout.PaperSize;
                if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                {
                    // An unchanged size leaves everything as it was.
                    if (layout.PaperSize != dialog.PaperSize)
                    {
                        // レイアウトの用紙サイズを変更します
                        layout.PaperSize = dialog.PaperSize;

                        double offsetX = 0;
                        double offsetY = 0;
                        // One factor scales every length on the sheet, then offsetX/offsetY shift
                        // positions.
                        double scalePaper = dialog.GetPaperScale(layout.PaperSize, prvSize, ref offsetX, ref offsetY);

                        foreach (Viewport viewport in this.FindEntities(typeof(Viewport)).Values)
                        {
                            if (viewport.LayoutID == this.id)
                            {
                                // レイアウトに所属するビューポートでアタリます
                                PointF center = viewport.Center;
                                Viewport.Alignment alignment = viewport.BaseAlignment;
                                viewport.BaseAlignment = Viewport.Alignment.LeftBottom;

                                float changeScaleSingle = (float)scalePaper;
                                viewport.RangeWidth = (float)(viewport.RangeWidth * changeScaleSingle);
                                viewport.RangeHeight = (float)(viewport.RangeHeight * changeScaleSingle);

                                viewport.MarginLeft = (float)(viewport.MarginLeft * changeScaleSingle);
                                viewport.MarginTop = (float)(viewport.MarginTop * changeScaleSingle);
                                viewport.MarginRight = (float)(viewport.MarginRight * changeScaleSingle);
                                viewport.MarginBottom = (float)(viewport.MarginBottom * changeScaleSingle);

                                // Position is scaled from the sheet origin, then shifted. With
                                // factor 2 and offset (10,0), a location of (20,30) becomes
                                // (40,60) and then (50,60).
                                viewport.LocationX = (float)(viewport.LocationX * changeScaleSingle);
                                viewport.LocationY = (float)(viewport.LocationY * changeScaleSingle);
                                viewport.LocationX = (float)offsetX + viewport.LocationX;
                                viewport.LocationY = (float)offsetY + viewport.LocationY;

                                // 穴空けエリア
                                List<RectangleF> temp =
                                    new List<RectangleF>();
                                // RectangleF is a struct and the foreach variable is read-only, so
                                // each area is copied, scaled and shifted in the same way as the
                                // location, and collected into a new list that replaces the old
                                // one.
                                foreach (RectangleF hollowRange in viewport.HollowRangeList)
                                {
                                    RectangleF hrange = hollowRange;
                                    hrange.X = (float)(hrange.X * changeScaleSingle);
                                    hrange.Y = (float)(hrange.Y * changeScaleSingle);
                                    hrange.X = (float)offsetX + hrange.X;
                                    hrange.Y = (float)offsetY + hrange.Y;
                                    hrange.Width = (float)(hrange.Width * changeScaleSingle);
                                    hrange.Height = (float)(hrange.Height * changeScaleSingle);
                                    temp.Add(hrange);
                                }
                                viewport.HollowRangeList = temp;

                                // ビューポートのシートの縮尺を求めて変更
                                if (dialog.StretchViewScale)
                                {
                                    // Receives the current viewport's scale and id captured before
                                    // the dialog.
                                    this.ChangeViewScale(scale, viewPortID, viewport, dialog);
                                }
                                // Reassigns the center saved before the changes.
                                viewport.Center = center;
                                viewport.BaseAlignment = alignment;
                            }
                        }

                        // レイアウト枠内の図形
                        foreach (CommonEntity comm in this.FindEntities(this.FindEntitiesCallback).Values)
                        {
                            // 図形
                            IScale scaleObj = comm as IScale;
                            // Each scalable entity is first resized about its own base point, so
                            // its size changes but its base point does not move. The base point is
                            // moved separately below.
                            if (scaleObj != null)
                            {
                                ScaleArg scaleArg = new ScaleArg();
                                Point basePoint = comm.BasePoint;
                                scaleArg.BasePoint = basePoint;
                                scaleArg.Scale = scalePaper;
                                scaleObj.Scale(scaleArg);
                            }

                            // 雲型
                            if (comm.GetType() == typeof(CloudMark))
                            {   // 雲型の大きさも変える
                                (comm as CloudMark).Size = (comm as CloudMark).Size * scalePaper;
                            }

                            // The type checks are exact, so subclasses of CloudMark or Text are
                            // not matched here.
                            if (comm.GetType() == typeof(Text))
                            {   // 文字列

                                if ((comm as Text).HaveLine)
                                {   // 矢印の大きさも変える
                                    // Arrow sizes of texts with a leader line are stored
                                    // separately and are scaled by the same factor.
                                    float sc = (float)scalePaper;
                                    (comm as Text).ArrowL = (float)((comm as Text).ArrowL * sc);
                                    (comm as Text).ArrowW = (float)((comm as Text).ArrowW * sc);
                                    (comm as Text).ArrowD = (float)((comm as Text).ArrowD * sc);
                                }
                            }

                            // ベースポイント
                            Point src = comm.BasePoint * scalePaper;
                            // The base point is scaled from the sheet origin and then shifted by
                            // the offset, matching the viewport locations.
                            comm.BasePoint = src;
                            Point posY = Point.YVector * offsetY;
                            Point posX = Point.XVector * offsetX + posY;
                            Point des = comm.BasePoint + posX;
                            comm.BasePoint = des;
                        }
                        // Commits all entity changes made above.
                        this.FlushUpdateEntities();
                    }
                }
            }

            // Reached on every path, including cancel, unchanged size and a missing layout.
            this.CommandEnd();
        }
    }
}
