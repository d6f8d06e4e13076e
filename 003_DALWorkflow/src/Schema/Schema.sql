-- Tables that only the given SQL reads or writes (the EF model creates the rest with
-- EnsureCreated). Each section runs on the database that its marker names.
-- database: branch
CREATE TABLE IF NOT EXISTS FingerArea (
    FingerAreaCode INTEGER PRIMARY KEY,
    Name TEXT,
    Arabic_Name TEXT,
    CostCenter TEXT,
    AreaConditions TEXT,
    IsVisible INTEGER NOT NULL DEFAULT 1
);
CREATE TABLE IF NOT EXISTS FingerAreaPoint (
    FingerAreaPointCode INTEGER PRIMARY KEY,
    FingerAreaCode INTEGER NOT NULL,
    Latitude REAL NOT NULL,
    Longitude REAL NOT NULL
);
CREATE TABLE IF NOT EXISTS FingerAreaCheckPointLogs (
    FingerAreaCheckPointLogCode INTEGER PRIMARY KEY,
    EmployeeCode INTEGER NOT NULL,
    DirectionType INTEGER NOT NULL,
    CheckDateTime TEXT NOT NULL,
    DeviceMacAddress TEXT,
    FingerAreaCode INTEGER,
    Latitude REAL,
    Longitude REAL
);
CREATE TABLE IF NOT EXISTS FingerAreaEmployee (
    FingerAreaEmployeeCode INTEGER PRIMARY KEY,
    FingerAreaCode INTEGER NOT NULL,
    EmployeeCode INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS MobileDevices (
    MobileDeviceCode INTEGER PRIMARY KEY,
    SecurityUserCode INTEGER NOT NULL,
    DeviceId TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS WF_UserTrackNotification (
    UserTrackNotificationCode INTEGER PRIMARY KEY,
    UserId INTEGER NOT NULL,
    RequestTypeId INTEGER NOT NULL,
    TrackId INTEGER NOT NULL,
    RecieveEmailNotifications INTEGER NOT NULL DEFAULT 1
);
CREATE TABLE IF NOT EXISTS SecurityUserPrivilege (
    SecurityUserCode INTEGER NOT NULL,
    SecurityPrivilegeCode INTEGER NOT NULL,
    PRIMARY KEY (SecurityUserCode, SecurityPrivilegeCode)
);
CREATE TABLE IF NOT EXISTS SecurityUserSection (
    SecurityUserCode INTEGER NOT NULL,
    SectionCode TEXT NOT NULL,
    PRIMARY KEY (SecurityUserCode, SectionCode)
);
CREATE TABLE IF NOT EXISTS Holidays (
    HolidayDate TEXT PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS EmployeeDayOff (
    EmployeeCode INTEGER NOT NULL,
    DayOfWeek INTEGER NOT NULL,
    PRIMARY KEY (EmployeeCode, DayOfWeek)
);
CREATE TABLE IF NOT EXISTS ClosingPeriod (
    ClosingYear INTEGER NOT NULL,
    ClosingMonth INTEGER NOT NULL,
    PRIMARY KEY (ClosingYear, ClosingMonth)
);
CREATE TABLE IF NOT EXISTS EmployeesSalaryDetails (
    EmployeeCode INTEGER NOT NULL,
    BandCode INTEGER NOT NULL,
    Amount REAL,
    PRIMARY KEY (EmployeeCode, BandCode)
);
CREATE TABLE IF NOT EXISTS VacationCalculationWays (
    VacationCalcCode INTEGER PRIMARY KEY,
    Months1 INTEGER,
    Months2 INTEGER
);
CREATE TABLE IF NOT EXISTS TestImagesMobile (
    TestImagesMobileCode INTEGER PRIMARY KEY,
    ImageBase64 TEXT,
    RequestType INTEGER,
    ImagesName TEXT,
    ExceptionMessage TEXT,
    ActionWhere TEXT,
    AddDate TEXT
);
-- database: log
CREATE TABLE IF NOT EXISTS AuditLog (
    AuditLogCode INTEGER PRIMARY KEY,
    TableName TEXT NOT NULL,
    KeyValues TEXT NOT NULL,
    Action TEXT NOT NULL,
    UserCode INTEGER NOT NULL,
    IPAddress TEXT,
    MenuCode INTEGER NOT NULL,
    WinUserName TEXT,
    ActionDate TEXT NOT NULL
);
-- database: erpclient
CREATE TABLE IF NOT EXISTS Branches (
    BranchId INTEGER PRIMARY KEY,
    ServerName TEXT,
    DataBaseName TEXT,
    LogDatabaseName TEXT,
    PayrollServerName TEXT,
    PayrollDataBaseName TEXT,
    DCenterFolderName TEXT
);
CREATE TABLE IF NOT EXISTS AppSettingsBranches (
    BranchId INTEGER NOT NULL,
    AppSettingId INTEGER NOT NULL,
    ValueSetting TEXT,
    PRIMARY KEY (BranchId, AppSettingId)
);
-- database: payroll
CREATE TABLE IF NOT EXISTS TimeCheckInOutPureData (
    TimeCheckInOutPureDataCode INTEGER PRIMARY KEY,
    EmployeeCode INTEGER NOT NULL,
    MyDate TEXT,
    CHECKTIMEText TEXT,
    MyTime TEXT,
    MachineNumber TEXT,
    InOut TEXT,
    AddBy TEXT,
    MDT TEXT
);
CREATE TABLE IF NOT EXISTS EmployeeDaysOff (
    EmployeeCode INTEGER NOT NULL,
    DayOffDate TEXT NOT NULL,
    PRIMARY KEY (EmployeeCode, DayOffDate)
);
CREATE TABLE IF NOT EXISTS Holidays (
    HolidayCode INTEGER PRIMARY KEY,
    FromDate TEXT NOT NULL,
    ToDate TEXT NOT NULL
);
