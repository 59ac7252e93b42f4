namespace Informant.DataProvider.System.Dict
{
    /// <summary>
    /// 对象库数据提供类
    /// </summary>
    public class Cat2DictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal Cat2DictProvider()
        { 
        }
    }
}
