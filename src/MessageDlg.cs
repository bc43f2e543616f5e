/*
 * Builds a dialog in code whose two radio groups start from Form1's static pLevel and autoMode,
 * and whose OK handler writes the checked indices back. Cancel writes nothing, because
 * okButton_Click is the only writer. When the mode group is disabled, its preselected button stays
 * checked, so OK stores the same autoMode again.
 */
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

            levelButton = new RadioButton[3];
            // Radio buttons are exclusive only within their own GroupBox, so choosing a level
            // never clears the mode.
            GroupBox levelGroup = NewGroup("パズルの型", 10, new string[] { "数値型", "方陣型", "暗号型" }, levelButton, Form1.pLevel);
            modeButton = new RadioButton[3];
            GroupBox modeGroup = NewGroup("出題方法", 155, new string[] { "ランダムパターン", "登録パターン", "サンプルパズル" }, modeButton, Form1.autoMode);
            // 描いたパターンから出題するときは出題方法を選べない
            modeGroup.Enabled = Form1.placeMode != 3;

            Button okButton = new Button();
            okButton.Text = "OK";
            // The dialog closes only after the click finishes, so okButton_Click has stored the
            // choices before the caller sees OK.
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

        /// <summary>
        /// Fills the caller's array in place; items needs at least buttons.Length entries, and
        /// selected must lie in 0..Length-1.
        /// </summary>
        private static GroupBox NewGroup(string text, int left, string[] items, RadioButton[] buttons, int selected)
        {
            GroupBox group = new GroupBox();
            group.Text = text;
            group.SetBounds(left, 10, 135, 120);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new RadioButton();
                buttons[i].Text = items[i];
                // Rows start at y=25 and are 30 px apart, so the third button spans 85 to 109,
                // inside the 120 px group.
                buttons[i].SetBounds(10, 25 + i * 30, 115, 24);
                group.Controls.Add(buttons[i]);
            }
            buttons[selected].Checked = true;
            return group;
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
