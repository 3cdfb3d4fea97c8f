/*
 * Shows a window for reading and writing a motor driver's seven loop gains and two timing settings
 * over a serial port that the caller passes in. Every exchange is a ten-byte frame: 0x55 first, a
 * command byte second, then payload and padding. Gains travel as the raw bits of a 32-bit float,
 * high byte first, and replies come back in that layout. The read buttons attach
 * comm_DataReceived, which queues process_comm_receive on the UI dispatcher to decode replies into
 * the text boxes and combo boxes; the debug buttons detach it before handing the port to another
 * window. Edited fields turn red and fields filled from a reply turn black, and unloading the
 * window sends a final frame and ends the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Timer = System.Timers.Timer;
namespace CalvoVel
{
    /// <summary>
    /// Interaction logic for PIDWindow.xaml
    /// </summary>
    public partial class PIDWindow : Window
    {
        /// <summary>
        /// Comes from the constructor and is passed on unchanged to each debug window. Nothing in
        /// this class opens, closes or disposes it, and every read and write here goes through this
        /// one instance.
        /// </summary>
        SerialPort com1;

        //通信相关
        private byte[] buf_tx = new byte[10]; //长度为10，用来存储待发送的字节
        /// <summary>
        /// Only the first ten bytes are ever used. Each Read places exactly one frame at offset 0
        /// and overwrites the previous one. buf_tx above is a single shared send buffer: every
        /// sender in this class sets all ten of its bytes before writing, so leftovers from an
        /// earlier frame never go out.
        /// </summary>
        private byte[] buf_rx = new byte[100]; //接收缓存区

        //各环参数格式转换相关
        float Current_P_Gain_Float = 0;
        /// <summary>
        /// Each gain is held twice. The float is the value shown in its text box. The Int32 below
        /// holds the same 32 bits, and that is what travels in bytes 2 to 5 of a frame.
        /// </summary>
        float Current_I_Gain_Float = 0;
        float Speed_P_Gain_Float = 0;
        float Speed_I_Gain_Float = 0;
        float Location_P_Gain_Float = 0;
        float Location_I_Gain_Float = 0;
        float Location_D_Gain_Float = 0;
        /// <summary>
        /// These are filled either from a received frame, bytes 2 to 5 joined high byte first, or
        /// by reinterpreting the float's bytes before a write. They are only ever split into bytes
        /// or built from them, never scaled.
        /// </summary>
        Int32 Current_P_Gain_Int = 0;
        Int32 Current_I_Gain_Int = 0;
        Int32 Speed_P_Gain_Int = 0;
        Int32 Speed_I_Gain_Int = 0;
        Int32 Location_P_Gain_Int = 0;
        Int32 Location_I_Gain_Int = 0;
        Int32 Location_D_Gain_Int = 0;

        /// <summary>
        /// Labels "1ms" to "50ms" in order, so an item's index plus one is its byte code on the
        /// wire. For example, "12ms" sits at index 11 and travels as 0x0C.
        /// </summary>
        List<string> VelocityTimeItem = new List<string>();
        /// <summary>
        /// Labels "x1" to "x100" with the same rule: "x85" sits at index 84 and travels as 0x55.
        /// </summary>
        List<string> WindowsTimeItem = new List<string>();

        /// <summary>
        /// Hold bytes 2 and 3 of the last 0x72 reply. Only process_comm_receive sets them, and it
        /// uses them only to choose the combo box selections.
        /// </summary>
        Int32 Velocity_Time_Int = 0;
        Int32 Windows_Time_Int = 0;

        //delay_ms相关
        volatile int delay_flag = 0; //延时标志

        /// <summary>
        /// Receives BytesToRead and is reset to zero within the same call, so it carries nothing
        /// from one call of process_comm_receive to the next.
        /// </summary>
        int rx_cnt = 0;
        /// <summary>
        /// Kept only to hand on to the PWM mode windows that the debug buttons create.
        /// </summary>
        string this_driver_version;

        /// <summary>
        /// Does not attach a DataReceived handler, so no reply is decoded until one of the read
        /// buttons is clicked. The driver name only decides whether the debug buttons and the
        /// manual feedback group are shown.
        /// </summary>
        public PIDWindow(SerialPort comx, string driver_version)
        {
            // Must run before anything else here, because it creates the named controls that the
            // following lines use.
            InitializeComponent();
            com1 = comx;
            this_driver_version = driver_version;

            // For these three names the debug entries are set to Hidden, which in WPF keeps their
            // layout space. Any other name, including null, leaves them visible.
            if ((driver_version == "RMBL-501") || (driver_version == "RMBL-502") || (driver_version == "RMBL-503"))
            {
                // Hiding the buttons also blocks their click handlers, so these driver names can
                // never reach Open_Loop_Debug_Window or the MT1MT2CHACHB window.
                Button_MT1MT2CHACHB_Debug.Visibility = Visibility.Hidden;
                GroupBox_FeedBack_Debug_Manual.Visibility = Visibility.Hidden;
                Button_Velocity_PID_Debug.Visibility = Visibility.Hidden;
                Button_Position_PID_Debug.Visibility = Visibility.Hidden;
            }

            // The order matters. The receive switch selects item n-1 for code n, and the write
            // switch maps each label back to its index plus one, so inserting or reordering items
            // would shift every code.
            VelocityTimeItem.Add("1ms");
            VelocityTimeItem.Add("2ms");
            VelocityTimeItem.Add("3ms");
            VelocityTimeItem.Add("4ms");
            VelocityTimeItem.Add("5ms");
            VelocityTimeItem.Add("6ms");
            VelocityTimeItem.Add("7ms");
            VelocityTimeItem.Add("8ms");
            VelocityTimeItem.Add("9ms");
            VelocityTimeItem.Add("10ms");
            VelocityTimeItem.Add("11ms");
            VelocityTimeItem.Add("12ms");
            VelocityTimeItem.Add("13ms");
            VelocityTimeItem.Add("14ms");
            VelocityTimeItem.Add("15ms");
            VelocityTimeItem.Add("16ms");
            VelocityTimeItem.Add("17ms");
            VelocityTimeItem.Add("18ms");
            VelocityTimeItem.Add("19ms");
            VelocityTimeItem.Add("20ms");
            VelocityTimeItem.Add("21ms");
            VelocityTimeItem.Add("22ms");
            VelocityTimeItem.Add("23ms");
            VelocityTimeItem.Add("24ms");
            VelocityTimeItem.Add("25ms");
            VelocityTimeItem.Add("26ms");
            VelocityTimeItem.Add("27ms");
            VelocityTimeItem.Add("28ms");
            VelocityTimeItem.Add("29ms");
            VelocityTimeItem.Add("30ms");
            VelocityTimeItem.Add("31ms");
            VelocityTimeItem.Add("32ms");
            VelocityTimeItem.Add("33ms");
            VelocityTimeItem.Add("34ms");
            VelocityTimeItem.Add("35ms");
            VelocityTimeItem.Add("36ms");
            VelocityTimeItem.Add("37ms");
            VelocityTimeItem.Add("38ms");
            VelocityTimeItem.Add("39ms");
            VelocityTimeItem.Add("40ms");
            VelocityTimeItem.Add("41ms");
            VelocityTimeItem.Add("42ms");
            VelocityTimeItem.Add("43ms");
            VelocityTimeItem.Add("44ms");
            VelocityTimeItem.Add("45ms");
            VelocityTimeItem.Add("46ms");
            VelocityTimeItem.Add("47ms");
            VelocityTimeItem.Add("48ms");
            VelocityTimeItem.Add("49ms");
            VelocityTimeItem.Add("50ms");
            // ItemsSource refers to the list object itself. A List<T> raises no change
            // notifications, so adding items after this point would not show in the box.
            ComboBox_VelocityTime.ItemsSource = VelocityTimeItem;
            // " " is not in the list, so IndexOf returns -1 and the box starts with nothing
            // selected. Its text then matches no case in Button_WriteTime_Click, which refuses to
            // write until a value is chosen.
            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(" ");

            // Index i holds "x" followed by i+1, the same index-plus-one rule that the 0x72 frame
            // uses for byte 3.
            WindowsTimeItem.Add("x1");
            WindowsTimeItem.Add("x2");
            WindowsTimeItem.Add("x3");
            WindowsTimeItem.Add("x4");
            WindowsTimeItem.Add("x5");
            WindowsTimeItem.Add("x6");
            WindowsTimeItem.Add("x7");
            WindowsTimeItem.Add("x8");
            WindowsTimeItem.Add("x9");
            WindowsTimeItem.Add("x10");
            WindowsTimeItem.Add("x11");
            WindowsTimeItem.Add("x12");
            WindowsTimeItem.Add("x13");
            WindowsTimeItem.Add("x14");
            WindowsTimeItem.Add("x15");
            WindowsTimeItem.Add("x16");
            WindowsTimeItem.Add("x17");
            WindowsTimeItem.Add("x18");
            WindowsTimeItem.Add("x19");
            WindowsTimeItem.Add("x20");
            WindowsTimeItem.Add("x21");
            WindowsTimeItem.Add("x22");
            WindowsTimeItem.Add("x23");
            WindowsTimeItem.Add("x24");
            WindowsTimeItem.Add("x25");
            WindowsTimeItem.Add("x26");
            WindowsTimeItem.Add("x27");
            WindowsTimeItem.Add("x28");
            WindowsTimeItem.Add("x29");
            WindowsTimeItem.Add("x30");
            WindowsTimeItem.Add("x31");
            WindowsTimeItem.Add("x32");
            WindowsTimeItem.Add("x33");
            WindowsTimeItem.Add("x34");
            WindowsTimeItem.Add("x35");
            WindowsTimeItem.Add("x36");
            WindowsTimeItem.Add("x37");
            WindowsTimeItem.Add("x38");
            WindowsTimeItem.Add("x39");
            WindowsTimeItem.Add("x40");
            WindowsTimeItem.Add("x41");
            WindowsTimeItem.Add("x42");
            WindowsTimeItem.Add("x43");
            WindowsTimeItem.Add("x44");
            WindowsTimeItem.Add("x45");
            WindowsTimeItem.Add("x46");
            WindowsTimeItem.Add("x47");
            WindowsTimeItem.Add("x48");
            WindowsTimeItem.Add("x49");
            WindowsTimeItem.Add("x50");
            WindowsTimeItem.Add("x51");
            WindowsTimeItem.Add("x52");
            WindowsTimeItem.Add("x53");
            WindowsTimeItem.Add("x54");
            WindowsTimeItem.Add("x55");
            WindowsTimeItem.Add("x56");
            WindowsTimeItem.Add("x57");
            WindowsTimeItem.Add("x58");
            WindowsTimeItem.Add("x59");
            WindowsTimeItem.Add("x60");
            WindowsTimeItem.Add("x61");
            WindowsTimeItem.Add("x62");
            WindowsTimeItem.Add("x63");
            WindowsTimeItem.Add("x64");
            WindowsTimeItem.Add("x65");
            WindowsTimeItem.Add("x66");
            WindowsTimeItem.Add("x67");
            WindowsTimeItem.Add("x68");
            WindowsTimeItem.Add("x69");
            WindowsTimeItem.Add("x70");
            WindowsTimeItem.Add("x71");
            WindowsTimeItem.Add("x72");
            WindowsTimeItem.Add("x73");
            WindowsTimeItem.Add("x74");
            WindowsTimeItem.Add("x75");
            WindowsTimeItem.Add("x76");
            WindowsTimeItem.Add("x77");
            WindowsTimeItem.Add("x78");
            WindowsTimeItem.Add("x79");
            WindowsTimeItem.Add("x80");
            WindowsTimeItem.Add("x81");
            WindowsTimeItem.Add("x82");
            WindowsTimeItem.Add("x83");
            WindowsTimeItem.Add("x84");
            WindowsTimeItem.Add("x85");
            WindowsTimeItem.Add("x86");
            WindowsTimeItem.Add("x87");
            WindowsTimeItem.Add("x88");
            WindowsTimeItem.Add("x89");
            WindowsTimeItem.Add("x90");
            WindowsTimeItem.Add("x91");
            WindowsTimeItem.Add("x92");
            WindowsTimeItem.Add("x93");
            WindowsTimeItem.Add("x94");
            WindowsTimeItem.Add("x95");
            WindowsTimeItem.Add("x96");
            WindowsTimeItem.Add("x97");
            WindowsTimeItem.Add("x98");
            WindowsTimeItem.Add("x99");
            WindowsTimeItem.Add("x100");
            ComboBox_WindowsTime.ItemsSource = WindowsTimeItem;
            // As with the velocity box, -1 leaves nothing selected until the user picks a value or
            // a 0x72 reply selects one.
            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(" ");

        }

        /// <summary>
        /// Blocks the calling thread for about tim milliseconds by spinning on delay_flag until the
        /// timer callback clears it. The callers are button handlers, so the UI thread is busy for
        /// the whole wait. Dispatcher work, including queued process_comm_receive calls, does not
        /// run during that time, and replies pile up in the port's input buffer until the handler
        /// returns.
        /// </summary>
        void delay_ms(int tim)
        {
            // A new timer is created for each call, so each wait has its own Elapsed subscription,
            // and ticks from one wait cannot clear the flag for another.
            Timer timer = new Timer();
            timer.Interval = tim;  //param为参数 代表毫秒数
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick_For_delay_ms); //这里记得<using System.Timers;>因为有两个Timer这里要特别声明使用的是Timers.Timer
            // The flag is raised before Start. If it were set after, a short interval could fire
            // and clear it first, and the flag would then be set again with no tick left to clear
            // it, so the loop below would spin forever.
            delay_flag = 1;
            timer.Start();
            while (delay_flag == 1) ;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Clearing the volatile flag is what releases the spin in
        /// delay_ms. Stop keeps the timer, whose AutoReset stays at its default of true, from
        /// firing again.
        /// </summary>
        private void Timer_Tick_For_delay_ms(object sender, EventArgs e)
        {
            delay_flag = 0;
            ((Timer)sender).Stop();
        }
        /// <summary>
        /// Sends the frame 55 55 followed by eight 0xFF bytes, the same frame the debug buttons
        /// send before they switch windows, and then ends the process. Closing this window
        /// therefore ends the application, including any other open windows.
        /// </summary>
        private void PIDWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            //发送禁止反馈信号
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
            // The frame must be written before the line below, because Environment.Exit ends the
            // process without returning.
            com1.Write(buf_tx, 0, 10);
            Environment.Exit(Environment.ExitCode); //完全结束掉进程
        }

        /// <summary>
        /// A parameterless delegate type, used only to queue process_comm_receive on the
        /// dispatcher.
        /// </summary>
        public delegate void delegate1(); //用来定义异步线程接收数据

        /// <summary>
        /// SerialPort raises this event on a worker thread, so it reads nothing itself and only
        /// queues the decoding on the UI thread, where the controls can be touched. Several events
        /// can queue several calls for the same bytes. A call that finds fewer than ten bytes
        /// waiting simply does nothing.
        /// </summary>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // BeginInvoke returns at once, so the serial event thread is not held while the UI
            // thread is busy, for example during delay_ms.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }
        /// <summary>
        /// Runs on the UI thread. When at least ten bytes are waiting, it takes one frame and
        /// chooses a branch by byte 1, requiring specific trailing bytes to be zero. Commands 0x60
        /// to 0x66 carry one gain in bytes 2 to 5, and 0x72 carries the two timing codes in bytes 2
        /// and 3. A frame that matches no pattern shows a message, and its ten bytes are discarded
        /// either way.
        /// </summary>
        public void process_comm_receive()
        {
            int n = com1.BytesToRead; //先记录下来，避免某种原因，人为的更改了BytesToRead的数值
            // BytesToRead already counts every byte waiting in the port, earlier ones included, so
            // a frame is read only once 10 bytes are waiting and Read then fills all 10.
            rx_cnt = n;

            if (rx_cnt >= 10)
            {
                // The field is reset here and read nowhere else, so the next call starts again
                // from BytesToRead.
                rx_cnt = 0;
                // Any exception while reading, for example from a port that is no longer open,
                // shows a message and ends this call. The earlier contents of buf_rx are not
                // decoded again.
                try
                {
                    com1.Read(buf_rx, 0, 10);
                    // A further frame that is already waiting gets its own pass.
                    if (com1.BytesToRead >= 10) Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                }
                catch
                {
                    // 暂时无法处理
                    MessageBox.Show("致命错误，软件崩溃T.T", "提示");
                    return;
                }
                // Gain replies use command bytes 0x60 to 0x66, the same codes that
                // Button_Read_PID_Click requests and Button_Write_PID_Click writes. Bytes 6 to 9
                // must be zero; otherwise the frame falls through to the error branch at the end.
                if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x60) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//电流环P
                {
                    // Joins bytes 2 to 5 high byte first. For example, 3F 80 00 00 gives
                    // 0x3F800000. A top byte of 0x80 or more shifted by 24 sets the sign bit and
                    // makes a negative Int32, which only matters as a bit pattern here.
                    Current_P_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    // GetBytes yields the machine's native byte order and ToSingle reads it back
                    // in that same order, so the float has exactly the 32 bits assembled above:
                    // 0x3F800000 becomes 1.0, and 0x3F000000 becomes 0.5.
                    byte[] Current_P_Gain = BitConverter.GetBytes(Current_P_Gain_Int);//转换成4字节数组
                    Current_P_Gain_Float = BitConverter.ToSingle(Current_P_Gain, 0);//转换回来就是原本的float了
                    // ToString uses the current culture, as do the float.Parse calls in the
                    // TextChanged handler and in Button_Write_PID_Click, so the text shown here
                    // parses back to the same value on the same machine.
                    TextBox_Current_P.Text = Current_P_Gain_Float.ToString();
                    // Must come after the Text assignment. Setting Text fires TextChanged, which
                    // paints the box red, and this line restores black to mark the value as just
                    // read from the driver.
                    TextBox_Current_P.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x61) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//电流环I
                {
                    // Same decoding as the current-loop P branch, for command 0x61. It writes only
                    // its own fields and text box, so replies can arrive in any order.
                    Current_I_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Current_I_Gain = BitConverter.GetBytes(Current_I_Gain_Int);//转换成4字节数组
                    Current_I_Gain_Float = BitConverter.ToSingle(Current_I_Gain, 0);//转换回来就是原本的float了
                    TextBox_Current_I.Text = Current_I_Gain_Float.ToString();
                    TextBox_Current_I.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x62) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//速度环P
                {
                    // Same decoding for command 0x62. The text box update again fires TextChanged
                    // before black is restored below.
                    Speed_P_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Speed_P_Gain = BitConverter.GetBytes(Speed_P_Gain_Int);//转换成4字节数组
                    Speed_P_Gain_Float = BitConverter.ToSingle(Speed_P_Gain, 0);//转换回来就是原本的float了
                    TextBox_Speed_P.Text = Speed_P_Gain_Float.ToString();
                    TextBox_Speed_P.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x63) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//速度环I
                {
                    // Same decoding for command 0x63.
                    Speed_I_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Speed_I_Gain = BitConverter.GetBytes(Speed_I_Gain_Int);//转换成4字节数组
                    Speed_I_Gain_Float = BitConverter.ToSingle(Speed_I_Gain, 0);//转换回来就是原本的float了
                    TextBox_Speed_I.Text = Speed_I_Gain_Float.ToString();
                    TextBox_Speed_I.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x64) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//位置环P
                {
                    // Same decoding for command 0x64.
                    Location_P_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Location_P_Gain = BitConverter.GetBytes(Location_P_Gain_Int);//转换成4字节数组
                    Location_P_Gain_Float = BitConverter.ToSingle(Location_P_Gain, 0);//转换回来就是原本的float了
                    TextBox_Location_P.Text = Location_P_Gain_Float.ToString();
                    TextBox_Location_P.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x65) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//位置环I
                {
                    // Same decoding for command 0x65.
                    Location_I_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Location_I_Gain = BitConverter.GetBytes(Location_I_Gain_Int);//转换成4字节数组
                    Location_I_Gain_Float = BitConverter.ToSingle(Location_I_Gain, 0);//转换回来就是原本的float了
                    TextBox_Location_I.Text = Location_I_Gain_Float.ToString();
                    TextBox_Location_I.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x66) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//位置环D
                {
                    // Same decoding for command 0x66, the last of the seven gain codes.
                    Location_D_Gain_Int = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | (buf_rx[5]);//由于是无符号数，也没有溢出的可能，就直接相加就好了
                    byte[] Location_D_Gain = BitConverter.GetBytes(Location_D_Gain_Int);//转换成4字节数组
                    Location_D_Gain_Float = BitConverter.ToSingle(Location_D_Gain, 0);//转换回来就是原本的float了
                    TextBox_Location_D.Text = Location_D_Gain_Float.ToString();
                    TextBox_Location_D.Foreground = Brushes.Black;
                }
                else if ((buf_rx[0] == 0x55) && (buf_rx[1] == 0x72) && (buf_rx[4] == 0x00) && (buf_rx[5] == 0x00) && (buf_rx[6] == 0x00) && (buf_rx[7] == 0x00) && (buf_rx[8] == 0x00) && (buf_rx[9] == 0x00))//双闭环参数
                {
                    // For the timing reply, bytes 4 to 9 must be zero (checked in the condition
                    // above). Bytes 2 and 3 are codes in 1..50 and 1..100 for the two combo boxes.
                    Velocity_Time_Int = buf_rx[2];
                    Windows_Time_Int = buf_rx[3];

                    // Code n selects item n-1, so 0x0C selects "12ms". IndexOf on
                    // VelocityTimeItem[k] just returns k because the labels are unique. A code of
                    // 0 or above 0x32 shows a warning and leaves the current selection as it was.
                    switch (Velocity_Time_Int)
                    {
                        case 0x01:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[0]);
                            break;
                        case 0x02:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[1]);
                            break;
                        case 0x03:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[2]);
                            break;
                        case 0x04:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[3]);
                            break;
                        case 0x05:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[4]);
                            break;
                        case 0x06:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[5]);
                            break;
                        case 0x07:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[6]);
                            break;
                        case 0x08:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[7]);
                            break;
                        case 0x09:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[8]);
                            break;
                        case 0x0a:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[9]);
                            break;
                        case 0x0b:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[10]);
                            break;
                        case 0x0c:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[11]);
                            break;
                        case 0x0d:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[12]);
                            break;
                        case 0x0e:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[13]);
                            break;
                        case 0x0f:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[14]);
                            break;
                        case 0x10:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[15]);
                            break;
                        case 0x11:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[16]);
                            break;
                        case 0x12:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[17]);
                            break;
                        case 0x13:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[18]);
                            break;
                        case 0x14:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[19]);
                            break;
                        case 0x15:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[20]);
                            break;
                        case 0x16:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[21]);
                            break;
                        case 0x17:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[22]);
                            break;
                        case 0x18:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[23]);
                            break;
                        case 0x19:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[24]);
                            break;
                        case 0x1a:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[25]);
                            break;
                        case 0x1b:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[26]);
                            break;
                        case 0x1c:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[27]);
                            break;
                        case 0x1d:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[28]);
                            break;
                        case 0x1e:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[29]);
                            break;
                        case 0x1f:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[30]);
                            break;
                        case 0x20:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[31]);
                            break;
                        case 0x21:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[32]);
                            break;
                        case 0x22:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[33]);
                            break;
                        case 0x23:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[34]);
                            break;
                        case 0x24:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[35]);
                            break;
                        case 0x25:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[36]);
                            break;
                        case 0x26:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[37]);
                            break;
                        case 0x27:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[38]);
                            break;
                        case 0x28:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[39]);
                            break;
                        case 0x29:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[40]);
                            break;
                        case 0x2a:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[41]);
                            break;
                        case 0x2b:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[42]);
                            break;
                        case 0x2c:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[43]);
                            break;
                        case 0x2d:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[44]);
                            break;
                        case 0x2e:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[45]);
                            break;
                        case 0x2f:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[46]);
                            break;
                        case 0x30:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[47]);
                            break;
                        case 0x31:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[48]);
                            break;
                        case 0x32:
                            ComboBox_VelocityTime.SelectedIndex = VelocityTimeItem.IndexOf(VelocityTimeItem[49]);
                            break;
                        default:
                            MessageBox.Show("列表中没有合适的数据", "警告");
                            break;
                    }

                    // The same mapping for the 100 window codes: 0x01 selects "x1" and 0x55
                    // selects "x85". This switch runs whatever the first one did, so one frame
                    // with two unknown codes shows two warnings.
                    switch (Windows_Time_Int)
                    {
                        case 0x01:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[0]);
                            break;
                        case 0x02:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[1]);
                            break;
                        case 0x03:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[2]);
                            break;
                        case 0x04:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[3]);
                            break;
                        case 0x05:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[4]);
                            break;
                        case 0x06:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[5]);
                            break;
                        case 0x07:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[6]);
                            break;
                        case 0x08:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[7]);
                            break;
                        case 0x09:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[8]);
                            break;
                        case 0x0a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[9]);
                            break;
                        case 0x0b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[10]);
                            break;
                        case 0x0c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[11]);
                            break;
                        case 0x0d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[12]);
                            break;
                        case 0x0e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[13]);
                            break;
                        case 0x0f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[14]);
                            break;
                        case 0x10:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[15]);
                            break;
                        case 0x11:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[16]);
                            break;
                        case 0x12:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[17]);
                            break;
                        case 0x13:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[18]);
                            break;
                        case 0x14:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[19]);
                            break;
                        case 0x15:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[20]);
                            break;
                        case 0x16:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[21]);
                            break;
                        case 0x17:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[22]);
                            break;
                        case 0x18:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[23]);
                            break;
                        case 0x19:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[24]);
                            break;
                        case 0x1a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[25]);
                            break;
                        case 0x1b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[26]);
                            break;
                        case 0x1c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[27]);
                            break;
                        case 0x1d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[28]);
                            break;
                        case 0x1e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[29]);
                            break;
                        case 0x1f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[30]);
                            break;
                        case 0x20:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[31]);
                            break;
                        case 0x21:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[32]);
                            break;
                        case 0x22:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[33]);
                            break;
                        case 0x23:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[34]);
                            break;
                        case 0x24:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[35]);
                            break;
                        case 0x25:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[36]);
                            break;
                        case 0x26:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[37]);
                            break;
                        case 0x27:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[38]);
                            break;
                        case 0x28:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[39]);
                            break;
                        case 0x29:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[40]);
                            break;
                        case 0x2a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[41]);
                            break;
                        case 0x2b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[42]);
                            break;
                        case 0x2c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[43]);
                            break;
                        case 0x2d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[44]);
                            break;
                        case 0x2e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[45]);
                            break;
                        case 0x2f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[46]);
                            break;
                        case 0x30:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[47]);
                            break;
                        case 0x31:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[48]);
                            break;
                        case 0x32:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[49]);
                            break;
                        case 0x33:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[50]);
                            break;
                        case 0x34:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[51]);
                            break;
                        case 0x35:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[52]);
                            break;
                        case 0x36:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[53]);
                            break;
                        case 0x37:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[54]);
                            break;
                        case 0x38:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[55]);
                            break;
                        case 0x39:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[56]);
                            break;
                        case 0x3a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[57]);
                            break;
                        case 0x3b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[58]);
                            break;
                        case 0x3c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[59]);
                            break;
                        case 0x3d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[60]);
                            break;
                        case 0x3e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[61]);
                            break;
                        case 0x3f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[62]);
                            break;
                        case 0x40:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[63]);
                            break;
                        case 0x41:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[64]);
                            break;
                        case 0x42:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[65]);
                            break;
                        case 0x43:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[66]);
                            break;
                        case 0x44:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[67]);
                            break;
                        case 0x45:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[68]);
                            break;
                        case 0x46:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[69]);
                            break;
                        case 0x47:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[70]);
                            break;
                        case 0x48:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[71]);
                            break;
                        case 0x49:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[72]);
                            break;
                        case 0x4a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[73]);
                            break;
                        case 0x4b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[74]);
                            break;
                        case 0x4c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[75]);
                            break;
                        case 0x4d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[76]);
                            break;
                        case 0x4e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[77]);
                            break;
                        case 0x4f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[78]);
                            break;
                        case 0x50:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[79]);
                            break;
                        case 0x51:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[80]);
                            break;
                        case 0x52:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[81]);
                            break;
                        case 0x53:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[82]);
                            break;
                        case 0x54:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[83]);
                            break;
                        case 0x55:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[84]);
                            break;
                        case 0x56:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[85]);
                            break;
                        case 0x57:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[86]);
                            break;
                        case 0x58:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[87]);
                            break;
                        case 0x59:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[88]);
                            break;
                        case 0x5a:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[89]);
                            break;
                        case 0x5b:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[90]);
                            break;
                        case 0x5c:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[91]);
                            break;
                        case 0x5d:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[92]);
                            break;
                        case 0x5e:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[93]);
                            break;
                        case 0x5f:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[94]);
                            break;
                        case 0x60:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[95]);
                            break;
                        case 0x61:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[96]);
                            break;
                        case 0x62:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[97]);
                            break;
                        case 0x63:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[98]);
                            break;
                        case 0x64:
                            ComboBox_WindowsTime.SelectedIndex = WindowsTimeItem.IndexOf(WindowsTimeItem[99]);
                            break;
                        default:
                            MessageBox.Show("列表中没有合适的数据", "警告");
                            break;
                    }

                    //按下读参数按钮后，修改运行时间后，如果没有写入，选中框会变颜色提醒用户
                    ComboBox_VelocityTime.Foreground = Brushes.Black;
                    // These lines follow the switches because each SelectedIndex change above
                    // fires SelectionChanged, which turns the box red. Black here marks the
                    // selection as just read. The colour is reset even when a code was unknown and
                    // the selection did not change.
                    ComboBox_WindowsTime.Foreground = Brushes.Black;

                }
                else
                {
                    // Reached for any frame whose first two bytes or zero padding match none of
                    // the patterns above. The ten bytes have already been taken from the port and
                    // are discarded.
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }

        }

        /// <summary>
        /// Sends command 0x5D with an all-zero payload. It then arms StartKiller, so the notice
        /// below, whose caption is the one KillMessageBox looks for, closes by itself after three
        /// seconds if it is still open.
        /// </summary>
        private void Button_Opposite_Encoder_Click(object sender, RoutedEventArgs e)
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
            // Armed before MessageBox.Show, because Show blocks this thread until the box closes.
            // The timer fires on a worker thread and posts the close message from there.
            StartKiller(3000);
            MessageBox.Show("已发送编码器方向取反信号，如有蜂鸣器提示，则表示取反成功！", "提示");
        }

        /// <summary>
        /// Same sequence as the encoder button, with command 0x5C and a three-second auto-close on
        /// its notice.
        /// </summary>
        private void Button_Opposite_Motor_Click(object sender, RoutedEventArgs e)
        {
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
            StartKiller(3000);
            MessageBox.Show("已发送电机转动方向取反信号，如有蜂鸣器提示，则表示取反成功！", "提示");
        }

        // 自动关闭messagebox
        // 申明api
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName); //定义api函数
        /// <summary>
        /// PostMessage queues the message and returns without waiting, so the timer thread is not
        /// held up by the message box's thread.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam); //定义api函数

        /// <summary>
        /// The standard Win32 close request. For an OK-only message box it closes the box as if the
        /// user had dismissed it, and the blocked MessageBox.Show call then returns.
        /// </summary>
        public const int WM_CLOSE = 0x0010;
        /// <summary>
        /// Schedules one KillMessageBox call after tim milliseconds and returns at once, unlike
        /// delay_ms, which spins until its timer fires.
        /// </summary>
        private void StartKiller(int tim)
        {
            Timer timer = new Timer();
            timer.Interval = tim;
            timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
            timer.Start();
        }

        // 关闭
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Runs on a thread-pool thread, and Stop after the first tick limits it to one
            // attempt. If the box was already closed by hand, no window is found and nothing is
            // posted.
            KillMessageBox();
            ((Timer)sender).Stop();
        }

        //杀窗口
        void KillMessageBox()
        {
            // 按附属窗口的标题查找窗口
            IntPtr ptrHwnd = FindWindow(null, "提示");
            // FindWindow matches only the caption, so any top-level window with that exact title
            // qualifies, including the other boxes in this class that use the same caption, such
            // as the unmatched-frame message. A zero handle means none was found and nothing is
            // posted.
            if (ptrHwnd != IntPtr.Zero)
            {
                PostMessage(ptrHwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        #region 验证输入
        /// <summary>
        /// Runs on every change to the text, including the assignments in process_comm_receive and
        /// in this handler itself. It first paints the box red. A negative number is replaced by 0.
        /// Text that fails to parse loses its last character and shows a warning. An empty box or a
        /// lone "." is left as it is so typing can continue. Parsing uses the current culture.
        /// </summary>
        private void TextBox_Current_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            float value;
            try
            {
                // Red marks a value edited since it was last read. Only the gain branches in
                // process_comm_receive turn it back to black; writing the value does not.
                TextBox_Current_P.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Current_P.Text);
                // For example, "-2.5" parses to -2.5, and the box becomes "0" with the caret moved
                // to the end. The re-entry caused by that assignment parses 0 and stops.
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Current_P.Text = 0.ToString();
                    TextBox_Current_P.Select(TextBox_Current_P.Text.Length, 0);
                }
            }
            catch
            {
                // An empty box or a lone "." cannot parse yet but is a legal start of a number, so
                // it is left alone without a warning. A lone "-" does not qualify, so a minus sign
                // typed first is removed at once.
                if ((TextBox_Current_P.Text != "") && (TextBox_Current_P.Text != "."))
                {
                    // Drops only the last character. The assignment re-enters this handler before
                    // the warning below is shown, so "12ab" becomes "12a" and then "12", with one
                    // warning per pass; the inner pass's warning appears first.
                    TextBox_Current_P.Text = TextBox_Current_P.Text.Remove(TextBox_Current_P.Text.Length - 1);
                    TextBox_Current_P.Select(TextBox_Current_P.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        private void TextBox_Current_I_TextChanged(object sender, TextChangedEventArgs e)
        {
            float value;
            try
            {
                TextBox_Current_I.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Current_I.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Current_I.Text = 0.ToString();
                    TextBox_Current_I.Select(TextBox_Current_I.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Current_I.Text != "") && (TextBox_Current_I.Text != "."))
                {
                    TextBox_Current_I.Text = TextBox_Current_I.Text.Remove(TextBox_Current_I.Text.Length - 1);
                    TextBox_Current_I.Select(TextBox_Current_I.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        /// <summary>
        /// Same rules as TextBox_Current_P_TextChanged, applied to the speed-loop P gain box.
        /// </summary>
        private void TextBox_Speed_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            float value;
            try
            {
                TextBox_Speed_P.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Speed_P.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Speed_P.Text = 0.ToString();
                    TextBox_Speed_P.Select(TextBox_Speed_P.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Speed_P.Text != "") && (TextBox_Speed_P.Text != "."))
                {
                    TextBox_Speed_P.Text = TextBox_Speed_P.Text.Remove(TextBox_Speed_P.Text.Length - 1);
                    TextBox_Speed_P.Select(TextBox_Speed_P.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        private void TextBox_Speed_I_TextChanged(object sender, TextChangedEventArgs e)
        {
            float value;
            try
            {
                TextBox_Speed_I.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Speed_I.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Speed_I.Text = 0.ToString();
                    TextBox_Speed_I.Select(TextBox_Speed_I.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Speed_I.Text != "") && (TextBox_Speed_I.Text != "."))
                {
                    TextBox_Speed_I.Text = TextBox_Speed_I.Text.Remove(TextBox_Speed_I.Text.Length - 1);
                    TextBox_Speed_I.Select(TextBox_Speed_I.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        /// <summary>
        /// Same rules as TextBox_Current_P_TextChanged, applied to the position-loop P gain box.
        /// </summary>
        private void TextBox_Location_P_TextChanged(object sender, TextChangedEventArgs e)
        {
            float value;
            try
            {
                TextBox_Location_P.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Location_P.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Location_P.Text = 0.ToString();
                    TextBox_Location_P.Select(TextBox_Location_P.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Location_P.Text != "") && (TextBox_Location_P.Text != "."))
                {
                    TextBox_Location_P.Text = TextBox_Location_P.Text.Remove(TextBox_Location_P.Text.Length - 1);
                    TextBox_Location_P.Select(TextBox_Location_P.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        private void TextBox_Location_I_TextChanged(object sender, TextChangedEventArgs e)
        {

            float value;
            try
            {
                TextBox_Location_I.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Location_I.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Location_I.Text = 0.ToString();
                    TextBox_Location_I.Select(TextBox_Location_I.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Location_I.Text != "") && (TextBox_Location_I.Text != "."))
                {
                    TextBox_Location_I.Text = TextBox_Location_I.Text.Remove(TextBox_Location_I.Text.Length - 1);
                    TextBox_Location_I.Select(TextBox_Location_I.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }

        /// <summary>
        /// Same rules as TextBox_Current_P_TextChanged, applied to the position-loop D gain box.
        /// </summary>
        private void TextBox_Location_D_TextChanged(object sender, TextChangedEventArgs e)
        {

            float value;
            try
            {
                TextBox_Location_D.Foreground = Brushes.Red;
                value = float.Parse(TextBox_Location_D.Text);
                if (value < 0) //小于0，值赋0
                {
                    value = 0;
                    TextBox_Location_D.Text = 0.ToString();
                    TextBox_Location_D.Select(TextBox_Location_D.Text.Length, 0);
                }
            }
            catch
            {
                if ((TextBox_Location_D.Text != "") && (TextBox_Location_D.Text != "."))
                {
                    TextBox_Location_D.Text = TextBox_Location_D.Text.Remove(TextBox_Location_D.Text.Length - 1);
                    TextBox_Location_D.Select(TextBox_Location_D.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "警告");
                }
            }
        }
        #endregion

        /// <summary>
        /// Requests all seven gains in turn with command bytes 0x60 to 0x66, zeros in bytes 2 to 5
        /// and 0xFF in bytes 6 to 9. Each request is followed by a 100 ms delay_ms, which spins on
        /// the UI thread. The replies are therefore decoded only after this handler returns, about
        /// 700 ms later, when the queued process_comm_receive calls run and take the buffered
        /// frames one at a time.
        /// </summary>
        private void Button_Read_PID_Click(object sender, RoutedEventArgs e)
        {

            // Removed first, so that repeated clicks keep a single handler attached.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            // Byte 0 and bytes 2 to 9 are set once here. Only byte 1 changes between the seven
            // requests below, so the requests differ in their command code alone.
            buf_tx[0] = 0x55;
            buf_tx[2] = 0x00;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x00;
            buf_tx[5] = 0x00;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;

            // Requests go out in the same order as the receive branches, but each reply is matched
            // by its own command byte, not by its position in the stream.
            buf_tx[1] = 0x60;
            com1.Write(buf_tx, 0, 10);//读取电流环P
            // Each pause spins the UI thread for 100 ms, so the window stops responding to input
            // for the whole read sequence.
            delay_ms(100);

            buf_tx[1] = 0x61;
            com1.Write(buf_tx, 0, 10);//读取电流环I
            delay_ms(100);

            buf_tx[1] = 0x62;
            com1.Write(buf_tx, 0, 10);//读取速度环P
            delay_ms(100);

            buf_tx[1] = 0x63;
            com1.Write(buf_tx, 0, 10);//读取速度环I
            delay_ms(100);

            buf_tx[1] = 0x64;
            com1.Write(buf_tx, 0, 10);//读取位置环P
            delay_ms(100);

            buf_tx[1] = 0x65;
            com1.Write(buf_tx, 0, 10);//读取位置环I
            delay_ms(100);

            buf_tx[1] = 0x66;
            com1.Write(buf_tx, 0, 10);//读取位置环D
            delay_ms(100);
        }

        /// <summary>
        /// Parses all seven text boxes first and stops at the first that fails, so either all seven
        /// frames are sent or none. Each gain's float bits go out high byte first in bytes 2 to 5,
        /// with commands 0x60 to 0x66 and zeros in bytes 6 to 9, the same layout
        /// process_comm_receive decodes. This method neither attaches the receive handler nor
        /// changes the text colours.
        /// </summary>
        private void Button_Write_PID_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The fields are overwritten one by one, so if a later box fails, the earlier
                // fields already hold the new values even though nothing was sent.
                Current_P_Gain_Float = float.Parse(TextBox_Current_P.Text);
            }
            catch
            {
                MessageBox.Show("电流环的P参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Current_I_Gain_Float = float.Parse(TextBox_Current_I.Text);
            }
            catch
            {
                MessageBox.Show("电流环的I参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Speed_P_Gain_Float = float.Parse(TextBox_Speed_P.Text);
            }
            catch
            {
                MessageBox.Show("速度环的P参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Speed_I_Gain_Float = float.Parse(TextBox_Speed_I.Text);
            }
            catch
            {
                MessageBox.Show("速度环的I参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Location_P_Gain_Float = float.Parse(TextBox_Location_P.Text);
            }
            catch
            {
                MessageBox.Show("位置环的P参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Location_I_Gain_Float = float.Parse(TextBox_Location_I.Text);
            }
            catch
            {
                MessageBox.Show("位置环的I参数的输入值无效！", "警告");
                return;
            }

            try
            {
                Location_D_Gain_Float = float.Parse(TextBox_Location_D.Text);
            }
            catch
            {
                MessageBox.Show("位置环的D参数的输入值无效！", "警告");
                return;
            }


            // GetBytes followed by ToInt32 reinterprets the float's bits as an Int32 in the same
            // byte order. For example, 1.0f gives 0x3F800000 and 0.5f gives 0x3F000000.
            Current_P_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Current_P_Gain_Float), 0);
            Current_I_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Current_I_Gain_Float), 0);
            Speed_P_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Speed_P_Gain_Float), 0);
            Speed_I_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Speed_I_Gain_Float), 0);
            Location_P_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Location_P_Gain_Float), 0);
            Location_I_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Location_I_Gain_Float), 0);
            Location_D_Gain_Int = BitConverter.ToInt32(BitConverter.GetBytes(Location_D_Gain_Float), 0);


            buf_tx[0] = 0x55;
            buf_tx[1] = 0x60;
            // Shifting and masking pick each byte, high byte first: 0x3F800000 fills bytes 2 to 5
            // with 3F 80 00 00. The mask keeps each value in 0..255, even when the Int32 is
            // negative, so Convert.ToByte always receives a value that fits in a byte.
            buf_tx[2] = Convert.ToByte((Current_P_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Current_P_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Current_P_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Current_P_Gain_Int >> 0) & 0xFF);
            // Write frames pad with zeros, whereas the read requests in Button_Read_PID_Click pad
            // with 0xFF.
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            // A 100 ms spin on the UI thread before the next frame. Six such pauses follow the
            // first six frames.
            delay_ms(100);


            // Byte 0 is set again for each frame even though nothing in between changes it, so
            // each block can stand on its own.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x61;
            buf_tx[2] = Convert.ToByte((Current_I_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Current_I_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Current_I_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Current_I_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            delay_ms(100);


            buf_tx[0] = 0x55;
            buf_tx[1] = 0x62;
            buf_tx[2] = Convert.ToByte((Speed_P_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Speed_P_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Speed_P_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Speed_P_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            delay_ms(100);


            buf_tx[0] = 0x55;
            buf_tx[1] = 0x63;
            buf_tx[2] = Convert.ToByte((Speed_I_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Speed_I_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Speed_I_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Speed_I_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            delay_ms(100);

            buf_tx[0] = 0x55;
            buf_tx[1] = 0x64;
            buf_tx[2] = Convert.ToByte((Location_P_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Location_P_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Location_P_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Location_P_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            delay_ms(100);


            buf_tx[0] = 0x55;
            buf_tx[1] = 0x65;
            buf_tx[2] = Convert.ToByte((Location_I_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Location_I_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Location_I_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Location_I_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            com1.Write(buf_tx, 0, 10);
            delay_ms(100);


            buf_tx[0] = 0x55;
            buf_tx[1] = 0x66;
            buf_tx[2] = Convert.ToByte((Location_D_Gain_Int >> 24) & 0xFF);
            buf_tx[3] = Convert.ToByte((Location_D_Gain_Int >> 16) & 0xFF);
            buf_tx[4] = Convert.ToByte((Location_D_Gain_Int >> 8) & 0xFF);
            buf_tx[5] = Convert.ToByte((Location_D_Gain_Int >> 0) & 0xFF);
            buf_tx[6] = 0x00;
            buf_tx[7] = 0x00;
            buf_tx[8] = 0x00;
            buf_tx[9] = 0x00;
            // No pause follows the last frame, so this handler returns as soon as it has been
            // written.
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Assembly.GetExecutingAssembly().Location is the path of the assembly that holds this
        /// class. Process.Start runs it as a separate process with no arguments.
        /// </summary>
        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // The new instance is started before Close, whose Unloaded handler ends this process.
            Process.Start(Assembly.GetExecutingAssembly().Location); //重启
            Close();
        }

        /// <summary>
        /// Any selection change, whether made by the user or by process_comm_receive, paints the
        /// box red. The 0x72 branch repaints it black afterwards.
        /// </summary>
        private void ComboBox_VelocityTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_VelocityTime.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Same colour rule for the window-time box.
        /// </summary>
        private void ComboBox_WindowsTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox_WindowsTime.Foreground = Brushes.Red;
        }

        /// <summary>
        /// Sends command 0x72 with an all-zero payload. The reply is decoded in the 0x72 branch of
        /// process_comm_receive and selects items in both combo boxes.
        /// </summary>
        private void Button_ReadTime_Click(object sender, RoutedEventArgs e)
        {
            // As in Button_Read_PID_Click, the handler is attached only once.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x72;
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

        /// <summary>
        /// Builds a 0x72 frame from the two combo box texts, mapping "Nms" to N and "xN" to N:
        /// "12ms" and "x85" give bytes 0x0C and 0x55, sent as 55 72 0C 55 FF FF FF FF FF FF. If
        /// either text matches no label, a warning is shown and nothing is sent.
        /// </summary>
        private void Button_WriteTime_Click(object sender, RoutedEventArgs e)
        {
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x72;
            // The padding is 0xFF here, whereas the read request for the same command pads with
            // zeros. Bytes 2 and 3 are filled by the switches below.
            buf_tx[4] = 0xFF;
            buf_tx[5] = 0xFF;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;

            // The text of this non-editable ComboBox is the selected item's label. With nothing
            // selected it matches no case, and the default branch returns.
            String VelocityTime = ComboBox_VelocityTime.Text;
            String WindowsTime = ComboBox_WindowsTime.Text;

            switch (VelocityTime)
            {
                case "1ms":
                    buf_tx[2] = 0x01;
                    break;
                case "2ms":
                    buf_tx[2] = 0x02;
                    break;
                case "3ms":
                    buf_tx[2] = 0x03;
                    break;
                case "4ms":
                    buf_tx[2] = 0x04;
                    break;
                case "5ms":
                    buf_tx[2] = 0x05;
                    break;
                case "6ms":
                    buf_tx[2] = 0x06;
                    break;
                case "7ms":
                    buf_tx[2] = 0x07;
                    break;
                case "8ms":
                    buf_tx[2] = 0x08;
                    break;
                case "9ms":
                    buf_tx[2] = 0x09;
                    break;
                case "10ms":
                    buf_tx[2] = 0x0A;
                    break;
                case "11ms":
                    buf_tx[2] = 0x0B;
                    break;
                case "12ms":
                    buf_tx[2] = 0x0C;
                    break;
                case "13ms":
                    buf_tx[2] = 0x0D;
                    break;
                case "14ms":
                    buf_tx[2] = 0x0E;
                    break;
                case "15ms":
                    buf_tx[2] = 0x0F;
                    break;
                case "16ms":
                    buf_tx[2] = 0x10;
                    break;
                case "17ms":
                    buf_tx[2] = 0x11;
                    break;
                case "18ms":
                    buf_tx[2] = 0x12;
                    break;
                case "19ms":
                    buf_tx[2] = 0x13;
                    break;
                case "20ms":
                    buf_tx[2] = 0x14;
                    break;
                case "21ms":
                    buf_tx[2] = 0x15;
                    break;
                case "22ms":
                    buf_tx[2] = 0x16;
                    break;
                case "23ms":
                    buf_tx[2] = 0x17;
                    break;
                case "24ms":
                    buf_tx[2] = 0x18;
                    break;
                case "25ms":
                    buf_tx[2] = 0x19;
                    break;
                case "26ms":
                    buf_tx[2] = 0x1A;
                    break;
                case "27ms":
                    buf_tx[2] = 0x1B;
                    break;
                case "28ms":
                    buf_tx[2] = 0x1C;
                    break;
                case "29ms":
                    buf_tx[2] = 0x1D;
                    break;
                case "30ms":
                    buf_tx[2] = 0x1E;
                    break;
                case "31ms":
                    buf_tx[2] = 0x1F;
                    break;
                case "32ms":
                    buf_tx[2] = 0x20;
                    break;
                case "33ms":
                    buf_tx[2] = 0x21;
                    break;
                case "34ms":
                    buf_tx[2] = 0x22;
                    break;
                case "35ms":
                    buf_tx[2] = 0x23;
                    break;
                case "36ms":
                    buf_tx[2] = 0x24;
                    break;
                case "37ms":
                    buf_tx[2] = 0x25;
                    break;
                case "38ms":
                    buf_tx[2] = 0x26;
                    break;
                case "39ms":
                    buf_tx[2] = 0x27;
                    break;
                case "40ms":
                    buf_tx[2] = 0x28;
                    break;
                case "41ms":
                    buf_tx[2] = 0x29;
                    break;
                case "42ms":
                    buf_tx[2] = 0x2A;
                    break;
                case "43ms":
                    buf_tx[2] = 0x2B;
                    break;
                case "44ms":
                    buf_tx[2] = 0x2C;
                    break;
                case "45ms":
                    buf_tx[2] = 0x2D;
                    break;
                case "46ms":
                    buf_tx[2] = 0x2E;
                    break;
                case "47ms":
                    buf_tx[2] = 0x2F;
                    break;
                case "48ms":
                    buf_tx[2] = 0x30;
                    break;
                case "49ms":
                    buf_tx[2] = 0x31;
                    break;
                case "50ms":
                    buf_tx[2] = 0x32;
                    break;
                default:
                    // Returns before the window-time switch runs. buf_tx is left partly updated,
                    // and the next sender overwrites all of its bytes.
                    MessageBox.Show("请先选择再写入", "警告");
                    return;
            }

            switch (WindowsTime)
            {
                case "x1":
                    buf_tx[3] = 0x01;
                    break;
                case "x2":
                    buf_tx[3] = 0x02;
                    break;
                case "x3":
                    buf_tx[3] = 0x03;
                    break;
                case "x4":
                    buf_tx[3] = 0x04;
                    break;
                case "x5":
                    buf_tx[3] = 0x05;
                    break;
                case "x6":
                    buf_tx[3] = 0x06;
                    break;
                case "x7":
                    buf_tx[3] = 0x07;
                    break;
                case "x8":
                    buf_tx[3] = 0x08;
                    break;
                case "x9":
                    buf_tx[3] = 0x09;
                    break;
                case "x10":
                    buf_tx[3] = 0x0A;
                    break;
                case "x11":
                    buf_tx[3] = 0x0B;
                    break;
                case "x12":
                    buf_tx[3] = 0x0C;
                    break;
                case "x13":
                    buf_tx[3] = 0x0D;
                    break;
                case "x14":
                    buf_tx[3] = 0x0E;
                    break;
                case "x15":
                    buf_tx[3] = 0x0F;
                    break;
                case "x16":
                    buf_tx[3] = 0x10;
                    break;
                case "x17":
                    buf_tx[3] = 0x11;
                    break;
                case "x18":
                    buf_tx[3] = 0x12;
                    break;
                case "x19":
                    buf_tx[3] = 0x13;
                    break;
                case "x20":
                    buf_tx[3] = 0x14;
                    break;
                case "x21":
                    buf_tx[3] = 0x15;
                    break;
                case "x22":
                    buf_tx[3] = 0x16;
                    break;
                case "x23":
                    buf_tx[3] = 0x17;
                    break;
                case "x24":
                    buf_tx[3] = 0x18;
                    break;
                case "x25":
                    buf_tx[3] = 0x19;
                    break;
                case "x26":
                    buf_tx[3] = 0x1A;
                    break;
                case "x27":
                    buf_tx[3] = 0x1B;
                    break;
                case "x28":
                    buf_tx[3] = 0x1C;
                    break;
                case "x29":
                    buf_tx[3] = 0x1D;
                    break;
                case "x30":
                    buf_tx[3] = 0x1E;
                    break;
                case "x31":
                    buf_tx[3] = 0x1F;
                    break;
                case "x32":
                    buf_tx[3] = 0x20;
                    break;
                case "x33":
                    buf_tx[3] = 0x21;
                    break;
                case "x34":
                    buf_tx[3] = 0x22;
                    break;
                case "x35":
                    buf_tx[3] = 0x23;
                    break;
                case "x36":
                    buf_tx[3] = 0x24;
                    break;
                case "x37":
                    buf_tx[3] = 0x25;
                    break;
                case "x38":
                    buf_tx[3] = 0x26;
                    break;
                case "x39":
                    buf_tx[3] = 0x27;
                    break;
                case "x40":
                    buf_tx[3] = 0x28;
                    break;
                case "x41":
                    buf_tx[3] = 0x29;
                    break;
                case "x42":
                    buf_tx[3] = 0x2A;
                    break;
                case "x43":
                    buf_tx[3] = 0x2B;
                    break;
                case "x44":
                    buf_tx[3] = 0x2C;
                    break;
                case "x45":
                    buf_tx[3] = 0x2D;
                    break;
                case "x46":
                    buf_tx[3] = 0x2E;
                    break;
                case "x47":
                    buf_tx[3] = 0x2F;
                    break;
                case "x48":
                    buf_tx[3] = 0x30;
                    break;
                case "x49":
                    buf_tx[3] = 0x31;
                    break;
                case "x50":
                    buf_tx[3] = 0x32;
                    break;
                case "x51":
                    buf_tx[3] = 0x33;
                    break;
                case "x52":
                    buf_tx[3] = 0x34;
                    break;
                case "x53":
                    buf_tx[3] = 0x35;
                    break;
                case "x54":
                    buf_tx[3] = 0x36;
                    break;
                case "x55":
                    buf_tx[3] = 0x37;
                    break;
                case "x56":
                    buf_tx[3] = 0x38;
                    break;
                case "x57":
                    buf_tx[3] = 0x39;
                    break;
                case "x58":
                    buf_tx[3] = 0x3A;
                    break;
                case "x59":
                    buf_tx[3] = 0x3B;
                    break;
                case "x60":
                    buf_tx[3] = 0x3C;
                    break;
                case "x61":
                    buf_tx[3] = 0x3D;
                    break;
                case "x62":
                    buf_tx[3] = 0x3E;
                    break;
                case "x63":
                    buf_tx[3] = 0x3F;
                    break;
                case "x64":
                    buf_tx[3] = 0x40;
                    break;
                case "x65":
                    buf_tx[3] = 0x41;
                    break;
                case "x66":
                    buf_tx[3] = 0x42;
                    break;
                case "x67":
                    buf_tx[3] = 0x43;
                    break;
                case "x68":
                    buf_tx[3] = 0x44;
                    break;
                case "x69":
                    buf_tx[3] = 0x45;
                    break;
                case "x70":
                    buf_tx[3] = 0x46;
                    break;
                case "x71":
                    buf_tx[3] = 0x47;
                    break;
                case "x72":
                    buf_tx[3] = 0x48;
                    break;
                case "x73":
                    buf_tx[3] = 0x49;
                    break;
                case "x74":
                    buf_tx[3] = 0x4A;
                    break;
                case "x75":
                    buf_tx[3] = 0x4B;
                    break;
                case "x76":
                    buf_tx[3] = 0x4C;
                    break;
                case "x77":
                    buf_tx[3] = 0x4D;
                    break;
                case "x78":
                    buf_tx[3] = 0x4E;
                    break;
                case "x79":
                    buf_tx[3] = 0x4F;
                    break;
                case "x80":
                    buf_tx[3] = 0x50;
                    break;
                case "x81":
                    buf_tx[3] = 0x51;
                    break;
                case "x82":
                    buf_tx[3] = 0x52;
                    break;
                case "x83":
                    buf_tx[3] = 0x53;
                    break;
                case "x84":
                    buf_tx[3] = 0x54;
                    break;
                case "x85":
                    buf_tx[3] = 0x55;
                    break;
                case "x86":
                    buf_tx[3] = 0x56;
                    break;
                case "x87":
                    buf_tx[3] = 0x57;
                    break;
                case "x88":
                    buf_tx[3] = 0x58;
                    break;
                case "x89":
                    buf_tx[3] = 0x59;
                    break;
                case "x90":
                    buf_tx[3] = 0x5A;
                    break;
                case "x91":
                    buf_tx[3] = 0x5B;
                    break;
                case "x92":
                    buf_tx[3] = 0x5C;
                    break;
                case "x93":
                    buf_tx[3] = 0x5D;
                    break;
                case "x94":
                    buf_tx[3] = 0x5E;
                    break;
                case "x95":
                    buf_tx[3] = 0x5F;
                    break;
                case "x96":
                    buf_tx[3] = 0x60;
                    break;
                case "x97":
                    buf_tx[3] = 0x61;
                    break;
                case "x98":
                    buf_tx[3] = 0x62;
                    break;
                case "x99":
                    buf_tx[3] = 0x63;
                    break;
                case "x100":
                    buf_tx[3] = 0x64;
                    break;
                default:
                    MessageBox.Show("请先选择再写入", "警告");
                    return;
            }

            // Reached only when both switches matched. No delay follows and no reply handler is
            // attached here.
            com1.Write(buf_tx, 0, 10);
        }

        /// <summary>
        /// Opens MT1MT2CHACHB_Debug_Window on the same port and hides this window. It then sends
        /// the 55 55 frame with 0xFF padding, the same frame Unloaded sends. Unlike
        /// Open_Loop_Debug_Window, no mode frame follows.
        /// </summary>
        private void Button_MT1MT2CHACHB_Debug_Click(object sender, RoutedEventArgs e)
        {
            MT1MT2CHACHB_Debug_Window MT1MT2CHACHB_Debug_Window1 = new MT1MT2CHACHB_Debug_Window(com1);
            
            // Hide keeps this window alive, and Unloaded does not run here, so the process keeps
            // going. Its handler is removed first, so the debug window alone reads the replies.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Hide();
            MT1MT2CHACHB_Debug_Window1.Show();

            // The frame goes out after the new window is shown, and all ten bytes are set here
            // because buf_tx may still hold an earlier frame.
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
        }

        /// <summary>
        /// Opens PWM_Velocity_Mode_Window and sends mode code 0x58 after the 55 55 frame.
        /// </summary>
        private void Button_Velocity_PID_Debug_Click(object sender, RoutedEventArgs e)
        {
            Open_Loop_Debug_Window(new PWM_Velocity_Mode_Window(com1, this_driver_version), 0x58);
        }

        /// <summary>
        /// Opens PWM_Position_Mode_Window and sends mode code 0x53 after the 55 55 frame.
        /// </summary>
        private void Button_Position_PID_Debug_Click(object sender, RoutedEventArgs e)
        {
            Open_Loop_Debug_Window(new PWM_Position_Mode_Window(com1, this_driver_version), 0x53);
        }

        // 打开环调试窗口：发送停止反馈帧，再发送该模式的进入帧（与ChoiceWindow相同）
        private void Open_Loop_Debug_Window(Window loop_window, byte mode_code)
        {
            // Removing a handler that is not attached has no effect, so this works whether or not
            // a read button was clicked first.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            Hide();
            // Show returns at once because the window is modeless. The new window and this one
            // share the UI thread, so the delay below also freezes the new window.
            loop_window.Show();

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

            // A 400 ms spin on the UI thread between the two frames, which keeps them 400 ms apart
            // on the wire.
            delay_ms(400);
            // Only byte 1 changes, so the second frame keeps 0x55 in byte 0 and 0xFF in bytes 2 to
            // 9. For the velocity window it reads 55 58 FF FF FF FF FF FF FF FF.
            buf_tx[1] = mode_code;
            com1.Write(buf_tx, 0, 10);
        }
    }
}
