/*****************************************************************************/
/// <summary>
/// 傾斜コントロールクラス
/// </summary>
	using System;
	using System.Windows.Forms;
	using ValleLia.Databases;

	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Drawing;
	using static ValleLia.Application;
	using ValleLia.Tools;
	using Label = System.Windows.Forms.Label;

	namespace ValleLia.Commands
	{
    /// <summary>
    /// A Windows Forms control that lets the user rotate, flip and scale a part by editing the
    /// inherited planeMatrix, then raising the inherited click event so listeners can read the
    /// result. The SetMatrix overloads seed planeMatrix, fromPlane and the spot, flip and scale
    /// flags. Each rotation button multiplies a rotation about X, Y or Z onto planeMatrix, using
    /// the angle from comboBoxAngle. The second tab holds the flip and scale controls. The angle
    /// and text-lock choices are stored in Application.Parameters under keys that Load reads and
    /// the change handlers write.
    /// </summary>
    public class SpotPartsRotateControlAxis : SpotPartsRotateControl
    {
      private ComboBoxWithHeadline comboBoxAngle;
      private FlatButton buttonAxisT;
      private FlatButton buttonRotateL;
      private FlatButton buttonRotateR;
      private FlatButton buttonAxisL;
      private FlatButton buttonAxisB;
      private FlatButton buttonAxisR;
      private FlatButton buttonRotateL1;
      private FlatButton flatButtonReset;
      private FlatButton buttonRotateR1;
      private TabControl tabControl1;
      private TabPage tabPage1;
      private Label labelAngle;
      private TabPage tabPage2;
      private FlatButton buttonRevX;
      private FlatButton buttonRevY;
      private ComboBoxWithHeadline comboBoxScale;
      private System.Windows.Forms.PictureBox pictureBox2;
      private FlatButton flatButtonReset2;
      private System.Windows.Forms.CheckBox checkBoxScale;
      private System.Windows.Forms.CheckBox textLockcheckBox;
      private FlatButton RotateByLineButton;
      private System.ComponentModel.Container components = null;
      private bool enableScale = false;

      /// <summary>
      /// isMachineCategory keeps the flip/scale tab, isTextLock keeps the text-lock checkbox, and
      /// isAxis enables the four X/Y axis buttons. When isAxis is false, only the Z rotation
      /// buttons stay usable.
      /// </summary>
      public SpotPartsRotateControlAxis(bool isMachineCategory, bool isTextLock , bool isAxis) : base()
      {
        //
        // Windows フォーム デザイナ サポートに必要です。
        //
        InitializeComponent();

        Application.DpiHelper.SetupDefaultFont(this);

        // These are presets only; the combo is a numeric decimal box, so other angles can be typed
        // in.
        comboBoxAngle.Items.Add("5");
        comboBoxAngle.Items.Add("10");
        comboBoxAngle.Items.Add("22.5");
        comboBoxAngle.Items.Add("45");
        comboBoxAngle.Items.Add("90") ;
        comboBoxAngle.Items.Add("180");

        // If the "Scale" value list is missing, the scale combo has no presets but still accepts
        // typed values.
        ValueList vl = Application.ValueLists["Scale"];
        if ( vl != null )
        {
          comboBoxScale.Items.AddRange(vl.GetValueArray());
        }

        //画像

        //部品回転
        buttonRotateL.Image = Application.OtherImages["RotateZ0"];
        buttonRotateR.Image = Application.OtherImages["RotateZ1"];
        // The extra L1/R1 buttons get their own images but share the handlers of buttonRotateL and
        // buttonRotateR, so they rotate by the same angle in the same direction.
        buttonRotateL1.Image = Application.OtherImages["RotateZ3"];
        buttonRotateR1.Image = Application.OtherImages["RotateZ2"];
        //軸周りに回転
        buttonAxisT.Image = Application.OtherImages["RotateX0"];
        buttonAxisB.Image = Application.OtherImages["RotateX1"];
        buttonAxisL.Image = Application.OtherImages["RotateY0"];
        buttonAxisR.Image = Application.OtherImages["RotateY1"];
        //裏返し
        buttonRevX.Image = Application.OtherImages["ReverseX"];
        buttonRevY.Image = Application.OtherImages["ReverseY"];

        if ( isMachineCategory == false )
        {
          // Removing the page only hides it; its controls still exist, so SetValue and the scale
          // fields keep working.
          tabControl1.Controls.Remove(tabPage2);
        }

        if(isTextLock == false)
        {
          textLockcheckBox.Visible = false;
          // The tab control and the whole control both shrink by 22 pixels, so no gap is left
          // where the checkbox was; for example, a height of 200 becomes 178.
          int v =tabControl1.Height - 22;
          tabControl1.Height =v;
          this.Height = this.Height - 22;
        }

        buttonAxisT.Enabled = isAxis;
        buttonAxisB.Enabled = isAxis;
        buttonAxisL.Enabled = isAxis;
        buttonAxisR.Enabled = isAxis;

        // Syncs the scale checkbox and combo with the inherited isScale and scale values.
        SetValue();
      }

      /// <summary>
      /// 使用されているリソースに後処理を実行します。
      /// </summary>
      protected override void Dispose(bool disposing )
      {
        if(disposing) {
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsRotateControlAxis));
        this.buttonRotateL1 = new ValleLia.Forms.Controls.FlatButton();
        this.buttonRotateL = new ValleLia.Forms.Controls.FlatButton();
        this.flatButtonReset = new ValleLia.Forms.Controls.FlatButton();
        this.buttonRotateR1 = new ValleLia.Forms.Controls.FlatButton();
        this.buttonRotateR = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAxisL = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAxisB = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAxisR = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAxisT = new ValleLia.Forms.Controls.FlatButton();
        this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.RotateByLineButton = new ValleLia.Forms.Controls.FlatButton();
        this.textLockcheckBox = new System.Windows.Forms.CheckBox();
        this.labelAngle = new System.Windows.Forms.Label();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.checkBoxScale = new System.Windows.Forms.CheckBox();
        this.flatButtonReset2 = new ValleLia.Forms.Controls.FlatButton();
        this.comboBoxScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.pictureBox2 = new System.Windows.Forms.PictureBox();
        this.buttonRevX = new ValleLia.Forms.Controls.FlatButton();
        this.buttonRevY = new ValleLia.Forms.Controls.FlatButton();
        this.tabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.tabPage2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
        this.SuspendLayout();
        // 
        // buttonRotateL1
        // 
        resources.ApplyResources(this.buttonRotateL1, "buttonRotateL1");
        this.buttonRotateL1.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonRotateL1.FlatStyle = false;
        this.buttonRotateL1.Name = "buttonRotateL1";
        this.buttonRotateL1.ShowImage = true;
        this.buttonRotateL1.ShowText = false;
        this.buttonRotateL1.ButtonClick += new System.EventHandler(this.buttonRotateL_Click);
        // 
        // buttonRotateL
        // 
        resources.ApplyResources(this.buttonRotateL, "buttonRotateL");
        this.buttonRotateL.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonRotateL.FlatStyle = false;
        this.buttonRotateL.Name = "buttonRotateL";
        this.buttonRotateL.ShowImage = true;
        this.buttonRotateL.ShowText = false;
        this.buttonRotateL.ButtonClick += new System.EventHandler(this.buttonRotateL_Click);
        // 
        // flatButtonReset
        // 
        resources.ApplyResources(this.flatButtonReset, "flatButtonReset");
        this.flatButtonReset.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.flatButtonReset.FlatStyle = false;
        this.flatButtonReset.Name = "flatButtonReset";
        this.flatButtonReset.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonReset.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonReset.ButtonClick += new System.EventHandler(this.flatButtonReset_ButtonClick);
        // 
        // buttonRotateR1
        // 
        resources.ApplyResources(this.buttonRotateR1, "buttonRotateR1");
        this.buttonRotateR1.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonRotateR1.FlatStyle = false;
        this.buttonRotateR1.Name = "buttonRotateR1";
        this.buttonRotateR1.ShowImage = true;
        this.buttonRotateR1.ShowText = false;
        this.buttonRotateR1.ButtonClick += new System.EventHandler(this.buttonRotateR_Click);
        // 
        // buttonRotateR
        // 
        resources.ApplyResources(this.buttonRotateR, "buttonRotateR");
        this.buttonRotateR.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonRotateR.FlatStyle = false;
        this.buttonRotateR.Name = "buttonRotateR";
        this.buttonRotateR.ShowImage = true;
        this.buttonRotateR.ShowText = false;
        this.buttonRotateR.ButtonClick += new System.EventHandler(this.buttonRotateR_Click);
        // 
        // buttonAxisL
        // 
        resources.ApplyResources(this.buttonAxisL, "buttonAxisL");
        this.buttonAxisL.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonAxisL.FlatStyle = false;
        this.buttonAxisL.Name = "buttonAxisL";
        this.buttonAxisL.ShowImage = true;
        this.buttonAxisL.ShowText = false;
        this.buttonAxisL.ButtonClick += new System.EventHandler(this.buttonAxisL_Click);
        // 
        // buttonAxisB
        // 
        resources.ApplyResources(this.buttonAxisB, "buttonAxisB");
        this.buttonAxisB.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonAxisB.FlatStyle = false;
        this.buttonAxisB.Name = "buttonAxisB";
        this.buttonAxisB.ShowImage = true;
        this.buttonAxisB.ShowText = false;
        this.buttonAxisB.ButtonClick += new System.EventHandler(this.buttonAxisB_Click);
        // 
        // buttonAxisR
        // 
        resources.ApplyResources(this.buttonAxisR, "buttonAxisR");
        this.buttonAxisR.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonAxisR.FlatStyle = false;
        this.buttonAxisR.Name = "buttonAxisR";
        this.buttonAxisR.ShowImage = true;
        this.buttonAxisR.ShowText = false;
        this.buttonAxisR.ButtonClick += new System.EventHandler(this.buttonAxisR_Click);
        // 
        // buttonAxisT
        // 
        resources.ApplyResources(this.buttonAxisT, "buttonAxisT");
        this.buttonAxisT.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.buttonAxisT.FlatStyle = false;
        this.buttonAxisT.Name = "buttonAxisT";
        this.buttonAxisT.ShowImage = true;
        this.buttonAxisT.ShowText = false;
        this.buttonAxisT.ButtonClick += new System.EventHandler(this.buttonAxisT_Click);
        // 
        // comboBoxAngle
        // 
        resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
        this.comboBoxAngle.MaxLength = 23;
        this.comboBoxAngle.Name = "comboBoxAngle";
        this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.Numeric;
        this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
        this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
        // 
        // tabControl1
        // 
        resources.ApplyResources(this.tabControl1, "tabControl1");
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Name = "tabControl1";
        this.tabControl1.SelectedIndex = 0;
        // 
        // tabPage1
        // 
        resources.ApplyResources(this.tabPage1, "tabPage1");
        this.tabPage1.Controls.Add(this.RotateByLineButton);
        this.tabPage1.Controls.Add(this.textLockcheckBox);
        this.tabPage1.Controls.Add(this.labelAngle);
        this.tabPage1.Controls.Add(this.flatButtonReset);
        this.tabPage1.Controls.Add(this.buttonRotateL);
        this.tabPage1.Controls.Add(this.comboBoxAngle);
        this.tabPage1.Controls.Add(this.buttonRotateL1);
        this.tabPage1.Controls.Add(this.buttonRotateR);
        this.tabPage1.Controls.Add(this.buttonRotateR1);
        this.tabPage1.Controls.Add(this.buttonAxisB);
        this.tabPage1.Controls.Add(this.buttonAxisT);
        this.tabPage1.Controls.Add(this.buttonAxisR);
        this.tabPage1.Controls.Add(this.buttonAxisL);
        this.tabPage1.Name = "tabPage1";
        this.tabPage1.UseVisualStyleBackColor = true;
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
        // textLockcheckBox
        // 
        resources.ApplyResources(this.textLockcheckBox, "textLockcheckBox");
        this.textLockcheckBox.Name = "textLockcheckBox";
        this.textLockcheckBox.UseVisualStyleBackColor = true;
        this.textLockcheckBox.CheckedChanged += new System.EventHandler(this.textLockcheckBox_CheckedChanged);
        // 
        // labelAngle
        // 
        resources.ApplyResources(this.labelAngle, "labelAngle");
        this.labelAngle.Name = "labelAngle";
        // 
        // tabPage2
        // 
        resources.ApplyResources(this.tabPage2, "tabPage2");
        this.tabPage2.Controls.Add(this.checkBoxScale);
        this.tabPage2.Controls.Add(this.flatButtonReset2);
        this.tabPage2.Controls.Add(this.comboBoxScale);
        this.tabPage2.Controls.Add(this.pictureBox2);
        this.tabPage2.Controls.Add(this.buttonRevX);
        this.tabPage2.Controls.Add(this.buttonRevY);
        this.tabPage2.Name = "tabPage2";
        this.tabPage2.UseVisualStyleBackColor = true;
        // 
        // checkBoxScale
        // 
        resources.ApplyResources(this.checkBoxScale, "checkBoxScale");
        this.checkBoxScale.Name = "checkBoxScale";
        this.checkBoxScale.UseVisualStyleBackColor = true;
        this.checkBoxScale.CheckedChanged += new System.EventHandler(this.checkBoxScale_CheckedChanged);
        // 
        // flatButtonReset2
        // 
        resources.ApplyResources(this.flatButtonReset2, "flatButtonReset2");
        this.flatButtonReset2.BackColor = System.Drawing.SystemColors.ControlLightLight;
        this.flatButtonReset2.FlatStyle = false;
        this.flatButtonReset2.Name = "flatButtonReset2";
        this.flatButtonReset2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonReset2.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
        this.flatButtonReset2.ButtonClick += new System.EventHandler(this.flatButtonReset_ButtonClick);
        // 
        // comboBoxScale
        // 
        resources.ApplyResources(this.comboBoxScale, "comboBoxScale");
        this.comboBoxScale.MaxLength = 23;
        this.comboBoxScale.Name = "comboBoxScale";
        this.comboBoxScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.Numeric;
        this.comboBoxScale.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
        this.comboBoxScale.TextChanged += new System.EventHandler(this.comboBoxScale_TextChanged);
        // 
        // pictureBox2
        // 
        resources.ApplyResources(this.pictureBox2, "pictureBox2");
        this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pictureBox2.Name = "pictureBox2";
        this.pictureBox2.TabStop = false;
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
        // SpotPartsRotateControlAxis
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.tabControl1);
        this.Name = "SpotPartsRotateControlAxis";
        this.Load += new System.EventHandler(this.SpotPartsRotateControlAxis_Load);
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.tabPage1.PerformLayout();
        this.tabPage2.ResumeLayout(false);
        this.tabPage2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
        this.ResumeLayout(false);

      }
      #endregion

      /// <summary>
      /// コントロールの種類
      /// </summary>
      public override int PanelType
      {
        // Always 1; callers use this number to tell this panel kind apart.
        get { return 1; }
      }

      /// <summary>
      /// テキスト拘束
      /// </summary>
      public override bool TextLock
      {
        get
        {
          // Load restores Checked from the saved parameter even when the box is hidden, so this
          // visibility test keeps a hidden box from reporting a stored true.
          if ( textLockcheckBox.Visible == true )
          {
            return textLockcheckBox.Checked;
          }
          else
          {
            return false;
          }
        }
      }

      /// <summary>
      /// ローカル座標取得
      /// </summary>
      /// <param name="vector"></param>
      /// <param name="normal"></param>
      /// <param name="matrix"></param>
      /// <param name="isXRev"></param>
      /// <param name="isScl"></param>
      /// <param name="scl"></param>
      public override void SetMatrix(Point vector, Point normal, Matrix matrix, bool isXRev, bool isScl, double scl)
      {
        // Clearing all spot flags means every rotation button uses the combo angle instead of the
        // forced 180.
        isSpotX = false;
        isSpotY = false;
        isSpotZ = false;

        isXReverse = isXRev;
        isScale = isScl;
        scale = scl;

        // After the flip/scale state is stored, SetValue refreshes the scale controls from it.
        SetMatrix(vector, normal, matrix);

        SetValue();
      }

      /// <summary>
      /// SetMatrix
      /// </summary>
      public override void SetMatrix(Point vector, Point normal, Matrix matrix, bool spotX, bool spotY, bool spotZ)
      {
        // This overload resets flip and scale to their defaults but does not call SetValue, so the
        // scale controls change only on a later SetValue call.
        isSpotX = spotX;
        isSpotY = spotY;
        isSpotZ = spotZ;
        isXReverse = false;
        isScale = false;
        scale = 1.0;

        SetMatrix(vector, normal, matrix);
      }

      /// <summary>
      /// SetMatrix
      /// </summary>
      /// <param name="vector"></param>
      /// <param name="normal"></param>
      /// <param name="matrix"></param>
      public override void SetMatrix(Point vector, Point normal, Matrix matrix)
      {
        // A normal along a principal axis, such as (0,0,1), takes the first branch: planeMatrix is
        // built from ToPlane and matrix, and fromPlane keeps the inverse mapping. A tilted normal,
        // such as (1,1,0), uses matrix unchanged, with fromPlane set to identity.
        if (normal.IsParallel(Point.XVector) ||
          normal.IsParallel(Point.YVector) ||
          normal.IsParallel(Point.ZVector))
        {
          planeMatrix = Matrix.ToPlane(normal, vector) * matrix;
          fromPlane = Matrix.FromPlane(normal, vector);
        }
        else
        {
          planeMatrix = matrix;
          fromPlane = Matrix.Identity;
        }
      }

      /// <summary>
      /// 値設定
      /// </summary>
      void SetValue()
      {
        // Setting Checked fires checkBoxScale_CheckedChanged when the value changes, and that
        // handler also raises the click event.
        checkBoxScale.Checked = isScale;
        comboBoxScale.ValueDouble = scale;
        comboBoxScale.Enabled = checkBoxScale.Checked;
      }

      /// <summary>
      /// buttonAxisT_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonAxisT_Click(object sender, System.EventArgs e)
      {
        // Points are multiplied on the left of matrices (as in Point.XVector * planeMatrix), so a
        // rotation placed left of planeMatrix is applied first, in the part's own axes.
        double angle = comboBoxAngle.ValueDouble;

        // An axis button is forced to a 180 step whenever a spot flag for another axis is set; for
        // example, a combo value of 45 with isSpotY set gives a 180-degree X rotation.
        if (isSpotY == true || isSpotZ == true)
        {
          angle = 180;
        }

        // Top turns by a negative angle and bottom by a positive one, so the two buttons undo each
        // other.
        planeMatrix = Matrix.RotationX(-angle) * planeMatrix;

        // Listeners receive the event only after planeMatrix is updated, so they read the new
        // orientation.
        RaiseButtonClickEvent();
      }
      /// <summary>
      /// buttonAxisB_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonAxisB_Click(object sender, System.EventArgs e)
      {
        double angle = comboBoxAngle.ValueDouble;

        if (isSpotY == true || isSpotZ == true)
        {
          angle = 180;
        }

        planeMatrix = Matrix.RotationX(angle) * planeMatrix;

        RaiseButtonClickEvent();

      }

      /// <summary>
      /// buttonAxisL_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonAxisL_Click(object sender, System.EventArgs e)
      {
        double angle = comboBoxAngle.ValueDouble;

        // The Y rotation is forced to 180 when X or Z is spotted.
        if (isSpotX == true || isSpotZ == true)
        {
          angle = 180;
        }

        planeMatrix = Matrix.RotationY(-angle) * planeMatrix;

        RaiseButtonClickEvent();
      }

      /// <summary>
      /// buttonAxisR_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonAxisR_Click(object sender, System.EventArgs e)
      {
        double angle = comboBoxAngle.ValueDouble;

        if (isSpotX == true || isSpotZ == true)
        {
          angle = 180;
        }

        planeMatrix = Matrix.RotationY(angle) * planeMatrix;
        
        RaiseButtonClickEvent();

      }

      /// <summary>
      /// buttonRotateL_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonRotateL_Click(object sender, System.EventArgs e)
      {
        double angle = comboBoxAngle.ValueDouble;

        // The Z rotation is forced to 180 when X or Y is spotted.
        if (isSpotX == true || isSpotY == true)
        {
          angle = 180;
        }

        planeMatrix = Matrix.RotationZ(-angle) * planeMatrix;

        RaiseButtonClickEvent();

      }

      /// <summary>
      /// buttonRotateR_Click
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void buttonRotateR_Click(object sender, System.EventArgs e)
      {
        double angle = comboBoxAngle.ValueDouble;

        if (isSpotX == true || isSpotY == true)
        {
          angle = 180;
        }

        planeMatrix = Matrix.RotationZ(angle) * planeMatrix;
        
        RaiseButtonClickEvent();
      }

      /// <summary>
      /// SpotPartsRotateControlAxis_Load
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void SpotPartsRotateControlAxis_Load(object sender, EventArgs e)
      {
        // Defaults are 90 degrees and unlocked. These keys match the ones written in
        // comboBoxAngle_TextChanged and textLockcheckBox_CheckedChanged.
        string key = @"Cmd.SpotPartsRotateControlAxis.Angle";
        comboBoxAngle.ValueDouble = Application.Parameters.GetDouble(key, 90.0);

        key = @"Cmd.SpotPartsRotateControlAxis.textLock";
        textLockcheckBox.Checked = Application.Parameters.GetBoolean(key, false);
      }

      /// <summary>
      /// comboBoxAngle_TextChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void comboBoxAngle_TextChanged(object sender, EventArgs e)
      {
        string key = @"Cmd.SpotPartsRotateControlAxis.Angle";
        Application.Parameters.set_Double(key, comboBoxAngle.ValueDouble);
      }

      /// <summary>
      /// ボタンイベント処理
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonRevX_ButtonClick(object sender, EventArgs e)
      {
        // Both flip buttons toggle the same isXReverse flag; they differ only in which boolean
        // they pass to GetReverseMatrix.
        isXReverse = !isXReverse;

        PartsAlignmentInfo pa = new PartsAlignmentInfo();

        // The part's current local X and Z directions are found by mapping the unit vectors
        // through planeMatrix; the reverse matrix is built from these and then multiplied onto
        // planeMatrix.
        pa.Vector = Point.XVector * planeMatrix;
        pa.Normal = Point.ZVector * planeMatrix;

        Point YVector = pa.YVector;
        planeMatrix = pa.GetReverseMatrix(YVector, pa.Normal, true, false, false) * planeMatrix;

        RaiseButtonClickEvent();
      }

      /// <summary>
      /// ボタンイベント処理
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonRevY_ButtonClick(object sender, EventArgs e)
      {
        isXReverse = !isXReverse;

        PartsAlignmentInfo pa = new PartsAlignmentInfo();

        pa.Vector = Point.XVector * planeMatrix;
        pa.Normal = Point.ZVector * planeMatrix;

        Point YVector = pa.YVector;
        planeMatrix = pa.GetReverseMatrix(YVector, pa.Normal, false, true, false) * planeMatrix;

        RaiseButtonClickEvent();
      }

      /// <summary>
      /// comboBoxScale_TextChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void comboBoxScale_TextChanged(object sender, EventArgs e)
      {
        // The scale value is always stored, but isScale is not touched here, so it takes effect
        // only while checkBoxScale is checked.
        scale = comboBoxScale.ValueDouble;

        RaiseButtonClickEvent();
      }

      /// <summary>
      /// ボタンイベント処理
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void flatButtonReset_ButtonClick(object sender, EventArgs e)
      {
        // Both reset buttons share this handler. The scale value itself is kept; SetValue then
        // unchecks the box and disables the combo.
        planeMatrix = Matrix.Identity;
        isXReverse = false;
        isScale = false;

        // fromPlane is reset only when the text-lock checkbox is shown; otherwise the plane
        // mapping from SetMatrix is kept.
        if (textLockcheckBox.Visible == true)
        {
          fromPlane = Matrix.Identity;
        }

        SetValue();

        // When a reset listener exists it gets the dedicated reset event; otherwise the plain
        // click event is raised.
        if (ExistResetEvent == true)
        {
          RaiseButtonResetClickEvent();
        }
        else
        {
          RaiseButtonClickEvent();
        }
      }

      /// <summary>
      /// checkBoxScale_CheckedChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void checkBoxScale_CheckedChanged(object sender, EventArgs e)
      {
        isScale = checkBoxScale.Checked;

        comboBoxScale.Enabled = checkBoxScale.Checked;

        RaiseButtonClickEvent();
      }

      /// <summary>
      /// textLockcheckBox_CheckedChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void textLockcheckBox_CheckedChanged(object sender, EventArgs e)
      {
        // The choice is stored before listeners are notified, so the next Load restores it.
        string key = @"Cmd.SpotPartsRotateControlAxis.textLock";
        Application.Parameters.set_Boolean(key, textLockcheckBox.Checked);
        RaiseTextLockCheckedChangedEvent();
      }

      /// <summary>
      ///　線から回転ボタンイベント処理
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void RotateByLineButton_ButtonClick(object sender, EventArgs e)
      {
        // The event is raised before the hosting form closes, so listeners run while the form is
        // still open.
        RaiseButtonRotateByLineClickEvent();
        if (this.ParentForm != null)
        {
          this.ParentForm.Close();
        }
      }
    }
	}
