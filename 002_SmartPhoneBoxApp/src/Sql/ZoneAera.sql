-- ZoneAera.db: area codes and cities (a data file shipped with the program; schema only here).
CREATE TABLE IF NOT EXISTS city (
    careanum TEXT, cname TEXT
);
