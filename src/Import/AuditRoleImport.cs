/*
 * Imports one audit role's user assignments from an Excel sheet with a user id, name and
 * organisation column. MainWork stops before the base import when HasRoleImportRight is false.
 * CheckData checks every row against the cached people and company records and collects problems
 * in Errors. SavaData revives the role if it is soft-deleted and loads the role's current
 * assignments. It adds or updates one assignment per Excel row and can mark assignments missing
 * from the sheet as deleted.
 */
using TortaVia.NetTrmp.Audit.IDAL;
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.Office;
using TortaVia.NetTrmp.Common.Model;
using TortaVia.Utility.Process;
using TortaVia.NetTrmp.Common;

namespace TortaVia.NetTrmp.Audit.BLL.Import
{
    /// <summary>
    /// 审核角色用户excel导入类
    /// </summary>
    public class AuditRoleImport : TortaVia.Office.Excel.Import
    {
        #region 权限

        /// <summary>
        /// 是否具有导入权限
        /// </summary>
        public bool HasRoleImportRight { get; set; }

        /// <summary>
        /// 今后无论是哪个方案的权限，只要导入的功能与导入模板不变，就可以继续使用这个导入类。
        /// </summary>
        public Guid RoleID { get; set; }

        /// <summary>
        /// 当前操作人。
        /// </summary>
        public String Operation { get; set; }

        #region 导入方式设定
        /// <summary>
        /// true: 将数据库中存在而Excel中没有的角色用户标记为删除
        /// </summary>
        public bool m_delExtraData { get; set; }

        /// <summary>
        /// 存在数据处理方式。true: 以Excel中的数据更新已存在的数据
        /// </summary>
        public bool TheWayOfUpdateExistedData { get; set; }
        #endregion

        #endregion

        /// <summary>
        /// 客户标识码。
        /// </summary>
        public String customerToken { get; set; }

        /// <summary>
        /// Positions matter: index 0 is the user id, 1 the person's name, and 2 is looked up as a
        /// company ID and stored as RoleCompanyId.
        /// </summary>
        private readonly string[] COLOMNS_IN_TEMPLATE = new string[] { "ERP编号", "姓名", "机构名称" };

        protected override void MainWork()
        {
            // The base work never runs here, so this branch sets the finished status and finish
            // time itself.
            if (!HasRoleImportRight)
            {
                ShowError(-2, "您没有导入的权限");
                Status = WorkStatus.Finished;
                FinishTime = DateTime.Now;
                return;
            }
            base.MainWork();
        }

        /// <summary>
        /// Every error gets code -1; rowIndex is a zero-based Excel row, or -2 for errors that
        /// belong to no single row.
        /// </summary>
        private void ShowError(int rowIndex, string message)
        {
            Errors.Add(new ErrorInfo() { ErrorCode = -1, IntValue = rowIndex, ShowMessage = message });
        }

        /// <summary>
        /// 检验Excel中的数据 
        /// </summary>
        /// <returns></returns>
        protected override bool CheckData()
        {
            if (!base.CheckData()) return false;
            if (DataInExcel.Rows.Count == 0)
            {
                ShowError(-2, "Excel表中没有任何数据！");
                return false;
            }
            // Blank ids are reported once for the whole sheet, and checking goes on, so each such
            // row is also checked below.
            DataRow[] rows = DataInExcel.Select(string.Format("{0} is null or {0}=''",COLOMNS_IN_TEMPLATE[0]));
            if (rows.Length != 0)
            {
                ShowError(-2, string.Format("{0}列有空值", COLOMNS_IN_TEMPLATE[0]));
            }

            for (int i = 0; i < DataInExcel.Rows.Count; i++)
            {
                string empId = (DataInExcel.Rows[i][COLOMNS_IN_TEMPLATE[0]]).ToString().Trim();
                string empName = (DataInExcel.Rows[i][COLOMNS_IN_TEMPLATE[1]]).ToString().Trim();
                string companyID = (DataInExcel.Rows[i][COLOMNS_IN_TEMPLATE[2]]).ToString().Trim();

                #region 检查用户名、姓名及机构
                // Quotes are doubled so an id such as O'Neil does not break the filter expression;
                // an id that appears twice produces one error for each of its rows.
                rows = DataInExcel.Select(string.Format("{0}='{1}'",COLOMNS_IN_TEMPLATE[0], empId.Replace("'", "''")));
                if (rows.Length > 1)
                {
                    ShowError(i, string.Format("用户名有重复。用户名：{0}", empId));
                }
                People pp = TortaVia.NetTrmp.Common.BLL.People.GetModelByCache(empId);
                // string.Compare is case-sensitive, so a cached user whose username differs from
                // the sheet only in case is rejected here.
                if (pp == null || string.Compare(pp.Username, empId) != 0)
                {
                    ShowError(i, string.Format("该人员不存在系统人员表中"));
                }
                else
                {
                    if (string.Compare(pp.Name, empName)!=0)
                    {
                        ShowError(i, string.Format("{0}与{1}不匹配", COLOMNS_IN_TEMPLATE[0], COLOMNS_IN_TEMPLATE[1]));
                    }
                }
                Company dept = TortaVia.NetTrmp.Common.BLL.Company.GetModelByCache(companyID);
                if (dept == null)
                {
                    ShowError(i, string.Format("机构ID无效！"));
                }
                #endregion
            }
            // Errors also holds anything recorded by the base check, so any earlier problem makes
            // this false.
            return Errors.Count == 0;
        }

