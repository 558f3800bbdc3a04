/*
 * Drives audit projects through their approval flow and renders their status, on top of one static
 * data-access object. CRUD and list calls pass straight through. The step methods combine the
 * project with step, role and employee lookups from sibling business classes to set the current
 * step, find the next step and its reviewers, and build status text. GetAuditStatusString is the
 * core of the status output: the HTML builders call it for the reviewer dictionary and the
 * manual-selection flag, then wrap the result in links. Reflection loads the business class named
 * on a project to fetch its audit model.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;
using TortaVia.NetTrmp.Common.BLL;
using System.Text;
using System.Net;
using System.Reflection;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 审核项目表 业务逻辑类
    /// </summary>
	public class AuditProj
	{   
		/// <summary>
		/// Initialized once with the type and used by every static method, so all callers share
		/// this one data-access object.
		/// </summary>
		private static readonly IProj dal = DataAccess.CreatDalInstace<IProj>();

        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
		public static bool Exists(string customerToken,Guid proj_id)
		{
            return dal.Exists(customerToken,proj_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
        public static bool Add(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj model)
		{
            return dal.Add(customerToken,model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
        public static bool Update(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj model)
		{
            return dal.Update(customerToken,model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
        public static bool Delete(string customerToken,Guid proj_id)
		{
			
			return dal.Delete(customerToken,proj_id);
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
        public static bool DeleteList(string customerToken,string proj_idlist )
		{
            return dal.DeleteList(customerToken,proj_idlist);
		}


        /// <summary>
        /// 得到数据列表
        /// </summary>
        public static DataTable GetList(string customerToken,string strWhere)
		{
            return dal.GetList(customerToken, strWhere);
		}

        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public static DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder)
		{
            return dal.GetList(customerToken, Top, strWhere, filedOrder);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditProj> GetModelList(string customerToken,string strWhere)
		{
            DataTable dt = dal.GetList(customerToken, strWhere);
            // Converts with the same column rules as DataTableToList below.
            return BLL.AuditProj.DataTableToList(dt);
		}
        /// <summary>
        /// 转换列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditProj> DataTableToList(DataTable dt)
		{
            List<TortaVia.NetTrmp.Audit.Model.AuditProj> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditProj>();
			// An empty table gives an empty list; a null table throws here.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				TortaVia.NetTrmp.Audit.Model.AuditProj model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.AuditProj();

                    // Each column is copied only when its text is non-empty, so database nulls
                    // keep the model defaults. Guid, int and DateTime columns are parsed and throw
                    // on malformed text, and a column absent from the result throws on access.
                    if (dt.Rows[n]["proj_id"] != null && dt.Rows[n]["proj_id"].ToString() != "")
					{
						model.ProjId= new Guid(dt.Rows[n]["proj_id"].ToString());
					}
                    if (dt.Rows[n]["proj_name"] != null && dt.Rows[n]["proj_name"].ToString() != "")
					{
						model.ProjName=dt.Rows[n]["proj_name"].ToString();
					}
                    if (dt.Rows[n]["type_id"] != null && dt.Rows[n]["type_id"].ToString() != "")
					{
						model.TypeId= new Guid(dt.Rows[n]["type_id"].ToString());
					}
                    if (dt.Rows[n]["flow_id"] != null && dt.Rows[n]["flow_id"].ToString() != "")
					{
						model.FlowId= new Guid(dt.Rows[n]["flow_id"].ToString());
					}
                    if (dt.Rows[n]["step_id"] != null && dt.Rows[n]["step_id"].ToString() != "")
					{
						model.StepId= new Guid(dt.Rows[n]["step_id"].ToString());
					}
                    if (dt.Rows[n]["role_id"] != null && dt.Rows[n]["role_id"].ToString() != "")
					{
						model.RoleId= new Guid(dt.Rows[n]["role_id"].ToString());
					}
                    if (dt.Rows[n]["step_num"] != null && dt.Rows[n]["step_num"].ToString() != "")
					{
						model.StepNum=int.Parse(dt.Rows[n]["step_num"].ToString());
					}
                    if (dt.Rows[n]["step_agree_no"] != null && dt.Rows[n]["step_agree_no"].ToString() != "")
					{
						model.StepAgreeNo=int.Parse(dt.Rows[n]["step_agree_no"].ToString());
					}
                    if (dt.Rows[n]["company_id"] != null && dt.Rows[n]["company_id"].ToString() != "")
					{
						model.CompanyId=dt.Rows[n]["company_id"].ToString();
					}
                    if (dt.Rows[n]["table_name"] != null && dt.Rows[n]["table_name"].ToString() != "")
					{
						model.TableName=dt.Rows[n]["table_name"].ToString();
					}
                    if (dt.Rows[n]["key_name"] != null && dt.Rows[n]["key_name"].ToString() != "")
					{
						model.KeyName=dt.Rows[n]["key_name"].ToString();
					}
                    if (dt.Rows[n]["audit_name"] != null && dt.Rows[n]["audit_name"].ToString() != "")
					{
						model.AuditName=dt.Rows[n]["audit_name"].ToString();
					}
                    if (dt.Rows[n]["audit_value"] != null && dt.Rows[n]["audit_value"].ToString() != "")
					{
						model.AuditValue=int.Parse(dt.Rows[n]["audit_value"].ToString());
					}
                    if (dt.Rows[n]["year_info"] != null && dt.Rows[n]["year_info"].ToString() != "")
					{
						model.YearInfo=int.Parse(dt.Rows[n]["year_info"].ToString());
					}
                    if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
					{
						model.AddEmpId= dt.Rows[n]["add_emp_id"].ToString();
					}
                    if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
					{
						model.AddDate=DateTime.Parse(dt.Rows[n]["add_date"].ToString());
					}
                    if (dt.Rows[n]["modify_date"] != null && dt.Rows[n]["modify_date"].ToString() != "")
					{
						model.ModifyDate=DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
					}
                    if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
					{
						model.DelSign=int.Parse(dt.Rows[n]["del_sign"].ToString());
					}
                    if (dt.Rows[n]["url_preview"] != null && dt.Rows[n]["url_preview"].ToString() != "")
                    {
                        model.UrlPreview = dt.Rows[n]["url_preview"].ToString();
                    }
                    if (dt.Rows[n]["bll_typefullname"] != null && dt.Rows[n]["bll_typefullname"].ToString() != "")
                    {
                        model.BllTypeFullName = dt.Rows[n]["bll_typefullname"].ToString();
                    }
                    if (dt.Rows[n]["bll_assembly"] != null && dt.Rows[n]["bll_assembly"].ToString() != "")
                    {
                        model.BllAssembly = dt.Rows[n]["bll_assembly"].ToString();
                    }
					modelList.Add(model);
				}
			}
			return modelList;
		}

        /// <summary>
        /// 获得所有数据列表
        /// </summary>
        public static DataTable GetAllList(string customerToken)
        {
            return GetList(customerToken, string.Empty);
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
		{
            return dal.GetList(customerToken, strWhere, pageInfo);
		}
        /// <summary>
        /// 获取对象模型
        /// </summary>
        /// <param name="hasAll">是否多表查询，来完整的获取项目信息。单表查询不会加载属性 RoleId,StepAuto</param>
        /// <returns></returns>
        public static TortaVia.NetTrmp.Audit.Model.AuditProj GetModel(string customerToken,Guid proj_id, bool hasAll = false)
        {
            return dal.GetModel(customerToken, proj_id, hasAll);
        }

        /// <summary>
        /// 设置项目当前审核状态
        /// </summary>
        public static bool SetProjAuditStep(string customerToken, Guid proj_id, Guid step_id, int agree_no = 0)
        {
            // Loads the single-table model, overwrites the four step fields and saves the whole
            // record. The role and step-number lookups run before the null check, so they run even
            // for a project that does not exist; such a project returns false without saving.
            TortaVia.NetTrmp.Audit.Model.AuditProj proj = dal.GetModel(customerToken, proj_id, false);
            Guid roleid = BLL.AuditStepInfo.GetStepRoleID(customerToken,step_id);
            int curStepnum = BLL.AuditProc.GetMaxStepNum(customerToken, proj_id, step_id);
            if (proj != null)
            {
                proj.StepId = step_id;
                proj.RoleId = roleid;
                // agree_no defaults to 0, so a call that omits it resets StepAgreeNo to 0 for the
                // new step.
                proj.StepAgreeNo = agree_no;
                proj.StepNum = curStepnum;
                return Update(customerToken, proj);
            }
            return false;
        }

        /// <summary>
        /// 设置项目的当前审核序号
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj_id"></param>
        /// <param name="agree_no"></param>
        /// <returns></returns>
        public static bool UpdateProjAgreeNo(string customerToken,Guid proj_id,int agree_no)
        {
            // Uses the single-table load and writes the record back with only StepAgreeNo changed;
            // returns false when no project is found.
            TortaVia.NetTrmp.Audit.Model.AuditProj proj = GetModel(customerToken, proj_id);
            if(proj != null)
            {
                proj.StepAgreeNo = agree_no;
                return Update(customerToken, proj);
            }
            return false;
        }

        /// <summary>
        /// 获取状态措施名称
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public static string GetProjName(string customerToken,Guid proj_id)
        {
            return dal.GetProjName(customerToken, proj_id);
        }
        /// <summary>
        /// 获取项目的综合审批状态字符串
        /// </summary>
        /// <param name="autoempexist">仅当该提交审核项目存在自动添加的审核人并且没有指定人选时不存在</param>
        /// <returns></returns>
        public static string GetAuditStatusString(string customerToken,Guid proj_id, out Dictionary<string, string> emps,out bool autoempexist)
        {
            // Both out values are set first so every return path leaves them assigned. emps stays
            // null and autoempexist stays true unless the steps below change them.
            emps = null;
            autoempexist = true;
            TortaVia.NetTrmp.Audit.Model.AuditProj proj = GetModel(customerToken, proj_id, hasAll: true);
            if (proj != null)
            {
                // Order of checks: a project that is not found reads as not submitted. DelSign 1
                // returns the localized text of the stored AuditValue cast to a step result. An
                // empty StepId reads as approved. Only a live project with a current step falls
                // through.
                if (proj.DelSign == 1)
                {
                    return Constants.GetStepRsltLocalString((Constants.StepResult)proj.AuditValue);
                }
                else if (proj.StepId == Guid.Empty)
                {
                    return  "审核通过" ;
                }
            }
            else
            {
                return "未提交";
            }

            // userexist starts true only when the project has no current role. A manual step
            // without selections also sets it true, and if it ends false, autoempexist is cleared
            // at the end.
            bool userexist = proj.RoleId == Guid.Empty ; // 当前是否已指定存在的人
            DataTable dt = dal.GetNowPeople(customerToken, proj);
            StringBuilder sb = new StringBuilder();
            sb.Append("待");
            // When there are no current people, the text stays bare (待 followed by 审核) and the
            // else branch sets autoempexist to false.
            if (dt != null && dt.Rows.Count > 0)
            {
                DataTable dtstepauto = BLL.AuditStepInfo.GetStepByAction(customerToken,proj_id);
                // Every step returned for this project whose isauto is not "0" is checked for
                // non-deleted selections for that step and project. If none are found,
                // autoempexist goes false, which skips the name list below.
                foreach (DataRow dr in dtstepauto.Rows)
                {
                    if (dr["isauto"].ToString() != "0")
                    {
                        DataTable dtemp = BLL.EmpSelectrole.GetList(customerToken," del_sign=" + 0
                            + " and step_id='" + dr["step_id"] + "' and proj_id='" + proj_id + "'");
                        if (dtemp.Rows.Count <= 0)
                        {
                            userexist = true;
                            autoempexist = false;
                        }
                    }
                }
                if (autoempexist)
                {
                    // Names come from column 0 of the current-people table, and a person who is
                    // not found gives an empty name. Dictionary.Add throws if an id repeats.
                    // Example: ids p1 and p2 named A and B give emps {p1:A, p2:B} and the text
                    // 待A,B.
                    emps = new Dictionary<string, string>(dt.Rows.Count);
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string name = TortaVia.NetTrmp.Common.BLL.People.GetModel(dt.Rows[i][0].ToString()) == null ? "" : TortaVia.NetTrmp.Common.BLL.People.GetModel(dt.Rows[i][0].ToString()).Name;
                            emps.Add(dt.Rows[i][0].ToString(), name);
                            sb.AppendFormat("{0},", name);
                        }
                        // Drops the comma after the last name; the Count > 0 guard means at least
                        // one comma was appended.
                        sb.Remove(sb.Length - 1, 1);
                    }
                }
            }
            else
            {
                autoempexist = false;
            }
            if (!userexist)
            {
                autoempexist = false;
            }
            // Final text examples: emps {p1:A} gives 待A审核, while a manual step with no selection
            // gives 待审核 with emps still null.
            sb.Append("审核");
            return sb.ToString();
        }

        /// <summary>
        /// 获取当前审核人员列表
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj"></param>
        /// <returns>返回结构为Name,Company,Telephone键值对</returns>
        public static DataTable GetNowPeople(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj proj)
        {
            // Extends the data-layer table in place with three string columns, filled per row from
            // the person looked up by the emp_id column. A person who is not found gets empty
            // strings in all three, so the table must carry an emp_id column.
            DataTable dt = dal.GetNowPeople(customerToken, proj);
            dt.Columns.Add("Name",Type.GetType("System.String"));
            dt.Columns.Add("Company",Type.GetType("System.String"));
            dt.Columns.Add("Telephone",Type.GetType("System.String"));

            foreach (DataRow dr in dt.Rows)
            {
                dr["Name"] = TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()) == null ? "" : TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()).Name;
                dr["Company"] = TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()) == null ? "" : TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()).Company;
                dr["Telephone"] = TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()) == null ? "" : TortaVia.NetTrmp.Common.BLL.People.GetModel(dr["emp_id"].ToString()).Telephone;
            }

            return dt;
        }

        /// <summary>
        /// 获取某个人征询过的项目列表
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="emp_id"></param>
        /// <returns></returns>
        public static DataTable GetProjsToConsult(string customerToken,string emp_id)
        {
            return dal.GetProjsToConsult(customerToken, emp_id);
        }

        //获取项目的当前流程节点的下一步
        public static Model.AuditStepInfo GetProjNextStep(string customerToken,Guid projId)
        {
            // Loads with hasAll and returns null for a project that is not found, before resolving
            // the step after StepId in the project's flow.
            TortaVia.NetTrmp.Audit.Model.AuditProj model = GetModel(customerToken,projId,hasAll:true);
            if(model == null)
                return null;

            return GetProjNextStep(customerToken, model);
        }

        public static Model.AuditStepInfo GetProjNextStep(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditProj proj)
        {
            // Expects a non-null project; only its FlowId and current StepId decide the result.
            return BLL.AuditStepInfo.GetNextStep(customerToken, proj.FlowId, proj.StepId);
        }

        /// <summary>
        /// 获取项目的下一步的角色，如果角色为手动添加则角色名称为 “手动添加”
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns>
        /// 仅根据流程时如果下一步是流程最后一步就返回空字符串
        /// 所以根据一个审核项目获取当前审核角色可以首先测试项目是否审核完成</returns>
        public static string GetProjNextStepRoleName(string customerToken,Guid proj_id)
        {
            // Return values separate the cases. Null means the project was not found. An empty
            // string means there is no next step, the step cannot be loaded, or its role is not
            // found. A step with isauto 0 gives its role name, and any other isauto value gives
            // the fixed manual-selection text.
            TortaVia.NetTrmp.Audit.Model.AuditProj model = GetModel(customerToken,proj_id,hasAll:true);
            if(model == null)
                return null;

            Guid nextStepId = BLL.AuditStepInfo.GetNextStepID(customerToken,model.FlowId, model.StepId);
            if (nextStepId == Guid.Empty)
                return string.Empty;

            Model.AuditStepInfo nextStep = BLL.AuditStepInfo.GetModel(customerToken,nextStepId);
            if(nextStep == null)
            {
                return string.Empty;
            }
            else if(nextStep.isauto == 0)
            {
                Model.AuditRoleInfo role = BLL.AuditRoleInfo.GetModel(customerToken,nextStep.RoleId);
                if (role == null)
                    return string.Empty;

                return role.RoleName;
            }
            else
            {
                return "手动选择人员";
            }
        }

        /// <summary>
        /// 将字符串值转为SQL字符串字面量内容（单引号加倍）
        /// </summary>
        private static string SqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. A'B
            // becomes A''B; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 从指定审核条件获取审核人员和审核角色名称
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="step"></param>
        /// <param name="proj"></param>
        /// <param name="roleName"></param>
        /// <returns></returns>
        public static List<string> GetStepRoleEmp(string customerToken,Model.AuditStepInfo step,TortaVia.NetTrmp.Audit.Model.AuditProj proj,out string roleName)
        {
            // Callers can tell the outcomes apart by the list. A null step gives the last-step
            // message with an empty list. A role that is not found gives an empty name and a null
            // list. Otherwise the list holds the emp_id of each matching non-deleted row.
            if(step == null)
            {
                roleName = "已经是最后一步了！";
                return new List<string>();
            }
            else if(step.isauto == 0)
            {
                Model.AuditRoleInfo role = BLL.AuditRoleInfo.GetModel(customerToken,step.RoleId);
                if (role == null)
                {
                    roleName = "";
                    return null;
                }
                // The company clause matches a row whose role_company_id equals the project
                // company or is the part before a colon. For company X:Y, the test 'X:Y' like
                // role_company_id + ':%' matches a row with X but not one with XY.
                DataTable dtEmpRole = BLL.AuditEmpRole.GetList(customerToken,
                    string.Format(" role_id='{0}' and (role_company_id='{1}' or '{1}' like role_company_id + ':%') and [del_sign]={2}",
                    step.RoleId, SqlLiteral(proj.CompanyId), 0));
                List<string> empsList = new List<string>();
                for (int i = 0; i < dtEmpRole.Rows.Count; i++)
                {
                    empsList.Add(dtEmpRole.Rows[i]["emp_id"].ToString());
                }

                roleName = role.RoleName;
                return empsList;
            }
            else
            {
                // Steps whose isauto is not 0 take reviewers from the selections stored for this
                // project and step instead of role membership, with the same company rule.
                DataTable dtEmpRole = BLL.EmpSelectrole.GetList(customerToken,
                    string.Format(" proj_id='{0}' and step_id='{1}' and (role_company_id='{2}' or '{2}' like role_company_id + ':%') and [del_sign]={3}",
                    proj.ProjId, step.StepId, SqlLiteral(proj.CompanyId), 0));
                List<string> empsList = new List<string>();
                for (int i = 0; i < dtEmpRole.Rows.Count; i++)
                {
                    empsList.Add(dtEmpRole.Rows[i]["emp_id"].ToString());
                }

                roleName = "手动添加";
                return empsList;
            }
        }

        /// <summary>
        /// 获取项目的下一步的角色名称，如果角色为手动添加则角色名称为 “手动添加”
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns>
        /// 仅根据流程时如果下一步是流程最后一步就返回空字符串
        /// 所以根据一个审核项目获取当前审核角色可以首先测试项目是否审核完成</returns>
        public static string GetProjNextStepRoleName(string customerToken,Guid proj_id,out Dictionary<string,string> nextemps)
        {
            // Mirrors the overload above but also returns reviewer ids, each stored as both key
            // and value. Unlike it, a next step that cannot be loaded gives null rather than an
            // empty string. nextemps stays null on every early return.
            nextemps = null;
            TortaVia.NetTrmp.Audit.Model.AuditProj model = GetModel(customerToken, proj_id, hasAll: true);
            if (model == null)
                return null;
            Guid nextStepId = BLL.AuditStepInfo.GetNextStepID(customerToken, model.FlowId, model.StepId);
            if (nextStepId == Guid.Empty)
                return string.Empty;

            Model.AuditStepInfo nextStep = BLL.AuditStepInfo.GetModel(customerToken, nextStepId);
            if (nextStep == null)
            {
                return null;
            }
            else if (nextStep.isauto == 0)
            {
                Model.AuditRoleInfo role = BLL.AuditRoleInfo.GetModel(customerToken, nextStep.RoleId);
                if (role == null)
                    return string.Empty;

                DataTable dtEmpRole = BLL.AuditEmpRole.GetList(customerToken,
                    string.Format(" role_id='{0}' and (role_company_id='{1}' or '{1}' like role_company_id + ':%') and [del_sign]={2}",
                    nextStep.RoleId, SqlLiteral(model.CompanyId), 0));
                // Sized to the row count; a repeated emp_id would make Add throw.
                nextemps = new Dictionary<string, string>(dtEmpRole.Rows.Count);
                if (dtEmpRole.Rows.Count > 0)
                {
                    for (int i = 0; i < dtEmpRole.Rows.Count; i++)
                    {
                        nextemps.Add(dtEmpRole.Rows[i]["emp_id"].ToString(), dtEmpRole.Rows[i]["emp_id"].ToString());
                    }
                }

                return role.RoleName;
            }
            else
            {
                DataTable dtEmpRole = BLL.EmpSelectrole.GetList(customerToken,
                    string.Format(" proj_id='{0}' and step_id='{1}' and (role_company_id='{2}' or '{2}' like role_company_id + ':%') and [del_sign]={3}",
                    proj_id, nextStep.StepId, SqlLiteral(model.CompanyId), 0));
                nextemps = new Dictionary<string, string>(dtEmpRole.Rows.Count);
                if (dtEmpRole.Rows.Count > 0)
                {
                    for (int i = 0; i < dtEmpRole.Rows.Count; i++)
                    {
                        nextemps.Add(dtEmpRole.Rows[i]["emp_id"].ToString(), dtEmpRole.Rows[i]["emp_id"].ToString());
                    }
                }

                return "手动添加";
            }
        }

        /// <summary>
        /// 把某个项目审批的内容组装成表格
        /// </summary>
        /// <param name="proj"></param>
        /// <returns></returns>
        public static DataTable GetAuditViewOfProj(string customerToken,Guid proj_id)
        {
            // Only FlowId and StepId are passed on, so the single-table load is used. A project
            // that is not found throws a plain Exception instead of returning null.
            TortaVia.NetTrmp.Audit.Model.AuditProj model = GetModel(customerToken,proj_id, hasAll: false);
            if (model == null)
            {
                throw new Exception("invalid param,'Cos no proj model");
            }

            return dal.GetAuditViewOfProj(customerToken,proj_id, model.FlowId, model.StepId);
        }

        /// <summary>
        /// 获取当前项目的（当提交审核级别）为手动添加的审核人员信息
        /// </summary>
        /// <param name="projId"></param>
        /// <returns></returns>
        public static string FormatAuditors(string customerToken,Guid proj_id, Dictionary<string, string> emps,string virtualPath)
        {
            // A null or empty dictionary gives an empty string. Otherwise each entry becomes one
            // link with no separator, with the path and display name HTML-encoded; for example,
            // {p1:A} gives 待, one link labelled A with id=p1, then 审核.
            if (emps == null || emps.Count < 1)
                return string.Empty;
            System.Text.StringBuilder strHtml = new System.Text.StringBuilder();
            strHtml.Append("待");
            foreach (var kv in emps)
            {
                strHtml.AppendFormat("<a href='{0}?projid={1}&id={2}' target='_blank' title='查看人员详细' class='a_act emp_info'>{3}</a>",
                    WebUtility.HtmlEncode(virtualPath), proj_id, kv.Key, WebUtility.HtmlEncode(kv.Value));
            }

            strHtml.Append("审核");
            return strHtml.ToString();
        }

        #region   Old Codes
        /// <summary>
        /// Maps a status code to HTML for a status cell. Under review and reviewing build reviewer
        /// links from GetAuditStatusString. Not submitted and canceled give fixed text. Released
        /// depends on the project's type. Any other code wraps the encoded status string in a link.
        /// </summary>
        public static string SetAuditButtonStatus(string customerToken,int iAuditState, Guid gProjID, string sComUserUrl = null)
        {
            string sHtml = string.Empty;

            switch (iAuditState)
            {
                case (int)Constants.AuditStatus.UnderReview:
                case (int)Constants.AuditStatus.Reviewing:
                    Dictionary<string,string> emps;
                    bool isautoemp;
                    GetAuditStatusString(customerToken,gProjID, out emps, out isautoemp);
                    string t;
                    // The out text is discarded; only the numeric result steers the extra links
                    // below.
                    int autostate = AuditStepInfo.CheakIsAutoByProjID(customerToken,gProjID, out t);
                    // A null or empty URL falls back to the history page for the reviewer links.
                    if (string.IsNullOrEmpty(sComUserUrl))
                        sComUserUrl = "/Moudle/Audit/AuditList_History.aspx";
                    // With no reviewers, a missing manual selection turns the cell into a link to
                    // the selection page; otherwise the cell is empty.
                    if (emps == null || emps.Count < 1)
                    {
                        sHtml = string.Empty;
                        if (!isautoemp)
                        {
                            sComUserUrl = "/Moudle/Audit/SelectAuditEmp.aspx";
                            StringBuilder sbError = new StringBuilder();
                            sbError.AppendFormat("<a href='{0}?id={1}' target='_blank' title='添加手动选择的审核人' class='link emp_info'>审核人未选择</a>",
                                sComUserUrl, gProjID);
                            sHtml = sbError.ToString();
                        }
                    }
                    else
                    {
                        StringBuilder strHtml = new StringBuilder();
                        strHtml.Append("待");
                        foreach (var kv in emps)
                        {
                            strHtml.AppendFormat("<a href='{0}?projid={1}&id={2}' target='_blank' title='查看人员详细' class='link emp_info'>{3}</a>",
                                WebUtility.HtmlEncode(sComUserUrl), gProjID, kv.Key, WebUtility.HtmlEncode(kv.Value));
                        }

                        strHtml.Append("审核");
                        // autostate 2 adds a re-select link. When isautoemp is true, autostate 1
                        // adds a modify link, and any other value adds a re-select link only for
                        // more than one reviewer.
                        if (autostate == 2)
                        {
                            strHtml.AppendFormat(" <br/> <a href='/Moudle/Audit/SelectAuditEmp.aspx?id={0}&type=2' target='_blank' title='修改手动选择的审核人' class='link emp_info'>重选审核人</a>",
                                gProjID);
                        }
                        if (isautoemp)
                        {
                            if (autostate == 1)
                                strHtml.AppendFormat(" <br/> <a href='/Moudle/Audit/SelectAuditEmp.aspx?id={0}' target='_blank' title='修改手动选择的审核人' class='link emp_info'>修改审核人</a>",
                                    gProjID);
                            else
                            {
                                if (emps.Count > 1)
                                {
                                    strHtml.AppendFormat(" <br/> <a href='/Moudle/Audit/SelectAuditEmp.aspx?id={0}&type=2' target='_blank' title='修改手动选择的审核人' class='link emp_info'>重选审核人</a>",
                                        gProjID);
                                }
                            }
                        }


                        sHtml = strHtml.ToString();
                    }
                    break;
                case (int)Constants.AuditStatus.UnderRelease:
                    sHtml = "未提交";
                    break;
                case (int)Constants.AuditStatus.Canceled:
                    sHtml = "已取消提交";
                   break;
                case (int)Constants.AuditStatus.Released:
                    {
                        // A found project whose type has IsEnabled 1 shows nothing. A found
                        // project with a type that is not found or not enabled shows an approval
                        // link carrying the project id. A project that is not found shows plain
                        // approval text.
                        bool isaudit = false;
                        TortaVia.NetTrmp.Audit.Model.AuditProj proj = GetModel(customerToken, gProjID);
                        if (proj != null)
                        {
                            TortaVia.NetTrmp.Audit.Model.AuditTypeInfo type = BLL.AuditTypeInfo.GetModel(customerToken, proj.TypeId);
                            if (type != null && type.IsEnabled == 1)
                            {
                                sHtml = string.Empty;
                            }
                            else {
                                isaudit = true;
                            }
                        }
                        else {
                            sHtml = "审核通过";
                        }
                        if (isaudit) {
                            sHtml = "<a href='javascript:void(0)' class='link checkAudit' title='点击查看审批意见' id='" + gProjID.ToString() + "'>审核通过</a>";
                        }
                    }

                        break;
                default:
                    // emps and isautoemp are declared in the first case but share the switch
                    // block's scope; as out arguments they need no assignment before this call.
                    sHtml = "<a href='javascript:void(0)' class='link checkAudit' title='点击查看审批意见' id='" + gProjID.ToString() +"'>"+ WebUtility.HtmlEncode(GetAuditStatusString(customerToken,gProjID,out emps,out isautoemp)) + "</a>";
                    break;
            }
            return sHtml;
        }
        public static string SetAuditButtonStatus(string customerToken,string sAuditState, string sFID,string sComUserUrl = null)
        {
            int iAuditState;
            Guid gProjID;
            // Both strings must parse, otherwise an empty string is returned without any lookup.
            if (int.TryParse(sAuditState, out iAuditState) && Guid.TryParse(sFID, out gProjID))
            {
                return SetAuditButtonStatus(customerToken,iAuditState, gProjID, sComUserUrl);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same branching as SetAuditButtonStatus, but its links use javascript:void(0) and carry
        /// no URL or ids. It adds no re-select or modify links, and a released project that is not
        /// found gets the approval link rather than plain text.
        /// </summary>
        public static string SetAuditStatusStringWithoutHref(string customerToken,int auditState, Guid projId)
        {
            string strStatus = string.Empty;

            switch (auditState)
            {
                case (int)Constants.AuditStatus.UnderReview:
                case (int)Constants.AuditStatus.Reviewing:
                    Dictionary<string, string> emps;
                    bool isautoemp;
                    GetAuditStatusString(customerToken,projId, out emps, out isautoemp);
                    string t;
                    int autostate = AuditStepInfo.CheakIsAutoByProjID(customerToken,projId, out t);
                    if (emps == null || emps.Count < 1)
                    {
                        strStatus = string.Empty;
                        if (!isautoemp)
                        {
                            StringBuilder strHtml = new StringBuilder();
                            strHtml.Append("<a href='javascript:void(0)' title='添加手动选择的审核人' class='link emp_info'>审核人未选择</a>");
                            strStatus = strHtml.ToString();
                        }

                    }
                    else
                    {
                        StringBuilder strHtml = new StringBuilder();
                        strHtml.Append("待");
                        foreach (var kv in emps)
                        {
                            strHtml.AppendFormat("<a href='javascript:void(0)' title='查看人员详细' class='link emp_info'>{0}</a>",
                                WebUtility.HtmlEncode(kv.Value));
                        }

                        strHtml.Append("审核");

                        strStatus = strHtml.ToString();
                    }
                    break;
                case (int)Constants.AuditStatus.UnderRelease:
                    strStatus = "未提交";
                    break;
                case (int)Constants.AuditStatus.Canceled:
                    strStatus = "已取消提交";
                    break;
                case (int)Constants.AuditStatus.Released:
                    {
                        bool isaudit = false;
                        TortaVia.NetTrmp.Audit.Model.AuditProj proj = GetModel(customerToken, projId);
                        if (proj != null)
                        {
                            TortaVia.NetTrmp.Audit.Model.AuditTypeInfo type = BLL.AuditTypeInfo.GetModel(customerToken,proj.TypeId);
                            if (type != null && type.IsEnabled == 1)
                            {
                                strStatus = string.Empty;
                            }
                            else
                            {
                                isaudit = true;
                            }
                        }
                        else{
                            isaudit = true;
                        }

                        if (isaudit)
                        {
                            strStatus = "<a href='javascript:void(0)' title='点击查看审批意见'>审核通过</a>";
                        }
                    }

                    break;
                default:
                    strStatus = "<a href='javascript:void(0)' title='点击查看审批意见'>" + WebUtility.HtmlEncode(GetAuditStatusString(customerToken,projId,out emps,out isautoemp)) + "</a>";
                    break;
            }
            return strStatus;
        }

        /// <summary>
        /// 获取当前节点所有审核人列表，返回字符串数组，每个元素格式如：人员ID|姓名
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        public static string[] GetNextAuditPeopleList(string customerToken,Guid proj_id)
        {
            return dal.GetNextAuditPeopleList(customerToken,proj_id);
        }
        /// <summary>
        /// 获取审核流程下一节点所有审核人列表，返回字符串数组，每个元素格式如：人员ID|姓名
        /// </summary>
        /// <returns></returns>
        public static string[] GetPrevAuditPeopleList(string customerToken,Guid proj_id)
        {
            return dal.GetPrevAuditPeopleList(customerToken,proj_id);
        }
        /// <summary>
        /// 获取BLL中方法GetAuditModel，用于获取审核的业务模型
        /// 获取到方法和程序集后通过反射执行方法
        /// </summary>
        /// <param name="modelProj"></param>
        /// <returns></returns>
        public static IAuditable GetBLLClassInstance(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj modelProj)
        {
            // Assembly.Load throws if the named assembly cannot be loaded. The type is created by
            // full name, ignoring case; a type that is not found, or one that does not implement
            // IAuditable, yields null.
            Assembly assemDll = Assembly.Load(modelProj.BllAssembly);
            if (assemDll != null)
            {
                return assemDll.CreateInstance(modelProj.BllTypeFullName, true) as IAuditable;
            }
            return null;
        }

        /// <summary>
        /// 获得项目URL端的页面信息
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj"></param>
        /// <returns></returns>
        public static string GetUrlWarning(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj proj)
        {
            // Returns an empty string for a null project or when no audit model comes back;
            // otherwise returns the model's WarningUrl as is.
            string urlWaring = "";

            if (proj != null)
            {
                IAuditBase model = ExecuteGetModel(customerToken, proj);
                if (model != null)
                    urlWaring = model.WarningUrl;
            }

            return urlWaring;
        }

        public static IAuditBase ExecuteGetModel(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProj proj)
        {
            // Resolves the project's business class by reflection and asks it for the audit model
            // by project id and company id; returns null when no instance is created.
            IAuditable bllInstance = BLL.AuditProj.GetBLLClassInstance(customerToken,proj);
            if (bllInstance != null)
                return bllInstance.GetAuditModel(proj.ProjId, proj.CompanyId);
            return null;
        }
        #endregion
        #endregion  BasicMethod
    }
}
