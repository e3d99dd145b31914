// YSystematicsDuct is the Y-prefixed commands' name for SystematicsDuct, which has every member they use by name.
// Open: its SystematicsDic holds SystematicDuct where some Y code casts to YSystematicDuct.
global using YSystematicsDuct = ValleLia.Commands.Drawing.SystematicsDuct;
