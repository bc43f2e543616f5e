/*
 * Finds candidate and forced values for cells of a square number-place (Sudoku-style) grid, and
 * draws that grid. GetUsedValues gathers the values a cell sees in its column, row and block.
 * GetValueToUse subtracts those from 1..gridDimension and may narrow the result to one value.
 * SpecificCellValue and SpecificCellValue2 call both repeatedly while searching for a value that
 * can be placed. All of them read currentData[col, row], where an empty string marks an empty
 * cell, and none writes it. Per-cell arrays such as textBox, backColor and isReadOnly use the flat
 * index col + row * gridDimension, and ResetCellColor and DrawCanvas1 follow the same index.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NumPlace
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Returns a value for a cell with exactly two candidates by proving that one candidate
		/// cannot go there and taking the other. It returns an empty string when the cell has
		/// another count, when the proof fails, or when a stored solution disagrees. Each candidate
		/// is tried first through the cell's column, then through its row.
		/// </summary>
		private string SpecificCellValue2(int col, int row)
		{
			List<string> list0 = GetValueToUse(col, row);
			if (list0.Count != 2) return string.Empty;
			int startRow, startCol;
			// Top-left corner of the cell's block: with blockLength 3, row 7 gives startRow 3 * (7
			// / 3) = 6.
			startRow = blockLength * (row / blockLength);
			startCol = blockLength * (col / blockLength);
			bool flag = false;
			// If another empty cell in the block has exactly the same two candidates, the pattern
			// search is skipped and the method returns empty.
			for (int fRow = startRow; fRow < (startRow + blockLength); ++fRow)
			{
				for (int fCol = startCol; fCol < (startCol + blockLength); ++fCol)
				{
					if (fCol == col && fRow == row) continue;
					if (currentData[fCol, fRow].Equals(string.Empty))
					{
						if (TwinCell(fCol, fRow, list0))
						{
							flag = true;
							break;
						}
					}
				}
				if (flag) break;
			}
			if (flag) return string.Empty;
			// done[0] becomes true once a candidate has been ruled out for the target; index then
			// holds that candidate's position in list0, 0 or 1.
			bool[] done = { false, false };
			int index = -1;
			string sTemp = string.Empty;
			List<Point> list1 = new List<Point>(), list2 = new List<Point>(), list3 = new List<Point>();
			// Per cell of list1 or list2, these hold the cells that could still take sTemp along
			// one line; after filtering, only entries with exactly one such cell are kept.
			List<Point>[] arrayPoint1 = { }, arrayPoint2 = { }, arrayPoint3 = { }, arrayPoint4 = { };
			for (int ii = 0; ii < list0.Count; ++ii)
			{
				flag = false;
				sTemp = list0[ii];
				list1.Clear(); list2.Clear(); list3.Clear();
				// list1 holds the empty block cells outside the target's row and column that still
				// have sTemp as a candidate.
				for (int fRow = startRow; fRow < (startRow + blockLength); ++fRow)
				{
					for (int fCol = startCol; fCol < (startCol + blockLength); ++fCol)
					{
						if (fCol == col || fRow == row) continue;
						if (currentData[fCol, fRow].Equals(string.Empty))
						{
							if (GetValueToUse(fCol, fRow).Contains(sTemp))
							{
								if (!list1.Contains(new Point(fCol, fRow))) list1.Add(new Point(fCol, fRow));
							}
						}
					}
				}
				// Column pass: list2 gets empty cells of the column outside the block that do not
				// see sTemp. list3 gets filled cells outside the block that do not see it, plus
				// every in-block cell of the column that does not see it, target included.
				for (int fRow = 0; fRow < gridDimension; ++fRow)
				{
					if (fRow < startRow || fRow >= (startRow + blockLength))
					{
						if (currentData[col, fRow].Equals(string.Empty))
						{
							if (!(GetUsedValues(col, fRow)).Contains(sTemp))
							{
								list2.Add(new Point(col, fRow));
							}
						}
						else
						{
							if (!(GetUsedValues(col, fRow)).Contains(sTemp))
							{
								list3.Add(new Point(col, fRow));
							}
						}
					}
					else
					{
						if (!(GetUsedValues(col, fRow)).Contains(sTemp))
						{
							list3.Add(new Point(col, fRow));
						}
					}
				}
				// do { } while (false) runs once and lets each failed test leave with break, so
				// control falls through to the row pass below.
				do
				{
					// No cell of the column lacks sTemp in its view, so there is nothing to link
					// and the column pass ends.
					if ((list2.Count + list3.Count) == 0)
					{
						list2.Clear();
						list3.Clear();
						break;
					}
					if (list1.Count == 0)
					{
						if ((list2.Count + list3.Count) == 1)
						{
							list2.Clear();
							list3.Clear();
							break;
						}
						else
						{
							for (int i = 0; i < list3.Count; ++i)
							{
								list2.Add(list3[i]);
							}
							list3.Clear();
							if (list2.Count < 2) break;
						}
					}
					flag = true;
					// For each list1 cell, collect the empty cells in its row outside the block
					// that do not see sTemp; flag turns false as soon as one is found.
					arrayPoint1 = new List<Point>[list1.Count];
					if (list1.Count > 0)
					{
						for (int j = 0; j < list1.Count; ++j)
						{
							arrayPoint1[j] = new List<Point>();
							for (int k = 0; k < gridDimension; ++k)
							{
								if (k < startCol || k >= (startCol + blockLength))
								{
									if (currentData[k, list1[j].Y].Equals(string.Empty))
									{
										if (!(GetUsedValues(k, list1[j].Y).Contains(sTemp)))
										{
											arrayPoint1[j].Add(new Point(k, list1[j].Y));
											flag = false;
										}
									}
								}
							}
						}

					}
					// Keep only rows with exactly one such cell; flag ends true when no list1 cell
					// has exactly one. A row with open cells at columns 5 and 8 is cleared, and a
					// row with only column 7 is kept.
					if (!flag)
					{
						flag = true;
						for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
						{
							if (arrayPoint1[ijk].Count != 1)
							{
								arrayPoint1[ijk].Clear();
							}
							else flag = false;

						}
					}
					// flag is still true when no list1 cell has a single partner, including when
					// list1 is empty, and that leaves the column pass; otherwise list3 joins list2
					// if at least two column cells remain.
					if (flag)
					{
						if (list1.Count != 0)
						{
							if ((list2.Count + list3.Count) < 2)
							{
								list1.Clear();
								break;
							}
							else
							{
								for (int ij = 0; ij < list3.Count; ++ij)
								{
									list2.Add(list3[ij]);
								}
								list3.Clear();
							}
						}
						else break;
					}
					flag = true;
					// Same search for each list2 cell: empty cells in its row outside the block
					// column band that do not see sTemp.
					arrayPoint2 = new List<Point>[list2.Count];
					for (int k = 0; k < list2.Count; ++k)
					{
						arrayPoint2[k] = new List<Point>();
						for (int l = 0; l < gridDimension; ++l)
						{
							if (l < startCol || l >= (startCol + blockLength))
							{
								if (currentData[l, list2[k].Y].Equals(string.Empty))
								{
									if (!(GetUsedValues(l, list2[k].Y).Contains(sTemp)))
									{
										arrayPoint2[k].Add(new Point(l, list2[k].Y));
										flag = false;
									}
								}
							}
						}
					}
					if (!flag)
					{
						flag = true;
						for (int ijk = 0; ijk < arrayPoint2.Length; ++ijk)
						{
							if (arrayPoint2[ijk].Count != 1)
							{
								arrayPoint2[ijk].Clear();
							}
							else flag = false;

						}
					}
					// No list2 cell has a single partner, so this candidate yields nothing from
					// the column pass.
					if (flag)
					{
						for (int l = 0; l < arrayPoint1.Length; ++l)
						{
							arrayPoint1[l].Clear();
						}
						list2.Clear();
					}
					else
					{
						// Direct match: a single partner of a list1 cell and a single partner of a
						// list2 cell in the same column rule sTemp out for the target, and index
						// records which candidate it was.
						for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
						{
							if (arrayPoint1[ijk].Count != 1) continue;
							for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
							{
								if (arrayPoint2[xyz].Count != 1) continue;
								else if (arrayPoint1[ijk][0].X == arrayPoint2[xyz][0].X)
								{
									done[0] = true;
									break;
								}
							}
							if (done[0]) break;
						}
						if (done[0])
						{
							index = ii;
							list1.Clear();
							list2.Clear();
							for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk) arrayPoint1[ijk].Clear();
							for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz) arrayPoint2[xyz].Clear();
						}
						else
						{
							// Otherwise extend each single partner of a list1 cell along its
							// column: arrayPoint3 gets that column's empty cells outside the
							// partner's own block band that do not see sTemp.
							flag = true;
							arrayPoint3 = new List<Point>[arrayPoint1.Length];
							for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
							{
								arrayPoint3[ijk] = new List<Point>();
								if (arrayPoint1[ijk].Count == 1)
								{
									for (int xyz = 0; xyz < gridDimension; ++xyz)
									{
										// A partner in row 4 with blockLength 3 gives
										// startBlockRow 3, so rows 3 to 5 are skipped.
										int startBlockRow = blockLength * (arrayPoint1[ijk][0].Y / blockLength);
										if (xyz < startBlockRow || xyz >= (startBlockRow + blockLength))
										{
											if (currentData[arrayPoint1[ijk][0].X, xyz].Equals(string.Empty))
											{
												if (!(GetUsedValues(arrayPoint1[ijk][0].X, xyz).Contains(sTemp)))
												{
													arrayPoint3[ijk].Add(new Point(arrayPoint1[ijk][0].X, xyz));
													flag = false;
												}
											}
										}
									}
								}

							}
							// Point is a value type, so clearing arrayPoint1 leaves the copies
							// already stored in arrayPoint3 intact.
							for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
							{
								arrayPoint1[ijk].Clear();
							}
							if (flag)
							{
								for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz) arrayPoint2[xyz].Clear();
							}
							else
							{
								flag = true;
								// arrayPoint4 extends the single partners of list2 cells in the
								// same way.
								arrayPoint4 = new List<Point>[arrayPoint2.Length];
								for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
								{
									arrayPoint4[xyz] = new List<Point>();
									if (arrayPoint2[xyz].Count == 1)
									{
										for (int ijk = 0; ijk < gridDimension; ++ijk)
										{
											int startBlockRow = blockLength * (arrayPoint2[xyz][0].Y / blockLength);
											if (ijk < startBlockRow || ijk >= (startBlockRow + blockLength))
											{
												if (currentData[arrayPoint2[xyz][0].X, ijk].Equals(string.Empty))
												{
													if (!(GetUsedValues(arrayPoint2[xyz][0].X, ijk).Contains(sTemp)))
													{
														arrayPoint4[xyz].Add(new Point(arrayPoint2[xyz][0].X, ijk));
														flag = false;
													}
												}
											}
										}
									}
								}
								for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
								{
									arrayPoint2[xyz].Clear();
								}
								if (!flag)
								{
									// Look for an arrayPoint3 cell and an arrayPoint4 cell in the
									// same row but different columns; if every other empty cell of
									// that row sees sTemp, sTemp is ruled out for the target.
									for (int uvw = 0; uvw < arrayPoint3.Length; ++uvw)
									{
										for (int zyx = 0; zyx < arrayPoint3[uvw].Count; ++zyx)
										{
											for (int ijk = 0; ijk < arrayPoint4.Length; ++ijk)
											{
												for (int lmn = 0; lmn < arrayPoint4[ijk].Count; ++lmn)
												{
													if (arrayPoint4[ijk][lmn].X != arrayPoint3[uvw][zyx].X)
													{
														if (arrayPoint4[ijk][lmn].Y == arrayPoint3[uvw][zyx].Y)
														{
															flag = false;
															// flag becomes true when some other empty cell in
															// the row, apart from the two matched columns, could
															// still take sTemp, and that rejects the match.
															for (int nm = 0; nm < gridDimension; ++nm)
															{
																if (nm == arrayPoint3[uvw][zyx].X) continue;
																else if (nm != arrayPoint4[ijk][lmn].X)
																{
																	if (currentData[nm, arrayPoint3[uvw][zyx].Y].Equals(string.Empty))
																	{
																		if (!GetUsedValues(nm, arrayPoint3[uvw][zyx].Y).Contains(sTemp))
																		{
																			flag = true;
																			break;
																		}
																	}
																}

															}
															if (!flag)
															{
																done[0] = true;
																index = ii;
																break;
															}
														}
													}
												}
												if (done[0]) break;
											}
											if (done[0]) break;
										}
										if (done[0]) break;
									}
									// These lists are cleared whether or not a match was found,
									// before control leaves the do-block.
									for (int uvw = 0; uvw < arrayPoint3.Length; ++uvw)
									{
										arrayPoint3[uvw].Clear();
									}
									for (int ijk = 0; ijk < arrayPoint4.Length; ++ijk)
									{
										arrayPoint4[ijk].Clear();
									}

								}
							}
						}
					}
				} while (false);
				// A result from the column pass skips the row pass and the second candidate.
				if (done[0]) break;
				// Row pass: list1 is rebuilt from the same block cells, then the lists and arrays
				// mirror the column pass with rows and columns swapped; continue moves to the next
				// candidate where the column pass used break.
				list1 = new List<Point>();

				for (int fRow = startRow; fRow < (startRow + blockLength); ++fRow)
				{
					for (int fCol = startCol; fCol < (startCol + blockLength); ++fCol)
					{
						if (fCol == col || fRow == row) continue;
						if (currentData[fCol, fRow].Equals(string.Empty))
						{
							if (GetValueToUse(fCol, fRow).Contains(sTemp))
							{
								if (!list1.Contains(new Point(fCol, fRow))) list1.Add(new Point(fCol, fRow));
							}
						}
					}
				}
				list2 = new List<Point>();
				list3 = new List<Point>();
				for (int fCol = 0; fCol < gridDimension; ++fCol)
				{
					if (fCol < startCol || fCol >= (startCol + blockLength))
					{
						// As in the column pass, empty cells outside the block go into list2,
						// filled cells outside it into list3.
						if (!currentData[fCol, row].Equals(string.Empty))
						{
							if (!(GetUsedValues(fCol, row)).Contains(sTemp))
							{
								list3.Add(new Point(fCol, row));
							}
						}
						else if (!(GetUsedValues(fCol, row)).Contains(sTemp))
						{
							list2.Add(new Point(fCol, row));
						}
					}
					else
					{
						// In-block cells of the row, the target included, go into list3 whether or
						// not they are empty.
						if (!(GetUsedValues(fCol, row)).Contains(sTemp))
						{
							list3.Add(new Point(fCol, row));
						}
					}
				}
				if ((list2.Count + list3.Count) == 0)
				{
					list2.Clear();
					list3.Clear();
					continue;
				}
				if (list1.Count == 0)
				{
					if ((list2.Count + list3.Count) == 1)
					{
						list2.Clear();
						list3.Clear();
						continue;
					}
					else
					{
						for (int i = 0; i < list3.Count; ++i)
						{
							list2.Add(list3[i]);
						}
						list3.Clear();
						if (list2.Count < 2) continue;
					}
				}
				flag = true;
				// For each list1 cell, collect the empty cells in its column outside the block row
				// band that do not see sTemp.
				arrayPoint1 = new List<Point>[list1.Count];
				if (list1.Count > 0)
				{
					for (int j = 0; j < list1.Count; ++j)
					{
						arrayPoint1[j] = new List<Point>();
						for (int k = 0; k < gridDimension; ++k)
						{
							if (k < startRow || k >= (startRow + blockLength))
							{
								if (currentData[list1[j].X, k].Equals(string.Empty))
								{
									if (!(GetUsedValues(list1[j].X, k).Contains(sTemp)))
									{
										arrayPoint1[j].Add(new Point(list1[j].X, k));
										flag = false;
									}
								}
							}
						}
					}

				}
				if (!flag)
				{
					flag = true;
					for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
					{
						if (arrayPoint1[ijk].Count != 1)
						{
							arrayPoint1[ijk].Clear();
						}
						else flag = false;

					}
				}
				if (flag)
				{
					if (list1.Count != 0)
					{
						if ((list2.Count + list3.Count) < 2)
						{
							list1.Clear();
							continue;
						}
						else
						{
							for (int ij = 0; ij < list3.Count; ++ij)
							{
								list2.Add(list3[ij]);
							}
							list3.Clear();
						}
					}
					else continue;
				}
				flag = true;
				// Same search for each list2 cell along its column.
				arrayPoint2 = new List<Point>[list2.Count];
				for (int k = 0; k < list2.Count; ++k)
				{
					arrayPoint2[k] = new List<Point>();
					for (int l = 0; l < gridDimension; ++l)
					{
						if (l < startRow || l >= (startRow + blockLength))
						{
							if (currentData[list2[k].X, l].Equals(string.Empty))
							{
								if (!(GetUsedValues(list2[k].X, l).Contains(sTemp)))
								{
									arrayPoint2[k].Add(new Point(list2[k].X, l));
									flag = false;
								}
							}
						}
					}
				}
				if (!flag)
				{
					flag = true;
					for (int ijk = 0; ijk < arrayPoint2.Length; ++ijk)
					{
						if (arrayPoint2[ijk].Count != 1)
						{
							arrayPoint2[ijk].Clear();
						}
						else flag = false;

					}
				}
				if (flag)
				{
					for (int l = 0; l < arrayPoint1.Length; ++l)
					{
						arrayPoint1[l].Clear();
					}
					list2.Clear();
				}
				else
				{
					// A direct match here needs a list1 partner and a list2 partner in the same
					// row.
					for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
					{
						if (arrayPoint1[ijk].Count != 1) continue;
						for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
						{
							if (arrayPoint2[xyz].Count != 1) continue;
							else if (arrayPoint1[ijk][0].Y == arrayPoint2[xyz][0].Y)
							{
								done[0] = true;
								break;
							}
						}
						if (done[0]) break;
					}
					if (done[0])
					{
						index = ii;
						list1.Clear();
						list2.Clear();
						for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk) arrayPoint1[ijk].Clear();
						for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz) arrayPoint2[xyz].Clear();
						break;
					}
					else
					{
						flag = true;
						// Extend each single list1 partner along its row, skipping its own block
						// column band.
						arrayPoint3 = new List<Point>[arrayPoint1.Length];
						for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
						{
							arrayPoint3[ijk] = new List<Point>();
							if (arrayPoint1[ijk].Count == 1)
							{
								for (int xyz = 0; xyz < gridDimension; ++xyz)
								{
									// A partner in column 7 with blockLength 3 gives startBlockCol
									// 6, so columns 6 to 8 are skipped.
									int startBlockCol = blockLength * (arrayPoint1[ijk][0].X / blockLength);
									if (xyz < startBlockCol || xyz >= (startBlockCol + blockLength))
									{
										if (currentData[xyz, arrayPoint1[ijk][0].Y].Equals(string.Empty))
										{
											if (!(GetUsedValues(xyz, arrayPoint1[ijk][0].Y).Contains(sTemp)))
											{
												arrayPoint3[ijk].Add(new Point(xyz, arrayPoint1[ijk][0].Y));
												flag = false;
											}
										}
									}
								}
							}
						}
						for (int ijk = 0; ijk < arrayPoint1.Length; ++ijk)
						{
							arrayPoint1[ijk].Clear();
						}
						if (flag)
						{
							for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz) arrayPoint2[xyz].Clear();
						}
						else
						{
							flag = true;
							arrayPoint4 = new List<Point>[arrayPoint2.Length];
							for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
							{
								arrayPoint4[xyz] = new List<Point>();
								if (arrayPoint2[xyz].Count == 1)
								{
									for (int ijk = 0; ijk < gridDimension; ++ijk)
									{
										int startBlockCol = blockLength * (arrayPoint2[xyz][0].X / blockLength);
										if (ijk < startBlockCol || ijk >= (startBlockCol + blockLength))
										{
											if (currentData[ijk, arrayPoint2[xyz][0].Y].Equals(string.Empty))
											{
												if (!(GetUsedValues(ijk, arrayPoint2[xyz][0].Y).Contains(sTemp)))
												{
													arrayPoint4[xyz].Add(new Point(ijk, arrayPoint2[xyz][0].Y));
													flag = false;
												}
											}
										}
									}
								}
							}
							for (int xyz = 0; xyz < arrayPoint2.Length; ++xyz)
							{
								arrayPoint2[xyz].Clear();
							}
							if (!flag)
							{
								// Match an arrayPoint3 cell and an arrayPoint4 cell in the same
								// column but different rows, then require every other empty cell
								// of that column to see sTemp.
								for (int ijk = 0; ijk < arrayPoint3.Length; ++ijk)
								{
									for (int xyz = 0; xyz < arrayPoint3[ijk].Count; ++xyz)
									{
										for (int lmn = 0; lmn < arrayPoint4.Length; ++lmn)
										{
											for (int zyx = 0; zyx < arrayPoint4[lmn].Count; ++zyx)
											{
												if (arrayPoint4[lmn][zyx].X == arrayPoint3[ijk][xyz].X)
												{
													if (arrayPoint4[lmn][zyx].Y != arrayPoint3[ijk][xyz].Y)
													{
														flag = false;
														for (int nm = 0; nm < gridDimension; ++nm)
														{
															if (nm == arrayPoint3[ijk][xyz].Y) continue;
															else if (nm != arrayPoint4[lmn][zyx].Y)
															{
																if (currentData[arrayPoint3[ijk][xyz].X, nm].Equals(string.Empty))
																{
																	if (!GetUsedValues(arrayPoint3[ijk][xyz].X, nm).Contains(sTemp))
																	{
																		flag = true;
																		break;
																	}
																}
															}
														}
														if (!flag)
														{
															done[0] = true;
															index = ii;
															break;
														}
													}
												}
											}
											if (done[0]) break;
										}
										if (done[0]) break;
									}
									if (done[0]) break;
								}
								for (int ijk = 0; ijk < arrayPoint3.Length; ++ijk)
								{
									arrayPoint3[ijk].Clear();
								}
								for (int ijk = 0; ijk < arrayPoint4.Length; ++ijk)
								{
									arrayPoint4[ijk].Clear();
								}
								// Leaves the candidate loop once a match is found; otherwise the
								// second candidate is tried.
								if (done[0]) break;
							}
						}
					}
				}
			}
			// The ruled-out candidate is at index, so the placed value is list0[1 - index]: index
			// 0 gives list0[1].
			if (done[0])
			{
				sTemp = list0[1 - index];
				// When a solution is stored for the cell, the derived value is kept only if it
				// equals that solution; otherwise the result is empty.
				if (!solutionData[col, row].Equals(string.Empty))
				{
					sTemp = sTemp.Equals(solutionData[col, row]) ? sTemp : string.Empty;
				}
			}
			list0.Clear();
			return done[0] ? sTemp : string.Empty;
		}

		/// <summary>
		/// Returns the value a cell must take, or an empty string. A single candidate is returned
		/// directly. With several candidates and placeMode 3, it first looks for a candidate that
		/// no other cell of the block, row or column can take. Failing that, it looks for a value
		/// left only for this cell once a pair of values is locked into two other block cells.
		/// </summary>
		private string SpecificCellValue(int col, int row)
		{
			bool decided = false;
			string gValue = string.Empty;
			List<string> list0 = GetValueToUse(col, row);
			if (list0.Count == 1)
			{
				gValue = list0[0];
				decided = true;
			}
			else
			{
				if (placeMode == 3)
				{
					if (list0.Count > 1)
					{
						decided = true;
						int startRow, startCol;
						startRow = (blockLength * (row / blockLength));
						startCol = (blockLength * (col / blockLength));
						// Each candidate is tested against the block, then the row, then the
						// column. decided stays true when every other empty cell in that unit
						// already sees gValue, and the first candidate to pass any test wins. With
						// no other empty cell in the block, the block test passes at once.
						for (int i = 0; i < list0.Count; ++i)
						{
							gValue = list0[i];
							decided = true;
							for (int rr = startRow; rr < (startRow + blockLength); ++rr)
							{
								if (!decided) break;
								for (int cc = startCol; cc < (startCol + blockLength); ++cc)
								{
									if (cc == col && rr == row) continue;
									// Read-only cells are skipped in the block test; the row and
									// column tests check only currentData.
									if (isReadOnly[cc + rr * gridDimension]) continue;
									if (currentData[cc, rr].Equals(string.Empty))
									{
										if (!(GetUsedValues(cc, rr)).Contains(gValue))
										{
											decided = false;
											break;
										}
									}
								}
							}
							if (decided) break;
							else
							{
								decided = true;
								for (int cc = 0; cc < gridDimension; ++cc)
								{
									if (cc == col) continue;
									if (currentData[cc, row].Equals(string.Empty))
									{
										if (!(GetUsedValues(cc, row)).Contains(gValue))
										{
											decided = false;
											break;
										}
									}
								}
							}
							if (decided) break;
							else
							{
								decided = true;
								for (int rr = 0; rr < gridDimension; ++rr)
								{
									if (rr == row) continue;
									if (currentData[col, rr].Equals(string.Empty))
									{
										if (!(GetUsedValues(col, rr)).Contains(gValue))
										{
											decided = false;
											break;
										}
									}
								}
							}
							if (decided) break;
						}
						// lsNV[v - 1] lists the flat indices of the block's empty cells, the
						// target included, where value v is a candidate; int.Parse expects values
						// 1 to gridDimension.
						if (!decided)
						{
							bool unlocked = true;
							List<int>[] lsNV = new List<int>[gridDimension];
							for (int pxx = 0; pxx < lsNV.Length; ++pxx) lsNV[pxx] = new List<int>();
							for (int rr = startRow; rr < (startRow + blockLength); ++rr)
							{
								for (int cc = startCol; cc < (startCol + blockLength); ++cc)
								{
									if (currentData[cc, rr].Equals(string.Empty))
									{
										List<string> lsTmp = GetValueToUse(cc, rr);

										for (int zz = 0; zz < lsTmp.Count; ++zz)
										{
											lsNV[int.Parse(lsTmp[zz]) - 1].Add(cc + rr * gridDimension);
										}
										lsTmp.Clear();

									}
								}
							}
							List<int> lsNT = new List<int>(), lsS = new List<int>();

							// Look for two values with the same count of at least two cells, where
							// every cell of the first also holds the second. lsNT keeps those
							// cells and lsS the two values; since lsS holds two values, only
							// counts of exactly two lock the pair.
							for (int i = 0; i < lsNV.Length; ++i)
							{
								if (lsNV[i].Count >= 2)
								{
									for (int zz = (i + 1); zz < lsNV.Length; ++zz)
									{
										if (lsNV[zz].Count == lsNV[i].Count)
										{
											bool notShared = false;
											// Both lists restart for each zz, so after the break
											// they describe only the locked pair.
											lsNT.Clear();
											lsS.Clear();
											for (int pxx = 0; pxx < lsNV[i].Count; ++pxx)
											{
												if (!(lsNV[zz]).Contains(lsNV[i][pxx]))
												{
													notShared = true;
													break;
												}
												else
												{
													if (!lsNT.Contains(lsNV[i][pxx])) lsNT.Add(lsNV[i][pxx]);
												}
											}
											if (!notShared)
											{
												if (lsS.IndexOf(i + 1) == -1) lsS.Add(i + 1);
												if (lsS.IndexOf(zz + 1) == -1) lsS.Add(zz + 1);
												if (lsNV[i].Count == lsS.Count)
												{
													unlocked = false;
													break;
												}
											}
										}
									}
									if (!unlocked) break;
								}
							}
							// With a pair locked outside the target cell, a target candidate
							// outside the pair is decided when every block cell holding it is the
							// target or one of the pair's cells. If 4 and 9 appear only in cells 3
							// and 12, and 6 only in the target and cell 3, the target gets 6.
							if (!unlocked)
							{
								int sAll = col + row * gridDimension;
								if (!lsNT.Contains(sAll))
								{
									for (int xx = 0; xx < list0.Count; ++xx)
									{
										if (!lsS.Contains(int.Parse(list0[xx])))
										{
											unlocked = false;
											for (int zz = 0; zz < lsNV[int.Parse(list0[xx]) - 1].Count; ++zz)
											{
												if (lsNV[int.Parse(list0[xx]) - 1][zz] != sAll && !lsNT.Contains(lsNV[int.Parse(list0[xx]) - 1][zz]))
												{
													unlocked = true;
													break;
												}
											}
											if (!unlocked)
											{
												decided = true;
												gValue = list0[xx];
												break;
											}
										}
									}
								}
							}
							lsNT.Clear();
							lsS.Clear();
							for (int i = 0; i < lsNV.Length; ++i) lsNV[i].Clear();
						}
					}
				}
			}
			list0.Clear();
			return decided ? gValue : string.Empty;
		}

		/// <summary>
		/// True when the cell's candidates have the same count as list0 and contain each of its
		/// values, so for lists without repeats both hold the same set.
		/// </summary>
		private bool TwinCell(int col, int row, List<string> list0)
		{
			List<string> list1 = GetValueToUse(col, row);
			bool twin = false;
			if (list1.Count == list0.Count)
			{
				twin = true;
				for (int i = 0; i < list0.Count; ++i)
				{
					if (!list1.Contains(list0[i]))
					{
						twin = false;
						break;
					}
				}
			}
			return twin;
		}

		/// <summary>
		/// Returns the cell's candidates: 1 to gridDimension as strings, minus the values the cell
		/// sees. With more than one left, a candidate already seen by every other empty cell of the
		/// block, then of the row, then of the column, is returned alone as the only place for it
		/// in that unit.
		/// </summary>
		private List<string> GetValueToUse(int col, int row)
		{
			List<string> _list = new List<string>();
			List<string> usedVal = GetUsedValues(col, row);
			for (int x = 1; x <= gridDimension; ++x)
			{
				_list.Add(x.ToString());
			}
			for (int x = 0; x < usedVal.Count; ++x)
			{
				if (_list.Contains(usedVal[x]))
				{
					_list.Remove(usedVal[x]);
				}
			}
			usedVal.Clear();
			if (_list.Count > 1)
			{
				List<int>[] lsNV = new List<int>[_list.Count];
				List<string> lsValOK = new List<string>();
				int startRow, startCol;
				startRow = (blockLength * (row / blockLength)); startCol = (blockLength * (col / blockLength));
				for (int xx = 0; xx < lsNV.Length; ++xx) lsNV[xx] = new List<int>();
				// Each lsNV[xx] gets one entry per other empty block cell: 1 if that cell sees
				// candidate xx, 0 if it could take it.
				for (int rr = startRow; rr < (startRow + blockLength); ++rr)
				{
					for (int cc = startCol; cc < (startCol + blockLength); ++cc)
					{
						if (cc == col && rr == row) continue;
						if (currentData[cc, rr].Equals(string.Empty))
						{

							usedVal = GetUsedValues(cc, rr);
							for (int xx = 0; xx < _list.Count; ++xx)
							{
								if (usedVal.Contains(_list[xx]))
								{
									lsNV[xx].Add(1);
								}
								else lsNV[xx].Add(0);
							}
						}
					}
				}
				// A candidate with no 0 is blocked everywhere else in the unit. If no other cell
				// is empty, every candidate passes, and with more than one none is picked.
				// Candidates 3 and 7, with two empty neighbours both seeing 7 but one not seeing
				// 3, give lsValOK = [7].
				for (int xx = 0; xx < lsNV.Length; ++xx)
				{
					if (!(lsNV[xx]).Contains(0))
					{
						lsValOK.Add(_list[xx]);
					}
				}
				if (lsValOK.Count == 1)
				{
					return lsValOK;
				}
				lsValOK.Clear();
				// Fresh lists for the row test, with one entry per other empty cell of the row.
				for (int xx = 0; xx < lsNV.Length; ++xx) lsNV[xx] = new List<int>();
				for (int cc = 0; cc < gridDimension; ++cc)
				{
					if (cc == col) continue;
					if (currentData[cc, row].Equals(string.Empty))
					{
						usedVal = GetUsedValues(cc, row);
						for (int xx = 0; xx < _list.Count; ++xx)
						{
							if (usedVal.Contains(_list[xx]))
							{
								lsNV[xx].Add(1);
							}
							else lsNV[xx].Add(0);
						}
					}
				}
				for (int xx = 0; xx < lsNV.Length; ++xx)
				{
					if (!(lsNV[xx]).Contains(0))
					{
						lsValOK.Add(_list[xx]);
					}
				}
				if (lsValOK.Count == 1)
				{
					return lsValOK;
				}
				lsValOK.Clear();
				for (int xx = 0; xx < lsNV.Length; ++xx) lsNV[xx] = new List<int>();

				for (int rr = 0; rr < gridDimension; ++rr)
				{
					if (rr == row) continue;
					if (currentData[col, rr].Equals(string.Empty))
					{
						usedVal = GetUsedValues(col, rr);
						for (int xx = 0; xx < _list.Count; ++xx)
						{
							if (usedVal.Contains(_list[xx]))
							{
								lsNV[xx].Add(1);
							}
							else lsNV[xx].Add(0);
						}
					}
				}
				for (int xx = 0; xx < lsNV.Length; ++xx)
				{
					if (!(lsNV[xx]).Contains(0))
					{
						lsValOK.Add(_list[xx]);
					}
				}
				if (lsValOK.Count == 1)
				{
					return lsValOK;
				}
				lsValOK.Clear();
				for (int xx = 0; xx < lsNV.Length; ++xx) lsNV[xx] = new List<int>();
			}
			// No unit fixed a single value, so the full candidate list is returned.
			return _list;
		}

		/// <summary>
		/// Returns the distinct non-empty values in the cell's column, row and block, excluding the
		/// cell itself; order follows the scan.
		/// </summary>
		private List<string> GetUsedValues(int col, int row)
		{
			List<string> _list = new List<string>();
			int startRow, startCol;
			startRow = (blockLength * (row / blockLength));
			startCol = (blockLength * (col / blockLength));
			for (int x = 0; x < gridDimension; ++x)
			{
				if (x == row) continue;
				if (!currentData[col, x].Equals(string.Empty) && !_list.Contains(currentData[col, x]))
				{
					_list.Add(currentData[col, x]);
				}
			}
			for (int x = 0; x < gridDimension; ++x)
			{
				if (x == col) continue;
				if (!currentData[x, row].Equals(string.Empty) && !_list.Contains(currentData[x, row]))
				{
					_list.Add(currentData[x, row]);
				}
			}
			// The block scan skips the cell's whole row and column, which the first two loops
			// already covered.
			for (int r = startRow; r < (startRow + blockLength); ++r)
			{
				if (r != row)
				{
					for (int c = startCol; c < (startCol + blockLength); ++c)
					{
						if (c != col && !currentData[c, r].Equals(string.Empty) && !_list.Contains(currentData[c, r])) _list.Add(currentData[c, r]);
					}
				}
			}
			return _list;
		}
		/// <summary>
		/// Restores the default background on every cell and zeroes backColor at the same flat
		/// index col + row * gridDimension.
		/// </summary>
		private void ResetCellColor()
		{
			for (int rr = 0; rr < gridDimension; ++rr)
			{
				for (int cc = 0; cc < gridDimension; ++cc)
				{
					int a = cc + rr * gridDimension;
					textBox[a].BackColor = orgBackColor;
					backColor[a] = 0;
				}
			}
		}

		/// <summary>
		/// Draws the grid at po onto gr. Cell contents are drawn only when po is not PointF.Empty,
		/// while grid lines are always drawn. gr stays with the caller, which disposes it when it
		/// owns it (a print page's Graphics belongs to the print controller).
		/// </summary>
		public void DrawCanvas1(Graphics gr, PointF po)
		{
			// One pen is reused for all inner grid lines, with width and color switched per line,
			// and disposed at the end.
			Pen myPen = new Pen(SystemColors.WindowFrame, 1);


			// PointF.Empty is (0, 0), so drawing at the origin outputs the lines only.
			if (!po.Equals(PointF.Empty))
			{
				int ii;
				for (int r = 0; r < gridDimension; ++r)
				{
					for (int c = 0; c < gridDimension; ++c)
					{
						ii = c + r * gridDimension;
						SizeF sizeText = gr.MeasureString(currentData[c, r], textBox[ii].Font);
						// Only cells whose background differs from orgBackColor are filled, at
						// whole-pixel positions from the truncated cellSize.
						if (!textBox[ii].BackColor.Equals(orgBackColor))
						{
							using (SolidBrush brush = new SolidBrush(textBox[ii].BackColor))
								gr.FillRectangle(brush, (int)po.X + c * (int)cellSize, (int)po.Y + r * (int)cellSize, (int)(cellSize), (int)(cellSize));
						}
						// Text is centred from the measured string size plus fixed offsets:
						// cellSize 30 and text 10 wide give x = po.X + c * 30 + 11.
						using (SolidBrush brush = new SolidBrush(textBox[ii].ForeColor))
							gr.DrawString(textBox[ii].Text, textBox[ii].Font, brush,
								new PointF(po.X + c * (int)(cellSize) + ((int)(cellSize) - sizeText.Width) / 2 + 1, po.Y + r * (int)(cellSize) + ((int)(cellSize) - sizeText.Height) / 2 + 3));
					}

				}

			}
			// Inner horizontal lines: with blockLength 3, rows 3 and 6 get a 2-pixel WindowText
			// line and the rest a 1-pixel WindowFrame line; each line sits one pixel below the
			// cell edge.
			for (int r = 1; r < gridDimension; ++r)
			{
				if ((r % blockLength) == 0)
				{
					myPen.Width = 2;
					myPen.Color = SystemColors.WindowText;
				}
				else
				{
					myPen.Width = 1;
					myPen.Color = SystemColors.WindowFrame;
				}

				gr.DrawLine(myPen, po.X, po.Y + r * (int)(cellSize) + 1, po.X + (int)(gridDimension * cellSize), po.Y + r * (int)(cellSize) + 1);
			}
			for (int c = 1; c < gridDimension; ++c)
			{

				if ((c % blockLength) == 0)
				{
					myPen.Width = 2;
					myPen.Color = SystemColors.WindowText;
				}
				else
				{
					myPen.Width = 1;
					myPen.Color = SystemColors.WindowFrame;
				}

				gr.DrawLine(myPen, po.X + c * (int)(cellSize) + 1, po.Y, po.X + c * (int)(cellSize) + 1, po.Y + (int)(gridDimension * cellSize));
				// Along each thin vertical line, a 4x4 white square is painted at every crossing
				// with a thin horizontal line, leaving a small gap there; block lines are not
				// touched.
				if ((c % blockLength) != 0)
				{
					for (int r = 1; r < gridDimension; ++r)
					{
						if ((r % blockLength) != 0)
							gr.FillRectangle(Brushes.White, (int)po.X + (int)cellSize * c, (int)po.Y + r * (int)cellSize, 4, 4);
					}
				}
			}
			// The outer border is drawn last, over the ends of the inner lines, offset by one
			// pixel like them.
			using (Pen border = new Pen(SystemColors.WindowText, 2))
				gr.DrawRectangle(border, new Rectangle((int)po.X + 1, (int)po.Y + 1, (int)cellSize * gridDimension, (int)cellSize * gridDimension));
			myPen.Dispose();
		}
	}
}
