-- Sample rows for the SQL Server stand-in (run after src/Payslips.sql).
INSERT INTO Payslips (EmployeeID, Year, Month, کد_پرسنلی, نام_پرسنل, FY, MOUNTH, ماه_شمسی, روزهای_کارکرد) VALUES
('1001', 1403, 1, '1001', 'علی رضایی', '1403', '1', 'فروردین', '31'),
('1001', 1403, 2, '1001', 'علی رضایی', '1403', '2', 'اردیبهشت', '30'),
('1002', 1403, 1, '1002', 'مریم احمدی', '1403', '1', 'فروردین', '29');
