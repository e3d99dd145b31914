/*
 * Loads the XML file named in the Path box and evaluates the Xpath box against its root element.
 * The result is written to label1, and the inner text of each match goes to debug messages.
 * AcquireParameters and UpdateParameters copy both boxes to and from stored parameters under fixed
 * keys.
 */
#nullable enable
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Common;


public partial class XmlCheckPanel :  UserControl, ICommandChildPanel
{
	public string Xpath
	{
		get { return this.textBoxWithHeadlineXPath.Text; }
		set { this.textBoxWithHeadlineXPath.Text = value; }
	}
	public string Path
	{
		get { return this.textBoxWithHeadlinePath.Text; }
		set { this.textBoxWithHeadlinePath.Text = value; }
	}
	public XmlCheckPanel()
	{
		InitializeComponent();
		this.Text = "？？？？？";
	}


	public virtual void AcquireParameters()
	{
		// A missing key leaves the box empty.
		this.Path = Parameters.GetString("CmdPanel.General.XmlCheckPanel.Path", "");
		this.Xpath = Parameters.GetString("CmdPanel.General.XmlCheckPanel.Xpath", "");
	}
	public virtual void UpdateParameters()
	{
		Parameters.set_String("CmdPanel.General.XmlCheckPanel.Path", this.Path);
		Parameters.set_String("CmdPanel.General.XmlCheckPanel.Xpath", this.Xpath);
	}

    private void buttonExec_Click(object? sender, EventArgs e)
    {
        System.Xml.XmlDocument doc;
        System.Xml.XmlNamespaceManager nsmgr;
        // Load errors and namespace setup errors share the single file-open message.
        try
        {
            doc = new System.Xml.XmlDocument();
            // The prefix root is bound to the document element's namespace URI. This lets an XPath
            // such as //root:item match default-namespace elements, which unprefixed XPath names
            // do not.
            doc.Load(this.Path);
            // 名前空間マネージャを追加
            nsmgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
            // デフォルト名前空間がある場合は名前空間を追加する
            nsmgr.AddNamespace("root", doc.DocumentElement!.NamespaceURI);
        }
        catch (Exception)
        {
            this.label1.Text = "ファイルのオープンに失敗しました";
            return;
        }
        System.Xml.XmlElement? root = doc.DocumentElement;
        if (root is null) this.label1.Text = "ルートが空";
        else
        {
            System.Xml.XmlNodeList? nodes = null;
            // An invalid expression or an undeclared prefix makes SelectNodes throw, and that case
            // reports a search error.
            try
            {
                // マッチしたノードを取得
                nodes = root.SelectNodes(this.Xpath, nsmgr);
            }
            catch (Exception)
            {
                this.label1.Text = "検索エラー";
                return;
            }
            // On a match, the XPath is logged once, followed by one debug line per node.
            if (nodes is not null && nodes.Count != 0)
            {
                this.label1.Text = "成功";
                Message.Debug("○" + this.Xpath);
                foreach (System.Xml.XmlNode node in nodes) Message.Debug(node.InnerText);
            }
            else this.label1.Text = "Hitせず";
        }
    }

}
