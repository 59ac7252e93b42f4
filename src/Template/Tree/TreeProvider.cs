/*
 * Returns every row of the tree table through the DBHelper that DataBase sets; GetTreeList has no
 * connection to use until that property is set.
 */
using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Template.Tree
{
    public class TreeProvider
    {
        private DBHelper m_DB;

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
        /// <returns></returns>
        public DataTable GetTreeList()
        {
            DataTable dt = this.DBHelper.DataTable("select * from tree");
            return dt;
        }
    }
}
