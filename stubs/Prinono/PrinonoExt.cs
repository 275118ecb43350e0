// Stand-in for the PrinoNo register's native library (PrinonoExt). There is no device behind it:
// each call succeeds and leaves no error detail behind.
namespace Prinono
{
    public static class PrinonoExt
    {
        private static PrinonoExtErrorDetail lastErrorDetail = PrinonoExtErrorDetail.PrinonoNoErrorDetail;

        /// <summary>
        /// The detail of the last call's error, PrinonoNoErrorDetail after a call that succeeded.
        /// </summary>
        public static PrinonoExtErrorDetail ErrorDetail()
        {
            return lastErrorDetail;
        }

        public static PrinonoExtError UnblockEcrKeys()
        {
            return Done();
        }

        public static PrinonoExtError XReport()
        {
            return Done();
        }

        public static PrinonoExtError ZReport()
        {
            return Done();
        }

        private static PrinonoExtError Done()
        {
            lastErrorDetail = PrinonoExtErrorDetail.PrinonoNoErrorDetail;
            return PrinonoExtError.PrinonoNoError;
        }
    }
}
