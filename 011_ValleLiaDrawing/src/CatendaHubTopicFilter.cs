/*
 * Base type for the topic filters: each subclass supplies IsMatch and a GroupKey, and sets the tag
 * text and icon that an ITag consumer reads through the explicit interface members. Apply runs one
 * filter over an array. Save writes a list of filters into a SettingsProvider under numbered keys.
 * Load rebuilds them from those keys by resolving each stored name or Id against the statuses,
 * types, labels, users and teams passed in, so a round trip needs the same lookup data to be
 * available.
 */
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web.CatendaHub;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Text;

namespace ValleLia.Drawing
{
	public abstract class CatendaHubTopicFilter : ITag
	{
		private ITagIcon icon;

		private string text;

		/// <summary>
		/// Icon and Text are reachable only through ITag. Subclasses fill them through the
		/// protected TagIcon and TagText setters, and the icon stays null when a subclass sets
		/// none.
		/// </summary>
		ITagIcon ValleLia.Forms.Controls.ITag.Icon
		{
			get
			{
				return this.icon;
			}
		}

		protected ITagIcon TagIcon
		{
			set
			{
				this.icon = value;
			}
		}

		string ValleLia.Forms.Controls.ITag.Text
		{
			get
			{
				return this.text;
			}
		}

		public abstract string GroupKey
		{
			get;
		}

		protected string TagText
		{
			set
			{
				this.text = value;
			}
		}

		public CatendaHubTopicFilter()
		{
		}

		public CatendaHubTopic[] Apply(CatendaHubTopic[] topics)
		{
			// Returns a new array of the matching topics in their input order; an empty input
			// gives an empty array.
			CatendaHubTopic[] array = topics.Where<CatendaHubTopic>(new Func<CatendaHubTopic, bool>(this.IsMatch)).ToArray<CatendaHubTopic>();
			GC.KeepAlive(this);
			return array;
		}

		public static void Save(SettingsProvider settings, IEnumerable<CatendaHubTopicFilter> filters)
		{
			// Old entries are removed first so that keys from an earlier, longer list do not
			// linger beyond the new count.
			settings.RemoveStartsWith("CatendaHub.Filter.");
			int count = 0;
			// Only status, type, label, assignee, requester and due-date filters are written. Any
			// other filter is skipped without using an index, so the stored indices stay
			// contiguous from 0.
			foreach (CatendaHubTopicFilter filter in filters)
			{
				// Each filter takes two keys, for example CatendaHub.Filter.0.Type and
				// CatendaHub.Filter.0.Value.
				string prefix = string.Concat("CatendaHub.Filter.", count, ".");
				if (typeof(CatendaHubTopicStatusFilter).IsInstanceOfType(filter))
				{
					// Status, type and label filters store the Name, which Load matches against
					// the supplied arrays.
					settings.set_String(string.Concat(prefix, "Type"), "Status");
					string valueKey = string.Concat(prefix, "Value");
					CatendaHubIssueStatus status = ((CatendaHubTopicStatusFilter)filter).Status;
					settings.set_String(valueKey, status.Name);
					count++;
				}
				else if (typeof(CatendaHubTopicTypeFilter).IsInstanceOfType(filter))
				{
					settings.set_String(string.Concat(prefix, "Type"), "Type");
					string valueKey = string.Concat(prefix, "Value");
					CatendaHubIssueType type = ((CatendaHubTopicTypeFilter)filter).Type;
					settings.set_String(valueKey, type.Name);
					count++;
				}
				else if (typeof(CatendaHubTopicLabelFilter).IsInstanceOfType(filter))
				{
					settings.set_String(string.Concat(prefix, "Type"), "Label");
					string valueKey = string.Concat(prefix, "Value");
					CatendaHubLabel label = ((CatendaHubTopicLabelFilter)filter).Label;
					settings.set_String(valueKey, label.Name);
					count++;
				}
				else if (typeof(CatendaHubTopicAssignedToFilter).IsInstanceOfType(filter))
				{
					CatendaHubTopicAssignedToFilter value = (CatendaHubTopicAssignedToFilter)filter;
					settings.set_String(string.Concat(prefix, "Type"), "AssignedTo");
					// Assignee and requester filters store the Id, with the literal <null>
					// standing for a filter that matches topics with nobody set.
					settings.set_String(string.Concat(prefix, "Value"), value.AssignedTo == null ? "<null>" : value.AssignedTo.Id);
					count++;
				}
				else if (typeof(CatendaHubTopicRequestedByFilter).IsInstanceOfType(filter))
				{
					CatendaHubTopicRequestedByFilter catendaHubTopicRequestedByFilter = (CatendaHubTopicRequestedByFilter)filter;
					settings.set_String(string.Concat(prefix, "Type"), "RequestedBy");
					settings.set_String(string.Concat(prefix, "Value"), (catendaHubTopicRequestedByFilter.RequestedBy == null ? "<null>" : catendaHubTopicRequestedByFilter.RequestedBy.Id));
					count++;
				}
				else if (typeof(CatendaHubTopicDueDateFilter).IsInstanceOfType(filter))
				{
					CatendaHubTopicDueDateFilter catendaHubTopicDueDateFilter = (CatendaHubTopicDueDateFilter)filter;
					settings.set_String(string.Concat(prefix, "Type"), "DueDate");
					// The due-date type is stored as its enum name and parsed back by Load.
					settings.set_String(string.Concat(prefix, "Value"), catendaHubTopicDueDateFilter.Type.ToString());
					count++;
				}
			}
			// The count is written after all entries and bounds the indices Load reads.
			settings.set_Int32("CatendaHub.Filter.Count", count);
		}

