-- Hsb\AISetGenerate.db: the database inside an imported script package (checked only once imported).
-- The text columns of speechrecognaction are stored encrypted with AISetState.ActionPassword.
CREATE TABLE IF NOT EXISTS speechrecognaction (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, bindingname TEXT, keyword TEXT, audiofile TEXT, smscontent TEXT,
    ishangup TEXT, istransfer TEXT, goto TEXT, gotowait TEXT, waittime TEXT, identtype TEXT, isunrecogn TEXT,
    isgotolastaction TEXT, isrecognany TEXT, iscallin TEXT, iscallout TEXT, ismainaction TEXT, isaimainaction TEXT,
    isgotonextmainaction TEXT, isquestionaction TEXT, audiototext TEXT
);
-- The row whose actionname is 'SystemQuestionCount' holds the overall question limit.
CREATE TABLE IF NOT EXISTS actionmaxcount (
    id INTEGER PRIMARY KEY AUTOINCREMENT, actionname TEXT, maxcount INTEGER, maxgoto TEXT
);
CREATE TABLE IF NOT EXISTS recognsign (
    id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT
);
CREATE TABLE IF NOT EXISTS recognsigndetails (
    id INTEGER PRIMARY KEY AUTOINCREMENT, signid INTEGER, name TEXT, min TEXT, max TEXT
);
