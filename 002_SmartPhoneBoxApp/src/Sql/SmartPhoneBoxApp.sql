-- SmartPhoneBoxApp.db（我的文档目录）的表结构，由 Config.CheckSQLiteDB 执行：
-- 缺表则建表，旧文件缺列则按下面的列定义补列。每条语句以分号结束，列定义中不要再用逗号或分号。

-- 设置（单行，列名即 LocalConfig 属性名小写，值以文本保存，布尔为 'true'/'false'）
CREATE TABLE IF NOT EXISTS config (
    ip TEXT, point TEXT, websocketenable TEXT, logpath TEXT, recordpath TEXT, logenable TEXT, speechrecognenable TEXT,
    appkey TEXT, token TEXT, incallnoticeenable TEXT, outcallnoticeenable TEXT, silence TEXT, recogncallfront TEXT,
    recogncalllast TEXT, incallrecord TEXT, outcallrecord TEXT, accesskeyid TEXT, accesskeysecret TEXT,
    isincallaudioenable TEXT, isoutcallaudioenable TEXT, incallaudiofile TEXT, outcallaudiofile TEXT,
    incallaudiodevice TEXT, istransferenable TEXT, transferkey TEXT, transferaudiofile TEXT, isincallplayenable TEXT,
    incallplayfile TEXT, isincallautoanswer TEXT, hangupsmsfront TEXT, hangupsmslast TEXT, hangupsmscontent TEXT,
    sendsmstype TEXT, isartificialringenable TEXT, artificialringfile TEXT, smserrorcount TEXT, smscodereplacefrom TEXT,
    smscodereplaceto TEXT, isuploadrecord TEXT, uploadrecordurl TEXT, hangupdtmf TEXT, transferwait TEXT,
    ishangupdtmfenable TEXT, ismonitor TEXT, hangupplayfile TEXT, usbspeaker TEXT, usbmicrophone TEXT,
    usbspeakertalking TEXT, simcallminuteenable TEXT, simcallminutemax TEXT, simcallminutedate TEXT,
    simcallcountenable TEXT, simcallcountmax TEXT, simcallcounthour TEXT, simcallcountcontainunconnection TEXT,
    hidemenuindex TEXT, webhidenumber TEXT, websmsenable TEXT, devicemultienable TEXT, onewayrecord TEXT,
    isautostartenable TEXT, iscloseenable TEXT, isautosetusbaudio TEXT, iscompressrecord TEXT, isautogroup TEXT,
    iscallshowcontacts TEXT, softwaretype TEXT, islimitdial TEXT, istransfertips TEXT, fmqincallenable TEXT,
    fmqtransferenable TEXT, iswebencrypy TEXT, iswebsocketversion TEXT, webaistarttype TEXT, transferdial TEXT,
    transferdialtypewd TEXT, callbackdial TEXT, callbacktype TEXT, jycallbackuserid TEXT, jycallbackappid TEXT,
    jycallbackappkey TEXT, yxcallbackaccountid TEXT, yxcallbacktoken TEXT, yxcallbackappid TEXT, yxcallbackecpid TEXT,
    autochangecmda TEXT, transferdialtype TEXT, syappid TEXT, syappkey TEXT, systemnettype TEXT, cloudmanageenable TEXT,
    cloudmanageusername TEXT, cloudmanagepassword TEXT, doubleaxbversion TEXT, deviceinfoa TEXT, deviceinfox TEXT,
    wcyapikey TEXT, beforedialcheckpin TEXT, showhmdenable TEXT, clipboarddial TEXT, dialshowcontacts TEXT,
    dialautoaddzeroenable TEXT, dialautoaddzeroaera TEXT, dialautoaddzerotype TEXT, saveaudio TEXT, outlinenumber TEXT,
    outlinewait TEXT, dialfirstnumber TEXT, phonemessageenable TEXT, phonemessagewaittime TEXT,
    phonemessagefilename TEXT, phonemessagetime TEXT, restartresetaiandautopush TEXT, recorderrorreconnectdevice TEXT
);
-- 代码只 update config 再读回，需要一行；hidemenuindex 为空时菜单全部隐藏，默认显示 Config.MenuList 的全部菜单
INSERT INTO config (hidemenuindex) SELECT '1,2,3,4,5,7,8,9,10,11,15' WHERE NOT EXISTS (SELECT 1 FROM config);

