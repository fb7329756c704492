using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	/// <summary>
	/// This page builds the search form from a schema table stored in session. All of its keys are
	/// suffixed with the apid instance.
	/// </summary>
	public class GenericSearch : Page
	{
		//This is the generic search page builder that creates the form and controls for
		//search from metafiles and database schema
		private GenericSearchPageBuilder builder = new GenericSearchPageBuilder();

		protected string m_Title = "";

		private string m_Instance;

		public string SessionInitialValues
		{
			get { return "InitialValues_" + m_Instance; }
		}

		public string SessionSourceTable
		{
			get { return "SourceTable_" + m_Instance; }
		}

		public string SessionSourceColumn
		{
			get { return "SourceColumn_" + m_Instance; }
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				GetInstance();
				builder.Form = this.Form;
				if (builder.Form != null)
				{
					// Determine context
					//
					this.LoadInitialTable();

					// Set Active user
					builder.CurrentUser = this.CurrentUser;

					// Getting Column information from session to build correct page type
					//
					builder.SourceColumn = Session[SessionSourceColumn].ToString();

					// Add default menu
					//
					builder.AddMenuBar();

					builder.CreateSearchPage();
					if (builder.FirstEditBox != null)
					{
						//This is used to get the cursor ready for use right at the start...rather than having to click on the 
						//text area first ie like a search box on the internet
						((Page)(this.Page)).Commands.Add(new CmdSetFocus(builder.FirstEditBox.ClientID), true);
					}
				}
				else
				{
					throw new ResultException("Could not find page form for search process",
						new Result(32010L, ResultSeverity.Error,
						"Form is missing from generic search page "));
				}
			}
		}

		//Get Instance of this page from Query String
		private void GetInstance()
		{
			// There is no session fallback here, so a missing apid gives keys ending in nothing.
			m_Instance = Request.QueryString.Get("apid");
		}

		private void LoadInitialTable()
		{
			// Retrieve the display elements from the generic search server.
			//
			if (Session[SessionSourceTable] != null)
			{
				builder.Table = Session[SessionSourceTable] as SchemaTable;
				if (builder.Table == null)
					throw new ResultException("Error loading metadata table for generic search",
						new Result(32008L, ResultSeverity.Error,
						"Could not find the appropriate table for the metadata search "));

				// Get Initial Values
				//
				DBOperativeCollection initialValueInfo = Session[SessionInitialValues] as DBOperativeCollection;
				if ((initialValueInfo != null) && (initialValueInfo.Count > 0))
					builder.InitialOperative = initialValueInfo[0] as IDOperativeByCommonID;

				// Get Title
				//
				if (builder.Table.TableType == TableType.CODE_DEFINITION)
				{
					// For example, CommonID "Customer" gives "Customer Code Definition", and any
					// other table type gives "Customer Popup Form".
					m_Title = builder.Table.CommonID + " Code Definition";
				}
				else
				{
					m_Title = builder.Table.CommonID + " Popup Form";
				}
			}
			else
				throw new ResultException("Error loading metadata table for generic search",
					new Result(32008L, ResultSeverity.Error,
					"Could not find the appropriate table for the metadata search "));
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
