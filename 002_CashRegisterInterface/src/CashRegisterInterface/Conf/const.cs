/*
 * Keeps the program's small file store next to the running assembly. ReceiptLog saves and reloads
 * one JSON header per order under a receipts folder. Config appends dated log lines under a logs
 * folder and reads or writes the single cashregister.json settings file two folders up. Each file
 * operation runs under a static lock object, one for receipts, one for log lines and one for the
 * settings file, so threads of this process do not interleave on the same file. CashRegister is
 * the shape of that settings file.
 */
using CashRegisterInterface.Entities.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CashRegisterInterface.Conf
{
    public static class ReceiptLog
    {
        /// <summary>
        /// Shared by write and read, so a read in this process waits until a running write of any
        /// receipt has finished.
        /// </summary>
        static Object receipt_locker = new Object();
        public static void write(header header)
        {
            var path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The order id becomes the file name; a null order_id concatenates as empty and yields
            // a file named .json.
            var filepath = path + @"\receipts\" + header.order_id + ".json";
            if (!Directory.Exists(path + @"\receipts"))
            {
                Directory.CreateDirectory(path + @"\receipts");
            }
            // The file is deleted before it is opened in append mode, so it holds only the latest
            // header. The delete happens inside the lock.
            lock (receipt_locker)
            {
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                using (StreamWriter writer = new StreamWriter(filepath, true))
                {
                    writer.Write(JsonConvert.SerializeObject(header));
                }
            }
        }


        /// <summary>
        /// Loads the header that write saved for the same order id; File.ReadAllText throws when no
        /// such file exists, and the exception reaches the caller.
        /// </summary>
        public static header read(string order_id)
        {
            lock (receipt_locker)
            {
                return JsonConvert.DeserializeObject<header>(File.ReadAllText(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\receipts\" + order_id + ".json"));
            }
        }
    }

    public static class Config
    {
        private static Object locker = new Object();
        private static Object config_locker = new Object();
        
        public static void log(String logMesaji)
        {
            var path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // One log file per calendar day, named from DateTime.Today in dd-MM-yyyy form, so all
            // messages of a day land in the same file.
            var filepath = path + @"\logs\" + DateTime.Today.ToString("dd-MM-yyyy") + "_log.txt";
            if (!Directory.Exists(path + @"\logs"))
            {
                Directory.CreateDirectory(path + @"\logs");
            }
            lock (locker)
            {
                // Append mode keeps the earlier lines of the day; each new line starts with a
                // minute-precision timestamp followed by " : ".
                using (StreamWriter writer = new StreamWriter(filepath, true))
                {
                    writer.WriteLine(DateTime.Now.ToString("dd-MM-yyyy HH:mm") + " : " + logMesaji);
                }
            }

        }

        public static CashRegister get()
        {
            // Two folders above the assembly directory: with the assembly in X\bin\Debug the
            // settings file is X\cashregister.json.
            var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..", ".."));
            lock (config_locker)
            {
                // On first use a default CashRegister is written and then read back, so the caller
                // gets an object whose lists and connection are null and whose flags are false.
                if (!File.Exists(path + @"\cashregister.json"))
                {
                    File.WriteAllText(path + @"\cashregister.json", JsonConvert.SerializeObject(new CashRegister()));
                }
                return JsonConvert.DeserializeObject<CashRegister>(File.ReadAllText(path + @"\cashregister.json"));
            }
        }
        public static void set(CashRegister conf)
        {
            var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..", ".."));
            lock (config_locker)
            {
                // Replaces the whole file with conf, so a caller changing one field must start
                // from the object returned by get, as Beko.Header does with order_id.
                File.WriteAllText(path + @"\cashregister.json", JsonConvert.SerializeObject(conf));
            }
        }
    }

    /// <summary>
    /// Serialized as a whole to cashregister.json by Config; members absent from the JSON come back
    /// with their default values.
    /// </summary>
    public class CashRegister
    {
        public bool isConnected { get; set; }
        public Entities.Parameters.Connection connection { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_creditcard_payment_type_matchs { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_currency_type_matchs { get; set; }
        public List<CashRegisterPaymentTypeMap> cash_register_payment_type_matchs { get; set; }
        public List<CashRegisterDepartmentMap> cash_register_department_matchs { get; set; }
        public string table_id { get; set; }
        /// <summary>
        /// Written by Beko.Header with the order id of each header it accepts.
        /// </summary>
        public string order_id { get; set; }
        public bool is_order_id_control { get; set; }
       
    }

    public class CashRegisterTaxRateMap
    {
            public int id { get; set; }
            public int cashRegisterID { get; set; }
            public int systemKDVRateID { get; set; }
            public int systemRateRate { get; set; }
            public int cashRegisterTaxRate { get; set; }
            public string cashRegisterTaxRateID { get; set; }
            public int companyID { get; set; }
            public int branchID { get; set; }
            public int status { get; set; }
            public string cashRegisterDeptID { get; set; }
            public string name { get; set; }
    }

    public class CashRegisterDepartmentMap
    {
            public int Id { get; set; } = 0;
            public string Name { get; set; } = null;
            public int CashRegisterIndex { get; set; } = 0;
            public int Status { get; set; }
            public int CashRegisterId { get; set; } = 0;
            public int CashRegisterTaxRateMapId { get; set; } = 0;
            public int CashRegisterVatRateIndex { get; set; } = 0;
        

    }

    public class CashRegisterPaymentTypeMap
    {
            public int parentID { get; set; } = 0;
            public int id { get; set; } = 0;
            public int cashRegisterID { get; set; } = 0;
            public int paymentTypeID { get; set; } = 0;
            public int cashRegisterPaymentTypeID { get; set; } = 0;
            public int branchID { get; set; } = 0;
            public int companyID { get; set; } = 0;
            public int status { get; set; } = 0;
            public string name { get; set; } = null;
        
    }


    public class CashRegisterPaymentCreditTypeMap
    {
            public int id { get; set; } = 0;
            public int cashRegisterID { get; set; } = 0;
            public int paymentTypeID { get; set; } = 0;
            public int cashRegisterPaymentTypeID { get; set; } = 0;
            public int branchID { get; set; } = 0;
            public int companyID { get; set; } = 0;
            public int status { get; set; } = 0;
            public string name { get; set; } = null;
        
    }
}
