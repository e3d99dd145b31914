/*
 * Pairs a Machine entity with a LinkageItem; it only holds data.
 */
namespace ValleLia.Commands
{
    using ValleLia.Databases;
    using ValleLia.Entities.Facility;

    public class AccessDoorLinkData
    {
        public Machine AccessDoorEnt;
        public LinkageItem LinkageItem;
    }
}
