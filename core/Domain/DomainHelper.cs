using System;
using System.Collections.Generic;
using System.IO;
using NServiceKit.Text;
using Pegasus.Client.Core.ViewObjects;

namespace Pegasus.Client.Core.Domain
{
    public static class DomainHelper
    {
        /// <summary>
        /// Fresh UV-Vis report columns, read from the data file shipped beside the program; null
        /// when it cannot be read.
        /// </summary>
        public static List<DynamicColumn> GetUvVisDynamicColumns()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Domain", "UvVisDynamicColumns.jsv");

            return File.Exists(path) ? TypeSerializer.DeserializeFromString<List<DynamicColumn>>(File.ReadAllText(path)) : null;
        }
    }
}
