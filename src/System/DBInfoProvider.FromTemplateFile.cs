/*
 * Builds and caches a DBInfo record describing the system database. It holds the SQLite engine
 * version, the blank project template bytes, the system database file path and the highest version
 * in systemversion. The DBInfo property builds the record on first read and returns the same
 * object afterwards, so DataBase.NewProject writes the template bytes read at that moment.
 */
using System;
using System.IO;

namespace Informant.DataProvider.System
{
    /// <summary>
    /// 数据库基本信息的提供类
    /// </summary>
    public class DBInfoProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal DBInfoProvider()
        {
           
        }
        /// <summary>
        /// Built once by GetDBInfo and kept for the provider's lifetime.
        /// </summary>
        private DBInfo m_DBInfo;

        /// <summary>
        /// 取得数据库基本信息
        /// </summary>
        public DBInfo DBInfo
        {
            get {
                return GetDBInfo();
            }
        }
        /// <summary>
        /// 取得DBInfo对象
        /// </summary>
        /// <returns></returns>
        private DBInfo GetDBInfo()
        {
            if (m_DBInfo == null)
            {
                m_DBInfo = new DBInfo();
                m_DBInfo.Version = DataBase.DBHelper.ExecuteScalar("select sqlite_version() AS sqlite_version").ToString();
                // The whole template file is loaded into memory here and reused for every new
                // project.
                m_DBInfo.ProjectTemplate = File.ReadAllBytes(Template.Templatedata.ProjectTpl);
                m_DBInfo.SystemDBFile = DataBase.DBHelper.ConnectionStringBuilder.DataSource;
                m_DBInfo.InformantVersion = DataBase.DBHelper.ExecuteScalar("select max(version) from systemversion").ToString();
            }
            return m_DBInfo;
        }
    }

    /// <summary>
    /// 数据库基本信息类
    /// </summary>
    public class DBInfo
    {
        /// <summary>
        /// 系统数据文件
        /// </summary>
        public string SystemDBFile { get; set; }
        /// <summary>
        /// 系统版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 新建项目的模板，一个空数据库文件内容
        /// </summary>
        public Byte[] ProjectTemplate { get; set; }
        /// <summary>
        /// 项目管理系统的版本
        /// </summary>
        public string InformantVersion { get; set; }
    }
}
