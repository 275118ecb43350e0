// Stand-in for the Ingenico register behind the GMP library: the in-memory device that the
// GMPSmartDLL and Json_GMPSmartDLL stand-ins share (interface, open transaction, F and Z numbers,
// departments and tax rates). Not part of the vendor library's surface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    internal static class GmpDevice
    {
        public const uint ERR_NO_INTERFACE = 0xF001;
        public const uint ERR_NO_TRANSACTION = 0xF002;
        public const uint ERR_ABOVE_DUE = 0xF003;
        public const uint ERR_NO_PAYMENT = 0xF004;
        public const uint ERR_PAYMENT_EXISTS = 0xF005;
        public const uint ERR_NOT_PAID = 0xF006;
        // The code Ingenico.SetDefaultConfig reports when it has no password to send.
        public const uint ERR_PASSWORD = 61451;

        public static readonly Dictionary<uint, string> Messages = new Dictionary<uint, string>
        {
            { ERR_NO_INTERFACE, "Yazarkasa arayüzü bulunamadı" },
            { ERR_NO_TRANSACTION, "Açık işlem bulunamadı" },
            { ERR_ABOVE_DUE, "Tutar kalan tutardan fazla" },
            { ERR_NO_PAYMENT, "Ödeme bulunamadı" },
            { ERR_PAYMENT_EXISTS, "Fişte ödeme varken iptal yapılamaz" },
            { ERR_NOT_PAID, "Ödeme tamamlanmadı" },
            { ERR_PASSWORD, "Şifre hatalı" },
        };

        public static string XmlFilePath;
        public static uint InterfaceHandle;
        private static uint lastInterfaceHandle;
        public static string EcrSerialNumber;
        public static uint ZReports;
        public static uint LastFNo;
        public static ST_DEPARTMENT[] Departments = new ST_DEPARTMENT[0];
        // The table the register comes with: slots 0 to 3 at 0 %, 1 %, 10 % and 20 %, in hundredths.
        public static ST_TAX_RATE[] TaxRates = new ushort[] { 0, 100, 1000, 2000 }.Select(rate => new ST_TAX_RATE { taxRate = rate }).ToArray();
        private static ulong lastHandle;
        public static Transaction Open;

        public class Transaction
        {
            public ulong Handle;
            public ulong OptionFlags;
            public byte TicketType;
            public uint FNo;
            public uint ZNo;
            public string Date;
            public string Time;
            public uint Total;
            public uint Invoice;
            public int ItemCount;
            public List<ST_PAYMENT> Payments = new List<ST_PAYMENT>();
            public uint Paid { get { return (uint)Payments.Sum(p => p.payAmount); } }
            public uint Due { get { return Total - Paid; } }
        }

        /// <summary>
        /// One interface, listed while the settings file named by SetXmlFilePath exists.
        /// </summary>
        public static uint ListInterface()
        {
            if (XmlFilePath == null || !File.Exists(XmlFilePath))
            {
                InterfaceHandle = 0;
            }
            else if (InterfaceHandle == 0)
            {
                InterfaceHandle = ++lastInterfaceHandle;
            }
            return InterfaceHandle;
        }

        public static uint Check(uint hInt)
        {
            return hInt != 0 && hInt == InterfaceHandle ? 0 : ERR_NO_INTERFACE;
        }

        public static uint Check(uint hInt, ulong hTrx)
        {
            if (Check(hInt) != 0)
            {
                return ERR_NO_INTERFACE;
            }
            return Open != null && hTrx == Open.Handle ? 0 : ERR_NO_TRANSACTION;
        }

        /// <summary>
        /// A transaction left open on the device is resumed, otherwise a new one starts with the
        /// next receipt number of the current Z.
        /// </summary>
        public static ulong Start()
        {
            if (Open == null)
            {
                Open = new Transaction { Handle = ++lastHandle, FNo = LastFNo + 1, ZNo = ZReports + 1, Date = DateTime.Now.ToString("yyMMdd"), Time = DateTime.Now.ToString("HHmm") };
            }
            return Open.Handle;
        }

        /// <summary>
        /// A receipt that sold items takes its receipt number; an unpaid one stays open.
        /// </summary>
        public static uint Close()
        {
            if (Open.Paid < Open.Total)
            {
                return ERR_NOT_PAID;
            }
            if (Open.ItemCount > 0)
            {
                LastFNo = Open.FNo;
            }
            Open = null;
            return 0;
        }

        public static void ZReport()
        {
            ZReports++;
            LastFNo = 0;
        }

        public static ST_TICKET Ticket()
        {
            ST_TICKET ticket = new ST_TICKET
            {
                ticketType = Open.TicketType,
                FNo = Open.FNo,
                ZNo = Open.ZNo,
                szTicketDate = Open.Date,
                szTicketTime = Open.Time,
                TotalReceiptAmount = Open.Total,
                TotalReceiptPayment = Open.Paid,
                invoiceAmount = Open.Invoice,
                totalNumberOfPayments = (ushort)Open.Payments.Count
            };
            Open.Payments.CopyTo(0, ticket.stPayment, 0, Math.Min(Open.Payments.Count, ticket.stPayment.Length));
            return ticket;
        }
    }
}
