/*
 * Provides the process-wide entry point to the system database. The first read of Instance finds
 * System.mys in the Template folder next to the executable's folder, builds a static DBHelper on
 * it, and runs a one-time schema upgrade of categorydict. Every dictionary provider and
 * DBInfoProvider reads through that static DBHelper, so it must be set before any of them is used.
 * The providers are created lazily, once per instance, on first property access. NewProject copies
 * the cached blank project template bytes into a new file and opens that file as a project
 * database.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Informant.DataProvider.System.Dict;

namespace Informant.DataProvider.System
{
    /// <summary>
    /// 数据库工厂
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Private, so the only instance is the one CreateInstance builds when Instance is first
        /// read.
        /// </summary>
        private DataBase()
        { }

        /// <summary>
        /// Set on the first successful read of Instance; if CreateInstance throws, it stays null
        /// and the next read tries again.
        /// </summary>
        private static DataBase m_Instance;

        /// <summary>
        /// 数据库单例
        /// </summary>
        public static DataBase Instance
        {
            get
            {
                // Building the instance opens the system database and may rewrite categorydict, so
                // the first access carries that cost and any failure surfaces here.
                if (m_Instance == null)
                {
                    m_Instance = DataBase.CreateInstance();
                }
                return m_Instance;
            }
        }
        #region properties
        /// <summary>
        /// Each provider below is created on first access and then reused for the life of this
        /// instance; none holds a connection of its own, and all of them query through the static
        /// DBHelper.
        /// </summary>
        private TreeNodeImageDictProvider m_TreeNodeImageDictProvider;

        /// <summary>
        /// 文件树的图标Provider
        /// </summary>
        public TreeNodeImageDictProvider TreeNodeImageDictProvider
        {
            get {
                if (m_TreeNodeImageDictProvider == null)
                {
                    m_TreeNodeImageDictProvider = new TreeNodeImageDictProvider();
                }
                return m_TreeNodeImageDictProvider; 
            }
        }
        private DBInfoProvider m_DBInfoProvider;
        /// <summary>
        /// 数据库基本信息的提供类
        /// </summary>
        public DBInfoProvider DBInfoProvider
        {
            get {
                if (m_DBInfoProvider == null)
                {
                    m_DBInfoProvider = new DBInfoProvider();
                }
                return m_DBInfoProvider; 
            }
        }
        private TemplateDictProvider m_TemplateDictProvider;
        /// <summary>
        /// 模板库列表的提供类
        /// </summary>
        public TemplateDictProvider TemplateDictProvider
        {
            get {
                if (m_TemplateDictProvider == null)
                {
                    m_TemplateDictProvider = new TemplateDictProvider();
                }
                return m_TemplateDictProvider; 
            }
        }
        private ProjectInfoTypeDictProvider m_ProjectInfoTypeDictProvider;
        /// <summary>
        /// 项目文件属性Provider
        /// </summary>
        public ProjectInfoTypeDictProvider ProjectInfoTypeDictProvider
        {
            get {
                if (m_ProjectInfoTypeDictProvider == null)
                {
                    m_ProjectInfoTypeDictProvider = new ProjectInfoTypeDictProvider();
                }
                return m_ProjectInfoTypeDictProvider; 
            }
        }
        private FileTypeDictProvider m_FileTypeDictProvider;

        /// <summary>
        /// 文件类型Provider
        /// </summary>
        public FileTypeDictProvider FileTypeDictProvider
        {
            get {
                if (m_FileTypeDictProvider == null)
                {
                    m_FileTypeDictProvider = new FileTypeDictProvider();
                }
                return m_FileTypeDictProvider; 
            }
        }
        private TreeNodeTypeDictProvider m_TreeNodeTypeDictProvider;
        /// <summary>
        /// 文件树节点类型Provider
        /// </summary>
        public TreeNodeTypeDictProvider TreeNodeTypeDictProvider
        {
            get {
                if (m_TreeNodeTypeDictProvider == null)
                {
                    m_TreeNodeTypeDictProvider = new TreeNodeTypeDictProvider();
                }
                return m_TreeNodeTypeDictProvider; 
            }
        }
        private OptionTextDictProvider m_OptionTextDictProvider;
        /// <summary>
        /// 选项数据提供类
        /// </summary>
        public OptionTextDictProvider OptionTextDictProvider
        {
            get {
                if (m_OptionTextDictProvider == null)
                {
                    m_OptionTextDictProvider = new OptionTextDictProvider();
                }
                return m_OptionTextDictProvider; 
            }
        }

        /// <summary>
        /// The field names here differ from the property names, m_Cat1Dict for Cat1DictProvider and
        /// so on, but the same create-once pattern applies.
        /// </summary>
        private Cat1DictProvider m_Cat1Dict;
        /// <summary>
        /// 目标类型的Provider
        /// </summary>
        public Cat1DictProvider Cat1DictProvider
        {
            get {
                if (m_Cat1Dict == null)
                {
                    m_Cat1Dict = new Cat1DictProvider();
                }
                return m_Cat1Dict; 
            }
        }
        private Cat2DictProvider m_Cat2Dict;
        /// <summary>
        /// 具体对象的Provider
        /// </summary>
        public Cat2DictProvider Cat2DictProvider
        {
            get {
                if (m_Cat2Dict == null)
                {
                    m_Cat2Dict = new Cat2DictProvider();
                }
                return m_Cat2Dict;
            }
        }
        private Cat3DictProvider m_Cat3Dict;
        /// <summary>
        /// 对象属性类型的Provider
        /// </summary>
        public Cat3DictProvider Cat3DictProvider
        {
            get
            {
                if (m_Cat3Dict == null)
                {
                    m_Cat3Dict = new Cat3DictProvider();
                }
                return m_Cat3Dict;
            }
        }

        private Cat4DictProvider m_Cat4Dict;
        /// <summary>
        /// 目标状态的Provider
        /// </summary>
        public Cat4DictProvider Cat4DictProvider
        {
            get
            {
                if (m_Cat4Dict == null)
                {
                    m_Cat4Dict = new Cat4DictProvider();
                }
                return m_Cat4Dict;
            }
        }
        private CategoryDictProvider m_CategoryDictProvider;
        /// <summary>
        /// 模板类别的Provider
        /// </summary>
        public CategoryDictProvider CategoryDictProvider
        {
            get
            {
                if (m_CategoryDictProvider == null)
                {
                    m_CategoryDictProvider = new CategoryDictProvider();
                }
                return m_CategoryDictProvider;
            }
        }

        private RefStandardDictProvider m_RefStandardDictProvider;
        /// <summary>
        /// 标准管理类
        /// </summary>
        public RefStandardDictProvider RefStandardDictProvider
        {
            get
            {
                if (m_RefStandardDictProvider == null)
                {
                    m_RefStandardDictProvider = new RefStandardDictProvider();
                }
                return m_RefStandardDictProvider;
            }
        }
        #endregion

        /// <summary>
        ///  创建新的项目
        /// </summary>
        /// <param name="projectName">项目名</param>
        /// <param name="path">存储的路径</param>
        public Project.DataBase NewProject(string projectName, string path)
        {
            // The file is named exactly projectName inside path; no extension is added, so the
            // caller supplies it.
            string fileName =Path.Combine(path, projectName);
            // StreamWriter opens the file for writing and replaces any existing file of that name;
            // the bytes go straight to the underlying stream, so the file is a byte-for-byte copy
            // of DBInfo.ProjectTemplate.
            StreamWriter sw = new StreamWriter(fileName);
            try
            {
                // DBInfo is built once and cached by DBInfoProvider, so every new project gets the
                // template bytes read at first use, even if the template file changes later.
                sw.BaseStream.Write(this.DBInfoProvider.DBInfo.ProjectTemplate, 0, this.DBInfoProvider.DBInfo.ProjectTemplate.Length);
            }
            finally { sw.Close(); }
            // The file is fully written and closed before Project.DataBase.CreateInstance opens
            // it.
            Project.DataBase prjDB = Project.DataBase.CreateInstance(fileName);
            return prjDB;
        }
        /// <summary>
        /// 初始化数据库工厂
        /// </summary>
        private static DataBase CreateInstance()
        {
            // The path is resolved from the entry assembly's location, not the working directory:
            // for an executable in C:\App\bin this gives C:\App\bin\..\Template\System.mys, that
            // is C:\App\Template\System.mys.
            string mysFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "..\\Template\\System.mys");
            CNBUILDER.DA.MYDBConnectionStringBuilder connectionStringBuilder = new CNBUILDER.DA.MYDBConnectionStringBuilder();
            connectionStringBuilder.DataSource = mysFile;
            DataBase db = new DataBase();
            // The static DBHelper must be assigned before UpgradeDataBase, which reads m_DB, and
            // before any provider is used; because it is static, every DataBase access goes
            // through this one helper.
            DBHelper = CNBUILDER.DA.DBHelper.CreateInstance(connectionStringBuilder.ConnectionString);
            // The upgrade's return value is ignored; a failed upgrade is rolled back inside
            // UpgradeDataBase and does not stop startup.
            db.UpgradeDataBase();
            return db;
        }
        /// <summary>
        /// 检查数据结构，升级数据库，但并没有升级模版库
        /// </summary>
        private bool UpgradeDataBase(){
            // The always-false condition returns no rows but still fills the column schema, which
            // is all the check needs.
            DataTable dt = m_DB.DataTable("select * from categorydict where 1=0");
            // A null table means the schema could not be read; the method then changes nothing and
            // returns false.
            if (dt != null)
            {
                // The column is added by rebuilding the table. A new table with ID, Name and
                // IsSummary is created, the old ID and Name values are copied and matching names
                // are flagged. The old table is then dropped and the new one renamed to
                // CategoryDict. Any other columns of the old table are not carried over. Unflagged
                // rows keep IsSummary null, which the issummary=1 filter in GetSummaryCategorys
                // excludes.
                if (!dt.Columns.Contains("IsSummary"))
                {
                    //需要增加issummary列
                    m_DB.Connection.Open();
                    // All five statements share one transaction on the explicitly opened
                    // connection, so either the rebuilt table replaces categorydict completely or,
                    // after a rollback, the original stays as it was.
                    CNBUILDER.DA.MYDBTransaction trans=m_DB.Connection.BeginTransaction();
                    try
                    {
                        m_DB.ExecuteSqlWithTransaction("create table temp_201003 (ID integer primary key asc autoincrement unique,Name varchar(64),IsSummary bit)", trans);
                        m_DB.ExecuteSqlWithTransaction("Insert Into temp_201003 (id,name)  Select id,name From categorydict", trans);
                        // Only rows whose name contains the literal in the LIKE pattern get
                        // IsSummary=1.
                        m_DB.ExecuteSqlWithTransaction("update temp_201003 set issummary=1 where name like '%汇总表%'",trans);
                        m_DB.ExecuteSqlWithTransaction("drop table categorydict", trans);
                        m_DB.ExecuteSqlWithTransaction("alter table temp_201003 rename to CategoryDict;", trans);
                        trans.Commit();
                    }
                    catch
                    {
                        // The exception is swallowed after the rollback, so the caller cannot tell
                        // a failed rebuild from a successful one.
                        trans.Rollback();
                    }
                    finally
                    {
                        m_DB.Connection.Close();
                    }
                    // True means a rebuild was attempted, whether it committed or rolled back;
                    // false means the column already existed or the schema read returned null.
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Internal so the Dict providers and DBInfoProvider can reach the shared helper; the
        /// setter lets code in this assembly replace the helper all of them use.
        /// </summary>
        internal static CNBUILDER.DA.DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
        
        /// <summary>
        /// 数据库操作类型
        /// </summary>
        private static CNBUILDER.DA.DBHelper m_DB;
    }
}
