/*
 * Has only an internal constructor; DataBase creates its single instance on demand.
 */
namespace Informant.DataProvider.System.Dict
{
    public class Cat1DictProvider
    {
        /// <summary>
        ///  内部构造函数，保证提供者只能由Master类构造
        /// </summary>
        internal Cat1DictProvider()
        { 
        }
    }
}
