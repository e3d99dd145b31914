/*
 * Calls the method selected in a dump panel on that panel's selected object and adds a non-null
 * result back to the panel. OnInitialize finds the panel whose GUID matches args[1], searching
 * first among owned DumpObjectDialog forms and then in the DumpObject debug panel. It then takes
 * that panel's selected method name and parameter types. OnStart builds arguments for two known
 * signatures, makes the call and ends the command.
 */
using System;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.DockingBar;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
  public class DumpObjectCall : Command
  {
    private DumpObjectPanel dumpObjectPanel;
    private string methodName;
    private Type[] methodTypes;

    public DumpObjectCall()
      : base()
    {
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      if (args.Length <= 1)
        return false;

      // Guid.Parse throws on a malformed argument.
      Guid panelGuid = Guid.Parse(args[1]);

      foreach (Form form in ValleLia.Application.MainForm.OwnedForms)
      {
        DumpObjectDialog dumpObjectDialog = form as DumpObjectDialog;

        if (dumpObjectDialog != null)
        {
          foreach (UserControl userControl in dumpObjectDialog.Controls)
          {
            DumpObjectPanel panel = userControl as DumpObjectPanel;

            if (panel != null && panel.PanelGuid == panelGuid)
            {
              this.dumpObjectPanel = panel;
            }
            // Stops at the first matching panel.
            if (this.dumpObjectPanel != null) break;
          }
        }

        if (this.dumpObjectPanel != null) break;
      }

      if (this.dumpObjectPanel == null)
      {
        IMainFormDebugPanel debugPanel = ValleLia.Application.MainForm.get_DebugPanel("DumpObject");

        if (debugPanel != null)
        {
          DumpObjectPanel panel = debugPanel.Panel as DumpObjectPanel;

          if (panel != null && panel.PanelGuid == panelGuid)
          {
            this.dumpObjectPanel = panel;
          }
        }
      }

      if (this.dumpObjectPanel == null)
        return false;

      string methodName = this.dumpObjectPanel.GetSelectedMethod(out this.methodTypes);
      this.methodName = methodName;

      // If no method is selected, the command fails.
      return (! string.IsNullOrEmpty(methodName));
    }

    public override void OnStart()
    {
      object resultObj = null;
      object[] parameter = null;

      // GetPrimitives(IDrawingSurface) receives the current viewport and CreateMesh(DivideSetting)
      // the default divide setting; any other method gets a null argument array.
      if (this.methodName == "GetPrimitives" && this.methodTypes.Length == 1 && this.methodTypes[0] == typeof(IDrawingSurface))
      {
        parameter = new object[] { this.CurrentViewport };
      }
      else if (this.methodName == "CreateMesh" && this.methodTypes.Length == 1 && this.methodTypes[0] == typeof(DivideSetting))
      {
        parameter = new object[] { Calc.DefaultDivideSetting };
      }

      if (DumpObjectPanel.CallMethod(this.dumpObjectPanel.SelectedObject, this.methodName, this.methodTypes, ref resultObj, parameter))
      {
        // A non-null result is added to the panel and selected, titled with the method name.
        if (resultObj != null) this.dumpObjectPanel.AddObjectWithSelect(resultObj, this.methodName);
      }

      this.CommandEnd();
    }

    public override void OnEnd()
    {
    }

    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;
    }

    public override void OnEnter()
    {
      this.CommandEnd();
    }

    public override void OnBack()
    {
      this.CommandEnd();
    }
  }
}
