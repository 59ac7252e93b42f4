using System;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// Looks up node type ids in treenodetypedict.
    /// </summary>
    public class TreeNodeTypeDictProvider
    {
        internal TreeNodeTypeDictProvider()
        {
        }

        /// <summary>
        /// Convert.ToInt32 turns a null scalar into 0, so an unknown name gives 0. A DBNull value
        /// throws.
        /// </summary>
        public int GetTreeNodeTypeIDByName(string typeName)
        {
            string strSql = string.Format("select id from treenodetypedict where name='{0}'", Parser.PrepareParamater(typeName));
            return Convert.ToInt32(DataBase.DBHelper.ExecuteScalar(strSql));
        }
    }
}
