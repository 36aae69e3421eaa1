using System;
using System.Reflection;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The running program's name and version, from its entry assembly.
    /// </summary>
    public static class MyApp
    {
        private static Assembly Entry
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(MyApp).Assembly; }
        }

        /// <summary>
        /// The assembly's product name, or its name when it has none.
        /// </summary>
        public static string ProductName
        {
            get
            {
                AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Entry, typeof(AssemblyProductAttribute));
                return product != null && product.Product.Length > 0 ? product.Product : Entry.GetName().Name;
            }
        }

        public static Version Version
        {
            get { return Entry.GetName().Version; }
        }
    }
}
