/*
 * Runs a serial-port test panel that sends fixed-size command frames to a motor driver, each
 * carrying a PWM value and a signed current value, and shows the ASCII text the driver sends back.
 * Incoming bytes go from the port's DataReceived event through the Dispatcher into
 * process_comm_receive, which appends them to the receive box unless stop_receive_flag pauses
 * display. The buttons, Enter keys and text boxes all funnel into
 * Serial_Port_Send_PWM_Current_Value, which fills the shared buf_tx buffer and writes it. The
 * received text can be plotted as a line graph or saved to a file. Warning boxes are auto-closed
 * by a timer that posts WM_CLOSE to any window titled "提示".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO.Ports;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;

namespace CalvoVel
{
    public partial class PWM_Current_Mode_Window : Window
    {
        /// <summary>
        /// Port handed in by the caller and reused, not opened here; this window only attaches and
        /// detaches its receive handler.
        /// </summary>
        SerialPort com1;//编辑自定义串口数据
        /// <summary>
        /// Kept only to pass on to PIDWindow when returning.
        /// </summary>
        string this_driver_version;

        /// <summary>
        /// The port is expected to be open already, since the constructor reads from it at once.
        /// </summary>
        public PWM_Current_Mode_Window(SerialPort comx,string driver_version)
        {
            InitializeComponent();
            com1 = comx;            
            this_driver_version = driver_version;     //当前驱动器版本              

            TextBox_Current.Focus();
            TextBox_Current.Select(TextBox_Current.Text.Length, 0);
            // Seeds init_pwm_value from the PWM box's starting text; int.Parse throws here if that
            // text is not an integer.
            init_pwm_value = int.Parse(TextBox_PWM.Text);
            
            com1.NewLine = "/r/n";
            com1.RtsEnable = true;

            // Drains bytes left in the buffer before the handler is attached, so earlier traffic
            // is not shown in this window.
            com1.ReadExisting();   //丢弃接收缓冲区中的数据 
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);//绑定事件        
        }

        //窗口退出时响应（强制关闭APP）                              
        private void PWM_Current_Mode_Window_Unloaded(object sender, RoutedEventArgs e)     
        {           
            // Sends a frame with function byte 0x55 and every payload byte 0xff, the same frame
            // the return-to-PID path sends to leave this mode, then ends the whole process.
            buf_tx[0] = 0x55;                                               //发送帧头 
            buf_tx[1] = 0x55;                                               //功能字    
            buf_tx[2] = 0xff;     
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;     
            buf_tx[5] = 0xff;

            buf_tx[6] = 0xff;     
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;     
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
            
            // Kills every window of the app, not just this one.
            Environment.Exit(Environment.ExitCode);             //结束进程，强制退出                         
        }

        //“绘制曲线”按键，循环添加图形显示KeyWord，并刷新           
        private void Plot_All_Point()
        {
            // A new data source and line graph are made on each plot; datax keeps the graph so the
            // "返回文本" branch can remove it.
            ObservableDataSource<Point> dataSource = new ObservableDataSource<Point>();
             datax = ChartPlotter_Data.AddLineGraph(dataSource, Colors.Blue, 2, "电流 ");

            ChartPlotter_Data.Viewport.FitToView();
            string rx_text = TextBox_RxWindow.ToString();
            // Split() with no arguments splits on whitespace, so runs of spaces or newlines yield
            // empty tokens, which are skipped below.
            string[] tokens = rx_text.Split();
            // x starts at -1 and rises for the skipped first token and for each plotted sample, so
            // x is the sample index. Empty tokens and tokens that fail to parse are dropped.
            int x = -1, y = 0;int head_flag = 0;Point p;
            // Example: tokens "head 12 -5 x 7" give x=0 after "head", then points (0,12) and
            // (1,-5), "x" fails to parse and leaves x at 2, then (2,7).
            foreach (string s in tokens)
            {
                if(head_flag == 0) //截取指令行
                {
                    head_flag = 1;                    
                }else
                {
                    if (s != "" && s != "-")
                    {
                        try
                        {
                            // Signed tokens such as "-5" parse; a lone "-" is filtered out above.
                            y = Convert.ToInt32(s);
                        }
                        catch
                        {
                            continue;
                        }
                        p = new Point(x, y);
                        // AppendAsync posts the point through the window's Dispatcher rather than
                        // adding it directly.
                        dataSource.AppendAsync(this.Dispatcher, p);
                    }
                    else
                    {
                        continue;
                    }
                }
                x++;
            }                      
        }

        //“绘制曲线”按键，循环添加图形显示KeyWord，并刷新           
        private void Button_Display_Click(object sender, RoutedEventArgs e)
        {
            // The button's caption doubles as its state: "绘制曲线" means text view is shown, "返回文本"
            // means the chart is shown.
            if (Button_Display.Content.ToString() == "绘制曲线")
            {
                 // Pausing stops new bytes being appended, so the text being plotted does not
                 // change underneath it.
                 stop_receive_flag = 1;                                             //暂停显示
                Button_Receive_Stop_Start.Content = "继续接收";
                               
                //判断发送区是否为空
                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    MessageBox.Show("文本内容为空!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Receive, clear and save stay disabled while the chart is up, so the paused
                    // state cannot be toggled from the chart view.
                    Button_Display.Content = "返回文本";                                           
                    Button_Receive_Stop_Start.IsEnabled = false;
                    Button_Receive_Clear.IsEnabled = false;
                    Button_SaveFile.IsEnabled = false;

                    TextBox_RxWindow.Visibility = Visibility.Hidden;
                    ChartPlotter_Data.Visibility = Visibility.Visible;
                    Plot_All_Point();                       //自定义绘制曲线函数
                }
            }
            else if (Button_Display.Content.ToString() == "返回文本")
            {
                stop_receive_flag = 0;
                Button_Receive_Stop_Start.Content = "暂停接收";
                Button_Display.Content = "绘制曲线";
                
                Button_Receive_Stop_Start.IsEnabled = true;
                Button_Receive_Clear.IsEnabled = true;
                Button_SaveFile.IsEnabled = true;

                TextBox_RxWindow.Visibility = Visibility.Visible;
                ChartPlotter_Data.Visibility = Visibility.Hidden;
                // Removes this plot's graph so the next plot starts from an empty chart instead of
                // stacking lines.
                ChartPlotter_Data.Children.Remove(datax);
            }
        }

        //定义变量区          
        int rx_cnt = 0;                          //串口发送和接收实时计数                            
        /// <summary>
        /// Both counters count bytes: rx_cnt grows by each read's length, tx_cnt by 10 per frame.
        /// </summary>
        int tx_cnt = 0;
        /// <summary>
        /// Only 0 (show received text) and 1 (read and discard) are handled; any other value leaves
        /// incoming bytes in the port buffer.
        /// </summary>
        int stop_receive_flag = 0;           // 串口数据接收暂停标志      
        /// <summary>
        /// PWM sent with every frame; updated by the PWM box's TextChanged handler and reread
        /// before each manual send.
        /// </summary>
        int init_pwm_value = 0;   
        /// <summary>
        /// One 10-byte frame buffer shared by every sender; each sender rewrites all 10 bytes
        /// before writing.
        /// </summary>
        byte[] buf_tx = new byte[10];         //串口发送数组
        /// <summary>
        /// Reused across receive calls and cleared at the start of each one.
        /// </summary>
        private StringBuilder builder = new StringBuilder();     //避免在事件处理方法中反复的创建，定义到外面。

        /// <summary>
        /// Placeholder until the first plot replaces it with the graph returned by AddLineGraph.
        /// </summary>
        LineGraph datax = new LineGraph();     //画图变量           

        /// <summary>
        /// Win32 lookup of a top-level window by title; used with a null class name to find the
        /// auto-closing message boxes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Win32 WM_CLOSE message, posted to a message box to close it as if the user had dismissed
        /// it.
        /// </summary>
        public const int WM_CLOSE = 0x10;

        //底层串口数据接收中断函数（处理串口自动接收的数据：显示+计算帧头等）  
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived fires on a worker thread, while the text boxes may only be touched on
            // the UI thread, so the work is queued to the Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateUiTextDelegate(process_comm_receive));
        }

        public delegate void UpdateUiTextDelegate();
        public void process_comm_receive()
        {
            // BytesToRead is taken when the queued call runs, not when the event fired, so one
            // call can pick up bytes from several events and a later call may find zero bytes.
            int num = com1.BytesToRead;                                     //获取接收缓冲区中数据的字节数
            byte[] readBuffer = new byte[num];                    //创建一个大小为n的byte数组，用于存储读取的n个字节数据
            // The bytes are read in both branches so the port buffer keeps draining; only the
            // paused branch throws them away.
            if (stop_receive_flag == 0)
            {
                com1.Read(readBuffer, 0, num);                       //将data数组从第0个开始写入

                builder.Clear();
                // Encoding.ASCII turns any byte above 0x7F into '?'.
                builder.Append(Encoding.ASCII.GetString(readBuffer));
                TextBox_RxWindow.AppendText(builder.ToString());
                TextBox_RxWindow.ScrollToEnd();
                rx_cnt += num;
                TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            }
            else if (stop_receive_flag == 1)
            {
                // Paused: the read empties the buffer without display or counting, so these bytes
                // are gone for good.
                com1.Read(readBuffer, 0, num);                       //将data数组从第0个开始写入
            }           
        }
                
        //串口发送数据（普通自定义形式）
        private void Serial_Port_Send_PWM_Current_Value(int pwm_value,int current_value)
        {       
            // Frame layout: 0x55 header, 0x54 function byte, PWM in two bytes high first, current
            // in two bytes high first, four zero bytes.
            buf_tx[0] = 0x55;                                               //发送帧头 
            buf_tx[1] = 0x54;                                               //功能字                                                                     
            // Only the low 16 bits are sent; the PWM box clamps to 0..5000, which fits.
            buf_tx[2] = Convert.ToByte((pwm_value >> 8) & 0xff);            //发送PWM（高8位+低8位）
            buf_tx[3] = Convert.ToByte(pwm_value & 0xff);                      
            // Negative currents go out as 16-bit two's complement: -50 gives high byte 0xFF and
            // low byte 0xCE, and 3500 gives 0x0D, 0xAC.
            buf_tx[4] = Convert.ToByte((current_value >> 8) & 0xff);        //发送Current（高8位+低8位）
            buf_tx[5] = Convert.ToByte(current_value & 0xff);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            
            // Every frame is 10 bytes, so the TX count grows by 10 per send.
            tx_cnt = tx_cnt + 10;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
            // The PWM box shows init_pwm_value, not the pwm_value argument; the two differ when
            // called with 0 from the return path.
            TextBox_PWM.Text = init_pwm_value.ToString();
            TextBox_Current.Text = current_value.ToString();
        }               
                                    
        //运动模块测试_数字编号_0按钮
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {                        
            // Each preset button sends a fixed current with the current PWM value; the L buttons
            // send -50 down to -3500 and the R buttons the same magnitudes as positive values.
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 0);
        }

        private void Button_Send_L0_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -50); 
        }

        private void Button_Send_L1_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -100);
        }

        private void Button_Send_L2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -200);
        }

        private void Button_Send_L3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -500);
        }

        private void Button_Send_L4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -1000);
        }

        private void Button_Send_L5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -1500);
        }

        private void Button_Send_L6_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -2000);
        }

        private void Button_Send_L7_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -2500);
        }

        private void Button_Send_L8_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -3000);
        }

        private void Button_Send_L9_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, -3500);
        }

        //运动模块测试_数字编号_0按钮
        private void Button_Send_R0_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of Button_Send_L0_Click with the sign flipped.
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 50);
        }
        //运动模块测试_数字编号_1按钮
        private void Button_Send_R1_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 100);
        }

        //运动模块测试_数字编号_2按钮
        private void Button_Send_R2_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 200);
        }

        //运动模块测试_数字编号_3按钮
        private void Button_Send_R3_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 500);
        }

        //运动模块测试_数字编号_4按钮
        private void Button_Send_R4_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 1000);
        }

        //运动模块测试_数字编号_5按钮
        private void Button_Send_R5_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 1500);
        }

        //运动模块测试_数字编号_6按钮
        private void Button_Send_R6_Click(object sender, RoutedEventArgs e)
        {            
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 2000);
        }

        //运动模块测试_数字编号_7按钮
        private void Button_Send_R7_Click(object sender, RoutedEventArgs e)
        {            
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 2500 );
        }

        //运动模块测试_数字编号_8按钮
        private void Button_Send_R8_Click(object sender, RoutedEventArgs e)
        {            
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 3000);
        }

        //运动模块测试_数字编号_9按钮   
        private void Button_Send_R9_Click(object sender, RoutedEventArgs e)
        {
            Serial_Port_Send_PWM_Current_Value(init_pwm_value, 3500);
        }

        //串口发送窗口发送按键
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {           
            try
            {
                // Both boxes are reparsed at send time; a parse failure in either skips the send
                // and shows the warning.
                int temp_current = int.Parse(TextBox_Current.Text);
                init_pwm_value = int.Parse(TextBox_PWM.Text);
                Serial_Port_Send_PWM_Current_Value(init_pwm_value, temp_current); 
            }
            catch
            {
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK,MessageBoxImage.Warning);
            }
        }
        
        //串口发送窗口发送按键
        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int temp_current = int.Parse(TextBox_Current.Text);
                // Same as Button_Send_Click but sends the typed current with its sign flipped, so
                // typing 500 sends -500.
                temp_current = -temp_current;
                init_pwm_value = int.Parse(TextBox_PWM.Text);
                Serial_Port_Send_PWM_Current_Value(init_pwm_value, temp_current);
            }
            catch
            {
                StartKiller(1000);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }              

        //“清除计数”按键               
        private void Button_Send_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Only the TX counter is reset; the receive side and its text are untouched.
            tx_cnt = 0;
            TextBox_Send_Cnt.Text = "TX:" + tx_cnt.ToString();
        }

        //“清空”按键   ,种类：接收清除                         
        private void Button_Receive_Clear_Click(object sender, RoutedEventArgs e)
        {                        
            // Resets the RX byte count and empties the receive box, which also removes anything a
            // later plot or save would have used.
            rx_cnt = 0;
            TextBox_Receive_Cnt.Text = "RX:" + rx_cnt.ToString();
            TextBox_RxWindow.Text = "";
        }

        //停止显示数据
        private void Button_Receive_Stop_Start_Click(object sender, RoutedEventArgs e)
        {            
            // Toggles between showing incoming text and discarding it, with the caption naming the
            // action the next click will take.
            if (stop_receive_flag == 0){
                stop_receive_flag = 1;                                              //暂停显示
                Button_Receive_Stop_Start.Content = "继续接收";
            }else if (stop_receive_flag == 1){
                stop_receive_flag = 0;                                              //继续显示
                Button_Receive_Stop_Start.Content = "暂停接收";
            }
        }

        //保存文件功能，拓展文件名格式（.txt），会写入接收窗口所有文本        
        private void Button_SaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Saving is refused while receiving so the text box cannot change during the write.
            if (stop_receive_flag == 0)
            {
                StartKiller(1000);
                MessageBox.Show("请先点击暂停接收，再执行保存文本操作!", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "文本文档(.txt)|*.txt";                                    //保存文本格式
                // Checked before the dialog opens, so no file prompt appears for empty text.
                if (TextBox_RxWindow.Text == string.Empty)
                {
                    StartKiller(1000);
                    MessageBox.Show("要写入的文件内容不能为空！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                } 
                if (sfd.ShowDialog() == true)
                {
                    try
                    {
                        // The second argument true appends to an existing file rather than
                        // overwriting it.
                        using (StreamWriter sw = new StreamWriter(sfd.FileName, true))         //创建写入文件实例
                        {
                            sw.WriteLine(TextBox_RxWindow.Text);
                        }
                    }
                    catch
                    {
                        // No StartKiller here, so this warning stays until the user closes it.
                        MessageBox.Show("写入失败！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    StartKiller(1000);
                    MessageBox.Show("写入成功,请打开文件查看！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }         
        }

        #region 定义一些 弹出消息窗口杀死函数 复用
        //   1000 对应 1秒；
        private void StartKiller(int tim)
        {
            // Every box shown right after StartKiller closes itself after tim ms; StartKiller must
            // come before MessageBox.Show because Show blocks until the box is closed.
            System.Timers.Timer timer = new System.Timers.Timer();                      //开启杀死对话框线程
            timer.Interval = tim;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why closing
            // goes through Win32 calls rather than WPF objects.
            timer.Elapsed += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// A System.Timers.Timer repeats by default, so it is stopped after the first tick to close
        /// just one box.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            (sender as System.Timers.Timer).Stop();
        }

        private void KillMessageBox()
        {
            const string errorWindow = "提示";                                                  //要找的窗体 名称
            // Matches by title only, so it finds whichever top-level window titled "提示" Win32
            // returns first; every warning box here uses that title.
            IntPtr ptr = FindWindow(null, errorWindow);
            if (ptr != IntPtr.Zero)
            {
                // PostMessage queues WM_CLOSE and returns without waiting for the box to close.
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
        #endregion 

        private void TextBox_PWM_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            try
            {

                // Clamps PWM into 0..5000: typing 6000 rewrites the box to 5000, typing -3
                // rewrites it to 0, and the caret is moved to the end after each rewrite.
                value = int.Parse(TextBox_PWM.Text);
                if (value >= 5000)
                {
                    value = 5000;
                    TextBox_PWM.Text = value.ToString();
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
                else if (value < 0)
                {
                    value = 0;
                    TextBox_PWM.Text = value.ToString();
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
                init_pwm_value = value;
            }
            catch
            {
                // An empty box or a lone "+" counts as unfinished input and is left alone; any
                // other unparseable text is reset to "0" with a warning.
                if (TextBox_PWM.Text != "" && TextBox_PWM.Text != "+")
                {
                    TextBox_PWM.Text = "0";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);                    
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void TextBox_Current_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            try {
               
                // Clamps the current to -32768..32767, the range a signed 16-bit value can hold,
                // matching the two bytes it is sent in; the value is not stored and is read again
                // at send time.
                value = int.Parse(TextBox_Current.Text);
                if (value >= 32767)
                {
                    value = 32767;                  
                    TextBox_Current.Text = value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
                else if (value < -32768)
                {
                    value = -32768;                  
                    TextBox_Current.Text = value.ToString();
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);
                }
             }
             catch
             {
                // Unlike the PWM box, a lone "-" is also allowed here so a negative number can be
                // typed.
                if (TextBox_Current.Text != "-" && TextBox_Current.Text != ""&& TextBox_Current.Text != "+")
                {
                    TextBox_Current.Text = "0";
                    TextBox_Current.Select(TextBox_Current.Text.Length, 0);                  
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            } 
        }

        private void TextBox_Current_KeyDown(object sender, KeyEventArgs e)
        {            
            // Pressing Enter in the current box sends the same frame as Button_Send_Click.
            if (e.Key == Key.Enter)
            {
                try
                {
                    int temp_current = int.Parse(TextBox_Current.Text);
                    init_pwm_value = int.Parse(TextBox_PWM.Text);
                    Serial_Port_Send_PWM_Current_Value(init_pwm_value, temp_current);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }


        private void TextBox_PWM_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                try
                {
                    // Pressing Enter in the PWM box sends the same frame as Button_Send_Click.
                    int temp_current = int.Parse(TextBox_Current.Text);
                    init_pwm_value = int.Parse(TextBox_PWM.Text);
                    Serial_Port_Send_PWM_Current_Value(init_pwm_value, temp_current);
                }
                catch
                {
                    StartKiller(1000);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //延时函数（注意：不是精确延时，会多出几个ms）
        volatile int delay_flag = 0;
        /// <summary>
        /// Starts a timer that clears delay_flag, then spins until it does; volatile makes the loop
        /// reread the flag written by the timer thread, and the calling thread does nothing else
        /// meanwhile.
        /// </summary>
        private void delay_ms(int tim)           //延时函数（非精确）
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += Timer_Tick_For_delay_ms;
            // Set before Start so the loop cannot see a stale 0 if the timer fires quickly.
            delay_flag = 1;
            timer.Start();
            while (delay_flag == 1) ;
        }

        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            delay_flag = 0;
            (sender as System.Timers.Timer).Stop();
        }

        //返回PID界面
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            // The PID window is built first but shown only after the mode-change frames and waits
            // below.
            PIDWindow newpidwindow = new PIDWindow(com1,this_driver_version); 

            Hide();
            // Removing through a new delegate instance works because delegates with the same
            // target and method compare equal; after this the window stops reading the port.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);  //解除绑定事件                   
            
            // Zero PWM and zero current go out first, with a 100 ms gap before the mode-change
            // frame.
            Serial_Port_Send_PWM_Current_Value(0, 0);
            delay_ms(100);
            // Same 0x55/0x55 all-0xff frame as the Unloaded handler.
            buf_tx[0] = 0x55;                                               //发送帧头 
            buf_tx[1] = 0x55;                                               //功能字改为0x55退出调试，进入正常电机流程     
            buf_tx[2] = 0xff;
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;
            buf_tx[6] = 0xff;  
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;  
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
            // Waits 400 ms after the mode-change frame before the PID window appears and the next
            // frame is sent.
            delay_ms(400);
            newpidwindow.Show();
            // Sent after the PID window is shown; function byte 0x5a with an all-0xff payload.
            buf_tx[0] = 0x55;                                               //发送帧头 
            buf_tx[1] = 0x5a;                                               //功能字
            buf_tx[2] = 0xff;
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }
        
    }
}
