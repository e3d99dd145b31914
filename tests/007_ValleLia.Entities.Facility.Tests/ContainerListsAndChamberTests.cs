using System.Collections.Generic;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Entities.Facility.Tests
{
    public class ContainerListsAndChamberTests
    {
        /// <summary>
        /// A connecting duct whose part carries the duct sizes gives back the width and height
        /// that were set through SetSpotPartsParameters.
        /// </summary>
        [Fact]
        public void ConnectingDuctGivesBackItsDuctSizes()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Chamber chamber = (Chamber)db.CreateEntity(typeof(Chamber));
            chamber.EntityTypeName = "Facility.Chamber.ConnectingDuct";
            chamber.SetPropertyValue("Duct_W", "0");
            chamber.SetPropertyValue("Duct_H", "0");
            SettingsProvider settings = new SettingsProvider();
            settings.SetDouble("Duct_W", 200);
            settings.SetDouble("Duct_H", 150);
            chamber.SetSpotPartsParameters(settings, false);

            SettingsProvider result = chamber.GetSpotPartsParameters();

            Assert.Equal("200", result.GetString("Duct_W", ""));
            Assert.Equal("150", result.GetString("Duct_H", ""));
        }

        /// <summary>
        /// Trimming a list of nodes none of which are known yet leaves the list as it was, in the
        /// same order.
        /// </summary>
        [Fact]
        public void TrimmingNewNodesKeepsTheirOrder()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            Container container = (Container)db.CreateEntity(typeof(Container));
            ContainerNode a = new ContainerNode(0, 0, new MvNode());
            ContainerNode b = new ContainerNode(0, 0, new MvRoute());
            ContainerNode c = new ContainerNode(0, 0, new MvNode());
            ContainerNodeCollection known = new ContainerNodeCollection();
            known.Add(new ContainerNode(0, 0, new MvNode()));
            List<ContainerNode> nodes = new List<ContainerNode> { a, b, c };

            typeof(Container).GetMethod("ContainsRemoveNodes", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(container, new object[] { nodes, known });

            Assert.Same(a, nodes[0]);
            Assert.Same(b, nodes[1]);
            Assert.Same(c, nodes[2]);
        }
    }
}
