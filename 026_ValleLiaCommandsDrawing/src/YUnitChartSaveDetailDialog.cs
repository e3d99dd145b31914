// YUnitChartSaveDetailDialog is the Y-prefixed unit chart save dialog's name for UnitChartSaveDetailDialog (rows and row height): one dialog under two names.
global using YUnitChartSaveDetailDialog = ValleLia.Commands.Drawing.UnitChartSaveDetailDialog;
