-- SATemplateDB: schema and rows of the template database that "New File" copies
-- (Resources/SATemplateDB.mfsa, made from this text with: sqlite3 SATemplateDB.mfsa < SATemplateDB.sql).
--
-- Only the tables and columns named in the program's SQL. Rules used:
--  * a column read with GetInt32/GetString/GetBoolean/Convert.To* without a DBNull check is NOT NULL;
--  * every date is TEXT ("yyyy-MM-dd" or "yyyy-MM-dd HH:mm:ss"), never DATE/DATETIME;
--  * a table whose new Id is read back from SQLITE_SEQUENCE is INTEGER PRIMARY KEY AUTOINCREMENT;
--  * other ids are given by the program (MAX + 1), so they are plain INTEGER columns;
--  * LastModified is the epoch seconds value used for the optimistic concurrency checks.
-- Languages, Settings and CompanyStructure stay empty: CreateDB writes them for the new file.

-- Languages: one row per language (Code) and display language (DisplayLang).
-- It must not have LangCode, Version, VersionDate, C1LegislationId, C1SystemId, FieldEnabled
-- or C1LegislationText columns: the joins with it use those names unqualified.
CREATE TABLE Languages (
    Code         TEXT    NOT NULL,
    DisplayLang  TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    LastModified INTEGER NOT NULL DEFAULT 0,
    Visible      INTEGER NOT NULL DEFAULT 1,
    PRIMARY KEY (Code, DisplayLang)
);

-- Settings: one row per LangCode. VersionIs099OrLater probes Recommendations.
CREATE TABLE Settings (
    LangCode        TEXT    NOT NULL PRIMARY KEY,
    LegislationLang TEXT    NOT NULL DEFAULT '',
    OwnerTitle      TEXT    NOT NULL DEFAULT '',
    ContractName    TEXT    NOT NULL DEFAULT '',
    AdminPasswd     TEXT    NOT NULL DEFAULT '',
    Passwd          TEXT    NOT NULL DEFAULT '',
    Recommendations INTEGER NOT NULL DEFAULT 1,
    LastModified    INTEGER NOT NULL DEFAULT 0,
    Logo            BLOB
);

CREATE TABLE AuditTrail (
    ActionDateTime TEXT NOT NULL,
    Description    TEXT NOT NULL DEFAULT ''
);

CREATE TABLE Labels (
    Id             INTEGER PRIMARY KEY,
    LangCode       TEXT    NOT NULL,
    LabelCode      TEXT    NOT NULL,
    LabelCateg     TEXT    NOT NULL DEFAULT '',
    LabelDescr     TEXT    NOT NULL DEFAULT '',
    LastModified   INTEGER NOT NULL DEFAULT 0,
    OrigLabelDescr TEXT    NOT NULL DEFAULT ''
);

