/*
 * Builds a purchase chalan in three steps: btnSearch finds one product by model no or barcode and
 * stores its id in hfProductId, btnAdd then prices that product and adds it as a line to the Lines
 * table held in view state, and btnSave writes the whole chalan to SQLite. After every change to
 * the lines, BindList rebinds the paged grid and recomputes the grand total and footer. Save
 * inserts one pending Purchase row and one PurchaseDetail row per line inside a single
 * transaction, and ClearForm resets the header fields, the product fields and the view state
 * table.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Mono.Data.Sqlite;

namespace BBMASTER.WEB.Form.Function
{
    public partial class PurchasePosting : Page
    {
        /// <summary>
        /// Read when each page instance is created, so a missing "DefaultConnection" entry fails
        /// with a NullReferenceException before any handler runs.
        /// </summary>
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;

        // The chalan's lines, kept in view state across postbacks until Save.
        private DataTable Lines
        {
            get
            {
                // Built on first access and stored at once, so later accesses in the same request
                // return this same instance and their changes reach view state. The ID column
                // numbers lines within this table and is not a database key.
                DataTable dt = ViewState["Lines"] as DataTable;
                if (dt == null)
                {
                    dt = new DataTable("Lines");
                    dt.Columns.Add("ID", typeof(int));
                    dt.Columns.Add("ProductId", typeof(int));
                    dt.Columns.Add("ProductName", typeof(string));
                    dt.Columns.Add("Quantity", typeof(int));
                    dt.Columns.Add("UnitPrice", typeof(decimal));
                    dt.Columns.Add("TotalPrice", typeof(decimal));
                    ViewState["Lines"] = dt;
                }
                return dt;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Uses the same yyyy-MM-dd pattern that btnSave_Click requires in TryParseExact.
                txtPurchaseDate.Text = DateTime.Today.ToString("yyyy-MM-dd");
                LoadSupplier();
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Mono's TextBox writes no value for the Date and Number modes (nor their type, which
            // Mono's partial postback script would not post).
            foreach (TextBox box in new[] { txtPurchaseDate, txtUnitPrice, txtPurchaseQty })
            {
                box.Attributes["value"] = box.Text;
            }
        }

        private void LoadSupplier()
        {
            DataTable dt = new DataTable();
            using (SqliteDataAdapter da = new SqliteDataAdapter("SELECT Id, SupplierName FROM Supplier ORDER BY SupplierName", connectionString))
            {
                da.Fill(dt);
            }
            ddlSupplierlist.DataSource = dt;
            ddlSupplierlist.DataTextField = "SupplierName";
            ddlSupplierlist.DataValueField = "Id";
            ddlSupplierlist.DataBind();
            // The placeholder sits at index 0 with value "0", and btnSave_Click treats
            // SelectedIndex <= 0 as no supplier chosen.
            ddlSupplierlist.Items.Insert(0, new ListItem("--Select Supplier--", "0"));
        }

        protected void btnSearch_ServerClick(object sender, EventArgs e)
        {
            // Clearing first means a failed search leaves hfProductId empty, so btnAdd_Click
            // refuses to add a line.
            ClearProduct();
            if (txtSearch.Text.Trim() == "")
            {
                ShowMessage("Please enter a model no or barcode.");
                return;
            }
            using (SqliteConnection con = new SqliteConnection(connectionString))
            using (SqliteCommand cmd = new SqliteCommand("SELECT Id, ProductName, BrandName, GroupName, ModelNo, BarCode FROM Product WHERE ModelNo = @Code OR BarCode = @Code", con))
            {
                cmd.Parameters.AddWithValue("@Code", txtSearch.Text.Trim());
                con.Open();
                using (SqliteDataReader dr = cmd.ExecuteReader())
                {
                    // Only the first matching row is read when several products share the code.
                    if (!dr.Read())
                    {
                        ShowMessage("No product found with this model no or barcode.");
                        return;
                    }
                    hfProductId.Value = dr["Id"].ToString();
                    txtProduct.Text = dr["ProductName"].ToString();
                    txtBrandName.Text = dr["BrandName"].ToString();
                    txtGroupName.Text = dr["GroupName"].ToString();
                    txtModelNo.Text = dr["ModelNo"].ToString();
                    txtBarCode.Text = dr["BarCode"].ToString();
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            decimal unitPrice;
            int quantity;
            if (hfProductId.Value == "")
            {
                ShowMessage("Please search a product first.");
                return;
            }
            // With invariant culture and NumberStyles.Number, "1,250.50" parses as 1250.50,
            // because the comma is read as a thousands separator.
            if (!decimal.TryParse(txtUnitPrice.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out unitPrice) || unitPrice <= 0)
            {
                ShowMessage("Please enter a unit price above zero.");
                return;
            }
            if (!int.TryParse(txtPurchaseQty.Text, out quantity) || quantity <= 0)
            {
                ShowMessage("Please enter a purchase quantity above zero.");
                return;
            }
            DataTable dt = Lines;
            int id = dt.Rows.Count == 0 ? 1 : (int)dt.Compute("MAX(ID)", "") + 1;
            // The line total is fixed when the line is added, for example 3 × 12.50 = 37.50, and
            // both the grid total and the saved ChalanTotal sum these stored values.
            dt.Rows.Add(id, int.Parse(hfProductId.Value), txtProduct.Text, quantity, unitPrice, quantity * unitPrice);
            BindList();
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            txtSearch.Text = "";
            ClearProduct();
            txtUnitPrice.Text = "";
            txtPurchaseQty.Text = "";
        }

        protected void btnDelete_Click(object sender, ImageClickEventArgs e)
        {
            // The image button's naming container is its grid row, whose lblID label shows the
            // line's ID.
            GridViewRow row = (GridViewRow)((ImageButton)sender).NamingContainer;
            string id = ((Label)row.FindControl("lblID")).Text;
            DataTable dt = Lines;
            // Walks the rows backwards so that RemoveAt does not shift a row that has not been
            // checked yet.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                if (dt.Rows[i]["ID"].ToString() == id)
                {
                    dt.Rows.RemoveAt(i);
                }
            }
            BindList();
        }

        protected void gvList_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The page is rebuilt from the view state table, not from the database.
            gvList.PageIndex = e.NewPageIndex;
            BindList();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            DateTime purchaseDate;
            DataTable dt = Lines;
            // The date, chalan no and supplier are checked together and share one message.
            if (!DateTime.TryParseExact(txtPurchaseDate.Text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out purchaseDate)
                || txtPurchaseChalan.Text.Trim() == "" || ddlSupplierlist.SelectedIndex <= 0)
            {
                ShowMessage("Please enter the purchase date, chalan no and supplier.");
                return;
            }
            if (dt.Rows.Count == 0)
            {
                ShowMessage("Please add at least one product.");
                return;
            }
            using (SqliteConnection con = new SqliteConnection(connectionString))
            {
                con.Open();
                using (SqliteTransaction tran = con.BeginTransaction())
                {
                    // The INSERT and the SELECT run as one command on the same connection, so
                    // ExecuteScalar returns last_insert_rowid(), which is the new Purchase row's
                    // id. That id links each detail row below.
                    SqliteCommand cmd = new SqliteCommand("INSERT INTO Purchase (PurchaseDate, PurchaseChalan, SupplierId, Narration, ChalanTotal, Status) VALUES (@PurchaseDate, @PurchaseChalan, @SupplierId, @Narration, @ChalanTotal, 'pending'); SELECT last_insert_rowid();", con, tran);
                    cmd.Parameters.AddWithValue("@PurchaseDate", purchaseDate.ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@PurchaseChalan", txtPurchaseChalan.Text.Trim());
                    cmd.Parameters.AddWithValue("@SupplierId", int.Parse(ddlSupplierlist.SelectedValue));
                    cmd.Parameters.AddWithValue("@Narration", txtNarration.Text.Trim());
                    // The chalan total is the sum of the stored line totals.
                    cmd.Parameters.AddWithValue("@ChalanTotal", dt.Compute("SUM(TotalPrice)", ""));
                    object purchaseId = cmd.ExecuteScalar();
                    foreach (DataRow row in dt.Rows)
                    {
                        cmd = new SqliteCommand("INSERT INTO PurchaseDetail (PurchaseId, ProductId, UnitPrice, PurchaseQty, TotalPrice) VALUES (@PurchaseId, @ProductId, @UnitPrice, @PurchaseQty, @TotalPrice)", con, tran);
                        cmd.Parameters.AddWithValue("@PurchaseId", purchaseId);
                        cmd.Parameters.AddWithValue("@ProductId", row["ProductId"]);
                        cmd.Parameters.AddWithValue("@UnitPrice", row["UnitPrice"]);
                        cmd.Parameters.AddWithValue("@PurchaseQty", row["Quantity"]);
                        cmd.Parameters.AddWithValue("@TotalPrice", row["TotalPrice"]);
                        cmd.ExecuteNonQuery();
                    }
                    // If any insert throws, Commit is never reached and disposing the uncommitted
                    // transaction rolls it back. ClearForm is also skipped in that case, so the
                    // lines stay on the page.
                    tran.Commit();
                }
            }
            ClearForm();
            ShowMessage("Purchase chalan saved successfully.");
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            ClearForm();
        }

        private void BindList()
        {
            DataTable dt = Lines;
            // Stores the table back under its view state key before binding.
            ViewState["Lines"] = dt;
            gvList.DataSource = dt;
            gvList.DataBind();
            // Mono's GridView starts DataItemIndex at 0 on every page: number the SL column on
            // across the pages here.
            foreach (GridViewRow row in gvList.Rows)
            {
                ((DataBoundLiteralControl)row.Cells[0].Controls[0]).SetDataBoundString(0, (gvList.PageIndex * gvList.PageSize + row.RowIndex + 1).ToString());
            }
            // Over an empty table, SUM returns DBNull, which cannot be cast to decimal, so the
            // empty case is handled before calling Compute.
            decimal grandTotal = dt.Rows.Count == 0 ? 0 : (decimal)dt.Compute("SUM(TotalPrice)", "");
            // The hidden field is always written with a dot as the decimal separator, while the
            // footer below is formatted in the current culture.
            hfGrandTotal.Value = grandTotal.ToString("0.00", CultureInfo.InvariantCulture);
            // The footer cells are written only when the grid has a footer row.
            if (gvList.FooterRow != null)
            {
                // Footer cells under the Product Name, Quantity and Total columns.
                gvList.FooterRow.Cells[3].Text = "Total";
                gvList.FooterRow.Cells[4].Text = dt.Compute("SUM(Quantity)", "").ToString();
                gvList.FooterRow.Cells[6].Text = grandTotal.ToString("0.00");
            }
        }

        private void ClearProduct()
        {
            hfProductId.Value = "";
            txtProduct.Text = "";
            txtBrandName.Text = "";
            txtGroupName.Text = "";
            txtModelNo.Text = "";
            txtBarCode.Text = "";
        }

        private void ClearForm()
        {
            // Reuses the refresh handler to clear the search box, the product fields, the price
            // and the quantity; that handler ignores its sender.
            btnRefresh_Click(null, EventArgs.Empty);
            txtPurchaseDate.Text = DateTime.Today.ToString("yyyy-MM-dd");
            txtPurchaseChalan.Text = "";
            ddlSupplierlist.SelectedIndex = 0;
            txtNarration.Text = "";
            // With the entry nulled, the next read of Lines builds a fresh empty table, so the
            // BindList call below shows an empty grid with a 0.00 total.
            ViewState["Lines"] = null;
            gvList.PageIndex = 0;
            BindList();
        }

        private void ShowMessage(string message)
        {
            // Every call uses the fixed key "Message", and the ScriptManager ignores a second
            // registration under the same type and key, so only one alert per response is shown.
            ScriptManager.RegisterStartupScript(this, GetType(), "Message", "alert('" + message + "');", true);
        }
    }
}
