/*
 * Reads and writes one byte value (0..255) held by the driver, using code 0x5b for both
 * directions. A read request is padded with zeros. Its reply is collected into a 10-byte frame on
 * the UI thread, written into the text box, and only then enables writing. A write sends the typed
 * value in byte 2 with 0xff padding. The box is kept within 0..255 while the user types.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// NumberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NumberWindow : Window
    {
        SerialPort com1;

        /// <summary>
        /// Each sender fills all ten bytes before writing.
        /// </summary>
        byte[] buf_tx = new byte[10];
        byte[] buf_rx = new byte[100];
        /// <summary>
        /// Bytes of the current 10-byte reply collected so far.
        /// </summary>
        int rx_cnt = 0;

        public delegate void delegate1();

        public NumberWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            int n = com1.BytesToRead;
            try
            {
                // Reads no more than the frame still lacks; extra bytes stay queued in the port.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }

            // Until ten bytes have arrived, nothing is decoded and rx_cnt carries over.
            if (rx_cnt >= 10)
            {
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                // The reply is 0x55 0x5b, the number in byte 2, then zeros.
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x5b)
                {
                    // A byte prints as 0..255, so a reply never puts an out-of-range value in the
                    // box.
                    TextBox_Number.Text = buf_rx[2].ToString();
                    // Writing is allowed only after one good read.
                    Button_Write_Parameters.IsEnabled = true;
                }
                else
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void Button_Read_Parameters_Click(object sender, RoutedEventArgs e)
        {
            // Read and write share code byte 0x5b; this frame has zeros in bytes 2..9, while the
            // write frame carries the value and 0xff.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5b;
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
            try
            {
                // int.Parse rejects non-numeric text and Convert.ToByte rejects anything outside
                // 0..255, so nothing is sent for either.
                buf_tx[2] = Convert.ToByte(int.Parse(TextBox_Number.Text));
            }
            catch
            {
                MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The rest of the frame is filled only after byte 2 has proved valid.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5b;
            buf_tx[3] = 0xff;
            buf_tx[4] = 0xff;
            buf_tx[5] = 0xff;
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }

        private void TextBox_Number_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Parsing fails on empty or sign-only text, which the catch below deals with.
                int number = int.Parse(TextBox_Number.Text);
                // The number is one byte: 0..255.
                if (number > 255)
                {
                    // Setting Text calls this handler again; the new text is in range, so that
                    // second pass changes nothing.
                    TextBox_Number.Text = "255";
                    // Puts the caret at the end so typing carries on after the replaced text.
                    TextBox_Number.Select(TextBox_Number.Text.Length, 0);
                }
                else if (number < 0)
                {
                    TextBox_Number.Text = "0";
                    TextBox_Number.Select(TextBox_Number.Text.Length, 0);
                }
            }
            catch
            {
                // An empty box or a lone '+' is left alone while typing; a lone '-' is reset to 0
                // with a warning.
                if (TextBox_Number.Text != "" && TextBox_Number.Text != "+")
                {
                    TextBox_Number.Text = "0";
                    TextBox_Number.Select(TextBox_Number.Text.Length, 0);
                    MessageBox.Show("输入的数值不合法！请重新输入。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a fresh copy of the program, then closes this window.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void NumberWindow_Unloaded(object sender, RoutedEventArgs e)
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
    }
}
