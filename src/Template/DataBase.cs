/*
 * Wraps one template database file: CreateInstance checks that the file exists and builds a
 * DBHelper from its path, and every lazily created provider and the upgrade share that helper. The
 * template's identity (unique ID, name, release date) is read from templateinfo on demand. Upgrade
 * first checks that a package matches this database by unique ID and release date. It then opens
 * the connection and applies the package inside one transaction in a fixed order: pre-scripts,
 * tree, tree nodes, templates, summary settings, post-scripts. Any failure rolls everything back
 * and rethrows, and the connection is closed either way.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using CNBUILDER.DA;
using Informant.DataProvider.Template;
using Informant.DataProvider.Template.Tree;

namespace Informant.DataProvider.Template
{
    public class DataBase
    {
        #region 成员变量

        /// <summary>
        /// Shared by all four providers and by Upgrade; it is set only in CreateInstance, so
        /// everything reached from one instance talks to a single database file.
        /// </summary>
        private DBHelper m_DB = null;
        private TreeProvider m_TreeProvider = null;
        private TreeNodeProvider m_TreeNodeProvider = null;
        private TemplateDataProvider m_TemplateDataProvider = null;
        private SummarySettingDataProvider m_SummarySettingDataProvider = null;
        /// <summary>
        /// Cache for UniqueID; null means the value has not yet been read from templateinfo.
        /// </summary>
        private string m_UniqueID;
        private string m_Name;
        private string m_TemplateFileName;
        #endregion

        #region Constructor
        /// <summary>
        /// Private so that instances come only from CreateInstance, which always sets m_DB.
        /// </summary>
        private DataBase()
        {
        }
        #endregion

        #region 实例化
        public static DataBase CreateInstance(string dbFile)
        {
            // A missing file is rejected here with ArgumentException; existence is not checked
            // again when queries run later.
            if (!File.Exists(dbFile))
                throw new ArgumentException("模板库文件" + dbFile + "不存在！");

            MYDBConnectionStringBuilder builder = new MYDBConnectionStringBuilder();
            builder.DataSource = dbFile;

            DataBase db = new DataBase();
            db.m_DB = DBHelper.CreateInstance(builder.ConnectionString);
            db.m_TemplateFileName = dbFile;
            return db;
        }
        #endregion

        /// <summary>
        /// 获取该模板的树（目录树）
        /// </summary>
        public TreeProvider TreeProvider
        {
            get
            {
                // Created on first access and reused afterwards, with the shared m_DB injected;
                // the other three providers follow the same pattern.
                if (m_TreeProvider == null)
                {
                    m_TreeProvider = new TreeProvider();
                    m_TreeProvider.DBHelper = m_DB;
                }
                return m_TreeProvider;
            }
        }

        /// <summary>
        /// 获取该模板的树节点数据（目录树的节点数据）
        /// </summary>
        public TreeNodeProvider TreeNodeProvider
        {
            get
            {
                if (m_TreeNodeProvider == null)
                {
                    m_TreeNodeProvider = new TreeNodeProvider();
                    m_TreeNodeProvider.DBHelper = m_DB;
                }
                return m_TreeNodeProvider;
            }
        }

        public TemplateDataProvider TemplateDataProvider
        {
            get
            {
                if (m_TemplateDataProvider == null)
                {
                    m_TemplateDataProvider = new TemplateDataProvider();
                    m_TemplateDataProvider.DBHelper = m_DB;
                }
                return m_TemplateDataProvider;
            }
        }

        public SummarySettingDataProvider SummarySettingDataProvider
        {
            get
            {
                if (m_SummarySettingDataProvider == null)
                {
                    m_SummarySettingDataProvider = new SummarySettingDataProvider();
                    m_SummarySettingDataProvider.DBHelper = m_DB;
                }
                return m_SummarySettingDataProvider;
            }
        }


        /// <summary>
        /// 获取或者设置该模板的唯一编号
        /// </summary>
        public string UniqueID
        {
            get
            {
                // Read once from templateinfo and cached. The setter only replaces this cached
                // value, and nothing in this class writes it back to the database. Because Upgrade
                // compares packages against this value, setting it changes which packages match.
                if (m_UniqueID == null)
                {
                    //基础信息不能修改，在提交时不要修改这些值
                    m_UniqueID = m_DB.ExecuteScalar("select templateuniqueid from templateinfo").ToString();
                }
                return m_UniqueID;
            }
            set
            {
                m_UniqueID = value;
            }
        }

        /// <summary>
        /// 获取或者设置该模板的版本名字
        /// </summary>
        public string Name
        {
            get
            {
                // Same lazy read-and-cache as UniqueID, taken from templateinfo.name.
                if (m_Name == null)
                {
                    //基础信息不能修改，在提交时不要修改这些值
                    m_Name = m_DB.ExecuteScalar("select name from templateinfo").ToString();
                }
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// 获取该模板发布的日期
        /// </summary>
        public DateTime ReleaseDate
        {
            get
            {
                DateTime ret;
                // Queried on every access, not cached. If the text does not parse, TryParse leaves
                // ret at DateTime.MinValue, which then fails the exact match in Upgrade unless the
                // package date is also MinValue.
                DateTime.TryParse(m_DB.ExecuteScalar("select releasedate from templateinfo").ToString(), out ret);
                return ret;
            }
        }

        /// <summary>
        /// 获取或者设置该模板的文件名
        /// </summary>
        public string TemplateFileName
        {
            get
            {
                return m_TemplateFileName;
            }
            set
            {
                m_TemplateFileName = value;
            }
        }

        /// <summary>
        /// 执行升级动态脚本
        /// </summary>
        /// <param name="tran">数据库事物</param>
        /// <param name="package">升级包</param>
        /// <param name="execType">脚本类型。1：在做基础升级之前的脚本；2：在做基础升级之后的脚本。</param>
        private void Upgrade_ExecScript(MYDBTransaction tran, Package package, int execType)
        {
            //预处理动态sql脚本
            DataTable dt = package.GetScripts(execType);
            // A null or empty script table does nothing.
            if (dt != null && dt.Rows.Count > 0)
            {               
                string condition;
                string conditionResult;
                string updateSql;
            
                // Rows run in table order, each inside the caller's transaction, so the effects of
                // an earlier script are visible to later condition queries.
                foreach (DataRow dr in dt.Rows)
                {
                    condition = Convert.ToString(dr["ConditionSql"]);
                    conditionResult = Convert.ToString(dr["ConditionResult"]);
                    updateSql = Convert.ToString(dr["UpdateSql"]);

                    // A row with a condition runs its UpdateSql only if the condition's scalar,
                    // converted to a string, equals ConditionResult exactly (ordinal,
                    // case-sensitive). For example, a count query returning 0 gives "0" and
                    // matches a ConditionResult of "0". A row with an empty condition always runs.
                    if (!string.IsNullOrEmpty(condition) && conditionResult != null)
                    {
                        //有条件检测
                        if (Convert.ToString(m_DB.ExecuteScalar(condition, tran)) == conditionResult)
                        {
                            m_DB.ExecuteSqlWithTransaction(updateSql, tran);
                        }
                    }
                    else
                    {
                        //无条件检测
                        m_DB.ExecuteSqlWithTransaction(updateSql, tran);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on success; every failure surfaces as an exception, so false is never
        /// returned.
        /// </summary>
        public bool Upgrade(Package package)
        {
            // The unique ID comparison ignores case, but the release date must be equal to the
            // tick, time part included.
            if (!this.UniqueID.Equals(package.UniqueID, StringComparison.CurrentCultureIgnoreCase)
                || !this.ReleaseDate.Equals(package.TemplateDate))
                throw new Exception("模板升级包不匹配！");

            // Opened only after the package is known to match; the finally block below closes it.
            m_DB.Connection.Open();

            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                //1、动态sql，在基础升级之前
                Upgrade_ExecScript(tran, package, 1);

                //2、目录树表
                DataTable dt = new DataTable();
                dt = package.GetTreeList();
                // The tree table is replaced only when the package supplies rows; a null or empty
                // list leaves the existing trees untouched rather than clearing them.
                if (dt != null && dt.Rows.Count > 0)
                {
                    m_DB.ExecuteSqlWithTransaction("delete from tree", tran);
                    // The mydb_sequence row named 'tree' is deleted together with the table
                    // contents.
                    m_DB.ExecuteSqlWithTransaction("delete from mydb_sequence where lower(name)='tree'", tran);

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Marks each package row as Added so that Update inserts it;
                        // DataRow.SetAdded throws unless the row is Unchanged, so package tables
                        // must arrive with their changes accepted.
                        dr.SetAdded();
                    }

                    m_DB.Update(dt, "select * from tree", tran);
                }

                //3、目录树节点表
                dt = new DataTable();
                //5.0.4.1 templatenode表增加一个字段
                try
                {
                    // Probes for the BHSet column; any exception here is taken to mean the column
                    // is missing, and the column is added before the tree nodes are rewritten.
                    m_DB.ExecuteScalar("select BHSet from TreeNode where id=0", tran);
                }
                catch
                {
                    m_DB.ExecuteSqlWithTransaction("alter table TreeNode add column BHSet varchar(256)", tran);
                }

                dt = package.GetTreeNodeList();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Same replace-all pattern as the tree table, with its own sequence row.
                    m_DB.ExecuteSqlWithTransaction("delete from treenode", tran);
                    m_DB.ExecuteSqlWithTransaction("delete from mydb_sequence where lower(name)='treenode'", tran);

                    foreach (DataRow dr in dt.Rows)
                    {
                        dr.SetAdded();
                    }

                    m_DB.Update(dt, "select * from treenode", tran);
                }

                //4、模板表
                dt = new DataTable();
                dt = package.GetTemplateList();
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataTable dtObj = new DataTable();
                    DataRow[] rows;
                    // The existing template IDs decide, row by row, between insert and update;
                    // templates absent from the package are kept and never deleted.
                    dtObj = m_DB.DataTable("select ID from template", tran);

                    // The where 1=0 query returns no rows, only the table's columns, which are
                    // used to detect whether this database has Cat4ID and Is50300.
                    DataTable dtSchema = m_DB.DataTable("select * from template where 1=0", tran);

                    bool contCat4ID = dtSchema.Columns.Contains("Cat4ID");
                    bool contIs50300  = dtSchema.Columns.Contains("Is50300");

                    string sqlIns = null;
                    // Column lists and ? placeholders are positional, so the parameters added
                    // below must follow exactly this order: 14 with both extra columns, 12
                    // without.
                    if(contCat4ID && contIs50300)
                    {
                        sqlIns = "insert into template(id,name,objecttypeid,filetypeid,serial,categoryid,cat1id,cat2id,cat3id,cat4id,objectstatusid,data,inc,is50300)"
                            + " values(?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    }
                    else
                    {
                        sqlIns = "insert into template(id,name,objecttypeid,filetypeid,serial,categoryid,cat1id,cat2id,cat3id,objectstatusid,data,inc)"
                            + " values(?,?,?,?,?,?,?,?,?,?,?,?)";
                    }

                    string sqlUpd = null;
                    if (contCat4ID && contIs50300)
                    {
                        sqlUpd = "update template set name=?,objecttypeid=?,filetypeid=?,serial=?,categoryid=?,cat1id=?,cat2id=?,cat3id=?,cat4id=?,objectstatusid=?,data=?,inc=?,is50300=? where id=?";
                    }
                    else
                    {
                        sqlUpd = "update template set name=?,objecttypeid=?,filetypeid=?,serial=?,categoryid=?,cat1id=?,cat2id=?,cat3id=?,objectstatusid=?,data=?,inc=? where id=?";
                    }

                    //在低版本模板库里出现
                    if (!dt.Columns.Contains("Cat4ID"))
                        dt.Columns.Add("Cat4ID", typeof(long));
                    // Adding the absent columns lets every package row be read for Cat4ID and
                    // Is50300; the new cells are DBNull, so such templates get null in those
                    // columns.
                    if (!dt.Columns.Contains("Is50300"))
                        dt.Columns.Add("Is50300", typeof(bool));

                    foreach (DataRow dr in dt.Rows)
                    {
                        // The DataTable.Select filter is built from the ID text: a numeric ID such
                        // as 42 gives "ID=42", and no match means insert.
                        rows = dtObj.Select("ID=" + dr["ID"].ToString());

                        if (rows.Length == 0)
                        {
                            //不存在，应该只有软件早期的几个版本会出现
                            MYDBCommand cmd = new MYDBCommand(sqlIns, m_DB.Connection, tran);
                            cmd.Parameters.Clear();
                            // ID goes first here, matching the insert column list.
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.String, dr["Name"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ObjectTypeID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["FileTypeID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.String, dr["Serial"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["CategoryID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat1ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat2ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat3ID"]));
                            if(contCat4ID && contIs50300)
                                cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat4ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ObjectStatusID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Binary, dr["Data"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Binary, dr["Inc"]));
                            if (contCat4ID && contIs50300)
                                cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Boolean, dr["Is50300"]));
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            //存在，那么更新
                            MYDBCommand cmd = new MYDBCommand(sqlUpd, m_DB.Connection, tran);
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.String, dr["Name"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ObjectTypeID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["FileTypeID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.String, dr["Serial"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["CategoryID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat1ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat2ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat3ID"]));
                            if (contCat4ID && contIs50300)
                                cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["Cat4ID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ObjectStatusID"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Binary, dr["Data"]));
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Binary, dr["Inc"]));
                            if (contCat4ID && contIs50300)
                                cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Boolean, dr["Is50300"]));
                            // ID goes last, binding the where id=? placeholder after all the set
                            // values.
                            cmd.Parameters.Add(new MYDBParameter(global::System.Data.DbType.Int64, dr["ID"]));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }

                //5、SummarySetting表
                dt = new DataTable();
                dt = package.GetSummarySettingsList();
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Summary settings follow the same replace-all pattern as the tree table.
                    m_DB.ExecuteSqlWithTransaction("delete from summarysettings", tran);
                    m_DB.ExecuteSqlWithTransaction("delete from mydb_sequence where lower(name)='summarysettings'", tran);

                    foreach (DataRow dr in dt.Rows)
                    {
                        dr.SetAdded();
                    }

                    m_DB.Update(dt, "select * from summarysettings", tran);
                }

                //6、动态sql，在基础升级之后
                Upgrade_ExecScript(tran, package, 2);

                // Committed only after the post-scripts, so scripts, table replacements and
                // template changes land together or not at all.
                tran.Commit();
            }
            catch (Exception)
            {
                // Rolling back and then rethrowing keeps the original exception and stack; finally
                // still closes the connection.
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }            
            return true;
        }


    }


}
