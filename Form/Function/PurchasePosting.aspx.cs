using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BBMASTER.WEB.Form.Function
{
    public partial class PurchasePosting : Page
    {
        protected void btnSearch_ServerClick(object sender, EventArgs e)
        {
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
        }

        protected void btnDelete_Click(object sender, ImageClickEventArgs e)
        {
        }

        protected void gvList_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
        }
    }
}
