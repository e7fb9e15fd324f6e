-- Schema of the LAN database SmartPhoneBoxDB (MySQL/MariaDB), and of the tables reached through
-- App.entityCommon / App.newEntityCommon. One table per Common/MySqlModel class, then the tables that
-- the plain SQL sent through those connections names. Create the database with CHARACTER SET utf8mb4:
-- the app rebuilds contactsinfo itself (ContactsColumnEditViewModel) without naming a charset.
-- The SQL of the app spells some tables in upper/mixed case (USER, DataPrivilege): on Linux the server
-- needs lower_case_table_names=1 for those queries.
-- Dates the code writes as text ('yyyy-MM-dd HH:mm:ss') and compares as text stay VARCHAR.

CREATE TABLE IF NOT EXISTS `aliyunaccountmanagement` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UserName` VARCHAR(255),
  `Password` VARCHAR(255),
  `IsEnable` TINYINT(1),
  `EndDateTime` VARCHAR(255),
  `IsBindingPCCodeEnable` TINYINT(1),
  `BindingPCCode` TEXT,
  `AIType` VARCHAR(255),
  `AppKey` VARCHAR(255),
  `AccessKeyID` VARCHAR(255),
  `AccessKeySecret` VARCHAR(255),
  `ALYUrl` VARCHAR(255),
  `XFAppID` VARCHAR(255),
  `XFApiKey` VARCHAR(255),
  `BDAppID` VARCHAR(255),
  `BDApiKey` VARCHAR(255),
  `TXAppID` VARCHAR(255),
  `TXSecretID` VARCHAR(255),
  `TXSecretKey` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `ccidphoneinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `CCID` VARCHAR(255),
  `PhoneNumber` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `clientpara` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `pollenable` TINYINT(1),
  `pollwaittime` INT,
  `pollcount` INT,
  `simpinenable` TINYINT(1),
  `simpin` VARCHAR(255),
  `pollgroupenable` TINYINT(1),
  `pollgroupcount` INT,
  `pollgrouptime` INT,
  `mc41allconnectcantcallenable` TINYINT(1),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `cloudmanage` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `ContactName` VARCHAR(255),
  `UserName` VARCHAR(255),
  `Password` VARCHAR(255),
  `DHBHmdEnable` TINYINT(1),
  `DHBHmdMchID` VARCHAR(255),
  `DHBHmdApiKey` VARCHAR(255),
  `DHBHmdUrl` VARCHAR(255),
  `DHBHmdSearchCount` INT,
  `DHBHmdHandType` INT,
  `DHBHmdAutoType` INT,
  `DHBHmdHandCallNumber` VARCHAR(255),
  `DHBHmdAutoCallNumber` VARCHAR(255),
  `DHBHmdAutoCheckEnable` TINYINT(1),
  `DHBHmdAutoCheckType` INT,
  `DHBRecordCheckEnable` TINYINT(1),
  `DHBRecordCheckMchID` VARCHAR(255),
  `DHBRecordCheckApiKey` VARCHAR(255),
  `DHBRecordCheckUrl` VARCHAR(255),
  `DHBRecordCheckSearchCount` INT,
  `DHBRecordCheckCallNumber` VARCHAR(255),
  `MinVersion` VARCHAR(255),
  `IsBindingDeviceName` TINYINT(1),
  `DeviceNameList` TEXT,
  `DHBSIMPIN` VARCHAR(255),
  `DHBDialWait` VARCHAR(255),
  `DHBSwitchSIMCount` VARCHAR(255),
  `IsEnable` TINYINT(1),
  `HmdType` VARCHAR(255),
  `ZLDHmdAppkey` VARCHAR(255),
  `ZLDHmdAppsecret` VARCHAR(255),
  `IsUserClose` TINYINT(1),
  `DevicePasswordEnable` TINYINT(1),
  `DevicePassword` VARCHAR(255),
  `TalkTimeEnable` TINYINT(1),
  `MaxTalkTime` INT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `cloudtalktimemanage` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `CCID` VARCHAR(255),
  `TalkTime` INT,
  `UpdateTime` VARCHAR(255),
  `CloudID` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dataprivilege` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `Member` TEXT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `deviceactivationinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PCName` VARCHAR(255),
  `PCCode` VARCHAR(255),
  `DateTime` VARCHAR(255),
  `IP` VARCHAR(255),
  `DeviceName` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `deviceimeiinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `DeviceName` VARCHAR(255),
  `IMEI` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `deviceupdateinfos` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `DeviceName` VARCHAR(255),
  `StartDateTime` VARCHAR(255),
  `EndDateTime` VARCHAR(255),
  `ModelName` VARCHAR(255),
  `HwVersion` VARCHAR(255),
  `SwVersion` VARCHAR(255),
  `ResetType` TINYINT(1),
  `DataSend` TINYINT(1),
  `LastHwVersion` VARCHAR(255),
  `LastSwVersion` VARCHAR(255),
  `UpdateFileName` VARCHAR(255),
  `UpdateType` TINYINT(1),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `deviceusefunctioninfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `DeviceName` VARCHAR(255),
  `UpdateTime` VARCHAR(255),
  `FMQEnable` TINYINT(1),
  `DTMFEnable` TINYINT(1),
  `CallPlayEnable` TINYINT(1),
  `WebEnable` TINYINT(1),
  `AIEnable` TINYINT(1),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `deviceuseinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PCName` VARCHAR(255),
  `PCCode` VARCHAR(255),
  `IP` VARCHAR(255),
  `DeviceName` VARCHAR(255),
  `DeviceType` VARCHAR(255),
  `HardwareVersion` VARCHAR(255),
  `SoftwareVersion` VARCHAR(255),
  `Datetime` VARCHAR(255),
  `OutCallConnectCount` INT,
  `OutCallUnConnectCount` INT,
  `InCallConnectCount` INT,
  `InCallUnConnectCount` INT,
  `SMSSendSuccessCount` INT,
  `SMSSendFailCount` INT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dhbdata` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PhoneNumber` VARCHAR(255),
  `Score` INT,
  `DataTime` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `errorreportreply` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PCCode` VARCHAR(255),
  `Content` TEXT,
  `DateTime` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `exceptionmessage` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PCName` VARCHAR(255),
  `DateTime` DATETIME,
  `message` TEXT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `interfaceinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `ProjectID` VARCHAR(255),
  `ProjectUrl` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `logininfo` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `userid` INT,
  `islogin` TINYINT(1),
  `ip` VARCHAR(255),
  `logintime` VARCHAR(255),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `mobileunrecord` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Number` VARCHAR(255),
  `DateTime` VARCHAR(255),
  `IsRecord` TINYINT(1),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `privilege` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UserID` INT,
  `IsDeleteSMS` TINYINT(1),
  `IsDeleteCallLog` TINYINT(1),
  `IsLookAllContacts` TINYINT(1),
  `IsImportContacts` TINYINT(1),
  `IsChangeContactsColumn` TINYINT(1),
  `IsDeleteContacts` TINYINT(1),
  `IsSendSMS` TINYINT(1),
  `IsAddGroup` TINYINT(1),
  `IsEditGroup` TINYINT(1),
  `IsDeleteGroup` TINYINT(1),
  `IsEditContacts` TINYINT(1),
  `IsLookAllSMS` TINYINT(1),
  `IsLookAllCallLog` TINYINT(1),
  `IsAdmin` TINYINT(1),
  `IsLookHideNumber` TINYINT(1),
  `IsPlayRecord` TINYINT(1),
  `IsExportRecord` TINYINT(1),
  `IsExportCall` TINYINT(1),
  `IsAddCallNumber` TINYINT(1),
  `IsDeleteCallNumber` TINYINT(1),
  `IsCallInRecord` TINYINT(1),
  `IsCallOutRecord` TINYINT(1),
  `IsHandRecord` TINYINT(1),
  `IsReadSMS` TINYINT(1),
  `IsContactsReturn` TINYINT(1),
  `IsContactsAutoReturn` TINYINT(1),
  `IsExportCallNumber` TINYINT(1),
  `IsExportContacts` TINYINT(1),
  `IsFP` TINYINT(1),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `recordupload` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `userid` INT,
  `recordpath` VARCHAR(255),
  `isupload` TINYINT(1),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `smstable` (
  `ischeck` TINYINT(1),
  `id` INT NOT NULL AUTO_INCREMENT,
  `index` INT,
  `userid` INT,
  `phone` VARCHAR(255),
  `state` VARCHAR(255),
  `datetime` VARCHAR(255),
  `content` TEXT,
  `username` VARCHAR(255),
  `type` VARCHAR(255),
  `isread` VARCHAR(255),
  `devicename` VARCHAR(255),
  `ccid` VARCHAR(100),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `systemset` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Port` INT,
  `RecordPath` VARCHAR(255),
  `IsStopCall` TINYINT(1),
  `StopCallContent` VARCHAR(255),
  `Time1Enable` TINYINT(1),
  `Time1Start` VARCHAR(255),
  `Time1End` VARCHAR(255),
  `Time2Enable` TINYINT(1),
  `Time2Start` VARCHAR(255),
  `Time2End` VARCHAR(255),
  `IsLimitDialNumber` TINYINT(1),
  `LimitDialNumber` INT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `updateinfo` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `ProductName` VARCHAR(255),
  `Remark` VARCHAR(255),
  `Version` VARCHAR(255),
  `DownloadUrl` VARCHAR(255),
  `UpdateContent` TEXT,
  `IsFormat` TINYINT(1),
  `IsCompulsory` TINYINT(1),
  `MinimumVersion` VARCHAR(255),
  `BugVersion` VARCHAR(255),
  `AliyunOssFileName` VARCHAR(255),
  `UpdateID` VARCHAR(255),
  `DownloadType` INT,
  `MD5` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `updateinfo_device` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `ProductName` VARCHAR(255),
  `Remark` VARCHAR(255),
  `DeviceLikeName` VARCHAR(255),
  `MinimumVersion` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `user` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `UserName` VARCHAR(255),
  `Password` VARCHAR(255),
  `IsEnable` TINYINT(1),
  `Remark` VARCHAR(255),
  `GroupID` INT,
  `IsGroupAdmin` TINYINT(1),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `usergroup` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `yxuploadstate` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `CallSid` VARCHAR(255),
  `Phone` VARCHAR(255),
  `Json` TEXT,
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

-- LAN client settings: LoginViewModel/HomeViewModel take the first row, and without one LAN mode
-- refuses to dial (Global.StartupAndListeners.cs reads it unchecked). One row with every option off.
INSERT INTO `clientpara` (`pollenable`, `pollwaittime`, `pollcount`, `simpinenable`, `simpin`, `pollgroupenable`,
  `pollgroupcount`, `pollgrouptime`, `mc41allconnectcantcallenable`)
  SELECT 0, 30, 1, 0, '', 0, 0, 0, 0 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `clientpara`);

-- ---------------------------------------------------------------------------------------------
-- Tables named by the plain SQL sent through Global.LanDBCommon (same SQL as the local SQLite file).
-- ---------------------------------------------------------------------------------------------

-- Call log. answertime is 'yyyy-MM-dd HH:mm:ss' text (compared as text, cut with Substring(0,10),
-- part of the aianswerinfo key and of file names). talktime/type are compared with '0' and read as text.
-- No name/username/smartphoneisowncreate here: the joins with contactsinfo and user select those unqualified.
CREATE TABLE IF NOT EXISTS `calllog` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `userid` INT,
  `devicename` VARCHAR(255),
  `number` VARCHAR(100),
  `ccid` VARCHAR(100),
  `type` VARCHAR(10),
  `answertime` VARCHAR(32),
  `talktime` VARCHAR(20),
  `ringtime` VARCHAR(20),
  `transfertype` VARCHAR(10),
  `dtmf` VARCHAR(255),
  `airesult` VARCHAR(255),
  `isrecord` VARCHAR(10),
  `recordpath` VARCHAR(255),
  `remark` TEXT,
  `aidialogresult` TEXT,
  `localnumber` VARCHAR(100),
  `hmdtype` VARCHAR(10),
  `recordcheckupload` VARCHAR(10),
  `recordchecktaskid` VARCHAR(255),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

-- AI dialogue of a call; aianswerid = number + answertime.
CREATE TABLE IF NOT EXISTS `aianswerinfo` (
  `aianswerid` VARCHAR(255),
  `type` VARCHAR(20),
  `starttime` VARCHAR(50),
  `content` TEXT,
  `audiofile` VARCHAR(255),
  `startts` VARCHAR(50),
  `endts` VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

-- Recording-to-text results, by recording file.
CREATE TABLE IF NOT EXISTS `recordchangestring` (
  `recordfile` VARCHAR(255),
  `result` TEXT
) DEFAULT CHARSET=utf8mb4;

-- Numbers to dial. iscall '0'/'1' and hmdtype '-1'/'0'/'1'/'' are written quoted (hmdtype may be empty).
-- No name/username/talktime/airesult here: CallNumberManageViewModel selects cn.* beside those.
CREATE TABLE IF NOT EXISTS `callnumber` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `userid` INT,
  `number` VARCHAR(100),
  `iscall` VARCHAR(10),
  `datetime` VARCHAR(32),
  `hmdtype` VARCHAR(10),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

-- Contacts, in the layout ContactsColumnEditViewModel rebuilds in LAN mode: id, groupid, userid, the
-- contactscolumn names in order (varchar(100), remark text), smartphoneisowncreate. Custom columns are
-- added by the app (alter table contactsinfo add column ... varchar(100)).
CREATE TABLE IF NOT EXISTS `contactsinfo` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `groupid` INT,
  `userid` INT,
  `name` VARCHAR(100),
  `phone` VARCHAR(100),
  `remark` TEXT,
  `importdatetime` VARCHAR(100),
  `hmdtype` VARCHAR(100),
  `dialtime` VARCHAR(100),
  `dialstate` VARCHAR(100),
  `talkstate` VARCHAR(100),
  `smartphoneisowncreate` TINYINT(1),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

-- The columns of contactsinfo; isedit false = built-in (written as true/false in LAN mode).
CREATE TABLE IF NOT EXISTS `contactscolumn` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100),
  `isedit` TINYINT(1),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;
-- The contacts screens build their columns, searches and table rebuilds from this list, so the
-- built-in columns must be listed.
INSERT INTO `contactscolumn` (`name`, `isedit`)
  SELECT n, 0 FROM (SELECT 'name' AS n UNION ALL SELECT 'phone' UNION ALL SELECT 'remark'
  UNION ALL SELECT 'importdatetime' UNION ALL SELECT 'hmdtype' UNION ALL SELECT 'dialtime'
  UNION ALL SELECT 'dialstate' UNION ALL SELECT 'talkstate') AS builtin
  WHERE NOT EXISTS (SELECT 1 FROM `contactscolumn`);

-- Custom contactsinfo columns that hold phone numbers.
CREATE TABLE IF NOT EXISTS `phonecolumns` (
  `columnname` VARCHAR(100)
) DEFAULT CHARSET=utf8mb4;

-- Contact groups; the app adds -1 'dialunconnected' and -2 'dialconnected' itself.
CREATE TABLE IF NOT EXISTS `contactsgroup` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(100),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;
-- Group 1 'all' is the "all contacts" group: contacts with groupid 0 or none count as group 1, and
-- the contacts screen selects it first.
INSERT INTO `contactsgroup` (`id`, `name`) SELECT 1, 'all' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `contactsgroup`);

-- Blacklist; type '0' = incoming, other = outgoing.
CREATE TABLE IF NOT EXISTS `hmdmanage` (
  `id` INT NOT NULL AUTO_INCREMENT,
  `phonenumber` VARCHAR(100),
  `type` VARCHAR(10),
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------------------------------------
-- Tables named by the plain SQL sent through App.entityCommon.
-- ---------------------------------------------------------------------------------------------

-- Mail sender passwords by `type` ('163', 'host').
CREATE TABLE IF NOT EXISTS `emailinfo` (
  `type` VARCHAR(50),
  `password` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- The work state of a device when it dropped; updatedate 'yyyy-MM-dd', updatedatetime 'yyyy-MM-dd HH:mm:ss'.
CREATE TABLE IF NOT EXISTS `disconnectedinfo` (
  `devicename` VARCHAR(255),
  `updatedate` VARCHAR(10),
  `updatedatetime` VARCHAR(32),
  `devicestate` VARCHAR(50)
) DEFAULT CHARSET=utf8mb4;

-- CommonExcute.InsertDataLog (DataLogModel): who handed contacts to whom
CREATE TABLE IF NOT EXISTS `datalog` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `Number` VARCHAR(255),
  `Type` INT,
  `TypeName` VARCHAR(255),
  `UserID` INT,
  `UserName` VARCHAR(255),
  `OldUserID` VARCHAR(255),
  `OldUserName` VARCHAR(255),
  `NewUserID` VARCHAR(255),
  `NewUserName` VARCHAR(255),
  `DateTime` DATETIME,
  `poi` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;
