/*
 * Computes the rectangles for the video cells of a call view and pushes them, with each cell's
 * stream data, to the cell controls. GetLayoutElemsPos rebuilds mlayoutAreaList on a coordinate
 * space from 0 to 840 on both axes. The layout it picks depends on content sending, the
 * content-receive mode, the gallery flag and mLayoutNumber, and it resets the grid aspect ratio
 * through UpdateVideoGridLayout. DrawRemoteVideoLayout then walks that list: remote cell i
 * (control "videoCell" + i) gets area entry i+1 and mCurrentStreamInfo.layoutInfos[i], and a tip
 * pass is queued for afterwards. AnalyzeLayoutChangedInfo reorders an incoming layout in place so
 * that participants keep their old cell index, and it clears cells the new layout drops.
 * GetLayoutMode builds a layout name from the same conditions and sets mAiMode as a side effect.
 */
using log4net;
using Newtonsoft.Json;
using NemoClient.View.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Threading;
using WinXYSDK;


namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        //获取通话层layout的坐标和宽高
        private void GetLayoutElemsPos()
        {
            // The list is rebuilt from scratch on each call, and the ratio is reset to 16:9 before
            // any branch runs. Branches that need another ratio override it afterwards, so the
            // last UpdateVideoGridLayout call wins.
            mlayoutAreaList.Clear();
            UpdateVideoGridLayout((float)16 / (float)9);
            // Branch order matters: content sending is tested before content receiving, and the
            // gallery flag is only read when neither is set.
            if (DataManager.GetInstance().IsContentSnd)
            {//ContentSnd Mode
                //原来是plus1，因为接收侧layout数量有-1操作
                var rank = mLayoutNumber > 4 ? 4 : mLayoutNumber; //保持最多4个尺寸不变
                // rank caps the grid at four cells, so five or more streams still get 2x2. For
                // example, 3 gives 2 columns by 2 rows, and 2 gives 2 by 1, which makes
                // GetVideoRank switch the ratio to 32:9.
                GetVideoRank(rank, out int cols, out int rows);
                CalcRowColumnDirection(rank, rows, cols);
            }
            else if (DataManager.GetInstance().IsContentRecv)
            {
                // Any ContentMode value other than the three named ones falls through to the last
                // else.
                var ContentMode = DataManager.GetInstance().ContentRecvLayoutMode;

                // Content-priority is laid out with active-priority. GetLayoutMode names both
                // "LecturerMode_…", with C for content and A for active.
                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY || ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                {//Multi_Pic_Active_High_priority
                    // Entries are (first coordinate, second coordinate, width, height), and the
                    // order of the Add calls is the contract. DrawRemoteVideoLayoutElem gives
                    // remote cell i the entry at i+1, so entry 0 is left out of remote drawing
                    // unless the list holds a single entry.
                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                // One stream gets the whole 840 area. With a single entry,
                                // DrawRemoteVideoLayout draws no remote cell, because its loop
                                // stops before Count - 1.
                                LayoutElemArea area = new LayoutElemArea(0, 0, 840, 840);
                                mlayoutAreaList.Add(area);
                                break;
                            }
                        case 2:
                            {
                                // 64/27 is 16/9 scaled by 4/3, about 2.37. It replaces the 16:9
                                // set at the top for an 840x630 area over a 210-high strip.
                                UpdateVideoGridLayout(64.0f / 27.0f);
                                // Only the order differs between the modes. In content mode remote
                                // cell 0 gets the 840x630 area as entry 1; in active mode it gets
                                // the 280x210 slot and the large area becomes entry 0. This case
                                // has no mBCameraMax swap.
                                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY) //content mode
                                {
                                    LayoutElemArea area_camera = new LayoutElemArea(0, 630, 280, 210);
                                    mlayoutAreaList.Add(area_camera);
                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 630);
                                    mlayoutAreaList.Add(area_content);
                                }
                                else //active mode
                                {
                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 630);
                                    mlayoutAreaList.Add(area_content);

                                    LayoutElemArea area_camera = new LayoutElemArea(0, 630, 280, 210);
                                    mlayoutAreaList.Add(area_camera);
                                }

                                break;
                            }
                        case 3:
                        case 4:
                            {
                                UpdateVideoGridLayout(64.0f / 27.0f);
                                // The strip holds three 280x210 slots at 0, 280 and 560, so the
                                // four entries tile 840 by 840 exactly: 630 + 210 = 840 one way
                                // and 3 x 280 = 840 the other.
                                LayoutElemArea area_camera_down = new LayoutElemArea(0, 630, 280, 210);
                                mlayoutAreaList.Add(area_camera_down);

                                // Content mode yields [(0,630), large, (280,630), (560,630)] and
                                // active mode [(0,630), (280,630), large, (560,630)]. With three
                                // streams only cells 0 and 1 are drawn, so entry 3 is not reached.
                                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY) //content mode
                                {
                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 630);
                                    mlayoutAreaList.Add(area_content);

                                    LayoutElemArea area_camera_up = new LayoutElemArea(280, 630, 280, 210);
                                    mlayoutAreaList.Add(area_camera_up);
                                }
                                else //active mode
                                {
                                    LayoutElemArea area_camera_up = new LayoutElemArea(280, 630, 280, 210);
                                    mlayoutAreaList.Add(area_camera_up);

                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 630);
                                    mlayoutAreaList.Add(area_content);
                                }

                                LayoutElemArea area_camera_right = new LayoutElemArea(560, 630, 280, 210);
                                mlayoutAreaList.Add(area_camera_right);

                                // mBCameraMax trades entry 0, which remote drawing leaves out,
                                // with entry 1, which remote cell 0 receives. For example, in
                                // content mode entry 0 becomes the 840x630 area and cell 0 gets
                                // (0,630,280,210).
                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }

                        case 5:
                            {
                                // Five entries: a 630x630 area at (0,105) and four 210 squares at
                                // 630 on the first axis, at 0, 210, 420 and 630 on the second.
                                // 840/8 = 105 places the large area's span at 105..735.
                                LayoutElemArea area_camera_right = new LayoutElemArea(840 - 210, 0, 210, 210);
                                mlayoutAreaList.Add(area_camera_right);

                                // In content mode the large area is entry 1, drawn as cell 0; in
                                // active mode it is entry 2, drawn as cell 1.
                                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY) //content mode
                                {
                                    LayoutElemArea area_content = new LayoutElemArea(0, 840 / 8, 630, 630);
                                    mlayoutAreaList.Add(area_content);

                                    LayoutElemArea area_camera_up = new LayoutElemArea(840 - 210, 210, 210, 210);
                                    mlayoutAreaList.Add(area_camera_up);
                                }
                                else //active mode
                                {
                                    LayoutElemArea area_camera_up = new LayoutElemArea(840 - 210, 210, 210, 210);
                                    mlayoutAreaList.Add(area_camera_up);

                                    LayoutElemArea area_content = new LayoutElemArea(0, 840 / 8, 630, 630);
                                    mlayoutAreaList.Add(area_content);
                                }

                                LayoutElemArea area_camera_rm = new LayoutElemArea(840 - 210, 420, 210, 210);
                                mlayoutAreaList.Add(area_camera_rm);

                                LayoutElemArea area_camera_rd = new LayoutElemArea(840 - 210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_rd);

                                // Same swap rule as the three-and-four case, applied to whatever
                                // the mode placed at 0 and 1.
                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }
                        default:
                            {
                                // Six or more streams, and any count not listed (including 0 or
                                // less), get eight entries. These are a 630x630 area at (0,0) and
                                // seven 210 squares forming an L at 630 on either axis, e.g.
                                // 840-210-210 = 420. Only cells 0 to 6 are drawn, which matches
                                // the i >= 7 guard in DrawRemoteVideoLayoutElem.
                                LayoutElemArea area_camera = new LayoutElemArea(840 - 210, 0, 210, 210);
                                mlayoutAreaList.Add(area_camera);

                                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY) //content mode
                                {
                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 630, 630);
                                    mlayoutAreaList.Add(area_content);

                                    LayoutElemArea area_camera_right = new LayoutElemArea(840 - 210, 210, 210, 210);
                                    mlayoutAreaList.Add(area_camera_right);
                                }
                                else //active mode
                                {
                                    LayoutElemArea area_camera_right = new LayoutElemArea(840 - 210, 210, 210, 210);
                                    mlayoutAreaList.Add(area_camera_right);

                                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 630, 630);
                                    mlayoutAreaList.Add(area_content);
                                }

                                LayoutElemArea area_camera_right_down = new LayoutElemArea(840 - 210, 840 - 210 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_right_down);

                                LayoutElemArea area_camera_down1 = new LayoutElemArea(840 - 210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_down1);

                                LayoutElemArea area_camera_down2 = new LayoutElemArea(420, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_down2);

                                LayoutElemArea area_camera_down3 = new LayoutElemArea(210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_down3);

                                LayoutElemArea area_camera_down4 = new LayoutElemArea(0, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_camera_down4);

                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }
                    }
                }
                else if (ContentMode == UILayoutContentRecvMode.TWO_PIC_PIP) //UILayoutContentRecvMode.TWO_PIC_PIP
                {
                    // With two streams the first entry is a 105x105 square at the origin (840/8 =
                    // 105); otherwise it is a 210 square at (630,0).
                    if (mLayoutNumber == 2)
                    {
                        LayoutElemArea area_content = new LayoutElemArea(0, 0, 840 / 8, 840 / 8);
                        mlayoutAreaList.Add(area_content);
                    }
                    else
                    {
                        LayoutElemArea area_camera = new LayoutElemArea(840 - 210, 0, 210, 210);
                        mlayoutAreaList.Add(area_camera);
                    }

                    // Every count puts the full 840 area at entry 1, so remote cell 0 spans the
                    // whole view. Counts above 1 add a 210 square at (630,0) for cell 1 (840*3/4 =
                    // 630). Two streams give [(0,0,105,105), full, (630,0,210,210)].
                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 840);
                                mlayoutAreaList.Add(area_content);
                                break;
                            }
                        default:
                            {
                                LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 840);
                                mlayoutAreaList.Add(area_content);

                                LayoutElemArea area_camera_right = new LayoutElemArea(840 * 3 / 4, 0, 210, 210);
                                mlayoutAreaList.Add(area_camera_right);
                                break;
                            }
                    }
                }
                else if (ContentMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // Two entries only: the 105 square as entry 0 and the full area for remote
                    // cell 0. DrawRemoteVideoLayoutElem rejects any index of 1 or more in this
                    // mode.
                    LayoutElemArea area_content_pip = new LayoutElemArea(0, 0, 840 / 8, 840 / 8);
                    mlayoutAreaList.Add(area_content_pip);

                    LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 840);
                    mlayoutAreaList.Add(area_content);
                }
                else
                {//UILayoutContentRecvMode.NONE

                    // Two streams skip the 105 square, so their list holds just the two halves.
                    // Every other count keeps the square at entry 0. Either way remote cell 0 gets
                    // (0,0,840,420) and cell 1, when drawn, gets (0,420,840,420).
                    if (mLayoutNumber != 2)
                    {
                        LayoutElemArea area_content = new LayoutElemArea(0, 0, 840 / 8, 840 / 8);
                        mlayoutAreaList.Add(area_content);
                    }

                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                LayoutElemArea area_content = new LayoutElemArea(0, 0, 840, 840);
                                mlayoutAreaList.Add(area_content);
                                break;
                            }
                        default:
                            {
                                // Two 840 by 420 halves with the ratio set to 32:9, twice 16:9.
                                UpdateVideoGridLayout((float)32 / (float)9);
                                if (mLayoutNumber == 2)
                                {
                                    LayoutElemArea area_1 = new LayoutElemArea(0, 840 / 2, 840, 840 / 2);
                                    mlayoutAreaList.Add(area_1);

                                    LayoutElemArea area_0 = new LayoutElemArea(0, 0, 840, 840 / 2);
                                    mlayoutAreaList.Add(area_0);
                                }
                                else
                                {
                                    LayoutElemArea area_0 = new LayoutElemArea(0, 0, 840, 840 / 2);
                                    mlayoutAreaList.Add(area_0);

                                    LayoutElemArea area_1 = new LayoutElemArea(0, 840 / 2, 840, 840 / 2);
                                    mlayoutAreaList.Add(area_1);
                                }
                                break;
                            }
                    }
                }
            }
            else
            {
                //为了兼容ncu3.5上勾選LayоutGallery 导致的全部终端为electric状态的情况
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    // Gallery lays out mLayoutNumber cells on an even grid with no cap, unlike the
                    // content-send branch. For example, 9 gives a 3x3 grid of 280 squares, while
                    // 10 gives 4 columns by 3 rows, so twelve entries are produced for ten
                    // streams.
                    GetVideoRank(mLayoutNumber, out int columnNum, out int rowNum);
                    CalcRowColumnDirection(mLayoutNumber, rowNum, columnNum);
                }
                else
                {
                    // The count only selects which fixed rectangle set is used; for example, two,
                    // three and four streams all get the same four entries.
                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                LayoutElemArea area = new LayoutElemArea(0, 0, 840, 840);
                                mlayoutAreaList.Add(area);
                                break;
                            }
                        case 2:
                        case 3:
                        case 4:
                            {
                                // Same four rectangles and ratio as the multi-picture
                                // three-and-four case in its content order.
                                UpdateVideoGridLayout(64.0f / 27.0f);
                                LayoutElemArea area_0 = new LayoutElemArea(0, 630, 280, 210);
                                mlayoutAreaList.Add(area_0);
                                LayoutElemArea area_1 = new LayoutElemArea(0, 0, 840, 630);
                                mlayoutAreaList.Add(area_1);
                                LayoutElemArea area_2 = new LayoutElemArea(280, 630, 280, 210);
                                mlayoutAreaList.Add(area_2);
                                LayoutElemArea area_3 = new LayoutElemArea(560, 630, 280, 210);
                                mlayoutAreaList.Add(area_3);

                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }
                        case 5:
                            {
                                // Same five rectangles as the multi-picture five-stream case in
                                // its content order.
                                LayoutElemArea area_0 = new LayoutElemArea(840 - 210, 0, 210, 210);
                                mlayoutAreaList.Add(area_0);
                                LayoutElemArea area_1 = new LayoutElemArea(0, 840 / 8, 630, 630);
                                mlayoutAreaList.Add(area_1);
                                LayoutElemArea area_2 = new LayoutElemArea(840 - 210, 210, 210, 210);
                                mlayoutAreaList.Add(area_2);
                                LayoutElemArea area_3 = new LayoutElemArea(840 - 210, 420, 210, 210);
                                mlayoutAreaList.Add(area_3);
                                LayoutElemArea area_4 = new LayoutElemArea(840 - 210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_4);
                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }
                        case 6:
                        case 7:
                        case 8:
                            {
                                // Eight entries: a 630x630 area at (0,0) and seven 210 squares in
                                // an L. With six streams only cells 0 to 4 are drawn.
                                LayoutElemArea area_0 = new LayoutElemArea(840 - 210, 0, 210, 210);
                                mlayoutAreaList.Add(area_0);
                                LayoutElemArea area_1 = new LayoutElemArea(0, 0, 840 - 210, 840 - 210);
                                mlayoutAreaList.Add(area_1);
                                LayoutElemArea area_2 = new LayoutElemArea(840 - 210, 210, 210, 210);
                                mlayoutAreaList.Add(area_2);
                                LayoutElemArea area_3 = new LayoutElemArea(840 - 210, 420, 210, 210);
                                mlayoutAreaList.Add(area_3);
                                LayoutElemArea area_4 = new LayoutElemArea(840 - 210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_4);
                                LayoutElemArea area_5 = new LayoutElemArea(420, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_5);
                                LayoutElemArea area_6 = new LayoutElemArea(210, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_6);
                                LayoutElemArea area_7 = new LayoutElemArea(0, 840 - 210, 210, 210);
                                mlayoutAreaList.Add(area_7);
                                if (mBCameraMax)
                                {
                                    var tmp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = tmp;
                                }
                                break;
                            }
                        default:
                            {
                                // Nine or more streams, and counts below 1, get a 3x3 grid of 280
                                // squares (840/3 = 280), with entry 0 at (560,0). The rest are
                                // listed with the second coordinate varying fastest. There is no
                                // mBCameraMax swap here, and beyond nine streams only cells 0 to 7
                                // are drawn because the list has nine entries.
                                LayoutElemArea area_0 = new LayoutElemArea(840 - 280, 0, 280, 280);
                                mlayoutAreaList.Add(area_0);
                                LayoutElemArea area_1 = new LayoutElemArea(0, 0, 280, 280);
                                mlayoutAreaList.Add(area_1);
                                LayoutElemArea area_2 = new LayoutElemArea(0, 280, 280, 280);
                                mlayoutAreaList.Add(area_2);
                                LayoutElemArea area_3 = new LayoutElemArea(0, 840 - 280, 280, 280);
                                mlayoutAreaList.Add(area_3);
                                LayoutElemArea area_4 = new LayoutElemArea(280, 0, 280, 280);
                                mlayoutAreaList.Add(area_4);
                                LayoutElemArea area_5 = new LayoutElemArea(280, 280, 280, 280);
                                mlayoutAreaList.Add(area_5);
                                LayoutElemArea area_6 = new LayoutElemArea(280, 840 - 280, 280, 280);
                                mlayoutAreaList.Add(area_6);
                                LayoutElemArea area_7 = new LayoutElemArea(840 - 280, 280, 280, 280);
                                mlayoutAreaList.Add(area_7);
                                LayoutElemArea area_8 = new LayoutElemArea(840 - 280, 840 - 280, 280, 280);
                                mlayoutAreaList.Add(area_8);
                                break;
                            }
                    }
                }
            }
        }

        //Calculate Video cell's rows and columns with int number
        private void CalcRowColumn(int v, out int column, out int row)
        {
            // Two is special-cased to 2 columns by 1 row, and a perfect square gives an n x n
            // grid. Otherwise columns are floor(sqrt v)+1 and rows floor(sqrt v), plus one row
            // when that is too small. For example, 5 and 6 give 3x2, 7 and 8 give 3x3, and 10
            // gives 4x3.
            var tmp = Math.Sqrt(v);

            // 2*1 ratio for 2 cells
            if (v == 2)
            {
                column = 2;
                row = 1;
                return;
            }

            // A whole square root, e.g. for 4 or 9, means a square grid; v = 1 gives 1x1 and v = 0
            // gives 0x0 here.
            if (tmp % 1 == 0)
            {
                //array is regular polygon
                column = (int)tmp;
                row = (int)tmp;
                return;
            }

            int intValue = (int)(Math.Floor(tmp));
            column = intValue + 1;
            row = intValue;
            // n+1 by n covers counts up to n*(n+1); above that an extra row is needed. For
            // example, with 7, 3 x 2 = 6 < 7, so rows become 3.
            if (column * row < v)
            {
                row = row + 1;//(5,6,7,8)
                return;
            }
        }

        //Calculate VideoRank with cells' number
        private void GetVideoRank(int v, out int column, out int row)
        {
            CalcRowColumn(v, out column, out row);

            // The ratio keeps each cell at 16:9. A 3x2 grid gives 48/18 = 8/3, which is applied.
            // Square grids give the same correctly rounded float as 16/9, so the ratio is left as
            // set.
            var videoRatio = (float)(column * 16) / (float)(row * 9);
            if (videoRatio != (float)16 / (float)9)
            {
                UpdateVideoGridLayout(videoRatio);
            }
        }

        //存放按方向显示的每个方格的位置
        private void CalcRowColumnDirection(int peopleNumber, int row, int col)
        {
            int tmpX;
            int tmpY;
            int tmpWidth;
            int tmpHeight;

            // A 1x1 grid yields one full 840 area. Callers pass rows before columns, the reverse
            // of GetVideoRank's out order.
            if (row == col && row == 1)
            {
                tmpX = tmpY = 0;
                tmpWidth = tmpHeight = 840;
                LayoutElemArea area = new LayoutElemArea(tmpX, tmpY, tmpWidth, tmpHeight);
                mlayoutAreaList.Add(area);
                return;
            }

            // Each cell becomes an entry whose first coordinate steps by 840/row with the row
            // index i and whose second steps by 840/col with the column index j.
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    // For three people on a 2x2 grid, row 0 is replaced by one 420 square at
                    // (0,210) and the inner loop breaks. The result is three entries: [(420,0),
                    // (0,210), (420,420)].
                    if (peopleNumber == 3 && i == 0)
                    {
                        tmpX = 0;
                        tmpY = 210;
                        tmpWidth = 420;
                        tmpHeight = 420;
                        LayoutElemArea area_ = new LayoutElemArea(tmpX, tmpY, tmpWidth, tmpHeight);
                        mlayoutAreaList.Add(area_);
                        break;
                    }

                    tmpX = i * 840 / row;
                    tmpY = j * 840 / col;
                    tmpWidth = 840 / row;
                    tmpHeight = 840 / col;
                    LayoutElemArea area = new LayoutElemArea(tmpX, tmpY, tmpWidth, tmpHeight);

                    // The first cell of the last row is inserted at index 0, which makes it the
                    // entry remote drawing leaves out. For example, four people yield [(420,0),
                    // (0,0), (0,420), (420,420)], and 2 columns by 1 row yield [(0,0,840,420),
                    // (0,420,840,420)].
                    if (i + 1 == row && j == 0)
                    {//index last row && col == 0
                        mlayoutAreaList.Insert(0, area);
                        log.Info("CalcRowColumnDirection camare is " + JsonUtil.toJson(area));
                    }
                    else
                    {
                        mlayoutAreaList.Add(area);
                    }
                }
            }
        }

        //Get layout mode according to layout number and recv content mode
        private string GetLayoutMode(int layoutNumber)
        {
            // Follows the same branch order as GetLayoutElemsPos but groups counts its own way.
            // mAiMode is reset to empty and then set only in the gallery (counts 1 to 4) and
            // lecturer branches, so it is overwritten on every call.
            string name = string.Empty;
            mAiMode = "";
            if (DataManager.GetInstance().IsContentSnd)
            {//ContentSnd Mode
                name = "ContentSend_";
                switch (layoutNumber)
                {
                    case 1:
                    case 2:
                    case 3:
                        name += layoutNumber.ToString();
                        break;
                    //4 路视频NCU会发送ContenSnd消息，目前只有3*280的布局返回，直接使用默认布局。
                    default:
                        // Counts of 4 and above, and 0 or less, map to ContentSend_default.
                        name += "default";
                        break;
                }
            }
            else if (DataManager.GetInstance().IsContentRecv)
            {//ContentRecv Mode
                name = "ContentRecv_";
                var ContentMode = DataManager.GetInstance().ContentRecvLayoutMode;
                if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY || ContentMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)//UILayoutContentRecvMode.MULTI_PIC
                {
                    // In the two multi-picture modes the ContentRecv_ prefix is replaced, not
                    // extended; for example, active priority with 3 streams gives
                    // LecturerMode_A_2_3_4.
                    name = "LecturerMode_C_";
                    if (ContentMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                    {
                        name = "LecturerMode_A_";
                    }

                    switch (layoutNumber)
                    {
                        case 1:
                        case 5:
                            name += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            name += "2_3_4";
                            break;
                        case 6:
                        case 7:
                        case 8:
                            name += "6_7_8";
                            break;
                        default:
                            name += "default";
                            break;
                    }

                }
                else if (ContentMode == UILayoutContentRecvMode.TWO_PIC_PIP) //UILayoutContentRecvMode.TWO_PIC_PIP
                {
                    // One stream gives ContentRecv_TWO_PIC_PIP_1; any other count gives
                    // ContentRecv_TWO_PIC_PIP_default.
                    name += "TWO_PIC_PIP_";
                    switch (layoutNumber)
                    {
                        case 1:
                            name += layoutNumber.ToString();
                            break;
                        default:
                            name += "default";
                            break;
                    }
                }
                else if (ContentMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // Content-only ignores the count and always gives ContentRecv_CONTENT_ONLY.
                    name += "CONTENT_ONLY";
                }
                else
                {//UILayoutContentRecvMode.NONE
                    // Receiving with no picture mode gives ContentRecv_1 for one stream and
                    // ContentRecv_default otherwise.
                    switch (layoutNumber)
                    {
                        case 1:
                            name += layoutNumber.ToString();
                            break;
                        default:
                            name += "default";
                            break;
                    }
                }
            }
            else
            {
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    name = "GalleryMode_";
                    // Counts 1 to 4 get their own names and set mAiMode. 5 and 6 share one name,
                    // and 7, 8 and every other count fall to default, leaving mAiMode empty.
                    switch (layoutNumber)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            name += layoutNumber.ToString();
                            mAiMode = "gallary";
                            break;
                        case 5:
                        case 6:
                            name += "5_6";
                            break;
                        case 8:
                        default:
                            name += "default";
                            break;
                    }
                }
                else
                {
                    name = "LecturerMode_";
                    mAiMode = "lecture";
                    // The groups 1, 2-4, 5, 6-8 and default follow the non-gallery cases of
                    // GetLayoutElemsPos.
                    switch (layoutNumber)
                    {
                        case 1:
                            name += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            name += "2_3_4";
                            break;
                        case 5:
                            name += "5";
                            break;
                        case 6:
                        case 7:
                        case 8:
                            name += "6_7_8";
                            break;
                        default:
                            name += "default";
                            break;
                    }
                }
            }
            return name;
        }

        //Draw the remote videos layout
        private void DrawRemoteVideoLayout()
        {
            // Drawing needs at least one area entry and at least one layout entry; otherwise
            // nothing is drawn and no tip pass is queued.
            if (mlayoutAreaList == null || mCurrentStreamInfo == null)
            {
                log.Info("---layout---: mlayoutAreaList is null or mStreamInfo is null ");
                return;
            }
            if (mlayoutAreaList.Count <= 0 || mCurrentStreamInfo?.layoutInfos == null || mCurrentStreamInfo.layoutInfos.Length == 0)
            {
                log.Info("---layout---: DrawRemoteVideoLayout layoutAreaList or layoutStreamInfo.layoutInfos not allow ");
                return;
            }

            //先完成一次布局绘制，最后执行一次弹条，vc类型不执行
            bool delayPopWin = true;

            // Cell i uses area entry i+1, so the loop stops one short of both the area count and
            // mLayoutNumber. For example, four lecturer entries with mLayoutNumber 4 draw cells 0,
            // 1 and 2.
            for (var i = 0; i < mlayoutAreaList.Count - 1 && i < mLayoutNumber - 1; i++)
            {
                DrawRemoteVideoLayoutElem(i, delayPopWin);
            }

            if (delayPopWin)
            {
                // BeginInvoke queues the tip pass on the UI dispatcher rather than running it now.
                // It runs after the current work returns and reads whatever layout state is
                // current at that time.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => OnPopAndShowWindow()));//延遲顯示開啔小窗提示窗
            }
        }

        /// <summary>
        /// Shows the name, mute and watermark tips that DrawRemoteVideoLayout held back with delayPopWin,
        /// with the values UpdateLayoutCell gives them; a cell not in the window shows none.
        /// </summary>
        private void OnPopAndShowWindow()
        {
            // Tips are shown only in the normal window; any other mode returns before a cell is
            // touched.
            if (WindowShowMode != WindowMode.NormalWindow || mCurrentStreamInfo?.layoutInfos == null)
                return;
            // pipMode reads ContentRecvLayoutMode alone, without checking IsContentRecv.
            bool pipMode = DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP;
            // Bounded like the drawing loop and also by layoutInfos.Length, because the layout can
            // change between queuing and running.
            for (var i = 0; i < mlayoutAreaList.Count - 1 && i < mLayoutNumber - 1 && i < mCurrentStreamInfo.layoutInfos.Length; i++)
            {
                UILayoutResultElementManaged info = mCurrentStreamInfo.layoutInfos[i];
                // The decoded name is passed only for a cell in STATE_READY. Watermark text is
                // passed only for the local session while the apparent watermark is on. The last
                // argument is null for a cell that is not ready; otherwise it is true only for a
                // content cell in picture-in-picture mode.
                bool ready = info.layoutState == LayoutVideoStateManaged.STATE_READY;
                string watermarkText = info.sessionType == AVSessionTypeManaged.AV_LOCAL_SESSION && NemoClient.Util.WatermarkUtil.IsShowApparentWatermark()
                    ? NemoClient.Util.WatermarkUtil.GetApparentWatermarkText(true) : null;
                // A missing videoCell yields null from GetBorderFromList, and the null-conditional
                // call then skips that cell.
                GetBorderFromList("videoCell" + i)?.UpdateTipState(pipMode && !LayoutResultHelper.IsContent(info),
                    ready ? UICommons.Base.Utils.DecodeBase64String(info.remoteName) : null, info.isAudioMute, watermarkText,
                    ready ? pipMode && LayoutResultHelper.IsContent(info) : (bool?)null);
            }
        }

        //Draw the remote videos layout elem
        private void DrawRemoteVideoLayoutElem(int i, bool delayPopWin = false)
        {
            // Guards run in this order: content sending allows only cells 0 to 2; the area list
            // must hold index i; content receiving allows cells 0 to 6; and content-only allows
            // cell 0 alone. Each rejection logs and returns without touching the cell.
            if (DataManager.GetInstance().IsContentSnd && !(i < 3))
            {
                log.Error("-------layout------: DrawRemoteVideoLayoutElem out of range i: " + i.ToString());
                return;
            }
            if (mlayoutAreaList == null || mCurrentStreamInfo == null)
            {
                log.Error("-------layout------: DrawRemoteVideoLayoutElem - mlayoutAreaList is null or mStreamInfo is null");
                return;
            }
            log.Info("-------layout------: drawremotelayout[" + i.ToString() + "], mlayoutAreaList.Count=" + mlayoutAreaList.Count.ToString());

            if (mlayoutAreaList.Count - 1 < i)
            {
                log.Error("-------layout------: mlayoutAreaList count < index");
                return;
            }
            if (DataManager.GetInstance().IsContentRecv && i >= 7)
            {
                log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i.ToString());
                return;
            }
            if (DataManager.GetInstance().IsContentRecv
                && DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY
                && i >= 1)
            {
                log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i.ToString());
                return;
            }

            //Get the remoteName of this elem
            var remoteName = string.Empty;
            if (mCurrentStreamInfo.layoutInfos != null
                && mCurrentStreamInfo.layoutInfos.Length != 0
                && !string.IsNullOrEmpty(mCurrentStreamInfo.layoutInfos[i].remoteName))
            {
                var byteArray = Convert.FromBase64String(mCurrentStreamInfo.layoutInfos[i].remoteName);
                var encoding = new UTF8Encoding(false);
                remoteName = encoding.GetString(byteArray);
            }

            //Set information of this elem
            string name = "videoCell" + i.ToString();
            // border is null when no cell has this name. The updates below use ?. and the content
            // branch tests it, so a missing cell still reaches UpdateLayoutImageItem as null.
            LayoutCell border = GetBorderFromList(name);
            if (mCurrentStreamInfo.layoutInfos == null || mCurrentStreamInfo.layoutInfos.Length == 0) return;
            // Cell contents are updated only in the normal window. The MiniWindow comparisons
            // inside this block evaluate to false, because this test already requires
            // NormalWindow.
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                // Content_Pip mode
                if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP
                    && !LayoutResultHelper.IsContent(mCurrentStreamInfo.layoutInfos[i]))
                {
                    // In picture-in-picture receive mode, a non-content cell is updated with true
                    // and isPIP set, and the content cell with displayNameLeftTop set. Every other
                    // case uses the plain call.
                    border?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], true, delayPopWin: delayPopWin, isPIP: true);
                }
                else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP
                && LayoutResultHelper.IsContent(mCurrentStreamInfo.layoutInfos[i]))
                {
                    border?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], (WindowShowMode == WindowMode.MiniWindow), delayPopWin: delayPopWin, displayNameLeftTop: true);
                }
                else
                {
                    border?.UpdateLayoutCell(mCurrentStreamInfo.layoutInfos[i], (WindowShowMode == WindowMode.MiniWindow), delayPopWin: delayPopWin);
                }
            }

            //Content
            if (mCurrentStreamInfo.layoutInfos[i].layoutState == LayoutVideoStateManaged.UILAYOUT_CONTENT)
            {
                // A cell in UILAYOUT_CONTENT state whose info is content becomes
                // mContentRecvViewBorder. Each handler is removed before it is added so that
                // redrawing the same cell does not stack subscriptions, and
                // OnContentRecvViewChanged then runs with the new border.
                if (LayoutResultHelper.IsContent(mCurrentStreamInfo.layoutInfos[i]) && border != null)
                {
                    mContentRecvViewBorder = border;
                    border.SizeChanged -= ContentBdVideoCell_SizeChanged;
                    border.SizeChanged += ContentBdVideoCell_SizeChanged;
                    srcWin.LocationChanged -= CallSessionWindow_LocationChanged;
                    srcWin.LocationChanged += CallSessionWindow_LocationChanged;
                    OnContentRecvViewChanged();
                }
            }

            //Update CollectionViewSource of these cells
            LayoutElemArea area;
            // Cell i takes entry i+1 and falls back to entry i only when i is the last index.
            // Calls from DrawRemoteVideoLayout keep i below Count - 1, so they always take i+1;
            // for example, content-only cell 0 gets the full area, not the 105 square.
            if (i + 1 >= mlayoutAreaList.Count)
            {
                area = mlayoutAreaList[i];
            }
            else
            {
                area = mlayoutAreaList[i + 1];
            }
            // The chosen rectangle is applied with the cell name and the control, which may be
            // null.
            UpdateLayoutImageItem(border, name, area);
        }

        //Analyze layout changed info
        private void AnalyzeLayoutChangedInfo(UILayoutResultManaged newLayoutInfo)
        {
            // Both the incoming and the current layout must have entry arrays; otherwise nothing
            // is reordered or cleared.
            if (newLayoutInfo == null || newLayoutInfo.layoutInfos == null
                || mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos == null)
            {
                log.Info("AnalyzeLayoutChangedInfo new/old layoutStreamInfo is null ");
                return;
            }

            // When OrderListFromConfMgmt has entries, the incoming order is kept as is. Only cells
            // at indices the new layout no longer has are cleared before returning.
            if (mCustomLayoutMgr.OrderListFromConfMgmt.Count > 0)
            {
                // 他方服务器状态为层叠与矩格的移除item判断
                int newLayoutCnt = newLayoutInfo.layoutInfos.Length;
                int oldLayoutCnt = mCurrentStreamInfo.layoutInfos.Length;
                if (newLayoutCnt < oldLayoutCnt)
                {
                    for (int i = newLayoutCnt; i < oldLayoutCnt; i++)
                    {
                        ClearRemoteElem(i);
                    }
                }
                return;
            }

            // Position 0 stays pinned to the new first entry, except in gallery mode without
            // content receiving, where every position takes part. index marks where matching
            // starts.
            var index = 0;
            var tmpDic = new Dictionary<int, UILayoutResultElementManaged>();
            if (DataManager.GetInstance().IsLayoutIsGalleryMode && !DataManager.GetInstance().IsContentRecv)
            {
                index = 0;
            }
            else if (newLayoutInfo.layoutInfos.Length != 0)
            {
                tmpDic[0] = newLayoutInfo.layoutInfos[0];
                index = 1;
            }

            var tmpList = new List<UILayoutResultElementManaged>();

            // Each incoming entry is matched by callUri and sessionId against old positions from
            // index up to the shorter length, and stored in tmpDic under its old position.
            // Unmatched entries, including a participant whose old position lies beyond the new
            // length, queue in tmpList in arrival order.
            for (var i = index; i < newLayoutInfo.layoutInfos.Length; i++)
            {
                bool isExist = false;

                for (var j = index; j < Math.Min(newLayoutInfo.layoutInfos.Length, mCurrentStreamInfo.layoutInfos.Length); j++)
                {
                    if (newLayoutInfo.layoutInfos[i].callUri == mCurrentStreamInfo.layoutInfos[j].callUri &&
                        newLayoutInfo.layoutInfos[i].sessionId == mCurrentStreamInfo.layoutInfos[j].sessionId)
                    {
                        tmpDic[j] = newLayoutInfo.layoutInfos[i];
                        isExist = true;
                        break;
                    }
                }

                if (!isExist)
                {
                    tmpList.Add(newLayoutInfo.layoutInfos[i]);
                }
            }

            // Positions no match claimed are filled from tmpList in order, starting at index. For
            // example, old [A,B,C,D] and new [A2,D,X,B] give tmpDic {0:A2, 1:B, 3:D}; X then fills
            // position 2, so the result is [A2,B,X,D].
            if (tmpList.Count > 0)
            {
                var count = 0;

                for (int j = index; j < newLayoutInfo.layoutInfos.Length; j++)
                {
                    if (!tmpDic.ContainsKey(j))
                    {
                        tmpDic[j] = tmpList[count];
                        count++;
                    }

                    if (count >= tmpList.Count)
                    {
                        break;
                    }
                }
            }

            // The result is written back into newLayoutInfo.layoutInfos itself, so the caller's
            // array changes in place. A position missing from tmpDic keeps the entry it arrived
            // with.
            for (var i = 0; i < newLayoutInfo.layoutInfos.Length; i++)
            {
                if (tmpDic.ContainsKey(i))
                {
                    newLayoutInfo.layoutInfos[i] = tmpDic[i];
                }
            }

            var newLayoutCnt1 = newLayoutInfo.layoutInfos.Length;
            var oldLayoutCnt1 = mCurrentStreamInfo.layoutInfos.Length;

            //老布局多的item都要清除掉
            if (newLayoutCnt1 < oldLayoutCnt1)
            {
                // Cells from the new count up to the old count minus one are cleared; for example,
                // 6 old and 4 new entries clear cells 4 and 5.
                for (var i = newLayoutCnt1; i < oldLayoutCnt1; i++)
                {
                    ClearRemoteElem(i);
                }
            }

            //布局Item数量差值超过10个，去除 CameraCellName 强制刷新一遍，规避UI错乱问题
            if (Math.Abs(oldLayoutCnt1 - newLayoutCnt1) > 10)
            {
                // When the counts differ by more than 10, e.g. 15 old and 3 new, the named item is
                // deleted and each remaining cell gets UpdateTipState(true, null, false).
                DeleteLayoutImageItem("cameraCellName");
                for (var i = 0; i < newLayoutCnt1; i++)
                {
                    string name = "videoCell" + i.ToString();

                    LayoutCell border = GetBorderFromList(name);
                    border?.UpdateTipState(true, null, false);
                }
            }
        }

        //Find the layoutImageItem according with given name
        private bool FindLayoutImageItem(string elemName)
        {
            LayoutCell border = null;
            try
            {
                // A name mapped to a null cell counts as absent. Any exception is logged at Debug
                // level and reported as false, so lookup errors never propagate.
                mLayoutCellList.TryGetValue(elemName, out border);
                if (border != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Debug("---layout---: FindLayoutImageItem elemName: " + elemName + "exception: " + ex.ToString());
                return false;
            }
        }

        //Get the border control from list according name
        private LayoutCell GetBorderFromList(string borderName)
        {
            LayoutCell border = null;
            try
            {
                // Works like FindLayoutImageItem but returns the cell. Absent names, null entries
                // and exceptions all yield null, which is why callers use the null-conditional
                // operator.
                mLayoutCellList.TryGetValue(borderName, out border);
                if (border != null)
                {
                    return border;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Debug("---layout---: GetBorderFromList borderName: " + borderName + "exception: " + ex.ToString());
                return null;
            }
        }
    }
}
