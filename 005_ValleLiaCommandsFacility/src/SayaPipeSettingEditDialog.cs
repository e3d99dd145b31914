/*
 * Edits a pipe item, a saya item, an option item and a length in a modal form backed by a
 * PartsSheets and an ExchangeNameSettings. Callers set the items directly or through the ID
 * setters, which look each item up in the sheets and pass it to the item setter. Each item setter
 * stores the item and rebuilds its label from the names that FacilityEntity.GetExchangedName
 * returns, and it clears the label on null or when the exchange fails. The saya and option buttons
 * open a SayaPipeSettingSelPartsDialog placed on the current item and replace the item on OK,
 * while the delete button clears only the option. After the form closes, callers read the items,
 * SayaID, OptionID and Length.
 */
using System;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility {
	/// <summary>
	/// Dialog of the saya configuration.
	/// </summary>
	public class SayaPipeSettingEditDialog : System.Windows.Forms.Form {
		#region User Define Variables
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private TextBoxWithHeadline textBoxWithHeadlineLength;
		private FlatButton flatButtonSaya;
		private FlatButton flatButtonOption;
		private System.Windows.Forms.Label labelOption;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label labelSaya;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelPipe;
		private System.Windows.Forms.Label label1;

		private System.ComponentModel.IContainer components;
        private global::ValleLia.Forms.Controls.FlatButton flatButtonDelete;

		/// <summary>
		/// Used for every ID lookup and by the selection dialogs; the ID setters call GetPartsItem
		/// on it directly, so they need the constructor to have received sheets.
		/// </summary>
		private ValleLia.Databases.PartsSheets partsSheets = null;

		/// <summary>
		/// Passed both to GetExchangedName and to the selection dialogs, so the labels and the
		/// dialogs use the same name settings.
		/// </summary>
		private ExchangeNameSettings exchangeNameSettings = null;

		#region Parts item of the piping material
		/// <summary>
		/// Parts item of the pipe.
		/// </summary>
		private ValleLia.Databases.PartsItem pipeItem;
		/// <summary>
		/// Parts item of the saya.
		/// </summary>
		private ValleLia.Databases.PartsItem sayaItem;
		/// <summary>
		/// Parts item of the option.
		/// </summary>
		private ValleLia.Databases.PartsItem optionItem;
		#endregion

		#endregion
		#region Constructor, Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sheets">The Parts Sheets.</param>
		public SayaPipeSettingEditDialog(PartsSheets sheets, ExchangeNameSettings exchangeNameSettings )
		{
			// On any failure during designer setup, the partly built form is disposed and the
			// exception is rethrown.
			try {
				this.partsSheets = sheets;
				this.exchangeNameSettings = exchangeNameSettings;
				//
				// This call is required by the designer.
				//
				InitializeComponent();
			}
			catch {
				this.Dispose(true);
				throw;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Title of the pipe material item.
		/// </summary>
		public PartsItem PipeItem {
			get { return this.pipeItem; }
			set {
				this.pipeItem = value;
				// A null item and a failed name exchange both leave the label empty, so it never
				// shows the text of an earlier item.
				if (value!=null) {
					string kao = null;
					string tsusho = null;
					string hinban = null;
					if (FacilityEntity.GetExchangedName(value, this.exchangeNameSettings ,ref kao, ref tsusho, ref hinban ) ) {
						// The pipe label shows kao and hinban separated by a space, while the saya
						// and option labels also put tsusho in front.
						this.labelPipe.Text = kao + " " + hinban;
					}
					else {
						this.labelPipe.Text = "";
					}
				}
				else {
					this.labelPipe.Text = "";
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Title of the saya material item.
		/// </summary>
		public PartsItem SayaItem {
			get { return this.sayaItem; }
			set {
				this.sayaItem = value;
				if (value!=null) {
					string kao = null;
					string tsusho = null;
					string hinban = null;
					// When GetExchangedName fails here, labelSaya is cleared so it never shows a
					// previous item.
					if (FacilityEntity.GetExchangedName(value, this.exchangeNameSettings ,ref kao, ref tsusho, ref hinban ) ) {
						// The label is built as tsusho, a space only when tsusho is non-empty,
						// then kao, a space and hinban; for example "T", "K", "H" give "T K H",
						// and an empty tsusho gives "K H".
						this.labelSaya.Text = tsusho;
						if (!String.IsNullOrEmpty(this.labelSaya.Text)) {
							this.labelSaya.Text += " ";
						}
						this.labelSaya.Text += kao + " " + hinban;
					}
					else {
						this.labelSaya.Text = "";
					}
				}
				else {
					this.labelSaya.Text = "";
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Title of the option material item.
		/// </summary>
		public PartsItem OptionItem {
			get { return this.optionItem; }
			set {
				this.optionItem = value;
				if (value!=null) {
					string kao = null;
					string tsusho = null;
					string hinban = null;
					if (FacilityEntity.GetExchangedName(value, this.exchangeNameSettings ,ref kao, ref tsusho, ref hinban ) ) {
						// Same format as the saya label: tsusho and a conditional space, then kao,
						// a space and hinban.
						this.labelOption.Text = tsusho;
						if (!String.IsNullOrEmpty(this.labelOption.Text)) {
							this.labelOption.Text += " ";
						}
						this.labelOption.Text += kao + " " + hinban;
					}
					else {
						this.labelOption.Text = "";
					}
				}
				else {
					this.labelOption.Text = "";
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Length
		/// </summary>
		public double Length {
			get {
				// GC.KeepAlive holds the form reachable until the control value has been read.
				double length = (double)this.textBoxWithHeadlineLength.ValueDouble;
				GC.KeepAlive(this);
				return length;
			}
			set {
				this.textBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Pipe ID
		/// The Parts ID of the PipeItem
		/// </summary>
		public ValleLia.Tools.PartsID PipeID  {
			// PipeID can only be set; it resolves the ID through the sheets and assigns the result
			// to PipeItem, and that setter refreshes labelPipe.
			set {
				this.PipeItem = partsSheets.GetPartsItem(value);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Saya ID
		/// The Parts ID of the SayaItem
		/// </summary>
		public ValleLia.Tools.PartsID SayaID {
			// Returns the PartsID of the current saya item, or null when no saya is set.
			get {
				PartsItem item = this.sayaItem;
				if (item!=null) {
					ValleLia.Tools.PartsID partsID = item.PartsID;
					GC.KeepAlive(this);
					return partsID;
				}
				GC.KeepAlive(this);
				return null;
			}
			set {
				// The looked-up item goes through the SayaItem setter, so the label is refreshed
				// as well.
				this.SayaItem = partsSheets.GetPartsItem(value);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Option ID
		/// The Parts ID of the OptionItem
		/// </summary>
		public ValleLia.Tools.PartsID OptionID {
			get {
				PartsItem item = this.optionItem;
				if (item!=null) {
					ValleLia.Tools.PartsID partsID = item.PartsID;
					GC.KeepAlive(this);
					return partsID;
				}
				GC.KeepAlive(this);
				return null;
			}
			// The looked-up item goes through the OptionItem setter, which refreshes labelOption.
			set {
				this.OptionItem = partsSheets.GetPartsItem(value);
				GC.KeepAlive(this);
			}
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Each click builds a new selection dialog for PartsKind.Saya and shows its language combo
		/// box; when a saya is already chosen, the dialog gets the language of that item's sheet
		/// and is expanded at its PartsID.
		/// </summary>
		private void flatButtonSaya_Click(object sender, System.EventArgs e)
		{
			SayaPipeSettingSelPartsDialog dialog = new SayaPipeSettingSelPartsDialog(ValleLia.Tools.PartsKind.Saya, partsSheets, this.exchangeNameSettings  );
			dialog.DisplayLanguageComboBox();
			if (this.SayaItem!=null) {
				ValleLia.Tools.SpotPartsTreeLanguage language = PartsSheet.GetLanguage(this.SayaItem.PartsID.SheetID);
				dialog.LanguageType = language;
				dialog.Expand( this.SayaItem.PartsID );
			}
			if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.SayaPipeSettingEditDialog.SayaPipeSettingSelPartsDialog.FormSize") == System.Windows.Forms.DialogResult.OK) {
				// Assigning through the SayaItem setter refreshes labelSaya; Cancel keeps the
				// current item.
				this.SayaItem = dialog.GetPartsItem();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same flow as the saya button, with PartsKind.Option and OptionItem.
		/// </summary>
		private void flatButtonOption_Click(object sender, System.EventArgs e)
		{
			SayaPipeSettingSelPartsDialog dialog = new SayaPipeSettingSelPartsDialog(ValleLia.Tools.PartsKind.Option, partsSheets, this.exchangeNameSettings );
			dialog.DisplayLanguageComboBox();
			if (this.OptionItem!=null) {
				ValleLia.Tools.SpotPartsTreeLanguage language = PartsSheet.GetLanguage(this.OptionItem.PartsID.SheetID);
				dialog.LanguageType = language;
				dialog.Expand( this.OptionItem.PartsID );
			}
			if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.SayaPipeSettingEditDialog.SayaPipeSettingSelPartsDialog.FormSize") == System.Windows.Forms.DialogResult.OK) {
				this.OptionItem = dialog.GetPartsItem();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Releases all resources used by this Form.
		/// </summary>
		/// <param name="disposing">true値の場合、マネージ リソースおよびネイティブ リソースの両方を破棄します。false値の場合、ネイティブ リソースだけを破棄します。</param>
		protected override void Dispose( bool disposing ) {
			// The designer container is disposed only on the disposing path, while base.Dispose
			// runs on both paths.
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Designer Generated Code
		/// <summary>
		/// Unlike the saya and option buttons, the delete button is wired through its ButtonClick
		/// event and not through Click.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SayaPipeSettingEditDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatButtonSaya = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonOption = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDelete = new ValleLia.Forms.Controls.FlatButton();
			this.labelOption = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelSaya = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelPipe = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// flatButtonSaya
			// 
			resources.ApplyResources(this.flatButtonSaya, "flatButtonSaya");
			this.flatButtonSaya.FlatStyle = false;
			this.flatButtonSaya.Name = "flatButtonSaya";
			this.flatButtonSaya.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonSaya.Click += new System.EventHandler(this.flatButtonSaya_Click);
			// 
			// flatButtonOption
			// 
			resources.ApplyResources(this.flatButtonOption, "flatButtonOption");
			this.flatButtonOption.FlatStyle = false;
			this.flatButtonOption.Name = "flatButtonOption";
			this.flatButtonOption.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonOption.Click += new System.EventHandler(this.flatButtonOption_Click);
			// 
			// flatButtonDelete
			// 
			resources.ApplyResources(this.flatButtonDelete, "flatButtonDelete");
			this.flatButtonDelete.ButtonImageKey = "Delete";
			this.flatButtonDelete.FlatStyle = false;
			this.flatButtonDelete.Name = "flatButtonDelete";
			this.flatButtonDelete.ShowImage = true;
			this.flatButtonDelete.ButtonClick += new System.EventHandler(this.flatButtonDelete_ButtonClick);
			// 
			// labelOption
			// 
			this.labelOption.BackColor = System.Drawing.SystemColors.Window;
			this.labelOption.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            
            resources.ApplyResources( this.labelOption, "labelOption" );
			this.labelOption.Name = "labelOption";

			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// labelSaya
			// 
			this.labelSaya.BackColor = System.Drawing.SystemColors.Window;
			this.labelSaya.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;     
            resources.ApplyResources( this.labelSaya, "labelSaya" );
			this.labelSaya.Name = "labelSaya";

			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelPipe
			// 
			this.labelPipe.BackColor = System.Drawing.SystemColors.Window;
			this.labelPipe.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            
            resources.ApplyResources( this.labelPipe, "labelPipe" );
			this.labelPipe.Name = "labelPipe";

			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// SayaPipeSettingEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelOption);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.labelSaya);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelPipe);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.flatButtonDelete);
			this.Controls.Add(this.flatButtonOption);
			this.Controls.Add(this.flatButtonSaya);
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SayaPipeSettingEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

        private void flatButtonDelete_ButtonClick(System.Object sender, System.EventArgs e)
        {
            // Clearing goes through the OptionItem setter, which also empties labelOption; the
            // pipe and saya items have no matching clear button.
            OptionItem = null;
        }
    }
}
