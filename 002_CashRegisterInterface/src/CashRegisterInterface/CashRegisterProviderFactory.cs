/*
 * Builds a new provider on each Create call from the brand chosen at construction: Hugin gives the
 * Hugin provider, GMP the Ingenico one and PrinoNo the Beko one.
 */
using CashRegisterInterface.Types;

namespace CashRegisterInterface
{
    /// <summary>
    /// Creates the provider that drives the chosen register brand.
    /// </summary>
    public class CashRegisterProviderFactory
    {
        private readonly CashRegisterProvider provider;

        public CashRegisterProviderFactory(CashRegisterProvider provider)
        {
            this.provider = provider;
        }

        public ICashRegisterProvider Create()
        {
            switch (provider)
            {
                case CashRegisterProvider.Hugin:
                    return new Providers.Hugin.Hugin();
                case CashRegisterProvider.GMP:
                    return new Providers.Ingenico.Ingenico();
                case CashRegisterProvider.PrinoNo:
                    return new Providers.Beko.Beko();
                default:
                    // An integer outside the three members, such as (CashRegisterProvider)3 read
                    // from settings, ends up here and throws.
                    throw new System.ArgumentOutOfRangeException(nameof(provider));
            }
        }
    }
}
