/*
 * Holds a DBHelper assigned from inside the assembly; the class has an internal constructor and
 * offers no queries.
 */
namespace Informant.DataProvider.Template
{
    public class TemplateInfoProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal TemplateInfoProvider()
        { 
        }
        private CNBUILDER.DA.DBHelper m_DB;
        /// <summary>
        /// 使用的DBHelper
        /// </summary>
        internal CNBUILDER.DA.DBHelper DBHelper
        {
            get { return m_DB; }
            set { m_DB = value; }
        }
    }
}
