-- Tables of the audit library (one database per customer). Column names are the ones the BLL reads.
-- The BLL hands in where-fragments written for SQL Server that join strings with +:
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

CREATE TABLE audit_type_info (
    type_id uuid PRIMARY KEY, u_type_id integer, type_name varchar(200), type_remark varchar(500),
    is_system boolean NOT NULL DEFAULT false, isenabled integer NOT NULL DEFAULT 0,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_emp_id varchar(100), del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_action_info (
    action_id uuid PRIMARY KEY, action_name varchar(200), action_remark varchar(500), order_no integer NOT NULL DEFAULT 0,
    is_system boolean NOT NULL DEFAULT false,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_emp_id varchar(100), del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_flow_info (
    flow_id uuid PRIMARY KEY, flow_name varchar(200), flow_remark varchar(500), order_no integer NOT NULL DEFAULT 0,
    is_system boolean NOT NULL DEFAULT false,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_emp_id varchar(100), del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_role_info (
    role_id uuid PRIMARY KEY, role_name varchar(200), role_remark varchar(500), is_system boolean NOT NULL DEFAULT false,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_sign integer NOT NULL DEFAULT 0
);

-- isauto: 0 the step's role audits; 1 reviewers selected by hand; 2 reviewers copied from the role's members
CREATE TABLE audit_step_info (
    step_id uuid PRIMARY KEY, flow_id uuid, action_id uuid, role_id uuid,
    step_order_no integer NOT NULL DEFAULT 0, step_repeat_no integer NOT NULL DEFAULT 1, isauto integer NOT NULL DEFAULT 0,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_sign integer NOT NULL DEFAULT 0
);

-- filter: Name`value pairs separated by ^ that the resource must have; empty matches every resource
CREATE TABLE audit_flow_type (
    flow_type_id uuid PRIMARY KEY, type_id uuid, flow_id uuid, year_info integer NOT NULL DEFAULT 0,
    filter varchar(2000), description varchar(500), order_index integer NOT NULL DEFAULT 0,
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_emp_id varchar(100), del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_emp_role (
    emp_role_id uuid PRIMARY KEY, role_id uuid, emp_id varchar(100), role_company_id varchar(100),
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_proj (
    proj_id uuid PRIMARY KEY, proj_name varchar(500), type_id uuid, flow_id uuid, step_id uuid, role_id uuid,
    step_num integer NOT NULL DEFAULT 0, step_agree_no integer NOT NULL DEFAULT 0, company_id varchar(100),
    table_name varchar(200), key_name varchar(200), audit_name varchar(200), audit_value integer NOT NULL DEFAULT 0,
    year_info integer NOT NULL DEFAULT 0, add_emp_id varchar(100), add_date timestamp, modify_date timestamp,
    del_sign integer NOT NULL DEFAULT 0, url_preview varchar(1000), bll_typefullname varchar(500), bll_assembly varchar(500)
);

CREATE TABLE audit_proc (
    proc_id uuid PRIMARY KEY, proj_id uuid, step_id uuid, role_id uuid, step_emp_id varchar(100),
    step_company_id varchar(100), step_num integer NOT NULL DEFAULT 0, step_note varchar(2000),
    step_result integer NOT NULL DEFAULT 0, step_time timestamp
);

CREATE TABLE audit_consult (
    consult_id uuid PRIMARY KEY, proj_id uuid, flow_id uuid, step_id uuid, role_id uuid, step_num integer NOT NULL DEFAULT 0,
    consult_emp_id varchar(100), emp_id varchar(100), consult_note varchar(2000), add_date timestamp, modify_date timestamp,
    sync_deleteflag integer NOT NULL DEFAULT 0
);

CREATE TABLE emp_selectrole (
    emp_selectrole_id uuid PRIMARY KEY, step_id uuid, proj_id uuid, role_company_id varchar(100), emp_id varchar(100),
    add_emp_id varchar(100), add_date timestamp, modify_emp_id varchar(100), modify_date timestamp,
    del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_info_audit (
    info_id uuid PRIMARY KEY, info_name varchar(200), bll_typefullname varchar(500), bll_assembly varchar(500),
    add_emp_id varchar(100), add_date timestamp, del_sign integer NOT NULL DEFAULT 0
);

CREATE TABLE audit_info_audit_role (
    info_id uuid NOT NULL, role_id uuid NOT NULL, PRIMARY KEY (info_id, role_id)
);

CREATE TABLE audit_module_type (
    id uuid PRIMARY KEY, module_code integer NOT NULL DEFAULT 0, module_name varchar(200), audit_type_id uuid,
    relation_type integer NOT NULL DEFAULT 0
);

-- Who may audit a project at the given step now: the live members of the role that cover the company
-- (a step with isauto 0), otherwise the project's live selected reviewers of that step that cover it.
CREATE FUNCTION audit_now_people(p_proj uuid, p_step uuid, p_role uuid, p_company varchar)
RETURNS TABLE (emp_id varchar) LANGUAGE sql STABLE AS $$
    SELECT r.emp_id FROM audit_step_info s JOIN audit_emp_role r ON s.isauto = 0 AND r.role_id = p_role AND r.del_sign = 0
     WHERE s.step_id = p_step AND (p_company = r.role_company_id OR p_company LIKE r.role_company_id || ':%')
    UNION
    SELECT e.emp_id FROM audit_step_info s JOIN emp_selectrole e ON s.isauto <> 0 AND e.proj_id = p_proj AND e.step_id = p_step AND e.del_sign = 0
     WHERE s.step_id = p_step AND (p_company = e.role_company_id OR p_company LIKE e.role_company_id || ':%')
$$;

-- Process rows with their project's columns (audit history).
CREATE VIEW audit_history AS
SELECT c.*, p.proj_name, p.type_id, p.company_id, p.add_date, p.year_info
  FROM audit_proc c JOIN audit_proj p ON p.proj_id = c.proj_id;

-- Consultations with their project's columns.
CREATE VIEW audit_consult_join AS
SELECT c.*, p.proj_name, p.type_id, p.company_id, p.audit_value, p.year_info
  FROM audit_consult c JOIN audit_proj p ON p.proj_id = c.proj_id;
