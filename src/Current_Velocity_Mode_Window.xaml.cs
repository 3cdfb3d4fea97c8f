///--模块名称 - Module Name: Current_Velocity_Mode_Window.xaml.cs
///--功能描述 - Description: 电机驱动器调试工具

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Timers;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Runtime.InteropServices;

namespace CalvoVel
{
     public partial class Current_Velocity_Mode_Window : Window
     {

        public const int WM_CLOSE = 0x10;

        /// <summary>
        /// FindWindow is given a null class name, so it matches any top-level window whose title is
        /// the caption passed in; KillMessageBox relies on this to find the message boxes opened
        /// here.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// PostMessage queues the message on the target window and returns without waiting. That
        /// lets a timer thread close a modal message box that is blocking the UI thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Parameterless delegate used with Dispatcher.BeginInvoke to run process_comm_receive on
        /// the UI thread.
        /// </summary>
        public delegate void delegate1();  //面板更新
        /// <summary>
        /// Running total of bytes shown in the receive box. Bytes read while reception is paused
        /// are not counted.
        /// </summary>
        int rx_cnt = 0;
        /// <summary>
        /// Running total of bytes written by Serial_Port_Send_Current_Velocity_Value, always in
        /// steps of 10. The stop and return frames do not add to it.
        /// </summary>
        int tx_cnt = 0;

        /// <summary>
        /// 0 means received bytes are shown; 1 means they are still read from the port but thrown
        /// away. Plotting and saving both depend on this being 1.
        /// </summary>
        int stop_receive_flag = 0;

        private SerialPort com1;
        /// <summary>
        /// Reused for every receive batch and cleared before each use, so it never holds more than
        /// one batch.
        /// </summary>
        StringBuilder builder = new StringBuilder();

        private string this_driver_version;

        /// <summary>
        /// Current value sent with every velocity command. It is refreshed by
        /// TextBox_Current_TextChanged (clamped to 0..1600) and re-read from the box by the send
        /// and Enter-key handlers.
        /// </summary>
        int init_current_value = 0;


        /// <summary>
        /// Shared 10-byte frame buffer. Every sender overwrites all ten bytes before writing, so no
        /// earlier content leaks into a frame.
        /// </summary>
        byte[] buf_tx = new byte[10];  //发送数据字节

        /// <summary>
        /// Holds the graph most recently added by Plot_All_Point so that Button_Display_Click can
        /// remove it when leaving plot view.
        /// </summary>
        LineGraph datax = new LineGraph();  //用于显示点

        /// <summary>
        /// Set to 1 by delay_ms and cleared to 0 from a timer thread. volatile makes the spinning
        /// loop re-read it on each pass instead of using a cached value.
        /// </summary>
        volatile int delay_flag = 0;

     #region INIT

        /// <summary>
        /// Takes a port that the caller has already opened, plus a version string that is only
        /// passed on to PIDWindow when navigating back.
        /// </summary>
        public Current_Velocity_Mode_Window(SerialPort comx,string driver_version)
        {
            // Must run before any control is touched, because the focus, parse and text calls
            // below use controls created here.
            this.InitializeComponent();

            //获取父窗口传递过来的串口类
            com1 = comx;
            // Kept only to hand back to PIDWindow in Button_Return_PIDWindow_Click.
            this_driver_version = driver_version;


            //鼠标焦点在速度设定框
            TextBox_Speed.Focus();
            // Puts the caret after the existing text so typing appends to it.
            TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);

            // Seeds the current from the box's initial text; int.Parse throws here if that text is
            // not an integer.
            init_current_value = Int32.Parse(TextBox_Current.Text);

            com1.NewLine = "/r/n";/*新行*/
            // RtsEnable = true raises the RTS line for the rest of the session.
            com1.RtsEnable = true; //自动打开RTS

