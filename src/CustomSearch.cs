/*
 * On the first request, builds a lookup page around a user control whose path arrives in the query
 * string. The control is loaded at the top of the page form, its searchable controls get prefixed
 * IDs, and any grid and navigation bar inside it are recorded; a default button bar is added when
 * it has none. A grid found this way gets a hidden box holding its client ID, has its columns
 * expanded, and may set a no-distinct flag in session. All searchable controls are then
 * initialized, and any initial values saved in session for this instance become set-value
 * commands. Session keys depend on the instance ID, so GetInstance must run before anything reads
 * them.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

using System.Linq;

namespace Welririx.Search
{
	public class CustomSearch : Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm m_Form;

		protected string m_Title = "Lookup Form";

		/// <summary>
		/// Suffix for this page's session keys, so each instance's entries stay apart; taken from
		/// "apid" or from the session fallback in GetInstance.
		/// </summary>
		private string m_Instance;

		public string SessionInitialValues
		{
			// With instance "7" this gives "InitialValues_7"; a null instance concatenates as
			// empty, giving "InitialValues_".
			get { return "InitialValues_" + m_Instance; }
		}

		public string SessionGridNoDistinct
		{
			get { return SearchApplet.GridSessionNoDistinct + m_Instance; }
		}

		private Grid m_FormsGrid;
		private NavigationBar m_FormsNavBar;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// All page building happens only on the first request; postbacks skip this whole
			// block.
			if (!IsPostBack)
			{
				// Must come first, since SessionInitialValues and SessionGridNoDistinct are built
				// from m_Instance.
				GetInstance();

                string path = Request.QueryString.Get("Path");
				if (!string.IsNullOrEmpty(path))
				{
					// Get the form from the master page where
					// the controls will be loaded.
					//
					m_Form = Form;
					if (m_Form != null)
					{
						if (Request.QueryString.Get("Title") != null)
						{
							m_Title = Request.QueryString.Get("Title").ToString();
						}
						// Falls back to the "Lookup Form" default when no Title is passed.
						this.HeaderTitle = m_Title;

						// Find driver control(custom search control name) from path. Path
						// is mandatory. Return error if not found is supplied.
						//
						System.Web.UI.Control ctrl = LoadControl(path);
						if (ctrl != null)
						{
							// Inserted at index 0 so it comes before the menu bar and hidden grid
							// box, which are appended later.
							m_Form.Controls.AddAt(0, ctrl);

							//-------------- Formatting calculated by user search controls
							this.FormatSearchControls(ctrl);
							// m_FormsNavBar is only filled by the FormatSearchControls walk above,
							// so that call must stay before this check.
							if (m_FormsNavBar == null)
							{
								this.AddMenuBar();
							}
							else
							{
								//We will need to ensure that the correct button is going to be validated, this may be the case
								//that the user has overidden the default behaviour and provided a different nav bar toolbar
								//specifically for the custom search
								Button searchButton = (from b in m_FormsNavBar.Items.Cast<Button>()
								                       where b.PredefinedType == Button.PredefinedButtons.SEARCH
								                       select b).FirstOrDefault();
								// Only the first SEARCH button is made to validate; when the
								// supplied bar has none, nothing is changed.
								if (searchButton != null)
								{
									searchButton.ValidatesPageControls = true;
								}
							}

							if (m_FormsGrid != null)
							{
								// Runs before column expansion, switching on row sending and bind
								// IDs on the grid.
								StoreGridInfo(m_FormsGrid);
								Result r = m_FormsGrid.ExpandColumns();
								if (!r.IsSuccess)
								{
									throw new ResultException("Unable to expand the needed grid columns.", r);
								}

								//save 'NoDistinct' property value to the session
								if (m_FormsGrid.NoDistinct)
								{
									// Only ever set to true here, never removed, so the flag stays
									// for the rest of the session under this instance's key.
									Session[SessionGridNoDistinct] = true;
								}
							}
						}

						// Add text boxes or text areas based on operatives/value sent from caller
						//
						InitializeControls(m_Form);

						// Set values in controls based on session saved values
						//
						if (Session[SessionInitialValues] != null)
						{
							SetInitialValues(m_Form);
						}
					}
					else
					{
						// Reached when the page has no form to load the control into.
						throw new ResultException("Unable to load custom control",
							new Result(32000L, ResultSeverity.Error, "Unable to load custom control. " + "Path : " + path));
					}
				}
				else
				{
					throw new ResultException("No path found for custom control",
						new Result(32009L, ResultSeverity.Error,
						"No path found for custom control"));
				}
			}
		}

		//Get Instance of this page from Query String
		private void GetInstance()
		{
			m_Instance = Request.QueryString.Get("apid");
			if (m_Instance == null || m_Instance.Length == 0)
				m_Instance = Session["Redirect-apid"] as String;
		}

		/// <summary>
		/// Walks the tree depth first, handling children before their parent; when several grids or
		/// navigation bars exist, the last one visited is kept.
		/// </summary>
		private void FormatSearchControls(System.Web.UI.Control cont)
		{
			ISearchableControl search;
			foreach (System.Web.UI.Control ctrl in cont.Controls)
			{
				if (ctrl.HasControls())
				{
					FormatSearchControls(ctrl);
				}

				search = ctrl as ISearchableControl;
				if (search != null)
				{
					// Controls directly inside a SearchRange keep their own ID; every other
					// searchable control gets its SearchPrefix prepended.
					if (!(ctrl.Parent is SearchRange))
						search.ID = search.SearchPrefix + search.ID;
				}
				else
				{
					if (ctrl is Grid)
					{
						m_FormsGrid = ctrl as Grid;
					}
                    else if (ctrl is NavigationBar)
                    {
                        m_FormsNavBar = ctrl as NavigationBar;
                    }
				}
				
				// Applies to every edit box and check box in the tree, searchable or not, so empty
				// fields and unchecked boxes are left out of prints.
				if (ctrl is EditBox)
				{
					((EditBox)ctrl).PrintWhenNull = false;
				}
				else if (ctrl is CheckBox)
				{
					((CheckBox)ctrl).PrintWhenUnchecked = false;
				}
			}
		}

		private void StoreGridInfo(Grid grid)
		{
			grid.SendSelectedRow = true;
			grid.UseBindForId = true;

			// Invisible, zero-sized and absolutely placed at the top left, it holds the grid's
			// client ID under the fixed SearchApplet.EditBoxGridName ID.
			EditBox box = new EditBox();
			box.Visible = false;
			box.ID = SearchApplet.EditBoxGridName;
			box.Style["TOP"] = "0px";
			box.Style["LEFT"] = "0px";
			box.Style["POSITION"] = "absolute";
			box.Width = new System.Web.UI.WebControls.Unit("0px");
			box.Height = new System.Web.UI.WebControls.Unit("0px");
			box.Text = grid.ClientID;
			box.DontClear = true;

			Form.Controls.Add(box);
		}

		/// <summary>
		/// Default bar with Select, Search, Print, a spacer, Clear and Cancel; only Search
		/// validates page controls, and IDs are set after each button is added.
		/// </summary>
		private void AddMenuBar()
		{
			NavigationBar menuBar = new NavigationBar();
			menuBar.Style["LEFT"] = "0";
			menuBar.Style["TOP"] = "0";

			menuBar.ID = "SearchDefaultNavBar";

			Button but;

			but = new Button();
			but.ClickRuleId = "SelectRecord";
			but.PredefinedType = Button.PredefinedButtons.SELECT;
			menuBar.AddButton(but);
			but.ID = "SearchSelectButton";


			but = new Button();
			but.ClickRuleId = "PerformSearch";
			but.PredefinedType = Button.PredefinedButtons.SEARCH;
			but.ValidatesPageControls = true;
			menuBar.AddButton(but);
			but.ID = "SearchSearchButton";

			but = new Button();
			but.PredefinedType = Button.PredefinedButtons.PRINT;
			menuBar.AddButton(but);
			but.ID = "SearchPrintButton";

			but = new Button();
			but.PredefinedType = Button.PredefinedButtons.SPACER;
			menuBar.AddButton(but);
			but.ID = "SearchSpacerButton";

			but = new Button();
			but.ClickRuleId = "ClearForm";
			but.PredefinedType = Button.PredefinedButtons.CLEAR;
			menuBar.AddButton(but);
			but.ID = "SearchClearButton";

			but = new Button();
			but.ClickRuleId = "QuitSearch";
			but.PredefinedType = Button.PredefinedButtons.CANCEL;
			menuBar.AddButton(but);
			but.ID = "SearchCloseButton";

			m_Form.Controls.Add(menuBar);
		}

		//Loops through all available ISearchableControl found on the custom search form
		private void InitializeControls(System.Web.UI.Control searchControl)
		{
			IList<ISearchableControl> foundControls = new List<ISearchableControl>();
			GetContainedValueControls(searchControl, foundControls);

			Result r = Result.Success;
			foreach (ISearchableControl control in foundControls)
			{
				// Results add up across controls; the first failure throws, and the remaining
				// controls are never initialized.
				r += control.Initialize();
				if (r.HasFailed)
					throw new ResultException(r);
			}
		}

		//Form Initial Values are only under SearchApplet when passed from Applet to current window
		private void SetInitialValues(System.Web.UI.Control searchControl)
		{
			IList<ISearchableControl> foundControls = new List<ISearchableControl>();
			GetContainedValueControls(searchControl, foundControls);

			// Gives null if the session holds some other type.
			DBOperativeCollection initialValueInfo = Session[SessionInitialValues] as DBOperativeCollection;

			IList<IDOperativeByCommonID> foundOperatives = new List<IDOperativeByCommonID>();
			GetContainedOperatives(initialValueInfo, foundOperatives);

			IList<CmdSetControlValue> commands;

			//Actually set initial values for found contained controls
			foreach (ISearchableControl control in foundControls)
			{
				// Every control is offered every operative, and each returned command is queued
				// with AddCommand.
				foreach (IDOperativeByCommonID item in foundOperatives)
				{
					commands = control.SetInitialValue(item);
					foreach (CmdSetControlValue command in commands)
					{
						AddCommand(command);
					}
				}
			}

			//Custom Search Address Popup is a special case
			//This popup allows custom search from address fields so the rule applet that is used behind
			//the scenes will have the address type passed into it.  This value has an impact on the value
			//that is returned for the address search.
			if ((m_Title == "Address Popup") && (foundOperatives.Count > 0) && 
				(!string.IsNullOrEmpty(foundOperatives[foundOperatives.Count - 1].QualifiedCommonID)) && 
				(foundOperatives[foundOperatives.Count - 1].QualifiedCommonID != "Address.Type"))
			{
				AddCommand(new CmdSetControlValue("SearchCombo_ddType", " "));
			}
		}

		/// <summary>
		/// Flattens nested collections depth first and in order, so the last entry is the last leaf
		/// operative; other operative kinds are skipped.
		/// </summary>
		private void GetContainedOperatives(DBOperativeCollection rootCollection, IList<IDOperativeByCommonID> foundOperatives)
		{
			foreach (IDOperative operative in rootCollection)
			{
				if (operative is IDOperativeByCommonID)
					foundOperatives.Add(operative as IDOperativeByCommonID);
				else if (operative is IDOpNestCollection)
					GetContainedOperatives((operative as IDOpNestCollection).Collection, foundOperatives);
			}
		}

		/// <summary>
		/// Children are added before their parent, giving the same order used by both
		/// InitializeControls and SetInitialValues.
		/// </summary>
		private void GetContainedValueControls(System.Web.UI.Control rootControl, IList<ISearchableControl> foundControls)
		{
			//This loop adds all child controls that are instances of
			//ISearchableControl to the found controls list
			foreach (System.Web.UI.Control control in rootControl.Controls)
			{
				//keep checking for children and related child controls
				if (control.HasControls())
					GetContainedValueControls(control, foundControls);

				if (control is ISearchableControl)
					foundControls.Add(control as ISearchableControl);
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Hooks Page_Load before base.OnInit so the handler is attached before the page's Load
		/// event fires.
		/// </summary>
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
