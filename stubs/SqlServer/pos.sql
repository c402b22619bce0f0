-- Back store of the SQL Server stand-in (MariaDB): the POS_* tables that MobileApi's SQL names,
-- the table types as tables to copy, the stored procedures it calls, and a small seed.
DROP DATABASE IF EXISTS pos;
CREATE DATABASE pos;
USE pos;

CREATE FUNCTION Scope_Identity() RETURNS BIGINT RETURN LAST_INSERT_ID();

CREATE TABLE POS_Config (Sys_Date DATE, TSO BOOL, ViewOrders_Popup BOOL, Stw_Man BOOL, Cvr_Man BOOL);
CREATE TABLE POS_Comp (Property_ID INT, Comp_Name VARCHAR(100));
CREATE TABLE POS_POS_MST (ID INT, Property_ID INT, POS_DESC VARCHAR(50), POS_TYP VARCHAR(10));
CREATE TABLE POS_Device_Setup (DeviceID VARCHAR(100), POSID VARCHAR(20));
CREATE TABLE POS_EMP_MST (UserID VARCHAR(20), Name VARCHAR(50), Pwd VARCHAR(100), UserTyp INT, Property_ID INT, Status CHAR(1));
CREATE TABLE POS_user_typ (ID INT, AdminRights BOOL);
CREATE TABLE POS_USER_Right (UserId VARCHAR(20), Module CHAR(1), OP VARCHAR(10), AD VARCHAR(10));
CREATE TABLE POS_GROUP_MST (ID INT, Grp_Desc VARCHAR(50), BACKCOLOR VARCHAR(20), FORECOLOR VARCHAR(20), Ord INT);
CREATE TABLE POS_CAT_MST (ID INT, Cat_Desc VARCHAR(50), Grpid INT, BACKCOLOR VARCHAR(20), FORECOLOR VARCHAR(20), Position INT);
CREATE TABLE POS_ITEM_MST (ID INT, Item_Desc VARCHAR(100), CATID INT, Item_UOM VARCHAR(10), Item_Open BOOL, Is_Decimal BOOL, Veg_NonVeg VARCHAR(5),
  BACKCOLOR VARCHAR(20), FORECOLOR VARCHAR(20), Status INT, Position INT, Item_DISC DOUBLE);
CREATE TABLE POS_ITEM_RATE (ID INT, Property_ID INT, POSID INT, Item_Rate DOUBLE, TAXID INT, Status INT);
CREATE TABLE POS_Floor_Mst (ID INT, POSID INT, Floor_Desc VARCHAR(50));
CREATE TABLE POS_Table_MST (Property_ID INT, POSID INT, Table_No VARCHAR(20), STS VARCHAR(5), STW VARCHAR(20), Floor INT, Ttop INT);
CREATE TABLE POS_ORDER_TRN (Property_ID INT, POSID INT, DT DATE, Order_No VARCHAR(20), TBL VARCHAR(20), PAX INT, STW VARCHAR(20), Guest VARCHAR(20),
  Remark VARCHAR(200), STS CHAR(1), Time DATETIME, UID VARCHAR(20));
CREATE TABLE POS_ITEM_TRN (Property_ID INT, POSID INT, DT DATE, Order_No VARCHAR(20), S_No INT, ITEMID INT, Item_Rate DOUBLE, Item_Qty DOUBLE, TAXID INT,
  Item_Remark VARCHAR(200), Item_DISC DOUBLE, Item_DiscTyp VARCHAR(20), Item_Typ VARCHAR(5), Main_Item VARCHAR(20), GrpID INT, COMP_TYPE VARCHAR(50),
  STS VARCHAR(5), Bill_No VARCHAR(20));
CREATE TABLE POS_Variant_TRN (Property_ID INT, POSID INT, DT DATE, Order_No VARCHAR(20), S_No INT, VariantID INT, ItemID INT, Item_Rate DOUBLE, Qty DOUBLE);
CREATE TABLE POS_Item_Deviation (Property_ID INT, POSID INT, DT DATE, Order_No VARCHAR(20), ItemID INT, S_No INT, Item_Desc VARCHAR(200));
CREATE TABLE POS_BILL_TRN (Property_ID INT, POSID INT, DT DATE, Bill_No VARCHAR(20), TBL VARCHAR(20), STW VARCHAR(20), PAX INT, Guest VARCHAR(20),
  Gross DOUBLE, Disc DOUBLE, Tax DOUBLE, Net DOUBLE, STS CHAR(1), UID VARCHAR(20));
