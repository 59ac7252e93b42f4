/*
 * Holds one tree node's id, display name, sequence number and icon id for a rename operation,
 * together with a change flag. The constructor always starts that flag as false, so an item counts
 * as modified only after a caller sets IsChanged explicitly.
 */
namespace Informant.DataProvider.Project.Tree
{
    public class RenameItem
    {
        private int _ID;
        /// <summary>
        /// 节点的ID
        /// </summary>        
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _NodeName;
        /// <summary>
        /// 节点显示名
        /// </summary>        
        public string NodeName
        {
            get { return _NodeName; }
            set { _NodeName = value; }
        }
        private int _SeqNO;
        /// <summary>
        /// 序列号
        /// </summary>        
        public int SeqNO
        {
            get { return _SeqNO; }
            set { _SeqNO = value; }
        }
        private int _ImageID;
        /// <summary>
        /// 显示图标的ID
        /// </summary>        
        public int ImageID
        {
            get { return _ImageID; }
            set { _ImageID = value; }
        }
        /// <summary>
        /// None of the other setters touch this flag, so changing NodeName or SeqNO leaves
        /// IsChanged false until the caller sets it.
        /// </summary>
        private bool _IsChanged;
        /// <summary>
        /// 是否修改
        /// </summary>        
        public bool IsChanged
        {
            get { return _IsChanged; }
            set { _IsChanged = value; }
        }
        /// <summary>
        /// Values pass through the property setters; IsChanged is cleared last, so a freshly built
        /// item always reads as unchanged.
        /// </summary>
        public RenameItem(int id, string nodename, int seqno, int imageid)
        {
            this.ID = id;
            this.NodeName = nodename;
            this.SeqNO = seqno;
            this.ImageID = imageid;
            this.IsChanged = false;
        }
    }
}
