using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using CNBUILDER.DA;
using System.Data;
using Informant.DataProvider.Tree;
using Informant.DataProvider.ObjectManager;
using Informant.DataProvider.System;

namespace Informant.DataProvider.Project.Tree
{
    /// <summary>
    /// Data access for treenode rows: reads, inserts, renames, moves, reorders, swaps, merges and
    /// deletes nodes. Each batch method opens the shared connection, runs in one transaction and
    /// closes it in finally.
    /// </summary>
    public class TreeNodeProvider
    {
        private DBHelper m_DB;
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
        /// <summary>
        /// 获取节点
        /// </summary>
        /// <param name="iTreeID">树ID</param>
        /// <param name="includeRecycleNode">包括回收站</param>
        /// <returns>返回节点列表</returns>
        public DataTable GetTreeNodeList(int iTreeID, bool includeRecycleNode)
        {
            string strSql = null;
            if (includeRecycleNode)
            {
                // The recycle node is kept at seqno 99999999, so filtering on seqno<99999999 is
                // how every other query leaves it out.
                strSql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID from treenode a left join object b on a.objectid=b.id where a.treeid={0} order by a.parentid,a.seqno", iTreeID);
            }
            else
            { strSql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID from treenode a left join object b on a.objectid=b.id where a.treeid={0} and a.seqno<99999999 order by a.parentid,a.seqno", iTreeID); }
            DataTable dt = DBHelper.DataTable(strSql);
            return dt;
        }
        /// <summary>
        /// 获取树节点根据父节点ID
        /// </summary>
        /// <param name="iParentID">父节点ID</param>
        /// <returns>树节点表</returns>
        public DataTable GetTreeNodeListByParentID(int iParentID)
        {
            string strSql = "select * from treenode where parentid=" + iParentID;
            return DBHelper.DataTable(strSql);
        }
        /// <summary>
        /// 获取树节点列表
        /// </summary>
        /// <param name="iTreeID">树ID</param>
        /// <returns>树节点</returns>
        public DataTable GetTreeNodeList(int iTreeID)
        {
            string strSql = "select * from treenode where treeid=" + iTreeID + " and seqno<99999999";
            return DBHelper.DataTable(strSql);
        }

        public DataTable GetTreeNodeListForUpload(int iTreeID)
        {
            string strSql = "select a.*,b.CreateDate,b.LastModifyDate from treenode a left join object b on a.objectid=b.id where a.treeid=" + iTreeID + " and a.seqno<99999999";
            return DBHelper.DataTable(strSql);
        }

        /// <summary>
        /// 从更新文件读取后插入
        /// </summary>
        public void InsertTreeNodeData(DataTable dtTreeNode)
        {
            string strSql = "select * from treenode where (1=0)";
            DataTable dtTemp = DBHelper.DataTable(strSql);
            dtTemp.Merge(dtTreeNode);
            DBHelper.Update(dtTemp, strSql);
        }
        /// <summary>
        /// 插入回收站
        /// </summary>
        public void InsertRecycleNode(int iTreeID, int iImageID)
        {
            // Checks for a node named 回收站 under parent 0, so calling this again inserts no second
            // recycle folder.
            if (!Exists(iTreeID, 0, "回收站", true))
            {
                // Parking the recycle folder at the sentinel seqno keeps it last under the root
                // and out of every max/min seqno lookup.
                int iSeqNo = 99999999;
                int iTreeNodeTypeID = (int)Informant.DataProvider.TreeNodeTypeEnum.RecycleFolder;
                int iParentID = 0;
                string strSql = string.Format("insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename)values({0},{1},{2},{3},{4},'回收站') ", iTreeID, iParentID, iSeqNo, iTreeNodeTypeID, iImageID);
                DBHelper.ExecuteSql(strSql);
            }
        }
        /// <summary>
        /// 获取下一个位置
        /// </summary>
        public int GetNextSeqNo(int parentID)
        {
            // Ignores the recycle sentinel; otherwise the next slot under the root would be
            // 100000000. An empty parent gives 1, and max 5 gives 6.
            string sql = string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            object obj = DBHelper.ExecuteScalar(sql);
            if (obj == null || obj is DBNull) return 1;
            return Convert.ToInt32(obj) + 1;
        }
        /// <summary>
        /// 获取下一个位置
        /// </summary>
        public int GetNextSeqNo(int parentID, bool forward, DbTransaction trans)
        {
            string sSql = null;
            if (forward)
            {
                sSql = string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }
            else
            {
                sSql = sSql = string.Format("select min(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            }

            object obj = DBHelper.ExecuteScalar(sSql, trans as MYDBTransaction);
            if (obj == null || obj is DBNull) return 1;
            else
            {
                if (forward)
                    return Convert.ToInt32(obj) + 1;
                return Convert.ToInt32(obj) - 1;
            }
        }
        /// <summary>
        /// 获取节点根据ID
        /// </summary>
        private TreeNodeInfo GetTreeNodeInfoByID(int id)
        {
            string sql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID from treenode a left join object b on a.objectid=b.id where a.id={0}", id);
            DataTable dt = DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
                return Parser.ParseFromDataRow<TreeNodeInfo>(dt.Rows[0]);
            else
                return null;
        }
        /// <summary>
        /// 获取节点根据ID
        /// </summary>
        private TreeNodeInfo GetTreeNodeInfoByID(int id, MYDBTransaction trans)
        {
            string sql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID from treenode a left join object b on a.objectid=b.id where a.id={0}", id);
            DataTable dt = DBHelper.DataTable(sql, trans);
            if (dt.Rows.Count > 0)
                return Parser.ParseFromDataRow<TreeNodeInfo>(dt.Rows[0]);
            else
                return null;
        }
        /// <summary>
        /// 获取序列ID
        /// </summary>
        private int GetMaxID()
        {
            string sql = "select max(rowid) from treenode";
            object obj = DBHelper.ExecuteScalar(sql);
            if (obj == null || obj is DBNull)
                return 0;
            else
                return Convert.ToInt32(obj);
        }
        /// <summary>
        /// 获取序列ID
        /// </summary>
        private int GetMaxID(MYDBTransaction trans)
        {
            string sql = "select max(rowid) from treenode";
            object obj = DBHelper.ExecuteScalar(sql, trans);
            if (obj == null || obj is DBNull)
                return 0;
            else
                return Convert.ToInt32(obj);
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        private string GetNextNewFolderName(int iTreeID, int iParentID)
        {
            string strNewFolderName = "新建文件夹";
            int iFolderCount = 0;
            // Tries 新建文件夹, then 新建文件夹-1, 新建文件夹-2 and so on until no sibling has that name,
            // ignoring case.
            while (Exists(iTreeID, iParentID, strNewFolderName, true))
            {
                iFolderCount++;
                strNewFolderName = "新建文件夹-" + iFolderCount;
            }
            return strNewFolderName;
        }
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exists(int iTreeID, int id, string nodeName, bool matchWholeWord)
        {
            string sql = null;
            if (matchWholeWord)
            {
                // The name is converted to half-width and upper-cased, and the column is
                // upper-cased too, so the comparison ignores case and full-width forms. The id
                // argument is the parent id.
                sql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and upper(nodename)='{2}'", iTreeID, id, Parser.SBC2DBC(Parser.PrepareParamater(nodeName)).ToUpper());
            }
            else
            {
                // Without whole-word matching this is a suffix match ('%name'). A sibling whose
                // name only ends with nodeName also counts as existing.
                sql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and nodename like '%{2}'", iTreeID, id, Parser.SBC2DBC(Parser.PrepareParamater(nodeName)));
            }

            int iCount = Convert.ToInt32(DBHelper.ExecuteScalar(sql));
            return iCount > 0;
        }
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exists(int iTreeID, int id, string nodeName, DbTransaction trans, bool matchWholeWord)
        {
            string sql = null;
            if (matchWholeWord)
            {
                sql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and upper(nodename)='{2}'", iTreeID, id, Parser.SBC2DBC(Parser.PrepareParamater(nodeName)).ToUpper());
            }
            else
            {
                sql = string.Format("select count(id) from treenode where treeid={0} and parentid={1} and nodename like '%{2}'", iTreeID, id, Parser.SBC2DBC(Parser.PrepareParamater(nodeName)));
            }
            int iCount = Convert.ToInt32(DBHelper.ExecuteScalar(sql, trans as MYDBTransaction));
            return iCount > 0;
        }
        /// <summary>
        /// 是否已存在
        /// </summary>
        public bool Exists(int iTreeID, string nodeTag)
        {
            // Only nodes whose path is null are counted, so a node with a saved resume path does
            // not block the tag.
            string sql = string.Format("select count(id) from treenode where treeid={0} and upper(nodetag)='{1}' and path isnull", iTreeID, Parser.PrepareParamater(nodeTag));
            int iCount = Convert.ToInt32(DBHelper.ExecuteScalar(sql));
            return iCount > 0;
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewFolder(TreeNodeInfo parentTreeNodeInfo, string folderName)
        {
            if (folderName == null) folderName = GetNextNewFolderName(parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID);
            else folderName = Parser.SBC2DBC(folderName);
            // The max rowid is read before the insert. A larger value afterwards identifies the
            // new row; otherwise null is returned.
            int iMaxID = GetMaxID();
            int iTreeNodeTypeID = DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");
            int iImageID = DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");
            // The folder is appended after the last sibling that isn't in the recycle bin.
            int iSeqNO = GetNextSeqNo(parentTreeNodeInfo.ID);
            string sql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";
            sql = string.Format(sql, parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID, iSeqNO, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));
            DBHelper.ExecuteSql(sql);
            int newMaxID = GetMaxID();
            if (newMaxID > iMaxID)
                return GetTreeNodeInfoByID(newMaxID);
            else
                return null;
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewRootFolder(int iTreeID, string folderName)
        {
            if (folderName == null) folderName = GetNextNewFolderName(iTreeID, 0);
            else folderName = Parser.SBC2DBC(folderName);
            int iMaxID = GetMaxID();
            int iTreeNodeTypeID = DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");
            int iImageID = DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");
            int iSeqNO = GetNextSeqNo(0);
            string sql = "insert into treenode(treeid,parentid,seqno,treenodetypeid,imageid,nodename) values({0},{1},{2},{3},{4},'{5}')";
            sql = string.Format(sql, iTreeID, 0, iSeqNO, iTreeNodeTypeID, iImageID, Parser.PrepareParamater(folderName));
            DBHelper.ExecuteSql(sql);
            int newMaxID = GetMaxID();
            if (newMaxID > iMaxID)
                return GetTreeNodeInfoByID(newMaxID);
            else
                return null;
        }
        /// <summary>
        /// 重命名树节点
        /// </summary>
        public TreeNodeInfo Rename(int id, string newName)
        {
            string sql = string.Format("update treenode set nodename='{0}' where id={1}", Parser.SBC2DBC(Parser.PrepareParamater(newName)), id);
            DBHelper.ExecuteSql(sql);
            return GetTreeNodeInfoByID(id);

        }

        public Dictionary<int, TreeNodeInfo> RenameBatch(Dictionary<int, string> dataList,EventHandler onUpdating,EventHandler updateSuccess,EventHandler updateError)
        {
            Dictionary<int, TreeNodeInfo> newDataList = new Dictionary<int, TreeNodeInfo>();
            // Every rename, and the re-read of each node, runs in one transaction, so any failure
            // undoes all of them and returns null.
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                foreach (int id in dataList.Keys)
                {
                    // The three handlers are called without null checks, so callers must supply
                    // all of them.
                    onUpdating(null, null);
                    string sql = string.Format("update treenode set nodename='{0}' where id={1}", Parser.SBC2DBC(Parser.PrepareParamater(dataList[id])), id);
                    DBHelper.ExecuteSqlWithTransaction(sql, trans);
                    TreeNodeInfo newData = GetTreeNodeInfoByID(id, trans);
                    if (newData != null) 
                        newDataList.Add(id, newData);
                }
                trans.Commit();
                updateSuccess(null, null); 
            }
            catch 
            { 
                trans.Rollback();
                updateError(null, null);
                return null;
            }
            finally { DBHelper.Connection.Close(); }
            return newDataList;
        }
        /// <summary>
        /// 移动树节点
        /// </summary>
        public TreeNodeInfo ChangeParent(int id, int iParentID)
        {
            int iSeqNO = GetNextSeqNo(iParentID);
            string sql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", iParentID, iSeqNO, id);
            DBHelper.ExecuteSql(sql);
            return GetTreeNodeInfoByID(id);
        }
        /// <summary>
        /// 同级移动
        /// </summary>
        public TreeNodeInfo MoveTreeNodeInSameLevelMode(int id, int iParentID, int iNewSeqNo)
        {
            // Shifts siblings at or after the target slot down by one to make room, leaving the
            // recycle sentinel alone. It must run before the node is written into iNewSeqNo, or
            // the node would be shifted too.
            string sql = string.Format("update treenode set seqno=seqno+1 where parentid={0} and seqno>={1} and seqno<99999999", iParentID, iNewSeqNo);
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                DBHelper.ExecuteSqlWithTransaction(sql, trans);
                sql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", iParentID, iNewSeqNo, id);
                DBHelper.ExecuteSqlWithTransaction(sql, trans);
                TreeNodeInfo data = GetTreeNodeInfoByID(id, trans);
                trans.Commit();
                return data;
            }
            catch { trans.Rollback(); return null; }
            finally { DBHelper.Connection.Close(); }

        }
        /// <summary>
        /// 保存续传路径
        /// </summary>
        public bool SaveResumePath(List<TreeNodeInfo> items)
        {
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            string sql = null;
            try
            {
                foreach (TreeNodeInfo info in items)
                {
                    // A null Path clears the column and a non-null Path stores it; both run in one
                    // transaction.
                    if (info.Path == null)
                    {
                        sql = string.Format("update treenode set path=null where id={0}", info.ID);
                    }
                    else
                    {

                        sql = string.Format("update treenode set path='{0}' where id={1}", Parser.PrepareParamater(info.Path), info.ID);
                    }
                    DBHelper.ExecuteSqlWithTransaction(sql, trans);
                }
                trans.Commit();
                return true;
            }
            catch { trans.Rollback(); return false; }
            finally { DBHelper.Connection.Close(); }
        }
        /// <summary>
        /// 删除树节点
        /// </summary>
        public bool DeleteTreeNodeBatch(List<TreeNodeInfo> treeNodeInfoDelete)
        {
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                DeleteTreeNodeBatch(treeNodeInfoDelete, trans);
                trans.Commit();
                return true;
            }
            catch { trans.Rollback(); return false; }
            finally { DBHelper.Connection.Close(); }
        }



        private void DeleteTreeNodeBatch(List<TreeNodeInfo> treeNodeInfoDelete, MYDBTransaction trans)
        {
            foreach (TreeNodeInfo nodeInfo in treeNodeInfoDelete)
            {
                // The node row is deleted and then its object row, if ObjectID>0. Child rows are
                // not touched here, so callers must list every node to be deleted.
                DBHelper.ExecuteSqlWithTransaction(string.Format("delete from treenode where id={0}", nodeInfo.ID), trans);
                if (nodeInfo.ObjectID > 0)
                {
                    DBHelper.ExecuteSqlWithTransaction(string.Format("delete from object where id={0}", nodeInfo.ObjectID), trans);
                }
            }
        }
        /// <summary>
        /// 移动树节点操作
        /// </summary>
        public bool ChangeParentBatch(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos)
        {
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                ChangeParentBatch(parentChangedNodeInfos, trans);
                trans.Commit();
                return true;
            }
            catch { trans.Rollback(); return false; }
            finally { DBHelper.Connection.Close(); }

        }

        private void ChangeParentBatch(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos, MYDBTransaction trans)
        {
            foreach (TreeNodeInfo nodeInfo in parentChangedNodeInfos.Keys)
            {
                int iParentID = parentChangedNodeInfos[nodeInfo].ID;
                // This runs inside the transaction, so moving several nodes to the same parent
                // sees earlier moves and gives them consecutive seqno values.
                object obj = DBHelper.ExecuteScalar(string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", iParentID), trans);
                int iSeqNO = 1;
                if (obj != null && !(obj is DBNull))
                {
                    iSeqNO = Convert.ToInt32(obj) + 1;
                }
                string sql = string.Format("update treenode set parentid={0},seqno={1} where id={2}", iParentID, iSeqNO, nodeInfo.ID);
                DBHelper.ExecuteSqlWithTransaction(sql, trans);
                // The passed-in objects are changed even if a later step fails and the transaction
                // rolls back.
                nodeInfo.ParentID = iParentID;
                nodeInfo.SeqNO = iSeqNO;
            }
        }
        /// <summary>
        /// 合并树节点操作
        /// </summary>
        public bool MergeTreeNode(Dictionary<TreeNodeInfo, TreeNodeInfo> parentChangedNodeInfos, List<TreeNodeInfo> deletedTreeNodeInfos)
        {
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                // Children are moved before the emptied nodes are deleted, all in one transaction,
                // so a merge applies completely or not at all.
                ChangeParentBatch(parentChangedNodeInfos, trans);
                DeleteTreeNodeBatch(deletedTreeNodeInfos, trans);
                trans.Commit();
                return true;
            }
            catch { trans.Rollback(); return false; }
            finally { DBHelper.Connection.Close(); }
        }
        /// <summary>
        /// 交换两节点的位置
        /// </summary>
        public bool SwapPosition(TreeNodeInfo srcNodeInfo, TreeNodeInfo desNodeInfo)
        {
            // Only siblings can swap places; otherwise nothing is written and false is returned.
            if (srcNodeInfo.ParentID != desNodeInfo.ParentID) return false;
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                string sql1 = string.Format("update treenode set seqno={0} where id={1}", desNodeInfo.SeqNO, srcNodeInfo.ID);
                string sql2 = string.Format("update treenode set seqno={0} where id={1}", srcNodeInfo.SeqNO, desNodeInfo.ID);
                DBHelper.ExecuteSqlWithTransaction(sql1, trans);
                DBHelper.ExecuteSqlWithTransaction(sql2, trans);
                trans.Commit();
                // The in-memory seqno values are swapped only after the commit, so a failed swap
                // leaves the objects as they were.
                int iNodeInfo = srcNodeInfo.SeqNO;
                srcNodeInfo.SeqNO = desNodeInfo.SeqNO;
                desNodeInfo.SeqNO = iNodeInfo;
                return true;
            }
            catch { trans.Rollback(); return false; }
            finally { DBHelper.Connection.Close(); }
        }

