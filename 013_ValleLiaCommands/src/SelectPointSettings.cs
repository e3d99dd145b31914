/*
 * Holds point-selection options for a panel: revise, search, separate length pitches for paper and
 * model space, and an angle pitch kept as text. Each option starts from
 * Application.SelectPointSettings. If SetParameterKey or a SetParameterKeyOfX call gave an option
 * a non-empty key, Load and Save use Application.Parameters under that key instead, with the
 * stored default. Assigning through a public property flags the option so Load and Save skip it,
 * while the SetX methods and GetLengthPitch work on the fields directly. Keys should be set before
 * Load, because Load picks the source each time it runs.
 */
using System.Text;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands
{
	public class SelectPointSettings : ISelectPointPanel
	{
		/// <summary>
		/// Set only by the matching property setters and never reset; when true, Load keeps the
		/// current value and Save does not persist it.
		/// </summary>
		bool notSave_Revise;
		bool notSave_Search;
		bool notSave_LengthPitchPaper;
		bool notSave_LengthPitchModel;

		bool notSave_AnglePitch;

		bool revise;
		bool search;
		double lengthPitchPaper, lengthPitchModel;
		string anglePitch;

		/// <summary>
		/// The base-angle fields are neither read nor written by Load or Save, and they have no
		/// flag.
		/// </summary>
		bool enabledBaseAngle;
		double baseAngle;

		public SelectPointSettings()
		{
			revise = Application.SelectPointSettings.Revise;
			search = Application.SelectPointSettings.Search;
			lengthPitchPaper = Application.SelectPointSettings.LengthPitchPaper;
			lengthPitchModel = Application.SelectPointSettings.LengthPitchModel;
			// The constructor always reads the application-wide settings, even if parameter keys
			// are set later; only Load switches to the keyed source.
			anglePitch = Application.SelectPointSettings.AnglePitchPoint;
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

		public virtual bool EnabledBaseAngle
		{
			get { return enabledBaseAngle; }
			set { enabledBaseAngle = value; }
		}

		public virtual double BaseAngle
		{
			get { return baseAngle; }
			set { baseAngle = value; }
		}

		public virtual double LengthPitchPaper
		{
			get { return lengthPitchPaper; }
			set { lengthPitchPaper = value; notSave_LengthPitchPaper = true; }
		}

		public virtual double LengthPitchModel
		{
			get { return lengthPitchModel; }
			set { lengthPitchModel = value; notSave_LengthPitchModel = true; }
		}

		public virtual string AnglePitch
		{
			get { return anglePitch; }
			set { anglePitch = value; notSave_AnglePitch = true; }
		}

		public bool AnglePitchIsXY
		{
			// This is an exact, case-sensitive match against the literal "X,Y", which is the text
			// SetAnglePitch(true, ...) stores.
			get { return anglePitch == "X,Y"; }
		}

		public double AnglePitchValue
		{
			get { return StringConvert.ToDouble(anglePitch); }
		}

		/// <summary>
		/// A null or empty key makes the option use Application.SelectPointSettings in Load and
		/// Save; the defaults are used only by the Parameters reads in Load.
		/// </summary>
		string parameterKeyOfRevise;
		bool defaultValueOfRevise;
		string parameterKeyOfSearch;
		bool defaultValueOfSearch;
		string parameterKeyOfLengthPitchPaper;
		double defaultValueOfLengthPitchPaper;
		string parameterKeyOfLengthPitchModel;
		double defaultValueOfLengthPitchModel;
		string parameterKeyOfAnglePitch;
		string defaultValueOfAnglePitch;

		/// <summary>
		/// Derives one key per option by appending a suffix; for example, the key "Cmd" gives
		/// "Cmd.Revise", "Cmd.Search", "Cmd.LengthPitchPaper", "Cmd.LengthPitchModel" and
		/// "Cmd.AnglePitch".
		/// </summary>
		public virtual void SetParameterKey(string key, bool defaultRevise, bool defaultSearch, double defaultLengthPitchPaper, double defaultLengthPitchModel, string defaultAnglePitch)
		{
			SetParameterKeyOfRevise(key + ".Revise", defaultRevise);
			SetParameterKeyOfSearch(key + ".Search", defaultSearch);
			SetParameterKeyOfLengthPitchPaper(key + ".LengthPitchPaper", defaultLengthPitchPaper);
			SetParameterKeyOfLengthPitchModel(key + ".LengthPitchModel", defaultLengthPitchModel);
			SetParameterKeyOfAnglePitch(key + ".AnglePitch", defaultAnglePitch);
		}

		public virtual void SetParameterKeyOfRevise(string key, bool defaultValue)
		{
			parameterKeyOfRevise = key;
			defaultValueOfRevise = defaultValue;
		}

		public virtual void SetParameterKeyOfSearch(string key, bool defaultValue)
		{
			parameterKeyOfSearch = key;
			defaultValueOfSearch = defaultValue;
		}

		public virtual void SetParameterKeyOfLengthPitchPaper(string key, double defaultValue)
		{
			parameterKeyOfLengthPitchPaper = key;
			defaultValueOfLengthPitchPaper = defaultValue;
		}

		public virtual void SetParameterKeyOfLengthPitchModel(string key, double defaultValue)
		{
			parameterKeyOfLengthPitchModel = key;
			defaultValueOfLengthPitchModel = defaultValue;
		}

		public virtual void SetParameterKeyOfAnglePitch(string key, string defaultValue)
		{
			parameterKeyOfAnglePitch = key;
			defaultValueOfAnglePitch = defaultValue;
		}

		public void SetRevise(bool value)
		{
			revise = value;
		}

		public void SetSearch(bool value)
		{
			search = value;
		}

		/// <summary>
		/// Any mode other than DrawingMode.PaperSpace writes the model-space pitch; the flag is not
		/// raised, so a later Load may overwrite this value.
		/// </summary>
		public void SetLengthPitch(DrawingMode mode, double value)
		{
			if (mode == DrawingMode.PaperSpace)
				lengthPitchPaper = value;
			else
				lengthPitchModel = value;
		}

		public void SetAnglePitch(bool isXY, double value)
		{
			if (isXY)
				anglePitch = "X,Y";
			else
				anglePitch = value.ToString();
		}

		public double GetLengthPitch(DrawingMode mode)
		{
			if (mode == DrawingMode.PaperSpace)
				return lengthPitchPaper;
			else
				return lengthPitchModel;
		}

		/// <summary>
		/// Works option by option: a flagged option is skipped; otherwise it is read from
		/// Parameters with its stored default when a key is set, or from the application-wide
		/// settings when none is.
		/// </summary>
		public void Load()
		{
			if (!notSave_Revise)
			{
				if (string.IsNullOrEmpty(parameterKeyOfRevise))
					revise = Application.SelectPointSettings.Revise;
				else
					revise = Application.Parameters.GetBoolean(parameterKeyOfRevise, defaultValueOfRevise);
			}
			if (!notSave_Search)
			{
				if (string.IsNullOrEmpty(parameterKeyOfSearch))
					search = Application.SelectPointSettings.Search;
				else
					search = Application.Parameters.GetBoolean(parameterKeyOfSearch, defaultValueOfSearch);
			}
			if (!notSave_LengthPitchPaper)
			{
				if (string.IsNullOrEmpty(parameterKeyOfLengthPitchPaper))
					lengthPitchPaper = Application.SelectPointSettings.LengthPitchPaper;
				else
					lengthPitchPaper = Application.Parameters.GetDouble(parameterKeyOfLengthPitchPaper, defaultValueOfLengthPitchPaper);
			}
			if (!notSave_LengthPitchModel)
			{
				if (string.IsNullOrEmpty(parameterKeyOfLengthPitchModel))
					lengthPitchModel = Application.SelectPointSettings.LengthPitchModel;
				else
					lengthPitchModel = Application.Parameters.GetDouble(parameterKeyOfLengthPitchModel, defaultValueOfLengthPitchModel);
			}
			if (!notSave_AnglePitch)
			{
				if (string.IsNullOrEmpty(parameterKeyOfAnglePitch))
					anglePitch = Application.SelectPointSettings.AnglePitchPoint;
				else
					anglePitch = Application.Parameters.GetString(parameterKeyOfAnglePitch, defaultValueOfAnglePitch);
			}
		}

		/// <summary>
		/// Mirrors Load: each unflagged option goes to Parameters under its key, or to
		/// Application.SelectPointSettings when no key is set.
		/// </summary>
		public void Save()
		{
			if (!notSave_Revise)
			{
				if (string.IsNullOrEmpty(parameterKeyOfRevise))
					Application.SelectPointSettings.Revise = revise;
				else
					Application.Parameters.set_Boolean(parameterKeyOfRevise, revise);
			}
			if (!notSave_Search)
			{
				if (string.IsNullOrEmpty(parameterKeyOfSearch))
					Application.SelectPointSettings.Search = search;
				else
					Application.Parameters.set_Boolean(parameterKeyOfSearch, search);
			}
			if (!notSave_LengthPitchPaper)
			{
				if (string.IsNullOrEmpty(parameterKeyOfLengthPitchPaper))
					Application.SelectPointSettings.LengthPitchPaper = lengthPitchPaper;
				else
					Application.Parameters.set_Double(parameterKeyOfLengthPitchPaper, lengthPitchPaper);
			}
			if (!notSave_LengthPitchModel)
			{
				if (string.IsNullOrEmpty(parameterKeyOfLengthPitchModel))
					Application.SelectPointSettings.LengthPitchModel = lengthPitchModel;
				else
					Application.Parameters.set_Double(parameterKeyOfLengthPitchModel, lengthPitchModel);
			}
			if (!notSave_AnglePitch)
			{
				if (string.IsNullOrEmpty(parameterKeyOfAnglePitch))
					Application.SelectPointSettings.AnglePitchPoint = anglePitch;
				else
					Application.Parameters.set_String(parameterKeyOfAnglePitch, anglePitch);
			}
		}
	}
}
