/*
 * Wraps a fiscal cash register, reached through the GMPSmartDLL calls, behind the
 * ICashRegisterProvider operations, and reports every outcome as an ApiResult whose valid list
 * carries error texts and whose status carries an HTTP code. Connection picks the interface handle
 * and pairs with the device. Header opens a transaction and, for invoices, sends the invoice data.
 * ProductItem and PaymentItem add lines and payments to that open transaction, and CloseReceipt
 * prints it and closes it. Sale runs these steps in that order. All device calls share the static
 * CurrentInterface and the static active transaction handle, where 0 means no transaction is open,
 * so Connection must run before the other calls and every instance sees the same open receipt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObdeNex.CashRegister.Ingenico.GMPSmartDLL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Management;
using System.Windows.Forms;
using CashRegisterInterface.Entities;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Conf;
using GMPSmartDLL = ObdeNex.CashRegister.Ingenico.GMPSmartDLL;

namespace CashRegisterInterface.Providers.Ingenico
{
    /// <summary>
    /// Most public methods return a fresh ApiResult. A caller treats a non-empty valid list as
    /// failure, which is the test that Sale and ReloadTransaction apply between steps.
    /// </summary>
    public class Ingenico : ICashRegisterProvider
    {
        /// <summary>
        /// Passed as the background flag to every FP3_Start and AddTrxHandles call. It stays 0
        /// because nothing in this class assigns it.
        /// </summary>
        private byte isBackground = 0;
        /// <summary>
        /// StartTicket sends this as the signature buffer and passes a length of 0 while it is
        /// null.
        /// </summary>
        private byte[] TsmSign = null;
        /// <summary>
        /// Filled by FP3_StartPairingInit in Connection and then handed, together with the echo
        /// result, to ParserClass.DisplayEcrStatus.
        /// </summary>
        private GMPSmartDLL.ST_GMP_PAIR_RESP pairingResp;
        /// <summary>
        /// Static, so it is shared by all instances. It is 0 until Connection assigns the last
        /// interface handle reported by the library, and every FP3 call in this class passes it.
        /// </summary>
        public static uint CurrentInterface = 0;
        /// <summary>
        /// Static, so one open transaction exists per process. A value of 0 means none is open,
        /// which is what CloseReceipt, StartTicket, Header and IdleStatus test.
        /// </summary>
        public static ulong ActiveTransactionHandle = 0;
        /// <summary>
        /// Keyed by interface handle. GetUniqueIdByInterface and ClearTransactionUniqueId both work
        /// on exactly 24 bytes of each value, so every stored array must be at least 24 bytes long.
        /// </summary>
        private Dictionary<uint, byte[]> TransactionUniqueIdList;
        private Dictionary<uint, GMPSmartDLL.ST_DEPARTMENT[]> TransactionDepartmentList;
        private Dictionary<uint, GMPSmartDLL.ST_TAX_RATE[]> TransactionTaxRateList;
        private Dictionary<uint, GMPSmartDLL.ST_EXCHANGE[]> TransactionExchangeList;
        public static GMPSmartDLL.ST_TAX_RATE[] stTaxRatesForStart = new GMPSmartDLL.ST_TAX_RATE[8];
        public static GMPSmartDLL.ST_TAX_RATE[] stTaxRatesTmp = new GMPSmartDLL.ST_TAX_RATE[8];
        public static GMPSmartDLL.ST_DEPARTMENT[] stDepartmentsForStart = new GMPSmartDLL.ST_DEPARTMENT[12];
        public static GMPSmartDLL.ST_DEPARTMENT[] stDepartmentsTmp = new GMPSmartDLL.ST_DEPARTMENT[12];
        public GMPSmartDLL.ST_PAYMENT_APPLICATION_INFO[] stPaymentApplicationInfo2;
        public GMPSmartDLL.ST_PAYMENT_APPLICATION_INFO pstPaymentApplicationInfoSelected;
        public GMPSmartDLL.ST_LOYALTY_SERVICE_INFO[] m_stLoyaltyServiceInfo;
        public static string GMP_SIM_VERSION = "v15r49";
        /// <summary>
        /// Receive the device's total counts when GetDepartments passes them by ref. The counts of
        /// records actually received are kept in locals there.
        /// </summary>
        private int numberOfTotalDepartments = 0;
        private int numberOfTotalTaxRates = 0;
        private int numberOfTotalRecordsReceived = 0;
        private GMPSmartDLL.ST_DEPARTMENT[] stDepartments;
        private GMPSmartDLL.ST_TAX_RATE[] stTaxRates;

        public static DateTime ApplicationTime { get; set; }

        /// <summary>
        /// Instance wrapper over the static ActiveTransactionHandle. Writing it through any
        /// instance changes the handle that every other instance sees.
        /// </summary>
        public ulong ACTIVE_TRX_HANDLE
        {
            get
            {
                return ActiveTransactionHandle;
            }
            set
            {
                ActiveTransactionHandle = value;
            }
        }

        public Ingenico()
        {
            pairingResp = new GMPSmartDLL.ST_GMP_PAIR_RESP();
            TransactionUniqueIdList = new Dictionary<uint, byte[]>();
            TransactionDepartmentList = new Dictionary<uint, GMPSmartDLL.ST_DEPARTMENT[]>();
            TransactionTaxRateList = new Dictionary<uint, GMPSmartDLL.ST_TAX_RATE[]>();
            TransactionExchangeList = new Dictionary<uint, GMPSmartDLL.ST_EXCHANGE[]>();
            // Resetting the shared handle here means that creating an instance drops whatever
            // handle another instance held. No FP3_Close is sent, so the device transaction itself
            // is not closed by the constructor.
            ACTIVE_TRX_HANDLE = 0;
            ulong hTrx = GetTransactionHandle(CurrentInterface);
            DeleteTrxHandles(CurrentInterface, hTrx);
        }

        /// <summary>
        /// Aktif belgedeki ödemeyi sıra numarasına göre iptal eder.
        /// </summary>
        /// <param name="paymentSequenceNo"></param>
        public ApiResult CancelPaymentItem(int paymentSequenceNo,string order_id)
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            // Convert.ToUInt16 throws OverflowException for a negative sequence number or one
            // above 65535, before any device call is made.
            ushort paymentSequenceNoVal = Convert.ToUInt16(paymentSequenceNo);
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            // Voids the payment with that sequence number on the currently active transaction. The
            // last argument, 100000, is larger than the 10000 used by most calls in this class.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_VoidPayment(CurrentInterface, GetTransactionHandle(CurrentInterface), paymentSequenceNoVal, ref stTicket, 100000);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                HandleErrorCode(ret);
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation{ value = DisplayErrorMessage(ret) });
                return apiResult;
            }
            return apiResult;
        }

        /// <summary>
        ///  Fiş kapatılıyor
        /// </summary>
        /// <param name="remarks"></param>
        public ApiResult CloseReceipt(string[] remarks, string order_id)
        {
            ApiResult apiResult = new ApiResult();
            // Without an open handle, the method fails at once and none of the print or close
            // calls are sent.
            if (GetTransactionHandle(CurrentInterface) == 0)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = "Yazarkasa bağlantısı yok" });
                return apiResult;
            }

            // The three print steps run in this order. A failing step adds its message and sets
            // BadRequest but does not stop the later steps or the close attempt.
            uint ret = GMPSmartDLL.GMPSmartDLL.FP3_PrintTotalsAndPayments(CurrentInterface, GetTransactionHandle(CurrentInterface), 10000);
            if (ret != 0)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
            }

            ret = GMPSmartDLL.GMPSmartDLL.FP3_PrintBeforeMF(CurrentInterface, GetTransactionHandle(CurrentInterface), 10000);
            if (ret != 0)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
            }

            ret = GMPSmartDLL.GMPSmartDLL.FP3_PrintMF(CurrentInterface,
                                                GetTransactionHandle(CurrentInterface),
                                                10000);
            if (ret != 0)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
            }

            // The unique id is cleared before the close is attempted, so it is gone even when
            // FP3_Close fails.
            ClearTransactionUniqueId(CurrentInterface);
            ulong hTrx = GetTransactionHandle(CurrentInterface);
            // The handle is read once so that the same value is closed and then deleted.
            ret = GMPSmartDLL.GMPSmartDLL.FP3_Close(CurrentInterface, hTrx, 10000);
            if (ret == GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                // A successful close wipes the messages from the print steps and their BadRequest.
                apiResult.valid.Clear();
                apiResult.status = HttpStatusCode.OK;
                this.DeleteTrxHandles(CurrentInterface, hTrx);
            }
            // When the close fails, the handle stays set. A later CloseReceipt or VoidReceipt can
            // then address the same transaction, and the result keeps any print-step messages
            // followed by the close message.
            this.HandleErrorCode(ret);
            if (ret != 0)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }
            return apiResult;

        }

        /// <summary>
        /// Returns a new 24-byte buffer so that callers such as FP3_Start never receive the stored
        /// array itself. When the interface has an entry, its first 24 bytes are copied in, and
        /// Array.Copy throws if that entry is shorter than 24 bytes.
        /// </summary>
        private byte[] GetUniqueIdByInterface(uint InterfaceHandle)
        {
            byte[] value = new byte[24];
            if (TransactionUniqueIdList.ContainsKey(InterfaceHandle))
            {
                Array.Copy(TransactionUniqueIdList[InterfaceHandle], value, 24);
            }
            return value;
        }

        ///<summary>
        /// Hata kodu ErrorClass üzerinden gösterilir.
        ///</summary>
        public void HandleErrorCode(uint errorCode)
        {
            // Called on success codes too, in Connection, CloseReceipt, Header and ProductItem, so
            // whatever ErrorClass does with a code also happens for 0.
            ErrorClass.DisplayErrorMessage(errorCode);
        }

        /// <summary>
        /// Aktif Transaction Handle adresi atanır.
        ///</summary>
        private void AddTrxHandles(uint hInt, ulong hTrx, byte IsBackGround)
        {
            // Only one handle is tracked. The interface and background arguments are ignored, and
            // any previously stored handle is overwritten.
            ACTIVE_TRX_HANDLE = hTrx;
        }

        //Transaction Handle adreslerini alır.
        private ulong GetTransactionHandle(uint InterfaceHandle)
        {
            // Ignores the interface argument and returns the single shared handle, with 0 meaning
            // no open transaction.
            return ACTIVE_TRX_HANDLE;
        }

        ///<summary>
        /// Varsa Transaction Handle adresi silinir.
        ///</summary>
        private void DeleteTrxHandles(uint hInt, ulong hTrx)
        {
            // Ignores both arguments and always resets the shared handle to 0, whatever handle is
            // passed.
            ACTIVE_TRX_HANDLE = 0;
        }

        ///<summary>
        /// UniqueId temizlenir
        ///</summary>
        private void ClearTransactionUniqueId(uint InterfaceHandle)
        {
            if (TransactionUniqueIdList.ContainsKey(InterfaceHandle))
            {
                // Zeroes the 24 bytes in place. The dictionary entry itself stays, so later
                // lookups still find it.
                Array.Clear(TransactionUniqueIdList[InterfaceHandle], 0, 24);
            }
        }

        /// <summary>
        ///  Yazarkasa bağlantısını kuruyor
        /// </summary>
        /// <param name="connection"></param>
        public ApiResult Connection(CashRegisterInterface.Entities.Parameters.Connection connection)
        {
            ApiResult apiResult = new ApiResult();
            // Points the library at GMP.XML in the directory of the executing assembly before any
            // other device call in this method.
            GMPSmartDLL.GMPSmartDLL.SetXmlFilePath(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\GMP.XML");



            GMPSmartDLL.ST_ECHO stEcho = new GMPSmartDLL.ST_ECHO();
            GMPSmartDLL.ST_GMP_PAIR stPairing = new GMPSmartDLL.ST_GMP_PAIR();
            ulong hTrx = 0;
            // Room for up to 20 interface handles. The library returns how many it filled, and
            // only that many entries are read.
            uint[] pInterfaceList = new uint[20];
            uint numberOfInterface = GMPSmartDLL.GMPSmartDLL.FP3_GetInterfaceHandleList(pInterfaceList, (uint)pInterfaceList.Length);
            // Each pass overwrites CurrentInterface, so after the loop it holds the last handle in
            // the list. If the library reports no interfaces, CurrentInterface keeps its earlier
            // value, which is 0 on a first call.
            for (uint intfIdx = 0; intfIdx < numberOfInterface; intfIdx++)
            {
                byte[] pStubName = new byte[64];
                GMPSmartDLL.GMPSmartDLL.FP3_GetInterfaceID(pInterfaceList[intfIdx], pStubName,(uint)pStubName.Length);
                // The node label is the handle as eight hex digits plus the decoded stub name. For
                // example, handle 0x1A gives "0000001A-" followed by the name, and the handle
                // itself travels in Tag.
                var item = new TreeNode(pInterfaceList[intfIdx].ToString("X8") + "-" + GMP_Tools.SetEncoding(pStubName))
                {
                    Tag = pInterfaceList[intfIdx]
                };
                CurrentInterface = (uint)item.Tag;
            }



            // The echo must succeed before pairing is tried. On failure, the message carries the
            // decimal code and the ErrorClass text, and no status is set.
            uint ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_Echo(CurrentInterface, ref stEcho, 10000);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = ret.ToString() + " " + ErrorClass.DisplayErrorMessage(ret) });
                return apiResult;
            }
            // Pairing data combines fixed device strings, the terminal serial and ID from the
            // caller, and the local date and time in dd.MM.yyyy and HH:mm:ss format.
            stPairing.szExternalDeviceBrand = "WORLDLINE";
            stPairing.szExternalDeviceModel = "MOVE/500F";
            stPairing.szExternalDeviceSerialNumber = connection.terminal_serial;
            stPairing.szEcrSerialNumber = connection.terminalID;
            stPairing.szProcOrderNumber = "";
            stPairing.szProcDate = DateTime.Now.ToString("dd.MM.yyyy");
            stPairing.szProcTime = DateTime.Now.ToString("HH:mm:ss");
            // On success, pairingResp holds the device's reply, which DisplayEcrStatus reads next.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_StartPairingInit(CurrentInterface, ref stPairing, ref pairingResp, 10000);
            if (ret != 0)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value =  ErrorClass.DisplayErrorMessage(ret) });
                return apiResult;
            }

            ParserClass.DisplayEcrStatus(pairingResp, stEcho);
            // A 24-byte unique id, every byte 0xFF, used only for the start-and-close cycle below.
            byte[] uniqueId = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            ret = GMPSmartDLL.GMPSmartDLL.FP3_Start(CurrentInterface, ref hTrx, 0, uniqueId, uniqueId.Length, null, 0, null, 0, 10000);
            // The handle returned by FP3_Start is stored before the check that follows. A non-zero
            // handle is closed straight away, so a successful Connection leaves no transaction
            // open.
            AddTrxHandles(CurrentInterface, hTrx, 0);
            ulong currentHandle = GetTransactionHandle(CurrentInterface);
            ret = 0;
            // If FP3_Close fails, the handle stays stored, but the unique id is cleared either
            // way.
            if (currentHandle != 0)
            {
                ret = GMPSmartDLL.GMPSmartDLL.FP3_Close(CurrentInterface, currentHandle, 10000);
                if (ret == GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
                {
                    DeleteTrxHandles(CurrentInterface, currentHandle);
                }
                ClearTransactionUniqueId(CurrentInterface);
            }
            this.HandleErrorCode(ret);



            return apiResult;
        }

        public ApiResult GetCredits()
        {
            ApiResult apiResult = new ApiResult();
            return apiResult;
        }

        /// <summary>
        /// Yazarkasaya seçili olan profil tanımlarını gönderiyor.
        /// </summary>
        public ApiResult SetDefaultConfig()
        {
            ApiResult apiResult = new ApiResult();
            // Departments are built from the configured department matches, and the password also
            // comes from this configuration.
            CashRegisterInterface.Conf.CashRegister settings = Config.get();

            int hData = 0;

            GMPSmartDLL.GMPSmartDLL.FP3_FunctionEcrParameter(CurrentInterface, 120000);
            // All 12 slots are created first, so slots beyond the configured matches are sent as
            // default department structs. The call below always sends 12 slots.
            GMPSmartDLL.ST_DEPARTMENT[] stDepartments = new GMPSmartDLL.ST_DEPARTMENT[12];

            for (var i = 0; i < stDepartments.Length; i++)
            {
                stDepartments[i] = new GMPSmartDLL.ST_DEPARTMENT();
            }

            hData = 0;
            uint ret;
            // Matches are sorted by CashRegisterIndex and then written to consecutive slots
            // starting at 0, so the index value itself is not the slot. For example, indices 3, 1
            // and 7 land in slots 0, 1 and 2 as 1, 3 and 7. A thirteenth match throws
            // IndexOutOfRangeException.
            foreach (var m in settings.cash_register_department_matchs.OrderBy(p => p.CashRegisterIndex).ToList())
            {
                // Convert.ToByte throws when the configured VAT index lies outside 0 to 255.
                stDepartments[hData].u8TaxIndex = Convert.ToByte(m.CashRegisterVatRateIndex);
                stDepartments[hData].szDeptName = m.Name;
                stDepartments[hData].iUnitType = GMPSmartDLL.EItemUnitTypes.ITEM_NUMBER;
                stDepartments[hData].u64Price = 0;
                stDepartments[hData].iCurrencyType = GMPSmartDLL.ECurrency.CURRENCY_TL;
                // Every configured department gets price 0, this fixed limit, the item-count unit
                // type and TL currency.
                stDepartments[hData].u64Limit = 999999999;
                stDepartments[hData].bLuchVoucher = 0;
                hData++;
            }

            // This preset code is what the method reports when no password is configured, because
            // FP3_SetDepartments is then never called.
            ret = 61451;             
            if (!string.IsNullOrEmpty(settings.connection.password))
            {
                ret = Json_GMPSmartDLL.FP3_SetDepartments(Ingenico.CurrentInterface, ref stDepartments, 12, settings.connection.password);
            }
            this.HandleErrorCode(ret);
            
            if (ret != 0)
            {
                this.HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            };

            return apiResult;
        }


        /// <summary>
        /// Yazarkasa vergi oranları ve departmanları alınır.
        /// </summary>
        public ApiResult GetDepartments()
        {
            ApiResult apiResult = new ApiResult();
            int numberOfTaxRatesReceived = 0;
            int numberOfTotalRecordsReceived = 0;
            GMPSmartDLL.ST_TAX_RATE[] stTaxRates = new GMPSmartDLL.ST_TAX_RATE[8];
            GMPSmartDLL.ST_DEPARTMENT[] stDepartments = new GMPSmartDLL.ST_DEPARTMENT[12];
            // Reads up to 8 tax rates. The device's total count goes to the field, and the number
            // received goes to the local that limits the formatting loop.
            uint ret = Json_GMPSmartDLL.FP3_GetTaxRates(CurrentInterface, ref numberOfTotalTaxRates, ref numberOfTaxRatesReceived, ref stTaxRates, 8);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            }

            // Reads up to 12 departments. Only the received count, held in the local that shadows
            // the same-named field, is used to build the rows.
            ret = Json_GMPSmartDLL.FP3_GetDepartments(CurrentInterface, ref numberOfTotalDepartments, ref numberOfTotalRecordsReceived, ref stDepartments, 12);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            }
            List<string> result = new List<string>();

            for (int i = 0; i < numberOfTaxRatesReceived; i++)
            {
                // Rates are held in hundredths of a percent. For example, entry 1 with taxRate 850
                // gives "1    % 8.50", and 1800 gives "% 18.00", because the remainder is padded
                // to two digits.
                result.Add(i.ToString().PadRight(5, ' ') + string.Format("% {0}.{1}", stTaxRates[i].taxRate / 100, (stTaxRates[i].taxRate % 100).ToString().PadLeft(2, '0')));
            }
            result.Add("Id        D.Name   UnitType              Price    CurrencyType        Limit");

            for (int i = 0; i < numberOfTotalRecordsReceived; i++)
            {
                // Each row pads tax index, name, unit type, price, currency and limit to fixed
                // widths. PadRight never truncates, so longer values push the later columns to the
                // right.
                result.Add(stDepartments[i].u8TaxIndex.ToString().PadRight(10) + stDepartments[i].szDeptName.PadRight(10) + stDepartments[i].iUnitType.ToString().PadRight(15) + stDepartments[i].u64Price.ToString().PadRight(10) + stDepartments[i].iCurrencyType.ToString().PadRight(15) + stDepartments[i].u64Limit.ToString().PadRight(10));
            }

            this.HandleErrorCode(ret);

            if (ret != 0)
            {
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            }
            // On success, the result is a List<string>: the tax-rate lines, then the header line,
            // then one line per department.
            apiResult.result = result;
            return apiResult;
        }

        /// <summary>
        /// Açık işlemi kontrol eder
        /// </summary>
        public ApiResult GetSale()
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            // Succeeds only if the active handle refers to a ticket the device can return. The
            // ticket contents are not put into the result.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stTicket, 10000);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                this.HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            }
            return apiResult;
        }

        /// <summary>
        /// Copies the Encoding.Default bytes of the string into the start of arr, with no packing.
        /// For example, "AB12" gives 0x41 0x42 0x31 0x32. The copy length is the character count,
        /// so it throws if arr is shorter than the string.
        /// </summary>
        public static void ConvertAscToBcdArray(string str, ref byte[] arr, int arrLen)
        {
            arrLen = str.Length;

            Array.Copy(Encoding.Default.GetBytes(str), 0, arr, 0, str.Length);
        }

        /// <summary>
        /// Reads the string two characters at a time as hex. For example, "1A2B3C" gives 0x1A 0x2B
        /// 0x3C. An odd trailing character is ignored, a non-hex pair throws FormatException, and
        /// the output array must be long enough.
        /// </summary>
        public static void ConvertStringToHexArray(string s, ref byte[] Out_byteArr, int byteArrLen)
        {
            byte[] b = new byte[s.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                string section = s.Substring(i * 2, 2);
                b[i] = Convert.ToByte(section, 16);
            }

            byteArrLen = b.Length;
            Array.Copy(b, 0, Out_byteArr, 0, b.Length);


        }


        /// <summary>
        /// Fişin üzerine fatura yada fiş numarası basılıyor
        /// </summary>
        /// <param name="header"></param>
        public ApiResult Header(CashRegisterInterface.Entities.Parameters.header header)
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            GMPSmartDLL.ST_INVIOCE_INFO stInvoice = new GMPSmartDLL.ST_INVIOCE_INFO();
            ulong OptionFlags = 0;



            // Invoice fields are filled for docType 1 only. The serial goes into a 25-byte buffer,
            // and the amount is sent in TL.
            if (header.docType == 1)
            {
                stInvoice.source = 0;
                stInvoice.amount = Convert.ToUInt64(header.amount);
                stInvoice.currency = (ushort)GMPSmartDLL.ECurrency.CURRENCY_TL;
                stInvoice.no = new byte[25];
                ConvertAscToBcdArray(header.docSerial, ref stInvoice.no, stInvoice.no.Length);
                stInvoice.date = new byte[3];
                // issueDate.Value throws when the date is null. The year keeps its last two
                // digits. Each decimal pair is parsed as hex, so day 9 becomes byte 0x09, and the
                // bytes come out in day, month, year order.
                ConvertStringToHexArray(header.issueDate.Value.Day.ToString().PadLeft(2, '0') + header.issueDate.Value.Month.ToString().PadLeft(2, '0') + header.issueDate.Value.Year.ToString().Substring(2, 2).PadLeft(2, '0'), ref stInvoice.date, 3);
                // Reversing puts the three date bytes into year, month, day order in the invoice
                // struct.
                Array.Reverse(stInvoice.date);
            }
            // Uses & rather than &&, so both sides are always evaluated. docType 1 without tckvkn
            // starts a plain sale, and the invoice data built above is not sent.
            if (header.docType == 1 & string.IsNullOrEmpty(header.tckvkn))
            {
                uint start = this.StartTicket(GMPSmartDLL.TTicketType.TProcessSale);
                if (start != 0)
                {
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(start) });
                    apiResult.status = HttpStatusCode.BadRequest;
                    return apiResult;
                }
            }
            else
            {
                if (header.docType == 1 & !string.IsNullOrEmpty(header.tckvkn))
                {
                    // For docType 1 the identity number goes into the 12-byte tck_no. The docType
                    // 2 and 3 branches use vk_no instead and are otherwise identical to this one.
                    stInvoice.tck_no = new byte[12];
                    ConvertAscToBcdArray(header.tckvkn, ref stInvoice.tck_no, stInvoice.tck_no.Length);

                    ret = 0;
                    // A transaction is started only when none is open. Its handle is stored even
                    // when FP3_Start fails, in which case the failure is logged and the
                    // option-flag step still runs.
                    if (GetTransactionHandle(CurrentInterface) == 0)
                    {
                        ulong hTrx = 0;
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_Start(CurrentInterface, ref hTrx, this.isBackground, this.GetUniqueIdByInterface(CurrentInterface), 24, null, 0, null, 0, 10000);
                        AddTrxHandles(CurrentInterface, hTrx, this.isBackground);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                        }
                        // Sets option flags to 7, the same value that StartTicket and
                        // ReloadTransaction use, and fails the header if this call fails.
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, this.GetTransactionHandle(CurrentInterface), ref OptionFlags, 7, 0, 10000);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                        }
                    }
                    // The invoice data is sent before the ticket header, and both use the active
                    // handle.
                    ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_SetInvoice(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stInvoice, ref stTicket, 10000);
                    if (ret != 0)
                    {
                        HandleErrorCode(ret);
                        apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                        apiResult.status = HttpStatusCode.BadRequest;
                        return apiResult;
                    }
                    ret = GMPSmartDLL.GMPSmartDLL.FP3_TicketHeader(CurrentInterface, GetTransactionHandle(CurrentInterface), GMPSmartDLL.TTicketType.TInvoice, 10000);
                    // Return code 2078 is accepted like success. Any other non-zero code ends
                    // Header with BadRequest.
                    switch (ret)
                    {
                        case GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS:
                        case 2078:
                            HandleErrorCode(ret);
                            break;
                        default:
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                    }
                }
                else if (header.docType == 2 & !string.IsNullOrEmpty(header.tckvkn))
                {
                    // docType 2 stores the identity number in vk_no.
                    stInvoice.vk_no = new byte[12];
                    ConvertAscToBcdArray(header.tckvkn, ref stInvoice.vk_no, stInvoice.vk_no.Length);
                    ret = 0;
                    if (GetTransactionHandle(CurrentInterface) == 0)
                    {
                        ulong hTrx = 0;
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_Start(CurrentInterface, ref hTrx, this.isBackground, this.GetUniqueIdByInterface(CurrentInterface), 24, null, 0, null, 0, 10000);
                        AddTrxHandles(CurrentInterface, hTrx, this.isBackground);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                        }
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(CurrentInterface), ref OptionFlags, 7, 0, 10000);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                        }
                    }
                    ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_SetInvoice(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stInvoice, ref stTicket, 10000);
                    if (ret != 0)
                    {
                        HandleErrorCode(ret);
                        apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                        apiResult.status = HttpStatusCode.BadRequest;
                        return apiResult;
                    }
                    ret = GMPSmartDLL.GMPSmartDLL.FP3_TicketHeader(CurrentInterface, GetTransactionHandle(CurrentInterface), GMPSmartDLL.TTicketType.TInvoice, 10000);
                    switch (ret)
                    {
                        case GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS:
                        case 2078:
                            HandleErrorCode(ret);
                            break;
                        default:
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                    }
                }
                else if (header.docType == 3 & !string.IsNullOrEmpty(header.tckvkn))
                {
                    // docType 3 stores the identity number in vk_no and, like docType 2, opens a
                    // TInvoice header.
                    stInvoice.vk_no = new byte[12];
                    ConvertAscToBcdArray(header.tckvkn, ref stInvoice.vk_no, stInvoice.vk_no.Length);
                    ret = 0;
                    if (GetTransactionHandle(CurrentInterface) == 0)
                    {
                        ulong hTrx = 0;
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_Start(CurrentInterface, ref hTrx, this.isBackground, this.GetUniqueIdByInterface(CurrentInterface), 24, null, 0, null, 0, 10000);
                        AddTrxHandles(CurrentInterface, hTrx, this.isBackground);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                        }
                        ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(CurrentInterface), ref OptionFlags, 7, 0, 10000);
                        if (ret != 0)
                        {
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                        }
                    }
                    ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_SetInvoice(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stInvoice, ref stTicket, 10000);
                    if (ret != 0)
                    {
                        HandleErrorCode(ret);
                        apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                        apiResult.status = HttpStatusCode.BadRequest;
                        return apiResult;
                    }
                    ret = GMPSmartDLL.GMPSmartDLL.FP3_TicketHeader(CurrentInterface, GetTransactionHandle(CurrentInterface), GMPSmartDLL.TTicketType.TInvoice, 10000);
                    switch (ret)
                    {
                        case GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS:
                        case 2078:
                            HandleErrorCode(ret);
                            break;
                        default:
                            HandleErrorCode(ret);
                            apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                            apiResult.status = HttpStatusCode.BadRequest;
                            return apiResult;
                    }
                }
                else
                {
                    // Reached for docType 2 or 3 without tckvkn and for any other docType. These
                    // are started as a plain sale through StartTicket.
                    uint start = this.StartTicket(GMPSmartDLL.TTicketType.TProcessSale);
                    if (start != 0)
                    {
                        apiResult.valid.Add(new Validation { value = DisplayErrorMessage(start) });
                        apiResult.status = HttpStatusCode.BadRequest;
                        return apiResult;
                    }
                }
            }

            // Only the success paths reach this point, so OK here means the transaction is open
            // and its header is set.
            apiResult.status = HttpStatusCode.OK;
            return apiResult;
        }

        /// <summary>
        /// Yazarkasa bekliyormu bekliyor sa True değer dönüyor
        /// </summary>
        public ApiResult IdleStatus()
        {
            ApiResult apiResult = new ApiResult();
            // The result flag is inverted relative to the handle. An open transaction gives false
            // with OK, and no open transaction gives true with NotFound.
            if (ACTIVE_TRX_HANDLE>0) 
            {
                apiResult.result = false;
                apiResult.status = HttpStatusCode.OK;
            } else
            {
                apiResult.status = HttpStatusCode.NotFound;
                apiResult.result = true;
            }
            return apiResult;
        }

        public string formatAmount(uint amount, GMPSmartDLL.ECurrency currency)
        {
            // Amounts are in hundredths. For example, 12345 in TL gives "123.45 TL" and 5 gives
            // "0.05 TL".
            string res = String.Format("{0}.{1:00}", amount / 100, amount % 100);
            switch (currency)
            {
                case GMPSmartDLL.ECurrency.CURRENCY_DOLAR: res += " $"; break;
                case GMPSmartDLL.ECurrency.CURRENCY_EU: res += " €"; break;
                case GMPSmartDLL.ECurrency.CURRENCY_TL: res += " TL"; break;
                case GMPSmartDLL.ECurrency.CURRENCY_NONE: break;
                // CURRENCY_NONE gets no suffix, and any currency not listed gets " ?".
                default: res += " ?"; break;
            }
            return res;
        }

        private ApiResult GetPayment(GMPSmartDLL.ST_PAYMENT_REQUEST[] stPaymentRequest, int numberOfPayments)
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            string UserResponseText = "";
            // Only the first request element is sent, whatever the array length. The wait
            // argument, 240000, is the largest used in this class.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_Payment(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stPaymentRequest[0], ref stTicket, 240000);
            //Total Receipt Payment kullandığı için katkı payı tutarını da ekliyoruz
            var totalAmount = stTicket.TotalReceiptAmount + stTicket.KatkiPayiAmount;
            // The zero-based index of the last payment on the ticket is set before the return code
            // is examined, so it is present on failed payments too.
            apiResult.result = stTicket.totalNumberOfPayments - 1;
            switch (ret)
            {

                case GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS:
                    if (stPaymentRequest[0].numberOfinstallments != 0)
                    {
                        UserResponseText += String.Format("TAKSIT SAYISI : {0}", stPaymentRequest[0].numberOfinstallments);
                    }
                    // The amount shown is chosen in priority order: cash-advance amount, then
                    // invoice amount, then the first payment for a loyalty-redeem ticket, then the
                    // receipt total.
                    if (stTicket.KasaAvansAmount != 0)
                    {
                        UserResponseText += String.Format("KASA AVANS TOTAL: {0}", this.formatAmount(stTicket.KasaAvansAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                        totalAmount = stTicket.KasaAvansAmount;
                    }
                    else if (stTicket.invoiceAmount != 0)
                    {
                        UserResponseText += String.Format("INVOICE TOTAL : {0}", this.formatAmount(stTicket.invoiceAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                        totalAmount = stTicket.invoiceAmount;
                    }
                    else if (stTicket.ticketType == (byte)GMPSmartDLL.TTicketType.TSurecdenLoyaltyRedeem)
                    {
                        UserResponseText += String.Format("TOTAL : {0}", this.formatAmount(stTicket.stPayment[0].payAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                    }
                    else
                    {
                        UserResponseText += String.Format("TOTAL : {0}", this.formatAmount(stTicket.TotalReceiptAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                    }
                    if (stTicket.CashBackAmount != 0)
                    {
                        UserResponseText += String.Format(Environment.NewLine + "CASHBACK : {0}", this.formatAmount(stTicket.CashBackAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                    }
                    else if (stTicket.ticketType == (byte)GMPSmartDLL.TTicketType.TSurecdenLoyaltyRedeem)
                    {
                        UserResponseText += String.Format(Environment.NewLine + "REMAIN : {0}", this.formatAmount(stTicket.KasaPaymentAmount, GMPSmartDLL.ECurrency.CURRENCY_TL));
                    }
                    else
                    {
                        // With no cash-payment amount, the remainder is totalAmount minus
                        // TotalReceiptPayment. For example, a total of 10000 with 6000 paid shows
                        // "40.00 TL".
                        UserResponseText += String.Format(Environment.NewLine + "REMAIN : {0}", this.formatAmount(stTicket.KasaPaymentAmount != 0 ? stTicket.KasaPaymentAmount - stTicket.stPayment[0].payAmount : totalAmount - stTicket.TotalReceiptPayment, GMPSmartDLL.ECurrency.CURRENCY_TL));
                    }

                    // Types 4 and 16 add bank name, authorization code and card number, all read
                    // from the last payment on the ticket.
                    if (stPaymentRequest[0].typeOfPayment == 4 || stPaymentRequest[0].typeOfPayment == 16)
                    {
                        UserResponseText += String.Format(Environment.NewLine + "{0}", stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.bankName);
                        UserResponseText += String.Format(Environment.NewLine + "ONAY KODU : {0}", stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.authorizeCode);
                        UserResponseText += String.Format(Environment.NewLine + "{0}", stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.stCard.pan);
                    }
                    break;
                case 2086:
                    // For code 2086, bank and application error texts are read from the last
                    // payment, but only when the ticket reports at least one payment.
                    if (stTicket.totalNumberOfPayments != 0 && stTicket.stPayment[0] != null)
                    {
                        if (stPaymentRequest[0].typeOfPayment == 4 || stPaymentRequest[0].typeOfPayment == 16)
                        {
                            UserResponseText += String.Format(Environment.NewLine + "{0}({1})", stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.stPaymentErrMessage.ErrorMsg, stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.stPaymentErrMessage.ErrorCode);
                            UserResponseText += String.Format(Environment.NewLine + "{0}({1})", stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.stPaymentErrMessage.AppErrorMsg, stTicket.stPayment[stTicket.totalNumberOfPayments - 1].stBankPayment.stPaymentErrMessage.AppErrorCode);
                        }
                    }
                    break;
                case 2085:
                    break;

                default:
                    break;
            }
            HandleErrorCode(ret);
            // Every non-zero code, including 2085 and 2086, ends as BadRequest with the library's
            // message.
            if (ret != 0)
            {
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                apiResult.status = HttpStatusCode.BadRequest;
                return apiResult;
            }

            return apiResult;
        }

        /// <summary>
        /// Payment Type ın POS App tipleri için string meta datası alınıyor
        /// </summary>
        /// <param name="m_typeOfPayment"></param>
        private string getAppTypeName(ushort m_typeOfPayment)
        {
            // 0 maps to an empty string. Other values are cast to EVasType, TYPE_ALL also maps to
            // empty, and unlisted values give "TYPE_UNKNOWN".
            if (m_typeOfPayment == 0)
            {
                return "";
            }

            else
            {
                switch ((GMPSmartDLL.EVasType)m_typeOfPayment)
                {
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_ADISYON:
                        return "TYPE_ADISYON";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_IN_FLIGHT:
                        return "TYPE_IN_FLIGHT";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_WORLDLINE:
                        return "TYPE_WORLDLINE";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_OTHER:
                        return "TYPE_OTHER";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_AKTIFNOKTA:
                        return "TYPE_AKTIF.";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_MOBIL_ODEME:
                        return "TYPE_MOBIL_ODEME";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_OTOPARK:
                        return "TYPE_OTOPARK";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_YEMEKCEKI:
                        return "TYPE_YEMEKCEKI";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_LOYALTY:
                        return "TYPE_LOYALTY";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_PAYMENT:
                        return "TYPE_ODEME";
                    case GMPSmartDLL.EVasType.TLV_OKC_ASSIST_VAS_TYPE_ALL:
                        return "";
                    default:
                        return "TYPE_UNKNOWN";
                }
            }
        }

        private string GenerateUniqueId()
        {
            byte[] b = new byte[17];
            // The library fills a 17-byte buffer, which is turned into the string used as the card
            // payment's BankPaymentUniqueId.
            GMPSmartDLL.GMPSmartDLL.GenerateUniqueID(b);
            return GMPSmartDLL.GMP_Tools.GetStringFromBytes(b);
        }

        /// <summary>
        /// Ödeme yapılıyor
        /// </summary>
        /// <param name="paymentItems"></param>
        public ApiResult PaymentItem(CashRegisterInterface.Entities.Parameters.PaymentItem paymentItems)
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            var config = CashRegisterInterface.Conf.Config.get();
            // When an order id is stored in config and order control is on, a payment for any
            // other order is refused. The message names the stored order and table.
            if (!string.IsNullOrEmpty(config.order_id) & config.is_order_id_control == true)
            {
                if(config.order_id!= paymentItems.order_id)
                {
                    apiResult.valid.Add(new Validation { value = config.order_id + " nolu sipariş " + config.table_id+ " nolu masada işlem tamamlanmamıştır. Önce masayı kapatınız." });
                    apiResult.status = HttpStatusCode.BadRequest;
                    return apiResult;
                }
            }
            Utils.ConvertTypeSystemToCashRegisterMainType(paymentItems.paymentType, config.cash_register_payment_type_matchs);
            // Payments are refused when the config has no payment type matches.
            if (config.cash_register_payment_type_matchs == null)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = "Ödeme tipleri tanımı bulunamadı", code = "" });
                return apiResult;
            }


            // paymentType 1 is sent as a cash payment. Option flags are set to 0 here, where other
            // paths use 7, and the ticket must be readable before the payment request is built.
            if (paymentItems.paymentType == 1)
            {
                ushort GMP_KASA_CURRENCY_CODE = (ushort)GMPSmartDLL.ECurrency.CURRENCY_TL;
                GMPSmartDLL.ST_PAYMENT_REQUEST[] stPaymentRequest = new GMPSmartDLL.ST_PAYMENT_REQUEST[1];
                GMPSmartDLL.ST_EXCHANGE_PROFILE[] stExchange = new GMPSmartDLL.ST_EXCHANGE_PROFILE[4];
                ret = 0;

                GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
                ulong OptionFlags = 0;
                // Fails without calling HandleErrorCode, unlike the card and discount branches.
                ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(CurrentInterface), ref OptionFlags, 0, 0, 10000);
                if (ret != 0)
                {
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                    apiResult.status = HttpStatusCode.BadRequest;
                    return apiResult;

                }

                ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stTicket, 10000);
                if (ret != 0)
                {
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                    apiResult.status = HttpStatusCode.BadRequest;
                    return apiResult;
                }

                for (var i = 0; i < stPaymentRequest.Length; i++)
                {
                    stPaymentRequest[i] = new GMPSmartDLL.ST_PAYMENT_REQUEST();
                };



                stPaymentRequest[0].typeOfPayment = 1;
                stPaymentRequest[0].subtypeOfPayment = 0;
                // Amounts go to the device in hundredths. Convert.ToUInt32 rounds half to even, so
                // a price of 12.345 becomes 1234 and a price of 12.5 becomes 1250.
                stPaymentRequest[0].payAmount = Convert.ToUInt32(paymentItems.price * 100);
                stPaymentRequest[0].payAmountCurrencyCode = GMP_KASA_CURRENCY_CODE;

                apiResult = this.GetPayment(stPaymentRequest, 0);

            }
            else if (paymentItems.paymentType == 2) // kredi kartı
            {
                byte banksCount = 0;
                byte in_stPaymentApplicationLength = 0;
                GMPSmartDLL.ST_PAYMENT_APPLICATION_INFO[] stPaymentApplicationInfo2 = new GMPSmartDLL.ST_PAYMENT_APPLICATION_INFO[24];
                uint amount = System.Convert.ToUInt32(paymentItems.price * 100);
                ushort currency_code = (ushort)GMPSmartDLL.ECurrency.CURRENCY_TL;
                // Reads up to 24 payment applications from the device. A failed read or a zero
                // application count stops the card payment before any request is sent.
                uint errorCode = GMPSmartDLL.Json_GMPSmartDLL.FP3_GetPaymentApplicationInfo(CurrentInterface, ref banksCount, ref in_stPaymentApplicationLength, ref stPaymentApplicationInfo2, 24);
                if (errorCode != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
                {
                    HandleErrorCode(errorCode);
                    apiResult.status = HttpStatusCode.BadRequest;
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(errorCode) });
                    return apiResult;
                }

                if (in_stPaymentApplicationLength == 0)
                {
                    apiResult.status = HttpStatusCode.BadRequest;
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(errorCode) });
                    return apiResult;
                }


                GMPSmartDLL.ST_PAYMENT_REQUEST[] stPaymentRequest = new GMPSmartDLL.ST_PAYMENT_REQUEST[1];


                for (var i = 0; i < stPaymentRequest.Length; i++)
                {
                    stPaymentRequest[i] = new GMPSmartDLL.ST_PAYMENT_REQUEST();
                };


                if (currency_code == 0)
                {
                    currency_code = (ushort)GMPSmartDLL.ECurrency.CURRENCY_TL;
                }
                stPaymentRequest[0].BankPaymentUniqueId = GenerateUniqueId();
                int qn = 0;
                int n = 0;

                if (stPaymentRequest[0].subtypeOfPayment == 3)
                {
                    n = (int)amount;
                }

                // paymentType 2 is sent as payment type 4 with subtype 1, no installments, TL
                // currency and a fresh bank unique id.
                stPaymentRequest[0].typeOfPayment = 4;
                stPaymentRequest[0].payAmount = amount;
                stPaymentRequest[0].subtypeOfPayment = 1;

                stPaymentRequest[0].payAmountBonus = (uint)n;

                stPaymentRequest[0].payAmountCurrencyCode = currency_code;
                stPaymentRequest[0].bankBkmId = 0;
                stPaymentRequest[0].numberOfinstallments = (ushort)qn;
                stPaymentRequest[0].transactionFlag = 0;

                // Sets this single bit in the transaction flags on top of 0. A fixed text is
                // attached as raw data, with its byte length.
                stPaymentRequest[0].transactionFlag |= 0x00080000;
                stPaymentRequest[0].rawData = Encoding.Default.GetBytes("RawData from external application for the payment application");
                stPaymentRequest[0].rawDataLen = (ushort)stPaymentRequest[0].rawData.Length;

                apiResult = this.GetPayment(stPaymentRequest, 0);
            }
            else if (paymentItems.paymentType == 9)
            {   //iskonto
                GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
                // paymentType 9 is a discount. The amount in hundredths is sent as a signed int
                // with the label "INDIRIM". Payment types other than 1, 2 and 9 make no device
                // call and return the fresh result.
                ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_Minus(CurrentInterface, GetTransactionHandle(CurrentInterface), System.Convert.ToInt32(paymentItems.price * 100), "INDIRIM", ref stTicket, 65535, 10000);
                if (ret != 0)
                {
                    HandleErrorCode(ret);
                    apiResult.status = HttpStatusCode.BadRequest;
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                    return apiResult;
                }
                // On success the result is the ticket's payment count.
                apiResult.result = stTicket.totalNumberOfPayments;
                apiResult.status = HttpStatusCode.OK;

                HandleErrorCode(ret);
            }

            return apiResult;

        }
        /// <summary>
        /// Açık ödeme var ise geri alıyor.
        /// </summary>
        /// <param name="PaymentIndex"></param>
        public ApiResult ReloadTransaction(int PaymentIndex)
        {
            ApiResult apiResult = new ApiResult();
            decimal order_TotalPayment = 0;
            uint ret;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            ulong OptionFlags = 0;
            var networkConnection = CashRegisterInterface.Conf.Config.get();
            // Reconnects using the terminal ID and serial from config. Any Connection error is
            // returned as it stands.
            apiResult = this.Connection(new Entities.Parameters.Connection { terminalID =networkConnection.connection.terminalID
             ,terminal_serial=networkConnection.connection.terminal_serial});
            if(apiResult.valid.Count>0)
            {
                return apiResult;
            }
             
            
            ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(CurrentInterface), ref OptionFlags, 7, 0, 10000);
           
            if (ret != 0)
            {
               
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }

            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stTicket, 10000);

            if (ret != 0)
            {
               
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }

            // Only non-null payment entries are counted, so a ticket with no recorded payment is
            // reported as "Ödeme çekilemedi".
            if (stTicket.stPayment.Where(p => p != null).Count() > 0)
            {
                // PaymentIndex is zero-based. For example, index 1 needs at least two non-null
                // payments.
                if (stTicket.stPayment.Where(p => p != null).Count() >= PaymentIndex+1)
                {
                    // Only a payment whose paid amount reaches its original amount sets OK and a
                    // total. For example, 2550 becomes 25.50. Otherwise the total stays 0 and the
                    // status is left as Connection set it.
                    if (stTicket.stPayment[PaymentIndex].payAmount >= stTicket.stPayment[PaymentIndex].orgAmount)
                    {
                        apiResult.status = System.Net.HttpStatusCode.OK;
                        order_TotalPayment = (decimal)stTicket.stPayment[PaymentIndex].payAmount / 100;
                    }


                }
                else
                {
                    apiResult.status = HttpStatusCode.BadRequest;
                    apiResult.valid.Add(new Validation { value = "Yazarkasada bekleyen İşlem bulunamadı.."});
                    return apiResult;
                }
            }
            else
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = "Ödeme çekilemedi" });
                return apiResult;
            };
            // The result pairs the ticket's payment count with the decimal total of the chosen
            // payment.
            apiResult.result = new { totalNumberOfPayments = stTicket.totalNumberOfPayments, order_TotalPayment = order_TotalPayment };
            return apiResult;
        }

        /// <summary>
        /// Doküman başlatılıyor
        /// </summary>
        /// <param name="ticketType"></param>
        private uint StartTicket(GMPSmartDLL.TTicketType ticketType)
        {
            ulong hTrx = 0;
            uint ret = 0;
            // When a handle is already open, nothing is sent and 0 is returned, so a second Header
            // call reuses the open ticket.
            if (GetTransactionHandle(CurrentInterface) == 0)
            {
                // The stored unique id is cleared for every ticket type except TProcessSale, which
                // keeps it for the start call.
                if (ticketType != GMPSmartDLL.TTicketType.TProcessSale)
                {
                    this.ClearTransactionUniqueId(CurrentInterface);
                }

                // Eight ASCII bytes are sent as user data with every start made here.
                byte[] userData = new byte[] { (byte)'t', (byte)'e', (byte)'s', (byte)'t', (byte)'d', (byte)'a', (byte)'t', (byte)'a' };
                // The signature length is 0 when TsmSign is null.
                ret = GMPSmartDLL.GMPSmartDLL.FP3_Start(CurrentInterface, ref hTrx, this.isBackground, this.GetUniqueIdByInterface(CurrentInterface), 24, this.TsmSign, (this.TsmSign == null) ? 0 : this.TsmSign.Length, userData, userData.Length, 10000);
                this.AddTrxHandles(CurrentInterface, hTrx, this.isBackground);
                // After code 2080 the stored handle is dropped at once, so the close attempt below
                // receives 0.
                if (ret == 2080)
                {
                    ulong hTrx2 = GetTransactionHandle(CurrentInterface);
                    this.DeleteTrxHandles(CurrentInterface, hTrx2);
                }
                else if (ret == 0)
                {
                    ret = GMPSmartDLL.GMPSmartDLL.FP3_TicketHeader(CurrentInterface, GetTransactionHandle(CurrentInterface), ticketType, 10000);
                }

                // Option flags are set to 7 only after the start and the ticket header have both
                // succeeded.
                if (ret == 0)
                {
                    ulong OptionFlags = 0;
                    ret = GMPSmartDLL.GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(CurrentInterface), ref OptionFlags, 7, 0, 10000);
                }
            }
            // On any failure the transaction is closed, and the handle is dropped only if that
            // close returns 0. The returned code is the first failure, not the close result.
            if (ret != 0)
            {
                HandleErrorCode(ret);
                ulong hTrx2 = GetTransactionHandle(CurrentInterface);
                if (0 == GMPSmartDLL.GMPSmartDLL.FP3_Close(CurrentInterface, hTrx2, 10000))
                {
                    this.DeleteTrxHandles(CurrentInterface, hTrx2);
                }
            }
            return ret;
        }


        /// <summary>
        /// Yazarkasaya ürün bilgisi gönderilir
        /// </summary>
        /// <param name="productItems"></param>
        public ApiResult ProductItem(List<CashRegisterInterface.Entities.Parameters.ProductItem> productItems)
        {

            ApiResult apiResult = new ApiResult();


            // One FP3_ItemSale is sent per item, in list order. The first failure stops the loop,
            // and the items already sent stay on the ticket. An empty list makes no device call.
            foreach (var m in productItems)
            {
                
                uint ret;
                ushort currencyCode = (ushort)GMPSmartDLL.ECurrency.CURRENCY_TL;
                byte unitType = 0;
                GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
                GMPSmartDLL.ST_ITEM stItem = new GMPSmartDLL.ST_ITEM();
                Utils utils = new Utils();
                stItem.type = 1;
                stItem.subType = 0;
                stItem.deptIndex = System.Convert.ToByte(m.dept_id);
                // The price is sent in hundredths, so 4.99 becomes 499. Half values round to even
                // through Convert.ToUInt32.
                stItem.amount = System.Convert.ToUInt32(m.price * 100);			// The product amount and is sent as a integer
                stItem.currency = currencyCode; // 949 TL cinsi
                // The quantity is converted to a whole count, and a fractional quantity is rounded
                // because countPrecition is 0.
                stItem.count = System.Convert.ToUInt32(m.quantity);
                stItem.unitType = unitType;		// The unit type of product sold
                stItem.pluPriceIndex = 0;
                stItem.countPrecition = 0;
                stItem.name = utils.FixTurkishUpperCase(m.name);
                stItem.barcode = m.barcode;
                stTicket.SaleInfo[0] = new GMPSmartDLL.ST_SALEINFO();
                ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_ItemSale(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stItem, ref stTicket, 10000);

                // On failure the loop ends, and the result carries only the failing item's
                // message.
                if (ret != 0)
                {
                    HandleErrorCode(ret);
                    apiResult.status = HttpStatusCode.BadRequest;
                    apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                    break;
                }
            }
            return apiResult;

        }

        public ApiResult sale_info()
        {
            ApiResult apiResult = new ApiResult();
            uint ret;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            // Ticket data is read from the active handle. On success the result combines it with
            // the configured terminal ID.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stTicket, 10000);

            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }
            var manager = CashRegisterInterface.Conf.Config.get();
            apiResult.status = HttpStatusCode.OK;
            // The date is read as yyMMdd and rebuilt as dd.MM.20yy, and the time's first four
            // characters become HH:mm. Shorter strings throw ArgumentOutOfRangeException.
            apiResult.result = new
            {
                terminalId = manager.connection.terminalID,
                Fno = stTicket.FNo.ToString(),
                Zno = stTicket.ZNo.ToString(),
                date = stTicket.szTicketDate.Substring(4, 2) + "." + stTicket.szTicketDate.Substring(2, 2) + ".20" + stTicket.szTicketDate.Substring(0, 2),
                time = stTicket.szTicketTime.Substring(0, 2) + ":" + stTicket.szTicketTime.Substring(2, 2)
            };
            return apiResult;
        }

        /// <summary>
        /// Hata kodunun mesajı alınıyor
        /// </summary>
        public static string DisplayErrorMessage(uint errorCode)
        {
            // The library writes the message text into a 256-byte buffer.
            byte[] error = new byte[256];
            GMPSmartDLL.GMPSmartDLL.GetErrorMessage(errorCode, error);
            // The code is printed in hex, padded to at least four digits, so 255 gives "0x00FF".
            // Every NUL character in the text is removed.
            return ("Hata Kodu = 0x" + errorCode.ToString("X2").PadLeft(4, '0') + " : " + GMP_Tools.SetEncoding(error)).Replace("\0", "");
        }

        /// <summary>
        /// Özel ödeme anlarında açık kalan işlemleri kapatmak için yazıldı
        /// </summary>
        public ApiResult VoidReceipt(string order_id)
        {
            uint ret = 0;
            GMPSmartDLL.ST_TICKET stTicket = new GMPSmartDLL.ST_TICKET();
            ApiResult apiResult = new ApiResult();
            // Voids everything on the active ticket and then closes it. Either failure returns
            // only a message, with no status set, and leaves the handle stored for another
            // attempt.
            ret = GMPSmartDLL.Json_GMPSmartDLL.FP3_VoidAll(CurrentInterface, GetTransactionHandle(CurrentInterface), ref stTicket, 10000);
            if (ret != 0)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }

            // Runs only after the void succeeds.
            ret = GMPSmartDLL.GMPSmartDLL.FP3_Close(CurrentInterface, GetTransactionHandle(CurrentInterface), 10000);
            if (ret != 0)
            {
                HandleErrorCode(ret);
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
                return apiResult;
            }
            // The handle and unique id are released only after the close has succeeded.
            this.DeleteTrxHandles(CurrentInterface, GetTransactionHandle(CurrentInterface));
            this.ClearTransactionUniqueId(CurrentInterface);
            return apiResult;
        }

        public ApiResult DisConnection()
        {
            // DisConnection, VoidItems and StatusCheck make no device call and return the same
            // fixed message.
            return NotSupported();
        }

        public ApiResult VoidItems()
        {
            return NotSupported();
        }

        public ApiResult StatusCheck()
        {
            return NotSupported();
        }

        private static ApiResult NotSupported()
        {
            // Only a message is added. The status is left as ApiResult sets it.
            ApiResult apiResult = new ApiResult();
            apiResult.valid.Add(new Validation { value = "Cihaz desteklemiyor." });
            return apiResult;
        }

        /// <summary>
        /// X raporu alınıyor
        /// </summary>
        public ApiResult XReport()
        {
            // X and Z reports send empty function parameters, and only the function flag differs
            // between them.
            return this.FunctionReport(GMPSmartDLL.FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_X_RAPOR, new GMPSmartDLL.ST_FUNCTION_PARAMETERS());
        }

        /// <summary>
        /// Z raporu alınıyor
        /// </summary>
        public ApiResult ZReport()
        {
            return this.FunctionReport(GMPSmartDLL.FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR, new GMPSmartDLL.ST_FUNCTION_PARAMETERS());
        }

        /// <summary>
        /// İki tarih arası mali rapor alınıyor. Kopya ve detay seçimi cihaza gönderilmez.
        /// </summary>
        /// <param name="periodicDateReport"></param>
        public ApiResult PeriodicDateReport(CashRegisterInterface.Entities.Parameters.PeriodicDateReport periodicDateReport)
        {
            GMPSmartDLL.ST_FUNCTION_PARAMETERS stFunctionParameters = new GMPSmartDLL.ST_FUNCTION_PARAMETERS();
            // Day, month and year of each bound are copied from the caller's dates, with the year
            // as a full four-digit ushort.
            stFunctionParameters.start.date = new GMPSmartDLL.ST_DATE { day = (byte)periodicDateReport.firstDay.Day, month = (byte)periodicDateReport.firstDay.Month, year = (ushort)periodicDateReport.firstDay.Year };
            stFunctionParameters.finish.date = new GMPSmartDLL.ST_DATE { day = (byte)periodicDateReport.lastDay.Day, month = (byte)periodicDateReport.lastDay.Month, year = (ushort)periodicDateReport.lastDay.Year };
            return this.FunctionReport(GMPSmartDLL.FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_MALI_RAPOR, stFunctionParameters);
        }

        private ApiResult FunctionReport(GMPSmartDLL.FunctionFlags functionFlag, GMPSmartDLL.ST_FUNCTION_PARAMETERS stFunctionParameters)
        {
            ApiResult apiResult = new ApiResult();
            // Reports use only the interface handle, not the transaction handle, so no open
            // receipt is needed. The wait argument, 120000, matches SetDefaultConfig.
            uint ret = GMPSmartDLL.GMPSmartDLL.FP3_FunctionReports(CurrentInterface, functionFlag, ref stFunctionParameters, 120000);
            if (ret != GMPSmartDLL.GMPSmartDLL.FPTR_SUCCESS)
            {
                HandleErrorCode(ret);
                apiResult.status = HttpStatusCode.BadRequest;
                apiResult.valid.Add(new Validation { value = DisplayErrorMessage(ret) });
            }
            return apiResult;
        }

        /// <summary>
        /// Tek seferde satış: başlık, ürünler, her ödeme ve fiş kapatma. İlk hata dönülür ve
        /// fiş cihazda açık kalır.
        /// </summary>
        /// <param name="sales"></param>
        public ApiResult Sale(CashRegisterInterface.Entities.Parameters.Sale sales)
        {
            ApiResult apiResult = this.Header(sales.header);
            if (apiResult.valid.Count > 0)
            {
                return apiResult;
            }
            apiResult = this.ProductItem(sales.items);
            if (apiResult.valid.Count > 0)
            {
                return apiResult;
            }
            // Payments run in list order, and each one passes through PaymentItem's order check.
            // An empty payment list goes straight to closing.
            foreach (var paymentItem in sales.payment_items)
            {
                apiResult = this.PaymentItem(paymentItem);
                if (apiResult.valid.Count > 0)
                {
                    return apiResult;
                }
            }
            // The footer remarks and the header's order id are passed on to CloseReceipt, whose
            // result becomes Sale's result.
            return this.CloseReceipt(sales.footer_remark, sales.header.order_id);
        }
    }
}
