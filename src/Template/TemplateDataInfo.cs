/*
 * Holds one template record: a numeric ID, Name, ObjectTypeID, FileTypeID, Serial, CategoryID,
 * Cat1ID to Cat4ID, ObjectStatusID, the Data and Inc byte arrays and an Is50300 flag. Every
 * property is a bare wrapper over its private field, so no range, null or consistency check
 * happens here. The ints default to 0, the strings and arrays to null and the flag to false.
 */
namespace Informant.DataProvider.Template
{
    public class TemplateDataInfo
    {
        private int m_ID;
        /// <summary>
        /// 唯一标识
        /// </summary>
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
        /// <summary>
        /// 报告名称
        /// </summary>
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

        private int m_ObjectTypeID;
        /// <summary>
        /// 报告类型
        /// </summary>
        public int ObjectTypeID
        {
            get
            {
                return m_ObjectTypeID;
            }
            set
            {
                m_ObjectTypeID = value;
            }
        }

        /// <summary>
        /// A plain int, and nothing here checks it against any list of file types, so it reads 0
        /// when unset.
        /// </summary>
        private int m_FileTypeID;
        public int FileTypeID
        {
            get
            {
                return m_FileTypeID;
            }
            set
            {
                m_FileTypeID = value;
            }
        }

        /// <summary>
        /// A string, so leading zeros or letters in the value are kept as given.
        /// </summary>
        private string m_Serial;
        /// <summary>
        /// 编号
        /// </summary>
        public string Serial
        {
            get
            {
                return m_Serial;
            }
            set
            {
                m_Serial = value;
            }
        }

        /// <summary>
        /// CategoryID and the numbered Cat1ID through Cat4ID are separate fields, and setting one
        /// never updates the others.
        /// </summary>
        private int m_CategoryID;
        /// <summary>
        /// 分类ID
        /// </summary>
        public int CategoryID
        {
            get
            {
                return m_CategoryID;
            }
            set
            {
                m_CategoryID = value;
            }
        }

        private int m_Cat1ID;
        /// <summary>
        /// 专业
        /// </summary>
        public int Cat1ID
        {
            get
            {
                return m_Cat1ID;
            }
            set
            {
                m_Cat1ID = value;
            }
        }

        private int m_Cat2ID;
        /// <summary>
        /// 销售范围
        /// </summary>
        public int Cat2ID
        {
            get
            {
                return m_Cat2ID;
            }
            set
            {
                m_Cat2ID = value;
            }
        }

        private int m_Cat3ID;
        /// <summary>
        /// 行业部门
        /// </summary>
        public int Cat3ID
        {
            get
            {
                return m_Cat3ID;
            }
            set
            {
                m_Cat3ID = value;
            }
        }
        //编制-校核-审定-批准
        private int m_ObjectStatusID;
        /// <summary>
        /// A plain int, and nothing here limits it to the four stages named in the comment above or
        /// enforces their order, so any value is accepted, 0 included.
        /// </summary>
        public int ObjectStatusID
        {
            get
            {
                return m_ObjectStatusID;
            }
            set
            {
                m_ObjectStatusID = value;
            }
        }

        /// <summary>
        /// The array is stored by reference, so the getter hands back the same instance that was
        /// assigned, and changes a caller makes to its contents show through every holder of this
        /// object.
        /// </summary>
        private byte[] m_Data;
        /// <summary>
        /// 数据
        /// </summary>
        public byte[] Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        /// <summary>
        /// Behaves the same way as Data by reference, and stays null until assigned.
        /// </summary>
        private byte[] m_Inc;
        public byte[] Inc
        {
            get
            {
                return m_Inc;
            }
            set
            {
                m_Inc = value;
            }
        }
        private int m_Cat4ID;

        public int Cat4ID
        {
            get { return m_Cat4ID; }
            set { m_Cat4ID = value; }
        }
        /// <summary>
        /// Defaults to false, and the class never sets it from any other field.
        /// </summary>
        private bool m_Is50300;

        public bool Is50300
        {
            get { return m_Is50300; }
            set { m_Is50300 = value; }
        }
    }
}
