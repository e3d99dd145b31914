/*
 * A child panel of the beam-penetration viewport command that edits a view's name, scale, width
 * and height and keeps them in the application Parameters under keys beginning
 * "Cmd.Drawing.BeamPenetrationViewportCreate.". The scale box holds an integer denominator n, and
 * ViewScale converts between n and the fractional scale 1/n. AcquireParameters loads stored
 * values, or defaults, into the boxes through the property setters. UpdateParameters writes the
 * property getters back under the same keys. Both methods pass through the properties, so negative
 * sizes and bad scales are clamped the same way on loading and on saving.
 */
using System;
using System.Windows.Forms;
using Application = ValleLia.Application;
using Calc = ValleLia.Math.Calc;
using DpiHelper = ValleLia.Application.DpiHelper;
using static ValleLia.Application;
using ValueBox = ValleLia.Forms.Controls.ValueBox;
using ValueBoxStyle = ValleLia.Forms.Controls.ValueBoxStyle;
using ValueType = ValleLia.Forms.Controls.ValueType;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 断面図ビューポート作成 command - element view panel
    /// </summary>
    public partial class BeamPenetrationViewportCreateViewSettingPanel : UserControl, ICommandChildPanel
    {
        private ValueBox heightValueBox;
        private ValueBox widthValueBox;
        private ValueBox scaleValueBox;
        private ValueBox nameValueBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components=null;

        /// <summary>
        /// Constructor
        /// </summary>
        public BeamPenetrationViewportCreateViewSettingPanel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Runs after InitializeComponent so that it acts on the controls that have already
            // been created.
            DpiHelper.SetupDefaultFont(this);

            // set title
            this.Text="ビューの設定";

            // set value list
            string key="ScaleDenominator";
            // Fills the scale drop-down with the shared list stored under "ScaleDenominator".
            // These entries are denominators such as 20, not fractions.
            this.scaleValueBox.Items.AddRange(Application.ValueLists[key]);
            GC.KeepAlive(this);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeamPenetrationViewportCreateViewSettingPanel));
            this.heightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.scaleValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // heightValueBox
            // 
            resources.ApplyResources(this.heightValueBox, "heightValueBox");
            this.heightValueBox.Name = "heightValueBox";
            this.heightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // widthValueBox
            // 
            resources.ApplyResources(this.widthValueBox, "widthValueBox");
            this.widthValueBox.Name = "widthValueBox";
            this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // scaleValueBox
            // 
            resources.ApplyResources(this.scaleValueBox, "scaleValueBox");
            this.scaleValueBox.Name = "scaleValueBox";
            this.scaleValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.scaleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            // 
            // nameValueBox
            // 
            resources.ApplyResources(this.nameValueBox, "nameValueBox");
            this.nameValueBox.Name = "nameValueBox";
            // 
            // BeamPenetrationViewportCreateViewSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.heightValueBox);
            this.Controls.Add(this.widthValueBox);
            this.Controls.Add(this.scaleValueBox);
            this.Controls.Add(this.nameValueBox);
            this.Name = "BeamPenetrationViewportCreateViewSettingPanel";
            this.ResumeLayout(false);

        }
        #endregion

        #region UserProperty
        /// <summary>
        /// ビュー名
        /// </summary>
        public string ViewName
        {
            get
            {
                string ret=this.nameValueBox.Value;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                nameValueBox.Value=value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 縮尺
        /// </summary>
        public double ViewScale
        {
            get
            {
                // get scale demominator
                int scaleDenominator=scaleValueBox.ValueInteger;
                // A zero or negative denominator is treated as 1, so the division below never
                // divides by zero. For example, 0 gives a scale of 1.0.
                if(scaleDenominator<=0)
                {
                    scaleDenominator=1;
                }

                // calc scale
                double ret=1.0/(double)scaleDenominator;
                // For example, a denominator of 20 gives 1.0/20 = 0.05.
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // nan guard
                if ((value>0.0)&& (value<=1.0))
                {
                    // get scale denominator
                    int scaleDenominator=(int)Calc.Round(1.0/value, 0);
                    // The scale is stored as its rounded reciprocal. For example, 0.05 → 20 → 20,
                    // and 0.03 → 33.33 → 33, which reads back as about 0.0303. A round trip is
                    // therefore exact only for scales of the form 1/n.
                    scaleValueBox.ValueInteger=scaleDenominator;
                }
                else
                {
                    // NaN fails both comparisons, so it lands here along with zero, negative
                    // scales and scales above 1. All of these become denominator 1, a scale of
                    // 1.0.
                    scaleValueBox.ValueInteger=1;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ビューの幅
        /// </summary>
        public double ViewWidth
        {
            get
            {
                double ret=widthValueBox.ValueDouble;
                // Negative widths are reported as 0. The setter applies the same clamp, so the
                // width is never negative in either direction.
                if (ret<0.0)
                {
                    ret=0.0;
                }
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                // Clamping on write means a stored negative value shows as 0 in the box.
                if (value<0.0)
                {
                    widthValueBox.ValueDouble=0.0;
                }
                else
                {
                    widthValueBox.ValueDouble=value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ビューの高さ
        /// </summary>
        public double ViewHeight
        {
            get
            {
                // The height follows the same rule as the width: negative values are read as 0.
                double ret=this.heightValueBox.ValueDouble;
                if (ret<0.0)
                {
                    ret=0.0;
                }
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (value<0.0)
                {
                    heightValueBox.ValueDouble=0;
                }
                else
                {
                    heightValueBox.ValueDouble=value;
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region ICommandChildPanel Members
        /// <summary>
        /// パラメータ取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            // acquire "ビュー名" parameter
            string keyViewName="Cmd.Drawing.BeamPenetrationViewportCreate.ViewName";
            string defViewName="断面図";
            // "断面図" is the default passed to GetString under this key.
            ViewName=Parameters.GetString(keyViewName, defViewName);
            
            // acquire "縮尺" parameter
            string keyViewScale="Cmd.Drawing.BeamPenetrationViewportCreate.ViewScale";
            double defViewScale=0.05;
            // The default 0.05 passes through the ViewScale setter and shows as denominator 20.
            ViewScale=Parameters.GetDouble(keyViewScale, defViewScale);  
            
            // acquire "ビューの幅" parameter
            string keyViewWidth="Cmd.Drawing.BeamPenetrationViewportCreate.ViewWidth";
            double defViewWidth=70.0;
            // This value goes through the ViewWidth setter, so a stored negative value loads as 0.
            ViewWidth=Parameters.GetDouble(keyViewWidth, defViewWidth);

            // acquire "ビューの高さ" parameter
            string keyViewHeight="Cmd.Drawing.BeamPenetrationViewportCreate.ViewHeight";
            double defViewHeight=140.0;
            // The default height of 140.0 is twice the default width; it is clamped in the same
            // way as the width.
            ViewHeight=Parameters.GetDouble(keyViewHeight, defViewHeight);
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ更新
        /// </summary>
        public virtual void UpdateParameters()
        {
            // update "ビュー名" parameter
            string keyViewName="Cmd.Drawing.BeamPenetrationViewportCreate.ViewName";
            // Each key here must match the key used in AcquireParameters, or a saved value would
            // not be read back.
            Parameters.set_String(keyViewName, ViewName);
            
            // update "縮尺" parameter
            string keyViewScale="Cmd.Drawing.BeamPenetrationViewportCreate.ViewScale";
            // The fractional scale from the getter is saved, not the integer. For example,
            // denominator 20 is saved as 0.05, and the next load converts it back to 20.
            Parameters.set_Double(keyViewScale, ViewScale);            
            
            // update "ビューの幅" parameter
            string keyViewWidth="Cmd.Drawing.BeamPenetrationViewportCreate.ViewWidth";
            Parameters.set_Double(keyViewWidth, ViewWidth);

            // update "ビューの高さ" parameter
            string keyViewHeight="Cmd.Drawing.BeamPenetrationViewportCreate.ViewHeight";
            Parameters.set_Double(keyViewHeight, ViewHeight);
            GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                try
                {
                    if(components!=null)
                    {
                        // The container is released before base.Dispose, inside try so that the
                        // finally block still runs base.Dispose(true) if this throws.
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base class cleans up, and the designer container
                // is not touched.
                base.Dispose( false );
            }
        }
    }
}
