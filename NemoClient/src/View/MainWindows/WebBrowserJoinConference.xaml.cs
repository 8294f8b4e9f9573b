/*
 * Lets the user join a conference by a typed number, a call-history entry, a scheduled meeting or
 * a personal cloud room. On load it requests call history and the meeting schedule, hooks Enter on
 * the hosting window and resets the mute and camera choices from local settings. Typing mirrors
 * the text into the DataManager singleton, narrows history through CheckContains, selects an entry
 * when exactly one matches, and paints the typed text blue inside the visible result text blocks.
 * Every join path ends in joinMeetingStart, which ignores repeat calls for two seconds through
 * haveClick and a DispatcherTimer, then passes a URL-encoded number to DataManager.JoinMeeting.
 */
using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Web;

namespace NemoClient.View.MainWindows
{
    /// <summary>
    /// WebBorwerJoinConference.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserJoinConference : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserJoinConference).Name);
        /// <summary>
        /// Captured on load; restored when the input holds text and replaced by null when it is
        /// emptied, hiding the selection highlight.
        /// </summary>
        private Brush defaultSelectionBrush = null;

        public WebBrowserJoinConference()
        {
            InitializeComponent();
            // Window hookup waits for Loaded because Window.GetWindow needs the page to be inside
            // a window.
            this.Loaded += new RoutedEventHandler(WebBorwerJoinConference_Loaded);
            // joinMeetingStart reads the selection and typed number back from this singleton by
            // casting DataContext.
            DataContext = DataManager.GetInstance();
        }

        private void WebBorwerJoinConference_Loaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional call does nothing when no service is available.
            NemoServiceFactory.getNemoService()?.restGetCallHistory();
            Window win = Window.GetWindow(this);
            // Subscribing on the window lets Enter work wherever focus is inside it;
            // HandleKeyPress filters by route.
            win.KeyDown += new KeyEventHandler(HandleKeyPress);

            defaultSelectionBrush = InputNumber.SelectionBrush;
            log.Info(string.Format("WebBorwerJoinConference_Loaded,defaultSelectionBrush value:{0}", defaultSelectionBrush));

            // The schedule query is given the current local time as a Unix timestamp.
            double utc = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
            NemoServiceFactory.getNemoService()?.getmeetingSchduler(utc);

