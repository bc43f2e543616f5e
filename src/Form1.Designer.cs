namespace NumPlace
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton = new System.Windows.Forms.ToolStripButton[12];
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.button = new System.Windows.Forms.Button[16];
            textBox = new System.Windows.Forms.Label[gridDimension * gridDimension];
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // toolStripButton
            //
            string[] toolText = { "読込", "保存", "ページ設定", "プレビュー", "印刷", "元に戻す", "やり直し", "次の解答可能マス", "ヒント", "中止", "ヘルプ", "終了" };
            System.EventHandler[] toolClick = {
                this.読込ToolStripMenuItem_Click, this.保存ToolStripMenuItem_Click, this.ページ設定ToolStripMenuItem_Click,
                this.プレビューToolStripMenuItem_Click, this.印刷ToolStripMenuItem_Click, this.toolStripButton5_Click,
                this.toolStripButton6_Click, this.toolStripButton7_Click, this.toolStripButton8_Click,
                this.toolStripButton9_Click, this.toolStripButton10_Click, this.toolStripButton11_Click };
            for (int i = 0; i < this.toolStripButton.Length; i++)
            {
                this.toolStripButton[i] = new System.Windows.Forms.ToolStripButton();
                this.toolStripButton[i].DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
                this.toolStripButton[i].Name = "toolStripButton" + i;
                this.toolStripButton[i].Text = toolText[i];
                this.toolStripButton[i].Click += toolClick[i];
            }
            //
            // toolStripComboBox1
            //
            this.toolStripComboBox1.Items.AddRange(this.toolStripComboBox1_choices);
            this.toolStripComboBox1.Name = "toolStripComboBox1";
            this.toolStripComboBox1.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripComboBox1.Size = new System.Drawing.Size(110, 25);
            this.toolStripComboBox1.Text = "ヒントマスの数";
            this.toolStripComboBox1.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox1_SelectedIndexChanged);
            //
            // toolStrip1
            //
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripComboBox1, this.toolStripSeparator1,
                this.toolStripButton[0], this.toolStripButton[1], this.toolStripButton[2], this.toolStripButton[3], this.toolStripButton[4],
                this.toolStripSeparator2,
                this.toolStripButton[5], this.toolStripButton[6], this.toolStripButton[7], this.toolStripButton[8],
                this.toolStripSeparator3,
                this.toolStripButton[9], this.toolStripButton[10],
                this.toolStripSeparator7,
                this.toolStripButton[11] });
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(376, 25);
            this.toolStrip1.TabIndex = 0;
            //
            // button
            //
            string[] buttonText = { "自動出題", "入力出題(&M)", "パターン出題(&P)", "ステップ", "解答検証", "検証解除", "消去" };
            for (int i = 0; i < this.button.Length; i++)
            {
                this.button[i] = new System.Windows.Forms.Button();
                this.button[i].Name = "button" + i;
                this.button[i].TabIndex = i + 1;
                this.button[i].UseVisualStyleBackColor = true;
                if (i < 6)
                {
                    this.button[i].Size = new System.Drawing.Size(100, 24);
                    this.button[i].Text = buttonText[i];
                }
                else
                {
                    this.button[i].Size = i == 6 ? new System.Drawing.Size(38, 24) : new System.Drawing.Size(25, 24);
                    this.button[i].Text = i == 6 ? buttonText[6] : (i - 6).ToString();
                    this.button[i].Click += new System.EventHandler(this.button_Click);
                }
            }
            this.button[0].Click += new System.EventHandler(this.button0_Click);
            this.button[1].Click += new System.EventHandler(this.button1_Click);
            this.button[2].Click += new System.EventHandler(this.button2_Click);
            this.button[3].Click += new System.EventHandler(this.button3_Click);
            this.button[4].Click += new System.EventHandler(this.button4_Click);
            this.button[5].Click += new System.EventHandler(this.button5_Click);
            //
            // textBox
            //
            for (int i = 0; i < textBox.Length; i++)
            {
                textBox[i] = new System.Windows.Forms.Label();
                textBox[i].Name = "textBox" + i;
                textBox[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                textBox[i].TextChanged += new System.EventHandler(this.textBox_TextChanged);
                textBox[i].MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox_MouseDown);
            }
            //
            // timer1
            //
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabel1, this.toolStripStatusLabel2 });
            this.statusStrip1.Name = "statusStrip1";
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            //
            // Form1
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(376, 485);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "ナンプレ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // 矢印キーはフォーカス移動に使わず、選択マスの移動 (textBox_KeyDown) に渡す
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.Right || keyData == System.Windows.Forms.Keys.Left || keyData == System.Windows.Forms.Keys.Up || keyData == System.Windows.Forms.Keys.Down)
            {
                this.OnKeyDown(new System.Windows.Forms.KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
