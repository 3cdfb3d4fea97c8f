/*
 * Sends combined commands to the driver: a PWM limit, a speed limit and a signed 32-bit target
 * position, all in one 10-byte frame with code 0x59. Send, reverse and zero all go through
 * Send_Typed_Values, which parses all three boxes and changes only the position's sign. As the
 * user types, PWM is kept to 0..5000, speed to 0..32767 and position to any Int32. The return
 * button detaches the receive handler, pauses, writes two frames around a second pause and shows a
 * new PIDWindow on the same port.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// PWM_Velocity_Position_Mode_Window.xaml 的交互逻辑
    /// </summary>
    public partial class PWM_Velocity_Position_Mode_Window : Window
    {
        SerialPort com1;
        /// <summary>
        /// Kept only so it can be passed to the PIDWindow created on return.
        /// </summary>
        string this_driver_version;
        /// <summary>
        /// Reused for every frame; each sender rewrites all ten bytes.
        /// </summary>
        byte[] buf_tx = new byte[10];
        /// <summary>
        /// Set by delay_ms and cleared by the timer callback on a worker thread; volatile makes the
        /// spin loop see the change.
        /// </summary>
        volatile int delay_flag;

        public delegate void delegate1();

        public PWM_Velocity_Position_Mode_Window(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            this_driver_version = driver_version;
            TextBox_Position.Focus();
            TextBox_Position.Select(TextBox_Position.Text.Length, 0);

            com1.NewLine = "/r/n";
            com1.RtsEnable = true;
            // Drops bytes buffered before this window opened, so the receive box starts empty of
            // old data.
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
            byte[] readBuffer = new byte[n];
            // Takes every byte waiting now with no framing; one message may be split across
            // several calls.
            com1.Read(readBuffer, 0, n);
            TextBox_RxWindow.AppendText(Encoding.ASCII.GetString(readBuffer));
            TextBox_RxWindow.ScrollToEnd();
        }

        private void Serial_Port_Send_PWM_Velocity_Position_Value(int pwm_value, int speed_value, int position_value)
        {
            // Frame layout: 0x55 0x59, PWM and the speed limit as big-endian 16-bit values, the
            // position as a big-endian 32-bit value.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x59;

            // PWM 5000 is 0x1388, giving bytes 0x13 0x88.
            buf_tx[2] = Convert.ToByte((pwm_value >> 8) & 0xff);
            buf_tx[3] = Convert.ToByte((pwm_value) & 0xff);

            // The speed fills bytes 4..5, which hold zeros in the position-only frame; 32767 goes
            // out as 0x7F 0xFF.
            buf_tx[4] = Convert.ToByte((speed_value >> 8) & 0xff);
            buf_tx[5] = Convert.ToByte((speed_value) & 0xff);

            // Position -1 goes out as four 0xFF bytes; 70000 goes out as 0x00 0x01 0x11 0x70.
            buf_tx[6] = Convert.ToByte((position_value >> 24) & 0xff);
            buf_tx[7] = Convert.ToByte((position_value >> 16) & 0xff);
            buf_tx[8] = Convert.ToByte((position_value >> 8) & 0xff);
            buf_tx[9] = Convert.ToByte((position_value) & 0xff);

            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Sends the typed values; the position is sent as typed (1), negated (-1) or as 0 (0).
        /// </summary>
        private void Send_Typed_Values(int position_sign)
        {
            try
            {
                // With sign 0 the position box is skipped, but the PWM and speed boxes are still
                // parsed.
                int position_value = (position_sign == 0) ? 0 : position_sign * Int32.Parse(TextBox_Position.Text);
                // All three boxes must parse, so an empty speed box also blocks the zero button;
                // on any failure no frame is written.
                Serial_Port_Send_PWM_Velocity_Position_Value(Int32.Parse(TextBox_PWM.Text), Int32.Parse(TextBox_Speed.Text), position_value);
            }
            catch
            {
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            Send_Typed_Values(1);
        }

        private void Button_TSend_Click(object sender, RoutedEventArgs e)
        {
            Send_Typed_Values(-1);
        }

        private void Button_Zero_Click(object sender, RoutedEventArgs e)
        {
            Send_Typed_Values(0);
        }

        private void TextBox_PWM_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in any of the three boxes sends the position as typed.
            if (e.Key == Key.Return)
            {
                Button_Send_Click(sender, e);
            }
        }

        private void TextBox_Speed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Send_Click(sender, e);
            }
        }

        private void TextBox_Position_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Button_Send_Click(sender, e);
            }
        }

        //PWM值文本改变
        private void TextBox_PWM_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Empty or sign-only text fails to parse and goes to the catch.
                int pwm_value = Int32.Parse(TextBox_PWM.Text);
                // PWM is held between 0 and 5000.
                if (pwm_value > 5000)
                {
                    // Setting Text runs this handler again with an in-range value, which changes
                    // nothing.
                    TextBox_PWM.Text = "5000";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
                else if (pwm_value < 0)
                {
                    TextBox_PWM.Text = "0";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                }
            }
            catch
            {
                // A lone '-' is not allowed because PWM cannot go below 0; it is reset to 0 with a
                // warning.
                if (TextBox_PWM.Text != "" && TextBox_PWM.Text != "+")
                {
                    TextBox_PWM.Text = "0";
                    TextBox_PWM.Select(TextBox_PWM.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //限速文本改变
        private void TextBox_Speed_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The 32767 ceiling fits bytes 4..5 with the top bit clear.
                int speed_value = Int32.Parse(TextBox_Speed.Text);
                // The speed limit is held between 0 and 32767.
                if (speed_value > 32767)
                {
                    // The replacement text runs this handler again, which then finds it in range.
                    TextBox_Speed.Text = "32767";
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
                else if (speed_value < 0)
                {
                    TextBox_Speed.Text = "0";
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                }
            }
            catch
            {
                // Empty or '+' is allowed as a partial entry; anything else that fails to parse,
                // '-' included, is reset to 0.
                if (TextBox_Speed.Text != "" && TextBox_Speed.Text != "+")
                {
                    TextBox_Speed.Text = "0";
                    TextBox_Speed.Select(TextBox_Speed.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        //目标位置文本改变
        private void TextBox_Position_TextChanged(object sender, TextChangedEventArgs e)
        {
            int position_value;
            // Anything that does not fit an Int32 fails to parse and resets the box to 0; a lone
            // sign is allowed while typing.
            if (!Int32.TryParse(TextBox_Position.Text, out position_value)
                && TextBox_Position.Text != "-" && TextBox_Position.Text != "" && TextBox_Position.Text != "+")
            {
                // Setting 0 runs this handler again, where 0 parses and nothing more happens.
                TextBox_Position.Text = "0";
                TextBox_Position.Select(TextBox_Position.Text.Length, 0);
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void PWM_Velocity_Position_Mode_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing frame 0x55 0x55 with 0xff padding, then the process exits.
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
            Environment.Exit(Environment.ExitCode);
        }

        private void delay_ms(int tim)
        {
            // A fresh timer on each call; the callback stops it after its first Elapsed.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick_For_delay_ms);
            delay_flag = 1;
            // Elapsed is raised on a thread-pool thread, so it can clear the flag while the caller
            // spins below.
            timer.Start();
            while (delay_flag == 1) ;
        }

        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            // Clearing the flag releases the spin loop in delay_ms.
            delay_flag = 0;
            ((System.Timers.Timer)sender).Stop();
        }

        //返回PID调试窗口
        private void Button_Return_PIDWindow_Click(object sender, RoutedEventArgs e)
        {
            // Built on the same port and version string, then held back until both pauses are
            // over.
            PIDWindow pid_window = new PIDWindow(com1, this_driver_version);
            // Hiding instead of closing keeps the Unloaded handler from ending the process.
            Hide();
            // An equal delegate for the same method removes the constructor's handler, so this
            // window no longer reads the port.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);

            delay_ms(100);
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

            // While delay_ms spins, the UI thread cannot repaint or handle input.
            delay_ms(400);
            pid_window.Show();
            // Same padding as the 0x55 0x55 frame; only the code byte 0x5a differs.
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
            com1.Write(buf_tx, 0, 10);
        }
    }
}
