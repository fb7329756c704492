/*
 * Builds an ASP.NET search page from a SchemaTable. It adds a group box of criteria controls, a
 * sortable, pageable results grid, and hidden edit boxes that carry the table name, the return
 * bind and the history-date flags. Callers set Table, CurrentUser and either Form or Controls
 * (Form wins when both are set), plus optionally SourceColumn, InitialOperative and
 * isGlobalCodeDefinition, then call CreateSearchPage; AddMenuBar writes only to Form. Layout is
 * absolute: pixel widths come from character counts, and the running heights, the ID counter and
 * the longest-title length live in fields that are never reset between calls.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Search
{

	/// <summary>
	/// This class generates a web page (a search form) based on given metadata from a XML file.
	/// For example, an XML metadata file for a search page is located in the Properties/Search/Forms/Universal.xml
	/// </summary>
	public class GenericSearchPageBuilder
	{
		/// <summary>
		/// Access IDs that CheckCodeDefinitionAccess puts into the access item when
		/// isGlobalCodeDefinition is true; a user must hold each one for the matching grid add,
		/// edit or delete capability.
		/// </summary>
		private const int CodeDefAddID = 29578;
		private const int CodeDefUpdID = 29579;
		private const int CodeDefDelID = 29580;
		private const int CodeDefViewID = 29581;	// There is no access controll for VIEW. User is allowed to look at detail window is s/he has READ access.

		/// <summary>
		/// Upper bound in pixels for a grid column, and the fallback width for grid columns and
		/// edit inputs whose schema length is zero.
		/// </summary>
		private const int MaxGridColumnSize	= 200;
		private const int NonTextControlSize = 100;


		/// <summary>
		/// Pixels per character for edit input text, grid header/text and labels; labels of at most
		/// PixelToCharLabelThreshhold characters get PixelToCharLabelPadding extra pixels in
		/// ComputeOffsets.
		/// </summary>
		private const int PixelToCharEditText	= 10;
		private const int PixelToCharGridText   = 11;
		private const int PixelToCharLabel		= 8;
		private const int PixelToCharLabelPadding = 10;
		private const int PixelToCharLabelThreshhold = 4;

		/// <summary>
		/// Bounds for criteria edit boxes: the label plus input width is capped at 300 and the
		/// input part alone is at least 25 pixels.
		/// </summary>
		private const int MaxEditBoxSize = 300;
		private const int MinEditBoxSize = 25;

		/// <summary>
		/// Layout gaps: left margin of criteria controls, vertical gap between rows, padding at the
		/// bottom of the search box, and the gap between the box and the grid (also reused as extra
		/// width for popup edit boxes).
		/// </summary>
		private const int EditLeftSeperator = 10;
		private const int EditTopSeperator = 4;
		private const int PanelBottomSeperator = 8;
		private const int GridSeperator = 30;

		/// <summary>
		/// Initial pixel height given to the results grid in CreateGrid.
		/// </summary>
		private const int GridHeight = 50;
		private const int GridWidth = 50;

		private const int PopupWidth = 600;
		private const int PopupHeight = 450;

		/// <summary>
		/// Rule IDs assigned to the grid's add, edit and delete events only when
		/// CheckCodeDefinitionAccess grants that capability.
		/// </summary>
		private const string AddRecordRule = "AddRecord";
		private const string EditRecordRule = "EditRecord";
		private const string DeleteRecordRule = "DeleteRecord";

		/// <summary>
		/// Horizontal gap between the right edge of the widest criteria control and the Effective
		/// Only checkbox.
		/// </summary>
		private const int EffectiveOnlySeperator = 75;

		/// <summary>
		/// Target for generated controls; every add checks m_Form first and falls back to
		/// m_Controls, and if both are null the control is not placed anywhere.
		/// </summary>
		protected HtmlForm m_Form;
		protected ControlCollection m_Controls;

		/// <summary>
		/// Running Y position inside the search box; it starts at the bottom padding so the first
		/// row sits 8 pixels down, and its final value becomes the box height.
		/// </summary>
		private int m_CurrentPanelHeight = PanelBottomSeperator;
		/// <summary>
		/// Running Y position on the page; starts at 0, so the search box goes at the top and the
		/// grid below it.
		/// </summary>
		private int m_CurrentPageHeight = 0;
		
		/// <summary>
		/// Suffix for generated control IDs, shared by criteria edit boxes, drop-downs, checkboxes
		/// and grid columns so their IDs differ.
		/// </summary>
		private int m_ControlCount = 1;

		private Welririx.Core.Data.SchemaTable m_Table;
		private Welririx.Core.Data.IDOperativeByCommonID m_InitialOperative;

		private string m_SourceColumn = "";

		/// <summary>
		/// Set by CheckCodeDefinitionAccess when edit access is granted; AddGridColumns then makes
		/// a column whose CommonID is CODE read-only.
		/// </summary>
		private bool m_CanEdit = false;

		private Welririx.Core.AccessControl.IAccessUser m_CurrentUser = null;
		/// <summary>
		/// The first criteria EditBox created, exposed through FirstEditBox; it is the EditBox even
		/// when a drop-down or checkbox was placed in its stead.
		/// </summary>
		private Control m_FirstControl = null;

		/// <summary>
		/// Created after the last criterion; CreateSearchPage moves it right of the widest criteria
		/// control once ComputeOffsets has run.
		/// </summary>
		private Welririx.UI.Web.Controls.CheckBox m_EffectiveCheck = null;
		/// <summary>
		/// Localized search box title, loaded once when the class is first used.
		/// </summary>
		private static string GroupBoxHeader = GenericSearchPageBuilder.PopupCriteria();
		

		/// <summary>
		/// Set during the first column scan in CreateSearchPage; both true enables code-definition
		/// editing in CreateGrid, and either one adds the hidden history box in AddSearchCriteria.
		/// </summary>
		private bool m_hasExpDate = false;
		private bool m_hasEffDate = false;

		//New parameter isGlobalCodeDefinition is used to build a codeDefAccessItem access interface in the case the current TABLE is Global Code Definition and access settings are INCOMPLETE.
		private bool m_GlobalCodeDefinition = false;

		/// <summary>
		/// Length in characters of the longest criteria label; ComputeOffsets turns it into pixels
		/// in place.
		/// </summary>
		private int m_LargestTitle = 0;

		/// <summary>
		/// Looks up the localized search criteria title into a string that starts empty.
		/// </summary>
		public static string PopupCriteria()
		{
			string resultString = "";
			Welririx.Core.ServerApplication.Strings.LoadLocalString(ref resultString, "GenericSearchPageBuilder_PopupCriteria");
			return resultString;
		}

		public Welririx.Core.Data.SchemaTable Table 
		{
			get 
			{
				return (m_Table);
			}  
			set
			{
				m_Table = value;			
			}
		}

		public Welririx.Core.Data.IDOperativeByCommonID InitialOperative
		{
			get 
			{
				return (m_InitialOperative);
			}  
			set
			{
				m_InitialOperative = value;			
			}
		}

		public HtmlForm Form
		{
			get
			{
				return (m_Form);
			}
			set
			{
				m_Form = value;
			}
		}

		public ControlCollection Controls
		{
			get
			{
				return (m_Controls);
			}
			set
			{
				m_Controls = value;
			}
		}

		public Welririx.Core.AccessControl.IAccessUser CurrentUser
		{
			get
			{
				return (m_CurrentUser);
			}
			set
			{
				m_CurrentUser = value;
			}
		}

		public string SourceColumn
		{
			get
			{
				return (m_SourceColumn);
			}
			set
			{
				m_SourceColumn = value;
			}
		}

		/// <summary>
		/// Set only by AddSearchCriteria, so it is null before CreateSearchPage runs or when no
		/// criteria columns exist.
		/// </summary>
		public Control FirstEditBox
		{
			get
			{
				return(m_FirstControl);
			}
		}

		public bool isGlobalCodeDefinition 
		{
			get { return m_GlobalCodeDefinition; }
			set { m_GlobalCodeDefinition = value; } 
		}

		/// <summary>
		/// CreateSearchPage() does most of the work inside this class.  This method generates a Search page, including a search box and a grid, given a meta data table (in XML format).
		/// For example, an XML file in Properties/Search/Forms/Universal.xml is a sample XML file that generates a search page.
		/// </summary>
		/// <exception cref="ResultException">A ResultException is thrown whenever any system error occurs in a method, or any setting property error from another class. For example, a system failure, a property that is unacceptable for a method, or a disconnectivity from a provider.  This exception is a wrapper for all similar known exceptions, including the ResultException and System.Runtime.InteropServices.COMException.</exception>
		public void CreateSearchPage()
		{
			// Steps run in order: scan columns, create the grid, resolve the moniker, build
			// criteria, build grid columns, then align and place controls. The first failed Result
			// stops the later steps and is thrown at the end.
			Welririx.Core.Result statusResult = Welririx.Core.Result.Success;
			// The same enumerator serves both passes; it is Reset before the grid-column pass.
			IDictionaryEnumerator dictEnum = m_Table.Columns.GetNameEnumerator();
			System.Collections.ArrayList arrayColumns = new ArrayList();
			
			try
			{
				// First pass records whether effective and expire date columns exist and collects
				// columns with a positive UseSearchOrder as criteria. It must precede CreateGrid,
				// which reads the two date flags.
				while(dictEnum.MoveNext() == true)
				{
					Welririx.Core.Data.SchemaColumn sColumn = (Welririx.Core.Data.SchemaColumn) dictEnum.Value;
					if(sColumn.CommonID.Equals("EffectiveDate"))
					{
						m_hasEffDate = true;
					}
					else if (sColumn.CommonID.Equals("ExpireDate"))
					{
						m_hasExpDate = true;
					}
					
					if(sColumn.UseSearchOrder > 0)
						arrayColumns.Add(sColumn);
				}
			}
			catch(System.Exception ex)
			{
				// Any exception during the scan is wrapped in a ResultException with code 32014,
				// whose message carries the table CommonID.
				string resultString = "";
				string resultText = "";
				string[] fragments = new string[1] {m_Table.CommonID.ToString()};
				Welririx.Core.ServerApplication.Strings.LoadLocalString(ref resultString, (object) null, "GenericSearchPageBuilder_BuilderError", fragments);
				Welririx.Core.ServerApplication.Strings.LoadLocalString(ref resultText, "GenericSearchPageBuilder_MetaDataError");
				throw new Welririx.Core.ResultException(resultText, new Welririx.Core.Result(32014, Welririx.Core.ResultSeverity.Error, resultString, ex));
			}

			//The following sets up the grid.
			Welririx.UI.Web.Controls.Grid searchGrid = CreateGrid();

			// CreateGrid has already appended the hidden table-name box to the page; the grid
			// itself is inserted further down only after its columns succeed.
			searchGrid.CanSort = true;
			
			string productFamilyOwner = null;
			string moniker = null;
			// The product family owner forms the first part of the moniker; if the lookup fails,
			// nothing is added and the failure is thrown at the end.
			statusResult = this.CurrentUser.GetProvider().GetSchemaLoader().GetProductFamilyOwner(m_Table.ProductFamily, ref productFamilyOwner);
			if (statusResult.IsSuccess)
			{
				//The following sets up the SEARCH CRITERIA section.
				moniker = productFamilyOwner + "." + m_Table.ProductFamily + "." + m_Table.CommonID;
				// Inserts go by index: the search box at 0 and the grid at 1, so both come before
				// controls that were already in the collection.
				int controlCounter = 0;
				Welririx.UI.Web.Controls.GroupBox searchBox = new Welririx.UI.Web.Controls.GroupBox();
				searchBox.GroupBoxTitle = GenericSearchPageBuilder.GroupBoxHeader;
				searchBox.FollowsRightEdge = true;
				searchBox.HasHeader = false;
				searchBox.Style.Add("LEFT", "0");
				searchBox.Style.Add("TOP", m_CurrentPageHeight.ToString());
				searchBox.Style.Add("POSITION", "absolute");

				if (m_Form != null)
				{
					m_Form.Controls.AddAt(controlCounter, searchBox);
				}
				else if (m_Controls != null)
				{
					m_Controls.AddAt(controlCounter, searchBox);
				}
								
				controlCounter++;
				//The actual adding of search citeria columns.  The Search box is passed in to have its controls added.
				statusResult = m_Table.LoadSearchDisplayStrings(this.CurrentUser.GetProvider().Name);
				if (statusResult.IsSuccess)
				{
					// AddSearchCriteria stacks controls top to bottom in list order, so the sort
					// decides the on-screen row order.
					arrayColumns.Sort(new SearchCiteriaColumnSort());
					statusResult = AddSearchCriteria(searchBox, arrayColumns, moniker, m_Table.CommonID);
				}

				if (statusResult.IsSuccess)
				{
					//The grid is formatted for placement and anchor
					searchBox.Height = Unit.Pixel(m_CurrentPanelHeight);
					// The box height is the final running panel height, including the bottom
					// padding; the page height then moves past the box.
					m_CurrentPageHeight = m_CurrentPageHeight + (int)searchBox.Height.Value;
					
					//The following sets up the SEARCH RESULTS Grid
					string PrimaryColumn = m_Table.PrimaryKeyColl[0].ToString();
					string ReturnColumn = this.SourceColumn;

					// Second pass chooses grid columns. It skips blank CommonIDs, then keeps the
					// first primary key column (matched by Name), the SourceColumn (matched by
					// CommonID) and any column with a positive ShowSearchOrder. Key and source
					// columns with ShowSearchOrder 0 are kept but hidden later.
					dictEnum.Reset();
					arrayColumns = new ArrayList();
					while(dictEnum.MoveNext() == true)
					{
						Welririx.Core.Data.SchemaColumn column = (Welririx.Core.Data.SchemaColumn) dictEnum.Value;
						if(column.CommonID.Trim() == "")
						{
							continue;
						}
						else if(column.Name == PrimaryColumn) 
						{
							arrayColumns.Add(column);
						}
						else if(ReturnColumn != null && column.CommonID == ReturnColumn)
						{
							arrayColumns.Add(column);
						}
						else if(column.ShowSearchOrder > 0)
						{
							arrayColumns.Add(column);
						}
					}
			
					// Grid columns appear in the order given by this sort.
					arrayColumns.Sort(new SearchGridColumnSort());
					statusResult = AddGridColumns(searchGrid, arrayColumns, moniker, m_Table.CommonID, m_Table.ProductFamily, PrimaryColumn, ReturnColumn);
					if (statusResult.IsSuccess)
					{	
						//The grid is formatted for placement and anchor
						m_CurrentPageHeight = m_CurrentPageHeight + GenericSearchPageBuilder.GridSeperator;
						// The grid top is the box bottom plus 30 pixels, e.g. a 120-pixel box puts
						// the grid at 150.
						searchGrid.Style["TOP"] = m_CurrentPageHeight.ToString();
						
						int largestContW = 0;

						// Label alignment must wait until all criteria exist; it returns the
						// widest adjusted control width, e.g. 300 gives the checkbox a LEFT of 10
						// + 300 + 75 = 385.
						ComputeOffsets(searchBox, out largestContW);

						if (m_EffectiveCheck != null)
							m_EffectiveCheck.Style["LEFT"] = (EditLeftSeperator + largestContW + GenericSearchPageBuilder.EffectiveOnlySeperator).ToString();

						//The grid is added to the page's collection of controls
						if (m_Form != null)
						{
							m_Form.Controls.AddAt(controlCounter, searchGrid);
						}
						else if (m_Controls != null)
						{
							m_Controls.AddAt(controlCounter, searchGrid);
						}

						// SearchApplet looks the grid up by this fixed ID.
						searchGrid.ID = Welririx.Search.SearchApplet.SystemSearchGridName;
					}
				}
			}
			
			// Failures from any stage, including the owner lookup, surface here as a
			// ResultException; on success the method just returns.
			if (statusResult.HasFailed)
				throw (new Welririx.Core.ResultException(statusResult));
		}

		/// <summary>
		/// Only for the moniker Welririx.Resources.Employee, this appends three fixed edit boxes:
		/// first name (300 wide), last name (293) and supervisor (160, with popup). IDs are
		/// numbered from m_ControlCount + 1, so a counter of 5 yields SearchEdit_editbox6 to 8, and
		/// the counter ends 3 higher. It sets m_LargestTitle to 10 whatever longer label was
		/// recorded before. Each box's Top is set after the height advances, so the first box lands
		/// one row below the last criterion.
		/// </summary>
		private void AddEmployeeIdentitySearchCriteria(ref Welririx.UI.Web.Controls.GroupBox box, string moniker)
		{
			if (moniker == "Welririx.Resources.Employee")
			{
				int firstControlIndex = m_ControlCount;

				while (m_ControlCount < firstControlIndex + 3)
				{
					Welririx.UI.Web.Controls.EditBox employeeBox = new Welririx.UI.Web.Controls.EditBox();
					employeeBox.ID = "SearchEdit_editbox" + (m_ControlCount+1);
					employeeBox.Moniker = moniker;
					employeeBox.MaxLength = 30;

					m_LargestTitle = 10;

					if (firstControlIndex == m_ControlCount)
					{
						employeeBox.Bind = "Employee.Contact.Identity.FirstName";
						employeeBox.LabelText = "First Name";
						employeeBox.Width = Welririx.Search.GenericSearchPageBuilder.MaxEditBoxSize;
						employeeBox.MaxLength = 30;
					}
					else if (firstControlIndex+1 == m_ControlCount)
					{
						employeeBox.Bind = "Employee.Contact.Identity.LastName";
						employeeBox.LabelText = "Last Name";
						employeeBox.Width = 293;
						employeeBox.MaxLength = 30;
					}
					else
					{
						employeeBox.HasPopupButton = true;
						employeeBox.Bind = "Employee.Supervisor.EmployeeID";
						employeeBox.LabelText = "Supervisor";
						employeeBox.Width = 160;
						employeeBox.MaxLength = 12;
					}

					m_CurrentPanelHeight += (int) employeeBox.Height.Value + EditTopSeperator;
					employeeBox.Left = EditLeftSeperator.ToString();
					employeeBox.Top = m_CurrentPanelHeight.ToString();
					box.Controls.Add(employeeBox);
				
					m_ControlCount++;	
				}
			}
		}

		/// <summary>
		/// Only for the Employee moniker, this appends four string columns. The width steps are
		/// fixed: columnWidth 30 is nonzero, so it becomes 330, which beats displayLength 110 and
		/// is over the 200 cap, so each column is 200 pixels wide.
		/// </summary>
		private void AddEmployeeIdentityGridColumns(ref Welririx.UI.Web.Controls.Grid grid, string moniker)
		{
			if (moniker == "Welririx.Resources.Employee")
			{
				for(int i = 0; i<4; i++)
				{
					Welririx.UI.Web.Controls.GridColumn newGridColumn = new Welririx.UI.Web.Controls.GridColumn();
					grid.Columns.Add(newGridColumn);
					newGridColumn.ID = "gridcolTest" + i;
					newGridColumn.Moniker = moniker;
					newGridColumn.DataType = Welririx.UI.Web.Controls.DataType.String;
					newGridColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Unformatted;

					if (i==0)
					{
						newGridColumn.Bind = "Employee.Contact.Identity.LastName";
						newGridColumn.DisplayName = "Last Name";
					}
					else if (i==1)
					{
						newGridColumn.Bind = "Employee.Contact.Identity.FirstName";
						newGridColumn.DisplayName = "First Name";
					}
					else if (i==2)
					{
						newGridColumn.Bind = "Employee.Contact.Identity.MiddleName";
						newGridColumn.DisplayName = "Middle Name";
					}
					else
					{
						newGridColumn.Bind = "Employee.Supervisor";
						newGridColumn.DisplayName = "Supervisor";
					}

					int columnWidth = 30;
					int displayLength = 110;

					if (columnWidth != 0)
					{
						columnWidth = 330;
						if (columnWidth < displayLength)
							columnWidth = displayLength;
					}
					else
					{
						if (displayLength > NonTextControlSize)
							columnWidth = displayLength;
						else
							columnWidth = NonTextControlSize;
					}

					if (columnWidth > MaxGridColumnSize)
					{
						newGridColumn.Width = Unit.Pixel(MaxGridColumnSize);
					}
					else
						newGridColumn.Width = Unit.Pixel(columnWidth);
				}
			}
		}

		/// <summary>
		/// Builds the results grid with paging, double-click selection and selected-row posting. It
		/// also appends a hidden zero-size edit box holding "ProductFamily;CommonID", and that
		/// box's ID tells SearchApplet whether code-definition editing applies. It reads
		/// m_hasEffDate and m_hasExpDate, so the column scan must come first.
		/// </summary>
		private Welririx.UI.Web.Controls.Grid CreateGrid()
		{
			Welririx.UI.Web.Controls.Grid searchGrid = new Welririx.UI.Web.Controls.Grid();
			searchGrid.OnDoubleClickRuleId = "SelectRecord";
			searchGrid.UseBindForId = true;
			searchGrid.CanPage = true;
			searchGrid.SendSelectedRow = true;

			searchGrid.FollowsBottomEdge = true;
			searchGrid.Style["LEFT"] = "0";
			searchGrid.Style["WIDTH"] = "100%";
			searchGrid.Height = Unit.Pixel(GenericSearchPageBuilder.GridHeight);

			//Set the Results label on the search form
			string resultTitle = "Results";

			// The title starts as Results before the localized lookup under the results-grid key.
			Welririx.Core.ServerApplication.Strings.LoadLocalString(ref resultTitle, (object) null, "GenericSearchPageBuilder_ResultsGridTitle");
			searchGrid.Title = resultTitle;

			//Required for Code Definition data editing
			Welririx.UI.Web.Controls.EditBox codeTable = new Welririx.UI.Web.Controls.EditBox();
			codeTable.Text = m_Table.ProductFamily + ";" + m_Table.CommonID;

			codeTable.Visible = false;
			codeTable.Style["TOP"] = "0px";
			codeTable.Style["LEFT"] = "0px";
			codeTable.Style["POSITION"] = "absolute";
			codeTable.Width = new Unit("0px");
			codeTable.Height = new Unit("0px");

			// Only tables with both effective and expire dates get access-checked add, edit and
			// delete; all others get a read-only grid.
			if ( m_hasEffDate && m_hasExpDate)
			{
				CheckCodeDefinitionAccess(searchGrid);
				codeTable.ID = Welririx.Search.SearchApplet.EditBoxCodeName;
			}
			else
			{
				searchGrid.CanAdd = false;
				searchGrid.CanEdit = false;
				searchGrid.CanDelete = false;
				codeTable.ID = Welririx.Search.SearchApplet.EditBoxCodeNameForNonCodeDef;
			}

			if (m_Form != null)
			{
				m_Form.Controls.Add(codeTable);
			}
			else if (m_Controls != null)
			{
				m_Controls.Add(codeTable);
			}

			return searchGrid;
		}

		/// <summary>
		/// Aligns input areas by widening each labelled control by the gap between its own label
		/// and the longest one, and sets a common label offset. Example: longest title 12 chars is
		/// 96 pixels with no padding (12 &gt; 4); a 150-wide control with a 5-char label (40 px)
		/// becomes 150 + 96 - 40 = 206 with offset 96. A 3-char longest title gives 24 + 10 = 34.
		/// Controls that are not IControlSize or report zero label length are left alone and not
		/// counted. m_LargestTitle holds pixels afterwards, so a second call would scale it again.
		/// </summary>
		private void ComputeOffsets(Welririx.UI.Web.Controls.GroupBox box, out int largestCont)
		{
			largestCont = 0;

			if (m_LargestTitle > 0)
			{
				int labelPadding = 0;

				if (m_LargestTitle <= PixelToCharLabelThreshhold)
				{
					labelPadding = PixelToCharLabelPadding;
				}

				m_LargestTitle = m_LargestTitle * PixelToCharLabel;
				int largestCtlLabelLen = m_LargestTitle + labelPadding;
			
				foreach (System.Web.UI.Control ctl in box.Controls)
				{
					Welririx.UI.Web.Controls.IControlSize sizedControl = ctl as Welririx.UI.Web.Controls.IControlSize;
					if (sizedControl != null)
					{
						int textLen = sizedControl.LabelTextLength * PixelToCharLabel;
						if (textLen > 0)
						{
							sizedControl.Width = Unit.Pixel((int)sizedControl.Width.Value + largestCtlLabelLen - textLen);
							sizedControl.LabelOffset = Unit.Pixel(largestCtlLabelLen);

							if (sizedControl.Width.Value > largestCont)
								largestCont = (int)sizedControl.Width.Value;
						}
					}
				}
			
				
			}
		}

		/// <summary>
		/// AddGridColumns takes in a pre-defined grid with couple default properties and a list of schema items, and adds
		/// grid columns onto grid based on those schema items.
		/// </summary>		
		private Welririx.Core.Result AddGridColumns(Welririx.UI.Web.Controls.Grid grid, System.Collections.ArrayList columns,
							string moniker, string tableName, string productFamilyName, string key, string sourceCol)
		{
			// Each schema column becomes one GridColumn, added to the grid before it is
			// configured. Its ID comes from the shared counter, except for the key column, which
			// is renamed PrimaryColumn and set as the grid key.
			Welririx.Core.Result returnStatus = Welririx.Core.Result.Success;
			int displayLength = 0;

			foreach(object ob in columns)
			{
				displayLength = 0;

				Welririx.Core.Data.SchemaColumn column = (Welririx.Core.Data.SchemaColumn) ob;
				Welririx.UI.Web.Controls.GridColumn searchColumn = new Welririx.UI.Web.Controls.GridColumn();
				grid.Columns.Add(searchColumn);
				searchColumn.ID = "gridcol" + m_ControlCount++;
				searchColumn.InternalColumnID = column.CommonID;
				searchColumn.Moniker = moniker;
					
				ApplyColumnSortOptions(column, searchColumn);

				Welririx.Core.Data.SchemaColumn returnFKeyColumn = null;
				// Foreign key columns bind through the referenced table's unique or primary
				// column. A failure stops the loop, so later columns are not added, and the status
				// is returned.
				if(column.FKey != null && column.FKey.Length > 0)
				{
					returnStatus = this.SetupGridColForeign(searchColumn, column, ref returnFKeyColumn);
					if(returnStatus.HasFailed) break;
				}
				else
				{
					searchColumn.Bind = tableName + "." + column.CommonID;
				}

				searchColumn.MaxSize = column.Length;

				if(column.DisplayTitle != null && column.DisplayTitle.Length > 0)
				{
					searchColumn.DisplayName = column.DisplayTitle;
				}
				else
				{
					searchColumn.DisplayName = column.CommonID;
				}

				// Header width in pixels, e.g. the title Name gives 4 * 11 = 44.
				displayLength = searchColumn.DisplayName.Length * PixelToCharGridText;

				// Columns with ShowSearchOrder 0 are here only as key or source column, and they
				// stay hidden.
				if(column.ShowSearchOrder == 0)
				{
					searchColumn.HideAlways = true;
				}

				if(column.Name == key)
				{
					searchColumn.ID = "PrimaryColumn";
					grid.KeyColumn = searchColumn.ID;
					searchColumn.CanUpdate = false;
					searchColumn.Required = true;
				}

				// For the SourceColumn, a hidden edit box carries its bind under SearchApplet's
				// return ID, and the grid is sorted by this column.
				if(sourceCol != null && sourceCol == column.CommonID)
				{
					Welririx.UI.Web.Controls.EditBox returnBind = new Welririx.UI.Web.Controls.EditBox();
					returnBind.Visible = false;
					returnBind.ID = Welririx.Search.SearchApplet.ReturnEditBoxColumnId;
					returnBind.Text = searchColumn.Bind;

					if (m_Form != null)
					{
						m_Form.Controls.Add(returnBind);
					}
					else if (m_Controls != null)
					{
						m_Controls.Add(returnBind);
					}
					
					grid.SortColumn = searchColumn.ID;	// This is a temporary solution to sort result grid according to the SourceColumn. This solution will be changed later.
				}

				// With edit access, the CODE column cannot be changed in the grid.
				if(m_CanEdit && column.CommonID.ToUpper() == "CODE")
				{
					searchColumn.CanUpdate = false;
				}

				// Type and format come from the referenced foreign column when there is one,
				// otherwise from the column itself.
				Welririx.Core.Data.SchemaColumn fkeyColumn = null;
				if(returnFKeyColumn != null)
				{
					fkeyColumn = returnFKeyColumn;
				}
				else
				{
					fkeyColumn = column;
				}

				//the check constraint cast must take priority over all other casts.
				if(fkeyColumn.HasCheckConstraint == true)
				{
					System.Type enumType = null;
					bool enumIsArray = false;
					
					Welririx.Core.Result codeReturn = Welririx.Core.Configuration.EnumerationUtil.GetEnumerationTypeInfo(moniker, searchColumn.Bind, ref enumType, ref enumIsArray);

					if(codeReturn.IsSuccess)
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Enumeration;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Unformatted;
					}
					else
					{
						Welririx.Core.Business.IComponent component = Welririx.Core.ServerApplication.NewComponent(moniker, CurrentUser);
						if(component != null)
						{
							object propertyValue = component.GetProperty(searchColumn.Bind);
							if(propertyValue is bool)
							{
								searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Boolean;
								searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Unformatted;
							}
						}
					}
				}
				else if(fkeyColumn.DbType != System.Data.DbType.String && fkeyColumn.DbType != System.Data.DbType.AnsiString)
				{
					searchColumn.HasPopup = true;

					if(fkeyColumn.DbType == DbType.DateTime || fkeyColumn.DbType == DbType.Date)
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Date;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.LocaleLongDate;
					}
					else if(fkeyColumn.DbType == DbType.Currency)
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Currency;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Currency;
					}
					else if(fkeyColumn.DbType == DbType.Double)
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Double;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Double;
					}
					else if(fkeyColumn.DbType == DbType.Decimal)
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Currency;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Double;
					}
					else
					{
						searchColumn.DataType = Welririx.UI.Web.Controls.DataType.Integer;
						searchColumn.Format = Welririx.UI.Web.Controls.EditBox.TextFormats.Int;
					}
				}

				// Only visible columns get a width. Example: Length 10 is 110 pixels, but the
				// title Description (11 chars) needs 121, so 121 is used. Length 25 gives 275,
				// which is capped at 200. Length 0 gives the header width or 100, whichever is
				// larger.
				if(column.ShowSearchOrder != 0)
				{
					int columnWidth = column.Length;
					if (columnWidth != 0)
					{
						columnWidth = column.Length * PixelToCharGridText;
						if (columnWidth < displayLength)
							columnWidth = displayLength;
					}
					else
					{
						if (displayLength > NonTextControlSize)
							columnWidth = displayLength;
						else
							columnWidth = NonTextControlSize;
					}

					if (columnWidth > MaxGridColumnSize)
					{
						searchColumn.Width = Unit.Pixel(MaxGridColumnSize);
					} 
					else
						searchColumn.Width = Unit.Pixel(columnWidth);
				}
			}

			// Employee identity columns are appended after all schema columns.
			AddEmployeeIdentityGridColumns(ref grid, moniker);
			
			return returnStatus;
		}
		/// <summary>
		/// Only LVARCHAR columns get a case-insensitive sort; others keep the grid column's
		/// default.
		/// </summary>
		private void ApplyColumnSortOptions(Welririx.Core.Data.SchemaColumn column, Welririx.UI.Web.Controls.GridColumn gridColumn)
		{
			if (column.DataType == "LVARCHAR")
			{
				gridColumn.SortMethod = Welririx.UI.Web.Controls.GridColumnSortMethod.AlphaCaseInSensitive;
			}
		}

		private Welririx.Core.Result AddSearchCriteria(Welririx.UI.Web.Controls.GroupBox box, System.Collections.ArrayList columns, string moniker, string tableName)
		{
			// Each criterion EditBox is placed at the running panel height, sized, and formatted;
			// check-constrained columns get a drop-down or checkbox in its place. The last column
			// also adds the employee extras and the Effective Only checkbox. With an empty list
			// none of that happens, but the history box and bottom padding are still added.
			Welririx.Core.Result returnStatus = Welririx.Core.Result.Success;
			int internalCounter = 0;

			foreach(object ob in columns)
			{
				internalCounter++;
				Welririx.Core.Data.SchemaColumn column = (Welririx.Core.Data.SchemaColumn) ob;
				Welririx.UI.Web.Controls.EditBox searchCriteria = new Welririx.UI.Web.Controls.EditBox();
				// Post-increment: the box takes the current counter and later controls see the
				// next value.
				searchCriteria.ID = "SearchEdit_editbox" + m_ControlCount++;
				searchCriteria.Moniker = moniker;
				searchCriteria.ConvertNullRecs = true;

				Welririx.Core.Data.SchemaColumn returnFKeyColumn = null;
				// A foreign key failure breaks out of the loop, so later criteria and the
				// Effective Only checkbox are not created.
				if(column.FKey != null && column.FKey.Length > 0)
				{
					returnStatus = this.SetupEditBoxForeign(searchCriteria, column, ref returnFKeyColumn);
					if(returnStatus.HasFailed) break;
				}
				else
				{
					searchCriteria.Bind = tableName + "." + column.CommonID;
				}

				// Numeric and currency types get this MaxLength replaced in SetFormatType.
				searchCriteria.MaxLength = column.Length;
				
				if(column.DisplayTitle != null && column.DisplayTitle.Length > 0)
				{
					searchCriteria.LabelText = column.DisplayTitle;
				}
				else
				{
					searchCriteria.LabelText = column.CommonID;
				}

				// Store the largest title length so that all control will start where label ends.
				if(searchCriteria.LabelText.Length > m_LargestTitle) 
					m_LargestTitle = searchCriteria.LabelText.Length;

				searchCriteria.Left = EditLeftSeperator.ToString();
				searchCriteria.Top = m_CurrentPanelHeight.ToString();

				// Converts TitleWidth from char to pixel. 
				// The constant value 8 is the client browser configuration dependent. Maybe it shouldn't be changed.
				int labelWidth = searchCriteria.LabelText.Length * PixelToCharLabel;

				// Define control size from char unit to pixel unit for each control.
				int inputWidth = column.Length;

				// Input width examples: Length 2 gives 20, raised to 25, plus a Code label (32) is
				// 57. Length 40 gives 400, so with any label the total is capped at 300. Length 0
				// gives 100.
				if (inputWidth != 0)
				{
					inputWidth = column.Length * PixelToCharEditText;
					if (inputWidth < MinEditBoxSize)
						inputWidth = MinEditBoxSize;
				}
				else
				{
					inputWidth = NonTextControlSize;
				}

				// Total width of each edit box is capped at MaxEditBoxSize.
				if (inputWidth + labelWidth > MaxEditBoxSize)
				{
					searchCriteria.Width = Unit.Pixel(MaxEditBoxSize);
				}
				else
					searchCriteria.Width = Unit.Pixel(inputWidth + labelWidth);

				Welririx.Core.Data.SchemaColumn fkeyColumn = null;
				if(returnFKeyColumn != null)
				{
					fkeyColumn = returnFKeyColumn;
				}
				else
				{
					fkeyColumn = column;
				}				

				// Runs after the cap, so popup types can end up 30 or 50 pixels wider than 300.
				SetFormatType(searchCriteria, fkeyColumn);

				// Prefills the criterion whose bind equals the initial operative's qualified ID.
				if(m_InitialOperative != null && m_InitialOperative.QualifiedCommonID == searchCriteria.Bind) 
				{
					searchCriteria.Text = m_InitialOperative.Value.ToString();
				}

				// The enumeration result is merged into returnStatus with the Result + operator;
				// the replacement control is added only when the merged status is a success, and
				// the loop goes on either way.
				if(fkeyColumn.HasCheckConstraint == true)
				{
					System.Web.UI.Control enumControl;
					returnStatus += this.CreateEnumeratedDropDownOrCheckBox(searchCriteria, out enumControl);
					if (returnStatus.IsSuccess)
						box.Controls.Add(enumControl);
				}
				else
				{
					box.Controls.Add(searchCriteria);
				}

				// True only for the last column in the list.
				if (internalCounter == columns.Count)
				{
					AddEmployeeIdentitySearchCriteria(ref box, moniker);

					//This add the Effective Only button
					this.m_EffectiveCheck = new Welririx.UI.Web.Controls.CheckBox();
					m_EffectiveCheck.Checked = true;
					m_EffectiveCheck.Style["POSITION"] = "absolute";
					m_EffectiveCheck.Style["LEFT"] = "200px";
					m_EffectiveCheck.Style["TOP"] = m_CurrentPanelHeight.ToString();
					m_EffectiveCheck.Text = "Effective Only";

					m_EffectiveCheck.ID = "ckEffectiveOnly";
					box.Controls.Add(m_EffectiveCheck);
				}

				// The row height comes from the EditBox even when a drop-down or checkbox was
				// added instead.
				m_CurrentPanelHeight = m_CurrentPanelHeight + (int) searchCriteria.Height.Value + EditTopSeperator;

				if (internalCounter == 1)
				{
					m_FirstControl = searchCriteria;
				}
			}
			{
					// Flags for SearchApplet: X or a dot for the expire date, then E or a dot for
					// the effective date, e.g. both give "XE" and only effective gives ".E".
					if (m_hasExpDate || m_hasEffDate)
					{
						Welririx.UI.Web.Controls.EditBox hasHistoryBox = new Welririx.UI.Web.Controls.EditBox();
						hasHistoryBox.Text = (m_hasExpDate ? "X" : ".") + (m_hasEffDate ? "E" : ".");
						hasHistoryBox.Visible = false;
						hasHistoryBox.ID = "ebAddDateSearch";
						box.Controls.Add(hasHistoryBox);
					}
					// Bottom padding below the last row; the running height is at least 8 here, so
					// this always adds it.
					if (m_CurrentPanelHeight > 0)
					{
						m_CurrentPanelHeight = m_CurrentPanelHeight + GenericSearchPageBuilder.PanelBottomSeperator;
					}
					return (returnStatus);
			}
		}

		/// <summary>
		/// Builds an enumerated drop-down from the template box's bind, label and position. On
		/// success it adds an empty none item, sorts and selects index 0. Result code 32020 instead
		/// yields a checkbox and is turned into success. Any other failure is returned, and control
		/// stays the template EditBox. IDs use m_ControlCount without advancing it, so after
		/// SearchEdit_editbox7 the combo is SearchCombo_editbox8.
		/// </summary>
		private Welririx.Core.Result CreateEnumeratedDropDownOrCheckBox(Welririx.UI.Web.Controls.EditBox templateControl, out System.Web.UI.Control control)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			control = templateControl;

			Welririx.UI.Web.Controls.DropDownBox ebCombobox = new Welririx.UI.Web.Controls.DropDownBox();
			ebCombobox.Moniker = templateControl.Moniker;
			ebCombobox.ID = "SearchCombo_editbox" + this.m_ControlCount;
			ebCombobox.ListBindEnum = templateControl.Bind;
			ebCombobox.Bind = templateControl.Bind;
			ebCombobox.LabelText = templateControl.LabelText;
			ebCombobox.LabelOffset = Unit.Pixel(templateControl.LabelText.Length * PixelToCharLabel);
			ebCombobox.Width = Unit.Pixel(MaxEditBoxSize);

			ebCombobox.Style["TOP"] = templateControl.Top;
			ebCombobox.Style["LEFT"] = templateControl.Left;

			result += ebCombobox.Initialize();
			if(result.IsSuccess)
			{
				Welririx.UI.Web.Controls.DropDownItem noneItem = new Welririx.UI.Web.Controls.DropDownItem("", string.Empty, (string) null);
				ebCombobox.Items.Add(noneItem);
				ebCombobox.NoneValue = noneItem;
				ebCombobox.Items.Sort();

				ebCombobox.SelectedIndex = 0;
				control = ebCombobox;
			}
			else if(result.Code == 32020)
			{
				Welririx.UI.Web.Controls.CheckBox ctlCheckbox = new Welririx.UI.Web.Controls.CheckBox();
				ctlCheckbox.Moniker = templateControl.Moniker;
				ctlCheckbox.ID = "SearchCheck_checkbox" + this.m_ControlCount;
				ctlCheckbox.Bind = templateControl.Bind;
				ctlCheckbox.Style["LEFT"] = templateControl.Left;
				// The checkbox sits 5 pixels below the running panel height rather than at the
				// template's Top.
				ctlCheckbox.Style["TOP"] = (this.m_CurrentPanelHeight + EditTopSeperator + 1).ToString();
				ctlCheckbox.Text = templateControl.LabelText;
				control = ctlCheckbox;
			
				result = Welririx.Core.Result.Success;
			}

			return result;
		}

		/// <summary>
		/// Adds a navigation bar with Select, Search, a separator, Wildcard, Clear and Cancel in
		/// that order. It uses m_Form directly, with no fallback to m_Controls.
		/// </summary>
		public void AddMenuBar()
		{
			Welririx.UI.Web.Controls.NavigationBar menuBar = new Welririx.UI.Web.Controls.NavigationBar();
			menuBar.Style["LEFT"]="0";

			Welririx.UI.Web.Controls.Button selectButton = new Welririx.UI.Web.Controls.Button();
			selectButton.ClickRuleId="SelectRecord";
			selectButton.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.Select;
			menuBar.AddButton(selectButton);

			Welririx.UI.Web.Controls.Button searchButton = new Welririx.UI.Web.Controls.Button();
			searchButton.ClickRuleId="PerformSearch";
			searchButton.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.Search;
			menuBar.AddButton(searchButton);
			Welririx.UI.Web.Controls.Button separatorButton1 = new Welririx.UI.Web.Controls.Button();
			separatorButton1.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.Separator;
			menuBar.AddButton(separatorButton1);

			Welririx.UI.Web.Controls.Button wildcardButton = new Welririx.UI.Web.Controls.Button();
			wildcardButton.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.Wildcard;
			menuBar.AddButton(wildcardButton);

			Welririx.UI.Web.Controls.Button clearButton = new Welririx.UI.Web.Controls.Button();
			clearButton.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.ClearFields;
			clearButton.ClickRuleId = "ClearForm";
			menuBar.AddButton(clearButton);
			
			Welririx.UI.Web.Controls.Button cancelButton = new Welririx.UI.Web.Controls.Button();
			cancelButton.ClickRuleId="QuitSearch";
			cancelButton.PredefinedType=Welririx.UI.Web.Controls.Button.PredefinedButtons.Cancel;
			menuBar.AddButton(cancelButton);

			m_Form.Controls.Add(menuBar);
		}

		#region SecurityCheck
		/// <summary>
		/// Sets the grid's add, edit and delete capabilities. The access item holds fixed
		/// code-definition IDs for global code definitions, or else is looked up by product family
		/// owner and table. An access value of -1 means no check; otherwise the user must hold that
		/// access. Add or edit access also enables bulk paste, and edit access sets m_CanEdit. A
		/// failed lookup, no data or a null item disables all three. The schema loader here comes
		/// from UsersDefaultProvider rather than GetProvider.
		/// </summary>
		private void CheckCodeDefinitionAccess(Welririx.UI.Web.Controls.Grid grid)
		{
			Welririx.Core.Result returnStatus = Welririx.Core.Result.NoDataFound;

			Welririx.Core.CodeDefinitionAccess.CodeDefAccessItem defaultAccessItem = null;
			Welririx.Core.Data.SchemaLoader schemaLoader = CurrentUser.UsersDefaultProvider.GetSchemaLoader();
			string productFamilyOwner = null;

			if (m_GlobalCodeDefinition == true)
			{
				defaultAccessItem = new Welririx.Core.CodeDefinitionAccess.CodeDefAccessItem();
				if(defaultAccessItem != null)
				{
					defaultAccessItem.AddAccess = CodeDefAddID;
					defaultAccessItem.EditAccess = CodeDefUpdID;
					defaultAccessItem.DeleteAccess = CodeDefDelID;

					returnStatus = Welririx.Core.Result.Success;
				}
			}
			else
			{
				returnStatus = schemaLoader.GetProductFamilyOwner(m_Table.ProductFamily, ref productFamilyOwner);
				if(returnStatus.IsSuccess)
				{
					returnStatus = Welririx.Core.ServerApplication.GetCodeDefinitionTableAccessItems(productFamilyOwner, m_Table.ProductFamily, m_Table.CommonID, ref defaultAccessItem);
				}
			}

			// The status starts as NoDataFound, so a lookup that never runs leaves all
			// capabilities off.
			if(returnStatus.IsSuccess && returnStatus.IsNoDataFound == false && defaultAccessItem != null)
			{
				if(defaultAccessItem.AddAccess == -1 || CurrentUser.HasAccess(defaultAccessItem.AddAccess) == true)
				{
					grid.CanAdd = true;
					grid.OnRowAddRuleId = Welririx.Search.GenericSearchPageBuilder.AddRecordRule;
					grid.CanBulkPaste = true;
				}
				else
					grid.CanAdd = false;

				if(defaultAccessItem.DeleteAccess == -1 || CurrentUser.HasAccess(defaultAccessItem.DeleteAccess) == true)
				{
					grid.CanDelete = true;
					grid.OnRowDeleteRuleId = Welririx.Search.GenericSearchPageBuilder.DeleteRecordRule;
				}
				else
					grid.CanDelete = false;

				if(defaultAccessItem.EditAccess == -1 || CurrentUser.HasAccess(defaultAccessItem.EditAccess) == true)
				{
					grid.CanEdit = true;
					grid.OnRowChangeRuleId = Welririx.Search.GenericSearchPageBuilder.EditRecordRule;
					this.m_CanEdit = true;
					grid.CanBulkPaste = true;
				}
				else
					grid.CanEdit = false;
			}
			else //NO DEFAULT SETTING, NO ACCESS.  This can occur for Code Tables like GISASSET.
			{
				grid.CanAdd = false;
				grid.CanDelete = false;
				grid.CanEdit = false;
			}
		}
		#endregion

		#region SchemaColumn specific functions
		/// <summary>
		/// SetFormatType sets the edit box to accept input based on the schema definition for that column.
		/// </summary>
		private Welririx.Core.Result SetFormatType(Welririx.UI.Web.Controls.EditBox ebox, Welririx.Core.Data.SchemaColumn column)
		{
			// Always returns Success. MaxLength for integers is the digit count of the type's
			// maximum minus one: Int16 32767 gives 4, Int32 2147483647 gives 9, Int64 gives 18.
			// Popup types grow by 30 pixels, DateTime by 50.
			Welririx.Core.Result returnValue = Welririx.Core.Result.Success;

			switch (column.DbType)
			{
				case DbType.Currency :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Currency;
					ebox.HasPopupButton = true;
					ebox.MaxLength = 10;
					ebox.Width = Unit.Pixel((int)ebox.Width.Value + GenericSearchPageBuilder.GridSeperator);
					break;
				case DbType.Decimal : case DbType.Double :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Double;
					ebox.HasPopupButton = true;
					ebox.MaxLength = double.MaxValue.ToString().Length - 1;
					ebox.Width = Unit.Pixel((int)ebox.Width.Value + GenericSearchPageBuilder.GridSeperator);
					break;
				case DbType.Int16 :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Int;
					ebox.MaxLength = Int16.MaxValue.ToString().Length - 1;
					break;
				case DbType.Int32 :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Int;
					ebox.MaxLength = Int32.MaxValue.ToString().Length - 1;
					break;
				case DbType.Int64 :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Int;
					ebox.MaxLength = Int64.MaxValue.ToString().Length - 1;
					break;
				case DbType.Date :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.LocaleLongDate;
					ebox.HasPopupButton = true;
					ebox.Width = Unit.Pixel((int)ebox.Width.Value + GenericSearchPageBuilder.GridSeperator);
					break;
				case DbType.DateTime :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.DateTime;
					ebox.HasPopupButton = true;
					ebox.Width = Unit.Pixel((int)ebox.Width.Value + GenericSearchPageBuilder.GridSeperator + 20);
					break;
				case DbType.Time :
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Time;
					ebox.HasPopupButton = true;
					ebox.Width = Unit.Pixel((int)ebox.Width.Value + GenericSearchPageBuilder.GridSeperator);
					break;
				default:
					ebox.FormatType = Welririx.UI.Web.Controls.EditBox.TextFormats.Unformatted;
					break;
			}

			return returnValue;
		}
		#endregion SchemaColumn specific functions

		#region Foreign Key Methods
		/// <summary>
		/// SetupGridColForeign sets a GridColumn's type to foreign key for popping up
		/// </summary>
		private Welririx.Core.Result SetupGridColForeign(Welririx.UI.Web.Controls.GridColumn gridCol, Welririx.Core.Data.SchemaColumn column, ref Welririx.Core.Data.SchemaColumn foreignKeyColumn)
		{
			// Marks the column as a popup, then takes its bind from GetForeignKeyBind, which is
			// null when that lookup fails.
			Welririx.Core.Result returnStatus = Welririx.Core.Result.Success;

			gridCol.HasPopup = true;
			string Bind = null;
			returnStatus = this.GetForeignKeyBind(column, out Bind, ref foreignKeyColumn);
			gridCol.Bind = Bind;

			return returnStatus;
		}

		/// <summary>
		/// SetupEditBoxForeign sets an EditBox's type to foreign key for popping up
		/// </summary>
		private Welririx.Core.Result SetupEditBoxForeign(Welririx.UI.Web.Controls.EditBox ebox, Welririx.Core.Data.SchemaColumn column, ref Welririx.Core.Data.SchemaColumn foreignKeyColumn)
		{
			// Same as the grid version but for an edit box: adds the popup button and takes the
			// bind from GetForeignKeyBind, null on failure.
			Welririx.Core.Result returnStatus = Welririx.Core.Result.Success;
			
			ebox.HasPopupButton = true;
			string Bind = null;
			returnStatus = this.GetForeignKeyBind(column, out Bind, ref foreignKeyColumn);
			ebox.Bind = Bind;

			return returnStatus;
		}

		/// <summary>
		/// GetForeignKeyBind retrieves binding for a foreign key of a column
		/// </summary>
		private Welririx.Core.Result GetForeignKeyBind(Welririx.Core.Data.SchemaColumn column, out string bind, ref Welririx.Core.Data.SchemaColumn foreignKeyColumn)
		{
			// FKeyAsCommonID is split at its last dot into family and table, e.g. A.B.Table gives
			// family A.B and table Table; it must contain a dot or Substring throws. The target
			// column is the single UNIQUE column, or else the last PRIMARY column seen. The bind
			// is current table, this column and target column, e.g. Order.CustomerID.Code. With no
			// usable column, an error Result with code 0 and a localized message is returned.
			Welririx.Core.Result returnStatus = Welririx.Core.Result.Success;
			bind = null;

			//We need to get back to the original transaction of the Provider and search from there...
			//That way we aren't getting Propel stuff that would fail (abstract primaries)
			string foreignFamily = (column.FKeyAsCommonID.Substring(0, column.FKeyAsCommonID.LastIndexOf("."))); 
			string foreignCommonID = (column.FKeyAsCommonID.Substring(column.FKeyAsCommonID.LastIndexOf(".")+1));
			Welririx.Core.Data.SchemaTable returnTableSchema = null;

			returnStatus = this.CurrentUser.GetProvider().GetSchemaLoader().GetTableInfo(foreignFamily, foreignCommonID, out returnTableSchema);			

			if (returnStatus.IsSuccess)
			{
				IDictionaryEnumerator searchEnum = returnTableSchema.Columns.GetNameEnumerator();
				Welririx.Core.Data.SchemaColumn uniqueColumn = null;
				int numUniqueColumnFound = 0;
				Welririx.Core.Data.SchemaColumn primaryKeyColumn = null;

				while(searchEnum.MoveNext() == true)
				{
					Welririx.Core.Data.SchemaColumn foreignColumn = (Welririx.Core.Data.SchemaColumn) searchEnum.Value;
					if(foreignColumn.Key == "UNIQUE") //I can't use Welririx.Data.SchemaColumn.KEY_UNIQUE, which contains "0X0008" because of pound sign escape character
					{
						uniqueColumn = foreignColumn;
						numUniqueColumnFound++;
					}
					else if (foreignColumn.Key == "PRIMARY") //see above
					{
						primaryKeyColumn = foreignColumn;
					}
				}

				//If there was only 1 unique key and nothing else, or if there was a primary key, then those options are prefered
				//so the inversion of the condition would make it unprefered.
				if (numUniqueColumnFound == 0 || numUniqueColumnFound > 1)
				{
					// With zero or several unique columns, the primary key is used, which may be
					// null.
					uniqueColumn = primaryKeyColumn;
				}

				if(uniqueColumn != null)
				{
				
					bind = m_Table.CommonID + "." + column.CommonID + "." + uniqueColumn.CommonID;

				}
				else
				{
					string resultString = "";
					string[] fragments = new string[1] {column.CommonID};
					Welririx.Core.ServerApplication.Strings.LoadLocalString(ref resultString, (object) null, "GenericSearchPageBuilder_ForeignKeyColumn", fragments);
					returnStatus = new Welririx.Core.Result(0, Welririx.Core.ResultSeverity.Error, resultString);
				}
			}

			return returnStatus;
		}
		#endregion
	}
}
