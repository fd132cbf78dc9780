using System;
using System.Reflection;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// Product, company and version of the program that runs (its entry assembly); null where
    /// they are unknown.
    /// </summary>
    internal static class ProgramVersionInfo
    {
        private static readonly Assembly entryAssembly = Assembly.GetEntryAssembly();

        public static string Product
        {
            get { return Attribute<AssemblyProductAttribute>()?.Product; }
        }

        public static string Company
        {
            get { return Attribute<AssemblyCompanyAttribute>()?.Company; }
        }

        public static Version Version
        {
            get { return entryAssembly?.GetName().Version; }
        }

        private static T Attribute<T>() where T : Attribute
        {
            return entryAssembly == null ? null : (T)System.Attribute.GetCustomAttribute(entryAssembly, typeof(T));
        }
    }
}
