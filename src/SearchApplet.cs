namespace Welririx.Search
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Welririx.Core;
	using Welririx.Core.Configuration;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.Core.Business;
    using Welririx.Core.Data.Operatives;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.MetaData;
	using Control = System.Web.UI.Control;

	#endregion

  /// <summary>
  /// Summary description for SearchApplet.
  /// </summary>
  public partial class SearchApplet : ChildVisualApplet
  {
    #region Constants

    public static string ReturnEditBoxColumnId = "returnColumnIdentifier";
    public static string SystemSearchGridName = "sGrid";
    public static string EditBoxGridName = "searchEditBoxGridName";
    public static string EditBoxCodeName = "codeDefinitionInfo";
    public static string EditBoxCodeNameForNonCodeDef = "baseTableInfo";

    //session constants
    internal static string GridSessionNoDistinct = "GridNoDistinct_";

    #region Local string ids
    private const string LCLSTRNG_ERR_MONIKER = "Error_SearchColumnMonikerNotFound";

    #endregion

    #endregion

    #region Member Variables

    private GridState m_gridstate;
		private Welririx.Core.Data.DBOperativeCollection m_Wheres = new Welririx.Core.Data.DBOperativeCollection();
		private String m_CustomPage;
		private String m_GenericPage;
		private String m_CodeDefPage;
		private Int32 m_Height;
		private Int32 m_Width;
		private String m_Instance;
		private String m_DefaultTitle;
        private DataTablePager m_Table;
        protected bool m_IgnoreBindLessColumns=false;
        protected bool m_PopulateGrid=true;
        protected bool m_InitialLoad=false;
        protected bool m_builder_execute_sql=true;
        protected bool m_UseCustomSearchCache=true;
        private bool m_ImplementToWindow;
        private bool m_ImplementFromWindow;
    private string m_strSQL;
        private int? _maxRecords=null;
        private bool _applyDistinctIfNeeded = true;
        // new functionality for Code Definition and Exclude Expired
        private bool m_IncludeExpired=true;
    private bool m_UseDistinctSelect = false;
    private string m_ExpireColumn = null;
        private string m_ExpireFamily = null;
        private bool _hasAgencyTables;

    /// <summary>
    /// This property holds the table on the screen, after the search is executed.
    /// </summary>
    public DataTablePager SearchGridData
    {
        get { return this.m_Table; }
    }

    #endregion

    #region Public Properties

    // True if all prompts on the View All window are multi-select.
    private Boolean isMultiSelect
    {
      get 
      {
        Boolean isMultiSelect = false;
        // The value is null until set, which counts as single select.
        if (this.GetStateValue("MultiSelect") != null)
        { isMultiSelect = (Boolean)GetStateValue("MultiSelect"); }
        return isMultiSelect;
      }
      set
      { this.SaveStateValue("MultiSelect", value); }
    }

    /// <summary>
    /// Gets or sets the sql statement of the search results
    /// </summary>
    public string SQLStatement
    {
        get { return m_strSQL; }
        set { m_strSQL = value; }
    }

    /// <summary>
    /// Searches don't call from window methods anymore 
    /// unless you explicitly flag them to.
    /// </summary>
    public virtual bool SearchPerformToWindow
    {
      get { return m_ImplementToWindow; }
      set { m_ImplementToWindow = value; }
    }

    /// <summary>
    /// Searches don't call from window methods anymore, by default. 
    /// Enable this flag to call from window methods in the search.
    /// </summary>
    public virtual bool SearchPerformFromWindow
    {
      get { return m_ImplementFromWindow; }
      set { m_ImplementFromWindow = value; }
    }

    /// <summary>
    /// Obsolete. Setting this value to false has no effect.
    /// </summary>
    [Obsolete("Caching has been removed from custom searches.  This property is no longer needed.")]
    public virtual bool UseCustomSearchCache
    {
      get { return m_UseCustomSearchCache; }
      set { m_UseCustomSearchCache = value; }
    }

    /// <summary>
    /// Gets or sets the default title for the search when a child component control is loaded this will be used to represent the control title
    /// </summary>
    protected virtual String DefaultTitle
    {
      get { return m_DefaultTitle; }
      set { m_DefaultTitle = value; }
    }

    /// <summary>
    /// Use this to have the search automatically wrap the select ops in a DISTINCT
    /// when needed.  For example, when you have a many to one relationship that
    /// is used to format the search results.
    /// </summary>
    protected virtual bool UseDistinctSelect
    {
      get { return this.m_UseDistinctSelect; }
      set { this.m_UseDistinctSelect = value; }
    }

    /// <summary>
    /// This is the new property that will replace UseDistinctSelect for cases when the
    /// component type of the columns in the search result grid belong to a collection.
    /// </summary>
    protected virtual bool ApplyDistinctIfNeeded
    {
      get { return this._applyDistinctIfNeeded; }
      set { this._applyDistinctIfNeeded = value; }
    }
    #endregion

    #region Public Properties (computed)

    /// <summary>
    /// Gets the search file path.
    /// </summary>
    public string SearchPath
    {
        get
        {
            Moniker searchMoniker;
            string sPath = base.VContext.Page.Request.ApplicationPath;
            
            ServerApplication.GetMoniker("Welririx.Search.SearchApplet",
                    true, out searchMoniker);
            
            // Deep paths add the search moniker's page path, e.g. "/app/Search/"; otherwise the
            // application root with a trailing slash.
            if(ServerApplication.DeepPath || ServerApplication.IsPagePathDeep)
                return sPath + "/" + searchMoniker.PagePath + "/";
            else
                return sPath + "/";
        }
    }

    /// <summary>
    /// Gets the generic page path.
    /// </summary>
    public string GenericPath
    {
        get
        {
            return this.SearchPath + m_GenericPage;
        }
    }

    /// <summary>
    /// Gets the custom page path.
    /// </summary>
    public string CustomPath
    {
        get
        {
            return this.SearchPath + m_CustomPage;
        }
    }

    /// <summary>
    /// Gets the code definition page path.
    /// </summary>
    public string CodeDefPath
    {
        get
        {
            return this.SearchPath + m_CodeDefPage;
        }
    }

    /// <summary>
    /// Sets the initial table query for the search applet.
    /// </summary>
    /// <remarks>
    /// As of 7.3.0.1, DataTables bound for search results must be wrapped as DataTablePager instances.
    /// </remarks>
    public string SessionInitialTable
    {
        get
        {
            // m_Instance is read lazily, so every session key below is specific to the current
            // applet instance.
            if(m_Instance == null)
                this.GetInstance();
            
            return "InitialTable_" + m_Instance;
        }
    }

    /// <summary>
    /// Gets the session key of the grid no distinct flag.
    /// </summary>
    private string SessionGridNoDistinct
    {
        get
        {
            if (m_Instance == null) this.GetInstance();

            return GridSessionNoDistinct + m_Instance;

        }
    }

    /// <summary>
    /// Gets the initial values.
    /// </summary>
    public string SessionInitialValues
    {
        get
        {
            if(m_Instance == null)
                this.GetInstance();
            
            return "InitialValues_" + m_Instance;
        }
    }

    /// <summary>
    /// Gets the source table name.
    /// </summary>
    public string SessionSourceTable
    {
        get
        {
            if(m_Instance == null)
                this.GetInstance();
            return "SourceTable_" + m_Instance;
        }
    }
    
    /// <summary>
    /// Gets the source column name.
    /// </summary>
    public string SessionSourceColumn
    {
        get
        {
            if(m_Instance == null)
                this.GetInstance();
            return "SourceColumn_" + m_Instance;
        }
    }
    
    /// <summary>
    /// Gets the session modal.
    /// </summary>
    public string SessionModal
    {
        get
        {
            if(m_Instance == null)
                this.GetInstance();
            
            return "Modal_" + m_Instance;
        }
    }
    
    /// <summary>
    /// Gets the session initial search.
    /// </summary>
    public string SessionInitialSearch
    {
        get
        {
            if(m_Instance == null)
                this.GetInstance();
            
            return "InitialSearch_" + m_Instance;
        }
    }

    /// <summary>
    /// Gets the session on search delegate.
    /// </summary>
    public string SessionOnSearchDelegate
    {
      get
      {
        if (m_Instance == null)
          this.GetInstance();

        return "OnSearchDelegate_" + m_Instance;
      }
    }

    /// <summary>
    /// Overriden from Applet this property disables the validation of the Component list.
    /// This is required for Applets that don't use components.
    /// </summary>
    protected override bool ValidateComponentListExists
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// This contains the visual delegate that was called from the on search custom Event.  
    /// This delegate is used to provide feedback after the OnSearch function has been executed.
    /// </summary>
    // Wi 2410 - Default value based on session variable
    public VisualDelegate OnSearchDelegate
    {
        get 
        {
            if (VContext.Session != null && VContext.Session[SessionOnSearchDelegate] != null)
            {
                return (VisualDelegate)VContext.Session[SessionOnSearchDelegate];
            }
            return null;
            
        }
        set 
        {
            // Stored in session so the callback survives postbacks for this instance.
            VContext.Session[SessionOnSearchDelegate] = value;
        }
    }

    public int? MaxRecords
    {
      get { return this._maxRecords; }
      set
      {
          // only update if value is not negative
          if (value >= 0 && value.HasValue) 
          {
              // only update if value is less than the max configurable value
              if (value <= ServerApplication.SysConfig.MaximumUnPagedLookups) 
              {
                  this._maxRecords = value;
              }
          }
      }
    }

  #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the SearchApplet class.
    /// </summary>
    public SearchApplet()
	  {
		//Set Member Variables
	m_CustomPage = "CustomSearch.aspx";
	m_GenericPage = "GenericSearch.aspx";
	m_CodeDefPage = "GlobalCodeDefinition.ascx";
	base.PageValidationMode = PageValidationMode.None;
  }
    #endregion

    #region Applet Overrides

    /// <summary>
    /// This method holds the information that this Search object should be shared through postbacks.
    /// </summary>
    protected override void SaveStateSettings()
    {
        // Code definition and expiry settings must survive postbacks, since the query is rebuilt
        // on each search.
        this.SaveStateValue("includeExpired", this.m_IncludeExpired);
        this.SaveStateValue("expiredColumn", this.m_ExpireColumn);
        this.SaveStateValue("expiredFamily", this.m_ExpireFamily);

        this.SaveStateValue("family", this._family);
        this.SaveStateValue("applet", this._applet);
        this.SaveStateValue("page", this._page);

        base.SaveStateSettings();
    }

    /// <summary>
    /// Retrieve the state settings
    /// </summary>
    /// <returns></returns>
    protected override Result RetrieveStateSettings()
    {
        // Null checks keep the defaults for values never saved; family, applet and page are read
        // as they are, null included.
        if (this.GetStateValue("includeExpired") != null)
        {
            this.m_IncludeExpired = (Boolean)GetStateValue("includeExpired");
        }
        if (this.GetStateValue("expiredColumn") != null)
        {
            this.m_ExpireColumn =  (string)GetStateValue("expiredColumn");
        }
        if (this.GetStateValue("expiredFamily") != null)
        {
            this.m_ExpireFamily = (string)GetStateValue("expiredFamily");
        }

        this._family = (string)GetStateValue("family");
        this._applet = (string)GetStateValue("applet");
        this._page = (string)GetStateValue("page");

        return base.RetrieveStateSettings();
    }

    #endregion

    #region Initialization Overrides (InitView, ToWindowObjects, etc.)

    /// <summary>
    /// Overrides the standard InitView method, since we want to control other functionalities in the Search.
    /// </summary>
    /// <returns></returns>
    public override Result InitView()
    {
        return this.InitView(true);
    }

    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="argv">The argv.</param>
    /// <returns></returns>
    public Result InitView(String title, Object[] argv)
      {
        DefaultTitle = title;
          return base.Execute("InitView", argv);
      }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to the generic search with no modal or callback.
    /// </summary>
    public Result InitView(Boolean initialSearch)
    {
        // Stored in session so the search page, loaded on a new request, knows whether to search
        // on open.
        this.VContext.Session[this.SessionInitialSearch] = initialSearch;
        
        Result result;
        Welririx.Core.Data.DBOperativeCollection initValues = null;
        result = this.AddSource(ref initValues, true);
        if (result.IsSuccess)
        {
            this.VContext.Session[this.SessionModal] = false;
            return this.SetViewPage(this.GenericPath);
        }
        else
            return result;
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to the generic search with a modal and callback option.
    /// </summary>
    public Result InitView (Boolean modal, Boolean initialSearch)
    {
      // wi 15114
      // store this setting to the session because we will also need to know if we need to do an
      // initial load, by checking this flag
      this.VContext.Session[this.SessionInitialSearch] = initialSearch;

      Result result;
      Welririx.Core.Data.DBOperativeCollection initValues = null;
      result = this.AddSource(ref initValues, true);
      // The initial values are stored even when AddSource fails, unlike the overload that takes a
      // moniker and bind.
      this.VContext.Session[this.SessionInitialValues] = initValues;
      if (result.IsSuccess)
      {
        if (modal)
        {
          this.VContext.Session[this.SessionModal] = true;
          return this.OpenModalWindow(this.GenericPath, 600, 536, this.DefaultTitle);
        }
        else
        {
          this.VContext.Session[this.SessionModal] = false;
          return this.OpenWindow(this.GenericPath, 600 , 536);
        }
      }
      return result;
    }

    /// <summary>
    /// This method is not really useful, since it will produce an empty grid
    /// </summary>
    /// <param name="dataTable"></param>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, DataTable dataTable)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        return this.InitView(modal, initialSearch);
    }

    /// <summary>
    /// This method is not really useful, since it will produce an empty grid
    /// </summary>
    /// <param name="dataTable"></param>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, DataTablePager dataTable)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      return this.InitView(modal, initialSearch);
    }

    /// <summary>
    /// This method is not really useful, since it will produce an empty grid
    /// </summary>
    /// <param name="dataTable"></param>
    /// <param name="initialSearch"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, DataTable dataTable)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        return this.InitView(initialSearch);
    }

    /// <summary>
    /// This method is not really useful, since it will produce an empty grid
    /// </summary>
    /// <param name="dataTable"></param>
    /// <param name="initialSearch"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, DataTablePager dataTable)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      return this.InitView(initialSearch);
    }

      /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to the generic search with a modal and callback option and value seeking.
    /// </summary>
    public Result InitView (Boolean modal, Boolean initialSearch, String moniker, String bind)
    {
      this.VContext.Session[this.SessionInitialSearch] = initialSearch;
      
      Result result;
      Welririx.Core.Data.DBOperativeCollection initValues = null;
      result = this.AddSource( ref initValues, moniker, bind, true);
      if (result.IsSuccess)
      {
        this.VContext.Session[this.SessionInitialValues] = initValues;
        if (modal)
        {
          this.VContext.Session[this.SessionModal] = true;
          return this.OpenModalWindow(this.GenericPath, 600, 536, this.DefaultTitle);
        }
        else
        {
          this.VContext.Session[this.SessionModal] = false;
          return this.OpenWindow(this.GenericPath, 600, 536);
        }
      }
      return result;
    }

      /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to the generic search with a non modal and no callback option and value seeking.
    /// </summary>
    public Result InitView(Boolean initialSearch, String moniker, String bind)
    {
        this.VContext.Session[this.SessionInitialSearch] = initialSearch;
        
        Result result;
        Welririx.Core.Data.DBOperativeCollection initValues = null;
        result = this.AddSource( ref initValues, moniker, bind, true);
        if (result.IsSuccess)
        {
            this.VContext.Session[this.SessionModal] = false;
            result = this.SetViewPage(this.GenericPath);
        }
        return result;
    }

    /// <summary>
    /// Searches don't call from window methods anymore, by default.
    /// This is an internal method to extract the multi select state.
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="multiSelectOption"></param>
    /// <param name="includeExpired"></param>
    /// <param name="expiredFamily"></param>
    /// <param name="expiredColumn"></param>
    /// <returns></returns>
    public Result InitView(bool modal, bool initialSearch, string ctrlPath, bool multiSelectOption, bool includeExpired, string expiredFamily, string expiredColumn)
    {
      Result res = Result.Success;
      this.isMultiSelect = multiSelectOption;

      res += this.InitView(modal, initialSearch, ctrlPath, includeExpired, expiredFamily, expiredColumn);
      return res;
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to the search with a modal and callback option and customizable path for controls.
    /// </summary>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath,
      Boolean includeExpired, string expiredFamily, string expiredColumn)
    {
      this.m_ExpireColumn = expiredColumn;
      this.m_ExpireFamily = expiredFamily;
      this.m_IncludeExpired = includeExpired;
      return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allows external objects to set the initial values of the search
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="includeExpired"></param>
    /// <param name="expiredFamily"></param>
    /// <param name="expiredColumn"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath,
      Boolean includeExpired, string expiredFamily, string expiredColumn,
        DBOperativeCollection values)
    {
        this.VContext.Session[this.SessionInitialValues] = values;
        return this.InitView(modal, initialSearch, ctrlPath, includeExpired, expiredFamily, expiredColumn);
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to a custom search with a modal and callback option.
    /// </summary>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath)
    {
        Result res = Result.Success;
        
        try
        {
            this.VContext.Session[SessionInitialSearch] = initialSearch;

            String ctrlPage;

            res = this.InitializeCustomSearch(ctrlPath, out ctrlPage);
          
            if (res.IsSuccess)
            {
                if (modal)
                {
                    this.VContext.Session[SessionModal] = true;
                    // Window sizes come from the layout read by InitializeCustomSearch; the extra
                    // pixels allow for the window frame.
                    res = this.OpenModalWindow(ctrlPage, m_Width + 15, m_Height + 60, DefaultTitle);
                }
                else
                {
                    this.VContext.Session[SessionModal] = false;
                    res = this.OpenWindow(ctrlPage, m_Width + 10, m_Height + 60);                    
                }

                if(res.IsSuccess)
                {
                    DBOperativeCollection initValues = null;
                    // Source values are only read when no initial values were already given, so
                    // values passed by a caller are kept.
                    if (initialSearch && VContext.Session[SessionInitialValues] == null)
                    {
                        res = this.AddSource(ref initValues, false);
                        VContext.Session[SessionInitialValues] = initValues;
                    }
                 }
            }
        }
        catch(Exception exc)
        {
            string message = "";

            ServerApplication.Strings.LoadLocalString(ref message, null,
                               "SearchApplet_CustomSearch");

            res = new Result(32001, ResultSeverity.Error,
              message, exc);
        }

        return res;
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to a custom search with and without callback.
    /// </summary>
    public Result InitView(Boolean initialSearch, String ctrlPath)
    {
        Result res = Result.Success;
        
        try
        {
            this.VContext.Session[SessionInitialSearch] = initialSearch;

            String ctrlPage;


            res = this.InitializeCustomSearch(ctrlPath, out ctrlPage);
          
            if (res.IsSuccess)
            {
              this.VContext.Session[SessionModal] = false;
              res = this.SetViewPage(ctrlPage);

              if (res.IsSuccess)
              {
                DBOperativeCollection initValues = null;
                if (initialSearch && VContext.Session[SessionInitialValues] == null)
                {
                  res = this.AddSource(ref initValues, false);
                  VContext.Session[SessionInitialValues] = initValues;
                }
              }
            }
        }
        catch(Exception exc)
        {
            string message = "";

            ServerApplication.Strings.LoadLocalString(ref message, null,
                               "SearchApplet_CustomSearch");

            res = new Result(32001, ResultSeverity.Error,
              message, exc);
        }

        return res;
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath, DataTable dataTable)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath, DataTablePager dataTable)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, String ctrlPath, DataTable dataTable)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        return this.InitView(initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, String ctrlPath, DataTablePager dataTable)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      return this.InitView(initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to a custom search with a modal and callback option and initial Condition [DBOperativeCollection] for Where.
    /// </summary>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath, DBOperativeCollection values)
    {
        this.VContext.Session[this.SessionInitialValues] = values;
        return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method is the start of the framework, it can be overridden to provide maximum flexibility.
    /// Redirects the window to a custom search with and without callback. Look at parameters for initial conditions.
    /// </summary>
    public Result InitView(Boolean initialSearch, String ctrlPath, DBOperativeCollection values)
    {
        this.VContext.Session[this.SessionInitialValues] = values;
        return this.InitView(initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath, DataTable dataTable, DBOperativeCollection values)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        this.VContext.Session[this.SessionInitialValues] = values;
        return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="modal"></param>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean modal, Boolean initialSearch, String ctrlPath, DataTablePager dataTable, DBOperativeCollection values)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      this.VContext.Session[this.SessionInitialValues] = values;
      return this.InitView(modal, initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, String ctrlPath, DataTable dataTable, DBOperativeCollection values)
    {
        this.VContext.Session[this.SessionInitialTable] = dataTable;
        this.VContext.Session[this.SessionInitialValues] = values;
        return this.InitView(initialSearch, ctrlPath);
    }

    /// <summary>
    /// This method allow developers to pass in a table instead of executing a query
    /// </summary>
    /// <param name="initialSearch"></param>
    /// <param name="ctrlPath"></param>
    /// <param name="dataTable"></param>
    /// <returns></returns>
    public Result InitView(Boolean initialSearch, String ctrlPath, DataTablePager dataTable, DBOperativeCollection values)
    {
      this.VContext.Session[this.SessionInitialTable] = dataTable;
      this.VContext.Session[this.SessionInitialValues] = values;
      return this.InitView(initialSearch, ctrlPath);
    }

      /// <summary>
      /// This method can be called to rebuild the grid for a control based on just a UCCID. It replaced the functionality of
      /// InitializeControl used by the GlobalCodeDefinition control.
      /// </summary>
      public Result InitView(String uccId, int tableKey)
      {
          Result res = Result.Success;
          // check if the control will be a table and table key is provided
          ITable table = (ITable)ServerApplication.NewComponent("Welririx.MetaData.Table", null, CurrentUser);
          table.Key = tableKey;
          res += table.LoadByKey();
          if (res.IsSuccess)
          {
              string productFamilyTable = table.ProductFamily.Owner + "." + table.ProductFamily.Name + "." + table.CommonID;

              IComponent controlComp = null;                //declared for usage in GenericSearchPageBuilder
              controlComp = ServerApplication.NewComponent(productFamilyTable, null, CurrentUser);

              if (controlComp != null)
              {
                  // we want to reinitialize each control that is on the screen
                  CmdSwapView swap;
                  string ctrlPage = CodeDefPath;
                  res = this.SwapView(uccId, ctrlPage, out swap);

                  if (res.IsSuccess)
                  {
                      // we call the search page builder, we are asking it not to check for table key
                      // since the control is not a table
                      // this method is called to setup the minimal fields for a page
                      GenericSearchPageBuilder pageBuilder = new GenericSearchPageBuilder();
                      // The constructor never returns null, so this check always passes.
                      if (pageBuilder != null)
                      {
                          // clear any control values that may exist
                          VContext.ControlValues.Clear();

                          // tell the search page builder not to use table key
                          // we are just doing an initview
                          pageBuilder.isGlobalCodeDefinition = true;
                          pageBuilder.Controls = swap.Controls;
                          pageBuilder.CurrentUser = this.CurrentUser;

                          // table is actually the Database Component
                          pageBuilder.Table = controlComp.GetTheSchemaTable();
                          // execute the build page method
                          pageBuilder.CreateSearchPage();

                          // if we have a firsteditbox, we want to set the focus to that field
                          if (pageBuilder.FirstEditBox != null)
                          {
                              // we need to find the soon-to-be created edit box, so that we have the commands execute after the edit box is generated
                              EditBox eb = (EditBox)FindControl(pageBuilder.FirstEditBox.ClientID);

                              if (eb != null)
                              {
                                  // create a new command to set focus
                                  CmdSetFocus cmds = new CmdSetFocus(eb.ClientID);

                                  // this will set the focus after firsteditbox is generated
                                  if (cmds != null)
                                  {
                                      Page.Commands.Add(cmds, true, "");
                                  }
                              }
                          }

                          // we need to call the search because we want the grid
                          // to be initialized with the desired query
                          res += this.PerformSearch();
                      }
                  }
              }
          }
          return res;
      }

		
    /// <summary>
    /// This method is used at the GeneralPage Level to setup a search page to be used as a child of its parent package.
    /// </summary>
    protected override Result ToWindowObjects(Control ctrl)
    {
        Result res = Result.Success;
        //only call this method if the page is used in a child from window position
        // otherwise perform the From and To windows using the correct searches
        if(this.SearchPerformToWindow)
            res = base.ToWindowObjects(ctrl);
        else
        {
            //if a firsttabbind control contains validations--it causes truevaluetochecked 
            //becomes null--so we need to explicitly exclude it from performing any validations
            //in the framework

            //call our own method from here so as to ignore custom controls by
            // setting firsttabcontrol in base method or the same in search applet
            Control firstTabBindControl = this.FirstFocusControl;

            ServerControlUtils.FindFirstTabControl(ctrl, ref firstTabBindControl);

            this.FirstFocusControl = firstTabBindControl;


            //Because we now identify the visibility of fields based on attributes, we need to
            //call another method that will check the visible attributes
            this.InitiateAutoCompleteSetup(ctrl);

            this.SetPageState();            		
        }
        return res;
      }

    public override bool ShouldExecuteToWindow()
      { 
        return this.SearchPerformToWindow; 
      }

    protected override bool GetCopyFlag(bool copyFlag)
      { 
        return this.SearchPerformFromWindow; 
      }
    #endregion

    #region Backups or Non Visit() methods

    /// <summary>
    /// This method gets and stores the Session Instance from the virtual context.
    /// </summary>
    private void GetInstance()
    {
        m_Instance = this.Context.InstanceId;
    }


    /// <summary>
    /// Used only as backup to when session is lost.
    /// </summary>
    public Result SearchPopupInitialLoad(String apid, String monk)
    {
        Result res = Result.Success;
        
        //Get Parent Delegate
        this.ParentDelegate = new VisualDelegate(apid, monk, "SystemPopupClosed");
        
        //Initial Load
        res = this.InitialLoad();
        
        //Set Custom View Prefs
        res += base.ApplyPreferences();
        
        this.SetPageState();
        
        //Save state of Search
        this.SaveStateSettings();

        return res;
    }

    private string _family;
    private string _applet;
    private string _page;

    /// <summary>
    /// Opportunity to store the family/applet/page information initially.
    /// </summary>
    private void StorePageInformation()
    {
        System.Web.UI.Page page = this.Page;
        
        // The page name comes from the request path; for NewView and CustomSearch it is taken
        // instead from the target URL's first query parameter, e.g. "x.aspx?Page/Path.ascx&T=1"
        // gives "Path.ascx".
        this._page = page.Request.FilePath.Substring(page.Request.FilePath.LastIndexOf("/") + 1);
        if (this._page.ToUpper().CompareTo("NEWVIEW.ASPX") == 0)
        {
            // Needs the "Redirect-page" session entry; without it this throws.
            this._page = page.Session["Redirect-page"].ToString();
            if (this._page.IndexOf("?") > -1 && this._page.IndexOf("&") > this._page.IndexOf("?"))
            {
                int intStart = this._page.IndexOf("?") + 1;
                int intLength = this._page.IndexOf("&") - intStart;
                this._page = this._page.Substring(intStart, intLength);
            }
            
            this._page = this._page.Substring(this._page.LastIndexOf("/") + 1);
        }
        else if (this._page.ToUpper().CompareTo("CUSTOMSEARCH.ASPX") == 0)
        {
            this._page = page.Request.RawUrl;
            if (this._page.IndexOf("?") > -1 && this._page.IndexOf("&") > this._page.IndexOf("?"))
            {
                int intStart = this._page.IndexOf("?") + 1;
                int intLength = this._page.IndexOf("&") - intStart;
                this._page = this._page.Substring(intStart, intLength);
            }

            this._page = this._page.Substring(this._page.LastIndexOf("/") + 1);
        }

        //store the page this search is running on
        this._applet = this.Context.Moniker.ClassName;

        //that contains applet
        this._family = this.Context.Moniker.MonikerName;
            this._family = Core.Business.Moniker.GetFamilyName(this._family);
        }

    /// <summary>
    /// Overrides the initial load, removing any queries from the page, to avoid unwanted ambiguous columns warnings.
    /// </summary>
    protected override Result InitialLoad()
    {
        Result res = base.InitialLoad();

        // this is from the popup
        if (this.isMultiSelect)
        {
            res += this.SetControlAttribute(this.GetDecoratedName("Grid1"), "MultiSelect", "True");
        }

        m_InitialLoad = true;

        StorePageInformation();
        // A table passed in by the caller is shown instead of running a query, and the initial
        // search flag is not read in that case.
        if (this.VContext.Session[this.SessionInitialTable] != null)
        {
            DataTablePager table;
            Object oTable = this.VContext.Session[this.SessionInitialTable];

            if (oTable is DataTable)
            {
                table = new DataTablePager((DataTable)oTable);
            }
            else
            {
                table = oTable as DataTablePager;
            }

            if (table != null)
            {
              // Evaluate if this is a EditBox search or a Standard search
              Control grid = null;

              //This is an editbox grid search
              grid = this.FindControlChild(this.Page, SearchApplet.EditBoxGridName);
              
              if (grid == null) 
              {
                // regular System grid
                grid = this.FindControlChild(this.Page, SearchApplet.SystemSearchGridName);
              }
              else 
              {
                // wi 16900 
                // searches using editbox grid need to have their column collection
                // set to the appropriate grid name
                grid = this.FindControlChild(this.Page, ((EditBox)grid).Text );
              }
              
              if (grid != null)
              {
                res = this.LoadGridDataWithoutPaging(table, ((Grid)grid).State);
              }
              else
              {
                string message = "";
                
                ServerApplication.Strings.LoadLocalString(ref message,
                  null, "SearchApplet_Grid");
                
                res = new Result(32004, ResultSeverity.Error,
                  message );

              }
            }
        }
        else if (this.VContext.Session[this.SessionInitialSearch] != null)
        {
            Boolean initialSearch = (Boolean)this.VContext.Session[this.SessionInitialSearch];
            

            if(initialSearch)
            {

              DBOperativeCollection wheres = this.VContext.Session[this.SessionInitialValues] as DBOperativeCollection;
              if (wheres != null)
              {
                // if the first where statement is a commonid,
                // check to see if any of the wheres have a wildcard
                // and attempt to correct it

                // we are going to assume controls that handle wc and numeric entry will include
                // wild card entry checking as well.  this will replace the commonid value with
                // "_" character replacing "?" so that we can check on the
                // values with the question mark
                if (wheres.Count > 0 && wheres[0] is IDOperativeByCommonID)
                {
                    IDOperativeByCommonID op = wheres[0] as IDOperativeByCommonID;
                    // check for the wildcard character
                    if (op.Value.ToString().IndexOf( "%" ) > -1 || op.Value.ToString().IndexOf( "?" ) > -1)
                    {
                        // convert the question mark
                        string newWhereVal = op.Value.ToString().Replace("?", "_");

                        // replace the old values
                        op.Comparison = ComparisonOperator.Like;
                        op.Value = newWhereVal;
                    }
                }

                // perform search using the wheres 
                res = this.PerformSearch(wheres, false);
                // The initial values are kept on failure so the next load can try again; the
                // initial search flag is always removed.
                if (res.IsSuccess)
                {
                    this.VContext.Session.Remove(this.SessionInitialValues);
                }
              }
              else
              {
                res = this.PerformSearch();
              }
            }

            VContext.Session.Remove(this.SessionInitialSearch);
        }

        return res;
    }

    /// <summary>
    /// This method gets the appropriate info from the main search form page.
    /// </summary>
    protected virtual void GetFormInfo(Control cont)
    {
        foreach (Control ctrl in cont.Controls)
        {
            if(ctrl is SearchGridLayout)
            {
                SearchGridLayout layout = ctrl as SearchGridLayout;
                this.m_Height = (int)layout.Height.Value;
                this.m_Width = (int)layout.Width.Value;
                
                // Only a missing title is filled in, so a title set by the caller is kept.
                if(DefaultTitle == null)
                {
                    String title = layout.SearchTitle;
                    Result res = ServerApplication.Strings.LoadStringFromResourceFile(ref title, 
                                    "SearchApplet_" + title, "Welririx.Search");
                    
                    // A missing title string is raised as an exception, which InitView reports as
                    // a custom search error.
                    if(res.HasFailed)
                        throw new ResultException("Unable to obtain local string for search title", res);

                    DefaultTitle = title;
                }
                break;
            }
        }
    }

    /// <summary>
    /// This method loads the custom search page from the controlPath.
    /// </summary>
    /// <param name="ctrlPath">Path of the search defined for this custom search.</param>
    /// <param name="url">Search Path AND Control Path</param>
    /// <returns>Result</returns>
    protected virtual Result InitializeCustomSearch(String ctrlPath, out String url)
      {
          Result res = Result.Success;
          Control ctrl = null;
          url = null;

          if(ctrlPath != null && ctrlPath.Length > 0)
          {
            System.Web.UI.Page page = this.VContext.Page;

            try
            {
              ctrl = page.LoadControl(ctrlPath);
            }
            catch(Exception exc)
            {
                string message = "";
                string[] parameters = new string[]{ctrlPath};
                
                ServerApplication.Strings.LoadLocalString(ref message, null,
                                   "SearchApplet_LoadingCustomControlPath", parameters);
                
                res = new Result(32000, ResultSeverity.Error,
                    message, exc); 
            }
            
          if(res.IsSuccess && ctrl == null)
          {
              string message = "";
              string[] parameters = new string[]{ctrlPath};
                
              ServerApplication.Strings.LoadLocalString(ref message, null,
                                                         "SearchApplet_LoadingCustomControlPath", parameters);
              
              res = new Result(32000, ResultSeverity.Error,
                  message);
          }
          else if(res.IsSuccess)
          {
              // GetFormInfo will set m_DefaultTitle if info exists in the custom search page
              this.GetFormInfo(ctrl);

              //load from the custom control if one has been provided
              if (this.DefaultTitle == null && ctrl.ID != null && ctrl.ID.Length > 0)
              {
                  // Falls back to the control ID with underscores as spaces, e.g. "Work_Orders"
                  // gives "Work Orders".
                  this.m_DefaultTitle = ctrl.ID.Replace("_"," ");
              }
          }

              // when the result is success - build the path
          if (res.IsSuccess)
          {
          // The path and title are added to the URL without encoding.
          url = this.CustomPath + "?Path=" + ctrlPath + "&Title=" + this.DefaultTitle;
          
          // Layout sizes of 100 or less are replaced by a 790 by 540 window.
          if(this.m_Height <= 100 || this.m_Width <= 100)
          {
              this.m_Width = 790;
              this.m_Height = 540;
          }
        }
          }
          else
          {
              string message = "";
                
              ServerApplication.Strings.LoadLocalString(ref message, null,
                                                         "SearchApplet_InvalidPath");
              
              res = new Result(32001, ResultSeverity.Error,
                              message );
          }

          return res;
      }

    /// <summary>
    /// Overload calls method and sets datatable to null.
    /// </summary>
    public virtual Result PerformSearch()
    {
        return PerformSearch(null, false);
    }

    /// <summary>
    /// Determines if the moniker should be modified.
    /// </summary>
    /// <param name="p_sMoniker">Moniker</param>
    /// <returns>true if moniker is modified, otherwise false.</returns>
    /// <remarks>
    /// AM has polymorphic types and so we need to make sure that the query
    /// includes any derived type, and so we replace the moniker with the
    /// asset management family wildcard.
    /// 
    /// Make sure to keep the string lower-cased at all time during comparisons.
    /// 
    /// The wildcard allows you to match any part of the string,
    /// so that all inherited asset types are captured.
    /// </remarks>
    private static bool CheckAssetMoniker(ref string p_sMoniker)
    {
        bool bMonikerExchange = false;
        // Only a moniker that matches the asset moniker (case-insensitive, wildcards allowed) is
        // widened to the family wildcard; any other moniker is left untouched and false is
        // returned.
        if (KeyValueMatch(p_sMoniker, "Welririx.AssetManagement.Asset"))
        {
            bMonikerExchange = true;
            p_sMoniker = "Welririx.AssetManagement.*";
        }
        return bMonikerExchange;
    }

    /// <summary>
    /// Determines if a key and a value are equal. This method allows
    /// the wildcard character "*".
    /// </summary>
    /// <param name="p_sKey">Key to compare with value.</param>
    /// <param name="p_sValue">Value to compare with key.</param>
    /// <returns>true if key and value match, otherwise false.</returns>
    /// <remarks>
    /// Make sure to keep the string lower-cased at all time during comparisons.
    /// </remarks>
    private static bool KeyValueMatch(string p_sKey, string p_sValue)
    {
        bool bMatch = false;
        // Both sides are lower-cased here, so callers may pass mixed case; a null key or value
        // throws before any comparison.
        p_sKey = p_sKey.ToLower();
        p_sValue = p_sValue.ToLower();
        // A bare "*" on either side matches everything and skips the remaining checks.
        if (p_sKey == "*" || p_sValue == "*") { bMatch = true; }
        if (!bMatch && p_sKey.EndsWith("*"))
        {
            // Assumes a trailing "*" preceded by one separator: Length - 2 drops the "*" and the
            // character before it, so "welririx.assetmanagement.*" becomes
            // "welririx.assetmanagement" and matching is then a substring test, not a prefix test.
            p_sKey = p_sKey.Substring(0, p_sKey.Length - 2);
            bMatch = p_sValue.IndexOf(p_sKey) >= 0;
        }
        if (!bMatch && p_sValue.EndsWith("*"))
        {
            p_sValue = p_sValue.Substring(0, p_sValue.Length - 2);
            bMatch = p_sKey.IndexOf(p_sValue) >= 0;
        }
        // Falls back to plain equality after lower-casing, e.g. "Welririx.Fleet.Truck" matches
        // "welririx.fleet.truck".
        if (!bMatch) { bMatch = p_sValue == p_sKey; }
        return bMatch;
    }

    /// <summary>
    /// Populates the search grid from comp list of the map.
    /// </summary>
    /// <param name="p_oComps">Map to iterate.</param>
    /// <returns>Result.</returns>
    /// <remarks>
    /// AM has polymorphic types and so we need to make sure that the query
    /// includes any derived type, and so we add the wildcard.
    /// 
    /// Make sure to keep the string lower-cased at all time during comparisons.
    /// </remarks>
    public Result PopulateSearchGridFromMap(ComponentList p_oComps)
    {

        Result res = Result.Success;
        if (p_oComps != null && p_oComps.Count > 0) 
        {
            //----------------- Select DistinctCollItems from Coll Where PK in (values of keys) ---------//
            DBOperativeCollection ops;
            System.Collections.ArrayList lstPKs = new System.Collections.ArrayList();
            string sMoniker = string.Empty;
            string sGrid = GetGridName();
            if (!string.IsNullOrWhiteSpace(sGrid))
            {
                // The moniker of the first grid column decides which components are collected; the
                // first component in the list is used only when the grid gives none.
                sMoniker = this.GetControlValContaining<GridState>(sGrid).Columns[0].Moniker;
            }
            if (string.IsNullOrWhiteSpace(sMoniker))
            {
                sMoniker = p_oComps.First().MonikerName;
            }
            // because CheckAssetMoniker modifies the caller's string by reference we must init tmpMoniker from the sMoniker value
            // before for-looping through p_oComps, so that sMoniker itself stays unchanged
            string tmpMoniker = sMoniker;
            bool isAssetMatch = CheckAssetMoniker(ref tmpMoniker);
            IComponent comp;
            string sCompMoniker;
            foreach (DictionaryEntry de in p_oComps)
            {
                // Every entry in the list is assumed to hold an IComponent; any other value makes
                // comp null and the next line throws.
                comp = de.Value as IComponent;
                sCompMoniker = comp.MonikerName;
                // make sure to keep the string lower-cased at all time during comparisons, since KeyValueMatch performs a conversion to lower case
                if (KeyValueMatch(tmpMoniker, sCompMoniker))
                {

                    lstPKs.Add(comp.PrimaryKey);
                }
            }


            // When no component matches, no query runs and the grid keeps its current contents;
            // the method still returns success.
            if (lstPKs.Count > 0)
            {

                string family, name, primaryKey;
                SchemaTable schemaTable;

                family = Core.Business.Moniker.GetFamilyName(sMoniker);
                name = Core.Business.Moniker.GetCompName(sMoniker);
                schemaTable = ServerApplication.NewComponent(sMoniker, CurrentUser).GetTheSchemaTable();
                // Only the first primary key column is used, so a component with a composite key
                // is filtered on its first key column alone.
                primaryKey = schemaTable.Columns.GetByName(schemaTable.PrimaryKeyColl[0].ToString()).CommonID;

                ops = new DBOperativeCollection();
                // For an asset match, ".Asset" is inserted between the component name and the key
                // unless the moniker already ends in "Inspection" or ".Asset", e.g. name "Pipe",
                // key "PipeID" gives "Pipe.Asset.PipeID".
                var assetSuffix = (isAssetMatch) 
                  ? (sMoniker.EndsWith("Inspection") || sMoniker.EndsWith(".Asset") ? string.Empty : ".Asset")
                  : string.Empty;
                // Format places the argument {2} before {1}, so the result reads name, suffix,
                // then key.
                ops.Add(new IDOperativeByCommonID(family,
                    string.Format("{0}{2}.{1}", name, primaryKey, assetSuffix),
                                                  ComparisonOperator.In,
                                                  lstPKs));
                // Substitute mode replaces every where operative built from the form, so the grid
                // shows exactly the collected keys.
                res = this.PerformSearchUsingWhereOps(ops);

            }

        }
        return res;

    }
    /// <summary>
    /// Performs a search using the queryBuilder, with the new Where ops in place of those of the controls
    /// </summary>
    protected Result PerformSearchUsingWhereOps(DBOperativeCollection wheres)
    {
        return this.PerformSearch(wheres, true);
    }
    /// <summary>
    /// Performs a search adding the original values and the new Where ops from the params
    /// </summary>
    protected Result PerformSearchAddingWhereOps(DBOperativeCollection wheres)
    {
        return this.PerformSearch(wheres, false);
    }
    
    /// <summary>
    /// Get search wheres using a sql builder and an array of components.
    /// </summary>
    /// <param name="builder">Used to build sql.</param>
    /// <param name="compCollection">Used to store family and bind from a hashtable.</param>
    /// <returns>Result.</returns>
    protected Result GetSearchWheres(out SqlBuilder builder, out ArrayList compCollection)
    {
        Result res = Result.Success;
        compCollection = new ArrayList();
        builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);

        res = this.AddWhereCriteria(builder, ref compCollection);

      // The extra error is added to the original failure, so both reach the caller.
      if(!res.IsSuccess)
      {
           
        string message = "";
        
        ServerApplication.Strings.LoadLocalString(ref message, null,
          "SearchApplet_Operatives");
        
        res += new Result(32003, ResultSeverity.Error, 
                          message);
    }

        return res;
}

    /// <summary>
    /// Add primary relation using System.Type and interface of relation.
    /// </summary>
    /// <param name="builder">SqlBuilder.</param>
    private Result AddPrimaryRelation(ref SqlBuilder builder)
    {
        Result res = Result.Success;
        AgencyPageExtensionColl extensions;
        string childPCK;
        string parentProperty;

        // Extension joins are needed only when a column or filter came from outside the Welririx
        // namespace.
        if (_hasAgencyTables)
        {
            ServerApplication.GetPageExtensionCollection(this._family, this._applet,
                this._page, out extensions);

            if (res.IsSuccess && extensions != null)
            {
                foreach (AgencyPageExtension extension in extensions)
                {
                    // Drops the first moniker segment, e.g. "Agency.Ext.Child" gives "Ext.Child".
                    childPCK = extension.ChildMoniker.Substring(extension.ChildMoniker.IndexOf('.') + 1);
                    parentProperty = extension.ParentMoniker.Substring(extension.ParentMoniker.IndexOf('.') + 1);

                    System.Type CompChildType = null;
                    ServerApplication.GetType(extension.ChildMoniker, ref CompChildType).Assert(
                        "Unable to load System.Type for Moniker " + extension.ChildMoniker);

                    CardinalityRelation type = CardinalityRelation.OneToOne;
                    // A collection child joins one-to-many on its item component rather than on
                    // the collection itself.
                    if (CompChildType.GetInterface(typeof(IComponentCollection).FullName) != null)
                    {//if the child is a collection
                        IComponentCollection childList = (IComponentCollection)ServerApplication.NewComponent(
                                          extension.ChildMoniker, CurrentUser);
                        type = CardinalityRelation.OneToMany;
                        childPCK = childList.ChildListCompMoniker.Substring(childList.ChildListCompMoniker.IndexOf('.') + 1);
                    }

                    builder.AddPrimaryRelation(childPCK, parentProperty,
                                          extension.ChildProperty, extension.ParentProperty, type);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Performe search method to be called internally from SearchApplet.cs
    /// </summary>
    /// <param name="wheres">DBOperativeCollection</param>
    /// <param name="builder">SqlBuilder</param>
    /// <param name="compCollection">ArrayList</param>
    /// <param name="substitute">Boolean flag to set wheres of the SqlBuilder</param>
    /// <returns>Result</returns>
    protected Result PerformSearch( DBOperativeCollection wheres, SqlBuilder builder, ArrayList compCollection, bool substitute )
    {
        Result res = Result.Success;

        try
        {
          this.m_Wheres = wheres;
          ArrayList componentCollection = new ArrayList();
          // Reads m_Wheres[0] without a count check; a null or empty collection makes this throw,
          // and the catch below reports it as a critical search error.
          if (this.m_Wheres[0] != null && this.m_Wheres[0].Value != null && ((this.m_Wheres[0].Value).ToString().Length > 0) || this.m_Wheres[0] is IDOpSpecial)
          {
            if ( substitute )
            {
              builder.SetAllWhereOperatives( m_Wheres );
            }
            else
            {
              // Operative types are tested from most to least specific, because the more specific
              // types may also be IDOperative and would otherwise reach the general branch.
              foreach (Object obj in this.m_Wheres)
              {
                if ( obj is IDOperativeByCommonID )
                {
                  builder.AddWhereIDOperativeByCommonID( obj as IDOperativeByCommonID );
                }
               else if (obj is IDOpNestCollection)
               {
                  builder.AddWhereNestOperative(obj as IDOpNestCollection );
               }
                else if (obj is IDOpSpecial || obj is IDOperative)
                {
                  builder.AddWhereIDOperative( obj as IDOperative );
                }
              }
            }

            if(res.IsSuccess)
              res = this.CheckWhereOperatives(builder, componentCollection);
          }

          // Code definition filters are added whether or not the where operatives above were
          // applied.
          this.CheckCodeDefinition(builder);

         if(res.IsSuccess)
         {
          //select statement build
          res += this.AddSelectOps(builder, componentCollection);
          res += this.AddPrimaryRelation(ref builder);
          if(res.IsSuccess)
          {
              DataSetPager dsPager = null;

              // enhance the query with distinct if requested so and the flag to force distinct not enabled
              this.SetDistinctSelectParameters(builder);

              // adding order by statements if gridstate supports it
              this.AddOrderByOps(m_gridstate, ref builder);

              if(res.IsSuccess)
                  res += builder.ExecuteSql(null, this._maxRecords, ref dsPager);

              if(res.IsSuccess)
              {
                  // Both the table and its default view raise AfterPage, so the grid is refilled
                  // however the pager is paged.
                  dsPager.Tables[0].AfterPage += new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);
                  dsPager.Tables[0].DefaultView.AfterPage += new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);
                  // With m_PopulateGrid off, the table is kept in m_Table for callers instead of
                  // being shown in the grid.
                  if (this.m_PopulateGrid)
                  {
                      if (m_gridstate != null)
                      {
                          res += this.LoadGridDataWithoutPaging(dsPager.Tables[0], m_gridstate);
                          // Maintain unchanged behavior by clearing out any selections, if m_PopulateGrid is on
                          res += this.m_gridstate.ClearSelections();
                      }
                  }
                  else
                  {
                      this.m_Table = dsPager.Tables[0];
                  }
              }
           }
         }
        }
        catch(Exception exc)
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
              "SearchApplet_SearchOperations");
            
            res += new Result(32003, ResultSeverity.Critical,
                              message, exc);
        }
      
        return res;
    }

    private void SetDistinctSelectParameters(SqlBuilder builder)
    {
        // if we are using auto save filters and the user 
        // explicitly stated they don't want 
        // distinct select, then we don't change distinct parameters
        if (VContext.Session != null &&
            VContext.Session[SessionGridNoDistinct] != null &&
            (bool)VContext.Session[SessionGridNoDistinct])
        {
            return;
        }

        if (builder.SelectOperatives.Count > 0)
        {
            // the user can still enable UseDistinctSelect in the derived search class
            // and that is used.
            if (this.UseDistinctSelect)
                builder.SelectOperatives.IsDistinctSelection = this.UseDistinctSelect;

            // wi 18030
            if (this.ApplyDistinctIfNeeded)
                builder.SelectOperatives.ApplyDistinctIfNeeded = this.ApplyDistinctIfNeeded;
        }
    }

    /// <summary>
    /// Overloaded main method to be called internally from SearchApplet.cs
    /// </summary>
    /// <param name="wheres">DBOperativeCollection</param>
    /// <param name="substitute">Boolean flag to set wheres of the SqlBuilder</param>
    /// <returns>Result</returns>
    protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
    {
        // Always starts with a new builder from the current user's default provider, so no
        // operatives remain from an earlier search.
        SqlBuilder builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);
        return this.PerformSearch(wheres, substitute, builder);
    }

    /// <summary>
    /// Copied code from above searchapplet.performsearch for table builder object, so that
    /// code can be reused.
    /// </summary>
    /// <param name="wheres">DBOperativeCollection</param>
    /// <param name="builder">SqlBuilder</param>
    /// <param name="substitute">Boolean flag to set wheres of the SqlBuilder</param>
    /// <returns>Result</returns>
    protected Result PerformSearch(DBOperativeCollection wheres, bool substitute, SqlBuilder builder)
    {
        Result res = Result.Success;

        try
        {
            this.m_Wheres = wheres;
            ArrayList componentCollection = new ArrayList();
            if (builder == null) builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);
            // InitializeQuery resets a builder the caller passed in; operatives added to it
            // beforehand do not survive into this search.
            builder.InitializeQuery();

            // Full qualification is required because the tables here are joined from several
            // components, where the same column name can appear more than once.
            builder.DataSource.EnforceFullQualificationOnIDOperative = true;

            // When no where operatives are passed, the form's control values supply the criteria;
            // in substitute mode the search runs unfiltered.
            if (this.m_Wheres == null || this.m_Wheres.Count == 0)
            {
                if (!substitute)
                {
                    res = this.AddWhereCriteria(builder, ref componentCollection);
                }

                if (!res.IsSuccess)
                {
                    string message = "";

                    ServerApplication.Strings.LoadLocalString(ref message, null,
                      "SearchApplet_ErrorOperatives");

                    res += new Result(32003, ResultSeverity.Error,
                      message);
                }
            }
            else if ((this.m_Wheres[0] != null 
                && this.m_Wheres[0].Value != null 
                && ((this.m_Wheres[0].Value).ToString().Length > 0)) 
                || this.m_Wheres[0] is IDOpSpecial)
            {
                if (substitute)
                {
                    builder.SetAllWhereOperatives(m_Wheres);
                }
                else
                {
                    //there already exists an editbox with the types already specified--hence whatever exists
                    //should not be edited with blindly hard-coded operators
                    //so operators are retained if provided
                    // if there is no operator, we assume equals

                    res = this.AddWhereCriteria(builder, ref componentCollection);

                    if (res.IsSuccess)
                    {
                        foreach (Object obj in this.m_Wheres)
                        {

                            if (obj is IDOperativeByCommonID)
                            {
                                builder.AddWhereIDOperativeByCommonID(obj as IDOperativeByCommonID);
                            }
                            else if (obj is IDOpNestCollection)
                            {
                                builder.AddWhereNestOperative(obj as IDOpNestCollection);
                            }
                            else if (obj is IDOpSpecial || obj is IDOperative)
                            {
                                builder.AddWhereIDOperative(obj as IDOperative);
                            }
                        }
                    }
                }

                if (res.IsSuccess)
                    res = this.CheckWhereOperatives(builder, componentCollection);
            }

            // Code definition filters are added even when earlier steps failed; only the select
            // and execute steps below check res.
            this.CheckCodeDefinition(builder);

            if (res.IsSuccess)
            {

                res += this.AddSelectOps(builder, componentCollection);

                // m_builder_execute_sql is off only while GetDerivedSelectsAndWheres uses this
                // method to collect operatives without running them.
                if (res.IsSuccess && this.m_builder_execute_sql)
                {
            
                    // enhance the query with distinct if requested so and the flag to force distinct not enabled
                    this.SetDistinctSelectParameters(builder);

                    res += this.AddPrimaryRelation(ref builder);
                    // adding order by statements if gridstate supports it
                    this.AddOrderByOps(m_gridstate, ref builder);

                    DataSetPager dsPager;
                    string outSql;
                    res += builder.ExecuteSql(null, this._maxRecords, out dsPager, out outSql);

                  if (res.IsSuccess)
                  {
                    dsPager.Tables[0].AfterPage +=new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);

                    dsPager.Tables[0].DefaultView.AfterPage += new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);

                    // The generated SQL is kept so callers can read it through SQLStatement after
                    // the search.
                    this.SQLStatement = outSql;
                    
                    // populate the grid if we are not on initial load state
                    // populate the grid with records, if enabled
                    if (this.Page != null)
                    {
                      if (m_PopulateGrid)
                      {
                        if (m_gridstate != null )
                        {
                          res += this.LoadGridDataWithoutPaging(dsPager.Tables[0], m_gridstate);

                          // Maintain unchanged behavior by clearing out any selections, if m_PopulateGrid is on
                          res += this.m_gridstate.ClearSelections();
                        }
                      }
                      else
                      {
                        this.m_Table = dsPager.Tables[0];
                      }

                    }
                  }
              }
          }
        }
        catch (Exception exc)
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
              "SearchApplet_SearchOperations");
            
            res += new Result(32003, ResultSeverity.Critical,
                              message, exc);
        }

        return res;
    }

    /// <summary>
    /// Copied code from above searchapplet.performsearch for table builder object, so that
    /// code can be reused.
    /// </summary>
     protected Result PerformSearch(ArrayList UnionWheres, SqlBuilder builder, UnionType unionType = UnionType.Union)
    {
        UnionList unionWheres = null;

        // A null list passes null on, which the next overload treats as a plain search with no
        // extra where operatives.
        if (UnionWheres != null) 
        {
            unionWheres = new UnionList();

            foreach (DBOperativeCollection item in UnionWheres) 
            {
                unionWheres.Add(new UnionListItem(item, unionType));
            }
        }

        return PerformSearch(unionWheres, builder);       
    }

    /// <summary>
    /// Copied code from above searchapplet.performsearch for table builder object, so that
    /// code can be reused.
    /// </summary>
    protected Result PerformSearch(UnionList UnionWheres, SqlBuilder builder)
    {
        Result res = Result.Success;

        try
        {
            // Resets m_Wheres so no operatives from an earlier search leak into the union checks.
            this.m_Wheres = new DBOperativeCollection();
            ArrayList componentCollection = new ArrayList();
            if (builder == null) builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);
            builder.InitializeQuery();

            builder.DataSource.EnforceFullQualificationOnIDOperative = true;

            // Zero or one union entry needs no UNION, so the single-collection search is used
            // instead.
            if (UnionWheres == null || UnionWheres.Count <= 0)
            {
                return PerformSearch(null, false, builder); 
            }
            else if (UnionWheres.Count == 1)
            {
               return PerformSearch(UnionWheres[0].Item, false, builder); 
            }

            foreach (UnionListItem item in UnionWheres)
            {
                builder.AddUnionWhereOperative(item.Item, item.Type);
            }
            
            // Form criteria are added as union operatives after every union part is registered, so
            // they apply to each part.
            res = this.AddUnionWhereCriteria(builder, ref componentCollection);
            
            if (res.IsSuccess)
            {
                foreach (DBOperativeCollection op in builder.UnionWhereOperatives)
                {
                    if (res.IsSuccess)
                    {
                        // CheckWhereOperatives reads m_Wheres, so each union part is placed there
                        // before it is checked.
                        this.m_Wheres = op;

                        res = this.CheckUnionWhereOperatives(builder, componentCollection);
                    }
                }
            }

            if (res.IsSuccess)
            {

                res += this.AddSelectOps(builder, componentCollection);
                
                if (res.IsSuccess && this.m_builder_execute_sql)
                {

                    // enhance the query with distinct if requested so and the flag to force distinct not enabled
                    this.SetDistinctSelectParameters(builder);

                    res += this.AddPrimaryRelation(ref builder);
                    // adding order by statements if gridstate supports it
                    this.AddOrderByOps(m_gridstate, ref builder);
                    DataSetPager dsPager;
                    string outSql;
                    res += builder.ExecuteUnionSql(null, this._maxRecords, out dsPager, out outSql);
                    
                    if (res.IsSuccess)
                    {
                        dsPager.Tables[0].AfterPage +=new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);

                        dsPager.Tables[0].DefaultView.AfterPage += new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);

                        this.SQLStatement = outSql;
                    
                        // populate the grid if we are not on initial load state
                        // populate the grid with records, if enabled
                        if (this.Page != null)
                        {
                            if (m_PopulateGrid)
                            {
                                if (m_gridstate != null )
                                {
                                    res += this.LoadGridDataWithoutPaging(dsPager.Tables[0], m_gridstate);

                                    // Maintain unchanged behavior by clearing out any selections, if m_PopulateGrid is on
                                    res += this.m_gridstate.ClearSelections();
                                }
                            }
                            else
                            {
                                this.m_Table = dsPager.Tables[0];
                            }

                        }
                    }
          }
        }
        }
        catch (Exception exc)
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
              "SearchApplet_SearchOperations");
            
            res += new Result(32003, ResultSeverity.Critical,
                              message, exc);
        }

        return res;
    }

    /// <summary>
    /// This method is a basic backup in case no query was executed
    /// on this search, guaranteeing that the search only queries
    /// if the user explicitly requested it.
    /// </summary>
    /// <param name="pager"></param>
    /// <returns></returns>
    public static Result AssertRecordCount(IPager pager)
    {
        Result res = Result.Success;

        // these numbers are configuration
        int AssertNumber = ServerApplication.SysConfig.MaximumUnPagedLookups;
        int MaxAssertNumber = ServerApplication.SysConfig.MaximumLookups;

        // check if we had to limit the DisplayRecordCount - we will use the
        // max count count to check that
        if (pager.MaxRecords != MaxAssertNumber)
        {
            // now check to see if we have a higher number of list count
            // than the configured number
            if (pager.List.Count > (AssertNumber-1))
            {
                string message = "";

                // we are going to look up a global string with replaceable string parameters
                res = ServerApplication.Strings.LoadLocalString(ref message, null, "SearchApplet_TooManyRecords",
                    (AssertNumber - 1).ToString(), pager.List.Count.ToString());

                if (res.IsSuccess)
                { 
                    // wi12011 - we need to return a Fatal message so that the search checkpoint can stop
                    // executing the query and cancel events, if needed - the only time this won't be
                    // a fatal message is when the code is in the object model and the grid is disabled and the
                    // coded version of search is being used - this is so that when the user uses the -
                    // "there are more than 1,000 records. do you want to continue?" message box - because
                    // the search may not be truly canceled.
                    res = new Result(32024, ResultSeverity.Fatal, message);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Gets the grid name.
    /// </summary>
    /// <returns></returns>
    protected virtual string GetGridName()
    {
        string retVal = null;

        // During initial load the grid name comes from the edit box on the page; on postback it
        // comes from the posted control values.
        if (m_InitialLoad)
        {
            Control editBox = this.FindControlChild(this.VContext.Page,
                SearchApplet.EditBoxGridName);

            if (editBox != null)
            {
                // the grid's name is saved in the editbox
                retVal = ((EditBox)editBox).Text;
            }

        }
        else
        {
            IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
            while (ide.MoveNext())
            {
                // Matches by suffix because posted keys carry a naming prefix in front of the edit
                // box name.
                if (ide.Key.ToString().EndsWith(SearchApplet.EditBoxGridName))
                {
                    // the grid's name is saved in the key
                    retVal = ide.Value.ToString();
                    break;
                }
            }
        }

        return retVal;
    }

    protected Result GetDerivedSelectsAndWheres(ref DBOperativeCollection selects, ref DBOperativeCollection wheres, bool substitute)
    {
        Result res = Result.Success;
        // These three flags are not restored afterwards, so later searches on this instance
        // neither fill the grid nor run SQL.
        this.m_PopulateGrid = false;
        this.m_IgnoreBindLessColumns = true;
        this.m_builder_execute_sql = false;
        
        SqlBuilder builder = new SqlBuilder(this.Context.CurrentUser.UsersDefaultProvider);
        res = this.PerformSearch(wheres, substitute, builder);

        if (res.IsSuccess)
        {
            // Returns the builder's operatives only on success; on failure the caller's
            // collections are left as passed in.
            selects = builder.SelectOperatives;
            wheres = builder.WhereOperatives;
        }
        return res;
    }

    /// <summary>
    /// Adds the where criteria.
    /// </summary>
    /// <param name="builder">The builder.</param>
    /// <param name="componentCollection">The component collection.</param>
    /// <returns></returns>
    protected virtual Result AddUnionWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
    {
        Result res = Result.Success;

        IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
        while (ide.MoveNext())
        {
            res = this.AddWhereControl( true, builder, ref componentCollection,
                                        ide.Key, ide.Value );
            // Stops at the first control that fails, so later controls are not added to the query.
            if(!res.IsSuccess)
                break;
        }

        // The expiry filter is added after the loop, so it is appended even when a control failed.
        if(!m_IncludeExpired)
        {
            res += this.AddExpireOperative(builder.WhereOperatives, m_ExpireFamily, m_ExpireColumn);
        }

        return res;
    }
    /// <summary>
    /// Adds the where criteria.
    /// </summary>
    /// <param name="builder">The builder.</param>
    /// <param name="componentCollection">The component collection.</param>
    /// <returns></returns>
    protected virtual Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
    {
        return AddWhereCriteria(builder, ref componentCollection, null);
    }


    /// <summary>
    /// Adds the where criteria.
    /// </summary>
    /// <param name="builder">The builder.</param>
    /// <param name="componentCollection">The component collection.</param>
    /// <param name="AddControlToWhere">The add control to where.</param>
    /// <returns></returns>
    protected virtual Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection, 
      Func<string, bool> AddControlToWhere)
    {
        Result res = Result.Success;

        IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
        while (ide.MoveNext())
        {
          // The filter gets the raw control key; with no filter every control value is considered.
          if (AddControlToWhere == null || AddControlToWhere(ide.Key.ToString()))
          {
            res = this.AddWhereControl(false, builder, ref componentCollection,
                                        ide.Key, ide.Value);
          }
            // The result of the previous control is tested again when the filter skips one, so a
            // failure still ends the loop.
            if(!res.IsSuccess)
                break;
        }

        if(!m_IncludeExpired)
        {
            res += this.AddExpireOperative(builder.WhereOperatives, m_ExpireFamily, m_ExpireColumn);
        }

        return res;
    }

    private Result CheckUnionWhereOperatives(SqlBuilder Builder, ArrayList ComponentCollection)
    {
        return this.CheckWhereOperatives(true, Builder, ComponentCollection);
    }  

    private Result CheckWhereOperatives(SqlBuilder Builder, ArrayList ComponentCollection)
    {
        return this.CheckWhereOperatives(false, Builder, ComponentCollection);
    }  

    /// <summary>
    /// Adds the tables to the sqlbuilder query, if they are not already added.
    /// </summary>
    /// <param name="Builder">SqlBuilder.</param>
    /// <param name="ComponentCollection">Tables already added.</param>
    private Result CheckIndividualWhereOperative(bool IsUnionSearch, IDOperativeByCommonID op, 
                                                 SqlBuilder Builder, ArrayList ComponentCollection)
    {
        Result res = Result.Success;

        string fam =
             op.ProductFamilyAndTableArray[0].sProductFamily;

        string qName = op.QualifiedCommonID;

        // remove the last bind from the qualified bind for use as the ComponentTag
        string ComponentTag = fam + "." + qName.Substring(0, qName.LastIndexOf("."));

        if (ComponentCollection.IndexOf(ComponentTag) < 0)
        {
            ComponentCollection.Add(ComponentTag);
            res = Builder.AddTableToQuery(fam, qName.Substring(0, qName.LastIndexOf(".")));
        }
        return res;
    }

    /// <summary>
	/// Adds the where control.
	/// </summary>
	/// <param name="builder">The builder.</param>
	/// <param name="componentCollection">The component collection.</param>
	/// <param name="key">The key.</param>
	/// <param name="val">The val.</param>
    private Result AddWhereControl(bool bUnionSearch, SqlBuilder builder, ref ArrayList componentCollection,
                             object key, object val)
 		{
        Result res = Result.Success;
        
        // Grid states are posted as control values too and never become filters.
        if (!(val is GridState))
        {
            // The control type is taken from its ID prefix; the same key only ever matches one
            // branch.
            if (key.ToString().IndexOf("SearchEdit_") != -1)
            {
                if (!IsStringEmpty(val.ToString()))
                {
                    res = this.AddEditBoxOperative(bUnionSearch, builder, ref componentCollection, key, val);
                }
            }
            else if (key.ToString().IndexOf("SearchCombo_") != -1)
            {
              // Combos treat "0" and a single space as "nothing selected" and add no filter.
              if ((val != null && val.ToString().Length > 0 && !(val.ToString() == "0") && !(val.ToString() == " ")))
                {
                    res = this.AddEditBoxOperative(bUnionSearch, builder, ref componentCollection, key, val);
                }
            }
            else if (key.ToString().IndexOf("SearchCheck_") != -1)
            {
                if (!IsStringEmpty(val.ToString()))
                {
                    res = this.AddCheckBoxOperative(bUnionSearch, builder, ref componentCollection, key, val);
                }
            }
            else if (val is SearchRange && val != null)
            {
                res = this.AddSearchRangeOperative(bUnionSearch, builder, ref componentCollection, key, val);
            }
        }
       
        return res;
    }

    /// <summary>
    /// This method allow developers to change the value from the text box if needed
    /// </summary>
    /// <param name="val">val</param>
    /// <param name="moniker">Component</param>
    /// <param name="qualifiedName">Database Column</param>
    /// <returns>false when no further serach needs to be done.</returns>
    protected virtual bool ChangeValue(ref String val, String moniker, String qualifiedName)
    {
        bool doOperation = true;
        if (moniker == "Welririx.Property.Address")
        {
            if (qualifiedName == "Address.Type")
            {
                // The value "None" becomes a single space and search is turned off, so no filter
                // is added for this field.
                if (val == "None")
                {
                    // Used to implicitly search for only blank "Address.Type"s
                    // by specifying a space for the search.
                    val = " ";
                    doOperation = false;
                }
                else
                {
                    // Address types are compared by their first character only, e.g. "Home"
                    // becomes "H".
                    if (val.Length > 1)
                    {
                        val = val.Substring(0, 1);
                    }
                }
            }
        }
        return doOperation;
    }

    private Result AddEditBoxOperative( bool bUnionSearch, SqlBuilder builder, ref ArrayList componentCollection,
                                        object key, object oVal)
    {
        Result res = Result.Success;

        String moniker, qualifiedName;
        ComparisonOperator op = ComparisonOperator.Equals;

        res = this.GetCommonValue(key.ToString(), out qualifiedName, out moniker);
        if ( res.IsSuccess && moniker != null && qualifiedName != null )
        {
            if (oVal is string)
            {
              string val = oVal.ToString();
              // in the case of "Address.Type" we need to add special modification
              bool search = this.ChangeValue(ref val, moniker, qualifiedName);

              // Change wildcard to sql syntax
              if (val.IndexOf("%") != -1 || val.IndexOf("?") != -1)
              {
                //Most of the cases the user enters a MIX of wildcards, we dont need removal of these
                //occurences, we only need to replace ? w _ since _ is also used
                //in sql as a wildcard. That way user can use [_] to search for _ 
                val = val.Replace("?", "_");
                op = ComparisonOperator.Like;                                
              }

              if (search)
              {
                  res = this.AddGeneralWhereOperative(bUnionSearch, builder, ref componentCollection, moniker, qualifiedName, op, val);
              }

            }
            else
            {
                // NumEntryBoxType and TextBox will have text with numeric values.
                if (oVal.ToString() != "0" && oVal.ToString() != NullDefault.DateTimeDefault.ToString())
                {
                    res = this.AddGeneralWhereOperative(bUnionSearch, builder, ref componentCollection, moniker, qualifiedName, op, oVal);
                }
            }
        }
        return res;
    }

    private Result AddGeneralWhereOperative(bool bUnionSearch, SqlBuilder builder, ref ArrayList componentCollection,
        string moniker, string qualifiedName, ComparisonOperator operation, object val)
    {
        Result res = Result.Success;

        string family = Moniker.GetFamilyName(moniker);
        // The table is joined only when a family can be read from the moniker; the operative is
        // still added with a null family.
        if (family != null)
        {
            string ComponentTag = family + "." + qualifiedName.Substring(0, qualifiedName.LastIndexOf("."));

            if (componentCollection.IndexOf(ComponentTag) < 0)
            {
                componentCollection.Add(ComponentTag);
                res = builder.AddTableToQuery(family,
                    qualifiedName.Substring(0, qualifiedName.LastIndexOf(".")));
            }
        }

        // Any moniker outside the Welririx namespace turns on agency extension joins in
        // AddPrimaryRelation; the flag is never reset here.
        if (!moniker.StartsWith("Welririx."))
        {
            _hasAgencyTables = true;
        }

        if (res.IsSuccess)
        {
            if ( bUnionSearch )
            {
                builder.AddUnionWhereOperative(family, qualifiedName, operation, val);
            }
            else
            {
                builder.AddWhereOperative(family, qualifiedName, operation, val);
            }
        }        

        return res;
    }
    
    private Result AddCheckBoxOperative( bool bUnionSearch, SqlBuilder builder, ref ArrayList componentCollection,
                                         object key, object oVal)
    {
        Result res = Result.Success;

        if (oVal is Boolean)
        {
            if ((bool)oVal)
            {
                res = this.AddEditBoxOperative(bUnionSearch, builder, ref componentCollection, key, "Y");
            }
        }
        return res;
    }

    private Result AddSearchRangeOperative( bool bUnionSearch, SqlBuilder builder, ref ArrayList componentCollection,
                                            object key, object oVal)
    {
        Result res = Result.Success;
        
        try
        {
            if (oVal is SearchRange)
            {
                SearchRange sr = oVal as SearchRange;
                // A range needs exactly two boxes, from and to; any other count is ignored without
                // error.
                if (sr.Items.Count == 2)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        EditBox eb = sr.Items[i];

                        if (eb.Moniker != null && eb.Moniker.Length > 0)
                        {
                            string monikername = eb.Moniker;
                            string bind = eb.Bind;

                            if (bind != null && bind.Length > 0 && eb.Text.Length > 0)
                            {
                                string testNumber = eb.Text;

                                // "0" means an empty numeric box, so no bound is added.
                                if (testNumber != "0")
                                {
                                    string comparison = null;
                                    ComparisonOperator compareOper;

                                    if (i == 0)
                                        comparison = sr.FromControlOperation.Trim();
                                    else
                                        comparison = sr.ToControlOperation.Trim();

                                    if (comparison == ">")
                                    { compareOper = ComparisonOperator.LaterThan; }
                                    else if (comparison == ">=")
                                    { compareOper = ComparisonOperator.LaterThanOrEqual; }
                                    else if (comparison == "<")
                                    { compareOper = ComparisonOperator.EarlierThan; }
                                    else if (comparison == "<=")
                                    { compareOper = ComparisonOperator.EarlierThanOrEqual; }
                                    else if (comparison == "=")
                                    { compareOper = ComparisonOperator.Equals; }
                                    else if (comparison.ToUpper() == "LIKE")
                                    { compareOper = ComparisonOperator.Like; }
                                    else
                                    {
                                        // An unknown operator ends the loop, so the "to" bound is
                                        // skipped as well when the "from" operator is unknown.
                                        break;
                                    }

                                    if (eb.FormatType == EditBox.TextFormats.DisplayDate ||
                                        eb.FormatType == EditBox.TextFormats.Date)
                                    {
                                        DateTime dt;
                                        // An unparsable date gives Terminate severity and that
                                        // bound is not added; the next check then ends the loop.
                                        if (!DateTime.TryParse(testNumber, out dt))
                                        {
                                            string message = "";
                                            
                                            ServerApplication.Strings.LoadLocalString(ref message, null,
                                              "SearchApplet_InvalidSearchRange");
                                            
                                            res += new Result(32007,
                                                              ResultSeverity.Terminate, message); // WI#2615 change severity
                                        }
                                        else
                                        {
                                            res += this.AddGeneralWhereOperative(bUnionSearch,builder, ref componentCollection, monikername, bind, compareOper, dt);
                                        }
                                    }
                                    else
                                    {
                                        res += this.AddGeneralWhereOperative(bUnionSearch, builder, ref componentCollection, monikername, bind, compareOper, testNumber);
                                    }

                                    if (!res.IsSuccess)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            string message = "";
            string[] parameters = new string[]{key.ToString()};
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
              "SearchApplet_SearchRangeControl", parameters);
            
            res = new Result(32007, ResultSeverity.Error,
                              message, exc);
        }

        return res;
    }

    /// <summary>
    /// Adds the where ops necessary to properly filter the search based on it's Code Definition type
    /// and setup.
    /// </summary>
    /// <param name="builder">The SqlBuilder object that will build the search</param>
    private void CheckCodeDefinition(SqlBuilder builder)
    {
        bool checkEffectiveOnly = false;

        #region Code Definition where ops
        
        // sometimes we may need to set the form value if no controlvalues exist
        if (this.VContext.Page != null)
        {
            if (FindControlChild(this.VContext.Page, SearchApplet.EditBoxCodeName) != null
                || VContext.ControlValues[SearchApplet.EditBoxCodeName] != null)
            {     //This is the CodeDef search so modify the search criteria with code Def ops
                #region Modifying the search criteria for Code Definition

                // A posted value takes precedence; the checkbox is read only when nothing was
                // posted.
                if (VContext.ControlValues["ckEffectiveOnly"] != null)
                {
                    // try to get the value from the control, so that we will be safe on first page                
                    // but this will only get the value if this grid is loaded
                    checkEffectiveOnly = (bool)VContext.ControlValues["ckEffectiveOnly"];
                }
                else
                {
                    // otherwise, get the value from the checkbox
                    CheckBox checkBox = (CheckBox)this.FindControl("ckEffectiveOnly");
                    if (checkBox != null)
                        checkEffectiveOnly = checkBox.Checked;
                    else
                        // this is the first search on the page, with the grid
                        // we want to set it true by default in this case
                        checkEffectiveOnly = true;
                }


                if (this.m_InitialLoad || (checkEffectiveOnly == true))
                {
                    // Get value of first Edit Box from Control.
                    string controlValue = null;

                    if (!m_InitialLoad)
                    {
	                if (VContext.ControlValues[SearchApplet.EditBoxCodeName] != null)
                        {
                            controlValue = VContext.ControlValues[SearchApplet.EditBoxCodeName].ToString();
                    }
                    else
                    {
                            //Wi 15337 - Work Around to get tables who use the GlobalCodeDefinitionUserControl
                            //but are not a database table/File rather they are a view of any type
                            controlValue = ((EditBox)this.FindControl(EditBoxCodeName)).Text;
                        }
                    }
                    else
                    {
                        controlValue = ((EditBox)this.FindControl(EditBoxCodeName)).Text;
                    }

                    // The GCDUserControl contains the Code Definition table and product family.
                    string[] searchValues = controlValue.Split(';');

                    // The function gets list of all Where Ops that are associated with the Code Definition and
                    // Effective Only.
                    DBOperativeCollection CDefOps = SetCodeDefinitionOperatives(searchValues[0], searchValues[1]);

                    // Additional Where Ops should be added with the controltype Check Box if Effective Only is En-Abled.
                    if (CDefOps != null)
                    {
                        foreach (IDOperative curOps in CDefOps)
                        {
                            builder.AddWhereIDOperative(curOps);
                        }
                    }

                }
                #endregion
            }
            // BEG Wi 4447 Wi 4160 Add expire Criteria from Global Code Definition UserControl
            else if (FindControlChild(this.VContext.Page, "ebAddDateSearch") != null
                || VContext.ControlValues["ebAddDateSearch"] != null)
            {    //GCDUC Type search

                #region Modifying the search criteria for Global Code Definition UC Type

                // Wi 15337 - Storing the value in this variable which will be split to get the search Values 
                String controlValues = "";

                // get the value of ebAddDateSearch by passing EditBox Name as Key to ControlValues
                String addDateValue = "";

                if (m_InitialLoad)
                {
                    // On initial load we are getting the control by name lookup
                    Control editBoxAddDate = (EditBox)this.FindControlChild(this.VContext.Page, "ebAddDateSearch");


                    if (editBoxAddDate != null)
                    {
                        //Wi 15337 - Work Around to get tables who use the GlobalCodeDefinitionUserControl
                        //but are not a database table/File rather they are a view of any type
                        addDateValue = ((EditBox)editBoxAddDate).Text;
                    }


                    // this is what the baseTableInfo box was set to, we can use it as a check for view
                    controlValues = ((EditBox)this.FindControl(EditBoxCodeNameForNonCodeDef)).Text;

                }
                else
                {
                    // The value stored in editBox got lost when we pressed SEARCH  or PRINT
                    // The ControlValues have the reference of the value stored in the Edit Box.

                    addDateValue = VContext.ControlValues["ebAddDateSearch"].ToString();

                    // this is what the baseTableInfo box was set to, we can use it as a check for view
                    controlValues = VContext.ControlValues[SearchApplet.EditBoxCodeNameForNonCodeDef].ToString();
                }

                // 0 is searchvalue 
                // 1 is base prodfamily; table name- getting it here because we need to know the expireDate Column Moniker
                // setting up the checkboxes and determining whether to check for effective only or not.

                if (addDateValue.Length > 1)
                {
                    // check if effective only
                    bool ckEffOnlyVal = true;

                    //Check if user has chosen to view expired codes
                    //if not then apply Effective only where clause

                    //WI 17041 - We are checking the type of control 

                    if (GetControlValue("ckEffectiveOnly") != null && !(bool)GetControlValue("ckEffectiveOnly"))
                    {
                        ckEffOnlyVal = false;

                    }
                    if (FindControl("ckEffectiveOnly") != null && !((CheckBox)FindControl("ckEffectiveOnly")).Checked)
                    {
                        ckEffOnlyVal = false;
                    }



                    if (ckEffOnlyVal)
                    {
                        // controlValues holds "family;table"; both parts are used as the family
                        // and column of the date filter.
                        String[] val = controlValues.Split(';');

                        if (addDateValue[0].Equals('X'))
                        {
                            this.AddExpireOperative(builder.WhereOperatives, val[0], val[1]);
                        }
                        if (addDateValue[0].Equals('E'))
                        {
                            this.AddEffectiveOperative(builder.WhereOperatives, val[0], val[1]);
                        }
                    }
                 }

                #endregion 
            }
            #endregion
        }
    }

    /// <summary>
    /// This function builds the wheres when passed the code definition component name and product family and add "ADD DATE" column in the search
    /// Created from 7.1 dev. 
    /// </summary>
    private static DBOperativeCollection SetCodeDefinitionOperatives(String prodFamily, String tableName)
    {
        var builder = OperativeTemplateService.Create<CoreOperativeTemplateBuilder<IComponent>>(prodFamily, tableName)
                                              .AddEffectiveOnly();
        return builder.BuildOperatives();
    }

    /// <summary>
    /// Adds the ops that refine the search to leave just effective table contents.
    /// </summary>
    /// <param name="where">The Ops list that this method will add to.</param>
    /// <param name="prodFamily">The Product Family for the AddDate column</param>
    /// <param name="tableName">The database table name for the AddDate column</param>
    protected Result AddEffectiveOperative(DBOperativeCollection where, String prodFamily, String tableName)
    {        
        return this.AddEffectiveOperative(where, prodFamily, tableName, null);
    }

    /// <summary>
    /// Adds the ops that refine the search to leave just effective table contents.
    /// </summary>
    /// <param name="where">The Ops list that this method will add to.</param>
    /// <param name="prodFamily">The Product Family for the AddDate column</param>
    /// <param name="tableName">The database table name for the AddDate column</param>
    /// <param name="effDateCommonId">The commonfield name for the AddDate column</param>
    protected Result AddEffectiveOperative(DBOperativeCollection where, String prodFamily, 
      String tableName, String effDateCommonId)
    {
        var opTemplateBuilder =
            OperativeTemplateService.Create<CoreOperativeTemplateBuilder<IComponent>>(prodFamily, tableName)
                                    .AddEffectiveInclusion(effDateCommonId);
        
        where.Add(opTemplateBuilder.BuildOperatives());

        return Result.Success;
    }

    /// <summary>
    /// Adds the ops that refine the search to leave just Expired table contents.
    /// </summary>
    /// <param name="where">The Ops list that this method will add to.</param>
    /// <param name="prodFamily">The Product Family for the AddDate column</param>
    /// <param name="expiredName">The Bind value for the expiredate column</param>
    protected Result AddExpireOperative(DBOperativeCollection where, String prodFamily, String expiredName)
    {
        string sTable;
        string sExpiredName = string.Empty;
        // Accepts "Table" or "Table.Column"; deeper binds throw. With a single part the column
        // stays empty.
        string[] split = expiredName.Split('.');
        if (split.Length > 2)
        {
            throw new NotSupportedException("Invalid ExpireDate column provided. Cannot support multiple drill downs.");
        }
        if (split.Length == 2)
        {
            sTable = split[0];
            sExpiredName = split[1];
        }
        else
        {
            sTable = split[0];
        }

        return this.AddExpireOperative(where, prodFamily, sTable, sExpiredName);
    }

    /// <summary>
    /// Adds the ops that refine the search to leave just Expired table contents.
    /// </summary>
    /// <param name="where">The Ops list that this method will add to.</param>
    /// <param name="prodFamily">The Product Family for the AddDate column</param>
    /// <param name="tableName">The database table name for the AddDate column</param>
    /// <param name="expDateCommonId">The CommonID for the expiredate column</param>
    protected Result AddExpireOperative(DBOperativeCollection where, String prodFamily,
      String tableName, String expDateCommonId)
    {
        var opTemplateBuilder =
            OperativeTemplateService.Create<CoreOperativeTemplateBuilder<IComponent>>(prodFamily, tableName)
                                    .AddExpireExclusion(expDateCommonId);

        where.Add(opTemplateBuilder.BuildOperatives());
  
        return Result.Success;
    }

    /// <summary>
    /// Adds the select op for the family, and bind for the sql builder query.
    /// </summary>
    /// <param name="builder">The SqlBuilder.</param>
    /// <param name="componentCollection">Known families from where operatives.</param>
    /// <param name="family">The family for this column op.</param>
    /// <param name="bind">The bind for this column op.</param>
    protected Result AddSelectColumn(SqlBuilder builder, ref ArrayList componentCollection,
                                           String family, String bind)
    {
        Result res = Result.Success;

        try
        {
            // A bracketed bind names several nested columns, e.g. "[A.B.X][A.C.Y]" selects A.B.X
            // and A.C.Y, each table joined once.
            if (bind.IndexOf("[") != -1)
            {
                //eliminate the leading '[' and the trailing ']'
                while (bind.IndexOf("[") != -1)
                {
                    String temp = bind.Substring(bind.IndexOf("[") + 1);
                    // A '[' without a matching ']' makes Substring throw; the catch reports it as
                    // a grid column error.
                    temp = temp.Substring(0, temp.IndexOf("]"));
                    // move the bind string to the next part of the bind after the ]
                    bind = bind.Substring(bind.IndexOf("]") + 1);

                    String ComponentTag = family + "." + temp.Substring(0, temp.LastIndexOf("."));

                    if (componentCollection.IndexOf(ComponentTag) < 0)
                    {
                        componentCollection.Add(ComponentTag);
                        res = builder.AddTableToQuery(family, temp.Substring(0, temp.LastIndexOf(".")));

                        if(!res.IsSuccess)
                            break;
                    }

                    // Allows searching for infinite nested references, e.g.: 
                    // SELECT ES.EstimateNumber FROM ESTIMATE ES INNER JOIN WORKORDERCOST WOC ON WOC.costestimate_id
                    // = ES.ESTIMATE_ID INNER JOIN WORKORDER WO ON WO.workorder_id = WOC.workorder_id 
                    // INNER JOIN REQUEST RQ ON RQ.request_id = WO.request_id 
                    // INNER JOIN REQUESTTYPE RT ON RT.requesttype_id = RQ.requesttype_id 
                    // INNER JOIN REQUESTGROUP RG ON RG.requestgroup_id = RT.requestgroup_id 
                    // INNER JOIN SERVICECLASS SC ON SC.serviceclass_id = RG.serviceclass_id 
                    // INNER JOIN AGENCYSERVICECLASS ASC1 ON ASC1.agencyserviceclass_id = SC.agencyserviceclass_id 
                    // WHERE RT.requesttype_id = 19 OR SC.serviceclass_id = 10
                    res = builder.AddSelectColumn(family, temp);

                    if(!res.IsSuccess)
                        break;
                }
            }
            else
            {
                String temp = bind;

                // A bind without '.' makes LastIndexOf return -1 and Substring throw, which is
                // reported below.
                String ComponentTag = family + "." + temp.Substring(0, temp.LastIndexOf("."));

                if (componentCollection.IndexOf(ComponentTag) < 0)
                {
                    componentCollection.Add(ComponentTag);
                    res = builder.AddTableToQuery(family, temp.Substring(0, temp.LastIndexOf(".")));
                }

                if (res.IsSuccess)
                    res = builder.AddSelectColumn(family, temp);
            }
        }
        catch (Exception exc)
        {
            string message = "";
            string[] parameters = new string[]{family, bind};
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
              "SearchApplet_GridColumn", parameters);
            
            res = new Result(32006, ResultSeverity.Error,
              message, exc);
        }

        return res;
    }

    /// <summary>
    /// Add the select ops for all tables.
    /// </summary>
    /// <param name="builder">The SqlBuilder.</param>
    /// <param name="componentCollection">The Known families.</param>
    protected virtual Result AddSelectOps(SqlBuilder builder, ArrayList componentCollection)
    {
        Result res = Result.Success;
        Grid grid = null;
        
        String name = SystemSearchGridName;

        Control ctrl = FindControlChild(this.Page, name);

        // Looks for the standard grid first, then the grid named by the edit box; the edit box
        // grid is fetched as a control only during initial load.
        if (ctrl == null) 
        {
            name = GetGridName();
            
            if (name != null) 
            {
              if (this.m_InitialLoad && name != null)
              {
                  ctrl = FindControlChild(this.VContext.Page, name);
              }
            }
            else 
            {
              name = SystemSearchGridName;
            }
        }

        if (ctrl != null)
        {
            if (ctrl is Grid)
            {
                grid = ctrl as Grid;
                // m_gridstate is kept for ordering, paging and loading the results after the query
                // runs.
                m_gridstate = grid.State;
                res = this.AddGridSelectOps(builder, componentCollection, m_gridstate);
            }
            else
            {
                string message = "";
                
                ServerApplication.Strings.LoadLocalString(ref message, null,
                  "SearchApplet_GridColumnInitialLoad");
                
                res = new Result(32004, ResultSeverity.Error,
                                  message);
            }
        }
        else
        {
            // On postback the grid exists only as posted state, so the posted GridState is read
            // instead.
            m_gridstate = this.GetControlValue(name) as GridState;
            if (m_gridstate == null)
            {
                string message = "";
                
                ServerApplication.Strings.LoadLocalString(ref message, null,
                  "SearchApplet_NOGridFound");
                
                res = new Result(32004, ResultSeverity.Error,
                                  message);
            }
            else
            {
                res = this.AddGridSelectOps(builder, componentCollection, m_gridstate);
            }
        }
        return res;
    }

    /// <summary>
    /// Add the grid ops based on the columns of the grid.
    /// </summary>
    /// <param name="Builder">SqlBuilder</param>
    /// <param name="ComponentCollection">Object families and binds collection</param>
    /// <param name="Grid">Grid containing columns and gridstate object.</param>
    private Result AddGridSelectOps(SqlBuilder Builder, ArrayList ComponentCollection, Grid Grid)
    {
        return this.AddGridSelectOps(Builder, ComponentCollection, Grid.State);
    }

    /// <summary>
    /// Add the grid ops based on the columns of the grid.
    /// </summary>
    /// <param name="Builder">SqlBuilder</param>
    /// <param name="ComponentCollection">Object families and binds collection</param>
    /// <param name="GridState">GridState containing columns and gridstate object.</param>
    protected virtual Result AddGridSelectOps(SqlBuilder Builder, ArrayList ComponentCollection, GridState GridState)
    {
        Result res = Result.Success;

        //source moniker may not exist in the column, and we need to pass it down
        //to extract the table of the bind
        string sourceMoniker = GridState.Bind;

        foreach(GridColumn gridColumn in GridState.Columns)
        {
            string Moniker = gridColumn.Moniker;
            string Bind = gridColumn.Bind;

            if(Moniker != null && Bind != null)
            {
                //Checking for null because the default values in the grid's
                //state for the page is set to null
                if (sourceMoniker != null && sourceMoniker.Length > 0)
                {
                    //append what we have in the columns to source to get the child bind
                    Bind = sourceMoniker + "." + Bind;
                }

              String Family = Core.Business.Moniker.GetFamilyName(Moniker);

                // if we can't extract the family information
                // this will be null, and we will want to check for null
                if (Family != null)
                {
                  res = this.AddSelectColumn(Builder, ref ComponentCollection, Family, Bind);
                  if(!res.IsSuccess)
                      break;
                }

                // wi 16655 - set flag if an agency object is used
                if (!Moniker.StartsWith("Welririx."))
                {
                    _hasAgencyTables = true;
                }
            }
            else
            {
                // WI2357: support bindless columns in a grid on a search
                // this is set by the grid to true in most scenarios, some grids (such as memo grids)
                // don't want to have it set to true
                res = this.ValidateUnknownGridColumn(gridColumn, ComponentCollection, Builder);

                // Only NoDataFound stops the loop; any other failure from an override is passed on
                // and the loop goes on.
                if (res == Result.NoDataFound)
                {
                    string message = "";
                    string[] parameters = new string[]{gridColumn.ID};
                    
                    ServerApplication.Strings.LoadLocalString(ref message, null,
                                                               "SearchApplet_GridStateColumn", parameters);
                    
                    res = new Result(32005, ResultSeverity.Error,
                                      message);
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// The base method will simply return failure code.
    /// This method provides opportunity for grids that don't have 
    /// column info to still be processed/validated.
    /// </summary>
    protected virtual Result ValidateUnknownGridColumn(GridColumn Column, ArrayList ComponentCollection, SqlBuilder Builder)
    {
        Result res = Result.Success;
        // we don't build the query on unknown columns
        if(!this.m_IgnoreBindLessColumns)
            res = Result.NoDataFound;
        
        return res;
    }

    /// <summary>
    /// Iterate through the datatable checking if any of its
    /// columns reference enumerated types using the EnumColumn_ prefix.
    /// </summary>
    /// <param name="gridState">The gridstate object from the page</param>
    /// <param name="table">The datatable containing the enumerated types</param>
    protected virtual Result CheckForGridEnumerations(GridState gridState, DataTable table)
    {
        Result res = Result.Success;

        try
        { 
        // Loads original captions just in case searches are reused
        if (table.Rows.Count > 0)
        {
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ExtendedProperties.ContainsKey("OldCaption"))
                {
                    table.Columns[i].Caption = table.Columns[i].ExtendedProperties["OldCaption"].ToString();
                }
            }
            foreach (GridColumn gridColumn in gridState.Columns)
            {
                DataColumn column=null;
                String enumColumnName = "";
                String moniker = gridColumn.Moniker;
                String bind = gridColumn.Bind;

                if (moniker != null && bind != null)
                {
                    // Check content of Table result for enumerated EnumColumn_ columns
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        // The grid column and the result column are paired by a case-insensitive
                        // match of caption and bind.
                        if (table.Columns[i].Caption != null && table.Columns[i].Caption.ToUpper() == bind.ToUpper())
                        {
                            column = table.Columns[i];
                            enumColumnName = "EnumColumn_" + column.ColumnName;
                            break;
                        }
                    }

                    if (column != null)
                    {


                        if (gridColumn.DataType == DataType.Enumeration)
                        {
                            Type enumType = null;
                            bool charEnum = false;
                            res = EnumerationUtil.GetEnumerationTypeInfo(moniker, bind, ref enumType, ref charEnum);

                            if (res.IsSuccess)
                            {

                                DataColumn colEnumDescr = column;

                                // Numeric enums get a separate text column and the code column's
                                // caption is cleared; char enums are overwritten in place.
                                if (!charEnum)
                                {
                                    if (!table.Columns.Contains(enumColumnName))
                                    {
                                        colEnumDescr = new DataColumn(enumColumnName, typeof(string));
                                        colEnumDescr.Caption = column.Caption;
                                        table.Columns.Add(colEnumDescr);
                                    }
                                    else
                                    {
                                        colEnumDescr = table.Columns[enumColumnName];
                                    }

                                    column.ExtendedProperties["OldCaption"] = column.Caption;
                                    column.Caption = "";
                                }

                                // get enumeration util
                                ServerApplication.EnumerationsConfig.GetEnumerationUtil(enumType);

                                // read each row and set the new column value
                                foreach (DataRow curRow in table.Rows)
                                {
                                    object cellValue = curRow[column];
                                    if (cellValue != null && cellValue != DBNull.Value)
                                    {
                                        int enumValue;

                                        if (charEnum)
                                        {
                                            // the enum code can be string or null,
                                            // so convert it to string
                                            enumValue = curRow[column].ToString()[0];
                                        }
                                        else
                                        {
                                            enumValue = ServerApplication.GetInt(cellValue);
                                        }

                                        curRow[colEnumDescr] = Enum.GetName(enumType, enumValue);
                                    }
                                }
                            }
                        }
                            
                        else if (gridColumn.DataType == DataType.Boolean)
                        {
                            // Boolean should be switched from a string to a boolean type
                            foreach (DataRow curRow in table.Rows)
                            {
                                //WI17284,WI17530,16706 - the value can be null or DBNull, so the
                                //string value of the cell is compared
                                object cellValue = curRow[column];
                                if (!(cellValue is bool))
                                {
                                    // Anything other than "Y", including DBNull, becomes false.
                                    curRow[column] = (cellValue != null && cellValue.ToString() == "Y");
                                }
                            }
                        }
                    }
                }
            }
        }

        }
        catch(Exception exc)
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
                                                        "SearchApplet_CheckGridColumn");
            
            res = new Result(32022, ResultSeverity.Error,
                              message, exc);
        }

        return res;
    }

    /// <summary>
    /// Adds the order by statements of the sort columns of the grid state to the builder.
    /// Can be overridden to reorder the QueryBuilder.
    /// </summary>
    protected virtual void AddOrderByOps(GridState gridState, ref SqlBuilder builder)
    {
        String bind = gridState.Bind;

        // sort columns cannot be passed on the session
        List<SortColumn> sortCols = gridState.SortColumns;

        // Columns are added in the order given, which sets the sort priority; every column uses
        // the same direction from gridState.SortAscending.
        if (sortCols != null && sortCols.Count > 0)
        {
            // if sortCols are already in the order of priority, no need to sort

            foreach (SortColumn sortCol in sortCols)
            {
                GridColumn col = gridState.Columns[sortCol.Name];

                if (col != null)
                {
                    String[] bindParts = gridState.GetColumnSortStringArray(col);

                    String family = String.Empty;

                    // A sort column without a moniker stops the search with an error instead of
                    // being skipped.
                    if (this.IsStringEmpty(col.Moniker))
                    {
                        throw new ResultException(
                            new Result(23000, ResultSeverity.Error, 
                              base.LoadLocalString(LCLSTRNG_ERR_MONIKER) ) );
                    }

                    try
                    {
                        family = Moniker.GetFamilyName(col.Moniker);

                    }
                    catch (Exception ex)
                    {
                        throw new ResultException(new Result(23000, ResultSeverity.Error, ex));
                    }

                    // Default state is sort Ascending = false
                    // We want to order by gridState values
                    for (int i = 0; i < bindParts.Length; i++)
                    {
                        //it is possible some control will bind directly to a property, to be able to order
                        //by that column, we need to qualify the column name using the bind[GridState contains full qualified bind names for components(if any)]
                        string bindPart = bindParts[i];

                        if (bind != null && bind.Length > 0)
                        {
                            bindPart = bind + "." + bindPart;
                        }

                        // Parts without a '.' are not added because they cannot be tied to a
                        // table.
                        if (bindPart != null && bindPart.Contains("."))
                        {
                            builder.AddOrderBy(
                            new IDOperativeByCommonID(
                                family,
                                bindPart,
                                (gridState.SortAscending) ? OrderByDirection.Ascending : OrderByDirection.Descending
                                )
                                );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This method is called first from the LoadGridData(Table, Grid) versions.
    /// If the CustomSearch Grid does not have a matching bind, then the LoadGridData method will fail.
    /// It's designed to allow any subclass to have their own filtering method.
    /// 
    /// Subsequently calls the wrapper method on the GridState object.
    /// </summary>
    protected virtual Result LoadGridData(DataTable table, GridState gridState)
    {
        return this.LoadGridData(new DataTablePager(table), gridState);
    }

    protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
    {
        Result res = Result.Success;

        if (table != null && gridState != null)
        {
            res = this.CheckForGridEnumerations(gridState, table.DataTable);

            if (res.IsSuccess)
            {
                // autoclear forces a grid clear of all records without RowAdds
                // let's do the auto clear just before we add the new ones in
                res = gridState.AddData(table, false, true);
            }

            // The callback receives the table after it is in the grid, so any change it makes is
            // not shown until the next load.
            if (res.IsSuccess && this.OnSearchDelegate != null)
            {
              res = this.CallChildApplet(this.OnSearchDelegate, this.OnSearchDelegate.Method,
                  new object[] { table });
            }
        }
        else
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
                                                       "SearchApplet_LoadGridColumns");
            
            res = new Result(32004, ResultSeverity.Error,
                              message);
        }

        if (res.IsSuccess)
        {
            // A null table throws here after the error branch above, because AcceptChanges runs
            // whenever res is success.
            table.AcceptChanges();
        }
            
        return res;
    }



    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataTable, GridState)
    /// </summary>
    protected Result LoadGridData(DataTable table, Grid grid)
    {
        return this.LoadGridData(table, grid.State);
    }
    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataTable, GridState)
    /// </summary>
    protected Result LoadGridData(DataTablePager table, Grid grid)
    {
      return this.LoadGridData(table, grid.State);
    }
    
    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataSet, GridState)
    /// </summary>
    protected Result LoadGridData(DataSet LookupData, Grid grid)
    {
        return this.LoadGridData(LookupData.Tables[0], grid.State);
    }

    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataSet, GridState)
    /// </summary>
    protected Result LoadGridData(DataSetPager LookupData, Grid grid)
    {
      return this.LoadGridData(LookupData.Tables[0], grid.State);
    }

    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataTable, GridState)
    /// </summary>
    protected Result LoadGridData(DataSet LookupData, GridState gridState)
    {
        return this.LoadGridData(LookupData.Tables[0], gridState);
    }

    /// <summary>
    /// Wrapper method, that calls LoadGridData(DataTable, GridState)
    /// </summary>
    protected Result LoadGridData(DataSetPager LookupData, GridState gridState)
    {
      return this.LoadGridData(LookupData.Tables[0], gridState);
    }

    /// <summary>
    /// This method disables auto paging throughout the lifetime of the call using try finally blocks.
    /// </summary>
    private Result LoadGridDataWithoutPaging(DataTablePager pager, GridState gridState)
    {
        // Turning auto paging off stops AfterPage from loading the grid a second time while it is
        // being filled; the finally turns it back on even after an exception.
        pager.DisableAutoPage();
        try { return this.LoadGridData(pager, gridState); }
        finally { pager.EnableAutoPage(); }
    }
    #endregion

    private void AfterDataSourcePage(object sender, PagerEventArgs e)
    {
        if (this.m_gridstate != null)
        {
            Result res = LoadGridData((DataTablePager)e.Pager, this.m_gridstate);
            if (res.HasFailed)
            {
                // The event handler cannot return a Result, so a failure is raised as an
                // exception.
                throw new ResultException(res);
            }
        }
    }

    /// <summary>
    /// This method stores the source information values for use with the search
    /// i.e. it checks for values pulled from an outside entity, like the client
    /// and adds this to the CommonProperty bind property list
    /// </summary>
    protected Result AddSource( ref DBOperativeCollection coll, Boolean genSearch)
    {
      return this.AddSource( ref coll, null, null, genSearch);
    }

    /// <summary>
    /// This method stores the source information values for use with the search
    /// i.e. it checks for values pulled from an outside entity, like the client
    /// and adds this to the CommonProperty bind property list
    /// </summary>
    protected Result AddSource(ref DBOperativeCollection coll, String defMoniker, String defBind, 
      Boolean genSearch)
    {
        Result res = Result.Success;
        
        try
        {
            String sVal = null;
            String sMoniker = null;
            String sBind = null;

            res = GetSourceValAndBind(out sMoniker, out sBind, out sVal);
            
            if(res.IsSuccess)
            {
                //This is search activated from popup control
                if (defMoniker != null)
                {
                    sMoniker = defMoniker;
                }
                if (defBind != null)
                {
                    sBind = defBind;
                }

                String sFamily = null;
                String sCompBind = null;

                res = this.StoreSourceTable(sMoniker, sBind, out sFamily, out sCompBind, genSearch);

                if (res.IsSuccess && sCompBind != null && sFamily != null)
                {
                    // Only a non-empty source value makes an initial filter; otherwise coll is
                    // left as it was.
                    if (res.IsSuccess && sVal != null && sVal.Length > 0)
                    {
                        coll = new DBOperativeCollection();
                        coll.Add(new IDOperativeByCommonID(sFamily, sCompBind, ComparisonOperator.Equals, sVal));
                    }
                }
            }
        }
        catch(Exception exc)
        {
            string message = "";
            
            ServerApplication.Strings.LoadLocalString(ref message, null,
                                                        "SearchApplet_ExceptionInitialSearch");
            
            res = new Result(32002, ResultSeverity.Error,
              message, exc);
        }

        return res;
    }

    /// <summary>
    /// This is necessary to set the session values so that the main search page
    /// can grab this object and build the initial where clause
    /// </summary>
    private Result GetSourceValAndBind(out String moniker, out String bind, out String sourceVal)
    {
        Result res = Result.Success;
        
        bind = null;
        moniker = null;
        sourceVal = null;
    
        if (this.VContext.SourceID != null && this.VContext.SourceID.Length > 0)
        {
          res = this.GetCommonValue( this.VContext.SourceID , out bind, out moniker );
          
          // Param Controlled flag indicates that sourceID is the context var name
          // in which the value of sourceID can be found.
          if (this.VContext.ControlValues[this.VContext.SourceID] != null)
          {
            System.Type contrValType = VContext.ControlValues[VContext.SourceID].GetType(); // child type

            if ( contrValType.IsValueType || contrValType == typeof(string))
            {
              sourceVal = this.VContext.ControlValues[this.VContext.SourceID].ToString();
            }
          }
          else
          {
            // the ControlValues collection is always passed by reference
            System.Collections.IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
            while (ide.MoveNext())
            {
              // Otherwise the source may be one half of a range, found by the ID of its from or to
              // box.
              if (ide.Value is SearchRange)
              {
                SearchRange val = (SearchRange) ide.Value;

                if (val.Items[0].ID == this.VContext.SourceID)
                {
                  bind = val.Items[0].Bind;
                  moniker = val.Items[0].Moniker;
                  sourceVal = val.Items[0].Text;
                  break;
                }
                else if (val.Items[1].ID == VContext.SourceID)
                {
                  bind = val.Items[1].Bind;
                  moniker = val.Items[1].Moniker;
                  sourceVal = val.Items[1].Text;
                  break;
                }
              }
            }
          }

          // WI 16001 only use values that are valid
          if (sourceVal == "0")
          {
            sourceVal = null;
          }
        }
        
        return res;
    }

    /// <summary>
    /// This method queries for a matching Component to the moniker and bind, and stores information in session.
    /// </summary>
    private Result StoreSourceTable(String moniker, String bind, 
                                     out String compFamily, out String compBind,
                                     Boolean genSearch)
    {
        Result res = Result.Success;
 
        compFamily = null;
        compBind = null;
        
        SchemaLoader loader = null;
        CDBSchema dbSchema = null;

        if (bind == null || moniker == null)
        {
            // Missing bind or moniker is an error only for generic searches; custom searches go on
            // without a source table.
            if (genSearch)
            {// WI 15422 - search doesnt throw an exception if 
                // we wish to see a non generic search which doesnt use the VContext for popups
                res = new Result(42, ResultSeverity.Error,
                                "Bind and Moniker were not set for generic search");
            }
        }
        else
        {
            // Example moniker: Welririx.AssetManagement.Asset_Management
            String family = Moniker.GetFamilyName(moniker);

            // Example bind: Asset_Management.Asset.AssetNumber( from UISource )
            //                  Asset.AssetNumber
            //                  Maintenance_Management.Inspection.StandardInspection.StandardInspectionID
            String column = bind.Substring( bind.LastIndexOf(".") + 1 );
            
            if (family == null || column == null || bind == null)
            {
                if (genSearch)
                {// WI 15422 - search doesnt throw an exception if 
                 // we wish to see a non generic search which doesnt use the VContext for popups
                    res = new Result(43, ResultSeverity.Error,
                                    "Family or commonProperty were not found: moniker=" + moniker);
                }
            }
            else
            {
                string databaseFamily = null;
                string productFamily = null;
                string productOwner = null;
                Boolean isViewTable = false;
                SchemaTable Schema = null;

                // schema loader of the user's default provider
                loader = ServerApplication.GetSchemaLoader(this.Context.CurrentUser.UsersDefaultProvider);

                // WI 15422 - the Product Family name is fetched from ProductFamilytableCache
                Result resCache = ServerApplication.CheckProductFamilyTableCache(this.Context.CurrentUser.UsersDefaultProvider,
                    moniker, bind, ref productOwner, ref databaseFamily, ref productFamily, ref isViewTable);

                // A cache hit supplies the database family; a miss takes everything before the
                // last '.', e.g. "Asset".
                if (resCache != Result.NoDataFound)
                {
                    family = databaseFamily;
                }
                else
                {
                    productFamily = bind.Substring(0, bind.LastIndexOf("."));
                }

                res = loader.GenerateSchemaByCommonID(family, productFamily, ref dbSchema);
                
                if (res.IsSuccess)
                {
                    res = dbSchema.GetTableByQualifiedPath(productFamily, ref Schema);
                    
                    if (res.IsSuccess)
                    {
                        if (Schema == null)
                        {                         
                            if (genSearch)
                            {// WI 15422 - search doesnt throw an exception if 
                                // we wish to see a non generic search which doesnt use the VContext for popups
                                res = new Result(44, ResultSeverity.Error,
                                      "Table was not found for generic search: moniker=" + moniker);
                            }
                        }
                        else
                        {
                            // set external variables
                            compFamily = Schema.ProductFamily;
                            // compBind is the table's common ID plus the column, e.g.
                            // "Asset.AssetNumber".
                            compBind = Schema.CommonID + "." + bind.Substring(bind.LastIndexOf(".") + 1);
                            
                            if (genSearch)
                            {
                                this.VContext.Session[this.SessionSourceTable] = Schema;
                                this.VContext.Session[this.SessionSourceColumn] = bind.Substring(bind.LastIndexOf(".") + 1);

                                if (Schema.CommonID != null && Schema.CommonID.Length > 0 
                                    && this.DefaultTitle == null)
                                {
                                  if (Schema.TableType == TableType.CodeDef)
                                  {
                                      string codeDef = "";
                                      string[] parameters = new string[] {Schema.CommonID};

                                      // WI 15334:
                                      // to internationalize the search, but respect the custom dictionary functionality
                                      // for codedefinition, we still need to respect this, if there is a custom dictionary entry
                                      string custDictDefTitle = null;
                                      ServerApplication.Strings.LoadLocalString(ref custDictDefTitle,
                                          null, "SearchApplet_" + Schema.CommonID);
                                      // A custom dictionary title is used only when it differs
                                      // from the bare common ID, which shows no entry was found.
                                      if ((custDictDefTitle != null) && (custDictDefTitle.Length > 0) && (!custDictDefTitle.Contains(Schema.CommonID)))
                                      {
                                          parameters[0] = custDictDefTitle;
                                      }

                                      ServerApplication.Strings.LoadLocalString(ref codeDef, null,
                                          "SearchApplet_CodeDefinition", parameters);

                                      this.DefaultTitle = codeDef;
                                  }
                                  else
                                  {
                                      // WI 15334:
                                      // to internationalize the search, but respect the custom dictionary functionality
                                      // we check for the custom dictionary entry first, use it, and if
                                      // it doesn't exist we then look up the standard one
                                      string popupTitle = "";
                                      string[] parameters = new string[] {Schema.CommonID};

                                      // WI 15334
                                      string custDictPopupTitle = null;
                                      ServerApplication.Strings.LoadLocalString(ref custDictPopupTitle,
                                          null, "SearchApplet_" + Schema.CommonID);
                                      if ((custDictPopupTitle != null) && (custDictPopupTitle.Length > 0) && (!custDictPopupTitle.Contains(Schema.CommonID)))
                                      {
                                          parameters[0] = custDictPopupTitle;
                                      }

                                      ServerApplication.Strings.LoadLocalString(ref popupTitle, null,
                                          "SearchApplet_Popup", parameters);
                                    
                                      this.DefaultTitle = popupTitle;
                                  }

                                }
                            }

                            // On a cache miss the lookup is stored so later searches skip the
                            // schema query; code definition tables are marked as views.
                            if (resCache == Result.NoDataFound)
                            {
                                if (Schema.TableType == TableType.CodeDef)
                                {
                                    isViewTable = true;
                                }

                                res = loader.GetProductFamilyOwner(Schema.ProductFamily, ref productOwner);

                                if (res.IsSuccess)
                                {
                                    ServerApplication.AddToProductFamilyTableCache(this.Context.CurrentUser.UsersDefaultProvider,
                                        moniker, bind, productOwner, Schema.ProductFamily, Schema.CommonID, isViewTable);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Runs for every search; without a stored source table, generic searches report an error
        // even if the steps above passed.
        if (res.IsNoDataFound || VContext.Session[this.SessionSourceTable] == null)
        {
            if (genSearch)
            {
                string message = "";
                string[] parameters = new string[]{base.VContext.SourceID};
                
                ServerApplication.Strings.LoadLocalString(ref message, null,
                  "SearchApplet_SourceControlInformation", parameters);
                
                res = new Result(32002, ResultSeverity.Error,
                                  message);
            }
        }

        return res;
    }

    /// <summary>
    /// This method clears all the current information on the form, removing any search query items.
    /// </summary>
    public virtual Result ForcedClearForm()
    {
        Result res = Result.Success; 

        IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();

        ArrayList aString = new ArrayList();
        ArrayList aBool = new ArrayList();
        ArrayList aRange = new ArrayList();

        while (ide.MoveNext())
        {
            // A null control value throws here, since GetType is called without a null check.
            Type type = ide.Value.GetType();

            if (type == typeof(String))
            {
                aString.Add(ide.Key.ToString());
            }
            else if (type == typeof(Boolean))
            {
                aBool.Add(ide.Key.ToString());
            }
            else if (type == typeof(SearchRange))
            {
                aRange.Add(ide.Key.ToString());
            }
        }

        // Keys are collected first and cleared after, because setting values while enumerating
        // ControlValues would change the collection being read.
        foreach (String key in aString)
        {
            if (!this.OnClearingControlValue(key, aString))
                res += SetControlValue(key, "");
        }
        foreach (String key in aBool)
        {
            if (!this.OnClearingControlValue(key, aBool))
                res += this.SetControlValue(key, false);
        }
        foreach (String key in aRange)
        {
            // Passes the string key list, not the range list, to the hook.
            if (!this.OnClearingControlValue(key, aString))
            {
                SearchRange range = (SearchRange)this.GetControlValue(key);

                foreach (Object control in range.Items)
                {
                    if (control is EditBox)
                    {
                        EditBox box = (EditBox)control;
                        res += this.Page.AddCommand(new CmdSetControlValue(box.ID, ""));
                    }
                }
            }
        }
        ClearChildDelegates();

        return res;
    }

    /// <summary>
    /// Method to allow for clearing the specified items on a per-object basis.
    /// </summary>
    /// <param name="controlID"></param>
    /// <param name="currentValue"></param>
    /// <returns></returns>
    protected virtual bool OnClearingControlValue(string controlID, object currentValue)
    {
        return false;
    }

    /// <summary>
    /// Clears the form.
    /// </summary>
    public virtual Result ClearForm()
    {
        //We have to remove any possibly opened subform on the window. Otherwise as soon as you open the subform after clearing the form
        //you get a cross-site script error.
        ClearChildDelegates();
        
        return base.DefaultClearRule();
    }

    /// <summary>
    /// This method clears all child applets from the master search screen.
    /// </summary>
    /// <returns></returns>
    public Result ClearChildDelegates()
    {
        Result res = Result.Success;
        
        string assetMoniker = string.Empty;
        foreach (VisualDelegate child in base.ChildDelegates)
        {
            if (child is ContainedVisualDelegate)
            {
                // Asset controls are not reset here; the last one found gets one ClearAssetControl
                // call after the loop.
                if (child.Moniker.IndexOf("Welririx.AssetManagement.AssetControl_") > -1
                    && child.Moniker != "Welririx.AssetManagement.AssetControl_NULLApplet")
                {
                    assetMoniker = child.Moniker;
                    continue;
                }

                //we cannot simply use a child.Refresh, since currently an invalid child.id could be used
                //from one page to another(not if we use unique child ids)
                VisualApplet chApplet;

                res += VisualApplet.GetAppletInstance(out chApplet,
                    new VisualContext(null, this.Page, null, child.AppletID, child.Moniker, VContext.Data));

                ContainedVisualApplet childApplet = chApplet as ContainedVisualApplet;

                // since we don't maintain profiles in the search applets, we need to
                // make sure we clear the child component list between code
                // definitions we don't want to reapply the same child
                // component applets
                res += childApplet.ResetComponents();
            }
        }

        // use a special message to reset extra ui on an asset control
        if (assetMoniker != string.Empty)
        {
            VisualDelegate assetChild = base.FindChild(assetMoniker);
            if (assetChild != null)
            { res = base.CallChildApplet(assetChild, "ClearAssetControl"); }
        }

        return res;
    }

    #region Search RecordManagement Functions
    
    /// <summary>
    /// This method sees what modal flag was used to open the search, and sends this back to the parent to set the control value.
    /// </summary>
    public virtual Result SelectRecord()
    {
        Result res = Result.Success;
        
        //this is the grid on the custom search form
        GridState gridState = this.GetControlValue( SearchApplet.SystemSearchGridName) as GridState;

        if (gridState == null)
        {
            // this tries to find the GridState of a search that uses an editbox to determine
            // the name of the grid it wants the search results loaded into.
            String gridName = this.GetGridName();
        
            if (gridName == null)
            {
                // this takes the first Gridname that is found.  This is here because
                // there can be more than one grid on a search
                IDictionaryEnumerator ide = this.VContext.ControlValues.GetEnumerator();
                while (ide.MoveNext())
                {
                    if (ide.Key.ToString().IndexOf(SearchApplet.EditBoxGridName) != -1)
                    {
                        gridName = ide.Value.ToString();
                        break;
                    }
                }
            }

            // if any of the following criteria are met, then retrieve the gridstate from the grid
            // bind
            if (gridName != null)
            {
                gridState = this.GetControlValue(gridName) as GridState;
            }
        }
        
        if (gridState != null && gridState.SelectedRows.Count > 0)
        {

            // A missing modal flag counts as modal, so results still go back to a parent after the
            // session is lost.
            if (this.VContext.Session[SessionModal] == null || (bool)this.VContext.Session[SessionModal] )
            {
                // if the parent delegate is never set for on modal searches 
                // set it here so that the result can be passed back to the
                // parent form for modal searches
                if (this.VContext.Session[SessionModal] == null && ParentDelegate == null)
                {
                    // Makes sure a popup opened without a parent still sends its selection back
                    // through SystemPopupClosed.
                    this.ParentDelegate = 
                        new VisualDelegate(null, "Welririx.Search.SearchApplet", "SystemPopupClosed");
                }

                // A return column ID tells the parent which column's value to take from the
                // selected row.
                if (this.VContext.ControlValues[ReturnEditBoxColumnId] != null)
                {
                    res = this.CloseModalView(gridState, this.VContext.ControlValues[ReturnEditBoxColumnId] as string);
                }
                else
                {
                    res = this.CloseModalView(gridState);
                }
            }
            else
            {
                if (this.VContext.ControlValues[ReturnEditBoxColumnId] != null)
                {
                    
                    res = this.CloseView(gridState, 
                                   this.VContext.ControlValues[ReturnEditBoxColumnId] as string);
                                   
                }
                else
                {
                    res = this.CloseView(gridState);
                }
            }
        }
        
        return res;
    }

    /// <summary>
    /// This method just closes the window down.
    /// </summary>
    public virtual Result QuitSearch()
    {
        Result res = Result.Success;
        
        if (this.VContext.Session[SessionModal] == null || (bool)this.VContext.Session[SessionModal] )
        {
            res = this.CloseModalView();
        }
        else
        {
            res = this.CloseView();
        }
            
        return res;
    }

    /// <summary>
    /// This method removes any stored information into the session, so the node is fresh when brought up again.
    /// </summary>
    protected override void CleanUpStateSettings()
    {
        if (this.VContext.Session != null)
        {
            // Remove the Session Values so that the next time you click add to search
            // the values don't conflict.
            if (this.VContext.Session[this.SessionInitialTable] != null)
                this.VContext.Session.Remove(this.SessionInitialTable);

            // Remove the Session Values so that the next time you click add to search
            // the values don't conflict.
            if (this.VContext.Session[this.SessionInitialValues] != null)
                VContext.Session.Remove(this.SessionInitialValues);

            if (this.VContext.Session[this.SessionSourceTable] != null)
                VContext.Session.Remove(this.SessionSourceTable);

            if (this.VContext.Session[this.SessionModal] != null)
                VContext.Session.Remove(this.SessionModal);

            if (this.VContext.Session[this.SessionSourceColumn] != null)
                VContext.Session.Remove(this.SessionSourceColumn);

            if (this.VContext.Session[this.SessionInitialSearch] != null)
                VContext.Session.Remove(this.SessionInitialSearch);

            if (this.VContext.Session[this.SessionOnSearchDelegate] != null)
                VContext.Session.Remove(this.SessionOnSearchDelegate);

            if (this.VContext.Session[this.SessionGridNoDistinct] != null)
                VContext.Session.Remove(this.SessionGridNoDistinct);
        }

        this.ClearStateValue("includeExpired");
        this.ClearStateValue("expiredColumn");
        this.ClearStateValue("expiredFamily");

        this.ClearStateValue("family");
        this.ClearStateValue("applet");
        this.ClearStateValue("page");

        this.ClearStateValue("MultiSelect");

        base.CleanUpStateSettings();
    }

    /// <summary>
    /// This method addes a record to the component.
    /// </summary>
    public Result AddRecord()
    {
        IComponent comp = null;
        GridState gridState = null;
        DateTime effectiveDate = DateTime.MinValue;
        DateTime ExpireDate = DateTime.MinValue;

        Result res = this.GetState(ref gridState);
        
        if (res.IsSuccess)
        {
            String sMoniker = gridState.Columns[0].Moniker;

            if (sMoniker != null)
            {
                res = this.CreateComponent(sMoniker, out comp);

                String sBind = "";
                int index = -1;

                if (res.IsSuccess)
                {
                    // This will need to be like the other controls before
                    //  checking for a null key to set a component to inserted
                    foreach (GridState.GridRow gridRow in gridState.AddedRows)
                    {
                        if (gridState.PrimaryColumn != null)
                        {
                            foreach (GridState.GridCell gridCell in gridRow.Cells)
                            {
                                if (gridCell.Column.ID == gridState.PrimaryColumn)
                                {
                                    index = gridCell.Column.Bind.IndexOf(".");
                                    sBind = gridCell.Column.Bind.Substring(index + 1);

                                    if (gridCell.Value != null && ((gridCell.Value).ToString().Length > 0))
                                    {
                                        res = comp.SetProperty(sBind, gridCell.Value);
                                    }

                                    if (res.IsSuccess)
                                        res = comp.Load();

                                    // A successful load means the key is already taken; the user
                                    // is told and the grid is refreshed instead of adding a
                                    // duplicate.
                                    if (res.IsSuccess && res != Result.NoDataFound)
                                    {
                                        string title = "";
                                        string[] parameters = new string[]{((gridCell.Value).ToString())};
                                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref title, null,
                                          "SearchApplet_CellValueExists", parameters);
                                      
                                        this.OpenMessageBox(title);
                                        // 2253, pass on error in queries
                                        return this.PerformSearch();
                                    }
                                }
                                else
                                {
                                    //Since Load was successful we will have to append the where clause on the new values
                                    // to Load the existing entries
                                    if (gridCell.Column.ID != gridState.PrimaryColumn && gridCell.Value.ToString().Length > 0)
                                    {
                                        if (gridCell.Column.Bind.ToLower().Contains("effectivedate"))
                                        {
                                            // A non-date value in a date column throws on this
                                            // cast.
                                            effectiveDate = (DateTime)gridCell.Value;
                                        }
                                        if (gridCell.Column.Bind.ToLower().Contains("expiredate"))
                                        {
                                            ExpireDate = (DateTime)gridCell.Value;
                                        }
                                        //Setting Other fields from the properties of the component.
                                        int endIndex = gridCell.Column.Bind.LastIndexOf('.');
                                        if (endIndex > -1)
                                        {
                                            String sUnknown = gridCell.Column.Bind.Substring(0, endIndex);
                                            if (sUnknown.IndexOf(".") > -1)
                                            {
                                                object obj = comp.GetProperty(sUnknown);

                                                if (obj is IComponent)
                                                {
                                                    IComponent compObj = obj as IComponent;
                                                    Result tempRes = Result.Success;
                                                    tempRes = compObj.SetProperty(gridCell.Column.Bind.Substring(gridCell.Column.Bind.LastIndexOf(".") + 1), gridCell.Value.ToString());

                                                    if (tempRes.IsSuccess)
                                                        tempRes = compObj.CheckInDatabase();

                                                    if (tempRes.HasFailed)
                                                    {
                                                        string message = "";
                                                        string[] parameters = new string[]{gridCell.Value.ToString(), sUnknown.Substring(sUnknown.IndexOf(".") + 1)};
                                                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                                          "SearchApplet_InvalidValue", parameters);
                                                        
                                                        this.OpenMessageBox(message);
                                                        // 2253, pass on error in queries
                                                        return this.PerformSearch();
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                            // Checks dates only after every cell in the row was read; unset dates
                            // stay at MinValue and pass.
                            if (!CompareDates(effectiveDate, ExpireDate))
                            {
                                string message = "";
                                Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                                           "SearchApplet_Compare",
                                                           "Effective Date : " + effectiveDate.ToShortDateString(),
                                                           "Expire Date : " + ExpireDate.ToShortDateString());
                                
                                this.OpenMessageBox(message);
                                // 2253, pass on error in queries
                                return this.PerformSearch();
                            }
                        }
                        // Clear drops the data loaded by the duplicate check so the add starts
                        // from an empty component.
                        res = comp.Clear();
                        if (res.IsSuccess)
                        {
                            res = comp.BeginTransaction();
                            try
                            {
                                foreach (GridState.GridCell gridCell in gridRow.Cells)
                                {
                                    index = gridCell.Column.Bind.IndexOf(".");
                                    if (index > -1)
                                    {
                                        sBind = gridCell.Column.Bind.Substring(index + 1);
                                        if (gridCell.Value != null && ((gridCell.Value).ToString().Length > 0))
                                        {
                                            res = comp.SetProperty(sBind, gridCell.Value);
                                        }
                                        if (res.HasFailed)
                                            break;
                                    }
                                    else
                                    {
                                      // A bind without '.' rolls back and stops at this cell.
                                      comp.RollBackTransaction();
                                        string message = "";
                                        string[] parameters = new string[]{gridCell.Column.Bind};
                                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                          "SearchApplet_InvalidBindProperty", parameters);
                                        
                                        res = new Result(32005, ResultSeverity.Error,
                                                          message);
                                        break;
                                    }
                                }

                                if (res.IsSuccess)
                                    res = comp.Add();
                                if (res.IsSuccess)
                                {
                                    res = comp.CommitTransaction();
                          
                                    if (res.IsSuccess)
                                    {
                                        this.PerformSearch();
                                    }
                                }
                                else
                                {
                                    comp.RollBackTransaction();
                                    this.PerformSearch();									
                                }
                            }
                            catch (Exception exc)
                            {
                                comp.RollBackTransaction();

                                string message = "";
                                ServerApplication.Strings.LoadLocalString(ref message, null,
                                                           "SearchApplet_ErrorAddingToDatabase");
                                
                                res = new Result(32011, ResultSeverity.Error,
                                  message, exc);
                            }
                        }
                    }
                }
            }
        }          
        return res;
    }

    //Wi-14605 - Returns true if effectiveDate is earlier than or equal to expireDate.
    private bool CompareDates(DateTime effectiveDate, DateTime expireDate)
    {
        // The check runs only when both dates are set; equal dates pass.
        if (effectiveDate != DateTime.MinValue && expireDate != DateTime.MinValue)
            if (DateTime.Compare(effectiveDate, expireDate) > 0)
                return false;
        return true;
    }
    /// <summary>
    /// This method edits a record on the component.
    /// </summary>
    public Result EditRecord()
    {
        IComponent comp = null;
        GridState gridState = null;
        Result res = this.GetState(ref gridState);
        DateTime effectiveDate = DateTime.MinValue;
        DateTime ExpireDate = DateTime.MinValue;

        if (res.IsSuccess)
        {
            String sMoniker = gridState.Columns[0].Moniker;

            if (sMoniker != null)
            {
                res = this.CreateComponent(sMoniker, out comp);

                String sBind = "";
                int index = -1;

                if (res.IsSuccess)
                {
                    foreach (GridState.GridRow gridRow in gridState.UpdatedRows)
                    {
                        if (gridState.PrimaryColumn != null)
                        {
                            foreach (GridState.GridCell gridCell in gridRow.Cells)
                            {
                                if (gridCell.Column.ID == gridState.PrimaryColumn)
                                {
                                    index = gridCell.Column.Bind.IndexOf(".");
                                    sBind = gridCell.Column.Bind.Substring(index + 1);

                                    if (gridCell.Value != null && ((gridCell.Value).ToString().Length > 0))
                                    {
                                        res = comp.SetProperty(sBind, gridCell.Value);
                                    }

                                    if (res.IsSuccess)
                                    {
                                        res = comp.Load();
                                    }
                                    // Stops after the primary column so the remaining cells are
                                    // applied in the transaction below.
                                    break;
                                }
                            }
                            if (res.IsSuccess)
                            {
                                res = comp.BeginTransaction();
                                try
                                {
                                    foreach (GridState.GridCell gridCell in gridRow.Cells)
                                    {
                                        index = gridCell.Column.Bind.IndexOf(".");
                                        if (index > -1)
                                        {
                                            sBind = gridCell.Column.Bind.Substring(index + 1);
                                            if (gridCell.Value != null)
                                            {
                                                // WI 2670: Here we check for only null, we still want to allow empty strings
                                                // 
                                                // wi 16056 - if the value is empty and the property.Bind is description
                                                // we want to allow this - then we want to call set property because we are now allowing
                                                // string empties
                                                if (((gridCell.Value).ToString().Length > 0) || sBind == "Description"
                                                    || gridCell.Column.ID != gridState.PrimaryColumn )
                                                {
                                                    res = comp.SetProperty(sBind, gridCell.Value);
                                                } 
                                            }
                                            if (res.HasFailed)
                                                break;
                                            //If Effectivedate and ExpireDate exists in the Gridcell Compare their values
                                            if (res.IsSuccess && gridCell.Column.ID != gridState.PrimaryColumn && gridCell.Value != null && (gridCell.Value.ToString().Length > 0 || sBind == "Description"))
                                            {
                                                if (sBind.ToLower().Contains("effectivedate"))
                                                {
                                                    effectiveDate = (DateTime)gridCell.Value;
                                                }
                                                if (sBind.ToLower().Contains("expiredate"))
                                                {
                                                    ExpireDate = (DateTime)gridCell.Value;
                                                }
                                                //Setting Other fields from the properties of the component.
                                                int endIndex = gridCell.Column.Bind.LastIndexOf('.');
                                                if (endIndex > -1)
                                                {
                                                    String sUnknown = gridCell.Column.Bind.Substring(0, endIndex);
                                                    if (sUnknown.IndexOf(".") > -1)
                                                    {
                                                        object obj = comp.GetProperty(sUnknown);

                                                        if (obj is IComponent)
                                                        {
                                                            IComponent compObj = obj as IComponent;
                                                            Result tempRes = Result.Success;
                                                            tempRes = compObj.SetProperty(gridCell.Column.Bind.Substring(gridCell.Column.Bind.LastIndexOf(".") + 1), gridCell.Value.ToString());

                                                            if (tempRes.IsSuccess)
                                                                tempRes = compObj.CheckInDatabase();

                                                            if (tempRes.HasFailed)
                                                            {
                                                              comp.RollBackTransaction();
                                                                string message = "";
                                                                string[] parameters = new string[]{gridCell.Value.ToString(), sUnknown.Substring(sUnknown.IndexOf(".") + 1)};
                                                                Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                                                  "SearchApplet_InvalidValue", parameters);
                                                                
                                                                this.OpenMessageBox(message);
																// 2253, pass on error in queries
																return this.PerformSearch();
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                          comp.RollBackTransaction();
                                            string message = "";
                                            string[] parameters = new string[]{gridCell.Column.Bind};
                                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                              "SearchApplet_InvalidBindProperty", parameters);
                                            
                                            return new Result(32005, ResultSeverity.Error,
                                                              message);
                                        }


                                    }
                                    // Checked after all cells are set but before Update, so an
                                    // inverted range is never saved.
                                    if (!CompareDates(effectiveDate, ExpireDate))
                                    {
                                      comp.RollBackTransaction();
                                        string message = "";
                                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                                                   "SearchApplet_Compare",
                                                                   "Effective Date : " + effectiveDate.ToShortDateString(),
                                                                   "Expire Date : " + ExpireDate.ToShortDateString());
                                        
                                        this.OpenMessageBox(message);
										// 2253, pass on error in queries									 
										return this.PerformSearch();
                                    }
                                    if (res.IsSuccess)
                                        res = comp.Update();
                                    if (res.IsSuccess)
                                    {
                                        res = comp.CommitTransaction();
										  if (res.IsSuccess)
                                        {
                                            this.PerformSearch();
                                        }
                                    }
                                    else
                                    {
                                        comp.RollBackTransaction();
                                        this.PerformSearch();
                                    }
                                }
                                catch (Exception exc)
                                {
                                    comp.RollBackTransaction();

                                    string message = "";
                                    
                                    ServerApplication.Strings.LoadLocalString(ref message, null,
                                      "SearchApplet_EditDatabaseRecord");
                                    res = new Result(32012, ResultSeverity.Error,
                                      message, exc);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        //this is returned from the GetState
        // or this.CreateComponent(sMoniker, out comp);
        return res;
    }

    /// <summary>
    /// This method deletes the component records of the deleted grid keys.
    /// Each record is loaded before it is deleted.
    /// </summary>
    public Result DeleteRecord()
    {
        GridState gridState = null;
        Result res = this.GetState(ref gridState);

        if (res.IsSuccess)
        {
            String sMoniker = gridState.Columns[0].Moniker;
            if (sMoniker != null)
            {
                IComponent comp = null;

                //this is the only way we can create the component using gridstates!
                //other options would be use a function to return the proper type vs. the gridstate
                res = this.CreateComponent(sMoniker, out comp);

                if (res.IsSuccess)
                {
                    res = comp.BeginTransaction();

                    try
                    {
                        if (res.IsSuccess)
                        {
                            // All deletes share one transaction; the first failure stops the loop
                            // and everything is rolled back below.
                            foreach (Object key in gridState.DeletedKeys)
                            {
                                // WI7079
                                comp.PrimaryKey = key;

                                res = comp.LoadByKey();
                                if (res.IsSuccess)
                                {
                                    res = comp.Delete();
                                }

                                // when a delete fails no further deletes would be allowed wi2358
                                if (res.HasFailed)
                                    break;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            res = comp.CommitTransaction();

                            if (res.IsSuccess)
                            {
                                this.PerformSearch();
                            }
                        }
                        else
                        {
                            //validate reference constraint and add msg for violation constraint codes
                            if (res.Code == 6012)
                            {
                                String title = "";
                                String message = "";

                                //Localize string used to add error message information about the constraint violation.
                                Welririx.Core.ServerApplication.Strings.LoadLocalString(ref title, null,
                                  "SearchApplet_ConstraintViolation");
                                Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, null,
                                  "SearchApplet_CheckReferenceConstraint");

                                res = VisualApplet.OpenMessageBox(title, message, this.VContext.Page);
                            }
                            // Wi 2406 - using rollback so 7.1.0.0 transaction behavior works properly
                            res += comp.RollBackTransaction();
                            this.PerformSearch();
                        }
                    }
                    catch (Exception exc)
                    {
                        comp.RollBackTransaction();

                        string message = "";
                        
                        ServerApplication.Strings.LoadLocalString(ref message, null,
                          "SearchApplet_DeleteRecordError");
                        
                        res = new Result(32013, ResultSeverity.Error,
                                          message, exc);
                    }
                }
            }
        }
        return res;
    }

    /// <summary>
    /// This method gets the gridcell state for the search results.
    /// </summary>
    private Result GetState(ref GridState state)
    {
        // Record actions expect SourceID to name the grid whose changes are being saved.
        if (this.VContext.SourceID != null)
        {
            state = this.VContext.ControlValues[this.VContext.SourceID] as GridState;

            if (state != null)
            {
                return Result.Success;
            }
        }

        string message = "";
        
        ServerApplication.Strings.LoadLocalString(ref message, null,
                                                   "SearchApplet_DatabaseHandling");
        
        return new Result(32004, ResultSeverity.Error,
                          message);
    }
    #endregion

    /// <summary>
    /// This method gets the appropriate parameters for the report, either for destination or for the query to extract.
    /// </summary>
    public override object GetReportParameter(string sId)
    {
        // The reason for this ordering is so that the ebRange is checked
        // before the individual controls so that we don't put out a search on one half of the range.
        IOrderedEnumerable<DictionaryEntry> hsOrdered =
            from DictionaryEntry x in VContext.ControlValues
            orderby x.Value is SearchRange descending 
            select x;

        foreach (DictionaryEntry hs in hsOrdered)
        {
            if (!(hs.Value is GridState))
            {
                if (hs.Value is SearchRange)
                {
                    SearchRange range = (SearchRange)hs.Value;

                    // Incomplete ranges are skipped.
                    if (range.Items.Count < 2)
                    {
                        continue;
                    }
                    EditBox ebFrom = range.Items[0];
                    EditBox ebTo = range.Items[1];

                    if (ebFrom.Bind != sId)
                    {
                        continue;
                    }

                    Object[] oaRet = { ebFrom.Text, ebTo.Text };
                    if (oaRet[0] == null)
                    { oaRet[0] = String.Empty; }
                    if (oaRet[1] == null)
                    { oaRet[1] = String.Empty; }

                    switch (ebFrom.FormatType)
                    {
                        case EditBox.TextFormats.DisplayDate:
                        case EditBox.TextFormats.DateTime:
                        case EditBox.TextFormats.Date:
                            if (oaRet[0] != null && (oaRet[0] as string) != String.Empty)
                            { oaRet[0] = System.DateTime.Parse((string)oaRet[0]); }
                            else
                            { oaRet[0] = System.DateTime.MinValue; }
                            if (oaRet[1] != null && (oaRet[1] as string) != String.Empty)
                            { oaRet[1] = System.DateTime.Parse((string)oaRet[1]); }
                            else
                            { oaRet[1] = System.DateTime.MaxValue; }
                            break;
                        case EditBox.TextFormats.WholeNumber:
                            if (oaRet[0] != null && (oaRet[0] as string) != String.Empty)
                            { oaRet[0] = Converter.CastToInt(oaRet[0]); }
                            else
                            { oaRet[0] = 0; }
                            if (oaRet[1] != null && (oaRet[1] as string) != String.Empty)
                            { oaRet[1] = Converter.CastToInt(oaRet[1]); }
                            else
                            { oaRet[1] = Int32.MaxValue; }
                            break;
                        default:
                            break;
                    }
                    return oaRet;
                }
                else
                {
                    string sBind, sMoniker;
                    base.GetCommonValue(hs.Key.ToString(), out sBind, out sMoniker);
                    if (sId == sBind)
                    {
                        // An empty string is returned as null so the report treats it as no
                        // parameter.
                        if (hs.Value is String && (hs.Value as string) == String.Empty)
                        {
                            return null;
                        }
                        return hs.Value;
                    }
                }
            }
        }
        return base.GetReportParameter(sId);
    }

    /// <summary>
    /// Determines whether [is string empty] [the specified to check].
    /// </summary>
    /// <param name="toCheck">To check.</param>
    /// <returns>
    /// 	<c>true</c> if [is string empty] [the specified to check]; otherwise, <c>false</c>.
    /// </returns>
    private bool IsStringEmpty(string toCheck)
    {
        // Whitespace-only text counts as empty.
        if (String.IsNullOrEmpty(toCheck))
            return true;
        else
            return toCheck.Trim().Length <= 0;
    }

  }
}
