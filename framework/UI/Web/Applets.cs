using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Welririx.Core;
using Welririx.Core.AccessControl;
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
    /// Business logic whose public methods returning Result (rules) the client calls by name.
    /// An instance is its id and its state in the session; the class is the moniker's name.
    /// </summary>
    public class Applet
    {
        /// <summary>The request the applet serves.</summary>
        protected internal VisualContext VContext { get; private set; }

        /// <summary>
        /// A new instance of the context's moniker. Created during another applet's request, it
        /// becomes that applet's child.
        /// </summary>
        public static Result CreateApplet(out Applet applet, IAccessUser user, VisualContext context)
        {
            VisualApplet parent = context.Page.CurrentApplet;
            Result res = New(context, out applet);
            ChildVisualApplet child = applet as ChildVisualApplet;
            if (child != null)
                child.Opened(parent);
            return res;
        }

        /// <summary>
        /// Runs the rule with these arguments; among overloads, the one the arguments' types fit.
        /// </summary>
        public Result Execute(string method, params object[] args)
        {
            return Run(method, args);
        }

        /// <summary>Runs a rule; rule null is the initial load, which a plain applet has not.</summary>
        internal virtual Result Run(string rule, object[] args)
        {
            if (rule == null)
                return Result.Success;
            MethodBase[] rules = GetType().GetMethods().Where(m => m.Name == rule && m.ReturnType == typeof(Result)).ToArray<MethodBase>();
            if (rules.Length == 0)
                return new Result(32100, ResultSeverity.Error, "No rule " + rule + " in " + GetType().Name);
            object state;
            MethodBase method = Type.DefaultBinder.BindToMethod(BindingFlags.Public | BindingFlags.Instance, rules, ref args, null, null, null, out state);
            try
            {
                return (Result)method.Invoke(this, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// A new object of the moniker's class serving the context (the framework's VisualApplet
        /// for no moniker: a plain page). Each request gets its own; the state is in the session.
        /// </summary>
        internal static Result New(VisualContext context, out Applet applet)
        {
            string name = context.Moniker.MonikerName;
            Type type = string.IsNullOrEmpty(name) ? typeof(VisualApplet) : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name))
                .FirstOrDefault(t => t != null && typeof(Applet).IsAssignableFrom(t));
            applet = type == null ? null : (Applet)Activator.CreateInstance(type);
            if (applet == null)
                return new Result(32101, ResultSeverity.Error, "No applet " + name);
            applet.VContext = context;
            return Result.Success;
        }
    }

    /// <summary>
    /// An applet with views: it answers a closing popup through SystemPopupClosed.
    /// </summary>
    public class VisualApplet : Applet
    {
        /// <summary>The instance the context names, serving that context.</summary>
        public static Result GetAppletInstance(out VisualApplet applet, VisualContext context)
        {
            Applet created;
            Result res = New(context, out created);
            applet = created as VisualApplet;
            return res;
        }

        public static Result OpenMessageBox(string title, string message, Controls.Page page)
        {
            page.Commands.Add(new ClientCommand("message", "title", title, "text", message));
            return Result.Success;
        }

        /// <summary>
        /// The rule a closing popup calls with the selected value: puts it into the source control.
        /// </summary>
        public Result SystemPopupClosed(object value)
        {
            return VContext.Page.AddCommand(new CmdSetControlValue(VContext.SourceID, PostedValues.Text(value)));
        }
    }

    public class ContainedVisualApplet : VisualApplet
    {
        /// <summary>Drops the components the applet holds; this module's applets hold none.</summary>
        public Result ResetComponents()
        {
            return Result.Success;
        }
    }
}
