/*
 * Holds a property set name, item and value with a typed mapping value.
 */
namespace ValleLia.Commands
{
    public class IfcItem<T>
    {
        public string PsetName;
        public string PsetItem;
        public string PsetValue;
        public T MappingValue;
    }
}
