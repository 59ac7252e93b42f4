/*
 * Reads, inserts and updates rows of the objectptr table, each tying a template id and template
 * name to a total count, and maps a fetched row onto ObjectPtrDataInfo. The provider holds no
 * connection of its own, so its DBHelper property must be set before any method runs. The internal
 * constructor limits creation to this assembly.
 */
using System.Data;
using CNBUILDER.DA;

namespace Informant.DataProvider.Project
{
    public class ObjectPtrDataProvider
    {
        DBHelper m_DB;
        internal ObjectPtrDataProvider()
        {
        }
        internal DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }

        /// <summary>
        /// Parses the first row returned for the id through Parser.ParseFromDataRow, or returns
        /// null when no row has that id.
        /// </summary>
        public ObjectPtrDataInfo GetObjectPtrInfo(int id)
        {
            string sql = string.Format("select * from objectptr where id={0}",id);
            DataTable dt = DBHelper.DataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return Parser.ParseFromDataRow<ObjectPtrDataInfo>(dt.Rows[0]);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Only the template name passes through Parser.PrepareParamater, because it is the one
        /// text value quoted into the SQL. The id column is not supplied here.
        /// </summary>
        public void Insert(int iTemplateID, string strTemplateName, int iTotalNum)
        {
            string sql = string.Format("insert into objectptr(TemplateID,TemplateName,TotalNum) values({0},'{1}',{2})"
                , iTemplateID, Parser.PrepareParamater(strTemplateName), iTotalNum);
            DBHelper.ExecuteSql(sql);
        }
        /// <summary>
        /// Overwrites all three columns of the row with the given id. An id that matches no row
        /// changes nothing.
        /// </summary>
        public void Update(int id, int iTemplateId, string strTemplateName, int iTotalNum)
        {
            string sql = string.Format("update objectptr set TemplateID={0},TemplateName='{1}',TotalNum={2} where id={3}"
                , iTemplateId, Parser.PrepareParamater(strTemplateName), iTotalNum, id);
            DBHelper.ExecuteSql(sql);
        }
    }
}
