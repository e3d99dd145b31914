/*
 * Clears the current selection, builds an XmlCheckPanel, places it in the command's panel area
 * next to an output layer panel, and creates a point selector. OnInitialize must run before
 * OnStart, because OnStart hands that selector to the framework as the active selection item.
 * OnEnd and OnModeChanged both clear the selector's picked points.
 */
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Drawing;

namespace ValleLia.Commands.Common;

/// <summary>
/// XMLファイルに対するXPath検索を確認するコマンド
/// </summary>
public class XmlCheck : Command
{
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
        // Selections made before the command starts are dropped.
        selectEntity.Clear();
        this.panel = new XmlCheckPanel();
        // 入出力に関わるレイヤに変更する
        AddLayerPanel(LayerPanelValueType.Output, "図形");
        AddPanel(this.panel, 10);
        this.selectPoint = new SelectPoint();
        return true;
    }
    /// <summary>サブコマンドが開始されたときに呼ばれます</summary>
    public override void OnStart()
    {
        OperationMessage = "？？？？？を指定します";
        // The selector set here is the instance built in OnInitialize, so points picked in one run
        // remain until OnEnd or a mode change clears them.
        SelectItem = this.selectPoint;
    }
    /// <summary>サブコマンドを終了して前のサブコマンドを起動する前に呼ばれます</summary>
    public override void OnEnd()
    {
        this.selectPoint.Clear();
    }

    /// <summary>モードが変わった時に呼ばれます</summary>
    public override void OnModeChanged()
    {
        this.selectPoint.Clear();
    }

    /// <summary>ポイントモードでカーソルが移動した時に呼び出されます</summary>
    /// <param name="tempItem">選択候補の図形</param>
    public override void OnMovePoint(SelectedPoint tempItem)
    {
    }
    /// <summary>ポイントモードでカーソルがビュー上から離れた場合に呼び出されます</summary>
    public override void OnLeavePoint()
    {
    }

    /// <summary>ポイントモードで選択が変化した時に呼ばれます</summary>
    public override void OnSelectChangedPoint()
    {
    }
    private XmlCheckPanel panel;

    private SelectPoint selectPoint;
}
