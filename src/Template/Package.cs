/*
 * Opens a template upgrade package, a separate database file with its own DBHelper, and exposes
 * its header and content tables. CreateInstance checks that the file exists, connects, and copies
 * the first utemplateinfo row into read-only fields. After that, the Get methods query the
 * package's utree, utreenode, utemplate, usummarysettings and uscript tables. The package
 * connection is independent of the system database's static helper.
 */
using System;
using System.Data;
using System.IO;

namespace Informant.DataProvider.Template
{
    /// <summary>
    /// 模板库升级包
    /// </summary>
    public class Package
    {
        //UniqueID,Name,TemplateDate,ReleaseDate,Comment
        /// <summary>
        /// 包唯一id
        /// </summary>
        private string m_UniqueID;
        /// <summary>
        /// 包名
        /// </summary>
        private string m_Name;
        /// <summary>
        /// 模板库生成时间
        /// </summary>
        private DateTime m_TemplateDate;
        /// <summary>
        /// 模板库发布/更新时间
        /// </summary>
        private DateTime m_ReleaseDate;
        /// <summary>
        /// 模板库说明
        /// </summary>
        private string m_comment;
        /// <summary>
        /// 模板包文件名
        /// </summary>
        private string m_PackageFileName;
        /// <summary>
        /// Set only by CreateInstance; every Get method reads through it.
        /// </summary>
        private CNBUILDER.DA.DBHelper m_DB;

        /// <summary>
        /// Private, so a Package always comes from CreateInstance with m_DB set.
        /// </summary>
        private Package()
        { 
        
        }

        /// <summary>
        /// 读取模板库包
        /// </summary>
        /// <param name="dbFile"></param>
        /// <returns></returns>
        public static Package CreateInstance(string dbFile) {
            if (!File.Exists(dbFile))
            {
                // A missing file is rejected before any connection is built.
                throw new ArgumentException("模板库升级文件" + dbFile + "不存在！");
            }
            CNBUILDER.DA.MYDBConnectionStringBuilder connectionStringBuilder = new CNBUILDER.DA.MYDBConnectionStringBuilder();
            connectionStringBuilder.DataSource = dbFile;
            
            Package pkg = new Package();
            pkg.m_DB = CNBUILDER.DA.DBHelper.CreateInstance(connectionStringBuilder.ConnectionString);
            pkg.m_PackageFileName = dbFile;
            DataTable dt=pkg.m_DB.DataTable("select * from utemplateinfo");
            // With no header row, the identity fields keep their defaults: null strings and
            // DateTime.MinValue dates. When there are several rows, only the first is read.
            if (dt != null && dt.Rows.Count > 0) {
                DataRow row=dt.Rows[0];
                //UniqueID,Name,TemplateDate,ReleaseDate,Comment
                pkg.m_UniqueID = Convert.ToString(row["TemplateUniqueID"]);
                pkg.m_Name = Convert.ToString(row["Name"]);
                pkg.m_TemplateDate = Convert.ToDateTime(row["TemplateDate"]);
                pkg.m_ReleaseDate = Convert.ToDateTime(row["ReleaseDate"]);
                pkg.m_comment = Convert.ToString(row["Comment"]);
            }
            return pkg;
        }

        /// <summary>
        /// 唯一id
        /// </summary>
        public string UniqueID
        {
            get { return m_UniqueID; }
        }
        /// <summary>
        /// 模板库名称
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }
        /// <summary>
        /// 模板生成时间
        /// </summary>
        public DateTime TemplateDate
        {
            get { return m_TemplateDate; }
        }
        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime ReleaseDate
        {
            get { return m_ReleaseDate; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment
        {
            get { return m_comment; }
        }

        /// <summary>
        /// 包文件名
        /// </summary>
        public string PackageFileName
        {
            get { return m_PackageFileName; }
            // Changing this only changes the reported name; m_DB stays connected to the file
            // passed to CreateInstance.
            set { m_PackageFileName = value; }
        }
        /// <summary>
        /// 取得模板树类信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeList() {
            // GetTreeList, GetTreeNodeList and GetTemplateList let query errors propagate, unlike
            // the two methods below.
            return m_DB.DataTable("select * from utree");
        }
        /// <summary>
        /// 取得模板树节点信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeNodeList() {
            return m_DB.DataTable("select * from utreenode");
        }
        /// <summary>
        /// 取得模板信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetTemplateList() {
            return m_DB.DataTable("select * from utemplate");
        }
        /// <summary>
        /// 取得汇总设置列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetSummarySettingsList()
        {
            // Any failure of this query, such as the table being absent from the package, returns
            // null instead of throwing, so callers must test for null.
            try
            {
                return m_DB.DataTable("select * from usummarysettings");
            }
            catch {
                return null;     
            }
        }
        /// <summary>
        /// 取得脚本列表
        /// </summary>
        /// <param name="execType"></param>
        /// <returns></returns>
        public DataTable GetScripts(int execType) {
            // execType is written as a quoted text literal, so 2 becomes exectype='2'; a failed
            // query returns null, as in GetSummarySettingsList.
            string sql=string.Format("select * from uscript where exectype='{0}'",execType);
            try
            {
                return m_DB.DataTable(sql);
            }
            catch {
                return null;
            }
        }
    }
}
