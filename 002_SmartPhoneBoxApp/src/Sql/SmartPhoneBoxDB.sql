-- Schema of the LAN database SmartPhoneBoxDB (MySQL/MariaDB), and of the tables reached through
-- App.entityCommon / App.newEntityCommon. One table per Common/MySqlModel class.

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
  `DeviceNameList` VARCHAR(255),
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
  `Member` VARCHAR(255),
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
  `Content` VARCHAR(255),
  `DateTime` VARCHAR(255),
  PRIMARY KEY (`ID`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `exceptionmessage` (
  `ID` INT NOT NULL AUTO_INCREMENT,
  `PCName` VARCHAR(255),
  `DateTime` DATETIME,
  `message` VARCHAR(255),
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
  `ID` INT,
  `Number` VARCHAR(255),
  `DateTime` VARCHAR(255),
  `IsRecord` TINYINT(1)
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
  `content` VARCHAR(255),
  `username` VARCHAR(255),
  `type` VARCHAR(255),
  `isread` VARCHAR(255),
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
  `UpdateContent` VARCHAR(255),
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
  `ID` INT,
  `CallSid` VARCHAR(255),
  `Phone` VARCHAR(255),
  `Json` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;
