using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Lookups against cat3dict. Unlike the other two category providers, it has no lookup from id
    /// to token.
    /// </summary>
    public class Cat3DictProvider
    {
        internal Cat3DictProvider()
        {
        }

        public string GetNameByID(int id)
        {
            string strSql = string.Format("select * from cat3dict where id={0}", id);
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return dtRows.Rows[0]["Name"].ToString();
            }
            return null;
        }

        /// <summary>
        /// The argument is not upper-cased, so only upper-case input can match upper(token).
        /// Returns null when none does.
        /// </summary>
        public string GetNameByToken(string strToken)
        {
            string strSql = string.Format("select * from cat3dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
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

            string strSql = string.Format("select * from cat3dict where upper(token)='{0}'", Parser.PrepareParamater(strToken));
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                int.TryParse(dtRows.Rows[0]["ID"].ToString(), out id);
            }
            return id;
        }
    }
}
