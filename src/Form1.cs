/*
 * Hosts the main window of a 9x9 number-place puzzle. It sizes and lays out the grid of cell
 * labels and buttons, tracks each cell's entry, and sends toolbar clicks to undo, redo, the
 * next-solvable-cell search, hints, level choice and file or print actions. Grid text is kept in
 * string arrays indexed [col,row]; per-cell arrays and textBox are indexed col + row *
 * gridDimension. Typing into a cell fires textBox_TextChanged, which adds a {col, row, old, new,
 * oldColor, newColor} entry to cvData only while cvMode is 0. Undo and redo set cvMode to -1 while
 * they rewrite a cell, so their own change is not recorded. placeMode selects what a click or edit
 * does, and several handlers clear cell colors and drop modes 4 and 5 back to 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace NumPlace
{
    public partial class Form1 : Form
    {
        private int placeMode0;
        private int colorMode;
        private int orgColor;
        private int currentIndex;
        private int randIndex;
        private int qLevel;
        private int timeCount;
        /// <summary>
        /// 0 lets textBox_TextChanged record edits into cvData; -1 suppresses recording, as during
        /// layout and while undo or redo set a cell's text.
        /// </summary>
        private int cvMode;
        /// <summary>
        /// Index of the current cvData entry: undo moves it back, redo moves it forward, and -1
        /// means the first entry has been undone.
        /// </summary>
        private int cvCount;
        /// <summary>
        /// undoCount and redoCount keep the position set by the last undo or redo until the next
        /// recorded edit, which uses them to pick the insert position in cvData and then zeroes
        /// them.
        /// </summary>
        private int undoCount;
        private int redoCount;
        private int iteraCount;
        private int specMode;
        private int highLevel;
        private int lowLevel;
        private int gridDimension;
        private int blockLength;
        private int linecount;
        private int printPage;
        private int leftMargin;
        private int rightMargin;
        private int topMargin;
        private int bottomMargin;
        /// <summary>
        /// Number of blank cells; SetComboboxIndex maps it to a level, and 81 minus it is the hint
        /// count.
        /// </summary>
        private int emptyCell;
        private int hardCount;
        private int canDo;
        /// <summary>
        /// Cell where the last next-solvable-cell search stopped, -1 before any search; a repeated
        /// search from that same cell starts one cell later.
        /// </summary>
        private int oldCol;
        private int oldRow;
        private int specIndex;
        public static int autoMode;
        /// <summary>
        /// -1 at start. Handlers treat 1 as normal entry and 3 as pattern toggling on click. Modes
        /// 4 and 5 have their cell colors cleared with ResetCellColor before returning to 1.
        /// </summary>
        public static int placeMode;
        public static int pLevel;
        /// <summary>
        /// -1 until set; 0, 1 and 2 choose the text color that textBox_TextChanged applies to a
        /// cell.
        /// </summary>
        private int[] colorIndex;
        private int[] backColor;
        private List<int> buttonEnabled;
        private List<List<int[]>>[] dList;
        private List<List<int[]>>[] pList;
        private double cellSize;
        private double formWidth;
        private double formHeight;
        private float fontSize;
        private bool saveData;
        private bool solveAnyway;
        private bool solveUnspec;
        private bool unspecMode;
        private bool inspectMode;
        private bool allSolved;
        private bool specSolved;
        private bool changeForm;
        private bool landScape;
        public bool mouseDwn;
        public bool mouseMove;
        public bool quitProcess;
        private bool[] isReadOnly;
        private string lastFile;
        private string currentPath;
        private string prevData;
        private string[] toolStripComboBox1_choices;
        /// <summary>
        /// Cell text by [col,row], empty for blank. Undo and redo leave a cell blank here, though
        /// still shown, when specMode is set and the value disagrees with a known solution.
        /// </summary>
        private string[,] currentData;
        private string[,] solutionData;
        private string[,] tempData;
        private string[,] altData;
        /// <summary>
        /// Each entry is {col, row, oldValue, newValue, color before, color after}; a value of 0
        /// means blank.
        /// </summary>
        private List<int[]> cvData;
        private List<int[]> unspecCell;
        private Graphics gr;
        private Color highlightColor;
        private Color orgBackColor;
        private Color ptrnBackColor;
        private Random rand;
        private PaperSize paperSize;
        private PaperKind paperKind;
        private HelpDlg helpDlg;
        private MessageDlg messageDlg;
        private PrintPreviewDialog previewDlg;
        private PrintDialog printDlg;
        private Thread currentThread;
        private ResetNumberTableDelegate resetNumberTableDelegate;
        private SetStatusLabelDelegate setStatusLabelDelegate;
        private SelectTextBoxDelegate selectTextBoxDelegate;
        private FollowPlaceNumberDelegate followPlaceNumberDelegate;
        private FollowNextSolutionDelegate followNextSolutionDelegate;
        private CertificateSolutionDelegate certificateSolutionDelegate;
        private UnLockButtonDelegate unLockButtonDelegate;
        private FollowIsSpecificPuzzleDelegate followIsSpecificPuzzleDelegate;
        private FollowUnspecCellValueDelegate followUnspecCellValueDelegate;
        private ButtonEnableDelegate buttonEnableDelegate;
        private SetToolStripDelegate setToolStripDelegate;
        private TimerEnabledDelegate timerEnabledDelegate;
        private ShowMsgBoxDelegate showMsgBoxDelegate;
        private Stopwatch sw;
        private IContainer components;
        private ComponentResourceManager resources;
        private ToolStrip toolStrip1;
        private ToolStripButton[] toolStripButton;
        private ToolStripComboBox toolStripComboBox1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator7;
        private DataGridViewTextBoxColumn[] Column;
        private Button[] button;
        /// <summary>
        /// Row-major cell labels: row 2, column 4 (zero-based) is index 4 + 2 * 9 = 22.
        /// </summary>
        public static Label[] textBox;
        public PictureBox canvas;
        private System.Windows.Forms.Timer timer1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;

        /// <summary>
        /// SetProperties runs first, so the arrays, dialogs and delegates exist before
        /// InitializeComponent and GetPuzzleData run.
        /// </summary>
        public Form1()
        {
            SetProperties();
            InitializeComponent();
            GetPuzzleData();
        }

        /// <summary>
        /// All four grid arrays start filled with empty strings, so the Equals(string.Empty) checks
        /// elsewhere begin from non-null cells.
        /// </summary>
        private void SetProperties()
        {
            gridDimension = 9;

            blockLength = 3;

            // Each choice shows a hint-count range and, in parentheses, the blank-cell range: 33
            // to 26 hints leave 81 - 33 = 48 to 81 - 26 = 55 blanks. These ranges match
            // lowLevel/highLevel and SetComboboxIndex.
            toolStripComboBox1_choices = new string[] { "33-26(48-55)", "25-23(56-58)", "22-20(59-61)", "19-17(62-64)" };

            // MenuStripとToolStripのデザイン
            ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalRenderer());

            oldCol = oldRow = -1;
            autoMode = pLevel = specIndex = 0;
            saveData = true;
            solveAnyway = solveUnspec = unspecMode = inspectMode = allSolved = mouseDwn = mouseMove = specSolved = quitProcess = changeForm = false;

            isReadOnly = new bool[gridDimension * gridDimension]; // 問題の固定マス用
            for (int i = 0; i < isReadOnly.Length; i++) isReadOnly[i] = false;

            colorIndex = new int[gridDimension * gridDimension]; // 升目の強調色 
            for (int i = 0; i < colorIndex.Length; i++) colorIndex[i] = -1;

            backColor = new int[gridDimension * gridDimension];  // 升目でのパターン表現 (backColor[] > 0 : ptrnBackColor)
            for (int i = 0; i < backColor.Length; i++) backColor[i] = 0;

            //エディットモードで初期ステータスを確保する
            placeMode = placeMode0 = specMode = cvMode = -1;

            buttonEnabled = new List<int>();

            cvData = new List<int[]>();
            cvCount = undoCount = redoCount = 0;

            string[] path = Environment.GetCommandLineArgs();
            // The data folder sits next to the program path, which GetCommandLineArgs reports as
            // its first element.
            currentPath = Path.GetDirectoryName(path[0]) + "\\data";

            solutionData = new string[gridDimension, gridDimension];
            currentData = new string[gridDimension, gridDimension];
            tempData = new string[gridDimension, gridDimension];
            altData = new string[gridDimension, gridDimension];
            for (int i = 0; i < gridDimension; i++)
            {
                for (int j = 0; j < gridDimension; j++)
                {
                    solutionData[j, i] = tempData[j, i] = altData[j, i] = currentData[j, i] = string.Empty;
                }
            }

            unspecCell = new List<int[]>();
            leftMargin = rightMargin = topMargin = bottomMargin = 118;
            highlightColor = SystemColors.GradientActiveCaption;
            orgBackColor = Color.Transparent;
            ptrnBackColor = Color.LightSalmon;

            helpDlg = new HelpDlg();
            messageDlg = new MessageDlg(this);
            paperKind = PaperKind.A4;
            // PaperSize takes hundredths of an inch, so 827 x 1169 is 8.27 x 11.69 inches.
            paperSize = new PaperSize("A4", 827, 1169);

            currentThread = null;

            // Each delegate is bound once, here, to the matching method of this form.
            resetNumberTableDelegate = new ResetNumberTableDelegate(ResetNumberTable);
            followPlaceNumberDelegate = new FollowPlaceNumberDelegate(FollowPlaceNumberOnTable);
            followNextSolutionDelegate = new FollowNextSolutionDelegate(FollowNextSolution);
            certificateSolutionDelegate = new CertificateSolutionDelegate(CertificateSolution);
            unLockButtonDelegate = new UnLockButtonDelegate(UnLockButton);
            followIsSpecificPuzzleDelegate = new FollowIsSpecificPuzzleDelegate(FollowIsSpecificPuzzle);
            followUnspecCellValueDelegate = new FollowUnspecCellValueDelegate(FollowUnspecCellValue);
            buttonEnableDelegate = new ButtonEnableDelegate(ButtonEnable);
            timerEnabledDelegate = new TimerEnabledDelegate(TimerEnabled);
            setToolStripDelegate = new SetToolStripDelegate(SetToolStrip);
            setStatusLabelDelegate = new SetStatusLabelDelegate(SetStatusLabel);
            selectTextBoxDelegate = new SelectTextBoxDelegate(SelectTextBox);
            showMsgBoxDelegate = new ShowMsgBoxDelegate(ShowMsgBox);
            sw = new Stopwatch();
        }
        
        /// <summary>
        /// Sizes the window from the primary screen, then creates the canvas before
        /// ResizeGridDimension adds the cell labels to it.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            int scrnHgt = Screen.PrimaryScreen.Bounds.Height;
            int scrnWdh = Screen.PrimaryScreen.Bounds.Width;
            // 385 * 9 / 10 is evaluated in integer arithmetic before widening, giving 346; the
            // height base works out the same way to 486.
            double w1 = 385 * gridDimension / 10;
            double h1 = 540 * gridDimension / 10;
            formWidth = w1 < scrnWdh ? w1 : scrnWdh;
            // Height is capped at the screen width scaled by h1 / w1. On a 1920-wide screen, 1920
            // * 486 / 346 exceeds 486, so 486 stays.
            formHeight = h1 < scrnWdh * h1 / w1 ? h1 : scrnWdh * h1 / w1;

            canvas = new PictureBox();
            SetToolStrip(true);
            ResizeGridDimension(gridDimension, gridDimension);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // QuitProcess(true) decides whether closing may go on; when it returns false the close
            // is cancelled and nothing is disposed.
            if (!QuitProcess(true))
            {
                e.Cancel = true;
                return;
            }

            if (helpDlg.Visible)
            {
                helpDlg.Dispose();
            }

            Dispose();
        }

        //升目の増減に伴いキャンバスサイズを調整する
        public void ResizeGridDimension(int sx, int sy)
        {
            double wdth, hght, left, top, xpos, ymargin;

            // cvMode is parked at -1 for the whole layout and restored before ResetNumberTable, so
            // no edit is recorded while controls are rearranged.
            int cvmode0 = cvMode;

            if (cvMode >= 0)
            {
                cvMode = -1;
            }

            wdth = formWidth * 0.94;
            hght = formHeight * 0.75;
            // Each cell gets the smaller of 94% of the width and 75% of the height, divided by 9.
            // For 346 x 486 that is min(36.14, 40.5) = 36.14, and the form then becomes about 375
            // x 485.
            cellSize = (wdth / gridDimension < hght / gridDimension) ? wdth / gridDimension : hght / gridDimension;

            formWidth = cellSize * gridDimension + 50;
            formHeight = cellSize * gridDimension + 160;

            //パズルの升目に表示される文字のフォントはcellSize(セルの幅と高さ)によって変更される
            if (cellSize > 36d || (cellSize < 35d && cellSize >= 2.2))
            {
                fontSize = (float)(cellSize / 2.2);
            }
            else if (cellSize >= 35d)
            {
                fontSize = (float)(cellSize / 2.0);
            }
            else
            {
                fontSize = 1f;
            }

            //1行目左端
            ymargin = button[5].Height;
            top = toolStrip1.Bottom + 10;

            wdth = button[6].Width;
            // The gap between buttons is 30% of button[6]'s width and is reused for every button
            // row.
            left = 0.3 * wdth;

            //1行目
            wdth = button[6].Width + button[7].Width * 9 + 9 * left;
            button[6].Location = new Point((int)((formWidth - wdth) / 2d), (int)top);

            for (int i = 7; i < button.Length; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)left, (int)top);
            }

            //2行目
            double pos = top + 1.3 * ymargin;

            //パズル碁盤を含むキャンバスのクライアント全体サイズ
            canvas.ClientSize = new Size(((int)(gridDimension * cellSize)) + 2, ((int)(gridDimension * cellSize)) + 2);

            //2行目にcanvasを置く
            canvas.Location = new Point((int)((formWidth - canvas.Width) * 0.50), (int)pos);

            //パズル碁盤の升目にLabelを並べる
            for (int i = 0; i < textBox.Length; i++)
            {
                // Each label is placed one pixel right of its left neighbour and one pixel below
                // the one above, so the gaps let the canvas drawing show through. Row 0 and column
                // 0 start at 2.
                int ptnx = i % gridDimension, ptny = i / gridDimension;

                textBox[i].Width = (int)cellSize - 1;
                textBox[i].Height = (int)cellSize - 1;

                if (ptny == 0)
                {
                    top = 2;
                }
                else
                {
                    top = textBox[i - gridDimension].Bottom + 1;
                }

                if (ptnx == 0)
                {
                    xpos = 2;
                }
                else
                {
                    xpos = textBox[i - 1].Right + 1;
                }

                textBox[i].Location = new Point((int)xpos, (int)top);
                textBox[i].BackColor = orgBackColor;
                // Character set 128 is the GDI Shift JIS set.
                textBox[i].Font = new Font("MS UI Gothic", fontSize, FontStyle.Bold, GraphicsUnit.Point, 128);
                canvas.Controls.Add(textBox[i]);
            }

            //2行目を表示
            Controls.Add(canvas);

            //3x3ブロックの表示に移るための処理(重ね合わせ処理)
            //各列
            for (int i = 0; i < textBox.Length; i++)
            {
                if (i % gridDimension == 2 || i % gridDimension == 5 || i % gridDimension == 8)
                {
                    textBox[i].Width = (int)cellSize - 2;
                }
            }

            //各行
            for (int i = 0; i < textBox.Length; i++)
            {
                if (i / gridDimension == 2 || i / gridDimension == 5 || i / gridDimension == 8)
                {
                    textBox[i].Height = (int)cellSize - 2;
                }
            }

            //3行目
            wdth = button[0].Width + button[1].Width + button[2].Width + 2 * left;
            // Buttons 0 to 2 sit one gap below the canvas, and buttons 3 to 5 go one row lower,
            // each row centered.
            top = canvas.Bottom + left;
            button[0].Location = new Point((int)((formWidth - wdth) / 2d), (int)top);
            for (int i = 1; i < 3; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)left, (int)top);
            }

            //4行目
            wdth = button[3].Width + button[4].Width + button[5].Width + 2 * left;
            top = top + (int)(1.3f * ymargin);
            button[3].Location = new Point((int)((formWidth - wdth) / 2d), (int)top);
            for (int i = 4; i < 6; i++)
            {
                button[i].Location = new Point(button[i - 1].Right + (int)left, (int)top);
            }

            for (int i = 0; i < button.Length; i++)
            {
                Controls.Add(button[i]);
            }

            ClientSize = new Size((int)formWidth, (int)formHeight);

            cvMode = cvmode0;
            Cursor = Cursors.Arrow;

            // Grid lines are drawn once into a bitmap that becomes the canvas image; only the
            // Graphics is disposed, and the bitmap stays in use.
            Bitmap B = new Bitmap(canvas.Width, canvas.Height);
            gr = Graphics.FromImage(B);

            DrawCanvas1(gr, PointF.Empty);
            gr.Dispose();

            canvas.Image = B;

            ResetNumberTable((int)reset.full);
        }

        private void 読込ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportData();
        }

        private void 保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportData();
        }

        private void ページ設定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnSetPage();
        }

        private void プレビューToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnPrint(0);
        }

        private void 印刷ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OnPrint(1);
        }

        // 元に戻す
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // Undo starts from the current entry: undoCount takes cvCount, and clearing redoCount
            // makes the next edit insert relative to this point.
            redoCount = 0;
            undoCount = cvCount;
            if (undoCount < 0)
            {
                return;
            }

            // Mode 5 ends by clearing cell colors; otherwise only the highlight is removed from
            // the selected cell.
            if (placeMode == 5)
            {
                ResetCellColor();
                placeMode = colorMode = 1;
            }
            else if (currentIndex >= 0)
            {
                if (textBox[currentIndex].BackColor.Equals(highlightColor))
                {
                    SelectTextBox(currentIndex, false);
                }
            }

            // Setting Text below raises TextChanged; cvMode -1 keeps that from becoming a new
            // entry.
            cvMode = -1;
            bool restored = false;
            int[] record = cvData[undoCount];
            int col = record[0];
            int row = record[1];
            int idx = col + row * gridDimension;
            int value = textBox[idx].Text.Equals(string.Empty) ? 0 : int.Parse(textBox[idx].Text);
            // If the cell does not show the entry's new value, the click first puts that value
            // back (restored) and leaves cvCount in place. Only when the cell already shows it is
            // the old value written and cvCount stepped back. For example, entry {2,4,0,7,...} on
            // a cell showing 7 blanks the cell and lowers cvCount by one.
            if (!value.Equals(record[3]))
            {
                colorIndex[idx] = record[5];
                textBox[idx].Text = record[3] == 0 ? string.Empty : record[3].ToString();
                restored = true;
            }
            else
            {
                colorIndex[idx] = record[4];
                textBox[idx].Text = record[2] == 0 ? string.Empty : record[2].ToString();
            }

            currentData[col, row] = textBox[idx].Text;
            // With specMode set, a value that contradicts a known solution stays on screen but is
            // left blank in currentData.
            if (specMode != -1 && !solutionData[col, row].Equals(string.Empty) && !solutionData[col, row].Equals(textBox[idx].Text))
            {
                currentData[col, row] = string.Empty;
            }

            cvMode = 0;
            SelectTextBox(idx, true);

            if (!restored)
            {
                cvCount = undoCount - 1;
            }

            ButtonEnable(true);

            // Stepping back from entry 0 makes cvCount -1, so the undo button is disabled.
            if (undoCount == 0 && !restored)
            {
                toolStripButton[5].Enabled = false;
            }

            // Any entry after cvCount can now be reapplied, so redo is enabled.
            if (!toolStripButton[6].Enabled && cvCount < cvData.Count - 1)
            {
                toolStripButton[6].Enabled = true;
            }

            SetStatusLabel((int)status.message, "");
        }

        // やり直し
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            // Redo applies the entry after cvCount. With three entries and cvCount 0, it applies
            // entry 1, sets cvCount to 1, and leaves redo enabled because 1 < 2.
            undoCount = 0;
            redoCount = cvCount + 1;
            if (redoCount > cvData.Count - 1)
            {
                return;
            }

            if (placeMode == 5)
            {
                ResetCellColor();
                placeMode = colorMode = 1;
            }
            else if (currentIndex >= 0)
            {
                if (textBox[currentIndex].BackColor.Equals(highlightColor))
                {
                    SelectTextBox(currentIndex, false);
                }
            }

            // Suppresses recording while the cell text is rewritten.
            cvMode = -1;
            int[] record = cvData[redoCount];
            int col = record[0];
            int row = record[1];
            int idx = col + row * gridDimension;
            // Unlike undo, redo always writes the entry's new value and its after-color.
            colorIndex[idx] = record[5];
            textBox[idx].Text = record[3] == 0 ? string.Empty : record[3].ToString();
            currentData[col, row] = textBox[idx].Text;
            if (specMode != -1 && !solutionData[col, row].Equals(string.Empty) && !solutionData[col, row].Equals(textBox[idx].Text))
            {
                currentData[col, row] = string.Empty;
            }

            cvMode = 0;
            SelectTextBox(idx, true);
            cvCount = redoCount;
            ButtonEnable(true);

            if (!toolStripButton[5].Enabled)
            {
                toolStripButton[5].Enabled = true;
            }

            if (redoCount >= cvData.Count - 1)
            {
                toolStripButton[6].Enabled = false;
            }
        }

        // 次の解答可能マスを探す
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            if (placeMode == 4 || placeMode == 5)
            {
                ResetCellColor();
            }

            SetStatusLabel((int)status.message, "");
            placeMode = placeMode0 = 1;

            // If the selected cell is where the last search stopped, the search starts one cell
            // later in row-major order. Index 81 wraps to 0, so repeated clicks move through the
            // grid.
            int col = currentIndex % gridDimension;
            int row = currentIndex / gridDimension;
            int idx = col + row * gridDimension;
            if (col == oldCol && row == oldRow)
            {
                idx++;
                if (idx == gridDimension * gridDimension)
                {
                    idx = 0;
                }
                col = idx % gridDimension;
                row = idx / gridDimension;
            }

            // From pLevel 2 up, searching beyond uniquely determined cells is forced on; below
            // that the current setting is kept.
            solveUnspec = pLevel < 2 ? solveUnspec : true;

            Cursor = Cursors.WaitCursor;
            // col and row are passed by reference and read back as the position the search
            // reports; an empty result means nothing was found.
            string value = NextSolution(ref col, ref row, false);
            Cursor = Cursors.Default;

            oldCol = col;
            oldRow = row;

            if (value.Equals(string.Empty))
            {
                if (solveUnspec)
                {
                    // When no specMode is set yet, every blank cell is gathered into unspecCell,
                    // and PuzzleSpecMode receives two independent copies of the grid.
                    if (specMode < 0)
                    {
                        unspecCell.Clear();
                        for (int j = 0; j < gridDimension; j++)
                        {
                            for (int i = 0; i < gridDimension; i++)
                            {
                                if (currentData[i, j].Equals(string.Empty))
                                {
                                    unspecCell.Add(new int[] { i, j });
                                }
                            }
                        }

                        if (unspecCell.Count > 0)
                        {
                            PuzzleSpecMode((string[,])currentData.Clone(), (string[,])currentData.Clone());
                        }
                    }

                    if (specMode == 1)
                    {
                        SetStatusLabel((int)status.message, "唯一解のマスが見つかりません。");
                    }
                    else
                    {
                        SetStatusLabel((int)status.message, "解答可能のマスが見つかりません。");
                    }
                }
                else
                {
                    SetStatusLabel((int)status.message, "解答可能(唯一解)のマスが見つかりません。");
                }

                SelectTextBox(currentIndex, false);
                return;
            }

            SelectTextBox(currentIndex, false);
            SelectTextBox(col + row * gridDimension, true);
            // Row and column are shown 1-based.
            SetStatusLabel((int)status.message, string.Format("(解答可能マス){0}行{1}列", row + 1, col + 1));
        }

        // ヒント
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // Hints apply only in modes 1 and 4.
            if (placeMode != 1 && placeMode != 4)
            {
                return;
            }

            int col = currentIndex % gridDimension;
            int row = currentIndex / gridDimension;
            string message = string.Format("(ヒント){0}行{1}列の候補：", row + 1, col + 1);
            // A value that SpecificCellValue determines directly is shown as is. Otherwise the
            // candidate list is shown and each of four techniques is tried in turn.
            string value = SpecificCellValue(col, row);

            if (value.Equals(string.Empty))
            {
                List<string> candidates = GetValueToUse(col, row);
                for (int i = 0; i < candidates.Count; i++)
                {
                    if (i < candidates.Count - 1)
                    {
                        message = message + candidates[i] + ", ";
                    }
                    else
                    {
                        message += candidates[i];
                    }
                }

                candidates.Clear();
                // candidates and principles stay in step: index i of principles names the
                // technique that produced candidates[i].
                List<string> principles = new List<string>();

                value = SpecificCellValue1(col, row);
                if (!value.Equals(string.Empty))
                {
                    candidates.Add(value);
                    principles.Add("N国同盟原理");
                }

                value = SpecificCellValue2(col, row);
                if (!value.Equals(string.Empty))
                {
                    candidates.Add(value);
                    principles.Add("四辺形原理");
                }

                value = SpecificCellValue3(col, row);
                if (!value.Equals(string.Empty))
                {
                    candidates.Add(value);
                    principles.Add("N択・リレー原理");
                }

                value = SpecificCellValue4(col, row);
                if (!value.Equals(string.Empty))
                {
                    candidates.Add(value);
                    principles.Add("2行・2列原理");
                }

                if (candidates.Count == 1)
                {
                    message += string.Format(" (最適候補) {0} ← {1}", candidates[0], principles[0]);
                }
                else if (candidates.Count > 1)
                {
                    for (int i = 0; i < candidates.Count; i++)
                    {
                        if (candidates[i].Equals(solutionData[col, row].ToString()))
                        {
                            message += string.Format(" (最適候補) {0} ← {1}", candidates[i], principles[i]);
                            break;
                        }
                        message = message + ": " + candidates[i] + "," + principles[i];
                    }
                }
            }
            else
            {
                message += value;
            }

            SetStatusLabel((int)status.message, message);
            textBox[currentIndex].Focus();
        }

        // ヒントマスの数によるレベル
        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 to 3 sets the hint range to 26-33, 23-25, 20-22 or 17-19. Any other index,
            // such as -1, shows the prompt text and leaves lowLevel and highLevel as they were.
            qLevel = toolStripComboBox1.SelectedIndex;
            switch (qLevel)
            {
                case 0:
                    lowLevel = 26;
                    highLevel = 33;
                    break;
                case 1:
                    lowLevel = 23;
                    highLevel = 25;
                    break;
                case 2:
                    lowLevel = 20;
                    highLevel = 22;
                    break;
                case 3:
                    lowLevel = 17;
                    highLevel = 19;
                    break;
                default:
                    toolStripComboBox1.Text = "ヒントマスの数";
                    break;
            }
        }

        private void SetComboboxIndex()
        {
            // Example: 57 blanks means 24 hints, which gives index 1. Counts outside 48-64 clear
            // the selection. A changed index raises SelectedIndexChanged, which updates lowLevel
            // and highLevel.
            if (emptyCell >= 48 && emptyCell <= 55)
            {
                toolStripComboBox1.SelectedIndex = 0;
            }
            else if (emptyCell >= 56 && emptyCell <= 58)
            {
                toolStripComboBox1.SelectedIndex = 1;
            }
            else if (emptyCell >= 59 && emptyCell <= 61)
            {
                toolStripComboBox1.SelectedIndex = 2;
            }
            else if (emptyCell >= 62 && emptyCell <= 64)
            {
                toolStripComboBox1.SelectedIndex = 3;
            }
            else
            {
                toolStripComboBox1.SelectedIndex = -1;
            }
        }

        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // The public quitProcess flag is raised before QuitProcess(false); the closing path
            // calls QuitProcess(true) without setting it.
            quitProcess = true;
            QuitProcess(false);
        }

        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            // Only one help window is shown at a time. A fresh one is created once the previous
            // one is hidden, and it is owned by this form.
            if (helpDlg.Visible)
            {
                return;
            }

            helpDlg = new HelpDlg();
            AddOwnedForm(helpDlg);
            helpDlg.Show();
        }

        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            // Close goes through Form1_FormClosing, which may cancel it.
            Close();
        }

        /// <summary>
        /// Works on the selected cell (currentIndex), not on sender. While cvMode is 0, the change
        /// is recorded for undo.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // While changeForm is set, text changes are ignored entirely.
            if (changeForm)
            {
                return;
            }

            int oldValue;
            int col = currentIndex % gridDimension;
            int row = currentIndex / gridDimension;
            char[] chars = textBox[currentIndex].Text.ToCharArray();

            // A single character equal to the stored value only refreshes the text color and stops
            // here; any other text goes on to be compared and recorded.
            if (chars.Length == 1)
            {
                bool unchanged = true;
                string ch = string.Empty;
                for (int i = 0; i < chars.Length; i++)
                {
                    ch = chars[i].ToString();
                    if (currentData[col, row] == null || !currentData[col, row].Equals(ch))
                    {
                        unchanged = false;
                    }
                }

                // Read-only cells and color 0 use the normal text color; 1 and 2 use darker and
                // highlight colors on editable cells.
                if (colorIndex[currentIndex] == 0 || isReadOnly[currentIndex])
                {
                    textBox[currentIndex].ForeColor = SystemColors.ControlText;
                }
                else if (colorIndex[currentIndex] == 1 && !isReadOnly[currentIndex])
                {
                    textBox[currentIndex].ForeColor = SystemColors.ControlDarkDark;
                }
                else if (colorIndex[currentIndex] == 2 && !isReadOnly[currentIndex])
                {
                    textBox[currentIndex].ForeColor = SystemColors.Highlight;
                }

                if (unchanged)
                {
                    return;
                }
            }

            // The previous value comes from currentData. When the cell is blank there, it comes
            // from tempData under specMode; otherwise it is 0.
            if (currentData[col, row] != null)
            {
                if (currentData[col, row].Equals(string.Empty))
                {
                    if (specMode != -1 && !tempData[col, row].Equals(string.Empty))
                    {
                        oldValue = int.Parse(tempData[col, row]);
                    }
                    else
                    {
                        oldValue = 0;
                    }
                }
                else
                {
                    oldValue = int.Parse(currentData[col, row]);
                }

                currentData[col, row] = textBox[currentIndex].Text.Trim();

                // Blank to blank is no change, so nothing is recorded or enabled.
                if (oldValue == 0 && currentData[col, row].Equals(string.Empty))
                {
                    return;
                }

                if (cvMode == 0)
                {
                    int newValue = currentData[col, row].Equals(string.Empty) ? 0 : int.Parse(currentData[col, row]);
                    // Records when the value differs, or when a non-zero value was cleared.
                    if (currentData[col, row].Equals(string.Empty) || !oldValue.Equals(newValue))
                    {
                        // When no undo/redo position is pending, the entry is appended and becomes
                        // current. cvCount -1 means the first entry was undone, which is pending too.
                        if (undoCount == 0 && redoCount == 0 && cvCount >= 0)
                        {
                            cvData.Add(new int[] { col, row, oldValue, newValue, orgColor, colorIndex[currentIndex] });
                            cvCount = cvData.Count - 1;
                        }

                        // After an undo, the entry is inserted at undoCount: undoing from cvCount
                        // 2 puts it at index 2 and shifts the undone entry to 3. After a redo, it
                        // goes in just after redoCount.
                        if (undoCount > 0 || cvCount < 0)
                        {
                            cvData.Insert(undoCount, new int[] { col, row, oldValue, newValue, orgColor, colorIndex[currentIndex] });
                            cvCount = undoCount;
                            undoCount = 0;
                        }

                        if (redoCount > 0)
                        {
                            cvData.Insert(redoCount + 1, new int[] { col, row, oldValue, newValue, orgColor, colorIndex[currentIndex] });
                            cvCount = redoCount + 1;
                            redoCount = 0;
                        }

                        // In mode 2 the undo button is not enabled by edits.
                        if (placeMode != 2 && !toolStripButton[5].Enabled)
                        {
                            toolStripButton[5].Enabled = true;
                        }
                    }
                }
            }

            if (placeMode == 4)
            {
                ResetCellColor();
                placeMode = 1;
            }

            // In normal entry mode any change marks the data unsaved (saveData false) and
            // re-enables the buttons and toolbar.
            if (placeMode == 1)
            {
                ButtonEnable(true);
                SetToolStrip(true);
                saveData = false;
                if (!toolStripButton[1].Enabled)
                {
                    toolStripButton[1].Enabled = true;
                }
            }

            textBox[currentIndex].Focus();
        }

        private void textBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks are ignored while a background thread is running.
            if (currentThread != null && currentThread.IsAlive)
            {
                return;
            }

            if (placeMode != 1 && placeMode != 3 && placeMode != 4 && placeMode != 5 && placeMode != 7)
            {
                return;
            }

            int idx = -1;
            // The clicked label's index is found by a linear search through textBox.
            for (int i = 0; i < textBox.Length; i++)
            {
                if (textBox[i].Equals(sender))
                {
                    idx = i;
                    break;
                }
            }

            if (idx < 0)
            {
                return;
            }

            int col = idx % gridDimension;
            int row = idx / gridDimension;

            // Modes 4 and 5 drop to 1 before the checks below, so such a click goes on as a mode 1
            // click.
            if (placeMode == 4 || placeMode == 5)
            {
                ResetCellColor();
                placeMode = 1;
            }

            SelectTextBox(currentIndex, false);
            SelectTextBox(idx, true);

            // In mode 3 each click toggles a cell between a pattern cell (colored and read-only)
            // and a normal cell.
            if (placeMode == 3)
            {
                if (backColor[idx] == 0)
                {
                    textBox[idx].BackColor = ptrnBackColor;
                    isReadOnly[idx] = true;
                    backColor[idx] = 1;
                }
                else
                {
                    textBox[idx].BackColor = orgBackColor;
                    isReadOnly[idx] = false;
                    backColor[idx] = 0;
                }
            }

            // cvMode 0 arms recording for the text that follows, and prevData keeps the cell's
            // value from before the edit.
            if (placeMode == 1)
            {
                cvMode = 0;
                prevData = currentData[col, row];
            }
        }
    }
}
