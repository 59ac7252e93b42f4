/*
 * Inserts one projectinfodict row by formatting an INSERT statement as text and running it through
 * DBHelper.ExecuteSql. Name, token and value first pass through Parser.PrepareParamater, which
 * doubles each single quote, so it's becomes it''s inside the quoted literal.
 */
using System;
using CNBUILDER.DA;
using System.Data;

namespace Informant.DataProvider.Project.Dict
{
    /// <summary>
    /// 工程信息字典数据提供类。
    /// </summary>
    public partial class ProjectInfoDictProvider
    {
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
            // When isuser is false the column is left out of the statement, so the row takes the
            // table's default for isuser.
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
    }
}
