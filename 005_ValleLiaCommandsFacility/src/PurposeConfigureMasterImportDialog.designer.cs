namespace ValleLia.Commands.Facility
{
}
