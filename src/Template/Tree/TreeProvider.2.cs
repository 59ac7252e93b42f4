using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Template.Tree
{
    /// <summary>
    /// 目录树操作类
    /// </summary>
    public class TreeProvider
    {
        private DBHelper m_DB;
        /// <summary>
        /// Internal so callers obtain it through DataBase.TreeProvider with the connection already
        /// set.
        /// </summary>
        internal TreeProvider()
        {

        }

        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 获取目录树列表
        /// </summary>
        public DataTable GetTreeList ()
        {
            // Returns every tree row with no filtering or ordering.
            DataTable dt = DBHelper.DataTable("select * from tree");
            return dt;
        }
    }
}
