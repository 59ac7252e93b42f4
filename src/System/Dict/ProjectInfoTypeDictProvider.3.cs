using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Returns the whole projectinfotypedict table, unfiltered.
    /// </summary>
    public class ProjectInfoTypeDictProvider
    {
        internal ProjectInfoTypeDictProvider()
        {

        }

        public DataTable GetProjectInfoTypeDictList()
        {
            string strSql = "select * from projectinfotypedict";
            return DataBase.DBHelper.DataTable(strSql);
        }
    }
}
