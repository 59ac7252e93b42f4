/*
 * Moves data between the current database and a separate database file, which is opened through
 * its own DBHelper. Export recreates each listed table in that file and writes the supplied rows
 * within one transaction. The Get methods read tree nodes, objects, attachments and raw records
 * back out of such a file. Import reads those tables and lets a subscriber adjust them through
 * OnBeforeImport. It then hands them to DataBase.Import, which does the actual merge and whose
 * result it returns.
 */
using System;
using System.Collections.Generic;
using Informant.DataProvider.System;
using System.Data;
using System.Data.Common;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// Receives the object and raw-record tables read from the import file before they are passed
    /// on, so a handler can change their rows in place.
    /// </summary>
    public delegate void BeforeImportHandler(DataTable dtObject,
        DataTable dtRawObject);
    public class ExportImportProvider
    {
        DBHelper m_DB;
        internal ExportImportProvider()
        { }
        /// <summary>
        /// This is the only path that sets m_DB; the internal constructor leaves it null. The
        /// connection string names the given file as its data source, and every other method uses
        /// the DBHelper created here.
        /// </summary>
        public static ExportImportProvider CreateInstance(string exportFile)
        {
            MYDBConnectionStringBuilder strBuilder = new MYDBConnectionStringBuilder();
            strBuilder.DataSource = exportFile;
            ExportImportProvider ret = new ExportImportProvider();
            ret.m_DB = DBHelper.CreateInstance(strBuilder.ConnectionString);
            return ret;
        }
        public void Export(DataSet ds,
            EventHandler onCreating,
            EventHandler successEvent,
            EventHandler errorEvent)
        {
            // The connection is opened explicitly so it stays open across every statement sharing
            // the one transaction. The finally block closes it whether the export succeeds or
            // fails.
            m_DB.Connection.Open();
            MYDBTransaction trans = m_DB.Connection.BeginTransaction();
            try
            {
                DataTable dtTableList = ds.Tables["TableList"];
                foreach (DataRow dr in dtTableList.Rows)
                {
                    // Each TableList row supplies a table's create statement in sql and its name
                    // in tbl_name. The word autoincrement is stripped from the statement, so the
                    // new columns do not generate their own values.
                    string strCreateTable = dr["sql"].ToString().Replace("autoincrement", "");
                    string tableName = dr["tbl_name"].ToString();
                    m_DB.ExecuteSqlWithTransaction(strCreateTable, trans);

                    string sql = "select * from " + tableName;
                    // A listed table with no DataTable of the same name in ds is still created,
                    // but left empty.
                    DataTable dt = ds.Tables[tableName];
                    if (dt != null)
                    {
                        foreach (DataRow drExport in dt.Rows)
                        {
                            // Marking every row Added makes the update write each one as a new
                            // row, even rows that arrived Unchanged. SetAdded throws for a row in
                            // any other state, which rolls the whole export back.
                            drExport.SetAdded();
                        }
                        m_DB.Update(dt, sql, trans);
                    }
                }
                trans.Commit();//提交事物进行下面操作
            }
            catch
            {
                // Any failure undoes every table created and every row written so far, then
                // rethrows the original exception to the caller.
                trans.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
        
        public DataTable GetTreeNodeList(int iTreeID)
        {
            string sql = null;
            // The left join keeps nodes without an object, giving them null category columns.
            // Nodes with a seqno of 99999999 or higher are left out. Ordering by parentid then
            // seqno lists the children of each parent together and in sequence.
            sql = string.Format("select a.*,b.Cat1ID,b.Cat2ID,b.Cat3ID from treenode a left join object b on a.objectid=b.id where a.treeid={0} and a.seqno<99999999 order by a.parentid,a.seqno", iTreeID);
            
            DataTable dtTreeNode = m_DB.DataTable(sql);

            return dtTreeNode;
        }

        public DataTable GetObjectList()
        {            
            return m_DB.DataTable("select * from object");
        }
        public DataTable GetObjectAttachList()
        {
            return m_DB.DataTable("select * from objectattach");
        }
        public DataTable GetRawObjectList()
        {
            // This is an inner join, so raw records whose ObjectID has no object row are not
            // returned.
            return m_DB.DataTable("select a.*,b.Data,b.Inc from rawobject a,object b where a.ObjectID=b.ID");
        }
        public event BeforeImportHandler OnBeforeImport;
        /// <summary>
        /// Reads objects, attachments and raw records from the file in that order and raises
        /// OnBeforeImport once with the object and raw-record tables. The attachment table is not
        /// given to the handler. All three tables then go to project.Import along with the list,
        /// user, parent and rewrite flag.
        /// </summary>
        public List<TNodeInfo> Import(List<TNodeInfo> lstImport,DataBase project,int userID,int parentID,bool isRewrite)
        {
            DataTable dtObject = GetObjectList();
            DataTable dtObjectAttach = GetObjectAttachList();
            DataTable dtRawObject = GetRawObjectList();
            if (OnBeforeImport != null)
            {
                OnBeforeImport(dtObject, dtRawObject);
            }
            return project.Import(lstImport, dtObject, dtObjectAttach, dtRawObject, userID, parentID, isRewrite);
        }
    }
}
