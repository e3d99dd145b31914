/*
 * Lets the user edit text entities linked to room-specification values, in one of two ways: type a
 * new value into a text box panel laid over the text, or relink the texts to another floor and
 * room. A text counts as linked when one component of its string format has a property ID that
 * starts with the "RoomSpecificationText.Value_" prefix. The rest of that ID splits into
 * classification, floor, room, title, row index, auto-unit flag and an optional manual unit.
 * OnCommandStatus and OnInitialize only enable or start the command when the number of qualifying
 * texts equals the number of selected entities. OnStart dispatches on the fourth command token.
 * Value mode shows the panel and writes back in OnEnter, while Link mode runs a modal dialog,
 * rewrites the IDs and calls OnEnter itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Web;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using Document = ValleLia.Databases.Document;
using Point = ValleLia.Math.Point;
using RoomSpecificationFloorAndRoomSettingDialog = ValleLia.Forms.RoomSpecificationFloorAndRoomSettingDialog;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.General
{
    public class RoomSpecificationTextEdit : RoomSpecificationCommon
    {
        /// <summary>
        /// Parsed from the fourth command token: Value edits the linked value itself, Link changes
        /// which floor and room the selected texts point at.
        /// </summary>
        private enum EditType
        {
            Value,
            Link,
        }

        /// <summary>
        /// After this prefix the property ID holds fields separated by U+001F, read as
        /// classification, floor, room, title, row index and auto-unit flag, plus a manual unit in
        /// a seventh field; IDs with fewer than six fields are skipped everywhere.
        /// </summary>
        private const string roomSpecificationTextLinkPrefix = "RoomSpecificationText.Value_";
        private EditType editType;
        private SelectEntity selectEntity = null;
        private TextBoxPanel textBoxPanel;
        private bool noEvent;

        public RoomSpecificationTextEdit()
        {
        }

        /// <summary>
        /// Hidden unless at least one selected text qualifies for the requested mode, and enabled
        /// only when every selected entity qualifies; for example 3 selected entities with 2
        /// qualifying texts leave the command shown but disabled.
        /// </summary>
        public static void OnCommandStatus(string[] cmd,
                                           string[] args,
                                           Database database,
                                           SelectEntity selectEntity,
                                           CommandStatus status)
        {
            status.Enabled = false;
            status.Hide = true;

            // A command shorter than four tokens, or a mode other than Value or Link, leaves count
            // at 0, so the command stays hidden and disabled.
            if (cmd.Length >= 4)
            {
                var type = cmd[3];

                int count = 0;
                if (type == "Value")
                {
                    count = GetRoomSpecificationEditableTextCount(selectEntity, database, database.RoomSpecificationSettings, database.CustomPropertySettings);
                }
                else if(type == "Link")
                {
                    count = GetRoomSpecificationTextCount(selectEntity);
                }
                if (count > 0)
                {
                    status.Hide = false;
                    status.Enabled = (count == selectEntity.Count);
                }
            }
        }

        /// <summary>
        /// Repeats the all-must-qualify check from OnCommandStatus, this time against the open
        /// document's settings, and refuses to start when there are fewer than four tokens, an
        /// empty selection or any non-qualifying entity.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length < 4)
            {
                return false;
            }
            ObjectStart = (selectEntity.Count > 0);
            if (!ObjectStart)
            {
                return false;
            }
            EnterByObjectStart = false;
            NotFocusToDrawingPanel = true;

            this.editType = StringConvert.ToEnum<EditType>(cmd[3]);
            this.selectEntity = selectEntity;

            int count = 0;
            if (this.editType == EditType.Value)
            {
                count = GetRoomSpecificationEditableTextCount(selectEntity, Database, ((Document)Document).RoomSpecificationSettings, CustomPropertySettings);
            }
            else if (this.editType == EditType.Link)
            {
                count = GetRoomSpecificationTextCount(selectEntity);
            }
            // A mismatch means at least one selected entity is not a qualifying text for this
            // mode.
            if (selectEntity.Count != count)
            {
                return false;
            }

            this.noEvent = true;
            // The panel is created in both modes, but only Value mode shows it and only OnEnd in
            // Value mode disposes it.
            this.textBoxPanel = new TextBoxPanel();
            this.textBoxPanel.EditMode = true;
            this.noEvent = false;

            return true;
        }

        public override void OnStart()
        {
            switch (this.editType)
            {
                case EditType.Value:
                    EditTypeValue();
                    break;

                case EditType.Link:
                    EditTypeLink();
                    break;
            }
        }

        /// <summary>
        /// Detaches the panel before disposing it and nulls the field, so later calls to
        /// RemoveTextBoxPanel and ShowTextBoxPanel see no panel.
        /// </summary>
        public override void OnEnd()
        {
            if (this.editType == EditType.Value)
            {
                RemoveTextBoxPanel();
                this.textBoxPanel?.Dispose();
                this.textBoxPanel = null;
            }
        }

        /// <summary>
        /// In Value mode the typed text is written back before the panel goes away, because
        /// UpdateValue reads it from the panel. Link mode has already rewritten the formats in
        /// EditTypeLink. Clearing the selection and flushing pending entity updates commit the
        /// edits before the command ends.
        /// </summary>
        public override void OnEnter()
        {
            if (this.editType == EditType.Value)
            {
                UpdateValue();
                RemoveTextBoxPanel();
            }

            this.selectEntity.Clear();
            FlushUpdateEntities();

            CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Leaves without writing anything and asks for the selection to be restored when the
        /// command ends.
        /// </summary>
        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// A layout change while the panel is shown commits the typed value as if Enter were
        /// pressed, since the panel was placed for the previous layout.
        /// </summary>
        public override void OnCurrentLayoutChanged()
        {
            if (this.textBoxPanel != null &&
                this.textBoxPanel.Visible &&
                this.textBoxPanel.Parent != null)
            {
                OnEnter();
            }
        }

        /// <summary>
        /// Returns the first component whose property ID carries the link prefix, or null; any
        /// later linked components in the same format are ignored by every caller.
        /// </summary>
        private static StringConvert.FormatComponent GetRoomSpecificationTextLinkFormatComponent(string stringFormat)
        {
            var formats = StringConvert.DivStringFormat(stringFormat);
            foreach (var format in formats)
            {
                if (format.PropertyID != null &&
                    format.PropertyID.StartsWith(roomSpecificationTextLinkPrefix))
                {
                    return format;
                }
            }

            return null;
        }

        /// <summary>
        /// Strips the prefix and splits on U+001F. Blank fields are kept, so an empty floor still
        /// leaves room at index 2.
        /// </summary>
        private static string[] SplitRoomSpecificationTextLinkPropertyId(string roomSpecificationTextLinkPropertyId)
        {
            // Blank fields are kept, so an empty floor or room leaves the later indices in place.
            return roomSpecificationTextLinkPropertyId.Substring(roomSpecificationTextLinkPrefix.Length).Split(new string[]{"\u001F"}, StringSplitOptions.None);
        }

        /// <summary>
        /// Link mode's qualifying test only needs a link component in the format; the fields inside
        /// it are not checked here.
        /// </summary>
        private static int GetRoomSpecificationTextCount(SelectEntity selectEntity)
        {
            var texts = selectEntity.GetEntities().OfType<Text>();

            int count = 0;
            foreach (var text in texts)
            {
                if (string.IsNullOrEmpty(text.StringFormat))
                {
                    continue;
                }

                var roomSpecificationTextLinkFormat = GetRoomSpecificationTextLinkFormatComponent(text.StringFormat);
                if (roomSpecificationTextLinkFormat != null)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Value mode is stricter than Link mode. The ID needs at least six fields, the
        /// classification must exist in the settings, and the floor and room pair must be listed
        /// for that classification. The title must name an item that is either a room text item or
        /// a custom property item whose text custom property applies to "General.Zone.Room".
        /// Returns 0 when the settings or the room specification entity are missing.
        /// </summary>
        private static int GetRoomSpecificationEditableTextCount(SelectEntity selectEntity,
                                                                 Database database,
                                                                 RoomSpecificationSettings roomSpecificationSettings,
                                                                 CustomPropertySettings customPropertySettings)
        {
            if (roomSpecificationSettings == null)
            {
                return 0;
            }

            // The room specification entity is looked up by type in the database.
            var roomSpecification = database.FindEntity(typeof(RoomSpecification)) as RoomSpecification;
            if (roomSpecification == null)
            {
                return 0;
            }

            int count = 0;

            var texts = selectEntity.GetEntities().OfType<Text>();
            foreach (var text in texts)
            {
                if (string.IsNullOrEmpty(text.StringFormat))
                {
                    continue;
                }

                var roomSpecificationTextLinkFormat = GetRoomSpecificationTextLinkFormatComponent(text.StringFormat);
                if (roomSpecificationTextLinkFormat == null)
                {
                    continue;
                }

                var ids = SplitRoomSpecificationTextLinkPropertyId(roomSpecificationTextLinkFormat.PropertyID);
                if (ids.Length < 6)
                {
                    continue;
                }

                var classification = ids[0];
                var classificationIndex = roomSpecificationSettings.IndexOf(classification);
                if (classificationIndex < 0)
                {
                    continue;
                }

                var floorAndRooms = roomSpecification.GetFloorAndRoomKeyList(classificationIndex);
                // A null key list or a floor and room pair not in it means the link points at a
                // room that no longer exists, so the text is not counted.
                if (floorAndRooms != null && floorAndRooms.Contains(new FloorAndRoomKeyPair(ids[1], ids[2])))
                {
                    var setting = roomSpecificationSettings.GetSetting(ids[0]);
                    if (setting == null)
                    {
                        continue;
                    }
                    var item = setting.GetItem(ids[3]);
                    if (item == null)
                    {
                        continue;
                    }

                    // IsInstanceOfType also accepts subclasses of these item types.
                    if (typeof(RoomSpecificationRoomTextItem).IsInstanceOfType(item))
                    {
                        count++;
                    }
                    else if (typeof(RoomSpecificationRoomCustomPropertyItem).IsInstanceOfType(item) && customPropertySettings != null)
                    {
                        var categoryName = CustomPropertySetting.ToCategoryName(item.Value);
                        var propertyName = CustomPropertySetting.ToPropertyName(item.Value);
                        var customPropertySetting = customPropertySettings.Find(categoryName, propertyName) as CustomTextPropertySetting;
                        if (customPropertySetting != null && customPropertySetting.ContainsEntityType("General.Zone.Room"))
                        {
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Loads the current value of the target text's linked cell into the panel and shows the
        /// panel over that text; a value lookup that returns null shows as an empty box.
        /// </summary>
        private void EditTypeValue()
        {
            var roomSpecificationTextEntity = GetTargetTextEntity();
            if (roomSpecificationTextEntity != null)
            {
                var roomSpecificationTextLinkFormat = GetRoomSpecificationTextLinkFormatComponent(roomSpecificationTextEntity.StringFormat);
                if (roomSpecificationTextLinkFormat == null)
                {
                    return;
                }
                var ids = SplitRoomSpecificationTextLinkPropertyId(roomSpecificationTextLinkFormat.PropertyID);
                if (ids.Length < 6)
                {
                    return;
                }

                var roomSpecificationValueKey = new RoomSpecificationValueKey();
                roomSpecificationValueKey.Classification = ids[0];
                roomSpecificationValueKey.Floor = ids[1];
                roomSpecificationValueKey.Room = ids[2];
                roomSpecificationValueKey.Title = ids[3];
                roomSpecificationValueKey.RowIndex = StringConvert.ToInt32(ids[4]);
                var isAuto = StringConvert.ToBoolean(ids[5]);
                roomSpecificationValueKey.AutoUnit = isAuto;
                // The manual unit is taken only when the auto flag is false and exactly seven
                // fields are present.
                if (isAuto == false && ids.Length == 7)
                {
                    roomSpecificationValueKey.ManualUnit = ids[6];
                }

                var value = GetRoomSpecificationEntity().GetRoomSpecificationValue(roomSpecificationValueKey);
                if (value == null)
                {
                    value = "";
                }

                this.textBoxPanel.SetTextBoxTextNoEvent(value);

                OperationMessage = "部屋諸元の値を編集します";

                // Anchors the panel at the selected entry for the target text, falling back to the
                // last selected entry.
                var ent = this.selectEntity.Items.FirstOrDefault(x => x.Entity?.ID == roomSpecificationTextEntity.ID);

                ShowTextBoxPanel(ent ?? this.selectEntity[this.selectEntity.Count - 1]);
            }
        }

        /// <summary>
        /// Builds the floor and room choice for the dialog. The candidates are the union of the
        /// floor and room pairs of every classification the selected texts reference, deduplicated
        /// in first-seen order. The preselected rows are the positions of the pairs the texts
        /// currently link to. For example, links to (1F,A) and (2F,B) with candidates
        /// [(1F,A),(1F,B),(2F,B)] give selected indexes [0,2]. Cancel ends the command unchanged,
        /// and OK rewrites the links and commits them through OnEnter.
        /// </summary>
        private void EditTypeLink()
        {
            var roomSpecification = GetRoomSpecificationEntity();

            var floorAndRoomKeys = new List<FloorAndRoomKeyPair>();
            var linkFloorAndRoomKeys = new List<FloorAndRoomKeyPair>();
            var texts = selectEntity.GetEntities().OfType<Text>();
            foreach (var text in texts)
            {
                var roomSpecificationTextLinkFormat = GetRoomSpecificationTextLinkFormatComponent(text.StringFormat);
                if (roomSpecificationTextLinkFormat == null)
                {
                    continue;
                }
                var ids = SplitRoomSpecificationTextLinkPropertyId(roomSpecificationTextLinkFormat.PropertyID);
                if (ids.Length < 6)
                {
                    continue;
                }

                var classificationName = ids[0];
                var classificationIndex = ((Document)Document).RoomSpecificationSettings.IndexOf(classificationName);
                if (classificationIndex < 0)
                {
                    continue;
                }

                foreach (var floorAndRoomKey in roomSpecification.GetFloorAndRoomKeyList(classificationIndex))
                {
                    if (!floorAndRoomKeys.Contains(floorAndRoomKey))
                    {
                        floorAndRoomKeys.Add(floorAndRoomKey);
                    }
                }

                var linkFloorAndRoomKey = new FloorAndRoomKeyPair(ids[1], ids[2]);
                if (!linkFloorAndRoomKeys.Contains(linkFloorAndRoomKey))
                {
                    linkFloorAndRoomKeys.Add(linkFloorAndRoomKey);
                }
            }

            var selectedIndexes = new List<int>();
            foreach (var linkFloorAndRoomKey in linkFloorAndRoomKeys)
            {
                // A link to a pair that is no longer among the candidates simply gets no
                // preselected row.
                var linkIndex = floorAndRoomKeys.IndexOf(linkFloorAndRoomKey);
                if (linkIndex != -1)
                {
                    if (!selectedIndexes.Contains(linkIndex))
                    {
                        selectedIndexes.Add(linkIndex);
                    }
                }
            }

            var floors = CreateFloorList(floorAndRoomKeys);
            var rooms = CreateRoomListWithExternal(floorAndRoomKeys);

            var roomSpecificationFloorAndRoomDialog = new RoomSpecificationFloorAndRoomSettingDialog(null, floors.ToArray(), rooms.ToArray(), floorAndRoomKeys.ToArray(), RoomSpecificationFloorAndRoomSettingDialog.Mode.Edit);
            roomSpecificationFloorAndRoomDialog.SelectedIndexes = selectedIndexes.ToArray();
            if (ModalDialog.Show(roomSpecificationFloorAndRoomDialog) != System.Windows.Forms.DialogResult.OK)
            {
                CommandEnd();
            }
            else
            {
                UpdateLink(roomSpecificationFloorAndRoomDialog.Floor, roomSpecificationFloorAndRoomDialog.Room);
                OnEnter();
            }
        }

        /// <summary>
        /// The typed text must split into exactly one format component, otherwise nothing is
        /// written. That one value is then written for every selected linked text, so texts linked
        /// to different rooms all receive it.
        /// </summary>
        private void UpdateValue()
        {
            var formats = StringConvert.DivStringFormat(this.textBoxPanel.TextBoxText);
            if (formats.Count != 1)
            {
                return;
            }

            var texts = selectEntity.GetEntities().OfType<Text>();

            foreach (var text in texts)
            {
                var roomSpecificationTextLinkFormat = GetRoomSpecificationTextLinkFormatComponent(text.StringFormat);
                if (roomSpecificationTextLinkFormat == null)
                {
                    continue;
                }
                var ids = SplitRoomSpecificationTextLinkPropertyId(roomSpecificationTextLinkFormat.PropertyID);
                if (ids.Length < 6)
                {
                    continue;
                }

                var name = ids[0];
                var setting = ((Document)Document).RoomSpecificationSettings.GetSetting(name);
                if (setting == null)
                {
                    continue;
                }
                var item = setting.GetItem(ids[3]);
                if (item == null)
                {
                    continue;
                }

                // An item with an empty Value stores into the document's own room specification
                // property, keyed by "RoomSpecification_" plus the same fields. Otherwise the
                // item's Value names a custom property, which is set on the linked floor and room.
                if (string.IsNullOrEmpty(item.Value))
                {
                    var propertyID = "RoomSpecification_" + string.Join("\u001F", ids);
                    var value = formats[0].Value;
                    ((Document)Document).SetRoomSpecificationProperty(propertyID, value);
                }
                else
                {
                    var value = formats[0].Value;
                    var room = ids[2];
                    var floor = ids[1];
                    SetRoomSpecificationCustomProperty(new FloorAndRoomKeyPair(floor, room), item.Value, value);
                }
            }
        }

        /// <summary>
        /// Replaces the floor and/or room fields in the linked component of each selected text and
        /// reassembles the string format. An empty new name keeps the existing field, so relinking
        /// only the room of fields (Cls,1F,A,...) to B gives (Cls,1F,B,...).
        /// </summary>
        private void UpdateLink(string newFloorName, string newRoomName)
        {
            var texts = selectEntity.GetEntities().OfType<Text>();
            foreach (var text in texts)
            {
                var formats = StringConvert.DivStringFormat(text.StringFormat);
                foreach (var format in formats)
                {
                    if (format.PropertyID == null ||
                        !format.PropertyID.StartsWith(roomSpecificationTextLinkPrefix))
                    {
                        continue;
                    }

                    var ids = SplitRoomSpecificationTextLinkPropertyId(format.PropertyID);
                    if (ids.Length < 6)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(newFloorName))
                    {
                        ids[1] = newFloorName;
                    }
                    if (!string.IsNullOrEmpty(newRoomName))
                    {
                        ids[2] = newRoomName;
                    }
                    format.PropertyID = roomSpecificationTextLinkPrefix + string.Join("\u001F", ids);
                    // Only the first linked component of each text is rewritten, matching the
                    // component the other methods read.
                    break;
                }

                text.StringFormat = StringConvert.JoinStringFormat(formats);
            }
        }

        /// <summary>
        /// Prefers the text under the selection tracker, otherwise the last selected entity, which
        /// gives null when that entity is not a Text.
        /// </summary>
        private Text GetTargetTextEntity()
        {
            if (selectEntity.Count > 0 && selectEntity.TrackerParam != null)
            {
                var ent = selectEntity.TrackerParam.Entity as Text;
                if (ent != null)
                {
                    return ent;
                }
            }
            return selectEntity[selectEntity.Count - 1].Entity as Text;
        }

        /// <summary>
        /// Places the panel on screen so that it covers the text. The anchor is the text's base
        /// point plus its offset. For plane texts the offset is first turned into the viewport's
        /// plane. The viewport, when present, then maps the anchor to paper space.
        /// </summary>
        private void ShowTextBoxPanel(SelectedEntity ent)
        {
            if (this.textBoxPanel == null)
            {
                return;
            }
            RemoveTextBoxPanel();

            var text = ent.Entity as Text;
            if (text != null)
            {
                var vp = ent.Viewport;
                var p = new Point();
                if (vp != null && text.TextType == Primitives.Text.DrawingType.Plane)
                {
                    var v = vp.Vector;
                    var m = Matrix.FromPlane(vp.Normal, v);
                    var offset = text.Offset * m;
                    p = text.BasePoint + offset;
                }
                else
                {
                    var offset = text.Offset;
                    p = text.BasePoint + offset;
                }
                if (vp != null)
                {
                    p = vp.PointToPaper(p);
                }

                var drawingPanel = ent.DrawingPanel;
                // Falls back to the current drawing panel when the entity's own panel is missing
                // or hidden, since screen mapping needs a visible panel.
                if (drawingPanel == null || !drawingPanel.Visible)
                {
                    drawingPanel = CurrentDrawingPanel;
                }
                // Components that reference another entity whose property text is empty are shown
                // as "{property name}", so the box does not show a blank field.
                var textFormats = StringConvert.DivStringFormat(this.textBoxPanel.TextBoxText);
                for (int i = 0; i < textFormats.Count; ++i)
                {
                    if (!string.IsNullOrEmpty(textFormats[i].EntityID))
                    {
                        var referenceEntity = FindEntity(StringConvert.ToUInt32(textFormats[i].EntityID));
                        if (referenceEntity != null)
                        {
                            var propertyInfo = Application.PropertyInfos[textFormats[i].PropertyID];

                            var text2 = referenceEntity.GetPropertyText(propertyInfo, textFormats[i].ParameterType);
                            if (string.IsNullOrEmpty(text2))
                            {
                                const string close = "}";
                                const string open = "{";
                                textFormats[i].Value = open + propertyInfo.Name + close;
                            }
                        }
                    }
                }
                this.textBoxPanel.SetTextBoxTextNoEvent(StringConvert.JoinStringFormat(textFormats));
                this.textBoxPanel.ResizeFromText();

                var logicalPoint = (System.Drawing.PointF)p;
                var pt = drawingPanel.PointToWindow(logicalPoint);
                var loc = drawingPanel.PointToScreen(pt);

                // Shifts the panel's top-left corner so the panel point named by the text's
                // alignment sits on the anchor; for example Center with a 200 by 20 panel moves it
                // 100 left and 10 up, and LeftTop needs no shift.
                switch (text.BaseAlignment)
                {
                    case Drawing.Text.Alignment.LeftBottom:
                        {
                            loc.Offset(0, -this.textBoxPanel.Height);
                        }
                        break;
                    case Drawing.Text.Alignment.Bottom:
                        {
                            loc.Offset(-this.textBoxPanel.Width / 2, -this.textBoxPanel.Height);
                        }
                        break;
                    case Drawing.Text.Alignment.RightBottom:
                        {
                            loc.Offset(-this.textBoxPanel.Width, -this.textBoxPanel.Height);
                        }
                        break;
                    case Drawing.Text.Alignment.Left:
                        {
                            loc.Offset(0, -this.textBoxPanel.Height / 2);
                        }
                        break;
                    case Drawing.Text.Alignment.Center:
                        {
                            loc.Offset(-this.textBoxPanel.Width / 2, -this.textBoxPanel.Height / 2);
                        }
                        break;
                    case Drawing.Text.Alignment.Right:
                        {
                            loc.Offset(-this.textBoxPanel.Width, -this.textBoxPanel.Height / 2);
                        }
                        break;
                    case Drawing.Text.Alignment.LeftTop:
                        break;
                    case Drawing.Text.Alignment.Top:
                        {
                            loc.Offset(-this.textBoxPanel.Width / 2, 0);
                        }
                        break;
                    case Drawing.Text.Alignment.RightTop:
                        {
                            loc.Offset(-this.textBoxPanel.Width, 0);
                        }
                        break;
                }
                // 配置
                var pt1 = drawingPanel.Parent.PointToClient(loc);
                // The screen location is converted into the drawing panel's parent coordinates,
                // because the panel is added to that parent, not to the drawing panel.
                this.textBoxPanel.Location = pt1;

                drawingPanel.Parent.Controls.Add(this.textBoxPanel);
                // Child index 0 brings the panel in front of its sibling controls, including the
                // drawing panel.
                drawingPanel.Parent.Controls.SetChildIndex(this.textBoxPanel, 0);

                this.textBoxPanel.ResizeFromText();

                this.textBoxPanel.SetFocus();
                var selectionStart = this.textBoxPanel.EditSelectionStart;
                this.textBoxPanel.SetSelectoinNoEvent(0);
                this.textBoxPanel.SetSelectoinNoEvent(selectionStart);

                // Single-line text is fully selected, so typing replaces the old value; multi-line
                // text keeps the caret where it was.
                if (!string.IsNullOrEmpty(this.textBoxPanel.TextBoxText))
                {
                    const string LF = "\n";
                    if (this.textBoxPanel.TextBoxText.Contains(LF) == false)
                    {
                        this.textBoxPanel.EditSelectAll();
                        this.textBoxPanel.SetFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Detaching the panel hides it but keeps the instance for reuse; focus goes back to the
        /// current drawing panel so keyboard input returns to the drawing.
        /// </summary>
        private void RemoveTextBoxPanel()
        {
            if (this.textBoxPanel != null)
            {
                this.textBoxPanel.Parent = null;
                if (CurrentDrawingPanel != null)
                {
                    CurrentDrawingPanel.Focus();
                }
            }
        }
    }
}
