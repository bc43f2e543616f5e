/*
 * Runs every UI test on one background STA thread and drives Form1 through its controls, partly by
 * reflection. Run queues each test on that thread, so tests run in order, and waits for it to
 * finish. The test builds the form, pumps messages, runs the body and always cleans up afterwards.
 * OnDialog arms a timer that answers the next modal window, and Message and Settings use it. The
 * helpers share the waiting timer list, the answered set and the static Form1.textBox labels, so
 * each test relies on the state left by the one before it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NumPlace;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NumPlace.Tests
{
    // テストの操作を一つの STA スレッドで行い、窓の部品を通して Form1 を動かす
    static class Window
    {
        /// <summary>
        /// Work items for the UI thread; Add from the test thread and the consumer below take them
        /// one at a time, in order.
        /// </summary>
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static Window()
        {
            // GetConsumingEnumerable blocks until the next action arrives, so this single thread
            // owns every form, and Windows Forms needs it to be STA.
            Thread ui = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
            ui.SetApartmentState(ApartmentState.STA);
            // As a background thread it does not keep the test process alive once the tests end.
            ui.IsBackground = true;
            ui.Start();
        }

        public static void Run(Action<Form1> test)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // The whole test, with its cleanup, runs on the UI thread; an exception is only
                // recorded here and rethrown on the caller's thread.
                queue.Add(() =>
                {
                    Form1 form = null;
                    try
                    {
                        form = new Form1();
                        form.Show();
                        Pump();
                        test(form);
                    }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        if (form != null && !form.IsDisposed)
                        {
                            // Cleanup for a form the test left open: it stops the worker thread
                            // held in currentThread, sets saveData, then closes the form.
                            Field<Thread>(form, "currentThread")?.Abort();
                            SetField(form, "saveData", true);
                            form.Close();
                        }
                        // Timers still waiting from an unanswered OnDialog are disposed, so they
                        // cannot answer a dialog in the next test.
                        foreach (System.Windows.Forms.Timer timer in waiting) timer.Dispose();
                        waiting.Clear();
                        // OpenForms is copied first because disposing a form removes it from that
                        // collection during the loop.
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
                        Pump();
                        done.Set();
                    }
                });
                // Blocks the test thread until the finally block has signalled.
                done.WaitOne();
            }
            // Wraps the error so the original exception and its stack survive as the inner
            // exception.
            if (error != null) throw new Exception(error.Message, error);
        }

        public static void Pump()
        {
            // Five rounds of DoEvents with 10 ms sleeps, so work posted during one round is
            // handled in a later one.
            for (int i = 0; i < 5; i++) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>
        /// Reads a field of any visibility, walking up the base types until one declares it.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            Type t = o.GetType();
            while (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) t = t.BaseType;
            return (T)t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static void SetField(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
        }

        // 作業スレッドが終わり、画面への反映が済むまで待つ
        public static void WaitIdle(Form1 form, int seconds = 60)
        {
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            int idle = 0;
            while (idle < 3)
            {
                Assert.True(DateTime.Now < limit, "作業が時間内に終わりません");
                Thread t = Field<Thread>(form, "currentThread");
                // The form counts as idle only after three polls in a row find no live worker
                // thread; a live thread resets the count, so a job that starts late is still
                // waited for.
                idle = t != null && t.IsAlive ? 0 : idle + 1;
                Pump();
            }
        }

        public static Button Button(Form1 form, string text)
        {
            return form.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        public static ToolStripItem Tool(Form1 form, string text)
        {
            // StatusStrip derives from ToolStrip, so it is excluded to find the single toolbar;
            // Single fails the test if there are none or several.
            return form.Controls.OfType<ToolStrip>().Where(s => !(s is StatusStrip)).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == text);
        }

        public static ToolStripComboBox Combo(Form1 form)
        {
            return form.Controls.OfType<ToolStrip>().Where(s => !(s is StatusStrip)).Single().Items.OfType<ToolStripComboBox>().Single();
        }

        public static string Status(Form1 form, int index)
        {
            // index is 1-based, so Status(form, 2) reads the second status item.
            return form.Controls.OfType<StatusStrip>().Single().Items[index - 1].Text;
        }

        public static void Click(ToolStripItem item) { item.PerformClick(); Pump(); }

        public static void Click(Button button) { button.PerformClick(); Pump(); }

        // マスのクリック：Label.OnMouseDown を起こす
        public static void Click(int cell)
        {
            // Invokes the protected OnMouseDown on the static label for cell (0..80) with a left
            // click at (5, 5), as if the user clicked that square.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Form1.textBox[cell], new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Pump();
        }

        // キー入力：フォームの OnKeyDown を起こす (KeyPreview で選択マスに届く)
        public static void Key(Form1 form, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { new KeyEventArgs(key) });
            Pump();
        }

        // 盤面の 81 文字 ('.' は空白) をクリックと数字キーで入力する
        public static void Type(Form1 form, string board)
        {
            for (int i = 0; i < 81; i++)
            {
                if (board[i] == '.') continue;
                Click(i);
                // Maps a digit character to its key, for example '7' gives Keys.D0 + 7 = Keys.D7.
                Key(form, Keys.D0 + (board[i] - '0'));
            }
        }

        /// <summary>
        /// Both strings are 81 characters in row order; Solution supplies the digit for every blank
        /// of Puzzle.
        /// </summary>
        public const string Puzzle = "53..7....6..195....98....6.8...6...34..8.3..17...2...6.6....28....419..5....8..79";
        public const string Solution = "534678912672195348198342567859761423426853791713924856961537284287419635345286179";

        // 入力出題で Puzzle を出題する
        public static void EnterPuzzle(Form1 form, string board = Puzzle)
        {
            // Each button is looked up by its current text, then WaitIdle waits for the work
            // started by finishing entry.
            Click(Button(form, "入力出題(&M)"));
            Type(form, board);
            Click(Button(form, "出題完了(&M)"));
            WaitIdle(form);
        }

        // 空白のマスに正解を入力する
        public static void FillSolution(Form1 form)
        {
            for (int i = 0; i < 81; i++)
            {
                if (Puzzle[i] != '.') continue;
                Click(i);
                Key(form, Keys.D0 + (Solution[i] - '0'));
            }
        }

        // 出題設定ダイアログでパズルの型と出題方法を選んで OK を押す (保存の確認には「いいえ」)
        public static void Settings(Form1 form, int level, int mode)
        {
            OnDialog(form, d =>
            {
                // A first modal window that is not a MessageDlg is answered No, and a new wait is
                // armed for the window that follows.
                if (!(d is MessageDlg))
                {
                    Settings(form, level, mode);
                    Pressed(d, DialogResult.No);
                    return;
                }
                // Radio buttons come in depth-first control order: level selects one of the first
                // three and mode selects from the fourth on, and a disabled mode button is left
                // alone.
                RadioButton[] radios = AllControls(d).OfType<RadioButton>().ToArray();
                radios[level].Checked = true;
                if (radios[3 + mode].Enabled) radios[3 + mode].Checked = true;
                Pressed(d, DialogResult.OK);
            });
        }

        public static int Clues()
        {
            return Form1.textBox.Count(l => l.Text != string.Empty);
        }

        public static string Board()
        {
            // Same format as Puzzle, with '.' for an empty label.
            return string.Concat(Form1.textBox.Select(l => l.Text == string.Empty ? "." : l.Text));
        }

        // 次に開くモーダルな窓 (メッセージボックスやダイアログ) を answer で答える
        static readonly System.Collections.Generic.HashSet<Form> answered = new System.Collections.Generic.HashSet<Form>();
        static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> waiting = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        public static void OnDialog(Form1 form, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            // Polls every 200 ms; the timer keeps firing while a modal window runs its own message
            // loop.
            timer.Interval = 200;
            waiting.Add(timer);
            timer.Tick += (s, e) =>
            {
                // Skips the main form and any window already answered, so two pending timers never
                // answer the same dialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && !answered.Contains(f) && !f.IsDisposed && f.Visible && f.Modal);
                if (dialog == null) return;
                timer.Stop();
                timer.Dispose();
                waiting.Remove(timer);
                answered.Add(dialog);
                answer(dialog);
            };
            timer.Start();
        }

        // メッセージボックスを dr のボタンで閉じ、その文面を返す
        public static string Message(Form1 form, Action open, DialogResult dr = DialogResult.OK)
        {
            string text = null;
            OnDialog(form, d =>
            {
                // The timer is armed before open() runs, so it fires inside the message box's
                // modal loop and text is set by the time open returns.
                text = Field<string>(d, "msgbox_text");
                Pressed(d, dr);
            });
            open();
            Pump();
            return text;
        }

        public static void Pressed(Form dialog, DialogResult dr)
        {
            // Prefers a button whose text is the enum name, such as "No", and otherwise the first
            // button with that DialogResult.
            Button[] buttons = AllControls(dialog).OfType<Button>().ToArray();
            (buttons.FirstOrDefault(b => b.Text == dr.ToString()) ?? buttons.First(b => b.DialogResult == dr)).PerformClick();
        }

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                // Recursive and depth-first: each control comes before its own children.
                foreach (Control grand in AllControls(child)) yield return grand;
            }
        }
    }
}
