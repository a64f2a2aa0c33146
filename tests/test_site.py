import os
import signal
import socket
import time

from conftest import started_site
from webform import open_page

POSTING = "/Form/Function/PurchasePosting.aspx"
APPROVE = "/Form/Function/PurchaseApprove.aspx"


def test_both_pages_open_with_their_controls_and_labels(site):
    posting = open_page(site, POSTING)
    for control in ("txtPurchaseDate", "txtPurchaseChalan", "ddlSupplierlist", "txtSearch", "txtProduct",
                    "txtUnitPrice", "txtPurchaseQty", "txtNarration", "hfGrandTotal"):
        assert 'name="%s"' % posting.name(control) in posting.html
    for label in ("Purchase Date", "Purchase Chalan No", "Supplier", "Search Product", "Brand Name",
                  "Category Name", "Model No", "Barcode", "Unit Price", "Purchase Quantity", "Narration"):
        assert "<label>%s</label>" % label in posting.html
    assert 'value="Save"' in posting.html and 'value="Add"' in posting.html

    approve = open_page(site, APPROVE)
    for control in ("ddlPurchaseChalanList", "txtPurchaseDate", "txtSupplierName", "txtChalanTotal", "hfId"):
        assert 'name="%s"' % approve.name(control) in approve.html
    for label in ("Pending Purchase Chalan", "Purchase Date", "Supplier Name", "Chalan Total", "Narration"):
        assert "<label>%s</label>" % label in approve.html
    assert 'value="Approve"' in approve.html and 'value="Decline"' in approve.html


def test_ctrl_c_stops_both_servers():
    with started_site() as (start, _, env):
        os.killpg(start.pid, signal.SIGINT)  # Ctrl-C reaches the terminal's whole process group
        start.wait(timeout=30)
        deadline = time.time() + 20
        for port in (env["PORT"], env["FCGI_PORT"]):
            while True:
                try:
                    socket.create_connection(("127.0.0.1", int(port)), timeout=5).close()
                except ConnectionRefusedError:
                    break
                assert time.time() < deadline, "port %s still served" % port
                time.sleep(0.5)
