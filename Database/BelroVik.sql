-- The BelroVik reporting database: the tables that FastProjectAdmin fills and the stored
-- procedures that it and the report pages call. Plain T-SQL that SQL Server and SQLite both run.

CREATE TABLE Deliverables (
    WebID uniqueidentifier,
    WebName nvarchar(255),
    UserID nvarchar(50),
    UserName nvarchar(255),
    ListID uniqueidentifier,
    ListName nvarchar(255),
    ItemID int,
    ItemName nvarchar(255),
    StartDate datetime,
    EndDate datetime,
    Status nvarchar(50)
)
GO

CREATE TABLE Tasks (
    WebID uniqueidentifier,
    WebName nvarchar(255),
    UserID nvarchar(50),
    UserName nvarchar(255),
    ListID uniqueidentifier,
    ListName nvarchar(255),
    ItemID int,
    ItemName nvarchar(255),
    StartDate datetime,
    EndDate datetime,
    Status nvarchar(50)
)
GO

CREATE TABLE Issues (
    WebID uniqueidentifier,
    WebName nvarchar(255),
    UserID nvarchar(50),
    UserName nvarchar(255),
    ListID uniqueidentifier,
    ListName nvarchar(255),
    ItemID int,
    ItemName nvarchar(255),
    StartDate datetime,
    EndDate datetime,
    Status nvarchar(50)
)
GO

CREATE TABLE Risks (
    WebID uniqueidentifier,
    WebName nvarchar(255),
    UserID nvarchar(50),
    UserName nvarchar(255),
    ListID uniqueidentifier,
    ListName nvarchar(255),
    ItemID int,
    ItemName nvarchar(255),
    StartDate datetime,
    EndDate datetime,
    Status nvarchar(50)
)
GO

CREATE PROCEDURE TruncateListTables
AS
DELETE FROM Deliverables;
DELETE FROM Tasks;
DELETE FROM Issues;
DELETE FROM Risks;
GO

CREATE PROCEDURE InsertDeliverable
    @WebID uniqueidentifier,
    @WebName nvarchar(255),
    @UserID nvarchar(50),
    @UserName nvarchar(255),
    @ListID uniqueidentifier,
    @ListName nvarchar(255),
    @ItemID int,
    @ItemName nvarchar(255),
    @StartDate datetime = NULL,
    @EndDate datetime = NULL,
    @Status nvarchar(50) = NULL
AS
INSERT INTO Deliverables (WebID, WebName, UserID, UserName, ListID, ListName, ItemID, ItemName, StartDate, EndDate, Status)
VALUES (@WebID, @WebName, @UserID, @UserName, @ListID, @ListName, @ItemID, @ItemName, @StartDate, @EndDate, @Status)
GO

CREATE PROCEDURE InsertTask
    @WebID uniqueidentifier,
    @WebName nvarchar(255),
    @UserID nvarchar(50),
    @UserName nvarchar(255),
    @ListID uniqueidentifier,
    @ListName nvarchar(255),
    @ItemID int,
    @ItemName nvarchar(255),
    @StartDate datetime = NULL,
    @EndDate datetime = NULL,
    @Status nvarchar(50) = NULL
AS
INSERT INTO Tasks (WebID, WebName, UserID, UserName, ListID, ListName, ItemID, ItemName, StartDate, EndDate, Status)
VALUES (@WebID, @WebName, @UserID, @UserName, @ListID, @ListName, @ItemID, @ItemName, @StartDate, @EndDate, @Status)
GO

CREATE PROCEDURE InsertIssue
    @WebID uniqueidentifier,
    @WebName nvarchar(255),
    @UserID nvarchar(50),
    @UserName nvarchar(255),
    @ListID uniqueidentifier,
    @ListName nvarchar(255),
    @ItemID int,
    @ItemName nvarchar(255),
    @StartDate datetime = NULL,
    @EndDate datetime = NULL,
    @Status nvarchar(50) = NULL
AS
INSERT INTO Issues (WebID, WebName, UserID, UserName, ListID, ListName, ItemID, ItemName, StartDate, EndDate, Status)
VALUES (@WebID, @WebName, @UserID, @UserName, @ListID, @ListName, @ItemID, @ItemName, @StartDate, @EndDate, @Status)
GO

CREATE PROCEDURE InsertRisk
    @WebID uniqueidentifier,
    @WebName nvarchar(255),
    @UserID nvarchar(50),
    @UserName nvarchar(255),
    @ListID uniqueidentifier,
    @ListName nvarchar(255),
    @ItemID int,
    @ItemName nvarchar(255),
    @StartDate datetime = NULL,
    @EndDate datetime = NULL,
    @Status nvarchar(50) = NULL
