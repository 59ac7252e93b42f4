/*
 * Reads and writes rows of the treenode table through the DBHelper, which must be assigned after
 * construction, and builds every statement as formatted SQL text with names passed through
 * Parser.PrepareParamater and often Parser.SBC2DBC. Sibling order is kept in seqno: a new node
 * gets the number after the largest, or before the smallest, of its parent's children, and the
 * recycle node is parked at 99999999 so that queries filtering seqno<99999999 leave it out.
 * Inserts find the new row by comparing the table's largest rowid before and after the write, then
 * read that node back. Multi-step edits open the shared connection, run in one MYDBTransaction,
 * then commit or roll back and close the connection. Methods ending in T run inside
 * DataBase.TRANSACTION instead, and the internal overloads take the caller's transaction.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data;
using CNBUILDER.DA;
using Informant.DataProvider;
using System.Collections.Generic;
using Informant.DataProvider.Tree;
using Informant.DataProvider.System;


namespace Informant.DataProvider.Project.Tree
{
    /// <summary>
    /// 节点提供者
    /// </summary>
    public partial class TreeNodeProvider
    {
        /// <summary>
        /// Deletes the stored data of a document object inside the same transaction when a node
        /// carrying an ObjectID is deleted; its only use here is in the batch delete.
        /// </summary>
        private RawObjectProvider rawObjProvider;

        /// <summary>
        /// Backing store of DBHelper. The constructor does not set it, so every querying method
        /// fails until the property is assigned; the batch methods also open and close its
        /// Connection directly.
        /// </summary>
        private DBHelper m_DB;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TreeNodeProvider(RawObjectProvider rawObjectProvider)
        {
            this.rawObjProvider = rawObjectProvider;
        }

        /// <summary>
        /// 数据库帮助类
        /// </summary>
        internal DBHelper DBHelper
        {
            // Internal, so only code in the same assembly can supply the helper.
            get { return this.m_DB; }
            set { this.m_DB = value; }
        }


        /// <summary>
        /// 获取树节点列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeNodeList(int iTreeID, bool includeRecycleNode)
        {
            // Both branches left-join object on objectid to add its Cat1ID, Cat2ID, Cat3ID and
            // Is50300 columns, which are null for nodes with no object. Ordering by parentid then
            // seqno keeps each parent's children together in display order. When
            // includeRecycleNode is false, the seqno<99999999 filter drops the recycle node
            // created by InsertRecycleNode.
            string sql = null;
            if (includeRecycleNode)
            {
                sql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID,b.Is50300 from treenode a left join object b on a.objectid=b.id where a.treeid={0} order by a.parentid,a.seqno", iTreeID);
            }
            else
            {
                sql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID,b.Is50300 from treenode a left join object b on a.objectid=b.id where a.treeid={0} and a.seqno<99999999 order by a.parentid,a.seqno", iTreeID);
            }

            DataTable dt = DBHelper.DataTable(sql);

            return dt;

        }

        public DataTable GetTreeNodeListByParentID( int iParentID )
        {
            // Returns every child row of the parent in any tree, with no seqno filter and no
            // ordering, so the recycle node is included when iParentID is 0.
            string sql = "select * from treenode where parentid=" + iParentID;

            return DBHelper.DataTable(sql);
        }

        /// <summary>
        /// 获取文档列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeNodeList(int iTreeID)
        {
            // Same tree filter as the other overload, but with no object join or ordering; the
            // seqno bound excludes the recycle node.
            string sql = "select * from treenode where treeid=" + iTreeID + 
                    " and seqno<99999999";

            DataTable dt = DBHelper.DataTable(sql);

            return dt;
        }

        /// <summary>
        /// 获取文档列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeNodeListForUpload(int iTreeID)
        {
            // Adds the object's CreateDate and LastModifyDate to each node row; both are null for
            // nodes whose objectid has no matching object row.
            string sql = "select a.*,b.CreateDate,b.LastModifyDate from treenode a left join object b on a.objectid=b.id " + 
                        "where a.treeid=" + iTreeID +
                        " and a.seqno<99999999";
            DataTable dt = DBHelper.DataTable(sql);

            return dt;
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="dtTreeNode"></param>
        public void InsertTreeNodeData(DataTable dtTreeNode)
        {
            // The always-false where clause returns no rows but yields a table with the treenode
            // schema. The given rows are merged into it, and the table is handed to
            // DBHelper.Update with the same select text.
            string strSql = "select * from treenode where (1=0)";

            DataTable dt = DBHelper.DataTable(strSql);

            dt.Merge(dtTreeNode);

            DBHelper.Update(dt, strSql);
        }

        /// <summary>
        /// 插入回收站节点
        /// </summary>
        /// <param name="iTreeID"></param>
        /// <param name="iImageID"></param>
        public void InsertRecycleNode( int iTreeID, int iImageID)
        {
            //判断回收站节点是否已经存在，如果不存在则创建一个
            if (!Exists(iTreeID, 0, "回收站", true))
            {
                // At this seqno the recycle node sorts after every ordinary sibling, and every
                // query with seqno<99999999 skips it, including GetNextSeqNo. The existence check
                // looks for the exact name, ignoring case, among the tree's root nodes, so any
                // root already carrying that name also prevents creation.
                int iSeqNO = 99999999;
                int iTreeNodeTypeID = 4;//回收站节点的类型代码为4
                int iParentID = 0;//回收站节点的父节点ID为0

                string strSql = string.Format(
                                "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename)" +
                                "values({0},{1},{2},{3},{4},'回收站') "
                                , iTreeID, iParentID, iSeqNO, iTreeNodeTypeID, iImageID);

                this.DBHelper.ExecuteSql(strSql);
            }
        }

        /// <summary>
        /// 获取下一个节点序号
        /// </summary>
        /// <returns></returns>
        public int GetNextSeqNo(int parentID, bool forward)
        {
            // Forward numbering goes after the largest sibling number and backward numbering goes
            // before the smallest; the recycle node is left out so it never pushes numbers toward
            // 99999999. Example: siblings 3, 5 and 8 give 9 forward and 2 backward. A parent with
            // no counted children gives 1 either way. Backward numbering reaches 0, and then
            // negative values, once the smallest sibling is 1.
            string strSql = null;
            if (forward)
            {
                strSql = string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }
            else
            {
                strSql = string.Format("select min(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }
             
            object obj = this.DBHelper.ExecuteScalar(strSql);

            if (obj == null || obj is DBNull )
            {
                return 1;
            }

            if (forward)
            {
                return Convert.ToInt32(obj) + 1;
            }
            return Convert.ToInt32(obj) - 1;
        }

        /// <summary>
        /// 获取下一个节点序号
        /// </summary>
        /// <returns></returns>
        public int GetNextSeqNo(int parentID, bool forward, DbTransaction trans)
        {
            // Same rule as the overload without a transaction, but the query runs inside trans, so
            // it sees inserts and moves made earlier in that transaction. trans is cast with as,
            // so a DbTransaction of another type arrives as null.
            string strSql = null;
            if (forward)
            {
                strSql = string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }
            else
            {
                strSql = string.Format("select min(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }

            object obj = this.DBHelper.ExecuteScalar(strSql, trans as MYDBTransaction);

            if (obj == null || obj is DBNull )
            {
                return 1;
            }

            if (forward)
            {
                return Convert.ToInt32(obj) + 1;
            }
            return Convert.ToInt32(obj) - 1;
        }


        /// <summary>
        /// 根据树节点ID获取树节点信息
        /// </summary>
        private TreeNodeInfo GetTreeNodeInfoByID(int id)
        {
            // Reads one node together with the object category columns; returns null when no row
            // has this id.
            string strSql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID,b.Is50300 from treenode a left join object b on a.objectid=b.id where a.id={0}", id);

            DataTable dt = DBHelper.DataTable(strSql);

            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TreeNodeInfo>(dt.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据树节点ID获取树节点信息
        /// </summary>
        private TreeNodeInfo GetTreeNodeInfoByID(int id, MYDBTransaction trans)
        {
            // Runs inside trans so that rows written earlier in the same transaction are visible.
            string strSql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID,b.Is50300 from treenode a left join object b on a.objectid=b.id where a.id={0}", id);

            DataTable dt = DBHelper.DataTable(strSql, trans);

            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TreeNodeInfo>(dt.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据节点名称查找树节点信息
        /// </summary>
        internal TreeNodeInfo GetTreeNodeInfoByName(int parentID, string strName, MYDBTransaction trans)
        {
            // Matches the name under the parent in any tree the way Exists does with matchWholeWord,
            // through SBC2DBC and upper case; when several siblings match, the first row returned
            // is used.
            string strSql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID,b.Is50300 from treenode a left join object b on a.objectid=b.id where a.parentid={0} and upper(a.nodename)='{1}'", parentID, PrepareText(Parser.SBC2DBC(strName)).ToUpper());

            DataTable dt = DBHelper.DataTable(strSql, trans);

            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TreeNodeInfo>(dt.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 处理拼接到SQL语句中的文本
        /// </summary>
        private static string PrepareText(string value)
        {
            // Null stays null instead of going to Parser.PrepareParamater; callers that wrap the
            // result in quotes therefore end up with empty quotes.
            if (value == null)
            {
                return null;
            }

            return Parser.PrepareParamater(value);
        }

        /// <summary>
        /// 获取树节点最大ID
        /// </summary>
        private int GetMaxID()
        {
            // Reads rowid, and the insert methods then use this value as a node id to read the new
            // row back. An empty table gives 0, so the first insert compares against 0.
            string strSql = "select max(rowid) from treenode";

            object obj = DBHelper.ExecuteScalar(strSql);

            if (obj == null || obj is DBNull)
            {
                return 0;
            }

            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// 获取树节点最大ID
        /// </summary>
        private int GetMaxID(MYDBTransaction trans)
        {
            // Transactional form, so that the before and after values both see the insert made in
            // the same transaction.
            string strSql = "select max(rowid) from treenode";

            object obj = DBHelper.ExecuteScalar(strSql, trans);

            if (obj == null || obj is DBNull)
            {
                return 0;
            }

            return Convert.ToInt32(obj);
        }

        /// <summary>
        /// 获取下一个新建文件夹名称
        /// </summary>
        /// <returns></returns>
        private string GetNextNewFolderName(int iTreeID, int iParentID)
        {
            // Tries the base name, then base-1, base-2 and so on, until no child of iParentID in
            // the tree has that name, ignoring case. Example: if the base name and base-1 both
            // exist, index ends at 2 and base-2 is returned.
            string foldername = "新建文件夹";

            int index = 0;

            while (this.Exists(iTreeID, iParentID, foldername, true))
            {
                index++;

                foldername = "新建文件夹-" + index.ToString();
            }

            return foldername;
        }

        /// <summary>
        /// 获取下一个新建文件夹名称
        /// </summary>
        /// <returns></returns>
        private string GetNextNewFolderName(int iTreeID, int iParentID, MYDBTransaction trans)
        {
            // Same search as the overload above, with each existence check run inside trans.
            string foldername = "新建文件夹";

            int index = 0;

            while (this.Exists(iTreeID, iParentID, foldername, trans, true))
            {
                index++;

                foldername = "新建文件夹-" + index.ToString();
            }

            return foldername;
        }

        /// <summary>
        /// 获取下一个新建模板模板节点名称
        /// </summary>
        /// <returns></returns>
        public string GetNextNewNodeName(string basename, int iParentID, MYDBTransaction trans)
        {
            // Always checks tree 1, whatever tree the parent belongs to, and uses the same suffix
            // scheme as the folder names: basename, basename-1, basename-2 and so on.
            string foldername = basename;

            int index = 0;

            while (this.Exists(1, iParentID, foldername, trans, true))
            {
                index++;

                foldername = basename + "-" + index.ToString();
            }

            return foldername;
        }

        /// <summary>
        /// 获取下一个新建模板模板节点名称
        /// </summary>
        /// <returns></returns>
        public string GetNextNewNodeNameT(string basename, int iParentID)
        {
            // Runs the name search inside the shared DataBase.TRANSACTION.
            return GetNextNewNodeName(basename, iParentID, DataBase.TRANSACTION);
        }

        /// <summary>
        /// 确定系统是否已经存在指定的节点
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public bool Exists(int iTreeID, int id, string nodeName, bool matchWholeWord)
        {
            // Only direct children of id in the given tree are counted. With matchWholeWord the
            // name is uppercased and compared with the uppercased column, so names that differ
            // only in case still match. Otherwise the pattern '%name' matches only names that end
            // with the given text. Example: with matchWholeWord false, Report matches Annual
            // Report but not Report 2.
            string  strSql = null;

            if (matchWholeWord)
            {
                 strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and upper(nodename)='{2}'", 
                            iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)).ToUpper());
            }
            else
            {
                 strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and nodename like '%{2}'",
                            iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)));
            }

            int count = Convert.ToInt32(this.DBHelper.ExecuteScalar(strSql));

            return count > 0;
        }

        public bool ExistsT(int iTreeID, int id, string nodeName, bool matchWholeWord)
        {
            // Same query as Exists, executed in DataBase.TRANSACTION so that nodes added earlier
            // in it are counted.
            string strSql = null;

            if (matchWholeWord)
            {
                strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and upper(nodename)='{2}'",
                           iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)).ToUpper());
            }
            else
            {
                strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and nodename like '%{2}'",
                           iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)));
            }

            int count = Convert.ToInt32(this.DBHelper.ExecuteScalar(strSql, DataBase.TRANSACTION));

            return count > 0;
        }

        /// <summary>
        /// 确定系统是否已经存在统计树节点（如：小结或目录页码）
        /// </summary>
        /// <param name="iTreeID"></param>
        /// <param name="nodeTag"></param>
        /// <returns></returns>
        public bool Exists(int iTreeID, string nodeTag)
        {
            // Counts nodes in the tree whose uppercased nodetag equals the given text and whose
            // path is null. The column side is uppercased while nodeTag is used as given, so a
            // match needs the tag passed in upper case.
            string strSql = string.Format("select count(id) from treenode where treeid={0} and upper(nodetag)='{1}' and path isnull", iTreeID, PrepareText(nodeTag));

            int count = Convert.ToInt32(this.DBHelper.ExecuteScalar(strSql));

            return count > 0;
        }

        /// <summary>
        /// 确定系统是否已经存在指定的节点
        /// </summary>
        /// <param name="id"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public bool Exists(int iTreeID, int id, string nodeName, DbTransaction trans, bool matchWholeWord)
        {
            // Used by the name searches that run in a transaction; the cast to MYDBTransaction
            // turns any other DbTransaction type into null.
            string  strSql = null;

            if (matchWholeWord)
            {
                 strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and upper(nodename)='{2}'", 
                            iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)).ToUpper());
            }
            else
            {
                 strSql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and nodename like '%{2}'", 
                            iTreeID, id, Parser.PrepareParamater(Parser.SBC2DBC(nodeName)));
            }


            int count = Convert.ToInt32(this.DBHelper.ExecuteScalar(strSql, trans as MYDBTransaction));

            return count > 0;
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewFolder(TreeNodeInfo parentTreeNodeInfo, string folderName, bool forward)
        {
            //文件夹名称为空，则获取下一个新建文件夹名称
            if (folderName == null)
            {
                // A null name selects the first free generated folder name under the parent. Any
                // other name, including an empty one, only passes through Parser.SBC2DBC and is
                // not checked for duplicates.
                folderName = GetNextNewFolderName(parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID );
            }
            else
            {
                folderName = Parser.SBC2DBC(folderName);
            }

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID();

            //确定新建文件夹的树节点类型
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");

            //确定树节点图片类型
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");

            //获取下一个节点序号
            int iNextSeqNo = GetNextSeqNo( parentTreeNodeInfo.ID, forward );

            // The folder type and closed-folder image ids are looked up by name in the
            // dictionaries. The seqno places the folder first or last among the parent's ordinary
            // children, depending on forward.
            string strSql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";

             strSql = string.Format(strSql, parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID, iNextSeqNo, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));

            this.DBHelper.ExecuteSql(strSql);

            // The new node is found by comparing the largest rowid before and after the insert: if
            // it grew, the node with the new maximum is read back; otherwise null is returned.
            // Example: 120 before and 121 after returns node 121.
            int newMaxID = GetMaxID();

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID);
            }

            return null;
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewFolderT(TreeNodeInfo parentTreeNodeInfo, string folderName, bool forward)
        {
            //文件夹名称为空，则获取下一个新建文件夹名称
            if (folderName == null)
            {
                // Runs every query and the insert in the shared DataBase.TRANSACTION, so the
                // generated name, the seqno and the max-id check all see that transaction's
                // uncommitted rows.
                folderName = GetNextNewFolderName(parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID, DataBase.TRANSACTION);
            }
            else
            {
                folderName = Parser.SBC2DBC(folderName);
            }

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(DataBase.TRANSACTION);

            //确定新建文件夹的树节点类型
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");

            //确定树节点图片类型
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");

            //获取下一个节点序号
            int iNextSeqNo = GetNextSeqNo(parentTreeNodeInfo.ID, forward,DataBase.TRANSACTION);

            string strSql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";

            strSql = string.Format(strSql, parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID, iNextSeqNo, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));

            this.DBHelper.ExecuteSqlWithTransaction(strSql,DataBase.TRANSACTION);

            int newMaxID = GetMaxID(DataBase.TRANSACTION);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID, DataBase.TRANSACTION);
            }

            return null;
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewFolder(TreeNodeInfo parentTreeNodeInfo, string folderName, bool forward, MYDBTransaction trans)
        {
            //文件夹名称为空，则获取下一个新建文件夹名称
            if (folderName == null)
            {
                // Same steps as CreateNewFolderT but inside the caller's trans, which stays open;
                // committing is left to the caller.
                folderName = GetNextNewFolderName(parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID,trans);
            }
            else
            {
                folderName = Parser.SBC2DBC(folderName);
            }

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(trans);

            //确定新建文件夹的树节点类型
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");

            //确定树节点图片类型
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");

            //获取下一个节点序号
            int iNextSeqNo = GetNextSeqNo(parentTreeNodeInfo.ID, forward,trans);

            string strSql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";

            strSql = string.Format(strSql, parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID, iNextSeqNo, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));

            this.DBHelper.ExecuteSqlWithTransaction(strSql,trans);

            int newMaxID = GetMaxID(trans);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID,trans);
            }

            return null;
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewRootFolder(int iTreeID,string folderName)
        {
            //文件夹名称为空，则获取下一个新建文件夹名称
            if (folderName == null)
            {
                // Root folders use parent 0, so the name check runs among the tree's root nodes,
                // where the recycle node also lives.
                folderName = GetNextNewFolderName(iTreeID, 0);
            }
            else
            {
                folderName = Parser.SBC2DBC(folderName);
            }

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID();

            //确定新建文件夹的树节点类型
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");

            //确定树节点图片类型
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");

            //获取下一个节点序号
            int iNextSeqNo = GetNextSeqNo(0,true);

            // The seqno computed just above covers parent-0 nodes of every tree, because
            // GetNextSeqNo filters by parent only; the new root goes after the largest of them.
            string strSql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";

            strSql = string.Format(strSql, iTreeID, 0, iNextSeqNo, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));

            this.DBHelper.ExecuteSql(strSql);

            int newMaxID = GetMaxID();

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID);
            }

            return null;
        }

        /// <summary>
        /// 在模板库中创建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewRootFolderT(int iTreeID, string folderName)
        {
            //文件夹名称为空，则获取下一个新建文件夹名称
            if (folderName == null)
            {
                // Template-library form of the root-folder steps, with every query run inside
                // DataBase.TRANSACTION.
                folderName = GetNextNewFolderName(iTreeID, 0,DataBase.TRANSACTION);
            }
            else
            {
                folderName = Parser.SBC2DBC(folderName);
            }

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(DataBase.TRANSACTION);

            //确定新建文件夹的树节点类型
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");

            //确定树节点图片类型
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");

            //获取下一个节点序号
            int iNextSeqNo = GetNextSeqNo(0, true,DataBase.TRANSACTION);

            string strSql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";

            strSql = string.Format(strSql, iTreeID, 0, iNextSeqNo, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));

            this.DBHelper.ExecuteSqlWithTransaction(strSql,DataBase.TRANSACTION);

            int newMaxID = GetMaxID(DataBase.TRANSACTION);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID,DataBase.TRANSACTION);
            }

            return null;
        }

        #region 2010.9.2 本地对象层次性变更-恢复操作


        /// <summary>
        /// 改变节点名称
        /// </summary>
        /// <returns></returns>
        public TreeNodeInfo Rename(int id, string newName)
        {
            // The new name passes through Parser.SBC2DBC and then Parser.PrepareParamater before
            // it is stored, and no duplicate check is made. The node is read back, so the caller
            // gets the stored values, or null if no node has this id.
            string strSql = string.Format("update treenode set nodename='{0}' where id={1}", Parser.PrepareParamater(Parser.SBC2DBC(newName)), id);

            this.DBHelper.ExecuteSql(strSql);

            return GetTreeNodeInfoByID(id);
        }



        /// <summary>
        /// 批量修改节点名称
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public Dictionary<int, TreeNodeInfo> RenameBatch(Dictionary<int, RenameItem> dataList, EventHandler onUpdating,
            EventHandler updateSuccess, EventHandler updateError)
        {
            // Collects the reread node for each key; keys whose node is not found are left out.
            Dictionary<int, TreeNodeInfo> items = new Dictionary<int, TreeNodeInfo>();

            // The connection is opened here and closed in finally, so it must not already be open;
            // Open sits outside the try, so a failure there propagates without raising
            // updateError.
            m_DB.Connection.Open();
            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                foreach (int key in dataList.Keys)
                {
                    // onUpdating is raised once per item, before its update, so a caller can drive
                    // progress from it. An exception from it, as from any update, rolls back every
                    // rename made so far.
                    onUpdating(null, null);

                    // Each item sets both the name and the seqno, so a single batch can rename and
                    // reorder siblings.
                    string strSql = string.Format("update treenode set nodename='{0}',seqno={1} where id={2}",
                        Parser.PrepareParamater(Parser.SBC2DBC(dataList[key].NodeName)), dataList[key].SeqNO, key);

                    m_DB.ExecuteSqlWithTransaction(strSql, trans);

                    TreeNodeInfo info = GetTreeNodeInfoByID(key, trans);
                    if (info != null)
                        items.Add(key, info);
                }

                // Commit happens only after every item has succeeded; on any failure the catch
                // rolls back, raises updateError and returns null instead of a partial dictionary.
                trans.Commit();

                updateSuccess(null, null);

                return items;
            }
            catch
            {
                trans.Rollback();

                updateError(null, null);

                return null;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }


        /// <summary>
        /// 改变父节点
        /// </summary>
        /// <returns></returns>
        public TreeNodeInfo ChangeParent(int id, int iParentID)
        {
            //取得子节点的序号
            int iNextSeqNo = GetNextSeqNo(iParentID, true);

            // The node is appended after the new parent's last ordinary child, using the seqno
            // computed before the update; its former siblings keep their numbers.
            string strSql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", iParentID, iNextSeqNo, id);

            this.DBHelper.ExecuteSql(strSql);

            return GetTreeNodeInfoByID(id);
        }

        /// <summary>
        /// 将树节点移动到同级的其他树节点之间
        /// </summary>
        /// <returns></returns>
        public TreeNodeInfo MoveTreeNodeInSameLevelMode(int id, int iParentID, int iNewSeqNo)
        {
            // Makes room by shifting every ordinary sibling at or after iNewSeqNo up by one, then
            // writes the node into the freed number, both in one transaction. Example: siblings 1,
            // 2 and 3 with iNewSeqNo 2 become 1, 3 and 4, and the moved node takes 2. The recycle
            // node's seqno keeps it out of the shift.
            string strSql = null;

            //将待插入树节点后面的树节点的序号进行调整
            strSql = string.Format("update treenode set seqno=seqno+1 where parentid={0} and seqno>={1} and seqno<99999999", iParentID, iNewSeqNo);

            m_DB.Connection.Open();
            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                this.DBHelper.ExecuteSqlWithTransaction(strSql,trans);
     
                //插入树节点
                strSql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", iParentID, iNewSeqNo, id);

                this.DBHelper.ExecuteSqlWithTransaction(strSql,trans);

                // Read back inside the transaction before commit; any failure returns null after
                // the rollback.
                TreeNodeInfo info = GetTreeNodeInfoByID(id, trans);

                trans.Commit();

                return info;
            }
            catch
            {
                trans.Rollback();

                return null;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        #endregion

        #region 2010.9.15 本地对象层次性变更 - 保存恢复路径

        /// <summary>
        /// Writes all paths in one transaction and returns true or false; the connection is opened
        /// here and closed in finally.
        /// </summary>
        public bool SaveResumePath(List<TreeNodeInfo> items )
        {
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                SaveResumePath(items, trans);

                trans.Commit();

                return true;
            }
            catch
            {
                trans.Rollback();

                return false;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        /// <summary>
        /// A null Path is written as SQL null, the condition that Exists(iTreeID, nodeTag)
        /// requires; any other text is stored in quotes after Parser.PrepareParamater. The caller's
        /// transaction decides whether the writes are kept.
        /// </summary>
        internal void SaveResumePath(List<TreeNodeInfo> items, MYDBTransaction tran)
        {
            string sql = null;

            foreach (TreeNodeInfo info in items)
            {
                if (info.Path == null)
                {
                    sql = string.Format("update treenode set path=null where id={0}", info.ID);
                }
                else
                {
                    sql = string.Format("update treenode set path='{0}' where id={1}", Parser.PrepareParamater (info.Path), info.ID);
                }

                m_DB.ExecuteSqlWithTransaction(sql, tran);
            }
        }
        #endregion

        #region 2010.10.25 本地对象层次性变更-多文档对象同时删除

        /// <summary>
        /// Deletes the given nodes and their objects all or nothing; it returns false after rolling
        /// back on any error.
        /// </summary>
        public bool DeleteTreeNodeBatch(List<TreeNodeInfo> treeNodeInfoDelete)
        {
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                DeleteTreeNodeBatch(treeNodeInfoDelete, trans);

                trans.Commit();
                return true;
            }
            catch
            {
                trans.Rollback();

                return false;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }


        private void DeleteTreeNodeBatch(List<TreeNodeInfo> treeNodeInfoDelete, MYDBTransaction trans)
        {
            // Only the listed rows are deleted and children are not looked up, so every node to
            // remove must be in the list. For nodes with ObjectID above 0, the object row, its
            // attachment rows and rawObjProvider's data for that object are removed in the same
            // transaction.
            foreach (TreeNodeInfo info in treeNodeInfoDelete)
            {
                //删除树节点 
                string strSql = string.Format("delete from treenode where id={0}", info.ID);

                m_DB.ExecuteSqlWithTransaction(strSql,trans);

                if (info.ObjectID > 0)
                {
                    //删除对象    
                    strSql = string.Format("delete from object where id={0}", info.ObjectID);

                    m_DB.ExecuteSqlWithTransaction(strSql, trans);

                    //删除对象附件
                    strSql = string.Format("delete from objectattach where objectid={0}", info.ObjectID);
                    m_DB.ExecuteSqlWithTransaction(strSql, trans);

                    rawObjProvider.Delete(info.ObjectID, trans);
                }
            }
        }

        /// <summary>
        /// Moves each key node under the node given as its value, all or nothing.
        /// </summary>
        public bool ChangeParentBatch(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos)
        {
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                ChangeParentBatch(parentChangedNodeInfos, trans);

                trans.Commit();
                return true;
            }
            catch
            {
                trans.Rollback();

                return false;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }


        private void ChangeParentBatch(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos, MYDBTransaction trans)
        {
            // Each destination seqno is read inside the transaction, so moves made earlier in the
            // loop are counted. Example: if the destination's largest ordinary seqno is 4, the
            // first node moved there gets 5 and the second gets 6; an empty destination starts at
            // 1. The in-memory TreeNodeInfo objects are updated to match.
            foreach (TreeNodeInfo info in parentChangedNodeInfos.Keys)
            {
                int destParentID = parentChangedNodeInfos[info].ID;

                object obj = m_DB.ExecuteScalar(string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", destParentID), trans);
                int destSeqNo = 1;
                if (obj != null && !(obj is DBNull))
                {
                    destSeqNo = Convert.ToInt32(obj) + 1;
                }

                string sql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", destParentID, destSeqNo, info.ID);

                m_DB.ExecuteSqlWithTransaction(sql, trans);

                info.ParentID = destParentID;
                info.SeqNO = destSeqNo;
            }

        }

        /// <summary>
        /// Moves nodes first and deletes the others afterwards in one transaction, so children can
        /// be reparented away from nodes before those nodes are removed; a failure in either step
        /// undoes both.
        /// </summary>
        public bool MergeTreeNode(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos,
           List<TreeNodeInfo> deletedTreeNodeInfos)
        {
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                ChangeParentBatch(parentChangedNodeInfos, trans);

                DeleteTreeNodeBatch(deletedTreeNodeInfos, trans);

                trans.Commit();
                return true;
            }
            catch
            {
                trans.Rollback();

                return false;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        #endregion

        #region 2011.1.17 本地对象-调整同级节点的位置
        public bool SwapPosition(TreeNodeInfo srcNodeInfo, TreeNodeInfo desNodeInfo)
        {
            // Only siblings can swap, because seqno orders nodes within one parent; nodes under
            // different parents return false without touching the database.
            if (srcNodeInfo.ParentID != desNodeInfo.ParentID)
                return false;

            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                // The two updates exchange the seqno values held in the passed objects, so those
                // values must match the database. Example: source 3 and destination 7 end as
                // source 7 and destination 3.
                string sql1 = string.Format("update treenode set seqno={0} where id={1}", desNodeInfo.SeqNO, srcNodeInfo.ID);
                string sql2 = string.Format("update treenode set seqno={0} where id={1}", srcNodeInfo.SeqNO, desNodeInfo.ID);

                m_DB.ExecuteSqlWithTransaction(sql1, trans);

                m_DB.ExecuteSqlWithTransaction(sql2, trans);

                trans.Commit();

                // The objects are swapped only after the commit, so a rolled-back swap leaves them
                // unchanged.
                int temp = srcNodeInfo.SeqNO;
                srcNodeInfo.SeqNO = desNodeInfo.SeqNO;
                desNodeInfo.SeqNO = temp;

                return true;
            }
            catch
            {
                trans.Rollback();

                return false;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
        #endregion


        /// <summary>
        /// 获取当前使用的SQL数据库连接，一般用于获取数据库连接做事务使用
        /// </summary>
        public DbConnection GetConnection()
        {
            // Returns the same connection that the batch methods open and close, so a caller who
            // holds it open during one of those calls makes that call's Open fail.
            return this.m_DB.Connection;
        }

        #region 插入用户真实文档

        /// <summary>
        /// 插入树节点
        /// </summary>
        /// <returns></returns>
        internal TreeNodeInfo InsertDocumentTreeNode(TreeNodeInfo srcNodeInfo, int iParentID, bool isFromTemplate, string nodeName, int objectid, MYDBTransaction trans)
        {
            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(trans);

            //将节点数据信息写入到数据库中
            string strSql = "select * from treenode where (1=0)";

            // The empty result serves only as a treenode schema for building the new row.
            DataTable dt = DBHelper.DataTable(strSql, trans);

            DataRow newrow = dt.NewRow();

            newrow["TreeID"] = srcNodeInfo.TreeID;
            int imageid = srcNodeInfo.ImageID;
            if (isFromTemplate)
            {
                // For nodes copied from a template, types 7 to 10 get image 9 and every other type
                // gets the source image id plus one, and the template node's name is kept in Memo.
                // Otherwise the image and Memo are copied unchanged.
                if (srcNodeInfo.TreeNodeTypeID == 7 || srcNodeInfo.TreeNodeTypeID == 8 || srcNodeInfo.TreeNodeTypeID == 9 || srcNodeInfo.TreeNodeTypeID == 10)
                {
                    imageid = 9;
                }
                else
                {
                    imageid = srcNodeInfo.ImageID + 1;
                }
                
                newrow["Memo"] = srcNodeInfo.NodeName;
                
            }
            else
            {
                newrow["Memo"] = srcNodeInfo.Memo;
            }

            // The copy is always appended after the new parent's last ordinary child. It takes the
            // source's tree id and template ids and is stored with node type 3, whatever the
            // source type was.
            newrow["SeqNO"] = GetNextSeqNo(iParentID, true, trans);
            newrow["ParentID"] = iParentID;

            newrow["TreeNodeTypeID"] = (int)TreeNodeTypeEnum.File;
            newrow["ImageID"] = imageid;
            newrow["NodeName"] = Parser.SBC2DBC(nodeName);
            newrow["TemplateUniqueID"] = srcNodeInfo.TemplateUniqueID;
            newrow["TemplateID"] = srcNodeInfo.TemplateID;
            newrow["ObjectID"] = objectid;

            dt.Rows.Add(newrow);

            // DBHelper.Update writes the row in the caller's transaction, and the row is then
            // found again by the max-rowid comparison.
            DBHelper.Update(dt, strSql, trans);

            int newMaxID = GetMaxID(trans);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID, trans);
            }

            return null;
        }



        /// <summary>
        /// 插入树节点
        /// </summary>
        /// <returns></returns>
        public TreeNodeInfo InsertTreeNode(int iTreeID, int iParentID, int iSeqNO, int iTreeNodeTypeID,
            int iImageID, string strNodeName, string templateUniqueID, int iTemplateID, int iObjectID,
            string strPath, string strNodeTag, string strBHSet, string strMemo)
        {
            // Wraps the transactional overload in its own transaction; any exception is swallowed
            // after the rollback and reported as a null result.
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                TreeNodeInfo info = InsertTreeNode(iTreeID, iParentID, iSeqNO, iTreeNodeTypeID,
                       iImageID, strNodeName, templateUniqueID, iTemplateID, iObjectID,
                       strPath, strNodeTag, strBHSet, strMemo, trans);

                trans.Commit();

                return info;
            }
            catch
            {
                trans.Rollback();

                return null;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }


        /// <summary>
        /// 插入树节点
        /// </summary>
        /// <returns></returns>
        public TreeNodeInfo InsertTreeNode(int iTreeID, int iParentID, int iSeqNO, int iTreeNodeTypeID,
            int iImageID, string strNodeName, string templateUniqueID, int iTemplateID, int iObjectID,
            string strPath, string strNodeTag, string strBHSet, string strMemo, DbTransaction trans)
        {

            // trans is cast to MYDBTransaction; any other transaction type becomes null when it is
            // handed to the helpers.
            MYDBTransaction t = trans as MYDBTransaction;

            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(t);

            //将节点数据信息写入到数据库中
            StringBuilder strSql = new StringBuilder();

            // The columns are listed in the same order as the values appended below; seqno comes
            // before parentid in both.
            strSql.Append("insert into treenode(");
            strSql.Append("treeid,seqno,parentid,treenodetypeid,imageid,nodename,templateuniqueid,templateid,objectid,path,nodetag,memo,bhset) ");
            strSql.Append("values(");
            strSql.Append(iTreeID).Append(",");
            strSql.Append(iSeqNO).Append(",");
            strSql.Append(iParentID).Append(",");
            strSql.Append(iTreeNodeTypeID).Append(",");
            strSql.Append(iImageID).Append(",");
            strSql.Append("'").Append(Parser.PrepareParamater(strNodeName)).Append("',");
            // templateUniqueID is always quoted, so a null value is stored as an empty string
            // rather than SQL null: PrepareText returns null, and StringBuilder.Append adds
            // nothing for a null string.
            strSql.Append("'").Append(PrepareText(templateUniqueID)).Append("',");

            // Ids of 0 or less, and null strings, are written as SQL null.
            if (iTemplateID > 0)
            {
                strSql.Append(iTemplateID).Append(",");
            }
            else
            {
                strSql.Append("null,");
            }

            if (iObjectID > 0)
            {
                strSql.Append(iObjectID).Append(",");
            }
            else
            {
                strSql.Append("null,");
            }

            if (strPath != null)
            {
                strSql.Append("'").Append(PrepareText(strPath)).Append("',");
            }
            else
            {
                strSql.Append("null,");
            }

            if (strNodeTag != null)
            {
                strSql.Append("'").Append(PrepareText(strNodeTag)).Append("',");
            }
            else
            {
                strSql.Append("null,");
            }

            if (strMemo != null)
            {
                strSql.Append("'").Append(PrepareText(strMemo)).Append("',");
            }
            else
            {
                strSql.Append("null,");
            }

            if (strBHSet != null)
            {
                strSql.Append("'").Append(PrepareText(strBHSet)).Append("')");
            }
            else
            {
                strSql.Append("null)");
            }

            // Runs in the caller's transaction; nothing is committed here.
            DBHelper.ExecuteSqlWithTransaction(strSql.ToString(), t);

            int newMaxID = GetMaxID(t);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID, t);
            }

            return null;
        }
        #endregion
        #region 从模板库拖拽添加节点
        public DataTable BatchInsertTreeNodeDragFromTemplate(List<TreeNodeInfo> templateInfos,
            int iToParentID, EventHandler workingEvent, EventHandler successfulEvent, EventHandler errorEvent)
        {
            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID();

            // maxID is read just before the transaction starts, and after the copy every row with
            // a larger id is returned as the result.
            m_DB.Connection.Open();

            MYDBTransaction trans = m_DB.Connection.BeginTransaction();

            try
            {
                int iParentID = 0;

                //将节点数据信息写入到数据库中
                DataTable dt = DBHelper.DataTable("select * from treenode where (1=0)", trans);

                // The template nodes go only into an in-memory table that keeps their original ID
                // and ParentID, so the recursive copy can find children. TemplateID and ObjectID
                // stay null unless they are positive. Nothing from this table is written directly.
                foreach (TreeNodeInfo info in templateInfos)
                {
                    DataRow newrow = dt.NewRow();

                    newrow["ID"] = info.ID;
                    newrow["TreeID"] = info.TreeID;
                    newrow["SeqNO"] = info.SeqNO;
                    newrow["ParentID"] = info.ParentID;
                    newrow["TreeNodeTypeID"] = info.TreeNodeTypeID;
                    newrow["ImageID"] = info.ImageID;
                    newrow["NodeName"] = info.NodeName;
                    newrow["TemplateUniqueID"] = info.TemplateUniqueID;
                    if (info.TemplateID > 0)
                    {
                        newrow["TemplateID"] = info.TemplateID;
                    }
                    if (info.ObjectID > 0)
                    {
                        newrow["ObjectID"] = info.ObjectID;
                    }
                    
                    newrow["Path"] = info.Path;
                    newrow["NodeTag"] = info.NodeTag;
                    newrow["Memo"] = info.Memo;
                    newrow["BHSet"] = info.BHSet;
                    dt.Rows.Add(newrow);
                }

                 // The ParentID of the first list item is taken as the parent of the top-level
                 // nodes, so the first item must be one of the dragged roots. An empty list throws
                 // here, which rolls back, raises errorEvent and rethrows.
                 iParentID = templateInfos[0].ParentID;

                BatchInsertTreeNodeDragFromTemplate(dt, iParentID, iToParentID, workingEvent, trans);

                // If the copy created no rows, the transaction is rolled back, the returned table
                // is emptied and errorEvent is raised; otherwise the rows are committed and
                // successfulEvent follows.
                DataTable results = DBHelper.DataTable("select * from treenode where id>" + maxID.ToString(), trans);

                if (results.Rows.Count > 0)
                {
                    trans.Commit();

                    successfulEvent(null, EventArgs.Empty);
                }
                else
                {
                    trans.Rollback();

                    results.Clear();

                    errorEvent(null, EventArgs.Empty);
                }

                return results ;
            }
            catch
            {
                // A failure here is rethrown after the rollback and errorEvent, while the other
                // batch methods return false or null instead.
                trans.Rollback();

                errorEvent(null, EventArgs.Empty);

                throw ;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }

        private void BatchInsertTreeNodeDragFromTemplate(DataTable dt, int iParentID, int iToParentID, EventHandler workingEvent, MYDBTransaction trans)
        {
            // Copies the template branch depth first: each child of the source parent is inserted
            // at the end of the target parent, then its own children are copied under the new
            // node. Example: template nodes 10 (parent 0) and 11 (parent 10) dragged onto target
            // 50 insert a copy of 10 under 50, with a new id such as 200, and then a copy of 11
            // under 200.
            DataRow[] list = dt.Select("ParentID=" + iParentID.ToString());

            foreach (DataRow row in list)
            {
                TreeNodeInfo info = Parser.ParseFromDataRow<TreeNodeInfo>(row);

                //获取下一个节点序号
                int iNextSeqNo = GetNextSeqNo(iToParentID, true, trans);

                //插入树节点
                TreeNodeInfo nodeInfo = this.InsertTreeNode(info.TreeID, iToParentID, iNextSeqNo,
                    info.TreeNodeTypeID, info.ImageID, info.NodeName,
                    info.TemplateUniqueID, info.TemplateID, info.ObjectID, info.Path, info.NodeTag, info.BHSet, info.Memo, trans);

                // workingEvent fires once for each inserted node; a failed insert throws, which
                // ends the whole copy in the caller's rollback.
                if (nodeInfo != null)
                {
                    workingEvent(null, EventArgs.Empty);

                    BatchInsertTreeNodeDragFromTemplate(dt, info.ID, nodeInfo.ID, workingEvent, trans);
                }
                else
                {
                    throw new Exception("从模板库拖拽添加节点时出错！");
                }
            }
        }
        #endregion

        #region 从模板库插入模板摘要
        internal TreeNodeInfo InsertSummaryTreeNode(string templateUniqueID , int templateId, int iParentID, string nodeName, int objectid,bool forwardSeqNo, MYDBTransaction trans)
        {
            //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID(trans);

            //将节点数据信息写入到数据库中
            string strSql = "select * from treenode where (1=0)";

            DataTable dt = DBHelper.DataTable(strSql, trans);

            DataRow newrow = dt.NewRow();

            // Summary nodes always go into tree 1 with node type 5 and image 9, whatever the
            // parent's tree.
            newrow["TreeID"] = 1;

            // forwardSeqNo chooses between appending after the last ordinary sibling and placing
            // the node before the first one.
            newrow["SeqNO"] = GetNextSeqNo(iParentID, forwardSeqNo, trans);

            newrow["ParentID"] = iParentID;

            newrow["TreeNodeTypeID"] = 5;
            newrow["ImageID"] = 9;
            newrow["NodeName"] = Parser.SBC2DBC(nodeName);
            newrow["TemplateUniqueID"] = templateUniqueID;
            newrow["TemplateID"] = templateId;
            newrow["ObjectID"] = objectid;            

            dt.Rows.Add(newrow);

            DBHelper.Update(dt, strSql, trans);

            int newMaxID = GetMaxID(trans);

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID, trans);
            }

            return null;
        }

        /// <summary>
        /// Form without a transaction, which always appends and runs each query on its own.
        /// </summary>
        public TreeNodeInfo InsertSummaryTreeNode(string templateUniqueID, int templateId, int iParentID, string nodeName, int objectid)
        {
             //取得当前节点数据库中的最大ID值
            int maxID = GetMaxID();

            //将节点数据信息写入到数据库中
            string strSql = "select * from treenode where (1=0)";

            DataTable dt = DBHelper.DataTable(strSql);

            DataRow newrow = dt.NewRow();

            newrow["TreeID"] = 1;

            newrow["SeqNO"] = GetNextSeqNo(iParentID, true);

            newrow["ParentID"] = iParentID;

            newrow["TreeNodeTypeID"] =  5;
            newrow["ImageID"] = 9;
            newrow["NodeName"] = Parser.SBC2DBC(nodeName);
            newrow["TemplateUniqueID"] = templateUniqueID;
            newrow["TemplateID"] = templateId;
            newrow["ObjectID"] =  objectid;

            dt.Rows.Add(newrow);

            DBHelper.Update(dt, strSql);

            int newMaxID = GetMaxID();

            if (newMaxID > maxID)
            {
                return GetTreeNodeInfoByID(newMaxID);
            }

            return null;
        }
        #endregion

        #region 导出业务数据时获得导出内容以及获取业务界面的树节点
        public DataTable GetRootList(int treeid)
        {
            // Root nodes have parent 0. The recycle node is also a root, with seqno 99999999, so
            // it is listed last when it exists in this tree.
            string sql = string.Format("select ID,NodeName from treenode where treeid={0} and parentid=0 order by seqno", treeid);
            return DBHelper.DataTable(sql);
        }
        #endregion
    }
}
