/*
 * Declares a contract that produces an ISqlDom from a single CreateView call.
 */
using Forks.EnterpriseServices.SqlDoms;

namespace FendaVan.WebPluginFramework {
    public interface ICreateView {
        ISqlDom CreateView();
    }
}
