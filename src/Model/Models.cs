/*
 * Defines the audit module's data classes, one per table as their summaries name, plus a message
 * for results sent to resource tables kept elsewhere and an interface for auditable resources. The
 * classes hold no logic, only properties. Projects link to a type, flow, step and role by Guid;
 * process, consult and reviewer records carry the project's ProjId. An unset Guid reads as
 * Guid.Empty and an unset DateTime as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace TortaVia.NetTrmp.Audit.Model
{
    /// <summary>
    /// 可审核的资源模型
    /// </summary>
    public interface IAuditBase
    {
        /// <summary>资源的提醒页面地址</summary>
        string WarningUrl { get; }
    }

    /// <summary>
    /// 审核结果消息（发给不在本库更新的资源表）
    /// </summary>
    public class AuditMessage
    {
        /// <summary>消息类型标识</summary>
        public static string MessageTypeId { get; } = "AuditMessage";
        public string CstomerToken { get; set; }
        /// <summary>
        /// TableName, KeyColumnName and AuditStateColumnName name a table, its key column and its
        /// status column; ProjId is the only id the message carries.
        /// </summary>
        public string TableName { get; set; }
        public string AuditStateColumnName { get; set; }
        /// <summary>
        /// Result is a plain int; nothing here ties it to Constants.StepResult or
        /// Constants.AuditStatus, whose codes 1, 4 and 5 overlap.
        /// </summary>
        public int Result { get; set; }
        public string KeyColumnName { get; set; }
        public Guid ProjId { get; set; }
    }

    /// <summary>
    /// 审核项目（audit_proj）
    /// </summary>
    public class AuditProj
    {
        /// <summary>消息类型标识</summary>
        public static string MessageTypeId { get; } = "AuditProj";
        /// <summary>
        /// AuditProc, AuditConsult and EmpSelectrole records each carry this value as their own
        /// ProjId.
        /// </summary>
        public Guid ProjId { get; set; }
        public string ProjName { get; set; }
        public Guid TypeId { get; set; }
        public Guid FlowId { get; set; }
        public Guid StepId { get; set; }
        public Guid RoleId { get; set; }
        /// <summary>
        /// StepNum and StepAgreeNo are plain ints with no range check; AuditProc and AuditConsult
        /// also carry a StepNum.
        /// </summary>
        public int StepNum { get; set; }
        public int StepAgreeNo { get; set; }
        public string CompanyId { get; set; }
        public string TableName { get; set; }
        public string KeyName { get; set; }
        public string AuditName { get; set; }
        /// <summary>
        /// AuditValue holds a Constants.StepResult code, as that enum's summary says for
        /// audit_value; for example 4 is Unknown and 1 is Pass.
        /// </summary>
        public int AuditValue { get; set; }
        public int YearInfo { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public int DelSign { get; set; }
        public string UrlPreview { get; set; }
        /// <summary>
        /// BllTypeFullName and BllAssembly are two strings, a type's full name and an assembly
        /// name; AuditInfoAudit carries the same pair.
        /// </summary>
        public string BllTypeFullName { get; set; }
        public string BllAssembly { get; set; }
    }

    /// <summary>
    /// 审核过程（audit_proc）
    /// </summary>
    public class AuditProc
    {
        public Guid ProcId { get; set; }
        public Guid ProjId { get; set; }
        public Guid StepId { get; set; }
        public Guid RoleId { get; set; }
        /// <summary>
        /// StepEmpId and StepCompanyId are strings, unlike the Guid keys of steps and roles.
        /// </summary>
        public string StepEmpId { get; set; }
        public string StepCompanyId { get; set; }
        public int StepNum { get; set; }
        public string StepNote { get; set; }
        /// <summary>
        /// StepResult is an int, not the enum, so any number is accepted; GetStepRsltLocalString
        /// gives an empty label for codes outside 1 to 7.
        /// </summary>
        public int StepResult { get; set; }
        public DateTime StepTime { get; set; }
    }

    /// <summary>
    /// 会签（audit_consult）
    /// </summary>
    public class AuditConsult
    {
        public Guid ConsultId { get; set; }
        public Guid ProjId { get; set; }
        public Guid FlowId { get; set; }
        public Guid StepId { get; set; }
        public Guid RoleId { get; set; }
        public int StepNum { get; set; }
        public string ConsultEmpId { get; set; }
        public string EmpId { get; set; }
        public string ConsultNote { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime ModifyDate { get; set; }
    }

    /// <summary>
    /// 审核流程（audit_flow_info）
    /// </summary>
    public class AuditFlowInfo
    {
        public Guid FlowId { get; set; }
        public string FlowName { get; set; }
        public string FlowRemark { get; set; }
        public int OrderNo { get; set; }
        public bool IsSystem { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public string DelEmpId { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 审核动作（audit_action_info）
    /// </summary>
    public class AuditActionInfo
    {
        /// <summary>
        /// Same fields as AuditFlowInfo under other names; AuditStepInfo refers to one action by
        /// ActionId.
        /// </summary>
        public Guid ActionId { get; set; }
        public string ActionName { get; set; }
        public string ActionRemark { get; set; }
        public int OrderNo { get; set; }
        public bool IsSystem { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public string DelEmpId { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 角色成员（audit_emp_role）
    /// </summary>
    public class AuditEmpRole
    {
        public Guid EmpRoleId { get; set; }
        public Guid RoleId { get; set; }
        public string EmpId { get; set; }
        public string RoleCompanyId { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 审核角色（audit_role_info；IsDeleted 对应 del_sign）
    /// </summary>
    public class AuditRoleInfo
    {
        public Guid RoleId { get; set; }
        public string RoleName { get; set; }
        public string RoleRemark { get; set; }
        public bool IsSystem { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        /// <summary>
        /// IsDeleted is a bool where the other classes keep an int DelSign; per the summary it maps
        /// to del_sign, so a row's del_sign number has to become a bool here.
        /// </summary>
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 审核步骤（audit_step_info）
    /// </summary>
    public class AuditStepInfo
    {
        public Guid StepId { get; set; }
        public Guid FlowId { get; set; }
        public Guid ActionId { get; set; }
        /// <summary>
        /// EmpSelectrole holds reviewers by StepId and ProjId, the per-project counterpart of this
        /// step's RoleId.
        /// </summary>
        public Guid RoleId { get; set; }
        public int StepOrderNo { get; set; }
        public int StepRepeatNo { get; set; }
        /// <summary>0 角色审核；1 手动选择审核人；2 从角色成员复制审核人</summary>
        public int isauto { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 审核类型（audit_type_info）
    /// </summary>
    public class AuditTypeInfo
    {
        public Guid TypeId { get; set; }
        /// <summary>
        /// UTypeId is the int key beside the Guid TypeId; ITypeInfo offers lookups by either, and
        /// GetTypeID maps the int to the Guid.
        /// </summary>
        public int UTypeId { get; set; }
        public string TypeName { get; set; }
        public string TypeRemark { get; set; }
        public bool IsSystem { get; set; }
        /// <summary>1 时不走审核流程，提交即通过</summary>
        public int IsEnabled { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public string DelEmpId { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 审核类型的年度流程（audit_flow_type）
    /// </summary>
    public class AuditFlowType
    {
        public Guid FlowTypeId { get; set; }
        public Guid TypeId { get; set; }
        public Guid FlowId { get; set; }
        /// <summary>
        /// TypeId, FlowId and YearInfo bind one type to one flow for one year;
        /// IFlowType.GetModelList returns a list for a type and year, so several records may share
        /// them.
        /// </summary>
        public int YearInfo { get; set; }
        /// <summary>流程筛选条件：Name`value 对，以 ^ 分隔；空为全部</summary>
        public string Filter { get; set; }
        public string Description { get; set; }
        public int OrderIndex { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public string DelEmpId { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 项目步骤的审核人（emp_selectrole）
    /// </summary>
    public class EmpSelectrole
    {
        public Guid EmpSelectroleId { get; set; }
        public Guid StepId { get; set; }
        public Guid ProjId { get; set; }
        public string RoleCompanyId { get; set; }
        public string EmpId { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        public string ModifyEmpId { get; set; }
        public DateTime ModifyDate { get; set; }
        public int DelSign { get; set; }
    }

    /// <summary>
    /// 变更审核定义（audit_info_audit）
    /// </summary>
    public class AuditInfoAudit
    {
        /// <summary>
        /// Each AuditInfoAuditRole in listRoles repeats this value as its own InfoId.
        /// </summary>
        public Guid InfoId { get; set; }
        public string InfoName { get; set; }
        public string BllTypeFullName { get; set; }
        public string BllAssembly { get; set; }
        public string AddEmpId { get; set; }
        public DateTime AddDate { get; set; }
        /// <summary>
        /// listRoles below has no initializer, so on a new instance it is null until a caller fills
        /// it, for example from IInfoAudit.GetRoleList.
        /// </summary>
        public int DelSign { get; set; }
        /// <summary>定义的角色</summary>
        public List<AuditInfoAuditRole> listRoles { get; set; }
    }

    /// <summary>
    /// 变更审核定义的角色（audit_info_audit_role）
    /// </summary>
    public class AuditInfoAuditRole
    {
        /// <summary>
        /// There is no key of its own; a row is identified by the pair InfoId and RoleId, which
        /// IInfoAuditRole's Exists and Delete both take.
        /// </summary>
        public Guid InfoId { get; set; }
        public Guid RoleId { get; set; }
    }

    /// <summary>
    /// 模块类型（audit_module_type）
    /// </summary>
    public class ModuleType
    {
        public Guid ID { get; set; }
        public int ModuleCode { get; set; }
        public string ModuleName { get; set; }
        /// <summary>
        /// AuditTypeID is a Guid, so it matches an audit type's Guid TypeId, not its int UTypeId.
        /// </summary>
        public Guid AuditTypeID { get; set; }
        public int RelationType { get; set; }
    }
}
