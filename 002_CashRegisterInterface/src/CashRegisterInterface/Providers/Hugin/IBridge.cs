/*
 * Declares what a Hugin provider relies on: a connection, an FP300 compact printer, and logging
 * with or without text.
 */
using Hugin.POS.CompactPrinter.FP300;
using Hugin.Common;

namespace CashRegisterInterface.Providers.Hugin
{
    enum ContentType { NONE, REPORT, FILE }
    public interface IBridge
    {
        IConnection Connection { get; }
        global::Hugin.POS.CompactPrinter.FP300.ICompactPrinter Printer { get; }

        void Log(string log);
        void Log();
    }
}
