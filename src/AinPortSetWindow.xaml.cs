/*
 * Edits two groups of drive settings over a serial link using fixed 10-byte frames that begin with
 * 0x55. A 0x4C frame carries the analog-input choice and the control mode as radio-button codes. A
 * 0x4B frame carries a scaling float, a PWM limit, a current limit and a dead-voltage value. Each
 * Read or Write button fills the shared transmit buffer and sends it; replies reach
 * process_comm_receive on the UI thread, which collects them in buf_rx and writes the values back
 * into the controls. Checked and TextChanged handlers mark edited values yellow with an asterisk
 * or red, and a parsed reply clears those marks.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalvoVel
{
    public partial class AinPortSetWindow : Window
    {
        /// <summary>
        /// The serial port handed in by the caller; this window writes requests to it and reads
        /// replies from it, but no code here opens or closes it.
        /// </summary>
        private SerialPort com1;
        /// <summary>
        /// Outgoing frame shared by every sender. Each button overwrites the bytes it needs and
        /// then writes all 10, so any byte a handler leaves unset still holds its value from the
        /// previous frame.
        /// </summary>
        private byte[] buf_tx = new byte[10];
        /// <summary>
        /// Incoming bytes collect here until a full frame has arrived. Reads are capped at 10 -
        /// rx_cnt, so only the first 10 of the 100 bytes are ever filled.
        /// </summary>
        private byte[] buf_rx = new byte[100];
        /// <summary>
        /// Number of bytes of the current reply already in buf_rx, from 0 up to 10; it goes back to
        /// 0 once a frame is complete.
        /// </summary>
        private int rx_cnt = 0;

        /// <summary>
        /// Each flag starts at 0 and is set to 1 by the first TextChanged event of its text box,
        /// which is otherwise ignored. After that, every change marks the box red and is validated.
        /// </summary>
        private int DeadVoltage_first_in_flag = 0;
        private int Scaling_first_in_flag = 0;
        private int PWM_Limit_first_in_flag = 0;
        private int Current_Limit_first_in_flag = 0;

        public AinPortSetWindow(SerialPort comx, String driver_version)
        {
            InitializeComponent();
            // The same port object is kept for all later reads and writes, and RTS is switched on
            // before any frame is sent.
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
        }
        private void AinPortSetWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // On unload a last frame of 0x55, 0x55 and eight 0xFF bytes is sent, then
            // Environment.Exit ends the whole process, not just this window, with the current exit
            // code.
            buf_tx[0] = 0x55; buf_tx[1] = 0x55; buf_tx[2] = 0xFF; buf_tx[3] = 0xFF; buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF; buf_tx[6] = 0xFF; buf_tx[7] = 0xFF; buf_tx[8] = 0xFF; buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);

            Environment.Exit(Environment.ExitCode);
        }

        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a worker thread, not the UI thread. BeginInvoke
            // queues process_comm_receive on this window's dispatcher so the reply can touch WPF
            // controls, and it returns without waiting.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        /// <summary>
        /// Parameterless delegate type used to hand process_comm_receive to Dispatcher.BeginInvoke.
        /// </summary>
        public delegate void delegate1();

        /// <summary>
        /// Runs on the UI thread and reads whatever has arrived until 10 bytes are collected, so
        /// one reply may take several calls. When the frame is complete, its first two bytes choose
        /// the parser: 0x55 0x4C updates the radio buttons, 0x55 0x4B fills the four text boxes,
        /// and anything else shows an error box.
        /// </summary>
        public void process_comm_receive()
        {
            int n;
            n = com1.BytesToRead;
            try
            {
                // Requests no more than the bytes still missing from the frame. For example, with
                // 6 bytes held and 8 waiting, Math.Min(8, 4) reads 4 and rx_cnt becomes 10. Read
                // may return fewer bytes than requested, so the count it returns is what gets
                // added.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }
            if (rx_cnt >= 10)
            {
                // The counter is reset before the frame is checked, so a rejected frame or an
                // early return still starts the next reply at buf_rx[0].
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                // A mode reply must have bytes 4 to 9 all zero. Byte 2 picks one of five input
                // options (codes 1 to 5) and byte 3 one of three modes (codes 1 to 3).
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x4C && buf_rx[4] == 0x00 && buf_rx[5] == 0x00 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    if (buf_rx[2] == 0x01)
                    {
                        // If the button was not already checked, setting IsChecked raises its
                        // Checked handler, which paints it yellow and adds an asterisk; the block
                        // further down removes those marks.
                        RadioButton_NotUse.IsChecked = true;
                    }
                    else if (buf_rx[2] == 0x02)
                    {
                        RadioButton_5V_Dir.IsChecked = true;
                    }
                    else if (buf_rx[2] == 0x03)
                    {
                        RadioButton_5V_No.IsChecked = true;
                    }
                    else if (buf_rx[2] == 0x04)
                    {
                        RadioButton_10V_Dir.IsChecked = true;
                    }
                    else if (buf_rx[2] == 0x05)
                    {
                        RadioButton_10V_No.IsChecked = true;
                    }
                    else
                    {
                        MessageBox.Show("错误的数据接收", "提示");
                        // An unknown input code returns before any radio button has been changed.
                        return;
                    }
                    if (buf_rx[3] == 0x01)
                    {
                        RadioButton_PWM.IsChecked = true;
                    }
                    else if (buf_rx[3] == 0x02)
                    {
                        RadioButton_PWM_Velocity.IsChecked = true;
                    }
                    else if (buf_rx[3] == 0x03)
                    {
                        RadioButton_Current_Velocity.IsChecked = true;
                    }
                    else
                    {
                        MessageBox.Show("错误的数据接收", "提示");
                        // An unknown mode code returns after the input button was already set, so
                        // that button keeps the yellow mark its Checked handler gave it.
                        return;
                    }
                    // This runs after all the IsChecked assignments so it overrides the colour and
                    // asterisk their Checked handlers just applied, and values read from the
                    // device show unmarked. Moved earlier, the marks would remain.
                    RadioButton_NotUse.Foreground = Brushes.Black;
                    RadioButton_5V_Dir.Foreground = Brushes.Black;
                    RadioButton_5V_No.Foreground = Brushes.Black;
                    RadioButton_10V_Dir.Foreground = Brushes.Black;
                    RadioButton_10V_No.Foreground = Brushes.Black;
                    RadioButton_PWM.Foreground = Brushes.Black;
                    RadioButton_PWM_Velocity.Foreground = Brushes.Black;
                    RadioButton_Current_Velocity.Foreground = Brushes.Black;
                    RadioButton_NotUse.Content = "不使用";
                    RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助";
                    RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助";
                    RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助";
                    RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助";
                    RadioButton_PWM.Content = "开环模式";
                    RadioButton_PWM_Velocity.Content = "速度模式";
                    RadioButton_Current_Velocity.Content = "电流-速度模式";
                    // A valid reply leaves one button checked in each group, so writing back is
                    // allowed.
                    Button_Write_P1.IsEnabled = true;
                }
                else if (buf_rx[0] == 0x55 && buf_rx[1] == 0x4B)
                {
                    // Parameter reply layout: bytes 2 to 5 hold the scaling float, byte 6 the PWM
                    // limit, bytes 7 and 8 the current limit and byte 9 the dead voltage.
                    float Scaling_float = 0;
                    int Scaling_int = 0;

                    // Bytes 2 to 5 are joined most significant first into the float's bit pattern.
                    // GetBytes followed by ToSingle reinterprets those 32 bits without any numeric
                    // conversion; for example, 3F 80 00 00 gives 0x3F800000, which reads as 1.0.
                    Scaling_int = (buf_rx[2] << 24) + (buf_rx[3] << 16) + (buf_rx[4] << 8) + buf_rx[5];
                    Scaling_float = BitConverter.ToSingle(BitConverter.GetBytes(Scaling_int), 0);

                    TextBox_Scaling.Text = Scaling_float.ToString();
                    // Assigning Text raises the box's TextChanged handler, which may clamp the
                    // value. A device PWM value of 150 would be rewritten to "100" once that box's
                    // first event has passed.
                    TextBox_PWM_Limit.Text = buf_rx[6].ToString();
                    // Big-endian 16-bit value: bytes 0x07 0xD0 give 7 * 256 + 208 = 2000.
                    TextBox_Current_Limit.Text = ((buf_rx[7] << 8) + buf_rx[8]).ToString();
                    TextBox_DeadVoltage.Text = buf_rx[9].ToString();
                    
                    // The Text assignments above turned the boxes red through their TextChanged
                    // handlers, so resetting the colours has to come after them.
                    TextBox_DeadVoltage.Foreground = Brushes.Black;
                    TextBox_Scaling.Foreground = Brushes.Black;
                    TextBox_PWM_Limit.Foreground = Brushes.Black;
                    TextBox_Current_Limit.Foreground = Brushes.Black;
                }
                else
                {
                    // Any other header, including a 0x4C frame whose bytes 4 to 9 are not all
                    // zero, is reported as bad data and dropped.
                    MessageBox.Show("错误的数据接收", "提示");
                    return;
                }
            }
        }

        private void Button_Read_P1_Click(object sender, RoutedEventArgs e)
        {
            // Removing the handler before adding it keeps a single subscription no matter how
            // often buttons are clicked. Delegates to the same method on the same object compare
            // equal, so the removal finds the earlier one. Without it, every click would add
            // another handler and each reply would be queued for processing more than once.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // A read request is the 0x4C header followed by eight zero bytes; the 0x4C branch of
            // process_comm_receive handles the reply.
            buf_tx[0] = 0x55; buf_tx[1] = 0x4C; buf_tx[2] = 0x00; buf_tx[3] = 0x00;
            buf_tx[4] = 0x00; buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00;
            buf_tx[8] = 0x00; buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Write_P1_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // Radio buttons map back to the codes the reply parser uses: 1 to 5 for input and 1 to
            // 3 for mode. If no button in a group is checked, that byte keeps whatever the
            // previous frame left in buf_tx. The Checked handlers here enable Button_Write_P1 only
            // once both groups have a selection.
            if (RadioButton_NotUse.IsChecked == true)
            {
                buf_tx[2] = 0x01;
            }
            else if (RadioButton_5V_Dir.IsChecked == true)
            {
                buf_tx[2] = 0x02;
            }
            else if (RadioButton_5V_No.IsChecked == true)
            {
                buf_tx[2] = 0x03;
            }
            else if (RadioButton_10V_Dir.IsChecked == true)
            {
                buf_tx[2] = 0x04;
            }
            else if (RadioButton_10V_No.IsChecked == true)
            {
                buf_tx[2] = 0x05;
            }
            if (RadioButton_PWM.IsChecked == true)
            {
                buf_tx[3] = 0x01;
            }
            else if (RadioButton_PWM_Velocity.IsChecked == true)
            {
                buf_tx[3] = 0x02;
            }
            else if (RadioButton_Current_Velocity.IsChecked == true)
            {
                buf_tx[3] = 0x03;
            }
            // Header and zero padding complete a frame laid out like a 0x4C reply.
            buf_tx[0] = 0x55; buf_tx[1] = 0x4C;
            buf_tx[4] = 0x00; buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00;
            buf_tx[8] = 0x00; buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Read_P2_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // Read request for the parameter group; the 0x4B branch of process_comm_receive
            // handles the reply.
            buf_tx[0] = 0x55; buf_tx[1] = 0x4B; buf_tx[2] = 0x00; buf_tx[3] = 0x00;
            buf_tx[4] = 0x00; buf_tx[5] = 0x00; buf_tx[6] = 0x00; buf_tx[7] = 0x00;
            buf_tx[8] = 0x00; buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Write_P2_Click(object sender, RoutedEventArgs e)
        {
            // Parses the four text boxes and packs them into a 0x4B frame, in the same layout the
            // reply parser reads. If any parse fails, a warning is shown and nothing is sent.
            int DeadVoltage_int = 0;
            float Scaling_float = 0;
            int Scaling_int = 0;
            int PWM_int = 0;
            int Current_int = 0;

            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55; buf_tx[1] = 0x4B;
            try
            {
                DeadVoltage_int = Int32.Parse(TextBox_DeadVoltage.Text);
                Scaling_float = Single.Parse(TextBox_Scaling.Text);
                PWM_int = Int32.Parse(TextBox_PWM_Limit.Text);
                Current_int = Int32.Parse(TextBox_Current_Limit.Text);
                // Takes the float's raw 32 bits, which are then sent most significant byte first,
                // mirroring the decode. For example, 1.0 becomes 0x3F800000 and is sent as bytes
                // 3F 80 00 00.
                Scaling_int = BitConverter.ToInt32(BitConverter.GetBytes(Scaling_float), 0);
                buf_tx[2] = Convert.ToByte((Scaling_int >> 24) & 0xFF);
                buf_tx[3] = Convert.ToByte((Scaling_int >> 16) & 0xFF);
                buf_tx[4] = Convert.ToByte((Scaling_int >> 8) & 0xFF);
                buf_tx[5] = Convert.ToByte((Scaling_int >> 0) & 0xFF);
                // Masking with 0xFF keeps each value in 0..255, so Convert.ToByte cannot overflow.
                // Only the low byte of the PWM and dead-voltage values is sent, and only the low
                // 16 bits of the current limit; for example, 2000 is sent as 0x07 0xD0.
                buf_tx[6] = Convert.ToByte((PWM_int >> 0) & 0xFF);
                buf_tx[7] = Convert.ToByte((Current_int >> 8) & 0xFF);
                buf_tx[8] = Convert.ToByte((Current_int >> 0) & 0xFF);
                buf_tx[9] = Convert.ToByte((DeadVoltage_int >> 0) & 0xFF);
            }
            catch
            {
                MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告");
                // buf_tx[0] and buf_tx[1] are already set by this point, but returning here means
                // no partial frame is written.
                return;
            }
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Each input-group handler marks its own button yellow with a trailing " *", resets the
        /// other four, and enables Button_Write_P1 when a mode is also chosen. The handler runs
        /// both for user clicks and for IsChecked set from a reply.
        /// </summary>
        private void RadioButton_NotUse_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_NotUse.Foreground = Brushes.Yellow;
            RadioButton_5V_Dir.Foreground = Brushes.Black;
            RadioButton_5V_No.Foreground = Brushes.Black;
            RadioButton_10V_Dir.Foreground = Brushes.Black;
            RadioButton_10V_No.Foreground = Brushes.Black;

            RadioButton_NotUse.Content = "不使用 *";
            RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助";
            RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助";
            RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助";
            RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助";

            // The input-group test holds inside this handler because its own button was just
            // checked, so the mode-group test decides.
            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern as RadioButton_NotUse_Checked, with RadioButton_5V_Dir as the marked
        /// button.
        /// </summary>
        private void RadioButton_5V_Dir_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_NotUse.Foreground = Brushes.Black;
            RadioButton_5V_Dir.Foreground = Brushes.Yellow;
            RadioButton_5V_No.Foreground = Brushes.Black;
            RadioButton_10V_Dir.Foreground = Brushes.Black;
            RadioButton_10V_No.Foreground = Brushes.Black;

            RadioButton_NotUse.Content = "不使用";
            RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助 *";
            RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助";
            RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助";
            RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助";

            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, marking RadioButton_5V_No.
        /// </summary>
        private void RadioButton_5V_No_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_NotUse.Foreground = Brushes.Black;
            RadioButton_5V_Dir.Foreground = Brushes.Black;
            RadioButton_5V_No.Foreground = Brushes.Yellow;
            RadioButton_10V_Dir.Foreground = Brushes.Black;
            RadioButton_10V_No.Foreground = Brushes.Black;

            RadioButton_NotUse.Content = "不使用";
            RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助";
            RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助 *";
            RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助";
            RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助";

            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, marking RadioButton_10V_Dir.
        /// </summary>
        private void RadioButton_10V_Dir_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_NotUse.Foreground = Brushes.Black;
            RadioButton_5V_Dir.Foreground = Brushes.Black;
            RadioButton_5V_No.Foreground = Brushes.Black;
            RadioButton_10V_Dir.Foreground = Brushes.Yellow;
            RadioButton_10V_No.Foreground = Brushes.Black;

            RadioButton_NotUse.Content = "不使用";
            RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助";
            RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助";
            RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助 *";
            RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助";

            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, marking RadioButton_10V_No.
        /// </summary>
        private void RadioButton_10V_No_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_NotUse.Foreground = Brushes.Black;
            RadioButton_5V_Dir.Foreground = Brushes.Black;
            RadioButton_5V_No.Foreground = Brushes.Black;
            RadioButton_10V_Dir.Foreground = Brushes.Black;
            RadioButton_10V_No.Foreground = Brushes.Yellow;

            RadioButton_NotUse.Content = "不使用";
            RadioButton_5V_Dir.Content = "0-5V模拟输入，需要DSIN辅助";
            RadioButton_5V_No.Content = "0-5V模拟输入，无需DSIN辅助";
            RadioButton_10V_Dir.Content = "0-10V模拟输入，需要DSIN辅助";
            RadioButton_10V_No.Content = "0-10V模拟输入，无需DSIN辅助 *";

            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// After its first event is skipped, this turns the text red to mark an edit and keeps the
        /// value a whole number from 0 to 255. For example, typing "300" is rewritten to "255".
        /// </summary>
        private void TextBox_DeadVoltage_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int tmp = 0;
            if (DeadVoltage_first_in_flag == 0)
            {
                DeadVoltage_first_in_flag = 1;
            }
            else
            {
                TextBox_DeadVoltage.Foreground = Brushes.Red;
                try
                {
                    tmp = Int32.Parse(TextBox_DeadVoltage.Text);
                    if (tmp >= 255)
                    {
                        tmp = 255;
                        // Assigning Text re-enters this handler with the clamped string, which
                        // parses within range, so the recursion ends there.
                        TextBox_DeadVoltage.Text = tmp.ToString();
                    }
                    if (tmp < 0)
                    {
                        tmp = 0;
                        TextBox_DeadVoltage.Text = tmp.ToString();
                    }
                }
                catch
                {
                    // Empty text is let through so the box can be cleared while typing. Otherwise
                    // the last character is dropped and the caret moved to the end: "12a" becomes
                    // "12". Because assigning Text re-enters the handler, a pasted "ab" is trimmed
                    // one character per nested call until the text parses or is empty, and each
                    // level shows the warning.
                    if (TextBox_DeadVoltage.Text != "")
                    {
                        TextBox_DeadVoltage.Text = TextBox_DeadVoltage.Text.Remove(TextBox_DeadVoltage.Text.Length - 1);
                        TextBox_DeadVoltage.Select(TextBox_DeadVoltage.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Scaling is not clamped to any range; only text that fails Single.Parse is trimmed.
        /// </summary>
        private void TextBox_Scaling_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            float tmp = 0;
            if (Scaling_first_in_flag == 0)
            {
                Scaling_first_in_flag = 1;
            }
            else
            {
                TextBox_Scaling.Foreground = Brushes.Red;
                try
                {
                    tmp = Single.Parse(TextBox_Scaling.Text);
                }
                catch
                {
                    // "", "." and "-" do not parse, but they are left alone as partial input so a
                    // number can still be typed after them.
                    if (TextBox_Scaling.Text != "" && TextBox_Scaling.Text != "." && TextBox_Scaling.Text != "-")
                    {
                        TextBox_Scaling.Text = TextBox_Scaling.Text.Remove(TextBox_Scaling.Text.Length - 1);
                        TextBox_Scaling.Select(TextBox_Scaling.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the dead-voltage box with a 0 to 100 range, so "150" becomes "100".
        /// </summary>
        private void TextBox_PWM_Limit_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int tmp = 0;
            if (PWM_Limit_first_in_flag == 0)
            {
                PWM_Limit_first_in_flag = 1;
            }
            else
            {
                TextBox_PWM_Limit.Foreground = Brushes.Red;
                try
                {
                    tmp = Int32.Parse(TextBox_PWM_Limit.Text);
                    if (tmp >= 100)
                    {
                        tmp = 100;
                        TextBox_PWM_Limit.Text = tmp.ToString();
                    }
                    if (tmp < 0)
                    {
                        tmp = 0;
                        TextBox_PWM_Limit.Text = tmp.ToString();
                    }
                }
                catch
                {
                    if (TextBox_PWM_Limit.Text != "")
                    {
                        TextBox_PWM_Limit.Text = TextBox_PWM_Limit.Text.Remove(TextBox_PWM_Limit.Text.Length - 1);
                        TextBox_PWM_Limit.Select(TextBox_PWM_Limit.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Range is 0 to 2000, which fits in the two bytes Button_Write_P2_Click sends.
        /// </summary>
        private void TextBox_Current_Limit_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int tmp = 0;
            if (Current_Limit_first_in_flag == 0)
            {
                Current_Limit_first_in_flag = 1;
            }
            else
            {
                TextBox_Current_Limit.Foreground = Brushes.Red;
                try
                {
                    tmp = Int32.Parse(TextBox_Current_Limit.Text);
                    if (tmp >= 2000)
                    {
                        tmp = 2000;
                        TextBox_Current_Limit.Text = tmp.ToString();
                    }
                    if (tmp < 0)
                    {
                        tmp = 0;
                        TextBox_Current_Limit.Text = tmp.ToString();
                    }
                }
                catch
                {
                    if (TextBox_Current_Limit.Text != "")
                    {
                        TextBox_Current_Limit.Text = TextBox_Current_Limit.Text.Remove(TextBox_Current_Limit.Text.Length - 1);
                        TextBox_Current_Limit.Select(TextBox_Current_Limit.Text.Length, 0);
                        MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new process from the executing assembly's file, then closes this window.
            System.Diagnostics.Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        /// <summary>
        /// Each mode-group handler marks its own button yellow with "*", resets the other two, and
        /// enables Button_Write_P1 when an input option is also checked.
        /// </summary>
        private void RadioButton_PWM_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM.Foreground = Brushes.Yellow;
            RadioButton_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Current_Velocity.Foreground = Brushes.Black;
            RadioButton_PWM.Content = "开环模式*";
            RadioButton_PWM_Velocity.Content = "速度模式";
            RadioButton_Current_Velocity.Content = "电流-速度模式";
            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                // The mode-group test holds here because this handler's button was just checked,
                // so the input-group test above decides.
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern as RadioButton_PWM_Checked, with RadioButton_PWM_Velocity as the marked
        /// button.
        /// </summary>
        private void RadioButton_PWM_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM.Foreground = Brushes.Black;
            RadioButton_PWM_Velocity.Foreground = Brushes.Yellow;
            RadioButton_Current_Velocity.Foreground = Brushes.Black;
            RadioButton_PWM.Content = "开环模式";
            RadioButton_PWM_Velocity.Content = "速度模式*";
            RadioButton_Current_Velocity.Content = "电流-速度模式";
            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Same pattern, marking RadioButton_Current_Velocity.
        /// </summary>
        private void RadioButton_Current_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM.Foreground = Brushes.Black;
            RadioButton_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Current_Velocity.Foreground = Brushes.Yellow;
            RadioButton_PWM.Content = "开环模式";
            RadioButton_PWM_Velocity.Content = "速度模式";
            RadioButton_Current_Velocity.Content = "电流-速度模式*";
            if (RadioButton_NotUse.IsChecked == true || RadioButton_5V_Dir.IsChecked == true || RadioButton_5V_No.IsChecked == true
                || RadioButton_10V_Dir.IsChecked == true || RadioButton_10V_No.IsChecked == true)
            {
                if (RadioButton_PWM.IsChecked == true || RadioButton_PWM_Velocity.IsChecked == true || RadioButton_Current_Velocity.IsChecked == true)
                {
                    Button_Write_P1.IsEnabled = true;
                }
            }
        }
    }
}
