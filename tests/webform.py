"""Opens a Web Forms page and posts it back the way a browser does."""
import html
import os
import re
import sqlite3
import urllib.parse
import urllib.request
import uuid
from html.parser import HTMLParser

DATABASE = os.path.join(os.path.dirname(os.path.dirname(os.path.abspath(__file__))), "App_Data", "BBMASTER.db")


class _Form(HTMLParser):
    """Collects the values that a browser would post: inputs, selects and textareas."""

    def __init__(self):
        super().__init__()
        self.fields, self.options, self.grid = {}, {}, []
        self._select = self._textarea = None
        self._tables = 0  # depth inside the gvList table

    def handle_starttag(self, tag, attrs):
        a = dict(attrs)
        name = a.get("name")
        if tag == "table" and (self._tables or a.get("id") == "ctl00_MainContent_gvList"):
            self._tables += 1
        elif self._tables == 1 and tag == "tr":
            self.grid.append([])
        elif self._tables == 1 and tag in ("td", "th"):
            self.grid[-1].append("")
        if tag == "input" and name and a.get("type") not in ("submit", "image", "button"):
            self.fields[name] = a.get("value") or ""
        elif tag == "select":
            self._select = name
            self.options[name] = []
        elif tag == "option" and self._select:
            self.options[self._select].append((a.get("value"), None))
            if "selected" in a or self._select not in self.fields:
                self.fields[self._select] = a.get("value")
        elif tag == "textarea":
            self._textarea = name
            self.fields[name] = ""

    def handle_data(self, data):
        if self._tables and self.grid and self.grid[-1]:
            self.grid[-1][-1] = (self.grid[-1][-1] + " " + data.strip()).strip()
        if self._textarea:
            self.fields[self._textarea] += data
        elif self._select and self.options[self._select] and self.options[self._select][-1][1] is None:
            value, _ = self.options[self._select][-1]
            self.options[self._select][-1] = (value, data.strip())

    def handle_endtag(self, tag):
        if tag == "table" and self._tables:
            self._tables -= 1
        if tag == "select":
            self._select = None
        elif tag == "textarea":
            # The browser drops the line break that starts a textarea's text.
            value = self.fields[self._textarea]
            self.fields[self._textarea] = value[2:] if value.startswith("\r\n") else value[value.startswith("\n"):]
            self._textarea = None


class Page:
    def __init__(self, url, body):
        self.url, self.html = url, body
        form = _Form()
        form.feed(body)
        self.fields, self.options = form.fields, form.options
        # The rows of gvList, each a list of its cells' texts (hidden columns are not rendered).
        self.grid = form.grid

    def field(self, control):
        """The value of the control whose ID is given (ctl00$MainContent$ID)."""
        return self.fields[self.name(control)]

    @staticmethod
    def name(control):
        return "ctl00$MainContent$" + control

    def alerts(self):
        return [html.unescape(m) for m in re.findall(r"alert\('((?:[^'\\]|\\.)*)'\)", self.html)]

    def post(self, button=None, target=None, argument="", image=None, **values):
        """Posts the form back with the given control values, pressing a button or an image button,
        or raising __EVENTTARGET with __EVENTARGUMENT for a control (each given by its ID below
        MainContent)."""
        data = dict(self.fields)
        data.update({self.name(k): v for k, v in values.items()})
        if button:
            data[self.name(button)] = button
        if image:
            data[self.name(image) + ".x"] = data[self.name(image) + ".y"] = "1"
        if target:
            data["__EVENTTARGET"], data["__EVENTARGUMENT"] = self.name(target), argument
        return _request(self.url, urllib.parse.urlencode(data).encode())


def _request(url, data=None):
    with urllib.request.urlopen(url, data, timeout=60) as response:
        return Page(url, response.read().decode("utf-8"))


def open_page(base, path):
    return _request(base + path)


def query(sql, *args):
    with sqlite3.connect(DATABASE) as db:
        return db.execute(sql, args).fetchall()


def unique(prefix):
    return "%s-%s" % (prefix, uuid.uuid4().hex[:10])


def add_product(name="Test Product"):
    """Inserts a product of the test's own; returns its (id, model no, barcode)."""
    model, barcode = unique("M"), unique("B")
    with sqlite3.connect(DATABASE) as db:
        cur = db.execute("INSERT INTO Product (ProductName, BrandName, GroupName, ModelNo, BarCode) "
                         "VALUES (?, 'TestBrand', 'TestGroup', ?, ?)", (name, model, barcode))
        return cur.lastrowid, model, barcode
