/*
 * Defines the abstract base for a command's selection mode. A drawing panel's mouse, key and
 * operation events reach the subclass through abstract members, and the subclass also draws the
 * rubber bands. Virtual members give defaults that a subclass may keep. Setting Command also
 * caches that command's Database, which SetStatusBarPointText reads in architecture mode, so
 * Command must be set before that call. The static helpers build a square hit-test range around a
 * screen point, converted to paper coordinates and optionally shifted by a viewport offset. They
 * also build a larger screen-pixel square used to tell a click from the start of a drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands
{
    public abstract class SelectItem
    {
        #region フィールド

        private Command command;

        /// <summary>
        /// Cached from Command.Database in the Command setter. It is only read here, by
        /// SetStatusBarPointText in architecture mode.
        /// </summary>
        private Database database;

        internal string Name;

        #endregion

        #region 外部プロパティ

        /// <summary>
        /// コマンド
        /// </summary>
        internal Command Command
        {
            get
            {
                return command;
            }
            set
            {
                // Assigning the same command again does nothing. Assigning null clears the command
                // but leaves database holding the previous command's database.
                if (command != value)
                {
                    command = value;
                    if (value != null)
                    {
                        database = value.Database;
                    }
                }
            }
        }

        /// <summary>
        /// データベース
        /// </summary>
        internal Database Database
        {
            get
            {
                return database;
            }
        }

        #endregion

        #region 抽象メソッド


        /// <summary>
        /// ドローデバイスを切り替えるプロパティを
        /// 所有しているかを返します
        /// </summary>
        internal abstract bool IsEnableDrawingModeChange();

        /// <summary>
        /// 選択における図面のモードを返します
        /// </summary>
        internal abstract DrawingMode GetSelectDrawingMode();

        /// <summary>
        /// 選択開始
        /// </summary>
        internal abstract void Start();

        /// <summary>
        /// 選択終了
        /// </summary>
        internal abstract void End();

        /// <summary>
        /// アクティベート
        /// </summary>
        internal abstract void Activated();

        /// <summary>
        /// 図面モード変更
        /// </summary>
        internal abstract void ModeChanged();

        /// <summary>
        /// マウスボタン押下
        /// </summary>
        internal abstract void MouseDown(DrawingPanel drawingPanel,
            System.Drawing.Point point);

        /// <summary>
        /// マウスドラッグ
        /// </summary>
        internal abstract void MouseDrag(DrawingPanel drawingPanel,
            System.Drawing.Point point);

        /// <summary>
        /// マウスボタンを放す
        /// </summary>
        internal abstract void MouseUp(DrawingPanel drawingPanel,
            System.Drawing.Point point);

        /// <summary>
        /// マウス移動
        /// </summary>
        internal abstract void MouseMove(DrawingPanel drawingPanel,
            System.Drawing.Point point);

        /// <summary>
        /// マウスを放す
        /// </summary>
        internal abstract void MouseLeave(DrawingPanel drawingPanel);

        /// <summary>
        /// 範囲ドラッグ中・右指定
        /// </summary>
        internal abstract void MouseDragingRightDown(DrawingPanel drawingPanel,
            System.Drawing.Point point);

        /// <summary>
        /// キー押下
        /// </summary>
        internal abstract void KeyDown(DrawingPanel drawingPanel,
            KeyEventArgs e);

        /// <summary>
        /// コマンドの操作コントロールをアクティベート
        /// </summary>
        internal abstract void Operation(string operation, string value);

        /// <summary>
        /// 操作状態
        /// </summary>
        internal abstract void OperationStatus(string operation, CommandStatus status);

        /// <summary>
        /// アイコンを実行
        /// </summary>
        internal abstract bool Enter();

        /// <summary>
        /// アイコンを実行・状態
        /// </summary>
        internal abstract bool EnterStatus(CommandStatus status);

        /// <summary>
        /// 元に戻すを実行
        /// </summary>
        internal abstract bool Back(bool ctrl);

        /// <summary>
        /// アイコンを実行・状態
        /// </summary>
        internal abstract bool BackStatus(bool ctrl, CommandStatus status);

        /// <summary>
        /// 矩形のラバーバンドを描画
        /// </summary>
        internal abstract void DrawLayoutRubber(
            DrawingPanel drawingPanel, DrawingResource drawingResource);

        /// <summary>
        /// 窓選択のラバーバンドを描画
        /// </summary>
        internal abstract void DrawWindowRubber(
            DrawingPanel drawingPanel, System.Drawing.Graphics graphics);

        /// <summary>
        /// マウスカーソル
        /// </summary>
        internal abstract void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point);

        #endregion

        #region 仮想

        /// <summary>
        /// 選択色でデバイスで
        /// ドローするかどうかを返します
        /// </summary>
        internal virtual bool IsDrawDisableColorByDrawingMode()
        {
            // The default answer is true. A subclass overrides this only when it needs a different
            // answer for the current drawing mode.
            return true;
        }

        /// <summary>
        /// ステータス
        /// </summary>
        internal virtual string GetOperationMessage()
        {
            // Null by default. A subclass that shows its own status text overrides this.
            return null;
        }

        /// <summary>
        /// マウスホバー
        /// </summary>
        internal virtual void MouseHover(ValleLia.Drawing.DrawingPanel drawingPanel)
        {
        }

        /// <summary>
        /// キープレス
        /// </summary>
        internal virtual void KeyPress(
            DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// カーソルに付属するもの
        /// </summary>
        internal virtual string GetShadingSelectCursorKey()
        {
            // The default returns the fixed key "No". Subclasses override it to return another
            // key.
            return "No";
        }

        /// <summary>
        /// コマンドの操作メニューをドロップダウン
        /// </summary>
        internal virtual void OperationDropDown(string operation,
            Rectangle bounds, Form owner)
        {
            // コマンドの操作メニューのドロップダウンが無い場合は何もしない
        }

        #endregion

        #region 静的メソッド

        /// <summary>
        /// ドラッグを有効にする長さを返します
        /// </summary>
        /// <remarks>
        /// 縮尺が変更できないように変更
        /// </remarks>
        public static RectangleF GetSearchRange(
            DrawingPanel drawingPanel, System.Drawing.Point point,
            Viewport viewport)
        {
            // The default size of 12 is passed through Application.DpiHelper.ToDevice before the
            // range is built. The overload without a viewport uses the same conversion.
            return GetSearchRange(drawingPanel, point, viewport,
                Application.DpiHelper.ToDevice(12));
        }

        /// <summary>
        /// 範囲を返します
        /// </summary>
        public static RectangleF GetSearchRange(DrawingPanel drawingPanel,
            System.Drawing.Point point, Viewport viewport, int rangeSize)
        {
            // The range is first built in paper coordinates around the point. The viewport offset
            // is then subtracted, so the result is relative to the viewport's origin. Example: a
            // paper range at X = 100 with viewport.Offset.X = 30 ends at X = 70, and Y is shifted
            // the same way.
            RectangleF range = GetSearchRange(drawingPanel, point, rangeSize);
            range.X -= (float)viewport.Offset.X;
            range.Y -= (float)viewport.Offset.Y;
            return range;
        }

        /// <summary>
        /// ドラッグを有効にする長さを返します
        /// </summary>
        /// <remarks>
        /// 縮尺が変更できないように変更
        /// </remarks>
        public static RectangleF GetSearchRange(
            DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            return GetSearchRange(drawingPanel, point,
                Application.DpiHelper.ToDevice(12));
        }

        /// <summary>
        /// 範囲を返します
        /// </summary>
        public static RectangleF GetSearchRange(
            DrawingPanel drawingPanel, System.Drawing.Point point, int rangeSize)
        {
            // Integer division makes the square uneven for odd sizes. With rangeSize 12, radius is
            // 6 and the square spans X-6 to X+6. With 13, radius is still 6, so it spans X-6 to
            // X+7. RectangleToPaper then converts the screen rectangle to paper coordinates.
            int radius = rangeSize / 2;
            return drawingPanel.RectangleToPaper(
                new Rectangle(point.X - radius, point.Y - radius,
                    rangeSize, rangeSize));
        }

        /// <summary>
        /// ドラッグ開始とドラッグ中を判断するための小範囲を返します
        /// </summary>
        /// <remarks>
        /// 縮尺が変更できないように変更
        /// </remarks>
        public static Rectangle GetDragBeginRange(System.Drawing.Point point)
        {
            // lengthScale is half the side, and the variable named radius holds the full side.
            // Example: if ToDevice(16) returns 16, the square starts at (x-16, y-16) and is 32 by
            // 32, centred on the point. Unlike GetSearchRange, the result stays in screen pixels.
            int lengthScale = Application.DpiHelper.ToDevice(16);
            int radius = lengthScale * 2;
            return new Rectangle(point.X - lengthScale, point.Y - lengthScale,
                radius, radius);
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ステータスバーの座標表示を設定します
        /// </summary>
        public void SetStatusBarPointText()
        {
            // Calls SetPoint with no arguments, leaving the status bar to decide what to show.
            Application.MainForm.StatusBar.SetPoint();
        }

        /// <summary>
        /// ステータスバーの座標表示を設定します
        /// </summary>
        public void SetStatusBarPointText(
            DrawingMode drawingMode, Viewport viewport, ValleLia.Math.Point point)
        {
            // Architecture mode formats X and Y through an architecture base line list and Z
            // through FloorHeightSetting, using the cached database. Every other mode rounds X and
            // Y with Calc.Round and passes an empty Z text.
            if (drawingMode == DrawingMode.Architecture)
            {
                // 有高線の座標表示の場合
                if (viewport == null)
                {
                    // With no viewport, base line list 0 is used. With a viewport, its ID selects
                    // the list. Either way database must already be set through Command, or this
                    // line throws.
                    Database db = this.database;
                    Application.MainForm.StatusBar.SetPoint(
                        db.get_ArchiBaseLineList(0).GetXPositionText(point),
                        db.get_ArchiBaseLineList(0).GetYPositionText(point),
                        db.FloorHeightSetting.GetZPositionText(point));
                }
                else
                {
                    Database db = this.database;
                    Application.MainForm.StatusBar.SetPoint(
                        db.get_ArchiBaseLineList(viewport.ID).GetXPositionText(point),
                        db.get_ArchiBaseLineList(viewport.ID).GetYPositionText(point),
                        db.FloorHeightSetting.GetZPositionText(point));
                }
            }
            else
            {
                // Z is left as string.Empty because only architecture mode has a height to show.
                double y = Calc.Round(point.Y);
                double x = Calc.Round(point.X);
                Application.MainForm.StatusBar.SetPoint(
                    x.ToString(), y.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// 次へで進めるかを返します
        /// </summary>
        public bool IsEnableNext()
        {
            // A fresh CommandStatus is handed to the subclass's OperationStatus under the
            // operation name "Next". Whatever Enabled holds afterwards is the answer, so the
            // result depends entirely on what the subclass writes into the status.
            CommandStatus state = new CommandStatus();
            this.OperationStatus("Next", state);
            return state.Enabled;
        }

        #endregion
    }
}
