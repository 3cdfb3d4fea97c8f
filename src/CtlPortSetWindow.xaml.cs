/*
 * Configures how a device uses its CTL1/CTL2 inputs, talking to it over a serial port in fixed
 * ten-byte frames. Each frame starts with 0x55, then a command byte (0x6b for the function choice;
 * 0x6c to 0x6f for the CLK_DIR, Master_Encoder, PWM_Input and Dbus_Input parameter groups), then
 * eight payload bytes. Read buttons send a request with a zero payload. Write buttons pack the
 * form's controls into the payload. Both kinds of button first hook comm_DataReceived, so replies
 * are only handled after a button has been clicked. Replies are queued onto the UI thread,
 * collected into ten bytes in buf_rx and decoded back into the same controls. Checked handlers
 * mark a local choice yellow with an asterisk, and TextChanged handlers colour edits red, trim bad
 * keystrokes and clamp limits.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalvoVel
{
    /// <summary>
    /// CtlPortSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CtlPortSetWindow : Window
    {
        /// <summary>
        /// Port supplied by the caller, used for every frame this window sends and receives.
        /// Nothing here opens or closes it, so it must already be open before any button handler
        /// writes to it.
        /// </summary>
        private SerialPort com1;
        /// <summary>
        /// One flag per parameter text box. Each starts at 0, and that box's TextChanged handler
        /// sets it to 1 on the box's first event, doing nothing else. Only later changes are
        /// coloured red, validated and clamped, so whatever text a box receives first is accepted
        /// as it is.
        /// </summary>
        private int CLK_DIR_Scaling_first_in_flag = 0;
        private int CLK_DIR_PWM_Limit_first_in_flag = 0;
        private int CLK_DIR_Current_Limit_first_in_flag = 0;
        private int Master_Encoder_Scaling_first_in_flag = 0;
        private int Master_Encoder_PWM_Limit_first_in_flag = 0;
        private int Master_Encoder_Current_Limit_first_in_flag = 0;
        private int PWM_Input_Scaling_first_in_flag = 0;
        private int PWM_Input_PWM_Limit_first_in_flag = 0;
        private int PWM_Input_Current_Limit_first_in_flag = 0;
        private int Dbus_Input_Scaling_first_in_flag = 0;
        private int Dbus_Input_PWM_Limit_first_in_flag = 0;
        private int Dbus_Input_Current_Limit_first_in_flag = 0;
        /// <summary>
        /// Single transmit frame shared by every send handler: byte 0 is the 0x55 header, byte 1
        /// the command and bytes 2 to 9 the payload. Handlers fill it in place just before Write. A
        /// handler that returns on a parse error leaves some bytes changed but sends nothing.
        /// </summary>
        private byte[] buf_tx = new byte[10];
        /// <summary>
        /// Frame being assembled. Each read is limited to 10 - rx_cnt bytes at offset rx_cnt, so
        /// only the first ten elements are ever written, although the array holds 100.
        /// </summary>
        private byte[] buf_rx = new byte[100];
        /// <summary>
        /// Number of bytes gathered for the current frame, from 0 to 10. It is kept between calls
        /// so that a reply arriving in several DataReceived bursts is joined into one frame.
        /// </summary>
        private int rx_cnt = 0;

        /// <summary>
        /// Keeps all four parameter groups hidden until a mode Checked handler or F12 shows one.
        /// The port is stored, but DataReceived is not hooked here. Replies are decoded only once a
        /// Read or Write button has subscribed comm_DataReceived.
        /// </summary>
        public CtlPortSetWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            com1 = comx;
            // Asserts the RTS signal for as long as the port is open.
            com1.RtsEnable = true;
            // NewLine is used only by line-based SerialPort calls such as ReadLine and WriteLine.
            // This window exchanges raw ten-byte frames through Read and Write.
            com1.NewLine = "/r/n";


        }

        //****************串口接收数据**********
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a worker thread, but the controls being filled
            // belong to the UI thread, so processing is queued on this window's Dispatcher.
            // BeginInvoke returns at once. Several events can queue several passes; they run one
            // after another on the UI thread and never interleave on rx_cnt.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(this.process_comm_receive));
        }
        /// <summary>
        /// Parameterless delegate type, used only to hand process_comm_receive to BeginInvoke.
        /// </summary>
        public delegate void delegate1();
        /// <summary>
        /// Collects bytes until ten are present, then dispatches on byte 1 and writes the payload
        /// into that command's controls. Setting IsChecked or Text here raises the same Checked and
        /// TextChanged handlers a user's input would. Each branch therefore sets black foregrounds
        /// and plain labels again afterwards; without that, values loaded from the device would
        /// look like yellow or red local edits.
        /// </summary>
        public void process_comm_receive()
        {
            // At most the bytes that complete the frame are appended at offset rx_cnt, and rx_cnt
            // grows by the number actually read.
            int rx_byte_len = com1.BytesToRead;
            // Read throws if, for example, the port has been closed or the read times out. The
            // message is shown, rx_cnt keeps its value and the method still reaches the frame
            // check below.
            try
            {
                // Example with a reply that arrives as 6 bytes, then 7. First pass: BytesToRead is
                // 6, Min(6, 10 - 0) = 6, so rx_cnt becomes 6. Second pass: BytesToRead is 7,
                // Min(7, 4) = 4, so rx_cnt becomes 10 and three bytes stay in the port for the
                // next frame.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(rx_byte_len, 10 - rx_cnt));
            }
            catch
            {
                System.Windows.MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }
            // rx_cnt counts buffered bytes. Decoding waits until it reaches 10 and then restarts
            // at 0, so only buf_rx[0..9] are decoded.
            if (rx_cnt >= 10)
            {
                // Reset before decoding, so that the early returns after a rejected value still
                // leave the next frame starting at buf_rx[0].
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new delegate1(this.process_comm_receive));
                // A frame whose first byte is not the 0x55 header is dropped whole with a message.
                // The following ten bytes are taken as a new frame; the code does not search for
                // the header.
                if (buf_rx[0] == 0x55)
                {
                    // 0x6b reply, the same command byte that Button_CTL1_CTL2_Function_Read_Click
                    // and _Write_Click send. Byte 2 holds a function code from 1 to 6, in the
                    // order the write handler assigns them, and bytes 3 to 9 must all be zero.
                    if (buf_rx[1] == 0x6b)
                    {
                        // The & operator on bool operands evaluates all seven comparisons, with
                        // the same result as &&. Any nonzero padding byte rejects the frame before
                        // any radio button changes.
                        if ((buf_rx[3] == 0) & (buf_rx[4] == 0) & (buf_rx[5] == 0) & (buf_rx[6] == 0) & (buf_rx[7] == 0) & (buf_rx[8] == 0) & (buf_rx[9] == 0))
                        {

                            // Checking a radio button runs its Checked handler. That handler sets
                            // which group box is visible, enables Button_CTL1_CTL2_Function_Write
                            // and marks the option yellow with an asterisk; a button that is
                            // already checked raises no event. Example: byte 2 = 4 checks
                            // RadioButton_Master_Encoder and shows only GroupBox_Master_Encoder.
                            if (buf_rx[2] == 1)
                                RadioButton_Not_Use.IsChecked = true;

                            else if (buf_rx[2] == 2)
                                RadioButton_Left_Right_Limit.IsChecked = true;

                            else if (buf_rx[2] == 3)
                                RadioButton_CLK_DIR.IsChecked = true;

                            else if (buf_rx[2] == 4)
                                RadioButton_Master_Encoder.IsChecked = true;

                            else if (buf_rx[2] == 5)
                                RadioButton_PWM_Input.IsChecked = true;

                            else if (buf_rx[2] == 6)
                                RadioButton_Dbus_Input.IsChecked = true;

                            else
                            {
                                // An unknown code (0, or 7 to 255) leaves the current selection
                                // and its labels unchanged.
                                System.Windows.MessageBox.Show("错误的数据接收", "提示"); return;
                            }

                            // Undoes the marking that the Checked handler above has just applied.
                            // All six options return to black, asterisk-free labels, so a value
                            // read back from the device looks different from a choice made
                            // locally.
                            RadioButton_Not_Use.Foreground = Brushes.Black;
                            RadioButton_Not_Use.Content = "不使用";
                            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
                            RadioButton_Left_Right_Limit.Content = "左右限位模式";
                            RadioButton_CLK_DIR.Foreground = Brushes.Black;
                            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
                            RadioButton_Master_Encoder.Foreground = Brushes.Black;
                            RadioButton_Master_Encoder.Content = "编码器跟随模式";
                            RadioButton_PWM_Input.Foreground = Brushes.Black;
                            RadioButton_PWM_Input.Content = "PWM输入模式";
                            RadioButton_Dbus_Input.Foreground = Brushes.Black;
                            RadioButton_Dbus_Input.Content = "Dbus接收模式";
                        }
                        else
                        {
                            // Nonzero padding in bytes 3 to 9 rejects the whole frame with no
                            // change to the form.
                            System.Windows.MessageBox.Show("错误的数据接收", "提示"); return;
                        }
                    }
                    else if (buf_rx[1] == 0x6c)
                    {


                        // 0x6c reply (CLK_DIR) layout: bytes 2 to 5 hold the Scaling float's bit
                        // pattern, most significant byte first; byte 6 is the PWM limit; bytes 7
                        // and 8 are the current limit as a big-endian 16-bit value; byte 9 is the
                        // sub-mode. Example: 3F 80 00 00 gives 0x3F800000. A byte of 0x80 or more
                        // in position 2 makes the int negative, but the bits are unchanged.
                        int Scaling_int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);
                        // GetBytes and ToSingle both use the host's byte order, so together they
                        // reinterpret the int's bits as a float on any platform. For example,
                        // 0x3F800000 becomes 1.0 and 0x3FC00000 becomes 1.5.
                        Single Scaling_float = BitConverter.ToSingle(BitConverter.GetBytes(Scaling_int), 0);
                        // Setting Text raises TextBox_CLK_DIR_Scaling_TextChanged, which turns the
                        // box red once its first change has passed. The black foreground therefore
                        // has to be set after the text, as the next line does.
                        TextBox_CLK_DIR_Scaling.Text = Scaling_float.ToString();
                        TextBox_CLK_DIR_Scaling.Foreground = Brushes.Black;
                        // Byte 6 ranges from 0 to 255. Once this box's first change has passed,
                        // its TextChanged handler rewrites any value of 100 or more as 100 while
                        // the text is being set, so 150 shows as 100.
                        TextBox_CLK_DIR_PWM_Limit.Text = buf_rx[6].ToString();
                        // Example: bytes 06 40 give 0x0640 = 1600. Bytes 07 D0 give 2000, which
                        // the box's TextChanged handler, after its first change, rewrites as 1600.
                        TextBox_CLK_DIR_Current_Limit.Text = ((buf_rx[7] << 8) | (buf_rx[8])).ToString();
                        TextBox_CLK_DIR_PWM_Limit.Foreground = Brushes.Black;
                        TextBox_CLK_DIR_Current_Limit.Foreground = Brushes.Black;

                        // Byte 9 = 0 checks RadioButton_CLK_DIR_PWM_Position and 1 checks
                        // RadioButton_CLK_DIR_Current_Position, the codes
                        // Button_CLK_DIR_Write_Click sends. Any other value returns after the text
                        // boxes are already updated but before the sub-mode labels are reset.
                        if (buf_rx[9] == 0)
                            RadioButton_CLK_DIR_PWM_Position.IsChecked = true;

                        else if (buf_rx[9] == 1)
                            RadioButton_CLK_DIR_Current_Position.IsChecked = true;

                        else
                        {
                            System.Windows.MessageBox.Show("错误的数据接收", "提示"); return;
                        }
                        // Clears the yellow marking and asterisk that the sub-mode Checked handler
                        // has just applied.
                        RadioButton_CLK_DIR_PWM_Position.Content = "位置模式";
                        RadioButton_CLK_DIR_PWM_Position.Foreground = Brushes.Black;
                        RadioButton_CLK_DIR_Current_Position.Content = "电流位置模式";
                        RadioButton_CLK_DIR_Current_Position.Foreground = Brushes.Black;

                    }
                    else if (buf_rx[1] == 0x6d)
                    {


                        // 0x6d reply (Master_Encoder): same layout and conversions as the 0x6c
                        // branch, written into the Master_Encoder text boxes.
                        int Scaling_int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);
                        Single Scaling_float = BitConverter.ToSingle(BitConverter.GetBytes(Scaling_int), 0);
                        TextBox_Master_Encoder_Scaling.Text = Scaling_float.ToString();
                        TextBox_Master_Encoder_Scaling.Foreground = Brushes.Black;
                        TextBox_Master_Encoder_PWM_Limit.Text = buf_rx[6].ToString();
                        TextBox_Master_Encoder_Current_Limit.Text = ((buf_rx[7] << 8) | (buf_rx[8])).ToString();
                        TextBox_Master_Encoder_PWM_Limit.Foreground = Brushes.Black;
                        TextBox_Master_Encoder_Current_Limit.Foreground = Brushes.Black;

                        // Byte 9 selects one of five sub-modes, coded 0 to 4, the same codes
                        // Button_Master_Encoder_Write_Click sends. Any other value returns with a
                        // message after the text boxes have already been filled.
                        if (buf_rx[9] == 0)
                            RadioButton_Master_Encoder_PWM.IsChecked = true;

                        else if (buf_rx[9] == 1)
                            RadioButton_Master_Encoder_PWM_Velocity.IsChecked = true;

                        else if (buf_rx[9] == 2)
                            RadioButton_Master_Encoder_Current_Velocity.IsChecked = true;

                        else if (buf_rx[9] == 3)
                            RadioButton_Master_Encoder_PWM_Position.IsChecked = true;

                        else if (buf_rx[9] == 4)
                            RadioButton_Master_Encoder_Current_Position.IsChecked = true;

                        else
                        {
                            System.Windows.MessageBox.Show("错误的数据接收", "提示"); return;
                        }
                        // Only three labels are reset because only these three are ever marked.
                        // The Checked handlers for Current_Velocity and Current_Position set these
                        // three to black plain text and do not mark themselves.
                        RadioButton_Master_Encoder_PWM.Content = "开环模式";
                        RadioButton_Master_Encoder_PWM.Foreground = Brushes.Black;
                        RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式";
                        RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Black;
                        RadioButton_Master_Encoder_PWM_Position.Content = "位置模式";
                        RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Black;



                    }
                    else if (buf_rx[1] == 0x6e)
                    {


                        // 0x6e reply (PWM_Input): bytes 2 to 8 are read as in the 0x6c branch.
                        // Byte 9 packs two independent choices: the input style in the low nibble
                        // and the control mode in the high nibble.
                        int Scaling_int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);
                        Single Scaling_float = BitConverter.ToSingle(BitConverter.GetBytes(Scaling_int), 0);
                        TextBox_PWM_Input_Scaling.Text = Scaling_float.ToString();
                        TextBox_PWM_Input_Scaling.Foreground = Brushes.Black;
                        TextBox_PWM_Input_PWM_Limit.Text = buf_rx[6].ToString();
                        TextBox_PWM_Input_Current_Limit.Text = ((buf_rx[7] << 8) | (buf_rx[8])).ToString();
                        TextBox_PWM_Input_PWM_Limit.Foreground = Brushes.Black;
                        TextBox_PWM_Input_Current_Limit.Foreground = Brushes.Black;

                        // The low nibble, 1 to 4, selects the input style. Example: byte 9 = 0x23
                        // has low nibble 3, which checks RadioButton_PWM_Input_Duty_Need_DIR. A
                        // nibble outside 1 to 4 raises no message and leaves the current choice
                        // checked.
                        if ((buf_rx[9] & 0x0f) == 0x01)
                            RadioButton_PWM_Input_PPM_Need_DIR.IsChecked = true;
                        else if ((buf_rx[9] & 0x0f) == 0x02)
                            RadioButton_PWM_Input_PPM_No_DIR.IsChecked = true;
                        else if ((buf_rx[9] & 0x0f) == 0x03)
                            RadioButton_PWM_Input_Duty_Need_DIR.IsChecked = true;
                        else if ((buf_rx[9] & 0x0f) == 0x04)
                            RadioButton_PWM_Input_Duty_No_DIR.IsChecked = true;

                        // The high nibble, 0x10, 0x20 or 0x30, selects the control mode; for 0x23
                        // it is 0x20, which checks RadioButton_PWM_Input_Velocity. Other values,
                        // 0x00 included, change nothing and raise no message.
                        if ((buf_rx[9] & 0xf0) == 0x10)
                            RadioButton_PWM_Input_PWM.IsChecked = true;
                        else if ((buf_rx[9] & 0xf0) == 0x20)
                            RadioButton_PWM_Input_Velocity.IsChecked = true;
                        else if ((buf_rx[9] & 0xf0) == 0x30)
                            RadioButton_PWM_Input_Current.IsChecked = true;


                        // All seven PWM_Input labels go back to black plain text, undoing whatever
                        // marking the Checked handlers above applied.
                        RadioButton_PWM_Input_PPM_Need_DIR.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_PPM_Need_DIR.Content = "PPM方式，CTL1决定转向";
                        RadioButton_PWM_Input_PPM_No_DIR.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_PPM_No_DIR.Content = "PPM方式，1500us分割正反转";
                        RadioButton_PWM_Input_Duty_Need_DIR.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_Duty_Need_DIR.Content = "占空比方式，CTL1决定转向";
                        RadioButton_PWM_Input_Duty_No_DIR.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_Duty_No_DIR.Content = "占空比方式，50%分割正反转";
                        RadioButton_PWM_Input_PWM.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_PWM.Content = "开环模式";
                        RadioButton_PWM_Input_Velocity.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_Velocity.Content = "速度模式";
                        RadioButton_PWM_Input_Current.Foreground = Brushes.Black;
                        RadioButton_PWM_Input_Current.Content = "电流模式";



                    }
                    else if (buf_rx[1] == 0x6f)
                    {


                        // 0x6f reply (Dbus_Input): bytes 2 to 8 are read as in the 0x6c branch.
                        // Byte 9 is a bit field: bit 0 is the frame length, bits 1 and 2 the
                        // control mode, and bits 3 and 4 the side and axis.
                        int Scaling_int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);
                        Single Scaling_float = BitConverter.ToSingle(BitConverter.GetBytes(Scaling_int), 0);
                        TextBox_Dbus_Input_Scaling.Text = Scaling_float.ToString();
                        TextBox_Dbus_Input_Scaling.Foreground = Brushes.Black;
                        TextBox_Dbus_Input_PWM_Limit.Text = buf_rx[6].ToString();
                        TextBox_Dbus_Input_Current_Limit.Text = ((buf_rx[7] << 8) | (buf_rx[8])).ToString();
                        TextBox_Dbus_Input_PWM_Limit.Foreground = Brushes.Black;
                        TextBox_Dbus_Input_Current_Limit.Foreground = Brushes.Black;



                        // Bit 0 alone decides: 0 checks 25byte and 1 checks 18byte, so every value
                        // selects one of the two.
                        if ((buf_rx[9] & 0x01) == 0)
                            RadioButton_Dbus_Input_25byte.IsChecked = true;
                        else if ((buf_rx[9] & 0x01) == 0x01)
                            RadioButton_Dbus_Input_18byte.IsChecked = true;

                        // Bits 1 and 2: 0x00, 0x02 or 0x04 select the control mode. The value 0x06
                        // matches none of them and leaves the current choice.
                        if ((buf_rx[9] & 0x06) == 0)
                            RadioButton_Dbus_Input_PWM.IsChecked = true;
                        else if ((buf_rx[9] & 0x06) == 0x02)
                            RadioButton_Dbus_Input_Velocity.IsChecked = true;
                        else if ((buf_rx[9] & 0x06) == 0x04)
                            RadioButton_Dbus_Input_Current.IsChecked = true;

                        // The four cases cover every value of bits 3 and 4. Example: byte 9 = 0x0B
                        // gives bit 0 = 1 (18byte), 0x0B & 0x06 = 0x02 (Velocity) and 0x0B & 0x18
                        // = 0x08 (Left_Left_Right).
                        if ((buf_rx[9] & 0x18) == 0x00)
                            RadioButton_Dbus_Input_Left_Up_Down.IsChecked = true;
                        else if ((buf_rx[9] & 0x18) == 0x08)
                            RadioButton_Dbus_Input_Left_Left_Right.IsChecked = true;
                        else if ((buf_rx[9] & 0x18) == 0x10)
                            RadioButton_Dbus_Input_Right_Up_Down.IsChecked = true;
                        else if ((buf_rx[9] & 0x18) == 0x18)
                            RadioButton_Dbus_Input_Right_Left_Right.IsChecked = true;


                        // Resets all nine Dbus_Input labels to black plain text after the Checked
                        // handlers above have marked the chosen ones.
                        RadioButton_Dbus_Input_Left_Up_Down.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Left_Up_Down.Content = "左边↑↓";
                        RadioButton_Dbus_Input_Left_Left_Right.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Left_Left_Right.Content = "左边←→";
                        RadioButton_Dbus_Input_Right_Up_Down.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Right_Up_Down.Content = "右边↑↓";
                        RadioButton_Dbus_Input_Right_Left_Right.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Right_Left_Right.Content = "右边←→";
                        RadioButton_Dbus_Input_25byte.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_25byte.Content = "25字节";
                        RadioButton_Dbus_Input_18byte.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_18byte.Content = "18字节";
                        RadioButton_Dbus_Input_PWM.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_PWM.Content = "开环模式";
                        RadioButton_Dbus_Input_Velocity.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Velocity.Content = "速度模式";
                        RadioButton_Dbus_Input_Current.Foreground = Brushes.Black;
                        RadioButton_Dbus_Input_Current.Content = "电流模式";


                    }
                    else
                    { System.Windows.MessageBox.Show("错误的数据接收", "提示"); }
                }
                else
                { System.Windows.MessageBox.Show("错误的数据接收", "提示"); }
            }

        }
        //********************发送数据**********
        private void Button_CTL1_CTL2_Function_Read_Click(object sender, RoutedEventArgs e)//读取CTL1和CTL2的功能
        {
            // Removing before adding keeps exactly one subscription, however often buttons are
            // clicked. Removing a handler that is not attached does nothing, and delegates for the
            // same instance method compare equal, so -= removes the earlier +=. Without it, each
            // click would add another handler, and every DataReceived would queue one more
            // process_comm_receive.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // Read request: header 0x55, command 0x6b and an all-zero payload. The reply is
            // decoded by the 0x6b branch of process_comm_receive.
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6b;//数据指令
            buf_tx[2] = 0x00;//data1
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            // Write blocks until the ten bytes are handed to the port or WriteTimeout expires.
            com1.Write(buf_tx, 0, 10);

        }
        /// <summary>
        /// Sends the function choice with the same command byte, 0x6b, as the read request; the two
        /// frames differ only in byte 2. Byte 2 is zero for a read and 1 to 6 here, in the order
        /// the 0x6b decoder maps back to the same radio buttons.
        /// </summary>
        private void Button_CTL1_CTL2_Function_Write_Click(object sender, RoutedEventArgs e)//写入CTL1和CTL2的功能
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // The button starts disabled and is enabled once an option is checked, so byte 2 is
            // always set here.
            if (RadioButton_Not_Use.IsChecked == true)
                buf_tx[2] = 0x01;
            else if (RadioButton_Left_Right_Limit.IsChecked == true)
                buf_tx[2] = 0x02;
            else if (RadioButton_CLK_DIR.IsChecked == true)
                buf_tx[2] = 0x03;
            else if (RadioButton_Master_Encoder.IsChecked == true)
                buf_tx[2] = 0x04;
            else if (RadioButton_PWM_Input.IsChecked == true)
                buf_tx[2] = 0x05;
            else if (RadioButton_Dbus_Input.IsChecked == true)
                buf_tx[2] = 0x06;

            // The remaining bytes are filled after byte 2. The order does not matter, because
            // nothing is sent until the single Write below.
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6b;//数据指令
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            com1.Write(buf_tx, 0, 10);

        }
        /// <summary>
        /// Each of the six mode handlers follows one pattern. It shows only the group box holding
        /// that mode's parameters, marks its own option yellow with an asterisk, resets the other
        /// five to black plain labels and enables Button_CTL1_CTL2_Function_Write. Not_Use has no
        /// parameter group, so all four boxes are hidden.
        /// </summary>
        private void RadioButton_Not_Use_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            RadioButton_Not_Use.Foreground = Brushes.Yellow;
            RadioButton_Not_Use.Content = "不使用*";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
            RadioButton_Left_Right_Limit.Content = "左右限位模式";
            RadioButton_CLK_DIR.Foreground = Brushes.Black;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
            RadioButton_Master_Encoder.Foreground = Brushes.Black;
            RadioButton_Master_Encoder.Content = "编码器跟随模式";
            RadioButton_PWM_Input.Foreground = Brushes.Black;
            RadioButton_PWM_Input.Content = "PWM输入模式";
            RadioButton_Dbus_Input.Foreground = Brushes.Black;
            RadioButton_Dbus_Input.Content = "Dbus接收模式";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;
        }

        /// <summary>
        /// Left_Right_Limit also has no parameter group, so all four boxes are hidden, as for
        /// Not_Use.
        /// </summary>
        private void RadioButton_Left_Right_Limit_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            RadioButton_Not_Use.Foreground = Brushes.Black;
            RadioButton_Not_Use.Content = "不使用";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Yellow;
            RadioButton_Left_Right_Limit.Content = "左右限位模式*";
            RadioButton_CLK_DIR.Foreground = Brushes.Black;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
            RadioButton_Master_Encoder.Foreground = Brushes.Black;
            RadioButton_Master_Encoder.Content = "编码器跟随模式";
            RadioButton_PWM_Input.Foreground = Brushes.Black;
            RadioButton_PWM_Input.Content = "PWM输入模式";
            RadioButton_Dbus_Input.Foreground = Brushes.Black;
            RadioButton_Dbus_Input.Content = "Dbus接收模式";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;
        }
        /// <summary>
        /// Shows only GroupBox_CLK_DIR, whose values are read and written with command 0x6c.
        /// </summary>
        private void RadioButton_CLK_DIR_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Visible;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            RadioButton_Not_Use.Foreground = Brushes.Black;
            RadioButton_Not_Use.Content = "不使用";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
            RadioButton_Left_Right_Limit.Content = "左右限位模式";
            RadioButton_CLK_DIR.Foreground = Brushes.Yellow;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式*";
            RadioButton_Master_Encoder.Foreground = Brushes.Black;
            RadioButton_Master_Encoder.Content = "编码器跟随模式";
            RadioButton_PWM_Input.Foreground = Brushes.Black;
            RadioButton_PWM_Input.Content = "PWM输入模式";
            RadioButton_Dbus_Input.Foreground = Brushes.Black;
            RadioButton_Dbus_Input.Content = "Dbus接收模式";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;
        }
        /// <summary>
        /// Shows only GroupBox_Master_Encoder, whose values are read and written with command 0x6d.
        /// </summary>
        private void RadioButton_Master_Encoder_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Visible;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            RadioButton_Not_Use.Foreground = Brushes.Black;
            RadioButton_Not_Use.Content = "不使用";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
            RadioButton_Left_Right_Limit.Content = "左右限位模式";
            RadioButton_CLK_DIR.Foreground = Brushes.Black;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
            RadioButton_Master_Encoder.Foreground = Brushes.Yellow;
            RadioButton_Master_Encoder.Content = "编码器跟随模式*";
            RadioButton_PWM_Input.Foreground = Brushes.Black;
            RadioButton_PWM_Input.Content = "PWM输入模式";
            RadioButton_Dbus_Input.Foreground = Brushes.Black;
            RadioButton_Dbus_Input.Content = "Dbus接收模式";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;

        }

        /// <summary>
        /// Shows only GroupBox_PWM_Input, whose values are read and written with command 0x6e.
        /// </summary>
        private void RadioButton_PWM_Input_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Visible;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Hidden;
            RadioButton_Not_Use.Foreground = Brushes.Black;
            RadioButton_Not_Use.Content = "不使用";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
            RadioButton_Left_Right_Limit.Content = "左右限位模式";
            RadioButton_CLK_DIR.Foreground = Brushes.Black;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
            RadioButton_Master_Encoder.Foreground = Brushes.Black;
            RadioButton_Master_Encoder.Content = "编码器跟随模式";
            RadioButton_PWM_Input.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input.Content = "PWM输入模式*";
            RadioButton_Dbus_Input.Foreground = Brushes.Black;
            RadioButton_Dbus_Input.Content = "Dbus接收模式";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;
        }

        /// <summary>
        /// Shows only GroupBox_Dbus_Input, whose values are read and written with command 0x6f.
        /// </summary>
        private void RadioButton_Dbus_Input_Checked(object sender, RoutedEventArgs e)
        {
            GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Hidden;
            GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Visible;
            RadioButton_Not_Use.Foreground = Brushes.Black;
            RadioButton_Not_Use.Content = "不使用";
            RadioButton_Left_Right_Limit.Foreground = Brushes.Black;
            RadioButton_Left_Right_Limit.Content = "左右限位模式";
            RadioButton_CLK_DIR.Foreground = Brushes.Black;
            RadioButton_CLK_DIR.Content = "脉冲和方向模式";
            RadioButton_Master_Encoder.Foreground = Brushes.Black;
            RadioButton_Master_Encoder.Content = "编码器跟随模式";
            RadioButton_PWM_Input.Foreground = Brushes.Black;
            RadioButton_PWM_Input.Content = "PWM输入模式";
            RadioButton_Dbus_Input.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input.Content = "Dbus接收模式*";
            Button_CTL1_CTL2_Function_Write.IsEnabled = true;
        }
        /// <summary>
        /// Sends one fixed frame, 0x55 0x55 followed by eight 0xFF bytes, then ends the whole
        /// process with Environment.Exit. The frame has to go out first, because nothing runs after
        /// Exit.
        /// </summary>
        private void CtlPortSetWindow_Unloaded(object sender, RoutedEventArgs e)//窗口退出
        {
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

        /// <summary>
        /// Starts a new copy of the running executable from the path GetExecutingAssembly reports,
        /// then closes this window. The new process is launched first, so it is already running
        /// whatever closing this window leads to.
        /// </summary>
        private void Button_Restart_Click(object sender, RoutedEventArgs e)//重启软件按钮
        {
            System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location);
            this.Close();

        }




        /// <summary>
        /// Read request for the CLK_DIR parameters: command 0x6c with a zero payload. The reply
        /// fills the CLK_DIR text boxes and sub-mode buttons.
        /// </summary>
        private void Button_CLK_DIR_Read_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6c;//数据指令
            buf_tx[2] = 0x00;//data1
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Packs the CLK_DIR parameters in the layout the 0x6c decoder reads back. Each parse
        /// failure shows a warning and returns before Write, so nothing is sent, but bytes 0 and 1
        /// and any bytes already filled stay changed in buf_tx.
        /// </summary>
        private void Button_CLK_DIR_Write_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6c;//数据指令


            Int32 Scaling_int;
            Single Scaling_float;
            // Single.Parse uses the current culture's number format, the same format the decoder's
            // ToString writes with.
            try { Scaling_float = Single.Parse(TextBox_CLK_DIR_Scaling.Text); }
            catch
            { System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return; }
            // Reinterprets the float's bits as an int. GetBytes and ToInt32 share the host byte
            // order, so the result does not depend on it. Example: 1.5 gives 0x3FC00000.
            Scaling_int = BitConverter.ToInt32(BitConverter.GetBytes(Scaling_float), 0);


            // Big-endian split into bytes 2 to 5. The >> on a negative int fills with sign bits,
            // but & 0xff always leaves a value from 0 to 255, so Convert.ToByte never overflows.
            // Example: 0x3FC00000 gives 3F C0 00 00.
            buf_tx[2] = Convert.ToByte((Scaling_int >> 24) & 0xff);//data1
            buf_tx[3] = Convert.ToByte((Scaling_int >> 16) & 0xff);//data2
            buf_tx[4] = Convert.ToByte((Scaling_int >> 8) & 0xff);//data3
            buf_tx[5] = Convert.ToByte((Scaling_int >> 0) & 0xff);//data4

            int PWM_int;
            try { PWM_int = Int32.Parse(TextBox_CLK_DIR_PWM_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            // Only the low byte is kept. 100 is sent as 0x64; an unclamped 300 would become 0x2C
            // (44), and -1 would become 0xFF.
            buf_tx[6] = Convert.ToByte(PWM_int & 0xff);//data5
            int Current_int;
            try { Current_int = Int32.Parse(TextBox_CLK_DIR_Current_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            // Current limit as a big-endian 16-bit value: 1600 = 0x0640 gives bytes 06 40. The
            // masks drop any bits above the lowest 16.
            buf_tx[7] = Convert.ToByte((Current_int >> 8) & 0xff);//data6
            buf_tx[8] = Convert.ToByte((Current_int >> 0) & 0xff);//data7

            // Byte 9 is 0 for PWM_Position and 1 for Current_Position. If neither is checked, 2 is
            // sent, a value the 0x6c branch of process_comm_receive does not accept.
            if (RadioButton_CLK_DIR_PWM_Position.IsChecked == true)
                buf_tx[9] = 0x00;
            else if (RadioButton_CLK_DIR_Current_Position.IsChecked == true)
                buf_tx[9] = 0x01;
            else
                buf_tx[9] = 0x02;
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Read request for the Master_Encoder parameters: command 0x6d with a zero payload,
        /// answered through the 0x6d branch of the decoder.
        /// </summary>
        private void Button_Master_Encoder_Read_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6d;//数据指令
            buf_tx[2] = 0x00;//data1
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            com1.Write(buf_tx, 0, 10);
        }
        /// <summary>
        /// Same packing and validation as Button_CLK_DIR_Write_Click, using the Master_Encoder text
        /// boxes and command 0x6d. Only byte 9 differs: it carries one of five sub-mode codes.
        /// </summary>
        private void Button_Master_Encoder_Write_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6d;//数据指令


            Int32 Scaling_int;
            Single Scaling_float;
            try { Scaling_float = Single.Parse(TextBox_Master_Encoder_Scaling.Text); }
            catch
            { System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return; }
            Scaling_int = BitConverter.ToInt32(BitConverter.GetBytes(Scaling_float), 0);


            // Bytes 2 to 5, most significant first, the order the shifts in the 0x6d decoder
            // expect.
            buf_tx[2] = Convert.ToByte((Scaling_int >> 24) & 0xff);//data1
            buf_tx[3] = Convert.ToByte((Scaling_int >> 16) & 0xff);//data2
            buf_tx[4] = Convert.ToByte((Scaling_int >> 8) & 0xff);//data3
            buf_tx[5] = Convert.ToByte((Scaling_int >> 0) & 0xff);//data4

            int PWM_int;
            try { PWM_int = Int32.Parse(TextBox_Master_Encoder_PWM_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            // Low byte only. The box's TextChanged handler keeps the value between 0 and 100 once
            // its first change has passed.
            buf_tx[6] = Convert.ToByte(PWM_int & 0xff);//data5
            int Current_int;
            try { Current_int = Int32.Parse(TextBox_Master_Encoder_Current_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            // Example: 800 = 0x0320 gives bytes 03 20.
            buf_tx[7] = Convert.ToByte((Current_int >> 8) & 0xff);//data6
            buf_tx[8] = Convert.ToByte((Current_int >> 0) & 0xff);//data7

            // The button is enabled only once a sub-mode is checked, so byte 9 is always set here.
            if (RadioButton_Master_Encoder_PWM.IsChecked == true)
                buf_tx[9] = 0x00;
            else if (RadioButton_Master_Encoder_PWM_Velocity.IsChecked == true)
                buf_tx[9] = 0x01;
            else if (RadioButton_Master_Encoder_Current_Velocity.IsChecked == true)
                buf_tx[9] = 0x02;
            else if (RadioButton_Master_Encoder_PWM_Position.IsChecked == true)
                buf_tx[9] = 0x03;
            else if (RadioButton_Master_Encoder_Current_Position.IsChecked == true)
                buf_tx[9] = 0x04;
            com1.Write(buf_tx, 0, 10);

        }

        /// <summary>
        /// Read request for the PWM_Input parameters: command 0x6e with a zero payload.
        /// </summary>
        private void Button_PWM_Input_Read_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6e;//数据指令
            buf_tx[2] = 0x00;//data1
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Same packing as Button_CLK_DIR_Write_Click for bytes 2 to 8, with command 0x6e. Byte 9
        /// combines the two PWM_Input radio groups into one byte.
        /// </summary>
        private void Button_PWM_Input_Write_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6e;//数据指令


            Int32 Scaling_int;
            Single Scaling_float;
            try { Scaling_float = Single.Parse(TextBox_PWM_Input_Scaling.Text); }
            catch
            { System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return; }
            Scaling_int = BitConverter.ToInt32(BitConverter.GetBytes(Scaling_float), 0);


            buf_tx[2] = Convert.ToByte((Scaling_int >> 24) & 0xff);//data1
            buf_tx[3] = Convert.ToByte((Scaling_int >> 16) & 0xff);//data2
            buf_tx[4] = Convert.ToByte((Scaling_int >> 8) & 0xff);//data3
            buf_tx[5] = Convert.ToByte((Scaling_int >> 0) & 0xff);//data4

            int PWM_int;
            try { PWM_int = Int32.Parse(TextBox_PWM_Input_PWM_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            // Low byte only, kept between 0 and 100 by the box's TextChanged handler once its
            // first change has passed.
            buf_tx[6] = Convert.ToByte(PWM_int & 0xff);//data5
            int Current_int;
            try { Current_int = Int32.Parse(TextBox_PWM_Input_Current_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            buf_tx[7] = Convert.ToByte((Current_int >> 8) & 0xff);//data6
            buf_tx[8] = Convert.ToByte((Current_int >> 0) & 0xff);//data7

            // Cleared first, because byte 9 is built with OR and still holds the previous frame's
            // value. The low nibble carries the input style, 1 to 4.
            buf_tx[9] = 0x00;
            if (RadioButton_PWM_Input_PPM_Need_DIR.IsChecked == true)
                buf_tx[9] |= 0x01;
            else if (RadioButton_PWM_Input_PPM_No_DIR.IsChecked == true)
                buf_tx[9] |= 0x02;
            else if (RadioButton_PWM_Input_Duty_Need_DIR.IsChecked == true)
                buf_tx[9] |= 0x03;
            else if (RadioButton_PWM_Input_Duty_No_DIR.IsChecked == true)
                buf_tx[9] |= 0x04;

            // The high nibble carries the control mode, 0x10 to 0x30. Example: PPM_No_DIR with
            // Velocity gives 0x02 | 0x20 = 0x22, which the 0x6e decoder maps back to the same two
            // buttons. A group with nothing checked leaves its nibble at 0, which the decoder does
            // not match.
            if (RadioButton_PWM_Input_PWM.IsChecked == true)
                buf_tx[9] |= 0x10;
            else if (RadioButton_PWM_Input_Velocity.IsChecked == true)
                buf_tx[9] |= 0x20;
            else if (RadioButton_PWM_Input_Current.IsChecked == true)
                buf_tx[9] |= 0x30;

            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Read request for the Dbus_Input parameters: command 0x6f with a zero payload.
        /// </summary>
        private void Button_Dbus_Input_Read_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6f;//数据指令
            buf_tx[2] = 0x00;//data1
            buf_tx[3] = 0x00;//data2
            buf_tx[4] = 0x00;//data3
            buf_tx[5] = 0x00;//data4
            buf_tx[6] = 0x00;//data5
            buf_tx[7] = 0x00;//data6
            buf_tx[8] = 0x00;//data7
            buf_tx[9] = 0x00;//data8
            com1.Write(buf_tx, 0, 10);
        }
        /// <summary>
        /// Same packing as Button_CLK_DIR_Write_Click for bytes 2 to 8, with command 0x6f. Byte 9
        /// is the bit field that the 0x6f decoder splits apart again.
        /// </summary>
        private void Button_Dbus_Input_Write_Click(object sender, RoutedEventArgs e)
        {
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;//帧头
            buf_tx[1] = 0x6f;//数据指令


            Int32 Scaling_int;
            Single Scaling_float;
            try { Scaling_float = Single.Parse(TextBox_Dbus_Input_Scaling.Text); }
            catch
            { System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return; }
            Scaling_int = BitConverter.ToInt32(BitConverter.GetBytes(Scaling_float), 0);


            buf_tx[2] = Convert.ToByte((Scaling_int >> 24) & 0xff);//data1
            buf_tx[3] = Convert.ToByte((Scaling_int >> 16) & 0xff);//data2
            buf_tx[4] = Convert.ToByte((Scaling_int >> 8) & 0xff);//data3
            buf_tx[5] = Convert.ToByte((Scaling_int >> 0) & 0xff);//data4

            int PWM_int;
            try { PWM_int = Int32.Parse(TextBox_Dbus_Input_PWM_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            buf_tx[6] = Convert.ToByte(PWM_int & 0xff);//data5
            int Current_int;
            try { Current_int = Int32.Parse(TextBox_Dbus_Input_Current_Limit.Text); }
            catch
            {
                System.Windows.MessageBox.Show("上述输入的数值不合法！请重新输入。", "警告"); return;
            }
            buf_tx[7] = Convert.ToByte((Current_int >> 8) & 0xff);//data6
            buf_tx[8] = Convert.ToByte((Current_int >> 0) & 0xff);//data7

            // Cleared first so that only the bits chosen now are set. The cases that OR in 0x00
            // leave the byte unchanged and rely on this clearing.
            buf_tx[9] = 0x00;
            // Bits 1 and 2 carry the control mode: 0x00, 0x02 or 0x04.
            if (RadioButton_Dbus_Input_PWM.IsChecked == true)
                buf_tx[9] |= 0x00;
            else if (RadioButton_Dbus_Input_Velocity.IsChecked == true)
                buf_tx[9] |= 0x02;
            else if (RadioButton_Dbus_Input_Current.IsChecked == true)
                buf_tx[9] |= 0x04;
            // Bit 0 is 1 for 18 bytes and 0 for 25 bytes.
            if (RadioButton_Dbus_Input_18byte.IsChecked == true)
                buf_tx[9] |= 0x01;
            else if (RadioButton_Dbus_Input_25byte.IsChecked == true)
                buf_tx[9] |= 0x00;
            // Bits 3 and 4 carry the side and axis. Example: Right_Up_Down, Current and 25byte
            // give 0x10 | 0x04 | 0x00 = 0x14. The decoder reads 0x14 & 1 = 0, 0x14 & 0x06 = 0x04
            // and 0x14 & 0x18 = 0x10, which are the same three buttons.
            if (RadioButton_Dbus_Input_Left_Up_Down.IsChecked == true)
                buf_tx[9] |= 0x00;
            else if (RadioButton_Dbus_Input_Left_Left_Right.IsChecked == true)
                buf_tx[9] |= 0x08;
            else if (RadioButton_Dbus_Input_Right_Up_Down.IsChecked == true)
                buf_tx[9] |= 0x10;
            else if (RadioButton_Dbus_Input_Right_Left_Right.IsChecked == true)
                buf_tx[9] |= 0x18;

            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// CLK_DIR sub-mode pair: the checked option turns yellow with an asterisk, the other
        /// returns to black, and Button_CLK_DIR_Write is enabled.
        /// </summary>
        private void RadioButton_CLK_DIR_PWM_Position_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_CLK_DIR_PWM_Position.Foreground = Brushes.Yellow;
            RadioButton_CLK_DIR_PWM_Position.Content = "位置模式*";
            RadioButton_CLK_DIR_Current_Position.Foreground = Brushes.Black;
            RadioButton_CLK_DIR_Current_Position.Content = "电流位置模式";
            Button_CLK_DIR_Write.IsEnabled = true;
        }

        /// <summary>
        /// With either option checked, the 0x6c frame carries code 0 or 1 in byte 9 instead of the
        /// fallback 2.
        /// </summary>
        private void RadioButton_CLK_DIR_Current_Position_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_CLK_DIR_PWM_Position.Foreground = Brushes.Black;
            RadioButton_CLK_DIR_PWM_Position.Content = "位置模式";
            RadioButton_CLK_DIR_Current_Position.Foreground = Brushes.Yellow;
            RadioButton_CLK_DIR_Current_Position.Content = "电流位置模式*";
            Button_CLK_DIR_Write.IsEnabled = true;
        }

        /// <summary>
        /// Master_Encoder sub-modes: the handlers for PWM, PWM_Velocity and PWM_Position each mark
        /// their own button. All five handlers enable Button_Master_Encoder_Write.
        /// </summary>
        private void RadioButton_Master_Encoder_PWM_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Master_Encoder_PWM.Foreground = Brushes.Yellow;
            RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM.Content = "开环模式*";
            RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式";
            RadioButton_Master_Encoder_PWM_Position.Content = "位置模式";
            Button_Master_Encoder_Write.IsEnabled = true;
        }

        /// <summary>
        /// Marks PWM_Velocity, which the write handler sends as code 1 in byte 9.
        /// </summary>
        private void RadioButton_Master_Encoder_PWM_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Master_Encoder_PWM.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Yellow;
            RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM.Content = "开环模式";
            RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式*";
            RadioButton_Master_Encoder_PWM_Position.Content = "位置模式";
            Button_Master_Encoder_Write.IsEnabled = true;
        }

        /// <summary>
        /// Current_Velocity marks no button: it turns all three markable labels black and leaves
        /// its own label as it is. It still enables the write button, so code 2 can be sent.
        /// </summary>
        private void RadioButton_Master_Encoder_Current_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Master_Encoder_PWM.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM.Content = "开环模式";
            RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式";
            RadioButton_Master_Encoder_PWM_Position.Content = "位置模式";
            Button_Master_Encoder_Write.IsEnabled = true;
        }

        /// <summary>
        /// Marks PWM_Position, sent as code 3 in byte 9.
        /// </summary>
        private void RadioButton_Master_Encoder_PWM_Position_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Master_Encoder_PWM.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Yellow;
            RadioButton_Master_Encoder_PWM.Content = "开环模式";
            RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式";
            RadioButton_Master_Encoder_PWM_Position.Content = "位置模式*";
            Button_Master_Encoder_Write.IsEnabled = true;
        }

        /// <summary>
        /// Like Current_Velocity, this clears the three markable labels without marking itself, and
        /// enables writing of code 4.
        /// </summary>
        private void RadioButton_Master_Encoder_Current_Position_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Master_Encoder_PWM.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Velocity.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM_Position.Foreground = Brushes.Black;
            RadioButton_Master_Encoder_PWM.Content = "开环模式";
            RadioButton_Master_Encoder_PWM_Velocity.Content = "速度模式";
            RadioButton_Master_Encoder_PWM_Position.Content = "位置模式";
            Button_Master_Encoder_Write.IsEnabled = true;
        }

        /// <summary>
        /// Input-style handlers for PWM_Input: each marks the checked style, resets the other three
        /// and enables Button_PWM_Input_Write. The style goes into the low nibble of byte 9.
        /// </summary>
        private void RadioButton_PWM_Input_PPM_Need_DIR_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PPM_Need_DIR.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_PPM_Need_DIR.Content = "PPM方式，CTL1决定转向*";
            RadioButton_PWM_Input_PPM_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_No_DIR.Content = "PPM方式，1500us分割正反转";
            RadioButton_PWM_Input_Duty_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_Need_DIR.Content = "占空比方式，CTL1决定转向";
            RadioButton_PWM_Input_Duty_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_No_DIR.Content = "占空比方式，50%分割正反转";
            Button_PWM_Input_Write.IsEnabled = true;
        }

        /// <summary>
        /// Style sent as 0x02 in the low nibble.
        /// </summary>
        private void RadioButton_PWM_Input_PPM_No_DIR_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PPM_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_Need_DIR.Content = "PPM方式，CTL1决定转向";
            RadioButton_PWM_Input_PPM_No_DIR.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_PPM_No_DIR.Content = "PPM方式，1500us分割正反转*";
            RadioButton_PWM_Input_Duty_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_Need_DIR.Content = "占空比方式，CTL1决定转向";
            RadioButton_PWM_Input_Duty_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_No_DIR.Content = "占空比方式，50%分割正反转";
            Button_PWM_Input_Write.IsEnabled = true;
        }

        /// <summary>
        /// Style sent as 0x03 in the low nibble.
        /// </summary>
        private void RadioButton_PWM_Input_Duty_Need_DIR_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PPM_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_Need_DIR.Content = "PPM方式，CTL1决定转向";
            RadioButton_PWM_Input_PPM_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_No_DIR.Content = "PPM方式，1500us分割正反转";
            RadioButton_PWM_Input_Duty_Need_DIR.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_Duty_Need_DIR.Content = "占空比方式，CTL1决定转向*";
            RadioButton_PWM_Input_Duty_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_No_DIR.Content = "占空比方式，50%分割正反转";
            Button_PWM_Input_Write.IsEnabled = true;
        }

        /// <summary>
        /// Style sent as 0x04 in the low nibble.
        /// </summary>
        private void RadioButton_PWM_Input_Duty_No_DIR_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PPM_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_Need_DIR.Content = "PPM方式，CTL1决定转向";
            RadioButton_PWM_Input_PPM_No_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PPM_No_DIR.Content = "PPM方式，1500us分割正反转";
            RadioButton_PWM_Input_Duty_Need_DIR.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Duty_Need_DIR.Content = "占空比方式，CTL1决定转向";
            RadioButton_PWM_Input_Duty_No_DIR.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_Duty_No_DIR.Content = "占空比方式，50%分割正反转*";
            Button_PWM_Input_Write.IsEnabled = true;
        }

        /// <summary>
        /// Control-mode handlers for PWM_Input only relabel. They leave Button_PWM_Input_Write
        /// alone; an input-style choice is what enables it.
        /// </summary>
        private void RadioButton_PWM_Input_PWM_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PWM.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_PWM.Content = "开环模式*";
            RadioButton_PWM_Input_Velocity.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Velocity.Content = "速度模式";
            RadioButton_PWM_Input_Current.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Current.Content = "电流模式";
        }

        /// <summary>
        /// Mode sent as 0x20 in the high nibble.
        /// </summary>
        private void RadioButton_PWM_Input_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PWM.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PWM.Content = "开环模式";
            RadioButton_PWM_Input_Velocity.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_Velocity.Content = "速度模式*";
            RadioButton_PWM_Input_Current.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Current.Content = "电流模式";
        }

        /// <summary>
        /// Mode sent as 0x30 in the high nibble.
        /// </summary>
        private void RadioButton_PWM_Input_Current_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_PWM_Input_PWM.Foreground = Brushes.Black;
            RadioButton_PWM_Input_PWM.Content = "开环模式";
            RadioButton_PWM_Input_Velocity.Foreground = Brushes.Black;
            RadioButton_PWM_Input_Velocity.Content = "速度模式";
            RadioButton_PWM_Input_Current.Foreground = Brushes.Yellow;
            RadioButton_PWM_Input_Current.Content = "电流模式*";
        }

        /// <summary>
        /// Dbus_Input frame-length pair. None of the Dbus_Input handlers changes any button's
        /// IsEnabled; they only move the yellow marking.
        /// </summary>
        private void RadioButton_Dbus_Input_25byte_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_25byte.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_25byte.Content = "25字节*";
            RadioButton_Dbus_Input_18byte.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_18byte.Content = "18字节";
        }

        /// <summary>
        /// 18 bytes is sent as bit 0 set in byte 9.
        /// </summary>
        private void RadioButton_Dbus_Input_18byte_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_25byte.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_25byte.Content = "25字节";
            RadioButton_Dbus_Input_18byte.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_18byte.Content = "18字节*";
        }

        /// <summary>
        /// Side-and-axis group of four: the checked option is marked and the other three are reset.
        /// It is sent in bits 3 and 4 of byte 9.
        /// </summary>
        private void RadioButton_Dbus_Input_Left_Up_Down_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_Left_Up_Down.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Left_Up_Down.Content = "左边↑↓*";
            RadioButton_Dbus_Input_Left_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Left_Right.Content = "左边←→";
            RadioButton_Dbus_Input_Right_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Up_Down.Content = "右边↑↓";
            RadioButton_Dbus_Input_Right_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Left_Right.Content = "右边←→";
        }

        /// <summary>
        /// Sent as 0x10 in bits 3 and 4.
        /// </summary>
        private void RadioButton_Dbus_Input_Right_Up_Down_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_Left_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Up_Down.Content = "左边↑↓";
            RadioButton_Dbus_Input_Left_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Left_Right.Content = "左边←→";
            RadioButton_Dbus_Input_Right_Up_Down.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Right_Up_Down.Content = "右边↑↓*";
            RadioButton_Dbus_Input_Right_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Left_Right.Content = "右边←→";
        }

        /// <summary>
        /// Sent as 0x08 in bits 3 and 4.
        /// </summary>
        private void RadioButton_Dbus_Input_Left_Left_Right_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_Left_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Up_Down.Content = "左边↑↓";
            RadioButton_Dbus_Input_Left_Left_Right.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Left_Left_Right.Content = "左边←→*";
            RadioButton_Dbus_Input_Right_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Up_Down.Content = "右边↑↓";
            RadioButton_Dbus_Input_Right_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Left_Right.Content = "右边←→";
        }

        /// <summary>
        /// Sent as 0x18 in bits 3 and 4.
        /// </summary>
        private void RadioButton_Dbus_Input_Right_Left_Right_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_Left_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Up_Down.Content = "左边↑↓";
            RadioButton_Dbus_Input_Left_Left_Right.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Left_Left_Right.Content = "左边←→";
            RadioButton_Dbus_Input_Right_Up_Down.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Right_Up_Down.Content = "右边↑↓";
            RadioButton_Dbus_Input_Right_Left_Right.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Right_Left_Right.Content = "右边←→*";
        }

        /// <summary>
        /// Control-mode group of three for Dbus_Input, which the write handler puts into bits 1 and
        /// 2 of byte 9.
        /// </summary>
        private void RadioButton_Dbus_Input_PWM_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_PWM.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_PWM.Content = "开环模式*";
            RadioButton_Dbus_Input_Velocity.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Velocity.Content = "速度模式";
            RadioButton_Dbus_Input_Current.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Current.Content = "电流模式";
        }

        /// <summary>
        /// Sent as 0x02 in bits 1 and 2.
        /// </summary>
        private void RadioButton_Dbus_Input_Velocity_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_PWM.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_PWM.Content = "开环模式";
            RadioButton_Dbus_Input_Velocity.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Velocity.Content = "速度模式*";
            RadioButton_Dbus_Input_Current.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Current.Content = "电流模式";
        }

        /// <summary>
        /// Sent as 0x04 in bits 1 and 2.
        /// </summary>
        private void RadioButton_Dbus_Input_Current_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton_Dbus_Input_PWM.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_PWM.Content = "开环模式";
            RadioButton_Dbus_Input_Velocity.Foreground = Brushes.Black;
            RadioButton_Dbus_Input_Velocity.Content = "速度模式";
            RadioButton_Dbus_Input_Current.Foreground = Brushes.Yellow;
            RadioButton_Dbus_Input_Current.Content = "电流模式*";
        }

        /// <summary>
        /// F12 shows all four parameter groups at once, whatever mode is selected. They stay
        /// visible until a mode Checked handler hides them again.
        /// </summary>
        private void CtlPortSetWindow_keyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F12)
            {
                GroupBox_CLK_DIR.Visibility = System.Windows.Visibility.Visible;
                GroupBox_Master_Encoder.Visibility = System.Windows.Visibility.Visible;
                GroupBox_Dbus_Input.Visibility = System.Windows.Visibility.Visible;
                GroupBox_PWM_Input.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Scaling boxes accept a float. After the first event, the box turns red on every change
        /// and stays red until a decoded reply sets it back to black. Text that Single.Parse
        /// rejects loses its last character, with a warning. Empty text, a lone dot and a lone
        /// minus sign are let through as input still being typed.
        /// </summary>
        private void TextBox_CLK_DIR_Scaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            float Scaling_int = 0;
            if (CLK_DIR_Scaling_first_in_flag == 0)
                CLK_DIR_Scaling_first_in_flag = 1;
            else
            {
                try
                {
                    // Red is set before the parse, so a box whose text is rejected and trimmed
                    // also ends up red.
                    TextBox_CLK_DIR_Scaling.Foreground = Brushes.Red;
                    Scaling_int = Single.Parse(TextBox_CLK_DIR_Scaling.Text);
                }
                catch
                {
                    if (TextBox_CLK_DIR_Scaling.Text != "" && TextBox_CLK_DIR_Scaling.Text != "." && TextBox_CLK_DIR_Scaling.Text != "-")
                    {
                        // Setting Text runs this handler again, which checks the shortened text.
                        // Example: typing x after 1.5 gives 1.5x, which becomes 1.5. A bad
                        // character in the middle is still removed from the end: 1x5 becomes 1x
                        // and then 1, with one warning for each of the two removals.
                        TextBox_CLK_DIR_Scaling.Text = TextBox_CLK_DIR_Scaling.Text.Remove(TextBox_CLK_DIR_Scaling.Text.Length - 1);
                        // Places the caret at the end after the text has been replaced.
                        TextBox_CLK_DIR_Scaling.Select(TextBox_CLK_DIR_Scaling.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// PWM limit boxes accept an integer from 0 to 100. Example: 150 is rewritten as 100 and -3
        /// as 0; the rewrite runs the handler again, which then finds the value in range. Text that
        /// Int32.Parse rejects, including a number too large for Int32, loses its last character,
        /// so a lone minus sign becomes empty text.
        /// </summary>
        private void TextBox_CLK_DIR_PWM_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (CLK_DIR_PWM_Limit_first_in_flag == 0)
                CLK_DIR_PWM_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_CLK_DIR_PWM_Limit.Foreground = Brushes.Red;
                    Scaling_int = Int32.Parse(TextBox_CLK_DIR_PWM_Limit.Text);
                    // !(x < 100) means x >= 100, so 100 itself is also rewritten. Setting the same
                    // text again raises no further event.
                    if (!(Scaling_int < 100))
                    {
                        Scaling_int = 100;
                        TextBox_CLK_DIR_PWM_Limit.Text = "100";
                    }
                    // !(x > 0) catches zero and negatives. Rewriting 0 as "0" changes nothing and
                    // raises no event.
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_CLK_DIR_PWM_Limit.Text = "0";
                    }
                }
                catch
                {
                    // Empty text is left alone, so the box can be cleared without a warning.
                    // Example: 12a becomes 12.
                    if (TextBox_CLK_DIR_PWM_Limit.Text != "")
                    {
                        TextBox_CLK_DIR_PWM_Limit.Text = TextBox_CLK_DIR_PWM_Limit.Text.Remove(TextBox_CLK_DIR_PWM_Limit.Text.Length - 1);
                        TextBox_CLK_DIR_PWM_Limit.Select(TextBox_CLK_DIR_PWM_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }


        /// <summary>
        /// Current limit boxes use the same scheme with a range of 0 to 1600. The value is later
        /// sent as the 16-bit field in bytes 7 and 8. Example: 2000 becomes 1600.
        /// </summary>
        private void TextBox_CLK_DIR_Current_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (CLK_DIR_Current_Limit_first_in_flag == 0)
                CLK_DIR_Current_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_CLK_DIR_Current_Limit.Foreground = Brushes.Red;
                    Scaling_int = Int32.Parse(TextBox_CLK_DIR_Current_Limit.Text);
                    if (!(Scaling_int < 1600))
                    {
                        Scaling_int = 1600;
                        TextBox_CLK_DIR_Current_Limit.Text = "1600";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_CLK_DIR_Current_Limit.Text = "0";
                    }
                }
                catch
                {
                    // An oversized entry such as 9999999999 overflows Int32.Parse and loses a
                    // digit, becoming 999999999, which the re-run handler then clamps to 1600.
                    if (TextBox_CLK_DIR_Current_Limit.Text != "")
                    {
                        TextBox_CLK_DIR_Current_Limit.Text = TextBox_CLK_DIR_Current_Limit.Text.Remove(TextBox_CLK_DIR_Current_Limit.Text.Length - 1);
                        TextBox_CLK_DIR_Current_Limit.Select(TextBox_CLK_DIR_Current_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Master_Encoder Scaling box: same float check as TextBox_CLK_DIR_Scaling_TextChanged,
        /// with its own first-event flag.
        /// </summary>
        private void TextBox_Master_Encoder_Scaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            float Scaling_int = 0;
            if (Master_Encoder_Scaling_first_in_flag == 0)
                Master_Encoder_Scaling_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Master_Encoder_Scaling.Foreground = Brushes.Red;
                    Scaling_int = Single.Parse(TextBox_Master_Encoder_Scaling.Text);
                }
                catch
                {
                    // The three exempt strings cannot be parsed but can start a valid number, so
                    // they are kept while typing continues.
                    if (TextBox_Master_Encoder_Scaling.Text != "" && TextBox_Master_Encoder_Scaling.Text != "." && TextBox_Master_Encoder_Scaling.Text != "-")
                    {
                        TextBox_Master_Encoder_Scaling.Text = TextBox_Master_Encoder_Scaling.Text.Remove(TextBox_Master_Encoder_Scaling.Text.Length - 1);
                        TextBox_Master_Encoder_Scaling.Select(TextBox_Master_Encoder_Scaling.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Master_Encoder PWM limit box: integer from 0 to 100, handled exactly as the CLK_DIR PWM
        /// limit box.
        /// </summary>
        private void TextBox_Master_Encoder_PWM_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (Master_Encoder_PWM_Limit_first_in_flag == 0)
                Master_Encoder_PWM_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Master_Encoder_PWM_Limit.Foreground = Brushes.Red;
                    // Any clamp rewrite below runs this handler again, and that pass sees an
                    // in-range value.
                    Scaling_int = Int32.Parse(TextBox_Master_Encoder_PWM_Limit.Text);
                    if (!(Scaling_int < 100))
                    {
                        Scaling_int = 100;
                        TextBox_Master_Encoder_PWM_Limit.Text = "100";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_Master_Encoder_PWM_Limit.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_Master_Encoder_PWM_Limit.Text != "")
                    {
                        TextBox_Master_Encoder_PWM_Limit.Text = TextBox_Master_Encoder_PWM_Limit.Text.Remove(TextBox_Master_Encoder_PWM_Limit.Text.Length - 1);
                        TextBox_Master_Encoder_PWM_Limit.Select(TextBox_Master_Encoder_PWM_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Master_Encoder current limit box: integer from 0 to 1600, handled exactly as the CLK_DIR
        /// current limit box.
        /// </summary>
        private void TextBox_Master_Encoder_Current_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (Master_Encoder_Current_Limit_first_in_flag == 0)
                Master_Encoder_Current_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Master_Encoder_Current_Limit.Foreground = Brushes.Red;
                    // Example: 1700 is rewritten as 1600, and 0 or a negative value as 0.
                    Scaling_int = Int32.Parse(TextBox_Master_Encoder_Current_Limit.Text);
                    if (!(Scaling_int < 1600))
                    {
                        Scaling_int = 1600;
                        TextBox_Master_Encoder_Current_Limit.Text = "1600";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_Master_Encoder_Current_Limit.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_Master_Encoder_Current_Limit.Text != "")
                    {
                        TextBox_Master_Encoder_Current_Limit.Text = TextBox_Master_Encoder_Current_Limit.Text.Remove(TextBox_Master_Encoder_Current_Limit.Text.Length - 1);
                        TextBox_Master_Encoder_Current_Limit.Select(TextBox_Master_Encoder_Current_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// PWM_Input Scaling box: same float check as the other Scaling boxes, with its own
        /// first-event flag.
        /// </summary>
        private void TextBox_PWM_Input_Scaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            float Scaling_int = 0;
            if (PWM_Input_Scaling_first_in_flag == 0)
                PWM_Input_Scaling_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_PWM_Input_Scaling.Foreground = Brushes.Red;
                    Scaling_int = Single.Parse(TextBox_PWM_Input_Scaling.Text);
                }
                catch
                {
                    // Empty text, a lone dot and a lone minus sign are kept, even though they do
                    // not parse.
                    if (TextBox_PWM_Input_Scaling.Text != "" && TextBox_PWM_Input_Scaling.Text != "." && TextBox_PWM_Input_Scaling.Text != "-")
                    {
                        TextBox_PWM_Input_Scaling.Text = TextBox_PWM_Input_Scaling.Text.Remove(TextBox_PWM_Input_Scaling.Text.Length - 1);
                        TextBox_PWM_Input_Scaling.Select(TextBox_PWM_Input_Scaling.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// PWM_Input PWM limit box: integer from 0 to 100; its value is sent as one byte in byte 6.
        /// </summary>
        private void TextBox_PWM_Input_PWM_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (PWM_Input_PWM_Limit_first_in_flag == 0)
                PWM_Input_PWM_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_PWM_Input_PWM_Limit.Foreground = Brushes.Red;
                    // Example: 250 becomes 100, which Button_PWM_Input_Write_Click sends as 0x64.
                    Scaling_int = Int32.Parse(TextBox_PWM_Input_PWM_Limit.Text);
                    if (!(Scaling_int < 100))
                    {
                        Scaling_int = 100;
                        TextBox_PWM_Input_PWM_Limit.Text = "100";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_PWM_Input_PWM_Limit.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_PWM_Input_PWM_Limit.Text != "")
                    {
                        TextBox_PWM_Input_PWM_Limit.Text = TextBox_PWM_Input_PWM_Limit.Text.Remove(TextBox_PWM_Input_PWM_Limit.Text.Length - 1);
                        TextBox_PWM_Input_PWM_Limit.Select(TextBox_PWM_Input_PWM_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// PWM_Input current limit box: integer from 0 to 1600, sent as bytes 7 and 8.
        /// </summary>
        private void TextBox_PWM_Input_Current_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (PWM_Input_Current_Limit_first_in_flag == 0)
                PWM_Input_Current_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_PWM_Input_Current_Limit.Foreground = Brushes.Red;
                    Scaling_int = Int32.Parse(TextBox_PWM_Input_Current_Limit.Text);
                    // Example: 1600 stays as it is, because the text is unchanged, and goes out as
                    // bytes 06 40.
                    if (!(Scaling_int < 1600))
                    {
                        Scaling_int = 1600;
                        TextBox_PWM_Input_Current_Limit.Text = "1600";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_PWM_Input_Current_Limit.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_PWM_Input_Current_Limit.Text != "")
                    {
                        TextBox_PWM_Input_Current_Limit.Text = TextBox_PWM_Input_Current_Limit.Text.Remove(TextBox_PWM_Input_Current_Limit.Text.Length - 1);
                        TextBox_PWM_Input_Current_Limit.Select(TextBox_PWM_Input_Current_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Dbus_Input Scaling box: same float check as the other Scaling boxes, with its own
        /// first-event flag.
        /// </summary>
        private void TextBox_Dbus_Input_Scaling_TextChanged(object sender, TextChangedEventArgs e)
        {
            float Scaling_int = 0;
            if (Dbus_Input_Scaling_first_in_flag == 0)
                Dbus_Input_Scaling_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Dbus_Input_Scaling.Foreground = Brushes.Red;
                    Scaling_int = Single.Parse(TextBox_Dbus_Input_Scaling.Text);
                }
                catch
                {
                    // Only input that is neither empty nor one of the two one-character prefixes
                    // is trimmed and warned about.
                    if (TextBox_Dbus_Input_Scaling.Text != "" && TextBox_Dbus_Input_Scaling.Text != "." && TextBox_Dbus_Input_Scaling.Text != "-")
                    {
                        TextBox_Dbus_Input_Scaling.Text = TextBox_Dbus_Input_Scaling.Text.Remove(TextBox_Dbus_Input_Scaling.Text.Length - 1);
                        TextBox_Dbus_Input_Scaling.Select(TextBox_Dbus_Input_Scaling.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Dbus_Input PWM limit box: integer from 0 to 100, sent as byte 6 of the 0x6f frame.
        /// </summary>
        private void TextBox_Dbus_Input_PWM_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (Dbus_Input_PWM_Limit_first_in_flag == 0)
                Dbus_Input_PWM_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Dbus_Input_PWM_Limit.Foreground = Brushes.Red;
                    Scaling_int = Int32.Parse(TextBox_Dbus_Input_PWM_Limit.Text);
                    if (!(Scaling_int < 100))
                    {
                        Scaling_int = 100;
                        TextBox_Dbus_Input_PWM_Limit.Text = "100";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_Dbus_Input_PWM_Limit.Text = "0";
                    }
                }
                catch
                {
                    // A lone minus sign fails Int32.Parse and is removed; the resulting empty text
                    // raises no warning on the re-run.
                    if (TextBox_Dbus_Input_PWM_Limit.Text != "")
                    {
                        TextBox_Dbus_Input_PWM_Limit.Text = TextBox_Dbus_Input_PWM_Limit.Text.Remove(TextBox_Dbus_Input_PWM_Limit.Text.Length - 1);
                        TextBox_Dbus_Input_PWM_Limit.Select(TextBox_Dbus_Input_PWM_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

        /// <summary>
        /// Dbus_Input current limit box: integer from 0 to 1600, sent as bytes 7 and 8 of the 0x6f
        /// frame.
        /// </summary>
        private void TextBox_Dbus_Input_Current_Limit_TextChanged(object sender, TextChangedEventArgs e)
        {
            int Scaling_int = 0;
            if (Dbus_Input_Current_Limit_first_in_flag == 0)
                Dbus_Input_Current_Limit_first_in_flag = 1;
            else
            {
                try
                {
                    TextBox_Dbus_Input_Current_Limit.Foreground = Brushes.Red;
                    Scaling_int = Int32.Parse(TextBox_Dbus_Input_Current_Limit.Text);
                    // Example: 2048 becomes 1600, and a later decoded reply can replace it with
                    // whatever value the device returns.
                    if (!(Scaling_int < 1600))
                    {
                        Scaling_int = 1600;
                        TextBox_Dbus_Input_Current_Limit.Text = "1600";
                    }
                    if (!(Scaling_int > 0))
                    {
                        Scaling_int = 0;
                        TextBox_Dbus_Input_Current_Limit.Text = "0";
                    }
                }
                catch
                {
                    if (TextBox_Dbus_Input_Current_Limit.Text != "")
                    {
                        TextBox_Dbus_Input_Current_Limit.Text = TextBox_Dbus_Input_Current_Limit.Text.Remove(TextBox_Dbus_Input_Current_Limit.Text.Length - 1);
                        TextBox_Dbus_Input_Current_Limit.Select(TextBox_Dbus_Input_Current_Limit.Text.Length, 0);
                        System.Windows.MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                    }
                }
            }
        }

    }


}
