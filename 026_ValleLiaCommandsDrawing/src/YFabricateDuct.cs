// YFabricateDuct is the Y-prefixed commands' name for FabricateDuct, which has every member they use: one class under two names.
global using YFabricateDuct = ValleLia.Commands.Drawing.FabricateDuct;
