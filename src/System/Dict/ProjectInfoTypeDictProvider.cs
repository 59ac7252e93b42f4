/*
 * Returns every row of projectinfotypedict through the global DataBase.DBHelper, querying afresh
 * on each call with no caching or filtering.
 */
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    public class ProjectInfoTypeDictProvider
    {
        internal ProjectInfoTypeDictProvider()
        {
        }

        public DataTable GetProjectInfoTypeDictList()
        {
            return DataBase.DBHelper.DataTable("select * from projectinfotypedict");
        }

    }
}
