/*
 * Adapts a fiscal POS device to ICashRegisterProvider through two channels.
 * IntegrationHub.POSCommunication takes baskets as JSON and answers through two callbacks. Static
 * PrinonoExt calls handle X and Z reports, key unblocking and error detail. Connection must run
 * first, since it creates the shared communication object and registers the callbacks.
 * deviceStateCallback then maintains the static isDeviceConnected flag, which Header checks before
 * copying the order id into the saved config. Both static fields are shared by every Beko
 * instance, and most other operations return a fixed status or validation message without calling
 * the device.
 */
using CashRegisterInterface.Entities.Parameters;
using Prinono;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CashRegisterInterface.Providers.Beko
{
    /// <summary>
    /// Payment line serialized into the basket; inside this namespace the name PaymentItem resolves
    /// to this class, not to the Entities.Parameters one.
    /// </summary>
    public class PaymentItem
    {
        public int amount { get; set; }
        public int type { get; set; }
        public string description { get; set; } = "NAKIT";
        

    }
    public partial class Beko : ICashRegisterProvider
    {
        /// <summary>
        /// Assigned only by Connection and kept for the process, so it is null until Connection has
        /// run.
        /// </summary>
        public static IntegrationHub.POSCommunication communication;
        /// <summary>
        /// Written only by deviceStateCallback and read by Header, so it stays false until the
        /// device reports a connected state.
        /// </summary>
        public static bool isDeviceConnected = false;
        /// <summary>
        /// Registered with the communication object in Connection; the work runs in a thread-pool
        /// task, so the callback returns before any message box is closed.
        /// </summary>
        public void serialInCallback(int type, [MarshalAs(UnmanagedType.BStr)] String value)
        {
            Task.Run(() =>
            {
                // The task works on a fresh copy of the marshaled string.
                String serialIn = String.Copy(value);

                // Type 9 only shows a message asking the user to make sure the POS application is
                // open and to try again.
                if (type == 9)
                    MessageBox.Show("Sepet POS tarafından işlenemedi lütfen POS uygulamasının açık olduğuna emin olup tekrar deneyiniz!", "Sepet İşlenemedi", MessageBoxButtons.OK);
                
                if(type == 3)
                {
                    try
                    {
                        // A payload that fails to parse, or parses to null, ends in the catch,
                        // which prints "ERROR" and tells the user the payment info was unreadable.
                        ReceiptInfo receiptInfo = JsonConvert.DeserializeObject<ReceiptInfo>(serialIn);
                        String result = "";
                        // Status 0 is reported as a successful payment, any other value as a
                        // failed one.
                        if (receiptInfo.status == 0)
                        {
                            result = "Ödeme başarılı!";
                        }
                        else
                        {
                            result = "Ödeme başarısız";
                        }
                        MessageBox.Show(result, "Ödeme bilgisi alındı", MessageBoxButtons.OK);
                    }
                    catch
                    {
                        Console.WriteLine("ERROR");
                        MessageBox.Show("Ödeme bilgisi okunamadı", "Ödeme bilgisi alındı", MessageBoxButtons.OK);
                    }
                }

                // Every type, including 9 and 3, is also written to the console with its raw
                // value.
                Console.WriteLine("");
                Console.WriteLine("TokenDotNet serialInCallback type: " + type);
                Console.WriteLine("");
                Console.WriteLine("TokenDotNet serialInCallback value: " + serialIn);
                Console.WriteLine("");
                Console.WriteLine("");
                return;
            });
        }

        /// <summary>
        /// Runs in a task like serialInCallback; the fiscal id is only logged, and the shared
        /// connected flag follows the reported state.
        /// </summary>
        public void deviceStateCallback(bool isConnected, [MarshalAs(UnmanagedType.BStr)] String id)
        {
            Task.Run(() =>
            {
                string fiscalId = String.Copy(id);

                Console.WriteLine("TokenDotNet deviceStateCallback fiscalId: " + fiscalId);

                if (isConnected)
                    isDeviceConnected = true;
                else
                {
                    isDeviceConnected = false;
                }
            });
        }
        public String ErrorDetailString()
        {
            PrinonoExtErrorDetail detail = PrinonoExt.ErrorDetail();
            // Empty when there is no detail, otherwise "Hata Detayı: " plus the numeric code and
            // enum name, which ProductItem, XReport and ZReport append to their messages.
            return (detail == PrinonoExtErrorDetail.PrinonoNoErrorDetail) ? "" : "Hata Detayı: " + (int)detail + " (" + detail.ToString() + ")";
        }
        /// <summary>
        /// Returns OK without contacting the device; CloseReceipt and VoidReceipt below behave the
        /// same way.
        /// </summary>
        public ApiResult CancelPaymentItem(int paymentSequenceNo, string order_id)
        {
            return new ApiResult() { status = System.Net.HttpStatusCode.OK };
        }

        public ApiResult CloseReceipt(string[] remarks, string order_id)
        {
            return new ApiResult() { status = System.Net.HttpStatusCode.OK };
        }

        public ApiResult Connection(Connection connection)
        {
            ApiResult result = new ApiResult();

            // The communication object is fetched by name and both callbacks are attached before
            // anything is sent, so replies to the basket reach them.
            communication = IntegrationHub.POSCommunication.getInstance("TOKEN FINTECH");
            communication.setDeviceStateCallback(deviceStateCallback);
            communication.setSerialInCallback(serialInCallback);

            

            // The basket sent on connect is built here with fixed customer details, document type
            // 2 and a single item.
            Basket basket = new Basket();
            basket.customerInfo = new CustomerInfo();
            basket.customerInfo.buildingName = "Building B";
            basket.customerInfo.buildingNumber = "202";
            basket.customerInfo.cityName = "City Y";
            basket.customerInfo.citySubdivisonName = "Subdivision 2";
            basket.customerInfo.country = "Country B";
            basket.customerInfo.email = "customer2@example.com";
            basket.customerInfo.isLock = false;
            basket.customerInfo.name = "Örnek Müşteri";
            basket.customerInfo.postalZone = "67890";
            basket.customerInfo.region = "Region Y";
            basket.customerInfo.room = "20";
            basket.customerInfo.street = "Street B";
            basket.customerInfo.taxID = "0987654321";
            basket.customerInfo.taxScheme = "Scheme B";
            basket.customerInfo.telefax = "654321";
            basket.customerInfo.telephone = "0123456789";
            basket.documentType = 2;

            // After this item a cash payment line (type 1, NAKIT) is added whose amount comes from
            // basket.calculatePrice() over the items.
            basket.items.Add(new Item() { barcode = "", name = "10", pluNo = 0, price = 10000, sectionNo = 3, taxPercent = 20, type = 0, unit = "Adet", vatID = 0, limit = 0, quantity = 1000, paymentType = 0 });
            //Ödeme girilir
            basket.paymentItems.Add( new PaymentItem { amount = basket.calculatePrice(), description = "NAKIT", type = 1 });
            // Serialized with Newtonsoft.Json and handed over as a string; the returned ApiResult
            // stays as constructed whatever the device replies.
            communication.sendBasket(JsonConvert.SerializeObject(basket));

            return result;
        }

        /// <summary>
        /// Unblocks the ECR keys through PrinonoExt and still reports "Cihaz desteklemiyor." to the
        /// caller.
        /// </summary>
        public ApiResult DisConnection()
        {
            ApiResult result = new ApiResult();

            PrinonoExt.UnblockEcrKeys();

            result.valid.Add(new Validation()
            {
                value = "Cihaz desteklemiyor."
            });
            return result;
        }

        public ApiResult GetCredits()
        {
            return new ApiResult()
            {
                valid = { new Validation() {
                        value = "Cihaz desteklemiyor."
                    }
                }
            };
        }

        public ApiResult GetDepartments()
        {
            return new ApiResult()
            {
                valid = { new Validation() {
                        value = "Cihaz departman çağırmayı desteklemiyor."
                    }
                }
            };
        }

        public ApiResult GetSale()
        {
            return new ApiResult()
            {
                valid = { new Validation() {
                        value = "Cihaz fiş geri çağırmayı desteklemiyor."
                    }
                }
            };
        }

        public ApiResult Header(header header)
        {
            var fiscalResult = new ApiResult();

            // Without a connected state reported by deviceStateCallback, the header is refused
            // with BadRequest and a message asking for a cashier login on the POS.
            if (!isDeviceConnected)
            {
                fiscalResult.valid.Add(new Validation()
                {
                    value = "Yazarkasa Pos cihazı üzerinden kasiyer girişi yapınız"
                });

                fiscalResult.status = System.Net.HttpStatusCode.BadRequest;
                return fiscalResult;
            }

            // The stored settings are read, given this header's order id and written back whole,
            // since Config.set replaces the entire file.
            var config = CashRegisterInterface.Conf.Config.get();
            config.order_id = header.order_id;
            CashRegisterInterface.Conf.Config.set(config);
            fiscalResult.status = System.Net.HttpStatusCode.OK;
            return fiscalResult;
        }


        public ApiResult IdleStatus()
        {
            var ApiResult = new ApiResult();

            return ApiResult;
        }

        /// <summary>
        /// Overload taking this namespace's PaymentItem; it does not implement the interface member
        /// and always answers BadRequest.
        /// </summary>
        public ApiResult PaymentItem(PaymentItem paymentItems)
        {
            return new ApiResult() { status = System.Net.HttpStatusCode.BadRequest };
        }

        public ApiResult PeriodicDateReport(PeriodicDateReport periodicDateReport)
        {
            var ApiResult = new ApiResult();

            ApiResult.valid.Add(new Validation
            {
                value = "Cihaz rapor desteği vermiyor."
            });

            return ApiResult;
        }

        public ApiResult ProductItem(List<Entities.Parameters.ProductItem> productItems)
        {
            ApiResult result = new ApiResult();

            PrinonoExtError lastError = PrinonoExtError.PrinonoNoError;

            PrinonoEcrMultipleSaleItems itemList;

            // One device entry per product; an empty list gives a zero-length array and a count of
            // 0, and the count is narrowed to ushort.
            itemList.items = new PrinonoEcrSaleItem[productItems.Count];
            itemList.count = (ushort)productItems.Count;

            for (int i = 0; i < productItems.Count; i++)
            {
                itemList.items[i].discountAmount = 0;
                itemList.items[i].discountRate = 0;

                // Quantity in thousandths: 1.5 becomes 1500 and 0.25 becomes 250; the decimal cast
                // drops further digits and throws OverflowException outside the uint range, as for
                // quantities of -0.001 or less.
                itemList.items[i].multiplier = (uint)(productItems[i].quantity * 1000);
                itemList.items[i].name = productItems[i].name;
                itemList.items[i].section = (byte)productItems[i].dept_id;
                itemList.items[i].unit = Unit.Quantity;
                // Price in hundredths: 12.34 becomes 1234, 12.345 also becomes 1234 after
                // truncation, and a price of -0.01 or below throws OverflowException.
                itemList.items[i].unitPrice = (ulong)(productItems[i].price * 100);
            }

            // On an error, the message with code, name and detail is both logged through
            // Config.log and returned with BadRequest.
            if (lastError == PrinonoExtError.PrinonoNoError)
                result.status = System.Net.HttpStatusCode.OK;
            else
            {
                CashRegisterInterface.Conf.Config.log("Hata: " + (int)lastError + " (" + lastError.ToString() + ")\n" + ErrorDetailString());

                result.valid.Add(new Validation()
                {
                    value = "Hata: " + (int)lastError + " (" + lastError.ToString() + ")\n" + ErrorDetailString()
                });
                result.status = System.Net.HttpStatusCode.BadRequest;
            }
            return result;
        }

        public ApiResult ReloadTransaction(int PaymentIndex)
        {
            var ApiResult = new ApiResult();

            ApiResult.valid.Add(new Validation
            {
                value = "Cihaz ödemeyi geri çağırma desteği vermiyor. Manuel olarak ödemeyi girerek devam ediniz."
            });

            return ApiResult;
        }

        /// <summary>
        /// Returns OK after reading the settings, and Config.get creates cashregister.json with
        /// defaults if it is missing.
        /// </summary>
        public ApiResult sale_info()
        {
            var fiscalResult = new ApiResult();

            var c = CashRegisterInterface.Conf.Config.get();

            fiscalResult.status = System.Net.HttpStatusCode.OK;
            return fiscalResult;
        }

        public ApiResult SetDefaultConfig()
        {
            var fiscalResult = new ApiResult();

            return fiscalResult;

        }

        public ApiResult StatusCheck()
        {

            return new ApiResult()
            {
                valid = { new Validation() {
                        value = "Cihaz desteklemiyor."
                    }
                }
            };
        }

        public ApiResult VoidItems()
        {
            return new ApiResult()
            {
                valid = { new Validation() {
                        value = "Cihaz desteklemiyor."
                    }
                }
            };
        }

        public ApiResult VoidReceipt(string order_id)
        {
            return new ApiResult() { status = System.Net.HttpStatusCode.OK };
        }

        public ApiResult XReport()
        {
            // The report is requested through PrinonoExt; on failure the code, name and detail go
            // into a validation message, and status is set on neither path.
            PrinonoExtError lastError = PrinonoExt.XReport();
            var fiscalResult = new ApiResult();
            if (lastError != PrinonoExtError.PrinonoNoError)
            {
                fiscalResult.valid.Add(new Validation() { value = "X Raporu alınamadı.. Hata: " + (int)lastError + " (" + lastError.ToString() + ")\n" + ErrorDetailString() });
            }

            return fiscalResult;

        }

        public ApiResult ZReport()
        {
            // Same flow as XReport, for the Z report.
            PrinonoExtError lastError = PrinonoExt.ZReport();
            var fiscalResult = new ApiResult();
            if (lastError != PrinonoExtError.PrinonoNoError)
            {
                fiscalResult.valid.Add(new Validation() { value = "Z Raporu alınamadı.. Hata: " + (int)lastError + " (" + lastError.ToString() + ")\n" + ErrorDetailString() });
            }


            return fiscalResult;

        }

        /// <summary>
        /// Implements the interface member for Entities.Parameters.PaymentItem and returns an
        /// ApiResult as constructed, without any device action.
        /// </summary>
        public ApiResult PaymentItem(Entities.Parameters.PaymentItem paymentItems)
        {
            return new ApiResult();
        }

    }
}
