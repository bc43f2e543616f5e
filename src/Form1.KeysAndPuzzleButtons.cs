/*
 * Handles keyboard input on the number-place board and the four puzzle buttons: automatic puzzle,
 * typed-in puzzle, pattern puzzle and single step. The handlers share one set of form state:
 * placeMode and placeMode0, colorMode, the per-cell arrays (isReadOnly, colorIndex, backColor,
 * currentData, solutionData, tempData), the selected cell currentIndex and the undo counters. The
 * long searches run on currentThread, and the key handler does nothing while that thread is alive.
 * The puzzle buttons toggle by their own caption: the first click enters an editing mode and the
 * second click completes it. Before a board is replaced, the buttons ask whether to save unsaved
 * data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NumPlace
{
    public partial class Form1 : Form
    {
        /* セル上でキーが押されたときの処理 */
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored while a worker started by the puzzle buttons is still running, and
            // also when no cell is selected (currentIndex below zero).
            if (currentThread != null && currentThread.IsAlive) return;
            if (currentIndex < 0) return;

            // Cells are numbered row by row (index = col + row * gridDimension). The arrow keys
            // walk the board as a closed ring, so every key press yields a valid next index.
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                int intCol = currentIndex % gridDimension;
                int intRow = currentIndex / gridDimension;
                int intNext = currentIndex;

                // Right moves along the row and wraps to the next row. With gridDimension 9, index
                // 8 goes to 9, and the last cell, 80, goes to 0.
                if (e.KeyCode == Keys.Right)
                {
                    if (intCol < gridDimension - 1) intNext++;
                    else if (intRow < gridDimension - 1) intNext = (intRow + 1) * gridDimension;
                    else intNext = 0;
                }
                else if (e.KeyCode == Keys.Left)
                {
                    // Left is the reverse of Right. With gridDimension 9, index 9 goes to 8, and
                    // index 0 goes to 80.
                    if (intCol > 0) intNext--;
                    else if (intRow > 0) intNext = gridDimension - 1 + ((intRow - 1) * gridDimension);
                    else intNext = gridDimension - 1 + ((gridDimension - 1) * gridDimension);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    // Down walks column by column. With gridDimension 9, index 76 (row 8, col 4)
                    // goes to 5, the top of column 5, and index 80 goes to 0.
                    if (intRow < gridDimension - 1) intNext = intCol + ((intRow + 1) * gridDimension);
                    else if (intCol < gridDimension - 1) intNext = intCol + 1;
                    else intNext = 0;
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // Up is the reverse of Down. With gridDimension 9, index 3 (row 0, col 3) goes
                    // to 74, the bottom of column 2, and index 0 goes to 80.
                    if (intRow > 0) intNext = intCol + ((intRow - 1) * gridDimension);
                    else if (intCol > 0) intNext = intCol - 1 + ((gridDimension - 1) * gridDimension);
                    else intNext = gridDimension - 1 + ((gridDimension - 1) * gridDimension);
                }

                // Moving away in mode 4 or 5 clears that mode's cell colouring and drops back to
                // mode 1 before the selection changes.
                if (placeMode == 4 || placeMode == 5)
                {
                    ResetCellColor();
                    placeMode = 1;
                }
                if (intNext < 0) return;
                // The old cell is passed false and the new cell true, in that order.
                SelectTextBox(currentIndex, false);
                SelectTextBox(intNext, true);
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (placeMode == 3)     // パターン出題中はセルのパターン指定を切り替える
                {
                    e.Handled = true;
                    // backColor 1 marks a cell as part of the pattern. The flag, the read-only
                    // lock and the displayed colour are always switched together, so the three
                    // stay consistent.
                    if (backColor[currentIndex] == 0)
                    {
                        textBox[currentIndex].BackColor = ptrnBackColor;
                        isReadOnly[currentIndex] = true;
                        backColor[currentIndex] = 1;
                    }
                    else
                    {
                        textBox[currentIndex].BackColor = orgBackColor;
                        isReadOnly[currentIndex] = false;
                        backColor[currentIndex] = 0;
                    }
                }
            }
            else if ((e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad1 && e.KeyCode <= Keys.NumPad9))
            {
                e.Handled = true;
                // Digits are accepted only in modes 1, 4 and 7, and never on a locked cell.
                if (placeMode != 1 && placeMode != 4 && placeMode != 7) return;
                if (isReadOnly[currentIndex]) return;

                string strKey = e.KeyCode.ToString();
                // The digit comes from the key name. "D5" minus its first character gives 5, and
                // "NumPad7" minus its first six characters gives 7.
                int intValue = strKey.Contains("NumPad") ? int.Parse(strKey.Substring(6)) : int.Parse(strKey.Substring(1));
                // Typing the digit the cell already shows returns early, so no duplicate warning
                // appears and no colour changes.
                if (textBox[currentIndex].Text.Equals(intValue.ToString())) return;
                SetCellValue(intValue);
            }
            else if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                e.Handled = true;
                // SetCellValue keeps the old colour index in orgColor before the emptied cell
                // takes the current colour mode.
                SetCellValue(0);
            }
        }

        /* 選択中のセルに数字を入れる（0 のときは消去） */
        private void SetCellValue(int index)
        {
            // Puts digit index into the selected cell, or clears the cell when index is 0. Locked
            // cells are left alone.
            if (isReadOnly[currentIndex]) return;

            int intCol = currentIndex % gridDimension;
            int intRow = currentIndex / gridDimension;
            // A digit that GetUsedValues reports for this column and row is refused with a
            // warning, and the cell stays unchanged.
            if (GetUsedValues(intCol, intRow).Contains(index.ToString()))
            {
                MessageBox.Show(string.Format("重複して {0} は使えません。", index.ToString()), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // In mode 0 an entered cell becomes locked. In every other mode the flag is set to
            // false, which it already is after the check above.
            isReadOnly[currentIndex] = placeMode == 0;
            string strValue = (index == 0) ? string.Empty : index.ToString();
            if (!textBox[currentIndex].Text.Equals(strValue))
            {
                // The colour bookkeeping is updated before Text is assigned. orgColor keeps the
                // cell's previous colour index, and the cell takes colorMode, which mode 1 forces
                // to 1.
                cvMode = 0;
                if (placeMode == 1) colorMode = 1;
                orgColor = colorIndex[currentIndex];
                colorIndex[currentIndex] = colorMode;
                textBox[currentIndex].Text = strValue;
            }
        }

        /* 「自動出題ボタン」をクリックしたときの処理 */
        private void button0_Click(object sender, EventArgs e)
        {
            // A hint-count choice in the combo box is required before a puzzle can be generated.
            if (toolStripComboBox1.SelectedIndex == -1)
            {
                MessageBox.Show("ヒントマスの数の選択肢からいずれかを選んで下さい。", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // With unsaved data, Yes exports first and stops if the export fails, Cancel stops,
            // and No goes on without saving.
            if (!saveData)
            {
                int intSave = ConfirmSaveData();
                if (intSave == (int)result.yes)
                {
                    if (ExportData() == false) return;
                }
                else if (intSave == (int)result.cancel) return;
            }
            // The modes are zeroed before the dialog opens, and autoMode is read only after it
            // closes. The dialog is given this form.
            colorMode = 0;
            autoMode = placeMode = placeMode0 = 0;
            // A new dialog is built on every click and the previous one is disposed, so messageDlg
            // must already hold an instance here.
            messageDlg.Dispose();
            messageDlg = new MessageDlg(this);
            AddOwnedForm(messageDlg);
            // Closing the dialog with anything but OK leaves the board as it was, but the modes
            // zeroed above stay zeroed.
            if (messageDlg.ShowDialog() != DialogResult.OK) return;
            timeCount = 0;
            ResetNumberTable((int)reset.full);
            toolStripButton[7].Enabled = false;
            toolStripButton[8].Enabled = false;

            List<Point> lstCell;
            if (autoMode == 2)
            {
                // The sample puzzle is placed at once on this thread. With 30 returned cells and
                // gridDimension 9, emptyCell is 81 - 30 = 51.
                lstCell = SetSamplePuzzle();
                emptyCell = (gridDimension * gridDimension) - lstCell.Count;
                FollowPlaceNumberOnTable(lstCell);
            }
            else
            {
                // Other modes fill the board on a worker thread, passing the initial pattern as
                // its argument. The controls are disabled first, and the thread is kept in
                // currentThread so the key handler ignores input while it runs.
                lstCell = GetInitialPattern();
                ButtonEnable(false);
                SetToolStrip(false);
                TimerEnabled(true);
                SetStatusLabel((int)status.message, string.Empty);
                SetStatusLabel((int)status.time, string.Empty);
                Cursor = Cursors.AppStarting;
                currentThread = new Thread(PlaceNumberOnTable);
                currentThread.Start(lstCell);
            }
        }

        /* 「入力出題ボタン」をクリックしたときの処理 */
        private void button1_Click(object sender, EventArgs e)
        {
            // The caption is the state of this button. The first click starts typing a puzzle, and
            // the second click (caption 出題完了) checks the puzzle and solves it.
            if (button[1].Text.Equals("入力出題(&M)"))
            {
                if (!saveData)
                {
                    int intSave = ConfirmSaveData();
                    if (intSave == (int)result.yes)
                    {
                        if (ExportData() == false) return;
                    }
                    else if (intSave == (int)result.cancel) return;
                    // saveData becomes true after the prompt whatever the answer was, including
                    // No.
                    saveData = true;
                }
                int resetFlags = (int)reset.full;
                bool askReuse = false;
                // Reuse is offered only outside modes 3 and 6, and only when at least one cell is
                // still editable.
                if (placeMode >= 0 && placeMode != 3 && placeMode != 6)
                {
                    for (int i1 = 0; i1 < gridDimension; i1++)
                    {
                        for (int i2 = 0; i2 < gridDimension; i2++)
                        {
                            // The break leaves only the inner loop; this still sets askReuse
                            // correctly.
                            if (!isReadOnly[i2 + (i1 * gridDimension)]) { askReuse = true; break; }
                        }
                    }
                    if (askReuse)
                    {
                        DialogResult crdResult = MessageBox.Show("現在のパズルを利用しますか？", string.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        // Answering Yes passes retain (3) to ResetNumberTable, which reuses the
                        // current board; No passes full (0).
                        if (crdResult.Equals(DialogResult.Yes)) resetFlags = (int)reset.retain;
                        else if (crdResult.Equals(DialogResult.Cancel)) return;
                    }
                }

                // Mode 7 is the typing mode: digits go in, and the colour mode, undo state and
                // puzzle level all start from zero.
                button[1].Text = "出題完了(&M)";        // ボタン[入力出題]のテキストを[出題完了]に
                placeMode0 = placeMode = 7;             // プレースモードを[問題作成中]にセットする
                colorMode =                             // 色付けモードを[色付けしない]にセットする
                cvMode = cvCount = undoCount = redoCount = 0;
                pLevel = 0;                             // パズルレベルを[初級]に設定
                cvData.Clear();                         // 可逆用リストをクリア
                ResetNumberTable(resetFlags);           // 空白テーブルを作成する！
                SetToolStrip(true);
                toolStripButton[0].Enabled = false;
                toolStripButton[7].Enabled = false;
                toolStripButton[8].Enabled = false;
                toolStripComboBox1.Enabled = false;

                // Buttons 0 to 5 are disabled except this one. Button 1 and every button from
                // index 6 on stay enabled.
                for (int i1 = 0; i1 < button.Length; i1++)
                {
                    if (i1 < 6 && i1 != 1) button[i1].Enabled = false;
                    else button[i1].Enabled = true;
                }
                TimerEnabled(false);
                SetStatusLabel((int)status.message, "出題が完了したら「出題完了」ボタンをクリックして下さい。");
                SetStatusLabel((int)status.time, string.Empty);
            }
            else
            {
                // Completing the puzzle copies each cell into the solution and working arrays.
                // Filled cells become locked hints, and empty cells become editable answer cells.
                button[1].Text = "入力出題(&M)";        // ボタン[出題]のテキストを[入力出題]に戻す

                specMode = -1;                          // 解答パターンを[解析前]に戻す
                cvMode = cvCount = undoCount = redoCount = 0;
                cvData.Clear();                          // 可逆用リストをクリア
                SetStatusLabel((int)status.message, string.Empty);
                ResetCellColor();                       // セルの色をブランクにセットする
                emptyCell = 0;                          // 未入力のセル数

                bool selected, duplicated;
                selected = duplicated = false;

                // lstPoint collects each hint as Point(col, row). It is later handed to the worker
                // thread.
                List<Point> lstPoint = new List<Point>();
                for (int i1 = 0; i1 < gridDimension; i1++)
                {
                    for (int i2 = 0; i2 < gridDimension; i2++)
                    {
                        int index = i2 + (i1 * gridDimension);
                        tempData[i2, i1] = solutionData[i2, i1] = currentData[i2, i1];
                        if (currentData[i2, i1].Equals(string.Empty))   // 入力が済んでいないセルを探す
                        {
                            isReadOnly[index] = false;           // 空のセルなら読み取り専用を解除する
                            colorIndex[index] = 1;               // 色付けインデックスを戻す
                            backColor[index] = 0;
                            emptyCell++;                         // 未入力のセル数をカウントアップ
                            // The first empty cell in row order becomes the selection. If the
                            // board has no empty cell, currentIndex keeps its old value.
                            if (!selected)
                            {
                                currentIndex = index;     // 最初に見つけた空白セルを指す
                                selected = true;
                            }
                        }
                        else                                            // 入力が済んでいるセルを探す
                        {
                            // After the first duplicate hint is found, duplicated stays true, and
                            // later hints are not painted with the pattern colour.
                            if (GetUsedValues(i2, i1).Contains(currentData[i2, i1])) duplicated = true;
                            // Hint cells are locked and take the current colour mode. Only the
                            // hints before the first clash get the pattern background.
                            isReadOnly[index] = true;            // 空でないセルを読み取り専用に変えておく
                            colorIndex[index] = colorMode;
                            if (!duplicated)
                            {
                                backColor[i2 + (i1 * gridDimension)] = 1;
                                textBox[i2 + (i1 * gridDimension)].BackColor = ptrnBackColor;
                            }
                            textBox[index].ForeColor = SystemColors.ControlText;
                            lstPoint.Add(new Point(i2, i1));
                        }
                    }
                }
                // On a clash, every cell is unlocked and the cells that were unlocked are emptied
                // in all three arrays. Hint digits stay so they can be corrected, and the caption
                // is restored so the next click checks again.
                if (duplicated)
                {
                    for (int i1 = 0; i1 < gridDimension; i1++)
                    {
                        for (int i2 = 0; i2 < gridDimension; i2++)
                        {
                            int index = i2 + (i1 * gridDimension);
                            if (!isReadOnly[index])
                            {
                                tempData[i2, i1] = currentData[i2, i1] = solutionData[i2, i1] = string.Empty;
                            }
                            isReadOnly[index] = false;
                        }
                    }
                    lstPoint.Clear();
                    emptyCell = 0;
                    button[1].Text = "出題完了(&M)";
                    UnLockButton();
                    SetStatusLabel((int)status.message, "重複したヒント数字があります。");
                    SelectTextBox(currentIndex, false);
                    return;
                }
                SelectTextBox(currentIndex, false);
                SetComboboxIndex();
                // The thresholds assume 81 cells. With 1 to 16 hints (65 to 80 empty cells), the
                // hints are passed to PlaceNumberOnTable to fill out a puzzle at level 2.
                if (emptyCell < 81 && emptyCell > 64)     // 出題は17ポイント以上必要
                {
                    specMode = 1; pLevel = 2;
                    ButtonEnable(false);
                    SetToolStrip(false);
                    timeCount = 0;
                    TimerEnabled(true);
                    Cursor = Cursors.AppStarting;
                    currentThread = new Thread(PlaceNumberOnTable);
                    currentThread.Start(lstPoint);
                }
                else if (emptyCell <= 64 && emptyCell > 0)
                {
                    // With 17 to 80 hints, for example 20 hints and 61 empty cells,
                    // GetWholeSolution runs on a worker thread with no argument. The hint list is
                    // not needed here and is cleared.
                    lstPoint.Clear();
                    placeMode = 2;
                    placeMode0 = 4; colorMode = 1; timeCount = 0;
                    saveData = false;
                    ButtonEnable(false);
                    SetToolStrip(false);
                    Cursor = Cursors.AppStarting;
                    currentThread = new Thread(GetWholeSolution);
                    currentThread.Start();
                }
                else if (emptyCell >= 81)
                {
                    // With no hints at all, nothing is solved. The board is treated as saved,
                    // placeMode becomes -1 and the controls are re-enabled.
                    saveData = true;
                    placeMode = -1;
                    lstPoint.Clear();
                    ButtonEnable(true);
                    SetToolStrip(true);
                }
                else
                {
                    // Only a full board reaches this branch, so the status line shows 0 empty
                    // cells.
                    UnLockButton();
                    SetStatusLabel((int)status.message, string.Format("空白マス数：{0}", emptyCell));
                }
            }
        }

        /* 「パターン出題ボタン」をクリックしたときの処理 */
        private void button2_Click(object sender, EventArgs e)
        {
            // The caption toggles this button too. The first click starts marking pattern cells
            // with Return, and the second click builds a puzzle from the pattern.
            if (button[2].Text.Equals("パターン出題(&P)"))
            {
                if (!saveData)
                {
                    int intSave = ConfirmSaveData();
                    if (intSave == (int)result.yes)
                    {
                        if (ExportData() == false) return;
                    }
                    else if (intSave == (int)result.cancel) return;
                    saveData = true;
                }
                bool askReuse = false;
                // Without a reuse answer of Yes, the board is reset with flag value 1.
                int resetFlags = 1;
                if (placeMode == 6)     // 自動配置プロトタイプが中止状態であればそれを再開する
                {
                    // Yes resumes the suspended pattern run at once. No falls through to the reuse
                    // question, and Cancel aborts.
                    DialogResult crdResult = MessageBox.Show("中止した「パターン出題」を再開しますか？", string.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (crdResult.Equals(DialogResult.Cancel)) return;
                    if (crdResult.Equals(DialogResult.Yes))
                    {
                        placeMode = placeMode0 = 3;     // プレースモードを[パターン出題]モードに変更
                        MakePatternedPuzzle();
                        return;
                    }
                    if (crdResult.Equals(DialogResult.No)) askReuse = true;
                }
                else if (placeMode >= 0)
                {
                    // As in button1_Click, reuse is offered only if any cell is still editable.
                    for (int i1 = 0; i1 < gridDimension; i1++)
                    {
                        for (int i2 = 0; i2 < gridDimension; i2++)
                        {
                            if (!isReadOnly[i2 + (i1 * gridDimension)])
                            {
                                askReuse = true;
                                break;
                            }
                        }
                    }
                }
                if (askReuse)
                {
                    DialogResult crdResult = MessageBox.Show("現在のパズルパターンを利用しますか？", string.Empty, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Pattern mode 3 passes 4 to ResetNumberTable and other modes pass keepfixed
                    // (2); both keep the current pattern.
                    if (crdResult.Equals(DialogResult.Yes)) resetFlags = (placeMode.Equals(3)) ? 4 : (int)reset.keepfixed;
                    else if (crdResult.Equals(DialogResult.Cancel)) return;
                }

                // In pattern mode only this button stays enabled, and the colour mode is 0.
                button[2].Text = "パターン完了(&P)";     // ボタン[パターン出題]のテキストを[パターン完了]に
                placeMode = placeMode0 = 3;              // プレースモードを[パターン出題]モードに変更
                colorMode = 0;                           // 色付けモードを[消去]に変更
                cvData.Clear();                          // 可逆用リストをクリア
                cvCount = undoCount = redoCount = 0;     // 可逆用カウントをクリア
                ResetNumberTable(resetFlags);            // ナンプレ盤を空白にする

                SetToolStrip(true);
                toolStripButton[0].Enabled = false;
                toolStripButton[7].Enabled = false;
                toolStripButton[8].Enabled = false;
                toolStripComboBox1.Enabled = false;
                for (int i1 = 0; i1 < button.Length; i1++)
                {
                    if (i1 != 2) button[i1].Enabled = false;
                    else button[i1].Enabled = true;
                }
                TimerEnabled(false);
                SetStatusLabel((int)status.message, "パターンが確定したら「パターン完了」ボタンをクリックして下さい。");
                SetStatusLabel((int)status.time, string.Empty);
            }
            else
            {
                // Completion keeps placeMode at 3 and builds the puzzle from the marked cells.
                SetStatusLabel((int)status.message, string.Empty);               // プロンプトを消去する
                button[2].Text = "パターン出題(&P)";           // ボタン[パターン完了]のテキストを[パターン出題]に戻す
                MakePatternedPuzzle();
            }
        }

        /* 「ステップ ボタン」をクリックしたときの処理 */
        private void button3_Click(object sender, EventArgs e)
        {
            // A step is refused while the wait or app-starting cursor shows that a search is in
            // progress.
            if (Cursor.Equals(Cursors.WaitCursor) || Cursor.Equals(Cursors.AppStarting)) return;
            if (placeMode.Equals(4) || placeMode.Equals(5)) ResetCellColor();
            SetStatusLabel((int)status.message, string.Empty);
            // A step always leaves the board in mode 1.
            placeMode = placeMode0 = 1;
            int intCol = currentIndex % gridDimension;
            int intRow = currentIndex / gridDimension;
            // The method last chosen by NextSolution (specIndex) is tried first at the selected
            // cell. The method can move intCol and intRow through the ref arguments.
            string strBoardValue = GetSpecificCellValue(specIndex, ref intCol, ref intRow);
            bool hasCandidate = false;

            if (strBoardValue.Equals(string.Empty))
            {
                // When that method finds nothing, the board is scanned for an empty cell that
                // still has candidates. The flag ends the outer loop as well, so the scan stops at
                // the first such cell.
                for (int i1 = 0; i1 < gridDimension; i1++)
                {
                    for (int i2 = 0; i2 < gridDimension; i2++)
                    {
                        if (currentData[i2, i1].Equals(string.Empty) && GetValueToUse(i2, i1).Count > 0)
                        {
                            hasCandidate = true;
                            break;
                        }
                    }
                    if (hasCandidate) break;
                }
                // A full search is made only when solveUnspec is set and such a cell exists.
                if (hasCandidate && solveUnspec)
                {
                    Cursor = Cursors.WaitCursor;
                    strBoardValue = NextSolution(ref intCol, ref intRow, true);
                    Cursor = Cursors.Arrow;
                }
            }
            // The result is handed on even when it is empty, together with the position that
            // produced it.
            FollowNextSolution(strBoardValue, intCol, intRow);
        }

        private string NextSolution(ref int col, ref int row, bool strict)
        {
            // Tries the methods GetSpecificCellValue numbers 0 to 4 in order and records in
            // specIndex the first one whose value is accepted.
            specIndex = 0;
            string strBoardValue = string.Empty;
            for (int i1 = 0; i1 < 5; i1++)
            {
                // At level 2 with solveUnspec set, only method 0 is tried.
                if (pLevel.Equals(2) && solveUnspec && i1 > 0) break;
                strBoardValue = GetSpecificCellValue(i1, ref col, ref row);
                // A non-empty value is accepted when strict is off, when method 0 gave it, or when
                // it agrees with solutionData at the returned cell or that entry is empty. Under
                // strict, a value of 3 from method 2 where the solution holds 5 is rejected, and
                // the next method is tried.
                if (!strBoardValue.Equals(string.Empty) && (!strict || i1 <= 0 || solutionData[col, row].Equals(string.Empty) || strBoardValue.Equals(solutionData[col, row])))
                {
                    specIndex = i1;
                    break;
                }
            }
            // If no method is accepted, specIndex stays 0, and the value and position come from
            // the last attempt.
            return strBoardValue;
        }
    }
}
