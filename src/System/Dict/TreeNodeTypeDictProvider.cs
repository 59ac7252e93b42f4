/*
 * Looks up the ID of a tree-node type by its name in treenodetypedict, through the shared system
 * DBHelper.
 */
using System;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 文件树节点类型定义
    /// </summary>
    public class TreeNodeTypeDictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal TreeNodeTypeDictProvider()
        {
        }
        /// <summary>
        /// 根据类型名称，取得类型ID
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public int GetTreeNodeTypeIDByName(string typeName)
        {
            // Convert.ToInt32 gives 0 for a null scalar, so a name with no row then yields 0.
            string sql = string.Format("select id from treenodetypedict where name='{0}'", (typeName ?? string.Empty).Replace("'", "''"));
            return Convert.ToInt32(DataBase.DBHelper.ExecuteScalar(sql));
        }
    }
}