CREATE TABLE POS_TaxCode (ID INT, TaxName VARCHAR(50), TaxType VARCHAR(10), Status CHAR(1));
CREATE TABLE POS_TaxStru (ID INT, TaxStruName VARCHAR(50));
CREATE TABLE POS_TaxStruTrn (TaxStruId INT, TaxSrNo INT, TaxCodeId INT, CalcType CHAR(1), Factor INT, TaxOn VARCHAR(10), TaxNo INT,
  CalculatedOn VARCHAR(10), TaxOnDisc CHAR(1), BASE DOUBLE);
CREATE TABLE POS_Variant_Group (Grp_Code INT, Grp_Name VARCHAR(50), Item_Code INT, Max_Item INT, Min_Item INT);
CREATE TABLE POS_Variant (Grp_Code INT, Variant_Code INT, Variant_Name VARCHAR(50), Qty BOOL, Is_Defa BOOL);
CREATE TABLE POS_Variant_rate (Variant_Code INT, Property_ID INT, POSID INT, Variant_Rate DOUBLE);
CREATE TABLE POS_Disc_mst (ID INT, I_F INT, Status CHAR(1), Disc_Type CHAR(1), From_Date DATE, To_Date DATE, From_Time DATETIME, To_Time DATETIME);
CREATE TABLE POS_Disc_Item (ID INT, ITMID INT, Disc_Per DOUBLE, Billed_Qty INT, Free_Qty INT, F_Item_Code INT, H_Rate DOUBLE);
CREATE TABLE POS_DISC_POS (ID INT, Disc_Flag CHAR(1), Disc_Act VARCHAR(20));
CREATE TABLE POS_Guest (ID INT AUTO_INCREMENT PRIMARY KEY, PropertyID INT, GuestName VARCHAR(100), Phone VARCHAR(20), Flag CHAR(1), Status CHAR(1));
CREATE TABLE POS_Online_MST (Description VARCHAR(50), Flag VARCHAR(5));

-- table types, in the column order of global.Item(), variantitem(), TaxTrn() and Settlement()
CREATE TABLE POS_TMP_ITEM_Type (ITEMID VARCHAR(20), ITEM_QTY DOUBLE, ITEM_RATE DOUBLE, DISC DOUBLE, TAXID INT, Remark VARCHAR(200), ACT_RATE DOUBLE,
  ORD_NO VARCHAR(20), SN INT, DISCID VARCHAR(20), BILL_NO VARCHAR(20), Grp INT, ITEM_TYP VARCHAR(5), Extra1 VARCHAR(200), Extra2 VARCHAR(200),
  Extra3 VARCHAR(200), COMP_TYPE VARCHAR(50), STS VARCHAR(5));
CREATE TABLE POS_TMP_SUBITEM_Type (VARIANTID INT, ITEMID INT, SN INT, ITEM_RATE DOUBLE, ORDER_NO VARCHAR(20), QTY DOUBLE);
CREATE TABLE POS_TMP_TAX_TYPE (TaxCode VARCHAR(20), TaxName VARCHAR(50), Taxable DOUBLE, Tax DOUBLE, Tax_Per DOUBLE, TaxType VARCHAR(10));
CREATE TABLE POS_TMP_SETT_TYPE (SettCode VARCHAR(20), SettName VARCHAR(50), Amount DOUBLE, CardNo VARCHAR(50));

DELIMITER //

-- a procedure's comment declares its table-valued parameters for the stand-in;
-- columns are named with their table's alias, since a bare name that a parameter also has means the parameter
CREATE PROCEDURE OrdTrn(propertyid INT, pos INT, dt DATETIME, Remark VARCHAR(200), Steward VARCHAR(20), tbl VARCHAR(20), ROOM VARCHAR(20), PAX INT,
  GUEST VARCHAR(20), SHIFT VARCHAR(20), COMPGUEST VARCHAR(50), uid VARCHAR(20), printflag VARCHAR(5), IPADD VARCHAR(50), OUT ORDNN VARCHAR(100))
  COMMENT '@tmpitem POS_TMP_ITEM_Type,@tmpvariant POS_TMP_SUBITEM_Type'
