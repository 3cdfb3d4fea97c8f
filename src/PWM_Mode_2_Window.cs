using System.IO.Ports;

namespace CalvoVel
{
    /// <summary>
    /// PWM Mode 2: the PWM_Mode_1_Window with code 0x56.
    /// </summary>
    public class PWM_Mode_2_Window : PWM_Mode_1_Window
    {
        public PWM_Mode_2_Window(SerialPort comx, string driver_version) : base(comx, 0x56, "PWM模式2")
        {
        }
    }
}
