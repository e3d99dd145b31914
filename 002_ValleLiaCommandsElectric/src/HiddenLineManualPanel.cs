/*
 * A WinForms panel for the hidden-line command: the user picks whether to create or release marks,
 * and, when creating, how to draw them (an omit mark chosen from a combo box, a hidden mark, or no
 * mark). ProcessType and MarkType turn the state of two flat buttons and three radio buttons into
 * enum values and back; AcquireParameters and UpdateParameters load and store them under fixed
 * parameter keys. A second instance can be linked through InitContextPanel as a context copy: its
 * handlers write each change back into the linked panel instead of calling
 * CommandOperation.RepeatTemp, and its ProcessType setter raises no RadioChanged. A process type
 * other than None given to the constructor is fixed, and the stored ProcessType is then neither
 * read nor written.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// HiddenLineManualPanel の概要の説明です。
	/// </summary>
	//. -----------------------------------------------------------------
	public class HiddenLineManualPanel : UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.OmitMarkComboBox omitMarkComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton omitMarkRadioButton;
		private System.Windows.Forms.RadioButton hiddenMarkRadioButton;
		private System.Windows.Forms.RadioButton noneMarkRadioButton;
		private ValleLia.Forms.Controls.FlatButton createButton;
		private ValleLia.Forms.Controls.FlatButton releaseButton;
		/// <summary>
		/// Holds the combo box, the label and the three mark radios; the ProcessType setter enables
		/// it only for Create.
		/// </summary>
		private System.Windows.Forms.Panel markPanel;

		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.Container components;

		//. -----------------------------------------------------------------
		public enum ProcessTypes
		{
			/// <summary>
			/// Also passed to the constructor by a context panel, whose process type is copied
			/// later in InitContextPanel.
			/// </summary>
			None,
			Create,
			Release,
		}

		//. -----------------------------------------------------------------
		public HiddenLineManualPanel( ProcessTypes processType )
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				//_
				DpiHelper.SetupDefaultFont( this );

				//_
				Text = "Drawing method";

				//_
				string OmitMarkStr = "FillCircle";
				// Both names are taken out of the list, so neither can be chosen as an omit mark
				// or selected by the MarkType setter.
				this.omitMarkComboBox.Items.Remove( OmitMarkStr);

				string noneMarkStr = "Nothing";
				this.omitMarkComboBox.Items.Remove( noneMarkStr );

				this.omitMarkComboBox.SelectedIndex = 0;

				//. コンテキストパネルの場合、処理形式は初期化に渡される
				if( processType == ProcessTypes.None )
				{
					// A context panel leaves manualProcessType false and gets its state from
					// InitContextPanel.
					return;
				}
				this.ProcessType = processType;
				// Keeps AcquireParameters and UpdateParameters from touching the stored
				// ProcessType, so the type given here is not overwritten.
				this.manualProcessType = true;
				// Called directly because no radio event has fired yet; it syncs the combo's
				// visibility and requests re-acquisition.
				this.MarkRadioButton_CheckedChanged(this, null);
			}
			catch
			{
				// Disposes the partly built control before the exception is rethrown.
				base.Dispose( true );
				throw;
			}
			return;
		}

		//. -----------------------------------------------------------------
		/// <summary>
		///使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if ( disposing )
					components?.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
			return;
		}

		#region コンポーネント デザイナで生成されたコード 

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。 
		/// このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HiddenLineManualPanel));
			this.omitMarkComboBox = new ValleLia.Forms.Controls.OmitMarkComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.omitMarkRadioButton = new System.Windows.Forms.RadioButton();
			this.hiddenMarkRadioButton = new System.Windows.Forms.RadioButton();
			this.noneMarkRadioButton = new System.Windows.Forms.RadioButton();
			this.createButton = new ValleLia.Forms.Controls.FlatButton();
			this.releaseButton = new ValleLia.Forms.Controls.FlatButton();
			this.markPanel = new System.Windows.Forms.Panel();
			this.markPanel.SuspendLayout();
			this.SuspendLayout();
			// omitMarkComboBox
			resources.ApplyResources(this.omitMarkComboBox, "omitMarkComboBox");
			this.omitMarkComboBox.Name = "omitMarkComboBox";
			this.omitMarkComboBox.Reverse = true;
			this.omitMarkComboBox.SelectedOmitMarkName = "";
			this.omitMarkComboBox.SelectedIndexChanged += new System.EventHandler(this.OmitMarkComboBox_SelectedIndexChanged);
			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// omitMarkRadioButton
			resources.ApplyResources(this.omitMarkRadioButton, "omitMarkRadioButton");
			this.omitMarkRadioButton.Name = "omitMarkRadioButton";
			this.omitMarkRadioButton.TabStop = true;
			this.omitMarkRadioButton.UseVisualStyleBackColor = true;
			this.omitMarkRadioButton.CheckedChanged += new System.EventHandler(this.MarkRadioButton_CheckedChanged);
			// hiddenMarkRadioButton
			resources.ApplyResources(this.hiddenMarkRadioButton, "hiddenMarkRadioButton");
			this.hiddenMarkRadioButton.Name = "hiddenMarkRadioButton";
			this.hiddenMarkRadioButton.TabStop = true;
			this.hiddenMarkRadioButton.UseVisualStyleBackColor = true;
			this.hiddenMarkRadioButton.CheckedChanged += new System.EventHandler(this.MarkRadioButton_CheckedChanged);
			// noneMarkRadioButton
			resources.ApplyResources(this.noneMarkRadioButton, "noneMarkRadioButton");
			this.noneMarkRadioButton.Name = "noneMarkRadioButton";
			this.noneMarkRadioButton.TabStop = true;
			this.noneMarkRadioButton.UseVisualStyleBackColor = true;
			this.noneMarkRadioButton.CheckedChanged += new System.EventHandler(this.MarkRadioButton_CheckedChanged);
			// createButton
			resources.ApplyResources(this.createButton, "createButton");
			this.createButton.ButtonImageKey = "WiringHiddenLineManualCreate";
			this.createButton.LargeImage = true;
			this.createButton.Name = "createButton";
			this.createButton.ShowImage = true;
			this.createButton.Vertical = true;
			this.createButton.ButtonClick += new System.EventHandler(this.CreateButton_ButtonClick);
			// releaseButton
			resources.ApplyResources(this.releaseButton, "releaseButton");
			this.releaseButton.ButtonImageKey = "WiringHiddenLineManualRelease";
			this.releaseButton.LargeImage = true;
			this.releaseButton.Name = "releaseButton";
			this.releaseButton.ShowImage = true;
			this.releaseButton.Vertical = true;
			this.releaseButton.ButtonClick += new System.EventHandler(this.ReleaseButton_ButtonClick);
			// markPanel
			resources.ApplyResources(this.markPanel, "markPanel");
			this.markPanel.Controls.Add(this.omitMarkComboBox);
			this.markPanel.Controls.Add(this.label1);
			this.markPanel.Controls.Add(this.omitMarkRadioButton);
			this.markPanel.Controls.Add(this.noneMarkRadioButton);
			this.markPanel.Controls.Add(this.hiddenMarkRadioButton);
			this.markPanel.Name = "markPanel";
			// HiddenLineManualPanel
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.markPanel);
			this.Controls.Add(this.releaseButton);
			this.Controls.Add(this.createButton);
			this.Name = "HiddenLineManualPanel";
			this.markPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//. ========================================================= 
		public event System.EventHandler RadioChanged;

		//. -------------------------------------------------------- 
		public ProcessTypes ProcessType
		{
			get
			{
				// Create is tested first; the setter clears both buttons before checking one, so
				// at most one is checked through it.
				if( this.createButton.Checked == true )
				{
					return ProcessTypes.Create;
				}
				else if( this.releaseButton.Checked == true )
				{
					return ProcessTypes.Release;
				}
				return ProcessTypes.None;
			}
			set
			{
				this.createButton.Checked = false;
				this.releaseButton.Checked = false;
				switch( value )
				{
					case ProcessTypes.Create:
						this.createButton.Checked = true;
						this.markPanel.Enabled = true;
						break;
					case ProcessTypes.Release:
						this.releaseButton.Checked = true;
						this.markPanel.Enabled = false;
						break;
					default:
						// None leaves both buttons unchecked and the mark panel disabled.
						this.markPanel.Enabled = false;
						break;
				}
				// コンテキストリボンの場合、イベント発行に何かと不都合なのでスキップ
				if( this.contextRibbon == null)
				{
					// Null event args are passed; HiddenLineManualScopePanel listens to this to
					// relabel its radios.
					RadioChanged?.Invoke(this, null);
				}
				return;
			}
		}

		//. -------------------------------------------------------- 
		public ElectricWireMark.Type MarkType
		{
			get
			{
				// 消去非表示
				if( this.omitMarkRadioButton.Checked == true )
				{
					// Guards against SelectedIndex -1 when nothing is selected.
					if( this.omitMarkComboBox.SelectedIndex >= 0 &&
						this.omitMarkComboBox.SelectedIndex < this.omitMarkComboBox.Items.Count )
					{
						// The shown mark name is converted to the enum value of the same name.
						return StringConvert.ToEnum<ElectricWireMark.Type>( this.omitMarkComboBox.SelectedOmitMarkName );
					}
					else
					{
						return ElectricWireMark.Type.Nothing;
					}
				}
				// 非表示（マークはマークリストの後ろ希望）
				else if( this.hiddenMarkRadioButton.Checked == true )
				{
					return ElectricWireMark.Type.Hidden;
				}
				// マークしない
				else
				{
					return ElectricWireMark.Type.Nothing;
				}
			}
			set
			{
				// The raw number picks the branch: 0 checks the none radio, 8 checks the hidden
				// radio, any other value is looked up by name in the combo.
				if( (short)value == 0 )
				{
					// マークしない
					this.omitMarkRadioButton.Checked = false;
					this.hiddenMarkRadioButton.Checked = false;
					this.noneMarkRadioButton.Checked = true;
				}
				else if( (short)value == 8 )
				{
					// 非表示
					this.omitMarkRadioButton.Checked = false;
					this.hiddenMarkRadioButton.Checked = true;
					this.noneMarkRadioButton.Checked = false;
				}
				else
				{
					ElectricWireMark.Type drawMarkType = value;
					string omitMarkStr = drawMarkType.ToString();

					int len = this.omitMarkComboBox.Items.Count;
					int i;
					// Linear search by name; if nothing matches, i ends equal to len.
					for (i = 0; i < len; ++i)
					{
						string itemStr = (string)this.omitMarkComboBox.Items[i];
						if (itemStr == omitMarkStr)
						{
							break;
						}
					}
					if (i < len)
					{
						this.omitMarkRadioButton.Checked = true;
						this.hiddenMarkRadioButton.Checked = false;
						this.noneMarkRadioButton.Checked = false;
						this.omitMarkComboBox.SelectedIndex = i;
					}
					else
					{
						// A value whose name is not in the list, such as one removed in the
						// constructor, falls back to the none radio.
						this.omitMarkRadioButton.Checked = false;
						this.hiddenMarkRadioButton.Checked = false;
						this.noneMarkRadioButton.Checked = true;
					}
				}
			}
		}

		//. -------------------------------------------------------- 
		public virtual void AcquireParameters()
		{
			// Cross is the fallback passed for the mark type, Create for the process type.
			this.MarkType = Parameters.GetEnum<ElectricWireMark.Type>( "CmdPanel.Electric.HiddenLineManualPanel.MarkType",
				ElectricWireMark.Type.Cross );
			if ( manualProcessType == false )
			{
				this.ProcessType = Parameters.GetEnum<ProcessTypes>( "CmdPanel.Electric.HiddenLineManualPanel.ProcessType",
					ProcessTypes.Create );
				this.markPanel.Enabled = this.createButton.Checked;
				// Refreshes combo visibility and requests re-acquisition once the loaded values
				// are applied.
				this.MarkRadioButton_CheckedChanged(this, null);
			}
			return;
		}

		//. -------------------------------------------------------- 
		public virtual void UpdateParameters()
		{
			// Stored as the enum name so GetEnum can read it back.
			Parameters.set_String( "CmdPanel.Electric.HiddenLineManualPanel.MarkType",
				this.MarkType.ToString() );
			if ( manualProcessType == false )
			{
				Parameters.set_String( "CmdPanel.Electric.HiddenLineManualPanel.ProcessType",
					((ProcessTypes)this.ProcessType).ToString() );
			}
			return;
		}

		//. -------------------------------------------------------- 
		public void InitContextPanel(HiddenLineManualPanel control)
		{
			// Margins of 5 logical pixels, converted to device pixels.
			int bs = DpiHelper.ToDevice(5);
			int pbs = DpiHelper.ToDevice(5);

			// The mark panel is moved just under the create button, indented by bs, and the
			// control is shrunk to end at the panel's edges.
			int x = this.createButton.Left + bs;
			int y = this.createButton.Bottom;
			System.Drawing.Point p = new System.Drawing.Point( x, y );
			this.markPanel.Location = p;

			this.Height = this.markPanel.Bottom + pbs;
			this.Width = this.markPanel.Right;

			// State is copied before contextRibbon is set, so this ProcessType setter still raises
			// RadioChanged and radio changes made by the MarkType setter call RepeatTemp instead
			// of writing back into control.
			this.ProcessType = control.ProcessType;
			this.MarkType = control.MarkType;
			this.contextRibbon = control;
			return;
		}

		//. -----------------------------------------------------------------
		private void CreateButton_ButtonClick(object sender, EventArgs e)
		{
			this.ProcessType = ProcessTypes.Create;
			// コンテキストパネルで場合は、イベントを発行する
			if (this.contextRibbon != null)
			{
				// The linked panel has no contextRibbon, so its setter raises RadioChanged for
				// listeners such as the scope panel.
				this.contextRibbon.ProcessType = this.ProcessType;
			}
			return;
		}

		//. -----------------------------------------------------------------
		private void ReleaseButton_ButtonClick(object sender, EventArgs e)
		{
			this.ProcessType = ProcessTypes.Release;
			// コンテキストパネルで場合は、イベントを発行する
			if (this.contextRibbon != null)
			{
				this.contextRibbon.ProcessType = this.ProcessType;
			}
			return;
		}

		//. -----------------------------------------------------------------
		private void MarkRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Runs for the radio being unchecked as well as the one being checked, so one switch
			// can run it twice.
			this.omitMarkComboBox.Visible = this.omitMarkRadioButton.Checked;
			//. コンテキストパネルの場合、値をセットするだけ
			if (this.contextRibbon != null)
			{
				this.contextRibbon.MarkType = this.MarkType;
			}
			//. 通常パネルの場合、再取得を依頼する
			else
			{
				// The ordinary panel has no linked panel and requests re-acquisition instead.
				CommandOperation.RepeatTemp();
			}
			return;
		}

		//. -----------------------------------------------------------------
		private void OmitMarkComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			//. コンテキストパネルの場合、値をセットするだけ
			if (this.contextRibbon != null)
			{
				this.contextRibbon.MarkType = this.MarkType;
			}
			//. 通常パネルの場合、再取得を依頼する
			else
			{
				CommandOperation.RepeatTemp();
			}
			return;
		}

		//.-----------------------------------------------------------------
		HiddenLineManualPanel contextRibbon;
		/// <summary>
		/// manualProcessType is set only by the constructor when it receives a type other than
		/// None; contextRibbon stays null on the ordinary panel.
		/// </summary>
		private bool manualProcessType;
	}
}
