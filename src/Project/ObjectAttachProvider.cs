/*
 * Stores byte data attached to a cell, keyed by an object id plus column, row and sheet numbers,
 * in the objectattach table. Each operation has a plain form and a form that runs on a caller's
 * MYDBTransaction. The transactional reads let an insert read back its own row before commit.
 * Inserts build a row on an empty schema table, write it through DBHelper.Update and then read the
 * row back by its four-part key. DBHelper must be assigned before any call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// 图形数据处理类
    /// </summary>
    public class ObjectAttachProvider
    {

        /// <summary>
        /// 数据库操作者
        /// </summary>
        private DBHelper m_DB;

        /// <summary>
        /// The constructor is internal, so instances are created only inside this assembly, which
        /// then assigns DBHelper.
        /// </summary>
        internal ObjectAttachProvider()
        {

        }
        /// <summary>
        /// 数据库操作者
        /// </summary>
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 获取对象拓展信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetObjectAttachList()
        {
            // Returns every column of every attachment row for all objects.
            return DBHelper.DataTable("select * from objectattach");
        }

        /// <summary>
        /// 获取图形表-
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public ObjectAttachDataInfo GetAttach(int objectid, int col, int row, int sheet)
        {
            // The four key values are ints written straight into the query. If several rows share
            // the key, the first one returned is parsed.
            string sql = string.Format("select * from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            DataTable dt = m_DB.DataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectAttachDataInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获取对象挂接信息
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        private ObjectAttachDataInfo GetAttach(int objectid, int col, int row, int sheet, MYDBTransaction trans)
        {
            string sql = string.Format("select * from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            // This lookup reads on the given transaction, so a row inserted earlier in that
            // transaction is found before commit.
            DataTable dt = m_DB.DataTable(sql,trans);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectAttachDataInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 获取对象挂接信息
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        internal List<ObjectAttachDataInfo> GetAttachList(int objectid, MYDBTransaction trans)
        {
            List<ObjectAttachDataInfo> listF = new List<ObjectAttachDataInfo>();
            // Collects every attachment of one object across all sheets and cells, and returns an
            // empty list when there are none.
            string sql = string.Format("select * from objectattach where objectid={0}", objectid);
            DataTable dt = DBHelper.DataTable(sql, trans);
            foreach (DataRow dr in dt.Rows)
            {
                listF.Add(Parser.ParseFromDataRow<ObjectAttachDataInfo>(dr));
            }
            return listF;
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public Boolean Exists(int objectid, int col, int row, int sheet)
        {
            string countsql = string.Format("select count(objectid) from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            // Returns true only when the count is exactly 1. A missing key gives false, and so do
            // duplicates: a count of 2 compares "2" with "1" and fails.
            return m_DB.ExecuteScalar(countsql).ToString() == "1";
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        private Boolean Exists(int objectid, int col, int row, int sheet, MYDBTransaction trans)
        {
            string countsql = string.Format("select count(objectid) from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            // Does the same exact-one count as the public Exists, run on the caller's transaction.
            return m_DB.ExecuteScalar(countsql,trans).ToString() == "1";
        }

        /// <summary>
        /// 插入附加数据
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <param name="typeid"></param>
        /// <param name="data"></param>
        public ObjectAttachDataInfo Insert(int objectid, int col, int row, int sheet, int typeid, byte[] data)
        {
            // The 1=0 query returns the table schema with no rows. Insert does not check Exists
            // first. After Update writes the row, GetAttach reads it back, so when the key already
            // existed the caller gets whichever matching row the query lists first.
            string sql = "select * from objectattach where (1=0)";
            DataTable dt = m_DB.DataTable(sql);
            DataRow dr = dt.NewRow();
            dr["ObjectID"] = objectid;
            dr["Col"] = col;
            dr["Row"] = row;
            dr["Sheet"] = sheet;
            dr["TypeID"] = typeid;
            dr["Data"] = data;
            dt.Rows.Add(dr);
            DBHelper.Update(dt, sql);
            return GetAttach(objectid, col, row, sheet);
        }

        /// <summary>
        /// 插入附加数据在事务中
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <param name="typeid"></param>
        /// <param name="data"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public ObjectAttachDataInfo Insert(int objectid, int col, int row, int sheet, int typeid, byte[] data, MYDBTransaction trans)
        {
            string sql = "select * from objectattach where (1=0)";
            DataTable dt = m_DB.DataTable(sql, trans);
            DataRow dr = dt.NewRow();
            dr["ObjectID"] = objectid;
            dr["Col"] = col;
            dr["Row"] = row;
            dr["Sheet"] = sheet;
            dr["TypeID"] = typeid;
            dr["Data"] = data;
            dt.Rows.Add(dr);
            // The write and the read-back both use the caller's transaction, so the returned row
            // is visible here even though it is not yet committed.
            DBHelper.Update(dt, sql,trans);
            return GetAttach(objectid, col, row, sheet,trans);
        }

        /// <summary>
        /// 更新附加数据
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        /// <param name="data"></param>
        public bool SaveData(int objectid, int col, int row, int sheet, byte[] data)
        {
            string sql = string.Format("select * from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            DataTable dt = DBHelper.DataTable(sql);
            // Data is changed only when exactly one row has the key. No row or duplicate rows
            // throw an Exception, so the method never returns false.
            if (dt.Rows.Count == 1)
            {
                dt.Rows[0]["Data"] = data;
                DBHelper.Update(dt,sql);
                return true;
            }
            throw new Exception("图形保存出错！");
        }

        /// <summary>
        /// 删除附加数据
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="sheet"></param>
        public void Delete(int objectid, int col, int row, int sheet)
        {
            // Removes every row with this key and raises no error when there is none.
            string sql = string.Format("delete from objectattach where objectid={0} and col={1} and row={2} and sheet={3}", objectid, col, row, sheet);
            DBHelper.ExecuteSql(sql);
        }

        /// <summary>
        /// 删除附加数据在事务中
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="trans"></param>
        public void Delete(int objectid, MYDBTransaction trans)
        {
            string sql = "delete from objectattach where objectid=" + objectid;
            // Removes all of the object's attachments on the caller's transaction, and committing
            // or rolling back is left to the caller.
            DBHelper.ExecuteSqlWithTransaction(sql, trans);
        }
    }

    /// <summary>
    /// Holds one objectattach row as filled by Parser.ParseFromDataRow. ObjectID, Col, Row and
    /// Sheet together form the key that every lookup, save and delete in the provider uses.
    /// </summary>
    public class ObjectAttachDataInfo
    {
        private int m_ObjectID;

        public int ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        private int m_Col;

        public int Col
        {
            get { return m_Col; }
            set { m_Col = value; }
        }

        private int m_Row;

        public int Row
        {
            get { return m_Row; }
            set { m_Row = value; }
        }

        private int m_Sheet;

        public int Sheet
        {
            get { return m_Sheet; }
            set { m_Sheet = value; }
        }

        private int m_TypeID;

        public int TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }

        /// <summary>
        /// Holds the bytes passed to Insert or SaveData, exactly as stored in the Data column.
        /// </summary>
        private byte[] m_Data;

        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
    }
}
