CREATE TABLE IF NOT EXISTS Settings (
    SettingsID INTEGER PRIMARY KEY,
    SecondsSaved INTEGER NOT NULL DEFAULT 0,
    IsTrayWhenMinimized INTEGER NOT NULL DEFAULT 0,
    LastUsedProfileID INTEGER NOT NULL DEFAULT 0
);
INSERT OR IGNORE INTO Settings (SettingsID) VALUES (1);

CREATE TABLE IF NOT EXISTS Profiles (
    ProfileID INTEGER PRIMARY KEY,
    Title TEXT,
    BasePath TEXT,
    Description TEXT,
    WrapperHTML TEXT,
    ClearHTML TEXT,
    GridHTML TEXT,
    CodeTemplate TEXT
);

CREATE TABLE IF NOT EXISTS PageTemplates (
    PageTemplateID INTEGER PRIMARY KEY,
    ProfileID INTEGER NOT NULL,
    Title TEXT,
    Template TEXT
);

CREATE TABLE IF NOT EXISTS FormFields (
    FormFieldID INTEGER PRIMARY KEY,
    ProfileID INTEGER NOT NULL,
    Title TEXT,
    Template TEXT,
    Prefix TEXT,
    Suffix TEXT,
    GetTemplate TEXT,
    SetTemplate TEXT,
    IsDefaultField INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS GridColumnTypes (
    GridColumnTypeID INTEGER PRIMARY KEY,
    ProfileID INTEGER NOT NULL,
    Title TEXT,
    Template TEXT,
    IsDefaultField INTEGER NOT NULL DEFAULT 0
);