BEGIN
  IF EXISTS (SELECT 1 FROM POS_BILL_TRN b WHERE b.Property_ID = propertyid AND b.POSID = pos AND b.TBL = tbl AND b.STS = 'B') THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Table is already billed';
  END IF;
  SELECT IFNULL(MAX(CAST(o.Order_No AS UNSIGNED)), 0) + 1 INTO ORDNN FROM POS_ORDER_TRN o WHERE o.POSID = pos AND o.DT = DATE(dt);
  INSERT INTO POS_ORDER_TRN VALUES (propertyid, pos, DATE(dt), ORDNN, tbl, PAX, Steward, GUEST, Remark, 'O', NOW(), uid);
  CALL SaveItems(propertyid, pos, DATE(dt), ORDNN);
  UPDATE POS_Table_MST m SET m.STS = 'O', m.STW = Steward WHERE m.Property_ID = propertyid AND m.POSID = pos AND m.Table_No = tbl;
END //

-- writes the items and variants of tmpitem and tmpvariant under the order ordno
CREATE PROCEDURE SaveItems(propertyid INT, pos INT, dt DATE, ordno VARCHAR(20))
BEGIN
  INSERT INTO POS_ITEM_TRN SELECT propertyid, pos, dt, ordno, t.SN, t.ITEMID, t.ITEM_RATE, t.ITEM_QTY, t.TAXID, t.Remark, t.DISC, t.DISCID, t.ITEM_TYP,
    t.Extra2, t.Grp, t.COMP_TYPE, t.STS, NULL FROM tmpitem t;
  INSERT INTO POS_Item_Deviation SELECT propertyid, pos, dt, ordno, t.ITEMID, t.SN, t.Extra1 FROM tmpitem t WHERE IFNULL(t.Extra1, '') <> '';
  INSERT INTO POS_Variant_TRN SELECT propertyid, pos, dt, ordno, v.SN, v.VARIANTID, v.ITEMID, v.ITEM_RATE, v.QTY FROM tmpvariant v;
END //

CREATE PROCEDURE OrderTrnMod(pos INT, propertyid INT, dt DATETIME, Remark VARCHAR(200), tbl VARCHAR(20), Room VARCHAR(20), Guest VARCHAR(20), Pax INT,
  Shift VARCHAR(20), COMPGUEST VARCHAR(50), ORDNOM VARCHAR(20), uid VARCHAR(20), printflag VARCHAR(5), Steward VARCHAR(20), IPADD VARCHAR(50))
  COMMENT '@tmpitem POS_TMP_ITEM_Type,@tmpvariant POS_TMP_SUBITEM_Type'
BEGIN
  UPDATE POS_ORDER_TRN o SET o.Remark = IFNULL(Remark, ''), o.PAX = Pax, o.STW = Steward
    WHERE o.Property_ID = propertyid AND o.POSID = pos AND o.DT = DATE(dt) AND o.Order_No = ORDNOM AND o.TBL = tbl AND o.STS = 'O';
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No open order with this number on the table';
  END IF;
  DELETE a FROM POS_ITEM_TRN a WHERE a.POSID = pos AND a.DT = DATE(dt) AND a.Order_No = ORDNOM;
  DELETE v FROM POS_Variant_TRN v WHERE v.POSID = pos AND v.DT = DATE(dt) AND v.Order_No = ORDNOM;
  DELETE d FROM POS_Item_Deviation d WHERE d.POSID = pos AND d.DT = DATE(dt) AND d.Order_No = ORDNOM;
  CALL SaveItems(propertyid, pos, DATE(dt), ORDNOM);
END //

CREATE PROCEDURE OrderTrnCancel(Remark VARCHAR(200), tbl VARCHAR(20), ORDNO VARCHAR(20), dt DATETIME, POS VARCHAR(20), uid VARCHAR(20),
  Propertyid VARCHAR(20), printflag VARCHAR(5), IPADD VARCHAR(50))
