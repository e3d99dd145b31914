/*
 * Records a silencer's section width and height, body length, neck length and insulation
 * thickness, and compares or duplicates units by those values. The public constructor reads them
 * once from the silencer. Clone builds an empty unit and fills it through Copy, which copies the
 * base data first.
 */
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Shading;
using System;

namespace ValleLia.Entities.Facility
{
public partial class FabricateDuctUnitOfSilencer : FabricateDuctUnit
{
/// <summary>
/// An empty unit for Clone, which fills it by Copy.
/// </summary>
FabricateDuctUnitOfSilencer()
{
}

double width;
double height;
double length;
double neckLength;
double insulationThickness;

public FabricateDuctUnitOfSilencer(Silencer silencer) : base(silencer, true)
{
SetParameter(silencer);
}

void SetParameter(Silencer silencer)
{
// Width and height come from the first chained item's rectangle only.
var r1 = silencer.get_ChainedItem(1).GetRectangle();
silencer.get_ChainedItem(2).GetRectangle();
width = r1.Width;
height = r1.Height;
length = (double)silencer.get_Data(0);           // 長さ
neckLength = (double)silencer.get_Data(1);        // ネック長さ
insulationThickness = silencer.InsulationThickness;  // 厚さ
GC.KeepAlive(this);
}
void Normarization()
{
}

public override bool IsEquals(FabricateDuctUnit unit)
{
// Shared base data must match before any dimension is checked.
if (!this.IsEqualsData(unit))
return false;

// A unit of another type is never equal, even when its base data matches. Each dimension is
// compared with a tolerance, so small rounding differences still count as equal.
if (unit is FabricateDuctUnitOfSilencer silencerUnit)
{
if (Calc.IsNearValue(width, silencerUnit.width) &&
Calc.IsNearValue(height, silencerUnit.height) &&
Calc.IsNearValue(length, silencerUnit.length) &&
Calc.IsNearValue(neckLength, silencerUnit.neckLength) &&
Calc.IsNearValue(insulationThickness, silencerUnit.insulationThickness))
return true;
}
GC.KeepAlive(this);
return false;
}

public override void Copy(FabricateDuctUnit ditem)
{
base.Copy(ditem);
// If the source is another unit type, these fields keep their current values after the base copy.
if (ditem is FabricateDuctUnitOfSilencer silencerUnit)
{
width = silencerUnit.width;
height = silencerUnit.height;
length = silencerUnit.length;
neckLength = silencerUnit.neckLength;
insulationThickness = silencerUnit.insulationThickness;
}
}

public override FabricateDuctUnit Clone()
{
var item = new FabricateDuctUnitOfSilencer();
item.Copy(this);
return item;
}
}
}
