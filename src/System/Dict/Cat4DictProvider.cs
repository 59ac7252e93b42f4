/*
 * Resolves entries of cat4dict between ID, token, name and NO. GetNameByID, GetIDByToken and
 * GetNOByID share one table loaded on first use and filtered in memory. The token-to-name,
 * ID-to-token and pattern lookups query DataBase.DBHelper on every call. Missing entries give null
 * for strings and 0 for IDs.
 */
using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 目标状态的Provider
    /// </summary>
    public class Cat4DictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal Cat4DictProvider()
        {
        }
        /// <summary>
        /// Filled by whichever cached lookup runs first and never reloaded by this instance.
        /// </summary>
        private DataTable dtCat4;

        /// <summary>
        /// 根据id取得对应的名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetNameByID(int id) {
            if(dtCat4==null)
            {
                dtCat4 = DataBase.DBHelper.DataTable("select * from cat4dict");
            }
            // The integer id is formatted straight into the filter; an id with no row returns
            // null.
            DataRow[] rows = dtCat4.Select("id=" + id.ToString());
            if (rows != null && rows.Length > 0)
            {
                return rows[0]["Name"].ToString();
            }
            return null;
        }
        /// <summary>
        /// 根据前缀索引字符串，取得名称
        /// </summary>
        /// <param name="strToken"></param>
        /// <returns></returns>
        public string GetNameByToken(string strToken) {
            string sql = string.Format("select Name from cat4dict where upper(token)='{0}'",Quote(strToken));
            // No matching row gives null rather than an empty string.
            object o= DataBase.DBHelper.ExecuteScalar(sql);
            if (o != null)
            {
                return o.ToString();
            }
            return null;
        }
        /// <summary>
        /// 根据前缀索引字符串，取得ID
        /// </summary>
        /// <param name="strToken"></param>
        /// <returns></returns>
        public int GetIDByToken(string strToken) {
            int id = 0;
            if (dtCat4 == null) {
                dtCat4 = DataBase.DBHelper.DataTable("select * from cat4dict");
            }
            // Unmatched tokens and IDs that do not parse as integers both leave 0.
            DataRow[] rows = dtCat4.Select("token='" + Quote(strToken) + "'");
            if (rows != null && rows.Length > 0) {
                int.TryParse(rows[0]["ID"].ToString(), out id);
            }
            return id;
        }
        /// <summary>
        /// 根据id号，取得token
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetTokenByID(int id) {
            string token = null;
            // Any query failure is swallowed and returns null, the same as a missing row.
            try
            {
                object o = DataBase.DBHelper.ExecuteScalar(string.Format("select token from cat4dict where id={0}", id));
                if (o != null)
                {
                    token = o.ToString();
                }
            }
            catch { 
            
            }
            return token;
        }
        
        /// <summary>
        /// 通过聚合类名称，找到所有的子类
        /// </summary>
        /// <param name="token">聚合类名称</param>
        /// <returns></returns>
        public DataTable GetCat4ItemsByToken(string token) {
            // The token is a LIKE pattern, so % and _ in it act as wildcards: A% returns every row
            // whose token starts with A, while a token without wildcards matches only equal
            // tokens.
            return DataBase.DBHelper.DataTable(string.Format("select * from cat4dict where token like '{0}'", Quote(token)));
        }

        /// <summary>
        /// 取得各类型模板的编号
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetNOByID(int id) {
            if(dtCat4==null)
            {
                dtCat4 = DataBase.DBHelper.DataTable("select * from cat4dict");
            }
            DataRow[] rows = dtCat4.Select("id=" + id.ToString());
            if (rows != null && rows.Length > 0)
            {
                // A row whose NO is database null returns null, the same as a missing row.
                if (!rows[0].IsNull("NO"))
                {
                    return rows[0]["NO"].ToString();
                }
                else {
                    return null;
                }
            }
            return null;
        }

        private static string Quote(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
