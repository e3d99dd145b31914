namespace ValleLia.Commands
{
    using Application = ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class SpotPartsRotateControlPlane : ValleLia.Commands.SpotPartsRotateControl
    {
        // Events
        public event ButtonClickAngleEventHandler ButtonClickAngle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.ButtonClickAngleEvent = (ButtonClickAngleEventHandler)Delegate.Combine(this.ButtonClickAngleEvent, value);
                GC.KeepAlive(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.ButtonClickAngleEvent = (ButtonClickAngleEventHandler)Delegate.Remove(this.ButtonClickAngleEvent, value);
                GC.KeepAlive(this);
            }
        }

        // Fields
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngle;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.FlatButton buttonRotateL;
        private ValleLia.Forms.Controls.FlatButton buttonRotateR;
        private ValleLia.Forms.Controls.FlatButton flatButtonReset;
        private ValleLia.Forms.Controls.FlatButton buttonRevX;
        private ValleLia.Forms.Controls.FlatButton buttonRevY;
        private GroupBox groupBox2;
        private FlatButton flatButtonReset2;
        private FlatButton RotateByLineButton;
        private IContainer components;
        private SpotPartsRotateControlPlane.ButtonClickAngleEventHandler ButtonClickAngleEvent;

        // Methods
        public SpotPartsRotateControlPlane()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.comboBoxAngle.Items.Add("5");
                this.comboBoxAngle.Items.Add("10");
                this.comboBoxAngle.Items.Add("22.5");
                this.comboBoxAngle.Items.Add("45");
                this.comboBoxAngle.Items.Add("90");
                this.comboBoxAngle.Items.Add("180");
                this.buttonRotateL.Image = Application.OtherImages["RotateZ3"];
                this.buttonRotateR.Image = Application.OtherImages["RotateZ2"];
                this.buttonRevX.Image = Application.OtherImages["ReverseX"];
                this.buttonRevY.Image = Application.OtherImages["ReverseY"];
                this.InitPanel(false, true);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
        	IContainer components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsRotateControlPlane));
			this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.RotateByLineButton = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonReset = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotateL = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotateR = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRevX = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRevY = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.flatButtonReset2 = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxAngle
			// 
			resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
			this.comboBoxAngle.MaxLength = 23;
			this.comboBoxAngle.Name = "comboBoxAngle";
			this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
			this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.RotateByLineButton);
			this.groupBox1.Controls.Add(this.flatButtonReset);
			this.groupBox1.Controls.Add(this.buttonRotateL);
			this.groupBox1.Controls.Add(this.buttonRotateR);
			this.groupBox1.Controls.Add(this.comboBoxAngle);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// RotateByLineButton
			// 
			resources.ApplyResources(this.RotateByLineButton, "RotateByLineButton");
			this.RotateByLineButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.RotateByLineButton.FlatStyle = false;
			this.RotateByLineButton.Name = "RotateByLineButton";
			this.RotateByLineButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.ButtonClick += new System.EventHandler(this.RotateByLineButton_ButtonClick);
			// 
			// flatButtonReset
			// 
			resources.ApplyResources(this.flatButtonReset, "flatButtonReset");
			this.flatButtonReset.FlatStyle = false;
			this.flatButtonReset.Name = "flatButtonReset";
			this.flatButtonReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset.ButtonClick += new System.EventHandler(this.flatButtonReset_ButtonClick);
			// 
			// buttonRotateL
			// 
			resources.ApplyResources(this.buttonRotateL, "buttonRotateL");
			this.buttonRotateL.FlatStyle = false;
			this.buttonRotateL.Name = "buttonRotateL";
			this.buttonRotateL.ShowImage = true;
			this.buttonRotateL.ShowText = false;
			this.buttonRotateL.ButtonClick += new System.EventHandler(this.buttonRotateL_Click);
			// 
			// buttonRotateR
			// 
			resources.ApplyResources(this.buttonRotateR, "buttonRotateR");
			this.buttonRotateR.FlatStyle = false;
			this.buttonRotateR.Name = "buttonRotateR";
			this.buttonRotateR.ShowImage = true;
			this.buttonRotateR.ShowText = false;
			this.buttonRotateR.ButtonClick += new System.EventHandler(this.buttonRotateR_Click);
			// 
			// buttonRevX
			// 
			resources.ApplyResources(this.buttonRevX, "buttonRevX");
			this.buttonRevX.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonRevX.FlatStyle = false;
			this.buttonRevX.Name = "buttonRevX";
			this.buttonRevX.ShowImage = true;
			this.buttonRevX.ShowText = false;
			this.buttonRevX.ButtonClick += new System.EventHandler(this.buttonRevX_ButtonClick);
			// 
			// buttonRevY
			// 
			resources.ApplyResources(this.buttonRevY, "buttonRevY");
			this.buttonRevY.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.buttonRevY.FlatStyle = false;
			this.buttonRevY.Name = "buttonRevY";
			this.buttonRevY.ShowImage = true;
			this.buttonRevY.ShowText = false;
			this.buttonRevY.ButtonClick += new System.EventHandler(this.buttonRevY_ButtonClick);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.buttonRevX);
			this.groupBox2.Controls.Add(this.buttonRevY);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// flatButtonReset2
			// 
			resources.ApplyResources(this.flatButtonReset2, "flatButtonReset2");
			this.flatButtonReset2.FlatStyle = false;
			this.flatButtonReset2.Name = "flatButtonReset2";
			this.flatButtonReset2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset2.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonReset2.ButtonClick += new System.EventHandler(this.flatButtonReset2_ButtonClick);
			// 
			// SpotPartsRotateControlPlane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.flatButtonReset2);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "SpotPartsRotateControlPlane";
			this.Load += new System.EventHandler(this.SpotPartsRotateControlPlane_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		
        public override int PanelType
        {
            get
            {
                return 2;
            }
        }

        // Methods
        public void InitPanel(bool enabledXReverse, bool enabledRotateByLine)
        {
            this.RotateByLineButton.Visible = enabledRotateByLine;
            if (!enabledRotateByLine)
            {
                int height = this.groupBox1.Height - this.RotateByLineButton.Height;
                this.groupBox1.Height = height;
                this.groupBox2.Top = this.groupBox1.Bottom;
                this.flatButtonReset2.Top = this.groupBox2.Bottom;
            }
            this.groupBox2.Visible = enabledXReverse;
            this.flatButtonReset.Visible = !enabledXReverse;
            if (enabledXReverse)
            {
                this.Height = Application.DpiHelper.ToDevice(0xbb);
            }
            else
            {
                this.Height = Application.DpiHelper.ToDevice(0x68);
            }
            if (!enabledRotateByLine)
            {
                int buttonHeight = this.RotateByLineButton.Height;
                this.Height -= buttonHeight;
            }
            GC.KeepAlive(this);
        }

        public override void SetMatrix(Point vector, Point normal, Matrix matrix, bool spotX, bool spotY, bool spotZ)
        {
            this.isSpotX = spotX;
            this.isSpotY = spotY;
            this.isSpotZ = spotZ;
            this.SetMatrix(vector, normal, matrix);
        }

        public override void SetMatrix(Point vector, Point normal, Matrix matrix)
        {
            base.planeMatrix = matrix;
            Matrix identity = Matrix.Identity;
            base.fromPlane = identity;
            GC.KeepAlive(this);
        }

        public void buttonRotateL_Click(object sender, EventArgs e)
        {
            double stepAngle = this.comboBoxAngle.ValueDouble;
            if (this.isSpotX || this.isSpotY)
            {
                stepAngle = 180.0;
            }
            double angle = -stepAngle;
            Matrix matrix2 = Matrix.RotationZ(angle) * base.planeMatrix;
            base.planeMatrix = matrix2;
            this.raise_ButtonClickEvent(this, null);
            this.raise_ButtonClickAngle(angle);
        }

        public void buttonRotateR_Click(object sender, EventArgs e)
        {
            double angle = this.comboBoxAngle.ValueDouble;
            if (this.isSpotX || this.isSpotY)
            {
                angle = 180.0;
            }
            Matrix matrix2 = Matrix.RotationZ(angle) * base.planeMatrix;
            base.planeMatrix = matrix2;
            this.raise_ButtonClickEvent(this, null);
            this.raise_ButtonClickAngle(angle);
        }

        public void SpotPartsRotateControlPlane_Load(object sender, EventArgs e)
        {
            string str;
            if (!string.IsNullOrEmpty(base.ParameterSubKey))
            {
                double pitchDefault = base.PitchDefault;
                str = base.ParameterSubKey;
                this.comboBoxAngle.ValueDouble = Application.Parameters.GetDouble("Cmd.SpotPartsRotateControlPlane." + str, pitchDefault);
            }
            else
            {
                double pitchDefault = base.PitchDefault;
                str = "Cmd.SpotPartsRotateControlPlane.Angle";
                this.comboBoxAngle.ValueDouble = Application.Parameters.GetDouble(str, pitchDefault);
            }
            GC.KeepAlive(this);
        }

        public void comboBoxAngle_TextChanged(object sender, EventArgs e)
        {
            string str;
            if (!string.IsNullOrEmpty(base.ParameterSubKey))
            {
                ValleLia.Forms.Controls.ComboBoxWithHeadline box = this.comboBoxAngle;
                str = base.ParameterSubKey;
                Application.Parameters.set_Double("Cmd.SpotPartsRotateControlPlane." + str, box.ValueDouble);
            }
            else
            {
                ValleLia.Forms.Controls.ComboBoxWithHeadline box2 = this.comboBoxAngle;
                str = "Cmd.SpotPartsRotateControlPlane.Angle";
                Application.Parameters.set_Double(str, box2.ValueDouble);
            }
            GC.KeepAlive(this);
        }

        public void flatButtonReset_ButtonClick(object sender, EventArgs e)
        {
            Matrix identity = Matrix.Identity;
            base.planeMatrix = identity;
            if (base.ExistResetEvent)
            {
                this.raise_ButtonResetClickEvent(this, null);
            }
            else
            {
                this.raise_ButtonClickEvent(this, null);
            }
        }

        protected void raise_ButtonClickAngle(double value0)
        {
            ButtonClickAngleEventHandler buttonClickAngleEvent = this.ButtonClickAngleEvent;
            if (buttonClickAngleEvent != null)
            {
                buttonClickAngleEvent(value0);
            }
        }

        public void flatButtonReset2_ButtonClick(object sender, EventArgs e)
        {
            Matrix identity = Matrix.Identity;
            base.planeMatrix = identity;
            base.isXReverse = false;
            this.raise_ButtonClickEvent(this, null);
        }

        public void buttonRevX_ButtonClick(object sender, EventArgs e)
        {
            Matrix reverseMatrix;
            Point yVector;
            int newXReverse = !base.isXReverse ? 1 : 0;
            base.isXReverse = newXReverse != 0;
            ValleLia.Databases.PartsAlignmentInfo info = new ValleLia.Databases.PartsAlignmentInfo();
            info.Vector = Point.XVector * base.planeMatrix;
            info.Normal = Point.ZVector * base.planeMatrix;
            yVector = info.YVector;
            reverseMatrix = info.GetReverseMatrix(yVector, info.Normal, true, false, false) * base.planeMatrix;
            base.planeMatrix = reverseMatrix;
            this.raise_ButtonClickEvent(this, null);
        }

        public void buttonRevY_ButtonClick(object sender, EventArgs e)
        {
            Matrix reverseMatrix;
            Point yVector;
            int newXReverse = !base.isXReverse ? 1 : 0;
            base.isXReverse = newXReverse != 0;
            ValleLia.Databases.PartsAlignmentInfo info = new ValleLia.Databases.PartsAlignmentInfo();
            info.Vector = Point.XVector * base.planeMatrix;
            info.Normal = Point.ZVector * base.planeMatrix;
            yVector = info.YVector;
            reverseMatrix = info.GetReverseMatrix(yVector, info.Normal, false, true, false) * base.planeMatrix;
            base.planeMatrix = reverseMatrix;
            this.raise_ButtonClickEvent(this, null);
        }

        public void RotateByLineButton_ButtonClick(object sender, EventArgs e)
        {
            this.raise_ButtonRotateByLineClickEvent(this, null);
            if (this.ParentForm != null)
            {
                this.ParentForm.Close();
            }
            GC.KeepAlive(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        
        // Nested Types
        public delegate void ButtonClickAngleEventHandler(double angle);
    }
}
