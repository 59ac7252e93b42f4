/*
 * Creates document nodes from a template, one at a time or in a batch, each call inside a single
 * transaction on m_DB's connection, which is opened at the start and closed in finally. For each
 * document, ObjectProvider.InsertObject first stores an object built from the template data. A
 * free node name is then found by appending "-n" to docName and probing TreeNodeProvider.Exists
 * under the template node. Finally a document tree node linked to the new object's ID is inserted.
 * A null result from either provider rolls back the whole transaction, and an exception rolls back
 * and is rethrown.
 */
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
    public partial class DataBase
    {
        // 招标号。
        private string m_BidNO;
        // 锁定类型。
        private int m_LockType;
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
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                // If the object insert returns null, the transaction is rolled back and null is
                // returned, so no tree node is created.
                ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, null, 0, IsPartSummary, userID, sqlTran);
                if (objData == null)
                {
                    sqlTran.Rollback();
                    return null;
                }
                // Example: if "Doc-1" and "Doc-2" already exist under the template node, the loop
                // stops at n = 3 and uses "Doc-3".
                int n = 1;
                string nodeName = docName + "-" + n.ToString();
                while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, nodeName, sqlTran, false))
                {
                    n++;
                    nodeName = docName + "-" + n.ToString();
                }
                // The node is inserted under the template node's own ID and linked to objData.ID.
                // A null node rolls back the object insert too, and that null is what the caller
                // receives.
                TreeNodeInfo docNodeInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, templateNodeInfo.ID, true, nodeName, objData.ID, sqlTran);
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
                // The rollback happens before the rethrow, so the caller gets the original
                // exception with nothing written; finally still closes the connection.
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
            m_DB.Connection.Open();
            MYDBTransaction sqlTran = m_DB.Connection.BeginTransaction();
            try
            {
                int n = 1;
                // With count = 0 the loop does not run, and 0 == count, so the empty result is
                // committed and afterCreateEvent fires. With a negative count the check fails, so
                // it rolls back and errorEvent fires.
                for (int i = 1; i <= count; i++)
                {
                    ObjectDataInfo objData = ObjectProvider.InsertObject(templateData, null, 0, IsPartSummary, userID, sqlTran);
                    if (objData == null)
                    {
                        // After Clear, result.Count is 0, which differs from any positive count,
                        // so the check below rolls back every document created so far.
                        result.Clear();
                        break;
                    }
                    // n is not reset between iterations, so each new document starts probing at
                    // the name just used and relies on Exists finding that node to move on to the
                    // next number.
                    string nodeName = docName + "-" + n.ToString();
                    while (TreeNodeProvider.Exists(templateNodeInfo.TreeID, templateNodeInfo.ID, nodeName, sqlTran, false))
                    {
                        n++;
                        nodeName = docName + "-" + n.ToString();
                    }
                    TreeNodeInfo docNodeInfo = TreeNodeProvider.InsertDocumentTreeNode(templateNodeInfo, templateNodeInfo.ID, true, nodeName, objData.ID, sqlTran);
                    if (docNodeInfo != null)
                    {
                        result.Add(docNodeInfo);
                        // creatingEvent fires once per node with a null sender, before any commit,
                        // so progress reports nodes that may still be rolled back. The handlers
                        // are called without a null check, and a null handler throws into the
                        // catch block.
                        creatingEvent(null,EventArgs.Empty);
                    }
                    else
                    {
                        result.Clear();
                        break;
                    }
                }
                // The transaction is committed only when every requested document was created, and
                // afterCreateEvent runs only after that commit succeeds.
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
                // errorEvent is raised before the rethrow, so handlers see the failure while the
                // result list is already empty.
                sqlTran.Rollback();
                result.Clear();
                errorEvent(null, EventArgs.Empty);
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
    }
}
