/*
 * Shows and edits a device's stall-protection settings over a serial port passed in by the caller,
 * using fixed 10-byte frames. The read and write buttons each attach the receive handler again and
 * send a request frame. Replies arrive on the port's thread and are queued to the UI thread. There
 * they are assembled into one frame, which sets the radio buttons and the three numeric boxes.
 * Edited boxes turn red and are clamped to their ranges as they change, and a valid reply turns
 * them black again. Unloading sends a fixed frame and ends the process.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO.Ports;
using System.Diagnostics;

namespace CalvoVel
{
    public partial class StallProtectionWindow : System.Windows.Window
    {
        /// <summary>
        /// Port handed in by the opener; every frame this window sends or reads goes through it.
        /// </summary>
        SerialPort com1;

        /// <summary>
        /// Request frame shared by every sender, so any byte a sender does not set keeps the value
        /// an earlier frame left.
        /// </summary>
        byte[] buf_tx = new byte[10];//发送
        byte[] buf_rx = new byte[100];//接收
        /// <summary>
        /// Counts bytes of the current frame already in buf_rx; frames are assembled in its first
        /// 10 bytes, and the count goes back to 0 when one is complete.
        /// </summary>
        int rx_cnt = 0;

        /// <summary>
        /// Each flag lets its box's first TextChanged event pass with no red marking or validation;
        /// every later change is checked.
        /// </summary>
        int Set_Current_first_in_flag = 0;
        int Set_Time_first_in_flag = 0;
        int Rec_Time_first_in_flag = 0;

        //***********创建委托*************
        public delegate void delegate1(); //数据接收

        public StallProtectionWindow(SerialPort comx, string driver_version) //构造函数
        {
            InitializeComponent();

            com1 = comx;
            com1.RtsEnable = true;        //RTS高， RS485设为接收
            com1.NewLine = "/r/n";        //换行
        }

        //数据接收事件委托
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived fires on a worker thread, and process_comm_receive writes to controls,
            // so the work is queued on the UI dispatcher rather than done here.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            int n;

            //接收数据
            n = com1.BytesToRead;  //返回接收到的有效字节数
            try
            {
                // Reads only what is still missing from the 10-byte frame, so a partial frame
                // carries over in rx_cnt. Example: 6 bytes arrive and rx_cnt becomes 6; then 7
                // arrive, 4 are read, rx_cnt reaches 10 and 3 stay in the port. If Read throws,
                // the message is shown and rx_cnt is unchanged.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));    //读取数据output
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }

            if (rx_cnt >= 10)  //接收完毕
            {
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));

                // Reply layout: 0x55 0x49, then a mode byte (0x01 off, 0x02 on; any other value
                // leaves the radios as they are), then 0x55, then three big-endian 16-bit values.
                // Any other header shows an error and the frame is dropped.
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x49 && buf_rx[3] == 0x55)
                {
                    if (buf_rx[2] == 0x01)
                    {
                        RadioButton_Close_Function.IsChecked = true;
                    }
                    else if (buf_rx[2] == 0x02)
                    {
                        RadioButton_Open_Function.IsChecked = true;
                    }

                    // Overrides the yellow colour and asterisk that a Checked handler may have
                    // just applied, so both options show in the plain style.
                    RadioButton_Close_Function.Foreground = Brushes.Black;
                    RadioButton_Open_Function.Foreground = Brushes.Black;

                    RadioButton_Close_Function.Content = "关闭堵转保护功能";
                    RadioButton_Open_Function.Content = "开启堵转保护功能";

                    // High byte first: bytes 0x01, 0x2C give 256 + 44 = 300.
                    int Set_Current_value = buf_rx[4] << 8 | buf_rx[5];
                    int Set_Time_value = buf_rx[6] << 8 | buf_rx[7];
                    int Rec_Time_value = buf_rx[8] << 8 | buf_rx[9];

                    // Setting Text raises TextChanged, which can mark the box red; the Foreground
                    // lines below set it back to black.
                    TextBox_Set_Current.Text = Set_Current_value.ToString();
                    TextBox_Set_Time.Text = Set_Time_value.ToString();
                    TextBox_Rec_Time.Text = Rec_Time_value.ToString();

                    TextBox_Set_Current.Foreground = Brushes.Black;
                    TextBox_Set_Time.Foreground = Brushes.Black;
                    TextBox_Rec_Time.Foreground = Brushes.Black;

                    // Writing becomes possible here, once a valid reply has filled the fields.
                    Button_Write_Parameters.IsEnabled = true;
                }
                else
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void StallProtectionWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Fixed frame of 0x55 0x55 followed by eight 0xFF bytes, sent before the process ends.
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
            // Ends the whole process, not just this window, with the current exit code.
            Environment.Exit(Environment.ExitCode);
        }

        //输入设定电流极限强制数据为数值型数据
        private void TextBox_Set_Current_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            if (Set_Current_first_in_flag == 0)
            {
                Set_Current_first_in_flag = 1;
            }
            else
            {
                try
                {
                    // Red marks the value as edited; only a valid received reply sets it back to
                    // black.
                    TextBox_Set_Current.Foreground = Brushes.Red;
                    value = Int32.Parse(TextBox_Set_Current.Text);
                    // Clamps to 0..32767. Rewriting Text raises this handler again, which parses
                    // the clamped value and changes nothing. A leading minus, as in -5, parses and
                    // becomes 0.
                    if (value >= 32767)   //判断上下限幅
                    {
                        value = 32767;
                        TextBox_Set_Current.Text = "32767";
                    }
                    if (value <= 0)
                    {
                        value = 0;
                        TextBox_Set_Current.Text = "0";
                    }
                }
                catch
                {
                    // On a parse failure the last character is removed. That edit raises this
                    // handler again, so a text that is still invalid loses one more character on
                    // each pass. Empty text also fails to parse but is left as it is, with no
                    // message.
                    if (TextBox_Set_Current.Text != "")
                    {
                        TextBox_Set_Current.Text = TextBox_Set_Current.Text.Remove(TextBox_Set_Current.Text.Length - 1);
                        TextBox_Set_Current.Select(TextBox_Set_Current.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        //输入设定时间数据为数值型数据
        private void TextBox_Set_Time_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            if (Set_Time_first_in_flag == 0)
            {
                Set_Time_first_in_flag = 1;
            }
            else
            {
                try
                {
                    TextBox_Set_Time.Foreground = Brushes.Red;
                    value = Int32.Parse(TextBox_Set_Time.Text);
                    // Same scheme as the current box, but the upper limit is 65535, the largest
                    // value two bytes can carry.
                    if (value >= 65535)   //判断上下限幅
                    {
                        value = 65535;
                        TextBox_Set_Time.Text = value.ToString();
                    }
                    if (value <= 0)
                    {
                        value = 0;
                        TextBox_Set_Time.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_Set_Time.Text != "")
                    {
                        TextBox_Set_Time.Text = TextBox_Set_Time.Text.Remove(TextBox_Set_Time.Text.Length - 1);
                        TextBox_Set_Time.Select(TextBox_Set_Time.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        //输入恢复时间数据为数值型数据
        private void TextBox_Rec_Time_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            if (Rec_Time_first_in_flag == 0)
            {
                Rec_Time_first_in_flag = 1;
            }
            else
            {
                try
                {
                    TextBox_Rec_Time.Foreground = Brushes.Red;
                    value = Int32.Parse(TextBox_Rec_Time.Text);
                    // Clamped to 0..65535 like the set-time box.
                    if (value >= 65535)   //判断上下限幅
                    {
                        value = 65535;
                        TextBox_Rec_Time.Text = value.ToString();
                    }
                    if (value <= 0)
                    {
                        value = 0;
                        TextBox_Rec_Time.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_Rec_Time.Text != "")
                    {
                        TextBox_Rec_Time.Text = TextBox_Rec_Time.Text.Remove(TextBox_Rec_Time.Text.Length - 1);
                        TextBox_Rec_Time.Select(TextBox_Rec_Time.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        private void Button_Write_Parameters_Click(object sender, RoutedEventArgs e)
        {
            int Set_Current_value = 0;
            int Set_Time_value = 0;
            int Rec_Time_value = 0;

            // Removing first keeps exactly one subscription however often the buttons are clicked;
            // removing a handler that is not attached does nothing.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);

            buf_tx[0] = 0x55;
            buf_tx[1] = 0x49;
            // If neither radio is checked, byte 2 keeps whatever an earlier frame left there.
            if (RadioButton_Close_Function.IsChecked == true)
            {
                buf_tx[2] = 0x01;
            }
            else if (RadioButton_Open_Function.IsChecked == true)
            {
                buf_tx[2] = 0x02;
            }
            buf_tx[3] = 0x55;

            try
            {
                // If any box fails to parse, including an empty one, the method shows a message
                // and sends nothing.
                Set_Current_value = Int32.Parse(TextBox_Set_Current.Text);
                Set_Time_value = Int32.Parse(TextBox_Set_Time.Text);
                Rec_Time_value = Int32.Parse(TextBox_Rec_Time.Text);
                // Each value is split high byte first. The mask keeps only the low 16 bits, so
                // 70000 (0x11170) goes out as 0x11, 0x70, and Convert.ToByte never sees more than
                // 255.
                buf_tx[4] = Convert.ToByte((Set_Current_value >> 8) & 0xFF);
                buf_tx[5] = Convert.ToByte((Set_Current_value) & 0xFF);
                buf_tx[6] = Convert.ToByte((Set_Time_value >> 8) & 0xFF);
                buf_tx[7] = Convert.ToByte((Set_Time_value) & 0xFF);
                buf_tx[8] = Convert.ToByte((Rec_Time_value >> 8) & 0xFF);
                buf_tx[9] = Convert.ToByte((Rec_Time_value) & 0xFF);
            }
            catch
            {
                MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告");
                return;
            }
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Read_Parameters_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);

            // Read request: header 0x55 0x49 with every other byte zero; process_comm_receive
            // handles the reply.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x49;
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

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new instance of this executable before closing this window.
            Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void RadioButton_Close_Function_Checked(object sender, RoutedEventArgs e)
        {
            // Marks the chosen option yellow with an asterisk until a reply from the device
            // restyles both options.
            this.RadioButton_Open_Function.Foreground = Brushes.Black;
            this.RadioButton_Close_Function.Foreground = Brushes.Yellow;
            this.RadioButton_Open_Function.Content = "开启堵转保护功能";
            this.RadioButton_Close_Function.Content = "关闭堵转保护功能 *";
        }

        private void RadioButton_Open_Function_Checked(object sender, RoutedEventArgs e)
        {
            this.RadioButton_Open_Function.Foreground = Brushes.Yellow;
            this.RadioButton_Close_Function.Foreground = Brushes.Black;
            this.RadioButton_Open_Function.Content = "开启堵转保护功能 *";
            this.RadioButton_Close_Function.Content = "关闭堵转保护功能";
        }
    }
}
