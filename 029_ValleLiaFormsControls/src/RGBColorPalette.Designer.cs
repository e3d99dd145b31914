namespace ValleLia.Forms.Controls
{
    partial class RGBColorPalette
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RGBColorPalette));
            this.zeroBox = new System.Windows.Forms.Label();
            this.otherBox = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.recentBox1 = new System.Windows.Forms.Label();
            this.recentBox2 = new System.Windows.Forms.Label();
            this.recentBox3 = new System.Windows.Forms.Label();
            this.recentBox4 = new System.Windows.Forms.Label();
            this.recentBox5 = new System.Windows.Forms.Label();
            this.recentBox6 = new System.Windows.Forms.Label();
            this.recentBox7 = new System.Windows.Forms.Label();
            this.recentBox8 = new System.Windows.Forms.Label();
            this.recentBox9 = new System.Windows.Forms.Label();
            this.recentBox10 = new System.Windows.Forms.Label();
            this.recentBox11 = new System.Windows.Forms.Label();
            this.recentBox12 = new System.Windows.Forms.Label();
            this.recentBox13 = new System.Windows.Forms.Label();
            this.recentBox14 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControlColorSet = new System.Windows.Forms.TabControl();
            this.tabPageStandard = new System.Windows.Forms.TabPage();
            this.panelColors = new System.Windows.Forms.Panel();
            this.color14Box5 = new System.Windows.Forms.Label();
            this.color13Box5 = new System.Windows.Forms.Label();
            this.color12Box5 = new System.Windows.Forms.Label();
            this.color11Box5 = new System.Windows.Forms.Label();
            this.color10Box5 = new System.Windows.Forms.Label();
            this.color9Box5 = new System.Windows.Forms.Label();
            this.color8Box5 = new System.Windows.Forms.Label();
            this.color7Box5 = new System.Windows.Forms.Label();
            this.color6Box5 = new System.Windows.Forms.Label();
            this.color5Box5 = new System.Windows.Forms.Label();
            this.color4Box5 = new System.Windows.Forms.Label();
            this.color3Box5 = new System.Windows.Forms.Label();
            this.color2Box5 = new System.Windows.Forms.Label();
            this.color1Box5 = new System.Windows.Forms.Label();
            this.color14Box4 = new System.Windows.Forms.Label();
            this.color13Box4 = new System.Windows.Forms.Label();
            this.color12Box4 = new System.Windows.Forms.Label();
            this.color11Box4 = new System.Windows.Forms.Label();
            this.color10Box4 = new System.Windows.Forms.Label();
            this.color9Box4 = new System.Windows.Forms.Label();
            this.color8Box4 = new System.Windows.Forms.Label();
            this.color7Box4 = new System.Windows.Forms.Label();
            this.color6Box4 = new System.Windows.Forms.Label();
            this.color5Box4 = new System.Windows.Forms.Label();
            this.color4Box4 = new System.Windows.Forms.Label();
            this.color3Box4 = new System.Windows.Forms.Label();
            this.color2Box4 = new System.Windows.Forms.Label();
            this.color1Box4 = new System.Windows.Forms.Label();
            this.color14Box3 = new System.Windows.Forms.Label();
            this.color13Box3 = new System.Windows.Forms.Label();
            this.color12Box3 = new System.Windows.Forms.Label();
            this.color11Box3 = new System.Windows.Forms.Label();
            this.color10Box3 = new System.Windows.Forms.Label();
            this.color9Box3 = new System.Windows.Forms.Label();
            this.color8Box3 = new System.Windows.Forms.Label();
            this.color7Box3 = new System.Windows.Forms.Label();
            this.color6Box3 = new System.Windows.Forms.Label();
            this.color5Box3 = new System.Windows.Forms.Label();
            this.color4Box3 = new System.Windows.Forms.Label();
            this.color3Box3 = new System.Windows.Forms.Label();
            this.color2Box3 = new System.Windows.Forms.Label();
            this.color1Box3 = new System.Windows.Forms.Label();
            this.color14Box2 = new System.Windows.Forms.Label();
            this.color13Box2 = new System.Windows.Forms.Label();
            this.color12Box2 = new System.Windows.Forms.Label();
            this.color11Box2 = new System.Windows.Forms.Label();
            this.color10Box2 = new System.Windows.Forms.Label();
            this.color9Box2 = new System.Windows.Forms.Label();
            this.color8Box2 = new System.Windows.Forms.Label();
            this.color7Box2 = new System.Windows.Forms.Label();
            this.color6Box2 = new System.Windows.Forms.Label();
            this.color5Box2 = new System.Windows.Forms.Label();
            this.color4Box2 = new System.Windows.Forms.Label();
            this.color3Box2 = new System.Windows.Forms.Label();
            this.color2Box2 = new System.Windows.Forms.Label();
            this.color1Box2 = new System.Windows.Forms.Label();
            this.color14Box1 = new System.Windows.Forms.Label();
            this.color13Box1 = new System.Windows.Forms.Label();
            this.color12Box1 = new System.Windows.Forms.Label();
            this.color11Box1 = new System.Windows.Forms.Label();
            this.color10Box1 = new System.Windows.Forms.Label();
            this.color9Box1 = new System.Windows.Forms.Label();
            this.color8Box1 = new System.Windows.Forms.Label();
            this.color7Box1 = new System.Windows.Forms.Label();
            this.color6Box1 = new System.Windows.Forms.Label();
            this.color5Box1 = new System.Windows.Forms.Label();
            this.color4Box1 = new System.Windows.Forms.Label();
            this.color3Box1 = new System.Windows.Forms.Label();
            this.color2Box1 = new System.Windows.Forms.Label();
            this.color1Box1 = new System.Windows.Forms.Label();
            this.color14Box = new System.Windows.Forms.Label();
            this.color13Box = new System.Windows.Forms.Label();
            this.color12Box = new System.Windows.Forms.Label();
            this.color11Box = new System.Windows.Forms.Label();
            this.color10Box = new System.Windows.Forms.Label();
            this.color9Box = new System.Windows.Forms.Label();
            this.color8Box = new System.Windows.Forms.Label();
            this.color7Box = new System.Windows.Forms.Label();
            this.color6Box = new System.Windows.Forms.Label();
            this.color5Box = new System.Windows.Forms.Label();
            this.color4Box = new System.Windows.Forms.Label();
            this.color3Box = new System.Windows.Forms.Label();
            this.color2Box = new System.Windows.Forms.Label();
            this.color1Box = new System.Windows.Forms.Label();
            this.tabControlColorSet.SuspendLayout();
            this.tabPageStandard.SuspendLayout();
            this.panelColors.SuspendLayout();
            this.SuspendLayout();
            // 
            // zeroBox
            // 
            resources.ApplyResources(this.zeroBox, "zeroBox");
            this.zeroBox.Name = "zeroBox";
            this.toolTip1.SetToolTip(this.zeroBox, resources.GetString("zeroBox.ToolTip"));
            this.zeroBox.Click += new System.EventHandler(this.ColorBox_Click);
            this.zeroBox.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.zeroBox.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.zeroBox.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // otherBox
            // 
            resources.ApplyResources(this.otherBox, "otherBox");
            this.otherBox.Name = "otherBox";
            this.toolTip1.SetToolTip(this.otherBox, resources.GetString("otherBox.ToolTip"));
            this.otherBox.Click += new System.EventHandler(this.ColorBox_Click);
            this.otherBox.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.otherBox.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.otherBox.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // recentBox1
            // 
            resources.ApplyResources(this.recentBox1, "recentBox1");
            this.recentBox1.BackColor = System.Drawing.Color.Yellow;
            this.recentBox1.Name = "recentBox1";
            this.toolTip1.SetToolTip(this.recentBox1, resources.GetString("recentBox1.ToolTip"));
            this.recentBox1.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox2
            // 
            resources.ApplyResources(this.recentBox2, "recentBox2");
            this.recentBox2.BackColor = System.Drawing.Color.Chartreuse;
            this.recentBox2.Name = "recentBox2";
            this.toolTip1.SetToolTip(this.recentBox2, resources.GetString("recentBox2.ToolTip"));
            this.recentBox2.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox3
            // 
            resources.ApplyResources(this.recentBox3, "recentBox3");
            this.recentBox3.BackColor = System.Drawing.Color.Lime;
            this.recentBox3.Name = "recentBox3";
            this.toolTip1.SetToolTip(this.recentBox3, resources.GetString("recentBox3.ToolTip"));
            this.recentBox3.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox4
            // 
            resources.ApplyResources(this.recentBox4, "recentBox4");
            this.recentBox4.BackColor = System.Drawing.Color.SpringGreen;
            this.recentBox4.Name = "recentBox4";
            this.toolTip1.SetToolTip(this.recentBox4, resources.GetString("recentBox4.ToolTip"));
            this.recentBox4.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox5
            // 
            resources.ApplyResources(this.recentBox5, "recentBox5");
            this.recentBox5.BackColor = System.Drawing.Color.Cyan;
            this.recentBox5.Name = "recentBox5";
            this.toolTip1.SetToolTip(this.recentBox5, resources.GetString("recentBox5.ToolTip"));
            this.recentBox5.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox6
            // 
            resources.ApplyResources(this.recentBox6, "recentBox6");
            this.recentBox6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.recentBox6.Name = "recentBox6";
            this.toolTip1.SetToolTip(this.recentBox6, resources.GetString("recentBox6.ToolTip"));
            this.recentBox6.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox6.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox6.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox6.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox7
            // 
            resources.ApplyResources(this.recentBox7, "recentBox7");
            this.recentBox7.BackColor = System.Drawing.Color.Blue;
            this.recentBox7.Name = "recentBox7";
            this.toolTip1.SetToolTip(this.recentBox7, resources.GetString("recentBox7.ToolTip"));
            this.recentBox7.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox7.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox7.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox7.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox8
            // 
            resources.ApplyResources(this.recentBox8, "recentBox8");
            this.recentBox8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
            this.recentBox8.Name = "recentBox8";
            this.toolTip1.SetToolTip(this.recentBox8, resources.GetString("recentBox8.ToolTip"));
            this.recentBox8.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox8.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox8.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox8.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox9
            // 
            resources.ApplyResources(this.recentBox9, "recentBox9");
            this.recentBox9.BackColor = System.Drawing.Color.Fuchsia;
            this.recentBox9.Name = "recentBox9";
            this.toolTip1.SetToolTip(this.recentBox9, resources.GetString("recentBox9.ToolTip"));
            this.recentBox9.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox9.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox9.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox9.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox10
            // 
            resources.ApplyResources(this.recentBox10, "recentBox10");
            this.recentBox10.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.recentBox10.Name = "recentBox10";
            this.toolTip1.SetToolTip(this.recentBox10, resources.GetString("recentBox10.ToolTip"));
            this.recentBox10.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox10.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox10.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox10.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox11
            // 
            resources.ApplyResources(this.recentBox11, "recentBox11");
            this.recentBox11.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.recentBox11.Name = "recentBox11";
            this.toolTip1.SetToolTip(this.recentBox11, resources.GetString("recentBox11.ToolTip"));
            this.recentBox11.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox11.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox11.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox11.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox12
            // 
            resources.ApplyResources(this.recentBox12, "recentBox12");
            this.recentBox12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.recentBox12.Name = "recentBox12";
            this.toolTip1.SetToolTip(this.recentBox12, resources.GetString("recentBox12.ToolTip"));
            this.recentBox12.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox12.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox12.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox12.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox13
            // 
            resources.ApplyResources(this.recentBox13, "recentBox13");
            this.recentBox13.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.recentBox13.Name = "recentBox13";
            this.toolTip1.SetToolTip(this.recentBox13, resources.GetString("recentBox13.ToolTip"));
            this.recentBox13.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox13.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox13.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox13.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // recentBox14
            // 
            resources.ApplyResources(this.recentBox14, "recentBox14");
            this.recentBox14.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.recentBox14.Name = "recentBox14";
            this.toolTip1.SetToolTip(this.recentBox14, resources.GetString("recentBox14.ToolTip"));
            this.recentBox14.Click += new System.EventHandler(this.ColorBox_Click);
            this.recentBox14.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.recentBox14.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.recentBox14.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // tabControlColorSet
            // 
            resources.ApplyResources(this.tabControlColorSet, "tabControlColorSet");
            this.tabControlColorSet.Controls.Add(this.tabPageStandard);
            this.tabControlColorSet.Name = "tabControlColorSet";
            this.tabControlColorSet.SelectedIndex = 0;
            this.toolTip1.SetToolTip(this.tabControlColorSet, resources.GetString("tabControlColorSet.ToolTip"));
            this.tabControlColorSet.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabControlColorSet_Selected);
            // 
            // tabPageStandard
            // 
            resources.ApplyResources(this.tabPageStandard, "tabPageStandard");
            this.tabPageStandard.Controls.Add(this.panelColors);
            this.tabPageStandard.Name = "tabPageStandard";
            this.toolTip1.SetToolTip(this.tabPageStandard, resources.GetString("tabPageStandard.ToolTip"));
            this.tabPageStandard.UseVisualStyleBackColor = true;
            // 
            // panelColors
            // 
            resources.ApplyResources(this.panelColors, "panelColors");
            this.panelColors.Controls.Add(this.color14Box5);
            this.panelColors.Controls.Add(this.color13Box5);
            this.panelColors.Controls.Add(this.color12Box5);
            this.panelColors.Controls.Add(this.color11Box5);
            this.panelColors.Controls.Add(this.color10Box5);
            this.panelColors.Controls.Add(this.color9Box5);
            this.panelColors.Controls.Add(this.color8Box5);
            this.panelColors.Controls.Add(this.color7Box5);
            this.panelColors.Controls.Add(this.color6Box5);
            this.panelColors.Controls.Add(this.color5Box5);
            this.panelColors.Controls.Add(this.color4Box5);
            this.panelColors.Controls.Add(this.color3Box5);
            this.panelColors.Controls.Add(this.color2Box5);
            this.panelColors.Controls.Add(this.color1Box5);
            this.panelColors.Controls.Add(this.color14Box4);
            this.panelColors.Controls.Add(this.color13Box4);
            this.panelColors.Controls.Add(this.color12Box4);
            this.panelColors.Controls.Add(this.color11Box4);
            this.panelColors.Controls.Add(this.color10Box4);
            this.panelColors.Controls.Add(this.color9Box4);
            this.panelColors.Controls.Add(this.color8Box4);
            this.panelColors.Controls.Add(this.color7Box4);
            this.panelColors.Controls.Add(this.color6Box4);
            this.panelColors.Controls.Add(this.color5Box4);
            this.panelColors.Controls.Add(this.color4Box4);
            this.panelColors.Controls.Add(this.color3Box4);
            this.panelColors.Controls.Add(this.color2Box4);
            this.panelColors.Controls.Add(this.color1Box4);
            this.panelColors.Controls.Add(this.color14Box3);
            this.panelColors.Controls.Add(this.color13Box3);
            this.panelColors.Controls.Add(this.color12Box3);
            this.panelColors.Controls.Add(this.color11Box3);
            this.panelColors.Controls.Add(this.color10Box3);
            this.panelColors.Controls.Add(this.color9Box3);
            this.panelColors.Controls.Add(this.color8Box3);
            this.panelColors.Controls.Add(this.color7Box3);
            this.panelColors.Controls.Add(this.color6Box3);
            this.panelColors.Controls.Add(this.color5Box3);
            this.panelColors.Controls.Add(this.color4Box3);
            this.panelColors.Controls.Add(this.color3Box3);
            this.panelColors.Controls.Add(this.color2Box3);
            this.panelColors.Controls.Add(this.color1Box3);
            this.panelColors.Controls.Add(this.color14Box2);
            this.panelColors.Controls.Add(this.color13Box2);
            this.panelColors.Controls.Add(this.color12Box2);
            this.panelColors.Controls.Add(this.color11Box2);
            this.panelColors.Controls.Add(this.color10Box2);
            this.panelColors.Controls.Add(this.color9Box2);
            this.panelColors.Controls.Add(this.color8Box2);
            this.panelColors.Controls.Add(this.color7Box2);
            this.panelColors.Controls.Add(this.color6Box2);
            this.panelColors.Controls.Add(this.color5Box2);
            this.panelColors.Controls.Add(this.color4Box2);
            this.panelColors.Controls.Add(this.color3Box2);
            this.panelColors.Controls.Add(this.color2Box2);
            this.panelColors.Controls.Add(this.color1Box2);
            this.panelColors.Controls.Add(this.color14Box1);
            this.panelColors.Controls.Add(this.color13Box1);
            this.panelColors.Controls.Add(this.color12Box1);
            this.panelColors.Controls.Add(this.color11Box1);
            this.panelColors.Controls.Add(this.color10Box1);
            this.panelColors.Controls.Add(this.color9Box1);
            this.panelColors.Controls.Add(this.color8Box1);
            this.panelColors.Controls.Add(this.color7Box1);
            this.panelColors.Controls.Add(this.color6Box1);
            this.panelColors.Controls.Add(this.color5Box1);
            this.panelColors.Controls.Add(this.color4Box1);
            this.panelColors.Controls.Add(this.color3Box1);
            this.panelColors.Controls.Add(this.color2Box1);
            this.panelColors.Controls.Add(this.color1Box1);
            this.panelColors.Controls.Add(this.color14Box);
            this.panelColors.Controls.Add(this.color13Box);
            this.panelColors.Controls.Add(this.color12Box);
            this.panelColors.Controls.Add(this.color11Box);
            this.panelColors.Controls.Add(this.color10Box);
            this.panelColors.Controls.Add(this.color9Box);
            this.panelColors.Controls.Add(this.color8Box);
            this.panelColors.Controls.Add(this.color7Box);
            this.panelColors.Controls.Add(this.color6Box);
            this.panelColors.Controls.Add(this.color5Box);
            this.panelColors.Controls.Add(this.color4Box);
            this.panelColors.Controls.Add(this.color3Box);
            this.panelColors.Controls.Add(this.color2Box);
            this.panelColors.Controls.Add(this.color1Box);
            this.panelColors.Name = "panelColors";
            this.toolTip1.SetToolTip(this.panelColors, resources.GetString("panelColors.ToolTip"));
            // 
            // color14Box5
            // 
            resources.ApplyResources(this.color14Box5, "color14Box5");
            this.color14Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(63)))));
            this.color14Box5.Name = "color14Box5";
            this.toolTip1.SetToolTip(this.color14Box5, resources.GetString("color14Box5.ToolTip"));
            this.color14Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box5
            // 
            resources.ApplyResources(this.color13Box5, "color13Box5");
            this.color13Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.color13Box5.Name = "color13Box5";
            this.toolTip1.SetToolTip(this.color13Box5, resources.GetString("color13Box5.ToolTip"));
            this.color13Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box5
            // 
            resources.ApplyResources(this.color12Box5, "color12Box5");
            this.color12Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.color12Box5.Name = "color12Box5";
            this.toolTip1.SetToolTip(this.color12Box5, resources.GetString("color12Box5.ToolTip"));
            this.color12Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box5
            // 
            resources.ApplyResources(this.color11Box5, "color11Box5");
            this.color11Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.color11Box5.Name = "color11Box5";
            this.toolTip1.SetToolTip(this.color11Box5, resources.GetString("color11Box5.ToolTip"));
            this.color11Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box5
            // 
            resources.ApplyResources(this.color10Box5, "color10Box5");
            this.color10Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(63)))), ((int)(((byte)(127)))));
            this.color10Box5.Name = "color10Box5";
            this.toolTip1.SetToolTip(this.color10Box5, resources.GetString("color10Box5.ToolTip"));
            this.color10Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box5
            // 
            resources.ApplyResources(this.color9Box5, "color9Box5");
            this.color9Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.color9Box5.Name = "color9Box5";
            this.toolTip1.SetToolTip(this.color9Box5, resources.GetString("color9Box5.ToolTip"));
            this.color9Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box5
            // 
            resources.ApplyResources(this.color8Box5, "color8Box5");
            this.color8Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(63)))));
            this.color8Box5.Name = "color8Box5";
            this.toolTip1.SetToolTip(this.color8Box5, resources.GetString("color8Box5.ToolTip"));
            this.color8Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box5
            // 
            resources.ApplyResources(this.color7Box5, "color7Box5");
            this.color7Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            this.color7Box5.Name = "color7Box5";
            this.toolTip1.SetToolTip(this.color7Box5, resources.GetString("color7Box5.ToolTip"));
            this.color7Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box5
            // 
            resources.ApplyResources(this.color6Box5, "color6Box5");
            this.color6Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            this.color6Box5.Name = "color6Box5";
            this.toolTip1.SetToolTip(this.color6Box5, resources.GetString("color6Box5.ToolTip"));
            this.color6Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box5
            // 
            resources.ApplyResources(this.color5Box5, "color5Box5");
            this.color5Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            this.color5Box5.Name = "color5Box5";
            this.toolTip1.SetToolTip(this.color5Box5, resources.GetString("color5Box5.ToolTip"));
            this.color5Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box5
            // 
            resources.ApplyResources(this.color4Box5, "color4Box5");
            this.color4Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(63)))), ((int)(((byte)(0)))));
            this.color4Box5.Name = "color4Box5";
            this.toolTip1.SetToolTip(this.color4Box5, resources.GetString("color4Box5.ToolTip"));
            this.color4Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box5
            // 
            resources.ApplyResources(this.color3Box5, "color3Box5");
            this.color3Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.color3Box5.Name = "color3Box5";
            this.toolTip1.SetToolTip(this.color3Box5, resources.GetString("color3Box5.ToolTip"));
            this.color3Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box5
            // 
            resources.ApplyResources(this.color2Box5, "color2Box5");
            this.color2Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(12)))), ((int)(((byte)(12)))));
            this.color2Box5.Name = "color2Box5";
            this.toolTip1.SetToolTip(this.color2Box5, resources.GetString("color2Box5.ToolTip"));
            this.color2Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box5
            // 
            resources.ApplyResources(this.color1Box5, "color1Box5");
            this.color1Box5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.color1Box5.Name = "color1Box5";
            this.toolTip1.SetToolTip(this.color1Box5, resources.GetString("color1Box5.ToolTip"));
            this.color1Box5.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box5.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box5.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box5.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color14Box4
            // 
            resources.ApplyResources(this.color14Box4, "color14Box4");
            this.color14Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(0)))), ((int)(((byte)(95)))));
            this.color14Box4.Name = "color14Box4";
            this.toolTip1.SetToolTip(this.color14Box4, resources.GetString("color14Box4.ToolTip"));
            this.color14Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box4
            // 
            resources.ApplyResources(this.color13Box4, "color13Box4");
            this.color13Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(0)))), ((int)(((byte)(191)))));
            this.color13Box4.Name = "color13Box4";
            this.toolTip1.SetToolTip(this.color13Box4, resources.GetString("color13Box4.ToolTip"));
            this.color13Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box4
            // 
            resources.ApplyResources(this.color12Box4, "color12Box4");
            this.color12Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(0)))), ((int)(((byte)(191)))));
            this.color12Box4.Name = "color12Box4";
            this.toolTip1.SetToolTip(this.color12Box4, resources.GetString("color12Box4.ToolTip"));
            this.color12Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box4
            // 
            resources.ApplyResources(this.color11Box4, "color11Box4");
            this.color11Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(191)))));
            this.color11Box4.Name = "color11Box4";
            this.toolTip1.SetToolTip(this.color11Box4, resources.GetString("color11Box4.ToolTip"));
            this.color11Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box4
            // 
            resources.ApplyResources(this.color10Box4, "color10Box4");
            this.color10Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(95)))), ((int)(((byte)(191)))));
            this.color10Box4.Name = "color10Box4";
            this.toolTip1.SetToolTip(this.color10Box4, resources.GetString("color10Box4.ToolTip"));
            this.color10Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box4
            // 
            resources.ApplyResources(this.color9Box4, "color9Box4");
            this.color9Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.color9Box4.Name = "color9Box4";
            this.toolTip1.SetToolTip(this.color9Box4, resources.GetString("color9Box4.ToolTip"));
            this.color9Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box4
            // 
            resources.ApplyResources(this.color8Box4, "color8Box4");
            this.color8Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(191)))), ((int)(((byte)(95)))));
            this.color8Box4.Name = "color8Box4";
            this.toolTip1.SetToolTip(this.color8Box4, resources.GetString("color8Box4.ToolTip"));
            this.color8Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box4
            // 
            resources.ApplyResources(this.color7Box4, "color7Box4");
            this.color7Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(191)))), ((int)(((byte)(0)))));
            this.color7Box4.Name = "color7Box4";
            this.toolTip1.SetToolTip(this.color7Box4, resources.GetString("color7Box4.ToolTip"));
            this.color7Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box4
            // 
            resources.ApplyResources(this.color6Box4, "color6Box4");
            this.color6Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(191)))), ((int)(((byte)(0)))));
            this.color6Box4.Name = "color6Box4";
            this.toolTip1.SetToolTip(this.color6Box4, resources.GetString("color6Box4.ToolTip"));
            this.color6Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box4
            // 
            resources.ApplyResources(this.color5Box4, "color5Box4");
            this.color5Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(0)))));
            this.color5Box4.Name = "color5Box4";
            this.toolTip1.SetToolTip(this.color5Box4, resources.GetString("color5Box4.ToolTip"));
            this.color5Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box4
            // 
            resources.ApplyResources(this.color4Box4, "color4Box4");
            this.color4Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(95)))), ((int)(((byte)(0)))));
            this.color4Box4.Name = "color4Box4";
            this.toolTip1.SetToolTip(this.color4Box4, resources.GetString("color4Box4.ToolTip"));
            this.color4Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box4
            // 
            resources.ApplyResources(this.color3Box4, "color3Box4");
            this.color3Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.color3Box4.Name = "color3Box4";
            this.toolTip1.SetToolTip(this.color3Box4, resources.GetString("color3Box4.ToolTip"));
            this.color3Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box4
            // 
            resources.ApplyResources(this.color2Box4, "color2Box4");
            this.color2Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(38)))));
            this.color2Box4.Name = "color2Box4";
            this.toolTip1.SetToolTip(this.color2Box4, resources.GetString("color2Box4.ToolTip"));
            this.color2Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box4
            // 
            resources.ApplyResources(this.color1Box4, "color1Box4");
            this.color1Box4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(153)))), ((int)(((byte)(153)))));
            this.color1Box4.Name = "color1Box4";
            this.toolTip1.SetToolTip(this.color1Box4, resources.GetString("color1Box4.ToolTip"));
            this.color1Box4.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box4.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box4.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box4.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color14Box3
            // 
            resources.ApplyResources(this.color14Box3, "color14Box3");
            this.color14Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(63)))), ((int)(((byte)(159)))));
            this.color14Box3.Name = "color14Box3";
            this.toolTip1.SetToolTip(this.color14Box3, resources.GetString("color14Box3.ToolTip"));
            this.color14Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box3
            // 
            resources.ApplyResources(this.color13Box3, "color13Box3");
            this.color13Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(63)))), ((int)(((byte)(255)))));
            this.color13Box3.Name = "color13Box3";
            this.toolTip1.SetToolTip(this.color13Box3, resources.GetString("color13Box3.ToolTip"));
            this.color13Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box3
            // 
            resources.ApplyResources(this.color12Box3, "color12Box3");
            this.color12Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(63)))), ((int)(((byte)(255)))));
            this.color12Box3.Name = "color12Box3";
            this.toolTip1.SetToolTip(this.color12Box3, resources.GetString("color12Box3.ToolTip"));
            this.color12Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box3
            // 
            resources.ApplyResources(this.color11Box3, "color11Box3");
            this.color11Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(63)))), ((int)(((byte)(255)))));
            this.color11Box3.Name = "color11Box3";
            this.toolTip1.SetToolTip(this.color11Box3, resources.GetString("color11Box3.ToolTip"));
            this.color11Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box3
            // 
            resources.ApplyResources(this.color10Box3, "color10Box3");
            this.color10Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(159)))), ((int)(((byte)(255)))));
            this.color10Box3.Name = "color10Box3";
            this.toolTip1.SetToolTip(this.color10Box3, resources.GetString("color10Box3.ToolTip"));
            this.color10Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box3
            // 
            resources.ApplyResources(this.color9Box3, "color9Box3");
            this.color9Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.color9Box3.Name = "color9Box3";
            this.toolTip1.SetToolTip(this.color9Box3, resources.GetString("color9Box3.ToolTip"));
            this.color9Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box3
            // 
            resources.ApplyResources(this.color8Box3, "color8Box3");
            this.color8Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(255)))), ((int)(((byte)(159)))));
            this.color8Box3.Name = "color8Box3";
            this.toolTip1.SetToolTip(this.color8Box3, resources.GetString("color8Box3.ToolTip"));
            this.color8Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box3
            // 
            resources.ApplyResources(this.color7Box3, "color7Box3");
            this.color7Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(255)))), ((int)(((byte)(63)))));
            this.color7Box3.Name = "color7Box3";
            this.toolTip1.SetToolTip(this.color7Box3, resources.GetString("color7Box3.ToolTip"));
            this.color7Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box3
            // 
            resources.ApplyResources(this.color6Box3, "color6Box3");
            this.color6Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(255)))), ((int)(((byte)(63)))));
            this.color6Box3.Name = "color6Box3";
            this.toolTip1.SetToolTip(this.color6Box3, resources.GetString("color6Box3.ToolTip"));
            this.color6Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box3
            // 
            resources.ApplyResources(this.color5Box3, "color5Box3");
            this.color5Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(63)))));
            this.color5Box3.Name = "color5Box3";
            this.toolTip1.SetToolTip(this.color5Box3, resources.GetString("color5Box3.ToolTip"));
            this.color5Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box3
            // 
            resources.ApplyResources(this.color4Box3, "color4Box3");
            this.color4Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(159)))), ((int)(((byte)(63)))));
            this.color4Box3.Name = "color4Box3";
            this.toolTip1.SetToolTip(this.color4Box3, resources.GetString("color4Box3.ToolTip"));
            this.color4Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box3
            // 
            resources.ApplyResources(this.color3Box3, "color3Box3");
            this.color3Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(63)))), ((int)(((byte)(63)))));
            this.color3Box3.Name = "color3Box3";
            this.toolTip1.SetToolTip(this.color3Box3, resources.GetString("color3Box3.ToolTip"));
            this.color3Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box3
            // 
            resources.ApplyResources(this.color2Box3, "color2Box3");
            this.color2Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(63)))), ((int)(((byte)(63)))));
            this.color2Box3.Name = "color2Box3";
            this.toolTip1.SetToolTip(this.color2Box3, resources.GetString("color2Box3.ToolTip"));
            this.color2Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box3
            // 
            resources.ApplyResources(this.color1Box3, "color1Box3");
            this.color1Box3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(178)))), ((int)(((byte)(178)))), ((int)(((byte)(178)))));
            this.color1Box3.Name = "color1Box3";
            this.toolTip1.SetToolTip(this.color1Box3, resources.GetString("color1Box3.ToolTip"));
            this.color1Box3.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box3.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box3.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box3.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color14Box2
            // 
            resources.ApplyResources(this.color14Box2, "color14Box2");
            this.color14Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(127)))), ((int)(((byte)(191)))));
            this.color14Box2.Name = "color14Box2";
            this.toolTip1.SetToolTip(this.color14Box2, resources.GetString("color14Box2.ToolTip"));
            this.color14Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box2
            // 
            resources.ApplyResources(this.color13Box2, "color13Box2");
            this.color13Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.color13Box2.Name = "color13Box2";
            this.toolTip1.SetToolTip(this.color13Box2, resources.GetString("color13Box2.ToolTip"));
            this.color13Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box2
            // 
            resources.ApplyResources(this.color12Box2, "color12Box2");
            this.color12Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.color12Box2.Name = "color12Box2";
            this.toolTip1.SetToolTip(this.color12Box2, resources.GetString("color12Box2.ToolTip"));
            this.color12Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box2
            // 
            resources.ApplyResources(this.color11Box2, "color11Box2");
            this.color11Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.color11Box2.Name = "color11Box2";
            this.toolTip1.SetToolTip(this.color11Box2, resources.GetString("color11Box2.ToolTip"));
            this.color11Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box2
            // 
            resources.ApplyResources(this.color10Box2, "color10Box2");
            this.color10Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(191)))), ((int)(((byte)(255)))));
            this.color10Box2.Name = "color10Box2";
            this.toolTip1.SetToolTip(this.color10Box2, resources.GetString("color10Box2.ToolTip"));
            this.color10Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box2
            // 
            resources.ApplyResources(this.color9Box2, "color9Box2");
            this.color9Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.color9Box2.Name = "color9Box2";
            this.toolTip1.SetToolTip(this.color9Box2, resources.GetString("color9Box2.ToolTip"));
            this.color9Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box2
            // 
            resources.ApplyResources(this.color8Box2, "color8Box2");
            this.color8Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(191)))));
            this.color8Box2.Name = "color8Box2";
            this.toolTip1.SetToolTip(this.color8Box2, resources.GetString("color8Box2.ToolTip"));
            this.color8Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box2
            // 
            resources.ApplyResources(this.color7Box2, "color7Box2");
            this.color7Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(127)))));
            this.color7Box2.Name = "color7Box2";
            this.toolTip1.SetToolTip(this.color7Box2, resources.GetString("color7Box2.ToolTip"));
            this.color7Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box2
            // 
            resources.ApplyResources(this.color6Box2, "color6Box2");
            this.color6Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(255)))), ((int)(((byte)(127)))));
            this.color6Box2.Name = "color6Box2";
            this.toolTip1.SetToolTip(this.color6Box2, resources.GetString("color6Box2.ToolTip"));
            this.color6Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box2
            // 
            resources.ApplyResources(this.color5Box2, "color5Box2");
            this.color5Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(127)))));
            this.color5Box2.Name = "color5Box2";
            this.toolTip1.SetToolTip(this.color5Box2, resources.GetString("color5Box2.ToolTip"));
            this.color5Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box2
            // 
            resources.ApplyResources(this.color4Box2, "color4Box2");
            this.color4Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(127)))));
            this.color4Box2.Name = "color4Box2";
            this.toolTip1.SetToolTip(this.color4Box2, resources.GetString("color4Box2.ToolTip"));
            this.color4Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box2
            // 
            resources.ApplyResources(this.color3Box2, "color3Box2");
            this.color3Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.color3Box2.Name = "color3Box2";
            this.toolTip1.SetToolTip(this.color3Box2, resources.GetString("color3Box2.ToolTip"));
            this.color3Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box2
            // 
            resources.ApplyResources(this.color2Box2, "color2Box2");
            this.color2Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(89)))), ((int)(((byte)(89)))));
            this.color2Box2.Name = "color2Box2";
            this.toolTip1.SetToolTip(this.color2Box2, resources.GetString("color2Box2.ToolTip"));
            this.color2Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box2
            // 
            resources.ApplyResources(this.color1Box2, "color1Box2");
            this.color1Box2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(205)))));
            this.color1Box2.Name = "color1Box2";
            this.toolTip1.SetToolTip(this.color1Box2, resources.GetString("color1Box2.ToolTip"));
            this.color1Box2.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box2.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box2.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box2.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color14Box1
            // 
            resources.ApplyResources(this.color14Box1, "color14Box1");
            this.color14Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(223)))));
            this.color14Box1.Name = "color14Box1";
            this.toolTip1.SetToolTip(this.color14Box1, resources.GetString("color14Box1.ToolTip"));
            this.color14Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box1
            // 
            resources.ApplyResources(this.color13Box1, "color13Box1");
            this.color13Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(255)))));
            this.color13Box1.Name = "color13Box1";
            this.toolTip1.SetToolTip(this.color13Box1, resources.GetString("color13Box1.ToolTip"));
            this.color13Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box1
            // 
            resources.ApplyResources(this.color12Box1, "color12Box1");
            this.color12Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(191)))), ((int)(((byte)(255)))));
            this.color12Box1.Name = "color12Box1";
            this.toolTip1.SetToolTip(this.color12Box1, resources.GetString("color12Box1.ToolTip"));
            this.color12Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box1
            // 
            resources.ApplyResources(this.color11Box1, "color11Box1");
            this.color11Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(255)))));
            this.color11Box1.Name = "color11Box1";
            this.toolTip1.SetToolTip(this.color11Box1, resources.GetString("color11Box1.ToolTip"));
            this.color11Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box1
            // 
            resources.ApplyResources(this.color10Box1, "color10Box1");
            this.color10Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(223)))), ((int)(((byte)(255)))));
            this.color10Box1.Name = "color10Box1";
            this.toolTip1.SetToolTip(this.color10Box1, resources.GetString("color10Box1.ToolTip"));
            this.color10Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box1
            // 
            resources.ApplyResources(this.color9Box1, "color9Box1");
            this.color9Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.color9Box1.Name = "color9Box1";
            this.toolTip1.SetToolTip(this.color9Box1, resources.GetString("color9Box1.ToolTip"));
            this.color9Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box1
            // 
            resources.ApplyResources(this.color8Box1, "color8Box1");
            this.color8Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(255)))), ((int)(((byte)(223)))));
            this.color8Box1.Name = "color8Box1";
            this.toolTip1.SetToolTip(this.color8Box1, resources.GetString("color8Box1.ToolTip"));
            this.color8Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box1
            // 
            resources.ApplyResources(this.color7Box1, "color7Box1");
            this.color7Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(255)))), ((int)(((byte)(191)))));
            this.color7Box1.Name = "color7Box1";
            this.toolTip1.SetToolTip(this.color7Box1, resources.GetString("color7Box1.ToolTip"));
            this.color7Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box1
            // 
            resources.ApplyResources(this.color6Box1, "color6Box1");
            this.color6Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(255)))), ((int)(((byte)(191)))));
            this.color6Box1.Name = "color6Box1";
            this.toolTip1.SetToolTip(this.color6Box1, resources.GetString("color6Box1.ToolTip"));
            this.color6Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box1
            // 
            resources.ApplyResources(this.color5Box1, "color5Box1");
            this.color5Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(191)))));
            this.color5Box1.Name = "color5Box1";
            this.toolTip1.SetToolTip(this.color5Box1, resources.GetString("color5Box1.ToolTip"));
            this.color5Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box1
            // 
            resources.ApplyResources(this.color4Box1, "color4Box1");
            this.color4Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(191)))));
            this.color4Box1.Name = "color4Box1";
            this.toolTip1.SetToolTip(this.color4Box1, resources.GetString("color4Box1.ToolTip"));
            this.color4Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box1
            // 
            resources.ApplyResources(this.color3Box1, "color3Box1");
            this.color3Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
            this.color3Box1.Name = "color3Box1";
            this.toolTip1.SetToolTip(this.color3Box1, resources.GetString("color3Box1.ToolTip"));
            this.color3Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box1
            // 
            resources.ApplyResources(this.color2Box1, "color2Box1");
            this.color2Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(114)))), ((int)(((byte)(114)))), ((int)(((byte)(114)))));
            this.color2Box1.Name = "color2Box1";
            this.toolTip1.SetToolTip(this.color2Box1, resources.GetString("color2Box1.ToolTip"));
            this.color2Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box1
            // 
            resources.ApplyResources(this.color1Box1, "color1Box1");
            this.color1Box1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.color1Box1.Name = "color1Box1";
            this.toolTip1.SetToolTip(this.color1Box1, resources.GetString("color1Box1.ToolTip"));
            this.color1Box1.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box1.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box1.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box1.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color14Box
            // 
            resources.ApplyResources(this.color14Box, "color14Box");
            this.color14Box.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(0)))), ((int)(((byte)(127)))));
            this.color14Box.Name = "color14Box";
            this.toolTip1.SetToolTip(this.color14Box, resources.GetString("color14Box.ToolTip"));
            this.color14Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color14Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color14Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color14Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color13Box
            // 
            resources.ApplyResources(this.color13Box, "color13Box");
            this.color13Box.BackColor = System.Drawing.Color.Fuchsia;
            this.color13Box.Name = "color13Box";
            this.toolTip1.SetToolTip(this.color13Box, resources.GetString("color13Box.ToolTip"));
            this.color13Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color13Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color13Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color13Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color12Box
            // 
            resources.ApplyResources(this.color12Box, "color12Box");
            this.color12Box.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
            this.color12Box.Name = "color12Box";
            this.toolTip1.SetToolTip(this.color12Box, resources.GetString("color12Box.ToolTip"));
            this.color12Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color12Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color12Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color12Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color11Box
            // 
            resources.ApplyResources(this.color11Box, "color11Box");
            this.color11Box.BackColor = System.Drawing.Color.Blue;
            this.color11Box.Name = "color11Box";
            this.toolTip1.SetToolTip(this.color11Box, resources.GetString("color11Box.ToolTip"));
            this.color11Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color11Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color11Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color11Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color10Box
            // 
            resources.ApplyResources(this.color10Box, "color10Box");
            this.color10Box.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.color10Box.Name = "color10Box";
            this.toolTip1.SetToolTip(this.color10Box, resources.GetString("color10Box.ToolTip"));
            this.color10Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color10Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color10Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color10Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color9Box
            // 
            resources.ApplyResources(this.color9Box, "color9Box");
            this.color9Box.BackColor = System.Drawing.Color.Cyan;
            this.color9Box.Name = "color9Box";
            this.toolTip1.SetToolTip(this.color9Box, resources.GetString("color9Box.ToolTip"));
            this.color9Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color9Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color9Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color9Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color8Box
            // 
            resources.ApplyResources(this.color8Box, "color8Box");
            this.color8Box.BackColor = System.Drawing.Color.SpringGreen;
            this.color8Box.Name = "color8Box";
            this.toolTip1.SetToolTip(this.color8Box, resources.GetString("color8Box.ToolTip"));
            this.color8Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color8Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color8Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color8Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color7Box
            // 
            resources.ApplyResources(this.color7Box, "color7Box");
            this.color7Box.BackColor = System.Drawing.Color.Lime;
            this.color7Box.Name = "color7Box";
            this.toolTip1.SetToolTip(this.color7Box, resources.GetString("color7Box.ToolTip"));
            this.color7Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color7Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color7Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color7Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color6Box
            // 
            resources.ApplyResources(this.color6Box, "color6Box");
            this.color6Box.BackColor = System.Drawing.Color.Chartreuse;
            this.color6Box.Name = "color6Box";
            this.toolTip1.SetToolTip(this.color6Box, resources.GetString("color6Box.ToolTip"));
            this.color6Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color6Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color6Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color6Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color5Box
            // 
            resources.ApplyResources(this.color5Box, "color5Box");
            this.color5Box.BackColor = System.Drawing.Color.Yellow;
            this.color5Box.Name = "color5Box";
            this.toolTip1.SetToolTip(this.color5Box, resources.GetString("color5Box.ToolTip"));
            this.color5Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color5Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color5Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color5Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color4Box
            // 
            resources.ApplyResources(this.color4Box, "color4Box");
            this.color4Box.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(127)))), ((int)(((byte)(0)))));
            this.color4Box.Name = "color4Box";
            this.toolTip1.SetToolTip(this.color4Box, resources.GetString("color4Box.ToolTip"));
            this.color4Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color4Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color4Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color4Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color3Box
            // 
            resources.ApplyResources(this.color3Box, "color3Box");
            this.color3Box.BackColor = System.Drawing.Color.Red;
            this.color3Box.Name = "color3Box";
            this.toolTip1.SetToolTip(this.color3Box, resources.GetString("color3Box.ToolTip"));
            this.color3Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color3Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color3Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color3Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color2Box
            // 
            resources.ApplyResources(this.color2Box, "color2Box");
            this.color2Box.BackColor = System.Drawing.Color.Black;
            this.color2Box.Name = "color2Box";
            this.toolTip1.SetToolTip(this.color2Box, resources.GetString("color2Box.ToolTip"));
            this.color2Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color2Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color2Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color2Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // color1Box
            // 
            resources.ApplyResources(this.color1Box, "color1Box");
            this.color1Box.BackColor = System.Drawing.Color.White;
            this.color1Box.Name = "color1Box";
            this.toolTip1.SetToolTip(this.color1Box, resources.GetString("color1Box.ToolTip"));
            this.color1Box.Click += new System.EventHandler(this.ColorBox_Click);
            this.color1Box.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorBox_Paint);
            this.color1Box.MouseEnter += new System.EventHandler(this.ColorBox_MouseEnter);
            this.color1Box.MouseLeave += new System.EventHandler(this.ColorBox_MouseLeave);
            // 
            // RGBColorPalette
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControlColorSet);
            this.Controls.Add(this.recentBox14);
            this.Controls.Add(this.recentBox13);
            this.Controls.Add(this.recentBox12);
            this.Controls.Add(this.recentBox11);
            this.Controls.Add(this.recentBox10);
            this.Controls.Add(this.recentBox9);
            this.Controls.Add(this.recentBox8);
            this.Controls.Add(this.recentBox7);
            this.Controls.Add(this.recentBox6);
            this.Controls.Add(this.recentBox5);
            this.Controls.Add(this.recentBox4);
            this.Controls.Add(this.recentBox3);
            this.Controls.Add(this.recentBox2);
            this.Controls.Add(this.recentBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.otherBox);
            this.Controls.Add(this.zeroBox);
            this.Name = "RGBColorPalette";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.tabControlColorSet.ResumeLayout(false);
            this.tabPageStandard.ResumeLayout(false);
            this.panelColors.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label zeroBox;
        private System.Windows.Forms.Label otherBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label recentBox1;
        private System.Windows.Forms.Label recentBox2;
        private System.Windows.Forms.Label recentBox3;
        private System.Windows.Forms.Label recentBox4;
        private System.Windows.Forms.Label recentBox5;
        private System.Windows.Forms.Label recentBox6;
        private System.Windows.Forms.Label recentBox7;
        private System.Windows.Forms.Label recentBox8;
        private System.Windows.Forms.Label recentBox9;
        private System.Windows.Forms.Label recentBox10;
        private System.Windows.Forms.Label recentBox11;
        private System.Windows.Forms.Label recentBox12;
        private System.Windows.Forms.Label recentBox13;
        private System.Windows.Forms.Label recentBox14;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TabControl tabControlColorSet;
        private System.Windows.Forms.TabPage tabPageStandard;
        private System.Windows.Forms.Panel panelColors;
        private System.Windows.Forms.Label color14Box5;
        private System.Windows.Forms.Label color13Box5;
        private System.Windows.Forms.Label color12Box5;
        private System.Windows.Forms.Label color11Box5;
        private System.Windows.Forms.Label color10Box5;
        private System.Windows.Forms.Label color9Box5;
        private System.Windows.Forms.Label color8Box5;
        private System.Windows.Forms.Label color7Box5;
        private System.Windows.Forms.Label color6Box5;
        private System.Windows.Forms.Label color5Box5;
        private System.Windows.Forms.Label color4Box5;
        private System.Windows.Forms.Label color3Box5;
        private System.Windows.Forms.Label color2Box5;
        private System.Windows.Forms.Label color1Box5;
        private System.Windows.Forms.Label color14Box4;
        private System.Windows.Forms.Label color13Box4;
        private System.Windows.Forms.Label color12Box4;
        private System.Windows.Forms.Label color11Box4;
        private System.Windows.Forms.Label color10Box4;
        private System.Windows.Forms.Label color9Box4;
        private System.Windows.Forms.Label color8Box4;
        private System.Windows.Forms.Label color7Box4;
        private System.Windows.Forms.Label color6Box4;
        private System.Windows.Forms.Label color5Box4;
        private System.Windows.Forms.Label color4Box4;
        private System.Windows.Forms.Label color3Box4;
        private System.Windows.Forms.Label color2Box4;
        private System.Windows.Forms.Label color1Box4;
        private System.Windows.Forms.Label color14Box3;
        private System.Windows.Forms.Label color13Box3;
        private System.Windows.Forms.Label color12Box3;
        private System.Windows.Forms.Label color11Box3;
        private System.Windows.Forms.Label color10Box3;
        private System.Windows.Forms.Label color9Box3;
        private System.Windows.Forms.Label color8Box3;
        private System.Windows.Forms.Label color7Box3;
        private System.Windows.Forms.Label color6Box3;
        private System.Windows.Forms.Label color5Box3;
        private System.Windows.Forms.Label color4Box3;
        private System.Windows.Forms.Label color3Box3;
        private System.Windows.Forms.Label color2Box3;
        private System.Windows.Forms.Label color1Box3;
        private System.Windows.Forms.Label color14Box2;
        private System.Windows.Forms.Label color13Box2;
        private System.Windows.Forms.Label color12Box2;
        private System.Windows.Forms.Label color11Box2;
        private System.Windows.Forms.Label color10Box2;
        private System.Windows.Forms.Label color9Box2;
        private System.Windows.Forms.Label color8Box2;
        private System.Windows.Forms.Label color7Box2;
        private System.Windows.Forms.Label color6Box2;
        private System.Windows.Forms.Label color5Box2;
        private System.Windows.Forms.Label color4Box2;
        private System.Windows.Forms.Label color3Box2;
        private System.Windows.Forms.Label color2Box2;
        private System.Windows.Forms.Label color1Box2;
        private System.Windows.Forms.Label color14Box1;
        private System.Windows.Forms.Label color13Box1;
        private System.Windows.Forms.Label color12Box1;
        private System.Windows.Forms.Label color11Box1;
        private System.Windows.Forms.Label color10Box1;
        private System.Windows.Forms.Label color9Box1;
        private System.Windows.Forms.Label color8Box1;
        private System.Windows.Forms.Label color7Box1;
        private System.Windows.Forms.Label color6Box1;
        private System.Windows.Forms.Label color5Box1;
        private System.Windows.Forms.Label color4Box1;
        private System.Windows.Forms.Label color3Box1;
        private System.Windows.Forms.Label color2Box1;
        private System.Windows.Forms.Label color1Box1;
        private System.Windows.Forms.Label color14Box;
        private System.Windows.Forms.Label color13Box;
        private System.Windows.Forms.Label color12Box;
        private System.Windows.Forms.Label color11Box;
        private System.Windows.Forms.Label color10Box;
        private System.Windows.Forms.Label color9Box;
        private System.Windows.Forms.Label color8Box;
        private System.Windows.Forms.Label color7Box;
        private System.Windows.Forms.Label color6Box;
        private System.Windows.Forms.Label color5Box;
        private System.Windows.Forms.Label color4Box;
        private System.Windows.Forms.Label color3Box;
        private System.Windows.Forms.Label color2Box;
        private System.Windows.Forms.Label color1Box;
    }
}
