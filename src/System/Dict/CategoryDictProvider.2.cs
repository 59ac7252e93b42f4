using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Lookups against the categorydict table.
    /// </summary>
    public class CategoryDictProvider
    {
        internal CategoryDictProvider()
        {

        }

        /// <summary>
        /// Returns only the categories whose name contains the literal text in the pattern.
        /// </summary>
        public DataTable GetSummaryCategorys()
        {
            string strSql = "select * from categorydict where name like '%汇总表%'";
            return DataBase.DBHelper.DataTable(strSql);
        }

        /// <summary>
        /// The name is not upper-cased, so only upper-case input matches upper(name). Returns 0
        /// when nothing matches.
        /// </summary>
        public int GetCategoryIDByName(string name)
        {
            int iCategoryID = 0;

            string strSql = string.Format("select * from categorydict where upper(name)='{0}'", Parser.PrepareParamater(name));
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                int.TryParse(dtRows.Rows[0]["ID"].ToString(), out iCategoryID);
            }
            return iCategoryID;
        }
    
    }
}
