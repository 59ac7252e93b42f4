/*
 * Carries one option text entry with an ID, a Name, a Var string, a Text value and an IsUser flag.
 * The class only stores what callers assign and does no lookups or checks of its own.
 */
namespace Informant.DataProvider.System.Dict
{
    public class OptionTextDictInfo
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
        /// Stored as given, and nothing here ties Var to Name or Text.
        /// </summary>
        private string m_Var;

        public string Var
        {
            get
            {
                return m_Var;
            }
            set
            {
                m_Var = value;
            }
        }
        private string m_Text;

        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }
        /// <summary>
        /// A bool field starts false, so IsUser reads false on any new entry until a caller sets
        /// it.
        /// </summary>
        private bool m_IsUser;

        public bool IsUser
        {
            get
            {
                return m_IsUser;
            }
            set
            {
                m_IsUser = value;
            }
        }
    }
}
