import re
import sqlite3

from webform import DATABASE, add_product, open_page, query, unique

APPROVE = "/Form/Function/PurchaseApprove.aspx"


def add_purchase(lines=1, status="pending"):
    """Inserts a chalan of the test's own with `lines` lines (line n: quantity n at 2.50); returns
    its (id, chalan no)."""
    product_id, _, _ = add_product("Approve Item")
    chalan = unique("CH")
    with sqlite3.connect(DATABASE) as db:
        total = sum(n * 2.5 for n in range(1, lines + 1))
        purchase_id = db.execute("INSERT INTO Purchase (PurchaseDate, PurchaseChalan, SupplierId, Narration, "
                                 "ChalanTotal, Status) VALUES ('2026-05-06', ?, 1, 'as saved', ?, ?)",
                                 (chalan, total, status)).lastrowid
        for n in range(1, lines + 1):
            db.execute("INSERT INTO PurchaseDetail (PurchaseId, ProductId, UnitPrice, PurchaseQty, TotalPrice) "
                       "VALUES (?, ?, 2.5, ?, ?)", (purchase_id, product_id, n, n * 2.5))
    return purchase_id, chalan


def chalans(page):
    return page.options[page.name("ddlPurchaseChalanList")]


def pick(page, purchase_id):
    return page.post(target="ddlPurchaseChalanList", ddlPurchaseChalanList=str(purchase_id))


def count(page):
    return re.search(r'id="ctl00_MainContent_lblCount"[^>]*>([^<]*)<', page.html).group(1)


FIELDS = ("txtPurchaseDate", "txtPurchaseChalan", "txtSupplierName", "txtChalanTotal", "txtNarration", "hfId")


def test_open_lists_the_pending_chalans_only(site):
    pending_id, pending = add_purchase()
    _, approved = add_purchase(status="approved")
    page = open_page(site, APPROVE)
    assert chalans(page)[0] == ("0", "--Select Purchase Chalan--")
    assert (str(pending_id), pending) in chalans(page)
    assert approved not in [text for _, text in chalans(page)]
    assert page.grid[1] == ["No Data Found"]


def test_picking_a_chalan_shows_it_and_the_select_item_clears_it(site):
    purchase_id, chalan = add_purchase(lines=2)
    page = pick(open_page(site, APPROVE), purchase_id)
    assert [page.field(c) for c in FIELDS] == ["2026-05-06", chalan, "Star Computers", "7.50", "as saved",
                                              str(purchase_id)]
    assert page.grid[1][:4] == ["1", "TestBrand", "TestGroup", "Approve Item"]
    assert [cell[:2] for cell in page.grid[1][4:6]] == ["B-", "M-"] and page.grid[1][6:] == ["2.50", "1", "2.50"]
    assert page.grid[-1][-1] == "7.50" and count(page) == "Total Items: 2"
    page = pick(page, 0)
    assert [page.field(c) for c in FIELDS] == [""] * 6 and page.grid[1] == ["No Data Found"] and count(page) == ""


def test_a_chalan_saved_on_the_posting_page_is_approved_and_leaves_the_list(site):
    _, _, barcode = add_product()
    chalan = unique("CH")
    posting = open_page(site, "/Form/Function/PurchasePosting.aspx").post(target="btnSearch", txtSearch=barcode)
    posting = posting.post(button="btnAdd", txtUnitPrice="1234.5", txtPurchaseQty="1")
    posting.post(button="btnSave", txtPurchaseChalan=chalan, ddlSupplierlist="1")
    page = open_page(site, APPROVE)
    purchase_id = dict((text, value) for value, text in chalans(page))[chalan]
    page = pick(page, purchase_id)
    assert page.field("txtChalanTotal") == "1234.50"
    page = page.post(button="btnApprove", txtNarration="checked by store")
    assert page.alerts() == ["Purchase chalan approved successfully."]
    assert query("SELECT Status, Narration FROM Purchase WHERE Id = ?", purchase_id) == [("approved",
                                                                                          "checked by store")]
    assert chalan not in [text for _, text in chalans(page)]
    assert [page.field(c) for c in FIELDS] == [""] * 6


def test_decline_marks_the_chalan_declined(site):
    purchase_id, chalan = add_purchase()
    other = pick(open_page(site, APPROVE), purchase_id)  # a second user's page, opened before the decline
    page = pick(open_page(site, APPROVE), purchase_id).post(button="btnDecline", txtNarration="damaged")
    assert page.alerts() == ["Purchase chalan declined successfully."]
    assert query("SELECT Status, Narration FROM Purchase WHERE Id = ?", purchase_id) == [("declined", "damaged")]
    assert chalan not in [text for _, text in chalans(page)]
    page = other.post(button="btnApprove", txtNarration="late")
    assert page.alerts() == ["Purchase chalan is no longer pending."]
    assert query("SELECT Status, Narration FROM Purchase WHERE Id = ?", purchase_id) == [("declined", "damaged")]
    assert chalan not in [text for _, text in chalans(page)] and page.field("hfId") == ""


def test_approve_with_no_chalan_picked_says_so_and_changes_nothing(site):
    purchase_id, _ = add_purchase()
    page = open_page(site, APPROVE).post(button="btnApprove")
    assert page.alerts() == ["Please select a purchase chalan."]
    assert query("SELECT Status FROM Purchase WHERE Id = ?", purchase_id) == [("pending",)]


def test_refresh_loads_the_list_again_and_clears_the_form(site):
    first_id, _ = add_purchase()
    page = pick(open_page(site, APPROVE), first_id)
    later_id, later = add_purchase()
    page = page.post(button="btnRefresh")
    assert (str(later_id), later) in chalans(page)
    assert [page.field(c) for c in FIELDS] == [""] * 6 and page.grid[1] == ["No Data Found"]


def test_paging_shows_the_rest_of_a_long_chalan(site):
    purchase_id, _ = add_purchase(lines=11)
    page = pick(open_page(site, APPROVE), purchase_id)
    assert len([row for row in page.grid if row[0].isdigit()]) == 10
    page = page.post(target="gvList", argument="Page$2")
    assert [(row[0], row[7]) for row in page.grid if row[0].isdigit()] == [("11", "11")]
