/*
 * A modal dialog for editing symbol sizes. It pairs a scale panel, built by
 * SymbolRatioByViewScalePanel.Create, with two radio buttons that choose how widely the edit
 * applies. One constructor handles a single size and another handles a width and height pair. Both
 * chain to the viewport-only constructor, fill the panel and dispose the form if filling fails. On
 * Load the panel is placed at the top left, the dialog is grown to hold it, and the panel gets the
 * viewport's current scale. After the dialog closes, callers read the chosen ratios through the
 * Get methods, the Manual properties and IsExpandSameParts.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Holds no result state of its own; every value a caller reads back comes live from the hosted
    /// panel or from the radio buttons, so reading after the dialog closes but before it is
    /// disposed reflects the user's last edits.
    /// </summary>
    public class SymbolSizeEditDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton sameSymbolIDAndNameRadioButton;
        private System.Windows.Forms.RadioButton onlySelectEntityRadioButton;
        /// <summary>
        /// Designer container; nothing shown assigns it beyond null, which is why Dispose checks it
        /// before use.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Kept only for Load, which reads its TransformScale; it may be null, and then the scale
        /// step is skipped.
        /// </summary>
        private Viewport currentViewport;
        /// <summary>
        /// Set only by the two fuller constructors; its concrete type decides which Manual
        /// properties return real values and which return -1.
        /// </summary>
        private ISymbolRatioByViewScalePanel symbolRatioByViewScalePanel;

        /// <summary>
        /// Base constructor that the other two chain to, so the designer controls exist before any
        /// panel is created.
        /// </summary>
        public SymbolSizeEditDialog(Viewport currentViewport)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            this.InitializeComponent();

            // Must follow InitializeComponent, which sets FormBorderStyle to None; placed earlier,
            // this would be overwritten.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            DpiHelper.SetupDefaultFont(this);
            // Stored rather than used here, because the panel only receives the scale once it is
            // laid out in Load.
            this.currentViewport = currentViewport;

            // Default scope is the selected entity only, so IsExpandSameParts reads false unless a
            // caller sets it.
            this.onlySelectEntityRadioButton.Checked = true;
        }

        /// <summary>
        /// Width and height variant: the panel receives both base sizes, separate W and H ratios,
        /// and separate coincidence maps keyed by int.
        /// </summary>
        public SymbolSizeEditDialog(Viewport currentViewport,
                                     SymbolRatioByViewScale symbolRatioByViewScaleW,
                                     SymbolRatioByViewScale symbolRatioByViewScaleH,
                                     double symbolSizeW,
                                     double symbolSizeH,
                                     Dictionary<int, double> coincidenceSizesW,
                                     Dictionary<int, double> coincidenceSizesH)
            : this(currentViewport)
        {
           // Stays true until every step has succeeded, so an exception from Create or any setter
           // disposes the half-built form in finally before propagating, and the caller never
           // holds an unusable dialog.
           bool disposeFlag = true;
           try {
            // The first argument is passed as true by both constructors; the meaning of the flag
            // is not shown here.
            ISymbolRatioByViewScalePanel panelW = SymbolRatioByViewScalePanel.Create(true, symbolSizeW, symbolSizeH);
                    // panelW and the field refer to the same object, so the H setters below go
                    // through the field and still reach this panel.
                    this.symbolRatioByViewScalePanel = panelW;
            panelW.SymbolRatioByViewScaleW = symbolRatioByViewScaleW;
            symbolRatioByViewScalePanel.SymbolRatioByViewScaleH = symbolRatioByViewScaleH;

            // Width and height coincidence maps are handed over separately, in the same W-then-H
            // order as the ratios.
            panelW.SetCoincidenceSizesW(coincidenceSizesW);
            symbolRatioByViewScalePanel.SetCoincidenceSizesH(coincidenceSizesH);

               // Reached only when no step above threw; after this the finally block leaves the
               // form alive.
               disposeFlag = false;
           } finally {
               if (disposeFlag) {
                   this.Dispose();
               }
           }
        }

        /// <summary>
        /// Single-size variant: one base size, one ratio and one coincidence map, read back later
        /// through GetSymbolRatioByViewScale.
        /// </summary>
        public SymbolSizeEditDialog(Viewport currentViewport,
                                     SymbolRatioByViewScale symbolRatioByViewScale,
                                     double symbolSize,
                                     Dictionary<int, double> coincidenceSizes)
            : this(currentViewport)
        {
           // Same guard as the width and height constructor: the form disposes itself if panel
           // setup throws partway.
           bool disposeFlag = true;
           try {		
            // Same Create factory as the other constructor, but with one size instead of a width
            // and height pair.
            ISymbolRatioByViewScalePanel panel = SymbolRatioByViewScalePanel.Create(true, symbolSize);
                    this.symbolRatioByViewScalePanel = panel;
            panel.SymbolRatioByViewScale = symbolRatioByViewScale;
            // Called after the ratio is set, in the same ratio-then-coincidence order the width
            // and height constructor uses.
            panel.SetCoincidenceSizes(coincidenceSizes);

               disposeFlag = false;
           } finally {
               if (disposeFlag) {
                   this.Dispose();
               }
           }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only when disposing is true. On the finalizer path
            // (false), only the base is called, because other managed objects must not be touched
            // there.
            if (disposing)
            {
               // The try and finally make base.Dispose run even if disposing the component
               // container throws.
               try {
                if (this.components != null) 
                {
                    this.components.Dispose();
                }
               } finally {
                   base.Dispose(disposing);
               }
                       
            }
			else
			{
                    // Finalizer path: the base releases the window handle without touching other
                    // managed objects.
                    base.Dispose(disposing);
			}
        }


        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSizeEditDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sameSymbolIDAndNameRadioButton = new System.Windows.Forms.RadioButton();
			this.onlySelectEntityRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.sameSymbolIDAndNameRadioButton);
			this.groupBox1.Controls.Add(this.onlySelectEntityRadioButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// sameSymbolIDAndNameRadioButton
			// 
			resources.ApplyResources(this.sameSymbolIDAndNameRadioButton, "sameSymbolIDAndNameRadioButton");
			this.sameSymbolIDAndNameRadioButton.Name = "sameSymbolIDAndNameRadioButton";
			this.sameSymbolIDAndNameRadioButton.TabStop = true;
			this.sameSymbolIDAndNameRadioButton.UseVisualStyleBackColor = true;
			// 
			// onlySelectEntityRadioButton
			// 
			resources.ApplyResources(this.onlySelectEntityRadioButton, "onlySelectEntityRadioButton");
			this.onlySelectEntityRadioButton.Name = "onlySelectEntityRadioButton";
			this.onlySelectEntityRadioButton.TabStop = true;
			this.onlySelectEntityRadioButton.UseVisualStyleBackColor = true;
			// 
			// SymbolSizeEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SymbolSizeEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.SymbolSizeEditDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Returns the panel's live value rather than a copy kept by this dialog; it pairs with the
        /// single-size constructor, which set this property.
        /// </summary>
        public SymbolRatioByViewScale GetSymbolRatioByViewScale()
        {
            return this.symbolRatioByViewScalePanel.SymbolRatioByViewScale;
        }

        /// <summary>
        /// Width ratio as set by the width and height constructor and then edited by the user.
        /// </summary>
        public SymbolRatioByViewScale GetSymbolRatioByViewScaleW()
        {
            return this.symbolRatioByViewScalePanel.SymbolRatioByViewScaleW;
        }

        /// <summary>
        /// Height counterpart of GetSymbolRatioByViewScaleW, read from the same panel object.
        /// </summary>
        public SymbolRatioByViewScale GetSymbolRatioByViewScaleH()
        {
             return this.symbolRatioByViewScalePanel.SymbolRatioByViewScaleH;
        }
      
        /// <summary>
        /// シンボルの大きさ(特記がない場合は倍率10を適用とする)
        /// </summary>
        public double ManualSymbolSize10
        {
            // Type test instead of an interface member, because the manual sizes exist only on
            // SymbolRatioByViewScaleSPanel.
            get
            {
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize10;
                }

                // -1 is the sentinel whenever the panel is null or of another type, such as the WH
                // panel. Callers must check it before treating the result as a size.
                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率20を適用)--レスポンス全長でシンボルが2個入る場合)
        /// </summary>
        public double ManualSymbolSize20
        {
            get
            {
                // Same type test and -1 fallback as ManualSymbolSize10; only the panel member read
                // differs.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize20;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率30を適用)--レスポンス全長でシンボルが3個入る場合)
        /// </summary>
        public double ManualSymbolSize30
        {
            get
            {
                // Every S-panel getter in this run follows one shape: test the type, cast, and
                // read the member with the matching suffix.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize30;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率50を適用)--レスポンス全長でシンボルが5個入る場合)
        /// </summary>
        public double ManualSymbolSize50
        {
            get
            {
                // A null panel fails the is test, so a dialog built with the viewport-only
                // constructor yields -1 here.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize50;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率60を適用)--レスポンス全長でシンボルが6個入る場合)
        /// </summary>
        public double ManualSymbolSize60
        {
            get
            {
                // Suffix 60 maps to ManualSize60; the suffixes on this dialog and on the panel
                // always match one to one.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize60;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率100を適用)--レスポンス全長でシンボルが10個入る場合)
        /// </summary>
        public double ManualSymbolSize100
        {
            get
            {
                // Same pattern as ManualSymbolSize10; returns -1 unless the panel is
                // SymbolRatioByViewScaleSPanel.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize100;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率200を適用)--レスポンス全長でシンボルが20個入る場合)
        /// </summary>
        public double ManualSymbolSize200
        {
            get
            {
                // Reads ManualSize200 from the S panel, or gives -1 otherwise.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize200;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率300を適用)--レスポンス全長でシンボルが30個入る場合)
        /// </summary>
        public double ManualSymbolSize300
        {
            get
            {
                // Reads ManualSize300 from the S panel, or gives -1 otherwise.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize300;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率400を適用)--レスポンス全長でシンボルが40個入る場合)

        /// </summary>
        public double ManualSymbolSize400
        {
            get
            {
                // Reads ManualSize400 from the S panel, or gives -1 otherwise.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize400;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率500を適用)--レスポンス全長でシンボルが50個入る場合)

        /// </summary>
        public double ManualSymbolSize500
        {
            get
            {
                // Reads ManualSize500 from the S panel, or gives -1 otherwise.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize500;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率600を適用)--レスポンス全長でシンボルが60個入る場合)

        /// </summary>
        public double ManualSymbolSize600
        {
            get
            {
                // Reads ManualSize600 from the S panel, or gives -1 otherwise.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize600;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率6000を適以上--レスポンス全長でシンボルが60個以上入る場合)

        /// </summary>
        public double ManualSymbolSize601
        {
            get
            {
                // Last entry of the S series; reads ManualSize601 under the same type test.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleSPanel)
                {
                    return ((SymbolRatioByViewScaleSPanel)this.symbolRatioByViewScalePanel).ManualSize601;
                }

                return -1;
            }
        }
        
        //
        //           10                20                   30         
        //symbolSize= ------- , bairitsu=1;  symbolSize= ------- , bairitsu=2   symbolSize= ------- , bairitsu=3 
        //           10                10                   10         
		//            10                40 
        //symbolSize= ------- , bairitsu=4;  
        //            10      
        //
        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率10を適用)--レスポンス全長でシンボルが1個入る場合)
        /// </summary>
        public double ManualSymbolSizeW10
        {
            // Start of the width series; it tests for SymbolRatioByViewScaleWHPanel instead, so
            // these values and the S series are never both non-negative for one dialog.
            get
            {
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW10;
                }

                // Also -1 when the panel is the S type, making the W and H properties unusable
                // after the single-size constructor produced that panel.
                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率20を適用)--レスポンス全長でシンボルが2個入る場合)
        /// </summary>
        public double ManualSymbolSizeW20
        {
            get
            {
                // Same WH type test; reads ManualSizeW20.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW20;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率30を適用)--レスポンス全長でシンボルが3個入る場合)
        /// </summary>
        public double ManualSymbolSizeW30
        {
            get
            {
                // Same WH type test; reads ManualSizeW30.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW30;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率50を適用)--レスポンス全長でシンボルが5個入る場合)
        /// </summary>
        public double ManualSymbolSizeW50
        {
            get
            {
                // Same WH type test; reads ManualSizeW50.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW50;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率60を適用)--レスポンス全長でシンボルが6個入る場合)
        /// </summary>
        public double ManualSymbolSizeW60
        {
            get
            {
                // Same WH type test; reads ManualSizeW60.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW60;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率100を適用)--レスポンス全長でシンボルが10個入る場合)
        /// </summary>
        public double ManualSymbolSizeW100
        {
            get
            {
                // Same WH type test; reads ManualSizeW100.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW100;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率200を適用)--レスポンス全長でシンボルが20個入る場合)
        /// </summary>
        public double ManualSymbolSizeW200
        {
            get
            {
                // Same WH type test; reads ManualSizeW200.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW200;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率300を適用)--レスポンス全長でシンボルが30個入る場合)
        /// </summary>
        public double ManualSymbolSizeW300
        {
            get
            {
                // Same WH type test; reads ManualSizeW300.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW300;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率400を適用)--レスポンス全長でシンボルが40個入る場合)

        /// </summary>
        public double ManualSymbolSizeW400
        {
            get
            {
                // Same WH type test; reads ManualSizeW400.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW400;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率500を適用)--レスポンス全長でシンボルが50個入る場合)

        /// </summary>
        public double ManualSymbolSizeW500
        {
            get
            {
                // Same WH type test; reads ManualSizeW500.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW500;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率600を適用)--レスポンス全長でシンボルが60個入る場合)

        /// </summary>
        public double ManualSymbolSizeW600
        {
            get
            {
                // Same WH type test; reads ManualSizeW600.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW600;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率6000を適以上--レスポンス全長でシンボルが60個以上入る場合)
        /// </summary>
        public double ManualSymbolSizeW601
        {
            get
            {
                // Last of the width series; reads ManualSizeW601.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeW601;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率10を適用)--レスポンス全長でシンボルが1個入る場合)
        /// </summary>
        public double ManualSymbolSizeH10
        {
            // Start of the height series: the same WH panel and type test as the W properties, but
            // reading the H members, so W and H come from one panel object.
            get
            {
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH10;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率20を適用)--レスポンス全長でシンボルが2個入る場合)
        /// </summary>
        public double ManualSymbolSizeH20
        {
            get
            {
                // Same WH type test; reads ManualSizeH20.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH20;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率30を適用)--レスポンス全長でシンボルが3個入る場合)
        /// </summary>
        public double ManualSymbolSizeH30
        {
            get
            {
                // Same WH type test; reads ManualSizeH30.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH30;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率50を適用)--レスポンス全長でシンボルが5個入る場合)
        /// </summary>
        public double ManualSymbolSizeH50
        {
            get
            {
                // Same WH type test; reads ManualSizeH50.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH50;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率60を適用)--レスポンス全長でシンボルが6個入る場合)
        /// </summary>
        public double ManualSymbolSizeH60
        {
            get
            {
                // Same WH type test; reads ManualSizeH60.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH60;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率100を適用)--レスポンス全長でシンボルが10個入る場合)
        /// </summary>
        public double ManualSymbolSizeH100
        {
            get
            {
                // Same WH type test; reads ManualSizeH100.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH100;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率200を適用)--レスポンス全長でシンボルが20個入る場合)
        /// </summary>
        public double ManualSymbolSizeH200
        {
            get
            {
                // Same WH type test; reads ManualSizeH200.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH200;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率300を適用)--レスポンス全長でシンボルが30個入る場合)
        /// </summary>
        public double ManualSymbolSizeH300
        {
            get
            {
                // Same WH type test; reads ManualSizeH300.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH300;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率400を適用)--レスポンス全長でシンボルが40個入る場合)

        /// </summary>
        public double ManualSymbolSizeH400
        {
            get
            {
                // Same WH type test; reads ManualSizeH400.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH400;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率500を適用)--レスポンス全長でシンボルが50個入る場合)
        /// </summary>
        public double ManualSymbolSizeH500
        {
            get
            {
                // Same WH type test; reads ManualSizeH500.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH500;
                }

                return -1;
            }
        }


        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率600を適用)--レスポンス全長でシンボルが60個入る場合)

        /// </summary>
        public double ManualSymbolSizeH600
        {
            get
            {
                // Same WH type test; reads ManualSizeH600.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH600;
                }

                return -1;
            }
        }

        /// <summary>
        /// シンボルの大きさ(シンボルの大きさ(倍率6000を適以上-レスポンス全長でシンボルが60個以上入る場合)
        /// </summary>
        public double ManualSymbolSizeH601
        {
            get
            {
                // Last of the height series; reads ManualSizeH601.
                if (this.symbolRatioByViewScalePanel is SymbolRatioByViewScaleWHPanel)
                {
                    return ((SymbolRatioByViewScaleWHPanel)this.symbolRatioByViewScalePanel).ManualSizeH601;
                }

                return -1;
            }
        }

         /// <summary>
         /// Reflects the two scope radio buttons, which share groupBox1: true means the edit should
         /// apply to parts with the same symbol ID and name, false means only the selected entity.
         /// </summary>
         public bool IsExpandSameParts
        {
            get
            {
                // Only the same-ID button is read, because the two buttons are kept mutually
                // exclusive and the other one is its complement.
                return this.sameSymbolIDAndNameRadioButton.Checked;
            }
            set
            {
                // Both buttons are written explicitly, so exactly one is checked afterwards
                // whether or not the sibling update has run, even before the form is shown.
                this.onlySelectEntityRadioButton.Checked = !value;
                this.sameSymbolIDAndNameRadioButton.Checked = value;
            }
        }

        /// <summary>
        /// ロード時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymbolSizeEditDialog_Load(object sender, System.EventArgs e)
        {
            // ダイアログ左側にスケールボタン群等を加える
            UserControl panel = this.symbolRatioByViewScalePanel as UserControl;
            // Null when the panel field was never set or the panel is not a UserControl; the
            // dialog then keeps its designer layout with only the group box and buttons.
            if (panel != null)
            {
                // A 12 by 12 logical margin is converted by DpiHelper.ToDevice so the offset
                // scales with the display DPI, matching the 24-unit margins below.
                System.Drawing.Point currentPoint = new System.Drawing.Point(12, 12);
                panel.Location = DpiHelper.ToDevice(currentPoint);

                // The panel joins Controls only here, so before Load it is outside the form's
                // control tree.
                this.Controls.Add(panel);

                // ダイアログサイズ追加のため退避
                System.Drawing.Size selectableRectangleSize = this.ClientSize;
                // Everything from the group box top to the client bottom (group box and buttons)
                // is measured so that the same height can be added under the panel. Example: a
                // client height of 300 with the group box top at 220 gives nSelectableHeight 80.
                int nSelectableButtonTop = this.groupBox1.Top;
                int nSelectableHeight = selectableRectangleSize.Height - nSelectableButtonTop;
                int nSelectableWidth = this.groupBox1.Width;
                // The minimum width is the group box width plus 24 device units, so the scope
                // options are never clipped when the panel is narrow.
                int nMinWidth = DpiHelper.ToDevice(24) + nSelectableWidth;

                // スケールボタン群の上下左右の余白部分が決められていないようなので、とりえあず固定値を設定する
                System.Drawing.Size panelClientSize = panel.ClientSize;
                // Example at a DPI where ToDevice(24) is 24: a panel 400 wide becomes 424. If the
                // group box is 450, nMinWidth is 474, which wins.
                panelClientSize.Width = panelClientSize.Width + DpiHelper.ToDevice(24);
                if (panelClientSize.Width < nMinWidth)
                {
                    panelClientSize.Width = nMinWidth;
                }
                // Panel height plus margin plus the strip measured above. With a 200-high panel
                // and the example strip: 200 + 24 + 80 = 304.
                panelClientSize.Height = panelClientSize.Height + DpiHelper.ToDevice(24) + nSelectableHeight;

                // Only ClientSize is set here; the group box and buttons keep the positions given
                // by the designer resources.
                this.ClientSize = panelClientSize;

                Viewport currentViewport = this.currentViewport;
                // With no viewport the layout above is still applied; only the scale hint to the
                // panel is skipped.
                if (currentViewport != null)
                {
                    // Reciprocal of the transform scale: a TransformScale of 0.01 gives 100.
                    // Because this is double division, a TransformScale of 0 gives positive
                    // infinity rather than throwing.
                    double currentScale = 1 / currentViewport.TransformScale;
                    // Called after the panel is added and sized, passing the scale the panel uses
                    // to choose its focused control.
                    this.symbolRatioByViewScalePanel.SetFocusControlSize(currentScale);
                }
            }
        }
    }
}
