/*
 * Design-time designer that removes the SelectedRadioButton property from the properties shown in
 * the designer after the base filtering has run.
 */
using System;
using System.Windows.Forms.Design;
namespace ValleLia.Forms.Controls
{
  public class RadioGroupBoxDesigner : ControlDesigner
  {
    protected override void PostFilterProperties(System.Collections.IDictionary Properties)
    {
      base.PostFilterProperties(Properties);
      Properties.Remove((object) "SelectedRadioButton");
      GC.KeepAlive((object) this);
    }
  }
}
