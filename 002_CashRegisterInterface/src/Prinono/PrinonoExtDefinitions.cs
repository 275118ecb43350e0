/*
 * Defines the enums and structs used with the Prinono extension: measurement units, invoice,
 * payment and sale types, error codes with grouped error details, and invoice, VAT and text-layout
 * records. The structs carry MarshalAs attributes, so their strings and arrays are laid out inline
 * at fixed sizes when passed to unmanaged code. Error details sit in numbered groups bounded by
 * Begin and End members, so each group's size is End minus Begin.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Prinono
{
    #region enum constants

    /// <summary>
    /// This lowercase unit and the Unit enum below are different types, because C# names are
    /// case-sensitive. unit takes the implicit values 0 to 8, with Portion as 8.
    /// </summary>
    public enum unit
    {
        Quantity,       // Adet
        Gram,           // Gram
        Kilogram,       // Kilogram
        Tonne,          // Ton
        Milliliter,     // mL
        Liter,          // lt
        Meter,          // mt
        Kilometer,      // km
        Portion
    };

    /// <summary>
    /// Implicit values are Invoice = 0, EInvoice = 1 and EArchiveInvoice = 2. This integer is what
    /// PrinonoInvoiceData.invoiceType holds, so the order must stay fixed.
    /// </summary>
    public enum InvoiceType
    {
        Invoice, // "Fatura" Yazdırıcı Modeline Göre Otomatik Algılanarak Ayarlanır
        EInvoice, // "E-Fatura"
        EArchiveInvoice  // "E-Arşiv Fatura"
    };

    /// <summary>
    /// The implicit values run from 0 to 6. CreditCardPayment is 0 and is therefore the default,
    /// not Undefined, which is 6.
    /// </summary>
    public enum PaymentType
    {
        CreditCardPayment,
        CashPayment,
        MealCardPayment,
        CreditPayment,
        NoPayment,
        OpenAccount,
        Undefined
    };

    /// <summary>
    /// Has only the values 0 and 1. In the lowercase unit enum above, 1 is Gram, so the two must
    /// not be cast into each other.
    /// </summary>
    public enum Unit
    {
        Quantity, // Adet
        Weight    // KG, LT
    };

    /// <summary>
    /// Implicit values 0 to 5 follow declaration order, so reordering members changes their
    /// numbers.
    /// </summary>
    public enum PrinonoSaleType
    {
        SaleWithReceiptType, // Perakende Fiş
        SaleWithInvoiceType, // Fatura
        SaleWithMealCardType, // Yemek Kartı
        AdvancePaymentType, // Peşin Ödeme
        DelayedPaymentType, // Vadeli Ödeme
        ReturnedItemsSlipType // İade Faturası ?
    };

    /// <summary>
    /// Codes 0 to 17 are sequential, and PrinonoExtErrorEnd (18) closes that run.
    /// </summary>
    public enum PrinonoExtError
    {
        PrinonoNoError = 0,
        PrinonoNotInitializedError,
        PrinonoConnectionError,
        PrinonoNullArgumentError,
        PrinonoInvalidArgumentError,
        PrinonoMessageParsingError,
        PrinonoInvalidEcrStateError,
        PrinonoInvalidSaleStateError,
        PrinonoInvalidOperationError,
        PrinonoNoPrinterPaperError,
        PrinonoGmp3PairingError,
        PrinonoGmp3EncryptionError,
        PrinonoGmp3PacketError,
        PrinonoGmp3ApplicationHashError,
        PrinonoExternalPrinterError,
        PrinonoReportPrintingError,
        PrinonoPayloadSizeError,
        PrinonoTsmConnectionError, // Cloud sunucu iletişim hatası
        /// <summary>
        /// Being one past the last sequential code, this value also equals the number of codes from
        /// PrinonoNoError to PrinonoTsmConnectionError, which is 18.
        /// </summary>
        PrinonoExtErrorEnd,

        /// <summary>
        /// The explicit 100 keeps these codes apart from the sequential run.
        /// PrinonoSaleNotFinishedError follows as 101.
        /// </summary>
        PrinonoOperationTimeoutError = 100,
        PrinonoSaleNotFinishedError
    }

    /// <summary>
    /// Each group starts at a multiple of 256 (512, 768, 1024, 2560). Its Begin member shares the
    /// first detail's value, and its End member is one past the last. For example, connection
    /// details run from 512 to 521 and PrinonoConnectionErrorEnd is 522.
    /// </summary>
    public enum PrinonoExtErrorDetail
    {
        PrinonoNoErrorDetail = 0,

        PrinonoConnectionErrorBegin = 512,
        /// <summary>
        /// Setting the first detail equal to Begin gives both the same value, and each later member
        /// without an explicit value counts up from it.
        /// </summary>
        PrinonoNotConnectedToDevice = PrinonoConnectionErrorBegin,
        PrinonoAddressInUseError,             // 513
        PrinonoHostNotFoundError,             // 514
        PrinonoRemoteHostClosedError,         // 515
        PrinonoSocketAccessError,             // 516
        PrinonoSocketTimeoutError,            // 517
        PrinonoSocketResourceError,           // 518
        PrinonoSocketConnectionRefusedError,  // 519
        PrinonoOtherSocketError,              // 520
        PrinonoInvalidHandleError,            // 521
        /// <summary>
        /// 522 minus 512 gives ten connection details.
        /// </summary>
        PrinonoConnectionErrorEnd,            // 522

        PrinonoNullArgumentErrorBegin = 768,
        PrinonoNullEcrSerialNo = PrinonoNullArgumentErrorBegin,
        PrinonoNullIpAddress,                // 769
        PrinonoNullEcrState,  // Obsolete     // 770
        PrinonoNullSaleState,                // 771
        PrinonoNullSaleTotals,               // 772
        PrinonoNullSaleReceipt,              // 773
        PrinonoNullSaleItem,                 // 774
        /// <summary>
        /// No number is noted here, but as the member after 774 this one is 775.
        /// </summary>
        PrinonoNullMultipleSaleItems,   // Obsolete 
        PrinonoNullInvoiceData,              // 776
        PrinonoNullAcquirerIds,  // Obsolete     // 777
        PrinonoNullAcquirerIdsSize, // Obsolete  // 778
        PrinonoNullZNo,                      // 779
        PrinonoNullSeconds,                  // 780
        PrinonoNullPrinterTextEncoding,      // 781
        PrinonoNullPrinterText,              // 782
        PrinonoNullPrinterTextFormat,        // 783
        PrinonoNullSaleLimit,                // 784
        PrinonoNullCashierName,              // 785
        PrinonoNullBlockedFlag,              // 786
        PrinonoNullSaleType,                 // 787
        PrinonoNullHandle,                   // 788
        PrinonoNullAmounts,                  // 789
        PrinonoNullAmountsSize,              // 790
        PrinonoNullVatData,                  // 791
        PrinonoNullExternalPrinterBuffer,    // 792
        PrinonoNullBuffer,                   // 793
        PrinonoNullSize,                     // 794
        PrinonoNullCount,                    // 795
        PrinonoNullSlipNo,                   // 796
        PrinonoNullFirstInvoiceType,         // 797
        PrinonoNullSecondInvoiceType,        // 798
        PrinonoNullReceiptData,              // 799
        PrinonoNullRequestId,                // 800
        PrinonoNullZReportData,              // 801
        PrinonoNullQueryMessage,              // 802
        /// <summary>
        /// 803 minus 768 gives 35 null-argument details.
        /// </summary>
        PrinonoNullArgumentErrorEnd,         // 803

        PrinonoInvalidArgumentErrorBegin = 1024,
        PrinonoInvalidEcrSerialNoLength = PrinonoInvalidArgumentErrorBegin,
        PrinonoInvalidIpAddress,              // 1025
        PrinonoInvalidPort,                   // 1026
        PrinonoInvalidCustomerId,             // 1027
        PrinonoInvalidCustomerTaxNo,          // 1028
        PrinonoInvalidItemUnitPrice,          // 1029
        PrinonoInvalidItemSection,            // 1030
        PrinonoInvalidDiscountRate,           // 1031
        PrinonoInvalidDiscountAmount,         // 1032
        PrinonoInvalidItemUnit,               // 1033
        PrinonoInvalidMultipleItemCount,      // 1034
        PrinonoInvalidInvoiceType,            // 1035
        PrinonoInvalidCustomerNoType,         // 1036
        PrinonoInvalidSlipCount,              // 1037
        PrinonoInvalidInvoiceNo,              // 1038
        PrinonoInvalidReceiptNo,              // 1039
        PrinonoInvalidZNo,                    // 1040
        PrinonoInvalidPrinterTextEncoding,    // 1041
        PrinonoInvalidPaymentAmount,          // 1042
        PrinonoInvalidEmptyLineCount,         // 1043
        PrinonoInvalidBufferLength,           // 1044
        PrinonoInvalidSaleType,               // 1045
        PrinonoInvalidExternalPrinterBufferSize,    // 1046
        PrinonoInvalidDate,                 // 1047
        PrinonoInvalidEruNo,                // 1048
        PrinonoInvalidApplicationId,        // 1049
        PrinonoInvalidPaymentType,          // 1050
        PrinonoInvalidSaleLimit,            // 1051
        PrinonoInvalidFirstInvoiceType,         // 1052
        PrinonoInvalidSecondInvoiceType,        // 1053
        PrinonoInvalidReceiptSize,         // 1054
        PrinonoInvalidRequestIdSize,        // 1055
        PrinonoInvalidQuerySize,        // 1056
        /// <summary>
        /// 1057 minus 1024 gives 33 invalid-argument details.
        /// </summary>
        PrinonoInvalidArgumentErrorEnd,       // 1057

        /// <summary>
        /// Here the first detail is declared before Begin, and Begin is then set equal to it, so
        /// both are 2560. PrinonoGmp3PairingCertificateError counts on from Begin to 2561, which
        /// leaves three details before End.
        /// </summary>
        PrinonoGmp3PairingConnectionError = 2560,
        PrinonoGmp3PairingErrorBegin = PrinonoGmp3PairingConnectionError,
        PrinonoGmp3PairingCertificateError,   // 2561
        PrinonoGmp3PairingChecksumError,      // 2562
        PrinonoGmp3PairingErrorEnd,           // 2563
    };

    #endregion

    #region struct definitions

    /// <summary>
    /// With no StructLayout attribute, the default sequential layout and ANSI character set apply,
    /// so each character of the inline strings takes one byte.
    /// </summary>
    public struct PrinonoInvoiceData
    {
        public InvoiceType invoiceType;
        public CustomerNoType noType;
        /// <summary>
        /// ByValTStr reserves room for the terminating null, so at most 11 characters of customerNo
        /// reach unmanaged code, and longer strings are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string customerNo;
        /// <summary>
        /// In the same way, at most 16 characters of invoiceNo fit in its 17-byte inline buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string invoiceNo;
        public UInt32 slipCount;
        public UInt32 printDeliveryNote;
    };

    public struct PrinonoEcrVatData
    {
        /// <summary>
        /// SizeConst needs a compile-time constant, which is why the count is declared const. All
        /// three arrays use it, so each is marshaled as eight inline elements.
        /// </summary>
        public const ushort MAX_VAT_ITEM_COUNT = 8;

        /// <summary>
        /// Laid out inline, the arrays take 32, 64 and 64 bytes, for 160 bytes in all. An array
        /// shorter than eight elements makes marshaling fail with an ArgumentException.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_VAT_ITEM_COUNT)]
        public UInt32[] vatRates;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_VAT_ITEM_COUNT)]
        public UInt64[] vatAmounts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_VAT_ITEM_COUNT)]
        public UInt64[] amounts;
    };

    // Printer text layout
    public struct TextFormat
    {
        public Alignment alignment;
        /// <summary>
        /// bold and small are two separate bool fields. With no MarshalAs attribute, each marshals
        /// as a four-byte Win32 BOOL.
        /// </summary>
        public bool bold, small;
    };

    #endregion
}
