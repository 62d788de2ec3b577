/*
    The SQLServerHealthCheck repository: the tables that SQLServerHealthCheck.Model maps, dbo.ClearAll and
    dbo.GetDescriptionFromProductVersion. Run by SQLCMD from the setup action, which passes DefaultDataPath.
*/
:setvar DatabaseName "SQLServerHealthCheck"
:setvar DefaultDataPath ""
:setvar DefaultLogPath ""

CREATE DATABASE [$(DatabaseName)]
    ON PRIMARY (NAME = N'$(DatabaseName)', FILENAME = N'$(DefaultDataPath)$(DatabaseName).mdf')
    LOG ON (NAME = N'$(DatabaseName)_log', FILENAME = N'$(DefaultDataPath)$(DatabaseName)_log.ldf')
GO
USE [$(DatabaseName)]
GO
CREATE TABLE [dbo].[Server] (
    [ServerID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] VARCHAR(50) NULL,
    [ProcessorCount] INT NULL,
    [ProcessorType] VARCHAR(200) NULL,
    [MemoryInGB] INT NULL,
    [OSVersion] VARCHAR(50) NULL
)
GO
CREATE TABLE [dbo].[Service] (
    [ServiceID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServerID] INT NULL CONSTRAINT [FK_Service_Server] REFERENCES [dbo].[Server] ([ServerID]),
    [Name] VARCHAR(100) NULL,
    [LogOnAs] VARCHAR(50) NULL,
    [StartMode] VARCHAR(50) NULL,
    [ServiceTypeID] INT NULL,
    [ProductVersion] VARCHAR(13) NULL,
    [Edition] VARCHAR(50) NULL,
    [Description] VARCHAR(100) NULL
)
GO
CREATE TABLE [dbo].[ServerDrive] (
    [ServerID] INT NOT NULL CONSTRAINT [FK_ServerDrive_Server] REFERENCES [dbo].[Server] ([ServerID]),
    [Drive] CHAR(1) NOT NULL,
    [FreeSpaceInGB] DECIMAL(18,2) NULL,
    [TotalSpaceInGB] DECIMAL(18,2) NULL,
    CONSTRAINT [PK_ServerDrive] PRIMARY KEY ([ServerID], [Drive])
)
GO
CREATE TABLE [dbo].[Database] (
    [DatabaseID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServiceID] INT NOT NULL CONSTRAINT [FK_Database_Service] REFERENCES [dbo].[Service] ([ServiceID]),
    [DatabaseName] VARCHAR(200) NULL,
    [Collation] VARCHAR(100) NULL,
    [Owner] VARCHAR(100) NULL,
    [RecoveryModel] VARCHAR(20) NULL,
    [State] VARCHAR(100) NULL,
    [CompatibilityLevel] VARCHAR(50) NULL,
    [DatabaseVersion] VARCHAR(50) NULL,
    [CreateDate] DATETIME NULL,
    [LatestFullBackup] DATETIME NULL,
    [LatestDifferentialBackup] DATETIME NULL,
    [LatestLogBackup] DATETIME NULL
)
GO
CREATE TABLE [dbo].[DatabaseFile] (
    [DatabaseFileID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DatabaseID] INT NOT NULL CONSTRAINT [FK_DatabaseFile_Database] REFERENCES [dbo].[Database] ([DatabaseID]),
    [File] VARCHAR(150) NOT NULL,
    [FileGroup] VARCHAR(150) NULL,
    [Drive] VARCHAR(50) NULL,
    [SizeInMb] DECIMAL(18,0) NULL
)
GO
CREATE TABLE [dbo].[DatabaseTableDetail] (
    [DatabaseTableDetailID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DatabaseID] INT NOT NULL CONSTRAINT [FK_DatabaseTableDetail_Database] REFERENCES [dbo].[Database] ([DatabaseID]),
    [TableName] VARCHAR(200) NULL
)
GO
CREATE TABLE [dbo].[IndexFragmentationDetail] (
    [IndexFragmentationDetailID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DatabaseTableDetailID] INT NOT NULL CONSTRAINT [FK_IndexFragmentationDetail_DatabaseTableDetail] REFERENCES [dbo].[DatabaseTableDetail] ([DatabaseTableDetailID]),
    [IndexName] VARCHAR(200) NULL,
    [IndexType] VARCHAR(100) NULL,
    [IndexSize] VARCHAR(50) NULL,
    [Statistics_LastUpdatedDate] DATETIME NULL,
    [Fragmentation] VARCHAR(50) NULL,
    [Recommendation] VARCHAR(100) NULL
)
GO
CREATE TABLE [dbo].[SQLAgentJobDetails] (
    [SQLAgentJobDetailsID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServiceID] INT NOT NULL CONSTRAINT [FK_SQLAgentJobDetails_Service] REFERENCES [dbo].[Service] ([ServiceID]),
    [JobName] VARCHAR(200) NULL,
    [Enabled] VARCHAR(20) NULL,
    [LastRunStatus] VARCHAR(20) NULL,
    [Category] VARCHAR(200) NULL,
    [LastRunDateTime] VARCHAR(50) NULL,
    [Duration] INT NULL
)
GO
CREATE TABLE [dbo].[Login] (
    [LoginID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServiceId] INT NOT NULL CONSTRAINT [FK_Login_Service] REFERENCES [dbo].[Service] ([ServiceID])
)
GO
CREATE TABLE [dbo].[ServiceSetting] (
    [ServiceSettingID] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServiceId] INT NOT NULL CONSTRAINT [FK_ServiceSetting_Service] REFERENCES [dbo].[Service] ([ServiceID])
)
GO
CREATE TABLE [dbo].[ProductVersion] (
    [ProductVersion] VARCHAR(12) NOT NULL PRIMARY KEY,
    [Description] VARCHAR(100) NOT NULL
)
GO
INSERT INTO [dbo].[ProductVersion] ([ProductVersion], [Description]) VALUES
    ('10.00.1600.2', 'SQL Server 2008 RTM'),
    ('10.50.1600.1', 'SQL Server 2008 R2 RTM'),
    ('11.00.2100.6', 'SQL Server 2012 RTM'),
    ('12.00.2000.8', 'SQL Server 2014 RTM'),
    ('13.00.1601.5', 'SQL Server 2016 RTM'),
    ('13.00.5026.0', 'SQL Server 2016 SP2'),
    ('14.00.1000.1', 'SQL Server 2017 RTM'),
    ('15.00.2000.5', 'SQL Server 2019 RTM')
GO
-- Empties what the checks collect, children first, so that each run starts from a clean repository.
CREATE PROCEDURE [dbo].[ClearAll]
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM [dbo].[IndexFragmentationDetail];
    DELETE FROM [dbo].[DatabaseTableDetail];
    DELETE FROM [dbo].[DatabaseFile];
    DELETE FROM [dbo].[Database];
    DELETE FROM [dbo].[SQLAgentJobDetails];
    DELETE FROM [dbo].[Login];
    DELETE FROM [dbo].[ServiceSetting];
    DELETE FROM [dbo].[ServerDrive];
    DELETE FROM [dbo].[Service];
    DELETE FROM [dbo].[Server];
    RETURN 0
END
GO
-- The description of a product version as the checks store it (the '.0.' written as '.00.').
CREATE FUNCTION [dbo].[GetDescriptionFromProductVersion] (@ProductVersion VARCHAR(12))
RETURNS VARCHAR(100)
AS
BEGIN
    RETURN (SELECT [Description] FROM [dbo].[ProductVersion] WHERE [ProductVersion] = @ProductVersion)
END
GO
