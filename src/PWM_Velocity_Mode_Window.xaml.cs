/*
 * Drives a motor device over a serial port in PWM-plus-velocity mode and shows what the device
 * sends back. The preset buttons, the send buttons and the Enter keys all end in
 * Serial_Port_Send_PWM_Velocity_Value, which packs a PWM value and a signed speed into the shared
 * 10-byte buf_tx frame as big-endian 16-bit numbers. Incoming bytes are moved from the port's
 * event thread onto the UI thread and then either appended to the receive box or dropped,
 * depending on stop_receive_flag. The pause and plot buttons also set that flag. The received text
 * can be plotted as a curve or saved to a file, and warning boxes are closed after a second by a
 * timer that posts WM_CLOSE to the window captioned 提示.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace CalvoVel
{
    public partial class PWM_Velocity_Mode_Window : Window
    {
        /// <summary>
        /// The port instance comes from the caller. This window attaches and detaches its receive
        /// handler, writes frames to it and hands the same instance on to PIDWindow.
        /// </summary>
        SerialPort com1;

        /// <summary>
        /// Win32 close message that KillMessageBox posts to a message box.
        /// </summary>
        public const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Parameterless delegate type used to queue process_comm_receive on the dispatcher.
        /// </summary>
        public delegate void delegate1();

        /// <summary>
        /// KillMessageBox passes null for the class name, so only the window caption has to match.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Counts bytes appended to the receive box; bytes dropped while paused are not counted.
        /// </summary>
        int rx_cnt = 0;
        /// <summary>
        /// Counts bytes written by Serial_Port_Send_PWM_Velocity_Value. Frames written directly by
        /// the unload and return handlers are not added.
        /// </summary>
        int tx_cnt = 0;
        /// <summary>
        /// Only 0 and 1 are ever assigned: 0 shows incoming data, 1 reads it and drops it.
        /// </summary>
        int stop_receive_flag = 0;
        /// <summary>
        /// PWM value used by the preset speed buttons. It is first read from the PWM box's initial
        /// text, then updated by typing in that box and by the send handlers.
        /// </summary>
        int init_pwm_value = 0;
        string this_driver_version;
        /// <summary>
        /// One frame buffer is reused by every writer, so each writer fills all ten bytes before it
        /// writes.
        /// </summary>
        byte[] buf_tx = new byte[10];
        StringBuilder builder = new StringBuilder();
        /// <summary>
        /// Holds the line added by the latest plot so that Button_Display_Click can remove it
        /// again.
        /// </summary>
        LineGraph datax = new LineGraph();

        public PWM_Velocity_Mode_Window(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            this_driver_version = driver_version;

            TextBox_Speed.Focus();
            TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);

            // int.Parse throws if the PWM box's initial text is not an integer, and the window is
            // then not constructed.
            init_pwm_value = int.Parse(TextBox_PWM.Text);

            com1.NewLine = "/r/n";
            com1.RtsEnable = true;
            // Discards bytes already waiting in the input buffer before the handler is attached,
            // so the receive box shows only data that arrives after the window opens.
            com1.ReadExisting();
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        #region   <---搬运自显示数据COM口-TextBox调试窗口--->

        /// <summary>
        /// Raised on a serial-port worker thread, which must not touch WPF controls. The work is
        /// queued to the UI thread with BeginInvoke, and this method returns at once.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        /// <summary>
        /// Set to 1 by delay_ms and cleared by the timer thread. Volatile makes the spin loop read
        /// it again on every pass.
        /// </summary>
        private volatile int delay_flag = 0;
        public void process_comm_receive()
        {
            // BytesToRead is sampled when the queued call runs, not when the event fired. One call
            // can pick up bytes from several events, and a later call can then find zero bytes and
            // append an empty string.
            int n = com1.BytesToRead;
            byte[] buf = new byte[n];
            if(stop_receive_flag == 0)
            {      
                com1.Read(buf, 0, n);
                builder.Clear();
                // ASCII decoding turns each byte above 0x7F into '?'.
                builder.Append(Encoding.ASCII.GetString(buf));
                TextBox_RxWindow.AppendText(builder.ToString());
                TextBox_RxWindow.ScrollToEnd();
                rx_cnt += n;
                TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            }
            else if(stop_receive_flag == 1)
            {
                // While paused, the bytes are still read, so they are taken out of the input
                // buffer and are never shown later.
                com1.Read(buf, 0, n);
            }
        }
        #endregion

        //发送PWM和速度值
        private void Serial_Port_Send_PWM_Velocity_Value(int pwm_value, int speed_value)
        {
            // Frame layout: two fixed bytes, PWM high and low byte, speed high and low byte, then
            // four zero bytes. For example, pwm 1500 = 0x05DC gives 0x05 then 0xDC.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x58;

            buf_tx[2] = Convert.ToByte((pwm_value >> 8) & 0xFF);
            buf_tx[3] = Convert.ToByte((pwm_value >> 0) & 0xFF);

            // The low 16 bits of the two's-complement int are sent, so negative speeds keep their
            // sign. For example, -300 is 0xFFFFFED4 as an int, which gives 0xFE then 0xD4. Bits
            // above 16 are dropped, and the speed box keeps typed values within -32768..32767.
            buf_tx[4] = Convert.ToByte((speed_value >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((speed_value >> 0) & 0xFF);

            buf_tx[6] = 0;
            buf_tx[7] = 0;
            buf_tx[8] = 0;
            buf_tx[9] = 0;

            com1.Write(buf_tx, 0, 10);
            tx_cnt += 10;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();

            // Echoes the sent speed into the speed box, so a preset leaves its value there for the
            // send buttons to reuse. This also raises TextBox_Speed_TextChanged.
            TextBox_Speed.Text = speed_value.ToString();
        }

        //电机停止
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            // Sends speed 0 with the current PWM value.
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 0);
        }

        //往左---级别1
        private void Button_Send_L1_Click(object sender, RoutedEventArgs e)
        {
            // Left presets send negative speeds and right presets send the same magnitudes as
            // positive speeds, each paired with init_pwm_value.
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -300);
        }

        //往左---级别2
        private void Button_Send_L2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -600);
        }

        //往左---级别3
        private void Button_Send_L3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -900);
        }

        //往左---级别4
        private void Button_Send_L4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -1500);
        }

        //往左---级别5
        private void Button_Send_L5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -3000);
        }

        //往左---级别6
        private void Button_Send_L6_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -4500);
        }

        //往左---级别7
        private void Button_Send_L7_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -6000);
        }

        //往左---级别8
        private void Button_Send_L8_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -7500);
        }

        //往左---级别9
        private void Button_Send_L9_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, -9000);
        }

        //往右---级别1
        private void Button_Send_R1_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 300);
        }

        //往右---级别2
        private void Button_Send_R2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 600);
        }

        //往右---级别3
        private void Button_Send_R3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 900);
        }

        //往右---级别4
        private void Button_Send_R4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 1500);
        }

        //往右---级别5
        private void Button_Send_R5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 3000);
        }

        //往右---级别6
        private void Button_Send_R6_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 4500);
        }

        //往右---级别7
        private void Button_Send_R7_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 6000);
        }

        //往右---级别8
        private void Button_Send_R8_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 7500);
        }

        //往右---级别9
        private void Button_Send_R9_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, 9000);
        }

        //发送
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both boxes are parsed before anything is sent. If either one fails, no frame
                // goes out, the TX count does not change and init_pwm_value keeps its old value.
                int speed_value = int.Parse(TextBox_Speed.Text);
                init_pwm_value = int.Parse(TextBox_PWM.Text);
                Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, speed_value);
            }
            catch
            {
                // The timer is started before Show because Show blocks until the box closes. After
                // 1000 ms the timer closes it if the user has not.
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //反向发送
        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int speed_value = int.Parse(TextBox_Speed.Text);
                // Typing 300 sends -300, and the echo then leaves -300 in the box, so a second
                // press sends +300.
                speed_value = -speed_value;
                init_pwm_value = int.Parse(TextBox_PWM.Text);
                Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, speed_value);
            }
            catch
            {
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void PWM_Velocity_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Writes two fixed bytes followed by eight 0xFF bytes, the same frame
            // Button_Return_PIDWindow_Click sends. It then ends the whole process, not just this
            // window.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);
            Environment.Exit(Environment.ExitCode);
        }

        //PWM值---文本修改
        private void TextBox_PWM_TextChanged(object sender, TextChangedEventArgs e)
        {
            int pwm_value = 0;
            try
            {
                pwm_value = int.Parse(TextBox_PWM.Text);
                // Clamps PWM to 0..5000; for example, typing 6000 shows and stores 5000. Rewriting
                // Text raises this handler again with the clamped value, and Select puts the caret
                // at the end.
                if (pwm_value >= 5000)
                {
                    pwm_value = 5000;
                    TextBox_PWM.Text = pwm_value.ToString();
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
                else if (pwm_value < 0)
                {
                    pwm_value = 0;
                    TextBox_PWM.Text = pwm_value.ToString();
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }

                // Only a parsed, clamped value reaches init_pwm_value; on failure the previous
                // value stays.
                init_pwm_value = pwm_value;
            }
            catch
            {
                // Empty text and a lone "+" are left alone as half-typed input. Anything else that
                // does not parse, including "-" and numbers too large for int, resets the box to 0
                // and shows a warning. The reset raises this handler again, which stores 0.
                if ((TextBox_PWM.Text != "") && (TextBox_PWM.Text != "+"))
                {
                    TextBox_PWM.Text = "0";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //速度值---文本修改
        private void TextBox_Speed_TextChanged(object sender, TextChangedEventArgs e)
        {
            int speed_value = 0;
            try
            {
                speed_value = int.Parse(TextBox_Speed.Text);
                // Keeps the box within the signed 16-bit range a frame can carry. The value is not
                // stored here, because every sender parses the box again.
                if (speed_value >= 32767)
                {
                    speed_value = 32767;
                    TextBox_Speed.Text = 32767.ToString();
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
                else if (speed_value < (-32768))
                {
                    speed_value = -32768;
                    TextBox_Speed.Text = (-32768).ToString();
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
            }
            catch
            {
                // A lone "-" is also allowed here, because speeds may be negative.
                if ((TextBox_Speed.Text != "-") && (TextBox_Speed.Text != "") && (TextBox_Speed.Text != "+"))
                {
                    TextBox_Speed.Text = "0";
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //绘制曲线
        private void Plot_All_Point()
        {
            // Each call adds a new line graph; the previous one is removed when the window leaves
            // plot mode.
            ObservableDataSource<Point> dataSource = new ObservableDataSource<Point>();
            datax = ChartPlotter_Data.AddLineGraph(dataSource, Colors.Blue, 2, "速度 ");
            ChartPlotter_Data.Viewport.FitToView();

            string rx_text = TextBox_RxWindow.ToString();
            // Splits on whitespace, skips the first token, and ignores tokens that are empty or a
            // lone "-". For example, tokens "A", "12", "", "-5" give points (0,12) and (1,-5).
            string[] tokens = rx_text.Split();
            int x = -1;
            int y = 0;
            Point p;
            int head_flag = 0;
            foreach (string s in tokens)
            {
                if (head_flag == 0)
                {
                    head_flag = 1;
                    continue;
                }
                if ((s != "") && (s != "-"))
                {
                    try
                    {
                        // A token that does not convert is dropped.
                        y = Convert.ToInt32(s);
                    }
                    catch { continue; }
                    // x advances only for plotted samples, so x is the sample index.
                    x++;
                    p = new Point(x, y);
                    // AppendAsync adds each point to the observable source through the dispatcher,
                    // and the line graph draws from that source.
                    dataSource.AppendAsync(Dispatcher, p);
                }
            }
        }
        //保存文本
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires reception to be paused, so the text cannot grow while it is being
            // written.
            if (stop_receive_flag == 0)
            {
                StartKiller(1000);
                MessageBox.Show("请先点击暂停接收，再执行保存文本操作!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);//提示
                return;
            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "文本文档(.txt)|*.txt";

            if (TextBox_RxWindow.Text == string.Empty)
            {
                StartKiller(1000);
                MessageBox.Show("要写入的文件内容不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);//提示
                return;
            }

            if (sfd.ShowDialog() == true)
            {
                try
                {
                    // The second argument opens the file in append mode, so an existing file gets
                    // the text added at its end rather than replaced.
                    using (StreamWriter sw = new StreamWriter(sfd.FileName, true))
                    {
                        sw.WriteLine(TextBox_RxWindow.Text);
                    }
                }
                catch
                {
                    // No timer is started for this box, so it stays open until the user dismisses
                    // it.
                    MessageBox.Show("写入失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                StartKiller(1000);
                MessageBox.Show("写入成功,请打开文件查看！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);//提示
            }
        }

        /// <summary>
        /// Each call creates its own timer. Timer_Tick stops it on the first Elapsed, so it fires
        /// only once.
        /// </summary>
        private void StartKiller(int tim)
        {//自动关闭自定义对话框
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread and uses only Win32 calls, no WPF objects.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            ((System.Timers.Timer)sender).Stop();
        }

        private void KillMessageBox()
        {
            // Matches any top-level window captioned 提示, the caption every message box here uses.
            // If none is open, for example because the user already closed it, nothing is posted.
            IntPtr ptr = FindWindow(null, "提示");
            if (ptr != IntPtr.Zero)
            {
                // PostMessage queues the close without waiting. The box closes as if dismissed,
                // and the blocked Show call returns.
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        //速度值---回车发送
        private void TextBox_Speed_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the speed box does the same as Button_Send_Click.
            if (e.Key == Key.Enter)
            {
                try
                {
                    int speed_value = int.Parse(TextBox_Speed.Text);
                    init_pwm_value = int.Parse(TextBox_PWM.Text);
                    Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, speed_value);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            return;
        }

        //PWM值---回车修改保存
        private void TextBox_PWM_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the PWM box also sends, together with the current speed box value, so a new
            // PWM takes effect at once.
            if (e.Key == Key.Enter)
            {
                try
                {
                    int speed_value = int.Parse(TextBox_Speed.Text);
                    init_pwm_value = int.Parse(TextBox_PWM.Text);
                    Serial_Port_Send_PWM_Velocity_Value(init_pwm_value, speed_value);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void delay_ms(int tim)
        {//延时N毫秒
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick_For_delay_ms);
            delay_flag = 1;
            timer.Start();
            while (delay_flag == 1);
            return;
        }

        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            delay_flag = 0;
            ((System.Timers.Timer)sender).Stop();
        }

        private void Button_Display_Click(object sender, RoutedEventArgs e)
        {
            // The mode is chosen by the button's own label, so these strings must match the label
            // set in XAML and the labels assigned below.
            if (Button_Display.Content.ToString() == "绘制曲线")
            {
                // Reception is paused even when the text is empty and no plot is drawn. In that
                // case the button keeps its plot label.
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

                    // Controls that would change or save the received text are disabled while the
                    // plot is shown.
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
                // Returning resumes reception and removes the graph added by Plot_All_Point, so
                // the next plot starts empty.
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

        //清除发送计数
        private void Button_Send_Clear_Click(object sender, RoutedEventArgs e)
        {
            tx_cnt = 0;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
        }

        //清除接收计数和上方文本框
        private void Button_Receive_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the receive count and text; the TX count is cleared by its own button.
            rx_cnt = 0;
            TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            TextBox_RxWindow.Text = "";
        }

        //暂停或继续接收
        private void Button_Receive_Stop_Start_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the flag between 0 and 1 and relabels the button to match.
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

        //返回PID调试窗口
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            // The PID window gets the same port and version string and is created before this
            // window hides.
            PIDWindow pid_window = new PIDWindow(com1, this_driver_version);
            this.Hide();
            // Detached first, so data arriving during the switch is no longer queued here.
            // Removing a new delegate instance works because delegates compare by target and
            // method.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            // Sequence: a zero PWM and speed frame, a 100 ms wait, the frame of eight 0xFF bytes,
            // a 400 ms wait, showing the PID window, then a frame that differs only in its second
            // byte. The waits block this thread through delay_ms.
            Serial_Port_Send_PWM_Velocity_Value(0, 0);
            delay_ms(100);
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x55;
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);
            delay_ms(400);
            pid_window.Show();
            // Sent after the PID window is shown, so replies to this frame reach whatever handler
            // that window attached.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5A;
            buf_tx[2] = 0xFF;
            buf_tx[3] = 0xFF;
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);
        }
    }
}
