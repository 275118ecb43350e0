/*
 * Declares enums and structs of the Prinono namespace, from which the Beko provider also draws.
 * They cover sale and device states, customer number and alignment kinds, acquirer codes, and
 * sales-total structures. The enums have an explicit int base and the structs use fixed-size
 * arrays marked for marshaling, so their layout is fixed for exchange with native code.
 */
using System;
using System.Runtime.InteropServices;
using CashRegisterInterface.Conf;

namespace Prinono
{
    public enum CustomerNoType : int
    {
        Id = 0,
        TaxNo = 1,
    }

    public enum Alignment : int
    {
        AlignLeft = 0,
        Centered = 1,
        AlignRight = 2,
    }

    public enum PrinonoEcrSaleState : int
    {
        PrinonoSaleIdle = 0,
        PrinonoSaleWaitingForInput = 1,
        PrinonoSaleWaitingCancelLastItemResponse = 2,
        PrinonoSaleWaitingCancelSaleResponse = 3,
        PrinonoSaleWaitingForSection = 4,
        PrinonoSaleWaitingForCustomerId = 5,
        PrinonoSaleWaitingForTransactionCompleted = 6,
        PrinonoSaleLimitReachedWithLastItem = 7,
        PrinonoSaleLimitReachedWithAddedAmount = 8,
        PrinonoSaleUndefinedPluItem = 9,
        PrinonoSaleInvalidSectionOfPluItem = 10,
        PrinonoSaleInvalidVatRateOfPluItem = 11,
        PrinonoSaleUndefinedSection = 12,
        PrinonoSaleUndefinedVatRate = 13,
        PrinonoSaleInvalidAmount = 14,
        PrinonoSaleDataFinalized = 15
    }

    public enum PrinonoEcrState : int
    {
        PrinonoEcrInitialization = 0,
        PrinonoEcrIdle = 1,
        PrinonoEcrNotUsable = 2,
        PrinonoEcrError = 3,
        PrinonoEcrLogin = 4,
        PrinonoEcrSale = 5,
        PrinonoEcrSaleWithInvoice = 6,
        PrinonoEcrMainMenu = 7,
        PrinonoEcrReports = 8,
        PrinonoEcrZReportRequired = 9,
        PrinonoEcrPrintingMerchantSlip = 10,
        PrinonoEcrInsertedCardCheck = 11,
        PrinonoEcrPaymentApplicationActive = 12,
        PrinonoEcrSaleWithCardPaymentCanceled = 13,
        PrinonoEcrMealcardApplicationSelection = 14
    }


    /// <summary>
    /// Members carry explicit, non-consecutive codes; a new member without its own value would get
    /// the previous value plus one, such as 10006 after Edenred.
    /// </summary>
    public enum Acquirer : int
    {
        Merkez_Bankasi = 1,
        Ziraat_Bankasi = 10,
        Halkbank = 12,
        Vakıfbank = 15,
        TEB = 32,
        Akbank = 46,
        Sekerbank = 59,
        Garanti_Bankasi = 62,
        Is_Bankasi = 64,
        YapıKredi = 67,
        QNB_Finansbank = 111,
        Denizbank = 134,
        Anadolubank = 135,
        AlbarakaTurk = 203,
        KuveytTurk = 205,
        MetropolCard = 10001,
        Multinet = 10002,
        Setcard = 10003,
        Sodexo = 10004,
        Edenred = 10005
    }

    public struct AcquirerAmount
    {
        public uint id;
        public ulong amount; // Amount acquired by the acquirer
    }

    public struct PrinonoEcrPayment
    {
        public ulong totalAmount; // Total amount paid using related acquirer, in kurus
        public uint totalCount; //Amount of sales made using related acquirer
        /// <summary>
        /// Marshaled inline as exactly MAX_ACQUIRER_COUNT (8) AcquirerAmount entries, so the array
        /// must hold 8 elements when the struct is passed to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ACQUIRER_COUNT)]
        public AcquirerAmount[] acquires;
        public const UInt16 MAX_ACQUIRER_COUNT = 8;
    }

    /// <summary>
    /// Groups sale totals with separate cash, credit card and meal card payment parts, each card
    /// part using the PrinonoEcrPayment layout.
    /// </summary>
    public struct PrinonoEcrSaleTotalsExt
    {
        public UInt32 itemCount;
        public UInt64 totalAmount;
        public UInt64 totalVat;
        public UInt64 amountToPay;
        public UInt64 cashPaymentAmount;
        public PrinonoEcrPayment creditCardPayment;
        public PrinonoEcrPayment mealCardPayment;

        /// <summary>
        /// Fixed at 8 entries by a literal rather than by the constant used in PrinonoEcrPayment.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public PrinonoEcrPaymentOther[] others;
    }
}
