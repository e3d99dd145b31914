/*
 * Holds the English user-interface texts of the electric commands as const string fields, with one
 * nested class per dialog, panel or command inside LanguageText. Code reads a text by its nested
 * type path, for example LanguageText.BoardManagement.Title, without creating any object, because
 * C# const fields belong to the type. Nothing here changes at run time, no call order applies, and
 * the parameterless constructors have empty bodies. Texts that contain {0} or {1} are composite
 * format patterns filled in by string.Format. Several identical texts are kept as separate
 * constants in different classes, so each one must be edited on its own.
 */
namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// LanguageText is only a container. Nesting gives each group its own scope, so repeated names
    /// such as Title or Error01 do not clash: BoardManagement.Error01 and
    /// BoardManagementPanel.Error01 are different constants with different text. C# copies const
    /// values into the calling assemblies at build time, so an edited string takes effect in other
    /// assemblies only after they are rebuilt.
    /// </summary>
    public class LanguageText
    {
        public class BoardManagement
        {
            /// <summary>
            /// The public constructor allows an instance to be created, but an instance gives no
            /// access to the texts, because C# does not allow a const to be read through an
            /// instance reference. Callers therefore always go through the type name. The same
            /// holds for the constructor of every nested class below.
            /// </summary>
            public BoardManagement() { }
            /// <summary>
            /// "Board management" is also held by BoardManagementPanel.Title01,
            /// BoardManagementSecondaryTablePanel.Title01 and BoardManagementTreeViewPanel.Title01
            /// as separate constants, so renaming the window here leaves those three unchanged.
            /// </summary>
            public const string Title = "Board management";
            public const string ViewerTitle = "Choose of circuit";

            public const string Message01 = "Changed. Are you sure you want to save?";
            public const string Warning03 = "Related boards and main lines may be deleted. Is it OK?";
            public const string Error01 = "Please delete it from the board.";
            public const string ClipboardErrorTitle01 = "Copy to Clipboard";
            public const string ClipboardErrorTitle02 = "Paste from clipboard";
            /// <summary>
            /// The \r\n escape puts a carriage return and a line feed between the two sentences, so
            /// the message shows on two lines. The body names neither copying nor pasting, so it
            /// reads correctly under either of the two clipboard titles above it.
            /// </summary>
            public const string ClipboardErrorMessage = "The clipboard may be accessed by another process.\r\nPlease try again.";
        }

        public class BoardManagementDialog
        {
            public BoardManagementDialog() { }
            public const string Title = "Control panels";
            /// <summary>
            /// ViewerTitle holds the same text as BoardManagement.ViewerTitle, but it is a separate
            /// constant and must be changed separately.
            /// </summary>
            public const string ViewerTitle = "Choose of circuit";
        }

        public class BoardManagementBoardEditDialog
        {
            public BoardManagementBoardEditDialog() { }
            /// <summary>
            /// TitleAdd and TitleEdit split one dialog's caption by mode. The same Add/Edit pair
            /// appears in the main line and classification edit dialogs below, each with its own
            /// wording.
            /// </summary>
            public const string TitleAdd = "Add board";
            public const string TitleEdit = "Edit board";
            public const string Error01 = "Please select a classification.";
            public const string Error02 = "Please input name.";
        }

        public class BoardManagementMainLineEditDialog
        {
            public BoardManagementMainLineEditDialog() { }
            public const string TitleAdd = "Add main line";
            public const string TitleEdit = "Edit main line";
            /// <summary>
            /// Error numbers are local to each class: the "Please input name." text is Error02 here
            /// and in BoardManagementBoardEditDialog, but Error01 in
            /// BoardManagementClassificationEditDialog. Code must not assume that one number means
            /// the same message across classes. This Error01 also repeats
            /// BoardManagementSecondaryTablePanel.Error01 word for word.
            /// </summary>
            public const string Error01 = "There is a main line with the same name.";
            public const string Error02 = "Please input name.";
        }

        public class BoardManagementClassificationEditDialog
        {
            public BoardManagementClassificationEditDialog() { }
            public const string TitleAdd = "Add classification";
            public const string TitleEdit = "Edit classification";
            public const string Error01 = "Please input name.";
            public const string Error02 = "There is a classification of the same name.";
        }

        public class BoardManagementClassificationPanel
        {
            public BoardManagementClassificationPanel() { }
            public const string Name01 = "Board";
            public const string Name02 = "Main line";
            /// <summary>
            /// Error01 has the same text as BoardManagementTreeViewPanel.Error01, kept as a
            /// separate constant.
            /// </summary>
            public const string Error01 = "The board linked to the drawing can not be deleted.";
        }
        public class BoardManagementSelectTreeDialog
        {
            public BoardManagementSelectTreeDialog() { }
            public const string Text01 = "Select board";
            public const string Text02 = "Please select the board to set in the cell.";

            public const string Text03 = "Select main line";
            public const string Text04 = "Select a main line that has no children to set in the cell.";
            public const string Text05 = "Please select the board to move the row to.";
        }

        public class BoardManagementPanel
        {
            public BoardManagementPanel() { }
            public const string Title01 = "Board management";
            public const string Error01 = "The classification to which the board belongs can not be deleted.";
            public const string Error02 = "Can not delete all classifications.";

            public const string Error03 = "The external reference drawing is not set.";
            /// <summary>
            /// Format01 to Format03 are composite format patterns. string.Format replaces {0} with
            /// its first argument and {1} with its second. For example, string.Format(Format01,
            /// "Floor2", "Lighting") yields "Floor2 could not be loaded because the board
            /// classification type (Lighting) is different." Passing fewer than two arguments makes
            /// string.Format throw a FormatException. A literal brace added to any of these texts
            /// must be doubled as {{ or }}.
            /// </summary>
            public const string Format01 = "{0} could not be loaded because the board classification type ({1}) is different.";
            public const string Format02 = "{0} could not be loaded because the board classification ({1}) is different.";
            /// <summary>
            /// Format03 uses the same two slots in the same order as Format01 and Format02, so one
            /// argument list serves all three patterns.
            /// </summary>
            public const string Format03 = "{0} could not be loaded because it does not have the board classification type ({1}).";
        }

        public class BoardManagementPrimaryTablePanel
        {
            public BoardManagementPrimaryTablePanel() { }
            /// <summary>
            /// Each of these three labels uses the full-width colon U+FF1A followed by an ASCII
            /// space. The colon is wider than ':' when rendered, and a search for an ASCII colon
            /// will not match it.
            /// </summary>
            public const string PowerSupplyTypeText = "Type： ";
            public const string PhaseText = "Phase： ";
            public const string VoltageText = "Voltage： ";
        }

        public class BoardManagementSecondaryTablePanel
        {
            public BoardManagementSecondaryTablePanel() { }
            public const string Title01 = "Board management";
            /// <summary>
            /// Text01 also ends in a full-width colon but has no trailing space, unlike the labels
            /// in BoardManagementPrimaryTablePanel. Text02 is only a comma and a space.
            /// </summary>
            public const string Text01 = "Total：";
            public const string Text02 = ", ";
            public const string Text03 = "(Rating)";
            public const string Text04 = "(Maximum)";
            public const string Message02 = "You can not move the line to the child's board.";
            public const string Message03 = "You can not specify a board for a line where the parent's main line can not be identified.";
            /// <summary>
            /// Message04, Message05 and Message06 share one question form and differ only in the
            /// property named: circuit number, circuit type or circuit number subscript.
            /// </summary>
            public const string Message04 = "Do you want to change the circuit number of the element placed in the drawing?";
            public const string Message05 = "Do you want to change the circuit type of the element placed in the drawing?";
            public const string Message06 = "Do you want to change the circuit number subscript of the element placed in the drawing?";
            public const string Error01 = "There is a main line with the same name.";
            public const string Error02 = "The rows could not be merged because there are values \u200B\u200Bin both the main line row and the panel row.";
            public const string Error03 = "Failed to autoComplete system diagram.";
            public const string Error04 = "No cells available for autoComplete.";
        }

        public class BoardManagementSecondaryTableRowSortDialog
        {
            public BoardManagementSecondaryTableRowSortDialog() { }
            public const string Text01 = "Name of item";
            public const string Text02 = "Order";
            public const string Text03 = "Ascending order";
            public const string Text04 = "Descending order";
        }

        public class BoardManagementTreeView
        {
            public BoardManagementTreeView() { }
            public const string Text01 = "New main line";
        }

        public class BoardManagementTreeViewPanel
        {
            public BoardManagementTreeViewPanel() { }
            /// <summary>
            /// Message02 and Message04 differ only in "board" versus "main line" and pair with
            /// Title02 and Title03. Message03 and Message05 state that the main line can be neither
            /// deleted nor moved.
            /// </summary>
            public const string Message01 = "Because the type of board is different, the contents set in the following items will be lost. Do you want to continue?";
            public const string Message02 = "Do you want to delete the selected board? Information on the child hierarchy is also deleted.";
            public const string Message03 = "This main line can not be deleted.";
            public const string Message04 = "Do you want to delete the selected main line? Information on the child hierarchy is also deleted.";
            public const string Message05 = "This main line can not be moved.";
            public const string Title01 = "Board management";
            public const string Title02 = "Delete board";
            public const string Title03 = "Delete main line";
            public const string Title04 = "Move main line";

            /// <summary>
            /// Name01 and Name02 hold the same words as BoardManagementClassificationPanel.Name02
            /// and Name01 but in swapped order, so code that picks these by number must use the
            /// right class. Error01 repeats BoardManagementClassificationPanel.Error01.
            /// </summary>
            public const string Name01 = "Main line";
            public const string Name02 = "Board";
            public const string Error01 = "The board linked to the drawing can not be deleted.";
            public const string Error02 = "Could not change the main line to connect.";
            public const string Error03 = "Could not change the board to connect.";
        }

        public class BoardTypeSettingPanel
        {
            public BoardTypeSettingPanel() { }
            /// <summary>
            /// ColumnName is a one-slot format pattern. string.Format(ColumnName, 3) gives "Item
            /// 3", and any argument is rendered through its ToString.
            /// </summary>
            public const string ColumnName = "Item {0}";
            public const string NewTypeName = "Board";

            /// <summary>
            /// Message01 has two spaces between its two sentences; any comparison against this text
            /// must keep both spaces.
            /// </summary>
            public const string Message01 = "Delete current board type.  Is it OK?";

            public const string Title01 = "Board type";
            public const string Text01 = "Board type name";
            /// <summary>
            /// Text02 to Text05 name four operations on a board type: addition, name change,
            /// copying and deletion. Text01 is the label for the name field.
            /// </summary>
            public const string Text02 = "Addition of board type";
            public const string Text03 = "Change of board type name";
            public const string Text04 = "Copying of board type";
            public const string Text05 = "Deletion of board type";
            public const string Column01 = "Title for display";
            public const string Column02 = "Type of item";

            /// <summary>
            /// The constants from here on are labels for the items of a board type. CircuitType
            /// shows "Types", and SystemDiagram shows "System", so the constant name and the shown
            /// text do not always match.
            /// </summary>
            public const string MainLineNumber = "Main line number";
            public const string CircuitNumber = "Circuit number";
            public const string CircuitType = "Types";
            /// <summary>
            /// The List constants carry "(connection)" and the other subscript constants carry
            /// "(individual)". The second and third variants have no space before "(2)" and "(3)",
            /// unlike the other labels.
            /// </summary>
            public const string CircuitNumberSubscriptList = "Additional character (connection)";
            public const string CircuitNumberSubscriptKey = "Additional character (individual)";
            public const string CircuitNumberSubscript2List = "Additional character(2) (connection)";
            public const string CircuitNumberSubscript2 = "Additional character(2) (individual)";
            public const string CircuitNumberSubscript3List = "Additional character(3) (connection)";
            public const string CircuitNumberSubscript3 = "Additional character(3) (individual)";

            /// <summary>
            /// The suffix of each name matches the unit at the start of its text:
            /// LoadCapacityIndividual_kW shows "kW (individual)". OpeRatedCurrentAllSum_A and
            /// OpeRatedCurrentIndividual both begin "A (rating)" and differ only by the
            /// "(individual)" suffix.
            /// </summary>
            public const string LoadCapacityIndividual_kVA = "kVA (individual)";
            public const string LoadCapacityIndividual_VA = "VA (individual)";
            public const string LoadCapacityIndividual_kW = "kW (individual)";
            public const string LoadCapacityIndividual_W = "W (individual)";
            public const string OpeRatedCurrentAllSum_kA = "kA (rating)";
            public const string OpeRatedCurrentAllSum_A = "A (rating)";
            public const string OpeMaxCurrentAllSum_kA = "kA (maximum)";
            public const string OpeMaxCurrentAllSum_A = "A (maximum)";
            public const string OpeRatedCurrentIndividual = "A (rating)(individual)";
            public const string OpeMaxCurrentIndividual = "A (maximum)(individual)";
            public const string MainLineBranchNumber = "Main line branch number";
            public const string MainLineMaterial = "Main line type";
            public const string MainLineSize = "Main line thickness";
            public const string MainLinePipe = "Pipe";
            public const string MainLineLength = "Line length";
            public const string SystemDiagram = "System";
        }

        public class BoardTypeSettingDialog
        {
            public BoardTypeSettingDialog() { }
            /// <summary>
            /// The \" escapes put literal double quotes around the phrase "initial value of
            /// drawing". The same quoted phrase appears in CircuitTypeSetting and
            /// WiringMarkSettingDialog, each as its own constant.
            /// </summary>
            public const string Message01 = "Read setting of board type from \"initial value of drawing\".";
            public const string Message02 = "Save setting of board type to \"initial value of drawing\".";
            /// <summary>
            /// Title01 and Title02 match CircuitTypeSetting.Title01 and Title02 word for word.
            /// </summary>
            public const string Title01 = "Read from \"initial value of drawing\"";
            public const string Title02 = "Save in \"initial value of drawing\"";

            public const string Error01 = "There is a type not set both main line number and circuit number.";
            public const string Error02 = "For the type for which main line number is set, the item of load name is also required.";
            public const string Error03 = "For the type for which circuit number is set, the wire management items are unusable.";

            public const string Text01 = "Setting of board type";

            /// <summary>
            /// ErrorName ends with a space after the colon, so a name appended to it stays apart:
            /// "Board type : " + "Lighting" gives "Board type : Lighting".
            /// </summary>
            public const string ErrorName = "Board type : ";
        }

        public class BoardTerritoryCreate
        {
            public BoardTerritoryCreate() { }
            public const string Operation01 = "Specify two positions to be diagonal points of control area of the board. Specify vertex of rectangle viewed from plane. (Cannot specify from section plan view)";
            public const string Operation02 = "Specify vertex of control area of the board (Cannot specify from section plan view)";
            public const string Operation03 = "Choose a board to refer to";
            public const string Error01 = "Please specify board name";
            public const string Error02 = "Cannot create control area of the board cross to another side.";
        }

        public class BoardTerritoryCreateSettingPanel
        {
            public BoardTerritoryCreateSettingPanel() { }
            public const string PanelText01 = "Board";
        }

        public class CircuitTypeSetting
        {
            public CircuitTypeSetting() { }
            public const string Message01 = "Read setting of kind of circuit from \"initial value of drawing\".";
            public const string Message02 = "Save setting of kind of circuit to \"initial value of drawing\".";
            public const string Title01 = "Read from \"initial value of drawing\"";
            public const string Title02 = "Save in \"initial value of drawing\"";
        }

        public class ElectricCommand
        {
            public ElectricCommand() { }
            public const string Text02 = "End cover";
            public const string Text03 = "Up, Down, Penetration";

            /// <summary>
            /// titleGenerated and titleChanged each have one {0} slot.
            /// string.Format(titleGenerated, 4) gives "Added 4 a mark for the number of wire
            /// settings."
            /// </summary>
            public const string titleGenerated = "Added {0} a mark for the number of wire settings.";
            public const string titleChanged = "Also, assigned a mark for the number of wire to {0} elements.";
            /// <summary>
            /// countItems and countElements begin with a space, so string.Format(countItems, 5)
            /// gives " 5 items". The result carries its own separator when it is concatenated after
            /// other text.
            /// </summary>
            public const string countItems = " {0} items";
            public const string countElements = " {0} elements";
        }
        public class WiringCreate
        {
            public WiringCreate() { }
            public const string Text01 = "Choose electrical wire to refer to";
            /// <summary>
            /// Text02 "Drawing method" is repeated in ElectricWireSymbolCreatePanel.Text10 and
            /// EndOfUseCreate.Text01.
            /// </summary>
            public const string Text02 = "Drawing method";
            public const string Text03 = "Installation method";
            public const string Text04 = "Height";
            public const string Text05 = "Unset";
            public const string Warning01 = "\"Draw in room\" is selected, but there is no room.";
            public const string Operation01 = "Please specify passing point of wire.";
            public const string Operation02 = "Please specify start point of wire.";
        }

        public class ElectricWireSymbolCreate
        {
            public ElectricWireSymbolCreate() { }
            /// <summary>
            /// FormatMessage01 has one slot. string.Format(FormatMessage01, "Up") gives "Specify
            /// position to place Up."
            /// </summary>
            public const string FormatMessage01 = "Specify position to place {0}.";
            public const string Error01 = "Specified symbol height is higher than top end height of wire.";
            public const string Error02 = "Specified symbol height is lower than bottom end height of wire.";
            public const string Error03 = "Cannot specify height if wire bottom end height higher than wire top end height.";
            /// <summary>
            /// Text01 to Text03 hold the same words as ElectricWireSymbolCreatePanel.Text04 to
            /// Text06, so the same word sits under different numbers in the two classes.
            /// </summary>
            public const string Text01 = "Up";
            public const string Text02 = "Down";
            public const string Text03 = "Penetration";
            public const string Text04 = "Height change";

            public const string SpuitMessage01 = "Choose electrical wire to reference.";
            public const string SettingPanelName = "Setting";
        }

        public class ElectricWireSymbolCreatePanel
        {
            public ElectricWireSymbolCreatePanel() { }
            public const string Text01 = "Arrow";
            public const string Text02 = "Triangle";
            public const string Text03 = "Nothing";
            public const string Text04 = "Up";
            public const string Text05 = "Down";
            public const string Text06 = "Penetration";
            /// <summary>
            /// The \n line feed moves the parenthesised part of each label to a second line. Text08
            /// and Text09 end with a space after the closing parenthesis and Text07 does not, so
            /// the three strings are not aligned character for character.
            /// </summary>
            public const string Text07 = "Up\n (fire limit penetration part)";
            public const string Text08 = "Down\n (fire limit penetration part) ";
            public const string Text09 = "Penetration\n (fire limit penetration part) ";
            public const string Text10 = "Drawing method";
            public const string Text11 = "Height change";
        }

        public class ElectricWireSymbolCreateHeightPanel
        {
            public ElectricWireSymbolCreateHeightPanel() { }
            public const string Text01 = "Symbol Height";
            public const string Text02 = "Wire top end height";
            public const string Text03 = "Wire bottom end height";
            public const string Text04 = "Height";
        }

        public class ElectricWireRearrange
        {
            public ElectricWireRearrange() { }
            public const string ToolTip01 = "Change the reference wire.";
            public const string Operation01 = "Choose the reference wire.";
            /// <summary>
            /// Operation02 and Operation03 are the two steps of one two-point range input. The
            /// first step names the range and asks for the first point, and the second step asks
            /// for the second point.
            /// </summary>
            public const string Operation02 = "Specify the range for aligning the wire with 2 points. Specify the first point.";
            public const string Operation03 = "Specify the second point.";
        }

        public class ElectricWireManagement
        {
            public ElectricWireManagement() { }
            public const string TemporaryLayerName = "Trace (wire)";

            public const string OperationMessage01 = "Select an element such as a board to be the start point.";
            public const string OperationMessage02 = "Select an element such as a board to be the end point.";
            public const string OperationMessage03 = "Choose element which be end point like board or equipment.";
            public const string OperationMessage04 = "Specify the coordinates of the start point.";
            public const string OperationMessage05 = "Specify the coordinates of the end point.";
            public const string OperationMessage06 = "Select the cable rack etc. that will be the way along the way.";
            /// <summary>
            /// OperationMessage07 is OperationMessage06 with the handle sentence appended, and
            /// OperationMessage09 is OperationMessage08 with the same sentence appended.
            /// </summary>
            public const string OperationMessage07 = "Select the cable rack etc. that will be the way along the way. Selecting the handle allows you to change the additional position.";
            public const string OperationMessage08 = "Select two points that will be on the way.";
            public const string OperationMessage09 = "Select two points that will be on the way. Selecting the handle allows you to change the additional position.";

            public const string OperationMessage10 = "Specify the handle of the element to modify. Or specify the handle of the coordinate position to modify.";
            public const string OperationMessage11 = "Specify the destination coordinates.";
            public const string OperationMessage12 = "Click or use a rectangular selection to specify the path handles to delete";
            public const string OperationMessage13 = "Specify the handle for the first path to swap.";
            public const string OperationMessage14 = "Specify the handle for the second path to swap.";
            public const string OperationMessage15 = "Click or use a rectangular selection to specify the path handles to convert to coordinates.";
            public const string OperationMessage16 = "Can check the trace of the set wire.";

            /// <summary>
            /// TrackerToolTip01 to TrackerToolTip08 each carry one {0} slot.
            /// string.Format(TrackerToolTip06, 2) gives "Delete route (2)". TrackerToolTip04 has
            /// two spaces before its parenthesis.
            /// </summary>
            public const string TrackerToolTip01 = "Add element ({0})";
            public const string TrackerToolTip02 = "Add coordinates ({0})";
            public const string TrackerToolTip03 = "Modify element ({0})";
            public const string TrackerToolTip04 = "Modify start point  ({0})";
            public const string TrackerToolTip05 = "Modify end point ({0})";
            public const string TrackerToolTip06 = "Delete route ({0})";
            public const string TrackerToolTip07 = "Swap route ({0})";
            public const string TrackerToolTip08 = "Convert to coordinates ({0})";

            public const string PanelName01 = "Edit route";
        }

        public class ElectricWireManagementDialog
        {
            public ElectricWireManagementDialog() { }
            public const string Text01 = "All";
            public const string Text02 = "Saving of control wire";
            public const string Text03 = "Reading of control wire";
            public const string Text04 = "Default";
            public const string Text05 = "Current drawing";
            /// <summary>
            /// Several headers repeat BoardTypeSettingPanel labels word for word: ColumnName11
            /// repeats CircuitType, ColumnName15 repeats MainLineNumber, ColumnName16 repeats
            /// SystemDiagram, ColumnName18 repeats MainLineBranchNumber, ColumnName19 repeats
            /// MainLineMaterial and ColumnName21 repeats MainLinePipe. A change to one of these
            /// texts does not carry over to its match.
            /// </summary>
            public const string ColumnName01 = "Class";
            public const string ColumnName02 = "Circuit No.";
            public const string ColumnName03 = "Materials";
            public const string ColumnName04 = "Start";
            public const string ColumnName05 = "End";
            public const string ColumnName06 = "Route";
            public const string ColumnName07 = "Extra len.";
            public const string ColumnName08 = "Length";
            public const string ColumnName09 = "Board name";
            public const string ColumnName10 = "Floor";
            public const string ColumnName11 = "Types";
            public const string ColumnName12 = "how to install";
            public const string ColumnName13 = "Remarks";
            public const string ColumnName14 = "Switchboard";
            public const string ColumnName15 = "Main line number";
            public const string ColumnName16 = "System";
            public const string ColumnName17 = "No";
            public const string ColumnName18 = "Main line branch number";
            public const string ColumnName19 = "Main line type";
            public const string ColumnName20 = "Main line weigth";
            public const string ColumnName21 = "Pipe";
            /// <summary>
            /// ColumnName22 and ColumnName23 put the unit in square brackets, while the
            /// BoardTypeSettingPanel labels write units as plain prefixes.
            /// </summary>
            public const string ColumnName22 = "Load capacity[kVA]";
            public const string ColumnName23 = "Load capacity[kW]";
            public const string ColumnName24 = "Route (Layer)";
            public const string Message01 = "Changed, do you want to save?";
            public const string Message02 = "Different route is set. Are you sure you want to delete current route and proceed?";
            public const string Message03 = "Error occurred during saving of file.";
            public const string Message04 = "Error occurred during reading of file.";
            public const string Message05 = "Automatic selection is not possible because no elements are specified at the start or end.";
            public const string FileName01 = "Control wire (Main line)";
            /// <summary>
            /// FileFilter01 follows the file-dialog filter syntax. The text before the bar is shown
            /// to the user, and the text after it is the pattern list, where a semicolon separates
            /// the two patterns, *.xlsx and *.xlsm.
            /// </summary>
            public const string FileFilter01 = "Microsoft Excel Workbook (*.xlsx;*.xlsm)|*.xlsx;*.xlsm";
        }

        public class ElectricWireManagementRouteDialog
        {
            public ElectricWireManagementRouteDialog() { }
            public const string ColumnName01 = "Installation method";
            /// <summary>
            /// ColumnName02 "Route" matches ElectricWireManagementDialog.ColumnName06, and
            /// ColumnName01 matches WiringCreate.Text03.
            /// </summary>
            public const string ColumnName02 = "Route";
            public const string ColumnName03 = "No.";
        }

        public class WiringMarkSettingPanel
        {
            public WiringMarkSettingPanel() { }
            /// <summary>
            /// CollectionText01 to CollectionText13 name thirteen setting entries. CollectionText11
            /// repeats ElectricCommand.Text03 with ", Height change" added, and CollectionText09
            /// extends ElectricCommand.Text02 with "(square)".
            /// </summary>
            public const string CollectionText01 = "A mark for the number of wire";
            public const string CollectionText02 = "Additional character of mark for the number of wire";
            public const string CollectionText03 = "Ellipsis mark (arrow)";
            public const string CollectionText04 = "Ellipsis mark (triangle)";
            public const string CollectionText05 = "Ellipsis mark (single arrow)";
            public const string CollectionText06 = "Ellipsis mark (single triangle)";
            public const string CollectionText07 = "Ellipsis mark (wave)";
            public const string CollectionText08 = "Connection point of electrical wire";
            public const string CollectionText09 = "End cover (square)";
            public const string CollectionText10 = "Hidden line symbol";
            public const string CollectionText11 = "Up, Down, Penetration, Height change";
            public const string CollectionText12 = "End cover (circle)";
            public const string CollectionText13 = "Automatic offset of electric wiring";
        }

        public class WiringMarkSettingDialog
        {
            public WiringMarkSettingDialog() { }
            /// <summary>
            /// These two texts follow the same pattern as BoardTypeSettingDialog and
            /// CircuitTypeSetting, with "wire symbol" as the subject.
            /// </summary>
            public const string Message01 = "Read setting of wire symbol from \"initial value of drawing\".";
            public const string Message02 = "Save setting of wire symbol to \"initial value of drawing\".";
        }

        public class ElectricReplace
        {
            public ElectricReplace() { }
            public const string Text01 = "Convert to electric drawing";
            /// <summary>
            /// The \n in Message06 puts its final request on a line of its own.
            /// </summary>
            public const string Message06 = "It isn't possible because a mark for the number of wire isn't established [change to an electric drawing.]\nPlease establish a mark for the number of wire.";
            public const string ProgressBarText03 = "Search for wires to group";
        }

        public class BlinkPartition
        {
            public BlinkPartition() { }
            public const string PanelText01 = "Setting";
            public const string Text01 = "Iroha";
            public const string Text02 = "Blinking section";
            public const string Operation01 = "Choose element you want to set blinking section.";
            public const string Operation02 = "Choose element to get blinking section and select \"Decision (Enter)\" with right click.";
        }

        public class BlinkPartitionDelete
        {
            public BlinkPartitionDelete() { }
            public const string Operation01 = "Choose element to delete blinking section.";
        }

        public class CircuitNumber
        {
            public CircuitNumber() { }
            public const string Operation01 = "Choose wire or equipment to set circuit number.";
            public const string Operation02 = "Choose wire or equipment to get circuit number.";
        }

        public class SymbolSubScriptAdd
        {
            public SymbolSubScriptAdd() { }
            public const string PanelTitle = "Contents";
            public const string FormatPanelTitle = "Format of text";
            public const string OperationMessage01 = "Confirm the contents of additional character, and enter.";
            public const string OperationMessage02 = "Select characters that refer to the format, or single line symbols";
            /// <summary>
            /// ErrorMessage01 has one slot. string.Format(ErrorMessage01, 6) gives "The number of
            /// subscripts exceeds 6 number."
            /// </summary>
            public const string ErrorMessage01 = "The number of subscripts exceeds {0} number.";
        }

        public class SymbolSubScriptEdit
        {
            public SymbolSubScriptEdit() { }
            public const string PanelTitle = "Contents";
            public const string FormatPanelTitle = "Format of text";
            public const string OperationMessage01 = "Select additional character to be edited.";
            public const string OperationMessage02 = "Confirm the contents of additional character, and enter.";
            public const string OperationMessage03 = "Select characters that refer to the format, or single line symbols";
            /// <summary>
            /// ToolTipText01 has the same one-slot form as SymbolSubScriptDelete.ToolTipText01.
            /// string.Format(ToolTipText01, 3) gives "Edit additional character (3)."
            /// </summary>
            public const string ToolTipText01 = "Edit additional character ({0}).";
        }

        public class SymbolSubScriptDelete
        {
            public SymbolSubScriptDelete() { }
            public const string Operation01 = "Specify additional character to delete in click or rectangular area.";
            public const string ToolTipText01 = "Delete additional character ({0}).";
        }

        public class SymbolSubScriptOrderDialog
        {
            public SymbolSubScriptOrderDialog() { }
            /// <summary>
            /// Text01 to Text06 end in the circled digits ① to ⑥, one label per slot, so the dialog
            /// has six named slots.
            /// </summary>
            public const string Text01 = "Additional character①";
            public const string Text02 = "Additional character②";
            public const string Text03 = "Additional character③";
            public const string Text04 = "Additional character④";
            public const string Text05 = "Additional character⑤";
            public const string Text06 = "Additional character⑥";
        }

        public class PartsConnect
        {
            public PartsConnect() { }
            public const string Operation01 = "Select the symbols, equipment, and user parts to connect the wires.";
        }

        public class ModifyGapOfWire
        {
            public ModifyGapOfWire() { }
            public const string BaseChangeTrackerText = "Change a base point becoming the origin of movement.";
            public const string OperationMoveOffset = "Specify move point.";
            public const string OperationMoveBasePoint = "Specify base point becoming origin of movement.";
        }

        public class DivideBranch
        {
            public DivideBranch() { }
            public const string PanelText01 = "Method";
            public const string Operation01 = "Select a electrical wire to divergence.";
            public const string Operation02 = "Specify the divergence position.";
            public const string Operation03 = "Specifies vertices of the electrical wire.";
        }

        public class ArticleMarkCreate
        {
            public ArticleMarkCreate() { }
            public const string Text01 = "(No symbol)";
            /// <summary>
            /// Text02 matches WiringCreate.Text01 word for word.
            /// </summary>
            public const string Text02 = "Choose electrical wire to refer to";
            public const string Text03 = "Editing method";
            public const string Text04 = "Contents";
            public const string Text05 = "Direction";
            public const string Text06 = "Size";
            public const string Text07 = "Overwrite setting";
            public const string Warning01 = "Wire element does not have number of articles symbol";
            public const string DialogMessage01 = "Articles symbol are overwritten.";
            public const string DialogMessage02 = "Are you sure you want to overwrite setting with current contents?";
            public const string DialogTitle01 = "Overwriting articles symbol setting";
            /// <summary>
            /// Operation01, Operation03, Operation06, Operation08, Operation10 and Operation12 hold
            /// identical text as separate constants, so editing one leaves the other five
            /// unchanged.
            /// </summary>
            public const string Operation01 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation02 = "Specify position filling in a mark for the number of wire";
            public const string Operation03 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation04 = "Click the handle to move or specify a rectangular area.";
            public const string Operation05 = "Specify position of number of articles symbol";
            public const string Operation06 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation07 = "Click the handle to be deleted or specify a rectangular area.";
            public const string Operation08 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation09 = "Change number of articles symbol";
            public const string Operation10 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation11 = "Click the handle to change the orientation or specify a rectangular area.";
            public const string Operation12 = "Select the electrical wiring you want to edit, select \"Decision (Enter)\" with right click.";
            public const string Operation13 = "Click the handle to change the size or specify a rectangular area.";
            public const string Operation14 = "Specify position of additional character of number of articles symbol";
            public const string Operation15 = "Add it to the center of the wire. select \"Decision (Enter)\" with right click.";
            public const string Operation16 = "Move to the center of the wire. select \"Decision (Enter)\" with right click.";
        }

        public class ArticleMarkCreateProcessPanel
        {
            public ArticleMarkCreateProcessPanel() { }
            public const string Text01 = "Add to the center of the wire";
            public const string Text02 = "Move to the center of the track";
        }

        public class ArticleMarkDispTypePanel
        {
            public ArticleMarkDispTypePanel() { }
            /// <summary>
            /// PanelText01 holds the same text as HiddenLineManualScopePanel.Text01.
            /// </summary>
            public const string PanelText01 = "Adaptation area";
        }

        public class ArticleMarkCreateFormatPanel
        {
            public ArticleMarkCreateFormatPanel() { }
            public const string PanelText01 = "Format";
        }

        public class ArticleMarkSettingEditDialog
        {
            public ArticleMarkSettingEditDialog() { }
            /// <summary>
            /// Format01 has one slot. string.Format(Format01, "A1") gives "Inputed A1 already
            /// exists."
            /// </summary>
            public const string Format01 = "Inputed {0} already exists.";
        }

        public class ArticleMarkDetailPanel
        {
            public ArticleMarkDetailPanel() { }
            public const string PanelText01 = "Symbol/Additional character";
        }

        public class ArticleMarkSettingPanel
        {
            public ArticleMarkSettingPanel() { }
            /// <summary>
            /// The three parts are joined with +, but because all of them are literals the sum is
            /// still a constant expression computed at build time. \r\n ends each of the first two
            /// parts, which gives three lines with no break after the last one.
            /// </summary>
            public const string FetchSettingsButtonMessage =
                "From mark for the number of wire settings, change the representation of the symbol and add or assign the wired symbol to the settings.\r\n" +
                "Retrieve unset number of wires symbols from the drawing.\r\n" +
                "Settings currently being edited will be saved.";
            public const string FetchSettingsButtonMessageTitle = "Add mark for the number of wire settings";
        }

        public class EndOfUseCreate
        {
            public EndOfUseCreate() { }
            public const string Text01 = "Drawing method";
            public const string Operation01 = "Specify position to locate end cover.";
            public const string Operation02 = "Specify wire to locate end cover.";
        }

        public class EndOfUseCreateCommonModePanel
        {
            public EndOfUseCreateCommonModePanel() { }
            public const string PanelText01 = "Movement condition";
        }

        public class HiddenLineManualScopePanel
        {
            public HiddenLineManualScopePanel() { }
            /// <summary>
            /// Text02 to Text05 form the four combinations of "Omit" or "Reset" with "in a plane
            /// view" or "only in current view".
            /// </summary>
            public const string Text01 = "Adaptation area";
            public const string Text02 = "Omit in a plane view";
            public const string Text03 = "Omit only in current view";
            public const string Text04 = "Reset in a plane view";
            public const string Text05 = "Reset only in current view";
        }

        public class QrespoExport
        {
            public QrespoExport() { }
            public const string Text01 = "";
            public const string Format01 = "";
            public const string Error01 = "";
            public const string Error02 = "";

            public const string CSVItem01 = "";
            public const string CSVItem02 = "";
            public const string CSVItem03 = "";
            public const string CSVItem04 = "";
            public const string CSVItem05 = "";
            public const string CSVItem06 = "";
            public const string CSVItem07 = "";
            public const string CSVItem08 = "";
            public const string CSVItem09 = "";
            public const string CSVItem10 = "";
        }

        public class QrespoImport
        {
            public QrespoImport() { }
            public const string Message01 = "";
            public const string Error01 = "";
        }
        public class ElectricWireConnectHeight
        {
            public ElectricWireConnectHeight() { }
            public const string Operation01 = "Please choose two wires";
            public const string Operation02 = "Please choose a connection method";

        }
        public class ElectricWireConnectHeightPanel
        {
            public ElectricWireConnectHeightPanel() { }
            public const string PanelText01 = "Combination";
        }
        public class ElectricWireConnectHeightSettingPanel
        {
            public ElectricWireConnectHeightSettingPanel() { }
            /// <summary>
            /// PanelText01 "Setting" repeats BlinkPartition.PanelText01 and
            /// ElectricWireSymbolCreate.SettingPanelName, each kept as its own constant.
            /// </summary>
            public const string PanelText01 = "Setting";
        }
    }
}
