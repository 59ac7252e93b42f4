using System;
using CNBUILDER.DA;
using System.Data;

namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 局部变量字典数据提供类。
    /// </summary>
    public class LocalVarDictProvider
    {

        // 数据处理对象。
        private DBHelper m_DB;
        // DataBase属性值（内部使用）。
        internal DBHelper DBHelper
        {
            get
            {
                return m_DB;
            }
            set
            {
                m_DB = value;
            }
        }

        /// <summary>
        /// 获取局部变量字典表全部数据列表。
        /// </summary>
        /// <returns>DataTable。</returns>
        public DataTable GetLocalVarDictList()
        {
            return DBHelper.DataTable("select * from localvardict");
        }

        /// <summary>
        /// 按照对象token取数据。
        /// </summary>
        /// <param name="var">对象Var。</param>
        /// <returns>LocalVarDictInfo。</returns>
        public LocalVarDictInfo GetLocalVarDictInfoByVar(string var)
        {
            // Matching is case-insensitive on both sides; only the first matching row is returned,
            // and null when none matches.
            string sql = "select * from localvardict where upper(var)='" + Parser.PrepareParamater(var.ToUpper()) + "'";
            DataTable dt = DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<LocalVarDictInfo>(dt.Rows[0]);
            }
            return null; 
        }

        /// <summary>
        /// 插入局部变量字典表记录。
        /// </summary>
        /// <param name="name">名称。</param>
        /// <param name="var">变量。</param>
        /// <param name="value">值。</param>
        public void InsertLocalVarDictData(string name, string var,string value)
        {
            string sql = null;
            // Values are quote-escaped only; a null name, var or value becomes an empty literal.
            sql = string.Format("insert into localvardict(name,var,thevalue) values('{0}','{1}','{2}')", Parser.PrepareParamater(name), Parser.PrepareParamater(var),Parser.PrepareParamater(value));
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 修改局部变量字典表的记录数据。
        /// </summary>
        /// <param name="id">工程字段编号。</param>
        /// <param name="value">值。</param>
        public void UpdateProjectOptions(int id, string value)
        {
            // Updates only the value; the id is formatted as an integer, so it needs no quoting.
            string sql = string.Format("update localvardict set thevalue='{0}' where id={1}", Parser.PrepareParamater(value), id);
            DBHelper.ExecuteSql(sql);
        }

        ///缓存数据表。
        DataTable dtLocalVarDictCache=null;
        /// <summary>
        /// 缓存数据表。
        /// </summary>
        public void UpdateCache()
        {
            // Replaces the snapshot; rows written after this call are not seen by the cached
            // lookup until it is called again.
            dtLocalVarDictCache = GetLocalVarDictList();
        }

        /// <summary>
        /// 按照对象token取数据。
        /// </summary>
        /// <param name="var">对象Var。</param>
        /// <returns>LocalVarDictInfo。</returns>
        public LocalVarDictInfo GetLocalVarDictInfoByVarCache(string var)
        {
            // The cache is filled lazily on first lookup and not refreshed by inserts or updates
            // in this class.
            if (dtLocalVarDictCache == null)
            {
                UpdateCache();
            }
            if (dtLocalVarDictCache != null)
            {
                // Unlike the uncached lookup, this match follows the DataTable's CaseSensitive
                // setting rather than upper-casing, and returns null when there are zero or
                // several matches.
                DataRow[] drs=dtLocalVarDictCache.Select("var='" + Parser.PrepareParamater(var) + "'");
                if (drs.Length == 1)
                {
                    return Parser.ParseFromDataRow<LocalVarDictInfo>(drs[0]);
                }
            }
            return null;
        }
    }
}
