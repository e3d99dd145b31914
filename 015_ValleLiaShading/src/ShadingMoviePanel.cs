/*
 * Manages the document's movies and the frames of the selected movie, and plays a movie in the
 * shading panel. Picking a movie rebuilds the frame list, and the buttons edit the shared
 * MovieScenes collection in place. Playing hands clones of the frames to the shading panel and
 * starts its timer. After that, playback is driven from outside through SetNextMovie,
 * UpdateSelectedByMoviePlay and StopMovie, which read the panel's remaining frame list against the
 * fields recorded at start. ShadingForm must be set before any frame, play or stop button is used.
 */
namespace ValleLia.Shading
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Application = ValleLia.Application;
	using Label = System.Windows.Forms.Label;
	using CheckBox = System.Windows.Forms.CheckBox;

	/// <summary>
	/// ムービーパネル: the movies of the document (a movie is a named list of frames, each a view
	/// that may refer to a scene's viewpoint), their frames, and playing them in the shading
	/// panel at a speed, once, repeated, or going on to the next movie.
	/// </summary>
	public class ShadingMoviePanel : UserControl
	{
		private ListBox listBoxMovies;
		private ListBox listBoxFrames;
		private Button buttonNewMovie;
		private Button buttonDeleteMovie;
		private Button buttonAddFrame;
		private Button buttonDeleteFrame;
		private Button buttonFrameUp;
		private Button buttonFrameDown;
		private Button buttonPlay;
		private Button buttonStop;
		private TrackBar trackBarSpeed;
		private CheckBox checkBoxRepeat;
		private CheckBox checkBoxNextTab;

		/// <summary>
		/// A null value means there is no document. Each handler and list refresh checks for it.
		/// </summary>
		private MovieScenes movieScenes;

		/// <summary>The movie being played, and its frame count when it started.</summary>
		private MovieScene playingMovie;
		/// <summary>
		/// This is compared with the panel's remaining frame count to work out which frame is
		/// playing.
		/// </summary>
		private int playingFrameCount;

		/// <summary>The shading form the panel works for.</summary>
		public ShadingForm ShadingForm;

		public ShadingMoviePanel()
		{
			this.listBoxMovies = new ListBox { Dock = DockStyle.Top, Height = 100, IntegralHeight = false };
			// Each movie selection rebuilds the frame list, which also updates the enabled state
			// of the buttons.
			this.listBoxMovies.SelectedIndexChanged += (sender, e) => this.UpdateFrameList();
			this.listBoxFrames = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
			this.listBoxFrames.DoubleClick += new EventHandler(this.ListBoxFrames_DoubleClick);

			var movieButtons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
			this.buttonNewMovie = new Button { Text = "新規", Width = 60 };
			this.buttonNewMovie.Click += new EventHandler(this.ButtonNewMovie_Click);
			this.buttonDeleteMovie = new Button { Text = "削除", Width = 60 };
			this.buttonDeleteMovie.Click += new EventHandler(this.ButtonDeleteMovie_Click);
			movieButtons.Controls.AddRange(new Control[] { this.buttonNewMovie, this.buttonDeleteMovie });

			var frameButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
			this.buttonAddFrame = new Button { Text = "追加", Width = 50 };
			this.buttonAddFrame.Click += new EventHandler(this.ButtonAddFrame_Click);
			this.buttonDeleteFrame = new Button { Text = "削除", Width = 50 };
			this.buttonDeleteFrame.Click += new EventHandler(this.ButtonDeleteFrame_Click);
			this.buttonFrameUp = new Button { Text = "↑", Width = 30 };
			this.buttonFrameUp.Click += (sender, e) => this.MoveFrame(-1);
			this.buttonFrameDown = new Button { Text = "↓", Width = 30 };
			this.buttonFrameDown.Click += (sender, e) => this.MoveFrame(1);
			frameButtons.Controls.AddRange(new Control[] { this.buttonAddFrame, this.buttonDeleteFrame, this.buttonFrameUp, this.buttonFrameDown });

			var playPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 86 };
			this.buttonPlay = new Button { Text = "再生", Width = 60 };
			this.buttonPlay.Click += new EventHandler(this.ButtonPlay_Click);
			this.buttonStop = new Button { Text = "停止", Width = 60, Enabled = false };
			// Stop only stops the panel's timer. Resetting playingMovie and the button states is
			// left to StopMovie.
			this.buttonStop.Click += (sender, e) => this.ShadingForm.ShadingPanel.TimerStop();
			this.trackBarSpeed = new TrackBar { Minimum = 1, Maximum = 100, Value = 50, TickFrequency = 10, Width = 200 };
			this.checkBoxRepeat = new CheckBox { Text = "繰り返し再生", AutoSize = true };
			this.checkBoxNextTab = new CheckBox { Text = "次のムービーを再生", AutoSize = true };
			playPanel.Controls.AddRange(new Control[] { this.buttonPlay, this.buttonStop, new Label { Text = "速度", AutoSize = true }, this.trackBarSpeed, this.checkBoxRepeat, this.checkBoxNextTab });

			// WinForms docks in reverse order of addition, so playPanel takes the bottom first.
			// listBoxMovies takes the top, with movieButtons below it, and frameButtons sits above
			// playPanel. listBoxFrames, added first, fills what remains.
			this.Controls.Add(this.listBoxFrames);
			this.Controls.Add(frameButtons);
			this.Controls.Add(movieButtons);
			this.Controls.Add(this.listBoxMovies);
			this.Controls.Add(playPanel);
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The movies of the document; null when there is none.</summary>
		public MovieScenes MovieScenes
		{
			get { return this.movieScenes; }
			set
			{
				this.movieScenes = value;
				// Replacing the collection always reselects the first movie.
				this.UpdateMovieList(0);
			}
		}

		/// <summary>The playing speed (1 to 100).</summary>
		public int Speed
		{
			get { return this.trackBarSpeed.Value; }
			// A TrackBar throws on values outside its range, so the value is clamped first: 150
			// becomes 100 and 0 becomes 1.
			set { this.trackBarSpeed.Value = System.Math.Max(this.trackBarSpeed.Minimum, System.Math.Min(this.trackBarSpeed.Maximum, value)); }
		}

		/// <summary>Whether a movie starts again when it ends.</summary>
		public bool RepeatPlay
		{
			get { return this.checkBoxRepeat.Checked; }
			set { this.checkBoxRepeat.Checked = value; }
		}

		/// <summary>Whether the next movie plays when one ends.</summary>
		public bool NextTabPlay
		{
			get { return this.checkBoxNextTab.Checked; }
			set { this.checkBoxNextTab.Checked = value; }
		}

		private MovieScene SelectedMovie
		{
			get
			{
				int index = this.listBoxMovies.SelectedIndex;
				// The index is checked against the collection as well as the list. With no
				// selection (-1) or no document, the result is null.
				return (this.movieScenes != null && index >= 0 && index < this.movieScenes.Count) ? this.movieScenes[index] : null;
			}
		}

		private void UpdateMovieList(int selectIndex)
		{
			this.listBoxMovies.BeginUpdate();
			this.listBoxMovies.Items.Clear();
			if (this.movieScenes != null)
			{
				foreach (MovieScene movie in this.movieScenes)
				{
					this.listBoxMovies.Items.Add(movie.Name);
				}
			}
			this.listBoxMovies.EndUpdate();
			if (this.listBoxMovies.Items.Count > 0)
			{
				// The requested index is clamped to the list. After deleting the third of three
				// movies, index 2 becomes 1. Setting SelectedIndex raises SelectedIndexChanged,
				// but an empty list raises nothing, hence the explicit frame refresh below.
				this.listBoxMovies.SelectedIndex = System.Math.Max(0, System.Math.Min(selectIndex, this.listBoxMovies.Items.Count - 1));
			}
			this.UpdateFrameList();
		}

		private void UpdateFrameList()
		{
			// The old frame position is kept so the same row is reselected if it still exists,
			// even when the movie has changed.
			int selected = this.listBoxFrames.SelectedIndex;
			this.listBoxFrames.BeginUpdate();
			this.listBoxFrames.Items.Clear();
			MovieScene movie = this.SelectedMovie;
			if (movie != null)
			{
				foreach (MovieFrame frame in movie)
				{
					this.listBoxFrames.Items.Add(frame.Name);
				}
			}
			this.listBoxFrames.EndUpdate();
			if (selected >= 0 && selected < this.listBoxFrames.Items.Count)
			{
				this.listBoxFrames.SelectedIndex = selected;
			}
			bool hasMovie = movie != null;
			this.buttonDeleteMovie.Enabled = hasMovie;
			this.buttonAddFrame.Enabled = hasMovie;
			// Deleting a frame and playing both need at least one frame.
			this.buttonDeleteFrame.Enabled = hasMovie && movie.Count > 0;
			this.buttonPlay.Enabled = hasMovie && movie.Count > 0;
		}

		/// <summary>The movie list is read again from the document; the first movie is chosen.</summary>
		public void InitializeMovieFrame()
		{
			this.StopMovie();
			this.UpdateMovieList(0);
		}

		/// <summary>
		/// The movie list is read again and the interference movie (the last one whose frames are
		/// interference points) is chosen.
		/// </summary>
		public void UpdateInterferenceMovieFrame()
		{
			int index = 0;
			if (this.movieScenes != null)
			{
				// The break leaves only the inner loop, so the last movie with a nonzero
				// InterferenceID wins. If movies 1 and 3 both have one, index 3 is chosen. If none
				// has one, the first movie is chosen.
				for (int i = 0; i < this.movieScenes.Count; i++)
				{
					foreach (MovieFrame frame in this.movieScenes[i])
					{
						if (frame.InterferenceID != 0)
						{
							index = i;
							break;
						}
					}
				}
			}
			this.UpdateMovieList(index);
		}

		/// <summary>
		/// A scene's viewpoints were reordered or deleted: the frames that refer to the scene follow.
		/// viewpointIndexList[new index] is the old index; a viewpoint gone falls back to the first.
		/// </summary>
		public void ModifySceneViewpoint(Scene scene, int[] viewpointIndexList)
		{
			if (this.movieScenes == null || scene == null || viewpointIndexList == null)
			{
				return;
			}
			foreach (MovieScene movie in this.movieScenes)
			{
				foreach (MovieFrame frame in movie)
				{
					if (frame.RefScene != null && frame.RefScene.Guid == scene.Guid)
					{
						// The old index is looked up in the map. With {2,0,1}, old index 0 is
						// found at position 1. An old index of 3 is not found, gives -1, and falls
						// back to 0.
						int index = Array.IndexOf(viewpointIndexList, frame.RefScene.ViewpointIndex);
						frame.RefScene.ViewpointIndex = index >= 0 ? index : 0;
					}
				}
			}
		}

		private void ButtonNewMovie_Click(object sender, EventArgs e)
		{
			if (this.movieScenes == null)
			{
				return;
			}
			// The new movie is appended and then selected as the last item.
			this.movieScenes.Add(new MovieScene(this.movieScenes.GetNextName()));
			this.UpdateMovieList(this.movieScenes.Count - 1);
		}

		private void ButtonDeleteMovie_Click(object sender, EventArgs e)
		{
			int index = this.listBoxMovies.SelectedIndex;
			if (this.movieScenes == null || index < 0)
			{
				return;
			}
			this.movieScenes.RemoveAt(index);
			// The same index is reselected so the following movie takes the deleted one's row.
			// UpdateMovieList clamps it when the last movie was removed.
			this.UpdateMovieList(index);
		}

		/// <summary>Adds the present view as a frame, referring to the scene shown, if any.</summary>
		private void ButtonAddFrame_Click(object sender, EventArgs e)
		{
			MovieScene movie = this.SelectedMovie;
			if (movie == null)
			{
				return;
			}
			// The frame records the panel's current View under the movie's next name.
			MovieFrame frame = new MovieFrame(this.ShadingForm.ShadingPanel.View, movie.GetNextName());
			int viewpointIndex = 0;
			// GetCurrentScene fills viewpointIndex through the ref argument.
			Scene scene = this.ShadingForm.GetCurrentScene(ref viewpointIndex);
			if (scene != null)
			{
				frame.SetRefScene(scene, viewpointIndex);
			}
			int index = this.listBoxFrames.SelectedIndex;
			// The frame goes after the selected one unless nothing or the last frame is selected.
			// With 4 frames and frame 1 selected, it is inserted at 2. With frame 3 selected, it
			// is appended at 4.
			if (index >= 0 && index < movie.Count - 1)
			{
				movie.Insert(index + 1, frame);
				index++;
			}
			else
			{
				movie.Add(frame);
				index = movie.Count - 1;
			}
			this.UpdateFrameList();
			// UpdateFrameList restored the old row, so the new frame is selected explicitly.
			this.listBoxFrames.SelectedIndex = index;
		}

		private void ButtonDeleteFrame_Click(object sender, EventArgs e)
		{
			MovieScene movie = this.SelectedMovie;
			int index = this.listBoxFrames.SelectedIndex;
			if (movie == null || index < 0)
			{
				return;
			}
			movie.RemoveAt(index);
			this.UpdateFrameList();
			if (this.listBoxFrames.Items.Count > 0)
			{
				// This selects the frame that moved into the deleted slot, or the new last frame
				// when the last one was deleted.
				this.listBoxFrames.SelectedIndex = System.Math.Min(index, this.listBoxFrames.Items.Count - 1);
			}
		}

		private void MoveFrame(int step)
		{
			MovieScene movie = this.SelectedMovie;
			int index = this.listBoxFrames.SelectedIndex;
			// Moving the first frame up or the last frame down does nothing.
			if (movie == null || index < 0 || index + step < 0 || index + step >= movie.Count)
			{
				return;
			}
			movie.IndexMove(index, index + step);
			this.UpdateFrameList();
			this.listBoxFrames.SelectedIndex = index + step;
		}

		/// <summary>Shows the frame: its scene's viewpoint, then its view.</summary>
		private void ListBoxFrames_DoubleClick(object sender, EventArgs e)
		{
			MovieScene movie = this.SelectedMovie;
			int index = this.listBoxFrames.SelectedIndex;
			if (movie == null || index < 0)
			{
				return;
			}
			MovieFrame frame = movie[index];
			// The scene viewpoint is applied before the frame's own View, so the stored view is
			// what ends up shown.
			Scene scene = frame.GetScene(this.ShadingForm.ScenePanel.Scenes);
			if (scene != null)
			{
				this.ShadingForm.ChangeSceneViewpoint(scene, frame.RefScene.ViewpointIndex);
			}
			this.ShadingForm.ShadingPanel.View = frame.View;
		}

		private void ButtonPlay_Click(object sender, EventArgs e)
		{
			MovieScene movie = this.SelectedMovie;
			if (movie != null && movie.Count > 0)
			{
				this.StartMovie(movie);
			}
		}

		/// <summary>Hands the movie's frames to the shading panel and starts its timer.</summary>
		private void StartMovie(MovieScene movie)
		{
			ShadingPanel panel = this.ShadingForm.ShadingPanel;
			List<MovieFrame> frames = new List<MovieFrame>();
			bool interference = false;
			foreach (MovieFrame frame in movie)
			{
				// The panel receives clones, not the movie's own frame objects. Any frame with a
				// nonzero InterferenceID switches the panel to interference playback.
				frames.Add(frame.Clone());
				interference |= frame.InterferenceID != 0;
			}
			this.playingMovie = movie;
			this.playingFrameCount = frames.Count;
			panel.IsInterference = interference;
			panel.MovieFrames = frames;
			panel.FirstMovieFrame = true;
			panel.MoviePositonTime = 0;
			panel.MovieSleep = true;
			panel.MovieNextScene = new MoviePlayInfo();
			// The first frame's scene data is prepared and its view shown before the timer starts.
			panel.MovieNextScene.Update(frames[0], this.ShadingForm.ScenePanel.Scenes);
			panel.View = frames[0].View;
			panel.TimerStart(ShadingPanel.ActionTypes.MoviePlay);
			this.buttonPlay.Enabled = false;
			this.buttonStop.Enabled = true;
			// The panel's list still holds every frame here, so the computed index is 0 and the
			// first frame is selected.
			this.UpdateSelectedByMoviePlay();
		}

		/// <summary>
		/// The last frame of the movie is reached: it starts again, or the next movie starts, or
		/// the frames run out and the panel stops.
		/// </summary>
		public void SetNextMovie()
		{
			ShadingPanel panel = this.ShadingForm.ShadingPanel;
			MovieScene next = null;
			// Repeat takes precedence over going on to the next movie.
			if (this.RepeatPlay)
			{
				next = this.playingMovie;
			}
			else if (this.NextTabPlay && this.movieScenes != null && this.playingMovie != null)
			{
				// The loop stops one short of the end, so the last movie has no next movie.
				// Selecting the next movie in the list also rebuilds its frame list, so the
				// selection stays in step with what plays.
				for (int i = 0; i < this.movieScenes.Count - 1; i++)
				{
					if (ReferenceEquals(this.movieScenes[i], this.playingMovie))
					{
						next = this.movieScenes[i + 1];
						this.listBoxMovies.SelectedIndex = i + 1;
						break;
					}
				}
			}
			panel.MovieFrames.Clear();
			if (next == null || next.Count == 0)
			{
				return;
			}
			foreach (MovieFrame frame in next)
			{
				panel.MovieFrames.Add(frame.Clone());
			}
			this.playingMovie = next;
			this.playingFrameCount = panel.MovieFrames.Count;
			panel.FirstMovieFrame = true;
			// MovieNextScene is only updated when StartMovie has created it.
			if (panel.MovieNextScene != null)
			{
				panel.MovieNextScene.Update(panel.MovieFrames[0], this.ShadingForm.ScenePanel.Scenes);
			}
		}

		/// <summary>The frame being played is chosen in the list.</summary>
		public void UpdateSelectedByMoviePlay()
		{
			List<MovieFrame> frames = this.ShadingForm.ShadingPanel.MovieFrames;
			// The list selection follows playback only while the playing movie is the selected
			// one.
			if (frames == null || this.playingMovie == null || !ReferenceEquals(this.playingMovie, this.SelectedMovie))
			{
				return;
			}
			// The index is the number of frames no longer in the panel's list. With 10 frames at
			// start and 7 left, row 3 is chosen.
			int index = this.playingFrameCount - frames.Count;
			if (index >= 0 && index < this.listBoxFrames.Items.Count)
			{
				this.listBoxFrames.SelectedIndex = index;
			}
		}

		/// <summary>The play ended (the panel's timer stopped).</summary>
		public void StopMovie()
		{
			this.playingMovie = null;
			this.buttonStop.Enabled = false;
			MovieScene movie = this.SelectedMovie;
			// Play is enabled again only if the selected movie has at least one frame.
			this.buttonPlay.Enabled = movie != null && movie.Count > 0;
		}
	}
}
