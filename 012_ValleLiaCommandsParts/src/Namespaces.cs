// Namespaces that files of this part import and that hold nothing they use: SpotPartsCreate.ContainerAttributesAndLabels.cs
// imports BimInformation and ConstructionTools (no part of the tree holds them),
// DiffuserWithBoxEditSmokePanel.cs SpreadsheetGear.Drawing.Layout and .Printing (the spreadsheet
// stand-in has no types there). They stand here empty so the imports compile.
namespace BimInformation { }
namespace ConstructionTools { }
namespace SpreadsheetGear.Drawing.Layout { }
namespace SpreadsheetGear.Drawing.Printing { }
