-- The e-invoice database that NotifierService (Egypt) and EInvoiceSystemForm (Syria) read and write,
-- in its plainest working form: company settings, customers, materials, bills with their lines, the
-- integration log, and the two procedures that list the bills still to send. Sample rows for one company.
CREATE TABLE mnrFileinfo (ID int PRIMARY KEY, Type nvarchar(100) NOT NULL, Value nvarchar(500))
GO
CREATE TABLE mnrCust (ID uniqueidentifier PRIMARY KEY, Number int, Name nvarchar(250), Country nvarchar(100), City nvarchar(100),
    Street nvarchar(250), BuildingNumber nvarchar(50), Notes nvarchar(500), ActivityType int, TaxNum nvarchar(50))
GO
CREATE TABLE mnrMat (ID uniqueidentifier PRIMARY KEY, Code nvarchar(50), Name nvarchar(250), Unit nvarchar(20),
    TaxType nvarchar(20), TaxCode nvarchar(20), Status nvarchar(20), Spec nvarchar(20),
    Origin nvarchar(50), Size nvarchar(50), Color nvarchar(50), Model nvarchar(50), Vendor nvarchar(50), Location nvarchar(50),
    Shasseh nvarchar(50), Producer nvarchar(50), Quality nvarchar(50), Brand nvarchar(50), Provenance nvarchar(50),
    OldCode nvarchar(50), NewCode nvarchar(50))
GO
CREATE TABLE mnrBill (ID uniqueidentifier PRIMARY KEY, Number int, CustID uniqueidentifier, Date datetime, DocumentType nvarchar(5),
    CurrencyIsoCode nvarchar(3), CurrencyVal float, TotalItem float, TotalItemDisc float, TotalDisc float, VAT float,
    ReceiptType nvarchar(5), PaymentMethod nvarchar(5), QrCode nvarchar(100), EFaturaNumber nvarchar(max))
GO
CREATE TABLE mnrBillItem (ID uniqueidentifier PRIMARY KEY, BillID uniqueidentifier, Number int, MatID uniqueidentifier,
    Qty float, Price float, Disc float, VATRatio float)
GO
CREATE TABLE mnrBillIntegration (ID uniqueidentifier PRIMARY KEY, Number int, BillID uniqueidentifier, Date datetime,
    SystemFlag int, Status int, BillApiResponse nvarchar(max), StatusResponse nvarchar(100), Notes nvarchar(100), Response nvarchar(max))
GO
-- Bills not yet sent to ETA (SystemFlag 3), or found Invalid; a refused one (Status 0) is not sent again: result set 1 the bills (type B: invoice, P: receipt), 2 their lines.
CREATE PROCEDURE mnrPrcEgyptianIntGetBills @DateStartSync nvarchar(20), @MatDefaultUnit nvarchar(20) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CASE WHEN c.ActivityType = 0 OR COALESCE(c.TaxNum, '') = '' THEN 'P' ELSE 'B' END AS type,
        b.ID AS BillID, b.Number AS BNumber, b.DocumentType AS documentType, c.Country AS governate, c.City AS regionCity,
        c.Street AS street, c.BuildingNumber, c.Notes AS additionalInformation, c.Name AS name, c.TaxNum AS id,
        b.TotalItem AS BTotalItem, b.TotalItemDisc AS BTotalItemDisc, b.TotalItem - b.TotalItemDisc AS BNetAmount,
        b.TotalDisc AS BTotalDisc, b.TotalItem - b.TotalItemDisc + b.VAT - b.TotalDisc AS BTotal,
        b.CurrencyIsoCode, b.ReceiptType, b.PaymentMethod AS paymentMethod
    FROM mnrBill b JOIN mnrCust c ON c.ID = b.CustID
    WHERE b.Date >= @DateStartSync
        AND NOT EXISTS (SELECT 1 FROM mnrBillIntegration i WHERE i.BillID = b.ID AND i.SystemFlag = 3 AND i.Status IN (0, 1, 3, 4))
    ORDER BY b.Number;
    SELECT CASE WHEN c.ActivityType = 0 OR COALESCE(c.TaxNum, '') = '' THEN 'P' ELSE 'B' END AS type,
        b.ID AS BillID, m.Name AS MatName, COALESCE(m.Unit, @MatDefaultUnit) AS Unit, m.Code AS mtCode,
        bi.Qty AS biQty, bi.Price AS biPrice, b.CurrencyIsoCode AS matCurrencyIsoCode, bi.Price * b.CurrencyVal AS amountEGP,
        bi.Price AS amountSold, b.CurrencyVal AS currencyExchangeRate, bi.Qty * bi.Price AS biTotalItem, bi.Disc AS biDisc,
        bi.Qty * bi.Price - bi.Disc AS biNetTotal, (bi.Qty * bi.Price - bi.Disc) * (100 + bi.VATRatio) / 100 AS biTotal,
        m.Origin AS mtOrigin, m.Size AS mtSize, m.Color AS mtColor, m.Model AS mtModel, m.Vendor AS mtVendor,
        m.Location AS mtLocation, m.Shasseh AS mtShasseh, m.Producer AS mtProducer, m.Quality AS mtQuality, m.Brand AS mtBrand,
        m.Provenance AS mtProvenance, m.OldCode AS mtOldCode, m.NewCode AS mtNewCode, m.TaxType, m.TaxCode,
        m.Status AS mtStatus, m.Spec AS mtSpec, (bi.Qty * bi.Price - bi.Disc) * bi.VATRatio / 100 AS biVAT, bi.VATRatio AS biVATRatio
    FROM mnrBillItem bi JOIN mnrBill b ON b.ID = bi.BillID JOIN mnrCust c ON c.ID = b.CustID JOIN mnrMat m ON m.ID = bi.MatID
    WHERE b.Date >= @DateStartSync
        AND NOT EXISTS (SELECT 1 FROM mnrBillIntegration i WHERE i.BillID = b.ID AND i.SystemFlag = 3 AND i.Status IN (0, 1, 3, 4))
    ORDER BY b.Number, bi.Number;
