-- Stand-in data: what the remittance system, which books the transactions and opens partner accounts
-- and is no part of this service, would have put in the database. Load it after db/schema.sql:
-- mariadb remit < stubs/sample-data.sql
INSERT INTO tbl_partners (cCode, userId, password) VALUES ('PX01', 'partner1', 'secret1');

INSERT INTO tbl_members VALUES
  ('M1001', '  Maria ', 'Luz', ' Santos  ', ' 12 King St W ', 'Toronto', ' ON ', ' 416-555-0101 ', ' M5H 1A1 ', ' FILIPINO '),
  ('M1002', 'Jose', 'Reyes', 'Cruz', '88 Bay St', 'Vancouver', 'BC', '604-555-0102', 'V6B 2M9', 'FILIPINO'),
  ('M1003', 'Ana', 'Diaz', 'Garcia', '7 Elm Ave', 'Calgary', 'AB', '403-555-0103', 'T2P 1J9', 'FILIPINO');

INSERT INTO tbl_transactions (trnxnumber, pickuprefno, memberid, branch, productcode, receiverfirstname, receivermiddlename,
  receiverlastname, receiverphone, amount, currencies, vc_address, prov_name, town_name, brgy_name, trnxmessage) VALUES
  ('TRX1001', 'PU1001', 'M1001', 'TOR01', 'ANYWHERE', ' Juan  ', ' Dela ', '  Santos', ' 0917-555-0001 ', 12345.60, 'PHP',
   ' 45 Rizal St ', ' CEBU ', ' CEBU CITY ', ' LAHUG ', 'For the tuition'),
  ('TRX1002', 'PU1002', 'M1002', 'VAN01', 'ANYWHERE', 'Pedro', 'M', 'Cruz', '0917-555-0002', 5000.75, 'PHP',
   '9 Mabini St', 'LAGUNA', 'CALAMBA', 'REAL', 'Happy birthday'),
  ('TRX1003', 'PU1003', 'M1003', 'CAL01', 'ANYWHERE', 'Rosa', 'L', 'Garcia', '0917-555-0003', 7500.25, 'PHP',
   '3 Luna St', 'ILOILO', 'ILOILO CITY', 'JARO', 'For the rent'),
  ('TRX1004', 'PU1004', 'M1002', 'VAN01', 'ANYWHERE', 'Carlos', 'P', 'Cruz', '0917-555-0004', 2000.00, 'PHP',
   '9 Mabini St', 'LAGUNA', 'CALAMBA', 'REAL', 'Allowance'),
  ('TRX1005', 'PU1005', 'M1003', 'CAL01', 'ANYWHERE', 'Luis', 'R', 'Garcia', '0917-555-0005', 3000.00, 'PHP',
   '3 Luna St', 'ILOILO', 'ILOILO CITY', 'JARO', 'For the groceries');
