/*
 * Builds a borderless checkbox list of filter choices from the issue board's statuses, types,
 * labels and users, checks the ones matching the current filters, and hands back the checked ones.
 * candidates and the list's items are filled together in AddCandidate, so item i always stands for
 * candidates[i]. The Set methods append and never clear, so calling one twice lists its choices
 * twice. Closing by key or by deactivation leaves the checks in place for GetFilters to read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The filter choices of the issue board as one checked list: statuses, types, labels,
	/// assigned to, requested by and due dates. The checked ones are the board's filters when
	/// the drop-down closes (Enter, Escape or deactivation close it).
	/// </summary>
	public class CatendaHubTopicFilterDropDown : Form
	{
		private readonly CheckedListBox filterListBox;
		/// <summary>
		/// Kept index for index with the list items. Only AddCandidate adds to either.
		/// </summary>
		private readonly List<CatendaHubTopicFilter> candidates = new List<CatendaHubTopicFilter>();

		public CatendaHubTopicFilterDropDown()
		{
			filterListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false, BorderStyle = BorderStyle.None };
			Controls.Add(filterListBox);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			// 240 by 320, scaled by DpiHelper for the screen's DPI.
			Size = new Size(ValleLia.Application.DpiHelper.ToDevice(240), ValleLia.Application.DpiHelper.ToDevice(320));
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		private void AddCandidate(CatendaHubTopicFilter filter, string group)
		{
			candidates.Add(filter);
			filterListBox.Items.Add(group + ": " + ((ValleLia.Forms.Controls.ITag)filter).Text);
		}

		public void SetStatuses(CatendaHubIssueStatus[] statuses)
		{
			// A null array adds nothing.
			foreach (CatendaHubIssueStatus status in statuses ?? new CatendaHubIssueStatus[0])
			{
				AddCandidate(new CatendaHubTopicStatusFilter(status), "ステータス");
			}
		}

		public void SetTypes(CatendaHubIssueType[] types)
		{
			foreach (CatendaHubIssueType type in types ?? new CatendaHubIssueType[0])
			{
				AddCandidate(new CatendaHubTopicTypeFilter(type), "種類");
			}
		}

		public void SetLabels(CatendaHubLabel[] labels)
		{
			foreach (CatendaHubLabel label in labels ?? new CatendaHubLabel[0])
			{
				AddCandidate(new CatendaHubTopicLabelFilter(label), "ラベル");
			}
		}

		/// <summary>
		/// Assigned to and requested by: the current user first, then the other users, the
		/// teams, and nobody; then the due dates.
		/// </summary>
		public void SetUsers(CatendaHubUser currentUser, CatendaHubUser[] users, CatendaHubUser[] teams)
		{
			var people = new List<CatendaHubUser>();
			if (currentUser != null)
			{
				people.Add(currentUser);
			}
			foreach (CatendaHubUser user in users ?? new CatendaHubUser[0])
			{
				// The current user is already first, so the same Id in users is skipped rather
				// than listed twice.
				if (currentUser == null || user.Id != currentUser.Id)
				{
					people.Add(user);
				}
			}
			people.AddRange(teams ?? new CatendaHubUser[0]);
			foreach (CatendaHubUser user in people)
			{
				AddCandidate(new CatendaHubTopicAssignedToFilter(user), "担当者");
			}
			// A null user is the choice for nobody, placed after the people.
			AddCandidate(new CatendaHubTopicAssignedToFilter(null), "担当者");
			foreach (CatendaHubUser user in people)
			{
				AddCandidate(new CatendaHubTopicRequestedByFilter(user), "依頼者");
			}
			AddCandidate(new CatendaHubTopicRequestedByFilter(null), "依頼者");
			// Enum.GetValues returns the values in order, so the due dates are listed from Overdue
			// (0) to NoDueDate (6).
			foreach (CatendaHubTopicDueDateFilterType type in Enum.GetValues(typeof(CatendaHubTopicDueDateFilterType)))
			{
				AddCandidate(new CatendaHubTopicDueDateFilter(type), "期日");
			}
		}

		/// <summary>
		/// Checks the choices that stand for the given filters (same group and same text).
		/// </summary>
		public void SetFilters(IEnumerable<CatendaHubTopicFilter> filters)
		{
			foreach (CatendaHubTopicFilter filter in filters)
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					// Matched by GroupKey and Text, not by reference, because the given filters
					// are other objects. Every candidate that matches is checked, and nothing is
					// unchecked.
					if (candidates[i].GroupKey == filter.GroupKey && ((ValleLia.Forms.Controls.ITag)candidates[i]).Text == ((ValleLia.Forms.Controls.ITag)filter).Text)
					{
						filterListBox.SetItemChecked(i, true);
					}
				}
			}
		}

		public List<CatendaHubTopicFilter> GetFilters()
		{
			var filters = new List<CatendaHubTopicFilter>();
			// CheckedIndices runs in list order, so filters come back in the order their choices
			// were added.
			foreach (int index in filterListBox.CheckedIndices)
			{
				filters.Add(candidates[index]);
			}
			return filters;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes exactly as Enter does, and the checks are not undone.
			if (keyData == Keys.Return || keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Registered with FormManager when shown and removed again in OnClosed.
			ValleLia.Application.FormManager.AddDropDown(this);
			// Moved so that the whole drop-down lies in the screen's working area.
			Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(Bounds);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			// Losing activation, as when clicking elsewhere, closes the drop-down.
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
		}
	}
}
