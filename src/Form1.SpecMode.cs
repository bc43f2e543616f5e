/*
 * Runs the step-by-step hint feature and the uniqueness check for the number-place grid held in
 * shared fields. FollowNextSolution takes a value and cell from NextSolution. A non-empty value is
 * written into that cell's text box. An empty value starts a search for a hint among the empty
 * cells, using solutionData, altData or a fresh PuzzleSpecMode run, or hands the work to a new
 * thread. PuzzleSpecMode sets specMode by trying candidates through IterativelyPuzzleSpecMode and
 * IterativelyPuzzleSpecMode1, falls back to FillNumberTable1 and repeated NextSolution calls, and
 * leaves its result in altData. All of these methods overwrite currentData, tempData,
 * solutionData, canDo and iteraCount, so PuzzleSpecMode saves tempData first and restores it, and
 * currentData when data0 has full size, before returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Resources;

namespace NumPlace
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Applies one step of the hint flow. col and row give the cell, and value is its digit as
        /// a string, or empty when no cell is ready to place. colorMode is reset to 2, and cvMode
        /// and specIndex to 0, before anything else, so every colorIndex entry written below
        /// receives 2.
        /// </summary>
        private void FollowNextSolution(string value, int col, int row)
        {
            colorMode = 2;
            cvMode = 0;
            specIndex = 0;
            if (!value.Equals("")) // value が空白でない値なら textBox[currentIndex] にセット
            {
                // The previous box is deselected only when currentIndex is not negative and that
                // box's back color still differs from orgBackColor.
                if (currentIndex >= 0)
                {
                    if (!textBox[currentIndex].BackColor.Equals(orgBackColor))
                    {
                        SelectTextBox(currentIndex, false);
                    }
                }
                // Cells are numbered row-major: with gridDimension 9, column 3 of row 2 is index 3
                // + 2 * 9 = 21. The cell's earlier colour is kept in orgColor before colorIndex
                // takes colorMode.
                currentIndex = col + row * gridDimension;
                orgColor = colorIndex[currentIndex];
                colorIndex[currentIndex] = colorMode;
                if (!textBox[currentIndex].Text.Equals(value))
                {
                    // Walks cvData backwards so that RemoveAt never shifts an unvisited entry into
                    // an index already passed. Every entry whose first two items match this column
                    // and row is dropped before the new text is set.
                    for (int i = cvData.Count - 1; i >= 0; i--)
                    {
                        if (col == cvData[i][0] && row == cvData[i][1])
                        {
                            cvData.RemoveAt(i);
                        }
                    }
                    textBox[currentIndex].Text = value;
                }
                else
                {
                    // The box already shows this value, so only currentData is updated and cvData
                    // is left as it is.
                    currentData[col, row] = value;
                }
                SelectTextBox(currentIndex, true);
                // Toolbar button 5 is switched on once a value has been placed; it is left alone
                // when already enabled.
                if (!toolStripButton[5].Enabled)
                {
                    toolStripButton[5].Enabled = true;
                }
            }
            else // value が空白の場合、未確定のマスを確認
            {
                // unspecCell is rebuilt from scratch as the empty cells of currentData in
                // row-major order. Entry 0 is therefore the first empty cell found scanning row 0
                // from left to right, then row 1, and so on.
                unspecCell.Clear();
                for (int tr = 0; tr < gridDimension; tr++)
                {
                    for (int tc = 0; tc < gridDimension; tc++)
                    {
                        if (currentData[tc, tr].Equals(""))
                        {
                            unspecCell.Add(new int[] { tc, tr });
                        }
                    }
                }
                if (unspecCell.Count > 0)
                {
                    // flag stays true only while every empty cell has at least one candidate from
                    // GetValueToUse and none of those candidates appears in GetUsedValues for the
                    // same cell. For example, an empty cell whose candidate list is empty, or one
                    // that lists 5 while 5 is already used there, sets flag false and ends the
                    // scan at that cell.
                    bool flag = true;
                    List<string> valueToUse = new List<string>();
                    for (int i = 0; i < unspecCell.Count; i++) // 未確定のマスが存在し、かつ入力可能かつ結果候補に入っているものがあるかを確認
                    {
                        valueToUse = GetValueToUse(unspecCell[i][0], unspecCell[i][1]);
                        if (valueToUse.Count == 0)
                        {
                            flag = false;
                            break;
                        }
                        else
                        {
                            List<string> stringCollection = GetUsedValues(unspecCell[i][0], unspecCell[i][1]);
                            for (int j = 0; j < valueToUse.Count; j++)
                            {
                                if (stringCollection.Contains(valueToUse[j]))
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }
                        valueToUse.Clear();
                        if (!flag)
                        {
                            break;
                        }
                    }
                    // A blocked grid is handled only when solveUnspec is set. With specMode 0,
                    // unspecCell is replaced by the cells whose current value differs from
                    // solutionData; this includes empty cells where solutionData holds a digit.
                    // Any other specMode ends the step with a status message.
                    if (!flag && solveUnspec)
                    {
                        if (specMode == 0) // もし specMode が 0 で、currentData と solutionData が一致しない場合、
                        {
                            unspecCell.Clear();
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (!currentData[tc, tr].Equals(solutionData[tc, tr]))
                                    {
                                        unspecCell.Add(new int[] { tc, tr });
                                    }
                                }
                            }
                        }
                        else // specMode が 0 以外なら
                        {
                            unspecCell.Clear();
                            SetStatusLabel((int)status.message, "解答不能です。");
                            return;
                        }
                    }
                    // With specMode 1, the hint comes from solutionData when that grid is complete
                    // and agrees with every entered value. Otherwise it comes from altData, which
                    // PuzzleSpecMode recomputes when it does not fit.
                    if (specMode == 1)
                    {
                        bool flag1 = false;
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                // flag1 turns true at the first cell where solutionData is empty
                                // or where a filled current cell disagrees with it, and the row
                                // loop then breaks. flag1 false therefore means solutionData is a
                                // full grid that agrees with every value already entered.
                                if (solutionData[tc, tr].Equals("") || (!currentData[tc, tr].Equals("") && !currentData[tc, tr].Equals(solutionData[tc, tr])))
                                {
                                    flag1 = true;
                                    break;
                                }
                            }
                            if (flag1)
                            {
                                break;
                            }
                        }
                        if (!flag1) // currentData と solutionData が一致している場合
                        {
                            // The hint goes into the first cell in unspecCell, which is the first
                            // empty cell in row-major order. The hintCol and hintRow pair holds (column,
                            // row), even though the names suggest the reverse.
                            int hintCol = unspecCell[0][0], hintRow = unspecCell[0][1];
                            if (!solutionData[hintCol, hintRow].Equals(""))  // solutionData の未確定のマスに入力可能数字があるとき
                            {
                                // currentData is copied before the cells that differ from tempData
                                // are blanked. This lets the full grid be put back after the hint
                                // cell is selected, and also on the failure path.
                                string[,] tempCurrentData = new string[gridDimension, gridDimension];
                                Array.Copy(currentData, tempCurrentData, gridDimension * gridDimension);
                                // The hint is used only when its digit is not already in
                                // GetUsedValues for that cell.
                                if (!GetUsedValues(hintCol, hintRow).Contains(solutionData[hintCol, hintRow]))
                                {
                                    // While the hint box is being selected, currentData keeps only
                                    // the cells that equal tempData; every cell holding anything
                                    // else is emptied.
                                    for (int tr = 0; tr < gridDimension; tr++)
                                    {
                                        for (int tc = 0; tc < gridDimension; tc++)
                                        {
                                            if (!currentData[tc, tr].Equals(tempData[tc, tr]))
                                            {
                                                currentData[tc, tr] = "";
                                            }
                                        }
                                    }
                                    if (currentIndex >= 0)
                                    {
                                        if (!textBox[currentIndex].BackColor.Equals(orgBackColor))
                                        {
                                            SelectTextBox(currentIndex, false);
                                        }
                                    }
                                    SelectTextBox(hintCol + hintRow * gridDimension, true);
                                    orgColor = colorIndex[currentIndex];
                                    colorIndex[currentIndex] = colorMode;
                                    // currentData is replaced by a new array holding the saved
                                    // copy, so the blanking above does not outlast the selection.
                                    currentData = new string[gridDimension, gridDimension];
                                    Array.Copy(tempCurrentData, currentData, gridDimension * gridDimension);
                                    // Stale cvData entries for the hint cell are removed
                                    // backwards, for the same reason as above, before the digit is
                                    // written into the box.
                                    for (int i = cvData.Count - 1; i >= 0; i--)
                                    {
                                        if (hintCol == cvData[i][0] && hintRow == cvData[i][1])
                                        {
                                            cvData.RemoveAt(i);
                                        }
                                    }
                                    textBox[currentIndex].Text = solutionData[hintCol, hintRow];
                                    unspecCell.Clear();
                                }
                                else
                                {
                                    // The hint digit is already used at that cell, so the grid is
                                    // restored from the copy and the step ends with a status
                                    // message.
                                    currentData = new string[gridDimension, gridDimension];
                                    Array.Copy(tempCurrentData, currentData, gridDimension * gridDimension);
                                    SetStatusLabel((int)status.message, "解答不能です。");
                                    unspecCell.Clear();
                                    return;
                                }
                            }
                        }
                        else // 不一致の場合
                        {
                            // flag2 starts true and turns false when altData has an empty cell or
                            // conflicts with a filled current cell. This is the same test that
                            // flag1 applied to solutionData.
                            bool flag2 = true;
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (altData[tc, tr].Equals("") || (!currentData[tc, tr].Equals("") && !currentData[tc, tr].Equals(altData[tc, tr])))
                                    {
                                        flag2 = false;
                                        break;
                                    }
                                }
                                if (!flag2)
                                {
                                    break;
                                }
                            }
                            string[,] tempCurrentData = new string[gridDimension, gridDimension];
                            if (!flag2) // もし currentData と altData が一致しない場合
                            {
                                // The UI is disabled and specSolved cleared so that PuzzleSpecMode
                                // runs its full search instead of returning early. It gets two
                                // separate clones of currentData, one to search on and one to put
                                // back afterwards, and it leaves its result in altData.
                                this.Cursor = Cursors.AppStarting;
                                ButtonEnable(false);
                                SetToolStrip(false);
                                specSolved = false;
                                PuzzleSpecMode((string[,])currentData.Clone(), (string[,])currentData.Clone());
                                ButtonEnable(true);
                                SetToolStrip(true);
                                this.Cursor = Cursors.Default;
                            }
                            // もし currentData と altData が一致しているならなら
                            flag2 = false;
                            // altData is tested again because PuzzleSpecMode may have replaced it.
                            // Here flag2 has the opposite sense and becomes true on an empty or
                            // conflicting altData cell.
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (altData[tc, tr].Equals("") || (!currentData[tc, tr].Equals("") && !currentData[tc, tr].Equals(altData[tc, tr])))
                                    {
                                        flag2 = true;
                                        break;
                                    }
                                }
                                if (flag2)
                                {
                                    break;
                                }
                            }
                            // The hint goes to the first cell of unspecCell only when altData is
                            // complete, agrees with the entered values and has a digit there.
                            if (!flag2 && !altData[unspecCell[0][0], unspecCell[0][1]].Equals(""))
                            {
                                tempCurrentData = new string[gridDimension, gridDimension];
                                Array.Copy(currentData, tempCurrentData, gridDimension * gridDimension);
                                if (!GetUsedValues(unspecCell[0][0], unspecCell[0][1]).Contains(altData[unspecCell[0][0], unspecCell[0][1]]))
                                {
                                    for (int tr = 0; tr < gridDimension; tr++)
                                    {
                                        for (int tc = 0; tc < gridDimension; tc++)
                                        {
                                            if (!currentData[tc, tr].Equals(tempData[tc, tr]))
                                            {
                                                currentData[tc, tr] = "";
                                            }
                                        }
                                    }

                                    // The altData hint repeats the blank, select, restore and
                                    // write sequence of the solutionData hint above, with altData
                                    // as the source of the digit.
                                    if (currentIndex >= 0)
                                    {
                                        if (!textBox[currentIndex].BackColor.Equals(orgBackColor))
                                        {
                                            SelectTextBox(currentIndex, false);
                                        }
                                    }
                                    SelectTextBox(unspecCell[0][0] + unspecCell[0][1] * gridDimension, true);
                                    orgColor = colorIndex[currentIndex];
                                    colorIndex[currentIndex] = colorMode;
                                    currentData = new string[gridDimension, gridDimension];
                                    Array.Copy(tempCurrentData, currentData, gridDimension * gridDimension);
                                    for (int i = cvData.Count - 1; i >= 0; i--)
                                    {
                                        if (unspecCell[0][0] == cvData[i][0] && unspecCell[0][1] == cvData[i][1])
                                        {
                                            cvData.RemoveAt(i);
                                        }
                                    }
                                    textBox[currentIndex].Text = altData[unspecCell[0][0], unspecCell[0][1]];
                                    unspecCell.Clear();
                                }
                                else
                                {
                                    // The altData digit is already used at that cell, so the grid
                                    // is restored and the step ends with a status message.
                                    currentData = new string[gridDimension, gridDimension];
                                    Array.Copy(tempCurrentData, currentData, gridDimension * gridDimension);
                                    SetStatusLabel((int)status.message, "解答不能です。");
                                    unspecCell.Clear();
                                    return;
                                }
                            }
                        }
                    }
                    else if (solveUnspec)
                    {
                        // When specMode is not 1, the hint comes from solutionData at the first
                        // cell of unspecCell. After the specMode 0 rebuild above, that is the
                        // first cell that differs from solutionData.
                        int hintCol = unspecCell[0][0], hintRow = unspecCell[0][1];
                        if (!solutionData[hintCol, hintRow].Equals("")) // solutionData に解答がある場合
                        {
                            if (!GetUsedValues(hintCol, hintRow).Contains(solutionData[hintCol, hintRow]))
                            {
                                if (currentIndex >= 0)
                                {
                                    if (!textBox[currentIndex].BackColor.Equals(orgBackColor))
                                    {
                                        SelectTextBox(currentIndex, false);
                                    }
                                }
                                // Unlike the specMode 1 hints, currentData is not blanked around
                                // the selection here. Placing this hint sets specMode to 1.
                                SelectTextBox(hintCol + hintRow * gridDimension, true);
                                orgColor = colorIndex[currentIndex];
                                colorIndex[currentIndex] = colorMode;
                                for (int i = cvData.Count - 1; i >= 0; i--)
                                {
                                    if (hintCol == cvData[i][0] && hintRow == cvData[i][1])
                                    {
                                        cvData.RemoveAt(i);
                                    }
                                }
                                textBox[currentIndex].Text = solutionData[hintCol, hintRow];
                                unspecCell.Clear();
                                specMode = 1;
                            }
                            else
                            {
                                // A failed hint turns a still-negative specMode into 2; a specMode
                                // of 0 or higher is kept.
                                if (specMode < 0)
                                {
                                    specMode = 2;
                                }
                                SetStatusLabel((int)status.message, "解答不能です。");
                                unspecCell.Clear();
                                return;
                            }
                        }
                        else
                        {
                            // When solutionData has no digit at the cell, the step fails only if
                            // the cell has no candidates. Otherwise nothing is placed and control
                            // falls through to the final status check.
                            if (GetValueToUse(hintCol, hintRow).Count == 0)
                            {
                                if (specMode < 0)
                                {
                                    specMode = 2;
                                }
                                SetStatusLabel((int)status.message, "解答不能です。");
                                unspecCell.Clear();
                                return;
                            }
                        }
                    }
                    else // もし 未確定のマスに入力できる値が存在し、かつ results に入っていないとき
                    {
                        // This branch is taken when solveUnspec is off and specMode is not 1,
                        // whatever the candidate check above found. It starts a new solve instead
                        // of giving a hint.
                        unspecCell.Clear();
                        // Above 64 empty cells, the givens are collected as (column, row) points
                        // and passed to PlaceNumberOnTable on a new thread. Before that, specMode
                        // is set to 1, pLevel to 2, timeCount is reset and the timer is started.
                        // This method does not re-enable the buttons on this path.
                        if (emptyCell > 64)
                        {
                            List<Point> point = new List<Point>();
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (isReadOnly[tc + tr * gridDimension] == true)
                                    {
                                        point.Add(new Point(tc, tr));
                                    }
                                }
                            }
                            pLevel = 2;
                            specMode = 1;
                            ButtonEnable(false);
                            SetToolStrip(false);
                            timeCount = 0;
                            TimerEnabled(true);
                            this.Cursor = Cursors.AppStarting;
                            currentThread = new Thread(PlaceNumberOnTable);
                            currentThread.Start(point);
                        }
                        else
                        {
                            // flag1 stays true only when every cell is read-only; the row loop
                            // stops after the first row that holds an editable cell.
                            bool flag1 = true;
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (!isReadOnly[tc + tr * gridDimension])
                                    {
                                        flag1 = false;
                                    }
                                }
                                if (!flag1)
                                {
                                    break;
                                }
                            }
                            if (flag1)
                            {
                                // With every cell read-only, altData is copied into solutionData.
                                // The step then restarts through NextSolution and a recursive
                                // FollowNextSolution call with the value and cell it returns.
                                Array.Copy(altData, solutionData, gridDimension * gridDimension);
                                value = NextSolution(ref col, ref row, false);
                                FollowNextSolution(value, col, row);
                            }
                            else
                            {
                                // Otherwise currentData is saved into tempData, placeMode is set
                                // to 2, and GetWholeSolution runs on a new thread with the UI
                                // disabled.
                                placeMode = 2;
                                Array.Copy(currentData, tempData, gridDimension * gridDimension);
                                ButtonEnable(false);
                                SetToolStrip(false);
                                this.Cursor = Cursors.AppStarting;
                                currentThread = new Thread(GetWholeSolution);
                                currentThread.Start();
                            }
                        }
                    }
                }
                else
                {
                    // With no empty cell left, only the buttons are re-enabled.
                    ButtonEnable(true);
                }
                // Every path that did not return reaches this check. The message is therefore also
                // shown after the solveUnspec hint and after the PlaceNumberOnTable start, both of
                // which set specMode to 1.
                if (specMode == 1)
                {
                    SetStatusLabel((int)status.message, "唯一解のマスが見つかりません。");
                }
            }
        }

        /// <summary>
        /// Works out specMode for the grid in data. Returns whether every editable cell has a digit
        /// in solutionData or in tempData after the search. data0 is the grid to put back into
        /// currentData at the end; an array of another size leaves currentData as the search left
        /// it. Once specMode is not -1, specSolved makes later calls return true at once without
        /// touching altData.
        /// </summary>
        private bool PuzzleSpecMode(string[,] data, string[,] data0)
        {
            if (specSolved)
            {
                return true;
            }
            // tempData is saved here because the search helpers overwrite it. It is put back at
            // the end, after its final contents have been copied into altData.
            string[,] temp = new string[gridDimension, gridDimension];
            Array.Copy(tempData, temp, gridDimension * gridDimension);
            bool flag = false;
            // canDo collects the search outcome. It is 0 when no candidate led to a full grid, 1
            // for one full grid, and 2 or more for a second, differing grid or a conflict with
            // solutionData. iteraCount limits how deep the helpers recurse.
            canDo = iteraCount = 0;
            IterativelyPuzzleSpecMode(data);
            // With exactly one outcome, specMode becomes 1 when solutionData and tempData are both
            // full at every editable cell but differ at one of them.
            if (canDo == 1)
            {
                flag = false;
                for (int tr = 0; tr < gridDimension; tr++)
                {
                    for (int tc = 0; tc < gridDimension; tc++)
                    {
                        if (!isReadOnly[tc + tr * gridDimension])
                        {
                            if (solutionData[tc, tr].Equals("") || tempData[tc, tr].Equals(""))
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    if (flag)
                    {
                        break;
                    }
                }
                if (!flag)
                {
                    for (int tr = 0; tr < gridDimension; tr++)
                    {
                        for (int tc = 0; tc < gridDimension; tc++)
                        {
                            if (!isReadOnly[tc + tr * gridDimension] && !solutionData[tc, tr].Equals(tempData[tc, tr]))
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            break;
                        }
                    }
                    if (flag)
                    {
                        specMode = 1;
                    }
                }
                // Still inside the single-outcome case: a negative specMode means nothing has
                // decided it yet. The editable cells are cleared back to the givens, and
                // FillNumberTable1 is run with solveAnyway forced off, its earlier value restored
                // afterwards. The stopwatch sw is restarted just before the fill.
                if (specMode < 0)
                {
                    flag = true;

                    for (int tr = 0; tr < gridDimension; tr++)
                    {
                        for (int tc = 0; tc < gridDimension; tc++)
                        {
                            if (!isReadOnly[tc + tr * gridDimension] && !currentData[tc, tr].Equals(""))
                            {
                                currentData[tc, tr] = "";
                            }
                        }
                    }
                    bool flag1 = solveAnyway;
                    solveAnyway = false;
                    CanSpecifyCellValue(0);
                    sw.Reset();
                    sw.Start();
                    flag = FillNumberTable1();
                    solveAnyway = flag1;
                    if (flag)
                    {
                        flag = false;
                        bool flag2;
                        bool flag3;
                        // flag2 records whether solutionData is full at every editable cell, and
                        // flag3 records the same for tempData.
                        flag2 = flag3 = true;
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                if (!isReadOnly[tc + tr * gridDimension])
                                {
                                    if (solutionData[tc, tr].Equals(""))
                                    {
                                        flag2 = false;
                                    }
                                    if (tempData[tc, tr].Equals(""))
                                    {
                                        flag3 = false;
                                    }
                                }
                            }
                        }
                        // data is reused as the reference grid through a new array, so the
                        // caller's array is not written. tempData is the reference only when it is
                        // full and solutionData is not; in every other case solutionData is used.
                        data = new string[gridDimension, gridDimension];
                        if (!flag2 && flag3)
                        {
                            Array.Copy(tempData, data, gridDimension * gridDimension);
                        }
                        else
                        {
                            Array.Copy(solutionData, data, gridDimension * gridDimension);
                        }
                        // specMode is 1 when some cell has a value in both currentData and the
                        // reference grid and the two differ, and 0 otherwise. An empty cell on
                        // either side never counts as a conflict.
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                if (!currentData[tc, tr].Equals("") && !data[tc, tr].Equals("") && !currentData[tc, tr].Equals(data[tc, tr]))
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                break;
                            }
                        }
                        if (flag)
                        {
                            specMode = 1;
                        }
                        else
                        {
                            specMode = 0;
                        }
                    }
                    else // 唯一解が存在しない場合
                    {
                        // The fill failed, so the search falls back to repeatedly asking
                        // NextSolution for forced cells on a grid cleared to the givens. solvedCount
                        // starts from the CanSpecifyCellValue count and increases with each
                        // placement.
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                if (!isReadOnly[tc + tr * gridDimension] && !currentData[tc, tr].Equals(""))
                                {
                                    currentData[tc, tr] = "";
                                }
                            }
                        }
                        int solvedCount = CanSpecifyCellValue(0), col = 0, row = 0;
                        string value;
                        while (true)
                        {
                            // Each non-empty value is written to currentData at the column and row
                            // that NextSolution reports through the ref arguments. An empty value
                            // ends the loop, and flag records that at least one placement was
                            // made.
                            value = NextSolution(ref col, ref row, false);
                            if (value.Equals(""))
                            {
                                break;
                            }
                            currentData[col, row] = value;
                            solvedCount++;
                            flag = true;
                        }
                        // If the forced placements reach the emptyCell count, the board was
                        // solved by forced moves alone. It is then compared with solutionData.
                        if (solvedCount == emptyCell)
                        {
                            // flag stays true only when at least one placement was made and every
                            // cell of currentData equals solutionData; a mismatch in any row
                            // leaves it false. For example, with emptyCell 50, a starting count of
                            // 20 and 30 placements, the counts match and this comparison chooses
                            // specMode 0 or 1.
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (!currentData[tc, tr].Equals(solutionData[tc, tr]))
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                            }
                            if (flag)
                            {
                                specMode = 0;
                            }
                            else
                            {
                                specMode = 1;
                            }
                        }
                        else
                        {
                            // When the count falls short and no placement was made, specMode is 1
                            // if solutionData is full and 2 if it has an empty cell. When
                            // placements were made but still fell short, specMode is left
                            // unchanged.
                            if (!flag)
                            {
                                for (int tr = 0; tr < gridDimension; tr++)
                                {
                                    for (int tc = 0; tc < gridDimension; tc++)
                                    {
                                        if (solutionData[tc, tr].Equals(""))
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                    if (flag)
                                    {
                                        break;
                                    }
                                }
                                if (!flag)
                                {
                                    specMode = 1;
                                }
                                else
                                {
                                    specMode = 2;
                                }
                            }
                        }
                    }
                }
            }
            else if (canDo > 1)
            {
                // Two differing full grids, or a conflict with solutionData, settle specMode at 1
                // directly.
                flag = true;
                specMode = 1;
            }
            // Any decided specMode marks the search as done, so later calls return at once until
            // specSolved is cleared again, as FollowNextSolution does before its own call.
            if (specMode != -1)
            {
                specSolved = true;
            }
            // Length of a two-dimensional array counts all its elements, so a 9 by 9 data0 gives
            // 81 and passes when gridDimension is 9.
            if (data0.Length == gridDimension * gridDimension)
            {
                currentData = new string[gridDimension, gridDimension];
                Array.Copy(data0, currentData, gridDimension * gridDimension);
            }
            // The return value is false if some editable cell is empty in both solutionData and
            // tempData, and true otherwise.
            flag = true;
            for (int tr = 0; tr < gridDimension; tr++)
            {
                for (int tc = 0; tc < gridDimension; tc++)
                {
                    if (!isReadOnly[tc + tr * gridDimension] && solutionData[tc, tr].Equals("") && tempData[tc, tr].Equals(""))
                    {
                        flag = false;
                        break;
                    }
                }
                if (!flag)
                {
                    break;
                }
            }
            // altData receives the search result held in tempData before tempData gets its saved
            // contents back. FollowNextSolution reads altData when it builds hints.
            altData = new string[gridDimension, gridDimension];
            Array.Copy(tempData, altData, gridDimension * gridDimension);
            tempData = new string[gridDimension, gridDimension];
            Array.Copy(temp, tempData, gridDimension * gridDimension);
            return flag;
        }

        /// <summary>
        /// Tries each candidate at each empty cell of data and uses CanSpecifyCellValue to see
        /// whether the rest of the grid follows, recording the outcome in canDo. Its body runs at
        /// most twice per PuzzleSpecMode call, because iteraCount is shared and checked before it
        /// is incremented. Any positive canDo stops further calls at once.
        /// </summary>
        private void IterativelyPuzzleSpecMode(string[,] data)
        {
            if (canDo > 0) { return; }
            if (iteraCount > 1) { return; }
            iteraCount++;
            bool flag1, flag2 = false;
            int index;
            List<string> valueToUse = new List<string>();
            string[,] solutionCopy;
            List<int[]> cell = new List<int[]>();
            // currentData is replaced by a copy of data, so the trials below never write the
            // caller's array. Every trial and every cell starts again from this copy.
            currentData = new string[gridDimension, gridDimension];
            Array.Copy(data, currentData, gridDimension * gridDimension);
            for (int tr = 0; tr < gridDimension; tr++)
            {
                for (int tc = 0; tc < gridDimension; tc++)
                {
                    if (currentData[tc, tr].Equals(""))
                    {
                        cell.Add(new int[] { tc, tr });
                    }
                }
            }
            for (int i = 0; i < cell.Count; i++)
            {
                valueToUse.Clear();
                valueToUse = GetValueToUse(cell[i][0], cell[i][1]);
                flag1 = true;
                index = 0;
                // For each candidate, solutionData is backed up and the candidate is placed. The
                // trial counts as a completion when CanSpecifyCellValue returns one less than the
                // number of empty cells: with 12 empty cells, a return of 11 is a completion.
                for (int j = 0; j < valueToUse.Count; j++)
                {
                    solutionCopy = new string[gridDimension, gridDimension];
                    Array.Copy(solutionData, solutionCopy, gridDimension * gridDimension);
                    currentData[cell[i][0], cell[i][1]] = valueToUse[j];
                    if (CanSpecifyCellValue(0) == cell.Count - 1)
                    {
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                // A completion that conflicts with a filled solutionData cell sets
                                // index to 2 and stops trying this cell's candidates.
                                if (!solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals(currentData[tc, tr]))
                                {
                                    index = 2;
                                    flag1 = false;
                                    break;
                                }
                            }
                            if (!flag1)
                            {
                                break;
                            }
                        }
                        if (!flag1)
                        {
                            break;
                        }
                        // flag2 is not reset between cells, so once any completion has been seen,
                        // each later completion is compared with this.tempData. The first
                        // differing cell adds one to index and ends the candidates. A matching
                        // cell that conflicts with solutionData sets index to 2.
                        if (flag2)
                        {
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (!this.tempData[tc, tr].Equals(currentData[tc, tr]))
                                    {
                                        index++;
                                        flag1 = false;
                                        break;
                                    }
                                    else
                                    {
                                        if (!solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals(currentData[tc, tr]))
                                        {
                                            index = 2;
                                            flag1 = false;
                                            break;
                                        }
                                    }
                                }
                                if (!flag1)
                                {
                                    break;
                                }
                            }
                            if (!flag1)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // The first completion only sets flag2 and raises index to 1;
                            // this.tempData is not updated at this point.
                            flag2 = true;
                            index++;
                        }
                    }
                    else
                    {
                        // When the trial does not complete, solutionData is restored from the
                        // backup and the search goes one level deeper with a clone of the trial
                        // grid. That call returns at once if iteraCount or canDo already forbid
                        // it.
                        solutionData = new string[gridDimension, gridDimension];
                        Array.Copy(solutionCopy, solutionData, gridDimension * gridDimension);
                        IterativelyPuzzleSpecMode((string[,])currentData.Clone());
                    }
                    // currentData goes back to data before the next candidate. When a break above
                    // left the loop, this line is skipped and the trial grid is still in
                    // currentData.
                    currentData = new string[gridDimension, gridDimension];
                    Array.Copy(data, currentData, gridDimension * gridDimension);
                }
                // canDo keeps the largest index seen at any cell. A cell that ended early stores
                // its trial grid in this.tempData and stops the scan; otherwise the scan stops
                // once canDo exceeds 1.
                if (canDo < index)
                {
                    canDo = index;
                }
                if (!flag1)
                {
                    this.tempData = new string[gridDimension, gridDimension];
                    Array.Copy(currentData, this.tempData, gridDimension * gridDimension);
                    break;
                }
                else
                {
                    if (canDo > 1)
                    {
                        break;
                    }
                }
                currentData = new string[gridDimension, gridDimension];
                Array.Copy(data, currentData, gridDimension * gridDimension);
            }
            valueToUse.Clear();
            // When no outcome was found, a grid without empty cells sets specMode to 1 if it
            // conflicts with solutionData and to 0 if not. With more than one empty cell, each
            // candidate of the first empty cell is tried by IterativelyPuzzleSpecMode1, stopping
            // at the first positive canDo. With exactly one empty cell, nothing more is done.
            if (canDo == 0)
            {
                if (cell.Count == 0)
                {
                    flag2 = false;
                    for (int tr = 0; tr < gridDimension; tr++)
                    {
                        for (int tc = 0; tc < gridDimension; tc++)
                        {
                            if (!currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals(solutionData[tc, tr]))
                            {
                                flag2 = true;
                                break;
                            }
                        }
                        if (flag2)
                        {
                            break;
                        }
                    }
                    if (flag2)
                    {
                        specMode = 1;
                    }
                    else
                    {
                        specMode = 0;
                    }
                }
                if (cell.Count > 1)
                {
                    valueToUse = GetValueToUse(cell[0][0], cell[0][1]);
                    for (int i = 0; i < valueToUse.Count; i++)
                    {
                        currentData = new string[gridDimension, gridDimension];
                        Array.Copy(data, currentData, gridDimension * gridDimension);
                        currentData[cell[0][0], cell[0][1]] = valueToUse[i];
                        // data is bound to a new array holding the trial, so the caller's array
                        // stays unchanged. After each branch that leaves canDo at 0, every
                        // originally empty cell of this array is blanked, so the next candidate
                        // starts from the same position.
                        data = new string[gridDimension, gridDimension];
                        Array.Copy(currentData, data, gridDimension * gridDimension);
                        IterativelyPuzzleSpecMode1(data);
                        if (canDo > 0)
                        {
                            break;
                        }
                        for (int j = 0; j < cell.Count; j++)
                        {
                            data[cell[j][0], cell[j][1]] = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same trial scheme as IterativelyPuzzleSpecMode, with three differences. The
        /// iteraCount limit applies only when solveAnyway is set, and then only after iteraCount
        /// passes 10. Each completion is stored in this.tempData. A trial that does not complete is
        /// undone without going deeper; deeper search happens only through the first-empty-cell
        /// loop at the end, which calls this method again.
        /// </summary>
        private void IterativelyPuzzleSpecMode1(string[,] data)
        {
            if (canDo > 0) { return; }
            if (solveAnyway && iteraCount > 10) { return; }
            iteraCount++;
            bool flag1, flag2 = false;
            int index;
            List<string> valueToUse = new List<string>();
            string[,] solutionCopy;
            List<int[]> cell = new List<int[]>();
            currentData = new string[gridDimension, gridDimension];
            Array.Copy(data, currentData, gridDimension * gridDimension);
            for (int tr = 0; tr < gridDimension; tr++)
            {
                for (int tc = 0; tc < gridDimension; tc++)
                {
                    if (currentData[tc, tr].Equals(""))
                    {
                        cell.Add(new int[] { tc, tr });
                    }
                }
            }
            for (int i = 0; i < cell.Count; i++)
            {
                valueToUse.Clear();
                valueToUse = GetValueToUse(cell[i][0], cell[i][1]);
                flag1 = true;
                index = 0;
                for (int j = 0; j < valueToUse.Count; j++)
                {
                    solutionCopy = new string[gridDimension, gridDimension];
                    Array.Copy(solutionData, solutionCopy, gridDimension * gridDimension);
                    currentData[cell[i][0], cell[i][1]] = valueToUse[j];
                    // Same completion test as above: CanSpecifyCellValue must account for every
                    // empty cell except the one just filled.
                    if (CanSpecifyCellValue(0) == cell.Count - 1)
                    {
                        for (int tr = 0; tr < gridDimension; tr++)
                        {
                            for (int tc = 0; tc < gridDimension; tc++)
                            {
                                if (!solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals(currentData[tc, tr]))
                                {
                                    index = 2;
                                    flag1 = false;
                                    break;
                                }
                            }
                            if (!flag1)
                            {
                                break;
                            }
                        }
                        if (!flag1)
                        {
                            break;
                        }
                        // Example: candidates 3 and 7 at one cell both complete and their grids
                        // differ. index goes from 0 to 1 on 3, whose grid is then stored, and from
                        // 1 to 2 on 7, so canDo becomes 2.
                        if (flag2)
                        {
                            for (int tr = 0; tr < gridDimension; tr++)
                            {
                                for (int tc = 0; tc < gridDimension; tc++)
                                {
                                    if (!this.tempData[tc, tr].Equals(currentData[tc, tr]))
                                    {
                                        index++;
                                        flag1 = false;
                                        break;
                                    }
                                    else
                                    {
                                        if (!solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals(currentData[tc, tr]))
                                        {
                                            index = 2;
                                            flag1 = false;
                                            break;
                                        }
                                    }
                                }
                                if (!flag1)
                                {
                                    break;
                                }
                            }
                            if (!flag1)
                            {
                                break;
                            }
                        }
                        else
                        {
                            flag2 = true;
                            index++;
                        }
                        // Here each completion is stored. The reset at the end of the loop then
                        // gives the next trial the grid as it was before this one.
                        this.tempData = new string[gridDimension, gridDimension];
                        Array.Copy(currentData, this.tempData, gridDimension * gridDimension);
                    }
                    else
                    {
                        // A trial that does not complete puts currentData back from data and
                        // solutionData back from the backup; no deeper call is made here.
                        currentData = new string[gridDimension, gridDimension];
                        Array.Copy(data, currentData, gridDimension * gridDimension);
                        solutionData = new string[gridDimension, gridDimension];
                        Array.Copy(solutionCopy, solutionData, gridDimension * gridDimension);
                    }
                    currentData = new string[gridDimension, gridDimension];
                    Array.Copy(data, currentData, gridDimension * gridDimension);
                }
                if (canDo < index)
                {
                    canDo = index;
                }
                // The trial grid is not saved when the scan stops, because each completion was
                // already stored above.
                if (!flag1 || canDo > 1)
                {
                    break;
                }
                currentData = new string[gridDimension, gridDimension];
                Array.Copy(data, currentData, gridDimension * gridDimension);
            }
            valueToUse.Clear();
            // The tail matches IterativelyPuzzleSpecMode. A full grid decides specMode 0 or 1
            // against solutionData. With more than one empty cell, each candidate of the first
            // empty cell is tried by calling this method again.
            if (canDo == 0)
            {
                if (cell.Count == 0)
                {
                    flag2 = false;
                    for (int tr = 0; tr < gridDimension; tr++)
                    {
                        for (int tc = 0; tc < gridDimension; tc++)
                        {
                            if (!currentData[tc, tr].Equals("") && !solutionData[tc, tr].Equals("") && !currentData[tc, tr].Equals(solutionData[tc, tr]))
                            {
                                flag2 = true;
                                break;
                            }
                        }
                        if (flag2)
                        {
                            break;
                        }
                    }
                    if (flag2)
                    {
                        specMode = 1;
                    }
                    else
                    {
                        specMode = 0;
                    }
                }
                // Each branch call gets its own array, and the originally empty cells are blanked
                // after a branch that leaves canDo at 0. Because iteraCount only grows, once it
                // passes 10 with solveAnyway set, every remaining branch returns at once.
                if (cell.Count > 1)
                {
                    valueToUse = GetValueToUse(cell[0][0], cell[0][1]);
                    for (int i = 0; i < valueToUse.Count; i++)
                    {
                        currentData = new string[gridDimension, gridDimension];
                        Array.Copy(data, currentData, gridDimension * gridDimension);
                        currentData[cell[0][0], cell[0][1]] = valueToUse[i];
                        data = new string[gridDimension, gridDimension];
                        Array.Copy(currentData, data, gridDimension * gridDimension);
                        IterativelyPuzzleSpecMode1(data);
                        if (canDo > 0)
                        {
                            break;
                        }
                        for (int j = 0; j < cell.Count; j++)
                        {
                            data[cell[j][0], cell[j][1]] = "";
                        }
                    }
                }
            }
        }
    }
}
