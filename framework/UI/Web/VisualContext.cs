using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.SessionState;
using System.Xml.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// One request to an applet: the page, the source control, the applet instance and the
    /// values the client posted (&lt;DATA&gt;&lt;COMP&gt;&lt;ITEM name monk dest kind …&gt;), keyed by
    /// the controls' client IDs.
    /// </summary>
    public class VisualContext
    {
        private readonly Dictionary<string, XElement> m_items;

        /// <summary>A new instance id when appletId is null.</summary>
        public VisualContext(string sourceId, Controls.Page page, object parent, string appletId, string moniker, string data)
        {
            SourceID = sourceId;
            Page = page;
            InstanceId = string.IsNullOrEmpty(appletId) ? Guid.NewGuid().ToString("N") : appletId;
            Moniker = new Moniker(moniker);
            Data = data;
            m_items = string.IsNullOrWhiteSpace(data) ? new Dictionary<string, XElement>()
                : XElement.Parse(data).Elements("COMP").Elements("ITEM").ToDictionary(i => (string)i.Attribute("name"));
            ControlValues = new Hashtable();
            foreach (KeyValuePair<string, XElement> item in m_items)
                ControlValues[item.Key] = PostedValues.Parse(item.Value);
        }

        public string SourceID { get; private set; }
        public Controls.Page Page { get; private set; }
        public HttpSessionState Session { get { return Page.Session; } }
        public string Data { get; private set; }
        public string InstanceId { get; private set; }
        public Moniker Moniker { get; private set; }
        public IAccessUser CurrentUser { get { return UserSecurityService.CurrentUser; } }
        public IDictionary ControlValues { get; private set; }

        /// <summary>Whether the control's ITEM is marked keep="1" (DontClear).</summary>
        internal bool IsKept(string id)
        {
            XElement item;
            return m_items.TryGetValue(id, out item) && (string)item.Attribute("keep") == "1";
        }

        /// <summary>The monk and dest of the control's ITEM; null when it posted none.</summary>
        internal void GetItemBinding(string id, out string moniker, out string dest)
        {
            XElement item;
            m_items.TryGetValue(id, out item);
            moniker = item == null ? null : (string)item.Attribute("monk");
            dest = item == null ? null : (string)item.Attribute("dest");
        }
    }
}
