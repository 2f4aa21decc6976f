using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The device's unique id for this application, as the user quotes it to get a licence.
    /// </summary>
    public static class DeviceID
    {
        [DllImport("coredll.dll")]
        private static extern int GetDeviceUniqueID(byte[] appData, int cbAppData, int version, byte[] output, ref int cbOutput);

        /// <summary>
        /// The 20 bytes the device gives for this application's name, in hexadecimal.
        /// </summary>
        public static string GetDeviceID()
        {
            byte[] appData = Encoding.ASCII.GetBytes("ThrottleLauncher");
            byte[] id = new byte[20];
            int size = id.Length;
            if (GetDeviceUniqueID(appData, appData.Length, 1, id, ref size) != 0)
                return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < size; i++)
                sb.Append(id[i].ToString("X2"));
            return sb.ToString();
        }
    }
}
