// YFabricateJoint is the Y-prefixed commands' name for FabricateJoint, which has every member they use: one class under two names (YFabricateJointForSpiralDuct derives from it).
global using YFabricateJoint = ValleLia.Commands.Drawing.FabricateJoint;
