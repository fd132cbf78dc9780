/*
 * Shares one namespace manager that binds the prefix "res" to the response namespace, so XPath
 * queries on the service's answers can name their elements as res:name.
 */
using System.Xml;

namespace Nonlinear.CustomerService.Reporting
{
    /// <summary>
    /// The namespaces of the customer report service's answers.
    /// </summary>
    internal static class XmlNamespaces
    {
        public static readonly XmlNamespaceManager Manager = CreateManager();

        private static XmlNamespaceManager CreateManager()
        {
            var manager = new XmlNamespaceManager(new NameTable());
            manager.AddNamespace("res", "urn://crs.nonlinear.com/codebase/response/1.0");
            return manager;
        }
    }
}
