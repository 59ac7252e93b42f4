using System.Data;

namespace Informant.DataProvider.Project
{
    /// <summary>
    /// Reads and writes rows of the objectptr table through the DBHelper assigned to it, not
    /// through the shared system database.
    /// </summary>
    public class ObjectPtrDataProvider
    {
        private CNBUILDER.DA.DBHelper m_DB;

        internal ObjectPtrDataProvider()
        {
        }

        /// <summary>
        /// Must be assigned before any query method runs; every method calls through it.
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

        /// <summary>
        /// Returns the first row whose id matches, or null when none does.
        /// </summary>
        public ObjectPtrDataInfo GetObjectPtrInfo(int id)
        {
            string strSql = string.Format("select * from objectptr where id={0}", id);
            DataTable dtRows = DBHelper.DataTable(strSql);
            if (dtRows.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectPtrDataInfo>(dtRows.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// The name goes through PrepareParamater before it is placed inside the quoted SQL
        /// literal; the numbers are formatted as they are.
        /// </summary>
        public void Insert(int iTemplateID, string strTemplateName, int iTotalNum)
        {
            string strSql = string.Format("insert into objectptr(TemplateID,TemplateName,TotalNum) values({0},'{1}',{2})", iTemplateID, Parser.PrepareParamater(strTemplateName), iTotalNum);
            DBHelper.ExecuteSql(strSql);
        }

        /// <summary>
        /// Overwrites all three columns of the row with the given id; no row changes when the id
        /// does not exist.
        /// </summary>
        public void Update(int id, int iTemplateId, string strTemplateName, int iTotalNum)
        {
            string strSql = string.Format("update objectptr set TemplateID={0},TemplateName='{1}',TotalNum={2} where id={3}", 
                iTemplateId, Parser.PrepareParamater(strTemplateName), iTotalNum, id);
            DBHelper.ExecuteSql(strSql);
        }
    }
}
