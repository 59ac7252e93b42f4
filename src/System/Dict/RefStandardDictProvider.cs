/*
 * Returns the whole refstandarddict table from the global DataBase.DBHelper on each call, without
 * caching or filtering.
 */
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class RefStandardDictProvider
    {
        internal RefStandardDictProvider()
        {
        }

        public DataTable GetRefStandardList()
        {
            return DataBase.DBHelper.DataTable("select * from refstandarddict");
        }
    }
}
