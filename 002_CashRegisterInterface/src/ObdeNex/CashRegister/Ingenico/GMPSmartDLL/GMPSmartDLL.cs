/*
 * Declares the enums and plain structs that describe discounts, currencies, item units and
 * options, transaction flags, conditional steps, dates, report totals and device memory for a
 * fiscal cash register library. None of these types has behaviour; they only hold values. Most
 * enums give each member an explicit number, so a stored or passed value carries those numbers,
 * not the names. Some enums are single-bit masks that can be combined with bitwise OR, and others
 * are plain sequential codes. Structs nest into larger records: ST_Diger groups five
 * ST_OKC_BelgeTipi totals, and ST_FUNCTION_PARAMETERS carries two ST_FUNCTION_PARAMETERS_POINT
 * entries.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    #region Public Enums

    /// <summary>
    /// Values run from 1 to 4 and no member is 0, so default(DiscountSubtypes) is 0 and matches no
    /// name.
    /// </summary>
    public enum DiscountSubtypes
    {
        DICOUNT_SUBTYPE_BANKING_INDIRIM = 0x0001,
        DICOUNT_SUBTYPE_RECEIPT_INDIRIM = 0x0002,
        DICOUNT_SUBTYPE_BANKING_INDIRIM_MATRAHSIZ = 0x0003,
        DICOUNT_SUBTYPE_VAS_INDIRIM = 0x0004,
    };

    /// <summary>
    /// Supplies ST_CONDITIONAL_IF.id. It has no zero member, so an id left unset reads as 0 and has
    /// no name.
    /// </summary>
    public enum EConditionIds
    {
        GMP3_CONTITION_ID_PAYMENT_TOTAL_AMOUNT = 0x01,
        GMP3_CONTITION_ID_IS_TICKET_PAYMENT_COMPLETED = 0x02,
    };

    /// <summary>
    /// Members take the implicit values 0 to 4 in declaration order, so EIsEqual is 0 and is also
    /// the default. Inserting a member anywhere but the end would shift every later value.
    /// </summary>
    public enum EConditionTest
    {
        EIsEqual,
        EIsBigger,
        EIsEqualOrBigger,
        EIsSmaller,
        EIsEqualOrSmaller,
    };

    /// <summary>
    /// CURRENCY_NONE is 0, so it is also what a zero-initialized ECurrency field reads as.
    /// </summary>
    public enum ECurrency
    {
        CURRENCY_NONE = 0x00,
        CURRENCY_TL = 949,              // Turk Lirası
        CURRENCY_DOLAR = 840,           // Amerikan Doları
        CURRENCY_EU = 978,              // Euro
        CURRENCY_GPR = 826,             // Ingiliz Sterlini
    };

    /// <summary>
    /// The seven values run consecutively from 0xEF10 to 0xEF16, so only the low byte tells them
    /// apart.
    /// </summary>
    public enum EInfo
    {
        TLV_FUNC_INFO_DEVICE = 0xEF10,
        TLV_FUNC_INFO_FISCAL = 0xEF11,
        TLV_FUNC_INFO_FRAM = 0xEF12,
        TLV_FUNC_INFO_DB = 0xEF13,
        TLV_FUNC_INFO_DAILY = 0xEF14,
        TLV_FUNC_INFO_EVENT = 0xEF15,
        TLV_FUNC_INFO_EKU = 0xEF16,
    };

    public enum EInvoiceFlags
    {
        INVOICE_FLAG_IRSALIYE = 0x01,
    };

    /// <summary>
    /// Each value is a single bit, so options can be combined with OR. For example, 0x1000 | 0x2000
    /// gives 0x3000. The enum has no Flags attribute, so ToString prints such a combination as a
    /// number rather than as names.
    /// </summary>
    public enum EItemOptions
    {
        ITEM_OPTION_TAX_EXCEPTION_TAXLESS = 0x1000,              // VATTaxlessExceptFlag from OFM
        ITEM_TAX_EXCEPTION_VAT_INCLUDED_TO_PRICE = 0x2000,                    // VATIncludedExceptFlag from OFM
        ITEM_TAX_EXCEPTION_VAT_NOT_INCLUDED_TO_PRICE = 0x8000                // VATNoChangeExceptFlag from OFM
    };

    /// <summary>
    /// The two values are separate bits, so both can share one field. With both set, the field
    /// holds 3.
    /// </summary>
    public enum EItemPromotionType
    {
        ITEM_PROMOTION_DISCOUNT = 0x00000001,      // Item was discounted
        ITEM_PROMOTION_INCREASE = 0x00000002,      // Item was increased
    };

    /// <summary>
    /// Values come in blocks with gaps between them: 0–4, 11–14, 31–37, 51–62, 71–83 and 91–100.
    /// Casting an unlisted number such as 5 compiles but gives a value with no name.
    /// </summary>
    public enum EItemUnitTypes
    {
        ITEM_NONE = 0,                         // Miktar düzenlemesi yok. (adet)
        ITEM_NUMBER = 1,                       // Miktar birimi adet.
        ITEM_KILOGRAM = 2,                     // Miktar birimi kilogram.
        ITEM_GRAM = 3,                         // Miktar birimi gram.
        ITEM_LITRE = 4,                        // Miktar birimi litre.

        ITEM_DUZINE = 11,                      // Miktar birimi düzine.
        ITEM_DEMET = 12,                       // Miktar birimi demet.
        ITEM_KASA = 13,                        // Miktar birimi kasa.
        ITEM_BAG = 14,                         // Miktar birimi torba.

        ITEM_MILIGRAM = 31,                    // Miktar birimi miligram.
        ITEM_TON = 32,                         // Miktar birimi ton.
        ITEM_ONS = 33,                         // Miktar birimi ons.
        ITEM_DESIGRAM = 34,                    // Miktar birimi desigram.
        ITEM_SANTIGRAM = 35,                   // Miktar birimi santigram.
        ITEM_POUND = 36,                       // Miktar birimi pound.
        ITEM_KENTAL = 37,                      // Miktar birimi kantar.

        ITEM_METRE = 51,                       // Miktar birimi metre.
        ITEM_SANTIMETRE = 52,                  // Miktar birimi santimetre.
        ITEM_MILIMETRE = 53,                   // Miktar birimi milimetre.
        ITEM_DEKAMETRE = 54,                   // Miktar birimi dekametre.
        ITEM_HEKTAMETRE = 55,                  // Miktar birimi hektametre.
        ITEM_KILOMETRE = 56,                   // Miktar birimi kilometre.
        ITEM_DESIMETRE = 57,                   // Miktar birimi desimetre.
        ITEM_MIKRON = 58,                      // Miktar birimi mikron.
        ITEM_INC = 59,                         // Miktar birimi inc.
        ITEM_FOOT = 60,                        // Miktar birimi foot.
        ITEM_YARD = 61,                        // Miktar birimi yard.
        ITEM_MIL = 62,                         // Miktar birimi mil.

        ITEM_METREKUP = 71,                    // Miktar birimi metreküp.
        ITEM_DESIMETREKUP = 72,                // Miktar birimi desimetreküp.
        ITEM_SANTIMETREKUP = 73,               // Miktar birimi santimetreküp.
        ITEM_MILIMETREKUP = 74,                // Miktar birimi milimetreküp.
        ITEM_DEKALITRE = 75,                   // Miktar birimi dekalitre.
        ITEM_HEKTOLITRE = 76,                  // Miktar birimi hektolitre.
        ITEM_KILOLITRE = 77,                   // Miktar birimi kilolitre.
        ITEM_DESILITRE = 78,                   // Miktar birimi desilitre.
        ITEM_SANTILITRE = 79,                  // Miktar birimi santilitre.
        ITEM_MILILITRE = 80,                   // Miktar birimi mililitre.
        ITEM_INCKUP = 81,                      // Miktar birimi incKüp.
        ITEM_GALLON = 82,                      // Miktar birimi gallon.
        ITEM_BUSHEL = 83,                      // Miktar birimi bushel.

        ITEM_METREKARE = 91,                   // Miktar birimi metrekare.
        ITEM_DEKAMETREKARE = 92,               // Miktar birimi dekametrekare.
        ITEM_AR = 93,                          // Miktar birimi ar.
        ITEM_KILOMETREKARE = 94,               // Miktar birimi kilometrekare.
        ITEM_DESIMETREKARE = 95,               // Miktar birimi desimetrekare.
        ITEM_SANTIMETREKARE = 96,              // Miktar birimi santimetrekare.
        ITEM_MILIMETREKARE = 97,               // Miktar birimi milimetrekare.
        ITEM_DONUM = 98,                       // Miktar birimi donum.
        ITEM_HEKTAR = 99,                      // Miktar birimi hektar.
        ITEM_INCKARE = 100,                    // Miktar birimi incKare.
    };

    /// <summary>
    /// The 8 bytes are 4 for DateTime and 2 each for ZNo and FNo. Both UInt16 fields land on 2-byte
    /// boundaries after the uint, so sequential layout adds no padding. DateTime here is a uint
    /// field, not System.DateTime.
    /// </summary>
    public struct EKU_INI_CLS_t // 8 Bytes
    {
        public uint DateTime;
        public UInt16 ZNo;
        public UInt16 FNo;
    };

    /// <summary>
    /// EKU_STATUS_VIRGIN is 0, so it is what a zero-initialized status field reads as.
    /// </summary>
    public enum EKU_STATUS_t
    {
        EKU_STATUS_VIRGIN = 0,
        EKU_STATUS_ACTIVE = 1,
        EKU_STATUS_CLOSED = 2,
        EKU_STATUS_UNDEFINED = 3,
    };

    /// <summary>
    /// TRANSACTION_FISCAL_TYPE_SALE is 0, so an uninitialized value of this type reads as a sale.
    /// </summary>
    public enum ETransactionFiscalType
    {
        TRANSACTION_FISCAL_TYPE_SALE = 0,                   // Fiş hareketi.
        TRANSACTION_FISCAL_TYPE_REFUND = 1,                 // İade hareketi.
        TRANSACTION_FISCAL_TYPE_VOID = 2,                   // İptal hareketi.
        TRANSACTION_FISCAL_TYPE_NON_FISCAL_SALE = 3,        // Mali olmayan hareket.
        TRANSACTION_FISCAL_TYPE_INFO = 4                    // Bilgi içerir.
    };

    /// <summary>
    /// Every member is a distinct single bit, so several can share one 32-bit value and be tested
    /// with &amp;. For example, FLG_XTRANS_GMP3 | FLG_XTRANS_FROM_FILE is 0x6. The largest member,
    /// 0x00200000, is bit 21, well inside int range.
    /// </summary>
    public enum ETransactionFlags
    {
        FLG_XTRANS_GMP3 = 0x00000002,
        FLG_XTRANS_FROM_FILE = 0x00000004,

        FLG_XTRANS_TAXFREE_PARAMETERS_SET = 0x00000100,
        FLG_XTRANS_TICKETTING_EXISTS = 0x00000200,

        FLG_XTRANS_FULL_RCPT_CANCEL = 0x00001000,
        FLG_XTRANS_NONEY_COLLECTION_EXISTS = 0x00002000,
        FLG_XTRANS_TAXLESS_ITEM_EXISTS = 0x00004000,

        FLG_XTRANS_INVOICE_PARAMETERS_SET = 0x00008000,

        FLG_XTRANS_TICKET_HEADER_PRINTED = 0x00020000,
        FLG_XTRANS_TICKET_TOTALS_AND_PAYMENTS_PRINTED = 0x00040000,
        FLG_XTRANS_TICKET_FOOTER_BEFORE_MF_PRINTED = 0x00080000,
        FLG_XTRANS_TICKET_FOOTER_MF_PRINTED = 0x00100000,
        FLG_XTRANS_ONLINE_INVOICE_PARAMETERS_SET = 0x00200000,
    };

    public enum ETypeOfMatrahsiz
    {
        MATRAHSIZ_TYPE_ILAC = 0x01,
        MATRAHSIZ_TYPE_MUAYANE = 0x02,
        MATRAHSIZ_TYPE_MUAYANE_RECETE = 0x03,
        MATRAHSIZ_TYPE_INVOICE_COLLECTION = 0x04,
    };

    /// <summary>
    /// Being internal, this enum is visible only inside its own assembly. Despite BIT in many
    /// names, the values are the consecutive integers 1 to 40, not separate bits. OR-ing two
    /// members can therefore give a third: PARAM_YUKLE (1) | Z_RAPOR (2) is 3, the value of
    /// X_RAPOR.
    /// </summary>
    internal enum FunctionFlags
    {
        GMP_EXT_DEVICE_FUNC_BIT_PARAM_YUKLE = 1,
        GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR = 2,
        GMP_EXT_DEVICE_FUNC_BIT_X_RAPOR = 3,
        GMP_EXT_DEVICE_FUNC_BIT_MALI_RAPOR = 4,
        GMP_EXT_DEVICE_FUNC_BIT_EKU_RAPOR = 5,
        GMP_EXT_DEVICE_FUNC_BIT_MALI_KUMULATIF = 6,
        GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR_GONDER = 7,
        GMP_EXT_DEVICE_FUNC_BIT_KASIYER_SEC = 8,
        GMP_EXT_DEVICE_FUNC_BIT_KASIYER_LOGOUT = 9,
        GMP_EXT_DEVICE_FUNC_BIT_AVANS = 10,
        GMP_EXT_DEVICE_FUNC_BIT_ODEME = 11,
        GMP_EXT_DEVICE_FUNC_BIT_CEKMECE_ACMA = 12,
        GMP_EXT_DEVICE_FUNC_READ_CARD = 13,
        GMP_EXT_DEVICE_FUNC_GET_CARD_PUAN = 14,
        GMP_EXT_DEVICE_FUNC_BIT_BANKA_GUN_SONU = 15,
        GMP_EXT_DEVICE_FUNC_BIT_BANKA_PARAM_YUKLE = 16,
        GMP_EXT_DEVICE_FUNC_BANKA_IADE = 17,
        GMP_EXT_DEVICE_FUNC_GET_UNIQUE_ID_LIST = 18,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_FIS_KOPYA = 19,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_KOPYA = 20,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_IKI_Z_ARASI = 21,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_IKI_TARIH_ARASI = 22,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_FISTEN_FISE = 23,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_Z_KOPYA = 24,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_DETAIL = 25,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SUMMARY = 26,
        GMP_EXT_DEVICE_FUNC_CHANGE_RECEIPT_HEADER = 27,
        GMP_EXT_DEVICE_FUNC_BANKA_IPTAL = 28,
        GMP_EXT_DEVICE_FUNC_KASIYER_TANIMLA = 29,
        GMP_EXT_DEVICE_FUNC_TRANS_INQUERY = 30,
        GMP_EXT_DEVICE_FUNC_TRANS_STATUS = 31,
        GMP_EXT_DEVICE_FUNC_CREATE_UNIQUE_ID = 32,
        GMP_EXT_DEVICE_FUNC_LOAD_BACKGROUND_TO_FRONT = 33,  // For changing Screen Background color to requested color.
        GMP_EXT_DEVICE_FUNC_LOYALTY_IDENTIFICATION = 34,  // it's used for checking/getting information from loyalty card
        GMP_EXT_DEVICE_FUNC_GET_INVOICE_INFO = 35,  // it's used to get e-invoice/e-document PDF or info in Hugin mode
        GMP_EXT_DEVICE_FUNC_PAYMENT_VAS_IPTAL = 36,  // VAS IPTAL
        GMP_EXT_DEVICE_FUNC_CHECK_PAYMENT_STATUS = 37,  // Check the status of the payment
        GMP_EXT_DEVICE_FUNC_BIT_AYLIK_RAPOR_GONDER = 38,  // Send a montly report
        GMP_EXT_DEVICE_FUNC_NTP_CHECK = 39,  // Check Time Server connection, if not connected retry.
        GMP_EXT_DEVICE_FUNC_PAPER_EJECT = 40,
    };

    #endregion

    #region Structure Definitions

    public struct ST_BilgiFisi
    {
        public string Adedi;
        public string ToplamTutari;
    }

    /// <summary>
    /// Pairs a condition id and a comparison from EConditionTest with a 64-bit test value. It also
    /// holds two 16-bit values named for the true and false outcomes.
    /// </summary>
    public struct ST_CONDITIONAL_IF
    {
        public EConditionIds id;
        public EConditionTest eTestFormule;
        public ulong ui64TestValue;
        public UInt16 IfTrue_GOTO;
        public UInt16 IfFalse_GOTO;
    }

    /// <summary>
    /// The field order is day, month, year, the reverse of ST_DATE_TIME, so the two structs do not
    /// share a layout. year is a ushort, wide enough for four-digit years.
    /// </summary>
    public struct ST_DATE
    {
        public byte day;
        public byte month;
        public ushort year;
    };

    /// <summary>
    /// The 7 is the sum of the field sizes: 2 for year and one byte each for the other five fields.
    /// </summary>
    public struct ST_DATE_TIME // 7 BYTES
    {
        public ushort year;
        public byte month;
        public byte day;
        public byte hour;
        public byte minute;
        public byte second;
    };

    /// <summary>
    /// Groups five ST_OKC_BelgeTipi records, each made of three string totals.
    /// </summary>
    public struct ST_Diger
    {
        public ST_OKC_BelgeTipi stFatura;
        public ST_OKC_BelgeTipi stSMM;
        public ST_OKC_BelgeTipi stGiderPusulasi;
        public ST_OKC_BelgeTipi stMM;
        public ST_OKC_BelgeTipi stBilet;
    }
    /// <summary>
    /// fileSize is a signed int, so the largest size it can hold is 2,147,483,647.
    /// </summary>
    public struct ST_FILE
    {
        public string fileName;
        public int fileSize;
    }

    /// <summary>
    /// Holds a password pair and two ST_FUNCTION_PARAMETERS_POINT values, start and finish. Each
    /// point carries a ZNo, an FNo, a date and a time.
    /// </summary>
    public struct ST_FUNCTION_PARAMETERS
    {
        public uint EKUNo;
        public ST_FUNCTION_PARAMETERS_PASSWORD Password;
        public ST_FUNCTION_PARAMETERS_POINT start;
        public ST_FUNCTION_PARAMETERS_POINT finish;
    }

    public struct ST_FUNCTION_PARAMETERS_PASSWORD
    {
        public string supervisor;
        public string cashier;
    }

    public struct ST_FUNCTION_PARAMETERS_POINT
    {
        public uint ZNo;
        public uint FNo;
        public ST_DATE date;
        public ST_TIME time;
    }

    /// <summary>
    /// Amounts and the rate are held as strings, so no numeric range or rounding applies at this
    /// level.
    /// </summary>
    public struct ST_KDV_Grubu
    {
        public string VergiToplamTutari;
        public string VergiOrani;
        public string VergiToplamKDV;
    }

    public struct ST_OKC_Belge
    {
        public ST_OKC_BelgeTipi stOKCFisi;
        public ST_BilgiFisleri stBilgiFisleri;
        public ST_Diger stDiger;
    }

    /// <summary>
    /// Count and totals are strings, like those in ST_KDV_Grubu, so their format is not checked
    /// here.
    /// </summary>
    public struct ST_OKC_BelgeTipi
    {
        public string ToplamAdedi;
        public string KDV_Toplami;
        public string SatisTutariToplami;
    }

    public struct ST_PLU_GROUP_RECORD
    {
        public uint groupId;
        public uint groupFlag;
        public string name;
    };

    /// <summary>
    /// Serializable lets the struct pass through .NET serialization. MarshalAs U2 fixes taxRate at
    /// two bytes when it is marshaled to unmanaged code.
    /// </summary>
    [Serializable]
    public struct ST_TAX_RATE
    {
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 taxRate;
    };

    public struct ST_TIME
    {
        public byte hour;
        public byte minute;
        public byte second;
    };

    /// <summary>
    /// Six signed 64-bit totals. As longs, they can hold negative values.
    /// </summary>
    public struct Z_invoice
    {
        public long TotalAmount;
        public long classicTotalAmount;
        public long e_invoiceTotalAmount;
        public long e_archiveTotalAmount;
        public long creditTotalAmount;
        public long cashTotalAmount;
    };

    /// <summary>
    /// Z_invoiceSale, Z_refund and Z_sale have the same fields in the same order: two UInt16
    /// values, then two longs. Under default sequential marshaling the longs start at offset 8,
    /// after 4 bytes of padding, for 24 bytes in all.
    /// </summary>
    public struct Z_invoiceSale
    {
        public UInt16 KoltukSayisi;
        public UInt16 reserved;
        public long totalAmount;
        public long totalTax;
    };

    public struct Z_refund
    {
        public UInt16 KoltukSayisi;
        public UInt16 reserved;
        public long totalAmount;
        public long totalTax;
    };

    public struct Z_sale
    {
        public UInt16 KoltukSayisi;
        public UInt16 reserved;
        public long totalAmount;
        public long totalTax;
    };


    /// <summary>
    /// These amounts are unsigned 64-bit, so unlike the Z_invoice totals they cannot be negative.
    /// </summary>
    public struct Z_trKarekod
    {
        public ulong cardAmount;
        public ulong fastAmount;
        public ulong mobileAmount;
        public ulong otherAmount;
    };

    /// <summary>
    /// Four single-byte fields make a 4-byte struct with no padding.
    /// </summary>
    public struct FISCAL_INTEGRITY_t
    {
        public byte Fiscal;
        public byte Event;
        public byte Daily;
        public byte RFU;
    };

    /// <summary>
    /// ID is an array reference, so copying the struct copies only the reference, and both copies
    /// share one byte array. Size is a separate ushort that nothing here ties to ID.Length.
    /// </summary>
    public struct MEMORY_INFO_t
    {
        public byte[] ID;
        public ushort Size;
    }
    #endregion
}
