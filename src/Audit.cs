/*
 * Runs an approval workflow over submitted projects. OnSubmit validates a project, takes its flow,
 * first step, role and agreement count from its audit type, and saves it. AuditStep then records
 * each reviewer's decision and passes it to the agree, veto or refuse handler. These handlers move
 * the project between steps and write the final result to the source table, or publish it to a
 * queue, through SetProjAuditResult. The static data-access instance and the project-change
 * publisher are shared by every method, and handlers change the AuditProj model in place before it
 * is published. Mail to the current reviewers goes out on background threads, and
 * AutoAuditNextStep keeps passing steps for the submitter or for reviewers of the step before.
 */
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.BLL;
using TortaVia.NetTrmp.Common.Model;
using TortaVia.NetTrmp.Environment;
using TortaVia.MessageQueue;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static TortaVia.NetTrmp.Audit.Model.Constants;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 审核总体类。用于审核项目的审核操作。
    /// </summary>
    public class Audit
    {
        #region 基本选项及数据接口定义
        /// <summary>
        /// Created once, when the class is first used, and shared by every static method; the plain
        /// queries below hand their arguments straight to it.
        /// </summary>
        private static readonly IDAL.IAudit dal = DALFactory.DataAccess.CreatDalInstace<IDAL.IAudit>();

        /// <summary>
        /// 审核项目的消息推送器
        /// </summary>
        private static TortaVia.MessageQueue.IPublisher<Model.AuditProj> AuditProjectChangePublish { get; } = TortaVia.NetTrmp.Environment.NetTrmpEnvironment.MessageQueue.CreatPublisher<Model.AuditProj>(new MessageQueue.PublishSetting<Model.AuditProj>()
        {
            MessageTypeId = Model.AuditProj.MessageTypeId
        });

        /// <summary>
        /// 邮件配置信息类
        /// </summary>
        [Serializable]
        public class Setting
        {
            /// <summary>
            /// 审核URL
            /// </summary>
            public string Url { get; set; }
            /// <summary>
            /// Auth - Token
            /// </summary>
            public string Authtoken { get; set; }
            /// <summary>
            /// 启用
            /// </summary>
            public bool Start { get; set; }
            /// <summary>
            /// 审核URL
            /// </summary>
            public string AuditUrl { get; set; }
        }

        #endregion 基本选项及数据接口定义

        #region 审核查询
        /// <summary>
        /// 几个人待审核
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="emp_id">当前用户id</param>
        /// <returns></returns>
        public static int GetCountToAudit(string customerToken, string emp_id)
        {
            // Delegates to the data layer and checks nothing here, so an empty or null emp_id is
            // passed on as it is.
            return dal.GetCountToAudit(customerToken, emp_id);
        }
        /// <summary>
        /// 得到待审核项目列表
        /// </summary>
        /// <param name="emp_id">当前登入用户id</param>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <returns></returns> 
        public static DataTable GetToAuditList(string customerToken, string emp_id)
        {
            return dal.GetToAuditList(customerToken, emp_id);
        }
        /// <summary>
        /// 判断下一个步骤用户是否存在
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="model_2_audited">当前审核的项目</param>
        /// <param name="next_step_id">下一个审核环节id</param>
        /// <param name="emp_id">当前用户id</param>
        /// <returns></returns>         
        internal static bool CanAuditInNextStep(string customerToken, Model.AuditProj model_2_audited, Guid next_step_id, string emp_id)
        {
            // With no project there is nothing to check, so auto-audit stops. Otherwise the
            // employee is checked against the given next step id, not the project's current
            // StepId, scoped by the project's CompanyId.
            if (model_2_audited == null) return false;
            return AuditStepInfo.CanAuditInCurrentStep(customerToken, next_step_id, emp_id, model_2_audited.CompanyId);
        }
        #endregion

        #region 审核动作实现

        #region 同意审核
        /// <summary>
        /// 同意审核
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="autoAudit">自动审核</param>
        /// <param name="curProj">当前的审核项目</param>
        /// <param name="modelProc">审核过程的模型</param>     
        /// <param name="auditable">审核的资源,如果为Null的话,将不会调用审核节点的回调方法</param>
        /// <returns></returns>
        internal static bool AgreeWhenAudit(string customerToken, bool autoAudit, Model.AuditProj curProj, Model.AuditProc modelProc, IAuditable auditable)
        {
            // bRet collects the results of the writes below through &&; bNextStep records whether
            // this agreement completes the current step.
            var bRet = true;
            var bNextStep = false;
            // The next step is looked up before anything is written, while curProj.StepId still
            // names the current step; Guid.Empty here means the current step is the last one.
            var nextStepId = AuditStepInfo.GetNextStepID(customerToken, curProj.FlowId, curProj.StepId);
            var stepInfo = AuditStepInfo.GetModel(customerToken, curProj.StepId);
            // Without the current step's configuration neither DelSign nor the repeat count can be
            // judged, so nothing is written and false is returned.
            if (stepInfo == null)
            {
                return false;
            }
            //审核评审的时候，改做法启用
            if (stepInfo.DelSign == 1 || curProj.StepAgreeNo + 1 == stepInfo.StepRepeatNo)
            {
                //剩余审核人员，重审要求清0                              
                bNextStep = true;
            }
            // The step is complete when its configuration has DelSign 1 or when this agreement
            // reaches StepRepeatNo. Example: StepRepeatNo 3 and StepAgreeNo 1 gives 1+1 = 2, not
            // 3, so the count is raised to 2; the next agreement gives 2+1 = 3 and the project
            // advances.
            if (bNextStep) //通知下级继续审核
            {
                // Last step: the result is written first, then the step is cleared and the process
                // record added. The && chain skips later writes once one fails, and the completion
                // callback is called whatever bRet holds.
                if (nextStepId == Guid.Empty)//是否为最后一个环节
                {
                    //更新审核资源表为审核通过
                    curProj.AuditValue = (int)StepResult.Pass;
                    // The source record is marked Pass before the project step is cleared.
                    // SetProjAuditResult sets AuditValue to the result itself.
                    bRet = bRet && SetProjAuditResult(customerToken, curProj, StepResult.Pass);
                    //更新项目为审核完成
                    bRet = bRet && AuditProj.SetProjAuditStep(customerToken, curProj.ProjId, nextStepId, 0);
                    //添加操作过程记录
                    bRet = bRet && AuditProc.Add(customerToken, modelProc);
                    //完整的审核结束
                    if (auditable != null) auditable.OnAuditCompleted(curProj.ProjId, curProj.TypeId, curProj.CompanyId);
                    return bRet;
                }
                else
                {
                    //更新项目为审核下一步的环节
                    bRet = bRet && AuditProj.SetProjAuditStep(customerToken, curProj.ProjId, nextStepId, 0);
                    //添加操作过程记录
                    bRet = bRet && AuditProc.Add(customerToken, modelProc);
                    // Auto-audit follows only when the project moved on to another step, and only
                    // if the employee who just agreed, taken from modelProc, may also act in that
                    // next step.
                    if (autoAudit && CanAuditInNextStep(customerToken, curProj, nextStepId, modelProc.StepEmpId))
                    {
                        //如果是自动审核,并且当前是（下一步）用户是可以审核的
                        // curProj moves to the next step, which starts with no agreements, as
                        // SetProjAuditStep has just written.
                        curProj.StepId = nextStepId;
                        // The next step's role is read again because curProj.RoleId still holds
                        // the role of the step just left.
                        curProj.RoleId = AuditStepInfo.GetStepRoleID(customerToken, nextStepId);
                        curProj.StepAgreeNo = 0;
                        // The same process model is reused for the next record: its id goes back
                        // to the default value and its role and step switch to the new step, while
                        // employee, note and result stay the same.
                        modelProc.ProcId = default;
                        modelProc.RoleId = curProj.RoleId;
                        modelProc.StepId = curProj.StepId;
                        // The recursion runs the completion test again at the new step, so a run
                        // of steps this employee may act in can be passed in one call; each
                        // level's result is combined into bRet.
                        bRet = bRet && AgreeWhenAudit(customerToken, autoAudit, curProj, modelProc, auditable);
                    }
                    //发送邮件通知
                    SendEMailSync(customerToken, curProj);
                    // The mail started just above runs after any recursion, so each nested level
                    // starts its own thread; all of them read the same curProj, which by then
                    // holds the deepest step reached.
                    return bRet;
                }
            }
            else
            {
                //继续审核，接受审核次数+1
                bRet = bRet && AuditProj.UpdateProjAgreeNo(customerToken, curProj.ProjId, curProj.StepAgreeNo + 1);

                //添加操作过程记录
                bRet = bRet && AuditProc.Add(customerToken, modelProc);
                // Reached when the step is not yet complete: only the agreement count was raised,
                // starting from the value held in curProj. The project stays on its step, and no
                // mail is sent and no callback called.
                return bRet;
            }
        }
        #endregion

        #region 否决审核

        /// <summary>
        /// 否决审核
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="curProj">当前的审核项目</param>
        /// <param name="modelProc">审核过程的模型</param>
        /// <returns></returns>
        internal static bool VetoWhenAudit(string customerToken, Model.AuditProj curProj, Model.AuditProc modelProc)
        {
            // The first step of the flow is read before anything is written. All later writes
            // happen only if the process record is added first.
            var firststepId = AuditStepInfo.GetFirstStepID(customerToken, curProj.FlowId);

            //添加操作过程记录
            if (AuditProc.Add(customerToken, modelProc))
            {
                //更新项目审核进度
                AuditProj.SetProjAuditStep(customerToken, curProj.ProjId, firststepId, 0);
                //更新审核资源表审核状态
                curProj.AuditValue = (int)StepResult.Veto;
                // Veto is written to the source record or published. As with SetProjAuditStep and
                // Delete, this result does not change the return value, which is true once the
                // process record was added.
                SetProjAuditResult(customerToken, curProj, StepResult.Veto);
                //审核完成后删除审核过程
                AuditProj.Delete(customerToken, curProj.ProjId);
                return true;
            }
            // The process record was not added: the project, its step and the source record are
            // left unchanged.
            return false;
        }

        #endregion

        #region 驳回审核

        /// <summary>
        /// 驳回审核
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="curProj">当前的审核项目</param>
        /// <param name="modelProc">审核过程的模型</param>
        /// <returns></returns>
        internal static bool RefuseWhenAudit(string customerToken, Model.AuditProj curProj, Model.AuditProc modelProc)
        {
            //添加操作过程记录
            if (AuditProc.Add(customerToken, modelProc))
            {
                // 更新项目审核进度
                AuditProj.SetProjAuditStep(customerToken, curProj.ProjId, Guid.Empty, 0);
                // 更新资源表审核状态
                curProj.AuditValue = (int)StepResult.Refuse;
                // Unlike a veto, the step is cleared to Guid.Empty instead of being reset to the
                // flow's first step. Refuse is written to the source before the project is
                // deleted, and only the process record decides the return value.
                SetProjAuditResult(customerToken, curProj, StepResult.Refuse);
                // 删除审核过程
                AuditProj.Delete(customerToken, curProj.ProjId);
                return true;
            }
            return false;
        }

        #endregion

        #region 审核动作的统一执行
        /// <summary>
        /// 审核步骤
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="modelProj">项目</param>
        /// <param name="emp_id">人Id</param>
        /// <param name="step_note">审核意见</param>
        /// <param name="step_result">审核结果</param>
        /// <param name="auditable">审核的资源,如果为Null的话,将不会调用审核节点的回调方法</param>
        /// <param name="autoAudit">自动审核启用，如果同一个用户在一个环节有多个角色，自动审核同意一次以后，进入下级环节，自动审核判断下级环节赋予的角色是否包含自己。如果赋予，则自动审核。在自动审核环节，被否定或驳回，则自动审核无效。</param>
        /// <returns></returns>
        public static bool AuditStep(string customerToken, Model.AuditProj modelProj, string emp_id, string step_note, StepResult step_result, IAuditable auditable, bool autoAudit = false)
        {
            // A note and an employee id are both required. The check runs before the null test on
            // modelProj, and either failure returns false with nothing written or published.
            if (string.IsNullOrEmpty(step_note) || string.IsNullOrEmpty(emp_id))
            {
                return false;
            }
            if (modelProj == null)
            {
                return false;
            }

            var bRet = true;
            // The reviewer's company is looked up through the project's current role, so the
            // process record carries the company the employee acts for in that role.
            var emp_company = AuditEmpRole.GetCompanyID(customerToken, modelProj.RoleId, emp_id);
            // One process record is built per call from the project's current step, role and step
            // number, before any handler moves the project; the handlers add it to the process
            // log.
            var modelProc = new Model.AuditProc { ProcId = Guid.NewGuid(), ProjId = modelProj.ProjId, StepId = modelProj.StepId, StepCompanyId = emp_company, StepEmpId = emp_id, RoleId = modelProj.RoleId, StepNum = modelProj.StepNum, StepNote = step_note, StepResult = (int)step_result, StepTime = DateTime.Now };

            //未发会签或已发会签没有回复情况下审核，更新会签记录
            if (modelProj.AuditValue == (int)StepResult.Consult)
            {
                // A pending consultation (AuditValue Consult) is first reset to Unknown through
                // SetProjAuditResult. That call also updates the project and the source record or
                // queue, so the decision below replaces the consultation state.
                SetProjAuditResult(customerToken, modelProj, StepResult.Unknown);
            }
            // Only Pass, Veto and Refuse act. Any other result leaves bRet true, writes no process
            // record and only publishes the project below.
            switch (step_result)
            {
                case StepResult.Pass:
                    bRet = AgreeWhenAudit(customerToken, autoAudit, modelProj, modelProc, auditable);
                    break;
                case StepResult.Veto:
                    bRet = VetoWhenAudit(customerToken, modelProj, modelProc);
                    break;
                case StepResult.Refuse:
                    bRet = RefuseWhenAudit(customerToken, modelProj, modelProc);
                    break;
                default:
                    break;
            }

            // Published whatever the outcome, with the project as the handler left it. After a
            // veto or refusal the message carries the final AuditValue, and after auto-audit it
            // carries the step reached.
            AuditProjectChangePublish.MessagePublish(modelProj);

            return bRet;
        }
        #endregion

        #endregion

        #region 分管公司专业审核状态查询
        /// <summary>
        /// 查询公司专业审核状态
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="year"></param>
        /// <param name="type_name"></param>
        /// <param name="config_date"></param>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public static DataTable GetFlowInfoOfAuditType(string customerToken, int year, string type_name, DateTime config_date, PageInfo pageInfo)
        {
            // Paged query passed straight to the data layer; pageInfo is handed over as given.
            return dal.GetFlowInfoOfAuditType(customerToken, year, type_name, config_date, pageInfo);
        }
        #endregion

        #region 文件审查、设计审查、施工图审查
        /// <summary>  
        /// 设置审核结果状态
        /// </summary>  
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="projModel">审核项目</param>
        /// <param name="result">审核结果</param>
        internal static bool SetProjAuditResult(string customerToken, Model.AuditProj projModel, StepResult result)
        {
            // Writes a result to both the project and its source resource; a null project returns
            // false with nothing written.
            if (projModel == null) return false;

            projModel.AuditValue = (int)result;
            // The project row is updated first, but whether that update succeeded does not affect
            // the value this method returns.
            AuditProj.Update(customerToken, projModel);

            //5、关联其他系统
            string compCustomerToken = Customer.GetUserCustomerTokenByCompany(projModel.CompanyId);

            // The message names the resource table, its key column and its status column. It uses
            // the customer token of the project's company, which can differ from the caller's
            // customerToken.
            var aMessage = new AuditMessage()
            {
                CstomerToken = compCustomerToken,
                TableName = projModel.TableName,
                AuditStateColumnName = projModel.AuditName,
                Result = (int)result,
                KeyColumnName = projModel.KeyName,
                ProjId = projModel.ProjId
            };
            // Resources whose table name starts with the prefix tested in IsTrainPlanMessage are
            // not written through the data layer; the result is only published and true is
            // returned. All other resources get the result through the data layer, using the
            // table, key and status-column names held on the project.
            if (IsTrainPlanMessage(projModel.TableName))
            {
                // A new publisher on a topic exchange is created on each call. The routing key is
                // "trainplan." followed by the numeric result, so a subscriber can bind to one
                // result value or to all of them.
                var rabbitPublisher = TortaVia.NetTrmp.Environment.NetTrmpEnvironment.MessageQueue.CreatPublisher<AuditMessage>(new MessageQueue.PublishSetting<AuditMessage>()
                {
                    MessageTypeId = AuditMessage.MessageTypeId,
                    ExchangeType = MessageQueue.ExchangeTypeEnum.Topic
                });
                rabbitPublisher.MessagePublish(aMessage, "trainplan." + ((int)result).ToString());
                return true;
            }
            else
                return dal.SetProjAuditResult(customerToken, projModel.TableName, projModel.KeyName, projModel.ProjId, projModel.AuditName, (int)result);
        }
        private static bool IsTrainPlanMessage(string table_name)
        {
            // Compares without regard to case by lowering both sides; a null table name throws
            // here.
            return table_name.ToLower().StartsWith("tdTraMS_".ToLower());
        }
        #endregion

        #region 审核流程操作

        #region 文件审查、设计审查、施工图审查
        /// <summary>
        /// 判断在提交后的审核状态下是否可以撤销提交
        /// </summary>
        /// <param name="customerToken">数据库连接标识</param>
        /// <param name="proj">要判断的审核项目</param>
        /// <param name="is_strict">是否按严格的判断</param>
        /// <returns></returns>
        public static bool CanCancelSubmit(string customerToken, Guid proj, bool is_strict)
        {
            // The project is read with false as the third argument, as in OnSubmitCancel and
            // CanAuditProj; an unknown id returns false.
            var model = AuditProj.GetModel(customerToken, proj, false);
            if (model == null) return false;
            var result = (StepResult)model.AuditValue;
            // Both branches accept Consult, Unknown and Stop; any other AuditValue, such as Pass,
            // Veto or Refuse, returns false.
            return is_strict ? (result == StepResult.Consult || result == StepResult.Stop)
                || (result == StepResult.Unknown)
                : (result == StepResult.Consult || result == StepResult.Unknown)
                || result == StepResult.Stop;
        }
        #endregion
        #endregion

        #region 审核流程操作

        #region 审核提交
        /// <summary>
        /// 提交审核
        /// </summary>  
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="modelProj">审核项目类</param>
        /// <param name="modelResource">签名资源</param>
        /// <param name="resouceBLLClassType">资源的BLL层类型</param>
        /// <param name="sErrorMsg">得到提交的异常信息【如果提交为False】</param>
        /// <returns>返回True为提交成功，返回False为提交失败</returns>
        public static bool OnSubmit(string customerToken, Model.AuditProj modelProj, IAuditBase modelResource, Type resouceBLLClassType, out string sErrorMsg)
        {
            // sErrorMsg stays empty on every successful path. It is set on each validation
            // failure, and CopyRoleEmpByProj may also set it.
            sErrorMsg = string.Empty;

            TortaVia.NetTrmp.Setting.Connection.EmailUrlSetting emailSetting = NetTrmpEnvironment.Setting.Connection.EmailUrlSetting;
            // The nested Setting class is bound from the mail URL configuration. Only AuditUrl is
            // used here, as the preview link that SendEMail puts into the message.
            Setting setting = emailSetting.Setting.Get<Setting>();
            // The preview URL is set before validation, so a rejected project object still comes
            // back with UrlPreview filled.
            if (modelProj != null) modelProj.UrlPreview = setting.AuditUrl;

            // Every identity and target field is required: project id, name, company, type, table,
            // key column, status column, a non-zero year and the BLL type. The table and its
            // columns are what SetProjAuditResult writes to later.
            if (modelProj == null || modelProj.ProjId == Guid.Empty || string.IsNullOrWhiteSpace(modelProj.ProjName)
                || string.IsNullOrWhiteSpace(modelProj.CompanyId) || modelProj.TypeId == Guid.Empty
                || string.IsNullOrEmpty(modelProj.TableName) || string.IsNullOrEmpty(modelProj.KeyName)
                || string.IsNullOrEmpty(modelProj.AuditName) || modelProj.YearInfo == 0
                || resouceBLLClassType == null)
            {
                sErrorMsg = "数据提交失败,审核对象实体类参数传递错误，请核实审核id、审核名称、审核类型、当前年份等信息是否赋值！";
                return false;
            }
            //BLL类是必须的
            if (!typeof(IAuditable).IsAssignableFrom(resouceBLLClassType))
            {
                // The BLL type must implement IAuditable, because its assembly and full type name
                // are stored on the project below.
                sErrorMsg = resouceBLLClassType.FullName + " 没有实现接口 TortaVia.NetTrmp.Audit.BLL.IAuditable";
                return false;
            }

            var type_info = AuditTypeInfo.GetModel(customerToken, modelProj.TypeId);
            //如果审核类型禁止使用，则直接提交完成审核
            if (type_info != null && type_info.IsEnabled == 1)
            {
                // When the type's IsEnabled equals 1, no project row, flow or mail is created; the
                // source record is set to Pass at once and that result is returned.
                return SetProjAuditResult(customerToken, modelProj, StepResult.Pass);
            }

            //3、通过审核类型得到【流程ID、当前步骤ID、符合触发条件的角色、最多重审次数】，设置审核主流程配置描述类的属性值
            var modelPro = AuditTypeInfo.GetAuditProjModelByType(customerToken, modelProj.TypeId, modelProj.YearInfo, modelResource);
            // Type, year and resource together give the flow and its starting step, step number,
            // role and agreement count. A null result stops the submission with the message below.
            if (modelPro == null)
            {
                sErrorMsg = "数据提交失败,获得审核类型对应的流程ID和所在流程的第一步骤信息失败！请核实当前年份的“配置类型流程”是否正确！";
                return false;
            }
            // These values replace whatever the project held, so a resubmitted project starts
            // again at the step the template gives.
            modelProj.FlowId = modelPro.FlowId;
            modelProj.StepId = modelPro.StepId;
            modelProj.StepNum = modelPro.StepNum;
            modelProj.RoleId = modelPro.RoleId;
            modelProj.StepAgreeNo = modelPro.StepAgreeNo;
            modelProj.DelSign = 0;

            //4、给BLL程序集的值赋值
            if (resouceBLLClassType != null)
            {
                // Assembly.FullName has the form "Name, Version=…, Culture=…, PublicKeyToken=…";
                // only the text before the first comma, the simple assembly name, is kept.
                modelProj.BllAssembly = resouceBLLClassType.Assembly.FullName;
                modelProj.BllTypeFullName = resouceBLLClassType.FullName;

                //BLL类程序集，得到“，”号前的字符
                if (modelProj.BllAssembly.IndexOf(",") > 0)
                {
                    modelProj.BllAssembly = modelProj.BllAssembly.Substring(0, modelProj.BllAssembly.IndexOf(","));
                }
            }
            /**************说明**************
                提交的过程比较重要，如果这儿的截断不正确的话，将导致审核动作时无法正确调用BLL类的审核完成方法
             */
            modelProj.AuditValue = (int)StepResult.Unknown;//待审核（审核类型）
            // The project is set to Unknown (awaiting review) and DelSign 0. A project marked by
            // OnSubmitCancel, if Exists finds it, is therefore updated back to active.
            modelProj.DelSign = 0;
            //4、插入或者更新到审核资源表
            if (AuditProj.Exists(customerToken, modelProj.ProjId))
            {
                // An existing project is updated in place with a new ModifyDate, and a new one is
                // added with AddDate. Both paths then copy the role employees, publish the project
                // and send mail.
                modelProj.ModifyDate = DateTime.Now;
                if (AuditProj.Update(customerToken, modelProj))
                {
                    // If copying the reviewers fails, the project row is already saved. False is
                    // returned with the message from CopyRoleEmpByProj, and nothing is published
                    // or mailed.
                    if (!AuditStepInfo.CopyRoleEmpByProj(customerToken, modelProj, out sErrorMsg))
                    {
                        return false;
                    }
                    //发布新建或修改项目消息
                    AuditProjectChangePublish.MessagePublish(modelProj);

                    SendEMailSync(customerToken, modelProj);
                    return true;
                }
                else
                {
                    sErrorMsg = "数据提交失败,审核项目更新时出错【请核实审核资源BLL层中是否包含GetModel(id)方法】！";
                    return false;
                }
            }
            else
            {
                modelProj.AddDate = DateTime.Now;
                if (AuditProj.Add(customerToken, modelProj))
                {
                    // Same order as the update path: reviewers are copied before the message and
                    // the mail.
                    if (!AuditStepInfo.CopyRoleEmpByProj(customerToken, modelProj, out sErrorMsg))
                    {
                        return false;
                    }
                    //发布新建或修改项目消息
                    AuditProjectChangePublish.MessagePublish(modelProj);

                    SendEMailSync(customerToken, modelProj);
                    return true;
                }
                else
                {
                    sErrorMsg = "数据提交失败,审核项目添加时出错【请核实审核资源BLL层中是否包含GetModel(id)方法】！";
                    return false;
                }
            }
        }

        #endregion

        #region 提交撤销
        /// <summary>
        /// 撤销项目审核提交
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="proj_id">项目审核id</param>
        /// <returns></returns>
        public static bool OnSubmitCancel(string customerToken, Guid proj_id, string sCurUsername)
        {
            //撤销时删除项目审核征询记录
            AuditConsult.DeleteByProjID(customerToken, proj_id);

            //修改项目为标记删除
            var modelResource = AuditProj.GetModel(customerToken, proj_id, false);
            // An id that was never submitted has no project to cancel.
            if (modelResource == null) return false;
            // The consultation records were deleted above even when the project turns out to be
            // missing. The project row is kept but marked DelSign 1, with AuditValue taken from
            // AuditStatus.Canceled rather than from StepResult.
            modelResource.ModifyDate = DateTime.Now;
            modelResource.DelSign = 1;
            modelResource.AuditValue = (int)AuditStatus.Canceled;

            //删除项目消息
            AuditProjectChangePublish.MessagePublish(modelResource);

            // The change message was published before this update is saved. Because && stops at
            // the first false, the cancel process record is added only if the update succeeds.
            return AuditProj.Update(customerToken, modelResource)
                && AuditProc.AddProcForCancel(customerToken, proj_id, sCurUsername);//添加撤销审核操作过程记录
        }

        #endregion

        #region 工作邮箱处理
        /// <summary>
        /// 异步发送邮件
        /// </summary>
        /// <param name="modelProj"></param>
        public static void SendEMailSync(string customerToken, Model.AuditProj modelProj)
        {
            // A plain thread is started for each call and never joined. Exceptions in SendEMail
            // are caught on that thread, where one left unhandled would end the whole process, and
            // are not reported to the caller.
            new System.Threading.Thread(() =>
            {
                try { SendEMail(customerToken, modelProj); } catch { }

            }).Start();
        }
        /// <summary>
        /// 发送Email
        /// </summary>
        /// <param name="modelProj"></param>
        /// <returns></returns>
        public static bool SendEMail(string customerToken, Model.AuditProj modelProj)
        {
            // The reviewers of the project's current position come back as rows with emp_id and
            // Name columns.
            var contacts = AuditProj.GetNowPeople(customerToken, modelProj)
                .AsEnumerable()
                .Select(t => new { Username = t.Field<string>("emp_id"), Name = t.Field<string>("Name") })
                .ToList();//得到审核人的Email地址            

            // Holds the employee ids already handled, so an employee listed more than once gets
            // one mail per call.
            var giveEmail = new List<string>();

            foreach (var usr in contacts)
            {
                if (!giveEmail.Contains(usr.Username))
                {
                    giveEmail.Add(usr.Username);
                    var peopleMd = People.GetModel(usr.Username);
                    // Reviewers with no people record or no e-mail address are skipped.
                    if (peopleMd == null || string.IsNullOrEmpty(peopleMd.Email))
                    {
                        continue;
                    }
                    var subjectText = "";
                    var topicText = "";
                    var urlText = "";
                    var bodyText = "";
                    // When customerToken contains the literal tested here, the mail carries no
                    // link; otherwise the body links to UrlPreview.
                    if (customerToken.Contains("jlsh"))
                    {
                        subjectText = "新的项目《" + modelProj.ProjName + "》待审核,请查看。";
                        topicText = "您有新的项目《" + modelProj.ProjName + "》待审核";
                        urlText = "";

                        bodyText = "";
                        bodyText += "您好:<br>";
                        bodyText += topicText;
                        bodyText += "待审核任务提醒（请不要回复此邮件）";
                    }
                    else
                    {
                        subjectText = "新的项目《" + modelProj.ProjName + "》待审核,请查看。";
                        topicText = "您有新的项目《" + modelProj.ProjName + "》待审核，点击下列链接快速审核:>";
                        // The link opens the project's preview page (EmailUrlSetting:AuditUrl), where the
                        // reviewer signs in as usual; it carries no user name and logs nobody in.
                        urlText = "\"" + modelProj.UrlPreview + "\"";//审核页面

                        bodyText = "";
                        bodyText += "您好:<br>";
                        bodyText += topicText;
                        bodyText += "点击以下链接查看详细信息。<a href=" + urlText + " target='_blank'>点击查看</a><br>";

                        bodyText += "待审核任务提醒（请不要回复此邮件）";
                    }

                    //当前是否计划内初审：“设计方案编制审核”“概预算编制审核”“规范性文件评审初审” 不用发送提醒邮件
                    if (modelProj.AuditName.IndexOf("计划内") < 0)
                    {
                        // A mail is sent only when AuditName does not contain the marker text;
                        // when it does, each message is still built but none is sent.
                        Common.BLL.Email.SendEmail.SendEmailResult(peopleMd.Email, subjectText, bodyText, false);
                    }
                }
            }
            // Returns true whether or not any mail was sent or any address found.
            return true;
        }
        #endregion

        #region 待办任务
        /// <summary>
        /// 判断审核人，是否可以给项目审核
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="strUsername"></param>
        /// <param name="gProjId"></param>
        /// <returns></returns>
        public static bool CanAuditProj(string customerToken, string strUsername, Guid gProjId, out string strMessageError)
        {
            strMessageError = "";
            var blResult = false;

            // Three checks run in order, each setting a message when it fails: the project must
            // exist, no open consultation may be pending at its current step, and the user must
            // hold the project's current role.
            var audit_proj = AuditProj.GetModel(customerToken, gProjId, false);
            if (audit_proj == null)
            {
                strMessageError = @"'该项目暂没有提交审核！";
            }
            else
            {
                // An open consultation is a record for this project's flow, step and role with an
                // empty or null consult_note and sync_deleteflag 0; the filter text is built with
                // string.Format from the id and the project's values.
                var con_list = AuditConsult.GetModelList(customerToken, string.Format(" proj_id='{0}' and flow_id='{1}' and step_id='{2}' and role_id='{3}' and (consult_note='' or consult_note is null) and sync_deleteflag=0", gProjId, audit_proj.FlowId, audit_proj.StepId, audit_proj.RoleId));//发出会签还没有返回审核意见
                if (con_list.Count > 0)
                {
                    strMessageError = "已发出会签，请等待会签人给出审核意见！";
                }
                else
                {
                    // Only membership in the project's current role, as HasEmp reports it with
                    // false as its last argument, decides the result.
                    if (AuditEmpRole.HasEmp(customerToken, audit_proj.RoleId, strUsername, false))
                    {
                        blResult = true;
                    }
                    else
                    {
                        strMessageError = @"当前项目不属于您审核，或者您已审核过！";
                    }
                }
            }
            // blResult is true only on the path where the role check passed.
            return blResult;
        }
        #endregion

        #region 自动审核
        /// <summary>
        /// 进入自动审核动作
        /// </summary>
        /// <param name="customerToken">用户的数据库连接标识</param>
        /// <param name="proj_id"></param>
        /// <param name="sAddEmpID"></param>
        /// <param name="bllClass"></param>
        public static void AutoAuditNextStep(string customerToken, Guid proj_id, string sAddEmpID, IAuditable bllClass)
        {
            // The project is read with true as the third argument, unlike the other lookups in
            // this class. The method stops without a result when the project or its step is
            // missing, or when the step configuration has a DelSign other than 0.
            var audit_proj = AuditProj.GetModel(customerToken, proj_id, true);
            if (audit_proj != null)
            {
                var audit_step_info = AuditStepInfo.GetModel(customerToken, audit_proj.StepId);

                if (audit_step_info != null && audit_step_info.DelSign == 0)
                {
                    //audit_step_info.step_repeat_no 不为0，需要重审，不需要继续判断，但是AuditEmpRole.HasEmp方法会计算重审次数
                    var dsNextEmp = AuditProj.GetNextAuditPeopleList(customerToken, proj_id);
                    // The next reviewers come back as an array of employee ids; when it is empty,
                    // nothing is passed.
                    if (dsNextEmp.Length != 0)
                    {
                        //如果是当前审核人，那么自动通过
                        var autoPass = false;
                        // The employee in sAddEmpID comes first: if listed as a next reviewer, the
                        // step is passed in that employee's name with a fixed note.
                        if (dsNextEmp.Contains(sAddEmpID))
                        {
                            autoPass = AuditStep(customerToken, audit_proj, sAddEmpID, "同意[自动通过]", StepResult.Pass, bllClass);
                        }
                        else
                        {
                            // Otherwise the first next reviewer, in array order, who also appears
                            // among the previous reviewers passes the step; at most one pass is
                            // made per call.
                            var dsPrev = AuditProj.GetPrevAuditPeopleList(customerToken, proj_id);
                            if (dsPrev.Length != 0)
                            {
                                foreach (var nexEmp in dsNextEmp)
                                {
                                    if (dsPrev.Contains(nexEmp))
                                    {
                                        autoPass = AuditStep(customerToken, audit_proj, nexEmp, "同意[自动通过]", StepResult.Pass, bllClass);
                                        break;
                                    }
                                }
                            }
                        }
                        // After a successful pass the project is read again and tested again, so
                        // steps that qualify one after another are passed one per recursion level.
                        // AuditStep is called with autoAudit left false, so the chaining comes
                        // only from this recursion, which ends at the first call that makes no
                        // pass.
                        if (autoPass) AutoAuditNextStep(customerToken, proj_id, sAddEmpID, bllClass);
                    }
                }
            }
        }

        #endregion     

        #endregion
    }
}
