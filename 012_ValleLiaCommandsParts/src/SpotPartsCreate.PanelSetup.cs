/*
 * Builds the option panels that the spot-parts placement command shows for the part picked in the
 * tree dialog. Each Set…Panel method first removes and nulls the panel it owns, then creates a new
 * one only when the argument's part kind or spot info asks for it. It wires the panel's events,
 * seeds it from settings, parameters or the argument, and adds it with AddPanel. SetSymbolPanel
 * and SetDesignSymbolPanel report through ref flags whether the design panel should show
 * model-mode and paint options, and SetDesignPanel consumes those flags. Shared fields such as
 * spotType, sprinklerDesignPanel and rubberPolygon are written by some methods and read by others,
 * so the result depends on the order in which a caller runs them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Polyline = ValleLia.Primitives.Polyline;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// Rebuilds the symbol-size panel and sets the two design-panel visibility flags for the
		/// caller; both flags are assigned on every path, so their incoming values never matter.
		/// </summary>
		private void SetSymbolPanel(SpotPartsCreateArg createArg, ref bool visibleDesignPanelModelMode, ref bool visibleDesignPanelPaint)
		{
			if (symbolPanel != null)
			{
				base.RemovePanel(symbolPanel);
				symbolPanel = null;
			}
			// Only the tree dialog with exactly this name gets a symbol panel; any other dialog
			// name shows paint options and hides the model-mode option instead.
			if (Arg.SelectTreeDialog.Name == "汎用記号[部材]")
			{
				symbolPanel = new SpotPartsCreateSymbolPanel();
				symbolPanel.EventSizeReset += OnEventSizeReset;
				string text = "サイズ";
				SettingsProvider parameter = createArg.Parameter;
				PartsItem partsItem = createArg.PartsItem;
				string sizeKeyPrefix = "Cmd.Parts.SpotPartsCreate.SymbolSize.";
				// The size is remembered per part through its full ID. When nothing is stored, the
				// "サイズ" parameter of the argument is used, and 10.0 is the last fallback.
				symbolPanel.SymbolSize = Application.Settings.GetDouble(sizeKeyPrefix + partsItem.PartsID.FullID, parameter.GetDouble(text, 10.0));
				AddPanel(symbolPanel, 10);
				visibleDesignPanelModelMode = true;
				visibleDesignPanelPaint = false;
			}
			else
			{
				visibleDesignPanelModelMode = false;
				visibleDesignPanelPaint = true;
			}
		}

		/// <summary>
		/// Adds a design-symbol size panel only when the argument carries a design symbol item ID,
		/// and in that case clears the paint flag. The panel is added even when it ends up
		/// disabled.
		/// </summary>
		private void SetDesignSymbolPanel(SpotPartsCreateArg createArg, ref bool visibleDesignPanelPaint)
		{
			if (designSymbolPanel != null)
			{
				base.RemovePanel(designSymbolPanel);
				designSymbolPanel = null;
			}
			if (!(createArg.DesignSymbolItemID == null))
			{
				visibleDesignPanelPaint = false;
				designSymbolPanel = new SpotPartsCreateDesignSymbolPanel();
				// With no symbol entity selected, the panel is disabled and none of its sizes are
				// seeded.
				if (DesignSymbolCreateDialog.IsNoSymbolEntitySelected(createArg.PartsItem))
				{
					designSymbolPanel.Enabled = false;
				}
				else
				{
					// Any non-zero X, Y or Z symbol size switches the panel to separate height and
					// width sizes instead of a single size.
					if (createArg.SymbolSizeX != 0.0 || createArg.SymbolSizeY != 0.0 || createArg.SymbolSizeZ != 0.0)
					{
						designSymbolPanel.IsSquareSizeMode = true;
					}
					// User size mode is stored per design symbol parts ID and defaults to off.
					bool boolean = Application.Parameters.GetBoolean("Cmd.Parts.SpotPartsCreate.UserSizeMode." + createArg.DesignSymbolPartsID, false);
					designSymbolPanel.UserSizeMode = boolean;
					double baseSize = 0.0;
					double displaySizeW = 0.0;
					double displaySizeH = 0.0;
					// Every branch below divides 1 by the viewport scale, so a missing viewport or
					// a zero scale skips all display sizing. The display sizes then keep the
					// panel's own values and the base sizes stay 0.
					if (base.CurrentViewport != null && base.CurrentViewport.Scale != 0.0)
					{
						if (designSymbolPanel.IsSquareSizeMode)
						{
							Point point = new Point(createArg.SymbolSizeX, createArg.SymbolSizeY, createArg.SymbolSizeZ);
							// The raw X/Y/Z size is passed through the default matrix, so the
							// transformed X and Y can come out negative; every result below is
							// taken as an absolute value.
							point *= createArg.DefaultMatrix;
							if (createArg.PartsItem.ParentFolder.ClassName == "Valve")
							{
								double viewScale = 1.0 / base.CurrentViewport.Scale;
								double symbolSize = base.SingleLineSetting.PurposeSymbolSizeValves.GetSymbolSize(viewScale);
								// For valves the size from the single-line valve setting is
								// divided by 2.6. For example, a setting of 5.2 gives a factor of
								// 2, so a transformed Y of 3 shows a height of 6.
								double valveScale = symbolSize / 2.6;
								designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * valveScale, 2));
								designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * valveScale, 2));
								// The base sizes keep the transformed, rounded, unscaled values so
								// the panel can relate the shown size back to the symbol's own
								// size.
								displaySizeH = System.Math.Abs(Calc.Round(point.Y, 2));
								displaySizeW = System.Math.Abs(Calc.Round(point.X, 2));
							}
							else if (createArg.PartsItem.ParentFolder.ClassName == "Damper" || createArg.PartsItem.ParentFolder.ClassName == "AirVolume")
							{
								double viewScale2 = 1.0 / base.CurrentViewport.Scale;
								double symbolSize2 = base.SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(viewScale2);
								// Dampers and air-volume parts use half of the damper symbol size.
								// For example, a setting of 4 gives a factor of 2.
								double halfSize = symbolSize2 * 0.5;
								designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * halfSize, 2));
								designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * halfSize, 2));
								displaySizeH = System.Math.Abs(Calc.Round(point.Y, 2));
								displaySizeW = System.Math.Abs(Calc.Round(point.X, 2));
							}
							else
							{
								// Other parts use per-view-scale ratios, height and width
								// separately, and each falls back to 1 when its ratio table is
								// absent. The view scale is also passed to the panel.
								double ratioH = 1.0;
								if (createArg.SymbolRatioByViewScaleH != null)
								{
									double viewScale3 = 1.0 / base.CurrentViewport.Scale;
									ratioH = createArg.SymbolRatioByViewScaleH.GetSymbolRatio(viewScale3);
								}
								double ratioW = 1.0;
								if (createArg.SymbolRatioByViewScale != null)
								{
									ratioW = createArg.SymbolRatioByViewScale.GetSymbolRatio(1.0 / base.CurrentViewport.Scale);
								}
								double current = 1.0 / base.CurrentViewport.Scale;
								designSymbolPanel.ViewScale = current;
								designSymbolPanel.DisplaySizeH = System.Math.Abs(Calc.Round(point.Y * ratioH, 2));
								designSymbolPanel.DisplaySizeW = System.Math.Abs(Calc.Round(point.X * ratioW, 2));
								displaySizeH = System.Math.Abs(Calc.Round(point.Y, 2));
								displaySizeW = System.Math.Abs(Calc.Round(point.X, 2));
							}
						}
						else
						{
							// Single-size mode uses the argument's scalar SymbolSize in place of
							// the transformed point.
							double symbolSize3 = createArg.SymbolSize;
							if (createArg.PartsItem.ParentFolder.ClassName == "Valve")
							{
								double viewScale4 = 1.0 / base.CurrentViewport.Scale;
								double symbolSize4 = base.SingleLineSetting.PurposeSymbolSizeValves.GetSymbolSize(viewScale4);
								// Example: a valve setting of 5.2 and a symbol size of 1.5 give
								// 5.2 × 1.5 / 2.6 = 3.0.
								double current2 = symbolSize4 * symbolSize3 / 2.6;
								designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(current2, 2));
								baseSize = symbolSize3;
							}
							else if (createArg.PartsItem.ParentFolder.ClassName == "Damper" || createArg.PartsItem.ParentFolder.ClassName == "AirVolume")
							{
								double viewScale5 = 1.0 / base.CurrentViewport.Scale;
								double symbolSize5 = base.SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(viewScale5);
								// Example: a damper setting of 4 and a symbol size of 1.5 give 4 ×
								// 1.5 × 0.5 = 3.0.
								double current3 = symbolSize5 * symbolSize3 * 0.5;
								designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(current3, 2));
								baseSize = symbolSize3;
							}
							else
							{
								double ratio = 1.0;
								if (createArg.SymbolRatioByViewScale != null)
								{
									double viewScale6 = 1.0 / base.CurrentViewport.Scale;
									ratio = createArg.SymbolRatioByViewScale.GetSymbolRatio(viewScale6);
								}
								double current4 = 1.0 / base.CurrentViewport.Scale;
								designSymbolPanel.ViewScale = current4;
								// When no ratio table exists, the ratio stays 1, so the display
								// size is just the rounded symbol size.
								designSymbolPanel.DisplaySize = System.Math.Abs(Calc.Round(ratio * symbolSize3, 2));
								baseSize = symbolSize3;
							}
						}
						// Symbols that are not paper symbols switch the panel to model-size mode,
						// after their display sizes have been set.
						if (!createArg.IsPaperSymbol)
						{
							designSymbolPanel.ToModelSizeMode();
						}
					}
					if (!designSymbolPanel.IsSquareSizeMode)
					{
						// A stored size keyed by the design symbol item's full ID wins. Otherwise
						// the display size computed above becomes the starting value.
						designSymbolPanel.SymbolSize = Application.Parameters.GetDouble(string.Concat("Cmd.Parts.SpotPartsCreate.DesignSymbolSize.", createArg.DesignSymbolItemID.FullID), designSymbolPanel.DisplaySize);
						designSymbolPanel.BaseSize = baseSize;
					}
					else
					{
						// In square mode, height and width are stored and restored under separate
						// keys, each falling back to its own computed display value.
						designSymbolPanel.SymbolSizeH = Application.Parameters.GetDouble(string.Concat("Cmd.Parts.SpotPartsCreate.DesignSymbolSizeH.", createArg.DesignSymbolItemID.FullID), designSymbolPanel.DisplaySizeH);
						designSymbolPanel.SymbolSizeW = Application.Parameters.GetDouble(string.Concat("Cmd.Parts.SpotPartsCreate.DesignSymbolSizeW.", createArg.DesignSymbolItemID.FullID), designSymbolPanel.DisplaySizeW);
						designSymbolPanel.BaseSizeH = displaySizeH;
						designSymbolPanel.BaseSizeW = displaySizeW;
					}
				}
				AddPanel(designSymbolPanel, 10);
			}
		}

		/// <summary>
		/// Rebuilds the parts-code panel when parts codes apply to this argument, choosing the code
		/// table sheet from the kind of part.
		/// </summary>
		private void SetPartsCodePanel(SpotPartsCreateArg createArg)
		{
			if (partsCodePanel != null)
			{
				base.RemovePanel(partsCodePanel);
				partsCodePanel = null;
			}
			if (IsPartsCodeEnabled(createArg))
			{
				string partsCodeTableSheetID = null;
				// Outside the machine dialog, catalog parts use their own sheet ID. User parts and
				// dummy IDs use the "AggregateGroupKey" property, and an empty string when that
				// property is absent.
				if (!Arg.IsMachineDlg)
				{
					PartsItem partsItem = createArg.PartsItem;
					partsCodeTableSheetID = ((!partsItem.IsUserParts() && !partsItem.PartsID.IsDummy()) ? partsItem.SheetID : createArg.Properties.GetValue("AggregateGroupKey", ""));
				}
				else if (createArg.IsFacilityHeader())
				{
					// In the machine dialog only a facility header gets a sheet ID; any other
					// machine keeps null.
					partsCodeTableSheetID = "Header";
				}
				partsCodePanel = new SpotPartsPartsCodePanel(partsCodeTableSheetID);
				partsCodePanel.PartsCodeCreateChanged += OnEventPartsCodeCreateChanged;
				AddPanel(partsCodePanel, 10);
				// A code already carried by the argument is pushed into the panel after it has
				// been added, together with its sub code.
				if (createArg.PartsCode != null)
				{
					partsCodePanel.PartsCode = createArg.PartsCode;
					partsCodePanel.PartsSubCode = createArg.PartsSubCode;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds the speaker range panel for speaker parts only.
		/// </summary>
		private void SetSpeakerRangePanel(SpotPartsCreateArg createArg)
		{
			if (speakerRangePanel != null)
			{
				base.RemovePanel(speakerRangePanel);
				speakerRangePanel = null;
			}
			if (createArg.IsSpeaker())
			{
				speakerRangePanel = new SpotPartsSpeakerRangePanel();
				speakerRangePanel.PanelChanged += OnSpeakerPanelChanged;
				AddPanel(speakerRangePanel, 10);
				// The panel's initial range settings are copied into the argument at once, so
				// placement uses them even before any change event fires.
				createArg.ShowSpeakerRange = speakerRangePanel.ShowSpeakerRange;
				createArg.SpeakerRangeRadius = speakerRangePanel.Radius;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds the electric-board sub panel for board parts, passing the board management
		/// info.
		/// </summary>
		private void SetElBoardSubPanel(SpotPartsCreateArg createArg)
		{
			if (elBoardSubPanel != null)
			{
				base.RemovePanel(elBoardSubPanel);
				elBoardSubPanel = null;
			}
			if (createArg.ElBoard)
			{
				elBoardSubPanel = new SpotPartsCreateElBoardSubPanel(base.ElectricBoardManagementInfo);
				string fullIDWithoutGUID = createArg.PartsItem.FullIDWithoutGUID;
				string itemName = "";
				// The item name comes from the "名称" property and stays empty when that property is
				// missing or has an empty value.
				PartsData data = createArg.Properties.GetData("名称");
				if (data != null && !string.IsNullOrEmpty(data.Value))
				{
					itemName = data.Value;
				}
				elBoardSubPanel.SetItemFullID(fullIDWithoutGUID, itemName);
				AddPanel(elBoardSubPanel, 10);
			}
		}

		/// <summary>
		/// Rebuilds the diffuser panel for diffuser parts; only simulation diffusers get a
		/// non-empty parameter key prefix.
		/// </summary>
		private void SetDiffuserPanel(SpotPartsCreateArg createArg)
		{
			if (simulationDiffuserPanel != null)
			{
				base.RemovePanel(simulationDiffuserPanel);
				simulationDiffuserPanel = null;
			}
			if (createArg.IsDiffuser())
			{
				string text = "";
				if (createArg.IsSimulationDiffuser())
				{
					text = createArg.GetParametersKeyWidthPartsItem(Arg.ParametersKeyList);
				}
				// Defaults are written only when the prefix has no "IsAirVolume" entry yet. That
				// single key marks the whole group as initialized, so later user edits to the four
				// values are not overwritten.
				if (!string.IsNullOrEmpty(text) && !Application.Parameters.ContainsKey(text + "IsAirVolume"))
				{
					Application.Parameters.set_Boolean(text + "IsAirVolume", false);
					Application.Parameters.set_Double(text + "AirVolume", Arg.GetDefDiffuserAirVolume(createArg.PartsItem));
					Application.Parameters.set_String(text + "SurfaceArea", Arg.GetDiffuserSurfaceAreaText(createArg.PartsItem));
					Application.Parameters.set_String(text + "ApertureRatio", Arg.GetDefDiffuserApertureRatio(createArg.PartsItem));
				}
				// Non-simulation diffusers still get the panel, but with an empty key.
				simulationDiffuserPanel = new SpotPartsCreateSimulationDiffuserPanel(text);
				AddPanel(simulationDiffuserPanel, 10);
			}
		}

		private void SetPartsConnectPanel(SpotPartsCreateArg createArg)
		{
			if (partsConnectPanel != null)
			{
				base.RemovePanel(partsConnectPanel);
				partsConnectPanel = null;
			}
			// Parts whose folder entity type matches one of these exact names get no connect
			// panel.
			if (createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Symbol.Symbol" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Machine.Accessdoor" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Machine.RefrigerantPipeRack" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Machine.PipeCover" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Header.Header" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.SteelPlate.SteelPlate" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.BoltHole.BoltHole" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Support.SupportSteel" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.UBolt.UBolt" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Support.Suppor" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Machine.Mount" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Duct.Duct" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Pipe.CircleDuct" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Duct.RectCardboardDuct" || createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Pipe.PolygonCardboardDuct")
			{
				GC.KeepAlive(this);
			}
			else if (!createArg.IsConnectMode && !createArg.DiffuserBoxChecked)
			{
				partsConnectPanel = new PartsConnectPanel(PartsConnectPanel.KindCommand.HangerArate);
				// Connecting is enabled only for the single spot type, read from spotType as it
				// stands when this runs.
				partsConnectPanel.EnabledConnect = (spotType == SpotPartsAlignmentPanel.SpotTypes.Single);
				AddPanel(partsConnectPanel, 10);
			}
		}

		/// <summary>
		/// Sets up either the sprinkler design panel or the regular design panel, with the variant
		/// chosen by the part kind. The two flags control which paint and model-mode options
		/// appear.
		/// </summary>
		private void SetDesignPanel(SpotPartsCreateArg createArg, [MarshalAs(UnmanagedType.U1)] bool visibleDesignPanelModelMode, [MarshalAs(UnmanagedType.U1)] bool visibleDesignPanelPaint)
		{
			if (sprinklerDesignPanel != null)
			{
				base.RemovePanel(sprinklerDesignPanel);
				sprinklerDesignPanel = null;
			}
			// The sprinkler panel replaces the base design panel, so any existing one is removed
			// first.
			if (IsSprinklerAlignmentPanel)
			{
				if (base.DesignPanel != null)
				{
					base.RemoveDesignPanel();
				}
				sprinklerDesignPanel = new SpotPartsCreateSprinklerDesignPanel();
				sprinklerDesignPanel.ValueType = DesignPanelValueType.MultiSelect;
				sprinklerDesignPanel.Colors = base.Colors;
				sprinklerDesignPanel.Widths = base.Widths;
				sprinklerDesignPanel.Patterns = base.Patterns;
				sprinklerDesignPanel.SprayWaterCircleColors = base.Colors;
				sprinklerDesignPanel.SprayWaterCircleWidths = base.Widths;
				sprinklerDesignPanel.SprayWaterCirclePatterns = base.Patterns;
				sprinklerDesignPanel.VisiblePaint = visibleDesignPanelPaint;
				// Pen defaults come from the part's layer when it exists, and otherwise from the
				// layer panel's default pen values.
				Layer layer = base.Layers.FindLayer(GetLayerID());
				if (layer != null)
				{
					sprinklerDesignPanel.LayerColor = layer.PenColor;
					sprinklerDesignPanel.LayerWidth = layer.PenWidth;
					sprinklerDesignPanel.LayerPattern = layer.PenPattern;
				}
				else
				{
					short defaultLayerPenColor = (short)base.LayerPanel.DefaultLayerPenColor;
					sprinklerDesignPanel.LayerColor = defaultLayerPenColor;
					short defaultLayerPenWidth = (short)base.LayerPanel.DefaultLayerPenWidth;
					sprinklerDesignPanel.LayerWidth = defaultLayerPenWidth;
					short defaultLayerPenPattern = (short)base.LayerPanel.DefaultLayerPenPattern;
					sprinklerDesignPanel.LayerPattern = defaultLayerPenPattern;
				}
				sprinklerDesignPanel.DesignSpuitClicked += OnSprinklerDesignSpuitClicked;
				// After AddPanel, area creation is enabled only for the Area, Rectangle and
				// Polyline spot types.
				AddPanel(sprinklerDesignPanel, 0, true);
				if (sprinklerDesignPanel != null)
				{
					sprinklerDesignPanel.EnabledAreaCreate = ((spotType == SpotPartsAlignmentPanel.SpotTypes.Area || spotType == SpotPartsAlignmentPanel.SpotTypes.Rectangle || spotType == SpotPartsAlignmentPanel.SpotTypes.Polyline) ? true : false);
				}
			}
			else
			{
				if (sprinklerDesignPanel != null)
				{
					return;
				}
				// The base design panel is always rebuilt on this path, with one of three
				// variants.
				base.RemoveDesignPanel();
				EmergencyLightingItemList emergencyLightingItemList = new EmergencyLightingItemList();
				// Emergency lighting parts get an illumination-area sub panel, and any previous
				// one is disposed before it is replaced.
				if (GetEmergencyLightingData(createArg, emergencyLightingItemList))
				{
					if (emergencyLightingSubPanel != null)
					{
						emergencyLightingSubPanel.Dispose();
						emergencyLightingSubPanel = null;
					}
					emergencyLightingSubPanel = new SpotPartsCreateIlluminationAreaSubDesignPanel();
					emergencyLightingSubPanel.AllColors = base.Colors;
					emergencyLightingSubPanel.AllWidths = base.Widths;
					emergencyLightingSubPanel.AllPatterns = base.Patterns;
					Layer layer4 = base.Layers.FindLayer(GetLayerID());
					if (layer4 != null)
					{
						emergencyLightingSubPanel.EntityColorNo = layer4.PenColor;
						emergencyLightingSubPanel.EntityWidthNo = layer4.PenWidth;
						emergencyLightingSubPanel.EntityPatternNo = layer4.PenPattern;
					}
					else
					{
						emergencyLightingSubPanel.EntityColorNo = (short)base.LayerPanel.DefaultLayerPenColor;
						emergencyLightingSubPanel.EntityWidthNo = (short)base.LayerPanel.DefaultLayerPenWidth;
						emergencyLightingSubPanel.EntityPatternNo = (short)base.LayerPanel.DefaultLayerPenPattern;
					}
					// Any illuminance other than 2 puts the sub panel into incandescent lamp mode.
					emergencyLightingSubPanel.IncandescentLampMode = (emergencyLightingItemList.Illuminance != 2f);
					SpotPartsCreateIlluminationAreaSubDesignPanel item = emergencyLightingSubPanel;
					AddDesignPanel(null, item, DesignPanelValueType.MultiSelect, true, true, true, visibleDesignPanelPaint, visibleDesignPanelModelMode);
				}
				else if (createArg.IsSpeaker())
				{
					if (speakerRangeSubPanel != null)
					{
						speakerRangeSubPanel.Dispose();
						speakerRangeSubPanel = null;
					}
					speakerRangeSubPanel = new SpotPartsCreateSpeakerRangeSubDesignPanel();
					speakerRangeSubPanel.SetAllColors(base.Colors);
					speakerRangeSubPanel.SetAllWidths(base.Widths);
					speakerRangeSubPanel.SetAllPatterns(base.Patterns);
					Layer layer3 = base.Layers.FindLayer(GetLayerID());
					if (layer3 != null)
					{
						speakerRangeSubPanel.SetEntityColorNo(layer3.PenColor);
						speakerRangeSubPanel.SetEntityWidthNo(layer3.PenWidth);
						speakerRangeSubPanel.SetEntityPatternNo(layer3.PenPattern);
					}
					else
					{
						speakerRangeSubPanel.SetEntityColorNo((short)base.LayerPanel.DefaultLayerPenColor);
						speakerRangeSubPanel.SetEntityWidthNo((short)base.LayerPanel.DefaultLayerPenWidth);
						speakerRangeSubPanel.SetEntityPatternNo((short)base.LayerPanel.DefaultLayerPenPattern);
					}
					SpotPartsCreateSpeakerRangeSubDesignPanel item2 = speakerRangeSubPanel;
					AddDesignPanel(null, item2, DesignPanelValueType.MultiSelect, true, true, true, visibleDesignPanelPaint, visibleDesignPanelModelMode);
				}
				else
				{
					// All other parts get the plain design panel with the same option flags.
					AddDesignPanel(DesignPanelValueType.MultiSelect, true, true, true, visibleDesignPanelPaint, visibleDesignPanelModelMode);
				}
			}
		}

		/// <summary>
		/// Rebuilds the alignment panel, which decides the spot type and the rubber-band shape used
		/// while placing.
		/// </summary>
		private void SetAlignmentPanel(SpotPartsCreateArg createArg)
		{
			if (alignmentPanel != null)
			{
				base.RemovePanel(alignmentPanel);
				alignmentPanel = null;
				// Dropping the old panel resets spotType to single placement until the new panel
				// supplies its own value.
				spotType = SpotPartsAlignmentPanel.SpotTypes.Single;
			}
			// While a sprinkler design panel exists, both rubber shapes are cleared before any
			// rebuild.
			if (sprinklerDesignPanel != null)
			{
				rubberPolygon = null;
				rubberRectangle = null;
			}
			// A zero or negative alignment panel type means no alignment panel. In that case
			// spotType keeps its reset or earlier value.
			if (createArg.SpotInfo.PanelTypeAlignment <= 0)
			{
				return;
			}
			// The flag stays false while the panel is being configured and becomes true only at
			// the very end.
			finishAlignmentPanelSetting = false;
			alignmentPanel = new SpotPartsAlignmentPanel();
			if (Arg.SelectTreeTab != null)
			{
				// Range spot types are disabled when the tree tab command is "TabCell".
				alignmentPanel.EnabledSpotTypesRange(Arg.SelectTreeTab.CmdID != "TabCell");
			}
			alignmentPanel.UpdateKey = Arg.SelectTreeDialog.Name;
			alignmentPanel.SetSymbolSubscriptVisible(IsSubScriptEnabled());
			if (IsSubScriptEnabled())
			{
				bool fromSymbol = IsDesignSymbolMode();
				PartsItem partsItem;
				// In design symbol mode, subscripts always come from the design symbol parts item.
				if (IsDesignSymbolMode())
				{
					partsItem = createArg.DesignSymbolPartsItem;
				}
				else
				{
					// When there is no design symbol, the part's own symbol item is preferred. If
					// one is found, fromSymbol is set so that the subscript primitives are taken
					// from the symbol. Otherwise the part itself is used.
					partsItem = GetSymbolPartsItem(createArg.PartsItem);
					if (partsItem == null)
					{
						partsItem = createArg.PartsItem;
					}
					else
					{
						fromSymbol = true;
					}
				}
				if (partsItem != null)
				{
					List<string> subscriptTextList = GetSubscriptTextList(IsDesignSymbolMode());
					alignmentPanel.SetSubscriptList(subscriptTextList, partsItem.GetSubscriptPrimitives(fromSymbol));
					alignmentPanel.SubscriptDialogChanged += OnSpotPartsAlignmentSubscriptSettingDialogChanged;
					// The first subscript text is selected by default, and an empty list disables
					// the subscript option.
					if (subscriptTextList.Count >= 1)
					{
						alignmentPanel.SetSymbolSubscriptEnable(true);
						alignmentPanel.SymbolSubscriptText = subscriptTextList[0];
					}
					else
					{
						alignmentPanel.SetSymbolSubscriptEnable(false);
					}
				}
			}
			// This check reads the command's createArg field, not the parameter passed in.
			if (this.createArg.IsLuminaire())
			{
				calcDialogBak = null;
				alignmentPanel.ShowCalcButtun();
				alignmentPanel.CalcClicked += OnCalcClicked;
			}
			EmergencyLightingItemList val = new EmergencyLightingItemList();
			// The emergency lighting menu stays only for emergency lighting parts, with the same
			// illuminance rule as the design panel; other parts lose the menu.
			if (GetEmergencyLightingData(createArg, val))
			{
				alignmentPanel.IncandescentLampMode = (val.Illuminance != 2f);
			}
			else
			{
				alignmentPanel.RemoveEmergencyLightingMenu();
			}
			AddPanel(alignmentPanel, 10);
			alignmentPanel.PanelChanged += OnAlignmentPanelChanged;
			alignmentPanel.SpotTypeChanged += OnAlignmentPanelSpotTypeChanged;
			// Sprinkler settings are applied before spotType is read back, so the panel's value
			// after that setup is what gets used.
			if (IsSprinklerAlignmentPanel)
			{
				alignmentPanel.SetSprinklerSetting();
			}
			spotType = alignmentPanel.SpotType;
			setRangePolygon = false;
			createArg.ShowSprayWaterCircle = alignmentPanel.ShowSprayWaterCircle;
			createArg.SprayWaterCircleRadius = alignmentPanel.SprayWaterCircleRadius;
			// A new closed, temporary polygon is created for rubber-band feedback on every
			// rebuild, with pen values set explicitly.
			Polyline polyline = new Polyline();
			rubberPolygon = polyline;
			rubberPolygon.PenColor = 7;
			rubberPolygon.PenPattern = 2;
			rubberPolygon.PenWidth = 1;
			rubberPolygon.Closed = true;
			rubberPolygon.Paint = PaintFlags.TemporaryCAD;
			finishAlignmentPanelSetting = true;
			UpdateAnglePitch();
		}

		/// <summary>
		/// Adds the base-floor height panel only in design symbol mode.
		/// </summary>
		private void SetBaseFloorPanel(SpotPartsCreateArg createArg)
		{
			if (designSymbolHeightPanel != null)
			{
				base.RemovePanel(designSymbolHeightPanel);
				designSymbolHeightPanel = null;
			}
			if (!IsDesignSymbolMode())
			{
				return;
			}
			designSymbolHeightPanel = new SpotPartsCreateDesignSymbolHeightPanel(this);
			string panelDefaultHeight = createArg.SpotInfo.PanelDefaultHeight;
			// The part height comes from the plan height setting named by the spot info, and is 0
			// when that name is not defined.
			if (base.Database.PlanHeightSettings.ContainsKey(panelDefaultHeight))
			{
				designSymbolHeightPanel.PartsHeight = base.Database.PlanHeightSettings[panelDefaultHeight];
			}
			else
			{
				designSymbolHeightPanel.PartsHeight = 0.0;
			}
			// The change handler runs once directly so the initial height is applied before the
			// event is subscribed.
			OnBaseFloorPanelChanged(null, null);
			designSymbolHeightPanel.BaseFloorChanged += OnBaseFloorPanelChanged;
			AddPanel(designSymbolHeightPanel, 10);
		}

		/// <summary>
		/// Adds the height panel only when the spot info gives a positive height panel type,
		/// starting from the default height type.
		/// </summary>
		private void SetHeightPanel(SpotPartsCreateArg createArg)
		{
			if (heightPanel != null)
			{
				base.RemovePanel(heightPanel);
				heightPanel = null;
			}
			if (0 < createArg.SpotInfo.PanelTypeHeight)
			{
				int panelTypeHeight = createArg.SpotInfo.PanelTypeHeight;
				heightPanel = new SpotPartsHeightPanel(panelTypeHeight, base.FloorHeightSetting, base.Settings);
				heightPanel.RoomHeightVisible = Arg.RoomHeightVisible;
				heightPanel.PanelChanged += OnPanelChanged;
				heightPanel.UpdateKey = Arg.SelectTreeDialog.Name;
				heightPanel.HeightType = createArg.SpotInfo.PanelDefaultHeight;
				AddPanel(heightPanel, 10);
			}
		}
	}
}
