/*
 * Promotion kinds for these models, with explicit values 1 and 2.
 */
namespace CashRegisterInterface.Providers.Ingenico.GmpSampleSim.Models
{

    public enum PromotionType
    {
        DISCOUNT = 1,

        INCREASE = 2
    }
}