BEGIN
  UPDATE POS_ORDER_TRN o SET o.STS = 'C', o.Remark = IFNULL(Remark, '')
    WHERE o.Property_ID = Propertyid AND o.POSID = POS AND o.DT = DATE(dt) AND o.Order_No = ORDNO AND o.TBL = tbl AND o.STS = 'O';
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No open order with this number on the table';
  END IF;
  IF NOT EXISTS (SELECT 1 FROM POS_ORDER_TRN o WHERE o.POSID = POS AND o.TBL = tbl AND o.STS = 'O') THEN
    UPDATE POS_Table_MST m SET m.STS = '' WHERE m.POSID = POS AND m.Table_No = tbl;
  END IF;
END //

-- bills the table's open orders with their items; the bill number goes to bl
CREATE PROCEDURE BillTable(propertyid INT, pos INT, dt DATE, tbl VARCHAR(20), uid VARCHAR(20), GUEST VARCHAR(20), OUT bl VARCHAR(100))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM POS_ORDER_TRN o WHERE o.Property_ID = propertyid AND o.POSID = pos AND o.TBL = tbl AND o.STS = 'O') THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No open order on the table';
  END IF;
  SELECT IFNULL(MAX(CAST(b.Bill_No AS UNSIGNED)), 0) + 1 INTO bl FROM POS_BILL_TRN b WHERE b.POSID = pos AND b.DT = dt;
  UPDATE POS_ITEM_TRN a, POS_ORDER_TRN o SET a.Bill_No = bl WHERE a.POSID = o.POSID AND a.DT = o.DT AND a.Order_No = o.Order_No
    AND o.Property_ID = propertyid AND o.POSID = pos AND o.TBL = tbl AND o.STS = 'O';
  INSERT INTO POS_BILL_TRN SELECT propertyid, pos, dt, bl, tbl, MAX(o.STW), MAX(o.PAX), GUEST, 0, 0, 0, 0, 'B', uid FROM POS_ORDER_TRN o
    WHERE o.Property_ID = propertyid AND o.POSID = pos AND o.TBL = tbl AND o.STS = 'O';
  UPDATE POS_BILL_TRN b SET b.Gross = (SELECT SUM(a.Item_Qty * a.Item_Rate) FROM POS_ITEM_TRN a WHERE a.POSID = pos AND a.Bill_No = bl AND a.DT = dt),
    b.Disc = (SELECT SUM(a.Item_Qty * a.Item_Rate * a.Item_DISC / 100) FROM POS_ITEM_TRN a WHERE a.POSID = pos AND a.Bill_No = bl AND a.DT = dt),
    b.Tax = (SELECT IFNULL(SUM(a.Item_Qty * a.Item_Rate * (100 - a.Item_DISC) / 100 * t.Factor / 100), 0) FROM POS_ITEM_TRN a, POS_TaxStruTrn t
      WHERE a.TAXID = t.TaxStruId AND a.POSID = pos AND a.Bill_No = bl AND a.DT = dt)
    WHERE b.POSID = pos AND b.Bill_No = bl AND b.DT = dt;
  UPDATE POS_BILL_TRN b SET b.Net = ROUND(b.Gross - b.Disc + b.Tax) WHERE b.POSID = pos AND b.Bill_No = bl AND b.DT = dt;
  UPDATE POS_ORDER_TRN o SET o.STS = 'B' WHERE o.Property_ID = propertyid AND o.POSID = pos AND o.TBL = tbl AND o.STS = 'O';
  UPDATE POS_Table_MST m SET m.STS = 'B' WHERE m.Property_ID = propertyid AND m.POSID = pos AND m.Table_No = tbl;
END //

CREATE PROCEDURE BillSaveNew(Remark VARCHAR(200), tbl VARCHAR(20), uid VARCHAR(20), GUEST VARCHAR(20), cardNo VARCHAR(50), propertyid INT, pos INT,
  dt DATETIME, GFlag VARCHAR(5), redeempoint DOUBLE, stw VARCHAR(20), pax INT, printflag VARCHAR(5), comptype VARCHAR(50), packingcharge DOUBLE,
  deliverycharge DOUBLE, IPADD VARCHAR(50), SHIFT VARCHAR(20), OUT bl VARCHAR(100))
  COMMENT '@tmpitem POS_TMP_ITEM_Type,@tmpvariant POS_TMP_SUBITEM_Type,@tmptax POS_TMP_TAX_TYPE,@tmpsett POS_TMP_SETT_TYPE'
