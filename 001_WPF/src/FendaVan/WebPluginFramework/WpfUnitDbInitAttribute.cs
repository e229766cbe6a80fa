/*
 * Declares an abstract assembly attribute, at most one per assembly, whose subclasses implement
 * Init against a TransactionContext.
 */
using Forks.EnterpriseServices.BusinessInterfaces;

namespace FendaVan.WebPluginFramework {
    /// <summary>
    /// 定义在插件的Assembly中，会自动初始化单元管理.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = false)]
    public abstract class WpfUnitDbInitAttribute : System.Attribute {
        public abstract void Init(TransactionContext sessionContext);
    }
}
