/*
 * Runs an interactive command that creates InterimLine entities in one of seven panel styles:
 * Oblique, Horizon, Vertical, Cross, Parallel, Direct and Center. The host calls OnInitialize
 * first and then OnStart, which picks the active selector from the style. After that the selection
 * callbacks take the user's picks and hand them to the SetEntity builders. OnMovePoint rebuilds a
 * temporary preview on every cursor move. Completed picks are committed with FlushUpdateEntities,
 * or dropped with CancelUpdateEntities when the builders return messages. The panel, the three
 * selectors and selectPointCountBak are the state that all handlers share.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// SelectItem is the state machine here: it holds selectLine, selectPoint1 or selectPoint2, and
    /// almost every handler branches on which one is active.
    /// </summary>
    public class InterimLineCreate : Command {
        /// <summary>
        /// Style panel holding the active StyleFlag, the line length, the limitless switch, the
        /// parallel copy count and the division count. Every builder and every selection handler
        /// reads it.
        /// </summary>
        private InterimLineCreatePanel panel = null;
        /// <summary>
        /// Two-point input for the Oblique and Center styles. It is cleared after each completed
        /// pair, so the next click starts a new pair.
        /// </summary>
        private SelectPoint selectPoint1 = null;
        /// <summary>
        /// Point input for Horizon, Vertical and Cross. It is also the second stage of Parallel and
        /// Direct, after a reference line is picked. Its base point and direction steer the angle
        /// correction of the next pick.
        /// </summary>
        private SelectPoint selectPoint2 = null;
        /// <summary>
        /// Reference line for Parallel and Direct. Its direction and its viewport decide the
        /// direction of the new lines.
        /// </summary>
        private SelectLine selectLine = null;
        /// <summary>
        /// Count of selectPoint2 when OnSelectChangedPoint last ran. A larger current count means a
        /// point was added and entities must be built. A count that is not larger means a point was
        /// removed, and the last flush is undone. It is reset to 0 whenever selectPoint2 is
        /// cleared.
        /// </summary>
        private int selectPointCountBak = 0;

        /// <summary>
        /// Same key is passed to AddLayerPanel and to SetLayerInitial, so both use one layer entry.
        /// </summary>
        private const string LayerInitialKey = "図形\\仮線\\";

        public InterimLineCreate() {}

        /// <summary>
        /// 初期化時の処理。
        /// </summary>
        public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity) {
            // Drops any selection carried in from before the command, so the first pick starts
            // from an empty state.
            selectEntity.Clear();
            this.AddLayerPanel(LayerPanelValueType.Value1, InterimLineCreate.LayerInitialKey,132,1,2);
            this.AddDesignPanel(DesignPanelValueType.Color |  DesignPanelValueType.Width | DesignPanelValueType.Pattern, true, true, true, false, true);

            // パネルの生成。
            if (cmd.Length > 3) {
                // A fourth command token, when present, is handed to the panel as its initial
                // style name. Shorter command arrays pass null.
                this.panel = new InterimLineCreatePanel(cmd[3]);
            } else {
                // パネルの生成。
                this.panel = new InterimLineCreatePanel(null);
            }
            this.AddPanel(this.panel,20);
            // StyleChanged resets every selector and chooses the active one again. ValueChanged
            // only calls RepeatTemp.
            this.panel.StyleChanged += this.StyleChanged;
            this.panel.ValueChanged += this.ValueChanged;

            // 高さ補正の追加。
            this.AddHeightPanel("Figure2D");

            // 選択点の生成。
            this.selectPoint1 = new SelectPoint();
            // Both point selectors check the layer and base floor of picked points. selectLine
            // keeps its defaults.
            this.selectPoint1.CheckLayerAndBaseFloor = true;
            this.selectPoint2 = new SelectPoint();
            this.selectPoint2.CheckLayerAndBaseFloor = true;
            // 選択線の生成。
            this.selectLine = new SelectLine();
            return true;
        }

        /// <summary>
        /// スタート時の処理。
        /// </summary>
        public override void OnStart() {
            // ID is set from the style the panel was created with, before any input is taken.
            this.SetCommandID();
            // Chooses the first selector from the style. Parallel and Direct start with a line,
            // Oblique and Center with selectPoint1, and the other three with selectPoint2.
            // StyleChanged repeats this decision, so keep both in step.
            if (!this.panel.IsParallel && !this.panel.IsDirect) {
                if (!this.panel.IsOblique && !this.panel.IsCenter) {
                    this.SelectItem = this.selectPoint2;
                    if (!this.panel.IsCross) {
                        // Horizon and Vertical use angle pitch "180" with revision during point
                        // search. Cross uses "X,Y" with revision off.
                        var pitch180 = "180";
                        this.selectPoint2.Panel.AnglePitch = pitch180;
                        this.selectPoint2.ReviseAngleOnSearchPoint = true;
                    } else {
                        var pitchXy = "X,Y";
                        this.selectPoint2.Panel.AnglePitch = pitchXy;
                        this.selectPoint2.ReviseAngleOnSearchPoint = false;
                    }
                } else {
                    this.SelectItem = this.selectPoint1;
                }
            } else {
                // Parallel and Direct pick a line first. The pitch set on selectPoint2 here takes
                // effect once OnSelectChangedLine switches to it.
                this.SelectItem = this.selectLine;
                var pitch180 = "180";
                this.selectPoint2.Panel.AnglePitch = pitch180;
                this.selectPoint2.ReviseAngleOnSearchPoint = true;
            }
            this.SetOperationMessage();    
            this.SetLayerInitial(InterimLineCreate.LayerInitialKey);
        }
        
        /// <summary>
        /// エンド時の処理。
        /// </summary>
        public override void OnEnd() {
            // Clears all three selectors, so this instance holds no picks after the command ends.
            this.selectLine.Clear();
            this.selectPoint1.Clear();
            this.selectPoint2.Clear();
        }
        
        /// <summary>
        /// モード変更時の処理。
        /// </summary>
        public override void OnModeChanged() {
            /// 実行中のテンポラリループの終了。
            this.CancelUpdateEntities();
            // Mode change drops every pick and returns base points to their defaults. Parallel and
            // Direct must choose their line again; the other styles keep their current selector.
            this.selectLine.Clear();
            this.selectPoint1.Clear();
            this.selectPoint1.SetBasePoint();
            this.selectPoint2.Clear();
            this.selectPoint2.SetBasePoint();
            if (this.panel.IsParallel || this.panel.IsDirect) {
                this.SelectItem = this.selectLine;
            }
            // Counter matches the now empty selectPoint2.
            this.selectPointCountBak = 0;
            this.SetOperationMessage();
        }
        
        /// <summary>
        /// Enter時の処理。
        /// </summary>
        public override void OnEnter() {
            // Enter acts per selector. With nothing picked it ends the command; otherwise it
            // abandons the partial input and starts over.
            if (this.SelectItem == this.selectPoint1) {
                if (this.selectPoint1.Count == 0) {
                    this.CommandEnd();
                } else {
                    this.CancelUpdateEntities();
                    this.selectPoint1.Clear();
                    this.selectPoint1.SetBasePoint();
                    this.selectPointCountBak = 0;
                    this.SetOperationMessage();
                }
            } else if (this.SelectItem == this.selectPoint2) {
                if (this.selectPoint2.Count == 0) {
                    this.CommandEnd();
                } else {
                    this.CancelUpdateEntities();
                    this.selectPoint2.Clear();
                    this.selectPoint2.SetBasePoint();
                    this.selectLine.Clear();
                    // For Parallel and Direct the reference line was cleared too, so input returns
                    // to the line selector. OnSelectChangedPoint relies on this to finish a
                    // multi-copy parallel set.
                    if (!this.panel.IsParallel && !this.panel.IsDirect) {
                        this.SelectItem = this.selectPoint2;
                    } else {
                        this.SelectItem = this.selectLine;
                    }
                    this.selectPointCountBak = 0;
                    this.SetOperationMessage();
                }
            } else if (this.SelectItem == this.selectLine) {
                // Enter while waiting for a reference line ends the command.
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 終了判断。
        /// </summary>
        public override void OnEnterStatus(CommandStatus status) {
            // Enter is refused while selectPoint1 holds exactly one point, that is, halfway
            // through an Oblique or Center pair. Every other state allows it.
            status.Enabled = true;
            if (this.SelectItem == this.selectPoint1) {
                if (this.selectPoint1.Count == 1) {
                    status.Enabled = false;
                }
            }
        }

        /// <summary>
        /// バック時の処理。
        /// </summary>
        public override void OnBack() {
            // Back works in this order. First it drops a picked reference line while points are
            // being placed and returns to line selection. Otherwise, if anything was flushed, it
            // undoes the last flush and resets both base points. With nothing flushed, it ends the
            // command.
            if (this.SelectItem == this.selectPoint2 && this.selectLine.Count > 0) {
                this.CancelUpdateEntities();
                this.selectLine.Clear();
                this.SelectItem = this.selectLine;
            } else if (this.FlushCount > 0) {
                this.Undo();
                this.selectPoint1.SetBasePoint();
                this.selectPoint2.SetBasePoint();
            } else {
                this.CommandEnd();
            }
            this.SetOperationMessage();
        }
        
        /// <summary>
        /// バック時の処理。
        /// </summary>
        public override void OnBackStatus(CommandStatus status) {
            // Back is offered in every state; OnBack decides what it does.
            status.Enabled = true;
        }
        
        /// <summary>
        /// コンテキストフォーム表示時の処理。
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm) {
            // The panel stores the style as an int. Each button is shown checked when that int
            // equals the enum member's GetHashCode, which for an int-based enum is its numeric
            // value.
            var style=this.panel.StyleFlag;
            var contextPanel = new ContextPanel();
            // Button ids match the IDs that SetCommandID assigns for the same styles.
            contextPanel.AddButton("２点指定","Cmd.General.InterimLineCreate.Oblique","Oblique",true,style==StyleFlag.Oblique.GetHashCode(),new EventHandler(this.ClickContextMenuItemOblique));
            contextPanel.AddButton("水平","Cmd.General.InterimLineCreate.Horizon","Horizon",true,style==StyleFlag.Horizon.GetHashCode(),new EventHandler(this.ClickContextMenuItemHorizon));
            contextPanel.AddButton("垂直","Cmd.General.InterimLineCreate.Vertical","Vertical",true,style==StyleFlag.Vertical.GetHashCode(),new EventHandler(this.ClickContextMenuItemVertical));
            contextPanel.AddButton("十字","Cmd.General.InterimLineCreate.Cross","Cross",true,style==StyleFlag.Cross.GetHashCode(),new EventHandler(this.ClickContextMenuItemCross));
            contextPanel.AddButton("平行","Cmd.General.InterimLineCreate.Parallel","Parallel",true,style==StyleFlag.Parallel.GetHashCode(),new EventHandler(this.ClickContextMenuItemParallel));
            contextPanel.AddButton("直交","Cmd.General.InterimLineCreate.Direct","Direct",true,style==StyleFlag.Direct.GetHashCode(),new EventHandler(this.ClickContextMenuItemDirect));
            contextPanel.AddButton("等分線","Cmd.General.InterimLineCreate.Center","Center", true,style==StyleFlag.Center.GetHashCode(),new EventHandler(this.ClickContextMenuItemCenter));

            // A separate panel instance, seeded with the live panel through InitContextPanel, is
            // placed in the context form.
            var ctrl=new InterimLineCreatePanel(this.panel.StyleName);
            ctrl.InitContextPanel(this.panel);
            contextPanel.AddControl(ctrl);

            // The height panel joins the context form as well, after the style controls.
            this.AddHeightPanelToContextPanel(contextPanel);
            contextForm.Panel=contextPanel;
        }

        /// <summary>
        /// テンポラリループ中の再描画時の処理。
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem) {
            // Each cursor move discards the previous preview and builds a new one for tempItem.
            // Nothing is flushed here.
            this.CancelUpdateEntities();
            // Oblique and Center preview only once their first point exists, and Parallel and
            // Direct once their line exists. Horizon, Vertical and Cross preview on every move,
            // with selectChanged false so that SetEntity treats the cursor as not yet picked.
            if (this.panel.IsOblique) {
                if (this.selectPoint1.Count == 1) {
                    this.SetEntityOblique(this.selectPoint1[0],tempItem);
                }
            } else if (this.panel.IsCenter) {
                if (this.selectPoint1.Count == 1) {
                    this.SetEntityCenter(this.selectPoint1[0],tempItem);
                }
            } else if (this.panel.IsParallel) {
                if (this.selectLine.Count == 1) {
                    int parallelCount=this.panel.ParallelNum;
                    // Previews every parallel copy: index 0 at the cursor, and each further index
                    // one step farther away.
                    for (int n=0;n<parallelCount;n++) {
                        this.SetEntityParallel(tempItem,this.selectLine[0],n);
                    }
                }
            } else if (this.panel.IsDirect) {
                if (this.selectLine.Count == 1) {
                    this.SetEntityParallel(tempItem,this.selectLine[0]);
                }
            } else {
                this.SetEntity(tempItem,false);
            }
            // Redraw is requested even when no preview was built, so a removed preview disappears.
            this.Invalidate();
        }

        /// <summary>
        /// テンポラリループ中の復帰時の処理。
        /// </summary>
        public override void OnLeavePoint() {
            // Cursor leaving the view removes the preview.
            this.CancelUpdateEntities();
            this.Invalidate();
        }
        
        /// <summary>
        /// 選択点変更時の処理。
        /// </summary>
        public override void OnSelectChangedPoint() {
            /// 実行中のテンポラリループの終了。
            this.CancelUpdateEntities();
            // Collects builder messages; a non-empty collection means the built entities are
            // cancelled.
            var errors=new StringCollection();
            if (this.SelectItem == this.selectPoint1) {
                // A second point completes an Oblique or Center operation.
                if (this.selectPoint1.Count >= 2) {
                    // Length is checked only where it is used. Oblique takes the two picks as
                    // endpoints, and limitless lines have no length.
                    if (!this.panel.IsLimitless && !this.panel.IsOblique && this.panel.Length < 0) {
                        Message.Error("長さに負の値が指定されました ");
                        this.CancelUpdateEntities();
                    } else {
                        if (this.panel.IsOblique) {
                            errors=this.SetEntityOblique(this.selectPoint1[0],this.selectPoint1[1]);
                        } else {
                            errors=this.SetEntityCenter(this.selectPoint1[0],this.selectPoint1[1]);
                        }
                        // Messages discard the built entities. Otherwise they are committed, and
                        // OnBack can later undo them.
                        if (errors.Count >= 1) {
                        Message.Error(errors);
                            this.CancelUpdateEntities();
                        } else {
                            this.FlushUpdateEntities();
                        }
                        // Only finite Center lines add their length to the panel history, and they
                        // do so even when building failed.
                        if (!this.panel.IsLimitless && !this.panel.IsOblique) {
                            this.panel.AddHistory(this.panel.Length);
                        }
                    }
                    // Pair is cleared in every outcome, so the next click starts a new pair.
                    this.selectPoint1.Clear();
                    this.selectPoint1.SetBasePoint();
                } else if (this.selectPoint1.Count >= 1) {
                    // After the first point the base point moves there, so angle correction of the
                    // second pick is relative to it.
                    var point0=this.selectPoint1[0].Point;
                    this.selectPoint1.SetBasePoint(point0);
                } else {
                    this.selectPoint1.SetBasePoint();
                }
            } else if (this.SelectItem == this.selectPoint2) {
                // Index of the newest point, or -1 when the list became empty after a removal.
                int index = this.selectPoint2.Count-1;
                // Count grew compared with the last run, so a new point was added and must be
                // built.
                if (this.selectPoint2.Count > (this.selectPointCountBak)) {
                    if (!this.panel.IsLimitless && this.panel.Length < 0) {
                        Message.Error("長さに負の値が指定されました ");
                        this.CancelUpdateEntities();
                    } else {
                        bool continued=false;
                        errors=null;
                        if (this.panel.IsParallel) {
                            int parallelCount=this.panel.ParallelNum;
                            int n;
                            // Stops at the first copy whose check returns messages; n then stays
                            // below parallelCount.
                            for (n=0;n<parallelCount;n++) {
                                errors=this.SetEntityParallel(this.selectPoint2[index],this.selectLine[0],n);
                                if (errors.Count > 0) {
                                    break;
                                }
                            }
                            // Example: ParallelNum 3 with all three built leaves n at 3, so
                            // continued is set. With ParallelNum 1 the input keeps going on the
                            // same line.
                            if ((parallelCount>=2) && (n==parallelCount)) {
                                continued=true;
                            }
                        } else if (this.panel.IsDirect) {
                            errors=this.SetEntityParallel(this.selectPoint2[index],this.selectLine[0]);
                        } else {
                            errors=this.SetEntity(this.selectPoint2[index],true);
                        }
                        if (errors.Count >= 1) {
                            Message.Error(errors);
                            this.CancelUpdateEntities();
                        } else {
                            this.FlushUpdateEntities();
                        }
                        // After a complete multi-copy set, OnEnter clears selectPoint2 and the
                        // line and returns to line selection. Returning here skips the base-point
                        // update and keeps the counter at the 0 that OnEnter set.
                        if (continued) {
                            this.OnEnter();
                            return;
                        }
                        // Length goes to the panel history whenever a finite line was attempted.
                        if (!this.panel.IsLimitless) {
                            this.panel.AddHistory(this.panel.Length);
                        }
                    }
                } else {
                    // Count did not grow, so a point was removed and the last flushed change is
                    // undone.
                    this.Undo();
                }
                if (index >= 0) {
                    if (!this.panel.IsParallel && !this.panel.IsDirect) {
                        // Horizon puts the next base point at the newest pick. Its direction is
                        // the unit of the first pick's Normal × Vector. Both branches compute that
                        // direction the same way and differ only in which point they use.
                        if (this.panel.IsHorizon) {
                            if (index == 0) {
                                var basePoint=this.selectPoint2[0].Vector;
                                var vector=Point.Cross(this.selectPoint2[0].Normal,basePoint);
                                vector=vector.UnitVector();
                                var point0=this.selectPoint2[0].Point;
                                this.selectPoint2.SetBasePoint(point0,vector);
                            } else {
                                var basePoint=this.selectPoint2[0].Vector;
                                var vector=Point.Cross(this.selectPoint2[0].Normal,basePoint);
                                vector=vector.UnitVector();
                                var point=this.selectPoint2[index].Point;
                                this.selectPoint2.SetBasePoint(point,vector);
                            }
                        } else if (this.panel.IsVertical) {
                            // Vertical and Cross put the base point at the newest pick, without a
                            // direction.
                            var point=this.selectPoint2[index].Point;
                            this.selectPoint2.SetBasePoint(point);
                        } else if (this.panel.IsCross) {
                            var point=this.selectPoint2[index].Point;
                            this.selectPoint2.SetBasePoint(point);
                        }
                    } else {
                        // Line direction and its perpendicular (Z × direction) are computed in
                        // paper space when the line lies in a viewport, then mapped back to model
                        // space. This keeps the perpendicular in the sheet plane. Parallel then
                        // constrains the next pick across the line, Direct along it.
                        var line=this.selectLine[0].Line;
                        var vector=line.Vector;
                        var cross=new Point();
                        if (this.selectLine[0].Viewport!=null) {
                            vector=this.selectLine[0].Viewport.VectorToPaper(vector);
                            cross=Point.Cross(Point.ZVector,vector);
                            vector=this.selectLine[0].Viewport.VectorToModel(vector);
                            cross=this.selectLine[0].Viewport.VectorToModel(cross);
                        } else {
                            cross=Point.Cross(Point.ZVector,vector);
                        }
                        if (this.panel.IsParallel) {
                            var point=this.selectPoint2[index].Point;
                            this.selectPoint2.SetBasePoint(point,cross);
                        } else if (this.panel.IsDirect) {
                            var point=this.selectPoint2[index].Point;
                            this.selectPoint2.SetBasePoint(point,vector);
                        }
                    }
                } else if (this.panel.IsParallel) {
                        // All points were removed in Parallel, so the base point returns to the
                        // projection of the line's pick point, as OnSelectChangedLine set it.
                        var line=this.selectLine[0].Line;
                        var vector=line.Vector;
                        var cross=new Point();
                        if (this.selectLine[0].Viewport!=null) {
                            vector=this.selectLine[0].Viewport.VectorToPaper(vector);
                            cross=Point.Cross(Point.ZVector,vector);
                            vector=this.selectLine[0].Viewport.VectorToModel(vector);
                            cross=this.selectLine[0].Viewport.VectorToModel(cross);
                        } else {
                            cross=Point.Cross(Point.ZVector,vector);
                        }
                        var p=this.selectLine[0].Line.Project(this.selectLine[0].SelectPoint);
                        this.selectPoint2.SetBasePoint(p,cross);
                } else {
                    // No points are left outside Parallel, so the base point goes back to its
                    // default.
                    this.selectPoint2.SetBasePoint();
                }
                // Stored so the next call can tell an added point from a removed one.
                this.selectPointCountBak=this.selectPoint2.Count;
            }
            this.SetOperationMessage();
        }
        
        /// <summary>
        /// 選択線変更時の処理。
        /// </summary>
        public override void OnSelectChangedLine() {
            /// 実行中のテンポラリループの終了。
            this.CancelUpdateEntities();
            // Reacts only while the line selector is active, and moves input on to selectPoint2.
            if (this.SelectItem == this.selectLine) {
                // Parallel places selectPoint2's base point on the line, at the projection of
                // where the line was picked, with the perpendicular direction. The offset pick is
                // thus measured from the line, and SetEntityParallel reads this point back through
                // GetBasePoint to space further copies.
                if (this.panel.IsParallel) {
                    var line=this.selectLine[0].Line;
                    var vector=line.Vector;
                    var cross=new Point();
                    if (this.selectLine[0].Viewport!=null) {
                        vector=this.selectLine[0].Viewport.VectorToPaper(vector);
                        cross=Point.Cross(Point.ZVector,vector);
                        vector=this.selectLine[0].Viewport.VectorToModel(vector);
                        cross=this.selectLine[0].Viewport.VectorToModel(cross);
                    } else {
                        cross=Point.Cross(Point.ZVector,vector);
                    }
                    var p=this.selectLine[0].Line.Project(this.selectLine[0].SelectPoint);
                    this.selectPoint2.SetBasePoint(p,cross);
                }
                this.SelectItem = this.selectPoint2;
            }
            this.SetOperationMessage();
        }
        
        /// <summary>
        /// 水平投影のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemHorizon(object sender,EventArgs e) {
            // Stores the member's numeric value, the same form that OnShownContextForm and
            // SetCommandID read.
            this.panel.StyleFlag=StyleFlag.Horizon.GetHashCode();
        }
        
        /// <summary>
        /// 垂直投影のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemVertical(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Vertical.GetHashCode();
        }
        
        /// <summary>
        /// 十字のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemCross(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Cross.GetHashCode();
        }
        
        /// <summary>
        /// 任意のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemOblique(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Oblique.GetHashCode();
        }
        
        /// <summary>
        /// 平行のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemParallel(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Parallel.GetHashCode();
        }

        /// <summary>
        /// 直行のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemDirect(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Direct.GetHashCode();
        }
        
        /// <summary>
        /// 等分線のコンテキストメニューアイテムクリック時の処理。
        /// </summary>
        private void ClickContextMenuItemCenter(object sender,EventArgs e) {
            this.panel.StyleFlag=StyleFlag.Center.GetHashCode();
        }
        
        /// <summary>
        /// スタイル変更時の処理。
        /// </summary>
        private void StyleChanged(object sender,EventArgs e) {
            /// 実行中のテンポラリループの終了。
            this.CancelUpdateEntities();
            // Style change resets all picks and the counter. It then repeats OnStart's choice of
            // selector and angle pitch for the new style.
            this.selectLine.Clear();
            this.selectPoint1.Clear();
            this.selectPoint1.SetBasePoint();
            this.selectPoint2.Clear();
            this.selectPoint2.SetBasePoint();
            this.selectPointCountBak=0;
            if (!this.panel.IsParallel && !this.panel.IsDirect) {
                if (!this.panel.IsOblique && !this.panel.IsCenter) {
                    this.SelectItem = this.selectPoint2;
                    if (!this.panel.IsCross) {
                        var pitch180 = "180";
                        this.selectPoint2.Panel.AnglePitch = pitch180;
                        this.selectPoint2.ReviseAngleOnSearchPoint = true;
                    } else {
                        var pitchXy = "X,Y";
                        this.selectPoint2.Panel.AnglePitch = pitchXy;
                        this.selectPoint2.ReviseAngleOnSearchPoint = false;
                    }
                } else {
                    this.SelectItem = this.selectPoint1;
                }
            } else {
                this.SelectItem = this.selectLine;
                var pitch180 = "180";
                this.selectPoint2.Panel.AnglePitch = pitch180;
                this.selectPoint2.ReviseAngleOnSearchPoint = true;
            }
            this.SetOperationMessage();            
            // ID is refreshed to the new style before RepeatTemp is called.
            this.SetCommandID();
            this.RepeatTemp();
        }
        
        /// <summary>
        /// 入力値変更時の処理。
        /// </summary>
        private void ValueChanged(object sender,EventArgs e) {
            // Any value change on the panel only calls RepeatTemp.
            this.RepeatTemp();
        }

        /// <summary>
        /// エンティティの作成。
        /// </summary>
        private StringCollection SetEntity(SelectedPoint basePoint,bool selectChanged) {
            // length stays 0 for limitless lines. Finite lines use half the panel length on each
            // side of the pick.
            double length=0.0;
            // Builds one line, or two for Cross, at the picked point. It returns the
            // CheckParameters messages of the first line, which are empty when it is valid.
            var line=(InterimLine)this.CreateEntity(typeof(InterimLine));
            line.SetCommonMode(basePoint.Layout,basePoint.Viewport,this.DesignPanel.ModelMode,basePoint.BaseFloor);
            line.LayerID=this.GetLayerID();
            line.PenColor=this.DesignPanel.Color;
            line.PenWidth=this.DesignPanel.Width;
            line.PenPattern=this.DesignPanel.Pattern;
            line.IsBoth=true;
            line.IsCrossLine=false;
            // Limitless lines are anchored by StartPoint alone, with Vector giving their
            // direction. Finite lines get the Arrow style and keep the pick as BasePoint.
            if (this.panel.IsLimitless) {
                line.StartPoint=basePoint.Point;
            } else {
                line.Style=InterimLine.StyleFlags.Arrow;
                length=this.panel.Length*0.5;
                line.BasePoint=basePoint.Point;
            }
            if (this.panel.IsHorizon) {
                Point vector=new Point();
                // Direction cases: with no points held, or with one point just picked
                // (selectChanged true), the pick's own Vector is used. A preview after the first
                // point, and every later pick, use the unit of Vector × Normal.
                if ((this.selectPoint2.Count!=0) && ((this.selectPoint2.Count!=1) || !selectChanged)) {
                    var vec0=Point.Cross(basePoint.Vector,basePoint.Normal);
                    vector=vec0.UnitVector();
                } else {
                    vector=basePoint.Vector;
                }
                line.Vector=vector;
                if (!this.panel.IsLimitless) {
                    // Example: Length 10 gives 5 per side; pick (0,0,0) and vector (1,0,0) give
                    // start (5,0,0) and end (-5,0,0).
                    var vec0=vector*length;
                    var point0=basePoint.Point+vec0;
                    line.StartPoint=point0;
                    var vec1=vector*length;
                    var point1=basePoint.Point-vec1;
                    line.EndPoint=point1;
                }
            } else if (this.panel.IsVertical) {
                // Vertical takes its direction from the unit of Vector × Normal in every case.
                var vec0=Point.Cross(basePoint.Vector,basePoint.Normal);
                var vector=vec0.UnitVector();
                line.Vector=vector;
                if (!this.panel.IsLimitless) {
                    var vec1=vector*length;
                    var point0=basePoint.Point+vec1;
                    line.StartPoint=point0;
                    var vec2=vector*length;
                    var point1=basePoint.Point-vec2;
                    line.EndPoint=point1;
                }
            } else if (this.panel.IsCross) {
                // Second line shares the layer and pen settings of the first.
                var line2=(InterimLine)this.CreateEntity(typeof(InterimLine));
                line2.SetCommonMode(basePoint.Layout,basePoint.Viewport,this.DesignPanel.ModelMode,basePoint.BaseFloor);
                line2.LayerID=this.GetLayerID();
                line2.PenColor=this.DesignPanel.Color;
                line2.PenWidth=this.DesignPanel.Width;
                line2.PenPattern=this.DesignPanel.Pattern;
                line2.IsBoth=true;
                line2.IsCrossLine=false;
                if (this.panel.IsLimitless) {
                    // Limitless Cross runs the first line along Vector and the second along Vector
                    // × Normal. Both are anchored at the pick; the first line's StartPoint was set
                    // above.
                    line.Vector=basePoint.Vector;
                    Point cross=Point.Cross(basePoint.Vector,basePoint.Normal);
                    line2.Vector=cross;
                    line2.StartPoint=basePoint.Point;
                } else {
                    // Finite Cross centres both lines on the pick. Their ends are offset by Vector
                    // and by Vector × Normal, each times half the length.
                    Point vector=basePoint.Vector;
                    var vector0=vector.UnitVector();
                    line.Vector=vector0;
                    var vec0=vector*length;
                    var point0=basePoint.Point+vec0;
                    line.StartPoint=point0;
                    var vec1=vector*length;
                    var point1=basePoint.Point-vec1;
                    line.EndPoint=point1;
                    Point cross=Point.Cross(basePoint.Vector,basePoint.Normal);
                    var vector1=cross.UnitVector();
                    line2.Vector=vector1;
                    var vec2=cross*length;
                    var point2=basePoint.Point+vec2;
                    line2.StartPoint=point2;
                    var vec3=cross*length;
                    var point3=basePoint.Point-vec3;
                    line2.EndPoint=point3;
                    line2.Style=InterimLine.StyleFlags.Arrow;
                    line2.BasePoint=basePoint.Point;
                }
            }
            // With height revision on in the viewport and a base floor set, the pick's Z is stored
            // as HeightFromZero.
            if (basePoint.Viewport!=null) {
                if (basePoint.Viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(basePoint.BaseFloor)) {
                    line.HeightFromZero=basePoint.Point.Z;
                }
            }
            // Only the first line's parameters are checked.
            var strings=new StringCollection();
            line.CheckParameters(strings);
            return (strings);
        }

        /// <summary>
        /// エンティティの作成(直線)。
        /// </summary>
        private StringCollection SetEntityOblique(SelectedPoint p1,SelectedPoint p2) {
            // Coincident points give no direction, so they are rejected before any entity is
            // created.
            if (p1.Point.IsNear(p2.Point)) {
                var strings=new StringCollection();
                strings.Add("1点目と2点目を同じ位置にする事は出来ません。");
                return (strings);
            }
            var line=(InterimLine)this.CreateEntity(typeof(InterimLine));
            // Layout, viewport, design mode and floor come from the second pick.
            line.SetCommonMode(p2.Layout,p2.Viewport,this.DesignPanel.ModelMode,p2.BaseFloor);
            line.PenColor=this.DesignPanel.Color;
            line.PenWidth=this.DesignPanel.Width;
            line.PenPattern=this.DesignPanel.Pattern;
            line.LayerID=this.GetLayerID();
            line.IsBoth=true;
            line.IsCrossLine=false;
            // Direction is the unit vector from the first pick to the second.
            Point vec0=p2.Point-p1.Point;
            var vector=vec0.UnitVector();
            line.Vector=vector;
            // Finite oblique lines run exactly between the two picks, with the midpoint as
            // BasePoint. The panel length is not used.
            if (this.panel.IsLimitless) {
                line.StartPoint=p1.Point;
            } else {
                line.Style=InterimLine.StyleFlags.Arrow;
                var point=(p1.Point+p2.Point)/2;
                line.BasePoint=point;
                line.StartPoint=p1.Point;
                line.EndPoint=p2.Point;
            }
            // Height correction uses the second pick's viewport, floor and Z.
            if (p2.Viewport!=null) {
                if (p2.Viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor)) {
                    line.HeightFromZero=p2.Point.Z;
                }
            }
            var result=new StringCollection();
            line.CheckParameters(result);
            return (result);
        }

        /// <summary>
        /// エンティティの作成(等分線)。
        /// </summary>
        private StringCollection SetEntityCenter(SelectedPoint p1,SelectedPoint p2) {
            // Builds Num lines that divide the segment between the picks into equal parts.
            var strings=new StringCollection();
            int num=this.panel.Num;
            if (num<=0) {
                strings.Add("中心線の本数に0以下の値が指定されました ");
                return (strings);
            }
            // num becomes the number of parts. Example: Num 3 over a distance of 12 gives num 4
            // and unit 3, so lines sit at 3, 6 and 9 from p1 while cnt runs from 1 to num-1.
            num++;
            var distance=p1.Point.Distance(p2.Point);
            var vec0=p2.Point-p1.Point;
            var vector0=vec0.UnitVector();
            // Each line runs across the segment, along its direction × the second pick's Normal.
            var cross=Point.Cross(vector0,p2.Normal);
            int cnt=1;
            // Num ≥ 1 was checked above, so num is at least 2 here.
            if (1<num) {
                var unit=distance/num;
                do {
                        var line=(InterimLine)this.CreateEntity(typeof(InterimLine));
                        line.SetCommonMode(p2.Layout,p2.Viewport,this.DesignPanel.ModelMode,p2.BaseFloor);
                        line.PenColor=this.DesignPanel.Color;
                        line.PenWidth=this.DesignPanel.Width;
                        line.PenPattern=this.DesignPanel.Pattern;
                        line.LayerID=this.GetLayerID();
                        line.IsBoth=true;
                        line.IsCrossLine=false;
                        var vec1=vector0*unit*cnt;
                        var point=p1.Point+vec1;
                        line.Vector=cross;
                        if (this.panel.IsLimitless) {
                            line.StartPoint=point;
                        } else {
                            var length=this.panel.Length*0.5;
                            line.Style=InterimLine.StyleFlags.Arrow;
                            line.BasePoint=point;
                            var vec2=cross*length;
                            var point0=point+vec2;
                            line.StartPoint=point0;
                            var vec3=cross*length;
                            var point1=point-vec3;
                            line.EndPoint=point1;
                        }
                        // Stops at the first line whose check fails. Lines built before it remain
                        // pending, and the caller cancels all pending entities when the list is
                        // not empty.
                        if (!line.CheckParameters(strings)) {
                            break;
                        }
                        if (p2.Viewport!=null) {
                            if (p2.Viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(p2.BaseFloor)) {
                                line.HeightFromZero=p2.Point.Z;
                            }
                        }
                    cnt++;
                } while (cnt<num);
            }
            return (strings);
        }

        /// <summary>
        /// エンティティの作成(平行)。
        /// </summary>
        private StringCollection SetEntityParallel(SelectedPoint basePoint,SelectedLine baseLine,int index) {
            // Builds one line through basePoint, parallel or perpendicular to baseLine by style.
            // index numbers the parallel copy.
            var line=(InterimLine)this.CreateEntity(typeof(InterimLine));
            line.SetCommonMode(basePoint.Layout,basePoint.Viewport,this.DesignPanel.ModelMode,basePoint.BaseFloor);
            line.LayerID=this.GetLayerID();
            line.PenColor=this.DesignPanel.Color;
            line.PenWidth=this.DesignPanel.Width;
            line.PenPattern=this.DesignPanel.Pattern;
            var vector=baseLine.Line.Vector;
            line.Vector=vector;
            line.IsBoth=true;
            line.IsCrossLine=false;
            var v0=baseLine.Line.Vector;
            Point vv;
            var cross=new Point();
            // Perpendicular is Z × direction taken in paper space when the line lies in a
            // viewport, then mapped back to model space. Without a viewport it is taken directly
            // in model space.
            if (baseLine.Viewport!=null) {
                v0=baseLine.Viewport.VectorToPaper(v0);
                cross=Point.Cross(Point.ZVector,v0);
                v0=baseLine.Viewport.VectorToModel(v0);
                vv=baseLine.Viewport.VectorToModel(cross);
                cross=vv;
            } else {
                cross=Point.Cross(Point.ZVector,v0);
            }
            var point=basePoint.Point;
            Point vector0=new Point();
            if (this.panel.IsParallel) {
                vector0=v0;
                // Index 0 puts the line at the pick. For index ≥ 1 the step is the signed distance
                // from selectPoint2's base point (the projection onto the line) to the pick,
                // rounded by Calc.Round, and the line moves index steps along the pick's Vector.
                // Example: with a unit Vector, a pick 5 from the line and ParallelNum 3 give lines
                // at 5, 10 and 15.
                if (1 <= index) {
                    var p0=selectPoint2.GetBasePoint();
                    var p1=basePoint.Point;
                    if (baseLine.Viewport!=null) {
                        // With height revision on, the base point takes the pick's Z, so only the
                        // in-plane offset is measured.
                        if (baseLine.Viewport.EnabledPointReviseHeight) {
                            p0.Z=p1.Z;
                        }
                    }
                    var vec0=p1-p0;
                    double len;
                    // Sign is +1 when the offset has a non-negative component along the pick's
                    // Vector, otherwise -1.
                    if (vec0.ComponentsOfVector(basePoint.Vector)>=0) {
                        len=1;
                    } else {
                        len=-1;
                    }
                    var length=vec0.Length()*len;
                    length=Calc.Round(length);
                    var vec1=basePoint.Vector*length*index;
                    point=basePoint.Point+vec1;
                }
            } else if (this.panel.IsDirect) {
                // Direct runs the new line along the perpendicular of the reference line.
                vector0=cross;
            }
            line.Vector=vector0;
            // Limitless lines start one vector0 step from the point, which still lies on the line.
            // Finite lines are centred on the point with half the length on each side.
            if (this.panel.IsLimitless) {
                var point0=point+vector0;
                line.StartPoint=point0;
            } else {
                var length=this.panel.Length*0.5;
                var vec0=vector0*length;
                var point0=point+vec0;
                line.StartPoint=point0;
                var vec1=vector0*length;
                var point1=point-vec1;
                line.EndPoint=point1;
                line.Style=InterimLine.StyleFlags.Arrow;
            }
            if (basePoint.Viewport!=null) {
                if (basePoint.Viewport.EnabledPointReviseHeight && !string.IsNullOrEmpty(basePoint.BaseFloor)) {
                    line.HeightFromZero=basePoint.Point.Z;
                }
            }
            var strings=new StringCollection();
            line.CheckParameters(strings);
            return (strings);
        }

        /// <summary>
        /// エンティティの作成(平行)。
        /// </summary>
        private StringCollection SetEntityParallel(SelectedPoint basePoint,SelectedLine baseLine) {
            // Index 0 gives a single line through the pick; Direct and the Direct preview use this
            // overload.
            return(this.SetEntityParallel(basePoint,baseLine,0));
        }

        /// <summary>
        /// コマンドIDのセット。
        /// </summary>
        private void SetCommandID() {
            // Maps the panel style to the command ID also used by the matching context button. A
            // value outside these cases leaves ID unchanged.
            switch ((StyleFlag)this.panel.StyleFlag) {
            case StyleFlag.Oblique:
                this.ID="Cmd.General.InterimLineCreate.Oblique";
                break;
            case StyleFlag.Horizon:
                this.ID="Cmd.General.InterimLineCreate.Horizon";
                break;
            case StyleFlag.Vertical:
                this.ID="Cmd.General.InterimLineCreate.Vertical";
                break;
            case StyleFlag.Cross:
                this.ID="Cmd.General.InterimLineCreate.Cross";
                break;
            case StyleFlag.Parallel:
                this.ID="Cmd.General.InterimLineCreate.Parallel";
                break;
            case StyleFlag.Direct:
                this.ID="Cmd.General.InterimLineCreate.Direct";
                break;
            case StyleFlag.Center:
                this.ID="Cmd.General.InterimLineCreate.Center";
                break;
            }
        }

        /// <summary>
        /// 操作説明のセット。
        /// </summary>
        private void SetOperationMessage() {
            // The line selector takes precedence. The Oblique and Cross texts depend on whether 0
            // or 1 point is held, and other counts keep the previous message. Center has one fixed
            // text, and every other case gets the generic one.
            if (this.SelectItem == this.selectLine) {
                this.OperationMessage="仮線の方向を決定する為の線を指定します";
            } else if (panel.IsOblique) {
                if (this.selectPoint1.Count==0) {
                    this.OperationMessage="仮線が通過する位置を指定します";
                } else if (this.selectPoint1.Count==1) {
                    this.OperationMessage="仮線が通過する位置を指定します。"+"角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                }
            } else if (this.panel.IsCross) {
                if (this.selectPoint2.Count==0) {
                    this.OperationMessage="中心に仮線を作図する位置を指定します";
                } else if (this.selectPoint2.Count==1) {
                    this.OperationMessage="中心に仮線を作図する位置を指定します。"+"角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
                }
            } else if (panel.IsCenter) {
                this.OperationMessage="等分点2点を指定します。";
            } else {
                this.OperationMessage="仮線を作図する位置を指定します";
            }
        }
    }
}
