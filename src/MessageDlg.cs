using System;
using System.Drawing;
using System.Windows.Forms;

namespace NumPlace
{
    // 出題設定ダイアログ：パズルの型 (Form1.pLevel) と出題方法 (Form1.autoMode) を選ぶ
    public class MessageDlg : Form
    {
        private RadioButton[] levelButton;
        private RadioButton[] modeButton;

        public MessageDlg(Form1 form)
        {
            Text = "出題設定";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 230);

            GroupBox levelGroup = new GroupBox();
            levelGroup.Text = "パズルの型";
            levelGroup.SetBounds(10, 10, 135, 120);
            levelButton = new RadioButton[3];
            string[] levels = { "数値型", "方陣型", "暗号型" };
            for (int i = 0; i < levelButton.Length; i++)
            {
                levelButton[i] = new RadioButton();
                levelButton[i].Text = levels[i];
                levelButton[i].SetBounds(10, 25 + i * 30, 115, 24);
                levelGroup.Controls.Add(levelButton[i]);
            }
            levelButton[Form1.pLevel].Checked = true;

            GroupBox modeGroup = new GroupBox();
            modeGroup.Text = "出題方法";
            modeGroup.SetBounds(155, 10, 135, 120);
            modeButton = new RadioButton[3];
            string[] modes = { "ランダムパターン", "登録パターン", "サンプルパズル" };
            for (int i = 0; i < modeButton.Length; i++)
            {
                modeButton[i] = new RadioButton();
                modeButton[i].Text = modes[i];
                modeButton[i].SetBounds(10, 25 + i * 30, 115, 24);
                modeGroup.Controls.Add(modeButton[i]);
            }
            modeButton[Form1.autoMode].Checked = true;
            // 描いたパターンから出題するときは出題方法を選べない
            modeGroup.Enabled = Form1.placeMode != 3;

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(110, 180, 85, 30);
            okButton.Click += new EventHandler(okButton_Click);

            Button cancelButton = new Button();
            cancelButton.Text = "キャンセル";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(205, 180, 85, 30);

            Controls.AddRange(new Control[] { levelGroup, modeGroup, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < levelButton.Length; i++)
            {
                if (levelButton[i].Checked) Form1.pLevel = i;
                if (modeButton[i].Checked) Form1.autoMode = i;
            }
        }
    }
}
