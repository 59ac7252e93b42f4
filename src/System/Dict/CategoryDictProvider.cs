/*
 * Reads template categories from categorydict: summary categories by a fresh query on each call,
 * and IDs by name from a table cached on first use.
 */
using System;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 模板分类的提供类
    /// </summary>
    public class CategoryDictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal CategoryDictProvider()
        {
        }

        /// <summary>
        /// Loaded once by GetCategoryIDByName and never refreshed, so categories added afterwards
        /// are not found by this instance.
        /// </summary>
        private DataTable dtCatetorys;
        /// <summary>
        /// 取得可以用于汇总的模板分类列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetSummaryCategorys()
        {
            return DataBase.DBHelper.DataTable("select * from categorydict where issummary=1");
        }

        /// <summary>
        /// 根据名称返回ID
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetCategoryIDByName(string name) {
            int id = 0;
            if (dtCatetorys == null) {
                dtCatetorys = DataBase.DBHelper.DataTable("select * from categorydict");
            }
            // This is a DataTable.Select filter, and apostrophes are doubled as the filter syntax
            // expects. No match, or an ID that does not parse as an integer, leaves 0.
            DataRow[] rows = dtCatetorys.Select("name='" + (name ?? string.Empty).Replace("'", "''") + "'");
            if (rows != null && rows.Length > 0) {
                int.TryParse(rows[0]["ID"].ToString(), out id);
            }
            return id;
        }
    }
}
