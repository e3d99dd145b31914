/*
 * Forwards the commands' questions about the chosen part to the selected list control, and gives a
 * neutral answer when there is none. The neutral answers are null for objects, "" for strings,
 * false for flags, 0 for counts, SingleTypes.None, and a freshly constructed Matrix or Point. Two
 * methods act only when the control is of one particular kind.
 */
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Matrix = ValleLia.Math.Matrix;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// What the commands ask the parts dialog about the chosen part is answered by the control of
	/// the selected list (control, made by CreateListControl): the dialog hands each question on.
	/// With no list control yet there is no part: the answers are empty.
	/// </summary>
	public partial class SpotPartsCreateDialog
	{
		/// <summary>
		/// Null when there is no control, so callers must check before using the part.
		/// </summary>
		public PartsItem GetPartsItem() { return control != null ? control.GetPartsItem() : null; }

		public PartsSpotInfo GetPartsSpotInfo() { return control != null ? control.GetPartsSpotInfo() : null; }

		public SettingsProvider GetSpotPartsParameters() { return control != null ? control.GetSpotPartsParameters() : null; }

		public SettingsProvider GetChainedItems() { return control != null ? control.GetChainedItems() : null; }

		public PartsDatas GetProperties() { return control != null ? control.GetProperties() : null; }

		/// <summary>
		/// An empty string rather than null, so callers can compare or concatenate without a null
		/// check; the same holds for the other string getters.
		/// </summary>
		public string GetPartsCode() { return control != null ? control.GetPartsCode() : ""; }

		public string GetPartsSubCode() { return control != null ? control.GetPartsSubCode() : ""; }

		public void SetPartsCode(string value) { if (control != null) control.SetPartsCode(value); }

		public void SetPartsSubCode(string value) { if (control != null) control.SetPartsSubCode(value); }

		public bool IsChangeSize() { return control != null && control.IsChangeSize(); }

		/// <summary>
		/// None when there is no control; CreateEntity then treats the part as not single.
		/// </summary>
		public SpotPartsCommandArg.SingleTypes GetSingleType() { return control != null ? control.GetSingleType() : SpotPartsCommandArg.SingleTypes.None; }

		public string GetNonAggregate() { return control != null ? control.GetNonAggregate() : ""; }

		/// <summary>
		/// A newly constructed Matrix rather than null, so callers can multiply by it without a
		/// check; GetConnectDefaultVector and GetDiffuserBoxOffset do the same with Point.
		/// </summary>
		public Matrix GetDefaultMatrix() { return control != null ? control.GetDefaultMatrix() : new Matrix(); }

		public void SetRotateMatrix(Matrix matrix) { if (control != null) control.SetRotateMatrix(matrix); }

		/// <summary>
		/// With no control, matrix is left as passed in and the result is false.
		/// </summary>
		public bool LoadRotateMatrix(PartsID partsID, ref Matrix matrix) { return control != null && control.LoadRotateMatrix(partsID, ref matrix); }

		public bool IsParametric() { return control != null && control.IsParametric(); }

		public bool IsPartsRotate() { return control != null && control.IsPartsRotate(); }

		public bool IsConnectMode() { return control != null && control.IsConnectMode(); }

		/// <summary>
		/// 0 when there is no control; GetConnectAlignmentIndex also gives 0, which is an index, so
		/// callers should check the count before using it.
		/// </summary>
		public int GetConnectItemCount() { return control != null ? control.GetConnectItemCount() : 0; }

		public int GetConnectAlignmentIndex() { return control != null ? control.GetConnectAlignmentIndex() : 0; }

		public Point GetConnectDefaultVector() { return control != null ? control.GetConnectDefaultVector() : new Point(); }

		public bool IsReverseLeftSide() { return control != null && control.IsReverseLeftSide(); }

		public Image GetButtonImage() { return control != null ? control.GetButtonImage() : null; }

		public string GetTreeFolderFullPath() { return control != null ? control.GetTreeFolderFullPath() : ""; }

		public string GetIfc4EntityClass() { return control != null ? control.GetIfc4EntityClass() : ""; }

		public bool GetDiffuserBoxChecked() { return control != null && control.GetDiffuserBoxChecked(); }

		public PartsItem GetDiffuserBoxPartsItem() { return control != null ? control.GetDiffuserBoxPartsItem() : null; }

		public Point GetDiffuserBoxOffset() { return control != null ? control.GetDiffuserBoxOffset() : new Point(); }

		/// <summary>
		/// The setters do nothing without a control, so a value set before the list exists is not
		/// kept.
		/// </summary>
		public void SetPartsCodeAndPartsSubCodeDisabledForAirVolume(bool isDisabled) { if (control != null) control.SetPartsCodeAndPartsSubCodeDisabledForAirVolume(isDisabled); }

		public void SetSimulationDiffuser() { if (control != null) control.SetSimulationDiffuser(); }

		public void SetLibraryMsg() { if (control != null) control.SetLibraryMsg(); }

		public void OnReShow() { if (control != null) control.OnReShowCtrl(); }

		/// <summary>
		/// arg is left unchanged when there is no control.
		/// </summary>
		public void GetSpotPartsCreateArg(SpotPartsCreateArg arg) { if (control != null) control.GetSpotPartsCreateArg(arg); }

		/// <summary>
		/// False covers both "no control" and the control's own refusal; the caller cannot tell the
		/// two apart.
		/// </summary>
		public bool SetRebroScriptParameter(string paramID, string value) { return control != null && control.SetRebroScriptParameter(paramID, value); }

		public void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam) { if (control != null) control.SelectedConnectPoints(points, baseVector, ductParam); }

		/// <summary>
		/// The same false result for no control and for a selection the control did not take.
		/// </summary>
		public bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam) { return control != null && control.SelectedEntity(item, no, baseVector, normal, ductParam); }

		public bool GetRouteInfomationTextCreateData(Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg) { return control != null && control.GetRouteInfomationTextCreateData(viewport, entity, arg); }

		/// <summary>The parameters the parts tree gives a part other than the selected one.</summary>
		public SettingsProvider GetSpotPartsParametersOfSpecifiedPartsItem(PartsItem partsItem)
		{
			// Only the tree control can answer for a part other than the selected one. Any other
			// control falls back to the selected part's parameters (null with no control), so the
			// result may describe a different part than the one asked about.
			SpotPartsCtrlTree tree = control as SpotPartsCtrlTree;
			return tree != null ? tree.GetSpotPartsParametersOfSpecifiedPartsItem(partsItem) : GetSpotPartsParameters();
		}

		/// <summary>Writes the stem-linked properties of a design symbol back (design symbol lists only).</summary>
		public void UpdateStemLinkProperties()
		{
			// For every other kind of list this does nothing.
			DesignSymbolCtrl designSymbolCtrl = control as DesignSymbolCtrl;
			if (designSymbolCtrl != null)
				designSymbolCtrl.UpdateStemLinkProperties();
		}
	}
}