        public DbConnection GetConnection()
        {
            return DBHelper.Connection;
        }

        internal TreeNodeInfo InsertDocumentTreeNode(TreeNodeInfo srcNodeInfo, bool isFromTemplate, string nodeName, int objectid, MYDBTransaction trans)
        {
            int iMaxID = GetMaxID(trans);

            string sql = "select * from treenode where (1=0)";
            DataTable dt = DBHelper.DataTable(sql, trans);
            DataRow row = dt.NewRow();
            row["TreeID"] = srcNodeInfo.TreeID;
            int parentID = srcNodeInfo.ParentID;
            int imageID = srcNodeInfo.ImageID;
            // When the node comes from a template, the source node becomes the parent, and the
            // image is 9 for type ids 7–10 or ImageID+1 for other types.
            if (isFromTemplate)
            {
                parentID = srcNodeInfo.ID;
                if (srcNodeInfo.TreeNodeTypeID == 7 || srcNodeInfo.TreeNodeTypeID == 8 || srcNodeInfo.TreeNodeTypeID == 9 || srcNodeInfo.TreeNodeTypeID == 10)
                {
                    imageID = 9;
                }
                else
                {
                    imageID = srcNodeInfo.ImageID + 1;
                }
            }
            row["SeqNO"] = GetNextSeqNo(parentID, true, trans);
            row["ParentID"] = parentID;
            row["TreeNodeTypeID"] = (int)TreeNodeTypeEnum.File;
            row["ImageID"] = imageID;
            row["NodeName"] = Parser.SBC2DBC(nodeName);
            row["TemplateUniqueID"] = srcNodeInfo.TemplateUniqueID;
            row["TemplateID"] = srcNodeInfo.TemplateID;
            row["ObjectID"] = objectid;
            dt.Rows.Add(row);
            DBHelper.Update(dt, sql, trans);
            int newMaxID = GetMaxID(trans);
            if (newMaxID > iMaxID) { return GetTreeNodeInfoByID(newMaxID, trans); }
            else { return null; }
        }
        /// <summary>
        /// 插入树节点
        /// </summary>
        public TreeNodeInfo InsertTreeNode(int iTreeID, int iParentID, int iSeqNO, int iTreeNodeTypeID, int iImageID, string strNodeName, string templateUniqueID, int iTemplateID, int iObjectID, string strPath, string strNodeTag)
        {
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                TreeNodeInfo result = InsertTreeNode(iTreeID, iParentID, iSeqNO, iTreeNodeTypeID, iImageID, strNodeName, templateUniqueID, iTemplateID, iObjectID, strPath, strNodeTag, trans);
                trans.Commit();
                return result;
            }
            catch { trans.Rollback(); return null; }
            finally { DBHelper.Connection.Close(); }
        }


