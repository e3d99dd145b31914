/*
 * Sets up and drives the route-information text command, which puts size, name, number or
 * attribute text onto picked facility elements. OnInitializeByCommand reads the command string and
 * fills the shared fields: category, command type, format type, target name and the panels the
 * mode needs. OnInitializePanelByCommand must run after it returns true, because it relies on
 * panelFormat and on those fields to pick the layer, design and option panels and to hook their
 * events. OnStart restores the saved alignment and either writes text at once for a preselection
 * or asks for a pick. OnEnter, OnBack and OnModeChanged then move the command between entity
 * selection, text-point selection, undo and exit, and OnEnd saves the alignment back.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Commands.Parts;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 経路情報の記入
	/// </summary>
	public partial class RouteInfomationTextCreate : Command
	{
		#region メソッド

		/// <summary>
		/// コマンドによる初期化
		/// </summary>
		/// <param name="cmdArg"></param>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		private bool OnInitializeByCommand(string cmdArg, SelectEntity selectEntity)
		{
			// Every branch below either assigns formatFlags or returns false, so the value passed
			// to TextCreatePanelFormat1 at the end is always set.
			TextCreatePanelFormat1.TextFormatTypes formatFlags;

			// Default prompt noun; only the CircuitNumber, WiringLength and BlinkPartition
			// branches replace it.
			this.routeInfoName = "サイズなどの文字";

			// The prefix tests run in order and the first match wins. A suffix such as LeadLine or
			// Center can follow the prefix and is read later by OnInitializePanelStyleRadioType.
			if (cmdArg.StartsWith("Pipe"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Pipe;
				this.commandType = CommandTypes.RouteInfomation;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Pipe);
				this.targetName = "配管､弁類､継手";
				// Pipe, Duct, Electric and Architecture use CommandTypes.RouteInfomation, while
				// Machine and Sleeve use CommandTypes.Name. All six build the same kind of content
				// panel.
				formatFlags = TextCreatePanelFormat1.TextFormatTypes.Pipe;
				// The content panel receives the floor-height setting, the settings and the custom
				// property names from the base command. It is also given the document.
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("Duct"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Duct;
				this.commandType = CommandTypes.RouteInfomation;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Duct);
				this.targetName = "ダクト､ダンパー､チャンバー､ボックス､制気口";
				formatFlags = TextCreatePanelFormat1.TextFormatTypes.Duct;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("Electric"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Electric;
				this.commandType = CommandTypes.RouteInfomation;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Electric);
				this.targetName = "ケーブルラック､ケーブルダクト､レースウェイ､バスダクト､電線管";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.Electric;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("Machine"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Machine;
				this.commandType = CommandTypes.Name;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Machine);
				this.targetName = "機器器具､鋼材､プレート､ブラケット";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.Machine;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("Sleeve"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Sleeve;
				this.commandType = CommandTypes.Name;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Sleeve);
				this.targetName = "スリーブ";
				formatFlags = TextCreatePanelFormat1.TextFormatTypes.Sleeve;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("Architecture"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Architecture;
				this.commandType = CommandTypes.RouteInfomation;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Architecture);
				this.targetName = "梁､柱､床､天井";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.Architecture;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg.StartsWith("FabricateNumberDuct"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Duct;
				this.commandType = CommandTypes.FabricateNumberDuct;
				// Numbering modes pass the command type as well, so each gets its own format type
				// even though it shares a category with the ordinary text mode.
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Duct, CommandTypes.FabricateNumberDuct);
				this.targetName = "ダクト";
				formatFlags = TextCreatePanelFormat1.TextFormatTypes.FabricateNumberDuct;
				// Numbering modes have no content panel. They use an approach panel, a number
				// panel and a list of rubber texts, which OnStart fills and OnEnd deletes.
				this.panelFabricateApproach = new RouteInfomationTextCreateFabricateApproachPanel(this.formatType);
				this.panelNumber = new RouteInfomationTextCreateNumberPanel(this.formatType);
				this.rubberItems = new List<RubberOfRouteText>();
				// External selection is turned off in each numbering mode and in the WiringLength
				// and BlinkPartition modes.
				selectEntity.EnabledSelectExternal = false;
            }
            else if (cmdArg.StartsWith("FabricateNumberSpiralDuct"))
            {
                this.categoryType = EntityInfo.CategoryTypes.Duct;
                this.commandType = CommandTypes.FabricateNumberSpiralDuct;
                this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Duct, CommandTypes.FabricateNumberSpiralDuct);
                this.targetName = "スパイラルダクト";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.FabricateNumberSpiralDuct;
                this.panelFabricateApproach = new RouteInfomationTextCreateFabricateApproachPanel(this.formatType);
                this.panelNumber = new RouteInfomationTextCreateNumberPanel(this.formatType);
                this.rubberItems = new List<RubberOfRouteText>();
                selectEntity.EnabledSelectExternal = false;
            }
            else if (cmdArg.StartsWith("FabricateNumber"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Pipe;
				this.commandType = CommandTypes.FabricateNumber;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Pipe, CommandTypes.FabricateNumber);
				this.targetName = "配管";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.FabricateNumber;
				this.panelFabricateApproach = new RouteInfomationTextCreateFabricateApproachPanel(this.formatType);
                this.panelNumber = new RouteInfomationTextCreateNumberPanel(this.formatType);
				this.rubberItems = new List<RubberOfRouteText>();
				selectEntity.EnabledSelectExternal = false;
			}
			else if (cmdArg.StartsWith("CellNumber"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Pipe;
				this.commandType = CommandTypes.CellNumber;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Pipe, CommandTypes.CellNumber);
				// Cell numbering shares the number panel and rubber list but gets no approach
				// panel.
				this.targetName = "桝";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.CellNumber;
				this.panelNumber = new RouteInfomationTextCreateNumberPanel(this.formatType);
				this.rubberItems = new List<RubberOfRouteText>();
				selectEntity.EnabledSelectExternal = false;
			}
			else if (cmdArg == "CircuitNumber")
			{
				this.categoryType = EntityInfo.CategoryTypes.Electric;
				this.commandType = CommandTypes.CircuitNumber;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Electric, CommandTypes.CircuitNumber);
				this.routeInfoName = "回路番号";
				this.targetName = "配線・器具";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.CircuitNumber;
			}
			else if (cmdArg.StartsWith("WiringLength"))
			{
				this.categoryType = EntityInfo.CategoryTypes.Electric;
				this.commandType = CommandTypes.WiringLength;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Electric, CommandTypes.WiringLength);
				this.routeInfoName = "長さなど";
				this.targetName = "配線";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.WiringLength;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
				selectEntity.EnabledSelectExternal = false;
			}
			else if (cmdArg == "SpaceAttribute")
			{
				this.categoryType = EntityInfo.CategoryTypes.Space;
				this.commandType = CommandTypes.SpaceAttribute;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Space);
				this.targetName = "部屋やゾーンの属性";
                formatFlags = TextCreatePanelFormat1.TextFormatTypes.SpaceAttribute;
				this.panelContent = new RouteInfomationTextCreateContentPanel(this.formatType,
					base.FloorHeightSetting, base.Settings, base.GetCustomPropertyNamesDic());
				this.panelContent.Document = base.Document;
			}
			else if (cmdArg == "BlinkPartition")
			{
				this.categoryType = EntityInfo.CategoryTypes.Electric;
				this.commandType = CommandTypes.BlinkPartition;
				this.formatType = RouteInformationFormatted.GetFormatType(EntityInfo.CategoryTypes.Electric, CommandTypes.BlinkPartition);
				this.routeInfoName = "点滅区分";
				this.targetName = "要素";
				formatFlags = TextCreatePanelFormat1.TextFormatTypes.BlinkPartition;
				selectEntity.EnabledSelectExternal = false;
			}
			else
			{
				// An unrecognised command string leaves panelFormat unset and reports failure.
				return false;
			}

			// The format panel is built for every recognised command, using the flags chosen
			// above.
			panelFormat = new TextCreatePanelFormat1(formatFlags, this);

			return true;
		}

		/// <summary>
		/// 各パネルを初期化します
		/// </summary>
		/// <param name="cmdArg">コマンドの文字列</param>
		/// <param name="arg">引数</param>
		private bool OnInitializePanelByCommand(string cmdArg, string arg)
		{
			// パラメータを獲得する
			if (panelContent != null)
			{
				// Each panel that the chosen mode created loads its parameters. Fields left null
				// by OnInitializeByCommand are skipped.
				panelContent.AcquireParameters();
			}
			if (panelNumber != null)
			{
				panelNumber.AcquireParameters();
			}
			if (panelFormat != null)
			{
				panelFormat.AcquireParameters();
			}
			if (panelFabricateApproach != null)
			{
				panelFabricateApproach.AcquireParameters();
			}
			// The circuit-number and blink-partition panels are built from the format panel, so
			// they can only be made here, after panelFormat exists.
			if (cmdArg == "CircuitNumber")
			{
				panelCircuitNumber = new RouteInfomationTextCreateCircuitNumberPanel(panelFormat, this);
			}
			else if (cmdArg == "BlinkPartition")
			{
				panelBlinkPartition = new RouteInfomationTextCreateBlinkPartitionPanel(panelFormat);
			}
			// panelFormat is not null-checked, so this method must only run after
			// OnInitializeByCommand has returned true.
			panelFormat.TextSettingSpuitClicked += new System.EventHandler(this.OnTextSettingSpuitClicked);

			// パネルを初期化する

			#region 経路情報スタイルパネル

			if (commandType != CommandTypes.CircuitNumber && commandType != CommandTypes.BlinkPartition)
			{
				// Every mode except CircuitNumber and BlinkPartition gets a style panel. The null
				// checks further down depend on it staying null in those two modes.
				panelStyle = new RouteInfomationTextCreateStylePanel(formatType, Database.Settings);
				panelStyle.AcquireParameters();
			}

            #endregion 経路情報スタイルパネル

            // The mode decides which layer and design panels appear and the order of the option
            // panels under them.
            switch(commandType)
            {
                case CommandTypes.FabricateNumber:
                case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
                    // Only the numbering modes use FabricateNumberLayerInitialKey. All other modes
                    // use CellNumberLayerInitialKey, and OnStart applies the matching key.
                    base.AddLayerPanel(LayerPanelValueType.RouteNumberText, 
                        FabricateNumberLayerInitialKey, 7, 1, 1, true);
                    base.AddDesignPanel(DesignPanelValueType.RouteNumberText,
                        true, true, true,
                        false, true);

                    base.AddPanel(panelNumber, 20);
                    base.AddPanel(panelStyle, 20);
                    base.AddPanel(panelFabricateApproach, 20);
                    base.AddPanel(panelFormat, 20);
                    break;
                case CommandTypes.CellNumber:
                    base.AddLayerPanel(LayerPanelValueType.RouteText, CellNumberLayerInitialKey, 7, 1, 1, true);
                    base.AddDesignPanel(DesignPanelValueType.RouteText,
                        true, true, true,
                        false, true);
                    base.AddPanel(panelStyle, 20);
                    base.AddPanel(panelFormat, 20);
                    break;

                case CommandTypes.CircuitNumber:
                    base.AddLayerPanel(LayerPanelValueType.RouteText, CellNumberLayerInitialKey, 7, 1, 1, true);
                    base.AddDesignPanel(DesignPanelValueType.RouteText,
                        true, true, true,
                        false, true);
                    base.AddPanel(panelCircuitNumber, 20);
                    base.AddPanel(panelFormat, 20);
                    // The circuit-number and blink-partition panels load their parameters after
                    // being added, unlike the panels loaded at the top of this method.
                    panelCircuitNumber.AcquireParameters();
                    break;
                case CommandTypes.BlinkPartition:
                    base.AddLayerPanel(LayerPanelValueType.RouteText, CellNumberLayerInitialKey, 7, 1, 1, true);
                    base.AddDesignPanel(DesignPanelValueType.RouteText,
                        true, true, true,
                        false, true);
                    base.AddPanel(panelBlinkPartition, 20);
                    base.AddPanel(panelFormat, 20);
                    panelBlinkPartition.AcquireParameters();
                    break;

                // Text modes pick their layer and design types from the category. For example, a
                // Space category from SpaceAttribute maps to the RouteTextRoom types.
                default:
                    #region 各分類毎
                    LayerPanelValueType layer = LayerPanelValueType.Undefined;
                    DesignPanelValueType design = DesignPanelValueType.Undefined;
                    switch (this.categoryType)
                    {
                        case EntityInfo.CategoryTypes.Architecture:
                            layer = LayerPanelValueType.RouteTextArchitecture;
                            design = DesignPanelValueType.RouteTextArchitecture;
                            break;
                        // Guide, Plate and Bracket keep the Undefined types. None of the text-mode
                        // branches in OnInitializeByCommand assigns these categories.
                        case EntityInfo.CategoryTypes.Guide:
                            break;
                        case EntityInfo.CategoryTypes.Sleeve:
                            layer = LayerPanelValueType.RouteTextSleeve;
                            design = DesignPanelValueType.RouteTextSleeve;
                            break;
                        case EntityInfo.CategoryTypes.Pipe:
                            layer = LayerPanelValueType.RouteTextPipe;
                            design = DesignPanelValueType.RouteTextPipe;
                            break;
                        case EntityInfo.CategoryTypes.Duct:
                            layer = LayerPanelValueType.RouteTextDuct;
                            design = DesignPanelValueType.RouteTextDuct;
                            break;
                        case EntityInfo.CategoryTypes.Machine:
                            layer = LayerPanelValueType.RouteTextMachine;
                            design = DesignPanelValueType.RouteTextMachine;
                            break;
                        case EntityInfo.CategoryTypes.Electric:
                            layer = LayerPanelValueType.RouteTextElectric;
                            design = DesignPanelValueType.RouteTextElectric;
                            break;
                        case EntityInfo.CategoryTypes.Plate:
                            break;
                        case EntityInfo.CategoryTypes.Bracket:
                            break;
                        case EntityInfo.CategoryTypes.Space:
                            layer = LayerPanelValueType.RouteTextRoom;
                            design = DesignPanelValueType.RouteTextRoom;
                            break;
                    }

                    base.AddLayerPanel(layer, CellNumberLayerInitialKey, 7, 1, 1, true);
                    base.AddDesignPanel(design,
                        true, true, true,                   
                        false, true);
                    // The content panel comes first here, ahead of the style and format panels.
                    base.AddPanel(panelContent, 20);
                    base.AddPanel(panelStyle, 20);
                    base.AddPanel(panelFormat, 20);
                    #endregion 各分類毎
                    break;
            }

			// 各パネルの変更時のイベントを登録する
			if (panelStyle != null)
			{
				// The radio type is set from the command suffix before the change handlers are
				// attached.
				this.OnInitializePanelStyleRadioType(cmdArg);
				panelStyle.RadioButtonChanged += new EventHandler(this.RadioButtonChanged);
				panelStyle.AngleChanged += new EventHandler(this.AngleChanged);
			}
			if (panelContent != null)
			{
                // A non-empty argument replaces the content format string, clears the base floor
                // name and sets NoUpdateParameters on the content panel.
                if (!string.IsNullOrEmpty(arg))
                {
                    panelContent.StringFormat = arg;
                    panelContent.BaseFloorName = "";
                    panelContent.NoUpdateParameters = true;
                }

                panelContent.TextChanged += new EventHandler(this.FormatChanged);
				// Records the content panel's starting format number in prevFormatNo.
				prevFormatNo = panelContent.FormatNo;
			}
			if (panelNumber != null)
			{
				panelNumber.CheckedChanged += new EventHandler(this.TextChanged);
				panelNumber.ModeChanged += new EventHandler(this.NumberModeChanged);
			}
			if (panelFormat != null)
			{
				panelFormat.FormatChanged += new EventHandler(this.TextChanged);
            }
			if (panelStyle != null)
			{
				panelStyle.TextModeChanged += new EventHandler(this.TextChanged);
				panelStyle.NoPrintCheckedChanged += new EventHandler(this.TextChanged);
				// Decoration is turned off when ContainsRefrigerantSizeNameInCircle reports true
				// for the content format string. Modes without a content panel always allow it.
				if (panelContent != null)
				{
					panelStyle.EnabledDecoration = !ValleLia.Entities.Facility.RouteInfomationText.ContainsRefrigerantSizeNameInCircle(panelContent.StringFormat);
				}
				else
				{
					panelStyle.EnabledDecoration = true;
				}
			}
			if (panelCircuitNumber != null)
			{
				panelCircuitNumber.PanelChanged += new EventHandler(this.TextChanged);
			}
			if (panelBlinkPartition != null)
			{
				panelBlinkPartition.PanelChanged += new EventHandler(this.TextChanged);
				panelBlinkPartition.ColumnDisplayChanged += new EventHandler(this.BlinkPartitionColumnDisplayChanged);
				panelBlinkPartition.ReverseChanged += new EventHandler(this.BlinkPartitionReverseChanged);
				panelBlinkPartition.ColumnNumberChanged += new EventHandler(this.BlinkPartitionColumnNumberChanged);
				panelBlinkPartition.KeepTextVectorChanged += new EventHandler(this.BlinkPartitionKeepTextVectorChanged);
			}
			// The four approach-panel handlers exist only in numbering modes other than
			// CellNumber, the only modes that create this panel.
			if (panelFabricateApproach != null)
			{
				panelFabricateApproach.MultipleSelectModeChanged += new EventHandler(this.FabricateApproachMultipleSelectModeChanged);
				panelFabricateApproach.TargetRouteCheckChanged += new EventHandler(this.FabricateApproachTargetRouteCheckChanged);
				panelFabricateApproach.TargetFittingCheckChanged += new EventHandler(this.FabricateApproachTargetFittingCheckChanged);
				panelFabricateApproach.OnlyOneCheckChanged += new EventHandler(this.FabricateApproachOnlyOneCheckChanged);
			}

            // GC.KeepAlive keeps this instance reachable until this point in the method.
            System.GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 配置指示のラジオボタンタイプ初期化
		/// </summary>
		/// <param name="cmdArg"></param>
		private bool OnInitializePanelStyleRadioType(string cmdArg)
		{
			// Returns false for the numbering, circuit and blink modes and leaves their radio type
			// alone. All other modes return true.
			switch (this.commandType)
			{
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
				case CommandTypes.FabricateNumberSpiralDuct:
				case CommandTypes.CellNumber:
				case CommandTypes.CircuitNumber:
				case CommandTypes.BlinkPartition:
					break;

				default:
					// Suffixes are matched against the full command string. For example,
					// "PipeLeadLineFixed" does not end with "LeadLine", so it falls to the next
					// test and becomes Leadline2.
					if (cmdArg.EndsWith("LeadLine"))
					{
						panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1;
					}
					else if (cmdArg.EndsWith("LeadLineFixed"))
					{
						panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2;
					}
					else if (cmdArg.EndsWith("Center"))
					{
						panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center;
					}
					else if (cmdArg.EndsWith("Upper"))
					{
						// An "Upper" suffix selects the Route radio type, and a "Point" suffix
						// selects Free.
						panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route;
					}
					else if (cmdArg.EndsWith("Point"))
					{
						panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free;
					}
					else
					{
						// With no known suffix the radio type stays at whatever AcquireParameters
						// loaded, and the user may still change it.
						System.GC.KeepAlive(this);
						return true;
					}
					// A suffix-chosen radio type is locked on the style panel through
					// RadioTypeFixed.
					panelStyle.RadioTypeFixed = true;
					System.GC.KeepAlive(this);
					return true;
			}
			return false;
		}

		/// <summary>
		/// ナンバリング専用チェックボックスチェック状態変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCheckedChangedFabricateNumOnlyCheckBox(object sender, EventArgs e)
		{
			// Copies the sender's checked state into the number panel's NumOnly. This handler does
			// nothing outside modes that have a number panel, or when the sender is not a
			// CheckBox.
			if (panelNumber != null)
			{
				CheckBox checkBox = sender as CheckBox;
				if (checkBox != null)
				{
					panelNumber.NumOnly = checkBox.Checked;
					System.GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ナンバリング加工板金ラジオボタン変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCheckedChangedFabricateRadioButton(object sender, EventArgs e)
		{
			if (panelNumber != null)
			{
				RadioButton radioButton = sender as RadioButton;
				if (radioButton != null)
				{
					// Maps the control name to a number: "Select1" gives 1, "Select2" gives 2, and
					// any other radio button gives 0.
					if (radioButton.Name == "Select1")
					{
						panelNumber.RadioNo = 1;
					}
					else if(radioButton.Name == "Select2")
					{
						panelNumber.RadioNo = 2;
					}
					else
					{
						panelNumber.RadioNo = 0;
					}
					System.GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// コマンド開始(初回のみ)イベント
		/// </summary>
		public override void OnStart()
		{
			List<RubberOfRouteText> rubberTexts;

			// Picks the initial layer from the same key used when the layer panel was added in
			// OnInitializePanelByCommand.
			switch (this.commandType)
			{
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
                    base.SetLayerInitial(FabricateNumberLayerInitialKey);
					break;

				default:
					base.SetLayerInitial(CellNumberLayerInitialKey);
					break;
			}

            string designName = "";
            // Restores the placement saved by OnEnd for this format type. Numbering modes always
            // use slot 0. Text modes use the content format number, or the not-found entry when
            // FormatNo is -1.
            switch (this.commandType)
            {
                case CommandTypes.FabricateNumber:
                case CommandTypes.CellNumber:
                case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
                    designName = this.formatType;
                    panelFormat.Placement = StringConvert.ToEnum<Alignment>(RouteInformationSettings.GetAlignment(designName, 0));
                    break;
                default:
                    // Text modes without a content panel, such as CircuitNumber and
                    // BlinkPartition, keep the format panel's current placement.
                    if (panelContent != null)
                    {
                        if (panelContent.FormatNo == -1)
                        {
                            designName = this.formatType;
                            panelFormat.Placement = StringConvert.ToEnum<Alignment>(
                               RouteInformationSettings.GetNotFoundAlignment(designName));
                        }
                        else
                        {
                            designName = this.formatType;
                            panelFormat.Placement = StringConvert.ToEnum<Alignment>(
                                RouteInformationSettings.GetAlignment(designName, panelContent.FormatNo));
                        }
                    }
                    break;
            }

            switch(commandType)
			{
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
					// Numbering modes show the existing numbers as rubber texts. An empty or null
					// list only raises an error message; the command keeps running.
					ShowFabricateNumberRubber();
					rubberTexts = this.rubberItems;
					if (rubberTexts == null || rubberTexts.Count == 0)
					{
						Message.Error(GetNoRouteWithNumberingExistsMessage());
					}
					break;
				case CommandTypes.CellNumber:
					ShowCellNumberRubber();
					rubberTexts = this.rubberItems;
					if (rubberTexts == null || rubberTexts.Count == 0)
					{
						Message.Error("ナンバリングされた桝がありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
					}
					break;
			}
			// rubberItem is registered for every mode, not only the numbering ones.
			base.AddRubberItem(rubberItem);

			// 事前に選択されたオブジェクトがあるか
			selectEntity.RemoveModuleChild();
			// Module children are removed from the preselection before it is counted, so only the
			// remaining elements decide whether writing starts at once.
			if (selectEntity.TotalCount > 0)
			{
				// オブジェクトを記入する位置を選択します
				if (GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center)
				{
					// In Center placement, a preselection only becomes the current selection. The
					// text is not written until Enter.
					base.SelectItem = selectEntity;
					execOnce = true;
				}
				else
				{
					// 記入開始
					base.SelectItem = selectEntity;
					execOnce = true;
					// For other placements, the preselection is picked again, the selection-change
					// handling runs, and the text is written straight away.
					selectEntity.ReSelecting();
					OnSelectChangedEntity();
					this.CreateRouteInfomation();
					// Number-type formats also get a tracker for moving the base point of the text
					// just written.
					if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
					{
						ShowChangeBasePointTracker();
					}
				}
			}
			else
			{
				// オブジェクト選択
				if (this.ObjectStart == true)
				{
					execOnce = true;
				}
				base.SelectItem = this.selectEntity;
				// Multi-select mode tells the user to finish the pick with the right-click confirm
				// item. Single-select mode only asks for the element.
				if (IsMultiSelect())
				{
					base.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。",
						this.routeInfoName, this.targetName);
				}
				else
				{
					base.OperationMessage = string.Format("{0}を記入する{1}を選択します",
						this.routeInfoName, this.targetName);
				}
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンド終了イベント
		/// </summary>
		public override void OnEnd()
		{
			// Rubber texts exist only in the numbering modes, so only they need deleting.
			switch (this.commandType)
			{
				case CommandTypes.FabricateNumber:
				case CommandTypes.CellNumber:
				case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
					this.DeleteRubberOfRouteTexts();
					break;
			}

			selectTextPoint.Clear();
			selectEntity.Clear();
			// Clears both selections and drops the linked-entity list so no picks carry over.
			linkEntities = null;

			// Stores the current placement under the same key that OnStart read: slot 0 for
			// numbering modes, or the content format number or the not-found entry for text modes.
			// Modes without a content panel store nothing.
			switch (commandType)
			{
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
				case CommandTypes.CellNumber:
                case CommandTypes.FabricateNumberSpiralDuct:
                    RouteInformationSettings.SetAlignment(
                        this.formatType, 0, panelFormat.Placement.ToString(), true);
                    break;

				default:
					if (panelContent != null)
					{
						if (panelContent.FormatNo == -1)
						{
							RouteInformationSettings.SetNotFoundAlignment(
                                this.formatType, panelFormat.Placement.ToString());
						}
						else
						{
							RouteInformationSettings.SetAlignment(
                                this.formatType, panelContent.FormatNo, panelFormat.Placement.ToString());
						}
					}
					break;
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Enterが押された時
		/// </summary>
		public override void OnEnter()
		{
			// Enter with nothing selected ends the command.
			if (selectEntity.TotalCount > 0)
			{
				// When ObjectStart is set and placement is Center, the first Enter during entity
				// selection only sets enterCenterOnce and returns. The text is written on the next
				// Enter.
				if (ObjectStart == true && enterCenterOnce == false && GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center)
				{
					if (base.SelectItem == selectEntity)
					{
						this.enterCenterOnce = true;
						return;
					}
				}
				// Nothing is written unless ValidateVisibleLayer returns true.
				if (ValidateVisibleLayer())
				{
					// At the text-point step on a polyline, OnEnterForPolyline handles the Enter.
					// Text is written here only if that call returns false, or in any other case.
					if (!(base.SelectItem == selectTextPoint && IsPolyline() && OnEnterForPolyline()))
					{
						this.CreateRouteInfomation();
						if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
						{
							ShowChangeBasePointTracker();
						}
					}
				}
			}
			else
			{
				base.CommandEnd();
			}
		}

		/// <summary>
		/// Enter可能かどうか
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(Tools.CommandStatus status)
		{
			// Enter is allowed during entity selection, when no selection step is active, or at
			// the text-point step on a polyline.
			status.Enabled = (base.SelectItem == selectEntity || base.SelectItem == null ||
				(base.SelectItem == selectTextPoint && IsPolyline()));
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻るが押された時
		/// </summary>
		public override void OnBack()
		{
			// 表示データを削除
			this.CancelUpdateEntities();
			this.entity = null;
			this.entityDict = null;

			// オブジェクト決定しているかどうか
			if (!ObjectStart && base.SelectItem == this.selectTextPoint)
			{
				// オブジェクト選択状態に戻す
				BackwardToSelectEntity();
				// The prompt is rebuilt the same way as in OnStart, so it matches the single- or
				// multi-select mode.
				if (IsMultiSelect())
				{
					base.OperationMessage = string.Format("{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。",
						this.routeInfoName, this.targetName);
				}
				else
				{
					base.OperationMessage = string.Format("{0}を記入する{1}を選択します",
						this.routeInfoName, this.targetName);
				}
			}
            else if (base.FlushCount > 0)
            {
                //Undo
                this.entity = null;
                this.entityDict = null;
                base.Undo();
            }
			else
			{
				// コマンドを終了する
				base.CommandEnd();
			}
		}

		/// <summary>
		/// 戻るが可能かどうか
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(Tools.CommandStatus status)
		{
			// Back is always enabled, because it can always at least end the command.
			status.Enabled = true;
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// モード変更時
		/// </summary>
		public override void OnModeChanged()
		{
			// 点を消す
			selectTextPoint.Clear();

			// 表示データを削除
			if (this.entity != null)
			{
				this.CancelUpdateEntities();
				this.entity = null;
				this.entityDict = null;
				base.Invalidate();
			}
		}

		#endregion メソッド

	}
}