BEGIN
  CALL BillTable(propertyid, pos, DATE(dt), tbl, uid, GUEST, bl);
END //

-- saves the order and bills the table in one step; returns the order no. and the bill nos. joined by ^
CREATE PROCEDURE OrderBillSaveNew(Propertyid INT, pos INT, dt DATETIME, Remark VARCHAR(200), Steward VARCHAR(20), tbl VARCHAR(20), ROOM VARCHAR(20),
  PAX INT, GUEST VARCHAR(20), SHIFT VARCHAR(20), COMPGUEST VARCHAR(50), C_NO VARCHAR(50), uid VARCHAR(20), couponType VARCHAR(20), couponno INT,
  ORDERN VARCHAR(20), printflag VARCHAR(5), KOTRemark VARCHAR(200), GFlag VARCHAR(5), packingcharge DOUBLE, deliverycharge DOUBLE, IPADD VARCHAR(50),
  redeempoint DOUBLE)
  COMMENT '@tmpitem POS_TMP_ITEM_Type,@tmpVariant POS_TMP_SUBITEM_Type,@tmptax POS_TMP_TAX_TYPE,@tmpsett POS_TMP_SETT_TYPE'
BEGIN
  DECLARE ordno, billno VARCHAR(100);
  CALL OrdTrn(Propertyid, pos, dt, Remark, Steward, tbl, ROOM, PAX, GUEST, SHIFT, COMPGUEST, uid, printflag, IPADD, ordno);
  CALL BillTable(Propertyid, pos, DATE(dt), tbl, uid, GUEST, billno);
  SELECT ordno AS Order_No, billno AS Bills;
END //

CREATE PROCEDURE TTS(tbl VARCHAR(20), IPADD VARCHAR(50), ord VARCHAR(20), dt DATETIME, POS VARCHAR(20), uid VARCHAR(20), FromTbl VARCHAR(20),
  ToPOS VARCHAR(20), PropertyID VARCHAR(20))
BEGIN
  UPDATE POS_ORDER_TRN o SET o.TBL = tbl, o.POSID = ToPOS
    WHERE o.Property_ID = PropertyID AND o.POSID = POS AND o.TBL = FromTbl AND o.STS = 'O' AND (ord = 'ALL' OR o.Order_No = ord);
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No open order to transfer';
  END IF;
  UPDATE POS_Table_MST m SET m.STS = 'O' WHERE m.Property_ID = PropertyID AND m.POSID = ToPOS AND m.Table_No = tbl;
  IF NOT EXISTS (SELECT 1 FROM POS_ORDER_TRN o WHERE o.POSID = POS AND o.TBL = FromTbl AND o.STS = 'O') THEN
    UPDATE POS_Table_MST m SET m.STS = '' WHERE m.Property_ID = PropertyID AND m.POSID = POS AND m.Table_No = FromTbl;
  END IF;
END //

DELIMITER ;

-- seed: one property, POS, device and steward (password 1234, DES as LoginApi stores it)
INSERT INTO POS_Config VALUES (CURDATE(), 0, 1, 0, 0);
INSERT INTO POS_Comp VALUES (1, 'Sample Restaurant');
INSERT INTO POS_POS_MST VALUES (1, 1, 'Restaurant', 'R');
INSERT INTO POS_Device_Setup VALUES ('TAB1', '1'), ('TAB2', '');
INSERT INTO POS_EMP_MST VALUES ('S1', 'Steward One', '4/XPJCO2TU4=', 2, 1, 'A');
INSERT INTO POS_user_typ VALUES (1, 1), (2, 0);
INSERT INTO POS_USER_Right VALUES ('S1', 'S', 'AP', '1'), ('S1', 'S', 'BG', '0');
INSERT INTO POS_GROUP_MST VALUES (1, 'Food', 'White', 'Black', 1), (2, 'Beverages', 'White', 'Black', 2);
INSERT INTO POS_CAT_MST VALUES (1, 'Starters', 1, 'White', 'Black', 1), (2, 'Drinks', 2, 'White', 'Black', 1);
INSERT INTO POS_ITEM_MST VALUES (1, 'Paneer Tikka', 1, 'PLT', 0, 0, 'V', 'White', 'Black', 1, 1, 0),
  (2, 'Fresh Lime', 2, 'GLS', 0, 0, 'V', 'White', 'Black', 1, 2, 0), (3, 'Open Food', 1, 'PLT', 1, 0, 'V', 'White', 'Black', 1, 3, 0);
