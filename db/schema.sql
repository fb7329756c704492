-- The data dictionary: what the framework reads to build searches, components and enumerations.
-- Loaded on every start; every statement may run again.

CREATE TABLE IF NOT EXISTS dd_product_family (
    name    varchar(64) PRIMARY KEY,          -- the family, e.g. Resources
    owner   varchar(64) NOT NULL              -- its owner, e.g. Welririx: monikers read Owner.Family.CommonID
);

CREATE TABLE IF NOT EXISTS dd_table (
    table_key       integer PRIMARY KEY,
    product_family  varchar(64) NOT NULL REFERENCES dd_product_family (name),
    common_id       varchar(64) NOT NULL,
    physical_name   varchar(64) NOT NULL,
    table_type      varchar(16) NOT NULL DEFAULT 'DATA',   -- DATA or CODE
    UNIQUE (product_family, common_id)
);

CREATE TABLE IF NOT EXISTS dd_column (
    table_key          integer NOT NULL REFERENCES dd_table (table_key),
    physical_name      varchar(64) NOT NULL,
    common_id          varchar(64) NOT NULL,
    db_type            varchar(32) NOT NULL,  -- a System.Data.DbType name: String, Int32, Date, Decimal, ...
    data_type          varchar(32) NOT NULL,  -- the database type name: VARCHAR, LVARCHAR, CHAR, INTEGER, DATE, ...
    length             integer NOT NULL DEFAULT 0,
    key_kind           varchar(8),            -- PRIMARY, UNIQUE or null
    fkey               varchar(64),           -- the referenced table's physical name
    fkey_common_id     varchar(128),          -- the referenced table as Family.CommonID
    use_search_order   integer NOT NULL DEFAULT 0,   -- order among the criteria, 0 for none
    show_search_order  integer NOT NULL DEFAULT 0,   -- order among the result columns, 0 for none
    display_title      varchar(64),
    check_constraint   varchar(256),
    PRIMARY KEY (table_key, physical_name)
);

-- The access ids that guard adding, editing and deleting rows of a code table; -1 means no check.
CREATE TABLE IF NOT EXISTS dd_code_access (
    table_key      integer PRIMARY KEY REFERENCES dd_table (table_key),
    add_access     integer NOT NULL,
    edit_access    integer NOT NULL,
    delete_access  integer NOT NULL
);

-- Agency tables joined to a page's parent table.
CREATE TABLE IF NOT EXISTS dd_page_extension (
    family           varchar(128) NOT NULL,   -- the family of the applet's moniker
    applet           varchar(64) NOT NULL,
    page             varchar(128) NOT NULL,
    child_moniker    varchar(128) NOT NULL,
    parent_moniker   varchar(128) NOT NULL,
    child_property   varchar(64) NOT NULL,
    parent_property  varchar(64) NOT NULL,
    PRIMARY KEY (family, applet, page, child_moniker)
);

-- Components that list the child components of one parent.
CREATE TABLE IF NOT EXISTS dd_component_list (
    list_moniker  varchar(128) PRIMARY KEY,
    item_moniker  varchar(128) NOT NULL
);

-- The names and codes of enumerated columns; a code that is no number is a character code.
CREATE TABLE IF NOT EXISTS dd_enumeration (
    moniker  varchar(128) NOT NULL,
    bind     varchar(128) NOT NULL,
    name     varchar(64) NOT NULL,
    code     varchar(8) NOT NULL,
    PRIMARY KEY (moniker, bind, code)
);

-- The sample business tables.

CREATE TABLE IF NOT EXISTS res_department (
    code            varchar(10) PRIMARY KEY,
    description     varchar(60) NOT NULL,
    effective_date  date,
    expire_date     date
);

CREATE TABLE IF NOT EXISTS res_identity (
    identity_id  integer PRIMARY KEY,
    first_name   varchar(30),
    middle_name  varchar(30),
    last_name    varchar(30)
);

CREATE TABLE IF NOT EXISTS res_contact (
    contact_id   integer PRIMARY KEY,
    identity_id  integer REFERENCES res_identity (identity_id),
    phone        varchar(20)
);

CREATE TABLE IF NOT EXISTS res_employee (
    employee_id      integer PRIMARY KEY,
    employee_number  varchar(12) NOT NULL UNIQUE,
    department_code  varchar(10) REFERENCES res_department (code),
    contact_id       integer REFERENCES res_contact (contact_id),
    supervisor_id    integer REFERENCES res_employee (employee_id),
    status           char(1) NOT NULL DEFAULT 'A' CHECK (status IN ('A', 'I', 'L')),
    is_manager       char(1) NOT NULL DEFAULT 'N' CHECK (is_manager IN ('Y', 'N')),
    hire_date        date,
    effective_date   date,
    expire_date      date
);

CREATE TABLE IF NOT EXISTS agy_employee_extra (
    employee_id   integer PRIMARY KEY REFERENCES res_employee (employee_id),
    badge_number  varchar(12)
);

CREATE TABLE IF NOT EXISTS agy_employee_skill (
    skill_id     integer PRIMARY KEY,
    employee_id  integer NOT NULL REFERENCES res_employee (employee_id),
    skill        varchar(30) NOT NULL
);
