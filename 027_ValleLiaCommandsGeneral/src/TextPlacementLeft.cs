/*
 * Moves each selected text entity along its own writing direction so that its left edge lands at
 * the point the user picks, keeping the text on its current line. The user first selects text;
 * OnEnter switches to point picking. Each pointer move reverts the previous preview and reruns
 * TextPlacementLeftEntities with the hover point. A confirmed pick applies and flushes the move,
 * clears both selections and returns to text selection, ending the command when the text was
 * selected before it started. The placement panel and its context form copy feed the optional
 * placement rewrite through the shared panel field.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 指定する文字を左揃えする
    /// </summary>
    public class TextPlacementLeft : Command
    {
        /// <summary>
        /// 指定する文字を左揃えする
        /// </summary>
        public TextPlacementLeft()
            : base()
        {
        }
        /// <summary>
        /// 図形選択コマンドのステータス
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status )
        {
            // The command is available with nothing selected, since text can be picked inside it.
            // With a selection, at least one item must be Text.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (selectEntity[i].Entity is Text)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }
        /// <summary>
        /// This is the caller's selection list. It serves both as the first stage's target and as
        /// the set of texts moved.
        /// </summary>
        private SelectEntity selectEntity;
        private DbEntities entities;
        /// <summary>
        /// This is the placement point stage. It is created once in OnInitialize and cleared after
        /// each confirmed pick.
        /// </summary>
        private SelectPoint selectPoint;
        private Point selectedp1;
        private Point selectedp2;
        /// <summary>
        /// 文字を左揃えする選択するパネル
        /// </summary>
        private TextPlacementPanel panel;
        /// <summary>
        /// パネルを表示するか
        /// </summary>
        private bool enablePanel;

        /// <summary>
        /// コマンドを初期化する。
        /// </summary>
        /// <param name="cmd">起動したコマンドの文字列</param>
        /// <param name="args">起動したコマンドの引数</param>
        /// <param name="selectEntity">コマンド起動前に選択した一覧</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart is true when text was preselected. OnEnd, OnBack and
            // OnSelectChangedPoint change their behaviour on it.
            this.ObjectStart = (selectEntity.Count > 0);
            this.selectEntity = selectEntity;

            // The initial Left type is overwritten straight away by SetEnablePanelPlacementType
            // from the selection.
            panel = new TextPlacementPanel(TextPlacementPanel.PlacementType.Left);
            panel.PlacementChanged += OnPlacementChanged;
            panel.CheckBoxPlacementChanged += OnCheckBoxPlacementChanged;
            this.AddPanel(panel, 10);

            // パネルを表示するか
            SetEnablePanelPlacementType();

            selectPoint = new SelectPoint();
            // Model mode uses Auto snapping; any other drawing mode uses SheepLine.
            if (DrawingMode == DrawingMode.Model)
            {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.Auto;
            }
            else
            {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.SheepLine;
            }

            GC.KeepAlive(this);
            return (true);
        }

        /// <summary>
        /// コマンドが開始されるときに呼ばれる。
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "左揃えする文字を選択します";
            // The command always opens in the text selection stage.
            this.SelectItem = (SelectItem)selectEntity;
        }

        /// <summary>
        /// コマンドが終了されるときに呼ばれる。
        /// </summary>
        public override void OnEnd()
        {
            // Only a selection made inside the command is cleared. A preselection is left to the
            // caller.
            if( !ObjectStart ) selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作図モードを変更したときに呼ばれる
        /// </summary>
        public override void OnModeChanged()
        {
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            TextPlacementPanel left;

            // コンテキストフォーム
            ContextPanel cp = new ContextPanel();

            // A fresh panel mirrors the main panel's type, enabled state and checkbox. Its changes
            // reach the main panel through the shared handlers, which is what the placement code
            // reads.
            left = new TextPlacementPanel(panel.Type);
            left.EnablePanel(enablePanel);
            left.IsPlacementChange = panel.IsPlacementChange;
            left.PlacementChanged += OnPlacementChanged;
            left.CheckBoxPlacementChanged += OnCheckBoxPlacementChanged;
            // コンテキストフォームに追加
            cp.AddControl(left);

            contextForm.Panel = cp;

            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
            SelectEntity select = this.selectEntity;

            // 図形選択から
            if (this.SelectItem == select)
            {
                // An empty selection makes Enter end the command rather than advance.
                if (select.Count > 0)
                {
                    this.OperationMessage = "左揃えした文字を配置する位置を指定します。";
                    this.SelectItem = (SelectItem)selectPoint;
                }
                else
                {
                    this.CommandEnd();
                }
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            SelectEntity select = this.selectEntity;

            // 図形選択から
            if (this.SelectItem == select)
            {
                // Enter works only in the text selection stage.
                status.Enabled = true;
            }
            else
            {
                status.Enabled = false;
            }

            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            SelectEntity select = this.selectEntity;

            // 図形選択から
            if (this.SelectItem == select)
            {
                // While selecting text, each Back undoes one earlier flushed placement. The
                // command ends only when none remain.
                if (this.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    this.CommandEnd();
                }
            }
            else
            {
                // 図形を選択してからコマンドを起動した場合
                if (ObjectStart)
                {
                    // 選択し直すためにコマンドを終了する
                    this.ReSelectOnEnd = true;
                    // A preselected run has no selection stage to return to, so it ends and
                    // requests reselection.
                    this.CommandEnd();
                    return;
                }
                // Reverts the preview before returning to text selection.
                this.CancelUpdateEntities();

                // 点選択からキャンセル
                this.OperationMessage = "左揃えする文字を選択します";
                this.SelectItem = (SelectItem)selectEntity;
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 指定する文字を左揃えする
        /// </summary>
        public void TextPlacementLeftEntities(DbEntities entities, SelectedPoint mousePoint)
        {
            double textWidth;
            // Items are cast to Text without checking. Selection inside the command is limited to
            // Text by OnSelectingEntity.
            foreach (DbEntity entity in this.selectEntity.GetEntities().Values)
            {
                Text text = entity as Text;
                // The placement is rewritten only when the checkbox is on and the text has no
                // line. The shift below depends on BaseAlignment, not Placement.
                if (panel.IsPlacementChange && text.HaveLine == false)
                {
                    if (panel.IsLeftPlacement)
                    {
                        text.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
                    }
                    else if (panel.IsCenterPlacement)
                    {
                        text.Placement = ValleLia.Drawing.Text.Alignment.Center;
                    }
                    else
                    {
                        text.Placement = ValleLia.Drawing.Text.Alignment.RightTop;
                    }
                }

                // 指示点の平面との変換行列
                Matrix inverseTransform = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
                // Both matrices come from the picked point's normal and vector, so mapping into
                // the plane and back returns to the same plane.
                Matrix transform = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
                // オフセットを縮尺で補正する
                Point offset = text.Offset;
                IDrawingSurface drawingSurface = text.OwnerDrawingSurface;
                if (text.AutoResizeOfOffset && drawingSurface != null)
                {
                    // Auto-resizing offsets are divided by the surface's TransformScale. Example:
                    // offset (6,0) at scale 3 becomes (2,0).
                    offset /= drawingSurface.TransformScale;
                }
                // 配置する位置 (BasePoint + Offset) と文字方向の直線
                Point sp = text.BasePoint + offset;
                // The text's line runs through the offset base point and one Vector length beyond
                // it.
                Point gp = sp;
                Point gp2 = text.Vector;
                Point ep = sp + gp2;
                Point movePoint = mousePoint.Point;
                textWidth = text.GetTextWidth();
                // A StandardScale of 0 divides the width by the viewport scale when there is a
                // viewport. A nonzero StandardScale multiplies it. Example: width 30 at viewport
                // scale 3 gives 10.
                if (text.StandardScale == 0.0)
                {
                    Viewport vport = mousePoint.Viewport;
                    if (vport != null)
                    {
                        textWidth = textWidth / vport.Scale;
                    }
                }
                else
                {
                    textWidth = text.StandardScale * textWidth;
                }
                // XY 平面に移す
                gp *= inverseTransform;
                // The line points and the pick are moved into one planar frame for the 2D
                // projection.
                ep *= inverseTransform;
                movePoint *= inverseTransform;

                // 揃え方によって移動量を変える
                if (text.BaseAlignment == ValleLia.Drawing.Text.Alignment.Center
                    || text.BaseAlignment == ValleLia.Drawing.Text.Alignment.Top
                    || text.BaseAlignment == ValleLia.Drawing.Text.Alignment.Bottom)
                {
                    // A centered base sits half a width past the left edge. Example: width 10
                    // along +X with the pick at x=50 gives a base at x=55, and the text spans 50
                    // to 60.
                    Point mvx = text.Vector * inverseTransform * (textWidth * 0.5);
                    movePoint += mvx;
                }
                else if (text.BaseAlignment == ValleLia.Drawing.Text.Alignment.Right
                    || text.BaseAlignment == ValleLia.Drawing.Text.Alignment.RightTop
                    || text.BaseAlignment == ValleLia.Drawing.Text.Alignment.RightBottom)
                {
                    // A right-aligned base sits a full width past the left edge, so the same pick
                    // gives x=60. Left alignments need no shift because their base already is the
                    // left edge.
                    Point mvx = text.Vector * inverseTransform * textWidth;
                    movePoint += mvx;
                }

                // 文字方向の直線上に投影して元の座標系に戻す
                movePoint = ValleLia.Math.Line.ProjectXY(gp, ep, movePoint);
                // The projection keeps the text on its line, so only the pick's position along the
                // writing direction is used. The result is then mapped back out of the plane.
                movePoint *= transform;
                // オフセット分を戻して基点にする
                Point mv = movePoint - offset;
                // The offset is taken off so that BasePoint plus offset ends up on the projected
                // point.
                text.BasePoint = mv;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// マウスが移動する度に呼ばれる
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // マウス移動を始めたら更新を戻す
            this.CancelUpdateEntities();

            // Preview only happens until a point is confirmed.
            if (this.selectPoint.Count == 0)
            {
                TextPlacementLeftEntities(entities, tempItem);
            }

            Invalidate();
        }


        /// <summary>
        /// 点の選択対象でなくなったときに呼ばれる
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving point picking reverts any preview.
            this.CancelUpdateEntities();

            Invalidate();
        }



        /// <summary>
        /// 点の選択変更があったときに呼ばれる
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Only a single picked point triggers the real move; other counts just reset the
            // selections.
            if (this.selectPoint.Count == 1)
            {
                DbEntities entities = this.entities;
                TextPlacementLeftEntities(entities, selectPoint[0]);
            }

            // 点の選択は解除する
            selectPoint.Clear();
            // 図形の選択を解除する
            selectEntity.Clear();
            // The flush commits the move as an undoable step and raises the FlushCount used by
            // OnBack.
            this.FlushUpdateEntities();
            this.Invalidate();

            // 図形の選択に戻す
            this.OperationMessage = "左揃えする文字を選択します";
            this.SelectItem = (SelectItem)selectEntity;

            // A preselected run ends after one placement. Otherwise the user may select more text
            // and repeat.
            if( ObjectStart ) CommandEnd();
        }

        /// <summary>
        /// 図形を選択する条件を調べるため呼ばれる
        /// </summary>
        /// <param name="entity">調べる図形</param>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // This filter makes only Text selectable within the command.
            return (entity as Text != null);
        }

        /// <summary>
        /// 図形の選択結果が変更になったときに呼ばれる
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            SetEnablePanelPlacementType();
        }

        /// <summary>
        /// パネルの選択が変更されたときに呼ばれる。
        /// </summary>
        private void OnPlacementChanged(object sender, EventArgs e)
        {
            // The sender may be the main panel or the context form copy. Copying from the main
            // panel to itself has no effect.
            TextPlacementPanel panel = sender as TextPlacementPanel;
            if (panel != null)
            {
                this.panel.Type = panel.Type;
                GC.KeepAlive(this);
            }

        }
        /// <summary>
        /// 配置変更するのチェックボックスが変更されたときに呼ばれる。
        /// </summary>
        private void OnCheckBoxPlacementChanged(object sender, EventArgs e)
        {
            TextPlacementPanel panel = sender as TextPlacementPanel;
            if (panel != null)
            {
                this.panel.IsPlacementChange = panel.IsPlacementChange;
                GC.KeepAlive(this);
            }

        }

        /// <summary>
        /// パネルを表示するの設定を行う
        /// </summary>
        private void SetEnablePanelPlacementType()
        {
            Text text = null;
            TextPlacementPanel.PlacementType type = TextPlacementPanel.PlacementType.Left;
            // With no qualifying text the panel ends up disabled and set to Left.
            enablePanel = false;

            foreach (DbEntity dbEntity in this.selectEntity.GetEntities().Values)
            {
                text = dbEntity as Text;
                if (text != null && text.HaveLine == false)
                {
                    enablePanel = true;
                    if (text.Placement == ValleLia.Drawing.Text.Alignment.LeftBottom)
                    {
                        type = TextPlacementPanel.PlacementType.Left;
                    }
                    else if (text.Placement == ValleLia.Drawing.Text.Alignment.Center)
                    {
                        type = TextPlacementPanel.PlacementType.Center;
                    }
                    else
                    {
                        type = TextPlacementPanel.PlacementType.Right;
                    }
                    // The first text without a line decides the panel type; later items are
                    // ignored.
                    break;
                }
            }
            panel.EnablePanel(enablePanel);
            panel.Type = type;
            GC.KeepAlive(this);
        }
    }


}
