using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The first child panel of SingleOffset: whether the single-line offset moves the picked
	/// entities in every view or only in the view picked in. Picked entities of both kinds (some
	/// already offset per view, some not) show the mixed state: each is then moved as it stands.
	/// </summary>
	public class SingleOffsetPanel : FacilityChildPanel
	{
		private CheckBox checkBoxAllView;

		private SingleOffsetPanel parentPanel;

		public event EventHandler CheckedChanged;

		public SingleOffsetPanel() : base("単線オフセット")
		{
			checkBoxAllView = AddCheck("全てのビューに反映する");
			checkBoxAllView.Checked = true;
			checkBoxAllView.CheckedChanged += (sender, e) =>
			{
				if (parentPanel != null)
				{
					parentPanel.checkBoxAllView.CheckState = checkBoxAllView.CheckState;
				}
				CheckedChanged?.Invoke(this, EventArgs.Empty);
			};
		}

		/// <summary>The entities are moved in every view.</summary>
		public bool IsOffsetAllView
		{
			get { return checkBoxAllView.CheckState == CheckState.Checked; }
		}

		/// <summary>Some picked entities are offset per view and some are not.</summary>
		public bool IsOffsetAllViewMixed
		{
			get { return checkBoxAllView.CheckState == CheckState.Indeterminate; }
		}

		/// <summary>The state follows the picked entities: all views when none is offset per view.</summary>
		public void SetEntities(DbEntities entities)
		{
			int byViewport = 0;
			int count = 0;
			foreach (DbEntity entity in entities)
			{
				FacilityEntity facility = entity as FacilityEntity;
				if (facility == null)
				{
					continue;
				}
				count++;
				if (facility.IsSingleOffsetExistByViewport())
				{
					byViewport++;
				}
			}
			checkBoxAllView.CheckState = byViewport == 0 ? CheckState.Checked : byViewport == count ? CheckState.Unchecked : CheckState.Indeterminate;
		}

		/// <summary>A copy for the context panel, seeded from the command's panel and writing back to it.</summary>
		public void InitializeContext(SingleOffsetPanel parentRibbon, SingleOffsetExPanel exPanel)
		{
			checkBoxAllView.CheckState = parentRibbon.checkBoxAllView.CheckState;
			parentPanel = parentRibbon;
			CheckedChanged += (sender, e) => exPanel.IsDefaultSingleOffsetSimplePaperScaleCheckEnabled = IsOffsetAllView || IsOffsetAllViewMixed;
		}
	}
}
