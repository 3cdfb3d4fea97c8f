/*
 * Lets the user pick a serial port, baud rate and driver model, remembers those choices in INI
 * settings, and hands an opened port to ChoiceWindow. The constructor shows the program file's
 * write date as version text. The Loaded handler compares that date with the stored one and clears
 * and reseeds the settings when they differ, then fills the three combo boxes from stored values
 * and detected ports. The three SelectionChanged handlers share one rule: Enter is enabled only
 * while all three boxes have a selection. Clicking Enter sets up and opens the port, then hides
 * this window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;

namespace CalvoVel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The single port instance; it is opened in Button_Enter_Click and passed, already open,
        /// to ChoiceWindow.
        /// </summary>
        public SerialPort comm = new SerialPort();    // 串口通信的变量

        public MainWindow()
        {
            InitializeComponent();

            string filePathEXE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvoVel.exe");
            string filePathDll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DynamicDataDisplay.dll");
            FileInfo fileEXE = new FileInfo(filePathEXE);
            // Both files are looked up in the program's own folder, whatever the working folder;
            // if the exe is absent, FileInfo reports a placeholder date instead of throwing.
            TextBlock_Version_Date.Text = fileEXE.LastWriteTime.Date.ToLongDateString();
            FileInfo fileDll = new FileInfo(filePathDll);     // 用FileInfo类检测一个文件的状态
            // Without the chart library beside the exe, a warning is shown and the window closes.
            if (!fileDll.Exists)
            {
                MessageBox.Show("请将“DynamicDataDisplay.dll”与“CalvoVel.exe”放在同一文件夹下再运行exe", "警告");
                Close();   // 关闭主窗口
            }
        }

        // 主界面"确认"按钮的点击函数
        private void Button_Enter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on non-numeric text, and Open throws if the port is busy or
                // absent; both land in the catch, which closes this window.
                comm.BaudRate = int.Parse(ComboBox_BaudRate.Text);
                comm.PortName = ComboBox_PortName.Text;
                // Baud rate and driver are saved before Open, so they are kept even when opening
                // the port fails.
                INI.WriteIni("section2", "key3", ComboBox_BaudRate.Text);
                INI.WriteIni("section2", "key4", ComboBox_Driver.Text);
                // Name and baud rate must be set before Open.
                comm.Open();
                ChoiceWindow choice = new ChoiceWindow(comm, ComboBox_Driver.Text);
                // The window is hidden, not closed, so this instance stays alive while
                // ChoiceWindow runs.
                Hide();  //隐藏主窗口
                choice.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Close();   // 关闭主窗口
            }
        }

        // 主窗口在加载之时判断是否为最新版本的程序，不是则清除以前的电机内码
        // 给各个选项初始化给定值
        // 检测可用的串口
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The version text is the exe's write date, so a rebuilt exe with a newer date wipes
            // all nine sections and reseeds the defaults below.
            if (INI.ReadIni("section1", "key1") != TextBlock_Version_Date.Text)
            {
                INI.DeleteSection("section1");
                INI.DeleteSection("section2");
                INI.DeleteSection("section3");
                INI.DeleteSection("section4");
                INI.DeleteSection("section5");
                INI.DeleteSection("section6");
                INI.DeleteSection("section7");
                INI.DeleteSection("section8");
                INI.DeleteSection("section9");

                INI.WriteIni("section1", "key1", TextBlock_Version_Date.Text);
                INI.WriteIni("section2", "key2", "COM3");
                INI.WriteIni("section2", "key3", "115200");
                INI.WriteIni("section2", "key4", "RMDS-101");
            }

            // 进行各个选项的初始化
            List<string> BaudRate_List = new List<string>();
            BaudRate_List.Add("4800");
            BaudRate_List.Add("9600");
            BaudRate_List.Add("14400");
            BaudRate_List.Add("19200");
            BaudRate_List.Add("38400");
            BaudRate_List.Add("57600");
            BaudRate_List.Add("115200");
            BaudRate_List.Add("230400");
            BaudRate_List.Add("460800");
            BaudRate_List.Add("921600");
            ComboBox_BaudRate.ItemsSource = BaudRate_List;
            // IndexOf gives -1 when the stored value is not in the list (for example "250000"),
            // leaving no selection and the Enter button disabled.
            ComboBox_BaudRate.SelectedIndex = BaudRate_List.IndexOf(INI.ReadIni("section2", "key3"));

            List<string> Driver_List = new List<string>();
            Driver_List.Add("RMDS-101");
            Driver_List.Add("RMDS-102");
            Driver_List.Add("RMDS-103");
            Driver_List.Add("RMDS-104");
            Driver_List.Add("RMDS-105");
            Driver_List.Add("RMDS-106");
            Driver_List.Add("RMDS-301");
            Driver_List.Add("RMBL-501");
            Driver_List.Add("RMBL-502");
            Driver_List.Add("RMBL-503");
            ComboBox_Driver.ItemsSource = Driver_List;
            // Same lookup as for the baud rate; an unknown stored driver leaves the box empty.
            ComboBox_Driver.SelectedIndex = Driver_List.IndexOf(INI.ReadIni("section2", "key4"));

            // 自动检测电脑上可用的串口
            string[] ports = SerialPort.GetPortNames();
            // Ports sort as strings, so "COM10" comes before "COM3", and the default last entry is
            // not always the highest number.
            Array.Sort(ports);
            ComboBox_PortName.ItemsSource = ports;
            // With no ports found, Count is 0 and the index becomes -1, so nothing is selected.
            ComboBox_PortName.SelectedIndex = ComboBox_PortName.Items.Count - 1;     //默认选择最后一个端口号
        }

        private void ComboBox_PortName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((ComboBox_PortName.SelectedIndex != -1) && (ComboBox_BaudRate.SelectedIndex != -1) && (ComboBox_Driver.SelectedIndex != -1))
            {
                Button_Enter.IsEnabled = true;
            }
            else
            {
                Button_Enter.IsEnabled = false;
            }
        }

        private void ComboBox_BaudRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((ComboBox_PortName.SelectedIndex != -1) && (ComboBox_BaudRate.SelectedIndex != -1) && (ComboBox_Driver.SelectedIndex != -1))
            {
                Button_Enter.IsEnabled = true;
            }
            else
            {
                Button_Enter.IsEnabled = false;
            }
        }

        private void ComboBox_Driver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 0 to 6 are the first seven entries of Driver_List and 7 to 9 the last three;
            // with index -1 the title keeps its previous text.
            if (ComboBox_Driver.SelectedIndex == 0 || ComboBox_Driver.SelectedIndex == 1 || ComboBox_Driver.SelectedIndex == 2 ||
                ComboBox_Driver.SelectedIndex == 3 || ComboBox_Driver.SelectedIndex == 4 || ComboBox_Driver.SelectedIndex == 5 ||
                ComboBox_Driver.SelectedIndex == 6)
            {
                TextBlock_Software_Name.Text = "直流伺服电机驱动器调试软件";
            }
            else if (ComboBox_Driver.SelectedIndex == 7 || ComboBox_Driver.SelectedIndex == 8 || ComboBox_Driver.SelectedIndex == 9)
            {
                TextBlock_Software_Name.Text = "有感无刷电机驱动器调试软件";
            }

            // The enable check runs after the title update so a driver change also re-evaluates
            // the Enter button.
            if ((ComboBox_PortName.SelectedIndex != -1) && (ComboBox_BaudRate.SelectedIndex != -1) && (ComboBox_Driver.SelectedIndex != -1))
            {
                Button_Enter.IsEnabled = true;
            }
            else
            {
                Button_Enter.IsEnabled = false;
            }
        }

        private void TextBlock_SyvoRio_Net_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows a hand cursor while the pointer is over the link text; MouseLeave restores the
            // arrow.
            this.Cursor = Cursors.Hand;
        }

        // 打开官方网站
        private void TextBlock_SyvoRio_Net_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(@"http://www.motordrives.example/");
        }

        private void TextBlock_SyvoRio_Net_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
    }
}