        /// <summary>
        /// 把数据存到数据库
        /// </summary>
        /// <returns></returns>
        protected override bool SavaData()
        {
            TortaVia.NetTrmp.Audit.Model.AuditRoleInfo r1 = null;
            // An empty RoleID skips the lookup and leaves r1 null, which aborts the save below.
            if (this.RoleID != Guid.Empty)
            {
                r1 = AuditRoleInfo.GetModel(customerToken,RoleID);
            }
            if (r1 == null)
            {
                this.ShowError(-2, "没有改角色信息，或已被删除。终止导入！");
                return false;
            }
            // A soft-deleted role is restored before assignments are attached to it.
            if (r1.IsDeleted == true)
            {
                r1.IsDeleted = false;
                r1.ModifyDate = DateTime.Now;
                AuditRoleInfo.Update(customerToken, r1);
            }

            #region 准备好现有的角色用户信息
            List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole> emproleList = AuditEmpRole.GetModelList(customerToken,string.Format("[Role_ID]='{0}'", r1.RoleId));
            #endregion


            foreach (DataRow row in DataInExcel.Rows)
            {
                string username = row.Field<string>(COLOMNS_IN_TEMPLATE[0])?.Trim();
                // Rows with a blank id are skipped without an error.
                if (string.IsNullOrWhiteSpace(username)) { continue; }
                People pp = TortaVia.NetTrmp.Common.BLL.People.GetModelByCache(username);
                //找不到这个人，报错。
                if (pp == null)
                {
                    // The error is not tied to a row and the loop continues, so the other rows are
                    // still saved even though the method later returns false.
                    this.ShowError(-2, "用户【" + username + "】未找到");
                }
                else
                {
                    // The match ignores case, unlike the username check in CheckData.
                    TortaVia.NetTrmp.Audit.Model.AuditEmpRole r2 = emproleList.Find(r => r.EmpId.Equals(username, StringComparison.OrdinalIgnoreCase));
                    if (r2 == null)
                    {
                        AuditEmpRole.Add(customerToken,new TortaVia.NetTrmp.Audit.Model.AuditEmpRole()
                        {
                            AddDate = DateTime.Now,
                            AddEmpId = Operation,
                            DelSign = 0,
                            EmpId = username,
                            EmpRoleId = Guid.NewGuid(),
                            RoleCompanyId = row.Field<string>(COLOMNS_IN_TEMPLATE[2])?.Trim(),
                            RoleId = RoleID
                        });
                    }
                    else
                    {
                        // Removal happens whether or not updating is enabled, so a matched user is
                        // never flagged as extra below. A deleted assignment is restored from the row,
                        // as a new one would be added, whether or not updating is enabled.
                        emproleList.Remove(r2);
                        if (TheWayOfUpdateExistedData || r2.DelSign == 1)
                        {
                            // The stored id takes the spelling held in the people cache.
                            r2.EmpId = pp.Username;
                            r2.RoleCompanyId = row.Field<string>(COLOMNS_IN_TEMPLATE[2])?.Trim();
                            r2.DelSign = 0;

                            r2.ModifyDate = DateTime.Now;
                            r2.ModifyEmpId = Operation;
                            AuditEmpRole.Update(customerToken, r2);
                        }
                    }
                }
            }
            // The list now holds only assignments that matched no sheet row; for example, if the
            // role has A, B and C and the sheet lists A and B, only C is marked with DelSign 1.
            if (m_delExtraData)
            {
                //不论导入类型，如果存在剩下的数据那么标为删除状态
                foreach (TortaVia.NetTrmp.Audit.Model.AuditEmpRole r2 in emproleList)
                {
                    r2.DelSign = 1;
                    r2.ModifyDate = DateTime.Now;
                    r2.ModifyEmpId = Operation;
                    AuditEmpRole.Update(customerToken,r2);
                }
            }
            // A false result does not undo the adds and updates already written.
            return Errors.Count == 0;
        }

        /// <summary>
        /// 获取可以被导入的列名。
        /// </summary>
        /// <returns></returns>
        protected override string[] GetColomns()
        {
            return COLOMNS_IN_TEMPLATE;
        }
    }
}
