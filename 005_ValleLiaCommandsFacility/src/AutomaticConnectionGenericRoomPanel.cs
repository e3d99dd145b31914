using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;


namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionGenericRoomPanel : UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ValueBox passageRoomValueBox;
		private System.Windows.Forms.PictureBox passageRoomPictureBox;
		private ValleLia.Forms.Controls.ValueBox avoidanceRoomValueBox;
		private System.Windows.Forms.PictureBox avoidanceRoomPictureBox;
		private System.Windows.Forms.CheckBox passageRoomCheckBox;
		private System.Windows.Forms.CheckBox avoidanceRoomCheckBox;
		private System.Windows.Forms.CheckBox avoidanceColorRouteCheckBox;
		private ValleLia.Forms.Controls.HelpIcon helpIcon4;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private Container components;
		private bool isInitialized;
		private AutomaticConnectionSettingType settingType;
		private List<string> passageRoomNames;
		private List<string> avoidanceRoomNames;

		public event EventHandler PanelChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="AutomaticConnectionGenericRoomPanel" /> class.
		/// </summary>
		/// <param name="settingType">The type.</param>
		public AutomaticConnectionGenericRoomPanel( AutomaticConnectionSettingType settingType )
		{
			// If any step fails, the partly built control is disposed before the exception is
			// passed on, so its child controls are released.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				this.settingType = settingType;

				InitializeColorControl();

				Text = "部屋";

				passageRoomNames = new List<string>();
				avoidanceRoomNames = new List<string>();


				// ヘルプページ名を設定する

				string pageName;


				// 主ルート敷設最寄部屋

				pageName = "RoomPanel1";
				// The help page name depends on the setting type, so the designer value set in
				// InitializeComponent is always overwritten here. For example, a type printing as
				// "X" gives "AutomaticConnectionXRoomPanel1".
				helpIcon4.PageName = "AutomaticConnection" + settingType.ToString() + pageName;


				// 回避敷設最寄部屋

				pageName = "RoomPanel2";
				helpIcon1.PageName = "AutomaticConnection" + settingType.ToString() + pageName;
			}
			catch
			{
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="AutomaticConnectionGenericRoomPanel" /> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		///   <c>true</c> to release both managed and unmanaged resources; otherwise, <c>false</c>.
		/// </param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					// components is never assigned in this class, so the null check is what keeps
					// this call from failing.
					components?.Dispose();
				}
				finally
				{
					// Runs in finally so the base control and its children are released even if
					// disposing components throws.
					base.Dispose( true );
				}
				return;
			}
			base.Dispose( false );
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容は
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionGenericRoomPanel));
			this.passageRoomValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.passageRoomPictureBox = new System.Windows.Forms.PictureBox();
			this.avoidanceRoomValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.avoidanceRoomPictureBox = new System.Windows.Forms.PictureBox();
			this.passageRoomCheckBox = new System.Windows.Forms.CheckBox();
			this.avoidanceRoomCheckBox = new System.Windows.Forms.CheckBox();
			this.avoidanceColorRouteCheckBox = new System.Windows.Forms.CheckBox();
			this.helpIcon4 = new ValleLia.Forms.Controls.HelpIcon();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			((System.ComponentModel.ISupportInitialize)(this.passageRoomPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.avoidanceRoomPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// passageRoomValueBox
			// 
			resources.ApplyResources(this.passageRoomValueBox, "passageRoomValueBox");
			this.passageRoomValueBox.Name = "passageRoomValueBox";
			this.passageRoomValueBox.OwnerDrawItem = true;
			this.passageRoomValueBox.OwnerDropDown = true;
			this.passageRoomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
			this.passageRoomValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PassageRoomValueBox_DrawItem);
			this.passageRoomValueBox.DropDown += new System.EventHandler(this.PassageRoomValueBox_DropDown);
			this.passageRoomValueBox.ValueEditEnd += new System.EventHandler(this.PassageRoomValueBox_ValueEditEnd);
			// 
			// passageRoomPictureBox
			// 
			this.passageRoomPictureBox.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.passageRoomPictureBox, "passageRoomPictureBox");
			this.passageRoomPictureBox.Name = "passageRoomPictureBox";
			this.passageRoomPictureBox.TabStop = false;
			this.passageRoomPictureBox.Click += new System.EventHandler(this.PassageRoomPictureBox_Click);
			this.passageRoomPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.PassageRoomPictureBox_Paint);
			// 
			// avoidanceRoomValueBox
			// 
			resources.ApplyResources(this.avoidanceRoomValueBox, "avoidanceRoomValueBox");
			this.avoidanceRoomValueBox.Name = "avoidanceRoomValueBox";
			this.avoidanceRoomValueBox.OwnerDrawItem = true;
			this.avoidanceRoomValueBox.OwnerDropDown = true;
			this.avoidanceRoomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Text;
			this.avoidanceRoomValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.AvoidanceRoomValueBox_DrawItem);
			this.avoidanceRoomValueBox.DropDown += new System.EventHandler(this.AvoidanceRoomValueBox_DropDown);
			this.avoidanceRoomValueBox.ValueEditEnd += new System.EventHandler(this.AvoidanceRoomValueBox_ValueEditEnd);
			// 
			// avoidanceRoomPictureBox
			// 
			this.avoidanceRoomPictureBox.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.avoidanceRoomPictureBox, "avoidanceRoomPictureBox");
			this.avoidanceRoomPictureBox.Name = "avoidanceRoomPictureBox";
			this.avoidanceRoomPictureBox.TabStop = false;
			this.avoidanceRoomPictureBox.Click += new System.EventHandler(this.AvoidanceRoomPictureBox_Click);
			this.avoidanceRoomPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.AvoidanceRoomPictureBox_Paint);
			// 
			// passageRoomCheckBox
			// 
			resources.ApplyResources(this.passageRoomCheckBox, "passageRoomCheckBox");
			this.passageRoomCheckBox.Name = "passageRoomCheckBox";
			this.passageRoomCheckBox.UseVisualStyleBackColor = true;
			this.passageRoomCheckBox.CheckedChanged += new System.EventHandler(this.PassageRoomCheckBox_CheckedChanged);
			// 
			// avoidanceRoomCheckBox
			// 
			resources.ApplyResources(this.avoidanceRoomCheckBox, "avoidanceRoomCheckBox");
			this.avoidanceRoomCheckBox.Name = "avoidanceRoomCheckBox";
			this.avoidanceRoomCheckBox.UseVisualStyleBackColor = true;
			this.avoidanceRoomCheckBox.CheckedChanged += new System.EventHandler(this.AvoidanceRoomCheckBox_CheckedChanged);
			// 
			// avoidanceColorRouteCheckBox
			// 
			resources.ApplyResources(this.avoidanceColorRouteCheckBox, "avoidanceColorRouteCheckBox");
			this.avoidanceColorRouteCheckBox.Name = "avoidanceColorRouteCheckBox";
			this.avoidanceColorRouteCheckBox.UseVisualStyleBackColor = true;
			this.avoidanceColorRouteCheckBox.CheckedChanged += new System.EventHandler(this.AvoidanceColorRouteCheckBox_CheckedChanged);
			// 
			// helpIcon4
			// 
			resources.ApplyResources(this.helpIcon4, "helpIcon4");
			this.helpIcon4.Name = "helpIcon4";
			this.helpIcon4.PageName = "AutomaticConnectionSmokeExhaustRoomPanel1";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "AutomaticConnectionSmokeExhaustRoomPanel2";
			// 
			// AutomaticConnectionGenericRoomPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.helpIcon4);
			this.Controls.Add(this.avoidanceColorRouteCheckBox);
			this.Controls.Add(this.avoidanceRoomCheckBox);
			this.Controls.Add(this.passageRoomCheckBox);
			this.Controls.Add(this.avoidanceRoomPictureBox);
			this.Controls.Add(this.avoidanceRoomValueBox);
			this.Controls.Add(this.passageRoomPictureBox);
			this.Controls.Add(this.passageRoomValueBox);
			this.Name = "AutomaticConnectionGenericRoomPanel";
			((System.ComponentModel.ISupportInitialize)(this.passageRoomPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.avoidanceRoomPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// 主ルート敷設最寄部屋チェックボタンがチェックされているかどうか
		/// </summary>
		public bool IsPassageRoomChecked
		{
			// Reads and writes the checkbox directly. Setting it raises CheckedChanged, which also
			// raises PanelChanged once parameters have been acquired.
			get { return this.passageRoomCheckBox.Checked; }
			set { this.passageRoomCheckBox.Checked = value; }
		}

		/// <summary>
		/// 主ルート敷設最寄部屋名称リスト
		/// </summary>
		public List<string> PassageRoomNames
		{
			get { return this.passageRoomNames; }
			set { this.passageRoomNames = value; }
		}


		/// <summary>
		/// 回避敷設最寄部屋名称リストチェックボタンがチェックされているかどうか
		/// </summary>
		public bool IsAvoidanceRoomChecked
		{
			get { return this.avoidanceRoomCheckBox.Checked; }
			set { this.avoidanceRoomCheckBox.Checked = value; }
		}

		/// <summary>
		/// 回避敷設最寄部屋名称リスト
		/// </summary>
		public List<string> AvoidanceRoomNames
		{
			get { return this.avoidanceRoomNames; }
			set { this.avoidanceRoomNames = value; }
		}


		/// <summary>
		/// 回避ルート敷設チェックボタンがチェックされているかどうか
		/// </summary>
		public bool IsAvoidanceColorDuctChecked
		{
			// The name says Duct, but this property is backed by the route-coloring checkbox and
			// is stored under IsAvoidanceColorRoute.
			get { return this.avoidanceColorRouteCheckBox.Checked; }
			set { this.avoidanceColorRouteCheckBox.Checked = value; }
		}

		/// <summary>
		/// Acquires the room parameters.
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Every stored key is "Cmd.Facility.AutomaticConnection" followed by the setting type,
			// then "RoomPanel." and the item name, so each setting type keeps its own values.
			// UpdateParameters must build the same prefix.
			string parameterHeader = "Cmd.Facility.AutomaticConnection" + this.settingType.ToString() + "RoomPanel" + ".";
			string parameterName;
			string name;
			string defaultName = "";
			// Missing flags default to true, so on first use both room filters and route coloring
			// start switched on.
			int count;


			// 主ルート敷設最寄部屋フラグ

			parameterName = "IsPassageRoom";
			// Assigning Checked here raises CheckedChanged, but isInitialized is still false, so
			// PanelChanged is not raised while loading.
			this.passageRoomCheckBox.Checked = Parameters.GetBoolean( parameterHeader + parameterName, true );

			// 主ルート敷設最寄部屋名称

			parameterName = "PassageRoom.Count";
			// The stored count decides how many indexed name entries are read. A count of zero or
			// less reads none. Empty names from missing entries are skipped, so the list may end
			// up shorter than the count.
			count = Parameters.GetInt32( parameterHeader + parameterName, 0 );
			// Names are appended to the existing list, so calling this twice without clearing it
			// duplicates every name.
			for ( int index = 0; index < count; index++ )
			{
				parameterName = "PassageRoom." + index + ".Name";
				name = Parameters.GetString( parameterHeader + parameterName, defaultName );
				if ( !string.IsNullOrEmpty( name ) )
					this.passageRoomNames.Add( name );
			}


			// 回避敷設最寄部屋フラグ

			parameterName = "IsAvoidanceRoom";
			this.avoidanceRoomCheckBox.Checked = Parameters.GetBoolean( parameterHeader + parameterName, true );

			// 回避敷設最寄部屋名称

			parameterName = "AvoidanceRoom.Count";
			count = Parameters.GetInt32( parameterHeader + parameterName, 0 );
			for ( int index = 0; index < count; index++ )
			{
				parameterName = "AvoidanceRoom." + index + ".Name";
				name = Parameters.GetString( parameterHeader + parameterName, defaultName );
				if ( !string.IsNullOrEmpty( name ) )
					this.avoidanceRoomNames.Add( name );
			}


			// 回避ルート敷設フラグ

			parameterName = "IsAvoidanceColorRoute";
			this.avoidanceColorRouteCheckBox.Checked = Parameters.GetBoolean( parameterHeader + parameterName, true );


			// 抽出条件設定

			PassageRoomCheckBox_CheckedChanged( this, null );
			AvoidanceRoomCheckBox_CheckedChanged( this, null );

			// Set only after the checkbox values are loaded and the two CheckedChanged handlers
			// have run, so loading stored values never raises PanelChanged. Handlers firing before
			// this point only update enabled state and indicators.
			this.isInitialized = true;
		}

		/// <summary>
		/// Updates the room parameters.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string parameterHeader = "Cmd.Facility.AutomaticConnection" + this.settingType.ToString() + "RoomPanel" + ".";
			string parameterName;

			// 主ルート敷設最寄部屋フラグ

			parameterName = "IsPassageRoom";
			Parameters.set_Boolean( parameterHeader + parameterName, this.passageRoomCheckBox.Checked );


			// 主ルート敷設最寄部屋名称

			parameterName = "PassageRoom.Count";
			// Only the current count and indexes below it are written. Entries past a larger
			// earlier count are left in storage but are never read back, because loading stops at
			// the stored count.
			Parameters.set_Int32( parameterHeader + parameterName, this.passageRoomNames.Count );

			if ( 0 < passageRoomNames.Count )
			{
				for ( int index = 0; index < passageRoomNames.Count; index++ )
				{
					parameterName = "PassageRoom." + index + ".Name";
					Parameters.set_String( parameterHeader + parameterName, this.passageRoomNames[ index ] );
				}
			}


			// 回避敷設最寄部屋フラグ

			parameterName = "IsAvoidanceRoom";
			Parameters.set_Boolean( parameterHeader + parameterName, this.avoidanceRoomCheckBox.Checked );


			// 回避敷設最寄部屋名称

			parameterName = "AvoidanceRoom.Count";
			Parameters.set_Int32( parameterHeader + parameterName, this.avoidanceRoomNames.Count );

			if ( 0 < avoidanceRoomNames.Count )
			{
				for ( int index = 0; index < avoidanceRoomNames.Count; index++ )
				{
					parameterName = "AvoidanceRoom." + index + ".Name";
					Parameters.set_String( parameterHeader + parameterName, this.avoidanceRoomNames[ index ] );
				}
			}


			// 回避ルート敷設フラグ

			parameterName = "IsAvoidanceColorRoute";
			Parameters.set_Boolean( parameterHeader + parameterName, this.avoidanceColorRouteCheckBox.Checked );
		}

		#region イベント処理

		/// <summary>
		/// Initializes the color control.
		/// </summary>
		public void InitializeColorControl()
		{
			// The indicators are repainted rather than drawn here, because their look depends on
			// the checkbox state read in the Paint handlers.
			passageRoomPictureBox.Invalidate();
			avoidanceRoomPictureBox.Invalidate();
		}

		/// <summary>
		/// Handles the ValueEditEnd event of the PassageRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void PassageRoomValueBox_ValueEditEnd( object sender, EventArgs e )
		{
			if ( isInitialized )
				PanelChanged?.Invoke( this, null );
		}

		/// <summary>
		/// Handles the ValueEditEnd event of the AvoidanceRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomValueBox_ValueEditEnd( object sender, EventArgs e )
		{
			if ( isInitialized )
				PanelChanged?.Invoke( this, null );
		}

		/// <summary>
		/// Handles the CheckedChanged event of the PassageRoomCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void PassageRoomCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			passageRoomValueBox.Enabled = passageRoomCheckBox.Checked;

			InitializeColorControl();

			if ( isInitialized )
				PanelChanged?.Invoke( this, null );
		}

		/// <summary>
		/// Handles the CheckedChanged event of the AvoidanceRoomCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			avoidanceRoomValueBox.Enabled = avoidanceRoomCheckBox.Checked;
			// Route coloring only applies when avoidance rooms are used, so its checkbox is
			// disabled together with the room box. Its checked value is still saved.
			avoidanceColorRouteCheckBox.Enabled = avoidanceRoomCheckBox.Checked;

			InitializeColorControl();

			if ( isInitialized )
				PanelChanged?.Invoke( this, null );
		}
		/// <summary>
		/// Handles the CheckedChanged event of the AvoidanceColorRouteCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceColorRouteCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			if ( isInitialized )
				PanelChanged?.Invoke( this, null );
		}


		/// <summary>
		/// Handles the Paint event of the PassageRoomPictureBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
		private void PassageRoomPictureBox_Paint( object sender, PaintEventArgs e )
		{
			// A checked option fills the indicator with its route color. An unchecked one shows
			// only an outline in that color on the control background.
			if ( this.passageRoomCheckBox.Checked )
			{
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, e.ClipRectangle, ValleLia.Application.SystemColors.AutoConnectionMainRoute );
			}
			else
			{
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, e.ClipRectangle, System.Drawing.SystemColors.Control );
				ValleLia.Forms.ControlPaint.DrawRectangleInner( e.Graphics, e.ClipRectangle, ValleLia.Application.SystemColors.AutoConnectionMainRoute );
			}
		}

		/// <summary>
		/// Handles the Paint event of the AvoidanceRoomPictureBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomPictureBox_Paint( object sender, PaintEventArgs e )
		{
			if ( this.avoidanceRoomCheckBox.Checked )
			{
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, e.ClipRectangle, ValleLia.Application.SystemColors.AutoConnectionAvoidance );
			}
			else
			{
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, e.ClipRectangle, System.Drawing.SystemColors.Control );
				ValleLia.Forms.ControlPaint.DrawRectangleInner( e.Graphics, e.ClipRectangle, ValleLia.Application.SystemColors.AutoConnectionAvoidance );
			}
		}

		/// <summary>
		/// Handles the Click event of the PassageRoomPictureBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void PassageRoomPictureBox_Click( object sender, EventArgs e )
		{
			// Clicking the indicator toggles the checkbox, which raises CheckedChanged, and that
			// handler repaints the indicator and raises PanelChanged.
			passageRoomCheckBox.Checked = !passageRoomCheckBox.Checked;
		}

		/// <summary>
		/// Handles the Click event of the AvoidanceRoomPictureBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomPictureBox_Click( object sender, EventArgs e )
		{
			avoidanceRoomCheckBox.Checked = !avoidanceRoomCheckBox.Checked;
		}

		#endregion

		#region ドロップダウン処理

		/// <summary>
		/// Handles the DropDown event of the PassageRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void PassageRoomValueBox_DropDown( object sender, EventArgs e )
		{
			// A new drop-down is made for each opening. It is given the current names and reports
			// the edited list back through DropDownClosed.
			var dropDown = new AutomaticConnectionGenericRoomSettingDropDown();
			dropDown.SetNameList( PassageRoomNames );

			dropDown.DropDownClosed += new EventHandler( PassageRoomValueBox_DropDownClosed );

			// The drop-down is placed from the value box's screen bounds, so it opens next to the
			// box wherever the panel sits on screen.
			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( passageRoomValueBox.RectangleToScreen( passageRoomValueBox.BoxBounds ), dropDown.Size );
			dropDown.Bounds = dropDownBounds;

			// 値ボックスのフォントが８．２５で固定されていることの応急処置
			dropDown.Left -= DpiHelper.ToDevice( 8 );

			dropDown.Show( this );
		}

		/// <summary>
		/// Handles the DropDownClosed event of the PassageRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void PassageRoomValueBox_DropDownClosed( Object sender, EventArgs e )
		{
			var dropDown = (AutomaticConnectionGenericRoomSettingDropDown)sender;

			// Replaces the list with the one from the drop-down instead of changing it in place. A
			// list a caller got earlier from PassageRoomNames no longer tracks the panel after
			// this.
			passageRoomNames = dropDown.GetNameList();

			passageRoomValueBox.Invalidate();

			// Raised without checking isInitialized, unlike the other handlers, because this runs
			// only after the user opens and closes the drop-down.
			PanelChanged?.Invoke( this, null );
		}

		/// <summary>
		/// Handles the DrawItem event of the PassageRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DrawItemEventArgs"/> instance containing the event data.</param>
		private void PassageRoomValueBox_DrawItem( object sender, DrawItemEventArgs e )
		{
			string itemText = "";

			// Names are joined with ", " for display. An empty list draws an empty string. An
			// empty name is added with no separator before it, because the check looks at the text
			// built so far.
			foreach ( string name in PassageRoomNames )
			{
				if ( !string.IsNullOrEmpty( itemText ) )
					itemText += ", ";

				itemText += name;
			}

			ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, itemText, e.Font, e.Bounds, e.ForeColor, e.BackColor );
		}

		/// <summary>
		/// Handles the DropDown event of the AvoidanceRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomValueBox_DropDown( object sender, EventArgs e )
		{
			var dropDown = new AutomaticConnectionGenericRoomSettingDropDown();
			dropDown.SetNameList( AvoidanceRoomNames );

			dropDown.DropDownClosed += new EventHandler( AvoidanceRoomValueBox_DropDownClosed );

			var dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( avoidanceRoomValueBox.RectangleToScreen( avoidanceRoomValueBox.BoxBounds ), dropDown.Size );
			dropDown.Bounds = dropDownBounds;

			// 値ボックスのフォントが８．２５で固定されていることの応急処置
			dropDown.Left -= DpiHelper.ToDevice( 8 );

			dropDown.Show( this );
		}

		/// <summary>
		/// Handles the DropDownClosed event of the AvoidanceRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomValueBox_DropDownClosed( Object sender, EventArgs e )
		{
			var dropDown = (AutomaticConnectionGenericRoomSettingDropDown)sender;

			// Replaces the list in the same way as for passage rooms. Earlier references from
			// AvoidanceRoomNames go stale after this.
			avoidanceRoomNames = dropDown.GetNameList();

			avoidanceRoomValueBox.Invalidate();

			PanelChanged?.Invoke( this, null );
		}

		/// <summary>
		/// Handles the DrawItem event of the AvoidanceRoomValueBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="DrawItemEventArgs"/> instance containing the event data.</param>
		private void AvoidanceRoomValueBox_DrawItem( object sender, DrawItemEventArgs e )
		{
			string itemText = "";

			foreach ( string name in AvoidanceRoomNames )
			{
				if ( !string.IsNullOrEmpty( itemText ) )
					itemText += ", ";

				itemText += name;
			}

			ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, itemText, e.Font, e.Bounds, e.ForeColor, e.BackColor );
		}

		#endregion
	}
}
