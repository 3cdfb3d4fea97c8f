using System.IO.Ports;

namespace CalvoVel
{
    /// <summary>
    /// PWM Mode 3: the PWM_Mode_1_Window with code 0x4F.
    /// </summary>
    public class PWM_Mode_3_Window : PWM_Mode_1_Window
    {
        public PWM_Mode_3_Window(SerialPort comx, string driver_version) : base(comx, 0x4F, "PWM模式3")
        {
        }
    }
}
