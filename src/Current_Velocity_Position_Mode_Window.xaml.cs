/*
 * Lets the user drive a device over an already-open serial port in a combined current, speed and
 * position mode. The current, speed and location text boxes are clamped to range as the user
 * types. Every send packs the three values into one 10-byte frame and writes it to the port, while
 * the fixed-step buttons reuse the last accepted current and speed. Incoming bytes are moved from
 * the port's event thread onto the UI dispatcher and shown as ASCII text unless receiving is
 * paused. Paused text can be saved to a file or parsed into numbers and plotted. Warning boxes
 * close themselves after one second via a timer that finds them by title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using System.Text;
using System.Windows.Media;
using System.Timers;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;


namespace CalvoVel
{
    public partial class Current_Velocity_Position_Mode_Window : Window
    {
        /// <summary>
        /// Port handed in by the caller and shared with the window opened on return. This window
        /// never opens or closes it, only subscribes to it, reads from it and writes to it.
        /// </summary>
        SerialPort com1 ;
        string this_driver_version;

        /// <summary>
        /// Running byte totals shown as "RX:n" and "TX:n"; the two clear buttons reset them.
        /// </summary>
        int rx_cnt = 0;
        int tx_cnt = 0;
        /// <summary>
        /// 0 means received bytes are shown, 1 means they are read and discarded. The pause button,
        /// the plot toggle and the save check all read or set it.
        /// </summary>
        int stop_receive_flag = 0;
        /// <summary>
        /// Last accepted current and speed. The fixed-step buttons send these, so they must already
        /// hold in-range values; the current and speed validators and every full send refresh them.
        /// </summary>
        int init_current_value = 0;
        int init_speed_value = 0;
        public const int WM_CLOSE = 0x0010;

        /// <summary>
        /// One frame buffer reused for every write. All writers run on the UI thread, so frames are
        /// never built at the same time.
        /// </summary>
        byte[] buf_tx = new byte[10];
        StringBuilder builder = new StringBuilder();
   
        /// <summary>
        /// Used by KillMessageBox to find a top-level window by its title and post WM_CLOSE to it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Line graph added by the last plot, kept so "返回文本" can remove it from the plotter.
        /// </summary>
        LineGraph datax = new LineGraph();
  
        public delegate void delegate1();

        /// <summary>
        /// Set to 1 by delay_ms and cleared by its timer on a thread-pool thread. It is volatile so
        /// the spinning loop re-reads it on every pass.
        /// </summary>
        volatile int delay_flag = 0;

        /// <summary>
        /// Takes the open port and the driver version string. The version is only passed on to the
        /// window opened by the return button.
        /// </summary>
        public Current_Velocity_Position_Mode_Window(SerialPort comx, string driver_version)
        {
            InitializeComponent();

            com1 = comx;
            this_driver_version = driver_version;

            //自动让光标显示末尾
            TextBox_Location.Focus();
            // Puts the caret after the existing text so typing in the location box appends to it.
            TextBox_Location.Select(TextBox_Location.Text.Length, 0);


            //初始化一些值
            init_current_value = Int32.Parse(TextBox_Current.Text);
            init_speed_value = Int32.Parse(TextBox_Speed.Text);
            com1.NewLine = "/r/n";
            // Asserts the RTS line on the shared port.
            com1.RtsEnable = true;

            // Discards bytes already buffered so the receive box starts with data that arrives
            // after the window opens.
            com1.ReadExisting();   //清空串口得缓存区数据
            com1.DataReceived += comm_DataReceived;  //注册串口事件监听
        }


        //串口数据接收处理函数
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived fires on a worker thread, and the text boxes may only be touched on the
            // UI thread. The read is therefore queued to the dispatcher rather than done here.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(process_comm_receive));   //为了UI处理数据，需要使用这种方式来处理
        }
        public void process_comm_receive()
        {
            // BytesToRead is sampled when the queued call runs, not when the event fired. One call
            // may pick up bytes from several events, and a later call may then find 0 and append
            // nothing.
            int len = com1.BytesToRead;    //可以读取的字节数
            byte[] readBuffer = new byte[len];
            
            // Bytes are read in both states so that pausing does not let the port's input buffer
            // fill up.
            if (stop_receive_flag == 0)
            {
                com1.Read(readBuffer, 0, len);    //全部读取出来  
                builder.Clear();//清除字符串构造器的内容  
                builder.Append(Encoding.ASCII.GetString(readBuffer));
                TextBox_RxWindow.AppendText(builder.ToString());       //追加的形式添加到文本框末端，并且自动滚动到最后。 
                TextBox_RxWindow.ScrollToEnd();

                // Counts bytes, not characters or lines, and only while not paused.
                rx_cnt = rx_cnt + len;
                TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            }
            else if (stop_receive_flag == 1)
            {
                // Paused: bytes are read only to drain them, and neither the text nor the count
                // changes.
                com1.Read(readBuffer, 0, len);    //全部读取出来  
            }
        }


        //串口数据发送处理函数
        void Serial_Port_Send_Current_Velocity_Position_Value(int current_value, int speed_value, int location_value)
        {
            // Frame layout: header 0x55 0x50, current as 16-bit big-endian, speed as 16-bit
            // big-endian, location as 32-bit big-endian two's complement. Example: current 5000,
            // speed 1000, location -1000 gives 55 50 13 88 03 E8 FF FF FC 18.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x50;


            // Masking keeps only the low 16 bits, so a value above 65535 would lose its high bits.
            // The validators keep current at 5000 or below and speed at 1000 or below.
            buf_tx[2] = Convert.ToByte((current_value >> 8) & 0xff);
            buf_tx[3] = Convert.ToByte(current_value & 0xff);

            buf_tx[4] = Convert.ToByte((speed_value >> 8) & 0xff);
            buf_tx[5] = Convert.ToByte(speed_value & 0xff);


            // A negative location is sent as its two's complement bytes. For example, -5000000
            // becomes FF B3 B4 C0.
            buf_tx[6] = Convert.ToByte((location_value >> 24) & 0xff);
            buf_tx[7] = Convert.ToByte((location_value >> 16) & 0xff);
            buf_tx[8] = Convert.ToByte((location_value >> 8) & 0xff);
            buf_tx[9] = Convert.ToByte(location_value & 0xff);


            com1.Write(buf_tx, 0, 10);    //发送


            //TX发送计数
            tx_cnt = tx_cnt + 10;
            // Adds a fixed 10 per frame, matching the bytes written.
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();  
   

            //更新一些数值
            TextBox_Current.Text = init_current_value.ToString();
            TextBox_Speed.Text = init_speed_value.ToString();
            // The location box shows the value just sent. After "-1000" it reads -1000, and after
            // the negate button it shows the negated value.
            TextBox_Location.Text = location_value.ToString();
        }


        //位置归零设置
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            // Each preset button sends the stored current and speed with a fixed location. Zero, ±
            // 1k, 5k, 10k, 50k, 100k, 500k, 1000k and 5000k all follow this pattern.
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 0);
        }


        //位置减法1000发送
        private void Button_Send_T1k_Click(object sender, RoutedEventArgs e)
        {
            // The value is sent as the location field itself. The box then shows it, whatever it
            // held before.
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -1000);
        }


        //位置减法5000发送
        private void Button_Send_T5k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -5000);
        }

        //位置减法10000发送
        private void Button_Send_T10k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -10000);
        }

        //位置减法50000发送
        private void Button_Send_T50k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -50000);
        }

        //位置减法100000发送
        private void Button_Send_T100k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -100000);
        }

        //位置减法500000发送
        private void Button_Send_T500k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -500000);
        }


        //位置减法1000000发送
        private void Button_Send_T1000k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -1000000);
        }

        //位置减法5000000发送
        private void Button_Send_T5000k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, -5000000);
        }


        //位置增加1000发送
        private void Button_Send_1k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 1000);
        }

        //位置增加5000发送
        private void Button_Send_5k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 5000);
        }


        //位置增加10000发送
        private void Button_Send_10k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 10000);
        }

        //位置增加50000发送
        private void Button_Send_50k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 50000);
        }

        //位置增加100000发送
        private void Button_Send_100k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 100000);
        }

        //位置增加500000发送
        private void Button_Send_500k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 500000);
        }


        //位置增加1000000发送
        private void Button_Send_1000k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 1000000);
        }

        //位置增加5000000发送
        private void Button_Send_5000k_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, 5000000);
        }

      

        //普通发送
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads all three boxes, so a value typed but not yet validated is used. An empty,
            // "+" or "-" box makes Parse throw, and no frame is sent.
            try
            {
                int tmp_location = Int32.Parse(TextBox_Location.Text);
                init_current_value = Int32.Parse(TextBox_Current.Text);
                init_speed_value = Int32.Parse(TextBox_Speed.Text);
                Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, tmp_location);
            }
            catch
            {
                // The killer timer is started before MessageBox.Show because Show blocks until the
                // box is closed.
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
  
        //减号发送
        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends the negated location. For example, box 3000 sends -3000, and the box then
                // shows -3000.
                int tmp_location = Int32.Parse(TextBox_Location.Text);
                tmp_location = 0 - tmp_location;
                init_current_value = Int32.Parse(TextBox_Current.Text);
                init_speed_value = Int32.Parse(TextBox_Speed.Text);
                Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, tmp_location);
            }
            catch
            {
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }



        /// <summary>
        /// Sends a 0x55 0x55 frame with all other bytes 0xff. Environment.Exit then ends the whole
        /// process, not only this window.
        /// </summary>
        private void Current_Velocity_Position_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //发送退出数据
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;

            buf_tx[2] = 0xff;
            buf_tx[3] = 0xff;

            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;

            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);     //发送

            //强制退出程序
            Environment.Exit(Environment.ExitCode);
        }


        //画图显示
        void Plot_All_Point()
        {
            // Each plot creates a new data source and line graph. The previous graph is removed
            // when the user returns to text.
            var dataSource = new ObservableDataSource<Point>();  //载入数据

            //绘图...
            datax = ChartPlotter_Data.AddLineGraph(dataSource, Colors.Blue, 2, "位置 ");


            //效果拉伸
            ChartPlotter_Data.Viewport.FitToView();

            //获取文本换行符分割的字符串
            string rx_text = TextBox_RxWindow.ToString();
            // Split(null) splits on any whitespace. Adjacent separators yield empty tokens, which
            // are skipped below.
            string[] tokens = rx_text.Split(null);


            //开始识别
            Int32 x = -1;
            // x is the point index. It starts at -1 so that the discarded first token brings it to
            // 0 for the first kept number.
            Int32 y = 0;
            Point p;

            //第1个数丢弃
            int head_flag = 0;
            foreach (string s in tokens)
            {
                // The first whitespace token of the string is always dropped. TextBox.ToString()
                // returns the control's type name followed by the text, so this token is that
                // prefix.
                if (head_flag == 0)
                {
                    head_flag = 1;
                }
                else
                {
                    //过滤不合法数据
                    if (s == "" || s == "-")
                    {
                        continue;
                    }
                    else
                    {
                        try
                        {
                            // A token that does not parse is skipped and adds no point.
                            y = Convert.ToInt32(s);   //转换数值
                        }
                        catch
                        {
                            continue;
                        }

                        // Only reached for a parsed token, because every skipped token continues
                        // past the x++ below. Tokens "a: 10 - 20" give points (0,10) and (1,20).
                        p = new Point(x, y);
                        // Points are added through the dispatcher, so the plot updates on the UI
                        // thread.
                        dataSource.AppendAsync(Dispatcher, p);
                    }
                }
                x++;
            }
        }



        //显示曲线
        private void Button_Display_Click(object sender, RoutedEventArgs e)
        {
            // The button's caption is the only record of which view is showing. Changing the
            // caption strings changes this logic.
            if (Button_Display.Content.ToString() == "绘制曲线")
            {
                // Receiving is paused before the empty check, so it stays paused even when nothing
                // is plotted.
                stop_receive_flag = 1; 
                Button_Receive_Stop_Start.Content = "继续接收";
    

                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    MessageBox.Show("文本内容为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    Button_Display.Content = "返回文本";
                    // Pause, clear and save are disabled while the chart is shown so the plotted
                    // text cannot change under it.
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
                // Returning resumes receiving and restores the text view. It also removes the
                // graph from the last plot.
                stop_receive_flag = 0;
                Button_Receive_Stop_Start.Content = "暂停接收";

                Button_Display.Content = "绘制曲线";
                Button_Receive_Stop_Start.IsEnabled = true;
                Button_Receive_Clear.IsEnabled = true;
                Button_SaveFile.IsEnabled = true;
                TextBox_RxWindow.Visibility = Visibility.Visible;
                ChartPlotter_Data.Visibility = Visibility.Hidden;

                //清除图的痕迹
                ChartPlotter_Data.Children.Remove(datax);
            }
        }



        //清空发送
        private void Button_Send_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Resets only the counter. No data is held for sending.
            tx_cnt = 0;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
        }


        //清空接收
        private void Button_Receive_Clear_Click(object sender, RoutedEventArgs e)
        {
            rx_cnt = 0;
            TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            // Clears the shown text and the RX count, but not the port's buffer.
            TextBox_RxWindow.Text = "";
        }


        //暂停停止按钮
        private void Button_Receive_Stop_Start_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between showing and discarding received bytes, and the caption names the
            // next action.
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


        //保存文件按钮
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Saving is refused while receiving, so the text written is not changing during the
            // write.
            if (stop_receive_flag == 0)
            {
                StartKiller(1000);
                MessageBox.Show("请先点击暂停接收，再执行保存文本操作!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "文本文档(.txt)|*.txt";

                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    MessageBox.Show("要写入的文件内容不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    if (sfd.ShowDialog() == true)
                    {
                        try
                        {
                            // The second argument true appends to an existing file rather than
                            // overwriting it. WriteLine adds a line break after the text.
                            using (StreamWriter sw = new StreamWriter(sfd.FileName, true))
                            {
                                sw.WriteLine(TextBox_RxWindow.Text);
                            }
                        }
                        catch
                        {
                            MessageBox.Show("写入失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            // On a write failure, the success message is skipped.
                            return;
                        }

                        StartKiller(1000);
                        MessageBox.Show("写入成功,请打开文件查看！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }


        }





        //***********************************************************
        //下面的定时器功能主要是来关闭弹出窗口的提示框

        private void StartKiller(int tim)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the close request
            // does not wait on the UI thread that MessageBox.Show is blocking.
            Timer timer = new Timer();
            timer.Interval = tim;
            timer.Elapsed += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Each timer fires once and then stops itself. A new timer is created for every
            // warning.
            KillMessageBox();
            ((System.Timers.Timer)sender).Stop();
            return;
        }

        private void KillMessageBox()
        {
            // Matches any top-level window titled "提示". Every message box in this window uses that
            // title, so whichever one is open gets WM_CLOSE.
            IntPtr ptr = FindWindow(null, "提示");   //MessageBox的标题
            if (ptr != IntPtr.Zero)
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }
        //********************************************************





        //第1个文本框，检测文本框能输入的值范围 
        private void TextBox_Current_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting Text inside this handler raises TextChanged again. That second pass sees an
            // in-range value and changes nothing more.
            int tmp_current_value = 0;

            try
            {
                tmp_current_value = Int32.Parse(TextBox_Current.Text);

                // Clamps to 0..5000. Typing 6000 rewrites the box to 5000 and moves the caret to
                // the end.
                if (tmp_current_value >= 5000)
                {
                    tmp_current_value = 5000;
                    TextBox_Current.Text = tmp_current_value.ToString();     //最大值，限制,不能超过5000
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                else if (tmp_current_value < 0)
                {
                    //不支持负数
                    tmp_current_value = 0;
                    TextBox_Current.Text = tmp_current_value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }

                // Only a value that parses reaches the stored current, so a partly typed box
                // leaves the last good value in place.
                init_current_value = tmp_current_value;
            }
            catch
            {
                // Empty and "+" are allowed as partial input. Anything else that fails to parse,
                // including "-" or a number too large for Int32, resets the box to 0 with a
                // warning.
                if (TextBox_Current.Text != "" && TextBox_Current.Text != "+")
                {
                    TextBox_Current.Text = "0";     //可以输入空值，不用做任何处理，但是也不能输入其他非法的值，否则自动归0
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);

                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //第2个文本框，检测文本框能输入的值范围 
        private void TextBox_Speed_TextChanged(object sender, TextChangedEventArgs e)
        {
            int tmp_speed_value = 0;

            try
            {
                tmp_speed_value = Int32.Parse(TextBox_Speed.Text);

                // Same scheme as current, clamped to 0..1000 and stored in init_speed_value.
                if (tmp_speed_value >= 1000)
                {
                    tmp_speed_value = 1000;
                    TextBox_Speed.Text = tmp_speed_value.ToString();     //最大值，限制,不能超过1000
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
                else if (tmp_speed_value < 0)
                {
                    //不支持负数
                    tmp_speed_value = 0;
                    TextBox_Speed.Text = tmp_speed_value.ToString();
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }

                init_speed_value = tmp_speed_value;
            }
            catch
            {
                // As for current: empty and "+" are tolerated, and any other unparsable text
                // resets the box to 0.
                if (TextBox_Speed.Text != "" && TextBox_Speed.Text != "+")
                {
                    TextBox_Speed.Text = "0";     //可以输入空值，不用做任何处理，但是也不能输入其他非法的值，否则自动归0
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);

                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


        //第3个文本框，检测文本框能输入的值范围 
        private void TextBox_Location_TextChanged(object sender, TextChangedEventArgs e)
        {
            int tmp_location_value = 0;

            try
            {
                tmp_location_value = Int32.Parse(TextBox_Location.Text);

                // Clamps to -5000000..5000000. No field is updated here; the location is read
                // again from the box when a frame is sent.
                if (tmp_location_value >= 5000000)
                {
                    tmp_location_value = 5000000;
                    TextBox_Location.Text = tmp_location_value.ToString();     //最大值，限制,不能超过5000000
                    TextBox_Location.Select(TextBox_Location.Text.Length, 0);
                }
                else if (tmp_location_value < -5000000)
                {
                    tmp_location_value = -5000000;
                    TextBox_Location.Text = tmp_location_value.ToString();     //最小值，限制,不能低于-5000000
                    TextBox_Location.Select(TextBox_Location.Text.Length, 0);
                }
            }
            catch
            {
                // "-" is also tolerated here so a negative number can be typed.
                if (TextBox_Location.Text != "-" && TextBox_Location.Text != "" && TextBox_Location.Text != "+")
                {
                    TextBox_Location.Text = "0";     //可以输入空值，不用做任何处理，但是也不能输入其他非法的值，否则自动归0
                    TextBox_Location.Select(TextBox_Location.Text.Length, 0);

                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }



        //【回车】的按键按下
        private void TextBox_Location_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the location box sends the same frame as the send button. The speed and
            // current boxes do the same.
            if (e.Key == Key.Enter)
            {
                try
                {
                    int tmp_location = Int32.Parse(TextBox_Location.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);
                    init_speed_value = Int32.Parse(TextBox_Speed.Text);
                    Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, tmp_location);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //【回车】的按键按下
        private void TextBox_Speed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                try
                {
                    int tmp_location = Int32.Parse(TextBox_Location.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);
                    init_speed_value = Int32.Parse(TextBox_Speed.Text);
                    Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, tmp_location);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //【回车】的按键按下
        private void TextBox_Current_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                try
                {
                    int tmp_location = Int32.Parse(TextBox_Location.Text);
                    init_current_value = Int32.Parse(TextBox_Current.Text);
                    init_speed_value = Int32.Parse(TextBox_Speed.Text);
                    Serial_Port_Send_Current_Velocity_Position_Value(init_current_value, init_speed_value, tmp_location);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


        //延时
        void delay_ms(int tim)
        {
            // Blocks the calling thread for about tim ms by spinning until the timer clears
            // delay_flag. When called from the UI thread, the window handles no input or redraws
            // meanwhile.
            Timer timer = new Timer();
            timer.Interval = tim;
            timer.Elapsed += Timer_Tick_For_delay_ms;
            delay_flag = 1;
            timer.Start();

            while (delay_flag == 1)
            { }
        }
        /// <summary>
        /// Runs on a thread-pool thread. Clearing the volatile flag releases the loop in delay_ms.
        /// </summary>
        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            delay_flag = 0;
            ((System.Timers.Timer)sender).Stop();
            return;
        }



        //【返回功能按钮】
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            // The new window gets the same open port and version string. It is created before the
            // exit frames are sent but shown only after them.
            PIDWindow new_pid_window = new PIDWindow(com1, this_driver_version);  //重新打开PIDWindow窗口，并传入com1
            this.Hide();

            // Unsubscribes first, so bytes arriving from now on are no longer read into this
            // window.
            com1.DataReceived -= comm_DataReceived;    //取消事件的注册
            delay_ms(100);

            //发送退出数据  
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;

            buf_tx[2] = 0xff;
            buf_tx[3] = 0xff;

            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;

            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            // A 0x55 0x55 frame with 0xff in every other byte, the same bytes the Unloaded handler
            // sends.
            com1.Write(buf_tx, 0, 10);     //发送

            // The 400 ms wait happens after the frame is written and before the other window is
            // shown.
            delay_ms(400);    //等待驱动器响应  
            new_pid_window.Show();



            //退出界面功能
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5a;

            buf_tx[2] = 0xff;
            buf_tx[3] = 0xff;

            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;

            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            // A second frame, with second byte 0x5a and 0xff elsewhere, is written after the other
            // window is already shown.
            com1.Write(buf_tx, 0, 10);     //发送
        }
    }
}
