-- PhoneZone.db: mobile number ranges (a data file shipped with the program; schema only here).
-- mobilenumber = first 7 digits, mobilearea = "province city", mobiletype = carrier.
CREATE TABLE IF NOT EXISTS mm (
    mobilenumber TEXT, mobilearea TEXT, mobiletype TEXT
);
