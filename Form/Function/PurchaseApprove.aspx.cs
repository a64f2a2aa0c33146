using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BBMASTER.WEB.Form.Function
{
    public partial class PurchaseApprove : Page
    {
        protected void ddlPurchaseChalanList_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void btnApprove_Click(object sender, EventArgs e)
        {
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
        }

        protected void btnDecline_Click(object sender, EventArgs e)
        {
        }

        protected void btnDelete_Click(object sender, ImageClickEventArgs e)
        {
        }

        protected void gvList_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
        }
    }
}
