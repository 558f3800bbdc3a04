/*
 * Builds the table for an Excel export of audit history. PrepareData defines eight text columns on
 * the inherited TableValue. It then fetches history rows filtered by customer token, user, date
 * range, audit type, search text, state and page info. Each fetched row gets a company name and a
 * type name by lookup, and is then copied into TableValue with a running number and a result
 * label.
 */
using System;
using TortaVia.Office.Excel;
using System.Data;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Environment.IDAL.OldService;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.BLL.Export
{
    public class ExportApproved : TortaVia.Office.Excel.Export
    {
        public string CustomerToken { set; get; }

        public string Username { set; get; }
        public DateTime? StartDate { set; get; } = DateTime.MinValue;
        public DateTime? EndDate { set; get; } = DateTime.MinValue;
        public string SearchText { set; get; }
        public int AudtiState { set; get; }
        public string AuditType { get; set; }

        public Common.Model.PageInfo pageInfo { get; set; }

        protected override bool PrepareData()
        {
            this.TableValue = new DataTable();
            this.TableValue.Columns.Add("序号");
            this.TableValue.Columns.Add("项目名称");
            this.TableValue.Columns.Add("类型");
            this.TableValue.Columns.Add("提交单位");
            this.TableValue.Columns.Add("提交时间");
            this.TableValue.Columns.Add("审核结果");
            this.TableValue.Columns.Add("意见内容");
            this.TableValue.Columns.Add("审核时间");
            // StartDate and EndDate are read through Value, and both default to DateTime.MinValue
            // rather than null.
            DataTable dt = AuditProc.GetAuditHistory(CustomerToken, Username, this.StartDate.Value, this.EndDate.Value, AuditType, SearchText, AudtiState, this.pageInfo);
            dt.Columns.Add("companyName");
            dt.Columns.Add("typename");
            // This first pass adds the looked-up names as ordinary columns, so the copy loop below
            // reads them like any other field; type_id must hold a Guid for the cast to succeed.
            foreach (DataRow dr in dt.Rows)
            {
                dr["companyName"] = NetTrmp.Common.BLL.Company.GetCompanyNameByID(dr["company_id"].ToString());
                dr["typename"] = AuditTypeInfo.GetTypeName(CustomerToken, (Guid)dr["type_id"]);
            }
            if (dt != null)
            {
                // Numbering starts at 1 and follows fetch order, so the third fetched row is
                // numbered 3.
                int i = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    DataRow dr1 = this.TableValue.NewRow();
                    // step_result is compared as an int: Complete gives the first label, Reject
                    // the second, and any other value gives the third.
                    string step_result = (int)dr["step_result"] == (int)StepResultType.Complete?"同意":(int)dr["step_result"]== (int)StepResultType.Reject ?"否决":"退回";
                    dr1.SetField<int>("序号", i);
                    dr1.SetField<string>("项目名称", dr["proj_name"].ToString());
                    dr1.SetField<string>("类型", dr["typename"].ToString());
                    dr1.SetField<string>("提交单位", dr["companyName"].ToString());
                    dr1.SetField<string>("提交时间", dr["add_date"].ToString());
                    dr1.SetField<string>("审核结果", step_result);
                    dr1.SetField<string>("意见内容", dr["step_note"].ToString());
                    dr1.SetField<string>("审核时间", dr["step_time"].ToString());
                    TableValue.Rows.Add(dr1);
                    i++;
                }
            }
            return true;
        }
    }
}
