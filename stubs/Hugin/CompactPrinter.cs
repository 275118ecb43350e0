// Stand-in for the printer classes of the register vendor's SDK (Hugin.POS.CompactPrinter.FP300) and
// for the register itself, with only what 002's Providers/Hugin/Hugin.cs calls. Every command answers
// "code|sequence|fields..." (a department, VAT rate or credit: "code|slot|fields...") with the codes
// of Hugin.cs's ErrorCode, from the state that the commands build up in an in-memory register, one
// per connection address, kept for the life of the process.
using Hugin.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

namespace Hugin.POS.CompactPrinter.FP300
{
    public enum IPProtocol { TCP }

    public class DeviceInfo
    {
        public IPAddress IP { get; set; }
        public IPProtocol IPProtocol { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public int Port { get; set; }
        public string TerminalNo { get; set; }
        public string Version { get; set; }
        public string SerialNum { get; set; }
    }

    public interface ICompactPrinter
    {
        string FiscalRegisterNo { get; set; }
        int PrinterBufferSize { get; }
        bool Connect(object comm, DeviceInfo info);
        void SetCommObject(object comm);
        string CheckPrinterStatus();
        string GetSalesInfo();
        string GetDepartment(int id);
        string GetVATRate(int id);
        string GetCreditInfo(int id);
        string SetVATRate(int id, decimal rate);
        string SetDepartment(int id, string name, int vatId, decimal price, int weighable);
        string SetCreditInfo(int id, string name);
        string PrintXReport(int type);
        string PrintZReport();
        string PrintPeriodicDateReport(DateTime first, DateTime last, int copy, bool detail);
        string GetLastDocumentInfo(bool zReport);
        string GetLastLog();
        string PrintDocumentHeader();
        string PrintDocumentHeader(int docType, string tckvkn, string docSerial, DateTime issueDate);
        string PrintItem(int pluNo, decimal quantity, decimal price, string name, string barcode, int deptId, int weighable);
        string Void(int index, decimal quantity);
        string PrintPayment(int type, int index, decimal amount);
        string GetEFTAuthorisation(decimal amount, int installment, string cardNumber);
        string VoidPayment(int sequenceNo);
        string VoidReceipt();
        string PrintRemarkLine(string[] lines);
        string CloseReceipt(bool slipCopy);
    }

    /// <summary>State of one register: definitions, counters and the open document.</summary>
    internal class Register
    {
        private static readonly Dictionary<string, Register> all = new Dictionary<string, Register>();
        internal static Register At(string address)
        {
            lock (all)
            {
                if (!all.TryGetValue(address, out Register r)) all[address] = r = new Register();
                return r;
            }
        }

        private int sequence, lastCode;
        internal readonly Dictionary<int, decimal> vat = new Dictionary<int, decimal>();
        internal readonly Dictionary<int, object[]> departments = new Dictionary<int, object[]>();
        internal readonly Dictionary<int, string> credits = new Dictionary<int, string>();
        internal int version, receiptNo, zNo, documentsSinceZ;
        internal DateTime zDate = DateTime.Today;
        internal readonly List<DateTime> zDates = new List<DateTime>();
        internal decimal dailyTotal;
        internal bool open;
        internal string fiscalNo;
        // Item amounts by position (null once voided) and payments by sequence number.
        internal readonly List<decimal?> items = new List<decimal?>();
        internal readonly Dictionary<int, decimal> payments = new Dictionary<int, decimal>();
        internal decimal Total { get { return items.Sum(i => i ?? 0); } }
        internal decimal Paid { get { return payments.Values.Sum(); } }

        internal string Reply(int code, params object[] fields) { return Slot(code, ++sequence, fields); }

        /// <summary>A definition's reply: field 1 carries the slot asked for, where a reply carries its sequence.</summary>
        internal string Slot(int code, int slot, params object[] fields)
        {
            lastCode = code;
            return string.Join("|", new object[] { code, slot }.Concat(fields).Select(f => Convert.ToString(f, CultureInfo.InvariantCulture)));
        }

