/*
 * Adds and renames rows in the treenode table. It computes the next sequence number under a
 * parent, creates folder nodes, renames nodes in a batch, and inserts document and general nodes.
 * The inserts find the new row by reading GetMaxID before and after the insert; if the ID grew
 * they load that node, otherwise they return null. RenameBatch and the public InsertTreeNode open
 * the shared DBHelper connection, work inside their own transaction and close the connection in
 * finally. InsertDocumentTreeNode and the DbTransaction overload of InsertTreeNode run on a
 * transaction the caller already holds.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using CNBUILDER.DA;
using System.Data;
using Informant.DataProvider.Tree;
using Informant.DataProvider.System;

namespace Informant.DataProvider.Project.Tree
{
    public partial class TreeNodeProvider
    {
        /// <summary>
        /// 获取下一个位置
        /// </summary>
        public int GetNextSeqNo(int parentID)
        {
            // Rows with seqno at or above 99999999 are left out of the maximum. If the children
            // have seqno 1, 2 and 5, the result is 6.
            string sql = string.Format("select max(seqno) from treenode where seqno<99999999 and parentid={0}", parentID);
            object obj = DBHelper.ExecuteScalar(sql);
            // max over no matching rows gives NULL, so a parent with no children starts at 1.
            if (obj == null || obj is DBNull) return 1;
            return Convert.ToInt32(obj) + 1;
        }
        /// <summary>
        /// 新建文件夹
        /// </summary>
        public TreeNodeInfo CreateNewFolder(TreeNodeInfo parentTreeNodeInfo, string folderName)
        {
            // Only a null name gets a generated one; an empty string still goes through SBC2DBC
            // and is stored.
            if (folderName == null) folderName = GetNextNewFolderName(parentTreeNodeInfo.TreeID, parentTreeNodeInfo.ID);
            else folderName = Parser.SBC2DBC(folderName);
            // Recorded before the insert so the new row can be recognised by an ID greater than
            // this one.
            int iMaxID = GetMaxID();
            int iTreeNodeTypeID = System.DataBase.Instance.TreeNodeTypeDictProvider.GetTreeNodeTypeIDByName("文件夹");
            int iImageID = System.DataBase.Instance.TreeNodeImageDictProvider.GetTreeNodeImageIDByName("文件夹关闭");
            // New folders go after the existing children of the parent.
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
        /// Each id raises onUpdating, then its name is updated and the node is read back. Any
        /// exception rolls everything back, raises updateError and returns null. Otherwise the
        /// batch commits, raises updateSuccess and returns the nodes by id. The handlers are
        /// invoked directly, so they must not be null.
        /// </summary>
        public Dictionary<int, TreeNodeInfo> RenameBatch(Dictionary<int, string> dataList,EventHandler onUpdating,EventHandler updateSuccess,EventHandler updateError)
        {
            Dictionary<int, TreeNodeInfo> newDataList = new Dictionary<int, TreeNodeInfo>();
            DBHelper.Connection.Open();
            MYDBTransaction trans = DBHelper.Connection.BeginTransaction();
            try
            {
                foreach (int id in dataList.Keys)
                {
                    onUpdating(null, null);
                    string sql = string.Format("update treenode set nodename='{0}' where id={1}", Parser.PrepareParamater(Parser.SBC2DBC(dataList[id])), id);
                    DBHelper.ExecuteSqlWithTransaction(sql, trans);
                    // Reading through the same transaction sees the name that has not been
                    // committed yet. An id with no row is left out of the result.
                    TreeNodeInfo newData = GetTreeNodeInfoByID(id, trans);
                    if (newData != null) 
                        newDataList.Add(id, newData);
                }
                // The batch commits only after every update has succeeded, so one failure undoes
                // the whole batch.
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
        internal TreeNodeInfo InsertDocumentTreeNode(TreeNodeInfo srcNodeInfo, bool isFromTemplate, string nodeName, int objectid, MYDBTransaction trans)
        {
            int iMaxID = GetMaxID(trans);

            // The always-false filter returns no rows but gives the table's schema, which is used
            // to build the new row.
            string sql = "select * from treenode where (1=0)";
            DataTable dt = DBHelper.DataTable(sql, trans);
            DataRow row = dt.NewRow();
            row["TreeID"] = srcNodeInfo.TreeID;
            // By default the new node is a sibling of the source node and uses the source node's
            // image.
            int parentID = srcNodeInfo.ParentID;
            int imageID = srcNodeInfo.ImageID;
            // From a template, the new node becomes a child of the source node. Types 7 to 10 use
            // image 9; any other type uses the source image plus one.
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
            // The sequence number is taken under whichever parent was chosen above, inside the
            // caller's transaction.
            row["SeqNO"] = GetNextSeqNo(parentID, true, trans);
            row["ParentID"] = parentID;
            // The type is always File, whatever the source node's type is.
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
            // Any exception rolls back and returns null, so a failure looks the same to the caller
            // as no new ID.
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
            // Cast with as, so mytrans is null for any other DbTransaction type.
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
            sbSql.Append("'").Append(Parser.PrepareParamater(strNodeName)).Append("',");
            sbSql.Append("'").Append(Parser.PrepareParamater(templateUniqueID)).Append("',");
            // A template or object ID of zero or less is stored as NULL.
            if (iTemplateID > 0) { sbSql.Append(iTemplateID).Append(","); }
            else { sbSql.Append("null,"); }
            if (iObjectID > 0) { sbSql.Append(iObjectID).Append(","); }
            else { sbSql.Append("null,"); }
            // A null path or tag is written as SQL NULL rather than as a quoted string.
            if (strPath != null) { sbSql.Append("'").Append(Parser.PrepareParamater(strPath)).Append("',"); }
            else { sbSql.Append("null,"); }
            if (strNodeTag != null) { sbSql.Append("'").Append(Parser.PrepareParamater(strNodeTag)).Append("')"); }
            else { sbSql.Append("null)"); }
            DBHelper.ExecuteSqlWithTransaction(sbSql.ToString(), mytrans);
            int newMaxID = GetMaxID(mytrans);
            if (newMaxID > iMaxID) { return GetTreeNodeInfoByID(newMaxID, mytrans); }
            else { return null; }
        }
    }
}
