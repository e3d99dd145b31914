/*
 * Holds the revise, search and angle-pitch options for an angle-selection panel, starting from the
 * values in Application.SelectPointSettings. Load re-reads each option from those settings and
 * Save writes it back. An option assigned through its public property is flagged, and both calls
 * then leave it alone. The SetX methods change the value without raising that flag.
 */
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands
{
	public class SelectAngleSettings : ISelectAnglePanel
	{
		/// <summary>
		/// Each flag becomes true only through its property setter and is never cleared, so an
		/// option stays pinned for the object's lifetime.
		/// </summary>
		bool notSave_Revise;
		bool notSave_Search;

		bool notSave_AnglePitch;

		bool revise;
		bool search;
		double anglePitch;

		public SelectAngleSettings()
		{
			revise = Application.SelectPointSettings.Revise;
			search = Application.SelectPointSettings.Search;
			anglePitch = Application.SelectPointSettings.AnglePitchAngle;
		}

		public virtual bool Revise
		{
			get { return revise; }
			set { revise = value; notSave_Revise = true; }
		}

		public virtual bool Search
		{
			get { return search; }
			set { search = value; notSave_Search = true; }
		}

		public virtual double AnglePitch
		{
			get { return anglePitch; }
			set { anglePitch = value; notSave_AnglePitch = true; }
		}

		public void SetRevise(bool value)
		{
			revise = value;
		}

		public void SetSearch(bool value)
		{
			search = value;
		}

		public void SetAnglePitch(double value)
		{
			anglePitch = value;
		}

		public void Load()
		{
			if (!notSave_Revise)
				revise = Application.SelectPointSettings.Revise;
			if (!notSave_Search)
				search = Application.SelectPointSettings.Search;
			if (!notSave_AnglePitch)
				anglePitch = Application.SelectPointSettings.AnglePitchAngle;
		}

		public void Save()
		{
			if (!notSave_Revise)
				Application.SelectPointSettings.Revise = revise;
			if (!notSave_Search)
				Application.SelectPointSettings.Search = search;
			if (!notSave_AnglePitch)
				Application.SelectPointSettings.AnglePitchAngle = anglePitch;
		}
	}
}
