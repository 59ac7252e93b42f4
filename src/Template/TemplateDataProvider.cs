/*
 * Reads template records from a template database whose DBHelper is assigned through the internal
 * property after construction. Every query uses that helper, so it must be set before the first
 * call. Templates are returned as TemplateDataInfo built by Parser.ParseFromDataRow, fetched by ID
 * or by name, or listed by category. Name lookups first check a small in-memory buffer of recent
 * results, kept per provider instance.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Informant.DataProvider.Template
{
    /// <summary>
    /// 模板库的提供者
    /// </summary>
    public class TemplateDataProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal TemplateDataProvider()
        { 
        }


        /// <summary>
        /// Null until assigned through DBHelper; each query method uses it without a check.
        /// </summary>
        private CNBUILDER.DA.DBHelper m_DB;
        /// <summary>
        /// 使用的DBHelper
        /// </summary>
        internal CNBUILDER.DA.DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// 取得指定模板库
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TemplateDataInfo GetTemplate(int id) {
            string strSql = string.Format("select * from template where id={0}",id);
            DataTable dt=this.DBHelper.DataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDataInfo>(dt.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// Same query as the public overload, run inside the caller's transaction.
        /// </summary>
        private TemplateDataInfo GetTemplate(int id, CNBUILDER.DA.MYDBTransaction trans)
        {
            string strSql = string.Format("select * from template where id={0}", id);
            DataTable dt = this.DBHelper.DataTable(strSql,trans);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDataInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// Holds at most ten templates returned by name lookups, with the newest insert at index 0.
        /// A hit does not move an entry, so eviction follows insertion order. Entries are never
        /// refreshed, so later changes in the database are not seen. Callers receive the cached
        /// instances themselves, so changes they make to a returned object show up on later hits.
        /// </summary>
        List<TemplateDataInfo> buffer = new List<TemplateDataInfo>();
        /// <summary>
        /// 根据名称取得模板
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public TemplateDataInfo GetTemplate(string strName) {
            foreach (TemplateDataInfo ti in buffer) {
                // The buffer match is exact and case-sensitive, while the query below compares
                // upper-cased names. A request that differs only in case misses here, is found by
                // the query, and its result is inserted again.
                if (ti.Name == strName) {
                    return ti;
                }
            }
            string strSql = string.Format("select * from template where upper(name)='{0}'",Parser.PrepareParamater(strName).ToUpper());
            DataTable dt = this.DBHelper.DataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                TemplateDataInfo ti = Parser.ParseFromDataRow<TemplateDataInfo>(dt.Rows[0]);
                // With ten entries, index 9, the oldest insert, is removed before the insert at 0,
                // so the count stays at ten.
                if (buffer.Count >= 10) {
                    buffer.RemoveAt(9);
                }
                buffer.Insert(0, ti);
                return ti;
            }
            // Names that are not found are not buffered, so each repeat goes to the database.
            return null;
        }

        /// <summary>
        /// 根据分类，取得对应的模板
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public DataTable GetTemplateListByCategoryID(int categoryID) {
            // Only id, name and serial are returned; an unknown category gives an empty table.
            string strSql = string.Format("select id,name,serial from template where categoryid={0}", categoryID);
            return this.DBHelper.DataTable(strSql);
        }
    }
}
