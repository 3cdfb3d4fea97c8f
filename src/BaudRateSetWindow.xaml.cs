/*
 * Lets the user choose a serial rate for the driver, send it in a 10-byte frame, and see the rate
 * the driver reports back. Port data is handed from the DataReceived event to the window's
 * dispatcher. There process_comm_receive gathers bytes in buf_rx until a 10-byte frame is
 * complete, then decodes it. The window uses the SerialPort it is given and attaches its handler
 * in the constructor. Unloading the window writes a closing frame and ends the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace CalvoVel
{
    /// <summary>
    /// BaudRateSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BaudRateSetWindow : Window
    {
        /// <summary>
        /// Port handed in by the caller; this window never opens or closes it.
        /// </summary>
        SerialPort com1;

        /// <summary>
        /// Every frame this window writes: 0x55, a code byte, then eight data bytes.
        /// </summary>
        byte[] buf_tx = new byte[10];
        /// <summary>
        /// Only slots 0..9 are filled, because each read is capped at 10 - rx_cnt.
        /// </summary>
        byte[] buf_rx = new byte[100];
        /// <summary>
        /// Bytes of the current reply collected so far, from 0 up to 10.
        /// </summary>
        int rx_cnt = 0;

        public delegate void delegate1();

        public BaudRateSetWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();
            com1 = comx;
            com1.RtsEnable = true;
            com1.NewLine = "/r/n";

            // The same rates as MainWindow offers.
            ComboBox_BaudRate.ItemsSource = new List<string> { "4800", "9600", "14400", "19200", "38400", "57600", "115200", "230400", "460800", "921600" };
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);
        }

        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // DataReceived runs on a worker thread, so reading and control updates are queued onto
            // the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            int n = com1.BytesToRead;
            try
            {
                // Reads what is waiting, but no more than the frame still lacks; with rx_cnt 6 and
                // 7 bytes waiting, 4 are read and rx_cnt becomes 10.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }

            // A frame is only decoded once all 10 bytes are in; a shorter read keeps rx_cnt and
            // waits for the next event.
            if (rx_cnt >= 10)
            {
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                // The reply carries the driver's rate in bytes 2..5, high byte first.
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x5e)
                {
                    // For example, bytes 0x00 0x01 0xC2 0x00 give 0x0001C200, which is 115200.
                    int baud_rate = (buf_rx[2] << 24) | (buf_rx[3] << 16) | (buf_rx[4] << 8) | buf_rx[5];
                    // The list holds strings, so the reported rate is matched by its decimal text.
                    ComboBox_BaudRate.SelectedItem = baud_rate.ToString();
                }
                else
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void Button_Write_Parameters_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent until a rate has been chosen.
            if (ComboBox_BaudRate.SelectedIndex == -1)
            {
                MessageBox.Show("请先选择再写入", "警告");
                return;
            }
            // The driver talks at the new rate from now on: restart and pick it in the start
            // window.
            int baud_rate = int.Parse(ComboBox_BaudRate.SelectedItem.ToString());
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5e;
            // Bytes 2..5 use the same big-endian layout the reply is decoded from; 921600 goes out
            // as 0x00 0x0E 0x10 0x00.
            buf_tx[2] = Convert.ToByte((baud_rate >> 24) & 0xff);
            buf_tx[3] = Convert.ToByte((baud_rate >> 16) & 0xff);
            buf_tx[4] = Convert.ToByte((baud_rate >> 8) & 0xff);
            buf_tx[5] = Convert.ToByte(baud_rate & 0xff);
            // The four trailing bytes are padded with 0xff.
            buf_tx[6] = 0xff;
            buf_tx[7] = 0xff;
            buf_tx[8] = 0xff;
            buf_tx[9] = 0xff;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a new copy of the program from the running assembly's path, then closes this
            // window.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void BaudRateSetWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // A frame of 0x55 0x55 and eight 0xff bytes is written, then the whole process exits,
            // not just this window.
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
