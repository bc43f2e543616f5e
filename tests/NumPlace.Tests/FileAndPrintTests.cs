/*
 * Drives a live Form1 through its toolbar and buttons to test saving, loading, page setup, preview
 * and printing end to end. A handler for each dialog is queued with OnDialog before the click that
 * opens it, and a handler queues the next one before pressing its own button, so prompts are
 * answered in the order they appear. Dialog internals are reached through private fields such as
 * owner, fileNameComboBox, msgbox_text and image_cache. Saved files are gzip-compressed ASCII with
 * keyed lines such as Dat1:, Dat2: and Read:.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static NumPlace.Tests.Window;

namespace NumPlace.Tests
{
    public class FileAndPrintTests
    {
        /// <summary>
        /// A GUID name gives each call a file that does not exist yet, which FillIn relies on to
        /// expect the extra prompt that a save to a new file raises.
        /// </summary>
        static string NewFile()
        {
            return Path.Combine(Path.GetTempPath(), "numplace-" + Guid.NewGuid().ToString("N") + ".dat");
        }

        // ファイルダイアログにファイル名を入れて開く/保存する (新しいファイルの作成確認には OK)
        static void ChooseFile(Form1 form, string file, Action<Form> then = null)
        {
            OnDialog(form, d => FillIn(form, d, file, then));
        }

        /// <summary>
        /// The owner field holds the CommonDialog whose name box and Open/Save button are driven
        /// here. For a save to a missing file, an OK for the following prompt is queued first and
        /// then is queued inside it, so then meets the dialog after that prompt; otherwise then
        /// handles the next dialog directly.
        /// </summary>
        static void FillIn(Form1 form, Form d, string file, Action<Form> then)
        {
            CommonDialog dialog = Field<CommonDialog>(d, "owner");
            if (dialog is SaveFileDialog && !File.Exists(file))
                OnDialog(form, m => { if (then != null) OnDialog(form, then); Pressed(m, DialogResult.OK); });
            else if (then != null) OnDialog(form, then);
            Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
            Field<Button>(dialog, "openSaveButton").PerformClick();
        }

        // Puzzle を出題し、3 マス目に 4 を入れて新しいファイルに保存する
        static string SavedPuzzle(Form1 form)
        {
            string file = NewFile();
            EnterPuzzle(form);
            // Cell 2 is blank in Puzzle, so the 4 is a user entry and leaves unsaved changes to
            // save.
            Click(2); Key(form, Keys.D4);
            ChooseFile(form, file);
            Click(Tool(form, "保存"));
            return file;
        }

        // 読込：保存の確認には「いいえ」、読込後のメッセージがあればその文面を返す
        static string Load(Form1 form, string file, bool message = false)
        {
            string text = null;
            Action<Form> answer = !message ? (Action<Form>)null : m => { text = Field<string>(m, "msgbox_text"); Pressed(m, DialogResult.OK); };
            OnDialog(form, d =>
            {
                // With unsaved changes a save prompt comes first, and No leads on to the file
                // dialog, so the file handler is queued before No is pressed. Without changes the
                // file dialog comes straight away.
                if (d.GetType().Name == "MessageBoxForm") { ChooseFile(form, file, answer); Pressed(d, DialogResult.No); }
                else FillIn(form, d, file, answer);
            });
            Click(Tool(form, "読込"));
            WaitIdle(form);
            return text;
        }

        // 保存されたファイルの行を書き換える
        static void Rewrite(string file, Func<string, string> change)
        {
            string text;
            using (GZipStream gz = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gz, Encoding.ASCII))
                text = reader.ReadToEnd();
            // The reader is already closed here, so File.Create can truncate and reopen the same
            // path.
            using (GZipStream gz = new GZipStream(File.Create(file), CompressionMode.Compress))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(change(text));
                gz.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void SaveAndLoadRestoreTheBoard()
        {
            Run(form =>
            {
                string file = SavedPuzzle(form);
                Assert.True(File.Exists(file));
                Assert.False(Tool(form, "保存").Enabled);

                // This unsaved edit makes Load meet the save prompt, and the load must then
                // discard it in favour of the file.
                Click(3); Key(form, Keys.D6);
                Load(form, file);
                Assert.Equal(Puzzle.Substring(0, 2) + "4" + Puzzle.Substring(3), Board());
                // Loaded user entries keep the ControlDarkDark entry colour and only clue cells
                // regain the LightSalmon background, so a load restores which cells are clues, not
                // just the digits.
                Assert.Equal(SystemColors.ControlDarkDark, Form1.textBox[2].ForeColor);
                for (int i = 0; i < 81; i++)
                    Assert.Equal(Puzzle[i] != '.', Form1.textBox[i].BackColor == Color.LightSalmon);
                Click(0); Key(form, Keys.Delete);
                // Deleting the loaded 4 must bring the board back to Puzzle, which also shows that
                // the Delete at cell 0 changed nothing.
                Click(2); Key(form, Keys.Delete);
                Assert.Equal(Puzzle, Board());
                File.Delete(file);
            });
        }

        [Fact]
        public void LoadRejectsWrongHeaderAndWorksOutMissingSolution()
        {
            Run(form =>
            {
                string file = SavedPuzzle(form);
                Click(Tool(form, "元に戻す"));
                // Keeps everything from the first newline on and swaps only the header line, so
                // the header alone causes the rejection.
                Rewrite(file, text => "#Other Data#" + text.Substring(text.IndexOf('\n')));
                Assert.Equal("データを読み込めません。", Load(form, file, true));
                Assert.Equal(Puzzle, Board());
                string plain = NewFile();
                File.WriteAllText(plain, "#KazuOki Data#\n");
                Assert.Equal("データを読み込めません。", Load(form, plain, true));
                Assert.Equal(Puzzle, Board());
                File.Delete(plain);

                Rewrite(file, text => text.Replace("#Other Data#", "#KazuOki Data#"));
                // 80 commas make 81 empty fields, one per cell, so the file keeps its line layout
                // but the Dat2: values are gone and 解答検証 must work the answer out itself.
                Rewrite(file, text => string.Join("\n", text.Split('\n').Select(l => l.StartsWith("Dat2:") ? "Dat2:" + new string(',', 80) : l)));
                Load(form, file);
                Assert.Equal(Puzzle.Substring(0, 2) + "4" + Puzzle.Substring(3), Board());
                Click(Button(form, "解答検証"));
                WaitIdle(form);
                Assert.Equal(Solution, Board());
                File.Delete(file);
            });
        }

        // 書き込めないファイルへの保存は失敗を知らせ、保存済みにしない
        [Fact]
        public void FailedSaveIsReported()
        {
            Run(form =>
            {
                EnterPuzzle(form);
                Click(2); Key(form, Keys.D4);
                // /dev/full へのリンクに書くと、満杯のディスクと同じく書き込みに失敗する
                string full = NewFile();
                Process.Start("ln", "-s /dev/full \"" + full + "\"").WaitForExit();
                string text = null;
                // The link already exists, so the save dialog asks to overwrite rather than to
                // create. This handler presses OK on that prompt after queuing a handler for the
                // error box that follows.
                ChooseFile(form, full, overwrite =>
                {
                    OnDialog(form, m => { text = Field<string>(m, "msgbox_text"); Pressed(m, DialogResult.OK); });
                    Pressed(overwrite, DialogResult.OK);
                });
                Click(Tool(form, "保存"));
                Assert.Equal("書き込みに失敗しました。", text);
                Assert.True(Tool(form, "保存").Enabled);
                File.Delete(full);
            });
        }

        [Fact]
        public void DuplicateCluesAreReported()
        {
            Run(form =>
            {
                string file = SavedPuzzle(form);
                // 3 マス目を 1 行目の 5 と重なるヒントにする
                Rewrite(file, text => string.Join("\n", text.Split('\n').Select(l =>
                {
                    // Both lines are a 5-character key followed by one comma-separated field per
                    // cell; field 2 becomes 5 in Dat1: and 1 in Read:.
                    if (!l.StartsWith("Dat1:") && !l.StartsWith("Read:")) return l;
                    string[] f = l.Substring(5).Split(',');
                    f[2] = l.StartsWith("Dat1:") ? "5" : "1";
                    return l.Substring(0, 5) + string.Join(",", f);
                })));
                Load(form, file);
                Assert.Equal("重複したヒント数字があります。", Status(form, 1));

                OnDialog(form, d => Pressed(d, DialogResult.Yes));
                Click(Button(form, "入力出題(&M)"));
                Click(Button(form, "出題完了(&M)"));
                WaitIdle(form);
                Assert.Equal("重複したヒント数字があります。", Status(form, 1));
                File.Delete(file);
            });
        }

        [Fact]
        public void UnsavedChangesAskBeforeTheyAreLost()
        {
            Run(form =>
            {
                string file = NewFile();
                EnterPuzzle(form);
                Click(2); Key(form, Keys.D4);
                string board = Board();
                Combo(form).SelectedIndex = 0;
                foreach (string button in new[] { "自動出題", "入力出題(&M)", "パターン出題(&P)" })
                    Assert.Equal("データを保存しますか？", Message(form, () => Click(Button(form, button)), DialogResult.Cancel));
                Assert.Equal("データを保存しますか？", Message(form, () => Click(Tool(form, "読込")), DialogResult.Cancel));
                Assert.Equal(board, Board());
                Assert.Equal("入力出題(&M)", Button(form, "入力出題(&M)").Text);

                // Yes saves first; the file is new, so FillIn's create prompt is answered before
                // the next prompt gets No and input mode starts.
                OnDialog(form, d =>
                {
                    ChooseFile(form, file, reuse => Pressed(reuse, DialogResult.No));
                    Pressed(d, DialogResult.Yes);
                });
                Click(Button(form, "入力出題(&M)"));
                Assert.True(File.Exists(file));
                Assert.Equal("出題完了(&M)", Button(form, "出題完了(&M)").Text);
                File.Delete(file);
            });
        }

        // プレビューの 1 ページ目の画像と、印刷する文書を返す
        static Bitmap Preview(Form1 form, out PrintDocument document)
        {
            Bitmap page = null;
            PrintDocument shown = null;
            OnDialog(form, d =>
            {
                PrintPreviewControl control = AllControls(d).OfType<PrintPreviewControl>().Single();
                // Pages may not be rendered yet, so the cache is polled for up to 20 × 100 ms = 2
                // s while messages are pumped.
                for (int i = 0; i < 20 && Field<Image[]>(control, "image_cache") == null; i++) { Application.DoEvents(); Thread.Sleep(100); }
                // The first page is copied so the test owns its own bitmap once the dialog is
                // closed.
                page = new Bitmap(Field<Image[]>(control, "image_cache")[0]);
                shown = ((PrintPreviewDialog)d).Document;
                d.Close();
            });
            Click(Tool(form, "プレビュー"));
            document = shown;
            return page;
        }

        static int DarkPixels(Bitmap page)
        {
            // Counts pixels whose HSL brightness is below 0.5, so grid lines and digits on white
            // paper add to the count.
            int count = 0;
            for (int x = 0; x < page.Width; x++)
                for (int y = 0; y < page.Height; y++)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f) count++;
            return count;
        }

        [Fact]
        public void PageSetupChangesWhatPreviewAndPrintUse()
        {
            Run(form =>
            {
                PrintDocument before;
                Preview(form, out before);
                OnDialog(form, d =>
                {
                    CommonDialog dialog = Field<CommonDialog>(d, "owner");
                    Field<RadioButton>(dialog, "radio_landscape").Checked = true;
                    Field<TextBox>(dialog, "textbox_left").Text = "40";
                    ComboBox size = Field<ComboBox>(dialog, "combobox_size");
                    size.SelectedIndex = size.Items.Cast<object>().Select(p => p.ToString()).ToList().IndexOf("A5");
                    Field<Button>(dialog, "button_ok").PerformClick();
                });
                Click(Tool(form, "ページ設定"));
                PrintDocument after;
                Preview(form, out after);
                Assert.False(before.DefaultPageSettings.Landscape);
                Assert.True(after.DefaultPageSettings.Landscape);
                Assert.True(after.DefaultPageSettings.Margins.Left > before.DefaultPageSettings.Margins.Left);
                Assert.Equal("A5", after.DefaultPageSettings.PaperSize.PaperName);
            });
        }

        [Fact]
        public void PreviewShowsTheBoardWithItsDigits()
        {
            Run(form =>
            {
                PrintDocument document;
                int empty = DarkPixels(Preview(form, out document));
                EnterPuzzle(form);
                int filled = DarkPixels(Preview(form, out document));
                // An empty board still draws its grid, so the count is positive; entering Puzzle
                // adds digit ink, so the count must rise.
                Assert.True(empty > 0);
                Assert.True(filled > empty, filled + " > " + empty);
            });
        }

        [Fact]
        public void PrintWritesTheBoardAsPdf()
        {
            Run(form =>
            {
                string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
                string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
                EnterPuzzle(form);
                OnDialog(form, d => Field<Button>(Field<CommonDialog>(d, "owner"), "accept_button").PerformClick());
                Click(Tool(form, "印刷"));
                string pdf = null;
                // Polls up to 60 × 500 ms = 30 s for the file, then waits one more second before
                // reading it.
                for (int i = 0; i < 60 && pdf == null; i++)
                {
                    Thread.Sleep(500);
                    pdf = Directory.Exists(folder) ? Directory.GetFiles(folder).Except(before).FirstOrDefault() : null;
                }
                Assert.NotNull(pdf);
                Thread.Sleep(1000);
                // 各数字の位置 (ポイント) から、盤面のどのマスに印刷されたかを求める
                Process text = Process.Start(new ProcessStartInfo("pdftotext", "-bbox \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
                string words = text.StandardOutput.ReadToEnd();
                text.WaitForExit();
                // Screen pixels become PDF points through 0.72, which is 72 points per inch over
                // the PrintDocument's 100 units per inch. The cell pitch is the on-screen spacing
                // of two labels, so the print must use the same size in those units.
                double cell = (Form1.textBox[1].Left - Form1.textBox[0].Left) * 0.72, left = Field<int>(form, "leftMargin") * 0.72, top = Field<int>(form, "topMargin") * 0.72;
                char[] printed = new string('.', 81).ToCharArray();
                // pdftotext -bbox gives each word's box in points, with y counted down from the
                // top of the page.
                foreach (System.Text.RegularExpressions.Match w in System.Text.RegularExpressions.Regex.Matches(words, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"([0-9.]+)\">([1-9])<"))
                {
                    System.Func<int, double> at = g => double.Parse(w.Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture);
                    // The box centre minus the margin, divided by the pitch, gives the cell. With
                    // a 28.8 pt pitch and a 20 pt left margin, a centre at x=80 gives (80-20)/28.8
                    // = 2.08, which is column 2.
                    int col = (int)(((at(1) + at(3)) / 2 - left) / cell), row = (int)(((at(2) + at(4)) / 2 - top) / cell);
                    Assert.InRange(col, 0, 8);
                    Assert.InRange(row, 0, 8);
                    printed[col + row * 9] = w.Groups[5].Value[0];
                }
                // Every clue must appear in its own cell, and no other digit may appear anywhere.
                Assert.Equal(Puzzle, new string(printed));
            });
        }
    }
}
