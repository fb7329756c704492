using System;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class CmdSetFocus
    {
        public CmdSetFocus(string clientId)
        {
            ClientId = clientId;
        }

        public string ClientId { get; private set; }
    }

    public class CmdSetControlValue
    {
        public CmdSetControlValue(string controlId, string value)
        {
            ControlId = controlId;
            Value = value;
        }

        public string ControlId { get; private set; }
        public string Value { get; private set; }
    }

    public class CmdSwapView
    {
        public ControlCollection Controls { get; set; }
    }

    /// <summary>
    /// The commands a request queues for the client.
    /// </summary>
    public class CommandCollection
    {
        public void Add(CmdSetFocus cmd, bool flag, string target = null) { throw new NotImplementedException("[runtime]"); }
    }

    /// <summary>
    /// The framework's page: renders its controls and the commands queued for the client,
    /// and answers the rule calls the client posts.
    /// </summary>
    public class Page : System.Web.UI.Page, IWelririxPage
    {
        private readonly CommandCollection m_commands = new CommandCollection();

        public CommandCollection Commands { get { return m_commands; } }

        public Welririx.Core.AccessControl.IAccessUser CurrentUser { get { throw new NotImplementedException("[runtime]"); } }

        public string HeaderTitle { get; set; }

        public bool IsClean { get; set; }

        public Result AddCommand(CmdSetControlValue cmd) { throw new NotImplementedException("[runtime]"); }
    }
}
