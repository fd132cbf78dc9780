namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// A 64 bit value written as a code that a person can read out and type back.
    /// </summary>
    internal interface IPrintableCode
    {
        ulong Value { get; }

        string Text { get; set; }
    }
}
