-- 初始数据：一名已审核的管理员（用户名 admin，密码 admin123）及其员工信息
INSERT INTO [Employee] ([EmployeeID], [EmployeeName], [Sex], [Address], [TEL])
VALUES ('5f0c6a2e-8d1b-4c3e-9a47-2b6f1d9e0a01', '系统管理员', 1, '总店', '010-00000000');

INSERT INTO [SystemUser] ([SystemUserID], [UserName], [Password], [Email], [Position], [EmployeeID], [IsApproved])
VALUES ('9a3e7b14-6c2d-4f85-b0e1-7d4c2a8f5b02', 'admin', 'admin123', 'admin@example.com', '管理员', '5f0c6a2e-8d1b-4c3e-9a47-2b6f1d9e0a01', 1);
