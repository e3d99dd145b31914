/*
 * Chooses how ducts are targeted for numbering (one item, an area, or all) and which entity types
 * take part. The three radio buttons share one handler. It disables the mask button in single mode
 * and, once AcquireParameters has set started, forwards each change through RadioChanged.
 * AcquireParameters restores the mode (default all) and rebuilds entityTypes from per-type flags
 * that default to on, plus one canvas type. UpdateParameters writes those flags back. The mask
 * button edits the type list in a dialog and replaces it on OK.
 */
namespace ValleLia.Commands.Drawing
{
	using System;
	using System.Windows.Forms;
	using Entities.General;
	using ValleLia.Tools;

		public partial class YFabricateNumberingDuctTargetPanel:UserControl,ICommandChildPanel
		{
			/// <summary>
			/// Stays false until AcquireParameters finishes, so radio changes made while loading
			/// raise no RadioChanged.
			/// </summary>
			private bool started;
			private StringCollection entityTypes;

			#region Events

			public event EventHandler RadioChanged;

			#endregion

			// コンストラクタ
			public YFabricateNumberingDuctTargetPanel()
			{
				//  このメソッドはデザイナで必要です。
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont( this );

				this.started = false;
				this.entityTypes = new StringCollection();

				this.Text = "方法";
			}
			#region プロパティ
			/// <summary>
			/// Setting true checks area and setting false checks single; this property never
			/// selects all.
			/// </summary>
			public bool SelArea
			{
				set
				{
					this.radioButtonArea.Checked = value;
					this.radioButtonOne.Checked = ! value;
				}
				get
				{
					return	this.radioButtonArea.Checked;
				}
			}
			/// <summary>
			/// Maps 0 to single, 1 to area and 2 to all, and any other value falls back to single;
			/// the getter returns 0 when neither area nor all is checked.
			/// </summary>
			public int RadioNo
			{
				set
				{
					switch ( value )
					{
						case 0:
							this.radioButtonOne.Checked = true;
							break;
						case 1:
							this.radioButtonArea.Checked = true;
							break;
						case 2:
							this.radioButtonAll.Checked = true;
							break;
						default:
							this.radioButtonOne.Checked = true;
							break;
					}
				}
				get
				{
					if ( this.radioButtonArea.Checked )
					{
						return	1;
					}
					else if ( this.radioButtonAll.Checked )
					{
						return	2;
					}
					else
					{
						return	0;
					}
				}
			}
			/// <summary>
			/// The setter swaps the list object itself; AcquireParameters clears and refills
			/// whichever list is held at that time.
			/// </summary>
			public StringCollection EntityTypes
			{
				get
				{
					return	this.entityTypes;
				}
				set
				{
					this.entityTypes = value;
				}
			}
			#endregion

			#region メソッド

			#region ICommandChildPanel メンバ
			/// <summary>
			/// パラメータの取得と設定。
			/// </summary>
			public virtual void AcquireParameters()
			{
				string sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctTargetPanel.RadioNo";
				// Default 2 selects all when nothing is stored; on a first call started is still
				// false, so this raises no RadioChanged.
				RadioNo = ValleLia.Application.Parameters.GetInt32( sectionKey, 2 );

				this.entityTypes.Clear();
				foreach ( string name in ValleLia.Application.EntityInfos.GetNumberingDuctTypes())
				{
					String prefix = "FabricateNumberingDuct.";
					Boolean showByDefault = true; // 既定値
					// A type is included unless its flag, keyed as the prefix plus the type name,
					// is stored as false.
					if ( ValleLia.Application.Parameters.GetBoolean( prefix + name, showByDefault ))
					{
						this.entityTypes.Add( name );
					}
				}

				// The canvas type is handled apart from the GetNumberingDuctTypes list, with its
				// own flag that is also on by default.
				var canvasName2 = "Facility.Canvas.CubeCylinderCanvas";
				if ( ValleLia.Application.Parameters.GetBoolean( "FabricateNumberingDuct." + canvasName2, true ))
				{
					this.entityTypes.Add( canvasName2 );
				}

				this.started = true;
			}

			public virtual void UpdateParameters()
			{
				string sectionKey;
				sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctTargetPanel.RadioNo";

				ValleLia.Application.Parameters.set_Int32( sectionKey, this.RadioNo );
				foreach ( string name in ValleLia.Application.EntityInfos.GetNumberingDuctTypes())
				{
					String prefix = "FabricateNumberingDuct.";
					// Every known type gets a flag, so a type unchecked in the mask dialog is
					// stored as false rather than left at its old value.
					ValleLia.Application.Parameters.set_Boolean( prefix + name, this.entityTypes.Contains( name ));
				}

				var canvasName1 = "Facility.Canvas.CubeCylinderCanvas";
				String sectionKey2 = "FabricateNumberingDuct." + canvasName1;
				ValleLia.Application.Parameters.set_Boolean( sectionKey2, this.entityTypes.Contains( canvasName1 ));
			}
			#endregion
			public bool IsSingle()
			{
				return	this.radioButtonOne.Checked;
			}

			public bool IsArea()
			{
				return	this.radioButtonArea.Checked;
			}

			public bool IsAll()
			{
				return	this.radioButtonAll.Checked;
			}
			#endregion

			#region イベントメソッド

			public void radioButtonOne_CheckedChanged(object sender, EventArgs e)
			{
				// Each radio change runs this, so the mask button is usable only in area and all
				// modes.
				this.flatButtonMask.Enabled = ! this.radioButtonOne.Checked;

				if ( this.started )
				{
					this.RadioChanged?.Invoke ( sender, e );
				}
			}
			public void flatButtonMask_ButtonClick(object sender, EventArgs e)
			{
				YFabricateNumberingDuctMaskDialog dialog = new YFabricateNumberingDuctMaskDialog();
				dialog.SetChecked ( this.entityTypes );
				if ( ValleLia.Application.ModalDialog.Show ( dialog ) == DialogResult.OK )
				{
					// On OK the list object is replaced by the dialog's result; on cancel the old
					// list stays.
					this.entityTypes = dialog.GetChecked ();
				}
			}
			#endregion

		}
	}
