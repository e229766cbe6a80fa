/*
 * Declares a contract for supplying a sequence of Type objects; each implementer decides which
 * types it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using Forks.Utils;
using Forks.Utils.IO;
using Forks.EnterpriseServices;
using Forks.EnterpriseServices.DataAccess.MetaData;

namespace FendaVan.WebPluginFramework {
    public interface IBOClassProvider {
        IEnumerable<Type> GetBOClasses();
    }
}
