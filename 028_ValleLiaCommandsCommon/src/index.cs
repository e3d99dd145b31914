/*
 * Finds entities that belong only to viewports no longer in use, reports them, and removes them
 * either directly or after asking the user in a Yes/No/Cancel dialog. A second command removes a
 * named point from the marker-shaped entities that are selected. Before and after that point is
 * removed, it records and then moves or drops the article marks on wire entities so they stay on
 * the reshaped wire. Both commands follow the same order: OnInitialize filters the input, OnStart
 * does the work, flushes updates and calls CommandEnd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.Facility;

using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Label = ValleLia.Forms.Controls.Label;
using Button = System.Windows.Forms.Button;
using Message = ValleLia.Application.Message;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// As a command it deletes matches without asking. The static CheckNotUsed deletes nothing; it
	/// only reports and returns the user's choice to its caller.
	/// </summary>
	public class DeleteNotUsed : Command
	{
		/// <summary>
		/// Defaults to the command name and is replaced by the second argument when at least two
		/// arguments are given.
		/// </summary>
		private string title;
		public DeleteNotUsed()
		{

		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The selection is cleared because the work is driven by a database search, not by
			// what the user picked.
			selectEntity.Clear();
			title = this.Name;
		if ( args.Length >= 2)
		{
			title = args[ 1];
		}
		return true;
		}

		public override void OnStart()
		{
			DbEntities entities;
			entities = this.FindEntities( new FindEntitiesByPrivateViewport( this.Viewports.GetViewportNames(), false, true, false, true));
		// With no matches nothing is deleted or flushed, but CommandEnd still runs so the command
		// always finishes.
		if ( entities.Count > 0)
		{
			this.DeleteEntities( entities);
			this.FlushUpdateEntities();
		}
		this.CommandEnd();
		return;
		}

		/// <summary>
		/// Returns None without any message or dialog when the search finds nothing. Otherwise it
		/// logs a per-view summary and shows the dialog. Yes and No map directly, and any other
		/// result, such as the cancel button or Escape, becomes Cancel. A temporary DeleteNotUsed
		/// is created only to reach the private message builders.
		/// </summary>
		public static DeleteNotUsed.DialogSelect CheckNotUsed(Database database)
		{
			DbEntities entities;
			entities = database.FindEntities( new FindEntitiesByPrivateViewport( database.Viewports.GetViewportNames(), false, true, false, true));
		if ( entities.Count != 0)
		{
			DeleteNotUsed command;
			command = new DeleteNotUsed();
			Message.Information(command.CreateInfoMessage(entities), true);
			NoUsedEntityDeleteDialog dialog;
			dialog = new NoUsedEntityDeleteDialog();
			dialog.Setup( "未使用要素の削除", string.Format( "使用されていないビュー専用の要素が {0}個存在します。", entities.Count), "これらの要素を削除して保存しますか？", command.CreateDialogInfoMessage(entities));
			DialogResult result;
			result = ModalDialog.Show( dialog);
		if ( result == DialogResult.Yes)
		{
			return DeleteNotUsed.DialogSelect.Yes;
		}
		else
		{
		if ( result == DialogResult.No)
		{
			return DeleteNotUsed.DialogSelect.No;
		}
		}
		return DeleteNotUsed.DialogSelect.Cancel;
		}
		return DeleteNotUsed.DialogSelect.None;
		}

		/// <summary>
		/// Counts matches per viewport name and skips entities that do not implement
		/// IPrivateViewport. With three entities in view A and one in view B, the result is the two
		/// header lines followed by "A[3点]" and "B[1点]", each ending in CRLF. The views come in the
		/// order the dictionary enumerates them.
		/// </summary>
		private string CreateInfoMessage(DbEntities entities)
		{
			string str;
			Dictionary<string, int> ViewList;
			ViewList = new Dictionary<string, int>();
		foreach ( DbEntity entity in entities)
		{
			IPrivateViewport priEntity;
			priEntity = entity as IPrivateViewport;
		if ( priEntity != null)
		{
		if ( ViewList.ContainsKey( priEntity.GetViewportName()))
		{
			int count;
			count = ViewList[ priEntity.GetViewportName()];
			count++;
			ViewList[ priEntity.GetViewportName()] = count;
		}
		else
		{
			ViewList[ priEntity.GetViewportName()] = 1;
		}
		}
		}
			string message;
			message = null;
			string newLine ;
newLine = "\r\n";
			string columnHeader ;
columnHeader = "未使用のビュー[要素数]";
			message += "[使用されていないビュー専用の要素]" + newLine + columnHeader + newLine;
			ICollection<string> keys;
			keys = ViewList.Keys;
		foreach ( string viewName in keys)
		{
			message += viewName;
			str = "[";
			message += (str+ViewList[ viewName].ToString());
		if ( ViewList[ viewName] == 1)
		{
			str = "点";
		}
		else
		{
			str = "点";
		}
			message += str;
			message += "]\r\n";
		}
		{
			System.GC.KeepAlive(this);
		}
		return message;
		}

		/// <summary>
		/// Uses the same counting as CreateInfoMessage but lists only the view names, one per line.
		/// If no entity implements IPrivateViewport, the string stays null.
		/// </summary>
		private string CreateDialogInfoMessage(DbEntities entities)
		{
			Dictionary<string, int> ViewList;
			ViewList = new Dictionary<string, int>();
		foreach ( DbEntity entity in entities)
		{
			IPrivateViewport priEntity;
			priEntity = entity as IPrivateViewport;
		if ( priEntity != null)
		{
		if ( ViewList.ContainsKey( priEntity.GetViewportName()))
		{
			int count;
			count = ViewList[ priEntity.GetViewportName()];
			count++;
			ViewList[ priEntity.GetViewportName()] = count;
		}
		else
		{
			ViewList[ priEntity.GetViewportName()] = 1;
		}
		}
		}
			string message;
			message = null;
			ICollection<string> keys;
			keys = ViewList.Keys;
		foreach ( string viewName in keys)
		{
			message += viewName;
			message += "\r\n";
		}
		{
			System.GC.KeepAlive(this);
		}
		return message;
		}

		/// <summary>
		/// None means nothing unused was found, so no dialog was shown.
		/// </summary>
		public enum DialogSelect
		{
			Yes, No, Cancel, None
		}
	}
	/// <summary>
	/// Setup must be called before the form is shown so the caption, labels and list are filled.
	/// Each button sets DialogResult and closes the form.
	/// </summary>
	public class NoUsedEntityDeleteDialog : Form
	{
		private System.ComponentModel.IContainer components;
		public  NoUsedEntityDeleteDialog()
		{
			// If any step throws, the finally block disposes the partly built form before the
			// exception leaves the constructor.
			bool completed = false;
			try
{
			InitializeComponent();
			DpiHelper.SetupDefaultFont( this);
			// Set after InitializeComponent, so it overrides the None border style set there.
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			infoIcon.Image=SystemIcons.Information.ToBitmap();
			System.GC.KeepAlive(this);
			completed = true;
		}
		finally
		{
		if (!completed)
		{
			base.Dispose(true);
		}
		} }

		/// <summary>
		/// base.Dispose sits in finally so it runs even if disposing the component container
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		try
{
		if (disposing)
		{
			dp();
		}
		}
		finally
		{
		base.Dispose(disposing);
		}
		}

		private void dp()
		{
			System.ComponentModel.IContainer components;
			components = this.components;
		if ((components != null))
		{
			components.Dispose();
		}
			System.GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources;
			resources = new System.ComponentModel.ComponentResourceManager( typeof( NoUsedEntityDeleteDialog));
			this.yesButton = new Button();
			this.noButton = new Button();
			this.cancelButton = new Button();
			this.infoIcon = new PictureBox();
			this.deleteEntity = new MultilineTextBox();
			this.massege1Label = new Label();
			this.massege2Label = new Label();
			this.multiLineTextBoxDiscriptionLabel = new Label();
			((ISupportInitialize)( this.infoIcon)).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources( this.yesButton, "yesButton");
			this.yesButton.Name = "yesButton";
			this.yesButton.UseVisualStyleBackColor = true;
			this.yesButton.Click += new EventHandler( this.YesButton_Click);
			resources.ApplyResources( this.noButton, "noButton");
			this.noButton.Name = "noButton";
			this.noButton.UseVisualStyleBackColor = true;
			this.noButton.Click += new EventHandler( this.NoButton_Click);
			resources.ApplyResources( this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler( this.CancelButton_Click);
			resources.ApplyResources( this.infoIcon, "infoIcon");
			this.infoIcon.Name = "infoIcon";
			this.infoIcon.TabStop = false;
			resources.ApplyResources( this.deleteEntity, "deleteEntity");
			this.deleteEntity.Name = "deleteEntity";
			this.deleteEntity.ReadOnly = true;
			resources.ApplyResources( this.massege1Label, "massege1Label");
			this.massege1Label.Name = "massege1Label";
			resources.ApplyResources( this.massege2Label, "massege2Label");
			this.massege2Label.Name = "massege2Label";
			resources.ApplyResources( this.multiLineTextBoxDiscriptionLabel, "multiLineTextBoxDiscriptionLabel");
			this.multiLineTextBoxDiscriptionLabel.Name = "multiLineTextBoxDiscriptionLabel";
			resources.ApplyResources( this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.multiLineTextBoxDiscriptionLabel);
			this.Controls.Add( this.massege2Label);
			this.Controls.Add( this.massege1Label);
			this.Controls.Add( this.deleteEntity);
			this.Controls.Add( this.infoIcon);
			this.Controls.Add( this.cancelButton);
			this.Controls.Add( this.noButton);
			this.Controls.Add( this.yesButton);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NoUsedEntityDeleteDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((ISupportInitialize)( this.infoIcon)).EndInit();
			this.ResumeLayout( false);
			this.PerformLayout();
		}

		private Button yesButton;
		private Button noButton;
		private Button cancelButton;
		private PictureBox infoIcon;
		private MultilineTextBox deleteEntity;
		private Label massege1Label;
		private Label massege2Label;
		private Label multiLineTextBoxDiscriptionLabel;
		/// <summary>
		/// deleteItem goes into the read-only text box, which holds the view-name list built by
		/// CreateDialogInfoMessage.
		/// </summary>
		public void Setup( string title, string message1, string message2, string deleteItem)
		{
			this.Text = title;
			this.massege1Label.Text = message1;
			this.massege2Label.Text = message2;
			this.deleteEntity.Text = deleteItem;
			System.GC.KeepAlive(this);
		}

		private void YesButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}

		private void NoButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.No;
			this.Close();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

	}
	/// <summary>
	/// Removes one named point, taken from the command arguments, from selected entities whose
	/// IMarker reports IsMarkerShape.
	/// </summary>
	public class DeletePoint : Command
	{
		private SelectEntity selectEntity;
		private DbEntities entities;
		private string name;
		public DeletePoint()
		{

		}

		/// <summary>
		/// Fails unless a marker-shaped entity remains after filtering and the arguments have at
		/// least three items with "TrackerInfo" second. The third item is the point name that
		/// Delete parses.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			DbEntities entities;
			IMarker marker;
			UInt32Collection noMarkerEntities;
			noMarkerEntities = new UInt32Collection();
		foreach ( SelectedEntity selected in selectEntity.Items)
		{
			marker = selected.Entity as IMarker;
		if ( ( marker == null) || !marker.IsMarkerShape)
		{
			noMarkerEntities.Add( selected.Entity.ID);
		}
		}
			// IDs are gathered first and removed after the loop, so the selection is not changed
			// while it is being enumerated.
			selectEntity.Remove( noMarkerEntities);
			this.selectEntity = selectEntity;
			entities = selectEntity.GetEntities();
			this.entities = entities;
		if ( entities.Count <= 0)
		{
			{
				System.GC.KeepAlive(this);
				return false;
			}
		}
		if ( args.Length < 3)
		{
			return false;
		}
		if ( args[ 1] != "TrackerInfo")
		{
			{
				System.GC.KeepAlive(this);
				return false;
			}
		}
		this.name = args[ 2];
		return true;
		}

		public override void OnStart()
		{
			this.Delete(entities);
			this.FlushUpdateEntities();
			this.CommandEnd();
		}

		public override void OnEnd()
		{

		}

		/// <summary>
		/// Limits any further selection during the command to marker-shaped entities.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			{
				IMarker marker;
				marker = entity as IMarker;
				if ((marker != null) && marker.IsMarkerShape)
					return base.OnSelectingEntity(entity);
			}
			System.GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// For each IDeletePoint entity that is an ElWire or ElectricWire, it records every article
		/// mark's point and line index against the old geometry. It then calls DeletePoint and puts
		/// each mark back on its re-indexed line, or removes the mark.
		/// </summary>
		private void Delete(DbEntities entities)
		{
			Dictionary<Int16, TagArticleMarkPoint> articleMarkPos;
			ElectricWire electricWire;
			ElWire elWire;
			int pickLine;
			Int16 markId ;
			DeletePointArg arg;
			arg = new DeletePointArg();
			arg.Name = this.name;
		foreach ( DbEntity item in entities.Values)
		{
			IDeletePoint deletePointItem;
			deletePointItem = item as IDeletePoint;
		if ( deletePointItem != null)
		{
			articleMarkPos = null;
			elWire = item as ElWire;
		if ( elWire != null)
		{
			string parse;
			// pickLine is the line index used to re-number the marks. PassPoint takes it from the
			// name's parenthesis value, StartPoint gives 0, EndPoint gives the current line count,
			// and any other name falls back to 0.
			parse = StringConvert.GetParameterName( arg.Name);
		if ( parse == "PassPoint")
		{
			pickLine = StringConvert.GetParameterParenthesisToInt( arg.Name, 0);
		}
		else
		{
		if ( parse == "StartPoint")
		{
			pickLine = 0;
		}
		else
		{
		if ( parse == "EndPoint")
		{
			pickLine = elWire.GetLineCount();
		}
		else
		{
			pickLine = 0;
		}
		}
		}
			articleMarkPos = new Dictionary<short, TagArticleMarkPoint>();
			Int16[] markIds ;
markIds = elWire.GetArticleMarkIDs();
			for (int index = 0; index < markIds.Length; index++ )
			{
				markId = markIds[index];
				TagArticleMarkPoint tap;
				tap = new TagArticleMarkPoint();
				Point dummy = new Point();
				tap.Point = elWire.Lerp(elWire.OwnerDrawingSurface, elWire.get_ArticleMarkPosition(markId), ref dummy, ref tap.LineNo);
			if ( elWire.GetLineCount() >= 2)
			{
			if ( tap.LineNo >= pickLine)
			{
				tap.LineNo = tap.LineNo - 1;
			}
			}
				articleMarkPos[ markId] = tap;
			}
		}
		electricWire = item as ElectricWire;
		if ( electricWire != null)
		{
			string parse;
			parse = StringConvert.GetParameterName( arg.Name);
		if ( parse == "PassPoint")
		{
			pickLine = StringConvert.GetParameterParenthesisToInt( arg.Name, 0);
		}
		else
		{
		if ( parse == "StartPoint")
		{
			pickLine = 0;
		}
		else
		{
		if ( parse == "EndPoint")
		{
			pickLine = electricWire.GetLineCount();
		}
		else
		{
			pickLine = 0;
		}
		}
		}
			articleMarkPos = new Dictionary<short, TagArticleMarkPoint>();
			Int16[] markIds ;
markIds = electricWire.GetArticleMarkIDs();
			for (int index = 0; index < markIds.Length; index++ )
			{
				markId = markIds[index];
				TagArticleMarkPoint tap;
				tap = new TagArticleMarkPoint();
				Point dummy = new Point();
				tap.Point = electricWire.RealPointsLerp(electricWire.OwnerDrawingSurface, electricWire.get_ArticleMarkPosition(markId), false, ref dummy, ref tap.LineNo);
			if ( electricWire.GetLineCount() >= 2)
			{
			if ( tap.LineNo >= pickLine)
			{
				tap.LineNo = tap.LineNo - 1;
			}
			}
				articleMarkPos[ markId] = tap;
			}
		}
			// The point is removed only after all mark positions are captured, because those
			// positions come from the geometry before the removal.
			deletePointItem.DeletePoint( arg);
		if ( elWire != null)
		{
			Int16[] markIdArray;
			markIdArray = elWire.GetArticleMarkIDs();
		foreach ( Int16 id in markIdArray)
		{
		if ( articleMarkPos[ id].LineNo >= 0 && articleMarkPos[ id].LineNo < elWire.GetLineCount())
		{
			Line line2;
			line2 = elWire.GetLine( elWire.OwnerDrawingSurface, articleMarkPos[ id].LineNo);
			Point pos2;
			pos2 = articleMarkPos[ id].Point;
			double t;
			t = line2.GetProjectInterpolater( pos2);
		// t is the projection parameter of the saved point on its line. If t is below 0 on the
		// first line or above 1 on the last, the mark lies beyond the wire's end and is removed.
		// Otherwise the mark snaps to the projected point, and on inner lines t is used even when
		// it falls outside 0..1.
		if ( t < 0d && articleMarkPos[ id].LineNo == 0 || t > 1d && articleMarkPos[ id].LineNo == elWire.GetLineCount() - 1)
		{
			elWire.RemoveArticleMark( id);
		}
		else
		{
			Point pt2;
			pt2 = line2.Lerp( t);
			elWire.SetArticleMarkPoint( elWire.OwnerDrawingSurface, id, pt2);
		}
		}
		else
		{
			elWire.RemoveArticleMark( id);
		}
		}
		}
		// Does the same as the ElWire branch above, for ElectricWire.
		if ( electricWire != null)
		{
			Int16[] markIdArray;
			markIdArray = electricWire.GetArticleMarkIDs();
		foreach ( Int16 id in markIdArray)
		{
		if ( articleMarkPos[ id].LineNo >= 0 && articleMarkPos[ id].LineNo < electricWire.GetLineCount())
		{
			Line line1;
			line1 = electricWire.GetLine( electricWire.OwnerDrawingSurface, articleMarkPos[ id].LineNo);
			Point pos1;
			pos1 = articleMarkPos[ id].Point;
			double t;
			t = line1.GetProjectInterpolater( pos1);
		if ( t < 0d && articleMarkPos[ id].LineNo == 0 || t > 1d && articleMarkPos[ id].LineNo == electricWire.GetLineCount() - 1)
		{
			electricWire.RemoveArticleMark( id);
		}
		else
		{
			Point pt1;
			pt1 = line1.Lerp( t);
			electricWire.SetArticleMarkPoint( electricWire.OwnerDrawingSurface, id, pt1);
		}
		}
		else
		{
			electricWire.RemoveArticleMark( id);
		}
		}
		}
		}
		}
		// Runs after every entity is processed and refreshes hidden-line marks on every wire in
		// the set, including wires that are not IDeletePoint.
		foreach ( DbEntity entity in entities.Values)
		{
			ElWire wire;
			wire = entity as ElWire;
		if ( wire != null)
		{
			wire.UpdateHiddenLineMarks();
		}
			ElectricWire electric;
			electric = entity as ElectricWire;
		if ( electric != null)
		{
			electric.UpdateHiddenLineMarks();
		}
		}
		{
			System.GC.KeepAlive(this);
		}
		}

		/// <summary>
		/// Its fields are plain fields rather than properties so LineNo can be passed by ref to the
		/// wire's Lerp methods.
		/// </summary>
		private class TagArticleMarkPoint
		{
			public Point Point;
			public int LineNo;
			public  TagArticleMarkPoint()
			{
			}

		}
	}
}
