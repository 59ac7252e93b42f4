namespace Informant.DataProvider.Template
{
    /// <summary>
    /// Holds a DBHelper but has no queries of its own here.
    /// </summary>
    public class TemplateInfoProvider
    {
        private CNBUILDER.DA.DBHelper m_DB;
        internal TemplateInfoProvider()
        {
            
        }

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
    }
}
