/*
 * Hides view-specific properties from the Windows Forms designer's property grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace ValleLia.Commands
{
  /// <summary>
  /// DataLinkSpreadsheetGearViewDesigner designer
  /// </summary>
  public class DataLinkSpreadsheetGearViewDesigner : ControlDesigner
  {
    /// <summary>
    /// The listed names are removed before the base call. IDictionary.Remove ignores a name that is
    /// not present.
    /// </summary>
    protected override void PostFilterProperties(IDictionary properties)
    {
      properties.Remove("FrameList");
      properties.Remove("AttrItemPropertyIDs");
      properties.Remove("IsExistAttrItem");
      properties.Remove("IsExistStaticItem");
      properties.Remove("IsExistAreaRange");
      properties.Remove("IsDirLeftRight");

      properties.Remove("PropertyValueOnly");
      properties.Remove("ValueListID");
      properties.Remove("Mode");
      properties.Remove("PaneFlags");
      base.PostFilterProperties(properties);
    }
  }
}
