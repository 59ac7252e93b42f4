using System.Collections.Generic;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Reads the templatedict table in the system database.
    /// </summary>
    public class TemplateDictProvider
    {
        internal TemplateDictProvider()
        {

        }

        /// <summary>
        /// Returns an empty list, never null, when the table has no rows.
        /// </summary>
        public List<TemplateDictInfo> GetTemplateList()
        {
            List<TemplateDictInfo> lstTemplateDict = new List<TemplateDictInfo>();

            string strSql = "select * from templatedict";
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            foreach (DataRow row in dtRows.Rows)
            {
                lstTemplateDict.Add(Parser.ParseFromDataRow<TemplateDictInfo>(row));
            }
            return lstTemplateDict;
        }

        /// <summary>
        /// Matching is exact, with no upper-casing. Returns null when no row matches.
        /// </summary>
        public TemplateDictInfo GetTemplateDictInfo(string templateUniqueID)
        {
            string strSql = string.Format("select * from templatedict where templateuniqueid='{0}'", Parser.PrepareParamater(templateUniqueID));
            DataTable dtRows = DataBase.DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDictInfo>(dtRows.Rows[0]);
            }
            return null;
        }
    }
}