-- tax structure 1: CGST 6% + SGST 6% on the rate; 2: VAT 18% within the rate
INSERT INTO POS_TaxCode VALUES (1, 'CGST', 'T', 'A'), (2, 'SGST', 'T', 'A'), (3, 'VAT', 'T', 'A');
INSERT INTO POS_TaxStru VALUES (1, 'GST 12%'), (2, 'VAT 18% Inclusive');
INSERT INTO POS_TaxStruTrn VALUES (1, 1, 1, 'E', 6, 'B', 1, 'B', 'Y', 100), (1, 2, 2, 'E', 6, 'B', 2, 'B', 'Y', 100), (2, 1, 3, 'I', 18, 'B', 1, 'B', 'Y', 100);
INSERT INTO POS_ITEM_RATE VALUES (1, 1, 1, 200, 1, 1), (2, 1, 1, 118, 2, 1), (3, 1, 1, 0, 1, 1);
INSERT INTO POS_Floor_Mst VALUES (1, 1, 'Main Hall'), (2, 1, 'Terrace');
INSERT INTO POS_Table_MST VALUES (1, 1, 'T1', '', '', 1, 1), (1, 1, 'T2', 'O', 'S1', 1, 2), (1, 1, 'T3', '', '', 1, 3), (1, 1, 'T4', '', '', 1, 4),
  (1, 1, 'T5', '', '', 1, 5), (1, 1, 'T6', '', '', 1, 6), (1, 1, 'T7', '', '', 2, 7), (1, 1, 'T8', 'B', 'S1', 2, 8),
  (1, 1, 'T9', '', '', 2, 9);
INSERT INTO POS_Variant_Group VALUES (1, 'Toppings', 1, 2, 0);
INSERT INTO POS_Variant VALUES (1, 1, 'Extra Cheese', 1, 0);
INSERT INTO POS_Variant_rate VALUES (1, 1, 1, 30);
INSERT INTO POS_Disc_mst VALUES (1, 0, 'A', 'A', '2020-01-01', '2099-12-31', '2020-01-01 17:00', '2020-01-01 19:00');
INSERT INTO POS_Disc_Item VALUES (1, 2, 0, 2, 1, 2, 0);
INSERT INTO POS_DISC_POS VALUES (1, 'P', '1');
INSERT INTO POS_Guest VALUES (1, 1, 'Asha Rao', '9800000001', 'D', 'A');
INSERT INTO POS_Online_MST VALUES ('Staff Meal', 'CM'), ('Online Order', 'ON');
-- an open order on T2 (Paneer Tikka 2 x 200 less 10%, an open item 1 x 100) and a billed table T8
INSERT INTO POS_ORDER_TRN VALUES (1, 1, CURDATE(), '1', 'T2', 2, 'S1', '1', '', 'O', NOW(), 'S1'), (1, 1, CURDATE(), '2', 'T8', 1, 'S1', '', '', 'B', NOW(), 'S1');
INSERT INTO POS_ITEM_TRN VALUES (1, 1, CURDATE(), '1', 1, 1, 200, 2, 1, '', 10, '', 'I', '', 1, '', '', NULL),
  (1, 1, CURDATE(), '1', 2, 3, 100, 1, 1, '', 0, '', 'I', '', 1, '', '', NULL), (1, 1, CURDATE(), '2', 1, 2, 100, 1, 2, '', 0, '', 'I', '', 2, '', '', '1');
INSERT INTO POS_Item_Deviation VALUES (1, 1, CURDATE(), '1', 3, 2, 'Chef Special');
INSERT INTO POS_BILL_TRN VALUES (1, 1, CURDATE(), '1', 'T8', 'S1', 1, '', 100, 0, 0, 100, 'B', 'S1');
