/*
 * Lets an assembly packed as a manifest resource be loaded on demand, and lets resource lookups be
 * answered from it. The static constructor registers a resource handler and an assembly handler.
 * It then loads the assembly named after the executing assembly's simple name plus "&". The
 * runtime cannot find that name on its own, so the assembly handler answers it by decoding the
 * same-named resource. The loaded assembly is kept so the resource handler can hand it back for
 * resource names it contains.
 */
using System;
using System.IO;
using System.Reflection;
using Protection;

namespace A
{
    internal class AssemblyResolve
    {
        /// <summary>
        /// Both handlers are registered before the Load call because the load depends on
        /// OnAssemblyResolve. If the load throws, the whole type initializer fails.
        /// </summary>
        static AssemblyResolve()
        {
            AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            string exeAssemblyName = AssemblyNameData(exeAssembly);
            m_RelatedAssembly = Assembly.Load(exeAssemblyName);
        }

        /// <summary>
        /// The body is empty. Calling it makes sure the static constructor has run, and that
        /// constructor runs at most once per app domain.
        /// </summary>
        internal static void EnsureLoaded()
        {
        }

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            string exeAssemblyName = AssemblyNameData(exeAssembly);

            if (args.Name.StartsWith(exeAssemblyName))
            {
                // The resource is looked up under the suffixed name itself, e.g. "MyApp&".
                Stream stream = exeAssembly.GetManifestResourceStream(exeAssemblyName);
                byte[] rawAssembly = ResourceDecoder.Decode(0x61, stream);

                return Assembly.Load(rawAssembly);
            }
            return null;
        }
        /// <summary>
        /// Set once by the static constructor. OnResourceResolve reads it.
        /// </summary>
        private static readonly Assembly m_RelatedAssembly;

        private static string AssemblyNameData(Assembly assembly)
        {
            string fullName = assembly.FullName;
            int comma = fullName.IndexOf(',');
            if (comma >= 0) // strip off version, etc.
            {
                fullName = fullName.Substring(0, comma);
            }
            return fullName + "&";
        }

        /// <summary>
        /// Returns the stored assembly only when one of its manifest resource names equals the
        /// requested name exactly. Otherwise it returns null. When the stored assembly is null, the
        /// else branch returns that null.
        /// </summary>
        private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if (m_RelatedAssembly != null)
            {
                foreach (string resName in m_RelatedAssembly.GetManifestResourceNames())
                {
                    if (resName == args.Name)
                    {
                        return m_RelatedAssembly;
                    }
                }

                return null;
            }
            else
            {
                return m_RelatedAssembly;
            }
        }
    }
}
