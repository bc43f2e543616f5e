/*
 * Tries to fill a cell of the sudoku grid that has exactly two candidates. For each candidate in
 * turn, it checks whether that candidate's placements close around the cell through the cell's
 * column and then its row, and if so it returns the other candidate. The candidates come from
 * GetValueToUse. A slot for a value is an empty currentData cell whose GetUsedValues result lacks
 * that value. TwinCell stops the search when it accepts another open cell of the same block for
 * the pair. The answer is checked against solutionData when that holds a value, and every failed
 * path returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;



namespace NumPlace
{
    public partial class Form1 : Form
    {
        #region Methods

        /// <summary>
        /// 数独セル値を特定する
        /// </summary>
        /// <param name="p_col">列番号</param>
        /// <param name="p_row">行番号</param>
        /// <returns>数独セル値</returns>
        private string SpecificCellValue21(int p_col, int p_row)
        {
            // Only cells with exactly two candidates are handled, because the result is always the
            // candidate that was not ruled in by the search. A cell with one, three or zero
            // candidates returns an empty string at once.
            List<string> valueToUse = GetValueToUse(p_col, p_row);
            if (valueToUse.Count != 2) {
                return string.Empty;
            }

            // Origin of the block holding the cell. With blockLength 3 and cell (col 4, row 7),
            // blockOffset_Row = 6 and blockOffset_Col = 3.
            int blockOffset_Row = (this.blockLength * (p_row / this.blockLength));
            int blockOffset_Col = (this.blockLength * (p_col / this.blockLength));
            // findFlag is a shared scratch flag. Below, it is reset and reused by each step, so
            // its meaning changes from block to block.
            bool findFlag = false;
            // Scans every cell of the target's block except the target. currentData is indexed
            // [column, row], so i runs over rows and j over columns.
            for (int i = blockOffset_Row; i < blockOffset_Row + this.blockLength; i++)
            {
                for(int j = blockOffset_Col; j < blockOffset_Col + this.blockLength; j++)
                {
                    if (j == p_col && i == p_row) { continue; }
                    // An open block cell that TwinCell accepts for the same two candidates makes
                    // the method give up. This method therefore only works on a pair that has no
                    // such partner in its block.
                    if (this.currentData[j, i].Equals(string.Empty) && this.TwinCell(j, i, valueToUse))
                    {
                        findFlag = true;
                        break;
                    }
                }
                if (findFlag) { break; }
            }
            if (findFlag) { return string.Empty; }

            // twinCellUseFlag becomes true only when one candidate meets a closing test.
            // findTwinCell records that candidate's index. findValue holds the candidate being
            // tested and later the answer.
            bool twinCellUseFlag = false;
            int  findTwinCell    = -1;
            string findValue     = string.Empty;
            // Runs at most twice, once per candidate. Each pass runs a column phase and then a row
            // phase. A closing test in either phase breaks out of this loop. A phase that finds
            // nothing falls through, or continues to the next candidate.
            for(int i = 0; i < valueToUse.Count; i++)
            {
                findValue = valueToUse[i];
                findFlag = false;
                List<Point> checkValueExist = new List<Point>();
                // Collects open block cells that list findValue as a candidate and lie off both
                // the target's row and its column. With blockLength 3 that is at most (3-1)*(3-1)
                // = 4 cells. Here x runs over rows and y over columns.
                for (int x = blockOffset_Row; x < blockOffset_Row + this.blockLength; x++)
                {
                    for (int y = blockOffset_Col; y < blockOffset_Col + this.blockLength; y++)
                    {
                        if(y != p_col && x != p_row && 
                           this.currentData[y, x].Equals(string.Empty) && 
                           this.GetValueToUse(y, x).Contains(findValue) && 
                           !checkValueExist.Contains(new Point(y, x)))
                        {
                            checkValueExist.Add(new Point(y, x));
                        }
                    }
                }

                List<Point> onlyValueExistInThisRow   = new List<Point>();
                List<Point> exceptBlockAreaValueExist = new List<Point>();
                // Walks the whole of column p_col and sorts its cells into two lists by where they
                // lie. Despite its name, onlyValueExistInThisRow holds cells of this column in
                // this phase.
                for (int j = 0; j < this.gridDimension; j++)
                {
                    // Cells in the block's rows (the target among them) and filled cells go to
                    // exceptBlockAreaValueExist. Open cells outside the block go to
                    // onlyValueExistInThisRow. In both branches a cell is kept only when its
                    // GetUsedValues lacks findValue. With blockLength 3 and p_row 7, rows 6 to 8
                    // always take the first branch.
                    if (j >= blockOffset_Row && j < blockOffset_Row + this.blockLength || !this.currentData[p_col, j].Equals(string.Empty))
                    {
                        if (!this.GetUsedValues(p_col, j).Contains(findValue))
                        {
                            exceptBlockAreaValueExist.Add(new Point(p_col, j));
                        }
                    }
                    else if (!this.GetUsedValues(p_col, j).Contains(findValue))
                    {
                        onlyValueExistInThisRow.Add(new Point(p_col, j));
                    }
                }

                bool columnCheckEndFlag = false;
                // Nothing in the column is kept for findValue, so the column phase stops for this
                // candidate.
                if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count == 0)
                {
                    onlyValueExistInThisRow.Clear();
                    exceptBlockAreaValueExist.Clear();
                    columnCheckEndFlag = true;
                }
                else if (checkValueExist.Count == 0)
                {
                    // With no matching block cells, a single kept column cell leaves nothing to
                    // chain, so the column phase ends.
                    if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count == 1)
                    {
                        onlyValueExistInThisRow.Clear();
                        exceptBlockAreaValueExist.Clear();
                        columnCheckEndFlag = true;
                    }
                    else
                    {
                        // With no matching block cells, both lists are merged into
                        // onlyValueExistInThisRow, and the phase goes on only if at least two
                        // cells remain.
                        for (int j = 0; j < exceptBlockAreaValueExist.Count; j++)
                        {
                            onlyValueExistInThisRow.Add(exceptBlockAreaValueExist[j]);
                        }
                        exceptBlockAreaValueExist.Clear();

                        if (onlyValueExistInThisRow.Count < 2)
                        {
                            columnCheckEndFlag = true;
                        }
                    }
                }

                // Stays null when the column phase ends early. Every later use is inside the
                // !columnCheckEndFlag branches, where it has been allocated.
                List<Point>[] exceptBlockAreaCheckInCheckValuePoint = null;
                if (!columnCheckEndFlag)
                {
                    findFlag = true;
                    // Holds one list per matching block cell. Each list collects slots for
                    // findValue in that cell's row outside the block's columns. findFlag drops as
                    // soon as any slot is found.
                    exceptBlockAreaCheckInCheckValuePoint = new List<Point>[checkValueExist.Count];
                    if (checkValueExist.Count > 0)
                    {
                        for (int j = 0; j < checkValueExist.Count; j++)
                        {
                            exceptBlockAreaCheckInCheckValuePoint[j] = new List<Point>();
                            for (int y = 0; y < this.gridDimension; y++)
                            {
                                // Skips the block's own columns. With blockLength 3 and p_col 4,
                                // columns 3 to 5 are skipped and 0 to 2 and 6 to 8 are probed.
                                if (y < blockOffset_Col || y >= blockOffset_Col + this.blockLength)
                                {
                                    if (this.currentData[y, checkValueExist[j].Y].Equals(string.Empty))
                                    {
                                        if (!this.GetUsedValues(y, checkValueExist[j].Y).Contains(findValue))
                                        {
                                            exceptBlockAreaCheckInCheckValuePoint[j].Add(new Point(y, checkValueExist[j].Y));
                                            findFlag = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Keeps only rows that have exactly one outside slot and empties every other
                    // list. findFlag ends up false only if at least one list keeps its single
                    // slot.
                    if (!findFlag)
                    {
                        findFlag = true;
                        for(int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                        {
                            if(exceptBlockAreaCheckInCheckValuePoint[j].Count != 1)
                            {
                                exceptBlockAreaCheckInCheckValuePoint[j].Clear();
                            }
                            else
                            {
                                findFlag = false;
                            }
                        }
                    }
                    // findFlag still true means no row gave a single slot. An empty
                    // checkValueExist gives an empty array and leaves findFlag true. That ends the
                    // phase here, so the steps below run only with at least one matching block
                    // cell.
                    if (findFlag)
                    {
                        if (checkValueExist.Count <= 0)
                        {
                            columnCheckEndFlag = true;
                        }
                        else if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count < 2)
                        {
                            checkValueExist.Clear();
                            columnCheckEndFlag = true;
                        }
                        else
                        {
                            // Otherwise the column cells inside the block join the outside ones,
                            // and all of them are probed next.
                            for (int j = 0; j < exceptBlockAreaValueExist.Count; j++)
                            {
                                onlyValueExistInThisRow.Add(exceptBlockAreaValueExist[j]);
                            }
                            exceptBlockAreaValueExist.Clear();
                        }
                    }
                }

                if (!columnCheckEndFlag)
                {
                    findFlag = true;
                    // For each kept column cell, collects slots for findValue in that cell's row
                    // outside the block's columns. The same keep-exactly-one filter follows.
                    List<Point>[] exceptBlockAreaOnlyValueExistInThisRow = new List<Point>[onlyValueExistInThisRow.Count];
                    for (int j = 0; j < onlyValueExistInThisRow.Count; j++)
                    {
                        exceptBlockAreaOnlyValueExistInThisRow[j] = new List<Point>();

                        for (int y = 0; y < this.gridDimension; y++)
                        {
                            if (y < blockOffset_Col || y >= blockOffset_Col + this.blockLength)
                            {
                                if (this.currentData[y, onlyValueExistInThisRow[j].Y].Equals(string.Empty))
                                {
                                    if (!this.GetUsedValues(y, onlyValueExistInThisRow[j].Y).Contains(findValue))
                                    {
                                        exceptBlockAreaOnlyValueExistInThisRow[j].Add(new Point(y, onlyValueExistInThisRow[j].Y));
                                        findFlag = false;
                                    }
                                }
                            }
                        }
                    }
                    if (!findFlag)
                    {
                        findFlag = true;
                        for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow.Length; j++)
                        {
                            if (exceptBlockAreaOnlyValueExistInThisRow[j].Count != 1)
                            {
                                exceptBlockAreaOnlyValueExistInThisRow[j].Clear();
                            }
                            else
                            {
                                findFlag = false;
                            }
                        }
                    }
                    // No column cell's row has a single outside slot, so the lists are emptied and
                    // the candidate moves on to the row phase.
                    if (findFlag)
                    {
                        for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                        {
                            exceptBlockAreaCheckInCheckValuePoint[j].Clear();
                        }
                        onlyValueExistInThisRow.Clear();
                    }
                    else
                    {
                        // Closing test one: a single slot reached from a block cell and a single
                        // slot reached from a column cell lie in the same column (X). The first
                        // match stops both loops.
                        for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                        {
                            if (exceptBlockAreaCheckInCheckValuePoint[j].Count == 1)
                            {
                                for(int y = 0; y < exceptBlockAreaOnlyValueExistInThisRow.Length; y++)
                                {
                                    if(exceptBlockAreaOnlyValueExistInThisRow[y].Count == 1)
                                    {
                                        if (exceptBlockAreaCheckInCheckValuePoint[j][0].X == exceptBlockAreaOnlyValueExistInThisRow[y][0].X)
                                        {
                                            twinCellUseFlag = true;
                                            break;
                                        }
                                    }
                                }
                                if (twinCellUseFlag) { break; }
                            }
                        }

                        // The candidate at index i has met a closing test. Its lists are emptied,
                        // and the break leaves the candidate loop, so its row phase and any later
                        // candidate are skipped.
                        if (twinCellUseFlag)
                        {
                            findTwinCell = i;

                            checkValueExist.Clear();
                            onlyValueExistInThisRow.Clear();
                            for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                            {
                                exceptBlockAreaCheckInCheckValuePoint[j].Clear();
                            }
                            for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow.Length; j++)
                            {
                                exceptBlockAreaOnlyValueExistInThisRow[j].Clear();
                            }

                            break;
                        }
                        else
                        {
                            findFlag = true;
                            // For each single slot reached from the block, scans that slot's
                            // column in the rows outside its own block band. A slot at row 7 with
                            // blockLength 3 sits in band 6 to 8, so rows 0 to 5 are probed.
                            List<Point>[] checkRow1 = new List<Point>[exceptBlockAreaCheckInCheckValuePoint.Length];
                            for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                            {
                                checkRow1[j] = new List<Point>();
                                if (exceptBlockAreaCheckInCheckValuePoint[j].Count == 1)
                                {
                                    for (int y = 0; y < this.gridDimension; y++)
                                    {
                                        if (y < this.blockLength * (exceptBlockAreaCheckInCheckValuePoint[j][0].Y / this.blockLength) ||
                                            y >= this.blockLength * (exceptBlockAreaCheckInCheckValuePoint[j][0].Y / this.blockLength) + this.blockLength)
                                        {
                                            if (this.currentData[exceptBlockAreaCheckInCheckValuePoint[j][0].X, y].Equals(string.Empty))
                                            {
                                                if (!this.GetUsedValues(exceptBlockAreaCheckInCheckValuePoint[j][0].X, y).Contains(findValue))
                                                {
                                                    checkRow1[j].Add(new Point(exceptBlockAreaCheckInCheckValuePoint[j][0].X, y));
                                                    findFlag = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The single-slot lists are no longer needed once checkRow1 is built,
                            // so they are emptied whatever the outcome.
                            for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint.Length; j++)
                            {
                                exceptBlockAreaCheckInCheckValuePoint[j].Clear();
                            }
                            // No follow-up slot was found from the block side, so the column phase
                            // ends without a match and the row phase runs.
                            if (findFlag)
                            {
                                for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow.Length; j++)
                                {
                                    exceptBlockAreaOnlyValueExistInThisRow[j].Clear();
                                }
                            }
                            else
                            {
                                findFlag = true;
                                // Builds the same follow-up scan for the single slots reached from
                                // column cells. Each one's column is probed outside its own block
                                // band.
                                List<Point>[] checkRow2 = new List<Point>[exceptBlockAreaOnlyValueExistInThisRow.Length];
                                for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow.Length; j++)
                                {
                                    checkRow2[j] = new List<Point>();
                                    if (exceptBlockAreaOnlyValueExistInThisRow[j].Count == 1)
                                    {
                                        for (int y = 0; y < this.gridDimension; y++)
                                        {
                                            if (y < this.blockLength * (exceptBlockAreaOnlyValueExistInThisRow[j][0].Y / this.blockLength) ||
                                                y >= this.blockLength * (exceptBlockAreaOnlyValueExistInThisRow[j][0].Y / this.blockLength) + this.blockLength)
                                            {
                                                if (this.currentData[exceptBlockAreaOnlyValueExistInThisRow[j][0].X, y].Equals(string.Empty))
                                                {
                                                    if (!this.GetUsedValues(exceptBlockAreaOnlyValueExistInThisRow[j][0].X, y).Contains(findValue))
                                                    {
                                                        checkRow2[j].Add(new Point(exceptBlockAreaOnlyValueExistInThisRow[j][0].X, y));
                                                        findFlag = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow.Length; j++)
                                {
                                    exceptBlockAreaOnlyValueExistInThisRow[j].Clear();
                                }
                                // Runs only when both sides found follow-up slots. Each pair from
                                // checkRow1 and checkRow2 is compared.
                                if (!findFlag)
                                {
                                    for (int j = 0; j < checkRow1.Length; j++)
                                    {
                                        for (int y = 0; y < checkRow1[j].Count; y++)
                                        {
                                            for (int k = 0; k < checkRow2.Length; k++)
                                            {
                                                for (int z = 0; z < checkRow2[k].Count; z++)
                                                {
                                                    // Closing test two begins with two follow-up slots
                                                    // in the same row but in different columns.
                                                    if (checkRow2[k][z].X != checkRow1[j][y].X && checkRow2[k][z].Y == checkRow1[j][y].Y)
                                                    {
                                                        findFlag = false;
                                                        // The test holds only if no other cell in that row
                                                        // is a slot for findValue. One more slot sets
                                                        // findFlag back to true and rejects the pair.
                                                        for (int b = 0; b < this.gridDimension; b++)
                                                        {
                                                            if (b != checkRow1[j][y].X && b != checkRow2[k][z].X &&
                                                                this.currentData[b, checkRow1[j][y].Y].Equals(string.Empty) &&
                                                                !this.GetUsedValues(b, checkRow1[j][y].Y).Contains(findValue))
                                                            {
                                                                findFlag = true;
                                                                break;
                                                            }
                                                        }
                                                        // The row has exactly those two slots, so the
                                                        // candidate is recorded and the nested loops unwind
                                                        // through the breaks below.
                                                        if (!findFlag)
                                                        {
                                                            twinCellUseFlag = true;
                                                            findTwinCell = i;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (twinCellUseFlag) { break; }
                                            }
                                            if (twinCellUseFlag) { break; }
                                        }
                                        if (twinCellUseFlag) { break; }
                                    }
                                    // The follow-up lists are emptied before leaving. This happens
                                    // whether or not a pair matched.
                                    for (int j = 0; j < checkRow1.Length; j++)
                                    {
                                        checkRow1[j].Clear();
                                    }
                                    for (int j = 0; j < checkRow2.Length; j++)
                                    {
                                        checkRow2[j].Clear();
                                    }
                                    // Leaves the candidate loop when closing test two held in the
                                    // column phase.
                                    if (twinCellUseFlag) { break; }
                                }
                            }
                        }
                    }
                }


                // Row phase. It rebuilds the same set of matching block cells, since the off-row,
                // off-column rule is symmetric, and mirrors the column phase with rows and columns
                // swapped. Here y runs over rows and x over columns.
                checkValueExist = new List<Point>();
                for (int y = blockOffset_Row; y < blockOffset_Row + this.blockLength; y++)
                {
                    for (int x = blockOffset_Col; x < blockOffset_Col + this.blockLength; x++)
                    {
                        if (y != p_row && x != p_col &&
                            this.currentData[x, y].Equals(string.Empty) &&
                            this.GetValueToUse(x, y).Contains(findValue) &&
                            !checkValueExist.Contains(new Point(x, y)))
                        {
                            checkValueExist.Add(new Point(x, y));
                        }
                    }
                }
                // Fresh lists for row p_row. onlyValueExistInThisRow now really holds cells of the
                // target's row.
                onlyValueExistInThisRow = new List<Point>();
                exceptBlockAreaValueExist = new List<Point>();
                for (int j = 0; j < this.gridDimension; j++)
                {
                    // As in the column phase, columns inside the block and filled cells go into
                    // exceptBlockAreaValueExist, and open cells outside the block into
                    // onlyValueExistInThisRow.
                    if (j >= blockOffset_Col && j < blockOffset_Col + this.blockLength || !this.currentData[j, p_row].Equals(string.Empty))
                    {
                        if (!this.GetUsedValues(j, p_row).Contains(findValue))
                        {
                            exceptBlockAreaValueExist.Add(new Point(j, p_row));
                        }
                    }
                    else if (!this.GetUsedValues(j, p_row).Contains(findValue))
                    {
                        onlyValueExistInThisRow.Add(new Point(j, p_row));
                    }
                }

                // Nothing in the row is kept for findValue, so the next candidate is tried. After
                // the last candidate the loop ends with no answer.
                if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count == 0)
                {
                    onlyValueExistInThisRow.Clear();
                    exceptBlockAreaValueExist.Clear();
                    continue;
                }

                // Same rules as the column phase. One kept cell with no matching block cells is
                // not enough, and otherwise the lists are merged and at least two cells must
                // remain.
                if (checkValueExist.Count == 0)
                {
                    if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count == 1)
                    {
                        onlyValueExistInThisRow.Clear();
                        exceptBlockAreaValueExist.Clear();
                        continue;
                    }
                    else
                    {
                        for (int j = 0; j < exceptBlockAreaValueExist.Count; j++)
                        {
                            onlyValueExistInThisRow.Add(exceptBlockAreaValueExist[j]);
                        }
                        exceptBlockAreaValueExist.Clear();

                        if (onlyValueExistInThisRow.Count < 2)
                        {
                            continue;
                        }
                    }
                }

                findFlag = true;
                // One list per matching block cell. Each collects slots for findValue in that
                // cell's column outside the block's rows, for example rows 0 to 5 when the block
                // spans rows 6 to 8.
                List<Point>[] exceptBlockAreaCheckInCheckValuePoint1 = new List<Point>[checkValueExist.Count];
                if (checkValueExist.Count > 0)
                {
                    for (int j = 0; j < checkValueExist.Count; j++)
                    {
                        exceptBlockAreaCheckInCheckValuePoint1[j] = new List<Point>();
                        for (int x = 0; x < this.gridDimension; x++)
                        {
                            if (x < blockOffset_Row || x >= blockOffset_Row + this.blockLength)
                            {
                                if (this.currentData[checkValueExist[j].X, x].Equals(string.Empty))
                                {
                                    if (!this.GetUsedValues(checkValueExist[j].X, x).Contains(findValue))
                                    {
                                        exceptBlockAreaCheckInCheckValuePoint1[j].Add(new Point(checkValueExist[j].X, x));
                                        findFlag = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // Keeps only columns that have exactly one outside slot. findFlag ends up false
                // only if some list keeps its single slot.
                if (!findFlag)
                {
                    findFlag = true;
                    for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                    {
                        if (exceptBlockAreaCheckInCheckValuePoint1[j].Count != 1)
                        {
                            exceptBlockAreaCheckInCheckValuePoint1[j].Clear();
                        }
                        else
                        {
                            findFlag = false;
                        }
                    }
                }
                // No single slot was found. An empty checkValueExist or fewer than two kept row
                // cells moves on to the next candidate. Otherwise the in-block row cells are
                // merged in.
                if (findFlag)
                {
                    if (checkValueExist.Count <= 0)
                    {
                        continue;
                    }
                    else if (onlyValueExistInThisRow.Count + exceptBlockAreaValueExist.Count < 2)
                    {
                        checkValueExist.Clear();
                        continue;
                    }
                    else
                    {
                        for (int j = 0; j < exceptBlockAreaValueExist.Count; j++)
                        {
                            onlyValueExistInThisRow.Add(exceptBlockAreaValueExist[j]);
                        }
                        exceptBlockAreaValueExist.Clear();
                    }
                }

                findFlag = true;
                // For each kept row cell, collects slots for findValue in its column outside the
                // block's rows. The keep-exactly-one filter follows.
                List<Point>[] exceptBlockAreaOnlyValueExistInThisRow1 = new List<Point>[onlyValueExistInThisRow.Count];
                for (int j = 0; j < onlyValueExistInThisRow.Count; j++)
                {
                    exceptBlockAreaOnlyValueExistInThisRow1[j] = new List<Point>();

                    for (int x = 0; x < this.gridDimension; x++)
                    {
                        if (x < blockOffset_Row || x >= blockOffset_Row + this.blockLength)
                        {
                            if (this.currentData[onlyValueExistInThisRow[j].X, x].Equals(string.Empty))
                            {
                                if (!this.GetUsedValues(onlyValueExistInThisRow[j].X, x).Contains(findValue))
                                {
                                    exceptBlockAreaOnlyValueExistInThisRow1[j].Add(new Point(onlyValueExistInThisRow[j].X, x));
                                    findFlag = false;
                                }
                            }
                        }
                    }
                }
                if (!findFlag)
                {
                    findFlag = true;
                    for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow1.Length; j++)
                    {
                        if (exceptBlockAreaOnlyValueExistInThisRow1[j].Count != 1)
                        {
                            exceptBlockAreaOnlyValueExistInThisRow1[j].Clear();
                        }
                        else
                        {
                            findFlag = false;
                        }
                    }
                }
                // No row cell's column has a single outside slot, so this candidate fails in both
                // phases.
                if (findFlag)
                {
                    for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                    {
                        exceptBlockAreaCheckInCheckValuePoint1[j].Clear();
                    }
                    onlyValueExistInThisRow.Clear();
                    continue;
                }
                else
                {
                    // Closing test one in row form: single slots reached from both sides lie in
                    // the same row (Y).
                    for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                    {
                        if (exceptBlockAreaCheckInCheckValuePoint1[j].Count == 1)
                        {
                            for (int x = 0; x < exceptBlockAreaOnlyValueExistInThisRow1.Length; x++)
                            {
                                if (exceptBlockAreaOnlyValueExistInThisRow1[x].Count == 1)
                                {
                                    if (exceptBlockAreaCheckInCheckValuePoint1[j][0].Y == exceptBlockAreaOnlyValueExistInThisRow1[x][0].Y)
                                    {
                                        twinCellUseFlag = true;
                                        break;
                                    }
                                }
                            }
                            if (twinCellUseFlag) { break; }
                        }
                    }

                    // Records the candidate and leaves the candidate loop, so the other candidate
                    // is never tested.
                    if (twinCellUseFlag)
                    {
                        findTwinCell = i;

                        checkValueExist.Clear();
                        onlyValueExistInThisRow.Clear();
                        for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                        {
                            exceptBlockAreaCheckInCheckValuePoint1[j].Clear();
                        }
                        for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow1.Length; j++)
                        {
                            exceptBlockAreaOnlyValueExistInThisRow1[j].Clear();
                        }

                        break;
                    }
                    else
                    {
                        findFlag = true;
                        // For each single slot from the block side, scans its row in the columns
                        // outside its own block band. A slot at column 4 with blockLength 3 probes
                        // columns 0 to 2 and 6 to 8.
                        List<Point>[] checkRow1 = new List<Point>[exceptBlockAreaCheckInCheckValuePoint1.Length];
                        for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                        {
                            checkRow1[j] = new List<Point>();
                            if (exceptBlockAreaCheckInCheckValuePoint1[j].Count == 1)
                            {
                                for (int x = 0; x < this.gridDimension; x++)
                                {
                                    if (x < this.blockLength * (exceptBlockAreaCheckInCheckValuePoint1[j][0].X / this.blockLength) ||
                                        x >= this.blockLength * (exceptBlockAreaCheckInCheckValuePoint1[j][0].X / this.blockLength) + this.blockLength)
                                    {
                                        if (this.currentData[x, exceptBlockAreaCheckInCheckValuePoint1[j][0].Y].Equals(string.Empty))
                                        {
                                            if (!this.GetUsedValues(x, exceptBlockAreaCheckInCheckValuePoint1[j][0].Y).Contains(findValue))
                                            {
                                                checkRow1[j].Add(new Point(x, exceptBlockAreaCheckInCheckValuePoint1[j][0].Y));
                                                findFlag = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        for (int j = 0; j < exceptBlockAreaCheckInCheckValuePoint1.Length; j++)
                        {
                            exceptBlockAreaCheckInCheckValuePoint1[j].Clear();
                        }
                        // No follow-up slot was found from the block side, so the candidate fails
                        // and the loop moves on.
                        if (findFlag)
                        {
                            for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow1.Length; j++)
                            {
                                exceptBlockAreaOnlyValueExistInThisRow1[j].Clear();
                            }
                        }
                        else
                        {
                            findFlag = true;
                            // Follow-up scan for the single slots reached from row cells, along
                            // their rows outside their own column bands.
                            List<Point>[] checkRow2 = new List<Point>[exceptBlockAreaOnlyValueExistInThisRow1.Length];
                            for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow1.Length; j++)
                            {
                                checkRow2[j] = new List<Point>();
                                if (exceptBlockAreaOnlyValueExistInThisRow1[j].Count == 1)
                                {
                                    for (int x = 0; x < this.gridDimension; x++)
                                    {
                                        if (x < this.blockLength * (exceptBlockAreaOnlyValueExistInThisRow1[j][0].X / this.blockLength) ||
                                            x >= this.blockLength * (exceptBlockAreaOnlyValueExistInThisRow1[j][0].X / this.blockLength) + this.blockLength)
                                        {
                                            if (this.currentData[x, exceptBlockAreaOnlyValueExistInThisRow1[j][0].Y].Equals(string.Empty))
                                            {
                                                if (!this.GetUsedValues(x, exceptBlockAreaOnlyValueExistInThisRow1[j][0].Y).Contains(findValue))
                                                {
                                                    checkRow2[j].Add(new Point(x, exceptBlockAreaOnlyValueExistInThisRow1[j][0].Y));
                                                    findFlag = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            for (int j = 0; j < exceptBlockAreaOnlyValueExistInThisRow1.Length; j++)
                            {
                                exceptBlockAreaOnlyValueExistInThisRow1[j].Clear();
                            }
                            if (!findFlag)
                            {
                                for (int j = 0; j < checkRow1.Length; j++)
                                {
                                    for (int x = 0; x < checkRow1[j].Count; x++)
                                    {
                                        for (int k = 0; k < checkRow2.Length; k++)
                                        {
                                            for (int z = 0; z < checkRow2[k].Count; z++)
                                            {
                                                // Closing test two in row form: two follow-up slots
                                                // in the same column but in different rows.
                                                if (checkRow2[k][z].X == checkRow1[j][x].X && checkRow2[k][z].Y != checkRow1[j][x].Y)
                                                {
                                                    findFlag = false;
                                                    // The test holds only if no other cell in that
                                                    // column is a slot for findValue. Any third slot
                                                    // rejects the pair.
                                                    for (int b = 0; b < this.gridDimension; b++)
                                                    {
                                                        if (b != checkRow1[j][x].Y && b != checkRow2[k][z].Y &&
                                                            this.currentData[checkRow1[j][x].X, b].Equals(string.Empty) &&
                                                            !this.GetUsedValues(checkRow1[j][x].X, b).Contains(findValue))
                                                        {
                                                            findFlag = true;
                                                            break;
                                                        }
                                                    }
                                                    if (!findFlag)
                                                    {
                                                        twinCellUseFlag = true;
                                                        findTwinCell = i;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (twinCellUseFlag) { break; }
                                        }
                                        if (twinCellUseFlag) { break; }
                                    }
                                    if (twinCellUseFlag) { break; }
                                }
                                // Follow-up lists are emptied before the loop either breaks or
                                // goes on to the next candidate.
                                for (int j = 0; j < checkRow1.Length; j++)
                                {
                                    checkRow1[j].Clear();
                                }
                                for (int j = 0; j < checkRow2.Length; j++)
                                {
                                    checkRow2[j].Clear();
                                }
                                if (twinCellUseFlag) { break; }
                            }
                        }
                    }
                }
            }



            // findTwinCell is the index of the candidate that met a closing test, so the answer is
            // the other one. findTwinCell 0 gives valueToUse[1], and 1 gives valueToUse[0]. Both
            // are set together, so the index is 0 or 1 here.
            if (twinCellUseFlag)
            {
                findValue = valueToUse[1 - findTwinCell];
                if (!this.solutionData[p_col, p_row].Equals(string.Empty))
                {
                    // When solutionData already holds a value for the target, the answer is kept
                    // only if it matches. A mismatch becomes an empty string, which is returned
                    // because twinCellUseFlag stays true.
                    findValue = findValue.Equals(this.solutionData[p_col, p_row]) ? findValue : string.Empty;
                }
            }

            // The candidate list is cleared before either return, once findValue has been read
            // from it.
            valueToUse.Clear();

            // Neither candidate met a closing test in either phase, so the cell stays undecided.
            if (!twinCellUseFlag)
            {
                return string.Empty;
            }

            return findValue;
        }

        #endregion
    }
}
