/*
 * Kinds of change recorded against a topic, numbered 1 to 18 after Unknown. Most fields appear as
 * Updated/Removed pairs, and labels and stages also have Added.
 */
namespace ValleLia.Web.CatendaHub
{
    /// <summary>
    /// Values are explicit, so new kinds need unused numbers; reusing one would merge two actions.
    /// </summary>
    public enum CatendaHubTopicActionType
    {
        Unknown = 0,
        TopicCreated = 1,
        TitleUpdated = 2,
        DescriptionUpdated = 3,
        DescriptionRemoved = 4,
        StatusUpdated = 5,
        TypeUpdated = 6,
        PriorityUpdated = 7,
        PriorityRemoved = 8,
        DueDateUpdated = 9,
        DueDateRemoved = 10,
        AssignedToUpdated = 11,
        AssignedToRemoved = 12,
        LabelAdded = 13,
        LabelUpdated = 14,
        LabelRemoved = 15,
        StageAdded = 16,
        StageUpdated = 17,
        StageRemoved = 18,
    }
}
