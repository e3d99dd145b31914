/*
 * Message bar that implements IMainFormMessageBar by appending text to a read-only, borderless
 * text box. Every severity goes through Normal, which starts a new line and converts line breaks
 * to CR+LF before appending. Error also makes the bar shown and beeps, while Information shows it
 * only when asked. A context menu offers copying the selection, enabled only when text is
 * selected, and clearing the whole log.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Docking;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Forms.DockingBar
{
	/// <summary>
	/// メッセージバー
	/// </summary>
	public class Message : DockingControl, IMainFormMessageBar, IHelpTopic
	{
    #region Private

    private TextBox textBoxMsg;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem clearToolStripMenuItem;
    private ToolStripMenuItem copyToolStripMenuItem;
    private ValleLia.Forms.Controls.ToolStripSeparator toolStripSeparator1;
    /// <summary>
    /// Container that owns the context menu; Dispose releases it along with anything else added to
    /// it.
    /// </summary>
    private System.ComponentModel.IContainer components;

    #endregion

    #region Lifecycle

    /// <summary>
    /// コンストラクタ
    /// </summary>

    public Message()
    {
      try
      {
        // 初期化
        InitializeComponent();

        // 初期化
        Application.DpiHelper.SetupDefaultFont(this);
      }
      catch
      {
        // If InitializeComponent or the font setup throws, the partly built control is disposed
        // before the exception reaches the caller.
        Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// 使用中のリソースを解放します
    /// </summary>
    /// <param name="disposing">マネージリソースを解放するなら true</param>
    protected override void Dispose(bool disposing)
    {
      // The null check matters when Dispose runs from the constructor's catch before components
      // was assigned.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Initialize

    /// <summary>
    /// コンポーネント初期化
    /// </summary>

    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Message));
            this.textBoxMsg = new System.Windows.Forms.TextBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new ValleLia.Forms.Controls.ToolStripSeparator();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxMsg
            // 
            resources.ApplyResources(this.textBoxMsg, "textBoxMsg");
            this.textBoxMsg.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxMsg.ContextMenuStrip = this.contextMenuStrip;
            this.textBoxMsg.Name = "textBoxMsg";
            this.textBoxMsg.ReadOnly = true;
            // 
            // contextMenuStrip
            // 
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator1,
            this.clearToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
            // 
            // copyToolStripMenuItem
            // 
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "Separator";
            // 
            // clearToolStripMenuItem
            // 
            resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.ClearToolStripMenuItem_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxMsg);
            this.Name = "Message";
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion

    #region IMainFormMessageBar メンバー

    /// <summary>
    /// エラー・メッセージを表示します
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    public virtual void Error(string message)
    {
      // 非表示なら表示する
      if (IsShowSelected == false)
      {
        // IsShowSelected is set only when it is false, so an already shown bar is left alone
        // before the beep and the text.
        IsShowSelected = true;
      }

      // 音を出す
      System.Media.SystemSounds.Beep.Play();

      // メッセージ表示
      Normal(message);
    }

    /// <summary>
    /// 警告メッセージを表示します
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    public virtual void Warning(string message)
    {
      // Warnings neither beep nor change the bar's visibility; the text is appended exactly like a
      // normal message.
      Normal(message);
    }

    /// <summary>
    /// 情報メッセージを表示します
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    public virtual void Information(string message, bool showBar)
    {
      // 表示しないなら表示する
      if ((showBar == true) && (IsShowSelected == false))
      {
        // With showBar false the bar's state is untouched, so the message can land in a hidden
        // bar.
        IsShowSelected = true;
      }

      // メッセージ表示
      Normal(message);
    }

    /// <summary>
    /// メッセージを表示します
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    public virtual void Normal(string message)
    {
      // Null or empty messages are dropped entirely, so no blank line is added for them.
      if (String.IsNullOrEmpty(message) == false)
      {
        // 改行する
        textBoxMsg.AppendText("\r\n");

        // 改行コードを CR+LF に統一して表示する
        string none = "\r\n";
        // Turning CR+LF into LF first and then every LF into CR+LF keeps existing pairs from
        // becoming CR+CR+LF: "a\r\nb\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc"; a lone CR is
        // left unchanged.
        string crlf = "\n";
        textBoxMsg.AppendText(message.Replace(none, crlf).Replace(crlf, none));
      }
    }

    /// <summary>
    /// デバッグメッセージを表示します
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    public virtual void Debug(string message)
    {
      // Debug output is not filtered here; it is appended like any other message.
      Normal(message);
    }

    #endregion

    #region IHelpTopic メンバー

    /// <summary>
    /// ヘルプトピックを取得します
    /// </summary>
    /// <returns>ヘルプトピック</returns>
    public virtual string GetHelpTopic()
    {
      return "Main.MessageBar";
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// 「消去」が指定された
    /// </summary>
    /// <param name="sender">イベント送信元</param>
    /// <param name="e">e</param>
    private void ClearToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Removes the whole log, not only the selection.
      textBoxMsg.Text = string.Empty;
    }

    /// <summary>
    /// 「コピー」が指定された
    /// </summary>
    /// <param name="sender">イベント送信元</param>
    /// <param name="e">e</param>
    private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Copies only the selected text; the Opening handler disables this item when nothing is
      // selected.
      textBoxMsg.Copy();
    }

    /// <summary>
    /// コンテキストメニューが表示される
    /// </summary>
    /// <param name="sender">イベント送信元</param>
    /// <param name="e">e</param>
    private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      // 選択範囲があればコピーを有効にする
      copyToolStripMenuItem.Enabled = textBoxMsg.SelectionLength > 0;
    }

    #endregion
  }
}