-- CompanyStructure: NodeLevel 0 contract, 1 project, 2 site; ParentId -1 for the contract.
CREATE TABLE CompanyStructure (
    Id           INTEGER PRIMARY KEY,
    ParentId     INTEGER NOT NULL DEFAULT -1,
    NodeLevel    INTEGER NOT NULL,
    LastModified INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE CompanyStructureNames (
    NodeId         INTEGER NOT NULL,
    LangCode       TEXT    NOT NULL,
    Name           TEXT    DEFAULT '',
    Country        TEXT    DEFAULT '',
    Address        TEXT    DEFAULT '',
    Contractor     TEXT    DEFAULT '',
    Subcontractors TEXT    DEFAULT '',
    ParentId       INTEGER,
    LastModified   INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (NodeId, LangCode)
);

-- AuditFunctions: no DisplayOrder column (getAuditFunction uses DisplayOrder unqualified).
-- ApprovalHierarchy 1-3 is an approval level, 9 the auditor.
CREATE TABLE AuditFunctions (
    FunctionId        INTEGER NOT NULL,
    LangCode          TEXT    NOT NULL,
    Name              TEXT    NOT NULL DEFAULT '',
    Auditor           INTEGER NOT NULL DEFAULT 0,
    ApprovalHierarchy INTEGER NOT NULL DEFAULT 0,
    LastModified      INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (FunctionId, LangCode)
);

CREATE TABLE Deadlines (
    DeadlineId   INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    DisplayOrder INTEGER,
    LastModified INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (DeadlineId, LangCode)
);

-- Ratings: RatingId 0 means "no rating" in the audit fields.
CREATE TABLE Ratings (
    RatingId     INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    Description  TEXT    NOT NULL DEFAULT '',
    DeadlineId   INTEGER NOT NULL DEFAULT 0,
    CAR          INTEGER NOT NULL DEFAULT 0,
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    LastModified INTEGER NOT NULL DEFAULT 0,
    ColorId      INTEGER NOT NULL DEFAULT 16777215,
    PRIMARY KEY (RatingId, LangCode)
);

-- Protocol: sections 1-13 legislation based, 14 and up ISO 45001 (CreateDB).
CREATE TABLE Sections (
    SectionId    INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Version      INTEGER NOT NULL DEFAULT 0,
    VersionDate  TEXT,
    Name         TEXT    NOT NULL DEFAULT '',
    LastModified INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (SectionId, LangCode, Version)
);

CREATE TABLE Subsections (
    SectionId    INTEGER NOT NULL,
    SubsectionId INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Version      INTEGER NOT NULL DEFAULT 0,
    VersionDate  TEXT,
    Name         TEXT    NOT NULL DEFAULT '',
    LastModified INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (SectionId, SubsectionId, LangCode, Version)
);

-- SSFields: protocol items. C1LegislationId is 0 for the standard product.
-- FieldEnabled NULL or 1 means enabled, 0 disabled.
CREATE TABLE SSFields (
    Id                INTEGER PRIMARY KEY,
    SectionId         INTEGER NOT NULL,
    SubsectionId      INTEGER NOT NULL,
    FieldId           INTEGER NOT NULL,
    LangCode          TEXT    NOT NULL,
    Version           INTEGER NOT NULL DEFAULT 0,
    VersionDate       TEXT,
    Description       TEXT    DEFAULT '',
    Legislation       TEXT    DEFAULT '',
    Citation          TEXT    DEFAULT '',
    EULegislation     TEXT    DEFAULT '',
    LastModified      INTEGER NOT NULL DEFAULT 0,
    C1LegislationId   INTEGER NOT NULL DEFAULT 0,
    C1SystemId        INTEGER NULL,
    C1DisplayOrder    INTEGER NULL,
    FieldEnabled      INTEGER NULL,
    C1LegislationText TEXT NULL
);

-- Audits: LegislationUsed 0 national, 1 European.
CREATE TABLE Audits (
    Id              INTEGER PRIMARY KEY AUTOINCREMENT,
    NodeId          INTEGER NOT NULL,
    AuditNum        INTEGER NOT NULL,
    StartDate       TEXT,
    EndDate         TEXT,
    LegislationUsed INTEGER NOT NULL DEFAULT 0,
    LastModified    INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE AuditDetails (
    AuditId           INTEGER NOT NULL,
    LangCode          TEXT    NOT NULL,
    Auditee           TEXT    DEFAULT '',
    WeatherConditions TEXT    DEFAULT '',
    Other             TEXT    DEFAULT '',
    LastModified      INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (AuditId, LangCode)
);

CREATE TABLE AuditParticipants (
    Id           INTEGER PRIMARY KEY AUTOINCREMENT,
    AuditId      INTEGER NOT NULL,
    FromDate     TEXT,
    ToDate       TEXT,
    FunctionId   INTEGER NOT NULL,
    LastModified INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE AuditParticipantsLang (
    AuditParticipantId INTEGER NOT NULL,
    LangCode           TEXT    NOT NULL,
    FirstName          TEXT    DEFAULT '',
    LastName           TEXT    DEFAULT '',
    ParticipantTitle   TEXT    DEFAULT '',
    Company            TEXT    DEFAULT '',
    LastModified       INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (AuditParticipantId, LangCode)
);

CREATE TABLE AuditSections (
    Id           INTEGER PRIMARY KEY,
    AuditId      INTEGER NOT NULL,
    SectionId    INTEGER NOT NULL,
    LastModified INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE AuditSubsections (
    Id           INTEGER PRIMARY KEY,
    AuditId      INTEGER NOT NULL,
    SectionId    INTEGER NOT NULL,
    SubsectionId INTEGER NOT NULL,
    LastModified INTEGER NOT NULL DEFAULT 0
);

-- AuditFields: RatingId 0 means no rating. An item may repeat in an audit (FieldsMultiple).
CREATE TABLE AuditFields (
    Id           INTEGER PRIMARY KEY AUTOINCREMENT,
    AuditId      INTEGER NOT NULL,
    SectionId    INTEGER NOT NULL,
    SubsectionId INTEGER NOT NULL,
    FieldId      INTEGER NOT NULL,
    Version      INTEGER NOT NULL DEFAULT 0,
    RatingId     INTEGER NOT NULL DEFAULT 0,
    CARNo        INTEGER NOT NULL DEFAULT 0,
    LastModified INTEGER NOT NULL DEFAULT 0
);

-- AuditFieldsLang: "Referencess" is the column name the program uses.
CREATE TABLE AuditFieldsLang (
    AuditId        INTEGER NOT NULL,
    SectionId      INTEGER NOT NULL,
    SubsectionId   INTEGER NOT NULL,
    FieldId        INTEGER NOT NULL,
    LangCode       TEXT    NOT NULL,
    Version        INTEGER DEFAULT 0,
    Findings       TEXT    DEFAULT '',
    Recommendation TEXT    DEFAULT '',
    Comments       TEXT    DEFAULT '',
    Referencess    TEXT    DEFAULT '',
    LastModified   INTEGER NOT NULL DEFAULT 0,
    AuditFieldId   INTEGER
);
CREATE INDEX IdxAuditFieldsLang ON AuditFieldsLang (AuditId, SectionId, SubsectionId, FieldId, LangCode, Version);

CREATE TABLE AuditFieldAttachments (
    Id               INTEGER PRIMARY KEY AUTOINCREMENT,
    AuditId          INTEGER NOT NULL,
    SectionId        INTEGER NOT NULL,
    SubsectionId     INTEGER NOT NULL,
    FieldId          INTEGER NOT NULL,
    LangCode         TEXT    NOT NULL,
    AttachedFileName TEXT    NOT NULL DEFAULT '',
    AttachedFile     BLOB,
    LastModified     INTEGER NOT NULL DEFAULT 0,
    AuditFieldId     INTEGER NULL
);
CREATE INDEX IdxAuditFieldAttachmentsAuditFieldid ON AuditFieldAttachments (AuditFieldId);

-- ApplicationParameters: exactly these two columns in this order (INSERT ... VALUES (@paramId, @paramValue)).
CREATE TABLE ApplicationParameters (
    ParamId    VARCHAR(50)  NOT NULL DEFAULT '' PRIMARY KEY,
    ParamValue VARCHAR(250) NOT NULL DEFAULT ''
);

-- Custom1 tables. C1Legislation is used by the standard product too (LegislationId 0).
-- LegEnabled NULL or 1 means enabled, 0 disabled.
CREATE TABLE C1Legislation (
    Id            INTEGER PRIMARY KEY,
    LegislationId INTEGER NOT NULL,
    LangCode      TEXT    NOT NULL,
    Version       INTEGER NOT NULL DEFAULT 0,
    VersionDate   TEXT,
    Name          TEXT    NOT NULL DEFAULT '',
    DocumentName  TEXT    NOT NULL DEFAULT '',
    DocumentFile  BLOB,
    LastModified  INTEGER NOT NULL DEFAULT 0,
    SystemId      INTEGER NULL,
    DisplayOrder  INTEGER NULL,
    LegEnabled    INTEGER NULL
);

CREATE TABLE C1Audits (
    Id              INTEGER PRIMARY KEY AUTOINCREMENT,
    NodeId          INTEGER NOT NULL,
    AuditNum        INTEGER NOT NULL,
    StartDate       TEXT,
    EndDate         TEXT,
    LegislationUsed INTEGER NOT NULL DEFAULT 0,
    LastModified    INTEGER NOT NULL DEFAULT 0,
    ReportDate      TEXT
);

CREATE TABLE C1AuditFields (
    Id             INTEGER PRIMARY KEY AUTOINCREMENT,
    AuditId        INTEGER NOT NULL,
    SectionId      INTEGER NOT NULL,
    SubsectionId   INTEGER NOT NULL,
    FieldId        INTEGER NOT NULL,
    Version        INTEGER NOT NULL DEFAULT 0,
    RatingId       INTEGER NOT NULL DEFAULT 0,
    CARNo          INTEGER NOT NULL DEFAULT 0,
    LastModified   INTEGER NOT NULL DEFAULT 0,
    ComplianceInd  INTEGER,
    ProgressId     INTEGER,
    DeadlineId     INTEGER,
    CompletionDate TEXT
);

CREATE TABLE C1AuditFieldsLang (
    AuditId        INTEGER NOT NULL,
    SectionId      INTEGER NOT NULL,
    SubsectionId   INTEGER NOT NULL,
    FieldId        INTEGER NOT NULL,
    LangCode       TEXT    NOT NULL,
    Version        INTEGER DEFAULT 0,
    Findings       TEXT    DEFAULT '',
    Recommendation TEXT    DEFAULT '',
    Comments       TEXT    DEFAULT '',
    Referencess    TEXT    DEFAULT '',
    Responsible    TEXT,
    LastModified   INTEGER NOT NULL DEFAULT 0,
    AuditFieldId   INTEGER NULL
);
CREATE INDEX IdxC1AuditFieldsLang ON C1AuditFieldsLang (AuditId, SectionId, SubsectionId, FieldId, LangCode, Version);
CREATE INDEX IdxC1AuditFieldsLangAuditFieldid ON C1AuditFieldsLang (AuditFieldId);

CREATE TABLE C1AuditFieldsProgressHistory (
    Id           INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    AuditFieldId INTEGER NULL,
    ProgressDate TEXT NULL,
    ProgressId   INTEGER NULL
);
CREATE INDEX IdxC1AuditFieldsProgressHistoryAuditFieldid ON C1AuditFieldsProgressHistory (AuditFieldId);

CREATE TABLE C1Ratings (
    RatingId     INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    Description  TEXT    NOT NULL DEFAULT '',
    DeadlineId   INTEGER NOT NULL DEFAULT 0,
    CAR          INTEGER NOT NULL DEFAULT 0,
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    LastModified INTEGER NOT NULL DEFAULT 0,
    ColorId      INTEGER NOT NULL DEFAULT 16777215,
    Factor       INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (RatingId, LangCode)
);

-- C1Deadlines: Name holds a number of days (CAST(Name AS INTEGER)).
CREATE TABLE C1Deadlines (
    DeadlineId   INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    DisplayOrder INTEGER,
    LastModified INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (DeadlineId, LangCode)
);

-- C1Progress: finding types.
CREATE TABLE C1Progress (
    TypeId       INTEGER NOT NULL,
    LangCode     TEXT    NOT NULL,
    Name         TEXT    NOT NULL DEFAULT '',
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    LastModified INTEGER NOT NULL DEFAULT 0,
    ColorId      INTEGER NOT NULL DEFAULT 16777215,
    Factor       INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (TypeId, LangCode)
);

-- Rows. Standard protocol items carry C1LegislationId 0: the audit item picker only offers
-- items whose C1LegislationId is an enabled C1Legislation row, and the report's references
-- read the LegislationId 0 row.
INSERT INTO C1Legislation (LegislationId, LangCode, Version, Name, DocumentName, LastModified, LegEnabled)
    VALUES (0, 'ENG', 0, '', '', 0, 1);
