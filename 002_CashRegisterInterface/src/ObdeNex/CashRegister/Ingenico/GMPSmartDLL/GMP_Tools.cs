using CashRegisterInterface.Conf;
using System;
using System.Text;

namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    public static class GMP_Tools
    {
        /// <summary>
        /// Text from the library's byte buffers, in the encoding the library writes them.
        /// </summary>
        public static string SetEncoding(byte[] data)
        {
            return Encoding.Default.GetString(data);
        }

        /// <summary>
        /// The bytes as hex digits, for example {0x1A, 0x2B} gives "1A2B".
        /// </summary>
        public static string GetStringFromBytes(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }
    }

    public static class ErrorClass
    {
        /// <summary>
        /// The library's message for the code, written to the log. Success gives an empty text.
        /// </summary>
        public static string DisplayErrorMessage(uint errorCode)
        {
            if (errorCode == GMPSmartDLL.FPTR_SUCCESS)
            {
                return "";
            }
            byte[] error = new byte[256];
            GMPSmartDLL.GetErrorMessage(errorCode, error);
            string message = GMP_Tools.SetEncoding(error).Replace("\0", "");
            Config.log("Yazarkasa hata kodu " + errorCode + " : " + message);
            return message;
        }
    }

    public static class ParserClass
    {
        /// <summary>
        /// Writes the paired register and its Z and receipt numbers to the log.
        /// </summary>
        public static void DisplayEcrStatus(ST_GMP_PAIR_RESP pairingResp, ST_ECHO stEcho)
        {
            Config.log("Yazarkasa " + pairingResp.szEcrSerialNumber + " Z No: " + stEcho.ZNo + " Fiş No: " + stEcho.FNo);
        }
    }
}
