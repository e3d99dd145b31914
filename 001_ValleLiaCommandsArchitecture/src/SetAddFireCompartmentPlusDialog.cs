/*
 * Declares the handler type for the penetration-add dialog's closing event.
 */
namespace ValleLia.Commands.Architecture
{
    public delegate void OptionFireCompartmentPenetrationAddDialogClosingEventHandler(object sender, OptionFireCompartmentPenetrationAddDialogClosingEventArgs e);
}
