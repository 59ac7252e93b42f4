namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 选项提示的提供类
    /// </summary>
    public class OptionTextDictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal OptionTextDictProvider()
        {
        }
      
    }
}
