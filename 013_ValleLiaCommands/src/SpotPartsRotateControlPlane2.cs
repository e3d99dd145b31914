/*
 * Provides a two-tab rotate panel for a plane part that keeps its state in the inherited
 * planeMatrix. Each button click multiplies a rotation or mirror matrix onto planeMatrix from the
 * left and then raises a base-class event. The first tab rotates about Z by the angle in the combo
 * box; the second tab mirrors using defaultMatrix, which SetMatrix supplies. The chosen angle is
 * stored in application parameters on every edit and restored on Load, defaulting to 90.
 */
namespace ValleLia.Commands
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Application = ValleLia.Application;
	using System.Runtime.ExceptionServices;
	using System.Security;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities;
	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Shading;
	using ValleLia.Tools;

	/// <summary>
	/// このクラスはオブジェクトを回転するためのユーザーコントロールを実装します。
	/// </summary>
	public class SpotPartsRotateControlPlane2 : SpotPartsRotateControl
	{
		// 選択された角度
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAngle;
		// 左回転
		private ValleLia.Forms.Controls.FlatButton buttonRotateL;
		// 右回転
		private ValleLia.Forms.Controls.FlatButton buttonRotateR;
		private ValleLia.Forms.Controls.FlatButton flatButtonReset;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private ValleLia.Forms.Controls.FlatButton buttonRevX;
		private ValleLia.Forms.Controls.FlatButton buttonRevY;
		private ValleLia.Forms.Controls.FlatButton flatButtonReset2;
		private ValleLia.Forms.Controls.FlatButton RotateByLineButton;
		/// <summary>
		/// このメンバは、デザイナの変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool enableScale = false;
		// RevX，RevY が押された時に戻すマトリクス。
		private ValleLia.Math.Matrix defaultMatrix;

		/// <summary>
		/// このクラスのインスタンスを作成します。
		/// </summary>
		public SpotPartsRotateControlPlane2()
		{
			// If construction fails part way, the controls created so far are disposed before the
			// exception is rethrown.
			try
			{
				// このメソッドはデザイナによって必要です。
				InitializeComponent();
				// 角度を指定する項目を作る 
				comboBoxAngle.Items.Add("5");
				comboBoxAngle.Items.Add("10");
				comboBoxAngle.Items.Add("22.5");
				comboBoxAngle.Items.Add("45");
				comboBoxAngle.Items.Add("90");
				comboBoxAngle.Items.Add("180");
				// RotateZ3 左回転
				buttonRotateL.Image = Application.OtherImages["RotateZ3"];
				// RotateZ2 右回転
				buttonRotateR.Image = Application.OtherImages["RotateZ2"];
				// X 反転
				buttonRevX.Image = Application.OtherImages["ReverseX"];
				// Y 反転
				buttonRevY.Image = Application.OtherImages["ReverseY"];
				// デフォルトの回転機能。
				this.defaultMatrix = ValleLia.Math.Matrix.Identity;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true。</param>
		protected override void Dispose(bool disposing)
		{
			// Only the managed designer container is released on the disposing path; the finalizer
			// path must not touch other managed objects.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsRotateControlPlane2));
			this.buttonRotateL = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonReset = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotateR = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.RotateByLineButton = new ValleLia.Forms.Controls.FlatButton();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.flatButtonReset2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRevX = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRevY = new ValleLia.Forms.Controls.FlatButton();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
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
			// comboBoxAngle
			// 
			resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
			this.comboBoxAngle.MaxLength = 23;
			this.comboBoxAngle.Name = "comboBoxAngle";
			this.comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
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
			this.tabPage1.Controls.Add(this.flatButtonReset);
			this.tabPage1.Controls.Add(this.buttonRotateL);
			this.tabPage1.Controls.Add(this.comboBoxAngle);
			this.tabPage1.Controls.Add(this.buttonRotateR);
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
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.flatButtonReset2);
			this.tabPage2.Controls.Add(this.buttonRevX);
			this.tabPage2.Controls.Add(this.buttonRevY);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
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
			// SpotPartsRotateControlPlane2
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Name = "SpotPartsRotateControlPlane2";
			this.Load += new System.EventHandler(this.SpotPartsRotateControlPlane2_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// パネルタイプを返します。
		/// </summary>
		/// <returns>パネルタイプ。</returns>
		public override int PanelType
		{
			get
			{
				// 平面パート
				return 1;
			}
		}

		/// <summary>
		/// マトリクスを設定します。
		/// </summary>
		/// <param name="vector">独自座標系の XVector</param>
		/// <param name="normal">独自座標系の ZVector</param>
		/// <param name="defaultMatrix">デフォルトのマトリックス。</param>
		/// <param name="matrix">マトリクス。</param>
		/// <param name="isXRev">X 反転をする場合は true を設定する</param>
		public override void SetMatrix(ValleLia.Math.Point vector, ValleLia.Math.Point normal, ValleLia.Math.Matrix defaultMatrix, ValleLia.Math.Matrix matrix, bool isXRev)
		{
			// Resets all inherited flags and the scale so that no state from a previous part
			// carries over into this one.
			this.isSpotX = false;
			this.isSpotY = false;
			this.isSpotZ = false;
			this.isXReverse = isXRev;
			this.isScale = false;
			this.scale = 1.0;
			// Kept so the mirror buttons can rebuild the part's axes; the reset buttons do not
			// clear it.
			this.defaultMatrix = defaultMatrix;
			this.planeMatrix = matrix;
			// マトリクスを計算
			this.fromPlane = ValleLia.Math.Matrix.Identity;
		}

		/// <summary>
		/// X反転コントロールを削除します。
		/// </summary>
		public void RemoveReverse()
		{
			// Removes the tab holding both mirror buttons and the second reset button, so none of
			// them can be reached afterwards.
			this.tabControl1.Controls.Remove(this.tabPage2);
		}

		/// <summary>
		/// 左回転ボタンを押します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void buttonRotateL_Click(object sender, System.EventArgs e)
		{
			// 角度を計算
			double radian = this.comboBoxAngle.ValueDouble;
			// When either inherited spot flag is set, the combo value is ignored and the step is
			// fixed at 180.
			if (this.isSpotX || this.isSpotY)
			{
				// X & Y は 180度固定
				radian = 180.0;
			}
			// Z 軸を中心に左回転
			this.planeMatrix = ValleLia.Math.Matrix.RotationZ(-radian) * this.planeMatrix;
			// 回転イベントを発生
			this.raise_ButtonClickEvent(this, null);
		}

		/// <summary>
		/// 右回転ボタンを押します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void buttonRotateR_Click(object sender, System.EventArgs e)
		{
			// 角度を計算
			double radian = this.comboBoxAngle.ValueDouble;
			// Follows the same rule as the left button, but the sign is positive.
			if (this.isSpotX || this.isSpotY)
			{
				// X & Y は 180度固定
				radian = 180.0;
			}
			// Z 軸を中心に右回転
			this.planeMatrix = ValleLia.Math.Matrix.RotationZ(radian) * this.planeMatrix;
			// 回転イベントを発生
			this.raise_ButtonClickEvent(this, null);
		}

		/// <summary>
		/// ユーザーコントロールをロードします。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void SpotPartsRotateControlPlane2_Load(object sender, System.EventArgs e)
		{
			// This key is the same one that comboBoxAngle_TextChanged writes to, so the last angle
			// entered comes back when the control reloads.
			string keyword = "Cmd.SpotPartsRotateControlPlane2.Angle";
			this.comboBoxAngle.ValueDouble = Application.Parameters.GetDouble(keyword, 90.0);
		}

		/// <summary>
		/// コンボボックスのテキストが変更時、値を保存します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void comboBoxAngle_TextChanged(object sender, System.EventArgs e)
		{
			string registry;
			registry = "Cmd.SpotPartsRotateControlPlane2.Angle";
			// Saves on every text change, including partial input, so the stored value is whatever
			// ValueDouble yields at that moment.
			Application.Parameters.set_Double(registry, this.comboBoxAngle.ValueDouble);
		}

		/// <summary>
		/// X軸タイプの X 反転ボタンを押します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void buttonRevX_ButtonClick(object sender, System.EventArgs e)
		{
			// X 反転
			this.isXReverse = !this.isXReverse;
			// YZ 平面ミラー行列を取得
			PartsAlignmentInfo info;
			// Builds the part's current X axis and normal by passing the unit axes through
			// defaultMatrix and then planeMatrix, in that order.
			info = new PartsAlignmentInfo();
			info.Vector = ValleLia.Math.Point.XVector * this.defaultMatrix * this.planeMatrix;
			info.Normal = ValleLia.Math.Point.ZVector * this.defaultMatrix * this.planeMatrix;
			ValleLia.Math.Point yVector = info.YVector;
			// The flag pattern true,false,false chooses this button's mirror; the result is
			// left-multiplied onto planeMatrix, just as the rotations are.
			this.planeMatrix = info.GetReverseMatrix(yVector, info.Normal, true, false, false) * this.planeMatrix;
			// 回転イベントを発生
			this.raise_ButtonClickEvent(this, null);
		}

		/// <summary>
		/// Y軸タイプの X 反転ボタンを押します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void buttonRevY_ButtonClick(object sender, System.EventArgs e)
		{
			// X 反転
			this.isXReverse = !this.isXReverse;
			// ZX 平面ミラー行列を取得
			PartsAlignmentInfo info;
			// The axes are computed the same way as for buttonRevX; only the flags passed to
			// GetReverseMatrix differ.
			info = new PartsAlignmentInfo();
			info.Vector = ValleLia.Math.Point.XVector * this.defaultMatrix * this.planeMatrix;
			info.Normal = ValleLia.Math.Point.ZVector * this.defaultMatrix * this.planeMatrix;
			ValleLia.Math.Point yVector = info.YVector;
			// The pattern false,true,false chooses the other mirror; isXReverse was already
			// toggled above, so pressing twice restores the flag.
			this.planeMatrix = info.GetReverseMatrix(yVector, info.Normal, false, true, false) * this.planeMatrix;
			// 回転イベントを発生
			this.raise_ButtonClickEvent(this, null);
		}

		/// <summary>
		/// リセットボタンを押します。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void flatButtonReset_ButtonClick(object sender, System.EventArgs e)
		{
			// リセット
			this.planeMatrix = ValleLia.Math.Matrix.Identity;
			// X 反転
			this.isXReverse = false;
			// スケールを解除
			this.isScale = false;
			// [リセット]ボタンのイベントを呼び出し
			if (this.ExistResetEvent)
			{
				// Both reset buttons share this handler. When a reset listener exists, only that
				// event is raised; otherwise the ordinary click event is raised so listeners still
				// see the identity matrix.
				this.raise_ButtonResetClickEvent(this, null);
			}
			else
			{
				// [リセット]イベントがない場合は回転イベントを呼び出し。
				// 回転イベントを発生
				this.raise_ButtonClickEvent(this, null);
			}
		}

		/// <summary>
		/// ボタンクリックで線分による回転イベントを発生、親コントロールを閉じます。
		/// </summary>
		/// <param name="sender">オブジェクト。</param>
		/// <param name="e">イベント。</param>
		private void RotateByLineButton_ButtonClick(object sender, System.EventArgs e)
		{
			// 角度は線分から求めるよ
			this.raise_ButtonRotateByLineClickEvent(this, null);
			// 親ウィンドウが存在したら、親ウィンドウを閉じる
			if (this.ParentForm != null)
			{
				// The event is raised before the form closes, so handlers run while the parent
				// form is still open.
				this.ParentForm.Close();
			}
		}
	}
}
