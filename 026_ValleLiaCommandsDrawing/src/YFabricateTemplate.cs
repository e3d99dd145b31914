// YFabricateTemplate is the Y-prefixed commands' name for FabricateTemplate, which has every member they use: one class under two names.
global using YFabricateTemplate = ValleLia.Commands.Drawing.FabricateTemplate;
