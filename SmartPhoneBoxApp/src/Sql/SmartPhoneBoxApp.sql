-- Schema of the local SQLite file SmartPhoneBoxApp.db (in the user's Documents folder), run by
-- Config.CheckSQLiteDB: missing tables are created and, in an older file, missing columns are added
-- from the definitions below. One statement per ';'; a column definition holds no ',' or ';'.

-- Settings: one row, one column per LocalConfig property (lower case), values kept as text, bools as 'true'/'false';
-- mt7688url (ws://host:port of the WiFi box, read by Global.OpenDeviceMT7688) is set here directly.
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
    phonemessagefilename TEXT, phonemessagetime TEXT, restartresetaiandautopush TEXT, recorderrorreconnectdevice TEXT,
    mt7688url TEXT
);
-- The code only updates config and reads it back, so the row must exist. The row lists every non-system index
-- of Config.MenuList (an empty hidemenuindex shows them all too); systemnettype '0' leaves the
-- device's network mode as it is, point is the WebSocket server's port (recordpath: Config.CheckSQLiteDB).
INSERT INTO config (hidemenuindex, systemnettype, point) SELECT '1,2,3,4,5,7,8,9,10,11,15', '0', '8555' WHERE NOT EXISTS (SELECT 1 FROM config);

-- LAN connection: one row, read as Rows[0]; type '0' = single PC.
CREATE TABLE IF NOT EXISTS lanconfig (
    ip TEXT, port TEXT, username TEXT, password TEXT, type TEXT, ftpport TEXT, islanonly TEXT
);
INSERT INTO lanconfig (type, islanonly) SELECT '0', '0' WHERE NOT EXISTS (SELECT 1 FROM lanconfig);

-- AISetState: one row (updated in place by AISetViewModel).
CREATE TABLE IF NOT EXISTS aiset (
    aienable TEXT, recogncallfront TEXT, recogncalllast TEXT, username TEXT, password TEXT, silence TEXT,
    actionpassword TEXT, hsbenable TEXT, hsbname TEXT, fastreturn TEXT, aiversion TEXT, actionwaittime TEXT
);
INSERT INTO aiset (aienable) SELECT 'false' WHERE NOT EXISTS (SELECT 1 FROM aiset);

-- One-row settings read through Config: WebConfig, WebAIConfig, TimingTaskModel, PeripheralModel,
-- EasyAIModel, the LAN privilege template (MySqlModel.Privilege) and DiyConfigModel.
CREATE TABLE IF NOT EXISTS webconfig (
    autorecordenable TEXT, autorecordfilenametype TEXT, autouploadlogenable TEXT, autouploadlogurl TEXT,
    autouploadenable TEXT, autouploadtype TEXT, autouploadurl TEXT, accesskeyid TEXT, accesskeysecret TEXT,
    bucketname TEXT, endpoint TEXT, pid TEXT, userwid TEXT, updateid TEXT, txsecretid TEXT, txsecretkey TEXT,
    txbucket TEXT, txregion TEXT, txcospath TEXT, autouploadlogtype TEXT, audiodownloadpath TEXT
);

CREATE TABLE IF NOT EXISTS webaiconfig (
    enable TEXT, aitype TEXT, alyappkey TEXT, alyaccesskeyid TEXT, alyaccesskeysecret TEXT, xfappid TEXT,
    xfapikey TEXT, xfapisecret TEXT, bdappid TEXT, bdapikey TEXT, txappid TEXT, txsecretid TEXT, txsecretkey TEXT,
    silence TEXT, xflang TEXT, alyurl TEXT, url TEXT, cappid TEXT, capikey TEXT, capisecret TEXT,
    noisethreshold TEXT, asrchannels TEXT
);

CREATE TABLE IF NOT EXISTS timingtask (
    enable TEXT, task1enable TEXT, task1startdate TEXT, task1enddate TEXT, task2enable TEXT, task2startdate TEXT,
    task2enddate TEXT, task3enable TEXT, task3startdate TEXT, task3enddate TEXT, task4enable TEXT,
    task4startdate TEXT, task4enddate TEXT
);

CREATE TABLE IF NOT EXISTS peripheral (
    autoswitchsimenable TEXT, interfaceone TEXT, interfacetwo TEXT, interfacethree TEXT, taskone TEXT, tasktwo TEXT,
    taskthree TEXT, taskwaittransfer TEXT, asisenable TEXT, waittime TEXT, waittransferaudio TEXT, remark TEXT,
    waittransfererroraudio TEXT, cbcallcountswitchsim TEXT, usemulticbenable TEXT
);

CREATE TABLE IF NOT EXISTS easyai (
    whenable TEXT, whaudio TEXT, kcbaudio TEXT, xxkcbenable TEXT, xxkcbaudio TEXT, transferenable TEXT,
    cgendenable TEXT, cgendaudio TEXT, sbendaudio TEXT, trueword TEXT, falseword TEXT
);

CREATE TABLE IF NOT EXISTS privilegemodel (
    id TEXT, userid TEXT, isdeletesms TEXT, isdeletecalllog TEXT, islookallcontacts TEXT, isimportcontacts TEXT,
    ischangecontactscolumn TEXT, isdeletecontacts TEXT, issendsms TEXT, isaddgroup TEXT, iseditgroup TEXT,
    isdeletegroup TEXT, iseditcontacts TEXT, islookallsms TEXT, islookallcalllog TEXT, isadmin TEXT,
    islookhidenumber TEXT, isplayrecord TEXT, isexportrecord TEXT, isexportcall TEXT, isaddcallnumber TEXT,
    isdeletecallnumber TEXT, iscallinrecord TEXT, iscalloutrecord TEXT, ishandrecord TEXT, isreadsms TEXT,
    iscontactsreturn TEXT, iscontactsautoreturn TEXT, isexportcallnumber TEXT, isexportcontacts TEXT, isfp TEXT
);

-- quataroversionrun is Config.IsQuataRoVersionRun.
CREATE TABLE IF NOT EXISTS diyconfig (
    diyprivilege TEXT, isfp TEXT, quataroversionrun TEXT
);

-- Calls
CREATE TABLE IF NOT EXISTS calllog (
    id INTEGER PRIMARY KEY AUTOINCREMENT, devicename TEXT, number TEXT, ccid TEXT, type INTEGER, answertime TEXT,
    talktime INTEGER, ringtime INTEGER, transfertype TEXT, dtmf TEXT, airesult TEXT, isrecord TEXT, recordpath TEXT,
    remark TEXT, aidialogresult TEXT, localnumber TEXT, hmdtype TEXT, recordcheckupload TEXT, recordchecktaskid TEXT,
    userid INTEGER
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

-- Contacts: contactscolumn lists the columns of contactsinfo (isedit 'false' = built-in); editing a column
-- rebuilds contactsinfo from that list, so contactsinfo is only created when missing, never given columns.
CREATE TABLE IF NOT EXISTS contactsinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT, groupid INTEGER, name TEXT, phone TEXT, remark TEXT, importdatetime TEXT,
    hmdtype TEXT, dialtime TEXT, dialstate TEXT, talkstate TEXT
);
CREATE TABLE IF NOT EXISTS contactscolumn (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, isedit TEXT
);
INSERT INTO contactscolumn (name, isedit) SELECT n, 'false' FROM (SELECT 'name' AS n UNION ALL SELECT 'phone'
    UNION ALL SELECT 'remark' UNION ALL SELECT 'importdatetime' UNION ALL SELECT 'hmdtype' UNION ALL SELECT 'dialtime'
    UNION ALL SELECT 'dialstate' UNION ALL SELECT 'talkstate') WHERE NOT EXISTS (SELECT 1 FROM contactscolumn);
CREATE TABLE IF NOT EXISTS phonecolumns (
    columnname TEXT
);
CREATE TABLE IF NOT EXISTS contactsgroup (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT
);
-- Group 1 'all': contacts with groupid 0 or none count as group 1, and the contacts screen selects it first.
INSERT INTO contactsgroup (id, name) SELECT 1, 'all' WHERE NOT EXISTS (SELECT 1 FROM contactsgroup);
CREATE TABLE IF NOT EXISTS contactscolumnorder (
    id INTEGER PRIMARY KEY, columns TEXT
);
CREATE TABLE IF NOT EXISTS callnumber (
    id INTEGER PRIMARY KEY AUTOINCREMENT, number TEXT, iscall INTEGER, datetime TEXT, hmdtype TEXT
);
CREATE TABLE IF NOT EXISTS hmdmanage (
    id INTEGER PRIMARY KEY AUTOINCREMENT, phonenumber TEXT, type TEXT
);
CREATE TABLE IF NOT EXISTS taskremind (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, content TEXT, reminddatetime TEXT, createdatetime TEXT,
    excutedatetime TEXT, isexcute TEXT, isdial TEXT, issendsms TEXT, phone TEXT, smscontent TEXT
);

-- SMS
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

-- Speech recognition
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

-- Devices and SIM cards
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
