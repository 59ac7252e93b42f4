/*
 * Stores raw record sheets, each identified by an id and a sheet number and backed by one row in
 * the object table that holds its Data and Inc bytes. Inserting first creates the object row
 * through ObjectDataProvider, then the rawobject row that points at it. Reading joins the two
 * tables, and deleting removes both and closes the gap in sheet numbers. Methods without a
 * MYDBTransaction run on their own; the overloads that take one let a caller group these steps
 * with other work. DBHelper must be assigned before use.
 */
using System;
using System.Data;
using Informant.DataProvider.System;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project
{
    public class RawObjectProvider
    {
        /// <summary>
        /// Used to create object rows and to save their Data and Inc bytes; set once by the
        /// constructor.
        /// </summary>
        ObjectDataProvider objectDataProvider;
        DBHelper m_DB;
        internal RawObjectProvider(ObjectDataProvider objProvider)
        {
            this.objectDataProvider = objProvider;
        }
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        #region methods
        public DataTable GetRawObjectList()
        {
            return DBHelper.DataTable("select * from rawobject");
        }
        /// <summary>
        /// Only the first row of the join is used. A sheet whose object row is missing is not
        /// joined, so it reads as absent and yields null.
        /// </summary>
        public RawObjectDataInfo GetRawObject(int id, int sheet)
        {
            string sql = string.Format("select a.*,b.Data,b.Inc from rawobject a,object b "
                + "where a.ObjectID=b.ID and a.id={0} and a.sheet={1}"
                , id, sheet);
            DataTable dt = m_DB.DataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<RawObjectDataInfo>(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same query as the public overload, but run on the caller's transaction. This lets it see
        /// rows inserted earlier in that same uncommitted transaction.
        /// </summary>
        private RawObjectDataInfo GetRawObject(int id, int sheet,MYDBTransaction trans)
        {
            string sql = string.Format("select a.*,b.Data,b.Inc from rawobject a,object b "
                + "where a.ObjectID=b.ID and a.id={0} and a.sheet={1}"
                , id, sheet);
            DataTable dt = m_DB.DataTable(sql,trans);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<RawObjectDataInfo>(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }
        public bool Exists(int id, int sheet)
        {
            string sql = string.Format("select count(id) from rawobject where id={0} and sheet={1}", id, sheet);
            // True only when the count is exactly one. Both no row and a duplicated id and sheet
            // pair give false.
            return DBHelper.ExecuteScalar(sql).ToString() == "1";
        }
        private bool Exists(int id, int sheet,MYDBTransaction trans)
        {
            string sql = string.Format("select count(id) from rawobject where id={0} and sheet={1}", id, sheet);
            return DBHelper.ExecuteScalar(sql,trans).ToString() == "1";
        }
        /// <summary>
        /// Opens the connection and its own transaction, so the object row and the rawobject row
        /// are committed together or both rolled back. The connection is closed in every case.
        /// </summary>
        public RawObjectDataInfo Insert(int id, int sheet,int templateid,byte[] data,byte[] inc)
        {
            m_DB.Connection.Open();
            MYDBTransaction trans = m_DB.Connection.BeginTransaction();
            try
            {
                // The always-false filter returns an empty table carrying the rawobject schema. It
                // is used both to build the new row and as the select text for Update.
                string sql = "select * from rawobject where (1=0)";
                DataTable dt = m_DB.DataTable(sql,trans);

                ObjectDataInfo objInfo = new ObjectDataInfo();
                objInfo.Data = data;
                objInfo.Inc = inc;
                // Every new object row gets the same fixed type and status ids, the current time
                // and Is50300 set to true.
                objInfo.Is50300 = true;
                objInfo.CreateDate = DateTime.Now;
                objInfo.ObjectTypeID = 1;
                objInfo.ObjectStatusID = 2;
                // The category id is looked up by its fixed name through the global
                // DataBase.Instance, not through this provider's DBHelper.
                objInfo.CategoryID = System.DataBase.Instance.CategoryDictProvider
                    .GetCategoryIDByName("原始记录");
                // The object row must be written first, because the rawobject row needs the ID
                // that InsertObject returns.
                ObjectDataInfo retObjInfo = objectDataProvider.InsertObject(objInfo, false, 0,trans);

                DataRow dr = dt.NewRow();
                dr["ID"] = id;
                dr["Sheet"] = sheet;
                dr["ObjectID"] = retObjInfo.ID;
                dr["TemplateID"] = templateid;
                dt.Rows.Add(dr);
                DBHelper.Update(dt, sql, trans);
                // The new row is read back on the same transaction before Commit, so the result
                // already includes the joined Data and Inc.
                RawObjectDataInfo ret = GetRawObject(id, sheet,trans);
                trans.Commit();//提交事物进行下面操作
                return ret;
            }
            catch
            {
                trans.Rollback();
                throw;
            }
            finally
            {
                m_DB.Connection.Close();
            }
        }
        /// <summary>
        /// 插入原始记录记录
        /// </summary>
        public RawObjectDataInfo Insert(int id, int sheet, int templateid, byte[] data, byte[] inc,MYDBTransaction tran)
        {
            // Same steps as the overload above, but on the caller's transaction. It neither opens,
            // commits, rolls back nor closes anything, so the caller owns the connection and must
            // commit for the rows to persist.
            string sql = "select * from rawobject where (1=0)";
            DataTable dt = m_DB.DataTable(sql, tran);

            ObjectDataInfo objInfo = new ObjectDataInfo();
            objInfo.Data = data;
            objInfo.Inc = inc;
            objInfo.Is50300 = true;
            objInfo.CreateDate = DateTime.Now;
            objInfo.ObjectTypeID = 1;
            objInfo.ObjectStatusID = 2;
            objInfo.CategoryID = System.DataBase.Instance.CategoryDictProvider
                .GetCategoryIDByName("原始记录");
            ObjectDataInfo retObjInfo = objectDataProvider.InsertObject(objInfo, false, 0, tran);

            DataRow dr = dt.NewRow();
            dr["ID"] = id;
            dr["Sheet"] = sheet;
            dr["ObjectID"] = retObjInfo.ID;
            dr["TemplateID"] = templateid;
            dt.Rows.Add(dr);
            DBHelper.Update(dt, sql, tran);
            RawObjectDataInfo ret = GetRawObject(id, sheet, tran);

            return ret;
        }
        /// <summary>
        /// Any exception from SaveObjectData becomes false, so the caller learns of success only
        /// through the return value.
        /// </summary>
        public bool SaveData(int objectid, byte[] data)
        {
            try
            {
                objectDataProvider.SaveObjectData(objectid, data);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same pattern as SaveData: a failure in SaveIncData returns false instead of throwing.
        /// </summary>
        public bool SaveInc(int objectid, byte[] inc)
        {
            try
            {
                objectDataProvider.SaveIncData(objectid, inc);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 删除记录纸记录
        /// </summary>
        public void Delete(int id, int sheet)
        {
            // The object id is read first, because once the rawobject row is deleted nothing
            // points to it any more. An id and sheet pair that does not exist leaves every table
            // unchanged.
            RawObjectDataInfo roinfo = GetRawObject(id, sheet);
            if (roinfo != null)
            {
                string sql = string.Format("delete from object where id={0}", roinfo.ObjectID);
                DBHelper.ExecuteSql(sql);
                sql = string.Format("delete from rawobject where id={0} and sheet={1}", id, sheet);
                DBHelper.ExecuteSql(sql);
                // Sheets after the removed one are loaded in ascending order and each is lowered
                // by one, keeping the numbering continuous. For example, deleting sheet 2 from
                // sheets 1, 2, 3 and 4 turns the old 3 and 4 into 2 and 3.
                sql = string.Format("select * from rawobject where id={0} and sheet>{1} order by sheet", id, sheet);
                DataTable dt = DBHelper.DataTable(sql);
                foreach (DataRow dr in dt.Rows)
                {
                    dr["Sheet"] = int.Parse(dr["Sheet"].ToString()) - 1;
                }
                if (dt.Rows.Count > 0)
                {
                    // The where clause here does not limit what is saved; the edited rows held in
                    // dt are what Update receives.
                    DBHelper.Update(dt, "select * from rawobject where id=0");
                }
            }
        }
        /// <summary>
        /// Removes every sheet of the id on the caller's transaction. Object rows go first, through
        /// a subquery, while the rawobject rows that name them still exist; the rawobject rows
        /// follow. No renumbering is needed, since no sheet of that id remains.
        /// </summary>
        internal void Delete(int id, MYDBTransaction trans)
        {
            string sql = string.Format("delete from object where id in (select objectid from rawobject where id={0})", id);
            DBHelper.ExecuteSqlWithTransaction(sql,trans);
            sql = string.Format("delete from rawobject where id={0}", id);
            DBHelper.ExecuteSqlWithTransaction(sql, trans);
        }
        internal void Delete(int id, int sheet,MYDBTransaction trans)
        {
            // Same delete and renumbering as the public Delete, but every read and write goes
            // through the caller's transaction.
            RawObjectDataInfo roinfo = GetRawObject(id, sheet,trans);
            if (roinfo != null)
            {
                string sql = string.Format("delete from object where id={0}", roinfo.ObjectID);
                DBHelper.ExecuteSqlWithTransaction(sql, trans);
                sql = string.Format("delete from rawobject where id={0} and sheet={1}", id, sheet);
                DBHelper.ExecuteSqlWithTransaction(sql, trans);
                sql = string.Format("select * from rawobject where id={0} and sheet>{1} order by sheet", id, sheet);
                DataTable dt = DBHelper.DataTable(sql,trans);
                foreach (DataRow dr in dt.Rows)
                {
                    dr["Sheet"] = int.Parse(dr["Sheet"].ToString()) - 1;
                }
                if (dt.Rows.Count > 0)
                {
                    DBHelper.Update(dt, "select * from rawobject where id=0", trans);
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Shape returned by GetRawObject: the rawobject columns plus Data and Inc taken from the
    /// joined object row.
    /// </summary>
    public class RawObjectDataInfo
    {
        private int m_ID;
        private int m_Sheet;
        private int m_ObjectID;
        private int m_TemplateID;
        private byte[] m_Data;
        private byte[] m_Inc;

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public int Sheet
        {
            get { return m_Sheet; }
            set { m_Sheet = value; }
        }
        public int ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }
        public int TemplateID
        {
            get { return m_TemplateID; }
            set { m_TemplateID = value; }
        }
        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        public byte[] Inc
        {
            get { return m_Inc; }
            set { m_Inc = value; }
        }
    }
}
