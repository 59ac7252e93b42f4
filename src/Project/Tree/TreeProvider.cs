/*
 * Reads and writes the tree table through a DBHelper that the owner must assign before any call.
 * InsertTree asks Exists first, so a name is stored at most once per tree type. Both methods send
 * the name through the same Parser calls before it reaches the SQL.
 */
using System;
using System.Data;

namespace Informant.DataProvider.Project.Tree
{
    public class TreeProvider
    {
        CNBUILDER.DA.DBHelper m_DB;
        internal CNBUILDER.DA.DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
        public void InsertTreeData(DataTable dt)
        {
            // The always-false filter returns no rows and gives Update only the tree table's
            // schema to work against.
            string sql = "select * from tree where (1=0)";
            DBHelper.Update(dt, sql);
        }
        public bool Exists(string treeName, int treeTypeID)
        {
            // Both the column and the prepared name are upper-cased, so Abc and ABC count as one
            // tree within a typeid. The same name under another typeid does not count.
            string Sql = string.Format("select count(id) from tree where upper(name)='{0}' and typeid={1}",
                    Parser.PrepareParamater(Parser.SBC2DBC(treeName)).ToUpper(), treeTypeID);
            int ret = Convert.ToInt32(DBHelper.ExecuteScalar(Sql));
            return ret > 0;
        }
        public void InsertTree(string treeName, int treeTypeID)
        {
            // A name already present for this type leaves the table unchanged and raises no error.
            // The stored name keeps its case; only the comparison in Exists ignores it.
            if (!Exists(treeName, treeTypeID))
            {
                string Sql = string.Format("insert into tree(name,typeid) values('{0}',{1})",
                    Parser.PrepareParamater(Parser.SBC2DBC(treeName)), treeTypeID);
                DBHelper.ExecuteSql(Sql);
            }
        }
        public DataTable GetTreeList(int treetypeid)
        {
            // Only id and name are selected, and treetypeid is an int, so the concatenation always
            // forms a plain numeric filter.
            return DBHelper.DataTable("select id,name from tree where typeid=" + treetypeid);
        }
    }
}