            InitAudioVideoSetting();
        }

        /// <summary>
        /// 由与datamanger中关于会议中摄像头设置还原，所以需要从头开始初始化
        /// </summary>
        public void InitAudioVideoSetting()
        {
            DataManager.GetInstance().InCallVideoMute = AppUIState.getIntance().mLocalSetting.isCallDisableCamera;
            DataManager.GetInstance().InCallMicMute = AppUIState.getIntance().mLocalSetting.isCallDisableMicrophone;
            // Checkboxes mirror the flags so the page shows what a join will use.
            cb_joinCloseCamera.IsChecked = DataManager.GetInstance().InCallVideoMute;
            cb_joinMute.IsChecked = DataManager.GetInstance().InCallMicMute;
        }


        private void HandleKeyPress(object sender, KeyEventArgs e)
        {
            // Enter joins only when the main route is the conferences page and its sub-route is
            // the add page; other keys and routes are ignored.
            if (e.Key == Key.Return)
            {
                if (AppUIState.getIntance().MainWindowLabel ==  MainWindowRoute.ConferencesPage)
                {
                    if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfAddPage)
                    {
                        AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
                        joinMeetingStart();
                    }
                }
            }
        }

        public void refreshWebBrowser()
        {

        }
        private void CheckEmptyString(string tempNumber)
        {
            // On empty input SelectHistory is left unchanged.
            if (!string.IsNullOrEmpty(tempNumber))
            {
                // Exact match on number or display name; the first such entry is the candidate.
                var tmpHistory = DataManager.GetInstance().CallHistoryInfo?.Where(r => (r.number != null && r.number.Equals(tempNumber))
                  || (r.displayName != null && r.displayName.Equals(tempNumber)))?.FirstOrDefault();

                IEnumerable<CallHistoryData> Contains = DataManager.GetInstance().CallHistoryInfo?.Where(r => (r.number != null && r.number.Contains(tempNumber))
                 || (r.displayName != null && r.displayName.Contains(tempNumber)));
                // Selects only when one entry contains the text and an exact match exists.
                // Example: history "123" and "1234", input "123" gives two contains-matches, so
                // the selection is cleared; input "1234" gives one and selects it.
                if ((Contains != null && Contains.Count() == 1 && tmpHistory != null))
                {
                    DataManager.GetInstance().SelectHistory = tmpHistory;

                }
                else
                {
                    DataManager.GetInstance().SelectHistory = null;
                }
            }
        }

        private static void SetTextColor(string tempNumber, List<TextBlock> listTextBlock)
        {
            // BeginInvoke queues the rebuild on the UI dispatcher, so it runs after the current
            // handler returns.
            Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // 蓝色
                        var blueColor = (Color)ColorConverter.ConvertFromString("#3876FF");
                        SolidColorBrush blueBrush = new SolidColorBrush(blueColor);
                        // 黑色
                        var blackColor = (Color)ColorConverter.ConvertFromString("#1B1B00");
                        SolidColorBrush blackBrush = new SolidColorBrush(blackColor);

                        foreach (TextBlock tbk in listTextBlock)
                        {
                            // Text is read before the inlines are cleared, because clearing them
                            // empties Text.
                            string orginText = tbk.Text;
                            tbk.Inlines.Clear();
                            // Position is found case-insensitively. With an empty search string
                            // the index is 0, so the block becomes an empty blue run plus one
                            // black run of the whole text.
                            var index = orginText.ToLower().IndexOf(tempNumber.ToLower());
                            var tempString = orginText.Substring(index, tempNumber.Length);

                            // The blue run shows the search text itself, not the matching slice of
                            // the original.
                            Run hitRun = new Run(tempNumber)
                            {
                                Foreground = blueBrush,//设置命中的颜色（蓝色）
                            };

                            if (index == 0)
                            {
                                tbk.Inlines.Add(hitRun);
                                // Example: text "AB123C" and search "123" give index 2, before
                                // "AB", tail length 6 - 5 = 1, tail "C".
                                int tailLength = orginText.Length - (index + tempNumber.Length);
                                string tailString = orginText.Substring(index + tempNumber.Length, tailLength);
                                tbk.Inlines.Add(new Run(tailString)
                                {
                                    Foreground = blackBrush,
                                });
                            }
                            else
                            {
                                string beforString = orginText.Substring(0, index);

                                tbk.Inlines.Add(new Run(beforString)
                                {
                                    Foreground = blackBrush
                                });

                                tbk.Inlines.Add(hitRun);
                                int tailLength = orginText.Length - (index + tempNumber.Length);
                                string tailString = orginText.Substring(index + tempNumber.Length, tailLength);
                                tbk.Inlines.Add(new Run(tailString)
                                {
                                    Foreground = blackBrush
                                });
                            }
                        }
                    })
            );
        }

        private void ClearHitvalueColor()
        {
            // Collects every text block named tbDisplayname or tbNumber below this page, display
            // names first.
            List<TextBlock> listTextBlock = AppUtils.FindChild<TextBlock>(this, "tbDisplayname");
            listTextBlock.AddRange(AppUtils.FindChild<TextBlock>(this, "tbNumber"));

            if (listTextBlock?.Count > 0)
            {
                // 灰色
                var grayColor = (Color)ColorConverter.ConvertFromString("#393946");
                SolidColorBrush grayBrush = new SolidColorBrush(grayColor);

                // Passing "" repaints each collected block as plain black text, removing earlier
                // highlights.
                SetTextColor("", listTextBlock);
            }
        }

        private void ListBox_MouseLeftButtonDown(Object sender, RoutedEventArgs e)
        {
           
        }

        private void HandleListBoxItem_MouseDoubleClick(Object sender, RoutedEventArgs e)
        {
            // Uses whatever SelectHistory the preview mouse-down already set, else the typed
            // number.
            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
            joinMeetingStart();
        }
        private void cb_joinMute_Click(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault turns a null or indeterminate check state into false.
            DataManager.GetInstance().InCallMicMute = (cb_joinMute?.IsChecked).GetValueOrDefault();
        }
        private void cb_joinCloseCamera_Click(object sender, RoutedEventArgs e)
        {
            bool c = (cb_joinCloseCamera?.IsChecked).GetValueOrDefault();
            DataManager.GetInstance().InCallVideoMute = c;
        }
        private void btnjoinMeeeting_Click(object sender, RoutedEventArgs e)
        {
            //清空这个，因为马上加入会议了，如果是取消，那么不能进来这个太快，然后select清除不掉
            DataManager.GetInstance().SelectHistory = null;
            // Each join trigger sets this mode before calling joinMeetingStart.
            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
            joinMeetingStart();
        }

        private string SetDefaultCallValue(string callNumber)
        {
            //传入内容使用encoding编码
            string inputContent = HttpUtility.UrlEncode(callNumber, Encoding.GetEncoding("GB2312"));

            DataManager.GetInstance().callNumber = callNumber;
            // Checkbox states are read again at join time, so the last click wins.
            DataManager.GetInstance().InCallVideoMute = cb_joinCloseCamera.IsChecked.GetValueOrDefault();
            DataManager.GetInstance().InCallMicMute = cb_joinMute.IsChecked.GetValueOrDefault();
            // Every join from this page is an audio-video, call-only, non-anonymous call without
            // scheduled-meeting control.
            AppUIState.getIntance().CallType = UIDialType.AudioVideo;
            AppUIState.getIntance().IsScheduledMeeetingControl = false;
            AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
            AppUIState.getIntance().mAnonymousCall = false;
            return inputContent;
        }

        private void joinMeetingStart(string scheduleCallNumber = "")
        {
            // A null argument (missing scheduled data or cloud room) aborts; only the default ""
            // means read the number from the page.
            if (scheduleCallNumber == null) return;
            // Debounce: a second call within two seconds does nothing, whatever button or key
            // started it.
            if (!haveClick)
            {
                DispatcherTimer timer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(2)
                };
                timer.Start();
                // The flag is set before the join so re-entrant Enter presses or clicks are
                // ignored.
                haveClick = true;
                // The first tick clears the flag and stops the timer, so it fires once.
                timer.Tick += new EventHandler(delegate (object sender, EventArgs args)
                {
                    haveClick = false;
                    timer.Stop();
                });
                string tempCallNumber = string.Empty;
                // An empty or missing argument means the number comes from the page: the selected
                // history entry wins over the typed text, and whitespace is removed before the
                // empty check.
                if (string.IsNullOrEmpty(scheduleCallNumber))
                {
                    if ((this.DataContext as DataManager)?.SelectHistory != null)
                    {
                        tempCallNumber = (this.DataContext as DataManager).SelectHistory.number;
                    }
                    else
                    {
                        tempCallNumber = (this.DataContext as DataManager)?.JoinMeetingNumber;
                    }
                    //空格需要过滤掉
                    tempCallNumber = tempCallNumber.RemoveWhitespace();
                    if (string.IsNullOrEmpty(tempCallNumber)) return;
                }
                else
                {
                    tempCallNumber = scheduleCallNumber;

                }
                // Call history is requested again after the join call.
                DataManager.GetInstance().JoinMeeting(SetDefaultCallValue(tempCallNumber));
                NemoServiceFactory.getNemoService()?.restGetCallHistory();
            }
        }

        /// <summary>
        /// Shared by all join paths through joinMeetingStart.
        /// </summary>
        bool haveClick = false;

        private void InputNumber_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ListBox_MouseLeftButtonPreviewDown(object sender, RoutedEventArgs e)
        {
            // Tells InputNumber_TextChanged that the mouse is down on the list until the preview
            // up event.
            isInclick = true;

            var orginalSource = e.OriginalSource;
            // Maps the clicked element to its ListBoxItem; clicks outside an item stop here.
            ListBoxItem item = ItemsControl.ContainerFromElement(sender as ItemsControl, orginalSource as DependencyObject) as ListBoxItem;
            if (item == null) return;

            CallHistoryData model = (CallHistoryData)item.DataContext;

            // Filter and highlights are cleared before the clicked entry becomes the selection.
            DataManager.GetInstance().CheckContains(string.Empty);
            ClearHitvalueColor();
            if (item != null)
            {
                DataManager.GetInstance().SelectHistory = model;

                var button = AppUtils.FindChild<Button>(item, "clickButton")?.FirstOrDefault();

                // Joins straight away only when the item's clickButton is visible and the event
                // came from a Button.
                if (button != null && button.IsVisible)
                {
                    //处理这种情况，当鼠标移到item上就变成直接进入会议了。
                    if (e.Source is Button)
                    {
                        AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
                        joinMeetingStart();
                    }

                }
            }
            // Left unhandled so the ListBox still does its own selection handling.
            e.Handled = false;
        }

        bool isInclick = false;

        private void ListBox_MouseLeftButtonPreviewUp(object sender, RoutedEventArgs e)
        {
            isInclick = false;
        }

        private void InputNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The number is mirrored even when the box lacks focus; only the filtering below needs
            // focus.
            DataManager.GetInstance().JoinMeetingNumber = InputNumber.Text;
            log.Debug("InputNumber.Text, " + InputNumber.Text);
            if (!InputNumber.IsFocused) return;
            {
                string InputText = InputNumber.Text;
                if (string.IsNullOrEmpty(InputText))
                {
                    DataManager.GetInstance().SelectHistory = null;
                    ClearHitvalueColor();
                    // An emptied box shows no selection highlight.
                    InputNumber.SelectionBrush = null;
                }
                else
                {
                    InputNumber.SelectionBrush = defaultSelectionBrush;
                    InputText = InputText.RemoveWhitespace();
                    //Add this one because When we choose and input in the textArea, It will change the oder because SelectHistory is null. Then casue erro Try.
                    if (isInclick)
                    {
                        // Only the number field is compared here, not the display name.
                        var whereResult = DataManager.GetInstance().CallHistoryInfo.Where(r => r.number.Equals(InputText))?.FirstOrDefault();
                        if (whereResult != null)
                        {
                            if (InputText.Equals(whereResult.number))
                            {
                                return;
                            }
                        }
                    }
                    // Order matters: the selection is chosen first, then the list is filtered,
                    // then highlighting runs on the blocks still visible.
                    CheckEmptyString(InputText);
                    DataManager.GetInstance().CheckContains(InputText);
                    List<TextBlock> listTextBlock = AppUtils.FindChild<TextBlock>(this, "tbDisplayname");
                    listTextBlock.AddRange(AppUtils.FindChild<TextBlock>(this, "tbNumber"));
                    // This filter is case-sensitive, while SetTextColor finds the position
                    // case-insensitively.
                    listTextBlock = listTextBlock.Where(r => r.IsVisible && r.Text.Contains(InputText)).ToList();

                    if (listTextBlock?.Count > 0)
                    {
                        SetTextColor(InputText, listTextBlock);
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
            joinMeetingStart();
        }
        private void ScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
            // With no scheduled data the argument is null and joinMeetingStart returns at once.
            joinMeetingStart(DataManager.GetInstance().ScheduledData?.conferenceNumber);

        }

        private void JoinMyMeetingBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnterMeetingtype = ParticipateMeetingEnum.JoinMeeting;
            // Uses the user's cloud room number; a null room makes the call a no-op.
            joinMeetingStart(AppUIState.getIntance().CloudMeetingRoom?.meetingNumber);
        }

    }

    public static class StringExtended
    {
        public static string RemoveWhitespace(this string input)
        {
            // Null and empty come back as they are, so callers can still test with IsNullOrEmpty.
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            // Char.IsWhiteSpace also drops tabs, line breaks and Unicode spaces, not just ASCII
            // spaces.
            return new string(input.ToCharArray()
                .Where(c => !Char.IsWhiteSpace(c))
                .ToArray());
        }
    }
}
