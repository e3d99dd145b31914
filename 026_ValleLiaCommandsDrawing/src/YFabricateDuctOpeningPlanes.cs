// YFabricateDuctOpeningPlanes is the Y-prefixed commands' name for FabricateDuctOpeningPlanes, which has every member they use: one class under two names.
global using YFabricateDuctOpeningPlanes = ValleLia.Commands.Drawing.FabricateDuctOpeningPlanes;
