/*
 * Drives a Hall-sensor self-learning dialog over a serial port the caller has already opened.
 * Buttons fill the shared buf_tx with fixed 10-byte frames and write them. Replies come back
 * through comm_DataReceived, which the read and self-learning buttons attach. Each reply is built
 * up across calls in buf_rx and rx_cnt on the UI thread, then matched against three patterns: one
 * fills the sequence box, one ends the self-learning run and one reports a failure. A timer closes
 * the "提示" box shown during self-learning, and unloading the window writes a fixed frame and ends
 * the whole process.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.IO.Ports;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// HallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HallWindow : Window
    {
        SerialPort com1;
        public HallWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
        }

        /// <summary>
        /// Runs when the window unloads, including after each this.Close() below. The frame is
        /// written before Environment.Exit, so it is sent before the process and any other open
        /// windows end.
        /// </summary>
        private void HallWindow_Unloaded(object sender, RoutedEventArgs e)
        {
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

        /*****************************COM1的收发部分**************************************/
        private byte[] buf_tx = new byte[10];
        private byte[] buf_rx = new byte[100];
        /// <summary>
        /// Count of frame bytes gathered so far. It persists between calls, so a frame split across
        /// several DataReceived events is assembled in place.
        /// </summary>
        private int rx_cnt = 0;
        /// <summary>
        /// SerialPort raises this on a worker thread, so it only queues process_comm_receive onto
        /// the UI dispatcher, where buf_rx and the controls are used.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        public delegate void delegate1();//用于跨线程访问
        /// <summary>
        /// Reads at most the bytes still missing from the current 10-byte frame. For example, with
        /// rx_cnt at 6 and 9 bytes waiting, it reads 4, completes the frame and leaves 5 in the
        /// port.
        /// </summary>
        public void process_comm_receive()
        {
            int n;
            n = com1.BytesToRead;
            try
            {
                // If Read throws, rx_cnt keeps its value and the check below still runs on the
                // bytes already held.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }
            if (rx_cnt >= 10)
            {
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                // Reply to the read query: byte 2 carries the Hall sequence and bytes 3-9 must be
                // zero. Any other pattern falls through to the error box.
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x76 && buf_rx[3] == 0x00 && buf_rx[4] == 0x00 && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)//读取霍尔传感器接受数据
                {
                    // Setting Text fires TextBox_Hall_Sequence_TextChanged, which turns the text
                    // red and resets values outside 1-6 to "1". The colour is therefore set back
                    // to black only afterwards, to mark the value as read from the device.
                    TextBox_Hall_Sequence.Text = buf_rx[2].ToString();
                    TextBox_Hall_Sequence.Foreground = Brushes.Black;
                    Button_Write_Parameters.IsEnabled = true;//写参数使能
                }
                else if (buf_rx[0] == 0x55 && buf_rx[1] == 0x77 && buf_rx[2] == 0x00 && buf_rx[3] == 0x00 && buf_rx[4] == 0x00 && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)//霍尔自学习成功结果
                {
                    Button_Write_Parameters.IsEnabled = false;//写参数失能
                    MessageBox.Show("霍尔自学习完成！", "提示");
                    // As after a failure, closing raises Unloaded, which ends the process.
                    this.Close();
                }
                else if (buf_rx[0] == 0x55 && buf_rx[1] == 0x78 && buf_rx[2] == 0x00 && buf_rx[3] == 0x00 && buf_rx[4] == 0x00 && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)//霍尔自学习失败结果
                {
                    MessageBox.Show("霍尔传感器出错，霍尔自学习失败，请检查霍尔传感器接线！", "提示");
                    this.Close();
                }
                else
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }
        /// <summary>
        /// Asks for confirmation first. Cancel sends nothing and leaves the buttons enabled.
        /// </summary>
        private void Button_HallStudy_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("请确认电机是可以自由转动的，否则请点取消！！！", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Button_HallStudy.IsEnabled = false;
                Button_Turn_Opposite.IsEnabled = false;
                Button_Read_Parameters.IsEnabled = false;
                Button_Write_Parameters.IsEnabled = false;
                // Removing before adding keeps a single subscription however many times this
                // button or the read button has run, so each received chunk is queued once.
                com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
                com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
                buf_tx[0] = 0x55; buf_tx[1] = 0x77; buf_tx[2] = 0x00; buf_tx[3] = 0x00; buf_tx[4] = 0x00;
                buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00; buf_tx[8] = 0x00; buf_tx[9] = 0x00;
                com1.Write(buf_tx, 0, 10);
                // The timer must start before MessageBox.Show, because Show blocks until the box
                // closes. After 2000 ms the timer closes this informational box, and the window
                // goes on waiting for the success or failure frame.
                StartKiller(2000);
                MessageBox.Show("正在执行霍尔自学习程序，请不要操作调试软件，完成后软件将自动关闭！", "提示");
            }
        }
        /// <summary>
        /// Launches a new copy of the executable. Close then fires Unloaded, which writes the fixed
        /// frame and exits this process.
        /// </summary>
        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }
        public const int WM_CLOSE = 0x10;
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// One-shot timer: Timer_Tick stops it after its first Elapsed, which fires on a
        /// thread-pool thread. Only Win32 calls are made there, not WPF ones.
        /// </summary>
        private void StartKiller(int tim)
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Tick);
            timer.Start();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            KillMessageBox();
            ((System.Timers.Timer)sender).Stop();
        }
        private void KillMessageBox()
        {
            // Finds a top-level window by its caption alone, so whichever box titled "提示" is found
            // at that moment is the one closed. If none is open, nothing happens.
            IntPtr ptr = FindWindow(null, "提示");
            if (ptr != IntPtr.Zero)
            {
                PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Keeps the box to a single value from 1 to 6. Any other integer is replaced by "1" with
        /// the caret at the end, so "7" becomes "1". Replacing the text re-enters this handler
        /// once, and "1" passes.
        /// </summary>
        private void TextBox_Hall_Sequence_TextChanged(object sender, TextChangedEventArgs e)
        {
            int seq;
            try
            {
                TextBox_Hall_Sequence.Foreground = Brushes.Red;//改动之后颜色变为红色，下次上位机读取之后颜色变回黑色
                seq = int.Parse(TextBox_Hall_Sequence.Text);
                if (!(seq == 1 || seq == 2 || seq == 3 || seq == 4 || seq == 5 || seq == 6))//序号范围内，不执行下列语句，范围外则防止用户误输到范围外
                {
                    seq = 1;
                    TextBox_Hall_Sequence.Text = "1";
                    TextBox_Hall_Sequence.Select(TextBox_Hall_Sequence.Text.Length, 0);
                }
            }
            catch
            {
                // Non-numeric text such as "a" is reset to "1" with a warning. An empty box is
                // left as it is, so the user can clear it and type a new digit.
                if (TextBox_Hall_Sequence.Text != "")//排除第一次键入是空的情况
                {
                    TextBox_Hall_Sequence.Text = "1";
                    TextBox_Hall_Sequence.Select(TextBox_Hall_Sequence.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void Button_Read_Parameters_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55; buf_tx[1] = 0x76; buf_tx[2] = 0x00; buf_tx[3] = 0x00; buf_tx[4] = 0x00;
            buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00; buf_tx[8] = 0x00; buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Uses the same 0x76 command byte as the read query but ends in 0xFF bytes instead of
        /// zeros. It does not attach the receive handler, so replies are processed only if a read
        /// or self-learning click attached it earlier.
        /// </summary>
        private void Button_Write_Parameters_Click(object sender, RoutedEventArgs e)
        {
            buf_tx[0] = 0x55; buf_tx[1] = 0x76;
            try
            {
                // Convert.ToByte rejects text that is not a whole number from 0 to 255, and then
                // nothing is written. The 1-6 range is enforced only by the TextChanged handler.
                buf_tx[2] = Convert.ToByte(TextBox_Hall_Sequence.Text);
            }
            catch
            {
                MessageBox.Show("霍尔序列编号输入数值不合法！", "警告");
                return;
            }
            buf_tx[3] = 0xFF; buf_tx[4] = 0xFF; buf_tx[5] = 0xFF; buf_tx[6] = 0xFF; buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF; buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// No reply frame is parsed for this command. The user judges the result by the device's
        /// buzzer.
        /// </summary>
        private void Button_Turn_Opposite_Click(object sender, RoutedEventArgs e)
        {
            buf_tx[0] = 0x55; buf_tx[1] = 0x5C; buf_tx[2] = 0x00; buf_tx[3] = 0x00; buf_tx[4] = 0x00;
            buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00; buf_tx[8] = 0x00; buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            MessageBox.Show("已发送电机转动方向取反信号，如有蜂鸣器提示，则表示取反成功！", "提示");
        }

    }
}