        public TreeNodeInfo InsertTreeNode(int iTreeID, int iParentID, int iSeqNO, int iTreeNodeTypeID, int iImageID, string strNodeName, string templateUniqueID, int iTemplateID, int iObjectID, string strPath, string strNodeTag, DbTransaction trans)
        {
            MYDBTransaction mytrans = trans as MYDBTransaction;
            int iMaxID = GetMaxID(mytrans);
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("insert into treenode(");
            sbSql.Append("treeid,seqno,parentid,treenodetypeid,imageid,nodename,templateuniqueid,templateid,objectid,path,nodetag) ");
            sbSql.Append("values(");
            sbSql.Append(iTreeID).Append(",");
            sbSql.Append(iSeqNO).Append(",");
            sbSql.Append(iParentID).Append(",");
            sbSql.Append(iTreeNodeTypeID).Append(",");
            sbSql.Append(iImageID).Append(",");
            // Template unique id is always quoted, even if it is null. TemplateID and ObjectID of
            // 0 or less, and a null path or tag, are stored as SQL null.
            sbSql.Append("'").Append(Parser.PrepareParamater(strNodeName)).Append("',");
            sbSql.Append("'").Append(Parser.PrepareParamater(templateUniqueID)).Append("',");
            if (iTemplateID > 0) { sbSql.Append(iTemplateID).Append(","); }
            else { sbSql.Append("null,"); }
            if (iObjectID > 0) { sbSql.Append(iObjectID).Append(","); }
            else { sbSql.Append("null,"); }
            if (strPath != null) { sbSql.Append("'").Append(Parser.PrepareParamater(strPath)).Append("',"); }
            else { sbSql.Append("null,"); }
            if (strNodeTag != null) { sbSql.Append("'").Append(Parser.PrepareParamater(strNodeTag)).Append("')"); }
            else { sbSql.Append("null)"); }
            DBHelper.ExecuteSqlWithTransaction(sbSql.ToString(), mytrans);
            int newMaxID = GetMaxID(mytrans);
            if (newMaxID > iMaxID) { return GetTreeNodeInfoByID(newMaxID, mytrans); }
            else { return null; }
        }
        /// <summary>
        /// 拖拽资料库树节点
        /// </summary>
        public DataTable BatchInsertTreeNodeDragFromTemplate(List<TreeNodeInfo> templateInfos, int iToParentID, EventHandler workingEvent, EventHandler successfulEvent, EventHandler errorEvent)
        {
            // The max id is taken before inserting. Rows with id above it are returned as the
            // copied nodes, and if there are none the work is rolled back.
            int iMaxID = GetMaxID();
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {

                int pID = 0;
                DataTable dt = DBHelper.DataTable("select * from treenode where (1=0)", trans);
                foreach (TreeNodeInfo templateInfo in templateInfos)
                {
                    DataRow row = dt.NewRow();
                    row["ID"] = templateInfo.ID;
                    row["TreeID"] = templateInfo.TreeID;
                    row["SeqNO"] = templateInfo.SeqNO;
                    row["ParentID"] = templateInfo.ParentID;
                    row["TreeNodeTypeID"] = templateInfo.TreeNodeTypeID;
                    row["ImageID"] = templateInfo.ImageID;
                    row["NodeName"] = templateInfo.NodeName;
                    row["TemplateUniqueID"] = templateInfo.TemplateUniqueID;
                    if (templateInfo.TemplateID > 0) row["TemplateID"] = templateInfo.TemplateID;
                    if (templateInfo.ObjectID > 0) row["ObjectID"] = templateInfo.ObjectID;
                    row["Path"] = templateInfo.Path;
                    row["NodeTag"] = templateInfo.NodeTag;
                    dt.Rows.Add(row);
                }
                // The first item's ParentID is used as the root of the copy, so templateInfos must
                // not be empty and must start with a top-level node.
                pID = templateInfos[0].ParentID;
                BatchInsertTreeNodeDragFromTemplate(dt, pID, iToParentID, workingEvent, trans);
                DataTable dtResult = DBHelper.DataTable("select * from treenode where id>" + iMaxID.ToString(), trans);
                if (dtResult.Rows.Count > 0)
                {
                    trans.Commit();
                    successfulEvent(null, EventArgs.Empty);
                }
                else
                {
                    trans.Rollback();
                    dtResult.Clear();
                    errorEvent(null, EventArgs.Empty);
                }
                return dtResult;

            }
            catch
            {
                trans.Rollback();
                errorEvent(null, EventArgs.Empty);
                throw;
            }
            finally
            {
                DBHelper.Connection.Close();
            }
        }

