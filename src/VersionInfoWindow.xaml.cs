/*
 * Shows the tool's build date, taken from the executable's file time, and asks the device for its
 * firmware date over the shared serial port. It uses the same 10-byte framing and receive path as
 * the stall-protection window. The read button attaches the receive handler again and sends a
 * request. The reply is assembled on the UI thread and decoded into year, month and day. Unloading
 * sends a fixed frame and ends the process.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Reflection;


namespace CalvoVel
{
    /// <summary>
    /// Interaction logic for VersionInfoWindow.xaml
    /// </summary>
    public partial class VersionInfoWindow : System.Windows.Window
    {
        SerialPort com1;

        byte[] buf_tx = new byte[10];//发送
        byte[] buf_rx = new byte[100];//接收
        /// <summary>
        /// Counts bytes of the current 10-byte frame in buf_rx; it goes back to 0 when a frame is
        /// complete.
        /// </summary>
        int rx_cnt = 0;

        public delegate void delegate1(); //数据接收

        public VersionInfoWindow(SerialPort comx, string driver_version)
        {
            InitializeComponent();

            com1 = comx;
            com1.RtsEnable = true;        //RTS高， RS485设为接收
            com1.NewLine = "/r/n";        //换行/r/n
            
            string path_name = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvoVel.exe"); 
            // The file is looked up in the program's own folder. The tool's date shown is that
            // file's last-write date.
            FileInfo fileinfo = new FileInfo(path_name);                         
            TextBox_DRV_Version.Text = fileinfo.LastWriteTime.Date.ToLongDateString();
        }

        //数据接收事件委托
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Queued to the UI thread, since the work it runs writes to a text box.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new delegate1(process_comm_receive));
        }

        public void process_comm_receive()
        {
            int n;

            //接收数据
            n = com1.BytesToRead;  //返回接收到的有效字节数
            try
            {
                // Reads only the bytes still missing from the frame; extra bytes stay in the port
                // for a later pass.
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

                // Accepted reply: 0x55 0x71, a big-endian year in bytes 2-3, the month in byte 4,
                // the day in byte 5 and zeros in bytes 6-9; anything else shows an error.
                if (buf_rx[0] == 0x55 && buf_rx[1] == 0x71 && buf_rx[6] == 0x00 && buf_rx[7] == 0x00 && buf_rx[8] == 0x00 && buf_rx[9] == 0x00)
                {
                    int year, month, day;
                    // Bytes 0x01, 0x02 give 258; month and day are single bytes, shown as received
                    // with no range check.
                    year = buf_rx[2] << 8 | buf_rx[3];
                    month = buf_rx[4];
                    day = buf_rx[5];
                    TextBox_Firmware_Version.Text = year.ToString() + "年" + month.ToString() + "月" + day.ToString() + "日";
                }
                else
                {
                    MessageBox.Show("错误的数据接收", "提示");
                }
            }
        }

        private void VersionInfoWindow_Unloaded(object sender, RoutedEventArgs e)
        {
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
            // Ends the whole process after sending the fixed frame above.
            Environment.Exit(Environment.ExitCode);
        }

        private void Button_Read_Firmware_Version_Click(object sender, RoutedEventArgs e)
        {
            // Remove-then-add keeps exactly one subscription across repeated clicks.
            com1.DataReceived -= new SerialDataReceivedEventHandler(comm_DataReceived);
            com1.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);

            // Request frame: 0x55 0x71, four zero bytes, then four 0xFF bytes.
            buf_tx[0] = 0x55;
            buf_tx[1] = 0x71;
            buf_tx[2] = 0x00;
            buf_tx[3] = 0x00;
            buf_tx[4] = 0x00;
            buf_tx[5] = 0x00;
            buf_tx[6] = 0xFF;
            buf_tx[7] = 0xFF;
            buf_tx[8] = 0xFF;
            buf_tx[9] = 0xFF;
            com1.Write(buf_tx, 0, 10);
        }

        private void Button_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Launches a new copy of this executable, then closes this window.
            Process.Start(Assembly.GetExecutingAssembly().Location);
            this.Close();
        }

        private void Button_Enter_SyvoRio_Click(object sender, RoutedEventArgs e)
        {
            // Hands the address to Process.Start and neither waits for it nor reads anything back.
            Process.Start("http://www.syvorio.example/download.html");
        }
    }
}
