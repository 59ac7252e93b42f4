/*
 * Carries one file type entry made of an ID, a Name, an Extension string and a Handler flag, each
 * a plain get/set over a private field with no validation.
 */
namespace Informant.DataProvider.System.Dict
{
    public class FileTypeDictInfo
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

        private string m_Name;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Kept exactly as assigned, since nothing here adds or strips a leading dot or changes
        /// case, so every caller has to use one format.
        /// </summary>
        private string m_Extension;
        public string Extension
        {
            get
            {
                return m_Extension;
            }
            set
            {
                m_Extension = value;
            }
        }

        private bool m_Handler;
        public bool Handler
        {
            get
            {
                return m_Handler;
            }
            set
            {
                m_Handler = value;
            }
        }
    }
}
