// Stand-in for the GMP library of the Ingenico register, class GMPSmartDLL: the plain functions that
// Providers/Ingenico calls (FP3_* with handles, FPTR_SUCCESS, GetErrorMessage, GenerateUniqueID,
// SetXmlFilePath and the report function). They are answered by the in-memory device in GmpDevice.cs.
using System;
using System.Text;

namespace ObdeNex.CashRegister.Ingenico.GMPSmartDLL
{
    public static class GMPSmartDLL
    {
        public const uint FPTR_SUCCESS = 0;
        private static readonly Random random = new Random();

        public static void SetXmlFilePath(string xmlFilePath)
        {
            GmpDevice.XmlFilePath = xmlFilePath;
        }

        public static uint FP3_GetInterfaceHandleList(uint[] pInterfaceList, uint length)
        {
            uint hInt = GmpDevice.ListInterface();
            if (hInt == 0 || length == 0)
            {
                return 0;
            }
            pInterfaceList[0] = hInt;
            return 1;
        }

        /// <summary>
        /// The interface is named after the settings file it was read from.
        /// </summary>
        public static uint FP3_GetInterfaceID(uint hInt, byte[] pID, uint length)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == FPTR_SUCCESS)
            {
                byte[] name = Encoding.Default.GetBytes(GmpDevice.XmlFilePath.Substring(GmpDevice.XmlFilePath.LastIndexOfAny(new[] { '\\', '/' }) + 1));
                Array.Copy(name, pID, Math.Min(name.Length, Math.Min(pID.Length, (int)length)));
            }
            return ret;
        }

        public static uint FP3_Start(uint hInt, ref ulong hTrx, byte isBackground, byte[] uniqueId, int uniqueIdLength, byte[] tsmSign, int tsmSignLength, byte[] userData, int userDataLength, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt);
            if (ret == FPTR_SUCCESS)
            {
                hTrx = GmpDevice.Start();
            }
            return ret;
        }

        public static uint FP3_Close(uint hInt, ulong hTrx, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            return ret != FPTR_SUCCESS ? ret : GmpDevice.Close();
        }

        public static uint FP3_TicketHeader(uint hInt, ulong hTrx, TTicketType ticketType, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret == FPTR_SUCCESS)
            {
                GmpDevice.Open.TicketType = (byte)ticketType;
            }
            return ret;
        }

        /// <summary>
        /// Sets and clears the given bits of the transaction's flags and reports the result.
        /// </summary>
        public static uint FP3_OptionFlags(uint hInt, ulong hTrx, ref ulong flags, ulong flagsToSet, ulong flagsToClear, int timeoutInMiliseconds)
        {
            uint ret = GmpDevice.Check(hInt, hTrx);
            if (ret == FPTR_SUCCESS)
            {
                GmpDevice.Open.OptionFlags = (GmpDevice.Open.OptionFlags | flagsToSet) & ~flagsToClear;
                flags = GmpDevice.Open.OptionFlags;
            }
            return ret;
        }

        /// <summary>
        /// Only the interface and transaction handles are checked here and nothing is printed,
        /// unlike the real library, which has the register print the receipt's totals and payments.
        /// </summary>
        public static uint FP3_PrintTotalsAndPayments(uint hInt, ulong hTrx, int timeoutInMiliseconds)
        {
            return GmpDevice.Check(hInt, hTrx);
        }

        /// <summary>
        /// Like FP3_PrintTotalsAndPayments, this and FP3_PrintMF only check the handles and print
        /// nothing, where the real library sends the print commands to the register.
        /// </summary>
        public static uint FP3_PrintBeforeMF(uint hInt, ulong hTrx, int timeoutInMiliseconds)
        {
            return GmpDevice.Check(hInt, hTrx);
        }

        public static uint FP3_PrintMF(uint hInt, ulong hTrx, int timeoutInMiliseconds)
        {
            return GmpDevice.Check(hInt, hTrx);
        }

        public static uint FP3_FunctionEcrParameter(uint hInt, int timeoutInMiliseconds)
        {
            return GmpDevice.Check(hInt);
        }

        /// <summary>
        /// The report function: a Z report closes the day, so the Z number goes up and receipt
        /// numbers start again.
        /// </summary>
        internal static uint FP3_FunctionReports(uint hInt, FunctionFlags functionFlags, ref ST_FUNCTION_PARAMETERS stFunctionParameters, int timeoutInMiliseconds)
        {
            // Only a Z report changes the in-memory device here, and no report is printed; every
            // other report flag just returns the handle check.
            uint ret = GmpDevice.Check(hInt);
            if (ret == FPTR_SUCCESS && functionFlags == FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR)
            {
                GmpDevice.ZReport();
            }
            return ret;
        }

        public static void GetErrorMessage(uint errorCode, byte[] message)
        {
            string text;
            if (!GmpDevice.Messages.TryGetValue(errorCode, out text))
            {
                text = errorCode == FPTR_SUCCESS ? "" : "Tanımsız hata";
            }
            byte[] bytes = Encoding.Default.GetBytes(text);
            Array.Copy(bytes, message, Math.Min(bytes.Length, message.Length));
        }

        public static void GenerateUniqueID(byte[] uniqueId)
        {
            random.NextBytes(uniqueId);
        }
    }
}
