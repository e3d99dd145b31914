/*
 * When started, this command hands off to one of two machine-to-machine route commands. The choice
 * depends on whether the selected automatic-connection setting is for refrigerant or for drain.
 * Initialization is left to the base class, and ending does nothing.
 */
namespace ValleLia.Commands.Facility
{
  using System;
  using static ValleLia.Application;
  using ValleLia.Tools;

  /// <summary> 
  /// AutomaticConnectionRefrigerantOrDrainCreateの概要の説明です。
  /// </summary>
  public class AutomaticConnectionRefrigerantOrDrainCreate : AutomaticConnectionCreate
  {
    public AutomaticConnectionRefrigerantOrDrainCreate()
    {
    }

    public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
    {
      return base.OnInitialize(cmd, args, selectEntity);
    }
    
    public override void OnStart()
    {
      if (this.automaticConnectionData.IsRefrigerantPurpose)
      {
        const String COMMAND_NAME = "Cmd.Facility.MachineToMachineRouteCreate.Refrigerant";

        Application.MainForm.OnCommand(COMMAND_NAME);
      }
      else
      {
        const String COMMAND_NAME = "Cmd.Facility.MachineToMachineRouteCreate.Drain";

        Application.MainForm.OnCommand(COMMAND_NAME);
      }
    }

    public override void OnEnd()
    {
    }

    private AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionData
    {
      // A direct cast, so a selected setting of any other type throws InvalidCastException when
      // OnStart reads this property.
      get { return((AutomaticConnectionRefrigerantOrDrainSetting) this.SelectedAutomaticConnectionSetting); }
    }
  }
}
