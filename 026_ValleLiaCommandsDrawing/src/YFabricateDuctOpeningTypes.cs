// YFabricateDuctOpeningTypes is the Y-prefixed commands' name for FabricateDuctOpeningTypes (the opening shapes Rectangle and Circle): one enum under two names, as YFabricateDuctOpeningPlanes.
global using YFabricateDuctOpeningTypes = ValleLia.Commands.Drawing.FabricateDuctOpeningTypes;
