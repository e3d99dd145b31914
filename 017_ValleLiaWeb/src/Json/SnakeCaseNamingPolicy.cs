using System.Text.Json;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Names such as "TopicCreated" become "topic_created".
    /// </summary>
    public class SnakeCaseNamingPolicy : JsonNamingPolicy
    {
        public override string ConvertName(string name) => SnakeCaseLower.ConvertName(name);
    }
}
