/*
 * Opens one project database file and hands out data providers that are created on first use and
 * all share a single DBHelper connection. Each document operation opens that connection, begins a
 * transaction, passes it to every provider call, and commits only when the final tree node insert
 * returns a node; otherwise it rolls back, and the connection is closed in a finally block. New
 * node names are made unique by probing TreeNodeProvider.Exists with a growing "-N" suffix.
 * CreateSummaryDocT instead works inside the static TRANSACTION, so the caller must first call
 * BeginTransaction, then Commit or Rollback, and finally EndTransaction. GetTables and
 * GetExportDataSet read table layouts from mydb_master, and UpgradeDataBase adds tables, columns
 * and dictionary rows that older files lack.
 */
using System;
using System.Collections.Generic;
using CNBUILDER.DA;
using System.Data;
using Informant.DataProvider.Tree;
using Informant.DataProvider.Template;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// Built only through CreateInstance, because the constructor is private. Each instance owns
    /// one DBHelper, and every provider getter below passes that same helper to its provider.
    /// </summary>
    public partial class DataBase
    {
        /// <summary>
        /// The path given to CreateInstance. ProjectFile returns it, and UpgradeDataBase puts it in
        /// its log messages.
        /// </summary>
        private string m_ProjectFile;

        /// <summary>
        /// Provider caches. Each stays null until its getter first runs, and then keeps the one
        /// instance for the life of this DataBase.
        /// </summary>
        private ProjectProvider m_ProjectProvider;
        private Tree.TreeProvider m_TreeProvider;
        private Tree.TreeNodeProvider m_TreeNodeProvider;
        private Dict.ProjectInfoDictProvider m_ProjectInfoDictProvider;
        private ObjectDataProvider m_ObjectProvider;
        private ObjectPtrDataProvider m_ObjectPtrProvider;
        private Dict.LocalVarDictProvider m_LocalVarDictProvider;
        private ObjectAttachProvider m_ObjectAttachProvider;
        private RawObjectProvider m_RawObjectProvider;
        /// <summary>
        /// The one helper shared by all providers. Its Connection is opened and closed by each
        /// transactional method, and by BeginTransaction and EndTransaction.
        /// </summary>
        private DBHelper m_DB;

        /// <summary>
        /// Private, so a DataBase is never created without m_DB and m_ProjectFile being set by
        /// CreateInstance.
        /// </summary>
        private DataBase()
        {
        }

        /// <summary>
        /// Checks that the file exists and builds a connection string whose DataSource is that
        /// file. The connection is not opened here; the document methods open it when they need it.
        /// A missing file raises ArgumentException with the path in the message.
        /// </summary>
        public static DataBase CreateInstance(string dbFile)
        {
            if (!global::System.IO.File.Exists(dbFile))
            {
                throw new ArgumentException("工程文件" + dbFile + "不存在！");
            }
            // Only DataSource is set, so every other connection option keeps the builder's
            // default.
            MYDBConnectionStringBuilder csb = new MYDBConnectionStringBuilder();
            csb.DataSource = dbFile;
            DataBase instance = new DataBase();
            instance.m_DB = DBHelper.CreateInstance(csb.ConnectionString);
            instance.m_ProjectFile = dbFile;
            return instance;
        }

        public string ProjectFile
        {
            get { return this.m_ProjectFile; }
        }

        /// <summary>
        /// Looks up the project info entry whose token is "XM2" and returns its TheValue. The
        /// property caches nothing, so every read asks ProjectInfoDictProvider again.
        /// </summary>
        public string ProjectName
        {
            get
            {
                Dict.ProjectInfo prjInfo = ProjectInfoDictProvider.GetProjectInfoByToken("XM2");

                return prjInfo.TheValue;
            }
        }

        /// <summary>
        /// This getter and the ones below share one lazy pattern: create the provider on first
        /// access, give it m_DB, and return the cached instance after that.
        /// </summary>
        public ProjectProvider ProjectProvider
        {
            get
            {
                if (m_ProjectProvider == null)
                {
                    m_ProjectProvider = new ProjectProvider();
                    m_ProjectProvider.DBHelper = this.m_DB;
                }
                return m_ProjectProvider;
            }
        }

        public Tree.TreeProvider TreeProvider
        {
            get
            {
                if (m_TreeProvider == null)
                {
                    m_TreeProvider = new Tree.TreeProvider();
                    m_TreeProvider.DBHelper = this.m_DB;
                }
                return m_TreeProvider;
            }
        }

        public Tree.TreeNodeProvider TreeNodeProvider
        {
            get
            {
                if (m_TreeNodeProvider == null)
                {
                    // TreeNodeProvider is built with RawObjectProvider, which in turn is built
                    // with ObjectProvider. The first read of this property therefore creates all
                    // three, each bound to the same m_DB.
                    m_TreeNodeProvider = new Tree.TreeNodeProvider(this.RawObjectProvider);
                    m_TreeNodeProvider.DBHelper = this.m_DB;
                }
                return m_TreeNodeProvider;
            }
        }

        public Dict.ProjectInfoDictProvider ProjectInfoDictProvider
        {
            get
            {
                if (m_ProjectInfoDictProvider == null)
                {
                    m_ProjectInfoDictProvider = new Dict.ProjectInfoDictProvider();
                    m_ProjectInfoDictProvider.DBHelper = this.m_DB;
                }
                return m_ProjectInfoDictProvider;
            }
        }

        public ObjectDataProvider ObjectProvider
        {
            get
            {
                if (m_ObjectProvider == null)
                {
                    m_ObjectProvider = new ObjectDataProvider();
                    m_ObjectProvider.DBHelper = this.m_DB;
                }
                return m_ObjectProvider;
            }
        }

        public ObjectPtrDataProvider ObjectPtrProvider
        {
            get
            {
                if (m_ObjectPtrProvider == null)
                {
                    m_ObjectPtrProvider = new ObjectPtrDataProvider();
                    m_ObjectPtrProvider.DBHelper = this.m_DB;
                }
                return m_ObjectPtrProvider;
            }
        }

        public Dict.LocalVarDictProvider LocalVarDictProvider
        {
            get
            {
                if (m_LocalVarDictProvider == null)
                {
                    m_LocalVarDictProvider = new Dict.LocalVarDictProvider();
                    m_LocalVarDictProvider.DBHelper = this.m_DB;
                }
                return m_LocalVarDictProvider;
            }
        }

        public ObjectAttachProvider ObjectAttachProvider
        {
            get
            {
                if (m_ObjectAttachProvider == null)
                {
                    m_ObjectAttachProvider = new ObjectAttachProvider();
                    m_ObjectAttachProvider.DBHelper = this.m_DB;
                }
                return m_ObjectAttachProvider;
            }
        }

        public RawObjectProvider RawObjectProvider
        {
            get
            {
                if (m_RawObjectProvider == null)
                {
                    // Gets the ObjectProvider instance through its property. The raw provider and
                    // ObjectProvider therefore share one cached object instead of each making its
                    // own.
                    m_RawObjectProvider = new RawObjectProvider(this.ObjectProvider);
                    m_RawObjectProvider.DBHelper = this.m_DB;
                }
                return m_RawObjectProvider;
            }
        }

        /// <summary>
        /// Creates one object row from templateData and one document node under the template node,
        /// as a single transaction. The name is docName plus the first free "-N", counting up from
        /// 1. For example, if "Log-1" and "Log-2" already exist under the template node, the new
        /// node is "Log-3". Returns null after a rollback when the object insert or the node insert
        /// returns null. Any exception rolls back and is rethrown.
        /// </summary>
        public TreeNodeInfo CreateNewDocFromTemplate(TreeNodeInfo templateNodeInfo, TemplateDataInfo templateData, string strCat3Token, string docName, bool IsPartSummary, int userID)
        {
            // From here on, every provider call receives tran, so the object row and the node row
            // are committed or discarded together.
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, strCat3Token, 0, IsPartSummary, userID, tran);
                if (objData == null)
                {
                    tran.Rollback();
                    return null;
                }
                int result = 1;
                string strName = docName + "-" + result.ToString();
                // Probes under templateNodeInfo.ID, the parent the node is inserted into below, so
                // the uniqueness check and the insert use the same sibling list.
                while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, strName, tran, false))
                {
                    result++;
                    strName = docName + "-" + result.ToString();
                }
                // templateNodeInfo.ID is the parent, so the document becomes a child of the
                // template node itself.
                TreeNodeInfo info = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, templateNodeInfo.ID, true, strName, objData.ID, tran);
                if (info != null)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return info;
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// Creates count documents in one transaction, all or nothing. It commits only when exactly
        /// count nodes were inserted. If any insert returns null, the list is cleared, the
        /// transaction rolls back, errorEvent fires, and an empty list is returned. With count 0
        /// the loop never runs, 0 equals count, and an empty transaction commits. The three
        /// handlers are invoked without a null check, so callers must pass non-null delegates.
        /// </summary>
        public List<TreeNodeInfo> CreateNewDocFromTemplateBatch(TreeNodeInfo templateNodeInfo, TemplateDataInfo templateData, string strCat3Token, bool IsPartSummary, int userID, string docName, int count, EventHandler creatingEvent, EventHandler afterCreateEvent, EventHandler errorEvent)
        {
            List<TreeNodeInfo> lstInfo = new List<TreeNodeInfo>();
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                // initID is set once, outside the loop, so each document's name search resumes
                // from the last suffix used instead of restarting at 1.
                int initID = 1;
                for (int i = 1; i <= count; i++)
                {
                    ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, strCat3Token, 0, IsPartSummary, userID, tran);
                    if (objData == null)
                    {
                        // Clearing the list makes the Count check below fail, which sends the
                        // batch to rollback and errorEvent.
                        lstInfo.Clear();
                        break;
                    }
                    string strName = docName + "-" + initID.ToString();
                    while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, strName, tran, false))
                    {
                        initID++;
                        strName = docName + "-" + initID.ToString();
                    }
                    TreeNodeInfo partInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, templateNodeInfo.ID, true, strName, objData.ID, tran);
                    if (partInfo != null)
                    {
                        lstInfo.Add(partInfo);
                        // Fires once per inserted node, before the commit, with a null sender and
                        // empty args. It suits progress reporting, not confirmation that data was
                        // saved.
                        creatingEvent(null, EventArgs.Empty);
                    }
                    else
                    {
                        lstInfo.Clear();
                        break;
                    }
                }
                // This count comparison is the only commit decision. A break above always leaves
                // the list empty, so it never equals a positive count.
                if (lstInfo.Count == count)
                {
                    tran.Commit();
                    afterCreateEvent(null, EventArgs.Empty);
                }
                else
                {
                    tran.Rollback();
                    lstInfo.Clear();
                    errorEvent(null, EventArgs.Empty);
                }
                return lstInfo;
            }
            catch
            {
                tran.Rollback();
                lstInfo.Clear();
                errorEvent(null, EventArgs.Empty);
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
        /// <summary>
        /// templateData is passed by ref, so a handler can replace or change the template for each
        /// tree node, based on that node's text, before the object is inserted.
        /// </summary>
        public delegate void MyEventHandler(ref TemplateDataInfo templateData, string strInValue, bool removeExample, bool autoFillRandom);
        /// <summary>
        /// Mirrors a Windows Forms tree in one transaction. A top-level node tagged "part" becomes
        /// a document under the template node. A node tagged "folder" becomes a new folder under
        /// the template node, and each of its direct children becomes a document inside it. Other
        /// tags and deeper levels are skipped. Folders are added to the result too, so count must
        /// cover them. For example, one part plus one folder holding two children needs count 4. A
        /// null Tag throws NullReferenceException, which rolls back.
        /// </summary>
        public List<TreeNodeInfo> CreateNewDocFromTemplateBatchWithInName(TreeNodeInfo templateNodeInfo, TemplateDataInfo templateData, bool IsPartSummary, int userID, global::System.Windows.Forms.TreeNodeCollection nodes, int count, bool removeExample, bool autoFillRandom, MyEventHandler beforeCreateEvent, EventHandler creatingEvent, EventHandler afterCreateEvent, EventHandler errorEvent)
        {
            List<TreeNodeInfo> lstInfo = new List<TreeNodeInfo>();
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                foreach (global::System.Windows.Forms.TreeNode subNode in nodes)
                {
                    if (subNode.Tag.ToString() == "part")
                    {
                        // Runs before the Cat3 token is read, so the token and the inserted object
                        // reflect whatever the handler set on templateData for this node's text.
                        beforeCreateEvent(ref templateData, subNode.Text, removeExample, autoFillRandom);
                        // The Cat3 token is resolved through
                        // DataProvider.System.DataBase.Instance, a separate provider from this
                        // project database, and outside tran.
                        string strCat3Token = DataProvider.System.DataBase.Instance.Cat3DictProvider.GetTokenByID(templateData.Cat3ID);
                        ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, strCat3Token, 0, IsPartSummary, userID, tran);
                        if (objData == null)
                        {
                            lstInfo.Clear();
                            break;
                        }
                        // Tries the bare node text first and appends "-1", "-2" and so on only on
                        // a collision. For example, if "Beam" exists, the node becomes "Beam-1".
                        // Here the last Exists argument is true, where the other name searches
                        // pass false.
                        string strName = subNode.Text;
                        int initID = 0;
                        while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, strName, tran, true))
                        {
                            initID++;
                            strName = subNode.Text + "-" + initID.ToString();
                        }
                        TreeNodeInfo partInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, templateNodeInfo.ID, true, strName, objData.ID, tran);
                        if (partInfo != null)
                        {
                            lstInfo.Add(partInfo);
                            creatingEvent(null, EventArgs.Empty);
                        }
                        else
                        {
                            lstInfo.Clear();
                            break;
                        }
                    }
                    else if (subNode.Tag.ToString() == "folder")
                    {
                        // The folder is added to the result without a null check, and its name is
                        // not probed for uniqueness here.
                        TreeNodeInfo folderInfo = TreeNodeProvider.CreateNewFolder(templateNodeInfo, subNode.Text, false, tran);
                        lstInfo.Add(folderInfo);
                        foreach (global::System.Windows.Forms.TreeNode nd in subNode.Nodes)
                        {
                            beforeCreateEvent(ref templateData, nd.Text, removeExample, autoFillRandom);
                            string strCat3Token = DataProvider.System.DataBase.Instance.Cat3DictProvider.GetTokenByID(templateData.Cat3ID);
                            ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, strCat3Token, 0, IsPartSummary, userID, tran);
                            if (objData == null)
                            {
                                lstInfo.Clear();
                                // Inside a folder, a failure throws instead of breaking. The catch
                                // block then rolls back, fires errorEvent and rethrows to the
                                // caller. A top-level failure, by contrast, returns an empty list
                                // after errorEvent.
                                throw new Exception("");
                            }
                            string strName = nd.Text;
                            int initID = 0;
                            // Uniqueness is checked among the folder's own children, matching the
                            // folderInfo.ID parent used in the insert.
                            while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, folderInfo.ID, strName, tran, true))
                            {
                                initID++;
                                strName = nd.Text + "-" + initID.ToString();
                            }
                            TreeNodeInfo partInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, folderInfo.ID, true, strName, objData.ID, tran);
                            if (partInfo != null)
                            {
                                lstInfo.Add(partInfo);
                                creatingEvent(null, EventArgs.Empty);
                            }
                            else
                            {
                                lstInfo.Clear();
                                throw new Exception("");
                            }
                        }
                    }
                }
                if (lstInfo.Count == count)
                {
                    tran.Commit();
                    afterCreateEvent(null, EventArgs.Empty);
                }
                else
                {
                    tran.Rollback();
                    lstInfo.Clear();
                    errorEvent(null, EventArgs.Empty);
                }
                return lstInfo;
            }
            catch
            {
                tran.Rollback();
                lstInfo.Clear();
                errorEvent(null, EventArgs.Empty);
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// Copies objData into a new object row, with false passed for the summary flag, and adds
        /// it as a UserDocument node. With isroot set, the node goes at parent id 0. TreeID still
        /// comes from parentNodeInfo, so parentNodeInfo must be non-null even then. Returns null
        /// after a rollback if the node insert returns null.
        /// </summary>
        public TreeNodeInfo InsertUserDocument(TreeNodeInfo parentNodeInfo, ObjectDataInfo objData, int imageID, int userID, bool isroot)
        {
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                int parentId = parentNodeInfo.ID;
                if (isroot)
                {
                    parentId = 0;
                }

                ObjectDataInfo newObj = ObjectProvider.InsertObject(objData, false, userID, tran);
                // The suffix is found by probing "Name-N", while the stored name adds a "user-"
                // prefix. For example, with Name "Log" and "Log-1" present, the probe stops at 2
                // and the node is named "user-Log-2".
                int outInt = 1;
                string nodeName = objData.Name + "-" + outInt.ToString();
                while (TreeNodeProvider.Exists(parentNodeInfo.TreeID, parentId, nodeName, tran, false))
                {
                    outInt++;
                    nodeName = objData.Name + "-" + outInt.ToString();
                }
                string strName = "user-" + objData.Name + "-" + outInt.ToString();

                // The sequence number is taken inside the same transaction, just before the
                // insert, so the node is placed after the parent's current last child.
                int newSeqNo = TreeNodeProvider.GetNextSeqNo(parentId, true, tran);

                // Template id, template unique id, path, tag, BHSet and Memo are left empty for
                // user documents.
                TreeNodeInfo nodeInfo = TreeNodeProvider.InsertTreeNode(parentNodeInfo.TreeID, parentId, newSeqNo, (int)TreeNodeTypeEnum.File, imageID, strName, null, 0, newObj.ID, null, null, null, null, tran);
                if (nodeInfo != null)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return nodeInfo;
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// Duplicates a document as a sibling of srcNodeInfo. It copies the object row, keeping the
        /// source's IsPartSummary flag, and every attachment row, then inserts a node under the
        /// same parent with a renumbered name. All steps share one transaction. Returns null after
        /// a rollback when the object copy or the node insert returns null.
        /// </summary>
        public TreeNodeInfo CopyDocument(TreeNodeInfo srcNodeInfo, int userID)
        {
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo srcObjData = ObjectProvider.GetObjectDataInfoByID(srcNodeInfo.ObjectID, tran);
                ObjectDataInfo newObjData = ObjectProvider.InsertObject(srcObjData, srcObjData.IsPartSummary, userID, tran);
                if (newObjData == null)
                {
                    tran.Rollback();
                    return null;
                }

                // Attachments are read from the source object id and written under the new object
                // id, keeping each Col, Row, Sheet, TypeID and Data.
                List<ObjectAttachDataInfo> lstAttach = this.ObjectAttachProvider.GetAttachList(srcObjData.ID, tran);
                foreach (ObjectAttachDataInfo newAttachData in lstAttach)
                {
                    this.ObjectAttachProvider.Insert(newObjData.ID, newAttachData.Col, newAttachData.Row, newAttachData.Sheet, newAttachData.TypeID, newAttachData.Data, tran);
                }

                // Strips a trailing "-digits" from the source name so renumbering starts from the
                // base name. For example, "Doc-3" becomes "Doc", and "Doc-" also becomes "Doc".
                // When any character after the last '-' is not a digit, "-1" is appended instead:
                // "A-b" becomes "A-b-1", and the final name then gains another suffix. A name with
                // no '-' is left as it is.
                int outInt = 1;
                string nodeName = srcNodeInfo.NodeName;
                int lastIndex = nodeName.LastIndexOf('-');
                if (lastIndex > -1)
                {
                    lastIndex++;
                    while (lastIndex < nodeName.Length)
                    {
                        if (!Char.IsDigit(nodeName[lastIndex]))
                        {
                            nodeName = nodeName + "-" + outInt.ToString();
                            break;
                        }
                        lastIndex++;
                    }
                    // Reached with lastIndex at the end only when every character after the dash
                    // was a digit. After an append, lastIndex points inside the longer string, so
                    // nothing is removed.
                    if (lastIndex >= nodeName.Length)
                    {
                        nodeName = nodeName.Remove(nodeName.LastIndexOf('-'));
                    }
                }

                // A leading "[...]" category prefix is dropped for the probe only. For example,
                // "[Steel]Sum" is probed as "Sum-N", while the new node keeps the prefix:
                // "[Steel]Sum-N".
                int initPos = nodeName.IndexOf("]");
                string orgName = nodeName;
                if (orgName.StartsWith("[") && initPos > -1)
                {
                    initPos++;
                    orgName = orgName.Substring(initPos, orgName.Length - initPos);
                }

                string strSuffix = orgName + "-" + outInt.ToString();
                // Finds the first free N among siblings, starting at 1. For example, if "Doc-1"
                // through "Doc-3" exist, outInt ends at 4 and the copy is "Doc-4".
                while (TreeNodeProvider.Exists(srcNodeInfo.TreeID, srcNodeInfo.ParentID, strSuffix, tran, false))
                {
                    outInt++;
                    strSuffix = orgName + "-" + outInt.ToString();
                }

                string strName = nodeName + "-" + outInt.ToString();
                // The copy is inserted under the source's ParentID. The third argument is false
                // here, where template creation passes true.
                TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertDocumentTreeNode(srcNodeInfo, srcNodeInfo.ParentID, false, strName, newObjData.ID, tran);
                if (newNodeInfo != null)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return newNodeInfo;
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// Static, so every DataBase instance shares it. BeginTransaction sets it, Commit and
        /// Rollback reset it to null, and only CreateSummaryDocT reads it.
        /// </summary>
        internal static CNBUILDER.DA.MYDBTransaction TRANSACTION;
        /// <summary>
        /// Same naming and insert logic as CreateSummaryDoc, but it never opens the connection or
        /// ends a transaction. Everything runs in the static TRANSACTION, so BeginTransaction must
        /// be called first. When the object insert returns null, it returns null without a
        /// rollback, and the caller decides whether to commit or roll back.
        /// </summary>
        public TreeNodeInfo CreateSummaryDocT(string templateUniqueID, int templateId, int iParentID, ObjectDataInfo objData, string strCatName, string docName, int userID, bool forwardSeqNo)
        {
            ObjectDataInfo newObjData = ObjectProvider.InsertObject(objData, true, userID, TRANSACTION);
            if (newObjData == null)
            {
                return null;
            }

            int outInt = 1;
            string nodeName = docName + "-" + outInt.ToString();
            // Probes in tree 1, the fixed tree id these summary methods use, under iParentID with
            // the unprefixed name.
            while (TreeNodeProvider.Exists(1, iParentID, nodeName, TRANSACTION, false))
            {
                outInt++;
                nodeName = docName + "-" + outInt.ToString();
            }
            // The category prefix is added after the uniqueness probe. For example, docName "Sum"
            // with "Sum-1" free and strCatName "Steel" gives "[Steel]Sum-1". A null strCatName
            // leaves the name unprefixed.
            if (strCatName != null)
            {
                nodeName = "[" + strCatName + "]" + nodeName;
            }
            TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertSummaryTreeNode(templateUniqueID, templateId, iParentID, nodeName, newObjData.ID, forwardSeqNo, TRANSACTION);
            return newNodeInfo;
        }
        /// <summary>
        /// Self-contained form of CreateSummaryDocT. It opens the connection, inserts a summary
        /// object (true is passed as the summary flag), finds a free "docName-N" in tree 1 under
        /// iParentID, adds the optional "[strCatName]" prefix, and commits only if the summary node
        /// is inserted. Otherwise it rolls back and returns null. Exceptions roll back and are
        /// rethrown.
        /// </summary>
        public TreeNodeInfo CreateSummaryDoc(string templateUniqueID, int templateId, int iParentID, ObjectDataInfo objData, string strCatName, string docName, int userID, bool forwardSeqNo)
        {
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo newObjData = ObjectProvider.InsertObject(objData, true, userID, tran);
                if (newObjData == null)
                {
                    tran.Rollback();
                    return null;
                }

                int outInt = 1;
                string nodeName = docName + "-" + outInt.ToString();
                while (TreeNodeProvider.Exists(1, iParentID, nodeName, tran, false))
                {
                    outInt++;
                    nodeName = docName + "-" + outInt.ToString();
                }
                if (strCatName != null)
                {
                    nodeName = "[" + strCatName + "]" + nodeName;
                }
                TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertSummaryTreeNode(templateUniqueID, templateId, iParentID, nodeName, newObjData.ID, forwardSeqNo, tran);
                if (newNodeInfo != null)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return newNodeInfo;
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
        /// <summary>
        /// Overload that passes s_flag on to InsertObject and never adds a category prefix. Apart
        /// from that it follows the same open, insert, probe, commit-or-rollback sequence as the
        /// overload above.
        /// </summary>
        public TreeNodeInfo CreateSummaryDoc(string templateUniqueID, int templateId, int iParentID, ObjectDataInfo objData, string docName, int userID, bool forwardSeqNo, int s_flag)
        {
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                ObjectDataInfo newObjData = ObjectProvider.InsertObject(objData, true, userID, s_flag, tran);
                if (newObjData == null)
                {
                    tran.Rollback();
                    return null;
                }

                int outInt = 1;
                string nodeName = docName + "-" + outInt.ToString();
                while (TreeNodeProvider.Exists(1, iParentID, nodeName, tran, false))
                {
                    outInt++;
                    nodeName = docName + "-" + outInt.ToString();
                }

                TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertSummaryTreeNode(templateUniqueID, templateId, iParentID, nodeName, newObjData.ID, forwardSeqNo, tran);
                if (newNodeInfo != null)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return newNodeInfo;
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// Builds a DataSet whose "TableList" table holds the mydb_master rows of every table
        /// except mydb_sequence and ObjectAttach. It then adds one DataTable per listed table,
        /// named after it.
        /// </summary>
        public DataSet GetTables()
        {
            DataSet ds = new DataSet();

            DataTable dt1 = m_DB.DataTable("select * from mydb_master where type='table' and not tbl_name='mydb_sequence' and not name='ObjectAttach'");
            dt1.TableName = "TableList";
            ds.Tables.Add(dt1);

            foreach (DataRow dr in dt1.Rows)
            {
                string tableName = dr["tbl_name"].ToString();
                string sqlstr = null;
                // TreeNode and Object are matched without regard to case and read with "where
                // 1=0", so their DataTables carry columns but no rows. Every other table is read
                // in full.
                if (tableName.ToLower() == "treenode" || tableName.ToLower() == "object")
                {
                    sqlstr = "select * from " + tableName + " where 1=0";
                }
                else
                {
                    sqlstr = "select * from " + tableName;
                }
                DataTable dt2 = m_DB.DataTable(sqlstr);
                dt2.TableName = tableName;
                ds.Tables.Add(dt2);
            }

            // Marks every loaded row as Unchanged, so GetChanges on the returned set yields
            // nothing until the caller edits it.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Returns only the layouts of TreeNode, Object, ObjectAttach and RawObject. Every
        /// DataTable is read with "where 1=0", so it has columns and no rows, and "TableList" holds
        /// their mydb_master rows. A table the file lacks is simply absent from the set.
        /// </summary>
        public DataSet GetExportDataSet()
        {
            DataSet ds = new DataSet();

            DataTable dt1 = m_DB.DataTable("select * from mydb_master where type='table' and (tbl_name='TreeNode' or tbl_name='Object' or name='ObjectAttach' or name='RawObject')");
            dt1.TableName = "TableList";
            ds.Tables.Add(dt1);

            foreach (DataRow dr in dt1.Rows)
            {
                string tableName = dr["tbl_name"].ToString();
                string sqlstr = "select * from " + tableName + " where 1=0";
                DataTable dt2 = m_DB.DataTable(sqlstr);
                dt2.TableName = tableName;
                ds.Tables.Add(dt2);
            }

            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Brings an older project file up to the current schema, one independent step at a time,
        /// without a transaction. Each step first checks whether its table or column exists, so
        /// running it again changes nothing. log stays null when nothing was added; each step adds
        /// its own line to it. It always returns true, and an exception from ExecuteSql propagates
        /// to the caller.
        /// </summary>
        public bool UpgradeDataBase(out string log)
        {
            log = null;
            // Table existence is read as a count from mydb_master and compared as the string "0".
            string sqlstr = "select count(*) from mydb_master where type='table' and name='ObjectAttach'";
            string existAttach = m_DB.ExecuteScalar(sqlstr).ToString();
            if (existAttach == "0")
            {
                // The primary key allows at most one attachment per object, sheet, row and column.
                sqlstr = "create table ObjectAttach (ObjectID integer not null,Col integer not null,Row integer not null,Sheet integer not null,TypeID integer not null,Data blob,Primary Key(ObjectID, Col, Row, Sheet))";
                m_DB.ExecuteSql(sqlstr);
                log += "升级工程库文件：" + this.ProjectFile + "；添加ObjectAttach表。\r\n";
            }

            sqlstr = "select count(*) from mydb_master where type='table' and name='RawObject'";
            string existRaw = m_DB.ExecuteScalar(sqlstr).ToString();
            if (existRaw == "0")
            {
                // Keyed by ID and Sheet, so each ID holds at most one row per sheet.
                sqlstr = "create table RawObject(ID integer not null,Sheet integer not null,ObjectID integer not null,TemplateID integer not null, Primary Key(ID,Sheet))";
                m_DB.ExecuteSql(sqlstr);
                log += "升级工程库文件：" + this.ProjectFile + "；添加RawObject表。\r\n";
            }

            // Columns are probed by selecting them for id=0. Any exception from the probe is taken
            // to mean the column is missing and leads to the matching alter table.
            try
            {
                m_DB.ExecuteScalar("select BHSet from TreeNode where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table TreeNode add column BHSet varchar(256)");
                log += "升级工程库文件：" + this.ProjectFile + "；修改TreeNode表，增加BHSet字段。\r\n";
            }

            try
            {
                m_DB.ExecuteScalar("select Memo from TreeNode where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table TreeNode add column Memo varchar(1024)");
                log += "升级工程库文件：" + this.ProjectFile + "；修改TreeNode表，增加Memo字段。\r\n";
            }

            try
            {
                m_DB.ExecuteScalar("select Is50300 from Object where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table Object add column Is50300 bit");
                log += "升级工程库文件：" + this.ProjectFile + "；修改Object表，增加Is50300字段。\r\n";
            }

            try
            {
                m_DB.ExecuteScalar("select Cat4ID from Object where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table Object add column Cat4ID integer");
                log += "升级工程库文件：" + this.ProjectFile + "；修改Object表，增加Cat4ID字段。\r\n";
            }

            try
            {
                m_DB.ExecuteScalar("select Cat3Token from Object where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table Object add column Cat3Token varchar(64)");
                log += "升级工程库文件：" + this.ProjectFile + "；修改Object表，增加Cat3Token字段。\r\n";
            }

            try
            {
                m_DB.ExecuteScalar("select S_Flag from Object where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table Object add column S_Flag integer");
                log += "升级工程库文件：" + this.ProjectFile + "；修改Object表，增加S_Flag字段。\r\n";
            }

            try
            {
                // Runs only while ProjectInfoDict has no NewToken column, so the mapping and
                // inserts below happen once per file. It adds the column, gives each existing row
                // with a listed old token its new token, then appends entries that have a name and
                // a new token but no old token.
                m_DB.ExecuteScalar("select newtoken from projectinfodict where id=0");
            }
            catch
            {
                m_DB.ExecuteSql("alter table ProjectInfoDict add column NewToken varchar(32)");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-JDZCH' where token='XM0'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-GCXMMC' where token='XM1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-DWGCMC' where token='XM2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-BZ' where token='XM3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-JGLX' where token='XM4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-ZDLX' where token='XM5'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-MJ' where token='XM6'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-CS' where token='XM7'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-ZJ' where token='XM8'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-KGRQ' where token='XM9'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XM-JGRQ' where token='XM10'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JD-DW' where token='JD1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JD-JDY' where token='JD2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JS-DW' where token='JS1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JS-FR' where token='JS2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JS-XMFZR' where token='JS3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JS-JSFZR' where token='JS4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='KC-DW' where token='KC1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='KC-FR' where token='KC2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='KC-XMFZR' where token='KC3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='KC-JSFZR' where token='KC4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SJ-DW' where token='SJ1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SJ-FR' where token='SJ2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SJ-XMFZR' where token='SJ3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SJ-JSFZR' where token='SJ4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JL-DW' where token='JL1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JL-FR' where token='JL2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JL-XMFZR' where token='JL3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JL-ZJL' where token='JL4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='JL-ZYJL' where token='JL5'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SG-DW' where token='SG1'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='SG-FR' where token='SG2'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-JSFZR' where token='SG3'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-JL' where token='SG4'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-FZR' where token='SG5'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-ZLBMFZR' where token='SG6'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-ZLJCY' where token='SG7'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-GZ' where token='SG8'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-SYY' where token='SG9'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-BZZ' where token='SG10'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='FB-DW' where token='SG11'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='FB-JL' where token='SG12'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='FB-JSFZR' where token='SG13'");
                m_DB.ExecuteSql("update ProjectInfoDict set newtoken='XMB-JSBMFZR' where token='SG14'");
                // These rows are inserted with only name and newtoken set, so lookups by the old
                // token column will not find them.
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:批准文号','XM-PZWH')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:施工许可证号','XM-SGXKZH')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:报监日期','XM-BJRQ')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:工程地址','XM-GCDZ')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:工程类别','XM-GCLB')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:工程类型','XM-GCLX')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:投资类型','XM-TZLX')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:基础类型','XM-JCLX')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:所属地区','XM-SSDQ')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:高度','XM-GD')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:备案日期','XM-BARQ')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:备案编号','XM-BABH')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目信息:档案编号','XM-DABH')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('检测单位:名称','JC-DW')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('检测单位:试验人员','JC-SY')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('检测单位:审核人员','JC-SH')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('施工单位:技术负责人(总工程师)','SG-JSFZR')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('项目部:施工员','XMB-SGY')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('分包单位:法人(代表)','FB-FR')");
                m_DB.ExecuteSql("insert into ProjectInfoDict(name,newtoken) values('分包单位:(专业)质量检查员','FB-ZLJCY')");
                log += "升级工程库文件：" + this.ProjectFile + "；修改ProjectInfoDict表，增加NewToken字段。\r\n";
            }

            return true;
        }

        /// <summary>
        /// 对工程树节点进行复制
        /// </summary>
        /// <param name="fromNodes">源节点</param>
        /// <param name="toNode">目标节点的父节点</param>
        /// <returns>复制后的节点信息</returns>
        public List<TNodeInfo> Copy(List<TNodeInfo> fromNodes, TreeNodeInfo toNode, int userid)
        {
            // Runs the recursive copy below in one transaction. Any exception is caught, rolled
            // back and not rethrown, and an empty list is returned.
            List<TNodeInfo> lstNewNodesInfo = new List<TNodeInfo>();
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                Copy(fromNodes, toNode, lstNewNodesInfo, userid, tran);
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                lstNewNodesInfo.Clear();
            }
            finally
            {
                m_DB.Connection.Close();
            }
            return lstNewNodesInfo;
        }

        /// <summary>
        /// Depth-first copy. For each source node it picks a free name under toNode, appends the
        /// node after the current last child, and copies the object row and its attachments when
        /// ObjectID is above 0. Nodes without an object keep their ObjectID as it is. It then
        /// inserts the node in tree 1 and recurses into the node's children, using the new node as
        /// their parent.
        /// </summary>
        private void Copy(List<TNodeInfo> fromNodes, TreeNodeInfo toNode, List<TNodeInfo> lstNewNodesInfo, int userID, MYDBTransaction tran)
        {
            foreach (TNodeInfo info in fromNodes)
            {
                // The name comes from GetNextNewNodeName, not the "-N" probing loops used
                // elsewhere, and it is checked only against toNode's children.
                string newName = TreeNodeProvider.GetNextNewNodeName(info.NodeName, toNode.ID, tran);

                int parentID = toNode.ID;
                int seqno = TreeNodeProvider.GetNextSeqNo(parentID, true, tran);

                int newObjID = info.ObjectID;
                if (info.ObjectID > 0)
                {
                    ObjectDataInfo objInfo = ObjectProvider.GetObjectDataInfoByID(info.ObjectID, tran);
                    ObjectDataInfo newObjInfo = ObjectProvider.InsertObject(objInfo, objInfo.IsPartSummary, userID, tran);
                    if (newObjInfo == null)
                    {
                        // The exception unwinds every level of recursion up to the public Copy,
                        // which rolls back the whole copy.
                        throw new Exception("复制数据出错！");
                    }
                    List<ObjectAttachDataInfo> lstAttach = this.ObjectAttachProvider.GetAttachList(objInfo.ID, tran);
                    foreach (ObjectAttachDataInfo attachInfo in lstAttach)
                    {
                        this.ObjectAttachProvider.Insert(newObjInfo.ID, attachInfo.Col, attachInfo.Row, attachInfo.Sheet, attachInfo.TypeID, attachInfo.Data, tran);
                    }
                    newObjID = newObjInfo.ID;
                }

                // Tree id 1 is used rather than the source's own tree. Template ids, path, tag,
                // BHSet and Memo are carried over unchanged.
                TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertTreeNode(1, parentID, seqno, info.TreeNodeTypeID, info.ImageID, newName, info.TemplateUniqueID, info.TemplateID, newObjID, info.Path, info.NodeTag, info.BHSet, info.Memo, tran);

                // When the insert returns null, this node and its whole subtree are skipped
                // without an error.
                if (newNodeInfo != null)
                {
                    TNodeInfo newTNodeInfo = new TNodeInfo(newNodeInfo);
                    lstNewNodesInfo.Add(newTNodeInfo);
                    Copy(info.Nodes, newNodeInfo, newTNodeInfo.Nodes, userID, tran);
                }

            }
        }

        /// <summary>
        /// Imports an exported node tree under parentID in one transaction. Unlike Copy, any
        /// exception is rolled back and rethrown, so nothing is saved partly.
        /// </summary>
        public List<TNodeInfo> Import(List<TNodeInfo> lstImport, DataTable dtObject, DataTable dtObjectAttach, DataTable dtRawObject, int userID, int parentID, bool isRewrite)
        {
            List<TNodeInfo> result = new List<TNodeInfo>();
            m_DB.Connection.Open();
            MYDBTransaction tran = m_DB.Connection.BeginTransaction();
            try
            {
                result = Import(lstImport, dtObject, dtObjectAttach, dtRawObject, userID, parentID, isRewrite, tran);
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
            return result;
        }

        /// <summary>
        /// Walks the imported nodes by name. An existing sibling with the same name is reused. With
        /// isRewrite, its object data, attachments and raw rows are replaced from the tables. Any
        /// other node is inserted fresh under its original name, with its object, attachments and
        /// raw rows copied under a new object id. The method then recurses into children in both
        /// cases. Only nodes inserted at this level are added to lstNewNodesInfo.
        /// </summary>
        private List<TNodeInfo> Import(List<TNodeInfo> lstImport, DataTable dtObject, DataTable dtObjectAttach, DataTable dtRawObject, int userID, int parentID, bool isRewrite, MYDBTransaction tran)
        {
            List<TNodeInfo> lstNewNodesInfo = new List<TNodeInfo>();
            foreach (TNodeInfo info in lstImport)
            {
                if (TreeNodeProvider.Exists(1, parentID, info.NodeName, tran, true))
                {
                    TreeNodeInfo newNodeInfo = TreeNodeProvider.GetTreeNodeInfoByName(parentID, info.NodeName, tran);
                    if (isRewrite)
                    {
                        if (info.ObjectID > 0)
                        {
                            ObjectDataInfo objInfo = null;
                            // dtObject is searched by the exported object id. The DataTable.Select
                            // filter is built by joining that integer to "ID=".
                            DataRow[] objectRows = dtObject.Select("ID=" + info.ObjectID);
                            if (objectRows.Length > 0)
                            {
                                objInfo = Parser.ParseFromDataRow<ObjectDataInfo>(objectRows[0]);
                            }
                            // Nothing is written when the existing node has no object, even if the
                            // imported node has one.
                            if (newNodeInfo.ObjectID > 0)
                            {
                                if (objInfo != null)
                                {
                                    ObjectProvider.SaveIncData(newNodeInfo.ObjectID, objInfo.Inc, tran);
                                    ObjectProvider.SaveObjectData(newNodeInfo.ObjectID, objInfo.Data, tran);
                                }
                                // Existing attachments are deleted before the imported ones are
                                // inserted. This leaves no stale cells behind and avoids clashes
                                // on the ObjectID, Col, Row, Sheet key.
                                this.ObjectAttachProvider.Delete(newNodeInfo.ObjectID, tran);
                                DataRow[] attachRows = dtObjectAttach.Select("ObjectID=" + info.ObjectID.ToString());
                                foreach (DataRow drAttach in attachRows)
                                {
                                    ObjectAttachDataInfo attachInfo = Parser.ParseFromDataRow<ObjectAttachDataInfo>(drAttach);
                                    if (attachInfo != null)
                                    {
                                        this.ObjectAttachProvider.Insert(newNodeInfo.ObjectID, attachInfo.Col, attachInfo.Row, attachInfo.Sheet, attachInfo.TypeID, attachInfo.Data, tran);
                                    }
                                }
                                this.RawObjectProvider.Delete(newNodeInfo.ObjectID, tran);
                                // Raw rows are found by their ID column equal to the exported
                                // object id and are written under the existing node's object id.
                                DataRow[] rawRows = dtRawObject.Select("ID=" + info.ObjectID.ToString());
                                foreach (DataRow drRaw in rawRows)
                                {
                                    RawObjectDataInfo rawInfo = Parser.ParseFromDataRow<RawObjectDataInfo>(drRaw);
                                    if (rawInfo != null)
                                    {
                                        this.RawObjectProvider.Insert(newNodeInfo.ObjectID, rawInfo.Sheet, rawInfo.TemplateID, rawInfo.Data, rawInfo.Inc, tran);
                                    }
                                }
                            }
                        }
                        TNodeInfo newTNodeInfo = new TNodeInfo(newNodeInfo);
                        newTNodeInfo.Nodes.AddRange(Import(info.Nodes, dtObject, dtObjectAttach, dtRawObject, userID, newNodeInfo.ID, isRewrite, tran));
                    }
                    else
                    {
                        TNodeInfo newTNodeInfo = new TNodeInfo(newNodeInfo);
                        newTNodeInfo.Nodes.AddRange(Import(info.Nodes, dtObject, dtObjectAttach, dtRawObject, userID, newNodeInfo.ID, isRewrite, tran));
                    }
                }
                else
                {
                    int seqno = TreeNodeProvider.GetNextSeqNo(parentID, true, tran);

                    // When dtObject has no row for this id (for example a folder with ObjectID 0),
                    // newObjID keeps the exported value and no object, attachment or raw rows are
                    // written.
                    int newObjID = info.ObjectID;
                    DataRow[] objectRows = dtObject.Select("ID=" + info.ObjectID);
                    if (objectRows.Length > 0)
                    {
                        ObjectDataInfo objInfo = Parser.ParseFromDataRow<ObjectDataInfo>(objectRows[0]);
                        ObjectDataInfo newObjInfo = ObjectProvider.InsertObject(objInfo, objInfo.IsPartSummary, userID, tran);
                        newObjID = newObjInfo.ID;
                        DataRow[] attachRows = dtObjectAttach.Select("ObjectID=" + info.ObjectID.ToString());
                        foreach (DataRow drAttach in attachRows)
                        {
                            ObjectAttachDataInfo attachInfo = Parser.ParseFromDataRow<ObjectAttachDataInfo>(drAttach);
                            if (attachInfo != null)
                            {
                                this.ObjectAttachProvider.Insert(newObjID, attachInfo.Col, attachInfo.Row, attachInfo.Sheet, attachInfo.TypeID, attachInfo.Data, tran);
                            }
                        }
                        DataRow[] rawRows = dtRawObject.Select("ID=" + info.ObjectID.ToString());
                        foreach (DataRow drRaw in rawRows)
                        {
                            RawObjectDataInfo rawInfo = Parser.ParseFromDataRow<RawObjectDataInfo>(drRaw);
                            if (rawInfo != null)
                            {
                                this.RawObjectProvider.Insert(newObjID, rawInfo.Sheet, rawInfo.TemplateID, rawInfo.Data, rawInfo.Inc, tran);
                            }
                        }
                    }

                    // The original name is kept unchanged, because the Exists check above found no
                    // sibling with that name under parentID.
                    TreeNodeInfo newNodeInfo = TreeNodeProvider.InsertTreeNode(1, parentID, seqno, info.TreeNodeTypeID, info.ImageID, info.NodeName, info.TemplateUniqueID, info.TemplateID, newObjID, info.Path, info.NodeTag, info.BHSet, info.Memo, tran);

                    TNodeInfo newTNodeInfo = new TNodeInfo(newNodeInfo);
                    lstNewNodesInfo.Add(newTNodeInfo);
                    newTNodeInfo.Nodes.AddRange(Import(info.Nodes, dtObject, dtObjectAttach, dtRawObject, userID, newNodeInfo.ID, isRewrite, tran));

                }
            }
            return lstNewNodesInfo;
        }

        /// <summary>
        /// Opens the shared connection and stores a new transaction in the static TRANSACTION for
        /// CreateSummaryDocT. The expected order is BeginTransaction, any number of
        /// CreateSummaryDocT calls, then Commit or Rollback, then EndTransaction.
        /// </summary>
        public void BeginTransaction()
        {
            m_DB.Connection.Open();
            TRANSACTION = m_DB.Connection.BeginTransaction();
        }
        /// <summary>
        /// Commits if a transaction is pending and then clears TRANSACTION in every case. The
        /// connection stays open until EndTransaction.
        /// </summary>
        public void Commit()
        {
            if (TRANSACTION != null)
            {
                TRANSACTION.Commit();
            }
            TRANSACTION = null;
        }
        /// <summary>
        /// Rolls back if a transaction is pending and clears TRANSACTION. Like Commit, it leaves
        /// the connection open.
        /// </summary>
        public void Rollback()
        {
            if (TRANSACTION != null)
            {
                TRANSACTION.Rollback();
            }
            TRANSACTION = null;
        }
        /// <summary>
        /// Only closes the connection and leaves TRANSACTION untouched, so Commit or Rollback
        /// should run first to clear it.
        /// </summary>
        public void EndTransaction()
        {
            m_DB.Connection.Close();
        }
    }
}
