using System;
using System.Collections.Generic;
using CNBUILDER.DA;
using System.Data;
using System.Data.Common;
using Informant.DataProvider;
using Informant.DataProvider.Project.Tree;
using Informant.DataProvider.Project.Dict;
using Informant.DataProvider.Template;
using Informant.DataProvider.Tree;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// 数据库对象类。
    /// </summary>
    public class DataBase
    {
        // 工程文件。
        private string m_ProjectFile;
        // 招标号。
        private string m_BidNO;
        // 锁定类型。
        private int m_LockType;
        // 工程数据提供类。
        private ProjectProvider m_ProjectProvider;
        // 树数据提供类。
        private TreeProvider m_TreeProvider;
        // 树结点数据提供类。
        private TreeNodeProvider m_TreeNodeProvider;
        // 工程信息字典提供类。
        private ProjectInfoDictProvider m_ProjectInfoDictProvider;
        // 数据对象数据提供类。
        private ObjectDataProvider m_ObjectProvider;
        // 数据对象指针数据提供类。
        private ObjectPtrDataProvider m_ObjectPtrProvider;
        // 局部变量字典提供类。
        private LocalVarDictProvider m_LocalVarDictProvider;

        // 数据处理器。
        private DBHelper m_DB;

        /// <summary>
        /// 构造方法。
        /// </summary>
        private DataBase()
        {
        }

        /// <summary>
        /// 数据库对象类实例工厂方法。
        /// </summary>
        /// <param name="dbFile">数据库对象类实例文件。</param>
        /// <returns>DataBase。</returns>
        public static DataBase CreateInstance(string dbFile)
        {
            // Fails early here because opening a missing file through the connection string would
            // otherwise surface later, inside the first query.
            if (!System.IO.File.Exists(dbFile))
            {
                throw new ArgumentException("工程文件" + dbFile + "不存在！");
            }
            MYDBConnectionStringBuilder dcsb = new MYDBConnectionStringBuilder();
            dcsb.DataSource = dbFile;
            DataBase db = new DataBase();
            // All providers below share this one helper and its single connection, so each method
            // that opens the connection must close it before another does.
            db.m_DB = DBHelper.CreateInstance(dcsb.ConnectionString);
            db.m_ProjectFile = dbFile;
            return db;
        }

        /// <summary>
        /// 工程文件。
        /// </summary>
        public string ProjectFile
        {
            get
            {
                return m_ProjectFile;
            }
        }
        /// <summary>
        /// 招标号。
        /// </summary>
        public string BidNO
        {
            get
            {
                return m_BidNO;
            }
            set
            {
                m_BidNO = value;
            }
        }
        /// <summary>
        /// 锁定类型。
        /// </summary>
        public int LockType
        {
            get
            {
                return m_LockType;
            }
            set
            {
                m_LockType = value;
            }
        }

        /// <summary>
        /// 工程名字。
        /// </summary>
        public string ProjectName
        {
            get
            {
                // Throws NullReferenceException when no row has token XM2, because
                // GetProjectInfoByToken then returns null.
                ProjectInfo pi = ProjectInfoDictProvider.GetProjectInfoByToken("XM2");
                return pi.TheValue;
            }
        }
        /// <summary>
        /// 工程数据提供类。
        /// </summary>
        public ProjectProvider ProjectProvider
        {
            get
            {
                // Providers are built on first use and reused; they all hold the same DBHelper.
                if (m_ProjectProvider == null)
                {
                    m_ProjectProvider = new ProjectProvider();
                    m_ProjectProvider.DBHelper = m_DB;
                }
                return m_ProjectProvider;
            }
        }
        /// <summary>
        /// 树数据提供类。
        /// </summary>
        public TreeProvider TreeProvider
        {
            get
            {
                if (m_TreeProvider == null)
                {
                    m_TreeProvider = new TreeProvider();
                    m_TreeProvider.DBHelper = m_DB;
                }
                return m_TreeProvider;
            }
        }
        /// <summary>
        /// 树结点数据提供类。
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
        /// <summary>
        /// 工程信息字典提供类。
        /// </summary>
        public ProjectInfoDictProvider ProjectInfoDictProvider
        {
            get
            {
                    if (m_ProjectInfoDictProvider == null)
                    {
                        m_ProjectInfoDictProvider = new ProjectInfoDictProvider();
                        m_ProjectInfoDictProvider.DBHelper = m_DB;
                    }
                    return m_ProjectInfoDictProvider;
            }
        }
        /// <summary>
        /// 数据对象数据提供类。
        /// </summary>
        public ObjectDataProvider ObjectProvider
        {
            get
            {
                    if (m_ObjectProvider == null)
                    {
                        m_ObjectProvider = new ObjectDataProvider();
                        m_ObjectProvider.DBHelper = m_DB;
                    }
                    return m_ObjectProvider;
            }
        }
        /// <summary>
        /// 数据对象指针数据提供类。
        /// </summary>
        public ObjectPtrDataProvider ObjectPtrProvider
        {
            get
            {
                    if (m_ObjectPtrProvider == null)
                    {
                        m_ObjectPtrProvider = new ObjectPtrDataProvider();
                        m_ObjectPtrProvider.DBHelper = m_DB;
                    }
                    return m_ObjectPtrProvider;
            }
        }
        /// <summary>
        /// 局部变量字典提供类。
        /// </summary>
        public LocalVarDictProvider LocalVarDictProvider
        {
            get
            {
                    if (m_LocalVarDictProvider == null)
                    {
                        m_LocalVarDictProvider = new LocalVarDictProvider();
                        m_LocalVarDictProvider.DBHelper = m_DB;
                    }
                    return m_LocalVarDictProvider;
            }
        }

        /// <summary>
        /// 从模板创建新文档。
        /// </summary>
        /// <param name="templateNodeInfo">模板结点信息。</param>
        /// <param name="templateData">模板数据。</param>
        /// <param name="docName">文档名。</param>
        /// <param name="IsPartSummary">是否分项总价标记。</param>
        /// <param name="userID">用户ID。</param>
        /// <returns>TreeNodeInfo。</returns>
        public TreeNodeInfo CreateNewDocFromTemplate(TreeNodeInfo templateNodeInfo, TemplateDataInfo templateData, string docName, bool IsPartSummary, int userID)
        {
            // The object row and its tree node are written in one transaction, so a failure in
            // either leaves neither.
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, IsPartSummary,userID,sqlTran);
                if (objData == null)
                {
                    sqlTran.Rollback();
                    return null;
                }
                // Picks the first free suffix among siblings, e.g. with "Doc-1" and "Doc-2"
                // present the new node is "Doc-3".
                int n = 1;
                string nodeName = docName + "-" + n.ToString();
                // The existence check runs inside the transaction so it sees rows inserted earlier
                // in it.
                while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, nodeName, sqlTran, false))
                {
                    n++;
                    nodeName = docName + "-" + n.ToString();
                }
                TreeNodeInfo docNodeInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, true, nodeName, objData.ID, sqlTran);
                if (docNodeInfo != null)
                {
                    sqlTran.Commit();
                }
                else
                {
                    sqlTran.Rollback();
                }
                return docNodeInfo;
            }
            catch
            {
                sqlTran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// 批量从模板创建新文档。
        /// </summary>
        /// <param name="templateNodeInfo">模板结点信息。</param>
        /// <param name="templateData">模板数据。</param>
        /// <param name="IsPartSummary">是否分项总价标记。</param>
        /// <param name="userID">用户ID。</param>
        /// <param name="docName">文档名。</param>
        /// <param name="count">数量。</param>
        /// <param name="creatingEvent">正在创建中事件。</param>
        /// <param name="afterCreateEvent">已创建后事件。</param>
        /// <param name="errorEvent">批量创建模板时错误事件。</param>
        /// <returns>List&lt;TreeNodeInfo&gt;。</returns>
        public List<TreeNodeInfo> CreateNewDocFromTemplateBatch(TreeNodeInfo templateNodeInfo, TemplateDataInfo templateData, bool IsPartSummary, int userID,
            string docName, int count, EventHandler creatingEvent, EventHandler afterCreateEvent, EventHandler errorEvent)
        {
            List<TreeNodeInfo> result = new List<TreeNodeInfo>();
            // All count documents share one transaction; either every one is committed or none is.
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                // n is kept across iterations, so numbering continues upward instead of rescanning
                // from 1 each time.
                int n = 1;
                for (int i = 1; i <= count; i++)
                {
                    ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, IsPartSummary, userID, sqlTran);
                    if (objData == null)
                    {
                        result.Clear();
                        break;
                    }
                    string nodeName = docName + "-" + n.ToString();
                    while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, nodeName, sqlTran, false))
                    {
                        n++;
                        nodeName = docName + "-" + n.ToString();
                    }
                    TreeNodeInfo docNodeInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, true, nodeName, objData.ID, sqlTran);
                    if (docNodeInfo != null)
                    {
                        result.Add(docNodeInfo);
                        // The three event handlers are invoked without a null check, so callers
                        // must pass non-null delegates.
                        creatingEvent(null,EventArgs.Empty);
                    }
                    else
                    {
                        result.Clear();
                        break;
                    }
                }
                // A break on a failed insert clears result, which makes this test fail and rolls
                // the whole batch back; count of zero commits an empty batch.
                if (result.Count == count)
                {
                    sqlTran.Commit();
                    afterCreateEvent(null, EventArgs.Empty);
                }
                else
                {
                    sqlTran.Rollback();
                    result.Clear();
                    errorEvent(null, EventArgs.Empty);
                }

                return result;
            }
            catch
            {
                sqlTran.Rollback();
                result.Clear();
                // errorEvent is raised before rethrowing, so handlers run while the exception is
                // still pending.
                errorEvent(null, EventArgs.Empty);
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// 插入用户临时建立的标段。
        /// </summary>
        /// <param name="parentNodeInfo">父节点对象。</param>
        /// <param name="objData">对象数据。</param>
        /// <param name="imageID">图标ID。</param>
        /// <param name="userID">用户ID。</param>
        /// <param name="isroot">是否根标记。</param>
        /// <returns>处理后的结点对象。</returns>
        public TreeNodeInfo InsertUserDocument(TreeNodeInfo parentNodeInfo, ObjectDataInfo objData, int imageID, int userID,bool isroot)
        {
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                int parentid = parentNodeInfo.ID;
                if (isroot)
                {
                    // A root document is checked and inserted under parent id 0 while still using
                    // the parent's tree id.
                    parentid = 0;
                }
                ObjectDataInfo newobjData = ObjectProvider.InsertObject(objData, false, userID,sqlTran);
                int n = 1;
                string name = objData.Name;
                string nodeName = name + "-" + n.ToString();
                while (TreeNodeProvider.Exists(parentNodeInfo.TreeID, parentid, nodeName, sqlTran, false))
                {
                    n++;
                    nodeName = name + "-" + n.ToString();
                }
                // The stored node name carries a "user-" prefix, while uniqueness was checked
                // without it.
                string docname = "user-" + name + "-" + n.ToString();
                int seqno = TreeNodeProvider.GetNextSeqNo(parentid,true,sqlTran);
                TreeNodeInfo newtreenodeinfo = TreeNodeProvider.InsertTreeNode(parentNodeInfo.TreeID, parentid, seqno, 3, imageID,
                        docname, null, 0, newobjData.ID, null, null, sqlTran);
                if (newtreenodeinfo != null)
                {
                    sqlTran.Commit();
                }
                else
                {
                    sqlTran.Rollback();
                }
                return newtreenodeinfo;
            }
            catch
            {
                sqlTran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// 复制标段。
        /// </summary>
        /// <param name="srcNodeInfo">原始标段。</param>
        /// <param name="userID">操作者ID。</param>
        /// <returns>生成的标段。</returns>
        public TreeNodeInfo CopyDocument(TreeNodeInfo srcNodeInfo, int userID)
        {
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo objData = ObjectProvider.GetObjectDataInfoByID(srcNodeInfo.ObjectID, sqlTran);
                ObjectDataInfo newobjData = ObjectProvider.InsertObject(objData, objData.IsPartSummary, userID, sqlTran);
                if (newobjData == null)
                {
                    sqlTran.Rollback();
                    return null;
                }
                int n = 1;
                string name = srcNodeInfo.NodeName;
                // Strips a trailing "-digits" suffix, e.g. "Lot-3" becomes "Lot"; for "Lot-A" the
                // suffix is kept and "-1" appended, giving "Lot-A-1".
                int n4 = name.LastIndexOf('-');
                if (n4 > -1)//去掉结点原有的-‘n’后缀。
                {
                    n4++;
                    for(;n4<name.Length;n4++)
                    {
                        if(! char.IsDigit(name[n4]))
                        {
                            name=name+"-"+n.ToString();
                            break;
                        }
                    }
                    // Reached only when every character after the last dash was a digit, including
                    // an empty tail after a trailing dash.
                    if (n4 >= name.Length)
                    {
                        name = name.Remove(name.LastIndexOf('-'));
                    }
                }
                int nn = name.IndexOf(@"]");
                string snew = name;
                // A leading "[category]" is dropped only for the uniqueness check, e.g.
                // "[Civil]Lot" is checked as "Lot-n" but stored as "[Civil]Lot-n".
                if (snew.StartsWith(@"[") && nn>-1)
                {//去掉可能的类别
                    nn++;
                    snew = snew.Substring(nn, snew.Length - nn);
                }
                string nodeName = snew + "-" + n.ToString();
                while (TreeNodeProvider.Exists(srcNodeInfo.TreeID, srcNodeInfo.ParentID, nodeName, sqlTran, false))
                {
                    n++;
                    nodeName = snew + "-" + n.ToString();
                }
                string docname = name + "-" + n.ToString();
                TreeNodeInfo newtreenodeinfo = TreeNodeProvider.InsertDocumentTreeNode(srcNodeInfo, false, docname, newobjData.ID, sqlTran);
                if (newtreenodeinfo != null)
                {
                    sqlTran.Commit();
                }
                else
                {
                    sqlTran.Rollback();
                }
                return newtreenodeinfo;
            }
            catch
            {
                sqlTran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// 创建汇总表。
        /// </summary>
        /// <param name="templateUniqueID">模板唯一ID。</param>
        /// <param name="templateId">模板节点id。</param>
        /// <param name="iParentID">父节点id。</param>
        /// <param name="objData">对象数据。</param>
        /// <param name="strCatName">所属类别名称。</param>
        /// <param name="docName">文档名。</param>
        /// <param name="userID">用户编号。</param>
        /// <param name="forwardSeqNo">是否往下排序号。</param>
        /// <returns>TreeNodeInfo。</returns>
        public TreeNodeInfo CreateSummaryDoc(string templateUniqueID, int templateId, int iParentID, ObjectDataInfo objData, string strCatName, string docName, int userID, bool forwardSeqNo)
        {
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo newobjData = ObjectProvider.InsertObject(objData, true, userID, sqlTran);
                if (newobjData == null)
                {
                    sqlTran.Rollback();
                    return null;
                }
                int n = 1;
                string nodeName = docName + "-" + n.ToString();
                // Uniqueness is always checked in tree 1, whatever tree the summary node ends up
                // in.
                while (TreeNodeProvider.Exists(1, iParentID, nodeName, sqlTran, false))
                {
                    n++;
                    nodeName = docName + "-" + n.ToString();
                }
                // The category prefix is added after the uniqueness loop, so the check compares
                // names without the bracketed prefix.
                if (strCatName != null)
                {
                    nodeName = "[" + strCatName + "]" + nodeName;
                }
                TreeNodeInfo docNodeInfo = TreeNodeProvider.InsertSummaryTreeNode(templateUniqueID, templateId, iParentID, nodeName, newobjData.ID, forwardSeqNo, sqlTran);
                if (docNodeInfo != null)
                {
                    sqlTran.Commit();
                }
                else
                {
                    sqlTran.Rollback();
                }
                return docNodeInfo;
            }
            catch
            {
                sqlTran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// 获取工程数据库表。
        /// </summary>
        /// <returns>DataSet。</returns>
        public DataSet GetTables()
        {
            DataSet ds = new DataSet();
            // The internal sequence table is left out of the table list.
            DataTable dtl = m_DB.DataTable("select * from mydb_master where type='table' and not tbl_name='mydb_sequence'");
            dtl.TableName = "TableList";
            ds.Tables.Add(dtl);
            foreach (DataRow dr in dtl.Rows)
            {
                string name = dr["tbl_name"].ToString();
                string sql = null;
                // These two tables return structure only (where 1=0 matches no rows), so the
                // DataSet has their columns without their contents.
                if(name.ToLower()=="treenode" || name.ToLower()=="object")
                {
                    sql="select * from " + name +" where 1=0";
                }
                else
                {
                    sql="select * from " + name;
                }
                DataTable dt = m_DB.DataTable(sql);
                dt.TableName = name;
                ds.Tables.Add(dt);
            }
            // Marks all loaded rows unchanged so a later update does not treat them as inserts.
            ds.AcceptChanges();
            return ds;
        }
    }
}
