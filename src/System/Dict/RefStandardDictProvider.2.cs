using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Returns the whole refstandarddict table, unfiltered.
    /// </summary>
    public class RefStandardDictProvider
    {
        internal RefStandardDictProvider()
        {

        }

        public DataTable GetRefStandardList()
        {
            string strSql = "select * from refstandarddict";
            return DataBase.DBHelper.DataTable(strSql);
        }
    }
}
