/*
 * Looks up category-three dictionary entries by token and by id. GetNameByToken and
 * GetCat3ItemsByToken query the database each time. The id, token-to-id and number lookups share a
 * copy of cat3dict that is loaded on first use and never refreshed. Unknown ids give null, and
 * unknown tokens give 0.
 */
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class Cat3DictProvider
    {
        internal Cat3DictProvider()
        { }
        /// <summary>
        /// Doubles single quotes so a token can sit inside a quoted DataTable.Select filter.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Null until one of the cached lookups first runs.
        /// </summary>
        DataTable dtCat3 = null;
        public string GetNameByID(int id)
        {
            if (dtCat3 == null)
            {
                dtCat3 = DataBase.DBHelper.DataTable("select * from cat3dict");
            }
            DataRow[] drs = dtCat3.Select("id=" + id.ToString());
            if (drs != null && drs.Length > 0)
            {
                return drs[0]["Name"].ToString();
            }
            else
            {
                return null;
            }
        }
        public string GetNameByToken(string strToken)
        {
            // Compares against the upper-cased column and returns null when no row matches.
            string sql = string.Format("select Name from cat3dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
            object ret = DataBase.DBHelper.ExecuteScalar(sql);
            if (ret != null)
            {
                return ret.ToString();
            }
            else
            {
                return null;
            }
        }
        public int GetIDByToken(string strToken)
        {
            int ret = 0;
            if (dtCat3 == null)
            {
                dtCat3 = DataBase.DBHelper.DataTable("select * from cat3dict");
            }
            // Returns the first match's ID, or 0 when the token is unknown or the ID does not
            // parse.
            DataRow[] drs = dtCat3.Select("token='" + EscapeFilterValue(strToken) + "'");
            if (drs != null && drs.Length > 0)
            {
                int.TryParse(drs[0]["ID"].ToString(), out ret);
            }
            return ret;
        }
        public string GetTokenByID(int id)
        {
            string ret=null;
            // Any failure while loading or filtering is swallowed and gives null, the same result
            // as an unknown id. The category-one and category-two versions return an empty string
            // instead.
            try
            {
                if (dtCat3 == null)
                {
                    dtCat3 = DataBase.DBHelper.DataTable("select * from cat3dict");
                }
                DataRow[] drs = dtCat3.Select("id=" + id.ToString());
                if (drs != null && drs.Length > 0)
                {
                    ret = drs[0]["Token"].ToString();
                }
            }
            catch { }
            return ret;
        }
        public DataTable GetCat3ItemsByToken(string token)
        {
            // The token is the LIKE pattern as it stands, so only % or _ inside it widen the
            // match.
            return DataBase.DBHelper.DataTable(string.Format("select * from cat3dict where token like '{0}'", Parser.PrepareParamater(token)));
        }
        public string GetNOByID(int id)
        {
            if (dtCat3 == null)
            {
                dtCat3 = DataBase.DBHelper.DataTable("select * from cat3dict");
            }
            DataRow[] drs = dtCat3.Select("id=" + id.ToString());
            if (drs != null && drs.Length > 0)
            {
                // A null NO and a missing row both give null.
                if (!drs[0].IsNull("NO"))
                {
                    return drs[0]["NO"].ToString();
                }
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
