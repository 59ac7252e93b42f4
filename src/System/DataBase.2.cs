using CNBUILDER.DA;
using System.Reflection;
using System.IO;
using Informant.DataProvider.System.Dict;
using Informant.DataProvider.Project;

namespace Informant.DataProvider.System
{
    /// <summary>
    /// Entry point to the bundled system database. It holds one shared DBHelper and creates each
    /// dictionary provider lazily on first access.
    /// </summary>
    public class DataBase
    {
        static DataBase m_Instance;
        TreeNodeImageDictProvider m_TreeNodeImageDictProvider;
        DBInfoProvider m_DBInfoProvider;
        TemplateDictProvider m_TemplateDictProvider;
        ProjectInfoTypeDictProvider m_ProjectInfoTypeDictProvider;
        FileTypeDictProvider m_FileTypeDictProvider;
        TreeNodeTypeDictProvider m_TreeNodeTypeDictProvider;
        OptionTextDictProvider m_OptionTextDictProvider;
        Cat1DictProvider m_Cat1Dict;
        Cat2DictProvider m_Cat2Dict;
        Cat3DictProvider m_Cat3Dict;
        CategoryDictProvider m_CategoryDictProvider;
        RefStandardDictProvider m_RefStandardDictProvider;
        /// <summary>
        /// Static, so every provider reaches the same connection helper through DataBase.DBHelper.
        /// It is set only when Instance is first read.
        /// </summary>
        private static DBHelper m_DB;
        private DataBase()
        {
        }

        /// <summary>
        /// Created on first read without locking, so two threads reading it at the same time can
        /// each build an instance.
        /// </summary>
        public static DataBase Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = CreateInstance();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// This getter and the ones below create their provider once and then keep returning that
        /// same object.
        /// </summary>
        public TreeNodeImageDictProvider TreeNodeImageDictProvider
        {
            get
            {
                if (m_TreeNodeImageDictProvider == null)
                {
                    m_TreeNodeImageDictProvider = new TreeNodeImageDictProvider();
                }
                return m_TreeNodeImageDictProvider;
            }
        }

        public DBInfoProvider DBInfoProvider
        {
            get
            {
                if (m_DBInfoProvider == null)
                {
                    m_DBInfoProvider = new DBInfoProvider();
                }
                return m_DBInfoProvider;
            }
        }

        public TemplateDictProvider TemplateDictProvider
        {
            get
            {
                if (m_TemplateDictProvider == null)
                {
                    m_TemplateDictProvider = new TemplateDictProvider();
                }
                return m_TemplateDictProvider;
            }
        }

        public ProjectInfoTypeDictProvider ProjectInfoTypeDictProvider
        {
            get
            {
                if (m_ProjectInfoTypeDictProvider == null)
                {
                    m_ProjectInfoTypeDictProvider = new ProjectInfoTypeDictProvider();
                }
                return m_ProjectInfoTypeDictProvider;
            }
        }

        public FileTypeDictProvider FileTypeDictProvider
        {
            get
            {
                if (m_FileTypeDictProvider == null)
                {
                    m_FileTypeDictProvider = new FileTypeDictProvider();
                }
                return m_FileTypeDictProvider;
            }
        }

        public TreeNodeTypeDictProvider TreeNodeTypeDictProvider
        {
            get
            {
                if (m_TreeNodeTypeDictProvider == null)
                {
                    m_TreeNodeTypeDictProvider = new TreeNodeTypeDictProvider();
                }
                return m_TreeNodeTypeDictProvider;
            }
        }

        public OptionTextDictProvider OptionTextDictProvider
        {
            get
            {
                if (m_OptionTextDictProvider == null)
                {
                    m_OptionTextDictProvider = new OptionTextDictProvider();
                }
                return m_OptionTextDictProvider;
            }
        }

        public Cat1DictProvider Cat1DictProvider
        {
            get
            {
                if (m_Cat1Dict == null)
                {
                    m_Cat1Dict = new Cat1DictProvider();
                }

                return m_Cat1Dict;
            }
        }

        public Cat2DictProvider Cat2DictProvider
        {
            get
            {
                if (m_Cat2Dict == null)
                {
                    m_Cat2Dict = new Cat2DictProvider();
                }

                return m_Cat2Dict;
            }
        }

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

        /// <summary>
        /// Writes the stored template bytes to path\projectName, overwriting any existing file, and
        /// then opens the result as a project database.
        /// </summary>
        public Project.DataBase NewProject(string projectName, string path)
        {
            string strPath = global::System.IO.Path.Combine(path, projectName);
            // The file is closed before the project database opens it, so the open does not
            // collide with this writer.
            StreamWriter outStream = new StreamWriter(strPath);
            try
            {
                // Writes straight to the base stream, so the bytes are copied as they are, with no
                // text encoding.
                outStream.BaseStream.Write(DBInfoProvider.DBInfo.ProjectTemplate, 0, DBInfoProvider.DBInfo.ProjectTemplate.Length);
            }
            finally
            {
                outStream.Close();
            }

            Project.DataBase db = global::Informant.DataProvider.Project.DataBase.CreateInstance(strPath);
            return db;
        }

        private static DataBase CreateInstance()
        {
            // The system database is resolved relative to the executable's folder, as
            // ..\Template\System.mys. The entry assembly must exist, since it is read without a
            // null check.
            string strPath = global::System.IO.Path.Combine(global::System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "..\\Template\\System.mys");
            MYDBConnectionStringBuilder builder = new MYDBConnectionStringBuilder();
            builder.DataSource = strPath;
            DataBase db = new DataBase();
            // Sets the static helper, which the providers use, before the instance is returned.
            DBHelper=DBHelper.CreateInstance(builder.ConnectionString);
            return db;
        }

        internal static CNBUILDER.DA.DBHelper DBHelper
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
    }
}