		public abstract bool IsMatch(CatendaHubTopic topic);

		public static CatendaHubTopicFilter[] Load(SettingsProvider settings, CatendaHubIssueStatus[] statuses, CatendaHubIssueType[] types, CatendaHubLabel[] labels, CatendaHubUser[] users, CatendaHubUser[] teams)
		{
			string typeName;
			string value;
			// A missing count reads as 0 and yields an empty array.
			int count = settings.GetInt32("CatendaHub.Filter.Count", 0);
			List<CatendaHubTopicFilter> list = new List<CatendaHubTopicFilter>(count);
			for (int i = 0; i < count; i++)
			{
				string prefix = string.Concat("CatendaHub.Filter.", i, ".");
				typeName = settings.GetString(string.Concat(prefix, "Type"), null);
				value = settings.GetString(string.Concat(prefix, "Value"), null);
				// Several kinds of entry are skipped: those without a type or value, unknown type
				// names, and names or Ids not found in the lookup arrays. The result can therefore
				// hold fewer filters than the stored count.
				if (typeName == null)
				{
					continue;
				}
				if (value == null)
				{
					continue;
				}
				if (typeName == "Status")
				{
					int statusIndex = 0;
					// The first status whose Name equals the stored value wins; the type and label
					// lookups below work the same way.
					while (statusIndex < statuses.Length)
					{
						if (statuses[statusIndex].Name != value)
						{
							statusIndex++;
						}
						else
						{
							list.Add(new CatendaHubTopicStatusFilter(statuses[statusIndex]));
							break;
						}
					}
				}
				else if (typeName == "Type")
				{
					int typeIndex = 0;
					while (typeIndex < types.Length)
					{
						if (types[typeIndex].Name != value)
						{
							typeIndex++;
						}
						else
						{
							list.Add(new CatendaHubTopicTypeFilter(types[typeIndex]));
							break;
						}
					}
				}
				else if (typeName == "Label")
				{
					int labelIndex = 0;
					while (labelIndex < labels.Length)
					{
						if (labels[labelIndex].Name != value)
						{
							labelIndex++;
						}
						else
						{
							list.Add(new CatendaHubTopicLabelFilter(labels[labelIndex]));
							break;
						}
					}
				}
				else if (typeName == "AssignedTo")
				{
					CatendaHubTopicAssignedToFilter catendaHubTopicAssignedToFilter = null;
					// <null> restores the filter for topics with no assignee.
					if (value == "<null>")
					{
						catendaHubTopicAssignedToFilter = new CatendaHubTopicAssignedToFilter(null);
					}
					if (catendaHubTopicAssignedToFilter == null)
					{
						// Users are searched before teams, so when an Id appears in both, the user
						// is chosen.
						int userIndex = 0;
						while (userIndex < users.Length)
						{
							if (users[userIndex].Id != value)
							{
								userIndex++;
							}
							else
							{
								catendaHubTopicAssignedToFilter = new CatendaHubTopicAssignedToFilter(users[userIndex]);
								break;
							}
						}
						if (catendaHubTopicAssignedToFilter == null)
						{
							int teamIndex = 0;
							while (teamIndex < teams.Length)
							{
								if (teams[teamIndex].Id != value)
								{
									teamIndex++;
								}
								else
								{
									catendaHubTopicAssignedToFilter = new CatendaHubTopicAssignedToFilter(teams[teamIndex]);
									break;
								}
							}
							if (catendaHubTopicAssignedToFilter == null)
							{
								// An Id found in neither array drops this entry.
								continue;
							}
						}
					}
					list.Add(catendaHubTopicAssignedToFilter);
				}
				else if (typeName == "RequestedBy")
				{
					CatendaHubTopicRequestedByFilter catendaHubTopicRequestedByFilter = null;
					if (value == "<null>")
					{
						catendaHubTopicRequestedByFilter = new CatendaHubTopicRequestedByFilter(null);
					}
					if (catendaHubTopicRequestedByFilter == null)
					{
						int userIndex = 0;
						while (userIndex < users.Length)
						{
							if (users[userIndex].Id != value)
							{
								userIndex++;
							}
							else
							{
								catendaHubTopicRequestedByFilter = new CatendaHubTopicRequestedByFilter(users[userIndex]);
								break;
							}
						}
						if (catendaHubTopicRequestedByFilter == null)
						{
							int teamIndex = 0;
							while (teamIndex < teams.Length)
							{
								if (teams[teamIndex].Id != value)
								{
									teamIndex++;
								}
								else
								{
									catendaHubTopicRequestedByFilter = new CatendaHubTopicRequestedByFilter(teams[teamIndex]);
									break;
								}
							}
							if (catendaHubTopicRequestedByFilter == null)
							{
								continue;
							}
						}
					}
					list.Add(catendaHubTopicRequestedByFilter);
				}
				else if (typeName == "DueDate")
				{
					// Unlike the other kinds, the stored value is converted directly, with no
					// lookup array.
					list.Add(new CatendaHubTopicDueDateFilter(StringConvert.ToEnum<CatendaHubTopicDueDateFilterType>(value)));
				}
			}
			return list.ToArray();
		}
	}
}
