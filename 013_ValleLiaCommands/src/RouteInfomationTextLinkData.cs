/*
 * Pairs a RouteInfomationText entity with a LinkageItem; it only holds data.
 */
namespace ValleLia.Commands
{
    using ValleLia.Databases;
    using ValleLia.Entities.Facility;

    public class RouteInfomationTextLinkData
    {
        public RouteInfomationText RouteTextEnt;
        public LinkageItem LinkageItem;
    }
}