-- 局域网连接（单行，type '0' 单机 '1' 局域网）
CREATE TABLE IF NOT EXISTS lanconfig (
    ip TEXT, port TEXT, username TEXT, password TEXT, type TEXT, ftpport TEXT, islanonly TEXT
);
INSERT INTO lanconfig (type, islanonly) SELECT '0', '0' WHERE NOT EXISTS (SELECT 1 FROM lanconfig);

-- AI 设置（单行，AISetState）
CREATE TABLE IF NOT EXISTS aiset (
    aienable TEXT, recogncallfront TEXT, recogncalllast TEXT, username TEXT, password TEXT, silence TEXT,
    actionpassword TEXT, hsbenable TEXT, hsbname TEXT, fastreturn TEXT, aiversion TEXT, actionwaittime TEXT
);
INSERT INTO aiset (aienable) SELECT 'false' WHERE NOT EXISTS (SELECT 1 FROM aiset);

-- 网站配置（单行，WebConfig）
CREATE TABLE IF NOT EXISTS webconfig (
    autorecordenable TEXT, autorecordfilenametype TEXT, autouploadlogenable TEXT, autouploadlogurl TEXT,
    autouploadenable TEXT, autouploadtype TEXT, autouploadurl TEXT, accesskeyid TEXT, accesskeysecret TEXT,
    bucketname TEXT, endpoint TEXT, pid TEXT, userwid TEXT, updateid TEXT, txsecretid TEXT, txsecretkey TEXT,
    txbucket TEXT, txregion TEXT, txcospath TEXT, autouploadlogtype TEXT, audiodownloadpath TEXT
);

-- 网站 AI 规则（单行，WebAIConfig）
CREATE TABLE IF NOT EXISTS webaiconfig (
    enable TEXT, aitype TEXT, alyappkey TEXT, alyaccesskeyid TEXT, alyaccesskeysecret TEXT, xfappid TEXT,
    xfapikey TEXT, xfapisecret TEXT, bdappid TEXT, bdapikey TEXT, txappid TEXT, txsecretid TEXT, txsecretkey TEXT,
    silence TEXT, xflang TEXT, alyurl TEXT, url TEXT, cappid TEXT, capikey TEXT, capisecret TEXT,
    noisethreshold TEXT, asrchannels TEXT
);

-- 定时任务（单行，TimingTaskModel）
CREATE TABLE IF NOT EXISTS timingtask (
    enable TEXT, task1enable TEXT, task1startdate TEXT, task1enddate TEXT, task2enable TEXT, task2startdate TEXT,
    task2enddate TEXT, task3enable TEXT, task3startdate TEXT, task3enddate TEXT, task4enable TEXT,
    task4startdate TEXT, task4enddate TEXT
);

-- 辅助设备（单行，PeripheralModel）
CREATE TABLE IF NOT EXISTS peripheral (
    autoswitchsimenable TEXT, interfaceone TEXT, interfacetwo TEXT, interfacethree TEXT, taskone TEXT, tasktwo TEXT,
    taskthree TEXT, taskwaittransfer TEXT, asisenable TEXT, waittime TEXT, waittransferaudio TEXT, remark TEXT,
    waittransfererroraudio TEXT, cbcallcountswitchsim TEXT, usemulticbenable TEXT
);

-- 简易智能流程（单行，EasyAIModel）
CREATE TABLE IF NOT EXISTS easyai (
    whenable TEXT, whaudio TEXT, kcbaudio TEXT, xxkcbenable TEXT, xxkcbaudio TEXT, transferenable TEXT,
    cgendenable TEXT, cgendaudio TEXT, sbendaudio TEXT, trueword TEXT, falseword TEXT
);

