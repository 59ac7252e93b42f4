/*
 * Reads tree node rows through the DBHelper that DataBase assigns, joining each row with
 * templateinfo so that it carries TemplateUniqueID; queries fail until DBHelper is set.
 */
using System.Data;
using System.Data.Common;
using CNBUILDER.DA;

namespace Informant.DataProvider.Template.Tree
{
    public class TreeNodeProvider
    {
        private DBHelper m_DB;

        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        //获取整棵树的所有节点数据
        public DataTable GetTreeNodeList()
        {
            // With no join condition, every node row is paired with every templateinfo row, so the
            // result holds one copy of each node per templateinfo row.
            DataTable dt = this.DBHelper.DataTable("select a.*,b.TemplateUniqueID from treenode a,templateinfo b");
            return dt;
        }

        /// <summary>
        /// 获取某个树的所有节点数据
        /// </summary>
        /// <param name="includeRecycleNode">是否包含回收结点</param>
        /// <returns></returns>
        public DataTable GetTreeNodeList(int iTreeID,bool includeRecycleNode)
        {
            string sql = null;
            if (includeRecycleNode)
            {
                // Ordered by parentid, then seqno, so each parent's children come out grouped and
                // in sequence.
                sql = string.Format("select a.*,b.TemplateUniqueID from treenode a,templateinfo b where treeid={0} order by a.parentid,a.seqno", iTreeID);
            }
            else
            {
                // Differs from the other branch only by dropping rows whose seqno is 99999999 or
                // more.
                sql = string.Format("select a.*,b.TemplateUniqueID from treenode a,templateinfo b where treeid={0} and seqno<99999999 order by a.parentid,a.seqno", iTreeID);
            }

            DataTable dt = this.DBHelper.DataTable(sql);
            return dt;
        }

        public TreeNodeProvider()
        {
        }
    }
}
