using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// GetParameter called with an out argument: the entity's own GetParameter takes the value by
    /// ref, so this starts it from null and hands it on.
    /// </summary>
    public static class ParameterExtensions
    {
        public static bool GetParameter(this DbEntity entity, string name, out string value)
        {
            value = null;
            return entity.GetParameter(name, ref value);
        }
    }
}
