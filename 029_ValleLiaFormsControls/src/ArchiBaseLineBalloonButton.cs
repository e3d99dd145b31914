/*
 * Draws a square selector of four edge buttons (top, left, bottom and right), each holding a
 * CheckState, and over them a preview grid of numbered and lettered balloons joined by dash-dot
 * guide lines. Mouse moves mark the button under the pointer as hot. A left press marks the hot
 * buttons as pushed, and a left release over the same button toggles its checked flag and raises
 * CheckedChanged. Every state setter repaints at once, and in select mode clearing one side of a
 * pair checks the opposite side. In two-balloon mode the top and bottom buttons shrink to zero
 * height, and the left and right buttons split the area into halves for a single captioned row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 通り芯の符号（風船）を上下左右のどこに表示するかを指定するボタン
    /// </summary>
    [Designer(typeof(ArchiBaseLineBalloonButtonDesigner))]
    public class ArchiBaseLineBalloonButton :Label, IHelpTopic
	{
        #region 宣言
        /// <summary>
        /// ヘルプのトピック
        /// </summary>
        private string helpTopic;

        /// <summary>
        /// 上風船のCheckedプロパティの値
        /// </summary>
        private CheckState topCheckState = CheckState.Unchecked;

        /// <summary>
        /// 左風船のCheckedプロパティの値
        /// </summary>
        private CheckState leftCheckState = CheckState.Unchecked;

        /// <summary>
        /// 下風船のCheckedプロパティの値
        /// </summary>
        private CheckState bottomCheckState = CheckState.Unchecked;

        /// <summary>
        /// 右風船のCheckedプロパティの値
        /// </summary>
        private CheckState rightCheckState = CheckState.Unchecked;

        /// <summary>
        /// チェックされたときのイベント
        /// </summary>
        [Browsable(true)]
        [Category("ArchiBaseLineBalloonButton")]
        [Description("設定が変更されると発生するイベントです。")]
        public event EventHandler CheckedChanged;

        /// <summary>
        /// 上風船の描写範囲に入ったか
        /// </summary>
        private bool topHot = false;

        /// <summary>
        /// 左風船の描写範囲に入ったか
        /// </summary>
        private bool leftHot = false;

        /// <summary>
        /// 下風船の描写範囲に入ったか
        /// </summary>
        private bool bottomHot = false;

        /// <summary>
        /// 右風船の描写範囲に入ったか
        /// </summary>
        private bool rightHot = false;

        /// <summary>
        /// 上風船が押されたか
        /// </summary>
        private bool topPush = false;

        /// <summary>
        /// 左風船が押されたか
        /// </summary>
        private bool leftPush = false;

        /// <summary>
        /// 下風船が押されたか
        /// </summary>
        private bool bottomPush = false;

        /// <summary>
        /// 右風船が押されたか
        /// </summary>
        private bool rightPush = false;

        /// <summary>
        /// Trueにすると上下、または左右のどちらかがオンになる
        /// </summary>
        private bool selectMode = false;

        /// <summary>
        /// Trueにすると始点終点のみのコントロールになる
        /// </summary>
        private bool twoBalloonMode = false;

        /// <summary>
        /// イベントを発生させるかをコントロールするための変数
        /// </summary>
        protected bool skipEvent = false;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ArchiBaseLineBalloonButton()
            :
            base()
        {
            // If setup throws, the partly built control is disposed before the exception is
            // rethrown, so a failed construction does not leave an undisposed control behind.
            try
            {
                this.helpTopic = "";
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// ヘルプのトピック
        /// </summary>
        [Browsable(true)]
        [Description("ヘルプのトピック"),
        DefaultValue("")]
        [Category("ArchiBaseLineBalloonButton")]
        public string HelpTopic
        {
            get
            {
                return this.helpTopic;
            }
            set
            {
                this.helpTopic = value;
            }
        }

        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false), Description("上チェック")]
        public bool TopChecked
        {
            // Only Unchecked counts as off, so both Checked and Indeterminate report true.
            get
            {
                return this.TopCheckState != CheckState.Unchecked;
            }
            // The setter writes only Checked or Unchecked, so assigning true replaces an
            // Indeterminate state. In select mode, clearing top forces bottom to Checked, so the
            // top/bottom pair is not left with both sides off by this setter. Setting top leaves
            // bottom as it is. No CheckedChanged is raised here; only a mouse release raises it.
            set
            {
                if (value)
                {
                    this.TopCheckState = CheckState.Checked;
                }
                else
                {
                    this.TopCheckState = CheckState.Unchecked;
                }
                if (this.selectMode)
                {
                    if (!value)
                    {
                        this.BottomCheckState = CheckState.Checked;
                    }
                }
            }
        }

        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false), Description("下チェック")]
        public bool BottomChecked
        {
            get
            {
                return this.BottomCheckState != CheckState.Unchecked;
            }
            // Mirror of the TopChecked setter: in select mode, clearing bottom forces top to
            // Checked.
            set
            {
                if (value)
                {
                    this.BottomCheckState = CheckState.Checked;
                }
                else
                {
                    this.BottomCheckState = CheckState.Unchecked;
                }
                if (this.selectMode)
                {
                    if (!value)
                    {
                        this.TopCheckState = CheckState.Checked;
                    }
                }
            }
        }

        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false), Description("左チェック")]
        public bool LeftChecked
        {
            get
            {
                return this.LeftCheckState != CheckState.Unchecked;
            }
            // Same pattern for the left/right pair: in select mode, clearing left forces right to
            // Checked.
            set
            {
                if (value)
                {
                    this.LeftCheckState = CheckState.Checked;
                }
                else
                {
                    this.LeftCheckState = CheckState.Unchecked;
                }
                if (this.selectMode)
                {
                    if (!value)
                    {
                        this.RightCheckState = CheckState.Checked;
                    }
                }
            }
        }

        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false), Description("右チェック")]
        public bool RightChecked
        {
            get
            {
                return this.RightCheckState != CheckState.Unchecked;
            }
            // In select mode, clearing right forces left to Checked.
            set
            {
                if (value)
                {
                    this.RightCheckState = CheckState.Checked;
                }
                else
                {
                    this.RightCheckState = CheckState.Unchecked;
                }
                if (this.selectMode)
                {
                    if (!value)
                    {
                        this.LeftCheckState = CheckState.Checked;
                    }
                }
            }
        }


        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false)]
        [Description("Trueにすると始点終点のみのコントロールになる")]
        public bool TwoBalloonMode
        {
            get
            {
                return this.twoBalloonMode;
            }
            // Switching modes changes every bounds method and the paint layout, so the control
            // repaints immediately. The hot and pushed flags keep their values.
            set
            {
                this.twoBalloonMode = value;
                this.Refresh();
            }
        }


        [Browsable(true)]
        [Category("TextFormatSettingButton")]
        [DefaultValue(false)]
        [Description("Trueにすると上下、または左右のどちらかがオンになる")]
        public bool SelectMode
        {
            get
            {
                return this.selectMode;
            }
            // The field is stored first, so the setters called below already see the new mode.
            // Both pairs are then normalised: a checked top clears bottom, otherwise bottom is
            // checked, and the same applies to left and right. Example with the mode turned on,
            // top Indeterminate and bottom Checked: TopChecked is true, so bottom is cleared, and
            // clearing bottom in select mode then sets top to Checked. With top and bottom both
            // Unchecked, bottom becomes Checked and top stays Unchecked.
            set
            {
                this.selectMode = value;
                if (this.TopChecked)
                {
                    this.BottomChecked = false;
                }
                else
                {
                    this.BottomChecked = true;
                }

                if (this.LeftChecked)
                {
                    this.RightChecked = false;
                }
                else
                {
                    this.RightChecked = true;
                }
            }
        }

        /// <summary>
        /// Raw state read by painting. Unlike TopChecked, it applies no select-mode pairing and can
        /// hold Indeterminate. Each assignment repaints synchronously through Refresh, even when
        /// the value does not change.
        /// </summary>
        public CheckState TopCheckState
        {
            get
            {
                return this.topCheckState;
            }
            set
            {
                this.topCheckState = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Same as TopCheckState for the bottom button: no pairing, and an immediate repaint.
        /// </summary>
        public CheckState BottomCheckState
        {
            get
            {
                return this.bottomCheckState;
            }
            set
            {
                this.bottomCheckState = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Same as TopCheckState for the left button.
        /// </summary>
        public CheckState LeftCheckState
        {
            get
            {
                return this.leftCheckState;
            }
            set
            {
                this.leftCheckState = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Same as TopCheckState for the right button.
        /// </summary>
        public CheckState RightCheckState
        {
            get
            {
                return this.rightCheckState;
            }
            set
            {
                this.rightCheckState = value;
                this.Refresh();
            }
        }
        #endregion

        #region 既定値のオーバーライド
        /// <summary>
        /// DefaultSizeをオーバーライドする
        /// </summary>
		protected override Size DefaultSize
		{
			get
			{	
				// The bounds methods split the client area into quarters, so at 66 pixels the edge
				// buttons are about 16 or 17 pixels deep, depending on how Calc.Round treats 16.5.
				return new Size(66 , 66);
			}
		}

        protected override Padding DefaultMargin
        {
            get
            {
                // Zero margin, so layout containers place this control flush against its
                // neighbours.
                return new Padding(0);
            }
        }
        #endregion

        #region ヘルプ用のオプション
        /// <summary>
        /// ヘルプのトピックを返す
        /// </summary>
        /// <returns>
        /// ヘルプのトピック
        /// </returns>
        public virtual string GetHelpTopic()
        {
            // Returns the same value as HelpTopic. The method is virtual, so a subclass can
            // override it.
            return this.helpTopic;
        }
        #endregion

        #region オーバーライドメソッド
        protected override void OnLayout(LayoutEventArgs eventargs)
        {
            base.OnLayout(eventargs);
        }

        /// <summary>
        /// Paintイベントをオーバーライド
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints in layers: the background, then the edge buttons, then the balloons, guide
            // lines and captions. Each later layer covers the earlier ones.
            Rectangle clientRectangle = this.ClientRectangle;
            ControlPaint.FillRectangle(e.Graphics, clientRectangle, this.BackColor);

            // One unit scaled by DpiHelper.ToDevice. Every balloon label is moved right by this
            // amount.
            int dpi1 = ValleLia.Application.DpiHelper.ToDevice(1);

            //四角の描写範囲の取得
            Rectangle topButtonBounds = this.GetTopButtonBounds();
            Rectangle leftButtonBounds = this.GetLeftButtonBounds();
            Rectangle bottomButtonBounds = this.GetBottomButtonBounds();
            Rectangle rightButtonBounds = this.GetRightButtonBounds();

            //四角の描写
            if (!this.twoBalloonMode)
            {
                // Top and bottom buttons are skipped in two-balloon mode, where their bounds have
                // zero height.
                DrawBalloonButton(e.Graphics, topButtonBounds, this.topCheckState, this.topHot, this.topPush);
            }
            DrawBalloonButton(e.Graphics, leftButtonBounds, this.leftCheckState, this.leftHot, this.leftPush);

            if (!this.twoBalloonMode)
            {
                DrawBalloonButton(e.Graphics, bottomButtonBounds, this.bottomCheckState, this.bottomHot, this.bottomPush);
            }
            DrawBalloonButton(e.Graphics, rightButtonBounds, this.rightCheckState, this.rightHot, this.rightPush);

            //--------------------------------------------------
            //明示範囲描写
            var brush = SystemBrushes.Window;

            string s = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; //26文字
            float width = 0.0f;     //直径
            float widthGap = 0.0f;  //間隔
            float startX = 0.0f;    //開始位置
            // columnCount is the number of numbered balloons along the horizontal axis, 3 normally and 0
            // in two-balloon mode. rowCount is the number of lettered balloons along the vertical
            // axis.
            int columnCount = 3;
            // Two-balloon mode uses a quarter of the width as the balloon diameter and draws no
            // columns. Otherwise the diameter is a ninth of the width. In both modes the gap is an
            // eighth of a diameter. Example, width 72 in normal mode: diameter 8, gap 1, step 9.
            if (this.twoBalloonMode)
            {
                width = (clientRectangle.Width * 0.25f);  //直径
                widthGap = width * 0.125f;
                columnCount = 0;
            }
            else
            {
                width = (float)(clientRectangle.Width / 3d / 3d);  //直径
                widthGap = width * 0.125f;
                var centreX = clientRectangle.Width * 0.5;
                // startX lies one step left of centre, so the three columns straddle the centre.
                // Width 72 gives centre 36, step 9 and startX 27, so the columns fall at 27, 36
                // and 45.
                startX = (float)(clientRectangle.X + centreX - (((double)widthGap + width) * 2 * 0.5));
            }

            int rowCount = 3;
            float height = 0.0f;    //直径
            float heightGap = 0.0f; //間隔
            float startY = 0.0f;    //開始位置
            // In two-balloon mode the single row takes its sizes from the width and sits 37.5% of
            // the way down, above the captions drawn later near the bottom. Height 72 puts the row
            // at y 27.
            if (this.twoBalloonMode)
            {
                height = width;
                heightGap = widthGap;
                rowCount = 1;
                var rowOffsetY = clientRectangle.Height * 0.75 * 0.5;
                startY = (float)(clientRectangle.Y + rowOffsetY);
            }
            else
            {
                height = (float)(clientRectangle.Height / 3d / 3d);   //直径
                heightGap = height * 0.125f;
                var rowOffsetY = clientRectangle.Height * 0.5;
                // startY lies one step below centre, and the loop draws rows upward from it, so
                // letter A is the lowest row. Height 72 gives A at 45, B at 36 and C at 27.
                startY = (float)(clientRectangle.Y + rowOffsetY + (((double)heightGap + height) * 2 * 0.5));
            }

            Color color = new Color();
            // Balloon outlines, labels and guide lines all use this colour: ControlText when
            // enabled, ControlDark when disabled.
            if (this.Enabled)
            {
                color = SystemColors.ControlText;
            }
            else
            {
                color = SystemColors.ControlDark;
            }

            //破線の描写範囲
            float width1 = ValleLia.Application.DpiHelper.ToDevice(1);
            // borderPen draws the vertical guide lines and borderPen2 the horizontal ones. They
            // are kept separate because each gets its own DashOffset below.
            Pen borderPen = new Pen(color, width1);
            float[] dashNumbers = {
            8, 1, 2, 1};
            borderPen.DashPattern = dashNumbers;

            Pen borderPen2 = new Pen(color, width1);
            float[] dashNumbers2 = {
            8, 1, 2, 1};
            borderPen2.DashPattern = dashNumbers2;

            //レ点の描写
            Pen pen02 = new Pen(color, width1);
            // pen02 is solid and outlines Checked balloons. pen00 has a short dash pattern and
            // outlines Indeterminate balloons, the only other state in which balloons are drawn.
            Pen pen00 = new Pen(color, width1);
            float[] dashNumbers00 = {
            3, 1 };
            pen00.DashPattern = dashNumbers00;

            //状態の描写
            var stateFont = new Font(System.Windows.Forms.Control.DefaultFont.FontFamily,
                height * 0.8f, GraphicsUnit.Pixel);

            //------------------------------
            //ツインボタンでない場合
            if (!this.twoBalloonMode)
            {
                // Vertical guide lines run between the centre heights of the top and bottom
                // buttons. With height 72 the top button is 18 high, so top is 9; the bottom
                // button starts at 54, so bottom is 63.
                float topRadius = topButtonBounds.Height * 0.5f; //半径
                float top = (topButtonBounds.Y + topRadius); //Y位置

                float bottomRadius = bottomButtonBounds.Height * 0.5f; //半径
                float bottom = (bottomButtonBounds.Y + bottomRadius); //Y位置
     
                float lineTop = top;
                if (this.TopChecked)
                {
                    // When top balloons are shown, the line starts half a diameter lower so that
                    // it begins at the balloon edge instead of crossing the label: 9 + 4 = 13. The
                    // dash offset shifts the pattern by the same amount.
                    lineTop = (float)((height * 0.5) + top);
                    borderPen.DashOffset = height * 0.5f;
                }

                float lineBottom = bottom;
                if (this.BottomChecked)
                {
                    // Likewise the line stops at the bottom balloon's edge: 63 − 4 = 59.
                    lineBottom = (float)(bottom - (height * 0.5));
                }

                //明示範囲描写
                for (int k = 0; k < columnCount; k++)
                {
                    // Columns step right from startX by diameter plus gap and are labelled 1, 2
                    // and 3.
                    float columnX = (float)((k * ((double)widthGap + width)) + startX);
                    string str2 = (k + 1).ToString();

                    // The label size is measured once per column and reused for both the top and
                    // the bottom balloon.
                    Size size = ControlPaint.MeasureTextItem(str2, stateFont);

                    Rectangle rectangle;
                    Rectangle rectangle3;

                    //上風船が描写されるかどうか
                    if (this.TopChecked)
                    {
                        int diameter = (int)width;

                        // A square of the truncated diameter, centred on the column and on the top
                        // button's centre height. At width 72 this is (23, 5, 8, 8) for the first
                        // column.
                        rectangle = new Rectangle((int)(columnX - (width * 0.5)), (int)(top - (width * 0.5)), diameter, diameter);

                        Pen pen01 = pen00;
                        // Checked balloons are filled and outlined with the solid pen.
                        // Indeterminate balloons stay unfilled and use the dashed pen.
                        if (this.topCheckState == CheckState.Checked)
                        {
                            e.Graphics.FillEllipse(brush, rectangle);
                            pen01 = pen02;
                        }
                        e.Graphics.DrawEllipse(pen01, rectangle);

                        // Shrinks the circle's rectangle to the label size, centred inside it,
                        // then moves it right by the scaled unit. Integer division drops any odd
                        // pixel of the centring offset.
                        var topTextOffsetX = (rectangle.Width - size.Width) / 2;
                        rectangle.X += (topTextOffsetX + dpi1);
                        var topTextOffsetY = (rectangle.Height - size.Height) / 2;
                        rectangle.Y += topTextOffsetY;
                        rectangle.Size = size;

                        // pen00 and pen02 share one colour, so labels always follow the enabled or
                        // disabled colour whatever the check state.
                        var c = pen01.Color;
                        ControlPaint.DrawTextItem(e.Graphics, str2, stateFont, rectangle, c);
                    }


                    //下風船が描写されるかどうか
                    if (this.BottomChecked)
                    {
                        int diameter = (int)width;

                        // Same drawing as the top balloon, centred on the bottom button's centre
                        // height instead.
                        rectangle3 = new Rectangle((int)(columnX - (width * 0.5)), (int)(bottom - (width * 0.5)), diameter, diameter);
                        Pen pen03 = pen00;
                        if (this.bottomCheckState == CheckState.Checked)
                        {
                            e.Graphics.FillEllipse(brush, rectangle3);
                            pen03 = pen02;
                        }
                        e.Graphics.DrawEllipse(pen03, rectangle3);

                        int bottomTextOffsetX = (rectangle3.Width - size.Width) / 2;
                        rectangle3.X += (bottomTextOffsetX + dpi1);
                        int bottomTextOffsetY = (rectangle3.Height - size.Height) / 2;
                        rectangle3.Y += bottomTextOffsetY;
                        rectangle3.Size = size;

                        var c = pen03.Color;
                        ControlPaint.DrawTextItem(e.Graphics, str2, stateFont, rectangle3, c);
                    }

                    //レ点を上から下へ打つ
                    e.Graphics.DrawLine(borderPen, columnX, lineTop, columnX, lineBottom);
                }
            }
            //------------------------------

            //左右レ点のX位置決め
            float leftRadius = leftButtonBounds.Width * 0.5f;
            // Horizontal guide lines run between the centre x positions of the left and right
            // buttons. Width 72 gives 9 and 63, or 18 and 54 in two-balloon mode, where the
            // buttons are halves.
            float left = leftButtonBounds.X + leftRadius;

            float rightRadius = rightButtonBounds.Width * 0.5f;
            float right = rightButtonBounds.X + rightRadius;

            float lineLeft = left;
            if (this.LeftChecked)
            {
                // The line is shortened by half the diameter. The diameter comes from width
                // because balloons on every side use width as their diameter. In two-balloon mode
                // with width 72 the line starts at 18 + 9 = 27.
                lineLeft = (float)((width * 0.5) + left);
                borderPen2.DashOffset = width * 0.5f;
            }

            float lineRight = right;
            if (this.RightChecked)
            {
                // Likewise the line ends at the right balloon's edge, for example 54 − 9 = 45 in
                // two-balloon mode at width 72.
                lineRight = (float)(right - (width * 0.5));
            }

            //明示範囲描写
            for (int k = 0; k < rowCount; k++)
            {
                // Row k sits k steps above startY, so rows climb from A at the bottom.
                float rowY = (float)(startY - (k * ((double)heightGap + height)));
                // Rows take letters from A upward. Only the first rowCount letters are used (at most
                // 3), so the 26-letter string is never exceeded.
                string str3 = "" + s[k];

                // Measured once per row and shared by the left and right balloons.
                Size size3 = ControlPaint.MeasureTextItem(str3, stateFont);

                Rectangle rectangle2;
                Rectangle rectangle4;

                if (this.LeftChecked)
                {
                    // The left balloon is centred on the left button's centre x and the row
                    // height, with the same fill, pen and label rules as the top balloons.
                    var leftDiameter = (int)width;
                    double a = (width * 0.5);
                    rectangle2 = new Rectangle((int)(left - a), (int)(rowY - a), leftDiameter, leftDiameter);

                    Pen pen04 = pen00;
                    if (this.leftCheckState == CheckState.Checked)
                    {
                        e.Graphics.FillEllipse(brush, rectangle2);
                        pen04 = pen02;
                    }
                    e.Graphics.DrawEllipse(pen04, rectangle2);

                    int leftTextOffsetX = (rectangle2.Width - size3.Width) / 2;
                    rectangle2.X += (leftTextOffsetX + dpi1);
                    int leftTextOffsetY = (rectangle2.Height - size3.Height) / 2;
                    rectangle2.Y += leftTextOffsetY;
                    rectangle2.Size = size3;

                    var c = pen04.Color;
                    ControlPaint.DrawTextItem(e.Graphics, str3, stateFont, rectangle2, c);
                }

                if (this.RightChecked)
                {
                    // The right balloon is centred on the right button's centre x, with the same
                    // rules as the left one.
                    int rightDiameter = (int)width;
                    double a = (width * 0.5);
                    rectangle4 = new Rectangle((int)(right - a), (int)(rowY - a), rightDiameter, rightDiameter);

                    Pen pen05 = pen00;
                    if (this.rightCheckState == CheckState.Checked)
                    {
                        e.Graphics.FillEllipse(brush, rectangle4);
                        pen05 = pen02;
                    }
                    e.Graphics.DrawEllipse(pen05, rectangle4);

                    int rightTextOffsetX = (rectangle4.Width - size3.Width) / 2;
                    rectangle4.X += (rightTextOffsetX + dpi1);
                    int rightTextOffsetY = (rectangle4.Height - size3.Height) / 2;
                    rectangle4.Y += rightTextOffsetY;
                    rectangle4.Size = size3;

                    var c = pen05.Color;
                    ControlPaint.DrawTextItem(e.Graphics, str3, stateFont, rectangle4, c);
                }

                //レ点を左右に引く
                e.Graphics.DrawLine(borderPen2, lineLeft, rowY, lineRight, rowY);
            }

            if (this.twoBalloonMode)
            {

                // Each caption is centred horizontally in its half, with its bottom edge four
                // scaled units above the half's bottom, below the balloon row.
                int captionMargin = ValleLia.Application.DpiHelper.ToDevice(4);

                string str10 = "始点";
                string str11 = "終点";

                var rect09 = new Rectangle();
                var rect10 = new Rectangle();
                // The captions use the control's own Font and ForeColor, not the balloon font and
                // the enabled/disabled colour.
                Size size10 = ControlPaint.MeasureTextItem(str10, this.Font);
                Size size5 = ControlPaint.MeasureTextItem(str11, this.Font);

                rect09.Size = size10;
                rect10.Size = size5;

                // Example: a 36-pixel half and a 24-pixel caption give an offset of 6.
                var startCaptionOffsetX = (leftButtonBounds.Width - rect09.Width) / 2;
                rect09.X = leftButtonBounds.X + startCaptionOffsetX;
                var startCaptionBottom = leftButtonBounds.Bottom - captionMargin;
                rect09.Y = (startCaptionBottom) - rect09.Height;

                var endCaptionOffsetX = rect10.Width / 2;
                endCaptionOffsetX = rightButtonBounds.Width / 2 - endCaptionOffsetX;
                rect10.X = rightButtonBounds.X + endCaptionOffsetX;
                var endCaptionBottom = rightButtonBounds.Bottom - captionMargin;
                rect10.Y = endCaptionBottom - rect10.Height;

                Color color2 = this.ForeColor;
                ControlPaint.DrawTextItem(e.Graphics, str10, this.Font, rect09, color2);

                Color color3 = this.ForeColor;
                ControlPaint.DrawTextItem(e.Graphics, str11, this.Font, rect10, color3);


            }
        }


        /// <summary>
        /// マウスムーブをオーバーライド
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The base handler runs first, so MouseMove subscribers see the event before the hot
            // flags are updated.
            base.OnMouseMove(e);
            this.MouseMove(e.Location);
        }
        /// <summary>
        /// マウスカーソルの位置を受け取って
        /// どこに置いてあるかを見る
        /// </summary>
        /// <param name="p"></param>
        private void MouseMove(Point p)
        {
            // Tests the pointer against each button's bounds and records which ones contain it. A
            // repaint happens only when some hot flag changed, so movement inside one button does
            // not redraw. Zero-height bounds contain no point, so in two-balloon mode top and
            // bottom never become hot.
            bool Redraw = false;

            //上風船の判定
            Point point1 = p;
            Rectangle rectangle1 = this.GetTopButtonBounds();
            bool newValue1 = rectangle1.Contains(point1);
            if (this.topHot != newValue1)
            {
                this.topHot = newValue1;
                Redraw = true;
            }

            //左風船の判定
            Point point2 = p;
            Rectangle rectangle2 = this.GetLeftButtonBounds();
            bool newValue2 = rectangle2.Contains(point2);
            if (this.leftHot != newValue2)
            {
                this.leftHot = newValue2;
                Redraw = true;
            }

            //下風船の判定
            Point point3 = p;
            Rectangle rectangle3 = this.GetBottomButtonBounds();
            bool newValue3 = rectangle3.Contains(point3);
            if (this.bottomHot != newValue3)
            {
                this.bottomHot = newValue3;
                Redraw = true;
            }

            //右風船の判定
            Point point4 = p;
            Rectangle rectangle4 = this.GetRightButtonBounds();
            bool newValue4 = rectangle4.Contains(point4);
            if (this.rightHot != newValue4)
            {
                this.rightHot = newValue4;
                Redraw = true;
            }

            if (Redraw)
            {
                this.Refresh();
            }
        }
        /// <summary>
        /// マウスリーブをオーバーライド
        /// </summary>
        /// <param name="e"></param>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Clears the hover and press flags of every button, so a press that leaves the control
			// cannot toggle on a later release.
			base.OnMouseLeave (e);

            //フラグを消して再描写させる
            bool Redraw = false;
            if (this.topHot || this.topPush)
            {
                this.topPush = false;
                this.topHot = false;
                Redraw = true;
            }
            if (this.leftHot || this.leftPush)
            {
                this.leftPush = false;
                this.leftHot = false;
                Redraw = true;
            }
            if (this.bottomHot || this.bottomPush)
            {
                this.bottomPush = false;
                this.bottomHot = false;
                Redraw = true;
            }
            // The right-button branch ends the chain. If the right flags were set, execution falls
            // through to Refresh; otherwise the method returns unless an earlier branch set
            // Redraw. OnMouseDown and OnMouseUp use the same shape.
            if (this.rightHot || this.rightPush)
            {
                this.rightPush = false;
                this.rightHot = false;
            }
            else if (!Redraw)
            {
                return; 
            }
            this.Refresh();
		}

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button starts a press. All push flags are cleared first, then every
            // hot button is marked pushed, so a press outside all buttons leaves none pushed and
            // skips the repaint.
            if (e.Button == MouseButtons.Left)
            {

                //フラグを消して再描写させる
                bool Redraw = false;
                this.leftPush = false;
                this.topPush = false;
                this.bottomPush = false;
                this.rightPush = false;
                if (this.topHot)
                {
                    this.topPush = true;
                    Redraw = true;
                }
                if (this.leftHot)
                {
                    this.leftPush = true;
                    Redraw = true;
                }
                if (this.bottomHot)
                {
                    this.bottomPush = true;
                    Redraw = true;
                }
                if (this.rightHot)
                {
                    this.rightPush = true;
                }
                else if (!Redraw)
                {
                    return;
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// マウスUpをオーバーライド
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            bool wasTopHot;
            bool wasRightHot;
            bool wasBottomHot;
            bool wasLeftHot;

            // A button toggles only if it was pushed, is still hot at release and the control is
            // enabled. Hot means the pointer has not moved off the button since the press, because
            // MouseMove keeps updating it. The flags are cleared and the control repaints even
            // when nothing toggled.
            if (e.Button == MouseButtons.Left)
            {
                bool Redraw = false;
                if (this.topPush)
                {
                    wasTopHot = this.topHot;
                    this.topPush = false;
                    this.topHot = false;

                    if (wasTopHot && this.Enabled)
                    {
                        // The toggle goes through the Checked setter, so select-mode pairing
                        // applies. Example in select mode with top Checked and bottom Unchecked:
                        // releasing on top clears top, which sets bottom Checked. CheckedChanged
                        // is then raised with null event data.
                        this.TopChecked = !this.TopChecked;
                        this.raise_CheckedChanged(this, null);
                    }
                    Redraw = true;
                }

                if (this.leftPush)
                {
                    wasLeftHot = this.leftHot;
                    this.leftPush = false;
                    this.leftHot = false;

                    if (wasLeftHot && this.Enabled)
                    {
                        this.LeftChecked = !this.LeftChecked;
                        this.raise_CheckedChanged(this, null);
                    }
                    Redraw = true;
                }

                if (this.bottomPush)
                {
                    wasBottomHot = this.bottomHot;
                    this.bottomPush = false;
                    this.bottomHot = false;

                    if (wasBottomHot && this.Enabled)
                    {
                        this.BottomChecked = !this.BottomChecked;
                        this.raise_CheckedChanged(this, null);
                    }
                    Redraw = true;
                }

                if (this.rightPush)
                {
                    wasRightHot = this.rightHot;
                    this.rightPush = false;
                    this.rightHot = false;

                    if (wasRightHot && this.Enabled)
                    {
                        this.RightChecked = !this.RightChecked;
                        this.raise_CheckedChanged(this, null);
                    }
                }
                else if (!Redraw)
                {
                    return;
                }
                this.Refresh();
            }
        }
        #endregion

        #region 風船の描写
        /// <summary>
        /// 描写点からボタンを描写する
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="bounds"></param>
        /// <param name="checkState"></param>
        /// <param name="hot"></param>
        /// <param name="push"></param>
        private void DrawBalloonButton(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds,
            CheckState checkState, bool hot, bool push)
        {
            // Chooses the button look. Checked always shows Pressed when enabled. Otherwise, when
            // enabled: a pushed button under the live cursor shows Pressed, a hovered one shows
            // Hot, Indeterminate shows Pressed, and anything else shows Normal. A disabled control
            // always shows Disabled.
            if (checkState != CheckState.Checked)
            {
                if (this.Enabled)
                {
                    // Reads the live cursor position instead of trusting the push flag alone, so a
                    // pushed button is drawn Pressed only while the pointer is over it.
                    Point point1 = Control.MousePosition;
                    Point p = this.PointToClient(point1);
                    if (push && bounds.Contains(p))
                    {
                        ControlPaint.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Pressed); 
                    }
                    else if (hot)
                    {
                        ControlPaint.DrawButton(graphics, bounds , System.Windows.Forms.VisualStyles.PushButtonState.Hot); 
                    }
                    else if (CheckState.Indeterminate == checkState)
                    {
                        ControlPaint.DrawButton(graphics, bounds , System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
                    }
                    else
                    {
                        ControlPaint.DrawButton(graphics, bounds , System.Windows.Forms.VisualStyles.PushButtonState.Normal);
                    }
                }
                else
                {
                    ControlPaint.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
                }
            }
            else if (this.Enabled)
            {
                ControlPaint.DrawButton(graphics, bounds , System.Windows.Forms.VisualStyles.PushButtonState.Pressed); 
            }
            else
            {
                ControlPaint.DrawButton(graphics, bounds, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
            }
        }
        /// <summary>
        /// 上ボタンの描写範囲を返す
        /// </summary>
        /// <returns></returns>
        private Rectangle GetTopButtonBounds()
        {
            // Top strip, a quarter of the height deep and half the width wide, centred
            // horizontally: 72×72 gives (18, 0, 36, 18). The same bounds feed hit testing, button
            // drawing and the guide line start. In two-balloon mode the height is zero, so no
            // point hits it.
            System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

            if (twoBalloonMode)
            {
                Rectangle rr = new Rectangle(clientRectangle.X, clientRectangle.Y, clientRectangle.Width, 0);
                return rr;
            }

            int buttonHeight = (int)Calc.Round(clientRectangle.Height * 0.25, 0);
            int buttonWidth = (int)Calc.Round(clientRectangle.Width * 0.5, 0);
            int leftMargin = (int)Calc.Round(clientRectangle.Width * 0.25, 0);
            int x = clientRectangle.X + leftMargin;

            return new Rectangle(x, clientRectangle.Y, buttonWidth, buttonHeight);
        }

        /// <summary>
        /// 左ボタンの描写範囲を返す
        /// </summary>
        /// <returns></returns>
        private Rectangle GetLeftButtonBounds()
        {
            // Left strip, a quarter of the width wide and half the height tall, centred
            // vertically: (0, 18, 18, 36) for 72×72. In two-balloon mode it is the full-height
            // left half: (0, 0, 36, 72).
            System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

            if (twoBalloonMode)
            {
                int halfWidth = (int)Calc.Round(clientRectangle.Width * 0.5, 0);

                Rectangle rr = new Rectangle(clientRectangle.X, clientRectangle.Y, halfWidth, clientRectangle.Height);
                return rr;
            }

            int buttonHeight = (int)Calc.Round(clientRectangle.Height * 0.5, 0);
            int buttonWidth = (int)Calc.Round(clientRectangle.Width * 0.25, 0);
            int topMargin = (int)Calc.Round(clientRectangle.Height * 0.25, 0);
            int y = clientRectangle.Y + topMargin;

            return new Rectangle(clientRectangle.X, y, buttonWidth, buttonHeight);
        }

        /// <summary>
        /// 右ボタンの描写範囲を返す
        /// </summary>
        /// <returns></returns>
        private Rectangle GetRightButtonBounds()
        {
            System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

            // The right half starts half a width left of Right, so the two halves cover the whole
            // area: (36, 0, 36, 72) for 72×72.
            if (twoBalloonMode)
            {
                int halfWidth = (int)Calc.Round(clientRectangle.Width * 0.5, 0);
                int offsetHalfWidth = (int)Calc.Round(clientRectangle.Width * 0.5, 0);

                int leftPos = clientRectangle.Right - offsetHalfWidth;

                Rectangle rr = new Rectangle(leftPos, clientRectangle.Y, halfWidth, clientRectangle.Height);
                return rr;
            }
            int buttonHeight = (int)Calc.Round(clientRectangle.Height * 0.5, 0);
            int buttonWidth = (int)Calc.Round(clientRectangle.Width * 0.25, 0);
            int topMargin = (int)Calc.Round(clientRectangle.Height * 0.25, 0);
            int y = clientRectangle.Y + topMargin;

            int quarterWidth = (int)Calc.Round(clientRectangle.Width * 0.25, 0);
            int x = clientRectangle.X - quarterWidth;

            // x is the width plus X minus a quarter of the width, so the strip touches the right
            // edge: (54, 18, 18, 36) for 72×72.
            return new Rectangle(clientRectangle.Width + x, y, buttonWidth, buttonHeight);
        }

        /// <summary>
        /// 下ボタンの描写範囲を返す
        /// </summary>
        /// <returns></returns>
        private Rectangle GetBottomButtonBounds()
        {
            System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

            // In two-balloon mode this is a zero-height strip on the bottom edge, which takes no
            // hits.
            if (twoBalloonMode)
            {
                Rectangle rr = new Rectangle(clientRectangle.X, clientRectangle.Bottom, clientRectangle.Width, 0);
                return rr;
            }

            int buttonHeight = (int)Calc.Round(clientRectangle.Height * 0.25, 0);
            int buttonWidth = (int)Calc.Round(clientRectangle.Width * 0.5, 0);
            int quarterHeight = (int)Calc.Round(clientRectangle.Height * 0.25, 0);
            int raisedY = clientRectangle.Y - quarterHeight;
            // y is the height plus Y minus a quarter of the height, so the strip touches the
            // bottom edge: (18, 54, 36, 18) for 72×72.
            int buttonY = clientRectangle.Height + raisedY;
            int leftMargin = (int)Calc.Round(clientRectangle.Width * 0.25, 0);

            return new Rectangle(clientRectangle.X + leftMargin, buttonY, buttonWidth, buttonHeight);
        }
        #endregion

        #region イベント
        /// <summary>
        /// CheckedChangedイベントを発生させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void raise_CheckedChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot turn the call into a null invocation.
            EventHandler handler = this.CheckedChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }

}
