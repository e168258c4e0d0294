-- The debug engine's tables (DTTEngine.InitDB), MariaDB: sessions, their requests and items,
-- test executions and suites. IDs are AUTO_INCREMENT: the engine reads them back with @@IDENTITY.
create table if not exists DTTTestSuite (
  SuiteID int auto_increment primary key, SuiteProcName varchar(100), SuiteProcGUID varchar(50));
create table if not exists DTTTestExec (
  TEID int auto_increment primary key, TEResult int, TEParent int);
create table if not exists DTTSessions (
  SessID int auto_increment primary key, SessStart datetime, SessEnd datetime, SessName varchar(50),
  SessUserID int, SessDescr varchar(250), SessHost varchar(100), SessTestSrc int, SessNext int,
  SessResult int, SessTE int, SessSuite int, SessSnapshot longblob);
create table if not exists DTTRequests (
  ReqID int auto_increment primary key, ReqName varchar(255), ReqDescr varchar(255), ReqState int,
  ReqStart datetime, ReqElapsed int, ReqSessionID int);
create table if not exists DTTItems (
  ItemID int auto_increment primary key, ItemLevel int, ItemType int, ItemMsgType int, ItemGuid varchar(50),
  ItemObjType int, ItemName varchar(255), ItemDescr varchar(255), ItemValue text, ItemRecCount int,
  ItemElapsed int, ItemParent int, RequestID int);
