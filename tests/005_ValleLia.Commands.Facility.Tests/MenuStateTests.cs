using System;
using System.IO;
using Castle.DynamicProxy;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>The drawing's window as a selection reaches it: its window-level members do nothing.</summary>
    internal sealed class IdleDocument : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            if (!invocation.Method.IsAbstract)
            {
                invocation.Proceed();
                return;
            }
            Type type = invocation.Method.ReturnType;
            if (type.IsValueType && type != typeof(void))
                invocation.ReturnValue = Activator.CreateInstance(type);
        }

        public static ValleLia.Databases.Document Create()
        {
            return (ValleLia.Databases.Document)new ProxyGenerator().CreateClassProxy(typeof(ValleLia.Databases.Document), new IdleDocument());
        }
    }

    /// <summary>The drawing's own selecting command, which the picks of a selection belong to.</summary>
    public class Picker : Command
    {
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>A selection of the drawing shown in the document, holding the given entities.</summary>
        internal static SelectEntity Select(Database database, ValleLia.Databases.Document document, params DbEntity[] selected)
        {
            SelectEntity selection = new SelectEntity();
            Picker picker = new Picker();
            Assert.True(picker.Initialize("Cmd.Tests.Picker".Split('.'), new string[0], document, database, selection));
            picker.SelectItem = selection;
            foreach (DbEntity entity in selected)
                selection.Add(entity);
            return selection;
        }
    }

    /// <summary>
    /// Which selections the facility commands take, as the menu asks them through
    /// Command.OnCommandStatus with the drawing and the selection.
    /// </summary>
    public class MenuStateTests
    {
        private static Database NewDatabase()
        {
            // The entity kinds (duct, pipe, electric) come from the entity list's category keys.
            string file = Path.Combine(Path.GetTempPath(), "ValleLia.Commands.Facility.Tests.EntityInfos.xml");
            File.WriteAllText(file,
                "<EntityInfos>" +
                "<Category Name=\"図形\"><EntityInfo ID=\"General.Line.Line\" Name=\"Line\" /></Category>" +
                "<Category Name=\"ダクト\"><EntityInfo ID=\"Facility.Duct.Duct\" Name=\"Duct\" />" +
                "<EntityInfo ID=\"Facility.DuctJoint.S-Curve\" Name=\"S-Curve\" /></Category>" +
                "<Category Name=\"配管\"><EntityInfo ID=\"Facility.Pipe.Pipe\" Name=\"Pipe\" /></Category>" +
                "<Category Name=\"電気\"><EntityInfo ID=\"Facility.Pipe.ElPipe\" Name=\"ElPipe\" />" +
                "<EntityInfo ID=\"Facility.Pipe.ElCablePipe\" Name=\"ElCablePipe\" /></Category>" +
                "</EntityInfos>");
            ValleLia.Application.EntityInfos.Load(file);
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            return database;
        }

        private static T Part<T>(Database database, string entityType) where T : FacilityEntity
        {
            T part = (T)database.CreateEntity(typeof(T));
            part.EntityTypeName = entityType;
            return part;
        }

        private static bool Enabled(Database database, string id, params DbEntity[] selected)
        {
            SelectEntity selection = Picker.Select(database, IdleDocument.Create(), selected);
            CommandStatus status = new CommandStatus();
            Assert.True(Command.OnCommandStatus(id.Split('.'), new string[0], database, selection, status), id + " has no menu state");
            Assert.True(status.Exists, id + " is not in the menu");
            // The picks are let go, as a new selection in the drawing starts with none.
            selection.Clear();
            return status.Enabled;
        }

        /// <summary>
        /// A size change takes ducts and pipes, and electric routes other than cable conduits; a
        /// selection with none of them leaves it off, and with nothing selected it asks for a route.
        /// </summary>
        [Fact]
        public void SizeChangeTakesRoutesButNotCableConduitsOrOtherEntities()
        {
            Database database = NewDatabase();
            const string id = "Cmd.Facility.SizeChange";
            DbEntity line = database.CreateEntity(typeof(ValleLia.Entities.General.Line));
            Duct duct = Part<Duct>(database, "Facility.Duct.Duct");
            Pipe pipe = Part<Pipe>(database, "Facility.Pipe.Pipe");
            Pipe conduit = Part<Pipe>(database, "Facility.Pipe.ElCablePipe");
            Pipe electric = Part<Pipe>(database, "Facility.Pipe.ElPipe");

            Assert.True(Enabled(database, id));
            Assert.False(Enabled(database, id, line));
            Assert.True(Enabled(database, id, line, duct));
            Assert.True(Enabled(database, id, pipe));
            Assert.True(Enabled(database, id, electric));
            Assert.False(Enabled(database, id, conduit));
            Assert.False(Enabled(database, id, line, conduit));
        }

        /// <summary>
        /// A duct joint change is offered for a joint of the kind it changes from, and only while the
        /// joint stands in a route (a node of its container); a duct box outside any route is offered
        /// to become a chamber.
        /// </summary>
        [Fact]
        public void JointChangeTakesAJointOfItsKindInARoute()
        {
            Database database = NewDatabase();
            DuctJoint scurve = Part<DuctJoint>(database, "Facility.DuctJoint.S-Curve");
            DuctJoint loose = Part<DuctJoint>(database, "Facility.DuctJoint.S-Curve");
            Container container = (Container)database.CreateEntity(typeof(Container));
            ContainerNode node = new ContainerNode();
            node.ID = scurve.ID;
            container.Nodes = node;
            scurve.ContainerID = container.ID;

            Assert.True(Enabled(database, "Cmd.Facility.DuctJointChange.ScurveToHopper", scurve));
            Assert.True(Enabled(database, "Cmd.Facility.DuctJointChange.ScurveToElbow", scurve));
            Assert.False(Enabled(database, "Cmd.Facility.DuctJointChange.HopperToScurve", scurve));
            Assert.False(Enabled(database, "Cmd.Facility.DuctJointChange.Scurve2ToScurve", scurve));
            Assert.False(Enabled(database, "Cmd.Facility.DuctJointChange.ScurveToHopper", loose));
            Assert.False(Enabled(database, "Cmd.Facility.DuctJointChange.ScurveToHopper"));

            Chamber box = Part<Chamber>(database, "Facility.Chamber.Box");
            Assert.True(Enabled(database, "Cmd.Facility.DuctJointChange.ToChamber", box));
            Assert.False(Enabled(database, "Cmd.Facility.DuctJointChange.ToChamber", loose));
        }
    }
}
