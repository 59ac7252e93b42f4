/*
 * Describes one template entry by a string TemplateUniqueID, a Name, a TemplateFile string and a
 * ReleaseDate, and System is imported for DateTime.
 */
using System;

namespace Informant.DataProvider.System.Dict
{
    public class TemplateDictInfo
    {
        /// <summary>
        /// A string rather than a number, so no numeric or format rule is enforced here.
        /// </summary>
        private string m_TemplateUniqueID;

        public string TemplateUniqueID
        {
            get
            {
                return m_TemplateUniqueID;
            }
            set
            {
                m_TemplateUniqueID = value;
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
        private string m_TemplateFile;

        public string TemplateFile
        {
            get
            {
                return m_TemplateFile;
            }
            set
            {
                m_TemplateFile = value;
            }
        }
        /// <summary>
        /// DateTime is a value type, so an entry that is never given a date reads DateTime.MinValue
        /// rather than null, and a caller cannot tell an unset date from that value.
        /// </summary>
        private DateTime m_ReleaseDate;

        public DateTime ReleaseDate
        {
            get
            {
                return m_ReleaseDate;
            }
            set
            {
                m_ReleaseDate = value;
            }
        }
    }
}
