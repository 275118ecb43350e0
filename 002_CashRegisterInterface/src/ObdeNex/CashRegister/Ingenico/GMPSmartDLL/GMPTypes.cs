/*
 * Declares the records and enums that the Ingenico register's GMP calls take and fill by
 * reference. A request record such as ST_ITEM, ST_PAYMENT_REQUEST or ST_INVIOCE_INFO goes in, and
 * the device's view of the open document comes back as an ST_TICKET. ST_ECHO and ST_GMP_PAIR_RESP
 * carry the Z number, the receipt number and the register serial that DisplayEcrStatus logs.
 * ST_TICKET and ST_PAYMENT are classes rather than structs, so a ticket handed on is shared rather
 * than copied, and its payment slots can be null.
 */
namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    /// <summary>
    /// Document type sent with FP3_TicketHeader. The ticket reports it back as a byte.
    /// </summary>
    public enum TTicketType
    {
        /// <summary>
        /// Values start at 1, so a ticketType of 0 matches none of these members.
        /// </summary>
        TProcessSale = 1,
        TInvoice = 2,
        TSurecdenLoyaltyRedeem = 3,
    };

    public enum EVasType
    {
        /// <summary>
        /// Only the first member has a value and the rest count on from it, so
        /// TLV_OKC_ASSIST_VAS_TYPE_ALL is 11. Inserting a member shifts every value after it.
        /// </summary>
        TLV_OKC_ASSIST_VAS_TYPE_ADISYON = 1,
        TLV_OKC_ASSIST_VAS_TYPE_IN_FLIGHT,
        TLV_OKC_ASSIST_VAS_TYPE_WORLDLINE,
        TLV_OKC_ASSIST_VAS_TYPE_OTHER,
        TLV_OKC_ASSIST_VAS_TYPE_AKTIFNOKTA,
        TLV_OKC_ASSIST_VAS_TYPE_MOBIL_ODEME,
        TLV_OKC_ASSIST_VAS_TYPE_OTOPARK,
        TLV_OKC_ASSIST_VAS_TYPE_YEMEKCEKI,
        TLV_OKC_ASSIST_VAS_TYPE_LOYALTY,
        TLV_OKC_ASSIST_VAS_TYPE_PAYMENT,
        TLV_OKC_ASSIST_VAS_TYPE_ALL,
    };

    public struct ST_BilgiFisleri
    {
    }

    public struct ST_ECHO
    {
        public uint ZNo;
        public uint FNo;
    }

    public struct ST_GMP_PAIR
    {
        public string szExternalDeviceBrand;
        public string szExternalDeviceModel;
        public string szExternalDeviceSerialNumber;
        public string szEcrSerialNumber;
        public string szProcOrderNumber;
        public string szProcDate;
        public string szProcTime;
    }

    public struct ST_GMP_PAIR_RESP
    {
        public string szEcrSerialNumber;
    }

    public struct ST_DEPARTMENT
    {
        public string szDeptName;
        public byte u8TaxIndex;
        public EItemUnitTypes iUnitType;
        public ulong u64Price;
        public ECurrency iCurrencyType;
        public ulong u64Limit;
        public byte bLuchVoucher;
    };

    public struct ST_EXCHANGE
    {
    }

    public struct ST_EXCHANGE_PROFILE
    {
    }

    public struct ST_PAYMENT_APPLICATION_INFO
    {
    }

    public struct ST_LOYALTY_SERVICE_INFO
    {
    }

    /// <summary>
    /// Amounts are in hundredths.
    /// </summary>
    public struct ST_ITEM
    {
        public byte type;
        public byte subType;
        public byte deptIndex;
        /// <summary>
        /// In hundredths, so 12.50 is sent as 1250. As a uint it cannot pass 4294967295, which is
        /// about 42.9 million.
        /// </summary>
        public uint amount;
        public ushort currency;
        public uint count;
        public byte unitType;
        public byte pluPriceIndex;
        public byte countPrecition;
        public string name;
        public string barcode;
    };

    public struct ST_SALEINFO
    {
    }

    public struct ST_INVIOCE_INFO
    {
        public byte source;
        public ulong amount;
        public ushort currency;
        public byte[] no;
        public byte[] date;
        public byte[] tck_no;
        public byte[] vk_no;
    };

    public struct ST_PAYMENT_REQUEST
    {
        public uint typeOfPayment;
        public uint subtypeOfPayment;
        public uint payAmount;
        public uint payAmountBonus;
        public ushort payAmountCurrencyCode;
        public ushort bankBkmId;
        public ushort numberOfinstallments;
        public uint transactionFlag;
        public byte[] rawData;
        public ushort rawDataLen;
        public string BankPaymentUniqueId;
    };

    public struct ST_CARD
    {
        public string pan;
    }

    public struct ST_PAYMENT_ERR_MESSAGE
    {
        public uint ErrorCode;
        public string ErrorMsg;
        public uint AppErrorCode;
        public string AppErrorMsg;
    }

    public struct ST_BANK_PAYMENT
    {
        public string bankName;
        public string authorizeCode;
        public ST_CARD stCard;
        public ST_PAYMENT_ERR_MESSAGE stPaymentErrMessage;
    }

    /// <summary>
    /// A class, so the empty slots of ST_TICKET.stPayment are null. A voided payment keeps its
    /// orgAmount and has a payAmount of 0.
    /// </summary>
    public class ST_PAYMENT
    {
        public uint payAmount;
        public uint orgAmount;
        /// <summary>
        /// A struct field, so it is always present. For a payment with no bank data, its strings
        /// are null and its codes are 0.
        /// </summary>
        public ST_BANK_PAYMENT stBankPayment;
    }

    /// <summary>
    /// The open document as the device reports it. Amounts are in hundredths; szTicketDate is
    /// yyMMdd and szTicketTime HHmm.
    /// </summary>
    public class ST_TICKET
    {
        public byte ticketType;
        public uint FNo;
        public uint ZNo;
        public string szTicketDate;
        public string szTicketTime;
        public uint TotalReceiptAmount;
        public uint TotalReceiptPayment;
        public uint KatkiPayiAmount;
        public uint KasaAvansAmount;
        public uint KasaPaymentAmount;
        public uint CashBackAmount;
        public uint invoiceAmount;
        public ushort totalNumberOfPayments;
        /// <summary>
        /// Created with 24 slots, so no more than 24 payments fit. Slots after the reported
        /// totalNumberOfPayments stay null.
        /// </summary>
        public ST_PAYMENT[] stPayment = new ST_PAYMENT[24];
        public ST_SALEINFO[] SaleInfo = new ST_SALEINFO[1];
    }
}
