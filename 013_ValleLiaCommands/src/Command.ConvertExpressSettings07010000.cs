/*
 * Copies drawing and facility settings from the local settings database into this command's
 * Settings store. It also renames the connect type names on chained items of selected machines,
 * and rebuilds data-linked charts that carry an ElBoardLink. The three private methods share no
 * state beyond the command's Settings and the entity collections passed to them. The code itself
 * requires no order between them. Most settings are copied key for key, while a few are built from
 * helper objects that first load from the local database and then save into Settings.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		private void ConvertDrawingExpressSetting07010000()
        {
			// localData is fetched once, and every value below is read from its DatabaseSettings
			// and written into this command's Settings.
			LocalSettingsData localData = Application.LocalSettingsData.GetData(false);
			// The key is the same on both sides, so each value keeps its name in Settings; the
			// second argument of each Get call is the default passed in, here 0.
			Settings.Int32["ColorSettings.PrintBrightness"] = localData.DatabaseSettings.GetInt32("ColorSettings.PrintBrightness", 0);
            // The order object is built from Application.PurposeList, then Load runs before Save
            // so that what is saved reflects the values read from the local database.
            HiddenLinePurposeOrder hiddenLinePurposeOrder = new HiddenLinePurposeOrder(Application.PurposeList);
            hiddenLinePurposeOrder.Load(localData.DatabaseSettings);
            hiddenLinePurposeOrder.Save(Settings);
			Settings.Boolean["AutoHiddenLine.Default"] = localData.DatabaseSettings.GetBoolean("AutoHiddenLine.Default", true);

			AutoHiddenLineSettings autoHiddenLineSettings = new AutoHiddenLineSettings();
			// The same prefix is passed to Load and Save, so these settings sit under
			// "AutoHiddenLine.Settings." in both stores.
			autoHiddenLineSettings.Load(localData.DatabaseSettings, "AutoHiddenLine.Settings.");
			autoHiddenLineSettings.Save(Settings,"AutoHiddenLine.Settings.");
			// Mono and color use separate keys with different defaults, 10 and 20.
			Settings.Double["PrintSetting.Alpha.Mono"] = localData.DatabaseSettings.GetDouble("PrintSetting.Alpha.Mono", 10);
			Settings.Double["PrintSetting.Alpha.Color"] = localData.DatabaseSettings.GetDouble("PrintSetting.Alpha.Color", 20);
			// Same Load-then-Save pattern as the hidden line order above.
			PipeCenterLine pipeCenterLine = new PipeCenterLine();
			pipeCenterLine.Load(localData.DatabaseSettings);
			pipeCenterLine.Save(Settings);

			Settings.Boolean["StaticSettings.Facility.QuestionDisplay"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.QuestionDisplay", true);
			Settings.Boolean["StaticSettings.Facility.CrossMarkDisplay"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.CrossMarkDisplay", true);
			Settings.Boolean["StaticSettings.Facility.NgOverLap"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.NgOverLap", true);
			// The two plan heights are passed defaults of -1500 and 4000.
			Settings.Double["StaticSettings.Facility.VerticalPipingCreatePlanHeight1"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight1", -1500);
			Settings.Double["StaticSettings.Facility.VerticalPipingCreatePlanHeight2"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.VerticalPipingCreatePlanHeight2", 4000);

			PlanHeightSettings planHeightSettings = new PlanHeightSettings();
			planHeightSettings.Load(localData.DatabaseSettings);
			planHeightSettings.Save(Settings);

			// Each of the four flexible types is read into a FlexibleRouteSettings from the local
			// database, and its RadiusList is flattened into numbered size and radius keys.
			FlexibleRouteSettings flexibleRouteSettings = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.PipeFlexDefault, localData.DatabaseSettings);
			// The counter ends equal to the number of keys in RadiusList and is stored as
			// PolyCornerCount, so readers fetch indexes 0 to count-1. For example, a RadiusList
			// enumerating {25: 100, 50: 150} writes PolyCornerSize0=25, PolyCornerRadius0=100,
			// PolyCornerSize1=50, PolyCornerRadius1=150 and a count of 2. An empty RadiusList
			// writes no pairs and a count of 0.
			int i = 0;
			foreach (double size in flexibleRouteSettings.RadiusList.Keys)
            {
				this.Settings.Double["StaticSettings.Facility.PolyCornerSize" + i ] = size;
				this.Settings.Double["StaticSettings.Facility.PolyCornerRadius" + i] = flexibleRouteSettings.RadiusList[size];
				i++;
            }
			// MaxSizeRadius is stored apart from the numbered pairs and is written even when the
			// list is empty.
			Settings.Double["StaticSettings.Facility.PolyCornerRadiusLast"] = flexibleRouteSettings.MaxSizeRadius;
			Settings.Int32["StaticSettings.Facility.PolyCornerCount"] = i;

			// The variable is reused for the Sgp type, and counter j restarts at 0, so Sgp keys
			// are numbered independently of the Poly keys.
			flexibleRouteSettings = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.Sgp, localData.DatabaseSettings);
			int j = 0;
			foreach (double size in flexibleRouteSettings.RadiusList.Keys)
			{
				this.Settings.Double["StaticSettings.Facility.SgpCornerSize" + j] = size;
				this.Settings.Double["StaticSettings.Facility.SgpCornerRadius" + j] = flexibleRouteSettings.RadiusList[size];
				j++;
			}
			Settings.Double["StaticSettings.Facility.SgpCornerRadiusLast"] = flexibleRouteSettings.MaxSizeRadius;
			Settings.Int32["StaticSettings.Facility.SgpCornerCount"] = j;

			// Same flattening for Sus, with its own counter and key prefix.
			flexibleRouteSettings = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.Sus, localData.DatabaseSettings);
			int k = 0;
			foreach (double size in flexibleRouteSettings.RadiusList.Keys)
			{
				this.Settings.Double["StaticSettings.Facility.SusCornerSize" + k] = size;
				this.Settings.Double["StaticSettings.Facility.SusCornerRadius" + k] = flexibleRouteSettings.RadiusList[size];
				k++;
			}
			Settings.Double["StaticSettings.Facility.SusCornerRadiusLast"] = flexibleRouteSettings.MaxSizeRadius;
			Settings.Int32["StaticSettings.Facility.SusCornerCount"] = k;

			// Same flattening for Susthin, with its own counter and key prefix.
			flexibleRouteSettings = new FlexibleRouteSettings(FlexibleRouteSettings.FlexibleType.Susthin, localData.DatabaseSettings);
			int l = 0;
			foreach (double size in flexibleRouteSettings.RadiusList.Keys)
			{
				this.Settings.Double["StaticSettings.Facility.SusthinCornerSize" + l] = size;
				this.Settings.Double["StaticSettings.Facility.SusthinCornerRadius" + l] = flexibleRouteSettings.RadiusList[size];
				l++;
			}
			Settings.Double["StaticSettings.Facility.SusthinCornerRadiusLast"] = flexibleRouteSettings.MaxSizeRadius;
			Settings.Int32["StaticSettings.Facility.SusthinCornerCount"] = l;
            {
				Settings.Double["StaticSettings.Facility.RefrigerantCornerRadiusLast"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.RefrigerantCornerRadiusLast", 300);
				Settings.Double["StaticSettings.Facility.SprinklerFlexCornerRadiusLast"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.SprinklerFlexCornerRadiusLast", 50);
				Settings.Double["StaticSettings.Facility.OtherCornerRadiusLast"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.OtherCornerRadiusLast", 300);
			}
            {
				Settings.Boolean["StaticSettings.Facility.AutomaticDivisionDuct"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
				Settings.Boolean["StaticSettings.Facility.AutomaticEditFlange"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticEditFlange", false);
				Settings.Boolean["StaticSettings.Facility.Gasket"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.Gasket", false);
				Settings.Double["StaticSettings.Facility.GasketLength"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.GasketLength", 5);
				Settings.Double["StaticSettings.Facility.DuctMinimumLength"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctMinimumLength", 200);
				Settings.Double["StaticSettings.Facility.SpiralDuctMinimumLength"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.SpiralDuctMinimumLength", 200);
				Settings.Double["StaticSettings.Facility.DuctMinimumInterval"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctMinimumInterval", 100);
				Settings.Double["StaticSettings.Facility.DuctPartsTextSize"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100);

				// FlexR gets a fixed one-entry table: the count 1 and size 10000 are constants,
				// and only the radius and minimum radius come from the local database.
				Settings.Int32["StaticSettings.Facility.FlexRCornerCount"] = 1;
				Settings.Double["StaticSettings.Facility.FlexRCornerSize0"] = 10000;
				Settings.Double["StaticSettings.Facility.FlexRCornerRadius0"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadius0", 3);
				Settings.Double["StaticSettings.Facility.FlexRCornerRadiusMin"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.FlexRCornerRadiusMin", 1);

				Settings.Boolean["StaticSettings.Facility.CheckPlugCost"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true);

				// Pen pattern, color and width values are stored as Int16, unlike the Double
				// lengths around them.
				Settings.Int16["StaticSettings.Facility.DuctSectionMarkPenPattern"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenPattern", 2);
				Settings.Int16["StaticSettings.Facility.DiffuserCenterLinePenColor"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenColor", 8);
				Settings.Int16["StaticSettings.Facility.DiffuserCenterLinePenWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenWidth", 1);
				Settings.Int16["StaticSettings.Facility.DiffuserCenterLinePenPattern"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenPattern", 5);
				Settings.Double["StaticSettings.Facility.DiffuserCenterLineProtrusion"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.DiffuserCenterLineProtrusion", 150);
				Settings.Int16["StaticSettings.Facility.DiffuserHiddenPenPattern"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DiffuserHiddenPenPattern", 2);
				Settings.Int16["StaticSettings.Facility.DuctSectionMarkPenWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenWidth", 1);

				// Every hatch pitch and hatch width below is passed a default of 1.
				Settings.Double["StaticSettings.Facility.BoxHatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.BoxHatchPitch", 1);
				Settings.Double["StaticSettings.Facility.ConnectingDuctHatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ConnectingDuctHatchPitch", 1);
				Settings.Double["StaticSettings.Facility.ChamberHatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ChamberHatchPitch", 1);
				Settings.Double["StaticSettings.Facility.SilentElbowHatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.SilentElbowHatchPitch", 1);
				Settings.Double["StaticSettings.Facility.t16HatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.t16HatchPitch", 1);
				Settings.Double["StaticSettings.Facility.CanvasHatchPitch"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.CanvasHatchPitch", 1);

				Settings.Int16["StaticSettings.Facility.BoxHatchWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
				Settings.Int16["StaticSettings.Facility.ConnectingDuctHatchWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1);
				Settings.Int16["StaticSettings.Facility.ChamberHatchWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
				Settings.Int16["StaticSettings.Facility.SilentElbowHatchWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.SilentElbowHatchWidth", 1);
				Settings.Int16["StaticSettings.Facility.t16HatchhWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.t16HatchhWidth", 1);
				Settings.Int16["StaticSettings.Facility.CanvasHatchWidth"] = localData.DatabaseSettings.GetInt16("StaticSettings.Facility.CanvasHatchWidth", 1);
			}
            {
				// AutomaticDivisionElRack is set to false outright; unlike its neighbors it is not
				// read from the local database.
				Settings.Boolean["StaticSettings.Facility.AutomaticDivisionElRack"] = false;
				Settings.Boolean["StaticSettings.Facility.AutomaticEditElRackFlange"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticEditElRackFlange", true);
				Settings.Double["StaticSettings.Facility.NormalElRack"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.NormalElRack", 3000);
				Settings.Double["StaticSettings.Facility.ShortestElRack"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ShortestElRack", 200);
				Settings.Boolean["StaticSettings.Facility.AutomaticDivisionElBusDuct"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
				Settings.Boolean["StaticSettings.Facility.AutomaticEditBusDuctFlange"] = localData.DatabaseSettings.GetBoolean("StaticSettings.Facility.AutomaticEditBusDuctFlange", true);
				// Normal and shortest lengths come in pairs; the last three pairs default to 0.
				Settings.Double["StaticSettings.Facility.NormalKyodokytec"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.NormalKyodokytec", 3000);
				Settings.Double["StaticSettings.Facility.ShortestKyodokytec"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ShortestKyodokytec", 430);
				Settings.Double["StaticSettings.Facility.NormalSchneider"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.NormalSchneider", 0);
				Settings.Double["StaticSettings.Facility.ShortestSchneider"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ShortestSchneider", 0);
				Settings.Double["StaticSettings.Facility.NormalOthers"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.NormalOthers", 0);
				Settings.Double["StaticSettings.Facility.ShortestOthers"] = localData.DatabaseSettings.GetDouble("StaticSettings.Facility.ShortestOthers", 0);
			}


			// Sleeve center line settings follow the same Load-then-Save pattern.
			SleeveCenterLineSettings sleeveCenterLineSettings = new SleeveCenterLineSettings();
			sleeveCenterLineSettings.Load(localData.DatabaseSettings);
			sleeveCenterLineSettings.Save(Settings);

			// Keeps this command reachable by the garbage collector until this point.
			GC.KeepAlive(this);
        }

	    private void ConvertConnectTypeName07010000(DbEntities entities)
        {
			// targetTable is used only as a set of PartsSheetID values; its string values are
			// empty and never read. Machines whose sheet ID is in it have their items renamed
			// through connectTypeNameTableURect.
			Dictionary<string, string> targetTable = new Dictionary<string, string>();
			targetTable["2-03-02-01-001"] = "";
			targetTable["2-03-02-01-002"] = "";
			targetTable["2-03-02-01-003"] = "";
			targetTable["2-03-02-01-004"] = "";
			targetTable["2-03-02-01-005"] = "";
			targetTable["2-03-02-01-006"] = "";
			targetTable["2-03-02-01-007"] = "";
			targetTable["2-03-02-01-008"] = "";
			targetTable["2-03-02-01-009"] = "";
			targetTable["2-03-02-01-011"] = "";
			targetTable["2-03-02-01-501"] = "";
			targetTable["2-03-02-02-011"] = "";
			targetTable["2-03-03-03-001"] = "";
			targetTable["2-03-03-04-001"] = "";
			targetTable["2-03-03-06-001"] = "";
			targetTable["2-03-03-06-003"] = "";
			targetTable["2-03-03-06-005"] = "";
			targetTable["2-03-04-01-001"] = "";
			targetTable["2-03-04-01-002"] = "";
			targetTable["2-03-04-01-003"] = "";
			targetTable["2-03-04-01-004"] = "";
			targetTable["2-03-04-01-005"] = "";
			targetTable["2-03-04-01-006"] = "";
			targetTable["2-03-04-01-007"] = "";
			targetTable["2-03-04-01-008"] = "";
			targetTable["2-03-04-01-009"] = "";
			targetTable["2-03-04-01-010"] = "";
			targetTable["2-03-04-02-001"] = "";
			targetTable["2-03-04-02-002"] = "";
			targetTable["2-03-04-02-003"] = "";
			targetTable["2-03-04-02-004"] = "";
			targetTable["2-03-04-02-005"] = "";
			targetTable["2-03-04-02-006"] = "";
			targetTable["2-03-04-03-001"] = "";
			targetTable["2-03-04-03-002"] = "";
			targetTable["2-03-04-03-003"] = "";
			targetTable["2-03-04-03-004"] = "";
			targetTable["2-03-04-04-001"] = "";
			targetTable["2-03-04-04-002"] = "";
			targetTable["2-03-04-05-001"] = "";
			targetTable["2-03-04-05-002"] = "";
			targetTable["2-03-04-05-003"] = "";
			targetTable["2-03-04-06-001"] = "";
			targetTable["2-03-04-06-002"] = "";
			targetTable["2-03-04-06-003"] = "";
			targetTable["2-03-04-06-004"] = "";
			targetTable["2-03-04-06-005"] = "";
			targetTable["2-03-04-09-001"] = "";
			targetTable["2-03-04-10-001"] = "";
			targetTable["2-03-04-11-001"] = "";
			targetTable["2-03-04-12-001"] = "";
			targetTable["2-03-04-13-001"] = "";

			// connectTypeNameTableRect is, like targetTable, a set of PartsSheetID values, while
			// connectTypeNameTableURect and connectTypeNameTableRound map an old ConnectTypeName
			// to a new one.
			Dictionary<string, string> connectTypeNameTableRect = new Dictionary<string, string>();
			Dictionary<string, string> connectTypeNameTableURect = new Dictionary<string, string>();
			Dictionary<string, string> connectTypeNameTableRound = new Dictionary<string, string>();
			connectTypeNameTableRect["2-03-01-06-003"] = "";
			connectTypeNameTableRect["2-03-01-06-004"] = "";
			connectTypeNameTableRect["2-03-01-08-002"] = "";


			// The same old name "差込み(円形)" maps to different new names in the URect and Round
			// tables, so the result depends on which sheet-ID set the machine belongs to. For
			// example, a machine with sheet ID "2-03-02-01-001" and an item named "差込み(円形)" gets
			// "差込み(円形キャンバス)". With sheet ID "2-03-01-06-003" it gets "差込み(円形キャンバス不要)" instead.
			connectTypeNameTableURect["アングルフランジ(矩形)"] = "アングルフランジ(矩形キャンバス)";
			connectTypeNameTableURect["差込み(円形)"] = "差込み(円形キャンバス)";
			connectTypeNameTableRound["アングルフランジ(円形)"] = "アングルフランジ(円形キャンバス不要)";
			connectTypeNameTableRound["差込み(円形)"] = "差込み(円形キャンバス不要)";

			foreach (var entity in entities)
            {
				// Only Machine entities with a non-null PartsID are examined; all other entities
				// are left as they are.
				if (entity is Machine machine)
				{
					if (machine.PartsID != null)
                    {
						// items gathers renamed clones from both passes, so the machine is updated
						// only after both enumerations of machine.ChainedItems.Values have
						// finished.
						ChainedItems items = new ChainedItems();
						// Two separate checks rather than else-if; the two sheet-ID sets share no
						// value, so at most one pass adds items for a given machine.
						if (targetTable.ContainsKey(machine.PartsSheetID))
						{
							foreach (var item in machine.ChainedItems.Values)
							{
								if (connectTypeNameTableURect.ContainsKey(item.ConnectTypeName))
								{
									// The clone is renamed, not the item itself, and the change
									// reaches the machine only through UpdateChainedItem. Items
									// whose name is not in the table are not added and keep their
									// name.
									var i = item.Clone();
									i.ConnectTypeName = connectTypeNameTableURect[item.ConnectTypeName];
									items.Add(i);
								}
							}

						}
						if (connectTypeNameTableRect.ContainsKey(machine.PartsSheetID))
						{
							foreach (var item in machine.ChainedItems.Values)
							{
								if (connectTypeNameTableRound.ContainsKey(item.ConnectTypeName))
								{
									var i = item.Clone();
									i.ConnectTypeName = connectTypeNameTableRound[item.ConnectTypeName];
									items.Add(i);
								}
							}
						}

						// Each renamed clone is handed to UpdateChainedItem; when nothing matched,
						// this loop does nothing.
						foreach(var item in items.Values)
                        {
							machine.UpdateChainedItem(item);
                        }
                    }
                }
			}
			// Keeps this command reachable by the garbage collector until this point.
			GC.KeepAlive(this);

		}

	    private void UpdateDataLinkElCharts07010000(DbEntities entities)
        {
			// Qualifying charts are gathered first and rebuilt together in a single call.
			List<Chart> charts = new List<Chart>();
			foreach (var entity in entities.Values)
            {
				// The as-cast gives null for non-chart entities, so the pattern fails and only
				// charts go on.
				if ((entity as Chart) is Chart chart)
                {
					// Each nested null test guards the next member access. A chart is collected
					// only when it has a workbook and its form's DataLinkSetting, that setting's
					// ExcelSetting and its ElBoardLink are all non-null.
					if (chart.HaveWorkBook())
                    {
						ChartForm form = chart.ChartForm;
						if (form.DataLinkSetting != null)
                        {
							if (form.DataLinkSetting.ExcelSetting != null)
                            {
								if (form.DataLinkSetting.ExcelSetting.ElBoardLink != null)
                                {
									charts.Add(chart);
								}
                            }
                        }
                    }
                }
			}
			// RebuildDataLinkCharts is called only when at least one chart qualified, with false
			// as its second argument.
			if (charts.Count > 0)
            {
				this.RebuildDataLinkCharts(charts, false);
			}
        }

    }
}
