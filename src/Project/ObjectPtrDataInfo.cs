/*
 * Holds one record that pairs an ID with a template, given by TemplateID and TemplateName, plus a
 * TotalNum count. Each property only reads or writes its private field with no checks, so any
 * value is kept as given, including a negative number or a null name.
 */
namespace Informant.DataProvider.Project
{
    public class ObjectPtrDataInfo
    {
        private int m_ID;
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        private int m_TemplateID;
        public int TemplateID
        {
            get
            {
                return m_TemplateID;
            }
            set
            {
                m_TemplateID = value;
            }
        }

        private string m_TemplateName;
        public string TemplateName
        {
            get
            {
                return m_TemplateName;
            }
            set
            {
                m_TemplateName = value;
            }
        }

        private int m_TotalNum;
        public int TotalNum
        {
            get
            {
                return m_TotalNum;
            }
            set
            {
                m_TotalNum = value;
            }
        }
        /// <summary>
        /// Leaves every field at its default: 0 for the three ints and null for TemplateName.
        /// </summary>
        public ObjectPtrDataInfo()
        {
        }
    }
}
