namespace Welririx.Core.Business
{
    /// <summary>
    /// The name of a component or applet, "Owner.Family.CommonID": the family is everything
    /// before the last dot, the component name the last part.
    /// </summary>
    public class Moniker
    {
        public Moniker(string monikerName)
        {
            MonikerName = monikerName;
        }

        public string MonikerName { get; private set; }

        /// <summary>The class behind the moniker: its last part.</summary>
        public string ClassName { get { return GetCompName(MonikerName); } }

        /// <summary>The folder of the family's pages: the family less its owner, dots as slashes.</summary>
        public string PagePath
        {
            get
            {
                string family = GetFamilyName(MonikerName);
                if (family == null) return string.Empty;
                int dot = family.IndexOf('.');
                return (dot < 0 ? family : family.Substring(dot + 1)).Replace('.', '/');
            }
        }

        public static string GetFamilyName(string moniker)
        {
            int dot = moniker == null ? -1 : moniker.LastIndexOf('.');
            return dot < 0 ? null : moniker.Substring(0, dot);
        }

        public static string GetCompName(string moniker)
        {
            return moniker == null ? null : moniker.Substring(moniker.LastIndexOf('.') + 1);
        }
    }
}
