// Stand-in for the GMP library of the Ingenico register, class Json_GMPSmartDLL: the functions that
// Providers/Ingenico calls with GMP records (echo, pairing, departments, tax rates, ticket, items,
// payments, discount, voids). They are answered by the in-memory device in GmpDevice.cs.
using System;
using System.Linq;

namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    public static class Json_GMPSmartDLL
    {
        /// <summary>
        /// The timeout is not used and the answer comes at once, whereas the vendor library waits
        /// on the device for up to that many milliseconds.
        /// </summary>
        public static uint FP3_Echo(uint hInt, ref ST_ECHO stEcho, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                stEcho.ZNo = GmpDevice.ZReports + 1;
                stEcho.FNo = GmpDevice.LastFNo;
            }
            return ret;
        }

        public static uint FP3_StartPairingInit(uint hInt, ref ST_GMP_PAIR stPair, ref ST_GMP_PAIR_RESP stPairResp, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                GmpDevice.EcrSerialNumber = stPair.szEcrSerialNumber;
                stPairResp.szEcrSerialNumber = GmpDevice.EcrSerialNumber;
            }
            return ret;
        }

        public static uint FP3_SetDepartments(uint hInt, ref ST_DEPARTMENT[] stDepartments, int numberOfDepartments, string password)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret != GMPSmartDLL.FPTR_SUCCESS)
            {
                return ret;
            }
            GmpDevice.Departments = stDepartments.Take(numberOfDepartments).ToArray();
            return ret;
        }

        public static uint FP3_GetTaxRates(uint hInt, ref int numberOfTotalTaxRates, ref int numberOfTaxRatesReceived, ref ST_TAX_RATE[] stTaxRates, int maxNumberOfTaxRates)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                numberOfTotalTaxRates = GmpDevice.TaxRates.Length;
                numberOfTaxRatesReceived = Math.Min(numberOfTotalTaxRates, Math.Min(maxNumberOfTaxRates, stTaxRates.Length));
                Array.Copy(GmpDevice.TaxRates, stTaxRates, numberOfTaxRatesReceived);
            }
            return ret;
        }

        /// <summary>
        /// Only the slots that carry a department name are reported.
        /// </summary>
        public static uint FP3_GetDepartments(uint hInt, ref int numberOfTotalDepartments, ref int numberOfDepartmentsReceived, ref ST_DEPARTMENT[] stDepartments, int maxNumberOfDepartments)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                ST_DEPARTMENT[] defined = GmpDevice.Departments.Where(d => d.szDeptName != null).ToArray();
                numberOfTotalDepartments = defined.Length;
                numberOfDepartmentsReceived = Math.Min(defined.Length, Math.Min(maxNumberOfDepartments, stDepartments.Length));
                Array.Copy(defined, stDepartments, numberOfDepartmentsReceived);
            }
            return ret;
        }

        public static uint FP3_GetTicket(uint hInt, ulong hTrx, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                stTicket = GmpDevice.Ticket();
            }
            return ret;
        }

        public static uint FP3_SetInvoice(uint hInt, ulong hTrx, ref ST_INVIOCE_INFO stInvoice, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                GmpDevice.Open.Invoice = (uint)stInvoice.amount;
                stTicket = GmpDevice.Ticket();
            }
            return ret;
        }

        /// <summary>
        /// The item adds its amount times its count to the receipt total.
        /// </summary>
        public static uint FP3_ItemSale(uint hInt, ulong hTrx, ref ST_ITEM stItem, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                GmpDevice.Open.Total += stItem.amount * stItem.count;
                GmpDevice.Open.ItemCount++;
                stTicket = GmpDevice.Ticket();
            }
            return ret;
        }

        /// <summary>
        /// A discount lowers the receipt total; it cannot exceed what is still due.
        /// </summary>
        public static uint FP3_Minus(uint hInt, ulong hTrx, int amount, string text, ref ST_TICKET stTicket, ushort index, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret != GMPSmartDLL.FPTR_SUCCESS)
            {
                return ret;
            }
            if (amount < 0 || amount > GmpDevice.Open.Due)
            {
                return GmpDevice.ERR_ABOVE_DUE;
            }
            GmpDevice.Open.Total -= (uint)amount;
            stTicket = GmpDevice.Ticket();
            return ret;
        }

        /// <summary>
        /// A payment above what is still due is refused.
        /// </summary>
        public static uint FP3_Payment(uint hInt, ulong hTrx, ref ST_PAYMENT_REQUEST stPaymentRequest, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret != GMPSmartDLL.FPTR_SUCCESS)
            {
                return ret;
            }
            if (stPaymentRequest.payAmount > GmpDevice.Open.Due)
            {
                return GmpDevice.ERR_ABOVE_DUE;
            }
            GmpDevice.Open.Payments.Add(new ST_PAYMENT { payAmount = stPaymentRequest.payAmount, orgAmount = stPaymentRequest.payAmount });
            stTicket = GmpDevice.Ticket();
            return ret;
        }

        public static uint FP3_VoidPayment(uint hInt, ulong hTrx, ushort paymentSequenceNo, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret != GMPSmartDLL.FPTR_SUCCESS)
            {
                return ret;
            }
            if (paymentSequenceNo >= GmpDevice.Open.Payments.Count || GmpDevice.Open.Payments[paymentSequenceNo].payAmount == 0)
            {
                return GmpDevice.ERR_NO_PAYMENT;
            }
            GmpDevice.Open.Payments[paymentSequenceNo].payAmount = 0;
            stTicket = GmpDevice.Ticket();
            return ret;
        }

        /// <summary>
        /// Voids every item; refused while a payment stands on the receipt.
        /// </summary>
        public static uint FP3_VoidAll(uint hInt, ulong hTrx, ref ST_TICKET stTicket, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret != GMPSmartDLL.FPTR_SUCCESS)
            {
                return ret;
            }
            if (GmpDevice.Open.Paid > 0)
            {
                return GmpDevice.ERR_PAYMENT_EXISTS;
            }
            GmpDevice.Open.Total = 0;
            stTicket = GmpDevice.Ticket();
            return ret;
        }

        /// <summary>
        /// The device has one payment application.
        /// </summary>
        public static uint FP3_GetPaymentApplicationInfo(uint hInt, ref byte numberOfBanks, ref byte numberOfApplications, ref ST_PAYMENT_APPLICATION_INFO[] stPaymentApplicationInfo, int maxNumberOfApplications)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == GMPSmartDLL.FPTR_SUCCESS)
            {
                numberOfBanks = 1;
                numberOfApplications = 1;
                stPaymentApplicationInfo[0] = new ST_PAYMENT_APPLICATION_INFO();
            }
            return ret;
        }
    }
}
