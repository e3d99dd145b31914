/*
 * A fixed-size version dialog that builds its controls from the form's resources and then hides
 * the license, serial and activation rows. It closes the gaps those rows leave, and shows the
 * activation button only when a debug flag is set. It loads a splash image as the background and
 * sizes the client area to fit that image plus the info panel. Callers fill the visible rows
 * through the text properties. The link labels open the home page, the help page or a rights text
 * file through the shell, and any failure is shown in an error box.
 */
namespace ValleLia {
	using System;
	using System.Web;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using Tools;
	public class VersionDialog : Form, IHelpTopic {
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label versionTextLabel;
		private System.Windows.Forms.Label serialLabel;
		private System.Windows.Forms.Label serialTextLabel;
		private System.Windows.Forms.Label buildLabel;
		private System.Windows.Forms.Label buildTextLabel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label activationTextLabel;
		private System.Windows.Forms.Label activationLabel;
		private System.Windows.Forms.LinkLabel homeLinkLabel;
		private System.Windows.Forms.Label homeLabel;
		private System.Windows.Forms.Button buttonActivation;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel rightLinkLabel;
		private System.Windows.Forms.Label licenseLabel;
		private System.Windows.Forms.Label licenseTextLabel;
		private System.Windows.Forms.LinkLabel docLinkLabel;
		private System.Windows.Forms.Label docLabel;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Appended to the help directory to build the path that the rights link opens.
		/// </summary>
		private const string RightExpressionFileName = "RightExpression.txt";

