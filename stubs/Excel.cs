// Small replacement for the maker's office and process assemblies (TortaVia.Office.Excel, TortaVia.Utility.Process):
// Excel import and export of .xlsx files over ClosedXML.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClosedXML.Excel;
using TortaVia.Utility.Process;

namespace TortaVia.Utility.Process
{
    /// <summary>
    /// 作业状态
    /// </summary>
    public enum WorkStatus
    {
        /// <summary>未开始</summary>
        NotStarted,
        /// <summary>进行中</summary>
        Running,
        /// <summary>已完成</summary>
        Finished
    }

    /// <summary>
    /// 错误信息
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>错误码</summary>
        public int ErrorCode { get; set; }
        /// <summary>相关的数值（导入时为行号，-2 表示整个文件）</summary>
        public int IntValue { get; set; }
        /// <summary>提示信息</summary>
        public string ShowMessage { get; set; }
    }
}

namespace TortaVia.Office.Excel
{
    /// <summary>
    /// Excel 导入：读第一个工作表（首行为列名），检查，保存
    /// </summary>
    public abstract class Import
    {
        /// <summary>要导入的文件</summary>
        public string FileName { get; private set; }
        /// <summary>Excel 中的数据（各列为字符串）</summary>
        public DataTable DataInExcel { get; private set; }
        /// <summary>错误列表</summary>
        public List<ErrorInfo> Errors { get; } = new List<ErrorInfo>();
        /// <summary>状态</summary>
        public WorkStatus Status { get; set; }
        /// <summary>完成时间</summary>
        public DateTime FinishTime { get; set; }

        /// <summary>导入指定的 .xlsx 文件；没有错误时返回 true</summary>
        public bool Start(string fileName)
        {
            FileName = fileName;
            Status = WorkStatus.Running;
            MainWork();
            return Errors.Count == 0;
        }

        /// <summary>读取、检查并保存</summary>
        protected virtual void MainWork()
        {
            DataInExcel = new DataTable();
            using (var book = new XLWorkbook(FileName))
            {
                IXLRange range = book.Worksheet(1).RangeUsed();
                if (range != null)
                {
                    foreach (IXLCell cell in range.FirstRow().Cells(false))
                        DataInExcel.Columns.Add(cell.GetString().Trim(), typeof(string));
                    foreach (IXLRangeRow row in range.Rows().Skip(1))
                        DataInExcel.Rows.Add(Enumerable.Range(1, DataInExcel.Columns.Count).Select(c => (object)row.Cell(c).GetString()).ToArray());
                }
            }
            if (CheckData())
                SavaData();
            Status = WorkStatus.Finished;
            FinishTime = DateTime.Now;
        }

        /// <summary>检查模板列是否齐全</summary>
        protected virtual bool CheckData()
        {
            foreach (string column in GetColomns().Where(c => !DataInExcel.Columns.Contains(c)))
                Errors.Add(new ErrorInfo { ErrorCode = -1, IntValue = -2, ShowMessage = "缺少列：" + column });
            return Errors.Count == 0;
        }

        /// <summary>保存数据</summary>
        protected abstract bool SavaData();

        /// <summary>模板列名</summary>
        protected abstract string[] GetColomns();
    }

    /// <summary>
    /// Excel 导出：PrepareData 填充 TableValue，再写入 .xlsx
    /// </summary>
    public abstract class Export
    {
        /// <summary>要导出的数据</summary>
        public DataTable TableValue { get; set; }

        /// <summary>准备数据并写入指定的 .xlsx 文件</summary>
        public bool Start(string fileName)
        {
            if (!PrepareData()) return false;
            using (var book = new XLWorkbook())
            {
                book.Worksheets.Add(TableValue, "Sheet1");
                book.SaveAs(fileName);
            }
            return true;
        }

        /// <summary>准备数据</summary>
        protected abstract bool PrepareData();
    }
}
