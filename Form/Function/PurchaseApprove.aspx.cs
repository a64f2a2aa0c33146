using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Mono.Data.Sqlite;

namespace BBMASTER.WEB.Form.Function
{
    public partial class PurchaseApprove : Page
    {
        private readonly string connectionString = ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadPurchaseChalan();
                BindList();
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Mono's TextBox writes no value for the Number mode (nor its type, which Mono's
            // partial postback script would not post).
            txtChalanTotal.Attributes["value"] = txtChalanTotal.Text;
        }

        private void LoadPurchaseChalan()
        {
            DataTable dt = new DataTable();
            using (SqliteDataAdapter da = new SqliteDataAdapter("SELECT Id, PurchaseChalan FROM Purchase WHERE Status = 'pending' ORDER BY Id", connectionString))
            {
                da.Fill(dt);
            }
            ddlPurchaseChalanList.DataSource = dt;
            ddlPurchaseChalanList.DataTextField = "PurchaseChalan";
            ddlPurchaseChalanList.DataValueField = "Id";
            ddlPurchaseChalanList.DataBind();
            ddlPurchaseChalanList.Items.Insert(0, new ListItem("--Select Purchase Chalan--", "0"));
        }

        protected void ddlPurchaseChalanList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlPurchaseChalanList.SelectedIndex <= 0)
            {
                ClearForm();
                return;
            }
            hfId.Value = ddlPurchaseChalanList.SelectedValue;
            gvList.PageIndex = 0;
            ShowPurchase();
        }

        private void ShowPurchase()
        {
            using (SqliteConnection con = new SqliteConnection(connectionString))
            using (SqliteCommand cmd = new SqliteCommand("SELECT p.PurchaseDate, p.PurchaseChalan, s.SupplierName, p.ChalanTotal, p.Narration FROM Purchase p JOIN Supplier s ON s.Id = p.SupplierId WHERE p.Id = @Id", con))
            {
                cmd.Parameters.AddWithValue("@Id", hfId.Value);
                con.Open();
                using (SqliteDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        txtPurchaseDate.Text = dr["PurchaseDate"].ToString();
                        txtPurchaseChalan.Text = dr["PurchaseChalan"].ToString();
                        txtSupplierName.Text = dr["SupplierName"].ToString();
                        txtChalanTotal.Text = Convert.ToDecimal(dr["ChalanTotal"]).ToString("0.00", CultureInfo.InvariantCulture);
                        txtNarration.Text = dr["Narration"].ToString();
                    }
                }
            }
            BindList();
        }

        private void BindList()
        {
            DataTable dt = new DataTable();
            if (hfId.Value != "")
            {
                using (SqliteDataAdapter da = new SqliteDataAdapter("SELECT d.Id AS ID, p.BrandName, p.GroupName, p.ProductName, p.BarCode, p.ModelNo, d.UnitPrice, d.PurchaseQty, d.TotalPrice FROM PurchaseDetail d JOIN Product p ON p.Id = d.ProductId WHERE d.PurchaseId = @PurchaseId ORDER BY d.Id", connectionString))
                {
                    da.SelectCommand.Parameters.AddWithValue("@PurchaseId", hfId.Value);
                    da.Fill(dt);
                }
            }
            gvList.DataSource = dt;
            gvList.DataBind();
            // Mono's GridView starts DataItemIndex at 0 on every page: number the SL column on
            // across the pages here.
            foreach (GridViewRow row in gvList.Rows)
            {
                ((DataBoundLiteralControl)row.Cells[0].Controls[0]).SetDataBoundString(0, (gvList.PageIndex * gvList.PageSize + row.RowIndex + 1).ToString());
            }
            lblCount.Text = dt.Rows.Count == 0 ? "" : "Total Items: " + dt.Rows.Count;
            if (dt.Rows.Count > 0 && gvList.FooterRow != null)
            {
                // The chalan total under the Total Price column.
                gvList.FooterRow.Cells[9].Text = Convert.ToDecimal(dt.Compute("SUM(TotalPrice)", "")).ToString("0.00");
            }
        }

        protected void btnApprove_Click(object sender, EventArgs e)
        {
            SetStatus("approved");
        }

        protected void btnDecline_Click(object sender, EventArgs e)
        {
            SetStatus("declined");
        }

        private void SetStatus(string status)
        {
            if (hfId.Value == "")
            {
                ShowMessage("Please select a purchase chalan.");
                return;
            }
            int updated;
            // Only a chalan that is still pending: another user may have approved or declined it.
            using (SqliteConnection con = new SqliteConnection(connectionString))
            using (SqliteCommand cmd = new SqliteCommand("UPDATE Purchase SET Status = @Status, Narration = @Narration WHERE Id = @Id AND Status = 'pending'", con))
            {
                cmd.Parameters.AddWithValue("@Status", status);
                cmd.Parameters.AddWithValue("@Narration", txtNarration.Text.Trim());
                cmd.Parameters.AddWithValue("@Id", hfId.Value);
                con.Open();
                updated = cmd.ExecuteNonQuery();
            }
            LoadPurchaseChalan();
            ClearForm();
            ShowMessage(updated == 0 ? "Purchase chalan is no longer pending." : "Purchase chalan " + status + " successfully.");
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadPurchaseChalan();
            ClearForm();
        }

        protected void btnDelete_Click(object sender, ImageClickEventArgs e)
        {
            GridViewRow row = (GridViewRow)((ImageButton)sender).NamingContainer;
            using (SqliteConnection con = new SqliteConnection(connectionString))
            using (SqliteCommand cmd = new SqliteCommand("DELETE FROM PurchaseDetail WHERE Id = @Id AND PurchaseId = @PurchaseId; UPDATE Purchase SET ChalanTotal = (SELECT IFNULL(SUM(TotalPrice), 0) FROM PurchaseDetail WHERE PurchaseId = @PurchaseId) WHERE Id = @PurchaseId", con))
            {
                cmd.Parameters.AddWithValue("@Id", ((Label)row.FindControl("lblID")).Text);
                cmd.Parameters.AddWithValue("@PurchaseId", hfId.Value);
                con.Open();
                cmd.ExecuteNonQuery();
            }
            ShowPurchase();
        }

        protected void gvList_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvList.PageIndex = e.NewPageIndex;
            BindList();
        }

        private void ClearForm()
        {
            txtPurchaseDate.Text = "";
            txtPurchaseChalan.Text = "";
            txtSupplierName.Text = "";
            txtChalanTotal.Text = "";
            txtNarration.Text = "";
            hfId.Value = "";
            gvList.PageIndex = 0;
            BindList();
        }

        private void ShowMessage(string message)
        {
            ScriptManager.RegisterStartupScript(this, GetType(), "Message", "alert('" + message + "');", true);
        }
    }
}
