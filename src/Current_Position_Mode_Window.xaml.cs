/*
 * A WPF window that drives a device over a serial port in a combined current/position mode. The
 * window receives the port already configured and does not open it. Each command is a 10-byte
 * frame: header 0x55, a command byte, a 16-bit current, two zero bytes and a 32-bit position, all
 * big-endian. Incoming bytes are passed to the UI thread and appended as ASCII text unless
 * reception is paused; that text can be plotted as whitespace-separated integers or appended to a
 * file. Warning boxes titled "提示" are closed automatically by a timer that finds the window by
 * title and posts WM_CLOSE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Win32;

namespace CalvoVel
{
    /// <summary>
    /// Current_Position_Mode_Window.xaml 的交互逻辑
    /// </summary>
    public partial class Current_Position_Mode_Window : Window
    {
        /// <summary>
        /// Used by KillMessageBox to find a top-level window by its title alone; the class name is
        /// passed as null.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// PostMessage queues the message and returns without waiting for the target window to
        /// handle it.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Win32 message that asks a window to close, as if its close button were pressed.
        /// </summary>
        public const int WM_CLOSE = 0X0010;

        /// <summary>
        /// Supplied by the caller and shared with PIDWindow; this window only subscribes to it,
        /// reads from it and writes to it.
        /// </summary>
        private SerialPort com1;
        int rx_cnt, tx_cnt;		//发送与接收计数变量
        /// <summary>
        /// 0 shows received bytes; 1 still reads them but throws them away, so they do not pile up
        /// and appear all at once on resume.
        /// </summary>
        int stop_receive_flag;	//停止数据接收标志
        /// <summary>
        /// Current placed in every frame; it is set from TextBox_Current by the TextChanged
        /// handler, which clamps it to 0..5000, and by the send handlers.
        /// </summary>
        int init_current_value;
        //定义缓存数组（发送）
        byte[] buf_tx = new byte[10];
        StringBuilder builder = new StringBuilder();
        /// <summary>
        /// Keeps the graph added by Plot_All_Point so that returning to text view can remove it
        /// from the plotter.
        /// </summary>
        LineGraph datax = new LineGraph();
        /// <summary>
        /// Written by a timer thread and polled by delay_ms on the UI thread; volatile makes each
        /// pass of the poll loop read it again.
        /// </summary>
        volatile int delay_flag;
        /// <summary>
        /// Not used here except to pass on to PIDWindow.
        /// </summary>
        string this_driver_version;

        public Current_Position_Mode_Window(SerialPort comx,string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            this_driver_version = driver_version;
            TextBox_Position.Focus();
            TextBox_Position.Select(TextBox_Position.Text.Length, 0);
            // Int32.Parse throws if the initial text in TextBox_Current is not an integer, and the
            // constructor then fails.
            init_current_value = Int32.Parse(TextBox_Current.Text);

            rx_cnt = 0;
            tx_cnt = 0;
            stop_receive_flag = 0;  //停止数据接收标志

            com1.NewLine = "/r/n";
            com1.RtsEnable = true;   //自动 请求发送为真

            // Discards bytes already buffered so that only data arriving after the window opens is
            // shown.
            com1.ReadExisting();//清空SerialPort控件的Port
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        //添加delegate
        public delegate void delegate1();

        //串口数据接收相应函数
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived is raised on a thread-pool thread, so the read is queued to the UI
            // thread, where the text boxes can be changed. BytesToRead is only checked when the
            // queued call runs, so one call may pick up the bytes of several events and a later
            // call may read zero bytes.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            // The byte count is taken once here and used for both the buffer size and the read.
            int n = com1.BytesToRead;

            byte[] readBuffer = new byte[n];

            if (stop_receive_flag == 0)		//如果 接收未被终止
            {

                com1.Read(readBuffer, 0, n);

                //向文本显示框添加字符
                builder.Clear();//清除字符串构造器的内容
                //把char型（数组类型转换为string类型字符串
                builder.Append(Encoding.ASCII.GetString(readBuffer));
                this.TextBox_RxWindow.AppendText(builder.ToString());
                TextBox_RxWindow.ScrollToEnd();
                // Counts bytes, not lines or frames.
                rx_cnt += n;
                TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            }
            else if (stop_receive_flag == 1)
            {
                // While paused the bytes are still read, which keeps the driver buffer empty.
                com1.Read(readBuffer, 0, n);
            } 
        }

        /// <summary>
        /// Builds and sends one frame, then shows the sent values in the text boxes. For example,
        /// current 1000 and position -5 give 55 51 03 E8 00 00 FF FF FF FB. Only the low 16 bits of
        /// the current are sent. Masking each byte with 0xff keeps Convert.ToByte in range for
        /// negative positions.
        /// </summary>
        private void Serial_Port_Send_Current_Position_Value(int current_value,int position_value)
        {
            this.buf_tx[0] = 0x55;//帧头
            this.buf_tx[1] = 0x51;

            this.buf_tx[2] = Convert.ToByte((current_value >> 8) & 0xff);

            this.buf_tx[3] = Convert.ToByte((current_value) & 0xff);

            this.buf_tx[4] = 0x00;
            this.buf_tx[5] = 0x00;

            this.buf_tx[6] = Convert.ToByte((position_value >> 24) & 0xff);
            this.buf_tx[7] = Convert.ToByte((position_value >> 16) & 0xff);
            this.buf_tx[8] = Convert.ToByte((position_value >> 8) & 0xff);
            this.buf_tx[9] = Convert.ToByte((position_value) & 0xff);

            this.com1.Write(this.buf_tx, 0, 10);
            tx_cnt += 10;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();

            // Rewriting both boxes raises their TextChanged handlers. After a preset button is
            // pressed, the position box shows the preset and no longer shows what was typed.
            TextBox_Current.Text = init_current_value.ToString();
            TextBox_Position.Text = position_value.ToString();

        }

        /// <summary>
        /// Each preset button sends a fixed position with the current value: 0, or ±5 up to ±50000
        /// for the L (negative) and R (positive) buttons.
        /// </summary>
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 0);
        }

        private void Button_Send_L0_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -5);
        }

        private void Button_Send_L1_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -10);
        }

        private void Button_Send_L2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -50);
        }

        private void Button_Send_L3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -100);
        }

        private void Button_Send_L4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -500);
        }

        private void Button_Send_L5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -1000);
        }

        private void Button_Send_L6_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -5000);
        }

        private void Button_Send_L7_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -10000);
        }

        private void Button_Send_L8_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, -50000);
        }

        private void Button_Send_R0_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 5);
        }

        private void Button_Send_R1_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 10);
        }

        private void Button_Send_R2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 50);
        }

        private void Button_Send_R3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 100);
        }

        private void Button_Send_R4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 500);
        }

        private void Button_Send_R5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 1000);
        }

        private void Button_Send_R6_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 5000);
        }

        private void Button_Send_R7_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 10000);
        }

        private void Button_Send_R8_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Position_Value(init_current_value, 50000);
        }

        /// <summary>
        /// Reads both boxes again at send time. The bare catch also catches an exception from the
        /// port write, and that case shows the same message as a bad number.
        /// </summary>
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            Int32 position_value;
            try
            {
                position_value = Int32.Parse(TextBox_Position.Text);
                init_current_value = Int32.Parse(TextBox_Current.Text);
                Serial_Port_Send_Current_Position_Value(init_current_value, position_value);
            }
            catch
            {
                //自动延时关闭消息提示框
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            Int32 position_value;
            try
            {
                position_value = Int32.Parse(TextBox_Position.Text);
                // Sends the typed position with its sign reversed, so 300 in the box sends -300.
                position_value = -position_value;
                init_current_value = Int32.Parse(TextBox_Current.Text);
                Serial_Port_Send_Current_Position_Value(init_current_value, position_value);
            }
            catch
            {
                //自动延时关闭消息提示框
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Sends a 55 55 frame padded with 0xFF, then ends the whole process, including any other
        /// open windows, and not only this window.
        /// </summary>
        private void Current_Position_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.buf_tx[0] = 0x55;//帧头
            this.buf_tx[1] = 0x55;

            this.buf_tx[2] = 0xff;
            this.buf_tx[3] = 0xff;
            this.buf_tx[4] = 0xff;
            this.buf_tx[5] = 0xff;
            this.buf_tx[6] = 0xff;
            this.buf_tx[7] = 0xff;
            this.buf_tx[8] = 0xff;
            this.buf_tx[9] = 0xff;

            this.com1.Write(this.buf_tx, 0, 10);

            //关闭程序
            Environment.Exit(Environment.ExitCode);
        }

        private void Plot_All_Point()
        {
            ObservableDataSource<Point> dataSource = new ObservableDataSource<Point>();
            // Each plot adds a new line graph. The previous one is removed by the return branch of
            // Button_Display_Click.
            datax = ChartPlotter_Data.AddLineGraph(dataSource, Colors.Blue, 2, "位置 ");

            ChartPlotter_Data.Viewport.FitToView();

            //获取接收数据的字符串
            string rx_text = TextBox_RxWindow.ToString();

            //以空白字符为分隔符拆分字符串
            string[] tokens = rx_text.Split();
            // x starts at -1 and counts the skipped first token and each plotted sample, so the
            // x-axis is the sample index.
            Int32 x = -1;
            Int32 y = 0;
            int head_flag = 0;
            foreach (string s in tokens)
            {
                //初始为0，跳过第一位
                if (head_flag == 0)
                {
                    head_flag = 1;
                }
                else if ((s != "") && (s != "-"))
                {
                    try
                    {
                        // A token that fails to parse is dropped.
                        y = Convert.ToInt32(s);
                    }
                    catch
                    {
                        continue;
                    }
                    Point p = new Point(x, y);
                    // AppendAsync takes the dispatcher so that the points are added through the
                    // plotter's UI thread.
                    dataSource.AppendAsync(Dispatcher, p);
                }
                else
                {
                    continue;
                }
                x += 1;
            }
        }

        /// <summary>
        /// The button caption is the only record of which view is active, so any change to the
        /// caption text must match these comparisons.
        /// </summary>
        private void Button_Display_Click(object sender, RoutedEventArgs e)
        {
            if (Button_Display.Content.ToString() == "绘制曲线")
            {
                //标志判断是否停止接收，不停止数据接收，会导致p值与Y值遗漏
                stop_receive_flag = 1;
                Button_Receive_Stop_Start.Content = "继续接收";

                if (TextBox_RxWindow.Text == string.Empty)
                {
                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("文本内容为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    Button_Display.Content = "返回文本";
                    // These buttons are disabled while the chart is shown, so the text that was
                    // plotted cannot be changed or saved until the user returns.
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
                // Returning always resumes reception, even if it was paused before the plot was
                // drawn.
                stop_receive_flag = 0;
                Button_Receive_Stop_Start.Content = "暂停接收";
                Button_Display.Content = "绘制曲线";
                Button_Receive_Stop_Start.IsEnabled = true;
                Button_Receive_Clear.IsEnabled = true;
                Button_SaveFile.IsEnabled = true;
                TextBox_RxWindow.Visibility = Visibility.Visible;
                ChartPlotter_Data.Visibility = Visibility.Hidden;
                ChartPlotter_Data.Children.Remove(datax);
            }
        }

        private void Button_Send_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the counter display; no data is sent.
            tx_cnt = 0;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
        }

        private void Button_Receive_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Resets the byte count and clears the text that the plot and the save both read.
            rx_cnt = 0;
            TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            //清除接收显示窗口
            TextBox_RxWindow.Text = "";
        }

        private void Button_Receive_Stop_Start_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between showing and discarding received data; the caption tells the user
            // what the next click will do.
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

        // 保存接收区的数据到文本文件
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires a pause so that the text does not change while it is written.
            if (stop_receive_flag == 0)
            {
                //自动延时关闭消息提示框
                StartKiller(1000);
                MessageBox.Show("请先点击暂停接收，再执行保存文本操作!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                //新建保存文件对话框
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "文本文档(.txt)|*.txt";

                //如果接收区为空，则不弹出弹窗
                if (TextBox_RxWindow.Text == string.Empty)
                {
                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("要写入的文件内容不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // 如果有值确认按键才能正常工作：在else语句内，取消则直接停止执行action
                    if (sfd.ShowDialog() == true)
                    {

                        try
                        {
                            // The second argument true appends to an existing file instead of
                            // overwriting it, so saving twice to the same name keeps both copies.
                            using (StreamWriter sw = new StreamWriter(sfd.FileName, true))
                            {
                                // 写文件，用换行分隔即可
                                sw.WriteLine(TextBox_RxWindow.Text);
                            }
                        }
                        catch
                        {
                            // This box has no StartKiller call, so it stays open until the user
                            // closes it.
                            MessageBox.Show("写入失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        //自动延时关闭消息提示框
                        StartKiller(1000);
                        MessageBox.Show("写入成功,请打开文件查看！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
        }

        //启动消息提示框延时自动关闭功能
        private void StartKiller(int tim)
        {
            //timer是一个延迟关闭对话框的定时器
            System.Timers.Timer timer = new System.Timers.Timer();
            //timer.Interval 窗口出现时间长短
            timer.Interval = tim;
            // Elapsed runs on a thread-pool thread, and the timer repeats until Timer_Tick stops
            // it. Each call creates its own timer.
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            //起动定时器
            timer.Start();
        }

        //定时到达后关闭消息提示框并停止定时器
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            timer.Stop();
        }

        //关闭消息提示框
        private void KillMessageBox()
        {
            // Matches by title only, so it closes the first top-level window titled "提示" that it
            // finds; if the box is already closed, nothing is found and nothing is sent.
            IntPtr ptr = FindWindow(null, "提示");
            if (ptr != IntPtr.Zero)
            {
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        //目标电流文本改变
        private void TextBox_Current_TextChanged(object sender, TextChangedEventArgs e)
        {
            int position_target_value;
            try
            {
                position_target_value = Int32.Parse(TextBox_Current.Text);
                // Clamps the current to 0..5000 and writes the clamped text back, with the caret
                // moved to the end. Typing 6000 leaves "5000", and init_current_value becomes
                // 5000.
                if (position_target_value >= (5000))
                {
                    position_target_value = 5000;
                    TextBox_Current.Text = position_target_value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                else if (position_target_value < 0)
                {
                    position_target_value = 0;
                    TextBox_Current.Text = position_target_value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                init_current_value = position_target_value;
            }
            catch
            {
                // An empty box or a lone "+" is accepted as partial input. Any other text that
                // fails to parse, including "-", letters or too many digits (OverflowException),
                // resets the box to "0" with a warning.
                if (TextBox_Current.Text != "" && TextBox_Current.Text != "+")
                {
                    TextBox_Current.Text = "0";
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);

                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //目标位置文本改变
        private void TextBox_Position_TextChanged(object sender, TextChangedEventArgs e)
        {
            int position_target_value;
            try
            {
                // Parsing here only checks the input; the value is not stored, and the send
                // handlers parse the box again.
                position_target_value = Int32.Parse(TextBox_Position.Text);
                if (position_target_value >= Int32.MaxValue)
                {
                    position_target_value = Int32.MaxValue;
                    TextBox_Position.Text = position_target_value.ToString();
                    TextBox_Position.Select(TextBox_Position.Text.Length, 0);
                }
                else if (position_target_value < Int32.MinValue)
                {
                    position_target_value = Int32.MinValue;
                    TextBox_Position.Text = position_target_value.ToString();
                    TextBox_Position.Select(TextBox_Position.Text.Length, 0);
                }
            }
            catch
            {
                // "-", "+" and an empty box are allowed so that a signed number can be typed. Any
                // other failure, including a number outside the Int32 range, resets the box to
                // "0".
                if (TextBox_Position.Text != "-" && TextBox_Position.Text != "" && TextBox_Position.Text != "+")
                {
                    TextBox_Position.Text = "0";
                    TextBox_Position.Select(TextBox_Position.Text.Length, 0);

                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void TextBox_Position_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends both values in the same way as Button_Send_Click.
            if (e.Key == Key.Return)
            {
                Int32 position_value;

                try
                {
                    position_value = Int32.Parse(TextBox_Position.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);
                    Serial_Port_Send_Current_Position_Value(init_current_value, position_value);
                }
                catch
                {
                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
        }

        private void TextBox_Current_KeyDown(object sender, KeyEventArgs e)
        {
            // Same as TextBox_Position_KeyDown, so Enter in either box sends both values.
            if (e.Key == Key.Return)
            {
                Int32 position_value;

                try
                {
                    position_value = Int32.Parse(TextBox_Position.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);
                    Serial_Port_Send_Current_Position_Value(init_current_value, position_value);
                }
                catch
                {
                    //自动延时关闭消息提示框
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
        }

		/// <summary>
		/// Blocks the calling thread in a busy loop until the timer thread clears delay_flag. On
		/// the UI thread no other UI work runs during the wait, including queued receive calls.
		/// </summary>
		private void delay_ms(int tim)
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick_For_delay_ms);
            delay_flag = 1;
            timer.Start();
			while(delay_flag == 1)
			{

			}

        }
		
        /// <summary>
        /// Stopping the timer matters because System.Timers.Timer repeats by default.
        /// </summary>
        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            delay_flag = 0;
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            timer.Stop();
        }

        /// <summary>
        /// The order of steps is PIDWindow created, this window hidden, receive handler removed,
        /// 100 ms wait, a 55 55 frame, 400 ms wait, PIDWindow shown, then a 55 5A frame. The 400 ms
        /// wait is on the UI thread, so the new window only appears once it ends.
        /// </summary>
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            PIDWindow p = new PIDWindow(com1, this_driver_version);
            Hide();
			
            // A new delegate instance still unsubscribes the handler, because delegate equality
            // compares the target and the method; after this, this window no longer reads the
            // shared port.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);

            delay_ms(100);

            this.buf_tx[0] = 0x55;//帧头
            this.buf_tx[1] = 0x55;

            this.buf_tx[2] = 0xff;
            this.buf_tx[3] = 0xff;
            this.buf_tx[4] = 0xff;
            this.buf_tx[5] = 0xff;
            this.buf_tx[6] = 0xff;
            this.buf_tx[7] = 0xff;
            this.buf_tx[8] = 0xff;
            this.buf_tx[9] = 0xff;

            this.com1.Write(this.buf_tx, 0, 10);

            delay_ms(400);

            p.Show();

            // Sent after the PID window is shown, reusing the same buffer with command byte 0x5A.
            this.buf_tx[0] = 0x55;//帧头
            this.buf_tx[1] = 0x5a;

            this.buf_tx[2] = 0xff;
            this.buf_tx[3] = 0xff;
            this.buf_tx[4] = 0xff;
            this.buf_tx[5] = 0xff;
            this.buf_tx[6] = 0xff;
            this.buf_tx[7] = 0xff;
            this.buf_tx[8] = 0xff;
            this.buf_tx[9] = 0xff;

            this.com1.Write(this.buf_tx, 0, 10);

        }
	}
}