		public VersionDialog() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Runs after InitializeComponent because the controls must exist before the font can
			// be applied to them.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			//
			// 免責事項表示
			//
			label1.Visible = false;
			label2.Visible = false;
			//
			licenseTextLabel.Visible = false;
			licenseLabel.Visible = false;
			serialTextLabel.Visible = false;
			serialLabel.Visible = false;
			activationTextLabel.Visible = false;
			activationLabel.Visible = false;
			buttonActivation.Visible = false;
			homeLabel.Text = "ホームページ";
			homeLinkLabel.Text = "https://www.vendor.example";
			rightLinkLabel.Text = "著作権及び使用許諾表記";
			// Moves the version and build rows up by one license-row height to fill the hidden
			// license row's space. For example, a Top of 40 with a license row height of 12
			// becomes 28.
			int height = versionLabel.Top - licenseLabel.Height;
			versionLabel.Top = height;
			height = versionTextLabel.Top - licenseLabel.Height;
			versionTextLabel.Top = height;
			height = buildLabel.Top - licenseLabel.Height;
			buildLabel.Top = height;
			height = buildTextLabel.Top - licenseLabel.Height;
			buildTextLabel.Top = height;
			//
			height = panel1.Height - licenseLabel.Height - serialLabel.Height - activationLabel.Height;
			panel1.Height = height;
			//-------------------------------------------------------------------
			if (ValleLia.Application.get_Debug("アクティベーション")) {
				buttonActivation.Visible = true;
			}
			//-------------------------------------------------------------------
			//
			// 画像
			//
			try {
				string pos = "64";
				string code = "JP";
				string sep = "_";
				// Produces "SplashViewer64_JP".
				string name = $"SplashViewer{pos}{sep}{code}";
				int h;
				//
				BackgroundImage = Application.Images.CreateSplash(name);
				// With no image, the client size keeps its designed value.
				if (BackgroundImage != null) {
					Size size = BackgroundImage.Size;
					h = panel1.Height;
					// The new client height is the image height plus the panel height. A 300-pixel
					// image and a 120-pixel panel give 420.
					size.Height += h;
					ClientSize = size;
				}
			} catch (Exception) {
			}
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ReleaseResources() {
			if (components != null) {
				components.Dispose();
			}
			// Keeps the form reachable until cleanup has finished.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block makes sure the base form is disposed even if releasing the components
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					ReleaseResources();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(VersionDialog));
			this.closeButton = new System.Windows.Forms.Button();
			this.versionLabel = new System.Windows.Forms.Label();
			this.versionTextLabel = new System.Windows.Forms.Label();
			this.serialLabel = new System.Windows.Forms.Label();
			this.serialTextLabel = new System.Windows.Forms.Label();
			this.buildLabel = new System.Windows.Forms.Label();
			this.buildTextLabel = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.docLinkLabel = new System.Windows.Forms.LinkLabel();
			this.docLabel = new System.Windows.Forms.Label();
			this.rightLinkLabel = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.homeLabel = new System.Windows.Forms.Label();
			this.homeLinkLabel = new System.Windows.Forms.LinkLabel();
			this.activationTextLabel = new System.Windows.Forms.Label();
			this.buttonActivation = new System.Windows.Forms.Button();
			this.activationLabel = new System.Windows.Forms.Label();
			this.licenseLabel = new System.Windows.Forms.Label();
			this.licenseTextLabel = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			resources.ApplyResources(this.closeButton, "closeButton");
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Name = "closeButton";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// versionLabel
			// 
			resources.ApplyResources(this.versionLabel, "versionLabel");
			this.versionLabel.Name = "versionLabel";
			// 
			// versionTextLabel
			// 
			resources.ApplyResources(this.versionTextLabel, "versionTextLabel");
			this.versionTextLabel.Name = "versionTextLabel";
			// 
			// serialLabel
			// 
			resources.ApplyResources(this.serialLabel, "serialLabel");
			this.serialLabel.Name = "serialLabel";
			// 
			// serialTextLabel
			// 
			resources.ApplyResources(this.serialTextLabel, "serialTextLabel");
			this.serialTextLabel.Name = "serialTextLabel";
			// 
			// buildLabel
			// 
			resources.ApplyResources(this.buildLabel, "buildLabel");
			this.buildLabel.Name = "buildLabel";
			// 
			// buildTextLabel
			// 
			resources.ApplyResources(this.buildTextLabel, "buildTextLabel");
			this.buildTextLabel.Name = "buildTextLabel";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.docLinkLabel);
			this.panel1.Controls.Add(this.docLabel);
			this.panel1.Controls.Add(this.rightLinkLabel);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.homeLabel);
			this.panel1.Controls.Add(this.homeLinkLabel);
			this.panel1.Controls.Add(this.activationTextLabel);
			this.panel1.Controls.Add(this.buttonActivation);
			this.panel1.Controls.Add(this.closeButton);
			this.panel1.Controls.Add(this.activationLabel);
			this.panel1.Controls.Add(this.licenseLabel);
			this.panel1.Controls.Add(this.versionLabel);
			this.panel1.Controls.Add(this.serialTextLabel);
			this.panel1.Controls.Add(this.buildTextLabel);
			this.panel1.Controls.Add(this.buildLabel);
			this.panel1.Controls.Add(this.licenseTextLabel);
			this.panel1.Controls.Add(this.serialLabel);
			this.panel1.Controls.Add(this.versionTextLabel);
			this.panel1.Name = "panel1";
			// 
			// docLinkLabel
			// 
			resources.ApplyResources(this.docLinkLabel, "docLinkLabel");
			this.docLinkLabel.Name = "docLinkLabel";
			this.docLinkLabel.TabStop = true;
			this.docLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DocLinkLabel_LinkClicked);
			// 
			// docLabel
			// 
			resources.ApplyResources(this.docLabel, "docLabel");
			this.docLabel.Name = "docLabel";
			// 
			// rightLinkLabel
			// 
			resources.ApplyResources(this.rightLinkLabel, "rightLinkLabel");
			this.rightLinkLabel.Name = "rightLinkLabel";
			this.rightLinkLabel.TabStop = true;
			this.rightLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.RightLinkLabel_LinkClicked);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// homeLabel
			// 
			resources.ApplyResources(this.homeLabel, "homeLabel");
			this.homeLabel.Name = "homeLabel";
			// 
			// homeLinkLabel
			// 
			resources.ApplyResources(this.homeLinkLabel, "homeLinkLabel");
			this.homeLinkLabel.Name = "homeLinkLabel";
			this.homeLinkLabel.TabStop = true;
			this.homeLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HomeLinkLabel_LinkClicked);
			// 
			// activationTextLabel
			// 
			resources.ApplyResources(this.activationTextLabel, "activationTextLabel");
			this.activationTextLabel.Name = "activationTextLabel";
			// 
			// buttonActivation
			// 
			resources.ApplyResources(this.buttonActivation, "buttonActivation");
			this.buttonActivation.Name = "buttonActivation";
			this.buttonActivation.UseVisualStyleBackColor = true;
			this.buttonActivation.Click += new System.EventHandler(this.buttonActivation_Click);
			// 
			// activationLabel
			// 
			resources.ApplyResources(this.activationLabel, "activationLabel");
			this.activationLabel.Name = "activationLabel";
			// 
			// licenseLabel
			// 
			resources.ApplyResources(this.licenseLabel, "licenseLabel");
			this.licenseLabel.Name = "licenseLabel";
			// 
			// licenseTextLabel
			// 
			resources.ApplyResources(this.licenseTextLabel, "licenseTextLabel");
			this.licenseTextLabel.Name = "licenseTextLabel";
			// 
			// VersionDialog
			// 
			this.AcceptButton = this.closeButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.closeButton;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VersionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		//-----------------------------------------------------------------------
		public string LicenseText {
			get {
				// Each text property reads or writes one label's Text directly, so a value set
				// before the dialog is shown appears as soon as it opens.
				string result = licenseTextLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				licenseTextLabel.Text = value;
				GC.KeepAlive(this);
			}
		}
		public string VersionText {
			get {
				string result = versionTextLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				versionTextLabel.Text = value;
				GC.KeepAlive(this);
			}
		}
		public string BuildText {
			get {
				string result = buildTextLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				buildTextLabel.Text = value;
				GC.KeepAlive(this);
			}
		}
		public string SerialText {
			get {
				string result = serialTextLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				serialTextLabel.Text = value;
				GC.KeepAlive(this);
			}
		}
		public string ActivationText {
			get {
				string result = activationTextLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				activationTextLabel.Text = value;
				GC.KeepAlive(this);
			}
		}

		public virtual string GetHelpTopic() {
			// Key that the help system uses to find this dialog's page.
			return "Main.Version";
		}

		//
		// ヘルプ(Web)表示を隠す
		//
		private void HideDocumentLabels() {
			docLabel.Visible = false;
			docLinkLabel.Visible = false;
			// Hides the help row and shifts the home row down by its height, then shrinks the
			// panel and the form by the same amount. With a help label height of 15, a home Top of
			// 100 becomes 115, and both the panel and the form lose 15.
			int height = docLabel.Height + homeLabel.Top;
			homeLabel.Top = height;
			height = docLabel.Height + homeLinkLabel.Top;
			homeLinkLabel.Top = height;
			height = panel1.Height - docLabel.Height;
			panel1.Height = height;
			Height = Height - docLabel.Height;
			GC.KeepAlive(this);
		}

		//
		// ホームページアドレスクリック
		//
		private void HomeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				// The link's own text is the shell target, so the text must be a launchable
				// address. Errors are shown with the dialog's caption as the title.
				Process.Start(homeLinkLabel.Text);
			} catch (Exception exception) {
				ValleLia.Application.MessageBox.ShowError(exception.Message, Text);
			}
			GC.KeepAlive(this);
		}
		//
		// ヘルプ(Web)アドレスクリック
		//
		private void DocLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				Process.Start(docLinkLabel.Text);
			} catch (Exception exception) {
				ValleLia.Application.MessageBox.ShowError(exception.Message, Text);
			}
			GC.KeepAlive(this);
		}
		//
		// 著作権及び使用許諾表記
		//
		private void RightLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				ProcessStartInfo startInfo = new ProcessStartInfo();
				string text = RightExpressionFileName;
				//
				startInfo.FileName = $"{ValleLia.Application.Directories.Helps}{text}";
				// Shell execution opens the text file in whatever application is associated with
				// its type.
				startInfo.UseShellExecute = true;
				Process.Start(startInfo);
			} catch (Exception exception) {
				ValleLia.Application.MessageBox.ShowError(exception.Message, Text);
			}
			GC.KeepAlive(this);
		}
		//
		// アクティベーション
		//
		private void buttonActivation_Click(object sender, EventArgs e) {
		}
	}
}
