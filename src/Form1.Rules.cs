/*
 * Tries to settle one empty grid cell at (col, row) by elimination, working through the list
 * GetValueToUse returns for that cell one value at a time. SpecificCellValue1 looks for a lone
 * other cell carrying the value in the cell's block, row or column, and hands that cell to
 * DoubleAlliance, MultipleAlliance1 or MultipleAlliance2 to confirm a pattern along a line.
 * SpecificCellValue3 and SpecificCellValue4 do their own chain and span searches; a value they
 * rule out can leave the other of two as the answer. currentData and solutionData are indexed
 * [column, row], Point.X is a column and Point.Y a row, and block corners are blockLength times
 * the integer quotient. The three SpecificCellValue methods return an empty string when nothing is
 * settled, and also when solutionData holds a different value for the cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NumPlace
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The column test and the row test run for each candidate in turn. Both count only "open"
        /// cells, meaning cells that are empty and whose GetUsedValues list lacks the value, lying
        /// outside the target's block. A test fires when exactly two block columns (or rows) have
        /// open cells spread over more than one block. The first candidate that fires ends the
        /// search, so the order of the GetValueToUse list decides which value wins.
        /// </summary>
        private string SpecificCellValue4(int col, int row)
        {
            List<string> valueToUse = GetValueToUse(col, row);  // 사용 가능 리스트.

            int indexOfUsedValue = -1;  // 선택된 리스트의 번호.
            string detectedValue = string.Empty;    // 현재 검사 중인 값.            
            bool exceptionalCase = false;   // 현재 값이 타 블럭과 겹치는 예외 상황인지 여부.

            // 현재 셀이 위치한 블럭의 왼쪽 상단의 인덱스 값.
            int regionRow = blockLength * (row / blockLength);
            // Worked example: with blockLength 3, col 4 and row 7 give regionCol 3 and regionRow
            // 6, so the block covers columns 3–5 and rows 6–8.
            int regionCol = blockLength * (col / blockLength);

            // Holds grid columns, or grid rows during the row test, whose open cells outside the
            // block fall in more than one block. Only a count of exactly two triggers a
            // conclusion.
            List<int> columnBlockList = new List<int>();
            // Slot i stands for grid column regionCol + i in the column test and grid row
            // regionRow + i in the row test. Each slot lists the outside positions that are open
            // to the value being checked.
            List<int>[] columnList = new List<int>[blockLength];
            for (int i = 0; i < blockLength; i++)
                columnList[i] = new List<int>();

            for (int checkId = 0; checkId < valueToUse.Count; checkId++) // 리스트에 존재하는 값 확인
            {
                // detectedValue is reused below to hold the result. The candidate kept after the
                // loop is found again through indexOfUsedValue.
                detectedValue = valueToUse[checkId];
                columnBlockList.Clear();
                // 현재 셀의 블럭이 아닌 다른 행(블록과 블록을 분리하는 행)을 순회하며
                // 검사 값과 겹치는 열 리스트를 확인한다.
                for (int i = 0; i < blockLength; i++)
                {
                    // A fresh list for each candidate keeps positions found for the previous value
                    // from carrying over.
                    columnList[i] = new List<int>();
                    for (int k = 0; k < gridDimension; k++)
                    {
                        // k walks every row, and the rows of the block itself are skipped. With
                        // regionRow 6, only rows 0–5 of the column are examined.
                        if (k < regionRow || k >= regionRow + blockLength)
                        {
                            if ((currentData[i + regionCol, k].Equals(string.Empty))
                                && !GetUsedValues(i + regionCol, k).Contains(detectedValue))
                                columnList[i].Add(k);
                        }
                    }
                }

                // 임의의 검사 행에 검사 값이 2개 이상 존재하는 경우
                // 해당 검사 행에서 검사 값이 존재하는 각 셀의 열 번호를 확인.
                for (int i = 0; i < columnList.Length; i++)
                {
                    // One open cell cannot span two blocks, so lists holding zero or one entry are
                    // passed over.
                    if (columnList[i].Count > 1)
                    {
                        // Every later open row is compared with the block of the first. The first
                        // mismatch adds the column once and breaks, so no column is listed twice.
                        // Rows 1 and 4 in column 3 lie in different blocks and add column 3; rows
                        // 0 and 2 do not.
                        int blockCheckId = BlockIndex(i + regionCol, columnList[i][0]);

                        for (int k = 1; k < columnList[i].Count; k++)
                        {
                            if (blockCheckId != BlockIndex(i + regionCol, columnList[i][k]))
                            {
                                columnBlockList.Add(i + regionCol);
                                break;
                            }
                        }
                    }
                }

                // 검사 행에 하나의 블럭 내에서 검사 값이 2개 존재할 경우
                if (columnBlockList.Count == 2)
                {
                    // The case is exceptional when the target's own column is one of the two
                    // columns found. Later code reads this flag together with indexOfUsedValue.
                    exceptionalCase = columnBlockList.Contains(col);
                    // 해당 셀이 검사 행에 존재하지 않는다면
                    // 검사 값이 존재하는 다른 행에 검사 값이 없는 지를 검사하여
                    // 이를 충족하지 않는 경우 확인 불가로 판단.
                    if (!exceptionalCase)
                    {
                        // employment turns true when another cell of the target's column inside
                        // the block is still open to the value. The candidate is then dropped
                        // without running the row test.
                        bool employment = false;
                        for (int checkRow = regionRow; checkRow < regionRow + blockLength; checkRow++)
                        {
                            if (checkRow != row)
                            {
                                if (currentData[col, checkRow].Equals(string.Empty)
                                    && !GetUsedValues(col, checkRow).Contains(detectedValue))
                                {
                                    employment = true;
                                    break;
                                }
                            }
                        }
                        // The continue goes straight to the next candidate, skipping the row test
                        // below.
                        if (employment)
                            continue;
                    }

                    // 검사 행에 검사 값이 2번 등장하며 한 블럭에 몰린 경우의 검사 값 확인.
                    indexOfUsedValue = checkId;
                    // Leaving here keeps indexOfUsedValue and exceptionalCase as set by this same
                    // test, so the code after the loop reads them as a matching pair.
                    break;
                }

                // The row test reuses the same lists. Columns gathered by the column test must not
                // count toward its total of two.
                columnBlockList.Clear();

                // 리스트 내 하나의 검사 값을 이용하여 연계 확인을 진행.
                for (int i = 0; i < blockLength; i++)
                {
                    // Each inner list is replaced for the row test, as it is for the column test.
                    columnList[i] = new List<int>();
                    // This mirrors the column test. Slot i is now grid row regionRow + i, and the
                    // entries are columns outside the block that are open to the value.
                    for (int k = 0; k < gridDimension; k++)
                    {
                        if (k < regionCol || k >= regionCol + blockLength)
                        {
                            if ((currentData[k, i + regionRow].Equals(string.Empty))
                                && !GetUsedValues(k, i + regionRow).Contains(detectedValue))
                                columnList[i].Add(k);
                        }
                    }
                }

                for (int i = 0; i < columnList.Length; i++)
                {
                    if (columnList[i].Count > 1)
                    {
                        // Columns of one grid row are compared block by block, just as rows of one
                        // column were above.
                        int blockCheckId = BlockIndex(columnList[i][0], i + regionRow);

                        for (int k = 1; k < columnList[i].Count; k++)
                        {
                            if (blockCheckId != BlockIndex(columnList[i][k], i + regionRow))
                            {
                                columnBlockList.Add(i + regionRow);
                                break;
                            }
                        }
                    }
                }

                if (columnBlockList.Count == 2)
                {
                    // This is exceptional when the target's own row is one of the two rows found.
                    exceptionalCase = columnBlockList.Contains(row);
                    if (!exceptionalCase)
                    {
                        bool employment = false;
                        // Walks the target's row inside the block, skipping the target itself. An
                        // open cell there drops the candidate.
                        for (int checkCol = regionCol; checkCol < regionCol + blockLength; checkCol++)
                        {
                            if (checkCol != col)
                            {
                                if (currentData[checkCol, row].Equals(string.Empty)
                                    && !GetUsedValues(checkCol, row).Contains(detectedValue))
                                {
                                    employment = true;
                                    break;
                                }
                            }
                        }
                        if (employment)
                            continue;
                    }

                    // The row test stops the candidate loop in the same way, leaving
                    // indexOfUsedValue and exceptionalCase set together.
                    indexOfUsedValue = checkId;
                    break;
                }
            } // 리스트에 존재하는 값 확인 반복문

            // 만약 사용 리스트 후보 값이 존재한다면
            // 사용 리스트에 존재하는 값 중 이를 제외한 값으로 대입.
            // 지면 상으로 표시되지 않은 가능 범위를 벗어난 셀 내에 포함된
            // 값에 대해서 가능 범위 내 포함됐으리라 문제가 없도록 함.
            detectedValue = string.Empty;
            // indexOfUsedValue stays -1 when no candidate fires, and the result then stays empty.
            if (indexOfUsedValue >= 0)
            {
                // In the exceptional case the flagged value counts as ruled out, and only a
                // two-value list leaves an answer. With {"2","6"} and index 0, 1 - 0 selects "6";
                // with three candidates the result stays empty.
                if (!exceptionalCase)
                {
                    detectedValue = valueToUse[indexOfUsedValue];
                }
                else
                {
                    // 양쪽의 블록에 검사 값이 위치하는 예외 상황의 경우.
                    if (valueToUse.Count == 2)
                        detectedValue = valueToUse[1 - indexOfUsedValue];
                }
            }

            // Clears the working lists before the result is checked against solutionData and
            // returned.
            columnBlockList.Clear();
            for (int i = 0; i < columnList.Length; i++)
                columnList[i].Clear();

            // 얻어진 검사 값에 대한 정답 체크. 정답이 아닐 경우 확인 불가 판단.
            if (!solutionData[col, row].Equals(string.Empty))
                detectedValue = detectedValue.Equals(solutionData[col, row]) ? detectedValue : string.Empty;

            valueToUse.Clear();

            // An empty string means no value could be settled, or the value disagreed with
            // solutionData.
            return detectedValue;
        }

        /// <summary>
        /// Runs only when the cell has exactly two candidates. A candidate is ruled out when one of
        /// three patterns holds for it: a chain through a two-value partner in the block; a block
        /// on the target's row or column that leaves a single cell for the value; or a rectangle of
        /// two-value cells. The result is then the other candidate.
        /// </summary>
        private string SpecificCellValue3(int col, int row)
        {
            List<string> valueToUse = GetValueToUse(col, row);  // 사용 가능 리스트.

            // 사용할 수 있는 가짓수가 2개가 아닐 시 실패를 반환.
            if (valueToUse.Count != 2)
                return string.Empty;

            // 현재 셀이 위치한 블럭의 왼쪽 상단의 인덱스 값.
            int regionRow = blockLength * (row / blockLength);
            int regionCol = blockLength * (col / blockLength);

            // Points found for the current candidate, first as the block-partner chain and later
            // as the two-value cells on the target's row and column. Entry n matches entry n of
            // valueToUseList.
            List<Point> vertical = new List<Point>();
            // Open cells in the target's column, outside its block, that still list the candidate.
            List<Point> horizon = new List<Point>();
            // Open cells in the target's row, outside its block, that still list the candidate.
            List<Point> dependency = new List<Point>();
            List<string> valueList = new List<string>();

            string stepValue = string.Empty;
            List<List<string>> valueToUseList = new List<List<string>>();

            // Index of the ruled-out candidate, or -1 when neither is ruled out. The final step
            // picks the other index.
            int returnFlag = -1;

            // valueToUse holds exactly two entries here, so this loop runs at most twice.
            for (int i = 0; i < valueToUse.Count; i++)
            {
                stepValue = valueToUse[i];
                valueToUseList.Clear();
                vertical.Clear();

                // 조합하여 2X2 셀 확인.
                bool condition = true;
                // Scans the block in row-major order and keeps only the first partner found. A
                // partner is an empty cell that is not TwinCell with valueToUse, is open to
                // stepValue, and has exactly two candidates that include stepValue. The condition
                // flag lets the inner break leave both loops.
                for (int rstep = regionRow; rstep < regionRow + blockLength; rstep++)
                {
                    for (int cstep = regionCol; cstep < regionCol + blockLength; cstep++)
                    {
                        // 현재 셀이 아닌 각 블럭 내 셀을 확인.
                        if (rstep != row || cstep != col)
                        {
                            if (currentData[cstep, rstep].Equals(string.Empty) && !TwinCell(cstep, rstep, valueToUse)
                                && !GetUsedValues(cstep, rstep).Contains(stepValue))
                            {
                                valueList = GetValueToUse(cstep, rstep);

                                if (valueList.Count == 2 && valueList.Contains(stepValue))
                                {
                                    valueToUseList.Add(valueList);
                                    vertical.Add(new Point(cstep, rstep));
                                    condition = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (!condition) { break; }
                }

                // The chains are followed only when a block partner was found.
                if (vertical.Count == 1)
                {
                    // The partner is on another row. The search takes the first matching two-value
                    // cell on the target's row outside the block, then the first cell on the
                    // partner's row that fits the partner's other value.
                    if (vertical[0].Y != row)
                    {
                        for (int cstep = 0; cstep < gridDimension; cstep++)
                        {
                            if (cstep < regionCol || cstep >= regionCol + blockLength)
                            {
                                if (currentData[cstep, row].Equals(string.Empty)
                                    && !GetUsedValues(cstep, row).Contains(stepValue))
                                {
                                    valueList = GetValueToUse(cstep, row);
                                    if (valueList.Count == 2 && valueList.Contains(stepValue))
                                    {
                                        valueToUseList.Add(valueList);
                                        vertical.Add(new Point(cstep, row));
                                        break;
                                    }
                                }
                            }
                        }

                        for (int cstep = 0; cstep < gridDimension; cstep++)
                        {
                            if (cstep < regionCol || cstep >= regionCol + blockLength)
                            {
                                if (currentData[cstep, vertical[0].Y].Equals(string.Empty))
                                {
                                    // ostensibleValue is the partner's value other than stepValue.
                                    // With partner {"3","8"} and stepValue "3" it is "8".
                                    string ostensibleValue = valueToUseList[0][0].Equals(stepValue) ? valueToUseList[0][1] : valueToUseList[0][0];
                                    if (!GetUsedValues(cstep, vertical[0].Y).Contains(ostensibleValue))
                                    {
                                        valueList = GetValueToUse(cstep, vertical[0].Y);
                                        if (valueList.Count == 2 && valueList.Contains(ostensibleValue))
                                        {
                                            valueToUseList.Add(valueList);
                                            vertical.Add(new Point(cstep, vertical[0].Y));
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Three points exist only when both scans found a cell; if either missed,
                        // nothing is concluded here. The chain closes when the two outside cells
                        // share a block and the second still allows the first one's other value.
                        if (vertical.Count == 3)
                        {
                            if (BlockIndex(vertical[1].X, vertical[1].Y) == BlockIndex(vertical[2].X, vertical[2].Y))
                            {
                                string ostensibleValue = valueToUseList[1][0].Equals(stepValue) ? valueToUseList[1][1] : valueToUseList[1][0];
                                if (GetValueToUse(vertical[2].X, vertical[2].Y).Contains(ostensibleValue))
                                {
                                    returnFlag = i;
                                    // This break leaves the candidate loop, not just a scan, so
                                    // returnFlag keeps i.
                                    break;
                                }
                            }
                        }
                    }
                    // The column version of the row chain above. It starts again from the block
                    // partner alone, dropping the points the row chain found.
                    if (vertical[0].X != col)
                    {
                        // Keeps only the block partner at index 0 in both lists, so the column
                        // chain starts fresh.
                        vertical.RemoveRange(1, vertical.Count - 1);
                        valueToUseList.RemoveRange(1, valueToUseList.Count - 1);
                        // Looks down the target's column outside the block for the first matching
                        // two-value cell.
                        for (int rstep = 0; rstep < gridDimension; rstep++)
                        {
                            if (rstep < regionRow || rstep >= regionRow + blockLength)
                            {
                                if (currentData[col, rstep].Equals(string.Empty)
                                    && !GetUsedValues(col, rstep).Contains(stepValue))
                                {
                                    valueList = GetValueToUse(col, rstep);
                                    if (valueList.Count == 2 && valueList.Contains(stepValue))
                                    {
                                        valueToUseList.Add(valueList);
                                        vertical.Add(new Point(col, rstep));
                                        break;
                                    }
                                }
                            }
                        }

                        // Looks down the partner's column for a cell that fits the partner's other
                        // value.
                        for (int rstep = 0; rstep < gridDimension; rstep++)
                        {
                            if (rstep < regionRow || rstep >= regionRow + blockLength)
                            {
                                if (currentData[vertical[0].X, rstep].Equals(string.Empty))
                                {
                                    string ostensibleValue = valueToUseList[0][0].Equals(stepValue) ? valueToUseList[0][1] : valueToUseList[0][0];
                                    if (!GetUsedValues(vertical[0].X, rstep).Contains(ostensibleValue))
                                    {
                                        valueList = GetValueToUse(vertical[0].X, rstep);
                                        if (valueList.Count == 2 && valueList.Contains(ostensibleValue))
                                        {
                                            valueToUseList.Add(valueList);
                                            vertical.Add(new Point(vertical[0].X, rstep));
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (vertical.Count == 3)
                        {
                            if (BlockIndex(vertical[1].X, vertical[1].Y) == BlockIndex(vertical[2].X, vertical[2].Y))
                            {
                                string ostensibleValue = valueToUseList[1][0].Equals(stepValue) ? valueToUseList[1][1] : valueToUseList[1][0];
                                if (GetValueToUse(vertical[2].X, vertical[2].Y).Contains(ostensibleValue))
                                {
                                    returnFlag = i;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Clears all four lists so the line and rectangle tests below start empty.
                vertical.Clear();
                horizon.Clear();
                dependency.Clear();
                valueToUseList.Clear();

                // Fills horizon from the target's column. Cells with exactly two candidates also
                // go into vertical and valueToUseList, which keeps their indexes aligned for the
                // rectangle test.
                for (int rstep = 0; rstep < gridDimension; rstep++)
                {
                    if (rstep < regionRow || rstep >= regionRow + blockLength)
                    {
                        if (currentData[col, rstep].Equals(string.Empty)
                            && !GetUsedValues(col, rstep).Contains(stepValue))
                        {
                            valueList = GetValueToUse(col, rstep);
                            if (valueList.Contains(stepValue))
                            {
                                horizon.Add(new Point(col, rstep));
                                if (valueList.Count == 2)
                                {
                                    valueToUseList.Add(valueList);
                                    vertical.Add(new Point(col, rstep));
                                }
                            }
                        }
                    }
                }
                // Fills dependency in the same way from the target's row.
                for (int cstep = 0; cstep < gridDimension; cstep++)
                {
                    if (cstep < regionCol || cstep >= regionCol + blockLength)
                    {
                        if (currentData[cstep, row].Equals(string.Empty)
                            && !GetUsedValues(cstep, row).Contains(stepValue))
                        {
                            valueList = GetValueToUse(cstep, row);
                            if (valueList.Contains(stepValue))
                            {
                                dependency.Add(new Point(cstep, row));
                                if (valueList.Count == 2)
                                {
                                    valueToUseList.Add(valueList);
                                    vertical.Add(new Point(cstep, row));
                                }
                            }
                        }
                    }
                }

                condition = true;
                // One list is shared by every index and is cleared for each, so the == 1 test
                // counts the cells of one block.
                List<Point> horizonChecker = new List<Point>();
                // For each horizon cell, gathers the cells of its block that still list stepValue.
                // The target's column and the horizon cell's own row are left out.
                for (int index = 0; index < horizon.Count; index++)
                {
                    horizonChecker.Clear();
                    int regionY = blockLength * (horizon[index].Y / blockLength);
                    int regionX = blockLength * (horizon[index].X / blockLength);
                    for (int r = regionY; r < regionY + blockLength; r++)
                    {
                        for (int k = regionX; k < regionX + blockLength; k++)
                        {
                            if (k != col)
                            {
                                // This test reads GetValueToUse rather than GetUsedValues, unlike
                                // the scans above.
                                if (r != horizon[index].Y
                                    && currentData[k, r].Equals(string.Empty)
                                    && GetValueToUse(k, r).Contains(stepValue))
                                {
                                    horizonChecker.Add(new Point(k, r));
                                }
                            }
                        }
                    }
                    // When exactly one such cell remains, the candidate is ruled out if any
                    // dependency column, at that cell's row, still lists stepValue.
                    if (horizonChecker.Count == 1)
                    {
                        for (int d = 0; d < dependency.Count; d++)
                        {
                            // The cell read here is not checked for being empty first.
                            if (GetValueToUse(dependency[d].X, horizonChecker[0].Y).Contains(stepValue))
                            {
                                returnFlag = i;
                                condition = false;
                                break;
                            }
                        }
                    }
                    if (!condition) { break; }
                }
                // Leaves the candidate loop with returnFlag set.
                if (!condition) { break; }

                // Cleared for each index of the mirror scan in the same way.
                condition = true;
                // The mirror scan starts from each dependency cell. It leaves out that cell's own
                // column and the target's row, then checks the horizon rows.
                for (int index = 0; index < dependency.Count; index++)
                {
                    horizonChecker.Clear();
                    int regionY = blockLength * (dependency[index].Y / blockLength);
                    int regionX = blockLength * (dependency[index].X / blockLength);
                    for (int r = regionY; r < regionY + blockLength; r++)
                    {
                        for (int k = regionX; k < regionX + blockLength; k++)
                        {
                            if (k != dependency[index].X)
                            {
                                if (r != row
                                    && currentData[k, r].Equals(string.Empty)
                                    && GetValueToUse(k, r).Contains(stepValue))
                                {
                                    horizonChecker.Add(new Point(k, r));
                                }
                            }
                        }
                    }
                    if (horizonChecker.Count == 1)
                    {
                        for (int h = 0; h < horizon.Count; h++)
                        {
                            // It crosses the lone cell's column with each horizon row.
                            if (GetValueToUse(horizonChecker[0].X, horizon[h].Y).Contains(stepValue))
                            {
                                returnFlag = i;
                                condition = false;
                                break;
                            }
                        }
                    }
                    if (!condition) { break; }
                }
                if (!condition) { break; }

                horizonChecker.Clear();

                // 1X2 확인. vertical.Count가 1개일 경우에만 검사가 진행되는 것 제외.
                if (vertical.Count >= 2)
                {
                    condition = true;
                    // Compares each two-value cell with every later one. Both cells share
                    // stepValue.
                    for (int index = 0; index < vertical.Count; index++)
                    {
                        for (int pivot = index + 1; pivot < vertical.Count; pivot++)
                        {
                            if (vertical[index].X != vertical[pivot].X)
                            {
                                // The pair must differ in both column and row, so (pivot.X,
                                // index.Y) is a distinct fourth corner.
                                if (vertical[index].Y != vertical[pivot].Y)
                                {
                                    if (currentData[vertical[pivot].X, vertical[index].Y].Equals(string.Empty))
                                    {
                                        // These are the values other than stepValue. Index
                                        // {"3","5"} and pivot {"3","9"} with stepValue "3" give
                                        // "5" and "9". A corner of {"5","9"} rules out "3", while
                                        // {"1","5","9"} goes on to the next pivot.
                                        string indexJoint = valueToUseList[index][0].Equals(stepValue) ? valueToUseList[index][1] : valueToUseList[index][0];
                                        string pivotJoint = valueToUseList[pivot][0].Equals(stepValue) ? valueToUseList[pivot][1] : valueToUseList[pivot][0];

                                        valueList = GetValueToUse(vertical[pivot].X, vertical[index].Y);
                                        if (valueList.Contains(indexJoint) && valueList.Contains(pivotJoint))
                                        {
                                            // 1X1X1의 기믹이 성립하는 점을 극복하기 위한 조건 설정.
                                            if (valueList.Count != 2)
                                                continue;
                                            // The corner holds exactly the two joint values, so
                                            // the candidate is ruled out.
                                            returnFlag = i;
                                            condition = false;
                                            break;
                                        }

                                        // Otherwise the search walks the block of the pivot's
                                        // column. rstep steps through its columns along the index
                                        // cell's row.
                                        int regionX = blockLength * (vertical[pivot].X / blockLength);
                                        for (int rstep = regionX; rstep < regionX + blockLength; rstep++)
                                        {
                                            if (currentData[rstep, vertical[index].Y].Equals(string.Empty))
                                            {
                                                if (!GetUsedValues(rstep, vertical[index].Y).Contains(indexJoint))
                                                {
                                                    valueList = GetValueToUse(rstep, vertical[index].Y);
                                                    if (valueList.Count == 2)
                                                    {
                                                        // checker is the cell's value other than indexJoint.
                                                        // When valueList[0] is not indexJoint, checker is
                                                        // valueList[0].
                                                        string checker = valueList[0].Equals(indexJoint) ? valueList[1] : valueList[0];
                                                        // cstep steps through the rows of the target's block
                                                        // in column rstep. The first empty cell there whose
                                                        // candidates lack checker rules out stepValue.
                                                        for (int cstep = regionRow; cstep < regionRow + blockLength; cstep++)
                                                        {
                                                            if (currentData[rstep, cstep].Equals(string.Empty)
                                                                && !GetValueToUse(rstep, cstep).Contains(checker))
                                                            {
                                                                returnFlag = i;
                                                                condition = false;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // This leaves only the rstep loop, and the pivot
                                                    // loop keeps going. Later pivots can only set
                                                    // returnFlag to the same i, and the check after the
                                                    // pivot loop ends the search.
                                                    if (!condition) { break; }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (!condition) { break; }
                    }
                    if (!condition) { break; }
                }
            }

            // Ruling out candidate i leaves the other one. With {"3","7"} and returnFlag 0, 1 - 0
            // selects "7".
            if (returnFlag != -1)
            {
                stepValue = valueToUse[1 - returnFlag];
            }
            else
            {
                stepValue = string.Empty;
            }

            // 얻어진 검사 값에 대한 정답 체크. 정답이 아닐 경우 확인 불가 판단.
            if (!solutionData[col, row].Equals(string.Empty))
                stepValue = stepValue.Equals(solutionData[col, row]) ? stepValue : string.Empty;

            // Clears the working lists before the result is returned.
            vertical.Clear();
            horizon.Clear();
            dependency.Clear();
            valueList.Clear();
            valueToUseList.Clear();
            valueToUse.Clear();

            // An empty string means neither candidate was ruled out, or the survivor disagreed
            // with solutionData.
            return stepValue;
        }

        /// <summary>
        /// Looks along row pt.Y, skipping column col, for a closed group. The group is the cells
        /// that list value plus the cells whose candidates all appear in those cells. It returns
        /// true when the group has as many distinct values as cells, and no more than four.
        /// </summary>
        private bool MultipleAlliance2(int col, int row, Point pt, string value)
        {
            bool result = false;

            // Holds the candidate lists of the row's empty cells in scan order. Filled cells and
            // column col take no slot, so positions here are not columns.
            List<List<string>> recentData = new List<List<string>>();
            List<string> temporaryData = new List<string>();
            List<int> found = new List<int>();

            // count first numbers the slots of recentData, then is reused for each cell as its
            // covered-candidate count.
            int count = 0;

            for (int i = 0; i < gridDimension; i++)
            {
                // recentData and count cover only the empty cells. found keeps positions within
                // recentData, not columns.
                if (i != col && currentData[i, pt.Y].Equals(string.Empty))
                {
                    temporaryData = GetValueToUse(i, pt.Y);
                    if (temporaryData.Contains(value))
                        found.Add(count);
                    recentData.Add(temporaryData);
                    count++;
                }
            }

            // With fewer than two cells listing the value, no group is formed and the result stays
            // false.
            if (found.Count >= 2)
            {
                List<int> multipleCheck = new List<int>();
                for (int i = 0; i < recentData.Count; i++)
                {
                    // Cells already in found, and cells with a single candidate, are not tested
                    // for cover.
                    if (found.Contains(i) == false && recentData[i].Count >= 2)
                    {
                        count = 0;
                        for (int k = 0; k < recentData[i].Count; k++)
                        {
                            for (int index = 0; index < found.Count; index++)
                            {
                                // Counts the candidates that appear in any found cell. A value
                                // shared by two found cells still counts once.
                                if (recentData[found[index]].Contains(recentData[i][k]))
                                {
                                    count++;
                                    break;
                                }
                            }
                        }
                        // A cell joins the group when every one of its candidates is covered. The
                        // Contains check keeps it from joining twice.
                        if (count == recentData[i].Count
                            && !multipleCheck.Contains(i))
                            multipleCheck.Add(i);
                    }
                }

                // Gathers the distinct candidates of all group cells.
                List<string> informData = new List<string>();
                for (int i = 0; i < recentData.Count; i++)
                {
                    if (found.Contains(i) || multipleCheck.Contains(i))
                    {
                        for (int k = 0; k < recentData[i].Count; k++)
                        {
                            if (informData.Contains(recentData[i][k]) == false)
                                informData.Add(recentData[i][k]);
                        }
                    }
                }

                // Worked example: found cells {2,5} and {2,8} plus a covered cell {5,8} give three
                // values over three cells, so the result is true. Adding {5,6} instead leaves 6
                // uncovered, so three values fall over two cells and the result is false.
                if (informData.Count <= 4 && (informData.Count) == (found.Count + multipleCheck.Count))
                    result = true;

                informData.Clear();
                multipleCheck.Clear();
            }

            recentData.Clear();
            temporaryData.Clear();
            found.Clear();

            // The row parameter takes no part in this test.
            return result;
        }

        /// <summary>
        /// Column form of MultipleAlliance2. It scans column pt.X, skipping row `row`, and applies
        /// the same group test.
        /// </summary>
        private bool MultipleAlliance1(int col, int row, Point pt, string value)
        {
            bool result = false;

            List<List<string>> recentData = new List<List<string>>();
            List<string> temporaryData = new List<string>();
            List<int> found = new List<int>();

            int count = 0;

            for (int i = 0; i < gridDimension; i++)
            {
                // Empty cells only; slots in recentData are positions in scan order, not rows.
                if (i != row && currentData[pt.X, i].Equals(string.Empty))
                {
                    temporaryData = GetValueToUse(pt.X, i);
                    if (temporaryData.Contains(value))
                        found.Add(count);
                    recentData.Add(temporaryData);
                    count++;
                }
            }

            if (found.Count >= 2)
            {
                List<int> multipleCheck = new List<int>();
                for (int i = 0; i < recentData.Count; i++)
                {
                    if (found.Contains(i) == false && recentData[i].Count >= 2)
                    {
                        count = 0;
                        for (int k = 0; k < recentData[i].Count; k++)
                        {
                            for (int index = 0; index < found.Count; index++)
                            {
                                // A candidate found in several found cells still counts once,
                                // because of the break.
                                if (recentData[found[index]].Contains(recentData[i][k]))
                                {
                                    count++;
                                    break;
                                }
                            }
                        }
                        if (count == recentData[i].Count
                            && !multipleCheck.Contains(i))
                            multipleCheck.Add(i);
                    }
                }

                List<string> informData = new List<string>();
                for (int i = 0; i < recentData.Count; i++)
                {
                    if (found.Contains(i) || multipleCheck.Contains(i))
                    {
                        for (int k = 0; k < recentData[i].Count; k++)
                        {
                            if (informData.Contains(recentData[i][k]) == false)
                                informData.Add(recentData[i][k]);
                        }
                    }
                }

                // Worked example: found cells {1,4} and {1,4,7} plus a covered cell {4,7} give
                // three values over three cells, so the result is true.
                if (informData.Count <= 4 && (informData.Count) == (found.Count + multipleCheck.Count))
                    result = true;

                informData.Clear();
                multipleCheck.Clear();
            }

            temporaryData.Clear();
            recentData.Clear();
            found.Clear();

            // The col parameter takes no part in this test.
            return result;
        }

        /// <summary>
        /// Returns true when the line through pt holds exactly two other empty cells outside pt's
        /// block, each with exactly two candidates including value, and the two pairs are equal.
        /// The row through pt is tried first, then its column.
        /// </summary>
        private bool DoubleAlliance(int col, int row, Point pt, string value)
        {
            bool result = false;

            List<List<string>> twinValue = new List<List<string>>();
            List<int> twinCell = new List<int>();

            // 행 기준으로 인접 셀 확인.
            if (row != pt.Y)
            {
                // This pass runs only when pt lies on a different row from the target.
                for (int c = 0; c < gridDimension; c++)
                {
                    if (c != pt.X)
                    {
                        // Cells in pt's own block are not counted.
                        if (currentData[c, pt.Y].Equals(string.Empty) && BlockIndex(pt.X, pt.Y) != BlockIndex(c, pt.Y))
                        {
                            List<string> recentValue = GetValueToUse(c, pt.Y);

                            if (recentValue.Count == 2 && recentValue.Contains(value))
                            {
                                twinValue.Add(recentValue);
                                twinCell.Add(c);
                            }
                        }
                    }
                }

                // Three or more matching cells, or just one, gives no result.
                if (twinValue.Count == 2)
                {
                    bool accessable = false;
                    // accessable stays false only when every value of the first cell is also in
                    // the second. With two values each, that means the pairs are equal: {"4","9"}
                    // and {"9","4"} match, but {"4","9"} and {"4","6"} do not.
                    for (int k = 0; k < twinValue[0].Count; k++)
                    {
                        if (!twinValue[1].Contains(twinValue[0][k]))
                        {
                            accessable = true;
                            break;
                        }
                    }

                    if (accessable == false)
                        result = true;
                }
            }

            // 검사 중인 값이 존재하는 셀과 동일한 행에 값을 가지고 있고
            // 해당 값이 가지고 있는 가능 범위가 전과 동일한 경우를 배제.
            if (!result)
            {
                // This pass runs only when the row pass failed and pt lies in a different column
                // from the target.
                if (col != pt.X)
                {
                    twinValue.Clear();
                    twinCell.Clear();
                    for (int r = 0; r < gridDimension; r++)
                    {
                        if (r != pt.Y)
                        {
                            // Cells of pt's column inside pt's block are skipped, just as in the
                            // row pass.
                            if (currentData[pt.X, r].Equals(string.Empty) && BlockIndex(pt.X, pt.Y) != BlockIndex(pt.X, r))
                            {
                                List<string> recentValue = GetValueToUse(pt.X, r);

                                if (recentValue.Count == 2 && recentValue.Contains(value))
                                {
                                    twinValue.Add(recentValue);
                                    twinCell.Add(r);
                                }
                            }
                        }
                    }

                    if (twinValue.Count == 2)
                    {
                        bool accessable = false;
                        for (int k = 0; k < twinValue[0].Count; k++)
                        {
                            if (!twinValue[1].Contains(twinValue[0][k]))
                            {
                                accessable = true;
                                break;
                            }
                        }

                        if (accessable == false)
                            result = true;
                    }
                }
            }

            twinValue.Clear();
            twinCell.Clear();

            // The col and row parameters only choose which passes run.
            return result;
        }

        /// <summary>
        /// Tries each candidate in turn through three line searches: the block, the target's row
        /// and the target's column. When exactly one other empty cell carries the value, the
        /// matching helper is asked to confirm a pattern. The first confirmed candidate is the
        /// answer.
        /// </summary>
        private string SpecificCellValue1(int col, int row)
        {
            // Only a confirmed candidate is returned. Without confirmation the method returns an
            // empty string even though result holds the last value tried.
            bool aplicable = false;
            string result = string.Empty;

            List<string> valueToUse = GetValueToUse(col, row);  // 사용 가능한 값 리스트.
            // Ends up holding the last matching cell. When found is 1, that cell is the only one.
            Point checker = new Point(-1, -1);

            // 현재 셀이 위치한 블럭의 왼쪽 상단의 인덱스 값.
            int regionRow = blockLength * (row / blockLength);
            int regionCol = blockLength * (col / blockLength);
            
            // Breaking on confirmation leaves the confirmed candidate in result.
            for (int checkId = 0; checkId < valueToUse.Count; checkId++) // 리스트에 존재하는 값 확인
            {
                result = valueToUse[checkId];
                int found = 0;

                // 연계를 확인.
                // 블럭 내 아직 값이 채워지지 않은 셀들을 순회하며
                // 리스트에 존재하는 값을 가지고 있는가를 확인 후
                // 값을 가지고 있다면 그 셀의 좌표값을 저장. 수가 1개일 시 체크.
                for (int checkRow = regionRow; checkRow < regionRow + blockLength; checkRow++)
                {
                    for (int checkCol = regionCol; checkCol < regionCol + blockLength; checkCol++)
                    {
                        if (checkRow != row || checkCol != col)
                        {
                            // The block search alone skips cells that are TwinCell with
                            // valueToUse.
                            if (currentData[checkCol, checkRow].Equals(string.Empty) && !TwinCell(checkCol, checkRow, valueToUse) && GetValueToUse(checkCol, checkRow).Contains(result))
                            {
                                found++;
                                checker = new Point(checkCol, checkRow);
                            }
                        }
                    }
                }
                // Exactly one other block cell carries the value, so DoubleAlliance checks the row
                // and column through that cell.
                if (found == 1)
                {
                    aplicable = DoubleAlliance(col, row, checker, result);
                    if (aplicable)
                        break;
                }

                // The count restarts for the row search. checker is overwritten by any match.
                found = 0;
                // The row search covers every column but col, block cells included.
                for (int checkCol = 0; checkCol < gridDimension; checkCol++)
                {
                    if (checkCol != col && currentData[checkCol, row].Equals(string.Empty) 
                        && GetValueToUse(checkCol, row).Contains(result))
                    {
                        found++;
                        checker = new Point(checkCol, row);
                    }
                }
                if (found == 1)
                {
                    // MultipleAlliance1 scans the lone cell's column, pt.X, and skips the target's
                    // row.
                    aplicable = MultipleAlliance1(col, row, checker, result);
                    if (aplicable)
                        break;
                }

                found = 0;
                // The column search covers every row but row, block cells included.
                for (int checkRow = 0; checkRow < gridDimension; checkRow++)
                {
                    if (checkRow != row && currentData[col, checkRow].Equals(string.Empty)
                        && GetValueToUse(col, checkRow).Contains(result))
                    {
                        found++;
                        checker = new Point(col, checkRow);
                    }
                }
                if (found == 1)
                {
                    // MultipleAlliance2 scans the lone cell's row, pt.Y, and skips the target's
                    // column.
                    aplicable = MultipleAlliance2(col, row, checker, result);
                    if (aplicable)
                        break;
                }
            }

            // 얻어진 검사 값이 정답 체크를 통과한 경우 수행.
            if (aplicable && !solutionData[col, row].Equals(string.Empty))
                result = result.Equals(solutionData[col, row]) ? result : string.Empty;

            // Clears the list GetValueToUse returned once the loop is done with it.
            valueToUse.Clear();

            // An unconfirmed search returns empty. A confirmed value that disagreed with
            // solutionData was already emptied above.
            if (!aplicable)
                return string.Empty;

            return result;
        }
    }
}
