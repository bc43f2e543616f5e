/*
 * Handles board state, timing, control enabling, puzzle files and printing for the puzzle form,
 * with per-cell arrays indexed as column + row * gridDimension. ImportData reads a gzip-compressed
 * Shift_JIS text file with a header line and four "key:comma list" rows, resets the board through
 * ResetNumberTable, and fills the text boxes and the lock, color and solution arrays. It then
 * either starts a worker thread (PlaceNumberOnTable or GetWholeSolution) or enables play directly.
 * QuitProcess aborts that thread and rolls placeMode back from placeMode0. SaveData writes the
 * same four rows that ImportData reads, and the saveData flag links them: each prompts to save
 * while it is false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NumPlace
{
	// 配置モード
	enum place
	{
		/// <summary>
		/// A negative value means no board is set up yet; ButtonEnable tests placeMode &lt; 0 and
		/// SetToolStrip tests placeMode &lt; setnum against it.
		/// </summary>
		unknown = -1,
		setnum = 0,
		inspect = 1,
		options = 2,
		unspecnum = 3,
		ready = 4,
		soluanw = 5,
		fixednum = 6,
		pattern = 7
	}

	// 盤面初期化の種類
	enum reset
	{
		/// <summary>
		/// Passed as the flags argument of ResetNumberTable, which also accepts 1 in its unlocking
		/// branch although no member here names it.
		/// </summary>
		full = 0,
		keepfixed = 2,
		retain = 3
	}

	// マスの背景状態
	enum state
	{
		normal = 0,
		readOnly = 1
	}

	/// <summary>
	/// cvMode is -1 while ResetNumberTable runs and go afterwards; SelectTextBox updates the Hint
	/// button only when it equals go.
	/// </summary>
	enum change
	{
		go = 0
	}

	// ステータスラベル
	enum status
	{
		message = 1,
		time = 2
	}

	// 保存確認の結果
	enum result
	{
		no = 0,
		yes = 1,
		cancel = 2
	}

	enum tool
	{
		/// <summary>
		/// SetToolStrip's normal state loops over tool strip buttons 0 to 4 using this bound.
		/// </summary>
		boundary = 5
	}

	enum color
	{
		/// <summary>
		/// Color index given on load to any cell whose Colr field is empty.
		/// </summary>
		bk = 1
	}

	// データ行の種類
	enum dataid
	{
		/// <summary>
		/// Indexes the ID array in ImportData; boundary is the member count, 4, and sizes that
		/// array.
		/// </summary>
		dat1,
		dat2,
		clr,
		read,
		boundary
	}

	enum level
	{
		/// <summary>
		/// Stored in pLevel before ImportData starts the PlaceNumberOnTable thread.
		/// </summary>
		setnum = 2
	}

	enum spec
	{
		/// <summary>
		/// Stored in specMode before ImportData starts the PlaceNumberOnTable thread.
		/// </summary>
		place = 1
	}

	// 印刷の種類
	enum output
	{
		/// <summary>
		/// Selects between a preview dialog and a print dialog in OnPrint.
		/// </summary>
		prvw = 0,
		print = 1
	}

	public partial class Form1 : Form
	{

		// 盤面初期化
		private void ResetNumberTable(int flags)
		{
			// Clears every cell's text and solution arrays, then leaves the data marked saved,
			// clears lastFile and disables Undo/Redo; ImportData clears the undo list cvData
			// itself after calling this.
			cvMode = -1;
			currentData = new string[gridDimension, gridDimension];
			for (int j = 0; j < gridDimension; j++)
			{
				for (int k = 0; k < gridDimension; k++)
				{
					int index = k + j * gridDimension;
					// A color index of -1 marks a cell with no color until data is loaded.
					colorIndex[index] = -1;
					// With 3 (retain) the text of locked cells survives in both currentData and
					// the text box, and only unlocked cells are blanked; every other flag blanks
					// all cells.
					if (flags == 3)
					{
						currentData[k, j] = altData[k, j] =
							tempData[k, j] = solutionData[k, j] = string.Empty;
						if (!isReadOnly[index])
						{
							currentData[k, j] = textBox[index].Text = string.Empty;
						}
						else
						{
							currentData[k, j] = textBox[index].Text;
						}
					}
					else
					{
						textBox[index].Text = string.Empty;
						currentData[k, j] = altData[k, j] =
							tempData[k, j] = solutionData[k, j] = string.Empty;
					}
					// With 2 (keepfixed) locked cells get the read-only color again. With other
					// flags, unless quitProcess is set, every cell is unlocked and set to normal,
					// so resets made while stopping a thread keep the lock flags.
					if (flags == 2)
					{
						if (isReadOnly[index])
						{
							backColor[index] = (int)state.readOnly;
						}
					}
					else if (!quitProcess)
					{
						if (flags == 0 || flags == 1 || flags == 3)
						{
							isReadOnly[index] = false;
							backColor[index] = (int)state.normal;
						}
					}
					// The visible color always follows backColor, whichever branch ran above.
					textBox[index].BackColor = backColor[index] == (int)state.normal ?
						orgBackColor : ptrnBackColor;
				}
			}
			cvMode = (int)change.go;
			saveData = true;
			specMode = -1;
			iteraCount = specIndex = 0;
			inspectMode = allSolved = solveUnspec = specSolved = false;
			lastFile = string.Empty;
			toolStripButton[5].Enabled = false; // Undo
			toolStripButton[6].Enabled = false; // Redo
		}

		// 処理を中止
		public bool QuitProcess(bool exit)
		{
			// Aborts the worker thread started by ImportData if it is still running. With exit
			// true, the method returns false when the user cancels the save prompt or the save
			// fails, and true otherwise.
			if (currentThread != null && currentThread.IsAlive)
			{
				currentThread.Abort();
			}
			if (messageDlg.Visible)
			{
				// The message dialog is hidden only when not exiting; on exit it is disposed below
				// instead.
				if (!exit)
				{
					messageDlg.Visible = false;
				}
			}
			if (exit)
			{
				if (!saveData)
				{
					int rt = ConfirmSaveData();
					if (rt == (int)result.yes)
					{
						if (!ExportData())
						{
							return false;
						}
					}
					else if (rt == (int)result.cancel)
					{
						return false;
					}
				}
				// The timer and the dialog are disposed only once the exit goes ahead, so a
				// cancelled exit keeps them working.
				timer1.Dispose();
				messageDlg.Dispose();
			}
			else if (quitProcess)
			{
				// When stopping, the timer keeps running only if the previous mode was soluanw,
				// inspect or ready, and it is restarted if that mode was inspect or ready.
				if (timer1.Enabled)
				{
					if (placeMode0 != (int)place.soluanw && placeMode0 !=
						(int)place.inspect && placeMode0 != (int)place.ready)
					{
						TimerEnabled(false);
					}
				}
				else
				{
					if (placeMode0 == (int)place.inspect || placeMode0 == (int)place.ready)
					{
						TimerEnabled(true);
					}
				}
				// Modes that were building a board are rolled back: setnum clears everything,
				// unspecnum returns to fixednum with the locked cells kept, and pattern returns to
				// ready with the locked cells' text kept.
				if (placeMode == (int)place.setnum || placeMode == (int)place.unspecnum
					|| placeMode == (int)place.pattern)
				{
					if (placeMode == (int)place.setnum)
					{
						ResetNumberTable((int)reset.full);
						placeMode = (int)place.unknown;
					}
					else if (placeMode == (int)place.unspecnum)
					{
						// Lock flags are rebuilt from the shown colors so the keepfixed reset,
						// which only recolors locked cells, matches the board; quitProcess is
						// still true here, so the reset does not unlock them again.
						for (int j = 0; j < isReadOnly.Length; j++)
						{
							if (backColor[j] == (int)state.normal)
							{
								isReadOnly[j] = false;
							}
							else
							{
								isReadOnly[j] = true;
							}
						}
						ResetNumberTable((int)reset.keepfixed);
						placeMode = (int)place.fixednum;
					}
					else if (placeMode == (int)place.pattern)
					{
						ResetNumberTable((int)reset.retain);
						placeMode = placeMode0 = (int)place.ready;
					}
				}
				else
				{
					// Other modes keep the board as shown: the text boxes are copied into
					// currentData and placeMode returns to ready or to the previous mode.
					for (int j = 0; j < gridDimension; j++)
					{
						for (int k = 0; k < gridDimension; k++)
						{
							currentData[k, j] = textBox[k + j * gridDimension].Text;
						}
					}
					if (placeMode == (int)place.options && iteraCount > 0)
					{
						specMode = -1;
					}
					if (placeMode0 == (int)place.setnum || placeMode0 == (int)place.soluanw)
					{
						placeMode = (int)place.ready;
					}
					else
					{
						placeMode = placeMode0;
					}
				}
				this.Cursor = Cursors.Default;
				// Clearing quitProcess here ends the stop handling, so the next stop request
				// starts fresh.
				solveAnyway = unspecMode = inspectMode = quitProcess = false;
				cvMode = (int)change.go;
				if (sw != null && sw.IsRunning)
				{
					sw.Stop();
				}
				ButtonEnable(true);
				SetToolStrip(true);
				SetStatusLabel((int)status.message, "スレッドを中止しました。");
				SetStatusLabel((int)status.time, "");
			}
			return true;
		}

		private void ShowMsgBox(string str)
		{
			MessageBox.Show(str);
		}

		private void SelectTextBox(int index, bool select)
		{
			// A negative index, meaning no cell, is ignored.
			if (index < 0)
			{
				return;
			}
			if (select)
			{
				// Highlighting happens only in inspect and pattern modes. In inspect mode the Hint
				// button is enabled only for an empty unlocked cell.
				if (placeMode == (int)place.inspect || placeMode == (int)place.pattern)
				{
					textBox[index].BackColor = highlightColor;
					if (placeMode == (int)place.inspect && cvMode == (int)change.go)
					{
						SetStatusLabel((int)status.message, "");
						if (!isReadOnly[index])
						{
							if (textBox[index].Text.Equals(string.Empty))
							{
								toolStripButton[8].Enabled = true;
							}
							else
							{
								toolStripButton[8].Enabled = false;
							}
						}
						else
						{
							toolStripButton[8].Enabled = false;
						}
					}
				}
				// currentIndex and focus move to the cell in every mode, even when no highlight is
				// drawn.
				currentIndex = index;
				textBox[index].Focus();
			}
			else
			{
				// Deselecting restores the normal color only in modes where selection may have
				// highlighted the cell.
				if (placeMode == (int)place.inspect || placeMode == (int)place.ready ||
					placeMode == (int)place.pattern)
				{
					textBox[index].BackColor = orgBackColor;
				}
			}
		}

		// タイマー
		private void timer1_Tick(object sender, EventArgs e)
		{
			// Each tick adds one to timeCount, which is shown as seconds, and the label omits zero
			// hours and minutes without padding; 3725 gives {5, 2, 1} and the text "1:2:5".
			timeCount++;
			int[] hms = new int[]
			{
				timeCount % 60,
				timeCount / 60 % 60,
				timeCount / 60 / 60
			};
			string str = string.Empty;
			for (int j = 2; j >= 0; j--)
			{
				if (j == 0)
				{
					str += hms[j].ToString();
				}
				else
				{
					str += hms[j] == 0 ? string.Empty : hms[j].ToString() + ":";
				}
			}
			SetStatusLabel((int)status.time, str);
		}

		private void TimerEnabled(bool enable)
		{
			// Enabling is skipped when the timer already runs; disabling is unconditional.
			if (enable)
			{
				if (!timer1.Enabled)
				{
					timer1.Enabled = true;
				}
			}
			else
			{
				timer1.Enabled = false;
			}
		}

		private void UnLockButton()
		{
			// Restores the cursor and controls after a worker finishes or a load is refused.
			this.Cursor = Cursors.Default;
			ButtonEnable(true);
			SetToolStrip(true);
		}

		// ボタン使用可かどうか
		private void ButtonEnable(bool enable)
		{
			// With enable false every button is disabled. With placeMode < 0 only the first three
			// buttons are enabled and the tool strip is left as it is.
			if (enable)
			{
				// 盤面が未設定の場合
				if (placeMode < 0)
				{
					for (int j = 0; j < button.Length; j++)
					{
						if (j < 3)
						{
							button[j].Enabled = true;
						}
						else
						{
							button[j].Enabled = false;
						}
					}
					return;
				}

				// 空欄数
				int space = 0;

				// When the scan ends with no empty cell, paired is true if at least one cell is
				// both locked and shown read-only; any empty cell resets it to false for the rest
				// of the scan.
				bool paired = false;

				// 空欄数をカウントする
				for (int j = 0; j < gridDimension; j++)
				{
					for (int k = 0; k < gridDimension; k++)
					{
						int index = k + j * gridDimension;
						if (textBox[index].Text.Equals(string.Empty))
						{
							space++;
						}
						if (space == 0)
						{
							if (isReadOnly[index] && backColor[index] == (int)state.readOnly)
							{
								paired = true;
							}
						}
						else
						{
							paired = false;
						}
					}
				}

				// 空欄がない場合、重複した数字を使用した状態かどうか
				if (space == 0)
				{
					// On a full board, any cell whose text is contained in GetUsedValues for that
					// cell sets space to 1, so the board counts as unfinished and the loops stop
					// at the first match.
					for (int j = 0; j < gridDimension; j++)
					{
						for (int k = 0; k < gridDimension; k++)
						{
							int index = k + j * gridDimension;
							if (GetUsedValues(k, j).Contains(textBox[index].Text))
							{
								space++;
								break;
							}
						}
						if (space > 0)
						{
							break;
						}
					}
				}

				// タイマーを止める
				if (placeMode == (int)place.inspect || placeMode == (int)place.options || placeMode
					== (int)place.soluanw)
				{
					// In inspect, options and soluanw modes a finished board shows the elapsed
					// time and stops the timer; otherwise the timer restarts unless allSolved is
					// set.
					if (space == 0)
					{
						if (timer1.Enabled)
						{
							ShowTimeCount();
							TimerEnabled(false);
						}
					}
					else if (!allSolved && !timer1.Enabled)
					{
						TimerEnabled(true);
					}
				}

				// Buttons 0 to 2 are always enabled. Button 3 needs 0 < space <= emptyCell. Button
				// 4 is off on a full paired board or when space > emptyCell or emptyCell is 0.
				// Button 5 needs at least one open cell filled. With emptyCell 40 and space 12,
				// buttons 3, 4 and 5 are all enabled.
				for (int j = 0; j < button.Length; j++)
				{
					if (j < 3)
					{
						button[j].Enabled = true;
					}
					else if (j == 3)
					{
						if (space == 0 || emptyCell == 0 || space > emptyCell)
						{
							button[j].Enabled = false;
						}
						else
						{
							button[j].Enabled = true;
						}
					}
					else if (j == 4)
					{
						if (paired && space == 0 || (space > emptyCell ||
							emptyCell == 0))
						{
							button[j].Enabled = false;
						}
						else
						{
							button[j].Enabled = true;
						}
					}
					else if (j == 5)
					{
						if (space < emptyCell)
						{
							button[j].Enabled = true;
						}
						else
						{
							button[j].Enabled = false;
						}
					}
					else
					{
						button[j].Enabled = true;
					}
				}
				// With nothing left to fill, the Next and Hint buttons are disabled, and Redo is
				// disabled too when cvCount is at the last undo entry.
				if (space == 0 || emptyCell == 0 || space > emptyCell)
				{
					toolStripButton[7].Enabled = false; // Next solvable cell
					toolStripButton[8].Enabled = false; // Hint
					if (cvCount >= cvData.Count - 1)
					{
						toolStripButton[6].Enabled = false; // Redo
					}
				}
				else
				{
					toolStripButton[7].Enabled = true;
				}
			}
			else
			{
				for (int j = 0; j < button.Length; j++)
				{
					button[j].Enabled = false;
				}
			}
		}

		private void EnableButton(int index, bool enable)
		{
			button[index].Enabled = enable;
		}

		private void SetToolStrip(bool normal)
		{
			if (normal)
			{
				// 通常時
				for (int j = 0; j < (int)tool.boundary; j++)
				{
					// Button 1 (Save) is skipped here and decided below from placeMode and
					// saveData.
					if (j != 1)
					{
						toolStripButton[j].Enabled = true;
					}
				}
				if (placeMode < (int)place.setnum || saveData)
				{
					toolStripButton[1].Enabled = false; // Save
				}
				else
				{
					toolStripButton[1].Enabled = true;
				}
				if (cvData.Count > 0 && cvCount >= 0)
				{
					toolStripButton[5].Enabled = true; // Undo
				}
				else
				{
					toolStripButton[5].Enabled = false; // Undo
				}
				// Redo needs at least one entry after cvCount; with three entries, cvCount 1
				// enables it and cvCount 2 does not.
				if (cvData.Count > 0 && cvCount <= cvData.Count - 2)
				{
					toolStripButton[6].Enabled = true; // Redo
				}
				else
				{
					toolStripButton[6].Enabled = false; // Redo
				}
				if (placeMode == (int)place.inspect || placeMode == (int)place.ready ||
					placeMode == (int)place.soluanw)
				{
					// currentIndex must be a valid cell index here. An empty unlocked cell enables
					// Hint only when it is highlighted; an empty cell without the highlight leaves
					// Hint unchanged.
					if (!isReadOnly[currentIndex])
					{
						if (textBox[currentIndex].Text.Equals(string.Empty))
						{
							if (textBox[currentIndex].BackColor.Equals(highlightColor))
							{
								toolStripButton[8].Enabled = true; // Hint
							}
						}
						else
						{
							toolStripButton[8].Enabled = false; // Hint
						}
					}
				}
				toolStripButton[9].Enabled = false; // Stop
				toolStripComboBox1.Enabled = true;
			}
			else
			{
				// Busy state: only buttons from index 9 up, including the Stop button, stay
				// enabled, so a running task can still be stopped.
				for (int j = 0; j < toolStripButton.Length; j++)
				{
					if (j < 9)
					{
						toolStripButton[j].Enabled = false;
					}
					else
					{
						toolStripButton[j].Enabled = true;
					}
				}
				toolStripComboBox1.Enabled = false;
			}
		}

		private void ShowTimeCount()
		{
			// Unlike the tick display, every part is padded to two digits; 3725 gives "01:02:05".
			int[] hms = new int[]
			{
				timeCount % 60,
				timeCount / 60 % 60,
				timeCount / 60 / 60
			};
			string[] times = new string[4];
			for (int i = 0; i < hms.Length; i++)
			{
				times[i] = hms[i] < 10 ? "0" + hms[i].ToString() : hms[i].ToString();
			}
			times[3] = string.Format("{0}:{1}:{2}", times[2], times[1], times[0]);
			SetStatusLabel((int)status.time, string.Format("所要時間: {0}", times[3]));
		}

		private void SetStatusLabel(int flags, string str)
		{
			// Any exception while setting the label text is caught and ignored, and flags other
			// than message and time do nothing.
			try
			{
				if (flags == (int)status.message)
				{
					toolStripStatusLabel1.Text = str;
				}
				else if (flags == (int)status.time)
				{
					toolStripStatusLabel2.Text = str;
				}
			}
			catch (Exception)
			{
			}
		}

		private int ConfirmSaveData()
		{
			DialogResult dr = MessageBox.Show("データを保存しますか？", string.Empty,
				MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (dr == DialogResult.No)
			{
				return (int)result.no;
			}
			if (dr == DialogResult.Yes)
			{
				return (int)result.yes;
			}
			// Closing the prompt without choosing Yes or No also counts as cancel.
			return (int)result.cancel;
		}

		// 問題数字を盤面に設置
		private void ImportData()
		{
			// データ保存するかどうかの判断結果
			if (!saveData)
			{
				// Unsaved changes are offered for saving first; a cancel or a failed save abandons
				// the load.
				int rt = ConfirmSaveData();
				if (rt == (int)result.yes)
				{
					if (!ExportData())
					{
						return;
					}
				}
				else if (rt == (int)result.cancel)
				{
					return;
				}
			}
			OpenFileDialog ofdlg = new OpenFileDialog();
			ofdlg.Title = "データ読込";
			ofdlg.FileName = string.Empty;
			ofdlg.Filter = "dat ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*";
			ofdlg.InitialDirectory = currentPath;
			string file;
			if (ofdlg.ShowDialog() == DialogResult.OK)
			{
				file = ofdlg.FileName;
			}
			else
			{
				file = string.Empty;
			}
			//ファイルが選択されているか
			{
				if (file.Equals(string.Empty))
				{
					return;
				}
			}
			// currentPath changes as soon as a file is chosen, even if reading it fails later.
			currentPath = Path.GetDirectoryName(file);
			List<string> datafields = new List<string>();

			// A file that cannot be read, or that is not gzip data, is refused like a wrong header.
			byte[] OriginalData;
			try
			{
				// ファイルを読み込む
				FileStream fstrm = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
				byte[] binData = new byte[fstrm.Length];
				// The whole file is read with one Read call; a short read is reported and the load
				// stops.
				int readed = fstrm.Read(binData, 0, binData.Length);

				// 読み込み失敗したら終了
				fstrm.Close();
				if (readed != binData.Length)
				{
					SetStatusLabel((int)status.message, "読み込みに失敗しました。");
					return;
				}
				// The timer and status text are cleared only after the file has been read.
				TimerEnabled(false);
				SetStatusLabel((int)status.message, string.Empty);
				SetStatusLabel((int)status.time, string.Empty);

				// 解凍する
				List<int> itemList = new List<int>();
				MemoryStream msDec = new MemoryStream(binData);
				GZipStream gzipDec = new GZipStream(msDec, CompressionMode.Decompress);
				// Decompressed bytes are collected one at a time until ReadByte returns -1, then
				// copied into an array.
				int b = gzipDec.ReadByte();
				if (b >= 0)
				{
					itemList.Add(b);
				}
				while (true)
				{
					b = gzipDec.ReadByte();
					if (b < 0)
					{
						break;
					}
					itemList.Add(b);
				}
				OriginalData = new byte[itemList.Count];
				for (int i = 0; i < itemList.Count; i++)
				{
					OriginalData.SetValue((byte)itemList[i], i);
				}
				gzipDec.Close();
				msDec.Close();
			}
			catch (Exception)
			{
				MessageBox.Show("データを読み込めません。", "エラー", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}

			//テキスト取得
			string text = Encoding.GetEncoding("Shift_JIS").GetString(OriginalData);
			// The first line must contain the header text; otherwise nothing on the board changes
			// and an error is shown.
			string[] fields = text.Split('\n');
			string data = fields[0]; // ヘッダ文字列

			if (data.Contains("#KazuOki Data#"))
			{
				for (int i = 1; i < fields.Length; i++)
				{
					datafields.Add(fields[i]);
				}
			}
			else
			{
				MessageBox.Show("データを読み込めません。", "エラー", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}
			// The board is reset only after the header passes, so a refused file leaves the
			// current puzzle intact.
			colorMode = (int)color.bk;
			pLevel = 0;
			ResetNumberTable((int)reset.full);
			lastFile = file;

			// ファイルから行データを取得
			int num;
			List<string> datastr = new List<string>();
			List<string[]> datalist = new List<string[]>();
			// Each line is split at its first ':' into a key and a comma list; parsing stops at
			// the first line without ':', such as the empty piece after the final newline.
			for (int i = 0; i < datafields.Count; i++)
			{
				num = datafields[i].IndexOf(':');
				if (num == -1)
				{
					break;
				}
				datastr.Add(datafields[i].Substring(0, num));
				text = datafields[i].Substring(num + 1);
				char[] delimiterchar = { ',' };
				fields = text.Split(delimiterchar);
				datalist.Add(fields);
			}
			// ID holds each key's row position, so the rows may come in any order; each row needs
			// gridDimension * gridDimension fields, 81 on a 9 by 9 board.
			int[] ID = new int[(int)dataid.boundary];
			ID[(int)dataid.dat1] = datastr.IndexOf("Dat1");
			ID[(int)dataid.dat2] = datastr.IndexOf("Dat2");
			ID[(int)dataid.clr] = datastr.IndexOf("Colr");
			ID[(int)dataid.read] = datastr.IndexOf("Read");
			bool duplicate = false;
			int d = 0;
			for (int y = 0; y < gridDimension; y++)
			{
				for (int x = 0; x < gridDimension; x++)
				{
					num = x + y * gridDimension;
					// An empty color field falls back to colorMode; any other value must parse as
					// an integer or an exception is thrown.
					colorIndex[num] = datalist[ID[(int)dataid.clr]][num].Equals(string.Empty) ?
						colorMode : int.Parse(datalist[ID[(int)dataid.clr]][num]);
					isReadOnly[num] = datalist[ID[(int)dataid.read]][num].Equals("1");
					// currentIndex ends at the last cell with a non-empty Dat1 field.
					if (!datalist[ID[(int)dataid.dat1]][num].Equals(string.Empty))
					{
						currentIndex = num;
					}
					textBox[num].Text = datalist[ID[(int)dataid.dat1]][num].Trim();
					solutionData[x, y] = datalist[ID[(int)dataid.dat2]][num].Trim();
					tempData[x, y] = string.Empty;
					// A locked cell whose value is in GetUsedValues marks the file as duplicate.
					// From then on cells are no longer colored, and the second pass undoes the
					// read-only coloring.
					if (isReadOnly[num] && GetUsedValues(x, y).Contains(
						datalist[ID[(int)dataid.dat1]][num].Trim()))
					{
						duplicate = true;
					}
					// d counts the cells that have solution data; fewer than every cell means the
					// solution is incomplete.
					if (!datalist[ID[(int)dataid.dat2]][num].Equals(string.Empty))
					{
						d++;
					}
					if (!duplicate)
					{
						if (isReadOnly[num])
						{
							backColor[num] = (int)state.readOnly;
							textBox[num].BackColor = ptrnBackColor;
						}
						else
						{
							backColor[num] = (int)state.normal;
							textBox[num].BackColor = orgBackColor;
						}
					}
				}
			}
			datalist.Clear();
			datafields.Clear();
			// A loaded puzzle starts in ready mode, with an empty undo list and the data counted
			// as saved.
			placeMode = placeMode0 = (int)place.ready;
			solveUnspec = false;
			cvData.Clear();
			cvCount = undoCount = redoCount = 0;
			toolStripComboBox1.SelectedIndex = -1;
			ofdlg.Dispose();
			saveData = true;
			timeCount = 0;
			emptyCell = 0;

			// 空欄個数
			int nullCount = 0;

			// 選択マス
			bool select = false;
			List<Point> pair = new List<Point>();

			//
			// １マスずつ処理を進める
			//
			for (int y = 0; y < gridDimension; y++)
			{
				for (int x = 0; x < gridDimension; x++)
				{
					// The second pass records locked positions for the placement thread. It counts
					// empty unlocked cells in nullCount and all unlocked cells in emptyCell, and
					// it picks the first empty cell as currentIndex.
					num = x + y * gridDimension;
					if (isReadOnly[num])
					{
						// 固定マスの位置を記録
						pair.Add(new Point(x, y));
					}
					else
					{
						// 盤面上の数字
						if (textBox[num].Text.Equals(string.Empty))
						{
							currentData[x, y] = string.Empty;
							nullCount++;
						}
						emptyCell++;
						if (duplicate)
						{
							solutionData[x, y] = tempData[x, y] = string.Empty;
						}
					}
					if (duplicate && backColor[num] == (int)state.readOnly)
					{
						textBox[num].BackColor = orgBackColor;
						backColor[num] = (int)state.normal;
					}
					if (!select && textBox[num].Text.Equals(string.Empty))
					{
						currentIndex = num;
						select = true;
					}
				}
			}
			if (duplicate)
			{
				// Setting emptyCell to 0 makes ButtonEnable disable buttons 3 and 4 after the
				// duplicate message.
				emptyCell = 0;
				UnLockButton();
				SetStatusLabel((int)status.message, "重複したヒント数字があります。");
				pair.Clear();
				return;
			}
			SetComboboxIndex();

			// More than 64 empty unlocked cells starts PlaceNumberOnTable on a worker thread with
			// the locked positions, the controls locked and the timer running from 0.
			if (nullCount > 64)
			{
				// 空欄が多い場合
				pLevel = (int)level.setnum;
				specMode = (int)spec.place;
				ButtonEnable(false);
				SetToolStrip(false);
				timeCount = 0;
				TimerEnabled(true);
				this.Cursor = Cursors.AppStarting;
				currentThread = new Thread(PlaceNumberOnTable);
				currentThread.Start(pair);
			}
			else if (d != gridDimension * gridDimension)
			{
				// 解答データが揃っていない
				pair.Clear();
				placeMode = (int)place.options;
				// Array.Copy copies the whole two-dimensional array in row order, so tempData
				// starts as the loaded board before GetWholeSolution runs.
				Array.Copy(currentData, tempData, gridDimension *
					gridDimension);
				ButtonEnable(false);
				SetToolStrip(false);
				TimerEnabled(false);
				this.Cursor = Cursors.AppStarting;
				currentThread = new Thread(GetWholeSolution);
				currentThread.Start();
			}
			else
			{
				// 解答データが揃っている
				pair.Clear();
				// With a full solution no thread runs: currentIndex steps back one cell, with 0
				// wrapping to the last cell, and the timer starts only if some cell is empty.
				currentIndex = (currentIndex > 0) ? currentIndex - 1 : gridDimension *
					gridDimension - 1;
				solveUnspec = true;
				ButtonEnable(true);
				SetToolStrip(true);
				if (select)
				{
					TimerEnabled(true);
				}
				SelectTextBox(currentIndex, true);
			}
		}

		// データを保存する
		private bool ExportData()
		{
			// Returns true only when SaveData succeeds; a cancelled dialog returns false.
			bool rt = false;
			SaveFileDialog sfdlg = new SaveFileDialog();
			sfdlg.CreatePrompt = true;
			sfdlg.OverwritePrompt = true;
			sfdlg.Title = "データ保存";
			sfdlg.Filter = "dat ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*";
			sfdlg.AddExtension = true;
			sfdlg.FileName = Path.GetFileName(lastFile);
			// The folder is created first so it exists when used as the dialog's starting
			// directory.
			Directory.CreateDirectory(currentPath);
			sfdlg.InitialDirectory = currentPath;
			string file;
			if (sfdlg.ShowDialog() == DialogResult.OK)
			{
				file = sfdlg.FileName;
			}
			else
			{
				file = string.Empty;
			}
			//ファイルが選択されているか
			if (!file.Equals(string.Empty))
			{
				currentPath = Path.GetDirectoryName(file);
				rt = SaveData(file);
			}
			sfdlg.Dispose();
			return rt;
		}

		private bool SaveData(string file)
		{
			// Builds a header line and four rows with one field per cell in row order, and removes
			// each trailing comma, so a 9 by 9 board gives 81 fields and 80 commas per row, the
			// layout ImportData parses. A color is written only for non-empty cells, and Read
			// holds "1" or nothing.
			bool rt = false;
			try
			{
				FileStream fs = new FileStream(file, FileMode.Create);
				GZipStream gzip = new GZipStream(fs, CompressionMode.Compress);
				string line1 = "Dat1:";
				string line2 = "Dat2:";
				string line3 = "Colr:";
				string line4 = "Read:";
				int num;
				string label;
				string temp;
				byte[] orgData;
				for (int y = 0; y < gridDimension; y++)
				{
					for (int x = 0; x < gridDimension; x++)
					{
						num = x + y * gridDimension;
						line1 += textBox[num].Text + ",";
						line2 += solutionData[x, y] + ",";
						label = textBox[num].Text.Equals(string.Empty) ? string.Empty :
							colorIndex[num].ToString();
						line3 += label + ",";
						label = isReadOnly[num] ? "1" : string.Empty;
						line4 += label + ",";
					}
				}
				line1 = line1.Substring(0, line1.Length - 1);
				line1 += "\n";
				line2 = line2.Substring(0, line2.Length - 1);
				line2 += "\n";
				line3 = line3.Substring(0, line3.Length - 1);
				line3 += "\n";
				line4 = line4.Substring(0, line4.Length - 1);
				line4 += "\n";
				temp = "#KazuOki Data#\n" + line1 + line2 + line3 + line4;
				orgData = Encoding.GetEncoding("Shift_JIS").GetBytes(temp);
				try
				{
					gzip.Write(orgData, 0, orgData.Length);
					// Closing writes the compressed data out, so a full disk shows up here.
					gzip.Close();
					lastFile = file;
					// The data counts as saved only once it is written.
					rt = saveData = true;
					if (toolStripButton[1].Enabled)
					{
						toolStripButton[1].Enabled = false; // Save
					}
				}
				catch (Exception)
				{
					MessageBox.Show("書き込みに失敗しました。", "エラー",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					gzip.Close();
					fs.Close();
				}
			}
			catch (Exception)
			{
				MessageBox.Show("書き込みに失敗しました。", "エラー",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return rt;
		}

		private void OnSetPage()
		{
			// The dialog receives each stored margin times 0.254, rounded, then times ten; a
			// stored 100 gives 25.4, then 25, then 250. On OK the dialog's values are stored
			// unchanged.
			PageSetupDialog dlg = new PageSetupDialog();
			dlg.AllowMargins = true;
			dlg.AllowOrientation = true;
			dlg.AllowPaper = true;
			dlg.ShowNetwork = false;
			dlg.PageSettings = new PageSettings();
			dlg.PageSettings.PaperSize = paperSize;
			dlg.PageSettings.Landscape = landScape;
			dlg.PageSettings.Margins.Left = (int)Math.Round(leftMargin * 0.254) * 10;
			dlg.PageSettings.Margins.Right = (int)Math.Round(rightMargin * 0.254) * 10;
			dlg.PageSettings.Margins.Top = (int)Math.Round(topMargin * 0.254) * 10;
			dlg.PageSettings.Margins.Bottom = (int)Math.Round(bottomMargin * 0.254) * 10;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				leftMargin = dlg.PageSettings.Margins.Left;
				rightMargin = dlg.PageSettings.Margins.Right;
				topMargin = dlg.PageSettings.Margins.Top;
				bottomMargin = dlg.PageSettings.Margins.Bottom;
				paperSize = dlg.PageSettings.PaperSize;
				paperKind = paperSize.Kind;
				landScape = dlg.PageSettings.Landscape;
			}
		}

		private void OnPrint(int flags)
		{
			// Preview opens a dialog sized to the form; print opens a print dialog and prints only
			// on OK.
			if (flags == (int)output.prvw)
			{
				previewDlg = new PrintPreviewDialog();
				previewDlg.ClientSize = new Size((int)formWidth, (int)formHeight);
			}
			else if (flags == (int)output.print)
			{
				printDlg = new PrintDialog();
			}
			PrintDocument doc = new PrintDocument();
			// Stored margins are divided by 2.54 and truncated, so 250 gives 98.
			doc.DefaultPageSettings.Margins.Left = (int)(leftMargin / 2.54);
			doc.DefaultPageSettings.Margins.Right = (int)(rightMargin / 2.54);
			doc.DefaultPageSettings.Margins.Top = (int)(topMargin / 2.54);
			doc.DefaultPageSettings.Margins.Bottom = (int)(bottomMargin / 2.54);
			doc.DefaultPageSettings.PaperSize = paperSize;
			doc.DefaultPageSettings.Landscape = landScape;
			linecount = printPage = 0;
			// PrintCanvas draws each page; linecount and printPage are cleared before output
			// starts.
			doc.PrintPage += new PrintPageEventHandler(PrintCanvas);
			if (flags == (int)output.prvw)
				{
				previewDlg.Document = doc;
				previewDlg.ShowDialog();
			}
			else if (flags == (int)output.print)
			{
				printDlg.Document = doc;
				printDlg.AllowSomePages = true;
				printDlg.UseEXDialog = true;
			if (printDlg.ShowDialog() == DialogResult.OK)
				{
					doc.Print();
				}
			}
		}

		private void PrintCanvas(object sender, PrintPageEventArgs e)
		{
			// カンバスに出力
			PointF offset = new PointF(leftMargin, topMargin);
			// Mono の印刷 (プレビュー以外) では文字の位置がポイント単位になるので、線もポイント単位にして 1/100 インチに縮める
			if (!((PrintDocument)sender).PrintController.IsPreview)
			{
				e.Graphics.PageUnit = GraphicsUnit.Point;
				// A point is 1/72 inch, so scaling by 0.72 makes 100 drawing units equal 72
				// points, one inch.
				e.Graphics.ScaleTransform(0.72f, 0.72f);
			}
			DrawCanvas1(e.Graphics, offset);
			printPage++;
			printPage = 0;
			// Output is always a single page.
			e.HasMorePages = false;
		}

	}
}