        /// <summary>
        /// Copies the template rows under iParentID to iToParentID, appending each in turn, then
        /// recurses with the new id as the parent. A null insert result throws, which makes the
        /// caller roll back.
        /// </summary>
        private void BatchInsertTreeNodeDragFromTemplate(DataTable dt, int iParentID, int iToParentID, EventHandler workingEvent, MYDBTransaction trans)
        {
            DataRow[] rows = dt.Select("ParentID=" + iParentID.ToString());
            foreach (DataRow row in rows)
            {
                TreeNodeInfo info = Parser.ParseFromDataRow<TreeNodeInfo>(row);
                int iNewSeqNO = GetNextSeqNo(iToParentID, true, trans);
                TreeNodeInfo result = InsertTreeNode(info.TreeID, iToParentID, iNewSeqNO, info.TreeNodeTypeID, info.ImageID, info.NodeName, info.TemplateUniqueID, info.TemplateID, info.ObjectID, info.Path, info.NodeTag, trans);
                if (result != null)
                {
                    workingEvent(null, EventArgs.Empty);
                    BatchInsertTreeNodeDragFromTemplate(dt, info.ID, result.ID, workingEvent, trans);
                }
                else
                    throw new Exception("从模板库拖拽添加节点时出错！");
            }
        }
        /// <summary>
        /// 拖拽摘要模板树节点
        /// </summary>
        internal TreeNodeInfo InsertSummaryTreeNode(string templateUniqueID, int templateId, int iParentID, string nodeName, int objectid, bool forwardSeqNo, MYDBTransaction trans)
        {
            int iMaxID = GetMaxID(trans);

            string sql = "select * from treenode where (1=0)";
            DataTable dt = DBHelper.DataTable(sql, trans);
            DataRow row = dt.NewRow();
            // Summary nodes are always written to tree 1.
            row["TreeID"] = 1;
            row["SeqNO"] = GetNextSeqNo(iParentID, forwardSeqNo, trans);
            row["ParentID"] = iParentID;
            row["TreeNodeTypeID"] = (int)TreeNodeTypeEnum.SummaryFile;
            row["ImageID"] = (int)FileImageEnum.SummaryFile;
            row["NodeName"] = Parser.SBC2DBC(nodeName);
            row["TemplateUniqueID"] = templateUniqueID;
            row["TemplateID"] = templateId;
            row["ObjectID"] = objectid;
            dt.Rows.Add(row);
            DBHelper.Update(dt, sql, trans);
            int newMaxID = GetMaxID(trans);
            if (newMaxID > iMaxID) { return GetTreeNodeInfoByID(newMaxID, trans); }
            else { return null; }
        }
    }
}
