using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>
    /// A business component: one row of a table of the data dictionary, its properties addressed
    /// by CommonID.
    /// </summary>
    public interface IComponent
    {
        string MonikerName { get; }
        object PrimaryKey { get; set; }
        SchemaTable GetTheSchemaTable();
        object GetProperty(string bind);
        Result SetProperty(string bind, object value);
        Result Load();
        Result LoadByKey();
        Result CheckInDatabase();
        Result Clear();
        Result Add();
        Result Update();
        Result Delete();
        Result BeginTransaction();
        Result CommitTransaction();
        Result RollBackTransaction();
    }

    /// <summary>
    /// A component that lists the child components of one parent.
    /// </summary>
    public interface IComponentCollection
    {
        /// <summary>The moniker of the components listed.</summary>
        string ChildListCompMoniker { get; }
    }

    /// <summary>
    /// Components keyed by their primary key.
    /// </summary>
    public class ComponentList : Hashtable
    {
        public IComponent First()
        {
            return Values.Cast<IComponent>().First();
        }
    }

    /// <summary>
    /// The agency extensions of one page: child tables joined to the page's parent table.
    /// </summary>
    public class AgencyPageExtensionColl : List<AgencyPageExtension>
    {
    }

    public class AgencyPageExtension
    {
        public string ChildMoniker { get; set; }
        public string ParentMoniker { get; set; }
        public string ChildProperty { get; set; }
        public string ParentProperty { get; set; }
    }
}
