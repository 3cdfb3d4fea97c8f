/*
 * Sends an open-loop PWM command to the driver and shows any text the driver sends back. The
 * window is built around one code byte set by the protected constructor: the public constructor
 * passes 0x57, and the two subclasses pass their own, so one class serves three modes. Each send
 * writes 0x55, the code byte, the 16-bit PWM and six zero bytes. The entry box is kept to
 * -5000..5000 as the user types, and received bytes are queued to the UI thread and appended as
 * ASCII.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// Open-loop PWM window. PWM Mode 2 and 3 are this window with their own code byte.
    /// </summary>
    public partial class PWM_Mode_1_Window : Window
    {
        /// <summary>
        /// Port handed in by the caller and shared with whichever window opened this one.
        /// </summary>
        SerialPort com1;
        /// <summary>
        /// The code byte of this mode, the one ChoiceWindow sends to enter it.
        /// </summary>
        byte mode_code;
        /// <summary>
        /// Reused for every frame; all ten bytes are rewritten before each write.
        /// </summary>
        byte[] buf_tx = new byte[10];

        public delegate void delegate1();

        /// <summary>
        /// Mode 1 passes code 0x57; the Mode 2 and Mode 3 windows pass theirs to the same
        /// constructor.
        /// </summary>
        public PWM_Mode_1_Window(SerialPort comx, string driver_version) : this(comx, 0x57, "PWM模式1")
        {
        }

        protected PWM_Mode_1_Window(SerialPort comx, byte code, string title)
        {
            InitializeComponent();
            com1 = comx;
            mode_code = code;
            Title = title;
            // Focus starts in the PWM box with the caret after its text.
            TextBox_PWM.Focus();
            TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);

            com1.NewLine = "/r/n";
            com1.RtsEnable = true;
            // Throws away bytes already buffered, so the receive box shows only data that arrives
            // after the window opens.
            com1.ReadExisting();
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            int n = com1.BytesToRead;
            // Reads just the bytes waiting now; there is no framing, so one message can arrive
            // over several calls.
            byte[] readBuffer = new byte[n];
            com1.Read(readBuffer, 0, n);
            // ASCII decoding shows any byte above 0x7F as '?'.
            TextBox_RxWindow.AppendText(Encoding.ASCII.GetString(readBuffer));
            TextBox_RxWindow.ScrollToEnd();
        }

        //发送PWM值
        private void Serial_Port_Send_PWM_Value(int pwm_value)
        {
            buf_tx[0] = 0x55;
            buf_tx[1] = mode_code;

            // PWM as a big-endian 16-bit value; a negative PWM goes out as two's complement.
            buf_tx[2] = Convert.ToByte((pwm_value >> 8) & 0xFF);
            buf_tx[3] = Convert.ToByte((pwm_value >> 0) & 0xFF);

            // Bytes 4..9 are unused in this mode and are sent as zero.
            buf_tx[4] = 0;
            buf_tx[5] = 0;
            buf_tx[6] = 0;
            buf_tx[7] = 0;
            buf_tx[8] = 0;
            buf_tx[9] = 0;

            com1.Write(buf_tx, 0, 10);
        }

        //发送
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on an empty or sign-only box, and the catch reports it.
                Serial_Port_Send_PWM_Value(int.Parse(TextBox_PWM.Text));
            }
            catch
            {
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //反向发送
        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends the typed value negated; since the box is clamped to ±5000, the result
                // stays in that range.
                Serial_Port_Send_PWM_Value(-int.Parse(TextBox_PWM.Text));
            }
            catch
            {
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        //电机停止
        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            // Zero needs no input, so it works even while the box holds a partial entry.
            Serial_Port_Send_PWM_Value(0);
        }

        //PWM值---回车发送
        private void TextBox_PWM_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter works the same as the Send button.
                Button_Send_Click(sender, e);
            }
        }

        //PWM值---文本修改
        private void TextBox_PWM_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int pwm_value = int.Parse(TextBox_PWM.Text);
                // PWM is kept in -5000..5000.
                if (pwm_value > 5000)
                {
                    // Setting Text calls this handler again with an in-range value, which then
                    // changes nothing.
                    TextBox_PWM.Text = "5000";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
                else if (pwm_value < -5000)
                {
                    TextBox_PWM.Text = "-5000";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
            }
            catch
            {
                // An empty box or a lone sign is a partial entry and is allowed while typing.
                if ((TextBox_PWM.Text != "-") && (TextBox_PWM.Text != "") && (TextBox_PWM.Text != "+"))
                {
                    // Any other text that fails to parse is replaced with 0, and the caret goes to
                    // the end.
                    TextBox_PWM.Text = "0";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void PWM_Mode_1_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing frame 0x55 0x55 with 0xFF padding, then the whole process exits.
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
