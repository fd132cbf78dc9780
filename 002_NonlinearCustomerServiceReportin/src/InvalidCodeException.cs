using System;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Thrown when a printable code cannot be read back into its value.
    /// </summary>
    [Serializable]
    internal class InvalidCodeException : Exception
    {
        public InvalidCodeException(string message) : base(message)
        {
        }
    }
}
