/*
 * Stores and restores per-command settings for placing spot parts, and resolves the parts subsets,
 * light distribution data, parts codes, subscripts and symbol paths that placement uses. Rotation
 * and the chosen layer are saved under keys built from the parts folder or from
 * Arg.ParametersKeyList, and read back through fallbacks. Each subset getter loads the document's
 * PartsSubSetOrder and asks Container for the subset of one size category. Maker parts are built
 * by running the external LPBatch program into a temporary folder and passing the result to an
 * interrupt command. A debug path writes a parts arrangement CSV for the chosen tree folder.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using StringCollection = System.Collections.Specialized.StringCollection;
namespace ValleLia.Commands.Parts{public partial class SpotPartsCreate :
Command{private void SaveRotateMatrix(
SpotPartsCreateArg createArg){ if(!this.IsDesignSymbolMode()&&Arg.SelectTreeDialogName!="汎用記号[部材]"){ if(Arg.IsUserPartsTab){ SpotPartsTreeItem spotPartsTreeItem=
null;switch(Arg.DlgFileType){case PartsSheetFileTypes.System:
spotPartsTreeItem=Application.SpotPartsTreeItemsSystem.FindParts(createArg.PartsItem.PartsID.FolderFullID);break;case PartsSheetFileTypes.UserLocal:
spotPartsTreeItem=Application.SpotPartsTreeItemsUserLocal.FindParts(createArg.PartsItem.PartsID.FolderFullID);
break;case PartsSheetFileTypes.UserSharing:spotPartsTreeItem=Application.SpotPartsTreeItemsUserSharing.FindParts(createArg.PartsItem.PartsID.FolderFullID);
// In SaveRotateMatrix, the UserInternet, Maker, MakerInternet, Document, Directory and Macro file
// types do no tree lookup, so the item stays null and the key later falls back to the part's
// FolderFullID.
break;case PartsSheetFileTypes.UserInternet:break;case PartsSheetFileTypes.Maker:break;case PartsSheetFileTypes.MakerSharing:
spotPartsTreeItem=Application.SpotPartsTreeItemsMakerSharing.FindParts(createArg.PartsItem.PartsID.FolderFullID);
break;case PartsSheetFileTypes.MakerInternet:break;case PartsSheetFileTypes.Document:
break;case PartsSheetFileTypes.Directory:break;case PartsSheetFileTypes.Macro:break;case PartsSheetFileTypes.UserDesignSymbolLocal:
spotPartsTreeItem=Application.SpotPartsTreeItemsUserDesignSymbolLocal.FindParts(createArg.PartsItem.PartsID.FolderFullID);
break;case PartsSheetFileTypes.UserDesignSymbolSharing:spotPartsTreeItem=Application.SpotPartsTreeItemsUserDesignSymbolSharing.FindParts(createArg.PartsItem.PartsID.FolderFullID);
// A found tree item keys the rotation by its parent folder's FullPath; for example, a FullPath of
// X gives the key X.Rotate. With no item or no parent, the part's FolderFullID is used instead.
break;}string parametersKeyName4=null;if(spotPartsTreeItem!=null){SpotPartsTree folder=spotPartsTreeItem.Parent;
if(folder!=null){parametersKeyName4=folder.FullPath+".Rotate";}}if(parametersKeyName4==null){parametersKeyName4=
createArg.PartsItem.PartsID.FolderFullID+".Rotate";}
// Outside the user parts tab the key always comes from FolderFullID. In design-symbol mode, or
// under the dialog name checked above, it comes from Arg.ParametersKeyList instead.
Application.TemporaryParameters.set_String(parametersKeyName4,createArg.RotateMatrix.ToString());
}else{string parametersKeyName2=createArg.PartsItem.PartsID.FolderFullID+".Rotate";Application.TemporaryParameters.set_String(parametersKeyName2,createArg.RotateMatrix.ToString());
}}else{string parametersKeyName=Arg.ParametersKeyList+".Rotate";Application.TemporaryParameters.set_String(parametersKeyName,createArg.RotateMatrix.ToString());
}}private void LoadLayerPanelInfo(SpotPartsCreateArg createArg){if(this.LayerPanel!=null){if(!string.IsNullOrEmpty(createArg.UserPartsLayerName)){
// LoadLayerPanelInfo checks three cases in order: a user parts layer name, the literal steel layer
// name, then any other spot layer name. Only the first passes the layer initial key and adds an
// extra true argument. Nothing happens when LayerPanel is null.
string temp_InitialKey=ConvertInitialLayerForMachine(createArg.UserPartsLayerName);this.SetDefaultLayerInfo(LayerPanelValueType.LayerInitial,
temp_InitialKey,7,1,1,true,
true);}else if(createArg.SpotInfo.LayerName=="鋼材"){this.SetDefaultLayerInfo(LayerPanelValueType.LayerName,
SteelLayerInitialKey,7,1,1,false);
// The steel case uses the fixed SteelLayerInitialKey instead of converting the layer name.
this.SetLayerInitial(SteelLayerInitialKey);}else{this.SetDefaultLayerInfo(LayerPanelValueType.LayerName,createArg.SpotInfo.LayerName,
7,1,1,false);string item=
ConvertInitialLayerForMachine(createArg.SpotInfo.LayerName);this.SetLayerInitialForSpotParts(createArg.SpotInfo.LayerName,
item);}}}private void LoadLayer(string partsLayerName){string fileName=string.Empty;string parametersKeyName=Arg.ParametersKeyList+".LayerFileName";
// LoadLayer reads the layer file name and layer name that SaveLayer stored under
// Arg.ParametersKeyList in the command Settings.
fileName=base.Settings.GetString(parametersKeyName,"");string parametersKeyName2=Arg.ParametersKeyList+".LayerName";
// Fallback order for the name: the saved name, then partsLayerName, then the application-wide
// Parameters value with a literal default. The last step also clears fileName, so the search is by
// name alone.
string layerName=base.Settings.GetString(parametersKeyName2,"");if(string.IsNullOrEmpty(layerName)){layerName=partsLayerName;
}if(string.IsNullOrEmpty(layerName)){fileName="";string defaultValue="部材";layerName=ValleLia.Application.Parameters.GetString(parametersKeyName2,
defaultValue);}Layer layer=base.Layers.FindLayer(layerName,fileName);if(layer==null){layer=base.Layers.FindLayer(layerName);
}if(layer!=null){base.LayerPanel.SelectedLayer=layer;}}private void SaveLayer(){uint id=base.GetLayerID();
// SaveLayer stores nothing if the current layer ID no longer resolves to a layer.
Layer layer=base.Layers.FindLayer(id);if(layer==null){return;}string parametersKeyName=Arg.ParametersKeyList+".LayerFileName";
string value=layer.Filename;base.Settings.set_String(parametersKeyName,value);string parametersKeyName2=
Arg.ParametersKeyList+".LayerName";string value2=layer.Name;base.Settings.set_String(parametersKeyName2,value2);
// Only the name goes to the application-wide Parameters, which is the value LoadLayer reads as its
// last fallback.
ValleLia.Application.Parameters.set_String(parametersKeyName2,value2);}private uint GetFlexiblePartsSubsetID(
){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);
// Each subset getter builds a fresh PartsSubSetOrder from DocumentSettings and passes every
// PartsSubSet entity, a category name and an integer to Container.GetSubsetToSizeCategory.
return Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),partsSubSetOrder,"スパイラルダクト系",
2);}private uint GetSpiralPartsSubsetID(){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();
// The spiral getter uses the same category literal as the flexible getter, but passes 1 where the
// flexible getter passes 2.
partsSubSetOrder.Load(base.DocumentSettings);return Container.GetSubsetToSizeCategory(base.FindEntities(
typeof(PartsSubSet)),partsSubSetOrder,"スパイラルダクト系",1);}private uint GetCircleDuctPartsSubsetID(
){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);
// Only the circle duct getter treats 0 as "none found" and then creates a subset.
// CreateCircleDuctSubSet names the new subset from the existing ones, appends the name to the
// order and saves the order back to DocumentSettings between CancelUpdateEntities and
// FlushUpdateEntities. It returns the new entity's ID.
uint subsetToSizeCategory=Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),partsSubSetOrder,
"円形ダクト系",0);if(subsetToSizeCategory!=0){return subsetToSizeCategory;}return this.CreateCircleDuctSubSet();
}private uint CreateCircleDuctSubSet(){CancelUpdateEntities();cmdSelectPoint.SelectByEnter=false;PartsSubSetOrder partsSubSetOrder=
new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);DbEntities entities=base.FindEntities(
typeof(PartsSubSet));PartsSubSet partsSubSet=(PartsSubSet)base.CreateEntity(typeof(PartsSubSet));partsSubSet.CreateCircleDuctPartsSubSet(
partsSubSet.GetCircleDuctPartsSubSetName(entities));partsSubSetOrder.Add(partsSubSet.Name);partsSubSetOrder.Save(
base.DocumentSettings);FlushUpdateEntities();cmdSelectPoint.SelectByEnter=false;return partsSubSet.ID;
}private uint GetVinylDuctPartsSubsetID(){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(
base.DocumentSettings);return Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),
partsSubSetOrder,"ビニル管（ダクト）系",0);}private uint GetRectanglePartsSubsetID(){PartsSubSetOrder partsSubSetOrder=
new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);return Container.GetSubsetToSizeCategory(
base.FindEntities(typeof(PartsSubSet)),partsSubSetOrder,"矩形ダクト系",0);}private uint GetCardboardRectanglePartsSubsetID(
){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);
return Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),partsSubSetOrder,"矩形ダンボールダクト系",
0);}private uint GetRefrigerantPipe2PartsSubsetID(){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();
partsSubSetOrder.Load(base.DocumentSettings);return Container.GetSubsetToSizeCategory(base.FindEntities(
typeof(PartsSubSet)),partsSubSetOrder,"冷媒ペア管系",0);}private uint GetRefrigerantPipe3PartsSubsetID(
){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(base.DocumentSettings);
// The pipe getter that follows passes an empty category name with 0. Like the other getters except
// the circle duct one, it returns the lookup result unchanged.
return Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),partsSubSetOrder,"冷媒トリプル管系",
0);}private uint GetPipePartsSubsetID(){PartsSubSetOrder partsSubSetOrder=new PartsSubSetOrder();partsSubSetOrder.Load(
base.DocumentSettings);return Container.GetSubsetToSizeCategory(base.FindEntities(typeof(PartsSubSet)),
partsSubSetOrder,"",0);}private LightDistributionData GetLightDistributionData(SpotPartsCreateArg createArg){
// GetLightDistributionData returns null when the Lp_Key property is empty or no file data exists
// for that product number. Otherwise each Lp_ property that is present overrides the loaded value,
// and absent properties keep the file values.
string productNumber=createArg.Properties.GetValue("Lp_Key");if(string.IsNullOrEmpty(
productNumber)){return null;}LightDistributionData lightDistributionDataFromFile=base.LpLightDistributionDatas.GetLightDistributionDataFromFile(
Application.Directories.Parts.ProgramLuminousPlannerStandard,Application.Directories.Parts.CommonLuminousPlanner,
productNumber,Arg.SelectedLanguage);if(lightDistributionDataFromFile==null){return null;}if(createArg.Properties.Contains(
"Lp_H_Name")){lightDistributionDataFromFile.H_Name=createArg.Properties.GetValue("Lp_H_Name");}if(createArg.Properties.Contains(
"Lp_Name1")){lightDistributionDataFromFile.Name1=createArg.Properties.GetValue("Lp_Name1");}if(createArg.Properties.Contains(
"Lp_Flux1")){lightDistributionDataFromFile.All_Lmp_Flux1=StringConvert.ToDouble(createArg.Properties.GetValue(
"Lp_Flux1"));}if(createArg.Properties.Contains("Lp_N1")){lightDistributionDataFromFile.All_Lmp_N1=StringConvert.ToInt32(
createArg.Properties.GetValue("Lp_N1"));}if(createArg.Properties.Contains("Lp_Maint")){lightDistributionDataFromFile.All_Maint=
StringConvert.ToDouble(createArg.Properties.GetValue("Lp_Maint"));}if(createArg.Properties.Contains(
"Lp_Lamp_Color")){lightDistributionDataFromFile.Lamp_Color=StringConvert.ToDouble(createArg.Properties.GetValue(
"Lp_Lamp_Color"));}if(createArg.Properties.Contains("Lp_Wat")){lightDistributionDataFromFile.All_Wat=
StringConvert.ToDouble(createArg.Properties.GetValue("Lp_Wat"));}if(createArg.Properties.Contains("Lp_Sunpo_D")){
// The dimension properties map D to SizeX, W to SizeY and H to SizeZ. For Lp_UtilFactor, an empty
// value or one that fails to parse sets an empty UtilizationFactor, while an absent key leaves the
// loaded factor unchanged.
lightDistributionDataFromFile.SizeX=StringConvert.ToDouble(createArg.Properties.GetValue("Lp_Sunpo_D"));
}if(createArg.Properties.Contains("Lp_Sunpo_W")){lightDistributionDataFromFile.SizeY=StringConvert.ToDouble(
createArg.Properties.GetValue("Lp_Sunpo_W"));}if(createArg.Properties.Contains("Lp_Sunpo_H")){lightDistributionDataFromFile.SizeZ=
StringConvert.ToDouble(createArg.Properties.GetValue("Lp_Sunpo_H"));}if(createArg.Properties.Contains(
"Lp_UtilFactor")){string text=createArg.Properties.GetValue("Lp_UtilFactor");if(!string.IsNullOrEmpty(
text)){UtilizationFactor utilizationFactor=UtilizationFactor.Parse(text);if(utilizationFactor!=null){lightDistributionDataFromFile.SetUtilizationFactor(
utilizationFactor);}else{lightDistributionDataFromFile.SetUtilizationFactor(new UtilizationFactor());
}}else{lightDistributionDataFromFile.SetUtilizationFactor(new UtilizationFactor());}}return lightDistributionDataFromFile;
}private bool GetEmergencyLightingData(SpotPartsCreateArg createArg,EmergencyLightingItemList itemList){
// Returns false without delegating when the argument, its properties or the base
// LpLightDistributionDatas are null.
if(createArg!=null&&createArg.Properties!=null&&base.LpLightDistributionDatas!=null){return base.GetEmergencyLightingData(
createArg.Properties,itemList,false);}return false;}private bool IsPartsCodeEnabled(SpotPartsCreateArg createArg){
// Parts codes need an entity type that allows them on the parent folder, and the part must not be
// an electric part.
if(PartsEntity.IsPartsCodeEnabled(createArg.PartsItem.ParentFolder.EntityTypeName)&&!createArg.IsElectricParts()){
// IsPartsCodeLinked also needs the parts code panel to exist and its IsCreatePartsCode to be set.
return true;}return false;}private bool IsPartsCodeLinked(SpotPartsCreateArg createArg){if(IsPartsCodeEnabled(
createArg)){SpotPartsPartsCodePanel spotPartsPartsCodePanel=partsCodePanel;if(spotPartsPartsCodePanel==
null){return false;}if(spotPartsPartsCodePanel.IsCreatePartsCode){return true;}}return false;}private void CreateMachineNumberLinked(
SelectedPoint tempItem){bool isCreatePartsCode=false;string partsCode=null;SpotPartsPartsCodePanel
spotPartsPartsCodePanel=partsCodePanel;string partsSubCode=null;if(spotPartsPartsCodePanel!=null){isCreatePartsCode=true;
// In CreateMachineNumberLinked, isCreatePartsCode comes from the panel existing, not from its
// IsCreatePartsCode flag. The reference comparison passed below tells the base call whether the
// active selector is cmdSelectPartsCodePoint.
partsCode=spotPartsPartsCodePanel.PartsCode;partsSubCode=partsCodePanel.PartsSubCode;}StringCollection stringCollection=
new StringCollection();FacilityEntity baseEntity=GetBaseEntityForMachineNumberLinkedCreate();MachineNumberLinked
machineNumberLinked=base.CreateMachineNumberLinked(tempItem,isCreatePartsCode,partsCode,baseEntity,(object)SelectItem
==(object)cmdSelectPartsCodePoint,stringCollection);if(machineNumberLinked==null){if(stringCollection.Count>0)
{Application.Message.Error(stringCollection);}return;}machineNumberEntity=machineNumberLinked;if(!isCreatePartsCode){
// Collected messages are shown only when creation returns null. The new entity is stored in
// machineNumberEntity, but it is linked to the parts code only when a panel exists.
return;}base.SetLinkMachineNumber(machineNumberLinked,machineNumberLinkedList,partsCode,partsSubCode);
}private FacilityEntity GetBaseEntityForMachineNumberLinkedCreate(){FacilityEntity temp=fEntity;FacilityEntity
facilityEntityForMachineNumberLinkedCreate;if(temp==null){facilityEntityForMachineNumberLinkedCreate=base.GetBaseEntityForMachineNumberLinkedCreate(
machineNumberLinkedList);}else{facilityEntityForMachineNumberLinkedCreate=temp;}return facilityEntityForMachineNumberLinkedCreate;
}private void UpdatePartsCode(){foreach(uint item in machineNumberLinkedList){FacilityEntity facilityEntity=
FindEntity(item)as FacilityEntity;if(facilityEntity==null){continue;}SpotPartsPartsCodePanel spotPartsPartsCodePanel=
partsCodePanel;if(spotPartsPartsCodePanel!=null){facilityEntity.PartsCode=spotPartsPartsCodePanel.PartsCode;
// UpdatePartsCode skips IDs in machineNumberLinkedList that no longer resolve to a FacilityEntity.
// The base entity for linked creation is fEntity when set, otherwise the base lookup over that
// list.
facilityEntity.PartsSubCode=partsCodePanel.PartsSubCode;}}}private void OnEventPartsCodeCreateChanged(
object sender,EventArgs e){if(partsCodePanel!=null){this.isChangingCheckPlaceMachineNumberLinked=true;
// isChangingCheckPlaceMachineNumberLinked is true only while OnSelectChangedPoint runs for this
// toggle.
this.OnSelectChangedPoint();this.isChangingCheckPlaceMachineNumberLinked=false;}}private bool IsSubScriptEnabled(
){PartsItem partsItem=createArg.PartsItem;if(partsItem==null){return false;}if(partsItem.EnableSubscript()){
// IsSubScriptEnabled reads the createArg field, not a parameter. It returns true when the item
// enables subscripts, or in design-symbol mode when the parent folder's entity type is the literal
// shown.
return true;}if(this.IsDesignSymbolMode()){string entityTypeName="Facility.Chamber.ElBox";
// GetSubscriptTextList keys saved values by the item's FullID, using DesignSymbolItemID in
// design-symbol mode. Sharing file types append \UserSharing so that shared and local parts keep
// separate values.
if(partsItem.ParentFolder.EntityTypeName==entityTypeName){return true;}}return false;}private List<string> GetSubscriptTextList(
bool isDesignSymbolMode){List<string> list=new List<string>();bool symbolMode=isDesignSymbolMode;PartsItem partsItem;
// When a separate symbol part is found, its subscripts are read in symbol mode (symbolMode set to true)
// even though the command itself is not in design-symbol mode.
if(isDesignSymbolMode){partsItem=createArg.DesignSymbolPartsItem;}else{partsItem=this.GetSymbolPartsItem(
createArg.PartsItem);if(partsItem==null){partsItem=createArg.PartsItem;}else{symbolMode=true;}}if(partsItem==
null){return list;}string text;if(isDesignSymbolMode){text=createArg.DesignSymbolItemID.FullID;
}else{text=partsItem.FullID;}switch(Arg.DlgFileType){case PartsSheetFileTypes.UserSharing:case PartsSheetFileTypes.UserDesignSymbolSharing:
text+="\\UserSharing";break;}string prefix="SymbolSubscript.";string previousValue=Arg.GetPreviousValue(
text,prefix+"Count",null);List<string> subscriptTexts=partsItem.GetSubscriptTexts(symbolMode);int entryCount=StringConvert.ToInt32(
previousValue);if(entryCount<subscriptTexts.Count){entryCount=subscriptTexts.Count;}for(int i=0;i<entryCount;i++){string defaultValue;
// The entry count is the larger of the saved count and the default count. For example, a saved
// count of 5 with 2 defaults gives five entries, the last three defaulting to an empty string. A
// saved count of 1 with 3 defaults gives three entries.
if(i<subscriptTexts.Count){defaultValue=subscriptTexts[i];}else{defaultValue="";}string previousValue2=
Arg.GetPreviousValue(text,prefix+i,defaultValue);if(string.IsNullOrEmpty(previousValue2)){previousValue2=
"";}list.Add(previousValue2);}return list;}private PartsItem GetSymbolPartsItem(PartsItem partsItem){
string symbolPartsPath=GetSymbolPartsPath(partsItem);PartsItem result=null;if(!string.IsNullOrEmpty(symbolPartsPath)){
// A symbol path that is empty gives a null item, and GetSubscriptTextList then falls back to the
// part itself.
result=Arg.LoadPartsSheets.GetPartsItem(symbolPartsPath);}return result;}private string GetSymbolPartsPath(
PartsItem partsItem){string propertyValue=partsItem.GetPropertyValue("記号");if(!string.IsNullOrEmpty(propertyValue)&&!(propertyValue=="―")){
// A property that is empty or equal to the dash literal, or a PartsID that parses as empty, yields
// an empty path.
PartsID partsID=new PartsID(propertyValue);if(partsID.IsEmpty()){return"";}return GetPartsLanguageSymbolPartsPath(
partsID);}return"";}private string GetPartsLanguageSymbolPartsPath(PartsID partsID){if(!string.IsNullOrEmpty(
partsID.FullID)&&!this.IsDesignSymbolMode()){partsID=partsID.GetPartsIDByLanguage(partsID.GetPartsLanguage());
// Outside design-symbol mode, a non-empty ID is first remapped to the variant for its own parts
// language. Otherwise the ID is returned as given.
return partsID.FullID;}return partsID.FullID;}private bool IsSingleDoubleEnabled(SpotPartsCreateArg createArg){
// The createArg parameter is ignored; only the selected dialog name decides.
return Arg.SelectTreeDialogName=="機器･器具[部材]";}private bool CreateUserPartsLpLuminousLocal(
){string tempFolder=Application.Temporary.CreateFolder();LightDistributionData lightDistributionData=
CreateLightDistributionData(tempFolder);if(lightDistributionData==null){Application.Temporary.DeleteFolder(
tempFolder);return false;}string ifcData=lightDistributionData.IfcData;if(string.IsNullOrEmpty(ifcData)){
Application.MessageBox.ShowError("ご指定の品番の形状データが生成できませんでした。\r\n再度品番をご指定ください。","メーカー提供部材の配置");
// CreateUserPartsLpLuminousLocal deletes the temporary folder on every failure path. On success
// the folder, holding Parts3D.ifc decompressed from the IFC data, is handed to the import
// interrupt together with the UniqueKey.
Application.Temporary.DeleteFolder(tempFolder);return false;}Application.Zip.DecompressZlib(ifcData,
tempFolder+"\\Parts3D.ifc");string parametersKeyName="SpotPartsCreate.CreateUserPartsLpLuminousLocal.IsCreateUserPartsSuccess";
// The success flag is reset to false before the interrupt command, so a true value left by an
// earlier run cannot be read as success.
Application.TemporaryParameters.set_Boolean(parametersKeyName,false);base.Document.OnInterruptCommand
("Cmd.IFCdirect.Import.CreateUserPartsInterrupt|"+tempFolder+"|"+lightDistributionData.UniqueKey);string
parametersKeyName2="SpotPartsCreate.CreateUserPartsLpLuminousLocal.IsCreateUserPartsSuccess";if(!Application.TemporaryParameters.GetBoolean(
parametersKeyName2,false)){Application.MessageBox.ShowError("部材のダウンロードに失敗しました。","メーカー提供部材の配置");
// Success cancels pending entity updates and marks Arg as a luminous user part.
Application.Temporary.DeleteFolder(tempFolder);return false;}CancelUpdateEntities();Arg.IsLpLuminousUserParts=
true;return true;}private bool CreateUserPartsLpMachineLocal(){string tempFolder=Application.Temporary.CreateFolder();
// CreateUserPartsLpMachineLocal passes the .idx path found by CreateLpStem to the conversion
// interrupt. It checks no success flag afterwards and returns true.
string lpStem=CreateLpStem(tempFolder);if(string.IsNullOrEmpty(lpStem)){Application.Temporary.DeleteFolder(
tempFolder);return false;}base.Document.OnInterruptCommand("Cmd.Facility.ConvertStemToUserParts.Interrupt|"+
lpStem);CancelUpdateEntities();Arg.IsLpMachineUserParts=true;return true;}private LightDistributionData CreateLightDistributionData(
string tempFolder){string lPBatch=Application.Directories.LuminousPlanner.LPBatch;string text=tempFolder+
"\\lpdata.xml";if(File.Exists(text)){File.Delete(text);}if(!File.Exists(lPBatch+"LPBatch.exe")){return
 null;}string arguments="/SearchAdd /XML \""+text+"\" /3D_IFCFix";Process process=new Process();ProcessStartInfo
startInfo=new ProcessStartInfo(lPBatch+"LPBatch",arguments);startInfo.UseShellExecute=false;startInfo.RedirectStandardOutput=
true;process.StartInfo=startInfo;process.Start();string batchOutput=process.StandardOutput.ReadToEnd();process.WaitForExit();
// CreateLightDistributionData first deletes any old lpdata.xml so that a file present after the
// run comes from this run. The LPBatch directory is joined without a separator, so it must end
// with one. Standard output is read fully before WaitForExit, and any output is shown as a
// warning.
if(!string.IsNullOrEmpty(batchOutput)){Application.MessageBox.ShowWarning(batchOutput);}if(!File.Exists(text)){return
 null;}LightDistributionData lightDistributionData=new LightDistributionData();if(!lightDistributionData.LoadXml(
text)){Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報が読み込めませんでした。");return
 null;}if(!base.LpLightDistributionDatas.SetLightDistributionDataToFile(Application.Directories.Parts.CommonLuminousPlanner,
lightDistributionData)){Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報を保存できませんでした。");
}return lightDistributionData;}private string CreateLpStem(string tempFolder){string lPBatch=Application.Directories.LuminousPlanner.LPBatch;
// CreateLpStem returns null when LPBatch.exe is missing, when the output folder has no subfolders,
// or when no .idx file is found.
if(!File.Exists(lPBatch+"LPBatch.exe")){return null;}string arguments="/Machinery /STEM \""+tempFolder+
"\"";Process process=new Process();ProcessStartInfo startInfo=new ProcessStartInfo(lPBatch+"LPBatch",arguments);
startInfo.UseShellExecute=false;startInfo.RedirectStandardOutput=true;process.StartInfo=startInfo;process.Start();
// Output is read to the end before waiting for exit, as in CreateLightDistributionData.
string text=process.StandardOutput.ReadToEnd();process.WaitForExit();if(!string.IsNullOrEmpty(text)){
Application.MessageBox.ShowWarning(text);}string idxFile="";string[] directories=Directory.GetDirectories(
tempFolder);if(directories.Length==0){return null;}for(int i=0;i<directories.Length;i++){string[] directories2=
Directory.GetDirectories(directories[i]);for(int j=0;j<directories2.Length;j++){string[] files=Directory.GetFiles(
directories2[j],"*.idx");if(files.Length==0){continue;}idxFile=files[0];break;}if(!string.IsNullOrEmpty(idxFile)){
// The search covers only two levels below the folder. For example, tempFolder\A\B\x.idx is found,
// but an .idx file in tempFolder or tempFolder\A is not. The first match ends both loops.
break;}}if(string.IsNullOrEmpty(idxFile)){return null;}return idxFile;}private void ShowDialog_Debug(){string
treeFolderFullPath=dialog.GetTreeFolderFullPath();if(dialog.DialogCloseAction==SpotPartsCreateDialog.DialogCloseActions.MeasureInterrupt)
{string[] array=treeFolderFullPath.Split('\\');treeFolderFullPath="";for(int segmentIndex=0;segmentIndex<array.Length&&segmentIndex<3;segmentIndex++)
{treeFolderFullPath=treeFolderFullPath+array[segmentIndex]+"\\";}
// After a MeasureInterrupt close, the path keeps at most its first three segments: a\b\c\d becomes
// a\b\c, and a\b stays a\b. isSystem ends true when the folder is found in the system tree, and
// also when it is found in no tree.
treeFolderFullPath=treeFolderFullPath.Substring(0,treeFolderFullPath.Length-1);}bool isSystem=true;SpotPartsTree
spotPartsTree=Application.get_SpotPartsTreeSystem(SpotPartsTreeLanguage.JP).FindTreeByFullName(
treeFolderFullPath);if(spotPartsTree==null){spotPartsTree=Application.SpotPartsTreeUserLocal.FindTreeByFullName(
treeFolderFullPath);isSystem=spotPartsTree==null;if(spotPartsTree==null){spotPartsTree=Application.SpotPartsTreeMakerLocal.FindTreeByFullName(
treeFolderFullPath);isSystem=spotPartsTree==null;}}if(SaveToPartsArrangementCSV(spotPartsTree,isSystem)){Application.MainForm.OnCommand(
"Cmd.Parts.PartsArrangement.FromSpotPartsCreate");}else{Application.Message.Debug("CSVファイルの生成に失敗しました。(PartsDevelopフォルダが必要です。)");
}}}}
