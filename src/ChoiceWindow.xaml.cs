/*
 * Lets the user pick one driver setting or control mode, then opens the matching window on the
 * same serial port and writes a 10-byte frame to the device. The constructor hides the radio
 * buttons that the given driver version string does not offer. The Loaded handler then writes a
 * frame of 0x55, 0x55 and eight 0xff bytes. Button_Choice_Click tests the radio buttons in a fixed
 * order, hides this window, shows the chosen one and sends a frame whose second byte depends on
 * the choice. Every frame is built in the one shared buf array, and on unload this window resends
 * the load frame and ends the process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace CalvoVel
{
    /// <summary>
    /// ChoiceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceWindow : Window
    {
        /// <summary>
        /// Serial port supplied by the caller and passed unchanged to every window opened from
        /// here, so they all share this one port object; this class never opens or closes it.
        /// </summary>
        private SerialPort com1;
        /// <summary>
        /// Scratch buffer reused for every outgoing frame; each write fills all ten bytes first, so
        /// nothing from an earlier frame carries into the next.
        /// </summary>
        private byte[] buf = new byte[10];
        /// <summary>
        /// Driver model string, matched exactly and case-sensitively in the constructor, and
        /// forwarded to every child window.
        /// </summary>
        private string this_driver_version;
        /// <summary>
        /// Both arguments are stored as given; a null or unlisted driver_version matches none of
        /// the branches below, so only the three Current_* buttons end up hidden.
        /// </summary>
        public ChoiceWindow(SerialPort comx,string driver_version)
        {
            // InitializeComponent must run first, because it creates from the XAML the RadioButton
            // fields used below.
            InitializeComponent();
            com1 = comx;
            this_driver_version = driver_version;

            //部分产品没有开通这种模式
            this.RadioButton_Current_Velocity_Mode.Visibility = System.Windows.Visibility.Hidden;
            this.RadioButton_Current_Position_Mode.Visibility = System.Windows.Visibility.Hidden;
            this.RadioButton_Current_Velocity_Position_Mode.Visibility = System.Windows.Visibility.Hidden;          
            // Each branch hides the port and sensor options a model lacks; for example "RMDS-104"
            // keeps the AIN button but hides CTL and Hall, while "RMBL-501" keeps Hall and hides
            // CTL and AIN.
            if (this_driver_version == "RMDS-101" || this_driver_version == "RMDS-103" || this_driver_version == "RMDS-106")
            {
                // Visibility.Hidden, unlike Collapsed, keeps the button's layout slot, so the
                // remaining buttons do not move when some are hidden.
                this.RadioButton_CTL_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_Hall_Sensor.Visibility = System.Windows.Visibility.Hidden; 
            }
            else if (this_driver_version == "RMDS-104") 
            {
                this.RadioButton_CTL_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_Hall_Sensor.Visibility = System.Windows.Visibility.Hidden; 
            }
            else if (this_driver_version == "RMDS-105") 
            {
                // RMDS-105 is the only listed model that also hides the Number option.
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_Hall_Sensor.Visibility = System.Windows.Visibility.Hidden; 
                this.RadioButton_Number.Visibility = System.Windows.Visibility.Hidden; 
            }
            else if (this_driver_version == "RMDS-102" || this_driver_version == "RMDS-301") 
            {
                // RMDS-102 and RMDS-301 share this branch: CTL stays visible while AIN and Hall
                // are hidden.
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_Hall_Sensor.Visibility = System.Windows.Visibility.Hidden; 
            }
            else if (this_driver_version == "RMBL-501") 
            {
                // The three RMBL branches do the same thing: each leaves the Hall button visible
                // and hides CTL and AIN.
                this.RadioButton_CTL_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (this_driver_version == "RMBL-502")
            {
                this.RadioButton_CTL_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (this_driver_version == "RMBL-503") 
            {
                this.RadioButton_CTL_Port.Visibility = System.Windows.Visibility.Hidden;
                this.RadioButton_AIN_Port.Visibility = System.Windows.Visibility.Hidden;
            }           
        }

        /// <summary>
        /// Runs when the window has loaded, before any choice can be made, and sends the first
        /// frame on the shared port; SerialPort.Write throws if the port is not open, and nothing
        /// here catches it.
        /// </summary>
        private void ChoiceWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.com1.NewLine = "/r/n";
            // RTS is set on the shared port object, so the setting stays in effect for the child
            // windows that receive the same port.
            this.com1.RtsEnable = true;
            // Frame layout used throughout: byte 0 is 0x55, byte 1 is a code, and bytes 2 to 9 are
            // 0xff; here the code is 0x55, the same frame ChoiceWindow_Unloaded sends.
            buf[0] = 0x55;
            buf[1] = 0x55;
            buf[2] = 0xff;
            buf[3] = 0xff;
            buf[4] = 0xff;
            buf[5] = 0xff;
            buf[6] = 0xff;
            buf[7] = 0xff;
            buf[8] = 0xff;
            buf[9] = 0xff;
            this.com1.Write(buf, 0, 10);
        }

        /// <summary>
        /// Only the first checked button in this else-if order is acted on; if none is checked, the
        /// click does nothing and no frame is sent. Each branch creates the child window with the
        /// shared port and version, hides this window without closing it, shows the child, then
        /// sends a frame carrying that branch's code.
        /// </summary>
        private void Button_Choice_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so comparing with true treats both false and null as
            // unchecked.
            if (RadioButton_PWM_Mode_1.IsChecked == true)
            {
                var pwm_mode_1_window = new PWM_Mode_1_Window(com1, this_driver_version);
                // Hide keeps this window object alive; ChoiceWindow_Unloaded, which ends the
                // process, is not called from here.
                this.Hide();
                pwm_mode_1_window.Show();
                // PWM mode 1 sends code 0x57, mode 2 sends 0x56 and mode 3 sends 0x4f, so the
                // codes do not follow the button order.
                buf[0] = 0x55;
                buf[1] = 0x57;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                // The write comes after Show returns, so if Write throws, the child window is
                // already open and this window stays hidden.
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_PWM_Mode_2.IsChecked == true)
            {
                var pwm_mode_2_window = new PWM_Mode_2_Window(com1, this_driver_version);
                this.Hide();
                pwm_mode_2_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x56;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_PWM_Mode_3.IsChecked == true)
            {
                var pwm_mode_3_window = new PWM_Mode_3_Window(com1, this_driver_version);
                this.Hide();
                pwm_mode_3_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x4f;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }

            else if (RadioButton_PWM_Current_Mode.IsChecked == true)
            {
                var pwm_current_mode_window = new PWM_Current_Mode_Window(com1, this_driver_version);
                this.Hide();
                pwm_current_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x54;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }

            else if (RadioButton_PWM_Velocity_Mode.IsChecked == true)
            {
                var pwm_velocity_mode_window = new PWM_Velocity_Mode_Window(com1, this_driver_version);
                this.Hide();
                pwm_velocity_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x58;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_PWM_Position_Mode.IsChecked == true)
            {
                var pwm_position_mode_window = new PWM_Position_Mode_Window(com1, this_driver_version);
                this.Hide();
                pwm_position_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x53;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_PWM_Velocity_Position_Mode.IsChecked == true)
            {
                var pwm_velocity_position_mode_window = new PWM_Velocity_Position_Mode_Window(com1, this_driver_version);
                this.Hide();
                pwm_velocity_position_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x59;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Current_Velocity_Mode.IsChecked == true)
            {
                // The constructor hides all three Current_* buttons for every driver version, so
                // the user cannot click them; these branches run only if such a button is checked
                // some other way.
                var current_velocity_mode_window = new Current_Velocity_Mode_Window(com1, this_driver_version);
                this.Hide();
                current_velocity_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x52;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Current_Position_Mode.IsChecked == true)
            {
                var current_position_mode_window = new Current_Position_Mode_Window(com1, this_driver_version);
                this.Hide();
                current_position_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x51;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Current_Velocity_Position_Mode.IsChecked == true)
            {
                var current_velocity_position_mode_window = new Current_Velocity_Position_Mode_Window(com1, this_driver_version);
                this.Hide();
                current_velocity_position_mode_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x50;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_FeedBack_Set.IsChecked == true)
            {
                var feedback_window = new FeedBackWindow(com1, this_driver_version);
                this.Hide();
                feedback_window.Show();
                // FeedBack, PID and Factory Reset all send code 0x5a, so the device receives an
                // identical frame for these three choices and only the window opened differs.
                buf[0] = 0x55;
                buf[1] = 0x5a;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_PID.IsChecked == true)
            {
                var pid_window = new PIDWindow(com1, this_driver_version);
                this.Hide();
                pid_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x5a;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Factory_Reset.IsChecked == true)
            {
                var factory_reset_window = new FactoryResetWindow(com1, this_driver_version);
                this.Hide();
                factory_reset_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x5a;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Stall_Protection.IsChecked == true)
            {
                // Stall protection sends code 0x4a; like every branch, it reuses buf and
                // overwrites all ten bytes before writing.
                var stall_window = new StallProtectionWindow(com1, this_driver_version);
                this.Hide();
                stall_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x4a;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_BaudRate.IsChecked == true)
            {
                var baudrate_window = new BaudRateSetWindow(com1, this_driver_version);
                this.Hide();
                baudrate_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x5e;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_CTL_Port.IsChecked == true)
            {
                // Some driver versions hide the CTL button in the constructor, so on those models
                // the user cannot reach this branch.
                var ctl_window = new CtlPortSetWindow(com1, this_driver_version);
                this.Hide();
                ctl_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x4e;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_AIN_Port.IsChecked == true)
            {
                // RMDS-101, 102, 103, 105, 106 and 301 and the three RMBL models hide the AIN
                // button, so of the listed versions only RMDS-104 shows it.
                var ain_window = new AinPortSetWindow(com1, this_driver_version);
                this.Hide();
                ain_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x4d;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Version_Info.IsChecked == true)
            {
                var version_window = new VersionInfoWindow(com1, this_driver_version);
                this.Hide();
                version_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x70;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Number.IsChecked == true)
            {
                // Only RMDS-105 hides this button, so every other version can reach this branch.
                var number_window = new NumberWindow(com1, this_driver_version);
                this.Hide();
                number_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x5b;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Download.IsChecked == true)
            {
                // The download window receives the same open port object as every other child, so
                // all traffic from here on uses this one connection.
                var download_window = new DownloadWindow(com1, this_driver_version);
                this.Hide();
                download_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x5f;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
            else if (RadioButton_Hall_Sensor.IsChecked == true)
            {
                // Only the RMBL models and unlisted versions leave the Hall button visible; every
                // listed RMDS version hides it.
                var hall_window = new HallWindow(com1, this_driver_version);
                this.Hide();
                hall_window.Show();
                buf[0] = 0x55;
                buf[1] = 0x75;
                buf[2] = 0xff;
                buf[3] = 0xff;
                buf[4] = 0xff;
                buf[5] = 0xff;
                buf[6] = 0xff;
                buf[7] = 0xff;
                buf[8] = 0xff;
                buf[9] = 0xff;
                this.com1.Write(buf, 0, 10);
            }
        }

        /// <summary>
        /// Runs when this window unloads: it resends the 0x55, 0x55 frame that ChoiceWindow_Loaded
        /// sent, then ends the whole process, which also closes every child window opened from
        /// here.
        /// </summary>
        private void ChoiceWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // If the shared port is no longer open by this point, Write throws before
            // Environment.Exit is reached.
            buf[0] = 0x55;
            buf[1] = 0x55;
            buf[2] = 0xff;
            buf[3] = 0xff;
            buf[4] = 0xff;
            buf[5] = 0xff;
            buf[6] = 0xff;
            buf[7] = 0xff;
            buf[8] = 0xff;
            buf[9] = 0xff;
            this.com1.Write(buf, 0, 10);
            // Environment.Exit ends the process with the current ExitCode, so no other open window
            // keeps the application running after this one unloads.
            Environment.Exit(Environment.ExitCode);
        }
    }
}
