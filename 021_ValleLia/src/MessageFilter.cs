/*
 * Intercepts Windows messages for the whole application before they are dispatched. While a script
 * runs, or while the progress bar is active and not stopped, it swallows mouse, keyboard and
 * system-command input. Other input goes to one handler per message kind. Scroll and wheel
 * messages are redirected to the panel under the mouse, which is stored on the main form, or to
 * the active form's focused control. Enter moves focus through IMoveFocusByEnterKey groups, grid
 * cells or an OK button, and Escape cancels a grid cell edit. Returning true stops the message
 * from being dispatched.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms.Docking;
using ValleLia.Shading;
using ValleLia.Tools;
using DataGridView = System.Windows.Forms.DataGridView;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia
{
	public partial class MessageFilter : IMessageFilter
	{
		/// <summary>
		/// The main form is kept so that each message can update its exit-wait fields and its input
		/// flag.
		/// </summary>
		public MessageFilter(MainForm mainForm)
		{
			this.mainForm = mainForm;
		}

		public virtual bool PreFilterMessage(ref Message m)
		{
			// Under a network license, any mouse, non-client mouse or keyboard message other than
			// a plain move (512 or 160) resets the exit-wait start time and records which message
			// reset it.
			if (Application.Info.NetworkLicense)
			{
				if ((m.Msg >= 512 && m.Msg <= 525) || (m.Msg >= 160 && m.Msg <= 173) || (m.Msg >= 256 && m.Msg <= 264))
				{
					if (m.Msg != 512 && m.Msg != 160)
					{
						this.mainForm.ExitWaitingStartTime = 0L;
						this.mainForm.ExitWaitingStartTimeClearMsg = m.Msg;
					}
				}
			}
			// This input flag is set for moves too, whatever the license.
			if ((m.Msg >= 512 && m.Msg <= 525) || (m.Msg >= 160 && m.Msg <= 173) || (m.Msg >= 256 && m.Msg <= 264))
			{
				this.mainForm.ReceivedMouseAndKeyMessageInPreFilter = true;
			}
			// While a script runs, mouse, keyboard and WM_SYSCOMMAND (274) messages are all
			// swallowed. An Escape key-down (256 with WParam 27) is still passed to the progress
			// bar first.
			if (Application.Script.Start)
			{
				if ((m.Msg >= 512 && m.Msg <= 525) || (m.Msg >= 160 && m.Msg <= 173))
				{
					return true;
				}
				if (m.Msg >= 256 && m.Msg <= 264)
				{
					if (m.Msg == 256 && m.WParam.ToInt64() == 27L)
					{
						Application.ProgressBar.EscapeKeyDown();
					}
					return true;
				}
				if (m.Msg == 274)
				{
					return true;
				}
			}
			// The same blocking applies while the progress bar is active, except for messages
			// aimed at controls inside its dialog, which pass so the dialog stays usable.
			if (Application.ProgressBar.Enabled && !Application.ProgressBar.Stop)
			{
				if (Application.ProgressBar.Dialog != null)
				{
					// FromChildHandle returns null for windows that no .NET control owns, and such
					// messages fall through to the blocking below.
					Control control = Control.FromChildHandle(m.HWnd);
					if (control != null)
					{
						Form form = control.TopLevelControl as Form;
						if (Application.ProgressBar.Dialog == form)
						{
							return false;
						}
					}
				}
				if ((m.Msg >= 512 && m.Msg <= 525) || (m.Msg >= 160 && m.Msg <= 173))
				{
					// Blocked mouse input shows the wait cursor as feedback.
					Cursor.Current = Application.Cursors["WaitCursor"];
					return true;
				}
				if (m.Msg >= 256 && m.Msg <= 264)
				{
					if (m.Msg == 256 && m.WParam.ToInt64() == 27L)
					{
						Application.ProgressBar.EscapeKeyDown();
					}
					return true;
				}
				if (m.Msg == 274)
				{
					return true;
				}
			}
			// WM_HSCROLL (276) and WM_VSCROLL (277).
			if (m.Msg == 276 || m.Msg == 277)
			{
				return this.ScrollFilterMessage(ref m);
			}
			if (m.Msg == 522)
			{
				return this.MouseWheelFilterMessage(ref m);
			}
			if (m.Msg == 512 || m.Msg == 160)
			{
				return this.MouseMoveFilterMessage(ref m);
			}
			// Button-down and double-click messages, in both the client and non-client areas.
			if (m.Msg == 513 || m.Msg == 516 || m.Msg == 519 || m.Msg == 523 || m.Msg == 161 || m.Msg == 164 || m.Msg == 167 || m.Msg == 171 || m.Msg == 515 || m.Msg == 518 || m.Msg == 521 || m.Msg == 525 || m.Msg == 163 || m.Msg == 166 || m.Msg == 169 || m.Msg == 173)
			{
				return this.MouseDownFilterMessage(ref m);
			}
			if (m.Msg == 256)
			{
				return this.KeyDownFilterMessage(ref m);
			}
			return false;
		}

		/// <summary>
		/// The scroll is handled only when the panel under the mouse is a UserControl and
		/// FormManager holds no forms, or when it is some other Control. Otherwise the method
		/// returns false and the message proceeds.
		/// </summary>
		private bool ScrollFilterMessage(ref Message m)
		{
			IMouseEnterPanel mouseEnterPanel = Application.MainForm.MouseEnterPanel;
			UserControl userControl = mouseEnterPanel as UserControl;
			Control control = mouseEnterPanel as Control;
			if ((userControl != null && Application.FormManager.Count == 0) || (userControl == null && control != null))
			{
				// The low word of WParam is the scroll request: 0 and 1 are line up and down, 2
				// and 3 are page up and down.
				int scrollRequest = (int)(m.WParam.ToInt64() & 65535L);
				if (Application.StaticSettings.PerformZoomByScroll)
				{
					if (scrollRequest == 0 || scrollRequest == 1 || scrollRequest == 2 || scrollRequest == 3)
					{
						// Requests are counted in Module1 so the count survives across messages.
						// For example, with MouseWheelScrollLines at 3, the first two requests
						// only count. The third fires one wheel event of MouseWheelScrollDelta,
						// negated for the down requests 1 and 3, and resets the count.
						Module1.mmc_scroll_mouse_count++;
						if (Module1.mmc_scroll_mouse_count >= SystemInformation.MouseWheelScrollLines)
						{
							Module1.mmc_scroll_mouse_count = 0;
							int wheelDelta = SystemInformation.MouseWheelScrollDelta;
							if (scrollRequest == 1 || scrollRequest == 3)
							{
								wheelDelta = -wheelDelta;
							}
							Point pt = Control.MousePosition;
							// The mouse position is converted to the panel's client coordinates
							// before it is passed on.
							Point delta = control.PointToClient(pt);
							mouseEnterPanel.OnMouseWheel(delta, wheelDelta);
						}
					}
				}
				else
				{
					DrawingPanel drawingPanel = mouseEnterPanel as DrawingPanel;
					if (drawingPanel != null)
					{
						// Without zoom-by-scroll, a DrawingPanel pans: 32 pixels per line, or the
						// panel's full height or width per page, positive for up or left. Any
						// other request leaves the delta at Point.Empty.
						Point delta2 = Point.Empty;
						if (scrollRequest == 0)
						{
							if (m.Msg == 277)
							{
								delta2.Y = 32;
							}
							else
							{
								delta2.X = 32;
							}
						}
						else if (scrollRequest == 1)
						{
							if (m.Msg == 277)
							{
								delta2.Y = -32;
							}
							else
							{
								delta2.X = -32;
							}
						}
						else if (scrollRequest == 2)
						{
							if (m.Msg == 277)
							{
								delta2.Y = drawingPanel.Height;
							}
							else
							{
								delta2.X = drawingPanel.Width;
							}
						}
						else if (scrollRequest == 3)
						{
							if (m.Msg == 277)
							{
								delta2.Y = -drawingPanel.Height;
							}
							else
							{
								delta2.X = -drawingPanel.Width;
							}
						}
						drawingPanel.Scroll(delta2);
					}
				}
				// The message is consumed even when nothing acted, for example when the panel is
				// not a DrawingPanel.
				return true;
			}
			return false;
		}

		/// <summary>
		/// The method is unsafe because of the pointer cast needed for SendMessageW.
		/// </summary>
		private unsafe bool MouseWheelFilterMessage(ref Message m)
		{
			// With TakeWheelMessage, the panel under the mouse gets the wheel instead of the
			// focused window. A TabPanel always gets it. Other panels get it only when the message
			// isn't already addressed to them, and a UserControl only when FormManager has no
			// forms.
			if (Application.StaticSettings.TakeWheelMessage)
			{
				IMouseEnterPanel mouseEnterPanel = Application.MainForm.MouseEnterPanel;
				UserControl userControl = mouseEnterPanel as UserControl;
				if (userControl != null)
				{
					if (Application.FormManager.Count == 0 && userControl.Handle != m.HWnd)
					{
						mouseEnterPanel.OnMouseWheel(ref m);
						return true;
					}
				}
				else if (mouseEnterPanel != null)
				{
					if (mouseEnterPanel is TabPanel)
					{
						mouseEnterPanel.OnMouseWheel(ref m);
						return true;
					}
					Control panelControl = mouseEnterPanel as Control;
					if (panelControl != null && panelControl.Handle != m.HWnd)
					{
						mouseEnterPanel.OnMouseWheel(ref m);
						return true;
					}
				}
			}
			// Otherwise the target is the active form's deepest focused control, found by
			// following ActiveControl through nested containers until it reaches a control that is
			// not a container.
			Form form = Form.ActiveForm;
			if (form != null && form.Handle != m.HWnd)
			{
				ContainerControl containerControl = form;
				Control control = form;
				while (containerControl.ActiveControl != null)
				{
					control = containerControl.ActiveControl;
					containerControl = (containerControl.ActiveControl as ContainerControl);
					if (containerControl == null)
					{
						break;
					}
				}
				Control control2 = Control.FromChildHandle(m.HWnd);
				if (control2 != null)
				{
					// A message already aimed at that control goes through unchanged.
					if (control2 == control)
					{
						return false;
					}
					// Walking up from the target, parent ends non-null only when the target lies
					// inside the active form.
					Control parent = control2;
					while (parent != null && parent != form)
					{
						parent = parent.Parent;
					}
					// Inside the active form, the message is left alone unless the focused control
					// is a dropped-down ComboBox, which then gets the wheel resent to it.
					if (parent != null)
					{
						ComboBox comboBox = control as ComboBox;
						if (comboBox == null || !comboBox.DroppedDown)
						{
							return false;
						}
					}
					else if (typeof(MainForm).IsInstanceOfType(form) || typeof(SubForm).IsInstanceOfType(form) || typeof(FloatingForm).IsInstanceOfType(form) || typeof(ShadingForm).IsInstanceOfType(form) || typeof(CatendaHubForm).IsInstanceOfType(form))
					{
						// When the target is outside the active form but both windows are among
						// the application's own form types, the message is dispatched normally.
						if (typeof(MainForm).IsInstanceOfType(control2.TopLevelControl) || typeof(SubForm).IsInstanceOfType(control2.TopLevelControl) || typeof(FloatingForm).IsInstanceOfType(control2.TopLevelControl) || typeof(ShadingForm).IsInstanceOfType(control2.TopLevelControl) || typeof(CatendaHubForm).IsInstanceOfType(control2.TopLevelControl))
						{
							return false;
						}
					}
				}
				// The wheel is resent with its original parameters to the focused control, unless
				// that control is disabled. The original message is consumed either way.
				if (control.Enabled)
				{
					Module1.SendMessageW((HWND__*)control.Handle.ToPointer(), 522U, (ulong)m.WParam.ToInt64(), m.LParam.ToInt64());
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only Enter (13) and Escape (27) are handled here; every other key passes through.
		/// </summary>
		private bool KeyDownFilterMessage(ref Message m)
		{
			if (m.WParam.ToInt32() == 13)
			{
				// The high bit of GetKeyState for Ctrl (17) means the key is held, so Ctrl+Enter
				// passes through untouched.
				if ((Module1.GetKeyState(17) & 128) != 0)
				{
					return false;
				}
				Control control = Control.FromChildHandle(m.HWnd);
				if (control == null)
				{
					return false;
				}
				// list holds the focused control and its ancestors, innermost first. It stops
				// before MainForm, or at the top of a chain that never reaches it.
				Control control2 = control;
				List<Control> list = new List<Control>();
				while (control2 != Application.MainForm)
				{
					list.Add(control2);
					control2 = control2.Parent;
					if (control2 == null)
					{
						break;
					}
				}
				// Buttons keep their default Enter behaviour.
				if (control is Button || control is FlatButton || control is ImageButton)
				{
					return false;
				}
				// Enter stays a newline inside any multiline TextBox ancestor.
				foreach (Control item in list)
				{
					TextBox textBox = item as TextBox;
					if (textBox != null && textBox.AcceptsReturn)
					{
						return false;
					}
				}
				// Only the innermost grid is considered. An open editor in programmatic or F2 edit
				// mode is committed. Otherwise a selected cell off the last row lets Enter pass to
				// the grid; with RowCount 5, selecting row 2 returns false, while selecting only
				// row 4 clears the selection and goes on to focus movement.
				foreach (Control item in list)
				{
					DataGridView dataGridView = item as DataGridView;
					if (dataGridView == null)
					{
						continue;
					}
					if ((dataGridView.EditMode == DataGridViewEditMode.EditProgrammatically || dataGridView.EditMode == DataGridViewEditMode.EditOnF2) && dataGridView.EditingControl != null)
					{
						dataGridView.EndEdit();
						return true;
					}
					if (dataGridView.SelectedCells.Count > 0)
					{
						for (int i = 0; i < dataGridView.SelectedCells.Count; i++)
						{
							if (dataGridView.SelectedCells[i].RowIndex != dataGridView.RowCount - 1)
							{
								return false;
							}
						}
					}
					ValleLia.Forms.Controls.DataGridView dataGridView2 = dataGridView as ValleLia.Forms.Controls.DataGridView;
					if (dataGridView2 == null || !dataGridView2.NotClearLastSelectByEnter)
					{
						dataGridView.ClearSelection();
					}
					break;
				}
				// The innermost ancestor implementing IMoveFocusByEnterKey fills the group list
				// that chooses the next control.
				IMoveFocusByEnterKey moveFocusByEnterKey = null;
				foreach (Control control3 in list)
				{
					moveFocusByEnterKey = (control3 as IMoveFocusByEnterKey);
					if (moveFocusByEnterKey != null)
					{
						break;
					}
				}
				if (moveFocusByEnterKey != null)
				{
					MoveFocusByEnterKeyGroupList movFocGroupList = new MoveFocusByEnterKeyGroupList();
					moveFocusByEnterKey.MoveFocusByEnterKey(movFocGroupList);
					// searchState is shared state for GetNext across the chain; -1 means stop searching
					// and let the key through.
					int searchState = 0;
					// Each ancestor, innermost first, is asked for a successor, and the first one
					// found receives focus.
					foreach (Control cNext in list)
					{
						Control next = movFocGroupList.GetNext(cNext, ref searchState);
						if (next != null)
						{
							next.Focus();
							DataGridView dataGridView3 = next as DataGridView;
							if (dataGridView3 != null && dataGridView3.Rows.Count > 0 && dataGridView3.Rows[0].Cells.Count > 0)
							{
								// A grid that gains focus gets its first displayed cell as
								// current, stepping right past read-only cells. If the row ends on
								// a read-only cell, that cell is still selected.
								DataGridViewCell dataGridViewCell = dataGridView3.FirstDisplayedCell;
								if (dataGridViewCell != null)
								{
									while (dataGridViewCell.ReadOnly && dataGridViewCell.ColumnIndex + 1 < dataGridView3.ColumnCount)
									{
										dataGridViewCell = dataGridView3[dataGridViewCell.ColumnIndex + 1, dataGridViewCell.RowIndex];
										if (dataGridViewCell == null)
										{
											break;
										}
									}
								}
								if (dataGridViewCell != null)
								{
									dataGridView3.CurrentCell = dataGridViewCell;
									dataGridView3.CurrentCell.Selected = true;
								}
							}
							return true;
						}
						if (searchState == -1)
						{
							return false;
						}
					}
					// When no ancestor yields a successor, the group's end-focus control is used
					// if it has one.
					Control endFocusControl = movFocGroupList.GetEndFocusControl();
					if (endFocusControl != null)
					{
						endFocusControl.Focus();
						return true;
					}
				}
				// Otherwise the innermost Form ancestor decides. Enter passes through when that
				// form has an AcceptButton. If not, its first visible, enabled direct child Button
				// with DialogResult.OK takes focus and Enter is consumed.
				Form form = null;
				foreach (Control item in list)
				{
					Form form2 = item as Form;
					if (form2 != null)
					{
						form = form2;
						break;
					}
				}
				if (form != null)
				{
					if (form.AcceptButton != null)
					{
						return false;
					}
					foreach (Control formControl in form.Controls)
					{
						Button button = formControl as Button;
						if (button != null && button.Visible && button.Enabled && button.DialogResult == DialogResult.OK)
						{
							button.Focus();
							return true;
						}
					}
				}
			}
			else if (m.WParam.ToInt32() == 27)
			{
				// Escape cancels, then ends, an open cell edit in the nearest DataGridView
				// ancestor below MainForm and consumes the key. CancelEdit runs first so the
				// edited value is discarded before the editor closes.
				Control control4 = Control.FromChildHandle(m.HWnd);
				if (control4 != null)
				{
					while (control4 != Application.MainForm)
					{
						DataGridView dataGridView4 = control4 as DataGridView;
						if (dataGridView4 != null && dataGridView4.EditingControl != null)
						{
							dataGridView4.CancelEdit();
							dataGridView4.EndEdit();
							return true;
						}
						control4 = control4.Parent;
						if (control4 == null)
						{
							break;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Set only in the constructor.
		/// </summary>
		private MainForm mainForm;

		private bool bar;
	}
}
