/*
 * Converts the lines in the current selection between general lines and interim lines, depending
 * on the sub-command name given at start. OnInitialize needs a non-empty selection, reads the mode
 * from cmd[3] and adds a layer panel. OnStart then applies the layer initial setting and, if the
 * layer and floor check passes, replaces each matching entity with a new one of the other kind on
 * the chosen layer. After that it ends the command without asking for further input. The entities
 * created and deleted in the loop are then flushed together.
 */
using System;
using static System.Windows.Forms.DialogResult;
using DialogResult = System.Windows.Forms.DialogResult;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using Line = ValleLia.Entities.General.Line;

namespace ValleLia.Commands.General
{
    public class ChangeLine : Command
    {
        /// <summary>
        /// Kept from OnInitialize so that the conversion methods called from OnStart can walk it;
        /// entries are only read here, never removed.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// True when cmd[3] is "ToInterimLine"; it picks both the layer key and the conversion
        /// method that OnStart runs.
        /// </summary>
        private bool interimLineMode;

        /// <summary>
        /// Each key is passed to AddLayerPanel in OnInitialize and to SetLayerInitial in OnStart,
        /// so both calls for one mode must keep using the same constant.
        /// </summary>
        private const string ToLineLayerInitialKey = @"図形\汎用線に変換\";
        private const string ToInterimLineLayerInitialKey = @"図形\仮線に変換\";

        public ChangeLine()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether anything was already selected; with an empty selection
            // the command declines to start, and OnStart later uses the same flag to end itself.
            ObjectStart = selectEntity.Count > 0;
            if (ObjectStart == false)
            {
                return false;
            }

            this.selectEntity = selectEntity;
            // The sub-command name sits in cmd[3]; fewer than four elements or any other name
            // leaves the command uninitialized (returns false).
            if (cmd.Length > 3)
            {
                switch (cmd[3])
                {
                    case "ToLine":
                        interimLineMode = false;
                        AddLayerPanel(LayerPanelValueType.GeneralLayerIDOnly, layerKey: ToLineLayerInitialKey);
                        return true;
                    case "ToInterimLine":
                        interimLineMode = true;
                        AddLayerPanel(LayerPanelValueType.GeneralLayerIDOnly, layerKey: ToInterimLineLayerInitialKey);
                        return true;
                }
            }

            return false;
        }

        public override void OnStart()
        {
            if (interimLineMode)
            {
                SetLayerInitial(ToInterimLineLayerInitialKey);
                // The conversion runs only when the layer and floor check returns 0; any other
                // result skips both the conversion and the flush, but the command still ends
                // below.
                if (CheckLayerIDAndFloor(null) == 0)
                {
                    ChangeEntityToInterimLine();
                    // Called once after the whole loop, not for each entity.
                    FlushUpdateEntities();
                }
            }
            else
            {
                SetLayerInitial(ToLineLayerInitialKey);
                if (CheckLayerIDAndFloor(null) == 0)
                {
                    ChangeEntityToGeneralLine();
                    FlushUpdateEntities();
                }
            }

            // The command ends right away because it works on an existing selection; the dummy
            // selection is cleared before CommandEnd.
            if (ObjectStart)
            {
                ClearDummySelectEntity();
                CommandEnd();
            }
        }

        private void ChangeEntityToGeneralLine()
        {
            if (0 < selectEntity.Count)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // Only InterimLine entries are converted; entities of any other type in the
                    // selection are left as they are.
                    if (selectEntity[i].Entity is InterimLine)
                    {
                        InterimLine entity = (InterimLine)selectEntity[i].Entity;

                        // A Style of 0 becomes an Xline that keeps the start point, direction
                        // vector and IsBoth; any other style becomes a Line from StartPoint to
                        // EndPoint.
                        if (entity.Style == 0)
                        {
                            Xline newObj = CreateEntity(typeof(Xline)) as Xline;
                            newObj.CopyCommonMember(entity);
                            // The new entity goes on the layer chosen in the panel, and its pen
                            // color, width, pattern and CG color are reset to 0 instead of being
                            // copied from the source.
                            newObj.LayerID = GetLayerID();
                            newObj.PenColor = 0;
                            newObj.PenWidth = 0;
                            newObj.PenPattern = 0;
                            newObj.CGColor = 0;
                            newObj.StartPoint = entity.StartPoint;
                            newObj.Vector = entity.Vector;
                            newObj.IsBoth = entity.IsBoth;
                        }
                        else
                        {
                            Line newObj = CreateEntity(typeof(Line)) as Line;
                            newObj.CopyCommonMember(entity);
                            newObj.LayerID = GetLayerID();
                            newObj.PenColor = 0;
                            newObj.PenWidth = 0;
                            newObj.PenPattern = 0;
                            newObj.CGColor = 0;
                            newObj.StartPoint = entity.StartPoint;
                            newObj.EndPoint = entity.EndPoint;
                        }

                        // The source is deleted only after all its values have been copied into
                        // the new entity.
                        entity.Delete();
                    }
                }
            }
        }

        private void ChangeEntityToInterimLine()
        {
            if (0 < selectEntity.Count)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // Line maps to style ThroughPoints with both end points, and Xline maps to
                    // style Xline with start point, vector and IsBoth, mirroring
                    // ChangeEntityToGeneralLine; entities of other types are skipped.
                    if (selectEntity[i].Entity is Line)
                    {
                        Line entity = (Line)selectEntity[i].Entity;

                        InterimLine newObj = CreateEntity(typeof(InterimLine)) as InterimLine;
                        newObj.CopyCommonMember(entity);
                        newObj.LayerID = GetLayerID();
                        newObj.PenColor = 0;
                        newObj.PenWidth = 0;
                        newObj.PenPattern = 0;
                        newObj.Style = InterimLine.StyleFlags.ThroughPoints;
                        newObj.StartPoint = entity.StartPoint;
                        newObj.EndPoint = entity.EndPoint;

                        entity.Delete();
                    }

                    if (selectEntity[i].Entity is Xline)
                    {
                        Xline entity = (Xline)selectEntity[i].Entity;

                        InterimLine newObj = CreateEntity(typeof(InterimLine)) as InterimLine;
                        newObj.CopyCommonMember(entity);
                        newObj.LayerID = GetLayerID();
                        newObj.PenColor = 0;
                        newObj.PenWidth = 0;
                        newObj.PenPattern = 0;
                        newObj.Style = InterimLine.StyleFlags.Xline;
                        newObj.StartPoint = entity.StartPoint;
                        newObj.Vector = entity.Vector;
                        newObj.IsBoth = entity.IsBoth;

                        entity.Delete();
                    }
                }
            }
        }
    }
}