        internal string LastLog() { return Reply(0, lastCode); }

        /// <summary>A register pairs only under the fiscal number of its first pairing.</summary>
        internal bool Pair(string no) { if (fiscalNo == null) fiscalNo = no; return fiscalNo == no; }
    }

    public class CompactPrinter : ICompactPrinter
    {
        private TCPConnection comm;

        public string FiscalRegisterNo { get; set; }
        public int PrinterBufferSize { get { return 4096; } }

        public bool Connect(object comm, DeviceInfo info)
        {
            SetCommObject(comm);
            return this.comm != null && this.comm.IsOpen && R.Pair(FiscalRegisterNo);
        }

        public void SetCommObject(object comm)
        {
            this.comm = comm as TCPConnection;
        }

        /// <summary>The register behind the connection; a closed connection throws, as a lost link does.</summary>
        private Register R
        {
            get
            {
                if (comm == null || !comm.IsOpen) throw new IOException("Yazarkasa bağlantısı kapalı");
                return Register.At(comm.Address);
            }
        }

        public string CheckPrinterStatus() { var r = R; return r.Reply(0, r.open ? 1 : 0); }

        public string GetSalesInfo()
        {
            var r = R;
            return r.Reply(0, r.receiptNo, r.zNo, r.dailyTotal, r.zDate.ToString("yyyy-MM-dd"), r.version);
        }

        public string GetDepartment(int id) { var r = R; return r.departments.TryGetValue(id, out object[] d) ? r.Slot(0, id, d) : r.Slot(72, id); }
        public string GetVATRate(int id) { var r = R; return r.vat.TryGetValue(id, out decimal v) ? r.Slot(0, id, v) : r.Slot(71, id); }
        public string GetCreditInfo(int id) { var r = R; return r.credits.TryGetValue(id, out string c) ? r.Slot(0, id, c) : r.Slot(74, id); }

        /// <summary>Refused (ERR_HAS_SALE) unless the last document is a Z report.</summary>
        public string SetVATRate(int id, decimal rate)
        {
            var r = R;
            if (r.open || r.documentsSinceZ > 0) return r.Reply(92);
            r.vat[id] = rate;
            r.version++;
            return r.Reply(0);
        }

        public string SetDepartment(int id, string name, int vatId, decimal price, int weighable)
        {
            var r = R;
            if (!r.vat.ContainsKey(vatId)) return r.Reply(71);
            r.departments[id] = new object[] { name, vatId, price, weighable };
            r.version++;
            return r.Reply(0);
        }

        public string SetCreditInfo(int id, string name)
        {
            var r = R;
            r.credits[id] = name;
            r.version++;
            return r.Reply(0);
        }

        public string PrintXReport(int type) { var r = R; return r.open ? r.Reply(3) : r.Reply(0, r.documentsSinceZ, r.dailyTotal); }

        public string PrintZReport()
        {
            var r = R;
            if (r.open) return r.Reply(3);
            r.zNo++;
            r.zDates.Add(r.zDate = DateTime.Today);
            r.receiptNo = r.documentsSinceZ = 0;
            r.dailyTotal = 0;
            return r.Reply(0, r.zNo);
        }

        public string PrintPeriodicDateReport(DateTime first, DateTime last, int copy, bool detail)
        {
            var r = R;
            if (r.open) return r.Reply(3);
            if (first > last) return r.Reply(5);
            int count = r.zDates.Count(d => d >= first.Date && d <= last.Date);
            return count == 0 ? r.Reply(77) : r.Reply(0, count);
        }

        public string GetLastDocumentInfo(bool zReport) { var r = R; return zReport ? r.Reply(0, r.zNo, r.zDate.ToString("yyyy-MM-dd")) : r.Reply(0, r.receiptNo); }
        public string GetLastLog() { return R.LastLog(); }

