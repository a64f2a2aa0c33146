-- The purchase module's database (SQLite). The start command creates App_Data/BBMASTER.db
-- from this file where it is missing.

CREATE TABLE Supplier (
    Id           INTEGER PRIMARY KEY AUTOINCREMENT,
    SupplierName TEXT NOT NULL
);

CREATE TABLE Product (
    Id          INTEGER PRIMARY KEY AUTOINCREMENT,
    ProductName TEXT NOT NULL,
    BrandName   TEXT NOT NULL,
    GroupName   TEXT NOT NULL,
    ModelNo     TEXT NOT NULL,
    BarCode     TEXT NOT NULL
);

CREATE TABLE Purchase (
    Id             INTEGER PRIMARY KEY AUTOINCREMENT,
    PurchaseDate   TEXT NOT NULL,
    PurchaseChalan TEXT NOT NULL,
    SupplierId     INTEGER NOT NULL REFERENCES Supplier (Id),
    Narration      TEXT NOT NULL DEFAULT '',
    ChalanTotal    DECIMAL NOT NULL,
    Status         TEXT NOT NULL DEFAULT 'pending' CHECK (Status IN ('pending', 'approved', 'declined'))
);

CREATE TABLE PurchaseDetail (
    Id          INTEGER PRIMARY KEY AUTOINCREMENT,
    PurchaseId  INTEGER NOT NULL REFERENCES Purchase (Id),
    ProductId   INTEGER NOT NULL REFERENCES Product (Id),
    UnitPrice   DECIMAL NOT NULL,
    PurchaseQty INTEGER NOT NULL,
    TotalPrice  DECIMAL NOT NULL
);

-- Samples: the screens that keep suppliers and products are not part of this module.
INSERT INTO Supplier (SupplierName) VALUES ('Star Computers'), ('Global Tech Traders'), ('Dhaka Electronics');

INSERT INTO Product (ProductName, BrandName, GroupName, ModelNo, BarCode) VALUES
    ('Core i5 Desktop', 'Dell', 'Desktop', 'OPTIPLEX-3080', '8801000000011'),
    ('15.6" Laptop', 'HP', 'Laptop', 'PROBOOK-450', '8801000000028'),
    ('24" Monitor', 'Samsung', 'Monitor', 'S24R350', '8801000000035'),
    ('Laser Printer', 'Canon', 'Printer', 'LBP-6030', '8801000000042');
