/*
 * Defines a control that edits a bent rack part: width (W), height (H), inner radius, straight
 * length (St), a branch type and a cover type. OnInitializeCtrl fills the six value boxes from
 * named application value lists. GetSpotPartsParameters and SetSpotPartsParameters convert between
 * the boxes and a SettingsProvider keyed by fixed names. AcquireParameters and UpdateParameters
 * load and save the same fields in Application.Parameters, under keys that start with a
 * caller-given prefix. The type selection decides whether St is editable and which image suffix
 * GetImagePath returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	///  ElectricCtrlRackBend90 の概要の説明です。
	/// </summary>
	public class ElectricCtrlRackBend90 : ValleLia.Commands.Parts.SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// Type and Cover are select combos whose items are read back as ValueListItem; W, H,
        /// Radius and St are value combos read as doubles.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxCover;
        private ValleLia.Forms.Controls.ValueBox comboBoxType;
        private ValleLia.Forms.Controls.ValueBox comboBoxW;
        private ValleLia.Forms.Controls.ValueBox comboBoxH;
        private ValleLia.Forms.Controls.ValueBox comboBoxRadius;
        private ValleLia.Forms.Controls.ValueBox comboBoxSt;

        /// <summary>
        /// </summary>
        public ElectricCtrlRackBend90()
		{
			//この呼び出しは、Windows.Forms コード デザイナで必要です。
			this.InitializeComponent();
			// Runs after InitializeComponent so that the controls it created already exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary> 
		/// Dispose() が呼び出す場合は、割り当てられたすべてのアンマネージ メモリ解放します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block ensures base disposal still runs if releasing the designer
				// components throws.
				try
				{
					ClientDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path only the base class is disposed; the designer components
				// are left alone.
				base.Dispose(false);
			}
		}

		private void ClientDispose()
		{
			if (components != null)
			{
				components.Dispose();
			}
			// Keeps this instance reachable until this point; the same call closes most methods
			// below.
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private  void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectricCtrlRackBend90));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxCover = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxType = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxW = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxH = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxRadius = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxSt = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxCover);
            this.groupBox3.Controls.Add(this.comboBoxType);
            this.groupBox3.Controls.Add(this.comboBoxW);
            this.groupBox3.Controls.Add(this.comboBoxH);
            this.groupBox3.Controls.Add(this.comboBoxRadius);
            this.groupBox3.Controls.Add(this.comboBoxSt);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxCover
            //             
            resources.ApplyResources(this.comboBoxCover, "comboBoxCover");
            this.comboBoxCover.Name = "comboBoxCover";
            this.comboBoxCover.Style = ValleLia.Forms.Controls.ValueBoxStyle.SelectComboBox;
            // 
            // comboBoxType
            // 
            resources.ApplyResources(this.comboBoxType, "comboBoxType");
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Style = ValleLia.Forms.Controls.ValueBoxStyle.SelectComboBox;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.ValueComboBox;
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.ValueComboBox;
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            // 
            // comboBoxRadius
            // 
            resources.ApplyResources(this.comboBoxRadius, "comboBoxRadius");
            this.comboBoxRadius.Name = "comboBoxRadius";
            this.comboBoxRadius.Style = ValleLia.Forms.Controls.ValueBoxStyle.ValueComboBox;
            this.comboBoxRadius.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            this.comboBoxRadius.ValueEditEnd += new System.EventHandler(this.comboBoxRadius_ValueEditEnd);
            // 
            // comboBoxSt
            // 
            resources.ApplyResources(this.comboBoxSt, "comboBoxSt");
            this.comboBoxSt.Name = "comboBoxSt";
            this.comboBoxSt.Style = ValleLia.Forms.Controls.ValueBoxStyle.ValueComboBox;
            this.comboBoxSt.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
            // 
            // ElectricCtrlRackBend90
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Name = "ElectricCtrlRackBend90";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>Function </summary>
		public override void OnInitializeCtrl()
		{
			//--------------------------------------------------
			// W
			//--------------------------------------------------
			try
			{
				// Each list is looked up by name, and a missing (null) list is skipped. Any
				// exception is swallowed, which also skips the lists after the one that failed.
				string s;
				ValleLia.Tools.ValueList objValueList = null;

				s = "ElRack_W";
				objValueList = ValleLia.Application.ValueLists[s];
				if(objValueList != null)
				{
					// W, H and Radius take plain values from GetValueArray. Type, St and Cover
					// below take ToArray, so their items are the list entries that are later cast
					// to ValueListItem.
					this.comboBoxW.Items.AddRange(objValueList.GetValueArray());
				}
					

				//--------------------------------------------------
				// H
				//--------------------------------------------------

				s = "ElRack_H";
				objValueList = ValleLia.Application.ValueLists[s];
				
			if(objValueList != null)
				{
					this.comboBoxH.Items.AddRange(objValueList.GetValueArray());
				}

				s = "RackRadius";
				objValueList = ValleLia.Application.ValueLists[s];
				if(objValueList != null)
				{
					this.comboBoxRadius.Items.AddRange(objValueList.GetValueArray());
				}
				//--------------------------------------------------
				// Type
				//--------------------------------------------------
				s = "RackBendType";
				objValueList = ValleLia.Application.ValueLists[s];
				if(objValueList != null)
				{
					this.comboBoxType.Items.AddRange(objValueList.ToArray());
				}

				//--------------------------------------------------
				// St
				//--------------------------------------------------
				s = "RackStraightLength";
				objValueList = ValleLia.Application.ValueLists[s];
				if(objValueList != null)
				{
					this.comboBoxSt.Items.AddRange(objValueList.ToArray());
				}

				//--------------------------------------------------
				// Cover
				//--------------------------------------------------
				s = "RackCoverType";
				objValueList = ValleLia.Application.ValueLists[s];
				if(objValueList != null)
				{
					this.comboBoxCover.Items.AddRange(objValueList.ToArray());
				}

			}
			catch(Exception)
			{
			}
			GC.KeepAlive(this);
		}


		/// <summary>Function </summary>
		public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
		{
            // Builds the part's parameter set from the current box contents.
            ValleLia.Tools.SettingsProvider paramsSet = new ValleLia.Tools.SettingsProvider();

            double d1 = this.comboBoxH.ValueDouble;
            double d2 = this.comboBoxW.ValueDouble;

            string s;
            double TempVal;

            s = "H";
            TempVal = d1;
            // H and W are written as doubles converted with ToString. Radius and St below are
            // written as their raw text, and SetSpotPartsParameters reads all four back with
            // GetDouble.
            paramsSet.set_String(s, TempVal.ToString());

            s = "W";
            TempVal = d2;
            paramsSet.set_String(s, TempVal.ToString());

            s = "分岐形状";
            // A Type item must be selected, because SelectedIndex is used directly as the item
            // index.
            var objValueListItem = this.comboBoxType.Items[this.comboBoxType.SelectedIndex] as ValleLia.Tools.ValueListItem;
            paramsSet.set_String(s, objValueListItem.Value);

            s = "半径";
            paramsSet.set_String(s, this.comboBoxRadius.Text);

            s = "直部長さ";
            paramsSet.set_String(s, this.comboBoxSt.Text);

            s = "RackCoverType";
            // With no cover selected the key is left out, and SetSpotPartsParameters then falls
            // back to "None".
            if (this.comboBoxCover.SelectedIndex >= 0)
            {
                objValueListItem = this.comboBoxCover.Items[this.comboBoxCover.SelectedIndex] as ValleLia.Tools.ValueListItem;
                paramsSet.set_String(s, objValueListItem.Value);
            }

			GC.KeepAlive(this);
			return paramsSet;

        }

		/// <summary>Function </summary>
		public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
		{

			string s = "H";
			// Each default is the box's current value, so a missing key leaves that box unchanged.
			this.comboBoxH.ValueDouble = @params.GetDouble(s, this.comboBoxH.ValueDouble);

			s = "W";
			this.comboBoxW.ValueDouble = @params.GetDouble(s, this.comboBoxW.ValueDouble);

			s = "半径";
			this.comboBoxRadius.ValueDouble = @params.GetDouble(s, this.comboBoxRadius.ValueDouble);

			s = "直部長さ";
			this.comboBoxSt.ValueDouble = @params.GetDouble(s, this.comboBoxSt.ValueDouble);

			// Selects the first Type item whose Value equals the stored string. If nothing
			// matches, the previous selection stays.
			for(int i = 0; i < this.comboBoxType.Items.Count; i++)
			{
				ValleLia.Tools.ValueListItem objValueListItem = this.comboBoxType.Items[i] as ValleLia.Tools.ValueListItem;
				string Dmy = "";
				s = "分岐形状";


				if(objValueListItem.Value == @params.GetString(s, Dmy))
				{
					this.comboBoxType.SelectedIndex = i;
					break;
				}
			}
			// Called directly so that the St enabled state and the image are refreshed even when
			// the selection did not change.
			this.comboBoxType_SelectedIndexChanged(null,null);

				
			// The fallback "None" selects a cover item with that value, if one exists, when the
			// key is absent.
			for(int i = 0; i < this.comboBoxCover.Items.Count; i++)
			{
				ValleLia.Tools.ValueListItem objValueListItem = this.comboBoxCover.Items[i] as ValleLia.Tools.ValueListItem;
				string Dmy = "None";

				s = "RackCoverType";

				if(objValueListItem.Value == @params.GetString(s, Dmy))
				{
					this.comboBoxCover.SelectedIndex = i;
					break;
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>Function</summary>
        public override Math.Matrix GetDefaultMatrix()
        {
            Math.Matrix objMatrix = Math.Matrix.Identity;
            // The returned default orientation is the Z rotation built with 180.
            Math.Matrix objMatrix90 = Math.Matrix.RotationZ(180);
            GC.KeepAlive(this);
            return objMatrix90;

        }

        /// <summary>Create Part</summary>
        public override Databases.PartsItem GetPartsItem()
        {
            //-------------------------------------------------
            //  Get Size
            //-------------------------------------------------

            var prmSize = new List<double>();
            // The size is passed as [W, H], in that order, to the array overload of GetPartsItem.
            prmSize.Add(this.comboBoxW.ValueDouble);
            prmSize.Add(this.comboBoxH.ValueDouble);

            //-------------------------------------------------
            //  Get Part
            //-------------------------------------------------
            var partsItem = GetPartsItem(prmSize.ToArray());

            GC.KeepAlive(this);
            return partsItem;
        }

        /// <summary>Function </summary>
        public override void AcquireParameters(string prmKey)
		{
			string s = "W";
			// Keys are the prefix plus a field name, so prmKey "P" reads "PW" (default 400), "PH"
			// (70) and "PSt" (150).
			this.comboBoxW.ValueDouble = Application.Parameters.GetDouble(prmKey + s, 400);

			s = "H";
			this.comboBoxH.ValueDouble = Application.Parameters.GetDouble(prmKey + s, 70);
			
			s = "ElRackBendRadiusIn";
			// Radius uses the unprefixed key "ElRackBendRadiusIn" (default 300), so every prefix
			// shares one saved radius.
			this.comboBoxRadius.ValueDouble = Application.Parameters.GetDouble(s, 300);

			s = "St";
            this.comboBoxSt.ValueDouble = Application.Parameters.GetDouble(prmKey + s, 150);

            s = "Type";
            // Type and Cover are stored as indices, not values, so a restored selection depends on
            // the order of the value lists.
            this.comboBoxType.SelectedIndex = Application.Parameters.GetInt32(prmKey + s, 0);

            s = "Cover";
            this.comboBoxCover.SelectedIndex = Application.Parameters.GetInt32(prmKey + s, 0);

            this.comboBoxType_SelectedIndexChanged(null, null);
        }

        /// <summary>Function </summary>
        public override void UpdateParameters(string prmKey)
		{
			string s;

			s = "W";
			// Writes to the same keys that AcquireParameters reads.
			Application.Parameters.set_Double(prmKey + s, this.comboBoxW.ValueDouble);

            s = "H";
            Application.Parameters.set_Double(prmKey + s, this.comboBoxH.ValueDouble);

            s = "ElRackBendRadiusIn";
            // Shared unprefixed key; comboBoxRadius_ValueEditEnd also writes it.
            Application.Parameters.set_Double(s, this.comboBoxRadius.ValueDouble);

            s = "St";
            Application.Parameters.set_Double(prmKey + s, this.comboBoxSt.ValueDouble);

            s = "Type";
            Application.Parameters.set_Int32(prmKey + s, this.comboBoxType.SelectedIndex);

            s = "Cover";
            Application.Parameters.set_Int32(prmKey + s, this.comboBoxCover.SelectedIndex);

            GC.KeepAlive(this);

        }

        /// <summary>Function </summary>
        public override ValleLia.Tools.StringCollection IsValid()
		{
			// Returns the labels of invalid fields, and an empty collection means valid. W, H and
			// R must be greater than 0, while St may be 0. For example, St = 0 passes but R = 0
			// adds "R(内半径)".
			ValleLia.Tools.StringCollection col = new ValleLia.Tools.StringCollection();

			if( string.IsNullOrEmpty(this.comboBoxW.Text) ||  this.comboBoxW.ValueDouble <= 0)
			{
				col.Add("W(幅)");
			}

			if( string.IsNullOrEmpty(this.comboBoxH.Text) ||  this.comboBoxH.ValueDouble <= 0)
			{
				col.Add("H(厚み)");
			}

			if( string.IsNullOrEmpty(this.comboBoxRadius.Text) || this.comboBoxRadius.ValueDouble <=0)
			{
				col.Add("R(内半径)");
			}


			if( string.IsNullOrEmpty(this.comboBoxSt.Text) || this.comboBoxSt.ValueDouble < 0)
			{
				col.Add("S(直部長さ)");
			}

			GC.KeepAlive(this);
			return col;

		}

		/// <summary>Function</summary>
		public override string GetImagePath()
		{
			// With no type selected there is no image path.
			if(-1 == this.comboBoxType.SelectedIndex)
			{
				GC.KeepAlive(this);
				return null;
			}


			ValleLia.Tools.ValueListItem item = this.comboBoxType.Items[this.comboBoxType.SelectedIndex] as ValleLia.Tools.ValueListItem;
			// Appends the selected type's value to the base path: a base "x" with value "v" gives
			// "x.v".
			string s = base.GetImagePath() + "." + item.Value;

			GC.KeepAlive(this);
			return s;
		}

        #region IMoveFocusByEnterKey メンバ
        /// <summary>
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through W, H, Radius and St, all in group 0. The Type and Cover
            // selectors are not in this chain.
            list.Add(this.comboBoxW              , 0);
            list.Add(this.comboBoxH              , 0);
            list.Add(this.comboBoxRadius         , 0);
            list.Add(this.comboBoxSt             , 0);
            GC.KeepAlive(this);
        }
        #endregion

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 disables St. Every other index, including -1, enables it.
            if(this.comboBoxType.SelectedIndex == 1)
            {
                this.comboBoxSt.Enabled = false;
            }
            else
            {
                this.comboBoxSt.Enabled = true;
            }
            // Notifies listeners, because GetImagePath depends on the selected type.
            this.raise_ImageChanged(this, null);

        }

        private void comboBoxRadius_ValueEditEnd(object sender, EventArgs e)
        {
            // The radius is saved to the shared key only when the whole form is valid, so an
            // invalid W, H or St also blocks saving.
            ValleLia.Tools.StringCollection col = this.IsValid();

            if (col.Count > 0)
            {
                GC.KeepAlive(this);
                return;
            }
            string s;

            s = "ElRackBendRadiusIn";
            Application.Parameters.set_Double(s, this.comboBoxRadius.ValueDouble);
            GC.KeepAlive(this);
        }
    }
}
