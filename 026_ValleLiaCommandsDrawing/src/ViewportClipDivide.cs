/*
 * Splits one clip box of a viewport entity into two along one of its edges. The user first picks a
 * clip box, or one is preset from the command arguments. Next the user clicks one of twelve
 * edge-midpoint trackers shown in each eligible viewport, then picks a distance on that edge's
 * axis. GetDivideBox computes the two resulting boxes, which two rubbers preview live, and Divide
 * stores them as the original item plus one appended item. indexClipBox and clickTrackerNo carry
 * the selection between these steps, while SelectItem switches between the box picker and the axis
 * picker.
 */
namespace ValleLia.Commands.Drawing
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities.Drawing;
	using ValleLia.Forms;
	using ValleLia.Math;
	using ValleLia.Tools;

	using Point = ValleLia.Math.Point;
	using Viewport = ValleLia.Entities.Drawing.Viewport;
	using Layout = ValleLia.Drawing.Layout;
	using Rectangle = System.Drawing.Rectangle;


	/// <summary>
	/// Back walks this command's steps in reverse: it cancels an unfinished axis pick, then undoes
	/// the last flushed split, then ends the command.
	/// </summary>
	public class ViewportClipDivide : Command
	{
		private ViewportClipCommandPanel commandPanel;

		private SelectViewportClipBox selectViewportClipBox;
		private SelectVectorOnAxis selectVectorOnAxis;

		private Viewport viewportEntity;
		/// <summary>
		/// Index into the viewport clip's box items of the box being split; -1 means none is
		/// chosen, and GetEditBox then returns a new Box.
		/// </summary>
		private int indexClipBox;
		
		/// <summary>
		/// One ClipTracker per viewport that shows the edit box; it stays null until the first
		/// InitializeTracker call creates it.
		/// </summary>
		private List<ClipTracker> trackers;
		/// <summary>
		/// Edge number 0–11 of the clicked tracker, which selects both the axis and the size
		/// GetDivideBox changes; -1 while no edge is chosen.
		/// </summary>
		private int clickTrackerNo;

		/// <summary>
		/// rubber1 and rubber2 preview the first and second box produced by GetDivideBox.
		/// </summary>
		private RubberOfClipBox rubber1;
		private RubberOfClipBox rubber2;


		// Constructer
		public ViewportClipDivide()
		{
			this.trackers = null;
		}

		/// <summary>
		/// Enabled when args carries no viewport ID, or when args[1] names a viewport entity whose
		/// Cliping flag is set; an ID of 0 or an unknown entity leaves it disabled.
		/// </summary>
		public static void OnCommandStatus(Database database, string[] args, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;

			if (2 <= args.Length) {
				uint viewportID = StringConvert.ToUInt32(args[1]);

				if (viewportID != 0) {
					Viewport viewport = database.FindEntity(viewportID) as Viewport;

					if (viewport != null) {
						if (viewport.Cliping) {
							status.Enabled = true;
						}
					}
				}
			}
			else {
				status.Enabled = true;
			}
		}

		/// <summary>
		/// Returns false when cmd has fewer than three parts or the ID in args[1] is not in
		/// Viewports. cmd[2] is passed to the panel. With four cmd parts the picker's ViewportID is
		/// also set, and a viewport with exactly one box has that box preselected. In both branches
		/// args[2], when present, preselects the box index.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			if (cmd.Length < 3) {
				return false;
			}

			this.selectViewportClipBox = new SelectViewportClipBox();
			this.selectVectorOnAxis = new SelectVectorOnAxis();
			this.clickTrackerNo = -1;
			this.indexClipBox = -1;

			this.rubber1 = new RubberOfClipBox();
			this.rubber2 = new RubberOfClipBox();
			AddRubberItem(this.rubber1);
			AddRubberItem(this.rubber2);

			this.commandPanel = new ViewportClipCommandPanel(cmd[2]);
			this.commandPanel.ViewportClipSetButtonClick += new EventHandler(this.ViewportClipSetButton_ButtonClick);
			this.commandPanel.ViewportClipEditButtonClick += new EventHandler(this.ViewportClipEditButton_ButtonClick);
			this.commandPanel.ViewportClipResetButtonClick += new EventHandler(this.ViewportClipResetButton_ButtonClick);

			// コマンドパネルを加える
			AddPanel(this.commandPanel, 20);

			if ((cmd.Length == 4) && (2 <= args.Length)) {
				uint viewportID = StringConvert.ToUInt32(args[1]);
				if (!Viewports.Contains(viewportID)) {
					return false;
				}

				this.selectViewportClipBox.ViewportID = viewportID;
				this.viewportEntity = FindEntity(viewportID) as Viewport;

				if (3 <= args.Length) {
					this.indexClipBox = StringConvert.ToInt32(args[2]);
					InitializeClipBox();
				}
				else if (Viewports[viewportID].Clip.GetBoxes().Count == 1) {
					this.indexClipBox = 0;
					InitializeClipBox();
				}
			}
			else if (2 <= args.Length) {
				uint entityID = StringConvert.ToUInt32(args[1]);
				if (!Viewports.Contains(entityID)) {
					return false;
				}

				this.viewportEntity = FindEntity(entityID) as Viewport;

				if (3 <= args.Length) {
					this.indexClipBox = StringConvert.ToInt32(args[2]);
					InitializeClipBox();
				}
			}

			return true;
		}

		public override void OnStart()
		{
			SelectItem = this.selectViewportClipBox;
			SetOperationMessage();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Picking a box replaces both the viewport and the box index, then rebuilds the trackers
		/// for that box.
		/// </summary>
		public override void OnSelectViewportClipBox(SelectedViewportClipBox item)
		{
			this.viewportEntity = FindEntity(item.Viewport.ID) as Viewport;
			this.indexClipBox = item.Index;
			InitializeClipBox();

			SetOperationMessage();
		}

		/// <summary>
		/// The preview follows the cursor's value along the axis.
		/// </summary>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			SetClipRangeRubber(tempItem.Value);
		}

		/// <summary>
		/// Leaving the axis resets the value to 0, which with an edge chosen previews an even split
		/// at the box's middle.
		/// </summary>
		public override void OnLeaveVectorOnAxis()
		{
			SetClipRangeRubber(0);
		}

		/// <summary>
		/// A value of 0 or an out-of-range index splits nothing. Either way the command returns to
		/// box picking with no edge chosen, so trackers reappear on the box at indexClipBox, which
		/// after a split holds the first piece.
		/// </summary>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			if (item.Value != 0) {
				Viewport viewport = this.viewportEntity;

				if (viewport != null) {
					List<ViewportClip.BoxItem> boxItems = viewport.Clip.GetBoxItems();

					if ((0 <= this.indexClipBox) && (this.indexClipBox < boxItems.Count)) {
						if (Divide(item.Value)) {
							// 切り取り部分の表示を更新する
							UpdateSectionViewMark();

							// Viewport の編集を決定する
							FlushUpdateEntities();
						}
						else {
							// Shown when GetDivideBox refuses the value because it reaches half
							// the box size.
							Application.Message.Error("分割できない形状です");
						}
					}
				}

			}

			SelectItem = this.selectViewportClipBox;
			SetOperationMessage();
			this.clickTrackerNo = -1;
			SetTrackerPosition();
			SetClipRangeRubber(0);
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		/// <summary>
		/// Enter is disabled while a split position is being picked.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = SelectItem != this.selectVectorOnAxis;
		}

		/// <summary>
		/// Only when nothing has been flushed does Back end the command; the early return then
		/// skips the message update.
		/// </summary>
		public override void OnBack()
		{
			if (SelectItem == this.selectVectorOnAxis) {
				CancelUpdateEntities();

				SelectItem = this.selectViewportClipBox;
				this.clickTrackerNo = -1;
				SetTrackerPosition();
				SetClipRangeRubber(0);
			}
			else if (0 < FlushCount) {
				Undo();
				this.indexClipBox = -1;
				// After an undo the box index is cleared, so the user must pick a box again.
				InitializeClipBox();
			}
			else {
				CommandEnd();
				return;
			}

			SetOperationMessage();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Draws the whole viewport range with a 5-pixel rubber pen, only on panels showing the
		/// viewport's layout, and skips rectangles with no width or height on screen.
		/// </summary>
		public override void OnDrawWindowRubber(DrawingPanel drawingPanel, Graphics graphics)
		{
			Viewport viewport = this.viewportEntity;

			if (viewport != null) {
				uint layoutID = viewport.LayoutID;

				if (drawingPanel.LayoutID != layoutID) {
					return;
				}

				RectangleF viewportRangeF = this.viewportEntity.Range;
				Rectangle rectangle = drawingPanel.RectangleToWindow(viewportRangeF);
				Pen rubberPen = new Pen(Application.SystemColors.Rubber, 5);

				if (0 < rectangle.Width && 0 < rectangle.Height) {
					graphics.DrawRectangle(rubberPen, rectangle);
				}

				rubberPen?.Dispose();
			}
		}

		/// <summary>
		/// Both events rebuild the trackers, because the set of viewports that get trackers depends
		/// on the current layout.
		/// </summary>
		public override void OnCurrentLayoutChanged()
		{
			InitializeClipBox();
		}

		public override void OnUpdateTracker()
		{
			InitializeClipBox();
		}


		private void SetOperationMessage()
		{
			if (SelectItem == this.selectViewportClipBox) {
				if (this.indexClipBox == -1) {
					OperationMessage = "分割するクリップを指定します";
				}
				else {
					OperationMessage = "分割するクリップ､もしくは分割するハンドルをクリックします";
				}
			}

			else if (SelectItem == this.selectVectorOnAxis) {
				OperationMessage = "分割する位置を指定します";
			}
		}

		/// <summary>
		/// Resets to no chosen edge, rebuilds the trackers, places them on the current edit box and
		/// resets the preview.
		/// </summary>
		private void InitializeClipBox()
		{
			this.clickTrackerNo = -1;

			InitializeTracker();

			SetTrackerPosition();
			SetClipRangeRubber(0);
		}

		/// <summary>
		/// Removes all twelve trackers of each old ClipTracker from the command before building new
		/// ones, and creates none while no viewport entity is set. Tracker i of every ClipTracker
		/// is wired to handler i, because the handlers carry no index of their own.
		/// </summary>
		private void InitializeTracker()
		{
			if (this.trackers == null) {
				this.trackers = new List<ClipTracker>();
			}
			else {
				foreach (ClipTracker clipTracker in this.trackers) {
					clipTracker.Visible = false;

					for (int i = 11; 0 <= i; i--) {
						RemoveTracker(clipTracker[i]);
					}
				}

				this.trackers.Clear();
			}

			if (this.viewportEntity != null) {
				List<TrackerEventHandler> handles = new List<TrackerEventHandler>();
				handles.Add(TrackerClickedEvent0);
				handles.Add(TrackerClickedEvent1);
				handles.Add(TrackerClickedEvent2);
				handles.Add(TrackerClickedEvent3);
				handles.Add(TrackerClickedEvent4);
				handles.Add(TrackerClickedEvent5);
				handles.Add(TrackerClickedEvent6);
				handles.Add(TrackerClickedEvent7);
				handles.Add(TrackerClickedEvent8);
				handles.Add(TrackerClickedEvent9);
				handles.Add(TrackerClickedEvent10);
				handles.Add(TrackerClickedEvent11);

				// Trackers go to the viewports of the current layout plus those viewport bars
				// whose layout is active.
				ViewportList viewports = new ViewportList();
				if ((CurrentLayout != null) && (CurrentLayout.ViewportList != null)) {
					foreach (ValleLia.Drawing.Viewport viewport in CurrentLayout.ViewportList.List) {
						viewports.Add(viewport);
					}
				}

				// Viewport bars 0 to 9 are checked; empty slots and bars with an inactive or
				// missing layout are skipped.
				for (int i = 0; i < 10; i++) {
					ValleLia.Drawing.Viewport viewport = Viewports.GetViewportBar(i);
					if (viewport != null) {
						Layout layout = viewport.Layout;
						if ((layout != null) && (layout.IsActive)) {
							viewports.Add(viewport);
						}
					}
				}

				foreach (ValleLia.Drawing.Viewport viewport in viewports.List) {
					ClipTracker clipTracker = new ClipTracker(viewport);
					clipTracker.Visible = false;

					for (int i = 0; i < 12; i++) {
						if (clipTracker[i] != null) {
							clipTracker[i].Clicked += handles[i];
						}
					}

					this.trackers.Add(clipTracker);
				}

				foreach (ClipTracker clipTracker in this.trackers) {
					for (int i = 11; 0 <= i; i--) {
						AddTracker(clipTracker[i]);
					}
				}
			}
		}

		/// <summary>
		/// Each of the twelve handlers only forwards its fixed edge number.
		/// </summary>
		private void TrackerClickedEvent0(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(0);
		}

		private void TrackerClickedEvent1(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(1);
		}

		private void TrackerClickedEvent2(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(2);
		}

		private void TrackerClickedEvent3(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(3);
		}

		private void TrackerClickedEvent4(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(4);
		}

		private void TrackerClickedEvent5(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(5);
		}

		private void TrackerClickedEvent6(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(6);
		}

		private void TrackerClickedEvent7(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(7);
		}

		private void TrackerClickedEvent8(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(8);
		}

		private void TrackerClickedEvent9(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(9);
		}

		private void TrackerClickedEvent10(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(10);
		}

		private void TrackerClickedEvent11(Tracker tracker, TrackerEventArgs e)
		{
			TrackerClicked(11);
		}

		/// <summary>
		/// Hides every tracker and switches to the axis picker. The axis is anchored at the middle
		/// of edge no and runs along that edge's vector, so the picked value is a distance along
		/// that edge.
		/// </summary>
		private void TrackerClicked(int no)
		{
			this.clickTrackerNo = no;

			Box box = GetEditBox();
			foreach (ClipTracker clipTracker in this.trackers) {
				clipTracker.Visible = false;
			}

			Line line = box.get_EdgeLine(no);
			Point vector = line.Vector;
			Point middlePoint = line.Middle;
			this.selectVectorOnAxis.SetAxis(DrawingMode, middlePoint, vector);
			SelectItem = this.selectVectorOnAxis;

			SetOperationMessage();

			SetRedrawRubber();
		}

		/// <summary>
		/// Returns the box at indexClipBox of the viewport clip, or a new Box when no viewport is
		/// set or the index is out of range; SetTrackerPosition tests for that case with IsEmpty.
		/// </summary>
		private Box GetEditBox()
		{
			Viewport viewport = this.viewportEntity;

			if (viewport != null) {
				List<ViewportClip.BoxItem> boxItems = viewport.Clip.GetBoxItems();

				if (0 <= this.indexClipBox) {
					int i = this.indexClipBox;
					if (i < boxItems.Count) {
						Box box = boxItems[i].Box;
						return box;
					}
				}
			}

			return new Box();
		}

		/// <summary>
		/// Moves tracker i to the midpoint of edge i in every viewport, and hides any tracker whose
		/// edge is parallel to that viewport's normal, since such an edge is seen end-on. Does
		/// nothing for an empty box or when no trackers exist.
		/// </summary>
		private void SetTrackerPosition()
		{
			Box box = GetEditBox();

			if (box.IsEmpty()) {
				// 何もしない
			}
			else if ((this.trackers == null) || (this.trackers.Count == 0)) {
				// 何もしない
			}
			else {
				foreach (ClipTracker clipTracker in this.trackers) {
					clipTracker.Visible = true;

					for (int i = 0; i < 12; i++) {
						Line line = box.get_EdgeLine(i);
						Point point = line.Middle;
						clipTracker[i].Point = point;

						line = box.get_EdgeLine(i);
						Point vector = line.Vector;
						Point normal = clipTracker.Viewport.Normal;

						if (normal.IsParallel(vector)) {
							clipTracker[i].Visible = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// When GetDivideBox refuses the value, the rubbers keep their previous boxes, so the last
		/// accepted preview stays on screen.
		/// </summary>
		private void SetClipRangeRubber(double value)
		{
			if (this.viewportEntity == null) {
				this.rubber1.Visible = false;
				this.rubber2.Visible = false;
				return;
			}

			Box box1, box2;

			if (GetDivideBox(value, out box1, out box2)) {
				this.rubber1.SetBox(box1);
				this.rubber2.SetBox(box2);

				this.rubber1.Visible = true;
				this.rubber2.Visible = true;
			}
		}

		/// <summary>
		/// Splits the edit box along edge clickTrackerNo, offset by the value rounded to 2
		/// decimals. Edges 0, 2, 4 and 6 change Width, edges 1, 3, 5 and 7 change Height, and edges
		/// 8–11 change Depth. A |value| of at least half that size is refused, so both pieces keep
		/// a positive size. Example with Width 10, value 2 and a unit edge vector: box1 gets width
		/// 3 centred at 3.5, box2 gets width 7 centred at −1.5, and they meet 2 from the old
		/// centre.
		/// </summary>
		private bool GetDivideBox(double value, out Box box1, out Box box2)
		{
			Box box = GetEditBox();
			box1 = box;
			box2 = box;

			double divideValue = Calc.Round(value, 2);

			Line line = box.get_EdgeLine(this.clickTrackerNo);
			Point vector = line.Vector;

			// With no edge chosen no case matches, so both outputs stay equal to the edit box and
			// true is returned.
			switch (this.clickTrackerNo) {
				case 0:
				case 2:
				case 4:
				case 6:
					if (box.Width * 0.5 <= Math.Abs(divideValue)) {
						return false;
					}

					double boxWidth1 = box1.Width * 0.5;
					box1.Width = boxWidth1;
					box1.Center += vector * (boxWidth1 * 0.5);
					double boxWidth2 = box2.Width - box1.Width;
					box2.Width = boxWidth2;
					box2.Center += vector * (-boxWidth2 * 0.5);

					box1.Width = box1.Width - divideValue;
					box1.Center += vector * divideValue * 0.5;
					box2.Width = box2.Width + divideValue;
					box2.Center += vector * divideValue * 0.5;
					break;

				case 1:
				case 3:
				case 5:
				case 7:
					if (box.Height * 0.5 <= Math.Abs(divideValue)) {
						return false;
					}

					double boxHeight1 = box1.Height * 0.5;
					box1.Height = boxHeight1;
					box1.Center += vector * (boxHeight1 * 0.5);
					double boxHeight2 = box2.Height - box1.Height;
					box2.Height = boxHeight2;
					box2.Center += vector * (-boxHeight2 * 0.5);

					box1.Height = box1.Height - divideValue;
					box1.Center += vector * divideValue * 0.5;
					box2.Height = box2.Height + divideValue;
					box2.Center += vector * divideValue * 0.5;
					break;

				case 8:
				case 9:
				case 10:
				case 11:

					if (box.Depth * 0.5 <= Math.Abs(divideValue)) {
						return false;
					}

					// Unlike the other cases, box1 keeps its centre and gets depth D/2+value,
					// while box2 gets D/2−value and its centre moves D/2+value along the vector;
					// for D=10 and value 2 that gives depths 7 and 3, with box2 moved 7.
					double boxDepth1 = box1.Depth * 0.5;
					box1.Depth = boxDepth1;
					box2.Depth = box2.Depth - boxDepth1;
					box2.Center += vector * box1.Depth;

					box1.Depth = box1.Depth + divideValue;
					box2.Depth = box2.Depth - divideValue;
					box2.Center += vector * divideValue;
					break;
			}

			return true;
		}

		/// <summary>
		/// Writes box1 into the chosen item and box2 into a clone of it, appends the clone, then
		/// stores the list on the clip and the clip on the entity. On refusal both outputs have
		/// still been set to the item's own box, and nothing is stored.
		/// </summary>
		private bool Divide(double value)
		{
			ViewportClip viewportClip = this.viewportEntity.Clip;
			List<ViewportClip.BoxItem> boxItems = viewportClip.GetBoxItems();

			ViewportClip.BoxItem boxItem = boxItems[this.indexClipBox].Clone();
			bool result = GetDivideBox(value, out boxItems[this.indexClipBox].Box, out boxItem.Box);

			if (result) {
				boxItems.Add(boxItem);
				viewportClip.SetBoxItems(boxItems);

				this.viewportEntity.Clip = viewportClip;
			}

			return result;
		}

		/// <summary>
		/// Asks each section view mark linked to the viewport to follow the new clip, then deletes
		/// in one call every mark that reports it cannot.
		/// </summary>
		private void UpdateSectionViewMark()
		{
			if (this.viewportEntity != null) {
				DbEntities deleteEntities = new DbEntities();

				foreach (uint entityID in this.viewportEntity.SectionViewMarkIDs) {
					SectionViewMark viewMark = FindEntity(entityID) as SectionViewMark;

					if ((viewMark != null) && (!viewMark.UpdateForViewportClip())) {
						deleteEntities.Add(viewMark);
					}
				}

				if (0 < deleteEntities.Count) {
					DeleteEntities(deleteEntities);
				}
			}
		}

		/// <summary>
		/// Each panel handler launches a related clip command, appending the picker's viewport ID
		/// when one is set.
		/// </summary>
		private void ViewportClipSetButton_ButtonClick(object sender, EventArgs e)
		{
			string fullPath = "Cmd.Drawing.ViewportClipSet";

			uint viewportID = this.selectViewportClipBox.ViewportID;

			if (viewportID != 0) {
				fullPath += ".ViewMenu|" + viewportID.ToString();
			}

			Application.MainForm.OnCommand(fullPath);
		}

		private void ViewportClipEditButton_ButtonClick(object sender, EventArgs e)
		{
			string fullPath = "Cmd.Drawing.ViewportClipEdit";

			uint viewportID = this.selectViewportClipBox.ViewportID;

			if (viewportID != 0) {
				fullPath += ".ViewMenu|" + viewportID.ToString();

				if (this.indexClipBox != -1) {
					fullPath += "|" + this.indexClipBox.ToString();
				}
			}
			else if (this.viewportEntity != null) {
				uint ID = ((DbEntity)this.viewportEntity).ID;
				fullPath += "|" + ID.ToString();

				if (this.indexClipBox != -1) {
					fullPath += "|" + this.indexClipBox.ToString();
				}
			}

			Application.MainForm.OnCommand(fullPath);
		}

		private void ViewportClipResetButton_ButtonClick(object sender, EventArgs e)
		{
			string fullPath = "Cmd.Drawing.ViewportClipReset";

			uint viewportID = this.selectViewportClipBox.ViewportID;
			if (viewportID != 0) {
				fullPath += ".ViewMenu.RibbonMenu|" + viewportID.ToString();
			}

			Application.MainForm.OnCommand(fullPath);
		}


		/// <summary>
		/// Holds the twelve trackers for one viewport, each bound to that viewport and its layout
		/// with the ModifyOnAxis cursor; tracker i stands for edge i.
		/// </summary>
		private class ClipTracker
		{
			private ValleLia.Drawing.Viewport viewport;

			private List<Tracker> trackers;


			public ClipTracker(ValleLia.Drawing.Viewport viewport)
			{
				this.viewport = viewport;
				this.trackers = new List<Tracker>();

				for (uint i = 12; i > 0; i--) {
					Tracker tracker = new Tracker();
					tracker.LayoutID = viewport.LayoutID;
					tracker.Viewport = viewport;
					tracker.CursorName = "ModifyOnAxis";
					this.trackers.Add(tracker);
				}
			}

			/// <summary>
			/// Numbers outside the list yield null instead of throwing.
			/// </summary>
			[System.Runtime.CompilerServices.IndexerName("Tracker")]
			public Tracker this[int no] => no >= this.trackers.Count || no < 0 ? null : this.trackers[no];

			/// <summary>
			/// Write-only setter that shows or hides all twelve trackers at once.
			/// </summary>
			public bool Visible
			{
				set {
					if ((this.trackers != null) && (0 < this.trackers.Count)) {
						foreach (Tracker tracker in this.trackers) {
							tracker.Visible = value;
						}
					}
				}
			}

			public ValleLia.Drawing.Viewport Viewport => this.viewport;
		}
	}
}
