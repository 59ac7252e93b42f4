/*
 * Keeps the system database's templatedict table, the record of installed template libraries keyed
 * by a unique ID string, and reads it back as TemplateDictInfo objects. Every query goes through
 * DataBase.DBHelper, so DataBase.Instance must have been created first. InstallTemplate behaves as
 * an upsert: Exists decides between update and insert, and the stored row is read again so the
 * caller gets what the database holds. String values are embedded in SQL literals after Quote
 * doubles their apostrophes.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 模板库字典的提供类
    /// </summary>
    public class TemplateDictProvider
    {
        internal TemplateDictProvider()
        {
        }
        /// <summary>
        /// 获取已安装的模板库列表
        /// </summary>
        /// <returns></returns>
        public List<TemplateDictInfo> GetTemplateList()
        {
            // An empty table gives an empty list, never null.
            List<TemplateDictInfo> list = new List<TemplateDictInfo>();
            string strSql = "select * from templatedict";
            DataTable dt = DataBase.DBHelper.DataTable(strSql);
            foreach (DataRow row in dt.Rows)
            {
                list.Add(Parser.ParseFromDataRow<TemplateDictInfo>(row));
            }
            return list;
        }
        /// <summary>
        /// 取得指定模板库的信息
        /// </summary>
        /// <param name="templateUniqueID">库唯一标识码</param>
        /// <returns></returns>
        public TemplateDictInfo GetTemplateDictInfo(string templateUniqueID)
        {
            string strSql = string.Format("select * from templatedict where templateuniqueid='{0}'", Quote(templateUniqueID));
            DataTable dt = DataBase.DBHelper.DataTable(strSql);
            // Only the first matching row is used; no match returns null.
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDictInfo>(dt.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// 安装模板库
        /// </summary>
        /// <param name="uniqueID">库唯一标识码</param>
        /// <param name="name">库显示名</param>
        /// <param name="releaseDate">发布时间</param>
        /// <param name="templateFile">模板库的完整文件名</param>
        /// <returns></returns>
        public TemplateDictInfo InstallTemplate(string uniqueID, string name,DateTime releaseDate,string templateFile)
        {
            string strSql;
            if (Exists(uniqueID))
            {
                // releaseDate is written in the yyyy-MM-dd HH:mm:ss pattern, whose ':' is the
                // culture's time separator, so it reads back as a datetime where that is ':'.
                strSql = string.Format("update templatedict set name='{0}',releasedate='{1}',templatefile='{2}' where templateuniqueid='{3}'", Quote(name), Parser.FormatDateTimeString(releaseDate), Quote(templateFile), Quote(uniqueID));
            }
            else
            {
                strSql = string.Format("insert into templatedict(templateuniqueid,name,releasedate,templatefile) values('{0}','{1}','{2}','{3}')", Quote(uniqueID), Quote(name), Parser.FormatDateTimeString(releaseDate), Quote(templateFile));
            }
            DataBase.DBHelper.ExecuteSql(strSql);
            // Reading the row back returns it as stored rather than echoing the arguments.
            return GetTemplateDictInfo(uniqueID);
        }
        private bool Exists(string uniqueid)
        {
            string strSql = string.Format("select count(*) from templatedict where templateuniqueid='{0}'", Quote(uniqueid));
            int i = Convert.ToInt32(DataBase.DBHelper.ExecuteScalar(strSql));
            return i > 0;
        }
        /// <summary>
        /// 移除指定id的模板库
        /// </summary>
        /// <param name="uniqueid"></param>
        /// <returns></returns>
        public bool RemoveTemplate(string uniqueid)
        {
            // Returns true even when no row matches the ID; false only when ExecuteSql throws.
            string strSql = "delete from templatedict where templateuniqueid='" + Quote(uniqueid) + "'";
            try
            {
                DataBase.DBHelper.ExecuteSql(strSql);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Null becomes an empty string and each apostrophe is doubled, for example a'b becomes
        /// a''b, so the value stays inside its single-quoted literal.
        /// </summary>
        private static string Quote(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
