/*
 * Runs an interactive command that creates or edits a user single-line design symbol. It picks
 * drawn figures and a base point and turns them into named primitive parts. It can link the symbol
 * to a reference part and saves it to the local or shared user-symbol sheet and tree. OnInitialize
 * resolves the target folder and the PartsItem, then copies the item's property values into
 * fields. OnStart shows DesignSymbolCreateDialog, and its DialogResult picks the next step: save
 * (OK), pick figures (Abort), pick a reference part in the drawing (Ignore) or from a parts list
 * (Yes), or import luminaire data through an external tool (Retry). The selection callbacks move
 * between the SelectEntity and SelectPoint objects according to registEntityType, and most paths
 * end by showing the dialog again, so the fields carry dialog values from one round to the next.
 * RotateSymbol, MultiplySymbol and SetViewMask rewrite the parts of editSymbolPartsItem in place.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Databases.Part;
using Document = ValleLia.Drawing.Document;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Primitives.Text;

namespace ValleLia.Commands.Parts
{
	public partial class DesignSymbolCreate : Command
	{
		/// <summary>
		/// Mask for parts that must show in any view direction, such as electric connecting ports
		/// and every ordinary primitive in SetViewMask. GetViewMaskFlagsFromMatrix also returns it
		/// when no axis of the matrix lines up with Z.
		/// </summary>
		private const ViewMaskFlags AllViewsMask = (ViewMaskFlags)65599;
		/// <summary>
		/// Mask set on connecting ports and search points once a symbol has been turned back to its
		/// unrotated layout, before a new orientation is applied (RegistParts, OnDeleteParts,
		/// SetLorvolinParts_SetRotation).
		/// </summary>
		private const ViewMaskFlags InitialViewMask = (ViewMaskFlags)1;
		/// <summary>
		/// GetPartsDictionaryFromSymbol keeps a part carrying this flag even when its mask shares
		/// nothing with the flag of the requested view.
		/// </summary>
		private const ViewMaskFlags AdditionalVisibleMask = (ViewMaskFlags)8192;

		/// <summary>
		/// Built in OnInitialize. Its DlgFileType tells local storage from shared storage,
		/// LoadPartsSheets gives the previously saved symbol, and FindDesignSymbolRefPartsItem
		/// resolves the part the symbol refers to.
		/// </summary>
		private SpotPartsCommandArg arg;
		/// <summary>
		/// Recreated whenever figure selection starts. PrimitiveRegist reads its pen colour, width
		/// and pattern checks, so one must exist before RegistSymbol runs; this is why
		/// ShowCreateDialog_OKClick creates a new one first.
		/// </summary>
		private DesignSymbolCreatePanel panel;
		/// <summary>
		/// Holds the hidden-line and screen-aligned toggles. Their click events switch
		/// registEntityType into and out of the two side selection steps.
		/// </summary>
		private DesignSymbolCreateNotRotatePanel notRotatePanel;
		/// <summary>
		/// Picks the base point after the figure selection is confirmed with Enter; that point
		/// becomes the symbol origin.
		/// </summary>
		private SelectPoint cmdSelectPoint;
		private SelectEntity cmdSelectEntityFigure;
		/// <summary>
		/// Picks one reference part in the drawing. Group and range selection are off, and
		/// RegistParts reads only the first selected entity.
		/// </summary>
		private SelectEntity cmdSelectEntityMachine;
		/// <summary>
		/// Collects entities whose primitives are stored with the ElectricSymbolHideArea suffix.
		/// </summary>
		private SelectEntity cmdSelectEntityHideArea;
		/// <summary>
		/// Collects entities whose primitives keep the screen direction; their parts get the
		/// NotRotate view flag.
		/// </summary>
		private SelectEntity cmdSelectEntityNotRotate;
		private SelectPoint cmdSelectPointNotRotate;
		/// <summary>
		/// Set from cmd[3]. Add creates a fresh PartsItem in OnInitialize and adds a tree entry on
		/// save; Edit loads an existing item.
		/// </summary>
		private DesignSymbolCreateDialog.EditTypes editTypes;
		/// <summary>
		/// The current selection step. OnEnter, OnSelectingEntity, OnSelectChangedPoint and
		/// OnSelectChangedEntity all branch on it.
		/// </summary>
		private DesignSymbolCreate.RegistEntityType registEntityType;
		private SpotPartsTree editTreeFolder;
		private SpotPartsTreeItem editTreeItem;
		/// <summary>
		/// The symbol being built. Every property and primitive change in this command goes into
		/// it, but only ShowCreateDialog_OKClick writes the sheet file.
		/// </summary>
		private PartsItem editSymbolPartsItem;
		/// <summary>
		/// View scale the symbol figure is measured against. GetSymbolMultiply divides by it, so
		/// callers set it from the viewport or from SingleBaseScale before asking for a multiplier.
		/// </summary>
		private double symbolSelectedViewScale;
		private string passItemName;
		/// <summary>
		/// True when the item is not in single paper mode. In that case PrimitiveRegist applies
		/// neither the view scale nor the class multiplier.
		/// </summary>
		private bool isModelMode;
		/// <summary>
		/// When true, width and height are stored separately. Otherwise one square size is used and
		/// symbolSize mirrors symbolSizeW.
		/// </summary>
		private bool isSymbolSizeWH;
		private double symbolSizeW;
		private double symbolSizeH;
		/// <summary>
		/// These three hold the size from before the latest dialog. ShowCreateDialog_OKClick
		/// compares them with the dialog values to decide whether chain distances are recomputed.
		/// ShowCreateDialog refreshes them only after that comparison.
		/// </summary>
		private double symbolSize;
		/// <summary>
		/// The electric fields mirror the dialog. They are loaded from the item properties in
		/// OnInitialize, passed into each new dialog and read back after it closes.
		/// </summary>
		private double electricLength;
		private double electricKW;
		private double electricVA;
		private bool useElectricW;
		private bool useElectricKVA;
		private string elPhase;
		private double elVoltage;
		private double elOpeRatedCurrent;
		private double elOpeMaxCurrent;
		private string elConstructionSection;
		private string elStartMethod;
		private bool moveWithWire;
		private bool isAutoOffsetForElectricWire;
		/// <summary>
		/// Set when RegistSymbol has measured the size from the figure. While it is set, a later
		/// multiplier change also rescales the stored sizes. OnStart and the dialog's
		/// ClearNoSizeEdit event clear it.
		/// </summary>
		private bool noSizeEdit;
		private bool isBalloon;
		private bool drawMark;
		/// <summary>
		/// Luminaire values, loaded from properties or from imported light data in SelectLorvolin.
		/// ShowCreateDialog writes them back only when the aggregate group key is "Luminaire".
		/// </summary>
		private string lp_H_Name;
		private string lp_Name1;
		private double lp_Flux1;
		private int lp_N1;
		private double lp_Maint;
		private double lp_Lamp_Color;
		private double lp_Wat;
		private double lp_Sunpo_D;
		private double lp_Sunpo_W;
		private double lp_Sunpo_H;
		private string lp_Maker;
		private bool lp_ProtectData;
		private UtilizationFactor lp_UtilFactor;
		private string lp_Key;
		private double attachmentAngle;
		private EmergencyLightingItemList lp_EmergencyLightingData;
		/// <summary>
		/// The confirmed figure selection; non-null means a figure is waiting to be turned into
		/// parts. RegistSymbol consumes it and resets it to null.
		/// </summary>
		private DbEntities figureEntities;
		private Viewport figureViewport;
		private Point figurePoint;
		/// <summary>
		/// RegistSymbol merges both sets into figureEntities. It then marks each converted entity
		/// by whether its ID is in one of them.
		/// </summary>
		private DbEntities hideAreaEntities;
		private DbEntities notRotateEntities;
		private Point notRotatePoint;
		/// <summary>
		/// The figure selection and step saved when a toggle starts a side selection, so that
		/// SetRegistEntityType can restore them afterwards.
		/// </summary>
		private DbEntities beforeFigureEntities;
		private DesignSymbolCreate.RegistEntityType beforeRegistEntityType;
		/// <summary>
		/// ID of the item as loaded. ShowCreateDialog sets it to null when the symbol has no
		/// primitive, which makes the save treat every chain distance as new.
		/// </summary>
		private PartsID previousSymbolID;

        public DesignSymbolCreate()
        {
        }

        /// <summary>
        /// Reads cmd[3] as the edit mode, args[1] as the tree folder full name, args[2] as the item
        /// to copy or edit and args[3] as that item's sheet file type. Returns false when the
        /// folder cannot be found or an edit has no item. Otherwise it fills every field from the
        /// item's properties.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			SpotPartsTreeLanguage selectedLanguage = ValleLia.Application.SpotPartsTreeLanguage;
			// With fewer than four command words, editTypes keeps its default value.
			if (cmd.Length > 3)
			{
				if (cmd[3] == "DesignSymbolAdd")
				{
					editTypes = DesignSymbolCreateDialog.EditTypes.DesignSymbolAdd;
				}
				else if (cmd[3] == "DesignSymbolEdit")
				{
					editTypes = DesignSymbolCreateDialog.EditTypes.DesignSymbolEdit;
				}
			}
			// A missing or empty folder argument falls back to the default tree name, the same
			// name used as SelectTreeDialogName below. args[0] must exist.
			if (args.Length <= 1 || string.IsNullOrEmpty(args[1]))
			{
				args = new string[] { args[0], "単線記号[部材]" };
			}
			PartsSheetFileTypes fileType;
			// The sharing mode picks both the sheet file type and the tree the folder is searched
			// in, so a folder name from the other mode is not found.
			if (ValleLia.Application.SharingSettings.SharingModeParts)
			{
				fileType = PartsSheetFileTypes.UserDesignSymbolSharing;
				editTreeFolder = ValleLia.Application.SpotPartsTreeUserDesignSymbolSharing.FindTreeByFullName(args[1]);
			}
			else
			{
				fileType = PartsSheetFileTypes.UserDesignSymbolLocal;
				editTreeFolder = ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal.FindTreeByFullName(args[1]);
			}
			if (editTreeFolder == null)
			{
				// The command fails here, so the parts sharing state is released in the same way
				// OnEnd releases it.
				ValleLia.Application.SharingSettings.FinallyParts();
				GC.KeepAlive(this);
				return false;
			}
			new PartsSheets { FileType = fileType };
			SpotPartsCommandArg spotPartsCommandArg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Unknown);
			arg = spotPartsCommandArg;
			spotPartsCommandArg.Command = this;
			arg.SelectTreeDialogName = "単線記号[部材]";
			arg.DlgFileType = fileType;
			arg.SelectedLanguage = selectedLanguage;
			if (args.Length > 2 && !string.IsNullOrEmpty(args[2]))
			{
				PartsSheets partsSheet = new PartsSheets();
				// A file type name in args[3] is parsed into the enum. Without one, the item is
				// looked up in the sheet type chosen above.
				if (args.Length > 3 && !string.IsNullOrEmpty(args[3]))
				{
					partsSheet.FileType = StringConvert.ToEnum<PartsSheetFileTypes>(args[3]);
				}
				else
				{
					partsSheet.FileType = fileType;
				}
				editSymbolPartsItem = partsSheet.GetPartsItem(args[2]);
			}
			switch (editTypes)
			{
				// In Add mode with a source item, the new symbol is created from that item in the
				// folder. A source that is not itself a user design symbol also lends its
				// view-scale symbol ratios. Without a source, a blank symbol receives default note
				// and diffuser properties.
				case DesignSymbolCreateDialog.EditTypes.DesignSymbolAdd:
				{
					PartsSheets partsSheet1 = new PartsSheets() { FileType = fileType };
					PartsItem partsItem = editSymbolPartsItem;
					if (partsItem != null)
					{
						PartsItem partsItem1 = partsSheet1.CreateUserDesignSymbol(editTreeFolder, partsItem);
						if (!editSymbolPartsItem.IsUserDesignSymbol())
						{
							PartsItem partsItem2 = editSymbolPartsItem;
							SpotPartsCreateDialog.CopySymbolRatioByViewScaleFromSystemSymbol(this.CachePartsSheets, partsItem1, partsItem2);
						}
						editSymbolPartsItem = partsItem1;
					}
					else
					{
						editSymbolPartsItem = partsSheet1.CreateUserDesignSymbol(editTreeFolder);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("IsAddNote", bool.FalseString, null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("NotePositionX", 0.ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("NotePositionY", 0.ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("IsNoteNoPrint", bool.FalseString, null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("IsDiffuserWithBox", bool.FalseString, null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("IsDiffuserMark", bool.FalseString, null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkType", 0.ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkAirDirection", ((Enum)DesignSymbolAirDirection.WholeAim).ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkSize", 10.0.ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkSeparation", 7.0.ToString(), null, PartsDataTypes.Parts);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkLineThickness", 1.ToString(), null, PartsDataTypes.Parts);
                        // The ratio is the value stored by the last Add session in
                        // ShowCreateDialog, or NewInstanceBySHASE when none is stored. The W key
                        // receives the same value as the square ratio.
                        string str = "Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScale";
                        string @string = ValleLia.Application.Parameters.GetString(str, SymbolRatioByViewScale.NewInstanceBySHASE().ToString());
                        string str1 = "SymbolRatioByViewScale";
                        editSymbolPartsItem.PropertyDatasReferrer.SetData(str1, @string, null, PartsDataTypes.Parts);
                        string str2 = "SymbolRatioByViewScaleW";
                        editSymbolPartsItem.PropertyDatasReferrer.SetData(str2, @string, null, PartsDataTypes.Parts);
                        @string = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScaleH", SymbolRatioByViewScale.NewInstanceBySHASE().ToString());
                        string str3 = "SymbolRatioByViewScaleH";
                        editSymbolPartsItem.PropertyDatasReferrer.SetData(str3, @string, null, PartsDataTypes.Parts);
                    }
					// Prepared now, but added to editTreeFolder only when the symbol is saved.
					editTreeItem = new SpotPartsTreeItem()
					{
						PartsID = editSymbolPartsItem.PartsID,
						ItemType = SpotPartsTreeItem.ItemTypes.DesignSymbol
					};
					break;
				}
				case DesignSymbolCreateDialog.EditTypes.DesignSymbolEdit:
				{
					// Edit mode needs an existing item. Without one the user sees an error and the
					// command does not start.
					if (editSymbolPartsItem == null)
					{
						ValleLia.Application.MessageBox.ShowError("編集する記号が見つかりません。");
						GC.KeepAlive(this);
						return false;
					}
					break;
				}
			}
			// The incoming selection is dropped so it cannot carry over into the figure or part
			// selections created below.
			selectEntity.Clear();
			cmdSelectPoint = new SelectPoint()
			{
				SelectMode = SelectPoint.SelectModeFlags.Point
			};
			// Figure, hidden-line and screen-aligned selections allow group and range picking. The
			// part selection below turns both off.
			cmdSelectEntityFigure = new SelectEntity()
			{
				SelectMode = SelectEntity.SelectModeFlags.Numeric
			};
			cmdSelectEntityMachine = new SelectEntity()
			{
				SelectMode = SelectEntity.SelectModeFlags.Numeric,
				EnabledSelectGroup = false,
				EnabledSelectRange = false
			};
			cmdSelectEntityHideArea = new SelectEntity()
			{
				SelectMode = SelectEntity.SelectModeFlags.Numeric
			};
			cmdSelectEntityNotRotate = new SelectEntity()
			{
				SelectMode = SelectEntity.SelectModeFlags.Numeric
			};
			cmdSelectPointNotRotate = new SelectPoint()
			{
				SelectMode = SelectPoint.SelectModeFlags.Point
			};
			isModelMode = false;
			electricLength = 0;
			electricVA = 0;
			electricKW = 0;
			useElectricW = false;
			useElectricKVA = false;
			elPhase = "";
			elVoltage = 0;
			elOpeRatedCurrent = 0;
			elOpeMaxCurrent = 0;
			elConstructionSection = "";
			elStartMethod = "";
			moveWithWire = false;
			isAutoOffsetForElectricWire = true;
			lp_Key = "";
			// When no separate width and height are stored, both take the square size: a size of
			// 10 gives W = H = 10. When they are stored, symbolSize is set to the width.
			symbolSize = editSymbolPartsItem.GetDesignSymbolSize();
			byte designSymbolSizeWH = (editSymbolPartsItem.GetDesignSymbolSizeWH(ref symbolSizeW, ref symbolSizeH) ? (byte)1 : (byte)0);
			isSymbolSizeWH = designSymbolSizeWH != 0;
			if (designSymbolSizeWH == 0)
			{
				double squareSize = symbolSize;
				symbolSizeW = squareSize;
				symbolSizeH = squareSize;
			}
			else
			{
				symbolSize = symbolSizeW;
			}
			// Model mode is the opposite of the item's single paper mode.
			int modelModeValue = (!editSymbolPartsItem.SinglePaperMode ? 1 : 0);
			isModelMode = modelModeValue != 0;
			electricLength = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElExtraLength"));
			electricKW = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElLoadCapacityKW"));
			electricVA = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElLoadCapacityVA"));
			useElectricW = editSymbolPartsItem.GetBooleanPropertyValue("UseElLoadCapacityW", false);
			useElectricKVA = editSymbolPartsItem.GetBooleanPropertyValue("UseElLoadCapacityKVA", false);
			elPhase = editSymbolPartsItem.GetPropertyValue("ElPhase");
			elVoltage = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElVoltage"));
			elOpeRatedCurrent = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElOpeRatedCurrent"));
			elOpeMaxCurrent = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("ElOpeMaxCurrent"));
			elConstructionSection = editSymbolPartsItem.GetPropertyValue("ElConstructionSection");
			elStartMethod = editSymbolPartsItem.GetPropertyValue("ElStartMethod");
			moveWithWire = editSymbolPartsItem.GetBooleanPropertyValue("MoveWithWire", false);
			// Absent flags read as false, except the auto-offset flag, which defaults to true.
			isAutoOffsetForElectricWire = editSymbolPartsItem.GetBooleanPropertyValue("IsAutoOffsetForElectricWire", true);
			lp_Key = editSymbolPartsItem.GetPropertyValue("Lp_Key");
			lp_H_Name = editSymbolPartsItem.GetPropertyValue("Lp_H_Name");
			lp_Name1 = editSymbolPartsItem.GetPropertyValue("Lp_Name1");
			lp_Flux1 = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Flux1"));
			lp_N1 = StringConvert.ToInt32(editSymbolPartsItem.GetPropertyValue("Lp_N1"));
			lp_Maint = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Maint"));
			lp_Lamp_Color = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Lamp_Color"));
			lp_Wat = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Wat"));
			lp_Sunpo_D = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Sunpo_D"));
			lp_Sunpo_W = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Sunpo_W"));
			lp_Sunpo_H = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("Lp_Sunpo_H"));
			lp_Maker = editSymbolPartsItem.GetPropertyValue("Lp_Maker");
			lp_ProtectData = editSymbolPartsItem.GetBooleanPropertyValue("Lp_ProtectData", false);
			lp_UtilFactor = editSymbolPartsItem.GetDesignSymbolUtilizationFactor();
			attachmentAngle = StringConvert.ToDouble(editSymbolPartsItem.GetPropertyValue("AttachmentAngle"));
			lp_EmergencyLightingData = editSymbolPartsItem.GetDesignSymbolEmergencyLightingData();
			figureEntities = null;
			// In Add mode this is the ID of the item just created, so a new symbol keeps a
			// previous ID until ShowCreateDialog finds it has no primitive.
			previousSymbolID = editSymbolPartsItem.PartsID;
			GC.KeepAlive(this);
			return true;
		}

        /// <summary>
        /// All work is driven from the dialog: each result starts a selection step or a save, and
        /// most steps end by showing the dialog again.
        /// </summary>
        public override void OnStart()
		{
			noSizeEdit = false;
			ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageSymbol);
		}

        /// <summary>
        /// Releases the parts sharing state, drops the entity selections and keeps the values the
        /// parts argument remembers between sessions.
        /// </summary>
        public override void OnEnd()
		{
			ValleLia.Application.SharingSettings.FinallyParts();
			cmdSelectEntityFigure.Clear();
			cmdSelectEntityMachine.Clear();
			cmdSelectEntityHideArea.Clear();
			cmdSelectEntityNotRotate.Clear();
			arg.SavePreviousValues();
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Cancelling a part pick returns to the assigned component page. Cancelling a figure, side
        /// selection or base point step discards all of them, toggle states included, and returns
        /// to the symbol page. Always returns false.
        /// </summary>
        public override bool OnCancel()
		{
			SelectEntity selectEntity = cmdSelectEntityMachine;
			if (base.SelectItem == selectEntity)
			{
				selectEntity.Clear();
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabAssignedComponent);
			}
			else if (base.SelectItem == cmdSelectEntityFigure
				|| base.SelectItem == cmdSelectEntityHideArea
				|| base.SelectItem == cmdSelectEntityNotRotate
				|| base.SelectItem == cmdSelectPoint
				|| base.SelectItem == cmdSelectPointNotRotate)
			{
				cmdSelectEntityFigure.Clear();
				figureEntities = null;
				cmdSelectEntityHideArea.Clear();
				cmdSelectEntityNotRotate.Clear();
				cmdSelectPoint.Clear();
				cmdSelectPointNotRotate.Clear();
				notRotatePanel.CheckElectricHideArea = false;
				notRotatePanel.CheckNotRotate = false;
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageSymbol);
			}
            return false;
		}

        /// <summary>
        /// The entity selections are dropped when the mode changes; the point selections are left
        /// as they are.
        /// </summary>
        public override void OnModeChanged()
		{
			cmdSelectEntityFigure.Clear();
			cmdSelectEntityMachine.Clear();
			cmdSelectEntityHideArea.Clear();
			cmdSelectEntityNotRotate.Clear();
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Enter confirms the current selection. A screen-aligned selection moves on to its base
        /// point. A hidden-line selection is stored and its toggle turned off, which restores the
        /// earlier step. A figure selection moves on to the base point.
        /// </summary>
        public override void OnEnter()
		{
			DesignSymbolCreate.RegistEntityType registEntityType = this.registEntityType;
			if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbolNotRotate)
			{
				notRotateEntities = cmdSelectEntityNotRotate.GetEntities();
				base.SelectItem = cmdSelectPointNotRotate;
				SetOperationMessage();
			}
			else if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbolHiddenLine)
			{
				hideAreaEntities = cmdSelectEntityHideArea.GetEntities();
				notRotatePanel.CheckElectricHideArea = false;
				cmdSelectEntityHideArea.Clear();
			}
			else if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbol)
			{
				figureEntities = cmdSelectEntityFigure.GetEntities();
				base.SelectItem = cmdSelectPoint;
				SetOperationMessage();
			}
		}

        /// <summary>
        /// Enter is available only with a non-empty selection. The hidden-line step is the
        /// exception: Enter is always available there, so the step can be confirmed with nothing
        /// chosen.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
		{
			SelectEntity selectEntity = cmdSelectEntityFigure;
			if (base.SelectItem == selectEntity)
			{
				status.Enabled = selectEntity.Count > 0;
			}
			else
			{
				SelectEntity selectEntity1 = cmdSelectEntityMachine;
				if (base.SelectItem == selectEntity1)
				{
					status.Enabled = selectEntity1.Count > 0;
				}
				else
				{
					SelectEntity selectEntity2 = cmdSelectEntityHideArea;
					if (base.SelectItem == selectEntity2)
					{
						status.Enabled = true;
					}
					else
					{
						SelectEntity selectEntity3 = cmdSelectEntityNotRotate;
						if (base.SelectItem == selectEntity3)
						{
							status.Enabled = selectEntity3.Count > 0;
						}
						else
						{
							status.Enabled = false;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Steps back one stage. Part or figure picking returns to the dialog, a side selection
        /// turns its toggle off, and a base point step returns to the entity selection it follows.
        /// </summary>
        public override void OnBack()
		{
			SelectEntity selectEntity = cmdSelectEntityMachine;
			if (base.SelectItem == selectEntity)
			{
				selectEntity.Clear();
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabAssignedComponent);
			}
			else
			{
				SelectEntity selectEntity1 = cmdSelectEntityFigure;
				if (base.SelectItem == selectEntity1)
				{
					selectEntity1.Clear();
					figureEntities = null;
					ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageSymbol);
				}
				else
				{
					SelectEntity selectEntity2 = cmdSelectEntityHideArea;
					if (base.SelectItem == selectEntity2)
					{
						selectEntity2.Clear();
						notRotatePanel.CheckElectricHideArea = false;
					}
					else
					{
						SelectEntity selectEntity3 = cmdSelectEntityNotRotate;
						if (base.SelectItem == selectEntity3)
						{
							selectEntity3.Clear();
							notRotatePanel.CheckNotRotate = false;
						}
						else
						{
							SelectPoint selectPoint = cmdSelectPoint;
							if (base.SelectItem == selectPoint)
							{
								selectPoint.Clear();
								base.SelectItem = cmdSelectEntityFigure;
							}
							else
							{
								SelectPoint selectPoint1 = cmdSelectPointNotRotate;
								if (base.SelectItem == selectPoint1)
								{
									selectPoint1.Clear();
									base.SelectItem = cmdSelectEntityNotRotate;
								}
							}
						}
					}
				}
			}
			SetOperationMessage();
		}

        /// <summary>
        /// Back is always offered. OnBack does nothing beyond refreshing the message when no step
        /// matches.
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Filters what can be picked. Figures and screen-aligned shapes must be convertible by
        /// PrimitiveRegist, hidden-line entities are checked by FacilityEntity for the current
        /// viewport, and the part step accepts only what IsRegistOK accepts.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
		{
			bool selectable;
			DesignSymbolCreate.RegistEntityType registEntityType = this.registEntityType;
			if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbol || registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbolNotRotate)
			{
				selectable = IsRegistSymbolOK(entity);
			}
			else if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbolHiddenLine)
			{
				selectable = FacilityEntity.IsEnableElectricDesignSymbolHiddenLine(entity, base.CurrentViewport);
			}
			else
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				selectable = IsRegistOK(facilityEntity);
			}
			return selectable;
		}

        /// <summary>
        /// In the part step a single pick registers at once. The dialog reopens only when
        /// registration succeeded, and the selection is cleared either way so the next pick starts
        /// empty.
        /// </summary>
        public override void OnSelectChangedEntity()
		{
			if (registEntityType == DesignSymbolCreate.RegistEntityType.AssignedComponent)
			{
				if (RegistParts())
				{
					ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabAssignedComponent);
				}
				cmdSelectEntityMachine.Clear();
			}
			GC.KeepAlive(this);
		}

        public override void OnMovePoint(SelectedPoint tempItem)
		{
		}

        public override void OnLeavePoint()
		{
		}

        /// <summary>
        /// A screen-aligned base point is stored and its toggle turned off, which restores the
        /// previous step. A figure base point starts conversion of the figure and returns to the
        /// symbol page.
        /// </summary>
        public override void OnSelectChangedPoint()
		{
			if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbolNotRotate)
			{
				notRotatePoint = cmdSelectPointNotRotate[0].Point;
				notRotatePanel.CheckNotRotate = false;
				SetOperationMessage();
			}
			else
			{
				// The viewport where the point was picked supplies the paper matrix and view scale
				// used by RegistSymbol.
				figurePoint = cmdSelectPoint[0].Point;
				figureViewport = cmdSelectPoint[0].Viewport;
				// figureEntities already holds the confirmed figure, so the live selection can be
				// cleared before RegistSymbol runs.
				cmdSelectEntityFigure.Clear();
				RegistSymbol();
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageSymbol);
				cmdSelectEntityFigure.Clear();
				cmdSelectPoint.Clear();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Turning the toggle on saves the figure selection and step, clears every selection and
		/// starts screen-aligned picking. Turning it off returns to the saved step.
		/// </summary>
		private void OnNotRotateSelectButtonClicked(object sender, EventArgs e)
		{
			if (notRotatePanel.CheckNotRotate)
			{
				SelectEntity selectEntity = cmdSelectEntityFigure;
				if (base.SelectItem == selectEntity)
				{
					// The unconfirmed figure selection is captured before the clears below so it
					// can be shown again afterwards.
					beforeFigureEntities = selectEntity.GetEntities();
				}
				beforeRegistEntityType = registEntityType;
				cmdSelectPoint.Clear();
				cmdSelectEntityFigure.Clear();
				cmdSelectEntityHideArea.Clear();
				cmdSelectEntityNotRotate.Clear();
				cmdSelectPointNotRotate.Clear();
				notRotateEntities = null;
				notRotatePoint = Point.Empty;
				base.SelectItem = cmdSelectEntityNotRotate;
				registEntityType = DesignSymbolCreate.RegistEntityType.DesignSymbolNotRotate;
			}
			else
			{
				SelectEntity selectEntity1 = cmdSelectEntityNotRotate;
				// The screen-aligned entities survive only when a base point was picked. If the
				// toggle goes off while entities are still being picked they are still null, and
				// at the point step with no point they are dropped.
				if (base.SelectItem != selectEntity1)
				{
					SelectPoint selectPoint = cmdSelectPointNotRotate;
					if (base.SelectItem == selectPoint && selectPoint.Count == 0)
					{
						notRotateEntities = null;
					}
				}
				cmdSelectEntityNotRotate.Clear();
				cmdSelectPointNotRotate.Clear();
				SetRegistEntityType();
			}
			SetOperationMessage();
		}

		private void OnElectricHideAreaButtonClicked(object sender, EventArgs e)
		{
			if (notRotatePanel.CheckElectricHideArea)
			{
				SelectEntity selectEntity = cmdSelectEntityFigure;
				if (base.SelectItem == selectEntity)
				{
					beforeFigureEntities = selectEntity.GetEntities();
				}
				beforeRegistEntityType = registEntityType;
				cmdSelectPoint.Clear();
				cmdSelectEntityFigure.Clear();
				cmdSelectEntityHideArea.Clear();
				cmdSelectEntityNotRotate.Clear();
				cmdSelectPointNotRotate.Clear();
				// A fresh hidden-line selection replaces any earlier one; turning the toggle off
				// keeps what OnEnter stored.
				hideAreaEntities = null;
				base.SelectItem = cmdSelectEntityHideArea;
				registEntityType = DesignSymbolCreate.RegistEntityType.DesignSymbolHiddenLine;
			}
			else
			{
				// hideAreaEntities is kept: it is null until OnEnter sets it just before turning
				// this toggle off, which raises this event.
				cmdSelectEntityHideArea.Clear();
				SetRegistEntityType();
			}
			SetOperationMessage();
		}

		/// <summary>
		/// Restores the step saved by a toggle. When a figure was already confirmed, selection
		/// resumes at its base point with the figure shown as selected. Otherwise figure picking
		/// resumes with the selection saved before the toggle, which is then forgotten.
		/// </summary>
		private void SetRegistEntityType()
		{
			registEntityType = beforeRegistEntityType;
			if (registEntityType == DesignSymbolCreate.RegistEntityType.DesignSymbol)
			{
				if (figureEntities != null)
				{
					base.SelectItem = cmdSelectPoint;
					cmdSelectEntityFigure.Add(figureEntities);
					return;
				}
				base.SelectItem = cmdSelectEntityFigure;
				DbEntities dbEntity = beforeFigureEntities;
				if (dbEntity != null)
				{
					cmdSelectEntityFigure.Add(dbEntity);
					beforeFigureEntities = null;
				}
			}
		}

		/// <summary>
		/// Saves the symbol. It converts a pending figure and reconciles the scale mode. It then
		/// writes the size and chain distance properties, saves the sheet and tree to the local or
		/// shared location, and resets the remembered values of the parts argument.
		/// </summary>
		private void ShowCreateDialog_OKClick(DesignSymbolCreateDialog propertyDlg, string oldAggregateGroupKey)
		{
			// PrimitiveRegist reads pen options from panel, so one must exist before RegistSymbol.
			// This panel is not added to the command.
			panel = new DesignSymbolCreatePanel();
			// True only when a confirmed figure was waiting. False means the stored primitives are
			// kept and may be rescaled below.
			bool returnValue = RegistSymbol();
			Point point = new Point();
			Point point1 = new Point();
			if (!returnValue)
			{
				symbolSelectedViewScale = editSymbolPartsItem.SingleBaseScale;
				double symbolMultiply = GetSymbolMultiply(editSymbolPartsItem, oldAggregateGroupKey);
				double newMultiply = GetSymbolMultiply(editSymbolPartsItem, editSymbolPartsItem.GetPropertyValue("AggregateGroupKey"));
				if (!Calc.IsNearValue(newMultiply, symbolMultiply))
				{
					double multiplyRatio = newMultiply / symbolMultiply;
					MultiplySymbol(editSymbolPartsItem, multiplyRatio);
					if (noSizeEdit)
					{
						propertyDlg.SymbolSizeW = Calc.Round(propertyDlg.SymbolSizeW * multiplyRatio, 1);
						propertyDlg.SymbolSizeH = Calc.Round(propertyDlg.SymbolSizeH * multiplyRatio, 1);
						propertyDlg.SymbolSize = Calc.Round(propertyDlg.SymbolSize * multiplyRatio, 1);
					}
				}
			}
			// A switch between model and paper scale mode rescales primitives that were not just
			// converted. Going to model mode divides them by view scale times multiplier; going to
			// paper mode multiplies by it. Example: scale 0.02 with multiplier 1 gives a factor of
			// 50 going to model mode. A zero base scale skips the rescale, avoiding a division by
			// zero.
			bool scaleModeChanged = false;
			if (propertyDlg.IsModelMode)
			{
				if (editSymbolPartsItem.GetPropertyValue("記号縮尺") != "実寸")
				{
					scaleModeChanged = true;
				}
				editSymbolPartsItem.PropertyDatasReferrer.SetData("記号縮尺", "実寸", null, PartsDataTypes.Parts);
			}
			else
			{
				if (editSymbolPartsItem.GetPropertyValue("記号縮尺") != "用紙")
				{
					scaleModeChanged = true;
				}
				editSymbolPartsItem.PropertyDatasReferrer.SetData("記号縮尺", "用紙", null, PartsDataTypes.Parts);
			}
			if (scaleModeChanged && !returnValue && editSymbolPartsItem.SingleBaseScale != 0)
			{
				double scaleFactor = symbolSelectedViewScale * GetSymbolMultiply(editSymbolPartsItem, editSymbolPartsItem.GetPropertyValue("AggregateGroupKey"));
				if (propertyDlg.IsModelMode)
				{
					MultiplySymbol(editSymbolPartsItem, 1 / scaleFactor);
				}
				else
				{
					MultiplySymbol(editSymbolPartsItem, scaleFactor);
				}
			}
			// A square size is written under one key and the per-axis keys are removed. Separate
			// sizes go to per-axis keys, and the square key is removed.
			if (!propertyDlg.IsSymbolSizeWH)
			{
				double symbolSize = propertyDlg.SymbolSize;
				editSymbolPartsItem.PropertyDatasReferrer.SetData("記号サイズ", symbolSize.ToString(), null, PartsDataTypes.Parts);
				if (editSymbolPartsItem.PropertyDatasReferrer.Contains("SymbolSizeX"))
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolSizeX");
				}
				if (editSymbolPartsItem.PropertyDatasReferrer.Contains("SymbolSizeY"))
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolSizeY");
				}
				if (editSymbolPartsItem.PropertyDatasReferrer.Contains("SymbolSizeZ"))
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolSizeZ");
				}
			}
			else
			{
				// Width and height are given in the symbol's default orientation, so the inverse
				// default matrix tells which stored axis each one belongs to. Example: a symbol
				// turned a quarter turn about Z sends X onto Y, so the width is stored as
				// SymbolSizeY.
				Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
				Matrix matrix = designSymbolDefaultMatrix.Inverse();
				point = Point.XVector * matrix;
				if (Point.IsParallel(point, Point.YVector))
				{
					double symbolSizeW = propertyDlg.SymbolSizeW;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeY", symbolSizeW.ToString(), null, PartsDataTypes.Parts);
				}
				else if (Point.IsParallel(point, Point.ZVector))
				{
					double sizeZ = propertyDlg.SymbolSizeW;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeZ", sizeZ.ToString(), null, PartsDataTypes.Parts);
				}
				else
				{
					double symbolSizeW1 = propertyDlg.SymbolSizeW;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeX", symbolSizeW1.ToString(), null, PartsDataTypes.Parts);
				}
				point1 = Point.YVector * matrix;
				if (Point.IsParallel(point1, Point.XVector))
				{
					double sizeX = propertyDlg.SymbolSizeH;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeX", sizeX.ToString(), null, PartsDataTypes.Parts);
				}
				else if (Point.IsParallel(point1, Point.ZVector))
				{
					double symbolSizeH = propertyDlg.SymbolSizeH;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeZ", symbolSizeH.ToString(), null, PartsDataTypes.Parts);
				}
				else
				{
					double sizeY = propertyDlg.SymbolSizeH;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolSizeY", sizeY.ToString(), null, PartsDataTypes.Parts);
				}
				if (editSymbolPartsItem.PropertyDatasReferrer.Contains("記号サイズ"))
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove("記号サイズ");
				}
			}
			// partsItem is the item as last saved, used when the current symbol lacks a distance
			// and its ID has changed. partsItem1 is the referenced part, whose chained items
			// define the connection distances.
			PartsID iD = editSymbolPartsItem.PartsID;
            PartsItem partsItem = arg.LoadPartsSheets.GetPartsItem(previousSymbolID);
			PartsItem partsItem1 = arg.FindDesignSymbolRefPartsItem(editSymbolPartsItem);
			// With chained items, each one numbered 1 to 20 gets its own distance property.
			// Without them, the two fixed distances are handled in the else branch.
			if (partsItem1 != null && partsItem1.ChainedItems != null && partsItem1.ChainedItems.Count > 0)
			{
				foreach (PartsChainedItem chainedItem in partsItem1.ChainedItems)
				{
					int no = chainedItem.No;
					if (no <= 0 || no >= 21)
					{
						continue;
                    }
                    // The numeral string is indexed by the item number, so number 3 picks the
                    // third circled numeral. Index 0 is never used because numbers below 1 are
                    // skipped.
                    string str = string.Format("単線距離{0}", "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[no]);
                    string str1 = null;
                    bool valueBorrowed = false;
                    // A missing distance is borrowed from the referenced part when the ID is
                    // unchanged, and from the previously saved item otherwise. A borrowed value is
                    // written even when it is not recomputed.
                    if (previousSymbolID != null)
                    {
                        str1 = editSymbolPartsItem.GetPropertyValue(str);
                        if (string.IsNullOrEmpty(str1))
                        {
                            if (previousSymbolID.IsEqual(iD))
                            {
                                str1 = partsItem1.GetPropertyValue(str);
                            }
                            else
                            {
                                str1 = partsItem.GetPropertyValue(str);
                            }
                            valueBorrowed = true;
                        }
                    }
					double a = StringConvert.ToDouble(str1);
					bool isNewValue = false;
					// A stored zero distance is kept as it is. Otherwise the distance becomes half
					// the size, rounded to 0.1, when there is no previous ID or the size changed:
					// a size of 12.4 gives 6.2.
					if (previousSymbolID == null || string.IsNullOrEmpty(str1) || !Calc.IsNearZero(a))
					{
						if (!propertyDlg.IsSymbolSizeWH)
						{
							if (previousSymbolID == null || !Calc.IsNearValue(symbolSize, propertyDlg.SymbolSize))
							{
								a = Calc.Round(propertyDlg.SymbolSize * 0.5, 1);
								isNewValue = true;
							}
						}
						else
						{
							// With separate sizes, the chain direction turned by the default
							// matrix decides the source. Along X it uses the width, along Y the
							// height, and any other direction keeps the value.
							Matrix defaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
							Point point2 = chainedItem.Vector * defaultMatrix;
							if (Point.IsParallel(Point.XVector, point2))
							{
								if (previousSymbolID == null || !Calc.IsNearValue(symbolSizeW, propertyDlg.SymbolSizeW))
								{
									a = Calc.Round(propertyDlg.SymbolSizeW * 0.5, 1);
									isNewValue = true;
								}
							}
							else
							{
								Matrix designSymbolDefaultMatrix1 = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
								Point point3 = chainedItem.Vector * designSymbolDefaultMatrix1;
								if (Point.IsParallel(Point.YVector, point3) && (previousSymbolID == null || !Calc.IsNearValue(symbolSizeH, propertyDlg.SymbolSizeH)))
								{
									a = Calc.Round(propertyDlg.SymbolSizeH * 0.5, 1);
									isNewValue = true;
								}
							}
						}
					}
					// Nothing is written when the value was neither recomputed nor borrowed,
					// leaving the stored property untouched.
					if (!isNewValue && !valueBorrowed)
					{
						continue;
					}
					editSymbolPartsItem.PropertyDatasReferrer.SetData(str, a.ToString(), null, PartsDataTypes.Parts);
				}
			}
			else
			{
				// Without chained items there are two distances, the first and the second, handled
				// by the same rules as above.
				for (int i = 0; i < 2; i++)
				{
					string str2 = (i == 0 ? "単線距離①" : "単線距離②");
					string propertyValue = null;
					bool valueBorrowed1 = false;
					if (previousSymbolID != null)
					{
						propertyValue = editSymbolPartsItem.GetPropertyValue(str2);
						if (string.IsNullOrEmpty(propertyValue))
						{
							if (previousSymbolID.IsEqual(iD))
							{
								propertyValue = partsItem1.GetPropertyValue(str2);
							}
							else
							{
								propertyValue = partsItem.GetPropertyValue(str2);
							}
							valueBorrowed1 = true;
						}
					}
					double distance = StringConvert.ToDouble(propertyValue);
					bool isNewValue1 = false;
					if (previousSymbolID == null || string.IsNullOrEmpty(propertyValue) || !Calc.IsNearZero(distance))
					{
						if (!propertyDlg.IsSymbolSizeWH)
						{
							if (previousSymbolID == null || !Calc.IsNearValue(symbolSize, propertyDlg.SymbolSize))
							{
								distance = Calc.Round(propertyDlg.SymbolSize * 0.5, 1);
								isNewValue1 = true;
							}
						}
						else
						{
							// Here the default matrix itself is applied to X. If X turns onto Y
							// the height is used; otherwise the width is used.
							Matrix matrix1 = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
							Point point4 = Point.XVector * matrix1;
							if (Point.IsParallel(Point.YVector, point4))
							{
								if (previousSymbolID == null || !Calc.IsNearValue(symbolSizeH, propertyDlg.SymbolSizeH))
								{
									distance = Calc.Round(propertyDlg.SymbolSizeH * 0.5, 1);
									isNewValue1 = true;
								}
							}
							else if (previousSymbolID == null || !Calc.IsNearValue(symbolSizeW, propertyDlg.SymbolSizeW))
							{
								distance = Calc.Round(propertyDlg.SymbolSizeW * 0.5, 1);
								isNewValue1 = true;
							}
						}
					}
					if (!isNewValue1 && !valueBorrowed1)
					{
						continue;
					}
					editSymbolPartsItem.PropertyDatasReferrer.SetData(str2, distance.ToString(), null, PartsDataTypes.Parts);
				}
			}
			// The name and cached data are set before the sheet is added and written.
			editSymbolPartsItem.ItemName = propertyDlg.ItemName;
			editSymbolPartsItem.SetCacheData();
			PartsSheets partsSheet = new PartsSheets();
			if (ValleLia.Application.SharingSettings.SharingModeParts)
			{
				partsSheet.FileType = PartsSheetFileTypes.UserDesignSymbolSharing;
				// In sharing mode the save goes ahead only when write access to the shared parts
				// starts. Otherwise the method returns and nothing is written.
				if (!ValleLia.Application.SharingSettings.WriteStartParts())
				{
					GC.KeepAlive(this);
					return;
				}
			}
            else
            {
				partsSheet.FileType = PartsSheetFileTypes.UserDesignSymbolLocal;
            }
			partsSheet.Add(editSymbolPartsItem.ParentSheet);
			partsSheet.SaveFileSheet(editSymbolPartsItem.SheetID, true);
			// Only a new symbol gets a tree entry; an edited one already has one.
			if (editTypes == DesignSymbolCreateDialog.EditTypes.DesignSymbolAdd)
			{
				editTreeFolder.AddTreeItem(editTreeItem);
            }
            // The tree file is written next to the sheets of the same mode. In sharing mode the
            // shared write is then closed, and the application reloads that mode's symbol tree.
            if (ValleLia.Application.SharingSettings.SharingModeParts)
            {
                ValleLia.Application.SpotPartsTreeUserDesignSymbolSharing.Save(string.Concat(ValleLia.Application.SharingSettings.FullPathParts, "SpotPartsTreeUserDesignSymbol.xml"));
                ValleLia.Application.SharingSettings.WriteEndParts();
                ValleLia.Application.ResetSpotPartsUserDesignSymbolSharing();
            }
            else
			{
				ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal.Save(string.Concat(ValleLia.Application.Directories.Parts.Common, "SpotPartsTreeUserDesignSymbol.xml"));
				ValleLia.Application.ResetSpotPartsUserDesignSymbolLocal();
			}
            string empty = string.Empty;
            // Shared items get a suffix on their ID, so remembered values are kept apart for local
            // and shared copies.
            string previousItemID = GetPreviousItemID(editSymbolPartsItem);
            arg.ResetPreviousValue(previousItemID, empty);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the symbol dialog once and acts on its result. Old panels are removed first and
		/// the dialog is loaded from the fields. After it closes, the values are read back and
		/// written into editSymbolPartsItem whatever the result; only OK goes on to write the sheet
		/// file.
		/// </summary>
		private void ShowCreateDialog(DesignSymbolCreateDialog.PageName pageName)
		{
			// Panels belong to the selection steps started by Abort. They are removed and disposed
			// before each dialog so they never pile up.
			if (panel != null)
			{
				base.RemovePanel(panel);
				panel.Dispose();
				panel = null;
			}
			if (notRotatePanel != null)
			{
				base.RemovePanel(notRotatePanel);
				notRotatePanel.Dispose();
				notRotatePanel = null;
			}
			SetOperationMessage();
			// The dialog only learns whether a figure is waiting; the figure itself is converted
			// on OK.
			int count = figureEntities == null || figureEntities.Count <= 0 ? 0 : 1;
			DesignSymbolCreateDialog designSymbolCreateDialog = new DesignSymbolCreateDialog(this, arg, editSymbolPartsItem, count != 0, pageName)
			{
				IsModelMode = isModelMode,
				IsSymbolSizeWH = isSymbolSizeWH,
				SymbolSizeW = symbolSizeW,
				SymbolSizeH = symbolSizeH,
				SymbolSize = symbolSize,
				ElectricLength = electricLength,
				ElectricKW = electricKW,
				ElectricVA = electricVA,
				UseElectricW = useElectricW,
				UseElectricKVA = useElectricKVA,
				ElPhase = elPhase,
				ElVoltage = elVoltage,
				ElOpeRatedCurrent = elOpeRatedCurrent,
				ElOpeMaxCurrent = elOpeMaxCurrent,
				ElConstructionSection = elConstructionSection,
				ElStartMethod = elStartMethod,
				MoveWithWire = moveWithWire,
				IsAutoOffsetForElectricWire = isAutoOffsetForElectricWire,
				LineThicknessWidths = base.Widths,
				UniqueKey = lp_Key
			};
			// The names are passed only when present, so an empty value leaves the dialog's own
			// default.
			if (!string.IsNullOrEmpty(lp_H_Name))
			{
				designSymbolCreateDialog.H_Name = lp_H_Name;
			}
			if (!string.IsNullOrEmpty(lp_Name1))
			{
				designSymbolCreateDialog.Name1 = lp_Name1;
			}
			designSymbolCreateDialog.Flux1 = lp_Flux1;
			designSymbolCreateDialog.N1 = lp_N1;
			designSymbolCreateDialog.Maint = lp_Maint;
			designSymbolCreateDialog.Lamp_Color = lp_Lamp_Color;
			designSymbolCreateDialog.Wat = lp_Wat;
			designSymbolCreateDialog.Sunpo_D = lp_Sunpo_D;
			designSymbolCreateDialog.Sunpo_W = lp_Sunpo_W;
			designSymbolCreateDialog.Sunpo_H = lp_Sunpo_H;
			designSymbolCreateDialog.Maker = lp_Maker;
			designSymbolCreateDialog.ProtectData = lp_ProtectData;
			// The dialog receives a copy of the utilization factor, so edits in the dialog do not
			// change the field.
			if (lp_UtilFactor != null)
			{
				designSymbolCreateDialog.UtilFactor = lp_UtilFactor.Clone();
			}
			else
			{
				designSymbolCreateDialog.UtilFactor = null;
			}
			designSymbolCreateDialog.AttachmentAngle = attachmentAngle;
			designSymbolCreateDialog.EmergencyLightingData = lp_EmergencyLightingData;
			if (editTypes == DesignSymbolCreateDialog.EditTypes.DesignSymbolAdd)
			{
				designSymbolCreateDialog.Text = "単線記号の追加";
			}
			else
			{
				designSymbolCreateDialog.Text = "単線記号の編集";
			}
			designSymbolCreateDialog.SetControlEnabled();
			// A new dialog is built on every call, so the handlers are attached to each one.
			designSymbolCreateDialog.ClearNoSizeEdit += new EventHandler(OnClearNoSizeEdit);
			designSymbolCreateDialog.DeleteSymbol += new EventHandler(OnDeleteSymbol);
			designSymbolCreateDialog.DeleteParts += new EventHandler(OnDeleteParts);
			designSymbolCreateDialog.AttachmentAngleChanged += new EventHandler(OnAttachmentAngleChanged);
			DialogResult dialogResult = ValleLia.Application.ModalDialog.Show(designSymbolCreateDialog);
			// For new symbols the chosen view-scale ratio is kept in the application parameters,
			// where OnInitialize reads it for the next new symbol. The height ratio is kept only
			// when sizes are separate.
			if (editTypes == DesignSymbolCreateDialog.EditTypes.DesignSymbolAdd)
			{
				ValleLia.Application.Parameters.set_String("Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScale", designSymbolCreateDialog.SymbolRatioByViewScale.ToString());
				if (designSymbolCreateDialog.IsSymbolSizeWH)
				{
					ValleLia.Application.Parameters.set_String("Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScaleH", designSymbolCreateDialog.SymbolRatioByViewScaleH.ToString());
				}
			}
			// The values are read back whatever the result, so a later dialog in this session
			// starts from what the user last entered.
			isSymbolSizeWH = designSymbolCreateDialog.IsSymbolSizeWH;
			electricLength = designSymbolCreateDialog.ElectricLength;
			electricKW = designSymbolCreateDialog.ElectricKW;
			electricVA = designSymbolCreateDialog.ElectricVA;
			useElectricW = designSymbolCreateDialog.UseElectricW;
			useElectricKVA = designSymbolCreateDialog.UseElectricKVA;
			elPhase = designSymbolCreateDialog.ElPhase;
			elVoltage = designSymbolCreateDialog.ElVoltage;
			elOpeRatedCurrent = designSymbolCreateDialog.ElOpeRatedCurrent;
			elOpeMaxCurrent = designSymbolCreateDialog.ElOpeMaxCurrent;
			elConstructionSection = designSymbolCreateDialog.ElConstructionSection;
			elStartMethod = designSymbolCreateDialog.ElStartMethod;
			moveWithWire = designSymbolCreateDialog.MoveWithWire;
			isAutoOffsetForElectricWire = designSymbolCreateDialog.IsAutoOffsetForElectricWire;
			isModelMode = designSymbolCreateDialog.IsModelMode;
			// The ratio properties are kept only in paper mode and only when the referenced part
			// type uses them. Separate sizes use the W and H keys and drop the square key; the
			// square case does the reverse.
			PartsItem refPartsItem = arg.FindDesignSymbolRefPartsItem(editSymbolPartsItem);
			if (!isModelMode && refPartsItem.IsUseSymbolRatioByViewScaleEntityType())
			{
				if (isSymbolSizeWH)
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScale");
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScaleW", designSymbolCreateDialog.SymbolRatioByViewScaleW.ToString(), null, PartsDataTypes.Parts);
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScaleH", designSymbolCreateDialog.SymbolRatioByViewScaleH.ToString(), null, PartsDataTypes.Parts);
				}
				else
				{
					editSymbolPartsItem.PropertyDatasReferrer.SetData("SymbolRatioByViewScale", designSymbolCreateDialog.SymbolRatioByViewScale.ToString(), null, PartsDataTypes.Parts);
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleW");
					editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleH");
				}
			}
			else
			{
				editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScale");
				editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleW");
				editSymbolPartsItem.PropertyDatasReferrer.Remove("SymbolRatioByViewScaleH");
			}
			editSymbolPartsItem.PropertyDatasReferrer.SetData("Aggregate", designSymbolCreateDialog.IsAggregate.ToString(), null, PartsDataTypes.Parts);
			// The old key is read before it is overwritten, then passed on to
			// ShowCreateDialog_OKClick.
			string oldAggregateGroupKey = editSymbolPartsItem.GetPropertyValue("AggregateGroupKey");
			editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroupKey", designSymbolCreateDialog.AggregateGroupKey, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup1", designSymbolCreateDialog.AggregateGroup1, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup2", designSymbolCreateDialog.AggregateGroup2, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup3", designSymbolCreateDialog.AggregateGroup3, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("IsSetTypeNumber", designSymbolCreateDialog.IsSetTypeNumber.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("TypeNumber", designSymbolCreateDialog.TypeNumber, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("HeightType", designSymbolCreateDialog.HeightType, null, PartsDataTypes.Parts);
			// Luminaire data is written only for the "Luminaire" group. For any other group, every
			// property whose key starts with Lp_ is removed, along with the attachment angle.
			if (designSymbolCreateDialog.AggregateGroupKey == "Luminaire")
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_H_Name", designSymbolCreateDialog.H_Name, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Name1", designSymbolCreateDialog.Name1, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Flux1", designSymbolCreateDialog.Flux1.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_N1", designSymbolCreateDialog.N1.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Maint", designSymbolCreateDialog.Maint.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Lamp_Color", designSymbolCreateDialog.Lamp_Color.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Wat", designSymbolCreateDialog.Wat.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Sunpo_D", designSymbolCreateDialog.Sunpo_D.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Sunpo_W", designSymbolCreateDialog.Sunpo_W.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Sunpo_H", designSymbolCreateDialog.Sunpo_H.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Maker", designSymbolCreateDialog.Maker, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_ProtectData", designSymbolCreateDialog.ProtectData.ToString(), null, PartsDataTypes.Parts);
				if (designSymbolCreateDialog.UtilFactor != null)
				{
					editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_UtilFactor", designSymbolCreateDialog.UtilFactor.ToString(), null, PartsDataTypes.Parts);
				}
				editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_Key", designSymbolCreateDialog.UniqueKey, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AttachmentAngle", designSymbolCreateDialog.AttachmentAngle.ToString(), null, PartsDataTypes.Parts);
				if (designSymbolCreateDialog.AvailableEmergencyLighting)
				{
					// The old count defaults to -1 when absent, which skips the cleanup loop.
					// Items are stored under indexed keys from 0, and keys left over from a longer
					// old list are removed: an old count of 5 and a new count of 3 remove indexes
					// 3 and 4.
					int oldCount = StringConvert.ToInt32(editSymbolPartsItem.PropertyDatasReferrer.GetValue("Lp_EmergencyLighting.Count", "-1"));
					EmergencyLightingItemList emergencyLightingData = designSymbolCreateDialog.EmergencyLightingData;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_EmergencyLighting.Count", emergencyLightingData.Count.ToString(), "", PartsDataTypes.Parts);
					int index = 0;
					foreach (EmergencyLightingItem emergencyLightingItem in emergencyLightingData)
					{
						editSymbolPartsItem.PropertyDatasReferrer.SetData(string.Concat("Lp_EmergencyLighting", index.ToString()), emergencyLightingItem.ToString(), "", PartsDataTypes.Parts);
						index++;
					}
					for (int j = index; j < oldCount; j++)
					{
						editSymbolPartsItem.PropertyDatasReferrer.Remove(string.Concat("Lp_EmergencyLighting", j.ToString()));
					}
					// Only a positive illuminance is stored; zero or less removes the key.
					if (emergencyLightingData.Illuminance > 0f)
					{
						editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_EmergencyLighting.Illuminance", emergencyLightingData.Illuminance.ToString(), "", PartsDataTypes.Parts);
					}
					else
					{
						editSymbolPartsItem.PropertyDatasReferrer.Remove("Lp_EmergencyLighting.Illuminance");
					}
				}
				else
				{
					// A count of -1 records that the symbol has no emergency lighting data.
					editSymbolPartsItem.PropertyDatasReferrer.SetData("Lp_EmergencyLighting.Count", "-1", "", PartsDataTypes.Parts);
				}
			}
			else
			{
				// Keys are collected first and removed afterwards, so the key collection is not
				// changed while it is being enumerated.
				List<string> lpKeys = new List<string>();
				foreach (string key in editSymbolPartsItem.PropertyDatasReferrer.Keys)
				{
					if (key.StartsWith("Lp_"))
					{
						lpKeys.Add(key);
					}
				}
				foreach (string lpKey in lpKeys)
				{
					editSymbolPartsItem.PropertyDatasReferrer.Remove(lpKey);
				}
				editSymbolPartsItem.PropertyDatasReferrer.Remove("AttachmentAngle");
			}
			// Electric properties are written for every group, unlike the luminaire block above.
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElExtraLength", designSymbolCreateDialog.ElectricLength.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElLoadCapacityKW", designSymbolCreateDialog.ElectricKW.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElLoadCapacityVA", designSymbolCreateDialog.ElectricVA.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("UseElLoadCapacityW", designSymbolCreateDialog.UseElectricW.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("UseElLoadCapacityKVA", designSymbolCreateDialog.UseElectricKVA.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElPhase", designSymbolCreateDialog.ElPhase, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElVoltage", designSymbolCreateDialog.ElVoltage.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElOpeRatedCurrent", designSymbolCreateDialog.ElOpeRatedCurrent.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElOpeMaxCurrent", designSymbolCreateDialog.ElOpeMaxCurrent.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElConstructionSection", designSymbolCreateDialog.ElConstructionSection, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("ElStartMethod", designSymbolCreateDialog.ElStartMethod, null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("MoveWithWire", designSymbolCreateDialog.MoveWithWire.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("IsAutoOffsetForElectricWire", designSymbolCreateDialog.IsAutoOffsetForElectricWire.ToString(), null, PartsDataTypes.Parts);
			// Note and diffuser-box properties are kept only when the referenced part type
			// supports them; otherwise the keys are removed.
			if (refPartsItem.IsAddMarkAvailableEntityType())
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsAddNote", designSymbolCreateDialog.AddMark.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("NotePositionX", designSymbolCreateDialog.WidthLocation.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("NotePositionY", designSymbolCreateDialog.HeightLocation.ToString(), null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsNoteNoPrint", designSymbolCreateDialog.IsNoPrint.ToString(), null, PartsDataTypes.Parts);
			}
			else
			{
				editSymbolPartsItem.PropertyDatasReferrer.Remove("IsAddNote");
				editSymbolPartsItem.PropertyDatasReferrer.Remove("NotePositionX");
				editSymbolPartsItem.PropertyDatasReferrer.Remove("NotePositionY");
				editSymbolPartsItem.PropertyDatasReferrer.Remove("IsNoteNoPrint");
			}
			if (refPartsItem.IsDiffuserWithBoxEntityType())
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsDiffuserWithBox", designSymbolCreateDialog.IsDiffuserWithBox.ToString(), null, PartsDataTypes.Parts);
			}
			else
			{
				editSymbolPartsItem.PropertyDatasReferrer.Remove("IsDiffuserWithBox");
			}
			editSymbolPartsItem.PropertyDatasReferrer.SetData("IsDiffuserMark", designSymbolCreateDialog.IsDiffuserMark.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkAirDirection", ((Enum)designSymbolCreateDialog.Direction).ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkSize", designSymbolCreateDialog.MarkSize.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkSeparation", designSymbolCreateDialog.Separation.ToString(), null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkLineThickness", designSymbolCreateDialog.LineThickness.ToString(), null, PartsDataTypes.Parts);
			// The mark type packs two choices: 2 when the mark is not a balloon, plus 1 when no
			// mark is drawn. Example: not a balloon and no mark gives 3; a balloon with a mark
			// gives 0.
			int diffuserMarkType = (designSymbolCreateDialog.IsBalloon ? 0 : 2);
			if (!designSymbolCreateDialog.DrawMark)
			{
				diffuserMarkType |= 1;
			}
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DiffuserMarkType", diffuserMarkType.ToString(), null, PartsDataTypes.Parts);
			// A symbol with no primitive gives nothing to compare with, so the next save
			// recomputes every chain distance as for a new symbol.
			if (!editSymbolPartsItem.IsDesignSymbolExistPrimitive())
			{
				previousSymbolID = null;
			}
			// This command string goes to the main form after OK or Cancel. It names the tab,
			// folder and item whose remembered values are reset.
			string tabName = (ValleLia.Application.SharingSettings.SharingModeParts ? "TabUserDesignSymbolSharing" : "TabUserDesignSymbolLocal");
			string fullPath = editTreeFolder.FullPath;
			string fullID = editSymbolPartsItem.PartsID.FullID;
			string str = string.Concat(new string[] { "Cmd.Parts.SpotPartsCreate.", tabName, "|", fullPath, "|", fullID, "|ResetPreviousValue" });
			switch (dialogResult)
			{
				case DialogResult.OK:
				{
					ShowCreateDialog_OKClick(designSymbolCreateDialog, oldAggregateGroupKey);
					ValleLia.Application.MainForm.OnCommand(str);
					break;
				}
				case DialogResult.Cancel:
				{
					ValleLia.Application.MainForm.OnCommand(str);
					break;
				}
				// Abort starts figure selection. The panels are added and the toggles hooked so
				// that hidden-line and screen-aligned selections can run alongside it.
				case DialogResult.Abort:
				{
					registEntityType = DesignSymbolCreate.RegistEntityType.DesignSymbol;
					base.SelectItem = cmdSelectEntityFigure;
					panel = new DesignSymbolCreatePanel();
					base.AddPanel(panel, 10);
					notRotatePanel = new DesignSymbolCreateNotRotatePanel();
					notRotatePanel.NotRotateSelectButtonClicked += new EventHandler(OnNotRotateSelectButtonClicked);
					notRotatePanel.ElectricHideAreaButtonClicked += new EventHandler(OnElectricHideAreaButtonClicked);
					base.AddPanel(notRotatePanel, 10);
					break;
				}
				case DialogResult.Retry:
				{
					// Retry imports luminaire data through the external tool and reopens the
					// dialog on the light data page.
					SelectLorvolin();
					break;
				}
				// Ignore lets the user pick a reference part in the drawing; OnSelectChangedEntity
				// handles the pick.
				case DialogResult.Ignore:
				{
					registEntityType = DesignSymbolCreate.RegistEntityType.AssignedComponent;
					base.SelectItem = cmdSelectEntityMachine;
					break;
				}
				// Yes picks the reference part from the parts list dialog instead.
				case DialogResult.Yes:
				{
					registEntityType = DesignSymbolCreate.RegistEntityType.AssignedComponent;
					SelectPartsDialog();
					break;
				}
			}
			// The sizes are copied only after the switch, so ShowCreateDialog_OKClick still
			// compares the dialog sizes with the values from before this dialog.
			symbolSizeW = designSymbolCreateDialog.SymbolSizeW;
			symbolSizeH = designSymbolCreateDialog.SymbolSizeH;
			symbolSize = designSymbolCreateDialog.SymbolSize;
			SetOperationMessage();
		}

		/// <summary>
		/// Local items use their full ID and shared items get the "\UserSharing" suffix. A null
		/// item gives an empty string.
		/// </summary>
		private string GetPreviousItemID(PartsItem symbolPartsItem)
		{
			if (symbolPartsItem == null)
			{
				return "";
			}
			if (arg.DlgFileType != PartsSheetFileTypes.UserDesignSymbolSharing)
			{
				string fullID = symbolPartsItem.FullID;
				GC.KeepAlive(this);
				return fullID;
			}
			string str = "\\UserSharing";
			string str1 = string.Concat(symbolPartsItem.FullID, str);
			GC.KeepAlive(this);
			return str1;
		}

		/// <summary>
		/// Lets the user choose a reference part from the parts list. The dialog starts with a
		/// rotation that shows the symbol's stored orientation relative to the part's default. On
		/// OK a temporary part entity is built and registered and the choice is remembered. The
		/// symbol dialog then reopens on the assigned component page.
		/// </summary>
		private void SelectPartsDialog()
		{
			string str = null;
			SpotPartsCreateDialog spotPartsCreateDialog = new SpotPartsCreateDialog()
			{
				Arg = GetSpotPartsCommandArg()
			};
			// The dialog's window size is restored from the parameters and saved again after it
			// closes.
			ValleLia.Application.Parameters.GetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", spotPartsCreateDialog);
			spotPartsCreateDialog.OnInitialize();
			Point point = Point.XVector;
			Point point1 = Point.ZVector;
			PartsItem partsItem = spotPartsCreateDialog.GetPartsItem();
			// The start axes first undo the default matrix of the part the dialog opens on;
			// applying the symbol's own default matrix then gives its orientation relative to that
			// part. Without a stored symbol matrix the part's matrix is reapplied, which gives
			// back plain X and Z.
			if (partsItem != null)
			{
				Matrix matrix = partsItem.ParentFolder.SpotInfo.GetDefaultMatrix();
				point.op_MultiplicationAssignment(matrix.Inverse());
				point1.op_MultiplicationAssignment(matrix.Inverse());
			}
			if (editSymbolPartsItem != null && editSymbolPartsItem.ContainsDesignSymbolDefaultMatrix())
			{
                Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
                point.op_MultiplicationAssignment(designSymbolDefaultMatrix);
                point1.op_MultiplicationAssignment(designSymbolDefaultMatrix);
            }
			else if (partsItem != null)
			{
                Matrix matrix1 = partsItem.ParentFolder.SpotInfo.GetDefaultMatrix();
                point.op_MultiplicationAssignment(matrix1);
                point1.op_MultiplicationAssignment(matrix1);
            }
			// The rotation is handed over as a plane built from the turned Z as normal and the
			// turned X as vector, the same argument order RegistParts uses.
			spotPartsCreateDialog.SetRotateMatrix((Matrix.FromPlane(point1, point)));
			DialogResult dialogResult = ValleLia.Application.ModalDialog.Show(spotPartsCreateDialog);
			ValleLia.Application.Parameters.SetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", spotPartsCreateDialog);
            if (dialogResult == DialogResult.OK)
			{
				PartsItem partsItem1 = spotPartsCreateDialog.GetPartsItem();
				Matrix matrix2 = partsItem1.ParentFolder.SpotInfo.GetDefaultMatrix();
				// The chosen part's default matrix combined with the user's rotation gives the
				// vector and normal of the temporary entity.
				Point point2 = Point.XVector * matrix2 * spotPartsCreateDialog.Arg.RotateMatrix;
				Point point3 = Point.ZVector * matrix2 * spotPartsCreateDialog.Arg.RotateMatrix;
				PartsEntity partsEntity = base.CreateDummyPartsEntity(partsItem1, false, spotPartsCreateDialog.GetSpotPartsParameters(), Matrix.FromPlane(point3, point2));
				if (spotPartsCreateDialog.IsParametric())
				{
					PartsDatas properties = spotPartsCreateDialog.GetProperties();
					str = null;
					if (properties != null)
					{
                        if (properties.TryGetValue("PartsIDParametric", ref str))
                        {
                            PartsID partsID = new PartsID(str);
                            if (!partsID.IsEmpty() && !partsID.IsEmptyItemID())
                            {
                                partsEntity.SetPropertyValue("PartsIDParametric", partsID.FullID, "", PartsDataTypes.Parts);
                                // Parametric folders list their items under indexed ID.n keys. The
                                // first index whose ID matches gives the Name.n value used as the
                                // model number: with a count of 3 and a match at ID.1, Name.1 is
                                // read.
                                int parametricCount = arg.GetParametricValue(partsID.FolderFullID, "Count", 0);
                                int n = 0;
                                if (0 < parametricCount)
                                {
                                    do
                                    {
                                        if (arg.GetParametricValue(partsID.FolderFullID, string.Concat("ID.", n), "") == partsID.ItemID)
                                        {
                                            string str1 = arg.GetParametricValue(partsID.FolderFullID, string.Concat("Name.", n), "");
                                            if (!string.IsNullOrEmpty(str1))
                                            {
                                                partsEntity.SetPropertyValue("型番", str1, "", PartsDataTypes.Parent);
                                            }
                                            break;
                                        }
                                        n++;
                                    }
                                    while (n < parametricCount);
                                }
                            }
                        }
                    }
				}
				bool registered = false;
				if (partsEntity != null)
				{
					FacilityEntity facilityEntity = partsEntity as FacilityEntity;
					// The temporary entity must pass the same check as a drawing pick. When it
					// fails, nothing is registered and the user sees an error.
					if (facilityEntity != null && IsRegistOK(facilityEntity))
					{
						RegistParts(facilityEntity, null);
						registered = true;
					}
				}
				// The entity's data has already been copied into the symbol properties, so pending
				// entity updates are cancelled.
				base.CancelUpdateEntities();
				// The tree path, item ID, tree name and file type are remembered only after a
				// successful registration; GetSpotPartsCommandArg reads them next time.
				if (registered)
				{
					ValleLia.Application.Parameters.set_String("Cmd.Parts.DesignSymbolCreate.TreePath", spotPartsCreateDialog.GetTreeFolderFullPath());
					ValleLia.Application.Parameters.set_String("Cmd.Parts.DesignSymbolCreate.FullID", spotPartsCreateDialog.GetPartsItem().FullID);
					string selectTreeDialogName = spotPartsCreateDialog.Arg.SelectTreeDialogName;
					ValleLia.Application.Parameters.set_String("Cmd.Parts.DesignSymbolCreate.TreeName", selectTreeDialogName);
					PartsSheetFileTypes dlgFileType = spotPartsCreateDialog.Arg.DlgFileType;
					ValleLia.Application.Parameters.SetValue<PartsSheetFileTypes>("Cmd.Parts.DesignSymbolCreate.DefType", dlgFileType);
                }
                else
                {
					ValleLia.Application.MessageBox.ShowError("選択した部材は複線部材として登録できません。", "部材一覧から選択");
                }
			}
			ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabAssignedComponent);
		}

		/// <summary>
		/// Builds the argument for the parts list dialog. Defaults come from remembered parameters.
		/// When the symbol already refers to a part, that part's tree item is searched in the tree
		/// for its sheet type, then in the system tree of its language, to choose the file type and
		/// the start folder.
		/// </summary>
		private SpotPartsCommandArg GetSpotPartsCommandArg()
		{
			SpotPartsCommandArg spotPartsCommandArg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.DesignSymbolRefParts)
			{
				SingleType = SpotPartsCommandArg.SingleTypes.Double,
				EditNotSelect = true,
				Command = this
			};
			// Exchange name settings come from the current document's settings.
			spotPartsCommandArg.ExchangeNameSettings.Load(base.DocumentSettings);
			string treePath = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.TreePath", "");
			string fullID = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.FullID", "");
			string treeName = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.TreeName", "単線記号[部材]");
			PartsSheetFileTypes dlgFileType = ValleLia.Application.Parameters.GetEnum<PartsSheetFileTypes>("Cmd.Parts.DesignSymbolCreate.DefType", PartsSheetFileTypes.System);
			SpotPartsTreeLanguage linksLanguage = ValleLia.Application.SpotPartsTreeDefaultLanguage;
			if (editSymbolPartsItem.GetDesignSymbolRefPartsID() != null)
			{
				PartsID designSymbolRefPartsID = editSymbolPartsItem.GetDesignSymbolRefPartsID();
				SpotPartsTreeItem spotPartsTreeItem = null;
				PartsSheetInfo partsSheetInfo = PartsSheets.GetPartsSheetInfo(designSymbolRefPartsID.SheetID);
				if (partsSheetInfo != null)
				{
					// Sheet types not listed here are searched in the local user tree.
					switch (partsSheetInfo.FileType)
					{
						case PartsSheetFileTypes.UserSharing:
						{
							string str1 = "";
							spotPartsTreeItem = ValleLia.Application.SpotPartsTreeItemsUserSharing.FindParts(designSymbolRefPartsID.FolderFullID, str1);
							break;
						}
						case PartsSheetFileTypes.MakerLocal:
						{
							string str2 = "";
							spotPartsTreeItem = ValleLia.Application.SpotPartsTreeItemsMakerLocal.FindParts(designSymbolRefPartsID.FolderFullID, str2);
							break;
						}
						case PartsSheetFileTypes.MakerSharing:
						{
							string str3 = "";
							spotPartsTreeItem = ValleLia.Application.SpotPartsTreeItemsMakerSharing.FindParts(designSymbolRefPartsID.FolderFullID, str3);
							break;
						}
						default:
						{
							string empty = string.Empty;
							spotPartsTreeItem = ValleLia.Application.SpotPartsTreeItemsUserLocal.FindParts(designSymbolRefPartsID.FolderFullID, empty);
							break;
						}
					}
					if (spotPartsTreeItem != null)
					{
						// The file type changes only when the tree item was really found, so a
						// stale reference keeps the remembered type.
						dlgFileType = partsSheetInfo.FileType;
					}
				}
				// Parts found in no user or maker tree are searched in the system tree of the
				// language taken from their sheet ID. That language is also passed to the dialog.
				if (spotPartsTreeItem == null)
				{
					linksLanguage = PartsID.GetPartsLanguage(designSymbolRefPartsID.SheetID);
					if (ValleLia.Application.get_SpotPartsTreeItemsSystem(linksLanguage) != null)
					{
						string empty1 = string.Empty;
						spotPartsTreeItem = ValleLia.Application.get_SpotPartsTreeItemsSystem(linksLanguage).FindParts(designSymbolRefPartsID.FolderFullID, empty1);
					}
					if (spotPartsTreeItem != null)
					{
						dlgFileType = PartsSheetFileTypes.System;
					}
				}
                if (spotPartsTreeItem != null)
                {
                    SpotPartsTree parent = spotPartsTreeItem.Parent;
                    if (parent != null)
                    {
                        // The start folder is the found item's parent, and the start item is
                        // always the reference ID, found or not.
                        treePath = parent.FullPath;
                    }
                }
                fullID = designSymbolRefPartsID.FullID;
			}
			else if (ValleLia.Application.SharingSettings.EnabledSharingParts && ValleLia.Application.SharingSettings.SharingModeParts)
			{
				switch (dlgFileType)
				{
					case PartsSheetFileTypes.UserLocal:
					{
						dlgFileType = PartsSheetFileTypes.UserSharing;
						break;
					}
					case PartsSheetFileTypes.MakerLocal:
					{
						dlgFileType = PartsSheetFileTypes.MakerSharing;
						break;
					}
				}
			}
			else
			{
				switch (dlgFileType)
				{
					case PartsSheetFileTypes.UserSharing:
					{
						dlgFileType = PartsSheetFileTypes.UserLocal;
						break;
					}
					case PartsSheetFileTypes.MakerSharing:
					{
						dlgFileType = PartsSheetFileTypes.MakerLocal;
						break;
					}
				}
			}
			if (!string.IsNullOrEmpty(treePath))
			{
				spotPartsCommandArg.SetDefault(treePath, fullID, "");
			}
            spotPartsCommandArg.DlgFileType = dlgFileType;
            spotPartsCommandArg.SelectedLanguage = linksLanguage;
			spotPartsCommandArg.SelectTreeDialogName = treeName;
			// A dummy reference has no parametric parameters, so an empty provider is used.
			if (!editSymbolPartsItem.GetDesignSymbolRefPartsID().IsDummy())
			{
				spotPartsCommandArg.PartsParameters = editSymbolPartsItem.GetDesignSymbolParametricParameters();
			}
			else
			{
				spotPartsCommandArg.PartsParameters = new SettingsProvider();
			}
		    // When sharing is not enabled at all, shared types are forced back to their local
		    // counterparts whatever was chosen above.
		    PartsSheetFileTypes partsSheetFileType = spotPartsCommandArg.DlgFileType;
		    if (!ValleLia.Application.SharingSettings.EnabledSharingParts)
		    {
			    switch (partsSheetFileType)
			    {
				    case PartsSheetFileTypes.UserSharing:
				    {
					    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserLocal;
					    break;
				    }
				    case PartsSheetFileTypes.MakerSharing:
				    {
					    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.MakerLocal;
					    break;
				    }
			    }
		    }
		    GC.KeepAlive(this);
			return spotPartsCommandArg;
		}

		/// <summary>
		/// Turns the confirmed figure into the symbol's primitives. Returns false with no change
		/// unless the item, the figure and its viewport are all set. Hidden-line and screen-aligned
		/// entities are converted together with the figure, and the parts are turned into the
		/// symbol's base orientation. When no reference part exists yet, a suitable part in the
		/// figure becomes the reference.
		/// </summary>
		private bool RegistSymbol()
		{
			bool registered;
			if (editSymbolPartsItem == null || figureEntities == null || figureViewport == null)
			{
				registered = false;
			}
			else
			{
				if (hideAreaEntities == null)
				{
					hideAreaEntities = new DbEntities();
				}
				// Side-selection entities are added to the figure set so they are converted too.
				// Their membership by ID then sets each part's suffix or flag.
				figureEntities.Add(hideAreaEntities);
				if (notRotateEntities == null)
				{
					notRotateEntities = new DbEntities();
				}
				figureEntities.Add(notRotateEntities);
				// The paper matrix of the pick viewport takes primitives from model space into the
				// sheet plane.
				Matrix matrix = figureViewport.ToPaperMatrix;
                matrix = Matrix.Identity * matrix;
				// The box starts with zero size at the origin, which is where the base point lands
				// after moving, so the measured size always includes the base point.
				Box box = new Box()
				{
					Center = Point.Empty,
					Vector = Point.XVector,
					Normal = Point.ZVector,
					Width = 0,
					Height = 0
				};
				// The pick viewport's scale becomes the symbol's base scale below and is divided
				// into GetSymbolMultiply.
				symbolSelectedViewScale = figureViewport.Scale;
                Dictionary<string, Part> dictionary = new Dictionary<string, Part>();
				// The multiplier comes from the current reference part; without a real reference
				// GetSymbolMultiply falls back to its class-free value.
				PartsItem partsItem = arg.FindDesignSymbolRefPartsItem(editSymbolPartsItem);
				double symbolMultiply = GetSymbolMultiply(partsItem, editSymbolPartsItem.GetPropertyValue("AggregateGroupKey"));
				int primIndex = 0;
				// Entities PrimitiveRegist cannot convert, and plain parts connecting ports, are
				// skipped. primIndex carries across entities so part names stay unique.
				foreach (DbEntity dbEntity in figureEntities.Values)
				{
					if (!IsRegistSymbolOK(dbEntity) || dbEntity.EntityType == "Facility.PartsConnectingPort.PartsConnectingPort")
					{
						continue;
					}
					PrimitiveRegist(dictionary, ref primIndex, dbEntity, figureViewport, figurePoint, matrix, symbolMultiply, ref box, hideAreaEntities.Contains(dbEntity.ID), notRotateEntities.Contains(dbEntity.ID));
				}
				editSymbolPartsItem.Parts = dictionary;
				string str = "記号縮尺";
				string empty = (isModelMode ? "実寸" : "用紙");
				editSymbolPartsItem.PropertyDatasReferrer.SetData(str, empty, null, PartsDataTypes.Parts);
				// The screen-aligned base point is stored relative to the figure base point,
				// flattened onto the base plane and scaled the same way PrimitiveRegist scales
				// primitives.
				if (notRotateEntities.Count > 0)
				{
					Point point = (notRotatePoint - figurePoint) * matrix;
					point.Z = 0;
					double scale = 1;
					double multiplier = symbolMultiply;
					if (isModelMode)
					{
						multiplier = 1;
					}
					else
					{
						Viewport viewport = figureViewport;
						if (viewport != null)
						{
							scale = viewport.Scale;
						}
					}
					Point point1 = point * scale * multiplier;
					editSymbolPartsItem.NotRotatePoint = point1;
					Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
					// The current default matrix is saved with the screen-aligned point, so that
					// point is tied to the orientation it was measured in.
					editSymbolPartsItem.NotRotateMatrix = designSymbolDefaultMatrix;
				}
				// Width and height are rounded to 0.1, so a width of 12.34 becomes 12.3. The
				// square size takes the width.
				double measuredWidth = Calc.Round(box.Width, 1);
				double measuredHeight = Calc.Round(box.Height, 1);
				symbolSizeW = measuredWidth;
				symbolSizeH = measuredHeight;
				symbolSize = measuredWidth;
				noSizeEdit = true;
				editSymbolPartsItem.SingleBaseScale = symbolSelectedViewScale;
				editSymbolPartsItem.SingleBaseScale = symbolSelectedViewScale;
				// Parts are kept turned by the inverse of the default matrix; RegistParts and the
				// rotation setters undo that by rotating with the old matrix.
				Matrix matrix1 = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
				Matrix matrix2 = matrix1.Inverse();
				RotateSymbol(editSymbolPartsItem, matrix2);
				// View masks follow the stored default orientation, so ports and search points
				// show only in the matching view.
				ViewMaskFlags viewMaskFlagsFromMatrix = GetViewMaskFlagsFromMatrix(editSymbolPartsItem.GetDesignSymbolDefaultMatrix());
				SetViewMask(editSymbolPartsItem.Parts, viewMaskFlagsFromMatrix);
				// Without a real reference part, each registrable part in the figure is registered
				// in turn, so the last one's data and height type remain.
				if (partsItem.IsDummy())
				{
					foreach (DbEntity dbEntity1 in figureEntities.Values)
					{
						FacilityEntity facilityEntity = dbEntity1 as FacilityEntity;
						if (!IsRegistOK(facilityEntity))
						{
							continue;
						}
						RegistParts(facilityEntity, figureViewport);
						Point basePoint = facilityEntity.BasePoint;
						// The height type is the plan height key nearest to the part's base point
						// Z.
						string nearHeightKey = base.Database.PlanHeightSettings.GetNearHeightKey(basePoint.Z);
						editSymbolPartsItem.PropertyDatasReferrer.SetData("HeightType", nearHeightKey, null, PartsDataTypes.Parts);
					}
				}
				// The figure is consumed, and a later RegistSymbol returns false until a new
				// figure is confirmed.
				figureEntities = null;
				registered = true;
			}
			return registered;
		}

 		/// <summary>
 		/// Converts one entity into named parts added to parts. Returns true when the entity gave
 		/// at least one primitive. Primitives are moved to the base point, turned into paper space,
 		/// scaled, named by kind and given the entity's pen and paint where they have none. Texts
 		/// are added last in a fixed order.
 		/// </summary>
 		private bool PrimitiveRegist(Dictionary<string, Part> parts, ref int primIndex, DbEntity dbEntity, Viewport viewport, Point offset, Matrix mat, double mul, ref Box box, bool hide, bool notRotate)
		{
			string str;
			double multiplier;
			ICreatePrimitiveList primitiveLists = dbEntity as ICreatePrimitiveList;
			Entity entity = dbEntity as Entity;
			PrimitiveList primitiveLists1 = null;
			List<int> nums = null;
			List<int> nums1 = null;
			FacilityEntity facilityEntity = dbEntity as FacilityEntity;
			ValleLia.Entities.General.LineArrowed lineArrowed = dbEntity as ValleLia.Entities.General.LineArrowed;
			SortedList<int, Tuple<string, Part>> nums2 = new SortedList<int, Tuple<string, Part>>();
			// Entities with their own primitive list are used directly. Facility entities give the
			// primitives they show in the viewport, minus the subtext and chained item markers.
			if (primitiveLists != null)
			{
				primitiveLists1 = primitiveLists.CreatePrimitiveList();
			}
			else if (facilityEntity != null && viewport != null)
			{
				ValleLia.Primitives.Primitives primitives = facilityEntity.GetPrimitives(viewport);
				if (primitives != null)
				{
					primitiveLists1 = new PrimitiveList();
					nums = new List<int>();
					nums1 = new List<int>();
					// The counters for the text ordering list built below: plain texts count up
					// from 7 and unparsed subscript names count down from -1.
					int nextPlainNumber = 7;
					int nextUnparsedNumber = -1;
					foreach (string key in primitives.Keys)
					{
						Primitive item1 = primitives[key];
						if (item1 == null || key == "SubText" || key.StartsWith("ChainedItemPoint") || key.StartsWith("ChainedItemRectangle") || key.StartsWith("ChainedItemCircle"))
						{
							continue;
						}
						// nums records each kept primitive's kind from its key suffix, so nums[i]
						// lines up with primitive i: 4 electric port, 3 duct port, 2 pipe port, 1
						// search point, 0 anything else.
						if (key.EndsWith("(DesignSymbolConnectingPortElectric)"))
						{
							nums.Add(4);
						}
						else if (key.EndsWith("(DesignSymbolConnectingPortDuct)"))
						{
							nums.Add(3);
						}
						else if (key.EndsWith("(DesignSymbolConnectingPortPipe)"))
						{
							nums.Add(2);
						}
						else if (!key.EndsWith("(SearchPoint)") && !key.EndsWith("(SearchPointS)") && !key.EndsWith("(DesignSymbolSearchPoint)"))
						{
							nums.Add(0);
						}
						else
						{
							nums.Add(1);
						}
						// nums1 orders texts. A symbol_subscript_N key gives N, other subscript
						// keys get -1, -2 and so on, and NotSubScriptText keys get 7, 8 and up,
						// which sort after every subscript up to 6.
						if (item1.GetType() == typeof(Text))
						{
							if (!key.StartsWith("NotSubScriptText"))
							{
								string str1 = key.Replace("symbol_subscript_", "");
								int subscriptNumber = 0;
								if (int.TryParse(str1, out subscriptNumber))
								{
									nums1.Add(subscriptNumber);
								}
								else
								{
									nums1.Add(nextUnparsedNumber);
									nextUnparsedNumber--;
								}
							}
                            else
                            {
								nums1.Add(nextPlainNumber);
								nextPlainNumber++;
							}
						}
						primitiveLists1.Add(item1);
					}
				}
			}
			// Entities that are not an Entity, or that gave no primitive, add nothing and return
			// false.
			if (entity != null && primitiveLists1 != null && primitiveLists1.Count != 0)
			{
				int count = 0;
				int textIndex = 0;
				double viewScale = 1;
				multiplier = mul;
				if (isModelMode)
				{
					multiplier = 1;
				}
				else if (viewport != null)
				{
					viewScale = viewport.Scale;
				}
				for (int i = 0; i < primitiveLists1.Count; i++)
				{
					Primitive item2 = primitiveLists1[i];
					// The base point moves to the origin, the paper matrix is applied, and the
					// primitive drops to the base plane by removing its base point's Z.
					item2.Move(-offset);
					item2.Rotate(mat);
					Point empty = Point.Empty;
					Point basePoint = item2.GetBasePoint();
					empty.Z = basePoint.Z;
					Point point = -empty;
					item2.Move(point);
					if (item2.GetType() == typeof(Text))
					{
						Text text = (Text)item2;
                        ValleLia.Drawing.Text.Setting setting = text.Setting;
                        // Scaled texts without a standard scale get the inverse of the view scale
                        // (0.01 gives 100), so they keep their size after the view scaling below.
                        if (text.StandardScale == 0 && setting.Scaling && viewport != null)
						{
							double scale1 = viewport.Scale;
							if (scale1 != 0)
							{
								text.StandardScale = 1 / scale1;
							}
						}
						// Slope symbols in the text string are converted by
						// StringConvert.ConvertSlopeSymbol before storing.
						setting.String = StringConvert.ConvertSlopeSymbol(setting.String);
					}
					ValleLia.Primitives.LineArrowed item3 = item2 as ValleLia.Primitives.LineArrowed;
					// Arrow marks of a model arrowed line are scaled by its standard scale times
					// the view scale, so the marks keep their drawn size.
					if (item3 != null && lineArrowed != null && lineArrowed.IsModel && lineArrowed.StandardScale != 0 && viewport != null && viewport.Scale != 0)
					{
						double scale2 = viewport.Scale;
						item3.MarkSize.Scale((float)(lineArrowed.StandardScale * scale2));
					}
					// In paper mode the primitive is scaled by the view scale and the class
					// multiplier, so scale 0.01 with multiplier 1 turns a 1000-unit line into one
					// 10 long. In model mode both factors stay 1.
					item2.Scale(viewScale);
					item2.Scale(multiplier);
					Box boundingBox = item2.GetBoundingBox();
					double centreDistance = boundingBox.Center.Length();
					// Primitives centred more than 1,000,000 from the base point are left out.
					if (centreDistance > 1000000)
					{
						continue;
					}
					// The index grows until neither the plain name nor any suffixed point name
					// with it is taken, so points and other primitives never share an index.
					do
					{
						primIndex++;
						str = string.Concat("Prim(" + primIndex + ")");
					}
					while (parts.ContainsKey(str) || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(SearchPoint)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(SearchPointShow)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(SearchPointS)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(SearchPointShowS)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortPipe)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortDuct)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortElectric)") || parts.ContainsKey("Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolSearchPoint)"));
					if (item2.GetType() == typeof(ValleLia.Primitives.Point))
					{
						if (!(dbEntity is DesignSymbolConnectingPort))
						{
							if (nums == null || nums[i] != 4)
							{
								if (nums == null || nums[i] != 3)
								{
									if (nums == null || nums[i] != 2)
									{
										// Search point entities, and primitives of kind 1, become
										// design symbol search points; any other point is stored
										// as SearchPointShowS.
										if (dbEntity is PartsSearchPoint || nums != null && nums[i] == 1 || dbEntity is DesignSymbolSearchPoint || nums != null && nums[i] == 1)
										{
											str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolSearchPoint)";
										}
										else
										{
											str = "Prim(" + primIndex + ")_" + primIndex + "(SearchPointShowS)";
										}
									}
									else
									{
										str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortPipe)";
									}
								}
								else
								{
									str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortDuct)";
								}
							}
							else
							{
								str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortElectric)";
							}
						}
						else
						{
							// A connecting port entity is named by its own flags: electric first,
							// then pipe, and duct otherwise.
							DesignSymbolConnectingPort designSymbolConnectingPort = dbEntity as DesignSymbolConnectingPort;
							if (designSymbolConnectingPort.IsElectric)
							{
								str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortElectric)";
							}
							else if (designSymbolConnectingPort.IsPipe)
							{
								str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortPipe)";
							}
							else
							{
								str = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortDuct)";
							}
						}
						ValleLia.Primitives.Point point1 = item2 as ValleLia.Primitives.Point;
                        // The point location is rounded with Point.BasePointRound before storing.
                        Point location = Point.BasePointRound(point1.Location);
                        point1.Location = location;
                    }
					else
					{
						// A white fill on a paint area is dropped.
						if (item2.GetType() == typeof(PaintArea) && item2.Paint == PaintFlags.White)
						{
							item2.Paint = PaintFlags.None;
						}
						str = "Prim(" + primIndex + ")";
						// Texts numbered above 6 get the NotSubScriptText prefix. count advances
						// once for each text that has a number, keeping nums1 aligned with texts.
						if (item2.GetType() == typeof(Text) && nums1 != null && nums1.Count > count && nums1[count] > 6)
						{
							str = string.Concat("NotSubScriptText", "Prim(" + primIndex + ")");
						}
						if (item2.GetType() == typeof(Text) && nums1 != null && nums1.Count > count)
						{
							count++;
						}
						// Hidden-line entities and luminaire primitives get the
						// ElectricSymbolHideArea suffix, added only once.
						if ((hide || item2.GetType() == typeof(ValleLia.Primitives.Luminaire)) && !str.EndsWith("(ElectricSymbolHideArea)"))
						{
							str = string.Concat(new string[]
							{
							str,
							"(",
							"ElectricSymbolHideArea",
							")"
							});
						}
						// Screen-aligned texts also get the NotSubScriptText prefix.
						if (notRotate && item2.GetType() == typeof(Text))
						{
							str = string.Concat("NotSubScriptText", str);
						}
					}
					// The panel checks force pen colour, width and pattern to 0. Otherwise a value
					// of 0 is inherited from the entity, using the single-line width and pattern
					// when the facility entity draws as a single line in this viewport.
					if (panel.CheckPenColor)
					{
						item2.SetPenColor(0);
					}
					else if (item2.GetPenColor() == 0)
					{
						item2.SetPenColor(entity.PenColor);
					}
					if (panel.CheckPenWidth)
					{
						item2.SetPenWidth(0);
					}
					else if (item2.GetPenWidth() == 0)
					{
						if (facilityEntity != null && facilityEntity.canSingleDepiction(viewport))
						{
							item2.SetPenWidth(facilityEntity.SinglePenWidth);
						}
						else
						{
							item2.SetPenWidth(entity.PenWidth);
						}
					}
					if (panel.CheckPenPattern)
					{
						item2.SetPenPattern(0);
					}
					else if (item2.GetPenPattern() == 0)
					{
						if (facilityEntity != null && facilityEntity.canSingleDepiction(viewport))
						{
							item2.SetPenPattern(facilityEntity.SinglePenPattern);
						}
						else
						{
							item2.SetPenPattern(entity.PenPattern);
						}
					}
					// Colour paint is copied from the entity, except for a facility entity drawn
					// as a single line here.
					if (entity.Paint == PaintFlags.Color)
					{
						FacilityEntity facilityEntity1 = (object)entity as FacilityEntity;
						if (facilityEntity1 == null || viewport == null || !facilityEntity1.canSingleDepiction(viewport))
						{
							item2.Paint = entity.Paint;
						}
					}
					// A primitive without its own hatch takes the entity's hatch style, pitch and
					// width.
					if (item2.GetHatchStyle() == HatchStyles.None)
					{
						item2.SetHatchStyle(entity.HatchStyle);
						item2.SetHatchPitch(entity.HatchPitch);
						item2.SetHatchWidth(entity.HatchWidth);
					}
					// Pen patterns of 100 and above are reset to 0.
					if (item2.GetPenPattern() >= 100)
					{
						item2.SetPenPattern(0);
					}
					// Only non-text primitives count toward the symbol size, and all 8 corners of
					// each bounding box expand the box.
					if (!typeof(Text).IsInstanceOfType(item2))
					{
						Box box1 = item2.GetBoundingBox();
						for (int j = 0; j < 8; j++)
						{
							Point edge = box1.get_Edge(j);
							box.ExpandArea(edge);
						}
					}
					Part part = new Part()
					{
						Primitive = item2
					};
					// Screen-aligned parts carry the NotRotate flag, which SetViewMask keeps.
					if (notRotate)
					{
						part.ViewMask = ViewMaskFlags.NotRotate;
					}
					// Non-text primitives are stored now. Numbered texts wait in a sorted list,
					// and a second text with the same number is dropped.
					if (!(item2.GetType() == typeof(Text)) || nums1 == null || nums1.Count <= textIndex)
					{
						parts[str] = part;
					}
					else {
						int item4 = nums1[textIndex];
						if (!nums2.ContainsKey(item4))
						{
							nums2.Add(item4, new Tuple<string, Part>(str, part));
						}
						textIndex++;
					}
				}
				// Texts are added after the other primitives in ascending number, so subscripts
				// met as 2 then 1 are added as 1 then 2.
				IEnumerator<Tuple<string, Part>> enumerator = nums2.Values.GetEnumerator();
                try
                {
					while (enumerator.MoveNext())
					{
						Tuple<string, Part> current = enumerator.Current;
						parts[current.Item1] = current.Item2;
					}
				}
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
            return false;
		}
 
		/// <summary>
		/// Connecting ports and design symbol search points get vmask, except electric ports, which
		/// get AllViewsMask. Every other part gets AllViewsMask and keeps its NotRotate flag.
		/// </summary>
		private void SetViewMask(Dictionary<string, Part> parts, Part.ViewMaskFlags vmask)
		{
			foreach (string key in parts.Keys)
			{
				if (parts[key].Primitive is ValleLia.Primitives.Point && (key.IndexOf("DesignSymbolConnectingPort") >= 0 || key.IndexOf("DesignSymbolSearchPoint") >= 0))
				{
					if (key.IndexOf("DesignSymbolConnectingPortElectric") >= 0)
					{
						parts[key].ViewMask = AllViewsMask;
					}
					else
					{
						parts[key].ViewMask = vmask;
					}
				}
				else
				{
					// The NotRotate flag is read before the mask is overwritten; otherwise it
					// would be lost.
					bool wasNotRotate = parts[key].ViewMask.HasFlag(Part.ViewMaskFlags.NotRotate);
					parts[key].ViewMask = AllViewsMask;
					if (wasNotRotate)
					{
						parts[key].ViewMask = parts[key].ViewMask | Part.ViewMaskFlags.NotRotate;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An entity can be a figure of the symbol when PrimitiveRegist can turn it into
		/// primitives: one that gives a primitive list (drawing entities, connecting ports) or a
		/// part, whose figure in the view is taken.
		/// </summary>
		private bool IsRegistSymbolOK(DbEntity entity)
		{
			return entity is ICreatePrimitiveList || entity is FacilityEntity;
		}

		/// <summary>
		/// Decides whether a part can become the reference part. Null and steel parts are refused.
		/// User parts, machines other than stems and foundations, and the listed types are
		/// accepted. Some joints, canvases and edge flanges are accepted only while the symbol has
		/// no primitive.
		/// </summary>
		private bool IsRegistOK(FacilityEntity fent)
		{
			bool accepted = false;
			if (fent != null)
			{
				if (!typeof(SteelParts).IsInstanceOfType(fent))
				{
					if (fent.GetType() == typeof(UserPart))
					{
						accepted = true;
					}
					else if ((fent.IsMachine() && fent.GetType() != typeof(Stem) && fent.EntityType != "Facility.MachineFoundation")
						|| fent.GetType() == typeof(Valve)
						|| fent.GetType() == typeof(Cell)
						|| fent.GetType() == typeof(Chamber)
						|| fent.GetType() == typeof(Damper)
						|| fent.GetType() == typeof(Diffuser)
						|| fent.GetType() == typeof(AirVolume)
						|| fent.GetType() == typeof(ValleLia.Entities.Facility.Silencer)
						|| fent.EntityType == "Facility.DuctJoint.EdgeWovenWire")
					{
						accepted = true;
					}
					else if (!editSymbolPartsItem.IsDesignSymbolExistPrimitive())
					{
						if (fent.GetType() == typeof(Joint) && (fent.PartsShapeType == "S" || fent.PartsShapeType == "S(H)" || fent.PartsShapeType == "C") && !fent.IsElectric())
						{
							accepted = true;
						}
						else if (fent.GetType() == typeof(Canvas) || fent.EntityType == "Facility.DuctJoint.EdgeFlange")
						{
							accepted = true;
						}
					}
				}
				// Parts from the Lp machine or luminous sheets are refused even after matching a
				// rule above.
				if (fent.PartsID != null && (fent.PartsID.IsLpMachineSheet() || fent.PartsID.IsLpLuminousSheet()))
				{
					accepted = false;
				}
			}
			GC.KeepAlive(this);
			return accepted;
		}

		/// <summary>
		/// True for a user part found in none of the local trees, and in neither shared tree when
		/// sharing is enabled. Non-user parts and null give false.
		/// </summary>
		private bool IsCacheUserParts(FacilityEntity fent)
		{
			bool isCached;
			if (fent == null)
			{
				isCached = false;
			}
			else if (fent.GetType() != typeof(UserPart))
			{
				GC.KeepAlive(this);
				isCached = false;
			}
			else if (ValleLia.Application.SpotPartsTreeItemsUserLocal.FindParts(fent.PartsFolderFullID) != null)
			{
				GC.KeepAlive(this);
				isCached = false;
			}
			else if (ValleLia.Application.SpotPartsTreeItemsMakerLocal.FindParts(fent.PartsFolderFullID) != null)
			{
				GC.KeepAlive(this);
				isCached = false;
			}
			else if (!ValleLia.Application.SharingSettings.EnabledSharingParts || ValleLia.Application.SpotPartsTreeItemsUserSharing.FindParts(fent.PartsFolderFullID) == null)
			{
				isCached = (!ValleLia.Application.SharingSettings.EnabledSharingParts ? true : ValleLia.Application.SpotPartsTreeItemsMakerSharing.FindParts(fent.PartsFolderFullID) == null);
			}
			else
			{
				GC.KeepAlive(this);
				isCached = false;
			}
			return isCached;
		}

		/// <summary>
		/// Makes fent the symbol's reference part. It copies the part's ID, Param. values and
		/// parametric ID, plus aggregate data for machines, then stores the part's orientation as
		/// the default matrix and turns and rescales the primitives to match. Returns false for a
		/// null entity or one without a parts item.
		/// </summary>
		private bool RegistParts(FacilityEntity fent, Viewport viewport)
		{
			// The current reference's multiplier is taken before RefPartsID is overwritten, and
			// GetSymbolMultiply needs symbolSelectedViewScale to be set first.
			symbolSelectedViewScale = editSymbolPartsItem.SingleBaseScale;
			double symbolMultiply = GetSymbolMultiply(arg.FindDesignSymbolRefPartsItem(editSymbolPartsItem), editSymbolPartsItem.GetPropertyValue("AggregateGroupKey"));
			if (fent == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			editSymbolPartsItem.PropertyDatasReferrer.SetData("RefPartsID", fent.PartsID.FullID, null, PartsDataTypes.Parts);
			List<string> strs1 = new List<string>();
			// Old Param. keys are collected and then removed, so parameters of a previous
			// reference do not remain.
			foreach (string key in editSymbolPartsItem.PropertyDatasReferrer.Keys)
			{
				if (!key.StartsWith("Param."))
				{
					continue;
				}
				strs1.Add(key);
			}
			using (List<string>.Enumerator enumerator = strs1.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					editSymbolPartsItem.PropertyDatasReferrer.Remove(current);
				}
			}
			SettingsProvider spotPartsParameters = fent.GetSpotPartsParameters();
			if (spotPartsParameters != null)
			{
				foreach (string key1 in spotPartsParameters.Keys)
				{
					editSymbolPartsItem.PropertyDatasReferrer.SetData(string.Concat("Param.", key1), spotPartsParameters.get_Item(key1), null, PartsDataTypes.Parts);
				}
			}
			string propertyValue = fent.GetPropertyValue("PartsIDParametric");
			if (!string.IsNullOrEmpty(propertyValue))
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("RefParametricID", propertyValue, null, PartsDataTypes.Parts);
			}
			else
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("RefParametricID", "", null, PartsDataTypes.Parts);
			}
			// Only machines pass on their aggregate group and model number; any other part clears
			// them.
			if (fent.AggregateBunruiKey == "Machine")
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroupKey", fent.AggregateGroupKey, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup1", fent.AggregateGroup1, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup2", fent.AggregateGroup2, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup3", fent.AggregateGroup3, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsSetTypeNumber", bool.FalseString, null, PartsDataTypes.Parts);
				string str = fent.GetPropertyValue("型番", "");
				editSymbolPartsItem.PropertyDatasReferrer.SetData("TypeNumber", str, null, PartsDataTypes.Parts);
			}
			else
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroupKey", "", null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup1", "", null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup2", "", null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup3", "", null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsSetTypeNumber", bool.FalseString, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("TypeNumber", "", null, PartsDataTypes.Parts);
			}
			Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
			Matrix matrix1 = Matrix.Identity;
            // Without a viewport, as when called from SelectPartsDialog, the entity's vector and
            // normal are used as they are.
            if (viewport != null)
            {
                matrix1 = viewport.ToPaperMatrix;
            }
			Point point1 = fent.Vector * matrix1;
			Point point2 = fent.Normal * matrix1;
			Matrix matrix2 = Matrix.FromPlane(point2, point1);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DefaultMatrix", matrix2.ToString(), null, PartsDataTypes.Parts);
			// Joints never turn the symbol. For other parts, when the orientation changes, the old
			// rotation is undone with the old default matrix, the new plane is applied, and view
			// masks follow the new matrix.
			if (fent.GetType() != typeof(Joint) && !matrix2.IsEqual(designSymbolDefaultMatrix, 0.001))
			{
				Matrix matrix3 = Matrix.Identity;
				if (!designSymbolDefaultMatrix.IsEqual(matrix3, 0.001))
				{
					RotateSymbol(editSymbolPartsItem, designSymbolDefaultMatrix);
					SetViewMask(editSymbolPartsItem.Parts, InitialViewMask);
				}
				Matrix matrix4 = Matrix.Identity;
				if (!matrix2.IsEqual(matrix4, 0.001))
				{
					Matrix matrix5 = Matrix.ToPlane(point2, point1);
					RotateSymbol(editSymbolPartsItem, matrix5);
					ViewMaskFlags viewMaskFlagsFromMatrix = GetViewMaskFlagsFromMatrix(matrix2);
					SetViewMask(editSymbolPartsItem.Parts, viewMaskFlagsFromMatrix);
				}
				// The screen-aligned matrix follows the new orientation.
				editSymbolPartsItem.NotRotateMatrix = matrix2;
			}
			// The part's own parts item supplies the new multiplier; without it registration stops
			// after the properties above were already written.
			PartsItem partsItem = fent.GetPartsItem();
			if (partsItem == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			double symbolMultiply1 = GetSymbolMultiply(partsItem, editSymbolPartsItem.GetPropertyValue("AggregateGroupKey"));
			// Primitives are rescaled by the ratio of the new part's multiplier to the old one.
			// Example: old 1 and new 0.5 halve every primitive, and also the stored sizes while
			// noSizeEdit is set.
			if (!Calc.IsNearValue(symbolMultiply1, symbolMultiply))
			{
				double multiplyRatio = symbolMultiply1 / symbolMultiply;
				MultiplySymbol(editSymbolPartsItem, multiplyRatio);
				if (noSizeEdit)
				{
					symbolSizeW = Calc.Round(symbolSizeW * multiplyRatio, 1);
					symbolSizeH = Calc.Round(symbolSizeH * multiplyRatio, 1);
					symbolSize = Calc.Round(symbolSize * multiplyRatio, 1);
				}
			}
            GC.KeepAlive(this);
            return true;
		}

		/// <summary>
		/// Registers the first entity picked in the drawing. A user part that exists only in this
		/// drawing is refused with an error.
		/// </summary>
		private bool RegistParts()
		{
			if (cmdSelectEntityMachine.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			FacilityEntity entity = cmdSelectEntityMachine[0].Entity as FacilityEntity;
			if (IsCacheUserParts(entity))
			{
				ValleLia.Application.MessageBox.ShowError("選択された部材はこの図面にのみ存在するユーザー部材です。このPCに登録されたユーザー部材以外を登録することはできません。");
				GC.KeepAlive(this);
				return false;
			}
			bool registered = RegistParts(entity, cmdSelectEntityMachine[0].Viewport);
			GC.KeepAlive(this);
			return registered;
		}

		/// <summary>
		/// Maps an orientation to the view a symbol shows in. Z kept vertical means plan, X turned
		/// onto Z means elevation Y, Y turned onto Z means elevation X, and anything else gets
		/// AllViewsMask. The identity matrix gives SeenInPlan.
		/// </summary>
		private static ViewMaskFlags GetViewMaskFlagsFromMatrix(Matrix mat)
		{
			Point xVector = Point.XVector;
			Point yVector = Point.YVector;
			Point zVector = Point.ZVector;
			xVector.op_MultiplicationAssignment(mat);
			yVector.op_MultiplicationAssignment(mat);
			zVector.op_MultiplicationAssignment(mat);
			Point zVector1 = Point.ZVector;
			if (zVector.IsParallel(zVector1))
			{
				return ViewMaskFlags.SeenInPlan;
			}
			Point zVector2 = Point.ZVector;
			if (xVector.IsParallel(zVector2))
			{
				return ViewMaskFlags.SeenInElevationY;
			}
			Point zVector3 = Point.ZVector;
			if (!yVector.IsParallel(zVector3))
			{
				return AllViewsMask;
			}
			return ViewMaskFlags.SeenInElevationX;
		}

		/// <summary>
		/// Rotates every primitive in place, and for a screen-aligned symbol its base point too, so
		/// the two stay together. Returns false only for a null item.
		/// </summary>
		private bool RotateSymbol(PartsItem symbolItem, Matrix mat)
		{
			if (symbolItem == null)
			{
				return false;
			}
			foreach (string key in symbolItem.Parts.Keys)
			{
				Part item = symbolItem.Parts[key];
				Primitive primitive = item.Primitive;
				primitive.Rotate(mat);
				item.Primitive = primitive;
			}
			if (symbolItem.NotRotate)
			{
				Point notRotatePoint = symbolItem.NotRotatePoint * mat;
				symbolItem.NotRotatePoint = notRotatePoint;
			}
			GC.KeepAlive(this);
			return true;
		}

        /// <summary>
        /// Gives 1 unless the part's folder class is Valve, Damper or AirVolume. For those classes,
        /// the constant for that class is divided by the configured symbol size at the inverse of
        /// symbolSelectedViewScale. Example: scale 0.01 gives 100, and a configured valve size of
        /// 5.2 gives 2.6 / 5.2 = 0.5. A null part gives 1.
        /// </summary>
        private double GetSymbolMultiply(PartsItem partsItem, string aggregateGroupKey)
		{
			double multiply = 1;
			if (partsItem != null)
			{
				if (partsItem.ParentFolder.ClassName == "Valve")
				{
					double valveScale = 1 / symbolSelectedViewScale;
					multiply = 2.6 / base.SingleLineSetting.PurposeSymbolSizeValves.GetSymbolSize(valveScale);
				}
				else if (partsItem.ParentFolder.ClassName == "Damper")
				{
					double damperScale = 1 / symbolSelectedViewScale;
					multiply = 2.0 / base.SingleLineSetting.PurposeSymbolSizeDampers.GetSymbolSize(damperScale);
				}
				else if (partsItem.ParentFolder.ClassName == "AirVolume")
				{
					double vavScale = 1 / symbolSelectedViewScale;
					multiply = 5.0 / base.SingleLineSetting.PurposeSymbolSizeVAVCAV.GetSymbolSize(vavScale);
				}
			}
			GC.KeepAlive(this);
			return multiply;
		}

		/// <summary>
		/// Scales every primitive by mul in place, and for a screen-aligned symbol its base point
		/// as well.
		/// </summary>
		private bool MultiplySymbol(PartsItem symbolItem, double mul)
		{
			if (symbolItem == null)
			{
				return false;
			}
			foreach (string key in symbolItem.Parts.Keys)
			{
				Part item = symbolItem.Parts[key];
				Primitive primitive = item.Primitive;
				primitive.Scale(mul);
				item.Primitive = primitive;
			}
			if (symbolItem.NotRotate)
			{
				Point notRotatePoint = symbolItem.NotRotatePoint * mul;
				symbolItem.NotRotatePoint = notRotatePoint;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stops later multiplier changes from rescaling the stored sizes.
		/// </summary>
		private void OnClearNoSizeEdit(object sender, EventArgs e)
		{
			noSizeEdit = false;
		}

		/// <summary>
		/// Removes every primitive of the symbol; ShowCreateDialog then clears previousSymbolID
		/// because no primitive remains.
		/// </summary>
		private void OnDeleteSymbol(object sender, EventArgs e)
		{
			editSymbolPartsItem.Parts.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Drops the reference part. When one exists, the rotation is undone to the identity
		/// default matrix, and the primitives are rescaled from the old multiplier to 1: an old
		/// multiplier of 0.5 gives a ratio of 2. While noSizeEdit is set, the sizes scale too and
		/// the sending dialog shows them.
		/// </summary>
		private void OnDeleteParts(object sender, EventArgs e)
		{
			DesignSymbolCreateDialog designSymbolCreateDialog;
			if (arg.FindDesignSymbolRefPartsItem(editSymbolPartsItem) != null)
			{
				Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
				Matrix matrix = Matrix.Identity;
				if (!designSymbolDefaultMatrix.IsEqual(matrix, 0.001))
				{
					RotateSymbol(editSymbolPartsItem, designSymbolDefaultMatrix);
					SetViewMask(editSymbolPartsItem.Parts, InitialViewMask);
					Matrix matrix1 = Matrix.Identity;
					editSymbolPartsItem.PropertyDatasReferrer.SetData("DefaultMatrix", matrix1.ToString(), null, PartsDataTypes.Parts);
					Matrix matrix2 = Matrix.Identity;
					editSymbolPartsItem.NotRotateMatrix = matrix2;
				}
				symbolSelectedViewScale = editSymbolPartsItem.SingleBaseScale;
				string propertyValue = editSymbolPartsItem.GetPropertyValue("AggregateGroupKey");
				double symbolMultiply = GetSymbolMultiply(editSymbolPartsItem, propertyValue);
				// A null part always gives a multiplier of 1.
				double newMultiply = GetSymbolMultiply(null, propertyValue);
				if (!Calc.IsNearValue(symbolMultiply, newMultiply))
				{
					double multiplyRatio = newMultiply / symbolMultiply;
					MultiplySymbol(editSymbolPartsItem, multiplyRatio);
					if (noSizeEdit)
					{
						symbolSizeW = Calc.Round(symbolSizeW * multiplyRatio, 1);
						symbolSizeH = Calc.Round(symbolSizeH * multiplyRatio, 1);
						symbolSize = Calc.Round(symbolSize * multiplyRatio, 1);
						designSymbolCreateDialog = sender as DesignSymbolCreateDialog;
						if (designSymbolCreateDialog != null)
						{
							designSymbolCreateDialog.SymbolSizeW = symbolSizeW;
							designSymbolCreateDialog.SymbolSizeH = symbolSizeH;
							designSymbolCreateDialog.SymbolSize = symbolSize;
							noSizeEdit = true;
						}
					}
				}
			}
			// The reference IDs are cleared even when no reference part was found.
			editSymbolPartsItem.PropertyDatasReferrer.SetData("RefPartsID", "", null, PartsDataTypes.Parts);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("RefParametricID", "", null, PartsDataTypes.Parts);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only changes coming from a light distribution panel are stored.
		/// </summary>
		private void OnAttachmentAngleChanged(object sender, EventArgs e)
		{
			LightDistributionDataPanel lightDistributionDataPanel = sender as LightDistributionDataPanel;
			if (lightDistributionDataPanel != null)
			{
				attachmentAngle = lightDistributionDataPanel.AttachmentAngle;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the guidance text for the active step; the part step leaves the message unchanged.
		/// </summary>
		private void SetOperationMessage()
		{
			if (base.SelectItem == cmdSelectPoint)
			{
				base.OperationMessage = "基準点を指定します";
				return;
			}
			if (base.SelectItem == cmdSelectEntityFigure)
			{
				base.OperationMessage = "図形を選択して、右クリックの｢確定（Enter）｣を選択します";
				return;
			}
			if (base.SelectItem == cmdSelectEntityHideArea)
			{
				base.OperationMessage = "隠線範囲の図形を選択して、右クリックの「確定(Enter)」を選択します";
				return;
			}
			if (base.SelectItem == cmdSelectEntityNotRotate)
			{
				base.OperationMessage = "画面の向きに合わせる形状を選択して、右クリックの「確定(Enter)」を選択します";
				return;
			}
			if (base.SelectItem == cmdSelectPointNotRotate)
			{
				base.OperationMessage = "画面の向きに合わせる基準となる位置を指定します";
			}
		}

		/// <summary>
		/// Runs the external batch tool to pick a luminaire, loads the data it writes and lets the
		/// user choose which values to use. Failures return to the light data page. Cancelling the
		/// choice, or a failed 3D conversion, runs the tool again.
		/// </summary>
		private void SelectLorvolin()
		{
			string str = ValleLia.Application.Temporary.CreateFolder();
			string str1 = string.Concat(str, "lpdata.xml");
			// An old result file is deleted first, so any file present after the run was written
			// by this run.
			if (File.Exists(str1))
			{
				File.Delete(str1);
			}
			string lPBatch = ValleLia.Application.Directories.LuminousPlanner.LPBatch;
			if (!File.Exists(string.Concat(lPBatch, "LPBatch.exe")))
			{
				ValleLia.Application.MessageBox.ShowError(string.Format("ルミナスプランナーが見つかりません。( {0} )", string.Concat(lPBatch, "LPBatch.exe")));
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageLightData);
				return;
			}
			// The tool runs synchronously. Standard output is read until the tool exits, and any
			// output is shown as a warning.
			ProcessStartInfo processStartInfo = new ProcessStartInfo(string.Concat(lPBatch, "LPBatch"), string.Concat("/SearchAdd /XML \"", str1, "\" /3D_IFC"))
            {
	            UseShellExecute = false,
	            RedirectStandardOutput = true
            };
            Process runLP = new Process();
			runLP.StartInfo = processStartInfo;
			runLP.Start();
			// All output is read before waiting, so the tool cannot stall on a full output pipe.
			string end = runLP.StandardOutput.ReadToEnd();
			runLP.WaitForExit();
			if (!string.IsNullOrEmpty(end))
			{
				ValleLia.Application.MessageBox.ShowWarning(end);
			}
			if (!File.Exists(str1))
			{
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageLightData);
				return;
			}
			LightDistributionData lightDistributionDatum = new LightDistributionData();
			// Data that cannot be loaded ends the import with an error and returns to the light
			// data page.
			if (!lightDistributionDatum.LoadXml(str1))
			{
				ValleLia.Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報が読み込めませんでした。");
				ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageLightData);
				return;
			}
			DesignSymbolCreateLorvolinSelectDialog designSymbolCreateLorvolinSelectDialog = new DesignSymbolCreateLorvolinSelectDialog();
			designSymbolCreateLorvolinSelectDialog.SetEnabled(lightDistributionDatum);
			if (ValleLia.Application.ModalDialog.Show(designSymbolCreateLorvolinSelectDialog) != DialogResult.OK)
			{
				SelectLorvolin();
				return;
			}
			// Light data is saved to the shared folder for shared symbols and to the common folder
			// otherwise.
			string lightDistributionDataPath = ValleLia.Application.Directories.Parts.CommonLuminousPlanner;
			if (arg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing)
			{
				lightDistributionDataPath = ValleLia.Application.SharingSettings.FullPathLuminousPlanner;
			}
			bool dataSaved = base.LpLightDistributionDatas.SetLightDistributionDataToFile(lightDistributionDataPath, lightDistributionDatum);
			// Luminaire values are taken only when the data was saved; otherwise an error is shown
			// and the fields are left as they were.
			if (designSymbolCreateLorvolinSelectDialog.UseLpData)
			{
				if (dataSaved)
				{
					lp_Key = lightDistributionDatum.UniqueKey;
					lp_H_Name = lightDistributionDatum.H_Name;
					lp_Name1 = lightDistributionDatum.Name1;
					lp_Flux1 = lightDistributionDatum.All_Lmp_Flux1;
					lp_N1 = lightDistributionDatum.All_Lmp_N1;
					lp_Maint = lightDistributionDatum.All_Maint;
					lp_Lamp_Color = lightDistributionDatum.Lamp_Color;
					lp_Wat = lightDistributionDatum.All_Wat;
					lp_Sunpo_D = lightDistributionDatum.SizeX;
					lp_Sunpo_W = lightDistributionDatum.SizeY;
					lp_Sunpo_H = lightDistributionDatum.SizeZ;
					lp_Maker = "パナソニック株式会社";
					lp_ProtectData = true;
					lp_UtilFactor = lightDistributionDatum.GetUtilizationFactor();
					EmergencyLightingItemList emergencyLightingItemList = new EmergencyLightingItemList();
					if (!lightDistributionDatum.GetEmergencyLightingData(emergencyLightingItemList))
					{
						lp_EmergencyLightingData = null;
					}
					else
					{
						lp_EmergencyLightingData = emergencyLightingItemList;
					}
				}
				else
				{
					ValleLia.Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報を保存できませんでした。");
				}
			}
			// The name, type number, aggregate groups and capacity options each write into the
			// item or fields independently of the others.
			if (designSymbolCreateLorvolinSelectDialog.UseName)
			{
				editSymbolPartsItem.ItemName = lightDistributionDatum.Name2;
			}
			if (designSymbolCreateLorvolinSelectDialog.UseCode)
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("IsSetTypeNumber", bool.TrueString, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("TypeNumber", lightDistributionDatum.Name1, null, PartsDataTypes.Parts);
			}
			if (designSymbolCreateLorvolinSelectDialog.UseAgg)
			{
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup1", "パナソニック", null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup2", lightDistributionDatum.Name3, null, PartsDataTypes.Parts);
				editSymbolPartsItem.PropertyDatasReferrer.SetData("AggregateGroup3", lightDistributionDatum.Name2, null, PartsDataTypes.Parts);
			}
			if (designSymbolCreateLorvolinSelectDialog.UseCapa)
			{
				useElectricW = true;
				// Watts become kilowatts: 40 W gives 0.04.
				electricKW = lightDistributionDatum.All_Wat / 1000;
			}
			if (designSymbolCreateLorvolinSelectDialog.Use3D)
			{
				// A failed 3D conversion leaves the dialog closed and runs the tool again.
				bool partsSet = SetLorvolinParts(str, lightDistributionDatum);
				if (!partsSet)
				{
					ValleLia.Application.MessageBox.ShowError("ご指定の品番の形状データが生成できませんでした。再度品番をご指定ください。", "パナソニック製品の選択");
					SelectLorvolin();
					return;
                }
				// Imported 3D parts are attached with a fixed -90 angle, matching the rotation in
				// SetLorvolinParts_SetRotation.
				attachmentAngle = -90;
			}
			ShowCreateDialog(DesignSymbolCreateDialog.PageName.TabPageLightData);
		}

		/// <summary>
		/// Writes the luminaire's IFC data as Parts3D.ifc in the temporary folder and runs the
		/// import command for the matching storage mode. The reference ID is built from the data's
		/// user sheet ID. Returns whether that part can now be found. Empty IFC data deletes the
		/// folder and fails.
		/// </summary>
		private bool SetLorvolinParts(string tempFolder, LightDistributionData data)
		{
			PartsID iD;
			string ifcData = data.IfcData;
			if (string.IsNullOrEmpty(ifcData))
			{
				ValleLia.Application.Temporary.DeleteFolder(tempFolder);
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Application.Zip.DecompressZlib(ifcData, string.Concat(tempFolder, "\\Parts3D.ifc"));
			if (arg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing)
			{
				base.Document.OnInterruptCommand(string.Concat(new string[] { "Cmd.IFCdirect.Import.CreateUserPartsInterrupt|", tempFolder, "|", data.UniqueKey, "|Sharing|NoUpdate" }));
			}
			else
			{
				base.Document.OnInterruptCommand(string.Concat(new string[] { "Cmd.IFCdirect.Import.CreateUserPartsInterrupt|", tempFolder, "|", data.UniqueKey, "|Local|NoUpdate" }));
			}
			base.CancelUpdateEntities();
			// The reference ID joins the data's user sheet ID with fixed folder and item segments.
			iD = new PartsID(string.Concat(string.Concat("GUID\\", data.UserPartsSheetID), "\\Folder\\Item"));
			editSymbolPartsItem.PropertyDatasReferrer.SetData("RefPartsID", iD.FullID, null, PartsDataTypes.Parts);
			// The rotation is set before the part lookup, so it applies even when the lookup then
			// fails.
			SetLorvolinParts_SetRotation(data);
			if (arg.FindPartsItem(iD) == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gives the symbol the fixed default orientation RotationZ(-90). As in RegistParts, the
		/// old rotation is undone with the old matrix before the new plane is applied, and view
		/// masks follow the new matrix.
		/// </summary>
		private void SetLorvolinParts_SetRotation(LightDistributionData data)
		{
			Matrix designSymbolDefaultMatrix = editSymbolPartsItem.GetDesignSymbolDefaultMatrix();
			Matrix matrix = Matrix.RotationZ(-90);
			editSymbolPartsItem.PropertyDatasReferrer.SetData("DefaultMatrix", matrix.ToString(), null, PartsDataTypes.Parts);
			if (!matrix.IsEqual(designSymbolDefaultMatrix, 0.001))
			{
				Matrix matrix1 = Matrix.Identity;
				if (!designSymbolDefaultMatrix.IsEqual(matrix1, 0.001))
				{
					RotateSymbol(editSymbolPartsItem, designSymbolDefaultMatrix);
					SetViewMask(editSymbolPartsItem.Parts, InitialViewMask);
				}
				Matrix matrix2 = Matrix.Identity;
				if (!matrix.IsEqual(matrix2, 0.001))
				{
					Matrix matrix3 = Matrix.ToPlane(Point.ZVector, -Point.YVector);
					RotateSymbol(editSymbolPartsItem, matrix3);
					ViewMaskFlags viewMaskFlagsFromMatrix = GetViewMaskFlagsFromMatrix(matrix);
					SetViewMask(editSymbolPartsItem.Parts, viewMaskFlagsFromMatrix);
				}
				editSymbolPartsItem.NotRotateMatrix = matrix;
			}
			GC.KeepAlive(this);
		}

		private void DeleteUnnecessaryPartsSheets()
		{
			string lpLuminousUserParts;
			string str;
			PartsSheetFileTypes dlgFileType = arg.DlgFileType;
			switch (dlgFileType)
			{
				case PartsSheetFileTypes.System:
				{
					lpLuminousUserParts = ValleLia.Application.Directories.Parts.CommonLpLuminousUserParts;
					break;
				}
				case PartsSheetFileTypes.UserDesignSymbolLocal:
				{
					lpLuminousUserParts = ValleLia.Application.SharingSettings.FullPathLpLuminousUserParts;
					break;
				}
				case PartsSheetFileTypes.UserDesignSymbolSharing:
				{
					lpLuminousUserParts = ValleLia.Application.Directories.Parts.CommonLpLuminousUserParts;
					break;
				}
				default:
				{
					lpLuminousUserParts = ValleLia.Application.Directories.Parts.CommonLpLuminousUserParts;
					break;
				}
			}
			if (arg.DlgFileType != PartsSheetFileTypes.UserDesignSymbolSharing)
			{
				str = "HistoryList.dat";
				string str1 = string.Concat(ValleLia.Application.Directories.Parts.CommonLpLuminousUserParts, str);
				LpUserPartsHistory lpUserPartsHistory = new LpUserPartsHistory();
				lpUserPartsHistory.LoadLuminousHistory(str1);
				lpUserPartsHistory.GetAllSheetIDs();
			}
			ValleLia.Application.Message.Debug("");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the parts visible in a view oriented by mat. A part is kept when its mask shares
		/// a flag with the view's flag or with AdditionalVisibleMask. A null symbol gives an empty
		/// dictionary.
		/// </summary>
		public static Dictionary<string, Part> GetPartsDictionaryFromSymbol(PartsItem symbolPartsItem, Matrix mat)
		{
			Dictionary<string, Part> strs = new Dictionary<string, Part>();
			if (symbolPartsItem == null)
			{
				return strs;
			}
			Part.ViewMaskFlags viewMaskFlagsFromMatrix = GetViewMaskFlagsFromMatrix(mat);
			foreach (string key in symbolPartsItem.Parts.Keys)
			{
				Part item = symbolPartsItem.Parts[key];
				Part.ViewMaskFlags viewMask = item.ViewMask;
				if ((viewMask & viewMaskFlagsFromMatrix) == (Part.ViewMaskFlags)0 && (viewMask & AdditionalVisibleMask) == (Part.ViewMaskFlags)0)
				{
					continue;
				}
				strs[key] = item;
			}
			return strs;
		}

		/// <summary>
		/// Selection step that drives the entity and point callbacks.
		/// </summary>
		private enum RegistEntityType
		{
			DesignSymbol,
			AssignedComponent,
			AssignedComponentWithJoint,
			DesignSymbolHiddenLine,
			DesignSymbolNotRotate
		}
	}
}
