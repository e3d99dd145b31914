/*
 * Defines a command that does no drawing itself: on start it passes a fixed command key to the
 * main form. It also defines an input panel for upper and lower radius or diameter, height, and
 * straight lengths at the top and bottom. The panel's properties read and write the child text
 * boxes directly, so the controls hold the only copy of each value except the stored base
 * position. AcquireParameters fills the controls from stored parameters and UpdateParameters
 * writes them back under the same keys. CheckParameters validates the current values, and leaving
 * any input box raises ParamChanged with that box as sender.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 二つの円錐台相似の斜め先開きの円柱を作成するコマンドです。
	/// </summary>
	public class CylinderLeanCreate : Command
	{
		#region コンストラクタ

		/// <summary>
		/// 斜め円柱作成コマンドを初期化します。
		/// </summary>
		public CylinderLeanCreate()
		{
		}

		#endregion

		#region コマンドの初期化処理
        /// <summary>
        /// Accepts any arguments and any selection without inspecting them; the return value is
        /// marshaled as a one-byte boolean.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			 return true;
		}
		#endregion

		#region コマンドの開始処理
		public override void OnStart()
		{
            // This key is the only thing the command passes on, so changing it changes what
            // MainForm.OnCommand receives.
            string cmd = "Cmd.General.Figure3DCreate.CylinderLean";
            MainForm.OnCommand(cmd);
		}
		#endregion

		#region コマンドの終了処理
		public override void OnEnd()
		{
		}
		#endregion
	}

	/// <summary>
	/// 二つの円錐台相似の斜め先開きの円柱を作成するコントロールです。
	/// </summary>
	public partial class CylinderLeanCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
        #region メンバ変数でコンストラクタ
		string textBak;
		double diameterBak;

		/// <summary>
		/// Font setup runs after InitializeComponent, so the child controls already exist when it
		/// is applied to this control.
		/// </summary>
		public CylinderLeanCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "作図方法";
		}
        #endregion

		#region 上面及び下面の直径変更の通知

		public virtual event EventHandler RadioChanged;
		/// <summary>
		/// The delegate is copied to a local before the null check, so a handler removed between
		/// the check and the call cannot cause a null reference.
		/// </summary>
		protected virtual void raise_RadioChanged(object value0, EventArgs value1){
			 EventHandler handler = RadioChanged;
			 if ( handler != null )
			 {
				 handler(value0, value1);
			 }
		}
		#endregion
		#region 各パラメータが変わったことの通知

		public virtual event EventHandler ParamChanged;
		/// <summary>
		/// Same copy-then-check pattern; callers pass the text box that lost focus as sender, so
		/// subscribers can tell which input changed.
		/// </summary>
		protected virtual void raise_ParamChanged(object value0, EventArgs value1){
			 EventHandler handler = ParamChanged;
			 if ( handler != null )
			 {
				 handler(value0, value1);
			 }
		}
		#endregion

		#region プロパティ
		public virtual int ProcessType { get { return 0; } set { } }
		/// <summary>
		/// No range check is done here; the value is stored as given and persisted as an Int32.
		/// </summary>
		public virtual int ArrBasePosition
		{
			get { return arrBasePosition; }
			set { arrBasePosition = value; }
		}
		public double RadiusOfUpper
		{
			get
			{
				return upperRadiusTextBox.Radius;
			}
			set
			{
				upperRadiusTextBox.Radius = value;
			}
		}

		public double RadiusOfLower
        {
			get
			{
				return lowerRadiusTextBox.Radius;
			}
			set
			{
				lowerRadiusTextBox.Radius = value;
			}
		}
       
        /// <summary>
        /// The diameter/radius display mode is persisted separately from the value, so the box can
        /// reopen in the same mode.
        /// </summary>
        public bool IsDiameterOfUpper
        {
            get
            {
                return upperRadiusTextBox.IsDiameter;
            }
            set
            {
                upperRadiusTextBox.IsDiameter = value;
            }
        }
        public bool IsDiameterOfLower
        {
            get
            {
                return lowerRadiusTextBox.IsDiameter;
            }
            set
            {
                lowerRadiusTextBox.IsDiameter = value;
            }
        }
        public double Depth
        {
            get
            {
                return textBoxDepth.ValueDouble;
            }
            set
            {
                textBoxDepth.ValueDouble = value;
            }
        }
        public double StraightOfUpper
        {
            get
            {
            	return textBoxStraightOfUpper.ValueDouble;
            }
            set
            {
                textBoxStraightOfUpper.ValueDouble = value;
            }
        }

        public double StraightOfLower
        {
            get
            {
                return textBoxStraightOfLower.ValueDouble;
            }
            set
            {
                textBoxStraightOfLower.ValueDouble = value;
            }
        }
        #endregion
		#region AcquireParameters
		/// <summary>
		/// Each key is the shared prefix plus "." plus a name. Missing entries fall back to a
		/// height of 1000, an upper radius of 400, a lower radius of 1000 and straight lengths of
		/// 0. The two booleans are read without a default.
		/// </summary>
		public virtual void AcquireParameters()
        {
        	string cPreName = "CmdPanel.General.Figure3DCreatePanel.CylinderLean";
			ArrBasePosition = Parameters.GetInt32(cPreName + "." + "ArrBasePosition",0);
            Depth = Parameters.GetDouble(cPreName + "." + "Depth", 1000);
            RadiusOfUpper = Parameters.GetDouble(cPreName+ "." + "RadiusOfUpper", 400);
            // The lower radius is stored under the key "EllipseRadiusX", and UpdateParameters
            // writes the same key, so both places must change together.
            RadiusOfLower = Parameters.GetDouble(cPreName + "." + "EllipseRadiusX", 1000);
            lowerRadiusTextBox.IsDiameter = Parameters.get_Boolean(cPreName + "." + "IsDiameterOfLower");
            upperRadiusTextBox.IsDiameter = Parameters.get_Boolean(cPreName + "." + "IsDiameterOfUpper");

            StraightOfUpper = Parameters.GetDouble(cPreName + "." + "StraightOfUpper", 0);
            StraightOfLower = Parameters.GetDouble(cPreName + "." + "StraightOfLower", 0);
        }
        #endregion

        #region UpdateParameters
        /// <summary>
        /// Writes back under exactly the keys AcquireParameters reads, so a save followed by a load
        /// restores every field, including both display modes.
        /// </summary>
        public virtual void UpdateParameters()
		{
			string cPreName = "CmdPanel.General.Figure3DCreatePanel.CylinderLean";
			Parameters.set_Int32(cPreName + "." + "ArrBasePosition", ArrBasePosition);
            Parameters.set_Double(cPreName + "." + "Depth", Depth);
            Parameters.set_Double(cPreName + "." + "RadiusOfUpper", RadiusOfUpper);
            Parameters.set_Double(cPreName + "." + "EllipseRadiusX", RadiusOfLower);
            Parameters.set_Boolean(cPreName + "." + "IsDiameterOfLower", lowerRadiusTextBox.IsDiameter);
            Parameters.set_Boolean(cPreName + "." + "IsDiameterOfUpper", upperRadiusTextBox.IsDiameter);

            Parameters.set_Double(cPreName + "." + "StraightOfUpper", StraightOfUpper);
            Parameters.set_Double(cPreName + "." + "StraightOfLower", StraightOfLower);
        }
        #endregion

        #region 入力チェック
        // 各入力、設定値をチェックを行い、
        // 定された値
        // を返します。
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool CheckParameters(StringCollection errs)
        {
            // Every check runs even after one fails, so all messages are collected at once.
            // Passing null for errs just returns the result.
            bool ret = true;
            if (RadiusOfLower < 0)
            {
                ret = false;
				if (errs != null)
				{
				 	errs.Add("下面の直径、もしくは下面の半径に0未満の数値は指定できません");
				}
            }

            if (RadiusOfUpper < 0)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("上面の直径、もしくは上面の半径に0未満の数値は指定できません");
                }
            }

            // Only the case where both are near zero is rejected. One zero end, for example upper
            // 0 and lower 1000, passes.
            if (Calc.IsNearZero(RadiusOfLower) && Calc.IsNearZero(RadiusOfUpper))
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("上面と下面の直径、もしくは半径に同時に0以下の数値は指定できません");
                }
            }

            // The limit is 0.01, not zero, so a positive height such as 0.005 still fails.
            if (Depth < 0.01)
            {
                ret = false;
				if (errs != null)
				{
				 	errs.Add("高さに0以下の数値は指定できません");
				}
            }

            if (StraightOfUpper < 0)
            {
                ret = false;
				if (errs != null)
				{
                    errs.Add("上部側の直部長さに0未満の数値は指定できません");
				}
            }

            if (StraightOfLower < 0)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("下部側の直部長さに0未満の数値は指定できません");
                }
            }

            // Example: height 1000 with straight lengths 300 and 700 gives a total of 1000 and
            // passes because equality is allowed. A lower length of 701 gives 1001 and fails.
            // Negative lengths were already reported above but are still summed here.
            double total = StraightOfLower + StraightOfUpper;
            if (total > Depth)
            {
                ret = false;
                if (errs != null)
                {
                    errs.Add("高さは上部側の直部長さと下部側の直部長さの合計値以上である必要があります");
                }
            }
            return ret;
        }
        #endregion

        #region IMoveFocusByEnterKeyの実装

        /// <summary>
        /// Adds the five inputs in this order: upper radius, lower radius, height, upper straight
        /// length, lower straight length, all with the same second argument of 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.upperRadiusTextBox, 0);
            list.Add(this.lowerRadiusTextBox, 0);
            list.Add(this.textBoxDepth, 0);
            list.Add(this.textBoxStraightOfUpper, 0);
            list.Add(this.textBoxStraightOfLower, 0);
        }
        #endregion

        #region Upper or Lower Radius textbox event

        /// <summary>
        /// Entering either radius box records its current diameter in the one diameterBak field
        /// shared by both boxes.
        /// </summary>
        private void upperRadiusTextBox_Enter(object sender, System.EventArgs e)
        {
            diameterBak = this.upperRadiusTextBox.Diameter;
        }

        /// <summary>
        /// ParamChanged is raised on every leave, whether or not the value was edited.
        /// </summary>
        private void upperRadiusTextBox_Leave(object sender, System.EventArgs e)
        {
            this.raise_ParamChanged(this.upperRadiusTextBox, e);
        }

        private void lowerRadiusTextBox_Enter(object sender, System.EventArgs e)
        {
            diameterBak = this.lowerRadiusTextBox.Diameter;
        }

        private void lowerRadiusTextBox_Leave(object sender, System.EventArgs e)
        {
            this.raise_ParamChanged(this.lowerRadiusTextBox, e);
        }

        #endregion

        #region textBoxDepth event

        /// <summary>
        /// textBak is shared by the three length boxes and holds the text of the box most recently
        /// entered.
        /// </summary>
        private void textBoxDepth_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxDepth.Text;
		}

		private void textBoxDepth_Leave(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(this.textBoxDepth, e);
		}
		#endregion
        #region textBoxStraightOfUpper event

        /// <summary>
        /// Backing field for ArrBasePosition. It stays 0 until AcquireParameters or the setter
        /// assigns it.
        /// </summary>
        private int arrBasePosition;

        private void textBoxStraightOfUpper_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxStraightOfUpper.Text;
        }

        private void textBoxStraightOfUpper_Leave(object sender, System.EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxStraightOfUpper, e);
        }

        #endregion

        #region textBoxStraightOfLower event
        private void textBoxStraightOfLower_Enter(object sender, System.EventArgs e)
        {
            this.textBak = this.textBoxStraightOfLower.Text;
        }

        private void textBoxStraightOfLower_Leave(object sender, System.EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxStraightOfLower, e);
        }
        #endregion
    }
}