        public string PrintDocumentHeader() { return PrintDocumentHeader(0, null, null, DateTime.Today); }

        public string PrintDocumentHeader(int docType, string tckvkn, string docSerial, DateTime issueDate)
        {
            var r = R;
            if (r.open) return r.Reply(3);
            r.open = true;
            r.items.Clear();
            r.payments.Clear();
            return r.Reply(0, ++r.receiptNo);
        }

        /// <summary>Items only before the payment starts, on a defined department, at most 128 per receipt.</summary>
        public string PrintItem(int pluNo, decimal quantity, decimal price, string name, string barcode, int deptId, int weighable)
        {
            var r = R;
            if (!r.open || r.payments.Count > 0) return r.Reply(3);
            if (r.items.Count >= 128) return r.Reply(52);
            if (quantity <= 0) return r.Reply(53);
            if (!r.departments.ContainsKey(deptId)) return r.Reply(72);
            r.items.Add(quantity * price);
            return r.Reply(0, r.Total);
        }

        /// <summary>Voids the line at a position; the other lines keep theirs.</summary>
        public string Void(int index, decimal quantity)
        {
            var r = R;
            if (!r.open || r.payments.Count > 0) return r.Reply(3);
            if (index < 0 || index >= r.items.Count || r.items[index] == null) return r.Reply(54);
            r.items[index] = null;
            return r.Reply(0, r.Total);
        }

        /// <summary>Type 0 is cash, type 1 a credit on a defined slot; at most 10 payments per receipt.</summary>
        public string PrintPayment(int type, int index, decimal amount)
        {
            var r = R;
            if (type == 1 && !r.credits.ContainsKey(index)) return r.Reply(74);
            return type == 0 || type == 1 ? Pay(r, amount) : r.Reply(57);
        }

        /// <summary>
        /// Installment and cardNumber are ignored and no card terminal is involved. The amount is
        /// booked as one more payment, whereas the real printer asks the bank application for an
        /// authorisation first.
        /// </summary>
        public string GetEFTAuthorisation(decimal amount, int installment, string cardNumber) { return Pay(R, amount); }

        private static string Pay(Register r, decimal amount)
        {
            if (!r.open || r.items.Count == 0) return r.Reply(3);
            if (r.payments.Count >= 10) return r.Reply(58);
            if (amount <= 0) return r.Reply(57);
            int sequenceNo = r.payments.Count == 0 ? 0 : r.payments.Keys.Max() + 1;
            r.payments[sequenceNo] = amount;
            return r.Reply(0, sequenceNo, r.Total - r.Paid);
        }

        public string VoidPayment(int sequenceNo)
        {
            var r = R;
            if (!r.open || !r.payments.Remove(sequenceNo)) return r.Reply(54);
            return r.Reply(0, r.Total - r.Paid);
        }

        /// <summary>Refused (ERR_INVALID_STATE) once a payment has started.</summary>
        public string VoidReceipt()
        {
            var r = R;
            if (!r.open || r.payments.Count > 0) return r.Reply(3);
            r.open = false;
            r.documentsSinceZ++;
            return r.Reply(0, r.receiptNo);
        }

        /// <summary>
        /// The lines are neither printed nor kept; only the open-document check is made, while the
        /// real printer prints them on the receipt.
        /// </summary>
        public string PrintRemarkLine(string[] lines) { var r = R; return r.open ? r.Reply(0) : r.Reply(3); }

        /// <summary>Closes only a receipt paid in full.</summary>
        public string CloseReceipt(bool slipCopy)
        {
            var r = R;
            if (!r.open || r.payments.Count == 0 || r.Paid < r.Total) return r.Reply(3);
            r.open = false;
            r.documentsSinceZ++;
            r.dailyTotal += r.Total;
            return r.Reply(0, r.receiptNo, r.Paid - r.Total);
        }
    }
}
