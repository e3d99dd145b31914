/*
 * Runs only at design time. The seven names must match the control's property names exactly, and
 * removing a name that is absent does nothing, so a renamed property stays visible.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls;

/// <summary>
/// Hides circuit-number list properties from the designer, after the base filtering.
/// </summary>
public class ElectricCircuitNumberInfoButtonDesigner : ControlDesigner
{
  protected override void PostFilterProperties(IDictionary properties)
  {
    base.PostFilterProperties(properties);
    properties.Remove("CircuitNumberInfo");
    properties.Remove("CircuitTypeSetting");
    properties.Remove("ParentBoardNameList");
    properties.Remove("CircuitNumberNameList");
    properties.Remove("CircuitNumberSubScriptList");
    properties.Remove("CircuitNumberSubScript2List");
    properties.Remove("CircuitNumberSubScript3List");
  }
}
