using System;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 提供了系统中可以被审核的资源的相关功能。
    /// </summary>
    public interface IAuditable
    {
        /// <summary>
        /// 在审核开始后，根据项目唯一号返回审核相关的类型。
        /// </summary>
        /// <param name="proj_id">项目唯一号。</param>
        /// <returns>审核相关的类型。</returns>
        IAuditBase GetAuditModel(Guid proj_id, String projCompany);

        /// <summary>
        /// 审核结束时，程序自动调用把该项目设定为待审核～完成。
        /// </summary>
        /// <param name="proj_id">项目ID</param>
        /// <param name="type_id">审批类型</param>
        void OnAuditCompleted(Guid proj_id, Guid type_id, String projCompany);
    }
}
