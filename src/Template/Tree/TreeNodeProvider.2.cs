using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Template.Tree
{
    /// <summary>
    /// 节点操作类
    /// </summary>
    public class TreeNodeProvider
    {
        private DBHelper m_DB;
        /// <summary>
        /// Internal so only DataBase can attach the connection; calls before that have no
        /// connection to use.
        /// </summary>
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 获取树下的节点
        /// </summary>
        public DataTable GetTreeNodeList()
        {
            // No join condition, so every treenode row pairs with every templateinfo row.
            DataTable dt = DBHelper.DataTable("select a.*,b.TemplateUniqueID from treenode a,templateinfo b");
            return dt;
        }
        /// <param name="iTreeID">树ID</param>
        /// <param name="includeRecycleNode">是否包含回收站</param>
        public DataTable GetTreeNodeList(int iTreeID,bool includeRecycleNode)
        {
            string sql=null;
            if (includeRecycleNode)
            {
                // Ordering by parentid then seqno lets callers build each parent's children in
                // display order.
                sql = string.Format("select a.*,b.TemplateUniqueID from treenode a,templateinfo b where treeid={0} order by a.parentid,a.seqno", iTreeID);
            }
            else
            {
                // Recycle-bin nodes are excluded by treating seqno 99999999 and above as recycled.
                sql = string.Format("select a.*,b.TemplateUniqueID from treenode a,templateinfo b where treeid={0} and seqno<99999999 order by a.parentid,a.seqno", iTreeID);
            }
            DataTable dt = DBHelper.DataTable(sql);
            return dt;
        }
    }
}
