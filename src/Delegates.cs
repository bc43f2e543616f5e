/*
 * Each signature has to match the Form1 method it is built from, since delegate creation checks
 * parameter and return types. Control.Invoke then runs that method on the UI thread and blocks the
 * worker until it returns.
 */
using System.Collections.Generic;
using System.Drawing;

namespace NumPlace
{
    // Form1 の処理をワーカースレッドから Invoke で呼び出すためのデリゲート
    delegate void ResetNumberTableDelegate(int flags);
    delegate void SetStatusLabelDelegate(int flags, string str);
    delegate void SelectTextBoxDelegate(int index, bool select);
    delegate void FollowPlaceNumberDelegate(List<Point> list);
    delegate void FollowNextSolutionDelegate(string value, int col, int row);
    delegate void CertificateSolutionDelegate();
    delegate void UnLockButtonDelegate();
    delegate void FollowIsSpecificPuzzleDelegate();
    delegate void FollowUnspecCellValueDelegate(int flags);
    delegate void ButtonEnableDelegate(bool enable);
    delegate void SetToolStripDelegate(bool normal);
    delegate void TimerEnabledDelegate(bool enable);
    delegate void ShowMsgBoxDelegate(string str);
}
