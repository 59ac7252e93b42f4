/*
 * Reads and writes rows of the object table and keeps the single project row's LastModifyDate in
 * step with content changes. All SQL goes through the DBHelper property, which must be assigned
 * before any call. Most operations come in three forms. One runs on DBHelper's own connection. One
 * runs on a caller-supplied MYDBTransaction. A 'T' form runs on the shared DataBase.TRANSACTION,
 * where the caller owns commit and rollback. Inserts find the new row by comparing max(rowid)
 * before and after, then re-read it by id. The category queries join object to the top-level nodes
 * of treenode tree 1, ordered by seqno.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CNBUILDER.DA;
using Informant.DataProvider.Template;
using Informant.DataProvider.System;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// Holds no state beyond the DBHelper, and none of its methods cache rows, so every call reads
    /// the database again.
    /// </summary>
    public partial class ObjectDataProvider
    {
        #region 字段
        /// <summary>
        /// Every query and update in this class goes through this helper, set from outside through
        /// the DBHelper property.
        /// </summary>
        private DBHelper m_DB;
        #endregion
        /// <summary>
        /// Leaves m_DB unset. Code in this assembly that creates the provider must assign DBHelper
        /// before calling any method, or the first call throws a NullReferenceException.
        /// </summary>
        internal ObjectDataProvider()
        {
   
        }
        #region 属性
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
        #endregion

        /// <summary>
        /// Returns every column of every object row, including the Data and Inc bytes.
        /// </summary>
        public DataTable GetObjectList()
        {
            return DBHelper.DataTable("select * from object");
        }

        public DataTable GetObjectListByLastModifyDate(DateTime modifiyDate)
        {
            // Fractions of a second in modifiyDate are dropped before formatting, and the
            // comparison is strict. A row whose stored time equals the truncated value is
            // therefore not returned.
            string strSQL = string.Format("select * from object where lastmodifydate>'{0}'",modifiyDate.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable dt = DBHelper.DataTable(strSQL);

            return dt;
        }

        #region 根据ID获取
        /// <summary>
        /// Returns null rather than throwing when no row has the id. Otherwise the first row is
        /// mapped through Parser.ParseFromDataRow.
        /// </summary>
        public ObjectDataInfo GetObjectDataInfoByID(int id)
        {
            string strSQL = string.Format("select * from object where id={0}", id);
            DataTable table = DBHelper.DataTable(strSQL);
            if (table.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectDataInfo>(table.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// Same lookup run on the given transaction. The InsertObject overloads use it to read back
        /// a row they have just written on that transaction.
        /// </summary>
        public ObjectDataInfo GetObjectDataInfoByID(int id,MYDBTransaction trans)
        {
            string strSQL = string.Format("select * from object where id={0}", id);
            DataTable table = DBHelper.DataTable(strSQL,trans);
            if (table.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectDataInfo>(table.Rows[0]);
            }
            return null;
        }

        #endregion

        #region 新增
        /// <summary>
        /// Builds a new object row from template data and always gives it status 2. Cat3Token,
        /// S_Flag, user and the part-summary flag come from the arguments, and CreateDate and
        /// LastModifyDate share one timestamp. The project row is then touched. Everything runs on
        /// trans, so nothing is kept unless the caller commits.
        /// </summary>
        public ObjectDataInfo InsertObject(TemplateDataInfo templateData, string strCat3Token, int s_flag, bool IsPartSummary, int userID, MYDBTransaction trans)
        {
            // Highest rowid before the insert. It is compared with the value after the insert to
            // tell whether a row was added.
            int objid0 = GetMaxID(trans);

            // The always-false filter returns no rows but yields an empty table with the object
            // columns, ready for NewRow. The same text is handed to DBHelper.Update.
            string strSQL = "select * from object where (1=0)";
            DataTable table = DBHelper.DataTable(strSQL, trans);

            DateTime now = DateTime.Now;
            DataRow row = table.NewRow();
            row["Name"] = templateData.Name;
            row["Serial"] = templateData.Serial;
            row["ObjectTypeID"] = templateData.ObjectTypeID;
            row["FileTypeID"] = templateData.FileTypeID;
            row["CategoryID"] = templateData.CategoryID;
            row["Cat1ID"] = templateData.Cat1ID;
            row["Cat2ID"] = templateData.Cat2ID;
            row["Cat3ID"] = templateData.Cat3ID;
            row["Cat4ID"] = templateData.Cat4ID;
            row["Cat3Token"] = strCat3Token;
            row["S_Flag"] = s_flag;
            row["LastModifyDate"] = now;
            row["CreateDate"] = now;
            row["UserID"] = userID;
            row["ObjectStatusID"] = 2; //状态，2代表数据不完整
            row["Data"] = templateData.Data;
            row["Inc"] = templateData.Inc;
            row["IsPartSummary"] = IsPartSummary;
            row["Is50300"] = templateData.Is50300;
            table.Rows.Add(row);
            DBHelper.Update(table, strSQL, trans);

            // The project's LastModifyDate moves only when exactly one project row exists. With
            // zero or several rows it is left alone.
            strSQL = "select * from project";
            table = DBHelper.DataTable(strSQL, trans);
            if (table.Rows.Count == 1)
            {
                row = table.Rows[0];
                row["LastModifyDate"] = now;
                DBHelper.Update(table, strSQL, trans);
            }

            // Example: max rowid is 41 before and 42 after, so object 42 is read back on the same
            // transaction. If it is still 41, null is returned.
            int objid = GetMaxID(trans);
            if (objid > objid0)
            {
                return GetObjectDataInfoByID(objid, trans);
            }
            return null;
        }
        
        /// <summary>
        /// Returns 0 for an empty table, where max(rowid) yields NULL, so the first insert compares
        /// against 0.
        /// </summary>
        private int GetMaxID(MYDBTransaction trans)
        {
            string strSQL = "select max(rowid) from object";
            object obj = DBHelper.ExecuteScalar(strSQL, trans);

            if (obj == null || obj is DBNull)
                return 0;
            return Convert.ToInt32(obj);
        }
        /// <summary>
        /// Same as the overload above but on DBHelper's own connection. The inserts that take no
        /// transaction use it.
        /// </summary>
        private int GetMaxID()
        {
            string strSQL = "select max(rowid) from object";
            object obj = DBHelper.ExecuteScalar(strSQL);

            if (obj == null || obj is DBNull)
                return 0;
            return Convert.ToInt32(obj);
        }
        #endregion

        #region 保存对象内容
        /// <summary>
        /// Replaces the Data bytes of one object inside a transaction it opens itself. It never
        /// returns false: a missing id throws, and any failure inside the transaction rolls back
        /// and rethrows.
        /// </summary>
        public bool SaveObjectData(int objID, byte[] data)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL);

            // Anything other than exactly one matching row falls through to the exception at the
            // end.
            if (table.Rows.Count == 1)
            {
                DateTime now = DateTime.Now;
                DataRow row = table.Rows[0];
                row["Data"] = data;
                row["LastModifyDate"] = now;
                // The connection is opened only after the row has been read and changed in memory.
                // The update, the length check and the project-date change then share one
                // transaction.
                DBHelper.Connection.Open();
                MYDBTransaction tran = DBHelper.Connection.BeginTransaction();

                try
                {
                    DBHelper.Update(table, strSQL, tran);

                    // For FileTypeID 1 or 2 the stored length is read back after the update. Under
                    // 1000 bytes (a null Data counts as 0) the save throws, which rolls back both
                    // the content and the project date. Example: 600 bytes of type 2 are rejected,
                    // while 5000 bytes are kept.
                    int fileTypeID = int.Parse(row["FileTypeID"].ToString());
                    if (fileTypeID == 1 || fileTypeID == 2)
                    {
                        if (int.Parse(DBHelper.ExecuteScalar("select ifnull(length(data),0) from object where id=" + objID.ToString(), tran).ToString()) < 1000)
                        {
                            throw new Exception("CELL文档保存错误！ObjID=" + objID.ToString());
                        }
                    }

                    // The project date moves in the same transaction, so it changes only when the
                    // content save commits.
                    strSQL="select * from project";
                    table = DBHelper.DataTable(strSQL, tran);
                    if (table.Rows.Count == 1)
                    {
                        row = table.Rows[0];
                        row["LastModifyDate"] = now;
                        DBHelper.Update(table, strSQL, tran);
                    }
                    tran.Commit();
                    return true;
                }
                catch
                {
                    tran.Rollback();
                    throw;
                }
                finally
                {
                    // Runs after commit or after rollback, so the connection is closed on every
                    // path out of the try block.
                    DBHelper.Connection.Close();
                }
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }
        /// <summary>
        /// Same save as SaveObjectData but on the shared DataBase.TRANSACTION. It neither opens the
        /// connection nor commits or rolls back, so after a failed length check the owner of that
        /// transaction decides what is kept.
        /// </summary>
        public bool SaveObjectDataT(int objID, byte[] data)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL, DataBase.TRANSACTION);

            if (table.Rows.Count == 1)
            {
                DateTime now = DateTime.Now;
                DataRow row = table.Rows[0];
                row["Data"] = data;
                row["LastModifyDate"] = now;
                try
                {
                    DBHelper.Update(table, strSQL, DataBase.TRANSACTION);

                    int fileTypeID = int.Parse(row["FileTypeID"].ToString());
                    if (fileTypeID == 1 || fileTypeID == 2)
                    {
                        if (int.Parse(DBHelper.ExecuteScalar("select ifnull(length(data),0) from object where id=" + objID.ToString(), DataBase.TRANSACTION).ToString()) < 1000)
                        {
                            throw new Exception("CELL文档保存错误！ObjID=" + objID.ToString());
                        }
                    }

                    strSQL = "select * from project";
                    table = DBHelper.DataTable(strSQL, DataBase.TRANSACTION);
                    if (table.Rows.Count == 1)
                    {
                        row = table.Rows[0];
                        row["LastModifyDate"] = now;
                        DBHelper.Update(table, strSQL, DataBase.TRANSACTION);
                    }
                    return true;
                }
                catch
                {
                    throw;
                }
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }
        /// <summary>
        /// Same save with the update, length check and project-date change on the caller's
        /// transaction. Commit, rollback and the connection belong to the caller.
        /// </summary>
        internal bool SaveObjectData(int objID, byte[] data, MYDBTransaction trans)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL, trans);

            if (table.Rows.Count == 1)
            {
                DateTime now = DateTime.Now;
                DataRow row = table.Rows[0];
                row["Data"] = data;
                row["LastModifyDate"] = now;
                try
                {
                    DBHelper.Update(table, strSQL, trans);

                    int fileTypeID = int.Parse(row["FileTypeID"].ToString());
                    if (fileTypeID == 1 || fileTypeID == 2)
                    {
                        if (int.Parse(DBHelper.ExecuteScalar("select ifnull(length(data),0) from object where id=" + objID.ToString(), trans).ToString()) < 1000)
                        {
                            throw new Exception("CELL文档保存错误！ObjID=" + objID.ToString());
                        }
                    }

                    strSQL = "select * from project";
                    table = DBHelper.DataTable(strSQL, trans);
                    if (table.Rows.Count == 1)
                    {
                        row = table.Rows[0];
                        row["LastModifyDate"] = now;
                        DBHelper.Update(table, strSQL, trans);
                    }
                    return true;
                }
                catch
                {
                    throw;
                }
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }

        /// <summary>
        /// Writes only the Inc bytes. Unlike the Data saves, it changes neither the object's nor
        /// the project's LastModifyDate and has no length check. It throws when the id matches no
        /// row, so it only ever returns true.
        /// </summary>
        public bool SaveIncData(int objID, byte[] data)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL);

            if (table.Rows.Count == 1)
            {
                DataRow row = table.Rows[0];
                row["Inc"] = data;
                DBHelper.Update(table, strSQL);
                return true;
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }
        /// <summary>
        /// Inc save with both the read and the write on the shared DataBase.TRANSACTION.
        /// </summary>
        public bool SaveIncDataT(int objID, byte[] data)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL,DataBase.TRANSACTION);

            if (table.Rows.Count == 1)
            {
                DataRow row = table.Rows[0];
                row["Inc"] = data;
                DBHelper.Update(table, strSQL, DataBase.TRANSACTION);
                return true;
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }
        /// <summary>
        /// Inc save with both the read and the write on the given transaction.
        /// </summary>
        public bool SaveIncData(int objID, byte[] data,MYDBTransaction tran)
        {
            string strSQL = string.Format("select * from object where id={0}", objID);
            DataTable table = DBHelper.DataTable(strSQL, tran);

            if (table.Rows.Count == 1)
            {
                DataRow row = table.Rows[0];
                row["Inc"] = data;
                DBHelper.Update(table, strSQL, tran);
                return true;
            }
            throw new Exception("文档不存在！ObjID=" + objID.ToString());
        }
        #endregion

        #region 新增

        /// <summary>
        /// Copies an ObjectDataInfo into a new row, keeping its S_Flag, Cat3Token and
        /// ObjectStatusID. Both dates are replaced with the current time and the user with userID.
        /// ID and SeqNO in objData are not written. The returned object carries the id read back
        /// after the insert, or is null if max(rowid) did not grow.
        /// </summary>
        public ObjectDataInfo InsertObject(ObjectDataInfo objData, bool IsPartSummary, int userID,
                                           MYDBTransaction trans)
        {
            int maxid1 = GetMaxID(trans);
            string strSQL = "select * from object where (1=0)";
            DataTable table = DBHelper.DataTable(strSQL, trans);

            DateTime now = DateTime.Now;
            DataRow row = table.NewRow();
            row["Name"] = objData.Name;
            row["Serial"] = objData.Serial;
            row["ObjectTypeID"] = objData.ObjectTypeID;
            row["FileTypeID"] = objData.FileTypeID;
            row["CategoryID"] = objData.CategoryID;
            row["Cat1ID"] = objData.Cat1ID;
            row["Cat2ID"] = objData.Cat2ID;
            row["Cat3ID"] = objData.Cat3ID;
            row["Cat4ID"] = objData.Cat4ID;
            row["Cat3Token"] = objData.Cat3Token ;
            row["S_Flag"] = objData.S_Flag ;
            row["LastModifyDate"] = now;
            row["CreateDate"] = now;
            row["UserID"] = userID;
            row["ObjectStatusID"] = objData.ObjectStatusID;
            row["Data"] = objData.Data;
            row["Inc"] = objData.Inc;
            row["IsPartSummary"] = IsPartSummary;
            row["Is50300"] = objData.Is50300;
            table.Rows.Add(row);
            DBHelper.Update(table, strSQL, trans);

            strSQL = "select * from project";
            table = DBHelper.DataTable(strSQL, trans);
            if (table.Rows.Count == 1)
            {
                row = table.Rows[0];
                row["LastModifyDate"] = now;
                DBHelper.Update(table, strSQL, trans);
            }

            int maxid2 = GetMaxID(trans);
            if (maxid2 > maxid1)
            {
                return GetObjectDataInfoByID(maxid2, trans);
            }
            return null;
        }

        /// <summary>
        /// Returns one more than the highest s_flag in use: an empty table yields 1, and a maximum
        /// of 7 yields 8. If the scalar text does not parse, TryParse leaves 0 and the result is
        /// again 1.
        /// </summary>
        public int GetNextSFlag()
        {
            string strSQL = "select ifnull(max(s_flag),0) from object";
            int sflag = 0;
            int.TryParse(DBHelper.ExecuteScalar(strSQL).ToString(), out sflag);
            return sflag + 1;
        }
        /// <summary>
        /// Like the overload above, but S_Flag comes from the s_flag argument instead of
        /// objData.S_Flag, for example a value from GetNextSFlag.
        /// </summary>
        public ObjectDataInfo InsertObject(ObjectDataInfo objData, bool IsPartSummary, int userID,int s_flag,
                                   MYDBTransaction trans)
        {
            int maxid1 = GetMaxID(trans);
            string strSQL = "select * from object where (1=0)";
            DataTable table = DBHelper.DataTable(strSQL, trans);

            DateTime now = DateTime.Now;
            DataRow row = table.NewRow();
            row["Name"] = objData.Name;
            row["Serial"] = objData.Serial;
            row["ObjectTypeID"] = objData.ObjectTypeID;
            row["FileTypeID"] = objData.FileTypeID;
            row["CategoryID"] = objData.CategoryID;
            row["Cat1ID"] = objData.Cat1ID;
            row["Cat2ID"] = objData.Cat2ID;
            row["Cat3ID"] = objData.Cat3ID;
            row["Cat4ID"] = objData.Cat4ID;
            row["S_Flag"] = s_flag;
            row["Cat3Token"] = objData.Cat3Token;
            row["LastModifyDate"] = now;
            row["CreateDate"] = now;
            row["UserID"] = userID;
            row["ObjectStatusID"] = objData.ObjectStatusID;
            row["Data"] = objData.Data;
            row["Inc"] = objData.Inc;
            row["IsPartSummary"] = IsPartSummary;
            row["Is50300"] = objData.Is50300;
            table.Rows.Add(row);
            DBHelper.Update(table, strSQL, trans);

            strSQL = "select * from project";
            table = DBHelper.DataTable(strSQL, trans);
            if (table.Rows.Count == 1)
            {
                row = table.Rows[0];
                row["LastModifyDate"] = now;
                DBHelper.Update(table, strSQL, trans);
            }

            int maxid2 = GetMaxID(trans);
            if (maxid2 > maxid1)
            {
                return GetObjectDataInfoByID(maxid2, trans);
            }
            return null;
        }

        /// <summary>
        /// Same copy and read-back as the transactional overloads, but every read and write runs on
        /// DBHelper's own connection with no transaction passed.
        /// </summary>
        public ObjectDataInfo InsertObject(ObjectDataInfo objData, bool IsPartSummary, int userID)
        {
            int maxid1 = GetMaxID();
            string strSQL = "select * from object where (1=0)";
            DataTable table = DBHelper.DataTable(strSQL);

            DateTime now = DateTime.Now;
            DataRow row = table.NewRow();
            row["Name"] = objData.Name;
            row["Serial"] = objData.Serial;
            row["ObjectTypeID"] = objData.ObjectTypeID;
            row["FileTypeID"] = objData.FileTypeID;
            row["CategoryID"] = objData.CategoryID;
            row["Cat1ID"] = objData.Cat1ID;
            row["Cat2ID"] = objData.Cat2ID;
            row["Cat3ID"] = objData.Cat3ID;
            row["Cat4ID"] = objData.Cat4ID;
            row["Cat3Token"] = objData.Cat3Token;
            row["S_Flag"] = objData.S_Flag;
            row["LastModifyDate"] = now;
            row["CreateDate"] = now;
            row["UserID"] = userID;
            row["ObjectStatusID"] = objData.ObjectStatusID;
            row["Data"] = objData.Data;
            row["Inc"] = objData.Inc;
            row["IsPartSummary"] = IsPartSummary;
            row["Is50300"] = objData.Is50300;
            table.Rows.Add(row);
            DBHelper.Update(table, strSQL);

            strSQL = "select * from project";
            table = DBHelper.DataTable(strSQL);
            if (table.Rows.Count == 1)
            {
                row = table.Rows[0];
                row["LastModifyDate"] = now;
                DBHelper.Update(table, strSQL);
            }

            int maxid2 = GetMaxID();
            if (maxid2 > maxid1)
            {
                return GetObjectDataInfoByID(maxid2);
            }
            return null;
        }

       
        /// <summary>
        /// Insert without a transaction and with an explicit s_flag. The argument order differs
        /// from the other overloads: userID comes before s_flag, and IsPartSummary is last.
        /// </summary>
        public ObjectDataInfo InsertObjectA(ObjectDataInfo objData, int userID,int s_flag,bool IsPartSummary)
        {
            int maxid1 = GetMaxID();
            string strSQL = "select * from object where (1=0)";
            DataTable table = DBHelper.DataTable(strSQL);

            DateTime now = DateTime.Now;
            DataRow row = table.NewRow();
            row["Name"] = objData.Name;
            row["Serial"] = objData.Serial;
            row["ObjectTypeID"] = objData.ObjectTypeID;
            row["FileTypeID"] = objData.FileTypeID;
            row["CategoryID"] = objData.CategoryID;
            row["Cat1ID"] = objData.Cat1ID;
            row["Cat2ID"] = objData.Cat2ID;
            row["Cat3ID"] = objData.Cat3ID;
            row["Cat4ID"] = objData.Cat4ID;
            row["S_Flag"] = s_flag ;
            row["Cat3Token"] = objData.Cat3Token;
            row["LastModifyDate"] = now;
            row["CreateDate"] = now;
            row["UserID"] = userID;
            row["ObjectStatusID"] = objData.ObjectStatusID;
            row["Data"] = objData.Data;
            row["Inc"] = objData.Inc;
            row["IsPartSummary"] = IsPartSummary;
            row["Is50300"] = objData.Is50300;
            table.Rows.Add(row);
            DBHelper.Update(table, strSQL);

            strSQL = "select * from project";
            table = DBHelper.DataTable(strSQL);
            if (table.Rows.Count == 1)
            {
                row = table.Rows[0];
                row["LastModifyDate"] = now;
                DBHelper.Update(table, strSQL);
            }

            int maxid2 = GetMaxID();
            if (maxid2 > maxid1)
            {
                return GetObjectDataInfoByID(maxid2);
            }
            return null;
        }


        #endregion

        #region 按目录查询
        /// <summary>
        /// Every object row filed under one category, with no ordering requested.
        /// </summary>
        public DataTable GetObjectsByCategoryID(int categoryid)
        {
            return DBHelper.DataTable(string.Format("select * from object where categoryid={0}", categoryid));
        }

        /// <summary>
        /// Distinct cat3id values among the category's objects; rows with a null cat3id collapse
        /// into one null entry.
        /// </summary>
        public DataTable GetAllCat3ID(int categoryid)
        {
            return DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0}", categoryid));
        }
        /// <summary>
        /// Narrows the distinct cat3id list to objects of one cat1id within the category.
        /// </summary>
        public DataTable GetCat3IDsByCat1ID(int categoryid, int cat1id)
        {
            return DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0} and cat1id={1}", categoryid, cat1id));
        }
        /// <summary>
        /// Narrows the distinct cat3id list to objects of one cat2id within the category.
        /// </summary>
        public DataTable GetCat3IDsByCat2ID(int categoryid, int cat2id)
        {
            return DBHelper.DataTable(string.Format("select distinct cat3id from object where categoryid={0} and cat2id={1}", categoryid, cat2id));
        }

        /// <summary>
        /// Distinct cat2id values among the category's objects.
        /// </summary>
        public DataTable GetAllCat2ID(int categoryid)
        {
            return DBHelper.DataTable(string.Format("select distinct cat2id from object where categoryid={0}", categoryid));
        }
        /// <summary>
        /// Distinct cat2id values for one cat1id within the category.
        /// </summary>
        public DataTable GetCat2IDsByCat1ID(int categoryid, int cat1id)
        {
            return DBHelper.DataTable(string.Format("select distinct cat2id from object where categoryid={0} and cat1id={1}", categoryid, cat1id));
        }

        /// <summary>
        /// Distinct cat1id values among the category's objects.
        /// </summary>
        public DataTable GetAllCat1ID(int categoryid)
        {
            return DBHelper.DataTable(string.Format("select distinct cat1id from object where categoryid={0}", categoryid));
        }





        //*****************分部分项部分开始！！！*******************
        /// <summary>
        /// 根据模板单位工程ID查询绑定的构成项目
        /// </summary>
        /// <param name="templateuniqueid"></param>
        /// <param name="templateid"></param>
        /// <param name="categoryid"></param>
        /// <returns></returns>
        public DataTable GetCat3Items(string templateuniqueid,int templateid,int categoryid)
        {
            // Single quotes are doubled so the id can sit inside the quoted SQL literal below.
            string safeUniqueID = templateuniqueid == null ? null : templateuniqueid.Replace("'", "''");
            // Keeps part-summary objects of the category whose id belongs to a top-level type-3
            // node of tree 1 bound to this template. Only rows with a positive cat3id are kept, a
            // null cat3id counting as 0.
            return DBHelper.DataTable(string.Format("select * from object where IsPartSummary=1 and categoryid={0} and id in (select objectid from treenode where treeid=1 and path isnull and templateuniqueid='{1}' and templateid={2} and treenodetypeid=3 order by seqno) and ifnull(cat3id,0)>0", categoryid,safeUniqueID,templateid));
        }

        /// <summary>
        /// Part-summary objects of one cat3id that sit at the top level (null path) of tree 1, in
        /// seqno order. An object with several such nodes appears once per node.
        /// </summary>
        public DataTable GetCat3Items(int categoryid, int cat3id)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat3id={1} and b.treeid=1 and b.path isnull order by b.seqno", categoryid, cat3id));
        }
        /// <summary>
        /// Same query on the shared DataBase.TRANSACTION, so rows written there but not yet
        /// committed are included.
        /// </summary>
        public DataTable GetCat3ItemsT(int categoryid, int cat3id)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat3id={1} and b.treeid=1 and b.path isnull order by b.seqno", categoryid, cat3id), DataBase.TRANSACTION);
        }

        /// <summary>
        /// True when the same join as GetCat3ItemsT finds at least one row; the count is compared
        /// as text with "0".
        /// </summary>
        public bool HasJYBT(int categoryid, int cat3id)
        {
            return DBHelper.ExecuteScalar(string.Format("select count(a.id) from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat3id={1} and b.treeid=1 and b.path isnull order by b.seqno", categoryid, cat3id), DataBase.TRANSACTION).ToString()!="0";
        }

        /// <summary>
        /// Same join as GetCat3Items, but filtered by cat2id.
        /// </summary>
        public DataTable GetCat2Items(int categoryid, int cat2id)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat2id={1} and b.treeid=1 and b.path isnull order by b.seqno", categoryid, cat2id));
        }

        /// <summary>
        /// Adds an s_flag filter and runs on the shared transaction.
        /// </summary>
        public DataTable GetCat2ItemsT(int categoryid, int cat2id,int s_flag)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.IsPartSummary=1 and a.categoryid={0} and a.cat2id={1} and a.s_flag={2} and b.treeid=1 and b.path isnull order by b.seqno", categoryid, cat2id,s_flag), DataBase.TRANSACTION);
        }

        /// <summary>
        /// Rows with cat1id 0 match every cat1id. Asking for cat1id 5 returns the category's
        /// part-summary objects filed under 5 together with those filed under 0.
        /// </summary>
        public DataTable GetCat1Items(int categoryid, int cat1id)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.categoryid={0} and b.treeid=1 and a.IsPartSummary=1 and (a.cat1id=0 or a.cat1id={1}) and b.path isnull order by b.seqno", categoryid, cat1id));
        }
        /// <summary>
        /// Same query, restricted to one s_flag.
        /// </summary>
        public DataTable GetCat1Items(int categoryid, int cat1id, int s_flag)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.categoryid={0} and b.treeid=1 and a.IsPartSummary=1 and (a.cat1id=0 or a.cat1id={1}) and a.s_flag={2} and b.path isnull order by b.seqno", categoryid, cat1id,s_flag));
        }
        /// <summary>
        /// Same as the previous overload, run on the shared transaction.
        /// </summary>
        public DataTable GetCat1ItemsT(int categoryid, int cat1id, int s_flag)
        {
            return DBHelper.DataTable(string.Format("select a.* from object a,treenode b where a.id=b.objectid and a.categoryid={0} and b.treeid=1 and a.IsPartSummary=1 and (a.cat1id=0 or a.cat1id={1}) and a.s_flag={2} and b.path isnull order by b.seqno", categoryid, cat1id, s_flag), DataBase.TRANSACTION);
        }


        /// <summary>
        /// Every top-level part-summary object in tree 1 across all categories, in seqno order.
        /// </summary>
        public DataTable GetAllPartSummaryCells()
        {
            return DBHelper.DataTable("select a.* from object a,treenode b where a.id=b.objectid and b.treeid=1 and a.IsPartSummary=1 and b.path isnull order by b.seqno");
        }

        

        #endregion

        /// <summary>
        /// Counts object rows of every type and category.
        /// </summary>
        public int GetCount()
        {
            string strSQL = "select count(*) from object";
            object obj = DBHelper.ExecuteScalar(strSQL);
            return Convert.ToInt32(obj);
        }


        /// <summary>
        /// Objects with objecttypeid 1; GetAllCellCount counts the same set.
        /// </summary>
        public DataTable GetAllCells()
        {
            return DBHelper.DataTable("select * from object where objecttypeid=1");
        }

        public int GetAllCellCount()
        {
            return Convert.ToInt32(DBHelper.ExecuteScalar("select count(id) from object where objecttypeid=1"));
        }

        /// <summary>
        /// Pushes a caller-built table through DBHelper.Update, with the empty-result select
        /// describing the object table, then moves the project date. A null or empty table writes
        /// nothing and leaves the project date alone. The method always returns true.
        /// </summary>
        public bool SaveObjectDatas(DataTable dt)
        {
            string strSQL = "select * from object where 1=0";
            if (dt != null && dt.Rows.Count > 0)
            {
                DBHelper.Update(dt, strSQL);

                strSQL = "select * from project";
                DataTable table = DBHelper.DataTable(strSQL);
                if (table.Rows.Count == 1)
                {
                    DataRow row = table.Rows[0];
                    row["LastModifyDate"] = DateTime.Now;
                    DBHelper.Update(table, strSQL);
                }
            }

            return true;
        }

        /// <summary>
        /// Gives a 1-based position among objects with the same cat3id. It counts those with a
        /// smaller id that have a top-level treenode, then adds one. Example: three such earlier
        /// objects yield 4, and a null scalar yields 1.
        /// </summary>
        public int GetGB50300OrderNO(int objectid,int cat3id)
        {
            string strSQL = string.Format("select count(a.id) from object a,treenode b where a.id=b.objectid and b.path is null and a.id<{0} and a.cat3id={1} order by a.createdate,a.id", objectid, cat3id);
            object obj = null;
            // Uses the shared transaction when one is set, so rows not yet committed there are
            // counted too.
            if (DataBase.TRANSACTION != null)
            {
                obj = DBHelper.ExecuteScalar(strSQL, DataBase.TRANSACTION);
            }
            else
            {
                obj = DBHelper.ExecuteScalar(strSQL);
            }

            if (obj == null || obj is DBNull)
                return 1;
            return Convert.ToInt32(obj) + 1;
        }
    }
}
