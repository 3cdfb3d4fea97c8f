/*
 * Sends a chosen file to the driver as a run of 10-byte frames and warns when a reply does not
 * begin with the expected header. File bytes go out eight per frame after a 0x55 0x5f header, all
 * written in one loop on the UI thread. Replies are handled as in the other setting windows:
 * DataReceived queues process_comm_receive on the dispatcher, which collects 10 bytes in buf_rx
 * before checking them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace CalvoVel
{
    /// <summary>
    /// DownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadWindow : Window
    {
        SerialPort com1;

        byte[] buf_tx = new byte[10];
        /// <summary>
        /// Only the first 10 bytes are used; each read is capped at 10 - rx_cnt.
        /// </summary>
        byte[] buf_rx = new byte[100];
        int rx_cnt = 0;

        public delegate void delegate1();

        public DownloadWindow(SerialPort comx, string driver_version)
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
                // Tops the frame up to 10 bytes; anything left over stays in the port for the next
                // pass.
                rx_cnt += com1.Read(buf_rx, rx_cnt, Math.Min(n, 10 - rx_cnt));
            }
            catch
            {
                MessageBox.Show("致命错误，软件崩溃T.T", "提示");
            }

            // A partial frame stays in buf_rx with its count kept, so the next call appends to it.
            if (rx_cnt >= 10)
            {
                rx_cnt = 0;
                // Bytes past this frame were left in the port; another pass reads them.
                if (com1.BytesToRead > 0) this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
                // The driver answers with 0x55 0x5f; anything else is reported.
                if (buf_rx[0] != 0x55 || buf_rx[1] != 0x5f)
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        //选择程序文件
        private void Button_Open_File_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // ShowDialog returns a nullable bool, and only an explicit true means a file was
            // picked.
            if (dlg.ShowDialog() == true)
            {
                TextBox_File_Name.Text = dlg.FileName;
            }
        }

        //下载：每帧0x55 0x5f加8个数据字节，最后一帧不足8字节的用0xff补齐
        private void Button_Download_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected before the file is read.
            if (TextBox_File_Name.Text == "")
            {
                MessageBox.Show("请先选择要下载的文件", "警告");
                return;
            }
            byte[] data = File.ReadAllBytes(TextBox_File_Name.Text);
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x5f;
            // A 20-byte file gives frames at i = 0, 8 and 16; the last carries bytes 16..19 plus
            // four 0xff.
            for (int i = 0; i < data.Length; i += 8)
            {
                for (int j = 0; j < 8; j++)
                {
                    buf_tx[2 + j] = (i + j < data.Length) ? data[i + j] : (byte)0xff;
                }
                // Bytes 0 and 1 are set once before the loop; each pass rewrites only bytes 2..9.
                com1.Write(buf_tx, 0, 10);
            }
            // The count is the file length, without headers or padding.
            TextBlock_Send_Cnt.Text = "已发送" + data.Length.ToString() + "字节";
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void DownloadWindow_Unloaded(object sender, RoutedEventArgs e)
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
