using System;
using System.Data;

namespace Informant.DataProvider.Template
{
    /// <summary>
    /// Reads the template table through the DBHelper assigned to this instance.
    /// </summary>
    public class TemplateDataProvider
    {
        private CNBUILDER.DA.DBHelper m_DB;
        internal TemplateDataProvider()
        {
        }

        /// <summary>
        /// Must be set before use; every query calls through it.
        /// </summary>
        internal CNBUILDER.DA.DBHelper DBHelper
        {
            get
            {
                return m_DB;
            }
            set
            {
                m_DB = value;
            }
        }

        public TemplateDataInfo GetTemplate(int id)
        {
            string strSql = string.Format("select * from template where id={0}", id);
            DataTable dtRows = DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDataInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetTemplate(int), run inside the given transaction.
        /// </summary>
        private TemplateDataInfo GetTemplate(int id, CNBUILDER.DA.MYDBTransaction trans)
        {
            string strSql = string.Format("select * from template where id={0}", id);
            DataTable dtRows = DBHelper.DataTable(strSql, trans);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDataInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Matching ignores case because both sides are upper-cased. Returns the first match, or
        /// null.
        /// </summary>
        public TemplateDataInfo GetTemplate(string strName)
        {
            string strSql = string.Format("select * from template where upper(name)='{0}'", Parser.PrepareParamater(strName).ToUpper());
            DataTable dtRows = DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<TemplateDataInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Only id, name and serial are selected, so the rows do not carry the Data or Inc columns.
        /// </summary>
        public DataTable GetTemplateListByCategoryID(int categoryID)
        {
            string strSql = string.Format("select id,name,serial from template where categoryid={0}", categoryID);
            return DBHelper.DataTable(strSql);
        }
    }
}
