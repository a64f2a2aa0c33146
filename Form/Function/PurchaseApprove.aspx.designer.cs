namespace BBMASTER.WEB.Form.Function {
    
    
    public partial class PurchaseApprove {
        
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        
        protected global::System.Web.UI.WebControls.Image Image01;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlPurchaseChalanList;
        
        protected global::System.Web.UI.WebControls.TextBox txtPurchaseDate;
        
        protected global::System.Web.UI.WebControls.TextBox txtPurchaseChalan;
        
        protected global::System.Web.UI.WebControls.TextBox txtSupplierName;
        
        protected global::System.Web.UI.WebControls.TextBox txtChalanTotal;
        
        protected global::System.Web.UI.WebControls.TextBox txtNarration;
        
        protected global::System.Web.UI.WebControls.Button btnApprove;
        
        protected global::System.Web.UI.WebControls.Button btnRefresh;
        
        protected global::System.Web.UI.WebControls.Button btnDecline;
        
        protected global::System.Web.UI.WebControls.GridView gvList;
        
        protected global::System.Web.UI.WebControls.Label lblCount;
        
        protected global::System.Web.UI.WebControls.HiddenField hfId;
    }
}
