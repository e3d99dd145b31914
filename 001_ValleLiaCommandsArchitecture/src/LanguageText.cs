/*
 * Holds the English display texts for drawing and editing building elements such as beams,
 * columns, walls, sleeves and fire compartments, as compile-time string constants grouped into
 * nested classes by the command, panel or dialog that shows them. Nothing here runs or keeps
 * state: callers read a value such as LanguageText.FrameCreate.Text01 directly. C# copies const
 * values into every assembly that references them, so an edited text reaches a caller only after
 * that caller is rebuilt. Some values are composite format strings with numbered placeholders
 * filled through string.Format, two are .NET custom numeric format strings, and some are fragments
 * such as separators, bullets or newline-ended lines meant to be joined with other texts.
 */
namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Only a container: it declares no instance members, and the nested classes serve purely as
    /// name groups, so each text is reached by a path of the form LanguageText.Group.Member. Equal
    /// values in different groups, such as the many "Drawing method" labels, are independent
    /// constants, so editing one leaves the others unchanged.
    /// </summary>
    public class LanguageText
    {

        /// <summary>
        /// Texts for drawing frame elements. The OperationFormat members are prompts that take an
        /// element label in {0}, and sometimes a second label in {1}, while the layerNameText,
        /// Text, PillarText, WallText and similar members supply those labels and dimension
        /// captions.
        /// </summary>
        public class FrameCreate
        {

            /// <summary>
            /// layerNameText01 to layerNameText09 cover beam, steel beam, column, steel column,
            /// wall, floor, ceiling, footing and roof in that order. layerNameText01 and Text01
            /// both hold "Beam" but are separate constants.
            /// </summary>
            public const string layerNameText01 = "Beam";

            public const string layerNameText02 = "Steel frame beam";

            public const string layerNameText03 = "Column";

            public const string layerNameText04 = "Steel frame column";

            public const string layerNameText05 = "Wall";

            public const string layerNameText06 = "Floor";

            public const string layerNameText07 = "Ceiling";

            public const string layerNameText08 = "Footing";

            public const string layerNameText09 = "Roof";

            /// <summary>
            /// Captions for the beam's fields. Text01 is the element name, and Text02 to Text05
            /// label its length, width, top height and size.
            /// </summary>
            public const string Text01 = "Beam";

            public const string Text02 = "Length of beam";

            public const string Text03 = "Width of the beam";

            public const string Text04 = "Top end height";

            public const string Text05 = "Size";

            /// <summary>
            /// Column captions come in two sets: width and length for a rectangular section
            /// (PillarText02, PillarText03) and a single diameter for a round one (PillarText04).
            /// </summary>
            public const string PillarText01 = "Column";

            public const string PillarText02 = "Width of column";

            public const string PillarText03 = "Length of column";

            public const string PillarText04 = "Diameter of column";

            /// <summary>
            /// Wall, floor, ceiling, roof and footing each get one name and two size captions. The
            /// roof and footing use "Vertical width" as their second dimension instead of a length.
            /// </summary>
            public const string WallText01 = "Wall";

            public const string WallText02 = "Width of wall";

            public const string WallText03 = "Length of floor";

            public const string FloorText01 = "Floor";

            public const string FloorText02 = "Width of floor";

            public const string FloorText03 = "Length of floor";

            public const string CeilingText01 = "Ceiling";

            public const string CeilingText02 = "Width of ceiling";

            public const string CeilingText03 = "Length of ceiling";

            public const string RoofText01 = "Roof";

            public const string RoofText02 = "Width of roof";

            public const string RoofText03 = "Vertical width of roof";

            public const string FootingText01 = "Footing";

            public const string FootingText02 = "Width of footing";

            public const string FootingText03 = "Vertical width of footing";

            /// <summary>
            /// {0} appears twice, and string.Format fills both places with the same single
            /// argument. For example, string.Format(OperationFormat01, "Floor") gives " Specify 4
            /// positions becoming four sides of Floor.  As first point,  specify position to start
            /// drawing Floor.  (cannot specify from section view) ". The leading space, the
            /// trailing space and the doubled spaces are all part of the value.
            /// </summary>
            public const string OperationFormat01 = " Specify 4 positions becoming four sides of {0}" +
                ".  As first point,  specify position to start drawing {0}.  (cannot specify " +
                "from section view) ";

            /// <summary>
            /// Example: string.Format(OperationFormat02, "Beam") yields " Specifies Beam by 2nd
            /// point ". OperationFormat03 works the same way for the third point.
            /// </summary>
            public const string OperationFormat02 = " Specifies {0} by 2nd point ";

            public const string OperationFormat03 = " Specifies {0} by 3rd point ";

            /// <summary>
            /// Holds exactly the same text as OperationFormat01 but is its own constant, so the two
            /// can diverge if only one is edited.
            /// </summary>
            public const string OperationFormat04 = " Specify 4 positions becoming four sides of {0}" +
                ".  As first point,  specify position to start drawing {0}.  (cannot specify " +
                "from section view) ";

            /// <summary>
            /// Asks for two opposite corners of a rectangle in plan view. {0} is used twice, like
            /// OperationFormat01.
            /// </summary>
            public const string OperationFormat05 = " Specify 2 positions becoming opposite angle point of {0}." +
                "  Specify rectangular top viewing from floor plan.  (cannot specify from secti" +
                "on view)";

            public const string OperationFormat06 = " Specify 2 positions becoming both ends of {0}. As First point specify positio" +
                "n to start drawing {0} ";

            /// <summary>
            /// The placement point is taken relative to the reference position chosen on the
            /// ribbon. {0} names the element being placed.
            /// </summary>
            public const string OperationFormat07 = " Specify position to place {0}.  Position that is specified by [standard pos" +
                "ition] of ribbon becomes standard ";

            public const string OperationFormat08 = " Specify position becoming endpoint of {0}. ";

            public const string OperationFormat09 = " Specify center point of {0} ";

            public const string OperationFormat10 = " Specify start point of {0} ";

            public const string OperationFormat11 = " Specify end point of {0} ";

            /// <summary>
            /// Needs two arguments: {0} is the element named in the first sentence and {1} the one
            /// named in the alignment sentence. string.Format throws a FormatException when the
            /// argument list is shorter than the highest placeholder index, so a call with one
            /// argument fails. Example: ("Wall", "wall") gives " Specifies Wall by 2nd point.
            /// Please specify by [alignment] of ribbon which side of appointment line wall is drawn
            /// ".
            /// </summary>
            public const string OperationFormat12 = " Specifies {0} by 2nd point.  Please specify by [alignment] of ribbon which" +
                " side of appointment line {1} is drawn ";

            /// <summary>
            /// Also takes two arguments: {0} for the element placed continuously after the second
            /// point and {1} for the element whose line the alignment setting picks.
            /// </summary>
            public const string OperationFormat13 = " Points after the second specify {0} and place continuously. Please specif" +
                "y line which draw {1} with [Alignment] on the ribbon.";

            /// <summary>
            /// Operation01 and Operation02 have no placeholders and can be shown as they are.
            /// </summary>
            public const string Operation01 = "Specify other top equal to diagonal";

            public const string Operation02 = "Specifies third point for quantity of gap of arc.";

            public const string Message01 = "Choose an element to refer to";
        }

        /// <summary>
        /// Items for the drawing-method choice, in groups: beams (01 to 03), columns (04 to 07:
        /// rectangle, round, H steel, rectangle steel), walls (08 and 09), floor (10), ceiling
        /// (11), roof (12) and footings (13 to 15). ComboBoxText14 starts with a lowercase letter.
        /// </summary>
        public class FrameCreateStyle
        {

            public const string Text01 = "Drawing method";

            public const string ComboBoxText01 = "Beam";

            public const string ComboBoxText02 = "Arc beam";

            public const string ComboBoxText03 = "H steel beam";

            public const string ComboBoxText04 = "Rectangle column";

            public const string ComboBoxText05 = "Round column";

            public const string ComboBoxText06 = "H steel column";

            public const string ComboBoxText07 = "Rectangle steel column";

            public const string ComboBoxText08 = "Wall";

            public const string ComboBoxText09 = "Arc wall";

            public const string ComboBoxText10 = "Floor";

            public const string ComboBoxText11 = "Ceiling";

            public const string ComboBoxText12 = "Roof";

            public const string ComboBoxText13 = "Rectangle footing";

            public const string ComboBoxText14 = "truncated pyramid footing";

            public const string ComboBoxText15 = "H steel footing";
        }

        /// <summary>
        /// Texts for lightweight steel members. Name01 to Name07 are the member kinds that can fill
        /// {0} in the OperationFormat prompts, and the ToolTipText and ToolTipMessage members pair
        /// up by number to form title and body of each alignment tooltip.
        /// </summary>
        public class LightGaugeSteelCreate
        {

            public const string Text01 = "Structural steel";

            public const string Text02 = "Type of  lightweight steel frame";

            public const string Text03 = "Drawing method";

            public const string Name01 = "Single bar";

            public const string Name02 = "Double bar";

            public const string Name03 = "Channel";

            public const string Name04 = "Runner";

            public const string Name05 = "Stud";

            public const string Name06 = "Rectangle shaped stud";

            public const string Name07 = "Swing stopper";

            public const string OperationFormat01 = "Specify position to place {0}.";

            /// <summary>
            /// OperationFormat02 and OperationFormat03 are the start and end prompts of a two-point
            /// placement. The split literal in OperationFormat03 is joined at compile time into one
            /// constant.
            /// </summary>
            public const string OperationFormat02 = "Specify starting point of {0}.";

            public const string OperationFormat03 = "Specify ending point of {0}. Execute Angle revision with Coordinate revision(C" +
                "trl key) on [Appointment] ribbon. Can fix temporarily with hold down Shift key" +
                " to.";

            /// <summary>
            /// A plain message with no placeholder. It says the two specified points may not share
            /// the same height.
            /// </summary>
            public const string Error01 = "Cannot specify same height.";

            /// <summary>
            /// Pairing by suffix: ToolTipText01 "Align left" goes with ToolTipMessage01, and so on
            /// up to ToolTipText06 "Direction of blade" with ToolTipMessage06. Renumbering one side
            /// without the other breaks the match.
            /// </summary>
            public const string ToolTipText01 = "Align left";

            public const string ToolTipText02 = "Align center";

            public const string ToolTipText03 = "Alignment to right";

            public const string ToolTipText04 = "Front side alignment";

            public const string ToolTipText05 = "Align depth";

            public const string ToolTipText06 = "Direction of blade";

            public const string ToolTipMessage01 = "Regardless of floor plan or section plan, left side will be used as ba" +
                "se.";

            public const string ToolTipMessage02 = "Center will be used as base.";

            public const string ToolTipMessage03 = "Regardless of floor plan or section plan, right side will be used as " +
                "base.";

            /// <summary>
            /// Messages 04 and 05 describe two bases each, one for flat plan and one for section
            /// plan, whereas 01 to 03 say the same base applies in both views.
            /// </summary>
            public const string ToolTipMessage04 = "In flat plan, top end will be used as base.  In section plan, end of f" +
                "ront side will be used as base.";

            public const string ToolTipMessage05 = "In flat plan, bottom end will be used as base.  In section plan, end o" +
                "f back side will be used as base.";

            public const string ToolTipMessage06 = "Set direction of blade during drawing.";
        }

        /// <summary>
        /// One prompt asking for two points that bound the area to hide.
        /// </summary>
        public class ArchiBaseLineHideArea
        {

            public const string Operation01 = "Specify area to make non-indication by two points";
        }

        /// <summary>
        /// The positive-value rule exists here only as text. This class checks nothing, so any rule
        /// change made elsewhere has to be reflected in this message by hand.
        /// </summary>
        public class SleeveSetting
        {

            public const string Message01 = "Please input values more than 0";
        }

        /// <summary>
        /// Texts for manual sleeve and boxing drawing. The Text members are panel captions grouped
        /// by topic, and the Operation members are step prompts, some taking the object name in {0}
        /// and a reference point in {1}.
        /// </summary>
        public class SleeveCreate
        {

            public const string Text01 = "Drawing method";

            /// <summary>
            /// Text02 to Text04 name the side of the picked line to draw on. Text05 to Text09 are
            /// the five reference points of a rectangle (center and four corners), Text10 to Text12
            /// the view direction or pipe source, and Text13 to Text15 the height reference.
            /// </summary>
            public const string Text02 = "Inside";

            public const string Text03 = "Left";

            public const string Text04 = "Right";

            public const string Text05 = "Center point";

            public const string Text06 = "Lower left point";

            public const string Text07 = "Upper left point";

            public const string Text08 = "Lower right point";

            public const string Text09 = "Upper right point";

            public const string Text10 = "Look up";

            public const string Text11 = "Look down on";

            public const string Text12 = "Acquire from a pipe or duct";

            public const string Text13 = "Top end height";

            public const string Text14 = "Center height";

            public const string Text15 = "Bottom end height";

            public const string Text16 = "Specify the size of the sleeve";

            public const string Text17 = "Specify size of Spacer";

            public const string Text18 = "Specify size of real pipe (for duct)";

            public const string Text19 = "Sleeve";

            public const string Text20 = "List of size";

            public const string Text21 = "φ";

            /// <summary>
            /// Operation01 and Operation02 form a two-point sleeve sequence, Operation04 then
            /// Operation03 a two-point boxing sequence, and Operation05 the second point for a real
            /// pipe for duct.
            /// </summary>
            public const string Operation01 = "Specifies second point for length of sleeve";

            public const string Operation02 = "Specify two positions of both ends of sleeve. Specifies first point for starting" +
                " position of drawing sleeve";

            public const string Operation03 = "Specifies second point for length of boxing.  Please choose / right, center, " +
                "left / of [position to specify coordinates] of  ribbon for drawing which side of" +
                " specified line";

            public const string Operation04 = "Specify two positions becoming both ends of boxing.  Specifies first point as" +
                " position to start drawing boxing";

            public const string Operation05 = "Specifies second point for length of real pipe (for duct).  Please choose / r" +
                "ight, center, left / of [position to specify coordinates] of  ribbon for drawin" +
                "g which side of specified line";

            public const string Operation06 = "Specify position to locate boxing.  Center of bottom end becomes base";

            /// <summary>
            /// Takes one argument: string.Format(Operation07, "X") gives "Specify position to
            /// locate sleeve. Center of X becomes base".
            /// </summary>
            public const string Operation07 = "Specify position to locate sleeve. Center of {0} becomes base";

            public const string Operation08 = "Specify position to locate boxing.  Center of top end becomes base";

            /// <summary>
            /// The placeholders appear in reverse order in the text: {1} names the reference point
            /// and {0} the object. For example, ("Boxing", "Lower left point") gives "Specify
            /// position to locate boxing.  Lower left point of Boxing becomes base". Swapping the
            /// arguments swaps the words.
            /// </summary>
            public const string Operation09 = "Specify position to locate boxing.  {1} of {0} becomes base";

            public const string Operation10 = "Specify position to locate boxing.  Center of {0} becomes base";

            public const string Operation11 = "Specify a rotary angle";

            /// <summary>
            /// Same argument order as Operation09: {0} is the object and {1} the reference point
            /// placed before it.
            /// </summary>
            public const string Operation12 = "Specify position to locate real pipe (for duct).  {1} of {0} becomes base";

            public const string Operation13 = "Specify position to locate real pipe.  Center of {0} becomes base";

            /// <summary>
            /// Layer name texts for sleeves in beams, walls and floors. The same three values
            /// appear again in SleeveAutoCreate, OptionAutoSleeveLayer and SleeveAutoCreateKindDlg
            /// as separate constants.
            /// </summary>
            public const string layerNameText01 = "Sleeve (beam)";

            public const string layerNameText02 = "Sleeve (wall)";

            public const string layerNameText03 = "Sleeve (floor)";

            public const string Error01 = "Pitch of hatching is not right.";
        }

        /// <summary>
        /// Texts for automatic sleeve insertion. The Operation members describe three scopes, the
        /// Message members are fragments that are joined into a result report, and the Error
        /// members are failure texts.
        /// </summary>
        public class SleeveAutoCreate
        {

            public const string PanelText01 = "Start";

            public const string Text01 = "Automatic insertion of sleeve";

            public const string Text02 = "Beam";

            public const string Text03 = "Floor";

            public const string Text04 = "Wall";

            public const string Text05 = "Sleeve (wall)";

            public const string Text06 = "Sleeve (beam)";

            public const string Text07 = "Sleeve (floor)";

            public const string Text08 = "Boxing (wall)";

            public const string Text09 = "Boxing (beam)";

            public const string Text10 = "Boxing (floor)";

            public const string Text11 = "Real pipe";

            public const string Text12 = "Actual pipe with brim";

            public const string Text13 = "Steel frame sleeve";

            public const string Text14 = "Real pipe (for duct)";

            public const string Text15 = "Sleeve";

            public const string Text16 = "List of size";

            public const string Text17 = "(Nothing)";

            public const string Text18 = "VU pipe";

            /// <summary>
            /// Three scope prompts: Operation01 for the whole drawing, Operation02 for the chosen
            /// elements and Operation03 for the current view.
            /// </summary>
            public const string Operation01 = "Click [Start] and automatically insert sleeves in whole drawing.";

            public const string Operation02 = "Choose elements of pipe, duct and architecture and click [Start]. Automaticall" +
                "y insert sleeves in chosen elements.";

            public const string Operation03 = "Click [Start] and automatically insert sleeves in current view.";

            /// <summary>
            /// Message01, Message02 and Message04 end in "\n", so appending the next fragment
            /// starts a new line. For example, Message01 + Message02 + Message03 shows the failure
            /// headline, the reason, and the help pointer on a third line.
            /// </summary>
            public const string Message01 = "Could not executed automatic insertion of sleeve.\n";

            public const string Message02 = "Position of interference where sleeve could be inserted was not found, or could" +
                " not be inserted due to limitations.\n";

            public const string Message03 = "Refer to help if you want to check about limitations.";

            public const string Message04 = "Automatic insertion of sleeve was executed.\n";

            /// <summary>
            /// Begins with the bullet "・" and ends in an open parenthesis with no closing one, so
            /// the text joined after it continues inside the parenthesis. Message07 works the same
            /// way but has no space before its parenthesis.
            /// </summary>
            public const string Message05 = "・Sleeve (";

            /// <summary>
            /// As a .NET custom numeric format string, the letters after "#,##0" are copied
            /// literally. So 1234.ToString(Message06) gives "1,234Unit" and 0 gives "0Unit". The
            /// group separator comes from the formatting culture's number settings.
            /// </summary>
            public const string Message06 = "#,##0Unit";

            public const string Message07 = "・Boxing(";

            /// <summary>
            /// Literal text that mentions EntityInfo::CategoryTypes, including the double colon;
            /// nothing is substituted into it.
            /// </summary>
            public const string Error01 = "This category is not set to EntityInfo::CategoryTypes";

            public const string Error02 = "Automatic insertion of sleeve has failed.";

            /// <summary>
            /// Error03 is a single marker character, and Error04 is a complete sentence that can
            /// follow it.
            /// </summary>
            public const string Error03 = "※";

            public const string Error04 = "Pitch of hatching is incorrect. Sleeve was made without hatching.";
        }

        /// <summary>
        /// Six labels for choosing layers: sleeves, then boxings, each for wall, beam and floor.
        /// This is the same order and the same values as SleeveAutoCreate.Text05 to Text10.
        /// </summary>
        public class OptionAutoSleeveLayer
        {

            public const string Text01 = "Layer of automatic sleeve";

            public const string Text02 = "Sleeve (wall)";

            public const string Text03 = "Sleeve (beam)";

            public const string Text04 = "Sleeve (floor)";

            public const string Text05 = "Boxing (wall)";

            public const string Text06 = "Boxing (beam)";

            public const string Text07 = "Boxing (floor)";
        }

        /// <summary>
        /// The seven ComboBoxText values are the kind choices. The nested classes each hold one
        /// title, so a caller reaches the beam boxing title as
        /// SleeveAutoCreateKindDlg.BoxBeam.Text01.
        /// </summary>
        public class SleeveAutoCreateKindDlg
        {

            public const string ComboBoxText01 = "Void";

            public const string ComboBoxText02 = "Real pipe";

            public const string ComboBoxText03 = "Actual pipe with brim";

            public const string ComboBoxText04 = "(Nothing)";

            public const string ComboBoxText05 = "Steel frame sleeve";

            public const string ComboBoxText06 = "Boxing";

            public const string ComboBoxText07 = "VU pipe";

            public class SleeveWall
            {

                public const string Text01 = "Sleeve (wall)";
            }

            public class SleeveBeam
            {

                public const string Text01 = "Sleeve (beam)";
            }

            public class SleeveFloor
            {

                public const string Text01 = "Sleeve (floor)";
            }

            public class BoxWall
            {

                public const string Text01 = "Boxing (wall)";
            }

            public class BoxBeam
            {

                public const string Text01 = "Boxing (beam)";
            }

            public class BoxFloor
            {

                public const string Text01 = "Boxing (floor)";
            }
        }

        /// <summary>
        /// Three view or source choices for the automatic sleeve panel. Their wording is close to
        /// SleeveCreate.Text10 to Text12 but not identical, and the constants are independent.
        /// </summary>
        public class SleeveAutoCreatePanel2
        {

            public const string PanelText01 = "Drawing method";

            public const string ComboBoxText01 = "Look up";

            public const string ComboBoxText02 = "Look down";

            public const string ComboBoxText03 = "Acquire from a pipe or duct";
        }

        public class BeamHTypeCreate
        {

            public const string Text01 = "Structural steel";

            public const string Text02 = "H shaped steel";
        }

        /// <summary>
        /// Texts for placing and checking beam penetration placeholders. Operation01 to Operation03
        /// cover placement over the whole drawing, the current view and the chosen beams, and
        /// Operation04 to Operation06 cover inspection over the same three scopes in the same
        /// order.
        /// </summary>
        public class BeamPenetrationAreaCreate
        {

            public const string Operation01 = "I push the button [Start] and place Beam penetration placeholder for Be" +
                "am of the whole drawing.";

            public const string Operation02 = "I push the button [Start] and place Beam penetration placeholder for Be" +
                "am of the Current view.";

            public const string Operation03 = "Please push the button [Start] after choosing Beam. Place Beam penetrat" +
                "ion placeholder in the element which I chose.";

            public const string Operation04 = "I push the button [start] and inspect a position, a distance, size of th" +
                "e sleeve for Beam of the whole plan.";

            public const string Operation05 = "I push the button [start] and inspect a position, a distance, size of th" +
                "e sleeve for the Beam of the current view.";

            public const string Operation06 = "Choose beams and sleeves. Then press the [Start] button to inspect the" +
                " position, spacing and size of the sleeve within the selected element.";

            /// <summary>
            /// Holds the same value as ConvertToBeamPenetrationArea.DefLayerName and
            /// OptionBeamPenetrationAreaSetting.Text01, but each is its own constant.
            /// </summary>
            public const string DefLayerName = "Beam penetration placeholder";

            public const string Text01 = "Placement of Beam penetration Placeholders";

            public const string Text02 = "Start";

            public const string Text03 = "Sleeve";

            public const string Text04 = "Beam Penetration";

            public const string Text05 = "Drawing method";

            public const string Text06 = "Confirmation method";

            public const string Text07 = "Confirm beam penetrations";

            /// <summary>
            /// Message01 and Message03 end in "\n", so a detail line such as Message02 or Message04
            /// appended after them starts on its own line.
            /// </summary>
            public const string Message01 = "I cannot place Beam penetration placeholder.\n";

            /// <summary>
            /// Two reasons written as two "·" bullets on one line, separated by spaces rather than
            /// a newline.
            /// </summary>
            public const string Message02 = "· Beam length is shorter than minimum length    · Beam penetration placeh" +
                "olders of external reference is setting to beam.";

            public const string Message03 = "I placed Beam penetration placeholder.\n";

            public const string Message04 = "Beam\u3000#,##0places";

            /// <summary>
            /// Begins with "\n", so appending it to a previous line puts it on a line of its own.
            /// </summary>
            public const string Message05 = "\n[Confirm beam penetrations], I can confirm the area of grounds of the arra" +
                "ngement.";

            public const string Message06 = "Target Beams are not displayed by filtering. Please confirm the filtering of" +
                " the search panel.";

            public const string Message07 = "Could not place because beam penetration placeholders of external referenc" +
                "e is setting to beam.";
        }

        public class OptionBeamPenetrationAreaSetting
        {

            public const string Text01 = "Beam penetration placeholder";

            public const string Text02 = "Addition of setting";

            public const string Text03 = "Name";

            public const string Text04 = "Delete of setting";

            public const string Text05 = "Edit";

            public const string Text06 = "Change setting";

            /// <summary>
            /// {0} sits between the corner brackets 「 」. For example, string.Format(Format01, "A")
            /// gives "Do you delete setting of 「A」?".
            /// </summary>
            public const string Format01 = "Do you delete setting of 「{0}」?";

            /// <summary>
            /// ErrorDialogTitle is a caption, and ErrorText01 to ErrorText06 are the bodies shown
            /// under it. ErrorText04 concerns the case where neither of the two designation check
            /// boxes is on.
            /// </summary>
            public const string ErrorDialogTitle = "Diameter of sleeve";

            public const string ErrorText01 = "Please input values more than 0.";

            public const string ErrorText02 = "Size has been already defined.";

            public const string ErrorText03 = "Please input the value that is bigger than 0.";

            public const string ErrorText04 = "Please turn on a check of one of [Ratio designation] and [Numerical val" +
                "ue designation].";

            public const string ErrorText05 = "Please input [Ratio].";

            public const string ErrorText06 = "Please input [largest diameter].";
        }

        /// <summary>
        /// One two-point prompt, a panel caption, and one failure message for splitting a
        /// placeholder area.
        /// </summary>
        public class DivideBeamPenetrationArea
        {

            public const string Operation01 = "I specify two points of the area to divide.";

            public const string Text01 = "Drawing method";

            public const string ErrorText01 = "Not able to divide it.";
        }

        public class ConvertToBeamPenetrationArea
        {

            public const string DefLayerName = "Beam penetration placeholder";

            public const string SettingPanelText = "Setting";

            /// <summary>
            /// The \" escapes put real double quotes around Decision (Enter) in the shown text.
            /// </summary>
            public const string Operation01 = "Specify the elements to convert to Beam penetration placeholder, \"Decis" +
                "ion (Enter)\" with right click.";

            public const string MessageBox = "There are no elements that can be converted to beam penetration placehol" +
                "der.";

            /// <summary>
            /// Takes two numbers, typically converted and total. For example,
            /// string.Format(SuccessCountMsg, 3, 5) gives "Converted elements [3/5]".
            /// </summary>
            public const string SuccessCountMsg = "Converted elements [{0}/{1}]";
        }

        /// <summary>
        /// Texts for editing floor-like outlines. Text01 to Text06 are the six mode names, and
        /// Operation01 to Operation06 are the prompts for those modes in the same order.
        /// </summary>
        public class FloorEdit
        {

            public const string Text01 = "Movement of side";

            public const string Text02 = "Add vertex";

            public const string Text03 = "Move vertex";

            public const string Text04 = "Delete vertex";

            public const string Text05 = "Division";

            public const string Text06 = "Connection";

            public const string PanelText01 = "Editing method";

            /// <summary>
            /// The tooltip order differs from the Text order: ToolTipText03 is delete and
            /// ToolTipText04 is move, while Text03 is move and Text04 is delete. Match members by
            /// meaning, not by suffix.
            /// </summary>
            public const string ToolTipText01 = "Move side.";

            public const string ToolTipText02 = "Add vertex.";

            public const string ToolTipText03 = "Delete vertex.";

            public const string ToolTipText04 = "Move vertex.";

            public const string ToolTipText05 = "Divide vertex.";

            public const string Operation01 = "Specify side to move.";

            public const string Operation02 = "Specify vertex on the side to add";

            public const string Operation03 = "Specify vertex to move";

            public const string Operation04 = "Specify vertex to delete";

            public const string Operation05 = "Specify two vertex to division.";

            public const string Operation06 = "Choose element you want to connect.";

            /// <summary>
            /// Error01 to Error03 repeat one sentence for floor, ceiling and roof. Error04 covers
            /// dividing at a point next to the first point.
            /// </summary>
            public const string Error01 = "Cannot number of vertex of floor to less than two points.";

            public const string Error02 = "Cannot number of vertex of ceiling to less than two points.";

            public const string Error03 = "Cannot number of vertex of roof to less than two points.";

            public const string Error04 = "Cannot divide at the point adjacent to first point.";
        }

        /// <summary>
        /// Texts for wall surface lines and material symbols. The DivideOperation and DivideError
        /// members are word fragments joined into longer messages, and the DivideErrorFormat
        /// members take such a fragment in {0}.
        /// </summary>
        public class TerritoryDivide
        {

            public const string Operation01 = "Specify position to make wall surface line by coordinate.  Wall surface l" +
                "ine is made as base of nearest line from position that is specified";

            public const string Operation02 = "Choose wall, column to make wall surface line.  Can make in section view " +
                "for beam,  floor";

            public const string Operation03 = "Specify position to become standard of materials symbol by coordinate";

            public const string Operation04 = "Choose wall to fill in materials symbol.";

            /// <summary>
            /// DivideOperation01 to DivideOperation08 are nouns and separators. DivideOperation07
            /// is ", ", and the space after the comma is part of the value, so joined lists read
            /// "Wall, Column".
            /// </summary>
            public const string DivideOperation01 = "Fill in materials symbol";

            public const string DivideOperation02 = "Wall";

            public const string DivideOperation03 = "Column";

            public const string DivideOperation04 = "Beam";

            public const string DivideOperation05 = "Floor";

            public const string DivideOperation06 = "Choose.";

            public const string DivideOperation07 = ", ";

            public const string DivideOperation08 = "Machine foundation";

            /// <summary>
            /// Fragments that fill the DivideErrorFormat messages. For example,
            /// string.Format(DivideErrorFormat02, DivideError01) gives "Cannot draw Wall surface
            /// line on other than plan view, section view.".
            /// </summary>
            public const string DivideError01 = "Wall surface line";

            public const string DivideError02 = "Materials symbol";

            public const string DivideError03 = "In plan view,";

            public const string DivideError04 = "Beam";

            public const string DivideError05 = "Floor";

            public const string DivideError06 = "In section view";

            public const string DivideError07 = "Do not extend to depth direction";

            public const string DivideError08 = "Wall";

            public const string DivideError09 = "and";

            public const string DivideError10 = "Column which side is not toward to front";

            /// <summary>
            /// A bullet character that can be placed before a fragment to list it.
            /// </summary>
            public const string DivideError11 = "・";

            /// <summary>
            /// DivideErrorFormat01 and DivideErrorFormat03 hold identical text with one
            /// placeholder.
            /// </summary>
            public const string DivideErrorFormat01 = "Cannot draw {0} in.";

            public const string DivideErrorFormat02 = "Cannot draw {0} on other than plan view, section view.";

            public const string DivideErrorFormat03 = "Cannot draw {0} in.";

            /// <summary>
            /// Despite its Format suffix it has no placeholder, and string.Format returns it
            /// unchanged.
            /// </summary>
            public const string DivideErrorFormat04 = "Drawing is not possible unless [Pitch] is a value greater than" +
                " 0.";
        }

        /// <summary>
        /// Texts for sloping flat elements. entityTypeText01 to entityTypeText03 (floor, ceiling,
        /// roof) fill {0} in OperationFormat01 to OperationFormat04.
        /// </summary>
        public class Tilt
        {

            public const string Text01 = "Editing method";

            public const string entityTypeText01 = "Floor";

            public const string entityTypeText02 = "Ceiling";

            public const string entityTypeText03 = "Roof";

            public const string Operation01 = "Specify base position of second point";

            /// <summary>
            /// Example: string.Format(OperationFormat01, entityTypeText03) gives "Cancel a slant of
            /// Roof by a decision".
            /// </summary>
            public const string OperationFormat01 = "Cancel a slant of {0} by a decision";

            /// <summary>
            /// OperationFormat02 to OperationFormat04 describe three ways to set the slope: two
            /// given heights, keeping the first point's height, or a given slope from the first
            /// point toward the second. Each takes one {0}.
            /// </summary>
            public const string OperationFormat02 = "Set slant of {0} to make first point and second point height that i" +
                "s specified.  Specify first point position";

            public const string OperationFormat03 = "Set a slant of {0} to make second point.  Height that is specified " +
                "without changing height of 1st point specify first point position";

            public const string OperationFormat04 = "Set a slant of {0} with the slant level that I specified in the dir" +
                "ection from the first point to the second point without changing one point" +
                " of eyelevel.  Specify the first point position";

            /// <summary>
            /// The 80-degree figure is only text here. This class enforces no limit, so the number
            /// has to be kept in step with whatever check raises it.
            /// </summary>
            public const string Error01 = "Cannot set a slant more than 80 degrees";
        }

        /// <summary>
        /// Captions, menu items and messages for editing sleeve size classifications. Text02 is the
        /// single character "+".
        /// </summary>
        public class SleeveSettingPanel
        {

            public const string Text01 = "Over, more than";

            public const string Text02 = "+";

            public const string Text03 = "Add classification";

            public const string Text04 = "Copy of classification";

            public const string Text05 = "Change of name";

            public const string Text06 = "Delete classification";

            public const string Text08 = "List of size";

            public const string Text09 = "Classification name";

            public const string Message01 = "Removes the current classification. Is it OK?";

            public const string Message02 = "Please input values more than 0";

            public const string Error01 = "Size has been already defined.";
        }

        /// <summary>
        /// Text01 to Text04 are English captions. Key01 to Key05 hold Japanese-language values
        /// instead; they are not formatted, and they are kept exactly as written.
        /// </summary>
        public class SleevePurposeSettingDialog
        {

            public const string Text01 = "Refrigerant pipe";

            public const string Text02 = "Refrigerant pipe (2 pipes type)";

            public const string Text03 = "Refrigerant pipe (3 pipes type)";

            public const string Text04 = "Setting for materials";

            public const string Key01 = "空調－配管";

            public const string Key02 = "衛生－給排水";

            public const string Key03 = "衛生－消火";

            public const string Key04 = "衛生－ガス";

            public const string Key05 = "空調－ダクト";
        }

        /// <summary>
        /// Text01, Text02 and Text04 take two arguments and Text03, Text05 and Text06 take one. For
        /// example, string.Format(Text01, "A", "B") gives "Pipe - A(B)". Passing one argument to a
        /// two-placeholder text throws a FormatException.
        /// </summary>
        public class SleeveCreatePanel
        {

            public const string Text01 = "Pipe - {0}({1})";

            public const string Text02 = "Refrigerant - {0}({1})";

            public const string Text03 = "Fireresistant two wall pipe({0})";

            public const string Text04 = "Spiral duct - {0}({1})";

            public const string Text05 = "Electric-Conduit pipe({0})";

            public const string Text06 = "Electric - Cable({0})";

            public const string Text07 = "Refrigerant";
        }

        /// <summary>
        /// Two captions for the support placement settings dialog.
        /// </summary>
        public class InsertCreateSettingDialog
        {

            public const string Text01 = "Standard support, Antiseismic support";

            public const string Text02 = "Support placement layer";
        }

        /// <summary>
        /// Prompts for placing inserts. Operation02 and Operation03 are the two endpoints of a
        /// single row, and Operation04 and Operation05 are the endpoints of the first and second
        /// rows.
        /// </summary>
        public class InsertCreate
        {

            public const string Text01 = "Reverse placement base";

            public const string PanelText = "Drawing method";

            public const string Operation01 = "Choose route place insert";

            public const string Operation02 = "Specify endpoint to place insert";

            public const string Operation03 = "Specify other endpoint to place insert along pipe, and duct, ";

            public const string Operation04 = "Specify endpoint to place insert of first row";

            public const string Operation05 = "Specify endpoint to place insert of second row.";
        }

        /// <summary>
        /// Texts for drawing and editing fire or smoke compartments. The mode names here use
        /// different suffixes from FloorEdit (Text02 is move and Text03 is add), so members with
        /// the same number do not mean the same thing across the two groups.
        /// </summary>
        public class FireCompartment
        {

            public const string Text01 = "Movement of side";

            public const string Text02 = "Move vertex";

            public const string Text03 = "Add vertex";

            public const string Text04 = "Delete vertex";

            public const string Text05 = "Division";

            public const string Text06 = "Connection";

            public const string Text07 = "Building";

            public const string Text08 = "Penetration of fire protection compartment";

            public const string Operation01 = "Specify position of movement of ruled line";

            public const string Operation02 = "Specify side to moveing";

            public const string Operation03 = "Specify position to move";

            public const string Operation04 = "Specify top to move by click or rectangular area";

            public const string Operation05 = "Specify top to delete in click or rectangular area";

            public const string Operation06 = "Specify 2 tops to divide";

            public const string Operation07 = "Specify top to divide";

            public const string Operation08 = "Choose Fire/Smoke Compartment to connect";

            /// <summary>
            /// Operation09 and Operation10 contain \" escapes, so Decision (Enter) appears in real
            /// double quotes.
            /// </summary>
            public const string Operation09 = "Specify passing position and select \"Decision (Enter)\" with right clic" +
                "k.";

            public const string Operation10 = "Specify vertex to add and select \"Decision (Enter)\" with right click.";

            public const string Operation11 = "Select the Fire/Smoke Compartment to edit.";

            public const string Operation12 = "Specify the wall on which the Fire/Smoke Compartment is to be construct" +
                "ed.";

            public const string Operation13 = "Specify the vertex of the Fire/Smoke Compartment to be drawn.";

            public const string Operation14 = "Specifies the arc wall on which to draw the Fire/Smoke Compartment.";

            /// <summary>
            /// {0} is used twice and filled with the same argument in both places.
            /// </summary>
            public const string Operation15 = "Specify two locations that {0} be both ends of the wall. The first point" +
                " specifies the position to draw {0}";

            /// <summary>
            /// Operation16 is the arc wall noun. Operation17 and Operation18 are the second and
            /// third points of the arc wall sequence.
            /// </summary>
            public const string Operation16 = "Arc wall";

            public const string Operation17 = "The second point specifies the width of the arc wall.";

            public const string Operation18 = "The third point specifies the displacement of the arc wall.";

            public const string Operation19 = "Specify the floor on which the Fire/Smoke Compartment is to be construct" +
                "ed.";

            public const string Operation21 = "You cannot create a Fire/Smoke Compartment with less than two points.";

            public const string Operation22 = "Could not create Fire/Smoke Compartment.";

            public const string Operation23 = "Press the Start button to see the fire compartment penetration for the r" +
                "oute throughout the drawing.";

            public const string Operation24 = "Press the [Start] button to check the fire protection compartment penet" +
                "ration for the route in the current view.";

            public const string Operation25 = "Select a route and press the [Start] button. Check the fire compartment" +
                " penetration within the selected element.";

            public const string Operation26 = "If the type is an arc wall, you can only change the division type and he" +
                "ight. ";

            /// <summary>
            /// Error01 to Error05 are plain messages with no placeholders.
            /// </summary>
            public const string Error01 = "Cannot delete not to be able to keep shape of Fire/Smoke Compartment.";

            public const string Error02 = "Cannot divide at point touching first point";

            public const string Error03 = "Cannot divide not to be able to keep shape of Fire/Smoke Compartment.";

            public const string Error04 = "You cannot cross or flip parts of the sides of a floor Fire/Smoke Compartme" +
                "nt.";

            public const string Error05 = "You cannot edit multiple Fire/Smoke Compartments.";

            public const string PanelText01 = "Editing method";

            public const string PanelText02 = "Division type";

            public const string PanelText03 = "Drawing method";

            public const string PanelText04 = "Height";

            public const string PanelText05 = "Architecture Information";

            public const string PanelText06 = "Start";

            /// <summary>
            /// The tooltips say "top" where Text02 to Text05 say "vertex" for the same operations.
            /// </summary>
            public const string ToolTipText01 = "Move side.";

            public const string ToolTipText02 = "Move top.";

            public const string ToolTipText03 = "Add top.";

            public const string ToolTipText04 = "Delete top.";

            public const string ToolTipText05 = "Divide top.";
        }

        /// <summary>
        /// Operation01 is a single center-based placement. Operation02 to Operation04 form a
        /// three-point sequence (reference, drawing position, length), and Operation05 and
        /// Operation06 form a two-corner rectangle.
        /// </summary>
        public class FireCompartmentPartsCreate
        {

            public const string Operation01 = "Specifies where to place the fire compartment penetration. The center is" +
                " the standard.";

            public const string Operation02 = "Specify one position as the reference for penetrating the fire protecti" +
                "on compartment and two positions at both ends. The first point specifies the" +
                " reference position.";

            public const string Operation03 = "The second point specifies the position to draw the fire protection comp" +
                "artment penetration.";

            public const string Operation04 = "The third point specifies the length of the fire protection compartment" +
                " penetration.";

            public const string Operation05 = "Specifies the vertices of the fire compartment penetration.";

            public const string Operation06 = "Specify the other vertex on the diagonal.";

            /// <summary>
            /// The two texts state different bounds: the size must be above 0, while the thickness
            /// may be 0 and only negatives are refused. Like the other messages, they enforce
            /// nothing themselves.
            /// </summary>
            public const string Error01 = "The size of the symbol cannot specify 0 or less.";

            public const string Error02 = "The thickness cannot be less than 0.";
        }

        public class FireCompartmentPartsCreatePanel
        {

            public const string PanelText01 = "Drawing method";

            public const string Text01 = "Building";

            public const string Text02 = "Treatment material for fire protection compartment penetration";
        }

        /// <summary>
        /// Message01 and Message02 explain how the unset treatment material behaves, and Message03
        /// reports a CSV read failure.
        /// </summary>
        public class OptionFireCompartmentPartsInfosPanel
        {

            public const string Text01 = "Treatment material for fire protection compartment penetration";

            public const string Text02 = "Unset";

            public const string Text03 = "Treatment material";

            public const string Text04 = "Editing of processing materials";

            public const string Text05 = "Deletion of processing material";

            public const string Text06 = "Reading of processing material";

            public const string Message01 = "Unset processing materials cannot be deleted. Please move to another pro" +
                "cessing material and then delete it.";

            public const string Message02 = "The name belonging to the specified processing material will be the unse" +
                "t processing material.";

            public const string Message03 = "Failed in the reading of the CSV file.";
        }

        public class OptionFireCompartmentPartsInfosEditDialog
        {

            public const string Text01 = "Addition of treatment material for fire protection compartment penetration";

            public const string Text02 = "Editing of processing materials that penetrate fire protection compartments";

            public const string Error01 = "Treatment material is not inputed.";

            public const string Error02 = "The same treatment material is already used.";
        }

        /// <summary>
        /// Text04 and similar "More than t1.5" captions are literal strings; "t1.5" is not
        /// formatted or parsed here.
        /// </summary>
        public class OptionFireCompartmentPenetrationSettingPanel
        {

            public const string Text01 = "Wall";

            public const string Text02 = "Floor";

            public const string Text03 = "All";

            public const string Text04 = "More than t1.5";

            public const string Text05 = "Baem";
        }

        public class OptionFireCompartmentPenetrationAddDialog
        {

            public const string Text01 = "Editing fire protection compartment penetration";

            public const string Text02 = "Wall material";

            public const string Text03 = "Floor material";

            public const string Text04 = "All";

            public const string Text05 = "Nothing";

            public const string Text06 = "More than t1.5";

            public const string Text07 = "Beam material";

            /// <summary>
            /// The two formats describe different bounds for the field named in {0}: ErrorFormat01
            /// refuses zero, while ErrorFormat02 allows zero and refuses only negatives. For
            /// example, string.Format(ErrorFormat01, "Thickness") gives "A value of 0 or less is
            /// set in Thickness.".
            /// </summary>
            public const string ErrorFormat01 = "A value of 0 or less is set in {0}.";

            public const string ErrorFormat02 = "A value less than 0 is set in {0}.";

            public const string BeamMaterial01 = "RC Beam";

            public const string BeamMaterial02 = "H steel beam";
        }

        public class FireCompartmentPartsCreateAutoDrawing
        {

            public const string PanelText01 = "Start";

            public const string PanelText02 = "Drawing method";

            public const string Text01 = "Building";

            public const string Text02 = "Penetration of fire protection compartment";

            public const string Text03 = "Penetration of fire protection compartment";

            public const string Text04 = "Automatic placement of fire protection compartment penetration";

            /// <summary>
            /// Takes the count in {0}. For example, string.Format(Text05, 7) gives "Penetration
            /// processing was performed at 7 places.". Error02 and Error03 also take one count.
            /// </summary>
            public const string Text05 = "Penetration processing was performed at {0} places.";

            /// <summary>
            /// Three scope prompts, in the same order as elsewhere: whole drawing, selected
            /// elements, current view. Operation04 is a separate prompt for choosing a room to
            /// exclude.
            /// </summary>
            public const string Operation01 = "Press the Start button to automatically place fire compartment penetra" +
                "tions throughout the drawing";

            public const string Operation02 = "Select the piping / duct / electricity route and fire protection secti" +
                "on, and click the [Start] button. Automatically place fire compartment pe" +
                "netrations within selected elements";

            public const string Operation03 = "Press the Start button to automatically place the fire compartment pen" +
                "etration in the current view";

            public const string Operation04 = "Select a room to exclude damper insertion";

            public const string Error01 = "Failed to automatically place the fire protection compartment penetration" +
                ".";

            public const string Error02 = "Could not insert {0} dampers.";

            public const string Error03 = "Failed to change material in {0} piping module.";

            public const string BeamMaterial01 = "RC Beam";

            public const string BeamMaterial02 = "H steel beam";
        }

        public class FireCompartmentExcludeRoomListDialog
        {

            /// <summary>
            /// Follows the "description|pattern" layout used by file dialog filters. The part after
            /// the bar selects files by their extension, and the description before it is what the
            /// list shows.
            /// </summary>
            public const string Text01 = "Rebro Exclusion setting file of the room to insert the damper (*.RebroExclu" +
                "deRoom)|*.RebroExcludeRoom";

            public const string Text02 = "Exclusion setting of the room to insert the damper";

            public const string Text03 = "Saving of setting";

            public const string Text04 = "Reading of setting";
        }

        /// <summary>
        /// Titles for adding and editing an entry in the damper exclusion list, plus two input
        /// errors: an empty room name and a duplicate one.
        /// </summary>
        public class FireCompartmentExcludeRoomEditDialog
        {

            public const string Text01 = "Add exclusion list for rooms to insert dampers";

            public const string Text02 = "Edit the exclusion list for the room where you want to insert the damper";

            public const string Error01 = "The room name has not been entered.";

            public const string Error02 = "The same room name is already used.";
        }

        public class OptionFireCompartmentTypePanel
        {

            public const string Text01 = "Types of fire/smoke protection compartments";

            public const string Text02 = "Add fire/smoke protection compartment types";

            public const string Text03 = "Edit fire/smoke protection compartment types";
        }

        public class OptionWallInfosPanel
        {

            public const string Text01 = "Wall material";
        }

        public class OptionWallInfosEditDialog
        {

            public const string Text01 = "Addition of wall material";

            public const string Text02 = "Editing of wall material";

            public const string Error01 = "Material is not inputed.";

            public const string Error02 = "The same material is already used.";
        }

        public class OptionFloorMaterialInfosPanel
        {

            public const string Text01 = "Floor material";
        }

        /// <summary>
        /// The Text values here read "wall material" word for word like OptionWallInfosEditDialog,
        /// but they are separate constants.
        /// </summary>
        public class OptionFloorMaterialInfosEditDialog
        {

            public const string Text01 = "Addition of wall material";

            public const string Text02 = "Editing of wall material";

            public const string Error01 = "Material is not inputed.";

            public const string Error02 = "The same material is already used.";
        }

        public class OptionFireCompartmentPartsInfosCSVLoadDialog
        {

            public const string Text01 = "CSV reading";

            /// <summary>
            /// A file dialog filter in "description|pattern" form that limits the list to files
            /// ending in .csv.
            /// </summary>
            public const string Text02 = "CSV(Comma Separated Value) (*.csv)|*.csv";

            public const string Text03 = "Reading of penetration of fire protection compartment";

            public const string Text04 = "Setting of treatment material for fire protection compartment penetration";

            public const string Text05 = "Save it into CSV";

            public const string Text06 = "Treatment material";

            public const string Text07 = "Classification";

            public const string Text08 = "Certification number";
        }

        /// <summary>
        /// Text02 to Text08 are the seven sleeve kinds. Text09 and Text10 are the two cross-section
        /// shapes, and Text11 to Text14 are the captions used with them.
        /// </summary>
        public class OptionSleeveOuterDiameterSettingsPanel
        {

            public const string Text01 = "Over, more than";

            public const string Text02 = "Void";

            public const string Text03 = "Real pipe";

            public const string Text04 = "Actual pipe with brim";

            public const string Text05 = "VU pipe";

            public const string Text06 = "Steel frame sleeve";

            public const string Text07 = "Boxing";

            public const string Text08 = "Real pipe (for duct)";

            public const string Text09 = "Circle shape";

            public const string Text10 = "Rectangle";

            public const string Text11 = "Long side";

            public const string Text12 = "Thickness";

            public const string Text13 = "Size";

            public const string Text14 = "Outer diameter";
        }

        public class OptionSleeveOuterDiameterSettingsEditDialog
        {

            public const string Text01 = "Setting of outer diameter";

            public const string Text02 = "Size";

            public const string Text03 = "Outer diameter";

            public const string Text04 = "Long side";

            public const string Text05 = "Thickness";

            public const string Text06 = "Over, more than";

            /// <summary>
            /// Error01 to Error07 cover a missing size, missing outer diameter, non-positive value,
            /// duplicate size, missing long side, missing thickness and duplicate long side.
            /// </summary>
            public const string Error01 = "Size is not set.";

            public const string Error02 = "Outer diameter is not set";

            public const string Error03 = "Please input the value that is bigger than 0.";

            public const string Error04 = "Size has been already defined.";

            public const string Error05 = "Long side is not set.";

            public const string Error06 = "Thickness is not set";

            public const string Error07 = "Long side has been already defined.";
        }

        /// <summary>
        /// Texts for filleting two members. The error texts state a beam length of 0 mm as invalid
        /// and a minimum wall width of 1 mm.
        /// </summary>
        public class Trimming
        {

            public const string Operation01 = "Select two beams, walls, and columns to fillet.";

            public const string Error01 = "Beam length cannot be 0mm.";

            public const string Error02 = "Wall width cannot be less than 1mm.";
        }

        /// <summary>
        /// Texts for splitting a member: choose it (Operation01), then give the split position
        /// (Operation02). Error01 names the positions where splitting is refused.
        /// </summary>
        public class Divide
        {

            public const string Operation01 = "Select the beam, wall, or column to divide";

            public const string Operation02 = "Specify position to divide";

            public const string Error01 = "It cannot be divide at haunches or edge cuts.";
        }

        public class ArchiBaseLineDisplayPanel
        {

            public const string PanelText01 = "Target";
        }
    }
}
