/*
 * Provides a WinForms panel for entering fixture dimensions (main and extension width, depth,
 * thickness, frame width, lug size) plus a frame on/off checkbox, and stores these values in
 * Parameters under keys built from a category and a type. Setting FixtureCategory saves the
 * current box values under the previous category and type, then loads the values for the new
 * category. Setting FixtureType only changes the layout and labels. AcquireParameters fills the
 * boxes from stored values or defaults, then calls SetEnabledControls so visibility, positions and
 * the frame group's enabled state match the loaded values.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	public class FixtureCreateParameterPanel : UserControl, IMoveFocusByEnterKey
	{
		#region / Fields /

		private Forms.Controls.TextBoxWithHeadline width1TextBox;
		private System.Windows.Forms.CheckBox frameCheckBox;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private Forms.Controls.TextBoxWithHeadline lugTextBox;
		private Forms.Controls.TextBoxWithHeadline frameTextBox;
		private Forms.Controls.TextBoxWithHeadline width2TextBox;
		private Forms.Controls.TextBoxWithHeadline depthTextBox;
		private Forms.Controls.TextBoxWithHeadline thicknessTextBox;

		private Entities.Architecture.Fixture.FixtureCategoryFlags fixtureCategory;
		private Entities.Architecture.Fixture.FixtureTypeFlags fixtureType;
		/// <summary>
		/// Stays false until the first category change, so that change loads values without first
		/// writing the panel's never-loaded contents into Parameters.
		/// </summary>
		private bool isInitialized;

		#endregion

		#region / Initialize and Dispose /

		public FixtureCreateParameterPanel()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			// Runs after InitializeComponent so the font setup reaches the child controls it
			// created.
			DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				try
				{
					if( components != null )
						components.Dispose();
				}
				finally
				{
					// In the finally block so the base control is still disposed if disposing the
					// component container throws.
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region / Component Designer generated code /

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FixtureCreateParameterPanel));
            width1TextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            frameCheckBox = new System.Windows.Forms.CheckBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            thicknessTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            depthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            width2TextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            groupBox2 = new System.Windows.Forms.GroupBox();
            lugTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            frameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            // 
            // width1TextBox
            // 
            resources.ApplyResources(width1TextBox, "width1TextBox");
            width1TextBox.Name = "width1TextBox";
            width1TextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // frameCheckBox
            // 
            resources.ApplyResources(frameCheckBox, "frameCheckBox");
            frameCheckBox.Name = "frameCheckBox";
            frameCheckBox.UseVisualStyleBackColor = true;
            frameCheckBox.CheckedChanged += FrameCheckBox_CheckedChanged;
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(thicknessTextBox);
            groupBox1.Controls.Add(depthTextBox);
            groupBox1.Controls.Add(width2TextBox);
            groupBox1.Controls.Add(width1TextBox);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // thicknessTextBox
            // 
            resources.ApplyResources(thicknessTextBox, "thicknessTextBox");
            thicknessTextBox.Name = "thicknessTextBox";
            thicknessTextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // depthTextBox
            // 
            resources.ApplyResources(depthTextBox, "depthTextBox");
            depthTextBox.Name = "depthTextBox";
            depthTextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // width2TextBox
            // 
            resources.ApplyResources(width2TextBox, "width2TextBox");
            width2TextBox.Name = "width2TextBox";
            width2TextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(lugTextBox);
            groupBox2.Controls.Add(frameTextBox);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // lugTextBox
            // 
            resources.ApplyResources(lugTextBox, "lugTextBox");
            lugTextBox.Name = "lugTextBox";
            lugTextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // frameTextBox
            // 
            resources.ApplyResources(frameTextBox, "frameTextBox");
            frameTextBox.Name = "frameTextBox";
            frameTextBox.ValueType = Forms.Controls.ValueType.LengthDistance;
            // 
            // FixtureCreateParameterPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(frameCheckBox);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Name = "FixtureCreateParameterPanel";
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion

		#region / Public Methods /

        /// <summary>
        /// Loads values for the category and type held in the fields, not for any pending new
        /// value.
        /// </summary>
        public void AcquireParameters()
		{
			AcquireParameters( fixtureCategory , fixtureType );
		}
		public void AcquireParameters( Entities.Architecture.Fixture.FixtureCategoryFlags category , Entities.Architecture.Fixture.FixtureTypeFlags type )
		{
			string categoryPath =  category.ToString();
			string typePath = type.ToString();
			double ratio;
			// Sets the default main width as a multiple of 800: Hung and Sliding give 1600,
			// SwingSliding 2400, SwingTransom 3200, and any other type 800.
			switch ( type )
			{
				case Entities.Architecture.Fixture.FixtureTypeFlags.Hung :
				case Entities.Architecture.Fixture.FixtureTypeFlags.Sliding :
					ratio = 2.0;
					break;
				case Entities.Architecture.Fixture.FixtureTypeFlags.SwingSliding :
					ratio = 3.0;
					break;
				case Entities.Architecture.Fixture.FixtureTypeFlags.SwingTransom :
					ratio = 4.0;
					break;
				default :
					ratio = 1.0;
					break;
			}
			// This value only becomes the Depth default: 2000 for Door and 800 for every other
			// category.
			int widthDefault;
			if( category == Entities.Architecture.Fixture.FixtureCategoryFlags.Door )
				widthDefault = 2000;
			else
				widthDefault = 800;
			double breadth = widthDefault;


			// Keys take the form
			// "CmdPanel.Architecture.FixtureCreateParameterPanel.<category>.<type>.<name>", so
			// width, depth and thickness are kept separately for each category and type pair.
			BreadthOfMain = Parameters.GetDouble(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".BreadthOfMain" , ratio * 800 );

			// Only Ordinary stores an extension width; for other types the second box keeps
			// whatever value it already holds.
			if( type == Entities.Architecture.Fixture.FixtureTypeFlags.Ordinary )
			{
				BreadthOfExtension = Parameters.GetDouble(
					"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
					categoryPath + "." + typePath + ".BreadthOfExtension" , 400 );
			}

			Depth = Parameters.GetDouble(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".Depth" , breadth );

			Thickness = Parameters.GetDouble(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".Thickness" , 100 );

			// The frame settings use only the category in their keys, so all types of one category
			// share HaveFrame, FrameWidth and FrameLugSize.
			HaveFrame = Parameters.GetBoolean(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".HaveFrame" , false );

			FrameWidth = Parameters.GetDouble(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".FrameWidth" , 50.0 );

			FrameLugSize = Parameters.GetDouble(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".FrameLugSize" , 10.0 );

			// Runs after HaveFrame is loaded so the frame group's enabled state follows the loaded
			// value.
			SetEnabledControls( category , type );
		}

		public void UpdateParameters()
		{
			UpdateParameters( fixtureCategory , fixtureType );
		}
		public void UpdateParameters( Entities.Architecture.Fixture.FixtureCategoryFlags category , Entities.Architecture.Fixture.FixtureTypeFlags type )
		{
			string categoryPath =  category.ToString();
			string typePath = type.ToString();

			// The keys here must match the ones AcquireParameters reads, or saved values would
			// never be loaded again.
			Parameters.set_Double(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".BreadthOfMain" , BreadthOfMain );

			if( type == Entities.Architecture.Fixture.FixtureTypeFlags.Ordinary )
			{
				Parameters.set_Double(
					"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
					categoryPath + "." + typePath + ".BreadthOfExtension" , BreadthOfExtension );
			}

			Parameters.set_Double(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".Depth" , Depth );

			Parameters.set_Double(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + "." + typePath + ".Thickness" , Thickness );

			Parameters.set_Boolean(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".HaveFrame" , HaveFrame );

			Parameters.set_Double(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".FrameWidth" , FrameWidth );

			Parameters.set_Double(
				"CmdPanel.Architecture.FixtureCreateParameterPanel." + 
				categoryPath + ".FrameLugSize" , FrameLugSize );
		}

        public void SetEnabledControls()
        {
            SetEnabledControls(fixtureCategory, fixtureType);
        }
        public void SetEnabledControls(Entities.Architecture.Fixture.FixtureCategoryFlags category, Entities.Architecture.Fixture.FixtureTypeFlags type)
		{
			// Only the Ordinary type shows the second width box, and the layout below it moves to
			// fit.
			bool haveExtension = ( type == Entities.Architecture.Fixture.FixtureTypeFlags.Ordinary );

			if( haveExtension )
			{
				width2TextBox.Visible = true;
				// With the extension shown, groupBox1 is 22 logical pixels taller (113 against
				// 91), and groupBox2 and the checkbox move down by the same 22; DpiHelper.ToDevice
				// scales these design values to the current DPI.
				this.groupBox1.Height = DpiHelper.ToDevice( 113 );
				this.groupBox2.Top = DpiHelper.ToDevice( 122 );
				this.frameCheckBox.Top = DpiHelper.ToDevice(121);
			}
			else
			{
				width2TextBox.Visible = false;
				this.groupBox1.Height = DpiHelper.ToDevice( 91 );
				this.groupBox2.Top = DpiHelper.ToDevice( 100 );
				this.frameCheckBox.Top = DpiHelper.ToDevice(99);
			}

			string categoryLabel;
			if( category == Entities.Architecture.Fixture.FixtureCategoryFlags.Door )
				categoryLabel = "Door";
			else
				categoryLabel = "Window";

			// Builds label text from the category, for example Door with Ordinary gives
			// "MasterDoorWidth" and "SubDoorWidth", while a Window of another type gives
			// "WindowWidth".
			if( haveExtension )
			{
				width1TextBox.LabelText = "Master" + categoryLabel + "Width";
				width2TextBox.LabelText = "Sub" + categoryLabel + "Width";
			}
			else
			{
				width1TextBox.LabelText = categoryLabel + "Width";
			}
		
			// Frame width and lug size can be edited only while the frame checkbox is checked.
			this.groupBox2.Enabled = HaveFrame;
		}

		#endregion

		#region / Public Properties /

		public Entities.Architecture.Fixture.FixtureCategoryFlags FixtureCategory
		{
			get{ return fixtureCategory; }
			set
			{
				// Assigning the same category does nothing, so values are neither saved nor
				// reloaded.
				if( fixtureCategory != value )
				{
					if( isInitialized )
					{
						UpdateParameters( fixtureCategory , fixtureType );
					}
					else
					{
						isInitialized = true;
					}
					// The new category is passed in explicitly because the field still holds the
					// old one until the next line.
					AcquireParameters( value , fixtureType );
					fixtureCategory = value;
				}
			}
		}
		public Entities.Architecture.Fixture.FixtureTypeFlags FixtureType
		{
			get{ return fixtureType; }
			set
			{
				// Changing only the type neither saves nor reloads values; the boxes keep their
				// current contents until the category changes or the caller calls Acquire or
				// UpdateParameters.
				if( fixtureType != value )
				{
					SetEnabledControls( fixtureCategory , value );
					fixtureType = value;
				}
			}
		}

		/// <summary>
		/// Reads and writes the same box as BreadthOfMain.
		/// </summary>
		public double Breadth
		{
			get{ return width1TextBox.ValueDouble; }
			set
			{ 
				width1TextBox.ValueDouble = value; 
			}
		}
		public double BreadthOfMain
		{
			get{ return width1TextBox.ValueDouble; }
			set
			{ 
				width1TextBox.ValueDouble = value; 
			}
		}
		public double BreadthOfExtension
		{
			get{ return width2TextBox.ValueDouble; }
			set
			{ 
				width2TextBox.ValueDouble = value; 
			}
		}
		public double Depth
		{
			get{ return depthTextBox.ValueDouble; }
			set
			{ 
				depthTextBox.ValueDouble = value; 
			}
		}
		public double Thickness
		{
			get{ return thicknessTextBox.ValueDouble; }
			set
			{ 
				thicknessTextBox.ValueDouble = value; 
			}
		}

		/// <summary>
		/// Writing this property changes the checkbox, which raises CheckedChanged and refreshes
		/// the layout through SetEnabledControls.
		/// </summary>
		public bool HaveFrame
		{
			get{ return frameCheckBox.Checked; }
			set
			{ 
				frameCheckBox.Checked = value;
			}
		}
		public double FrameWidth
		{
			get{ return frameTextBox.ValueDouble; }
			set
			{ 
				frameTextBox.ValueDouble = value; 
			}
		}
		public double FrameLugSize
		{
			get{ return lugTextBox.ValueDouble; }
			set
			{ 
				lugTextBox.ValueDouble = value; 
			}
		}


		#endregion

		private void WidthInFrameSizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabledControls();
		}

		/// <summary>
		/// The only handler wired in InitializeComponent; it re-applies layout so groupBox2 is
		/// enabled or disabled as the checkbox changes.
		/// </summary>
		private void FrameCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabledControls();
		}

		private void CenterLineCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabledControls();
		}

		private void DustCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabledControls();
		}
		#region / IMoveFocusByEnterKey メンバ /

		/// <summary>
		/// Adds all six length boxes to group 0 in this order; width2TextBox is added even while
		/// SetEnabledControls has hidden it.
		/// </summary>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			list.Add( width1TextBox , 0 );
			list.Add( width2TextBox , 0 );
			list.Add( depthTextBox , 0 );
			list.Add( thicknessTextBox , 0 );
			list.Add( frameTextBox , 0 );
			list.Add( lugTextBox , 0 );
		}

		#endregion
	}
}
