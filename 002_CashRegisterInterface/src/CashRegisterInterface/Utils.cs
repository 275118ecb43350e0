using CashRegisterInterface.Conf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace CashRegisterInterface
{
    public class Utils
    {
        /// <summary>
        /// Upper case by Turkish rules (i becomes İ, ı becomes I), as the register prints names.
        /// </summary>
        public string FixTurkishUpperCase(string text)
        {
            return text.ToUpper(new CultureInfo("tr-TR"));
        }

        /// <summary>
        /// The first IPv4 address of this machine.
        /// </summary>
        public string GetIPAddress()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }

        public string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// The motherboard's serial number. Where WMI cannot be read, the machine name stands in,
        /// so the id still stays the same on the same machine.
        /// </summary>
        public string GetMBId()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject board in searcher.Get())
                    {
                        return Convert.ToString(board["SerialNumber"]);
                    }
                }
            }
            catch (Exception) { }
            return Environment.MachineName;
        }

        /// <summary>
        /// The register's payment type matched to the system's payment type; -1 when none is.
        /// </summary>
        public static int ConvertTypeSystemToCashRegisterMainType(int paymentType, List<CashRegisterPaymentTypeMap> matchs)
        {
            CashRegisterPaymentTypeMap map = matchs?.FirstOrDefault(m => m.paymentTypeID == paymentType);
            return map == null ? -1 : map.cashRegisterPaymentTypeID;
        }
    }
}
