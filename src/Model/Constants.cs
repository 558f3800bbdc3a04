/*
 * Holds the audit codes: StepResult for the result of a process record or a project, AuditStatus
 * for the state of a resource row, and the Chinese label of each StepResult. The two enums agree
 * on 1, 4 and 5 (passed, awaiting review, in consultation); AuditStatus adds -2 and 0 and has no
 * value for 2, 3, 6 or 7.
 */
namespace TortaVia.NetTrmp.Audit.Model
{
    /// <summary>
    /// 审核常量
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 审核结果（审核过程的 step_result、项目的 audit_value）
        /// </summary>
        public enum StepResult
        {
            /// <summary>审核通过</summary>
            Pass = 1,
            /// <summary>终止</summary>
            Stop = 2,
            /// <summary>否决</summary>
            Veto = 3,
            /// <summary>待审核</summary>
            Unknown = 4,
            /// <summary>会签中</summary>
            Consult = 5,
            /// <summary>驳回</summary>
            Refuse = 6,
            /// <summary>退回（撤销记录的结果）</summary>
            Rearward = 7
        }

        /// <summary>
        /// 资源表的审核状态
        /// </summary>
        public enum AuditStatus
        {
            /// <summary>已取消提交</summary>
            Canceled = -2,
            /// <summary>未提交</summary>
            UnderRelease = 0,
            /// <summary>审核通过</summary>
            Released = 1,
            /// <summary>待审核</summary>
            UnderReview = 4,
            /// <summary>会签中</summary>
            Reviewing = 5
        }

        /// <summary>
        /// 审核结果的中文名称
        /// </summary>
        public static string GetStepRsltLocalString(StepResult result)
        {
            // Each of the seven named results gets its label; an int outside 1 to 7 cast to
            // StepResult, such as 0 or 8, reaches default and yields an empty string.
            switch (result)
            {
                case StepResult.Pass: return "审核通过";
                case StepResult.Stop: return "终止";
                case StepResult.Veto: return "否决";
                case StepResult.Unknown: return "待审核";
                case StepResult.Consult: return "会签中";
                case StepResult.Refuse: return "驳回";
                case StepResult.Rearward: return "退回";
                default: return "";
            }
        }
    }
}
