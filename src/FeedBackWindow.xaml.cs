/*
 * Gives a window for reading and writing two 16-bit device values, an encoder value and a current
 * value, over a serial port supplied by the caller. The read button sends a 0x78 request and
 * attaches comm_DataReceived. Replies are gathered on the UI thread into a 10-byte frame and
 * unpacked high byte first into the text boxes, with two more boxes derived from the encoder
 * value. TextChanged handlers clamp typed input to 0..60000 and turn edited boxes red. The write
 * button packs both values back into the same byte positions. Closing the window sends a final
 * frame and ends the process.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Windows.Media;
using System.IO.Ports;
using System.Windows.Threading;
using System.Diagnostics;
namespace CalvoVel
{
    /// <summary>
    /// FeedBackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBackWindow : Window
    {
        /// <summary>
        /// The caller's port, which this window never opens or closes.
        /// </summary>
        SerialPort com1;

        byte[] buf_tx = new byte[10];
        byte[] buf_rx = new byte[100];
        /// <summary>
        /// Count of frame bytes collected so far, from 0 to 10, kept between DataReceived events.
        /// </summary>
        int rx_cnt = 0;
        public FeedBackWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
        }
        public delegate void delegate1();
        //----------------------------------------------------------------------------
        // Function : comm_DataReceived
        // Comments : Form
        //----------------------------------------------------------------------------
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Moves parsing onto the UI thread, because DataReceived runs on a worker thread and
            // the text boxes belong to the Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        //----------------------------------------------------------------------------
        // Function : process_comm_receive
        // Comments : Form
        //----------------------------------------------------------------------------
        public void process_comm_receive()
        {
            int n;
            n = com1.BytesToRead;

            try
            {
                // Capped so that it fills exactly one 10-byte frame. Extra waiting bytes stay in
                // the port for the pass queued below.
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
                // Accepts only a frame starting with 0x55, 0x78 and with zeros in bytes 6 to 9.
                // Bytes 2 to 5 carry the two values.
                if(buf_rx[0] == 0x55 && buf_rx[1] == 0x78 &&  buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    int encoder_value;
                    // High byte first: bytes 0x01, 0xF4 give 256 + 244 = 500. The boxes then show
                    // 500, its fourfold value 2000, and 15000.0 / 500 = 30. A value of 0 gives an
                    // infinite quotient rather than an exception, because the division is
                    // floating-point.
                    encoder_value = (buf_rx[2] << 8) + buf_rx[3];
                    TextBox_Encoder_Parameter.Text = Convert.ToString(encoder_value);
                    TextBox_FourPLL_Parameter.Text = Convert.ToString(encoder_value * 4);
                    TextBox_RPM_Resolution.Text = Convert.ToString(Convert.ToSingle(15000.0 / encoder_value));

                    int current_value;
                    // Same high-byte-first layout: bytes 0x34, 0x7A give 13312 + 122 = 13434.
                    current_value = (buf_rx[4] << 8) + buf_rx[5];
                    TextBox_Current_Resolution.Text = Convert.ToString(current_value);

                    // The write button is enabled once a reply has filled the boxes.
                    Button_Write_Parameters.IsEnabled = true;
                    // Assigning Text above already ran the TextChanged handlers, which paint these
                    // boxes red and recompute the derived boxes. Setting black after them shows
                    // the values as they were read.
                    TextBox_Encoder_Parameter.Foreground = Brushes.Black;
                    TextBox_Current_Resolution.Foreground = Brushes.Black;
                }
                else
                {
                    // A frame that does not match is reported and dropped; rx_cnt is already 0.
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // The new instance is started first: closing the window raises Unloaded, which sends the
            // leave-configuration frame and ends this process.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void FeedBackWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Final frame: command 0x55 with bytes 2 to 9 set to 0xff, the same frame
            // FactoryResetWindow sends when it unloads.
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
            // Ends the whole process, not only this window.
            Environment.Exit(Environment.ExitCode); 
        }

        private void TextBox_Encoder_Parameter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int encoder_value = 0;
            try
            {
                // Red marks a box edited on screen; only the decoding of a reply sets it back to
                // black.
                TextBox_Encoder_Parameter.Foreground = Brushes.Red;
                // int.Parse throws on empty text, on non-digits and on values outside int, and
                // every one of these lands in the catch.
                encoder_value = int.Parse(TextBox_Encoder_Parameter.Text);
                // The clamp to 0..60000 keeps the value within the two bytes it is sent in (max
                // 65535). Setting Text raises this handler again with the clamped value.
                if(encoder_value > 60000)
                {
                    encoder_value = 60000;
                    TextBox_Encoder_Parameter.Text = "60000";
                }
                if (encoder_value < 0)
                {
                    encoder_value = 0;
                    TextBox_Encoder_Parameter.Text = "0";
                }

                // Example: 70000 is clamped to 60000, giving 240000 and 15000.0 / 60000 = 0.25.
                TextBox_FourPLL_Parameter.Text = Convert.ToString(encoder_value * 4);
                TextBox_RPM_Resolution.Text = Convert.ToString(Convert.ToSingle(15000.0 / encoder_value));
            }
            catch
            {
                // Empty text is left alone with no warning, so the box can be cleared while
                // typing. Other bad input is replaced by 500, which runs this handler again with a
                // valid value, and the caret moves to the end.
                if (TextBox_Encoder_Parameter.Text != "")
                {
                    TextBox_Encoder_Parameter.Text = "500";
                    TextBox_Encoder_Parameter.Select(TextBox_Encoder_Parameter.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
        }

        private void Button_Read_Parameters_Click(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps one subscription across repeated clicks.
            com1.DataReceived -= new SerialDataReceivedEventHandler(this.comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(this.comm_DataReceived);
            // Request frame: command 0x78 with bytes 2 to 9 zero.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x78;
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

        private void Button_Write_Parameters_Click(object sender, RoutedEventArgs e)
        {
            //修改编码器参数
            int set_encoder = 0;
            int set_current = 0;
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x78;

            try
            {
                 set_encoder = int.Parse(TextBox_Encoder_Parameter.Text);
                 // Splits the value high byte first, the layout the reply decoding uses: 500
                 // becomes 0x01, 0xF4. The mask keeps each part within 0..255, so Convert.ToByte
                 // cannot fail; only int.Parse can, and then nothing is sent. The TextChanged
                 // clamp keeps typed values at or below 60000, so the two bytes hold the whole
                 // value.
                 buf_tx[2] = Convert.ToByte((set_encoder >> 8) & 0xFF);
                 buf_tx[3] = Convert.ToByte((set_encoder >> 0) & 0xFF);
            }
            catch
            {
                MessageBox.Show("编码器参数数值输入不合法！", "警告");
                return;
            }
            try
            {
                set_current = int.Parse(TextBox_Current_Resolution.Text);
                // Same two-byte split for the current value. If the parse fails, nothing is sent.
                buf_tx[4] = Convert.ToByte((set_current >> 8) & 0xFF);
                buf_tx[5] = Convert.ToByte((set_current >> 0) & 0xFF);
            }
            catch
            {
                MessageBox.Show("电流分辨率参数数值输入不合法！", "警告");
                return;
            }
           
            // A write fills bytes 6 to 9 with 0xff instead of zeros. comm_DataReceived is not
            // attached here, so a reply is parsed only if the read button attached it earlier.
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }

        private void TextBox_Current_Resolution_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int current_value = 0;
            try
            {
                TextBox_Current_Resolution.Foreground = Brushes.Red;
                // Same parse and clamp rules as the encoder box, but no derived boxes depend on
                // this value.
                current_value = int.Parse(TextBox_Current_Resolution.Text);
                // This uses the same 0..60000 clamp as the encoder field, so the value fits in two
                // bytes.
                if (current_value > 60000)
                {
                    current_value = 60000;
                    TextBox_Current_Resolution.Text = "60000";
                }
                if (current_value < 0)
                {
                    current_value = 0;
                    TextBox_Current_Resolution.Text = "0";
                }
            }
            catch
            {
                if (TextBox_Current_Resolution.Text != "")
                {
                    // Invalid input that is not empty is replaced by 13434, which runs this
                    // handler again with a valid value.
                    TextBox_Current_Resolution.Text = "13434";
                    TextBox_Current_Resolution.Select(TextBox_Current_Resolution.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
        }
    }
}
