namespace CashRegisterInterface.Types
{
    /// <summary>
    /// The register brands a program can drive. Stored as connection.providerID in
    /// cashregister.json.
    /// </summary>
    public enum CashRegisterProvider
    {
        Hugin,
        GMP,
        PrinoNo
    }
}
