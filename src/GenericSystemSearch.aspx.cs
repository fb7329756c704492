using System;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    /// <summary>
    /// Popup search page: picks the table from the query string, pre-fills from the calling field's
    /// value and builds the search screen.
    /// </summary>
    public class GenericSystemSearch : Page
    {

        private GenericSearchPageBuilder builder = new GenericSearchPageBuilder();
        protected string m_Title = "";
        private string m_Instance = null;
        private string m_ControlBind = null;

        /// <summary>
        /// Session keys are suffixed with the instance id so several popups in one session keep
        /// separate state.
        /// </summary>
        public string SessionInitialValues
        {
            get
            {
                return "InitialValues_" + this.m_Instance;
            }
        }

        public string SessionModal
        {
            get
            {
                return "Modal_" + this.m_Instance;
            }
        }

        public string SessionInitialSearch
        {
            get
            {
                return "InitialSearch_" + this.m_Instance;
            }
        }

        /// <summary>
        /// All setup runs only on the first request; postbacks rely on the session state and
        /// controls built here.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            Result result = Result.Success;
            VisualContext context = null;

            if (!IsPostBack)
            {
                context = new VisualContext(Request.QueryString.Get("sorc"), this, null, null, Request.QueryString.Get("monk"), null);

                // Create business logic
                Applet applet;
                result = Applet.CreateApplet(out applet, context.CurrentUser, context);

                if (result.HasFailed)
                {
                    throw new ResultException(result);
                }

                Form.Attributes.Add("monk", context.Moniker.MonikerName);
                Form.Attributes.Add("apid", context.InstanceId);

                // Must run before the session keys below are used, since they embed m_Instance.
                GetInstance(context);
                
                Session[SessionInitialSearch] = true;
                Session[SessionModal] = true;

                //Check for binding call on the page
                m_ControlBind = Request.QueryString.Get("cBind");
                // The bind string must contain a dot; the part after the last dot names the
                // returning field, e.g. "Permit.TypeCode" gives "TypeCode".
                if (m_ControlBind == null || m_ControlBind.Length == 0 || m_ControlBind.IndexOf(".") == -1)
                {
                    throw new ResultException("Bind string is invalid on popup control", new Result(32008, ResultSeverity.Error, "Bind string is invalid for popup search bind= " + Request.QueryString.Get("cBind")));
                }

                // Create page
                builder.Form = Form;

                if (builder.Form != null)
                {
                    // Load applet's initial metadata table
                    result = LoadInitialTable(context.CurrentUser, Request.QueryString.Get("cFam"), Request.QueryString.Get("cTable"));
                    if (result.HasFailed)
                    {
                        throw new ResultException(result);
                    }

                    builder.CurrentUser = context.CurrentUser;
                    builder.SourceColumn = m_ControlBind.Substring(m_ControlBind.LastIndexOf(".") + 1);

                    builder.AddMenuBar();
                    builder.CreateSearchPage();
                    // Focus goes to the first edit box only when the builder created one.
                    if (builder.FirstEditBox != null)
                    { Commands.Add(new CmdSetFocus(builder.FirstEditBox.ClientID), true, ""); }
                }
                else
                {
                    throw new ResultException("Could not find page form for search process", new Result(32010, ResultSeverity.Error, "Form is missing from generic search page "));
                }

                // Execute Initial Load from the applet if any
                if (applet != null)
                {
                    result = applet.Execute("SearchPopupInitialLoad", Request.QueryString.Get("prap"), Request.QueryString.Get("parm"));
                }

                // When the applet is null this re-checks the table load result, which has already
                // passed.
                if (result.HasFailed)
                {
                    throw new ResultException(result);
                }
                // Marks the page as unchanged after setup so the initial values don't count as
                // user edits.
                IsClean = true;
            }
        }

        /// <summary>
        /// Sets the instance only once; a null context leaves it null, making the session keys end
        /// in an empty suffix.
        /// </summary>
        private void GetInstance(VisualContext vc)
        {
            if (this.m_Instance == null || this.m_Instance.Length == 0)
            {
                if (vc != null)
                {
                    m_Instance = vc.InstanceId;
                }
            }
        }

        /// <summary>
        /// Find's a correct table when product family
        /// and table is given and there are multiple tables with the same name
        /// </summary>
        /// <param name="productFamily">Product Family</param>
        /// <param name="tableName">Table Name</param>
        /// <param name="tables">Available tables</param>
        /// <returns></returns>
        private SchemaTable FindCorrectTable(string productFamily, string tableName, TablePool tables)
        {
            SchemaTable table = null;
            // Both matches are case-insensitive. Null arguments throw here; the caller passes only
            // non-null values.
            productFamily = productFamily.ToLower();
            tableName = tableName.ToLower();

            PoolEnumerator tableEnumerator = tables.GetEnumerator();
            while (tableEnumerator.MoveNext())
            {
                SchemaTable curTable = tableEnumerator.Value as SchemaTable;
                // The first match wins; if none matches, null is returned and the caller throws.
                if (curTable.CommonID.ToLower() == tableName && curTable.ProductFamily.ToLower() == productFamily)
                {
                    table = curTable;
                    break;
                }
            }
            return table;
        }


        /// <summary>
        /// Sets table value when user is trying to search on something using this generic search
        /// </summary>
        /// <param name="user">user trying to view implementing generic users</param>
        private Result LoadInitialTable(IAccessUser user, string productFamily, string tableName)
        {
            Result result = Result.Success;
            //we now need to seek the meta-data definitions (that's where we store all the information about tables, columns, relationships)  
            
            if (productFamily != null && tableName != null)
            {
                // Get all schema tables from the product family
                SchemaLoader loader = ServerApplication.GetSchemaLoader(user.UsersDefaultProvider);

                CDBSchema schema = null;
                result = loader.GenerateSchemaByCommonID(productFamily, tableName, ref schema);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // Check if table is found, if not - return an error
                if (schema.Tables.Count == 0)
                {
                    return new Result(this, 32018, ResultSeverity.Error, string.Format("Error loading table for product family {0} and table {1}", productFamily, tableName));
                }

                // Several tables can share a common id, so the product family breaks the tie.
                if (schema.Tables.Count > 1)
                {
                    //find matching tables by product family
                    builder.Table = FindCorrectTable(productFamily, tableName, schema.Tables);
                }
                else
                {
                    PoolEnumerator tableEnumerator = schema.Tables.GetEnumerator();
                    // Exactly one table is present here, so the first element is the table.
                    tableEnumerator.MoveNext();
                    builder.Table = tableEnumerator.Value as SchemaTable;
                }

                if (builder.Table == null)
                {
                    throw new ResultException("Error loading metadata table for generic search", new Result(32008, ResultSeverity.Error, "Could not find the appropriate table for the metadata search "));
                }
                // And now  form the operative based on the Initial moniker value

                //first check if the current return field is having value - it happens usually when search screen is launched from
                // the data screen
                DBOperativeCollection startValues = new DBOperativeCollection();

                // Same field name as builder.SourceColumn: the text after the last dot of the bind
                // string.
                string currentReturnField = m_ControlBind.Substring(m_ControlBind.LastIndexOf(".") + 1);
                string currentReturnValue = Request.QueryString.Get("cVal");

                // Start values are set by the caller only when current return value is not empty.
                if (!string.IsNullOrEmpty(currentReturnValue))
                {
                    // There are two cases here:
                    //first one - the relation name for the return maps to some column in the searching table
                    if (builder.Table.Columns.ContainsCommonId(currentReturnField))
                    {
                        startValues.Add(new IDOperativeByCommonID(productFamily, tableName + "." + currentReturnField, ComparisonOperator.Eq, currentReturnValue));
                    }
                    // Second one - the special table pointed by the relation contains single value in it - for example PermitType -> Code              
                    else if (builder.Table.TableType == TableType.Code)
                        {// Code tables get code for initial search
                            startValues.Add(new IDOperativeByCommonID(productFamily, tableName + ".Code", ComparisonOperator.Eq, currentReturnValue));
                        }
                }

                // Pass the start values through the session
                Session[SessionInitialValues] = startValues;

                if (startValues.Count > 0)
                {
                    // Only the first start value pre-fills the builder; at most one is ever added
                    // above.
                    builder.InitialOperative = startValues[0] as IDOperativeByCommonID;
                }

                //Set the window title;
                if (builder.Table.TableType == TableType.Code)
                {
                    m_Title = builder.Table.CommonID + " Code Definition";
                }
                else
                {
                    m_Title = builder.Table.CommonID + " Popup Form";
                }
            }
            else
            {
                // Both cFam and cTable are required; a missing one stops the page with an error.
                throw new ResultException("Error loading metadata table for generic search", new Result(32008, ResultSeverity.Error, "Could not find the appropriate table for the metadata search "));
            }
            return result;
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
