/*
 * Builds the export row and the mounting-box settings for an air diffuser, and adds its
 * symbol-scale and naming properties. GetDordeNoData assembles one string row per diffuser, using
 * a composed size name for linear and hood kinds and the formatted size for the rest.
 * GetSurfaceArea picks a formula by diffuser kind, and PropertySurfaceAreaRound scales and rounds
 * the result. The box settings flow through three steps: WithBoxParametersCtrlKey chooses a kind
 * prefix and a key derived from the parts tree, GetWithBoxParametersFromCtrlValue computes default
 * sizes and overrides them with stored Application.Parameters values, and
 * GetBoxParametersForAddBox copies the result into a SettingsProvider.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using static ValleLia.Tools.PartsID;
using ValleLia.Forms.Controls;

namespace ValleLia.Entities.Facility
{
public partial class Diffuser : DuctParts,
                          IMeasure,
               IUseSymbolRatioByViewScale,
              IDordeNoExport,
 ISmokeExhaustDiffuser

{

 /// <summary>
 /// Returns null for any export type other than ANEMO, and also for the two excluded entity types
 /// below. Otherwise it returns a 13-slot array whose last two slots are null.
 /// </summary>
 public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type,
                                                                           Layout exportCurrentLayout,
                                                                         Viewport exportCurrentViewport)
 {
  if  (type != IDordeNoExport.DordeNoExportType.ANEMO)
{return null;}

    const string  c_EntityType1 =  "Facility.Diffuser.Bendcap";
  if (EntityType == c_EntityType1) {System.GC.KeepAlive(this);return null;}
    const string  c_EntityType2 =  "Facility.Diffuser.WeatherCover";
  if (EntityType == c_EntityType2) {System.GC.KeepAlive(this);return null;}

// The layout height is rounded to two decimals before the flip below. An external entity is first
// shifted by ExternalBasePoint, so the projected point matches where it is drawn.
double     layoutHeight = Math.Calc.Round(exportCurrentLayout.Size.Height, 2);
Math.Point basePoint    = BasePoint;
if (IsExternal) {basePoint = BasePoint + ExternalBasePoint;}
Math.Point paperPoint   = exportCurrentViewport.PointToPaper(basePoint);
// Flips the vertical axis so Y is measured from the other edge of the layout. For example, a
// layout height of 297 and a paper Y of 100 give 197.
double     paperY       = layoutHeight - paperPoint.Y;

// The slot order is fixed: GUID, name, size, air volume (parsed, rounded to 2 places), floor,
// room, X, Y, purpose code, layer, shape label, then two nulls. The shape label is the "(角)" text
// for register, linear, gallery, smoke and hood kinds, and the "(丸)" text for nozzle and panker.
// Any other kind gets "(角)" only when its folder matches the rectangular anemo or pan folder.
string[] words = {GUID,
                  Appellation,
                 (IsLinear2() || IsHood())
                         ? GetDordeNoName2ForAirVolumTestVersion102() : FormatedSize,
Calc.Round(StringConvert.ToDouble(GetParameter("AirVolume")), 2).ToString(),
           BaseFloorName,
          GetParameter("DependZoneProperty____ROOM___"),
          Math.Calc.Round(paperPoint.X, 2).ToString(),
          Math.Calc.Round(paperY, 2).ToString(),
                  GetPurposeCode(),



                              LayerName,
                       IsRegister2() ||
                        IsLinear2() ||
                         IsGallery2() ||
                          IsSmoke2() || IsHood()  ? "制気口(角)" :
                 (IsNozzle() || IsPanker())      ? "制気口(丸)" :
               PartsID.IsEqualFolder_Original(PartsID.GetAnemoRectPartsID())
            || PartsID.IsEqualFolder_Original(PartsID.GetPanRectPartsID() ) ? "制気口(角)" :
                                                                      "制気口(丸)",
                  null,
                  null

		          }; System.GC.KeepAlive(this); return words;}


// スパイダープラスエクスポート用の名称を取得
 private string GetDordeNoName2ForAirVolumTestVersion102()
	{
// Composes the export size name: the "略号" value, followed by a space when it is non-empty, then
// kind-specific sizes. Kinds other than linear and hood get an empty string.
string str = GetPropertyValue("略号");

 if (!string.IsNullOrEmpty(str)) {str = str + " ";}


  if (this.IsLinear2())
{
    const string c_keySize1          = "長さ";
    const string c_keySize2          = "幅";
 const string c_crosssStr__999X999 = "×";

   // For the linear kind, a "略号" value of "A" with 長さ 2000 and 幅 50 gives "A 2000×50".
   string str3 =                 str+GetPropertyValue(c_keySize1)
               +               c_crosssStr__999X999+
                                    GetPropertyValue(c_keySize2);


 System.GC.KeepAlive(this);
    return str3;
}
  if ( this.IsHood())
{
   string propStr = "";
      // The hood name starts with the folder's "名称" value. propStr stays empty when the item has
      // no parts folder.
      PartsFolder partsFolder = this.GetPartsFolder();

   if (partsFolder !=                                    null)
	{ const string  c_PropertyStr__9   = "名称";
      propStr = partsFolder.PropertyDatasReferrer.GetValue(c_PropertyStr__9, propStr);
	}

    const string  c_PropertyStr__8   = "縦";
    const string  c_PropertyStr__7   = "×";
    const string  c_PropertyStr__6   = "横";
    const string  c_PropertyStr__5   = " ";



    // Joins the name and the size part with a space, so an empty folder name leaves a leading
    // space. For example, "H" with 横 600 and 縦 400 gives "H 600×400".
    string str2 =      propStr + c_PropertyStr__5 +
                    str+GetPropertyValue(c_PropertyStr__6) +
        c_PropertyStr__7           +GetPropertyValue(c_PropertyStr__8);

 System.GC.KeepAlive(this);
    return str2;
}

 System.GC.KeepAlive(this);
 return string.Empty;
}



 /// <summary>
 /// Chains the raw area through PropertySurfaceAreaRound, so the result is the scaled, 3-decimal
 /// value rather than the raw product.
 /// </summary>
 private double GetPropertySurfaceArea() {



return PropertySurfaceAreaRound(GetSurfaceArea());}



 /// <summary>
 /// Kinds are tested in order and the first match wins. Area stays 0.0 when no kind matches or the
 /// parts item is missing.
 /// </summary>
 private double GetSurfaceArea()
 {


double area = 0.0;


if (IsRegister2())
 {

   double width = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
   // A register loses 20 from each side. For example, 300 by 300 gives 280 × 280 = 78400.
   area         = (StringConvert.ToDouble(GetPropertyValue("縦サイズ")) - 20.0)*(width - 20.0);
 }

 else
 if (IsSmoke2())
 {

  double width = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
  area         = StringConvert.ToDouble(GetPropertyValue("縦サイズ")) * width;
 }

 else
 if (IsLinear2())
 {

        double length = StringConvert.ToDouble(GetPropertyValue("長さ"));
   double width       = StringConvert.ToDouble(GetPropertyValue("幅"));
         string kind  =                    GetPropertyValue("種別");

  // The "カームライン" kind uses both dimensions minus 15. Every other kind is treated as a number of
  // 20-wide slots.
  if (kind == "カームライン")
   {

   area    = (width - 15.0)*(length - 15.0);
   }
     else
	  {
  int lineCount = 1;

	   if (kind == "シングル" )
	   {
   lineCount     = 1;
	   }
	     else
		 if (kind == "ダブル"  )
		  {
    lineCount    = 2;
		  }
		else if (kind == "トリプル" )
		  {
    lineCount    = 3;
		  }
		else
		  {

    // Any kind name not listed above keeps lineCount at 1.
    lineCount    = (kind == "カルテット") ? 4 : lineCount;
		  }

   // For example, length 1000 with "ダブル" gives (1000 − 24) × 20 × 2 = 39040.
   area        = (length - 24.0) * 20.0 * lineCount;
	  }
 }
 else
 if (IsAnemo2() || IsPan2())
 {

 PartsItem partsItem   = GetPartsItem();


  if (partsItem !=                                        null)
  {
   char[] trimChars = new char  [1] { '#' };
   // The item ID carries a leading '#'. For example, "#25" becomes 25 × 10 + 5 = 255, and the area
   // is π/4 × 255² ≈ 51070.5.
   double diameter  = StringConvert.ToDouble(partsItem.ItemID.TrimStart(trimChars)) * 10.0 + 5.0;

   area      = (diameter  * diameter) * System.Math.PI * 0.25;
  }
 }
 else
 if (IsNozzle() || IsBendcap())
 {

  PartsItem partsItem = GetPartsItem();

  if (partsItem !=                                          null)
   {
    // Uses the first size of the first chained item as the diameter. This assumes both lists are
    // non-empty.
    double diameter = partsItem.ChainedItems[0].SizeList[0];

   area      = (diameter * diameter) * System.Math.PI * 0.25;
   }
 }
 else
 if (IsGallery2())
 {

   double width = StringConvert.ToDouble(GetPropertyValue("幅"));
   area         = (StringConvert.ToDouble(GetPropertyValue("高さ")) - 20.0)*(
                                                                  width - 20.0);
  }





 System.GC.KeepAlive(this); return area;
 }

 /// <summary>
 /// Divides by 1,000,000 and rounds to 3 places. For example, 78400 becomes 0.0784, which rounds to
 /// 0.078.
 /// </summary>
 private double PropertySurfaceAreaRound(double area) {double result = Calc.Round(area / 1e+06, 3); System.GC.KeepAlive(this); return result; }






 // 詳細情報ボタンのパラメータから 名称を返す
private static void WithBoxParametersCtrlSmoke2Key(ref string key,ref string   parametersKey) {

		       // 初期化
string parametersKey2 = GetWithBoxParametersCtrlParametersKey(PartsID.GetSmokePartsID());
		                                         // The key comes from the smoke parts ID rather than
		                                         // this entity's own ID, which is why the method can
		                                         // be static. key is set to "Smoke." only when a
		                                         // parameters key was found; otherwise key is left as
		                                         // passed in.
		                                         parametersKey =                parametersKey2;

if (!string.IsNullOrEmpty(      parametersKey2))
              			 key =       "Smoke.";
}

/// <summary>
/// Returns "" when partsID is null, when no tree item is found, or when the parent or grandparent
/// node has an empty name.
/// </summary>
private static string GetWithBoxParametersCtrlParametersKey(PartsID partsID) {


string parametersKey = "";



if (partsID == null) {return parametersKey;}

 SpotPartsTreeItem     spotPartsTreeItem = null; // default null

SpotPartsTreeLanguage language  = partsID.GetPartsLanguage();

// Looks in the language-specific tree first, but only when that tree exists. It then falls back to
// the default tree using the language-mapped folder ID.
if (Application.get_SpotPartsTreeItemsSystem(language) != null)
 {

const string           customParts = "";
 spotPartsTreeItem    = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsID.FolderFullID, customParts);
 }




if (spotPartsTreeItem == null) {

const string       customParts   = "";
 spotPartsTreeItem =  Application.SpotPartsTreeItemsSystem.

                                               FindParts(        partsID.GetPartsIDByLanguage().FolderFullID, customParts);
    if (spotPartsTreeItem == null) {return parametersKey;}
	}




 SpotPartsTree  spotPartsTree = spotPartsTreeItem.Parent;


if (spotPartsTree !=                               null)
  if (!string.IsNullOrEmpty(
                           spotPartsTree.Name))
  {
 // The grandparent's name, checked here, becomes the middle segment of the key.
 SpotPartsTree spotPartsTree2 =    spotPartsTreeItem.Parent.Parent;

  if (  spotPartsTree2 !=                          null)
   if (!string.IsNullOrEmpty(  spotPartsTree2.Name))
    {
	SpotPartsTree spotPartsTree3 = spotPartsTreeItem.Parent;

	const string filedName = ".";
	 // With grandparent "A" and parent "B", the key ends in "…ダクト[部材].A.B" with no trailing dot.
	 // Callers therefore append suffixes directly, as in "…A.BInsulation".
	 parametersKey =               ("Cmd.Parts.SpotParts.ダクト[部材]." +

            spotPartsTree3.Parent.Name + filedName +

                                       spotPartsTree3.Name);
    }
  }

return parametersKey;
}






// 詳細情報ボタンのパラメータから 名称を返す
private bool WithBoxParametersCtrlKey(ref string key,ref string    parametersKey) {

// key is cleared first so a failed lookup never leaves a stale prefix.
key = "";





		 // 初期化
string parametersKey2 = parametersKey =GetWithBoxParametersCtrlParametersKey(PartsID);

// parametersKey has already been overwritten with the lookup result, even when that result is
// empty.
if (string.IsNullOrEmpty(parametersKey2    )) {System.GC.KeepAlive(this); return false;}

      // The prefix is chosen in the order linear, register, anemo, pan, smoke. Any other kind
      // clears parametersKey and reports false.
      if (this.IsLinear2  ())          key =  "Linear.";
 else if (this.IsRegister2())          key =  "Register.";
 else if (this.IsAnemo2   ())          key =  "Anemo.";
 else if (this.IsPan2     ())          key =  "Pan.";
 else if (this.IsSmoke2   ())          key =  "Smoke.";
 else  {                   parametersKey = ""; return false;} return  true  ;
}









// 指定のサイズをボックスサイズに丸める3500/50*50 = 3500
private double RoundDiffuserSizeToBoxSize  (

 double    diffuserSize,
 double          margin,
 bool                up)
{ int diffSize = (int)(diffuserSize + margin);

// Adds the margin, truncates to an integer and floors to a multiple of 50. Integer division
// truncates toward zero, so −30 floors to 0.
int diffSize2  = diffSize / 50 * 50;

// An exact multiple is kept as it is, so 3500 stays 3500. Otherwise "up" moves to the next
// multiple: 2030 with margin 100 gives 2130, which floors to 2100 and rounds up to 2150.
if (diffSize - diffSize2 != 0)
   { diffSize   = diffSize2;
         if (up)
         diffSize+=50;}

System.GC.KeepAlive(this); return diffSize;
}




// 詳細情報ボタンのパラメータから ボックス パラメータを取得
private WithBoxParameters      GetWithBoxParametersFromCtrlValue(

 string                                    key,
 string                          parametersKey,
 ref bool                            isBoxCardboard,
 ref double                             offSetHeight) {



                        // The outputs are reset before any early return, so callers always see
                        // defined values.
                        isBoxCardboard = false;
         offSetHeight = 200.0;

// BoxElevation is read under this key. It stays the shared key except for anemo and pan, which
// switch it to an item-specific key.
string            itemParametersKey   = parametersKey;

  PartsItem       partsItem  = GetPartsItem();
     if (partsItem         == null) {System.GC.KeepAlive(this); return null;}

WithBoxParameters result              = new WithBoxParameters();

double            insulationThickness = 0;
double            defaultOffSetHeight = 0;
bool              insulation          = true;

                           if (IsAnemo2 ())
{

 // The item ID without '#' times 10 is the diameter, so "#25" gives 250.
 double diameter = StringConvert.ToDouble(partsItem.ItemID.TrimStart(new char[1] {'#'})) * 10.0;

 if (PartsID.IsEqualFolder_Original(PartsID.GetAnemoRectPartsID()))
 {
    // A rectangular folder with diameter 250 gives a 500 box with depth 450 and offset 250. With
    // diameter 150, the box is 300 with depth 250 and offset 200.
    double boxSize       = diameter * 2.0;

  result.WidthSizeL  = boxSize; result.HeightSizeW = boxSize;
  result.DepthSizeH  = boxSize - 50.0;

  defaultOffSetHeight = (diameter < 200.0) ? 200.0 : 250.0;
 }
 else
 {
    // Otherwise the box is the diameter plus 200 and the depth is the diameter plus 150. For
    // example, diameter 250 gives 450 and 400.
    double boxSize       = diameter + 200.0;

  result.WidthSizeL  = boxSize; result.HeightSizeW = boxSize;
  result.DepthSizeH  = diameter + 150.0;

  defaultOffSetHeight = 250.0;
 }

 insulationThickness = Application.SpotPartsComboBoxValue["Insulation"].Default;

 // Stored per-item BoxWidth, BoxHeight and BoxDepth values override the computed defaults.
 itemParametersKey   = parametersKey + "." + partsItem.FolderID + "." + partsItem.ItemID + ".";

 result.WidthSizeL  = Application.Parameters.GetDouble(itemParametersKey + "BoxWidth",  result.WidthSizeL);
 result.HeightSizeW = Application.Parameters.GetDouble(itemParametersKey + "BoxHeight", result.HeightSizeW);
 result.DepthSizeH  = Application.Parameters.GetDouble(itemParametersKey + "BoxDepth",  result.DepthSizeH);
}
 else if (this.IsPan2())
{

 // Pan follows the same rules as anemo, using the pan rectangular folder for the comparison.
 double diameter = StringConvert.ToDouble(partsItem.ItemID.TrimStart(new char[1] {'#'})) * 10.0;

 if (PartsID.IsEqualFolder_Original(PartsID.GetPanRectPartsID()))
 {
    double boxSize       = diameter * 2.0;

  result.WidthSizeL  = boxSize; result.HeightSizeW = boxSize;
  result.DepthSizeH  = boxSize - 50.0;

  defaultOffSetHeight = (diameter < 200.0) ? 200.0 : 250.0;
 }
 else
 {
    double boxSize       = diameter + 200.0;

  result.WidthSizeL  = boxSize; result.HeightSizeW = boxSize;
  result.DepthSizeH  = diameter + 150.0;

  defaultOffSetHeight = 250.0;
 }

 insulationThickness = Application.SpotPartsComboBoxValue["Insulation"].Default;

 itemParametersKey   = parametersKey + "." + partsItem.FolderID + "." + partsItem.ItemID + ".";

 result.WidthSizeL  = Application.Parameters.GetDouble(itemParametersKey + "BoxWidth",  result.WidthSizeL);
 result.HeightSizeW = Application.Parameters.GetDouble(itemParametersKey + "BoxHeight", result.HeightSizeW);
 result.DepthSizeH  = Application.Parameters.GetDouble(itemParametersKey + "BoxDepth",  result.DepthSizeH);
}


 else if (this.IsLinear2())
 {

  // Item properties default to 2000 when absent. The combo-box defaults supply the depth,
  // insulation and neck length.
  double defaultLength = 2000.0;
  double length        = StringConvert.ToDouble(partsItem.GetPropertyValue("長さ", defaultLength.ToString()));

  double defaultWidth  = 2000.0;
  double width         = StringConvert.ToDouble(partsItem.GetPropertyValue("幅",   defaultWidth.ToString()));

         _ = Application.SpotPartsComboBoxValue[key + "BoxWidth"];
         _ = Application.SpotPartsComboBoxValue[key + "BoxHeight"];

  double boxDepth     = Application.SpotPartsComboBoxValue[key + "BoxDepth"     ].Default;
  insulationThickness = Application.SpotPartsComboBoxValue[key + "BoxInsulation"].Default;
  defaultOffSetHeight = Application.SpotPartsComboBoxValue[key + "NeckLength"   ].Default;

  length          = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline1", length);
  // The stored length plus 100 is rounded up to 50. For example, 1230 becomes 1330, which rounds
  // to 1350; a stored BoxWidth then wins if present.
  double boxWidth = RoundDiffuserSizeToBoxSize(length, 100.0, true);
  boxWidth        = Application.Parameters.GetDouble(parametersKey + "BoxWidth", boxWidth);

  width            = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline2", width);
  // Floors the width to 50 and adds two steps: width 75 gives (1 + 2) × 50 = 150.
  double boxHeight = ((int)width / 50 + 2) * 50;

  // The margins are the box minus the diffuser, floored to 50. For example, 1350 − 1230 = 120
  // becomes 100.
  double marginWidth  = RoundDiffuserSizeToBoxSize(boxWidth  - length, 0.0, false);
  double marginHeight = RoundDiffuserSizeToBoxSize(boxHeight - width,  0.0, false);

  // Applies the margin to the entity's own 長さ and 幅, which fall back to the box sizes as strings,
  // then rounds up to 50.
  result.WidthSizeL  = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("長さ", boxWidth .ToString())), marginWidth,  true);
  result.HeightSizeW = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("幅",   boxHeight.ToString())), marginHeight, true);

  string itemKey = parametersKey + "." + partsItem.FolderID + "." + partsItem.ItemID + ".";
  // The item-specific height overrides only when it is actually stored.
  if (Application.Parameters.ContainsKey(itemKey + "BoxHeight"))
   {
   result.HeightSizeW = Application.Parameters.GetDouble(itemKey + "BoxHeight", result.HeightSizeW);
   }

  // Resets the key so the linear BoxElevation is read from the shared key, not the item key.
  itemParametersKey = parametersKey;
  result.DepthSizeH = Application.Parameters.GetDouble(parametersKey + "Depth", boxDepth);
 }


 else if (this.IsRegister2())
 {

  // Sizes default to 300. headline2 feeds 横サイズ and headline1 feeds 縦サイズ. The stored box sizes use
  // the "Width" and "Height" suffixes.
  const double c_diffuserSize  = 300;
  double width  = StringConvert.ToDouble(partsItem.GetPropertyValue("横サイズ", c_diffuserSize .ToString()));

  const double c_diffuserSize2 = 300;
  double height = StringConvert.ToDouble(partsItem.GetPropertyValue("縦サイズ", c_diffuserSize2.ToString()));

  double boxWidth     = Application.SpotPartsComboBoxValue[key + "BoxWidth"     ].Default;
  double boxHeight    = Application.SpotPartsComboBoxValue[key + "BoxHeight"    ].Default;
  double boxDepth     = Application.SpotPartsComboBoxValue[key + "BoxDepth"     ].Default;
  insulationThickness = Application.SpotPartsComboBoxValue[key + "BoxInsulation"].Default;
  defaultOffSetHeight = Application.SpotPartsComboBoxValue[key + "NeckLength"   ].Default;

  width     = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline2", width);
  height    = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline1", height);
  boxWidth  = Application.Parameters.GetDouble(parametersKey + "Width",  boxWidth);
  boxHeight = Application.Parameters.GetDouble(parametersKey + "Height", boxHeight);

  double marginWidth  = RoundDiffuserSizeToBoxSize(boxWidth  - width,  0.0, false);
  double marginHeight = RoundDiffuserSizeToBoxSize(boxHeight - height, 0.0, false);

  result.WidthSizeL  = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("横サイズ", boxWidth .ToString())), marginWidth,  true);
  result.HeightSizeW = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("縦サイズ", boxHeight.ToString())), marginHeight, true);

  result.DepthSizeH  = Application.Parameters.GetDouble(parametersKey + "Depth", boxDepth);
 }
 else if (this.IsSmoke2())
 {

  // Smoke repeats the register rules, except that insulation defaults to off.
  double width  = StringConvert.ToDouble(partsItem.GetPropertyValue("横サイズ", ((double)300).ToString()));

  double height = StringConvert.ToDouble(partsItem.GetPropertyValue("縦サイズ", ((double)300).ToString()));

  double boxWidth     = Application.SpotPartsComboBoxValue[key + "BoxWidth"     ].Default;
  double boxHeight    = Application.SpotPartsComboBoxValue[key + "BoxHeight"    ].Default;
  double boxDepth     = Application.SpotPartsComboBoxValue[key + "BoxDepth"     ].Default;
  insulationThickness = Application.SpotPartsComboBoxValue[key + "BoxInsulation"].Default;
  defaultOffSetHeight = Application.SpotPartsComboBoxValue[key + "NeckLength"   ].Default;

  insulation = false;

  width     = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline2", width);
  height    = Application.Parameters.GetDouble(parametersKey + "comboBoxWithHeadline1", height);
  boxWidth  = Application.Parameters.GetDouble(parametersKey + "Width",  boxWidth);
  boxHeight = Application.Parameters.GetDouble(parametersKey + "Height", boxHeight);

  double marginWidth  = RoundDiffuserSizeToBoxSize(boxWidth  - width,  0.0, false);
  double marginHeight = RoundDiffuserSizeToBoxSize(boxHeight - height, 0.0, false);

  result.WidthSizeL  = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("横サイズ", boxWidth .ToString())), marginWidth,  true);
  result.HeightSizeW = RoundDiffuserSizeToBoxSize(StringConvert.ToDouble(GetPropertyValue("縦サイズ", boxHeight.ToString())), marginHeight, true);

  result.DepthSizeH  = Application.Parameters.GetDouble(parametersKey + "Depth", boxDepth);
 }

 double thickness;
 // The insulation flag defaults to true for every kind except smoke. When the flag is off, the
 // thickness is forced to 0 whatever value is stored.
 if (Application.Parameters.GetBoolean(parametersKey + "Insulation", insulation))
 {
     thickness = Application.Parameters.GetDouble(parametersKey + "InsulationThickness", insulationThickness);
 }
 else
 {
     thickness = 0;
 }

 result.InsulationThickness = thickness;

 // Any nonzero stored integer means outer insulation. BoxCardboard uses the same convention.
 result.IsInsulationOuter   = (Application.Parameters.GetInt32(parametersKey + "InsulationType", 0) != 0);

         isBoxCardboard     = (Application.Parameters.GetInt32(parametersKey + "BoxCardboard",   0) != 0);

 offSetHeight       = Application.Parameters.GetDouble(itemParametersKey + "BoxElevation", defaultOffSetHeight);

 System.GC.KeepAlive(this);return result;
 }

 /// <summary>
 /// Convenience overload that discards the cardboard and offset outputs.
 /// </summary>
 private WithBoxParameters
  GetWithBoxParametersFromCtrl()
        { double  offSetHeight = 200.0;




    bool  isBoxCardboard = false;

 return GetWithBoxParametersFromCtrl(
        ref isBoxCardboard,
        ref offSetHeight   );
}

 private WithBoxParameters
 GetWithBoxParametersFromCtrl(
 ref                 bool isBoxCardboard,
 ref               double   offSetHeight ) {

         string    parametersKey2  = "";   string key              =     parametersKey2;

 if (!(

   WithBoxParametersCtrlKey(
             ref key,
       ref   parametersKey2)))
   {System.GC.KeepAlive(this);

      // Returns a fresh, default WithBoxParameters rather than null when no key applies.
      return  new          WithBoxParameters();}   return GetWithBoxParametersFromCtrlValue(
                                key,
                    parametersKey2,
                                 ref
                      isBoxCardboard,
           ref offSetHeight);
}

// static
public static SettingsProvider
 GetInsulationParametersForAddSmokeBox() {
                                               // If no smoke key is found, key stays null. C#
                                               // concatenation then looks up plain "BoxInsulation".
                                               string
                                         parametersKey
                                               =
                                               null;string key=null;
                                               WithBoxParametersCtrlSmoke2Key(ref     key, ref parametersKey





 );
                               double dBoxInsulation =
Application.SpotPartsComboBoxValue[key + "BoxInsulation"].Default;
                                          var settingsp= new SettingsProvider();
 double      insulationThickness;
             // Insulation defaults to off here. The thickness falls back to the combo-box default
             // only when insulation is on.
             if (Application.Parameters.GetBoolean(parametersKey + "Insulation", false))
                {
insulationThickness =   Application.Parameters.GetDouble(parametersKey + "InsulationThickness",                   dBoxInsulation);}
   else           { insulationThickness = 0;}   settingsp.set_Double("InsulationThickness",   insulationThickness);

	bool insulationType = (Application.Parameters.GetInt32(parametersKey + "InsulationType", 0) != 0);

	settingsp.set_Boolean("InsulationType", insulationType);


													return       settingsp;}

public      SettingsProvider
GetBoxParametersForAddBox(
ref bool isBoxCardboard,
ref double offSetHeight)
{
    // Returns null unless the computed parameters exist and all three sizes are nonzero.
    isBoxCardboard = false;

                offSetHeight = 200.0;
   WithBoxParameters withBoxParameters = GetWithBoxParametersFromCtrl(ref isBoxCardboard, ref offSetHeight);

 if (       withBoxParameters   != null
    && withBoxParameters.WidthSizeL != 0.0
    && withBoxParameters.HeightSizeW != 0.0
    && withBoxParameters.DepthSizeH != 0.0)
	{

       SettingsProvider settingsp = new SettingsProvider();

	   // For a manual box, the entity's own WithBox values are written instead, so the computed
	   // sizes only decide whether a provider is returned. Both branches write the same five
	   // setting names.
	   if (this.IsManualDiffuserWithBox)
	   {              settingsp.set_Double(

                     "WidthSize",
                WithBoxWidthSizeL);
settingsp.set_Double("HeightSize", WithBoxHeightSizeW);
           settingsp.set_Double("DepthSize",

          WithBoxDepthSizeH);     settingsp.
        set_Boolean("InsulationType", WithBoxInsulationType);
  settingsp.set_Double("InsulationThickness", WithBoxInsulationThickness);   }else {

	  settingsp.              set_Double(   "WidthSize",
           withBoxParameters.    WidthSizeL);
settingsp.set_Double("HeightSize",       withBoxParameters.HeightSizeW);   settingsp.set_Double("DepthSize",
         withBoxParameters.DepthSizeH);

 settingsp.set_Boolean("InsulationType",withBoxParameters.IsInsulationOuter);

settingsp.set_Double("InsulationThickness",

        withBoxParameters.InsulationThickness);

}
										    System.GC.KeepAlive(this);
										    return settingsp;

	}

										return  null;}
/// <summary>
/// Always false for diffusers.
/// </summary>
public     override     bool    EnablePropertyShowSectionMark {

get{                              System.GC.KeepAlive(this);return  false    ;}}
public      override       string            PartsItemName {

// A weather cover with nonzero W and H is named from them. Near-equal values give "□" plus the
// width, so 300 and 300 give "□300"; otherwise 400 and 300 give "400×300". Any other case falls
// back to the base name.
get { if (   this.IsWeatherCover()) {
  double dWidth =    StringConvert.ToDouble(GetParametricValue("W(幅)"));

  double dHeight =  StringConvert.ToDouble(GetParametricValue("H(高さ)"));

			 if (

			 !Calc.IsNearZero(dWidth )) {

 if (!     Calc.IsNearZero(dHeight)) {


				  if (Calc.IsNearValue(dWidth,dHeight)) {
double dSize = dWidth;
                                                            string sPartsItemName = "□" + dSize.ToString();

	  System.GC.KeepAlive( this);

							   return   sPartsItemName;
                   }
                                    else {

double dSize = dWidth;
string sPartsItemName = "×";System.GC.KeepAlive(this);
                    return dSize.ToString() + sPartsItemName +  dHeight.ToString();
					}
		     }
								 }}System.GC.KeepAlive(   this);
									  return  base.PartsItemName ;}
	   }  public virtual SymbolRatioByViewScale SymbolRatioByViewScale {
				  get {
		  return
  symbolRatioByViewScale ;
		}set { if (symbolRatioByViewScale.Equals(value)) {System.GC.KeepAlive(this); return;}
							 Backup();
              	symbolRatioByViewScale.Copy(value) ;System.GC.KeepAlive(this);}}
			 /// <summary>
			 /// An alias for SymbolRatioByViewScale, so it shares its Backup and equality
			 /// behaviour.
			 /// </summary>
			 public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW {get  {
						   return
 SymbolRatioByViewScale;}        set {
       SymbolRatioByViewScale=value ;}}public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH {
	     // Returns a new default instance when the field is null. The getter does not store that
	     // instance.
	     get {  SymbolRatioByViewScale
	value      = symbolRatioByViewScaleH;
			 if (value!= null)
			 {
				 return  value    ;}  return  new     SymbolRatioByViewScale();
   }      set { SymbolRatioByViewScale value2 = symbolRatioByViewScaleH; if (

	  value2!=null && value2.Equals(value      ))   {
		System.GC.KeepAlive(
			 this);return;}
				Backup( );
               // The field is created lazily, after Backup, on the first non-equal set.
               if (symbolRatioByViewScaleH   == null)
		 {
   symbolRatioByViewScaleH = new SymbolRatioByViewScale();}
	  symbolRatioByViewScaleH.Copy(    value);
                                  System.GC.KeepAlive(this)  ;     }}
  /// <summary>
  /// Always true for diffusers.
  /// </summary>
  public    override        bool IsShowSingleMark ()
    {       System.GC.KeepAlive(  this); return true    ;}}}
