namespace ValleLia.Commands.Facility {
    partial class RouteInfomationTextCreateDuctLeadDropDown {
    }
}
