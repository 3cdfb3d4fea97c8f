/*
 * Gives a window for reading and writing three device settings, and for sending a factory reset,
 * over a serial port handed in by the caller. Each button builds a 10-byte frame in buf_tx that
 * starts with 0x55 and a command byte, then writes it. The read and write buttons also attach
 * comm_DataReceived. Incoming bytes are gathered on the UI thread into buf_rx until a full 10-byte
 * frame is present. The command byte of that frame then picks which pair of radio buttons the
 * reply sets. Closing the window sends a final frame and ends the whole process.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.IO.Ports;
using System.Windows.Threading;
using System.Diagnostics;
namespace CalvoVel
{
    /// <summary>
    /// FactoryResetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FactoryResetWindow : Window
    {
        /// <summary>
        /// Shared port supplied by the caller. This window never opens or closes it, so every Write
        /// here needs it already open.
        /// </summary>
        SerialPort com1;

        /// <summary>
        /// Outgoing frame, reused by every send. Each sender rewrites all 10 bytes before writing,
        /// so nothing from an earlier frame is sent again.
        /// </summary>
        byte[] buf_tx = new byte[10];
        /// <summary>
        /// Receive buffer. Only indices 0 to 9 are ever filled, because each read is capped at 10 -
        /// rx_cnt.
        /// </summary>
        byte[] buf_rx = new byte[100];
        /// <summary>
        /// Count of frame bytes gathered so far, from 0 to 10. It carries across DataReceived
        /// events, so a frame split over several events is joined, and it goes back to 0 once a
        /// frame is complete.
        /// </summary>
        int rx_cnt = 0;
        /// <summary>
        /// Takes over the caller's port and raises its RTS line. The receive handler is not
        /// attached here; the read and write buttons attach it.
        /// </summary>
        public FactoryResetWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
        }
        /// <summary>
        /// Parameterless delegate type used to queue process_comm_receive on the Dispatcher.
        /// </summary>
        public delegate void delegate1();
        //----------------------------------------------------------------------------
        // Function : comm_DataReceived
        // Comments : Form
        //----------------------------------------------------------------------------
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a worker thread, so parsing is queued to the
            // window's Dispatcher, where the radio buttons may be touched. BeginInvoke returns
            // without waiting for it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        //----------------------------------------------------------------------------
        // Function : process_comm_receive
        // Comments : Form
        //----------------------------------------------------------------------------
        public void process_comm_receive()
        {
            int n;
            // Snapshot of the waiting bytes. Bytes that arrive after this stay in the port for a
            // later pass.
            n = com1.BytesToRead;

            try
            {
                // Reads no more than the current frame still needs. Example: with rx_cnt 6 and 7
                // bytes waiting, Math.Min(7, 4) reads 4, rx_cnt becomes 10 and 3 bytes stay in the
                // port. Read may return fewer bytes than asked; rx_cnt then stays below 10 until
                // the next call.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }

            // Only a complete 10-byte frame is decoded. A partial frame waits for the next
            // DataReceived.
            if (rx_cnt >= 10)
            {
                // The counter is cleared before decoding, so the next bytes start a new frame at
                // index 0 whichever branch runs below.
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                //判断蜂鸣器状态数据是否落下
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x73 &&buf_rx[3] == 0x00 && buf_rx[4] == 0x00
                    && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    //判断开启蜂鸣器指令是否落下
                    if (buf_rx[2] == 0x01)
                    { 
                        // A reply is accepted only when it has 0x55, the command byte of the
                        // request, and zeros in bytes 3 to 9. Byte 2 then picks the option: 0x01
                        // for the first button, 0x02 for the second. Setting IsChecked first
                        // raises the Checked handler, which paints the option yellow with an
                        // asterisk. The lines after it restore plain labels and black text, so a
                        // value reported by the device shows unmarked.
                        RadioButton_Beep_ON.IsChecked = true;
                        RadioButton_Beep_ON.Content = "蜂鸣器打开";
                        RadioButton_Beep_OFF.Content = "蜂鸣器关闭";
                        RadioButton_Beep_ON.Foreground = Brushes.Black;
                        RadioButton_Beep_OFF.Foreground = Brushes.Black;
                    }
                    //判断关闭蜂鸣器指令是否落下
                    else if (buf_rx[2] == 0x02)
                    {
                        // If this button was already checked, no Checked event fires, but these
                        // lines still clear any asterisk left from a selection made on screen.
                        RadioButton_Beep_OFF.IsChecked = true;
                        RadioButton_Beep_ON.Content = "蜂鸣器打开";
                        RadioButton_Beep_OFF.Content = "蜂鸣器关闭";
                        RadioButton_Beep_ON.Foreground = Brushes.Black;
                        RadioButton_Beep_OFF.Foreground = Brushes.Black;
                    }
                    else
                    {
                        // Any byte 2 other than 0x01 or 0x02 leaves the buttons unchanged.
                        MessageBox.Show("蜂鸣器指令内容不对！", "提示");
                    }
                }
                //判断PWM频率数据是否落下
                else if (buf_rx[0] == 0x55 && buf_rx[1] == 0x74 && buf_rx[3] == 0x00 && buf_rx[4] == 0x00
                    && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    //判断设置为14400指令是否落下
                    if (buf_rx[2] == 0x01)
                    {
                        // The 0x74 reply is decoded the same way as the 0x73 one, applied to the
                        // 14.4 and 28.8 kHz pair.
                        RadioButton_14400.IsChecked = true;
                        RadioButton_14400.Content = "14.4 KHz";
                        RadioButton_28800.Content = "28.8 KHz";
                        RadioButton_14400.Foreground = Brushes.Black;
                        RadioButton_28800.Foreground = Brushes.Black;
                    }
                    //判断设置为28800指令是否落下
                    else if (buf_rx[2] == 0x02)
                    { 
                        RadioButton_28800.IsChecked = true;
                        RadioButton_14400.Content = "14.4 KHz";
                        RadioButton_28800.Content = "28.8 KHz";
                        RadioButton_14400.Foreground = Brushes.Black;
                        RadioButton_28800.Foreground = Brushes.Black;
                    }
                    else
                    {
                        MessageBox.Show("PWM频率指令内容不对！", "提示");
                    }
                }
                //判断上电抱死设置是否落下
                else if (buf_rx[0] == 0x55 && buf_rx[1] == 0x79 && buf_rx[3] == 0x00 && buf_rx[4] == 0x00
                     && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    //判断是否为上电抱死
                    if (buf_rx[2] == 0x01)
                    {
                        // The 0x79 reply drives the locking pair in the same way.
                        RadioButton_Yes_Locking.IsChecked = true;
                        RadioButton_Yes_Locking.Content = "上电抱死电机";
                        RadioButton_No_Locking.Content = "上电释放电机";
                        RadioButton_Yes_Locking.Foreground = Brushes.Black;
                        RadioButton_No_Locking.Foreground = Brushes.Black;
                    }
                    //判断是否为上电释放
                    else if (buf_rx[2] == 0x02)
                    {
                        RadioButton_No_Locking.IsChecked = true;
                        RadioButton_Yes_Locking.Content = "上电抱死电机";
                        RadioButton_No_Locking.Content = "上电释放电机";
                        RadioButton_Yes_Locking.Foreground = Brushes.Black;
                        RadioButton_No_Locking.Foreground = Brushes.Black;
                    }
                    else
                    {
                        MessageBox.Show("上电抱死设置的指令内容不对！", "提示");
                    }
                }
                else
                {
                    // A frame that matches none of the three patterns is reported and dropped.
                    // Since rx_cnt is already 0, the next 10 bytes are taken as a new frame.
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void TextBlock_DownLoad_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor while the pointer is over the download text; MouseLeave puts
            // the arrow back.
            this.Cursor = Cursors.Hand;
        }
        private void TextBlock_DownLoad_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        private void TextBlock_DownLoad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hands a web address to Process.Start to open the download page.
            Process.Start("http://www.motor-drivers.example/download.html");
        }

        private void Button_Factory_Reset_Click(object sender, RoutedEventArgs e)
        {
            // Factory reset frame: command 0x67, with the eight remaining bytes all 0x55. This
            // button does not attach comm_DataReceived, so a reply is parsed only if a read or
            // write button attached it earlier.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x67;
            buf_tx[2] = 0x55;
            buf_tx[3] = 0x55;
            buf_tx[4] = 0x55;
            buf_tx[5] = 0x55;
            buf_tx[6] = 0x55;
            buf_tx[7] = 0x55;
            buf_tx[8] = 0x55;
            buf_tx[9] = 0x55;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // The new instance is started first, because closing runs the Unloaded handler, which
            // sends the leave-configuration frame and ends this process.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void FactoryResetWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Final frame: command byte 0x55, with 0xff filling bytes 2 to 9. It is written before
            // the process ends.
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
            com1.Write(buf_tx, 0, 10);
            // Environment.Exit ends the whole process here, not just this window, so any other
            // open window closes with it.
            Environment.Exit(Environment.ExitCode); 
        }

        private void Button_Write_Beep_Status_Click(object sender, RoutedEventArgs e)
        {
            //修改蜂鸣器状态
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Removing the handler before adding it keeps one subscription however many times the
            // buttons are pressed, so each received chunk queues one parse. Removing a handler
            // that was never attached does nothing.
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Write frame: byte 2 carries the chosen option (0x01 for ON, 0x02 for OFF), and bytes
            // 3 to 9 are 0xff instead of the zeros of a read request. With neither button checked,
            // nothing is sent.
            if (RadioButton_Beep_ON.IsChecked == true)
            {
                buf_tx[2] = 0x01;
            }
            else if (RadioButton_Beep_OFF.IsChecked == true)
            {
                buf_tx[2] = 0x02;
            }
            else
                return;
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x73;
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Read_Beep_Status_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Read request: the same command byte as the write, with bytes 2 to 9 zero.
            // process_comm_receive decodes the reply.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x73;
            buf_tx[2] = 0x00;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x00;
            buf_tx[5] = 0x00;
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void RadioButton_Beep_ON_Checked(object sender, RoutedEventArgs e)
        {
            // Yellow text and a trailing asterisk mark an option chosen on screen. The reply
            // branch in process_comm_receive removes the mark when the device reports a value.
            RadioButton_Beep_ON.Foreground = Brushes.Yellow;
            RadioButton_Beep_ON.Content = "蜂鸣器打开*";
            RadioButton_Beep_OFF.Foreground = Brushes.Black;
            RadioButton_Beep_OFF.Content = "蜂鸣器关闭";
        }

        private void RadioButton_Beep_OFF_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Beep_ON.Foreground = Brushes.Black;
            RadioButton_Beep_ON.Content = "蜂鸣器打开";
            RadioButton_Beep_OFF.Foreground = Brushes.Yellow;
            RadioButton_Beep_OFF.Content = "蜂鸣器关闭*";
        }

        private void RadioButton_14400_Checked(object sender, RoutedEventArgs e)
        {
            // Same marking as the beep pair, for the PWM frequency pair.
            RadioButton_14400.Foreground = Brushes.Yellow;
            RadioButton_14400.Content = "14.4 KHz*";
            RadioButton_28800.Foreground = Brushes.Black;
            RadioButton_28800.Content = "28.8 KHz";
        }

        private void RadioButton_28800_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_14400.Foreground = Brushes.Black;
            RadioButton_14400.Content = "14.4 KHz";
            RadioButton_28800.Foreground = Brushes.Yellow;
            RadioButton_28800.Content = "28.8 KHz*";
        }

        private void Button_Read_PWM_Frequency_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Read request with command 0x74, decoded by the PWM branch of process_comm_receive.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x74;
            buf_tx[2] = 0x00;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x00;
            buf_tx[5] = 0x00;
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Write_PWM_Frequency_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // 0x01 selects 14.4 kHz and 0x02 selects 28.8 kHz, the same values the reply branch
            // decodes.
            if (RadioButton_14400.IsChecked == true)
            {
                buf_tx[2] = 0x01;
            }
            else if (RadioButton_28800.IsChecked == true)
            {
                buf_tx[2] = 0x02;
            }
            else
                return;
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x74;
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }

        private void RadioButton_Yes_Locking_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Yes_Locking.Foreground = Brushes.Yellow;
            RadioButton_Yes_Locking.Content = "上电抱死电机*";
            RadioButton_No_Locking.Foreground = Brushes.Black;
            RadioButton_No_Locking.Content = "上电释放电机";
        }

        private void RadioButton_No_Locking_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Yes_Locking.Foreground = Brushes.Black;
            RadioButton_Yes_Locking.Content = "上电抱死电机";
            RadioButton_No_Locking.Foreground = Brushes.Yellow;
            RadioButton_No_Locking.Content = "上电释放电机*";
        }

        private void Button_Read_Locking_State_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Read request with command 0x79, for the locking setting.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x79;
            buf_tx[2] = 0x00;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x00;
            buf_tx[5] = 0x00;
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Write_Locking_State_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // 0x01 selects RadioButton_Yes_Locking and 0x02 selects RadioButton_No_Locking,
            // matching the reply branch.
            if (RadioButton_Yes_Locking.IsChecked == true)
            {
                buf_tx[2] = 0x01;
            }
            else if (RadioButton_No_Locking.IsChecked == true)
            {
                buf_tx[2] = 0x02;
            }
            else
                return;
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x79;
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
