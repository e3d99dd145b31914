/*
 * Declares the flags that pick which command sources a search covers, plus contracts between a
 * local settings dialog and its pages. Most interfaces here extend ILocalSettingsPanel, and the
 * extra getter each one adds mostly reappears by name and type on ILocalSettingsDialog, pairing a
 * dialog-wide accessor with the page-level one. Smaller contracts cover window restore, ribbon
 * item state, invalid-settings handling and a tab panel event handler.
 */
using System;
using System.Security;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ValleLia.Forms {
	/// <summary>
	/// Flag bits combine with |: ShortcutKey | ContextMenu is 0x0003, and All (0x0007) sets all
	/// three bits; the underlying type is short.
	/// </summary>
	[FlagsAttribute] public enum CommandSearchMode : short {
		/// <summary>
		/// None is zero, so HasFlag(None) is true for any value; test for it with == instead.
		/// </summary>
		None					= 0x0000, 
		ShortcutKey				= 0x0001, 
		ContextMenu				= 0x0002, 
		Library					= 0x0004, 
		All						= 0x0007, 
		/// <summary>
		/// Names the callers use: the shortcut key dialog (Command, ByKey) and the ribbon button
		/// dialog (OnlyButton).
		/// </summary>
		Command					= ShortcutKey,
		ByKey					= ShortcutKey,
		/// <summary>
		/// OnlyButton is 0x0007, the same value as All, so it selects every search source; with
		/// aliased values, which name ToString prints is not fixed.
		/// </summary>
		OnlyButton				= All,
	}
	public interface IDrawingExpressionPanel {
		void ImportDatabaseSettings( ValleLia.Tools.SettingsProvider data);
		/// <summary>
		/// drawingUpdateFlag is passed by ref, so an implementer can set it and the caller sees the
		/// new value after the call.
		/// </summary>
		void ExportDatabaseSettings( ValleLia.Tools.SettingsProvider data, ref bool drawingUpdateFlag);
	}
	public interface ILocalSettingDocumentProperty : ILocalSettingsPanel{
		ValleLia.Tools.CustomPropertySettings GetDocumentInfoProperties();
		ValleLia.Tools.CustomPropertySettings GetDrawingInfoProperties();
	}
	public interface ILocalSettingElectricBoardTypeSetting : ILocalSettingsPanel{
		ValleLia.Tools.ElectricBoardTypeSetting GetElectricBoardTypeSetting();
	}
	public interface ILocalSettingFilenameFormat : ILocalSettingsPanel{
		String[] GetFilenameFormatNames();
		}
	public interface ILocalSettingFireCompartmentPartsInfos : ILocalSettingsPanel{
		ValleLia.Tools.FireCompartmentPartsInfos GetFireCompartmentPartsInfos();
	}
	public interface ILocalSettingFireCompartmentTypes : ILocalSettingsPanel{
		ValleLia.Tools.FireCompartmentTypes GetFireCompartmentTypes();
	}
	public interface ILocalSettingFloorMaterialInfos : ILocalSettingsPanel{
		ValleLia.Tools.FloorMaterialInfos GetFloorMaterialInfos();
	}
	public interface ILocalSettingPdfAutoExport : ILocalSettingsPanel{
		String GetSelectedFilenameFormatName();
	}
	public interface ILocalSettingWallInfos : ILocalSettingsPanel{
		ValleLia.Tools.WallInfos GetWallInfos();
	}
	public interface ILocalSettingsArticleMarkSetting : ILocalSettingsPanel{
		ValleLia.Tools.ArticleMarkSetting GetArticleMarkSetting();
		void ReplaceConstructID( ValleLia.Tools.ConstructDivisionSetting oldsetting, ValleLia.Tools.ConstructDivisionSetting newsetting);
		}
	public interface ILocalSettingsConstructDivisionSetting : ILocalSettingsPanel {
		ValleLia.Tools.ConstructDivisionSetting GetConstructDivisionSetting();
	}
	public interface ILocalSettingsCustomPatternsPanel : ILocalSettingsPanel{
		ValleLia.Tools.CustomPatterns GetCustomPatterns();
		void SetCustomPatterns( ValleLia.Tools.CustomPatterns customPatterns);
	}
	public interface ILocalSettingsCustomPropertyPanel : ILocalSettingsPanel{
		Dictionary<String, List<String>> GetCustomPropertyNames();
	}
	public interface ILocalSettingsDialog {
		int CountDocuments{ get; }
		/// <summary>
		/// Returns a page by string key as a plain UserControl; page-specific members need a cast
		/// to one of the panel interfaces.
		/// </summary>
		UserControl GetPagePanel(String key);

		ValleLia.Tools.TextFormatSettings GetTextFormatSettings();
		ValleLia.Tools.MeasureStyleSettings GetMeasureStyleSettings();
		ValleLia.Tools.CustomPatterns GetCustomPatterns();
		ValleLia.Tools.PartsSubSetInfos GetPartsSubSetInfos();
		ValleLia.Tools.PartsSubSetOrder GetPartsSubSetOrder();
		ValleLia.Tools.PurposeInfos GetPurposeInfos();
		ValleLia.Tools.PurposeOrder GetPurposeOrder();
		ValleLia.Tools.LayerCreateItems GetLayerCreateItems();
		/// <summary>
		/// MarshalAs U1 makes the bool cross to native code as one byte instead of the default
		/// four-byte form.
		/// </summary>
		[ return: MarshalAsAttribute(UnmanagedType.U1)] bool UpdateLayerCreateItems( ValleLia.Tools.LayerCreateItems layerCreateItems);
		StringCollection GetRouteInfomationFormats(String formatType);
		/// <summary>
		/// Overload taking a flag, also marshaled as one byte; the parameterless overload follows.
		/// </summary>
		[ return: MarshalAsAttribute(UnmanagedType.U1)] bool EnterEditMode( [MarshalAs( UnmanagedType.U1)] bool updateOnlyIfIsNeed);
		[ return: MarshalAsAttribute(UnmanagedType.U1)] bool EnterEditMode();
		[ return: MarshalAsAttribute(UnmanagedType.U1)] bool UpdateSharingDocumentPages();
		ValleLia.Tools.LayoutInfos GetLayoutInfos();
		ValleLia.Tools.FrameInfos GetFrameInfos();
		[ return: MarshalAsAttribute(UnmanagedType.U1)] bool IsSharingMode();
		
		ValleLia.Tools.ConstructDivisionSetting GetConstructDivisionSetting();
		/// <summary>
		/// Takes a single setting, while ReplaceConstructID in ILocalSettingsArticleMarkSetting
		/// takes the old and new settings.
		/// </summary>
		void ReplaceConstructID( ValleLia.Tools.ConstructDivisionSetting setting);
		ValleLia.Tools.ElectricBoardTypeSetting GetElectricBoardTypeSetting();
		ValleLia.Tools.ArticleMarkSetting GetArticleMarkSetting();
		Dictionary<String, List<String>> GetCustomPropertyNames();
		ValleLia.Tools.FireCompartmentPartsInfos GetFireCompartmentPartsInfos();
		ValleLia.Tools.WallInfos GetWallInfos();
		ValleLia.Tools.FloorMaterialInfos GetFloorMaterialInfos();
		ValleLia.Tools.FireCompartmentTypes GetFireCompartmentTypes();
		String[] GetFilenameFormatNames();
		String GetSelectedFilenameFormatName();
		ValleLia.Tools.CustomPropertySettings GetDocumentInfoProperties();
		ValleLia.Tools.CustomPropertySettings GetDrawingInfoProperties();
	}
	public interface ILocalSettingsFloorHeightSetting : ILocalSettingsPanel {
		ValleLia.Tools.FloorHeightSetting GetFloorHeightSetting();
	}
	public interface ILocalSettingsLayerCreateItemsPanel : ILocalSettingsPanel{
		ValleLia.Tools.LayerCreateItems GetLayerCreateItems();
		/// <summary>
		/// Returns void, unlike the dialog's UpdateLayerCreateItems, which returns a bool.
		/// </summary>
		void UpdateLayerCreateItems( ValleLia.Tools.LayerCreateItems layerCreateItems);
	}
	public interface ILocalSettingsMeasureStylePanel : ILocalSettingsPanel{
		ValleLia.Tools.MeasureStyleSettings GetMeasureStyleSettings();
	}
	/// <summary>
	/// Base contract of the single-topic page interfaces in this file: it hands a page the settings
	/// data to import from and export into, the dialog itself through UpdatePanel, and action
	/// messages.
	/// </summary>
	public interface ILocalSettingsPanel {
		void ImportSettings( ValleLia.Application.LocalSettingsData data);
		void ExportSettings( ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status);
		void UpdatePanel( ILocalSettingsDialog dialog);
		void OnActionMessage( LocalSettingsPanelActionMessageArgs args);
	}
	public interface ILocalSettingsPanelInvalidSetting{
		/// <summary>
		/// Separate from ILocalSettingsPanel, so a page takes part in the validity check only by
		/// also implementing this interface.
		/// </summary>
		[ return: MarshalAsAttribute( UnmanagedType.U1)] bool IsInvalidSettings();
		void ExecuteErrorHandling();
	}
	public interface ILocalSettingsPartsSubSetInfosPanel : ILocalSettingsPanel{
		ValleLia.Tools.PartsSubSetInfos GetPartsSubSetInfos();
		ValleLia.Tools.PartsSubSetOrder GetPartsSubSetOrder();
		void SetPartsSubSetInfos( ValleLia.Tools.PartsSubSetInfos partsSubSetInfos);
	}
	public interface ILocalSettingsPurposeInfosPanel : ILocalSettingsPanel{
		ValleLia.Tools.PurposeInfos GetPurposeInfos();
		ValleLia.Tools.PurposeOrder GetPurposeOrder();
		void SetPurposeInfos( ValleLia.Tools.PurposeInfos purposeInfos);
	}
	public interface ILocalSettingsRouteInfomationFormatsPanel : ILocalSettingsPanel{
		StringCollection GetRouteInfomationFormats(String formatType);
	}
	public interface ILocalSettingsTextFormatPanel : ILocalSettingsPanel {
		ValleLia.Tools.TextFormatSettings GetTextFormatSettings();
	}
	public interface IRestoreWindow {
		void RestoreWindow();
		[ return: MarshalAsAttribute( UnmanagedType.U1)] bool NeedRestoreWindow();
	}
	public interface IRibbonItemPanel {
		void UpdateState( [MarshalAs( UnmanagedType.U1)] bool stateChanged);
	}
	/// <summary>
	/// Has the same four members as ILocalSettingsPanel but does not extend it, so an object of one
	/// type cannot be used as the other unless it implements both.
	/// </summary>
	public interface ISharingSettingsPanel {
		void ImportSettings( ValleLia.Application.LocalSettingsData data);
		void ExportSettings( ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status);
		void UpdatePanel( ILocalSettingsDialog dialog);
		void OnActionMessage( LocalSettingsPanelActionMessageArgs args);
	}
	public enum LocalSettingsPanelMessageAction {
		Non,
		AfterInitialize,
		/// <summary>
		/// Alias of AfterInitialize, so both equal 1; AfterReset then counts on as 2, AfterImport
		/// is 3 and PageArgs is 4. A switch cannot list both aliases as separate cases.
		/// </summary>
		LocalSettingsDialogLoaded = AfterInitialize,
		AfterReset,
		AfterImport,
		PageArgs, 
	}
	/// <summary>
	/// Standard sender-plus-arguments shape, so any method taking (object, TabPanelEventArgs) and
	/// returning void can subscribe.
	/// </summary>
	public delegate void TabPanelEventHandler( Object sender, TabPanelEventArgs e);
}
