using System;
using System.Drawing;
using System.Reflection;
using PropertyInfo = System.Reflection.PropertyInfo;
using System.Windows.Forms;

using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 構造物作成コマンドのスタイルパネルです。
	/// Hosts the creation panel of every frame style and shows the one of frameStyle (SetFrameStyle); the style combo
	/// switches between the styles of one kind (beam, pillar, wall, footing) through FrameCreate.SetDesignPanelValueType.
	/// Each value FrameCreate reads is handed on from the shown panel by its property name there (a style whose panel
	/// lacks it gives the default). The panels keep their values in Application.Parameters themselves.
	/// </summary>
	public class FrameCreateStylePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
	{
		public FloorHeightSetting floorHeightSetting;
		public SettingsProvider documentSettings;
		public FrameCreateStyles frameStyle;
		public FrameCreate FrameCreateCommand;
		public FrameCreateDisplayPanel frameCreateDisplayPanel;

		/// <summary>作図スタイルが変わったときに発生するイベントです (the picks so far no longer fit)</summary>
		public event EventHandler RadioChanged;

		public BeamCubeCreatePanel beamCubeCreatePanel = new BeamCubeCreatePanel();
		public BeamArcTypeCreatePanel beamArcTypeCreatePanel = new BeamArcTypeCreatePanel();
		public BeamHTypeCreatePanel beamHTypeCreatePanel = new BeamHTypeCreatePanel();
		public PillarCubeCreatePanel pillarCubeCreatePanel = new PillarCubeCreatePanel();
		public PillarCylinderCreatePanel pillarCylinderCreatePanel = new PillarCylinderCreatePanel();
		public PillarHTypeCreatePanel pillarHTypeCreatePanel = new PillarHTypeCreatePanel();
		public PillarOTypeCreatePanel pillarOTypeCreatePanel = new PillarOTypeCreatePanel();
		public WallNormalCreatePanel wallNormalCreatePanel = new WallNormalCreatePanel();
		public WallArcTypeCreatePanel wallArcTypeCreatePanel = new WallArcTypeCreatePanel();
		public FloorCreatePanel floorCreatePanel = new FloorCreatePanel();
		public CeilingCreatePanel ceilingCreatePanel = new CeilingCreatePanel();
		public RoofCreatePanel roofCreatePanel = new RoofCreatePanel();
		public FootingCubeCreatePanel footingCubeCreatePanel = new FootingCubeCreatePanel();
		public FootingCubeLeanCreatePanel footingCubeLeanCreatePanel = new FootingCubeLeanCreatePanel();
		public FootingHTypeCreatePanel footingHTypeCreatePanel = new FootingHTypeCreatePanel();

		private FlatComboBox styleComboBox;
		private FrameCreateStyles[] kindStyles = new FrameCreateStyles[0];

		public FrameCreateStylePanel()
		{
			Name = "FrameCreateStylePanel";
			Text = "Style";
		}

		/// <summary>Panels in FrameCreateStyles order.</summary>
		private Control[] Panels
		{
			get
			{
				return new Control[] { beamCubeCreatePanel, beamArcTypeCreatePanel, beamHTypeCreatePanel, pillarCubeCreatePanel, pillarCylinderCreatePanel,
					pillarHTypeCreatePanel, pillarOTypeCreatePanel, wallNormalCreatePanel, wallArcTypeCreatePanel, floorCreatePanel, ceilingCreatePanel,
					roofCreatePanel, footingCubeCreatePanel, footingCubeLeanCreatePanel, footingHTypeCreatePanel };
			}
		}

		/// <summary>The panel of the current style.</summary>
		private Control Current
		{
			get { return Panels[(int)frameStyle]; }
		}

		/// <summary>Gives the floor settings to every panel and shows the current style's panel (after the style combo when its kind has several styles).</summary>
		public void SetFrameStyle()
		{
			GiveSettings();
			SuspendLayout();
			Controls.Clear();
			kindStyles = KindStyles(frameStyle);
			int x = 0;
			if (kindStyles.Length > 1)
			{
				if (styleComboBox == null)
				{
					styleComboBox = new FlatComboBox();
					styleComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
					styleComboBox.ItemImageKeyArray = new string[0];
					styleComboBox.Location = new Point(3, 3);
					styleComboBox.Size = new Size(100, 22);
					styleComboBox.Name = "styleComboBox";
					styleComboBox.SelectedChanged += new EventHandler(StyleComboBox_SelectedChanged);
				}
				styleComboBox.Items.Clear();
				styleComboBox.Items.AddRange(Array.ConvertAll(kindStyles, s => s.ToString()));
				styleComboBox.Selected = Array.IndexOf(kindStyles, frameStyle);
				Controls.Add(styleComboBox);
				x = 106;
			}
			Control current = Current;
			current.Location = new Point(x, 0);
			Controls.Add(current);
			Size = new Size(x + current.Width, current.Height);
			ResumeLayout(false);
		}

		/// <summary>Every panel reads the floors and the drawing's settings; the command's AddPanel acquires the values before SetFrameStyle.</summary>
		private void GiveSettings()
		{
			foreach (Control panel in Panels)
			{
				panel.GetType().GetField("floorHeightSetting").SetValue(panel, floorHeightSetting);
				panel.GetType().GetField("documentSettings").SetValue(panel, documentSettings);
			}
		}

		/// <summary>The styles of the kind (beam, pillar, wall, footing; floor, ceiling and roof alone) that style belongs to.</summary>
		private static FrameCreateStyles[] KindStyles(FrameCreateStyles style)
		{
			if (style <= FrameCreateStyles.BeamHType)
				return new FrameCreateStyles[] { FrameCreateStyles.BeamCube, FrameCreateStyles.BeamArcType, FrameCreateStyles.BeamHType };
			if (style <= FrameCreateStyles.PillarOType)
				return new FrameCreateStyles[] { FrameCreateStyles.PillarCube, FrameCreateStyles.PillarCylinder, FrameCreateStyles.PillarHType, FrameCreateStyles.PillarOType };
			if (style <= FrameCreateStyles.WallArcType)
				return new FrameCreateStyles[] { FrameCreateStyles.WallNormal, FrameCreateStyles.WallArcType };
			if (style >= FrameCreateStyles.FootingCube)
				return new FrameCreateStyles[] { FrameCreateStyles.FootingCube, FrameCreateStyles.FootingCubeLean, FrameCreateStyles.FootingHType };
			return new FrameCreateStyles[] { style };
		}

		/// <summary>A new style keeps the old panel's values, shows its own panel with its kept values, and tells the command (ID, layer, display values).</summary>
		private void StyleComboBox_SelectedChanged(object sender, EventArgs e)
		{
			int index = styleComboBox.Selected;
			if (index < 0 || index >= kindStyles.Length || kindStyles[index] == frameStyle)
				return;
			UpdateParameters();
			string baseFloor = SelectedFloorName;
			frameStyle = kindStyles[index];
			SetFrameStyle();
			AcquireParameters();
			AcquireBaseFloor(baseFloor);
			if (FrameCreateCommand != null)
			{
				FrameCreateCommand.frameStyle = frameStyle;
				FrameCreateCommand.SetDesignPanelValueType(frameStyle);
			}
			if (RadioChanged != null)
				RadioChanged(this, EventArgs.Empty);
		}

		/// <summary>The current panel's property of that name (the most derived one), or fallback where the panel has none.</summary>
		private T Get<T>(string name, T fallback)
		{
			for (Type type = Current.GetType(); type != null && type.Namespace != null && type.Namespace.StartsWith("ValleLia"); type = type.BaseType)
			{
				PropertyInfo info = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (info == null)
					continue;
				object value = info.GetValue(Current, null);
				if (value is T)
					return (T)value;
				if (value != null && !value.GetType().IsEnum && !typeof(T).IsEnum && value is IConvertible)
					return (T)Convert.ChangeType(value, typeof(T));
				return fallback;
			}
			return fallback;
		}

		private bool Has(string name) { return Current.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy) != null; }

		public DesignPanelValueType DesignPanelValueType
		{
			get
			{
				if (frameStyle <= FrameCreateStyles.BeamHType) return DesignPanelValueType.Beam;
				if (frameStyle <= FrameCreateStyles.PillarOType) return DesignPanelValueType.Pillar;
				if (frameStyle <= FrameCreateStyles.WallArcType) return DesignPanelValueType.Wall;
				if (frameStyle == FrameCreateStyles.Floor) return DesignPanelValueType.Floor;
				if (frameStyle == FrameCreateStyles.Ceiling) return DesignPanelValueType.Ceiling;
				if (frameStyle == FrameCreateStyles.Roof) return DesignPanelValueType.Roof;
				return DesignPanelValueType.フーチング;
			}
		}

		public int RadioType { get { return Get("RadioType", 0); } }
		public string SelectedFloorName { get { return Get<string>("SelectedFloorName", null); } }
		/// <summary>Left (0), center (1) or right (2) of the picked line: beams and walls.</summary>
		public int Position { get { return Get("Position", 1); } }
		/// <summary>Which point of the outline is picked: pillars, floors, ceilings, roofs, footings.</summary>
		public Alignment Alignment { get { return Get("Position", Alignment.Center); } }
		public double Depth { get { return Get("Depth", 0.0); } }
		public double IntervalFromTop { get { return Get("IntervalFromTop", 0.0); } }
		public double IntervalFromBottom { get { return Get("IntervalFromBottom", 0.0); } }
		public double Thickness { get { return Get("Thickness", 0.0); } }
		public new double Width { get { return Get("Width", 0.0); } }
		public new double Height { get { return Get("Height", 0.0); } }
		public double Radius { get { return Get("Radius", 0.0); } }
		public double OffsetOfArc { get { return Get("OffsetOfArc", 0.0); } }
		public double Width1 { get { return Get("Width1", 0.0); } }
		public double Height1 { get { return Get("Height1", 0.0); } }
		public double Depth1 { get { return Get("Depth1", 0.0); } }
		public double Width2 { get { return Get("Width2", 0.0); } }
		public double Height2 { get { return Get("Height2", 0.0); } }
		public double Depth2 { get { return Get("Depth2", 0.0); } }
		public double BreadthOfBeam { get { return Get("Breadth", 0.0); } }
		public double BackOfBeam { get { return Get("Back", 0.0); } }
		public double Breadth1 { get { return Get("Breadth1", 0.0); } }
		public double Breadth2 { get { return Get("Breadth2", 0.0); } }
		public double Back1 { get { return Get("Back1", 0.0); } }
		public double Back2 { get { return Get("Back2", 0.0); } }
		public double HaunchLength1 { get { return Get("HaunchLength1", 0.0); } }
		public double HaunchLength2 { get { return Get("HaunchLength2", 0.0); } }
		public double HaunchStraightLength1 { get { return Get("HaunchStraightLength1", 0.0); } }
		public double HaunchStraightLength2 { get { return Get("HaunchStraightLength2", 0.0); } }
		public double LevelHaunchLength1 { get { return Get("LevelHaunchLength1", 0.0); } }
		public double LevelHaunchLength2 { get { return Get("LevelHaunchLength2", 0.0); } }
		public ABeam.HaunchStyle HaunchStyle1 { get { return HaunchStyle(Get("HaunchStyle1", ABeam.HaunchStyle.None), Get("HaunchStyleIndex1", 0)); } }
		public ABeam.HaunchStyle HaunchStyle2 { get { return HaunchStyle(Get("HaunchStyle2", ABeam.HaunchStyle.None), Get("HaunchStyleIndex2", 0)); } }
		public double WebThickness { get { return Get("WebThickness", 0.0); } }
		public double FlangeThickness { get { return Get("FlangeThickness", 0.0); } }
		public bool HaveBrokenLine { get { return Get("HaveBrokenLine", false); } }
		public bool IsRotate90 { get { return Get("IsRotate90", false); } }
		public bool IsResistCover { get { return Get("IsResistCover", false); } }
		public ResistCoverSetting.Shape ResistCoverShape { get { return Get("ResistCoverShape", ResistCoverSetting.Shape.HShape); } }
		public int ResistThickness { get { return Get("ResistCoverThickness", 0); } }
		public FireProofStructure FireProof { get { return Get("FireProof", default(FireProofStructure)); } }
		/// <summary>The chosen wall or floor material, empty while the panel's material name is off.</summary>
		public string WallMaterialName { get { return Get("IsUseMaterialName", false) ? Get("SelectedWallMaterialName", string.Empty) : string.Empty; } }
		public string FloorMaterialName { get { return Get("IsUseMaterialName", false) ? Get("SelectedFloorMaterialName", string.Empty) : string.Empty; } }

		/// <summary>The cube beam panel holds the style itself; the H-type one an index into its combo (0 standard, 1 haunch, 2 horizontal haunch, which takes Breadth1/2).</summary>
		private ABeam.HaunchStyle HaunchStyle(ABeam.HaunchStyle style, int index)
		{
			if (frameStyle != FrameCreateStyles.BeamHType)
				return style;
			return index == 1 ? ABeam.HaunchStyle.Haunch : index == 2 ? ABeam.HaunchStyle.LevelBreadth : ABeam.HaunchStyle.None;
		}

		/// <summary>The old beam commands (BeamNormal, BeamHaunch, ...) draw cube beams with fixed haunch styles.</summary>
		public void SetHaunchStyleForOldCommand(ABeam.HaunchStyle style1, ABeam.HaunchStyle style2)
		{
			beamCubeCreatePanel.SetHaunchStyleForOldCommand(style1, style2);
		}

		// Drawing types: cube beams and walls 0 two corners, 1 both ends, 2 four sides, 4 continuous ends; H-type beams 0, 1,
		// 2 both ends with size, 3 four sides, 5 and 6 continuous; arc beams and walls 0 center, 1 both ends, 2 ends and
		// offset; the rest 0 two corners, 1 one point, 2 four sides, 3 multi point (the cylinder 0 center, 1 one point).
		private bool IsArc { get { return frameStyle == FrameCreateStyles.BeamArcType || frameStyle == FrameCreateStyles.WallArcType; } }
		private bool IsLine { get { return frameStyle == FrameCreateStyles.BeamCube || frameStyle == FrameCreateStyles.WallNormal; } }
		private bool IsHType { get { return frameStyle == FrameCreateStyles.BeamHType; } }

		public bool IsOpposingCornerMode() { return RadioType == 0 && !IsArc && frameStyle != FrameCreateStyles.PillarCylinder; }
		public bool IsEdgeMode() { return RadioType == 1 && (IsLine || IsHType || IsArc); }
		public bool IsEdgeSizeMode() { return IsHType && RadioType == 2; }
		public bool IsContinuouslyEdgeMode() { return (IsLine && RadioType == 4) || (IsHType && RadioType == 5); }
		public bool IsContinuouslyEdgeSizeMode() { return IsHType && RadioType == 6; }
		public bool IsFourSideMode() { return IsHType ? RadioType == 3 : RadioType == 2 && !IsArc && frameStyle != FrameCreateStyles.PillarCylinder; }

		/// <summary>Base floor and level of the pick, e.g. "2FL+150" (the level from the floor: below it for beams, floors and footings, above it otherwise).</summary>
		public string GetFloorHeightText()
		{
			double interval = Has("IntervalFromBottom") ? IntervalFromBottom : IntervalFromTop;
			return SelectedFloorName + (interval >= 0.0 ? "+" : "") + interval;
		}

		/// <summary>After the option settings change the H-type size table may be shorter: keep the chosen size inside it.</summary>
		public void UpdateSteelSize()
		{
			int count = Application.SteelSizeTable.HTypeItems.Count;
			if (beamHTypeCreatePanel.SelectedSizeIndex >= count)
				beamHTypeCreatePanel.SelectedSizeIndex = System.Math.Max(0, count - 1);
		}

		public virtual void AcquireParameters()
		{
			GiveSettings();
			ICommandChildPanel panel = Current as ICommandChildPanel;
			if (panel != null)
				panel.AcquireParameters();
		}

		public virtual void UpdateParameters()
		{
			ICommandChildPanel panel = Current as ICommandChildPanel;
			if (panel != null)
				panel.UpdateParameters();
		}

		public virtual void AcquireBaseFloor(string baseFloor)
		{
			GiveSettings();
			IBaseFloorOfCommandChildPanel panel = Current as IBaseFloorOfCommandChildPanel;
			if (panel != null)
				panel.AcquireBaseFloor(baseFloor);
		}

		public virtual void UpdateBaseFloor(ref string baseFloor)
		{
			IBaseFloorOfCommandChildPanel panel = Current as IBaseFloorOfCommandChildPanel;
			if (panel != null)
				panel.UpdateBaseFloor(ref baseFloor);
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			ArchitectureCreatePanel architecture = Current as ArchitectureCreatePanel;
			IMoveFocusByEnterKey panel = Current as IMoveFocusByEnterKey;
			if (architecture != null)
				architecture.MoveFocusByEnterKey(list);
			else if (panel != null)
				panel.MoveFocusByEnterKey(list);
		}
	}
}
