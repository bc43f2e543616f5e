/*
 * Checks puzzle entry, step solving, hints, answer checking, automatic and pattern-based
 * generation, stopping a generator, and the stored puzzle tables, all through the live form.
 * Boards are 81-character row-major strings with '.' for a blank, and clue cells are told apart by
 * their LightSalmon background. AssertValid and CountSolutions apply the rules independently of
 * the form, using i/9 as the row, i%9 as the column, and i/27 with i%9/3 as the box. Results are
 * read only after WaitIdle, which gets a longer limit where a new puzzle is built.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static NumPlace.Tests.Window;

namespace NumPlace.Tests
{
    public class PuzzleTests
    {
        static readonly Color pattern = Color.LightSalmon;

        static void AssertValid(string board)
        {
            for (int i = 0; i < 81; i++)
                for (int j = i + 1; j < 81; j++)
                {
                    // Each pair is compared once (j > i), 3240 pairs in all. Cells 0 and 20 share
                    // a box because 0/27 = 20/27 = 0 and 0%9/3 = 20%9/3 = 0.
                    bool seen = i / 9 == j / 9 || i % 9 == j % 9 || (i / 27 == j / 27 && i % 9 / 3 == j % 9 / 3);
                    Assert.False(seen && board[i] != '.' && board[i] == board[j], "重複: " + i + ", " + j);
                }
        }

        [Fact]
        public void EnteredCluesBecomeReadOnlyPuzzle()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                // 51 blanks means Puzzle has 81 - 51 = 30 clues.
                Assert.Equal("空白マス数：51", Status(form, 1));
                Assert.Equal("入力出題(&M)", Button(form, "入力出題(&M)").Text);
                for (int i = 0; i < 81; i++)
                    Assert.Equal(Puzzle[i] != '.', Form1.textBox[i].BackColor == pattern);
            });
        }

        [Fact]
        public void FewCluesAreCompletedIntoAPuzzle()
        {
            Run(form =>
            {
                string clues = Puzzle.Substring(0, 21) + new string('.', 60);
                EnterPuzzle(form, clues);
                // 72 blanks means only 9 of the first 21 cells hold clues.
                Assert.Equal("空白マス数：72", Status(form, 1));
                Click(Button(form, "解答検証"));
                WaitIdle(form);
                string board = Board();
                Assert.DoesNotContain(".", board);
                AssertValid(board);
                // Cells that are blank in clues are masked to '.' on the board side, so only the
                // kept clues are compared, not the digits the check filled in.
                Assert.Equal(clues.Substring(0, 21), board.Substring(0, 21).Select((c, i) => clues[i] == '.' ? '.' : c).Aggregate("", (s, c) => s + c));
            });
        }

        [Fact]
        public void StepFillsOneDeducedCellInStepColour()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(Button(form, "ステップ"));
                WaitIdle(form);
                int[] filled = Enumerable.Range(0, 81).Where(i => Board()[i] != Puzzle[i]).ToArray();
                Assert.Single(filled);
                // The one changed cell must carry the solution's digit, drawn in Highlight.
                Assert.Equal(Solution[filled[0]], Board()[filled[0]]);
                Assert.Equal(SystemColors.Highlight, Form1.textBox[filled[0]].ForeColor);
            });
        }

        [Fact]
        public void NextSolvableCellMovesOnEachPress()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(Tool(form, "次の解答可能マス"));
                string first = Status(form, 1);
                Click(Tool(form, "次の解答可能マス"));
                string second = Status(form, 1);
                foreach (string found in new[] { first, second })
                {
                    Match m = Regex.Match(found, @"^\(解答可能マス\)(\d)行(\d)列$");
                    Assert.True(m.Success, found);
                    // The status gives a 1-based row and column; (row-1)*9 + col-1 maps 2行3列 to
                    // index 11, which must be blank in Puzzle.
                    Assert.Equal('.', Puzzle[(int.Parse(m.Groups[1].Value) - 1) * 9 + int.Parse(m.Groups[2].Value) - 1]);
                }
                Assert.NotEqual(first, second);
            });
        }

        [Fact]
        public void HintListsCandidatesOfSelectedCell()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(2);
                Click(Tool(form, "ヒント"));
                Assert.Equal("(ヒント)1行3列の候補：1, 2, 4", Status(form, 1));
            });
        }

        static void AssertHints(Form1 form, Dictionary<int, string> expected)
        {
            foreach (var cell in expected)
            {
                Click(cell.Key);
                Click(Tool(form, "ヒント"));
                Assert.Equal(cell.Value, Status(form, 1));
            }
        }

        // 基本の消去法で決まらないマスを、それぞれの原理が正解に決める
        [Fact]
        public void HintNamesTheRuleThatDecidesTheCell()
        {
            Run(form =>
            {
                EnterPuzzle(form, "1527....33476..1..6893..5...68.....1..3..64..5.4.....243...728682..63...976482315");
                AssertHints(form, new Dictionary<int, string>
                {
                    { 6, "(ヒント)1行7列の候補：6, 8, 9 (最適候補) 8 ← N国同盟原理" },
                    { 17, "(ヒント)2行9列の候補：8, 9 (最適候補) 9 ← 四辺形原理" },
                    { 16, "(ヒント)2行8列の候補：2, 9 (最適候補) 2 ← N択・リレー原理" },
                    { 23, "(ヒント)3行6列の候補：1, 4 (最適候補) 1 ← 2行・2列原理" },
                });
            });
        }

        // 前の候補や行の探索で残ったマスから連鎖を作らないので、原理で決まらないマスには原理を示さない
        [Fact]
        public void HintNamesNoRuleFromAnEarlierSearch()
        {
            Run(form =>
            {
                // For these cells only the candidate list is expected, with no chosen digit and no
                // rule.
                EnterPuzzle(form, "..5...1.8.4.3.1.5.9...6.7.4.2.8.6...6.9...8.5...4.7.6.5.6.7...3.8.9.4.1.4.3...9..");
                AssertHints(form, new Dictionary<int, string>
                {
                    { 33, "(ヒント)4行7列の候補：3, 4" },
                    { 25, "(ヒント)3行8列の候補：2, 3" },
                });
            });
        }

        [Fact]
        public void CheckAnswerPraisesThenClearsThenCorrects()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                FillSolution(form);
                Assert.Equal("正解!!", Message(form, () => { Click(Button(form, "解答検証")); WaitIdle(form); }));
                Click(Button(form, "検証解除"));
                Assert.Equal(Puzzle, Board());
                // Whatever digit is typed, the check must end on Solution and show both cells 2
                // and 3 in Highlight.
                Click(2); Key(form, Keys.D2);
                Click(Button(form, "解答検証"));
                WaitIdle(form);
                Assert.Equal(Solution, Board());
                Assert.Equal(SystemColors.Highlight, Form1.textBox[2].ForeColor);
                Assert.Equal(SystemColors.Highlight, Form1.textBox[3].ForeColor);
            });
        }

        [Fact]
        public void AutomaticNeedsBandAndCancelKeepsBoard()
        {
            Run(form =>
            {
                Assert.Equal("ヒントマスの数の選択肢からいずれかを選んで下さい。", Message(form, () => Click(Button(form, "自動出題"))));
                EnterPuzzle(form);
                Combo(form).SelectedIndex = 0;
                // Cancelling the dialog that follows must leave the entered puzzle untouched.
                OnDialog(form, d => Pressed(d, DialogResult.Cancel));
                Click(Button(form, "自動出題"));
                Assert.Equal(Puzzle, Board());
            });
        }

        /// <summary>
        /// Sets the band, pumps messages so the combo's change is handled, picks level and mode,
        /// starts generation and waits with a long limit.
        /// </summary>
        static void Automatic(Form1 form, int band, int level, int mode)
        {
            Combo(form).SelectedIndex = band;
            Pump();
            Settings(form, level, mode);
            Click(Button(form, "自動出題"));
            WaitIdle(form, 240);
        }

        [Fact]
        public void AutomaticSamplePuzzleIsInChosenBand()
        {
            Run(form =>
            {
                // Band 1 is 23 to 25 clues; level 1 and mode 2 are 方陣型 and サンプルパズル in MessageDlg's
                // order.
                Automatic(form, 1, 1, 2);
                Assert.InRange(Clues(), 23, 25);
                Assert.Equal("空白マス数：" + (81 - Clues()), Status(form, 1));
                for (int i = 0; i < 81; i++)
                    Assert.Equal(Form1.textBox[i].Text != string.Empty, Form1.textBox[i].BackColor == pattern);
                int clue = Enumerable.Range(0, 81).First(i => Form1.textBox[i].Text != string.Empty);
                string digit = Form1.textBox[clue].Text;
                // 消去 on a clue must not remove its digit.
                Click(clue); Click(Button(form, "消去"));
                Assert.Equal(digit, Form1.textBox[clue].Text);
                AssertValid(Board());
            });
        }

        [Fact]
        public void AutomaticRandomPatternPuzzleIsInChosenBand()
        {
            Run(form =>
            {
                // Band 0 is 26 to 33 clues; level 0 and mode 0 are 数値型 and ランダムパターン.
                Automatic(form, 0, 0, 0);
                Assert.InRange(Clues(), 26, 33);
                Assert.Equal("空白マス数：" + (81 - Clues()), Status(form, 1));
                AssertValid(Board());
            });
        }

        /// <summary>
        /// These 27 cells are point-symmetric: each c has 80 - c in the list (0 and 80, 4 and 76,
        /// with 40 in the centre), so 81 - 27 = 54 blanks are expected.
        /// </summary>
        static readonly int[] patternCells = { 0, 4, 8, 12, 14, 20, 22, 24, 28, 30, 32, 36, 38, 40, 42, 44, 48, 50, 52, 56, 58, 60, 66, 68, 72, 76, 80 };

        [Fact]
        public void PatternPuzzleFillsExactlyTheMarkedCells()
        {
            Run(form =>
            {
                Click(Button(form, "パターン出題(&P)"));
                foreach (int cell in patternCells.Where(c => c != 40 && c != 38)) Click(cell);
                // Cell 38 is clicked, then the selection moves right twice to 40 and Return marks
                // it, so keyboard marking is exercised too.
                Click(38); Key(form, Keys.Right); Key(form, Keys.Right); Key(form, Keys.Return);
                Settings(form, 0, 0);
                Click(Button(form, "パターン完了(&P)"));
                WaitIdle(form, 240);
                Assert.Equal(patternCells, Enumerable.Range(0, 81).Where(i => Board()[i] != '.'));
                Assert.Equal("空白マス数：54", Status(form, 1));
                AssertValid(Board());
            });
        }

        // 1 行目と 9 行目だけのパターンからは唯一解のパズルが作れないので、作業は中止するまで続く
        [Fact]
        public void StopEndsGenerationAndPatternResumes()
        {
            Run(form =>
            {
                Click(Button(form, "パターン出題(&P)"));
                // Marks cells 0 to 8 and their mirrors 80 to 72, which are rows 1 and 9.
                for (int cell = 0; cell < 9; cell++) { Click(cell); Click(80 - cell); }
                Settings(form, 0, 0);
                Click(Button(form, "パターン完了(&P)"));
                Thread.Sleep(500);
                Pump();
                Assert.False(Button(form, "自動出題").Enabled);
                Click(Tool(form, "中止"));
                WaitIdle(form);
                Assert.Equal("スレッドを中止しました。", Status(form, 1));
                Assert.True(Button(form, "自動出題").Enabled);

                // Pressing パターン出題 again offers to resume; the settings are chosen while that
                // prompt is open, before Yes is pressed.
                OnDialog(form, d =>
                {
                    Assert.Equal("中止した「パターン出題」を再開しますか？", Field<string>(d, "msgbox_text"));
                    Settings(form, 0, 0);
                    Pressed(d, DialogResult.Yes);
                });
                Click(Button(form, "パターン出題(&P)"));
                Thread.Sleep(500);
                Pump();
                Assert.False(Button(form, "自動出題").Enabled);
                Assert.True(Field<Thread>(form, "currentThread").IsAlive);
                Click(Tool(form, "中止"));
                WaitIdle(form);
                Assert.Equal("スレッドを中止しました。", Status(form, 1));
            });
        }

        // 登録パズルを SetSamplePuzzle と同じように組み立てる (前半の i 番目のマスの点対称のマスは末尾から i 番目の数字)
        static string Rebuild(int[] cells, int[] digits)
        {
            // When cells has k entries, digits has 2k entries, or 2k - 1 if the centre 40 is
            // included, since board[40] is then written twice with the same middle digit. For
            // example, cells {0, 4} with digits {1, 2, 3, 4} give board[0]=1, board[4]=2,
            // board[76]=3 and board[80]=4.
            char[] board = new string('.', 81).ToCharArray();
            for (int i = 0; i < cells.Length; i++)
            {
                board[cells[i]] = (char)('0' + digits[i]);
                board[80 - cells[i]] = (char)('0' + digits[digits.Length - 1 - i]);
            }
            return new string(board);
        }

        /// <summary>
        /// Backtracks from the first blank: each digit with no clash in its row, column or box is
        /// placed and the rest is counted recursively, stopping once count reaches limit. The blank
        /// is restored before returning, so the caller's board is unchanged.
        /// </summary>
        static int CountSolutions(char[] board, int limit)
        {
            int cell = System.Array.IndexOf(board, '.');
            if (cell < 0) return 1;
            int count = 0;
            for (char d = '1'; d <= '9' && count < limit; d++)
            {
                board[cell] = d;
                if (!Enumerable.Range(0, 81).Any(j => j != cell && board[j] == d &&
                    (j / 9 == cell / 9 || j % 9 == cell % 9 || (j / 27 == cell / 27 && j % 9 / 3 == cell % 9 / 3))))
                    count += CountSolutions(board, limit - count);
            }
            board[cell] = '.';
            return count;
        }

        [Fact]
        public void StoredPuzzlesAreSymmetricValidInBandAndUnique()
        {
            Run(form =>
            {
                int[][] bands = { new[] { 26, 33 }, new[] { 23, 25 }, new[] { 20, 22 }, new[] { 17, 19 } };
                foreach (string store in new[] { "pList", "dList" })
                {
                    // Each store pairs list[0][q], the cell lists, with list[1][q], the matching
                    // digit lists, and holds two puzzles per band.
                    List<List<int[]>>[] list = Field<List<List<int[]>>[]>(form, store);
                    for (int q = 0; q < 4; q++)
                    {
                        Assert.Equal(2, list[0][q].Count);
                        for (int n = 0; n < list[0][q].Count; n++)
                        {
                            int[] cells = list[0][q][n];
                            // Only the first half of the board is stored, in ascending order;
                            // Rebuild adds the mirrors.
                            Assert.True(cells.All(c => c <= 40) && cells.SequenceEqual(cells.OrderBy(c => c)));
                            string board = Rebuild(cells, list[1][q][n]);
                            // Digit and clue counts must agree, which holds only if the mirrored
                            // cells don't collide.
                            Assert.Equal(list[1][q][n].Length, board.Count(c => c != '.'));
                            Assert.InRange(board.Count(c => c != '.'), bands[q][0], bands[q][1]);
                            AssertValid(board);
                            // dList puzzles also have no two clues side by side; the checks i%9 <
                            // 8 and i < 72 keep the right and down neighbours on the board.
                            if (store == "dList")
                                Assert.DoesNotContain(Enumerable.Range(0, 81), i => board[i] != '.' &&
                                    ((i % 9 < 8 && board[i + 1] != '.') || (i < 72 && board[i + 9] != '.')));
                            // For bands 0 to 2, a limit of 2 lets a count of exactly 1 prove the
                            // solution unique.
                            Assert.Equal(1, CountSolutions(board.ToCharArray(), q < 3 ? 2 : 1));
                        }
                    }
                }
            });
        }
    }
}
