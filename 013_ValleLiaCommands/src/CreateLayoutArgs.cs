/*
 * Holds a uint InsertID and a TabGroup string; no behavior.
 */
namespace ValleLia.Commands
{
    public class CreateLayoutArgs
    {
        public uint InsertID;
        public string TabGroup;
    }
}
