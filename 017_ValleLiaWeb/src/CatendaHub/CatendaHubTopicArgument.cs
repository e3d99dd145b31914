/*
 * A mutable set of topic fields that callers fill in. Assignee and requester are split into
 * separate user and team ids. It can start empty or be copied from an existing topic with Create.
 */
using System;
using System.Collections.Generic;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Web.CatendaHub
{
    public class CatendaHubTopicArgument
    {
        public string Title { get; set; }
        public string Description { get; set; }

        public string Type { get; set; }

        public string Status { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public string AssignedUser { get; set; }

        public string AssignedTeam { get; set; }

        public string RequestedUser { get; set; }

        public string RequestedTeam { get; set; }

        /// <summary>
        /// The setter is private, but the list itself can be changed. Callers add or remove labels
        /// and never replace the list.
        /// </summary>
        public IList<string> Labels { get; private set; }

        public CatendaHubTopicArgument()
        {
            Labels = new List<string>();
        }

        /// <summary>
        /// Throws if topic is null. Each null-conditional chain gives null when the assignment or
        /// its user or team is missing.
        /// </summary>
        public static CatendaHubTopicArgument Create(CatendaHubTopic topic)
        {
            // The labels are copied into a new mutable List. Changes here do not touch the topic's
            // read-only Labels, which must not be null.
            return new CatendaHubTopicArgument()
            {
                Title = topic.Title,
                Description = topic.Description,
                Type = topic.Type,
                Status = topic.Status,
                DueDate = topic.DueDate,
                AssignedUser = topic.AssignedTo?.User?.Id,
                AssignedTeam = topic.AssignedTo?.Team?.Id,
                RequestedUser = topic.RequestedBy?.User?.Id,
                RequestedTeam = topic.RequestedBy?.Team?.Id,
                Labels = new List<string>(topic.Labels),
            };
        }
    }
}