            // Discards anything already buffered, so the receive box only shows bytes that arrive
            // after this window opens.
            com1.ReadExisting();       //清空缓冲区字符
            // Subscribed last, after the buffer is drained. It is removed again in
            // Button_Return_PIDWindow_Click before control passes back to PIDWindow.
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);//处理串口数据接收事件
        }

     #endregion



     #region COM

        /// <summary>
        /// Runs on a serial-port worker thread, which may not touch WPF controls, so it only queues
        /// process_comm_receive onto the UI thread.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // BeginInvoke does not wait. Several events can queue several calls, and a later call
            // may find BytesToRead already 0 and read an empty batch.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        /// <summary>
        /// Reads the whole pending batch in one go. What happens to it depends on
        /// stop_receive_flag.
        /// </summary>
        public void process_comm_receive()
        {

            //获取接收区的字节数
            int bytes = com1.BytesToRead;

            //创建byte类型数组
            Byte[] ReadBuffer = new Byte[bytes];

            // Bytes are read in both branches, so the driver buffer is drained even while paused.
            // Paused data is lost, not held back.
            if (stop_receive_flag == 0)
            {

                //开始读取数据
                com1.Read(ReadBuffer, 0, bytes);    //从串口缓存里把数据都读取到 ReadBuffer 数组里面

                // Bytes are decoded as ASCII, so any byte above 0x7F shows as '?'. The text is
                // appended raw, with no framing or line splitting.
                builder.Clear();
                builder.Append(Encoding.ASCII.GetString(ReadBuffer));

                TextBox_RxWindow.AppendText(builder.ToString()); //显示在屏幕上
                // ScrollToEnd keeps the newest data visible.
                TextBox_RxWindow.ScrollToEnd();  //滚动条跟随数据最下面(必须要先有文字(并且文字占满量超过一个屏幕)，滚动条才能跟往最下面)

                // Only displayed bytes are added, matching what the box holds.
                rx_cnt += bytes;
                TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();



            }
            else if (stop_receive_flag == 1)
            {
                // Data read while paused is dropped and not counted in rx_cnt.
                com1.Read(ReadBuffer, 0, bytes);    //从串口缓存里把数据都读取到 ReadBuffer 数组里面
            }

        }


        /// <summary>
        /// Builds and sends the 10-byte command: 0x55, 0x52, current high and low bytes, velocity
        /// high and low bytes, then four 0x00 bytes.
        /// </summary>
        void Serial_Port_Send_Current_Velocity_Value(int current_value, int velocity_value)
        {

            buf_tx[0] = 0x55;
            buf_tx[1] = 0x52; //Can 回路 R
            // Each value is split into the high and low bytes of its 16-bit two's-complement form.
            // For example, current 800 = 0x0320 becomes 0x03, 0x20, and velocity -10 becomes 0xFF,
            // 0xF6.
            buf_tx[2] = Convert.ToByte((current_value >> 8) & 0xFF);
            // Masking with 0xFF keeps Convert.ToByte in range, so values beyond 16 bits are cut
            // down silently rather than throwing.
            buf_tx[3] = Convert.ToByte(current_value & 0xFF);
            buf_tx[4] = Convert.ToByte((velocity_value >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte(velocity_value & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;

            // All ten bytes go out as one write.
            com1.Write(buf_tx, 0, 10);              // 串口发送 电流 速度

            // Counts every byte of the command frame.
            tx_cnt += 10;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();

            // Echoes the sent velocity into the speed box. This fires TextBox_Speed_TextChanged;
            // values sent here are within ±2000, so the clamp there leaves them unchanged.
            TextBox_Speed.Text = velocity_value.ToString();
        }

     #endregion


     #region BUTTON
 


        /// <summary>
        /// Each preset button sends the current init_current_value with a fixed velocity: 0 here,
        /// negative for the T buttons, positive for the others.
        /// </summary>
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value,0);
        }

        /// <summary>
        /// T presets run from -10 to -2000. -2000 is the lowest value the speed box itself allows.
        /// </summary>
        private void Button_Send_T10_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -10);
        }

        private void Button_Send_T20_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -20);
        }

        private void Button_Send_T30_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -30);
        }

        private void Button_Send_T50_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -50);
        }

        private void Button_Send_T70_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -70);
        }

        private void Button_Send_T100_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -100);
        }

        private void Button_Send_T200_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -200);
        }


        private void Button_Send_T1000_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -1000);
        }

        private void Button_Send_T2000_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, -2000);
        }

        /// <summary>
        /// Positive presets mirror the T presets, from 10 up to the 2000 limit of the speed box.
        /// </summary>
        private void Button_Send_10_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 10);
        }

        private void Button_Send_20_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 20);
        }

        private void Button_Send_30_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 30);
        }

        private void Button_Send_50_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 50);
        }

        private void Button_Send_70_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 70);
        }

        private void Button_Send_100_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 100);
        }

        private void Button_Send_200_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 200);
        }

        private void Button_Send_1000_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value,1000);
        }

        private void Button_Send_2000_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Value(init_current_value, 2000);
        }

        /// <summary>
        /// Sends the typed speed and current. Both boxes are re-parsed here, so a value that only
        /// reached init_current_value through TextChanged is replaced by the box text.
        /// </summary>
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            int velocity_value;
            try
            {
                velocity_value = int.Parse(TextBox_Speed.Text);
                init_current_value = Int32.Parse(TextBox_Current.Text);

                Serial_Port_Send_Current_Velocity_Value(init_current_value, velocity_value);
            }
            catch
            {
                // The auto-close timer must start before MessageBox.Show, because Show blocks
                // until the box closes. After about 1000 ms the box titled "提示" is closed.
                StartKiller(1000);
                System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }

        /// <summary>
        /// Same as Button_Send_Click but negates the typed speed. For example, typing 300 sends
        /// -300 and then echoes "-300" into the speed box.
        /// </summary>
        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            int velocity_value;
            try
            {
                velocity_value = int.Parse(TextBox_Speed.Text);

                velocity_value = -velocity_value;

                init_current_value = Int32.Parse(TextBox_Current.Text);

                Serial_Port_Send_Current_Velocity_Value(init_current_value, velocity_value);
            }
            catch
            {
                StartKiller(1000);
                System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }

     #endregion


     #region FROM_CLOSING
        /// <summary>
        /// Sends the 0x55 0x55 stop frame with all payload bytes 0xFF, then ends the whole process,
        /// not just this window.
        /// </summary>
        private void Current_Velocity_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //0x55 0x55 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 停止
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;   // 串口输入控制 T 其他字母 都是 Can
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;

            com1.Write(buf_tx, 0, 10);

            // Environment.Exit ends the process at once, so the stop frame must be written before
            // this line.
            Environment.Exit(Environment.ExitCode);
        }


     #endregion


     #region TEXTBOX

        /// <summary>
        /// Keeps the current box within 0..1600 and copies the valid value into init_current_value
        /// as the user types.
        /// </summary>
        private void TextBox_Current_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            try
            {
                value = int.Parse(TextBox_Current.Text);

                if (value >= 1600)
                {
                    value = 1600;
                    // Assigning Text re-raises this handler. The clamped value is in range, so the
                    // second pass only stores it and stops.
                    TextBox_Current.Text = value.ToString();
                    // Moves the caret back to the end, since replacing Text resets it.
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                else if (value < 0)
                {
                    value = 0;
                    TextBox_Current.Text = value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                // Reached for any parsable value after clamping. For example, typing 2000 stores
                // 1600.
                init_current_value = value;



            }
            catch
            {
                // An empty box or a lone "+" is allowed as unfinished input and leaves
                // init_current_value unchanged. Anything else, including digits too long for int,
                // resets the box to "0".
                if (TextBox_Current.Text != "" && TextBox_Current.Text != "+")
                {
                    TextBox_Current.Text = ("0");
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                    StartKiller(1000);
                    System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

        }

        /// <summary>
        /// Clamps the speed box to -2000..2000. Unlike the current box, it stores nothing; senders
        /// parse the box again.
        /// </summary>
        private void TextBox_Speed_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;

            try
            {
                value = int.Parse(TextBox_Speed.Text);

                if (value >= 2000)
                {
                    value = 2000;
                    TextBox_Speed.Text = 2000.ToString();
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
                else if (value < -2000)
                {
                    value = -2000;
                    TextBox_Speed.Text = (-2000).ToString();
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }

            }
            catch
            {
                // "-", "+" and an empty box are tolerated so a signed number can be typed. Setting
                // "0" re-raises this handler with a valid value, which ends the repeat.
                if (TextBox_Speed.Text != "-" && TextBox_Speed.Text != "" && TextBox_Speed.Text != "+")
                {
                    TextBox_Speed.Text = ("0");
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);

                    StartKiller(1000);
                    System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }

        }

     #endregion


     #region FUNCITON

        /// <summary>
        /// Parses whitespace-separated integers from the receive text and plots them as a new blue
        /// line, using the sample index as x.
        /// </summary>
        private void Plot_All_Point()
        {
            ///-------绘制数据-------------

            ObservableDataSource<Point> dataSource = new ObservableDataSource<Point>();

            // Adds a new line each call; the previous one is removed only when returning to text
            // view.
            datax = ChartPlotter_Data.AddLineGraph(dataSource,
                   Colors.Blue,
                  2,
                  "速度 ");

            ChartPlotter_Data.Viewport.FitToView(); //让图形显示到画布大小（锁定纵横坐标值）

            // TextBox.ToString() returns the type name followed by the text. That leading
            // type-name token is skipped by head_flag below.
            string rx_text = TextBox_RxWindow.ToString();

            // Split() with no arguments splits on any whitespace, and runs of whitespace give
            // empty tokens; those are skipped below.
            string[] tokens = rx_text.Split();

            // Starts at -1 because x is also incremented for the skipped first token. The first
            // real sample therefore lands at x = 0, and only plotted samples advance x after it.
            int x = -1; //数组现实从 0 开始
            int y = 0;
            Point p;
            int head_flag = 0;
            foreach (string s in tokens)
            {
                // Only the first token is dropped this way.
                if (head_flag == 0)
                {
                    head_flag = 1;
                }
                else if (s != "" && s != "-")
                {
                    try
                    {
                        // A token that does not parse is skipped and adds no point.
                        y = Convert.ToInt32(s);
                    }
                    catch
                    {
                        continue;
                    }

                    p = new Point(x, y);


                    // AppendAsync adds the point through the given Dispatcher.
                    dataSource.AppendAsync(Dispatcher, p);

                }
                else
                {
                    continue;
                }
                // Reached only for the head token and for plotted points, so x numbers plotted
                // samples without gaps.
                x++;
            }
        }
     #endregion


     #region BUTTON_X

        /// <summary>
        /// Switches between text view and plot view, using the button's own caption as the state.
        /// </summary>
        private void Button_Display_Click(object sender, RoutedEventArgs e)
        {
            if (Button_Display.Content.ToString() == "绘制曲线")
            {

                // Reception is paused before the empty check. If the box is empty, the window
                // stays in text view but remains paused, with the pause button showing "继续接收".
                stop_receive_flag = 1;

                Button_Receive_Stop_Start.Content = "继续接收";

                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    System.Windows.MessageBox.Show("文本内容为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    Button_Display.Content = ("返回文本");

                    // Pause, clear and save are disabled while plotting, so the text being plotted
                    // cannot change under the chart.
                    Button_Receive_Stop_Start.IsEnabled = false;
                    Button_Receive_Clear.IsEnabled = false;
                    Button_SaveFile.IsEnabled = false;

                    TextBox_RxWindow.Visibility = Visibility.Hidden;
                    ChartPlotter_Data.Visibility = Visibility.Visible;
                    Plot_All_Point();
                }
            }
            else if (Button_Display.Content.ToString() == "返回文本")
            {
                // Leaving plot view always resumes reception, even if it had been paused before
                // plotting.
                stop_receive_flag = 0;
                Button_Receive_Stop_Start.Content = "暂停接收";
                Button_Display.Content = ("绘制曲线");

                Button_Receive_Stop_Start.IsEnabled = true;
                Button_Receive_Clear.IsEnabled = true;
                Button_SaveFile.IsEnabled = true;

                TextBox_RxWindow.Visibility = Visibility.Visible;
                ChartPlotter_Data.Visibility = Visibility.Hidden;
                // Removes only the graph last stored in datax.
                ChartPlotter_Data.Children.Remove(datax);  //清除曲线
            }
        }

        /// <summary>
        /// Resets only the displayed TX count; nothing is sent.
        /// </summary>
        private void Button_Send_Clear_Click(object sender, RoutedEventArgs e)
        {
            tx_cnt = 0;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
        }

        /// <summary>
        /// Clears both the RX counter and the received text.
        /// </summary>
        private void Button_Receive_Clear_Click(object sender, RoutedEventArgs e)
        {
            rx_cnt = 0;
            TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();

            TextBox_RxWindow.Text = ("");
        }

        /// <summary>
        /// Toggles pause; the caption always shows the action the next click will take.
        /// </summary>
        private void Button_Receive_Stop_Start_Click(object sender, RoutedEventArgs e)
        {
            if (stop_receive_flag == 0)
            {
                stop_receive_flag = 1;
                Button_Receive_Stop_Start.Content = "继续接收";
            }
            else if (stop_receive_flag == 1)
            {
                stop_receive_flag = 0;
                Button_Receive_Stop_Start.Content = "暂停接收";
            }
        }

        /// <summary>
        /// Appends the received text to a chosen .txt file. Reception must be paused first so the
        /// text does not change during the save.
        /// </summary>
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            if (stop_receive_flag == 0)
            {
                StartKiller(1000);
                System.Windows.MessageBox.Show("请先点击暂停接收，再执行保存文本操作!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
            else
            {

                //创建一个文件        
                SaveFileDialog sfd = new SaveFileDialog();

                //设置文件类型            
                sfd.Filter = "文本文档(.txt)|*.txt";

                // The empty-text check runs before the dialog opens, so no file is picked for
                // empty content.
                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    System.Windows.MessageBox.Show("要写入的文件内容不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {

                    if (sfd.ShowDialog() == true)
                    {
                        try
                        {
                            // The true argument appends to an existing file instead of overwriting
                            // it, and WriteLine adds a line break after the text.
                            using (StreamWriter sw = new StreamWriter(sfd.FileName, true))
                            {
                                sw.WriteLine(TextBox_RxWindow.Text);
                            }
                        }
                        catch
                        {
                            // On failure, return skips the success message. No auto-close timer is
                            // started, so this box stays until the user closes it.
                            System.Windows.MessageBox.Show("写入失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        StartKiller(1000);
                        System.Windows.MessageBox.Show("写入成功,请打开文件查看！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    }
                }
            }
        }

     #endregion


     #region MessageBox_Timer

        /// <summary>
        /// Arms a one-shot timer that closes any window titled "提示" after tim milliseconds. Every
        /// message box in this window uses that caption.
        /// </summary>
        private void StartKiller(int tim)  //启动程序自动弹出对话框关闭
        {
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why closing
            // uses Win32 calls instead of WPF calls.
            Timer timer = new Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// AutoReset is true by default, so the timer is stopped here after its first tick to make
        /// it fire once.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            ((System.Timers.Timer)sender).Stop();
        }

        private void KillMessageBox()
        {
            //得到messagebox窗口的句柄
            IntPtr ptr = FindWindow(null, "提示");
            // If the box was already closed, FindWindow returns IntPtr.Zero and nothing is posted.
            if (ptr != IntPtr.Zero)
            {
                // WM_CLOSE (0x10) asks the window to close, as if its close button were clicked.
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
     #endregion


     #region KEY_DOWN
        /// <summary>
        /// Enter in the speed box sends the same command as Button_Send_Click. Other keys are
        /// ignored.
        /// </summary>
        private void TextBox_Speed_KeyDown(object sender, KeyEventArgs e)
        {
            int velocity_value;

            if (e.Key == Key.Return)//判断是不是按下回车键
            {
                try
                {
                    velocity_value = int.Parse(TextBox_Speed.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);

                    Serial_Port_Send_Current_Velocity_Value(init_current_value, velocity_value);
                }
                catch
                {
                    StartKiller(1000);
                    System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Enter in the current box also sends both values, re-reading the speed box as well.
        /// </summary>
        private void TextBox_Current_KeyDown(object sender, KeyEventArgs e)
        {
            int velocity_value;

            if (e.Key == Key.Return)//判断是不是按下回车键
            {
                try
                {
                    velocity_value = int.Parse(TextBox_Speed.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);

                    Serial_Port_Send_Current_Velocity_Value(init_current_value, velocity_value);
                }
                catch
                {
                    StartKiller(1000);
                    System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


     #endregion


     #region TIMER_DELAY
        /// <summary>
        /// Blocks the calling thread for about tim milliseconds by spinning on delay_flag until the
        /// timer thread clears it.
        /// </summary>
        private void delay_ms(int tim)  //延时函数tim
        {
            Timer timer = new Timer();
            timer.Interval = tim;
            timer.Elapsed += Timer_Tick_For_delay_ms;
            // The flag is set before Start so a fast tick cannot be lost before the loop starts.
            delay_flag = 1;
            timer.Start();
            while (delay_flag == 1);
        }
        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            // Clearing the flag releases the spin loop in delay_ms. Stopping the timer keeps later
            // ticks from firing.
            delay_flag= 0;
            ((System.Timers.Timer)sender).Stop();
        }
     #endregion


     #region FROM_NAV

        /// <summary>
        /// Returns to PIDWindow. The order matters: stop this window's receive handling, command
        /// zero current and velocity, send the stop frame, show PIDWindow, then send the return
        /// frame.
        /// </summary>
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            // Created before the port handler is removed and before any frames are sent; it is
            // shown only after the stop sequence.
            PIDWindow pidWindow = new PIDWindow(com1, this_driver_version);//传入参数,创建模块导航窗口

            Hide();

            // Removing with a new delegate instance works because delegates with the same target
            // and method compare equal.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);

            // Zero current and zero velocity go out first. This also writes "0" into the speed
            // box.
            Serial_Port_Send_Current_Velocity_Value(0, 0);
            // Waits about 100 ms before the stop frame so the zero command is sent first.
            delay_ms(100);

            //0x55 0x55 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 停止
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;   // 串口输入控制 T 其他字母 都是 Can
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;
            // Same 0x55 0x55 stop frame as the Unloaded handler, but here the application keeps
            // running.
            com1.Write(buf_tx, 0, 10);

            // Waits about 400 ms after the stop frame before the navigation window appears.
            delay_ms(400);

            pidWindow.Show();//打开模块导航窗口

            //0x55 0x5A 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 0xFF 返回

            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5A;   // 串口输入控制 T 其他字母 都是 Can
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;

            // The 0x55 0x5A return frame is sent after pidWindow.Show(), so it follows the window
            // switch.
            com1.Write(buf_tx, 0, 10);//发送指令


        }


     #endregion

    }
}
