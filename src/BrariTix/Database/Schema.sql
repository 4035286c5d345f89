-- BrariTix 数据表（SQL Server 的 DDL，SQLite 同样接受）
CREATE TABLE [Employee] (
    [EmployeeID] uniqueidentifier NOT NULL PRIMARY KEY,
    [EmployeeName] nvarchar(50) NULL,
    [Sex] bit NOT NULL DEFAULT 0,
    [Address] nvarchar(200) NULL,
    [TEL] nvarchar(50) NULL
);

CREATE TABLE [SystemUser] (
    [SystemUserID] uniqueidentifier NOT NULL PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL UNIQUE,
    [Password] nvarchar(128) NOT NULL,
    [Email] nvarchar(100) NULL,
    [Position] nvarchar(50) NULL,
    [EmployeeID] uniqueidentifier NULL,
    [IsApproved] bit NOT NULL DEFAULT 0
);

CREATE TABLE [WorkLog] (
    [WorkLogID] uniqueidentifier NOT NULL PRIMARY KEY,
    [UserID] uniqueidentifier NOT NULL,
    [WorkContent] nvarchar(500) NULL,
    [LoginTime] datetime NULL,
    [Descrition] nvarchar(1000) NULL
);

CREATE TABLE [VIPCustomer] (
    [VIPCustomerID] uniqueidentifier NOT NULL PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL,
    [Password] nvarchar(128) NOT NULL,
    [VIPName] nvarchar(50) NULL
);

CREATE TABLE [Product] (
    [ProductId] uniqueidentifier NOT NULL PRIMARY KEY,
    [ProductName] nvarchar(100) NULL,
    [ProductComposition] nvarchar(500) NULL,
    [Price] decimal(18, 2) NULL
);

CREATE TABLE [Service] (
    [ServiceID] uniqueidentifier NOT NULL PRIMARY KEY,
    [ServiceName] nvarchar(100) NULL,
    [Description] nvarchar(500) NULL,
    [ServicePrice] decimal(18, 2) NULL
);

CREATE TABLE [ProductOrder] (
    [ProductOrderID] uniqueidentifier NOT NULL PRIMARY KEY,
    [ProductName] nvarchar(100) NULL,
    [BuyTime] datetime NOT NULL,
    [Qua] int NOT NULL,
    [VipName] nvarchar(50) NULL,
    [TotalPrice] decimal(18, 2) NOT NULL
);

CREATE TABLE [ServiceOrder] (
    [ServiceOrderID] uniqueidentifier NOT NULL PRIMARY KEY,
    [ServiceName] nvarchar(100) NULL,
    [ServiceBuyTime] datetime NOT NULL,
    [ServiceQua] int NOT NULL,
    [ServiceVipName] nvarchar(50) NULL,
    [ServiceTotalPrice] decimal(18, 2) NOT NULL
);

CREATE TABLE [Attachments] (
    [AttachmentID] uniqueidentifier NOT NULL PRIMARY KEY,
    [ObjectID] uniqueidentifier NOT NULL,
    [UploadPath] nvarchar(500) NULL,
    [FileName] nvarchar(200) NULL,
    [TimeUploaded] datetime NOT NULL
);
