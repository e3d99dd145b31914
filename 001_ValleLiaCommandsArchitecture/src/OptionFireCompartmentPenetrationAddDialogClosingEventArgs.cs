/*
 * Event data holding one writable Cancel flag, false until someone sets it, so the raiser can read
 * back what handlers chose.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Commands;

namespace ValleLia.Commands.Architecture
{
    public class OptionFireCompartmentPenetrationAddDialogClosingEventArgs : EventArgs
    {
        /// <summary>
        /// Starts false because the constructor leaves it unset.
        /// </summary>
        private bool cancel;

        public OptionFireCompartmentPenetrationAddDialogClosingEventArgs() { }

        /// <summary>
        /// No checks, so the last assignment wins when several handlers share one instance.
        /// </summary>
        public bool Cancel { get => cancel; set => cancel = value; }
    }
}
