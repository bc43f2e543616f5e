/*
 * xUnit facts that each run inside Window.Run on the shared UI thread and use Form1 through its
 * toolbar, buttons, keys and dialogs. They check the startup layout and drawing, entering and
 * refusing digits, arrow-key wrapping, undo and redo, the solving timer, the help window and the
 * save prompt on exit. Most start with EnterPuzzle so the board holds Window.Puzzle.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static NumPlace.Tests.Window;

namespace NumPlace.Tests
{
    public class WindowTests
    {
        [Fact]
        public void StartShowsToolbarButtonsBoardAndStatusBar()
        {
            Run(form =>
            {
                foreach (string text in new[] { "読込", "保存", "ページ設定", "プレビュー", "印刷", "元に戻す", "やり直し", "次の解答可能マス", "ヒント", "中止", "ヘルプ", "終了" })
                    Tool(form, text);
                Assert.Equal("ヒントマスの数", Combo(form).Text);
                Assert.Equal(4, Combo(form).Items.Count);
                foreach (string text in new[] { "消去", "1", "5", "9", "自動出題", "入力出題(&M)", "パターン出題(&P)", "ステップ", "解答検証", "検証解除" })
                    Assert.True(Button(form, text).Visible);
                Assert.Equal(81, form.canvas.Controls.Count);
                Assert.Single(form.Controls.OfType<StatusStrip>());
                // 3×3 ブロックの境界線は太い線で描かれ、ブロック内の線は細い
                Bitmap board = (Bitmap)form.canvas.Image;
                // The cell pitch is the distance between the first two labels.
                int cell = Form1.textBox[1].Left - Form1.textBox[0].Left;
                System.Func<int, int> lineWidth = at => Enumerable.Range(at - 3, 7).Count(x => board.GetPixel(x, cell / 2).A == 255);
                Assert.Equal(2, lineWidth(3 * cell));
                Assert.Equal(2, lineWidth(6 * cell));
                Assert.Equal(1, lineWidth(cell));
            });
        }

        [Fact]
        public void PlayEntersClearsMovesAndRefuses()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(2); Key(form, Keys.D4);
                Click(3); Key(form, Keys.NumPad6);
                Assert.Equal("4", Form1.textBox[2].Text);
                Assert.Equal("6", Form1.textBox[3].Text);
                Key(form, Keys.Delete);
                Assert.Equal(string.Empty, Form1.textBox[3].Text);
                Key(form, Keys.D6); Key(form, Keys.Back);
                Assert.Equal(string.Empty, Form1.textBox[3].Text);
                Click(5); Click(Button(form, "8"));
                Assert.Equal("8", Form1.textBox[5].Text);
                Click(Button(form, "消去"));
                Assert.Equal(string.Empty, Form1.textBox[5].Text);

                // Row 0 of Puzzle already has a 5 in cell 0, so typing 5 in cell 5 shows this
                // message and leaves the cell empty.
                Assert.Equal("重複して 5 は使えません。", Message(form, () => Key(form, Keys.D5)));
                Assert.Equal(string.Empty, Form1.textBox[5].Text);
                // Cell 0 is a given, so typing 1 there keeps its 5.
                Click(0); Key(form, Keys.D1);
                Assert.Equal("5", Form1.textBox[0].Text);

                // 矢印キーは端で折り返す
                Color selected = SystemColors.GradientActiveCaption;
                // Cell 8 ends row 0, so Right moves the selection to cell 9 at the start of the
                // next row.
                Click(8); Key(form, Keys.Right);
                Assert.Equal(selected, Form1.textBox[9].BackColor);
                Assert.NotEqual(selected, Form1.textBox[8].BackColor);
                // Down from the last cell wraps to cell 0, and Up from 0 wraps back to 80.
                Click(80); Key(form, Keys.Down);
                Assert.Equal(selected, Form1.textBox[0].BackColor);
                Key(form, Keys.Up);
                Assert.Equal(selected, Form1.textBox[80].BackColor);
                Key(form, Keys.Right); Key(form, Keys.Left);
                Assert.Equal(selected, Form1.textBox[80].BackColor);
                Key(form, Keys.Left);
                Assert.Equal(selected, Form1.textBox[79].BackColor);
            });
        }

        [Fact]
        public void UndoAndRedoSeveralEntries()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(2); Key(form, Keys.D4);
                Click(3); Key(form, Keys.D6);
                Click(5); Key(form, Keys.D8);
                string typed = Board();
                Click(Tool(form, "元に戻す"));
                Click(Tool(form, "元に戻す"));
                // After two undos only the first entry remains: Puzzle characters 0..1, then "4"
                // in cell 2, the blank cell 3, the given 7, and the rest.
                Assert.Equal(Puzzle.Substring(0, 2) + "4.7" + Puzzle.Substring(5), Board());
                Click(Tool(form, "元に戻す"));
                Assert.Equal(Puzzle, Board());
                Assert.False(Tool(form, "元に戻す").Enabled);
                Click(Tool(form, "やり直し"));
                Click(Tool(form, "やり直し"));
                Click(Tool(form, "やり直し"));
                Assert.Equal(typed, Board());
                Assert.False(Tool(form, "やり直し").Enabled);

                // 最初の入力まで戻してから入れた値は、戻した位置に入る
                for (int i = 0; i < 3; i++) Click(Tool(form, "元に戻す"));
                // A new entry made after undoing everything; two undos bring the board back to
                // Puzzle.
                Click(7); Key(form, Keys.D1);
                Click(Tool(form, "元に戻す"));
                Click(Tool(form, "元に戻す"));
                Assert.Equal(Puzzle, Board());
            });
        }

        [Fact]
        public void TimerCountsAndCompletedBoardShowsTimeTaken()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                // After 2.2 s the elapsed time must already appear in the second status item.
                Thread.Sleep(2200);
                Pump();
                Assert.NotEqual(string.Empty, Status(form, 2));
                FillSolution(form);
                System.Text.RegularExpressions.Match taken = System.Text.RegularExpressions.Regex.Match(Status(form, 2), @"^所要時間: 00:(\d\d):(\d\d)$");
                Assert.True(taken.Success, Status(form, 2));
                // Minutes × 60 + seconds, for example 00:00:03 gives 3, must lie between 2 and 120
                // seconds.
                Assert.InRange(int.Parse(taken.Groups[1].Value) * 60 + int.Parse(taken.Groups[2].Value), 2, 120);
            });
        }

        [Fact]
        public void HelpOpensOnce()
        {
            Run(form =>
            {
                Click(Tool(form, "ヘルプ"));
                Click(Tool(form, "ヘルプ"));
                // Single fails if the two clicks left more than one visible help window.
                HelpDlg help = Application.OpenForms.OfType<HelpDlg>().Single(f => f.Visible);
                string text = help.Controls.OfType<TextBox>().Single().Text;
                Assert.Contains("自動出題", text);
                Assert.Contains("パターン出題", text);
            });
        }

        [Fact]
        public void ExitAsksToSaveThenCloses()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(2); Key(form, Keys.D4);
                // Cancel keeps the form open, and the status time still changes 1.2 s later, so
                // the clock keeps running.
                Assert.Equal("データを保存しますか？", Message(form, () => Click(Tool(form, "終了")), DialogResult.Cancel));
                Assert.False(form.IsDisposed);
                string time = Status(form, 2);
                Thread.Sleep(1200);
                Pump();
                Assert.NotEqual(time, Status(form, 2));
                // No closes the form without saving, and the form ends up disposed.
                Assert.Equal("データを保存しますか？", Message(form, () => Click(Tool(form, "終了")), DialogResult.No));
                Assert.True(form.IsDisposed);
            });
        }
    }
}
