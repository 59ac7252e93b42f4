/*
 * Reads and writes the localvardict table through a DBHelper that must be assigned before any
 * method runs. A variable is looked up either by a direct query or through a DataTable cache that
 * is loaded on first use or by UpdateCache. The insert and update methods never touch that cache,
 * so cached lookups keep returning old values until UpdateCache is called again.
 */
using System;
using CNBUILDER.DA;
using System.Data;

namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 局部变量词典类
    /// </summary>
    public class LocalVarDictProvider
    {
        /// <summary>
        /// 数据库操作者
        /// </summary>
        private DBHelper m_DB;
        /// <summary>
        /// 数据库操作者
        /// </summary>
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 获取局部变量词典表
        /// </summary>
        /// <returns></returns>
        public DataTable GetLocalVarDictList()
        {
            // Returns every column of every row, and this is also the result that UpdateCache
            // keeps as the cache.
            return DBHelper.DataTable("select * from localvardict");
        }

        /// <summary>
        /// 根据变量名获取局部变量
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public LocalVarDictInfo GetLocalVarDictInfoByVar(string var)
        {
            // Both the column and the input are uppercased, so "Width" finds a row stored as
            // "WIDTH". When several rows match, only the first row returned by the query is
            // parsed.
            string sql = "select * from localvardict where upper(var)='" + Parser.PrepareParamater(var).ToUpper() + "'";
            DataTable dt = DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<LocalVarDictInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 插入局部变量
        /// </summary>
        /// <param name="name"></param>
        /// <param name="var"></param>
        /// <param name="value"></param>
        public void InsertLocalVarDictData(string name, string var, string value)
        {
            string sql = "insert into localvardict(name,var,thevalue) values('{0}','{1}','{2}')";
            // Each of the three values passes through Parser.PrepareParamater and is then placed
            // inside single quotes. No id is given, so the row's id is whatever the table assigns.
            sql = string.Format(sql, Parser.PrepareParamater(name), Parser.PrepareParamater(var), Parser.PrepareParamater(value));
            DBHelper.ExecuteSql(sql);
        }
     

        /// <summary>
        /// 更新局部变量值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public void UpdateProjectOptions(int id, string value)
        {
            string sql = null;
            // Only thevalue changes, and name and var stay as they are. The id is an int written
            // straight into the statement.
            sql = "update localvardict set thevalue='{0}' where id={1}";

            sql = string.Format(sql,Parser.PrepareParamater(value), id);
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// Stays null until the first UpdateCache call or cached lookup, and is replaced as a whole
        /// on every UpdateCache.
        /// </summary>
        private global::System.Data.DataTable dtLocalVarDictCache ;

        /// <summary>
        /// 更新缓存
        /// </summary>
        public void UpdateCache()
        {
            dtLocalVarDictCache =  GetLocalVarDictList();
        }

        /// <summary>
        /// 根据变量名从缓存获取局部变量
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public LocalVarDictInfo GetLocalVarDictInfoByVarCache(string var)
        {
            // Loads the table lazily on the first cached lookup, so the first call costs one
            // full-table query.
            if (dtLocalVarDictCache == null)
            {
                UpdateCache();
            }
            if (dtLocalVarDictCache != null)
            {
                // The quotes in the name are doubled before it goes into the DataTable.Select
                // filter, so a name such as O'Neil stays one string literal.
                global::System.Data.DataRow[] rows = dtLocalVarDictCache.Select("var='" + EscapeFilterValue(var) + "'");
                // Needs exactly one match: no rows, or two rows with the same var, both give null,
                // whereas the direct query above returns the first of several.
                if (rows.Length == 1)
                {
                    return Parser.ParseFromDataRow<LocalVarDictInfo>(rows[0]);
                }
            }
            return null;
        }

        private static string EscapeFilterValue(string value)
        {
            // Turns each single quote into two, e.g. a'b becomes a''b. Null stays null, and
            // concatenated into the filter it gives var='', which matches rows whose var is empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