AS
INSERT INTO Risks (WebID, WebName, UserID, UserName, ListID, ListName, ItemID, ItemName, StartDate, EndDate, Status)
VALUES (@WebID, @WebName, @UserID, @UserName, @ListID, @ListName, @ItemID, @ItemName, @StartDate, @EndDate, @Status)
GO

CREATE PROCEDURE GetProjectsCount
AS
SELECT COUNT(DISTINCT WebID) FROM (
    SELECT WebID FROM Deliverables
    UNION ALL SELECT WebID FROM Tasks
    UNION ALL SELECT WebID FROM Issues
    UNION ALL SELECT WebID FROM Risks
) AS AllItems
GO

CREATE PROCEDURE GetUsersCount
AS
SELECT COUNT(DISTINCT UserID) FROM (
    SELECT UserID FROM Deliverables
    UNION ALL SELECT UserID FROM Tasks
    UNION ALL SELECT UserID FROM Issues
    UNION ALL SELECT UserID FROM Risks
) AS AllItems
GO

CREATE PROCEDURE GetDeliverablesCount
AS
SELECT COUNT(*) FROM Deliverables
GO

CREATE PROCEDURE GetTasksCount
AS
SELECT COUNT(*) FROM Tasks
GO

CREATE PROCEDURE GetIssuesCount
AS
SELECT COUNT(*) FROM Issues
GO

CREATE PROCEDURE GetRisksCount
AS
SELECT COUNT(*) FROM Risks
GO

CREATE PROCEDURE GetTasksProjectNames
AS
SELECT DISTINCT WebName FROM Tasks ORDER BY WebName
GO

CREATE PROCEDURE GetTasksProjectStatus
AS
SELECT DISTINCT Status FROM Tasks ORDER BY Status
GO

CREATE PROCEDURE GetTasksProjects
    @WebName nvarchar(255) = NULL
AS
SELECT DISTINCT WebName FROM Tasks WHERE @WebName IS NULL OR WebName = @WebName ORDER BY WebName
GO

CREATE PROCEDURE GetTasks
    @WebName nvarchar(255),
    @Status nvarchar(50) = NULL
AS
SELECT ItemName, UserName, StartDate, EndDate, Status FROM Tasks
WHERE WebName = @WebName AND (@Status IS NULL OR Status = @Status)
ORDER BY ItemName
GO

-- An item is late when its due date has passed while it is still open.
CREATE PROCEDURE GetTaskProgress
AS
SELECT WebName,
    CAST(100 * SUM(CASE WHEN EndDate < CURRENT_TIMESTAMP AND COALESCE(Status, '') NOT IN ('Completed') THEN 0 ELSE 1 END) / COUNT(*) AS int) AS Progress
FROM Tasks GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetTaskStatus
AS
SELECT WebName,
    CAST(SUM(CASE WHEN Status = 'Not Started' THEN 1 ELSE 0 END) AS int) AS NotStarted,
    CAST(SUM(CASE WHEN Status = 'In Progress' THEN 1 ELSE 0 END) AS int) AS InProgress,
    CAST(SUM(CASE WHEN Status = 'Completed' THEN 1 ELSE 0 END) AS int) AS Completed,
    CAST(SUM(CASE WHEN Status = 'Deferred' THEN 1 ELSE 0 END) AS int) AS Deferred,
    CAST(SUM(CASE WHEN Status = 'Waiting on someone else' THEN 1 ELSE 0 END) AS int) AS Waiting
FROM Tasks GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetIssuesProjectNames
AS
SELECT DISTINCT WebName FROM Issues ORDER BY WebName
GO

CREATE PROCEDURE GetIssuesProjectStatus
AS
SELECT DISTINCT Status FROM Issues ORDER BY Status
GO

CREATE PROCEDURE GetIssuesProjects
    @WebName nvarchar(255) = NULL
AS
SELECT DISTINCT WebName FROM Issues WHERE @WebName IS NULL OR WebName = @WebName ORDER BY WebName
GO

CREATE PROCEDURE GetIssues
    @WebName nvarchar(255),
    @Status nvarchar(50) = NULL
AS
SELECT ItemName, UserName, StartDate, EndDate, Status FROM Issues
WHERE WebName = @WebName AND (@Status IS NULL OR Status = @Status)
ORDER BY ItemName
GO

-- An item is late when its due date has passed while it is still open.
CREATE PROCEDURE GetIssueProgress
AS
SELECT WebName,
    CAST(100 * SUM(CASE WHEN EndDate < CURRENT_TIMESTAMP AND COALESCE(Status, '') NOT IN ('Resolved', 'Closed') THEN 0 ELSE 1 END) / COUNT(*) AS int) AS Progress
