using System;
using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project.Tree
{
    /// <summary>
    /// Reads and registers trees by name and type.
    /// </summary>
    public class TreeProvider
    {

        private DBHelper m_DB;
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
        /// <summary>
        /// 插入树
        /// </summary>
        public void InsertTreeData(DataTable dt)
        {
            string strSql = "select * from tree where (1=0)";
            DBHelper.Update(dt, strSql);
        }
        /// <summary>
        /// 是否存在树
        /// </summary>
        public bool Exists(string treeName, int treeTypeID)
        {
            // The name is half-width and upper-cased, so the same name in another case or width
            // counts as a duplicate within a type.
            string sql = string.Format("select count(id) from tree where upper(name)='{0}' and typeid={1}", Parser.SBC2DBC(Parser.PrepareParamater(treeName)).ToUpper(), treeTypeID);
            int iCount = Convert.ToInt32(DBHelper.ExecuteScalar(sql));
            return iCount > 0;
        }
        /// <summary>
        /// 添加树
        /// </summary>
        public void InsertTree(string treeName, int treeTypeID)
        {
            // Inserts only when there is no match, so a repeated call adds nothing.
            if (!Exists(treeName, treeTypeID))
            {
                string sql = string.Format("insert into tree(name,typeid) values('{0}',{1})", Parser.SBC2DBC(Parser.PrepareParamater(treeName)), treeTypeID);
                DBHelper.ExecuteSql(sql);
            }
        }
        /// <summary>
        /// 获取树的数据集
        /// </summary>
        public DataTable GetTreeList(int treetypeid)
        {
            return DBHelper.DataTable("select id,name from tree where typeid=" + treetypeid);
        }

    }
}
