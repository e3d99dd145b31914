using ValleLia.Commands.Parts;
using ValleLia.Tools;
using Xunit;
using TreeEditTypes = ValleLia.Commands.Parts.SpotPartsCommandArg.TreeEditTypes;

namespace ValleLia.Commands.Parts.Tests
{
    public class PartsCommandTests
    {
        [Fact]
        public void CreateInstanceLoadsAPartsCommandByItsId()
        {
            // "Cmd.Parts.X" names the assembly ValleLia.Commands.Parts and its class X.
            Command command = Command.CreateInstance("Cmd.Parts.PartsRotatePointCreate".Split('.'));
            Assert.IsType<PartsRotatePointCreate>(command);
        }

        [Fact]
        public void TreeEditCheckRefusesAMoveUnderItselfAndTellsEditFromAdd()
        {
            var root = new SpotPartsTree();
            SpotPartsTree tab = root.AddByName("タブ");
            SpotPartsTree list = tab.AddByName("リスト");
            SpotPartsTree folder = list.AddByName("フォルダ");
            SpotPartsTree other = root.AddByName("別のタブ");
            var arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);

            // A tree cannot go under itself or under one of its own children.
            Assert.Equal(TreeEditTypes.Err, arg.CheckTreeEdit(false, list, tab, tab.Name));
            Assert.Equal(TreeEditTypes.Err, arg.CheckTreeEdit(false, folder, folder, "新しい名前"));
            // Keeping its name under its own parent is a plain edit; so is a move without a clash.
            Assert.Equal(TreeEditTypes.Edit, arg.CheckTreeEdit(false, list, folder, folder.Name));
            Assert.Equal(TreeEditTypes.Edit, arg.CheckTreeEdit(false, other, folder, folder.Name));
            // A new tree with a free name is added.
            Assert.Equal(TreeEditTypes.Add, arg.CheckTreeEdit(true, other, new SpotPartsTree(), "リスト2"));
        }

        [Fact]
        public void DesignSymbolEditArgumentNamesItsTableAndStaysAnEdit()
        {
            // The electric symbols' tree reads its own table; every other tree the common one.
            var arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.EditSymbol);
            arg.SelectTreeDialogName = "単線記号[部材]";
            Assert.Equal("DesignSymbolTable", arg.DesignSymbolTableName);
            arg.SelectTreeDialogName = "電気単線記号[部材]";
            Assert.Equal("ElectricDesignSymbolTable", arg.DesignSymbolTableName);

            // Marking an edit start keeps the symbol edit it already is; a plain start becomes an
            // edit of all, and clearing the mark makes it a plain start again.
            arg.IsEdit = true;
            Assert.True(arg.IsEdit);
            Assert.False(arg.IsEditAll);
            var plain = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal);
            Assert.False(plain.IsEdit);
            plain.IsEdit = true;
            Assert.True(plain.IsEditAll);
            plain.IsEdit = false;
            Assert.False(plain.IsEdit);
        }
    }
}
