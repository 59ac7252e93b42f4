using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Same lookups as Cat1DictProvider, run against cat2dict. The token argument is not
    /// upper-cased, so a lower-case token never matches upper(token).
    /// </summary>
    public class Cat2DictProvider
    {
        internal Cat2DictProvider()
        {
        }

        /// <summary>
        /// Returns null when no row matches the token.
        /// </summary>
        public string GetNameByToken(string strToken)
        {
            string strSql = string.Format("select * from cat2dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return dtRows.Rows[0]["Name"].ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns 0 both when no row matches and when the ID column does not parse.
        /// </summary>
        public int GetIDByToken(string strToken)
        {
            int id = 0;

            string strSql = string.Format("select * from cat2dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                int.TryParse(dtRows.Rows[0]["ID"].ToString(), out id);
            }
            return id;
        }

        public string GetNameByID(int id)
        {
            string strSql = string.Format("select * from cat2dict where id={0}", id);
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return dtRows.Rows[0]["Name"].ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns "00" rather than null when no row matches.
        /// </summary>
        public string GetTokenByID(int iCat2ID)
        {
            string strSql = string.Format("select * from cat2dict where id={0}", iCat2ID);
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return dtRows.Rows[0]["Token"].ToString();
            }

            return "00";
        }
    }
}
