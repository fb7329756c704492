using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    /// <summary>
    /// A page that takes commands for the client.
    /// </summary>
    public interface IWelririxPage
    {
        Result AddCommand(CmdSetControlValue cmd);
    }

    public enum PageValidationMode
    {
        None,
        All
    }

    /// <summary>
    /// One request to an applet: the page, the source control, the applet instance and the
    /// values the client posted, keyed by the controls' client IDs.
    /// </summary>
    public class VisualContext
    {
        public VisualContext(string sourceId, Controls.Page page, object parent, string appletId, string moniker, string data)
        {
            throw new NotImplementedException("[runtime]");
        }

        public string SourceID { get; private set; }
        public Controls.Page Page { get; private set; }
        public HttpSessionState Session { get { return Page.Session; } }
        public string Data { get; private set; }
        public string InstanceId { get; private set; }
        public Moniker Moniker { get; private set; }
        public IAccessUser CurrentUser { get { throw new NotImplementedException("[runtime]"); } }
        public IDictionary ControlValues { get; private set; }
    }

    /// <summary>
    /// A rule of another applet instance, to be called back.
    /// </summary>
    public class VisualDelegate
    {
        public VisualDelegate(string appletId, string moniker, string method)
        {
            AppletID = appletId;
            Moniker = moniker;
            Method = method;
        }

        public string AppletID { get; private set; }
        public string Moniker { get; private set; }
        public string Method { get; private set; }
    }

    /// <summary>
    /// A child applet that lives inside its parent's view.
    /// </summary>
    public class ContainedVisualDelegate : VisualDelegate
    {
        public ContainedVisualDelegate(string appletId, string moniker, string method)
            : base(appletId, moniker, method)
        {
        }
    }

    /// <summary>
    /// Business logic whose public methods (rules) the client calls by name.
    /// </summary>
    public class Applet
    {
        public static Result CreateApplet(out Applet applet, IAccessUser user, VisualContext context)
        {
            throw new NotImplementedException("[runtime]");
        }

        public Result Execute(string method, params object[] args)
        {
            throw new NotImplementedException("[runtime]");
        }
    }

    public class VisualApplet : Applet
    {
        public static Result GetAppletInstance(out VisualApplet applet, VisualContext context)
        {
            throw new NotImplementedException("[runtime]");
        }

        public static Result OpenMessageBox(string title, string message, Controls.Page page)
        {
            throw new NotImplementedException("[runtime]");
        }
    }

    public class ContainedVisualApplet : VisualApplet
    {
        public Result ResetComponents()
        {
            throw new NotImplementedException("[runtime]");
        }
    }

    /// <summary>
    /// An applet that shows views: pages it opens, swaps or closes, with its state kept per
    /// instance in the session.
    /// </summary>
    public class ChildVisualApplet : VisualApplet
    {
        protected virtual bool ValidateComponentListExists { get { return false; } }
        protected virtual void SaveStateSettings() { throw new NotImplementedException("[runtime]"); }
        protected virtual Result RetrieveStateSettings() { throw new NotImplementedException("[runtime]"); }
        public virtual Result InitView() { throw new NotImplementedException("[runtime]"); }
        protected virtual Result ToWindowObjects(System.Web.UI.Control ctrl) { throw new NotImplementedException("[runtime]"); }
        public virtual bool ShouldExecuteToWindow() { throw new NotImplementedException("[runtime]"); }
        protected virtual bool GetCopyFlag(bool copyFlag) { throw new NotImplementedException("[runtime]"); }
        protected virtual Result InitialLoad() { throw new NotImplementedException("[runtime]"); }
        protected virtual void CleanUpStateSettings() { throw new NotImplementedException("[runtime]"); }
        public virtual object GetReportParameter(string id) { throw new NotImplementedException("[runtime]"); }

        protected object GetStateValue(string key) { throw new NotImplementedException("[runtime]"); }
        protected void SaveStateValue(string key, object value) { throw new NotImplementedException("[runtime]"); }
        protected void ClearStateValue(string key) { throw new NotImplementedException("[runtime]"); }

        protected PageValidationMode PageValidationMode { get; set; }
        protected VisualContext VContext { get; private set; }
        protected VisualContext Context { get { return VContext; } }
        protected IAccessUser CurrentUser { get { return VContext.CurrentUser; } }
        protected Controls.Page Page { get { return VContext.Page; } }
        protected System.Web.UI.Control FirstFocusControl { get; set; }
        protected VisualDelegate ParentDelegate { get; set; }
        protected IList<VisualDelegate> ChildDelegates { get { throw new NotImplementedException("[runtime]"); } }

        protected Result SetViewPage(string url) { throw new NotImplementedException("[runtime]"); }
        protected Result OpenModalWindow(string url, int width, int height, string title) { throw new NotImplementedException("[runtime]"); }
        protected Result OpenWindow(string url, int width, int height) { throw new NotImplementedException("[runtime]"); }
        protected Result SwapView(string uccId, string url, out CmdSwapView swap) { throw new NotImplementedException("[runtime]"); }
        protected Result CloseModalView() { throw new NotImplementedException("[runtime]"); }
        protected Result CloseModalView(GridState state) { throw new NotImplementedException("[runtime]"); }
        protected Result CloseModalView(GridState state, string returnColumnId) { throw new NotImplementedException("[runtime]"); }
        protected Result CloseView() { throw new NotImplementedException("[runtime]"); }
        protected Result CloseView(GridState state) { throw new NotImplementedException("[runtime]"); }
        protected Result CloseView(GridState state, string returnColumnId) { throw new NotImplementedException("[runtime]"); }
        protected Result OpenMessageBox(string message) { throw new NotImplementedException("[runtime]"); }
        protected Result DefaultClearRule() { throw new NotImplementedException("[runtime]"); }

        protected System.Web.UI.Control FindControl(string id) { throw new NotImplementedException("[runtime]"); }
        protected System.Web.UI.Control FindControlChild(Controls.Page page, string id) { throw new NotImplementedException("[runtime]"); }
        protected Result InitiateAutoCompleteSetup(System.Web.UI.Control ctrl) { throw new NotImplementedException("[runtime]"); }
        protected Result SetPageState() { throw new NotImplementedException("[runtime]"); }
        protected Result ApplyPreferences() { throw new NotImplementedException("[runtime]"); }
        protected Result SetControlAttribute(string controlId, string attribute, string value) { throw new NotImplementedException("[runtime]"); }
        protected string GetDecoratedName(string name) { throw new NotImplementedException("[runtime]"); }
        protected T GetControlValContaining<T>(string name) { throw new NotImplementedException("[runtime]"); }
        protected object GetControlValue(string id) { throw new NotImplementedException("[runtime]"); }
        protected Result SetControlValue(string id, object value) { throw new NotImplementedException("[runtime]"); }
        protected Result GetCommonValue(string id, out string bind, out string moniker) { throw new NotImplementedException("[runtime]"); }
        protected string LoadLocalString(string key) { throw new NotImplementedException("[runtime]"); }

        protected Result CallChildApplet(VisualDelegate child, string method, params object[] args) { throw new NotImplementedException("[runtime]"); }
        protected VisualDelegate FindChild(string moniker) { throw new NotImplementedException("[runtime]"); }
        protected Result CreateComponent(string moniker, out IComponent component) { throw new NotImplementedException("[runtime]"); }
    }
}
