/*
 * Lets the user choose two lists of room names, passage rooms and avoidance rooms. Each list is
 * switched on by a check box and shown next to a colour swatch, and a colour-duct option belongs
 * to the avoidance rooms. AcquireParameters loads the check boxes and name lists from the
 * application's Parameters store under indexed keys, and UpdateParameters writes them back in the
 * same layout. Each value box opens an AutomaticConnectionSmokeExhaustRoomSettingDropDown seeded
 * with its list, takes the edited list back when it closes and draws the names joined by commas.
 * Check box changes enable or disable the matching controls and repaint the swatches, and user
 * edits raise PanelChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using Color = System.Drawing.Color;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using TextBox = System.Windows.Forms.TextBox;
using UserControl = System.Windows.Forms.UserControl;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

// 自動接続排煙設備ダイアログの室内部分の画面パーツです。

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 自動接続排煙設備ダイアログの室内部分の画面パーツです。
	/// </summary>
	public class AutomaticConnectionSmokeExhaustRoomPanel : UserControl,ICommandChildPanel
	{
		/// <summary>
		/// Raised with this panel as sender and null event data after a value box edit or drop-down
		/// close, and after a check box change once isInitialized is set.
		/// </summary>
		public event EventHandler PanelChanged;
        private ValleLia.Forms.Controls.ValueBox passageRoomValueBox;
        private PictureBox passageRoomPictureBox;
        private ValleLia.Forms.Controls.ValueBox avoidanceRoomValueBox;
        private PictureBox avoidanceRoomPictureBox;
        private CheckBox passageRoomCheckBox;
        private CheckBox avoidanceRoomCheckBox;
        private CheckBox avoidanceColorDuctCheckBox;
        private HelpIcon helpIcon4;
        private HelpIcon helpIcon1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components;
		/// <summary>
		/// Stays false until AcquireParameters finishes, so check box changes made while loading
		/// saved values do not raise PanelChanged; nothing resets it afterwards.
		/// </summary>
		private bool isInitialized;
        /// <summary>
        /// Names shown in passageRoomValueBox; replaced by the list the drop-down returns when it
        /// closes.
        /// </summary>
        private List<string> passageRoomNames;
        private List<string> avoidanceRoomNames;
		/// <summary>
		/// 自動接続排煙設備ダイアログの室内部分の画面パーツのコンストラクタです。
		/// </summary>
		public AutomaticConnectionSmokeExhaustRoomPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			try
			{
				// The controls must exist before InitializeColorControl invalidates the swatches;
				// if any step throws, the half-built control is disposed before the exception is
				// rethrown.
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				InitializeColorControl();

				Text = "部屋";

				// AcquireParameters appends saved names to these lists rather than replacing them.
				passageRoomNames = new List<string>();
				avoidanceRoomNames = new List<string>();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		protected override void Dispose( [MarshalAs( UnmanagedType.U1 )]  bool disposing)
		{
			try
			{
				if( disposing )
				{
					if( components != null )
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}
			finally
			{
				// Keeps this object reachable until base disposal has finished, even when disposal
				// throws.
				GC.KeepAlive( this );
			}
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSmokeExhaustRoomPanel));
            this.passageRoomValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.passageRoomPictureBox = new System.Windows.Forms.PictureBox();
            this.avoidanceRoomValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.avoidanceRoomPictureBox = new System.Windows.Forms.PictureBox();
            this.passageRoomCheckBox = new System.Windows.Forms.CheckBox();
            this.avoidanceRoomCheckBox = new System.Windows.Forms.CheckBox();
            this.avoidanceColorDuctCheckBox = new System.Windows.Forms.CheckBox();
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
            this.passageRoomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.CheckedListDropDown;
            this.passageRoomValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PassageRoomValueBox_DrawItem);
            this.passageRoomValueBox.DropDown += new System.EventHandler(this.PassageRoomValueBox_DropDown);
            this.passageRoomValueBox.ValueEditEnd += new System.EventHandler(this.PassageRoomValueBox_ValueEditEnd);
            // 
            // passageRoomPictureBox
            // 
            resources.ApplyResources(this.passageRoomPictureBox, "passageRoomPictureBox");
            this.passageRoomPictureBox.BackColor = System.Drawing.SystemColors.Control;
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
            this.avoidanceRoomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.CheckedListDropDown;
            this.avoidanceRoomValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.AvoidanceRoomValueBox_DrawItem);
            this.avoidanceRoomValueBox.DropDown += new System.EventHandler(this.AvoidanceRoomValueBox_DropDown);
            this.avoidanceRoomValueBox.ValueEditEnd += new System.EventHandler(this.AvoidanceRoomValueBox_ValueEditEnd);
            // 
            // avoidanceRoomPictureBox
            // 
            resources.ApplyResources(this.avoidanceRoomPictureBox, "avoidanceRoomPictureBox");
            this.avoidanceRoomPictureBox.BackColor = System.Drawing.SystemColors.Control;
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
            // avoidanceColorDuctCheckBox
            // 
            resources.ApplyResources(this.avoidanceColorDuctCheckBox, "avoidanceColorDuctCheckBox");
            this.avoidanceColorDuctCheckBox.Name = "avoidanceColorDuctCheckBox";
            this.avoidanceColorDuctCheckBox.UseVisualStyleBackColor = true;
            this.avoidanceColorDuctCheckBox.CheckedChanged += new System.EventHandler(this.AvoidanceColorDuctCheckBox_CheckedChanged);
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
            // AutomaticConnectionSmokeExhaustRoomPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.helpIcon4);
            this.Controls.Add(this.avoidanceColorDuctCheckBox);
            this.Controls.Add(this.avoidanceRoomCheckBox);
            this.Controls.Add(this.passageRoomCheckBox);
            this.Controls.Add(this.avoidanceRoomPictureBox);
            this.Controls.Add(this.avoidanceRoomValueBox);
            this.Controls.Add(this.passageRoomPictureBox);
            this.Controls.Add(this.passageRoomValueBox);
            this.Name = "AutomaticConnectionSmokeExhaustRoomPanel";
            ((System.ComponentModel.ISupportInitialize)(this.passageRoomPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.avoidanceRoomPictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Setting this goes through the check box, so a real change runs
		/// PassageRoomCheckBox_CheckedChanged, which enables the value box, repaints the swatches
		/// and, after initialization, raises PanelChanged.
		/// </summary>
		public bool IsPassageRoomChecked
		{
			[return: MarshalAs( UnmanagedType.U1 )]get
			{
				return passageRoomCheckBox.Checked;
			}
			[param: MarshalAs( UnmanagedType.U1 )]set
			{
				passageRoomCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Hands out and stores the list itself; unlike the drop-down close handler, the setter
		/// neither repaints the value box nor raises PanelChanged.
		/// </summary>
		public List<string> PassageRoomNames
		{
			get
			{
				return passageRoomNames;
			}
			set
			{
				passageRoomNames = value;
			}
		}

		/// <summary>
		/// A real change runs AvoidanceRoomCheckBox_CheckedChanged, which also enables or disables
		/// the colour-duct check box.
		/// </summary>
		public bool IsAvoidanceRoomChecked
		{
			[return: MarshalAs( UnmanagedType.U1 )]get
			{
				return avoidanceRoomCheckBox.Checked;
			}
			[param: MarshalAs( UnmanagedType.U1 )]set
			{
				avoidanceRoomCheckBox.Checked = value;
			}
		}

		public List<string> AvoidanceRoomNames
		{
			get
			{
				return avoidanceRoomNames;
			}
			set
			{
				avoidanceRoomNames = value;
			}
		}

		/// <summary>
		/// Changing this only raises PanelChanged once initialized; no other control depends on it.
		/// </summary>
		public bool IsAvoidanceColorDuctChecked
		{
			[return: MarshalAs( UnmanagedType.U1 )]get
			{
				return avoidanceColorDuctCheckBox.Checked;
			}
			[param: MarshalAs( UnmanagedType.U1 )]set
			{
				avoidanceColorDuctCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// パラメータから画面に設定情報を表示します。<br/>
		/// 独自の入力情報を出す場合はオーバーライドします。<br/>
		/// </summary>
		public virtual void AcquireParameters()
		{
            // A missing key defaults to checked.
            passageRoomCheckBox.Checked = Parameters.GetBoolean("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsPassageRoom", true);
            
            // Names are stored as a count plus one key per index; with Count 2, the keys
            // PassageRoom.0.Name and PassageRoom.1.Name are read. A missing or empty name is
            // skipped rather than added as a blank entry, and Count 0 reads nothing.
            Int32 passageRoomCount = Parameters.GetInt32("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.PassageRoom.Count", 0);
            for (Int32 i = 0; i < passageRoomCount; i++)
            {
                String Name = Parameters.GetString("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.PassageRoom." + i + ".Name", "");
                if (!String.IsNullOrEmpty(Name)) passageRoomNames.Add(Name);
            }
            avoidanceRoomCheckBox.Checked = Parameters.GetBoolean("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsAvoidanceRoom", true);

            Int32 avoidanceRoomCount = Parameters.GetInt32("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.AvoidanceRoom.Count", 0);
            for (Int32 i = 0; i < avoidanceRoomCount; i++)
            {
                String Name = Parameters.GetString("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.AvoidanceRoom." + i + ".Name", "");
                if (!String.IsNullOrEmpty(Name)) avoidanceRoomNames.Add(Name);
            }
            avoidanceColorDuctCheckBox.Checked = Parameters.GetBoolean("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsAvoidanceColorDuct", true);

			// Called directly because assigning Checked its current value raises no
			// CheckedChanged, yet the enabled states and swatches must still follow the loaded
			// values; isInitialized is still false, so no PanelChanged is raised.
			PassageRoomCheckBox_CheckedChanged( this, null );
			AvoidanceRoomCheckBox_CheckedChanged( this, null );

			isInitialized = true;
		}

		/// <summary>
		/// 画面の設定情報をパラメータに記憶します。<br/>
		/// 独自の入力情報がある場合はオーバーライドします。<br/>
		/// </summary>
		public virtual void UpdateParameters()
		{
            Parameters.set_Boolean("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsPassageRoom", passageRoomCheckBox.Checked);

            // Count follows the current list size. Keys at higher indices left by an earlier,
            // longer list stay in the store, but AcquireParameters reads only up to Count.
            Parameters.set_Int32("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.PassageRoom.Count", passageRoomNames.Count);
            for (Int32 i = 0; i < passageRoomNames.Count; i++)
                Parameters.set_String("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.PassageRoom." + i + ".Name", passageRoomNames[i]);
            Parameters.set_Boolean( "Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsAvoidanceRoom", avoidanceRoomCheckBox.Checked );

            Parameters.set_Int32("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.AvoidanceRoom.Count", avoidanceRoomNames.Count);
            for (Int32 i = 0; i < avoidanceRoomNames.Count; i++)
                Parameters.set_String("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.AvoidanceRoom." + i + ".Name", avoidanceRoomNames[i]);
            Parameters.set_Boolean("Cmd.Facility.AutomaticConnectionSmokeExhaustRoomPanel.IsAvoidanceColorDuct", avoidanceColorDuctCheckBox.Checked);
			
		}
		/// <summary>
		/// 法規検証の配色のコントロールを初期化します。
		/// </summary>
		public void InitializeColorControl()
		{
            // Each swatch repaints through its Paint handler, which reads the current check box
            // state.
            passageRoomPictureBox.Invalidate();
            avoidanceRoomPictureBox.Invalidate();
		}
		
		/// <summary>
		/// Raised unconditionally, even before initialization.
		/// </summary>
		private void PassageRoomValueBox_ValueEditEnd( Object sender, EventArgs e)
		{
			
			PanelChanged?.Invoke( this, null );
		}

		private void AvoidanceRoomValueBox_ValueEditEnd( Object sender, EventArgs e)
		{
			PanelChanged?.Invoke( this, null );
		}

		private void PassageRoomCheckBox_CheckedChanged( object sender, EventArgs e)
		{
			// Room selection is only editable while its check box is on.
			passageRoomValueBox.Enabled = passageRoomCheckBox.Checked;
			InitializeColorControl();
			if( isInitialized ) PanelChanged?.Invoke( this, null );
		}

		private void AvoidanceRoomCheckBox_CheckedChanged( object sender, EventArgs e)
		{
			avoidanceRoomValueBox.Enabled = avoidanceRoomCheckBox.Checked;
			// The colour-duct option only applies while avoidance rooms are enabled.
			avoidanceColorDuctCheckBox.Enabled = avoidanceRoomCheckBox.Checked;

            InitializeColorControl();
            if( isInitialized ) PanelChanged?.Invoke( this, null );
		}

		private void AvoidanceColorDuctCheckBox_CheckedChanged( object sender, EventArgs e)
		{
			if( isInitialized ) PanelChanged?.Invoke( this, null );
		}

		private void PassageRoomPictureBox_Paint( Object @object, PaintEventArgs paintEventArgs)
		{
			// Checked fills the swatch with the route colour. Unchecked shows the control
			// background with an inner border in that colour, so the colour stays visible as an
			// outline. Only the clip rectangle being repainted is drawn.
			if( passageRoomCheckBox.Checked )
            {
                ControlPaint.FillRectangle( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, Application.SystemColors.AutoConnectionMainRoute );
            }
            else
			{
                ControlPaint.FillRectangle( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, System.Drawing.SystemColors.Control );
                ControlPaint.DrawRectangleInner( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, Application.SystemColors.AutoConnectionMainRoute );
            }
		}

		private void AvoidanceRoomPictureBox_Paint( Object @object, PaintEventArgs paintEventArgs)
		{

            if( avoidanceRoomCheckBox.Checked )
			{
				ControlPaint.FillRectangle( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, Application.SystemColors.AutoConnectionAvoidance );
			}
			else
			{
                ControlPaint.FillRectangle( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, System.Drawing.SystemColors.Control );
                ControlPaint.DrawRectangleInner( paintEventArgs.Graphics, paintEventArgs.ClipRectangle, Application.SystemColors.AutoConnectionAvoidance );
            }
		}		
		/// <summary>
		/// Toggling the check box runs its CheckedChanged handler, so a click on the swatch acts
		/// like a click on the check box.
		/// </summary>
		private void PassageRoomPictureBox_Click( Object @object, EventArgs eventArgs)
		{
			passageRoomCheckBox.Checked = !passageRoomCheckBox.Checked;
		}

		private void AvoidanceRoomPictureBox_Click( Object @object, EventArgs eventArgs)
		{
			avoidanceRoomCheckBox.Checked = !avoidanceRoomCheckBox.Checked;
		}

		private void PassageRoomValueBox_DropDown( object sender, EventArgs e )
		{
            // A new drop-down is built on every open and seeded with the current list; the result
            // is only taken back in the DropDownClosed handler.
            var dropDown = new AutomaticConnectionSmokeExhaustRoomSettingDropDown();

            dropDown.SetNameList( this.PassageRoomNames );
            dropDown.DropDownClosed += this.PassageRoomValueBox_DropDownClosed;

            var baseSize = dropDown.Size;
			var rect = this.passageRoomValueBox.BoxBounds;

            // Placement comes from the value box's inner box in screen coordinates and the
            // drop-down's own size, then shifts left by 8 logical pixels converted to device
            // pixels by DpiHelper.
            var bounds = ControlPaint.GetDropDownBounds( this.passageRoomValueBox.RectangleToScreen( rect ), baseSize );
            dropDown.Bounds = bounds;
            dropDown.Left = dropDown.Left - DpiHelper.ToDevice( 8 );
            dropDown.Show( this );
		}

		private void PassageRoomValueBox_DropDownClosed( object sender, EventArgs e )
		{
			// The sender is the drop-down that subscribed this handler in
			// PassageRoomValueBox_DropDown.
			var dropDown = ( AutomaticConnectionSmokeExhaustRoomSettingDropDown )sender;
			this.PassageRoomNames = dropDown.GetNameList();
			// Forces the value box to redraw its summary through PassageRoomValueBox_DrawItem with
			// the new list.
			this.passageRoomValueBox.Invalidate();
			PanelChanged?.Invoke( this, null );
		}

		private void PassageRoomValueBox_DrawItem( Object sender, DrawItemEventArgs drawItemEventArgs)
		{
			var text = "";

            // Joins the names with ", ", so [A, B, C] gives "A, B, C"; the separator is added only
            // once text is non-empty, and an empty list draws an empty item.
            foreach( string value in this.PassageRoomNames )
            {
				if( !String.IsNullOrEmpty( text ) ) text += ", ";
                text += value;
            }

            Color backColor = drawItemEventArgs.BackColor;
            Color foreColor = drawItemEventArgs.ForeColor;
			var bounds = drawItemEventArgs.Bounds;

            // The event's colours are used so the value box's own selection and enabled styling
            // carries through.
            ControlPaint.DrawTextItem( drawItemEventArgs.Graphics, text, drawItemEventArgs.Font, bounds, foreColor, backColor );
        }

		private void AvoidanceRoomValueBox_DropDown( object sender, EventArgs e )
		{
            // Mirrors the passage-room drop-down, seeded with the avoidance list.
            var dropDown = new AutomaticConnectionSmokeExhaustRoomSettingDropDown();

            dropDown.SetNameList( this.AvoidanceRoomNames );
            dropDown.DropDownClosed += this.AvoidanceRoomValueBox_DropDownClosed;

            var baseSize = dropDown.Size;
			var rect = this.avoidanceRoomValueBox.BoxBounds;

            // Same placement as the passage-room drop-down: under the box, shifted left by 8
            // logical pixels.
            var bounds = ControlPaint.GetDropDownBounds( this.avoidanceRoomValueBox.RectangleToScreen( rect ), baseSize );
            dropDown.Bounds = bounds;
            dropDown.Left = dropDown.Left - DpiHelper.ToDevice( 8 );
            dropDown.Show( this );
		}

		private void AvoidanceRoomValueBox_DropDownClosed( object sender, EventArgs e )
		{
			// The sender is the drop-down opened by AvoidanceRoomValueBox_DropDown.
			var dropDown = ( AutomaticConnectionSmokeExhaustRoomSettingDropDown )sender;
			// Replaces the stored list and repaints so the summary shows the new names.
			this.AvoidanceRoomNames = dropDown.GetNameList();
			this.avoidanceRoomValueBox.Invalidate();
			PanelChanged?.Invoke( this, null );
		}

		private void AvoidanceRoomValueBox_DrawItem( Object sender, DrawItemEventArgs drawItemEventArgs)
		{
			var text = "";

            // Same comma-joined summary as the passage-room box.
            foreach( string value in this.AvoidanceRoomNames )
            {
				if( !String.IsNullOrEmpty( text ) ) text += ", ";
                text += value;
            }

            Color backColor = drawItemEventArgs.BackColor;
            Color foreColor = drawItemEventArgs.ForeColor;
			var bounds = drawItemEventArgs.Bounds;

            ControlPaint.DrawTextItem( drawItemEventArgs.Graphics, text, drawItemEventArgs.Font, bounds, foreColor, backColor );
        }
	}
}
