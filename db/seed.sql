-- Small sample content and the dictionary rows that describe it. Loaded on every start;
-- rows already there are kept.

INSERT INTO dd_product_family (name, owner) VALUES
    ('Resources', 'Welririx'),
    ('Custom', 'Agency')
ON CONFLICT DO NOTHING;

INSERT INTO dd_table (table_key, product_family, common_id, physical_name, table_type) VALUES
    (1, 'Resources', 'Department', 'res_department', 'CODE'),
    (2, 'Resources', 'Employee', 'res_employee', 'DATA'),
    (3, 'Resources', 'Contact', 'res_contact', 'DATA'),
    (4, 'Resources', 'Identity', 'res_identity', 'DATA'),
    (5, 'Custom', 'EmployeeExtra', 'agy_employee_extra', 'DATA'),
    (6, 'Custom', 'EmployeeSkill', 'agy_employee_skill', 'DATA')
ON CONFLICT DO NOTHING;

INSERT INTO dd_column (table_key, physical_name, common_id, db_type, data_type, length, key_kind, fkey, fkey_common_id,
                       use_search_order, show_search_order, display_title, check_constraint) VALUES
    (1, 'code', 'Code', 'String', 'VARCHAR', 10, 'PRIMARY', NULL, NULL, 1, 1, 'Code', NULL),
    (1, 'description', 'Description', 'String', 'VARCHAR', 60, NULL, NULL, NULL, 2, 2, 'Description', NULL),
    (1, 'effective_date', 'EffectiveDate', 'Date', 'DATE', 10, NULL, NULL, NULL, 0, 3, 'Effective', NULL),
    (1, 'expire_date', 'ExpireDate', 'Date', 'DATE', 10, NULL, NULL, NULL, 0, 4, 'Expires', NULL),
    (2, 'employee_id', 'EmployeeID', 'Int32', 'INTEGER', 10, 'PRIMARY', NULL, NULL, 0, 0, 'Employee ID', NULL),
    (2, 'employee_number', 'EmployeeNumber', 'String', 'VARCHAR', 12, 'UNIQUE', NULL, NULL, 1, 1, 'Number', NULL),
    (2, 'department_code', 'Department', 'String', 'VARCHAR', 10, NULL, 'res_department', 'Resources.Department', 2, 2, 'Department', NULL),
    (2, 'contact_id', 'Contact', 'Int32', 'INTEGER', 10, NULL, 'res_contact', 'Resources.Contact', 0, 0, 'Contact', NULL),
    (2, 'supervisor_id', 'Supervisor', 'Int32', 'INTEGER', 10, NULL, 'res_employee', 'Resources.Employee', 0, 0, 'Supervisor', NULL),
    (2, 'status', 'Status', 'String', 'CHAR', 1, NULL, NULL, NULL, 3, 3, 'Status', 'status IN (''A'', ''I'', ''L'')'),
    (2, 'is_manager', 'IsManager', 'String', 'CHAR', 1, NULL, NULL, NULL, 4, 4, 'Manager', 'is_manager IN (''Y'', ''N'')'),
    (2, 'hire_date', 'HireDate', 'Date', 'DATE', 10, NULL, NULL, NULL, 5, 5, 'Hired', NULL),
    (2, 'effective_date', 'EffectiveDate', 'Date', 'DATE', 10, NULL, NULL, NULL, 0, 0, 'Effective', NULL),
    (2, 'expire_date', 'ExpireDate', 'Date', 'DATE', 10, NULL, NULL, NULL, 0, 0, 'Expires', NULL),
    (3, 'contact_id', 'ContactID', 'Int32', 'INTEGER', 10, 'PRIMARY', NULL, NULL, 0, 0, 'Contact ID', NULL),
    (3, 'identity_id', 'Identity', 'Int32', 'INTEGER', 10, NULL, 'res_identity', 'Resources.Identity', 0, 0, 'Identity', NULL),
    (3, 'phone', 'Phone', 'String', 'VARCHAR', 20, NULL, NULL, NULL, 1, 1, 'Phone', NULL),
    (4, 'identity_id', 'IdentityID', 'Int32', 'INTEGER', 10, 'PRIMARY', NULL, NULL, 0, 0, 'Identity ID', NULL),
    (4, 'first_name', 'FirstName', 'String', 'VARCHAR', 30, NULL, NULL, NULL, 1, 1, 'First Name', NULL),
    (4, 'middle_name', 'MiddleName', 'String', 'VARCHAR', 30, NULL, NULL, NULL, 0, 2, 'Middle Name', NULL),
    (4, 'last_name', 'LastName', 'String', 'VARCHAR', 30, NULL, NULL, NULL, 2, 3, 'Last Name', NULL),
    (5, 'employee_id', 'EmployeeID', 'Int32', 'INTEGER', 10, 'PRIMARY', 'res_employee', 'Resources.Employee', 0, 0, 'Employee', NULL),
    (5, 'badge_number', 'BadgeNumber', 'String', 'VARCHAR', 12, NULL, NULL, NULL, 1, 1, 'Badge', NULL),
    (6, 'skill_id', 'SkillID', 'Int32', 'INTEGER', 10, 'PRIMARY', NULL, NULL, 0, 0, 'Skill ID', NULL),
    (6, 'employee_id', 'EmployeeID', 'Int32', 'INTEGER', 10, NULL, 'res_employee', 'Resources.Employee', 0, 0, 'Employee', NULL),
    (6, 'skill', 'Skill', 'String', 'VARCHAR', 30, NULL, NULL, NULL, 1, 1, 'Skill', NULL)
