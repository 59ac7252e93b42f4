using System;
using System.IO;
using CNBUILDER.DA;

namespace Informant.DataProvider.Template
{
    /// <summary>
    /// 使用此类来获取数据
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// One connection helper is shared by every provider this instance hands out.
        /// </summary>
        private DBHelper m_DB;

        private Tree.TreeProvider m_TreeProvider;

        private Tree.TreeNodeProvider m_TreeNodeProvider;

        private TemplateDataProvider m_TemplateDataProvider;

        /// <summary>
        /// Private so instances only come from CreateInstance, which guarantees m_DB is set.
        /// </summary>
        private DataBase()
        {

        }

        /// <summary>
        /// 创建此类的新实例
        /// </summary>
        /// <param name="dbFile">目录库的绝对文件名</param>
        public static DataBase CreateInstance(string dbFile)
        {
            // Fails early on a missing file rather than letting the connection create or reject it
            // later.
            if (!File.Exists(dbFile))
            {
                throw new ArgumentException("模板库文件" + dbFile + "不存在！");
            }
            MYDBConnectionStringBuilder builder = new MYDBConnectionStringBuilder();
            builder.DataSource = dbFile;

            DataBase lib = new DataBase();
            lib.m_DB=DBHelper.CreateInstance(builder.ConnectionString);
            return lib;

        }

        /// <summary>
        /// 获取目录树操作类
        /// </summary>
        public Tree.TreeProvider TreeProvider
        {
            get
            {
                // Created lazily once and cached, so repeated reads return the same provider bound
                // to m_DB.
                if (m_TreeProvider == null)
                {
                    m_TreeProvider = new Tree.TreeProvider();
                    m_TreeProvider.DBHelper = m_DB;
                }
                return m_TreeProvider;
            }
        }

        /// <summary>
        /// 获取目录节点树操作类
        /// </summary>
        public Tree.TreeNodeProvider TreeNodeProvider
        {
            get
            {
                if (m_TreeNodeProvider == null)
                {
                    // Same lazy pattern; the provider has no usable connection until DBHelper is
                    // assigned here.
                    m_TreeNodeProvider = new Tree.TreeNodeProvider();
                    m_TreeNodeProvider.DBHelper = m_DB;
                }
                return m_TreeNodeProvider;
            }
        }

        /// <summary>
        /// 获取模板数据类
        /// </summary>
        public TemplateDataProvider TemplateDataProvider
        {
            get
            {
                if (m_TemplateDataProvider == null)
                {
                    m_TemplateDataProvider = new TemplateDataProvider();
                    m_TemplateDataProvider.DBHelper=m_DB;
                }
                return m_TemplateDataProvider;
            }
        }

    }
}
