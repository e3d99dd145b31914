/*
 * Shows seven image radio buttons for choosing how a three-dimensional polyface solid is edited,
 * and exposes the choice as the EditType enum. The EditType getter reads whichever button is
 * checked, and the setter checks the button for a given value. AcquireParameters and
 * UpdateParameters load and save that choice in the parameter database under one shared key. A
 * single CheckedChanged handler, shared by all seven buttons, raises EditTypeChanged.
 */
namespace ValleLia.Commands.General
{
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.General;
    using ValleLia.Forms.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    /// <summary>
    /// 三次元ポリフェイスソリッド編集パネルです。
    /// </summary>
    public class PolyfaceSolidEditPanel : UserControl, ICommandChildPanel
    {
        #region フィールド

        #region Control

        /// <summary>
        /// Each of these seven buttons stands for exactly one PolyfaceSolidEditType member;
        /// EditType maps between them in both directions.
        /// </summary>
        private FlatRadioButton radioButtonPointAdd;
        private FlatRadioButton radioButtonPointMove;
        private FlatRadioButton radioButtonPointDelete;
        private FlatRadioButton radioButtonLineMove;
        private FlatRadioButton radioButtonCombi;
        private FlatRadioButton radioButtonDivide;
        private FlatRadioButton radioButtonArcTypeChange;

        #endregion Control

		/// <summary>
		/// Stays null unless something assigns it, so Dispose checks for null before disposing it.
		/// </summary>
		private System.ComponentModel.Container components=null;

        #endregion フィールド

        /// <summary>
        /// 編集方法の種類です。
        /// </summary>
        public enum PolyfaceSolidEditType
        {
            /// <summary>
            /// LineMove is the fallback everywhere: the getter returns it when no button is
            /// checked, and AcquireParameters passes it as the default.
            /// </summary>
            LineMove = 0,
            PointMove = 1,
            PointAdd = 2,
            PointDelete = 3,
            ArcTypeChange = 4,
            Division = 5,
            Combination = 6,
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public PolyfaceSolidEditPanel()
        {
            // If building the controls fails, the partly built panel is disposed and the original
            // exception is rethrown unchanged.
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                Text = "編集方法";
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base.Dispose still runs even when disposing components
            // throws.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PolyfaceSolidEditPanel));
            radioButtonPointAdd = new FlatRadioButton();
            radioButtonPointMove = new FlatRadioButton();
            radioButtonPointDelete = new FlatRadioButton();
            radioButtonLineMove = new FlatRadioButton();
            radioButtonCombi = new FlatRadioButton();
            radioButtonDivide = new FlatRadioButton();
            radioButtonArcTypeChange = new FlatRadioButton();
            SuspendLayout();
            // 
            // radioButtonPointAdd
            // 
            resources.ApplyResources(radioButtonPointAdd, "radioButtonPointAdd");
            radioButtonPointAdd.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.PointAdd";
            radioButtonPointAdd.LargeImage = true;
            radioButtonPointAdd.Name = "radioButtonPointAdd";
            radioButtonPointAdd.ShowImage = true;
            radioButtonPointAdd.TabStop = true;
            radioButtonPointAdd.Vertical = true;
            radioButtonPointAdd.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonPointMove
            // 
            resources.ApplyResources(radioButtonPointMove, "radioButtonPointMove");
            radioButtonPointMove.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.PointMove";
            radioButtonPointMove.LargeImage = true;
            radioButtonPointMove.Name = "radioButtonPointMove";
            radioButtonPointMove.ShowImage = true;
            radioButtonPointMove.TabStop = true;
            radioButtonPointMove.Vertical = true;
            radioButtonPointMove.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonPointDelete
            // 
            resources.ApplyResources(radioButtonPointDelete, "radioButtonPointDelete");
            radioButtonPointDelete.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.PointDelete";
            radioButtonPointDelete.LargeImage = true;
            radioButtonPointDelete.Name = "radioButtonPointDelete";
            radioButtonPointDelete.ShowImage = true;
            radioButtonPointDelete.TabStop = true;
            radioButtonPointDelete.Vertical = true;
            radioButtonPointDelete.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonLineMove
            // 
            resources.ApplyResources(radioButtonLineMove, "radioButtonLineMove");
            radioButtonLineMove.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.LineMove";
            radioButtonLineMove.Checked = true;
            radioButtonLineMove.LargeImage = true;
            radioButtonLineMove.Name = "radioButtonLineMove";
            radioButtonLineMove.ShowImage = true;
            radioButtonLineMove.TabStop = true;
            radioButtonLineMove.Vertical = true;
            radioButtonLineMove.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonCombi
            // 
            resources.ApplyResources(radioButtonCombi, "radioButtonCombi");
            radioButtonCombi.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.Combination";
            radioButtonCombi.LargeImage = true;
            radioButtonCombi.Name = "radioButtonCombi";
            radioButtonCombi.ShowImage = true;
            radioButtonCombi.TabStop = true;
            radioButtonCombi.Vertical = true;
            radioButtonCombi.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonDivide
            // 
            resources.ApplyResources(radioButtonDivide, "radioButtonDivide");
            radioButtonDivide.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.Division";
            radioButtonDivide.LargeImage = true;
            radioButtonDivide.Name = "radioButtonDivide";
            radioButtonDivide.ShowImage = true;
            radioButtonDivide.TabStop = true;
            radioButtonDivide.Vertical = true;
            radioButtonDivide.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // radioButtonArcTypeChange
            // 
            resources.ApplyResources(radioButtonArcTypeChange, "radioButtonArcTypeChange");
            radioButtonArcTypeChange.ButtonImageKey = "Cmd.General.PolyfaceSolidEdit.ArcTypeChange";
            radioButtonArcTypeChange.LargeImage = true;
            radioButtonArcTypeChange.Name = "radioButtonArcTypeChange";
            radioButtonArcTypeChange.ShowImage = true;
            radioButtonArcTypeChange.TabStop = true;
            radioButtonArcTypeChange.Vertical = true;
            radioButtonArcTypeChange.CheckedChanged += RadioButton_CheckedChanged;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(radioButtonArcTypeChange);
            this.Controls.Add(radioButtonCombi);
            this.Controls.Add(radioButtonDivide);
            this.Controls.Add(radioButtonPointAdd);
            this.Controls.Add(radioButtonPointMove);
            this.Controls.Add(radioButtonPointDelete);
            this.Controls.Add(radioButtonLineMove);
            Name = "PolyfaceSolidEditPanel";
            ResumeLayout(false);
        }