-- 局域网权限模板（单行，MySqlModel.Privilege）
CREATE TABLE IF NOT EXISTS privilegemodel (
    id TEXT, userid TEXT, isdeletesms TEXT, isdeletecalllog TEXT, islookallcontacts TEXT, isimportcontacts TEXT,
    ischangecontactscolumn TEXT, isdeletecontacts TEXT, issendsms TEXT, isaddgroup TEXT, iseditgroup TEXT,
    isdeletegroup TEXT, iseditcontacts TEXT, islookallsms TEXT, islookallcalllog TEXT, isadmin TEXT,
    islookhidenumber TEXT, isplayrecord TEXT, isexportrecord TEXT, isexportcall TEXT, isaddcallnumber TEXT,
    isdeletecallnumber TEXT, iscallinrecord TEXT, iscalloutrecord TEXT, ishandrecord TEXT, isreadsms TEXT,
    iscontactsreturn TEXT, iscontactsautoreturn TEXT, isexportcallnumber TEXT, isexportcontacts TEXT, isfp TEXT
);

-- 定制开关（单行，DiyConfigModel；quataroversionrun 对应 Config.IsQuataRoVersionRun）
CREATE TABLE IF NOT EXISTS diyconfig (
    diyprivilege TEXT, isfp TEXT, quataroversionrun TEXT
);

-- 通话记录
CREATE TABLE IF NOT EXISTS calllog (
    id INTEGER PRIMARY KEY AUTOINCREMENT, devicename TEXT, number TEXT, ccid TEXT, type INTEGER, answertime TEXT,
    talktime INTEGER, ringtime INTEGER, transfertype TEXT, dtmf TEXT, airesult TEXT, isrecord TEXT, recordpath TEXT,
    remark TEXT, aidialogresult TEXT, localnumber TEXT, hmdtype TEXT, recordcheckupload TEXT, recordchecktaskid TEXT
);
CREATE TABLE IF NOT EXISTS calllogdetail (
    id INTEGER PRIMARY KEY AUTOINCREMENT, ccid TEXT, datetime TEXT, talktime INTEGER
);
CREATE TABLE IF NOT EXISTS aianswerinfo (
    aianswerid TEXT, type TEXT, starttime TEXT, content TEXT, audiofile TEXT, startts TEXT, endts TEXT
);
CREATE TABLE IF NOT EXISTS recordchangestring (
    recordfile TEXT, result TEXT
);
CREATE TABLE IF NOT EXISTS weberrorcalllogjson (
    id INTEGER PRIMARY KEY AUTOINCREMENT, json TEXT, recount INTEGER
);
CREATE TABLE IF NOT EXISTS phonelog (
    id INTEGER PRIMARY KEY AUTOINCREMENT, phone TEXT
);
CREATE TABLE IF NOT EXISTS callremarktemplate (
    id INTEGER PRIMARY KEY AUTOINCREMENT, value TEXT
);

-- 联系人：contactscolumn 列出 contactsinfo 的列（isedit 'false' 为系统列），修改列时按它重建 contactsinfo
CREATE TABLE IF NOT EXISTS contactsinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT, groupid INTEGER, name TEXT, phone TEXT, remark TEXT, importdatetime TEXT,
    hmdtype TEXT, dialtime TEXT, dialstate TEXT, talkstate TEXT
);
CREATE TABLE IF NOT EXISTS contactscolumn (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, isedit TEXT
);
INSERT INTO contactscolumn (name, isedit) SELECT 'name', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn);
INSERT INTO contactscolumn (name, isedit) SELECT 'phone', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'phone');
INSERT INTO contactscolumn (name, isedit) SELECT 'remark', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'remark');
INSERT INTO contactscolumn (name, isedit) SELECT 'importdatetime', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'importdatetime');
INSERT INTO contactscolumn (name, isedit) SELECT 'hmdtype', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'hmdtype');
INSERT INTO contactscolumn (name, isedit) SELECT 'dialtime', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'dialtime');
INSERT INTO contactscolumn (name, isedit) SELECT 'dialstate', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'dialstate');
INSERT INTO contactscolumn (name, isedit) SELECT 'talkstate', 'false' WHERE NOT EXISTS (SELECT 1 FROM contactscolumn WHERE name = 'talkstate');
CREATE TABLE IF NOT EXISTS phonecolumns (
    columnname TEXT
);
CREATE TABLE IF NOT EXISTS contactsgroup (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT
);
CREATE TABLE IF NOT EXISTS contactscolumnorder (
    id INTEGER PRIMARY KEY, columns TEXT
);
CREATE TABLE IF NOT EXISTS callnumber (
    id INTEGER PRIMARY KEY AUTOINCREMENT, number TEXT, iscall INTEGER, datetime TEXT, hmdtype INTEGER
);
CREATE TABLE IF NOT EXISTS hmdmanage (
    id INTEGER PRIMARY KEY AUTOINCREMENT, phonenumber TEXT, type TEXT
);
CREATE TABLE IF NOT EXISTS taskremind (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, content TEXT, reminddatetime TEXT, createdatetime TEXT,
    excutedatetime TEXT, isexcute TEXT, isdial TEXT, issendsms TEXT, phone TEXT, smscontent TEXT
);

