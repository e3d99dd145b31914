using System.IO;
using Castle.DynamicProxy;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// The property export's rows: only entities of the setting's kinds are written, and rows
    /// equal in every other column are joined with their count column added up.
    /// </summary>
    public class PropertyExportTests
    {
        [Fact]
        public void RowsOfTheChosenKindsAreCountedTogether()
        {
            IdleMainForm.Install();
            string file = Path.Combine(Path.GetTempPath(), "ValleLia.Commands.Drawing.Tests.EntityInfos.xml");
            File.WriteAllText(file,
                "<EntityInfos><Category Name=\"図形\">" +
                "<EntityInfo ID=\"General.Line.Line\" Name=\"線\" />" +
                "<EntityInfo ID=\"General.Text.Text\" Name=\"文字\" />" +
                "</Category></EntityInfos>");
            ValleLia.Application.EntityInfos.Load(file);

            // The entities ask their document which object tree kind is selected: an idle one answers none.
            var owner = (ValleLia.Databases.Document)new ProxyGenerator().CreateClassProxy(typeof(ValleLia.Databases.Document), new IdleMainForm());
            Database database = new Database(owner);
            database.BeginBackup("Test");
            var entities = new DbEntitiesDictionary();
            for (int i = 0; i < 3; i++)
                entities.Add(0, database.CreateEntity(typeof(ValleLia.Entities.General.Line)));
            entities.Add(0, database.CreateEntity(typeof(ValleLia.Entities.General.Text)));

            var setting = new PropertyExportSetting();
            setting.AddEntityName("図形.線");
            var count = new PropertyExportPropertyInfo();
            count.CategoryName = "プロパティ以外の項目";
            count.PropertyName = "個数";
            setting.AddPropertyInfo(count);

            CSVDocument document = new PropertyExport().CreateDocument(setting, entities);

            Assert.Equal(2, document.LineCount);
            Assert.Equal("個数", document[0][0]);
            Assert.Equal("3", document[1][0]);
        }
    }
}
