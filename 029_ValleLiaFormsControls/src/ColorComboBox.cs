/*
 * Owner-drawn combo box whose value is a color number (ColorNo) into a Colors palette. Opening the
 * drop-down builds a DropDownFormColorPalette from the current fields and places it from the box's
 * screen bounds. Its Selected callback checks the picked number and assigns ColorNo, whose setter
 * repaints and raises SelectedColorChanged. Next and previous item steps move by one through
 * accepted indexes, with 0 as the by-layer entry and 999 as paper color. Colors must be assigned
 * before the drop-down, stepping or selection runs, because those paths call it without a null
 * check.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls {
    //色選択コンボ
    [Designer(typeof(ColorComboBoxDesigner))]
    public class ColorComboBox : ValueBox {
        public ColorComboBox() {
            try {
                BoxOnly = true;
                Style = ValueBoxStyle.ListComboBox;
                Size = new Size(120, 20);
                byLayer = true;
                byLayerText = "";
                // The color starts at 1 by writing the field directly, so construction neither
                // repaints nor raises SelectedColorChanged.
                colorNo = 1;
            } catch {
                Dispose();
                throw;
            }
        }
        //色が変わったとき
        [Category("2.値")]
        [Browsable(true)]
        [Description("選択されている色が変更された場合に発生します。")]
        public event EventHandler SelectedColorChanged;
        #region preoperty
        //色
        [Browsable(false)]
        public Colors Colors {
            get => colors;
            set => colors = value;
        }

        //色番号
        [Browsable(false)]
        public short ColorNo {
            get => colorNo;
            set {
                // Equal values are ignored, so SelectedColorChanged fires only on a real change,
                // after Invalidate has queued the repaint.
                if (colorNo != value) {
                    colorNo = value;
                    Invalidate();
                    OnSelectedColorChanged(EventArgs.Empty);
                }
            }
        }

        //黒背景にしない
        [Category("3.スタイル")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("黒バックにしない。")]
        public bool NotBlackBack {
            // When true, the drop-down gets a white paper and no black back instead of the
            // application settings; it is also required for 999 to be drawn as paper.
            get => notBlackBack;
            set => notBlackBack = value;
        }

        //バイレイヤー
        [Category("7.レイヤー")]
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("バイレイヤーを追加します。")]
        public bool ByLayer {
            get => byLayer;
            set => byLayer = value;
        }
        [Category("7.レイヤー")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("バイレイヤーの文字列")]
        [Localizable(true)]
        public string ByLayerText {
            get => byLayerText;
            set => byLayerText = value;
        }
        [Category("7.レイヤー")]
        [Browsable(true)]
        [DefaultValue((short)0)]
        [Description("バイレイヤーの色番号を設定します。")]
        public short LayerColorNo {
            get => layerColorNo;
            set {
                // Unlike ColorNo, this repaints on every assignment, even an unchanged value, and
                // raises no event.
                layerColorNo = value;
                Invalidate();
            }
        }

        //用紙色
        [Category("7.レイヤー")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("用紙色を追加します。")]
        public bool ByPaper {
            get => byPaper;
            set => byPaper = value;
        }
        #endregion

        #region override
        [Category("2.スタイル")]
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("Boxのみスタイルに取得または設定します。")]
        public new bool BoxOnly {
            // Redeclared with DefaultValue true to match the constructor; reads and writes pass
            // through to the base.
            get => base.BoxOnly;
            set => base.BoxOnly = value;
        }

        protected override void OnDropDown(EventArgs e) {
            var dropDown = new DropDownFormColorPalette() {
                SelectedColor = colorNo,
                ByLayer = byLayer,
                ByLayerText = byLayerText,
                LayerColor = layerColorNo,
                Colors = colors,
                ByPaper = byPaper
            };
            //NotBlackBack 
            if (!notBlackBack) {
                dropDown.BlackBack = Application.ColorSettings.BlackBack;
                dropDown.PaperColor = Application.SystemColors.Paper;
            } else {
                dropDown.BlackBack = false;
                dropDown.PaperColor = Color.White;
            }
            //表示位置Rectは常にdropDown.Widthを１カラム
            var rectClient = BoxBounds;
            // The palette is sized and placed from the box area converted to screen coordinates.
            Rectangle rectScreen = RectangleToScreen(rectClient);
            dropDown.CalcBounds(rectScreen);

            //drop down selected event
            dropDown.Selected = new DropDownFormColorPaletteSelectedEventHandler(DropDownColorPalette_Selected);

            // This control is passed as owner; the pick comes back through the Selected delegate
            // rather than a return value.
            dropDown.Show(this);
        }
        //次のアイテムに移動
        protected override void OnNextItem(EventArgs e) {
            // There is no wrap-around: if ColorNo is 5 and index 6 is rejected, ColorNo stays 5.
            int colorNo = ColorNo + 1;
            if (colors.IsEnableIndex(colorNo)) {
                ColorNo = (short)(ColorNo + 1);
            }
        }
        //前のアイテムに移動
        protected override void OnPrevItem(EventArgs e) {
            int colorNo = ColorNo - 1;
            if (colors.IsEnableIndex(colorNo)) {
                ColorNo = (short)(ColorNo - 1);
            } else if (byLayer && ColorNo - 1 == 0) {
                ColorNo = (short)(ColorNo - 1);
            }
        }
        //アイテム描画
        protected override void OnDrawItem(DrawItemEventArgs e) {
            //ColorPatternを描画
            if (colors != null && ColorNo >= 0) {
                // The by-layer look needs colorNo 0, ByLayer on and a non-empty ByLayerText;
                // otherwise 0 is drawn as an ordinary number.
                if (colorNo == 0
                    && byLayer
                    && !string.IsNullOrEmpty(byLayerText)) {
                    //バイレイヤー
                    if (layerColorNo > 0) {
                        // A positive LayerColorNo shows that layer's palette color with the
                        // by-layer text; 0 or less falls back to a white swatch.
                        ControlPaint.DrawColorItem(e.Graphics,
                            colors, colorNo,
                            layerColorNo,
                            e.Font, e.Bounds,
                            e.ForeColor, e.BackColor,
                            byLayerText);
                    } else {
                        ControlPaint.DrawColorItem(e.Graphics,
                            Color.White,
                            byLayerText, true,
                            e.Font, e.Bounds,
                            e.ForeColor, e.BackColor);
                    }
                } else if (colorNo == PAPER_COLOR_NO
                    && byPaper && notBlackBack) {
                    //印刷色
                    ControlPaint.DrawColorItem(e.Graphics,
                            Color.White,
                            "用紙色",
                            false,
                            e.Font, e.Bounds,
                            e.ForeColor, e.BackColor);
                } else {
                    //通常の色番号表示
                    ControlPaint.DrawColorItem(e.Graphics,
                        colors, colorNo,
                        layerColorNo,
                        e.Font, e.Bounds,
                        e.ForeColor, e.BackColor);
                }
            } else {
                //背景描画
                e.DrawBackground();
            }
            //フォーカス描画
            e.DrawFocusRectangle();
            GC.KeepAlive(this);
        }
        protected virtual void OnSelectedColorChanged(EventArgs e) {
            SelectedColorChanged?.Invoke(this, e);
        }
        #endregion
        //色板で選択されたとき
        private void DropDownColorPalette_Selected(int colorNo) {
            // Picks outside the palette are ignored unless they are 0 with ByLayer or 999 with
            // ByPaper; accepted values go through the ColorNo setter.
            if (colors.IsEnableIndex(colorNo)
                || (byLayer && colorNo == 0)
                || (byPaper && colorNo == PAPER_COLOR_NO)) {
                ColorNo = (short)colorNo;
            }
        }

        /// <summary>
        /// Color number of the paper-color entry, which a selection can set only when ByPaper is
        /// on.
        /// </summary>
        private const int PAPER_COLOR_NO = 999;

        private Colors colors;
        private short colorNo;
        private bool byLayer;
        private string byLayerText;
        /// <summary>
        /// Left at 0 by default, which takes the white by-layer branch when drawing.
        /// </summary>
        private short layerColorNo;
        private bool notBlackBack;
        private bool byPaper;
    }
}