-- 短信
CREATE TABLE IF NOT EXISTS smstable (
    id INTEGER PRIMARY KEY AUTOINCREMENT, phone TEXT, content TEXT, datetime TEXT, type TEXT, isread TEXT,
    devicename TEXT, ccid TEXT, smsid TEXT, ispush TEXT
);
CREATE TABLE IF NOT EXISTS smserrorcount (
    datetime TEXT, ccid TEXT, imei TEXT
);
CREATE TABLE IF NOT EXISTS smssendcount (
    devicename TEXT, datetime TEXT, successcount INTEGER, failcount INTEGER
);

-- 语音识别
CREATE TABLE IF NOT EXISTS speechrecognaction (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, bindingname TEXT, keyword TEXT, audiofile TEXT, smscontent TEXT,
    ishangup TEXT, istransfer TEXT, goto TEXT, gotowait TEXT, waittime TEXT, identtype TEXT, isunrecogn TEXT,
    isgotolastaction TEXT, isrecognany TEXT, iscallin TEXT, iscallout TEXT, ismainaction TEXT, isaimainaction TEXT,
    isgotonextmainaction TEXT, isquestionaction TEXT, audiototext TEXT
);
CREATE TABLE IF NOT EXISTS recognsign (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT
);
CREATE TABLE IF NOT EXISTS recognsigndetails (
    id INTEGER PRIMARY KEY AUTOINCREMENT, signid INTEGER, name TEXT, min TEXT, max TEXT
);
CREATE TABLE IF NOT EXISTS recognhanguppara (
    id INTEGER PRIMARY KEY AUTOINCREMENT, content TEXT, state TEXT
);
CREATE TABLE IF NOT EXISTS aiunrecordlog (
    id INTEGER PRIMARY KEY AUTOINCREMENT, datetime TEXT, phone TEXT, unrecordmsg TEXT
);

-- 设备与 SIM
CREATE TABLE IF NOT EXISTS ccidphonenumber (
    ccid TEXT, phone TEXT
);
CREATE TABLE IF NOT EXISTS ccidpin (
    ccid TEXT, pin TEXT, isenable TEXT, updatetime TEXT
);
CREATE TABLE IF NOT EXISTS devicecyclic (
    count INTEGER, devicelist TEXT, time INTEGER
);
CREATE TABLE IF NOT EXISTS devicenettype (
    devicename TEXT, nettype TEXT
);
CREATE TABLE IF NOT EXISTS dialfirst (
    id INTEGER PRIMARY KEY AUTOINCREMENT, devicename TEXT, first TEXT
);
CREATE TABLE IF NOT EXISTS mc41unconnectphone (
    id INTEGER PRIMARY KEY AUTOINCREMENT, devicename TEXT, phonelist TEXT
);
CREATE TABLE IF NOT EXISTS simcbbinding (
    simcbname TEXT, devicename TEXT
);
CREATE TABLE IF NOT EXISTS otherdeviceuseinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT, simcbname TEXT, cbcallcount INTEGER
);
CREATE TABLE IF NOT EXISTS defaultvolte (
    devicename TEXT
);
CREATE TABLE IF NOT EXISTS deviceusesyncinfo (
    devicename TEXT, datetime TEXT
);
