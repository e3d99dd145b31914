/*
 * Wraps one of four height-entry controls, chosen by the constructor's type argument, and exposes
 * it as a command child panel titled 高さ. Every property and method forwards straight to that inner
 * control, which holds all the height, floor and history state. Changes in the inner control come
 * back through OnPanelChanged and are raised again as this panel's PanelChanged, with this panel
 * as sender. Parameter load and save build their key from UpdateKey, so UpdateKey should be set
 * before AcquireParameters or UpdateParameters is called.
 */
using System;
using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Tools;



namespace ValleLia.Commands
{
	/// <summary>
  /// SpotPartsHeightPanel の概要の説明です。
	/// </summary>
	public class SpotPartsHeightPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The single inner control that holds the state; it is created once in the constructor and
		/// every member below delegates to it.
		/// </summary>
		private SpotPartsHeightControl contextControlHeight;

		/// <summary>
		/// Suffix appended to the parameter key prefix; a null value concatenates as empty, which
		/// leaves the key ending in a dot.
		/// </summary>
		public string UpdateKey;

		public SpotPartsHeightPanel(int type, FloorHeightSetting floorSetting, SettingsProvider documentsettings)
		{
			// この呼び出しは、Windows.Forms コンポーネント デザイナで必要です。
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);


			// type must be 1 to 4; any other value leaves contextControlHeight null, so the
			// subscription below throws NullReferenceException.
			switch(type){
				case 1:
					contextControlHeight = new SpotPartsHeightControl1(floorSetting, documentsettings);
					break;
				case 2:
					contextControlHeight = new SpotPartsHeightControl2(floorSetting, documentsettings);
					break;
				case 3:
					contextControlHeight = new SpotPartsHeightControl3(floorSetting, documentsettings);
					break;
				case 4:
					contextControlHeight = new SpotPartsHeightControl4(floorSetting, documentsettings);
					break;
			}
			
			contextControlHeight.PanelChanged += new EventHandler(OnPanelChanged);
			contextControlHeight.Location = new System.Drawing.Point(0, 0);
			contextControlHeight.Name = "contextControlHeight";
			contextControlHeight.TabIndex = 0;
			this.Controls.Add(contextControlHeight);
			// The panel takes the inner control's width but keeps its own resource-defined height.
			this.Size = new System.Drawing.Size(contextControlHeight.Width, this.Size.Height);
			this.Text = "高さ";

      // Runs only after the inner control exists and is attached, since the call is forwarded to
      // it.
      SetFloorHeightSetting();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region コンポーネントデザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsHeightPanel));
			this.SuspendLayout();
			// 
			// SpotPartsHeightPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "SpotPartsHeightPanel";
			this.ResumeLayout(false);

		}
		#endregion

		public int PanelType{
			get{
				return contextControlHeight.PanelType;
			}
		}

		public double BaseHeight{
			get{
				return contextControlHeight.BaseHeight;
			}
			set{
				contextControlHeight.BaseHeight = value;
			}
		}

		public double FloorHeight{
			get{
				return contextControlHeight.FloorHeight;
			}
			set{
				contextControlHeight.FloorHeight = value;
			}
		}

		public bool IsAutoHeight{
			get{
				return contextControlHeight.IsAutoHeight;
			}
			set{
				contextControlHeight.IsAutoHeight = value;
			}
		}

		public string FloorName{
			get{
				return contextControlHeight.FloorName;
			}
			set{
				contextControlHeight.FloorName = value;
			}
		}

		public SpotCreateAlignmentHeights AlignmentHeight{
			get{
				return contextControlHeight.AlignmentHeight;
			}
			set{
				contextControlHeight.AlignmentHeight = value;
			}
		}

		public string HeightType{
			get{
				return contextControlHeight.HeightType;
			}
			set{
				contextControlHeight.HeightType = value;
			}
		}

		public bool IsRoomHeight{
			get{
				return contextControlHeight.IsRoomHeight;
			}
			set{
				contextControlHeight.IsRoomHeight = value;
			}
		}

    public bool IsCeiling
    {
      get
      {
        return contextControlHeight.IsCeiling;
      }
      set
      {
        contextControlHeight.IsCeiling = value;
      }
    }

		public double RoomOffsetHeight{
			get{
				return contextControlHeight.RoomOffsetHeight;
			}
			set{
				contextControlHeight.RoomOffsetHeight = value;
			}
		}

		public bool RoomHeightVisible{
			get{
				return contextControlHeight.RoomHeightVisible;
			}
			set{
				contextControlHeight.RoomHeightVisible = value;
			}
		}
		
		public bool IsUpstreamSide{
			get{
				return contextControlHeight.IsUpstreamSide;
			}
			set{
				contextControlHeight.IsUpstreamSide = value;
			}
		}

		public event EventHandler PanelChanged;
       
		/// <summary>
		/// Raises the event again with this panel as sender and null EventArgs, so handlers see the
		/// panel rather than the inner control and must not read the args.
		/// </summary>
		public void OnPanelChanged(object @object, System.EventArgs args)
		{
			if (PanelChanged != null)
			{
				PanelChanged(this, null);
			}
		}

		/// <summary>
		/// Example: with UpdateKey "A", the inner control reads its values under
		/// "CmdPanel.Facility.SpotPartsHeightPanel.A".
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "CmdPanel.Facility.SpotPartsHeightPanel." + UpdateKey;
			contextControlHeight.AcquireParameters(key);
		}

		/// <summary>
		/// Uses the same key as AcquireParameters, so values saved here are read back there as long
		/// as UpdateKey is unchanged.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key = "CmdPanel.Facility.SpotPartsHeightPanel." + UpdateKey;
			contextControlHeight.UpdateParameters(key);
		}

		/// <summary>
		/// 参照するベース床のパラメータを読込みする
		/// </summary>
		/// <param name="baseFloor">ベース床</param>
		public virtual void AcquireBaseFloor(string baseFloor)
		{
			// Goes through the FloorName property, so the name lands in the inner control.
			FloorName = baseFloor;
		}

		/// <summary>
		/// 参照するベース床のパラメータを更新する
		/// </summary>
		/// <param name="baseFloor">ベース床</param>
		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			// Writes the inner control's current floor name back into the caller's variable.
			baseFloor = FloorName;
		}

    public void SetFloorHeightSetting()
    {
      contextControlHeight.SetFloorHeightSetting();
    }

		/// <summary>
		/// Both AddHeightHistory overloads and GetHeightHistory forward to the inner control, which
		/// owns the history.
		/// </summary>
		public void AddHeightHistory(double floorHeight)
		{
      contextControlHeight.AddHeightHistory(floorHeight);
		}

    public void AddHeightHistory()
    {
      contextControlHeight.AddHeightHistory();
    }

    public double[] GetHeightHistory()
		{
			return contextControlHeight.GetHeightHistory();
		}


	}


}
