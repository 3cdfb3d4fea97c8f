/*
 * Runs a scripted wiring check of motor and encoder over a serial port the caller has already
 * opened. Button_Next_Click writes a fixed series of 10-byte frames, with delay_ms pacing them: it
 * ramps a speed value up, queries feedback and ramps it back down. The one feedback reply is
 * decoded in process_comm_receive, which sets encoder_dir_change_flag from the signs of speed and
 * position and restarts the text in builder. The user's answer on direction, together with that
 * flag, decides which swap frames are sent. The gathered text is shown at the end, and unloading
 * writes a fixed frame and exits the process.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// MT1MT2CHACHB_Debug_Window.xaml 的交互逻辑
    /// </summary>
    //该函数用于编码器线序自动判断，会将CHA、CHB、MT1、MT2四根线序给拨正了。
    public partial class MT1MT2CHACHB_Debug_Window : Window
    {
        SerialPort com1;
        /// <summary>
        /// Set to 1 by delay_ms and cleared by Timer_Tick on a timer thread. It is volatile so the
        /// spinning loop rereads it on every pass.
        /// </summary>
        volatile int delay_flag = 0;
        /// <summary>
        /// Set only by a feedback reply: 1 when speed and position are both negative, 0 when both
        /// are positive. Other replies leave it unchanged from its starting 0.
        /// </summary>
        int encoder_dir_change_flag = 0;

        public MT1MT2CHACHB_Debug_Window(SerialPort comx)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
            builder.Append("\r\n");
        }
        /*****************************COM1的收发部分**************************************/
        private byte[] buf_tx = new byte[10];
        private byte[] buf_rx = new byte[100];
        private int rx_cnt = 0;
        /// <summary>
        /// Holds the text shown when Button_Next_Click finishes. process_comm_receive clears it, so
        /// only text added after the reply is handled reaches the display.
        /// </summary>
        StringBuilder builder = new StringBuilder();
        /// <summary>
        /// Raised on a worker thread, so it only queues the frame handling onto the UI dispatcher.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        public delegate void delegate1();//用于跨线程访问
        public void process_comm_receive()
        {
            short SampleSpeed = 0;
            int SamplePosition = 0;

            int n;
            n = com1.BytesToRead;
            try
            {
                // The read is capped at the bytes missing from the 10-byte frame. For example,
                // with rx_cnt at 3 and 12 bytes waiting, it reads 7 and leaves 5 for the next
                // pass.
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
                // Only the two header bytes are checked. Any other complete frame shows the
                // manual-direction message and changes nothing.
                if (buf_rx[0] == 0x23 && buf_rx[1] == 0x0B)
                {
                    // Answered right away with this fixed frame, before the values are decoded.
                    // This overwrites the shared buf_tx, which Button_Next_Click refills
                    // completely before each of its own writes.
                    buf_tx[0] = 0x23;
                    buf_tx[1] = 0x0A;
                    buf_tx[2] = 0x00;
                    buf_tx[3] = 0x00;
                    buf_tx[4] = 0x55;
                    buf_tx[5] = 0x55;
                    buf_tx[6] = 0x55;
                    buf_tx[7] = 0x55;
                    buf_tx[8] = 0x55;
                    buf_tx[9] = 0x55;
                    com1.Write(buf_tx, 0, 10);
                    // Bytes 4-5 form a big-endian 16-bit value. The int is turned back into bytes
                    // and its low two are read as a signed short on little-endian hosts, so
                    // 0xFF,0x38 gives 0xFF38 = -200 rather than 65336.
                    SampleSpeed = BitConverter.ToInt16((BitConverter.GetBytes((buf_rx[4] << 8) | buf_rx[5])), 0);
                    // Bytes 6-9 form a big-endian signed 32-bit position. For example,
                    // 0x00,0x00,0x01,0x00 gives 256, and four 0xFF bytes give -1, because the int
                    // shift wraps into the sign bit.
                    SamplePosition = BitConverter.ToInt32((BitConverter.GetBytes((buf_rx[6] << 24) | (buf_rx[7] << 16) | (buf_rx[8] << 8) | buf_rx[9])), 0);

                    builder.Clear();
                    builder.Append("\r\n");
                    builder.Append("\r\n");
                    builder.Append("采样速度=");
                    builder.Append(SampleSpeed);
                    builder.Append("\r\n");
                    builder.Append("采样位置=");
                    builder.Append(SamplePosition);
                    builder.Append("\r\n");
                    builder.Append("\r\n");
                    // Matching signs mean speed and position agree, so speed -200 with position
                    // -5000 sets the flag to 1. A zero in either value, or opposite signs, reaches
                    // the else branch and the flag keeps its previous value.
                    if ((SampleSpeed <0 && SamplePosition <0))
                    {
                        encoder_dir_change_flag = 1;
                    }
                    else if((SampleSpeed >0 && SamplePosition > 0)){
                        encoder_dir_change_flag=0;
                    }
                    else
                    {
                        MessageBox.Show("反馈速度和位置方向不一致，负反馈自动调整失败，请手动确定编码器和电机方向", "提示");
                    }
                }
                else
                {
                    MessageBox.Show("错误的数据接收，请手动确定编码器和电机方向", "提示");
                }
            }
        }


        /*******************************各个模块主题内容********************************/

        private void delay_ms(int tim)
        {
            // Blocks the calling thread by spinning until Timer_Tick clears delay_flag about tim
            // ms later, using a new timer for each call. The flag is set before Start so that an
            // early Elapsed cannot be overwritten and leave the loop spinning for ever. While it
            // spins on the UI thread, no queued receive callbacks or repaints run.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Tick);
            delay_flag = 1;
            timer.Start();
            while (delay_flag == 1) ;
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            delay_flag = 0;
            ((System.Timers.Timer)sender).Stop();
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new copy of the executable. Close then raises Unloaded, which writes the
            // fixed frame and exits this process.
            System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            // Disabled after one click. Every 0x23 command frame is padded to ten bytes with 0x55,
            // and delay_ms holds the UI thread between writes.
            Button_Next.IsEnabled = false;
            int temp;

            buf_tx[0] = 0x23;
            buf_tx[1] = 0x00;
            buf_tx[2] = 0x55;
            buf_tx[3] = 0x55;
            buf_tx[4] = 0x55;
            buf_tx[5] = 0x55;
            buf_tx[6] = 0x55;
            buf_tx[7] = 0x55;
            buf_tx[8] = 0x55;
            buf_tx[9] = 0x55;
            com1.Write(buf_tx, 0, 10);
            delay_ms(400);

            buf_tx[0] = 0x23;
            buf_tx[1] = 0x01;
            buf_tx[2] = 0x01;
            buf_tx[3] = 0x55;
            buf_tx[4] = 0x55;
            buf_tx[5] = 0x55;
            buf_tx[6] = 0x55;
            buf_tx[7] = 0x55;
            buf_tx[8] = 0x55;
            buf_tx[9] = 0x55;
            com1.Write(buf_tx, 0, 10);
            delay_ms(200);


            // Ramps the value in bytes 2-3 (high byte, then low byte) from 0 to 2400 in steps of
            // 100: 25 frames about 50 ms apart. For example, 2400 = 0x0960 is sent as 0x09, 0x60.
            // Convert.ToByte cannot fail, because each part is masked to 0-255.
            for (temp = 0; temp < 2500; temp = temp + 100)
            {
                buf_tx[0] = 0x23;
                buf_tx[1] = 0x02;
                buf_tx[2] = Convert.ToByte((temp >> 8) & 0xff);
                buf_tx[3] = Convert.ToByte((temp >> 0) & 0xff);
                buf_tx[4] = 0x55;
                buf_tx[5] = 0x55;
                buf_tx[6] = 0x55;
                buf_tx[7] = 0x55;
                buf_tx[8] = 0x55;
                buf_tx[9] = 0x55;
                com1.Write(buf_tx, 0, 10);
                delay_ms(50);
            }


            // Attached here, just before the query whose reply sets encoder_dir_change_flag.
            // Removing before adding keeps a single subscription across clicks.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x23;
            buf_tx[1] = 0x0A;
            buf_tx[2] = 0x32;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x55;
            buf_tx[5] = 0x55;
            buf_tx[6] = 0x55;
            buf_tx[7] = 0x55;
            buf_tx[8] = 0x55;
            buf_tx[9] = 0x55;
            com1.Write(buf_tx, 0, 10);



            // MessageBox.Show runs a modal loop in which the dispatcher processes queued work. The
            // reply to the query above can therefore be handled while this box is open. If it has
            // not arrived by the time of the click, encoder_dir_change_flag keeps its earlier
            // value.
            if (MessageBox.Show("设置这个方向为正方向?", "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)//点击否
            {
                // Ramps back down from 2500 to 100 in 25 frames. The loop stops before 0, so a 0
                // frame follows separately.
                for (temp = 2500; temp >= 100; temp = temp - 100)
                {
                    buf_tx[0] = 0x23;
                    buf_tx[1] = 0x02;
                    buf_tx[2] = Convert.ToByte((temp >> 8) & 0xff);
                    buf_tx[3] = Convert.ToByte((temp >> 0) & 0xff);
                    buf_tx[4] = 0x55;
                    buf_tx[5] = 0x55;
                    buf_tx[6] = 0x55;
                    buf_tx[7] = 0x55;
                    buf_tx[8] = 0x55;
                    buf_tx[9] = 0x55;
                    com1.Write(buf_tx, 0, 10);
                    delay_ms(50);
                }

                buf_tx[0] = 0x23;
                buf_tx[1] = 0x02;
                buf_tx[2] = 0x00;
                buf_tx[3] = 0x00;
                buf_tx[4] = 0x55;
                buf_tx[5] = 0x55;
                buf_tx[6] = 0x55;
                buf_tx[7] = 0x55;
                buf_tx[8] = 0x55;
                buf_tx[9] = 0x55;
                com1.Write(buf_tx, 0, 10);
                delay_ms(50);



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
                delay_ms(200);


                // The same command as HallWindow's direction button. In the No branch it is sent
                // whatever the encoder flag is.
                buf_tx[0] = 0x55;
                buf_tx[1] = 0x5C;
                buf_tx[2] = 0x00;
                buf_tx[3] = 0x00;
                buf_tx[4] = 0x00;
                buf_tx[5] = 0x00;
                buf_tx[6] = 0x00;
                buf_tx[7] = 0x00;
                buf_tx[8] = 0x00;
                buf_tx[9] = 0x00;
                com1.Write(buf_tx, 0, 10);

                builder.Append("正在进行电机线MT1、MT2对调\r\n");
                



                // The CHA/CHB swap frame goes out when the answer and the encoder signs disagree:
                // here No with flag 0, and in the Yes branch Yes with flag 1.
                if (encoder_dir_change_flag == 0)
                {
                    buf_tx[0] = 0x55;
                    buf_tx[1] = 0x5D;
                    buf_tx[2] = 0x00;
                    buf_tx[3] = 0x00;
                    buf_tx[4] = 0x00;
                    buf_tx[5] = 0x00;
                    buf_tx[6] = 0x00;
                    buf_tx[7] = 0x00;
                    buf_tx[8] = 0x00;
                    buf_tx[9] = 0x00;
                    com1.Write(buf_tx, 0, 10);
                    builder.Append("正在进行编码器CHA、CHB对调\r\n");
                }
            }
            else  //点击是
            {
                for (temp = 2500; temp >= 100; temp = temp - 100)
                {
                    buf_tx[0] = 0x23;
                    buf_tx[1] = 0x02;
                    buf_tx[2] = Convert.ToByte((temp >> 8) & 0xff);
                    buf_tx[3] = Convert.ToByte((temp >> 0) & 0xff);
                    buf_tx[4] = 0x55;
                    buf_tx[5] = 0x55;
                    buf_tx[6] = 0x55;
                    buf_tx[7] = 0x55;
                    buf_tx[8] = 0x55;
                    buf_tx[9] = 0x55;
                    com1.Write(buf_tx, 0, 10);
                    delay_ms(50);
                }

                buf_tx[0] = 0x23;
                buf_tx[1] = 0x02;
                buf_tx[2] = 0x00;
                buf_tx[3] = 0x00;
                buf_tx[4] = 0x55;
                buf_tx[5] = 0x55;
                buf_tx[6] = 0x55;
                buf_tx[7] = 0x55;
                buf_tx[8] = 0x55;
                buf_tx[9] = 0x55;
                com1.Write(buf_tx, 0, 10);


                // With Yes, only the encoder swap is sent, and only when both feedback signs were
                // negative. It is preceded by the same two 0xFF-padded frames as in the No branch.
                if (encoder_dir_change_flag == 1)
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
                    delay_ms(400);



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
                    delay_ms(200);

                    buf_tx[0] = 0x55;
                    buf_tx[1] = 0x5D;
                    buf_tx[2] = 0x00;
                    buf_tx[3] = 0x00;
                    buf_tx[4] = 0x00;
                    buf_tx[5] = 0x00;
                    buf_tx[6] = 0x00;
                    buf_tx[7] = 0x00;
                    buf_tx[8] = 0x00;
                    buf_tx[9] = 0x00;
                    com1.Write(buf_tx, 0, 10);

                    builder.Append("正在进行编码器CHA、CHB对调\r\n");

                }
            }

            // Everything gathered since the receive handler's Clear is shown once, at the very
            // end, because the window cannot refresh while delay_ms spins.
            builder.Append("\r\n");
            builder.Append("操作结束，请点击“重启软件”\r\n");

            TextBox_DisplayWindow.AppendText(builder.ToString());
            TextBox_DisplayWindow.ScrollToEnd();
        }

        private void MT1MT2CHACHB_Debug_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Same shutdown as HallWindow: the fixed frame is written, then the process exits,
            // which also ends any other open windows.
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
    }
}
