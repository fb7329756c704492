using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Extensions;
using Welririx.Core.Security;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// A command for the client script, sent as the JSON object {"cmd":…, field:value…}.
    /// </summary>
    public class ClientCommand
    {
        internal ClientCommand(string cmd, params object[] fields)
        {
            Fields = new Dictionary<string, object> { { "cmd", cmd } };
            for (int i = 0; i < fields.Length; i += 2)
                Fields[(string)fields[i]] = fields[i + 1];
        }

        internal Dictionary<string, object> Fields { get; private set; }

        internal virtual Dictionary<string, object> ToClient()
        {
            return Fields;
        }
    }

    public class CmdSetFocus : ClientCommand
    {
        public CmdSetFocus(string clientId)
            : base("focus", "id", clientId)
        {
        }
    }

    public class CmdSetControlValue : ClientCommand
    {
        public CmdSetControlValue(string controlId, string value)
            : base("value", "id", controlId, "value", value)
        {
            ControlId = controlId;
            Value = value;
        }

        public string ControlId { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>
    /// Replaces the inner HTML of an element with a view loaded on the server: its controls are
    /// filled after SwapView returns, so it renders when the commands are sent.
    /// </summary>
    public class CmdSwapView : ClientCommand
    {
        private readonly Control m_view;

        internal CmdSwapView(string id, Control view)
            : base("swap", "id", id)
        {
            m_view = view;
        }

        public ControlCollection Controls { get { return m_view.Controls; } }

        internal override Dictionary<string, object> ToClient()
        {
            StringWriter html = new StringWriter();
            m_view.RenderControl(new HtmlTextWriter(html));
            m_view.Parent.Controls.Remove(m_view);
            Fields["html"] = html.ToString();
            return Fields;
        }
    }

    /// <summary>
    /// The commands a request queues for the client, run in order after the page loads or the
    /// rule returns.
    /// </summary>
    public class CommandCollection : List<ClientCommand>
    {
        /// <summary>Queues a focus; the flag and the target are not used.</summary>
        public void Add(CmdSetFocus cmd, bool flag, string target = null)
        {
            Add(cmd);
        }
    }

    /// <summary>
    /// The framework's page. A GET runs the page's own Page_Load and then, when the URL names
    /// an applet instance (apid, monk), that applet's initial load; it renders its controls and
    /// the queued commands. A rule call (a POST with __rule) runs the rule on the applet
    /// instance and answers the queued commands as JSON.
    /// </summary>
    public class Page : System.Web.UI.Page, IWelririxPage
    {
        private readonly CommandCollection m_commands = new CommandCollection();
        private string m_rule;
        private VisualContext m_context;

        public CommandCollection Commands { get { return m_commands; } }

        public IAccessUser CurrentUser { get { return UserSecurityService.CurrentUser; } }

        /// <summary>The page's title (CustomSearch.aspx shows it).</summary>
        public string HeaderTitle { get; set; }

        public bool IsClean { get; set; }

        /// <summary>The applet whose initial load or rule this request runs.</summary>
        internal VisualApplet CurrentApplet { get; private set; }

        public Result AddCommand(CmdSetControlValue cmd)
        {
            Commands.Add(cmd);
            return Result.Success;
        }

        /// <summary>A rule call counts as a postback, so the page's own build code is skipped.</summary>
        protected override NameValueCollection DeterminePostBackMode()
        {
            m_rule = Request.Form["__rule"];
            return m_rule != null ? Request.Form : base.DeterminePostBackMode();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_rule != null)
            {
                Run(m_rule, Request.Form["__sorc"], Request.Form["__apid"], Request.Form["__monk"], Request.Form["__data"]);
            }
            else if (!IsPostBack && Request.QueryString["apid"] != null && Request.QueryString["monk"] != null)
            {
                string apid = Request.QueryString["apid"];
                Run(null, null, apid, Request.QueryString["monk"], null);
                List<ClientCommand> pending = Session[PendingKey(apid)] as List<ClientCommand>;
                if (pending != null)
                {
                    Commands.AddRange(pending);
                    Session.Remove(PendingKey(apid));
                }
            }
        }

        /// <summary>
        /// On a GET: the form's data-apid and data-monk, and the client script with the queued
        /// commands at the end of the form.
        /// </summary>
        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            if (m_rule != null)
                return;
            string apid = Form.Attributes["apid"] ?? Request.QueryString["apid"];
            string monk = Form.Attributes["monk"] ?? Request.QueryString["monk"];
            Form.Attributes["data-apid"] = apid;
            Form.Attributes["data-monk"] = monk;
            string init = Json(new Dictionary<string, object> { { "apid", apid }, { "monk", monk }, { "commands", Commands.Select(c => c.ToClient()).ToList() } });
            Form.Controls.Add(new LiteralControl("<script src=\"" + ResolveUrl("~/welririx.js") + "\"></script><script>wx.init("
                + init.Replace("</", "<\\/") + ");</script>"));
        }

        /// <summary>A rule call answers JSON instead of the page.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (m_rule == null)
            {
                base.Render(writer);
                return;
            }
            Response.ContentType = "application/json";
            writer.Write(Answer());
        }

        /// <summary>
        /// Runs a rule (or, when rule is null, the initial load) on the applet instance; a failed
        /// result or an exception becomes a message for the client.
        /// </summary>
        internal void Run(string rule, string sourceId, string appletId, string moniker, string data)
        {
            try
            {
                m_context = new VisualContext(sourceId, this, null, appletId, moniker, data);
                VisualApplet applet;
                Result res = VisualApplet.GetAppletInstance(out applet, m_context);
                if (res.IsSuccess)
                {
                    CurrentApplet = applet;
                    res = applet.Run(rule, new object[0]);
                }
                if (res.HasFailed)
                    VisualApplet.OpenMessageBox(null, res.Message, this);
            }
            catch (Exception ex)
            {
                VisualApplet.OpenMessageBox(null, ex.Message, this);
            }
        }

        /// <summary>
        /// The answer to a rule call: {"commands":[…]}, with a grid command for each grid state,
        /// posted or on the page, that the rule changed.
        /// </summary>
        internal string Answer()
        {
            HashSet<GridState> sent = new HashSet<GridState>();
            if (m_context != null)
                foreach (DictionaryEntry entry in m_context.ControlValues)
                    AddGridCommand((string)entry.Key, entry.Value as GridState, sent);
            foreach (Grid grid in Controls.Cast<Control>().Descendants(c => c.Controls.Cast<Control>()).OfType<Grid>().ToList())
                AddGridCommand(grid.ClientID, grid.State, sent);
            return Json(new Dictionary<string, object> { { "commands", Commands.Select(c => c.ToClient()).ToList() } });
        }

        /// <summary>The session key of the commands a closed view left for its parent's next GET.</summary>
        internal static string PendingKey(string appletId)
        {
            return appletId + ".wx.pending";
        }

        internal static string Json(object value)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(value);
        }

        private void AddGridCommand(string id, GridState state, HashSet<GridState> sent)
        {
            if (state != null && state.Changed && sent.Add(state))
                Commands.Add(new ClientCommand("grid", "id", id, "state", state.ToClient()));
        }
    }
}
