using ValleLia.Forms;
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands;

namespace ValleLia.Commands.Electric
{
#region Command class of ConstructDivisionSetting
    /// <summary>
    /// Command class of ConstructDivisionSetting
    /// </summary>
    public class ConstructDivisionSetting : ElectricCommand
    {
        /// <summary>
        /// Constractor of Command class
        /// </summary>
        public ConstructDivisionSetting()
            : base()
        {
        }
 
        /// <summary>
        /// Invoked this function when the command initailized
        /// If you need to perform processing when the operation begins, you can edit this function.
        /// and processing in this function of the initial state of the table of dialog can be obtained.
        /// </summary>
        /// <param name="cmd">Array of command string</param>
        /// <param name="args">The trailing parameters specified when the command</param>
        /// <param name="selectEntity">Obtain partially in this function when selecting object</param>
        /// <returns>Please specify it to true if the initialization is successful</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // No setup or selection is needed, so initialization always succeeds.
            return true;
        }             
        /// <summary>
        /// The starting function of the command when OK button is pressed
        /// </summary>
        public override void OnStart()
        {
            // Receives a result from the configuration call through ref; the command does not read
            // it after the call.
            uint ret=0;
            // The main form is passed so the settings window belongs to the application window.
            ConstructDivisionSettingConfigure(Application.MainForm, ref ret);
            // The command is ended in every case once the configuration call returns, whatever
            // result it gives.
            CommandEnd();
        }
    }
#endregion
}
