using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Extensions;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// An applet that shows views: pages it opens, swaps or closes, with its state kept per
    /// instance in the session (keys "{instance id}.{key}").
    /// </summary>
    public class ChildVisualApplet : VisualApplet
    {
        private bool m_closed;

        protected virtual bool ValidateComponentListExists { get { return false; } }

        /// <summary>Saves the applet's settings after a rule or an initial load.</summary>
        protected virtual void SaveStateSettings()
        {
        }

        /// <summary>Reads the applet's settings back before a rule or an initial load.</summary>
        protected virtual Result RetrieveStateSettings()
        {
            return Result.Success;
        }

        public virtual Result InitView()
        {
            return Result.Success;
        }

        protected virtual Result ToWindowObjects(Control ctrl)
        {
            return Result.Success;
        }

        public virtual bool ShouldExecuteToWindow()
        {
            return false;
        }

        protected virtual bool GetCopyFlag(bool copyFlag)
        {
            return copyFlag;
        }

        /// <summary>Fills the view the applet opened, after the page's own Page_Load.</summary>
        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        /// <summary>Forgets the instance's state, when its view closes.</summary>
        protected virtual void CleanUpStateSettings()
        {
            HttpSessionState session = VContext.Session;
            string prefix = VContext.InstanceId + ".";
            foreach (string key in session.Keys.Cast<string>().Where(k => k.StartsWith(prefix)).ToList())
                session.Remove(key);
        }

        public virtual object GetReportParameter(string id)
        {
            return null;
        }

        protected object GetStateValue(string key)
        {
            return VContext.Session[VContext.InstanceId + "." + key];
        }

        protected void SaveStateValue(string key, object value)
        {
            VContext.Session[VContext.InstanceId + "." + key] = value;
        }

        protected void ClearStateValue(string key)
        {
            VContext.Session.Remove(VContext.InstanceId + "." + key);
        }

        protected PageValidationMode PageValidationMode { get; set; }
        protected VisualContext Context { get { return VContext; } }
        protected IAccessUser CurrentUser { get { return VContext.CurrentUser; } }
        protected Controls.Page Page { get { return VContext.Page; } }
        protected Control FirstFocusControl { get; set; }

        /// <summary>The parent's rule that takes the value selected in this applet's view.</summary>
        protected VisualDelegate ParentDelegate
        {
            get { return (VisualDelegate)GetStateValue("wx.parent"); }
            set { SaveStateValue("wx.parent", value); }
        }

        /// <summary>The applets this one created.</summary>
        protected IList<VisualDelegate> ChildDelegates
        {
            get
            {
                List<VisualDelegate> children = (List<VisualDelegate>)GetStateValue("wx.children");
                if (children == null)
                    SaveStateValue("wx.children", children = new List<VisualDelegate>());
                return children;
            }
        }

        protected Result SetViewPage(string url)
        {
            Page.Commands.Add(new ClientCommand("go", "url", ViewUrl(url)));
            return Result.Success;
        }

        protected Result OpenModalWindow(string url, int width, int height, string title)
        {
            Page.Commands.Add(new ClientCommand("open", "url", ViewUrl(url), "width", width, "height", height, "modal", true, "title", title));
            return Result.Success;
        }

        protected Result OpenWindow(string url, int width, int height)
        {
            Page.Commands.Add(new ClientCommand("open", "url", ViewUrl(url), "width", width, "height", height, "modal", false, "title", null));
            return Result.Success;
        }

        /// <summary>
        /// Loads the control at url into the page, for the caller to fill; its HTML replaces the
        /// element uccId when the commands are sent, and the element then calls this applet.
        /// </summary>
        protected Result SwapView(string uccId, string url, out CmdSwapView swap)
        {
            Control view = Page.LoadControl(Fix(url));
            view.ID = uccId;
            // The view's controls keep their own IDs as client IDs, as the applet looks them up.
            view.ClientIDMode = ClientIDMode.Static;
            Page.Form.Controls.Add(view);
            swap = new CmdSwapView(uccId, view);
            // Rules called from inside the view go to this applet.
            swap.Fields["apid"] = VContext.InstanceId;
            swap.Fields["monk"] = VContext.Moniker.MonikerName;
            Page.Commands.Add(swap);
            return Result.Success;
        }

        protected Result CloseModalView()
        {
            return Close(null, null);
        }

        protected Result CloseModalView(GridState state)
        {
            return Close(state, null);
        }

        protected Result CloseModalView(GridState state, string returnColumnId)
        {
            return Close(state, returnColumnId);
        }

        protected Result CloseView()
        {
            return Close(null, null);
        }

        protected Result CloseView(GridState state)
        {
            return Close(state, null);
        }

        protected Result CloseView(GridState state, string returnColumnId)
        {
            return Close(state, returnColumnId);
        }

        protected Result OpenMessageBox(string message)
        {
            return OpenMessageBox(null, message, Page);
        }

        /// <summary>
        /// Empties every posted criterion not marked keep (DontClear), here and in the client.
        /// </summary>
        protected Result DefaultClearRule()
        {
            Result res = Result.Success;
            foreach (DictionaryEntry entry in VContext.ControlValues.Cast<DictionaryEntry>().ToList())
            {
                string id = (string)entry.Key;
                if (VContext.IsKept(id) || entry.Value is GridState)
                    continue;
                SearchRange range = entry.Value as SearchRange;
                if (range == null)
                {
                    res += SetControlValue(id, entry.Value is bool ? (object)false : "");
                    continue;
                }
                foreach (EditBox box in range.Items)
                {
                    box.Text = "";
                    res += Page.AddCommand(new CmdSetControlValue(box.ID, ""));
                }
            }
            return res;
        }

        /// <summary>The control of that ID or ClientID on the page.</summary>
        protected Control FindControl(string id)
        {
            return FindControlChild(Page, id);
        }

        protected Control FindControlChild(Controls.Page page, string id)
        {
            return page.Controls.Cast<Control>().Descendants(c => c.Controls.Cast<Control>())
                .FirstOrDefault(c => c.ID != null && (c.ID == id || c.ClientID == id));
        }

        protected Result InitiateAutoCompleteSetup(Control ctrl)
        {
            return Result.Success;
        }

        protected Result SetPageState()
        {
            return Result.Success;
        }

        protected Result ApplyPreferences()
        {
            return Result.Success;
        }

        protected Result SetControlAttribute(string controlId, string attribute, string value)
        {
            Page.Commands.Add(new ClientCommand("attr", "id", controlId, "name", attribute, "value", value));
            return Result.Success;
        }

        /// <summary>The ClientID of the control of that ID on the page; the name when there is none.</summary>
        protected string GetDecoratedName(string name)
        {
            Control ctrl = FindControl(name);
            return ctrl == null ? name : ctrl.ClientID;
        }

        /// <summary>The first control value whose key contains the name and is a T.</summary>
        protected T GetControlValContaining<T>(string name)
        {
            return VContext.ControlValues.Cast<DictionaryEntry>()
                .Where(e => ((string)e.Key).Contains(name)).Select(e => e.Value).OfType<T>().FirstOrDefault();
        }

        /// <summary>The posted value of the control with that ClientID, or whose ClientID ends in "_" + id.</summary>
        protected object GetControlValue(string id)
        {
            return VContext.ControlValues[id] ?? VContext.ControlValues.Cast<DictionaryEntry>()
                .Where(e => ((string)e.Key).EndsWith("_" + id)).Select(e => e.Value).FirstOrDefault();
        }

        /// <summary>Sets the control's value here and in the client.</summary>
        protected Result SetControlValue(string id, object value)
        {
            VContext.ControlValues[id] = value;
            return Page.AddCommand(new CmdSetControlValue(id, value is bool ? ((bool)value ? "true" : "false") : PostedValues.Text(value)));
        }

        /// <summary>
        /// The posted control's moniker (its monk) and bind (the moniker's last part + "." + its
        /// dest); both null when the control posted none.
        /// </summary>
        protected Result GetCommonValue(string id, out string bind, out string moniker)
        {
            string dest;
            VContext.GetItemBinding(id, out moniker, out dest);
            if (string.IsNullOrEmpty(moniker) || string.IsNullOrEmpty(dest))
                moniker = null;
            bind = moniker == null ? null : Moniker.GetCompName(moniker) + "." + dest;
            return Result.Success;
        }

        protected string LoadLocalString(string key)
        {
            string text = null;
            ServerApplication.Strings.LoadLocalString(ref text, key);
            return text;
        }

        /// <summary>Runs the rule on the child applet instance.</summary>
        protected Result CallChildApplet(VisualDelegate child, string method, params object[] args)
        {
            VisualApplet applet;
            Result res = GetAppletInstance(out applet, new VisualContext(VContext.SourceID, Page, null, child.AppletID, child.Moniker, VContext.Data));
            return res.HasFailed ? res : applet.Run(method, args);
        }

        protected VisualDelegate FindChild(string moniker)
        {
            return ChildDelegates.FirstOrDefault(c => c.Moniker == moniker);
        }

        protected Result CreateComponent(string moniker, out IComponent component)
        {
            component = ServerApplication.NewComponent(moniker, CurrentUser);
            return component == null ? new Result(32102, ResultSeverity.Error, "No component " + moniker) : Result.Success;
        }

        /// <summary>A rule or the initial load, between reading and saving the state.</summary>
        internal override Result Run(string rule, object[] args)
        {
            Result res = RetrieveStateSettings();
            if (res.IsSuccess)
                res = rule == null ? InitialLoad() : base.Run(rule, args);
            if (!m_closed)
                SaveStateSettings();
            return res;
        }

        /// <summary>
        /// Keeps the source control of the creating request and, when another applet created
        /// this one, the parent's rule SystemPopupClosed and the parent's page to go back to.
        /// </summary>
        internal void Opened(VisualApplet parent)
        {
            SaveStateValue("wx.source", VContext.SourceID);
            if (parent == null)
                return;
            VisualContext from = parent.VContext;
            ParentDelegate = new VisualDelegate(from.InstanceId, from.Moniker.MonikerName, "SystemPopupClosed");
            HttpRequest request = HttpContext.Current.Request;
            SaveStateValue("wx.return", request.Path + "?" + ViewQuery(request.Url.Query, from));
            ChildVisualApplet p = parent as ChildVisualApplet;
            if (p != null)
                p.ChildDelegates.Add(new VisualDelegate(VContext.InstanceId, VContext.Moniker.MonikerName, null));
        }

        /// <summary>
        /// Closes the view: hands the selected row's return column value (else its key) to the
        /// parent's rule, whose commands the client runs in the opener, or the parent's page
        /// on its next GET; then forgets this instance.
        /// </summary>
        private Result Close(GridState state, string returnColumnId)
        {
            Result res = Result.Success;
            List<ClientCommand> back = new List<ClientCommand>();
            object value = state == null ? null : SelectedValue(state, returnColumnId);
            VisualDelegate parent = ParentDelegate;
            if (value != null && parent != null)
            {
                VisualApplet applet;
                int n = Page.Commands.Count;
                res = GetAppletInstance(out applet, new VisualContext((string)GetStateValue("wx.source"), Page, null, parent.AppletID, parent.Moniker, null));
                if (res.IsSuccess)
                    res = applet.Run(parent.Method, new[] { value });
                back = Page.Commands.GetRange(n, Page.Commands.Count - n);
                Page.Commands.RemoveRange(n, back.Count);
                if (parent.AppletID != null)
                    VContext.Session[Controls.Page.PendingKey(parent.AppletID)] = back;
            }
            Page.Commands.Add(new ClientCommand("close", "commands", back.Select(c => c.ToClient()).ToList(), "url", GetStateValue("wx.return")));
            CleanUpStateSettings();
            m_closed = true;
            return res;
        }

        /// <summary>The return column's value (else the key) of the selected row; of several rows, their values joined by commas.</summary>
        private static object SelectedValue(GridState state, string returnColumnId)
        {
            List<object> values = state.SelectedRows.Select(row => row.Cells.FirstOrDefault(c => returnColumnId != null && (c.Column.Bind == returnColumnId || c.Column.ID == returnColumnId))
                ?? row.Cells.FirstOrDefault(c => c.Column.ID == state.PrimaryColumn)).Where(c => c != null).Select(c => c.Value).ToList();
            return values.Count == 0 ? null : values.Count == 1 ? values[0] : string.Join(",", values);
        }

        /// <summary>The view's URL with this instance's apid and monk.</summary>
        private string ViewUrl(string url)
        {
            url = Fix(url);
            int q = url.IndexOf('?');
            return (q < 0 ? url : url.Substring(0, q)) + "?" + ViewQuery(q < 0 ? "" : url.Substring(q), VContext);
        }

        /// <summary>The query as written (the search reads its path from it), with apid and monk at its end.</summary>
        private static string ViewQuery(string query, VisualContext context)
        {
            string kept = string.Join("&", query.TrimStart('?').Split('&').Where(p => p.Length > 0 && !p.StartsWith("apid=") && !p.StartsWith("monk=")));
            return (kept.Length > 0 ? kept + "&" : "") + "apid=" + context.InstanceId + "&monk=" + context.Moniker.MonikerName;
        }

        /// <summary>An application path of "/" gives "//page": keep one slash.</summary>
        private static string Fix(string url)
        {
            return url.StartsWith("//") ? url.Substring(1) : url;
        }
    }
}
