/*
 * Looks up category-one dictionary entries by token and by id. GetNameByToken and
 * GetCat1ItemsByToken query the database on every call. The other lookups share a copy of the
 * whole cat1dict table that is loaded on first use and never refreshed, so rows added later stay
 * invisible to them for the life of this provider.
 */
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class Cat1DictProvider
    {
        internal Cat1DictProvider()
        {
        }
        /// <summary>
        /// Doubles single quotes so a token can sit inside a quoted DataTable.Select filter;
        /// O'Neil, for example, becomes O''Neil.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Shared by GetIDByToken, GetNameByID, GetTokenByID and GetNOByID, and null until one of
        /// them first runs.
        /// </summary>
        DataTable dtCat1 = null;
        public DataTable GetAllCat1()
        {
            return DataBase.DBHelper.DataTable("select * from cat1dict");
        }
        public string GetNameByToken(string strToken)
        {
            // Compares the passed token against the upper-cased column and returns null when no
            // row matches.
            string sql = string.Format("select Name from cat1dict where upper(token)='{0}'",Parser.PrepareParamater(strToken));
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
            if (dtCat1 == null)
            {
                dtCat1 = DataBase.DBHelper.DataTable("select * from cat1dict");
            }
            // Returns the first match. An unknown token, or an ID that does not parse, leaves ret
            // at 0, so 0 doubles as not found.
            DataRow[] drs = dtCat1.Select("token='" + EscapeFilterValue(strToken) + "'");
            if (drs != null && drs.Length > 0)
            {
                int.TryParse(drs[0]["ID"].ToString(), out ret);
            }
            return ret;
        }
        public string GetNameByID(int id)
        {
            if (dtCat1 == null)
            {
                dtCat1 = DataBase.DBHelper.DataTable("select * from cat1dict");
            }
            DataRow[] drs = dtCat1.Select("id=" + id.ToString());
            if (drs != null && drs.Length > 0)
            {
                return drs[0]["Name"].ToString();
            }
            else
            {
                return null;
            }
        }
        public string GetTokenByID(int iCat1ID)
        {
            if (dtCat1 == null)
            {
                dtCat1 = DataBase.DBHelper.DataTable("select * from cat1dict");
            }
            DataRow[] drs = dtCat1.Select("id=" + iCat1ID.ToString());
            if (drs != null && drs.Length > 0)
            {
                return drs[0]["Token"].ToString();
            }
            else
            {
                // An unknown id returns an empty string here, whereas GetNameByID returns null for
                // the same case.
                return "";
            }
        }

        public DataTable GetCat1ItemsByToken(string token)
        {
            // The token is used as the LIKE pattern as it stands, without added wildcards, so any
            // % or _ it contains still acts as a wildcard.
            return DataBase.DBHelper.DataTable(string.Format("select * from cat1dict where token like '{0}'", Parser.PrepareParamater(token)));
        }
        public string GetNOByID(int id)
        {
            if (dtCat1 == null)
            {
                dtCat1 = DataBase.DBHelper.DataTable("select * from cat1dict");
            }
            DataRow[] drs = dtCat1.Select("id=" + id.ToString());
            if (drs != null && drs.Length > 0)
            {
                // A found row whose NO is null and an id with no row both return null.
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
