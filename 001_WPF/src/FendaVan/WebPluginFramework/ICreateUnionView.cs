/*
 * Declares a contract that returns an array of Type values for child views.
 */
using System;


namespace FendaVan.WebPluginFramework {
    public interface ICreateUnionView {
        Type[] GetChildViewType();
    }
}
