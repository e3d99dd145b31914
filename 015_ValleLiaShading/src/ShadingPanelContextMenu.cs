namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ValleLia.Drawing;
	using ValleLia.Tools;
	using Application = ValleLia.Application;
	using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

	/// <summary>
	/// The pop-up menu of the shading panel. The panel fills it by mode: the entity under the
	/// cursor (move, property, view, hyperlink, cuts, colour, opacity), the cut planes, the
	/// selection, and the operation buttons (enter, back, end). Each button raises its event.
	/// </summary>
	public class ShadingPanelContextMenu : ContextMenuStrip
	{
		private ToolStripMenuItem enterItem;
		private ToolStripMenuItem backItem;
		private ToolStripMenuItem endItem;
		private ToolStripMenuItem clearSelectItem;
		private ToolStripMenuItem propertyItem;
		private ToolStripMenuItem cutDeleteAllItem;
		private ToolStripLabel nextLabel;
		private ToolStripItem[] entityItems = new ToolStripItem[0];
		private ToolStripItem[] cutPlaneItems = new ToolStripItem[0];

		/// <summary>The colours offered for an entity (ARGB).</summary>
		private static readonly Color[] EntityColors =
		{
			Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.White, Color.Gray,
		};

		/// <summary>The opacities offered for an entity (percent).</summary>
		private static readonly short[] EntityOpacities = { 100, 75, 50, 25 };

		public event EventHandler EnterButtonClick;
		public event EventHandler BackButtonClick;
		public event EventHandler EndButtonClick;
		public event EventHandler ClearSelectButtonClick;
		public event EventHandler PropertyButtonClick;
		public event EventHandler MoveButtonClick;
		public event EventHandler ViewButtonClick;
		public event EventHandler HyperLinkSettingButtonClick;
		public event EventHandler CutButtonClick;
		public event EventHandler AllCutButtonClick;
		public event EventHandler LayerCutButtonClick;
		public event EventHandler CutDeleteAllButtonClick;
		public event EventHandler SelectCutIndexChanged;
		public event EventHandler SelectCutButtonClick;
		public event EventHandler SelectCutLayerButtonClick;
		public event EventHandler SelectCutDeleteButtonClick;
		public event EventHandler ColorChanged;
		public event EventHandler OpacityChanged;

		/// <summary>The menu closed (whatever was chosen).</summary>
		public new event EventHandler Closed;

		/// <summary>The view chosen under 視点 (a name of the "View" value list).</summary>
		public string ViewName { get; private set; }

		/// <summary>Whether the view is looked at from below.</summary>
		public bool IsLookUp { get; private set; }

		/// <summary>The cut plane chosen in the list; -1 for none.</summary>
		public int SelectedCutIndex { get; private set; } = -1;

		public Color SelectedColor { get; private set; }

		public short SelectedOpacity { get; private set; } = 100;

		public ShadingPanelContextMenu()
		{
			this.propertyItem = this.CreateItem("プロパティ", () => this.PropertyButtonClick);
			this.clearSelectItem = this.CreateItem("選択の解除", () => this.ClearSelectButtonClick);
			this.clearSelectItem.Visible = false;
			this.cutDeleteAllItem = this.CreateItem("すべての断面カットを削除", () => this.CutDeleteAllButtonClick);
			this.enterItem = this.CreateItem("確定 (Enter)", () => this.EnterButtonClick);
			this.backItem = this.CreateItem("戻る (BS)", () => this.BackButtonClick);
			this.endItem = this.CreateItem("終了 (ESC)", () => this.EndButtonClick);
			this.nextLabel = new ToolStripLabel("次の候補 (Space)") { Enabled = false };
			this.propertyItem.Visible = false;
			this.cutDeleteAllItem.Visible = false;
			this.Items.AddRange(new ToolStripItem[] { this.propertyItem, this.clearSelectItem, this.cutDeleteAllItem, new ToolStripSeparator(), this.nextLabel, this.enterItem, this.backItem, this.endItem });
			this.SetOperationButtons(false, false, false, false);
			base.Closed += (sender, e) =>
			{
				EventHandler handler = this.Closed;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			};
		}

		/// <summary>A menu item that raises the event the getter gives when clicked.</summary>
		private ToolStripMenuItem CreateItem(string text, Func<EventHandler> handler)
		{
			var item = new ToolStripMenuItem(text);
			item.Click += (sender, e) =>
			{
				EventHandler h = handler();
				if (h != null)
				{
					h(this, EventArgs.Empty);
				}
			};
			return item;
		}

		private void Replace(ref ToolStripItem[] current, ToolStripItem[] items)
		{
			foreach (ToolStripItem item in current)
			{
				this.Items.Remove(item);
			}
			current = items;
			for (int i = 0; i < items.Length; i++)
			{
				this.Items.Insert(i, items[i]);
			}
		}

		/// <summary>Which of the operation buttons are shown; measure adds the Space hint.</summary>
		public void SetOperationButtons(bool enter, bool back, bool end, bool measure)
		{
			this.enterItem.Visible = enter;
			this.backItem.Visible = back;
			this.endItem.Visible = end;
			this.nextLabel.Visible = measure;
		}

		public bool EnabledEnterButton
		{
			get { return this.enterItem.Enabled; }
			set { this.enterItem.Enabled = value; }
		}

		public bool EnabledBackButton
		{
			get { return this.backItem.Enabled; }
			set { this.backItem.Enabled = value; }
		}

		public bool EnabledPropertyButton
		{
			get { return this.propertyItem.Enabled; }
			set { this.propertyItem.Enabled = value; }
		}

		public bool EnabledCutDeleteAllButton
		{
			get { return this.cutDeleteAllItem.Enabled; }
			set { this.cutDeleteAllItem.Enabled = value; }
		}

		public string EndButtonText
		{
			get { return this.endItem.Text; }
			set { this.endItem.Text = value; }
		}

		public void ShowClearSelectButton(bool show)
		{
			this.clearSelectItem.Visible = show;
		}

		/// <summary>The menu over an entity: move, property, view, hyperlink, cuts, colour, opacity.</summary>
		public void SetEntityMode(ValleLia.Drawing.Document document, IEntity entity)
		{
			var view = new ToolStripMenuItem("視点");
			foreach (ValueListItem item in Application.ValueLists["View"])
			{
				string name = item.Name;
				var viewItem = new ToolStripMenuItem(name);
				viewItem.Click += (sender, e) => this.RaiseView(name, false);
				view.DropDownItems.Add(viewItem);
				var lookUpItem = new ToolStripMenuItem(name + " (見上げ)");
				lookUpItem.Click += (sender, e) => this.RaiseView(name, true);
				view.DropDownItems.Add(lookUpItem);
			}
			var cut = new ToolStripMenuItem("断面カット");
			cut.DropDownItems.Add(this.CreateItem("この面で切断", () => this.CutButtonClick));
			cut.DropDownItems.Add(this.CreateItem("すべてのレイヤを切断", () => this.AllCutButtonClick));
			cut.DropDownItems.Add(this.CreateItem("レイヤを追加して切断", () => this.LayerCutButtonClick));
			var color = new ToolStripMenuItem("色");
			foreach (Color c in EntityColors)
			{
				Color value = c;
				var colorItem = new ToolStripMenuItem(c.Name);
				colorItem.Image = CreateColorImage(c);
				colorItem.Click += (sender, e) =>
				{
					this.SelectedColor = value;
					this.ColorChanged?.Invoke(this, EventArgs.Empty);
				};
				color.DropDownItems.Add(colorItem);
			}
			var opacity = new ToolStripMenuItem("透明度");
			foreach (short o in EntityOpacities)
			{
				short value = o;
				var opacityItem = new ToolStripMenuItem(o.ToString() + "%");
				opacityItem.Click += (sender, e) =>
				{
					this.SelectedOpacity = value;
					this.OpacityChanged?.Invoke(this, EventArgs.Empty);
				};
				opacity.DropDownItems.Add(opacityItem);
			}
			this.Replace(ref this.entityItems, new ToolStripItem[]
			{
				this.CreateItem("移動", () => this.MoveButtonClick),
				view,
				this.CreateItem("ハイパーリンクの設定", () => this.HyperLinkSettingButtonClick),
				cut,
				color,
				opacity,
			});
			this.propertyItem.Visible = true;
			this.cutDeleteAllItem.Visible = true;
		}

		private void RaiseView(string name, bool isLookUp)
		{
			this.ViewName = name;
			this.IsLookUp = isLookUp;
			this.ViewButtonClick?.Invoke(this, EventArgs.Empty);
		}

		private static Image CreateColorImage(Color color)
		{
			var bitmap = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(color);
				g.DrawRectangle(Pens.Black, 0, 0, 15, 15);
			}
			return bitmap;
		}

		/// <summary>No entity under the cursor: the entity items go.</summary>
		public void SetNoEntityMode()
		{
			this.Replace(ref this.entityItems, new ToolStripItem[0]);
			this.propertyItem.Visible = false;
		}

		/// <summary>Moving an entity: only the operation buttons and the cut planes.</summary>
		public void SetMoveEntityMode()
		{
			this.SetNoEntityMode();
		}

		/// <summary>Nothing but the operation buttons and the cut planes.</summary>
		public void SetNoneMode()
		{
			this.SetNoEntityMode();
			this.clearSelectItem.Visible = false;
		}

		/// <summary>Selecting entities: the property of the selection.</summary>
		public void SetSelectMode()
		{
			this.SetNoEntityMode();
			this.propertyItem.Visible = true;
		}

		/// <summary>A sub menu for each cut plane: show, layers, delete; and deleting them all.</summary>
		public void SetCutPlanes(CutPlanes cutPlanes)
		{
			var items = new System.Collections.Generic.List<ToolStripItem>();
			for (int i = 0; i < cutPlanes.Count; i++)
			{
				int index = i;
				var plane = new ToolStripMenuItem("断面カット" + (i + 1).ToString());
				plane.DropDownOpening += (sender, e) =>
				{
					this.SelectedCutIndex = index;
					this.SelectCutIndexChanged?.Invoke(this, EventArgs.Empty);
				};
				plane.DropDownItems.Add(this.CreateItem("断面を表示", () => this.SelectCutButtonClick));
				plane.DropDownItems.Add(this.CreateItem("レイヤの設定", () => this.SelectCutLayerButtonClick));
				plane.DropDownItems.Add(this.CreateItem("削除", () => this.SelectCutDeleteButtonClick));
				items.Add(plane);
			}
			this.cutDeleteAllItem.Visible = cutPlanes.Count > 0;
			this.Replace(ref this.cutPlaneItems, items.ToArray());
		}

		/// <summary>Places the menu at a screen point, kept inside the working area.</summary>
		public void UpdateBounds(Point location)
		{
			Rectangle bounds = new Rectangle(location, this.Size);
			this.Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(bounds);
		}

		/// <summary>Shows the menu where UpdateBounds placed it.</summary>
		public void Show(Control owner)
		{
			base.Show(owner, owner.PointToClient(this.Bounds.Location));
		}
	}
}
