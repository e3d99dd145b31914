/*
 * Opens a dump view for one object named on the command line: args[1] is either a parts key
 * starting with GUID or a P21 number, and args[2] is the display name. OnInitialize resolves the
 * object and fails the command if it cannot. OnStart shows the object, and Enter or Back ends the
 * command.
 */
using System;
using ValleLia.Forms.DockingBar;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
  public class DumpObjectAdd : Command
  {
    private object dumpObject;
    private string dumpName;

    public DumpObjectAdd()
      : base()
    {
    }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // At least three arguments are needed, because args[2] is read.
      if (args.Length <= 2)
        return false;

      string commnadName = args[1];
      if (string.IsNullOrEmpty(commnadName))
        return false;

      this.dumpName = args[2];

      if (commnadName.StartsWith("GUID"))
      {
        PartsItem partsItem = this.CachePartsSheets.GetPartsItem(commnadName);
        if (partsItem == null) return false;

        this.dumpObject = partsItem;
        this.dumpName += " - " + commnadName;
      }
      else
      {
        uint p21 = StringConvert.ToUInt32(commnadName);
        DbEntity entity = this.FindEntity(p21);

        if (entity == null)
          return false;

        this.dumpObject = entity;
        // For example, the name Pipe and the argument 125 give "Pipe - #125".
        this.dumpName += " - #" + p21;
      }
      return (this.dumpObject != null);
    }

    public override void OnStart()
    {
      DockingBarDumpObject.ShowObject(this.dumpObject, this.dumpName, true);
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
