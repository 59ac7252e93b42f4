/*
 * Looks up category-two dictionary entries by token and by id, and lists the entries whose token
 * starts with a given category-one token. GetIDByToken, GetNameByID and GetNOByID share a copy of
 * the whole cat2dict table that is loaded on first use and never refreshed. GetTokenByID and the
 * token queries go to the database on every call.
 */
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class Cat2DictProvider
    {
        internal Cat2DictProvider()
        { }
        /// <summary>
        /// Doubles single quotes so a token can sit inside a quoted DataTable.Select filter.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Null until GetIDByToken, GetNameByID or GetNOByID first runs; after that, rows added to
        /// cat2dict are not seen by those methods.
        /// </summary>
        DataTable dtCat2 = null;
        public DataTable GetCat2ByCat1Token(string strCat1Token)
        {
            // The appended % makes the passed token a prefix match, so a token of 01 returns every
            // entry whose token starts with 01.
            return DataBase.DBHelper.DataTable(string.Format("select * from cat2dict where token like '{0}%'",Parser.PrepareParamater(strCat1Token)));
        }
        public string GetNameByToken(string strToken)
        {
            string sql = string.Format("select Name from cat2dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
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
            if (dtCat2 == null)
            {
                dtCat2 = DataBase.DBHelper.DataTable("select * from cat2dict");
            }
            // Returns the first match; an unknown token, or an ID that does not parse, gives 0.
            DataRow[] drs = dtCat2.Select("token='" + EscapeFilterValue(strToken) + "'");
            if (drs != null && drs.Length > 0)
            {
                int.TryParse(drs[0]["ID"].ToString(), out ret);
            }
            return ret;
        }
        public string GetNameByID(int id)
        {
            if (dtCat2 == null)
            {
                dtCat2 = DataBase.DBHelper.DataTable("select * from cat2dict");
            }
            DataRow[] drs = dtCat2.Select("id=" + id.ToString());
            if (drs != null && drs.Length > 0)
            {
                return drs[0]["Name"].ToString();
            }
            else
            {
                return null;
            }
        }
        public string GetTokenByID(int iCat2ID)
        {
            // Unlike the other id lookups, this one queries the database on every call, so it also
            // sees rows added after the cache was filled. An unknown id returns an empty string.
            string sql = string.Format("select * from cat2dict where id={0}", iCat2ID);
            DataTable dt = DataBase.DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["Token"].ToString();
            }
            else
            {
                return "";
            }
        }
        public DataTable GetCat2ItemsByToken(string token)
        {
            // The token becomes the LIKE pattern without added wildcards, so it matches whole
            // tokens unless it contains % or _ itself.
            return DataBase.DBHelper.DataTable(string.Format("select * from cat2dict where token like '{0}'", Parser.PrepareParamater(token)));
        }
        public string GetNOByID(int id)
        {
            if (dtCat2 == null)
            {
                dtCat2 = DataBase.DBHelper.DataTable("select * from cat2dict");
            }
            DataRow[] drs = dtCat2.Select("id=" + id.ToString());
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
