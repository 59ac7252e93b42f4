using System;
using CNBUILDER.DA;
using System.Data;

namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 工程信息字典数据提供类。
    /// </summary>
    public class ProjectInfoDictProvider
    {

        // 数据处理对象。
        private DBHelper m_DB;
        // DataBase属性值（内部使用）。
        internal DBHelper DBHelper
        {
            get
            {
                return m_DB;
            }
            set
            {
                m_DB = value;
            }
        }

        /// <summary>
        /// 按照对象token取数据。
        /// </summary>
        /// <param name="token">对象token。</param>
        /// <returns>ProjectInfo。</returns>
        public ProjectInfo GetProjectInfoByToken(string token)
        {
            // Escaping happens before ToUpper, so the doubled quotes survive; only the first match
            // is returned, null when none.
            string sql = string.Format("select * from projectinfodict where upper(token)='{0}'", Parser.PrepareParamater(token).ToUpper());
            DataTable dt = DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ProjectInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获取工程信息字典表全部数据列表。
        /// </summary>
        /// <returns>DataTable。</returns>
        public DataTable GetProjectInfoDictList()
        {
            return DBHelper.DataTable("select * from projectinfodict");
        }

        /// <summary>
        /// 插入工程信息字典表记录。
        /// </summary>
        /// <param name="dtProjectInfoDict">工程信息字典表数据。</param>
        public void InsertProjectInfoDictData(DataTable dtProjectInfoDict)
        {
            string sql = "select * from projectinfodict where (1=0)";
            DataTable tmp = DBHelper.DataTable(sql);
            // Merging into an empty table with the real schema lets Update generate inserts for
            // rows that are in Added state in the source table.
            tmp.Merge(dtProjectInfoDict);
            DBHelper.Update(tmp, sql);
        }

        /// <summary>
        /// 插入工程信息字典表记录。
        /// </summary>
        /// <param name="name">名称。</param>
        /// <param name="token">代码。</param>
        /// <param name="value">值。</param>
        /// <param name="isuser">是否用户自定义。</param>
        public void InsertProjectInfoDictData(string name, string token, string value,bool isuser)
        {
            string sql = null;
            name = Parser.PrepareParamater(name);
            token = Parser.PrepareParamater(token);
            value = Parser.PrepareParamater(value);
            // Without isuser the column is omitted and takes the table default.
            if (isuser)
            {
                sql = string.Format("insert into projectinfodict(name,token,thevalue,isuser) values('{0}','{1}','{2}',1)", name, token, value);
            }
            else
            {
                sql = string.Format("insert into projectinfodict(name,token,thevalue) values('{0}','{1}','{2}')", name, token, value);
            }
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 修改工程信息字典表的记录数据。
        /// </summary>
        /// <param name="id">编号。</param>
        /// <param name="name">名称。</param>
        /// <param name="value">值。</param>
        public void UpdateProjectInfo(int id, string name, string value)
        {
            name = Parser.PrepareParamater(name);
            value = Parser.PrepareParamater(value);
            string sql = string.Format("update projectinfodict set name='{0}',thevalue='{1}' where id={2}", name, value,id);
            DBHelper.ExecuteSql(sql);
       }

        /// <summary>
        /// 删除数据。
        /// </summary>
        /// <param name="id">编号。</param>
        public void Delete(int id)
        {
            // Only user-defined rows can be removed; deleting a built-in entry silently affects no
            // rows.
            string sql = string.Format("delete from projectinfodict where id={0} and isuser=1", id);
            DBHelper.ExecuteSql(sql);
        }

        ///缓存数据表。
        DataTable dtProjectInfoDictCache = null;
        /// <summary>
        /// 缓存数据表。
        /// </summary>
        public void UpdateCache()
        {
            dtProjectInfoDictCache = GetProjectInfoDictList();
        }

        /// <summary>
        /// 按照对象token取数据。
        /// </summary>
        /// <param name="token">对象token。</param>
        /// <returns>ProjectInfo。</returns>
        public ProjectInfo GetProjectInfoByTokenCache(string token)
        {
            // Loaded once on first use; later inserts, updates and deletes are not seen until
            // UpdateCache is called.
            if (dtProjectInfoDictCache == null)
            {
                UpdateCache();
            }
            if (dtProjectInfoDictCache != null)
            {
                // Only an exact single match is returned; duplicate tokens yield null.
                DataRow[] drs = dtProjectInfoDictCache.Select("token='" + Parser.PrepareParamater(token) + "'");
                if (drs.Length == 1)
                {
                    return Parser.ParseFromDataRow<ProjectInfo>(drs[0]);
                }
            }
            return null;
        }
    }
}