FROM Issues GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetIssueStatus
AS
SELECT WebName,
    CAST(SUM(CASE WHEN Status = 'Active' THEN 1 ELSE 0 END) AS int) AS Active,
    CAST(SUM(CASE WHEN Status = 'Resolved' THEN 1 ELSE 0 END) AS int) AS Resolved,
    CAST(SUM(CASE WHEN Status = 'Closed' THEN 1 ELSE 0 END) AS int) AS Closed
FROM Issues GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetRisksProjectNames
AS
SELECT DISTINCT WebName FROM Risks ORDER BY WebName
GO

CREATE PROCEDURE GetRisksProjectStatus
AS
SELECT DISTINCT Status FROM Risks ORDER BY Status
GO

CREATE PROCEDURE GetRisksProjects
    @WebName nvarchar(255) = NULL
AS
SELECT DISTINCT WebName FROM Risks WHERE @WebName IS NULL OR WebName = @WebName ORDER BY WebName
GO

CREATE PROCEDURE GetRisks
    @WebName nvarchar(255),
    @Status nvarchar(50) = NULL
AS
SELECT ItemName, UserName, StartDate, EndDate, Status FROM Risks
WHERE WebName = @WebName AND (@Status IS NULL OR Status = @Status)
ORDER BY ItemName
GO

-- An item is late when its due date has passed while it is still open.
CREATE PROCEDURE GetRiskProgress
AS
SELECT WebName,
    CAST(100 * SUM(CASE WHEN EndDate < CURRENT_TIMESTAMP AND COALESCE(Status, '') NOT IN ('Closed') THEN 0 ELSE 1 END) / COUNT(*) AS int) AS Progress
FROM Risks GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetRiskStatus
AS
SELECT WebName,
    CAST(SUM(CASE WHEN Status = 'Active' THEN 1 ELSE 0 END) AS int) AS Active,
    CAST(SUM(CASE WHEN Status = 'Postponed' THEN 1 ELSE 0 END) AS int) AS Postponed,
    CAST(SUM(CASE WHEN Status = 'Closed' THEN 1 ELSE 0 END) AS int) AS Closed
FROM Risks GROUP BY WebName ORDER BY WebName
GO

CREATE PROCEDURE GetDeliverableStatusByUser
AS
SELECT UserName,
    CAST(SUM(CASE WHEN Status = 'Not Started' THEN 1 ELSE 0 END) AS int) AS NotStarted,
    CAST(SUM(CASE WHEN Status = 'In Progress' THEN 1 ELSE 0 END) AS int) AS InProgress,
    CAST(SUM(CASE WHEN Status = 'Completed' THEN 1 ELSE 0 END) AS int) AS Completed,
    CAST(SUM(CASE WHEN Status = 'Deferred' THEN 1 ELSE 0 END) AS int) AS Deferred,
    CAST(SUM(CASE WHEN Status = 'Waiting on someone else' THEN 1 ELSE 0 END) AS int) AS Waiting
FROM Deliverables GROUP BY UserName ORDER BY UserName
GO

CREATE PROCEDURE GetTaskStatusByUser
AS
SELECT UserName,
    CAST(SUM(CASE WHEN Status = 'Not Started' THEN 1 ELSE 0 END) AS int) AS NotStarted,
    CAST(SUM(CASE WHEN Status = 'In Progress' THEN 1 ELSE 0 END) AS int) AS InProgress,
    CAST(SUM(CASE WHEN Status = 'Completed' THEN 1 ELSE 0 END) AS int) AS Completed,
    CAST(SUM(CASE WHEN Status = 'Deferred' THEN 1 ELSE 0 END) AS int) AS Deferred,
    CAST(SUM(CASE WHEN Status = 'Waiting on someone else' THEN 1 ELSE 0 END) AS int) AS Waiting
FROM Tasks GROUP BY UserName ORDER BY UserName
GO

CREATE PROCEDURE GetIssueStatusbyUser
AS
SELECT UserName,
    CAST(SUM(CASE WHEN Status = 'Active' THEN 1 ELSE 0 END) AS int) AS Active,
    CAST(SUM(CASE WHEN Status = 'Resolved' THEN 1 ELSE 0 END) AS int) AS Resolved,
    CAST(SUM(CASE WHEN Status = 'Closed' THEN 1 ELSE 0 END) AS int) AS Closed
FROM Issues GROUP BY UserName ORDER BY UserName
GO

CREATE PROCEDURE GetRiskStatusByUser
AS
SELECT UserName,
    CAST(SUM(CASE WHEN Status = 'Active' THEN 1 ELSE 0 END) AS int) AS Active,
    CAST(SUM(CASE WHEN Status = 'Postponed' THEN 1 ELSE 0 END) AS int) AS Postponed,
    CAST(SUM(CASE WHEN Status = 'Closed' THEN 1 ELSE 0 END) AS int) AS Closed
FROM Risks GROUP BY UserName ORDER BY UserName
GO
