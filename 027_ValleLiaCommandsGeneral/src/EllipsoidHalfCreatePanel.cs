/*
 * Provides the input panel for a half-ellipsoid figure: a radius/diameter box, a height box and a
 * straight-length box inside one group box. AcquireParameters loads the three values,
 * ArrBasePosition and the diameter flag from the Parameters store under fixed keys, and
 * UpdateParameters writes the same keys back, so the two key lists must stay identical.
 * CheckParameters validates the current values and collects one message per broken rule. Leaving
 * any of the boxes raises ParamChanged. The Radius, Height and Straight properties read and write
 * the child controls directly, so the values live only in those controls.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
    public class EllipsoidHalfCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
    {
        private TextBoxWithHeadline textBoxWithHeadlineHeight;
        private RadiusTextBox radiusTextBox;
        private GroupBox groupBox1;
        private TextBoxWithHeadline textBoxWithHeadlineStraight;
        private Container components;
        /// <summary>
        /// textBak and diameterBak capture a box's content when focus enters it. textBak is shared
        /// by the height box and the straight box.
        /// </summary>
        private string textBak;
        private double diameterBak = 0;
        /// <summary>
        /// arrBasePosition is only stored and returned by ArrBasePosition; nothing in this panel
        /// interprets it.
        /// </summary>
        private int arrBasePosition = 0;

        public EllipsoidHalfCreatePanel()
        {
            // If InitializeComponent or the font setup throws, succeeded stays false, and the
            // finally block disposes the partly built control before the exception propagates.
            bool succeeded = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "作図方法";
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>使用中のリソースをすべてクリーンアップします。</summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is true, the components container is released first, and base.Dispose
            // runs in a finally block so it happens even if that throws. The other path only calls
            // the base.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the layout from the class resources and attaches Enter and Leave handlers to
        /// every box. Layout is suspended while the three boxes are added to groupBox1. The initial
        /// Radius of 100 is later replaced by AcquireParameters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EllipsoidHalfCreatePanel));
            this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineStraight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxWithHeadlineHeight
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
            this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
            this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.NoUnitCheckPositiveNumbers;
            this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
            this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
            // 
            // radiusTextBox
            // 
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 100;
            this.radiusTextBox.Leave += new System.EventHandler(this.radiusTextBox_Leave);
            this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineStraight);
            this.groupBox1.Controls.Add(this.radiusTextBox);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxWithHeadlineStraight
            // 
            resources.ApplyResources(this.textBoxWithHeadlineStraight, "textBoxWithHeadlineStraight");
            this.textBoxWithHeadlineStraight.Name = "textBoxWithHeadlineStraight";
            this.textBoxWithHeadlineStraight.ValueType = ValleLia.Forms.Controls.ValueType.NoUnitCheckPositiveNumbers;
            this.textBoxWithHeadlineStraight.Leave += new System.EventHandler(this.textBoxWithHeadlineStraight_Leave);
            this.textBoxWithHeadlineStraight.Enter += new System.EventHandler(this.textBoxWithHeadlineStraight_Enter);
            // 
            // EllipsoidHalfCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "EllipsoidHalfCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        /// <summary>半径・直径の設定・取得を行います</summary>
        public double Radius
        {
            get
            {
                double radius = radiusTextBox.Radius;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
                return radius;
            }
            set
            {
                radiusTextBox.Radius = value;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
            }
        }
        
        /// <summary>高さの設定・取得を行います</summary>
        public double Height
        {
            get
            {
                double height = textBoxWithHeadlineHeight.ValueDouble;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
                return height;
            }
            set
            {
                textBoxWithHeadlineHeight.ValueDouble = value;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
            }
        }
        
        /// <summary>直部長さの設定・取得を行います</summary>
        public double Straight
        {
            get
            {
                double straight = textBoxWithHeadlineStraight.ValueDouble;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
                return straight;
            }
            set
            {
                textBoxWithHeadlineStraight.ValueDouble = value;
                GC.KeepAlive(this); //ガーベッジコレクションされたくない場所（保持し続けたい）
            }
        }

        #region 独自イベント
        //独自イベント<・・・>
        public virtual event EventHandler RadioChanged;
        //自オブジェクトのイベントメソッドからの呼び出しを子クラスでもできるようにしたメソッド
        //sender：自分自身を入れる。
        //e:　　　播する情報
        protected virtual void raise_RadioChanged(object sender, EventArgs e)
        {
            // The handler list is copied to a local before the null check, so an unsubscribe
            // between the check and the call cannot leave a null delegate to invoke.
            EventHandler radioChangedCopy = RadioChanged;
            if (radioChangedCopy != null)
            {
                radioChangedCopy(sender, e);
            }
        }

        //独自イベント<・・・>
        public virtual event EventHandler ParamChanged;
        //自オブジェクトのイベントメソッドからの呼び出しを子クラスでもできるようにしたメソッド
        //sender：自分自身を入れる。
        //e:　　　播する情報
        protected virtual void raise_ParamChanged(object sender, EventArgs e)
        {
            EventHandler paramChangedCopy = ParamChanged;
            if (paramChangedCopy != null)
            {
                paramChangedCopy(sender, e);
            }
        }
        #endregion

        #region ICommandChildPanel メンバ
        public virtual int ProcessType
        {
            get
            {
                // ProcessType always reads 0, and assignments to it are ignored.
                return 0;
            }
            set
            {
            }
        }
        public virtual int ArrBasePosition
        {
            get
            {
                return arrBasePosition;
            }
            set
            {
                arrBasePosition = value;
            }
        }
        public virtual void AcquireParameters()
        {
            //引数の値を設定する
            const string 配置基準点Key = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.ArrBasePosition";
            // The second arguments are the defaults handed to the store: position 0, radius 1000,
            // height 500 and straight length 0.
            ArrBasePosition = Parameters.GetInt32(配置基準点Key, 0);
            const string 楕円Radius_XKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.EllipseRadiusX";
            Radius = Parameters.GetDouble(楕円Radius_XKey, 1000.0);
            const string 高さKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.Depth";
            Height = Parameters.GetDouble(高さKey, 500.0);
            const string 直部長さKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.Straight";
            Straight = Parameters.GetDouble(直部長さKey,0.0);
            const string 外接長方形Circum底円IsDByKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.IsDiameter";
            // The diameter flag is read through get_Boolean, which takes no default argument.
            radiusTextBox.IsDiameter = Parameters.get_Boolean(外接長方形Circum底円IsDByKey);
            //ガーベッジコレクションされたくない場所（保持し続けたい）
            GC.KeepAlive(this);
        }
        public virtual void UpdateParameters()
        {
            //設定値から引数に値を受ける
            const string 配置基準点Key = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.ArrBasePosition";
            // These keys must match those in AcquireParameters character for character, or a saved
            // value is not read back.
            Parameters.set_Int32(配置基準点Key, ArrBasePosition);
            const string 楕円Radius_XKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.EllipseRadiusX";
            Parameters.set_Double(楕円Radius_XKey, Radius);
            const string 高さKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.Depth";
            Parameters.set_Double(高さKey, Height);
            const string 直部長さKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.Straight";
            Parameters.set_Double(直部長さKey, Straight);
            RadiusTextBox textBox4 = radiusTextBox;
            const string 外接長方形Circum底円IsDByKey = "CmdPanel.General.Figure3DCreatePanel.EllipsoidHalf.IsDiameter";
            Parameters.set_Boolean(外接長方形Circum底円IsDByKey, textBox4.IsDiameter);
            //ガーベッジコレクションされたくない場所（保持し続けたい）
            GC.KeepAlive(this);
        }
        public virtual bool CheckParameters(StringCollection errs)
        {
            // Every rule is checked even after one has failed, so errs receives one message per
            // broken rule. When errs is null, only the result is returned.
            bool ret = true;

            // 半径、直径のエラーチェック
            if (Radius < 0.01)
            {
                ret = false;
                if (errs != null) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
            }
            if (Height < 0.01)
            {
                ret = false;
                if (errs != null) errs.Add("高さに0以下の数値は指定できません");
            }
            if (Straight < 0.0)
            {
                ret = false;
                if (errs != null) errs.Add("直部長さに0未満の数値は指定できません");
            }
            // Height must be strictly greater than Straight. Height 500 with Straight 500 fails,
            // and 500 with 499 passes. Height 0 with Straight 0 fails both this rule and the
            // height rule, producing two messages.
            if (Height <= Straight)
            {
                ret = false;
                if (errs != null) errs.Add("直部長さに高さ以上の数値は指定できません");
            }
            //ガーベッジコレクションされたくない場所（保持し続けたい）
            GC.KeepAlive(this);
            return ret;
        }
        #endregion

        #region IMoveFocusByEnterKey メンバ
        /// <summary>Enter キーでのフォーカス移動のグループ化を行います</summary>
        /// <param name="list">Enter キーでのフォーカス移動のグループリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // All three boxes are placed in group 0, in the order radius, height, straight.
            list.Add(radiusTextBox, 0);
            list.Add(textBoxWithHeadlineHeight, 0);
            list.Add(textBoxWithHeadlineStraight, 0);
            GC.KeepAlive(this);
        }
        #endregion

        #region コントロール イベント
        /// <summary>半径、直径のテキスト編集ボックスにカーソルが入った時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void radiusTextBox_Enter(object sender, EventArgs e)
        {
            // Stores the diameter shown at the moment focus enters the box.
            diameterBak = radiusTextBox.Diameter;
            GC.KeepAlive(this);
        }
        /// <summary>半径、直径のテキスト編集ボックスからカーソルが外された時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void radiusTextBox_Leave(object sender, EventArgs e)
        {
            // Leaving a box raises ParamChanged with that box as the sender, not the panel.
            raise_ParamChanged(radiusTextBox, e);
        }

        /// <summary>高さテキスト編集ボックスにカーソルが入った時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineHeight_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineHeight.Text;
            GC.KeepAlive(this);
        }
        /// <summary>高さテキスト編集ボックスからカーソルが外された時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineHeight_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineHeight, e);
        }

        /// <summary>直部長さテキスト編集ボックスにカーソルが入った時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineStraight_Enter(object sender, EventArgs e)
        {
            textBak = textBoxWithHeadlineStraight.Text;
            GC.KeepAlive(this);
        }
        /// <summary>直部長さテキスト編集ボックスからカーソルが外された時に呼ばれます</summary>
        /// <param name="sender">イベントを呼び出したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void textBoxWithHeadlineStraight_Leave(object sender, EventArgs e)
        {
            raise_ParamChanged(textBoxWithHeadlineStraight, e);
        }
        #endregion
    }
}
