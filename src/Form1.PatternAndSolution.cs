/*
 * Builds clue layouts and sample puzzles for a number-place grid, and solves a board by deduction,
 * falling back to trial placements when deduction stalls. Cells are addressed as (column, row) in
 * currentData and solutionData, and as the row-major index col + row * gridDimension in
 * isReadOnly, backColor and textBox. GetSpecificCellValue finds one deducible cell,
 * CanSpecifyCellValue repeats it until nothing more is found, and GetPuzzleSolution,
 * GetWholeSolution and GetWholeSolution0 build on that, calling PuzzleSpecMode or the enumeration
 * in UnspecCellValues when cells stay open. These methods share form fields such as currentData,
 * solutionData, unspecCell, specMode, placeMode and the stopwatch sw, and reach the UI through
 * Invoke. FollowIsSpecificPuzzle and PuzzleSpecLabel turn the final specMode into status text and
 * restore the controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

namespace NumPlace {
    public partial class Form1 : Form {

        #region Method

        /// <summary>
        /// サンプルパズルの生成
        /// </summary>
        List<Point> SetSamplePuzzle() {

            //空白フォームを作成する

            for (int i = 0; i < gridDimension; i++) {

                for (int j = 0; j < gridDimension; j++) {

                    // Every cell's text and read-only flag are cleared before the sample clues are
                    // written; currentData is indexed [column, row] while isReadOnly uses the
                    // row-major index j + i * gridDimension.
                    currentData[j, i] = string.Empty;
                    isReadOnly[j + i * gridDimension] = false;
                }
            }

            List<Point> backPoint = new List<Point>();          //パズルに使われている座標：基本逆再生で使うが、逆再生が失敗した時に使用する

            // A fresh Random is created on each call, and GetInitialPattern later draws from the
            // same rand field.
            rand = new Random();

            // j2 grows by one per pass, so it always equals i; it picks values from the end of the
            // value array for the mirrored cells.
            int j2 = 0;

            // pList[0][qLevel] holds arrays of cell indexes and pList[1][qLevel] the matching
            // values, and randIndex picks one entry at random. If pLevel is neither 0 nor 1, the
            // board is only cleared and an empty list is returned.
            if (pLevel == 0) {                  //数値型サンプルパズル

                randIndex = rand.Next(pList[0][qLevel].Count);

                for (int i = 0; i < pList[0][qLevel][randIndex].Length; i++) {

                    // With gridDimension 9, index 22 gives x = 22 % 9 = 4 and y = 22 / 9 = 2.
                    int x = pList[0][qLevel][randIndex][i] % gridDimension, y = pList[0][qLevel][randIndex][i] / gridDimension;

                    backPoint.Add(new Point(x, y));


                    string s;

                    // The clue goes into both currentData and solutionData, so the shown board and
                    // the stored answer agree on every clue.
                    currentData[x, y] = s = pList[1][qLevel][randIndex][i].ToString();
                    solutionData[x, y] = s;
                    isReadOnly[pList[0][qLevel][randIndex][i]] = true;


                    // n is the cell opposite through the board's centre: with gridDimension 9,
                    // index 0 maps to 80 and 22 maps to 58. The centre 40 maps to itself and is
                    // skipped, so it is not written twice.
                    int n = gridDimension * gridDimension - 1 - pList[0][qLevel][randIndex][i];

                    if (n != pList[0][qLevel][randIndex][i]) {

                        x = n % gridDimension;
                        y = n / gridDimension;

                        backPoint.Add(new Point(x, y));

                        // The mirrored cell reads the value array backwards. On the first pass (j2
                        // = 0) it takes the last value, on the second pass the value before it,
                        // and so on.
                        currentData[x, y] = s = pList[1][qLevel][randIndex][pList[1][qLevel][randIndex].Length - j2 - 1].ToString();
                        solutionData[x, y] = s;
                        isReadOnly[n] = true;
                    }


                    j2++;
                }

            }
            else if (pLevel == 1) {         //方陣型サンプルパズル
                // Same placement as the numeric branch, but drawn from the entries in dList.
                randIndex = rand.Next(dList[0][qLevel].Count);

                for (int i = 0; i < dList[0][qLevel][randIndex].Length; i++) {

                    int x = dList[0][qLevel][randIndex][i] % gridDimension, y = dList[0][qLevel][randIndex][i] / gridDimension;

                    backPoint.Add(new Point(x, y));


                    string s;

                    currentData[x, y] = s = dList[1][qLevel][randIndex][i].ToString();
                    solutionData[x, y] = s;
                    isReadOnly[dList[0][qLevel][randIndex][i]] = true;


                    // Same centre mirroring as above, with the same reversed read of the value
                    // array.
                    int n = gridDimension * gridDimension - 1 - dList[0][qLevel][randIndex][i];

                    if (n != dList[0][qLevel][randIndex][i]) {

                        x = n % gridDimension;
                        y = n / gridDimension;

                        backPoint.Add(new Point(x, y));

                        currentData[x, y] = s = dList[1][qLevel][randIndex][dList[1][qLevel][randIndex].Length - j2 - 1].ToString();
                        solutionData[x, y] = s;
                        isReadOnly[n] = true;
                    }


                    j2++;
                }
            }

            // Points are added in the order they are written, so each clue is followed directly by
            // its mirror, except at the centre.
            return backPoint;
        }


        /// <summary>
        /// 背景色の組み合わせパターン生成
        /// </summary>
        List<Point> GetInitialPattern() {

            List<Point> backPoint = new List<Point>();          //背景色がオレンジ色に変わっているセルの座標（これ自身は不変、これを全座標に加える配列を作る）

            // Only placeMode 0 builds a new layout; any other mode returns the cells already
            // marked in backColor.
            if (placeMode == 0) {

                // All read-only flags are reset first, so the flags set below describe only the
                // new layout.
                for (int i = 0; i < isReadOnly.Length; i++) {

                    isReadOnly[i] = false;
                }

                List<int> bp = new List<int>();         //背景色がオレンジ色に変わるセルの添え字が入ったリスト（backPoint使用後はクリアされる）


                //初期値を生成する。

                if (pLevel != 1 && qLevel == 3 || pLevel == 1 && autoMode == 1) {

                    // A stored index pattern is used for the numeric type at qLevel 3, or for the
                    // square type in automatic mode. rand must already hold a Random, such as the
                    // one SetSamplePuzzle creates.
                    randIndex = pLevel != 1 ? rand.Next(pList[0][qLevel].Count) : rand.Next(dList[0][qLevel].Count);

                    int[] list = pLevel != 1 ? pList[0][qLevel][randIndex] : dList[0][qLevel][randIndex];

                    for (int x = 0; x < list.Length; x++) {

                        isReadOnly[list[x]] = true;
                        backPoint.Add(new Point(list[x] % gridDimension, list[x] / gridDimension));

                        // j is the cell mirrored through the centre. The isReadOnly check skips a
                        // mirror that is already taken, which covers the centre cell and patterns
                        // that list both halves, so backPoint gets no duplicates.
                        int j = gridDimension * gridDimension - 1 - list[x];

                        if (!isReadOnly[j]) {
                            isReadOnly[j] = true;
                            backPoint.Add(new Point(j % gridDimension, j / gridDimension));
                        }
                    }
                }
                else if (pLevel != 1 && qLevel < 3 || pLevel == 1 && autoMode == 0) {

                    // Any exception raised inside is swallowed; backPoint then holds only the
                    // points added before it, and the method still returns.
                    try {

                        do {        //ループは表裏x個の配置が見つかるまで続ける

                            // Each attempt starts from an empty selection.
                            bp.Clear();

                            //表の配置を探す

                            for (int i = 0; i < gridDimension; i++) {

                                // Only about half the board is visited. With gridDimension 9, rows
                                // 0–4 use columns 0–4 and rows 5–8 use columns 0–3. Mirroring each
                                // pick through the centre reaches every other cell, so every
                                // generated layout is point-symmetric.
                                for (int j = 0; j < (i <= gridDimension / 2 ? gridDimension / 2 + 1 : gridDimension / 2); j++) {       //i：現在の行,j：セル間ピッチで移動する列

                                    int k = j + i * gridDimension;

                                    if (!bp.Contains(k)) {

                                        // For the square type (pLevel 1), a cell is skipped when a
                                        // chosen cell already sits directly left, right, above or
                                        // below it. The column tests keep row edges from wrapping,
                                        // and indexes off the board are simply never in bp.
                                        if (pLevel == 1 && !((k % gridDimension == 0 || !bp.Contains(k - 1)) && (k % gridDimension == gridDimension - 1 || !bp.Contains(k + 1))
                                            && !bp.Contains(k - gridDimension) && !bp.Contains(k + gridDimension))) {     //隣接チェック
                                                                                                                          //都合が悪かった
                                        }
                                        else if (rand.Next(j < blockLength ? blockLength : blockLength + 1) == 0) {
                                            bp.Add(k);

                                            k = gridDimension * gridDimension - k - 1;
                                            if (!bp.Contains(k)) {
                                                bp.Add(k);
                                            }
                                        }
                                    }
                                }
                            }

                        } while (bp.Count >= highLevel || bp.Count < lowLevel); //Cレベル以上とAレベル以下の場合はやり直し



                        // An attempt is kept only when the chosen count, mirrors included, is at
                        // least lowLevel and below highLevel; otherwise the whole selection is
                        // redrawn. Sorting puts the points into row-major order.
                        bp.Sort();

                        for (int i = 0; i < bp.Count; i++) {        //リストを使い終わったので、配列に座標値を入れる（リストはクリアされる：backPoint使用後）

                            backPoint.Add(new Point(bp[i] % gridDimension, bp[i] / gridDimension));
                            isReadOnly[bp[i]] = true;
                        }
                    }
                    catch (Exception) {
                    }
                }

                // bp is cleared once its cells have been copied into backPoint, so no state leaves
                // through it.
                bp.Clear();
            }
            else {                              //基本逆生成の初期値を生成する。

                for (int i = 0; i < gridDimension; i++) {

                    for (int j = 0; j < gridDimension; j++) {

                        // backColor uses the same row-major index. Every cell with value 1 is
                        // returned in row-major order, and isReadOnly is left untouched in this
                        // branch.
                        if (backColor[j + i * gridDimension] == 1) {

                            backPoint.Add(new Point(j, i));
                        }
                    }
                }
            }

            return backPoint;
        }


        /// <summary>
        /// パズルの解答をすべて求める
        /// </summary>
        void GetPuzzleSolution(object data) {

            // data is a board passed as object and cast to string[,] wherever it is used. First,
            // any text left in editable cells is cleared so that only the clues remain.
            for (int i = 0; i < gridDimension; i++) {

                for (int j = 0; j < gridDimension; j++) {         //入力可能セル

                    if (!isReadOnly[j + i * gridDimension] && !currentData[j, i].Equals(string.Empty)) {  //入力に残りカスがある場合

                        currentData[j, i] = string.Empty;
                    }
                }
            }

            // CanSpecifyCellValue(0) fills every cell the basic technique alone can find and
            // returns how many it filled. cd saves that deduced board for a second PuzzleSpecMode
            // pass below.
            int blankCellCount = CanSpecifyCellValue(0);
            string[,] cd = new string[gridDimension, gridDimension];

            Array.Copy(currentData, cd, gridDimension * gridDimension);

            if (blankCellCount == emptyCell) {           //最初から何もヒントがなくパズルを解けるならば終了する
                // specMode 0 is the value PuzzleSpecLabel shows as a unique-solution puzzle.
                specMode = 0;
            }
            else {

                // flag turns false once NextSolution reports a cell while specIndex is nonzero;
                // the check after the loop reads it.
                bool flag = true;


                //0から順番に空欄のセルを探して数値を埋めて非唯一解セルかどうかを検知する。

                string s;
                int col, row;
                col = row = 0;

                // Each round asks NextSolution for the next value and its position (returned
                // through col and row), writes it to the board and adds one to blankCellCount,
                // until the count reaches emptyCell.
                do {

                    s = NextSolution(ref col, ref row, false);

                    if (!s.Equals(string.Empty)) {       //推定空白セルはない

                        currentData[col, row] = s;

                        blankCellCount++;

                        if (specIndex != 0) {

                            flag = false;
                        }
                    }
                    else {        //推定空白セルがある

                        // When NextSolution finds nothing, unspecCell is rebuilt from the empty
                        // cells that still have at least one candidate. If there are none, the
                        // loop ends with the puzzle unfinished; otherwise PuzzleSpecMode receives
                        // a copy of the board and data, and the loop also ends.
                        unspecCell.Clear();

                        for (int i = 0; i < gridDimension; i++) {

                            for (int j = 0; j < gridDimension; j++) {

                                if (currentData[j, i].Equals(string.Empty)) {

                                    if (GetValueToUse(j, i).Count > 0) {
                                        unspecCell.Add(new int[] { j, i });
                                    }
                                }
                            }
                        }

                        if (unspecCell.Count == 0) {
                            break;
                        }

                        specSolved = false;

                        PuzzleSpecMode((string[,])currentData.Clone(), (string[,])data);
                        break;
                    }

                } while (blankCellCount < emptyCell);



                if (blankCellCount == emptyCell) {                 //計算完了したが、解読みの際、不要な推定は行わずパズルを解いたか確認する

                    // The second PuzzleSpecMode pass starts again from cd, the board after basic
                    // deduction only.
                    if (!specSolved && !flag) {

                        PuzzleSpecMode(cd, (string[,])data);
                    }
                }
                else {                                              //解いてない

                    // flag is reused here. It turns false at the first empty cell of solutionData,
                    // both loops then break, and specMode becomes 2, which PuzzleSpecLabel shows
                    // as unsolvable.
                    flag = true;

                    for (int i = 0; i < gridDimension; i++) {

                        for (int j = 0; j < gridDimension; j++) {

                            if (solutionData[j, i].Equals(string.Empty)) {

                                flag = false;
                            }

                            if (!flag) {
                                break;
                            }
                        }

                        if (!flag) {

                            break;
                        }
                    }

                    if (!flag) {
                        specMode = 2;
                    }
                }
            }

            if (placeMode0 == 5) {                                          //パズルの検証中

                // A new array receives the board passed in data, so currentData returns to the
                // state the caller supplied. The unlock and certificate delegates run through
                // Invoke on the thread that owns the form.
                currentData = new string[gridDimension, gridDimension];

                Array.Copy((string[,])data, currentData, gridDimension * gridDimension);

                Invoke(unLockButtonDelegate);

                if (!inspectMode) {
                    Invoke(certificateSolutionDelegate);
                }
            }
        }

        /// <summary>
        /// 一般の盤面の解答をすべて求める
        /// </summary>
        void GetWholeSolution() {

            // While solveAnyway is set and unspecMode is clear, GetSpecificCellValue copies each
            // filled cell it passes into solutionData.
            unspecMode = false;
            solveAnyway = true;

            //仮数値配置を保存する

            string[,] cd = new string[gridDimension, gridDimension];

            // cd holds the user's board, entries included, and is restored into currentData at
            // several points below.
            Array.Copy(currentData, cd, gridDimension * gridDimension);

            int count1, count2, emptyCount;

            count1 = count2 = emptyCount = 0;

            string s = string.Empty;



            //残り物を消去する

            for (int i = 0; i < gridDimension; i++) {

                for (int j = 0; j < gridDimension; j++) {

                    // Only editable cells are reset. tempData entries equal to the old solution
                    // are erased, and currentData and solutionData lose every value that is not a
                    // clue.
                    if (!isReadOnly[j + i * gridDimension]) {

                        if (currentData[j, i].Equals(string.Empty)) {

                            emptyCount++;
                        }

                        if (tempData[j, i].Equals(solutionData[j, i])) {

                            tempData[j, i] = string.Empty;
                        }

                        //変更不能（パズルの初期値）以外のパズル数値配置初期化

                        currentData[j, i] = solutionData[j, i] = string.Empty;
                    }

                }
            }



            bool flag = true;
            unspecCell.Clear();



            // Basic deduction fills what it can; cd2 then saves that partly solved board.
            CanSpecifyCellValue(0);



            //現数値配置を別領域に保存した、特定できない座標リストの出力

            string[,] cd2 = new string[gridDimension, gridDimension];

            Array.Copy(currentData, cd2, gridDimension * gridDimension);

            // Deduced editable cells become the solution, and cells still empty go into unspecCell
            // for PuzzleSpecMode.
            for (int i = 0; i < gridDimension; i++) {        //solutionButton

                for (int j = 0; j < gridDimension; j++) {

                    if (!isReadOnly[j + i * gridDimension]) {

                        if (!currentData[j, i].Equals(string.Empty)) {

                            solutionData[j, i] = currentData[j, i];
                        }
                        else {

                            unspecCell.Add(new int[] { j, i });
                        }
                    }
                }
            }


            if (unspecCell.Count > 0) {                         //配置の決まっていないセルの数値を探す

                // The message depends on the mode: one text for inspect mode or any placeMode0
                // other than 1, 4 and 5, a verification text otherwise.
                if (inspectMode || !(placeMode0 == 1 || placeMode0 == 4 || placeMode0 == 5)) {

                    Invoke(setStatusLabelDelegate, (int)status.message, "パズル解析中...");
                }
                else {

                    Invoke(setStatusLabelDelegate, (int)status.message, "解答検証中...");
                }


                specSolved = false;

                // flag takes PuzzleSpecMode's result. When it is true and placeMode0 is not 0,
                // followUnspecCellValueDelegate runs with argument 1.
                flag = PuzzleSpecMode((string[,])currentData.Clone(), new string[0, 0]);

                if (flag && placeMode0 != 0) {      //パズル作成，パズル解答表示：解析が完了して、一意性を持っていればunspecCellに記録されている座標は消去する。

                    Invoke(followUnspecCellValueDelegate, 1);
                }
            }



            solveAnyway = false;



            if (!flag) {                            //パズルが非一意性を持っている

                // After a false result, the partly solved board cd2 is searched for an empty cell
                // with no candidates. Finding one sets flag, so GetWholeSolution0 is skipped.
                // Either way, currentData returns to cd before that decision.
                Array.Copy(cd2, currentData, gridDimension * gridDimension);

                for (int i = 0; i < gridDimension; i++) {

                    for (int j = 0; j < gridDimension; j++) {

                        if (currentData[j, i].Equals(string.Empty) && GetValueToUse(j, i).Count == 0) {
                            flag = true;
                            break;
                        }
                    }

                    if (flag) {
                        break;
                    }
                }

                Array.Copy(cd, currentData, gridDimension * gridDimension);



                if (!flag) {           //一般の盤面用一意性チェック

                    GetWholeSolution0();



                }
            }


            // placeMode 2 is the mode InspectPuzzle sets. solveUnspec being true makes later
            // InspectPuzzle calls skip GetWholeSolution.
            if (placeMode == 2) {
                solveUnspec = true;
            }

            if (!inspectMode) {

                if (placeMode0 == 5) {

                    Invoke(certificateSolutionDelegate);
                }
                else if (specMode < 0) {        //パズルの表示設定

                    Invoke(setStatusLabelDelegate, (int)status.message, "パズル解析中...");

                    GetPuzzleSolution(cd);
                    
                    Array.Copy(cd, currentData, gridDimension * gridDimension);
                }


                if (placeMode0 == 0 || placeMode0 == 4 || placeMode0 == 7) {

                    // placeMode0 values 0 and 7 reset timeCount, and 0 moves on to 4. In mode 4,
                    // the user's board cd is shown again.
                    if (placeMode0 == 0 || placeMode0 == 7) {

                        timeCount = 0;
                        
                        if (placeMode0 == 0) {
                            placeMode0 = 4;
                        }
                    }

                    if (placeMode0 == 4) {

                        Array.Copy(cd, currentData, gridDimension * gridDimension);
                    }

                    Invoke(setStatusLabelDelegate, (int)status.message, string.Format("空白マス数：{0}", emptyCell));
                    Invoke(timerEnabledDelegate, true);

                    // currentIndex steps back one cell with wrap-around before that text box is
                    // selected: with gridDimension 9, index 0 becomes 80 and index 5 becomes 4.
                    currentIndex = (currentIndex > 0 ? currentIndex - 1 : gridDimension * gridDimension - 1);
                    Invoke(selectTextBoxDelegate, currentIndex, true);
                }
                else {
                    Invoke(setStatusLabelDelegate, (int)status.message, "");
                }


                if (placeMode0 == 1) {
                    // In placeMode0 1, the board is rebuilt from tempData and PuzzleSpecMode runs
                    // on copies. NextSolution, starting from (0, 0) through count1 and count2,
                    // then supplies the next value and its cell to followNextSolutionDelegate.
                    currentData = new string[gridDimension, gridDimension];
                    Array.Copy(tempData, currentData, gridDimension * gridDimension);

                    //次のセルの数値を求める

                    PuzzleSpecMode((string[,])currentData.Clone(), (string[,])currentData.Clone());

                    s = NextSolution(ref count1, ref count2, false);

                    Invoke(followNextSolutionDelegate, s, count1, count2);
                }


                // placeMode takes placeMode0 only for modes 1, 4 and 5.
                if (placeMode0 == 1 || placeMode0 == 4 || placeMode0 == 5) {

                    placeMode = placeMode0;
                }


                //SolveButton アンロック

                Invoke(unLockButtonDelegate);

            }


            // The stopwatch is stopped here whether or not the inspect branch ran.
            if (sw != null && sw.IsRunning) {
                sw.Stop();
            }

        }

        /// <summary>
        /// 一般の盤面の解答をすべて求める
        /// </summary>
        void GetWholeSolution0() {

            // Resets the board like GetWholeSolution but leaves solveAnyway unchanged, and its
            // flag starts out false.
            unspecMode = false;

            //仮数値配置を保存する

            string[,] cd = new string[gridDimension, gridDimension];

            Array.Copy(currentData, cd, gridDimension * gridDimension);

            // emptyCount counts the editable cells that are empty on entry; a count below 21 later
            // enables an extra PuzzleSpecMode pass.
            int emptyCount = 0;



            //残り物を消去する

            for (int i = 0; i < gridDimension; i++) {

                for (int j = 0; j < gridDimension; j++) {

                    if (!isReadOnly[j + i * gridDimension]) {

                        if (currentData[j, i].Equals(string.Empty)) {

                            emptyCount++;
                        }

                        //変更不能（パズルの初期値）以外のパズル数値配置初期化

                        currentData[j, i] = solutionData[j, i] = string.Empty;
                    }

                }
            }



            bool flag = false;
            unspecCell.Clear();



            CanSpecifyCellValue(0);



            //特定できない座標リストの出力

            for (int i = 0; i < gridDimension; i++) {        //solutionButton

                for (int j = 0; j < gridDimension; j++) {

                    if (!isReadOnly[j + i * gridDimension]) {

                        if (!currentData[j, i].Equals(string.Empty)) {

                            solutionData[j, i] = currentData[j, i];
                        }
                        else {

                            unspecCell.Add(new int[] { j, i });
                        }
                    }
                }
            }


            if (unspecCell.Count > 0) {                         //配置の決まっていないセルの数値を探す

                // A new Random and a restarted sw give UnspecCellValues its 120-second budget.
                rand = new Random();

                sw.Reset();
                sw.Start();

                // p holds solved, isntUnique and isntSpecific, in that order.
                bool[] p = UnspecCellValues();



                if (p[0]) {                         //唯一解なし

                    // p[0] is set when a whole round of trial values led to no deduction, or when
                    // the time limit ends the search outside placeMode 2. FillNumberTable runs
                    // unless placeMode is 2, and saveData is cleared.
                    if (placeMode != 2) {

                        FillNumberTable();

                    }


                    flag = true;
                    Invoke(followUnspecCellValueDelegate, 0);

                    saveData = false;
                }
                else if (p[1]) {                    //唯一解

                    // p[1] with p[2] set and p[0] clear is reached when the trial search filled
                    // every cell. The scan below then looks for an editable cell that is still
                    // empty.
                    if (p[2]) {                     //可能数値が存在した


                        bool flag2 = true;

                        for (int i = 0; i < gridDimension; i++) {

                            for (int j = 0; j < gridDimension; j++) {

                                if (!isReadOnly[j + i * gridDimension] && currentData[j, i].Equals(string.Empty)) {

                                    flag2 = false;
                                    break;
                                }
                            }

                            if (!flag2) {
                                break;
                            }
                        }

                        if (!flag2) {

                            flag = PuzzleSpecMode((string[,])currentData.Clone(), new string[0, 0]);

                            Invoke(followUnspecCellValueDelegate, 1);
                        }
                        else {

                            Invoke(followUnspecCellValueDelegate, 0);

                            // With fewer than 21 empty cells on entry, PuzzleSpecMode also runs on
                            // the original board cd. solutionData is copied out and back around
                            // that call, so afterwards it holds the same values as before.
                            if (emptyCount < 21) {
                                string[,] sd = new string[gridDimension, gridDimension];

                                Array.Copy(solutionData, sd, gridDimension * gridDimension);

                                flag = PuzzleSpecMode((string[,])cd.Clone(), new string[0, 0]);

                                solutionData = new string[gridDimension, gridDimension];

                                Array.Copy(sd, solutionData, gridDimension * gridDimension);
                            }
                        }
                    }
                    else {      //可能数値がない場合：パズルはこの配置で完了してない

                        // p[1] without p[2] comes either from a first open cell with no candidates
                        // or from running out of cells to add to the trial; specMode 2 is the
                        // unsolvable state.
                        specMode = 2;
                        unspecCell.Clear();
                    }


                    if (placeMode0 == 0) {      //パズルの表示設定

                        Invoke(followIsSpecificPuzzleDelegate);
                    }
                }
                else {        //計算完了したが、解読みの際、不要な推定は自分で配置して埋めた可能性がある。

                    // This branch is reached when UnspecCellValues returns neither flag, which
                    // happens when its loop breaks on the time limit in placeMode 2 or ends on an
                    // exception. The stored solution is copied to the board and checked for gaps.
                    Array.Copy(solutionData, currentData, gridDimension * gridDimension);
                    flag = true;

                    for (int i = 0; i < gridDimension; i++) {

                        for (int j = 0; j < gridDimension; j++) {

                            if (!isReadOnly[j + i * gridDimension] && currentData[j, i].Equals(string.Empty)) {

                                flag = false;
                            }
                        }

                        if (!flag) {

                            break;
                        }
                    }



                    if (!flag) {
                        specSolved = false;
                        // specMode is set to -1 before PuzzleSpecMode so that any change it makes
                        // can be detected. After such a change, cells that disagree with
                        // solutionData are blanked.
                        specMode = -1;
                        flag = PuzzleSpecMode((string[,])currentData.Clone(), new string[0, 0]);

                        if (specMode != -1) {

                            for (int i = 0; i < gridDimension; i++) {

                                for (int j = 0; j < gridDimension; j++) {

                                    if (!currentData[j, i].Equals(solutionData[j, i])) {

                                        currentData[j, i] = string.Empty;
                                    }
                                }
                            }
                        }
                    }
                    else {

                        Invoke(followUnspecCellValueDelegate, 0);
                    }

                }
            }

            string[,] sd2 = new string[gridDimension, gridDimension];

            // If the search did not succeed, the computed board is kept in sd2 and the user's
            // board cd is put back. If that board has an empty cell with no candidates, the
            // computed board sd2 is shown instead.
            if (!flag) {

                Array.Copy(currentData, sd2, gridDimension * gridDimension);

                Array.Copy(cd, currentData, gridDimension * gridDimension);

                for (int i = 0; i < gridDimension; i++) {

                    for (int j = 0; j < gridDimension; j++) {

                        if (currentData[j, i].Equals(string.Empty) && GetValueToUse(j, i).Count == 0) {

                            flag = true;
                            break;
                        }
                    }

                    if (flag) {
                        break;
                    }
                }

                if (flag) {

                    Array.Copy(sd2, currentData, gridDimension * gridDimension);
                }
            }

        }



        /// <summary>
        /// 「spec0」以外の場合に条件で可能数値をすべて調べ、一意性を持つ解答が見つかるまでspec0を処理させる関数
        /// </summary>
        bool[] UnspecCellValues() {

            List<string> strList = GetValueToUse(unspecCell[0][0], unspecCell[0][1]);       //unspecCell[0]に記録される座標に入る可能数値リスト

            // No candidates for the first cell gives {false, true, false}, which GetWholeSolution0
            // treats as unsolvable.
            if (strList.Count == 0) {
                return new bool[3] { false, true, false };
            }

            string[,] cd = new string[gridDimension, gridDimension];

            // The base board comes from solutionData when solveAnyway is set, and from currentData
            // otherwise; every new combination restarts from it.
            if (solveAnyway) {
                Array.Copy(solutionData, cd, gridDimension * gridDimension);
            }
            else {
                Array.Copy(currentData, cd, gridDimension * gridDimension);
            }

            List<string> mixStr = new List<string>();

            // count numbers the current combination, iMax is how many cells after the first get
            // trial values, and maxCount is the number of combinations at that size: strList.Count
            // choices for the first cell times gridDimension values (1 to gridDimension) for each
            // further cell.
            int col, row, count, iMax, maxCount, bCount;
            col = row = count = bCount = 0;
            iMax = 1;
            maxCount = strList.Count * gridDimension;

            int emptyC1, emptyC2;
            emptyC1 = emptyC2 = 0;

            bool isntUnique, isntSpecific, solved, isPlaced;
            solved = isntUnique = isPlaced = false;
            // unspecMode stays true for the whole search and is reset to false just before
            // returning.
            isntSpecific = unspecMode = true;

            try {

                do {

                    // When a size is exhausted and its round made no deduction (emptyC1 is still
                    // 0), the search is marked solved and ends. Otherwise one more cell joins the
                    // trial and maxCount is multiplied by gridDimension; once every cell in
                    // unspecCell is included, isntSpecific is cleared and the search ends.
                    if (count >= maxCount) {

                        if (emptyC1 < 1) {

                            solved = true;
                            isntUnique = true;
                        }

                        if (iMax < unspecCell.Count) {

                            iMax++;
                            maxCount *= gridDimension;

                            count = emptyC1 = 0;
                        }
                        else {

                            isntSpecific = false;
                            isntUnique = true;
                        }
                    }

                    if (!isPlaced) {

                        Array.Copy(cd, currentData, gridDimension * gridDimension);

                        // count is decoded into one trial value per cell, with the last cell
                        // changing fastest. Example with gridDimension 9, strList {"3","7"} and
                        // iMax 1: count 10 gives list[1] = 10 % 9 + 1 = 2 and list[0] = 10 / 9 % 2
                        // = 1, so the first cell gets "7" and the second tries "2".
                        int[] list = new int[iMax + 1];

                        list[iMax] = count % gridDimension + 1;
                        if (iMax == 1) {
                            list[iMax - 1] = count / gridDimension % strList.Count;
                        }
                        else {

                            // With more cells, each earlier cell takes the next base-gridDimension
                            // digit of count plus one, and the first cell's index comes from what
                            // remains.
                            int n = count;
                            for (int i = list.Length - 2; 0 < i; i--) {
                                n /= gridDimension;
                                list[i] = n % gridDimension + 1;
                            }

                            list[0] = (n + 1) / gridDimension % strList.Count;
                        }

                        currentData[unspecCell[0][0], unspecCell[0][1]] = strList[list[0]];

                        List<string> valueList = GetValueToUse(unspecCell[1][0], unspecCell[1][1]);

                        // A trial value is kept only if GetValueToUse lists it for that cell. From
                        // the third cell on, one failing value clears isPlaced, and the next
                        // combination is tried.
                        if (valueList.Contains(list[1].ToString())) {

                            isPlaced = true;
                            currentData[unspecCell[1][0], unspecCell[1][1]] = list[1].ToString();
                        }

                        for (int i = 2; i < iMax + 1; i++) {

                            valueList = GetValueToUse(unspecCell[i][0], unspecCell[i][1]);

                            if (valueList.Contains(list[i].ToString())) {

                                isPlaced = true;
                                currentData[unspecCell[i][0], unspecCell[i][1]] = list[i].ToString();
                            }
                            else {
                                isPlaced = false;
                                break;
                            }
                        }

                        mixStr.Clear();
                        valueList.Clear();
                    }

                    if (isPlaced) {

                        // With the trial values placed, one deduction is attempted, scanning from
                        // cell index bCount. placeMode 2 tries techniques 0 to 4 in turn; other
                        // modes try technique 0 only.
                        string s = string.Empty;

                        if (placeMode != 2) {
                            col = bCount % gridDimension;
                            row = bCount / gridDimension;
                            s = GetSpecificCellValue(0, ref col, ref row);
                        }
                        else {

                            for (int i = 0; i < 5; i++) {

                                col = bCount % gridDimension;
                                row = bCount / gridDimension;
                                s = GetSpecificCellValue(i, ref col, ref row);

                                if (!s.Equals(string.Empty)) {
                                    break;
                                }
                            }
                        }

                        if (!s.Equals(string.Empty)) {

                            currentData[col, row] = s;

                            if (solveAnyway && !unspecMode) {

                                solutionData[col, row] = currentData[col, row];
                            }
                        }
                        else {

                            isPlaced = false;
                        }
                    }


                    // A failed step moves on to the next combination and restarts the scan at cell
                    // 0. A success is counted in emptyC1 and moves the scan start one cell on,
                    // keeping the board so the next round can deduce further.
                    if (!isPlaced) {

                        count++;
                        bCount = 0;
                    }
                    else {

                        emptyC1++;

                        bCount++;
                    }


                    // emptyC2 counts filled cells, and a full board ends the search.
                    emptyC2 = 0;

                    for (int i = 0; i < gridDimension; i++) {

                        for (int j = 0; j < gridDimension; j++) {

                            if (!currentData[j, i].Equals(string.Empty)) {
                                emptyC2++;
                            }
                        }
                    }

                    if (emptyC2 == gridDimension * gridDimension) {
                        isntUnique = true;
                    }

                    // ElapsedTicks divided by Stopwatch.Frequency gives whole seconds, so the
                    // check fires after 120 s. Outside placeMode 2 the search ends with solved
                    // set; in placeMode 2 the stopwatch restarts and the loop ends without setting
                    // any flag.
                    if (sw != null && sw.IsRunning && sw.ElapsedTicks / Stopwatch.Frequency >= 120) {
                        if (placeMode != 2) {
                            sw.Stop();
                            solved = true;
                            break;
                        }
                        else {
                            sw.Reset();
                            sw.Start();
                            break;
                        }
                    }

                } while (!isntUnique);
            }
            catch (Exception) {
            }

            unspecMode = false;

            // GetWholeSolution0 reads this order as p[0], p[1] and p[2].
            return new bool[3] { solved, isntUnique, isntSpecific };
        }


        /// <summary>
        /// 特定できない座標があったときにunspecCellを再構築する関数
        /// </summary>
        void FollowUnspecCellValue(int flags) {

            // solutionData is built from currentData when flags is 0 and from altData otherwise,
            // before currentData itself changes; unspecCell is left empty.
            unspecCell.Clear();
            bool flag = false;


            for (int i = 0; i < gridDimension; i++) {

                for (int j = 0; j < gridDimension; j++) {

                    int index = j + i * gridDimension;

                    solutionData[j, i] = flags == 0 ? currentData[j, i] : altData[j, i];

                    // Editable cells whose text box differs from the board are handled by mode. In
                    // placeMode0 1, the board cell is cleared, and the first such cell is selected
                    // and made current. In modes 4 and 5, the text box value is copied into the
                    // board.
                    if (!isReadOnly[index] && !textBox[index].Text.Equals(currentData[j, i])) {

                        if (placeMode0 == 1) {

                            currentData[j, i] = string.Empty;

                            if (!flag) {

                                SelectTextBox(index, false);

                                currentIndex = index;
                                flag = true;
                            }
                        }
                        else if (placeMode0 == 4 || placeMode0 == 5) {

                            currentData[j, i] = textBox[index].Text;
                        }

                    }
                }
            }
        }


        void InspectPuzzle() {

            // Any specMode other than -1 is shown at once. At -1, the analysis runs in placeMode 2
            // on a copy of the board.
            if (!(specMode == -1)) {

                Invoke(followIsSpecificPuzzleDelegate);
            }
            else {

                placeMode = 2;

                string[,] cd = new string[gridDimension, gridDimension];
                Array.Copy(currentData, cd, gridDimension * gridDimension);

                // GetWholeSolution is skipped once solveUnspec is set, which GetWholeSolution
                // itself does in placeMode 2.
                if (!solveUnspec) {
                    GetWholeSolution();
                }

                if (specMode < 0) {
                    GetPuzzleSolution(cd);
                }
                
                // The board saved at entry is restored before the result is shown.
                currentData = new string[gridDimension, gridDimension];
                Array.Copy(cd, currentData, gridDimension * gridDimension);

                Invoke(followIsSpecificPuzzleDelegate);
            }
        }

        void FollowIsSpecificPuzzle() {

            // This method touches the cursor and controls directly, so it has to run on the thread
            // that owns the form.
            this.Cursor = Cursors.Default;

            if (sw != null && sw.IsRunning) sw.Stop();

            if (!inspectMode) {

                // Outside inspect mode, the board returns to tempData and the message reflects
                // specMode 1 or 2. In inspect mode, PuzzleSpecLabel reports the verdict instead.
                Array.Copy(tempData, currentData, gridDimension * gridDimension);

                SetStatusLabel((int)status.time, "");

                if (specMode == 1) {

                    SetStatusLabel((int)status.message, "唯一解のマスが見つかりません。");
                }
                else if (specMode == 2) {

                    SetStatusLabel((int)status.message, "解答可能のマスが見つかりません。");
                }
                else {

                    SetStatusLabel((int)status.message, "");
                }

            }
            else {
                PuzzleSpecLabel();
            }

            // Inspect mode ends, the buttons and tool strip are re-enabled, and placeMode goes
            // back to placeMode0.
            inspectMode = false;

            ButtonEnable(true);
            SetToolStrip(true);

            placeMode = placeMode0;
        }

        void PuzzleSpecLabel() {

            // specMode 0, 1 and 2 map to unique, non-unique and unsolvable; any other value leaves
            // the text empty. The verdict goes in the time slot, and the message slot is cleared.
            string s = string.Empty;

            if (specMode == 0) {
                s = "唯一解パズル";
            }
            else if (specMode == 1) {
                s = "非唯一解パズル";
            }
            else if (specMode == 2) {
                s = "解答不能";
            }

            SetStatusLabel((int)status.message, "");
            SetStatusLabel((int)status.time, s);
        }


        /// <summary>
        /// specificCellValue()を利用して、currentDataの空きマスにすべき数値をすべて調べる関数
        /// </summary>
        /// <returns>解けたセルの数</returns>
        int CanSpecifyCellValue(int index) {

            // col and row persist across rounds, so each scan resumes at the cell just filled.
            int col, row, count = 0;
            col = row = 0;

            bool breakFlag = false;

            string s;

            // index 1 enables techniques 0 to 4; any other value uses technique 0 only.
            int max = index == 1 ? 5 : 1;

            do {

                breakFlag = false;

                // After more than one advanced step has been counted, index 1 falls back to
                // technique 0 only.
                if (index == 1 && hardCount > 1) {
                    max = 1;
                }

                // Techniques are tried in order, and the first value found is placed; the round
                // then restarts from technique 0. A round that finds no value ends the loop.
                for (int i = 0; i < max; i++) {

                    s = GetSpecificCellValue(i, ref col, ref row);

                    if (!s.Equals(string.Empty)) {

                        // hardCount counts values that needed a technique above 0, and only in
                        // placeMode 0 or 3.
                        if (i > 0) {
                            if (placeMode == 0 || placeMode == 3) {
                                hardCount++;

                            }
                        }

                        currentData[col, row] = s;



                        breakFlag = true;

                        count++;

                        break;
                    }
                }

            } while (breakFlag);

            // The result is the number of cells filled, and 0 means nothing could be deduced.
            return count;
        }

        /// <summary>
        /// パズルに数値を推測して入れるロジック
        /// </summary>
        /// <param name="flags">推測のパターン（0：特定のブロック格納数値以外かつ列または行格納数値以外かつ特定のセル格納数値以外、1：特定のブロック格納数値以外なしに1つのブロック以外の2つの列格納数値以外と1つの列格納数値以外の行格納数値以外、2：特定のブロック格納数値以外なしに1つのブロック以外の1つの列格納数値以外と1つの列格納数値以外の行格納数値以外、3：特定のブロック格納数値以外なしに1つのブロック以外の2つの列格納数値以外、4：特定のブロック格納数値以外なしに1つのブロック以外の1つの列格納数値以外）</param>
        /// <param name="col">座標移動：列要素</param>
        /// <param name="row">座標移動：行要素</param>
        string GetSpecificCellValue(int flags, ref int col, ref int row) {

            string strReturn = string.Empty;



            int count = 0;

            // num is the row-major index of the scan position, starting at (col, row).
            int num = col + row * gridDimension;

            do {

                // With solveAnyway set and unspecMode clear, each filled cell the scan passes is
                // copied into solutionData.
                if (solveAnyway && !unspecMode && !currentData[col, row].Equals(string.Empty) && !solutionData[col, row].Equals(currentData[col, row])) {

                    solutionData[col, row] = currentData[col, row];
                }



                // Only empty cells are tested. flags picks the technique, and any value outside 0
                // to 4 leaves strReturn empty.
                if (currentData[col, row] != null && currentData[col, row].Equals(string.Empty)) {

                    switch (flags) {

                        case 0:
                            strReturn = SpecificCellValue(col, row); break;

                        case 1:
                            strReturn = SpecificCellValue1(col, row); break;

                        case 2:
                            strReturn = SpecificCellValue2(col, row); break;

                        case 3:
                            strReturn = SpecificCellValue3(col, row); break;

                        case 4:
                            strReturn = SpecificCellValue4(col, row); break;
                    }

                    // On a result, the loop stops with col and row at the solved cell, and the
                    // caller writes the value there.
                    if (!strReturn.Equals(string.Empty)) {
                        break;
                    }
                }

                num++;


                // The scan wraps from the last cell to the first: with gridDimension 9, index 80
                // moves to 0. After gridDimension * gridDimension steps without a result, col and
                // row are back at the start cell and an empty string is returned.
                if (num == gridDimension * gridDimension) {
                    num = 0;
                }

                col = num % gridDimension;
                row = num / gridDimension;

                count++;
            } while (count < gridDimension * gridDimension);


            return strReturn;

        }

        #endregion  //メソッド

    }
}
