/*
 * Finds localized strings in resource tables carried by assemblies, caching per assembly name
 * whether a table exists. LoadLocalString searches all loaded assemblies and formats the first
 * match with the fragments, while LoadStringFromResourceFile reads one named assembly. Both go
 * through Lookup, which uses the current UI culture and guards the shared cache with a lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Welririx.Core
{
    /// <summary>
    /// The string tables of the application: each assembly may carry one, as the resource
    /// "{assembly name}.Strings". A key found in no table leaves the key itself in the string.
    /// </summary>
    public class LocalStrings
    {
        /// <summary>
        /// Maps an assembly's simple name to its table, or to null when it has none, so its
        /// resources are listed only once; two assemblies with the same simple name share one
        /// entry.
        /// </summary>
        private readonly Dictionary<string, ResourceManager> m_tables = new Dictionary<string, ResourceManager>();

        public Result LoadLocalString(ref string value, string key)
        {
            return LoadLocalString(ref value, null, key);
        }

        /// <summary>
        /// The owner argument is not used.
        /// </summary>
        public Result LoadLocalString(ref string value, object owner, string key, params string[] fragments)
        {
            // The order of the loaded assemblies decides which table wins when several hold the
            // key.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string text = Lookup(assembly, key);
                if (text != null)
                {
                    value = Format(text, fragments);
                    return Result.Success;
                }
            }
            value = key;
            return Result.NoDataFound;
        }

        public Result LoadStringFromResourceFile(ref string value, string key, string resource)
        {
            Assembly assembly;
            try
            {
                // The resource argument is loaded as an assembly name; a failed load returns
                // 32050.
                assembly = Assembly.Load(resource);
            }
            catch (Exception ex)
            {
                return new Result(32050, ResultSeverity.Error, "No string table " + resource, ex);
            }
            string text = Lookup(assembly, key);
            if (text == null)
                return new Result(32051, ResultSeverity.Error, "No string " + key + " in " + resource);
            value = text;
            return Result.Success;
        }

        private string Lookup(Assembly assembly, string key)
        {
            // Dynamic assemblies cannot list their manifest resources, so they are skipped.
            if (assembly.IsDynamic) return null;
            string name = assembly.GetName().Name;
            ResourceManager table;
            lock (m_tables)
            {
                if (!m_tables.TryGetValue(name, out table))
                {
                    // Checking the resource name first means an assembly without a table gets no
                    // manager and is simply passed over.
                    table = assembly.GetManifestResourceNames().Contains(name + ".Strings.resources")
                        ? new ResourceManager(name + ".Strings", assembly) : null;
                    m_tables[name] = table;
                }
            }
            // GetString yields null for a key the table lacks, so the search moves on to the next
            // assembly.
            return table == null ? null : table.GetString(key, CultureInfo.CurrentUICulture);
        }

        private static string Format(string text, string[] fragments)
        {
            // Without fragments the text is returned as it is, so braces in it are never treated
            // as placeholders.
            return fragments == null || fragments.Length == 0 ? text : string.Format(text, fragments);
        }
    }
}
