using System.Runtime.InteropServices;

namespace Prinono
{
    /// <summary>
    /// ECR'den toplu satış girişi vb yaparken kullanılacak toplu satış eşyaları bilgisini taşıyan struct'ımız
    /// </summary>
    public struct PrinonoEcrMultipleSaleItems
    {
        public const ushort MAX_SALE_ITEM_COUNT = 10;

        /// <summary>
        /// ECR'deki toplu satış adeti bilgisini taşır.
        /// </summary>
        public ushort count;

        /// <summary>
        /// ECR'deki toplu satış satırları
        /// </summary>
        public PrinonoEcrSaleItem[] items;

        public PrinonoEcrMultipleSaleItems(ushort itemCount)
        {
            // itemCount is stored without a range check; callers keep it within 0 to
            // MAX_SALE_ITEM_COUNT.
            this.count = itemCount;
            // The array is always sized to MAX_SALE_ITEM_COUNT regardless of itemCount, so count
            // says how many leading slots are meaningful and must not exceed 10.
            this.items = new PrinonoEcrSaleItem[MAX_SALE_ITEM_COUNT];
        }
    }

    /// <summary>
    /// ECR Total girişinde diğer ödeme türleri bilgisini taşıyan struct
    /// </summary>
    public struct PrinonoEcrPaymentOther
    {
        public const ushort MAX_PAYMENT_COUNT = 8;

        /// <summary>
        /// Ödeme türü
        /// </summary>
        public PaymentType type;
        
        /// <summary>
        /// Toplam ödeme meblağı. 1TL için 100 girin
        /// </summary>
        public ulong totalAmount;

        /// <summary>
        /// Toplam ödeme adeti
        /// </summary>
        public uint totalCount;

        public static uint Count(PrinonoEcrPaymentOther[] others)
        {
            uint i = 0u;
            uint PaymentOtherCount = 0u;

            // Stops at the first entry whose type is Undefined, so filled payments must sit
            // contiguously from index 0; entries after the first gap are never counted. Result
            // ranges 0 to 8, e.g. types {Cash, Card, Undefined, ...} give 2.
            for (i = 0u; i < MAX_PAYMENT_COUNT; i++)
            {
                // Only the first MAX_PAYMENT_COUNT entries are read, so the array must hold at
                // least 8 elements or indexing throws IndexOutOfRangeException before a gap is
                // found.
                if (others[i].type == PaymentType.Undefined)
                    break;
            }

            PaymentOtherCount = i;

            return PaymentOtherCount;
        }
    }

    /// <summary>
    /// Satış satırı bilgisini taşıyan struct.
    /// </summary>
    public struct PrinonoEcrSaleItem
    {
        /// <summary>
        /// Satış fiyatı. 1TL için 100 girin
        /// </summary>
        public ulong unitPrice;

        /// <summary>
        /// Satış miktarı. 1 adet için 100 girin. Unit=Uncertain ise miktar 1000 olarak kabul edilir
        /// </summary>
        public uint multiplier;

        /// <summary>
        /// Ödeme/Satış indirim oranı. Binde olarak kabul edilir. 
        /// Örneğin +1/2 oranını -%50 olarak 500 şeklinde belirtmelisiniz.
        /// </summary>
        public int discountRate;

        /// <summary>
        /// Ödeme/Satış indirim tutarı.
        /// </summary>
        public ulong discountAmount;

        /// <summary>
        /// Satırın butonlarda ve fişte görünecek ismi
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 97)]
        public string name;

        /// <summary>
        /// Yazıcı bölümü bilgisi.
        /// </summary>
        public byte section;

        /// <summary>
        /// Bu satıştaki miktarın birim bilgisi. Uncertain olduğunda miktar kısmına 1000 değeri dikkate alınır.
        /// </summary>
        public Unit unit;

        /// <summary>
        /// All amounts start at zero and unit at Quantity, so a line built only with a name has no
        /// price, quantity or discount until the caller sets them.
        /// </summary>
        public PrinonoEcrSaleItem(string name)
        {
            this.unitPrice      = 0u;
            this.multiplier     = 0u;
            this.discountRate   = 0;
            this.discountAmount = 0;
            // When marshalled, name is copied into a fixed 97-character buffer, so longer names
            // are truncated.
            this.name           = name;
            this.section        = 0;
            this.unit           = Unit.Quantity;
        }
    }

    /// <summary>
    /// Satış toplamı bilgisini taşıyan struct.
    /// </summary>
    public struct PrinonoEcrSaleTotals
    {
        /// <summary>
        /// Toplam satış tutarı
        /// </summary>
        public ulong totalAmount;

        /// <summary>
        /// KDV tutarı
        /// </summary>
        public ulong totalVat;

        /// <summary>
        /// Ödenmesi gereken miktar
        /// </summary>
        public ulong amountToPay;

        /// <summary>
        /// Nakit ödeme tutarı
        /// </summary>
        public ulong cashPaymentAmount;

        /// <summary>
        /// Kredi kartı ödeme tutarı
        /// </summary>
        public ulong creditCardPaymentAmount;

        /// <summary>
        /// Satış adeti bilgisi
        /// </summary>
        public uint itemCount;

        /// <summary>
        /// Every amount starts at zero; only the item count is taken from the caller.
        /// </summary>
        public PrinonoEcrSaleTotals(uint itemCount)
        {
            this.totalAmount            = 0u;
            this.totalVat               = 0u;
            this.amountToPay            = 0u;
            this.cashPaymentAmount      = 0u;
            this.creditCardPaymentAmount = 0u;
            this.itemCount              = itemCount;
        }
    }
}
