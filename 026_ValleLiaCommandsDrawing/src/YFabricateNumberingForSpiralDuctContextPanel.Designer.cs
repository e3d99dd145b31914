namespace ValleLia.Commands.Drawing
{
	partial class YFabricateNumberingForSpiralDuctContextPanel
	{
		/// -------------------------------------------------------------------------------
		///  <summary>
		///    使用されているすべてのリソースをクリーンアップします。
		///  </summary>
		/// 
		///  <param name="disposing">
		///    マネージリソースを破棄する場合は true。
		///    アンマネージリソースだけを破棄する場合は false。
		///  </param>
		/// -------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// -------------------------------------------------------------------------------
		///  <summary>
		///    デザイナ サポートに必要なメソッドです。このメソッドの内容を
		///    コード エディタで変更しないでください。
		///  </summary>
		/// -------------------------------------------------------------------------------
		private void InitializeComponent()
		{
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingForSpiralDuctContextPanel));
        	this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
        	this.buttonPlus = new ValleLia.Forms.Controls.FlatButton();
        	this.radioButtonAll = new System.Windows.Forms.RadioButton();
        	this.checkBoxOverlap = new System.Windows.Forms.CheckBox();
        	this.valueBoxSystematicName = new ValleLia.Forms.Controls.ValueBox();
        	this.radioButtonArea = new System.Windows.Forms.RadioButton();
        	this.radioButtonOne = new System.Windows.Forms.RadioButton();
        	this.buttonMinus = new ValleLia.Forms.Controls.FlatButton();
        	this.checkBoxSelectDividePoint = new System.Windows.Forms.CheckBox();
        	this.valueBoxSubCode = new ValleLia.Forms.Controls.ValueBox();
        	this.buttonNumberMinus = new ValleLia.Forms.Controls.FlatButton();
        	this.buttonNumberPlus = new ValleLia.Forms.Controls.FlatButton();
        	this.buttonSubCodeMinus = new ValleLia.Forms.Controls.FlatButton();
        	this.buttonSubCodePlus = new ValleLia.Forms.Controls.FlatButton();
        	this.valueBoxNumber = new ValleLia.Forms.Controls.ValueBox();
        	this.SuspendLayout();
        	// 
        	// checkBoxOverWrite
        	// 
        	resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
        	this.checkBoxOverWrite.Name = "checkBoxOverWrite";
        	this.checkBoxOverWrite.CheckedChanged += new System.EventHandler(this.CheckBoxOverWrite_CheckedChanged);
        	// 
        	// buttonPlus
        	// 
        	resources.ApplyResources(this.buttonPlus, "buttonPlus");
        	this.buttonPlus.FlatStyle = false;
        	this.buttonPlus.Name = "buttonPlus";
        	this.buttonPlus.ButtonClick += new System.EventHandler(this.ButtonPlus_Click);
        	// 
        	// radioButtonAll
        	// 
        	resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
        	this.radioButtonAll.Name = "radioButtonAll";
        	this.radioButtonAll.TabStop = true;
        	this.radioButtonAll.UseVisualStyleBackColor = true;
        	this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
        	// 
        	// checkBoxOverlap
        	// 
        	resources.ApplyResources(this.checkBoxOverlap, "checkBoxOverlap");
        	this.checkBoxOverlap.Name = "checkBoxOverlap";
        	this.checkBoxOverlap.CheckedChanged += new System.EventHandler(this.CheckBoxOverlap_CheckedChanged);
        	// 
        	// valueBoxSystematicName
        	// 
        	resources.ApplyResources(this.valueBoxSystematicName, "valueBoxSystematicName");
        	this.valueBoxSystematicName.Name = "valueBoxSystematicName";
        	this.valueBoxSystematicName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
        	this.valueBoxSystematicName.ValueChanged += new System.EventHandler(this.ValueBoxSystematicName_ValueChanged);
        	// 
        	// radioButtonArea
        	// 
        	resources.ApplyResources(this.radioButtonArea, "radioButtonArea");
        	this.radioButtonArea.Name = "radioButtonArea";
        	this.radioButtonArea.TabStop = true;
        	this.radioButtonArea.UseVisualStyleBackColor = true;
        	this.radioButtonArea.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
        	// 
        	// radioButtonOne
        	// 
        	resources.ApplyResources(this.radioButtonOne, "radioButtonOne");
        	this.radioButtonOne.Name = "radioButtonOne";
        	this.radioButtonOne.TabStop = true;
        	this.radioButtonOne.UseVisualStyleBackColor = true;
        	this.radioButtonOne.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
        	// 
        	// buttonMinus
        	// 
        	resources.ApplyResources(this.buttonMinus, "buttonMinus");
        	this.buttonMinus.FlatStyle = false;
        	this.buttonMinus.Name = "buttonMinus";
        	this.buttonMinus.ButtonClick += new System.EventHandler(this.ButtonMinus_Click);
        	// 
        	// checkBoxSelectDividePoint
        	// 
        	resources.ApplyResources(this.checkBoxSelectDividePoint, "checkBoxSelectDividePoint");
        	this.checkBoxSelectDividePoint.Name = "checkBoxSelectDividePoint";
        	this.checkBoxSelectDividePoint.CheckedChanged += new System.EventHandler(this.CheckBoxSelectDividePoint_CheckedChanged);
        	// 
        	// valueBoxSubCode
        	// 
        	resources.ApplyResources(this.valueBoxSubCode, "valueBoxSubCode");
        	this.valueBoxSubCode.Name = "valueBoxSubCode";
        	this.valueBoxSubCode.ValueChanged += new System.EventHandler(this.ValueBoxSubCode_ValueChanged);
        	// 
        	// buttonNumberMinus
        	// 
        	resources.ApplyResources(this.buttonNumberMinus, "buttonNumberMinus");
        	this.buttonNumberMinus.FlatStyle = false;
        	this.buttonNumberMinus.Name = "buttonNumberMinus";
        	this.buttonNumberMinus.ButtonClick += new System.EventHandler(this.ButtonNumberMinus_Click);
        	// 
        	// buttonNumberPlus
        	// 
        	resources.ApplyResources(this.buttonNumberPlus, "buttonNumberPlus");
        	this.buttonNumberPlus.FlatStyle = false;
        	this.buttonNumberPlus.Name = "buttonNumberPlus";
        	this.buttonNumberPlus.ButtonClick += new System.EventHandler(this.ButtonNumberPlus_Click);
        	// 
        	// buttonSubCodeMinus
        	// 
        	resources.ApplyResources(this.buttonSubCodeMinus, "buttonSubCodeMinus");
        	this.buttonSubCodeMinus.FlatStyle = false;
        	this.buttonSubCodeMinus.Name = "buttonSubCodeMinus";
        	this.buttonSubCodeMinus.ButtonClick += new System.EventHandler(this.ButtonSubCodeMinus_Click);
        	// 
        	// buttonSubCodePlus
        	// 
        	resources.ApplyResources(this.buttonSubCodePlus, "buttonSubCodePlus");
        	this.buttonSubCodePlus.FlatStyle = false;
        	this.buttonSubCodePlus.Name = "buttonSubCodePlus";
        	this.buttonSubCodePlus.ButtonClick += new System.EventHandler(this.ButtonSubCodePlus_Click);
        	// 
        	// valueBoxNumber
        	// 
        	resources.ApplyResources(this.valueBoxNumber, "valueBoxNumber");
        	this.valueBoxNumber.Name = "valueBoxNumber";
        	this.valueBoxNumber.UpDownMinimum = 1;
        	this.valueBoxNumber.ValueType = ValleLia.Forms.Controls.ValueType.Int16;
        	this.valueBoxNumber.ValueEditEnd += new System.EventHandler(this.ValueBoxNumber_ValueEditEnd);
        	// 
        	// YFabricateNumberingForSpiralDuctContextPanel
        	// 
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.Controls.Add(this.buttonNumberMinus);
        	this.Controls.Add(this.buttonNumberPlus);
        	this.Controls.Add(this.buttonSubCodeMinus);
        	this.Controls.Add(this.buttonSubCodePlus);
        	this.Controls.Add(this.valueBoxNumber);
        	this.Controls.Add(this.valueBoxSubCode);
        	this.Controls.Add(this.checkBoxSelectDividePoint);
        	this.Controls.Add(this.buttonMinus);
        	this.Controls.Add(this.buttonPlus);
        	this.Controls.Add(this.checkBoxOverWrite);
        	this.Controls.Add(this.radioButtonAll);
        	this.Controls.Add(this.checkBoxOverlap);
        	this.Controls.Add(this.valueBoxSystematicName);
        	this.Controls.Add(this.radioButtonArea);
        	this.Controls.Add(this.radioButtonOne);
        	this.Name = "YFabricateNumberingForSpiralDuctContextPanel";
        	this.ResumeLayout(false);
        	this.PerformLayout();
		}
		#endregion
	}
}
