/*
 * Clears the selection and makes sure the main form's fabricate bar is switched on when this
 * command runs.
 */
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
  public class FabricateVisible : Command
  {
    public FabricateVisible()
    {
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      selectEntity.Clear();

      CommandStatus status = new CommandStatus();
      Application.MainForm.OnCommandStatus("Main.FabricateBar", status);
      // The bar command is sent only when its status reports that it exists and is unchecked, so a
      // bar that is already checked is left as it is.
      if (status.Exists && !status.Checked)
      {
        Application.MainForm.OnCommand("Main.FabricateBar");
      }

      return false;
    }
    public override void OnStart()
    {
    }
    public override void OnEnd()
    {
    }
  }
}
