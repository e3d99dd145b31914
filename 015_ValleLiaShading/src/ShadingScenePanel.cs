namespace ValleLia.Shading
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Application = ValleLia.Application;
	using ComboBox = System.Windows.Forms.ComboBox;

	/// <summary>
	/// シーンパネル: the saved scenes of the document by tab, shown with their pictures. A scene is
	/// shown in the CG on a double click; new scenes are taken from the CG and edited in the
	/// markup panel; scenes are renamed, deleted and saved to a scene file.
	/// </summary>
	public class ShadingScenePanel : UserControl
	{
		private ComboBox comboBoxTab;
		private ListView listViewScenes;
		private ImageList imageList;
		private Button buttonAdd;
		private Button buttonEdit;
		private Button buttonDelete;
		private Button buttonRename;
		private Button buttonSave;

		private Scenes scenes;

		/// <summary>The shading form the panel works for.</summary>
		public ShadingForm ShadingForm;

		/// <summary>The size of a scene's picture.</summary>
		public static Size ThumbnailSize
		{
			get { return new Size(200, 150); }
		}

		public ShadingScenePanel()
		{
			this.comboBoxTab = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			this.comboBoxTab.SelectedIndexChanged += (sender, e) => this.UpdateList(null);
			this.imageList = new ImageList { ImageSize = new Size(100, 75), ColorDepth = ColorDepth.Depth24Bit };
			this.listViewScenes = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.LargeIcon, LargeImageList = this.imageList, MultiSelect = false, HideSelection = false };
			this.listViewScenes.DoubleClick += (sender, e) => this.ShowSelectedScene();
			this.listViewScenes.SelectedIndexChanged += (sender, e) => this.UpdateButtons();

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
			this.buttonAdd = new Button { Text = "追加", Width = 50 };
			this.buttonAdd.Click += new EventHandler(this.ButtonAdd_Click);
			this.buttonEdit = new Button { Text = "編集", Width = 50 };
			this.buttonEdit.Click += new EventHandler(this.ButtonEdit_Click);
			this.buttonDelete = new Button { Text = "削除", Width = 50 };
			this.buttonDelete.Click += new EventHandler(this.ButtonDelete_Click);
			this.buttonRename = new Button { Text = "名前", Width = 50 };
			this.buttonRename.Click += new EventHandler(this.ButtonRename_Click);
			this.buttonSave = new Button { Text = "保存", Width = 50 };
			this.buttonSave.Click += (sender, e) => this.SaveRebroScene(false);
			buttons.Controls.AddRange(new Control[] { this.buttonAdd, this.buttonEdit, this.buttonDelete, this.buttonRename, this.buttonSave });

			this.Controls.Add(this.listViewScenes);
			this.Controls.Add(this.comboBoxTab);
			this.Controls.Add(buttons);
			Application.DpiHelper.SetupDefaultFont(this);
			this.UpdateButtons();
		}

		/// <summary>The scenes of the document; null when there is none.</summary>
		public Scenes Scenes
		{
			get { return this.scenes; }
			set
			{
				this.scenes = value;
				this.UpdateTabs(this.comboBoxTab.SelectedItem as string);
			}
		}

		private string CurrentTabName
		{
			get { return this.comboBoxTab.SelectedItem as string; }
		}

		private Scene SelectedScene
		{
			get { return this.listViewScenes.SelectedItems.Count > 0 ? this.listViewScenes.SelectedItems[0].Tag as Scene : null; }
		}

		/// <summary>The tabs in the scenes' tab order, then any tab only a scene names.</summary>
		private void UpdateTabs(string selectTab)
		{
			this.comboBoxTab.BeginUpdate();
			this.comboBoxTab.Items.Clear();
			if (this.scenes != null)
			{
				foreach (string tab in this.scenes.TabOrder)
				{
					this.comboBoxTab.Items.Add(tab);
				}
				foreach (string tab in this.scenes.GetTabNames())
				{
					if (!this.comboBoxTab.Items.Contains(tab))
					{
						this.comboBoxTab.Items.Add(tab);
					}
				}
			}
			this.comboBoxTab.EndUpdate();
			int index = selectTab == null ? -1 : this.comboBoxTab.Items.IndexOf(selectTab);
			if (index < 0 && this.comboBoxTab.Items.Count > 0)
			{
				index = 0;
			}
			this.comboBoxTab.SelectedIndex = index;
			this.UpdateList(null);
		}

		/// <summary>The scenes of the tab chosen, with their pictures.</summary>
		private void UpdateList(Scene select)
		{
			this.listViewScenes.BeginUpdate();
			this.listViewScenes.Items.Clear();
			foreach (Image image in this.imageList.Images)
			{
				image.Dispose();
			}
			this.imageList.Images.Clear();
			string tab = this.CurrentTabName;
			if (this.scenes != null && tab != null)
			{
				foreach (Scene scene in this.scenes)
				{
					if (scene.TabName != tab)
					{
						continue;
					}
					int imageIndex = -1;
					if (scene.Thumbnail != null)
					{
						this.imageList.Images.Add(new Bitmap(scene.Thumbnail, this.imageList.ImageSize));
						imageIndex = this.imageList.Images.Count - 1;
					}
					ListViewItem item = new ListViewItem(scene.Name, imageIndex);
					item.Tag = scene;
					this.listViewScenes.Items.Add(item);
					if (ReferenceEquals(scene, select))
					{
						item.Selected = true;
						item.EnsureVisible();
					}
				}
			}
			this.listViewScenes.EndUpdate();
			this.UpdateButtons();
		}

		private void UpdateButtons()
		{
			bool hasDocument = this.scenes != null && this.ShadingForm != null && this.ShadingForm.ShadingDocument != null;
			bool selected = this.SelectedScene != null;
			this.buttonAdd.Enabled = hasDocument;
			this.buttonEdit.Enabled = hasDocument && selected;
			this.buttonDelete.Enabled = hasDocument && selected;
			this.buttonRename.Enabled = hasDocument && selected;
			this.buttonSave.Enabled = hasDocument && this.scenes.Count > 0;
		}

		/// <summary>Chooses the scene (and its tab) in the panel.</summary>
		public void SetFocus(Scene scene)
		{
			if (scene == null || this.scenes == null)
			{
				return;
			}
			int index = this.comboBoxTab.Items.IndexOf(scene.TabName);
			if (index >= 0 && index != this.comboBoxTab.SelectedIndex)
			{
				this.comboBoxTab.SelectedIndex = index;
			}
			this.UpdateList(scene);
		}

		/// <summary>Takes a scene away (a new scene whose editing was cancelled).</summary>
		public void RemoveScene(Scene scene)
		{
			if (this.scenes == null || scene == null)
			{
				return;
			}
			this.scenes.Remove(scene);
			this.UpdateTabs(this.CurrentTabName);
		}

		/// <summary>Puts a scene back in the place of another (the copy before a cancelled edit).</summary>
		public void ReplaceScene(Scene oldScene, Scene newScene)
		{
			if (this.scenes == null || oldScene == null || newScene == null)
			{
				return;
			}
			this.scenes.ReplaceByTab(oldScene, newScene);
			this.UpdateTabs(this.CurrentTabName);
			this.SetFocus(newScene);
		}

		/// <summary>Takes the pictures of the scenes again from their viewpoints.</summary>
		public void UpdateThumbnail(List<Scene> scenes)
		{
			if (scenes == null || this.ShadingForm == null)
			{
				return;
			}
			foreach (Scene scene in scenes)
			{
				Bitmap thumbnail = this.ShadingForm.CaptureSceneViewpoint(scene, scene.Viewpoints.CurrentIndex, ThumbnailSize);
				if (thumbnail != null)
				{
					if (scene.Thumbnail != null)
					{
						scene.Thumbnail.Dispose();
					}
					scene.Thumbnail = thumbnail;
				}
			}
			this.UpdateList(this.SelectedScene);
		}

		/// <summary>Whether the panel's commands can be used (not while a scene is edited).</summary>
		public void CommentPanelActivate(bool active)
		{
			this.listViewScenes.Enabled = active;
			this.comboBoxTab.Enabled = active;
			if (active)
			{
				this.UpdateList(this.SelectedScene);
			}
			else
			{
				this.buttonAdd.Enabled = false;
				this.buttonEdit.Enabled = false;
				this.buttonDelete.Enabled = false;
				this.buttonRename.Enabled = false;
				this.buttonSave.Enabled = false;
			}
		}

		/// <summary>Shows the chosen scene's current viewpoint in the CG.</summary>
		private void ShowSelectedScene()
		{
			Scene scene = this.SelectedScene;
			if (scene != null && this.ShadingForm != null)
			{
				this.ShadingForm.ChangeSceneViewpoint(scene, scene.Viewpoints.CurrentIndex);
			}
		}

		/// <summary>A new scene from the CG as it is, in the tab chosen, edited at once.</summary>
		private void ButtonAdd_Click(object sender, EventArgs e)
		{
			if (this.scenes == null || this.ShadingForm == null || this.ShadingForm.ShadingDocument == null)
			{
				return;
			}
			Scene last = this.SelectedScene;
			Scene scene = this.ShadingForm.GetCurrentStatus();
			// The markup shown now stays with its own scene; the new scene starts from a copy.
			MarkupItems markupItems = scene.DefaultViewpoint.MarkupItems;
			scene.DefaultViewpoint.MarkupItems = markupItems != null ? markupItems.Clone() : new MarkupItems();
			scene.Thumbnail = this.ShadingForm.ShadingPanel.GetThumbnail(ThumbnailSize);
			scene.Name = this.scenes.GetNewName();
			scene.TabName = this.CurrentTabName ?? "";
			scene.CreationAuthor = Application.Parameters.GetString("ShadingMarkup.CreationAuthor", "");
			scene.Date = DateTime.Now;
			scene.IsNew = true;
			scene.IsAddMode = true;
			if (!this.scenes.TabOrder.Contains(scene.TabName))
			{
				this.scenes.TabOrder.Add(scene.TabName);
			}
			this.scenes.AddByTab(scene);
			this.UpdateTabs(scene.TabName);
			this.SetFocus(scene);
			this.ShadingForm.StartMarkupMode(scene, last);
		}

		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			Scene scene = this.SelectedScene;
			if (scene != null && this.ShadingForm != null)
			{
				scene.IsAddMode = false;
				this.ShadingForm.StartMarkupMode(scene, scene);
			}
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			Scene scene = this.SelectedScene;
			if (scene == null)
			{
				return;
			}
			if (Application.MessageBox.Show(string.Format("シーン「{0}」を削除しますか？", scene.Name), "シーンの削除", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
			{
				return;
			}
			this.scenes.Remove(scene);
			this.ShadingForm.ShadingDocument.Document.SetDirtyOfShadingScene();
			this.UpdateTabs(this.CurrentTabName);
		}

		private void ButtonRename_Click(object sender, EventArgs e)
		{
			Scene scene = this.SelectedScene;
			if (scene == null)
			{
				return;
			}
			using (ShadingSceneNameChangeDialog dialog = new ShadingSceneNameChangeDialog())
			{
				dialog.SceneName = scene.Name;
				if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK && !string.IsNullOrEmpty(dialog.SceneName) && dialog.SceneName != scene.Name)
				{
					scene.Name = dialog.SceneName;
					scene.NeedSaveByViewer = true;
					this.ShadingForm.ShadingDocument.Document.SetDirtyOfShadingScene();
					this.UpdateList(scene);
				}
			}
		}

		/// <summary>
		/// Saves the scenes chosen in the select dialog to a scene file. With isSelectUpdateScenes
		/// only the scenes changed since the last save start chosen. False when nothing is saved.
		/// </summary>
		public bool SaveRebroScene(bool isSelectUpdateScenes)
		{
			if (this.scenes == null || this.scenes.Count == 0 || this.ShadingForm == null || this.ShadingForm.ShadingDocument == null)
			{
				return false;
			}
			Scenes outputScenes;
			using (ShadingSceneSelectDialog dialog = new ShadingSceneSelectDialog(this.scenes, ShadingSceneSelectDialog.OperationType.SaveRebroScene))
			{
				if (isSelectUpdateScenes)
				{
					dialog.SetTabCheckedOnlyUpdateScenes();
				}
				if (Application.ModalDialog.Show(dialog, this, "ShadingSceneSelectDialog.Size") != DialogResult.OK)
				{
					return false;
				}
				outputScenes = dialog.GetOutputScenes();
			}
			if (outputScenes.Count == 0)
			{
				return false;
			}
			using (SaveFileDialog saveDialog = new SaveFileDialog())
			{
				saveDialog.Filter = "シーンファイル (*.scene)|*.scene";
				saveDialog.DefaultExt = "scene";
				if (Application.ModalDialog.Show(saveDialog, this) != DialogResult.OK)
				{
					return false;
				}
				var converters = this.ShadingForm.ShadingDocument.Document.GetLayerNameToLayerIdConverters();
				return outputScenes.Save(saveDialog.FileName, converters);
			}
		}

		public void AcquireParameters()
		{
			string tab = Application.Parameters.GetString("ShadingScenePanel.TabName", "");
			if (!string.IsNullOrEmpty(tab))
			{
				int index = this.comboBoxTab.Items.IndexOf(tab);
				if (index >= 0)
				{
					this.comboBoxTab.SelectedIndex = index;
				}
			}
		}

		public void UpdateParameters()
		{
			Application.Parameters.set_String("ShadingScenePanel.TabName", this.CurrentTabName ?? "");
		}
	}
}
