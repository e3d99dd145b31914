/*
 * Moves frames and whole layouts between the drawing and dialogs or files, and adds new layouts to
 * the drawing's tab order. LoadFrame shows the frame dialog and then takes one of two paths. It
 * either stores an external frame reference, or it copies the chosen frame entities into each
 * chosen layout through the list-based LoadFrame, after DeleteFrame clears the target layer.
 * SaveLayout gathers a layout's viewports, layers, entities and shared groups for the save dialog.
 * LoadLayout rebuilds the same four parts under a new Layout with remapped layer IDs, taking them
 * from the dialog or from a file read through LayoutFileBinder. CreateLayout makes either such a
 * loaded layout or an empty one with a viewport, then InsertLayoutOrder and SelectLayout place it
 * in the tab order and show it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;


using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

using Layout = ValleLia.Entities.Drawing.Layout;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Layer = ValleLia.Entities.Drawing.Layer;
using Group = ValleLia.Entities.Drawing.Group;
using Point = ValleLia.Math.Point;
using View = ValleLia.Math.View;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

#pragma warning disable CS1591
namespace ValleLia.Commands
{
	/// <summary>
	/// 図面用のコマンドの基本クラスである。
	/// </summary>
	public abstract partial class Command
	{
		/// <summary>
		/// 図面の図枠を読み込みます。
		/// </summary>
		/// <param name="layoutID">現在見えているレイアウトの識別子</param>
		/// <returns>図枠を読み込んだ場合は<c>true</c>、読み込まなかった場合は<c>false</c>を返します。</returns>
		public bool LoadFrame( uint layoutID)
		{
			// The dialog is given a clone of the drawing's external frame setting. The drawing's
			// own setting is written back only through the SetFrameExternalReferenceSetting calls
			// further down.
			LoadFrameDialog dialog = new LoadFrameDialog();
			FrameExternalReferenceSetting v = this.database.FrameExternalReferenceSetting;
			dialog.FrameExternalReferenceSetting = v.Clone();
			Database d = this.database.FrameExternalReferenceDatabase;
			dialog.FrameExternalReferenceDatabase = d;
			dialog.Document = this.document;
			string filename;
			// Relative frame paths are based on the cloud storage path when the document is a
			// cloud storage file, otherwise on its local file name. MakeBasePath derives the base
			// from whichever is chosen.
			if (this.DocumentIsCloudStorageFile)
			filename = this.DocumentCloudStoragePath;
			else
			filename = this.DocumentFileName;
			dialog.DocumentBasePath = StringConvert.MakeBasePath( filename );
			dialog.DocumentCloudStorageService = this.DocumentCloudStorageService;

			// Layouts are offered in tab order. An ID in the order list with no matching layout is
			// skipped, and only the layout currently shown (layoutID) is passed as selected.
			uint[] layoutOrder = ( this.database.LayoutOrder );
			for ( int i = 0; i < layoutOrder.Length; i++ ) {
				uint id = layoutOrder[i];
				Layouts layouts = ( this.database.Layouts );
				ValleLia.Drawing.Layout a = layouts[id];
				if ( a != null ) {
					bool selected = ( id == layoutID ) ? true : false;
					dialog.AddLayout( a, false, selected );
				}
			}
			// If the dialog cannot initialise, nothing has been changed and false is returned
			// without showing it.
			if ( !dialog.Initialize() )
				return false;

			dialog.SetEntities( this.database.Entities.Values );
			Colors colors = ( this.database.Colors );
			dialog.Colors = colors;

			LayerComparer comparer = GetLayerComparer( this.database, 0 );
			dialog.Comparer = comparer;

			Layers layers = ( this.database.Layers );
			dialog.SetLayer( layers );

			Layers layers2 = ( this.database.Layers );
			// The layer named "図枠" is preselected. When it is missing, whatever FindLayer returns
			// is set, and layerID below may stay 0.
			dialog.Layer = layers2.FindLayer( "図枠" );

			if ( Application.ModalDialog.Show( dialog, "LoadFrameDialog.Size" ) != DialogResult.OK )
				return false;

			// Stays 0 when no layer is chosen. The same value picks the old frame entities in
			// DeleteFrame and is the default layer for copied entities.
			uint layerID = 0;
			if ( dialog.Layer != null )
				layerID = dialog.Layer.ID;

			// Reference mode copies no entities. It may first remove the current frame on each
			// chosen layout, then stores the dialog's setting with its reload flag and returns
			// true.
			if ( dialog.ReferenceFile ) {
				if ( dialog.IsDeleteLayerEntity ) {
					foreach ( uint layoutID2 in dialog.GetLoadLayoutIDs() ) {
						this.DeleteFrame( layoutID2, layerID );
					}
				}
				bool reload = dialog.Reload;
				FrameExternalReferenceSetting setting = dialog.FrameExternalReferenceSetting;
				this.database.SetFrameExternalReferenceSetting( setting, reload );
				return true;
			}

			// Copy mode: each chosen layout that still references an external frame has that
			// reference set to null. The setting is written back once, without reload, and only if
			// something was cleared.
			bool referenceCleared = false;
			foreach ( uint layoutID3 in dialog.GetLoadLayoutIDs() ) {
				if ( dialog.FrameExternalReferenceSetting.IsReference( layoutID3 ) ) {
					dialog.FrameExternalReferenceSetting.SetReferenceLayout( layoutID3, null );
					referenceCleared = true;
				}
			}
			if ( referenceCleared ) {
				FrameExternalReferenceSetting setting2 = dialog.FrameExternalReferenceSetting;
				this.database.SetFrameExternalReferenceSetting( setting2, false );
			}
			// The list overload runs DeleteFrame on every chosen layout and copies the frame
			// entities into each. It returns true when no layout is chosen.
			return this.LoadFrame( dialog.GetLoadLayoutIDs(), dialog.FrameEntities, dialog.GetTextInfos(), layerID );
		}

		/// <summary>
		/// レイアウトに含まれる図枠の要素を削除します。
		/// </summary>
		/// <param name="layoutID">レイアウトの識別子</param>
		/// <param name="layerID">レイヤの識別子</param>
		public void DeleteFrame( uint layoutID, uint layerID )
		{
			CommonEntity commonEntity;

			// Only CommonEntity items on both the given layout and the given layer are gathered.
			// With layerID 0, only entities whose LayerID is 0 are deleted.
			DbEntities entities = new DbEntities();
			foreach ( DbEntity entity in this.database.Entities ) {
				commonEntity = (entity as CommonEntity);
				if ( commonEntity != null && commonEntity.LayoutID == layoutID && commonEntity.LayerID == layerID ) {
					entities.Add( entity );
				}
			}
			DbEntities addEntities = new DbEntities();
			// addEntities is passed because DeleteEntities takes it by ref; its contents are not
			// used here.
			this.DeleteEntities( entities, DeleteMode.AllSelection, false, ref addEntities );
		}

		/// <summary>
		/// 現在見えているレイアウトのレイアウトデータをファイルに保存します。
		/// </summary>
		/// <param name="id">レイアウトの識別子</param>
		/// <returns>保存を行った場合は<c>true</c>、それ以外の場合は<c>false</c>を返します。</returns>
		public bool SaveLayout( uint id )
		{
			// Returns false without showing a dialog when id names no layout.
			Layouts layouts = ( this.database.Layouts );
			ValleLia.Drawing.Layout layout = layouts[id];
			if ( layout == null )
				return false;
			LayoutInfo layoutInfo = new LayoutInfo();
			layoutInfo.Name = layout.Name;
			layoutInfo.Size = layout.Size;

			DbEntities viewportEntities = new DbEntities();
			// Viewports are walked from the end of ViewportList, so the names come out in reverse.
			// For viewports A then B, where B depends on the layout, ViewportNames becomes
			// "(レイアウト名と同じ) , A".
			for ( int i = ( layout.ViewportList.Count - 1 ) ; i >= 0; --i ) {
				uint viewportID = layout.ViewportList[i].ID;
				Viewport viewport = this.database.FindEntity( viewportID ) as Viewport;
				if ( viewport != null ) {
					// UpdateOffset runs before the viewport is collected, and LoadLayout later
					// copies this viewport's Offset.
					viewport.UpdateOffset();
					viewportEntities.Add( viewport );
					string vName = viewport.Name;
					if ( viewport.DependOnLayout )
						vName = "(レイアウト名と同じ)";
					if ( string.IsNullOrEmpty(layoutInfo.ViewportNames) )
						layoutInfo.ViewportNames = vName;
					else
						layoutInfo.ViewportNames = layoutInfo.ViewportNames + " , " + vName;
				}
			}
			// Every CommonEntity on the layout is collected. Its layer is added once, checked by
			// ID against those already gathered, and a layer ID that finds no Layer entity is
			// skipped.
			DbEntities layerEntities = new DbEntities();
			DbEntities entities = new DbEntities();
			UInt32Counter groupIDCounter = new UInt32Counter();
			foreach ( DbEntity entity in this.database.Entities ) {
				CommonEntity ce = (entity as CommonEntity);
				if ( ce != null && ce.LayoutID == id ) {
					entities.Add( entity );

					if ( ce.GroupID != 0 )
						groupIDCounter.Increment( ce.GroupID );

					if ( !layerEntities.Contains( ce.LayerID ) ) {
						uint layerID = ce.LayerID;
						Layer layer = this.database.FindEntity( layerID ) as Layer;
						if ( layer != null )
							layerEntities.Add( layer );
					}
				}
			}
			// A group joins the saved set only when more than one of its members lies on this
			// layout. Two members of group 5 add it; a lone member of group 6 does not.
			foreach ( uint gid in groupIDCounter.Keys ) {
				if ( groupIDCounter.GetCount( gid ) > 1 ) {
					Group group = (this.database.FindEntity( gid ) as Group);
					if ( group != null )
						entities.Add( group );
				}
			}
			// This method writes no file itself; everything is handed to the dialog. CreateImage
			// runs before LoadLayout, and false is returned when LoadLayout fails or the user does
			// not confirm with OK.
			SaveLayoutDialog dialog = new SaveLayoutDialog( this );
			dialog.LayoutName = layoutInfo.Name;
			dialog.PaperText = ValleLia.Drawing.Layout.SizeToPaperFullName( layoutInfo.Size );
			dialog.ViewText = layoutInfo.ViewportNames;
			dialog.Layout = layout;
			dialog.LayoutInfo = layoutInfo;
			dialog.LayoutViewportEntities = viewportEntities;
			dialog.LayoutLayerEntities = layerEntities;
			dialog.LayoutEntities = entities;
			dialog.CreateImage();
			if(!dialog.LoadLayout())
				return false;
			if ( Application.ModalDialog.Show( dialog ) != DialogResult.OK )
				return false;
			return true;
		}

		/// <summary>
		/// レイアウトデータを読み込みます。
		/// </summary>
		/// <param name="name">読み込んだレイアウトの名前</param>
		/// <param name="info">読み込んだレイアウトの情報</param>
		/// <param name="viewportEntities">読み込んだビューポートの一覧</param>
		/// <param name="layerEntities">読み込んだレイヤの一覧</param>
		/// <param name="entities">読み込んだ図形の一覧</param>
		/// <param name="frameLoad">図形を読み込む場合は、<c>true</c>。</param>
		/// <param name="viewportPrintSetting">ビューポートの印刷設定情報</param>
		/// <returns>読み込んだレイアウト</returns>
		public Layout LoadLayout( string name, LayoutInfo info, DbEntities viewportEntities, DbEntities layerEntities, DbEntities entities, bool frameLoad, SettingsProvider viewportPrintSetting )
		{
			// The new layout starts with the database's layer, external layer and external group
			// masks. Each copied viewport below takes these masks from the layout, not from the
			// saved data.
			Layout layout = (Layout)this.database.CreateEntity( typeof( Layout ) );
			layout.Name = name;
			layout.PaperSize = info.Size;
			layout.LayerMask = this.database.LayerMask;
			layout.ExternalLayerMask = this.database.ExternalLayerMask;
			layout.ExternalGroupMask = this.database.ExternalGroupMask;

			Layouts layouts = ( this.database.Layouts );
			// layout2 is the drawing-side layout for the new ID. Its viewport list supplies the
			// sort number, so each copied viewport gets one more than the highest number present
			// when it is created.
			ValleLia.Drawing.Layout layout2 = layouts[layout.ID];
			foreach ( DbEntity entity in viewportEntities.Values ) {
				Viewport viewport = (Viewport)entity;
				Viewport viewport2 = (Viewport)this.database.CreateEntity( typeof( Viewport ) );
				viewport2.LayoutID = layout.ID;
				// A viewport that depends on the layout is stored with an empty name, the same
				// form CreateLayout uses.
				if ( viewport.DependOnLayout )
					viewport2.Name = "";
				else
					viewport2.Name = viewport.Name;

				viewport2.Scale = viewport.Scale;
				View view = viewport.View;
				viewport2.View = view;
				RectangleF range = viewport.Range;
				viewport2.Range = range;
				Point offset = viewport.Offset;
				viewport2.Offset = offset;
				viewport2.SortNo = layout2.ViewportList.GetMaximumSortNo() + 1;
				viewport2.NonBackground = viewport.NonBackground;
				viewport2.EnabledGrid = viewport.EnabledGrid;
				viewport2.GridPitchPaperMode = viewport.GridPitchPaperMode;
				viewport2.GridPitch = viewport.GridPitch;
				Point gridOrigin = viewport.GridOrigin;
				viewport2.GridOrigin = gridOrigin;
				viewport2.EnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
				viewport2.EnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
				viewport2.ReferenceViewportNames = viewport.ReferenceViewportNames;
				viewport2.LayerMask = layout.LayerMask;
				viewport2.ExternalLayerMask = layout.ExternalLayerMask;
				viewport2.ExternalGroupMask = layout.ExternalGroupMask;

				// A print-settings provider, when given, replaces the saved print, frame pen and
				// name-label values. Without one, those values are copied one by one.
				if ( viewportPrintSetting != null ) {
					viewport2.ImportPrintSetting( viewportPrintSetting );

				}
				else {
					viewport2.EnablePrint = viewport.EnablePrint;
					viewport2.FramePenColor = viewport.FramePenColor;
					viewport2.FramePenWidth = viewport.FramePenWidth;
					viewport2.FramePenPattern = viewport.FramePenPattern;
					viewport2.EnableViewportNamePrint = viewport.EnableViewportNamePrint;
					viewport2.ViewportNamePrint = viewport.ViewportNamePrint;
					viewport2.ViewportNamePosition = viewport.ViewportNamePosition;
					viewport2.ViewportNameColor = viewport.ViewportNameColor;
					viewport2.ViewportNameFontName = viewport.ViewportNameFontName;
					viewport2.ViewportNameSize = viewport.ViewportNameSize;
					viewport2.ViewportNameFontRatio = viewport.ViewportNameFontRatio;
					viewport2.ViewportNameBold = viewport.ViewportNameBold;
					viewport2.ViewportNameItalic = viewport.ViewportNameItalic;
					viewport2.ViewportNameDecoration = viewport.ViewportNameDecoration;
					viewport2.ViewportNameMargin = viewport.ViewportNameMargin;
				}
				viewport2.HollowRangeList = viewport.HollowRangeList;
				viewport2.SetAutoHiddenLineFromSettings();
			}
			// Each saved layer is matched to a layer of this drawing through GetLayerID, by name
			// and pen colour, width and pattern. A name starting with a backslash is split first,
			// so "\A\B" looks up "B" and gives the found layer group "A" if it has no group yet.
			ReplacedInformation replacedInformation = new ReplacedInformation();
			string @default = null;
			string group = null;
			foreach ( DbEntity entity2 in layerEntities.Values ) {
				Layer layer = (Layer)entity2;
				bool nameRevised = this.ReviceNoFolderLayerName( layer, ref @default, ref group );
				short penPattern = layer.PenPattern;
				short penWidth = layer.PenWidth;
				short penColor = layer.PenColor;
				string text = @default;
				uint id2 = this.GetLayerID( text, "", penColor, penWidth, penPattern );
				if ( nameRevised ) {
					Layer layer2 = (Layer)this.database.FindEntity( id2 );
					if ( string.IsNullOrEmpty( layer2.GroupName ) )
						layer2.GroupName = group;
				}
				// Maps the old layer ID to the matched ID, so CreateEntities puts the copied
				// entities on the matched layers.
				replacedInformation.SetNewID( layer.ID, id2 );
			}
			// Layer, group and layout references of the copies are rewritten, and private viewport
			// references are not. The new layout is the default layout, and document settings
			// point to this drawing's settings entity.
			replacedInformation.ReplaceLayer = true;
			replacedInformation.ReplaceGroup = true;
			replacedInformation.ReplaceLayout = true;
			replacedInformation.ReplacePrivateViewport = false;
			replacedInformation.DefaultLayout = layout.ID;
			replacedInformation.ReplaceDocumentSettings = true;
			replacedInformation.DefaultDocumentSettings = this.GetDocumentSettingsEntity().ID;
			// Entities are copied only when frameLoad is true. The layout, its viewports and the
			// layer matching are made either way.
			if ( frameLoad )
				this.database.CreateEntities( entities, replacedInformation );

			uint referenceLayoutID = layout.ID;
			// The new layout's external frame reference is set to null, as CreateLayout does for
			// empty layouts.
			this.database.SetFrameExternalReferenceLayout( referenceLayoutID, null );
			return layout;
		}

		/// <summary>
		/// Lets a layout file create only the types that a saved layout is made of: the layout
		/// information and the entities with their members from the program's drawing assemblies,
		/// and the system values, collections and comparers that these hold. Any other type throws.
		/// </summary>
		internal sealed class LayoutFileBinder : SerializationBinder
		{
			/// <summary>
			/// Any type whose assembly simple name is in this list is accepted, whatever its
			/// namespace.
			/// </summary>
			private static readonly string[] assemblies = { "ValleLia.Databases", "ValleLia.Drawing", "ValleLia.Entities", "ValleLia.Entities.Architecture", "ValleLia.Entities.Drawing", "ValleLia.Entities.Facility", "ValleLia.Entities.General", "ValleLia.Math", "ValleLia.Primitives", "ValleLia.Tools" };
			/// <summary>
			/// Full names of the system types a layout file may hold. Generic types appear by
			/// definition name with the arity suffix, and nested types with a plus sign.
			/// </summary>
			private static readonly string[] systemTypes = {
				"System.String", "System.DateTime", "System.Nullable`1", "System.Tuple`2",
				"System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
				"System.Collections.Generic.HashSet`1", "System.Collections.Generic.SortedList`2", "System.Collections.Generic.SortedList`2+KeyList", "System.Collections.Generic.SortedList`2+ValueList",
				"System.Collections.ObjectModel.ReadOnlyCollection`1", "System.Collections.Generic.IList`1", "System.Collections.Generic.IEqualityComparer`1", "System.Collections.Generic.IComparer`1",
				"System.Collections.Generic.GenericEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1", "System.Collections.Generic.NullableEqualityComparer`1",
				"System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.SByteEnumEqualityComparer`1", "System.Collections.Generic.ShortEnumEqualityComparer`1", "System.Collections.Generic.LongEnumEqualityComparer`1",
				"System.Collections.Generic.InternalStringComparer", "System.Collections.Generic.GenericComparer`1", "System.Collections.Generic.ObjectComparer`1", "System.Collections.Generic.NullableComparer`1",
				"System.Drawing.Color", "System.Drawing.PointF", "System.Drawing.RectangleF", "System.Drawing.SizeF", "System.Drawing.Image", "System.Drawing.Bitmap" };

			public override Type BindToType( string assemblyName, string typeName )
			{
				// A type name that does not resolve, or that IsAllowed rejects, raises
				// SerializationException. The file-reading LoadLayout catches it and returns null.
				Type type = Type.GetType( typeName + ", " + assemblyName, false );
				if ( type == null || !IsAllowed( type ) )
					throw new SerializationException( typeName );
				return type;
			}

			private static bool IsAllowed( Type type )
			{
				// Arrays are judged by their element type, recursively, so a jagged array of Point
				// passes only if Point does.
				if ( type.IsArray )
					return IsAllowed( type.GetElementType() );
				// Every type argument of a constructed generic must pass, and then its definition
				// is checked. List<PointF> passes because List`1 and System.Drawing.PointF are
				// listed. Dictionary<string, Type> fails because System.Type is neither primitive
				// nor listed.
				if ( type.IsGenericType ) {
					foreach ( Type argument in type.GetGenericArguments() ) {
						if ( !IsAllowed( argument ) )
							return false;
					}
					type = type.GetGenericTypeDefinition();
				}
				if ( Array.IndexOf( assemblies, type.Assembly.GetName().Name ) >= 0 )
					return true;
				// Types outside the listed assemblies must come from the core library or from the
				// assemblies holding Uri, HashSet<T> or Color. There they pass only as a primitive
				// other than IntPtr and UIntPtr, or by exact full name in systemTypes.
				if ( type.Assembly != typeof( object ).Assembly && type.Assembly != typeof( Uri ).Assembly && type.Assembly != typeof( HashSet<> ).Assembly && type.Assembly != typeof( Color ).Assembly )
					return false;
				return ( type.IsPrimitive && type != typeof( IntPtr ) && type != typeof( UIntPtr ) ) || Array.IndexOf( systemTypes, type.FullName ) >= 0;
			}
		}

		/// <summary>
		/// レイアウトデータを読み込みます。
		/// </summary>
		/// <param name="name">読み込んだレイアウトの名前</param>
		/// <param name="filename">読み込んだファイルの名前</param>
		/// <returns>読み込んだレイアウト</returns>
		public Layout LoadLayout( string name, string filename, bool frameLoad, SettingsProvider viewportPrintSetting )
		{
			LayoutInfo layoutInfo = null;
			DbEntities viewportEntities = null;
			DbEntities layerEntities = null;
			DbEntities entities = null;
			// The file holds four serialized objects, read in a fixed order: layout information,
			// viewports, layers, entities. A missing file, a rejected type and a wrong cast all
			// land in the catch and give null.
			try {
				FileStream fs = new FileStream( filename, FileMode.Open, FileAccess.Read );
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new LayoutFileBinder();
				layoutInfo = (LayoutInfo)bf.Deserialize( fs );
				viewportEntities = (DbEntities)bf.Deserialize( fs );
				layerEntities = (DbEntities)bf.Deserialize( fs );
				entities = (DbEntities)bf.Deserialize( fs );
				fs.Close();
			}
			catch ( Exception ) {
				return null;
			}
			// Null is also returned when any of the three entity lists comes back null.
			if ( viewportEntities != null && layerEntities != null && entities != null ) {
				return this.LoadLayout( name, layoutInfo, viewportEntities, layerEntities, entities, frameLoad, viewportPrintSetting );
			}
			return null;
		}

		/// <summary>
		/// レイアウトデータを読み込みます。
		/// </summary>
		/// <param name="name">読み込んだレイアウトの名前</param>
		/// <param name="filename">読み込んだファイルの名前</param>
		/// <returns>読み込んだレイアウト</returns>
		public Layout LoadLayout( string name, string filename )
		{
			// Copies the entities and keeps the viewports' saved print settings.
			return this.LoadLayout( name, filename, true, null );
		}

		/// <summary>
		/// レイアウトデータを読み込みます（ビューポートの印刷設定なし）。
		/// </summary>
		public Layout LoadLayout( string name, LayoutInfo info, DbEntities viewportEntities, DbEntities layerEntities, DbEntities entities, bool frameLoad )
		{
			// Passes no print-settings provider, so the saved viewport print settings are copied.
			return this.LoadLayout( name, info, viewportEntities, layerEntities, entities, frameLoad, null );
		}

		/// <summary>
		/// レイアウトデータを読み込みます（ビューポートの印刷設定なし）。
		/// </summary>
		public Layout LoadLayout( string name, string filename, bool frameLoad )
		{
			return this.LoadLayout( name, filename, frameLoad, null );
		}

		#region 図面オブジェクトを変更するメソッド

		/// <summary>
		/// レイアウトを新規に作成します。
		/// </summary>
		/// <remarks>
		/// 新規レイアウト作成ダイアログを表示し、OKボタンがクリックされた場合、レイアウトを作成します。
		/// </remarks>
		public void CreateLayout( CreateLayoutArgs e )
		{
			// Pending entity updates are discarded before the dialog opens, and the backup name
			// for this operation is set.
			this.CancelUpdateEntities();
			this.database.ResetBackupName( "レイアウトの新規作成" );
			CreateLayoutDialog dialog = new CreateLayoutDialog( this );
			string[] layoutGroupOrder = ( this.database.LayoutGroupOrder );
			Layouts layouts = ( this.database.Layouts );
			// If the dialog cannot initialise, the method returns with nothing created.
			if ( !dialog.Initialize( layouts, layoutGroupOrder ) ) {
				return;
			}
			else {
				dialog.TabGroup = e.TabGroup;
				DialogResult result = DialogResult.None;
				// While a script runs, no dialog is shown and result stays None. The script path
				// still creates a layout, always an empty one with a viewport.
				if ( !Application.Script.Start ) {
					result = Application.ModalDialog.Show( dialog );
				}
				if ( !Application.Script.Start && result != DialogResult.OK ) {
					this.CancelUpdateEntities();
				}
				else {
					SettingsProvider viewportPrintSetting = null;
					// Print settings are read from the drawing's ".Common" entry only when the
					// dialog asks for it. They are then applied to loaded or newly made viewports.
					if ( dialog.ViewportByPrint ) {
						viewportPrintSetting = this.LoadPrintSettingFromDrawing( ".Common" );
					}
					uint layoutID = 0;
					// Outside scripts, a template chosen in the dialog is rebuilt through
					// LoadLayout together with its entities. A null result cancels all pending
					// updates.
					if ( !Application.Script.Start && !dialog.IsEmptyLayout ) {
						Layout layout2 = this.LoadLayout(
							dialog.LayoutName, dialog.LayoutInfo, dialog.LayoutViewportEntities,
							dialog.LayoutLayerEntities, dialog.LayoutEntities,
							true, viewportPrintSetting );
						if ( layout2 == null ) {
							this.CancelUpdateEntities();
							return;
						}
						layout2.PrintMark = dialog.PrintMark;
						layout2.TabColor = dialog.TabColor;
						layout2.TabGroup = dialog.TabGroup;
						// InitializeLayerMaskFromDatabase runs after the tab properties are set,
						// in both branches.
						layout2.InitializeLayerMaskFromDatabase();
						layoutID = layout2.ID;
					}
					else {
						Layout layout2 = (Layout)this.database.CreateEntity( typeof( Layout ) );
						layout2.Name = dialog.LayoutName;
						SizeF paperSize = dialog.PaperSize;
						layout2.PaperSize = paperSize;
						layout2.PrintMark = dialog.PrintMark;
						layout2.TabColor = dialog.TabColor;
						layout2.TabGroup = dialog.TabGroup;
						layout2.LayerMask = this.database.LayerMask;
						layout2.ExternalLayerMask = this.database.ExternalLayerMask;
						layout2.ExternalGroupMask = this.database.ExternalGroupMask;
						layout2.InitializeLayerMaskFromDatabase();
						layoutID = layout2.ID;
						// A viewport is made when a script runs or the dialog asks for one, and it
						// covers the whole sheet. With PaperWidth 420 and PaperHeight 297, its
						// Range is (0, 0, 420, 297).
						if ( Application.Script.Start || dialog.PlaneViewportEnabled ) {
							Viewport viewport = (Viewport)this.database.CreateEntity( typeof( Viewport ) );
							viewport.LayoutID = layout2.ID;
							RectangleF range = new RectangleF( 0f, 0f, layout2.PaperWidth, layout2.PaperHeight );
							viewport.Range = range;
							if ( dialog.DependOnLayout )
								viewport.Name = "";
							else
								viewport.Name = dialog.PlaneViewportName;
							double scale = dialog.PlaneViewportScale;
							View view = new View( 0.0, 0.0, 0.0 );
							Point center = Point.Empty;
							// In a script, scale, view and centre come from the current viewport
							// when there is one. Otherwise the dialog's scale, a zero view and an
							// empty centre remain.
							if ( Application.Script.Start ) {
								ValleLia.Drawing.Viewport curVp = this.database.CurrentViewport;
								if ( curVp != null ) {
									scale = curVp.Scale;
									view = curVp.View;
									center = curVp.Center;
								}
							}
							viewport.Scale = scale;
							viewport.View = view;
							viewport.Center = center;
							// Sort number 1, since this is the new layout's only viewport.
							viewport.SortNo = 1;
							viewport.GridPitch = 1000;  // グリッドの間隔
							viewport.SetAutoHiddenLineFromSettings();
							if ( viewportPrintSetting != null )
								viewport.ImportPrintSetting( viewportPrintSetting );
						}
						uint referenceLayoutID = layout2.ID;
						this.database.SetFrameExternalReferenceLayout( referenceLayoutID, null );
					}
					// The ID enters the tab order before FlushUpdateEntities, so the order change
					// is flushed with the layout. The layout is selected only after the flush.
					if ( layoutID != 0 ) {
						this.InsertLayoutOrder( e.InsertID, layoutID );
						this.FlushUpdateEntities( false );

						this.SelectLayout( layoutID );
					}
					else {
						this.CancelUpdateEntities();
					}
				}
			}
		}

		/// <summary>
		/// 図面上のレイアウトの順番リストに識別子を追加します。
		/// </summary>
		/// <param name="posID">レイアウトの識別子</param>
		/// <param name="addID">追加するレイアウトの識別子</param>
		public void InsertLayoutOrder( uint posID, uint addID )
		{
			Type type = typeof( LayoutOrder );
			// The order entity is created on first use.
			LayoutOrder layoutOrder = (LayoutOrder)this.database.FindEntity( type );
			if ( layoutOrder == null ) {
				Type type2 = typeof( LayoutOrder );
				layoutOrder = (LayoutOrder)this.database.CreateEntity( type2 );
			}
			int orderLength;
			// The new array is one longer than the current order, or has length 1 when there is no
			// order yet.
			if ( layoutOrder.Order == null )
				orderLength = 1;
			else
				orderLength = layoutOrder.Order.Length + 1;

			uint[] array = new uint[orderLength];
			bool inserted = false;
			// addID goes just before the first occurrence of posID: [10,20,30] with posID 20 and
			// addID 40 becomes [10,40,20,30]. When posID is absent, or there was no order, addID
			// goes last: [10,20,30,40].
			if ( orderLength > 1 ) {
				int j = 0;
				for ( int i = 0; i < layoutOrder.Order.Length; i++ ) {
					if ( layoutOrder.Order[i] == posID && !inserted ) {
						inserted = true;
						array[j] = addID;
						j++;
					}
					array[j] = layoutOrder.Order[i];
					j++;
				}
			}

			if ( !inserted )
				array[orderLength - 1] = addID;
			layoutOrder.Order = array;
			Layouts layouts = ( this.database.Layouts );
			ValleLia.Drawing.Layout layout = layouts[addID];
			// A tab group of the new layout that is not yet in GroupOrder is appended at its end.
			// A null GroupOrder stays null.
			if ( layout != null && !string.IsNullOrEmpty( layout.TabGroup ) ) {
				string[] groupOrder = layoutOrder.GroupOrder;
				if ( groupOrder != null ) {
					bool found = false;
					for ( int k = 0; k < groupOrder.Length; k++ ) {
						if ( groupOrder[k] == layout.TabGroup ) {
							found = true;
							break;
						}
					}
					if ( !found ) {
						int groupCount = groupOrder.Length;
						string[] newGroupOrder = new string[groupCount + 1];
						for ( int l = 0; l < groupCount; l++ ) {
							newGroupOrder[l] = groupOrder[l];
						}
						newGroupOrder[newGroupOrder.Length - 1] = layout.TabGroup;
						layoutOrder.GroupOrder = newGroupOrder;
					}
				}
			}
			layoutOrder.Sort( false );
		}

		/// <summary>
		/// 図面上で指定されたレイアウトを見えるようにします。
		/// </summary>
		/// <param name="layoutID">レイアウトの識別子</param>
		protected void SelectLayout( uint layoutID )
		{
			// The document receives a command string such as "Child.SelectLayout|12" for layout
			// 12.
			string text = "Child.SelectLayout|";
			this.document.OnCommand( text + layoutID.ToString() );
		}
		#endregion

		/// <summary>
		/// 図面に追加できる新規のレイアウトの名前を求めます。
		/// </summary>
		/// <returns>レイアウトの名前</returns>
		protected string NewLayoutName()
		{
			// The database chooses the name; this method adds no rule of its own.
			return this.database.NewLayoutName();
		}

		/// <summary>
		/// 指定されたレイアウトからコピーしたレイアウトの名前を求めます。
		/// </summary>
		/// <param name="layoutName">コピー元レイアウトの名前</param>
		/// <returns>レイアウトの名前</returns>
		protected string CopyLayoutName( string layoutName )
		{
			return this.database.CopyLayoutName( layoutName );
		}
	}
}
#pragma warning restore CS1591
