/*
 * Adds a user-typed subscript text to each selected symbol, with a live preview. OnInitialize
 * builds a text panel and a format panel. OnStart opens a text dialog over the drawing panel.
 * Every edit in the dialog or either panel calls AddSubScript, which takes back the previous
 * preview and adds the subscript again. The format can be picked up with the dropper from a text
 * entity or from another symbol's first subscript. When the dialog closes, the changes are flushed
 * only on an OK result; the command then clears its selection and ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing.Text;

namespace ValleLia.Commands.Electric
{
	public partial class SymbolSubScriptAdd : Command
	{
		/// <summary>
		/// Used only in the error message shown when adding fails.
		/// </summary>
		private const int maxSubScriptCount = 6;
		
		/// <summary>
		/// The selection the command works on, kept from OnInitialize. Both AddSubScript and the
		/// dropper target read it, and TextEditDialogClosed clears it.
		/// </summary>
		private SelectEntity cmdSelectEntity;

		/// <summary>
		/// Both panels stay null until OnInitialize, and OnStart and the event handlers read them,
		/// so OnInitialize must run first.
		/// </summary>
		private SymbolSubScriptAddPanel panel = null;
		private SymbolSubScriptAddTextFormatPanel formatPanel = null;
		private SymbolSubScriptEditDialog textEditDialog = null;
		private bool skipEvent = false;
		
		
		public SymbolSubScriptAdd() : base()
		{
		}
		
		
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// The command always shows; it is enabled only if the selection is non-empty and every
			// selected entity passes CanSelectEntity. One failing entity disables it.
			status.Exists = true;
			status.Enabled = true;
			
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (CanSelectEntity(selectEntity[i].Entity) == false)
					{
						status.Enabled = false;
						
						break;
					}
				}
			}
			else
			{
				status.Enabled = false;
			}
		}
		
		
		/// <summary>
		/// There are two routes to true. An El-box must be an electric design symbol and single in
		/// its current viewport. Any other facility entity must be single and report
		/// EnableSubscript. Non-facility entities always fail.
		/// </summary>
		public static bool CanSelectEntity(DbEntity entity)
		{
			if (entity is FacilityEntity target)
			{
				if (target.IsElBox())
				{
					if (target.IsElectricDesignSymbol() && target.IsSingle(target.CurrentViewportID))
					{
						
						return true;
					}
				}
				else
				{
					if (target.IsSingle(entity.CurrentViewportID))
					{
						return target.EnableSubscript();
					}
				}
			}
			
			
			return false;
		}
		
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Both panels raise ParamChanged into OnParamChanged, so any change to the text or
			// format rebuilds the preview at once.
			this.cmdSelectEntity = selectEntity;
			
			this.panel = new SymbolSubScriptAddPanel();
			this.panel.ParamChanged += OnParamChanged;
			this.AddPanel(this.panel, 20);

			this.formatPanel = new SymbolSubScriptAddTextFormatPanel(this.Settings, this.CurrentViewport.IsPlaneView);
			this.formatPanel.TextFormatSpuitButtonClick += OnTextFormatSpuitButtonClick;
			this.formatPanel.ParamChanged += OnParamChanged;
			this.AddPanel(this.formatPanel, 20);

			return true;
		}
		
		public override void OnStart()
		{
			// The dialog is laid over the drawing panel in screen coordinates. Its text is seeded
			// from the panel, and a first preview is added before it is shown.
			this.textEditDialog = new SymbolSubScriptEditDialog();
			this.textEditDialog.TextChanged += TextEditDialogTextChanged;
			this.textEditDialog.Closed += TextEditDialogClosed;


			var panel = CurrentDrawingPanel;
			if ((panel == null) || !panel.Visible)
			{
				panel = CurrentDrawingPanel;
			}
			this.textEditDialog.Location = panel.PointToScreen(panel.Location);
			this.textEditDialog.Size = panel.Size;
			
			this.textEditDialog.Text = this.panel.SubScriptText;
			AddSubScript();

			
			this.textEditDialog.Show(ValleLia.Application.MainForm);
			this.textEditDialog.SetTextBoxSelectAll();
			
			this.OperationMessage = "Confirm the contents of additional character, and enter.";
		}
		
		public override void OnEnd()
		{
			var dialog = this.textEditDialog;
			if (dialog != null)
			{
				// Cancel is set before Close so TextEditDialogClosed takes the non-OK path and
				// does not flush the preview.
				dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.textEditDialog.Close();
			}
		}
		
		public override void OnEnter()
		{
			// Marking OK before closing lets TextEditDialogClosed commit the subscript.
			this.textEditDialog.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.textEditDialog.Close();
		}
		
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context panel is built on the same two panel instances, so edits there reach the
			// same state.
			var panel = new SymbolSubScriptAddContextPanel(this.panel, this.formatPanel);
			panel.TextFormatSpuitButtonClick += OnTextFormatSpuitButtonClick;
			
			contextForm.Panel = panel;
		}
		
		
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// The dropper accepts only entities that one of OnSpuitedEntity's two branches can
			// read: any Text, or a single facility entity with at least one subscript.
			if (entity is Text)
			{
				return true;
			}
			else if (entity is FacilityEntity target)
			{
				if (target.IsSingle(entity.CurrentViewportID))
				{
					if (target.SymbolSubScriptCount >= 1)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			var retFlag = false;

			// The format is copied for the selection's tracker entity, whose paper or standard
			// mode decides the final size.
			var target = cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
			if (target != null)
			{
				if (CurrentViewport != null)
				{
					// A zero scale would break the divisions below, so the pick is ignored.
					if (CurrentViewport.TransformScale != 0.0d)
					{
						if (entity is Text)
						{
							var ssTextEntity = (Text)entity;

							var setting = this.formatPanel.TextFormat;
							setting.FamilyName = ssTextEntity.FontName;
							
							// Size is first brought to a common value, then converted into the
							// target's mode. For example, a model-mode text with Size 2 and
							// StandardScale 50 gives 100. A standard-mode target with scale 100
							// then gets 1; a paper-mode target with TransformScale 0.02 gets 2.
							double size;
							if (ssTextEntity.ScaleModePaper)
							{
								size = ssTextEntity.Size / CurrentViewport.TransformScale;
							}
							else
							{
								size = ssTextEntity.Size * ssTextEntity.StandardScale;
							}

							if (target.SymbolSubscriptPaperMode)
							{
								size = CurrentViewport.TransformScale * size;
							}
							else
							{
								size = size / target.SymbolSubscriptStandardScale;
							}
							
							setting.TextSize = size;
							setting.Magnification = ssTextEntity.FontRatio;
							setting.Bold = ssTextEntity.Bold;
							setting.Italic = ssTextEntity.Italic;
							setting.Space = ssTextEntity.CharVacancy;
							setting.LineSpace = ssTextEntity.LineVacancy;
							setting.LeftRightMargin = ssTextEntity.HorizontalMargin;
							setting.TopBottomMargin = ssTextEntity.VerticalMargin;
							// The changed copy is assigned back through the property so the panel
							// shows the new values.
							this.formatPanel.TextFormat = setting;
							
							this.formatPanel.Background = ssTextEntity.Background;
							this.formatPanel.BaseAlignment = ssTextEntity.BaseAlignment;
							if (this.formatPanel.EnabledBillboard)
							{
								bool check = ssTextEntity.TextType == Primitives.Text.DrawingType.OnPlane;
								this.formatPanel.Billboard = check;
							}

							retFlag = true;
						}

						if (entity is FacilityEntity dbTarget)
						{
							if (dbTarget.IsSingle(entity.CurrentViewportID))
							{
								if (dbTarget.SymbolSubScriptCount >= 1)
								{
									uint id = 0;

									var dbTargetViewport = CurrentViewport;
									if (dbTargetViewport != null)
									{
										id = dbTargetViewport.ViewportID;
									}
									
									// Only the first subscript of the picked symbol is used as the
									// format source.
									var primitive = dbTarget.get_SymbolSubScriptPrimitive(0);
									var setting = this.formatPanel.TextFormat;
									setting.FamilyName = primitive.Setting.FamilyName;
									// The view size is first unwrapped by the source symbol's own
									// mode, then rewrapped by the target's mode, following the
									// same two steps as the Text branch.
									double size = dbTarget.GetSymbolSubscriptToViewSize(dbTarget.get_SymbolSubScriptSize(0, id), dbTargetViewport);
									if (dbTarget.SymbolSubscriptPaperMode)
									{
										size = size / CurrentViewport.TransformScale;
									}
									else
									{
										size = dbTarget.SymbolSubscriptStandardScale * size;
									}
									
									if (target.SymbolSubscriptPaperMode)
									{
										size = CurrentViewport.TransformScale * size;
									}
									else
									{
										size = size / target.SymbolSubscriptStandardScale;
									}
									
									setting.TextSize = size;
									setting.Magnification = dbTarget.get_SymbolSubScriptMagnification(0, id);
									setting.Bold = primitive.Setting.Bold;
									setting.Italic = primitive.Setting.Italic;
									setting.Space = primitive.Setting.Space;
									setting.LineSpace = primitive.Setting.LineSpace;
									setting.LeftRightMargin = primitive.Setting.LeftRightMargin;
									setting.TopBottomMargin = primitive.Setting.TopBottomMargin;
									this.formatPanel.TextFormat = setting;
									this.formatPanel.Background = primitive.Background;
									this.formatPanel.BaseAlignment = primitive.Setting.Position;
									if (this.formatPanel.EnabledBillboard)
									{
										var check = (dbTarget.get_SymbolSubScriptBillboard(0) == Primitives.Text.DrawingType.OnPlane);
										this.formatPanel.Billboard = check;
									}
									
									retFlag = true;
								}
							}
						}

						// If no branch matched, it returns early and the dropper button stays
						// checked. The button is unchecked only after a successful copy.
						if (retFlag == false)
						{
							return;
						}
					}
					else
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}
			
			this.formatPanel.TextFormatSpuitButtonChecked = false;
		}
		
		public override void OnCancelSpuitEntity(string key)
		{
			// Keeps the button state in step with the dropper after a cancel.
			this.formatPanel.TextFormatSpuitButtonChecked = false;
		}
		
		public override void OnCurrentLayoutChanged()
		{
			var dialog = this.textEditDialog;
			if (dialog != null)
			{
				// A layout change while the dialog is open commits the current text, as pressing
				// Enter does.
				if (dialog.Visible)
				{
					OnEnter();
				}
			}
		}
		
		
		/// <summary>
		/// A shorthand for preview callers that ignore the empty-text flag.
		/// </summary>
		private bool AddSubScript()
		{
			var addSymbol = false;
			
			return AddSubScript(ref addSymbol);
		}

		/// <summary>
		/// Puts the panel's text as a new subscript on each selected symbol, in the format panel's
		/// format, after taking back what the last preview added, so previews never pile up.
		/// Returns true when the symbols took it; false when a symbol already holds
		/// maxSubScriptCount subscripts, or when there is no text, which sets noText (nothing to
		/// add and nothing to report).
		/// </summary>
		private bool AddSubScript(ref bool noText)
		{
			// This must run before the empty-text check, so that clearing the text also removes
			// the last preview.
			this.RestoreUpdateEntities();

			var text = this.panel.SubScriptText;
			noText = string.IsNullOrEmpty(text);
			if (noText)
			{
				return false;
			}

			var format = this.formatPanel.TextFormat;
			// The Billboard check chooses Billboarding; otherwise Plane is used.
			var drawingType = this.formatPanel.Billboard ? Primitives.Text.DrawingType.Billboarding : Primitives.Text.DrawingType.Plane;
			var added = false;
			for (int i = 0; i < this.cmdSelectEntity.Count; i++)
			{
				// Selected entities that fail CanSelectEntity are skipped. If all of them fail,
				// the result is false with noText left false.
				if (this.cmdSelectEntity[i].Entity is FacilityEntity target && CanSelectEntity(target))
				{
					// A negative result stops the loop at once. Symbols handled earlier in this
					// pass keep the subscript just added to them.
					if (target.AddSymbolSubScript(text, format, this.formatPanel.Background, drawingType, this.formatPanel.BaseAlignment, this.CurrentViewport) < 0)
					{
						return false;
					}
					added = true;
				}
			}
			return added;
		}
		
		private void OnParamChanged(object sender, System.EventArgs e)
		{
			AddSubScript();
		}
		
		private void OnTextFormatSpuitButtonClick(object sender, System.EventArgs e)
		{
			// The key names this command's dropper. A click while that same dropper is active
			// cancels it, and any other click starts it, so the button acts as a toggle.
			const string spuitKey = "SymbolSubScriptAdd.TextSetting";
			
			if (IsSpuiting() && (spuitKey == GetSpuitKey()))
			{
				CancelSpuit();
				
				this.formatPanel.TextFormatSpuitButtonChecked = false;
			}
			else
			{
				StartSpuit(spuitKey, "Select characters that refer to the format, or single line symbols", @"Dropper");
				
				this.formatPanel.TextFormatSpuitButtonChecked = true;
			}
		}
		
		private void TextEditDialogTextChanged(System.Object sender, System.EventArgs e)
		{
			if (this.skipEvent == false)
			{
				// The text is copied into the panel first, because AddSubScript reads its text
				// from the panel and not from the dialog.
				this.panel.SubScriptText = this.textEditDialog.SubScriptText;
				AddSubScript();
			}
		}
		
		private void TextEditDialogClosed(System.Object sender, System.EventArgs e)
		{
			// This flag receives AddSubScript's empty-text result. The final AddSubScript call
			// rebuilds the subscript from the final text to get the outcome.
			var exceedsCount = false;
			var addSymbol = AddSubScript(ref exceedsCount);
			if (this.textEditDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				if (addSymbol)
				{
					if (exceedsCount == false)
					{
						// Changes are flushed only with OK, a successful add and non-empty text.
						// With Cancel they are never flushed here.
						FlushUpdateEntities();
					}
				}
				else
				{
					if (exceedsCount == false)
					{
						// The error is shown whenever text was present but AddSubScript returned
						// false. The main form is activated before the message box is shown.
						ValleLia.Application.MainForm.Activate();
						ValleLia.Application.MessageBox.ShowError($"The number of subscripts exceeds {maxSubScriptCount} number.", this.Name);
					}
				}
			}

			// These steps run for both results. The dialog is dropped, so the null check in OnEnd
			// skips closing it again.
			this.cmdSelectEntity.Clear();
			
			this.textEditDialog = null;
			CommandEnd();
		}
		
		private void TextEditDialogSetPosition()
		{
			ValleLia.Drawing.DrawingPanel drawingPanel;
			var target = default(FacilityEntity);
			var viewport = default(ValleLia.Drawing.Viewport);

			for (int i = 0; i < this.cmdSelectEntity.Count; i++)
			{
				if (this.cmdSelectEntity[i].Entity is FacilityEntity e)
				{
					target = e;
					
					break;
				}
			}
			
			if (target == null)
			{
				return;
			}

			var viewportIndex = this.cmdSelectEntity.Count - 1;
			
			viewport = this.cmdSelectEntity[viewportIndex].Viewport;
			var p = target.GetSymbolSubScriptPoint(target.SymbolSubScriptCount - 1, viewport);
			if (viewport != null)
			{
				p = viewport.PointToPaper(p);
			}
			
			var drawingPanelIndex = this.cmdSelectEntity.Count - 1;
			drawingPanel = this.cmdSelectEntity[drawingPanelIndex].DrawingPanel;
			if ((drawingPanel == null) || !drawingPanel.Visible)
			{
				drawingPanel = this.CurrentDrawingPanel;
			}
			
			var wp = p.op_Implicit();
			var ws = drawingPanel.PointToWindow(wp);
			var sp = drawingPanel.PointToScreen(ws);
			var valign = this.formatPanel.BaseAlignment;
			switch (valign)
			{
				case Alignment.LeftBottom:
				case Alignment.Left:
				case Alignment.LeftTop:
					
					this.textEditDialog.SetTextBoxAlignment(HorizontalAlignment.Left);
					
					break;
				
				case Alignment.Bottom:
				case Alignment.Center:
				case Alignment.Top:
					this.textEditDialog.SetTextBoxAlignment(HorizontalAlignment.Center);
					
					var halfWidth = this.textEditDialog.TextBoxSize.Width / 2;
					sp.X -= halfWidth;
					
					break;
				
				case Alignment.RightBottom:
				case Alignment.Right:
				case Alignment.RightTop:
					this.textEditDialog.SetTextBoxAlignment(HorizontalAlignment.Right);
					
					sp.X -= this.textEditDialog.TextBoxSize.Width;
					
					break;
			}
			
			switch (valign)
			{
				case Alignment.LeftBottom:
				case Alignment.Bottom:
				case Alignment.RightBottom:
					sp.Y -= this.textEditDialog.TextBoxSize.Height;
					
					break;
				
				case Alignment.Left:
				case Alignment.Center:
				case Alignment.Right:
					var halfHeight = this.textEditDialog.TextBoxSize.Height / 2;
					sp.Y -= halfHeight;
					
					break;
			}
			
			this.textEditDialog.SetTextBoxPos(sp);
		}
	}
}