        #endregion コンポーネント デザイナで生成されたコード 

        /// <summary>
        /// 編集方法変更時のイベントです。
        /// </summary>
        public event System.EventHandler EditTypeChanged;

        /// <summary>
        /// 結果を取得または設定します。
        /// </summary>
        public PolyfaceSolidEditType EditType
        {
            get
            {
                // Starts at LineMove so the property still returns a value when no button is
                // checked.
                PolyfaceSolidEditType result = PolyfaceSolidEditType.LineMove;

                // Buttons are tested in a fixed order and the first checked one wins; for example,
                // with none checked the result stays LineMove.
                if (radioButtonLineMove.Checked)
                {
                    result = PolyfaceSolidEditType.LineMove;
                }
                else if (radioButtonPointMove.Checked)
                {
                    result = PolyfaceSolidEditType.PointMove;
                }
                else if (radioButtonPointAdd.Checked)
                {
                    result = PolyfaceSolidEditType.PointAdd;
                }
                else if (radioButtonPointDelete.Checked)
                {
                    result = PolyfaceSolidEditType.PointDelete;
                }
                else if (radioButtonArcTypeChange.Checked)
                {
                    result = PolyfaceSolidEditType.ArcTypeChange;
                }
                else if (radioButtonDivide.Checked)
                {
                    result = PolyfaceSolidEditType.Division;
                }
                else if (radioButtonCombi.Checked)
                {
                    result = PolyfaceSolidEditType.Combination;
                }
                return result;
            }
            set
            {
                // A value that matches no case checks no button, so the current selection is left
                // as it was.
                switch (value)
                {
                    case PolyfaceSolidEditType.LineMove:
                        radioButtonLineMove.Checked = true;
                        break;
                    case PolyfaceSolidEditType.PointMove:
                        radioButtonPointMove.Checked = true;
                        break;
                    case PolyfaceSolidEditType.PointAdd:
                        radioButtonPointAdd.Checked = true;
                        break;
                    case PolyfaceSolidEditType.PointDelete:
                        radioButtonPointDelete.Checked = true;
                        break;
                    case PolyfaceSolidEditType.ArcTypeChange:
                        radioButtonArcTypeChange.Checked = true;
                        break;
                    case PolyfaceSolidEditType.Division:
                        radioButtonDivide.Checked = true;
                        break;
                    case PolyfaceSolidEditType.Combination:
                        radioButtonCombi.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// パラメタデータベースから
        /// パネルの値を読込みます。
        /// </summary>
        public virtual void AcquireParameters()
        {
            // This key must match the one in UpdateParameters so that a saved choice is read back.
            var key = "CmdPanel.General.PolyfaceSolidEditPanel.StartType";

            // Going through the EditType setter means the loaded value checks its button, and any
            // resulting CheckedChanged events can reach EditTypeChanged.
            EditType =
                ValleLia.Application.Parameters.GetEnum(key, PolyfaceSolidEditType.LineMove);
        }

        /// <summary>
        /// パラメタデータベースに
        /// パネルの値を書込みます。
        /// </summary>
        public virtual void UpdateParameters()
        {
            var key = "CmdPanel.General.PolyfaceSolidEditPanel.StartType";

            // Stores the value the getter derives from the checked buttons, so LineMove is saved
            // when none is checked.
            ValleLia.Application.Parameters.SetValue(key, EditType);
        }
        
        /// <summary>
        /// チェック イベントです。
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the seven buttons subscribe to this handler in InitializeComponent, so sender
            // is always a FlatRadioButton here.
            var v = sender as FlatRadioButton;

            // The event is raised only when a button becomes unchecked, not when one becomes
            // checked, so turning a button on never raises it directly.
            if (!v.Checked)
            {
                EditTypeChanged?.Invoke(this, e);
            }
        }
    }
}
