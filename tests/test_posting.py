import datetime

from webform import add_product, open_page, query, unique

POSTING = "/Form/Function/PurchasePosting.aspx"


def search(page, code):
    return page.post(target="btnSearch", txtSearch=code)


def add_line(page, code, price, quantity):
    return search(page, code).post(button="btnAdd", txtUnitPrice=price, txtPurchaseQty=quantity)


def test_open_shows_today_and_the_suppliers(site):
    page = open_page(site, POSTING)
    assert page.field("txtPurchaseDate") == datetime.date.today().isoformat()
    suppliers = page.options[page.name("ddlSupplierlist")]
    assert suppliers[0] == ("0", "--Select Supplier--")
    assert sorted(suppliers[1:]) == sorted((str(i), n) for i, n in query("SELECT Id, SupplierName FROM Supplier"))
    assert page.grid == []


def test_search_fills_the_product_fields(site):
    product_id, model, barcode = add_product("Search Laptop")
    page = search(open_page(site, POSTING), model)
    assert page.alerts() == []
    assert [page.field(c) for c in ("hfProductId", "txtProduct", "txtBrandName", "txtGroupName", "txtModelNo",
                                    "txtBarCode")] == [str(product_id), "Search Laptop", "TestBrand", "TestGroup",
                                                       model, barcode]


def test_search_with_an_empty_box_or_an_unknown_code_says_so(site):
    _, model, _ = add_product()
    found = search(open_page(site, POSTING), model)
    for code, message in (("", "Please enter a model no or barcode."),
                          (unique("none"), "No product found with this model no or barcode.")):
        page = search(found, code)
        assert page.alerts() == [message]
        assert page.field("hfProductId") == page.field("txtProduct") == ""


def test_add_puts_a_line_and_the_totals_in_the_list(site):
    _, _, barcode = add_product("Add Monitor")
    page = add_line(open_page(site, POSTING), barcode, "1234.5", "2")
    assert page.alerts() == []
    assert page.grid[1][:5] == ["1", "Add Monitor", "2", "1,234.50", "2469.00"]
    assert page.grid[-1][:5] == ["", "Total", "2", "", "2469.00"]
    assert page.field("hfGrandTotal") == "2469.00"
    assert 'id="ctl00_MainContent_gvList_ctl02_lblID' not in page.html  # hidden column


def test_add_without_a_product_or_with_a_bad_price_or_quantity_says_so(site):
    _, _, barcode = add_product()
    page = open_page(site, POSTING)
    assert page.post(button="btnAdd", txtUnitPrice="10", txtPurchaseQty="1").alerts() == [
        "Please search a product first."]
    found = search(page, barcode)
    for price, quantity, message in (("", "1", "Please enter a unit price above zero."),
                                     ("0", "1", "Please enter a unit price above zero."),
                                     ("10", "-1", "Please enter a purchase quantity above zero."),
                                     ("10", "x", "Please enter a purchase quantity above zero.")):
        page = found.post(button="btnAdd", txtUnitPrice=price, txtPurchaseQty=quantity)
        assert page.alerts() == [message] and page.grid == []


def test_refresh_clears_the_product_and_keeps_the_lines(site):
    _, _, barcode = add_product("Kept")
    page = add_line(open_page(site, POSTING), barcode, "5", "1").post(button="btnRefresh")
    for control in ("txtSearch", "hfProductId", "txtProduct", "txtBrandName", "txtGroupName", "txtModelNo",
                    "txtBarCode", "txtUnitPrice", "txtPurchaseQty"):
        assert page.field(control) == ""
    assert page.grid[1][1] == "Kept"


def test_delete_removes_that_line_and_updates_the_totals(site):
    _, _, first = add_product("First")
    _, _, second = add_product("Second")
    page = add_line(add_line(open_page(site, POSTING), first, "10", "1"), second, "20", "3")
    page = page.post(image="gvList$ctl02$btnDelete")
    assert [row[1] for row in page.grid[1:-1]] == ["Second"]
    assert page.grid[-1][:5] == ["", "Total", "3", "", "60.00"]
    assert page.field("hfGrandTotal") == "60.00"


def test_paging_shows_the_rest_numbered_on(site):
    _, _, barcode = add_product()
    page = search(open_page(site, POSTING), barcode)
    for quantity in range(1, 12):
        page = page.post(button="btnAdd", txtUnitPrice="1", txtPurchaseQty=str(quantity))
    assert len([row for row in page.grid if row[0].isdigit()]) == 10
    page = page.post(target="gvList", argument="Page$2")
    assert [row[:3] for row in page.grid if row[0].isdigit()] == [["11", "Test Product", "11"]]


def test_save_stores_the_purchase_and_clears_the_form(site):
    product_id, _, barcode = add_product()
    chalan = unique("CH")
    page = add_line(add_line(open_page(site, POSTING), barcode, "100.25", "2"), barcode, "50", "1")
    supplier = page.options[page.name("ddlSupplierlist")][1][0]
    page = page.post(button="btnSave", txtPurchaseDate="2026-03-04", txtPurchaseChalan=chalan,
                     ddlSupplierlist=supplier, txtNarration="first lot")
    assert page.alerts() == ["Purchase chalan saved successfully."]
    (purchase_id, *stored), = query("SELECT Id, PurchaseDate, SupplierId, Narration, ChalanTotal, Status "
                                    "FROM Purchase WHERE PurchaseChalan = ?", chalan)
    assert stored == ["2026-03-04", int(supplier), "first lot", 250.5, "pending"]
    assert query("SELECT ProductId, UnitPrice, PurchaseQty, TotalPrice FROM PurchaseDetail WHERE PurchaseId = ? "
                 "ORDER BY Id", purchase_id) == [(product_id, 100.25, 2, 200.5), (product_id, 50, 1, 50)]
    assert page.grid == [] and page.field("txtPurchaseChalan") == "" and page.field("ddlSupplierlist") == "0"


def test_save_without_header_fields_or_lines_stores_nothing(site):
    _, _, barcode = add_product()
    chalan = unique("CH")
    page = open_page(site, POSTING)
    supplier = page.options[page.name("ddlSupplierlist")][1][0]
    assert page.post(button="btnSave", txtPurchaseChalan=chalan, ddlSupplierlist=supplier).alerts() == [
        "Please add at least one product."]
    page = add_line(page, barcode, "1", "1")
    for values in ({"txtPurchaseChalan": chalan}, {"ddlSupplierlist": supplier},
                   {"txtPurchaseChalan": chalan, "ddlSupplierlist": supplier, "txtPurchaseDate": ""}):
        assert page.post(button="btnSave", **values).alerts() == [
            "Please enter the purchase date, chalan no and supplier."]
    assert query("SELECT COUNT(*) FROM Purchase WHERE PurchaseChalan = ?", chalan) == [(0,)]


def test_clear_empties_the_form_and_the_lines(site):
    _, _, barcode = add_product()
    page = add_line(open_page(site, POSTING), barcode, "1", "1")
    page = page.post(button="btnClear", txtPurchaseDate="2025-01-01", txtPurchaseChalan="X", txtNarration="n")
    assert page.grid == [] and page.field("txtProduct") == "" and page.field("txtPurchaseChalan") == ""
    assert page.field("txtNarration").strip() == "" and page.field("txtPurchaseDate") == datetime.date.today().isoformat()
