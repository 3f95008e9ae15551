-- The database of RemitWebService: its tables, status codes and the stored procedures that the web methods call.
-- Loading it creates the database anew: mariadb < db/schema.sql
DROP DATABASE IF EXISTS remit;
CREATE DATABASE remit CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'remit'@'localhost' IDENTIFIED BY 'remit';
GRANT ALL ON remit.* TO 'remit'@'localhost';
USE remit;

CREATE TABLE tbl_partners (
  cCode VARCHAR(20) NOT NULL,
  userId VARCHAR(50) NOT NULL PRIMARY KEY,
  password VARCHAR(100) NOT NULL
);

CREATE TABLE tbl_partners_pull_api (
  id INT AUTO_INCREMENT PRIMARY KEY,
  partnerCode VARCHAR(20),
  trnxnumber VARCHAR(30) NOT NULL,
  pesoamount DECIMAL(14,2),
  ipaddress VARCHAR(45),
  userId VARCHAR(50),
  dateposted DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_status (
  status INT PRIMARY KEY,
  status_name VARCHAR(50) NOT NULL
);
INSERT INTO tbl_status VALUES (201, 'FOR PAYOUT'), (203, 'PROCESSED'), (996, 'PAID'),
  (804, 'INVALID USER OR PASSWORD'), (805, 'TRANSACTION NOT FOUND');

CREATE TABLE tbl_members (
  memberid VARCHAR(20) PRIMARY KEY,
  memberfirstname VARCHAR(50), membermiddlename VARCHAR(50), memberlastname VARCHAR(50),
  memberaddress VARCHAR(200), membercity VARCHAR(50), memberprovince VARCHAR(50),
  memberphone VARCHAR(30), memberpostalcode VARCHAR(20), nationality VARCHAR(50)
);

CREATE TABLE tbl_transactions (
  trnxnumber VARCHAR(30) PRIMARY KEY,
  pickuprefno VARCHAR(30),
  trnxdate DATETIME DEFAULT CURRENT_TIMESTAMP,
  memberid VARCHAR(20) NOT NULL REFERENCES tbl_members (memberid),
  branch VARCHAR(20), productcode VARCHAR(20),
  receiverfirstname VARCHAR(50), receivermiddlename VARCHAR(50), receiverlastname VARCHAR(50), receiverphone VARCHAR(30),
  amount DECIMAL(14,2) NOT NULL, currencies VARCHAR(10),
  vc_address VARCHAR(200), prov_name VARCHAR(50), town_name VARCHAR(50), brgy_name VARCHAR(50), trnxmessage VARCHAR(200),
  status INT NOT NULL DEFAULT 201,
  receivedbyfname VARCHAR(50), receivedbylname VARCHAR(50),
  postedby VARCHAR(50), dateposted DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tbl_trnx_history (
  id INT AUTO_INCREMENT PRIMARY KEY,
  memberid VARCHAR(20), branch VARCHAR(20), productcode VARCHAR(20), trnxnumber VARCHAR(30) NOT NULL,
  receivedbyfname VARCHAR(50), receivedbylname VARCHAR(50), reason VARCHAR(200),
  status INT, status_name VARCHAR(100), php_value DECIMAL(14,2),
  postedby VARCHAR(50), postedbyname VARCHAR(100), dateposted DATETIME DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- 804 for a wrong userId or password, 805 for an unknown transaction, else 0.
CREATE FUNCTION fn_API_Refusal(trnxNo VARCHAR(30), uid VARCHAR(50), pwd VARCHAR(100)) RETURNS INT READS SQL DATA
RETURN IF(NOT EXISTS (SELECT 1 FROM tbl_partners p WHERE p.userId = uid AND p.password = pwd), 804,
       IF(NOT EXISTS (SELECT 1 FROM tbl_transactions t WHERE t.trnxnumber = trnxNo), 805, 0))//

CREATE PROCEDURE sp_API_AnywhereTrnx(trnxnumber VARCHAR(30), userId VARCHAR(50), password VARCHAR(100))
BEGIN
  DECLARE refusal INT DEFAULT fn_API_Refusal(trnxnumber, userId, password);
  IF refusal THEN
    SELECT s.status, s.status_name FROM tbl_status s WHERE s.status = refusal;
  ELSE
    SELECT * FROM tbl_transactions t JOIN tbl_members USING (memberid) JOIN tbl_status USING (status)
    WHERE t.trnxnumber = trnxnumber;
  END IF;
END//

CREATE PROCEDURE sp_API_AnywhereTrnxV2(trnxnumber VARCHAR(30), userId VARCHAR(50), password VARCHAR(100))
  CALL sp_API_AnywhereTrnx(trnxnumber, userId, password)//

CREATE PROCEDURE sp_API_PULL_Trnx(partnerCode VARCHAR(20), trnxnumber VARCHAR(30), pesoamount DECIMAL(14,2), ipaddress VARCHAR(45), userId VARCHAR(50))
  INSERT INTO tbl_partners_pull_api (partnerCode, trnxnumber, pesoamount, ipaddress, userId)
  VALUES (partnerCode, trnxnumber, pesoamount, ipaddress, userId)//

CREATE PROCEDURE sp_API_CreateTrnxHistory(memberid VARCHAR(20), branch VARCHAR(20), productcode VARCHAR(20), trnxnumber VARCHAR(30),
  receivedbyfname VARCHAR(50), receivedbylname VARCHAR(50), reason VARCHAR(200), status INT, status_name VARCHAR(100),
  php_value DECIMAL(14,2), postedby VARCHAR(50), postedbyname VARCHAR(100))
  INSERT INTO tbl_trnx_history (memberid, branch, productcode, trnxnumber, receivedbyfname, receivedbylname, reason,
    status, status_name, php_value, postedby, postedbyname)
  VALUES (memberid, branch, productcode, trnxnumber, receivedbyfname, receivedbylname, reason,
    status, status_name, php_value, postedby, postedbyname)//

CREATE PROCEDURE sp_CreateTrnxHistory(memberid VARCHAR(20), branch VARCHAR(20), productcode VARCHAR(20), trnxnumber VARCHAR(30),
  status INT, status_name VARCHAR(100), php_value DECIMAL(14,2), postedby VARCHAR(50), postedbyname VARCHAR(100))
  CALL sp_API_CreateTrnxHistory(memberid, branch, productcode, trnxnumber, NULL, NULL, NULL,
    status, status_name, php_value, postedby, postedbyname)//

CREATE PROCEDURE sp_API_TrnxUpdate(trnxnumber VARCHAR(30), postedby VARCHAR(50))
  UPDATE tbl_transactions t SET t.status = 203, t.postedby = postedby, t.dateposted = NOW()
  WHERE t.trnxnumber = trnxnumber//

CREATE PROCEDURE sp_API_CheckTrnxStatus(trnxNo VARCHAR(30), userId VARCHAR(50), password VARCHAR(100))
BEGIN
  DECLARE refusal INT DEFAULT fn_API_Refusal(trnxNo, userId, password);
  IF refusal THEN
    SELECT s.status, s.status_name, '' AS reason, NOW() AS dateposted FROM tbl_status s WHERE s.status = refusal;
  ELSE
    SELECT t.status, s.status_name, t.dateposted,
      IFNULL((SELECT h.reason FROM tbl_trnx_history h WHERE h.trnxnumber = t.trnxnumber ORDER BY h.id DESC LIMIT 1), '') AS reason
    FROM tbl_transactions t JOIN tbl_status s ON s.status = t.status WHERE t.trnxnumber = trnxNo;
  END IF;
END//

CREATE PROCEDURE sp_API_UpdateStatus(trnxnumber VARCHAR(30), receivedbyfname VARCHAR(50), receivedbylname VARCHAR(50),
  status INT, userId VARCHAR(50), password VARCHAR(100))
BEGIN
  DECLARE refusal INT DEFAULT fn_API_Refusal(trnxnumber, userId, password);
  IF refusal THEN
    SELECT s.status, s.status_name FROM tbl_status s WHERE s.status = refusal;
  ELSE
    UPDATE tbl_transactions t SET t.status = status, t.receivedbyfname = receivedbyfname, t.receivedbylname = receivedbylname,
      t.postedby = userId, t.dateposted = NOW()
    WHERE t.trnxnumber = trnxnumber;
    SELECT s.status, s.status_name FROM tbl_status s WHERE s.status = status;
  END IF;
END//

CREATE PROCEDURE sp_LocateTrnxNo(trnxNo VARCHAR(30))
  SELECT t.memberid, t.branch, t.amount, t.productcode FROM tbl_transactions t WHERE t.trnxnumber = trnxNo//

DELIMITER ;