ON CONFLICT DO NOTHING;

INSERT INTO dd_code_access (table_key, add_access, edit_access, delete_access) VALUES
    (1, 101, 102, 103)
ON CONFLICT DO NOTHING;

INSERT INTO dd_component_list (list_moniker, item_moniker) VALUES
    ('Agency.Custom.EmployeeSkillList', 'Agency.Custom.EmployeeSkill')
ON CONFLICT DO NOTHING;

-- The example custom search (EmployeeSearch.ascx) joins the agency tables to Employee.
INSERT INTO dd_page_extension (family, applet, page, child_moniker, parent_moniker, child_property, parent_property) VALUES
    ('Welririx.Search', 'SearchApplet', 'EmployeeSearch.ascx', 'Agency.Custom.EmployeeExtra', 'Welririx.Resources.Employee', 'EmployeeID', 'EmployeeID'),
    ('Welririx.Search', 'SearchApplet', 'EmployeeSearch.ascx', 'Agency.Custom.EmployeeSkillList', 'Welririx.Resources.Employee', 'EmployeeID', 'EmployeeID')
ON CONFLICT DO NOTHING;

INSERT INTO dd_enumeration (moniker, bind, name, code) VALUES
    ('Welririx.Resources.Employee', 'Employee.Status', 'Active', 'A'),
    ('Welririx.Resources.Employee', 'Employee.Status', 'Inactive', 'I'),
    ('Welririx.Resources.Employee', 'Employee.Status', 'OnLeave', 'L')
ON CONFLICT DO NOTHING;

INSERT INTO res_department (code, description, effective_date, expire_date) VALUES
    ('ADM', 'Administration', '2020-01-01', NULL),
    ('ENG', 'Engineering', '2020-01-01', NULL),
    ('FIN', 'Finance', '2020-01-01', '2099-12-31'),
    ('OPS', 'Operations', '2021-06-01', NULL),
    ('OLD', 'Old Records', '2015-01-01', '2021-12-31'),
    ('TMP', 'Temporary Projects', '2019-01-01', '2023-06-30'),
    ('NEW', 'New Ventures', '2099-01-01', NULL)
ON CONFLICT DO NOTHING;

INSERT INTO res_identity (identity_id, first_name, middle_name, last_name) VALUES
    (1, 'Alice', 'M', 'Smith'),
    (2, 'Bob', NULL, 'Smyth'),
    (3, 'Carol', 'J', 'Jones'),
    (4, 'David', NULL, 'Brown'),
    (5, 'Erin', 'K', 'Taylor'),
    (6, 'Frank', NULL, 'Smith')
ON CONFLICT DO NOTHING;

INSERT INTO res_contact (contact_id, identity_id, phone) VALUES
    (1, 1, '555-0101'), (2, 2, '555-0102'), (3, 3, '555-0103'),
    (4, 4, '555-0104'), (5, 5, '555-0105'), (6, 6, '555-0106')
ON CONFLICT DO NOTHING;

INSERT INTO res_employee (employee_id, employee_number, department_code, contact_id, supervisor_id, status, is_manager,
                          hire_date, effective_date, expire_date) VALUES
    (1, 'E001', 'ADM', 1, NULL, 'A', 'Y', '2018-03-01', '2018-03-01', NULL),
    (2, 'E002', 'ENG', 2, 1, 'A', 'Y', '2019-05-15', '2019-05-15', NULL),
    (3, 'E003', 'ENG', 3, 2, 'A', 'N', '2020-09-01', '2020-09-01', NULL),
    (4, 'E004', 'OLD', 4, 1, 'I', 'N', '2016-02-01', '2016-02-01', '2021-12-31'),
    (5, 'E005', 'FIN', 5, 1, 'L', 'N', '2021-11-20', '2021-11-20', NULL),
    (6, 'E006', 'OPS', 6, 2, 'A', 'N', '2022-04-04', '2022-04-04', NULL)
ON CONFLICT DO NOTHING;

INSERT INTO agy_employee_extra (employee_id, badge_number) VALUES
    (1, 'B-100'), (2, 'B-200'), (3, 'B-300'), (6, 'B-600')
ON CONFLICT DO NOTHING;

INSERT INTO agy_employee_skill (skill_id, employee_id, skill) VALUES
    (1, 2, 'Welding'), (2, 2, 'Drafting'), (3, 3, 'Drafting'), (4, 6, 'Forklift')
ON CONFLICT DO NOTHING;

-- More employees, so that a search of all of them fills more than one page of the grid.
INSERT INTO res_identity (identity_id, first_name, last_name)
    SELECT g, 'Temp', 'Worker' || g FROM generate_series(101, 124) g
ON CONFLICT DO NOTHING;
INSERT INTO res_contact (contact_id, identity_id) SELECT g, g FROM generate_series(101, 124) g
ON CONFLICT DO NOTHING;
INSERT INTO res_employee (employee_id, employee_number, department_code, contact_id, supervisor_id, hire_date, effective_date)
    SELECT g, 'E' || g, 'OPS', g, 6, DATE '2023-01-01' + g, DATE '2023-01-01' + g FROM generate_series(101, 124) g
ON CONFLICT DO NOTHING;
