using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace NumPlace
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets placeMode0 to 5 so that the follow-up steps (FollowPlaceNumberOnTable,
        /// CertificateSolution) see that a check was asked for. solveUnspec is true only for pLevel
        /// 0 and 1, and it picks the main branch below: the search or check for levels 2 and up, or
        /// GetPuzzleSolution or an immediate check for levels 0 and 1.
        /// </summary>
        void button4_Click(object sender, EventArgs e)                      //解答検証用ボタンクリック処理
        {
            // 検証中は、ボタンを押せないようにする。
            if (placeMode == 5) return;

            SetStatusLabel((int)status.message, "解答検証中...");
            placeMode0 = 5;
            cvMode = 0;
            solveUnspec = pLevel < 2;
            // If the current editable cell still shows a highlight (its back colour differs from
            // orgBackColor), SelectTextBox is called with false on it before the check repaints
            // the grid.
            if (currentIndex >= 0 && !isReadOnly[currentIndex])
                if (!textBox[currentIndex].BackColor.Equals(orgBackColor))
                    SelectTextBox(currentIndex, false);

            if (!solveUnspec)
            {
                if (pLevel == 2)    // 暗号パズルの場合
                {
                    // bComp stays true only when solutionData holds a value in every cell; one
                    // empty string is enough to leave both loops.
                    bool bComp = true;  // 解答完成か。未入力のセルがないか
                    for (int iRow = 0; iRow < gridDimension; iRow++)
                    {
                        for (int iCol = 0; iCol < gridDimension; iCol++)
                            if (solutionData[iCol, iRow].Equals(string.Empty))
                            {
                                bComp = false;
                                break;
                            }
                        if (!bComp)
                            break;
                    }

                    if (bComp)      // 暗号解読に成功した場合
                    {
                        CertificateSolution();
                        return;
                    }
                    else            // 暗号未解読の場合
                    {
                        // For an unsolved cipher puzzle, the read-only cells are gathered as the
                        // pattern of givens, and a grid is generated for them on a worker thread;
                        // the follow-up on the UI thread sees placeMode0 == 5 and runs the check.
                        List<Point> iPtList = new List<Point>();
                        for (int iRow = 0; iRow < gridDimension; iRow++)
                            for (int iCol = 0; iCol < gridDimension; iCol++)
                                if (isReadOnly[iCol + iRow * gridDimension])
                                    iPtList.Add(new Point(iCol, iRow));

                        // While the worker runs, the buttons and tool strip stay off and the
                        // cursor shows background work; the follow-up on the UI thread turns them
                        // back on.
                        ButtonEnable(false);
                        SetToolStrip(false);
                        this.Cursor = Cursors.AppStarting;
                        currentThread = new Thread(new ParameterizedThreadStart(PlaceNumberOnTable));
                        currentThread.Start(iPtList);
                        return;
                    }
                }
                else                // 通常モードの場合
                {
                    // Counts empty text boxes and blanks the matching currentData cells so the
                    // array matches the screen; bData records whether solutionData still has any
                    // gap.
                    int iUnfixedCell = 0;
                    bool bData = false;
                    
                    for (int iRow = 0; iRow < gridDimension; iRow++)
                    {
                        for (int iCol = 0; iCol < gridDimension; iCol++)
                        {
                            if (textBox[iCol + iRow * gridDimension].Text.Equals(string.Empty))
                            {
                                currentData[iCol, iRow] = string.Empty;
                                iUnfixedCell++;
                            }
                            if (solutionData[iCol, iRow].Equals(string.Empty))
                                bData = true;
                        }
                    }
                    
                    // A board with no empty box and no complete stored solution makes the player's
                    // own values the stored solution, so the check compares them with themselves.
                    if (iUnfixedCell == 0 && bData)
                    {
                        solutionData = new string[gridDimension, gridDimension];
                        Array.Copy(currentData, solutionData, gridDimension * gridDimension);
                    }

                    // Empty boxes pick the route: fewer than 21 (e.g. 20) runs StartPuzzleSpecMode
                    // on a worker, while 21 or more falls through to the altData test.
                    if (iUnfixedCell > 0)
                    {
                        if (iUnfixedCell < 21)
                        {
                            ButtonEnable(false);
                            SetToolStrip(false);
                            this.Cursor = Cursors.AppStarting;
                            currentThread = new Thread(new ThreadStart(StartPuzzleSpecMode));
                            currentThread.Start();
                            return;
                        }

                        // bData is reused here to flag an editable cell that has no value in
                        // altData.
                        bData = false;
                        for (int iRow = 0; iRow < gridDimension; iRow++)
                        {
                            for (int iCol = 0; iCol < gridDimension; iCol++)
                            {
                                if (!isReadOnly[iCol + iRow * gridDimension])
                                    if (altData[iCol, iRow].Equals(string.Empty))
                                    {
                                        bData = true;
                                        break;
                                    }
                            }
                            if (bData)
                                break;
                        }

                        // altData has a gap, so the whole solution is searched on a worker thread
                        // with placeMode set to 2.
                        if (bData)
                        {
                            placeMode = 2;
                            ButtonEnable(false);
                            SetToolStrip(false);
                            this.Cursor = Cursors.AppStarting;
                            currentThread = new Thread(new ThreadStart(GetWholeSolution));
                            currentThread.Start();
                            return;
                        }
                        else
                        {
                            // altData has a value in every editable cell, so it becomes the
                            // solution and solveUnspec is set before the check.
                            solutionData = new string[gridDimension, gridDimension];
                            Array.Copy(altData, solutionData, gridDimension * gridDimension);
                            solveUnspec = true;
                        }
                    }
                    CertificateSolution();
                    return;
                }
            }
            else
            {
                // For pLevel 0 and 1, a negative specMode starts GetPuzzleSolution on a worker
                // with a clone of currentData, so the worker gets its own array; any other
                // specMode checks the stored solutions at once.
                if (specMode < 0)
                {
                    ButtonEnable(false);
                    SetToolStrip(false);
                    this.Cursor = Cursors.AppStarting;
                    currentThread = new Thread(new ParameterizedThreadStart(GetPuzzleSolution));
                    currentThread.Start(currentData.Clone());
                    return;
                }
                else
                    CertificateSolution();
            }
        }

        /// <summary>
        /// Starting at currentIndex, repeatedly asks NextSolution for the next value and position
        /// and hands them to followNextSolutionDelegate through Invoke. Invoke runs the update on
        /// the UI thread and waits for it before currentData is scanned. The loop ends once a pass
        /// finds no empty cell in currentData.
        /// </summary>
        void SolveAll()
        {
            bool solved;
            string str;

            // col and row start at currentIndex: with gridDimension 9 and currentIndex 40, col is
            // 4 and row is 4. NextSolution updates them by reference, so each pass continues where
            // the last one ended.
            int col = currentIndex % gridDimension, row = currentIndex / gridDimension;
            do
            {
                solved = true;
                str = NextSolution(ref col, ref row, false);
                Invoke(followNextSolutionDelegate, new Object[] { str, col, row });
                for (int iRow = 0; iRow < gridDimension; iRow++)
                {
                    for (int iCol = 0; iCol < gridDimension; iCol++)
                        if (currentData[iCol, iRow].Equals(string.Empty))
                        {
                            solved = false;
                            break;
                        }
                    if (!solved)
                        break;
                }
            } while (!solved);
        }

        /// <summary>
        /// Runs on a worker thread. It first runs PuzzleSpecMode and then decides from altData
        /// whether a full answer exists or the whole-solution search is still needed.
        /// </summary>
        void StartPuzzleSpecMode()
        {
            // Two separate clones are passed, so PuzzleSpecMode can change either one without
            // touching currentData or the other clone.
            PuzzleSpecMode((string[,])currentData.Clone(), (string[,])currentData.Clone());
            bool emptyData = false;
            for (int iRow = 0; iRow < gridDimension; iRow++)
            {
                for (int iCol = 0; iCol < gridDimension; iCol++)
                {
                    if (!isReadOnly[iCol + iRow * gridDimension])
                    {
                        if (altData[iCol, iRow].Equals(string.Empty))
                        {
                            emptyData = true;
                            break;
                        }
                    }
                }
                if (emptyData)
                    break;
            }

            // An editable cell still empty in altData means no full answer came out, so
            // GetWholeSolution runs next on this same worker thread.
            if (emptyData)
            {
                GetWholeSolution();
                return;
            }
            else
            {
                // Otherwise altData becomes the solution, and CertificateSolution runs through
                // Invoke because it changes controls and must run on the UI thread.
                solutionData = new string[gridDimension, gridDimension];
                Array.Copy(altData, solutionData, gridDimension * gridDimension);
                solveUnspec = true;
                Invoke(certificateSolutionDelegate);
            }
        }

        /// <summary>
        /// Chooses which stored answer fits the player's entries, writes it into the boxes, reports
        /// success or failure, and always restores the controls at the end.
        /// </summary>
        void CertificateSolution()                  // 解答検証
        {
            // colorMode 2 is the colour index given below to each box the check rewrites.
            colorMode = 2;
            allSolved = true;
            // result turns false when a player value differs from a non-empty chosen answer.
            // hasEmpty and overwrited record gaps in solutionData and tempData. isEmpty0 notes a
            // player value where the chosen answer is empty, and isEmpty1 notes a box still empty
            // after the fill.
            bool result = true, hasEmpty = false, overwrited = false;
            // correct, correct0 and correct1 say whether solutionData, tempData and altData agree
            // with every value the player entered. correctX says whether every editable box holds
            // a value that passes the check below.
            bool correct = true, correct0 = true, correct1 = true, correctX = true;
            bool isEmpty0 = false, isEmpty1 = false;
            string str;
            string[,] pData = new string[gridDimension, gridDimension];

            // A candidate answer fails at a cell when it has no value there, or when the player
            // entered a different one; cells the player left empty never make it fail.
            for (int iRow = 0; iRow < gridDimension; iRow++)
                for (int iCol = 0; iCol < gridDimension; iCol++)
                    if (!isReadOnly[iCol + iRow * gridDimension])
                    {
                        if (solutionData[iCol, iRow].Equals(string.Empty) || (!currentData[iCol, iRow].Equals(string.Empty) &&
                            !currentData[iCol, iRow].Equals(solutionData[iCol, iRow])))
                            correct = false;
                        if (tempData[iCol, iRow].Equals(string.Empty) || (!currentData[iCol, iRow].Equals(string.Empty) &&
                            !currentData[iCol, iRow].Equals(tempData[iCol, iRow])))
                            correct0 = false;
                        if (altData[iCol, iRow].Equals(string.Empty) || (!currentData[iCol, iRow].Equals(string.Empty) &&
                            !currentData[iCol, iRow].Equals(altData[iCol, iRow])))
                            correct1 = false;
                        if (solutionData[iCol, iRow].Equals(string.Empty))
                            hasEmpty = true;
                        if (tempData[iCol, iRow].Equals(string.Empty))
                            overwrited = true;
                    }
            // Picks pData: altData when only it agrees, tempData when only it agrees, and
            // solutionData otherwise. Example: a player 5 where solutionData and tempData hold 3
            // and altData holds 5, with no other difference, gives correct = correct0 = false and
            // correct1 = true, so altData is used.
            if (!correct && !correct0 && correct1)
                Array.Copy(altData, pData, gridDimension * gridDimension);
            else if (!correct && correct0 && !correct1)
                Array.Copy(tempData, pData, gridDimension * gridDimension);
            else
                Array.Copy(solutionData, pData, gridDimension * gridDimension);

            // placeMode takes the mode that started the work, which is 5 for a check from
            // button4_Click.
            placeMode = placeMode0;
            for (int iRow = 0; iRow < gridDimension; iRow++)
                for (int iCol = 0; iCol < gridDimension; iCol++)
                {
                    // The scan reuses currentIndex, so when the method returns it points at the
                    // last cell, gridDimension * gridDimension - 1.
                    currentIndex = iCol + iRow * gridDimension;
                    // Every backColor entry is reset to 0 first; read-only cells then get 1 and
                    // the pattern colour.
                    backColor[currentIndex] = 0;
                    if (isReadOnly[currentIndex])
                    {
                        backColor[currentIndex] = 1;
                        textBox[currentIndex].BackColor = ptrnBackColor;
                    }
                    else
                    {
                        // A player value that differs from pData counts against result only when
                        // pData has a value there; otherwise isEmpty0 notes it.
                        if (!currentData[iCol, iRow].Equals(string.Empty) && !currentData[iCol, iRow].Equals(pData[iCol, iRow]))
                        {
                            if (!pData[iCol, iRow].Equals(string.Empty))
                                result = false;
                            else
                                isEmpty0 = true;
                        }
                        // correctX is read from the box before any rewrite. An empty box fails it,
                        // but a value that differs from pData fails it only if GetUsedValues for
                        // that cell already lists it, so a different value that is not listed
                        // still passes.
                        str = textBox[currentIndex].Text;
                        if (str.Equals(string.Empty))
                            correctX = false;
                        else if (!str.Equals(pData[iCol, iRow]))
                        {
                            if (correctX && GetUsedValues(iCol, iRow).Contains(str))
                                correctX = false;
                        }
                        // Unless specMode is 1, every box that differs from pData is overwritten
                        // with it in colour colorMode, and orgColor takes the previous colour
                        // index. With specMode 1, only empty boxes are filled, so the player's own
                        // values stay.
                        if (specMode != 1)
                        {
                            if (!str.Equals(pData[iCol, iRow]))
                            {
                                orgColor = colorIndex[currentIndex];
                                colorIndex[currentIndex] = colorMode;
                                textBox[currentIndex].Text = pData[iCol, iRow];
                            }
                        }
                        else if (str.Equals(string.Empty))
                        {
                            orgColor = colorIndex[currentIndex];
                            colorIndex[currentIndex] = colorMode;
                            textBox[currentIndex].Text = pData[iCol, iRow];
                        }

                        // If pData is empty at this cell as well, the box stays empty and isEmpty1
                        // is set.
                        if (textBox[currentIndex].Text.Equals(string.Empty))
                            isEmpty1 = true;
                    }
                }

            // Results are reported only when no box is left empty after the fill.
            if (!isEmpty1)
            {
                SetStatusLabel((int)status.message, "");
                // && binds tighter than ||, so specMode becomes 1 for any cipher puzzle, or when a
                // player value clashed with a non-empty answer and none sat where the answer was
                // empty.
                if (!isEmpty0 && !result || pLevel == 2)
                    specMode = 1;
                // On success, the player's editable values become solutionData, and the message
                // notes that there is no unique solution when specMode is 1.
                if (correctX)
                {
                    for (int iRow = 0; iRow < gridDimension; iRow++)
                        for (int iCol = 0; iCol < gridDimension; iCol++)
                            if (!isReadOnly[iCol + iRow * gridDimension])
                                solutionData[iCol, iRow] = currentData[iCol, iRow];
                    str = "正解!!";
                    if (specMode == 1)
                        str += "\n(唯一解はありません)";
                    MessageBox.Show(str, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (hasEmpty & overwrited)
            {
                // Reached when a box stayed empty and both solutionData and tempData have gaps at
                // editable cells; specMode 2 marks that no answer was obtained.
                specMode = 2;
                SetStatusLabel((int)status.message, "解答が得られませんでした。");
            }

            // Whatever the outcome, saveData is cleared, the controls return, the timer stops and
            // the cursor goes back to the arrow.
            saveData = false;
            ButtonEnable(true);
            SetToolStrip(true);
            TimerEnabled(false);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Ends a check. It clears every value the player typed, resets the colours, keeps only
        /// part of cvData in a new layout, and returns focus to the current cell.
        /// </summary>
        void button5_Click(object sender, EventArgs e)                      //解答検証解除ボタンクリック処理
        {
            // A placeMode of 5 left by a check goes back to 1; any other mode is kept.
            if (placeMode == 5)
                placeMode = 1;
            // cvMode is -1 while the boxes are cleared and cvData is rebuilt, and becomes 0 after
            // that.
            cvMode = -1;
            undoCount = redoCount = 0;
            colorMode = 1;
            // Cells are cleared from the last to the first. Read-only cells and boxes already
            // empty are left alone, and currentData is blanked together with each box.
            for (int iRow = gridDimension - 1; iRow >= 0; iRow--)
                for (int iCol = gridDimension - 1; iCol >= 0; iCol--)
                {
                    int index = iCol + iRow * gridDimension;
                    if (!isReadOnly[index] && !textBox[index].Text.Equals(string.Empty))
                    {
                        textBox[index].Text = string.Empty;
                        currentData[iCol, iRow] = string.Empty;
                    }
                }

            ResetCellColor();

            // Keeps only the cvData entries whose element 3 is non-zero, rewritten as {e0, e1, e3,
            // 0, e5, e4}: element 3 moves to slot 2, slot 3 becomes 0, and elements 4 and 5 swap.
            // For example, {2,5,7,4,1,8} becomes {2,5,4,0,8,1}.
            List<int[]> tempList = new List<int[]>();
            for (int i = 0; i < cvData.Count; i++)
                if (cvData[i][3] != 0)
                    tempList.Add(new int[] { cvData[i][0], cvData[i][1], cvData[i][3], 0, cvData[i][5], cvData[i][4] });
            // The list is refilled in place rather than replaced, so cvData stays the same object.
            if (cvData.Count > 0)
            {
                cvData.Clear();
                for (int i = 0; i < tempList.Count; i++)
                    cvData.Add(tempList[i]);
                tempList.Clear();
            }
            // cvCount is the index of the last kept entry, and -1 when none are left.
            cvCount = cvData.Count - 1;
            cvMode = 0;

            ButtonEnable(true);
            SetToolStrip(true);
            SetStatusLabel((int)status.message, "");
            SetStatusLabel((int)status.time, "");
            // SelectTextBox and Focus both index by currentIndex, so it must still hold a valid
            // cell index here.
            SelectTextBox(currentIndex, false);
            textBox[currentIndex].Focus();
        }

        /// <summary>
        /// Finds the sender's position in the button collection and passes that position minus 6 to
        /// SetCellValue. The entry at position 7 gives 1, and the first six entries give -6 to -1.
        /// </summary>
        void button_Click(object sender, EventArgs e)           //数字ボタンクリック処理
        {
            int index = 0;
            foreach (Object item in button)
            {
                if (item.Equals(sender))
                {
                    SetCellValue(index - 6);
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Takes the cells from GetInitialPattern as the givens and requires at least one cell with
        /// backColor 1. It asks MessageDlg for confirmation, then starts PlaceNumberOnTable on a
        /// worker thread with those cells.
        /// </summary>
        void MakePatternedPuzzle()
        {
            List<Point> lnIdList = GetInitialPattern();

            bool hasPattern = false;
            for (int i = 0; i < backColor.Length; i++)
                if (backColor[i] == 1)
                {
                    hasPattern = true;
                    break;
                }

            // With no cell whose backColor is 1 there is no pattern, so placeMode becomes -1, tool
            // strip button 0 and saveData are turned on, and no puzzle is made.
            if (!hasPattern)
            {
                placeMode = -1;
                toolStripButton[0].Enabled = true;
                saveData = true;
                ButtonEnable(true);
                SetToolStrip(true);
                return;
            }
            else
            {
                // Fewer than 17 given cells (e.g. 16) make a cipher puzzle with pLevel 2 and
                // specMode 1; with 17 or more, a pLevel of 2 falls back to 0.
                if (lnIdList.Count < 17)
                {
                    specMode = 1;
                    pLevel = 2;
                }
                else if (pLevel == 2)
                    pLevel = 0;
            }

            // The old dialog is disposed and a new one owned by this form is shown modally; any
            // result but OK restores the controls and stops here.
            messageDlg.Dispose();
            messageDlg = new MessageDlg(this);
            AddOwnedForm(messageDlg);
            if (messageDlg.ShowDialog() != DialogResult.OK)
            {
                toolStripButton[0].Enabled = true;
                saveData = true;
                ButtonEnable(true);
                SetToolStrip(true);
                return;
            }

            timeCount = 0;
            // emptyCell is the target number of blank cells: 30 givens on a 9 by 9 grid give 81 -
            // 30 = 51.
            emptyCell = gridDimension * gridDimension - lnIdList.Count;
            SetComboboxIndex();

            ButtonEnable(false);
            SetToolStrip(false);
            TimerEnabled(true);
            this.Cursor = Cursors.AppStarting;
            // The worker gets this same list object, and FollowPlaceNumberOnTable clears the list
            // it is given.
            currentThread = new Thread(new ParameterizedThreadStart(PlaceNumberOnTable));
            currentThread.Start(lnIdList);
        }

        /// <summary>
        /// Runs on a worker thread. It fills a random complete grid with FillNumberTable, then
        /// repeatedly blanks the non-given cells and tries other values at given cells until
        /// CanSpecifyCellValue reaches emptyCell, and passes the result to the UI through Invoke.
        /// The outer loop starts over with a new grid after each failed attempt; it ends only on an
        /// accepted attempt or when an exception other than ThreadAbortException is caught.
        /// </summary>
        void PlaceNumberOnTable(Object list0)
        {
            // rand is the shared field that FillNumberTable draws from, so it is created before
            // the first fill.
            rand = new Random();
            int count = 0, iCell = 0;
            // dType keeps the pLevel in force at the start; if pLevel changes while the search
            // runs, the current pass is dropped and a new pattern is taken.
            int dType = pLevel;

            // iCell is the best count of deducible cells so far, count is the number of givens
            // blanked for the current trial, and pt is the given whose value was last accepted.
            // saved0 marks an improvement, and saved1 marks reaching emptyCell.
            bool solved, retryLoop, saved0, saved1;
            List<Point> lnIdList = (List<Point>)list0, lnPopList, ptList = new List<Point>();

            Point pt = new Point(-1, -1);
            emptyCell = gridDimension * gridDimension - lnIdList.Count;
            retryLoop = false;
            do
            {
                count = iCell = 0;
                solved = saved0 = saved1 = false;
                pt = new Point(-1, -1);
                lnPopList = new List<Point>();
                string[,] filledData = new string[gridDimension, gridDimension];
                string[,] tmpltData = new string[gridDimension, gridDimension];

                // An empty list, which is what a reset below leaves, gets a new pattern and a new
                // emptyCell target.
                if (lnIdList.Count < 1)
                {
                    lnIdList = GetInitialPattern();
                    emptyCell = gridDimension * gridDimension - lnIdList.Count;
                }

                // FillNumberTable leaves a random grid in currentData; filledData keeps a copy of
                // it for the cipher case.
                FillNumberTable();
                filledData = new string[gridDimension, gridDimension];
                Array.Copy(currentData, filledData, gridDimension * gridDimension);

                do
                {
                    try
                    {
                        #region 暗号解読の場合は、以下でループを終了させる
                        // A cipher puzzle keeps the full grid as it is: iCell is set to the target
                        // and the search is skipped.
                        if (pLevel == 2)
                        {
                            currentData = new string[gridDimension, gridDimension];
                            Array.Copy(filledData, currentData, gridDimension * gridDimension);
                            iCell = emptyCell;
                            solved = true;
                            break;
                        }
                #endregion

                        if (retryLoop)  // retryLoop = true の場合は、n個のセルを配置可能だったが n < emptyCell であったので、やり直す
                        {
                            // A new pattern is drawn only in placeMode 0, and only when the last
                            // pass fell short of the target or pLevel changed; placeMode 3 refills
                            // the grid but keeps the pattern.
                            if (placeMode == 0)
                                if (iCell < emptyCell || dType != pLevel)
                                {
                                    lnIdList.Clear();
                                    lnIdList = GetInitialPattern();
                                    emptyCell = gridDimension * gridDimension - lnIdList.Count;
                                    if (dType != pLevel)
                                        dType = pLevel;
                                }
                            if (placeMode == 3)
                                FillNumberTable();

                            // Every cell outside the pattern is blanked, and tmpltData keeps this
                            // starting state so trials can be rolled back.
                            for (int iRow = 0; iRow < gridDimension; iRow++)
                                for (int iCol = 0; iCol < gridDimension; iCol++)
                                    if (!lnIdList.Contains(new Point(iCol, iRow)))
                                        currentData[iCol, iRow] = string.Empty;

                            tmpltData = new string[gridDimension, gridDimension];
                            Array.Copy(currentData, tmpltData, gridDimension * gridDimension);
                            pt = new Point(-1, -1);
                            hardCount = 0;
                            #region 解1 の場合は、そのまま次の処理に進む
                            // The result is compared with emptyCell as a count of cells. At or
                            // above the target, a pLevel other than 1 is accepted at once; pLevel
                            // 1 is accepted only if hardCount is above 0.
                            iCell = CanSpecifyCellValue(pLevel);
                            if (iCell >= emptyCell)     // n >= emptyCell の場合は、次の処理に移る
                            {
                                iCell = emptyCell;
                                if (pLevel != 1)                // 解1 以外の場合は、そのまま抜ける
                                {
                                    solved = true;
                                    break;
                                }
                                else                            // 解1 の場合は、難問の数で場合分け
                                    if (hardCount == 0)         // 難問数 0 の場合で、非解1の問題が作れていた場合はリセット
                                {
                                    // With hardCount 0 the pattern is thrown away. The empty
                                    // lnIdList makes the block below end with iCell 0, and the
                                    // outer loop then draws a new pattern.
                                    lnIdList.Clear();
                                    lnPopList.Clear();
                                    ptList.Clear();
                                    iCell = 0;
                                    solved = false;
                                }
                                if (hardCount > 0)              // 難問数が 1 以上の場合は、非解1の問題が作れていた場合も、そのまま抜ける
                                {
                                    solved = true;
                                    break;
                                }
                            }
                            else if (iCell == 0)
                            {
                                // Nothing could be deduced, so this pass ends unsolved and the
                                // outer loop starts again with a new grid.
                                retryLoop = true;
                                solved = false;
                                break;
                            }
                            #endregion
                        }

                        if (!solved)
                        {
                            // retryLoop is set now, so the next pass rebuilds from the pattern
                            // unless a trial below improves iCell.
                            retryLoop = true;
                            for (int i = 0; i < lnIdList.Count; i++)
                            {
                                if (dType != pLevel)        // 数値の埋め方が異なる場合はループを抜け次へ
                                    break;
                                int iCol = lnIdList[i].X, iRow = lnIdList[i].Y;
                                saved0 = false;
                                // The given accepted last (pt) is skipped, so the same cell is not
                                // changed twice in a row.
                                if (pt.X != iCol || pt.Y != iRow)
                                {
                                    // Each value from 1 to gridDimension other than the current
                                    // one is tried at this given; on a 9 by 9 grid these are "1"
                                    // to "9".
                                    for (int k = 1; k <= gridDimension; k++)
                                    {
                                        bool duplicated = false;
                                        if (currentData[iCol, iRow] != k.ToString())
                                        {
                                            currentData[iCol, iRow] = k.ToString();
                                            count = 0;
                                            ptList.Clear();
                                            lnPopList.Clear();
                                            // Other givens that now clash (same value in the same
                                            // block, or in the same row or column in another
                                            // block) are blanked, made editable for the deduction,
                                            // and counted. A clash with pt cancels the trial.
                                            for (int j = 0; j < lnIdList.Count; j++)
                                            {
                                                if (j == i)
                                                    continue;
                                                int jCol = lnIdList[j].X, jRow = lnIdList[j].Y;
                                                if (currentData[jCol, jRow] != null && !currentData[jCol, jRow].Equals(string.Empty))
                                                {
                                                    if ((BlockIndex(jCol, jRow) == BlockIndex(iCol, iRow) && currentData[jCol, jRow].Equals(currentData[iCol, iRow])) ||
                                                        (BlockIndex(jCol, jRow) != BlockIndex(iCol, iRow) && (jCol == iCol || jRow == iRow) && currentData[jCol, jRow].Equals(currentData[iCol, iRow])))
                                                    {
                                                        if (pt.X == jCol && pt.Y == jRow)
                                                        {
                                                            duplicated = true;
                                                            break;
                                                        }
                                                        currentData[jCol, jRow] = string.Empty;
                                                        isReadOnly[jCol + jRow * gridDimension] = false;
                                                        ptList.Add(new Point(jCol, jRow));
                                                        count++;
                                                    }
                                                }
                                            }
                                            // n - count is the net gain: cells deduced minus
                                            // givens blanked. For example, n = 50 with 2 blanked
                                            // givens gives 48, and the trial is accepted only if
                                            // 48 is above the current iCell.
                                            if (!duplicated)
                                            {
                                                hardCount = 0;
                                                int n = CanSpecifyCellValue(pLevel);
                                                // The blanked givens are made read-only again before
                                                // the result is weighed.
                                                for (int j = 0; j < ptList.Count; j++)
                                                    isReadOnly[ptList[j].X + ptList[j].Y * gridDimension] = true;

                                                if (n-count > iCell)
                                                {
                                                    pt = new Point(iCol, iRow);
                                                    // tmpltData takes the new value and any blanked
                                                    // given that the deduction refilled, so later trials
                                                    // start from this state.
                                                    tmpltData[iCol, iRow] = currentData[iCol, iRow];
                                                    for (int j = 0; j < ptList.Count; j++)
                                                        if (!currentData[ptList[j].X, ptList[j].Y].Equals(string.Empty))
                                                            tmpltData[ptList[j].X, ptList[j].Y] = currentData[ptList[j].X, ptList[j].Y];
                                                    iCell = n - count;
                                                    // Reaching emptyCell ends the search with saved1.
                                                    // Otherwise, in placeMode 0 with autoMode 0, a
                                                    // result above gridDimension squared minus highLevel
                                                    // gathers the blank cells outside the pattern into
                                                    // lnPopList.
                                                    if (iCell >= emptyCell)
                                                    {
                                                        iCell = emptyCell;
                                                        saved1 = true;
                                                    }
                                                    else if (placeMode == 0 && autoMode == 0 && iCell > gridDimension * gridDimension - highLevel)
                                                        for (int jRow = 0; jRow < gridDimension; jRow++)
                                                        {
                                                            for (int jCol = 0; jCol < gridDimension; jCol++)
                                                                if (currentData[jCol, jRow].Equals(string.Empty) && !lnIdList.Contains(new Point(jCol, jRow)))
                                                                    lnPopList.Add(new Point(jCol, jRow));
                                                        }
                                                    saved0 = true;
                                                }
                                                // Unless the target was reached, currentData goes
                                                // back to tmpltData: the accepted state when saved0
                                                // is set, and the previous state otherwise.
                                                if (!saved1)
                                                {
                                                    Array.Copy(tmpltData, currentData, gridDimension * gridDimension);
                                                }
                                                // The first improving value ends the value loop. The
                                                // check below then ends the cell loop with retryLoop
                                                // false, so the next pass goes on from this state.
                                                if (saved1 || saved0)
                                                    break;
                                            }
                                            else
                                            {
                                                // The clashing cells blanked so far go back as they were.
                                                for (int j = 0; j < ptList.Count; j++)
                                                    isReadOnly[ptList[j].X + ptList[j].Y * gridDimension] = true;
                                                Array.Copy(tmpltData, currentData, gridDimension * gridDimension);
                                            }
                                        }
                                    }
                                    if (saved1 || saved0)
                                    {
                                        retryLoop = false;
                                        break;
                                    }
                                }
                            }
                            // While short of the target, the status bar shows the target and the
                            // reached blank-cell counts.
                            if (iCell < emptyCell)
                                Invoke(setStatusLabelDelegate, new Object[] { (int)status.message, string.Format("目標空白マス：{0}, 到達空白マス：{1}", emptyCell, iCell) });
                            if (iCell == 0)
                            {
                                solved = false;
                                break;
                            }
                            if (saved1)
                            {
                                solved = true;
                                break;
                            }
                            // For pLevel 1 in placeMode 0, the gathered cells join the pattern
                            // together with their mirror through the grid centre,
                            // (gridDimension-1-x, gridDimension-1-y); on 9 by 9, (1,2) pairs with
                            // (7,6). Each added cell lowers emptyCell. If the givens plus twice
                            // the gathered cells exceed highLevel, the pass is dropped instead.
                            if (placeMode == 0 && pLevel == 1 && lnPopList.Count > 0)
                            {
                                if (lnIdList.Count + lnPopList.Count * 2 > highLevel)
                                {
                                    iCell = 0;
                                    retryLoop = true;
                                    break;
                                }
                                retryLoop = false;
                                for (int k = 0; k < lnPopList.Count; k++)
                                {
                                    lnIdList.Add(lnPopList[k]);
                                    emptyCell--;    // 左右対称の場合は、空白マスは 2マス分減らす
                                    int iColL = gridDimension - lnPopList[k].X - 1,
                                        iRowL = gridDimension - lnPopList[k].Y - 1;
                                    if (!lnIdList.Contains(new Point(iColL, iRowL)))
                                    {
                                        lnIdList.Add(new Point(iColL, iRowL));
                                        emptyCell--;    // 左右対称の場合は、空白マスは 2マス分減らす
                                    }
                                }
                            }
                            if (dType != pLevel)
                                retryLoop = true;   // 数値の埋め方が異なる場合はやり直す
                        }
                    }
                    catch (Exception ex) when (!(ex is ThreadAbortException))
                    {
                        // The search cannot go on: it ends as a stop does, and the error is shown.
                        quitProcess = true;
                        // QuitProcess and the message box are posted with BeginInvoke, so the
                        // worker returns without waiting for the UI.
                        BeginInvoke(new Func<bool, bool>(QuitProcess), false);
                        BeginInvoke(showMsgBoxDelegate, ex.Message);
                        return;
                    }
                } while (!solved);
                ptList.Clear();
                lnPopList.Clear();

                // Even a pass marked solved is used only if the grid has no empty cell; the break
                // leaves only the column loop, but solved is already false.
                if (solved)
                {
                    for (int iRow = 0; iRow < gridDimension; iRow++)
                        for (int iCol = 0; iCol < gridDimension; iCol++)
                            if (currentData[iCol, iRow].Equals(string.Empty))
                            {
                                solved = false;
                                break;
                            }
                }

                if (solved)
                {
                    // The full grid is kept in solutionData before the non-given cells are
                    // blanked.
                    Array.Copy(currentData, solutionData, gridDimension * gridDimension);

                    if (pLevel == 1)    // 解1 の問題の場合は、唯一解を持つ「解2」に変換を試みます
                    {
                        specMode = -1;
                        solved = false;
                        for (int iRow = 0; iRow < gridDimension; iRow++)
                            for (int iCol = 0; iCol < gridDimension; iCol++)
                                if (!lnIdList.Contains(new Point(iCol, iRow)))
                                {
                                    currentData[iCol, iRow] = string.Empty;
                                    isReadOnly[iCol + iRow * gridDimension] = false;
                                }
                                else
                                    isReadOnly[iCol + iRow * gridDimension] = true;

                        // tempData keeps the blanked puzzle. placeMode is 2 during the deduction
                        // and PuzzleSpecMode, and is set back to placeMode0 afterwards.
                        Array.Copy(currentData, tempData, gridDimension * gridDimension);
                        placeMode = 2;
                        // The puzzle is kept only when level-0 deduction cannot reach emptyCell
                        // and PuzzleSpecMode leaves specMode at 0; if level 0 reaches the target,
                        // solved stays false and a new attempt starts.
                        count = CanSpecifyCellValue(0);
                        if (count < emptyCell)
                        {
                            specSolved = false;
                            PuzzleSpecMode((string[,])currentData.Clone(), (string[,])currentData.Clone());
                            placeMode = placeMode0;
                            if (specMode == 0)
                            {
                                solved = true;
                                // Invoke runs followPlaceNumberDelegate on the UI thread with the
                                // pattern list and waits for it before the loop ends.
                                Invoke(followPlaceNumberDelegate, new Object[] { lnIdList });
                            }
                        }
                        else
                            placeMode = placeMode0;
                    }
                    else
                        Invoke(followPlaceNumberDelegate, new Object[] { lnIdList });
                }
                if (solved)
                    break;
                // In placeMode 0, a failed attempt resets the whole table on the UI thread before
                // the next attempt, which has retryLoop set.
                if (placeMode == 0)
                    Invoke(resetNumberTableDelegate, new Object[] { (int)reset.full });
                retryLoop = true;
            } while (true);
        }

        /// <summary>
        /// Runs on the UI thread with the generated grid. It blanks and unlocks every non-given
        /// cell, locks the givens and shows them, then continues with the action placeMode0 asks
        /// for. It ends either by starting the whole-solution search or by making the board ready
        /// to play.
        /// </summary>
        void FollowPlaceNumberOnTable(List<Point> list)
        {
            int count = 0, iN = 0;
            bool isEmpty = false;
            for (int iRow = 0; iRow < gridDimension; iRow++)
                for (int iCol = 0; iCol < gridDimension; iCol++)
                {
                    // count is the number of blanked cells with no stored solution, and iN is the
                    // first empty cell in row order.
                    int index = iCol + iRow * gridDimension;
                    if (!list.Contains(new Point(iCol, iRow)))
                    {
                        isReadOnly[index] = false;
                        colorIndex[index] = 1;
                        currentData[iCol, iRow] = string.Empty;
                        if (solutionData[iCol, iRow].Equals(string.Empty))
                            count++;
                    }
                    if (!isEmpty)
                        if (currentData[iCol, iRow].Equals(string.Empty))
                        {
                            iN = index;
                            isEmpty = true;
                        }
                }

            for (int iRow = 0; iRow < gridDimension; iRow++)
                for (int iCol = 0; iCol < gridDimension; iCol++)
                {
                    currentIndex = iCol + iRow * gridDimension;
                    if (list.Contains(new Point(iCol, iRow)))
                    {
                        colorIndex[currentIndex] = 0;
                        isReadOnly[currentIndex] = true;
                        // Givens get the pattern colour and their value in the box only when
                        // placeMode0 is 0 or 3.
                        if (placeMode0 == 0 || placeMode0 == 3)
                        {
                            backColor[iCol + iRow * gridDimension] = 1;
                            textBox[currentIndex].BackColor = ptrnBackColor;
                            textBox[currentIndex].Text = currentData[iCol, iRow];
                        }
                    }
                }
            currentIndex = iN;
            if (placeMode0 == 0 && pLevel == 2)
                specMode = 1;
            // placeMode0 1 goes on to show the next solution step from the first empty cell;
            // placeMode0 5 runs the answer check.
            if (placeMode0 == 1)
            {
                solveUnspec = true;
                placeMode = placeMode0;
                FollowNextSolution(textBox[currentIndex].Text, currentIndex % gridDimension, currentIndex / gridDimension);
            }
            if (placeMode0 == 5)
            {
                solveUnspec = true;
                CertificateSolution();
            }
            // The list passed in is cleared, and the undo and colour-change history is reset for
            // the new board.
            list.Clear();
            colorMode = 1;
            cvData.Clear();
            cvMode = cvCount = undoCount = redoCount = 0;
            saveData = false;

            // tempData takes the new puzzle state.
            Array.Copy(currentData, tempData, gridDimension * gridDimension);

            // If a blanked cell has no stored solution, the whole solution is searched on a worker
            // in placeMode 2 and the controls stay off. Otherwise the board is ready: placeMode0
            // and placeMode become 4 and the controls come back.
            if (count > 0)
            {
                placeMode = 2;
                ButtonEnable(false);
                SetToolStrip(false);
                this.Cursor = Cursors.AppStarting;
                currentThread = new Thread(new ThreadStart(GetWholeSolution));
                currentThread.Start();
            }
            else
            {
                this.Cursor = Cursors.Arrow;
                if (placeMode0 != 1 && placeMode != 5)
                    SetStatusLabel((int)status.message, string.Format("空白マス数：{0}", emptyCell));
                timeCount = 0;
                solveUnspec = pLevel < 2;
                placeMode0 = 4;
                placeMode = placeMode0;
                ButtonEnable(true);
                SetToolStrip(true);
                // The timer is stopped only when no cell is empty.
                if (!isEmpty)
                    TimerEnabled(false);
            }
            // currentIndex steps back one cell and wraps from 0 to the last cell, so on 9 by 9 an
            // iN of 0 gives 80. After a check, CertificateSolution has left it on the last cell,
            // so focus lands on the cell before that one.
            currentIndex = currentIndex > 0 ? currentIndex - 1 : gridDimension * gridDimension - 1;
            textBox[currentIndex].Focus();
            toolStripButton[8].Enabled = false;
        }

        /// <summary>
        /// Numbers the blocks row by row. With blockLength 3, cell (4, 7) lies in block 4/3 +
        /// (7/3)*3 = 1 + 6 = 7.
        /// </summary>
        int BlockIndex(int col, int row)
        {
            return (col / blockLength) + (row / blockLength) * blockLength;
        }

        /// <summary>
        /// Fills currentData with random values cell by cell. Whenever a cell has no candidate it
        /// restarts from the kept state, until one pass visits every cell or the time limit allows
        /// a stop.
        /// </summary>
        void FillNumberTable()
        {
            sw.Reset();
            sw.Start();

            List<string> grList = new List<string>();
            string[,] readOnlyData = new string[gridDimension, gridDimension];
            // timeLimit is 240 seconds in placeMode 0 and 3 and 20 seconds otherwise. col counts
            // the cells still to visit and reaches 0 only after a pass has visited every cell
            // without a dead end.
            int col = gridDimension * gridDimension, timeLimit = placeMode == 0 || placeMode == 3 ? 240 : 20;
            double elapsedSec = 0;

            if (placeMode != 0 && placeMode != 3)       // 推測部分を次のループで保存しておく
                Array.Copy(currentData, readOnlyData, gridDimension * gridDimension);

            bool solved;
            do
            {
                solved = true;
                col = gridDimension * gridDimension;
                for (int iRow = 0; iRow < gridDimension; iRow++)    // currentDadta を初期化
                    for (int iCol = 0; iCol < gridDimension; iCol++)
                        currentData[iCol, iRow] = string.Empty;

                if (placeMode != 0 && placeMode != 3)   // 推測部分を currentData に戻す
                {
                    Array.Copy(readOnlyData, currentData, gridDimension * gridDimension);
                }

                for (int iRow = 0; iRow < gridDimension; iRow++)
                {
                    for (int iCol = 0; iCol < gridDimension; iCol++)
                    {
                        // Only empty cells get drawn values, but cells already filled still count
                        // down col. rand picks one of the candidates from GetValueToUse, and an
                        // empty candidate list ends the pass so it starts again.
                        if (currentData[iCol, iRow].Equals(string.Empty))
                        {
                            grList.Clear();
                            grList = GetValueToUse(iCol, iRow);

                            if (grList.Count > 0)
                                currentData[iCol, iRow] = grList[rand.Next(grList.Count)];
                            else
                            {
                                solved = false;
                                break;
                            }
                        }
                        col--;
                    }
                    if (!solved)
                        break;
                }

                // Past the time limit, the pass is kept only if no filled cell's value is listed
                // by GetUsedValues for it; such a clash sets elapsedSec to 0 and the loop goes on.
                // This lets the method return with empty cells, which PlaceNumberOnTable checks
                // before using the grid.
                if (sw != null && sw.IsRunning)
                {
                    elapsedSec = sw.ElapsedTicks / (double)(Stopwatch.Frequency);
                    if (elapsedSec >= timeLimit)
                    {
                        // 以下は、処理が終了しているか途中の間違った状態かを判別する

                        for (int iRow = 0; iRow < gridDimension; iRow++)
                            for (int iCol = 0; iCol < gridDimension; iCol++)
                                if (!currentData[iCol, iRow].Equals(string.Empty) && GetUsedValues(iCol, iRow).Contains(currentData[iCol, iRow]))
                                {
                                    elapsedSec = 0;
                                    break;
                                }
                        if (elapsedSec > 0)
                        {
                            sw.Stop();
                            break;
                        }
                    }
                }
            } while (col > 0);
            if (sw != null && sw.IsRunning)
                sw.Stop();

            grList.Clear();
        }

        /// <summary>
        /// Fills currentData by recursive backtracking, running CanSpecifyCellValue(0) after each
        /// choice. It needs sw to be running already, and it returns false at once if sw is not
        /// running.
        /// </summary>
        bool FillNumberTable1()     // FillNumberTable で処理時間がかかっていたので、新たに生成するのに用いた処理
        {
            // 処理時間が 3 秒経過していれば処理を抜ける
            if (sw != null && sw.IsRunning)
            {
                // Every level of the recursion reads the same stopwatch. After 3 seconds it is
                // stopped, and each caller further up sees !sw.IsRunning and stops trying values.
                if (sw.ElapsedTicks / (double)(Stopwatch.Frequency) >= 3)
                {
                    sw.Stop();
                    return false;
                }
            }
            else
                return false;

            // Returns true at once when no cell is left empty.
            bool solved = false;
            int left = 0;
            for (int iRow = 0; iRow < gridDimension; iRow++)    // 残りの空白マス数を取得
                for (int iCol = 0; iCol < gridDimension; iCol++)
                    if (currentData[iCol, iRow].Equals(string.Empty))
                        left++;
            if (left == 0)
                return true;

            List<string> nList = new List<string>();
            string[,] bakData = new string[gridDimension, gridDimension];
            string[,] lessData = new string[gridDimension, gridDimension];
            // lessData is the state on entry, and it is restored whenever every value of a cell
            // fails, so a false result leaves currentData as it was on entry.
            Array.Copy(currentData, lessData, gridDimension * gridDimension);

            for (int iRow = 0; iRow < gridDimension; iRow++)
            {
                for (int iCol = 0; iCol < gridDimension; iCol++)
                {
                    if (currentData[iCol, iRow].Equals(string.Empty))
                    {
                        nList.Clear();
                        nList = GetValueToUse(iCol, iRow);

                        if (nList.Count > 0)
                        {
                            // bakData is the state before this cell is tried, and each failed
                            // value is undone from it.
                            bakData = new string[gridDimension, gridDimension];
                            Array.Copy(currentData, bakData, gridDimension * gridDimension);
                            for (int i = 0; i < nList.Count; i++)
                            {
                                currentData[iCol, iRow] = nList[i];
                                CanSpecifyCellValue(0);
                                solved = FillNumberTable1();
                                if (solved || sw == null || !sw.IsRunning)  // 処理時間オーバーの場合も抜ける
                                    break;
                                Array.Copy(bakData, currentData, gridDimension * gridDimension);
                            }
                            if (!solved)
                            {
                                Array.Copy(lessData, currentData, gridDimension * gridDimension);
                            }
                        }
                        else
                        {
                            Array.Copy(lessData, currentData, gridDimension * gridDimension);
                        }
                    }
                    // Scanning stops once a fill succeeds or time runs out; otherwise the next
                    // empty cell is tried as the branching point.
                    if (sw == null || !sw.IsRunning || solved)  // 処理時間オーバーか出来上がりの場合も抜ける
                        break;
                }
                if (sw == null || !sw.IsRunning || solved)      // 処理時間オーバーか出来上がりの場合も抜ける
                    break;
            }

            nList.Clear();
            return solved;
        }
    }
}
