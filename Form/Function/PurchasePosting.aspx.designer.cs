namespace BBMASTER.WEB.Form.Function {
    
    
    public partial class PurchasePosting {
        
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        
        protected global::System.Web.UI.WebControls.TextBox txtPurchaseDate;
        
        protected global::System.Web.UI.WebControls.TextBox txtPurchaseChalan;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlSupplierlist;
        
        protected global::System.Web.UI.WebControls.TextBox txtSearch;
        
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSearch;
        
        protected global::System.Web.UI.WebControls.HiddenField hfProductId;
        
        protected global::System.Web.UI.WebControls.TextBox txtProduct;
        
        protected global::System.Web.UI.WebControls.TextBox txtBrandName;
        
        protected global::System.Web.UI.WebControls.TextBox txtGroupName;
        
        protected global::System.Web.UI.WebControls.TextBox txtModelNo;
        
        protected global::System.Web.UI.WebControls.TextBox txtBarCode;
        
        protected global::System.Web.UI.WebControls.TextBox txtUnitPrice;
        
        protected global::System.Web.UI.WebControls.TextBox txtPurchaseQty;
        
        protected global::System.Web.UI.WebControls.Button btnAdd;
        
        protected global::System.Web.UI.WebControls.Button btnRefresh;
        
        protected global::System.Web.UI.WebControls.GridView gvList;
        
        protected global::System.Web.UI.WebControls.TextBox txtNarration;
        
        protected global::System.Web.UI.WebControls.Button btnSave;
        
        protected global::System.Web.UI.WebControls.Button btnClear;
        
        protected global::System.Web.UI.WebControls.HiddenField hfId;
        
        protected global::System.Web.UI.WebControls.HiddenField hfGrandTotal;
    }
}
