/*
 * Reads rows of the SummarySettings table from a database whose DBHelper is assigned after
 * construction through the internal property. List returns the whole table. Single settings are
 * fetched by ID or by case-insensitive name and mapped to SummarySettingDataInfo with
 * Parser.ParseFromDataRow. Unlike TemplateDataProvider, nothing is cached; each call queries
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Informant.DataProvider.Template
{
    /// <summary>
    /// 汇总设置数据
    /// </summary>
    public class SummarySettingDataProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal SummarySettingDataProvider()
        { 
        }
        /// <summary>
        /// Must be assigned through DBHelper before any call. List reads the field directly and the
        /// other methods go through the property, so both see the same helper.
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
        /// 列表
        /// </summary>
        /// <returns></returns>
        public DataTable List()
        {
            return m_DB.DataTable("select * from summarysettings");
        }



        /// <summary>
        /// 取得指定汇总设置
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SummarySettingDataInfo GetSummarySetting(int id)
        {
            string strSql = string.Format("select * from SummarySettings where id={0}", id);
            DataTable dt = this.DBHelper.DataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<SummarySettingDataInfo>(dt.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// Same query as the public overload, run within the caller's transaction.
        /// </summary>
        private SummarySettingDataInfo GetSummarySetting(int id, CNBUILDER.DA.MYDBTransaction trans)
        {
            string strSql = string.Format("select * from SummarySettings where id={0}", id);
            DataTable dt = this.DBHelper.DataTable(strSql, trans);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<SummarySettingDataInfo>(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// 根据名称取得汇总设置
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public SummarySettingDataInfo GetSummarySetting(string strName)
        {
            // Both sides are compared upper-cased, so abc and ABC find the same row; when several
            // rows match, the first one returned wins.
            string strSql = string.Format("select * from SummarySettings where upper(name)='{0}'", Parser.PrepareParamater(strName).ToUpper());
            DataTable dt = this.DBHelper.DataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<SummarySettingDataInfo>(dt.Rows[0]);
            }
            return null;
        }

    }

    /// <summary>
    /// 具体的汇总设置类型
    /// </summary>
    public class SummarySettingDataInfo
    {
        /// <summary>
        /// Value object mapped from a SummarySettings row; Data holds the row's binary content.
        /// </summary>
        private int m_ID;
        /// <summary>
        /// 在数据库的存储编号
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        private string m_Name;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        private string m_Value;

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
        private byte[] m_Data;
        /// <summary>
        /// 数据流内容
        /// </summary>
        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

    }
}
