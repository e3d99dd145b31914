/*
 * Panel for the symbol list command's drawing options: which objects to work on, a title text and
 * a mark pen width code, each exposed as a property over one child control. A command loads the
 * values with AcquireParameters from the shared Parameters store and writes them back with
 * UpdateParameters. When the panel is built with objectStart set, the target is fixed to Selection
 * and neither method touches it. Changes in the target combo are passed on through RadioChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 記号一覧化 描画方法パレットのサマリの説明です。
    /// </summary>
    public class DesignSymbolListCreatePanel :System.Windows.Forms.UserControl, ICommandChildPanel
    {


        /// <summary>
        /// The enum values do not match the combo indices: All is 1 but sits at index 0, so
        /// TargetType maps them case by case rather than by casting.
        /// </summary>
        public enum TargetTypes
        {
            Unknown = 0,
            All,
            CurrentViewport,
            Selection,
        }
        #region フィールド

        private WidthComboBox widthComboBox;
        private System.Windows.Forms.Label widthLabel;
        private FlatComboBox radioTypeComboBox;
        private System.Windows.Forms.Label label1;
        private ValueBox titleTextBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
        #endregion
        #region コンストラクタ

        /// <summary>
        /// widths becomes the width combo's list of choices.
        /// </summary>
        public DesignSymbolListCreatePanel(Widths widths, bool objectStart)
        {
            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //

                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.Text = "Drawing method";

                //描かれる線の太さリスト
                this.widthComboBox.Widths = widths;

                //始点から実行かどうか
                this.objectStart = objectStart;
                // With objectStart the target is forced to Selection here. AcquireParameters and
                // UpdateParameters skip the target when objectStart is set, so this choice is
                // neither replaced by a stored value nor saved.
                if (objectStart)
                {
                    //選択物から
                    this.TargetType = TargetTypes.Selection;
                }
            }
            catch
            {
                // Dispose before rethrowing so that the controls created by InitializeComponent
                // are released when a later step throws.
                this.Dispose(true);
                throw;
            }
        }

        #endregion
        #region メソッド
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
		    if( disposing )
		    {
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolListCreatePanel));
            this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
            this.widthLabel = new System.Windows.Forms.Label();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.titleTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // widthComboBox
            // 
            resources.ApplyResources(this.widthComboBox, "widthComboBox");
            this.widthComboBox.ByLayer = false;
            this.widthComboBox.Name = "widthComboBox";
            this.widthComboBox.SelectedIndexChanged += new System.EventHandler(this.widthComboBox_SelectedIndexChanged);
            // 
            // widthLabel
            // 
            resources.ApplyResources(this.widthLabel, "widthLabel");
            this.widthLabel.Name = "widthLabel";
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[0];
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 2;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // titleTextBox
            // 
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.OwnerDropDown = true;
            // 
            // DesignSymbolListCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.widthComboBox);
            this.Controls.Add(this.widthLabel);
            this.Name = "DesignSymbolListCreatePanel";
            this.ResumeLayout(false);

		}
		#endregion

        #endregion

        #region プロパティ
        /// <summary>
        /// Raised after the target combo's selection changes, with the combo as sender, so the
        /// panel's owner can react to a new target.
        /// </summary>
        public event System.EventHandler RadioChanged;
        /// <summary>
        /// The getter maps combo index 0, 1 and 2 to All, CurrentViewport and Selection, and maps
        /// anything else, such as -1 for no selection, to Unknown. The setter does the reverse, so
        /// setting Unknown clears the selection with -1. The designer starts the combo at 2, so the
        /// target reads Selection until something sets it.
        /// </summary>
        public TargetTypes TargetType
        {
            get
            {
                //ラジオボタン(作成対象)
                if (this.radioTypeComboBox.Selected == 0)
                {
                    return TargetTypes.All;
                }
                else if (this.radioTypeComboBox.Selected == 1)
                {
                    return TargetTypes.CurrentViewport;
                }
                else if (this.radioTypeComboBox.Selected == 2)
                {
                    return TargetTypes.Selection;
                }
                else
                {
                    return TargetTypes.Unknown;
                }
            }
            set
            {
                //集約表の描画方法のタイプ
                switch (value)
                {
                    case TargetTypes.All:
                        //図面全体
                        this.radioTypeComboBox.Selected = 0;
                        break;
                    case TargetTypes.CurrentViewport:
                        //カレントビューポートと臨時ビューポート
                        this.radioTypeComboBox.Selected = 1;
                        break;
                    case TargetTypes.Selection:
                        //選択物
                        this.radioTypeComboBox.Selected = 2;
                        break;
                    default:
                        this.radioTypeComboBox.Selected = -1;
                        break;
                }
            }
        }
        /// <summary>
        /// タイトルのテキスト
        /// </summary>
        public string Title { get { return this.titleTextBox.Text; } set { this.titleTextBox.Text = value; } }

        /// <summary>
        /// 記号印の太さコード
        /// </summary>
        public short MarkPenWidth
        {
            get
            {
                return this.widthComboBox.WidthNo;
            }
            set
            {
                this.widthComboBox.WidthNo = value;
            }
        }
        #endregion

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
            //始点から打つかどうか
            if (!this.objectStart)
            {
                // The stored target is read back by enum name, which matches UpdateParameters
                // saving ToString(). When no value is stored, the target becomes All.
                this.TargetType = Parameters.GetEnum<TargetTypes>("CmdPanel.Parts.DesignSymbolListCreatePanel.TargetType", TargetTypes.All);
            }
            //図面表題のタイトル文字の初期値
            string ini = "Symbol without special mention is as follows.";
            //記号一覧のタイトル文言
            this.Title = Parameters.GetString("CmdPanel.Parts.DesignSymbolListCreatePanel.Title", ini);
            //記号印の太さコード
            this.MarkPenWidth = Parameters.GetInt16("CmdPanel.Parts.DesignSymbolListCreatePanel.MarkPenWidth", 9);
        }

        public virtual void UpdateParameters()
        {
            //始点から打つかどうか
            if (!this.objectStart)
            {
                // Saved as the enum name, for example "CurrentViewport", so that GetEnum in
                // AcquireParameters can parse it back.
                Parameters.SetValue("CmdPanel.Parts.DesignSymbolListCreatePanel.TargetType",this.TargetType.ToString());
            }
            //記号一覧のタイトル文言
            Parameters.set_String("CmdPanel.Parts.DesignSymbolListCreatePanel.Title", this.Title);
            //記号印の太さコード
            Parameters.set_Int16("CmdPanel.Parts.DesignSymbolListCreatePanel.MarkPenWidth", this.MarkPenWidth);
        }
        #endregion

        /// <summary>
        /// Forwards the combo's change only when RadioChanged has a subscriber, because invoking an
        /// event with no handlers would throw.
        /// </summary>
        private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            if (this.RadioChanged != null)
            {
                this.RadioChanged(sender, e);
            }
		}

        /// <summary>
        /// Set once by the constructor. True means the caller chose the target, so the target is
        /// kept out of stored parameters.
        /// </summary>
        private bool objectStart = false;

        private void widthComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


    }
}
