// YSystematicPipe is the Y-prefixed commands' name for SystematicPipe, which has every member they use by name.
// Open: its Data/IDs hold FabricateData where the Y code reads YFabricateData (casts to YFabricateDataForSpiralDuct fail to compile).
global using YSystematicPipe = ValleLia.Commands.Drawing.SystematicPipe;
