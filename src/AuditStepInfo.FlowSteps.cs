/*
 * Business-layer operations on audit flow steps. Most methods forward their arguments,
 * customerToken included, to the static dal declared in the other part of this partial class. Four
 * methods have logic of their own. GetStepName turns step ids that are not Guids into fixed
 * labels. CanAuditInCurrentStep looks up a step's role and then asks AuditEmpRole.
 * CheakIsAutoByProjID reads a project through AuditProj and classifies its flow's steps by the
 * isauto column. CopyRoleEmpByProj builds EmpSelectrole rows from the role members of the
 * project's company for every isauto "2" step, then writes them all in one InsertList call.
 */
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TortaVia.NetTrmp.Audit.BLL
{
	public partial class AuditStepInfo
    {
        public static TortaVia.NetTrmp.Audit.Model.AuditStepInfo GetModel(string customerToken, System.Guid flow_id, System.Guid action_id)
        {
            return dal.GetModel(customerToken, flow_id, action_id);
        }

        /// <summary>
        /// GetNextStep, GetNextStepID, GetPrevStepID and GetFirstStepID only pass through. Which
        /// step counts as next, previous or first is decided by the dal, not here.
        /// </summary>
        internal static TortaVia.NetTrmp.Audit.Model.AuditStepInfo GetNextStep(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return AuditStepInfo.dal.GetNextStep(customerToken, flow_id, cur_step_id);
        }
        internal static Guid GetNextStepID(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return AuditStepInfo.dal.GetNextStepID(customerToken, flow_id, cur_step_id);
        }
        internal static Guid GetPrevStepID(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return AuditStepInfo.dal.GetPrevStepID(customerToken, flow_id, cur_step_id);
        }
        internal static Guid GetFirstStepID(string customerToken, System.Guid flow_id)
        {
            return AuditStepInfo.dal.GetFirstStepID(customerToken, flow_id);
        }
        public static Boolean IsFirstStep(string customerToken, System.Guid flow_id, System.Guid step_id)
        {
            return dal.IsFirstStep(customerToken, flow_id, step_id);
        }

        //获取步骤对应的角色
        internal static Guid GetStepRoleID(string customerToken, System.Guid step_id)
        {
           // The Guid comes straight from the dal. CanAuditInCurrentStep below passes it to
           // AuditEmpRole without checking it.
           return AuditStepInfo.dal.GetStepRoleID(customerToken, step_id);
        }

        public static string GetStepName(string customerToken, System.Guid step_id)
        {
            return AuditStepInfo.dal.GetStepName(customerToken, step_id);
        }

        /// <summary>
        /// Only a step_id that Guid.TryParse accepts is looked up in the dal. Any other text,
        /// including null, gets a fixed label chosen by sStepResult, and the dal is never called.
        /// </summary>
        public static string GetStepName(string customerToken, string step_id, string sStepResult)
        {
            String stepName = string.Empty;
            TortaVia.NetTrmp.Audit.Model.Constants.StepResult stepResult = default(TortaVia.NetTrmp.Audit.Model.Constants.StepResult);
            Guid stepId;
            if (!Guid.TryParse(step_id, out stepId))
            {//无法得到GUID类型，则step_id是非Guid类型
                // Enum.TryParse is case-sensitive here and also accepts numeric strings, so
                // sStepResult must spell the member exactly or carry its number. Null or unknown
                // text falls through to the second label.
                if (Enum.TryParse<TortaVia.NetTrmp.Audit.Model.Constants.StepResult>(sStepResult, out stepResult)
                        && stepResult == TortaVia.NetTrmp.Audit.Model.Constants.StepResult.Rearward)//“退回”状态
                {
                    stepName = "撤销操作";//“撤销操作”类型，step_id=00000-0000-000000000000
                }
                else
                {
                    stepName = "其他";//step_id=00000-0000-000000000000
                }
            }
            else
            {
                // This branch covers every parsable Guid, so the result here is whatever the dal
                // returns for that id.
                stepName = dal.GetStepName(customerToken, stepId);
            }
            return stepName;
        }

        /// <summary>
        /// Two lookups in order: first the role bound to the step, then whether emp_id may govern
        /// need_company_id under that role. The answer is whatever AuditEmpRole returns.
        /// </summary>
        internal static Boolean CanAuditInCurrentStep(string customerToken, Guid step_id, string emp_id, string need_company_id)
        {
            Guid role_id = GetStepRoleID(customerToken, step_id);//取这个审核步骤

            return AuditEmpRole.CanGovernCompanyUnderRole(customerToken, role_id, emp_id, need_company_id);
        }

        public static System.Data.DataTable GetStepInfo(string customerToken, Guid proj_id, Guid flow_id, Guid step_id)
        {
            return dal.GetStepInfo(customerToken, proj_id, flow_id, step_id);
        }

        internal static TortaVia.NetTrmp.Audit.Model.AuditStepInfo GetFirstStep(string customerToken, Guid flowId)
        {
            return dal.GetFirstStep(customerToken, flowId);
        }
        /// <summary>
        /// 获取审核步骤信息
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj_ID"></param>
        /// <returns></returns>
        public static DataTable GetStepByAction(string customerToken, System.Guid proj_ID)
        {
            return dal.GetStepByAction(customerToken, proj_ID);
        }

        /// <summary>
        /// Returns 3 with errormsg set when the project is missing, when its StepId is Guid.Empty,
        /// or when the flow's step list is null. Otherwise it scans the flow's steps and returns 1
        /// or 2 at the first step whose isauto is "1" or "2". If no step has either value, the last
        /// row decides: 0 for "0", 3 for anything else, and 0 when there are no rows.
        /// </summary>
        public static int CheakIsAutoByProjID(string customerToken, Guid proj_id, out string errormsg)
        {
            errormsg = "";
            TortaVia.NetTrmp.Audit.Model.AuditProj modelProj = AuditProj.GetModel(customerToken, proj_id, false);
            if (modelProj == null)
            {
                errormsg = "没有找到审核信息，请确认是否已经提交审核！";
                return 3;
            }
            if (modelProj.StepId == Guid.Empty)
            {
                errormsg = "审核已经完成！";
                return 3;
            }
            // The flow id is a Guid, so its text fits inside the quoted condition.
            DataTable dtStep = GetList(customerToken, string.Format("  flow_id='{0}'", modelProj.FlowId.ToString()));
            if (dtStep == null)
            {
                errormsg = "审核流程获取失败，请联系管理员！";
                return 3;
            }
            int result = 0;
            // Example: isauto values "0","x" give 3, values "x","0" give 0, and values "0","2","1"
            // give 2 because the loop returns at the "2".
            foreach (DataRow row in dtStep.Rows)
            {
                switch (row["isauto"].ToString())
                {
                    case "0":
                        result = 0;
                        break;
                    case "1":
                        return 1;
                    case "2":
                        return 2;
                    default:
                        result = 3;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false with sErrorMsg left empty in two cases: the flow has no undeleted steps,
        /// or some isauto "2" step has no matching role member. Nothing is inserted in either case,
        /// because the insert comes only after the loop. sErrorMsg is set only when InsertList
        /// fails.
        /// </summary>
        public static bool CopyRoleEmpByProj(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditProj model_proj, out string sErrorMsg)
        {
            sErrorMsg = "";
            DataTable dtStep = GetList(customerToken, " del_sign=0 and flow_id='" + model_proj.FlowId.ToString() + "'");
            if (dtStep == null || dtStep.Rows.Count <= 0)
                return false;
            bool result = true;
            List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole> empList = new List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole>();
            // Single quotes are doubled so the company id can sit inside the string literals of
            // the condition below. A null CompanyId becomes an empty string.
            string companyId = (model_proj.CompanyId ?? "").Replace("'", "''");
            foreach (DataRow stepRow in dtStep.Rows)
            {
                if ("2" == stepRow["isauto"].ToString())
                {
                    // A role member matches when its role_company_id equals the project's company
                    // id, or when the company id starts with role_company_id followed by ':'. For
                    // example, 'A' matches company 'A:B' but not 'AB'.
                    DataTable dtRoleEmp = AuditEmpRole.GetList(customerToken, string.Format(" del_sign =0 and role_id='{0}'and ([role_company_id]='{1}' or ('{1}') like [role_company_id]+':%')", stepRow["role_id"].ToString().Replace("'", "''"), companyId));
                    if (dtRoleEmp == null || dtRoleEmp.Rows.Count <= 0)
                        return false;
                    foreach (DataRow empRow in dtRoleEmp.Rows)
                    {
                        TortaVia.NetTrmp.Audit.Model.EmpSelectrole model = new TortaVia.NetTrmp.Audit.Model.EmpSelectrole();
                        model.EmpSelectroleId = Guid.NewGuid();
                        // Guid.Parse throws if a step row's step_id is not a valid Guid. Each
                        // copied row gets a fresh EmpSelectroleId and is tied to its source step
                        // and the project.
                        model.StepId = Guid.Parse(stepRow["step_id"].ToString());
                        model.ProjId = model_proj.ProjId;
                        model.RoleCompanyId = empRow["role_company_id"].ToString();
                        model.EmpId = empRow["emp_id"].ToString();
                        model.DelSign = 0;
                        model.AddDate = DateTime.Now;
                        empList.Add(model);
                    }
                }
            }
            // InsertList is called even when no step has isauto "2", in which case empList is
            // empty. All collected rows go out in this one call, together with model_proj.ProjId.
            result = EmpSelectrole.InsertList(customerToken, empList, model_proj.ProjId);
            if (!result)
                sErrorMsg = "复制审核人时出错，请联系管理员";
            return result;
        }
    }
}