END
GO
-- Bills not yet accepted by the Syrian tax system (SystemFlag 4).
CREATE PROCEDURE mnrPrcSyrianGetBills @DateStartSync datetime
AS
BEGIN
    SET NOCOUNT ON;
    SELECT b.ID AS BillID, b.QrCode, b.Number AS BillNumber, b.TotalItem, b.Date AS TimeIn, b.CurrencyIsoCode AS ISOCode
    FROM mnrBill b
    WHERE b.Date >= @DateStartSync
        AND NOT EXISTS (SELECT 1 FROM mnrBillIntegration i WHERE i.BillID = b.ID AND i.SystemFlag = 4 AND i.Status = 1)
    ORDER BY b.Number;
END
GO
INSERT INTO mnrFileinfo (ID, Type, Value) VALUES
    (1, 'COMPANY_NAME', 'Elbevia Trading'), (2, 'COMPANY_TAXNUM', '100200300'), (3, 'COMPANY_COUNTRY', 'Cairo'),
    (4, 'COMPANY_CITY', 'Nasr City'), (5, 'COMPANY_STREET', 'Abbas El Akkad'), (6, 'COMPANY_BUILDING', '12'),
    (7, 'COMPANY_ACTIVITY', 'B'), (8, 'COMPANY_ACTIVITYTYPECODE', '4620'), (9, 'COMPANY_COMMERCIALREG', '0'),
    (10, 'EINVOICE_EGYPTMATTYPE', '0'), (11, 'EINVOICE_EGYPTITEMCODE', '0'), (12, 'EINVOICE_EGYPTMATDEFAULTCODE', 'EA'),
    (13, 'EINVOICE_DATESTARTSYNC', '2024-01-01'), (14, 'EINVOICE_SERIALNUMBER', 'POS-1'),
    (15, 'EINVOICE_ACCOUNT', 'elbevia'), (16, 'EINVOICE_PASSWORD', 'syria-pass'), (17, 'EINVOICE_URL', 'http://127.0.0.1:5080')
GO
INSERT INTO mnrCust (ID, Number, Name, Country, City, Street, BuildingNumber, Notes, ActivityType, TaxNum) VALUES
    ('6f1c2a8e-0b7d-4c55-9a41-0d2b7e3f9a01', 1, 'Nile Builders', 'Giza', 'Dokki', 'Tahrir', '5', '', 1, '200300400'),
    ('6f1c2a8e-0b7d-4c55-9a41-0d2b7e3f9a02', 2, 'Walk-in customer', 'Cairo', 'Cairo', '', '', '', 0, '')
GO
INSERT INTO mnrMat (ID, Code, Name, Unit, TaxType, TaxCode, Status, Spec, Origin, Size, Color, Model, Vendor, Location,
    Shasseh, Producer, Quality, Brand, Provenance, OldCode, NewCode) VALUES
    ('0c9d8e7f-1a2b-4c3d-8e9f-0a1b2c3d4e01', 'EG-100200300-1', 'Cement bag', 'BG', 'T1', 'V009', 'T1', 'V009',
     'EGS', '', '', '', '', '', '', '', '', '', '', '', '')
GO
INSERT INTO mnrBill (ID, Number, CustID, Date, DocumentType, CurrencyIsoCode, CurrencyVal, TotalItem, TotalItemDisc, TotalDisc, VAT,
    ReceiptType, PaymentMethod, QrCode, EFaturaNumber) VALUES
    ('b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b01', 1001, '6f1c2a8e-0b7d-4c55-9a41-0d2b7e3f9a01', '2024-06-01 10:00:00', 'I', 'EGP', 1, 1000, 0, 0, 140,
     'S', 'C', '', ''),
    ('b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b02', 1002, '6f1c2a8e-0b7d-4c55-9a41-0d2b7e3f9a02', '2024-06-01 11:00:00', 'I', 'EGP', 1, 200, 0, 0, 28,
     'S', 'C', 'c0de0000-0000-4000-8000-000000000002', ''),
    ('b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b03', 1003, '6f1c2a8e-0b7d-4c55-9a41-0d2b7e3f9a02', '2024-06-02 09:00:00', 'I', 'EGP', 1, 100, 0, 0, 14,
     'S', 'C', '', '')
GO
INSERT INTO mnrBillItem (ID, BillID, Number, MatID, Qty, Price, Disc, VATRatio) VALUES
    ('e1000000-0000-4000-8000-000000000001', 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b01', 1, '0c9d8e7f-1a2b-4c3d-8e9f-0a1b2c3d4e01', 10, 100, 0, 14),
    ('e1000000-0000-4000-8000-000000000002', 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b02', 1, '0c9d8e7f-1a2b-4c3d-8e9f-0a1b2c3d4e01', 2, 100, 0, 14),
    ('e1000000-0000-4000-8000-000000000003', 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b03', 1, '0c9d8e7f-1a2b-4c3d-8e9f-0a1b2c3d4e01', 1, 100, 0, 14)
GO
